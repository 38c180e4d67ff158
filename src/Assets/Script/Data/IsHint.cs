// Is_Hint column of news&hint_list_table (NewsHintStatic.IsHint).
namespace Assets.Script.Data
{
	public enum IsHint
	{
		HINT_OFF = 0,
		HINT_ON = 1
	}
}

// Priority column of news&hint_list_table (NewsHintStatic.Priority), as SequenceManager reads it.
namespace Assets.Script.Data
{
	public enum HintNewsPriorityType
	{
		MUST = 1,
		HIGH,
		LOW
	}
}

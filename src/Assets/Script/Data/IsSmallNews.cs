// Is_Small_News column of news&hint_list_table (NewsHintStatic.IsSmallNews).
namespace Assets.Script.Data
{
	public enum IsSmallNews
	{
		SMALLNEWS_OFF = 0,
		SMALLNEWS_ON = 1
	}
}

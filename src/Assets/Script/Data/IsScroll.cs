// Is_Scroll column of news&hint_list_table (NewsHintStatic.IsScroll).
namespace Assets.Script.Data
{
	public enum IsScroll
	{
		SCROLL_OFF = 0,
		SCROLL_ON = 1
	}
}

// Is_Popup column of news&hint_list_table (NewsHintStatic.IsPopup).
namespace Assets.Script.Data
{
	public enum IsPopup
	{
		POPUP_OFF = 0,
		POPUP_ON = 1
	}
}

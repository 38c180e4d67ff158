// Tabs of the info panel (Panel_Info.btn_tabs): tab 0 is the world, the tabs from 1 are the regions (cities).
namespace Assets.Script.UI
{
	public enum EInfoMainType
	{
		World = 0,
		City = 1
	}
}

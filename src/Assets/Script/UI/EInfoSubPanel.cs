// Pages of the info panel (Panel_Info.m_nCurrentPageNum) in their scroll order; Max is their count.
namespace Assets.Script.UI
{
	public enum EInfoSubPanel
	{
		Subtle = 0,
		Wide,
		Advanced,
		Max
	}
}

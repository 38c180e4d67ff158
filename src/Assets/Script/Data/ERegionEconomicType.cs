namespace Assets.Script.Data
{
	/// <summary>
	/// Values start at 4, so DEVELOPING is 5, UNDER_DEVELOPED is 6, and the default 0 names no
	/// member.
	/// </summary>
	public enum ERegionEconomicType
	{
		DEVELOPED = 4,
		DEVELOPING,
		UNDER_DEVELOPED
	}
}

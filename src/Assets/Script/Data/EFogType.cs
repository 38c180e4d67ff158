namespace Assets.Script.Data
{
	/// <summary>
	/// MAXNUMBER equals 3, the count of fog kinds before it; FOG_POLLUTION_CURRENT shares
	/// FOG_ESSENTIAL's value 0.
	/// </summary>
	public enum EFogType
	{
		FOG_ESSENTIAL,
		FOG_HINT,
		FOG_HIGHLIGTH,
		MAXNUMBER,
		FOG_POLLUTION_CURRENT = FOG_ESSENTIAL
	}
}

namespace Assets.Script.Data
{
	public enum EFogType
	{
		FOG_ESSENTIAL,
		FOG_HINT,
		FOG_HIGHLIGTH,
		MAXNUMBER
	}
}

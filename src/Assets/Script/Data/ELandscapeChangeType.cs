namespace Assets.Script.Data
{
	/// <summary>
	/// NONE is -1, so DESERT through DESTROY take 0 to 3 and SUM equals 4.
	/// </summary>
	public enum ELandscapeChangeType
	{
		NONE = -1,
		DESERT,
		SEA,
		NORMAL,
		DESTROY,
		SUM
	}
}

namespace Assets.Script.Data
{
	/// <summary>
	/// NONE is -1, so LAND through ALTITUDE take 0 to 10 and SUM equals 11.
	/// </summary>
	public enum ELandscapeType
	{
		NONE = -1,
		LAND,
		CITY,
		MOUNTAIN,
		RIVER,
		FOREST,
		CROPS,
		BARREN,
		DESERT,
		SEA,
		ICE,
		SNOW,
		ALTITUDE,
		SUM
	}
}

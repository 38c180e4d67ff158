namespace Assets.Script.Data
{
	/// <summary>
	/// NONE is 0 and the default; REGION, WORLD and BOTH take 1 to 3.
	/// </summary>
	public enum ENewsArea
	{
		NONE,
		REGION,
		WORLD,
		BOTH
	}
}

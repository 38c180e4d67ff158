namespace Assets.Script.Data
{
	/// <summary>
	/// NONE is 0 and the default; A through D take 1 to 4.
	/// </summary>
	public enum ENewsType
	{
		NONE,
		A,
		B,
		C,
		D
	}
}

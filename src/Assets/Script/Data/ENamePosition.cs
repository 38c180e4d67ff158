namespace Assets.Script.Data
{
	/// <summary>
	/// Position choices; NONE is 0 and therefore the enum's default value.
	/// </summary>
	public enum ENamePosition
	{
		NONE,
		FRONT,
		MIDDLE,
		BEHIND
	}
}

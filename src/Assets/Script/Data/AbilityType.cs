namespace Assets.Script.Data
{
	/// <summary>
	/// Three ability kinds; NONE is 0, so it is the enum's default value.
	/// </summary>
	public enum AbilityType
	{
		NONE,
		BEHAVIOUR,
		INFLUENCE
	}
}

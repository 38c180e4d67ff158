/// <summary>
/// Additive is 0 and therefore the default value; Subtractive is 1.
/// </summary>
public enum SoundPocketType
{
	Additive,
	Subtractive
}

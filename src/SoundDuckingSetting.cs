/// <summary>
/// Four ducking choices ranging from none to all; DoNotDuck is 0, the default.
/// </summary>
public enum SoundDuckingSetting
{
	DoNotDuck,
	OnlyDuckSFX,
	OnlyDuckMusic,
	DuckAll
}

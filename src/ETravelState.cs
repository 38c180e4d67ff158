/// <summary>
/// Stay is another name for eIdle, both 0; the remaining states take 1 to 3.
/// </summary>
public enum ETravelState
{
	eIdle,
	eToTravel,
	eToTavelConsidering,
	eTraveling,
	Stay = eIdle
}

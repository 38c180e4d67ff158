/// <summary>
/// none is 0 and the default; the three change reasons take 1 to 3.
/// </summary>
public enum EResChangeReason
{
	none,
	travelCost,
	travelReward,
	blockEvent
}

/// <summary>
/// none is 0 and the default; eArrivedBlock, the only objective kind, is 1.
/// </summary>
public enum EObjectiveType
{
	none,
	eArrivedBlock
}

/// <summary>
/// eIdle is 0, so it is the default; eExecuting is 1, eFinished 2.
/// </summary>
public enum EActionState
{
	eIdle,
	eExecuting,
	eFinished
}

/// <summary>
/// journal is 0 and so the default; option is 1, popup 2.
/// </summary>
public enum EEventType
{
	journal,
	option,
	popup
}

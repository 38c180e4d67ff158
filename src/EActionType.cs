/// <summary>
/// eNone is 0 and the default; the three action kinds take 1 to 3.
/// </summary>
public enum EActionType
{
	eNone,
	eModifyRes,
	eModifyItem,
	eMakeChoice
}

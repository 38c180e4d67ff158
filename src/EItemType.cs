/// <summary>
/// None is 0 and the default; supply, equipment and special take 1 to 3.
/// </summary>
public enum EItemType
{
	None,
	supply,
	equipment,
	special
}

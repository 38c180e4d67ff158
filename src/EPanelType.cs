/// <summary>
/// None is 0; loot and inventory take 1 and 2, the same numbers as in ESlotType.
/// </summary>
public enum EPanelType
{
	None,
	loot,
	inventory
}

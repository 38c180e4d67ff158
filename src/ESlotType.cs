/// <summary>
/// Same names and numbers as EPanelType: None 0, loot 1, inventory 2.
/// </summary>
public enum ESlotType
{
	None,
	loot,
	inventory
}

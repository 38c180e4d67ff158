/// <summary>
/// Every ordered pairing of loot and inventory takes a value 1 to 4; None is 0.
/// </summary>
public enum ESwitchType
{
	None,
	loot_loot,
	loot_inventory,
	inventory_loot,
	inventory_inventory
}

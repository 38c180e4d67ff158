/// <summary>
/// None is 0 and the default; the seven effect kinds take 1 to 7.
/// </summary>
public enum EItemEffectType
{
	None,
	restore_fuel,
	restore_health,
	restore_jeep,
	special_item,
	reduce_fuel_cost,
	reduce_jeep_cost,
	reduce_health_cost
}

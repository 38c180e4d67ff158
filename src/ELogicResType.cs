/// <summary>
/// eStart and Fuel both equal 0 and eCount is 3, so counting from eStart below eCount visits Fuel,
/// Health and Jeep; eNone is -1.
/// </summary>
public enum ELogicResType
{
	eNone = -1,
	eStart = 0,
	Fuel = 0,
	Health = 1,
	Jeep = 2,
	eCount = 3
}

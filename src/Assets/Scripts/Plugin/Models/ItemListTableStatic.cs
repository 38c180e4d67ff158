/*
 * Holds one row of the item table. Read fills every property from named columns of the CSV line
 * given by nLineNumber, and the private setters leave assignment to code in this class.
 */
using Assets.Script.Plugin.Models;

public class ItemListTableStatic : FEBaseStaticModel, IConfigItem
{
	public ItemListTableStatic()
	{

	}
	public int Id { get; private set; }
	public int Type { get; private set; }
	public int EffectType { get; private set; }

	public int EffectValue { get; private set; }

	public string NameLoc { get; private set; }

	public string DescriptionLoc { get; private set; }
	public string IconPath { get; private set; }
    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
	{
		Id = csvReader.GetInt("ID", nLineNumber);

		Type = csvReader.GetInt("Type", nLineNumber);
		EffectType = csvReader.GetInt("Effect_Type", nLineNumber);

		// EffectValue comes from the column named Value, not Effect_Value.
		EffectValue = csvReader.GetInt("Value", nLineNumber);

		NameLoc = csvReader.GetString("Name_Loc", nLineNumber);

		DescriptionLoc = csvReader.GetString("Description_Loc", nLineNumber);
		IconPath = csvReader.GetString("Icon_Path", nLineNumber);
	}
}

/*
 * Holds one ability's display row, filled from a CSV table. Read copies each named column of the
 * given line into its matching property, with localisation keys as strings and identifiers and
 * positions as integers.
 */
namespace Assets.Script.Plugin.Models
{
	public class AbilityUIStatic : FEBaseStaticModel, IConfigItem
    {
        public AbilityUIStatic()
        {
        }


	    public string LocName { get; set; } //string

	    public string LocExplain { get; set; } //string

	    public string LocDescription { get; set; } //string

	    public int LabelId { get; set; }

	    public int UiPosition { get; set; }

	    /// <summary>
	    /// Prerequisites and direct exports each use three fixed numbered slots rather than a
	    /// collection, so adding a fourth slot needs a new property plus a matching line in Read.
	    /// </summary>
	    public int PreRequestAbilityId01 { get; set; }

	    public int PreRequestAbilityId02 { get; set; }

	    public int PreRequestAbilityId03 { get; set; }

	    public int DirectExportId01 { get; set; }

	    public int DirectExportId02 { get; set; }

	    public int DirectExportId03 { get; set; }

	    public int Icon { get; set; }


	    /// <summary>
	    /// Each property is filled on its own by column header name, so the order of these calls
	    /// does not matter; a column renamed in the table must also be renamed here.
	    /// </summary>
	    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
	    {
	        LocName = csvReader.GetString("LOC_NAME", nLineNumber);
	        LocExplain = csvReader.GetString("LOC_EXPLAIN", nLineNumber);
	        LocDescription = csvReader.GetString("LOC_DESCRIPTION", nLineNumber);
	        LabelId = csvReader.GetInt("Label_ID", nLineNumber);
	        UiPosition = csvReader.GetInt("UI_Position", nLineNumber);
	        PreRequestAbilityId01 = csvReader.GetInt("Pre_Request_Ability_ID_01", nLineNumber);
	        PreRequestAbilityId02 = csvReader.GetInt("Pre_Request_Ability_ID_02", nLineNumber);
	        PreRequestAbilityId03 = csvReader.GetInt("Pre_Request_Ability_ID_03", nLineNumber);
	        DirectExportId01 = csvReader.GetInt("Direct_Export_ID_01", nLineNumber);
	        DirectExportId02 = csvReader.GetInt("Direct_Export_ID_02", nLineNumber);
	        DirectExportId03 = csvReader.GetInt("Direct_Export_ID_03", nLineNumber);
	        Icon = csvReader.GetInt("Icon", nLineNumber);
	    }

    }
}

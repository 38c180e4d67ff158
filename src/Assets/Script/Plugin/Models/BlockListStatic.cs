/*
 * Holds one map block row read from CSV. Read sets region and city ids, the float share of each
 * terrain type, ice and altitude, two flags read with GetBool, and the key block and block group
 * ids. Property names mostly follow their headers with underscores removed; TravelShow does not.
 */
namespace Assets.Script.Plugin.Models
{
	public class BlockListStatic : FEBaseStaticModel, IConfigItem
    {
        public BlockListStatic()
        {
        }


	    public int BelongRegion { get; set; }

	    public int CityId { get; set; }

	    /// <summary>
	    /// City through Desert and Ice are floats read with GetFloat, one per terrain column.
	    /// </summary>
	    public float City { get; set; }

	    public float Mountain { get; set; }

	    public float River { get; set; }

	    public float Forest { get; set; }

	    public float Crops { get; set; }

	    public float Barren { get; set; }

	    public float Sea { get; set; }

	    public float Snow { get; set; }

	    public float Desert { get; set; }


	    public int FamineSource { get; set; }


	    public float Ice { get; set; }

	    /// <summary>
	    /// Coastal and TravelShow are the only properties read with GetBool; how a cell's text
	    /// becomes true or false depends on CsvReaderAdapter.
	    /// </summary>
	    public bool Coastal { get; set; }

	    public float Altitude { get; set; }


	    /// <summary>
	    /// IsKeyblock is an int read with GetInt, not a bool like Coastal.
	    /// </summary>
	    public int IsKeyblock { get; set; }

	    public bool TravelShow { get; set; }

	    public int BlockGroup { get; set; }


	    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
	    {
	        BelongRegion = csvReader.GetInt("Belong_Region", nLineNumber);
	        CityId = csvReader.GetInt("City_ID", nLineNumber);
	        City = csvReader.GetFloat("City", nLineNumber);
	        Mountain = csvReader.GetFloat("Mountain", nLineNumber);
	        River = csvReader.GetFloat("River", nLineNumber);
	        Forest = csvReader.GetFloat("Forest", nLineNumber);
	        Crops = csvReader.GetFloat("Crops", nLineNumber);
	        Barren = csvReader.GetFloat("Barren", nLineNumber);
	        Sea = csvReader.GetFloat("Sea", nLineNumber);
	        Snow = csvReader.GetFloat("Snow", nLineNumber);
	        Desert = csvReader.GetFloat("Desert", nLineNumber);
	        FamineSource = csvReader.GetInt("Famine_Source", nLineNumber);
	        Ice = csvReader.GetFloat("Ice", nLineNumber);
	        Coastal = csvReader.GetBool("Coastal", nLineNumber);
	        Altitude = csvReader.GetFloat("Altitude", nLineNumber);
	        IsKeyblock = csvReader.GetInt("Is_Keyblock", nLineNumber);
	        BlockGroup = csvReader.GetInt("Block_Group", nLineNumber);
	        // TravelShow is filled from the "Explore_Show" column, so renaming either side has to
	        // keep this mapping.
	        TravelShow = csvReader.GetBool("Explore_Show", nLineNumber);
	    }

	}
}

/*
 * Holds one row of a static configuration table: region and block numbers, health values,
 * awareness values, a fog spread range, pollution and growth figures, and destroy amounts. Read
 * fills every property from one body row of a CsvReaderAdapter. The adapter looks up each column
 * by its exact header name, so a missing column gives an empty LocName and 0 for the numbers
 * instead of an error.
 */
namespace Assets.Script.Plugin.Models
{
    public class RegionCityStatic : FEBaseStaticModel, IConfigItem
    {
        public RegionCityStatic()
        {
        }

        public string LocName
        {
            get;
            set;
        }

        public int BelongRegion
        {
            get;
            set;
        }

        public int BelongBlock
        {
            get;
            set;
        }

        public int HealthPoint
        {
            get;
            set;
        }

        public int VulnerableHealthPoint
        {
            get;
            set;
        }

        public float Awareness
        {
            get;
            set;

        }

        public float GlobalAwareness
        {
            get;
            set;

        }

        public float ResearchReduceModifier
        {
            get;
            set;

        }

        public int FogSpreadMin
        {
            get;
            set;
        }

        public int FogSpreadMax
        {
            get;
            set;
        }

        public float InitialPollution
        {
            get;
            set;
        }

        public float FinalPollution
        {
            get;
            set;
        }

        public float GrowingPrecentage
        {
            get;
            set;
        }

        public float CarbonGrowthPreturn
        {
            get;
            set;
        }

        public int DestroyCurrency
        {
            get;
            set;
        }

        public int DestroyToken
        {
            get;
            set;
        }

        /// <summary>
        /// nLineNumber is a zero-based index into the body rows, and the header row is not counted.
        /// A value at or above the adapter's BodyLineCount makes the row lookup throw. Integer
        /// columns go through GetInt and float columns through GetFloat, so a cell that fails to
        /// parse becomes 0 without any warning.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.LocName = csvReader.GetString("LOC_NAME", nLineNumber );
            this.BelongRegion = csvReader.GetInt("Belong_Region", nLineNumber );
            this.BelongBlock = csvReader.GetInt("Belong_Block", nLineNumber );
            this.HealthPoint = csvReader.GetInt("Health_Point", nLineNumber );
            this.VulnerableHealthPoint = csvReader.GetInt("Vulnerable_Health_Point", nLineNumber );
            this.Awareness = csvReader.GetFloat("Awareness", nLineNumber );
            this.GlobalAwareness = csvReader.GetFloat("Global_Awareness", nLineNumber );
            this.ResearchReduceModifier = csvReader.GetFloat("Research_Reduce_Modifier", nLineNumber );
            // Read does not compare the two fog values, so nothing here keeps FogSpreadMin at or
            // below FogSpreadMax.
            this.FogSpreadMin = csvReader.GetInt("Fog_Spread_Min", nLineNumber );
            this.FogSpreadMax = csvReader.GetInt("Fog_Spread_Max", nLineNumber );
            this.InitialPollution = csvReader.GetFloat("Initial_Pollution", nLineNumber );
            this.FinalPollution = csvReader.GetFloat("Final_Pollution", nLineNumber );
            // Each column key has to match the CSV header exactly, in both spelling and case,
            // because the adapter uses a plain dictionary lookup. A key that does not match reads
            // as 0.
            this.GrowingPrecentage = csvReader.GetFloat("Growing_Precentage", nLineNumber );
            this.CarbonGrowthPreturn = csvReader.GetFloat("Carbon_Growth_PreTurn", nLineNumber );
            this.DestroyCurrency = csvReader.GetInt("Destroy_Currency", nLineNumber );
            this.DestroyToken = csvReader.GetInt("Destroy_Token", nLineNumber );
        }
    }
}

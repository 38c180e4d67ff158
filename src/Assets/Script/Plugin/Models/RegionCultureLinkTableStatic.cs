/*
 * Holds one row of a table with six float values, one for each of the columns Region_ID_001 to
 * Region_ID_006. Read copies the six columns from one CsvReaderAdapter body row.
 */
namespace Assets.Script.Plugin.Models
{
    public class RegionCultureLinkTableStatic : FEBaseStaticModel, IConfigItem
    {
        public RegionCultureLinkTableStatic()
        {
        }

        public float RegionId001
        {
            get;
            set;

        }

        public float RegionId002
        {
            get;
            set;

        }

        public float RegionId003
        {
            get;
            set;

        }

        public float RegionId004
        {
            get;
            set;

        }

        public float RegionId005
        {
            get;
            set;

        }

        public float RegionId006
        {
            get;
            set;

        }

        /// <summary>
        /// GetFloat parses with the invariant culture and allows thousands separators, so "0.5" and
        /// "1,000.5" both parse. A blank or missing column becomes 0.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.RegionId001 = csvReader.GetFloat("Region_ID_001", nLineNumber );
            this.RegionId002 = csvReader.GetFloat("Region_ID_002", nLineNumber );
            this.RegionId003 = csvReader.GetFloat("Region_ID_003", nLineNumber );
            this.RegionId004 = csvReader.GetFloat("Region_ID_004", nLineNumber );
            this.RegionId005 = csvReader.GetFloat("Region_ID_005", nLineNumber );
            this.RegionId006 = csvReader.GetFloat("Region_ID_006", nLineNumber );
        }
    }
}

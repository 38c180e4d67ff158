/*
 * Holds one CSV row as a pair of int ids read from the columns City_ID and Link_City_ID. These
 * headers differ from the property names, so Read is where the mapping lives.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class CityLinkTableStatic : FEBaseStaticModel, IConfigItem
    {
        public int CityId { get; set; }
        public int LinkCityId { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.CityId = csvReader.GetInt("City_ID", nLineNumber);
            this.LinkCityId = csvReader.GetInt("Link_City_ID", nLineNumber);
        }
    }
}

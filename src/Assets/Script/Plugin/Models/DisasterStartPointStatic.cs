/*
 * Holds one CSV row for a start point. It has three int ids read through GetInt and one text field
 * read through GetString from the LOC_DISASTER_SP_DISCRIPTION column.
 */
using Assets.Script.Plugin.Utilities;
using System.Text;

namespace Assets.Script.Plugin.Models
{
    public class DisasterStartPointStatic : FEBaseStaticModel, IConfigItem
    {
        public int StartPointId { get; set; }
        public int SourceId { get; set; }
        public int DisasterType { get; set; }
        /// <summary>
        /// Read finds this column by the exact header string LOC_DISASTER_SP_DISCRIPTION, so that
        /// literal has to match the CSV file.
        /// </summary>
        public string LocDisasterSpDiscription { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.StartPointId = csvReader.GetInt("Start_Point_Id", nLineNumber);
            this.SourceId = csvReader.GetInt("Source_Id", nLineNumber);
            this.DisasterType = csvReader.GetInt("Disaster_Type", nLineNumber);
            this.LocDisasterSpDiscription = csvReader.GetString("LOC_DISASTER_SP_DISCRIPTION", nLineNumber);
        }
    }
}

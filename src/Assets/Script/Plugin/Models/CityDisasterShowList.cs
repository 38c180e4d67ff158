/*
 * Holds five int values read through GetInt on the given line, from the columns Slot0 to Slot4 of
 * one CSV row.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class CityDisasterShowList : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// The slots are separate properties rather than an array, so adding a sixth takes a new
        /// property and a new line in Read.
        /// </summary>
        public int Slot0 { get; set; }
        public int Slot1 { get; set; }
        public int Slot2 { get; set; }
        public int Slot3 { get; set; }
        public int Slot4 { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.Slot0 = csvReader.GetInt("Slot0", nLineNumber);
            this.Slot1 = csvReader.GetInt("Slot1", nLineNumber);
            this.Slot2 = csvReader.GetInt("Slot2", nLineNumber);
            this.Slot3 = csvReader.GetInt("Slot3", nLineNumber);
            this.Slot4 = csvReader.GetInt("Slot4", nLineNumber);
        }
    }
}

/*
 * Holds one CSV row that pairs a disaster name with one int per terrain kind, from City through
 * Snow, plus an Altitude value. Read fills each property on the given line from the column whose
 * header equals the property name.
 */
using Assets.Script.Plugin.Utilities;
using System.Text;

namespace Assets.Script.Plugin.Models
{
    public class DisasterSequenceInsideBlockStatic : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// Disaster is the only text column and is read with GetString; all other columns go
        /// through GetInt.
        /// </summary>
        public string Disaster { get; set; }
        public int City { get; set; }
        public int Mountain { get; set; }
        public int River { get; set; }
        public int Forest { get; set; }
        public int Crops { get; set; }
        public int Barren { get; set; }
        public int Desert { get; set; }
        public int Sea { get; set; }
        public int Ice { get; set; }
        public int Snow { get; set; }
        /// <summary>
        /// Altitude follows the ten terrain columns and is read the same way, as an int from its
        /// own column.
        /// </summary>
        public int Altitude { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.Disaster = csvReader.GetString("Disaster", nLineNumber);
            this.City = csvReader.GetInt("City", nLineNumber);
            this.Mountain = csvReader.GetInt("Mountain", nLineNumber);
            this.River = csvReader.GetInt("River", nLineNumber);
            this.Forest = csvReader.GetInt("Forest", nLineNumber);
            this.Crops = csvReader.GetInt("Crops", nLineNumber);
            this.Barren = csvReader.GetInt("Barren", nLineNumber);
            this.Desert = csvReader.GetInt("Desert", nLineNumber);
            this.Sea = csvReader.GetInt("Sea", nLineNumber);
            this.Ice = csvReader.GetInt("Ice", nLineNumber);
            this.Snow = csvReader.GetInt("Snow", nLineNumber);
            this.Altitude = csvReader.GetInt("Altitude", nLineNumber);
        }
    }
}

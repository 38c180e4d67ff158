/*
 * Holds one CSV row describing how a disaster changes a map block. It carries one float per
 * terrain kind, along with altitude and game stage. Read fills every property from the named
 * columns of one line, so a single call sets the whole object.
 */
namespace Assets.Script.Plugin.Models
{
    public class BlockLandscapeChangeStatic : FEBaseStaticModel, IConfigItem
    {
        public BlockLandscapeChangeStatic()
        {
        }


        public string Disaster { get; set; }

        public int DisasterId { get; set; }

        public float Mountain { get; set; }

        public float River { get; set; }

        public float Forest { get; set; }

        public float Crops { get; set; }

        public float Barren { get; set; }

        public float Desert { get; set; }

        public float Sea { get; set; }

        public float Snow { get; set; }

        public float Ice { get; set; }

        public float City { get; set; }

        public float Altitude { get; set; }

        public int GameStage { get; set; }


        /// <summary>
        /// Every terrain column and Altitude go through GetFloat, while only Disaster_ID and
        /// Game_Stage go through GetInt, so changing a property's type means switching to the
        /// matching getter on its line.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // The disaster is stored twice, as text from the Disaster column and as a number from
            // Disaster_ID, and nothing here checks that the two agree.
            Disaster = csvReader.GetString("Disaster", nLineNumber);
            DisasterId = csvReader.GetInt("Disaster_ID", nLineNumber);
            Mountain = csvReader.GetFloat("Mountain", nLineNumber);
            River = csvReader.GetFloat("River", nLineNumber);
            Forest = csvReader.GetFloat("Forest", nLineNumber);
            Crops = csvReader.GetFloat("Crops", nLineNumber);
            Barren = csvReader.GetFloat("Barren", nLineNumber);
            Desert = csvReader.GetFloat("Desert", nLineNumber);
            Sea = csvReader.GetFloat("Sea", nLineNumber);
            Snow = csvReader.GetFloat("Snow", nLineNumber);
            Ice = csvReader.GetFloat("Ice", nLineNumber);
            City = csvReader.GetFloat("City", nLineNumber);
            Altitude = csvReader.GetFloat("Altitude", nLineNumber);
            GameStage = csvReader.GetInt("Game_Stage", nLineNumber);
        }
    }
}

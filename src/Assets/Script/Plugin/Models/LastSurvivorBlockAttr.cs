/*
 * Holds one CSV row of per-block exploration attributes: fuel, health and jeep costs, difficulty
 * and travel time, story and linked-block text keys, a disaster effect path and three area values.
 * Read fills every property from row nLineNumber. Unlike the event models, it registers the object
 * with no manager, so the caller keeps the instance. All setters are private, so the values can
 * only be set through Read.
 */
namespace Assets.Script.Plugin.Models
{
    public class LastSurvivorBlockAttr : FEBaseStaticModel, IConfigItem
    {
        #region 属性
        /// <summary>
        /// The three resource costs are ints, read from ResCost_Fuel, ResCost_Health and
        /// ResCost_Jeep.
        /// </summary>
        public int ResCost_Fuel { get; private set; }

        public int ResCost_Health { get; private set; }

        public int ResCost_Jeep { get; private set; }

        //难度
        public int Travel_Difficulty { get; private set; }

        //旅行花费时间
        public int Travel_Time { get; private set; }


        public string StoryLoc { get; private set; }

        public int LinkedBlockId { get; private set; }

        public int DependingObjId { get; private set; }//block对应的objective

        /// <summary>
        /// These four linked-block values are read as strings from the columns with the same names.
        /// </summary>
        public string LinkedBlockTitleLoc { get; private set; }
        public string LinkedBlockConfirmLoc { get; private set; }
        public string LinkedBlockCancelLoc { get; private set; }
        public string LinkedBlockBG { get; private set; }
        public string DisasterEffectPath { get; private set; }
        public int[] AreaArr { get; private set; }
        #endregion





       


        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            ResCost_Fuel = csvReader.GetInt("ResCost_Fuel", nLineNumber);

            ResCost_Health = csvReader.GetInt("ResCost_Health", nLineNumber);

            ResCost_Jeep = csvReader.GetInt("ResCost_Jeep", nLineNumber);

            // Travel_Difficulty and Travel_Time are read from the columns Explore_Diffculty and
            // Explore_Time. The keys must keep that spelling to match the headers, whatever the
            // properties are called.
            Travel_Difficulty = csvReader.GetInt("Explore_Diffculty", nLineNumber);

            Travel_Time = csvReader.GetInt("Explore_Time", nLineNumber);

            StoryLoc = csvReader.GetString("StoryLoc", nLineNumber);

            LinkedBlockId = csvReader.GetInt("LinkedBlockId", nLineNumber);

            DependingObjId = csvReader.GetInt("DependingObjId", nLineNumber);

            LinkedBlockTitleLoc = csvReader.GetString("LinkedBlockTitleLoc", nLineNumber);

            LinkedBlockConfirmLoc = csvReader.GetString("LinkedBlockConfirmLoc", nLineNumber);

            LinkedBlockCancelLoc = csvReader.GetString("LinkedBlockCancelLoc", nLineNumber);

            LinkedBlockBG = csvReader.GetString("LinkedBlockBG", nLineNumber);

            DisasterEffectPath = csvReader.GetString("DisasterEffectPath", nLineNumber);

            // There are always three area slots, read from Area_01 to Area_03. For example, at i =
            // 2 the key is "Area_0" + 3, which gives Area_03.
            AreaArr = new int[3];
            for (int i = 0; i < AreaArr.Length; ++i)
            { 
                AreaArr[i] = csvReader.GetInt("Area_0"+(i+1), nLineNumber);
            }
        }
    }
}

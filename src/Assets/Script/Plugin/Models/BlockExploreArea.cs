/*
 * Holds one explorable area row read from CSV: name, danger level, explore time, three resource
 * costs, three gained item entries and three event group ids. The setters are private, so only
 * Read changes the values.
 */
namespace Assets.Script.Plugin.Models
{
    public class BlockExploreArea : FEBaseStaticModel, IConfigItem
    {

        public BlockExploreArea()
        {
        }

        public int ID { get; private set; }
        public string Loc_Name { get; private set; }
        public int Danger_Level { get; private set; }
        public int Explore_Time { get; private set; }
        public int ResCost_Fuel { get; private set; }
        public int ResCost_Health { get; private set; }
        public int ResCost_Jeep { get; private set; }
        public string[] Gain_ItemArr { get; private set; }
        public int BasicEventGroupID { get; private set; }
        public int RepeatBasicEventGroupID { get; private set; }
        public int SpecialEventGroupID { get; private set; }


        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            Loc_Name = csvReader.GetString("Loc_Name", nLineNumber);
            Danger_Level = csvReader.GetInt("Danger_Level", nLineNumber);
            Explore_Time = csvReader.GetInt("Explore_Time", nLineNumber);
            ResCost_Fuel = csvReader.GetInt("ResCost_Fuel", nLineNumber);
            ResCost_Health = csvReader.GetInt("ResCost_Health", nLineNumber);
            ResCost_Jeep = csvReader.GetInt("ResCost_Jeep", nLineNumber);

            // Always allocates exactly three slots. The header is built as "Gain_Item_0" followed
            // by i + 1, so i = 0 reads "Gain_Item_01" and i = 2 reads "Gain_Item_03". Because the
            // "0" is fixed, more than nine slots would give headers such as "Gain_Item_010".
            Gain_ItemArr = new string[3];
            for (int i = 0; i < Gain_ItemArr.Length; ++i)
            {
                Gain_ItemArr[i] = csvReader.GetString("Gain_Item_0" + (i + 1), nLineNumber);
            }

            BasicEventGroupID = csvReader.GetInt("BasicEventGroupID", nLineNumber);
            RepeatBasicEventGroupID = csvReader.GetInt("RepeatBasicEventGroupID", nLineNumber);
            SpecialEventGroupID = csvReader.GetInt("SpecialEventGroupID", nLineNumber);
        }
    }
}

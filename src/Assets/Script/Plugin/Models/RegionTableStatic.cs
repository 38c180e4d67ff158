/*
 * Holds one row of a region table. The row has text keys for a name, a description and three
 * overviews. It also has four levels each for the categories car, goods, food and fuel, along with
 * initial, initial-speed, immediate and continue values for the same four categories, and research
 * values. Read fills every property from one body row of a CsvReaderAdapter, looking up each
 * column by its exact header name. Text columns default to an empty string and numeric columns
 * default to 0 when the column is missing or its cell does not parse.
 */
namespace Assets.Script.Plugin.Models
{
    public class RegionTableStatic : FEBaseStaticModel, IConfigItem
    {
        public RegionTableStatic()
        {
        }

        public string LocName
        {
            get;
            set;
        }

        public string LocDescription
        {
            get;
            set;
        }
        /// <summary>
        /// These three values come from the LOC_ columns and are kept as raw strings. Nothing in
        /// this class resolves them.
        /// </summary>
        public string LocCarbonoverview { get; set; }
        public string LocAwarenessoverview { get; set; }
        public string LocProfitoverview { get; set; }

        /// <summary>
        /// The four categories each have four level properties, Lv0 to Lv3. They are plain floats
        /// read independently, and Read does not enforce any order between the levels.
        /// </summary>
        public float CarLv0
        {
            get;
            set;

        }

        public float CarLv1
        {
            get;
            set;

        }

        public float CarLv2
        {
            get;
            set;

        }

        public float CarLv3
        {
            get;
            set;

        }

        public float GoodsLv0
        {
            get;
            set;

        }

        public float GoodsLv1
        {
            get;
            set;

        }

        public float GoodsLv2
        {
            get;
            set;

        }

        public float GoodsLv3
        {
            get;
            set;

        }

        public float FoodLv0
        {
            get;
            set;

        }

        public float FoodLv1
        {
            get;
            set;

        }

        public float FoodLv2
        {
            get;
            set;

        }

        public float FoodLv3
        {
            get;
            set;

        }

        public float FuelLv0
        {
            get;
            set;

        }

        public float FuelLv1
        {
            get;
            set;

        }

        public float FuelLv2
        {
            get;
            set;

        }
        public float FuelLv3
        {
            get;
            set;

        }
        /// <summary>
        /// These values are read the same way as the levels, one float column per category.
        /// </summary>
        public float CarInitial { get; set; }
        public float GoodsInitial { get; set; }
        public float FoodInitial { get; set; }
        public float FuelInitial { get; set; }
        public float CarInitialSpeed { get; set; }
        public float GoodsInitialSpeed { get; set; }
        public float FoodInitialSpeed { get; set; }
        public float FuelInitialSpeed { get; set; }
        /// <summary>
        /// ResearchBugdet (float, column Research_Bugdet) and InitialResearchBudget (int, column
        /// Initial_Research_Budget) are separate columns. Changing one does not affect the other.
        /// </summary>
        public float ResearchBugdet { get; set; }
        public float MaxResearchAwareness { get; set; }
        public float CarImmediate { get; set; }
        public float GoodsImmediate { get; set; }
        public float FoodImmediate { get; set; }
        public float FuelImmediate { get; set; }

        public float CarContinue { get; set; }
        public float GoodsContinue { get; set; }
        public float FoodContinue { get; set; }
        public float FuelContinue { get; set; }

        public int InitialResearchBudget { get; set; }

        /// <summary>
        /// The row index is zero-based over the body rows only. All float columns are parsed with
        /// the invariant culture, so a dot is always the decimal separator, whatever locale the
        /// device uses.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.LocName = csvReader.GetString("LOC_NAME", nLineNumber);
            this.LocDescription = csvReader.GetString("LOC_DESCRIPTION", nLineNumber);
            this.LocCarbonoverview = csvReader.GetString("LOC_CARBONOVERVIEW", nLineNumber );
            this.LocAwarenessoverview = csvReader.GetString("LOC_AWARENESSOVERVIEW", nLineNumber );
            this.LocProfitoverview = csvReader.GetString("LOC_PROFITOVERVIEW", nLineNumber );
            // The key "Car_lv0" has a lowercase l, while the next key uses "Car_Lv1". Header
            // lookup is case-sensitive, so each key must match the CSV header exactly as written,
            // or the value reads as 0.
            this.CarLv0 = csvReader.GetFloat("Car_lv0", nLineNumber );
            this.CarLv1 = csvReader.GetFloat("Car_Lv1", nLineNumber );
            this.CarLv2 = csvReader.GetFloat("Car_Lv2", nLineNumber );
            this.CarLv3 = csvReader.GetFloat("Car_Lv3", nLineNumber );
            this.GoodsLv0 = csvReader.GetFloat("Goods_Lv0", nLineNumber );
            this.GoodsLv1 = csvReader.GetFloat("Goods_lv1", nLineNumber );
            this.GoodsLv2 = csvReader.GetFloat("Goods_lv2", nLineNumber );
            this.GoodsLv3 = csvReader.GetFloat("Goods_lv3", nLineNumber );
            this.FoodLv0 = csvReader.GetFloat("Food_Lv0", nLineNumber );
            this.FoodLv1 = csvReader.GetFloat("Food_Lv1", nLineNumber );
            this.FoodLv2 = csvReader.GetFloat("Food_Lv2", nLineNumber );
            this.FoodLv3 = csvReader.GetFloat("Food_Lv3", nLineNumber );
            this.FuelLv0 = csvReader.GetFloat("Fuel_Lv0", nLineNumber );
            this.FuelLv1 = csvReader.GetFloat("Fuel_Lv1", nLineNumber );
            this.FuelLv2 = csvReader.GetFloat("Fuel_Lv2", nLineNumber );
            this.FuelLv3 = csvReader.GetFloat("Fuel_Lv3", nLineNumber );
            this.CarInitial = csvReader.GetFloat("Car_Initial", nLineNumber );
            this.GoodsInitial = csvReader.GetFloat("Goods_Initial", nLineNumber );
            this.FoodInitial = csvReader.GetFloat("Food_Initial", nLineNumber );
            this.FuelInitial = csvReader.GetFloat("Fuel_Initial", nLineNumber );
            this.CarInitialSpeed = csvReader.GetFloat("Car_Initial_Speed", nLineNumber );
            this.GoodsInitialSpeed = csvReader.GetFloat("Goods_Initial_Speed", nLineNumber );
            this.FoodInitialSpeed = csvReader.GetFloat("Food_Initial_Speed", nLineNumber );
            this.FuelInitialSpeed = csvReader.GetFloat("Fuel_Initial_Speed", nLineNumber );
            this.ResearchBugdet = csvReader.GetFloat("Research_Bugdet", nLineNumber );
            this.MaxResearchAwareness = csvReader.GetFloat("Max_Research_Awareness", nLineNumber );
            this.CarImmediate = csvReader.GetFloat("Car_Immediate", nLineNumber );
            this.GoodsImmediate = csvReader.GetFloat("Goods_Immediate", nLineNumber );
            this.FoodImmediate = csvReader.GetFloat("Food_Immediate", nLineNumber );
            this.FuelImmediate = csvReader.GetFloat("Fuel_Immediate", nLineNumber );

            this.CarContinue = csvReader.GetFloat("Car_Continue", nLineNumber);
            this.GoodsContinue = csvReader.GetFloat("Goods_Continue", nLineNumber);
            this.FoodContinue = csvReader.GetFloat("Food_Continue", nLineNumber);
            this.FuelContinue = csvReader.GetFloat("Fuel_Continue", nLineNumber);

            // This is the only integer column here. GetInt parses with the current culture and
            // plain integer style, so a cell such as "1.5" or "1,000" fails to parse and becomes
            // 0.
            this.InitialResearchBudget = csvReader.GetInt("Initial_Research_Budget", nLineNumber);
        }
    }
}

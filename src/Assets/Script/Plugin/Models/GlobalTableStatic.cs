/*
 * Holds one row of global game-tuning values loaded from a CSV table. The values cover phase
 * temperatures, disaster gauges, currency thresholds, follower strengths and prices, shelter
 * settings, and the starting and maximum exploration resources. Read takes every value from the
 * single row given by nLineNumber and looks each one up by its column header through
 * CsvReaderAdapter. It uses GetInt or GetFloat to match the property's type. Unlike the event
 * models, Read does not register the object with any manager, so the caller keeps the filled
 * instance. Every property has a public setter, so other code can overwrite a value after loading.
 */
using Assets.Script.Plugin.Models;

namespace Assets.Script.Plugin.Models
{
    public class GlobalTableStatic : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// The constructor sets nothing, so every property stays at its default of 0 until Read
        /// runs or a caller assigns it.
        /// </summary>
        public GlobalTableStatic()
        {
        }

        #region 静态生成数据控制变量
        /// <summary>
        /// Read fills this property as an int from the column ability_point_increase_value. If a
        /// property's type changes between int and float, its call in Read must switch between
        /// GetInt and GetFloat to match.
        /// </summary>
        public int AbilityPointIncreaseValue { get; set; }

        public int InitialDarkForceValue { get; set; }

        public float LeoMoveSpeed { get; set; }

        /// <summary>
        /// The two phase temperatures come from the lower-case columns phase1_temperature and
        /// phase2_temperature. The other per-phase values below use column keys that start with
        /// P1_, P2_ and P3_.
        /// </summary>
        public float Phase1Temperature { get; set; }
        public float Phase2Temperature { get; set; }

        public float TemperatureMaintainValue { get; set; }

        /// <summary>
        /// The P1, P2 and P3 maintain values form one set with one value per phase. Each is read
        /// from its own column, P1_Temperature_Maintain_Value through
        /// P3_Temperature_Maintain_Value.
        /// </summary>
        public float P1TemperatureMaintainValue { get; set; }

        public float P2TemperatureMaintainValue { get; set; }

        public float P3TemperatureMaintainValue { get; set; }

        public int FirstDisasterInitialValue { get; set; }

        /// <summary>
        /// The gauge length has one float per phase from P1 to P3. The auto values that follow
        /// exist only for phases 3 and 4, read from P3_disaster_auto and P4_disaster_auto.
        /// </summary>
        public float P1DisasterGaugeLength { get; set; }

        public float P2DisasterGaugeLength { get; set; }

        public float P3DisasterGaugeLength { get; set; }

        public float P3DisasterAuto { get; set; }

        public float P4DisasterAuto { get; set; }

        public float BioccsFullBudget { get; set; }

        public float InitialBioccs { get; set; }

        public int HotcycloneDelay { get; set; }

        public int SequenceDelay { get; set; }

        public float MinCurrencyShow { get; set; }

        public int MinTurnShow { get; set; }

        /// <summary>
        /// SequenceRandomMin and SequenceRandomMax are read from separate columns. Nothing in this
        /// class checks that the minimum is not larger than the maximum.
        /// </summary>
        public float SequenceRandomMin { get; set; }

        public float SequenceRandomMax { get; set; }

        public float SpreadReduce { get; set; }

        /// <summary>
        /// Read fills this property from the column Initial_Tempature, and fills MaxTempature from
        /// Max_Tempature. The keys must keep exactly that spelling to match the table headers.
        /// </summary>
        public float InitialTempature { get; set; }

        public float InitialPlusTemperature { get; set; }

        public float MaxTempature { get; set; }

        public float MaxCarbonAmount { get; set; }

        public float DamageIncrease { get; set; }

        public float ScaleIncrease { get; set; }

        public float LinkSpeedCoef { get; set; }

        public float LinkIconInterval { get; set; }

        public float RedIncreasePollution { get; set; }

        public float GreenIconPollution { get; set; }

        public float IconConvertSpeed { get; set; }

        public float PlayerCurrencyModifier { get; set; }

        /// <summary>
        /// The three pollution bubble levels are ints, read with GetInt from LV1_Pollution_Bubble
        /// through LV3_Pollution_Bubble, while the values around them are floats.
        /// </summary>
        public int Lv1PollutionBubble { get; set; }

        public int Lv2PollutionBubble { get; set; }

        public int Lv3PollutionBubble { get; set; }

        /// <summary>
        /// The Leo awareness and carbon values come in per-phase triples. Each is read from a
        /// column ending in _P1, _P2 or _P3, so adding a phase means adding a property, a column
        /// and a Read line together.
        /// </summary>
        public float LeoIncreaseResearchAwarenessP1 { get; set; }

        public float LeoIncreaseResearchAwarenessP2 { get; set; }

        public float LeoIncreaseResearchAwarenessP3 { get; set; }

        public float LeoDecreaseCarbonP1 { get; set; }

        public float LeoDecreaseCarbonP2 { get; set; }

        public float LeoDecreaseCarbonP3 { get; set; }

        public float CarbonRecoverSpeed { get; set; }

        /// <summary>
        /// There is one relief fund value for each of phases 1 to 3, read from Relief_Fund_Phase1
        /// through Relief_Fund_Phase3.
        /// </summary>
        public float ReliefFundPhase1 { get; set; }

        public float ReliefFundPhase2 { get; set; }

        public float ReliefFundPhase3 { get; set; }

        /// <summary>
        /// PerBudgetResearchAwareness and the three phase modifiers after it are stored as
        /// independent floats. Nothing here combines them; they are only loaded.
        /// </summary>
        public float PerBudgetResearchAwareness { get; set; }

        public float P1PerBudgetModify { get; set; }

        public float P2PerBudgetModify { get; set; }

        public float P3PerBudgetModify { get; set; }

        public float LeoAwarenessUiShow { get; set; }

        public float LeoCarbonUiShow { get; set; }

        public float RegionAwarenessThreshold { get; set; }

        public float GlobalAwarenessThreshold { get; set; }

        public int SmallNewsMinInterval { get; set; }

        public int SmallNewsLifetime { get; set; }

        public float DisplayMaxTemperature { get; set; }

        public float PopulationIconValue { get; set; }

        public float CurrencyPerDegree { get; set; }

        /// <summary>
        /// EnterP2Currency to EnterP4Currency are three separate floats, and there is no entry for
        /// phase 1. Nothing here requires the values to rise from one phase to the next.
        /// </summary>
        public float EnterP2Currency { get; set; }

        public float EnterP3Currency { get; set; }
        public float EnterP4Currency { get; set; }
        
        public float ShelterReducePercentage { get; set; }

        public int ShelterBuildTime { get; set; }

        /// <summary>
        /// Each of the four follower kinds (Carbon, Awareness, CCS, Special) has a float strength
        /// here and an int price below. Each value is read from a column named
        /// &lt;Kind&gt;_Follower_Strength or &lt;Kind&gt;_Follower_Price.
        /// </summary>
        public float CarbonFollowerStrength { get; set; }

        public float AwarenessFollowerStrength { get; set; }

        public float CCSFollowerStrength { get; set; }

        public float SpecialFollowerStrength { get; set; }

        public int CarbonFollowerPrice { get; set; }

        public int AwarenessFollowerPrice { get; set; }

        public int CCSFollowerPrice { get; set; }

        public int SpecialFollowerPrice { get; set; }

        /// <summary>
        /// The Special follower's currency buff and nerf are ints, read from
        /// Special_Follower_Currency_Buff and Special_Follower_Currency_Nerf.
        /// </summary>
        public int SpecialFollowerCurrencyBuff { get; set; }

        public int SpecialFollowerCurrencyNerf { get; set; }

        public int ChartMaxResearchModify { get; set; }

        public int MaxLab { get; set; }

        /// <summary>
        /// Read fills this property from the column Disatser_Cooldown, which is spelled the same
        /// way as the property name.
        /// </summary>
        public int DisatserCooldown { get; set; }

        /// <summary>
        /// The property name says Travel, but Read fills it from the column ExploreBornBlock.
        /// Renaming the property does not change which column it reads.
        /// </summary>
        public int TravelBornBlock { get; set; }

        public int StartYearOffset { get; set; }

        /// <summary>
        /// Fuel, health and jeep each have three ints: an Initial value, an InitialMax value and a
        /// Limit value. They are read from the matching Initial_, Initial_Max_ and Limit_ columns.
        /// </summary>
        public int InitialFuel { get; set; }
        public int InitialHealth { get; set; }
        public int InitialJeep { get; set; }

        public int InitialMaxFuel { get; set; }
        public int InitialMaxHealth { get; set; }
        public int InitialMaxJeep { get; set; }

        public int LimitFuel { get; set; }
        public int LimitHealth { get; set; }
        public int LimitJeep { get; set; }
        /// <summary>
        /// The next six properties have the same underscored names as their columns, so Read passes
        /// each property's own name as the key.
        /// </summary>
        public float Low_Res_Percent { get; set; }
        public float High_Res_Percent { get; set; }
        public int Res_Poor { get; set; }
        public int Res_Rich { get; set; }
        public float Water_Cost_PerTurn { get; set; }
        public float Repeat_Explore_Res { get; set; }

        /// <summary>
        /// InventoryCount is read from the column Initial_Inventory, and LootCount from
        /// Loot_Inventory. Neither property name matches its column.
        /// </summary>
        public int InventoryCount { get; set; }
        public int LootCount { get; set; }
        #endregion


        /// <summary>
        /// Fills this object from row nLineNumber by asking csvReader for one named column at a
        /// time. Each assignment sets a different property from its own column, so a new column can
        /// be added anywhere in the body.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // Keys are passed exactly as written and come in mixed styles: lower-case with
            // underscores, P-prefixed, and underscored Title_Case. Each key must match its header
            // in the form that csvReader looks up.
            AbilityPointIncreaseValue = csvReader.GetInt("ability_point_increase_value", nLineNumber);

            InitialDarkForceValue = csvReader.GetInt("initial_dark_force_value", nLineNumber);

            Phase1Temperature = csvReader.GetFloat("phase1_temperature", nLineNumber);
            Phase2Temperature = csvReader.GetFloat("phase2_temperature", nLineNumber);

            P1TemperatureMaintainValue = csvReader.GetFloat("P1_Temperature_Maintain_Value", nLineNumber);

            P2TemperatureMaintainValue = csvReader.GetFloat("P2_Temperature_Maintain_Value", nLineNumber);

            P3TemperatureMaintainValue = csvReader.GetFloat("P3_Temperature_Maintain_Value", nLineNumber);

            FirstDisasterInitialValue = csvReader.GetInt("first_disaster_initial_value", nLineNumber);

            P1DisasterGaugeLength = csvReader.GetFloat("P1_disaster_gauge_length", nLineNumber);

            P2DisasterGaugeLength = csvReader.GetFloat("P2_disaster_gauge_length", nLineNumber);

            P3DisasterGaugeLength = csvReader.GetFloat("P3_disaster_gauge_length", nLineNumber);

            P3DisasterAuto = csvReader.GetFloat("P3_disaster_auto", nLineNumber);

            P4DisasterAuto = csvReader.GetFloat("P4_disaster_auto", nLineNumber);

            BioccsFullBudget = csvReader.GetFloat("BioCCS_Full_Budget", nLineNumber);

            InitialBioccs = csvReader.GetFloat("Initial_BioCCS", nLineNumber);

            HotcycloneDelay = csvReader.GetInt("Hotcyclone_Delay", nLineNumber);

            SequenceDelay = csvReader.GetInt("Sequence_Delay", nLineNumber);

            MinCurrencyShow = csvReader.GetFloat("Min_Currency_Show", nLineNumber);

            MinTurnShow = csvReader.GetInt("Min_Turn_Show", nLineNumber);

            SequenceRandomMin = csvReader.GetFloat("Sequence_Random_Min", nLineNumber);

            SequenceRandomMax = csvReader.GetFloat("Sequence_Random_Max", nLineNumber);

            SpreadReduce = csvReader.GetFloat("Spread_Reduce", nLineNumber);

            InitialTempature = csvReader.GetFloat("Initial_Tempature", nLineNumber);

            InitialPlusTemperature = csvReader.GetFloat("Initial_Plus_Temperature", nLineNumber);

            MaxTempature = csvReader.GetFloat("Max_Tempature", nLineNumber);

            MaxCarbonAmount = csvReader.GetFloat("Max_Carbon_Amount", nLineNumber);

            DamageIncrease = csvReader.GetFloat("Damage_Increase", nLineNumber);

            ScaleIncrease = csvReader.GetFloat("Scale_Increase", nLineNumber);

            LinkSpeedCoef = csvReader.GetFloat("Link_Speed_Coef", nLineNumber);

            LinkIconInterval = csvReader.GetFloat("Link_Icon_Interval", nLineNumber);

            Lv1PollutionBubble = csvReader.GetInt("LV1_Pollution_Bubble", nLineNumber);

            Lv2PollutionBubble = csvReader.GetInt("LV2_Pollution_Bubble", nLineNumber);

            Lv3PollutionBubble = csvReader.GetInt("LV3_Pollution_Bubble", nLineNumber);

            LeoIncreaseResearchAwarenessP1 = csvReader.GetFloat("Leo_Increase_Research_Awareness_P1", nLineNumber);

            LeoIncreaseResearchAwarenessP2 = csvReader.GetFloat("Leo_Increase_Research_Awareness_P2", nLineNumber);

            LeoIncreaseResearchAwarenessP3 = csvReader.GetFloat("Leo_Increase_Research_Awareness_P3", nLineNumber);

            LeoDecreaseCarbonP1 = csvReader.GetFloat("Leo_Decrease_Carbon_P1", nLineNumber);

            LeoDecreaseCarbonP2 = csvReader.GetFloat("Leo_Decrease_Carbon_P2", nLineNumber);

            LeoDecreaseCarbonP3 = csvReader.GetFloat("Leo_Decrease_Carbon_P3", nLineNumber);

            CarbonRecoverSpeed = csvReader.GetFloat("Carbon_Recover_Speed", nLineNumber);

            ReliefFundPhase1 = csvReader.GetFloat("Relief_Fund_Phase1", nLineNumber);

            ReliefFundPhase2 = csvReader.GetFloat("Relief_Fund_Phase2", nLineNumber);

            ReliefFundPhase3 = csvReader.GetFloat("Relief_Fund_Phase3", nLineNumber);

            PerBudgetResearchAwareness = csvReader.GetFloat("Per_Budget_Research_Awareness", nLineNumber);

            P1PerBudgetModify = csvReader.GetFloat("P1_Per_Budget_Modify", nLineNumber);

            P2PerBudgetModify = csvReader.GetFloat("P2_Per_Budget_Modify", nLineNumber);

            P3PerBudgetModify = csvReader.GetFloat("P3_Per_Budget_Modify", nLineNumber);

            LeoAwarenessUiShow = csvReader.GetFloat("Leo_Awareness_UI_Show", nLineNumber);

            LeoCarbonUiShow = csvReader.GetFloat("Leo_Carbon_UI_Show", nLineNumber);

            RegionAwarenessThreshold = csvReader.GetFloat("Region_Awareness_Threshold", nLineNumber);

            GlobalAwarenessThreshold = csvReader.GetFloat("Global_Awareness_Threshold", nLineNumber);

            SmallNewsMinInterval = csvReader.GetInt("Small_News_Min_Interval", nLineNumber);

            SmallNewsLifetime = csvReader.GetInt("Small_News_Lifetime", nLineNumber);

            DisplayMaxTemperature = csvReader.GetFloat("Display_Max_Temperature", nLineNumber);

            PopulationIconValue = csvReader.GetFloat("Population_Icon_Value", nLineNumber);

            CurrencyPerDegree = csvReader.GetFloat("Currency_Per_Degree", nLineNumber);

            EnterP2Currency = csvReader.GetFloat("Enter_P2_Currency", nLineNumber);

            EnterP3Currency = csvReader.GetFloat("Enter_P3_Currency", nLineNumber);
            EnterP4Currency = csvReader.GetFloat("Enter_P4_Currency", nLineNumber);
            ShelterReducePercentage = csvReader.GetFloat("Shelter_Reduce_Percentage", nLineNumber);

            ShelterBuildTime = csvReader.GetInt("Shelter_Build_Time", nLineNumber);

            CarbonFollowerStrength = csvReader.GetFloat("Carbon_Follower_Strength", nLineNumber);

            AwarenessFollowerStrength = csvReader.GetFloat("Awareness_Follower_Strength", nLineNumber);

            CCSFollowerStrength = csvReader.GetFloat("CCS_Follower_Strength", nLineNumber);

            SpecialFollowerStrength = csvReader.GetFloat("Special_Follower_Strength", nLineNumber);

            CarbonFollowerPrice = csvReader.GetInt("Carbon_Follower_Price", nLineNumber);

            AwarenessFollowerPrice = csvReader.GetInt("Awareness_Follower_Price", nLineNumber);

            CCSFollowerPrice = csvReader.GetInt("CCS_Follower_Price", nLineNumber);

            SpecialFollowerPrice = csvReader.GetInt("Special_Follower_Price", nLineNumber);

            SpecialFollowerCurrencyBuff = csvReader.GetInt("Special_Follower_Currency_Buff", nLineNumber);

            SpecialFollowerCurrencyNerf = csvReader.GetInt("Special_Follower_Currency_Nerf", nLineNumber);

            ChartMaxResearchModify = csvReader.GetInt("Chart_Max_Research_Modify", nLineNumber);

            MaxLab = csvReader.GetInt("Max_Lab", nLineNumber);

            DisatserCooldown = csvReader.GetInt("Disatser_Cooldown", nLineNumber);

            // This is the only key in Read that has no underscores, unlike the keys around it.
            TravelBornBlock = csvReader.GetInt("ExploreBornBlock", nLineNumber);

            StartYearOffset = csvReader.GetInt("StartYearOffset", nLineNumber);

            InitialFuel = csvReader.GetInt("Initial_Fuel", nLineNumber);
            InitialHealth = csvReader.GetInt("Initial_Health", nLineNumber);
            InitialJeep = csvReader.GetInt("Initial_Jeep", nLineNumber);

            InitialMaxFuel = csvReader.GetInt("Initial_Max_Fuel", nLineNumber);
            InitialMaxHealth = csvReader.GetInt("Initial_Max_Health", nLineNumber);
            InitialMaxJeep = csvReader.GetInt("Initial_Max_Jeep", nLineNumber);

            LimitFuel = csvReader.GetInt("Limit_Fuel", nLineNumber);
            LimitHealth = csvReader.GetInt("Limit_Health", nLineNumber);
            LimitJeep = csvReader.GetInt("Limit_Jeep", nLineNumber);
            Low_Res_Percent = csvReader.GetFloat("Low_Res_Percent", nLineNumber);
            High_Res_Percent = csvReader.GetFloat("High_Res_Percent", nLineNumber);
            Res_Poor = csvReader.GetInt("Res_Poor", nLineNumber);
            Res_Rich = csvReader.GetInt("Res_Rich", nLineNumber);
            Water_Cost_PerTurn = csvReader.GetFloat("Water_Cost_PerTurn", nLineNumber);
            Repeat_Explore_Res = csvReader.GetFloat("Repeat_Explore_Res", nLineNumber);
            // Each of these two column keys differs from the name of the property it fills.
            InventoryCount = csvReader.GetInt("Initial_Inventory", nLineNumber);
            LootCount = csvReader.GetInt("Loot_Inventory", nLineNumber);
        }
    }
}

/*
 * Holds one ability record read from a CSV row. Read copies every property from its column on the
 * given row, using GetInt for int properties and GetFloat for float ones. Column headers follow
 * the property name split into underscore-separated words, for example PopulationPollutionModifier
 * from "Population_Pollution_Modifier", with CCS kept upper case in the headers. Each assignment
 * in Read stands alone, so reading order carries no dependency between properties.
 */
namespace Assets.Script.Plugin.Models
{
	public class AbilityCollectionStatic : FEBaseStaticModel, IConfigItem
    {
        public AbilityCollectionStatic()
        {
        }


	    /// <summary>
	    /// The type of each property decides which reader call Read uses for it, so changing a
	    /// property between int and float also means changing the matching Get call.
	    /// </summary>
	    public int SkillType { get; set; }

	    public int BelongRegion { get; set; }

	    public int ImportRegion { get; set; }

	    public float PollutionIncrease { get; set; }

	    public float PopulationPollutionModifier { get; set; }

	    public float PollutionExport { get; set; }

	    public float PollutionExportBonus { get; set; }

	    public float AwarenessOneTurn { get; set; }

	    public float AwarenessTotal { get; set; }

	    /// <summary>
	    /// ProfitOneTurn, ProfitTotal and LeoReduce are read as floats like the other effect
	    /// values.
	    /// </summary>
	    public float ProfitOneTurn { get; set; }
	    public float ProfitTotal { get; set; }
	    public float LeoReduce { get; set; }
	    /// <summary>
	    /// Cost is assigned twice in Read from the same "Cost" column; the later read leaves the
	    /// same value.
	    /// </summary>
	    public int Cost { get; set; }

	    public int AffectLink { get; set; }

	    public float ProfitShow { get; set; }

	    public float CarbonShow { get; set; }

	    public float AwarenessShow { get; set; }

	    public float DisasterModify { get; set; }

	    public int ComboSkill { get; set; }

	    /// <summary>
	    /// ComboProfit is read as an int while ComboCarbon is read as a float.
	    /// </summary>
	    public int ComboProfit { get; set; }

	    public float ComboCarbon { get; set; }

	    public int StopAwarenessTurn { get; set; }

	    public float ReduceDisasterAwareness { get; set; }

	    public float ResearchReduce { get; set; }

	    public float ShelterModify { get; set; }


        /// <summary>
        /// These six follower and slowdown values are read last in Read, after the other columns.
        /// </summary>
        public int EnableCarbonFollower { get; set; }

        public int EnableAwarenessFollower { get; set; }

        public int EnableCCSFollower { get; set; }

        public int EnableSpecialFollower { get; set; }

        public int SlowdownLeo { get; set; }

        public int SlowdownFollower { get; set; }

        /// <summary>
        /// Read fills this group from "Affect_Disaster_Type" through "Spread_Show" in declaration
        /// order.
        /// </summary>
        public int AffectDisasterType { get; set; }

        public int UnlockBlockGroup { get; set; }

        public float TriggerChanceUp { get; set; }

        public float SpreadInRegion { get; set; }

        public float IncreaseDamage { get; set; }

        public int IncreaseDuration { get; set; }

        public int IncreaseSpreadRange { get; set; }

        public float IncreaseCarbon { get; set; }

        public float ReduceAwareness { get; set; }

        public int UnlockReturnToken { get; set; }

        public float ReduceCcsProgression { get; set; }

        public float ReduceWarThreshold { get; set; }

        public int UnlockAutoWar { get; set; }

        /// <summary>
        /// The two show values here are floats, read with GetFloat like ProfitShow, CarbonShow and
        /// AwarenessShow.
        /// </summary>
        public float DamageShow { get; set; }

        public float SpreadShow { get; set; }

        /// <summary>
        /// Overwrites every property from row nLineNumber; a column header that does not match the
        /// table's header text is handled however CsvReaderAdapter handles an unknown column.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            SkillType = csvReader.GetInt("Skill_Type", nLineNumber);
            BelongRegion = csvReader.GetInt("Belong_Region", nLineNumber);
            ImportRegion = csvReader.GetInt("Import_Region", nLineNumber);
            PollutionIncrease = csvReader.GetFloat("Pollution_Increase", nLineNumber);
            PopulationPollutionModifier = csvReader.GetFloat("Population_Pollution_Modifier", nLineNumber);
            PollutionExport = csvReader.GetFloat("Pollution_Export", nLineNumber);
            PollutionExportBonus = csvReader.GetFloat("Pollution_Export_Bonus", nLineNumber);
            AwarenessOneTurn = csvReader.GetFloat("Awareness_One_Turn", nLineNumber);
            AwarenessTotal = csvReader.GetFloat("Awareness_Total", nLineNumber);
            ProfitOneTurn = csvReader.GetFloat("Profit_One_Turn", nLineNumber);
            ProfitTotal = csvReader.GetFloat("Profit_Total", nLineNumber);
            LeoReduce = csvReader.GetFloat("Leo_Reduce", nLineNumber);
            Cost = csvReader.GetInt("Cost", nLineNumber);
            AffectLink = csvReader.GetInt("Affect_Link", nLineNumber);
            ProfitShow = csvReader.GetFloat("Profit_Show", nLineNumber);
            CarbonShow = csvReader.GetFloat("Carbon_Show", nLineNumber);
            AwarenessShow = csvReader.GetFloat("Awareness_Show", nLineNumber);
            DisasterModify = csvReader.GetFloat("Disaster_Modify", nLineNumber);
            ComboSkill = csvReader.GetInt("Combo_Skill", nLineNumber);
            ComboProfit = csvReader.GetInt("Combo_Profit", nLineNumber);
            ComboCarbon = csvReader.GetFloat("Combo_Carbon", nLineNumber);
            StopAwarenessTurn = csvReader.GetInt("Stop_Awareness_Turn", nLineNumber);
            ReduceDisasterAwareness = csvReader.GetFloat("Reduce_Disaster_Awareness", nLineNumber);
            ResearchReduce = csvReader.GetFloat("Research_Reduce", nLineNumber);
            ShelterModify = csvReader.GetFloat("Shelter_Modify", nLineNumber);
            Cost = csvReader.GetInt("Cost", nLineNumber);
            AffectDisasterType = csvReader.GetInt("Affect_Disaster_Type", nLineNumber);
            UnlockBlockGroup = csvReader.GetInt("Unlock_Block_Group", nLineNumber);
            TriggerChanceUp = csvReader.GetFloat("Trigger_Chance_Up", nLineNumber);
            SpreadInRegion = csvReader.GetFloat("Spread_In_Region", nLineNumber);
            IncreaseDamage = csvReader.GetFloat("Increase_Damage", nLineNumber);
            IncreaseDuration = csvReader.GetInt("Increase_Duration", nLineNumber);
            IncreaseSpreadRange = csvReader.GetInt("Increase_Spread_Range", nLineNumber);
            IncreaseCarbon = csvReader.GetFloat("Increase_Carbon", nLineNumber);
            ReduceAwareness = csvReader.GetFloat("Reduce_Awareness", nLineNumber);
            UnlockReturnToken = csvReader.GetInt("Unlock_Return_Token", nLineNumber);
            // Header uses upper-case "CCS" although the property spells it ReduceCcsProgression.
            ReduceCcsProgression = csvReader.GetFloat("Reduce_CCS_Progression", nLineNumber);
            ReduceWarThreshold = csvReader.GetFloat("Reduce_War_Threshold", nLineNumber);
            UnlockAutoWar = csvReader.GetInt("Unlock_Auto_War", nLineNumber);
            DamageShow = csvReader.GetFloat("Damage_Show", nLineNumber);
            SpreadShow = csvReader.GetFloat("Spread_Show", nLineNumber);


            // Header "Enable_CCS_Follower" matches the property's upper-case CCS spelling here.
            this.EnableCarbonFollower = csvReader.GetInt("Enable_Carbon_Follower",  nLineNumber);
            this.EnableAwarenessFollower = csvReader.GetInt("Enable_Awareness_Follower",  nLineNumber);
            this.EnableCCSFollower = csvReader.GetInt("Enable_CCS_Follower",  nLineNumber);
            this.EnableSpecialFollower = csvReader.GetInt("Enable_Special_Follower",  nLineNumber);
            this.SlowdownLeo = csvReader.GetInt("Slowdown_Leo",  nLineNumber);
            this.SlowdownFollower = csvReader.GetInt("Slowdown_Follower",  nLineNumber);
            
        }

	}
}

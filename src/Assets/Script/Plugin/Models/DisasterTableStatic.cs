/*
 * Holds one row of the disaster table as 21 values covering ids, lifetime, spread, damage,
 * increases, costs and asset names. Read fills each property from its underscored column header on
 * the given line. It picks GetInt, GetFloat or GetString to match the property's type.
 */
using Assets.Script.Plugin.Utilities;
using System.Text;

namespace Assets.Script.Plugin.Models
{
    public class DisasterTableStatic : FEBaseStaticModel, IConfigItem
    {
        public int DisasterId { get; set; }
        /// <summary>
        /// LocName, VfxPerfab and LaunchButton are the three text columns and are read with
        /// GetString.
        /// </summary>
        public string LocName { get; set; }
        public int DisasterType { get; set; }
        public int LifeTime { get; set; }
        public int LifeTimeIncrease { get; set; }
        public int SpreadRange { get; set; }
        /// <summary>
        /// SpreadThreshold and SpreadReduce are floats, unlike the other spread fields, and are
        /// read with GetFloat.
        /// </summary>
        public float SpreadThreshold { get; set; }
        public float SpreadReduce { get; set; }
        public int SpreadDelay { get; set; }
        public int SequenceDelay { get; set; }
        public int DisasterDamage { get; set; }
        /// <summary>
        /// All four Increase properties are floats read with GetFloat.
        /// </summary>
        public float IncreaseAwareness { get; set; }
        public float IncreaseAwarenessGlobal { get; set; }
        public float IncreaseCarbon { get; set; }
        public float IncreaseToken { get; set; }
        public int InteractCost { get; set; }
        /// <summary>
        /// Read looks this column up by the exact header VFX_Perfab, so that literal has to match
        /// the CSV file.
        /// </summary>
        public string VfxPerfab { get; set; }
        public int DisasterStage { get; set; }
        /// <summary>
        /// DisasterScale is the last float column; changing any property between int and float
        /// means changing its getter in Read as well.
        /// </summary>
        public float DisasterScale { get; set; }
        public int LaunchCost { get; set; }
        public string LaunchButton { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // All 21 getters receive the same nLineNumber, so every field comes from one row.
            this.DisasterId = csvReader.GetInt("Disaster_ID", nLineNumber);
            this.LocName = csvReader.GetString("LOC_NAME", nLineNumber);
            this.DisasterType = csvReader.GetInt("Disaster_Type", nLineNumber);
            this.LifeTime = csvReader.GetInt("Life_Time", nLineNumber);
            this.LifeTimeIncrease = csvReader.GetInt("Life_Time_Increase", nLineNumber);
            this.SpreadRange = csvReader.GetInt("Spread_Range", nLineNumber);
            this.SpreadThreshold = csvReader.GetFloat("Spread_Threshold", nLineNumber);
            this.SpreadReduce = csvReader.GetFloat("Spread_Reduce", nLineNumber);
            this.SpreadDelay = csvReader.GetInt("Spread_Delay", nLineNumber);
            this.SequenceDelay = csvReader.GetInt("Sequence_Delay", nLineNumber);
            this.DisasterDamage = csvReader.GetInt("Disaster_Damage", nLineNumber);
            this.IncreaseAwareness = csvReader.GetFloat("Increase_Awareness", nLineNumber);
            this.IncreaseAwarenessGlobal = csvReader.GetFloat("Increase_Awareness_Global", nLineNumber);
            this.IncreaseCarbon = csvReader.GetFloat("Increase_Carbon", nLineNumber);
            this.IncreaseToken = csvReader.GetFloat("Increase_Token", nLineNumber);
            this.InteractCost = csvReader.GetInt("Interact_Cost", nLineNumber);
            this.VfxPerfab = csvReader.GetString("VFX_Perfab", nLineNumber);
            this.DisasterStage = csvReader.GetInt("Disaster_Stage", nLineNumber);
            this.DisasterScale = csvReader.GetFloat("Disaster_Scale", nLineNumber);
            this.LaunchCost = csvReader.GetInt("Launch_Cost", nLineNumber);
            this.LaunchButton = csvReader.GetString("Launch_Button", nLineNumber);
        }
    }
}

/*
 * Holds one CSV row of five int values keyed by a skill id, each read through GetInt from the
 * column named in Read. Underscored headers such as Skill_ID and Cost_Modify differ from the
 * property names, so Read is where each column is tied to its property.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class DisasterAffectAbilityList : FEBaseStaticModel, IConfigItem
    {
        public int SkillId { get; set; }
        public int AffectDisaster { get; set; }
        public int MoneyProvide { get; set; }
        public int CostModify { get; set; }
        public int Duration { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.SkillId = csvReader.GetInt("Skill_ID", nLineNumber);
            this.AffectDisaster = csvReader.GetInt("Affect_Disaster", nLineNumber);
            this.MoneyProvide = csvReader.GetInt("Money_Provide", nLineNumber);
            this.CostModify = csvReader.GetInt("Cost_Modify", nLineNumber);
            this.Duration = csvReader.GetInt("Duration", nLineNumber);
        }
    }
}

/*
 * Holds one ability group row: Read fills its four properties from their columns, keeping
 * ContainAbility as raw text and reading IsSound as a 16-bit value through GetWord.
 */
namespace Assets.Script.Plugin.Models
{
	public class AbilityGroupStatic : FEBaseStaticModel, IConfigItem
    {
        public AbilityGroupStatic()
        {
        }


	    public string ContainAbility { get; set; }

	    public string LocGroupName { get; set; }

	    public int BelongRegionId { get; set; }
        
	    public short IsSound { get; set; }


	    public void Read(CsvReaderAdapter csvReader, int nLineNumber)
	    {
	        ContainAbility = csvReader.GetString("Contain_Ability", nLineNumber);
	        LocGroupName = csvReader.GetString("LOC_GROUP_NAME", nLineNumber);
	        BelongRegionId = csvReader.GetInt("Belong_Region_ID", nLineNumber);
	        IsSound = csvReader.GetWord("Is_Sound", nLineNumber);
	    }
	}
}

/*
 * Plain data holder for one ability behaviour record. Unlike the other models here it has no Read
 * method, so its values are set through the public setters by whatever code builds it.
 */
namespace Assets.Script.Plugin.Models
{
	public class AbilityBehaviourStatic : FEBaseStaticModel
	{
	    public AbilityBehaviourStatic()
	    {
	    }


	    public int DisasterID { get; set; }

	    public int BelongRegion { get; set; }

	    public string LocName { get; set; } //string

	    public int CharacterType { get; set; }

	    public string BehaviourType { get; set; } //string

	    public int Level { get; set; }

	    public string LocExplain { get; set; } //string

	    public string LocDescription { get; set; } //string

	    public int UiPosition { get; set; }

	    public int PreRequestAbilityId01 { get; set; }

	    public int PreRequestAbilityId02 { get; set; }

	    public int Cost { get; set; }

	    public float PollutionIncrease { get; set; }

	    public int Icon { get; set; }

	    public float SpreadBetweenRegion { get; set; }


    }
}

/*
 * Holds one row of ability influence settings: costs, speeds, additive amounts, currency figures
 * and category values. The class has no reading method of its own, so every value stays at its
 * type default until code outside this class assigns it through the setters.
 */
namespace Assets.Script.Plugin.Models
{
	public class AbilityInfluenceStatic : FEBaseStaticModel
	{
	    public AbilityInfluenceStatic()
	    {
	    }


	    public int Cost { get; set; }

	    public int BelongRegion { get; set; }

	    public string BehaviourType { get; set; } //string

	    public float InsideSpeed { get; set; }

	    public float LinkSpeed { get; set; }

	    public float InsideAdd { get; set; }

	    public float LinkAdd { get; set; }

	    public float DefenseSpeed { get; set; }

	    public float CurrencyModifier { get; set; }

	    public float ImmediateCurrency { get; set; }

	    public int Category01 { get; set; }

	    public int Category02 { get; set; }

	    public int Category03 { get; set; }


	    public int Category04 { get; set; }

	    public int Category05 { get; set; }

	    public int Category06 { get; set; }

	    /// <summary>
	    /// The three gauge values are separate properties with no link in code to Category04
	    /// through Category06, so changing one never updates another.
	    /// </summary>
	    public int Category04Gauge { get; set; }
	    public int Category05Gauge { get; set; }
	    public int Category06Gauge { get; set; }
	    public int EconomicCoef { get; set; }
	    public int CultureCoef { get; set; }

	}
}

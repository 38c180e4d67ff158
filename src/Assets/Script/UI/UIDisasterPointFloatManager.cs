// Floats "+points" over the HUD's disaster point gauge when the player gains disaster points (fractions shown).
namespace Assets.Script.UI
{
	public class UIDisasterPointFloatManager : UIPointFloatManager
	{
		protected override string FormatPoints(float value)
		{
			return "+" + value.ToString("0.#");
		}
	}
}

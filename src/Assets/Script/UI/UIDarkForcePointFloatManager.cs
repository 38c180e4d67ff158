// Floats "+DFP" over the HUD's dark force point counter when the player gains dark force points.
using UnityEngine;

namespace Assets.Script.UI
{
	public class UIDarkForcePointFloatManager : UIPointFloatManager
	{
		protected override string FormatPoints(float value)
		{
			return "+" + Mathf.RoundToInt(value);
		}
	}
}

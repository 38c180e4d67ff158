// Scenario 2's dark force point VFX manager: the same flights with scenario 2's coin.
using Assets.Script.Utilities;

namespace Assets.Script.UI
{
	public class DarkForcePointVFXManager_Scenario2 : DarkForcePointVFXManager
	{
		protected override EPoolObjectType PoolType
		{
			get { return EPoolObjectType.DARKFORCE_POINT_SCENARIO_2_NEW; }
		}
	}
}

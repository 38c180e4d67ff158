/*
 * A scenario variant where secondary disasters depend on abilities learnt through
 * AbilityManager_Scenario2. A type with no learnt ability always gets false.
 */
using Assets.Script.Data;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Skill;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class DisasterSequenceManager_Scenario2 : DisasterSequenceManager
    {
		/// <summary>
		/// Random.Range with floats includes both ends, so a TriggerChanceUp of 0.3 passes about
		/// 30% of the time.
		/// </summary>
		public override bool CheckSecondaryDisasterTriggerChance(EDisasterType disasterType)
		{
			bool flag = false;
			if((AbilityManager.Instance as AbilityManager_Scenario2).LearntSecondaryDisasterAbilities.ContainsKey(disasterType))
			{
				float chance = ((AbilityManager.Instance as AbilityManager_Scenario2).LearntSecondaryDisasterAbilities[disasterType] as LearntAbilityDisaster).TriggerChanceUp;
				float rand = UnityEngine.Random.Range(0f,1f);
				
				if(rand <= chance)
				{
					flag = true;
				}
			}
			
			return flag;
		}


		/// <summary>
		/// There is no randomness here: any positive SpreadInRegion allows the spread.
		/// </summary>
		public override bool CheckSecondaryDisasterSpreadInRegion(EDisasterType disasterType)
		{
			bool flag = false;
			
			if((AbilityManager.Instance as AbilityManager_Scenario2).LearntSecondaryDisasterAbilities.ContainsKey(disasterType))
			{
				float spread = ((AbilityManager.Instance as AbilityManager_Scenario2).LearntSecondaryDisasterAbilities[disasterType] as LearntAbilityDisaster).SpreadInRegion;
				if(spread > 0)
				{//There is a chance to spread the second disaster
					flag = true;
				}
			}
			
			return flag;
		}
    }
}

/*
 * Supplies the disaster rules in this scenario that depend on learnt abilities. It reads ability
 * data through AbilityManager.Instance cast to AbilityManager_Scenario2, and world state through
 * WorldManager.Instance. Each query looks up the disaster type, or WAR, in the learnt common or
 * war ability dictionary. When an entry is present it applies one field of that
 * LearntAbilityDisaster; when absent it falls back to a neutral value such as 0, false or a
 * multiplier of 1. It also builds this scenario's block cluster data and attaches the HUD VFX
 * managers to named children of the HUD VFX canvas.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.UI;
using Assets.Script.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;

namespace Assets.Script.Manager
{
    public class DisasterManager_Scenario2 : DisasterManager
    {
        public DisasterManager_Scenario2()
        {
        }

        // skill interface
        public override void UpdateCCSReduceByDisaster(DisasterBase disaster)
        {
            // Only debris flows drain research points, and they drain every region by the same
            // fraction: with ReduceCCSBySkills at 0.1, a region holding 200 points drops to 180.
            if (disaster.type == EDisasterType.DEBRISFLOW)
            {
                foreach (KeyValuePair<int, Region> regionPair in WorldManager.Instance.GetRegionDictionary())
                {
                    regionPair.Value.RegionBioResearchPoints -= regionPair.Value.RegionBioResearchPoints * WorldManager.Instance.ReduceCCSBySkills;
                }
            }
        }

        // skill interface
        public override float IncreaseCarbonBySkills(EDisasterType disasterType)
        {
            // Stays 0 when no common ability has been learnt for this disaster type, so no extra
            // carbon is returned.
            float retIncreaseCarbon = 0f;
            if (((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities.ContainsKey(disasterType))
            {
                retIncreaseCarbon = ((LearntAbilityDisaster)(((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities[disasterType])).IncreaseCarbon;
            }

            return retIncreaseCarbon;
        }

        public override bool CheckVulnerableHPForWar(int cityId)
        {
            bool isInVulnerableHealthPoint = false;

            // A city with no source node, or with zero or negative health, never counts as
            // vulnerable.
            SourceNode source = WorldManager.Instance.GetSourceNode(cityId);
            if (source != null && source.CityHealthPoint > 0)
            {
                // skill effect: reduce rise war threshold
                float increaseNum = 1f;
                // The war ability widens the threshold rather than changing health: with
                // ReduceWarThreshold at 0.2 the limit becomes 1.2 times the vulnerable health.
                if (((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntWarDisasterAbilities.ContainsKey(EDisasterType.WAR))
                {
                    LearntAbilityDisaster learnSkill = (LearntAbilityDisaster)(((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntWarDisasterAbilities[EDisasterType.WAR]);
                    increaseNum = 1 + learnSkill.ReduceWarThreshold;
                }

                // The comparison is strict: with vulnerable health 100 and a factor of 1.2, a city
                // at 110 is vulnerable and one at exactly 120 is not.
                if (source.CityHealthPoint < source.CityVulnerableHealthPoint * increaseNum)
                {
                    isInVulnerableHealthPoint = true;
                }
            }

            return isInVulnerableHealthPoint;
        }

        public override int GetDisasterLifeTime(EDisasterType disasterType, int stage)
        {
            int originAwakeCount = 0;        

            // Looks up the static rows for this disaster type and stage; if several match, only
            // the first is used.
            List<DisasterTableStatic> disasterTable = StaticDataManager.Instance.Filter<DisasterTableStatic>(
                delegate(DisasterTableStatic table) { return table.DisasterId == (int)disasterType && table.DisasterStage == stage; });

            // With no matching row the lifetime is 0, and the duration bonus is not added either.
            if (disasterTable.Count > 0)
            {
                // skill effect: increase awake count of disasters
                int increaseNum = 0;
                if (((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities.ContainsKey(disasterType))
                {
                    increaseNum = ((LearntAbilityDisaster)(((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities[disasterType])).IncreaseDuration;
                }

                // Base lifetime plus the learnt duration bonus, e.g. a table lifetime of 3 and
                // IncreaseDuration of 2 gives 5.
                originAwakeCount = disasterTable[0].LifeTime + increaseNum;
            }

            return originAwakeCount;
        }

        public override bool IsAutoTriggerWar()
        {
            bool isTriggerWar = false;

            // skill effect : unlock auto war
             if (((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntWarDisasterAbilities.ContainsKey(EDisasterType.WAR))
             {
                 LearntAbilityDisaster learnWar = (LearntAbilityDisaster)(((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntWarDisasterAbilities[EDisasterType.WAR]);
                 // Having the war ability learnt is not enough; its UnlockAutoWar value must also
                 // be positive.
                 if (learnWar.UnlockAutoWar > 0)
                 {
                     isTriggerWar = true;
                 }
             }

            return isTriggerWar;
        }

        public override bool IsTokenRetrieveEnable(EDisasterType disasterType)
        {
            bool isRetrieveEnableVal = false;

            // The entry is read only after ContainsKey succeeds, because && stops at the first
            // false operand.
            if (((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities.ContainsKey(disasterType) &&
                ((LearntAbilityDisaster)(((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities[disasterType])).UnlockReturnToken > 0)
            {
                isRetrieveEnableVal = true;
            }

            return isRetrieveEnableVal;
        }

        protected override void _InitBlockClusterData()
        {
            _blockClusterData = new BlockClusterData_Scenario2();
        }

        protected override int GetIncreaseSpreadRangeBySkills(EDisasterType disasterType)
        {
            // Extra spread range from the learnt ability for this type, 0 when none is learnt.
            int retSpreadRangeIncrease = 0;
            if (((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities.ContainsKey(disasterType))
            {
                retSpreadRangeIncrease = ((LearntAbilityDisaster)(((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities[disasterType])).IncreaseSpreadRange;
            }

            return retSpreadRangeIncrease;
        }

        protected override float GetIncreaseDamageBySkills(EDisasterType disasterType)
        {
            // Returns a multiplier, not a bonus: 1 with no ability, 1.3 with IncreaseDamage at
            // 0.3.
            float retIncreaseDamage = 1f;
            if (((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities.ContainsKey(disasterType))
            {
                retIncreaseDamage += ((LearntAbilityDisaster)(((AbilityManager_Scenario2)(AbilityManager.Instance)).LearntCommonDisasterAbilities[disasterType])).IncreaseDamage;
            }

            return retIncreaseDamage;
        }

        protected override void _InitDisasterVFXCanvas()
        {
            // The lookups go by exact child name and each result is used directly below, so every
            // named child must exist under the HUD VFX canvas.
            Transform damageCanvasTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterDamageVFXManager");
            Transform pointCanvasTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterPointVFXManager");
            Transform darkForceCanvasTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DarkForcePointVFXManager");
            Transform hintCanvasTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterHintVFXManager");

            // Each manager is added as a component and initialised at once; the damage, point and
            // hint managers are kept in fields.
            disasterDamageVFXManager = damageCanvasTrans.gameObject.AddComponent<DisasterDamageVFXManager>();
            disasterDamageVFXManager.Initialize();

            disasterPointVFXManager = pointCanvasTrans.gameObject.AddComponent<DisasterPointVFXManager>();
            disasterPointVFXManager.Initialize();

            disasterHintVFXManager = hintCanvasTrans.gameObject.AddComponent<DisasterHintVFXManager>();
            disasterHintVFXManager.Initialize();

            // The dark-force manager is added and initialised in place, but is not kept in a field
            // here.
            darkForceCanvasTrans.gameObject.AddComponent<DarkForcePointVFXManager_Scenario2>().Initialize();
        }
    }
}

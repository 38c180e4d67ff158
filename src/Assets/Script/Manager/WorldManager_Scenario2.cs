/*
 * Specializes the world manager for one scenario by overriding its hooks. Link-line updates do
 * nothing, and learnt disaster abilities add to a shared CCS reduction total. A source node's
 * per-turn carbon growth is scaled down by its region's and key 0's reduction percents. Manual
 * coin creation plays out over frames as a coroutine that raises DFP one coin at a time.
 */
using Assets.Script.Data;
using Assets.Script.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class WorldManager_Scenario2 : WorldManager
    {
        protected override void _OnUpdateLinkLine()
        {
        }

        protected override void OnAbilityGenerated(object sender, AbilityGenerateEventArgs args)
        {
            if (args.type == SkillType.COMMON_DISASTER)
            {
                // Assumes that the dictionary entry for a disaster skill id is a
                // LearntAbilityDisaster.
                var ability = AbilityManager.Instance.AbilityDictionary[args.id] as LearntAbilityDisaster;
                if (ability.ReduceCcsProgression > 0)
                {
                    ReduceCCSBySkills += ability.ReduceCcsProgression;
                }
            }
        }

        public override float GetCarbonGrowthPerTurn(int sourceId)
        {
            float resultValue = 0;
            SourceNode cityNode = WorldManager.Instance.GetSourceNode(sourceId);
            if (cityNode != null)
            {
                resultValue = cityNode.sourceTable.CarbonGrowthPreturn;
                float totalReducePercent = 0;
                int nodeRegionId = cityNode.GetBelongRegionId();

                if (currentWorldReaction.carbonReducePercentDic.ContainsKey(nodeRegionId))
                    totalReducePercent += currentWorldReaction.carbonReducePercentDic[nodeRegionId];

                // Key 0 applies to every node, whatever its region. For example, a base of 10 with
                // a region percent of 0.2 and a key 0 percent of 0.1 gives 10 * (1 - 0.3) = 7.
                if (currentWorldReaction.carbonReducePercentDic.ContainsKey(0))
                    totalReducePercent += currentWorldReaction.carbonReducePercentDic[0];

                resultValue = resultValue * (1.0f - totalReducePercent);
            }

            return resultValue;
        }

        public override bool GetAnyPollutionAbilityLearned()
        {
            // Pollution abilities count as learned unconditionally in this scenario.
            return true;
        }

        public override void ManuallyCreateCoin(int regionId, int coinCount, int cityId)
        {
            StartCoroutine(PlayDFPCoroutine(regionId, coinCount, cityId));
        }

        private IEnumerator PlayDFPCoroutine(int regionId, int coinCount, int cityId)
        {
            // Starting the counter at the interval makes the first coin spawn on the first frame
            // with no wait.
            _DFPVfxDelayCounter = _DFPVfxDelayInterval;
            while (coinCount > 0)
            {
                _DFPVfxDelayCounter += TimeManager.Instance.deltaTime;
                if (_DFPVfxDelayCounter >= _DFPVfxDelayInterval)
                {
                    var coinCollectVFX = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_RED);
                    coinCollectVFX.transform.position = GetSourceNode(cityId).gameObject.transform.position;

                    DarkForceManager.Instance.IncreaseDFP((int)WorldManager.Instance.OneCoinValue);
                    coinCount--;
                    _DFPVfxDelayCounter = 0;
                }
                // Waits one frame per loop, so with an interval of 0.5 the three coins of a count
                // of 3 appear about 0.5 apart.
                yield return null;
            }
        }
    }
}

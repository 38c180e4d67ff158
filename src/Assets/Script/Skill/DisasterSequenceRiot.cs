/*
 * Riot sequence that never spreads through TriggerDisasterOutCity and queues follow-ups only from
 * its own GenerateOutCityDisaster. That method first checks the game phase. It then skips
 * destroyed cities, cities already listing this disaster's unique id, and cities already under
 * human-conflict influence. For any other city it queues a SequenceData from the disaster to that
 * city in DisasterSequenceManager.
 */
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// 人间冲突的次生灾害序列
    /// </summary>
    public class DisasterSequenceRiot: DisasterSequenceBase
    {
        public DisasterSequenceRiot()
        {
        }

        /// <summary>
        /// 人间冲突特殊原因，禁止传播到非本城市的其他城市上
        /// </summary>
        public override void TriggerDisasterOutCity(DisasterBase disaster)
        {
            // do nothing
        }

        /// <summary>
        /// 人间冲突的主要原因，人间冲突只感染其传播途径上的城市。
        /// 其传播途径感染的源头目前有两种，一种是“从一点到另一个点”，一种是“从源头到点”
        /// </summary>
        public override bool GenerateOutCityDisaster(SourceNode source, DisasterBase disaster)
        {
            bool actionResult = false;
            // Returns false before any table lookup when the game phase rules out a riot.
            if (!_isGamePhaseQualified(EDisasterType.RIOT))
            {   // 不满足灾害出现时间条件不允许触发三次灾害
                return false;
            }
            GlobalTableStatic globalData = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            if (!source.GetIsDestroyed() && !source.CityDisasterList.Contains(disaster.UniqueId))
            {
                // An influenced city returns false without queueing anything.
                if(source.HumanConflictInfluenced == true)
                {
                    return actionResult;
                }
                // Delays shorter than HumanConflictSpreadDelayMin are raised to that minimum;
                // longer delays are kept.
                int riotSpreadDelay = disaster.SpreadDelay;
                // 保证人间冲突相邻灾害之间至少有1个轮次，不然会太快
                if(riotSpreadDelay < DisasterManager.Instance.HumanConflictSpreadDelayMin)
                {
                    riotSpreadDelay = DisasterManager.Instance.HumanConflictSpreadDelayMin;
                }

                // Scale and damage increases multiply the global and parent factors, for example
                // 1.2 × 1.1 = 1.32.
                float secdisScaleIncreaseOnSpread = globalData.ScaleIncrease * disaster.ScaleIncreaseOnSpread;
                float secdisDamageIncreaseOnSpread = globalData.DamageIncrease * disaster.DamageIncreaseOnSpread;
                // Each hop lowers the range by one, so a range of 3 gives 2 for the next city.
                int spreadRange = disaster.spreadRange - 1;
                SequenceData newDisasterSequenceData = new SequenceData(disaster.type, 
                    riotSpreadDelay, 
                    disaster.transform.position,
                    source.transform.position,
                    1.0f, 
                    disaster.SequenceId, 
                    disaster.UniqueId, 
                    source.BelongBlock, 
                    1f, 
                    spreadRange, 
                    secdisScaleIncreaseOnSpread,
                    secdisDamageIncreaseOnSpread);
                // The new data reuses the parent's unique id and is queued under that same id.
                DisasterSequenceManager.Instance.InsertInDisasterSequence(disaster.UniqueId, newDisasterSequenceData);
                actionResult = true;
            }
            return actionResult;
        }
    }
}

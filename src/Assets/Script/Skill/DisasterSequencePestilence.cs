/*
 * Pestilence sequence that keeps spread between cities inside the plague's region unless
 * SkillMapManager allows cross-region spread, in which case the base out-of-city trigger runs.
 * Otherwise it walks the static city links of the disaster's influenced source city. For each
 * linked city it checks that the city is in the affected block's region, exists and is not
 * destroyed, and that it passes the manager's region-range and trigger-chance checks. Cities that
 * pass go to GenerateOutCityDisaster. The class also supplies the pestilence spread effect from
 * the object pool.
 */
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// 瘟疫的次生灾害序列
    /// </summary>
    public class DisasterSequencePestilence: DisasterSequenceBase
    {
        public DisasterSequencePestilence()
        {
        }

        public override void TriggerDisasterInCity(DisasterBase disaster, int disasterSequenceId, BlockListStatic blockTable, 
            DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            base.TriggerDisasterInCity(disaster, disasterSequenceId, blockTable, sequenceTable, global);
        }

        /// <summary>
        /// 这个类覆写这个方法的目的是为了阻止瘟疫传播到非该瘟疫文明区域的文明上
        /// </summary>
        public override void TriggerDisasterOutCity(DisasterBase disaster)
        {
            // 瘟疫可以扩散到非初始区域就意味着没有限制
            if (SkillMapManager.Instance.CanPestilenceSpreadOutRegion())
            {
                base.TriggerDisasterOutCity(disaster);
                return;
            }
            // 传播之前检查是否会传播到非同一区域的文明上，如果其他区域的文明和瘟疫起始区域相邻则不触发

            List<CityLinkTableStatic> outCityLinkList = StaticDataManager.GetInstance().Filter<CityLinkTableStatic>
                (obj => obj.CityId == disaster.InfluencedSourceId);
            // Each link row names a city linked to the influenced source city; every linked city
            // is checked on its own.
            foreach (CityLinkTableStatic cityLinkTable in outCityLinkList)
            {
                SourceNode outCity = WorldManager.Instance.GetSourceNode(cityLinkTable.LinkCityId);
                // A city in another region is skipped first. A missing city passes this test and
                // reaches the warning below instead.
                if (outCity != null && disaster.affectBlock.regionId != outCity.GetBelongRegionId())
                {
                    continue;
                }

                if (outCity == null)
                {
					Debug.LogWarningFormat("The linked city {0} has no 3d model",cityLinkTable.LinkCityId);
                }
                else
                {
                    if (outCity.GetIsDestroyed())
                    {
                        // 如果城市被摧毁则不传播
                        // 增加的原因：如果不增加设置，则城市已叛变，但次生灾害传播到城市时还会发生传播，因此要设置传播条件。
                        continue;
                    }

                    // Both manager checks run separately for each linked city, in this order, and
                    // either one can skip it.
                    if (!DisasterSequenceManager.Instance.CheckSecondaryDisasterSpreadInRegion(disaster.type))
                    {
                        continue;
                    }

                    // 只有在次生灾害传播范围条件成立的条件下才会尝试触发灾害传播
                    // 检查灾害传播到城市的发生概率
                    if (!DisasterSequenceManager.Instance.CheckSecondaryDisasterTriggerChance(disaster.type))
                    {
                        continue;
                    }
                    // Calls the base GenerateOutCityDisaster, since this class does not override
                    // it.
                    GenerateOutCityDisaster(outCity, disaster);
                }
                
            }
            
        }

        protected override VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound)
        {
            this.spreadVFXObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_SPREAD_PESTILENCE);

            VFXDisasterSpread spreadVFX = spreadVFXObj.GetComponent<VFXDisasterSpread>();

            if (spreadVFX != null) 
            {
                spreadVFX.Initialize(startPosition, endPosition, leftDelayRound);
                DisasterSequenceManager.Instance.InsertSpreadVFX(spreadVFXObj.GetInstanceID(), spreadVFX);
            }
            // Same pooling and registration steps as the flood and wild-fire effects; only the
            // pool type differs. Returns null when the spawned object has no VFXDisasterSpread.
            return spreadVFX;
        }
    }
}

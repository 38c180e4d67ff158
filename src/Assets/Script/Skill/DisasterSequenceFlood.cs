/*
 * Flood sequence that keeps the base triggering and replaces only the spread effect. It spawns the
 * flood spread object from the pool, starts it with the start and end positions and the remaining
 * delay rounds, and registers it with DisasterSequenceManager under its instance id.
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
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// 洪水的次生灾害序列
    /// </summary>
    public class DisasterSequenceFlood:DisasterSequenceBase
    {
        public DisasterSequenceFlood()
        {
        }

        public override void TriggerDisasterInCity(DisasterBase disaster, int disasterSequenceId, BlockListStatic blockTable, 
            DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            base.TriggerDisasterInCity(disaster, disasterSequenceId, blockTable, sequenceTable, global);
        }

        protected override VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound)
        {
            // Stored in the inherited spreadVFXObj field, so each call replaces the previously
            // spawned reference.
            this.spreadVFXObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_SPREAD_FLOOD);

            VFXDisasterSpread spreadVFX = spreadVFXObj.GetComponent<VFXDisasterSpread>();
            if (spreadVFX != null)
            {
                spreadVFX.Initialize(startPosition, endPosition, leftDelayRound);
                // 插入到字典中，便于在删除灾害精灵的时候也删除spreadVFXObj
                DisasterSequenceManager.Instance.InsertSpreadVFX(spreadVFXObj.GetInstanceID(), spreadVFX);
            }
            // Null when the pooled object has no VFXDisasterSpread; in that case nothing is
            // initialized or registered.
            return spreadVFX;
        }
    }
}

/*
 * Wild-fire sequence whose only change from the base is its spread effect. It spawns the wild-fire
 * spread object from the pool, starts it with the start and end positions and the remaining delay
 * rounds, and registers it with DisasterSequenceManager under its instance id.
 */
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// 野火的次生灾害序列
    /// </summary>
    public class DisasterSequenceWildFire: DisasterSequenceBase
    {
        public DisasterSequenceWildFire()
        {
        }

        protected override VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound)
        {
            this.spreadVFXObj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_SPREAD_WILDFIRE);

            VFXDisasterSpread spreadVFX = spreadVFXObj.GetComponent<VFXDisasterSpread>();

            if (spreadVFX != null)
            {
                spreadVFX.Initialize(startPosition, endPosition, leftDelayRound);
                DisasterSequenceManager.Instance.InsertSpreadVFX(spreadVFXObj.GetInstanceID(), spreadVFX);
            }
            // Null when the spawned object has no VFXDisasterSpread; in that case nothing is
            // registered.
            return spreadVFX;
        }
    }
}

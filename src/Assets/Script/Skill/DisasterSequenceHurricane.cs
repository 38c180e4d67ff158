/*
 * Hurricane sequence that creates its disaster at the data's end position through DisasterManager,
 * passing along the data's range, reduce, ids, block and spread increases. It then immediately
 * starts the disaster's controller moving through destPositionList and returns the disaster.
 */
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
    /// 飓风的次生灾害序列
    /// </summary>
    public class DisasterSequenceHurricane: DisasterSequenceBase
    {
        public DisasterSequenceHurricane()
        {
        }

        public override DisasterBase OnCreateSequenceDisaster(SequenceData data)
        {
            DisasterBase disaster = null;
            disaster = DisasterManager.Instance.CreateDisaster(data.disasterType, data.endPosition, data.spreadRange, data.spreadReduce, data.disasterSequenceId, data.disasterUniqueId, data.blockId, data.scaleIncreaseOnSpread, data.damageIncreaseOnSpread);
            // Move receives the same end position used for spawning, together with the destination
            // list.
            disaster.GetDisasterController().Move(disaster, data.endPosition, data.destPositionList);
            return disaster;
        }
    }
}

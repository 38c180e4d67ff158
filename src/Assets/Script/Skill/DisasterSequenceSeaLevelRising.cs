/*
 * Sea-level rising sequence that never spreads out of its block and gets its disaster from
 * CameraControl rather than DisasterManager. OnCreateSequenceDisaster returns null when the block
 * already had this disaster type and unique id. Otherwise it starts one of two camera sequences,
 * chosen by block id.
 */
using Assets.Script.Cameras;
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
    /// 海平面异常上升的次生灾害序列
    /// </summary>
    public class DisasterSequenceSeaLevelRising: DisasterSequenceBase
    {
        public DisasterSequenceSeaLevelRising()
        {
        }

        public override DisasterBase OnCreateSequenceDisaster(SequenceData data)
        {
            Block affectBlock = WorldManager.Instance.GetBlockDictionary()[data.blockId];
            if (affectBlock.IsDisasterOnceInBlock(data.disasterType, data.disasterUniqueId))
            {
                return null;
            }

            DisasterBase disaster = null;

            // Only blocks 1006 and 6010 have a sequence; any other block logs a warning and
            // returns null.
            if (data.blockId == 1006)
            {
                disaster = CameraControl.Instance.StartSeaLevelRisingSequence1();
            }
            else if (data.blockId == 6010)
            {
                disaster = CameraControl.Instance.StartSeaLevelRisingSequence2();
            }
            else
            {
                Debug.LogWarning("affect block is unexpected!");
            }
            return disaster;
        }

        public override void TriggerDisasterOutBlock(DisasterSequenceStatic sequenceTable, Block affectBlock, DisasterBase disaster, GlobalTableStatic global)
        {
            // do nothing
        }
    }
}

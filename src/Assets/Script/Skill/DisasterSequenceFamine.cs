/*
 * Famine sequence whose in-city and out-of-city triggers only call the base class. It also has a
 * private check that finds the static block row whose FamineSource equals the city's block. It
 * then reads that block's CROPS landscape weight from WorldManager to tell whether cropland
 * remains.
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
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// 饥荒的次生灾害序列
    /// </summary>
    public class DisasterSequenceFamine: DisasterSequenceBase
    {
        public DisasterSequenceFamine()
        {

        }

        public override void TriggerDisasterInCity(DisasterBase disaster, int disasterSequenceId, BlockListStatic blockTable, 
            DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            base.TriggerDisasterInCity(disaster, disasterSequenceId, blockTable, sequenceTable, global);
        }

        public override void TriggerDisasterOutCity(DisasterBase disaster)
        {
            base.TriggerDisasterOutCity(disaster);
        }

        // 饥荒源的地格有没有未被摧毁的农田
        private bool _isCropSourceAvailable(SourceNode city)
        {
            List<BlockListStatic> famineSourceBlock = StaticDataManager.Instance.Filter<BlockListStatic>(obj => obj.FamineSource == city.BelongBlock);
            if (famineSourceBlock.Count == 0)
            {
                return false;
            }
            // When several rows match, only the first is used; when none match, the method has
            // already returned false.
            int blockId = famineSourceBlock[0].Id;
            Landscape block = WorldManager.Instance.GetBlockDictionary()[blockId].GetLandscape();
            float blockLandWeight = block.GetLandscapeWeightByType(ELandscapeType.CROPS);
            // Any positive CROPS weight counts as remaining cropland; zero or below counts as
            // none.
            bool isCropExist = blockLandWeight > 0;

            return isCropExist;
        }
    }
}

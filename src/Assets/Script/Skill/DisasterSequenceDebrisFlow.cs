/*
 * Debris-flow sequence that adds no behaviour of its own. Its one override, TriggerDisasterInCity,
 * forwards every argument unchanged to DisasterSequenceBase, so in-city triggering and everything
 * else work as in the base class.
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
    /// 泥石流的次生灾害序列
    /// </summary>
    public class DisasterSequenceDebrisFlow: DisasterSequenceBase
    {
        public DisasterSequenceDebrisFlow()
        {
        }

        public override void TriggerDisasterInCity(DisasterBase disaster, int disasterSequenceId, BlockListStatic blockTable, 
            DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            base.TriggerDisasterInCity(disaster, disasterSequenceId, blockTable, sequenceTable, global);
        }
    }
}

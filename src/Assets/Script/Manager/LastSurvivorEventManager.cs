// Scenario 6's event roller: picks one event of an event_group_table group by its rows' chances and hands it out to run.
using System.Collections.Generic;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager
{
    public class LastSurvivorEventManager : Singleton<LastSurvivorEventManager>
    {
        public void Initialize()
        {
            Singleton<EventResultCounter>.Instance.Clear();
        }

        // One roll in [0,1) walks the group's rows by their Chance (a probability); past their sum the group gives no event.
        // An exploration rolls its groups before it runs anything, so a roll starts a fresh tally.
        public RunningEvent SelectEventFromGroup(int groupId)
        {
            Singleton<EventResultCounter>.Instance.Clear();
            List<LastSurviviorEventGroupStatic> rows = LastSurviviorEventGroupStaticMgr.Instance.GetList(groupId);
            float roll = UnityEngine.Random.value;
            for (int i = 0; null != rows && i < rows.Count; i++)
            {
                roll -= rows[i].EventChance;
                if (roll < 0f)
                {
                    return new RunningEvent { Config = rows[i] };
                }
            }
            return null;
        }
    }
}

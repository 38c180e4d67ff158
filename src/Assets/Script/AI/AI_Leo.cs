// Leo's behaviour (the behaviac tree in plain C#), run once a game turn: once the world is hot enough he comes to a city, prepares, works there by his
// action mode (plants trees, convinces people, builds a lab, fights the dark force; in scenario 4 recruits, helps or blocks followers), moves on, leaves
// and comes back. His state is WorldManager's PM_* agent members and CharacterManager's Leo.
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.AI
{
    /// <summary>
    /// Initialize adds the agent to BehaviorSystem, which then calls Exec once a turn; Reset fills
    /// the appear interval that _Appear copies into its countdown.
    /// </summary>
    public class AI_Leo : LeoCharacterSlot
    {
        // turns Leo works in a city: CharacterManager.LeoTravelInterval of his phase, give or take this
        public int actionTimeOffset = 2;

        /// <summary>
        /// Save keys are the members' numbers as text, so COUNTDOWNTIME gives "0"; reordering the
        /// members changes which saved value each key loads.
        /// </summary>
        private enum SaveLoadItem
        {
            COUNTDOWNTIME,
            CCSINCREASEFROMLABS,
            SPEEDNEWSMODIFIER,
        }

        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        public void Initialize()
        {
            // With no BehaviorSystem yet, the agent is not added and Exec never runs for it.
            if (BehaviorSystem.Instance != null)
            {
                BehaviorSystem.Instance.AddAgent(this);
            }
        }

        // the tree's fixed properties: Leo prepares SequenceManager.LeoAppearDelay turns before he works, and rumours that bring his effect to nothing drive him away
        public void Reset()
        {
            WorldManager.Instance.PM_LeoAppearInterval = SequenceManager.Instance.LeoAppearDelay;
            WorldManager.Instance.PM_LeoEmissionThreshold = 0f;
            WorldManager.Instance.PM_LeoAwarenessThreshold = 0f;
        }

        public void Exec()
        {
            WorldManager wm = WorldManager.Instance;
            // Until the start region is chosen, and while PM_GameStateFlag is 0 or 3, nothing
            // runs, not even the phase and lab updates below.
            if (wm.PM_GameStateFlag == 0 || wm.PM_GameStateFlag == 3 || !wm.StartRegionChoosed)
            {
                return;
            }
            wm.PM_LeoCurrentPhase = (int)CharacterManager.Instance.LeoCurrentPhase;
            // The labs' CCS gain is recomputed each turn: 2 labs with a P2PerBudgetModify of 0.5
            // give 1.0 in phase 2, and no game phase gives 0.
            wm.PM_SetCCSIncreaseFromLabs(wm.PM_LeoLabCount * _ByGamePhase(wm.GlobalTable.P1PerBudgetModify, wm.GlobalTable.P2PerBudgetModify, wm.GlobalTable.P3PerBudgetModify));
            WorldManager_Scenario4 wm4 = wm as WorldManager_Scenario4;
            if (wm4 != null)
            {
                wm4.PM_ExecuteAwarenessFollower();
                wm4.PM_ExecuteCCSFollower();
                wm4.PM_ExecuteSpecialFollower();
            }
            // ActiveState 0 means absent, 1 means preparing in a city, and any other value means
            // working.
            switch (Leo.ActiveState)
            {
                case 0:
                    if (wm.PM_LeoCurrentPhase > 0 && Leo.ReBirthTimeCount <= 0)
                    {
                        _Appear();
                    }
                    break;
                case 1:
                    // This is the preparation countdown: with an appear interval of 3 it reads 2,
                    // 1, 0 over the next three turns, and he works from the turn after that.
                    if (--wm.PM_LeoCurrentDisappearWait <= 0)
                    {
                        Leo.ActiveState = 2;
                        Leo.currentState = LeoState.WORK;
                    }
                    break;
                default:
                    _Work();
                    break;
            }
        }

        // Leo comes to the city of his next action and prepares there; a comeback gets fresh moves but is no first appearance
        private void _Appear()
        {
            // The choice also sets PM_LeoActionMode; with no city (0 or less), Leo stays away and
            // tries again next turn.
            int cityId = _ChooseAction(false);
            if (cityId <= 0)
            {
                return;
            }
            WorldManager wm = WorldManager.Instance;
            // Moves are topped up only when below LeoMovingLimit: with a limit of 5 and 2 left he
            // gets 4, while 5 or more are kept.
            if (Leo.MovingTimeLeft < CharacterManager.Instance.LeoMovingLimit)
            {
                Leo.MovingTimeLeft = CharacterManager.Instance.LeoMovingLimit - 1;
            }
            wm.SetLeoAppearRegion(wm.GetSourceNode(cityId));
            // A planned lab shows as a LAB city event from his arrival, and _Work removes it when
            // the lab is built.
            if (wm.PM_LeoActionMode == (int)LeoActionMode.Mode_LabConstruct)
            {
                wm.AddtoCityEvents(CityEventType.LAB, cityId);
            }
            Leo.ActiveState = 1;
            wm.PM_LeoCurrentDisappearWait = wm.PM_LeoCurrentDisappearWait_Max = wm.PM_LeoAppearInterval;
            _StartAction(cityId);
        }

        private void _Work()
        {
            WorldManager wm = WorldManager.Instance;
            WorldManager_Scenario4 wm4 = wm as WorldManager_Scenario4;
            int cityId = Leo.StaySourceId;
            // A destroyed city or being driven away ends the stay at once as an expulsion, but
            // only the drive away dispatches LeoWeakEventArgs for his region.
            if (wm.GetSourceNode(cityId).GetIsDestroyed() || Leo.currentState == LeoState.DRIVE_AWAY)
            {
                if (Leo.currentState == LeoState.DRIVE_AWAY)
                {
                    EventManager.Instance.DispatchEvent(new LeoWeakEventArgs(Leo.GetStayRegionId()));
                }
                _Leave(true);
                return;
            }
            // Outside scenario 4, the dark force falls on every working turn unless Leo is
            // disabled; Mathf.RoundToInt rounds halves to even, so a relief fund of 12.5 takes 12.
            if (wm4 == null && wm.PM_LeoActionMode == (int)LeoActionMode.Mode_DarkForceKill && Leo.currentState != LeoState.DISABLE)
            {
                DarkForceManager.Instance.DecreaseDFP(Mathf.RoundToInt(_ByGamePhase(wm.GlobalTable.ReliefFundPhase1, wm.GlobalTable.ReliefFundPhase2, wm.GlobalTable.ReliefFundPhase3)));
            }
            int standard = (int)CharacterManager.Instance.LeoTravelInterval;
            // If LeoTravelInterval is now below the turns left, both counters drop to it, so 10
            // left with an interval of 6 become 6.
            if (wm.PM_LeoCurrentActionInterval > standard)
            {
                wm.PM_LeoCurrentActionInterval = wm.PM_LeoCurrentActionInterval_Max = standard;
            }
            // The action completes on the turn the count reaches 0, so with 1 left it ends this
            // turn.
            if (--wm.PM_LeoCurrentActionInterval > 0)
            {
                return;
            }
            // In scenario 4, modes 1 to 4 recruit a follower of that kind in this city, while
            // modes 5 and 6 complete with no effect here.
            if (wm4 != null && wm.PM_LeoActionMode <= 4)
            {
                wm4.PM_RecruitFollower(cityId, wm.PM_LeoActionMode);
            }
            else if (wm4 == null && wm.PM_LeoActionMode == (int)LeoActionMode.Mode_LabConstruct)
            {
                wm.PM_AddCityInLabList(cityId);
                wm.RemoveFromCityEvents(CityEventType.LAB, cityId);
            }
            // With no moves left, he leaves without a new choice; otherwise the choice is asked to
            // skip his current city.
            int nextCityId = Leo.MovingTimeLeft > 0 ? _ChooseAction(true) : -1;
            if (nextCityId <= 0)
            {
                _Leave(false);
                return;
            }
            // In scenario 4 the choice ignores withoutCurrentCity and may return the same city; he
            // then stays and only starts a new action.
            if (nextCityId != cityId)
            {
                CharacterManager.Instance.SelectLeoGoto(nextCityId);
            }
            _StartAction(nextCityId);
        }

        // sets PM_LeoActionMode by the weighted choice among the actions that have a target city and returns that city (<= 0: none)
        private int _ChooseAction(bool withoutCurrentCity)
        {
            WorldManager wm = WorldManager.Instance;
            WorldManager_Scenario4 wm4 = wm as WorldManager_Scenario4;
            if (wm4 != null)
            {
                // There are six equal weights, and the result is the mode itself: 1 to 4 create a
                // follower, 5 and 6 find one to help or block, and any other result gives -1.
                int follower = wm4.PM_ActionRandomness(1, 1, 1, 1, 1, 1);
                wm.PM_LeoActionMode = follower;
                switch (follower)
                {
                    case 1: return wm4.PM_NewCarbonFollower();
                    case 2: return wm4.PM_NewAwarenessFollower();
                    case 3: return wm4.PM_NewCCSFollower();
                    case 4: return wm4.PM_NewSpecialFollower();
                    case 5: return wm4.PM_GetHelpFollowerCityId();
                    case 6: return wm4.PM_GetBlockFollowerCityId();
                }
                return -1;
            }
            bool carbon = wm.PM_IsExistCityToDecreaseCarbon(withoutCurrentCity);
            bool awareness = wm.PM_IsExistCityToIncreaseAwareness(withoutCurrentCity);
            // A lab is possible only from Leo's phase 2 on and while the lab count is below
            // MaxLab.
            int labCityId = wm.PM_LeoCurrentPhase > 1 && wm.PM_LeoLabCount < wm.GlobalTable.MaxLab ? wm.PM_GetLabPotentialCity(withoutCurrentCity) : -1;
            if (!carbon && !awareness && labCityId == -1)
            {
                return -1;
            }
            // Weights are 1 for a possible action and 0 otherwise, with 2 as the fourth argument
            // when a lab city exists; a result of 1 plants trees, 2 raises awareness, and anything
            // else takes the lab city.
            switch (wm.PM_ActionRandomness(carbon ? 1 : 0, awareness ? 1 : 0, labCityId != -1 ? 1 : 0, labCityId != -1 ? 2 : 1))
            {
                case 1:
                    wm.PM_LeoActionMode = (int)LeoActionMode.Mode_TreePlant;
                    return wm.PM_GetHighestCarbonCityId(withoutCurrentCity);
                case 2:
                    // In Leo's phase 3, the awareness pick becomes a dark force kill in the same
                    // city.
                    wm.PM_LeoActionMode = (int)(wm.PM_LeoCurrentPhase == 3 ? LeoActionMode.Mode_DarkForceKill : LeoActionMode.Mode_AwareConvince);
                    return wm.PM_GetHighestAwarenessPotentialCityID(withoutCurrentCity);
                default:
                    wm.PM_LeoActionMode = (int)LeoActionMode.Mode_LabConstruct;
                    return labCityId;
            }
        }

        private void _StartAction(int cityId)
        {
            WorldManager wm = WorldManager.Instance;
            WorldManager_Scenario4 wm4 = wm as WorldManager_Scenario4;
            int standard = (int)CharacterManager.Instance.LeoTravelInterval;
            int turns = wm4 != null ? wm4.PM_ActionTimeRandomness(standard, actionTimeOffset, cityId) : wm.PM_ActionTimeRandomness(standard, actionTimeOffset);
            // The action lasts at least 1 turn, so a draw of 0 or less still gives an action that
            // completes on the first _Work turn.
            wm.PM_LeoCurrentActionInterval = wm.PM_LeoCurrentActionInterval_Max = Mathf.Max(1, turns);
        }

        // driven away (or his city destroyed) counts as an expulsion; either way he is back after CharacterManager.LeoLearningInterval of his phase
        private void _Leave(bool expelled)
        {
            WorldManager wm = WorldManager.Instance;
            wm.RemoveFromCityEvents(CityEventType.LEO, Leo.StaySourceId);
            // He comes back after LeoLearningInterval: both the comeback interval and the
            // countdown saved by Serialize start from it.
            wm.PM_LeoReAppearInterval = wm.PM_LeoCountdownTime = (int)CharacterManager.Instance.LeoLearningInterval;
            // An expulsion calls HideLeo with no argument, while an ordinary leave passes Leo's
            // index in LeoList.
            if (expelled)
            {
                CharacterManager.Instance.HideLeo();
            }
            else
            {
                CharacterManager.Instance.HideLeo(CharacterManager.Instance.LeoList.IndexOf(Leo));
            }
        }

        private static float _ByGamePhase(float phase1, float phase2, float phase3)
        {
            // Phases 1 and 2 take their own value, no phase gives 0, and any other phase takes the
            // third value.
            switch (WorldManager.Instance.CurrentGamePhase)
            {
                case GamePhase.Phase1: return phase1;
                case GamePhase.Phase2: return phase2;
                case GamePhase.NONE: return 0f;
                default: return phase3;
            }
        }

        // what the agent holds that the world's save does not: the comeback countdown, the labs' CCS gain, the news modifier
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[T(SaveLoadItem.COUNTDOWNTIME)] = WorldManager.Instance.PM_LeoCountdownTime;
            data[T(SaveLoadItem.CCSINCREASEFROMLABS)] = WorldManager.Instance.PM_CCSIncreaseFromLabs;
            data[T(SaveLoadItem.SPEEDNEWSMODIFIER)] = WorldManager.Instance.PM_LeoSpeedNewsModifier;
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Convert accepts any numeric type stored under the key, so a double 3.0 still loads
            // as 3.
            WorldManager.Instance.PM_LeoCountdownTime = System.Convert.ToInt32(data[T(SaveLoadItem.COUNTDOWNTIME)]);
            WorldManager.Instance.PM_SetCCSIncreaseFromLabs(System.Convert.ToSingle(data[T(SaveLoadItem.CCSINCREASEFROMLABS)]));
            WorldManager.Instance.PM_SetLeoSpeedNewsModifier(System.Convert.ToSingle(data[T(SaveLoadItem.SPEEDNEWSMODIFIER)]));
        }
    }
}

/*
 * Decides when a game ends and carries out the ending. CheckGameResult, which TimeManager calls
 * once per period, tests the virtual _CheckWin and then _CheckLose; scenario subclasses replace
 * both. A win fades sound, notifies the scenario, records the result, shows the result popup, then
 * evaluates achievements from a table and reports the turn count to a leaderboard. A loss does the
 * same minus data collection, achievements and leaderboard. GetWinLoseDescription chooses the
 * result text from IsWin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using Assets.ServiceSocial;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Logging;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using DataTrack;


namespace Assets.Script.Manager
{
    using UnityEngine;
    using Assets.Script.UI;

    public class WinLoseManager : MonoBehaviour
    {
        public bool IsDebugForceWin = false;
        public bool IsDebugForceLose = false;
        private static WinLoseManager _instance;

        public bool IsWin { get; set; }

	    public static WinLoseManager Instance
	    {
	        get { return _instance; }
	    }

		/// <summary>
		/// Unlike the other managers, a duplicate removes only this component, not its GameObject.
		/// </summary>
		void Awake()
		{
			if (_instance != null)
			{
				Destroy(this);
				return;
			}
            _instance = this;
		}

		void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// Subclasses override this value; scenario 5 returns its dark-force win threshold.
		/// </summary>
		public virtual int GetDFP()
		{
			return 1;
		}

        /// <summary>
        /// Win is tested first, so when both conditions hold the game counts as won.
        /// </summary>
        public void CheckGameResult()
        {
            if (_CheckWin())
            {
                _OnWin();
            }
            else if (_CheckLose())
            {
                _OnLose();
            }
        }

        /// <summary>
        /// Tutorial layouts, where maxTutorialLayout is positive, get their own win text.
        /// </summary>
        public virtual string  GetWinLoseDescription()
        {
			if (IsWin)
			{
                if (WorldManager.Instance.maxTutorialLayout > 0)
                {
                    return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Win_Tutorial");
                }
                return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Win");
			}
			return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Lose");
        }

        /// <summary>
        /// Loses only when research points exactly equal the maximum.
        /// </summary>
        protected virtual bool _CheckLose()
        {
            return WorldManager.Instance.BioCCSResearchPoints == WorldManager.Instance.MaxBioCCSResearchPoints;
        }

        /// <summary>
        /// Wins when every region is destroyed. An empty region dictionary also counts as a win.
        /// </summary>
        protected virtual bool _CheckWin()
        {
            bool isWin = true;
            foreach (Data.Region region in WorldManager.Instance.GetRegionDictionary().Values)
            {
                if (!region.GetRegionDestroyed())
                {
                    isWin = false;
                    break;
                }
            }
            return isWin;
        }
		
		/// <summary>
		/// IsWin is set before the popup appears and before achievements run, because CheckTrigger1
		/// reads it. The final lines assume the HUD panel exists and is a Panel_InGameHUD.
		/// </summary>
		private void _OnWin()
		{
            SoundManager.FadeSFX();
            ScenarioManager.Instance.OnGameEnd(true);
			IsWin = true;
			WorldManager.Instance.UpdateDataCollection();
			UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, true, destroyCurPanel: false);
			 _UpdateAchievements();
			_UpdateLeaderboard();

		    DataTrackManager.Instance.GenerateSummaryForEndGame();

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            hud.uiDisaterCreator.activeType = Skill.EDisasterType.NONE;
		}

		private void _OnLose()
		{
            SoundManager.FadeSFX();
            ScenarioManager.Instance.OnGameEnd(false);
			IsWin = false;
			UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, true , destroyCurPanel : false);

		    DataTrackManager.Instance.GenerateSummaryForEndGame();

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            hud.uiDisaterCreator.activeType = Skill.EDisasterType.NONE;
		}

        /// <summary>
        /// Leaderboard index is (scenario − 1) × 3 + difficulty. For example, scenario 2 at
        /// difficulty 1 gives index 4. The score is the number of completed turns.
        /// </summary>
        private void _UpdateLeaderboard()
        {
            int scenarioType = (int)ScenarioManager.Instance.CurrentScenarioType;
            int leaderboardType = (scenarioType - 1) * 3 + (int)ScenarioManager.Instance.Difficulty;
            SocialManager.Instance.leaderboard.ReportScore(TimeManager.Instance.PassTurns, (Assets.ServiceSocial.ELeaderboardType)leaderboardType);
        }

        /// <summary>
        /// Rows apply when their scenario matches and their game mode matches or is 0. The second
        /// trigger is evaluated only when the first passes. Every satisfied row is reported at 100
        /// progress, including ones earned before. Only IDs absent from the previously loaded list
        /// are logged to data tracking.
        /// </summary>
        private void _UpdateAchievements()
        {
            var achievementsIDAccquired = new List<string>();
            var achievementsIDAccquiredNow = new List<string>();
            achievementsIDAccquired = SocialManager.Instance.achievement.LoadAchievements();

		    bool isSenarioTypeMatch = false;
		    bool isGameModeMatch = false;
		    bool isFirstTriggerSatisfied = false;
		    bool isSecondTriggerSatisfied = false;
		    int scenarioType = (int)ScenarioManager.Instance.CurrentScenarioType;
		    int gameMode = (int)ScenarioManager.Instance.Difficulty;

            var achievements = Singleton<AchievementTableConfig>.Instance.GetItemList();
		    for (int i = 0; i < achievements.Count; i++)
		    {
		        isSenarioTypeMatch = (achievements[i].Scenario == scenarioType);
                isGameModeMatch = (achievements[i].GameMode == gameMode);

                //If achievement is "Win" or "Lose", they use 0 as game mode parameter.
                if (achievements[i].GameMode == 0)
                {
                    isGameModeMatch = true;
                }

		        if (!isSenarioTypeMatch || !isGameModeMatch)
		        {
		            continue;
		        }

                isFirstTriggerSatisfied = CheckTrigger1(achievements[i]);
		        if (isFirstTriggerSatisfied)
		        {
                    isSecondTriggerSatisfied = CheckTrigger2(achievements[i]);
		        }

		        if (isFirstTriggerSatisfied && isSecondTriggerSatisfied)
                {
                    SocialManager.Instance.achievement.ReportProgress(achievements[i].AchievementID, 100);
                    Debug.LogFormat("Achievement {0} Completed!", achievements[i].AchievementID);
                    achievementsIDAccquiredNow.Add(achievements[i].AchievementID);
                }
		    }

		    var addedAchievements = Sub(achievementsIDAccquiredNow, achievementsIDAccquired);
		    foreach (var id in addedAchievements)
		    {
		        Dictionary<EDataTrackType, object> param = new Dictionary<EDataTrackType, object>()
		        {
		            {EDataTrackType.achievements, id}
		        };
		        DataTrackManager.Instance.SetEventLog(EDataTrackType.Achievement,param);
		    }
        }

        /// <summary>
        /// Only GAME_RESULT produces a game value (1 for a win, 0 for a loss); other trigger types
        /// compare 0. Here LESS passes when the game value is above the table value, and MORE when
        /// it is below. Example: a win with EQUAL and 1 passes.
        /// </summary>
        private bool CheckTrigger1(AchievementTableItem item)
        {
            int valueFromGame = 0;
            int valueFromExcel = 0;

            string arg1 = item.TriggerType1;
            string arg2 = item.TriggerOperation1;
            valueFromExcel = item.TriggerValue1;

            if (arg1 == "GAME_RESULT")
            {
                valueFromGame = this.IsWin ? 1 : 0;
            }

            if (arg2 == "EQUAL")
            {
                if (valueFromGame == valueFromExcel)
                {
                    return true;
                }
            }

            if (arg2 == "LESS")
            {
                if (valueFromGame > valueFromExcel)
                {
                    return true;
                }
            }

            if (arg2 == "MORE")
            {
                if (valueFromGame < valueFromExcel)
                {
                    return true;
                }
            }

            if (arg2 == "NULL")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Most trigger types set valueFromGame and break to the shared comparison at the end.
        /// GLOBAL_TEMPERATURE and SKILL_INVEST with EQUAL return directly, and NULL or unknown
        /// types return at once. Example: TOTAL_GAME_TIME with LESS and "50" passes when 42 turns
        /// have been played.
        /// </summary>
        private bool CheckTrigger2(AchievementTableItem item)
        {
            var learntAbilities = AbilityManager.Instance.LearntAbilities;

            Debug.LogFormat("learntAbilities count = {0}",learntAbilities.Count);

            var abilities = Singleton<StaticDataManager>.Instance.Filter<AbilityCollectionStatic>(obj => true);

            int valueFromGame = 0;
		    int valueFromExcel = 0;

            string arg1 = item.TriggerType2;
            string arg2 = item.TriggerOperation2;
            string arg3 = item.TriggerValue2;

            switch (arg1)
            {
                case "TOTAL_GAME_TIME":
                {
                    valueFromGame = TimeManager.Instance.PassTurns;
                    break;
                }
                case "GLOBAL_TEMPERATURE":
                {
                    // The temperature rise since the start is compared as a float against the
                    // integer threshold.
                    float v1 = WorldManager.Instance.WorldTemperature - WorldManager.Instance.GlobalTable.InitialTempature;
                    float v2 = this.GetIntFromString(arg3);
                    if (arg2 == "LESS")
                    {
                        return v1 < v2;
                    }
                    if (arg2 == "EQUAL")
                    {
                        return v1 == v2;
                    }
                    if (arg2 == "MORE")
                    {
                        return v1 > v2;
                    }
                    if (arg2 == "NULL")
                    {
                        return true;
                    }
                    return false;
                }
                case "SKILL_INVEST":
                {
                    var valueList = new List<int>();
                    valueList = this.GetIntListFromString(arg3);
                    Debug.LogFormat("item[{0}], valueList count = {1}", item.ID, valueList.Count);

                    // Passes only when every listed ability ID has been learnt. An empty list
                    // would need a blank string, which int.Parse rejects.
                    if (arg2 == "EQUAL")
                    {
                        for (int i = 0; i < valueList.Count; i++)
                        {
                            if (learntAbilities.Contains(valueList[i]) == false)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    break;
                }
                // Counts learnt abilities whose static entry has SkillType 2. RUMOR_SKILL_INVEST
                // below counts SkillType above 2 instead.
                case "EXPORTATION_SKILLS":
                {
                    int count = 0;
                    for (int i = 0; i < learntAbilities.Count; i++)
                    {
                        for (int j = 0; j < abilities.Count; j++)
                        {
                            if (abilities[j].Id == learntAbilities[i] && abilities[j].SkillType == 2)
                            {
                                count += 1;
                            }
                        }
                    }
                    valueFromGame = count;
                    break;
                }
                case "RUMOR_SKILL_INVEST":
                {
                    int count = 0;
                    for (int i = 0; i < learntAbilities.Count; i++)
                    {
                        for (int j = 0; j < abilities.Count; j++)
                        {
                            if (abilities[j].Id == learntAbilities[i] && abilities[j].SkillType > 2)
                            {
                                count += 1;
                            }
                        }
                    }
                    valueFromGame = count;
                    break;
                }
                case "ORLANDO_KILL":
                {
                    valueFromGame = CharacterManager.Instance.LeoKillTime;
                    break;
                }
                case "LAB_BUILD":
                {
                    valueFromGame = CharacterManager.Instance.LabBuildTime;
                    break;
                }
                case "COP_APPROVE":
                {
                    valueFromGame = WorldManager.Instance.CopApproveTime;
                    break;
                }
                case "RR_COMPLETED":
                {
                    valueFromGame = WorldManager.Instance.RRTime;
                    break;
                }
                case "BRIBE_FOLLOWER":
                {
                    // The cast yields null unless the world manager is the scenario 4 type.
                    valueFromGame = (WorldManager.Instance as WorldManager_Scenario4).BribeTimes;
                    break;
                }
                case "NULL":
                {
                    return true;
                }
                default:
                {
                    return false;
                }
            }

            valueFromExcel = GetIntFromString(arg3);
            if (arg2 == "LESS")
            {
                return valueFromGame < valueFromExcel;
            }

            if (arg2 == "EQUAL")
            {
                return valueFromGame == valueFromExcel;
            }

            if (arg2 == "MORE")
            {
                return valueFromGame > valueFromExcel;
            }

            if (arg2 == "NULL")
            {
                return true;
            }
		    return false;
        }

        private int GetIntFromString(string str)
        {
            // Throws FormatException on text that is not an integer.
            return int.Parse(str);
        }

        private List<int> GetIntListFromString(string str)
        {
            var tempList = new List<int>();
            // For example, "12;15" becomes [12, 15]. Empty pieces, such as from a trailing ';',
            // make int.Parse throw.
            string[] strings = str.Split(';');
            for (int i = 0; i < strings.Length; i++)
            {
                tempList.Add(int.Parse(strings[i]));
            }
            return tempList;
        }

        /// <summary>
        /// Returns the items of list1 that are absent from list2, keeping order and duplicates. For
        /// example, [a, b] minus [b] gives [a].
        /// </summary>
        private List<string> Sub(List<string> list1, List<string> list2)
        {
            var resultList = new List<string>();

            foreach (var item in list1)
            {
                if (list2.Contains(item) == false)
                {
                    resultList.Add(item);
                }
            }

            return resultList;
        }

    }

}

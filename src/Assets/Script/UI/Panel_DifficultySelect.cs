/*
 * Popup for choosing a difficulty in the current scenario. OnShowPanel fills the three
 * descriptions and sets each button's lock, reward text and colour from the difficulties already
 * passed; a grey button colour then marks a locked difficulty for the click handler. A click on an
 * open difficulty stores it in ScenarioManager, then either starts the game directly or opens the
 * disaster power selection, depending on the scenario. isForbitClick blocks further clicks until
 * Update lifts the block two seconds later. EnterGame logs the new game with its skill slots,
 * saves, starts the start-menu fade and destroys this panel once the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.UI
{
    public class Panel_DifficultySelect : UIPanelBase
    {
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_Difficulty;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public Text casualDescription;
        public Text normalDescription;
        public Text hardDescription;
        /// <summary>
        /// Buttons in Easy, Normal, Hard order, indexed by the difficulty's enum value minus one.
        /// </summary>
        public List<Button> DifficultyButtonList;
        private bool _isForbitClick = false;
        /// <summary>
        /// Click guard; setting it to true restarts the timer that Update uses to clear it.
        /// </summary>
        public bool isForbitClick
        {
            get
            {
                return _isForbitClick;
            }
            set
            {
                _isForbitClick = value;
                if (_isForbitClick)
                {
                    waitTimeToEnableClick = 0;
                }
            }
        }
        /// <summary>
        /// Seconds a click stays blocked after the guard is set.
        /// </summary>
        private float waitTime = 2.0f;
        private float waitTimeToEnableClick = 0.0f;
        void Update()
        {
            if (isForbitClick)
            {
                // Counts up only while blocked; once the total passes waitTime, the setter clears
                // the guard.
                waitTimeToEnableClick += Time.deltaTime;
                if (waitTimeToEnableClick > waitTime)
                {
                    isForbitClick = false;
                }
            }
        }
        public override void OnShowPanel()
        {
            // Clears any block left over from the last showing, so the panel responds at once.
            isForbitClick = false;
            // Description keys end in the scenario's enum value plus one, so a value of 0 reads
            // the key ending in _01.
            casualDescription.text = LocalizationManager.Instance.GetText("LOC_UI_Difficulty_Easy_Description_0" + ((int)ScenarioManager.Instance.CurrentScenarioType + 1));
            normalDescription.text = LocalizationManager.Instance.GetText("LOC_UI_Difficulty_Normal_Description_0" + ((int)ScenarioManager.Instance.CurrentScenarioType + 1));
            hardDescription.text = LocalizationManager.Instance.GetText("LOC_UI_Difficulty_Hard_Description_0" + ((int)ScenarioManager.Instance.CurrentScenarioType + 1));

            // The game state changes only for StopGame, StartGame or EndGame; Keep matches no
            // case.
            switch (GetTimeType())
            {
                case UITimeType.StopGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                    break;
                case UITimeType.StartGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                    break;
                case UITimeType.EndGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                    break;
            }
            for (GameDifficulty difficulty = GameDifficulty.EASY; difficulty <= GameDifficulty.HARD; difficulty++)
            {
                // EASY maps to index 0 of DifficultyButtonList, so the list needs one button per
                // difficulty in enum order.
                int buttonIndex = (int)difficulty - 1;
                var button = DifficultyButtonList[buttonIndex];
                List<GameDifficulty> unLockList = ScenarioManager.Instance.GetPassDifficulty(ScenarioManager.Instance.CurrentScenarioType);
                var lockButtonTransform = button.transform.FindChild("lockAbout"); //Lock texts
                // A passed difficulty gets the destroyed mark, the repeat reward amount, no lock
                // and full colour, and its button is made interactable.
                if (unLockList != null && unLockList.Contains(difficulty))
                {
                    lockButtonTransform.FindChild("Image_destroyed").gameObject.SetActive(true);
                    lockButtonTransform.FindChild("icoAbout").gameObject.SetActive(true);
                    var item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem((int)ScenarioManager.Instance.CurrentScenarioType);
                    string key = string.Format(LocalizationManager.Instance.GetText("LOC_UI_Scenario_Unlock_Amount"), item.Repeat_Earn_Red_Planet_Number[buttonIndex]);
                    lockButtonTransform.FindChild("icoAbout/ico_star_count").GetComponent<Text>().text = key;
                    lockButtonTransform.FindChild("lockPic").gameObject.SetActive(false);
                    button.interactable = true;
                    button.transform.FindChild("img_bg").GetComponent<Image>().color = Color.white;
                    button.transform.GetComponent<Image>().color = Color.white;
                }
                else
                {
                    lockButtonTransform.FindChild("Image_destroyed").gameObject.SetActive(false);
                    lockButtonTransform.FindChild("icoAbout").gameObject.SetActive(true);
                    var item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem((int)ScenarioManager.Instance.CurrentScenarioType);
                    string key = string.Format(LocalizationManager.Instance.GetText("LOC_UI_Scenario_Unlock_Amount"), item.Earn_Red_Planet_Number[buttonIndex]);
                    lockButtonTransform.FindChild("icoAbout/ico_star_count").GetComponent<Text>().text = key;
                    // An unpassed difficulty is open if it is EASY or the difficulty below it has
                    // been passed; e.g. HARD opens once NORMAL is passed. Locked buttons turn grey
                    // and show the lock picture, and every unpassed button shows the first-time
                    // reward amount.
                    bool canUnlock = false;
                    if (difficulty == GameDifficulty.EASY || (unLockList != null && unLockList.Contains(difficulty - 1)))
                    {
                        canUnlock = true;
                    }
                    button.transform.GetComponent<Image>().color = canUnlock ? Color.white : Color.grey;
                    button.transform.FindChild("img_bg").GetComponent<Image>().color = canUnlock ? Color.white : Color.grey;
                    lockButtonTransform.FindChild("lockPic").gameObject.SetActive(!canUnlock);
                }

            }

        }

        /// <summary>
        /// Mirrors OnShowPanel: only a StopGame panel resumes the game when hidden.
        /// </summary>
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }
        public void OnClickNormal()
        {
            OnClickDifficuLty(GameDifficulty.NORMAL);
        }
        public void OnClickEasy()
        {
            OnClickDifficuLty(GameDifficulty.EASY);
        }
        public void OnClickHard()
        {
            OnClickDifficuLty(GameDifficulty.HARD);
        }

        public void OnClickDifficuLty(GameDifficulty difficulty)
        {
            SoundManager.PlaySFX("ui_general_click");
            var button = DifficultyButtonList[(int)difficulty - 1];
            // The grey colour set in OnShowPanel is the lock test. This check comes before the
            // click guard, so the warning shows even while clicks are blocked.
            if (button.transform.GetComponent<Image>().color == Color.grey)
            {
                UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_Difficulty_Warning"), EMBButton.OK).onButtonClick = delegate (Panel_PopUpMessageBox mb, EMBButton btn)
                {
                    if (btn == EMBButton.OK)
                    {
                        SoundManager.PlaySFX("ui_general_click");
                    }
                };
                return;
            }

            if (isForbitClick)
            {
                return;
            }
            // Blocks further clicks for two seconds before acting, so a quick second click cannot
            // start a second transition.
            isForbitClick = true;
            ScenarioManager.Instance.Difficulty = difficulty;
            // SCENARIO2 and SCENARIO6 skip the disaster power selection and start at once; other
            // scenarios open that panel next.
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO2 || ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
            {
                EnterGame();
            }
            else
            {
                UIGeneralManager.Instance.ShowPanel(UIPanelType.DisasterPowerSelect);
            }
        }


        public void OnClickBack()
        {
            SoundManager.PlaySFX("ui_click_cancel");
            if (isForbitClick)
            {
                return;
            }
            isForbitClick = true;

            // Hides this popup before reopening the scenario selection.
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select);
        }


        public void OnClickUserManual()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIGeneralManager.Instance.ShowPanel(UIPanelType.User_Manual);
        }

        public void EnterGame()
        {

            // The log holds the scenario, the difficulty and one entry for each skill slot, 1 to
            // 5.
            Dictionary<DataTrack.EDataTrackType, object> eventLogContentDic = new Dictionary<DataTrack.EDataTrackType, object>();
            eventLogContentDic.Add(DataTrack.EDataTrackType.scenarioId, ScenarioManager.Instance.CurrentScenarioType.ToString());
            eventLogContentDic.Add(DataTrack.EDataTrackType.difficulty, ScenarioManager.Instance.Difficulty.ToString());

            for (int ii = 0; ii < 5; ii++)
            {
                string skillId = string.Empty;
                // Slot value: Locked when the slot is not unlocked, Empty when it is unlocked with
                // nothing equipped, otherwise the equipped skill as text.
                if (SkillMapManager.Instance.UnlockedSlots.Contains(ii + 1))
                {
                    if (SkillMapManager.Instance.EquippedSkillDic.ContainsKey(ii + 1))
                    {
                        skillId = SkillMapManager.Instance.EquippedSkillDic[ii + 1].ToString();
                    }
                    else
                    {
                        skillId = "Empty";
                    }
                }
                else
                {
                    skillId = "Locked";
                }
                // Slot keys are computed as slot_skillName_1 plus the offset, so the five slot
                // enum values must be consecutive.
                eventLogContentDic.Add((DataTrack.EDataTrackType)((int)(DataTrack.EDataTrackType.slot_skillName_1 + ii)), skillId);
            }

            DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.NewGame, eventLogContentDic);
            // The save runs after ScenarioManager already holds the chosen difficulty, set in
            // OnClickDifficuLty.
            Singleton<Assets.Script.SaveLoad.SaveLoadManager>.Instance.Save(true);

            Panel_StartMenu startMenuPanel = UIGeneralManager.Instance.GetPanel(UIPanelType.Start_Menu) as Panel_StartMenu;
            startMenuPanel.StartGameFadeOut();

            // The handler is subscribed after the fade begins and removes itself on its first
            // call, so each EnterGame destroys the panel once.
            SceneManager.Instance.OnEndFadeOut += _OnEndFadeOut;
        }

        void _OnEndFadeOut()
        {
            SceneManager.Instance.OnEndFadeOut -= _OnEndFadeOut;
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }
    }
}

/*
 * Drives the start menu. OnShowPanel subscribes to red planet count changes, logs a main-menu
 * event, plays menu music and enables Load only when a save exists. It also shows the version and,
 * when due, a notification prompt. Start and Load clicks are blocked by isForbitClick, which
 * Update clears two seconds after it is set. Start either confirms over an existing save or goes
 * straight to the tutorial or the scenario select popup. Both the new-game and load paths run a
 * coroutine that waits one frame, calls ScenarioManager.EnterScenario and then hides this panel.
 * Hiding destroys the panel through UIGeneralManager.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.ServiceSocial;
using DataTrack;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Notifications;
using System;

namespace Assets.Script.UI
{
    /// <summary>
    /// 本UI 对应的控件要素
    /// </summary>
    public class Panel_StartMenu : UIPanelBase
    {
        #region UI 界面上需要用到的控件
        public GameObject Bt_achievement;
        public GameObject Bt_leadboard;
        public GameObject Bt_share;
        public GameObject Bt_Load;
        public GameObject Bt_Start;
        public GameObject Bt_Option;
        public Button StartButton;
        public Button LoadButton;
        public GameObject startMenuObj;
        public Animator fadeEffectAnimator;
        public Button CloseButton;
        public Button NextButton;
        public Text TutorialText;
        public Text InfoText;
        public Text VersionText;
        public Text RPNumber;
        public GameObject notifyWarningPanel;
        #endregion
        /// <summary>
        /// Backing flag for isForbitClick; SerializeField lets it be set and watched in the Unity
        /// inspector.
        /// </summary>
        [SerializeField]
        private bool _isForbitClick = false;
        /// <summary>
        /// Seconds elapsed since the block was last set; compared against waitTime in Update.
        /// </summary>
        private float waitTimeToEnableClick=0;
        /// <summary>
        /// Length of the click block in seconds; Update adds Time.deltaTime, which is in seconds.
        /// </summary>
        private float waitTime = 2f;
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Start_Menu;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.StartGame;  
        }

        /// <summary>
        /// Setting true restarts the count at zero, so every blocked click gets a full waitTime
        /// window. Setting false leaves the count untouched.
        /// </summary>
        public bool isForbitClick
        {
            get { return _isForbitClick; }
            set
            {
                _isForbitClick = value;
                if(_isForbitClick)waitTimeToEnableClick = 0;
            }
        }

        /// <summary>
        /// Releases the block on a timer, whether or not the started action has finished. The test
        /// is strictly greater than, so at 60 fps the block lifts on about the 121st frame (about
        /// 2.02 s).
        /// </summary>
        void Update()
        {
            if(isForbitClick)
            { 
                waitTimeToEnableClick += Time.deltaTime;
                if (waitTimeToEnableClick > waitTime)
                {
                    isForbitClick = false;
                }
            }
        }

        public override void OnShowPanel()
        {
            // Keeps RPNumber in step with ScenarioManager's red planet count; UpdateCurrentRP
            // further down sets the starting value.
            ScenarioManager.Instance.OnCurrentRPChanged += UpdateCurrentRP;
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("Enter", "MainMenu");
            DataTrackManager.Instance.SetEventLog(EDataTrackType.MainMenu, data);
            SoundManager.PlayConnection("mus_menu");
            SoundManager.Instance.isFirstEnter = false;

            // Clears any block left from an earlier click, so the menu accepts input as soon as it
            // opens.
            isForbitClick = false;

            // One-shot flag set by OnStartNewGame; it is consumed here so the scenario select
            // popup opens on the next menu show only.
            if (UIGeneralManager.Instance.needShowSenario)
            {
                UIGeneralManager.Instance.needShowSenario = false;
                StartCoroutine(DelayShowScenarioSelect());
            }

            if(startMenuObj != null) {
                startMenuObj.SetActive(true);
            }

            // The same IsSaveExist(false) check decides the confirmation branch in OnClickStart.
            bool canLoad = Singleton<SaveLoadManager>.Instance.IsSaveExist(false);
            LoadButton.interactable = canLoad;

            // The colour of the child named "Text" mirrors interactable: white when a save can be
            // loaded, grey when it cannot.
            if (canLoad) {
                LoadButton.transform.FindChild("Text").GetComponent<Text>().color = Color.white;
            } else {
                LoadButton.transform.FindChild("Text").GetComponent<Text>().color = Color.grey;
            }

            if (CameraControl.Instance != null)
            {
                CameraControl.Instance.IsInGame = false;
            }

            Version appDataVersion = Singleton<DynamicUpdater>.Instance.AppVersion;
            if (Singleton<DynamicUpdater>.Instance.AppVersion < Singleton<DynamicUpdater>.Instance.PersistentVersion)
            {
                appDataVersion = Singleton<DynamicUpdater>.Instance.PersistentVersion;
            }

            string versionNum = appDataVersion.ToString();
            string oldContent = LocalizationManager.Instance.GetText("LOC_VersionNumber");
            // The localized LOC_VersionNumber text is a format string whose {0} receives the
            // version number.
            VersionText.text = string.Format(oldContent, versionNum);

            // Revision is the fourth version component. The line is filled in but hidden straight
            // after.
            InfoText.text = string.Format("Date: {0}  P4: {1}", Singleton<DynamicUpdater>.Instance.AppDesc.ProducedDate, appDataVersion.Revision);

            InfoText.gameObject.SetActive(false);

            UpdateCurrentRP();

            // The prompt shows only if the last answer was not "allow" and at least seven whole
            // days have passed. ts.Days truncates, so 6 days 23 hours gives 6 and no prompt. Once
            // the player allows, the stored result is true and this branch is skipped.
            TimeSpan ts = DateTime.Now - ScenarioManager.Instance.lastNotifyWarningTime;
            if(!ScenarioManager.Instance.lastNotifyWarningResult && ts.Days >= 7)
            {
                notifyWarningPanel.SetActive(true);
            }
            else
            {
                if (notifyWarningPanel.activeSelf)
                    notifyWarningPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Hiding destroys the panel of this type through UIGeneralManager rather than only
        /// deactivating it.
        /// </summary>
        public override void OnHidePanel()
        {
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }

        private void UpdateCurrentRP()
        {
            if(RPNumber!=null)
            {
                RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            }
        }

        /// <summary>
        /// Declining stores false plus the current time, which restarts the seven-day wait checked
        /// in OnShowPanel, and saves at once.
        /// </summary>
        public void OnClickNagetiveNotify()
        {
            SoundManager.PlaySFX("ui_click_cancel");
            ScenarioManager.Instance.lastNotifyWarningResult = false;
            ScenarioManager.Instance.lastNotifyWarningTime = DateTime.Now;
            notifyWarningPanel.SetActive(false);
            Singleton<SaveLoadManager>.Instance.Save(true);
        }

        /// <summary>
        /// Allowing stores true so the prompt stops appearing, saves, and then registers the device
        /// for local notifications.
        /// </summary>
        public void OnClickAllowNotify()
        {
            SoundManager.PlaySFX("ui_general_click");
            ScenarioManager.Instance.lastNotifyWarningResult = true;
            ScenarioManager.Instance.lastNotifyWarningTime = DateTime.Now;
            notifyWarningPanel.SetActive(false);
            Singleton<SaveLoadManager>.Instance.Save(true);
            Singleton<LocalNotificationManager>.Instance.RegisterDevice();
        }

        /// <summary>
        /// Defers the popup until the end of the current frame, so it opens after OnShowPanel has
        /// finished.
        /// </summary>
        IEnumerator DelayShowScenarioSelect()
        {
            yield return new WaitForEndOfFrame();
            UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select);
        }
        /// <summary>
        /// The click sound plays even when the click is blocked. The block is set before any
        /// branch, so double taps within two seconds are ignored.
        /// </summary>
        public void OnClickStart()
        {
            SoundManager.PlaySFX("ui_general_click");

            if (isForbitClick) return;
            isForbitClick = true;

            if (Singleton<SaveLoadManager>.Instance.IsSaveExist(false))
            {
                // With a save present, the player must confirm first. OK follows the same
                // branching as the no-save path. CANCEL lifts the block at once instead of waiting
                // for Update.
                Panel_PopUpMessageBox messageBox = UIGeneralManager.MessageBox(EMBType.WARNING,
                                                                LocalizationManager.Instance.GetText("LOC_Message_Box_Content_LoadExisting"),
                                                                EMBButton.DEFAULT);
                messageBox.onButtonClick = (mb, btn) =>
                {
                    if (btn == EMBButton.OK)
                    {
                        // An unfinished tutorial forces the TUTORIAL scenario on EASY and starts
                        // it directly; otherwise the player chooses in the scenario select popup.
                        if (!ScenarioManager.Instance.IsTutorialFinished)
                        {
                            ScenarioManager.Instance.CurrentScenarioType = EScenarioType.TUTORIAL;
                            ScenarioManager.Instance.Difficulty = GameDifficulty.EASY;

                            StartGameFadeOut();
                        }
                        else
                        {
                            UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select);
                        }
                    }
                    else if (btn == EMBButton.CANCEL)
                    {
                        isForbitClick = false;
                    }
                };

            }
            else
            {
                if (!ScenarioManager.Instance.IsTutorialFinished)
                {
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.TUTORIAL;
                    ScenarioManager.Instance.Difficulty = GameDifficulty.EASY;
                    StartGameFadeOut();
                }
                else
                {
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select);
                }
            }

        }

        /// <summary>
        /// Sets IsStartNewGame to false and starts _LoadGame, then logs LoadGame with scenario id
        /// and difficulty. The coroutine yields first, so the log is sent before EnterScenario
        /// runs.
        /// </summary>
        public void OnClickLoad()
        {
            SoundManager.PlaySFX("ui_general_click");

            if (isForbitClick) return;
            isForbitClick = true;

            ScenarioManager.Instance.IsStartNewGame = false;
            _OnLoadGameBeginFade();

            Dictionary<EDataTrackType, object> data = new Dictionary<EDataTrackType, object>();
            data.Add(EDataTrackType.scenarioId, ScenarioManager.Instance.CurrentScenarioType.ToString());

            // The tutorial logs the literal "TUTORIAL" as difficulty instead of the stored
            // Difficulty value.
            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.TUTORIAL)
            {
                data.Add(EDataTrackType.difficulty, ScenarioManager.Instance.Difficulty.ToString());
            }
            else
            {
                data.Add(EDataTrackType.difficulty, "TUTORIAL");
            }

            DataTrackManager.Instance.SetEventLog(EDataTrackType.LoadGame, data);
        }

        public void OnClickOption()
        {
            SoundManager.PlaySFX("ui_open_settings");
            UIGeneralManager.Instance.ShowPanel(UIPanelType.InGame_Settings);
        }

        public void OnClickFBConnect()
        {
            SoundManager.PlaySFX("ui_general_click");

            // Login is only attempted when not already connected; no completion callback is
            // passed.
            if (!Singleton<GameSettings>.Instance.IsFacebookConnected)
            {
                SocialManager.Instance.facebook.Login(null);
            }
        }

        public void OnClickAchievement()
        {
            SoundManager.PlaySFX("ui_general_click");

            // Does nothing when no achievement service is present.
            if (SocialManager.Instance.achievement != null)
            {
                SocialManager.Instance.achievement.ShowAchievementsUI();
            }
        }

        public void OnClickLeaderboard()
        {
            SoundManager.PlaySFX("ui_general_click");

            // Does nothing when no leaderboard service is present.
            if (SocialManager.Instance.leaderboard != null)
            {
                SocialManager.Instance.leaderboard.ShowLeaderboardUI();
            }
        }
		
		public void OnClickPopupShopBtn()
        {
			SoundManager.PlaySFX("ui_general_click");
			// Records this panel as the shop's previous panel, opens the shop, then hides the
			// start menu.
			Panel_RedPlanet_Shop.PreviousPanelType = GetPanelType();
			UIGeneralManager.Instance.ShowPanel(UIPanelType.RedPlanetShop);
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }

        /// <summary>
        /// Waits one frame, then marks needShowSenario so the next OnShowPanel opens scenario
        /// select. It enters the scenario as a new game and hides this panel only when SceneManager
        /// reports the fade-out has ended.
        /// </summary>
        public IEnumerator OnStartNewGame()
        {
            yield return null;
            //在此判断是否展示Senario的选择界面
            UIGeneralManager.Instance.needShowSenario = true;
            ScenarioManager.Instance.IsStartNewGame = true;
            ScenarioManager.Instance.EnterScenario();
            SceneManager.Instance.OnEndFadeOut += _OnEndFadeOut;
        }

        public void StartGameFadeOut()
        {
            StartCoroutine(OnStartNewGame());
        }

        /// <summary>
        /// Unsubscribes itself before hiding, so the handler runs once per new-game start.
        /// </summary>
        private void _OnEndFadeOut()
        {
            SceneManager.Instance.OnEndFadeOut -= _OnEndFadeOut;
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }

        private void _StartFadeOut()
        {

        }

        public IEnumerator ShowHideHUD(bool isShow)
        {
            yield return null;
        }


        /// <summary>
        /// Hides the menu content; OnShowPanel reactivates it.
        /// </summary>
        public void OnFadeIn()
        {
            if(startMenuObj != null) {
                startMenuObj.SetActive( false );
            }
        }


        public void OnClickNewsButtonOk()
        {
        }

        public void OnEndFadeProcess()
        {

        }
        /// <summary>
        /// Both this method and OnLoadGameInFade start the same _LoadGame coroutine.
        /// </summary>
        private void _OnLoadGameBeginFade()
        {
            StartCoroutine(_LoadGame());
        }
        public void OnLoadGameInFade()
        {
            StartCoroutine(_LoadGame());
        }

        /// <summary>
        /// Waits one frame, enters the saved scenario with IsStartNewGame false, and hides the
        /// panel at once, unlike the new-game path, which waits for the fade to end.
        /// </summary>
        IEnumerator _LoadGame()
        {
            yield return null;
            ScenarioManager.Instance.IsStartNewGame = false;
            ScenarioManager.Instance.EnterScenario();
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }
        public void OnEndLoadGameFade()
        {
            UIGeneralManager.Instance.ShowPanel(GetPanelType(),false);
        }
    }
}

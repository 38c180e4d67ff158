/*
 * Runs a settings panel that pauses the game while it is open. It offers music, sound-effect,
 * graphics-quality and Facebook toggles, a language picker, a user manual, a contact link and
 * save-and-quit. OnShowPanel fills every label from the sound, settings and localization
 * singletons, then picks which buttons appear based on whether a scenario is running. Each toggle
 * handler flips its shared setting, rewrites its label and then saves or logs the change. Update
 * keeps the Facebook labels matched to the live login state every frame. Changing the language
 * goes through a confirmation box and then leaves the scenario or quits the game.
 */
using System.Collections.Generic;
using Assets.ServiceSocial;
using Assets.Script.Localization;
using Assets.Script.SaveLoad;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Plugin.Utilities;
using DataTrack;

namespace Assets.Script.UI
{
    public class Panel_Settings : UIPanelBase
    {
        public override UIPanelType GetPanelType() { return UIPanelType.InGame_Settings; }
        /// <summary>
        /// Because this returns StopGame, OnShowPanel pauses time when the panel opens during a
        /// scenario and OnHidePanel resumes it.
        /// </summary>
        public override UITimeType GetTimeType() { return UITimeType.StopGame; }

        /// <summary>
        /// Opens the language list; its listener is attached in code in OnShowPanel.
        /// </summary>
        [SerializeField]
        Button _btnLanguageSetting = null;

        /// <summary>
        /// Shows the name of the current language, set by the switch in OnShowPanel.
        /// </summary>
        [SerializeField]
        Text text_language = null;

        public Button ButtonManual;

        /// <summary>
        /// In-game social entries; which of these appear depends on the ScenarioManager check in
        /// OnShowPanel.
        /// </summary>
        public Button IngameGamecenter;
        public GameObject IngameGooglePlay;

        /// <summary>
        /// Start-menu social entries; these are used when no scenario is running.
        /// </summary>
        public Button StartMenuGamecenter;
        public GameObject StartMenuGooglePlay;

        public Button ButtonSaveQuit;

        public Button StartMenuFBConnect;
        public Button IngameFBConnect;
        /// <summary>
        /// Wrapper for the quality toggle; it is shown only outside a scenario.
        /// </summary>
        public GameObject QualitySettingObject;
        public Button QualitySetting;

        /// <summary>
        /// OnShowPanel hides this group and the debug buttons below every time, whichever branch it
        /// took.
        /// </summary>
        public GameObject DebugGroup;
        public Button Debug_ForceWin;
        public Button Debug_ForceLose;
        public GameObject go_skip_tutorial;
        public GameObject go_add_money;

        // languages
        public GameObject panel_language;
        public Button btn_lan_back;
        public Button btn_lan_close;
        /// <summary>
        /// Scroll content of the language list; OnClickBtnLanguage resets its vertical position on
        /// each opening.
        /// </summary>
        public RectTransform scrollTran;

        public Text txt_url;
        public string url;
        /// <summary>
        /// OnClickContactUs opens mailTo + url as one string, so mailTo works as a prefix to url.
        /// </summary>
        public string mailTo;

        public Text txt_bgm;
        public Text txt_sfx;
        public Text txt_quality;
        public Text txt_fb;
        public Text txt_fb_ingame;
        
        void Awake()
        {}

        /// <summary>
        /// Polls every frame so a Facebook login that finishes after OnClickFBConnect has returned
        /// still updates both labels.
        /// </summary>
        void Update()
        {
            // When the facebook component exists, its IsLogin is copied into GameSettings so every
            // reader of IsFacebookConnected sees the same flag. When it does not exist, the stored
            // flag is left as it was.
            if(SocialManager.Instance.facebook!=null)
            {
                GameSettings.Instance.IsFacebookConnected=SocialManager.Instance.facebook.IsLogin;
            }
            
            txt_fb.text = GameSettings.Instance.IsFacebookConnected ?  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect")
                    :  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect"); 
                    
             // The start-menu and in-game buttons share the same text, so both labels are written
             // whichever one is visible.
             txt_fb_ingame.text = GameSettings.Instance.IsFacebookConnected ?  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect")
                    :  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect"); 
            
        }

        public override void OnShowPanel()
		{
            // The language list always starts closed, even if it was left open when the panel was
            // last hidden.
            panel_language.gameObject.SetActive(false);
            // The label reads On while the sound is not muted, so the text is the inverse of
            // mutedMusic and mutedSFX.
            txt_bgm.text = !SoundManager.Instance.mutedMusic ?  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On")
                    :  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off");
            txt_sfx.text = !SoundManager.Instance.mutedSFX ?  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On")
                    :  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off");
            txt_fb.text = GameSettings.Instance.IsFacebookConnected ?  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect")
                    :  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
            txt_fb_ingame.text = GameSettings.Instance.IsFacebookConnected ?  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect")
                    :  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
            txt_quality.text = GlobalSettings.Instance.IsUseHighQuality ?  LocalizationManager.Instance.GetText("LOC_Setting_GraphicHigh")
                    :  LocalizationManager.Instance.GetText("LOC_Setting_GraphicLow");

            // Removing before adding leaves exactly one listener even though OnShowPanel runs on
            // every show. Without the removal, each opening would add one more listener, and one
            // click would open the list several times.
            _btnLanguageSetting.onClick.RemoveListener(OnClickBtnLanguage);
            _btnLanguageSetting.onClick.AddListener(OnClickBtnLanguage);
            // A language with no case here keeps whatever text text_language held before.
            switch (LocalizationManager.Instance.LocalizationLanguage)
            {
                case LocalizationManager.ELanguage.DEFAULT:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_English");
                    break;
                case LocalizationManager.ELanguage.CHINESE_SIMPLIFIED:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_Chinese");
                    break;
				case LocalizationManager.ELanguage.FRENCH:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_French");
                    break;
				case LocalizationManager.ELanguage.ITALIAN:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_Italian");
                    break;
				case LocalizationManager.ELanguage.GERMAN:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_German");
                    break;
				case LocalizationManager.ELanguage.SPANISH:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_Spanish");
                    break;
            }

            // Time state and button layout depend on whether a scenario is running or the panel is
            // opened from the start menu.
            if (ScenarioManager.Instance.IsInScenario)
            {
                // The time state is changed only when a TimeManager exists. The skip-tutorial and
                // layout steps below still run without one.
                if (TimeManager.Instance != null)
                {
                    // GetTimeType returns StopGame for this panel, so only the pause case is
                    // reached here.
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
                }
                
                // go_skip_tutorial is optional and is null-checked at every use.
                if(go_skip_tutorial!=null)
                {
                    go_skip_tutorial.gameObject.SetActive(ScenarioManager.Instance.CurrentScenarioType==EScenarioType.TUTORIAL);
                }
                
                // In-scenario layout: the start-menu entries and quality toggle are hidden, and
                // the in-game Facebook, Google Play, manual and save-and-quit entries are shown.
                StartMenuGamecenter.gameObject.SetActive(false);
                StartMenuGooglePlay.SetActive(false);
                StartMenuFBConnect.gameObject.SetActive(false);
                QualitySettingObject.SetActive(false);
                IngameFBConnect.gameObject.SetActive(true);
                IngameGamecenter.gameObject.SetActive(false);
                IngameGooglePlay.SetActive(false);
                IngameGooglePlay.SetActive(true);
                ButtonManual.gameObject.SetActive(true);
                ButtonSaveQuit.gameObject.SetActive(true);
                Debug_ForceLose.gameObject.SetActive(true);
                Debug_ForceWin.gameObject.SetActive(true);
                go_add_money.gameObject.SetActive(true);
            }
            else
            {
                if(go_skip_tutorial!=null)
                {
                    go_skip_tutorial.gameObject.SetActive(false);
                }
                
                // Start-menu layout: Google Play, Facebook and quality are shown, and every
                // in-game entry is hidden.
                StartMenuGamecenter.gameObject.SetActive(false);
                StartMenuGooglePlay.SetActive(false);
                StartMenuGooglePlay.SetActive(true);
                StartMenuFBConnect.gameObject.SetActive(true);
                QualitySettingObject.SetActive(true);
                IngameGamecenter.gameObject.SetActive(false);
                IngameGooglePlay.SetActive(false);
                IngameFBConnect.gameObject.SetActive(false);
                ButtonManual.gameObject.SetActive(false);
                ButtonSaveQuit.gameObject.SetActive(false);
                Debug_ForceLose.gameObject.SetActive(false);
                Debug_ForceWin.gameObject.SetActive(false);
                go_add_money.gameObject.SetActive(false);
            }

            // These hides run after both branches and override them. As a result, the debug group,
            // force-win, force-lose, add-money and skip-tutorial controls always end up hidden.
            DebugGroup.gameObject.SetActive(false);
            Debug_ForceWin.gameObject.SetActive(false);
            Debug_ForceLose.gameObject.SetActive(false);
            go_add_money.gameObject.SetActive(false);
            
            if(go_skip_tutorial!=null)
            {
                go_skip_tutorial.gameObject.SetActive(false);
            }
            
            // The label shows url alone, without the mailTo prefix that OnClickContactUs adds.
            txt_url.text = url;
            return;
		}

		/// <summary>
		/// Sets the game back to GAME_ON only inside a scenario, and only when
		/// UIManager.NeedStopTime reports false. If another panel still needs time stopped, closing
		/// this one leaves the game paused.
		/// </summary>
		public override void OnHidePanel ()
		{
            if (ScenarioManager.Instance.IsInScenario && GetTimeType()==UITimeType.StopGame && !UIManager.Instance.NeedStopTime())
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);

            return;
		}

        /// <summary>
        /// Shared exit path for the close button, the language-list close button and the NOTNOW
        /// answer in OnClickLanguages.
        /// </summary>
        public void OnClickClose()
        {
            SoundManager.PlaySFX("ui_close");

            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }

        public void OnClickGameCenter()
        {
            SoundManager.PlaySFX("ui_general_click");

            // With no leaderboard service, the click only plays its sound.
            if (SocialManager.Instance.leaderboard != null)
                SocialManager.Instance.leaderboard.ShowLeaderboardUI();
        }

        public void OnClickFBConnect()
        {
            SoundManager.PlaySFX("ui_general_click");

            // Calls Login with a null callback, or Logout, depending on the stored flag.
            if(!GameSettings.Instance.IsFacebookConnected)
            {
                SocialManager.Instance.facebook.Login(null);
            }
            else
            {
                SocialManager.Instance.facebook.Logout();
            }
            
          // These labels reflect the flag as it stands now, which may not yet show the login
          // result. Update rewrites them once IsLogin changes.
          txt_fb.text = GameSettings.Instance.IsFacebookConnected ?  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect")
                    :  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
           txt_fb_ingame.text = GameSettings.Instance.IsFacebookConnected ?  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect")
                    :  LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");         
        }
        
        public void OnClickBGM()
        {
            SoundManager.PlaySFX("ui_general_click");
            
            // The label is read back from mutedMusic after the call, so it shows whatever state
            // MuteMusic left.
            SoundManager.MuteMusic();		
			txt_bgm.text = !SoundManager.Instance.mutedMusic ?  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On")
                    :  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off");
            // Persists the new sound state right away.
            Singleton<SaveLoadManager>.Instance.Save(true);
        }

        public void OnClickSFX()
        {
            SoundManager.PlaySFX("ui_general_click");
            
            SoundManager.MuteSFX();
			txt_sfx.text = !SoundManager.Instance.mutedSFX ?  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On")
                    :  LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off");
            Singleton<SaveLoadManager>.Instance.Save(true);
        }

        public void OnClickQualitySetting()
        {
            SoundManager.PlaySFX("ui_general_click");
            
            // Flips the flag, relabels, applies the shader level, then logs the new value. For
            // example, switching from low to high logs Result = "HIGH" under Graphic_Option.
            GlobalSettings.Instance.IsUseHighQuality = !GlobalSettings.Instance.IsUseHighQuality;
            txt_quality.text = GlobalSettings.Instance.IsUseHighQuality ?  LocalizationManager.Instance.GetText("LOC_Setting_GraphicHigh")
                    :  LocalizationManager.Instance.GetText("LOC_Setting_GraphicLow");
            // Applies the new quality setting through the shader level.
            ApplicationMgr.Instance.RefreshShaderLOD();
			
			Dictionary<EDataTrackType, object> eDic = new Dictionary<EDataTrackType, object>();
			eDic.Add(EDataTrackType.Result, GlobalSettings.Instance.IsUseHighQuality ? "HIGH" : "LOW");
			DataTrackManager.Instance.SetEventLog(EDataTrackType.Graphic_Option, eDic);
        }

        public void OnClickSaveAndQuiteGame()
        {
            // The IsProcessing flag blocks re-entry from repeated clicks while the quit sequence
            // runs. The GAME_END check stops a second end once the game has already ended.
            if (UIManager.Instance.IsProcessing) return;
            UIManager.Instance.IsProcessing = true;

            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END) return;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);

            SoundManager.PlaySFX("ui_general_click");

            if (UIGeneralManager.Instance.needShowSenario)
                UIGeneralManager.Instance.needShowSenario = false;

            // The save happens before the panels are hidden and QuitGame is called, so progress is
            // written while the scenario state still exists.
            Singleton<SaveLoadManager>.Instance.Save();
            // Hide all panels
            UIManager.Instance.ShowPanel(GetPanelType(), false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Overview, false);
            GameManager.instance.QuitGame();

            UIManager.Instance.IsProcessing = false;
        }

        /// <summary>
        /// Keeps the list's x position and resets y to -57.6, so the language list always opens
        /// scrolled to the same place.
        /// </summary>
        public void OnClickBtnLanguage()
        {
            SoundManager.PlaySFX("ui_general_click");
            var _pos = new Vector2(scrollTran.anchoredPosition.x, -57.6f);
            scrollTran.anchoredPosition = _pos;

            panel_language.gameObject.SetActive(true);
        }

        /// <summary>
        /// Closes the whole settings panel. OnClickBack, by contrast, closes only the language
        /// list.
        /// </summary>
        public void OnClickCloseLanguage()
        {
            OnClickClose();
        }

        public void OnClickBack()
        {
            SoundManager.PlaySFX("ui_close");
            panel_language.gameObject.SetActive(false);
        }

        /// <summary>
        /// index is cast straight to ELanguage, so the button order must match the enum order.
        /// Choosing the current language just closes the panel with no prompt.
        /// </summary>
        public void OnClickLanguages(int index)
        {
            SoundManager.PlaySFX("ui_general_click");

            if ((LocalizationManager.ELanguage)index == LocalizationManager.Instance.LocalizationLanguage)
            {
                UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
                return;
            }

            var mbClickButton = UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Setting_ChangeLanguage"), LocalizationManager.Instance.GetText("LOC_Setting_WarningReset"), EMBButton.YES_NO);
            mbClickButton.onButtonClick = (mb, btn) =>
            {
                if (btn == EMBButton.NOW)
                {
                    LocalizationManager.ELanguage language = (LocalizationManager.ELanguage)index;

                    SoundManager.PlaySFX("ui_general_click");

                    // The new language is applied first. Inside a scenario the game is then saved,
                    // ended and quit; outside one, ExitScenario is called instead.
                    LocalizationManager.Instance.OnUpdateLanguageSetting(language);
                    if (ScenarioManager.Instance.IsInScenario)
                    {
                        Singleton<SaveLoadManager>.Instance.Save();

                        WorldManager.Instance.PM_GameStateFlag = 3;
                        TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);

                        if (UIGeneralManager.Instance.needShowSenario)
                            UIGeneralManager.Instance.needShowSenario = false;
                        GameManager.instance.QuitGame();
                    }
                    else
                    {
                        ScenarioManager.Instance.ExitScenario(); 
                    }
                }
                else if (btn == EMBButton.NOTNOW)
                {
                    OnClickClose();
                }
            };
        }

        /// <summary>
        /// Opens the manual while this panel stays open.
        /// </summary>
        public void OnClickUserManual()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIGeneralManager.Instance.ShowPanel(UIPanelType.User_Manual, true);
            return;
        }

        /// <summary>
        /// Only sets the flag on WinLoseManager; this button is hidden by OnShowPanel.
        /// </summary>
        public void OnClickForceWin()
        {
            SoundManager.PlaySFX("ui_general_click");
            WinLoseManager.Instance.IsDebugForceWin = true;
            return;
        }

        public void OnClickForceLose()
        {
            SoundManager.PlaySFX("ui_general_click");
            WinLoseManager.Instance.IsDebugForceLose = true;
            return;
        }

        /// <summary>
        /// Plays the click sound and nothing else.
        /// </summary>
        public void GetCurrency()
        {
           SoundManager.PlaySFX("ui_general_click");
        }
        
        static Panel_PopUpMessageBox.DelegateOnButtonClick bbg;
        public void OnClickContactUs()
        {
            // Hands the combined string to the platform through Application.OpenURL.
            Application.OpenURL(mailTo + url);
        }
        
        public void SkipTutorial()
        {
            SoundManager.PlaySFX("ui_general_click");

            // After the player confirms with OK, the save is deleted with Delete(false) and the
            // game is ended and quit, guarded the same way as OnClickSaveAndQuiteGame.
            var mbClickButton = UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_UI_Tutorial_Skip_Warning"), EMBButton.DEFAULT);
            mbClickButton.onButtonClick = (mb, btn) =>
            {
                if (btn == EMBButton.OK)
                {
                    if (UIManager.Instance.IsProcessing) return;
                    UIManager.Instance.IsProcessing = true;
                    if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END) return;
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                    Singleton<SaveLoadManager>.Instance.Delete(false);
                    GameManager.instance.EndGame();
                    GameManager.instance.QuitGame();
                    UIManager.Instance.IsProcessing = false;
                }
            };
        }

        public void OnClickSaveUrSelf()
        {
            // Only in SCENARIO6 are the Jeep, Health and eStart resources filled to full; in any
            // other scenario the call does nothing.
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
            {
                HashSet<ELogicResType> eSet = new HashSet<ELogicResType>();
                eSet.Add(ELogicResType.Jeep);
                eSet.Add(ELogicResType.Health);
                eSet.Add(ELogicResType.eStart);
                LogicResManager.Instance.FillCurToFull(eSet, EResChangeReason.none);
            }
        }

    }
}

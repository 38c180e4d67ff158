/*
 * Shows the end-of-game result popup. OnShowPanel silences audio, hides in-game overlays and
 * effects, fills three statistic boxes and picks the win or lose layout. It then hands control to
 * a coroutine that reveals the panel later. In scenario 6 it first swaps the win and lose field
 * references and queues story and camera units; the camera unit's finish starts a short fade
 * sequence. Elsewhere, WinningSequence or LosingSequence animates the world, restores the
 * background colour saved in originalBgColor and clears WorldManager.IsSequenceStart. The close
 * buttons lead to a slot reward, the rating panel, a tutorial hint, or ending and quitting the
 * game.
 */
namespace Assets.Script.UI
{
    using Assets.Script.Cameras;
    using Assets.Script.Data;
    using Assets.Script.Localization;
    using Assets.Script.Manager;
    using Assets.Script.Manager.General;
    using Assets.Script.Plugin.Utilities;
    using Assets.Script.SaveLoad;
    using Assets.ServiceSocial;
    using DataTrack;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Result panel for the in-game UI. Its serialized references are assigned in the inspector,
    /// but OnShowPanel may exchange pairs of them at runtime.
    /// </summary>
    public class Panel_ResultPopup : UIPanelBase
    {
        public UnityEngine.UI.Text winDescriptionText; // 勝利描述文字
        public UnityEngine.UI.Text loseDescriptionText; // 失敗描述文字
        public UnityEngine.UI.Text winTitleText; // 遊戲結束文字
        public UnityEngine.UI.Text loseTitleText; // 遊戲結束文字

        /// <summary>
        /// These four lists are indexed by box id. OnShowPanel fills boxes 0, 1 and 2, so each list
        /// needs at least three Text entries.
        /// </summary>
        public List<UnityEngine.UI.Text> win_title_box_list;
        public List<UnityEngine.UI.Text> lose_title_box_list;
        public List<UnityEngine.UI.Text> win_content_box_list;
        public List<UnityEngine.UI.Text> lose_content_box_list;

        /// <summary>
        /// Made non-interactable every time the panel is shown.
        /// </summary>
        public Button ButtonGameCenter;

        public Image BG;
        public GameObject panel;
        public GameObject winLayout;
        public GameObject loseLayout;

        /// <summary>
        /// Captured in OnShowPanel just before BG is made fully transparent. Only LosingSequence
        /// and WinningSequence write it back to BG.
        /// </summary>
        private UnityEngine.Color originalBgColor;

        public UnityEngine.UI.Button btn_close;
        /// <summary>
        /// Put on the close button only for a scenario 6 win.
        /// </summary>
        public UnityEngine.Sprite blueBtnSprite;
        /// <summary>
        /// Kept hidden on show. Sequence_Scenario6 turns it on for about two seconds.
        /// </summary>
        public UnityEngine.Animator FadeoutAnim;

        /// <summary>
        /// Index 0 is used for ordinary scenarios and index 1 for scenario 6, so both arrays need
        /// at least two sprites.
        /// </summary>
        public Sprite[] winBG;
        public Sprite[] loseBG;
        public Image img_win;
        public Image img_lose;
        /// <summary>
        /// Hidden in scenario 6 by ChangeBG.
        /// </summary>
        public GameObject btn_data;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_ResultPopup;
        }

        /// <summary>
        /// With this value, the switch in OnShowPanel sets GAME_END, and OnHidePanel does not put
        /// the game back to GAME_ON.
        /// </summary>
        public override UITimeType GetTimeType()
        {
            return UITimeType.EndGame;
        }

        void Awake()
        {

        }

        public override void OnShowPanel()
        {
            // Hidden here so the fade only appears when Sequence_Scenario6 enables it.
            FadeoutAnim.gameObject.SetActive(false);
            SoundManager.StopSFX();
            SoundManager.StopMusic();
            InternalSoundManager.Instance.CleanAmb();
            // The content stays hidden until one of the coroutines sets it active at the end of
            // its animation.
            panel.SetActive(false);

            // The colour must be saved before the alpha is zeroed; otherwise the restore at the
            // end of the sequences would keep the background invisible.
            originalBgColor = BG.color;
            BG.color = new Color(0f, 0f, 0f, 0f);
            // ChangeBG writes to img_win and img_lose, which are never swapped, so running it
            // before the swaps below does not change what it affects.
            ChangeBG();
            // In scenario 6 the win and lose references are exchanged. Every later line that names
            // a win field then works on the object wired as lose, and the reverse. The swaps must
            // come before the box filling and layout activation that read these fields. Because
            // they change fields, they outlast this call, and each further scenario 6 show
            // exchanges them again.
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
            {
                Swap(ref winLayout, ref loseLayout);
                Swap(ref win_title_box_list, ref lose_title_box_list);
                Swap(ref win_content_box_list, ref lose_content_box_list);

                Swap(ref winDescriptionText, ref loseDescriptionText);
                Swap(ref winTitleText, ref loseTitleText);

                // Only a win in scenario 6 recolours the close button; other cases keep the sprite
                // set in the scene.
                if (WinLoseManager.Instance.IsWin)
                {
                    btn_close.GetComponent<Image>().sprite = blueBtnSprite;
                }
            }



            // Boxes 0 and 1 hold scenario-specific statistics and box 2 holds the elapsed game
            // time; see _SetTileContentText.
            for (int i = 0; i < 3; i++)
            {
                _SetTileContentText(i, WinLoseManager.Instance.IsWin);
            }

            ButtonGameCenter.interactable = false;


            if (!WinLoseManager.Instance.IsWin)
            {
                if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
                {
                    FadeoutAnim.gameObject.SetActive(false);

                    // Checks run in order eStart, Health, Jeep, and the first resource at or below
                    // zero picks the text. For example, with Health 0 and Jeep 0 the result is
                    // LOC_Scenario6_Lose_1.
                    string _loc = null;

                    if (LogicResManager.Instance.GetCurResourceValue(ELogicResType.eStart) <= 0)
                    {
                        _loc = "LOC_Scenario6_Lose_3";
                    }
                    else if (LogicResManager.Instance.GetCurResourceValue(ELogicResType.Health) <= 0)
                    {
                        _loc = "LOC_Scenario6_Lose_1";
                    }
                    else if (LogicResManager.Instance.GetCurResourceValue(ELogicResType.Jeep) <= 0)
                    {
                        _loc = "LOC_Scenario6_Lose_2";
                    }

                    // The story line is queued before the camera move, so the text comes first and
                    // then the camera goes to the current block at CameraControl's MaxSize.
                    var ts = new TravelDisplay_Story()
                    {
                        ContentLoc = LocalizationManager.Instance.GetText(_loc)
                    };

                    var tc = new TravelDisplay_CameraMove()
                    {
                        BlockId = TravelManager.Instance.CurrentBlock.blockId,
                        Size = CameraControl.Instance.MaxSize
                    };

                    Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(ts);
                    Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(tc);

                    // The handler is attached after queuing. When the camera move reports that it
                    // has finished, the fade-in of this panel starts.
                    tc.OnFinished = () =>
                    {
                        StartCoroutine(Sequence_Scenario6());
                    };
                }
                else
                {
                    // Outside scenario 6 a loss runs the pollution-draining animation, which
                    // reveals the panel when it ends.
                    StartCoroutine(LosingSequence());
                }

                // These run for every loss, so in scenario 6 they activate the swapped layout
                // objects.
                loseLayout.SetActive(true);
                winLayout.SetActive(false);

                // Description text is optional in the layout, while the title text below is
                // required.
                if (loseDescriptionText != null)
                {
                    loseDescriptionText.text = WinLoseManager.Instance.GetWinLoseDescription();
                }

                loseTitleText.text = LocalizationManager.Instance.GetText("LOC_ResultPage_Title_Lose");

            }
            else
            {
                if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
                {
                    FadeoutAnim.gameObject.SetActive(false);

                    // ts4 is queued first, so End_2 comes before End_1, followed by the camera
                    // move whose finish starts the fade.
                    var ts4 = new TravelDisplay_Story()
                    {
                        ContentLoc = LocalizationManager.Instance.GetText("LOC_Scenario6_End_2")
                    };

                    var ts = new TravelDisplay_Story()
                    {
                        ContentLoc = LocalizationManager.Instance.GetText("LOC_Scenario6_End_1")
                    };

                    var tc = new TravelDisplay_CameraMove()
                    {
                        BlockId = TravelManager.Instance.CurrentBlock.blockId,
                        Size = CameraControl.Instance.MaxSize
                    };

                    Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(ts4);
                    Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(ts);
                    Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(tc);

                    tc.OnFinished = () =>
                    {
                        StartCoroutine(Sequence_Scenario6());
                    };
                }
                else
                {
                    StartCoroutine(WinningSequence());
                }

                loseLayout.SetActive(false);
                winLayout.SetActive(true);

                if (winDescriptionText != null)
                {
                    winDescriptionText.text = WinLoseManager.Instance.GetWinLoseDescription();
                }

                winTitleText.text = LocalizationManager.Instance.GetText("LOC_ResultPage_Title_Win");

            }

            // Applies the game state that matches GetTimeType; for this panel that is GAME_END.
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




            // ShowPanel with false as the second argument is the form this class uses for panels
            // it puts away at game end. true is used where a panel is opened, as for the rating
            // and slot reward panels.
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, false, false);

            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);

            var board = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;

            // Hides the billboard's icons at game end.
            board.HideIconsForGameEnd();

            // Turns off the dark-force and disaster point effect layers so they do not draw over
            // the result animation.
            DarkForcePointVFXManager.Instance.rectTransform.gameObject.SetActive(false);
            DisasterManager.Instance.disasterPointVFXManager.rectTransform.gameObject.SetActive(false);


            // Every region gets its game-end update, and every city in it loses its CO2 effect
            // object where one exists.
            foreach (var region in WorldManager.Instance.GetRegionDictionary().Values)
            {
                region.UpdateWhenGameEnd();

                foreach (var city in region.sourceNodeDictionary.Values)
                {
                    if (city.CO2EffectBehaviour.CO2VFX != null)
                    {
                        city.CO2EffectBehaviour.CO2VFX.gameObject.SetActive(false);
                    }
                }
            }


            // Sets maxLastTime to 0 on the small news panel only while it is active. Both sequence
            // coroutines repeat this at their start.
            var newsSmall = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (newsSmall != null && newsSmall.gameObject.activeSelf)
            {
                newsSmall.maxLastTime = 0;
            }

            // Raised while the result sequence plays. LosingSequence and WinningSequence set it
            // back to false once the panel is revealed.
            WorldManager.Instance.IsSequenceStart = true;

            WorldManager.Instance.FobitDisasterButtonForTutorial = true;

            // The save is deleted as soon as the result appears, before the player presses
            // anything.
            Singleton<SaveLoadManager>.Instance.Delete();

        }

        /// <summary>
        /// Exchanges two values by reference. OnShowPanel uses it on this component's own fields.
        /// </summary>
        private void Swap<T>(ref T a, ref T b)
        {
            var temp = a;
            a = b;
            b = temp;
        }

        /// <summary>
        /// In scenario 6 the arrays are crossed: img_win shows loseBG[1] and img_lose shows
        /// winBG[1]. This pairs with the win and lose layout swap done in OnShowPanel. The data
        /// button is hidden only in that scenario; other scenarios leave it as set in the scene.
        /// </summary>
        private void ChangeBG()
        {
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
            {
                img_win.sprite = loseBG[1];
                img_lose.sprite = winBG[1];

                btn_data.SetActive(false);
            }
            else
            {
                img_win.sprite = winBG[0];
                img_lose.sprite = loseBG[0];
                
            }
        }

        /// <summary>
        /// Started from the camera unit's OnFinished. It turns on the fade, waits 1 s, shows the
        /// content, waits 1 s more and hides the fade again, for two seconds in total.
        /// </summary>
        IEnumerator Sequence_Scenario6()
        {
            FadeoutAnim.gameObject.SetActive(true);
            FadeoutAnim.enabled = true;
            yield return new WaitForSeconds(1f);
            panel.SetActive(true);
            yield return new WaitForSeconds(1f);

            FadeoutAnim.gameObject.SetActive(false);
        }

        /// <summary>
        /// Loss animation. It releases the camera and waits for it, optionally shows the losing CCS
        /// bar, drains all city pollution, steps the atmosphere halo down to Phase1, then reveals
        /// the panel and plays the lose sound.
        /// </summary>
        IEnumerator LosingSequence()
        {
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, false, false);

            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);

            var small = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }

            // After releasing the camera, the coroutine waits a fixed 0.5 s and then each frame
            // until IsInCameraOperation is false, so the drain starts on a settled view.
            CameraControl.Instance.ReleaseCamera(true, true);

            var hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            hud.PlayFadeOut();

            yield return new WaitForSeconds(0.5f);

            while (CameraControl.Instance.IsInCameraOperation)
            {
                yield return null;
            }

            // In scenario 5 a loss caused by a destroyed city skips the bar, and with it the 2 s
            // pause that follows the drain. The cast assumes the scenario 5 manager type.
            bool bShowLosingCCSbar = true;
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
            {
                var WinLoseMgr = WinLoseManager.Instance as WinLoseManager_Scenario5;
                if (WinLoseMgr.LoseBecauseDestroyCity)
                {
                    bShowLosingCCSbar = false;
                }
            }

            if (bShowLosingCCSbar)
            {
                hud.LosingCCSbar.SetActive(true);
                // The bar starts at one tenth scale and grows to full size over 0.25 s with
                // iTween.
                hud.LosingCCSbar.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

                iTween.ScaleTo(hud.LosingCCSbar, new Vector3(1f, 1f, 1f), 0.25f);
            }


            // Flattens every region's cities into one list so each frame's drain loop walks a
            // single collection.
            List<SourceNode> citys = new List<SourceNode>();

            foreach (var region in WorldManager.Instance.GetRegionDictionary().Values)
            {
                foreach (var city in region.sourceNodeDictionary.Values)
                {
                    citys.Add(city);
                }
            }

            float WorldTotalPollute = 0;

            for (int i = 0; i < citys.Count; i++)
            {
                WorldTotalPollute = WorldTotalPollute + citys[i].PollutionPoints;
            }

            // Each frame every polluted city loses half its MaxPollutionPoints times deltaTime, so
            // any full city empties in about two seconds. For example, with a max of 100 at 60 fps
            // it loses about 0.83 per frame and reaches 0 after about 120 frames. The loop ends
            // once the world total is 0.
            while (WorldTotalPollute > 0)
            {
                WorldTotalPollute = 0;

                for (int i = 0; i < citys.Count; i++)
                {
                    float reduceCount = 0.5f * citys[i].MaxPollutionPoints * Time.deltaTime;
                    
                    if (citys[i].PollutionPoints > 0)
                    {
                        citys[i].PollutionPoints = citys[i].PollutionPoints - reduceCount;
                        citys[i].UpdateFogState();
                    }
                    
                    // Clamps any overshoot from the last step to 0 and refreshes the fog again, so
                    // the total can reach exactly zero.
                    if (citys[i].PollutionPoints < 0)
                    {
                        citys[i].PollutionPoints = 0;
                        citys[i].UpdateFogState();
                    }
                    WorldTotalPollute = WorldTotalPollute + citys[i].PollutionPoints;
                }

                yield return null;
            }

            if (bShowLosingCCSbar)
            {
                yield return new WaitForSeconds(2f);
            }

            // The halo steps down one phase at a time with 1.5 s per step: Phase3 takes 3 s,
            // Phase2 takes 1.5 s, and any other phase adds no wait.
            if (WorldManager.Instance.CurrentTemperaturePhase == TemperaturePhase.Phase3)
            {
                WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase2);
                yield return new WaitForSeconds(1.5f);

                WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase1);
                yield return new WaitForSeconds(1.5f);
            }
            else if (WorldManager.Instance.CurrentTemperaturePhase == TemperaturePhase.Phase2)
            {
                WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase1);
                yield return new WaitForSeconds(1.5f);
            }

            // Deactivating the bar here is harmless when it was never shown. Restoring BG and
            // activating the panel end the hidden state set up in OnShowPanel.
            yield return new WaitForSeconds(2.0f);

            hud.LosingCCSbar.SetActive(false);
            BG.color = originalBgColor;
            panel.SetActive(true);

            WorldManager.Instance.IsSequenceStart = false;

            // A positive maxTutorialLayout brings back the tutorial object panel alongside the
            // result.
            if (WorldManager.Instance.maxTutorialLayout > 0)
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialObject, false, false);
            }

            // Waits one frame after the reveal before the lose sound plays.
            yield return null;

            SoundManager.PlaySFX("hud_lose");
        }

        /// <summary>
        /// Win animation. It releases the camera, shows the coin bar in scenario 5, raises the halo
        /// to Phase3 and flashes it three times outside scenario 5, then reveals the panel and
        /// plays the win sound.
        /// </summary>
        IEnumerator WinningSequence()
        {
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, false, false);

            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);

            var small = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }

            CameraControl.Instance.ReleaseCamera(true, true);

            var hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            hud.PlayFadeOut();

            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
            {
                hud.CoinWinBar.SetActive(true);
                var winlosMgr = WinLoseManager.Instance as WinLoseManager_Scenario5;
                // Both format slots use the same value, so a target of 50 reads "50/50".
                hud.CoinWinText.text = string.Format("{0}/{0}", winlosMgr.WinDarkForcePoints);
            }

            yield return new WaitForSeconds(0.5f);

            while (CameraControl.Instance.IsInCameraOperation)
            {
                yield return null;
            }

            // Outside scenario 5 the halo is pushed to Phase3 first, costing 1.5 s unless it is
            // already there.
            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5)
            {
                if (WorldManager.Instance.CurrentTemperaturePhase != TemperaturePhase.Phase3)
                {
                    WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase3);
                    yield return new WaitForSeconds(1.5f);
                }
            }

            // Three flashes spaced 1.2 s, 1.2 s and 2.0 s apart. Scenario 5 skips the flashes but
            // still waits the same 4.4 s before the reveal.
            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5)
            {
                WorldManager.Instance.AtmosphereHaloFlashing();
            }
            yield return new WaitForSeconds(1.2f);

            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5)
            {
                WorldManager.Instance.AtmosphereHaloFlashing();
            }
            yield return new WaitForSeconds(1.2f);

            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5)
            {
                WorldManager.Instance.AtmosphereHaloFlashing();
            }
            yield return new WaitForSeconds(2.0f);

            // Restores the saved background colour and shows the content. Here the tutorial panel
            // is shown before IsSequenceStart is cleared, the reverse of LosingSequence.
            BG.color = originalBgColor;
            panel.SetActive(true);

            if (WorldManager.Instance.maxTutorialLayout > 0)
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialObject, false, false);
            }

            WorldManager.Instance.IsSequenceStart = false;

            yield return null;

            SoundManager.PlaySFX("hud_win");

        }

        /// <summary>
        /// Only a StopGame panel resumes play on hide. This panel's EndGame type leaves the state
        /// at GAME_END.
        /// </summary>
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }

        }


        #region Title Button

        /// <summary>
        /// Achievement click
        /// </summary>
        public void OnClickAchievement()
        {
            // Does nothing when the achievement service is null.
            if (SocialManager.Instance.achievement != null)
            {
                SocialManager.Instance.achievement.ShowAchievementsUI();
            }
        }

        /// <summary>
        /// Leaderboard click
        /// </summary>
        public void OnClickLeaderboard()
        {
            // Does nothing when the leaderboard service is null.
            if (SocialManager.Instance.leaderboard != null)
            {
                SocialManager.Instance.leaderboard.ShowLeaderboardUI();
            }
        }

        /// <summary>
        /// Share click
        /// </summary>
        public void OnClickShare()
        {
            // Does nothing when the Facebook service is null.
            if (SocialManager.Instance.facebook != null)
            {
                SocialManager.Instance.facebook.Share();
            }
        }

        /// <summary>
        /// Okay button click.
        /// </summary>
        public void EndTutorial()
        {
            // Runs the hint-then-teardown coroutine, which ends and quits the game after the hint
            // closes.
            StartCoroutine(OnTutorialEnd());
        }

        public void OnClickClose()
        {
            // Set when a slot reward panel opens. In that case Close is not called from here.
            bool bIsAnyNewSlot = false;

            // Slot rewards are checked only on a win, or in the tutorial whatever the outcome.
            if (WinLoseManager.Instance.IsWin || ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL)
            {
                var slts = Singleton<EmpowerSlotConfig>.Instance.GetItemList();
                for (int i = 0; i < slts.Count; i++)
                {
                    var slot = slts[i];
                    // UnlockedSlots is checked by position i + 1, so the first config entry is
                    // slot 1. The entry must also match the current scenario and difficulty. Only
                    // the first matching locked entry is rewarded, because of the break below.
                    if (!SkillMapManager.Instance.UnlockedSlots.Contains(i + 1) &&
                        slot.UnlockScenario == (int)ScenarioManager.Instance.CurrentScenarioType &&
                        slot.UnlockDiffculty == (int)ScenarioManager.Instance.Difficulty)
                    {
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.SlotReward, true);
                        var panel = UIGeneralManager.Instance.GetPanel(UIPanelType.SlotReward) as Panel_SlotReward;
                        panel.UnLockSlot(slot.SlotId);
                        bIsAnyNewSlot = true;

                        //data track
                        SendUnlockSlotToDataTrack(slot.SlotId);
                        break;
                    }
                }

            }

            if (!bIsAnyNewSlot)
            {
                Close();
            }
        }

        /// <summary>
        /// Logs an EmpowerSystem event carrying the slot id, as a string, under
        /// Scenario_Unlock_Slot.
        /// </summary>
        private void SendUnlockSlotToDataTrack(int slotId)
        {
            var args = new Dictionary<EDataTrackType, object>();
            args.Add(EDataTrackType.Scenario_Unlock_Slot, slotId.ToString());
            DataTrackManager.Instance.SetEventLog(EDataTrackType.EmpowerSystem, args);
        }

        public void Close()
        {
            // The tutorial path applies when maxTutorialLayout is positive and the scenario is not
            // 6. Every other case ends the game directly in the else branch.
            if (WorldManager.Instance.maxTutorialLayout > 0 &&
                ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO6)
            {
                bool isShown = false;
                // The rating prompt needs the tutorial scenario, no earlier positive rating
                // result, and at least seven whole days since lastRatingTime. TimeSpan.Days
                // truncates, so 6 days and 23 hours counts as 6 and does not qualify.
                if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL
                    && ScenarioManager.Instance.lastRatingResult == false
                    && (DateTime.Now - ScenarioManager.Instance.lastRatingTime).Days >= 7)
                {
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_Rating, true, false);
                    isShown = true;
                }

                // If the rating panel was opened, EndTutorial is not started here, so the game is
                // not ended on this call.
                if (!isShown)
                {
                    EndTutorial();
                }
            }
            else
            {
                // The flag ends up true whichever way the check goes.
                if (!UIGeneralManager.Instance.needShowSenario)
                {
                    UIGeneralManager.Instance.needShowSenario = true;
                }

                SoundManager.PlaySFX("ui_general_click");

                UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD, false, false);
                UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard, false, false);
                UIManager.Instance.ShowPanel(UIPanelType.InGame_Overview, false, false);

                // EndGame runs before the rating check, so even when the rating panel appears the
                // game has ended; only the hiding of this panel and QuitGame are skipped.
                GameManager.instance.EndGame();

                bool isShown = false;
                if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL
                    && ScenarioManager.Instance.lastRatingResult == false
                    && (DateTime.Now - ScenarioManager.Instance.lastRatingTime).Days >= 7)
                {
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_Rating, true, false);
                    isShown = true;
                }

                if (!isShown)
                {
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    GameManager.instance.QuitGame();
                }
            }
        }

        /// <summary>
        /// Hides this popup's background and content, shows a win or lose hint, and waits each
        /// frame until the hint object is inactive. It then tears down the in-game panels, deletes
        /// the save again, and ends and quits the game.
        /// </summary>
        private IEnumerator OnTutorialEnd()
        {
            SoundManager.PlaySFX("hud_ingame_dialog");

            this.BG.gameObject.SetActive(false);

            this.panel.SetActive(false);
            string content = string.Empty;

            if (WinLoseManager.Instance.IsWin)
            {
                content = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_069");
            }
            else
            {
                content = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_070");
            }

            var hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, true, false) as Panel_NewsHint;

            // The final true argument and the empty title are passed straight to the hint panel's
            // layout call.
            hint.SetLayout(string.Empty, content, 0, 0, true);

            while (hint.gameObject.activeSelf)
            {
                yield return null;
            }

            if (!UIGeneralManager.Instance.needShowSenario)
            {
                UIGeneralManager.Instance.needShowSenario = true;
            }

            SoundManager.PlaySFX("ui_general_click");

            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD, false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard, false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Overview, false, false);

            Singleton<SaveLoadManager>.Instance.Delete();

            GameManager.instance.EndGame();
            GameManager.instance.QuitGame();
        }

        /// <summary>
        /// Sets the content of the tile at boxId.
        /// </summary>
        private List<string> _SetTileContentText(int boxId, bool isWin)
        {
            // Slot 0 holds the box title and slot 1 its value. Both start empty, so a scenario or
            // box id with no case writes empty texts.
            List<string> stringInBox = new List<string>();

            for (int i = 0; i < 2; ++i)
            {
                stringInBox.Add(string.Empty);
            }

            // Box 2 shows the elapsed game time in whole years and months, ignoring the day of the
            // month. For example, from month 3 of year Y to month 1 of year Y+3, the end month is
            // smaller, so month = 1 - 3 + 12 = 10 and year = 3 - 1 = 2.
            if (boxId == 2)
            {
                //Game begin time.
                float beginMonth = TimeManager.Instance.GameBeginTime.Month;
                float endMonth = TimeManager.Instance.GameTime.Month;
                float beginYear = TimeManager.Instance.GameBeginTime.Year;
                float endYear = TimeManager.Instance.GameTime.Year;
                int dayCount = (TimeManager.Instance.GameTime - TimeManager.Instance.GameBeginTime).Days;
                float year = 0;
                float month = 0;

                if (endMonth >= beginMonth)
                {
                    month = endMonth - beginMonth;
                    year = endYear - beginYear;
                }
                else
                {
                    month = endMonth - beginMonth + 12;
                    year = endYear - beginYear - 1;
                }

                string yearString;
                // Year counts above 999 are shown as "999+". The month line is added only when
                // month is above zero.
                if (year <= 999)
                {
                    yearString = ((int)year).ToString();
                }
                else
                {
                    yearString = "999+";
                }

                // Scenario 6 reports TravelManager's day count instead of years and months.
                if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO6)
                {
                    stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_DayCount");
                    stringInBox[1] = LocalizationManager.Instance.GetText("LOC_ResultPage_Year") + " "
                        + yearString;

                    if (month > 0)
                    {
                        stringInBox[1] = stringInBox[1] + "\n"
                            + LocalizationManager.Instance.GetText("LOC_ResultPage_Month") + " "
                            + month;
                    }
                }
                else
                {
                    stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_DayCount");
                    stringInBox[1] = LocalizationManager.Instance.GetText("LOC_ResultPage_Day") + " "
                        + TravelManager.Instance.DayCount.ToString();
                }
            }
            else
            {
                // Boxes 0 and 1 depend on the scenario. In most scenarios box 0 shows the BioCCS
                // research percentage on a win and the surviving city count on a loss.
                switch (ScenarioManager.Instance.CurrentScenarioType)
                {
                    case EScenarioType.TUTORIAL:
                        if (boxId == 0)   // Polluted destroyed city count.
                        {
                            if (isWin)
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                // The ratio is scaled to a percentage and floored, so a ratio of
                                // 0.756 gives FloorToInt(75.6) = 75 and shows "75%".
                                float percents = WorldManager.Instance.BioCCSResearchPoints /
                                    WorldManager.Instance.MaxBioCCSResearchPoints;

                                stringInBox[1] = (Mathf.FloorToInt(percents * 100)).ToString() + "%";
                            }
                            else
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                stringInBox[1] = WorldManager.Instance.GetAliveCityCount().ToString();

                            }
                        }
                        else if (boxId == 1)   // World temperature raise.
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_TemperatureRaise");
                            // The rise over the initial temperature is shown with two decimals, so
                            // 1.234 appears as "1.23°C".
                            float raise = WorldManager.Instance.WorldTemperature - WorldManager.Instance.GlobalTable.InitialTempature;
                            stringInBox[1] = raise.ToString("F2") + "°C";
                        }
                        break;

                    case EScenarioType.SCENARIO1:
                        if (boxId == 0)   // Polluted destroyed city count.
                        {
                            if (isWin)
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                float percents = WorldManager.Instance.BioCCSResearchPoints /
                                    WorldManager.Instance.MaxBioCCSResearchPoints;

                                stringInBox[1] = (Mathf.FloorToInt(percents * 100)).ToString() + "%";
                            }
                            else
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                stringInBox[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                            }
                        }
                        else if (boxId == 1)   // World temperature raise.
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_TemperatureRaise");
                            float raise = WorldManager.Instance.WorldTemperature - WorldManager.Instance.GlobalTable.InitialTempature;
                            stringInBox[1] = raise.ToString("F2") + "°C";
                        }

                        break;

                    case EScenarioType.SCENARIO2:
                        if (boxId == 0) // Polluted destroyed city count.
                        {
                            if (isWin)
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                float percents = WorldManager.Instance.BioCCSResearchPoints /
                                    WorldManager.Instance.MaxBioCCSResearchPoints;

                                stringInBox[1] = (Mathf.FloorToInt(percents * 100)).ToString() + "%";
                            }
                            else
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                stringInBox[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                            }
                        }
                        else if (boxId == 1)    // Disaster used count
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_DisasterCount");
                            // Shows the number of disasters the player created.
                            stringInBox[1] = DisasterManager.Instance.userCreatedDisaterCount.ToString();
                        }

                        break;

                    case EScenarioType.SCENARIO3:
                        if (boxId == 0)   // Polluted destroyed city count.
                        {
                            if (isWin)
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                float percents = WorldManager.Instance.BioCCSResearchPoints /
                                    WorldManager.Instance.MaxBioCCSResearchPoints;

                                stringInBox[1] = (Mathf.FloorToInt(percents * 100)).ToString() + "%";
                            }
                            else
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                stringInBox[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                            }
                        }
                        else if (boxId == 1)
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CounterGACount");
                            // Shown as failures over total attempts, for example "3/10".
                            stringInBox[1] = WorldManager.Instance.EarthActionFailTimes.ToString() + "/" +
                                WorldManager.Instance.EarthActionTotalTimes.ToString();
                        }

                        break;

                    case EScenarioType.SCENARIO4:
                        if (boxId == 0)   // Polluted destroyed city count.
                        {
                            if (isWin)
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                float percents = WorldManager.Instance.BioCCSResearchPoints /
                                    WorldManager.Instance.MaxBioCCSResearchPoints;

                                stringInBox[1] = (Mathf.FloorToInt(percents * 100)).ToString() + "%";
                            }
                            else
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                stringInBox[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                            }
                        }
                        else if (boxId == 1)
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_BribeCount");
                            // The cast assumes scenario 4 runs with WorldManager_Scenario4.
                            stringInBox[1] = (WorldManager.Instance as WorldManager_Scenario4).BribeTimes.ToString();
                        }

                        break;

                    case EScenarioType.SCENARIO5:
                        if (boxId == 0)
                        {
                            // Scenario 5 reverses the usual pattern: a win shows surviving cities
                            // and a loss shows the current coin points. Box 1 always shows the
                            // total collected.
                            if (isWin)
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                stringInBox[1] = WorldManager.Instance.GetAliveCityCount().ToString();

                            }
                            else
                            {
                                stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CoinCurrent");
                                stringInBox[1] = DarkForceManager.Instance.DarkForcePoints.ToString();
                            }
                        }
                        else if (boxId == 1)
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CoinCount");
                            stringInBox[1] = DarkForceManager.Instance.TotalDarkForcePoints.ToString();

                        }

                        break;

                    case EScenarioType.SCENARIO6:
                        if (boxId == 0)
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_Scenario6_Resultpage_ExploreRate");

                            // Explore rate is traveled blocks over all blocks, floored to a whole
                            // percent. Seven of 40 blocks gives 700 / 40 = 17.5, shown as "17%".
                            var blocks = WorldManager.Instance.GetBlockDictionary().Count;

                            stringInBox[1] = Mathf.FloorToInt(TravelManager.Instance.TraveledBlocksCount * 100f / blocks).ToString() + "%";
                        }
                        else if (boxId == 1)
                        {
                            stringInBox[0] = LocalizationManager.Instance.GetText("LOC_Scenario6_Resultpage_EventCount");

                            // Box 1 in scenario 6 shows ExploreManager's event count.
                            stringInBox[1] = Singleton<ExploreManager>.Instance.EventCount.ToString();
                        }

                        break;

                }
            }

            // Add to layout group.
            if (isWin)
            {
                // The texts go into the win or lose lists chosen by isWin. In scenario 6 these are
                // the swapped lists.
                win_title_box_list[boxId].text = stringInBox[0];
                win_content_box_list[boxId].text = stringInBox[1];
            }
            else
            {
                lose_title_box_list[boxId].text = stringInBox[0];
                lose_content_box_list[boxId].text = stringInBox[1];
            }

            return stringInBox;
        }
        #endregion

        public void OnClickStatistics()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Opens the in-game info panel over the result after a click sound.
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Info);
        }

        public void OnClickGameCenter()
        {
            // Same behaviour as OnClickLeaderboard: does nothing when the leaderboard service is
            // null.
            if (SocialManager.Instance.leaderboard != null)
            {
                SocialManager.Instance.leaderboard.ShowLeaderboardUI();
            }
        }


    }

}

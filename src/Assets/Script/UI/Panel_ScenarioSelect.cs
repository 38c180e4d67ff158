/*
 * Runs the scenario-selection popup: it shows the red-planet balance, marks each scenario button
 * as playable, locked, complete or coming soon, and runs the unlock flow. Button i, config item i
 * and (EScenarioType)i are treated as the same scenario throughout. OnClickUnLockBtn records the
 * target in m_eScenarioToBeUnLocked, and DoUnLock and PlayUnLockEffect read it later. ClickAvoid
 * is the shared input blocker: popups and both coroutines switch it on, and cancel or the end of
 * an effect switches it off. When showing the panel raises the balance, a coroutine flies a marker
 * from a scenario button to the counter before the new number appears.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.Manager.General;
using System;
using Assets.Script.Plugin;
using Assets.Script.Localization;
using Assets.Script.Manager;
using System.Collections.Generic;
using UnityEngine.UI;
using DataTrack;
using System.Linq;

namespace Assets.Script.UI
{
    public class Panel_ScenarioSelect : UIPanelBase
    {

        #region member variable

        /// <summary>
        /// Indexed by scenario number. Each button needs children named scenario_image, Image_bg,
        /// Text_Description, Text_title, img_complete and ComeSoon, and receives a cloned
        /// LockSample child on first show.
        /// </summary>
        public List<Button>                         scenarioButtonList = null;
        /// <summary>
        /// Input blocker toggled around popups and coroutine effects; it stays on until cancel,
        /// effect completion or panel destruction clears it.
        /// </summary>
        public GameObject                           ClickAvoid         = null;
        /// <summary>
        /// Hidden on every OnShowPanel; its handler is OnClickAddRP.
        /// </summary>
        public GameObject                           BtnDebugAddRP      = null;

        /// <summary>
        /// Template for the per-button lock overlay; it must contain ico_star/need_count,
        /// Btn_UnlockNow and an Animator.
        /// </summary>
        public GameObject						    LockSample         = null;
        public Text							        RPNumber           = null;
        public Button							    BtnRPShop          = null;
        /// <summary>
        /// Marker moved from a scenario button toward RPGetEffectTarget at RPGetEffectSpeed units
        /// per second in PlayGetRPEffect.
        /// </summary>
        public RectTransform						RPGetEffect        = null;
        public RectTransform						RPGetEffectTarget  = null;
        public float							    RPGetEffectSpeed;

        public GameObject                           UnLockPopup        = null;
        public Button                               UnLockPopupCancelBtn = null;
        public Button                               UnLockPopupShopBtn = null;
        public Button                               UnLockPopupConsumeBtn = null;
        public Text                                 UnLockPopupDesc = null;

        #endregion

        #region private member variable

        /// <summary>
        /// Written only by OnClickUnLockBtn; DoUnLock and PlayUnLockEffect act on whatever scenario
        /// it last held.
        /// </summary>
        private EScenarioType                       m_eScenarioToBeUnLocked;

        #endregion

        #region Init Panel

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_Scenario_Select;
        }

        public override UITimeType GetTimeType()
        {
            // With Keep, neither the time switch in OnShowPanel nor the StopGame check in
            // OnHidePanel changes the game state.
            return UITimeType.Keep;
        }

        #endregion

        #region Func
        private void Update()
        {
            
        }

        public override void OnShowPanel()
        {
            // Reset leftover effect and blocker state before the buttons are rebuilt.
            RPGetEffect.gameObject.SetActive(false);
            ClickAvoid.SetActive(false);

            // The balance is captured before TranslatePrevStar runs so that any increase it causes
            // can be detected below.
            int nOriginalRPNumber = ScenarioManager.Instance.CurrentRedPlanetsNum;

            // The label shows the old balance; PlayGetRPEffect writes the new one only when the
            // marker arrives.
            RPNumber.text = nOriginalRPNumber.ToString();
            int nIndex      = 0;
            if (ScenarioManager.Instance.PrevPassedScenario.Count > 0)
            {
                // The first key of PrevPassedScenario picks the button the marker starts from;
                // with no entries it starts from button 0.
                nIndex = (int)ScenarioManager.Instance.PrevPassedScenario.Keys.ToList()[0];
                ScenarioManager.Instance.TranslatePrevStar();
            }



            // Example: balance 10 before, 13 after TranslatePrevStar, so the effect starts. The
            // coroutine runs on ApplicationMgr, so its lifetime is tied to that object rather than
            // this panel.
            if (ScenarioManager.Instance.CurrentRedPlanetsNum > nOriginalRPNumber)
                ApplicationMgr.Instance.StartCoroutine(PlayGetRPEffect(nIndex));

            for (int nScenarioIndex = 0; nScenarioIndex < scenarioButtonList.Count; nScenarioIndex++)
            {
                // A scenario is selectable if it is the tutorial, has a pass record, or needs zero
                // red planets.
                bool bCanBeSelected = false;
                EScenarioType eScenarioType = (EScenarioType)nScenarioIndex;
                ScenarioRedPlanetItem item = ScenarioRedPlanetConfig.Instance.GetItem(nScenarioIndex);
                // A missing config item counts as a requirement of 0, which makes the scenario
                // selectable.
                int nCategoryStarCount = item == null ? 0 : item.Require_Red_Planet_Number;
                if (eScenarioType == EScenarioType.TUTORIAL
                    || ScenarioManager.Instance.ScenarioPassRecord.ContainsKey(eScenarioType) == true
                    || nCategoryStarCount == 0)
                {
                    bCanBeSelected = true;
                }

                                

                Button scenarioBtn  = scenarioButtonList[nScenarioIndex];
                Image scenarioImg   = scenarioBtn.transform.FindChild("scenario_image").GetComponent<Image>();

                scenarioBtn.interactable = bCanBeSelected;
                scenarioImg.color        = bCanBeSelected == true ? Color.white : Color.grey;

                // The clone is named LockSample, and that name marks it as created, so later shows
                // reuse it and its need_count text is written only once.
                if (null == scenarioBtn.transform.FindChild("LockSample"))
                {
                    GameObject newPanelObj = Instantiate<GameObject>(LockSample);
                    // Parenting first under the template's parent and copying its scale, then
                    // moving under the button and forcing scale 1, places the overlay 40 units
                    // below the button centre.
                    newPanelObj.transform.SetParent(LockSample.transform.parent);
                    newPanelObj.transform.localScale = LockSample.transform.localScale;
                    newPanelObj.transform.SetParent(scenarioBtn.transform);
                    newPanelObj.transform.localPosition = new Vector3(0, -40, 0);
                    newPanelObj.transform.localScale = Vector3.one;
                    // The Animator starts off so the unlock animation plays only when
                    // PlayUnLockEffect enables it.
                    newPanelObj.GetComponent<Animator>().enabled = false;
                    newPanelObj.name = "LockSample";
                    // The localized format receives the required red-planet count as argument 0.
                    string szText = string.Format(LocalizationManager.Instance.GetText("LOC_UI_Scenario_Unlock_Amount"), nCategoryStarCount);
                    newPanelObj.transform.FindChild("ico_star/need_count").GetComponent<Text>().text = szText;
                }
               
                List<GameDifficulty> passedDifficulty = ScenarioManager.Instance.GetPassDifficulty(eScenarioType);
                // The complete badge shows for the tutorial, or once three or more difficulties
                // are recorded as passed.
                if (eScenarioType == EScenarioType.TUTORIAL
                    || (passedDifficulty != null && passedDifficulty.Count >= 3))
                {
                    scenarioBtn.transform.FindChild("img_complete").gameObject.SetActive(true);
                }
                else
                {
                    scenarioBtn.transform.FindChild("img_complete").gameObject.SetActive(false);
                }


                // if it can be selected, it won't show the lock icon
                scenarioBtn.transform.FindChild("LockSample").gameObject.SetActive(!bCanBeSelected);
                scenarioBtn.transform.FindChild("Image_bg").gameObject.SetActive(bCanBeSelected);
                scenarioBtn.transform.FindChild("Text_Description").gameObject.SetActive(bCanBeSelected);
                // The lambda captures the loop-local eScenarioType, so each button's unlock
                // handler receives its own scenario.
                scenarioBtn.transform.FindChild("LockSample/Btn_UnlockNow").GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickUnLockBtn(eScenarioType);
                });
                

                ScenarioOpenItem scenarioOpenItem = ScenarioOpenConfig.Instance.GetItem(nScenarioIndex);
                // Is_Open == 0 overrides every earlier state: the button is disabled and shows
                // only the ComeSoon marker, even if it had been unlocked.
                if (scenarioOpenItem != null && scenarioOpenItem.Is_Open == 0)
                    {
                        scenarioBtn.interactable = false;
                        scenarioImg.color        = Color.grey;

                        scenarioBtn.transform.FindChild("LockSample").gameObject.SetActive(false);
                        scenarioBtn.transform.FindChild("Image_bg").gameObject.SetActive(false);
                        scenarioBtn.transform.FindChild("Text_Description").gameObject.SetActive(false);
                        scenarioBtn.transform.FindChild("Text_title").gameObject.SetActive(false);
                        scenarioBtn.transform.FindChild("ComeSoon").gameObject.SetActive(true);
                    }
                else
                {
                    scenarioBtn.transform.FindChild("ComeSoon").gameObject.SetActive(false);
                }
            }

            // Colours use the pre-translation balance; PlayGetRPEffect refreshes them with the new
            // balance once it finishes.
            RefreshRPNumberColor(nOriginalRPNumber);

            #region show debug item or not
            BtnDebugAddRP.gameObject.SetActive(false);
            #endregion
            
            #region Time 
            // Only StopGame, StartGame and EndGame change the game state; Keep matches no case.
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
            #endregion
        }

        public override void OnHidePanel()
        {
            #region Time
            // Resumes the game only when showing the panel had paused it.
            if (GetTimeType() == UITimeType.StopGame)
            { 
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
            #endregion   
        }

        /// <summary>
        /// Colours each locked scenario's need_count text: white when the balance covers the
        /// requirement, red (1, 49/255, 49/255) otherwise. Example: need 15 with 10 held gives red;
        /// need 10 gives white.
        /// </summary>
        private void RefreshRPNumberColor(int nRPNumber)
        {
            for (int nScenarioIndex = 0; nScenarioIndex < scenarioButtonList.Count; nScenarioIndex++)
            {
                EScenarioType eScenarioType = (EScenarioType)nScenarioIndex;
                ScenarioRedPlanetItem item = ScenarioRedPlanetConfig.Instance.GetItem(nScenarioIndex);
                int nCategoryStarCount = item == null ? 0 : item.Require_Red_Planet_Number;
                Button scenarioBtn      = scenarioButtonList[nScenarioIndex];

                Text lockStarNumber     = scenarioBtn.transform.FindChild("LockSample/ico_star/need_count").GetComponent<Text>();
                lockStarNumber.color    = nCategoryStarCount <= nRPNumber ? Color.white : new Color(1, 49 / 255.0f, 49 / 255.0f);
            }
        }

        /// <summary>
        /// The index is cast straight to EScenarioType, and any value not listed falls back to
        /// SCENARIO1. The blocker is switched on at once; scenario cases destroy the panel, while
        /// the tutorial case relies on the message box result.
        /// </summary>
        public void OnClickScenario(int index)
        {
            ClickAvoid.SetActive(true);
            SoundManager.PlaySFX("ui_general_click");
            switch ((EScenarioType)index)
            {
                case EScenarioType.TUTORIAL:
                    {
                        // The tutorial asks for confirmation first; OK starts it at EASY
                        // difficulty, and CANCEL only releases the blocker.
                        UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_Message_Box_Tutorial"), EMBButton.DEFAULT).onButtonClick =
                        (Panel_PopUpMessageBox mb, EMBButton btn) =>
                        {
                            #region OK Button
                            if (btn == EMBButton.OK)
                            {
                                ScenarioManager.Instance.CurrentScenarioType = EScenarioType.TUTORIAL;
                                ScenarioManager.Instance.Difficulty = GameDifficulty.EASY;

                                // The start-menu fade is started here; _OnEndFadeOut destroys this
                                // panel once SceneManager reports the fade has ended.
                                Panel_StartMenu parent = UIGeneralManager.Instance.GetPanel(UIPanelType.Start_Menu) as Panel_StartMenu;
                                parent.StartGameFadeOut();
                                SceneManager.Instance.OnEndFadeOut += _OnEndFadeOut;


                                // Logs a NewGame event carrying the scenario id and a fixed
                                // TUTORIAL difficulty label.
                                Dictionary<EDataTrackType, object> args = new Dictionary<EDataTrackType, object>();
                                args.Add(EDataTrackType.scenarioId, ScenarioManager.Instance.CurrentScenarioType.ToString());
                                args.Add(EDataTrackType.difficulty, "TUTORIAL");
                                DataTrackManager.Instance.SetEventLog(EDataTrackType.NewGame, args);
                            }
                            #endregion
                            #region Cancel Button
                            else if (btn == EMBButton.CANCEL)
                            {
                                ClickAvoid.SetActive(false);
                            }
                            #endregion
                        };
                    }
                    break;
                case EScenarioType.SCENARIO1:
                    {
                        // The chosen scenario is stored before the difficulty popup is shown and
                        // this panel destroyed.
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO1;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty,true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
                case EScenarioType.SCENARIO2:
                    {
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO2;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty,true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
                case EScenarioType.SCENARIO3:
                    {
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO3;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty,true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
                case EScenarioType.SCENARIO4:
                    {
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO4;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty,true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
                case EScenarioType.SCENARIO5:
                    {
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO5;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty,true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
                case EScenarioType.SCENARIO6:
                    {
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO6;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
                case EScenarioType.SCENARIO7:
                    {
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO7;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
                default:
                    {
                        ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO1;
                        UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                        UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    }
                    break;
            }

        }

        /// <summary>
        /// The start menu may not exist, so isForbitClick is cleared only when it is found; the
        /// panel then passes its own type to ShowPanel.
        /// </summary>
        public void OnClickBack()
        {
            SoundManager.PlaySFX("ui_click_cancel");
            Panel_StartMenu menuPanel = UIGeneralManager.Instance.GetPanel(UIPanelType.Start_Menu) as Panel_StartMenu;
            if (menuPanel != null)
                menuPanel.isForbitClick = false;
            UIGeneralManager.Instance.ShowPanel(GetPanelType());
        }

        public void OnClickAddRP()
        {
            // Adds 5 red planets, then refreshes the label and colours so the lock texts match the
            // new balance.
            ScenarioManager.Instance.CurrentRedPlanetsNum += 5;
            RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            RefreshRPNumberColor(ScenarioManager.Instance.CurrentRedPlanetsNum);
        }

        /// <summary>
        /// Picks one of three paths from the requirement. 0 unlocks at once; a requirement within
        /// the balance shows the consume button with the cost; anything higher shows the shop
        /// button. Example: need 20 with 25 held shows consume "20"; with 12 held it shows the
        /// shop.
        /// </summary>
        public void OnClickUnLockBtn(EScenarioType eScenarioType)
        {
            SoundManager.PlaySFX("ui_general_click");
            ClickAvoid.SetActive(true);
            UnLockPopup.SetActive(true);
            m_eScenarioToBeUnLocked = eScenarioType;

            // get the number of require red planet of the scenario to be unLocked
            ScenarioRedPlanetItem item = ScenarioRedPlanetConfig.Instance.GetItem((int)eScenarioType);
            int nCategoryStarCount = item == null ? 0 : item.Require_Red_Planet_Number;

            if (nCategoryStarCount == 0)
            {
                DoUnLock();
            }
            else if (nCategoryStarCount <= ScenarioManager.Instance.CurrentRedPlanetsNum)
            {
                // The popup copies its description, picture and title from the chosen scenario
                // button.
                Button btn = scenarioButtonList[(int)m_eScenarioToBeUnLocked];

                Text desc  = UnLockPopup.transform.FindChild("Description").GetComponent<Text>();
                desc.text  = btn.transform.FindChild("Text_Description").GetComponent<Text>().text;
                Image img  = UnLockPopup.transform.FindChild("Image").GetComponent<Image>();
                img.sprite = btn.transform.FindChild("scenario_image").GetComponent<Image>().sprite;
                Text title = UnLockPopup.transform.FindChild("Text_title").GetComponent<Text>();
                title.text = btn.transform.FindChild("Text_title").GetComponent<Text>().text;


                // The title variable is reused for the consume button's label; includeInactive
                // lets it be found while that button is hidden.
                title      = UnLockPopupConsumeBtn.transform.GetComponentInChildren<Text>(true);
                title.text = nCategoryStarCount.ToString();

                UnLockPopupConsumeBtn.gameObject.SetActive(true);
                UnLockPopupShopBtn.gameObject.SetActive(false);
            }
            else
            {
                Button btn = scenarioButtonList[(int)m_eScenarioToBeUnLocked];

                Text desc  = UnLockPopup.transform.FindChild("Description").GetComponent<Text>();
                desc.text  = btn.transform.FindChild("Text_Description").GetComponent<Text>().text;
                Image img  = UnLockPopup.transform.FindChild("Image").GetComponent<Image>();
                img.sprite = btn.transform.FindChild("scenario_image").GetComponent<Image>().sprite;
                Text title = UnLockPopup.transform.FindChild("Text_title").GetComponent<Text>();
                title.text = btn.transform.FindChild("Text_title").GetComponent<Text>().text;

                title      = UnLockPopupConsumeBtn.transform.GetComponentInChildren<Text>(true);
                string strText = LocalizationManager.Instance.GetText("LOC_IAP_Purchase_Page_Btn_Goto");
                title.text = strText;

                UnLockPopupConsumeBtn.gameObject.SetActive(false);
                UnLockPopupShopBtn.gameObject.SetActive(true);
                // The scenario enum is cast by numeric value to Entrance, which is passed to the
                // red-planet shop.
                Panel_RedPlanet_Shop.entrance  = (Entrance)m_eScenarioToBeUnLocked;
            }
        }

        /// <summary>
        /// Closes the unlock popup and releases the blocker without changing any state.
        /// </summary>
        public void OnClickPopupCancelBtn()
        {
            SoundManager.PlaySFX("ui_click_cancel");
            UnLockPopup.SetActive(false);
            ClickAvoid.SetActive(false);
        }

        public void OnClickPopupUnLockBtn()
        {
            SoundManager.PlaySFX("ui_general_click");
            DoUnLock();
        }

        /// <summary>
        /// Opens the shop with SHOP_BUTTON as the entrance, unlike OnClickPopupShopBtn, which keeps
        /// the scenario entrance set in OnClickUnLockBtn.
        /// </summary>
        public void OnClickPlusBtn()
        {
            Panel_RedPlanet_Shop.entrance = Entrance.SHOP_BUTTON;

            SoundManager.PlaySFX("ui_general_click");
            // PreviousPanelType records this panel before the shop opens.
            Panel_RedPlanet_Shop.PreviousPanelType = GetPanelType();

            UIGeneralManager.Instance.ShowPanel(UIPanelType.RedPlanetShop, true);
            UIGeneralManager.Instance.ShowPanel(GetPanelType());

            UnLockPopup.SetActive(false);
        }

        public void OnClickPopupShopBtn()
        {
            SoundManager.PlaySFX("ui_general_click");
            Panel_RedPlanet_Shop.PreviousPanelType = GetPanelType();

            UIGeneralManager.Instance.ShowPanel(UIPanelType.RedPlanetShop, true);
            UIGeneralManager.Instance.ShowPanel(GetPanelType());

            UnLockPopup.SetActive(false);
        }

        /// <summary>
        /// Deducts the requirement from the balance without checking it first. Callers must ensure
        /// the balance is enough; OnClickUnLockBtn offers this path only when the cost is 0 or
        /// affordable. Example: 25 held, 20 needed, 5 left.
        /// </summary>
        public void DoUnLock()
        {
            UnLockPopup.SetActive(false);
            // get the number of require red planet of the scenario to be unLocked
            ScenarioRedPlanetItem item = ScenarioRedPlanetConfig.Instance.GetItem((int)m_eScenarioToBeUnLocked);
            int nCategoryStarCount = item == null ? 0 : item.Require_Red_Planet_Number;
            ScenarioManager.Instance.CurrentRedPlanetsNum -= nCategoryStarCount;

            ScenarioManager.Instance.UnLockScenario(m_eScenarioToBeUnLocked);
            RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            // The blocker set earlier stays on until PlayUnLockEffect finishes its 3.5-second
            // animation.
            ApplicationMgr.Instance.StartCoroutine(PlayUnLockEffect());


            // Logs the unlocked scenario and the amount spent, which is 0 for free unlocks.
            Dictionary<EDataTrackType, object> args = new Dictionary<EDataTrackType, object>();
            args.Add(EDataTrackType.scenarioId, m_eScenarioToBeUnLocked.ToString());
            args.Add(EDataTrackType.scenarioCurrencySpent, nCategoryStarCount);
            DataTrackManager.Instance.SetEventLog(EDataTrackType.ScenarioCurrency, args);
        }

        /// <summary>
        /// Waits 1.5 s, places the marker on the source button, then moves it each frame by
        /// RPGetEffectSpeed times deltaTime toward the target. It stops when one step would reach
        /// or pass the target. Example: 300 units at speed 600 and 0.02 s frames is 12 units per
        /// step, about 25 frames. The speed must be positive for the marker to arrive.
        /// </summary>
        private IEnumerator PlayGetRPEffect(int nIndex)
        {
            RPGetEffect.gameObject.SetActive(false);
            ClickAvoid.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            RPGetEffect.gameObject.SetActive(true);
            RectTransform btnRect = scenarioButtonList[nIndex].GetComponent<RectTransform>();
            RPGetEffect.position = btnRect.position;
            while (true)
            {
                float disantce          = Vector3.Distance(RPGetEffectTarget.position, RPGetEffect.position);
                Vector3 direction       = (RPGetEffectTarget.position - RPGetEffect.position).normalized;
                Vector3 delta           = direction * Time.deltaTime * RPGetEffectSpeed;
                float deltaDistance     = delta.magnitude;
                // Snapping on overshoot keeps the marker from oscillating past the target; the
                // real balance is shown only at this point.
                if (deltaDistance >= disantce)
                {
                    RPGetEffect.gameObject.SetActive(false);
                    ClickAvoid.SetActive(false);
                    RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
                    break;
                }
                RPGetEffect.position += delta;
                yield return null;
            }
            RefreshRPNumberColor(ScenarioManager.Instance.CurrentRedPlanetsNum);
        }

        /// <summary>
        /// Hides the unlock-now button and starts the lock animation, then after 3.5 s removes the
        /// lock and restores the button's selectable look, matching the selectable branch of
        /// OnShowPanel.
        /// </summary>
        private IEnumerator PlayUnLockEffect()
        {
            int nIndex                      = (int)m_eScenarioToBeUnLocked;
            Button         button           = scenarioButtonList[nIndex];
            Transform      tran             = button.transform.FindChild("LockSample");
            tran.FindChild("Btn_UnlockNow").gameObject.SetActive(false);
            tran.GetComponent<Animator>().enabled = true;

            yield return new WaitForSeconds(3.5f);

            tran.gameObject.SetActive(false);
            button.interactable = true;
            button.transform.FindChild("scenario_image").GetComponent<Image>().color = Color.white;
            ClickAvoid.SetActive(false);
            RefreshRPNumberColor(ScenarioManager.Instance.CurrentRedPlanetsNum);
            button.transform.FindChild("Image_bg").gameObject.SetActive(true);
            button.transform.FindChild("Text_Description").gameObject.SetActive(true);
        }

        /// <summary>
        /// Unsubscribes first, so a later fade-out does not call this method again, then destroys
        /// the panel.
        /// </summary>
        private void _OnEndFadeOut()
        {
            SceneManager.Instance.OnEndFadeOut -= _OnEndFadeOut;
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }

        #endregion
    }
}

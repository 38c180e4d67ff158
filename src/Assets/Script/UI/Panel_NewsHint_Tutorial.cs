/*
 * Runs the scripted tutorial steps for the in-game news/hint panel. RealizeTutorialType switches
 * on tutorialType. Some types only add a layout number to WorldManager.tutorialLayoutOrder, raise
 * maxTutorialLayout and open the TutorialHint panel. Other types start a coroutine that stages
 * several steps across the HUD, the camera and game time. The coroutines share tutorialFlowStep: a
 * step sets it to 0 and polls each frame until OnClickOk increments it, so each Ok click moves the
 * active flow forward by one step. Many flows save a HUD canvas sortingOrder, raise it to
 * highestOrderIndex to lift that element above the overlay, and put the saved value back
 * afterwards, and most end by calling UIManager.ShowPanel for this panel's own type with false.
 */
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Skill;
using DataTrack;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// Tutorial variant of Panel_NewsHint. It overrides RealizeTutorialType, OnClickOk and several
    /// flow coroutines, and reads overlay objects and anchor transforms from the public fields
    /// below.
    /// </summary>
    public class Panel_NewsHint_Tutorial : Panel_NewsHint
    {
        int _sequenceIndex = 0;

        #region 在Scene里面拖拽Public成员
        public GameObject Phase2Panel;
        public GameObject Phase3Panel;
        /// <summary>
        /// Overlay shown in LearnAbilityTutorial after the ability is learned, while the ability
        /// map's highlightQuit is on and the flow waits for the last click.
        /// </summary>
        public GameObject QuitAbilitPanel;
        /// <summary>
        /// Overlay shown in LearnAbilityTutorial together with the ability map's highlightBuy,
        /// while the flow waits for the click that triggers OnClickActiveButton.
        /// </summary>
        public GameObject ClickLearnPanel;

        /// <summary>
        /// Ability ID whose icon LearnAbilityTutorial fetches with OnGetAbilityIcon. The tutorial
        /// panel is placed next to that icon, and the icon is selected in code after the first Ok
        /// click.
        /// </summary>
        private int TutorialChoosedAbilityId_1 = 1101;
        private int TutorialChoosedAbilityId_2 = 1102;

        /// <summary>
        /// Anchor for the tutorial panel in the second step of FogTutorialFlow, where the panel
        /// explains the thermometer.
        /// </summary>
        public Transform temperatureTrans;
        /// <summary>
        /// Anchor used to centre the tutorial panel in the coin, bubble and fog flows, whenever
        /// centerMask is shown.
        /// </summary>
        public Transform centerTrans;
        /// <summary>
        /// Shown only during steps that wait for an explicit continue click. Every flow that shows
        /// it hides it again before finishing.
        /// </summary>
        public Button continueButton;
        public GameObject abilityArrow;
        public Button closeButton;
        /// <summary>
        /// Full-screen mask shared by the coin, bubble and fog flows. Setting raycastTarget to
        /// false lets clicks pass through the mask image to the world behind it. The flows set it
        /// back to true before returning, so a later use of the mask blocks input again.
        /// </summary>
        public Image centerMask;

        /// <summary>
        /// Indexed by region ID, and each value is a key into that region's sourceNodeDictionary.
        /// FOG_FIRST_APPEAR reads index 1 for region 1, and FogTutorialFlow reads index
        /// belongRegionId. The list therefore needs an entry at every region ID used.
        /// </summary>
        public List<int> FocusFogCity;
        /// <summary>
        /// Target scale of DisasterPanel's CenterMask. The mask is lerped from Vector3.one to this
        /// scale and back again. Halfway through the scale time the mask is at (2, 1.75, 1).
        /// </summary>
        public Vector3 DisasterCenterMaskMaxScale = new Vector3(3, 2.5f, 1f);
        /// <summary>
        /// Seconds each CenterMask scale animation lasts. It must be positive, because it divides
        /// the elapsed time to give the lerp factor.
        /// </summary>
        public float DisasterCenterMaskScaleTime = 0.5f;
        /// <summary>
        /// Number of gameTime units that DisasterOperationFlow lets pass after the disaster is
        /// released before it closes the flow. It is compared against an int difference of gameTime
        /// values.
        /// </summary>
        public float DisasterReleaseWaitTime = 8.0f;
        /// <summary>
        /// Delay, measured with WaitForSeconds, before ShowDisasterHint queues tutorial layout 4.
        /// The delay runs alongside the rest of DisasterOperationFlow.
        /// </summary>
        public float DisasterHintWaitTime = 3.0f;
        #endregion


        /// <summary>
        /// Called to start the behaviour for the current tutorialType. Types that need several
        /// steps set IsSequenceStart first and hide HintPanel and NewsPanel, then hand control to a
        /// coroutine that does its own showing and closing.
        /// </summary>
        protected override void RealizeTutorialType()
        {
            // 当此类型教学不是第一次出现时，察看是否有尚未关闭的Tutorial Panel，顺便解锁下一步教学(如果有的话)
            if (tutorialType != TutorialType.LEARN_ABILITY)
            {
                // Only a small-news panel that is visible has its maxLastTime set to 0. The same
                // check appears again in the sea-level flows.
                Panel_NewsSmall _smallNews = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
                if (_smallNews != null && _smallNews.gameObject.activeSelf)
                {
                    _smallNews.maxLastTime = 0;
                }

                // The open tutorial hint uses up its pending UnlockNext here: maxTutorialLayout
                // goes up once and the flag is cleared, so a later call cannot count the same
                // unlock twice. OnClick is then invoked on that panel.
                Panel_TutorialHint _tutorialPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_TutorialHint) as Panel_TutorialHint;
                if (_tutorialPanel != null && !_tutorialPanel.isHideAnimPlayed)
                {
                    if (_tutorialPanel.UnlockNext)
                    {
                        WorldManager.Instance.maxTutorialLayout++;
                        _tutorialPanel.UnlockNext = false;
                    }
                        
                    _tutorialPanel.OnClick();
                }
            }


            switch (tutorialType)
            {
                // IsSequenceStart is set before the coroutine starts. LearnAbilityTutorial sets it
                // back to false once the HUD fade has finished.
                case TutorialType.LEARN_ABILITY:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(LearnAbilityTutorial());
                    break;
                case TutorialType.CCS_FIRST_APPEAR:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(CCSTutorialFlow());
                    break;
                // Two layouts, 5 and 6, are queued but maxTutorialLayout is raised only once here.
                // The second raise comes from the UnlockNext flag set on the new panel, for
                // example when the check at the top of this method uses it up.
                case TutorialType.REDUCE_CCS:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Add(5);
                    WorldManager.Instance.tutorialLayoutOrder.Add(6);
                    Panel_TutorialHint newPanel = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    // If ShowPanel returns no Panel_TutorialHint, ReduceCCSTutorial tries again
                    // one frame later and sets UnlockNext at that point.
                    if (newPanel == null)
                        StartCoroutine(ReduceCCSTutorial());
                    else
                    {
                        newPanel.UnlockNext = true;

                        UIManager.Instance.ShowPanel(GetPanelType(),false);
                    }
                    break;
                // This type only calls ShowPanel for this panel's own type. CoinTutorialFlow is
                // not started from this switch.
                case TutorialType.COIN_FIRST_APPEAR:
                    UIManager.Instance.ShowPanel(GetPanelType(), false);
                    break;
                // The three types that queue a single layout (2 here, 7 for MONEY_RETURN and 1 for
                // FOG_FIRST_APPEAR) each pair one layout entry with exactly one maxTutorialLayout
                // increment.
                case TutorialType.BUBBLE_FIRST_APPEAR:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Add(2);
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
                    UIManager.Instance.ShowPanel(GetPanelType(),false);
                    break;
                case TutorialType.MONEY_RETURN:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false); 
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Add(7);
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
                    UIManager.Instance.ShowPanel(GetPanelType(),false);
                    break;
                // WorldManager.Instance is cast directly to WorldManager_Tutorial. This branch
                // therefore needs the tutorial world manager, because the cast throws
                // InvalidCastException for any other type.
                case TutorialType.BUBBLE_PHASE_CHANGE:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    ((WorldManager_Tutorial)WorldManager.Instance).PopupBubbleOnPhaseChange(GamePhase.Phase2);
                    UIManager.Instance.ShowPanel(GetPanelType(), false);
                    break;
                case TutorialType.DISASTER_OPERATION_TUTORIAL:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(DisasterOperationFlow());
                    break;
                // BG is made fully transparent before the flow starts. DisasterTutorialFlow puts
                // originalBgColor back after its opening one-tick run and its HUD fade wait.
                case TutorialType.SHOW_DISASTER_BUTTON:
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0, 0, 0, 0);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(DisasterTutorialFlow());
                    break;
                case TutorialType.FOG_FIRST_APPEAR:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Add(1);
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
                    UIManager.Instance.ShowPanel(GetPanelType(),false);
                    // Looks up region 1's node under key FocusFogCity[1] and moves the camera to
                    // it at MinSize. A dictionary key that does not exist throws
                    // KeyNotFoundException.
                    SourceNode city = WorldManager.Instance.GetRegionDictionary()[1].sourceNodeDictionary[FocusFogCity[1]];
                    CameraControl.Instance.SetCameraLookAt(city.transform.position, CameraControl.Instance.MinSize);
                    break;
                case TutorialType.ICEMELT_GREENLAND:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(SeaLevelRising1());
                    break;
                case TutorialType.ICELMELT_SOUTHPOLE:
                    WorldManager.Instance.IsSequenceStart = true;
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(SeaLevelRising2());
                    break;
                // Tutorial types not listed above play the big-news popup sound, but only when
                // this panel is not a hint news.
                default:
                    if (!isHintNews)
                    {
                        SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
                    }
                    break;
            }
        }
        /// <summary>
        /// Fallback for REDUCE_CCS. It waits one frame, opens the tutorial hint again and marks it
        /// with UnlockNext, then calls ShowPanel for this panel with false.
        /// </summary>
        protected IEnumerator ReduceCCSTutorial()
        {
            yield return null;

            Panel_TutorialHint newPanel = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            newPanel.UnlockNext = true;

            UIManager.Instance.ShowPanel(GetPanelType(), false);
        }
        /// <summary>
        /// Teaches the ability flow. The ability button is lifted above the overlay until the
        /// player opens the ability map. The flow then points at ability 1101, selects it after an
        /// Ok click, highlights the learn button, learns the ability after a click, highlights
        /// quit, and finally closes the map and puts back the saved sorting order.
        /// </summary>
        protected IEnumerator LearnAbilityTutorial()
        {
            // 获取HUD Panel
            Panel_InGameHUD _panelHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            // 等待HUD退场动画结束
            yield return new WaitForSeconds(0.2f);
            while (_panelHUD.IsFadeInOutAnimPlaying())
                yield return null;

            // 前置资讯
            WorldManager.Instance.IsSequenceStart = false;

            // Saved here so it can be put back after the raise to highestOrderIndex below. Without
            // this the panel would stay on top after the flow ends.
            int _originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;

            // 播放Tutorial Panel出现音效
            SoundManager.PlaySFX("hud_ingame_hint");

            BG.color = originalBgColor;
            TutorialPanel.transform.position = abilityTrans.position;
            TutorialPanel.SetActive(true);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_050");

            // 获取Ability Button，因为要讲解Ability功能，在这边把Button挪到显示最上层
            _abilityButton = _panelHUD.transform.Find("RightContainer/AbilityButton").gameObject;
            // The original parent and local positions are saved before reparenting. The
            // one-argument SetParent keeps world position, so the button stays in place visually
            // while it is drawn under this panel, and the saved local positions are reapplied when
            // it is moved back.
            _abilityHints = _panelHUD.AbilityHint;
            _abilityButtonParent = _abilityButton.transform.parent.GetComponent<RectTransform>();
            _aButtonLocPos = _abilityButton.transform.localPosition;
            _aHintLocPos = _abilityHints.transform.localPosition;

            _abilityHints.transform.SetParent(transform.GetComponent<RectTransform>());
            _abilityButton.transform.SetParent(transform.GetComponent<RectTransform>());

            // 播放按钮突显音效
            SoundManager.PlaySFX("hud_ingame_hint");

            _abilityHints.SetActive(true);
            _abilityHints.transform.Find("arrow").gameObject.SetActive(true);

            // The ability map is opened by the player clicking the highlighted button. The flow
            // first waits until UIManager can return the panel, then waits until its GameObject is
            // active.
            while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null)
                yield return null;

            Panel_AbilityMap_Tutorial _abilityPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) as Panel_AbilityMap_Tutorial;

            while (!_abilityPanel.gameObject.activeSelf)
                yield return null;

            Dictionary<EDataTrackType, object> _dataDic = new Dictionary<EDataTrackType, object>();

            BG.color = new Color(0, 0, 0, 0);
            GetComponent<Canvas>().sortingOrder = highestOrderIndex;       // 确保点击技能画面时uiTap可以覆盖过去，而且没有看到panel跳Layer的问题
            // The button is reparented back with worldPositionStays set to true, so the saved
            // local positions are assigned right after to put it back exactly where it was.
            _abilityHints.transform.SetParent(_abilityButtonParent, true);
            _abilityButton.transform.SetParent(_abilityButtonParent, true);

            _abilityHints.transform.Find("arrow").gameObject.SetActive(false);
            _abilityButton.transform.localPosition = _aButtonLocPos;
            _abilityHints.transform.localPosition = _aHintLocPos;
            yield return null;

            // 播放对白音效
            SoundManager.PlaySFX("hud_ingame_hint");

            // Text 051 is set while the panel is hidden. It becomes visible when the panel is
            // shown again next to the ability icon, once the map's opening animation has finished.
            TutorialPanel.SetActive(false);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_051");

            while (_abilityPanel.IsAnimPlaying())
                yield return null;

            // 播放对白音效
            SoundManager.PlaySFX("hud_ingame_hint");

            AbilityIcon _abilityIcon = _abilityPanel.OnGetAbilityIcon(TutorialChoosedAbilityId_1);
            TutorialPanel.transform.position = _abilityIcon.transform.position;
            // Shifts the panel 375 local units to the right of the ability icon, so the panel sits
            // beside the icon instead of over it.
            TutorialPanel.transform.localPosition = TutorialPanel.transform.localPosition + Vector3.right * 375;
            TutorialPanel.SetActive(true);
            abilityArrow.SetActive(true);
            // The "flashBar" child of the map's second bar transform. It is switched on only after
            // the ability is selected and switched off at the learn step.
            GameObject _highlightBar1 = (_abilityPanel.BarTransList[1].FindChild("flashBar")).gameObject;

            // Wait pattern used across this class: tutorialFlowStep is set to 0 and polled every
            // frame. OnClickOk increments it for this tutorial type, so each Ok click releases
            // exactly one wait.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            // The ability is selected in code after the player's click, rather than by the player
            // clicking the icon.
            _abilityPanel.OnSelectAbility(_abilityIcon);

            // 播放对白音效
            SoundManager.PlaySFX("hud_ingame_hint");

            TutorialPanel.transform.position = abilityTrans.position;
            // The panel keeps the local y it gets from abilityTrans, while x is fixed at -150 in
            // local space.
            Vector3 _tpos = TutorialPanel.transform.localPosition;
            _tpos.x = -150;
            TutorialPanel.transform.localPosition = _tpos;
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_052");

            continueButton.gameObject.SetActive(true);
            abilityArrow.SetActive(false);
            _highlightBar1.SetActive(true);
            yield return null;

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            // 播放对白音效
            SoundManager.PlaySFX("hud_ingame_hint");

            _highlightBar1.SetActive(false);
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            ClickLearnPanel.SetActive(true);
            _abilityPanel.highlightBuy.SetActive(true);

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            // Logs tutorial step 207 with the current PassTurns before the learn action runs.
            _dataDic = new Dictionary<EDataTrackType, object>();
            _dataDic.Add(EDataTrackType.Tutorial_Step_ID, 207);
            _dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackManager.Instance.SetEventLog(EDataTrackType.tutorial, _dataDic);

            // 播放例如确认按钮点击成功的音效, 效果音
            SoundManager.PlaySFX("hud_ingame_hint");

            // The learn action runs in code after the click, with the buy highlight still showing.
            // The highlight is switched off only afterwards.
            _abilityPanel.OnClickActiveButton();

            ClickLearnPanel.SetActive(false);
            QuitAbilitPanel.SetActive(true);
            _abilityPanel.highlightBuy.SetActive(false);
            _abilityPanel.highlightQuit.SetActive(true);

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            // Cleanup order: the background is restored, the ability map is closed, and only then
            // is the saved sorting order put back.
            BG.color = originalBgColor;
            _abilityPanel.highlightQuit.SetActive(false);
            _abilityPanel.OnClickClose();
            GetComponent<Canvas>().sortingOrder = _originalPanelSortingOrder;

            SetHintLayout(false, true);
            QuitAbilitPanel.SetActive(false);

            yield return null;

            UIManager.Instance.ShowPanel(GetPanelType(),false);
        }

        /// <summary>
        /// Coin tutorial. It pauses logic, waits for the coin to stop moving, zooms to it at
        /// MaxSize and shows the pass-through mask. It ends when the coin GameObject becomes
        /// inactive.
        /// </summary>
        protected IEnumerator CoinTutorialFlow(GameObject coin)
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            Vector3 coinPosition = coin.transform.position;
            yield return null;
            // Unity's Vector3 != uses an approximate comparison. The loop therefore exits on the
            // first frame whose movement since the previous frame is below that tolerance.
            while (coinPosition != coin.transform.position)
            {
                coinPosition = coin.transform.position;
                yield return null;
            }
            CameraControl.Instance.SetCameraLookAt(coin.transform.position, CameraControl.Instance.MaxSize);
            while (CameraControl.Instance.IsInTutorialMoving)
                yield return null;
            SoundManager.PlaySFX("hud_ingame_hint");
            // LOGIC_PAUSE is set again after the camera move, so the state is paused when the mask
            // appears whatever it was during the move.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);

            BG.gameObject.SetActive(false);
            centerMask.gameObject.SetActive(true);
            TutorialPanel.transform.position = centerTrans.position;
            TutorialPanel.SetActive(true);
            // Clicks must reach the coin through the mask. The flow only continues when
            // coin.activeSelf turns false.
            centerMask.raycastTarget = false;
            while (coin.activeSelf)
                yield return null;
            centerMask.gameObject.SetActive(false);
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);

            HintPanel.SetActive(false);

            centerMask.raycastTarget = true;

            WorldManager.Instance.IsSequenceStart = false;

            UIManager.Instance.ShowPanel(GetPanelType(),false);
        }

        /// <summary>
        /// Bubble tutorial for one city. Its icon is moved into the billboard's ButtonContainer,
        /// the camera frames a point above the city, and the game runs for one gameTime tick. The
        /// flow then pauses, raises the disaster canvas and waits for the city's bubble cloud to
        /// turn off before putting everything back.
        /// </summary>
        protected IEnumerator BubbleTutorialFlow(SourceNode city)
        {
            // The saved value is restored at the end, so this flow leaves
            // FobitDisasterButtonForTutorial as it found it.
            bool originalForbitDisaster = WorldManager.Instance.FobitDisasterButtonForTutorial;

            Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            SourceIcon icon = billboard.GetSourceIcon(city.m_sourceId);

            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            icon.transform.SetParent(billboard.ButtonContainer.transform);
            yield return null;
            // SetParent is applied again each frame until a check after the yield finds
            // ButtonContainer as the parent.
            while (icon.transform.parent != billboard.ButtonContainer.transform)
            {
                icon.transform.SetParent(billboard.ButtonContainer.transform);
                yield return null;
            }
            // The node is turned to face EarthCenterPosition, and the camera target is taken 12
            // units along the node's resulting up axis.
            city.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            Vector3 bubbleObjPoint = city.transform.position + city.transform.up * 12f;
            CameraControl.Instance.SetCameraLookAt(bubbleObjPoint, CameraControl.Instance.targetCamera.fieldOfView);

            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            int gameTime = TimeManager.Instance.gameTime;
            // Runs the game until gameTime has gone up by at least one. For example, starting at
            // 40, the loop ends when gameTime reaches 41.
            while (TimeManager.Instance.gameTime - gameTime < 1)
                yield return null;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            while (CameraControl.Instance.IsInTutorialMoving)
                yield return null;

            SoundManager.PlaySFX("hud_ingame_hint");
            WorldManager.Instance.FobitDisasterButtonForTutorial = true;
            Canvas disasterCanvas = hud.uiDisaterCreator.transform.GetComponent<Canvas>();
            int disasterSortOrder = disasterCanvas.sortingOrder;
            disasterCanvas.sortingOrder = highestOrderIndex;
            // The disaster canvas is raised before logic is paused and the mask is shown, so the
            // disaster creator is drawn above the mask while the flow waits.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            BG.gameObject.SetActive(false);
            centerMask.gameObject.SetActive(true);
            TutorialPanel.transform.position = centerTrans.position;
            TutorialPanel.SetActive(true);
            centerMask.raycastTarget = false;
            // Waits as long as the city's bubble cloud VFX reports that it is on. Because the mask
            // lets raycasts through, the world stays clickable during this wait.
            while (city.CO2EffectBehaviour.CO2VFX.IsBubbleCloudOn)
               yield return null;

            SoundManager.PlaySFX("hud_ingame_hint");
            icon.transform.SetParent(billboard.SourceContainer.transform);
            yield return null;
            while (icon.transform.parent != billboard.SourceContainer.transform)
            {
                icon.transform.SetParent(billboard.SourceContainer.transform);
                yield return null;
            }

            centerMask.gameObject.SetActive(false);
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            centerMask.raycastTarget = true;

            // The sorting order is restored only after the icon is back in SourceContainer and the
            // mask is hidden.
            disasterCanvas.sortingOrder = disasterSortOrder;

            yield return null;
            WorldManager.Instance.FobitDisasterButtonForTutorial = originalForbitDisaster;
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(), false);

        }

        /// <summary>
        /// Fog tutorial. It runs one gameTime tick, then moves the camera to the fog city in the
        /// region of the first learnt ability. Three Ok clicks then walk through centred text 031,
        /// text 032 at the thermometer with an arrow, and the hint panel with a shine animation,
        /// after which the thermometer's sorting order is restored.
        /// </summary>
        protected IEnumerator FogTutorialFlow()
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            // 游戏时间流逝1秒
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            int _gameTime = TimeManager.Instance.gameTime;
            while (TimeManager.Instance.gameTime - _gameTime < 1)
                yield return null;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            // 镜头移至FocusFogCity

            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[AbilityManager.Instance.LearntAbilities[0]];
            
            // LearntAbilities[0] must exist. For example, with belongRegionId 2, the camera
            // targets region 2's node under key FocusFogCity[2].
            SourceNode city = WorldManager.Instance.GetRegionDictionary()[ability.belongRegionId].sourceNodeDictionary[FocusFogCity[ability.belongRegionId]];
            CameraControl.Instance.SetCameraLookAt(city.transform.position, CameraControl.Instance.MaxSize);

            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            while (CameraControl.Instance.IsInTutorialMoving)
                yield return null;

            SoundManager.PlaySFX("hud_ingame_hint");
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);

            // 聚焦HUD上的Hint
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            // Saved so the thermometer can be put back under the overlay after the last click.
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim2C").gameObject;
            GameObject arrow = hud.themometerTrans.FindChild("Arrow").gameObject;

            centerMask.gameObject.SetActive(true);
            TutorialPanel.SetActive(true);
            continueButton.gameObject.SetActive(true);

            TutorialPanel.transform.position = centerTrans.position;
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_031");

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            SoundManager.PlaySFX("hud_ingame_hint");
            BG.color = originalBgColor;
            centerMask.gameObject.SetActive(false);

            arrow.SetActive(true);

            // After the first click, the state changes from LOGIC_PAUSE to GAME_PAUSE while the
            // thermometer step is shown.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            TutorialPanel.transform.position = temperatureTrans.position;
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_032");

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            arrow.SetActive(false);
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);

            HintPanel.SetActive(true);
            PlayAnimation();

            shinAnim.SetActive(true);

            SoundManager.PlaySFX("hud_ingame_hint");

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            // An extra frame passes before the shine animation is switched off and the sorting
            // order is restored.
            yield return null;
            shinAnim.SetActive(false);
            tempertureCanvas.sortingOrder = tempertureSortOrder;

            yield return null;

            UIManager.Instance.ShowPanel(GetPanelType(), false);
            SoundManager.PlaySFX("hud_ingame_hintdown");
        }

        /// <summary>
        /// CCS tutorial. It sets IsCCPStart, lifts the HUD's CCS panel above the overlay and calls
        /// ShowPanel with false for the tutorial hint, ability and info panels. It then plays the
        /// panel's "Play" trigger, and after 1.5 s shows the hint. After one click it restores the
        /// order, records the tutorial as done and queues tutorial layout 3.
        /// </summary>
        protected override IEnumerator CCSTutorialFlow()
        {
            SoundManager.PlaySFX("hud_ingame_carbon");

            WorldManager.Instance.IsCCPStart = true;

            int _originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Canvas ccsCanvas = hud.CCS_panel.transform.GetComponent<Canvas>();

            int ccsSortOrder = ccsCanvas.sortingOrder;

            yield return new WaitForSeconds(0.2f);

            while (hud.IsFadeInOutAnimPlaying())
                yield return null;
            
            // Raised only after the HUD fade ends, so the CCS panel is above the overlay when its
            // animation is triggered.
            ccsCanvas.sortingOrder = highestOrderIndex;

            UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Ability, false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Info, false, false);

            yield return null;

            hud.CCS_panel.transform.GetComponent<Animator>().SetTrigger("Play");

            yield return new WaitForSeconds(1.5f);

            HintPanel.SetActive(true);
            SoundManager.PlaySFX("hud_ingame_dialog");

            PlayAnimation();
            SetHintLayout(true, true);

            yield return null;

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            Dictionary<EDataTrackType, object> _dataDic = new Dictionary<EDataTrackType, object>();

            // 聚焦回Bar
            hud.CCS_arrow.SetActive(false);
            ccsCanvas.sortingOrder = ccsSortOrder;

            yield return null;

            // 记录CCS Tutorial已经发生
            SequenceManager.Instance.IsCcsTutorialHappened = true;

            HintPanel.SetActive(false);

            // Layout 3 is queued with a single increment and its panel is opened right away. This
            // panel closes itself one frame later.
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Add(3);
            Panel_TutorialHint newPanel = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;

            yield return null;
            BG.gameObject.SetActive(false);
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(),false);
        }

        /// <summary>
        /// Logs step 220 and runs one gameTime tick. The thermometer then shines above the overlay
        /// for 2.5 s, followed by a news step and a hint step (text 034), each closed with an Ok
        /// click. The flow ends by playing the phase-change animation and showing the disaster
        /// button.
        /// </summary>
        protected override IEnumerator DisasterTutorialFlow()
        {
            Dictionary<EDataTrackType, object> _dataDic = new Dictionary<EDataTrackType, object>();
            _dataDic.Add(EDataTrackType.Tutorial_Step_ID, 220);
            _dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackManager.Instance.SetEventLog(EDataTrackType.tutorial, _dataDic);

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;

            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            int gameTime = TimeManager.Instance.gameTime;
            while (TimeManager.Instance.gameTime - gameTime < 1)
                yield return null;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            // The 0.5 s wait comes before the background colour is restored, which had been made
            // transparent in RealizeTutorialType for SHOW_DISASTER_BUTTON.
            yield return new WaitForSeconds(0.5f);
            BG.color = originalBgColor;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim2C").gameObject;
            shinAnim.SetActive(true);
            yield return new WaitForSeconds(2.5f);

            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");

            shinAnim.SetActive(false);
            tempertureCanvas.sortingOrder = tempertureSortOrder;
            NewsPanel.SetActive(true);
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            NewsPanel.SetActive(false);
            SetHintLayout(true, false);
            TextHintContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_034");
            HintPanel.SetActive(true);

            SoundManager.PlaySFX("hud_ingame_dialog");
            PlayAnimation();
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;
            
            hud.PlayChangePhaseAnimation();

            // 天灾释放开启
            hud.OnShowDisasterButton();
            // Both flags are left set when this flow ends. DisasterOperationFlow later sets
            // FobitDisasterButtonForTutorial to false when it points at the disaster button.
            SequenceManager.Instance.IsDisasterButtonShow = true;
            WorldManager.Instance.FobitDisasterButtonForTutorial = true;

            HintPanel.SetActive(false);
            SetHintLayout(false, false);
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(),false);

        }

        /// <summary>
        /// Disaster tutorial. The player picks a disaster type, and the camera then zooms to the
        /// tutorial block. DisasterPanel walks through two clicked steps while its CenterMask
        /// scales up and back down. After the disaster is used, the game runs for
        /// DisasterReleaseWaitTime ticks, the camera is released and the state is reset.
        /// </summary>
        protected IEnumerator DisasterOperationFlow()
        {
            // _regionId ends up as 1, so the block is taken from
            // TutorialDisasterBlockCandidates[0], and the list must not be empty.
            int _regionId = 0;
            _regionId = 1;
            WorldManager.Instance.TutorialDisasterBlockId = WorldManager.Instance.TutorialDisasterBlockCandidates[_regionId - 1];
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Canvas disasterCanvas = hud.uiDisaterCreator.transform.GetComponent<Canvas>();
            int disasterSortOrder = disasterCanvas.sortingOrder;

            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            disasterCanvas.sortingOrder = highestOrderIndex;
            int gameTime = TimeManager.Instance.gameTime;

            Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;

            SoundManager.PlaySFX("hud_ingame_hint");
            TutorialPanel.transform.position = disasterTrans.position;
            TutorialPanel.SetActive(true);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_059");
            WorldManager.Instance.FobitDisasterButtonForTutorial = false;

            hud.disaster_arrow.SetActive(true);

            // Waits for the player to pick a disaster type in the creator, which shows as
            // activeType leaving NONE.
            while (hud.uiDisaterCreator.activeType == EDisasterType.NONE)
                    yield return null;

            Dictionary<EDataTrackType, object> _dataDic = new Dictionary<EDataTrackType, object>();

            TutorialPanel.SetActive(false);

            BG.gameObject.SetActive(false);

            hud.disaster_arrow.SetActive(false);

            // 镜头移至大地块中心，拉到最近
            Block land = WorldManager.Instance.GetBlockDictionary()[WorldManager.Instance.TutorialDisasterBlockId];

            // A temporary GameObject is used only to work out the camera target. It is placed on
            // the block, turned to face EarthCenterPosition and shifted 4 units along its up axis.
            // Destroy is deferred by Unity, but the position has already been read by then.
            GameObject disasterPoint = new GameObject();
            disasterPoint.transform.position = land.transform.position;
            disasterPoint.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            disasterPoint.transform.position = disasterPoint.transform.position + disasterPoint.transform.up * 4f;
            CameraControl.Instance.SetCameraLookAt(disasterPoint.transform.position, CameraControl.Instance.MinSize);
            Destroy(disasterPoint);


            while (CameraControl.Instance.IsInTutorialMoving)
                yield return null;

            SoundManager.PlaySFX("hud_ingame_hint");
            disasterCanvas.sortingOrder = disasterSortOrder;

            // DisasterPanel is moved under this panel's parent and renders through popupCamera, so
            // it can be shown while this panel's own overlay is hidden.
            DisasterPanel.transform.SetParent(transform.parent);
            DisasterPanel.GetComponent<Canvas>().worldCamera = CameraControl.Instance.popupCamera;
            DisasterPanel.SetActive(true);
            DisasterPanel_0.SetActive(true);

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            DisasterPanel_0.SetActive(false);
            SoundManager.PlaySFX("hud_ingame_hint");

            // This local CenterMask is a child of DisasterPanel and hides the centerMask field.
            // The field is not used in this flow.
            RectTransform centerMask = DisasterPanel.transform.Find("CenterMask") as RectTransform;
            float fDuration = 0.0f;
            // Vector3.Lerp clamps t to the range 0 to 1, so the last pass sets exactly the maximum
            // scale before breaking. With a scale time of 0.5 and a frame time of 0.2, t goes 0,
            // 0.4, 0.8, then 1.2 clamped to 1, and the loop breaks.
            while(true)
            {
                centerMask.localScale = Vector3.Lerp(Vector3.one, DisasterCenterMaskMaxScale, fDuration / DisasterCenterMaskScaleTime);
                if(fDuration>= DisasterCenterMaskScaleTime)
                {
                    break;
                }
                fDuration += Time.deltaTime;
                yield return null;
            }


            DisasterPanel_1.SetActive(true);

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            SoundManager.PlaySFX("hud_ingame_hint");
            DisasterPanel_1.SetActive(false);
            fDuration = 0.0f;
            // Same loop in reverse. It shrinks the mask from DisasterCenterMaskMaxScale back to
            // Vector3.one over the same duration.
            while (true)
            {
                centerMask.localScale = Vector3.Lerp(DisasterCenterMaskMaxScale, Vector3.one, fDuration / DisasterCenterMaskScaleTime);
                if (fDuration >= DisasterCenterMaskScaleTime)
                {
                    break;
                }
                fDuration += Time.deltaTime;
                yield return null;
            }




            DisasterPanel_2.SetActive(true);

            // The back image is hidden so the world can be seen while the player applies the
            // disaster. The flow waits until activeType returns to NONE.
            DisasterPanel.transform.FindChild("BackImage").gameObject.SetActive(false);

            while (hud.uiDisaterCreator.activeType != EDisasterType.NONE)
                yield return null;

            _dataDic = new Dictionary<EDataTrackType, object>();
            _dataDic.Add(EDataTrackType.Tutorial_Step_ID, 226);
            _dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackManager.Instance.SetEventLog(EDataTrackType.tutorial, _dataDic);

            // 在天灾动画开始后关闭Disaster Panel
            DisasterPanel.SetActive(false);
            // ShowDisasterHint runs alongside this flow and opens tutorial layout 4 after
            // DisasterHintWaitTime, while this coroutine goes on through the release wait below.
            StartCoroutine(ShowDisasterHint());
            SetHintLayout(false, true);

            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            gameTime = TimeManager.Instance.gameTime;
            disasterCanvas.sortingOrder = disasterSortOrder;

            yield return null;
            GameObject disasterCenterMask = DisasterPanel.transform.FindChild("CenterMask").gameObject;
            // For example, with gameTime at 100 and a wait of 8, the loop runs until gameTime
            // reaches 108. CenterMask is switched back on (activeSelf) once the difference is more
            // than 2, which is at 103.
            while (TimeManager.Instance.gameTime - gameTime < DisasterReleaseWaitTime)
            {
                if(TimeManager.Instance.gameTime - gameTime > 2 && !disasterCenterMask.gameObject.activeSelf)
                {
                    disasterCenterMask.SetActive(true);
                }
                yield return null;
            }

            yield return null;
            disasterCanvas.sortingOrder = disasterSortOrder;

            TutorialPanel.SetActive(false);
            closeButton.gameObject.SetActive(false);

            DisasterHintPanel.SetActive(true);

            hud.uiDisaterCreator.ShowHideVisualSomeElements(false);

            HintPanel.SetActive(false);
            DisasterPanel.SetActive(false);

            // After the camera is released, the flow waits until IsInCameraOperation is false
            // before it clears IsSequenceStart and resets activeType.
            CameraControl.Instance.ReleaseCamera(true, true);

            while (CameraControl.Instance.IsInCameraOperation)
                yield return null;

            WorldManager.Instance.IsSequenceStart = false;
            hud.uiDisaterCreator.activeType = EDisasterType.NONE;
            UIManager.Instance.ShowPanel(GetPanelType(), false);
        }

        /// <summary>
        /// Waits DisasterHintWaitTime, then queues tutorial layout 4 with a single increment and
        /// opens the tutorial hint panel. It does not close this panel.
        /// </summary>
        protected IEnumerator ShowDisasterHint()
        {
            yield return new WaitForSeconds(DisasterHintWaitTime);
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Add(4);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
        }

        /// <summary>
        /// First sea-level event. It logs step 230, blocks the disaster button, shines the
        /// thermometer for 2.5 s and starts the camera's sea-level sequence. Once that sequence
        /// clears IsSequenceStart, the flow shows a news step. After one click it plays the
        /// phase-change animation, restores the saved flag and clears ChangingPhase.
        /// </summary>
        protected override IEnumerator SeaLevelRising1()
        {
            Dictionary<EDataTrackType, object> _dataDic = new Dictionary<EDataTrackType, object>();
            _dataDic.Add(EDataTrackType.Tutorial_Step_ID, 230);
            _dataDic.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackManager.Instance.SetEventLog(EDataTrackType.tutorial, _dataDic);

            bool originalForbitDisaster = WorldManager.Instance.FobitDisasterButtonForTutorial;

            WorldManager.Instance.FobitDisasterButtonForTutorial = true;
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            Panel_NewsSmall small = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;

            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
                SoundManager.PlaySFX("hud_ingame_popup");
            }

            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim4C").gameObject;
            Canvas disasterCanvas = hud.uiDisaterCreator.transform.GetComponent<Canvas>();
            int disasterSortOrder = disasterCanvas.sortingOrder;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            shinAnim.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            tempertureCanvas.sortingOrder = tempertureSortOrder;
            BG.gameObject.SetActive(false);
            shinAnim.SetActive(false);

            CameraControl.Instance.StartSeaLevelRisingSequence1();

            // RealizeTutorialType set IsSequenceStart to true before this coroutine started, and
            // this coroutine does not clear it before the loop. The wait therefore ends when the
            // flag is cleared outside this method. The flag is then set to true again for the news
            // step.
            while (WorldManager.Instance.IsSequenceStart)
                yield return null;

            WorldManager.Instance.IsSequenceStart = true;

            yield return null;

            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
                SoundManager.PlaySFX("hud_ingame_popup");
            }

            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_017");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_017_Tutorial");

            SoundManager.PlaySFX("hud_ingame_popup");

            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);

            // backImages needs at least five entries for this index. SeaLevelRising2 needs at
            // least seven for its index.
            NewsEventImage.sprite = backImages[4];
            PlayAnimation();


            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            SoundManager.PlaySFX("hud_ingame_popdown");

            NewsPanel.SetActive(false);
            BG.gameObject.SetActive(false);


            hud.PlayChangePhaseAnimation();

            WorldManager.Instance.FobitDisasterButtonForTutorial = originalForbitDisaster;
            WorldManager.Instance.IsSequenceStart = false;

            SoundManager.PlaySFX("hud_ingame_hintdown");
            UIManager.Instance.ShowPanel(GetPanelType(),false);
            // ChangingPhase is cleared last, after this panel's own ShowPanel call.
            WorldManager.Instance.ChangingPhase = false;
        }
        /// <summary>
        /// Second sea-level event. It follows the same order as the first: thermometer shine,
        /// StartSeaLevelRisingSequence2, then a wait for IsSequenceStart to clear. After that it
        /// shows news step 018 and then hint text 037, one click each, and finally plays the
        /// phase-change animation after 0.2 s.
        /// </summary>
        protected override IEnumerator SeaLevelRising2()
        {
            bool originalForbitDisaster = WorldManager.Instance.FobitDisasterButtonForTutorial;

            WorldManager.Instance.FobitDisasterButtonForTutorial = true;
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            yield return new WaitForSeconds(0.2f);

            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim6C").gameObject;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            shinAnim.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            tempertureCanvas.sortingOrder = tempertureSortOrder;
            BG.gameObject.SetActive(false);
            shinAnim.SetActive(false);

            yield return null;

            CameraControl.Instance.StartSeaLevelRisingSequence2();

            while (WorldManager.Instance.IsSequenceStart)
                yield return null;

            // The small-news panel is fetched only after the camera sequence, so its maxLastTime
            // is zeroed only if that panel is visible at that point.
            Panel_NewsSmall _smallNews = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;

            if (_smallNews != null && _smallNews.gameObject.activeSelf)
                _smallNews.maxLastTime = 0;
                

            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_018");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_018");

            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");

            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);

            NewsEventImage.sprite = backImages[6];
            PlayAnimation();

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            // 播放对白框跳出的声音
            SoundManager.PlaySFX("hud_ingame_hint");

            NewsPanel.SetActive(false);

            SetHintLayout(true, false);
            TextHintContent.text = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_037");
            HintPanel.SetActive(true);

            PlayAnimation();


            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
                yield return null;

            HintPanel.SetActive(false);
            BG.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.2f);
            hud.PlayChangePhaseAnimation();

            UIManager.Instance.ShowPanel(GetPanelType(), false);

            WorldManager.Instance.ChangingPhase = false;
            WorldManager.Instance.FobitDisasterButtonForTutorial = originalForbitDisaster;
        }

        /// <summary>
        /// Shows a disaster icon in stages: the root and the flame at once, the icon after 1 s, and
        /// then the text faded in at 0.5 alpha per second. From alpha 0 the fade takes about 2 s,
        /// and the value is clamped at 1 so the loop always ends.
        /// </summary>
        private IEnumerator ShowDisasterIcon(Transform disasterIcon, GameObject flame, GameObject icon, CanvasGroup text)
        {
            disasterIcon.gameObject.SetActive(true);
            flame.SetActive(true);
            yield return new WaitForSeconds(1);
            icon.SetActive(true);
            while (text.alpha < 1f)
            {
                float _alpha = text.alpha;
                _alpha += 0.5f * Time.deltaTime;
                if (_alpha > 1)
                {
                    _alpha = 1f;
                }
                text.alpha = _alpha;
                yield return null;
            }
        }

        // 将被拖拽至各个按钮上
        #region Button Events
        public override void OnClickOk()
        {
            // The listed types drive coroutines that wait on tutorialFlowStep, so a click only
            // increments it. COIN_FIRST_APPEAR, BUBBLE_FIRST_APPEAR, REDUCE_CCS and all other
            // types close through HidePanelNormally instead.
            switch (tutorialType)
            {
                case TutorialType.LEARN_ABILITY:
                case TutorialType.CCS_FIRST_APPEAR:
                case TutorialType.FOG_FIRST_APPEAR:
                case TutorialType.DISASTER_OPERATION_TUTORIAL:
                case TutorialType.ICEMELT_GREENLAND:
                case TutorialType.ICELMELT_SOUTHPOLE:
                case TutorialType.SHOW_DISASTER_BUTTON:
                    tutorialFlowStep++;
                    break;
                default:
                    HidePanelNormally();
                    break;
            }
        }
        #endregion
    }
}

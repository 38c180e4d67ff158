/*
 * Drives the scenario-1 tutorial steps that a news hint can start, chosen by tutorialType in
 * RealizeTutorialType. Most steps hide this panel's own hint and news views and open the shared
 * tutorial hint panel with one layout id from WorldManager. Most then aim the camera at a world
 * node. Steps that must wait for the player run as coroutines that spin on tutorialFlowStep.
 * OnClickOk advances that counter for the tutorial types it lists, so each OK click releases one
 * wait. The flows also share WorldManager flags (IsSequenceStart, inAbilityTutorial,
 * FobitDisasterButtonForTutorial), this panel's BG colour and its canvas sorting order, and
 * restore the last two before the panel is dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Data;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Localization;

namespace Assets.Script.UI
{
    public class Panel_NewsHint_Scenario1 : Panel_NewsHint
    {
        private int _sequenceIndex;

        /// <summary>
        /// Anchor for TutorialPanel during the first step of LeoRumorTutorialFlow.
        /// </summary>
        public Transform centerTrans;
        /// <summary>
        /// Shown only for the first text step of LeoRumorTutorialFlow and hidden again once that
        /// step is clicked through.
        /// </summary>
        public Button continueButton;
        /// <summary>
        /// Shown only while the tutorial text points at the selected ability icon, and hidden when
        /// that last step ends.
        /// </summary>
        public Button closeButton;
        /// <summary>
        /// Pointer shown beside the selected ability icon during the final ability step.
        /// </summary>
        public GameObject abilityArrow;
        /// <summary>
        /// Second step of LeoRumorTutorialFlow, shown after the first text panel is closed.
        /// </summary>
        public GameObject leoDefaultPanel;
        /// <summary>
        /// Content shown by LeoLabTutorialFlow while it waits for a click.
        /// </summary>
        public GameObject leoLabPanel;
        /// <summary>
        /// Shown together with a fully transparent BG during the Leo flows, and hidden when BG gets
        /// originalBgColor back.
        /// </summary>
        public Image centerMask;

        /// <summary>
        /// Sets up the step for the current tutorialType. Cases that only open a tutorial layout
        /// finish here. Cases that must wait for a click or for the camera start a coroutine.
        /// Unlisted types just play a sound and behave as an ordinary news hint.
        /// </summary>
        protected override void RealizeTutorialType()
        {
            switch (tutorialType)
            {
                // Needs no click: both views are hidden and the tutorial hint opens straight away
                // with layout 8.
                case TutorialType.AUTO_DISASTER:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);

                    // The layout counter is raised only around the ShowPanel call and lowered
                    // right after it, so it ends at its prior value. The order list is cleared
                    // first so only layout 8 is queued when the hint panel opens.
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Clear();
                    WorldManager.Instance.tutorialLayoutOrder.Add(8);
                    Panel_TutorialHint hint8 = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    WorldManager.Instance.maxTutorialLayout--;
                    // The same call with this panel's own type and both flags false ends every
                    // flow in this file, after the tutorial hint has been opened.
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    break;
                // Unlike most cases the news view stays visible here, and LeoTutorialFlow waits
                // for the OK click before it opens layout 11.
                case TutorialType.LEO_APPEAR:
                    SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    HintPanel.SetActive(false);
                    if (!NewsPanel.activeSelf)
                    {
                        NewsPanel.SetActive(true);
                    }
                    StartCoroutine(LeoTutorialFlow());
                    break;
                // Opens layout 12, then centres the camera 13 units above the city held in
                // Leo.StaySourceId at CameraControl.MinSize.
                case TutorialType.LEO_RUMOR:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false); 

                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Clear();
                    WorldManager.Instance.tutorialLayoutOrder.Add(12);
                    Panel_TutorialHint hint12 = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    WorldManager.Instance.maxTutorialLayout--;
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);

                    // GetSourceNode must return a node for StaySourceId, because its transform is
                    // read at once.
                    SourceNode LeoStayCity = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
                    CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + Vector3.up * 13f, CameraControl.Instance.MinSize, null, false);
                    break;
                // Opens layout 13 and frames the first entry of PM_GetLeoLabList. That list must
                // hold at least one id, or the [0] index throws.
                case TutorialType.LEO_BUILD_LAB:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);

                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Clear();
                    WorldManager.Instance.tutorialLayoutOrder.Add(13);
                    Panel_TutorialHint hint13 = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    WorldManager.Instance.maxTutorialLayout--;
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);

                    SourceNode labNode = WorldManager.Instance.GetSourceNode(WorldManager.Instance.PM_GetLeoLabList()[0]);
                    CameraControl.Instance.SetCameraLookAt(labNode.transform.position + Vector3.up * 13f, CameraControl.Instance.MinSize, null, false);
                    break;
                // BG is hidden as well as both views. COPTutorialFlow works out its camera target
                // from flowTransform and does not wait for a click.
                case TutorialType.COP_APPEAR:
                    SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    BG.gameObject.SetActive(false);
                    StartCoroutine(COPTutorialFlow());
                    break;
                // The news view is switched on so the player can read it. GATutorialFlow holds
                // back layout 10 until OK is clicked.
                case TutorialType.GOVERNMENT_ACTION_APPEAR:
                    SoundManager.PlaySFX("hud_ingame_popup", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(true);
                    StartCoroutine(GATutorialFlow());
                    break;
                // Same shape as the government action case, but RRTutorialFlow opens layout 9.
                case TutorialType.REGION_REQUIREMENT_APPEAR:
                    SoundManager.PlaySFX("hud_ingame_popup", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(true);
                    StartCoroutine(RRTutorialFlow());
                    break;
                // Marks a sequence as started and clears BG to full transparency before its
                // coroutine runs.
                case TutorialType.CCS_FIRST_APPEAR:
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0f, 0f, 0f, 0f);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(CCSTutorialFlow());
                    break;
                case TutorialType.SHOW_DISASTER_BUTTON:
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0f, 0f, 0f, 0f);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(DisasterTutorialFlow());
                    break;
                // Sets FobitDisasterButtonForTutorial before the sea level coroutine starts. The
                // southpole case below does the same.
                case TutorialType.ICEMELT_GREENLAND:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.FobitDisasterButtonForTutorial = true;
                    StartCoroutine(SeaLevelRising1());
                    break;
                case TutorialType.ICELMELT_SOUTHPOLE:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.FobitDisasterButtonForTutorial = true;
                    StartCoroutine(SeaLevelRising2());
                    break;
                default:
                    // Hint-style news plays the dialog sound and other news plays the big-news
                    // popup sound. No flow is started, so OnClickOk will take its default branch.
                    if (isHintNews)
                    {
                        SoundManager.PlaySFX("hud_ingame_dialog", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    }
                    else
                    {
                        SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits for one OK click (OnClickOk handles LEO_APPEAR), then plays the popdown sound,
        /// opens layout 11 and centres the camera 13 units above Leo's city.
        /// </summary>
        protected IEnumerator LeoTutorialFlow()
        {
            // The counter is reset before the wait so an earlier click cannot skip the step. Any
            // non-zero value ends the loop.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_popdown", false, 0.0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(11);
            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            SourceNode LeoStayCity = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
            CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + Vector3.up * 13f, CameraControl.Instance.MinSize, null, false);
        }

        /// <summary>
        /// Frames the first lab from PM_GetLeoLabList, waits for the camera, shows leoLabPanel over
        /// a transparent BG and the centre mask, and after one click undoes all of that and clears
        /// IsSequenceStart.
        /// </summary>
        protected IEnumerator LeoLabTutorialFlow()
        {
            SourceNode labCity = WorldManager.Instance.GetSourceNode(WorldManager.Instance.PM_GetLeoLabList()[0]);
            CameraControl.Instance.SetCameraLookAt(labCity.transform.position + Vector3.up * 13f, CameraControl.Instance.MinSize, null, false);
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);

            // If the small news panel is open, its maxLastTime is set to 0 before the overlay
            // appears.
            Panel_NewsSmall small = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }

            // Overlay content only appears once CameraControl reports the tutorial camera move has
            // finished.
            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            BG.color = new Color(0f, 0f, 0f, 0f);
            centerMask.gameObject.SetActive(true);
            leoLabPanel.SetActive(true);

            // The wait needs tutorialFlowStep to rise, and OnClickOk does that only for the
            // tutorial types it lists.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            BG.color = originalBgColor;
            centerMask.gameObject.SetActive(false);
            leoLabPanel.SetActive(false);
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// Runs two click-through text steps about Leo. Then, if a matching rumor ability is
        /// unlocked, it guides the player through the ability button and map to that ability and
        /// pauses the game at the end.
        /// </summary>
        protected IEnumerator LeoRumorTutorialFlow()
        {
            // The target region is the one that owns Leo's current city. The ability chosen is the
            // first unlocked one, in UnlockedAbilities iteration order, whose skillType is
            // RUMOR_LEO and whose region matches. chooseAbilityId stays 0 when none matches, and 0
            // later selects the short branch.
            int choosedRegionId = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId).GetBelongRegionId();
            int chooseAbilityId = 0;
            foreach (int id in AbilityManager.Instance.UnlockedAbilities)
            {
                // Every id in UnlockedAbilities must be a key of AbilityDictionary, or this lookup
                // throws.
                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[id];
                if (ability.skillType == SkillType.RUMOR_LEO && ability.belongRegionId == choosedRegionId)
                {
                    chooseAbilityId = id;
                    break;
                }
            }

            SourceNode LeoStayCity = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
            CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + Vector3.up * 13f, CameraControl.Instance.MinSize, null, false);

            // Saved so the final step can return the canvas to this order after raising it to
            // highestOrderIndex.
            int originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
            Panel_NewsSmall small = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }

            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            BG.color = new Color(0f, 0f, 0f, 0f);
            centerMask.gameObject.SetActive(true);
            TutorialPanel.transform.position = centerTrans.transform.position;
            TutorialPanel.SetActive(true);
            // First text step: TutorialPanel is placed at centerTrans with continueButton, and one
            // OK click moves on to leoDefaultPanel.
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Leo_Appear_Tutorial_1");
            continueButton.gameObject.SetActive(true);

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_hint", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            leoDefaultPanel.SetActive(true);

            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            leoDefaultPanel.SetActive(false);
            BG.color = originalBgColor;
            centerMask.gameObject.SetActive(false);

            // Ability walkthrough. The HUD's ability button and its hint are moved under this
            // panel's RectTransform so they render as part of this panel while it is on top. Their
            // old parent is kept in _abilityButtonParent for the way back.
            if (chooseAbilityId != 0)
            {
                WorldManager.Instance.inAbilityTutorial = true;
                _abilityButton = hud.transform.Find("RightContainer/AbilityButton").gameObject;
                _abilityHints = hud.AbilityHint;
                _abilityButtonParent = _abilityButton.transform.parent.GetComponent<RectTransform>();
                _abilityHints.transform.SetParent(base.transform.GetComponent<RectTransform>());
                _abilityButton.transform.SetParent(base.transform.GetComponent<RectTransform>());

                SoundManager.PlaySFX("hud_ingame_hint", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

                _abilityHints.SetActive(true);
                _abilityHints.transform.Find("arrow").gameObject.SetActive(true);
                TutorialPanel.transform.position = abilityTrans.position;
                TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Leo_Appear_Tutorial_3");
                TutorialPanel.SetActive(true);

                // Cleared before waiting, so the sequence flag is already off while the player is
                // expected to open the ability map.
                WorldManager.Instance.IsSequenceStart = false;

                // The ability map panel may not exist yet, so the flow first polls until GetPanel
                // returns it and then until its GameObject is active.
                while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null)
                {
                    yield return null;
                }
                Panel_AbilityMap abilityPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) as Panel_AbilityMap;
                while (abilityPanel.gameObject.activeSelf == false)
                {
                    yield return null;
                }

                BG.color = new Color(0f, 0f, 0f, 0f);
                // Raising the sorting order to highestOrderIndex keeps this panel's pointer drawn
                // over the freshly opened map. A frame is yielded before the text panel is hidden.
                GetComponent<Canvas>().sortingOrder = highestOrderIndex;
                yield return null;
                TutorialPanel.SetActive(false);
                TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Leo_Appear_Tutorial_4");
                // Reparenting with worldPositionStays true returns the button and hint to the HUD
                // without moving them on screen. inAbilityTutorial is cleared at the same time.
                _abilityHints.transform.SetParent(_abilityButtonParent, true);
                _abilityButton.transform.SetParent(_abilityButtonParent, true);
                _abilityHints.transform.Find("arrow").gameObject.SetActive(false);
                WorldManager.Instance.inAbilityTutorial = false;
                while (abilityPanel.IsAnimPlaying())
                {
                    yield return null;
                }

                // The tab is chosen only after the opening animation ends and one more frame
                // passes. The ability is selected only after the tab animation ends, so
                // OnSelectAbility returns an icon at its settled position.
                yield return null;
                abilityPanel.OnChooseTab(choosedRegionId, true);
                while (abilityPanel.IsAnimPlaying())
                {
                    yield return null;
                }

                AbilityIcon abilityIcon = abilityPanel.OnSelectAbility(chooseAbilityId);
                Vector3 newPos = abilityIcon.transform.position;

                SoundManager.PlaySFX("hud_ingame_hint", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

                // The panel is first put at the icon's world position and then shifted in local
                // space by 345 units right and 70 up, so it sits beside the icon instead of
                // covering it.
                TutorialPanel.transform.position = abilityIcon.transform.position;
                TutorialPanel.transform.localPosition = TutorialPanel.transform.localPosition + Vector3.right * 345f + Vector3.up * 70f;
                closeButton.gameObject.SetActive(true);
                TutorialPanel.SetActive(true);
                abilityArrow.SetActive(true);

                tutorialFlowStep = 0;
                while (tutorialFlowStep == 0)
                {
                    yield return null;
                }

                abilityArrow.SetActive(false);
                TutorialPanel.SetActive(false);
                BG.color = originalBgColor;
                closeButton.gameObject.SetActive(false);
                // The saved sorting order is restored and a frame yielded before the panel is
                // dismissed. The game is then set to GAME_PAUSE.
                GetComponent<Canvas>().sortingOrder = originalPanelSortingOrder;
                yield return null;

                UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            }
            else
            {
                // No matching ability: the flag is cleared and the panel closes right after
                // leoDefaultPanel.
                WorldManager.Instance.IsSequenceStart = false;
                UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            }
        }

        /// <summary>
        /// Computes a camera target beside flowTransform, opens layout 15 and moves the camera
        /// there. It never yields a frame, so all of it runs on the first step of the coroutine.
        /// </summary>
        protected IEnumerator COPTutorialFlow()
        {
            float xOffset = -5.5f;
            float yOffset = 5.3f;
            // Looks at the first COP_VOTE reaction only, and compares its holdCityId with Leo's
            // city to pick the offsets.
            for (int i = 0;i < WorldManager.Instance.activeReactionList.Count;i++)
            {
                WorldReactionData data = WorldManager.Instance.activeReactionList[i];
                if (data.type == WorldReactionType.COP_VOTE)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId == data.holdCityId)
                    {
                        xOffset = -5.5f;
                        yOffset = 5.3f;
                    }
                    break;
                }
            }

            // A temporary object turns from flowTransform to face
            // CameraControl.EarthCenterPosition and then moves along its own x axis. The sideways
            // shift is therefore taken relative to the direction toward the earth centre: with
            // xOffset -5.5 it moves 5.5 units along its local negative x.
            GameObject newPos = new GameObject();
            newPos.transform.position = flowTransform.position;
            newPos.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            newPos.transform.Translate(new Vector3(xOffset, 0f, 0f), Space.Self);

            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(15);
            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            // yOffset is added along world up rather than the local axis. The helper object is
            // destroyed once its position has been read.
            CameraControl.Instance.SetCameraLookAt(newPos.transform.position + Vector3.up * yOffset, CameraControl.Instance.MinSize, null, false);
            GameObject.Destroy(newPos.gameObject);

            yield break;
        }

        /// <summary>
        /// Waits for one OK click, plays the popdown sound, opens layout 10 and frames the camera
        /// 5.5 units above flowTransform.
        /// </summary>
        protected IEnumerator GATutorialFlow()
        {
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_popdown", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(10);
            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            CameraControl.Instance.SetCameraLookAt(flowTransform.position + Vector3.up * 5.5f, CameraControl.Instance.MinSize, null, false);
        }

        /// <summary>
        /// Same sequence as GATutorialFlow, but it opens layout 9.
        /// </summary>
        protected IEnumerator RRTutorialFlow()
        {
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            SoundManager.PlaySFX("hud_ingame_popdown", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(9);
            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            CameraControl.Instance.SetCameraLookAt(flowTransform.position + Vector3.up * 5.5f, CameraControl.Instance.MinSize, null, false);
        }

        /// <summary>
        /// For the listed tutorial types a click only plays the click sound and increments
        /// tutorialFlowStep, which releases whichever coroutine is spinning on it. Every wait
        /// resets the counter to 0 first, and any non-zero value passes. All other types close the
        /// panel through HidePanelNormally.
        /// </summary>
        public override void OnClickOk()
        {
            switch (tutorialType)
            {
                case TutorialType.ICEMELT_GREENLAND:
                case TutorialType.ICELMELT_SOUTHPOLE:
                case TutorialType.COP_APPEAR:
                case TutorialType.GOVERNMENT_ACTION_APPEAR:
                case TutorialType.REGION_REQUIREMENT_APPEAR:
                case TutorialType.LEO_APPEAR:
                case TutorialType.LEO_RUMOR:
                case TutorialType.LEO_BUILD_LAB:
                    SoundManager.PlaySFX("ui_general_click", false, 0f, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
                    tutorialFlowStep++;
                    break;
                default:
                    HidePanelNormally();
                    break;
            }
        }
    }
}

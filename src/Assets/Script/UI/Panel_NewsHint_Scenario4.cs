/*
 * Shows the scenario's news and hint panel, and for some tutorial types it replaces the normal
 * hint or news content with a guided sequence. RealizeTutorialType picks what happens from
 * tutorialType: it opens a separate tutorial hint panel, starts a step-by-step coroutine, or just
 * plays the popup sound. The coroutines pause at each step until tutorialFlowStep stops being
 * zero. OnClickOk raises that counter only for the Greenland, south pole and Leo follower types;
 * every other type closes the panel normally. LeoFollowerTutorialFlow briefly moves HUD controls
 * into this panel and raises its canvas sorting order, then puts both back before it ends.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Script.UI {
  public class Panel_NewsHint_Scenario4 : Panel_NewsHint {
    private int _sequenceIndex;

    public Transform centerTrans;
    public Button continueButton;
    public Button closeButton;
    public GameObject abilityArrow;
    public GameObject leoFollowerPanel;
    public Image centerMask;

    /// <summary>
    /// Every branch except the default hides HintPanel and NewsPanel, so only the tutorial content
    /// or the other panel it opens is shown.
    /// </summary>
    protected override void RealizeTutorialType() {
      switch (tutorialType) {
        case Assets.Script.Data.TutorialType.LEO_FOLLOWER_CREATE:
          HintPanel.SetActive(false);
          NewsPanel.SetActive(false);
          // maxTutorialLayout goes up by one only while InGame_TutorialHint is shown and is
          // lowered again right after. tutorialLayoutOrder is cleared first, so entry 14 is the
          // only one in the list.
          WorldManager.Instance.maxTutorialLayout = WorldManager.Instance.maxTutorialLayout + 1;
          WorldManager.Instance.tutorialLayoutOrder.Clear();
          WorldManager.Instance.tutorialLayoutOrder.Add(14);
          var panel_TutorialHint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
          WorldManager.Instance.maxTutorialLayout = WorldManager.Instance.maxTutorialLayout - 1;
          // Dismisses this panel through UIManager, the same call LeoFollowerTutorialFlow uses
          // when it finishes.
          UIManager.Instance.ShowPanel(GetPanelType(), false, false);
          break;
        case Assets.Script.Data.TutorialType.CCS_FIRST_APPEAR:
          WorldManager.Instance.IsSequenceStart = true;
          // A fully transparent BG leaves the world visible behind the sequence.
          BG.color = new Color(0, 0, 0, 0);
          HintPanel.SetActive(false);
          NewsPanel.SetActive(false);
          StartCoroutine(CCSTutorialFlow());
          break;

        case TutorialType.SHOW_DISASTER_BUTTON:
          WorldManager.Instance.IsSequenceStart = true;
          BG.color = new Color(0, 0, 0, 0);
          HintPanel.SetActive(false);
          NewsPanel.SetActive(false);
          StartCoroutine(DisasterTutorialFlow());
          break;

        case TutorialType.ICEMELT_GREENLAND:
          HintPanel.SetActive(false);
          NewsPanel.SetActive(false);
          // Set before the sea level coroutine starts, so the flag is already in place for its
          // whole run.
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
          // Hint news plays the dialog sound; other news plays the big popup sound.
          if (isHintNews) {
            SoundManager.PlaySFX("hud_ingame_dialog", false, 0, float.MaxValue, float.MaxValue);
          } else {
            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup", false, 0, float.MaxValue, float.MaxValue);
          }
          break;
      }
    }

    /// <summary>
    /// The target is the first city in PM_LeoFollower_RecordList, and the cast needs WorldManager
    /// to be a WorldManager_Scenario4. The ability is the first one in dictionary order whose type
    /// is RUMOR_SLOWDOWN_LEO, whose region matches the city's region and whose slowdownLeo is 0. If
    /// none matches, chooseAbilityId stays 0 and the investment steps are skipped.
    /// </summary>
    protected IEnumerator LeoFollowerTutorialFlow() {
      var worldManagerIns = WorldManager.Instance as WorldManager_Scenario4;
      int choosedCityId = worldManagerIns.PM_LeoFollower_RecordList[0];
      int choosedRegionId = worldManagerIns.GetSourceBelongRegionId(choosedCityId);
      int chooseAbilityId = 0;
      foreach (var item in AbilityManager.Instance.AbilityDictionary) {
        if (item.Value.skillType == SkillType.RUMOR_SLOWDOWN_LEO && 
          item.Value.belongRegionId == choosedRegionId &&
          item.Value.slowdownLeo == 0) {
          chooseAbilityId = item.Value.ID;
          break;
        }
      }
      var LeoStayCity = WorldManager.Instance.GetSourceNode(choosedCityId);
      CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + Vector3.up * 13, CameraControl.Instance.MinSize);
      // Saved here because the canvas is raised to highestOrderIndex later, and this value puts it
      // back.
      int originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;

      var hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
      UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
      var small = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
      if (small != null && small.gameObject.activeSelf) {
        small.maxLastTime = 0;
      }
      
      // Waits for the camera move started above to finish before any text is shown.
      while (CameraControl.Instance.IsInTutorialMoving) {
        yield return null;
      }

      BG.color = new Color(0, 0, 0, 0);

      centerMask.gameObject.SetActive(true);

      TutorialPanel.transform.position = centerTrans.transform.position;
      TutorialPanel.SetActive(true);
      TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Follower_Title");
      continueButton.gameObject.SetActive(true);
      // Each wait works the same way: the counter is reset to 0 and the loop yields every frame
      // until OnClickOk increments it.
      tutorialFlowStep = 0;
      while (tutorialFlowStep == 0) {
        yield return null;
      }
      
      TutorialPanel.SetActive(false);
      continueButton.gameObject.SetActive(false);
      leoFollowerPanel.SetActive(true);
      tutorialFlowStep = 0;
      while (tutorialFlowStep == 0) {
        yield return null;
      }
      
      leoFollowerPanel.SetActive(false);

      BG.color = originalBgColor;

      centerMask.gameObject.SetActive(false);

      if (chooseAbilityId != 0) {
        WorldManager.Instance.inAbilityTutorial = true;
        // The parent is saved before the button and its hints are moved under this panel, so they
        // draw on this canvas and can be returned to the HUD afterwards.
        _abilityButton = hud.transform.Find("RightContainer/AbilityButton").gameObject;
        _abilityHints = hud.AbilityHint;
        _abilityButtonParent = _abilityButton.transform.parent.GetComponent<RectTransform>();
        _abilityHints.transform.SetParent(transform.GetComponent<RectTransform>());
        _abilityButton.transform.SetParent(transform.GetComponent<RectTransform>());
        _abilityHints.SetActive(true);
        _abilityHints.transform.Find("arrow").gameObject.SetActive(true);
        TutorialPanel.transform.position = abilityTrans.position;
        
        TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Follower_EnterInvestmentPage");
        TutorialPanel.SetActive(true);
        WorldManager.Instance.IsSequenceStart = false;
        // Waits first for the ability panel to exist, because GetPanel returns null until then,
        // and then for it to become active.
        while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null) {
          yield return null;
        }
        var abilityPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) as Panel_AbilityMap;
        while (!abilityPanel.gameObject.activeSelf) {
          yield return null;
        }
        
        BG.color = new Color(0, 0, 0, 0);

        // Raises this canvas to highestOrderIndex so the tutorial text stays above the ability
        // panel that has just opened.
        GetComponent<Canvas>().sortingOrder = highestOrderIndex;

        yield return null;

        TutorialPanel.SetActive(false);
        TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Tutorial_Follower_Investment");
        // Passing true keeps each object's world position when it goes back to its saved HUD
        // parent.
        _abilityHints.transform.SetParent(_abilityButtonParent, true);
        _abilityButton.transform.SetParent(_abilityButtonParent, true);
        _abilityHints.transform.Find("arrow").gameObject.SetActive(false);
        WorldManager.Instance.inAbilityTutorial = false;

        // Opening the tab and selecting the ability wait for any running panel animation, then for
        // one more frame.
        while (abilityPanel.IsAnimPlaying()) {
          yield return null;
        }
        
        yield return null;
        abilityPanel.OnChooseTab(choosedRegionId, true);
        
        while (abilityPanel.IsAnimPlaying()) {
          yield return null;
        }

        AbilityIcon abilityIcon = abilityPanel.OnSelectAbility(chooseAbilityId);
        var newPos = abilityIcon.transform.position;
        TutorialPanel.transform.position = abilityIcon.transform.position;

        // The text box starts at the selected icon's position and is then shifted 345 units right
        // and 70 units up in local space.
        TutorialPanel.transform.localPosition = TutorialPanel.transform.localPosition + Vector3.right * 345f + Vector3.up * 70f;
        closeButton.gameObject.SetActive(true);
        TutorialPanel.SetActive(true);
        abilityArrow.SetActive(true);
        
        tutorialFlowStep = 0;
        while (tutorialFlowStep == 0) {
          yield return null;
        }
        
        SoundManager.PlaySFX("hud_ingame_dialogdown", false, 0, float.MaxValue, float.MaxValue);
        abilityArrow.SetActive(false);
        TutorialPanel.SetActive(false);

        BG.color = originalBgColor;

        closeButton.gameObject.SetActive(false);
        // Puts back the sorting order saved at the start, then waits one frame before hiding the
        // panel and pausing the game.
        GetComponent<Canvas>().sortingOrder = originalPanelSortingOrder;

        yield return null;
        UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
      } else {
        WorldManager.Instance.IsSequenceStart = false;
        UIManager.Instance.ShowPanel(GetPanelType(), false, false);
      }
    }

    /// <summary>
    /// The three listed types move their coroutine on to its next step instead of closing the
    /// panel.
    /// </summary>
    public override void OnClickOk() {
      SoundManager.PlaySFX("hud_ingame_popdown", false, 0, float.MaxValue, float.MaxValue);
      switch (tutorialType) {
        case Assets.Script.Data.TutorialType.ICEMELT_GREENLAND:
        case Assets.Script.Data.TutorialType.ICELMELT_SOUTHPOLE:
        case Assets.Script.Data.TutorialType.LEO_FOLLOWER_CREATE:
          tutorialFlowStep++;
          break;
        default:
          HidePanelNormally();
          break;
      }
    }
  }
}

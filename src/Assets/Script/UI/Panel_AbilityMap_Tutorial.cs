/*
 * Tutorial version of the ability map that guides the player through two purchases using fixed
 * ability ids. Selecting ability 1102 while it can be generated shows a purchase hint with a
 * flashing bar and buy highlight. Selecting ability 1301 shows an awareness hint the same way.
 * Each hint is latched off for good once its ability is learnt. Initialize must run first, because
 * it places lock icons over locked region tabs and caches the flash bars that the show and hide
 * methods use. Background dragging is switched off, and the two tutorial abilities get glows while
 * they are buyable.
 */
using UnityEngine;

using Assets.Script.Manager;
using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.Localization;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using DataTrack;

using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Script.Cameras;
namespace Assets.Script.UI
{
    /// <summary>
    /// For Tutorial.
    /// </summary>
    /// 
    public class Panel_AbilityMap_Tutorial : Panel_AbilityMap
    {
        public GameObject lockIconPrefab;
        public GameObject highlightBuy;
        public GameObject highlightQuit;
        public GameObject TutorialHint;
        public GameObject TutorialAwarenessHint;
        /// <summary>
        /// Ids compared against the clicked and selected icon: _2 drives the purchase hint and red
        /// glow, _3 the awareness hint and blue glow.
        /// </summary>
        int TutorialChoosedAbilityId_1 = 1101;
        int TutorialChoosedAbilityId_2 = 1102;
        int TutorialChoosedAbilityId_3 = 1301;
        /// <summary>
        /// Latches set in Initialize, HideTutorial or HideAwarenessTutorial once the matching
        /// ability is learnt. While a latch is set, the selection and click handlers neither show
        /// nor hide that hint.
        /// </summary>
        bool ShowTutorialHintBefore;
        bool ShowAwarenessTutorialHintBefore;
        /// <summary>
        /// Cached "flashBar" children, dereferenced by the show and hide methods, so those methods
        /// need Initialize to have run.
        /// </summary>
        GameObject highlight_bar_2;
        GameObject highlight_bar_4;
        public override void OnClickTab(int tabId)
        {
            base.OnClickTab(tabId);
        }
        
        /// <summary>
        /// Both hints are hidden whenever the panel opens, which also rechecks their latches.
        /// </summary>
        public override void OnShowPanel()
        {
            base.OnShowPanel();
            this.HideAwarenessTutorial();
            this.HideTutorial();
        }

        public override void Initialize()
        {
            base.Initialize();
            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_2))
            {
                ShowTutorialHintBefore = true;
            }
            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_3))
            {
                ShowAwarenessTutorialHintBefore = true;
            }
            // Tab index i stands for region i + 1, e.g. tab 0 is region 1. A lock icon is created
            // for every tab and shown only while its region is not in unlockRegions.
            for (int i = 0; i < tab_center_list.Count; ++i)
            {
                Vector3 v = tab_center_list[i].transform.localPosition;
                GameObject lockIcon = GameObject.Instantiate(lockIconPrefab);
                lockIcon.transform.SetParent(MainPanel.transform);
                lockIcon.transform.localPosition = v;
                // The scale is reset after SetParent so the icon keeps unit scale under MainPanel.
                lockIcon.transform.localScale = Vector3.one;
                if (WorldManager.Instance.unlockRegions.Contains(i + 1))
                {
                    lockIcon.SetActive(false);
                }
                else
                {
                    lockIcon.SetActive(true);
                }
            }
            // Bars 0 and 3 each need a child named "flashBar"; FindChild returns null otherwise
            // and .gameObject throws.
            highlight_bar_2 = BarTransList[0].FindChild("flashBar").gameObject;
            highlight_bar_4 = BarTransList[3].FindChild("flashBar").gameObject;
        }
        public override void OnClickActiveButton()
        {
            #region 
            // Clicking either tutorial ability logs a tutorial step (211 for _2, 229 for _3) with
            // the current turn count before the base click handling runs.
            if (this._selectedIcon.ID == TutorialChoosedAbilityId_2)
            {
                var dataTrackEventParams = new Dictionary<EDataTrackType, object>();
                dataTrackEventParams.Add(EDataTrackType.Tutorial_Step_ID, 211);
                dataTrackEventParams.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                DataTrackManager.Instance.SetEventLog(EDataTrackType.tutorial, dataTrackEventParams);
            }else if(this._selectedIcon.ID == TutorialChoosedAbilityId_3)
            {
                var dataTrackEventParams = new Dictionary<EDataTrackType, object>();
                dataTrackEventParams.Add(EDataTrackType.Tutorial_Step_ID, 229);
                dataTrackEventParams.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                DataTrackManager.Instance.SetEventLog(EDataTrackType.tutorial, dataTrackEventParams);
                }
            else
            {
            }
            #endregion
             if (!this.ShowTutorialHintBefore)
            {
                this.HideTutorial();
               
            }
            if (!this.ShowAwarenessTutorialHintBefore)
            {
                this.HideAwarenessTutorial();
            }
            base.OnClickActiveButton();
        }

        /// <summary>
        /// Selecting the purchase target while it can be generated shows its hint with a sound; any
        /// other selection hides it until latched. The awareness hint follows the same rule without
        /// the sound, and the base selection logic runs last.
        /// </summary>
        public override void OnSelectAbility(AbilityIcon abilityIcon)
        {
            
            if (!this.ShowTutorialHintBefore && abilityIcon.ID == TutorialChoosedAbilityId_2 && AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_2))
            {
                SoundManager.PlaySFX("hud_ingame_hint");
                this.ShowTutorial();
                
            }
            else if (!this.ShowTutorialHintBefore)
            {
                this.HideTutorial();
            }
            if (!this.ShowAwarenessTutorialHintBefore && abilityIcon.ID == TutorialChoosedAbilityId_3 && AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_3) )
            {
                this.ShowAwarenessTutorial();
            }
            else if (!this.ShowAwarenessTutorialHintBefore)
            {
                this.HideAwarenessTutorial();
            }
            base.OnSelectAbility(abilityIcon);
        }

        void ShowTutorial()
        {
            highlight_bar_2.SetActive(true);
           
            TutorialHint.SetActive(true);
            this.highlightBuy.SetActive(true);
        }
        /// <summary>
        /// highlightBuy is shared by both hints, so it is switched off only when the awareness hint
        /// is not showing.
        /// </summary>
        public void HideTutorial()
        {
            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_2))
            {
                ShowTutorialHintBefore = true;
            }
            this.TutorialHint.SetActive(false);
            highlight_bar_2.SetActive(false);
            if (!TutorialAwarenessHint.activeSelf)
            {
                this.highlightBuy.SetActive(false);
            }
        }
        void ShowAwarenessTutorial()
        {
            this.highlightBuy.SetActive(true);
            highlight_bar_4.SetActive(true);
            this.TutorialAwarenessHint.SetActive(true);
        }
        /// <summary>
        /// Mirror of HideTutorial: highlightBuy stays on while the purchase hint is still active.
        /// </summary>
        public void HideAwarenessTutorial()
        {
            if (AbilityManager.Instance.LearntAbilities.Contains(TutorialChoosedAbilityId_3))
            {
                ShowAwarenessTutorialHintBefore = true;
            }
            this.TutorialAwarenessHint.SetActive(false);
            highlight_bar_4.SetActive(false);
            if (!TutorialHint.activeSelf)
            {
                this.highlightBuy.SetActive(false);
            }
           
        }

        
        /// <summary>
        /// Red glow on _2 while it can be generated; blue glow on _3 only when it can be generated
        /// and CanShowAwareness is true. The activeSelf check avoids re-activating an already shown
        /// glow. Every icon then refreshes its own display.
        /// </summary>
        protected override void _RefreshIconDisplay()
        {
            foreach (var icon in this._viewDic.Values)
            {
                #region 2017
                if (icon.ID == TutorialChoosedAbilityId_2)
                {
                    if (AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_2))
                    {
                        if (!icon.redGlow.activeSelf)
                        {
                            icon.redGlow.SetActive(true);
                        }
                    }
                    else
                    {
                        icon.redGlow.SetActive(false);
                    }
                }
                else if(icon.ID  == TutorialChoosedAbilityId_3)
                {
                    if (AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_3) && CanShowAwareness)
                    {
                        if (!icon.blueGlow.activeSelf)
                        {
                            icon.blueGlow.SetActive(true);
                        }
                    }
                    else
                    {
                        icon.blueGlow.SetActive(false);
                    }
                }

                #endregion
                icon.RefreshDisplay();
            }
        }
        /// <summary>
        /// The three background drag handlers are empty overrides, so dragging the panel background
        /// does nothing here.
        /// </summary>
        protected override void OnPanelBgOnBeginDrag
(PointerEventData data)
        {

        }
        protected override void OnPanelBgOnDrag(PointerEventData data)
        {


        }
        protected override void OnPanelBgOnEndDrag
        (PointerEventData data)
        {


        }
        /// <summary>
        /// All six tab selection markers are hidden, labels greyed and their shadows disabled, so
        /// no tab starts out looking selected.
        /// </summary>
        protected override void InitialButtonState()
        {

            this.FirstSelected.gameObject.SetActive(false);
            this.SecondSelected.gameObject.SetActive(false);
            this.ThirdSelected.gameObject.SetActive(false);
            this.FourthSelected.gameObject.SetActive(false);
            this.FifthSelected.gameObject.SetActive(false);
            this.SixthSelected.gameObject.SetActive(false);
            this.ButtonText_First.color = Color.gray;
            this.ButtonText_Second.color = Color.gray;
            this.ButtonText_Third.color = Color.gray;
            this.ButtonText_Fourth.color = Color.gray;
            this.ButtonText_Fifth.color = Color.gray;
            this.ButtonText_Sixth.color = Color.gray;

            this.ButtonText_First.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Second.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Third.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Fourth.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Fifth.GetComponent<Shadow>().enabled = false;
            this.ButtonText_Sixth.GetComponent<Shadow>().enabled = false;

        }
    }
}

/*
 * Ability-map panel for this scenario, built on Panel_AbilityMap. It learns a starting set of
 * abilities and lets the player learn or degenerate the selected ability. For that ability's
 * disaster type it draws three bars (damage, spread, awareness), with a preview overlay when the
 * ability is not yet learnt, and sets the button and warning texts. It shares the base class's
 * _selectedIcon, _viewDic and bar image lists. Every change of learnt state is followed by
 * _RefreshAllDisplay and then _UpdateActiveButton, so the button is judged against the new state.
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
namespace Assets.Script.UI
{
    public class Panel_AbilityMap_Scenario2 : Panel_AbilityMap
    {
        /// <summary>
        /// Generates every id in initUnlockAbilityList that is not already learnt, then refreshes
        /// the map and the button once after the loop rather than once per ability.
        /// </summary>
        protected override void _InitDefaultUnlockAbility()
        {
            for (int i = 0; i < this.initUnlockAbilityList.Count; i++)
            {
                int inspect_id = this.initUnlockAbilityList[i];
                
                // The indexer lookup needs each listed id to be a key of AbilityDictionary; a
                // missing id throws KeyNotFoundException before the learnt check runs.
                LearntAbility inspectability = AbilityManager.Instance.AbilityDictionary[inspect_id];
                if (!this._HasLearnt(inspect_id))
                {
                    // Passes false as the second argument, whereas the click handler passes true.
                    AbilityManager.Instance.GenerateAbility(inspect_id, false);
                }
            }
             
            _RefreshAllDisplay();
            this._UpdateActiveButton();
        }
        /// <summary>
        /// Toggles the selected ability: an unlearnt one is generated, a learnt one is degenerated.
        /// The click sound plays before the animation guard, so a click during an animation still
        /// sounds but changes nothing.
        /// </summary>
        public override void OnClickActiveButton()
        {
            SoundManager.PlaySFX("ui_ingame_learn");
            if (this.IsAnimPlaying())
            {
                return;
            }
            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];

            // The skill is recorded with the internal sound manager before the toggle, in both
            // directions.
            InternalSoundManager.Instance.AddSkill(ability.ID);

            if (!this._HasLearnt(_selectedIcon.ID))
            {
                AbilityManager.Instance.GenerateAbility(_selectedIcon.ID, true);
            }
            else
            {
                AbilityManager.Instance.DegenerateAbility(_selectedIcon.ID);
            }
            // Only icons that have a view in _viewDic play the learn animation; the data change
            // still happens for the others.
            if (this._viewDic.ContainsKey(_selectedIcon.ID))
            {
                this._viewDic[_selectedIcon.ID].PlayAbilityLearnAnim();
            }
            this._RefreshAllDisplay();
            this._UpdateActiveButton();
        }
        /// <summary>
        /// Always returns 1, whatever the panel's state.
        /// </summary>
        protected override int ChooseIndex()
        {
            return 1;
        }
        /// <summary>
        /// An empty override, so this hook does nothing for this panel.
        /// </summary>
        protected override void _InsertLastLearnAbilityByRegionId(int iconId)
        {
        }
        /// <summary>
        /// Builds the localization keys by appending currentIndex, e.g. currentIndex 2 gives
        /// "LOC_Ability_Tab_Explain_Scenario3_2". The second description is cleared.
        /// </summary>
        protected override void _SetPageDefaultInfo()
        {
            this.TitleText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Explain_Scenario3_" + this.currentIndex);
            this.DescriptionText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Description_Scenario3_" + this.currentIndex);
            this.PageNameText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Scenario3_" + this.currentIndex);
            this.DescriptionText2.text = string.Empty;
        }
        /// <summary>
        /// With no selection, passing null hides the bars. Otherwise the three bars show the
        /// current show values for the selected ability's disaster type, and the preview bars are
        /// zeroed.
        /// </summary>
        protected override void _ShowPageBars(int tagId)
        {
            if (this._selectedIcon == null)
            {
                this._ShowBarByIndex(null);
                return;
            }
            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];
            AbilityCollectionStatic sd = StaticDataManager.Instance.Get<AbilityCollectionStatic>(_selectedIcon.ID);
            // The `as` cast needs AbilityManager.Instance to be an AbilityManager_Scenario2; any
            // other type yields null and these calls throw.
            float currDamageShow = (AbilityManager.Instance as AbilityManager_Scenario2).GetDamageShow((EDisasterType)sd.AffectDisasterType);
            float currSpreadShow = (AbilityManager.Instance as AbilityManager_Scenario2).GetSpreadShow((EDisasterType)sd.AffectDisasterType);
            float currAwarenessShow = (AbilityManager.Instance as AbilityManager_Scenario2).GetAwarenessShow((EDisasterType)sd.AffectDisasterType);
            
            this._ShowBarByIndex(new List<int> { 0, 1, 2 });
            // Fill is the value divided by AbilityMenuBarMax, e.g. damage 30 with a max of 100
            // gives 0.3.
            this.BarValueList[0].fillAmount = currDamageShow / WorldManager.Instance.AbilityMenuBarMax;
            this.BarValueList[1].fillAmount = currSpreadShow / WorldManager.Instance.AbilityMenuBarMax;
            this.BarValueList[2].fillAmount = currAwarenessShow / WorldManager.Instance.AbilityMenuBarMax;
            this.BarPValueList[0].fillAmount = 0f;
            this.BarPValueList[1].fillAmount = 0f;
            this.BarPValueList[2].fillAmount = 0f;
            // Index 2 is the awareness bar. It is greyed while the ability's region is in the
            // awareness-prevention countdown.
            if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
            {
                this._DisplayGrayAwarnessBar(true, 2, ability.belongRegionId, 0f);
            }
            else
            {
                this._DisplayGrayAwarnessBar(false, 2, 0, 0f);
            }
        }
        /// <summary>
        /// Sets the bars, the button's enabled state, colours, label and cost, and which warning
        /// text shows for the current selection. The warning block at the end can hide the button
        /// again after it has been activated.
        /// </summary>
        protected override void _UpdateActiveButton()
        {
            // No selection: every control is hidden, and _ShowPageBars then hides the bars because
            // _selectedIcon is null.
            if (this._selectedIcon == null)
            {
                ActiveButton.gameObject.SetActive(false);
                MediaWarningText.SetActive(false);
                NerfWarningText.SetActive(false);
                this.requirementHintText.SetActive(false);
                this._ShowPageBars(this.currentIndex);
                return;
            }
            bool flag = false;
            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];
            AbilityCollectionStatic sd = StaticDataManager.Instance.Get<AbilityCollectionStatic>(_selectedIcon.ID);
            // An ability whose three show deltas are all zero gets no bars at all.
            if (sd.DamageShow == 0f && sd.SpreadShow == 0 && sd.AwarenessShow == 0)
            {
                this._ShowBarByIndex(null);
            }
            else
            {
                float PlayerDamageValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetDamageShow((EDisasterType)sd.AffectDisasterType);
                float PlayerSpreadValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetSpreadShow((EDisasterType)sd.AffectDisasterType);
                float PlayerAwarenessValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetAwarenessShow((EDisasterType)sd.AffectDisasterType);

                float currFillAmount = WorldManager.Instance.AbilityMenuBarMax;
                this._ShowBarByIndex(new List<int> { 0, 1, 2 });
                this.BarPValueList[0].fillAmount = 0f;
                this.BarPValueList[1].fillAmount = 0f;
                this.BarPValueList[2].fillAmount = 0f;
                this.BarValueList[0].fillAmount = PlayerDamageValue / currFillAmount;
                this.BarValueList[1].fillAmount = PlayerSpreadValue / currFillAmount;
                this.BarValueList[2].fillAmount = PlayerAwarenessValue / currFillAmount;
                if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                {
                    this._DisplayGrayAwarnessBar(true, 2, ability.belongRegionId, 0f);
                }
                else
                {
                    this._DisplayGrayAwarnessBar(false, 2, 0, 0f);
                }
                // Preview for an unlearnt ability. A positive delta draws the overlay bar (BarP)
                // out to current plus delta. A negative delta keeps the old level on the overlay
                // and shrinks the main bar. E.g. current 0.5 with delta -20 and max 100 gives main
                // 0.3 and overlay 0.5, so the gap shows the loss. A delta of +20 gives main 0.5
                // and overlay 0.7.
                if (!this._HasLearnt(_selectedIcon.ID))
                {
                    float fill = sd.DamageShow / currFillAmount + BarValueList[0].fillAmount;
                    if (sd.DamageShow > 0)
                        BarPValueList[0].fillAmount = fill;
                    else if (sd.DamageShow < 0)
                    {
                        BarPValueList[0].fillAmount = BarValueList[0].fillAmount;
                        BarValueList[0].fillAmount = fill;
                    }

                    float spreadfill = sd.SpreadShow / currFillAmount + BarValueList[1].fillAmount;
                    if (sd.SpreadShow > 0)
                        BarPValueList[1].fillAmount = spreadfill;
                    else if (sd.SpreadShow < 0)
                    {
                        BarPValueList[1].fillAmount = BarValueList[1].fillAmount;
                        BarValueList[1].fillAmount = spreadfill;
                    }

                    float awarenessfill = sd.AwarenessShow / currFillAmount + BarValueList[2].fillAmount;
                    if (sd.AwarenessShow > 0)
                        BarPValueList[2].fillAmount = awarenessfill;
                    else if (sd.AwarenessShow < 0)
                    {
                        BarPValueList[2].fillAmount = BarValueList[2].fillAmount;
                        BarValueList[2].fillAmount = awarenessfill;
                    }
                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                    {
                        this._DisplayGrayAwarnessBar(true, 2, ability.belongRegionId, 0f);
                    }
                    else
                    {
                        this._DisplayGrayAwarnessBar(false, 2, 0, 0f);
                    }
                }
            }
            // A learnt ability's button depends on CanDegenerate, an unlearnt one's on
            // CanGenerate.
            if (!this._HasLearnt(_selectedIcon.ID))
            {
                flag = AbilityManager.Instance.CanGenerate(_selectedIcon.ID);
            }
            else
            {
                flag = AbilityManager.Instance.CanDegenerate(_selectedIcon.ID);
            }
            ActiveButton.interactable = flag;
            // ActiveButton must actually be a UIActiveButton; otherwise btn is null and the colour
            // lines throw.
            UIActiveButton btn = ActiveButton as UIActiveButton;
            if (flag)
            {
                btn.CostText.color = Color.white;
                btn.Text.color = Color.white;
                btn.DarkForceIcon.color = Color.white;
            }
            else
            {
                btn.CostText.color = new Color(256, 0, 0, 0.5f); ;
                btn.Text.color = Color.grey;
                btn.DarkForceIcon.color = Color.grey;
            }
            if (!this._HasLearnt(_selectedIcon.ID))
            {
                btn.Text.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Learn");
            }
            else
            {
                btn.Text.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Degenerate");
            }
            // The cost is shown without its sign, e.g. a cost of -5 displays as "5".
            int cost = AbilityManager.Instance.GetCost(_selectedIcon.ID);
            btn.CostText.text = Mathf.Abs(cost).ToString();
            ActiveButton.gameObject.SetActive(true);

            #region Warning Text
            // The checks run in priority order. A learnt ability shows the already-invested
            // message. An ability not yet unlocked shows the not-unlocked message and the
            // requirement hint. An ability in a destroyed region hides everything. A banned
            // ability shows the ban message. Each of these hides the button; only the final branch
            // leaves it visible.
            if (this._HasLearnt(_selectedIcon.ID))
            {
                NerfWarningText.SetActive(false);

                ActiveButton.gameObject.SetActive(false);
                this.requirementHintText.SetActive(false);
                MediaWarningText.SetActive(true);
                MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Already_Invested");
            }
            else if (!AbilityManager.Instance.UnlockedAbilities.Contains(_selectedIcon.ID))
            {
                NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                this.requirementHintText.SetActive(true);
                MediaWarningText.SetActive(true);
                MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_News_Investment_NotUnlock");
            }
            else if (WorldManager.Instance.GetRegionDictionary().ContainsKey(sd.BelongRegion) &&
                     WorldManager.Instance.GetRegionDictionary()[sd.BelongRegion].GetRegionDestroyed())
            {
                if(WorldManager.Instance.GetRegionDictionary().ContainsKey(sd.BelongRegion) &&
                       WorldManager.Instance.GetRegionDictionary()[sd.BelongRegion].GetRegionDestroyed()
                    )
                {
                    NerfWarningText.SetActive(false);
                    ActiveButton.gameObject.SetActive(false);
                    this.requirementHintText.SetActive(false);
                    MediaWarningText.SetActive(false);
                }
            }
            else if (ability.IsBan)
            {
                NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                this.requirementHintText.SetActive(false); 
                MediaWarningText.SetActive(true);
                MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_WorldReaction_Invest_Ban");
            }
            else
            {
                if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(_selectedIcon.ID))
                {
                    this.requirementHintText.SetActive(true);
                   
                }
                this.requirementHintText.SetActive(false);
                // The nerf warning shows when the ability has an entry in any of the world
                // reaction's price, carbon or profit modifier dictionaries.
                if (WorldManager.Instance.currentWorldReaction.abilityPriceModifierDic.ContainsKey(_selectedIcon.ID) ||
                   WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID) ||
                   WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID))
                {
                    NerfWarningText.SetActive(true);
                    
                    int originalCost = AbilityManager.Instance.GetOriginalCost(_selectedIcon.ID);
                    // The price-nerf marker appears only when the current cost is above the
                    // original, e.g. original 10 and current 15.
                    if (originalCost < cost)
                    {
                        nerf_price.SetActive(true);
                    }
                    else
                    {
                        nerf_price.SetActive(false);
                    }
                } else
                {
                    NerfWarningText.SetActive(false);
                    nerf_price.SetActive(false);
                }

                MediaWarningText.SetActive(false);
            }
            #endregion
        }
    }
}

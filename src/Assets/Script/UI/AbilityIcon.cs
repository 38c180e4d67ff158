/*
 * A Unity UI component for one ability slot in an ability panel. A click is forwarded to whichever
 * parent panel is assigned. RefreshDisplay reads ability state from AbilityManager,
 * StaticDataManager and the current world reaction in WorldManager, then picks the sprite,
 * visibility, clickability and badge objects. Update pulls a shared blend factor every frame to
 * colour-pulse the icon while its selection marker is active. PlayAbilityLearnAnim starts the
 * learn animations, and the next RefreshDisplay hides any that have finished.
 */
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Script.Utilities;
using Assets.Script.Data;

namespace Assets.Script.UI
{
    public class AbilityIcon : MonoBehaviour
    {
        /// <summary>
        /// Key used for AbilityManager.AbilityDictionary, the static AbilityCollectionStatic
        /// lookup, the learnt and unlocked sets and the world reaction tables, so it must be
        /// present in AbilityDictionary before RefreshDisplay runs.
        /// </summary>
        public int ID;
        public GameObject disasterPatern;
        public GameObject comboObj;
        public Image comboSkillImg;
        public GameObject RR_Sign;
        public GameObject RR_Condition_Sign;
        public Panel_AbilityMap Parent;
		public Panel_Leo ParentLeo;
        public Material GreyMaterial;
        public Image SelectedImg;
        public Image iconImg;
        public GameObject nerfObj;
        public Image LockImg;

        public GameObject redGlow;
        public GameObject blueGlow;
        public Animation ShowPopup;
        public GameObject AnimationContainer;

        public List<Animation> LearntAnimations;

        /// <summary>
        /// Start colour of the flash blend: when the blend factor is 0 the icon and selection image
        /// are tinted plain white.
        /// </summary>
        private Color basicColor = Color.white; 

        public void OnClick()
        {
            // Parent is checked first, so when both panels are assigned only Parent is told. When
            // neither is set, the click does nothing.
            if(Parent != null)
            {
                Parent.OnSelectAbility(this);
            }
            else if(ParentLeo != null)
            {
                ParentLeo.OnSelectAbility(this);
            }
        }
		
        // Use this for initialization
        public void Start()
        {

        }

        public void Update()
        {
            // Runs every frame, so the highlight colour follows the shared blend factor
            // continuously.
            _FlashAbilityIcon();
        }


        /// <summary>
        /// Hides the badge objects first, then applies exactly one of four states in priority
        /// order: the destroyed-region check, learnt, unlocked, and otherwise not yet available.
        /// Because badges start hidden on each call, a state only needs to switch on what it shows.
        /// </summary>
        public virtual void RefreshDisplay()
        {
            int iconId = AbilityManager.Instance.AbilityDictionary[ID].icon;
            AbilityCollectionStatic AbilityDetail = Singleton<StaticDataManager>.Instance.Get<AbilityCollectionStatic>(ID);

            // Hides learn animations that have stopped, while ones still running are left visible.
            this.DisablePlayedAnimation();

            RR_Condition_Sign.SetActive(false);
            RR_Sign.SetActive(false);
            LockImg.gameObject.SetActive(false);
            nerfObj.SetActive(false);
            disasterPatern.SetActive(false);

            // The states hide the icon through its CanvasGroup alpha rather than deactivating it,
            // so the image object is kept active here.
            if (!iconImg.gameObject.activeSelf)
            {
                iconImg.gameObject.SetActive(true);
            }

            // This test comes before the learnt check, so it wins even for learnt abilities: the
            // no-money sprite is shown, fully visible and clickable.
            if (AbilityManager.Instance.IsRefreshIconForDestroyedRegion(AbilityDetail, ID))
            {
                if (AbilityDetail.DisasterModify > 0)
                {
                    disasterPatern.SetActive(true);
                }

                iconImg.GetComponent<CanvasGroup>().alpha = 1;
                GetComponent<Button>().interactable = true;

                Sprite currentImg = AbilityManager.Instance.abilityIconNoMoney[iconId];
                iconImg.sprite = currentImg;
            }
            else if (AbilityManager.Instance.LearntAbilities.Contains(ID))
            {
                if (AbilityDetail.DisasterModify > 0)
                {
                    disasterPatern.SetActive(true);
                }

                iconImg.GetComponent<CanvasGroup>().alpha = 1;
                GetComponent<Button>().interactable = true;

                Sprite currentImg = AbilityManager.Instance.abilityIconLearn[iconId];
                iconImg.sprite = currentImg;

                // When the ability's ComboSkill is learnt too, the combo image shows that skill's
                // learnt sprite. The activeSelf guard plays the combo animation only when comboObj
                // is first switched on, not on every refresh.
                if (AbilityManager.Instance.LearntAbilities.Contains(AbilityDetail.ComboSkill))
                {
                    comboSkillImg.sprite = AbilityManager.Instance.abilityIconLearn[AbilityManager.Instance.AbilityDictionary[AbilityDetail.ComboSkill].icon];
                    if (!comboObj.activeSelf)
                    {
                        comboObj.SetActive(true);
                        comboObj.GetComponent<Animation>().Play();
                    }
                }
            }
            else if (AbilityManager.Instance.UnlockedAbilities.Contains(ID))
            {
                Sprite currentImg = null;

                // Unlocked but not learnt: the icon appearance is decided by region, required,
                // banned and affordability checks in that order.
                if (AbilityDetail.DisasterModify > 0)
                {
                    disasterPatern.SetActive(true);
                }
                else
                {
                    disasterPatern.SetActive(false);
                }

                // The nerf badge appears if any one of the three world-reaction modifier tables
                // has an entry for this ability.
                if (WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(ID) || WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(ID) || WorldManager.Instance.currentWorldReaction.abilityPriceModifierDic.ContainsKey(ID))
                {
                    nerfObj.SetActive(true);
                }
                else
                {
                    nerfObj.SetActive(false);
                }

                
                // The region gate only applies when unlockRegions holds at least one entry. A null
                // or empty list places no region limit on the ability.
                if (WorldManager.Instance.unlockRegions != null && WorldManager.Instance.unlockRegions.Count > 0)
                {
                    // If the ability's region is not unlocked, it is shown greyed with the
                    // no-money sprite and cannot be clicked. Leo-rumor or awareness-rumor types
                    // are hidden entirely when the map panel disallows them. The early return
                    // skips the required and banned checks.
                    if (!WorldManager.Instance.unlockRegions.Contains(AbilityDetail.BelongRegion))
                    {
                        // These hiding rules only take effect under a Panel_AbilityMap parent.
                        // When the icon sits under ParentLeo, Parent is null and the ability is
                        // shown normally.
                        if (((AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_LEO) || AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_SLOWDOWN_LEO) && Parent != null && !Parent.CanShowLeo)
                        {
                            GetComponent<Button>().interactable = false;
                            iconImg.GetComponent<CanvasGroup>().alpha = 0;
                        }
                        else
                        {
                            if (AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_AWARENESS && Parent != null && !Parent.CanShowAwareness)
                            {
                                GetComponent<Button>().interactable = false;
                                iconImg.GetComponent<CanvasGroup>().alpha = 0;
                            }
                            else
                            {
                                currentImg = AbilityManager.Instance.abilityIconNoMoney[iconId];
                                GetComponent<Button>().interactable = false;
                                iconImg.GetComponent<CanvasGroup>().alpha = 1;
                                iconImg.sprite = currentImg;
                            }
                        }

                        return;
                    }
                }

                // For an ability the world reaction requires, the RR badge is shown, and
                // CanGenerate picks the has-money or no-money sprite. The icon stays clickable
                // either way.
                if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(ID))
                {
                    RR_Sign.SetActive(true);

                    if (AbilityManager.Instance.CanGenerate(ID))
                    {
                        currentImg = AbilityManager.Instance.abilityIconHasMoney[iconId];
                    }
                    else
                    {
                        currentImg = AbilityManager.Instance.abilityIconNoMoney[iconId];
                    }

                    GetComponent<Button>().interactable = true;
                    iconImg.GetComponent<CanvasGroup>().alpha = 1;
                    iconImg.sprite = currentImg;
                }
                else if (WorldManager.Instance.currentWorldReaction.banAbilityDic.ContainsKey(ID)
                    && WorldManager.Instance.currentWorldReaction.banAbilityDic[ID] == true)
                {
                    LockImg.gameObject.SetActive(true);

                    currentImg = AbilityManager.Instance.abilityIconLearn[iconId];
                    GetComponent<Button>().interactable = true;
                    iconImg.GetComponent<CanvasGroup>().alpha = 1;
                    iconImg.sprite = currentImg;
                }
                else
                {

                    // The default unlocked case applies the same rumor-type hiding, then shows the
                    // has-money or no-money sprite according to CanGenerate. Both sprites leave
                    // the icon clickable.
                    if (((AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_LEO) || AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_SLOWDOWN_LEO) && Parent != null && !Parent.CanShowLeo)
                    {
                        GetComponent<Button>().interactable = false;
                        iconImg.GetComponent<CanvasGroup>().alpha = 0;
                    }
                    else
                    {
                        if (AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_AWARENESS && Parent != null && !Parent.CanShowAwareness)
                        {
                            GetComponent<Button>().interactable = false;
                            iconImg.GetComponent<CanvasGroup>().alpha = 0;
                        }
                        else
                        {
                            if (AbilityManager.Instance.CanGenerate(ID))
                            {
                                currentImg = AbilityManager.Instance.abilityIconHasMoney[iconId];
                                GetComponent<Button>().interactable = true;
                                iconImg.GetComponent<CanvasGroup>().alpha = 1;
                                iconImg.sprite = currentImg;
                            }
                            else
                            {
                                currentImg = AbilityManager.Instance.abilityIconNoMoney[iconId];
                                GetComponent<Button>().interactable = true;
                                iconImg.GetComponent<CanvasGroup>().alpha = 1;
                                iconImg.sprite = currentImg;
                            }
                        }
                    }
                }
            }
            else
            {
                // Neither learnt nor unlocked: a required ability keeps only its RR badge visible,
                // with the icon transparent but still clickable.
                if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(ID))
                {
                    RR_Sign.SetActive(true);
                    iconImg.GetComponent<CanvasGroup>().alpha = 0;
                    GetComponent<Button>().interactable = true;
                }
                else
                {

                    if (((AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_LEO) || AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_SLOWDOWN_LEO) && Parent != null && !Parent.CanShowLeo)
                    {
                        GetComponent<Button>().interactable = false;
                        iconImg.GetComponent<CanvasGroup>().alpha = 0;
                    }
                    else
                    {
                        if (AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_AWARENESS && Parent != null && !Parent.CanShowAwareness)
                        {
                            GetComponent<Button>().interactable = false;
                            iconImg.GetComponent<CanvasGroup>().alpha = 0;
                        }
                        else
                        {

                            // Other unavailable abilities are invisible and unclickable and show
                            // the condition badge, unless the rumor-type rule already hid them
                            // without a badge.
                            iconImg.GetComponent<CanvasGroup>().alpha = 0;
                            GetComponent<Button>().interactable = false;

                            RR_Condition_Sign.SetActive(true);
                        }
                    }
                }
                // The disaster pattern never shows in the not-yet-available state, whichever
                // sub-case ran.
                this.disasterPatern.SetActive(false);
            }
        }

        /// <summary>
        /// Activates and plays every learn animation. Each state is then rewound to time 0 at
        /// normal speed, so an animation that ran before restarts from its first frame.
        /// </summary>
        public void PlayAbilityLearnAnim()
        {
            foreach (Animation anim in LearntAnimations)
            {
                anim.gameObject.SetActive(true);

                anim.Play();
                foreach (AnimationState state in anim)
                {
                    state.time = 0;
                    state.speed = 1;
                }



            }
        }

        /// <summary>
        /// Counterpart to PlayAbilityLearnAnim, called at the start of RefreshDisplay: only
        /// animations that have stopped playing get their objects turned off.
        /// </summary>
        void DisablePlayedAnimation()
        {
            foreach (Animation anim in LearntAnimations)
            {
                if (!anim.isPlaying)
                {
                    anim.gameObject.SetActive(false);
                }
            }
        }
		
		/// <summary>
		/// The flash only runs while this object is assigned and active. Otherwise the icon keeps
		/// whatever colour it was last given.
		/// </summary>
		public GameObject selectedIcon;

		public void SetFlashAbilityIcon(float blendTime)
		{
			if (selectedIcon != null && selectedIcon.activeSelf)
			{
				// The absolute sine maps any blend time into 0 to 1. For example, a blend time of
				// π/2 gives 1, the full destination colour, and 0 or π gives 0, plain white.
				float blendTimeFactorForAbilityHighlight = (float)Mathf.Abs(Mathf.Sin(blendTime));
				Color dstColor = Color.white;
				// The destination colour depends on this ability's ID, and the Color.white
				// assignment above is always replaced by this call.
				dstColor = FormularUtils.GetFlashDstColorForAbilityUI(ID);

                Color tempColor = Color.Lerp(basicColor, dstColor, blendTimeFactorForAbilityHighlight);

                // The selection image and the icon get the same blended colour, so they pulse
                // together.
                SelectedImg.color = tempColor;
				iconImg.color = tempColor;
			}
		}
		private void _FlashAbilityIcon()
		{
			// The factor comes from WorldManager rather than a local timer, so every ability icon
			// pulses in step.
			float blendTime = WorldManager.Instance.GetBlendTimeFactorForHighlight();

			SetFlashAbilityIcon(blendTime);
		}

    }
}

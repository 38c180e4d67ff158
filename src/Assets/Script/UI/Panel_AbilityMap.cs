/*
 * Runs the ability map screen. It places one icon and one connector line per ability at positions
 * read from numbered children of a template node. The player can drag the map or click tabs to
 * move between six region pages, and the screen shows bars and a learn button for the selected
 * ability. Opening the panel rebuilds a per-region awareness table, applies the default unlocks,
 * picks a page and pauses the game. Learning goes through AbilityManager, adjusts the local table,
 * and refreshes icons, arrows, lines and the button. Closing may point the camera at the last
 * region that gained an ability. Initialize must run before any show, because it builds the
 * dictionaries, drag bounds and bar lists that every later method indexes.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Script.Localization;
using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    public class Panel_AbilityMap : UIPanelBase
    {
        public int defaultAbilityId = 107;
		public AbilityIcon PrefabIcon;
		public AbilityLine PrefabLine;
		/// <summary>
		/// Update copies MainPanel's local position onto this container every frame. Each icon's
		/// AnimationContainer is reparented here in Initialize, so icon effects follow drags and
		/// tweens while living outside MainPanel.
		/// </summary>
		public GameObject VfxContainer;
		
		public GameObject abilityTableBg;
		/// <summary>
		/// Each point is moved under MainPanel and hidden in Initialize, then copied into
		/// tab_center_list. Entry i stands for tab i + 1 when a drag tests which page is centred.
		/// </summary>
		public List<GameObject> tab_center_points;
		/// <summary>
		/// During a drag, the first tab whose centre point projects inside this object's rect
		/// becomes the current tab, without a tween.
		/// </summary>
		public GameObject centerObj;
		
		public GameObject IconNode;
		/// <summary>
		/// Indexed by AbilityUIStatic.UiPosition for any ability that has no numbered child under
		/// IconNode, so it needs at least as many entries as the largest UiPosition used.
		/// </summary>
		public List<Transform> IconTrans;
		/// <summary>
		/// Initialize reparents these under MainPanel, hides them and collects their AbilityArrow
		/// components into _arrowList, which _RefreshArrowDisplay then refreshes.
		/// </summary>
		public List<Transform> ArrowTrans;
		
		public Material GreyMaterial;
		
		public GameObject NerfWarningText;
		public GameObject MediaWarningText;
		
		/// <summary>
		/// Margin added beyond the extreme PanelPositions when the drag clamp is computed. For
		/// example, page x values of -800 and 800 with an offset of 20 give a clamp range of -820
		/// to 820.
		/// </summary>
		public float X_offset = 20f;
		public float Y_offset = 20f;
		
		public GameObject buffDebuffWarningObj;
		public Text buffDebuffWarningText;
		
		public GameObject requirementHintText;
		
		public Button ActiveButton;
		public Image FirstSelected;
		public Image SecondSelected;
		public Image ThirdSelected;
		public Image FourthSelected;
		public Image FifthSelected;
		public Image SixthSelected; 
		public GameObject MainPanel; 
		public Image ContinentImg;
		public Image ExportContinentImg;
		
		/// <summary>
		/// One resting local position per tab, read as PanelPositions[tab - 1]. OnShowPanel reaches
		/// tabs 1 to 6, so six entries are needed.
		/// </summary>
		[SerializeField] private List<Vector3> PanelPositions;
		/// <summary>
		/// Indexed by ImportRegionId - 1, so region 1 uses the first sprite.
		/// </summary>
		[SerializeField] protected List<Sprite> ContinentSprites;
		public Text TitleText;
		public Text DescriptionText;
		public Text DescriptionText2;
		public Text DFPText;
		
		public Text ButtonText_First;
		public Text ButtonText_Second;
		public Text ButtonText_Third;
		public Text ButtonText_Fourth;
		public Text ButtonText_Fifth;
		public Text ButtonText_Sixth;
		
		/// <summary>
		/// Set by _UpdateShowIconLimitation. When a flag turns true relative to its stored
		/// original, _PlayAnimation replays popups on the matching rumor icons.
		/// </summary>
		[HideInInspector]public bool CanShowLeo;
		[HideInInspector]public bool CanShowAwareness;
		
		/// <summary>
		/// Initialize looks up Bar_1 to Bar_8, so bar index i is the child Bar_(i+1). In this code,
		/// index 0 is profit, 1 carbon, 2 awareness, 3 rumor awareness, 4 Leo, 5 to 7 are the
		/// prevent-rise, disaster and research-reduce bars.
		/// </summary>
		protected int maxBarCount = 8;
		protected GameObject BarBackground_0_2;
		protected GameObject BarBackground_3_4;
        protected GameObject BarBackground_5_7;
		
		/// <summary>
		/// BarValueList and the lists below are appended only for bars that exist, yet later code
		/// indexes them by bar number. Every Bar_n child must therefore exist for the indices to
		/// match.
		/// </summary>
		[HideInInspector]public List<Transform> BarTransList;
		protected List<Image> BarValueList;
		protected List<Image> BarPValueList;
		protected List<Transform> BarAwarenessGrayTransList;
		protected List<Image> BarAwarenessGrayIconList;
		protected List<Image> BarAwarenessGrayFillAmountList;
		
		/// <summary>
		/// Keyed by ability ID and filled only in Initialize, for abilities that have a numbered
		/// child under IconNode. _LineDic holds the matching line for each such ID.
		/// </summary>
		protected Dictionary<int, AbilityIcon> _viewDic = new Dictionary<int, AbilityIcon>();
		protected Dictionary<int, AbilityLine> _LineDic = new Dictionary<int, AbilityLine>();
		protected List<AbilityArrow> _arrowList = new List<AbilityArrow>();
		
		private GameObject nerf_bar_1;
		private GameObject nerf_bar_2;
		protected GameObject nerf_price;
		
		/// <summary>
		/// Region IDs in first-insertion order, without duplicates. OnHidePanel reads the last
		/// entry to decide where to point the camera.
		/// </summary>
		private List<int> _lastLearnAbilityBelongRegionList = new List<int>();
		public List<int> LastLearnAbilityBelongRegionList 
		{
			get
			{
				return _lastLearnAbilityBelongRegionList;
			}
		}
		
		/// <summary>
		/// True only while OnShowPanel chooses the opening tab. OnClickTab skips the tab sound
		/// while it is set.
		/// </summary>
		private bool firstEnterPanel = false;
		protected Vector3 panelStartPosition;
		private Vector3 mouseStartPosition;
		/// <summary>
		/// One-based tab number, or -1 before any tab is chosen. It is also passed as a region ID
		/// to _ShowPageBars and the buff warning, so tab n is region n.
		/// </summary>
		protected int currentIndex = -1;
		
		[SerializeField]
		public Color deselectColor;
		[SerializeField]
		public Color normalColor;
		
		public Text PageNameText;
		
		protected AbilityIcon _selectedIcon;
		/// <summary>
		/// Panel-local awareness per region ID. It is rebuilt on every show and then raised or
		/// lowered by learning. Bars read it, and a missing region key throws, because the code
		/// uses the indexer.
		/// </summary>
		protected Dictionary<int, float> regionAwarenessDic = new Dictionary<int, float>();
		
		/// <summary>
		/// Maps an ability ID to the IconNode child whose "text" child parses to that ID. Icons and
		/// lines are placed at that child's local position.
		/// </summary>
		[HideInInspector]public Dictionary<int, Transform> iconTransDic = new Dictionary<int, Transform>();
		/// <summary>
		/// Abilities that _InitDefaultUnlockAbility generates, if they are not yet learnt, on every
		/// show.
		/// </summary>
		[SerializeField]
		protected List<int> initUnlockAbilityList;

        protected List<GameObject> tab_center_list;
        /// <summary>
        /// Drag clamp for MainPanel's local position, computed in Initialize from PanelPositions
        /// widened by X_offset and Y_offset.
        /// </summary>
        private float minLocalX;
        private float maxLocalX;
        private float minLocalY;
        private float maxLocalY;
        
        /// <summary>
        /// Marks and condition fill under bar 2. The _rumor fields below are the same objects under
        /// bar 3. UpdateWorldReactionMark drives both sets.
        /// </summary>
        private GameObject worldReactionMark;
        private GameObject copMark;
        private Image wCondtion;
        
        private GameObject worldReactionMark_rumor;
        private GameObject copMark_rumor;
        private Image wCondtion_rumor;
        
        /// <summary>
        /// The last values of CanShowLeo and CanShowAwareness that _PlayAnimation handled.
        /// OnHidePanel syncs them, so a state carried over into the next show does not replay
        /// popups.
        /// </summary>
        private bool originalShowLeo;
        private bool originalShowAwareness;
        
        public GameObject DebugActiveAll;

        /// <summary>
        /// Moves the container only when the positions differ, so effects stay over the icons while
        /// the map is dragged or tweened.
        /// </summary>
        private void Update()
        {
            if (VfxContainer.transform.localPosition != MainPanel.transform.localPosition)
            {
                VfxContainer.transform.localPosition = MainPanel.transform.localPosition;
            }
        }
		
		/// <summary>
		/// Polls for show-flag changes on the fixed timestep. _PlayAnimation returns at once when
		/// nothing changed.
		/// </summary>
		private void FixedUpdate()
		{
			_PlayAnimation();
		}
		
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Ability;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        /// <summary>
        /// The order here matters. The awareness table has to exist before _Reset, because the
        /// default unlocks add to its entries by key. The page is chosen before the final refresh,
        /// so bars use the right region.
        /// </summary>
        public override void OnShowPanel()
        {
            firstEnterPanel = true;
            regionAwarenessDic.Clear();
            // Each region starts at its research awareness plus its potential awareness, or 0 if
            // the region is destroyed. For example, 30 research and 10 potential give 40.
            foreach (var each in WorldManager.Instance.GetRegionDictionary())
            {
                float awareness = each.Value.GetRegionResearchAwarenessPoints();
                if (each.Value.GetRegionDestroyed())
                {
                    awareness = 0f;
                }
                else
                {
                    awareness += each.Value.PotentialAwareness;
                }
                regionAwarenessDic.Add(each.Key, awareness);
            }
            int index = -1;

            _Reset();
            _UpdateShowIconLimitation();

            index = 1;
            // ChooseIndex returns the selected region ID, or 0 when none is selected. A value
            // outside 1 to 6 matches no case below, so no tab is chosen and currentIndex keeps its
            // earlier value.
            index = ChooseIndex();
            
            
            if (index != -1)
            {
            // Snapping MainPanel to the page position first makes OnChooseTab's position check
            // equal, so no tween starts on open.
            switch (index)
            {
            case 1:
                MainPanel.transform.localPosition = PanelPositions[0];
                OnChooseTab(1, true);
                break;
            case 2:
                MainPanel.transform.localPosition = PanelPositions[1];
                OnChooseTab(2, true);
                break;
            case 3:
                MainPanel.transform.localPosition = PanelPositions[2];
                OnChooseTab(3, true);
                break;
            case 4:
                MainPanel.transform.localPosition = PanelPositions[3];
                OnChooseTab(4, true);
                break;
            case 5:
                MainPanel.transform.localPosition = PanelPositions[4];
                OnChooseTab(5, true);
                break;
            case 6:
                MainPanel.transform.localPosition = PanelPositions[5];
                OnChooseTab(6, true);
                break;
                }
            }
			
			firstEnterPanel = false;
            _UpdateShowIconLimitation();
            _RefreshAllDisplay();
            _UpdateActiveButton();
			
			// Cleared after _Reset, so regions recorded by the default unlocks are dropped. Only
			// abilities learned during this visit can steer the camera on hide.
			_lastLearnAbilityBelongRegionList.Clear();
			
			// This class returns StopGame, so opening pauses the game. The other branches matter
			// only for subclasses that override GetTimeType.
			switch (GetTimeType())
			{
			case UITimeType.StopGame:
				TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE); break;
            case UITimeType.StartGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START); break;
            case UITimeType.EndGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END); break;
			}
			if (null != DebugActiveAll)
			{
			    DebugActiveAll.SetActive(false);
			}
        }
		
		/// <summary>
		/// Syncing the stored flags makes the next _PlayAnimation see no change, unless the flags
		/// move again after the next show recomputes them.
		/// </summary>
		public override void OnHidePanel()
		{
            originalShowLeo = CanShowLeo;
            originalShowAwareness = CanShowAwareness;
			switch (GetTimeType())
            {
                case UITimeType.StopGame:
                    // The game resumes only when UIManager reports that no other open panel still
                    // needs time stopped.
                    if (!UIManager.Instance.NeedStopTime())
                    {
                        TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
                    }
                    break;
            }
			
			// Focuses on the region of the most recently added entry. The region ID must be a key
			// of the region dictionary.
			if (_lastLearnAbilityBelongRegionList.Count > 0)
			{
				Region region = WorldManager.Instance.GetRegionDictionary()[_lastLearnAbilityBelongRegionList[_lastLearnAbilityBelongRegionList.Count-1]];
				Vector3 pos = region.linkPointObject.transform.position;
				Vector2 screenPositionOfRegionLP = CameraControl.Instance.targetCamera.WorldToScreenPoint(pos);
			    Vector3 fromEarthCenterToCameraLocation = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
			    Vector3 fromEarthCenterToRegionLPLocation =
			        (region.linkPointObject.transform.position - CameraControl.Instance.EarthCenterPosition);
				// The angle is measured at the earth centre, between the camera container and the
				// region's link point.
				float angle = Vector3.Angle(fromEarthCenterToCameraLocation,fromEarthCenterToRegionLPLocation);
		        // Maps the current field of view linearly from MinSize to MaxSize onto 82 down to
		        // 67. For example, a value halfway between the two gives 74.5, and the angle limit
		        // below becomes 0.6 × 74.5 = 44.7 degrees.
		        float fieldOfView = 82f - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize)/(CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize)*15f;
				// The camera moves when the region is too far round the globe, or its projected
				// point lies more than 40 px beyond the left or right edge or 60 px below the
				// bottom. The top edge is not checked.
				if (angle > fieldOfView*0.6f ||
				    screenPositionOfRegionLP.x > Screen.width + 40f || 
				    screenPositionOfRegionLP.x < -40f ||
				    screenPositionOfRegionLP.y < -60f)
				{
				    CameraControl.Instance.SetCameraLookEarthPosition(region.linkPointObject.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
				}
				WorldManager.Instance.SetCurrentSelectRegion(region.regionId);
				WorldManager.Instance.WaitRoundForCalcUpLimitTemperature = true;
			}
		}
		
		/// <summary>
		/// Runs on every show. The awareness adjustments sit outside the not-learnt check, so they
		/// are applied to the freshly rebuilt table even for abilities that were learnt on an
		/// earlier visit.
		/// </summary>
		protected virtual void _InitDefaultUnlockAbility()
		{
			for (int i = 0; i < initUnlockAbilityList.Count; i++)
			{
				int abilityId = initUnlockAbilityList[i];
				LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilityId];
				if (!_HasLearnt(abilityId))
				{
					// The second argument is false here and true in ActiveAbility. That is the
					// only difference between a default unlock and a player learn at this call.
					AbilityManager.Instance.GenerateAbility(abilityId, false);
                    
				}
				if (_viewDic.ContainsKey(abilityId))
				{
					_InsertLastLearnAbilityByRegionId(abilityId);
				}
				
				switch (ability.skillType)
                {
                    case SkillType.PRODUCT:
	                    // Awareness is added only when the region has no prevent-rise entry, or
	                    // the entry's stopAwarenessTurn is 0 or less.
	                    if (!AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(ability.belongRegionId)
	                        || AbilityManager.Instance.LearntAwarenessPreventRise[ability.belongRegionId].stopAwarenessTurn <= 0)
	                    {
		                    regionAwarenessDic[ability.belongRegionId] += ability.awarenessTotal;
	                    }
                        break;
                    // Import/export abilities add their awareness to the import region, not the
                    // region that owns the ability.
                    case SkillType.IMPORT_EXPORT:
	                    if (!AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(ability.ImportRegionId)
	                        || AbilityManager.Instance.LearntAwarenessPreventRise[ability.ImportRegionId].stopAwarenessTurn <= 0)
	                    {
		                    regionAwarenessDic[ability.ImportRegionId] += ability.awarenessTotal;
	                    }
                        break;
                    case SkillType.RUMOR_AWARENESS:
                        // A rumor ability lowers awareness by the magnitude of its total, floored
                        // at 0. For example, 5 minus |-8| gives 0, not -3.
                        regionAwarenessDic[ability.belongRegionId] -= Mathf.Abs(ability.awarenessTotal);
                        if (regionAwarenessDic[ability.belongRegionId] < 0)
                            regionAwarenessDic[ability.belongRegionId] = 0;
                        break;
                }
                
				
			}
			// Refreshes only when something may have changed. OnShowPanel refreshes again
			// afterwards in any case.
			if (initUnlockAbilityList.Count > 0)
			{
			    _RefreshAllDisplay();
                _UpdateActiveButton();
			}
		}
		
		/// <summary>
		/// Learns every ability that is not yet learnt, one at a time through ActiveAbility. Each
		/// call refreshes all displays and the button.
		/// </summary>
		public void Debug_OnClickActiveAll()
		{
		    foreach (var deck in AbilityManager.Instance.AbilityDictionary)
		    {
		        int abilityId = deck.Key;
                if (AbilityManager.Instance.LearntAbilities.Contains(abilityId)) continue;
				ActiveAbility(abilityId);
			}
		}
		
		/// <summary>
		/// The click sound plays even when a tween blocks the action. _selectedIcon must be set,
		/// which holds whenever the button is visible, because _UpdateActiveButton hides it when
		/// nothing is selected.
		/// </summary>
		public virtual void OnClickActiveButton()
		{
            SoundManager.PlaySFX("ui_ingame_learn");
            if (IsAnimPlaying())
            {
                return;
            }
			
			ActiveAbility(_selectedIcon.ID);
		}
		
        /// <summary>
        /// Toggles the ability: it generates it if not learnt, otherwise degenerates it. It then
        /// plays the learn animation, records the region, adjusts local awareness by type and
        /// refreshes everything.
        /// </summary>
        private void ActiveAbility(int nAbilityId)
        {
            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[nAbilityId];
            InternalSoundManager.Instance.AddSkill(ability.ID);

	        if (!_HasLearnt(nAbilityId))
            {
                AbilityManager.Instance.GenerateAbility(nAbilityId, true);
            }
            else
            {
                AbilityManager.Instance.DegenerateAbility(nAbilityId);
            }
			
	        if (_viewDic.ContainsKey(nAbilityId))
			{
				_viewDic[nAbilityId].PlayAbilityLearnAnim();
				_InsertLastLearnAbilityByRegionId(nAbilityId);
			}
            switch (ability.skillType)
            {
                case SkillType.PRODUCT:
	                // Skips the awareness rise while the region's prevent countdown runs. This
	                // uses WorldManager's countdown check, not the dictionary test used by the
	                // default unlocks.
	                if (!WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
	                {
		                regionAwarenessDic[ability.belongRegionId] += ability.awarenessTotal;
	                }
                    break;
                case SkillType.IMPORT_EXPORT:
	                if (!WorldManager.Instance.IsInAwarenessPreventCountDown(ability.ImportRegionId))
	                {
		                regionAwarenessDic[ability.ImportRegionId] += ability.awarenessTotal;
	                }
                    break;
                case SkillType.RUMOR_AWARENESS:
                    regionAwarenessDic[ability.belongRegionId] -= Mathf.Abs(ability.awarenessTotal);
                    if (regionAwarenessDic[ability.belongRegionId] < 0)
                        regionAwarenessDic[ability.belongRegionId] = 0;
                    break;
                // Starts the region's countdown and announces it with an event. The bars then show
                // the gray overlay through IsInAwarenessPreventCountDown.
                case SkillType.AWARENESS_PREVENT_RISE:
                    WorldManager.Instance.CountDownAwarenessPrevent(ability.belongRegionId);
                    EventManager.Instance.DispatchEvent(new AwarenessCountDownBeginEventArgs(ability.belongRegionId));
                    break;
                // These types change nothing in the local awareness table. Their effect is read
                // from AbilityManager when the bars are drawn.
                case SkillType.AWARENESS_PREVENT_DISASTER:
                    break;
                case SkillType.AWARENESS_REDUCE:
                    break;
                default:
                    break;
            }
			
            _RefreshAllDisplay();
            _UpdateActiveButton();
        }

        /// <summary>
        /// Ignored while the panel tweens. The skill sound plays only when the panel rests within
        /// 0.01 of the current tab's position, and the currentIndex &gt; 0 guard keeps the index
        /// from reaching -1.
        /// </summary>
        public virtual void OnSelectAbility(AbilityIcon abilityIcon)
        {
            if (IsAnimPlaying())
            {
                return;
            }
            if (currentIndex > 0 && (MainPanel.transform.localPosition - PanelPositions [currentIndex - 1]).magnitude < 0.01f) {
                SoundManager.PlaySFX ("ui_ingame_skill");
            }
            
            // Deselecting first clears every mark and refreshes the button with no selection. The
            // chosen icon is then marked and the button refreshed again for it.
            _DeselectAllAbilities();
            abilityIcon.SelectedImg.gameObject.SetActive(true);
            _selectedIcon = abilityIcon;
            _UpdateActiveButton();
            // The title and both description lines come from the ability's AbilityUIStatic
            // localisation keys and replace the page texts set by _SetPageDefaultInfo.
            TitleText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocName);
            DescriptionText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocExplain);
            DescriptionText2.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocDescription);
        }

        /// <summary>
        /// Linear search over the icons. It returns null when the ability has no icon, which
        /// happens for abilities that had no numbered child in Initialize.
        /// </summary>
        public AbilityIcon OnGetAbilityIcon(int abilityId)
        {
            AbilityIcon temp = null;
            foreach (var icon in _viewDic.Values)
            {
                if (icon.ID == abilityId)
                {
                    temp = icon;
                    break;
                }
            }
			return temp;
        }

        /// <summary>
        /// Unlike the icon overload, the sound plays before the tween check, and the method returns
        /// null while animating. abilityId must have an icon, because the result of the search is
        /// dereferenced without a check.
        /// </summary>
        public AbilityIcon OnSelectAbility(int abilityId)
        {
            SoundManager.PlaySFX ("ui_ingame_skill");
            if (IsAnimPlaying())
            {
                return null;
            }
            AbilityIcon temp = null;
            foreach (var icon in _viewDic.Values)
            {
                if (icon.ID == abilityId)
                {
                    temp = icon;
                    break;
                }
            }
            _DeselectAllAbilities();
            temp.SelectedImg.gameObject.SetActive(true);
            _selectedIcon = temp;
            _UpdateActiveButton();
            TitleText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocName);
            DescriptionText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocExplain);
            DescriptionText2.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocDescription);
            return _selectedIcon;
        }

        /// <summary>
        /// Marks the ability map as opened, then returns the currently selected region ID.
        /// WorldManager's -1 for no selection becomes 0.
        /// </summary>
        protected virtual int ChooseIndex()
        {
            int index = 0;
            if (!WorldManager.Instance.hasOpenedAbility)
            {
                WorldManager.Instance.hasOpenedAbility = true;
            }
            if (WorldManager.Instance.GetCurrentSelectRegion() != -1)
            {
                index = WorldManager.Instance.GetCurrentSelectRegion();
            }
            return index;
        }

        /// <summary>
        /// Nothing happens unless a show flag differs from its stored value. Only a change to true
        /// plays popups; a change to false just updates the stored value at the end.
        /// </summary>
        private void _PlayAnimation()
        {
            if (CanShowLeo == originalShowLeo && CanShowAwareness == originalShowAwareness)
            {
                return;
            }
            foreach (AbilityIcon icon in _viewDic.Values)
            {
                // Toggling the Animation component off and on for every icon happens before the
                // type checks, so it applies even to icons that play no popup.
                icon.ShowPopup.enabled = false;
                icon.ShowPopup.enabled = true;
                if (CanShowLeo && CanShowLeo != originalShowLeo)
                {
                    if (AbilityManager.Instance.AbilityDictionary[icon.ID].skillType == SkillType.RUMOR_LEO
                        || AbilityManager.Instance.AbilityDictionary[icon.ID].skillType == SkillType.RUMOR_SLOWDOWN_LEO)
                    {
                        // Icons that are fully transparent or already mid-popup are skipped. The
                        // continue also skips the awareness check for that icon.
                        if (icon.iconImg.GetComponent<CanvasGroup>().alpha == 0f || icon.ShowPopup.isPlaying)
                        {
                            continue;
                        }
                        icon.ShowPopup.Play();
                        // Rewinds every clip state to time 0, so the popup starts from its first
                        // frame.
                        foreach (AnimationState state in icon.ShowPopup)
                        {
                            state.time = 0f;
                        }
                    }
                }
                if (CanShowAwareness && CanShowAwareness != originalShowAwareness
                    && AbilityManager.Instance.AbilityDictionary[icon.ID].skillType == SkillType.RUMOR_AWARENESS)
                {
                    if (icon.iconImg.GetComponent<CanvasGroup>().alpha == 0f || icon.ShowPopup.isPlaying)
                    {
                        continue;
                    }
                    icon.ShowPopup.Play();
                    foreach (AnimationState state in icon.ShowPopup)
                    {
                        state.time = 0f;
                    }
                }
            }
            originalShowLeo = CanShowLeo;
            originalShowAwareness = CanShowAwareness;
        }

        /// <summary>
        /// CanShowLeo is false only while Leo's MovingTimeLeft equals LeoMovingLimit.
        /// CanShowAwareness is false only when all three conditions hold: the skill was not
        /// unlocked at the start, the tutorial has not happened, and InitialBioccs is 0.
        /// </summary>
        private void _UpdateShowIconLimitation()
        {
            if (CharacterManager.Instance.Leo.MovingTimeLeft == CharacterManager.Instance.LeoMovingLimit)
            {
                CanShowLeo = false;
            }
            else
            {
                CanShowLeo = true;
            }
            if (!WorldManager.Instance.IsMedialSkillUnlockAtBegin()
                && !SequenceManager.Instance.IsCcsTutorialHappened
                && StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine).InitialBioccs == 0f)
            {
                CanShowAwareness = false;
            }
            else
            {
                CanShowAwareness = true;
            }
        }

        /// <summary>
        /// The close sound plays even when a running tween blocks closing.
        /// </summary>
        public void OnClickClose()
        {
            SoundManager.PlaySFX ("ui_close");
            if (IsAnimPlaying())
            {
                return;
            }
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }
		
		/// <summary>
		/// Ignored while MainPanel tweens. The chosen page always slides into place with a tween.
		/// </summary>
		public virtual void OnClickTab(int tabId)
		{
            if (IsAnimPlaying()) {
                return;
            }
            if (!firstEnterPanel) {
                SoundManager.PlaySFX ("ui_tab");
            }
            OnChooseTab(tabId, true);
		}
		
		/// <summary>
		/// Removing any running tween first lets a new tween or a drag take over. IsAnimPlaying
		/// tests for this component, so removing it also clears the busy state.
		/// </summary>
		public void OnChooseTab(int tabId, bool PlayAnimation = true)
		{
			if (MainPanel.GetComponent<iTween>() != null)
            {
                Destroy(MainPanel.GetComponent<iTween>());
            }
			currentIndex = tabId;
			_SetPageDefaultDisplay(PlayAnimation);
		}
		
        /// <summary>
        /// Records where the panel and the pointer were, so the drag offset is measured from the
        /// start of the gesture.
        /// </summary>
        protected virtual void OnPanelBgOnBeginDrag(PointerEventData data)
        {
            panelStartPosition = MainPanel.transform.localPosition;
            mouseStartPosition = Input.mousePosition;
        }
		
        protected virtual void OnPanelBgOnDrag(PointerEventData data)
        {
			// The raw mouse delta in screen pixels is added to the starting local position, then
			// clamped per axis. For example, a start x of 100, a mouse delta of 900 and a max of
			// 820 give 820.
			Vector3 pos = panelStartPosition + (Input.mousePosition - mouseStartPosition);
			if (pos.x < minLocalX)
			{
				pos.x = minLocalX;
			}
			if (pos.x > maxLocalX)
			{
				pos.x = maxLocalX;
			}
			if (pos.y < minLocalY)
			{
				pos.y = minLocalY;
			}
			if (pos.y > maxLocalY)
			{
				pos.y = maxLocalY;
			}
			MainPanel.transform.localPosition = pos;
			
			// The current tab is skipped, so only a different page centred under centerObj
			// switches tabs. The switch is done without a tween while the finger is still down.
			for (int i = 0; i < tab_center_list.Count; i++)
			{
				if (i == currentIndex - 1)
				{
					continue;
				}
				Vector2 update_center = UIManager.Instance.UICamera.WorldToScreenPoint(tab_center_list[i].transform.position);
				
				if(RectTransformUtility.RectangleContainsScreenPoint(centerObj.GetComponent<RectTransform>(), update_center, 
					UIManager.Instance.UICamera))
				{
					OnChooseTab(i + 1, false);
				}
			}
        }
		
        /// <summary>
        /// Choosing the current tab again with animation tweens the panel from wherever the drag
        /// left it to that page's resting position.
        /// </summary>
        protected virtual void OnPanelBgOnEndDrag(PointerEventData data)
        {
			OnChooseTab(currentIndex, true);
        }
		
        /// <summary>
        /// Reparenting the background, arrows, tab points, icons and lines under MainPanel makes
        /// them move together when MainPanel is dragged or tweened.
        /// </summary>
        public override void Initialize()
        {
			abilityTableBg.transform.SetParent(MainPanel.transform);
            abilityTableBg.transform.localPosition = abilityTableBg.transform.localPosition;
            abilityTableBg.transform.localScale = abilityTableBg.transform.localScale;
            abilityTableBg.SetActive(true);
			tab_center_list = new List<GameObject>();
			
			// A bound that is still 0 is replaced by the next position, so the first page position
			// seeds all four bounds. The offsets are added only after the loop.
			minLocalX = maxLocalX = minLocalY = maxLocalY = 0;
			foreach (Vector3 pos in PanelPositions)
			{
				if (minLocalX == 0 || pos.x < minLocalX)
				{
					minLocalX = pos.x;
				}
				if (maxLocalX == 0 || pos.x > maxLocalX)
				{
					maxLocalX = pos.x;
				}
				if (minLocalY == 0 || pos.y < minLocalY)
				{
					minLocalY = pos.y;
				}
				if (maxLocalY == 0 || pos.y > maxLocalY)
				{
					maxLocalY = pos.y;
				}
			}
			minLocalX -= X_offset;
			maxLocalX += X_offset;
			minLocalY -= Y_offset;
			maxLocalY += Y_offset;

            iconTransDic.Clear();
            if (ArrowTrans != null)
            {
                foreach (Transform arrowTrans in ArrowTrans)
                {
                    arrowTrans.SetParent(MainPanel.transform);
                    arrowTrans.localPosition = arrowTrans.localPosition;
                    arrowTrans.localScale = arrowTrans.localScale;
                    arrowTrans.gameObject.SetActive(false);
                    _arrowList.Add(arrowTrans.transform.GetComponent<AbilityArrow>());
                }
            }
			// Only children with a "text" child whose text parses as an integer are mapped. A
			// repeated ID throws from Dictionary.Add.
			for (int i = IconNode.transform.childCount, j = 0; j < i; j++)
			{
				Transform textTrans = IconNode.transform.GetChild(j).FindChild("text");
				if (null != textTrans)
				{
					Text text = textTrans.GetComponent<Text>();
					if (text.text != String.Empty)
					{
						int abilityId = -1;
						if (Int32.TryParse(text.text, out abilityId))
						{
							iconTransDic.Add(abilityId, IconNode.transform.GetChild(j));
						}
					}
				}
			}
			
			for (int i = 0; i < tab_center_points.Count; i++)
			{
				tab_center_points[i].transform.SetParent(MainPanel.transform);
				tab_center_points[i].transform.localPosition = tab_center_points[i].transform.localPosition;
				tab_center_points[i].transform.localScale = tab_center_points[i].transform.localScale;
				tab_center_points[i].SetActive(false);
				tab_center_list.Add(tab_center_points[i]);
			}
			
			// Each ability with a mapped child gets an icon and a line at that child's position.
			// Dragging an icon drags the whole map, because it forwards to the same handlers as
			// the background.
			foreach (BaseAbility ability in AbilityManager.Instance.AbilityDictionary.Values)
			{
				Transform tran = null;
				if (iconTransDic.ContainsKey(ability.ID))
				{
					tran = iconTransDic[ability.ID];
					AbilityIcon icon = Instantiate(PrefabIcon);
					icon.name = "AbilityIcon_" + ability.ID;
					icon.ID = ability.ID;
					icon.transform.SetParent(MainPanel.transform);
					icon.transform.localPosition = tran.localPosition;
					icon.transform.localScale = tran.localScale;
					InputListener.Get(icon.gameObject).onBeginDrag += OnPanelBgOnBeginDrag;
					InputListener.Get(icon.gameObject).onDrag +=  OnPanelBgOnDrag;
					InputListener.Get(icon.gameObject).onEndDrag += OnPanelBgOnEndDrag;
					AbilityLine line = Instantiate(PrefabLine);
					line.ID = ability.ID;
					line.transform.SetParent(MainPanel.transform);
					line.transform.localPosition = tran.localPosition;
					line.transform.localScale = Vector3.one;
					// Sibling index 0 draws the line behind every other child of MainPanel, so
					// icons sit on top of their lines.
					line.transform.SetSiblingIndex(0);
					icon.AnimationContainer.transform.SetParent(VfxContainer.transform);
					icon.Parent = this;
					line.Parent = this;
					line.Initialize();
					_viewDic.Add(icon.ID, icon);
					_LineDic.Add(line.ID, line);
				}
				else
				{
				    // Abilities without a numbered child get no icon or line, so the selection,
				    // refresh and animation loops never see them. A warning is logged instead.
				    int i = 0;
                    i = StaticDataManager.GetInstance().Get<AbilityUIStatic>(ability.ID).UiPosition;
                    tran = IconTrans[i];
				    Debug.LogWarningFormat("---this might cause something wrong with Transform Analyzing---ability id = {0}", ability.ID);
				}
				
			}

			// Each background is optional here. _ShowBarByIndex does not check them before
			// showing, however, so those children must exist once bars are displayed.
			Transform bgTran = transform.FindChild("RightContainer/BarContainer/img_bg_red");
			if (null != bgTran)
            {
                BarBackground_0_2 = bgTran.gameObject;
            }
			
			bgTran = transform.FindChild("RightContainer/BarContainer/img_bg_blue");
			if (null != bgTran)
            {
                BarBackground_3_4 = bgTran.gameObject;
            }
			
			bgTran = transform.FindChild("RightContainer/BarContainer/img_bg_blue2");
			if (null != bgTran)
            {
                BarBackground_5_7 = bgTran.gameObject;
            }
			
			//only pass 8 values
			BarTransList = new List<Transform>();
			BarValueList = new List<Image>();
			BarPValueList = new List<Image>();
			BarAwarenessGrayTransList = new List<Transform>();
			BarAwarenessGrayIconList = new List<Image>();
			BarAwarenessGrayFillAmountList = new List<Image>();
			// Every slot gets a BarTransList entry, even a null one, which keeps _HideAllBars'
			// loop over maxBarCount within range.
			for (int i = 0; i < maxBarCount; i++)
            {
				BarTransList.Add(transform.FindChild("RightContainer/BarContainer/Bar_" + (i+1).ToString()));
				
				if (BarTransList[i] != null)
				{
					BarValueList.Add(BarTransList[i].FindChild("barValue").GetComponent<Image>());
					BarPValueList.Add(BarTransList[i].FindChild("barPValue").GetComponent<Image>());
					Transform awarenessGrayTrans = BarTransList[i].FindChild("prgsbar_stop_awa_gray");
					BarAwarenessGrayTransList.Add(awarenessGrayTrans);
					if (null != awarenessGrayTrans)
					{
						BarAwarenessGrayFillAmountList.Add(awarenessGrayTrans.FindChild("barValue").GetComponent<Image>());
						BarAwarenessGrayIconList.Add(awarenessGrayTrans.FindChild("ico_awa_gray").GetComponent<Image>());
					}
					else
					{
						BarAwarenessGrayFillAmountList.Add(null);
						BarAwarenessGrayIconList.Add(null);
					}
				}
			}
			
			// These lookups require Bar_1 to Bar_4 and the button's nerfObj to exist. Bars 0 and 1
			// carry nerf markers, and bars 2 and 3 carry the reaction marks and condition fills.
			nerf_bar_1 = BarTransList[0].FindChild("nerfObj").gameObject;
			nerf_bar_2 = BarTransList[1].FindChild("nerfObj").gameObject;
			nerf_price = ActiveButton.transform.FindChild("nerfObj").gameObject;
			
			worldReactionMark = BarTransList[2].FindChild("WdReaction").gameObject;
			copMark = BarTransList[2].FindChild("COP").gameObject;
			wCondtion = BarTransList[2].FindChild("barValueCondition").GetComponent<Image>();
			
			worldReactionMark_rumor = BarTransList[3].FindChild("WdReaction").gameObject;
			copMark_rumor = BarTransList[3].FindChild("COP").gameObject;
			wCondtion_rumor = BarTransList[3].FindChild("barValueCondition").GetComponent<Image>();
        }

		/// <summary>
		/// Runs the default unlocks, then subscribes the background's drag events to the same
		/// handlers the icons use.
		/// </summary>
		private void _Reset()
        {
            _InitDefaultUnlockAbility();
		    InputListener.Get(abilityTableBg).onBeginDrag += OnPanelBgOnBeginDrag;
            InputListener.Get(abilityTableBg).onDrag += OnPanelBgOnDrag;
            InputListener.Get(abilityTableBg).onEndDrag += OnPanelBgOnEndDrag;
        }

        /// <summary>
        /// Turns all six tab buttons to their unselected look: marker hidden, text in
        /// deselectColor, shadow off. Each button text must carry a Shadow component.
        /// </summary>
        protected virtual void InitialButtonState()
        {
            FirstSelected.gameObject.SetActive(false);
            SecondSelected.gameObject.SetActive(false);
            ThirdSelected.gameObject.SetActive(false);
            FourthSelected.gameObject.SetActive(false);
            FifthSelected.gameObject.SetActive(false);
            SixthSelected.gameObject.SetActive(false);
            
            ButtonText_First.color = deselectColor;
            ButtonText_Second.color = deselectColor;
            ButtonText_Third.color = deselectColor;
            ButtonText_Fourth.color = deselectColor;
            ButtonText_Fifth.color = deselectColor;
            ButtonText_Sixth.color = deselectColor;
            
            Shadow[] shadows = new Shadow[6];
            shadows[0] = ButtonText_First.GetComponent<Shadow>();
            shadows[1] = ButtonText_Second.GetComponent<Shadow>();
            shadows[2] = ButtonText_Third.GetComponent<Shadow>();
            shadows[3] = ButtonText_Fourth.GetComponent<Shadow>();
            shadows[4] = ButtonText_Fifth.GetComponent<Shadow>();
            shadows[5] = ButtonText_Sixth.GetComponent<Shadow>();
            for (int i = 0; i < 6; i++) shadows[i].enabled = false;
        }
		
		/// <summary>
		/// The localisation keys end in the tab number, so tab 3 reads "LOC_Ability_Tab_Explain_3".
		/// DescriptionText2 is emptied, because only a selected ability fills it.
		/// </summary>
		protected virtual void _SetPageDefaultInfo()
		{
            TitleText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Explain_" + currentIndex);
            DescriptionText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Description_" + currentIndex);
            PageNameText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + currentIndex);
            DescriptionText2.text = string.Empty;
		}
		
        /// <summary>
        /// Clears the selection before the page text is set, so the page texts are not overwritten
        /// by an ability's. It resets all tab buttons and then highlights the current one.
        /// </summary>
        private void _SetPageDefaultDisplay(bool PlayAnimation = true)
        {
            
            _DeselectAllAbilities();
            
            _SetPageDefaultInfo();
            
            
            InitialButtonState();
            
            Shadow[] shadows = new Shadow[6];
            
            switch (currentIndex)
            {
                case 1:
                    FirstSelected.gameObject.SetActive(true);
                    ButtonText_First.color = Color.white;
                    shadows[0] = ButtonText_First.GetComponent<Shadow>();
                    shadows[0].enabled = true;
                    break;
                case 2:
                    SecondSelected.gameObject.SetActive(true);
                    ButtonText_Second.color = Color.white;
                    shadows[1] = ButtonText_Second.GetComponent<Shadow>();
                    shadows[1].enabled = true;
                    break;
                case 3:
                    ThirdSelected.gameObject.SetActive(true);
                    ButtonText_Third.color = Color.white;
                    shadows[2] = ButtonText_Third.GetComponent<Shadow>();
                    shadows[2].enabled = true;
                    break;
                case 4:
                    FourthSelected.gameObject.SetActive(true);
                    ButtonText_Fourth.color = Color.white;
                    shadows[3] = ButtonText_Fourth.GetComponent<Shadow>();
                    shadows[3].enabled = true;
                    break;
                case 5:
                    FifthSelected.gameObject.SetActive(true);
                    ButtonText_Fifth.color = Color.white;
                    shadows[4] = ButtonText_Fifth.GetComponent<Shadow>();
                    shadows[4].enabled = true;
                    break;
                case 6:
                    SixthSelected.gameObject.SetActive(true);
                    ButtonText_Sixth.color = Color.white;
                    shadows[5] = ButtonText_Sixth.GetComponent<Shadow>();
                    shadows[5].enabled = true;
                    break;
            }
			
			// The panel slides at a fixed speed only when animation is asked for and it is not
			// already in place. While the tween exists, IsAnimPlaying blocks clicks and selection.
			if(PlayAnimation && (MainPanel.transform.localPosition != PanelPositions[currentIndex - 1]))
			{
				iTween.MoveTo(MainPanel, iTween.Hash("position", PanelPositions[currentIndex - 1], 
				                                     "isLocal", true,
				                                     "speed", 3000f,
				                                     "easetype", iTween.EaseType.linear, 
				                                     "looptype", iTween.LoopType.none
				                                     ));
			}
			
            
            ContinentImg.gameObject.SetActive(false);
            ExportContinentImg.gameObject.SetActive(false);

			// The current tab number serves as the region ID for both calls.
			_UpdateBuffDebuffWarning(currentIndex);
			
			_ShowPageBars(currentIndex);
			
        }
        
        /// <summary>
        /// Hides the warning whenever it is shown. The region passed in does not change the
        /// outcome.
        /// </summary>
        private void _UpdateBuffDebuffWarning(int regionId)
        {
	        if (buffDebuffWarningObj.activeSelf)
	        {
		        buffDebuffWarningObj.SetActive(false);
	        }
        }
        
        /// <summary>
        /// The panel counts as busy for as long as an iTween component sits on MainPanel.
        /// </summary>
        public bool IsAnimPlaying()
		{
			if(MainPanel.GetComponent<iTween>() != null)
            {
                return true;
            }
			
			return false;
		}
		
		protected bool _HasLearnt(int abilityId)
		{
			return AbilityManager.Instance.LearntAbilities.Contains(abilityId);
		}
		
		/// <summary>
		/// With nothing selected, every bar is hidden. Because a tab change deselects first, a page
		/// change always ends with no bars shown.
		/// </summary>
		protected virtual void _ShowPageBars(int regionId)
        {
			if (_selectedIcon == null)
			{
				_ShowBarByIndex(null);
				return;
			}
			float carbonShow = 0f;
			float profitShow = 0f;
			// Profit and carbon are the sums of the product and import/export entries for the
			// region, scaled by AbilityMenuBarMax. For example, profit 30 + 20 over a max of 100
			// fills 0.5.
			if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(regionId))
			{
				carbonShow = AbilityManager.Instance.LearntProductAbilities[regionId].UICarbonShow;
				profitShow = AbilityManager.Instance.LearntProductAbilities[regionId].UIProfitShow;
			}
			if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(regionId))
			{
				carbonShow += AbilityManager.Instance.LearntImpExpAbilities[regionId].UICarbonShow;
				profitShow += AbilityManager.Instance.LearntImpExpAbilities[regionId].UIProfitShow;
			}
			_ShowBarByIndex(new List<int>(){0,1,2});
			BarValueList[0].fillAmount = (float)profitShow / WorldManager.Instance.AbilityMenuBarMax;
			BarValueList[1].fillAmount = (float)carbonShow / WorldManager.Instance.AbilityMenuBarMax;
			// The awareness bar is the local table value over MaxRegionAwareness, so regionId must
			// be a key of regionAwarenessDic.
			BarValueList[2].fillAmount = (float)regionAwarenessDic[regionId]/WorldManager.Instance.MaxRegionAwareness;
			BarPValueList[0].fillAmount = 0f;
			BarPValueList[1].fillAmount = 0f;
			BarPValueList[2].fillAmount = 0f;
			UpdateWorldReactionMark(regionId);
        }
		
		/// <summary>
		/// Both condition fills start at 0. For a region that is not destroyed, each active
		/// reaction may set them; later reactions in the list overwrite earlier ones.
		/// </summary>
		protected virtual void UpdateWorldReactionMark(int regionId)
		{
			Region region = WorldManager.Instance.GetRegionDictionary()[regionId];
			if (region.GetRegionDestroyed())
            {
                worldReactionMark.SetActive(false);
                copMark.SetActive(false);
                
                worldReactionMark_rumor.SetActive(false);
                copMark_rumor.SetActive(false);
                
                wCondtion.fillAmount = 0f;
                wCondtion_rumor.fillAmount = 0f;
            }
            else
            {
                worldReactionMark.SetActive(false);
                copMark.SetActive(false);
                
                worldReactionMark_rumor.SetActive(false);
                copMark_rumor.SetActive(false);
                
                wCondtion.fillAmount = 0f;
                wCondtion_rumor.fillAmount = 0f;
                
                for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
                {
                    WorldReactionData reaction = WorldManager.Instance.activeReactionList[i];
                    // completeAwareness is read as a percentage and capped at the bar's current
                    // fill. For example, 60 gives 0.6, but with bar 2 at 0.4 the fill becomes 0.4.
                    // The rumor fill is capped by bar 3 instead.
                    float val = (float)reaction.completeAwareness / 100f;
                    float val_rumor = (float)reaction.completeAwareness / 100f;
                    
                    if (val > BarValueList[2].fillAmount)
                        val = BarValueList[2].fillAmount;
                    
                    if (val_rumor > BarValueList[3].fillAmount)
                        val_rumor = BarValueList[3].fillAmount;

                    switch (reaction.type)
                    {
                        // A COP vote applies to every region. A government action applies only to
                        // its affected region; for any other region, the loop moves on to the next
                        // reaction.
                        case WorldReactionType.COP_VOTE:
                            wCondtion.fillAmount = val;
                            wCondtion_rumor.fillAmount = val_rumor;
                            break;
                        case WorldReactionType.GOVERNMENT_ACTION:
                            if (regionId != reaction.affectRegionId)
                                continue;
                            wCondtion.fillAmount = val;
                            wCondtion_rumor.fillAmount = val_rumor;
                            break;
                    }
                }
            }
		}

		/// <summary>
		/// Returns 0 when nothing is selected, so callers cannot tell this apart from an ability
		/// whose ID is 0.
		/// </summary>
		public int SelectedAbilityId()
        {
            if (_selectedIcon == null)
            {
                return 0;
            }
            return _selectedIcon.ID;
        }
        
        /// <summary>
        /// With no selection, it hides the button, warnings and hint, and shows the page bars,
        /// which are also hidden in that state. Otherwise it fills the bars for the ability's type,
        /// sets the button's state and cost, and picks one status message.
        /// </summary>
        protected virtual void _UpdateActiveButton()
        {
			if (_selectedIcon == null)
			{
                ActiveButton.gameObject.SetActive(false);
				
				MediaWarningText.SetActive(false);
				NerfWarningText.SetActive(false);
				
				requirementHintText.SetActive(false);
				
				_ShowPageBars(currentIndex);
                
				return;
			}
			
			bool enableState = false;
			
			LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];
            AbilityCollectionStatic abilityStatic = StaticDataManager.Instance.Get<AbilityCollectionStatic>(_selectedIcon.ID);
            Region region = WorldManager.Instance.GetRegionDictionary()[ability.belongRegionId];
			
			float carbonShow = 0f;
            float profitShow = 0f;
            float awarenessRatio = 0f;
			
            // For import/export abilities, the second continent image shows the import region's
            // sprite.
            if (ability.skillType != SkillType.IMPORT_EXPORT)
            {
                ExportContinentImg.gameObject.SetActive(false);
            }
            else
            {
                ExportContinentImg.gameObject.SetActive(true);
				Sprite temp = ContinentSprites[ability.ImportRegionId - 1];
				ExportContinentImg.sprite = temp;
            }

            // Import/export abilities read profit, carbon and awareness from their import region.
            // Every other type reads them from the region that owns the ability.
            if (ability.skillType == SkillType.IMPORT_EXPORT)
            {
                if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(ability.ImportRegionId))
                {
                    carbonShow = AbilityManager.Instance.LearntProductAbilities[ability.ImportRegionId].UICarbonShow;
                    profitShow = AbilityManager.Instance.LearntProductAbilities[ability.ImportRegionId].UIProfitShow;
                }
                if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(ability.ImportRegionId))
                {
                    carbonShow += AbilityManager.Instance.LearntImpExpAbilities[ability.ImportRegionId].UICarbonShow;
                    profitShow += AbilityManager.Instance.LearntImpExpAbilities[ability.ImportRegionId].UIProfitShow;
                }
				
                awarenessRatio = (float)regionAwarenessDic[ability.ImportRegionId] / WorldManager.Instance.MaxRegionAwareness;
			}
			else
            {
                if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(ability.belongRegionId))
                {
                    carbonShow = AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].UICarbonShow;
                    profitShow = AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].UIProfitShow;
                }
                if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(ability.belongRegionId))
                {
                    carbonShow += AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].UICarbonShow;
                    profitShow += AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].UIProfitShow;
                }
				
                awarenessRatio = (float)regionAwarenessDic[ability.belongRegionId]/WorldManager.Instance.MaxRegionAwareness;
			}
			
			int index = -1;
			
			switch (ability.skillType)
			{
				// Bar 5 shows current awareness. Before learning, the gray overlay restarts its
				// animation from the first frame with a full icon. After learning, the overlay
				// shows only while the countdown runs, with the icon filled to the countdown
				// percentage.
				case SkillType.AWARENESS_PREVENT_RISE:
					index = 5;
					_ShowBarByIndex(new List<int>(){5});
					BarValueList[index].fillAmount = awarenessRatio;
					BarPValueList[index].fillAmount = 0f;
                    BarAwarenessGrayFillAmountList[index].fillAmount = awarenessRatio;
					if (!_HasLearnt(_selectedIcon.ID))
                    {
						BarAwarenessGrayTransList[index].gameObject.SetActive(true);
						BarAwarenessGrayTransList[index].GetComponent<CanvasGroup>().alpha = 1;
						BarAwarenessGrayTransList[index].GetComponent<Animator>().enabled = true;
						BarAwarenessGrayTransList[index].GetComponent<Animator>().Play(0,-1,0f);
						BarAwarenessGrayIconList[index].fillAmount = 1f;
						BarAwarenessGrayFillAmountList[index].fillAmount = 0f;
                    }
                    else
                    {
						if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                        {
							BarAwarenessGrayTransList[index].gameObject.SetActive(true);
							BarAwarenessGrayTransList[index].GetComponent<CanvasGroup>().alpha = 1f;
							BarAwarenessGrayTransList[index].GetComponent<Animator>().enabled = false;
							BarAwarenessGrayIconList[index].fillAmount = WorldManager.Instance.GetCountDownPercentForAwareness(ability.belongRegionId);
							BarAwarenessGrayFillAmountList[index].fillAmount = 0f;
                        }
                        else
                        {
							BarAwarenessGrayTransList[index].gameObject.SetActive(false);
                        }
                    }
					break;
				case SkillType.AWARENESS_PREVENT_DISASTER:
					index = 6;
					_ShowBarByIndex(new List<int>(){6});
					
					// Bar 6 shows 1 minus the learnt disaster reduction. Before learning, the
					// preview keeps the current level and the value includes this ability's
					// reduction. For example, 0.2 learnt plus 0.1 from this ability gives a
					// preview of 0.8 and a value of 0.7.
					float disasterReduce = 0f;
                    if(AbilityManager.Instance.LearntAwarenessPreventDisaster.ContainsKey(ability.belongRegionId))
                    {
                        disasterReduce = AbilityManager.Instance.LearntAwarenessPreventDisaster[ability.belongRegionId].disasterAwarenessReduce;
                    }
					
					if (!_HasLearnt(_selectedIcon.ID))
                    {
						BarPValueList[index].fillAmount = 1f - disasterReduce;
                        disasterReduce += abilityStatic.ReduceDisasterAwareness;
                    }
                    else
                    {
						BarPValueList[index].fillAmount = 0f;
                    }
					BarValueList[index].fillAmount = 1f - disasterReduce;
					break;
				case SkillType.AWARENESS_REDUCE:
					index = 7;
					_ShowBarByIndex(new List<int>(){7});
					
                    // Same scheme as the disaster bar, but using the research awareness reduction
                    // and the ability's ResearchReduce.
                    float researchReduce = 0f;
                    if(AbilityManager.Instance.LearntAwarenessReduce.ContainsKey(ability.belongRegionId))
                    {
                        researchReduce = AbilityManager.Instance.LearntAwarenessReduce[ability.belongRegionId].researchAwarenessReduce;
                    }
					
                    if (!_HasLearnt(_selectedIcon.ID))
                    {
						BarPValueList[index].fillAmount = 1f - researchReduce;
                        researchReduce += abilityStatic.ResearchReduce;
                    }
                    else
                    {
						BarPValueList[index].fillAmount = 0f;
                    }
					BarValueList[index].fillAmount = 1f - researchReduce;
					break;
                case SkillType.PRODUCT:
					_ShowBarByIndex(new List<int>(){0,1,2});
					BarValueList[0].fillAmount = (float)profitShow / WorldManager.Instance.AbilityMenuBarMax;
					BarValueList[1].fillAmount = (float)carbonShow / WorldManager.Instance.AbilityMenuBarMax;
					BarValueList[2].fillAmount = awarenessRatio;
                    // The nerf markers on bars 0 and 1 show when the current world reaction
                    // carries a profit or carbon modifier for this ability.
                    if (WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_1.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_1.SetActive(false);
                    }
                    if (WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_2.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_2.SetActive(false);
                    }

                    // Before learning, each preview bar is the current fill plus this ability's
                    // static share. For example, a 0.5 profit fill plus ProfitShow 20 over a max
                    // of 100 gives a preview of 0.7. Once learnt, the previews are cleared.
                    if (!_HasLearnt(_selectedIcon.ID))
                    {
	                    BarPValueList[0].fillAmount = BarValueList[0].fillAmount + (float) abilityStatic.ProfitShow/WorldManager.Instance.AbilityMenuBarMax;
	                    BarPValueList[1].fillAmount = BarValueList[1].fillAmount + (float) abilityStatic.CarbonShow/WorldManager.Instance.AbilityMenuBarMax;
	                    BarPValueList[2].fillAmount = BarValueList[2].fillAmount + (float) (abilityStatic.AwarenessTotal)/WorldManager.Instance.MaxRegionAwareness;
                    }
                    else
                    {
	                    BarPValueList[0].fillAmount = 0f;
	                    BarPValueList[1].fillAmount = 0f;
	                    BarPValueList[2].fillAmount = 0f;
                    }

                    // The gray awareness overlay on bar 2 appears while the region's prevent
                    // countdown runs. Its fill uses the default awareness of 0, so only the
                    // countdown icon shows progress.
                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                    {
                        _DisplayGrayAwarnessBar(true, 2, ability.belongRegionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 2);
                    }
					UpdateWorldReactionMark(ability.belongRegionId);
					break;
                // Same as the product case, except that the nerf checks still use this ability's
                // ID while the countdown and reaction marks use the import region.
                case SkillType.IMPORT_EXPORT:
					_ShowBarByIndex(new List<int>(){0,1,2});
					BarValueList[0].fillAmount = (float)profitShow /WorldManager.Instance.AbilityMenuBarMax;
					BarValueList[1].fillAmount = (float)carbonShow /WorldManager.Instance.AbilityMenuBarMax;
					BarValueList[2].fillAmount = awarenessRatio;
					if (WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_1.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_1.SetActive(false);
                    }
                    if (WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_2.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_2.SetActive(false);
                    }

                    if (!_HasLearnt(_selectedIcon.ID))
                    {
	                    BarPValueList[0].fillAmount = BarValueList[0].fillAmount + (float) abilityStatic.ProfitShow/WorldManager.Instance.AbilityMenuBarMax;
	                    BarPValueList[1].fillAmount = BarValueList[1].fillAmount + (float) abilityStatic.CarbonShow/WorldManager.Instance.AbilityMenuBarMax;
	                    BarPValueList[2].fillAmount = BarValueList[2].fillAmount + (float) (abilityStatic.AwarenessTotal)/WorldManager.Instance.MaxRegionAwareness;
                    }
                    else
                    {
	                    BarPValueList[0].fillAmount = 0f;
	                    BarPValueList[1].fillAmount = 0f;
	                    BarPValueList[2].fillAmount = 0f;
                    }
                    
                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.ImportRegionId))
                    {
                        _DisplayGrayAwarnessBar(true, 2, ability.ImportRegionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 2);
                    }
					UpdateWorldReactionMark(ability.ImportRegionId);
					break;
                case SkillType.RUMOR_AWARENESS:
					_ShowBarByIndex(new List<int>(){3});
					
					// Before learning, the preview keeps the current awareness and the value shows
					// it after the drop. For example, 50 minus |10| over a max of 100 gives a
					// value of 0.4 under a preview of 0.5.
					bool destroyed = region.GetRegionDestroyed();
					if (destroyed)
                    {
						BarPValueList[3].fillAmount = 0f;
						BarValueList[3].fillAmount = 0f;
                    }
					else if (!_HasLearnt(_selectedIcon.ID))
                    {
						BarPValueList[3].fillAmount = awarenessRatio;
						BarValueList[3].fillAmount = (regionAwarenessDic[ability.belongRegionId] - Mathf.Abs(ability.awarenessTotal))/WorldManager.Instance.MaxRegionAwareness;
                    }
                    else
                    {
						BarPValueList[3].fillAmount = 0f;
						BarValueList[3].fillAmount = awarenessRatio;
                    }
					
                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                    {
                        _DisplayGrayAwarnessBar(true, 3, ability.belongRegionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 3);
                    }
					UpdateWorldReactionMark(ability.belongRegionId);
                    break;
                case SkillType.RUMOR_LEO:
					_ShowBarByIndex(new List<int>(){4});
					
                    // The learnt Leo reduction comes from the region's entry, or is 0 if there is
                    // none. Phase 0 gives zero for both terms. Phases 1 to 3 scale their base
                    // values by PM_LeoSpeedNewsModifier and subtract the reduction weighted by the
                    // UI-show factors.
                    float leoReduce = 0f;
                    if (AbilityManager.Instance.LearntRumorLeoAbilities.ContainsKey(region.regionId))
                    {
                        leoReduce = AbilityManager.Instance.LearntRumorLeoAbilities[region.regionId].leoReduce;
                    }
                    GlobalTableStatic global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
                    float carbon = 0f;
                    float awarenessValue = 0f;
                    switch (WorldManager.Instance.PM_LeoCurrentPhase)
                    {
                        case 0:
                            carbon = 0;
                            awarenessValue = 0;
                            break;
                        case 1:
                            carbon = global.LeoDecreaseCarbonP1 * (WorldManager.Instance.PM_LeoSpeedNewsModifier) - leoReduce * global.LeoCarbonUiShow;
                            awarenessValue = global.LeoIncreaseResearchAwarenessP1 * (WorldManager.Instance.PM_LeoSpeedNewsModifier) - leoReduce * global.LeoAwarenessUiShow;
                            break;
                        case 2:
                            carbon = global.LeoDecreaseCarbonP2 * (WorldManager.Instance.PM_LeoSpeedNewsModifier) - leoReduce * global.LeoCarbonUiShow;
                            awarenessValue = global.LeoIncreaseResearchAwarenessP2 * (WorldManager.Instance.PM_LeoSpeedNewsModifier) - leoReduce * global.LeoAwarenessUiShow;
                            break;
                        case 3:
                            carbon = global.LeoDecreaseCarbonP3 * (WorldManager.Instance.PM_LeoSpeedNewsModifier) - leoReduce * global.LeoCarbonUiShow;
                            awarenessValue = global.LeoIncreaseResearchAwarenessP3 * (WorldManager.Instance.PM_LeoSpeedNewsModifier) - leoReduce * global.LeoAwarenessUiShow;
                            break;
                    }
                    // The bar is the mean of the two terms, each scaled by its UI-show factor. For
                    // example, 0.6 and 0.4 give 0.5. Before learning, the value drops by this
                    // ability's leoReduce under a preview at the current level.
                    float leoValue = (awarenessValue/ global.LeoAwarenessUiShow + carbon / global.LeoCarbonUiShow) /2;
                    if (!_HasLearnt(_selectedIcon.ID))
                    {
						BarPValueList[4].fillAmount = leoValue;
						BarValueList[4].fillAmount = leoValue - ability.leoReduce;
                    }
                    else
                    {
						BarPValueList[4].fillAmount = 0;
						BarValueList[4].fillAmount = leoValue;
                    }
					
                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(region.regionId))
                    {
                        _DisplayGrayAwarnessBar(true, 4, region.regionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 4);
                    }
                    break;
                case SkillType.RUMOR_SLOWDOWN_LEO:
					_ShowBarByIndex(null);
                    break;
            }
			
			
			
            // A learnt ability is judged by CanDegenerate and any other ability by CanGenerate.
            // The result sets interactability and the text colours.
            if (!_HasLearnt(_selectedIcon.ID))
            {
                enableState = AbilityManager.Instance.CanGenerate(_selectedIcon.ID);
            }
            else
            {
                enableState = AbilityManager.Instance.CanDegenerate(_selectedIcon.ID);
            }
			
            ActiveButton.interactable = enableState;
			
			// ActiveButton must be assigned a UIActiveButton, because the cast result is used
			// without a null check.
			UIActiveButton uiActiveButton = ActiveButton as UIActiveButton;
			
			if (enableState)
			{
                uiActiveButton.CostText.color = Color.white;
                uiActiveButton.Text.color = Color.white;
                uiActiveButton.DarkForceIcon.color = Color.white;
			}
			else
			{
				uiActiveButton.CostText.color = new Color(256, 0, 0, 0.5f);
                uiActiveButton.Text.color = Color.gray;
                uiActiveButton.DarkForceIcon.color = Color.gray;
            }
			if (!_HasLearnt(_selectedIcon.ID))
            {
                uiActiveButton.Text.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Learn");
            }
			
			// The cost is shown without its sign, so -15 and 15 both show "15".
			int actual_cost = AbilityManager.Instance.GetCost(_selectedIcon.ID);
            uiActiveButton.CostText.text = (Math.Abs(actual_cost)).ToString();
			
            ActiveButton.gameObject.SetActive(true);
			
			// The status checks run in order, and the first match wins: already learnt, not
			// unlocked, owning region destroyed, banned, and otherwise available. Only the
			// available case keeps the button visible and may show nerf warnings.
			if (_HasLearnt(_selectedIcon.ID))
			{
				NerfWarningText.SetActive(false);
				ActiveButton.gameObject.SetActive(false);
				requirementHintText.SetActive(false);
				MediaWarningText.SetActive(true);
				MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Already_Invested");
			}
			else if(!AbilityManager.Instance.UnlockedAbilities.Contains(_selectedIcon.ID))
			{
				NerfWarningText.SetActive(false);
				ActiveButton.gameObject.SetActive(false);
				requirementHintText.SetActive(true);
				MediaWarningText.SetActive(true);
				MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_News_Investment_NotUnlock");
			}
			else if (AbilityManager.Instance.UnlockedAbilities.Contains(_selectedIcon.ID) 
                && WorldManager.Instance.GetRegionDictionary()[abilityStatic.BelongRegion].GetRegionDestroyed())
			{
				NerfWarningText.SetActive(false);
				ActiveButton.gameObject.SetActive(false);
				requirementHintText.SetActive(false);
				MediaWarningText.SetActive(false);
			}
			else if (ability.IsBan)
			{
				NerfWarningText.SetActive(false);
				ActiveButton.gameObject.SetActive(false);
				requirementHintText.SetActive(false);
				MediaWarningText.SetActive(true);
				MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_WorldReaction_Invest_Ban");
			}
			else
			{
				if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(_selectedIcon.ID))
				{
					requirementHintText.SetActive(true);
				}
				requirementHintText.SetActive(false);
				if(WorldManager.Instance.currentWorldReaction.abilityPriceModifierDic.ContainsKey(_selectedIcon.ID)  
                    || WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID)
                    || WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID)
                    )
				{
					// The price nerf marker shows only when the current cost is higher than the
					// original cost.
					NerfWarningText.SetActive(true);
					int original_cost = AbilityManager.Instance.GetOriginalCost(_selectedIcon.ID);
					if (original_cost < actual_cost)
					{
						nerf_price.SetActive(true);
					}
					else
					{
						nerf_price.SetActive(false);
					}
				}
				else
				{
					NerfWarningText.SetActive(false);
					nerf_price.SetActive(false);
				}
				MediaWarningText.SetActive(false);
			}
        }
		
		/// <summary>
		/// Clears the flash and selection mark on every icon, drops the selection, and refreshes
		/// the button, which with no selection also hides the bars.
		/// </summary>
		private void _DeselectAllAbilities()
        {
            foreach (var icon in _viewDic.Values)
            {
                icon.SetFlashAbilityIcon(0f);
                icon.SelectedImg.gameObject.SetActive(false);
            }
            _selectedIcon = null;
            _UpdateActiveButton();
        }
		
        /// <summary>
        /// Does nothing for a bar index without an overlay. When shown, the fill takes the given
        /// awareness (0 by default) and the icon takes the countdown percentage of regionId.
        /// </summary>
        protected void _DisplayGrayAwarnessBar(bool isShow, int barIndex, int regionId = 0, float awareness = 0f)
        {
            if (BarAwarenessGrayTransList.Count > barIndex 
                && BarAwarenessGrayTransList[barIndex] != null)
            {
                if (isShow)
                {
                    BarAwarenessGrayFillAmountList[barIndex].fillAmount = awareness;
                    BarAwarenessGrayIconList[barIndex].fillAmount =
                        WorldManager.Instance.GetCountDownPercentForAwareness(regionId);
                }
                BarAwarenessGrayTransList[barIndex].gameObject.SetActive(isShow);
            }
        }
		
        /// <summary>
        /// Hides everything first, so only the listed bars remain, and null or empty leaves all
        /// bars hidden. Backgrounds follow groups: 0 and 1 use the first, 2 to 4 the second, and 5
        /// to 7 the third. For example, {0,1,2} shows the first two backgrounds.
        /// </summary>
        protected void _ShowBarByIndex(List<int> indexList)
        {
			_HideAllBars();
			_HideAllBarBackground();
			if (indexList != null && indexList.Count > 0)
			{
				for (int i = 0; i < indexList.Count; i++)
				{
					if (BarTransList.Count > indexList[i] 
						&& BarTransList[indexList[i]] != null)
						BarTransList[indexList[i]].gameObject.SetActive(true);
				}
				
				if (indexList.Contains(0) || indexList.Contains(1))
				{
					BarBackground_0_2.SetActive(true);
				}
				if (indexList.Contains(2) || indexList.Contains(3) || indexList.Contains(4))
				{
					BarBackground_3_4.SetActive(true);
				}
				if (indexList.Contains(5) || indexList.Contains(6) || indexList.Contains(7))
				{
					BarBackground_5_7.SetActive(true);
				}
			}
        }
		
		protected void _HideAllBars()
        {
            for (int i = 0; i < maxBarCount; i++)
            {
				if (BarTransList[i] != null)
					BarTransList[i].gameObject.SetActive(false);
            }
        }
		
		protected void _HideAllBarBackground()
        {
			if (BarBackground_0_2 != null)
                BarBackground_0_2.SetActive(false);
			if (BarBackground_3_4 != null)
                BarBackground_3_4.SetActive(false);
			if (BarBackground_5_7 != null)
                BarBackground_5_7.SetActive(false);
        }
		
		/// <summary>
		/// Refreshes icons, then arrows, then lines, and shows the current dark force points as
		/// plain text.
		/// </summary>
		protected virtual void _RefreshAllDisplay()
        {
            _RefreshIconDisplay();
			_RefreshArrowDisplay();
			_RefreshLineDisplay();
            DFPText.text = DarkForceManager.Instance.DarkForcePoints.ToString();
        }
		
		protected virtual void _RefreshIconDisplay()
        {
			foreach (AbilityIcon icon in _viewDic.Values)
			{
				icon.RefreshDisplay();
			}
        }
		
        protected void _RefreshLineDisplay()
        {
            foreach (var line in _LineDic.Values)
            {
                line.RefreshDisplay();
            }
        }

        protected void _RefreshArrowDisplay()
        {
            foreach (var arrow in _arrowList)
            {
                arrow.RefreshDisplay();
            }
        }
		
		/// <summary>
		/// A region already in the list keeps its original position. Learning in regions 2, then 5,
		/// then 2 again leaves [2, 5], so the camera goes to region 5 on hide.
		/// </summary>
		protected virtual void _InsertLastLearnAbilityByRegionId(int iconId)
		{
			int regionId = AbilityManager.Instance.AbilityDictionary[iconId].belongRegionId;
			if (!_lastLearnAbilityBelongRegionList.Contains(regionId))
			{
				_lastLearnAbilityBelongRegionList.Add(regionId);
			}
		}
    }
}

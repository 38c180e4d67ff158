/*
 * Drives the in-game heads-up display: the temperature thermometer and its phase tags, the
 * awareness bar for the selected region or the whole world, the carbon-capture (CCS) progress bar,
 * the cities-remaining or coin counter, the time controls, scrolling and breaking news, and
 * several toggleable description panels. OnShowPanel resolves child objects, builds lookups and
 * subscribes to EventManager events, and OnHidePanel removes those same subscriptions. Update
 * animates the buffer bar and the news ticker every frame. FixedUpdate does the heavier refresh,
 * throttled to every other step while the camera is still, and hands once-per-game-time work to
 * _UpdatePerPeriod. Other systems push state in through public calls such as the disaster precast,
 * buffer-bar, coin-effect and news methods.
 */
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using Assets.Script.Utilities;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
	/// <summary>
	/// Cached table rows, child lookups and animation state are filled in OnShowPanel, so most
	/// members assume that method has already run.
	/// </summary>
	public class Panel_InGameHUD : UIPanelBase
	{
		public bool forNewLayout;

		[SerializeField]
		private Image disasterCoolDown;

		public GameObject CCS_panel;
		public GameObject CCS_arrow;
		
		public GameObject awareness_panel;
		public GameObject awareness_arrow;
		public GameObject disaster_arrow;
		public Animation bigWheelAnim;
		public Animation smallWheelAnim;
		public Animation ccsWheelAnim;
		public GameObject ccsWheelObject;

		public GameObject tutorialHint;

		public GameObject descriptionCCPPanel;
		public GameObject descriptionCCPPanel_Tutorial;
		public Text CCPPanelTitle;
		public List<DescriptionPanelCCP> descriptionCCPList; 
		/// <summary>
		/// Maps each region id to its row in the CCP description panel. It is built once from
		/// descriptionCCPList; two rows with the same regionId would make Dictionary.Add throw.
		/// </summary>
		private Dictionary<int, DescriptionPanelCCP> m_descriptionCCPDictionary;

		public GameObject descriptionTemperaturePanel;
		public List<GameObject> temperaturePanelList;
		public List<GameObject> temperaturePanelList_tutorial;
		public List<GameObject> temperaturePanelList_scenario3;
		public List<GameObject> temperaturePanelList_scenario4;
		public float minDeltaTemperature;
		public float maxDeltaTemperature;

		public GameObject descriptionAwarenessPanel;
		public Text descriptionAwareness_Content;

		public GameObject descriptionCityPanel_Scenario4;
		public GameObject descriptionCityPanel;
		
		/// <summary>
		/// The description panel currently opened by a click, or null.
		/// _UpdateActiveDescriptionPanel uses it so that only one panel is open and a second click
		/// on the same button closes it.
		/// </summary>
		private GameObject _activeDescriptionPanel;

		public SourceIcon SourceIconPrefab;
		public float scrollingNewsMovSpeed = 25f;
		public List<Animation> FadeInAnimations;

		public List<GameObject> awarenessWarningAnims;
		public List<GameObject> bioCCSWarningAnims;
		public GameObject GameStartHintObj;

		public GameObject LosingCCSbar;
		public GameObject CoinWinBar;
		public Text CoinWinText;
		// Phase change VFX
		public GameObject ChangePhaseVfx;
		public GameObject ccsLabLight;

		/// <summary>
		/// Fraction of the thermometer already filled at the initial temperature. The
		/// temperature-to-fill mapping spreads the remaining 1 - initialTempFillAmount over the
		/// range from initial to display-max temperature.
		/// </summary>
		public float initialTempFillAmount;
		public Image phase1Image;
		public Image phase2Image;
		public Image phase3Image;

		public Image bufferImage;
		public Image bufferFlashImage;
		/// <summary>
		/// Set between OnDisasterPrecastOpen and OnDisasterPrecastClose. While it is false,
		/// OnUpdateDisasterPrecastTemperatureBar does nothing.
		/// </summary>
		private bool isPrecasting;
		/// <summary>
		/// World temperature projected for the disaster being previewed: current temperature plus
		/// the disaster's increase, captured when the precast opens.
		/// </summary>
		private float disasterTemperature;

		public Image precastBufferImage; 
		public Image precastBufferFlashImage;
		public Image precastBufferMask;

		public Sprite sprite_low_warning;
		public Sprite sprite_strong_warning;

		public RectTransform themometerMaskTrans;
		public RectTransform phaseTagTrans;
		public float startPhaseImageX = -240;
		public List<GameObject> stablePhaseTagList;

		public Text text_phaseTag;
		public Image image_phaseTag;
		public List<Sprite> sprite_phaseTagList;

		public GameObject TutorialButton;
		public GameObject tutorialTargetHint;
		public Text tutorialTargetHintText;

		public RectTransform themometerTrans;
		public float endPhaseImageX;

		public Text Text_RegionName;
		public Text Text_News;
		public Text Text_NewsContent;
		public Text Text_NewsContent_2;

		public Text Text_DarkForce;

		public GameObject LeoCountDownContainer;
		public Text LeoCountDownText;

		public Text Text_Time_Month;
		public Text Text_Time_Year;
		public GameObject TimeBoard_SpeedControl;
		public RectTransform TimeBoard_Arrow;

		public Text Number_DarkForcePoints;
		public Image Image_AwarenessFillAmount;

		public GameObject AbilityHint;
		public Animation AbilityHintAnim;

		public GameObject sourcePropertyPrefab;
		public Image ReduceAnimation;
		public Image FlashAnimation;
		public Button Button_Evil;

		public GameObject breakingNewsObj;
		/// <summary>
		/// Ids of destroyed cities waiting for a breaking-news banner. PlayBreakingNews joins all
		/// of them into one line and clears the list.
		/// </summary>
		private List<int> cityDestroyList = new List<int>();
		public GameObject breakingNewsContent;
		public Text breakingNewsCityText;
		public Text breakingNewsTimeText;

		/// <summary>
		/// Cleared for 0.24 s after the selected region changes, so the awareness bar first shows
		/// the previous selection while its animator plays; CanUpdateAwarenessBar sets it back.
		/// </summary>
		private bool _canUpdateAwarenessbar = true;
		/// <summary>
		/// Game time of the last _UpdatePerPeriod pass. Setting it to -1 forces the next pass to
		/// run whatever the current game time is.
		/// </summary>
		private int _lastUpdateGameTime = -1;


		public Animator awarenessAnimator;
		/// <summary>
		/// Region id shown on the awareness bar during the last refresh, with -1 for the world
		/// view. DisplayRegionInform compares it with the current selection to detect a change.
		/// </summary>
		private int lastSelectedRegionId = -1;

		[HideInInspector]
		public bool ShowStartRegionHint;
		public RectTransform startRegionObj;

		[SerializeField]
		private RectTransform _disasterHint;

		[SerializeField]
		private RectTransform _disasterActivatedHint;

		[SerializeField]
		private RectTransform _disasterHintIllegalPlace;

		[SerializeField]
		private UIDarkForcePointScale _darkForcePointScale;

		[SerializeField]
		private UIDarkForcePointFloatManager _darkForcePointFloatManager;

		[SerializeField]
		private UIDisasterPointFloatManager _disasterPointFloatManager;

		public RectTransform darkForcePointTarget;
		public RectTransform disasterPointTarget;
		public RectTransform temperaturePointTarget;

		[SerializeField]
		private UIDisasterCreator _uiDisaterCreator;
		public UIDisasterCreator uiDisaterCreator
		{
			set
			{
				_uiDisaterCreator = value;
			}
			get
			{
				return _uiDisaterCreator;
			}
		}

		[SerializeField]
		private Text _temperatureText;

		[SerializeField]
		private List<GameObject> _tempMarkHighlightList;

		[SerializeField]
		private Text _citiesRemainText;

		[SerializeField]
		private GameObject _cityRemain;

		[SerializeField]
		private Image _cityRemainFill;

		public Text _ccsProgressText;
		public Text _ccsTitleText;
		public Image _ccsIcon;
		[SerializeField]
		private Image _ccsProgressFill;

		[SerializeField]
		private Text _ccsProgressSpeed;

		[SerializeField]
		private RectTransform _ccsProgressIcon;

		[SerializeField]
		private GameObject _populationContainer;

		private int _lastIndexOfInactivePopulationIcon;

		private List<GameObject> _populationIcons;

		[HideInInspector]
		private GamePhase previousGamePhase;

		private GlobalTableStatic globalTable;

		private Vector2 _initCCSLocalPosition;

		// Temperature bar increase animation
		private float _bufferBarIncreaseSpeed;
		/// <summary>
		/// Buffer-bar animation state, all in fill-amount units (0..1). The speed is fill per
		/// TimeManager delta-time unit and is zero while no animation runs.
		/// </summary>
		private float _bufferBarTargetFillAmount;
		private float _bufferBarCurrentAmount;

		//Awareness bar related
		private GameObject worldReactionMark;
		private GameObject copMark;
		private GameObject regionDestroyMark;
		private Image worldReactionCondition;
		private GameObject awarenessGrayIconObject;
		private Image awarenessGrayIconImage;
		private Color originalCCSIconC;
		public GameObject disableButtonImage;
		public GameObject scenario4CoinParent;
		public Text scenario4CoinNumber;
		public Image scenario4CoinFill;
		public Image scenario2CoinIcon;
		public Sprite scenario2CoinSprite;
		public GameObject scenario2PhaseChangeCoinEffect;
		public Transform[] scenario2PhaseChangeCoinEffectStartTran;
		public Transform scenario2PhaseChangeCoinEffectEndTran;
		/// <summary>
		/// Whether world link lines were visible when PlayFadeOut hid them, so PlayFadeIn can
		/// restore them.
		/// </summary>
		bool origionalShowLink;
		/// <summary>
		/// Captured on show; phase-change animations in _UpdateTemperature only fire after the
		/// phase tutorial has happened.
		/// </summary>
		private bool _isPhaseTutorialHappend;
		private GamePhase _lastGamePhase;
		/// <summary>
		/// Ability id polled in FixedUpdate to decide whether the tutorial hint glows.
		/// </summary>
		private int TutorialChoosedAbilityId_2 = 1102;

		private enum ETimeButtonState
		{
			ACCELERATE,
			PAUSE,
			PLAY
		}

		public override UIPanelType GetPanelType()
		{
			return UIPanelType.InGame_HUD;
		}

		public override UITimeType GetTimeType()
		{
			return UITimeType.Normal;
		}

		public override void OnShowPanel()
		{
			// -1 makes the first FixedUpdate refresh the time board and temperature straight away.
			_lastUpdateGameTime = -1;

			// globalTable must be loaded before _UpdateTemperature and RestoreMaxAwareness below,
			// which both read it.
			globalTable = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

			// These child paths must exist under awareness_panel. A missing child makes FindChild
			// return null, and the following .gameObject or GetComponent call then throws.
			worldReactionMark = awareness_panel.transform.FindChild("Icon/WdReaction").gameObject;
			copMark = awareness_panel.transform.FindChild("Icon/COP").gameObject;
			regionDestroyMark = awareness_panel.transform.FindChild("Icon/DeadRegion").gameObject;
			worldReactionCondition = awareness_panel.transform.FindChild("Bar/FillAmount_condition").GetComponent<Image>();

			awarenessGrayIconObject = awareness_panel.transform.FindChild("Icon/IconGray").gameObject;
			awarenessGrayIconImage = awareness_panel.transform.FindChild("Icon/IconGray/ico_awa_gray").GetComponent<Image>();

			// Starts the disaster cooldown overlay empty.
			OnUpdateCoolDownForDisaster(0);


			_canUpdateAwarenessbar = true;
			// Seeding with the current selection keeps the first DisplayRegionInform call from
			// being treated as a selection change.
			lastSelectedRegionId = WorldManager.Instance.GetCurrentSelectRegion();

			// Built only on the first show. Later shows reuse the dictionary because
			// descriptionCCPList is serialized and does not change.
			if (m_descriptionCCPDictionary == null)
			{
				m_descriptionCCPDictionary = new Dictionary<int, DescriptionPanelCCP>();
				for (int i = 0; i < descriptionCCPList.Count; i++)
				{
					m_descriptionCCPDictionary.Add(descriptionCCPList[i].regionId, descriptionCCPList[i]);
				}
			}

			LosingCCSbar.SetActive(false);
			CoinWinBar.SetActive(false);

			_disasterHint.gameObject.SetActive(false);
			_disasterActivatedHint.gameObject.SetActive(false);
			_disasterHintIllegalPlace.gameObject.SetActive(false);

			Debug.Log("Show Panel_InGameHud");


			// Register Fourier event & Reset UI
			DarkForcePointVFXManager.Instance.darkForcePointTarget = darkForcePointTarget;
			// Each += here is matched by a -= in OnHidePanel, so showing and hiding the panel
			// repeatedly does not stack handlers.
			EventManager.Instance.OnDarkForcePointIncreased += OnDarkForcePointIncreasedHandler;

			DisasterManager.Instance.disasterPointVFXManager.disaseterPointTarget = disasterPointTarget;
			EventManager.Instance.OnDisasterPointIncreased += OnDisasterPointIncreasedHandler;

			_darkForcePointScale.Reset();
			_darkForcePointFloatManager.Reset();
			_disasterPointFloatManager.Reset();

			// Ability hint
			AbilityHint.transform.Find("arrow").gameObject.SetActive(false);
			AbilityHint.SetActive(false);

			// Highlights the time button that matches the current state: factor 1 means normal
			// play, any other factor while running means accelerated. Any other game state leaves
			// the buttons untouched.
			if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_ON)
			{
				if (TimeManager.Instance.timeFactor == 1)
				{
					_UpdateTimeButtonVisualState(ETimeButtonState.PLAY);
				}
				else
				{
					_UpdateTimeButtonVisualState(ETimeButtonState.ACCELERATE);
				}
			}
			else if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE)
			{
				_UpdateTimeButtonVisualState(ETimeButtonState.PAUSE);
			}

			Text_News.text = LocalizationManager.Instance.GetText("LOC_UI_News");
			Text_DarkForce.text = LocalizationManager.Instance.GetText("LOC_UI_Dark_Force");
			// Index -1 matches no region, so this initialises the bar in the world view with
			// global awareness.
			DisplayRegionInform(-1);
			Text_NewsContent.text = string.Empty;
			Text_NewsContent_2.text = string.Empty;

			// GetTimeType here returns Normal, so none of these cases changes the game state for
			// this class.
			switch (this.GetTimeType())
			{
				case UITimeType.StopGame: TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
					break;
				case UITimeType.StartGame: TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
					break;
				case UITimeType.EndGame: TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
					break;
			}

			// Recording the current phase first stops PlayChangePhaseAnimation from treating the
			// phase at show time as a change. true makes _UpdateTemperature set up the phase
			// images and tags from scratch.
			previousGamePhase = WorldManager.Instance.CurrentGamePhase;
			_UpdateTemperature(true);
			// Set up the temperature bar increase animation
			_bufferBarIncreaseSpeed = 0f;
			_bufferBarTargetFillAmount = 0f;
			_bufferBarCurrentAmount = 0f;

			EventManager.Instance.OnDisasterBegin += OnDisasterCreated;

			// The disaster button starts covered. UpdateDisaterCreateVisibility or the temperature
			// check in _UpdateTemperature uncovers it later.
			disableButtonImage.SetActive(true);
			_uiDisaterCreator.hud = this;
			_uiDisaterCreator.Initialize();
			_uiDisaterCreator.Reset();

			EventManager.Instance.OnGamePhaseChange += OnGamePhaseChangeInternal;

			// Reference colour for the CCS icon. FixedUpdate keeps re-triggering the CCS panel
			// animator while the icon still has this colour after the CCS tutorial.
			originalCCSIconC = _ccsIcon.color;

			_initCCSLocalPosition = _ccsProgressIcon.GetComponent<RectTransform>().localPosition;

			// Ratio of research points to the full budget. The CCS panel is revealed straight away
			// if progress already exists or the CCS tutorial has already happened.
			float amount = WorldManager.Instance.BioCCSResearchPoints / globalTable.BioccsFullBudget;
			if (amount > 0 || SequenceManager.Instance.IsCcsTutorialHappened)
			{
				CCS_panel.transform.GetComponent<Animator>().SetTrigger("Play");
				_ccsProgressFill.fillAmount = amount;
			}
			FlashAnimation.gameObject.tag = WorldManager.Instance.tag_animator;

			// register events
			EventManager.Instance.OnClickEarth += OnClickEarth;
			EventManager.Instance.OnClickScreen += OnClickScreen;

			// The coin counter replaces the cities-remaining counter only in SCENARIO5;
			// ShowHideForGameStart repeats this choice.
			var isScenario4 = EScenarioType.SCENARIO5 == ScenarioManager.Instance.CurrentScenarioType;
			scenario4CoinParent.SetActive(isScenario4);
			_cityRemain.SetActive(!isScenario4);

			bool isScenario2 = EScenarioType.SCENARIO2 == ScenarioManager.Instance.CurrentScenarioType;
			if (isScenario2)
			{
				scenario2CoinIcon.sprite = scenario2CoinSprite;
			}

			_isPhaseTutorialHappend = SequenceManager.Instance.IsPhaseTutorialHappened();
			_lastGamePhase = WorldManager.Instance.CurrentGamePhase;

			// Precast buffer mask
			precastBufferMask.gameObject.SetActive(false);

			// Rebuilds news entries for world reactions that are already active. COP reactions are
			// keyed by their holding city, government actions and region requirements by the
			// affected region, and shelters by the shelter region.
			foreach (var reaction in WorldManager.Instance.activeReactionList)
			{
				switch (reaction.type)
				{
					case WorldReactionType.COP_VOTE:
					case WorldReactionType.COP_SCENARIO3:
						NewsList.Instance.AddNewsListItem(NewsListType.COP, reaction.holdCityId);
						break;
					case WorldReactionType.GOVERNMENT_ACTION:
						NewsList.Instance.AddNewsListItem(NewsListType.GA, reaction.affectRegionId);
						break;
					case WorldReactionType.REGION_REQUIREMENT:
						NewsList.Instance.AddNewsListItem(NewsListType.RR, reaction.affectRegionId);
						break;
					case WorldReactionType.BUILD_SHELTER:
						NewsList.Instance.AddNewsListItem(NewsListType.SHELTER, reaction.shelterRegionId);
						break;
				}
			}
		    // A region gets a BUILD_SHELTER news entry when at least one city in its
		    // NewShelterCityList is neither destroyed nor sheltered. firstInit stays true when
		    // every listed city is destroyed or already has a shelter, and also when the list is
		    // empty.
		    var regions = WorldManager.Instance.GetRegionDictionary();
		    foreach (var regi in regions.Values)
		    {
		        bool firstInit = true;
		        foreach (var id in regi.NewShelterCityList)
		        {
		            var source = WorldManager.Instance.GetSourceNode(id);
		            if (!source.GetIsDestroyed() && !source.IsShelterBuilt)
		            {
		                firstInit = false;
                        break;
		            }
		        }

		        if (!firstInit)
		        {
                    if(regi.NewShelterCityList.Count > 0)
                        NewsList.Instance.AddNewsListItem(NewsListType.BUILD_SHELTER, regi.regionId);
		        }
		    }
		
			// Reads the globalTable field set above, so it has to run after that assignment.
			RestoreMaxAwareness();
		}

		/// <summary>
		/// Appends one maximum-awareness budget per region to WorldManager.maxAwarenessPointsList,
		/// for region table ids 1 through 6 in order. The list is not cleared here, so each call
		/// adds six more entries.
		/// </summary>
		private void RestoreMaxAwareness()
		{
			var globalTables = Singleton<StaticDataManager>.Instance.Filter<GlobalTableStatic>((obj) =>
			{
				return true;
			});

			RegionTableStatic regTable = null;

			// Uses the largest of the three phase budget modifiers, so the maximum holds in every
			// phase.
			var phaseFactor = Mathf.Max((new float[] { globalTables[0].P1PerBudgetModify,
			globalTables[0].P2PerBudgetModify, globalTables[0].P3PerBudgetModify} ));

			var perBudget = globalTables[0].PerBudgetResearchAwareness;
			var budget = 0f;

			// Example: MaxResearchAwareness 1000, PerBudgetResearchAwareness 30,
			// InitialResearchBudget 5, phaseFactor 1.5, ChartMaxResearchModify 2 gives
			// (floor(33.3) + 5) * 1.5 * 2 = 114.
			for (int i = 0; i < 6; i++)
			{
				regTable = Singleton<StaticDataManager>.Instance.Get<RegionTableStatic>(i + 1);
				var ai = regTable.MaxResearchAwareness;
				budget = (Mathf.FloorToInt(ai / perBudget) + regTable.InitialResearchBudget) *
					 phaseFactor * globalTable.ChartMaxResearchModify;
				WorldManager.Instance.maxAwarenessPointsList.Add(budget);

			}

		}

		public void OnUpdatePopulationIcons()
		{
		}

		/// <summary>
		/// Sets the reaction icons on the awareness bar. A null region (world view) clears
		/// everything. A destroyed region shows only the dead-region mark. Otherwise the first
		/// active COP vote, or a government action aimed at this region, sets its mark and the
		/// condition fill.
		/// </summary>
		private void UpdateWorldReactionMark(Region region)
		{
			if (region == null)
			{
				worldReactionMark.SetActive(false);
				copMark.SetActive(false);
				regionDestroyMark.SetActive(false);
				worldReactionCondition.fillAmount = 0;

				return;
			}

			if (region.GetRegionDestroyed())
			{
				worldReactionMark.SetActive(false);
				copMark.SetActive(false);

				if (!regionDestroyMark.activeSelf) regionDestroyMark.SetActive(true);
				worldReactionCondition.fillAmount = 0;
			}
			else
			{
				regionDestroyMark.SetActive(false);
				worldReactionCondition.fillAmount = 0;

				bool isCOP = false;
				bool isGA = false;

				// The condition fill is capped at the current awareness fill. For example,
				// completeAwareness 80 gives 0.8, which is cut to 0.6 when the awareness bar is at
				// 0.6.
				for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
				{
					var wrd = WorldManager.Instance.activeReactionList[i];
					var tmpFactor = wrd.completeAwareness / 100f;
					if (tmpFactor > Image_AwarenessFillAmount.fillAmount)
						tmpFactor = Image_AwarenessFillAmount.fillAmount;

					switch (wrd.type)
					{
						case WorldReactionType.COP_VOTE:
							isCOP = true;
							worldReactionCondition.fillAmount = tmpFactor;
							break;

						case WorldReactionType.GOVERNMENT_ACTION:
							if (region.regionId != wrd.affectRegionId)
							{
								// Inside the switch, continue moves on to the next reaction in the
								// for loop, so a government action for another region never sets
								// isGA.
								continue;
							}
							else
							{
								isGA = true;
								worldReactionCondition.fillAmount = tmpFactor;
								break;
							}
					}

					// The loop stops at the first matching reaction, so only that reaction's
					// completion drives worldReactionCondition.
					if (isCOP || isGA)
					{
						break;
					}
				}

				if (isCOP)
				{
					if (!copMark.activeSelf) copMark.SetActive(true);
				}
				else
				{
					copMark.SetActive(false);
				}

				if (isGA)
				{
					if (!worldReactionMark.activeSelf) worldReactionMark.SetActive(true);
				}
				else
				{
					worldReactionMark.SetActive(false);
				}

				// The grey countdown icon is considered only when neither reaction mark is shown.
				// Its fill is the region's awareness-prevent countdown percentage.
				if (!(isCOP || isGA))
				{
					if (WorldManager.Instance.IsInAwarenessPreventCountDown(region.regionId))
					{
						awarenessGrayIconObject.SetActive(true);
						awarenessGrayIconImage.fillAmount = WorldManager.Instance.GetCountDownPercentForAwareness(region.regionId);
					}
					else
					{
						awarenessGrayIconObject.SetActive(false);
					}
				}
			}

		}

		/// <summary>
		/// Clears any armed disaster type before the tutorial panel opens, so a click that closes
		/// the panel cannot place a disaster.
		/// </summary>
		public void OnClickTutorial()
		{
			if (IsForbit) return;
			uiDisaterCreator.activeType = EDisasterType.NONE;

			SoundManager.PlaySFX("ui_general_click");

			UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true);
		}

		private void PlayBgmAmb()
		{
		}

		private void OnClickScreen(object sender, ScreenClickEventArgs args)
		{
			// Clicks on objects that share this HUD's tag, or are tagged TimeBoard, keep the
			// description panel open. Any other click, including one on no object, closes it.
			if (args.onClickGameObj != null)
			{
				if (args.onClickGameObj.tag == this.gameObject.tag || args.onClickGameObj.tag == "TimeBoard")
					return;
			}

			DeactiveDescriptionPanel();
		}

		private void OnClickEarth(object obj, EarthClickEventArgs args)
		{
			DeactiveDescriptionPanel();
		}

		/// <summary>
		/// Removes exactly the six handlers added in OnShowPanel and resets the floating point
		/// displays.
		/// </summary>
		public override void OnHidePanel()
		{
			Debug.Log("Hide Panel_InGameHud");

			EventManager.Instance.OnDisasterBegin -= OnDisasterCreated;
			EventManager.Instance.OnDarkForcePointIncreased -= OnDarkForcePointIncreasedHandler;
			EventManager.Instance.OnDisasterPointIncreased -= OnDisasterPointIncreasedHandler;
			EventManager.Instance.OnGamePhaseChange -= OnGamePhaseChangeInternal;

			EventManager.Instance.OnClickEarth -= OnClickEarth;
			EventManager.Instance.OnClickScreen -= OnClickScreen;

			_darkForcePointScale.Reset();
			_darkForcePointFloatManager.Reset();
			_disasterPointFloatManager.Reset();

			// Resumes the game only for a panel whose time type paused it on show.
			if (this.GetTimeType() == UITimeType.StopGame)
			{
				TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
			}
		}

		/// <summary>
		/// Disaster creation is enabled only when the sequence allows the button, user disaster
		/// creation is on, and at least one disaster has already been created. It is skipped
		/// entirely when the button is meant to show from the start.
		/// </summary>
		public void UpdateDisaterCreateVisibility()
		{
			if (WorldManager.Instance.IsShowDisasterButtonAtBeginning()) return;

			if (SequenceManager.Instance.IsDisasterButtonShow && Singleton<GameSettings>.Instance.userDisaterCreation && DisasterManager.Instance.createdDisaterCount > 0)
			{
				// Initialize and Reset run only on the change from disabled to enabled, so
				// repeated calls while enabled keep the creator's current state.
				if (disableButtonImage.activeSelf)
				{
					_uiDisaterCreator.Initialize();
					_uiDisaterCreator.Reset();

					disableButtonImage.SetActive(false);
				}
			}
			else
			{
				disableButtonImage.SetActive(true);
				_uiDisaterCreator.Reset();
			}
		}

		public void OnShowDisasterButton()
		{
			disableButtonImage.SetActive(false);
		}

		private void OnDisasterCreated(object sender, DisasterBeginEventArgs args)
		{
			UpdateDisaterCreateVisibility();
		}

		/// <summary>
		/// Writes the 0..1 awareness ratio to the bar and picks the hint text: above 0.8 very high,
		/// above 0.5 high, otherwise low.
		/// </summary>
		private void _DisplayAwarenessInfo(float stats)
		{
			Image_AwarenessFillAmount.fillAmount = stats;

			if (stats > 0.8f)
			{
				descriptionAwareness_Content.text = LocalizationManager.Instance.GetText("Loc_Hint_AwarenessLevelVeryHigh");
			}
			else if (stats > 0.5f)
			{
				descriptionAwareness_Content.text = LocalizationManager.Instance.GetText("Loc_Hint_AwarenessLevelHigh");
			}
			else
			{
				descriptionAwareness_Content.text = LocalizationManager.Instance.GetText("Loc_Hint_AwarenessLevelLow");
			}

			// Warning animations turn on above the world's warning percent, and any that use a
			// Filled image track the same ratio.
			if (stats > WorldManager.Instance.AwarenessWarningPercent)
			{
				foreach (var warnAnim in awarenessWarningAnims)
				{
					if (!warnAnim.activeSelf) warnAnim.SetActive(true);
					var tmpImg = warnAnim.GetComponent<Image>();
					if (tmpImg != null && tmpImg.type == Image.Type.Filled) tmpImg.fillAmount = stats;
				}
			}
			else
			{
				foreach (var warnAnim in awarenessWarningAnims)
				{
					if (warnAnim.activeSelf) warnAnim.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Fills the start-region info card. Each child path is optional, and a missing one is
		/// skipped instead of failing.
		/// </summary>
		public void SetStartRegionInfo(Vector3 worldPos, string title, string description, string textHabit1, string textHabit2,
			string textHabit3, float fillAmount1, float fillAmount2, float fillAmount3, string subtitle, string buttonText)
		{
			if (startRegionObj != null)
			{
				var tmpT = startRegionObj.transform.FindChild("Title/Text");
				if (tmpT != null)
				{
					tmpT.GetComponent<Text>().text = title;
				}

				tmpT = startRegionObj.transform.FindChild("Subtitle/Text");
				if (tmpT != null)
				{
					tmpT.GetComponent<Text>().text = subtitle;
				}

				tmpT = startRegionObj.transform.FindChild("Description/Text");
				if (tmpT != null)
				{
					tmpT.GetComponent<Text>().text = description;
				}

				tmpT = startRegionObj.transform.FindChild("ContentBar/CarbonEmission/Text");
				if (tmpT != null)
				{
					tmpT.GetComponent<Text>().text = textHabit1;
				}

				tmpT = startRegionObj.transform.FindChild("ContentBar/CarbonEmission/FillAmount");
				if (tmpT != null)
				{
					tmpT.GetComponent<Image>().fillAmount = fillAmount1;
				}

				tmpT = startRegionObj.transform.FindChild("ContentBar/Awareness/Text");
				if (tmpT != null)
				{
					tmpT.GetComponent<Text>().text = textHabit2;
				}

				tmpT = startRegionObj.transform.FindChild("ContentBar/Awareness/FillAmount");
				if (tmpT != null)
				{
					tmpT.GetComponent<Image>().fillAmount = fillAmount2;
				}

				tmpT = startRegionObj.transform.FindChild("ContentBar/Profit/Text");
				if (tmpT != null)
				{
					tmpT.GetComponent<Text>().text = textHabit3;
				}

				tmpT = startRegionObj.transform.FindChild("ContentBar/Profit/FillAmount");
				if (tmpT != null)
				{
					tmpT.GetComponent<Image>().fillAmount = fillAmount3;
				}
			}
		}


		/// <summary>
		/// Updates the region name and awareness bar for a region id. Ids not in the region
		/// dictionary, such as -1, show the world name and global awareness over maximum awareness.
		/// </summary>
		public void DisplayRegionInform(int index)
		{
			Region currentRegion;
			var updateBillboard =
				WorldManager.Instance.GetRegionDictionary().TryGetValue(index, out currentRegion);
			if (updateBillboard)
			{
				var tmpTable = Singleton<StaticDataManager>.Instance.Get<RegionTableStatic>(index);
				Text_RegionName.text = LocalizationManager.Instance.GetText(tmpTable.LocName);
				// On a selection change the bar first shows the previously selected region (or the
				// world, for -1) and triggers the animator. Live updates stay blocked until
				// CanUpdateAwarenessBar re-enables them 0.24 s later.
				if (lastSelectedRegionId != WorldManager.Instance.GetCurrentSelectRegion())
				{
					_canUpdateAwarenessbar = false;
					if (lastSelectedRegionId == -1)
					{
						float awarenessStats = WorldManager.Instance.AwarenessPoints;
						float maxAwarenessStats = WorldManager.Instance.MaxAwarenessPoints;
						awarenessStats /= maxAwarenessStats;
						_DisplayAwarenessInfo(awarenessStats);
						UpdateWorldReactionMark(null);
					}
					else
					{
						var tmp = WorldManager.Instance.GetRegionDictionary()[lastSelectedRegionId];
						var awarenessStats = tmp.GetAwarenessStatsForHUD();
						_DisplayAwarenessInfo(awarenessStats);
						UpdateWorldReactionMark(tmp);
					}

					StopCoroutine(CanUpdateAwarenessBar());
					StartCoroutine(CanUpdateAwarenessBar());

					awarenessAnimator.SetTrigger("Play");
					lastSelectedRegionId = WorldManager.Instance.GetCurrentSelectRegion();
				}
				// Stays false during the 0.24 s transition, so the newly selected region's values
				// appear only after the animation window.
				if (_canUpdateAwarenessbar)
				{
					float awarenessStats = currentRegion.GetAwarenessStatsForHUD();
					_DisplayAwarenessInfo(awarenessStats);
					UpdateWorldReactionMark(currentRegion);
				}
			}
			else
			{
				// In the world view an unknown id is expected, so only the previous region's
				// values are shown during the transition. Coming from the world view (-1) nothing
				// is shown until the live update resumes.
				Text_RegionName.text = LocalizationManager.Instance.GetText("LOC_World");
				if (lastSelectedRegionId != WorldManager.Instance.GetCurrentSelectRegion())
				{
					_canUpdateAwarenessbar = false;
					if (lastSelectedRegionId != -1)
					{
						var tmp = WorldManager.Instance.GetRegionDictionary()[lastSelectedRegionId];
						var awarenessStats = tmp.GetAwarenessStatsForHUD();
						_DisplayAwarenessInfo(awarenessStats);
						UpdateWorldReactionMark(tmp);
					}

					StopCoroutine(CanUpdateAwarenessBar());
					StartCoroutine(CanUpdateAwarenessBar());

					awarenessAnimator.SetTrigger("Play");
					lastSelectedRegionId = WorldManager.Instance.GetCurrentSelectRegion();
				}
				if (_canUpdateAwarenessbar)
				{
					float awarenessStats = WorldManager.Instance.AwarenessPoints;
					float maxAwarenessStats = WorldManager.Instance.MaxAwarenessPoints;
					awarenessStats /= maxAwarenessStats;
					_DisplayAwarenessInfo(awarenessStats);
					UpdateWorldReactionMark(null);
				}
			}
			_UpdateWheelSpeed(currentRegion);
		}

		/// <summary>
		/// Ends the 0.24 s lockout started in DisplayRegionInform.
		/// </summary>
		public IEnumerator CanUpdateAwarenessBar()
		{
			yield return new WaitForSeconds(0.24f);
			_canUpdateAwarenessbar = true;
		}

		/// <summary>
		/// Shows or hides every direct child of the HUD except the air-quality bar, the
		/// start-region info and the losing-CCS bar, which keep their own state.
		/// </summary>
		public void ShowHideForGameStart(bool isSHow)
		{
			int elementCount = this.transform.childCount;
			for (int i = 0; i < elementCount; i++)
			{
				if (this.transform.GetChild(i).name.Contains("AirQualityBar")) continue;
				if (this.transform.GetChild(i).name.Contains("StartRegionInfo")) continue;
				if (this.transform.GetChild(i).gameObject == LosingCCSbar) continue;

				this.transform.GetChild(i).gameObject.SetActive(isSHow);
			}

			// While the HUD is hidden for region selection, the start hint and its parent are
			// forced visible.
			if (!isSHow)
			{
				GameStartHintObj.transform.parent.gameObject.SetActive(!isSHow);
				GameStartHintObj.gameObject.SetActive(!isSHow);
			}

			// FixedUpdate reads this to show the start hint until a start region is chosen.
			// Re-syncing the selection avoids a false change animation on show.
			ShowStartRegionHint = isSHow;
			if (isSHow)
			{
				lastSelectedRegionId = WorldManager.Instance.GetCurrentSelectRegion();
			}

			startRegionObj.gameObject.SetActive(false);
			_uiDisaterCreator.gameObject.SetActive(isSHow);
			var isScenario4 = EScenarioType.SCENARIO5 == ScenarioManager.Instance.CurrentScenarioType;
			scenario4CoinParent.SetActive(isScenario4);
			_cityRemain.SetActive(!isScenario4);

			CoinWinBar.SetActive(false);
		}

		/// <summary>
		/// Per-frame work: CCP panel stats, the buffer-bar animation and the news ticker, all of
		/// which need smooth motion.
		/// </summary>
		private void Update()
		{
			_OnUpdateCCPStats();
			_OnUpdateTemperatureBufferBar_FillAmount();
			_UpdateScrollingNews();
		}

		private bool _update = true;
		/// <summary>
		/// While the camera is still, _update flips on every call, so the refresh below runs on
		/// every other fixed step. While the camera moves it runs on every step.
		/// </summary>
		private void FixedUpdate()
		{
			if (CameraControl.Instance.IsCameraMoving)
			{
				_update = true;
			}
			else
			{
				_update = !_update;
			}

			if (!_update)
				return;

			// Keeps triggering the CCS panel reveal after the CCS tutorial for as long as the icon
			// still has its original colour.
			if (SequenceManager.Instance.IsCcsTutorialHappened && _ccsIcon.color == originalCCSIconC)
			{
				CCS_panel.transform.GetComponent<Animator>().SetTrigger("Play");
			}
			if (WorldManager.Instance.PM_GetLeoLabList().Count > 0)
			{
				if (!ccsLabLight.activeSelf)
				{
					ccsLabLight.SetActive(true);
				}
			}
			else
			{
				ccsLabLight.SetActive(false);
			}
            if (!descriptionAwarenessPanel.activeSelf)
			{
				// Until layout4, Display the description panel
				if (WorldManager.Instance.tutorialLayoutOrder.Contains(3))
				{
					// Waiting the tutorial panel to be closed.
					var tmpPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_TutorialHint) as Panel_TutorialHint;
					if (tmpPanel == null || !tmpPanel.gameObject.activeSelf)
					{
						// Pops the panel in by starting at 0.2 scale and adding 0.8 over 0.3 s,
						// which ends at full size.
						descriptionAwarenessPanel.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
						iTween.ScaleAdd(descriptionAwarenessPanel.gameObject, new Vector3(0.8f, 0.8f, 0.8f), 0.3f);
						descriptionAwarenessPanel.SetActive(true);
					}
				}
			}

            // Refreshes the awareness bar every throttled step for whatever region the camera has
            // selected, or the world.
            int index = WorldManager.Instance.GetCurrentSelectRegion();
            DisplayRegionInform(index);

            _SetDarkForcePoints(DarkForceManager.Instance.DarkForcePoints);
			Button_Evil.interactable = true;

			// The ability hint lights when any unlocked ability can currently be generated. It is
			// shown only after the ability tutorial, once a start region is chosen and the ability
			// panel has been opened.
			bool abilityHintActive = false;
			foreach (var it in AbilityManager.Instance.UnlockedAbilities)
			{
				if (AbilityManager.Instance.CanGenerate(it))
				{
					abilityHintActive = true;
				}
			}
			if (!WorldManager.Instance.inAbilityTutorial 
                && WorldManager.Instance.StartRegionChoosed 
                && WorldManager.Instance.hasOpenedAbility)
			{

				AbilityHint.SetActive(abilityHintActive);
				if (abilityHintActive)
				{
					// Matches the hint animation speed to the game time factor, so it plays faster
					// while time is accelerated.
					AbilityHintAnim[AbilityHintAnim.clip.name].speed = TimeManager.Instance.timeFactor;
				}
			}

			// Tutorial logic
			if (WorldManager.Instance.maxTutorialLayout > 0)
			{
				if (!TutorialButton.activeSelf)
				{
					TutorialButton.SetActive(true);
				}

			    // The hint sound plays only when the hint turns on, not on every step it stays on.
			    if (AbilityManager.Instance.CanGenerate(TutorialChoosedAbilityId_2))
			    {
			        if (!tutorialHint.activeSelf)
			        {
			            tutorialHint.SetActive(true);
			            SoundManager.PlaySFX("hud_ingame_hint");
			        }
			    }
			    else if (tutorialHint.activeSelf)
			    {
			        tutorialHint.SetActive(false);
			    }
			}
			else
			{
				if (TutorialButton.activeSelf)
				{
					TutorialButton.SetActive(false);
				}
				if (tutorialHint.activeSelf)
				{
					tutorialHint.SetActive(false);
				}
			}

			_UpdateOverviewInfo();

			// The start hint stays up until a start region is chosen, and only if
			// ShowStartRegionHint was set by ShowHideForGameStart.
			if (!WorldManager.Instance.StartRegionChoosed && ShowStartRegionHint)
			{
				GameStartHintObj.SetActive(true);
			}
			else
			{
				GameStartHintObj.SetActive(false);
			}

			_disasterHintIllegalPlace.gameObject.SetActive(DisasterManager.Instance.IsShowIllegalPlaceTip);

			// Runs last so it reads the state updated above. It exits early unless game time has
			// advanced.
			_UpdatePerPeriod();
		}

		/// <summary>
		/// Runs at most once per distinct TimeManager.gameTime value: date text, thermometer, the
		/// rebirth countdown for the character returned by CharacterManager.Leo, and queued
		/// breaking news.
		/// </summary>
		private void _UpdatePerPeriod()
		{
			if (_lastUpdateGameTime == TimeManager.Instance.gameTime) return;

			_lastUpdateGameTime = TimeManager.Instance.gameTime;

			// Update time display
			Text_Time_Month.text = LocalizationManager.Instance.GetText("LOC_MONTH_" +
				TimeManager.Instance.GameTime.Month);
			// The {0:yyyy} format prints only the four-digit year of the game date.
			Text_Time_Year.text = string.Format("{0:yyyy}", TimeManager.Instance.GameTime);

			_UpdateTemperature();

			// The countdown is shown only while that character's ActiveState is 0 and its rebirth
			// count is positive, as "<n> <months>" inside the localized template.
			if (CharacterManager.Instance.Leo.ActiveState == 0)
			{
				if (CharacterManager.Instance.Leo.ReBirthTimeCount > 0)
				{
					LeoCountDownContainer.SetActive(true);
					string s = CharacterManager.Instance.Leo.ReBirthTimeCount + " " + LocalizationManager.Instance.GetText("LOC_ResultPage_Months");
					LeoCountDownText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoCountDown"), s);
				}
				else
				{
					LeoCountDownContainer.SetActive(false);
				}
			}
			else
			{
				LeoCountDownContainer.SetActive(false);
			}

			// A new banner starts only when none is showing. Destroyed cities collected in the
			// meantime wait and are shown together next time.
			if (!IsBreakingNewsShowed() && cityDestroyList.Count > 0)
			{
				StopCoroutine(PlayBreakingNews());
				StartCoroutine(PlayBreakingNews());
			}
		}

		private void _UpdateWheelSpeed(Region region)
		{
		}

		public void OnClickTimeBoard_Date()
		{
			if (IsForbit) return;

			SoundManager.PlaySFX("ui_general_click");

			if (TimeBoard_SpeedControl == null)
			{
				Debug.LogError("Can't find Time-Board-Speed-Control panel!");

				return;
			}

			TimeBoard_SpeedControl.SetActive(!(TimeBoard_SpeedControl.activeSelf));
			// Flips the arrow 180 degrees on each click, so it points the other way whenever the
			// speed panel opens or closes.
			TimeBoard_Arrow.Rotate(new Vector3(0, 0, 180), Space.Self);
		}

		public void OnClickSetting()
		{
			if (IsForbit) return;

			SoundManager.PlaySFX("ui_open_settings");
			uiDisaterCreator.activeType = EDisasterType.NONE;

			UIGeneralManager.Instance.ShowPanel(UIPanelType.InGame_Settings, true, false);
		}

		public void OnClickCompass()
		{
			if (IsForbit) return;

			CameraControl.Instance.ResetRotation();
		}

		public void OnClickAbility()
		{
			if (IsForbit) return;
			SoundManager.PlaySFX("ui_ingame_click_investment");
			uiDisaterCreator.activeType = EDisasterType.NONE;

			UIManager.Instance.ShowPanel(UIPanelType.InGame_Ability, true, false);
		}

		public void OnClickInfo()
		{
			SoundManager.PlaySFX("ui_open_settings");
			uiDisaterCreator.activeType = EDisasterType.NONE;

			UIManager.Instance.ShowPanel(UIPanelType.InGame_Info, true, false);
		}
        
		/// <summary>
		/// Stores the temperature the previewed disaster would reach. The preview bar is drawn by
		/// OnUpdateDisasterPrecastTemperatureBar.
		/// </summary>
		public void OnDisasterPrecastOpen(float fTemperatureInc)
		{
			isPrecasting = true;
			disasterTemperature = WorldManager.Instance.WorldTemperature + fTemperatureInc;

			precastBufferMask.gameObject.SetActive(true);
		}

		public void OnDisasterPrecastClose()
		{
			isPrecasting = false;

			precastBufferMask.gameObject.SetActive(false);
		}

		/// <summary>
		/// The preview fill maps disasterTemperature linearly over initial..display max. The mask
		/// covers the thermometer above the current temperature using the offset thermometer scale.
		/// </summary>
		public void OnUpdateDisasterPrecastTemperatureBar()
		{
			if (!isPrecasting) return;

			float maxTemperature = globalTable.DisplayMaxTemperature;
			var fillAmount = (disasterTemperature - globalTable.InitialTempature) / (maxTemperature - globalTable.InitialTempature);

			precastBufferImage.fillAmount = fillAmount;
			precastBufferFlashImage.fillAmount = precastBufferImage.fillAmount;

			// Example: initial 14, max 20, initialTempFillAmount 0.1, world 17 gives phaseScale 6
			// / 0.9 = 6.67 and trueTemper 0.1 + 3 / 6.67 = 0.55, so the mask fill is 0.45.
			var phaseScale = (maxTemperature - globalTable.InitialTempature) / (1 - initialTempFillAmount);
			var trueTemper = initialTempFillAmount + (WorldManager.Instance.WorldTemperature - globalTable.InitialTempature) / phaseScale;
			precastBufferMask.fillAmount = 1 - trueTemper;
		}

		/// <summary>
		/// Control flash state
		/// </summary>
		public void OnFlashTemperatureBar(bool isFlash)
		{
			bufferFlashImage.gameObject.SetActive(isFlash);
		}

		/// <summary>
		/// Update daemon role temperature buffer bar.
		/// </summary>
		public void OnUpdateTemperatureBufferBar(float lastTemperatureUpLimit, bool isNeedAnimation = true)
		{
			float currentWorldTemperature = WorldManager.Instance.WorldTemperature;
			float globalMaxTemperature = globalTable.DisplayMaxTemperature;
			float actualTemperatureUpLimit = WorldManager.Instance.GetUpLimitTemperatureForHUD();
			// Nothing changes once the world temperature has reached the up limit; the bar stays
			// as it was.
			if (currentWorldTemperature < actualTemperatureUpLimit)
			{
				bufferImage.gameObject.SetActive(true);

				// Set the value of "_bufferBarTargetFillAmount" as the target fillAmount.
				// 1.Set "_bufferBarIncreaseSpeed" according to the new up limit, and the last up limit calculate the amount.
				float bufferTargetFillAmount = (actualTemperatureUpLimit - globalTable.InitialTempature) / (globalMaxTemperature - globalTable.InitialTempature);
				// target = (limit - initial) / (max - initial). When the limit fell and the target
				// is still above the current fill, the bar grows over m_fogScaleSpeed time units.
				// Otherwise the signed difference itself is the speed, so the bar moves to the
				// target in one time unit.
				if (lastTemperatureUpLimit > actualTemperatureUpLimit)
				{
					if (bufferTargetFillAmount - _bufferBarCurrentAmount > 0)
					{
						_bufferBarIncreaseSpeed = (bufferTargetFillAmount - _bufferBarCurrentAmount) / WorldManager.Instance.m_fogScaleSpeed;
					}
					else
					{
						_bufferBarIncreaseSpeed = bufferTargetFillAmount - _bufferBarCurrentAmount;
					}
					_bufferBarTargetFillAmount = bufferTargetFillAmount;

				}
				else if (lastTemperatureUpLimit < actualTemperatureUpLimit)
				{
					// A rising limit always animates over m_fogScaleSpeed units. For example, from
					// 0.4 to 0.6 with m_fogScaleSpeed 2 gives 0.1 per unit, which takes 2 units.
					_bufferBarIncreaseSpeed = (bufferTargetFillAmount - _bufferBarCurrentAmount) / WorldManager.Instance.m_fogScaleSpeed;
					_bufferBarTargetFillAmount = bufferTargetFillAmount;
				}

				// Run the animation only when "isNeedAnimation" is true.
				if (isNeedAnimation)
				{
					// Temperature promotion is not corresponded to the current temperature.
					var currentFillAmm = (currentWorldTemperature - globalTable.InitialTempature) / (globalMaxTemperature - globalTable.InitialTempature);
					// The animated fill never starts below the current world temperature's fill.
					// The larger of the two is kept.
					_bufferBarCurrentAmount = _bufferBarCurrentAmount > currentFillAmm ? _bufferBarCurrentAmount : currentFillAmm;

					bufferImage.fillAmount = _bufferBarCurrentAmount;
				}
				// Do not show the animation
				else
				{
					// Without animation the bar jumps straight to the target and the per-frame
					// update stays idle.
					_bufferBarIncreaseSpeed = 0;
					_bufferBarCurrentAmount = _bufferBarTargetFillAmount;
					bufferImage.fillAmount = _bufferBarTargetFillAmount;
				}
			}
		}

		/// <summary>
		/// Flash variant of the buffer update. It runs only after some pollution ability is
		/// learned, and it shares the speed and target fields with OnUpdateTemperatureBufferBar.
		/// </summary>
		public void OnUpdateTemperatureBufferFlashBar(float lastUpLimitTemperature)
		{
			// With no pollution ability learned, the buffer and flash state are left unchanged.
			if (!WorldManager.Instance.GetAnyPollutionAbilityLearned())
			{
				return;
			}

			float currentWorldTemperature = WorldManager.Instance.WorldTemperature;
			float globalMaxTemperature = globalTable.DisplayMaxTemperature;
			float actualTemperatureUpLimit = WorldManager.Instance.GetUpLimitTemperatureForHUD();
			if (currentWorldTemperature < actualTemperatureUpLimit)
			{
				// Set the value of "_bufferBarTargetFillAmount" as the target fillAmount.
				// 1.Set "_bufferBarIncreaseSpeed" according to the new up limit, and the last up limit calculate the amount.
				float bufferTargetFillAmount = (actualTemperatureUpLimit - globalTable.InitialTempature) / (globalMaxTemperature - globalTable.InitialTempature);
				if (lastUpLimitTemperature > actualTemperatureUpLimit)
				{
					if (bufferTargetFillAmount - _bufferBarCurrentAmount > 0)
					{
						_bufferBarIncreaseSpeed = (bufferTargetFillAmount - _bufferBarCurrentAmount) / WorldManager.Instance.m_fogScaleSpeed;
					}
					else
					{
						_bufferBarIncreaseSpeed = bufferTargetFillAmount - _bufferBarCurrentAmount;
					}
					_bufferBarTargetFillAmount = bufferTargetFillAmount;

				}
				else if (lastUpLimitTemperature < actualTemperatureUpLimit)
				{
					_bufferBarIncreaseSpeed = (bufferTargetFillAmount - _bufferBarCurrentAmount) / WorldManager.Instance.m_fogScaleSpeed;
					_bufferBarTargetFillAmount = bufferTargetFillAmount;

					// Flash bar
					OnFlashTemperatureBar(true);
				}

				// Temperature promotion is not corresponded to the current temperature.
				if (_bufferBarCurrentAmount == 0)
				{
					// A current amount of 0 is read as not yet started, so the flash bar is seeded
					// from the current world temperature instead of starting from empty.
					_bufferBarCurrentAmount = (currentWorldTemperature - globalTable.InitialTempature) / (globalMaxTemperature - globalTable.InitialTempature);
				}
				bufferFlashImage.fillAmount = _bufferBarCurrentAmount;
			}

		}

		/// <summary>
		/// Update daemon role temperature buffer bar. Invoked from Update() every frame.
		/// </summary>
		public void _OnUpdateTemperatureBufferBar_FillAmount()
		{
			// Advances the buffer fill by speed times game delta time, so the animation stops
			// while game time is paused.
			var _bufferBarIncreaseAmount = _bufferBarIncreaseSpeed * TimeManager.Instance.deltaTime;
			_bufferBarCurrentAmount += _bufferBarIncreaseAmount;
			bufferImage.fillAmount = _bufferBarCurrentAmount;
			bufferFlashImage.fillAmount = _bufferBarCurrentAmount;

			// Once the fill passes the target in the direction of travel, bufferImage is snapped
			// to the target and the speed is zeroed so it does not move further.
			if ((_bufferBarIncreaseSpeed > 0 && _bufferBarTargetFillAmount <= _bufferBarCurrentAmount) || 
				(_bufferBarIncreaseSpeed < 0 && _bufferBarTargetFillAmount >= _bufferBarCurrentAmount))
			{
				// Achieve the target, set the final number.
				bufferImage.fillAmount = _bufferBarTargetFillAmount;
				_bufferBarIncreaseSpeed = 0;
			}
		}

		/// <summary>
		/// Refreshes the thermometer from the world temperature. isShowPanel forces the phase
		/// images, highlight marks and stable-phase tag to match the current phase. Without it
		/// those stay as they are, and only PlayChangePhaseAnimation switches them.
		/// </summary>
		private void _UpdateTemperature(bool isShowPanel = false)
		{
			#region Update temperature

			var maxTemperature = globalTable.DisplayMaxTemperature;
			var worldTemperature = WorldManager.Instance.WorldTemperature;

			// The same offset mapping as the precast mask. trueTemper is the thermometer fill, and
			// the mask covers 1 - trueTemper.
			var phaseScale = (maxTemperature - globalTable.InitialTempature) / (1 - initialTempFillAmount);
			var trueTemper = initialTempFillAmount + (worldTemperature - globalTable.InitialTempature) / phaseScale;

			_temperatureText.text = worldTemperature.ToString("F2") + "°C";
			switch (WorldManager.Instance.CurrentGamePhase)
			{
				case GamePhase.Phase1:
					phase1Image.enabled = true;
					phase2Image.enabled = false;
					phase3Image.enabled = false;
					phase1Image.fillAmount = trueTemper;
					break;

				case GamePhase.Phase2:
					if (isShowPanel)
					{
						phase1Image.enabled = false;
						phase2Image.enabled = true;
						phase3Image.enabled = false;
					}
					// Outside a show, the phase image that was already enabled keeps being filled,
					// so the previous phase's bar keeps growing until PlayChangePhaseAnimation
					// swaps images.
					if (phase1Image.isActiveAndEnabled)
					{
						phase1Image.fillAmount = trueTemper;
					}
					if (phase2Image.isActiveAndEnabled)
					{
						phase2Image.fillAmount = trueTemper;
					}
					break;

				case GamePhase.Phase3:
				case GamePhase.Phase4:
					if (isShowPanel)
					{
						phase1Image.enabled = false;
						phase2Image.enabled = false;
						phase3Image.enabled = true;
					}
					if (phase2Image.isActiveAndEnabled)
					{
						phase2Image.fillAmount = trueTemper;
					}
					if (phase3Image.isActiveAndEnabled)
					{
						phase3Image.fillAmount = trueTemper;
					}
					break;

				default:
					break;
			}

			// Highlight marks are indexed from 0 for the first phase, so the mark at (int)phase -
			// 1 is lit.
			if (isShowPanel) {
				for (int i = 0; i < _tempMarkHighlightList.Count; i++)
				{
					if (i == (int)WorldManager.Instance.CurrentGamePhase - 1)
					{
						_tempMarkHighlightList[i].SetActive(true);
					}
					else
					{
						_tempMarkHighlightList[i].SetActive(false);
					}
				}
			}


			((RectTransform)themometerMaskTrans).GetComponent<Image>().fillAmount = 1f - trueTemper;

			if (isShowPanel) {
				// The tag reads initial temperature plus twice the phase's numeric value. With
				// initial 14 and a phase value of 2 it shows "18°C". A phase index past the tag
				// list hides every tag.
				var current_phase = (int)WorldManager.Instance.CurrentGamePhase - 1;
				StringBuilder stringBuilder = new StringBuilder(string.Empty);
				float current_temp = current_phase + 1;
				float i = WorldManager.Instance.GlobalTable.InitialTempature + current_temp * 2;
				string str = i.ToString(string.Empty);
				string tempStr = stringBuilder.AppendFormat("{0}°C", str).ToString();

				for (int i1 = 0; i1 < stablePhaseTagList.Count; i1++)
				{
					if (current_phase < stablePhaseTagList.Count)
					{
						if (i1 == current_phase)
						{
							stablePhaseTagList[i1].SetActive(true);
							stablePhaseTagList[i1].GetComponentInChildren<Text>().text = tempStr;
						}
						else
						{
							stablePhaseTagList[i1].SetActive(false);
						}
					}
					else
					{
						stablePhaseTagList[i1].SetActive(false);
					}
				}
			}
			#endregion

			// The first time the temperature reaches the disaster-bar threshold while the button
			// is still covered, the button is uncovered (only once a start region is chosen) and
			// the phase animation plays.
			if (disableButtonImage.activeSelf && SequenceManager.Instance.IsDisasterButtonShow && WorldManager.Instance.WorldTemperature >= WorldManager.Instance.DisasterBarShowTemperature)
			{
				if (WorldManager.Instance.StartRegionChoosed)
				{
					disableButtonImage.SetActive(false);
				}
				PlayChangePhaseAnimation();
			}

			//Play animation when phase changes.
			else if (_isPhaseTutorialHappend && _lastGamePhase != WorldManager.Instance.CurrentGamePhase) {
				// Otherwise, after the phase tutorial, a phase change since the last check replays
				// the animation and records the new phase.
				PlayChangePhaseAnimation();
				_lastGamePhase = WorldManager.Instance.CurrentGamePhase;
			}

		}

		/// <summary>
		/// Swaps to the current phase's thermometer image, highlight mark and stable tag using the
		/// same mapping as _UpdateTemperature. The sound and VFX play only when the phase differs
		/// from previousGamePhase.
		/// </summary>
		public void PlayChangePhaseAnimation() {
			var maxTemperature = globalTable.DisplayMaxTemperature;
			var worldTemperature = WorldManager.Instance.WorldTemperature;

			var phaseScale = (maxTemperature - globalTable.InitialTempature) / (1 - initialTempFillAmount);
			var trueTemper = initialTempFillAmount + (worldTemperature - globalTable.InitialTempature) / phaseScale;

			switch (WorldManager.Instance.CurrentGamePhase)
			{
				case GamePhase.Phase1:
					phase1Image.enabled = true;
					phase2Image.enabled = false;
					phase3Image.enabled = false;
					phase1Image.fillAmount = trueTemper;
					break;

				case GamePhase.Phase2:
					phase1Image.enabled = false;
					phase2Image.enabled = true;
					phase3Image.enabled = false;
					phase2Image.fillAmount = trueTemper;
					break;

				case GamePhase.Phase3:
				case GamePhase.Phase4:
					phase1Image.enabled = false;
					phase2Image.enabled = false;
					phase3Image.enabled = true;
					phase3Image.fillAmount = trueTemper;
					break;
			}
			// Recording the phase here stops the else-branch in _UpdateTemperature from replaying
			// this animation on the next period.
			_lastGamePhase = WorldManager.Instance.CurrentGamePhase;

			for (int i = 0; i < _tempMarkHighlightList.Count; i++) {
				if (i == (int)WorldManager.Instance.CurrentGamePhase - 1) {
					_tempMarkHighlightList[i].SetActive(true);
				}
				else {
					_tempMarkHighlightList[i].SetActive(false);
				}
			}

			var current_phase = (int)WorldManager.Instance.CurrentGamePhase - 1;
			StringBuilder stringBuilder = new StringBuilder(string.Empty);
			float current_temp = current_phase + 1;
			float i1 = WorldManager.Instance.GlobalTable.InitialTempature + current_temp * 2;
			string str = i1.ToString(string.Empty);
			string tempStr = stringBuilder.AppendFormat("{0}°C", str).ToString();

			for (int i = 0; i < stablePhaseTagList.Count; i++) {
				if (current_phase < stablePhaseTagList.Count) {
					if (i == current_phase) {
						stablePhaseTagList[i].SetActive(true);
						stablePhaseTagList[i].GetComponentInChildren<Text>().text = tempStr;
					}
					else {
						stablePhaseTagList[i].SetActive(false);
					}
				}
				else {
					stablePhaseTagList[i].SetActive(false);
				}
			}

			if (WorldManager.Instance.CurrentGamePhase != previousGamePhase)
			{
                SoundManager.PlaySFX("hud_ingame_unlock_disaster");
                previousGamePhase = WorldManager.Instance.CurrentGamePhase;

                // Turning the VFX object off and on restarts it even if it was still active from
                // an earlier change.
                ChangePhaseVfx.SetActive(false);
                ChangePhaseVfx.SetActive(true);
			}
		}

		/// <summary>
		/// SCENARIO5 shows dark force points against the corruption threshold from
		/// WinLoseManager_Scenario5 and marks CCP as started. Other scenarios show cities
		/// remaining. Both then refresh the CCS bar.
		/// </summary>
		private void _UpdateOverviewInfo()
		{
			if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
			{
				// WinLoseManager.Instance is cast to WinLoseManager_Scenario5 here. The cast gives
				// null for any other type, and GetDFP would then throw.
				int dfpCorruption = (WinLoseManager.Instance as WinLoseManager_Scenario5).GetDFP();
				scenario4CoinNumber.text = string.Format("{0}/{1}", DarkForceManager.Instance.DarkForcePoints, dfpCorruption);
				scenario4CoinFill.fillAmount = DarkForceManager.Instance.DarkForcePoints * 1f / dfpCorruption;
				WorldManager.Instance.IsCCPStart = true;
			}
			else
			{
				// The fill shows the destroyed share: 30 alive of 40 gives 1 - 30 / 40 = 0.25.
				// forNewLayout adds the total as "30/40".
				var tmpT = (float)WorldManager.Instance.GetTotalCityCount();
				var tmpC = (float)WorldManager.Instance.GetAliveCityCount();
				if (forNewLayout)
				{
					_citiesRemainText.text = tmpC.ToString() + "/" + tmpT.ToString();
				}
				else {
					_citiesRemainText.text = tmpC.ToString();
				}

				if (_cityRemainFill != null)
				{
					_cityRemainFill.fillAmount = 1 - tmpC / tmpT;
				}
			}
			var amount = WorldManager.Instance.BioCCSResearchPoints / globalTable.BioccsFullBudget;

			// The flash plays only when the raw ratio is below the fill currently shown, which is
			// floored to two decimals.
			if (amount >= _ccsProgressFill.fillAmount)
			{
				// No increment, stop the flash
				FlashAnimation.GetComponent<Animator>().StopPlayback();
				FlashAnimation.gameObject.SetActive(false);
			}
			else
			{
				// Flash if there is a increment
				FlashAnimation.gameObject.SetActive(true);
				FlashAnimation.GetComponent<Animator>().SetBool("Play", true);
			}

			_setBioCCSBarPerccent(amount);
		}

		/// <summary>
		/// Shows CCS progress floored to whole percent on the bar, with the unrounded value to two
		/// decimals in the text. It sets the warning strength and moves the progress icon along the
		/// bar.
		/// </summary>
		private void _setBioCCSBarPerccent(float ccsAmount)
		{
			// While a reduce animation is still visible with a nonzero fill, updates are skipped
			// so the animation can finish before the bar moves again.
			if (ReduceAnimation.gameObject.activeSelf && ReduceAnimation.fillAmount != 0)
				return;

			float factor = 100f;
			// Floors to two decimals: 0.4567 becomes 45 / 100 = 0.45.
			float amount = (Mathf.FloorToInt(ccsAmount * factor)) / factor;
			if (amount < _ccsProgressFill.fillAmount)
			{
				Vector3 ccsPos = _ccsProgressFill.transform.localPosition;
				// On a drop, the reduce strip starts at the old fill edge, offset from the fill's
				// centre by (fill - 0.5) * 441. Its width is twice the lost share of 441. For
				// example, from 0.6 to 0.5 the offset is 44.1 and the width 88.2.
				ccsPos.x += (_ccsProgressFill.fillAmount - 0.5f) * 441;
				ReduceAnimation.transform.localPosition = ccsPos;

				ReduceAnimation.fillAmount = 1f;
				ReduceAnimation.GetComponent<RectTransform>().sizeDelta = new Vector2(((_ccsProgressFill.fillAmount - amount) * 441 * 2), 28);
				ReduceAnimation.transform.localScale = _ccsProgressFill.transform.localScale;
				ReduceAnimation.gameObject.SetActive(false);
				ReduceAnimation.gameObject.SetActive(true);
			}

			_ccsProgressFill.fillAmount = amount;
			_ccsProgressText.text = System.Math.Round((ccsAmount * 100f), 2) + "%";

			// The warning animation speed rises with progress: 0.7 above 50%, 1 above 70%, 2 above
			// 95%. At 50% or less the warnings are hidden.
			float warningFactor = 0;
			if (amount > 0.95f)
			{
				warningFactor = 2;
			}
			else if (amount > 0.70f)
			{
				warningFactor = 1;
			}
			else if (amount > 0.5f)
			{
				warningFactor = 0.7f;
			}

			if (warningFactor > 0)
			{
				foreach (var warnAnim in bioCCSWarningAnims)
				{
					if (!warnAnim.activeSelf) warnAnim.SetActive(true);

					var tmpImg = warnAnim.GetComponent<Image>();

					// Above 70% the strong warning sprite is used, otherwise the low one. The
					// sprite and size change only when the sprite differs, so frames without a
					// change skip the assignment.
					if (amount > 0.7f)
					{
						if (tmpImg.sprite != sprite_strong_warning)
						{
							tmpImg.sprite = sprite_strong_warning;
							tmpImg.GetComponent<RectTransform>().sizeDelta = new Vector2(441, 28);
						}
					}
					else
					{
						if (tmpImg.sprite != sprite_low_warning)
						{
							tmpImg.sprite = sprite_low_warning;
							tmpImg.GetComponent<RectTransform>().sizeDelta = new Vector2(441, 28);
						}
					}


					var tmpAnim = warnAnim.GetComponent<Animator>();
					if (tmpImg != null && tmpImg.type == Image.Type.Filled) tmpImg.fillAmount = amount;
					tmpAnim.SetFloat("speed", warningFactor);
				}
			}
			else
			{
				foreach (var warnAnim in bioCCSWarningAnims)
				{
					if (warnAnim.activeSelf) warnAnim.SetActive(false);
				}
			}

			// set Position
			var parentWidth = _ccsProgressIcon.transform.parent.GetComponent<RectTransform>().rect.width;
			// Moves the icon from its start position by the bar width times progress, floored to
			// two decimals. A 400-wide parent at 0.45 moves it 180 units.
			var tmpXOffset = Mathf.FloorToInt(parentWidth * amount * factor) / factor;
			_ccsProgressIcon.localPosition = new Vector2(_initCCSLocalPosition.x + tmpXOffset, _initCCSLocalPosition.y);
			_ccsProgressSpeed.text = WorldManager.Instance.BioCCSSpeed.ToString();
		}

		public bool IsFadeInOutAnimPlaying()
		{
			foreach (Animation anim in FadeInAnimations)
			{
				if (anim.isPlaying)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True while fade animations play, before a start region is chosen, or while a sequence
		/// runs. Most click handlers return early when it is true.
		/// </summary>
		public bool IsForbit
		{
			get
			{
				if (IsFadeInOutAnimPlaying())
				{
					return true;
				}
				if (!WorldManager.Instance.StartRegionChoosed)
				{
					return true;
				}
				if (WorldManager.Instance.IsSequenceStart) return true;
				return false;
			}
		}

		/// <summary>
		/// Plays the HUD fade animations forward, restores link lines that PlayFadeOut hid, and
		/// shows damage info again.
		/// </summary>
		public void PlayFadeIn()
		{
			foreach (Animation anim in FadeInAnimations)
			{
				anim.gameObject.SetActive(true);
				anim.Play();
				foreach (AnimationState ast in anim)
				{
					ast.speed = 1;
				}
			}
			// origionalShowLink is set only by PlayFadeOut, so link lines come back only if they
			// were visible when the HUD last faded out.
			if (origionalShowLink)
			{
				WorldManager.Instance.DisplayWorldwideLinkLines(true);
			}

			DisasterManager.Instance.disasterDamageVFXManager.ShowDamageInfo();
		}

		public void PlayFadeOut()
		{
			DeactiveDescriptionPanel();

			foreach (Animation anim in FadeInAnimations)
			{
				anim.gameObject.SetActive(true);
				anim.Play();

				foreach (AnimationState ast in anim)
				{
					// The same clips play in reverse from their last frame, so fade-out mirrors
					// fade-in.
					ast.speed = -1;
					ast.time = ast.length;
				}

			}

			// Saves the link-line visibility before hiding the lines, for PlayFadeIn to restore.
			origionalShowLink = WorldManager.Instance.IsShowWorldLink;
			if (WorldManager.Instance.IsShowWorldLink)
			{
				WorldManager.Instance.DisplayWorldwideLinkLines(false);
			}

			DisasterManager.Instance.disasterDamageVFXManager.HideDamageInfo();
		}

		/// <summary>
		/// Toggles one description panel. It first hides billboard popups, then either closes the
		/// panel if it is already active or closes the previous one and pops the new one in from
		/// 0.2 scale.
		/// </summary>
		private void _UpdateActiveDescriptionPanel(ref GameObject panel)
		{
            Panel_SourceBillboard panelS = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
		    if (panelS != null)
		    {
		        panelS.HideBillboardPopupPanels();
		    }

			UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false);

			if (_activeDescriptionPanel == panel)
			{
				// Once maxTutorialLayout reaches 4, the awareness description panel stays visible
				// when deselected; only the tracking field is cleared.
				if (WorldManager.Instance.maxTutorialLayout < 4 || _activeDescriptionPanel != descriptionAwarenessPanel)
				{
					_activeDescriptionPanel.SetActive(false);
				}
				_activeDescriptionPanel = null;
			}
			else
			{
				if (_activeDescriptionPanel != null)
				{
					if (WorldManager.Instance.maxTutorialLayout < 4 || _activeDescriptionPanel != descriptionAwarenessPanel)
					{
						_activeDescriptionPanel.SetActive(false);
					}
				}
				_activeDescriptionPanel = panel;
				if (!(_activeDescriptionPanel.activeSelf))
				{
					// The pop-in plays only if the panel was hidden, so a panel that stayed
					// visible keeps its current scale.
					_activeDescriptionPanel.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
					iTween.ScaleAdd(_activeDescriptionPanel.gameObject, new Vector3(0.8f, 0.8f, 0.8f), 0.3f);
					_activeDescriptionPanel.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Hides the open description panel, with the same awareness-panel exception as
		/// _UpdateActiveDescriptionPanel. _activeDescriptionPanel keeps its value.
		/// </summary>
		public void DeactiveDescriptionPanel()
		{
			if (_activeDescriptionPanel != null)
			{
				if (WorldManager.Instance.maxTutorialLayout < 4 || _activeDescriptionPanel != descriptionAwarenessPanel)
				{
					_activeDescriptionPanel.SetActive(false);
				}
			}
		}

		public void OnClickCCPBar()
		{
			if (IsForbit) return;
			// The CCP panel opens only while the CCS icon is exactly white.
			if (_ccsIcon.color != Color.white) return;

			if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL)
			{
				_UpdateActiveDescriptionPanel(ref descriptionCCPPanel_Tutorial);
			}
			else
				_UpdateActiveDescriptionPanel(ref descriptionCCPPanel);
		}

		public void OnClickTemperatureInfo()
		{
			if (IsForbit) return;

			_UpdateActiveDescriptionPanel(ref descriptionTemperaturePanel);

			// After opening, only the entry for the current phase is shown from the scenario's
			// list. Phase4 also shows the last entry.
			if (descriptionTemperaturePanel.activeSelf)
			{
				var current_phase = (int)WorldManager.Instance.CurrentGamePhase - 1;

				List<GameObject> targetList = null;
				if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL)
				{
					targetList = temperaturePanelList_tutorial;
				}
				else if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO2)
				{
					targetList = temperaturePanelList_scenario3;
				}
				else if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
				{
					targetList = temperaturePanelList_scenario4;
				}
				else
				{
					targetList = temperaturePanelList;
				}
				for (int i = 0; i < targetList.Count; i++)
				{
					if (i == current_phase)
					{
						targetList[i].SetActive(true);
					}
					else
					{
						targetList[i].SetActive(false);
					}
				}
				if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase4)
				{
					targetList[targetList.Count - 1].SetActive(true);
				}

			}
		}

		public void OnClickCityInfo()
		{
			if (IsForbit) return;

			if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
			{
				_UpdateActiveDescriptionPanel(ref descriptionCityPanel_Scenario4);
			}
			else
			{
				_UpdateActiveDescriptionPanel(ref descriptionCityPanel);
			}
		}

		public void OnClickAwarenessInfo()
		{
			if (IsForbit) return;
			// With exactly one unlocked region the awareness description does not open.
			if (WorldManager.Instance.unlockRegions.Count == 1) return;
			_UpdateActiveDescriptionPanel(ref descriptionAwarenessPanel);
		}

		/// <summary>
		/// Runs every frame while the CCP panel is open. Each region in the dictionary needs a row
		/// in m_descriptionCCPDictionary, otherwise the indexer throws.
		/// </summary>
		private void _OnUpdateCCPStats()
		{
			if (!descriptionCCPPanel.activeSelf) return;

			foreach (var tmpR in WorldManager.Instance.GetRegionDictionary().Values)
			{
				var id = tmpR.regionId;

				string tempStr = "LOC_UI_Ability_Tab_Abbr_";
				StringBuilder stringBuilder = new StringBuilder(tempStr);
				string actLocalTag = stringBuilder.Append(id.ToString()).ToString();

				// The localization key is "LOC_UI_Ability_Tab_Abbr_" followed by the region id.
				// The background shows the region's awareness percentage and the foreground its
				// HUD awareness ratio.
				m_descriptionCCPDictionary[id].regionName.text = LocalizationManager.Instance.GetText(actLocalTag);
				m_descriptionCCPDictionary[id].barBackground.fillAmount = tmpR.RegionAwarenessPercentage;
				m_descriptionCCPDictionary[id].barForeground.fillAmount = tmpR.GetAwarenessStatsForHUD();
				m_descriptionCCPDictionary[id].labCount.text = tmpR.GetLeoLabCount().ToString();
			}
		}

		/// <summary>
		/// The effect's coroutine is run on ApplicationMgr. callBack runs once the coin reaches the
		/// end transform.
		/// </summary>
		public void PlayPhaseChangeCoinEffect(int nStartTranIndex, Action callBack)
		{
			ApplicationMgr.Instance.StartCoroutine(PhaseChangeCoinEffect_Cor(nStartTranIndex, callBack));
		}

		/// <summary>
		/// Takes the coin from the pool when IsDarkForceVFX3D is set, otherwise instantiates the
		/// prefab, and returns it the same way afterwards. nStartTranIndex must be a valid index
		/// into scenario2PhaseChangeCoinEffectStartTran.
		/// </summary>
		private IEnumerator PhaseChangeCoinEffect_Cor(int nStartTranIndex, Action callBack)
		{
			GameObject go = null;
			if (DarkForceManager.Instance.IsDarkForceVFX3D)
			{
				go = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DARKFORCE_POINT_SCENARIO_2_HUD_NEW);
			}
			else {
				go = Instantiate(scenario2PhaseChangeCoinEffect) as GameObject;
			}
			go.transform.SetParent(this.transform);
			go.transform.localScale = Vector3.one;

			DarkForcePoint_PhaseChange mono = go.GetComponent<DarkForcePoint_PhaseChange>();
			mono.StartTran = scenario2PhaseChangeCoinEffectStartTran[nStartTranIndex];
			mono.EndTran = scenario2PhaseChangeCoinEffectEndTran;
			mono.Reset();

			// Waits one frame at a time until the coin component reports it has stopped moving.
			while (mono.IsMoving)
			{
				yield return null;
			}

			if (DarkForceManager.Instance.IsDarkForceVFX3D)
			{
				SimpleObjectPool.Instance.RecycleObject(go);
			}
			else {
				Destroy(go);
			}

			if (callBack != null)
			{
				callBack.Invoke();
			}
		}

		#region Time speed control

		public void OnClickTimeAccelerate()
		{
			if (IsForbit) return;

			_UpdateTimeButtonVisualState(ETimeButtonState.ACCELERATE);
			TimeManager.Instance.TimeAccelerate();

			SoundManager.PlaySFX("ui_general_click");
		}

		public void OnClickTimePause()
		{
			if (IsForbit) return;

			_UpdateTimeButtonVisualState(ETimeButtonState.PAUSE);
			TimeManager.Instance.TimePause();

			SoundManager.PlaySFX("ui_general_click");
		}

		public void OnClickTimePlay()
		{
			if (IsForbit) return;

			_UpdateTimeButtonVisualState(ETimeButtonState.PLAY);

			SoundManager.PlaySFX("ui_general_click");

			TimeManager.Instance.TimePlay();
		}

		public void ResetTimeButtonVisualState()
		{
			_UpdateTimeButtonVisualState(ETimeButtonState.PLAY);
		}

		public Image TimeButtonImage_Acclerate;
		public Image TimeButtonImage_Play;
		public Image TimeButtonImage_Pause;

		/// <summary>
		/// Resets all three buttons to white, then tints only the selected one light blue, so
		/// exactly one button looks active.
		/// </summary>
		private void _UpdateTimeButtonVisualState(ETimeButtonState state)
		{
			TimeButtonImage_Acclerate.color = Color.white;
			TimeButtonImage_Pause.color = Color.white;
			TimeButtonImage_Play.color = Color.white;

			switch (state)
			{
				case ETimeButtonState.PLAY:
					TimeButtonImage_Play.color = new Color(0.2f, 0.8f, 1);
					break;

				case ETimeButtonState.PAUSE:
					TimeButtonImage_Pause.color = new Color(0.2f, 0.8f, 1);
					break;

				case ETimeButtonState.ACCELERATE:
					TimeButtonImage_Acclerate.color = new Color(0.2f, 0.8f, 1);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// The count is drawn at full opacity while Button_Evil is interactable and at 0.65
		/// otherwise.
		/// </summary>
		private void _SetDarkForcePoints(int number)
		{
			if (Button_Evil.interactable)
			{
				Number_DarkForcePoints.GetComponent<CanvasGroup>().alpha = 1.0f;
			}
			else {
				Number_DarkForcePoints.GetComponent<CanvasGroup>().alpha = 0.65f;
			}
			Number_DarkForcePoints.text = number + string.Empty;
		}

		#endregion

		public void AddScrollingNews(string content)
		{
			WorldManager.Instance.newsWaitToShow.Add(content);
		}

		/// <summary>
		/// Queues news under a priority key and creates the list on first use. GetNextScrollNews
		/// reads only this dictionary.
		/// </summary>
		public void AddScrollingNews(int nPriority, string content)
		{
			if (!WorldManager.Instance.newsWaitToShowDic.ContainsKey(nPriority))
			{
				WorldManager.Instance.newsWaitToShowDic.Add(nPriority, new List<string>());
			}
			WorldManager.Instance.newsWaitToShowDic[nPriority].Add(content);
		}


		/// <summary>
		/// Puts the text just outside the right mask: the mask's x minus the parent's x (converting
		/// to the parent's local space) plus the mask width. The shared target is set to that start
		/// point.
		/// </summary>
		private void _InitialScrollingNews(Text contentText, string content)
		{
			contentText.text = content;
			var initPos = contentText.transform.localPosition;

			if (_rightMask == null) _rightMask = contentText.transform.parent.parent.FindChild("news_mask_r");

			// _rightMask is found lazily by name two levels up and cached for both news slots.
			initPos.x = _rightMask.localPosition.x - contentText.transform.parent.localPosition.x + _rightMask.GetComponent<RectTransform>().rect.width;
			contentText.transform.localPosition = initPos;
			_scrollingTargetPosition = contentText.transform.localPosition;

		}

		/// <summary>
		/// Takes the first item from the first non-empty list in the dictionary's enumeration
		/// order. When all lists are empty it returns an empty string, and an empty slot counts as
		/// finished, so it stays idle.
		/// </summary>
		private string GetNextScrollNews()
		{
			foreach (var news in WorldManager.Instance.newsWaitToShowDic)
			{
				if (news.Value.Count > 0)
				{
					string tar = news.Value[0];
					news.Value.RemoveAt(0);
					return tar;
				}
			}
			return string.Empty;
		}

		private Transform _rightMask;
		/// <summary>
		/// Two text slots alternate. A finished slot loads the next item only when the other slot
		/// is empty or has scrolled far enough, so items never overlap.
		/// </summary>
		private void _UpdateScrollingNews()
		{
			// If old content finished scrolling
			if (_UpdateOneScrollingNews(Text_NewsContent))
			{
				if (_IsContentBlockScreen(Text_NewsContent_2) == false)
				{
					string next = GetNextScrollNews();
					_InitialScrollingNews(Text_NewsContent, next);
				}
			}

			// If new content finished scrolling
			if (_UpdateOneScrollingNews(Text_NewsContent_2))
			{
				if (_IsContentBlockScreen(Text_NewsContent) == false)
				{
					string next = GetNextScrollNews();
					_InitialScrollingNews(Text_NewsContent_2, next);
				}
			}
		}

		private Vector3 _scrollingTargetPosition = new Vector3();
		/// <summary>
		/// Moves one slot left toward the point where its right edge reaches the "News" label, and
		/// returns true once it arrives or holds no text. The shared target field is recomputed for
		/// each slot before use.
		/// </summary>
		private bool _UpdateOneScrollingNews(Text contentText)
		{
			bool result = false;
			_scrollingTargetPosition.x =
				Text_News.transform.localPosition.x - contentText.GetComponent<RectTransform>().rect.width - contentText.transform.parent.localPosition.x;

			if (contentText.text == string.Empty || contentText.transform.localPosition  == _scrollingTargetPosition )
			{
				result = true;
			}
			else
			{
				var moveSpeed = scrollingNewsMovSpeed;
				var dif = _scrollingTargetPosition - contentText.transform.localPosition;

				contentText.transform.Translate(dif.normalized * TimeManager.Instance.deltaTime * moveSpeed, Space.Self);

				var dif2 = _scrollingTargetPosition - contentText.transform.localPosition;
				// Overshoot shows up as a sign change in the x difference. For example, -5 before
				// the move and +2 after gives a negative product, so the text snaps to the target,
				// as it also does within 1 unit.
				var exceedX = (dif2.x * dif.x < 0 )? true : false;
				if (dif2.magnitude < 1 || exceedX)
				{
					contentText.transform.localPosition = _scrollingTargetPosition;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Minimum gap, in local units, between the tail of one news item and the start of the
		/// next.
		/// </summary>
		private float distanceInterval = 900;
		private bool _IsContentBlockScreen(Text contentText)
		{
			bool result = true;
			if (_rightMask == null) _rightMask = contentText.transform.parent.parent.FindChild("news_mask_r");
			var contentX = _rightMask.localPosition.x - contentText.transform.parent.localPosition.x + _rightMask.GetComponent<RectTransform>().rect.width;
			contentX -= contentText.GetComponent<RectTransform>().rect.width;
			// The slot stops blocking once its left edge has moved more than its own width plus
			// 900 past the start point. With start 600 and width 300, that means x below -600.
			if (contentText.text == string.Empty 
				|| contentX - contentText.transform.localPosition.x > distanceInterval )
			{
				result = false;
			}

			return result;
		}

		private bool IsBreakingNewsShowed()
		{
			if (breakingNewsObj.activeSelf)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Only queues the id. _UpdatePerPeriod starts the banner on a later game-time step.
		/// </summary>
		public void AddCityDestroyDisplay(int CityId)
		{
			cityDestroyList.Add(CityId);
		}

		public void OnUpdateCoolDownForDisaster(float fillAmount)
		{
			disasterCoolDown.fillAmount = fillAmount;
		}

		/// <summary>
		/// Builds one banner from all queued city names. It fades in over about one second, slides
		/// the content in, holds, scrolls it out at constant speed and fades out, then removes the
		/// tween and hides the banner.
		/// </summary>
		private IEnumerator PlayBreakingNews()
		{
			breakingNewsObj.SetActive(true);
			var canvas = breakingNewsObj.transform.GetComponent<CanvasGroup>();
			canvas.alpha = 0;

			var contentPos = breakingNewsContent.transform.localPosition;
			// Content starts at x 640 and eases in to -220 over 2 s after a 0.2 s delay.
			contentPos.x = 640;
			breakingNewsContent.transform.localPosition = contentPos;

			breakingNewsCityText.text = string.Empty;
			breakingNewsTimeText.text = LocalizationManager.Instance.GetText("LOC_MonthFull_" + TimeManager.Instance.GameTime.Month);
			breakingNewsTimeText.text += " " + TimeManager.Instance.GameTime.Year;
			for (int i = 0; i < cityDestroyList.Count; i++)
			{
				if (i != 0)
				{
					breakingNewsCityText.text += ", ";
				}
				breakingNewsCityText.text += LocalizationManager.Instance.GetText("LOC_City_" + cityDestroyList[i]);
			}
			// Clearing here lets cities destroyed while the banner plays queue up for the next
			// banner.
			cityDestroyList.Clear();

			yield return new WaitForSeconds(0.2f);
			contentPos.x = -220;
			iTween.MoveTo(breakingNewsContent, iTween.Hash("position", contentPos, "time", 2f, "easetype", iTween.EaseType.easeInQuad, "looptype", iTween.LoopType.none, "isLocal", true));

			while (canvas.alpha < 1)
			{
				canvas.alpha += 1f * Time.deltaTime;
				yield return null;
			}

			// The exit point is pushed left by the city text's width so the whole line scrolls out
			// before the end.
			contentPos.x = -940 - breakingNewsCityText.rectTransform.sizeDelta.x;
			yield return new WaitForSeconds(2.2f);
			iTween.MoveTo(breakingNewsContent, iTween.Hash("position", contentPos, "speed", 200f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.none, "isLocal", true));
			yield return null;
			// The fade-out starts once the content is within 400 units of its exit point, while it
			// is still moving.
			while (Mathf.Abs(contentPos.x - breakingNewsContent.transform.localPosition.x) > 400)
			{
				yield return null;
			}
			while (canvas.alpha > 0)
			{
				canvas.alpha -= 1f * Time.deltaTime;
				if (canvas.alpha < 0)
				{
					canvas.alpha = 0;
				}
				yield return null;
			}

			// Removes any tween still attached, so the next banner's tweens start on a clean
			// object.
			if (breakingNewsContent.transform.GetComponent<iTween>() != null)
			{
				Destroy(breakingNewsContent.transform.GetComponent<iTween>());
			}

			breakingNewsObj.SetActive(false);
		}

		/// <summary>
		/// Plays the floating "+points" number and the scale pulse on the dark force counter.
		/// </summary>
		private void OnDarkForcePointIncreasedHandler(object sender, DarkForcePointIncreasedEventArgs args)
		{
			_darkForcePointFloatManager.Play(args.darkForcePoint);
			_darkForcePointScale.Play();
		}

		private void OnDisasterPointIncreasedHandler(object sender, DisasterPointIncreasedEventArgs args)
		{
			_disasterPointFloatManager.Play(args.disasterPoint);
		}

		/// <summary>
		/// Outside sequences, the disaster creator is hidden in Phase1 and shown in every later
		/// phase.
		/// </summary>
		private void OnGamePhaseChangeInternal(object sender, GamePhaseChangeEventArgs args)
		{
			if (WorldManager.Instance.IsSequenceStart == false)
			{
				_uiDisaterCreator.gameObject.SetActive(!(args.current == GamePhase.Phase1));
			}
		}
	}
}

/*
 * Holds the game world's state and runs its per-period simulation as a single Unity component
 * reached through Instance. Initialize instantiates the earth model and walks its hierarchy,
 * parsing numeric ids out of object names to build regions, blocks, city source nodes, harbors and
 * disaster start points; Reset then sets starting values from the global static table. Each period
 * OnUpdatePerPeriod checks the game phase, refreshes ability link lines and harbors, moves surplus
 * carbon into the stored total that drives world temperature, and records a chart sample keyed by
 * month. Other managers query regions, cities and temperature through its API, and the PM_ methods
 * choose target cities for the Leo character. Serialize and Deserialize save and restore this
 * state under numeric string keys.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.UI;
using Assets.Script.Localization;
using Assets.Script.GamePlay.Visual;
using Assets.Script.SaveLoad;
using Assets.Script.Manager.General;

namespace Assets.Script.Manager
{
    /// <summary>
    /// 管理世界数据
    /// 游戏状态数据统一由WorldManager进行管理
    /// 数据采集，计算，更新等统一由WorldManager完成
    /// </summary>
    public class WorldManager : MonoBehaviour, ISerializableData
    {
        #region Variables
        public int co2BubbleCollectTime = 5;
        public GameObject moneyPackPrefab;
        // Disaster Icon Setting
        [SerializeField]
        protected bool _isShowDisasterButtonAtBeginning;
        public int shelterWeightForHPRatio_Low;
        public int shelterWeightForHPRatio_Mid;
        public int shelterWeightForHPRatio_High;
        public int shelterWeightForHPValue_Low;
        public int shelterWeightForHPValue_Mid;
        public int shelterWeightForHPValue_High;
        public List<int> unlockRegions;

        [Tooltip("Parameters about hint-fog-animation")]
        [Space(10)]
        public Material hintFogMaterial;

        public RuntimeAnimatorController highlightFogAnimator;
        public Material highlightFogMaterial;
        public Material normalFogMaterial;

        public float hintFogExpansionTime = 0.35f;
        [Range(0, 1)]
        public float co2EffectBaseAlpha;
        public float co2EffectTopAlpha = 1f;

        public int exportFogExpansionTurns = 30;
        public float highlightFogScale = 1f;

        public GameObject CoinPrefab;

        /// <summary>
        /// Tag names that _RecursiveChildOnTag, ResetObjAnimationSpeed and _OnGameSpeedChange look
        /// for when applying the game speed to Animation, Animator and ParticleSystem components;
        /// the iTween tag is not read by any of those methods.
        /// </summary>
        public string tag_animation = "Animation";
        public string tag_animator = "Animator";
        public string tag_animation_iTween = "iTweenAnimation";
        public string tag_particle = "Particle";

        /// <summary>
        /// Members carry explicit values starting at 1, so the default value 0 names no member of
        /// this enum.
        /// </summary>
        public enum EStartPointType
        {
            HURRICANE = 1,
            TSUNAMI = 2,
        }


        /// <summary>
        /// Pairs one disaster type with the list of source ids it starts from; the constructor
        /// seeds the list with a single id and callers can append more to sourceIdList.
        /// </summary>
        internal class StartPointData
        {
            public List<int> sourceIdList;
            public EStartPointType disasterType;
            public StartPointData(int sourceId, EStartPointType type)
            {
                sourceIdList = new List<int>();
                sourceIdList.Add(sourceId);
                disasterType = type;
            }
        }

        #region TutorialMode
        public List<int> TutorialDisasterBlockCandidates;
        /// <summary>
        /// Block ids join the region id and a three-digit block number (see _Init_LandMesh), so
        /// 1018 is block 18 of region 1. While IsSequenceStart is set, a map click dispatches
        /// EarthClickEventArgs only when it hits this block.
        /// </summary>
        public int TutorialDisasterBlockId = 1018;
        #endregion

        #region City Icon Color
        /// <summary>
        /// City ids are the region id followed by the two-digit city number parsed in _Init_Source,
        /// so 103 is city 03 of region 1 and 507 is city 07 of region 5.
        /// </summary>
        public List<int> mountainCities = new List<int>() { 103, 202, 203, 303, 402, 507 };
        #endregion

        #region Landscape Indicator Setting
        public Color color_city;
        public Color color_mountain;
        public Color color_river;
        public Color color_forest;
        public Color color_crops;
        public Color color_barren;
        public Color color_desert;
        public Color color_sea;
        public Color color_ice;
        public float color_landcape_level1 = 0.2f;
        public float color_landcape_level2 = 0.5f;
        public float color_landcape_level3 = 1f;

        public float color_landcape_blendTime = 0.5f;
        public float color_landcape_spread_speed = 0.5f;
        /// <summary>
        /// Filled by _InitLandscapeIndicatorSetting during Initialize and exposed read-only by
        /// LandscapeColorSetting; it stays null until then, like the sprite and text maps below.
        /// </summary>
        protected Dictionary<ELandscapeType, Color> _landscapeColorSetting;

        public Sprite sprite_city;
        public Sprite sprite_mountain;
        public Sprite sprite_river;
        public Sprite sprite_forest;
        public Sprite sprite_crops;
        public Sprite sprite_barren;
        public Sprite sprite_desert;
        public Sprite sprite_sea;
        public Sprite sprite_ice;
        protected Dictionary<ELandscapeType, Sprite> _landscapeSpriteSetting;

        protected Dictionary<ELandscapeType, string> _landscapeTextSetting;

        public GameObject landscapeIconPrefab;
        public List<Color> color_icon_learned;
        public List<Color> color_icon_unlearned_hasMoney;
        public List<Color> color_icon_flash;
        #endregion

        public float DamageToExpelLeo = 80f;
        public List<float> regionPreference;

        //UI shows for contribution window
        public Font font;

        //To show the text that the pollution show on UI
        public GameObject UIPollutionText;
        /// <summary>
        /// Backing count for PopulationGrowthTimes. Initialize and Reset zero this field directly,
        /// bypassing the property setter, so resetting it does not make any city grow.
        /// </summary>
        protected int _PopulationGrowthTimes;
        public GameObject CO2VFXPrefab;
        [HideInInspector]
        public float DisasterAffectCityAlpha = 0.7f;

        //AbilityListMenu shows if MenuBar reachs this distance
        public float AbilityMenuBarMax = 10f;

        //This shows how many percentage minimum value the CCSBar fog is 
        public float fogLevelMin;
        public float fogLevelMax = 0.5f;

        //The warning threshold for the CCSbar
        public float CCSBarWarningPercent = 0.6f;

        //The warning threshold for the Awarebar
        public float AwarenessWarningPercent = 0.8f;

        public float threshold_YellowCityIcon = 0.3f;
        public float threshold_RedCityIcon = 0.7f;

        //New coin get
        public float OneCoinValue = 5f;    //Specific coin number to the get
        public float CoinMaxXOffset = 1f;    //Coin get max x offset
        public float CoinMaxYOffset = 1f;    //Coin get max y offset

        //CityState data
        public int CityState1 = 400;
        public int CityState2 = 700;
        public int CityState3 = 1000;
        public float DisasterBarShowTemperature = 17f;//The temperature where DisasterBar should be shown

        public int PopulationGrowthInterval = 360;

        /// <summary>
        /// Keyed by regionId * 100 + link number, so the harbor of region 3 on link 7 is 307.
        /// InitializeLinkLine creates one entry for each end of every import/export link, and
        /// _OnUpdateLinkLine and _resetLinkLineAndHarbor look entries up with the same formula, so
        /// all three must agree on it.
        /// </summary>
        public Dictionary<int, HarborData> harborDatas = new Dictionary<int, HarborData>();
        /// <summary>
        /// Filled by _Init_Harbor during the model walk, before InitializeLinkLine runs.
        /// InitializeLinkLine indexes it with the regionId * 100 + link key of each harbor it
        /// creates, so every harbor that an import/export link needs has to exist as a model object
        /// with that number.
        /// </summary>
        public Dictionary<int, GameObject> harborObjects = new Dictionary<int, GameObject>();

        public float fogModifyPercentage = 0.3f;

        /// <summary>
        /// Regions whose fog is currently flashing. When OnUnRegisterFlashFogRegion empties the
        /// set, the HUD temperature bar stops flashing; Reset clears it.
        /// </summary>
        protected HashSet<int> _flashFogRegion = new HashSet<int>();

        // Leo1.0
        public float PM_LeoSpeedNewsModifier = 1f;
        public float PM_CCSIncreaseFromLabs = 0f;
        public int PM_LeoCurrentPhase = 0;
        public int PM_GameStateFlag = 0;
        public int PM_LeoLabCount = 0;
        /// <summary>
        /// Cities holding a Leo lab. PM_AddCityInLabList and PM_RemoveCityInLabList change
        /// PM_LeoLabCount together with this list, and both are saved under separate keys.
        /// </summary>
        private List<int> PM_LeoLabList = new List<int>();
        public float PM_LeoEmissionThreshold = 0f;
        public float PM_LeoAwarenessThreshold = 0f;
        public int PM_LeoActionMode = 0;

        public int PM_LeoCountdownTime = 0;
        public int PM_LeoAppearInterval = 0;
        public int PM_LeoReAppearInterval = 0;
        public int PM_LeoCurrentActionInterval = 0;
        public int PM_LeoCurrentActionInterval_Max = 0;
        public int PM_LeoCurrentDisappearWait = 0;
        public int PM_LeoCurrentDisappearWait_Max = 0;



        protected GamePhase _prevGamePhase = GamePhase.Phase1;
        /// <summary>
        /// Temperature the current pollution would hold at the current phase's maintain value;
        /// recomputed by CalcUpLimitTemperatureByPollution and read by the HUD through
        /// GetUpLimitTemperatureForHUD.
        /// </summary>
        protected float _temperatureUpLimit;
        /// <summary>
        /// Setting the count makes each living city in each intact region grow once through
        /// UpdatePopulationWhenGrow. In Phase4 the whole set is ignored, so the stored count does
        /// not change either.
        /// </summary>
        public virtual int PopulationGrowthTimes
        {
            get { return _PopulationGrowthTimes; }
            set
            {
                if (CurrentGamePhase != GamePhase.Phase4)
                {
                    _PopulationGrowthTimes = value;
                    foreach (Region r in m_regionDictionary.Values)
                    {
                        if (r.GetRegionDestroyed()) continue;
                        foreach (SourceNode s in r.sourceNodeDictionary.Values)
                        {
                            if (s.GetIsDestroyed()) continue;
                            s.UpdatePopulationWhenGrow();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chart samples keyed by month. The sorted dictionary keeps iteration and saving in month
        /// order. UpdateDataCollection adds at most one sample per month and thins the dictionary
        /// once it holds more than maxDataCollectionCount entries.
        /// </summary>
        private SortedDictionary<int, DataCollection> worldDataDic = new SortedDictionary<int, DataCollection>();
        [HideInInspector]
        public int maxTutorialLayout;
        [HideInInspector]
        public List<int> tutorialLayoutOrder = new List<int>();
        [HideInInspector]
        public int EarthActionTotalTimes;
        [HideInInspector]
        public int EarthActionFailTimes;
        [HideInInspector]
        public List<string> newsWaitToShow = new List<string>();
        public Dictionary<int, List<string>> newsWaitToShowDic = new Dictionary<int, List<string>>();
        /// <summary>
        /// Row GlobalTableReadLine of the global static table. Reset and Deserialize load it, and
        /// WorldTemperature and CalcUpLimitTemperatureByPollution load it on demand if it is still
        /// null; most other members read it without checking.
        /// </summary>
        protected GlobalTableStatic globalTable;

        private GamePhase _prevGamePhaseForNews;   //紀錄為了新聞顯示的遊戲階段
        /// <summary>
        /// Starts true and is saved and restored under ISFIRSTCLICKTOKEN.
        /// </summary>
        private bool _isFirstClickToken = true;

        /// <summary>
        /// Per-region maximum awareness values. In scenario 3, UpdateDataCollection sums its first
        /// six entries as the research divisor, so the list needs at least six entries there.
        /// Deserialize appends saved values to whatever the list already holds.
        /// </summary>
        public List<float> maxAwarenessPointsList = new List<float>();
        protected float _maxRegionAwareness;

        [HideInInspector]
        protected bool _changingPhase;

        protected bool _isAnyPollutionAbilityLearned;
        /// <summary>
        /// Start value of each region's awareness-prevent countdown. Reset creates one key per
        /// region with value 0; CountDownAwarenessPrevent and Deserialize overwrite entries, and
        /// GetCountDownPercentForAwareness divides the remaining turns by them.
        /// </summary>
        private Dictionary<int, int> _countDownDictionary;

        /// <summary>
        /// Stored carbon of the whole world; WorldTemperature is a linear function of it. Reset
        /// seeds it from the initial temperature rise, and only _updateTotalPollutionAmount and
        /// UpdatePollutionTotalAmount change it afterwards. It is separate from the
        /// PollutionTotalAmount property, which sums each region's total.
        /// </summary>
        protected float _pollutionTotalAmount;
        /// <summary>
        /// Temperature rise caused by the carbon stored in the most recent period that stored any;
        /// see _updateTotalPollutionAmount.
        /// </summary>
        protected float _deltaTemperature;
        /// <summary>
        /// Carbon stored during the last period, floored at zero; saved and restored with the game.
        /// </summary>
        private float _storedCarbonThisTurn;
        /// <summary>
        /// Game phase recorded in the loaded save. CheckGamePhase does not log the analytics event
        /// when the phase it reaches equals this one.
        /// </summary>
        private GamePhase _gamePhaseBeforeSave = GamePhase.Phase1;

        public Dictionary<int, GameObject> MeshParticleObjectDic = new Dictionary<int, GameObject>();
        /// <summary>
        /// Cache of city static rows keyed by source id. The three source-node lookups below fill
        /// it on first use, RemoveSourceNode drops an entry, and Initialize clears it.
        /// </summary>
        public Dictionary<int, RegionCityStatic> regionCityTableDic = new Dictionary<int, RegionCityStatic>();

        #endregion

        #region Properties
        /// <summary>
        /// Id of the global table row every lookup reads; fixed at 0.
        /// </summary>
        public int GlobalTableReadLine
        {
            get { return 0; }
        }
        public int DifficultyNumber
        {
            get { return (int)(ScenarioManager.Instance.Difficulty); }
        }
        public Dictionary<ELandscapeType, Color> LandscapeColorSetting
        {
            get { return _landscapeColorSetting; }
        }
        public Dictionary<ELandscapeType, Sprite> LandscapeSpriteSetting
        {
            get { return _landscapeSpriteSetting; }
        }
        public Dictionary<ELandscapeType, string> LandscapeTextSetting
        {
            get { return _landscapeTextSetting; }
        }
        /// <summary>
        /// Zeroed by Reset and saved with the game. Nothing in this class raises it; the protected
        /// setter leaves that to subclasses.
        /// </summary>
        public float ReduceCCSBySkills
        {
            get;
            protected set;
        }

        public SortedDictionary<int, DataCollection> WorldDataDic
        {
            get { return worldDataDic; }
        }

        public bool IsFirstClickToken
        {
            get { return _isFirstClickToken; }
            set { _isFirstClickToken = value; }
        }

        public GamePhase PrevGamePhaseForNews
        {
            get { return _prevGamePhaseForNews; }
            set { _prevGamePhaseForNews = value; }
        }
        public GamePhase PrevGamePhase
        {
            get { return _prevGamePhase; }
            set { _prevGamePhase = value; }
        }

        public GlobalTableStatic GlobalTable
        {
            get { return globalTable; }
        }

        /// <summary>
        /// Largest MaxAwareness over all regions, computed in Reset.
        /// </summary>
        public float MaxRegionAwareness
        {
            get { return _maxRegionAwareness; }
        }

        public bool ChangingPhase
        {
            get { return _changingPhase; }
            set { _changingPhase = value; }
        }
        #endregion
        #region start. update panel area
        /// <summary>
        /// When false, UpdateDataCollection records zero research in each chart sample. Saved and
        /// restored under ISCCPSTART.
        /// </summary>
        private bool _isCCPStart = false;
        private int _copApproveTime = 0;
        private int _rrTime = 0;
        [SerializeField]
        [Tooltip("for the segment bar around the disaster icon")]
        protected int _disasterIconSegmentCount = 6;
        public bool IsCCPStart
        {
            get { return _isCCPStart; }
            set
            {
                _isCCPStart = value;
            }
        }
        public int CopApproveTime
        {
            get { return _copApproveTime; }
            set
            {
                _copApproveTime = value;
            }
        }

        public int RRTime
        {
            get { return _rrTime; }
            set
            {
                _rrTime = value;
            }
        }
        public int DisasterIconSegmentCount
        {
            get { return _disasterIconSegmentCount; }
        }


        public bool CanClickWorldReaction = false;
        private bool _isSequenceStart = false;
        /// <summary>
        /// While true, map clicks dispatch an event only for TutorialDisasterBlockId and stop
        /// before region selection, sea clicks are ignored, and _OnUpdateLinkLine turns lines on
        /// without activating their objects. Reset clears it.
        /// </summary>
        public bool IsSequenceStart
        {
            get { return _isSequenceStart; }
            set 
            {
                _isSequenceStart = value;
            }
        }

        //prevent to tag the leo city
        [HideInInspector]
        public bool FobitDisasterButtonForTutorial = false;
        #endregion end. update panel area

        public float testLV1;
        public Color highlightColorTutorail;

        #region Link Line Material
        public Material m_linkline_both = null;
        public Material m_linkline_cultural = null;
        public Material m_linkline_economic = null;
        #endregion

        #region Earth Halo Object
        public GameObject m_earthHaloPrefab = null;
        public Material m_earthHaloMat_1 = null;
        public Material m_earthHaloMat_2 = null;
        public Material m_earthHaloMat_3 = null;

        /// <summary>
        /// Halo instance created once by CreateAtmosphereHalo. Reset, _CheckAtmosphereHalo and
        /// AtmosphereHaloFlashing read its Animator, so CreateAtmosphereHalo has to run before any
        /// of them.
        /// </summary>
        protected GameObject _m_earthHalo = null;
        /// <summary>
        /// Temperature phase the halo animator currently shows; _CheckAtmosphereHalo picks its
        /// transition trigger from this value and the new phase.
        /// </summary>
        protected TemperaturePhase _lastTempPhase = TemperaturePhase.Phase1;
        #endregion
        
        #region Models

        public LayerMask m_regionCollisionLayer = new LayerMask();

        public Transform m_regionMeshes = null;

        

        #region Earth
        public Transform planetEarthPrefab = null;
        [HideInInspector]
        public Transform m_planetEarth = null;
        #endregion earth

        public Material m_purpleFog = null;
        public Material m_redFog = null;

        #region Region data
        /// <summary>
        /// Created by _InitData_Region while the earth model is walked, so it is null before
        /// Initialize. The indexer tolerates that; most other members dereference it directly.
        /// </summary>
        protected Dictionary<int, Region> m_regionDictionary = null;
        #endregion Region data

        #region Pollution
        //sources
        public GameObject PollutionSources = null;
        public GameObject RegionBoundaries = null;

        public int m_fogScaleSpeed = 20;
        #endregion Pollution

        #region Fog data
        public Material mFogLv1;
        public Material mFogLv2;

        public GameObject RegionMeshColliders = null;

        //data
        protected string[] sFogs = new string[] { "FogOn", "FogOff" };

        public GameObject PrefabLvTwoFog = null;

        public Color colorPollutionLvTwo;
        public Color colorPollutionLvOne;
        public Color colorPollutionLvZero;
        #endregion Fog data

        #region Disaster data
        /// <summary>
        /// Start-point transforms keyed by the number that follows the StartPoint_ prefix in the
        /// node name.
        /// </summary>
        protected Dictionary<int, Transform> m_disasterStartPointDic = null;

        protected string sDisasterStartPoint = "StartPoint_";
        #endregion Disaster data

        #region Numeric data
        protected float _phaseAddupValue = 0f;  //世界進入下個階段的額外提升值

        public float phaseAddupValue
        {
            get { return _phaseAddupValue; }
        }
        protected float _maxPolluteRate = 0f;
        #endregion Numeric data

        #region Block data
        /// <summary>
        /// Land and sea blocks keyed by combined block id, the region id followed by a three-digit
        /// block number.
        /// </summary>
        protected Dictionary<int, Block> m_blockDictionary = null;
        #endregion Block data

        #region Start Region
        protected bool _startRegionChoosed = false;
        protected int _startRegionId = -1;
        #endregion Start Region
        #endregion Models

        [HideInInspector]
        public bool hasOpenedAbility = false;
        [HideInInspector]
        public bool inAbilityTutorial = false;

        protected bool _isShowEconomyLink = false;
        protected bool _isShowWorldLink = false;
        protected bool _isFogTest = false;


        #region outline materials
        public Material outlineMat;
        public Color colorDevil;
        public Color colorDevil_sel;
        public Color colorLeo;
        public Color colorLeo_sel;
        public Color colorNeutral;
        public Color colorNeutral_sel;
        public Color colorDead;
        public Color colorDead_sel;

        public enum EOutlineMat
        {
            DEVIL = 0,
            DEVIL_SEL,
            LEO,
            LEO_SEL,
            NEUTRAL,
            NEUTRAL_SEL,
            DEAD,
            DEAD_SEL,
            NUM
        }

        /// <summary>
        /// One tinted copy of outlineMat per EOutlineMat state, built once by
        /// _CreateOutlineMaterials; null if outlineMat was not assigned.
        /// </summary>
        protected Dictionary<EOutlineMat, Material> m_outlineMatDic;
        #endregion


        #region Economy/World Linkline
        protected string sEconomy = "Economy";
        protected string sCulture = "Culture";
        protected string sWorld = "World";
        #endregion

        //UI Data
        protected float _gui_width = 100f;
        protected float _gui_pos = 100f;

        protected string sRegion = "Regions";
        protected string sMap = "Map";
        protected string sOutline = "_outline";
        protected string sSource = "_source";
        protected string sDSP = "DSP_";
        protected string sLinkPoint = "_linkpoint";
        protected string sFog = "_fog";
        protected string sLand = "_land";
        protected string sSea = "Sea";
        protected string sCity = "city";
        protected string sIcon = "icon";
        protected string sHarbor = "Harbor";
        /// <summary>
        /// Separator used to split model node names into segments when parsing city, block and
        /// harbor ids.
        /// </summary>
        protected char cSeperator = '_';

        protected string sShine = "shine";
        protected string sLock = "_Lock";
        protected string sMoneyPoint = "_moneypoint";

        /// <summary>
        /// Sample count above which UpdateDataCollection thins worldDataDic.
        /// </summary>
        private int maxDataCollectionCount = 300;
        public int MaxDataCollectionCount
        {
            get { return maxDataCollectionCount; }
            set { maxDataCollectionCount = value; }
        }

        /// <summary>
        /// Builds one chart sample of normalized world values for the current month. Each field is
        /// a current value over a maximum: alive cities over all cities, world health over initial
        /// health, bio-CCS points over the full budget, awareness summed and divided by six,
        /// temperature rise over the displayable rise, current pollution over lifetime pollution,
        /// research over a budget-derived ceiling, and dark-force points over the amount
        /// WinLoseManager reports. Destroyed regions still add to the divisors but not to the
        /// current values.
        /// </summary>
        public void UpdateDataCollection()
        {
            DataCollection data = new DataCollection();
            data.cityNumbers = (float)GetAliveCityCount() / (float)GetTotalCityCount();
            float totalHealth = 0f;
            float totalPollution = 0f;
            float currentPollution = 0f;
            float awareness = 0f;
            float research = 0f;
            float totalResearch = 0f;
            RegionTableStatic regionTable = null;
            foreach (Region region in m_regionDictionary.Values)
            {
                float regionvalue = 1f;
                // A learnt awareness-reduce ability scales the region's research progress:
                // researchAwarenessReduce 0.3 gives a factor of 0.7. The factor is clamped into 0
                // to 1.
                if (AbilityManager.Instance.LearntAwarenessReduce.ContainsKey(region.regionId))
                {
                    regionvalue = 1f - AbilityManager.Instance.LearntAwarenessReduce[region.regionId].researchAwarenessReduce;
                    regionvalue = Mathf.Clamp(regionvalue, 0f, 1f);
                }
                float leoProgress = 0f;
                float extraProgress = 0f;
                leoProgress = region.GetCCSProgressStatsForHUD() * regionvalue;
                // The lab bonus is one world value, but it is added once for each intact region in
                // the loop, so with four intact regions a PM_CCSIncreaseFromLabs of 2 adds 8 to
                // research.
                extraProgress = Instance.PM_CCSIncreaseFromLabs;

                regionTable = StaticDataManager.Instance.Get<RegionTableStatic>(region.regionId);

                totalHealth += region.RegionInitialHealthPoint;
                totalPollution += region.GetRegionTotalPollutionPoints();
                // Research ceiling for the region: whole awareness budgets in MaxAwareness plus
                // the initial research budget, times the largest per-phase budget modifier and the
                // chart modifier. MaxAwareness 100 with PerBudgetResearchAwareness 30 and
                // InitialResearchBudget 2 gives 3 + 2 = 5 budgets before scaling.
                totalResearch += (Mathf.FloorToInt(region.MaxAwareness / globalTable.PerBudgetResearchAwareness) + regionTable.InitialResearchBudget) * Mathf.Max(globalTable.P1PerBudgetModify, globalTable.P2PerBudgetModify, globalTable.P3PerBudgetModify) * globalTable.ChartMaxResearchModify;
                // Health, lifetime pollution and research ceiling above include destroyed regions;
                // only the current values below skip them.
                if (region.GetRegionDestroyed())
                    continue;
                currentPollution += region.GetRegionPollutionPoints();
                awareness += region.GetAwarenessStatsForHUD();
                research += (leoProgress + extraProgress);
            }

            // Labs add MaxLab budgets at the largest phase modifier, without the chart modifier
            // used for the regions.
            totalResearch += globalTable.MaxLab * Mathf.Max(globalTable.P1PerBudgetModify, globalTable.P2PerBudgetModify, globalTable.P3PerBudgetModify);
            data.populations = GetWorldHealthPoint() / totalHealth;
            data.ccpProgress = BioCCSResearchPoints / MaxBioCCSResearchPoints;
            data.awareness = awareness / 6f;
            // Share of the displayable rise reached: with InitialTempature 14,
            // DisplayMaxTemperature 20 and a world temperature of 17, tempIncrease is 0.5.
            data.tempIncrease = (WorldTemperature - globalTable.InitialTempature) / (globalTable.DisplayMaxTemperature - globalTable.InitialTempature);
            data.carbonEmission = currentPollution / totalPollution;
            data.research = research / totalResearch;

            data.currency = (float)DarkForceManager.Instance.DarkForcePoints / (float)WinLoseManager.Instance.GetDFP();
            // Scenario 3 replaces the research divisor with the sum of the first six maximum
            // awareness values.
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO3)
            {
                float awaMax = 0f;
                for (int i = 0; i < 6; ++i)
                {
                    awaMax += maxAwarenessPointsList[i];
                }
                data.research = research / awaMax;
            }

            // Before CCP has started, the research curve stays at zero regardless of the values
            // computed above.
            if (!IsCCPStart)
            {
                data.research = 0f;
            }

            // Thinning stride: the smallest power of two at or above month /
            // maxDataCollectionCount, using integer division. With the default 300, month 600
            // gives 2 and month 900 gives ceil(log2 3) = 2, so a stride of 4. Only samples whose
            // month is a multiple of the stride survive, keeping the sample count near the cap as
            // months pass.
            int tempID = Mathf.CeilToInt(Mathf.Log((float)(month / maxDataCollectionCount), 2f));
            tempID = (int)Mathf.Pow(2f, tempID);
            // Thinning runs only when the dictionary already holds more than the cap, and before
            // the new sample is added. Keys are collected first because a dictionary cannot be
            // changed while it is being enumerated.
            if (worldDataDic.Count > maxDataCollectionCount)
            {
                List<int> removeIndexList = new List<int>();
                foreach (KeyValuePair<int, DataCollection> item in worldDataDic)
                {
                    if (item.Key % tempID != 0)
                        removeIndexList.Add(item.Key);
                }
                for (int i = 0; i < removeIndexList.Count; ++i)
                {
                    worldDataDic.Remove(removeIndexList[i]);
                }
            }

            // At most one sample per month; a second call in the same month keeps the first sample
            // and drops the new one.
            if (!worldDataDic.ContainsKey(month))
            {
                worldDataDic.Add(month, data);
            }
        }

        protected void _resetLinkLineAndHarbor()
        {
            foreach (GameObject lineObj in m_regionLinkLinesDic.Values)
            {
                RegionLinkLine line = lineObj.transform.GetComponent<RegionLinkLine>();
                lineObj.SetActive(false);
                line.TurnOffLine();
                int lineIndex = int.Parse(line.lineName);
                int toHarborIndex = line.ToRegionId * 100 + lineIndex;
                int fromHarborIndex = line.FromRegionId * 100 + lineIndex;
                harborDatas[toHarborIndex].Reset();
                harborDatas[fromHarborIndex].Reset();
            }
        }

        /// <summary>
        /// Pollution each degree of rise can hold in the current game phase. Phase4 shares the
        /// Phase3 value; any other phase returns 0.
        /// </summary>
        protected float _GetTemperatureMaintainValue()
        {
            float maintainValue = 0f;
            if (CurrentGamePhase == GamePhase.Phase1)
            {
                maintainValue = globalTable.P1TemperatureMaintainValue;
            }
            else if (CurrentGamePhase == GamePhase.Phase2)
            {
                maintainValue = globalTable.P2TemperatureMaintainValue;
            }
            else if (CurrentGamePhase == GamePhase.Phase3 || CurrentGamePhase == GamePhase.Phase4)
            {
                maintainValue = globalTable.P3TemperatureMaintainValue;
            }
            return maintainValue;
        }

        /// <summary>
        /// Moves this period's surplus carbon into the world total. The surplus is current
        /// pollution minus what the present rise can hold: pollution 100 with a 2-degree rise at
        /// maintain value 30 stores 40. A positive surplus raises _pollutionTotalAmount, and so
        /// WorldTemperature; a zero or negative surplus leaves the total and _deltaTemperature as
        /// they were.
        /// </summary>
        protected void _updateTotalPollutionAmount()
        {
            float deltaTemp = WorldTemperature - globalTable.InitialTempature;
            float storedCarbon = PollutionAmount - deltaTemp * _GetTemperatureMaintainValue();
            _storedCarbonThisTurn = storedCarbon;
            if (_storedCarbonThisTurn < 0f)
            {
                _storedCarbonThisTurn = 0f;
            }
            if (storedCarbon > 0f)
            {
                _pollutionTotalAmount += storedCarbon;
                // deltaTemp + InitialTempature is the temperature before the addition and
                // WorldTemperature is now the new one, so this is the rise caused by this period's
                // storage.
                _deltaTemperature = WorldTemperature - (deltaTemp + globalTable.InitialTempature);
            }
        }

        public float GetDeltaTemperature()
        {
            return _deltaTemperature;
        }

        public float GetStoredCarbonThisTurn
        {
            get { return _storedCarbonThisTurn; }
            set { _storedCarbonThisTurn = value; }
        }

        /// <summary>
        /// Adds carbon straight to the world total, bypassing the maintain-value calculation; a
        /// negative argument lowers the world temperature.
        /// </summary>
        public void UpdatePollutionTotalAmount(float carbonIncrease)
        {
            _pollutionTotalAmount += carbonIncrease;
        }

        /// <summary>
        /// Default lets every city show its icon; subclasses can override it to hide some.
        /// </summary>
        public virtual bool ShouldDisplaySourceIcon(int sourceId)
        {
            return true;
        }

        public int GetMonth { get{ return month; } set{ month = value; } }
        /// <summary>
        /// News goes to index 0, so the list reads newest first. In scenario 4, lab-building news
        /// is dropped.
        /// </summary>
        public void AddToTopNewsList(int regionId, List<string> locName, ENewsType newsType, ENamePosition namePos, 
                                     ELocType locType, ENewsArea newsArea, System.DateTime date)
        {
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO4 && locType == ELocType.LEO_BUILDING_LAB)
                return;
            TopNews news = new TopNews(regionId, locName, newsType, namePos, locType, newsArea, date);
            topNewsList.Insert(0, news);
        }

        /// <summary>
        /// Adds the event type to the first city found with this id, once. An unknown id or a type
        /// the city already has changes nothing; scenario 4 ignores lab events.
        /// </summary>
        public void AddtoCityEvents(CityEventType type, int cityId)
        {
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO4 && type == CityEventType.LAB)
                return;
            foreach (Region region in GetRegionDictionary().Values)
            {
                foreach (SourceNode source in region.sourceNodeDictionary.Values)
                {
                    if (source.m_sourceId == cityId && !source.CityEventTypeList.Contains(type))
                    {
                        source.CityEventTypeList.Add(type);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the event type from the first city with this id that holds it; otherwise nothing
        /// changes.
        /// </summary>
        public void RemoveFromCityEvents(CityEventType type, int cityId)
        {
            foreach (Region region in GetRegionDictionary().Values)
            {
                foreach (SourceNode source in region.sourceNodeDictionary.Values)
                {
                    if (source.m_sourceId == cityId && source.CityEventTypeList.Contains(type))
                    {
                        source.CityEventTypeList.Remove(type);
                        return;
                    }
                }
            }
        }

        public List<TopNews> topNewsList = new List<TopNews>();

        /// <summary>
        /// Month counter used as the worldDataDic key. Initialize zeroes it before calling Reset,
        /// which does not touch it.
        /// </summary>
        private int month;
        [HideInInspector]
        public TemperatureGetVFXManager temperatureGetVFXManager;
        #region API
        /// <summary>
        /// These members forward to _worldReactionManager, which Initialize creates, so they need
        /// Initialize to have run.
        /// </summary>
        public CurrentWorldReaction currentWorldReaction
        {
            get { return _worldReactionManager.currentWorldReaction; }
        }

        public Dictionary<int, List<WorldReactionData>> reactionDictionaryByType
        {
            get { return _worldReactionManager.reactionDictionaryByType; }
        }

        public List<int> usedReactionList
        {
            get { return _worldReactionManager.usedReactionList; }
            set { _worldReactionManager.usedReactionList = value; }
        }
        public List<WorldReactionData> activeReactionList
        {
            get { return _worldReactionManager.activeReactionList; }
            set { _worldReactionManager.activeReactionList = value; }
        }
        protected WorldReactionManager _worldReactionManager = null;

        #endregion end. API


        protected bool _IsInitialized = false;

        #region HUD VFX
        public GameObject HUDVFXCanvasPrefab;
        public GameObject TemperatureGetVFXPrefab;

        protected GameObject _HUDVFXCanvasObj;

        public GameObject HUDVFXCanvasObj
        {
            get { return _HUDVFXCanvasObj; }
        }
        #endregion

        #region Outline Object
        protected GameObject m_seaObject = null;
        #endregion

        #region Linkline
        protected GameObject m_regionLinkLines = null;
        protected Dictionary<string, GameObject> m_regionLinkLinesDic = null;
        #endregion

        #region Earth Model & Data
        protected Earth _earth = null;
        #endregion end. Earth Model & Data

        #region Map Region Dictionary & Block Data Dictionary
        // To set up the region name with each linkline
        protected Dictionary<string, int> m_regionNameDic = null;

        /// <summary>
        /// Returns the dictionary itself, so changes made by callers affect the world directly.
        /// </summary>
        public Dictionary<int, Region> GetRegionDictionary()
        {
            return m_regionDictionary;
        }

        public void RemoveRegionFromDictionary(int regionId)
        {
            if (this.m_regionDictionary.ContainsKey(regionId))
            {
                this.m_regionDictionary.Remove(regionId);
            }
        }

        public Dictionary<int, Block> GetBlockDictionary()
        {
            return m_blockDictionary;
        }

        public void RemoveBlockFromDictionary(int blockId)
        {
            if (this.m_blockDictionary.ContainsKey(blockId))
            {
                this.m_blockDictionary.Remove(blockId);
            }
        }

        public Dictionary<int, Transform> GetDisasterStartPointDic()
        {
            return m_disasterStartPointDic;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public Region TryGetRegionByRegionId(int regionId)
        {
            //invalid region id
            if (!m_regionDictionary.ContainsKey(regionId))
                return null;

            return m_regionDictionary[regionId];
        }

        /// <summary>
        /// A duplicate id is logged and ignored, so the first region registered for an id stays.
        /// </summary>
        public void SetRegionDictionary(int index, Region region)
        {
            if (m_regionDictionary.ContainsKey(index))
            {
                Debug.Log("Region id already exists!");
            }
            else
            {
                m_regionDictionary.Add(index, region);
            }
        }
        #endregion end. Map Region Dictionary & Block Data Dictionary

        #region Source Node Related API

        /// <summary>
        /// Maps a city id to its node through the city's static row: the row's BelongRegion picks
        /// the region, whose sourceNodeDictionary holds the node. The row is cached in
        /// regionCityTableDic. Ids 0 and -1, and ids without a static row, return null; an id that
        /// has a row but whose node is no longer in its region, for example after RemoveSourceNode,
        /// throws on the final lookup.
        /// </summary>
        public SourceNode GetSourceNode(int sourceId)
        {
            if (sourceId == -1 || sourceId == 0)
            {
                return null;
            }
            if (!Instance.regionCityTableDic.ContainsKey(sourceId))
            {
                RegionCityStatic city = StaticDataManager.GetInstance().Get<RegionCityStatic>(sourceId);
                if (city == null)
                {
                    return null;
                }
                else
                {
                    Instance.regionCityTableDic.Add(sourceId, city);
                }
            }
            return m_regionDictionary[Instance.regionCityTableDic[sourceId].BelongRegion].sourceNodeDictionary[sourceId];
        }

        /// <summary>
        /// Same lookup and caching as GetSourceNode, but returns only the region id, with -1 for
        /// ids 0, -1 or ids without a static row; it does not check that the region or node exists.
        /// </summary>
        public int GetSourceBelongRegionId(int sourceId)
        {
            if (sourceId == -1 || sourceId == 0)
            {
                return -1;
            }
            if (!Instance.regionCityTableDic.ContainsKey(sourceId))
            {
                RegionCityStatic city = StaticDataManager.GetInstance().Get<RegionCityStatic>(sourceId);
                if (city == null)
                {
                    return -1;
                }
                else
                {
                    Instance.regionCityTableDic.Add(sourceId, city);
                }
            }
            return Instance.regionCityTableDic[sourceId].BelongRegion;
        }

        /// <summary>
        /// Same lookup and caching as GetSourceNode, returning the whole region; ids 0, -1 or
        /// without a static row give null.
        /// </summary>
        public Region GetSourceBelongRegion(int sourceId)
        {
            if (sourceId == -1 || sourceId == 0)
            {
                return null;
            }
            if (!Instance.regionCityTableDic.ContainsKey(sourceId))
            {
                RegionCityStatic city = StaticDataManager.GetInstance().Get<RegionCityStatic>(sourceId);
                if (city == null)
                {
                    return null;
                }
                else
                {
                    Instance.regionCityTableDic.Add(sourceId, city);
                }
            }
            return m_regionDictionary[Instance.regionCityTableDic[sourceId].BelongRegion];
        }

        /// <summary>
        /// Works only for ids already in the cache, so a node never looked up through GetSourceNode
        /// or its siblings is left in its region. When it applies, it removes the node and the
        /// cached row together.
        /// </summary>
        public void RemoveSourceNode(int sourceId)
        {
            if (sourceId == -1 || sourceId == 0)
            {
                return;
            }
            if (Instance.regionCityTableDic.ContainsKey(sourceId))
            {
                int regionId = Instance.regionCityTableDic[sourceId].BelongRegion;
                if (m_regionDictionary.ContainsKey(regionId) && m_regionDictionary[regionId].sourceNodeDictionary.ContainsKey(sourceId))
                {
                    m_regionDictionary[regionId].sourceNodeDictionary.Remove(sourceId);
                }
                Instance.regionCityTableDic.Remove(sourceId);
            }
        }
        #endregion end. SOurce Node

        #region World Data API
        public GameObject GetLinkLineRoot()
        {
            return m_regionLinkLines;
        }

        public Dictionary<string, GameObject> GetRegionLinkLineDic()
        {
            return m_regionLinkLinesDic;
        }

        public bool IsLineExist(string name)
        {
            return m_regionLinkLinesDic.ContainsKey(name);
        }

        public void InsertRegionLinkDic(string name, GameObject obj)
        {
            if (!IsLineExist(name))
            {
                m_regionLinkLinesDic.Add(name, obj);
            }
        }

        public GameObject GetLineObject(string name)
        {
            if (IsLineExist(name))
            {
                return m_regionLinkLinesDic[name];
            }
            return null;
        }

        /// <summary>
        /// Static, so it is shared by every WorldManager instance and outlives a destroyed one; -1
        /// means no region is selected.
        /// </summary>
        protected static int _currentSelectRegion = -1;

        public int GetCurrentSelectRegion()
        {
            return _currentSelectRegion;
        }
        #endregion World Data API

        #region START REGION & SELECT REGION
        public bool StartRegionChoosed
        {
            get
            {
                return _startRegionChoosed;
            }
        }
        public int StartRegionId
        {
            get
            {
                return _startRegionId;
            }
        }
        #endregion START REGION & SELECT REGION

        #region POLLUTION INTERFACE & AWARENESS INTERFACE
        /// <summary>
        /// Current pollution summed over all regions, destroyed ones included;
        /// _updateTotalPollutionAmount and CalcUpLimitTemperatureByPollution work from this value.
        /// </summary>
        public float PollutionAmount
        {
            get
            {
                float sum = 0f;
                foreach (var each in GetRegionDictionary())
                {
                    sum += each.Value.GetRegionPollutionPoints();
                }
                return sum;
            }
        }
        /// <summary>
        /// Sum of each region's lifetime pollution. It is not the _pollutionTotalAmount field that
        /// drives temperature.
        /// </summary>
        public float PollutionTotalAmount
        {
            get
            {
                float sum = 0f;
                foreach (var each in GetRegionDictionary())
                {
                    sum += each.Value.GetRegionTotalPollutionPoints();
                }
                return sum;
            }
        }
        /// <summary>
        /// InitialTempature plus the stored fraction of MaxCarbonAmount times the span up to
        /// MaxTempature. With 14, 20 and 1000, a stored total of 500 gives 17 degrees. The table is
        /// loaded here if nothing has loaded it yet.
        /// </summary>
        public float WorldTemperature
        {
            get
            {
                if (globalTable == null)
                {
                    globalTable = StaticDataManager.Instance.Get<GlobalTableStatic>(Instance.GlobalTableReadLine);
                }
                return globalTable.InitialTempature + (globalTable.MaxTempature - globalTable.InitialTempature) * _pollutionTotalAmount / globalTable.MaxCarbonAmount;
            }
        }

        /// <summary>
        /// Sum of every region's maximum awareness, destroyed regions included.
        /// </summary>
        public float MaxAwarenessPoints
        {
            get
            {
                float sum = 0f;
                foreach (var each in Instance.GetRegionDictionary())
                {
                    sum += each.Value.MaxAwareness;
                }
                return sum; 
            }
        }
        public float AwarenessPoints
        {
            get
            {
                float sum = 0f;
                foreach (var each in Instance.GetRegionDictionary())
                {
                    sum += each.Value.GetRegionResearchAwarenessPoints();
                }
                return sum;
            }
        }

        /// <summary>
        /// Sum of regional bio research points, clamped into 0 to BioccsFullBudget.
        /// </summary>
        public float BioCCSResearchPoints
        {
            get
            {
                float sum = 0f;
                foreach (var each in GetRegionDictionary())
                {
                    sum += each.Value.RegionBioResearchPoints;
                }
                if (sum > globalTable.BioccsFullBudget)
                    return globalTable.BioccsFullBudget;
                else if (sum < 0)
                    return 0;
                return sum;
            }
        }

        /// <summary>
        /// Sum of each region's per-period bio research change; unlike BioCCSResearchPoints it is
        /// not clamped.
        /// </summary>
        public float BioCCSSpeed
        {
            get
            {
                float speed = 0;
                foreach (var each in GetRegionDictionary())
                {
                    speed += each.Value.BioResearchDeltaPoints;
                }
                return speed;
            }
        }

        public float MaxBioCCSResearchPoints
        {
            get
            {
                return globalTable.BioccsFullBudget;
            }
        }
        #endregion POLLUTION INTERFACE & AWARENESS INTTERFACE

        #region Other API
        //让外面可以通过地区拿到地区数据
        public Region this[int regionId]
        {
            // Unlike TryGetRegionByRegionId, this also returns null while the region dictionary
            // has not been created.
            get
            {
                Region ret = null;
                if (m_regionDictionary == null || !m_regionDictionary.TryGetValue(regionId, out ret))
                {
                    return null;
                }
                return ret;
            }
        }

        /// <summary>
        /// Thresholds are checked in order: below Phase1Temperature is Phase1, below
        /// Phase2Temperature Phase2, below MaxTempature Phase3, and MaxTempature or above Phase4.
        /// The temperature is recomputed for each comparison.
        /// </summary>
        public GamePhase CurrentGamePhase
        {
            get
            {
                if (Instance.WorldTemperature < globalTable.Phase1Temperature)
                {
                    return GamePhase.Phase1;
                }
                else if (Instance.WorldTemperature < globalTable.Phase2Temperature)
                {
                    return GamePhase.Phase2;
                }
                else if (Instance.WorldTemperature < globalTable.MaxTempature)
                {
                    return GamePhase.Phase3;
                }
                return GamePhase.Phase4;
            }
        }

		/// <summary>
		/// Shares the first two thresholds with CurrentGamePhase, but everything from
		/// Phase2Temperature up, including temperatures at or past MaxTempature, is Phase3; the
		/// halo transitions in _CheckAtmosphereHalo cover just these three phases.
		/// </summary>
		public TemperaturePhase CurrentTemperaturePhase
		{
			get
			{
				if (WorldTemperature < globalTable.Phase1Temperature) {
					return TemperaturePhase.Phase1;
				} 
				else if (WorldTemperature < globalTable.Phase2Temperature) {
					return TemperaturePhase.Phase2;
				}

				return TemperaturePhase.Phase3;
			}
		}

        /// <summary>
        /// Sum the world heath point of each region
        /// </summary>
        /// <returns>Return the total world heath point by all regions</returns>
        public virtual int GetWorldHealthPoint()
        {
            // Each region's health is truncated to an int before summing, and destroyed regions
            // are included.
            int sum = 0;
            foreach (Region region in m_regionDictionary.Values)
            {
                sum += (int)region.RegionHealthPoint;
            }
            return sum;
        }
        #endregion end. Other API

        public virtual bool IsMedialSkillUnlockAtBegin()
        {
            return true;
        }

        /// <summary>
        /// Needs a valid city id: for 0, -1 or an id without a static row, GetSourceNode returns
        /// null and this throws.
        /// </summary>
        public virtual float GetCarbonGrowthPerTurn(int sourceId)
        {
            return Instance.GetSourceNode(sourceId).sourceTable.CarbonGrowthPreturn;
        }
        /// <summary>
        /// Get world population by each region
        /// </summary>
        /// <returns>Return the total world population by all regions</returns>
        public int WorldPopulation
        {
            get
            {
                return Mathf.CeilToInt(GetWorldHealthPoint() / globalTable.PopulationIconValue);
            }
        }

        /// <summary>
        /// Get initial health point of whole world
        /// </summary>
        /// <returns></returns>
        public float WorldInitialHealthPoint
        {
            get
            {
                float sum = 0f;
                foreach (Region region in m_regionDictionary.Values)
                {
                    sum += region.RegionInitialHealthPoint;
                }
                return sum;
            }
        }
        #region Unity Callback
        private static WorldManager _instance;
        public static WorldManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Keeps the first instance as the singleton. A later instance destroys only its
        /// WorldManager component, leaving its GameObject alive.
        /// </summary>
        private void Awake()
        {
            //设置为单例
            if (_instance != null)
            {
                GameObject.Destroy(this);
                return;
            }
            else
            {
                _instance = this;
            }
        }

        /// <summary>
        /// Clears the singleton only if it is this instance, then removes the event handlers that
        /// Initialize added.
        /// </summary>
        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
            EventManager.Instance.OnGameSpeedChange -= _OnGameSpeedChange;
            EventManager.Instance.OnAbilityGenerated -= OnAbilityGenerated;
            EventManager.Instance.OnAbilityDegenerated -= OnAbilityDegenerated;
        }
        #endregion

        #region GAME FUNCTION CONTROL SWITCH

        public bool IsFogTestOn
        {
            get { return _isFogTest; }
        }

        public bool IsShowWorldLink
        {
            get { return _isShowWorldLink; }
            set { _isShowWorldLink = value; }
        }

        /// <summary>
        /// Shows or hides the cultural links of every region and records the choice, which
        /// DisplayLinkLines and DisplayAndTurnOffLinkLines then respect.
        /// </summary>
        public void DisplayWorldwideLinkLines(bool isShowWorldLink)
        {
            _isShowWorldLink = isShowWorldLink;
            foreach (Region region in GetRegionDictionary().Values)
            {
                foreach (var link in region.linkDic_cultural.Values)
                {
                    link.SetActive(isShowWorldLink);
                }
                foreach (var link in region.revLinkDic_cultural.Values)
                {
                    link.SetActive(isShowWorldLink);
                }
            }
        }
        #endregion

        #region public API

        #region universe manager interface
        #region manager init
        /// <summary>
        /// Builds the world in a fixed order. The model walk in _InitModelData creates regions,
        /// blocks, source nodes and harbor objects, which region Initialize and InitializeLinkLine
        /// then need. CreateAtmosphereHalo, the HUD VFX canvas with its TemperatureGetVFXManager,
        /// and the WorldReactionManager must exist before the closing Reset, which resets all of
        /// them. Scene objects named UI and UICamera, and a TemperatureGetVFXManager child in the
        /// canvas prefab, are required.
        /// </summary>
        public virtual void Initialize()
        {

            m_disasterStartPointDic = new Dictionary<int, Transform>();
            this.m_regionLinkLines = new GameObject("RegionLinkLines");
            this.m_regionLinkLines.transform.position = Vector3.zero;
            this.m_regionLinkLinesDic = new Dictionary<string, GameObject>();

            _PopulationGrowthTimes = 0;
            maxTutorialLayout = 0;
            tutorialLayoutOrder = new List<int>();
            newsWaitToShow = new List<string>();
            this.regionCityTableDic.Clear();

            EventManager.Instance.OnGameSpeedChange += _OnGameSpeedChange;

            _InitLandscapeIndicatorSetting();
            _InitModelData();
            _CreateOutlineMaterials();
            CreateAtmosphereHalo();
            EventManager.Instance.OnAbilityGenerated += OnAbilityGenerated;
            EventManager.Instance.OnAbilityDegenerated += OnAbilityDegenerated;

            foreach (Region r in m_regionDictionary.Values)
            {
                r.Initialize();
            }

            this.InitializeLinkLine();

            _HUDVFXCanvasObj = GameObject.Instantiate(HUDVFXCanvasPrefab);
            var uiPanelRoot = GameObject.Find("UI");
            // worldPositionStays true keeps the canvas's world placement when it is moved under
            // the UI root.
            _HUDVFXCanvasObj.transform.SetParent(uiPanelRoot.transform, true);
            var cam = GameObject.Find("UICamera");
            var UICameraCom = cam.GetComponent<Camera>();
            var VFXCanvasCom = _HUDVFXCanvasObj.GetComponent<Canvas>();
            VFXCanvasCom.worldCamera = UICameraCom;

            var temperatureGetVFXManagerItem = Instance.HUDVFXCanvasObj.transform.FindChild("TemperatureGetVFXManager");
            temperatureGetVFXManager = temperatureGetVFXManagerItem.gameObject.AddComponent<TemperatureGetVFXManager>();
            temperatureGetVFXManager.Initialize();
            _worldReactionManager = new WorldReactionManager();
            _worldReactionManager.Initialize();

            // month is zeroed here because Reset does not touch it.
            month = 0;
            Reset();
        }

        /// <summary>
        /// Create the link lines and harbor data of all import/export abilities
        /// </summary>
        public void InitializeLinkLine()
        {
            // Skill type 2 rows are the import/export abilities. Abilities that share an
            // AffectLink share one line object, which records every such ability id. An ability
            // whose mesh prefab cannot be loaded is skipped entirely, including its harbor data.
            List<AbilityCollectionStatic> abilityList = StaticDataManager.GetInstance().Filter<AbilityCollectionStatic>(obj => obj.SkillType == 2);
            foreach (AbilityCollectionStatic ability in abilityList)
            {
                string path = string.Empty;
                int fromRegionId = -1;
                int toRegionId = -1;
                fromRegionId = ability.BelongRegion;
                toRegionId = ability.ImportRegion;
                string lineName = string.Empty;
                // Pads to two digits, so link 7 loads Mesh/Bidirection/mesh_07. The same string is
                // the line's dictionary key and is parsed back to 7 by _OnUpdateLinkLine and
                // _resetLinkLineAndHarbor.
                if (ability.AffectLink < 10)
                {
                    lineName = "0" + ability.AffectLink.ToString();
                }
                else
                {
                    lineName = ability.AffectLink.ToString();
                }
                path = "Mesh/Bidirection/mesh_" + lineName;
                GameObject linePrefab = Resources.Load(path, typeof(GameObject)) as GameObject;
                if (linePrefab == null)
                {
                    continue;
                }
                RegionLinkLine line = null;
                if (!IsLineExist(lineName))
                {
                    GameObject lineObj = GameObject.Instantiate<GameObject>(linePrefab);
                    // The line starts inactive under the link-line root and is shown only once
                    // _OnUpdateLinkLine finds one of its abilities learnt.
                    lineObj.AddComponent<RegionLinkLine>();
                    lineObj.transform.SetParent(Instance.GetLinkLineRoot().transform, true);
                    lineObj.SetActive(false);
                    line = lineObj.GetComponent<RegionLinkLine>();
                    // The line takes its region pair from the first ability that creates it;
                    // abilities added later only append their ids.
                    line.Initialize(fromRegionId, toRegionId, lineName);
                    InsertRegionLinkDic(lineName, lineObj);
                }
                else
                {
                    line = GetLineObject(lineName).GetComponent<RegionLinkLine>();
                }
                if (!line.AbilityIds.Contains(ability.Id))
                {
                    line.AbilityIds.Add(ability.Id);
                }
                // Harbor keys follow the regionId * 100 + link number scheme, e.g. region 2 on
                // link 7 is 207; harborObjects must already hold the same key.
                int fromHarborIndex = fromRegionId * 100 + ability.AffectLink;
                int toHarborIndex = toRegionId * 100 + ability.AffectLink;
                if (!harborDatas.ContainsKey(fromHarborIndex))
                {
                    harborDatas.Add(fromHarborIndex, new HarborData());
                    harborDatas[fromHarborIndex].Initialize(fromHarborIndex, harborObjects[fromHarborIndex]);
                }
                if (!harborDatas.ContainsKey(toHarborIndex))
                {
                    harborDatas.Add(toHarborIndex, new HarborData());
                    harborDatas[toHarborIndex].Initialize(toHarborIndex, harborObjects[toHarborIndex]);
                }
            }
        }

        /// <summary>
        /// An empty unlockRegions counts every region; otherwise only listed regions count.
        /// GetTotalCityCount uses the same filter, so their ratio in UpdateDataCollection compares
        /// the same set of cities.
        /// </summary>
        public int GetAliveCityCount()
        {
            int count = 0;
            foreach (Region region in m_regionDictionary.Values)
            {
                if (unlockRegions.Count != 0 && !unlockRegions.Contains(region.regionId))
                    continue;
                foreach (SourceNode source in region.sourceNodeDictionary.Values)
                {
                    if (!source.GetIsDestroyed())
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public int GetTotalCityCount()
        {
            int count = 0;
            foreach (Region region in m_regionDictionary.Values)
            {
                if (unlockRegions.Count != 0 && !unlockRegions.Contains(region.regionId))
                    continue;
                count += region.sourceNodeDictionary.Count;
            }
            return count;
        }


        [HideInInspector]
        public float TempAwarenessValue;
        [HideInInspector]
        public float TempBioCcsValue;

        /// <summary>
        /// Per-period tick. Awareness and bio-CCS values are captured before anything below changes
        /// them. The phase check runs before the carbon total is updated, so a phase crossed during
        /// this period is reported on the next call, while the chart sample already sees the new
        /// temperature.
        /// </summary>
        public virtual void OnUpdatePerPeriod()
        {
            TempAwarenessValue = AwarenessPoints;
            TempBioCcsValue = BioCCSResearchPoints;
            CheckGamePhase(CurrentGamePhase);
            _OnUpdateLinkLine();
            _updateTotalPollutionAmount();
            UpdateDataCollection();
            _worldReactionManager.UpdatePerPeriod();
        }

        /// <summary>
        /// Update the link line's state
        /// 1. Pollution Transport ability only
        /// </summary>
        protected virtual void _OnUpdateLinkLine()
        {
            // A line is shown when any of its abilities is learnt and neither end region is
            // destroyed, and hidden otherwise; then its transports and both harbors are refreshed.
            foreach (GameObject lineObj in m_regionLinkLinesDic.Values)
            {
                RegionLinkLine line = lineObj.transform.GetComponent<RegionLinkLine>();
                //Check whether any Pollution transport ability has been learnt. Only one of the link line can be learnt because they have the same ability id on it
                bool isAnyAbilityLearn = false;
                // Each line holds at least one ability id, since InitializeLinkLine adds one when
                // it creates the line, and the first id supplies the region pair used for the
                // whole line.
                LearntAbility la = AbilityManager.Instance.AbilityDictionary[line.AbilityIds[0]];
                foreach (int abilityId in line.AbilityIds)
                {
                    if (AbilityManager.Instance.LearntAbilities.Contains(abilityId))
                    {
                        isAnyAbilityLearn = true;
                        break;
                    }
                }
                // A destroyed region at either end switches the line off even if an ability is
                // learnt.
                if (m_regionDictionary.ContainsKey(la.belongRegionId) && m_regionDictionary[la.belongRegionId].GetRegionDestroyed())
                    isAnyAbilityLearn = false;
                if (m_regionDictionary.ContainsKey(la.ImportRegionId) && m_regionDictionary[la.ImportRegionId].GetRegionDestroyed())
                    isAnyAbilityLearn = false;
                if (isAnyAbilityLearn)
                {
                    if (!lineObj.activeSelf || !line.IsTurnedOn)
                    {
                        // During a tutorial sequence the line is turned on and highlighted but its
                        // object stays inactive.
                        if(!IsSequenceStart)
                            
                            lineObj.SetActive(true);
                        
                        line.TurnOnLine();
                        line.SetColorHighlight();
                    }
                }
                else
                {
                    if (lineObj.activeSelf || line.IsTurnedOn)
                    {
                        lineObj.SetActive(false);
                        line.EndTransport();
                        line.TurnOffLine();
                    }
                }
                int temp = -1;
                int fromRegionIndex = -1;
                int toRegionIndex = -1;
                // The line name is the two-digit link number, so "07" parses to 7 and the harbor
                // keys become regionId * 100 + 7.
                if (int.TryParse(line.lineName, out temp))
                {

                    fromRegionIndex = la.belongRegionId * 100 + temp;
                    toRegionIndex = la.ImportRegionId * 100 + temp;
                    #region update harbor's related info
                    // Update the line transport data
                    int cnt = 0;
                    // Each learnt ability gets the next transport slot in AbilityIds order,
                    // counting 0, 1, 2 and so on.
                    foreach (int abilityId in line.AbilityIds)
                    {

                        if (AbilityManager.Instance.LearntAbilities.Contains(abilityId))
                        {
                            line.StartTransport(cnt, AbilityManager.Instance.AbilityDictionary[abilityId].icon);
                            cnt++;
                        }
                    }

                    harborDatas[fromRegionIndex].OnUpdateHarborData(la, line);
                    harborDatas[toRegionIndex].OnUpdateHarborData(la, line);
                    #endregion
                }
            }
        }
        /// <summary>
        /// Returns the world to its start state for a new game. It needs the objects Initialize
        /// creates (halo, VFX manager, reaction manager, regions and blocks), and it reloads the
        /// global table that later calculations read.
        /// </summary>
        public virtual void Reset()
        {

            IsSequenceStart = false;
            CanClickWorldReaction = false;
            Animator js = _m_earthHalo.GetComponent<Animator>();
            js.Play("Idle");
            _lastGamePhase = GamePhase.Phase1;
            _lastTempPhase = TemperaturePhase.Phase1;
            _deltaTemperature = 0f;
            _PopulationGrowthTimes = 0;

            SetCurrentSelectRegion(-1);
            hasOpenedAbility = false;
            inAbilityTutorial = false;
            ReduceCCSBySkills = 0f;
            // After this flag, the global table is reloaded and stored carbon is seeded so that
            // WorldTemperature equals InitialTempature plus InitialPlusTemperature: a 6-degree
            // range, 1000 maximum carbon and a 1.5-degree initial rise give a total of 250.
            _isAnyPollutionAbilityLearned = false;

            //Find global table line
            globalTable = StaticDataManager.GetInstance().Get<GlobalTableStatic>(Instance.GlobalTableReadLine);
            //set correct pollution according to the initial temperature
            _pollutionTotalAmount = (globalTable.InitialPlusTemperature / (globalTable.MaxTempature - globalTable.InitialTempature)) * globalTable.MaxCarbonAmount;
            // One countdown entry per region, all starting at 0.
            _countDownDictionary = new Dictionary<int, int>();
            foreach (int regionId in m_regionDictionary.Keys)
            {
                _countDownDictionary.Add(regionId, 0);
            }
            // _maxRegionAwareness is only raised here and is not cleared first, so across several
            // Resets it keeps the largest value seen.
            foreach (Region r in m_regionDictionary.Values)
            {
                if (r.MaxAwareness > this._maxRegionAwareness)
                {
                    this._maxRegionAwareness = r.MaxAwareness;
                }
            }
            #region Reset Region & Region.SourceNodes' position and attached VFX
            foreach (Region r in GetRegionDictionary().Values)
            {
                r.Reset();
                foreach (SourceNode s in r.sourceNodeDictionary.Values)
                {
                    s.Reset();
                }
            }
            #endregion

            #region Reset Block
            foreach (Block block in m_blockDictionary.Values)
            {
                block.Reset();
            }
            temperatureGetVFXManager.Reset();
            #endregion

            _flashFogRegion.Clear();

            _startRegionChoosed = false;
            _startRegionId = -1;
            // _isShowWorldLink is cleared before the DisplayLinkLines loop below, which returns
            // early while it is set; the loop then hides every region's cultural links.
            _isShowWorldLink = false;
            _phaseAddupValue = 0f;
            _maxPolluteRate = 0f;

            foreach (int region in GetRegionDictionary().Keys)
            {
                this.DisplayLinkLines(region, IsShowWorldLink);
            }
            EarthActionTotalTimes = 0;
            EarthActionFailTimes = 0;
            _resetLinkLineAndHarbor();

            // Leo 1.0
            PM_LeoCurrentPhase = 0;
            PM_GameStateFlag = 0;
            PM_LeoLabList = new List<int>();
            PM_LeoLabCount = 0;
            PM_LeoEmissionThreshold = 0;
            PM_LeoAwarenessThreshold = 0;
            PM_LeoActionMode = 0;
            PM_LeoAppearInterval = 0;
            PM_LeoReAppearInterval = 0;
            PM_LeoCurrentActionInterval = 0;
            PM_LeoCurrentActionInterval_Max = 0;
            PM_LeoCurrentDisappearWait = 0;
            PM_LeoCurrentDisappearWait_Max = 0;
            _worldReactionManager.Reset();
        }
        /// <summary>
        /// Refreshes the HUD population icons when the HUD panel exists; otherwise nothing happens.
        /// </summary>
        public void OnUpdateHUDWorldPopulation()
        {
            Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (null != hudPanel)
            {
                hudPanel.OnUpdatePopulationIcons();
            }
        }
        public void SummarizeWorldData()
        {
        }
        #endregion manager init

        #region Pollution particle system behaviour
        /// <summary>
        /// Pauses pollution emission for every city node, destroyed ones included;
        /// ResumeAllPollutionParticles undoes it.
        /// </summary>
        public void PauseAllPollutionParticles()
        {
            foreach (Region r in this.GetRegionDictionary().Values)
            {
                foreach (SourceNode s in r.sourceNodeDictionary.Values)
                {
                    s.pollutionBehaviour.PauseAllEmitPollution();
                }
            }
        }

        public void ResumeAllPollutionParticles()
        {
            foreach (Region r in this.GetRegionDictionary().Values)
            {
                foreach (SourceNode s in r.sourceNodeDictionary.Values)
                {
                    s.pollutionBehaviour.ResumeAllEmitPollution();
                }
            }
        }
        #endregion end. Pollution particles

        #region GAME SPEED STATE CONTROL
        /// <summary>
        /// Applies the current game speed to tagged objects under obj, for objects created after
        /// the last speed change.
        /// </summary>
        public void InitializeObjectPlaySpeed(GameObject obj)
        {
            _RecursiveChildOnTag(obj);
        }

        /// <summary>
        /// Only leaves are checked: a tagged object that has children is skipped and only its
        /// descendants are examined.
        /// </summary>
        protected void _RecursiveChildOnTag(GameObject obj)
        {
            int numChilren = obj.transform.childCount;
            if (numChilren == 0)
            {
                if (obj.CompareTag(tag_animator))
                {
                    _OnObjectPlaySpeedControl(EObjectTag.TAG_ANIMATOR, obj);
                }
                else if (obj.CompareTag(tag_animation))
                {
                    _OnObjectPlaySpeedControl(EObjectTag.TAG_ANIMATION, obj);
                }
                else if (obj.CompareTag(tag_particle))
                {
                    _OnObjectPlaySpeedControl(EObjectTag.TAG_PARTICLE, obj);
                }
            }
            else
            {
                for (int i = 0; i < numChilren; i++)
                {
                    Transform chlid = obj.transform.GetChild(i);
                    _RecursiveChildOnTag(chlid.gameObject);
                }
            }
        }

        public Dictionary<EOutlineMat, Material> GetOutlineDictionary()
        {
            return m_outlineMatDic;
        }

        /// <summary>
        /// Runs once; later calls return as soon as the dictionary exists. Each of the eight states
        /// gets its own copy of outlineMat tinted with its color, and the selected variants use a
        /// render queue one higher so they render after unselected outlines.
        /// </summary>
        protected void _CreateOutlineMaterials()
        {
            if (m_outlineMatDic != null)
            {
                return;
            }
            if (outlineMat == null)
            {
                Debug.LogError("outline material is null");
                return;
            }
            m_outlineMatDic = new Dictionary<EOutlineMat, Material>();
            // The array is sized by the NUM member, so enum values 0 to NUM - 1 map directly to
            // array slots and dictionary keys.
            Material[] mats = new Material[(uint)EOutlineMat.NUM];
            mats[(int)EOutlineMat.DEVIL] = new Material(outlineMat);
            mats[(int)EOutlineMat.DEVIL].color = colorDevil;

            mats[(int)EOutlineMat.DEVIL_SEL] = new Material(outlineMat);
            mats[(int)EOutlineMat.DEVIL_SEL].color = colorDevil_sel;
            mats[(int)EOutlineMat.DEVIL_SEL].renderQueue = outlineMat.renderQueue + 1;

            mats[(int)EOutlineMat.LEO] = new Material(outlineMat);
            mats[(int)EOutlineMat.LEO].color = colorLeo;

            mats[(int)EOutlineMat.LEO_SEL] = new Material(outlineMat);
            mats[(int)EOutlineMat.LEO_SEL].color = colorLeo_sel;
            mats[(int)EOutlineMat.LEO_SEL].renderQueue = outlineMat.renderQueue + 1;

            mats[(int)EOutlineMat.NEUTRAL] = new Material(outlineMat);
            mats[(int)EOutlineMat.NEUTRAL].color = colorNeutral;

            mats[(int)EOutlineMat.NEUTRAL_SEL] = new Material(outlineMat);
            mats[(int)EOutlineMat.NEUTRAL_SEL].color = colorNeutral_sel;
            mats[(int)EOutlineMat.NEUTRAL_SEL].renderQueue = outlineMat.renderQueue + 1;

            mats[(int)EOutlineMat.DEAD] = new Material(outlineMat);
            mats[(int)EOutlineMat.DEAD].color = colorDead;

            mats[(int)EOutlineMat.DEAD_SEL] = new Material(outlineMat);
            mats[(int)EOutlineMat.DEAD_SEL].color = colorDead_sel;
            mats[(int)EOutlineMat.DEAD_SEL].renderQueue = outlineMat.renderQueue + 1;

            for (int i = 0; i < mats.Length; ++i)
            {
                m_outlineMatDic.Add((EOutlineMat)i, mats[i]);
            }
        }

        #region ATMOSPHERE HALO DISPLAY CONTROL
        /// <summary>
        /// Creates the halo only once, then puts its animator back to Idle and records Phase1 as
        /// the current game and temperature phase.
        /// </summary>
        public void CreateAtmosphereHalo()
        {
            if (_m_earthHalo == null)
            {
                _m_earthHalo = GameObject.Instantiate(m_earthHaloPrefab) as GameObject;
                
            }
            _lastGamePhase = GamePhase.Phase1;
            _lastTempPhase = TemperaturePhase.Phase1;
            Animator js = _m_earthHalo.GetComponent<Animator>();
            js.Play("Idle");
        }
        /// <summary>
        /// Fires the Animator trigger named t_ followed by the old and new phase numbers, so Phase1
        /// to Phase3 fires t_13, then records the new phase. A call with the phase already shown
        /// does nothing.
        /// </summary>
        protected void _CheckAtmosphereHalo(TemperaturePhase tempphase)
        {
			if (_lastTempPhase == tempphase)
			{
				return;
			}

            Animator js = _m_earthHalo.GetComponent<Animator>();

            switch (_lastTempPhase)
            {
                case TemperaturePhase.Phase1:
                    if (tempphase == TemperaturePhase.Phase2)
                    {
                        js.SetTrigger("t_12");
                    }
                    else if (tempphase == TemperaturePhase.Phase3)
                    {
                        js.SetTrigger("t_13");
                    }
                    break;
                case TemperaturePhase.Phase2:
                    if (tempphase == TemperaturePhase.Phase1)
                    {
                        js.SetTrigger("t_21");
                    }
                    else if (tempphase == TemperaturePhase.Phase3)
                    {
                        js.SetTrigger("t_23");
                    }
                    break;
                case TemperaturePhase.Phase3:
                    if (tempphase == TemperaturePhase.Phase1)
                    {
                        js.SetTrigger("t_31");
                    }
                    else if (tempphase == TemperaturePhase.Phase2)
                    {
                        js.SetTrigger("t_32");
                    }
                    break;
                default:
                    break;
            }

			_lastTempPhase = tempphase;
        }

        /// <summary>
        /// Uses the first global table row the filter returns and passes the threshold just crossed
        /// as the news text: Phase2 reports Phase1Temperature, Phase3 Phase2Temperature and Phase4
        /// MaxTempature. Phase1 and NONE still add news, with an empty name list.
        /// </summary>
        void AddPhaseChangeToTopNews(GamePhase phase)
        {
            List<GlobalTableStatic> Templist = StaticDataManager.Instance.Filter<GlobalTableStatic>(obj => true);
            float phase1temp = Templist[0].Phase1Temperature;
            float phase2temp = Templist[0].Phase2Temperature;
            float phase3temp = Templist[0].MaxTempature;
            int regionID = 0;
            List<string> locName = new List<string>();
            switch (phase)
            {
                case GamePhase.NONE:        
                case GamePhase.Phase1:
                    break;
                case GamePhase.Phase2:  //the temperature exceeds the first threhold
                    locName.Add(phase1temp.ToString());
                    break;
                case GamePhase.Phase3:  //the temperature exceeds the second threhold
                    locName.Add(phase2temp.ToString());
                    break;
                case GamePhase.Phase4:  //the temperature exceeds the third threhold
                    locName.Add(phase3temp.ToString());
                    break;
                default:
                    break;
            }
            Instance.AddToTopNewsList(regionID, locName, ENewsType.C, ENamePosition.BEHIND, ELocType.PHASE_CHANGE, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        protected GamePhase _lastGamePhase = GamePhase.Phase1;
        /// <summary>
        /// Acts only when the phase differs from the last one seen. News is posted when
        /// PrevGamePhaseForNews lags the current phase; because that field is saved and restored, a
        /// phase already announced before saving is not announced again. The phase-change event
        /// then carries the new and old phase, and an analytics event numbered 1900 plus the
        /// scenario type is logged.
        /// </summary>
        public void CheckGamePhase(GamePhase tempphase)
        {
            if (_lastGamePhase == tempphase)
            {
                return;
            }

            GamePhase lastStage = _lastGamePhase;
            _lastGamePhase = tempphase;
            if (PrevGamePhaseForNews != CurrentGamePhase)
            {
                AddPhaseChangeToTopNews(CurrentGamePhase);
                PrevGamePhaseForNews = CurrentGamePhase;
                if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO2)
                {
                    SoundManager.PlayConnection(UIManager.Instance.GetSoundConnection, false);
                }
            }

            EventManager.Instance.DispatchEvent(new GamePhaseChangeEventArgs(tempphase, lastStage));

            // Entering Phase2 in scenario 2 is not logged, and neither is the phase the loaded
            // save was already in.
            if (tempphase != GamePhase.Phase2 || ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO2)
            {
                //data track for entering phase 2~4
                if (tempphase != _gamePhaseBeforeSave)
                {
                    var eventType = (DataTrack.EDataTrackType)(1900 + (int)ScenarioManager.Instance.CurrentScenarioType);
                    Dictionary<DataTrack.EDataTrackType, object> args = new Dictionary<DataTrack.EDataTrackType, object>();
                    args.Add(DataTrack.EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString());
                    args.Add(DataTrack.EDataTrackType.ScenarioEvent, tempphase.ToString());
                    DataTrack.DataTrackManager.Instance.SetEventLog((DataTrack.EDataTrackType)eventType, args);
                }
            }
        }

        /// <summary>
        /// Plays the halo transition for the given phase without any change in temperature; a later
        /// CheckAtmosphereHalo moves it back to the real phase.
        /// </summary>
        public void FakeChangeAtmosphereHalo(TemperaturePhase phase)
        {
            _CheckAtmosphereHalo(phase);
        }

		/// <summary>
		/// Fires the halo's Phase3 flash trigger; the recorded phase is not changed.
		/// </summary>
		public void AtmosphereHaloFlashing()
		{
			Animator js = _m_earthHalo.GetComponent<Animator>();
			js.SetTrigger ("FlashPhase3");
		}

        public void CheckAtmosphereHalo()
        {
            _CheckAtmosphereHalo(CurrentTemperaturePhase);
        }
        #endregion end. Atmosphere Halo

        #endregion end. game function control switch

        #region Earth Model & Data

        public GameObject GetSeaObject()
        {
            return m_seaObject;
        }
        /// <summary>
        /// Instantiates the earth, connects its pointer events and builds all world data from its
        /// hierarchy. Fog stats are reset only after the walk, once every source node exists, and
        /// the sea object is taken from the earth's direct children.
        /// </summary>
        protected void _InitModelData()
        {
			m_planetEarth = GameObject.Instantiate<Transform>(planetEarthPrefab);
            _earth = m_planetEarth.gameObject.AddComponent<Earth>();
            _earth.onPointerDown += this.OnEarthPointerDownInternal;
            _earth.onPointerUp += this.OnEarthPointerUpInternal;
            _earth.onPointerClick += this._OnEarthPointerClickInternal;
            _RecurseModelHierarchy(m_planetEarth);

            _ResetFogStats();
            _Init_SeaModel();
        }

        /// <summary>
        /// Leaves are dispatched by substrings of their names; among Map leaves the first matching
        /// test wins, so a name containing both _outline and _source is treated as an outline. A
        /// non-leaf whose name contains Regions creates the regions from its children before the
        /// walk descends, and the leaf initializers index m_regionDictionary by id, so that node
        /// has to be visited before them.
        /// </summary>
        protected void _RecurseModelHierarchy(Transform node)
        {
            int iChilren = 0;
            iChilren = node.childCount;
            string strName = node.name;
            if (iChilren == 0)
            {
                if (strName.Contains(sDisasterStartPoint))
                {
                    _Init_DisasterStartPoint(node);
                }
                else if (strName.Contains(sMap))
                {
                    // Outline Data
                    if (strName.Contains(sOutline))
                    {
                        _Init_Outline(node);
                    }
                    // Source Buildings
                    else if (strName.Contains(sSource))
                    {
                        _Init_Source(node);
                        // Don't do the _InitData_Source here because modeling hierarchy has been destroyed in the initialization process.
                    }
                    else if (strName.Contains(sLinkPoint))
                    {
                        _Init_LinkPoint(node);
                    }
                    else if (strName.Contains(sMoneyPoint))
                    {
                        _Init_MoneyPoint(node);
                    }
                    else if (strName.Contains(sLand))
                    {
                        _Init_LandMesh(node);
                    }
                    else if (strName.Contains(sCity) && strName.Contains(sIcon))
                    {
                        _Init_CityIcon(node);
                    }
                    else if (strName.Contains(sFog))
                    {
                        _Init_FogMesh(node);
                    }
                    else if (strName.Contains(sShine))
                    {
                        _Init_BlockShine(node);
                    }
                    else if (strName.Contains(sLock))
                    {
                        _Init_LockImage(node);
                    }
                }
                else if (strName.Contains(sSea))
                {
                    _Init_SeaMesh(node);
                }
                else if (strName.Contains(sHarbor))
                {
                    _Init_Harbor(node);
                }
            }
            else
            {
                if (strName.Contains(sRegion))
                {
                    _InitData_Region(node, sMap);
                }
                for (int i = 0; i < iChilren; i++)
                {
                    Transform child = node.GetChild(i);
                    _RecurseModelHierarchy(child);
                }
            }

        }
        /// <summary>
        /// Initialize the disaster start point by the hierarchy
        /// </summary>
        /// <param name="node"></param>
        protected void _Init_DisasterStartPoint(Transform node)
        {
            //the vaild string of disaster start point
            int digits = sDisasterStartPoint.Length;
            //Initialize a temp int value
            int temp = -1;
            // Try to parse the string to int
            bool success = int.TryParse(node.name.Substring(digits), out temp);
            // The number is read from just after the prefix length, so the prefix must start the
            // name: StartPoint_12 is stored under 12. A duplicate number throws on Add.
            if (!success)
            {
                Debug.LogError("InitData_DisasterStartPoint: Can't parse the string to int!");
                return;
            }
            m_disasterStartPointDic.Add(temp, node);
        }
        /// <summary>
        /// Initialize the regions by the hierarchy
        /// </summary>
        /// <param name="node"></param>
        /// <param name="sFilter"></param>
        protected void _InitData_Region(Transform node, string sFilter)
        {

            // Create the corresponding containers
            if (m_regionDictionary == null)
            {
                m_regionDictionary = new Dictionary<int, Region>();
            }
            if (m_blockDictionary == null)
            {
                m_blockDictionary = new Dictionary<int, Block>();
            }
            if (m_regionNameDic == null)
            {
                m_regionNameDic = new Dictionary<string, int>();
            }
            //Traverse 6 region in the game
            int eChildren = node.childCount;
            // Each child name must hold two digits right after the filter text, so Map03 gives
            // region 3. A child whose digits fail to parse stops the loop and leaves later regions
            // unregistered; a duplicate id or region name throws on Add.
            for (int i = 0; i < eChildren; i++)
            {
                // Get the child node
                Transform child = node.GetChild(i);
                //the vaild string of the source id
                int digits = child.name.IndexOf(sFilter) + sFilter.Length;
                //according the character of two digits get the point of the name
                string digitStr = child.name.Substring(digits, 2);
                // When get the region id fail
                int temp = -1;
                //Initialize temp number to get the specific region id, according the digit string above
                bool success = int.TryParse(digitStr, out temp);
                //If the source's id cannot get and avilidate
                if (!success)
                {
                    Debug.LogError("InitData_Region: Can't parse the string to int!");
                    return;
                }
                //Creat new region object by each region regardlessly
                Region region = WorldManagerFactor.CreateRegion(child.gameObject);
                region.regionId = temp;
                //As its region id and attached to our region management container m_regionDictionary
                m_regionDictionary.Add(temp, region);
                m_regionNameDic.Add(region.name, temp);
            }
        }
        /// <summary>
        /// Initialize the region outline by the hierarchy
        /// </summary>
        /// <param name="node"></param>
        protected void _Init_Outline(Transform node)
        {
            // The region id is the text between the Map prefix and the last _outline, so
            // Map01_outline belongs to region 1.
            int digits = node.name.LastIndexOf(sOutline) - sMap.Length;
            int start = sMap.Length;
            int temp = -1;
            // Try to parse the string to int
            bool temp2 = int.TryParse(node.name.Substring(start, digits), out temp);
            if (!temp2)
            {
                Debug.LogError("InitData_outline: Can't parse the string to int!");
                return;
            }
            m_regionDictionary[temp].regionBoundaryList.Add(node.gameObject);
        }
        /// <summary>
        /// Initialize the source node by the hierarchy
        /// </summary>
        /// <param name="node"></param>
        protected void _Init_Source(Transform node)
        {
            //Get the location of the source id and its regionId, such as "Map11_city_01_source_01"
            int sourceIdStart = node.name.IndexOf("_") + 1;
            // Source ids join the region digits and the text between the first and last
            // underscore: Map01_03_source gives region 1 and source 103. That middle text has to
            // be digits only for the parse to succeed.
            int sourceIdEnd = node.name.LastIndexOf("_") - 1;
            //Get the source id number with actual string value
            string sourceIdNumStr = node.name.Substring(sourceIdStart, sourceIdEnd - sourceIdStart + 1);

            int regionIdStart = node.name.IndexOf(sMap) + sMap.Length;  //Get the regionId locaion with characters 'map' as its flag
            int regionIdEnd = node.name.IndexOf("_") - 1;               //Get regionId location end as it located between "_" seperator and character 'map' 
            //Get the regionId number with actual string value
            string regionIdNumStr = node.name.Substring(regionIdStart, regionIdEnd - regionIdStart + 1);

            //Initialize two number for specific region id and source id
            int sourceId = -1;
            int regionId = -1;

            //try parsing the region id and source id from our api respectively
            bool parseSourceId = int.TryParse(regionIdNumStr + sourceIdNumStr, out sourceId);
            // Both the combined source id and the region id must parse, or the node is skipped
            // with an error.
            parseSourceId &= int.TryParse(regionIdNumStr, out regionId);

            if (!parseSourceId)
            {
                Debug.LogError("Parse source id error!");
                return;
            }

            //Create new source if parsing succeed and get its node
            SourceNode source = WorldManagerFactor.CreateSourceNode(node.gameObject);
            source.m_sourceId = sourceId;   //thant setup the data id
            // Only nodes whose Initialize succeeds are registered and get a damage node; a failed
            // one stays outside the world's data.
            bool success = source.Initialize(); //try initialize, success mean that the model on it is complete

            //Only when success we attch the source to our management which mean the city might be destroyed
            if (success)
            {
                m_regionDictionary[regionId].sourceNodeDictionary.Add(sourceId, source);

                // Init the damage node data
                DamageNode damageNode = WorldManagerFactor.CreateDamageNode(node.gameObject);
                damageNode.regionId = regionId;
                m_regionDictionary[regionId].damageNodes.Add(damageNode);


                //Rotate the city to let the texture can be look pretty, maybe not the best solution. We will keep finding
                Vector3 dest = node.transform.position;
                Vector3 origin = m_planetEarth.position;
                Vector3 dir = (dest - origin).normalized;
                node.transform.up = dir;
            }
        }
        /// <summary>
        /// The id is the digits between Map and the first underscore, so Map02_linkpoint belongs to
        /// region 2. int.Parse throws for anything else, and the region must already exist.
        /// </summary>
        protected void _Init_LinkPoint(Transform node)
        {
            int start = node.name.IndexOf(sMap) + sMap.Length;
            int end = node.name.IndexOf("_") - 1;
            string digits = node.name.Substring(start, end - start + 1);
            int temp = int.Parse(digits);
            Region region = m_regionDictionary[temp];
            region.linkPointObject = node.gameObject;
        }
        /// <summary>
        /// Same id parsing as _Init_LinkPoint; the region's money pack effect is set up right after
        /// its money point object is assigned, because it needs that object.
        /// </summary>
        protected void _Init_MoneyPoint(Transform node)
        {
            int start = node.name.IndexOf(sMap) + sMap.Length;
            int end = node.name.IndexOf("_") - 1;
            string digits = node.name.Substring(start, end - start + 1);
            int temp = int.Parse(digits);
            Region region = m_regionDictionary[temp];
            region.moneyPointObject = node.gameObject;
            region.InitMoneyPackVFX_Icon();
        }
        /// <summary>
        /// Map01_land_5 is region 1, block 5: the block number is padded to three digits behind the
        /// region id, giving block id 1005, while Map01_land_18 gives 1018. A land node without a
        /// MeshRenderer is skipped with an error.
        /// </summary>
        protected void _Init_LandMesh(Transform node)
        {
            int digits = node.name.LastIndexOf(sLand) - sMap.Length;
            int start = sMap.Length;
            int temp = -1;
            // Try to parse the string to int
            bool temp2 = int.TryParse(node.name.Substring(start, digits), out temp);
            if (!temp2)
            {
                Debug.LogError("_Init_LandMesh: Can't parse the string to int!");
                return;
            }
            MeshRenderer renderer = node.GetComponent<MeshRenderer>();
            if (renderer == null)
            {
                Debug.LogErrorFormat("Land {0} doesn't have mesh renderer", node.name);
                return;
            }

            Block block = node.gameObject.AddComponent<Block>();
            m_regionDictionary[temp].regionMeshList.Add(node.gameObject);
            start = node.name.LastIndexOf(sLand) + sLand.Length + 1;
            int blockId = -1;
            temp2 = int.TryParse(node.name.Substring(start), out blockId);
            if (!temp2)
            {
                Debug.LogError("_Init_LandMesh: Can't parse the string to int blockId!");
                return;
            }

            string fullBlockId = string.Empty;
            if (blockId < 10)
            {
                fullBlockId = temp.ToString() + "00" + blockId.ToString();
            }
            else if (blockId < 100)
            {
                fullBlockId = temp.ToString() + "0" + blockId.ToString();
            }
            else
            {
                fullBlockId = temp.ToString() + blockId.ToString();
            }

            int blockid = -1;
            temp2 = int.TryParse(fullBlockId, out blockid);
            if (!temp2)
            {
                Debug.LogError("_Init_LandMesh: Can't parse the string to int blockId!");
                return;
            }
            // Only blocks whose Initialize succeeds are registered in m_blockDictionary.
            bool result = block.Initialize(blockid, temp);
            if (result)
            {
                m_blockDictionary.Add(blockid, block);
            }
        }


        /// <summary>
        /// Map01_city03_icon2 splits into Map01, city03 and icon2, giving source 103 and icon id
        /// 1032. GetSourceNode must already find the source, so the city's source leaf has to be
        /// visited before its icons.
        /// </summary>
        protected void _Init_CityIcon(Transform node)
        {
            string[] splitstrs = node.name.Split(cSeperator);
            string regionIdStr = splitstrs[0].Substring(sMap.Length);
            string sourceIdStr = regionIdStr + splitstrs[1].Substring(sCity.Length);
            string iconIdStr = sourceIdStr + splitstrs[2].Substring(sIcon.Length);

            long iconId = 0;
            bool result = long.TryParse(iconIdStr, out iconId);
            if (result)
            {
                int sourceId;
                result = int.TryParse(sourceIdStr, out sourceId);
                if (result)
                {
                    SourceNode source = Instance.GetSourceNode(sourceId);
                    source.InsertInCityIconDictionary(iconId, node.gameObject);

                }
            }
        }

        /// <summary>
        /// A name such as Sea02_block_7 gives region 2 and block 2007: the text after Sea in the
        /// first segment is the region, the third segment is the block number padded to three
        /// digits. Unlike land blocks, a sea block is registered before Initialize and whatever
        /// Initialize returns.
        /// </summary>
        protected void _Init_SeaMesh(Transform node)
        {
            string[] splitstrs = node.name.Split('_');
            int prefixLength = splitstrs[0].IndexOf(sSea) + sSea.Length;
            string regionIdStr = splitstrs[0].Substring(prefixLength);
            string rawblockIdStr = splitstrs[2];
            string blockIdStr = string.Empty;
            int rawblockId = int.Parse(rawblockIdStr);
            if (rawblockId < 10)
            {
                blockIdStr = regionIdStr + "00" + rawblockId.ToString();
            }
            else if (rawblockId < 100)
            {
                blockIdStr = regionIdStr + "0" + rawblockId.ToString();
            }
            else
            {
                blockIdStr = regionIdStr + rawblockId.ToString();
            }

            int blockId = int.Parse(blockIdStr);
            Block block = node.gameObject.AddComponent<Block>();
            m_blockDictionary.Add(blockId, block);
            int regionId = int.Parse(regionIdStr);
            block.Initialize(blockId, regionId);
        }

        /// <summary>
        /// Map01_city03_fog targets source 103 of region 1. The dictionaries are indexed directly,
        /// so that source must already be registered.
        /// </summary>
        protected void _Init_FogMesh(Transform node)
        {
            string[] splitstrs = node.name.Split('_');
            string regionIdStr = splitstrs[0].Substring(sMap.Length);
            string sourceIdStr = splitstrs[1].Substring(sCity.Length);

            int regionId = int.Parse(regionIdStr);
            int sourceId = int.Parse(regionIdStr + sourceIdStr);
            SourceNode source = m_regionDictionary[regionId].sourceNodeDictionary[sourceId];
            source.InitFogTransform(node);
        }

        /// <summary>
        /// The lock image is shown only when unlockRegions is non-empty and does not list this
        /// region; an empty list unlocks every region.
        /// </summary>
        protected void _Init_LockImage(Transform node)
        {
            string[] splitstrs = node.name.Split('_');
            int regionId = int.Parse(splitstrs[0].Substring(sMap.Length));
            if (unlockRegions.Count > 0 && !unlockRegions.Contains(regionId))
            {
                node.gameObject.SetActive(true);
            }
            else
            {
                node.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The block id is the region digits, a 0 and the third segment, so Map01_shine_18 points
        /// at block 1018. The outline object is attached to that block and starts hidden; an
        /// unknown id is logged.
        /// </summary>
        protected void _Init_BlockShine(Transform node)
        {
            StringBuilder sb = new StringBuilder(node.name);
            string[] splitstrs = sb.ToString().Split(cSeperator);
            string cityStr = splitstrs[0].Substring(sMap.Length);
            sb.Remove(0, node.name.Length);
            string blockIdStr = sb.Append(cityStr).Append("0").Append(splitstrs[2].Substring(0)).ToString();


            int blockId = int.Parse(blockIdStr);
            if (m_blockDictionary.ContainsKey(blockId))
            {
                m_blockDictionary[blockId].BlockOutlineObj = node.gameObject;
                node.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogErrorFormat("Can't find the block {0}", blockId.ToString());
            }

        }

        /// <summary>
        /// The second underscore segment is the key, so Harbor_307 is stored under 307, the
        /// regionId * 100 + link key InitializeLinkLine looks up. The first object found for a key
        /// is kept.
        /// </summary>
        protected void _Init_Harbor(Transform node)
        {
            string[] splitstrs = node.name.Split(cSeperator);
            int toRegionId = int.Parse(splitstrs[1]);
            int key = toRegionId;
            if (!harborObjects.ContainsKey(key))
            {
                harborObjects.Add(key, node.gameObject);
            }
        }

        /// <summary>
        /// Fog leaves are registered under the region's core city, whose id is the region digits
        /// followed by 01: a leaf whose name has 02 right after _fog belongs to source 201. Each
        /// leaf name is added once, and the first fog leaf found also becomes the source's
        /// fogPrefab.
        /// </summary>
        protected void _RecurseFogMesh(Transform fogNode)
        {
            int numChildren = fogNode.childCount;
            if (numChildren > 0)
            {
                for (int i = 0; i < numChildren; i++)
                {
                    _RecurseFogMesh(fogNode.GetChild(i));
                }
            }
            else
            {
                #region Fog for scenario update. Per pollution, source, region.
                int startIndex = fogNode.name.IndexOf(sFog) + sFog.Length;

                //Find region id
                string regionStr = fogNode.name.Substring(startIndex, 2);
                int regionId = int.Parse(regionStr);
                Region region = m_regionDictionary[regionId];

                //Find source id - [01], in scenario, the core city must be 01.
                startIndex += 3;
                int sourceId = 0;
                sourceId = int.Parse(regionStr + "01");

                //Only core city in scenario.
                SourceNode source = region.sourceNodeDictionary[sourceId];

                //Find fog mesh by adding fog mesh into fogPrefabDictionary.
                if (source.fogPrefabDictionary != null && !source.fogPrefabDictionary.ContainsKey(fogNode.name))
                {
                    source.fogPrefabDictionary.Add(fogNode.name, fogNode.gameObject);
                }
                #endregion

                if (source.fogPrefab == null)
                {
                    source.fogPrefab = fogNode.gameObject;
                    source.InitFogMeshVerticeDistance();
                }
            }
        }

        /// <summary>
        /// Takes the first direct child of the earth whose name contains Sea; the result stays null
        /// when there is none or when no earth exists.
        /// </summary>
        protected void _Init_SeaModel()
        {
            if (m_planetEarth == null)
            {
                m_seaObject = null;
                return;
            }
            int childNums = m_planetEarth.transform.childCount;
            for (int i = 0; i < childNums; ++i)
            {
                if (m_planetEarth.GetChild(i).name.Contains("Sea"))
                {
                    m_seaObject = m_planetEarth.GetChild(i).gameObject;
                    break;
                }
            }
        }
        /// <summary>
        /// Resets fog stats on every registered source node; it runs after the model walk so that
        /// all nodes exist.
        /// </summary>
        protected void _ResetFogStats()
        {
            foreach (int regionIndex in m_regionDictionary.Keys)
            {
                Region region = m_regionDictionary[regionIndex];
                foreach (int cityIndex in region.sourceNodeDictionary.Keys)
                {
                    SourceNode source = region.sourceNodeDictionary[cityIndex];
                    source.ResetFogStats();
                }
            }
        }

        /// <summary>
        /// Walks enum values 0 to 11; values without a case get no entries, so looking them up in
        /// the three maps throws. CITY always gets a color but a sprite and text only when
        /// sprite_city is set, and SEA's label uses the cyclone text key.
        /// </summary>
        protected void _InitLandscapeIndicatorSetting()
        {
            _landscapeColorSetting = new Dictionary<ELandscapeType, Color>();
            _landscapeSpriteSetting = new Dictionary<ELandscapeType, Sprite>();
            _landscapeTextSetting = new Dictionary<ELandscapeType, string>();
            for (int i = 0; i < 12; i++)
            {
                ELandscapeType type = (ELandscapeType)i;
                switch (type)
                {
                    case ELandscapeType.CITY:
                        _landscapeColorSetting.Add(type, color_city);
                        if (null != sprite_city)
                        {
                            _landscapeSpriteSetting.Add(type, sprite_city);
                            _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_City"));
                        }
                        break;
                    case ELandscapeType.MOUNTAIN:
                        _landscapeColorSetting.Add(type, color_mountain);
                        _landscapeSpriteSetting.Add(type, sprite_mountain);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_Mountain"));
                        break;
                    case ELandscapeType.RIVER:
                        _landscapeColorSetting.Add(type, color_river);
                        _landscapeSpriteSetting.Add(type, sprite_river);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_River"));
                        break;
                    case ELandscapeType.FOREST:
                        _landscapeColorSetting.Add(type, color_forest);
                        _landscapeSpriteSetting.Add(type, sprite_forest);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_Forest"));
                        break;
                    case ELandscapeType.CROPS:
                        _landscapeColorSetting.Add(type, color_crops);
                        _landscapeSpriteSetting.Add(type, sprite_crops);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_Crops"));
                        break;
                    case ELandscapeType.BARREN:
                        _landscapeColorSetting.Add(type, color_barren);
                        _landscapeSpriteSetting.Add(type, sprite_barren);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_Barren"));
                        break;
                    case ELandscapeType.DESERT:
                        _landscapeColorSetting.Add(type, color_desert);
                        _landscapeSpriteSetting.Add(type, sprite_desert);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_Desert"));
                        break;
                    case ELandscapeType.SEA:
                        _landscapeColorSetting.Add(type, color_sea);
                        _landscapeSpriteSetting.Add(type, sprite_sea);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_Cyclone"));
                        break;
                    case ELandscapeType.ICE:
                        _landscapeColorSetting.Add(type, color_ice);
                        _landscapeSpriteSetting.Add(type, sprite_ice);
                        _landscapeTextSetting.Add(type, LocalizationManager.Instance.GetText("LOC_Disaster_BlockType_Ice"));
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion Earth Model & Data

        /// <summary>
        /// A forceFactor of -1 means the current TimeManager time factor is used; any other value
        /// is applied as the speed. For Animation only the default clip's speed is set, and objects
        /// without the matching component are skipped.
        /// </summary>
        protected void _OnObjectPlaySpeedControl(EObjectTag tag, GameObject obj, float forceFactor = -1f)
        {
            switch (tag)
            {
                case EObjectTag.TAG_ANIMATION:
                    {
                        Animation anim = obj.GetComponent<Animation>();
                        if (anim != null)
                        {
                            if (forceFactor == -1f)
                            {
                                anim[anim.clip.name].speed = TimeManager.Instance.timeFactor;
                            }
                            else
                            {
                                anim[anim.clip.name].speed = forceFactor;
                            }
                        }
                    }
                    break;
                case EObjectTag.TAG_ANIMATOR:
                    {
                        Animator animator = obj.GetComponent<Animator>();
                        if (animator != null)
                        {
                            if (forceFactor == -1f)
                            {
                                animator.speed = TimeManager.Instance.timeFactor;
                            }
                            else
                            {
                                animator.speed = forceFactor;
                            }
                        }
                    }
                    break;
                case EObjectTag.TAG_PARTICLE:
                    {
                        ParticleSystem parti = obj.GetComponent<ParticleSystem>();
                        if (parti != null)
                        {
                            if (forceFactor == -1f)
                            {
                                parti.playbackSpeed = TimeManager.Instance.timeFactor;
                            }
                            else
                            {
                                parti.playbackSpeed = forceFactor;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns at once when the factor did not change. Otherwise the speed is reapplied to
        /// every object carrying one of the three tags; FindGameObjectsWithTag returns only active
        /// objects, so inactive ones keep their old speed until InitializeObjectPlaySpeed or the
        /// next change.
        /// </summary>
        protected void _OnGameSpeedChange(object sender, GameSpeedChangeEventArgs args)
        {
            if (args.current_timeFactor == args.previous_timeFactor)
            {
                return;
            }

            GameObject[] animatorItems = GameObject.FindGameObjectsWithTag(tag_animator);
            for (int i = 0; i < animatorItems.Length; i++)
            {
                _OnObjectPlaySpeedControl(EObjectTag.TAG_ANIMATOR, animatorItems[i]);
            }
            GameObject[] animationItems = GameObject.FindGameObjectsWithTag(tag_animation);
            for (int i = 0; i < animationItems.Length; i++)
            {
                _OnObjectPlaySpeedControl(EObjectTag.TAG_ANIMATION, animationItems[i]);
            }
            GameObject[] particleItems = GameObject.FindGameObjectsWithTag(tag_particle);
            for (int i = 0; i < particleItems.Length; i++)
            {
                _OnObjectPlaySpeedControl(EObjectTag.TAG_PARTICLE, particleItems[i]);
            }
        }
        #region External Method
        /// <summary>
        /// Sets speed 1 on every tagged descendant of obj, including tagged objects that have
        /// children, unlike _RecursiveChildOnTag; obj itself is not checked.
        /// </summary>
        public void ResetObjAnimationSpeed(GameObject obj)
        {
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Transform child = obj.transform.GetChild(i);
                if (child.childCount > 0)
                {
                    ResetObjAnimationSpeed(child.gameObject);
                }
                if (child.CompareTag(tag_animator))
                {
                    _OnObjectPlaySpeedControl(EObjectTag.TAG_ANIMATOR, child.gameObject, 1.0f);
                }
                else if (child.CompareTag(tag_animation))
                {
                    _OnObjectPlaySpeedControl(EObjectTag.TAG_ANIMATION, child.gameObject, 1.0f);
                }
                else if (child.CompareTag(tag_particle))
                {
                    _OnObjectPlaySpeedControl(EObjectTag.TAG_PARTICLE, child.gameObject, 1.0f);
                }
            }
        }

        /// <summary>
        /// Order matters: _startRegionChoosed is set before SetCurrentSelectRegion, so that call
        /// skips the start-region prompt and only selects the region. Scenario 6 also opens its HUD
        /// and born-block selection; then the game clock starts, the first data update runs and fog
        /// is shown for every living city.
        /// </summary>
        public void SetStartRegion(Region region)
        {
            SoundManager.PlaySFX("ui_ingame_start");
            _startRegionChoosed = true;
            _startRegionId = region.regionId;
            SetCurrentSelectRegion(_startRegionId);
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
            {
                UIManager.Instance.ShowPanel(UIPanelType.Hud_Scenario6, true);
                TravelManager.Instance.EnterSelectBornBlockMode();
                ObjectiveManager.Instance.OnObjectiveStarted();
            }
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            UIManager.ShowHideUIForGameStart(true);
            TimeManager.Instance.OnUpdateDataFirstTime();
            Instance.SwitchSourceIconCanvasBlock(true);
            _ShowAllFogForStartRegion();
        }

        /// <summary>
        /// Shows Leo at the given city and starts the game clock; no region is selected.
        /// </summary>
        public void SetLeoAppearRegion(SourceNode source)
        {
            CharacterManager.Instance.ShowLeo(source.m_sourceId);
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
        }

        /// <summary>
        /// Shows or hides the pollution of every city node, destroyed ones included.
        /// </summary>
        public void ShowHideAllFogs(bool isShow)
        {
            foreach (Region region in GetRegionDictionary().Values)
            {
                foreach (SourceNode source in region.sourceNodeDictionary.Values)
                {
                    source.pollutionBehaviour.ShowHideAllPollution(isShow);
                }
            }
        }

        /// <summary>
        /// True while the region's learnt awareness-prevent ability still has turns left.
        /// </summary>
        public bool IsInAwarenessPreventCountDown(int regionId)
        {
            if (AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(regionId) && AbilityManager.Instance.LearntAwarenessPreventRise[regionId].stopAwarenessTurn > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records the ability's current remaining turns as the countdown start, the divisor
        /// GetCountDownPercentForAwareness uses. It relies on the region key Reset created.
        /// </summary>
        public void CountDownAwarenessPrevent(int regionId)
        {
            if (AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(regionId))
            {
                _countDownDictionary[regionId] = AbilityManager.Instance.LearntAwarenessPreventRise[regionId].stopAwarenessTurn;
            }
            else
            {
                Debug.LogWarning("You should add it to the LearntAwarenessPreventRise first!");
            }
        }

        /// <summary>
        /// Remaining turns over the start value: 1 of 4 turns left gives 0.25. Returns 0 when no
        /// ability is learnt for the region or its countdown start is 0.
        /// </summary>
        public float GetCountDownPercentForAwareness(int regionId)
        {
            float percent = 0f;
            if (AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(regionId) && _countDownDictionary[regionId] > 0)
            {
                percent = (float)AbilityManager.Instance.LearntAwarenessPreventRise[regionId].stopAwarenessTurn / (float)_countDownDictionary[regionId];
            }
            return percent;
        }

        public float GetBlendTimeFactorForHighlight()
        {
            return Time.time * 2f;
        }

        /// <summary>
        /// Fade the sprites of a VFX when it comes close to the edge of the visible earth
        /// </summary>
        public void CheckToFadeVFX(Transform vfxTrans, float clampAlphaMin, float clampAlphaMax, int fadeOption = 0)
        {
            // Angles are measured at the earth's center between the VFX and the camera. The
            // visible limit falls linearly from 82 degrees at MinSize field of view to 67 at
            // MaxSize. In the last 10 degrees of that limit alpha is the remaining angle over 10,
            // then clamped, so 5 degrees from the edge gives 0.5; VFX past the limit or further
            // inside are left unchanged. Only fadeOption 0 does anything, and it changes only
            // child SpriteRenderers.
            Vector3 vfxDir = vfxTrans.position - CameraControl.Instance.EarthCenterPosition;
            Vector3 cameraDir = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
            float angle = Vector3.Angle(vfxDir, cameraDir);
            float visibleAngle = 82f - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15f;
            float fadeRange = 10f;
            if (angle > visibleAngle)
            {
                return;
            }
            if (fadeRange >= visibleAngle - angle)
            {
                float alpha = Mathf.Clamp((visibleAngle - angle) / fadeRange, clampAlphaMin, clampAlphaMax);
                for (int i = 0; i < vfxTrans.childCount; i++)
                {
                    Transform child = vfxTrans.GetChild(i);
                    if (fadeOption == 0)
                    {
                        SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
                        if (spriteRenderer != null)
                        {
                            Color color = spriteRenderer.color;
                            color.a = alpha;
                            spriteRenderer.color = color;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also true when there are no regions at all.
        /// </summary>
        public bool IsWorldDestroyed()
        {
            foreach (Region region in m_regionDictionary.Values)
            {
                if (!region.GetRegionDestroyed())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the same awareness to every region that is not destroyed.
        /// </summary>
        public void IncreaseGlobalAwareness(float globalAwareness)
        {
            foreach (Region region in m_regionDictionary.Values)
            {
                if (!region.GetRegionDestroyed())
                {
                    region._IncreaseResearchAwareness(globalAwareness);
                }
            }
        }

        /// <summary>
        /// True only when the begin id is lower than the end id; equal ids give false.
        /// </summary>
        public bool IsLinkDirectionPositive(int beginRegionId, int endRegionId)
        {
            bool isPositive = true;
            if (beginRegionId >= endRegionId)
            {
                isPositive = false;
            }
            return isPositive;
        }

        public virtual void DealWithCoinForFirstSkill(int regionId)
        {

        }
        public virtual bool IsShowDisasterButtonAtBeginning()
        {
            return _isShowDisasterButtonAtBeginning;
        }
        /// <summary>
        /// Coins are granted over several frames by a coroutine, so DFP rises gradually rather than
        /// in one step.
        /// </summary>
        public virtual void ManuallyCreateCoin(int regionId, int coinCount, int cityId)
        {
            StartCoroutine(PlayDFPCoroutine(regionId, coinCount, cityId));
        }
        public virtual void ManuallyCreateBubble(int cityId, int token)
        {
            SourceNode sourceNode = GetSourceNode(cityId);
            DisasterManager.Instance.disasterPointManager.Increase(token);
        }
        /// <summary>
        /// Shared by all running coin coroutines; each new coroutine sets it back to the full
        /// interval.
        /// </summary>
        protected float _DFPVfxDelayCounter = 0f;
        [SerializeField]
        protected float _DFPVfxDelayInterval = 0.3f;
        /// <summary>
        /// Spawns one coin effect at the city and grants OneCoinValue, truncated to an int, per
        /// coin. The counter starts full, so the first coin comes on the first frame, then one per
        /// _DFPVfxDelayInterval of TimeManager time: 3 coins at 0.3 take about 0.6 seconds after
        /// the first.
        /// </summary>
        private IEnumerator PlayDFPCoroutine(int regionId, int coinCount, int cityId)
        {
            _DFPVfxDelayCounter = _DFPVfxDelayInterval;
            while (coinCount > 0)
            {
                _DFPVfxDelayCounter += TimeManager.Instance.deltaTime;
                if (_DFPVfxDelayCounter >= _DFPVfxDelayInterval)
                {
                    GameObject coinCollectVFX = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
                    coinCollectVFX.transform.position = GetSourceNode(cityId).gameObject.transform.position;
                    DarkForceManager.Instance.IncreaseDFP((int)Instance.OneCoinValue);
                    coinCount--;
                    _DFPVfxDelayCounter = 0f;
                }
                yield return null;
            }
        }
        /// <summary>
        /// Set region to display its boundary, usually this method will be called by
        /// camera control by click
        /// </summary>
        /// <param name="index">Region ID</param>
        public virtual void SetCurrentSelectRegion(int index)
        {
            // The click event is dispatched even when the region does not change. Until a start
            // region is chosen, a real id opens the start-region panel where the mouse ray hits
            // the MapRegion layer and shows only that region's fog, while -1 closes the panel and
            // removes the fog layer from the camera. After that, the boundary highlight and HUD
            // update only when the id differs from the current one.
            EventManager.Instance.DispatchEvent(new ClickOnWorldEventArgs(index));
            if (!StartRegionChoosed)
            {
                if (index != -1)
                {
                    // These keys pad with a literal 00, so region 3 reads LOC_Region_Capital_003,
                    // while the speed and emission keys use D2 formatting and turn 3 into 03.
                    string sRegionName = "LOC_Region_Capital_00" + index;
                    string sRegionDes = "LOC_UI_Region_FirstHint_00" + index;
                    string sConfirm = "LOC_Tutorial_ConfirmButton_StartRegion";

                    string name = LocalizationManager.Instance.GetText(sRegionName);
                    string des = LocalizationManager.Instance.GetText(sRegionDes);
                    string confirm = LocalizationManager.Instance.GetText(sConfirm);

                    //The speed whick refreshes data.
                    string speedText = LocalizationManager.Instance.GetText("LOC_UI_Currency_Retrieving_Speed_Title") + LocalizationManager.Instance.GetText("LOC_UI_Currency_Retrieving_Speed_" + index.ToString("D2"));

                    //The max carbon emission
                    string emissionText = LocalizationManager.Instance.GetText("LOC_UI_Carbon_Emission_Limitation_Title") + LocalizationManager.Instance.GetText("LOC_UI_Carbon_Emission_Limitation_" + index.ToString("D2"));

                    string expectText = speedText + "\n" + emissionText;
                    // First Skill
                    Region startRegion = m_regionDictionary[index];
                    float currentPrecent = 0f;
                    float expect = 0f;
                    float maximum = 0f;

                    startRegion.GetFirstSkillPercentage(ref currentPrecent, ref expect, ref maximum);

                    RegionTableStatic regionTable = StaticDataManager.Instance.Get<RegionTableStatic>(index);
                    string carbon = LocalizationManager.Instance.GetText(regionTable.LocCarbonoverview);
                    string awareness = LocalizationManager.Instance.GetText(regionTable.LocAwarenessoverview);
                    string profit = LocalizationManager.Instance.GetText(regionTable.LocProfitoverview);

                    // Panel placement uses the mouse position at call time; if nothing on the
                    // MapRegion layer is under it, no panel opens and the fog is left as it was.
                    Ray ray = CameraControl.Instance.targetCamera.ScreenPointToRay(Input.mousePosition);
                    LayerMask mask = 1 << LayerMask.NameToLayer("MapRegion");
                    RaycastHit info;
                    if (Physics.Raycast(ray, out info, Mathf.Infinity, mask))
                    {
                        Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                        hudPanel.startRegionObj.gameObject.SetActive(true);
                        hudPanel.SetStartRegionInfo(info.point, name, des, carbon, awareness, profit, currentPrecent, expect, maximum, expectText, confirm);
                        Panel_StartRegionButton startButton = UIManager.Instance.ShowPanel(UIPanelType.Start_Region) as Panel_StartRegionButton;
                        startButton.SetPosition(info.point);
                        _ShowFogForStartRegion(index);
                    }
                }
                else
                {
                    Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                    if (null != hudPanel)
                    {
                        hudPanel.startRegionObj.gameObject.SetActive(false);
                    }

                    UIManager.Instance.ShowPanel(UIPanelType.Start_Region, false);
                    _ShowHideFogMask(false);
                }
            }
            if (_currentSelectRegion == index)
            {
                return;
            }
            // _UpdateBoundaryVisualEffects reads the old _currentSelectRegion to deselect it, so
            // it has to run before the new id is stored.
            this._UpdateBoundaryVisualEffects(index);

            _currentSelectRegion = index;


            Panel_InGameHUD inGameHudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            if (null != inGameHudPanel)
            {
                inGameHudPanel.DisplayRegionInform(index);
            }
        }
        /// <summary>
        /// Needs the source billboard panel and an icon for every registered city.
        /// </summary>
        public void SwitchSourceIconCanvasBlock(bool isTurnOn)
        {
            Panel_SourceBillboard sipb = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            foreach (Region region in m_regionDictionary.Values)
            {
                foreach (SourceNode sn in region.sourceNodeDictionary.Values)
                {
                    SourceIcon icon = sipb.GetSourceIcon(sn.m_sourceId);
                    icon.OnSwitchSourceIconCanvasBlock(isTurnOn);
                }
            }
        }
        /// <summary>
        /// Shows the first fog object of every living city and hides it for destroyed ones, then
        /// adds the fog layer back to the camera.
        /// </summary>
        protected void _ShowAllFogForStartRegion()
        {
            foreach (Region region in m_regionDictionary.Values)
            {
                foreach (SourceNode sn in m_regionDictionary[region.regionId].sourceNodeDictionary.Values)
                {
                    if (sn.GetIsDestroyed())
                    {
                        sn.fogTransDictionary[0].gameObject.SetActive(false);
                    }
                    else
                    {
                        sn.fogTransDictionary[0].gameObject.SetActive(true);
                    }
                }
            }
            _ShowHideFogMask(true);
        }
        /// <summary>
        /// Shows the first fog object only for cities of the given region, hides it everywhere
        /// else, and adds the fog layer to the camera.
        /// </summary>
        protected void _ShowFogForStartRegion(int regionId)
        {
            foreach (Region region in m_regionDictionary.Values)
            {
                bool showFog = false;
                if (regionId == region.regionId)
                {
                    showFog = true;
                }
                foreach (SourceNode sn in m_regionDictionary[region.regionId].sourceNodeDictionary.Values)
                {
                    sn.fogTransDictionary[0].gameObject.SetActive(showFog);
                }
            }
            _ShowHideFogMask(true);
        }
        /// <summary>
        /// Adds or removes the PollutionFog layer bit in the main camera's culling mask, which
        /// shows or hides every fog object at once.
        /// </summary>
        protected void _ShowHideFogMask(bool isShow)
        {
            if (isShow)
            {
                int layer = 1 << LayerMask.NameToLayer("PollutionFog");
                CameraControl.Instance.targetCamera.cullingMask |= layer;
            }
            else
            {
                int layer = ~(1 << LayerMask.NameToLayer("PollutionFog"));
                CameraControl.Instance.targetCamera.cullingMask &= layer;
            }
        }
        /// <summary>
        /// Display all the link line between cities if this link line
        /// is not in the ignore list and under show mode. Make a ignore list 
        /// if you want to keep a few link lines on display.
        /// PS: Method won't tun off the link line that belonges to the abilities which has been learnt
        /// by the player
        /// </summary>
        /// <param name="linklines">the link line is not on this list will be turned off</param>
        public void DisplayAndTurnOffLinkLines(List<GameObject> linklines)
        {
            // Passing the list DisplayAndTurnOnLinkLines returned keeps the selected region's
            // lines lit, while every other cultural line is turned off and shown or hidden to
            // match IsShowWorldLink.
            foreach (Region r in m_regionDictionary.Values)
            {
                foreach (var cur in r.linkDic_cultural.Values)
                {
                    if (!linklines.Contains(cur))
                    {
                        if (cur.GetComponent<RegionLinkLine>().IsTurnedOn)
                        {
                            cur.GetComponent<RegionLinkLine>().TurnOffLine();
                        }
                        if (!this.IsShowWorldLink && cur.activeSelf)
                        {
                            cur.SetActive(false);
                        }
                        else if (this.IsShowWorldLink && !cur.activeSelf)
                        {
                            cur.SetActive(true);
                        }
                    }
                }
                foreach (var cur in r.revLinkDic_cultural.Values)
                {
                    if (!linklines.Contains(cur))
                    {
                        if (cur.GetComponent<RegionLinkLine>().IsTurnedOn)
                        {
                            cur.GetComponent<RegionLinkLine>().TurnOffLine();
                        }
                        if (!this.IsShowWorldLink && cur.activeSelf)
                        {
                            cur.SetActive(false);
                        }
                        else if (this.IsShowWorldLink && !cur.activeSelf)
                        {
                            cur.SetActive(true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Display the link line from specific city while turning on the current link lines.
        /// </summary>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public List<GameObject> DisplayAndTurnOnLinkLines(int regionId)
        {
            // -1 gives an empty list. A line present in both of the region's dictionaries appears
            // only once in the result.
            List<GameObject> ret = new List<GameObject>();
            if (regionId == -1)
                return ret;
            Region r = GetRegionDictionary()[regionId];
            foreach (var cur in r.linkDic_cultural.Values)
            {
                if (!cur.GetComponent<RegionLinkLine>().IsTurnedOn)
                {
                    cur.GetComponent<RegionLinkLine>().TurnOnLine();
                }
                if (!cur.activeSelf)
                {
                    cur.SetActive(true);
                }
                if (!ret.Contains(cur))
                {
                    ret.Add(cur);
                }
            }
            foreach (var cur in r.revLinkDic_cultural.Values)
            {
                if (!cur.GetComponent<RegionLinkLine>().IsTurnedOn)
                {
                    cur.GetComponent<RegionLinkLine>().TurnOnLine();
                }
                if (!cur.activeSelf)
                {
                    cur.SetActive(true);
                }
                if (!ret.Contains(cur))
                {
                    ret.Add(cur);
                }
            }
            return ret;
        }
        /// <summary>
        /// Deactivates only the ability link lines in m_regionLinkLinesDic, not the regions'
        /// cultural links.
        /// </summary>
        public void HideLinkLines()
        {
            foreach (var cur in m_regionLinkLinesDic.Values)
            {
                if (cur.activeSelf)
                {
                    cur.SetActive(false);
                }
            }
        }
        public void DisplayLinkLines(int regionId, bool isShow)
        {
            // Does nothing while world links are shown, so individual regions cannot hide them
            // then; -1 is also ignored.
            if (this._isShowWorldLink)
            {
                return;
            }
            if (regionId == -1)
            {
                return;
            }
            Region r = GetRegionDictionary()[regionId];
            foreach (var cur in r.linkDic_cultural.Values)
            {
                cur.SetActive(isShow);
            }
            foreach (var cur in r.revLinkDic_cultural.Values)
            {
                cur.SetActive(isShow);
            }
        }
        public GameObject GetTargetRegionLink(int fromRegionId, int toRegionId)
        {
            // The pair is ordered, so 5 and 2 in either order give the key
            // Mesh/Bidirection/mesh_b2_e5, looked up in the lower region's cultural links; an
            // absent link logs a warning and returns null.
            int s = 0;
            int b = 0;
            if (fromRegionId < toRegionId)
            {
                s = fromRegionId;
                b = toRegionId;
            }
            else
            {
                s = toRegionId;
                b = fromRegionId;
            }
            string linkName = string.Format("Mesh/Bidirection/mesh_b{0}_e{1}", s, b);
            GameObject target = null;
            bool result = m_regionDictionary[s].linkDic_cultural.TryGetValue(linkName, out target);
            if (!result)
            {
                Debug.LogWarningFormat("Can't find the link from Region({0}) to Region({1})", s, b);
            }
            return target;
        }
        /// <summary>
        /// Switch the selected state of the previous and the new region
        /// </summary>
        /// <param name="regionId"></param>
        protected void _UpdateBoundaryVisualEffects(int regionId)
        {
            // The previous region loses its selected state before the new one gains it; -1 on
            // either side skips that step.
            if (_currentSelectRegion != -1)
            {
                this.m_regionDictionary[_currentSelectRegion].SetRegionSelected(false);
            }
            if (regionId != -1)
            {
                this.m_regionDictionary[regionId].SetRegionSelected(true);
            }
        }


        #region common function interface
        /// <summary>
        /// Import/export abilities act on the importing region, others on their own region. Rumor
        /// abilities reduce awareness once; any other ability adds continuing profit and awareness,
        /// with total profit rounded from profitTotal times one plus profitPercent, plus
        /// profitModify: 100, 0.25 and 5 give 130. Combo bonuses are queued only if the combo
        /// partner is already learnt.
        /// </summary>
        protected virtual void OnAbilityGenerated(object sender, AbilityGenerateEventArgs args)
        {
            LearntAbility la = AbilityManager.Instance.AbilityDictionary[args.id];
            Region region = null;
            if (la.skillType == SkillType.IMPORT_EXPORT)
            {
                region = m_regionDictionary[la.ImportRegionId];
            }
            else
            {
                region = m_regionDictionary[la.belongRegionId];
            }

            if (la.skillType == SkillType.RUMOR_AWARENESS)
            {
                region.ReduceAwareness(la.awarenessTotal);
            }
            else
            {
                region.AddContinuesPollutionAwareness(la.ID, la.profitOneTurn,
                Mathf.RoundToInt(la.profitTotal * (1f + la.profitPercent)) + la.profitModify,
                la.awarenessOneTurn, la.awarenessTotal + la.awarenessModify);
            }

            #region Combo Skill-TBD
            if (AbilityManager.Instance.LearntAbilities.Contains(la.comboSkill))
            {
                if (la.comboProfit > 0)
                    region.comboProfitList.Add(la.comboProfit);
                if (la.comboCarbon > 0)
                    region.comboCarbonlist.Add(la.comboCarbon);
            }

            #endregion
        }

        protected void OnAbilityDegenerated(object sender, AbilityDegenerateEventArgs args)
        {

        }

        /// <summary>
        /// Hits on the MapRegion layer report the hit object's Region component, sea hits report a
        /// null region, and hits on other layers send nothing.
        /// </summary>
        protected void OnEarthPointerDownInternal(PointerEventData eventData)
        {
            if (eventData.pointerPressRaycast.gameObject.layer == LayerMask.NameToLayer("MapRegion"))
            {
                Region region = eventData.pointerPressRaycast.gameObject.GetComponent<Region>();
                EventManager.Instance.DispatchEvent(new EarthDownEventArgs(region, eventData));
            }
            else if (eventData.pointerPressRaycast.gameObject.layer == LayerMask.NameToLayer("Sea"))
            {
                EventManager.Instance.DispatchEvent(new EarthDownEventArgs(null, eventData));
            }
        }

        /// <summary>
        /// Same layer rules as OnEarthPointerDownInternal, sending the release event.
        /// </summary>
        protected void OnEarthPointerUpInternal(PointerEventData eventData)
        {
            if (eventData.pointerPressRaycast.gameObject.layer == LayerMask.NameToLayer("MapRegion"))
            {
                Region region = eventData.pointerPressRaycast.gameObject.GetComponent<Region>();
                EventManager.Instance.DispatchEvent(new EarthUpEventArgs(region, eventData));
            }
            else if (eventData.pointerPressRaycast.gameObject.layer == LayerMask.NameToLayer("Sea"))
            {
                EventManager.Instance.DispatchEvent(new EarthUpEventArgs(null, eventData));
            }

            
        }
        /// <summary>
        /// Object and real time of the previous map click, used to detect a double click; both are
        /// cleared after a double click and by a sea click.
        /// </summary>
        protected GameObject _lastClickObject = null;
        protected float _lastClickTime = 0f;
        /// <summary>
        /// Backing flag for WaitRoundForCalcUpLimitTemperature; CalcUpLimitTemperatureByPollution
        /// clears it on the paths that do not return early.
        /// </summary>
        protected bool _waitForCalcUpLimitTemperature = false;
        /// <summary>
        /// Ignored while the first touch is still down or moving, so only a finished tap or a mouse
        /// click counts.
        /// </summary>
        protected void _OnEarthPointerClickInternal(PointerEventData eventData)
        {
            if (Input.touchCount >= 1 && Input.GetTouch(0).phase != TouchPhase.Ended && Input.GetTouch(0).phase != TouchPhase.Canceled)
                return;

            if (eventData.pointerPressRaycast.gameObject.layer == LayerMask.NameToLayer("MapRegion"))
            {
                Block block = eventData.pointerPressRaycast.gameObject.GetComponent<Block>();

                int regionId = block.regionId;
                Region region = GetRegionDictionary()[regionId];

                // During a sequence only a click on the tutorial block is broadcast; coins are
                // still collected, and then the method stops before region selection.
                if (!IsSequenceStart || (IsSequenceStart && block.blockId==TutorialDisasterBlockId))
                {
                    EventManager.Instance.DispatchEvent(new EarthClickEventArgs(region, block, eventData));
                }
                bool isProcessed = false;

                if (region.CanCollectCoin())
                {
                    region.OnCollectCurrency();
                }

                if (IsSequenceStart)
                    return;

                if (!isProcessed)
                {
                    // The click sound plays only when the selection changes, except in scenario 6,
                    // where it plays every time.
                    if (_currentSelectRegion != regionId || ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
                    {
                        SoundManager.PlaySFX("ui_general_click");
                    }
                    SetCurrentSelectRegion(region.regionId);

                    var clickObject = eventData.pointerPressRaycast.gameObject;
                    float clickTime = Time.realtimeSinceStartup;
                    // Two clicks on the same object within 0.5 seconds of real time focus the
                    // camera on the region's link point, unless travel is in progress; if focusing
                    // fails the camera is released.
                    if (_lastClickObject == clickObject && clickTime - _lastClickTime < 0.5f)
                    {
                        if (null == TravelManager.Instance || ETravelState.eIdle == TravelManager.Instance.CurrentTravelState)
                        {
                            if (!CameraControl.Instance.SetCameraLookEarthPosition(region.linkPointObject.transform.position, GameDBViewer.Instance.Debug_Camera_Focus_Size))
                            {
                                CameraControl.Instance.ReleaseCamera();
                            }
                        }
                        _lastClickObject = null;
                        _lastClickTime = 0f;
                    }
                    else
                    {
                        _lastClickObject = clickObject;
                        _lastClickTime = clickTime;
                    }

                }
            }
            else if (eventData.pointerPressRaycast.gameObject.layer == LayerMask.NameToLayer("Sea"))
            {
                // Sea clicks are ignored during a sequence; otherwise they are broadcast with a
                // null region and end any double-click in progress.
                if (IsSequenceStart)
                    return;
                
                Block block = eventData.pointerPressRaycast.gameObject.GetComponent<Block>();
                EventManager.Instance.DispatchEvent(new EarthClickEventArgs(null, block, eventData));

                _lastClickObject = null;
                _lastClickTime = 0f;
            }
        }
        #endregion common function interface
        #endregion External Method
        #endregion universe manager interface
        #endregion public API

        #region PollutionMonster Leo Interface

        // Leo1.0
        #region PollutionMonster 1.0 Interface
        public virtual List<int> PM_GetLeoLabList()
        {
            // Returns the list itself, so changes made by callers bypass PM_LeoLabCount.
            return PM_LeoLabList;
        }
        public virtual void PM_InsertInLeoLabList(int cityId)
        {
            if (!this.PM_LeoLabList.Contains(cityId))
            {
                this.PM_LeoLabList.Add(cityId);
            }
        }
        public virtual void PM_RemoveFromLeoLabList(int cityId)
        {
            if (this.PM_LeoLabList.Contains(cityId))
            {
                this.PM_LeoLabList.Remove(cityId);
            }
        }

        /// <summary>
        /// True when Leo's carbon change value for the region is strictly above comparer; with the
        /// default -1 any value above -1 passes and an equal value fails.
        /// </summary>
        public virtual bool PM_IsLeoEfficientDecreaseCarbon(int regionId, float comparer)
        {
            // currentPollutionChangeValue
            bool state = true;
            var currentCarbonValuChange = this.m_regionDictionary[regionId].leoPollutionChangeValue; 
            if (currentCarbonValuChange <= comparer)
            {
                state = false;
            }
            else
            {
                state = true;
            }
            return state;
        }

        /// <summary>
        /// Same rule as PM_IsLeoEfficientDecreaseCarbon, applied to the region's Leo awareness
        /// change value.
        /// </summary>
        public virtual bool PM_IsLeoEfficientIncreaseAwareness(int regionId, float comparer)
        {
            bool state = true;

            var currentAwarenessValueChange = this.m_regionDictionary[regionId].leoAwarenessChangeValue;

            if (currentAwarenessValueChange <= comparer)
            {
                state = false;
            }
            else
            {
                state = true;
            }
            return state;
        }

        // LeoState1.0 only
        public virtual int PM_GetHighestCarbonCityId(bool withoutCurrentCity = false, float leoEfficiencyComparer= -1f)
        {
            // Picks a random living city among those holding one of the top three pollution values
            // in regions where Leo reduces carbon efficiently, optionally leaving out Leo's
            // current city. Values are compared exactly, so every city tied with a top value
            // qualifies; with fewer than three living candidates all of them qualify. At least one
            // candidate must exist for the final pick.
            int returnIndex = -1;
            List<float> pollutionPoints = new List<float>();
            List<int> candidateCity = new List<int>();
            foreach (var region in m_regionDictionary.Values)
            {
                if (!PM_IsLeoEfficientDecreaseCarbon(region.regionId, leoEfficiencyComparer))
                    continue;

                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    if (source.CityHealthPoint > 0)
                    {
                        pollutionPoints.Add(source.PollutionPoints);
                    }
                }
            }

            pollutionPoints.Sort();
            if (pollutionPoints.Count<3)
            {
                foreach (var region in m_regionDictionary.Values)
                {
                    if (!PM_IsLeoEfficientDecreaseCarbon(region.regionId, leoEfficiencyComparer))
                        continue;

                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                        {
                            continue;
                        }
                        if (source.CityHealthPoint > 0)
                        {
                            candidateCity.Add(source.m_sourceId);
                        }
                    }
                }
            }
            else
            {
                foreach (var region in m_regionDictionary.Values)
                {
                    if (!PM_IsLeoEfficientDecreaseCarbon(region.regionId, leoEfficiencyComparer))
                        continue;

                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                        {
                            continue;
                        }
                        if (source.PollutionPoints == pollutionPoints[pollutionPoints.Count - 1] ||
                        source.PollutionPoints == pollutionPoints[pollutionPoints.Count - 2] ||
                        source.PollutionPoints == pollutionPoints[pollutionPoints.Count - 3])
                        {
                            if (source.CityHealthPoint > 0)
                            {
                                candidateCity.Add(source.m_sourceId);
                            }
                        }
                    }
                }
            }

            returnIndex = candidateCity[UnityEngine.Random.Range(0, candidateCity.Count)];

            return returnIndex;
        }

        // LeoState1.0 only
        public virtual int PM_GetLowestHealthCityId(bool withoutCurrentCity = false)
        {
            // Strict less-than keeps the first city visited at the lowest health. Returns -1 when
            // no city is alive; this search has no efficiency filter.
            long lowestHealth = -1;
            long healthValue = 0;
            int lowestCityId = -1;
            foreach (Region region in m_regionDictionary.Values)
            {
                foreach (SourceNode source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    healthValue = source.CityHealthPoint;
                    if (lowestHealth == -1 && healthValue > 0)
                    {
                        lowestHealth = healthValue;
                        lowestCityId = source.m_sourceId;
                    }

                    if (healthValue < lowestHealth && healthValue > 0)
                    {
                        lowestHealth = healthValue;
                        lowestCityId = source.m_sourceId;
                    }
                }
            }
            return lowestCityId;
        }

        // LeoState2.0 only
        public virtual int PM_GetHighestHealthCityId(bool withoutCurrentCity = false, float leoEfficiencyComparer = -1f)
        {
            // Regions are visited in dictionary order with a running maximum of learnt skills,
            // counted by each ability's home region. A region below that running maximum is
            // skipped; the others compete on city health, and the strictly healthiest living city
            // wins. If no region has any learnt skill, a random living city from all regions is
            // returned instead.
            long highestHealth = -1;
            long healthValue = 0;
            int highestCityId = -1;
            int highestLearnedSkillCityCount = 0;
            foreach (var region in m_regionDictionary.Values)
            {
                if (!PM_IsLeoEfficientDecreaseCarbon(region.regionId, leoEfficiencyComparer) && !PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                    continue;

                int numberOfLearntSkill = 0;
                foreach (var abilityId in AbilityManager.Instance.LearntAbilities)
                {
                    if (AbilityManager.Instance.AbilityDictionary[abilityId].belongRegionId == region.regionId)
                    {
                        numberOfLearntSkill++;
                    }
                }
                if (numberOfLearntSkill >= highestLearnedSkillCityCount)
                {
                    highestLearnedSkillCityCount = numberOfLearntSkill;
                }
                else
                {
                    continue;
                }

                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    healthValue = source.CityHealthPoint;
                    if (highestHealth == -1 && healthValue > 0)
                    {
                        highestHealth = healthValue;
                        highestCityId = source.m_sourceId;
                    }
                    if (healthValue > highestHealth && healthValue > 0)
                    {
                        highestHealth = healthValue;
                        highestCityId = source.m_sourceId;
                    }
                }
            }
            if (highestLearnedSkillCityCount == 0)
            {
                List<int> candidateCity = new List<int>();
                foreach (var region in m_regionDictionary.Values)
                {
                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (source.CityHealthPoint > 0)
                        {
                            candidateCity.Add(source.m_sourceId);
                        }
                    }
                }
                highestCityId = candidateCity[UnityEngine.Random.Range(0, candidateCity.Count)];
            }
            return highestCityId;
        }

        /// <summary>
        /// Each eligible city at or above the average health adds its region's awareness to a list,
        /// once per city. After an ascending sort, the smallest one, two or three entries decide
        /// which regions supply the random pick, and only their cities at or above the average
        /// qualify. Eligible means in a region where Leo raises awareness efficiently, and not
        /// Leo's current city when that is excluded.
        /// </summary>
        public virtual int PM_GetHighestAwarenessPotentialCityID(bool withoutCurrentCity = false, float leoEfficiencyComparer=-1f)
        {
            int returnIndex = -1;
            long cityHealth = 0;
            int numberOfCities = 0;
            float cityHealthThreshold = 0f;
            List<float> regionAwarenessChangeValue = new List<float>();
            List<int> candidateCity = new List<int>();

            foreach (var region in m_regionDictionary.Values)
            {
                if (!PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                    continue;
                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    if (source.CityHealthPoint > 0)
                    {
                        numberOfCities += 1;
                        cityHealth += source.CityHealthPoint;
                    }
                }
            }
            // The sum is a long divided by an int, so the average is truncated: 301 + 250 over 2
            // cities gives 275.
            cityHealthThreshold = cityHealth / numberOfCities;

            foreach (var region in m_regionDictionary.Values)
            {
                if (!PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                    continue;
                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    if (source.CityHealthPoint >= cityHealthThreshold)
                    {
                        regionAwarenessChangeValue.Add(region.GetRegionResearchAwarenessPoints());
                    }
                }
            }

            regionAwarenessChangeValue.Sort();

            if (regionAwarenessChangeValue.Count == 1)
            {
                foreach (var region in m_regionDictionary.Values)
                {
                    if (!PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                        continue;
                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                        {
                            continue;
                        }
                        if (region.GetRegionResearchAwarenessPoints() == regionAwarenessChangeValue[0] && source.CityHealthPoint >= cityHealthThreshold)
                        {
                            candidateCity.Add(source.m_sourceId);
                        }
                    }
                }
            }
            else if (regionAwarenessChangeValue.Count == 2)
            {
                foreach (var region in m_regionDictionary.Values)
                {
                    if (!PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                        continue;
                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                        {
                            continue;
                        }
                        if (region.GetRegionResearchAwarenessPoints() == regionAwarenessChangeValue[0] ||
                        region.GetRegionResearchAwarenessPoints() == regionAwarenessChangeValue[1])
                        {
                            if (source.CityHealthPoint >= cityHealthThreshold)
                            {
                                candidateCity.Add(source.m_sourceId);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var region in m_regionDictionary.Values)
                {
                    if (!PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                        continue;
                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                        {
                            continue;
                        }
                        if (region.GetRegionResearchAwarenessPoints() == regionAwarenessChangeValue[0] ||
                            region.GetRegionResearchAwarenessPoints() == regionAwarenessChangeValue[1] ||
                            region.GetRegionResearchAwarenessPoints() == regionAwarenessChangeValue[2])
                        {
                            if (source.CityHealthPoint >= cityHealthThreshold)
                            {
                                candidateCity.Add(source.m_sourceId);
                            }
                        }
                    }
                }
            }

            returnIndex = candidateCity[UnityEngine.Random.Range(0, candidateCity.Count)];

            return returnIndex;
        }

        // LeoState3.0 Lab
        /// <summary>
        /// 0<=awareness<MaxAwareness, cityHealthPoint is highest, cites that has lab already is not included
        /// </summary>
        /// <returns></returns>
        public virtual int PM_GetLabPotentialCity(bool withoutCurrentCity = false, float leoEfficiencyComparer = -1f)
        {
            // Tries three searches in turn and returns the first city found that holds no lab: the
            // healthiest living city in a region at full awareness; then the healthiest city of
            // the last efficient region below full awareness whose awareness matched or beat the
            // earlier ones; then the healthiest living city anywhere, where Leo's current city is
            // not excluded. Health ties go to the city visited later. Returns -1 if every living
            // city already has a lab.
            int newLabCityId = -1;
            long highestHealthPoint = -1;
            float highestAwareness = -1f;
            // 1. Look for awareness not increased, cityHealth is highest, cityHealth>0, not in the priority list.
            foreach (var region in m_regionDictionary.Values)
            {
                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    if (region.GetRegionResearchAwarenessPoints() == region.MaxAwareness && source.CityHealthPoint > 0 &&
                        highestHealthPoint == -1 && !PM_IsLabListContainCity(source.m_sourceId))
                    {
                        newLabCityId = source.m_sourceId;
                        highestHealthPoint = source.CityHealthPoint;
                    }

                    if (region.GetRegionResearchAwarenessPoints() == region.MaxAwareness && source.CityHealthPoint >= highestHealthPoint &&
                        source.CityHealthPoint > 0 && !PM_IsLabListContainCity(source.m_sourceId))
                    {
                        newLabCityId = source.m_sourceId;
                        highestHealthPoint = source.CityHealthPoint;
                    }
                }
            }

            // 2. Found one city in region has the highest awareness, then find in the highest awareness, check from any cities^^
            if (newLabCityId != -1)
            {
                return newLabCityId;
            }
            else
            {
                highestHealthPoint = -1;

                foreach (var region in m_regionDictionary.Values)
                {
                    if (!PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                        continue;

                    if (region.GetRegionResearchAwarenessPoints() == region.MaxAwareness)
                    {
                        continue;
                    }
                    else if (region.GetRegionResearchAwarenessPoints() >= highestAwareness && region.RegionHealthPoint > 0)
                    {
                        highestAwareness = region.GetRegionResearchAwarenessPoints();
                        highestHealthPoint = -1;
                    }
                    else
                    {
                        continue;
                    }

                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                        {
                            continue;
                        }
                        if (source.CityHealthPoint > 0 && highestHealthPoint == -1 && !PM_IsLabListContainCity(source.m_sourceId))
                        {
                            newLabCityId = source.m_sourceId;
                            highestHealthPoint = source.CityHealthPoint;
                        }

                        if (source.CityHealthPoint >= highestHealthPoint && source.CityHealthPoint > 0 && !PM_IsLabListContainCity(source.m_sourceId))
                        {
                            newLabCityId = source.m_sourceId;
                            highestHealthPoint = source.CityHealthPoint;
                        }
                    }
                }
            }

            if (newLabCityId != -1)
            {
                return newLabCityId;
            }
            else
            {
                highestHealthPoint = -1;

                foreach (var region in m_regionDictionary.Values)
                {
                    foreach (var source in region.sourceNodeDictionary.Values)
                    {
                        if (source.CityHealthPoint > 0 && highestHealthPoint == -1 && !PM_LeoLabList.Contains(source.m_sourceId))
                        {
                            newLabCityId = source.m_sourceId;
                            highestHealthPoint = source.CityHealthPoint;
                        }

                        if (source.CityHealthPoint >= highestHealthPoint && source.CityHealthPoint > 0 &&
                            !PM_LeoLabList.Contains(source.m_sourceId))
                        {
                            newLabCityId = source.m_sourceId;
                            highestHealthPoint = source.CityHealthPoint;
                        }
                    }
                }
            }
            return newLabCityId;
        }

        /// <summary>
        /// Current pollution of the city, or 0 for ids 0 and -1.
        /// </summary>
        public virtual float PM_GetCarbonFromCityId(int sourceId)
        {
            float carbon = 0f;
            if (sourceId == -1 || sourceId == 0)
            {
                return 0;
            }
            carbon = Instance.GetSourceNode(sourceId).PollutionPoints;
            return carbon;
        }

        /// <summary>
        /// City health, or 0 for ids 0 and -1.
        /// </summary>
        public virtual float PM_GetHealthFromCityId(int sourceId)
        {
            float health = 0f;
            if (sourceId == -1 || sourceId == 0)
            {
                health = 0;
            }
            else
            {
                health = Instance.GetSourceNode(sourceId).CityHealthPoint;
            }
            return health;

        }

        /// <summary>
        /// Takes a city id and returns the research awareness of the region that city belongs to;
        /// ids 0 and -1 give 0.
        /// </summary>
        public virtual float PM_GetAwarenessFromRegionId(int sourceId)
        {
            float awareness = 0f;
            int regionId = 0;
            if (sourceId == 0 || sourceId == -1)
            {
                return 0;
            }
            regionId = GetSourceNode(sourceId).GetBelongRegionId();

            awareness = m_regionDictionary[regionId].GetRegionResearchAwarenessPoints();
            return awareness;
        }

        // v2.0 Function 1 - Get Current Carbon Speed depends on the state of leo.
        public virtual float PM_GetLeoCurrentCarbonSpeed()
        {
            // -1 when Leo is not staying in a city; otherwise the region's Leo carbon change
            // capped at the city's remaining pollution, so 8 with 5 left gives 5.
            float carbonSpeed = 0f;
            if (CharacterManager.Instance.Leo.StaySourceId == -1)
            {
                return -1;
            }
            SourceNode sourceNode = Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
            Region regionData = sourceNode.BelongedRegion;
            carbonSpeed = regionData.leoPollutionChangeValue;
            if (sourceNode.PollutionPoints < carbonSpeed)
            {
                carbonSpeed = sourceNode.PollutionPoints;
            }
            return carbonSpeed;
        }

        // v2.0 Function 2 - Get Current CCSBar Speed depends on the state of leo.
        public virtual float PM_GetLeoCurrentAwarenessSpeed()
        {
            // -1 when Leo is not staying in a city; otherwise capped so awareness does not pass
            // the region's maximum: awareness 90 of 100 with a change of 15 gives 10.
            float awarenessSpeed = 0f;
            if (CharacterManager.Instance.Leo.StaySourceId == -1)
            {
                return -1;
            }
            SourceNode sourceNode = Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
            Region regionData = sourceNode.BelongedRegion;
            awarenessSpeed = regionData.leoAwarenessChangeValue;
            if (regionData.GetRegionResearchAwarenessPoints() + awarenessSpeed >= regionData.MaxAwareness)
            {
                awarenessSpeed = regionData.MaxAwareness - regionData.GetRegionResearchAwarenessPoints();
            }
            return awarenessSpeed;
        }

        //v2.0 Function 3 - Get Current Temperature 
        public virtual float PM_GetCurrentTemperature()
        {
            return WorldTemperature;
        }

        // v2.0 Function 5 - Get Current Staying Source Id
        public virtual int PM_GetLeoCurrentCityId()
        {
            return CharacterManager.Instance.Leo.StaySourceId;
        }

        // v2.0 Function 6 - Set Current Staying Source Id, 
        public virtual void PM_SetLeoCurrentCityId(int currentCityId)
        {
            CharacterManager.Instance.Leo.StaySourceId = currentCityId;
        }

        // PM1.0 - To incorporate external pollution speed values into Leo calculation
        public virtual void PM_SetCCSIncreaseFromLabs(float newCCSIncreaseFromLabs = 0f)
        {
            this.PM_CCSIncreaseFromLabs = newCCSIncreaseFromLabs;
        }

        // PM1.0 - To modify Leo Speed Value based on News (applies to Phase 2 & 3)
        public virtual void PM_SetLeoSpeedNewsModifier(float newLeoSpeedNewsModifier = 1f)
        {
            PM_LeoSpeedNewsModifier = newLeoSpeedNewsModifier;
        }

        public virtual Vector3 PM_GetCityPosition(int sourceId)
        {
            Vector3 cityPosition = Instance.GetSourceNode(sourceId).transform.position;
            return cityPosition;
        }

		public virtual GameObject PM_GetCityGameObject(int sourceId)
		{
			GameObject cityObject = Instance.GetSourceNode(sourceId).gameObject;
			return cityObject;
		}

        // Awareness 1.0 - To determine whether Leo is Active or Not (applies to Phase 3)
        public virtual int PM_IsLeoActive()
        {
            int currnetState = 0;
            currnetState = CharacterManager.Instance.Leo.ActiveState;
            return currnetState;
        }

        // Awareness 1.0 - To OverRide Leo Current State (applies to Phase 3)
        public virtual void PM_SetLeoState(int currentState)
        {
            CharacterManager.Instance.Leo.ActiveState = currentState;
        }

        // Awareness 1.0 - To check whether there is an available city to decrease carbon (applies to Phase 2)
        public virtual bool PM_IsExistCityToDecreaseCarbon(bool withoutCurrentCity = false, float leoEfficiencyComparer = -1f)
        {
            // Same filters as PM_GetHighestCarbonCityId, but the city must also still have
            // pollution; the scan goes on through every city even after a match.
            bool state = false;
            foreach (var region in m_regionDictionary.Values)
            {
                if (!PM_IsLeoEfficientDecreaseCarbon(region.regionId, leoEfficiencyComparer))
                    continue;

                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    if (source.CityHealthPoint > 0 && source.PollutionPoints > 0)
                    {
                        state = true;
                    }
                }
            }
            return state;
        }

        // PM 1.0 - To check whether there is an available city to increase awareness (applies to Phase 2)
        public virtual bool PM_IsExistCityToIncreaseAwareness(bool withoutCurrentCity = false, float leoEfficiencyComparer = -1f)
        {
            // True when some living city outside the excluded one sits in an efficient region
            // whose awareness is still below its maximum.
            bool state = false;
            foreach (var region in m_regionDictionary.Values)
            {
                if (!PM_IsLeoEfficientIncreaseAwareness(region.regionId, leoEfficiencyComparer))
                    continue;

                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    if (source.CityHealthPoint > 0 && region.GetRegionResearchAwarenessPoints() < region.MaxAwareness)
                    {
                        state = true;
                    }
                }
            }
            return state;
        }

        // PM 1.0 - To check whether there is an available city to build lab (applies to Phase 2)
        public virtual bool PM_IsExistCityToBuildLab(bool withoutCurrentCity = false, float leoEfficiencyComparer = -1f)
        {
            // Uses the condition of PM_GetLabPotentialCity's first search: a living city without a
            // lab in a region at full awareness. It returns on the first match and has no
            // efficiency filter.
            bool state = false;
            foreach (var region in m_regionDictionary.Values)
            {
                foreach (var source in region.sourceNodeDictionary.Values)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != -1 && source.m_sourceId == CharacterManager.Instance.Leo.StaySourceId && withoutCurrentCity)
                    {
                        continue;
                    }
                    if (source.CityHealthPoint > 0 && region.GetRegionResearchAwarenessPoints() == region.MaxAwareness &&
                        !PM_LeoLabList.Contains(source.m_sourceId))
                    {
                        state = true;
                    }
                    if (state)
                    {
                        return state;
                    }
                }
            }
            return state;
        }

        // PM 1.0 - Check whether the list contain the specific City Id
        public virtual bool PM_IsLabListContainCity(int cityId)
        {
            // Membership test on the lab list, used by the lab searches to skip cities that
            // already hold a lab.
            bool state = PM_LeoLabList.Contains(cityId);
            return state;
        }

        // PM 1.0 - Add CityId into PM_LeoLabList and increment PM_LeoLabCount
        public virtual void PM_AddCityInLabList(int cityId)
        {
            // Adds the city to the lab list through PM_InsertInLeoLabList and increments
            // PM_LeoLabCount.
            PM_InsertInLeoLabList(cityId);
            PM_LeoLabCount += 1;
        }

        // // PM 1.0 - Remove Specific CityId in Lab List
        public virtual void PM_RemoveCityInLabList(int cityId)
        {
            // The count is decremented only when the city was actually in the list.
            if (PM_LeoLabList.Contains(cityId))
            {
                PM_RemoveFromLeoLabList(cityId);
                PM_LeoLabCount -= 1;
            }
            else
            {
                return;
            }
        }

        // PM 1.0 - Clear the whole CityList in PM_LeoLabList
        public virtual void PM_ClearCityInLabList()
        {
            this.PM_LeoLabList.Clear();
            PM_LeoLabCount = 0;
        }

        // PM 1.0 - Get Lab City
        public virtual int PM_GetCityFromLabList(int listIndex)
        {
            // Returns -1 for an index outside the list.
            int cityId = -1;
            if (listIndex < PM_LeoLabList.Count && listIndex >= 0)
            {
                cityId = PM_LeoLabList[listIndex];
            }
            return cityId;
        }

        // PM 1.0 - Action Randomness
        public virtual int PM_ActionRandomness(int weightReduceCarbon, int weightIncreaseAware, int weightBuildLab, int phase)
        {
            // Returns 1 for reduce carbon, 2 for increase awareness, 3 for build lab, or 0 for any
            // phase other than 1 or 2. Random.Range on ints excludes its upper bound, so phase 2
            // weights lab 2, carbon 3 and awareness 5 map draws 0-1 to a lab, 2-4 to carbon and
            // 5-9 to awareness; in phase 1, weights 3 and 1 give carbon for draws 0-2 out of 0-3.
            int selectedAction = 0;

            switch (phase)
            {
                case 1: // Phase 1 : Reduce Carbon / Increase Awareness
                    int maxRandomWeight1 = weightReduceCarbon + weightIncreaseAware;
                    int weightResult1 = UnityEngine.Random.Range(0, maxRandomWeight1);
                    if (weightResult1 < weightReduceCarbon)
                    {
                        selectedAction = 1;  // reduce carbon
                    }
                    else
                    {
                        selectedAction = 2;  // increase awareness
                    }
                    break;

                case 2: // Phase 2, Phase 3 & Phase 4 : Build Lab / Reduce Carbon / Increase Awareness
                    int maxRandomWeight2 = weightBuildLab + weightReduceCarbon + weightIncreaseAware;
                    int weightResult2 = UnityEngine.Random.Range(0, maxRandomWeight2);
                    if (weightResult2 < weightBuildLab)
                    {
                        selectedAction = 3;  // build lab
                    }
                    else if (weightResult2 >= weightBuildLab && weightResult2 < (weightReduceCarbon + weightBuildLab))
                    {
                        selectedAction = 1;  // reduce carbon
                    }
                    else
                    {
                        selectedAction = 2;  // increase awareness
                    }
                    break;

                default:
                    break;
            }
            return selectedAction;
        }

        // PM 1.0 - Action delay time randomness
        public virtual int PM_ActionTimeRandomness(int timeStandard, int timeOffset)
        {
            // The +1 makes both ends reachable: standard 10 with offset 3 gives a value from 7 to
            // 13.
            int selectedActionTime = 0;

            selectedActionTime = UnityEngine.Random.Range(timeStandard - timeOffset, timeStandard + timeOffset + 1);

            return selectedActionTime;
        }

        #endregion

        /// <summary>
        /// Adding a region twice has no further effect.
        /// </summary>
        public void OnRegisterFlashFogRegion(int regionId)
        {
            if (!_flashFogRegion.Contains(regionId))
            {
                _flashFogRegion.Add(regionId);
            }
        }

        /// <summary>
        /// When the last flashing region is removed, the HUD temperature bar stops flashing; the
        /// check runs even if the region was not registered.
        /// </summary>
        public void OnUnRegisterFlashFogRegion(int regionId)
        {
            if (_flashFogRegion.Contains(regionId))
            {
                _flashFogRegion.Remove(regionId);
            }

            if (_flashFogRegion.Count == 0)
            {
                Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                if (null != panel)
                {
                    panel.OnFlashTemperatureBar(false);
                }
            }
        }
        #endregion for pollutionMonster

        public bool WaitRoundForCalcUpLimitTemperature
        {
            get { return _waitForCalcUpLimitTemperature; }
            set { _waitForCalcUpLimitTemperature = value; }
        }

        // PM1.0 - To check if the Awareness Ability is learned to know if the awareness bar can be increased by the player
        public virtual bool GetAnyPollutionAbilityLearned()
        {
            // Reports the flag set through SetAnyPollutionAbilityLearned; Reset clears it and it
            // is saved with the game.
            return _isAnyPollutionAbilityLearned;
        }

        public void SetAnyPollutionAbilityLearned(bool isLearned)
        {
            _isAnyPollutionAbilityLearned = isLearned;
        }

        /// <summary>
        /// Sets the cap to InitialTempature plus current pollution over the phase's maintain value,
        /// so pollution 50 at maintain 10 gives a cap 5 degrees above the start. A changed cap, or
        /// an unchanged one still above the world temperature, redraws the HUD buffer bars from the
        /// previous cap. Only the paths that do not return early clear
        /// WaitRoundForCalcUpLimitTemperature, so a changed cap leaves the flag as it was.
        /// </summary>
        public void CalcUpLimitTemperatureByPollution()
        {
            if (globalTable == null)
            {
                globalTable = StaticDataManager.Instance.Get<GlobalTableStatic>(Instance.GlobalTableReadLine);
            }
            float totalPollution = PollutionAmount;
            float maintain = totalPollution / _GetTemperatureMaintainValue();
            float lastUpLimit = _temperatureUpLimit;
            this._temperatureUpLimit = globalTable.InitialTempature + maintain;
            if (this._temperatureUpLimit != lastUpLimit)
            {
                
                Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                
            
                if (null == panel)
                {
                    Debug.LogError("HUD is null!!!");
                    return;
                }

                panel.OnUpdateTemperatureBufferBar(lastUpLimit, true);
                panel.OnUpdateTemperatureBufferFlashBar(lastUpLimit);
                return;
            }
            else if (_temperatureUpLimit > WorldTemperature)
            {
                Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
               
				if (null == panel)
				{
					Debug.LogError("HUD is null!!!");
					return;
				}

                panel.OnUpdateTemperatureBufferBar(lastUpLimit, true);
                panel.OnUpdateTemperatureBufferFlashBar(lastUpLimit);
            }
            this.WaitRoundForCalcUpLimitTemperature = false;
        }

        public float GetUpLimitTemperatureForHUD()
        {
            return _temperatureUpLimit;
        }


        #region save load interface
        /// <summary>
        /// Save keys are the members' integer values as strings, so inserting or reordering members
        /// shifts the key of every later item and saves written earlier would be read under the
        /// wrong names.
        /// </summary>
        protected enum SaveLoadItem
        {
            REGIONDICTIONARY,
            MAXAWSLIST,
            HARBORDATAS,
            TOPNEWS,
            WDATALIST,
            MONTH,
            ISCCPSTART,
            BLOCKDICTIONARY,
            GAMEPHASE,
            TEMPPHASE,
            ISSHOWWORLDLINK,
            PHASEADDUPVALUE,
            MAXPOLLUTERATE,
            STARTREGIONCHOOSED,
            STARTREGIONID,
            POLLUTIONTOTALAMOUNT,
            DELTATEMPERATURE,
            POPULATIONGROWTHTIMES,
            HASOPENEDABILITY,
            TEMPERATUREUPLIMIT,
            REDUCECCSBYSKILLS,
            EARTHACTIONTOTALTIMES,
            EARTHACTIONFAILTIMES,
            PM_LEOCURRENTPHASE,
            PM_GAMESTATEFLAG,
            PM_LEOLABCOUNT,
            PM_LEOLABLIST,
            PM_LEOEMISSIONTHRESHOLD,
            PM_LEOAWARENESSTHRESHOLD,
            PM_LEOACTIONMODE,
            PM_LEOAPPEARINTERVAL,
            PM_LEOREAPPEARINTERVAL,
            PM_LEOCURRENTACTIONINTERVAL,
            PM_LEOCURRENTACTIONINTERVAL_MAX,
            PM_LEOCURRENTDISAPPEARWAIT,
            PM_LEOCURRENTDISAPPEARWAIT_MAX,
            MAXTUTORIALLAYOUT,
            TUTORIALLAYOUTORDER,
            NEWSWAITTOSHOW,
            WORLDREACTIONMANAGER,
            STOREDCARBONTHISTURN,
            ISANYPOLLUTIONABILITYLEARNED,
            AWARENESSPREVENTCOUNTDOWN,
			PREVGAMEPHASEFORNEWS,

			LEO_FOLLOWER_RECORDLIST,
			LEOSPECIALFOLLOWER_LIST,
			LEOFOLLOWER_LIST,
			BRIBETIMES,
            ISFIRSTCLICKTOKEN,
        }
        /// <summary>
        /// Converts an item to its save key, the member's integer value as text, so
        /// REGIONDICTIONARY is "0".
        /// </summary>
        protected string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }
        /// <summary>
        /// Writes the state as a dictionary with numeric string keys. Dictionaries become lists of
        /// K/V pairs, and sub-objects such as regions, harbors, blocks, news and the reaction
        /// manager serialize themselves. The game and temperature phases are written as shorts
        /// taken from their current computed values.
        /// </summary>
        public virtual Dictionary<string, object> Serialize(SerializationContext context)
        {
            var world = new Dictionary<string, object>();
            var regionDict = new List<object>();
            foreach (KeyValuePair<int, Region> entry in m_regionDictionary)
            {
                var item = new Dictionary<string, object>();
                item["K"] = entry.Key;
                item["V"] = entry.Value.Serialize(context);
                regionDict.Add(item);
            }
            world[T(SaveLoadItem.REGIONDICTIONARY)] = regionDict;
            world[T(SaveLoadItem.MAXAWSLIST)] = maxAwarenessPointsList;
            var harborList = new List<object>();
            foreach (var each in harborDatas)
            {
                var item = new Dictionary<string, object>();
                item["K"] = each.Key;
                item["V"] = each.Value.Serialize(context);
                harborList.Add(item);
            }
            world[T(SaveLoadItem.HARBORDATAS)] = harborList;

            var topNews = new List<object>();
            foreach (var topnew in topNewsList)
            {
                topNews.Add(topnew.Serialize(context));
            }
            world[T(SaveLoadItem.TOPNEWS)] = topNews;

            var dataList = new List<object>();
            // Each chart sample is serialized with the previous sample's eight values in
            // specialOneDic, which is empty for the first one. Deserialize rebuilds the same
            // running dictionary, so samples have to be read back in the saved, month-sorted
            // order.
            Dictionary<string, float> specialOneDic = new Dictionary<string, float>();
            foreach (KeyValuePair<int, DataCollection> item in worldDataDic)
            {
                var data = new Dictionary<string, object>();
                data["K"] = item.Key;
                data["V"] = item.Value.Serialize(context, specialOneDic);
                specialOneDic["0"] = item.Value.cityNumbers;
                specialOneDic["1"] = item.Value.populations;
                specialOneDic["2"] = item.Value.ccpProgress;
                specialOneDic["3"] = item.Value.awareness;
                specialOneDic["4"] = item.Value.research;
                specialOneDic["5"] = item.Value.tempIncrease;
                specialOneDic["6"] = item.Value.carbonEmission;
                specialOneDic["7"] = item.Value.currency;
                dataList.Add(data);
            }
            world[T(SaveLoadItem.WDATALIST)] = dataList;

            world[T(SaveLoadItem.MONTH)] = month;
            world[T(SaveLoadItem.ISCCPSTART)] = _isCCPStart;
            var blockList = new List<object>();
            foreach (KeyValuePair<int, Block> entry in m_blockDictionary)
            {
                var item = new Dictionary<string, object>();
                item["K"] = entry.Key;
                item["V"] = entry.Value.Serialize(context);
                blockList.Add(item);
            }
            world[T(SaveLoadItem.BLOCKDICTIONARY)] = blockList;
            world[T(SaveLoadItem.GAMEPHASE)] = (short)CurrentGamePhase;
            world[T(SaveLoadItem.TEMPPHASE)] = (short)CurrentTemperaturePhase;
            world[T(SaveLoadItem.ISSHOWWORLDLINK)] = _isShowWorldLink;
            world[T(SaveLoadItem.PHASEADDUPVALUE)] = _phaseAddupValue;
            world[T(SaveLoadItem.MAXPOLLUTERATE)] = _maxPolluteRate;
            world[T(SaveLoadItem.STARTREGIONCHOOSED)] = _startRegionChoosed;
            world[T(SaveLoadItem.STARTREGIONID)] = _startRegionId;
            world[T(SaveLoadItem.POLLUTIONTOTALAMOUNT)] = _pollutionTotalAmount;
            world[T(SaveLoadItem.DELTATEMPERATURE)] = _deltaTemperature;
            world[T(SaveLoadItem.POPULATIONGROWTHTIMES)] = _PopulationGrowthTimes;
            world[T(SaveLoadItem.HASOPENEDABILITY)] = hasOpenedAbility;
            
            world[T(SaveLoadItem.TEMPERATUREUPLIMIT)] = this._temperatureUpLimit;
            world[T(SaveLoadItem.REDUCECCSBYSKILLS)] = ReduceCCSBySkills;
            world[T(SaveLoadItem.EARTHACTIONTOTALTIMES)] = EarthActionTotalTimes;
            world[T(SaveLoadItem.EARTHACTIONFAILTIMES)] = EarthActionFailTimes;

            // pollutionmonster 1.0 
            world[T(SaveLoadItem.PM_LEOCURRENTPHASE)] = PM_LeoCurrentPhase;
            world[T(SaveLoadItem.PM_GAMESTATEFLAG)] = PM_GameStateFlag;
            world[T(SaveLoadItem.PM_LEOLABCOUNT)] = PM_LeoLabCount;
            world[T(SaveLoadItem.PM_LEOLABLIST)] = PM_LeoLabList;
            world[T(SaveLoadItem.PM_LEOEMISSIONTHRESHOLD)] = PM_LeoEmissionThreshold;
            world[T(SaveLoadItem.PM_LEOAWARENESSTHRESHOLD)] = PM_LeoAwarenessThreshold;
            world[T(SaveLoadItem.PM_LEOACTIONMODE)] = PM_LeoActionMode;
            world[T(SaveLoadItem.PM_LEOAPPEARINTERVAL)] = PM_LeoAppearInterval;
            world[T(SaveLoadItem.PM_LEOREAPPEARINTERVAL)] = PM_LeoReAppearInterval;
            world[T(SaveLoadItem.PM_LEOCURRENTACTIONINTERVAL)] = PM_LeoCurrentActionInterval;
            world[T(SaveLoadItem.PM_LEOCURRENTACTIONINTERVAL_MAX)] = PM_LeoCurrentActionInterval_Max;
            world[T(SaveLoadItem.PM_LEOCURRENTDISAPPEARWAIT)] = PM_LeoCurrentDisappearWait;
            world[T(SaveLoadItem.PM_LEOCURRENTDISAPPEARWAIT_MAX)] = PM_LeoCurrentDisappearWait_Max;

            world[T(SaveLoadItem.MAXTUTORIALLAYOUT)] = maxTutorialLayout;
            world[T(SaveLoadItem.TUTORIALLAYOUTORDER)] = tutorialLayoutOrder;
            world["temperatureGetVFXManager"] = temperatureGetVFXManager.Serialize(context);
            world[T(SaveLoadItem.WORLDREACTIONMANAGER)] = _worldReactionManager.Serialize(context);
            world[T(SaveLoadItem.STOREDCARBONTHISTURN)] = _storedCarbonThisTurn;
            world[T(SaveLoadItem.ISANYPOLLUTIONABILITYLEARNED)] = _isAnyPollutionAbilityLearned;
            var dictList = new List<object>();
            foreach (KeyValuePair<int, int> item in _countDownDictionary)
            {
                var dict = new Dictionary<string, object>();
                dict["K"] = item.Key;
                dict["V"] = item.Value;
                dictList.Add(dict);
            }
            world[T(SaveLoadItem.AWARENESSPREVENTCOUNTDOWN)] = dictList;

			// To Store the Previous Game Phase for Showing News
			world [T(SaveLoadItem.PREVGAMEPHASEFORNEWS)] = (short)_prevGamePhaseForNews;
            world[T(SaveLoadItem.ISFIRSTCLICKTOKEN)] = IsFirstClickToken;
            return world;
        }

        /// <summary>
        /// Restores state onto a world that already exists: regions, harbors and blocks are found
        /// by id and saved ids not present are skipped, so Initialize and Reset must have run
        /// first. maxAwarenessPointsList, topNewsList, tutorialLayoutOrder and the lab list are
        /// appended to rather than replaced.
        /// </summary>
        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            //Find global table line
            globalTable = StaticDataManager.Instance.Get<GlobalTableStatic>(Instance.GlobalTableReadLine);
            var regionDictList = data[T(SaveLoadItem.REGIONDICTIONARY)] as List<object>;
            for (int i = 0; regionDictList != null && i < regionDictList.Count; ++i)
            {
                Dictionary<string, object> entry = regionDictList[i] as Dictionary<string, object>;

                int regionId = Convert.ToInt32(entry["K"]);
                Region region = null;
                if (m_regionDictionary.TryGetValue(regionId, out region))
                {
                    CWDictionary<string, object> state = new CWDictionary<string, object>((IDictionary<string, object>)(entry["V"] as Dictionary<string, object>));
                    region.Deserialize(context, state);
                }
            }
            var maxsList = data[T(SaveLoadItem.MAXAWSLIST)] as List<object>;
            for (int i = 0; maxsList != null && i < maxsList.Count; ++i)
            {
                maxAwarenessPointsList.Add(Convert.ToSingle(maxsList[i]));
            }
            var topListtemp = data[T(SaveLoadItem.TOPNEWS)] as List<object>;
            for (int i = 0; topListtemp != null && i < topListtemp.Count; ++i)
            {
                TopNews instance = new TopNews();
                CWDictionary<string, object> state = new CWDictionary<string, object>((IDictionary<string, object>)(topListtemp[i] as Dictionary<string, object>));
                instance.Deserialize(context, state);
                topNewsList.Add(instance);
            }

            var listtemp = data[T(SaveLoadItem.WDATALIST)] as List<object>;
            // Rebuilt sample by sample in the same way Serialize filled it, so each sample is read
            // with the previous sample's values.
            Dictionary<string, float> specialOneDic = new Dictionary<string, float>();
            for (int i = 0; listtemp != null && i < listtemp.Count; ++i)
            {
                var entry = listtemp[i] as Dictionary<string, object>;
                int index = Convert.ToInt32(entry["K"]);
                var instance = new DataCollection();
                instance.Deserialize(context, entry["V"] as Dictionary<string, object>, specialOneDic);
                specialOneDic["0"] = instance.cityNumbers;
                specialOneDic["1"] = instance.populations;
                specialOneDic["2"] = instance.ccpProgress;
                specialOneDic["3"] = instance.awareness;
                specialOneDic["4"] = instance.research;
                specialOneDic["5"] = instance.tempIncrease;
                specialOneDic["6"] = instance.carbonEmission;
                specialOneDic["7"] = instance.currency;
                if (!worldDataDic.ContainsKey(index))
                {
                    worldDataDic.Add(index, instance);
                }
                else
                {
                    Debug.LogWarning("Deserialize error");
                }
            }
            month = Convert.ToInt16(data[T(SaveLoadItem.MONTH)]);
            _isCCPStart = Convert.ToBoolean(data[T(SaveLoadItem.ISCCPSTART)]);
            var harborList = data[T(SaveLoadItem.HARBORDATAS)] as List<object>;
            for (int i = 0; harborList != null && i < harborList.Count; ++i)
            {
                var entry = harborList[i] as Dictionary<string, object>;
                int index = Convert.ToInt32(entry["K"]);
                HarborData instance = null;
                if (harborDatas.TryGetValue(index, out instance))
                {
                    CWDictionary<string, object> state = new CWDictionary<string, object>((IDictionary<string, object>)(entry["V"] as Dictionary<string, object>));
                    instance.Deserialize(context, state);
                }
            }

            var blockList = data[T(SaveLoadItem.BLOCKDICTIONARY)] as List<object>;
            for (int i = 0; blockList != null && i < blockList.Count; ++i)
            {
                var entry = blockList[i] as Dictionary<string, object>;
                int index = Convert.ToInt32(entry["K"]);
                Block instance = null;
                if (m_blockDictionary.TryGetValue(index, out instance))
                {
                    CWDictionary<string, object> state = new CWDictionary<string, object>((IDictionary<string, object>)(entry["V"] as Dictionary<string, object>));
                    instance.Deserialize(context, state);
                }
            }
			// The halo moves from the phase it currently shows to the saved one through the normal
			// transition trigger.
			TemperaturePhase phase = (TemperaturePhase)Convert.ToInt16(data[T(SaveLoadItem.TEMPPHASE)]);

			_CheckAtmosphereHalo(phase);

            _isShowWorldLink = Convert.ToBoolean(data[T(SaveLoadItem.ISSHOWWORLDLINK)]);
            _phaseAddupValue = Convert.ToSingle(data[T(SaveLoadItem.PHASEADDUPVALUE)]);
            _maxPolluteRate = Convert.ToSingle(data[T(SaveLoadItem.MAXPOLLUTERATE)]);
            _startRegionChoosed = Convert.ToBoolean(data[T(SaveLoadItem.STARTREGIONCHOOSED)]);
            _startRegionId = Convert.ToInt32(data[T(SaveLoadItem.STARTREGIONID)]);
            _pollutionTotalAmount = Convert.ToSingle(data[T(SaveLoadItem.POLLUTIONTOTALAMOUNT)]);
            _deltaTemperature = Convert.ToSingle(data[T(SaveLoadItem.DELTATEMPERATURE)]);
            _PopulationGrowthTimes = Convert.ToInt32(data[T(SaveLoadItem.POPULATIONGROWTHTIMES)]);
            hasOpenedAbility = Convert.ToBoolean(data[T(SaveLoadItem.HASOPENEDABILITY)]);

            EarthActionTotalTimes = Convert.ToInt32(data[T(SaveLoadItem.EARTHACTIONTOTALTIMES)]);
            EarthActionFailTimes = Convert.ToInt32(data[T(SaveLoadItem.EARTHACTIONFAILTIMES)]);
            this._temperatureUpLimit = Convert.ToSingle(data[T(SaveLoadItem.TEMPERATUREUPLIMIT)]);
            ReduceCCSBySkills = Convert.ToSingle(data[T(SaveLoadItem.REDUCECCSBYSKILLS)]);

            // process world reaction
				CWDictionary<string, object> wrstate = new CWDictionary<string, object>((IDictionary<string, object>)(data[T(SaveLoadItem.WORLDREACTIONMANAGER)] as Dictionary<string, object>));
            _worldReactionManager.Deserialize(context, wrstate);
            maxTutorialLayout = Convert.ToInt32(data[T(SaveLoadItem.MAXTUTORIALLAYOUT)]);
            var lomaxList = data[T(SaveLoadItem.TUTORIALLAYOUTORDER)] as List<object>;
            for (int i = 0; lomaxList != null && i < lomaxList.Count; ++i)
            {
                tutorialLayoutOrder.Add(Convert.ToInt32(lomaxList[i]));
            }
            PM_LeoCurrentPhase = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOCURRENTPHASE)]);
            PM_GameStateFlag = Convert.ToInt32(data[T(SaveLoadItem.PM_GAMESTATEFLAG)]);
            PM_LeoLabCount = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOLABCOUNT)]);
            PM_LeoEmissionThreshold = Convert.ToSingle(data[T(SaveLoadItem.PM_LEOEMISSIONTHRESHOLD)]);
            PM_LeoAwarenessThreshold = Convert.ToSingle(data[T(SaveLoadItem.PM_LEOAWARENESSTHRESHOLD)]);
            PM_LeoActionMode = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOACTIONMODE)]);
            PM_LeoAppearInterval = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOAPPEARINTERVAL)]);
            PM_LeoReAppearInterval = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOREAPPEARINTERVAL)]);
            PM_LeoCurrentActionInterval = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOCURRENTACTIONINTERVAL)]);
            PM_LeoCurrentActionInterval_Max = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOCURRENTACTIONINTERVAL_MAX)]);
            PM_LeoCurrentDisappearWait = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOCURRENTDISAPPEARWAIT)]);
            PM_LeoCurrentDisappearWait_Max = Convert.ToInt32(data[T(SaveLoadItem.PM_LEOCURRENTDISAPPEARWAIT_MAX)]);
            _storedCarbonThisTurn = Convert.ToSingle(data[T(SaveLoadItem.STOREDCARBONTHISTURN)]);
            _isAnyPollutionAbilityLearned = Convert.ToBoolean(data[T(SaveLoadItem.ISANYPOLLUTIONABILITYLEARNED)]);
            _prevGamePhaseForNews = (GamePhase) Convert.ToInt16(data[T(SaveLoadItem.PREVGAMEPHASEFORNEWS)]);

            // The saved phase lets CheckGamePhase skip logging that phase again after loading.
            _gamePhaseBeforeSave = (GamePhase)Convert.ToInt16(data[T(SaveLoadItem.GAMEPHASE)]);
            IsFirstClickToken = Convert.ToBoolean(data[T(SaveLoadItem.ISFIRSTCLICKTOKEN)]);
            // Saved countdown values overwrite the per-region entries Reset created; keys not yet
            // present are added.
            var countDownDictList = data[T(SaveLoadItem.AWARENESSPREVENTCOUNTDOWN)] as List<object>;
            for (int i = 0; countDownDictList != null && i < countDownDictList.Count; ++i)
            {
                var instance = new Dictionary<string, object>();
                instance = countDownDictList[i] as Dictionary<string, object>;
                int index = Convert.ToInt32(instance["K"]);
                int value = Convert.ToInt32(instance["V"]);
                if (!_countDownDictionary.ContainsKey(index))
                {
                    _countDownDictionary.Add(index, value);
                }
                else
                {
                    _countDownDictionary[index] = value;
                }
            }

            var labListtemp = data[T(SaveLoadItem.PM_LEOLABLIST)] as List<object>;
            for (int i = 0; labListtemp != null && i < labListtemp.Count; ++i)
            {
                PM_LeoLabList.Add(Convert.ToInt32(labListtemp[i]));
            }

            // With a start region chosen, the saved selection is applied again, which skips the
            // start prompt because _startRegionChoosed was restored above; otherwise sightseeing
            // mode is turned on. Fog is then shown for every living city in both cases.
            if (_startRegionChoosed)
            {
                SetCurrentSelectRegion(_startRegionId);
            }
            else
            {
                CameraControl.Instance.InSightseeing = true;
            }
            _ShowAllFogForStartRegion();
        }


        #endregion
    }
}

/*
 * Keeps the set of live disasters on the planet and controls how they are created, enhanced,
 * destroyed and saved, as a single scene-wide component reached through a static instance.
 * Initialize must run before any other call: it builds the scene roots, one factory per disaster
 * type, the point and VFX helper managers and the cluster data, then calls Reset. Creation always
 * goes through a per-type factory after the requested position is projected onto a fixed radius
 * around the planet centre. Most tuning numbers come from DisasterTableStatic rows chosen by
 * disaster id and game phase. An external caller must drive OnUpdate, while Unity's own Update
 * only ticks the interaction cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets;
using Assets.Script;
using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.Skill.DisasterFactory;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Utilities;


namespace Assets.Script.Manager
{
	/// <summary>
	/// Subclasses can override the virtual hooks below, such as candidate blocks, skill bonuses and
	/// war rules; the base versions return neutral values like 0, 1, true or null.
	/// </summary>
	public class DisasterManager : MonoBehaviour, ISerializableData
	{
		public const string SAVE_LOAD_KEY = "DisasterManager";

		[Range( 6f, 20f )]
		public float FOV_ShowKeyblockIcon;

		public List<SDisasterVFXBg> disasterVFXBgPrefabList;

		public float SecDstChanceAbove80;
		public float SecDstChanceAbove60;
		public float SecDstChanceAbove40;
		public float SecDstChanceAbove20;
		public float SecDstChanceAbove0;

		public float vfxSpreadDecay = 0.46f;

		public int HumanConflictSpreadDelay;
		public int HumanConflictSpreadDelayDecay;
		public int HumanConflictSpreadDelayMin;

		public float displayMultiplyOnDamage = 1f;

		[Tooltip("How many game rounds to fade the highlight block effect")]
		[Space( 10 )]
		public int highlightFadeSpeed = 3;

		public GameObject HUDVFXCanvasPrefab;
		public GameObject DisasterDamageVFXPrefab;
		public GameObject DarkForcePointVFXPrefab;
		public GameObject DisasterPointVFXPrefab;
		public GameObject HintVFXPrefab;

		public List<Sprite> disasterBlockIconSpriteList;
		public List<Color> disasterBlockIconColorList;

		[HideInInspector]
		public DisasterDamageVFXManager disasterDamageVFXManager;
		[HideInInspector]
		public DisasterPointVFXManager disasterPointVFXManager;
		[HideInInspector]
		public DisasterPointManager disasterPointManager;
		[HideInInspector]
		public DisasterHintVFXManager disasterHintVFXManager;

		/// <summary>
		/// Holds one factory per disaster type and is filled once by _InitDisasterFactory. Every
		/// create and destroy call indexes it directly, so a type with no entry throws
		/// KeyNotFoundException.
		/// </summary>
		[HideInInspector]
		public Dictionary<EDisasterType, AbstractDisasterFactory> DisasterFactoryDic;

		public Dictionary<EDisasterType, SDisasterVFXBg> DisasterVFXBgPrefabDictionary {
			get {
				return _disasterVFXBgPrefabDictionary;
			}
		}

		protected BlockClusterData _blockClusterData;
		/// <summary>
		/// Stays null until Initialize creates it, so RefreshVFXBgPrefabDictionary must not be
		/// called before Initialize.
		/// </summary>
		private Dictionary<EDisasterType, SDisasterVFXBg> _disasterVFXBgPrefabDictionary;

		/// <summary>
		/// Builds up the phase 3/4 automatic charge between calls of OnUpdate, and only moves to
		/// the point manager in whole chunks; the unused remainder is saved with the game.
		/// </summary>
		private float _autoDisasterPoint = 0f;

		protected List<int> _disasterCandidateBlocks;
		protected int debrisFlowAttackCityCount = 0;

		private int _manualTriggerRiotCount;
		public int ManualTriggerRiotCount {
			get {
				return _manualTriggerRiotCount;
			}
			set {
				_manualTriggerRiotCount = value;
			}
		}

		private int _wildFireTotalCount;
		public int WildFireTotalCount {
			get {
				return _wildFireTotalCount;
			}
			set {
				_wildFireTotalCount = value;
			}
		}

		private int _manualWildFireCount=0;
		public int ManualWildFireCount {
			get {
				return _manualWildFireCount;
			}
			set {
				_manualWildFireCount = value;
			}
		}

		private bool _isDuringCoolDown;
		public bool IsDuringCoolDown {
			get {
				return _isDuringCoolDown;
			}
		}

		private float _coolDownCount;
		private float _coolDownBaseTime;

		private static DisasterManager _instance = null;
		public static DisasterManager Instance {
			get {
				return _instance;
			}
		}

		[SerializeField]
		private Material _matDisasterTrackValid;
		[SerializeField]
		private Material _matDisasterTrackInvalid;

		private bool _usercontrolledDisaster = false;
		public bool UsercontrolledDisaster {
			get {
				return _usercontrolledDisaster;
			}
			set {
				_usercontrolledDisaster = value;
			}
		}

		private int _createdDisasterCount = 0;
		public int createdDisaterCount {
			get {
				return _createdDisasterCount;
			}
		}

		private int _userCreatedDisaterCount = 0;
		public int userCreatedDisaterCount {
			get {
				return _userCreatedDisaterCount;
			}
		}



		/// <summary>
		/// Instance id of the disaster created while _createdDisasterCount was 0; GetDisasterByType
		/// skips that disaster.
		/// </summary>
		private int _firstDisasterInstanceId = 0;
		private bool _abilityDecreaseMaxDisasterPointNext = false;

		private Transform _tfDisasterRoot;
		private Transform _tfDisasterTrackRoot;

		private DisasterBase _selectedDisaster;
		public DisasterBase selectedDisaster {
			get {
				return _selectedDisaster;
			}
			set {
				_selectedDisaster = value;
			}
		}

		private List<DisasterBase> _activeDisasterList = new List<DisasterBase>();
		public List<DisasterBase> activeDisasterList {
			get {
				return _activeDisasterList;
			}
		}

		private DisasterStartPointAnalyzer _startPointAnalyzer;

		private bool _isTapOnIllegalPlace = false;
		/// <summary>
		/// Only true when drag mode is on, the player is not steering a disaster, and at least one
		/// active disaster is neither FAMINE nor RIOT. For example, a list holding only a RIOT
		/// gives false, and adding a FLOOD makes it true.
		/// </summary>
		public bool showDisasterTip {
			get {
				if (GameSettings.Instance.IsEnableDragDisaster) {
					bool tempflag = true;
					foreach (var disaster in _activeDisasterList) {
						if (disaster.type != EDisasterType.FAMINE && disaster.type != EDisasterType.RIOT) {
							tempflag = false;
							break;
						}
					}
					return !_usercontrolledDisaster && _activeDisasterList.Count > 0 && !tempflag;
				} else {
					return false;
				}
			}
		}

		public bool IsShowIllegalPlaceTip {
			get {
				return _isTapOnIllegalPlace;
			}
			set {
				_isTapOnIllegalPlace = value;
			}
		}

		public Transform DisasterRoot {
			get {
				return _tfDisasterRoot;
			}
		}

		public Transform DisasterTrackRoot {
			get {
				return _tfDisasterTrackRoot;
			}
		}

		public Material MatDisasterTrackValid {
			get {
				return _matDisasterTrackValid;
			}
		}

		public Material MatDisasterTrackInvalid {
			get {
				return _matDisasterTrackInvalid;
			}
		}

		public void Initialize()
		{
			// Two separate roots are created, one for disasters and one for their tracks, both on
			// the "Disaster" layer and parented to the planet without keeping world position, so
			// they move with the planet.
			GameObject go = new GameObject("Disasters");
			_tfDisasterRoot = go.transform;
			go.layer = LayerMask.NameToLayer("Disaster");
			_tfDisasterRoot.transform.position = Vector3.zero;
			_tfDisasterRoot.transform.localScale = Vector3.one;
			_tfDisasterRoot.SetParent( WorldManager.Instance.m_planetEarth, false );

			go = new GameObject("DisasterTracks");
			go.layer = LayerMask.NameToLayer("Disaster");
			_tfDisasterTrackRoot = go.transform;
			_tfDisasterTrackRoot.transform.position = Vector3.zero;
			_tfDisasterTrackRoot.transform.localScale = Vector3.one;
			_tfDisasterTrackRoot.SetParent( WorldManager.Instance.m_planetEarth, false );

			EventManager.Instance.OnAbilityGenerated += OnAbilityGenerated;
			EventManager.Instance.OnAbilityDegenerated += OnAbilityDegenerated;

			_startPointAnalyzer = new DisasterStartPointAnalyzer();

			_disasterCandidateBlocks = new List<int>();

			// The order matters here. Factories must exist before Reset calls
			// ClearActiveDisasterList, and the VFX managers must exist before Reset calls their
			// Reset methods. The prefab dictionary must be created before it is refreshed.
			_InitDisasterFactory();
			_InitDisasterPoint();
			_InitDisasterVFXCanvas();
			_InitBlockClusterData();
			this._disasterVFXBgPrefabDictionary = new Dictionary<EDisasterType, SDisasterVFXBg>();
			RefreshVFXBgPrefabDictionary();
			Reset();
		}
		
		/// <summary>
		/// Does nothing if the in-game HUD panel is missing, so the cooldown only starts while that
		/// panel exists. The counter begins at the table's full cooldown and the HUD is shown a
		/// ratio of 1.
		/// </summary>
		public void StartCoolDown()
		{
			Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			if (hud != null) {
				_isDuringCoolDown = true;
				_coolDownCount = WorldManager.Instance.GlobalTable.DisatserCooldown;
				hud.OnUpdateCoolDownForDisaster( 1f );
			}
		}

		/// <summary>
		/// Counts the timer down by game delta time and passes the HUD the fraction still left. For
		/// example, a table cooldown of 10 with 4 left gives 0.4. When the count reaches zero or
		/// below, it is clamped to 0, the flag is cleared, and a final ratio of 0 is sent in the
		/// same call.
		/// </summary>
		public void OnUpdateCoolDown()
		{
			if (_isDuringCoolDown) {
				if (_coolDownCount <= 0f) {
					_isDuringCoolDown = false;
					_coolDownCount = 0;
				} else {
					_coolDownCount -= TimeManager.Instance.deltaTime;
				}

				float ratio = _coolDownCount / WorldManager.Instance.GlobalTable.DisatserCooldown;
				Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
				hud.OnUpdateCoolDownForDisaster( ratio );
			}
		}

		protected virtual void _InitBlockClusterData() {
			this._blockClusterData = new BlockClusterData();
		}

		public virtual float IncreaseCarbonBySkills(EDisasterType disasterType)
		{
			return 0f;
		}

		public virtual bool IsAutoTriggerWar()
		{
			return false;
		}

		public virtual bool IsTokenRetrieveEnable(EDisasterType disasterType)
		{
			return true;
		}

		/// <summary>
		/// WAR, RIOT, FAMINE, PESTILENCE and TSUNAMI return false; every other type returns true.
		/// </summary>
		public virtual bool IsShelteredDisasterType(EDisasterType type) 
		{
			if(type == EDisasterType.WAR || type == EDisasterType.RIOT || type == EDisasterType.FAMINE ||
				type == EDisasterType.PESTILENCE || type == EDisasterType.TSUNAMI) {
				return false;
			}
			return true;
		}

		public virtual void CalcDisasterCandidateBlocks(int disasterTokenCount) {}
		public virtual List<int> GetDisasterCandidateBlocks() {return null; }
		protected virtual void CleanDisasterCandidateBlocks() {}
		public virtual void HighlightDisasterCandidateBlocks(bool isHighlight) {}
		public virtual void TriggerDisastersOnCandidateBlocks(){}

		/// <summary>
		/// Returns true only when war is unlocked, the city exists with HP above zero, and its HP
		/// is below the vulnerable threshold scaled by the skill modifier. For example, HP 40 with
		/// vulnerable HP 100 and modifier 0.5 gives 40 &lt; 50, so true.
		/// </summary>
		public virtual bool CheckVulnerableHPForWar( int cityId )
		{
			if (! SkillMapManager.Instance.IsWarUnlocked()) {
				return false;
			}
			bool result = false;
			SourceNode sn = WorldManager.Instance.GetSourceNode( cityId );
			if (null != sn && 0 < sn.CityHealthPoint) {
				float modify = SkillMapManager.Instance.GetWarTriggerModify();
				if (sn.CityHealthPoint < sn.CityVulnerableHealthPoint * modify) {
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Destroys all active disasters through their factories, tells every factory to drop its
		/// disasters, and clears counters, selection and cooldown. The cooldown base time is read
		/// again from the skill map. Deserialize calls this first, so loading always begins from an
		/// empty state.
		/// </summary>
		public virtual void Reset()
		{
			ClearActiveDisasterList();
			ResetDisasterFactory();
			_selectedDisaster = null;
			_createdDisasterCount = 0;
			_usercontrolledDisaster = false;
			_userCreatedDisaterCount = 0;
			debrisFlowAttackCityCount = 0;
			this.disasterDamageVFXManager.Reset();
			this.disasterPointManager.Reset();
			this.disasterPointVFXManager.Reset();
			this.disasterHintVFXManager.Reset();

			_isDuringCoolDown = false;
			_coolDownCount = 0f;
			_coolDownBaseTime = SkillMapManager.Instance.GetCoolDownTime();

			// The dark-force VFX manager is not kept in a field, so it is looked up again by child
			// name on the HUD canvas each time Reset runs.
			Transform darkForceUiTransform = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DarkForcePointVFXManager");
			GameObject darkForceManager = darkForceUiTransform.gameObject;
			DarkForcePointVFXManager manager = darkForceManager.GetComponent<DarkForcePointVFXManager>();
			manager.Reset();
		}

		/// <summary>
		/// Updates each active disaster in list order, then charges disaster points. Above the
		/// maximum temperature, a fixed amount is added on every call. Otherwise, in phase 3 or 4,
		/// and only if the skill allows it, the charge builds up in _autoDisasterPoint.
		/// </summary>
		public void OnUpdate()
		{

			for (int i = 0; i < activeDisasterList.Count; i++)
			{
				activeDisasterList[i].OnUpdate();
			}

			if (WorldManager.Instance.WorldTemperature > WorldManager.Instance.GlobalTable.MaxTempature) {
				DisasterManager.Instance.disasterPointManager.Increase (WorldManager.Instance.GlobalTable.P4DisasterAuto);
			}
			else if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase3 || WorldManager.Instance.CurrentGamePhase == GamePhase.Phase4) {
				if (SkillMapManager.Instance.IsTokenAutoChargeAfterPhase3())
				{

					_autoDisasterPoint += WorldManager.Instance.GlobalTable.P3DisasterAuto;
					// The charge is paid out in chunks of one sixth of the gauge, at most one
					// chunk per call. For example, a gauge of 60 gives chunks of 10; at 3 per
					// call, the fourth call reaches 12, pays 10 and keeps 2.
					float incre = WorldManager.Instance.GlobalTable.P3DisasterGaugeLength / 6f;
					if (_autoDisasterPoint > incre) 
					{
						DisasterManager.Instance.disasterPointManager.Increase (incre);
						_autoDisasterPoint -= incre;
					}
				}
			}
			if (_activeDisasterList.Count > 0) {
				WorldManager.Instance.OnUpdateHUDWorldPopulation();
			}
		}

		public int GetWarTriggerCost()
		{
			// Uses the first row with DisasterId 4 for the current phase, so such a row must exist
			// or indexing the empty result throws. A skill can set the cost to 0.
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>( (DisasterTableStatic table) => (table.DisasterId == 4 && table.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase) );
			var disasterTable = disasterTables[ 0 ];
			int ret = disasterTable.InteractCost;
			if (SkillMapManager.Instance.IsWarCostRemoved()) {
				ret = 0;
			}
			return ret;
		}

		public bool IsUIDisasterButtonActive()
		{
			bool result = false;
			Panel_InGameHUD gameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

			if (gameHUD != null) {
				result = gameHUD.uiDisaterCreator.IsButtonActive();
			}

			return result;
		}

		public void ShutDownUIDisasterButton()
		{
			Panel_InGameHUD gameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

			if (gameHUD != null) {
				gameHUD.uiDisaterCreator.InactiveButton();
			}
		}

		public bool ShouldBlockHighlightForDisaster(int blockId) {
			return this._blockClusterData.clusterAlgorithm.ShouldBlockHighlight(blockId);
		}

		/// <summary>
		/// Clusters are grouped by landscape type. Every block in every cluster is highlighted, and
		/// the first block of each cluster is treated as its key block and also gets the icon
		/// indicator, so each cluster must contain at least one id.
		/// </summary>
		public void HighlightKeyBlock(bool isHighlight)
		{
			Dictionary<ELandscapeType, List<List<int>>> clusterDictionary;
			clusterDictionary = _blockClusterData.GetCurrentBlockCluster(isHighlight);
			foreach (var clm in clusterDictionary) {
				for (int i = 0; i < clm.Value.Count; i++) {
					for (int j = 0; j < clm.Value[i].Count; j++) {
						var id = clm.Value[i][j];
						var block = WorldManager.Instance.GetBlockDictionary()[id];
						block.OnHighlight(isHighlight);
					}
					var keyblockId = clm.Value[i][0];
					var keyBlock = WorldManager.Instance.GetBlockDictionary()[keyblockId];
					keyBlock.DisplayIconIndicator(isHighlight);
				}
			}
		}

		/// <summary>
		/// The pool may return null; in that case null is returned and no component setup happens.
		/// </summary>
		public GameObject CreateDisasterHitVfx(EDisasterType type)
		{
			GameObject go = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_HIT);
			if (go != null) {
				DisasterHitVFX fx = go.GetComponent<DisasterHitVFX>();
				fx.disasterType = type;
				fx.Reset();
			}
			return go;
		}

		public GameObject CreateDisasterDamageVfx(EDisasterType type)
		{
			GameObject go = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_BG);
			return go;
		}

		/// <summary>
		/// Entries later in the inspector list replace earlier ones with the same type, so each
		/// type ends up mapped to its last listed entry.
		/// </summary>
		public void RefreshVFXBgPrefabDictionary() {
			for (int i = 0; i < disasterVFXBgPrefabList.Count; i++) {
				if (!_disasterVFXBgPrefabDictionary.ContainsKey(disasterVFXBgPrefabList[i].type)) {
					_disasterVFXBgPrefabDictionary.Add(disasterVFXBgPrefabList[i].type, disasterVFXBgPrefabList[i]);
				} else {
					_disasterVFXBgPrefabDictionary[disasterVFXBgPrefabList[i].type] = disasterVFXBgPrefabList[i];
				}
			}


		}
		/// <summary>
		/// Casts each integer from 1 to 14 to EDisasterType and creates the matching factory.
		/// Values with no case are skipped, so only the listed types can be created.
		/// </summary>
		private void _InitDisasterFactory()
		{
			DisasterFactoryDic = new Dictionary<EDisasterType, AbstractDisasterFactory>();
			for (int type = 1; type < 15; type++)
			{
				EDisasterType eType = (EDisasterType)type;
				switch (eType)
				{
					case EDisasterType.DEBRISFLOW:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryDebrisFlow());
						}
						break;
					case EDisasterType.DROUGHT:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryDrought());
						}
						break;
					case EDisasterType.EXTREMEHOT:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryExtremeHot());
						}
						break;
					case EDisasterType.FAMINE:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryFamine());
						}
						break;
					case EDisasterType.FLOOD:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryFlood());
						}
						break;
					case EDisasterType.HOTAIR:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryHotAir());
						}
						break;
					case EDisasterType.HURRICANE:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryHurricane());
						}
						break;
					case EDisasterType.PESTILENCE:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryPestilence());
						}
						break;
					case EDisasterType.RIOT:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryRiot());
						}
						break;
					case EDisasterType.SANDSTORM:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactorySandstorm());
						}
						break;
					case EDisasterType.WAR:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryWar());
						}
						break;
					case EDisasterType.WILDFIRE:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryWildFire());
						}
						break;
					case EDisasterType.TSUNAMI:
						{
							DisasterFactoryDic.Add(eType, new DisasterFactoryTsunami());
						}
						break;
					case EDisasterType.SEALEVELRISING:
						{
							DisasterFactoryDic.Add( eType, new DisasterFactoryIcemelt() );
						}
						break;
					default:
						break;
				}
			}
			ResetDisasterFactory();
		}

		/// <summary>
		/// Asks every factory to destroy all the disasters it tracks; this does not touch
		/// _activeDisasterList.
		/// </summary>
		public void ResetDisasterFactory()
		{
			foreach (var kv in DisasterFactoryDic)
			{
				kv.Value.OnDestroyAllDisasters();
			}
		}

		public Dictionary<int, DisasterTrackInfo> GetDisasterTrackDictionary()
		{
			return this._startPointAnalyzer.GetTrackDictionary();
		}

		/// <summary>
		/// Uses the first row for the given type and stage, so a matching row must exist.
		/// </summary>
		public int GetDisasterInteractionCost(EDisasterType type, GamePhase stage)
		{
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>( (DisasterTableStatic table) => (table.DisasterId == (int)type && table.DisasterStage == (int)stage) );
			var disasterTable = disasterTables[ 0 ];
			int ret = disasterTable.InteractCost;
			return ret;
		}

		/// <summary>
		/// Uses up one available disaster charge, creates the disaster at the position (destPos is
		/// not used here), and marks it enhanced. It also registers sequence data for the
		/// disaster's SequenceId if none exists yet, passing that id as both arguments along with
		/// HOTAIR. Returns null without side effects when no charge is left, unless isDebug is set.
		/// </summary>
		public DisasterBase CreateUserDisaster(EDisasterType type, Vector3 pos, Vector3 destPos, bool isDebug = false)
		{
			if (Instance.disasterPointManager.userAvailableDisasterCount == 0 && !isDebug) { //开启debuging的时候满足0次数也能创建
				return null;
			}

			Instance.disasterPointManager.DecreaseAvailableDisasterCount(1);

			DisasterBase disaster = CreateDisaster(type, pos);
			disaster.enhanced = true;
			_userCreatedDisaterCount++;

			if(!DisasterSequenceManager.Instance.sequenceGeneralDataDic.ContainsKey(disaster.SequenceId))
			{
				DisasterSequenceManager.Instance.sequenceGeneralDataDic.Add(disaster.SequenceId, new DisasterSequenceGeneralData());
				DisasterSequenceManager.Instance.sequenceGeneralDataDic[disaster.SequenceId].SetInitialRegionId(disaster.SequenceId, disaster.SequenceId, EDisasterType.HOTAIR);
			}

			return disaster;
		}

		/// <summary>
		/// The value -1 in sequence, unique or block id means "keep what the factory assigned". The
		/// disaster is configured and added to the active list before OnStart, so OnStart can see
		/// both its settings and itself in the list.
		/// </summary>
		public DisasterBase CreateDisaster(EDisasterType type, Vector3 pos, int spreadRange = 0, float spreadReduce = 1f,
			int disasterSequenceId = -1, int disasterUniqueId = -1, int blockId = -1, float scaleIncrease = 1f, float damageIncrease = 1f)
		{
		
			DisasterBase disaster = null;

			bool interactable = true;

			disaster = CreateDisasterInternal(type, pos);
			disaster.interactable = interactable;
			disaster.spreadReduce = spreadReduce;
			disaster.spreadRange = spreadRange;
			disaster.ScaleIncreaseOnSpread = scaleIncrease;
			disaster.DamageIncreaseOnSpread = damageIncrease;

			if (disasterSequenceId != -1) disaster.SequenceId = disasterSequenceId;
			if (disasterUniqueId != -1) disaster.UniqueId = disasterUniqueId;
			if (blockId != -1) disaster.affectBlock = WorldManager.Instance.GetBlockDictionary()[blockId];

			// The influenced city comes from the disaster's affect block, whether the factory set
			// that block or the blockId override did.
			disaster.InfluencedSourceId = disaster.affectBlock.GetCityIdOnBlock();

			InsertActiveDisasterInList(disaster);

			SourceNode cityHit = WorldManager.Instance.GetSourceNode(disaster.InfluencedSourceId);
			if (cityHit != null) {
				// Each city records a disaster unique id only once. A repeated id logs a warning
				// and also skips the currency reward below.
				if (!cityHit.CityDisasterList.Contains(disaster.UniqueId)) {
					cityHit.CityDisasterList.Add(disaster.UniqueId);
					// For anything except HOTAIR, the first matching DisasterAffectAbilityList row
					// is found for each ability learnt in the block's region, and their
					// MoneyProvide values are added up. For example, abilities giving 5 and 3 pay
					// 8. The sum is passed on even when it is 0.
					if (type != EDisasterType.HOTAIR && disaster.affectBlock != null) {
						int regionId = disaster.affectBlock.regionId;
						if (AbilityManager.Instance.LearntAbilityDictionary.ContainsKey(regionId)) {
							var learnedAbilities = AbilityManager.Instance.LearntAbilityDictionary[regionId];
							int rewardCyx = 0;
							for (int i = 0; i < learnedAbilities.Count; i++) {
								var abilityLists = StaticDataManager.Instance.Filter<DisasterAffectAbilityList>( (DisasterAffectAbilityList obj) => {
									return obj.SkillId == learnedAbilities[i] && obj.AffectDisaster == (int)disaster.type;
								});
								if (abilityLists.Count > 0) {
									rewardCyx += abilityLists[0].MoneyProvide;
								}
							}
							cityHit.BelongedRegion.SetCurrencyByDisaster(rewardCyx);
						}
					}
				} else {
					Debug.LogWarning("The disaster already happens on city " + cityHit.m_sourceId);
				}
			} else {
				Debug.LogWarning("Can't find the influence city!");
			}

			disaster.OnStart();

			return disaster;
		}

		/// <summary>
		/// Only clears the selection and hides the info panel when something was selected.
		/// </summary>
		public void DeselectAllDisaster()
		{
			if (_selectedDisaster == null) return;
			_selectedDisaster = null;
			UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);
		}

		/// <summary>
		/// Uppercases the first character and lowercases the rest, so "fLOOD" becomes "Flood". An
		/// empty string gives an empty string and one character is just uppercased.
		/// </summary>
		public string TranslateStrToCamel(string str)
		{
			string outStr = string.Empty;
			if (str.Length > 0)
			{
				if (str.Length > 1)
				{
					outStr = str.ToUpper()[0] + str.ToLower().Substring(1);
				}
				else
				{
					outStr = str.ToUpper();
				}
			}
			return outStr;
		}

		public int GenerateDisasterUniqueId(int instanceID)
		{
			// Adds a random offset from 1 to 9999 to the instance id, because Unity's integer
			// Random.Range excludes its upper bound.
			return instanceID + UnityEngine.Random.Range(1, 10000);
		}

		public float GetDisasterSpreadReduce(EDisasterType disasterType)
		{
			return 1f;
		}



		/// <summary>
		/// Returns 0 when no row exists for the type in the current phase; otherwise it returns the
		/// table range plus the skill bonus, which is 0 in this class.
		/// </summary>
		public virtual int GetDisasterSpreadRange(EDisasterType disasterType)
		{
			int range = 0;
			int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>( (DisasterTableStatic obj) => (obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase) );
			if (disasterTables.Count > 0)
			{
				var disasterTable = disasterTables[0];
				range = disasterTable.SpreadRange + GetIncreaseSpreadRangeBySkills(disasterType);
			}
			return range;
		}

		/// <summary>
		/// Reads the row for the stage it is given rather than the current phase. The equipment
		/// modifier is truncated to an int before being added, so 2.7 adds 2.
		/// </summary>
		public virtual int GetDisasterLifeTime(EDisasterType disasterType, int stage)
		{
			int ret = 0;
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>( (DisasterTableStatic table) => (table.DisasterId == (int)disasterType && table.DisasterStage == stage) );
			if (disasterTables.Count > 0)
			{
				var disasterTable = disasterTables[0];
				int equipModifier = (int)SkillMapManager.Instance.GetEquipAffection(disasterType, EAffection.DURATION);
				ret = disasterTable.LifeTime + equipModifier;
			}

			return ret;
		}

		/// <summary>
		/// Lowers every region's bio research points in proportion; with 100 points and an affect
		/// of 0.2, the region ends with 80.
		/// </summary>
		public virtual void UpdateCCSReduceByDisaster(DisasterBase disaster)
		{
			
			foreach (var pair in WorldManager.Instance.GetRegionDictionary()) {
				
					pair.Value.RegionBioResearchPoints -= pair.Value.RegionBioResearchPoints * disaster.EquipAffect_CCS;
			}
		}

		public float GetDisasterSpreadThreshold(EDisasterType disasterType)
		{
			float threshold = 0f;
			int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>( (DisasterTableStatic obj) => (obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase) );
			if (disasterTables.Count > 0)
			{
				var disasterTable = disasterTables[0];
				threshold = disasterTable.SpreadThreshold;
			}

			return threshold;
		}
	
		/// <summary>
		/// The table damage is scaled by (1 + equipment damage affection), then by (1 + sum of
		/// DisasterModify over abilities learnt in the block's region), then by the skill factor,
		/// and floored. For example, 100 × 1.5 × (1 + 0.25 + 0.25) × 1 = 225. A missing row gives
		/// 0, and a null block or region skips the ability step.
		/// </summary>
		public int GetDisasterDamage(EDisasterType eDisasterType, Block block)
		{
			float baseDisasterDamage = 0;
			int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>( (DisasterTableStatic obj) => (obj.DisasterId == (int)eDisasterType && obj.DisasterStage == gamephase) );
			if (disasterTables.Count > 0)
			{
				var disasterTable = disasterTables[0];
				float equipModifier = 1f + SkillMapManager.Instance.GetEquipAffection(eDisasterType, EAffection.DAMAGE);
				baseDisasterDamage = disasterTable.DisasterDamage * equipModifier;
			}

			Block enchancedBlock = block;
			float abilityAffection = 0f;
			if (enchancedBlock != null && enchancedBlock.belongRegion != null) {
				int regionId = enchancedBlock.belongRegion.regionId;
				if (AbilityManager.Instance.LearntAbilityDictionary.ContainsKey(regionId)) {
					var learnedAbilities = AbilityManager.Instance.LearntAbilityDictionary[regionId];
					for (int i = 0; i < learnedAbilities.Count; i++) {
						int abilityId = learnedAbilities[i];
						var foundAbilities = StaticDataManager.Instance.Get<AbilityCollectionStatic>( abilityId );
						abilityAffection += foundAbilities.DisasterModify;
					}
					baseDisasterDamage *= (1f + abilityAffection);
				}
			}

			int damage = Mathf.FloorToInt(baseDisasterDamage * GetIncreaseDamageBySkills(eDisasterType));
			return damage;
		}

		protected virtual float GetIncreaseDamageBySkills(EDisasterType type)
		{
			return 1f;
		}

		protected virtual int GetIncreaseSpreadRangeBySkills(EDisasterType disasterType)
		{
			return 0;
		}

		public float GetDisasterIncreaseAwareness(EDisasterType disasterType)
		{
			float DisasterIncreaseAwareness = 0f;
			int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>((DisasterTableStatic obj) => (obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase));
			if (disasterTables.Count > 0)
			{
				var disasterTable = disasterTables[0];
				DisasterIncreaseAwareness = disasterTable.IncreaseAwareness;
			}

			return DisasterIncreaseAwareness;
		}

		public float GetDisasterScale(EDisasterType disasterType)
		{
			float scale = 0f;
			int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
			var disasterTables = StaticDataManager.Instance.Filter<DisasterTableStatic>((DisasterTableStatic obj) => (obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase));
			if (disasterTables.Count > 0)
			{
				var disasterTable = disasterTables[0];
				scale = disasterTable.DisasterScale;
			}

			return scale;
		}

		/// <summary>
		/// False in SCENARIO2, TUTORIAL and SCENARIO6, and true in every other scenario.
		/// </summary>
		public bool IsEquipAffectionValid() {
			return ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO2 && ScenarioManager.Instance.CurrentScenarioType != EScenarioType.TUTORIAL && ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO6;
		}

		/// <summary>
		/// Projects the requested point along its direction from the planet centre to a fixed
		/// distance of 63.71 units, then lets the type's factory build the disaster for the current
		/// phase. A point at the centre has a zero direction, so the result stays at the centre.
		/// </summary>
		private DisasterBase CreateDisasterInternal(EDisasterType type, Vector3 pos)
		{
			DisasterBase disaster = null;

			GamePhase currentPhase = WorldManager.Instance.CurrentGamePhase;

			Vector3 tPos = WorldManager.Instance.m_planetEarth.position;
			Vector3 dir = (pos - tPos).normalized;

			pos = tPos + dir * 63.71f;

			disaster = DisasterFactoryDic[type].OnCreateDisaster((int)currentPhase, pos, dir);

			// The first disaster created after a reset, or since start, is remembered so
			// GetDisasterByType can skip it.
			if (_createdDisasterCount == 0) _firstDisasterInstanceId = disaster.GetInstanceID();
			_createdDisasterCount++;

			// The begin event fires before callers apply their spread, id and block settings, so
			// handlers see the values the factory set.
			EventManager.Instance.DispatchEvent (new DisasterBeginEventArgs (disaster));

			return disaster;
		}
		
		public void ClearActiveDisasterList()
		{
			for (int i = 0; i < _activeDisasterList.Count; i++)
			{
				DisasterFactoryDic[_activeDisasterList[i].type].OnDestroyDisaster(_activeDisasterList[i]);
			}
			_activeDisasterList.Clear();
		}

		/// <summary>
		/// Clears the selection whether or not this disaster was the selected one. It does not
		/// remove the disaster from _activeDisasterList.
		/// </summary>
		public void DestroyDisaster(DisasterBase disaster)
		{
			_selectedDisaster = null;
			DisasterFactoryDic[disaster.type].OnDestroyDisaster(disaster);
		}

		/// <summary>
		/// Only enhances the disaster that is currently selected; any other disaster, or null, is
		/// ignored.
		/// </summary>
		public void EnhanceSelectedDisaster(DisasterBase disaster)
		{
			if (disaster == null)
				return;
			if (_selectedDisaster != disaster)
				return;
			EnhanceDisaster(disaster);
		}

		public void EnhanceDisaster(DisasterBase disaster)
		{
			if (disaster == null)
				return;
			// The cost is looked up by the stage in which the disaster was created, not the
			// current phase. If there are too few dark force points, nothing happens and nothing
			// is charged.
			int cost = GetDisasterInteractionCost(disaster.type, (GamePhase)disaster.createStage);
			if (DarkForceManager.Instance.DarkForcePoints < cost)
				return;
			DarkForceManager.Instance.DecreaseDFP(cost);
			disaster.enhanced = true;
			disaster.OnEnhance();
			Debug.Log("Disaster Enhanced");
		}

		/// <summary>
		/// Searches from newest to oldest and returns the most recent disaster of the type,
		/// skipping the first one ever recorded; returns null if none matches.
		/// </summary>
		public DisasterBase GetDisasterByType(EDisasterType type)
		{
			for (int i = activeDisasterList.Count - 1; i >= 0; --i) {
				DisasterBase disaster = activeDisasterList[i];
				if (disaster.type == type && disaster.GetInstanceID() != _firstDisasterInstanceId) {
					return disaster;
				}
			}
			return null;
		}
		
		public DisasterBase GetDisasterByInstanceId(int id)
		{
			return activeDisasterList.Find(disaster => disaster.GetInstanceID() == id);
		}

		public DisasterBase GetDisasterByUniqueId(int uniqueId)
		{
			return activeDisasterList.Find(disaster => disaster.UniqueId == uniqueId);
		}

		/// <summary>
		/// Returns the first disaster in list order whose destroyed cities include the id, or null.
		/// </summary>
		public DisasterBase GetDisasterByDestroyedCityId(int cityId)
		{
			return activeDisasterList.Find(disaster => disaster.DestroyedCities.Contains(cityId));
		}

		/// <summary>
		/// Only one instance is kept: a later copy destroys its whole GameObject and leaves the
		/// existing instance in place.
		/// </summary>
		void Awake()
		{
			if (_instance)
			{
				Destroy(gameObject);
				return;
			}

			_instance = this;
		}

		/// <summary>
		/// The static reference is cleared only by the instance that owns it, so destroying a
		/// duplicate does not clear it.
		/// </summary>
		void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}

		/// <summary>
		/// Only the cooldown ticks here, and only while the game state is GAME_ON. Disaster updates
		/// and point charging happen in OnUpdate.
		/// </summary>
		void Update()
		{
			if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON) {
				return;
			}
			this.OnUpdateCoolDown();
		}

		private T GetRandomElement<T>(IList<T> list)
			where T : UnityEngine.Object
		{
			if (list == null)
				return null;
			int index = UnityEngine.Random.Range(0, list.Count);
			return list[index];
		}

		/// <summary>
		/// With one entry in the array, the result is HURRICANE.
		/// </summary>
		private EDisasterType GetRandomDisasterType()
		{
			EDisasterType[] allTypes = new EDisasterType[]
			{
				EDisasterType.HURRICANE,
			};

			int index = UnityEngine.Random.Range(0, allTypes.Length);

			return allTypes[index];
		}

		/// <summary>
		/// A null disaster is logged as an error and is not added.
		/// </summary>
		private void InsertActiveDisasterInList(DisasterBase disaster)
		{
			if (disaster != null)
			{
				_activeDisasterList.Add(disaster);
			}
			else
			{
				Debug.LogError("The inserted disaster is null!");
			}
		}

		/// <summary>
		/// Removing a disaster that is not in the list only logs a warning.
		/// </summary>
		public void RemoveActiveDisasterInList(DisasterBase disaster)
		{
			if (_activeDisasterList.Contains(disaster))
			{
				_activeDisasterList.Remove(disaster);
			}
			else
			{
				Debug.LogWarning("The disaster has already been removed!");
			}
		}

		void _InitDisasterPoint()
		{
			disasterPointManager = new DisasterPointManager ();
			disasterPointManager.Initialize ();
		}

		/// <summary>
		/// Expects four children with these exact names under the HUD VFX canvas, and adds a fresh
		/// manager component to each. The dark-force manager is not stored, so Reset has to find it
		/// again.
		/// </summary>
		protected virtual void _InitDisasterVFXCanvas()
		{
			Transform disasterDamageUiTransform = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterDamageVFXManager");
			Transform disasterPointUiTransform = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterPointVFXManager");
			Transform darkForceUiTransform = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DarkForcePointVFXManager");
			Transform disasterHintUiTransform = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild( "DisasterHintVFXManager" );

			disasterDamageVFXManager = disasterDamageUiTransform.gameObject.AddComponent<DisasterDamageVFXManager>();
			disasterDamageVFXManager.Initialize ();

			disasterPointVFXManager = disasterPointUiTransform.gameObject.AddComponent<DisasterPointVFXManager>();
			disasterPointVFXManager.Initialize ();

			disasterHintVFXManager = disasterHintUiTransform.gameObject.AddComponent<DisasterHintVFXManager>();
			disasterHintVFXManager.Initialize();

			DarkForcePointVFXManager dfpScript = darkForceUiTransform.gameObject.AddComponent<DarkForcePointVFXManager>();
			dfpScript.Initialize ();
		}

		void OnAbilityGenerated(object sender, AbilityGenerateEventArgs args)
		{
		}

		void OnAbilityDegenerated(object sender, AbilityDegenerateEventArgs args)
		{
		}

		/// <summary>
		/// Save keys are these members' integer values turned into strings, so reordering or
		/// inserting members changes the keys and older saves will no longer match.
		/// </summary>
		protected enum SaveLoadItem
		{
			CREATEDDISASTERCOUNT,
			USERCREATEDDISASTERCOUNT,
			ABILITYDECREASEMAXDISASTERPOINTNEXT,
			USERCONTROLLEDDISASTER,
			DISASTERCANDIDATEBLOCKS,
			DEBRISFLOWATTACKCITYCOUNT,
			DISASTERPOSITION,
			DISASTERLIST,
			DISASTERPOINTMANAGER,
			DISASTERPOINTVFXMANAGER,

			AUTODISASTERPOINT,
			MANUALTRIGGERRIOTCOUNT,
			TOKENCOUNTDOWN,
			ISDURINGCOOLDOWN,
			COOLDOWNCOUNT
		};

		protected string T(SaveLoadItem item) {
			return ((int)item).ToString();
		}

		/// <summary>
		/// Positions and serialized disasters go into two separate lists written in the same order
		/// as _activeDisasterList. Deserialize pairs them by index, so the two loops must stay in
		/// step.
		/// </summary>
		public virtual Dictionary<string, object> Serialize(SerializationContext context)
		{
			var saveData = new Dictionary<string, object>();

			saveData[T(SaveLoadItem.CREATEDDISASTERCOUNT)] = _createdDisasterCount;
			saveData[T(SaveLoadItem.USERCREATEDDISASTERCOUNT)] = _userCreatedDisaterCount;
			saveData[T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT)] = _abilityDecreaseMaxDisasterPointNext;
			saveData[T(SaveLoadItem.USERCONTROLLEDDISASTER)] = _usercontrolledDisaster;
			saveData[T(SaveLoadItem.DISASTERCANDIDATEBLOCKS)] = _disasterCandidateBlocks;
			saveData[T(SaveLoadItem.DEBRISFLOWATTACKCITYCOUNT)] = debrisFlowAttackCityCount;

			var pos = new List<object>();
			for (int i = 0; i < _activeDisasterList.Count; i++)
			{
				var disaster = _activeDisasterList[i];
				var Dict = new Dictionary<string, object>();
				Dict["K"] = T (SaveLoadItem.DISASTERPOSITION);
				// Each position is stored as a JsonUtility string inside a K/V dictionary and is
				// read back from "V" during loading.
				Dict["V"] = JsonUtility.ToJson(disaster.transform.position);
				pos.Add(Dict);
			}
			saveData[T(SaveLoadItem.DISASTERPOSITION)] =  pos;

			var disasters = new List<object>();
			for (int i = 0; i < _activeDisasterList.Count; i++)
			{
				var disaster = _activeDisasterList[i];
				var Dict = new Dictionary<string, object>();
				Dict["K"] = disaster.type.ToString();
				Dict["V"] = disaster.Serialize(context);
				disasters.Add(Dict);
			}

			saveData[T(SaveLoadItem.DISASTERLIST)] = disasters;
			saveData[T(SaveLoadItem.DISASTERPOINTMANAGER)] = disasterPointManager.Serialize(context);
			saveData[T(SaveLoadItem.DISASTERPOINTVFXMANAGER)] = disasterPointVFXManager.Serialize(context);

			saveData[T(SaveLoadItem.AUTODISASTERPOINT)] = _autoDisasterPoint;
			saveData[T(SaveLoadItem.MANUALTRIGGERRIOTCOUNT)] = _manualTriggerRiotCount;
			saveData[T(SaveLoadItem.ISDURINGCOOLDOWN)] = _isDuringCoolDown;
			saveData[T(SaveLoadItem.COOLDOWNCOUNT)] = _coolDownCount;

			return saveData;
		}

		/// <summary>
		/// Resets first, then restores the counters and flags, rebuilds each disaster, and finally
		/// restores the point manager and point VFX manager from their nested dictionaries.
		/// </summary>
		public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			Reset();

			_createdDisasterCount = Convert.ToInt32(data[T(SaveLoadItem.CREATEDDISASTERCOUNT)]);
			_userCreatedDisaterCount = Convert.ToInt32(data[T(SaveLoadItem.USERCREATEDDISASTERCOUNT)]);
			_abilityDecreaseMaxDisasterPointNext = Convert.ToBoolean(data[T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT)]);
			_usercontrolledDisaster = Convert.ToBoolean(data[T(SaveLoadItem.USERCONTROLLEDDISASTER)]);
			// Candidate block ids come back as a list of boxed numbers and are converted one at a
			// time; a missing list adds nothing.
			List<object> disasterCandidateBlocks = data[T (SaveLoadItem.DISASTERCANDIDATEBLOCKS)] as List<object>;
			for (int i = 0; disasterCandidateBlocks != null && i < disasterCandidateBlocks.Count; ++i) {
				_disasterCandidateBlocks.Add(Convert.ToInt32(disasterCandidateBlocks[i]));
			}
			debrisFlowAttackCityCount = Convert.ToInt32(data[T(SaveLoadItem.DEBRISFLOWATTACKCITYCOUNT)]);

			DisasterBase disaster = null;
			var positions = data[T(SaveLoadItem.DISASTERPOSITION)] as List<object>;
			var Pos = new List<Vector3>();
			for (int i = 0; positions != null && i < positions.Count; i++)
			{
				var Dict = positions[i] as Dictionary<string, object>;
				Pos.Add((Vector3)JsonUtility.FromJson(Dict["V"] as string, typeof(Vector3)));
			}

			var disasters = data[T(SaveLoadItem.DISASTERLIST)] as List<object>;
			for (int i = 0; disasters != null && i < disasters.Count; i++)
			{
				var Dict = disasters[i] as Dictionary<string, object>;
				EDisasterType type = (EDisasterType)Enum.Parse(typeof(EDisasterType), Convert.ToString(Dict["K"] as string));
				// Disasters are rebuilt through CreateDisasterInternal rather than CreateDisaster,
				// so city registration, currency rewards and OnStart are not run again. The
				// disaster's own Deserialize restores its state afterwards.
				disaster = CreateDisasterInternal( type, Pos[i]);
				disaster.HighlightBlockWhenDisasterAlive(true);
				InsertActiveDisasterInList(disaster);
				var Data = new CWDictionary<string, object>(Dict["V"] as Dictionary<string, object>);
				disaster.Deserialize(context, Data);
				var planetcenter = WorldManager.Instance.m_planetEarth.position;
				// Turns each restored disaster to face the planet centre after its state has been
				// loaded.
				disaster.transform.LookAt (planetcenter);
			}

			_autoDisasterPoint = Convert.ToSingle(data[T(SaveLoadItem.AUTODISASTERPOINT)]);
			_manualTriggerRiotCount = Convert.ToInt32(data[T(SaveLoadItem.MANUALTRIGGERRIOTCOUNT)]);
			_isDuringCoolDown = Convert.ToBoolean(data[T(SaveLoadItem.ISDURINGCOOLDOWN)]);
			_coolDownCount = Convert.ToSingle(data[T(SaveLoadItem.COOLDOWNCOUNT)]);


			var disasterPointManagerData = new CWDictionary<string, object>(data[T(SaveLoadItem.DISASTERPOINTMANAGER)] as Dictionary<string, object>);
			disasterPointManager.Deserialize(context, disasterPointManagerData);
			var disasterPointVFXManagerData = new CWDictionary<string, object>(data[T(SaveLoadItem.DISASTERPOINTVFXMANAGER)] as Dictionary<string, object>);
			disasterPointVFXManager.Deserialize(context, disasterPointVFXManagerData);
		}
	}
}

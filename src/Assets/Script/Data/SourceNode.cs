/*
 * Models one city on the world map: its population health, pollution, shelter, destruction state,
 * the three fog meshes drawn over it, and the save data for all of these. Initialize loads the
 * city's static row, registers with WorldManager and calls Reset. InitFogTransform then builds the
 * fog objects, and ResetFogStats sizes the per-fog lists to match them. An external caller runs
 * OnUpdate once per game tick. That pass counts down the shelter, sets new fog targets and speeds
 * through UpdateFogState, and checks for destruction. Unity's per-frame Update moves each fog's
 * shown scale toward its target. Damage arrives through ApplyDisasterDamage, and zero health leads
 * to SetIsDestroyed, which tears down the city's effects, news, region links and disasters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

using Assets.Script.Skill;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;

using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.UI;
using Assets.Script.GamePlay.Visual;
using Assets.Script;

namespace Assets.Script.Data
{
    // Attach to source node objects
    public class SourceNode : MonoBehaviour, ISerializableData
    {
		/// <summary>
		/// Key into the RegionCityStatic table, the billboard icon dictionary and every news or
		/// event entry this city sends; set before Initialize runs.
		/// </summary>
		public int m_sourceId;

		protected float m_sourceAwarenessPoints=0f;

        /// <summary>
        /// Game time of the most recent ApplyDisasterDamage call; OnUpdate compares it with the
        /// clock to decide when the dimmed icon can be restored.
        /// </summary>
        protected int _LastDamageTime = 0;

		protected bool _isDestroyed=false;

		// == City POLLUTION ==
		public float scaleDebug;
        public float carbonEmissionDebug;
		[HideInInspector] public int disasterPointStageTime=0;
		/// <summary>
		/// Raw pollution component only; PollutionPoints adds the table's initial value and the
		/// auto-grow sum, subtracts LeoDecreasePollutionNumber, and clamps the total at zero.
		/// </summary>
		protected float m_pollutionPoints = 0.0f;

        [HideInInspector] public bool RiotGenerated = false;

		// == CITY HP ==
		protected long m_cityHealthPoint;
        /// <summary>
        /// Zero means not yet cached; CityInitHealthPoint and UpdatePopulationWhenGrow fill it
        /// lazily from sourceTable.HealthPoint, and Reset sets it back to zero.
        /// </summary>
        protected long _cityInitialHealthPoint = 0;

		[HideInInspector] public float AqiNumber = -1.0f;
		[HideInInspector] public bool HumanConflictInfluenced=false;

        /// <summary>
        /// Amount subtracted from the displayed pollution total in PollutionPoints; it is saved and
        /// loaded with the city.
        /// </summary>
        [HideInInspector] public float LeoDecreasePollutionNumber = 0.0f;

        protected int DamagedTimeLeft=0;

        protected Transform _tfDamageInfoRoot;
		//Season 1 Final: add city data sheet
		public RegionCityStatic sourceTable;
		/// <summary>
		/// Serialized as ints and restored on load.
		/// </summary>
		private List<CityEventType> cityEventTypeList = new List<CityEventType>();


        public bool temperallyCantDestroy; //临时的无法被摧毁
        public IPollutionBehaviour pollutionBehaviour;
		/// <summary>
		/// Unique ids of disasters tied to this city; SetIsDestroyed fades each one still found in
		/// DisasterManager and empties the list.
		/// </summary>
		[HideInInspector] public List<int> CityDisasterList = new List<int>();

        [HideInInspector] public GameObject fogPrefab;
		[HideInInspector] public Dictionary<string,GameObject> fogPrefabDictionary;
		/// <summary>
		/// Built by InitFogTransform as three entries: the original fog node, a copy carrying the
		/// hint material, and a copy carrying the highlight material and an Animator; the EFogType
		/// values are used as indices into it.
		/// </summary>
		[HideInInspector] public List<Transform> fogTransDictionary;

        /// <summary>
        /// Per fog index, the target scale that the animation is heading toward; UpdateFogState
        /// sets it, and _OnUpdateFogScale treats a fog as finished once the shown value equals it.
        /// </summary>
        protected List<float> _lastFogScaleDictionary;
        /// <summary>
        /// Per fog index, the change in scale per unit of TimeManager.deltaTime; its sign tells
        /// _OnUpdateFogScale which way to clamp and which flash to play.
        /// </summary>
        protected List<float> _tmpFogScaleSpeedDictionary;
        /// <summary>
        /// Per fog index, the scale currently written to the material; it moves toward
        /// _lastFogScaleDictionary each frame.
        /// </summary>
        protected List<float> _tmpFogScaleValueDictionary;

        /// <summary>
        /// Rate at which the HUD pollution figure moves toward PollutionPoints; UpdateFogState sets
        /// it so the number and the fog reach their targets over the same time.
        /// </summary>
        protected float _tmpHUDCarbonEmissionSpeed;

        [HideInInspector] public ESourceDisasterPointStage disasterPointStage = ESourceDisasterPointStage.Stage0;

		// for new ui
		protected Dictionary<long, GameObject> _cityIconDictionary=new Dictionary<long, GameObject>();

		//CO2 visual effect
		protected CO2EffectBehaviour _co2EffectBehaviour;
		/// <summary>
		/// Created and attached by Initialize, so it is null before that call.
		/// </summary>
		public CO2EffectBehaviour CO2EffectBehaviour{ get { return _co2EffectBehaviour; } }

		/// <summary>
		/// Receives the formatted emission text and the number of population icons; raised from
		/// OnUpdate only while at least one handler is attached.
		/// </summary>
		public delegate void onUpdateCarbonEmissionStats(string carbonEmission, int populationImageCount, SourceNode sender);
		public event onUpdateCarbonEmissionStats OnUpdateCityStatsForPopupPanel;

		/// <summary>
		/// Largest squared distance from the fog mesh origin to any vertex, filled by
		/// InitFogMeshVerticeDistance.
		/// </summary>
		public float MaxFogVerticeDistance { get; internal set; }

		public delegate void onUpdateCopStats(string titleText, string subTitle, string descript, SourceNode sender);
		public event onUpdateCopStats OnUpdateCopPopupPanel;


		// == SHELTER ==
		public bool IsShelterBuilt { get; set; }
        /// <summary>
        /// Counts down by one on each OnUpdate tick while positive; the shelter icon is refreshed
        /// with the remaining value at every step.
        /// </summary>
        protected int shelterCountDown = 0;

        /// <summary>
        /// Seconds accumulated by DestroyCityCountDown; it is saved, so a reloaded game resumes the
        /// countdown where it stopped.
        /// </summary>
        protected float _destroyCountDown = 0f;
		// == City BELONGS REGION ==
		protected Region _belongedRegion;

		/// <summary>
		/// Mirrors whether the highlight fog object was last switched on by OnFlashCityFog.
		/// </summary>
		protected bool _isCityFogFlashing = false;
        /// <summary>
        /// -1 means no flash animation has been triggered yet, 1 means the increase trigger was
        /// sent last, and 0 means the decrease trigger was sent last.
        /// </summary>
        protected int _FogIncreasing = -1;

        // == start added for adjust move event ==
        public int RefreshSecDisasterTime = 5;
        public int RefreshHumanConflictTime = 1;
        /// <summary>
        /// Pollution added automatically over time; it is included in PollutionPoints and in the
        /// save data.
        /// </summary>
        protected float _autoGrowPollutionSum = 0;

        EDisasterType finalDisasterType;

        /// <summary>
        /// False while the billboard icon is dimmed after damage; OnUpdate restores it once enough
        /// game time has passed.
        /// </summary>
        protected bool _relativeIconShow = true;

		/// <summary>
		/// Smoothed pollution value shown on the HUD; GetHUDPollutionPointsOfCity moves it toward
		/// PollutionPoints at _tmpHUDCarbonEmissionSpeed.
		/// </summary>
		protected float _currentHUDPollutionPoints;
		/// <summary>
		/// Adds health in proportion to how close the city is to its expected grown size, so a city
		/// that has lost health gains less.
		/// </summary>
		public void UpdatePopulationWhenGrow(){
			if (GetIsDestroyed ())
				return;
			if (this._cityInitialHealthPoint == 0)
				this._cityInitialHealthPoint = this.sourceTable.HealthPoint;
			// Expected health after the current number of growth steps; for example, 1000 initial
			// HP, PopulationGrowthTimes 3 and GrowingPrecentage 0.1 give 1000 × (1 + 2 × 0.1) =
			// 1200.
			float exceptHealthValue = this._cityInitialHealthPoint * (1 + (Assets.Script.Manager.WorldManager.Instance.PopulationGrowthTimes - 1) * this.sourceTable.GrowingPrecentage);
			float precent = this.CityHealthPoint / exceptHealthValue;
			// Continuing the example, 900 current HP gives a ratio of 0.75, so the gain is
			// floor(0.75 × 0.1 × 1000) = 75.
			float plusHealth = Mathf.FloorToInt(precent * this.sourceTable.GrowingPrecentage * this._cityInitialHealthPoint);
			this.m_cityHealthPoint += (int)plusHealth;
			// The pop-up number is shown only when something was actually added; this needs the
			// billboard panel and an icon for this city id.
			if (plusHealth > 0) {
				Panel_SourceBillboard panel = UIManager.Instance.GetPanel (UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
				panel.GetSourceIconDic [this.m_sourceId].PlayPopUpAnim ((int)plusHealth);
			}
		}

        public int ShelterCountDown { get { return this.shelterCountDown; } }

		public Region BelongedRegion { get { return _belongedRegion; } }

		public EDisasterType FinalDisasterType
        {
            get
            {
                return this.finalDisasterType;
            }

            set
            {
                this.finalDisasterType = value;
            }
        }

		public List<CityEventType> CityEventTypeList{
			get{
				return this.cityEventTypeList;
			}
			set{ 
				this.cityEventTypeList = value;
			}
		}

        public long CityHealthPoint
        {
            get
            {
                return this.m_cityHealthPoint;
            }
        }

        public int LastDamageByDisasterTime
        {
            get
            {
                return this._LastDamageTime;
            }
        }
        #region unity lifetime
        protected void Start()
        {
        }
        #endregion
        #region on update life time
        /// <summary>
        /// Runs every rendered frame, so the fog animates smoothly between the coarser game ticks
        /// that drive OnUpdate.
        /// </summary>
        protected void Update()
        {
            this._OnUpdateFogScale();
        }
		#region per frame func
		// for sequence airplane attach calculate
		protected bool _IsFogKeep(float currentScale,float targetScale){
			// Decides whether a fog's animation should hold in place this frame. A destroyed city
			// never holds.
			if (this.GetIsDestroyed ()) {
				return false;
			}
			// The caller passes the shown scale as currentScale and the target as targetScale. A
			// rising fog holds while the Leo character stays in this city and its region's
			// leoPollutionChangeValue is positive. A falling fog holds when Leo is elsewhere and
			// the first speed entry is positive.
			bool result = false;
			const int index = 0;
			//step 0. 检测Leo是否在这个城市，如果在这个城市，并且城市的雾在增加，那么保持住“增加”的线框雾
			if (currentScale < targetScale){
				// While holding on a rise, the highlight copy flashes in decrease mode and is kept
				// at the same scale as the frozen fog.
				if (CharacterManager.Instance.Leo.StaySourceId == this.m_sourceId &&
					this._belongedRegion.leoPollutionChangeValue > 0){
					result = true;
					OnFlashCityFog(true,false);
					_OnUpdateFogFlashScale(currentScale);
				}
			} else if (currentScale > targetScale) {
				// While holding on a fall, the flash is switched off.
				if (CharacterManager.Instance.Leo.StaySourceId != this.m_sourceId &&
					this._tmpFogScaleSpeedDictionary[index] > 0) {
					result = true;
					OnFlashCityFog (false, false);
				}
			}
			return result;
		}
        /// <summary>
        /// Maps a 0–1 scale onto the shader's four discrete levels, using the material's anchor
        /// values as thresholds.
        /// </summary>
        protected void _SetFogScaleLevel(float scale,Material material)
        {
            float point0 = material.GetFloat("pointAnchor0");
            float point1 = material.GetFloat("pointAnchor1");
            float point2 = material.GetFloat("pointAnchor2");
            float point3 = material.GetFloat("pointAnchor3");

            // Each threshold is 1 minus an anchor; for example, with pointAnchor3 = 0.8 and
            // pointAnchor2 = 0.5, scales below 0.2 give level 0 and scales from 0.2 up to 0.5 give
            // level 1.
            if (scale < 1.0f - point3)
            {
                material.SetInt("scaleLevel", 0);
            }
            else if (scale < 1.0f - point2)
            {
                material.SetInt("scaleLevel", 1);
            }
            else if (scale < 1.0f - point1)
            {
                material.SetInt("scaleLevel", 2);
            }
            else
            {
                material.SetInt("scaleLevel", 3);
            }
        }
		/// <summary>
		/// Per-frame fog animation. It moves each fog's shown scale by its speed, clamps at the
		/// target, updates the flash and hint objects, and writes the result to the material.
		/// </summary>
		protected void _OnUpdateFogScale()
		{
			// Nothing animates while the main pollution fog is hidden; fogTransDictionary must
			// already hold the fog transforms, or this index throws.
			if (!fogTransDictionary[(int)EFogType.FOG_POLLUTION_CURRENT].gameObject.activeSelf)
			{
				return;
			}

			// may bring apart to there fog distinguish system
			for (int i = 0; i < _lastFogScaleDictionary.Count; ++i)
			{
				// The highlight fog has no animation of its own; _OnUpdateFogFlashScale copies the
				// main fog's scale onto it.
				if (i == (int)EFogType.FOG_HIGHLIGTH)
					continue;
				//keep condition:ture -so while the update frame that type indexed assignement keep
				if (this._lastFogScaleDictionary[i] == this._tmpFogScaleValueDictionary[i])
					continue;
				// A held fog keeps its current scale this frame and may resume later, once the
				// hold conditions no longer apply.
				if (this._IsFogKeep(this._tmpFogScaleValueDictionary[i], this._lastFogScaleDictionary[i])) {
					continue;
				}

				Transform fog = fogTransDictionary[i];

				MeshRenderer fogRender = fog.GetComponent<MeshRenderer>();

				if (fogRender != null)
				{
					Material material = fogRender.material;
					if (material != null)
					{
						float tmpScale = _tmpFogScaleValueDictionary [i];

						float lastScale = _lastFogScaleDictionary[i];

						// A single step of speed × deltaTime; for example, speed 0.1 and deltaTime
						// 0.5 move 0.4 to 0.45.
						tmpScale += _tmpFogScaleSpeedDictionary[i] * TimeManager.Instance.deltaTime;

						// Clamps to the target in the direction of travel, so a large step lands
						// exactly on the target; the equality test below relies on that exact
						// landing.
						if((tmpScale >= lastScale) && (_tmpFogScaleSpeedDictionary[i] > 0))
							tmpScale = lastScale;
						else if((tmpScale <= lastScale) && (_tmpFogScaleSpeedDictionary[i] < 0))
							tmpScale = lastScale;

						_tmpFogScaleValueDictionary[i] = tmpScale;
						// On arrival the speed is zeroed, and for the main fog the flash is
						// switched off and the hint copy is hidden.
						if (_tmpFogScaleValueDictionary[i] == _lastFogScaleDictionary[i])
						{
							_tmpFogScaleSpeedDictionary[i] = 0f;
							// Reaching the target ends the visual transition, so the hint and
							// highlight cues are removed only for the main fog.
							if (i == (int)EFogType.FOG_POLLUTION_CURRENT) {
								OnFlashCityFog (false, true);
								fogTransDictionary [(int)EFogType.FOG_HINT].gameObject.SetActive (false);
							}
						}
						else
						{
							if (i == (int)EFogType.FOG_POLLUTION_CURRENT)
							{
								if (_tmpFogScaleSpeedDictionary[i] > 0)
								{
									OnFlashCityFog(true, true);
									fogTransDictionary [(int)EFogType.FOG_HINT].gameObject.SetActive (true);
								}
								else if (_tmpFogScaleSpeedDictionary[i] < 0) 
								{
									// A shrinking main fog flashes only while Leo stays in this
									// city, but the hint copy is shown in either case.
									if (CharacterManager.Instance.Leo.StaySourceId == this.m_sourceId) 
									{
										OnFlashCityFog (true, false);
									} 
									fogTransDictionary [(int)EFogType.FOG_HINT].gameObject.SetActive (true);
								}

								//record city fog scale when its flashing
								this._OnUpdateFogFlashScale(tmpScale);
							}
							// Only the main fog also updates its discrete level; the hint fog just
							// takes the raw scale.
							material.SetFloat("scale", tmpScale);
							if (i == (int)EFogType.FOG_POLLUTION_CURRENT)
							{
								_SetFogScaleLevel(tmpScale, material);
							}
						}

						// Once a destroyed city's fog has shrunk to nothing, the object is
						// switched off.
						if ((tmpScale <= 0f)&&(_isDestroyed))
						{
							fogTransDictionary[i].gameObject.SetActive(false);
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns false and removes this component when the id has no static row. The caller
		/// should then drop the node, because WorldManager has already been told to remove it.
		/// </summary>
		public bool Initialize()
		{
			this.sourceTable = StaticDataManager.GetInstance().Get<RegionCityStatic>(this.m_sourceId);
			if (this.sourceTable == null)
			{
				WorldManager.Instance.RemoveSourceNode(this.m_sourceId);
				Destroy(this);
				return false;
			}
			// Several nodes may share the table cache, so a row is added only when the id is not
			// already cached.
			if (!WorldManager.Instance.regionCityTableDic.ContainsKey(this.m_sourceId))
			{
				WorldManager.Instance.regionCityTableDic.Add(this.m_sourceId, this.sourceTable);
			}
			this.pollutionBehaviour = new PollutionBehaviourSource(this.m_sourceId);

			// Throws if the table's region id is missing from the region dictionary, so regions
			// must be built before cities.
			this._belongedRegion = WorldManager.Instance.GetRegionDictionary()[this.sourceTable.BelongRegion];
			this._cityIconDictionary = new Dictionary<long, GameObject>();
			this.fogTransDictionary = new List<Transform>();
			this._lastFogScaleDictionary = new List<float>();
			this._tmpFogScaleSpeedDictionary = new List<float>();
			this._tmpFogScaleValueDictionary = new List<float>();
			this._LastDamageTime = 0;

			// Reset calls into this component, so it has to exist before Reset runs at the end of
			// Initialize.
			this._co2EffectBehaviour = this.gameObject.AddComponent<CO2EffectBehaviour>();
			this._co2EffectBehaviour.Initialize(this.m_sourceId, CO2EffectBehaviour.EIconType.CITY_ICON);

			// This subscription is made on every Initialize call, with no matching removal in this
			// class.
			EventManager.Instance.OnIconArrivedHarbor += this._OnIconArrivedHarbor;

			// The fog lists are still empty at this point, so ResetFogStats inside Reset sizes
			// them to zero. InitFogTransform followed by ResetFogStats is needed before Update can
			// animate.
			this.Reset();
			return true;
		}

		/// <summary>
		/// Returns the city to a fresh-game state. This needs sourceTable and _co2EffectBehaviour,
		/// which Initialize provides.
		/// </summary>
		public void Reset()
		{
			this.temperallyCantDestroy = false;
			this.m_sourceAwarenessPoints = 0f;
			this._cityInitialHealthPoint = 0;
			this._isDestroyed = false;
			this.disasterPointStage = ESourceDisasterPointStage.Stage0;
			this.disasterPointStageTime = 0;
			this.m_pollutionPoints = 0f;
			this.AqiNumber = 0f;
			this.LeoDecreasePollutionNumber = 0f;
			this.DamagedTimeLeft = 0;
			this.HumanConflictInfluenced = false;
			this.RiotGenerated = false;
			this._co2EffectBehaviour.Reset();
			this._isCityFogFlashing = false;
			this._FogIncreasing = -1;
			this.shelterCountDown = 0;
			this.IsShelterBuilt = false;
			this._destroyCountDown = 0f;
			this.ResetFogStats();
			this._tmpHUDCarbonEmissionSpeed = 0f;
			// Health starts at the table's base value; growth is applied later by
			// UpdatePopulationWhenGrow.
			this.m_cityHealthPoint = this.sourceTable.HealthPoint;
			this.CityDisasterList.Clear();
			// Reads PollutionPoints after the raw values above are zeroed, so the HUD starts at
			// the table's initial pollution, which keeps it from animating up from zero.
			this._currentHUDPollutionPoints = this.PollutionPoints;
		}

		/// <summary>
		/// Rebuilds the three fog lists to one zero entry per fog transform, then snaps every fog
		/// to the current pollution scale.
		/// </summary>
		public void ResetFogStats()
		{
			this._lastFogScaleDictionary.Clear();
			this._tmpFogScaleSpeedDictionary.Clear();
			this._tmpFogScaleValueDictionary.Clear();
			for (int i = 0; i < this.fogTransDictionary.Count; ++i)
			{
				this._lastFogScaleDictionary.Add(0f);
				this._tmpFogScaleSpeedDictionary.Add(0f);
				this._tmpFogScaleValueDictionary.Add(0f);
			}
			// isReset snaps the shown and target scales to GetFogScale with no animation;
			// isFogGray is true here, which applies the gray look.
			this._refreshFogStats(true, true, false);
		}

		/// <summary>
		/// Per-tick game logic, skipped once the city is destroyed. The order matters: visuals
		/// refresh first, then the destruction check, then auto-growth.
		/// </summary>
		public virtual void OnUpdate()
		{
			if (_isDestroyed)
			{
				return;
			}

			// Counts the shelter countdown before anything else, so the build timer advances even
			// on the tick the city is destroyed.
			this._CheckShelterCountDown();

			_UpdatePollutionVisualEffects();

			_CheckIsDestroyed();
			_AutoGrowPollution();
		
			// This flag lasts a single tick; ApplyDisasterDamage sets it again when a riot hits,
			// so it is true only between a riot hit and the next OnUpdate.
			this.HumanConflictInfluenced = false;

			// The dimmed icon returns to full opacity once more than 2 game-time units have passed
			// since the last damage.
			if (TimeManager.Instance.gameTime - this._LastDamageTime > 2 && this._relativeIconShow == false) 
			{
                this.ShowRelativeIcons();
			}

			if (this.OnUpdateCityStatsForPopupPanel != null)
			{
				// Shows pollution in thousandths as whole units; for example, 1.2345 gives
				// floor(1234.5) = 1234 and the text "1234 MT".
				int emissionNumber = Mathf.FloorToInt(this.PollutionPoints * 1000);
				string formatCityEmission = emissionNumber.ToString() + " MT";

				// Double division avoids integer truncation; for example, 2500 HP with
				// PopulationIconValue 1000 gives 2.5, which rounds up to 3 icons below.
				double populationImageCount = (double)this.CityHealthPoint / (double)WorldManager.Instance.GlobalTable.PopulationIconValue;

				int populationImageIntCount = Mathf.CeilToInt(Convert.ToSingle(populationImageCount));

				OnUpdateCityStatsForPopupPanel(formatCityEmission, populationImageIntCount,this);
			}
		}
		#endregion
		/// <summary>
		/// Runs once per OnUpdate tick; at zero it does nothing, and setting IsShelterBuilt is left
		/// to other code.
		/// </summary>
		private void _CheckShelterCountDown()
        {
            if (this.shelterCountDown > 0)
            {
                this.shelterCountDown--;
                //updateui
                SourceIcon sourceIcon = this.GetSourceIcon();
                if (sourceIcon != null)
                {
                    sourceIcon.UpdateShelterVFX(this.shelterCountDown);
                }
            }
        }

		/// <summary>
		/// Sums two weights from WorldManager, one chosen by the health ratio band and one by the
		/// absolute health band.
		/// </summary>
		public int GetShelterWeightPoints(){
            int weightPoint = 0;
            // The ratio is rounded to two decimals before the bands are tested; for example, 450
            // of 1000 gives 0.45, which is the mid band (above 0.4, at most 0.8).
            float hpPer = Mathf.Round((float)this.CityHealthPoint / (float)this.CityInitHealthPoint*100f)*0.01f;
            if (hpPer <= 0.4f)
            {
                weightPoint = WorldManager.Instance.shelterWeightForHPRatio_Low;
            }
            else if (hpPer <= 0.8f)
            {
                weightPoint = WorldManager.Instance.shelterWeightForHPRatio_Mid;
            }
            else
            {
                weightPoint = WorldManager.Instance.shelterWeightForHPRatio_High;
            }
            // In the same example, 450 HP falls in the mid absolute band (above 400, at most 800),
            // so the result is the mid ratio weight plus the mid value weight.
            if (this.CityHealthPoint <= 400)
            {
                weightPoint = weightPoint + WorldManager.Instance.shelterWeightForHPValue_Low;
            }
            else if (this.CityHealthPoint <= 800)
            {
                weightPoint = weightPoint + WorldManager.Instance.shelterWeightForHPValue_Mid;
            }
            else
            {
                weightPoint = weightPoint + WorldManager.Instance.shelterWeightForHPValue_High;
            }
            return weightPoint;
        }

		/// <summary>
		/// Callbacks are raised by other code; nothing in this class invokes this event.
		/// </summary>
		public void RegisterUpdateCopPopupPanel(onUpdateCopStats callback){
			OnUpdateCopPopupPanel+=callback;
		}
		/// <summary>
		/// The null check lets removal be called before any handler was added.
		/// </summary>
		public void UnRegisterUpdateCopPopupPanel(onUpdateCopStats callback){
			if(OnUpdateCopPopupPanel!=null)
				OnUpdateCopPopupPanel-=callback;
		}
		public void RegisterUpdateCityStatsForPopupPanel(onUpdateCarbonEmissionStats callback){
			OnUpdateCityStatsForPopupPanel+=callback;
		}

		public void UnRegisterUpdateCityStatsForPopupPanel(onUpdateCarbonEmissionStats callback){
			if(OnUpdateCityStatsForPopupPanel!=null)
				OnUpdateCityStatsForPopupPanel-=callback;
		}

        public bool IsCityFogFlashing { get{ return this._isCityFogFlashing;} }

        /// <summary>
        /// Switches the highlight fog on or off, and sends an Animator trigger only when the flash
        /// direction changes, so a trigger is not fired again every frame.
        /// </summary>
        public void OnFlashCityFog(bool isFlash, bool isIncrease)
		{
            // The highlight object is toggled only when the flashing state actually flips.
            if (this._isCityFogFlashing)
            {
                if (!isFlash)
                {
                    this.fogTransDictionary[(int)EFogType.FOG_HIGHLIGTH].gameObject.SetActive(false);
                }
            }
            else
            {
                if (isFlash)
                {
                    this.fogTransDictionary[(int)EFogType.FOG_HIGHLIGTH].gameObject.SetActive(true);
                }
            }
            if (isFlash)
            {
                if (isIncrease)
                {
                    // From the initial -1 or from decrease mode, switches to increase mode and
                    // fires "IncreaseFlash" once; repeated calls while already increasing do
                    // nothing.
                    if(this._FogIncreasing == -1 || this._FogIncreasing == 0)
                    {
                        this._FogIncreasing = 1;
                        this.fogTransDictionary[(int)EFogType.FOG_HIGHLIGTH].GetComponent<Animator>().SetTrigger("IncreaseFlash");
                    }
                }
                else
                {
                    if (this._FogIncreasing == -1 || this._FogIncreasing == 1)
                    {
                        this._FogIncreasing = 0;
                        this.fogTransDictionary[(int)EFogType.FOG_HIGHLIGTH].GetComponent<Animator>().SetTrigger("DecreaseFlash");
                    }
                }
            }

            // Recorded after the toggles above, because they compare against the previous value.
            this._isCityFogFlashing = isFlash;
		}

        /// <summary>
        /// Keeps the flashing highlight copy at the same scale as the fog being animated; has no
        /// effect when no flash is active.
        /// </summary>
        protected void _OnUpdateFogFlashScale(float tmpScale)
        {
            if (this._isCityFogFlashing)
            {
                this.fogTransDictionary[(int)EFogType.FOG_HIGHLIGTH].GetComponent<MeshRenderer>().material.SetFloat("scale", tmpScale);
            }
        }

		/// <summary>
		/// Called each frame by the HUD. It moves the shown value one speed × deltaTime step toward
		/// PollutionPoints and stops moving once it has reached or passed the target.
		/// </summary>
		public float GetHUDPollutionPointsOfCity()
		{
			if(this._isDestroyed)
			{
				return 0.0f;
			}

			// The sign of the speed must match the side of the target the value is on, which
			// prevents moving away from the target after pollution reverses.
			if((_tmpHUDCarbonEmissionSpeed > 0.0f && _currentHUDPollutionPoints < this.PollutionPoints) ||
				(_tmpHUDCarbonEmissionSpeed < 0.0f && _currentHUDPollutionPoints > this.PollutionPoints))
			{
				_currentHUDPollutionPoints += _tmpHUDCarbonEmissionSpeed * TimeManager.Instance.deltaTime;
			}

			return this._currentHUDPollutionPoints;
		}
		/// <summary>
		/// Fraction of the table's FinalPollution; it can exceed 1, and GetFogScale later clamps
		/// the scale.
		/// </summary>
		public float GetCityPollutionPercent(){
			return this.PollutionPoints / MaxPollutionPoints;
		}

        public void SetDataForDestroyedCity()
        {
        }

		/// <summary>
		/// Raw plus initial pollution, without Leo's reduction or auto-growth.
		/// </summary>
		public float LeoCanDecreasePollutionPoints{
			get{
				float totalValue = m_pollutionPoints + this.sourceTable.InitialPollution;
				return totalValue;
			}
		}
		/// <summary>
		/// Displayed pollution: zero once destroyed, and on a lost game's end the raw value alone.
		/// </summary>
		public float PollutionPoints {
			get {
				if (this._isDestroyed) {
					return 0f;
				}
                if(TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END && !WinLoseManager.Instance.IsWin)
                {
                    return this.m_pollutionPoints;
                }
				// For example, raw 0.2, initial 0.5, Leo reduction 0.3 and auto-growth 0.1 give
				// 0.5; a negative sum is clamped to 0.
				float value =
					this.m_pollutionPoints
					+ this.sourceTable.InitialPollution
					- this.LeoDecreasePollutionNumber
				    + this._autoGrowPollutionSum;
				value = value < 0f ? 0f : value;
				return value;
			}
			set {
				this.m_pollutionPoints = value;
			}
		}

        public void PlayGetCoint(float points)
        {
            this.StartCoroutine(this._PlayGetCointVfx(points));
        }

        IEnumerator _PlayGetCointVfx(float points)
        {
            bool reverse = false;
            if (points < 0)
            {
                reverse = true;
            }
            int vfxPoints = Mathf.FloorToInt(points/2.0f)*3;
            if (reverse)
            {
                vfxPoints *= -1;
            }
            while (vfxPoints > 0)
            {
                vfxPoints--;
                yield return null;
            }
        }

		/// <summary>
		/// Direct access to the raw component, with none of the adjustments PollutionPoints
		/// applies.
		/// </summary>
		public float RealPollutionPointsForSequence {
			get {
				return this.m_pollutionPoints;
			}
			set {
				this.m_pollutionPoints = value;
			}
		}
		/// <summary>
		/// The table's FinalPollution is the denominator of GetCityPollutionPercent.
		/// </summary>
		public float MaxPollutionPoints {
			get {
				return this.sourceTable.FinalPollution;
			}
		}

		/// <summary>
		/// Turns the pollution percentage into a 0–1 fog scale in three steps: a two-segment map, a
		/// window between the fog minimum and maximum, and truncation to three decimals.
		/// </summary>
		public float GetFogScale(){
            float scale = 0f;
			float percent = GetCityPollutionPercent ();
			float fogModifyPercent = WorldManager.Instance.fogModifyPercentage;
            // Percentages below fogModifyPercentage fill the first half of the scale and the rest
            // fill the second half; with a threshold of 0.4, 0.2 gives 0.25 and 0.7 gives (0.3 /
            // 0.6) × 0.5 + 0.5 = 0.75.
            if (percent < fogModifyPercent)
            {
                scale = (percent / fogModifyPercent) * 0.5f;
            }
            else
            {
                scale = ((percent - fogModifyPercent) / (1 - fogModifyPercent)) * 0.5f + 0.5f;
            }
            // Values at or below fogLevelMin give no fog; above it, the range is stretched to 0–1,
            // so with a min of 0.1 and max of 0.9, 0.75 becomes 0.8125.
            if (scale > WorldManager.Instance.fogLevelMin)
            {
                scale = Mathf.Clamp(scale, WorldManager.Instance.fogLevelMin, WorldManager.Instance.fogLevelMax);
                scale = (scale - WorldManager.Instance.fogLevelMin) / (WorldManager.Instance.fogLevelMax - WorldManager.Instance.fogLevelMin);
            }
            else
            {
                scale = 0f;
            }

            // Truncates to thousandths (0.8125 gives 0.812), which stops tiny changes from
            // starting a new fog animation in UpdateFogState.
            float n = 1000.0f;
            scale = Mathf.FloorToInt(scale * n) / n;
            return scale;
        }

        public Dictionary<long, GameObject> GetCityIconDictionary()
        {
            return this._cityIconDictionary;
        }

		/// <summary>
		/// Ignores a duplicate id and keeps the first object stored for it.
		/// </summary>
		public void InsertInCityIconDictionary(long iconId,GameObject obj)
		{
			if(!_cityIconDictionary.ContainsKey(iconId))
			{
                this._cityIconDictionary.Add(iconId, obj);
           	}
		}

		public void RemoveInCityIconDictionary(long iconId)
		{
			if(_cityIconDictionary.ContainsKey(iconId))
			{
                this._cityIconDictionary.Remove(iconId);
			}
		}

        /// <summary>
        /// Spawns a riot disaster at the city's position and marks the city; it returns true in
        /// every case.
        /// </summary>
        public bool GenerateRiot()
        {
			DisasterManager.Instance.CreateDisaster (EDisasterType.RIOT, this.transform.position,
				0, 1.0f, -1, -1, -1, 1f, 1.0f);
			this.RiotGenerated = true;
            return true;
        }

        public int BelongBlock
        {
            get
            {
                return this.sourceTable.BelongBlock;
            }
        }

		public float GetSourceAwarenessPoints(){
			return this.m_sourceAwarenessPoints;
		}

        /// <summary>
        /// Full-growth health: the cached base times (1 + PopulationGrowthTimes ×
        /// GrowingPrecentage), so 1000, 3 and 0.1 give 1300. GetShelterWeightPoints divides by this
        /// value.
        /// </summary>
        public long CityInitHealthPoint
        {
            get
            {
                if (this._cityInitialHealthPoint == 0)
                {
                    this._cityInitialHealthPoint = this.sourceTable.HealthPoint;
                }
                return (long)(this._cityInitialHealthPoint *
                    (1 + WorldManager.Instance.PopulationGrowthTimes
                    * this.sourceTable.GrowingPrecentage));
            }
        }

        public int CityVulnerableHealthPoint
        {
            get
            {
                return this.sourceTable.VulnerableHealthPoint;
            }
        }

        public bool GetIsDestroyed()
		{
		    return this._isDestroyed;
		}

		/// <summary>
		/// One-way switch: once destroyed, later calls return at once, so false cannot revive a
		/// city and true is not processed twice.
		/// </summary>
		public void SetIsDestroyed(bool isDestroyed)
		{
            if (this._isDestroyed)
            {
                return;
            }

            _isDestroyed = isDestroyed;

			// Destruction order: analytics, news, zero health, region updates, stopped emissions,
			// hidden visuals, HUD, rewards, scenario cleanup, then fading the city's disasters.
			if (isDestroyed)
			{
                // record city lost log when city remain is 20 and 10
                float cityRemain = WorldManager.Instance.GetAliveCityCount();

                // An analytics event is logged only at the remaining-city counts of 20 and 10; its
                // event type is offset from ScenarioMission_1 by the current scenario type.
                if (cityRemain == 20f || cityRemain == 10f) 
				{
					DataTrack.EDataTrackType trackType = (DataTrack.EDataTrackType)((int)DataTrack.EDataTrackType.ScenarioMission_1 + (int)ScenarioManager.Instance.CurrentScenarioType);
					Dictionary<DataTrack.EDataTrackType,object> trackTypeParameters = new Dictionary<DataTrack.EDataTrackType, object>();
					trackTypeParameters.Add (DataTrack.EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString ());
					trackTypeParameters.Add (DataTrack.EDataTrackType.ScenarioEvent, "CityRemain" + cityRemain.ToString ());
					DataTrack.DataTrackManager.Instance.SetEventLog (trackType, trackTypeParameters);
				}

                int belongRegionId = this.GetBelongRegionId();

                // An extra world-area news item is added only when the Leo character's current
                // city is this one.
                if (WorldManager.Instance.PM_GetLeoCurrentCityId() == this.m_sourceId)
                {
                    string loc_id = "LOC_City_" + this.m_sourceId.ToString();
                    List<string> locList = new List<string>();
                    locList.Add(loc_id);

                    WorldManager.Instance.AddToTopNewsList(belongRegionId, locList, ENewsType.D, ENamePosition.NONE, ELocType.FOUNDATION_DISAPPEAR, ENewsArea.WORLD, TimeManager.Instance.GameTime);
                }

                List<RegionCityStatic> regionCityList = StaticDataManager.Instance.Filter<RegionCityStatic>((obj) => { return obj.Id == this.m_sourceId; });

                string city_id = "LOC_City_" + this.m_sourceId.ToString();
                List<string> cityList = new List<string>();
                cityList.Add(city_id);


                WorldManager.Instance.AddToTopNewsList(belongRegionId, cityList, ENewsType.C, ENamePosition.FRONT, ELocType.CITY_DESTROYED, ENewsArea.REGION, TimeManager.Instance.GameTime);


				// Health is forced to zero, because destruction may come from a countdown rather
				// than from damage.
				this.m_cityHealthPoint=0;

				// The region checks whether it is now dead and updates its points after this
				// source is gone.
				Region belongedRegion = WorldManager.Instance.GetRegionDictionary()[this.sourceTable.BelongRegion];
                belongedRegion.CheckIfDead();
                belongedRegion.UpdateCCSPointsAfterSourceDead(this.m_sourceId);

				this.pollutionBehaviour.StopAllEmitPollution ();

				// disable city
				MeshRenderer sourceMeshRenderer = base.GetComponent<MeshRenderer>();
				if (sourceMeshRenderer != null) {
					sourceMeshRenderer.enabled = false;
				}

				if (this._co2EffectBehaviour != null
				    && this._co2EffectBehaviour.CO2VFX != null
				    && this._co2EffectBehaviour.CO2VFX.gameObject != null) {
					this._co2EffectBehaviour.CO2VFX.gameObject.SetActive(false);
				}

				// Assumes the billboard panel exists and holds an icon for this id, because the
				// dictionary is indexed directly.
				Panel_SourceBillboard panel = UIManager.Instance.GetPanel (UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
				SourceIcon sourceIcon=panel.GetSourceIconDic [this.m_sourceId];

                sourceIcon.OnCreateCityDestroyVFX();
                _UpdatePollutionVisualEffects();
				Panel_InGameHUD panelInGame = UIManager.Instance.GetPanel (UIPanelType.InGame_HUD) as Panel_InGameHUD;
				panelInGame.AddCityDestroyDisplay (this.m_sourceId);
				this.OnChangeGlobalAwareness ();
                this.BelongedRegion.RemoveShelterCity(this.m_sourceId);
				//manual create coins
				WorldManager.Instance.ManuallyCreateCoin(this.GetBelongRegionId(),this.sourceTable.DestroyCurrency, this.m_sourceId);
				//manual create bubble
				if (SkillMapManager.Instance.IsRetrieveDisasterTokenByDestroyCity ()) {
					WorldManager.Instance.ManuallyCreateBubble(this.m_sourceId, this.sourceTable.DestroyToken);
				}

                //Kill followers
                if (WorldManager.Instance is WorldManager_Scenario4) 
				{
					(WorldManager.Instance as WorldManager_Scenario4).RemoveCityFollower (this.m_sourceId);
				}

                // Walks backwards so RemoveAt does not shift indices that have not been visited
                // yet; ids whose disasters no longer exist are still removed.
                for (int i = this.CityDisasterList.Count - 1; i >= 0; i--)
                {
                    if (DisasterManager.Instance.GetDisasterByUniqueId(this.CityDisasterList[i]))
                    {
                        DisasterManager.Instance.GetDisasterByUniqueId(this.CityDisasterList[i]).FadeDisaster();
                    }
                    this.CityDisasterList.RemoveAt(i);
                }
			}
		}

        /// <summary>
        /// Coroutine that destroys the city after a number of seconds. It stops waiting early if
        /// the city is already destroyed, and always ends by calling SetIsDestroyed and recording
        /// the disaster type.
        /// </summary>
        public IEnumerator DestroyCityCountDown(float seconds,EDisasterType disaster)
        {
            // Uses the saved _destroyCountDown, so a countdown that resumes after loading needs
            // only the seconds that remained.
            while (this._destroyCountDown < seconds)
            {
                if (this._isDestroyed)
                {
                    break;
                }
                // Advances on Unity's frame time, not on TimeManager.
                this._destroyCountDown += Time.deltaTime;
                yield return null;
            }
            // When the city was already destroyed, this call does nothing, but the final disaster
            // type below is still overwritten.
            this.SetIsDestroyed(true);
            finalDisasterType = disaster;
        }

        /// <summary>
        /// Starts the shelter timer at the global build time in OnUpdate ticks; the icon animation
        /// and top-news entry happen only when a source icon is found.
        /// </summary>
        public void StartCountDownForShelter()
        {
			this.shelterCountDown = WorldManager.Instance.GlobalTable.ShelterBuildTime;
            SourceIcon sourceIcon = this.GetSourceIcon();
            if (sourceIcon != null)
            {
                sourceIcon.StartBuildShelter();
                this.AddStartBuildShelterToTopNews();
            }
        }

        /// <summary>
        /// Cancels the build by zeroing the timer, so _CheckShelterCountDown stops counting at
        /// once.
        /// </summary>
        public void StopCountDownForShelter()
        {
            this.shelterCountDown = 0;
            SourceIcon sourceIcon = this.GetSourceIcon();
            if (sourceIcon != null)
            {
                sourceIcon.StopBuildShelter();
            }
        }

        /// <summary>
        /// Returns null when the billboard panel is missing; with the panel present, a missing id
        /// throws from the dictionary lookup.
        /// </summary>
        public SourceIcon GetSourceIcon()
        {
            Panel_SourceBillboard panel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            SourceIcon sourceIcon = null;
            if (panel != null)
            {
				sourceIcon = panel.GetSourceIconDic[this.m_sourceId];
            }
            return sourceIcon;
        }

        /// <summary>
        /// Adds a shelter-start headline for this city to both news areas.
        /// </summary>
        private void AddStartBuildShelterToTopNews()
        {
            int belongRegionId = GetBelongRegionId();

            string locId = "LOC_City_" + this.m_sourceId.ToString();

            List<string> cityList = new List<string>();
            cityList.Add(locId);

            WorldManager.Instance.AddToTopNewsList(belongRegionId, cityList, ENewsType.A, ENamePosition.FRONT, ELocType.SHELTER, ENewsArea.BOTH, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Hook for subclasses, called near the end of destruction.
        /// </summary>
        protected virtual void OnChangeGlobalAwareness()
        {
            
        }
		/// <summary>
		/// Hook for subclasses, called on each OnUpdate tick after the destruction check.
		/// </summary>
		protected virtual void _AutoGrowPollution(){
		}

		public int GetBelongRegionId()
		{
			return this.sourceTable.BelongRegion;
		}

		/// <summary>
		/// Reads the fog prefab's mesh and logs an error when it has none; fogPrefab must be set
		/// before this call.
		/// </summary>
		public void InitFogMeshVerticeDistance(){
			//calculate the distance of the center and the vertice
			Mesh mesh = this.fogPrefab.GetComponent<MeshFilter>().mesh;
			if (mesh != null) {
				Vector3[] vertices = mesh.vertices;
				Vector3 origin = Vector3.zero;
				this.MaxFogVerticeDistance = 0;
				foreach (Vector3 vertice in vertices) {
					// Squared lengths are compared and stored, so the property holds the square of
					// the farthest vertex's distance from the origin.
					float distance = (vertice - origin).sqrMagnitude;
					if (this.MaxFogVerticeDistance < distance) {
						this.MaxFogVerticeDistance = distance;
					}
				}
			} else {
				Debug.LogErrorFormat ("Can't find the fog mesh of source{0}", this.m_sourceId);
			}
		}
		/// <summary>
		/// Called each tick: when the fog scale computed from pollution differs from a fog's
		/// target, sets a new target and a speed chosen to reach it over a fixed duration.
		/// </summary>
		public void UpdateFogState(){
			float scale = GetFogScale();
			List<EFogType> typeKeys = new List<EFogType>();
			// One key per fog index, built from the list length, so this depends on the lists
			// having been sized by ResetFogStats or Deserialize.
			for (int i = 0; i < _lastFogScaleDictionary.Count; ++i) {
				typeKeys.Add((EFogType)i);
			}
			for (int i = 0; i < typeKeys.Count; ++i) {
				if (typeKeys [i] == EFogType.FOG_HIGHLIGTH)
					continue;
				// The truncation in GetFogScale makes this exact float comparison stable between
				// ticks.
				if (scale != _lastFogScaleDictionary[(int)typeKeys[i]])
				{
					float timeDebug = 0f;
					if (typeKeys[i] == EFogType.FOG_POLLUTION_CURRENT)
					{
						// The main fog uses the region's CoinPopupTurns as its duration while it
						// is positive, the city stands, and Leo is not acting on it; otherwise it
						// uses the global fog speed.
						if(this._belongedRegion.CoinPopupTurns > 0f && 
							!this.GetIsDestroyed() &&
							!CharacterManager.Instance.Leo.IsLeoTakeEffectOnCity(this.m_sourceId))
						{
							timeDebug = this._belongedRegion.CoinPopupTurns;
						}
						else
						{
							timeDebug = WorldManager.Instance.m_fogScaleSpeed;
						}

						// The HUD figure gets a matching rate; for example, a gap of 0.3 over a
						// duration of 2 gives 0.15 per unit of time.
						_tmpHUDCarbonEmissionSpeed = (this.PollutionPoints - _currentHUDPollutionPoints) / timeDebug;
					}
					else if (typeKeys[i] == EFogType.FOG_HINT)
					{
						timeDebug = WorldManager.Instance.hintFogExpansionTime;
					}
					else
					{
						continue;
					}

					// Speed = distance from the shown scale to the new target, divided by the
					// duration; for example, 0.4 to 0.6 over 2 gives 0.1. Fog types other than
					// main and hint were skipped above.
					_tmpFogScaleSpeedDictionary[(int)typeKeys[i]] = (scale - _tmpFogScaleValueDictionary[(int)typeKeys[i]]) / timeDebug;

					// The target is stored last, so the speed above is measured from the value
					// shown now.
					_lastFogScaleDictionary[(int)typeKeys[i]] = scale;
				}
			}
		}

		/// <summary>
		/// Show the fog level with no animation. Call this function in combo.
		/// </summary>
		/// <param name="carbonEmission">Carbon emission.</param>
		public void OnExpandFogManuallyForCombo(float carbonEmission){
			// Any exception is caught and logged, so a failure in the combo path cannot stop the
			// caller.
			try
			{
				// Works out each fog's jump from its old target to the new scale, then applies the
				// same jump to the shown value at once.
				float scale = GetFogScale();
				List<EFogType> typeKeys = new List<EFogType>();
				for (int i = 0; i < _lastFogScaleDictionary.Count; ++i) {
					typeKeys.Add((EFogType)i);
				}
				Dictionary<EFogType,float> tmpSpeedDictionary = new Dictionary<EFogType, float>();
				for (int i = 0; i < typeKeys.Count; ++i) {
					if (typeKeys [i] == EFogType.FOG_HIGHLIGTH)
						continue;
					if (scale != _lastFogScaleDictionary[(int)typeKeys[i]])
					{
						// The stored amount is a whole jump, not a rate; for example, a target
						// moving from 0.3 to 0.5 stores 0.2.
						tmpSpeedDictionary.Add(typeKeys[i], scale - _lastFogScaleDictionary[(int)typeKeys[i]]);

						// The target is updated in the same pass, so _OnUpdateFogScale sees the
						// fog already at its target and does not animate it again.
						_lastFogScaleDictionary[(int)typeKeys[i]] = scale;
					}
				}
				
				// The error logs report a missing index, but execution continues, and the indexing
				// that follows can throw into the outer catch.
				foreach (KeyValuePair<EFogType,float> keyValue in tmpSpeedDictionary)
				{
					EFogType type = keyValue.Key;
					if (keyValue.Key == EFogType.FOG_HIGHLIGTH)
					{
						continue;
					}

					if ((int)type >= fogTransDictionary.Count) {
						Debug.LogErrorFormat ("fogTransDictionary didn't contain {0} in {1}", type.ToString (), this.m_sourceId);
					}
					Transform fog = fogTransDictionary[(int)type];
					MeshRenderer fogRender = fog.GetComponent<MeshRenderer>();

					if (fogRender != null)
					{
						Material material = fogRender.material;

						if (material != null)
						{
							if ((int)type >= _tmpFogScaleValueDictionary.Count) {
								Debug.LogErrorFormat ("_tmpFogScaleValueDictionary didn't contain {0} in city {1}", type.ToString(), this.m_sourceId);
							}
							if (!tmpSpeedDictionary.ContainsKey (type)) {
								Debug.LogErrorFormat ("tmpSpeedDictionary didn't contain {0} in city {1}", type.ToString(), this.m_sourceId);
							}
							// For example, shown 0.3 plus a jump of 0.2 gives 0.5; this lands on
							// the target only if the shown value already equaled the old target.
							float tmpScale = _tmpFogScaleValueDictionary [(int)type] + tmpSpeedDictionary[type];
							_tmpFogScaleValueDictionary[(int)type] = tmpScale;
							material.SetFloat("scale", tmpScale);
							if (type == EFogType.FOG_POLLUTION_CURRENT) {
								_SetFogScaleLevel(tmpScale, material);
							}
							if (type == EFogType.FOG_POLLUTION_CURRENT) {
								_OnUpdateFogFlashScale(tmpScale);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogError(string.Empty + e.ToString());
			}
		}

		/// <summary>
		/// Runs each tick. The CO2 effect is updated only after the region has learned its
		/// pollution ability, and the fog targets are always refreshed.
		/// </summary>
		protected virtual void _UpdatePollutionVisualEffects()
        {
            if (this._belongedRegion.IsPollutionAbilityLearned)
            {
                this._co2EffectBehaviour.OnUpdatePerPeriod((int)this.PollutionPoints);
            }
            UpdateFogState();
        }

		/// <summary>
		/// Plays the bubble explosion on this city's CO2 effect when an icon reaches a harbor in
		/// the same region.
		/// </summary>
		protected void _OnIconArrivedHarbor(object sender, IconArivedHarborEventArgs args)
        {
			if((args.regionId == this.GetBelongRegionId())&&(_co2EffectBehaviour != null)
						&&(_co2EffectBehaviour.CO2VFX != null))
            {
				_co2EffectBehaviour.CO2VFX.PlayBubbleExplosionVFX(true);
            }
        }
		/// <summary>
		/// Health at or below zero is normalized to zero and passed to SetIsDestroyed, whose guard
		/// keeps it from running twice.
		/// </summary>
		protected void _CheckIsDestroyed()
        {
			if (this.m_cityHealthPoint <= 0) {
				this.m_cityHealthPoint = 0;
				this.SetIsDestroyed(true);
			}
		}

		#region Disaster damage
		/// <summary>
		/// Creates a world-space canvas under the city once, to parent the floating damage numbers;
		/// repeated calls do nothing.
		/// </summary>
		protected void CreateDisasterDamageInfoRoot()
        {
            if (this._tfDamageInfoRoot != null)
            {
                return;
            }

            // The first transform is replaced by the canvas's RectTransform, because adding a
            // Canvas gives the object a RectTransform.
            this._tfDamageInfoRoot = new GameObject().transform;
            Canvas canvas = this._tfDamageInfoRoot.gameObject.AddComponent<Canvas>();
            canvas.sortingOrder = 3;
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1.0f, 1.0f);
            this._tfDamageInfoRoot = canvas.transform;
            this._tfDamageInfoRoot.transform.SetParent(this.transform, false);
            this._tfDamageInfoRoot.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Sets the local scale to the inverse of the parent's world scale, so the canvas
            // appears at unit size; a parent scale of 2 gives 0.5. A zero component would divide
            // by zero.
            Vector3 scale = this._tfDamageInfoRoot.transform.parent.lossyScale;
            scale.x = 1.0f / scale.x;
            scale.y = 1.0f / scale.y;
            scale.z = 1.0f / scale.z;
            this._tfDamageInfoRoot.transform.localScale = scale;
        }

        /// <summary>
        /// Pools damage labels: reuses the first inactive child, or builds and configures a new
        /// one. CreateDisasterDamageInfoRoot must have run first.
        /// </summary>
        protected DisasterDamageInfo _CreateDisasterDamageInfo()
        {
            DisasterDamageInfo tfInfo = null;
            // Reused labels are reactivated and reset, so they keep the motion settings assigned
            // when they were first created.
            for (int i = 0; i < this._tfDamageInfoRoot.childCount; ++i)
            {
                Transform child = this._tfDamageInfoRoot.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    tfInfo = child.GetComponent<DisasterDamageInfo>();
                    tfInfo.gameObject.SetActive(true);
                    tfInfo.Reset();
                    break;
                }
            }

            // New labels are named by their child index at creation and take fixed rise, stay and
            // fade parameters.
            if (tfInfo == null)
            {
                Transform tfInfoNew = new GameObject().transform;
                tfInfoNew.name = string.Format("DamageInfo-{0}", this._tfDamageInfoRoot.childCount.ToString());
				tfInfoNew.SetParent(this._tfDamageInfoRoot, false);
				tfInfoNew.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
                tfInfo = tfInfoNew.gameObject.AddComponent<DisasterDamageInfo>();

                tfInfo.beginY = 0.0f;
				tfInfo.endY = 16.0f;
                tfInfo.raiseSpeed = 3.0f;
                tfInfo.stayTime = 1.0f;
                tfInfo.beginAlpha = 1.0f;
                tfInfo.endAlpha = 0.2f;
                tfInfo.fadeSpeed = 2.0f;

                tfInfo.Reset();
            }
            return tfInfo;
        }

        /// <summary>
        /// Hides every pooled label, which makes all of them available for reuse.
        /// </summary>
        public void ResetDisasterDamageInfos()
        {
            for (int i = 0; i < this._tfDamageInfoRoot.childCount; ++i)
            {
                Transform child = this._tfDamageInfoRoot.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// Shows a randomized number near the real loss, with a minimum of 1.
		/// </summary>
		public void DisplayDisasterDamageInfo(long killed)
        {
            long damage = 0;

            // Below 500, adds an integer offset; Range(-20, 20) excludes the upper bound, so 100
            // killed shows 80 to 119.
            if (killed < 500)
            {
                damage = killed + UnityEngine.Random.Range(-20, 20);
                damage = damage < 1 ? 1 : damage;
            }
            else
            {
                // From 500 up, scales by up to 3% either way, so 1000 shows roughly 970 to 1030.
                damage = (long)(killed * (1.0f + UnityEngine.Random.Range(-0.03f, 0.03f)));
                damage = damage < 1 ? 1 : damage;
            }
            DisasterDamageInfo damageInfo = this._CreateDisasterDamageInfo();
            damageInfo.PlayDamage(damage);
        }

		/// <summary>伤害的方式</summary>
		/// <returns>The real damage.</returns>
		/// <param name="damage">Damage.</param>
		/// <param name="type">Type.</param>
		public long GetRealDamage(long damage, EDisasterType type)
        {
            // Applies the shelter reduction for sheltered disaster types, then caps the result at
            // the remaining health.
            long realDamage = damage;
            if (DisasterManager.Instance.IsShelteredDisasterType(type))
            {
                float shelterModify = this._belongedRegion.GetShelterModify();
					// The global and regional reductions are added together; for example, 1000
					// damage with 0.3 and 0.1 gives 600.
					realDamage = (long)((double)damage * (1.0f - WorldManager.Instance.GlobalTable.ShelterReducePercentage - shelterModify));
            }
            // Capping at the remaining health means a city with 400 HP hit for 600 reports 400.
            if (this.m_cityHealthPoint - realDamage < 0)
            {
                realDamage = this.m_cityHealthPoint;
            }
            return realDamage;
        }

        /// <summary>
        /// Applies damage and its side effects: awareness, the damage event, the riot flag, icon
        /// dimming, sequence tracking and the final disaster type. It returns the damage actually
        /// dealt.
        /// </summary>
        public long ApplyDisasterDamage(long damage, EDisasterType type, int sequenceId = -1, float equipAffect_awarness = 0f)
        {
            // The shelter reduction and the cap come from GetRealDamage.
            long realDamage = this.GetRealDamage(damage, type);

            // Clamps at zero; destruction itself is left to _CheckIsDestroyed on the next
            // OnUpdate.
            this.m_cityHealthPoint = this.m_cityHealthPoint - realDamage < 0 ? 0 : this.m_cityHealthPoint - realDamage;

            // Awareness changes only when some damage was dealt. The own region gains Awareness ×
            // damage plus the table's increase, and every region, this one included, gains the
            // global increase.
            if (realDamage > 0.0f)
            {
                this.BelongedRegion.UpdateDisasterAwarenessPoints(this.sourceTable.Awareness * realDamage);

                
                // Expects at least one disaster row for this type and the current game phase; only
                // the first match is used, and an empty result throws.
                List<DisasterTableStatic> disasterTableList = StaticDataManager.Instance.Filter<DisasterTableStatic>((table) => 
                {
                    return table.DisasterId == (int)type && table.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase;
                });


                DisasterTableStatic disasterTable = disasterTableList[0];
                this.BelongedRegion.UpdateDisasterAwarenessPoints(disasterTable.IncreaseAwareness * (1 + equipAffect_awarness));
                var ie = WorldManager.Instance.GetRegionDictionary().Values.GetEnumerator();

                while (ie.MoveNext())
                {
                    ie.Current.UpdateDisasterAwarenessPoints(disasterTable.IncreaseAwarenessGlobal * (1 + equipAffect_awarness));
                }
            }

			// The event is sent even for zero damage, carrying the health after the hit.
			EventManager.Instance.DispatchEvent(new DisasterDamageEventArgs (type, this.m_sourceId, (int)this.m_cityHealthPoint, _belongedRegion.regionId));
            if (type == EDisasterType.RIOT)
            {
                this.HumanConflictInfluenced = true;
            }

            // Any hit, even zero damage, restarts the two-unit wait before OnUpdate restores the
            // icon.
            this._LastDamageTime = TimeManager.Instance.gameTime;

            if (this._relativeIconShow)
            {
                this.HideRelativeIcons();
            }

            if (realDamage > 0.0f)
            {
                // The city is recorded against the sequence only for real damage and only when the
                // id exists; the default -1 relies on the dictionary not holding that key.
                if (DisasterSequenceManager.Instance.sequenceGeneralDataDic.ContainsKey(sequenceId))
                {
                    DisasterSequenceManager.Instance.sequenceGeneralDataDic[sequenceId].InsertSequenceDamangedCities(this.m_sourceId);
                }
            }

            // A tsunami records its type even when the city survives; a fatal riot is recorded as
            // war.
            if (this.CityHealthPoint <= 0 || type == EDisasterType.TSUNAMI)
            {
                if (type == EDisasterType.RIOT)
                {
                    type = EDisasterType.WAR;
                }
                this.FinalDisasterType = type;
            }

            return realDamage;
        }

        /// <summary>
        /// Dims the city's billboard icon to the configured alpha; when the panel is missing, it
        /// returns without changing the flag.
        /// </summary>
        public void HideRelativeIcons()
        {
            Panel_SourceBillboard panel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            if(panel ==null)
            {
                return;
            }
            SourceIcon sourceIcon = panel.GetSourceIcon(this.m_sourceId);
            sourceIcon.gameObject.GetComponent<CanvasGroup>().alpha 
                = WorldManager.Instance.DisasterAffectCityAlpha;
            this._relativeIconShow = false;
            
        }

        /// <summary>
        /// Restores full opacity; unlike HideRelativeIcons, this needs the billboard panel to
        /// exist.
        /// </summary>
        public void ShowRelativeIcons()
        {
            Panel_SourceBillboard panel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            SourceIcon sourceIcon = panel.GetSourceIcon(this.m_sourceId);
            sourceIcon.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
            this._relativeIconShow = true;
        }

        #endregion

        #region fog
        /// <summary>
        /// Null entries are skipped, so this can run on a partly built list.
        /// </summary>
        public void HideAllCityFogs()
        {
            for (int i = 0; i < this.fogTransDictionary.Count; ++i)
            {
                if (this.fogTransDictionary[i] != null)
                    this.fogTransDictionary[i].gameObject.SetActive(false);
            }
        }

        #endregion

        #region fog sample
        #region private method
        /// <summary>
        /// Blends between two colors through their midpoint, with the midpoint placed at 1 -
        /// pointTmp0 along mark.
        /// </summary>
        protected Color _GetPivotLerpColor(float mark, Color colorTmp0, Color colorTmp1, float pointTmp0)
        {
            Color tmpColor;
            Color pivotColor = (colorTmp0 + colorTmp1) / 2.0f;

            // For example, pointTmp0 = 0.3 puts the midpoint at 0.7, so mark 0.35 becomes 0.5 and
            // gives a color halfway between colorTmp0 and the midpoint.
            pointTmp0 = 1.0f - pointTmp0;

            if (mark < pointTmp0)
            {
                mark /= pointTmp0;
                tmpColor = Color.Lerp(colorTmp0, pivotColor, mark);
            }
            else
            {
                mark = (mark - pointTmp0) / (1.0f - pointTmp0);
                tmpColor = Color.Lerp(pivotColor, colorTmp1, mark);
            }
            return tmpColor;
        }

        /// <summary>
        /// Bakes a 4 × 16 color table into the material's sampleColor array; row j stores its 16
        /// entries at j × 16 + i.
        /// </summary>
        protected void _SetupFogSampleColor(Material material)
        {
            // Each row blends through more anchor colors than the one before: row 0 uses only the
            // first segment, and row 3 walks all four, from colorAnchor4 to colorAnchor0.
            int resolution = 16;
            int layer = 4;  // 0:enter,1:keep,2:gray,3:no dynamic
            Color[] colorSampleGroup = new Color[layer * resolution];

            float pointAnchor1 = material.GetFloat("pointAnchor1");
            float pointAnchor2 = material.GetFloat("pointAnchor2");
            float pointAnchor3 = material.GetFloat("pointAnchor3");
            float pointAnchor4 = material.GetFloat("pointAnchor4");

            float pointPivot0 = material.GetFloat("pointPivot0");
            float pointPivot1 = material.GetFloat("pointPivot1");
            float pointPivot2 = material.GetFloat("pointPivot2");
            float pointPivot3 = material.GetFloat("pointPivot3");

            Color colorAnchor0 = material.GetColor("colorAnchor0");
            Color colorAnchor1 = material.GetColor("colorAnchor1");
            Color colorAnchor2 = material.GetColor("colorAnchor2");
            Color colorAnchor3 = material.GetColor("colorAnchor3");
            Color colorAnchor4 = material.GetColor("colorAnchor4");

            //0.Enter padding
            //1.shade padding
            //outAlpha,outColor

            for (int j = 0; j < layer; ++j)
            {
                for (int i = 0; i < resolution; ++i)
                {
                    // Positions run evenly from 0 to 1 over the 16 samples, so i = 15 gives 1.
                    float mark = i / (resolution - 1.0f);

                    Color tmpColor;
                    // Before blending, each segment shifts mark by its own anchor threshold (1 -
                    // pointAnchor), so each blend starts near zero at the start of its segment.
                    if (j == 0)
                    {
                        mark -= (1.0f - pointAnchor4);
                        tmpColor = _GetPivotLerpColor(mark, colorAnchor4, colorAnchor3, pointPivot3);
                    }
                    else if (j == 1)
                    {
                        if (mark < (1.0f - pointAnchor3))
                        {
                            mark -= (1.0f - pointAnchor4);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor4, colorAnchor3, pointPivot3);
                        }
                        else
                        {
                            mark -= (1.0f - pointAnchor3);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor3, colorAnchor2, pointPivot2);
                        }
                    }
                    else if (j == 2)
                    {
                        if (mark < (1.0f - pointAnchor3))
                        {
                            mark -= (1.0f - pointAnchor4);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor4, colorAnchor3, pointPivot3);
                        }
                        else if (mark < (1.0f - pointAnchor2))
                        {
                            mark -= (1.0f - pointAnchor3);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor3, colorAnchor2, pointPivot2);
                        }
                        else
                        {
                            mark -= (1.0f - pointAnchor2);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor2, colorAnchor1, pointPivot1);
                        }
                    }
                    else
                    {
                        if (mark < (1.0f - pointAnchor3))
                        {
                            mark -= (1.0f - pointAnchor4);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor4, colorAnchor3, pointPivot3);
                        }
                        else if (mark < (1.0f - pointAnchor2))
                        {
                            mark -= (1.0f - pointAnchor3);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor3, colorAnchor2, pointPivot2);
                        }
                        else if (mark < (1.0f - pointAnchor1))
                        {
                            mark -= (1.0f - pointAnchor2);
                            tmpColor = _GetPivotLerpColor(mark, colorAnchor2, colorAnchor1, pointPivot1);
                        }
                        else
                        {
                            mark -= (1.0f - pointAnchor1);

                            tmpColor = _GetPivotLerpColor(mark, colorAnchor1, colorAnchor0, pointPivot0);
                        }
                    }
                    colorSampleGroup[j * resolution + i] = tmpColor;
                }
            }
            // Written once per material; _refreshFogStats guards the call with the isSampled flag.
            material.SetColorArray("sampleColor", colorSampleGroup);
        }
        #endregion

        /// <summary>
        /// Applies state to every fog object: destroyed cities hide all fogs; otherwise the gray
        /// look is set, and isReset snaps to the current scale, while a load restores the saved
        /// shown scale.
        /// </summary>
        protected virtual void _refreshFogStats(bool isReset, bool isFogGray, bool isDestroyed)
		{
			if (isDestroyed)
			{
				HideAllCityFogs();
				return;
			}

			for (int i = 0; i < this.fogTransDictionary.Count; ++i)
			{
				// Every fog is activated first; the hint and highlight copies are hidden again at
				// the end of the loop when they have nothing to show.
				this.fogTransDictionary[i].gameObject.SetActive(true);

				float scale = GetFogScale();

				// The same GetFogScale value is used for every index, so a reset leaves all fogs
				// with the same target.
				if (isReset) 
				{
					_lastFogScaleDictionary[i] = scale;
				}

				Transform fog = fogTransDictionary[i];

				MeshRenderer fogRender = fog.GetComponent<MeshRenderer>();

				if (fogRender != null)
				{
					Material material = fogRender.material;

					if (material != null)
					{
						// Only the main fog's material takes the gray setting and the baked sample
						// colors.
						if (i == (int)EFogType.FOG_POLLUTION_CURRENT)
						{
							if (isFogGray)
							{
								material.SetFloat("outAlpha", 0.8f);
								material.SetInt("isFogGray", 1);
							}
							else
							{
								material.SetFloat("outAlpha", 0.55f);
								material.SetInt("isFogGray", 0);
							}
							// The sample table is built only on a reset and only once per material
							// instance.
							if (isReset && material.GetInt("isSampled") == 0)
							{
								_SetupFogSampleColor(material);
								material.SetInt("isSampled",1);
							}
						}

						// On a reset the shown value is snapped to the target; otherwise the shown
						// value saved before is written back to the material.
						if (isReset)
						{
							material.SetFloat("scale", scale);
							if (i == (int)EFogType.FOG_POLLUTION_CURRENT)
							{
								_SetFogScaleLevel(scale, material);
							}
							_tmpFogScaleValueDictionary[i] = scale;
						}
						else
						{
							material.SetFloat("scale", _tmpFogScaleValueDictionary[i]);
							if (i == (int)EFogType.FOG_POLLUTION_CURRENT)
							{
								_SetFogScaleLevel(_tmpFogScaleValueDictionary[i], material);
							}
						}
					}
				}

				// The hint and highlight copies stay visible only while they have a nonzero scale
				// that has not yet reached its target.
				if (i == (int)EFogType.FOG_HIGHLIGTH || i == (int)EFogType.FOG_HINT)
				{
					if ((_tmpFogScaleValueDictionary[i]== 0f)||(_tmpFogScaleValueDictionary[i] == _lastFogScaleDictionary[i]))
					{
						fogTransDictionary[i].gameObject.SetActive(false);
					}
                    else
                    {
						fogTransDictionary [i].gameObject.SetActive (true);
                    }

				}
			}

		}
        #endregion

		/// <summary>
		/// Replaces the fog list with the given node and two copies of it placed under the same
		/// parent; both copies start hidden and get fresh material instances.
		/// </summary>
		public void InitFogTransform(Transform node)
		{
			this.fogTransDictionary.Clear ();
			this.fogTransDictionary.Add (node);

            // The copy made first gets the highlight material, the Animator and the "_highlight"
            // suffix; it is added to the list last.
            GameObject hintFog = GameObject.Instantiate(node.gameObject);
			StringBuilder hintName = new StringBuilder(node.name);
			hintFog.name = hintName.Append ("_highlight").ToString();
			hintFog.transform.SetParent (node.parent);
			hintFog.AddComponent<Animator> ().runtimeAnimatorController = WorldManager.Instance.highlightFogAnimator;
			hintFog.tag=WorldManager.Instance.tag_animator;
			hintFog.SetActive (false);
			hintFog.transform.GetComponent<MeshRenderer> ().material = new Material (Assets.Script.Manager.WorldManager.Instance.highlightFogMaterial);

            GameObject currentFog = GameObject.Instantiate(node.gameObject);
            // The builder already holds the "_highlight" name, so Replace gives the node name plus
            // "_hint".
            currentFog.name = hintName.Replace("_highlight", "_hint").ToString();
			currentFog.transform.SetParent (node.parent);
			currentFog.SetActive (false);
			currentFog.transform.GetComponent<MeshRenderer> ().material = new Material (Assets.Script.Manager.WorldManager.Instance.hintFogMaterial);

			// The final order is original, hint copy, highlight copy; ResetFogStats must run after
			// this to size the per-fog lists.
			fogTransDictionary.Add (currentFog.transform);
			fogTransDictionary.Add (hintFog.transform);
		}

        #region ISerializableData

        /// <summary>
        /// Save keys are these members' integer positions written as text, so inserting or
        /// reordering members changes the keys that older saves use.
        /// </summary>
        private enum SaveLoadItem
        {
            SOURCEAWARENESSPOINTS,
            ISDESTROYED,
            RIOTGENERATED,
            DISASTERPOINTSTAGE,
            DISASTERPOINTSTAGETIME,
            POLLUTIONPOINTS,
            LEODECREASEPOLLUTINNUMBER,
            CITYHEALTHPOINT,
            DAMAGEDTIMELEFT,
            HUMANCONFLICTINFLUENCED,
            HUMANCONFLICTLIST,
            CO2EFFECTBEHAVIOUR,
           
            LASTROUNDPOLLUTIONPOINTS,

            AUTOGROWPOLLUTIONSUM,
            SHELTERCOUNTDOWN,
            ISSHELTERBUILT,
            FINALDISASTERTYPE,
            LASTFOGSCALELIST,
            TEMPFOGSCALEVALUELIST,
            TEMPFOGSCALESPEEDLIST,
			CITYEVENTTYPELIST,
            DESTROYCOUNTDOWN
        }

        /// <summary>
        /// Converts an item to its ordinal string; for example, the first member becomes "0".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }
        /// <summary>
        /// Writes the city state as a key/value map. The fog lists are stored as K/V pairs by
        /// index, and all their values are saved as zero once the city is destroyed.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var result = new Dictionary<string, object>();

            result[this.T(SaveLoadItem.SOURCEAWARENESSPOINTS)] = this.m_sourceAwarenessPoints;
            result[this.T(SaveLoadItem.ISDESTROYED)] = this._isDestroyed;
            result[this.T(SaveLoadItem.RIOTGENERATED)] = this.RiotGenerated;
            // The stage is saved by name, and Deserialize parses it back with Enum.Parse.
            result[this.T(SaveLoadItem.DISASTERPOINTSTAGE)] = this.disasterPointStage.ToString();
            result[this.T(SaveLoadItem.DISASTERPOINTSTAGETIME)] = this.disasterPointStageTime;
            result[this.T(SaveLoadItem.POLLUTIONPOINTS)] = this.m_pollutionPoints;
            result[this.T(SaveLoadItem.LEODECREASEPOLLUTINNUMBER)] = this.LeoDecreasePollutionNumber;
            result[this.T(SaveLoadItem.CITYHEALTHPOINT)] = this.m_cityHealthPoint;
            result[this.T(SaveLoadItem.DAMAGEDTIMELEFT)] = this.DamagedTimeLeft;
            result[this.T(SaveLoadItem.HUMANCONFLICTINFLUENCED)] = this.HumanConflictInfluenced;
            result[this.T(SaveLoadItem.HUMANCONFLICTLIST)] = this.CityDisasterList;
			// The CO2 effect saves itself, and its map is nested under one key.
			result[this.T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] = this._co2EffectBehaviour.Serialize(context);

			result[T(SaveLoadItem.LASTROUNDPOLLUTIONPOINTS)] = this._currentHUDPollutionPoints;
            result[this.T(SaveLoadItem.AUTOGROWPOLLUTIONSUM)] = this._autoGrowPollutionSum;
            result[this.T(SaveLoadItem.DESTROYCOUNTDOWN)] = this._destroyCountDown;

            result[this.T(SaveLoadItem.SHELTERCOUNTDOWN)] = this.shelterCountDown;
            result[this.T(SaveLoadItem.ISSHELTERBUILT)] = this.IsShelterBuilt;
            // Saved as a 16-bit integer, to match the Convert.ToInt16 used on load.
            result[this.T(SaveLoadItem.FINALDISASTERTYPE)] = (Int16)this.finalDisasterType;

            List<object> lastFogScaleList = new List<object>();

            for (int i = 0; i < this._lastFogScaleDictionary.Count; ++i)
            {
                Dictionary<string, object> fogScale = new Dictionary<string, object>();
                fogScale["K"] = i;

                // A destroyed city's fog is saved fully shrunk, so it reloads at zero with no
                // animation.
                if (this._isDestroyed)
                {
                    fogScale["V"] = 0f;
                }
                else
                {
                    fogScale["V"] = this._lastFogScaleDictionary[i];
                }

                lastFogScaleList.Add(fogScale);
            }
            result[this.T(SaveLoadItem.LASTFOGSCALELIST)] = lastFogScaleList;

            List<object> tempFogScaleValueList = new List<object>();
            for (int i = 0; i < this._tmpFogScaleValueDictionary.Count; ++i)
            {
                Dictionary<string, object> fogScale = new Dictionary<string, object>();
                fogScale["K"] = i;

                if (this._isDestroyed)
                {
                    fogScale["V"] = 0f;
                }
                else
                {
                    fogScale["V"] = this._tmpFogScaleValueDictionary[i];
                }

                tempFogScaleValueList.Add(fogScale);
            }
            result[this.T(SaveLoadItem.TEMPFOGSCALEVALUELIST)] = tempFogScaleValueList;

            
            List<object> tempFogScaleSpeedList = new List<object>();
            for (int i = 0; i < this._tmpFogScaleSpeedDictionary.Count; ++i)
            {
                Dictionary<string, object> fogScale = new Dictionary<string, object>();
                fogScale["K"] = i;

                if (this._isDestroyed)
                {
                    fogScale["V"] = 0f;
                }
                else
                {
                    fogScale["V"] = this._tmpFogScaleSpeedDictionary[i];
                }

                tempFogScaleSpeedList.Add(fogScale);
            }
            result[this.T(SaveLoadItem.TEMPFOGSCALESPEEDLIST)] = tempFogScaleSpeedList;

			//Season 1 Final
			List<object> cityEventTypeList = new List <object>(); 
			// Enum values are saved as plain integers.
			for(int i = 0; i < this.cityEventTypeList.Count; ++i) 
			{
				cityEventTypeList.Add((int)this.cityEventTypeList[i]);
			}
			result[this.T (SaveLoadItem.CITYEVENTTYPELIST)] = cityEventTypeList;

            return result;
        }

        /// <summary>
        /// Restores the saved state. The fog lists are grown as needed to fit each saved index,
        /// then the fog materials are refreshed without a reset so the shown scales come back as
        /// saved.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
                this.m_sourceAwarenessPoints = System.Convert.ToSingle(data[this.T(SaveLoadItem.SOURCEAWARENESSPOINTS)]);
                this._isDestroyed = System.Convert.ToBoolean(data[this.T(SaveLoadItem.ISDESTROYED)]);
                this.RiotGenerated = System.Convert.ToBoolean(data[this.T(SaveLoadItem.RIOTGENERATED)]);
                // Throws if the saved name is not a member of ESourceDisasterPointStage.
                this.disasterPointStage = (ESourceDisasterPointStage)Enum.Parse(typeof(ESourceDisasterPointStage), Convert.ToString(data[this.T(SaveLoadItem.DISASTERPOINTSTAGE)]));
                this.disasterPointStageTime = System.Convert.ToInt32(data[this.T(SaveLoadItem.DISASTERPOINTSTAGETIME)]);
                this.m_pollutionPoints = System.Convert.ToSingle(data[this.T(SaveLoadItem.POLLUTIONPOINTS)]);
                this.LeoDecreasePollutionNumber = Convert.ToSingle(data[this.T(SaveLoadItem.LEODECREASEPOLLUTINNUMBER)]);
                this.m_cityHealthPoint = Convert.ToInt64(data[this.T(SaveLoadItem.CITYHEALTHPOINT)]);
                this.DamagedTimeLeft = Convert.ToInt32(data[this.T(SaveLoadItem.DAMAGEDTIMELEFT)]);
                this.HumanConflictInfluenced = Convert.ToBoolean(data[this.T(SaveLoadItem.HUMANCONFLICTINFLUENCED)]);

                this._autoGrowPollutionSum = Convert.ToSingle(data[this.T(SaveLoadItem.AUTOGROWPOLLUTIONSUM)]);
                this._destroyCountDown = Convert.ToSingle(data[this.T(SaveLoadItem.DESTROYCOUNTDOWN)]);

                this.shelterCountDown = Convert.ToInt32(data[this.T(SaveLoadItem.SHELTERCOUNTDOWN)]);
                this.IsShelterBuilt = Convert.ToBoolean(data[this.T(SaveLoadItem.ISSHELTERBUILT)]);
                // Read back as a 16-bit integer, the same width the save used.
                this.finalDisasterType = (EDisasterType)Convert.ToInt16(data[this.T(SaveLoadItem.FINALDISASTERTYPE)]);

                // A missing list leaves the current values in place; each K/V entry writes one
                // index.
                List<object> lastFogScaleList = data[this.T(SaveLoadItem.LASTFOGSCALELIST)] as List<object>;
            if(lastFogScaleList!=null)
                for (int i = 0; i < lastFogScaleList.Count; ++i)
                {
                    Dictionary<string, object> fogScale = lastFogScaleList[i] as Dictionary<string, object>;

                    EFogType type = (EFogType)Convert.ToInt32(fogScale["K"]);
                    float value = Convert.ToSingle(fogScale["V"]);

                    // Pads with zeros up to the saved index, so a list that was empty before
                    // loading still accepts index 2.
                    while ((int)type >= this._lastFogScaleDictionary.Count)
                    {
                        this._lastFogScaleDictionary.Add(0f);
                    }

                    this._lastFogScaleDictionary[(int)type] = value;
                }

            List<object> tempFogScaleValueList = data[this.T(SaveLoadItem.TEMPFOGSCALEVALUELIST)] as List<object>;
            if (tempFogScaleValueList != null)
            {
                for (int i = 0; i < tempFogScaleValueList.Count; ++i)
                {
                    Dictionary<string, object> fogScale = tempFogScaleValueList[i] as Dictionary<string, object>;

                    EFogType type = (EFogType)Convert.ToInt32(fogScale["K"]);
                    float value = Convert.ToSingle(fogScale["V"]);

                    while ((int)type >= this._tmpFogScaleValueDictionary.Count)
                    {
                        this._tmpFogScaleValueDictionary.Add(0f);
                    }

                    this._tmpFogScaleValueDictionary[(int)type] = value;
                }
            }

            List<object> tempFogScaleSpeedList = data[this.T(SaveLoadItem.TEMPFOGSCALESPEEDLIST)] as List<object>;

            if (tempFogScaleSpeedList != null)
            {
                for (int i = 0; i < tempFogScaleSpeedList.Count; ++i)
                {
                    Dictionary<string, object> fogScale = tempFogScaleSpeedList[i] as Dictionary<string, object>;

                    EFogType type = (EFogType)Convert.ToInt32(fogScale["K"]);
                    float value = Convert.ToSingle(fogScale["V"]);

                    while ((int)type >= this._tmpFogScaleSpeedDictionary.Count)
                    {
                        this._tmpFogScaleSpeedDictionary.Add(0f);
                    }

                    this._tmpFogScaleSpeedDictionary[(int)type] = value;
                }
            }
            // Runs after all three fog lists are restored; gray is used while the region has not
            // learned the pollution ability, and a destroyed city hides all fogs.
            this._refreshFogStats(false, (!this._belongedRegion.IsPollutionAbilityLearned), this._isDestroyed);

            // The disaster id list is replaced, not appended, and entries are converted to int.
            List<object> cityDisasterList = data[this.T(SaveLoadItem.HUMANCONFLICTLIST)] as List<object>;
            this.CityDisasterList.Clear();
            if(cityDisasterList!=null)
            for (int i = 0; i< cityDisasterList.Count;i++)
            {
                    this.CityDisasterList.Add(System.Convert.ToInt32(cityDisasterList[i]));
            }

            // The pollution behaviour is told to reapply itself from the freshly loaded values.
            if (this.pollutionBehaviour != null)
            {
                this.pollutionBehaviour.SetPollutionFromDeserialze();
            }

            // Throws if the CO2 entry is missing, because it is wrapped in a CWDictionary with no
            // null check.
            CWDictionary<string, object> data_CO2EffectBehaviour =new CWDictionary<string, object>(
					data[this.T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] as Dictionary<string, object>);

            this._co2EffectBehaviour.Deserialize(context, data_CO2EffectBehaviour);

			// Restores the HUD figure, so the pollution number resumes from its saved on-screen
			// value.
			this._currentHUDPollutionPoints = Convert.ToSingle(data[this.T(SaveLoadItem.LASTROUNDPOLLUTIONPOINTS)]);


			//Season 1 Final
			List<object> cityEventTypeList = data[this.T (SaveLoadItem.CITYEVENTTYPELIST)] as List<object>; 
			if(cityEventTypeList != null)
			for (int i = 0; i < cityEventTypeList.Count; ++i) 
			{
					// object cannot convert to int type by "(CityEventType)System.Convert.ToInt32(cityEventTypeList[i])" in iOS device
				this.cityEventTypeList.Add ((CityEventType)(int)System.Convert.ToInt16(cityEventTypeList[i]));
			}
        }

        #endregion
    }
}

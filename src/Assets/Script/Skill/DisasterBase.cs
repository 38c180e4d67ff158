/*
 * Models one live disaster on the globe as a Unity component. OnConstruct sets its identity, base
 * sizes, equipment modifiers, the block it sits on and a fade component. OnStart applies its
 * one-time effects: awareness, landscape, sequence, carbon and CCS. After that, OnUpdate runs once
 * per tick: it rescans affected cities, applies damage, handles token contribution and counts
 * lifetime down until DisasterManager destroys it, and OnStop then unregisters it and returns the
 * object to the pool. _scale drives the collider, model and particle sizes through SetScale, and
 * the zoom fields animate _scale over time. Serialize and Deserialize carry the state in a
 * string-keyed dictionary.
 */
using System;
using UnityEngine;
using Assets.Script.Data;
using System.Collections.Generic;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.UI;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.GamePlay.Visual;

namespace Assets.Script.Skill
{
    public class DisasterBase : MonoBehaviour, ISerializableData
	{
        /// <summary>
        /// Once the remaining lifetime falls to or below this many ticks, OnUpdate starts the
        /// fade-out. FadeDisaster also uses it to shorten the lifetime to just above this value.
        /// </summary>
        [SerializeField]protected int _fadeGameTime = 1;//br08-5 diaster fade time
        [SerializeField]protected float _smallDamagePercetage = 100;
        /// <summary>
        /// Base radius of effect. affectRadius multiplies it by _scale, so 5.3 at scale 0.5 gives a
        /// radius of 2.65.
        /// </summary>
        [SerializeField]protected float _initAffectRadius = 5.3f;
        /// <summary>
        /// Target scale for the zoom-out that OnStart begins and that EndZoomIn starts again after
        /// each enhancement.
        /// </summary>
        [SerializeField]protected float _endScale = 0.1f;
        /// <summary>
        /// Multiplied by the current scale in OnEnhance to give the zoom-in target.
        /// </summary>
        [SerializeField]protected float _enhancedScale = 1.5f;
        /// <summary>
        /// Scale units added per TimeManager deltaTime while zooming in.
        /// </summary>
        [SerializeField]protected float _growSpeed = 2.0f;
        [Space(20)]
        [SerializeField]protected float _initVelocity = 1.0f;
        [SerializeField]protected float _enhancedVelocity = 1.0f;
        /// <summary>
        /// Optional child effect that SwitchAdditionalEffect turns on and off. It may be left
        /// unassigned.
        /// </summary>
        [SerializeField]protected Transform _additionalEffect;
        /// <summary>
        /// OnConstruct and SetScale use the model and collider without a null check, so both must
        /// be assigned on the prefab.
        /// </summary>
        [SerializeField]protected GameObject _model;
        [SerializeField]protected SphereCollider _collider;
        /// <summary>
        /// Saved and restored with the rest of the state.
        /// </summary>
        public float spreadReduce = 1f;
        public int UniqueId;
        public int SequenceId;
        public int SpreadDelay = 5; 
        public int spreadRange;
        /// <summary>
        /// flyVFXDelay and flyVFXInterval are tick counts compared against _flyVFXIntervalCount in
        /// CheckTemperatureVFX.
        /// </summary>
        public int flyVFXInterval = 5;
        public float flyVFXDelay = 3;
        public int flyVFXAmount = 3;
        /// <summary>
        /// Found by the raycast in _InitAffectBlock and may stay null. Every use of it is guarded.
        /// </summary>
        public Block affectBlock;
        [HideInInspector] public Panel_PopupDescription descriptionPanel;
        /// <summary>
        /// Source ids of cities this disaster counted as destroyed. OnConstruct replaces the list
        /// with a new one, and the save carries it.
        /// </summary>
        [HideInInspector] public List<int> DestroyedCities = new List<int>();
        /// <summary>
        /// Equipment modifiers are read in OnConstruct only when DisasterManager reports them
        /// valid. Awareness and carbon are applied as (1 + value) multipliers, and duration is
        /// added to lifeTime.
        /// </summary>
        float equipAffect_awarness;
        float equipAffect_carbon;
        float equipAffect_CCS;
        float equipAffect_damage;
        float equipAffect_duration;
        protected float _beginScale = 0.3f;
        /// <summary>
        /// Stage used together with the type to pick the table row in OnEnhance.
        /// </summary>
        protected int _createStage = 1;
        protected float _size = 1;
        protected float _scale = 1;
        /// <summary>
        /// This default and the model size below are overwritten in OnConstruct from the collider
        /// radius and the model's local scale.
        /// </summary>
        protected float _initColliderSize = 7f;
        protected float _initModelSize = 1f;
        protected float _velocity = 1.0f;
        /// <summary>
        /// Zoom-out target and its rate, which BeginZoomOut computes.
        /// </summary>
        protected float _zoomOutScale = 1f;
        protected float _zoomOutSpeed = 1f;
        /// <summary>
        /// Extra multipliers: the scale one is applied once in OnStart, and the damage one on every
        /// CalculateDamage call.
        /// </summary>
        protected float _scaleIncreaseOnSpread = 1f;
        protected float _damageIncreaseOnSpread = 1f;
        protected EDisasterType _type;
        protected float _initialLifeTime;
        /// <summary>
        /// Remaining lifetime in ticks. OnUpdate subtracts 1 per call.
        /// </summary>
        protected float _lifeTime;
        protected float _killRate;
        protected bool _enhanced;
        protected bool _interactable;
        protected bool _isDragging;
        protected bool _isZoomOut;
        protected int _influencedSourceId;
        /// <summary>
        /// Maps a region id to the source nodes hit in that region. ScanAffected rebuilds it on
        /// every update.
        /// </summary>
        protected Dictionary<int, List<SourceNode>> _affectedSourceMap = new Dictionary<int, List<SourceNode>>();
        /// <summary>
        /// Per-region tallies that MostAffectedRegion reads.
        /// </summary>
        protected Dictionary<int, float> _killedCount = new Dictionary<int, float>();
        /// <summary>
        /// Block ids round-tripped through save data.
        /// </summary>
        protected List<int> _affectedBlockIds = new List<int>();
        protected VFXFade fadeComponent;
        /// <summary>
        /// Tick counter and one-shot flag for the single token contribution in CheckTemperatureVFX.
        /// </summary>
        protected float _flyVFXIntervalCount;
        protected bool _isCarbonContributed;
        /// <summary>
        /// Found or added in OnConstruct. OnStart, OnStop and both serialization methods rely on
        /// it.
        /// </summary>
        private DisasterController _disasterController;
        //zoom in
        protected bool _isZoomIn;
        /// <summary>
        /// Scale that OnZoomIn grows toward before EndZoomIn snaps to it.
        /// </summary>
        protected float _zoomInScale;
        /// <summary>
        /// The damage VFX object created for the block, and the highlight component on the block
        /// that this disaster subscribed to.
        /// </summary>
        private GameObject _highlightVFXBgObj;
        private HighlightFadeOnBlock _highlightFadeComponent;
        public float EquipAffect_CCS { get { return equipAffect_CCS; } }

        public GameObject Model { get { return _model; } }

        public float ScaleIncreaseOnSpread
        {
            get
            {
                return _scaleIncreaseOnSpread;
            }
            set
            {
                _scaleIncreaseOnSpread = value;
            }
        }

        public float DamageIncreaseOnSpread
        {
            get
            {
                return _damageIncreaseOnSpread;
            }
            set
            {
                _damageIncreaseOnSpread = value;
            }
        }
        public float InitialLifeTime
        {
            get
            {
                return _initialLifeTime;
            }
            set
            {
                _initialLifeTime = _lifeTime;
            }
        }

        public int InfluencedSourceId
        {
            get
            {
                return _influencedSourceId;
            }
            set
            {
                _influencedSourceId = value;
            }
        }

        public bool IsDragging
        {
            get
            {
                return _isDragging;
            }
            set
            {
                _isDragging = value;
            }
        }

        public float lifeTime
        {
            get
            {
                return _lifeTime;
            }
            set
            {
                _lifeTime = value;
            }
        }

        public float killRate
        {
            get
            {
                return _killRate;
            }
            set
            {
                _killRate = value;
            }
        }

        public EDisasterType type
        {
            get { return _type; }
        }

        public EDisasterType TriggerInBlockDisasterType { get; set; }

        public int createStage
        {
            get
            {
                return _createStage;
            }
            set
            {
                _createStage = value;
            }
        }

        /// <summary>
        /// Returns the key with the largest positive tally, or -1 when the map is empty or no tally
        /// is above 0. The comparison is strict, so on a tie the first key enumerated wins; for {2:
        /// 4, 9: 7} the result is 9.
        /// </summary>
        public int MostAffectedRegion
        {
            get
            {
                int result = -1;
                float killed = 0;
                foreach(var pair in _killedCount)
                {
                    if(pair.Value > killed)
                    {
                        result = pair.Key;
                        killed = pair.Value;
                    }
                }
                return result;
            }
        }

        public bool enhanced
        {
            get { return _enhanced; }
            set { _enhanced = value; }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        /// <summary>
        /// Setting the size forwards the value to SetScale, so it is applied as a scale factor.
        /// </summary>
        public virtual float size
        {
            get { return _size; }
            set { SetScale(value); }
        }

        /// <summary>
        /// Derived from the current scale, so it follows every SetScale and every zoom step. For
        /// example, 5.3 × 2 = 10.6.
        /// </summary>
        public float affectRadius
        {
            get { return _initAffectRadius * _scale; }
        }

        public float modelSize
        {
            get { return _initModelSize * _scale; }
        }

        /// <summary>
        /// _initColliderSize is captured from the prefab collider in OnConstruct, so with 7 and
        /// scale 0.5 the collider radius becomes 3.5.
        /// </summary>
        public float colliderRadius
        {
            get { return _initColliderSize * _scale; }
        }

        public float scale
        {
            get { return _scale; }
            private set{ _scale = value; }
        }

        public virtual float velocity
        {
            get { return _velocity; }
        }

        /// <summary>
        /// The map is cleared first so entries from the previous tick do not carry over. This base
        /// version records only the city standing on affectBlock, keyed by that block's region; the
        /// method is virtual so subtypes can widen the scan.
        /// </summary>
        protected virtual void ScanAffected(float radius)
        {
            _affectedSourceMap.Clear();
            if(affectBlock != null && affectBlock.IsThereCityOnBlock())
            {
                SourceNode sourceNode = WorldManager.Instance.GetSourceNode(affectBlock.GetCityIdOnBlock());
                _affectedSourceMap.Add(affectBlock.regionId, new List<SourceNode>() { sourceNode });
            }
        }

        /// <summary>
        /// Runs once per tick and must scan before damaging, so that CalculateDamage uses this
        /// tick's targets. With _fadeGameTime 1 and lifeTime 3, the calls leave 2, then 1 and start
        /// the fade, then 0 and destroy the disaster. The fade call repeats on every tick inside
        /// the window.
        /// </summary>
        public virtual void OnUpdate()
        {
            ScanAffected(affectRadius);
            CalculateDamage();
            CheckTemperatureVFX();
            _lifeTime--;
            if (_lifeTime <= _fadeGameTime)
            {
                fadeComponent = GetComponent<VFXFade>();
                if(fadeComponent != null)
                {
                    fadeComponent.StartFadeOut();
                }
                if (_lifeTime <= 0)
                {
                    DisasterManager.Instance.DestroyDisaster(this);
                }
            }
        }

        public virtual void SwitchAdditionalEffect(bool isTurnOn)
        {
            if(_additionalEffect != null)
            {
                _additionalEffect.gameObject.SetActive(isTurnOn);
            }
        }

        /// <summary>
        /// For each affected city the damage is the manager's base damage for this type and block,
        /// times DamageIncreaseOnSpread, rounded; 40 × 1.5 gives 60. Regions the WorldManager
        /// cannot resolve are skipped.
        /// </summary>
        protected virtual void CalculateDamage()
        {
            if (_affectedSourceMap.Count == 0)
            {
                return;
            }
            long totalDisasterDamage = 0;
            foreach (var pair in _affectedSourceMap)
            {
                Region affectedRegion = WorldManager.Instance[pair.Key];
                if (affectedRegion == null)
                {
                    continue;
                }
                List<SourceNode> nodes = _affectedSourceMap[affectedRegion.regionId];
                if (nodes.Count > 0)
                {
                    for (int j = 0; j < nodes.Count; j++)
                    {
                        SourceNode node = nodes[j];
                        float baseDisasterDamage = DisasterManager.Instance.GetDisasterDamage(type, affectBlock);
                        int damage = Mathf.RoundToInt(baseDisasterDamage * DamageIncreaseOnSpread);
                        long cityHealthPointReduce = 0;
                        cityHealthPointReduce = node.ApplyDisasterDamage(damage, type, SequenceId, equipAffect_awarness);
                        totalDisasterDamage += cityHealthPointReduce;
                        // A tsunami records every city it hits. Other types record a city only
                        // once its health reaches 0 or below. The Contains checks keep each id in
                        // the list just once.
                        if (type == EDisasterType.TSUNAMI && !DestroyedCities.Contains(node.m_sourceId))
                        {
                            DestroyedCities.Add(node.m_sourceId);
                        }
                        if (node.CityHealthPoint <= 0 && !DestroyedCities.Contains(node.m_sourceId))
                        {
                            DestroyedCities.Add(node.m_sourceId);
                        }
                        // The damage popup appears only when the city actually lost health points.
                        if (cityHealthPointReduce > 0)
                        {
                            DisasterManager.Instance.disasterDamageVFXManager.PlayDisasterDamageVFXOnSourceIcon(this, cityHealthPointReduce, node.m_sourceId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skipped unless token retrieval is on for this type and the table row grants a positive
        /// IncreaseToken. With the defaults (delay 3, interval 5), the counter reaches 6 on the
        /// sixth call, which passes both checks and grants the tokens. The flag then blocks any
        /// further grant.
        /// </summary>
        protected virtual void CheckTemperatureVFX()
        {
            if (DisasterManager.Instance.IsTokenRetrieveEnable(type) == false)
            {
                return;
            }
            List<DisasterTableStatic> disasters = StaticDataManager.Instance.Filter<DisasterTableStatic>(
            obj => obj.DisasterId == (int)type);
            if (disasters != null && disasters.Count > 0 && disasters[0].IncreaseToken <= 0)
            {
                return;
            }
            _flyVFXIntervalCount++;
            if (_isCarbonContributed == false)
            {
                if (_flyVFXIntervalCount >= flyVFXDelay)
                {
                    if (_flyVFXIntervalCount > flyVFXInterval)
                    {
                        DisasterManager.Instance.disasterPointManager.Increase(disasters[0].IncreaseToken);
                        flyVFXDelay = 0;
                        _flyVFXIntervalCount = 0;
                        _isCarbonContributed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Setting lifeTime to _fadeGameTime + 1 makes the next OnUpdate decrement land inside the
        /// fade window. The following decrement reaches 0 and destroys the disaster. Lifetimes of 1
        /// or less are already in that window and are left alone.
        /// </summary>
        public virtual void FadeDisaster()
        {
            if(lifeTime > 1)
            {
                lifeTime = _fadeGameTime + 1;
            }
        }
        
        /// <summary>
        /// Must run before OnStart, and it runs again each time a pooled object is reused. It
        /// captures the base sizes from the prefab parts and takes the per-type scale from
        /// DisasterManager. It adds the duration modifier on top of whatever lifeTime already holds
        /// and locates affectBlock for later steps. It also ensures a controller and a fade
        /// component exist.
        /// </summary>
        public virtual void OnConstruct(EDisasterType type)
        {
            _type = type;
            UniqueId = DisasterManager.Instance.GenerateDisasterUniqueId(GetInstanceID());
            SequenceId = -1;
            _flyVFXIntervalCount = 0;
            _isCarbonContributed = false;
            _disasterController = gameObject.GetComponent<DisasterController>();
            if(_disasterController == null)
            {
                _disasterController = gameObject.AddComponent<DisasterController>();
            }
            _initModelSize = _model.transform.localScale.x;
            _initColliderSize = _collider.radius;
            _velocity = _initVelocity;
            _scale = DisasterManager.Instance.GetDisasterScale(type);
            _size = 1;

            if (DisasterManager.Instance.IsEquipAffectionValid())
            {
                equipAffect_awarness = SkillMapManager.Instance.GetEquipAffection(type, EAffection.AWARENESS);
                equipAffect_carbon = SkillMapManager.Instance.GetEquipAffection(type, EAffection.CARBON);
                equipAffect_CCS = SkillMapManager.Instance.GetEquipAffection(type, EAffection.CCS);
                equipAffect_damage = SkillMapManager.Instance.GetEquipAffection(type, EAffection.DAMAGE);
                equipAffect_duration = SkillMapManager.Instance.GetEquipAffection(type, EAffection.DURATION);
            }

            lifeTime += equipAffect_duration;

            _InitAffectBlock();
            DestroyedCities = new List<int>();

            //ld04_1_ additional fade out
            fadeComponent = gameObject.GetComponent<VFXFade>();
            if(fadeComponent == null)
            {
                fadeComponent = gameObject.AddComponent<VFXFade>();
            }
            fadeComponent.Initialize();
        }

        /// <summary>
        /// Depends on OnConstruct having set _disasterController and affectBlock. It scales up once
        /// by ScaleIncreaseOnSpread and then starts shrinking toward _endScale over the remaining
        /// lifetime.
        /// </summary>
        public virtual void OnStart()
        {
            _PlayDisasterSfx();
            InputListener inputListener = null;
            inputListener = gameObject.GetComponent<InputListener>();

            if (inputListener == null)
            {
                inputListener = gameObject.AddComponent<InputListener>();
            }
            _disasterController.OnInit(inputListener, UniqueId, this);
            ScanAffected(affectRadius);
            SetScale(_scale*ScaleIncreaseOnSpread);
            BeginZoomOut(_endScale);
            // The carbon step below reads disasters[0] whether or not a block was found, so a
            // table row for this type is required.
            List<DisasterTableStatic> disasters = StaticDataManager.Instance.Filter<DisasterTableStatic>(
            obj => obj.DisasterId == (int)type);
            TimeManager.EGameState gameState = TimeManager.Instance.GetGameState();
            if (affectBlock != null)
            {
                foreach (var region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    // The region holding the block gets the type-specific awareness gain, and
                    // every other region gets the table's global gain. Both are scaled by (1 +
                    // equipAffect_awarness), so 10 with 0.2 gives 12.
                    float awarenessPointsGain = 0;
                    if (affectBlock.regionId == region.regionId)
                    {
                        awarenessPointsGain = DisasterManager.Instance.GetDisasterIncreaseAwareness(_type);
                    }
                    else
                    {
                        awarenessPointsGain = disasters[0].IncreaseAwarenessGlobal;
                    }
                    region.UpdateDisasterAwarenessPoints(awarenessPointsGain * (1f + equipAffect_awarness));
                }
                TriggerInBlockDisasterType = EDisasterType.NONE;
                HighlightBlockWhenDisasterAlive(true);
                affectBlock.InsertActiveDisasterInList(UniqueId);
                if (affectBlock != null)
                {
                    // Landscape changes and disaster sequences are only triggered while the game
                    // is running or paused, not in other game states.
                    if (gameState == TimeManager.EGameState.GAME_ON ||
                    gameState == TimeManager.EGameState.GAME_PAUSE ||
                    gameState == TimeManager.EGameState.LOGIC_PAUSE)
                    {
                        LandscapeManager.Instance.ChangeLandscapeWeightByBlock(affectBlock.blockId, this);
                    }

                }
                if (gameState == TimeManager.EGameState.GAME_ON ||
                    gameState == TimeManager.EGameState.GAME_PAUSE ||
                    gameState == TimeManager.EGameState.LOGIC_PAUSE)
                {
                    DisasterSequenceManager.Instance.TriggerDisasterSequence(affectBlock, this, transform.position);
                }
            }

            // Pollution added equals the table carbon × (1 + carbon modifier) plus the skill-map
            // bonus. For example, 50 × 1.1 + 5 = 60.
            float carbonFromSkillMap = DisasterManager.Instance.IncreaseCarbonBySkills(_type);
            WorldManager.Instance.UpdatePollutionTotalAmount(disasters[0].IncreaseCarbon * (1f + equipAffect_carbon) + carbonFromSkillMap);

            DisasterManager.Instance.UpdateCCSReduceByDisaster(this);
        }

        /// <summary>
        /// Undoes the registrations made during construction and start: the manager list, the
        /// factory entry keyed by instance id, the controller track and the block list. It also
        /// closes an open description popup and removes the highlight. The object is recycled last,
        /// so it must not be used after this call.
        /// </summary>
        public virtual void OnStop()
        {
            DisasterManager.Instance.RemoveActiveDisasterInList(this);
            DisasterManager.Instance.DisasterFactoryDic[type].createdDisasterDic.Remove(this.GetInstanceID());
            _disasterController.DestroyDisasterTrack(UniqueId);

            EventManager.Instance.DispatchEvent(new DisasterEndEventArgs(this));

            if (descriptionPanel != null)
            {
                UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false);
            }
            if (affectBlock != null)
            {
                affectBlock.RemoveActiveDisasterInList(UniqueId);
            }
            TimeManager.EGameState gameState = TimeManager.Instance.GetGameState();
            if (affectBlock != null)
            {

                // The landscape is rechecked only in GAME_ON or LOGIC_PAUSE, a narrower set of
                // states than OnStart uses when applying the change.
                if (gameState == TimeManager.EGameState.GAME_ON || gameState == TimeManager.EGameState.LOGIC_PAUSE)
                {
                    LandscapeManager.Instance.GetLandscapeByBlock(affectBlock.blockId).CheckToChangeLandScape(UniqueId);
                }

            }
            HighlightBlockWhenDisasterAlive(false);
            SimpleObjectPool.Instance.RecycleObject(gameObject);
        }

        public DisasterController GetDisasterController()
        {
            return _disasterController;
        }

        /// <summary>
        /// The node position is moved into this disaster's local space and y is dropped, so only
        /// the horizontal offset counts. Squared lengths avoid a square root. A local offset of (3,
        /// 5, 4) gives 9 + 16 = 25, which is below 5.3² = 28.09, so the node is affected.
        /// </summary>
        public virtual bool IsNodeAffected(SourceNode node)
        {
            Vector3 pos = node.transform.position;
            pos = transform.worldToLocalMatrix.MultiplyPoint(pos);
            pos.y = 0;
            return pos.sqrMagnitude < affectRadius*affectRadius;
        }

        /// <summary>
        /// The base version accepts any position.
        /// </summary>
        public virtual bool IsAvailablePosition(Vector3 pos)
        {
            return true;
        }

        /// <summary>
        /// Stops the current shrink, switches to the enhanced velocity and extends lifetime using
        /// the table row for this type and stage; that row must exist. It then grows to
        /// _enhancedScale times the current scale, after which EndZoomIn starts shrinking again.
        /// </summary>
        public virtual void OnEnhance()
        {
            _isZoomOut = false;
            _velocity = _enhancedVelocity;
            List<DisasterTableStatic> tables = StaticDataManager.Instance.Filter<DisasterTableStatic>(
                                                                            table => table.DisasterId == (int)type 
                                                                            && table.DisasterStage == createStage);
            DisasterTableStatic current = tables[0];
            _lifeTime += current.LifeTimeIncrease;

            BeginZoomIn(_enhancedScale * _scale);
        }

        /// <summary>
        /// _scale is stored first because colliderRadius reads it. Particle systems inside the
        /// model get the same local scale unless they render as meshes.
        /// </summary>
        public virtual void SetScale(float scale)
        {
            _scale = scale;
            _collider.radius = colliderRadius;
            _model.transform.localScale = new Vector3(scale, scale, scale);
            ParticleSystem[] drops = _model.transform.GetComponentsInChildren<ParticleSystem>();
            for(int i = 0; i < drops.Length; ++i)
            {
                var renderer = drops[i].GetComponent<ParticleSystemRenderer>();
                if(renderer.renderMode != ParticleSystemRenderMode.Mesh)
                {
                    drops[i].transform.localScale = new Vector3(scale, scale, scale);
                }
            }
        }

        /// <summary>
        /// descriptionPanel must already be assigned, or this subscription throws.
        /// </summary>
        public void OnShowDescriptionPanel()
        {
            descriptionPanel.OnHideDescriptionPanel += OnHideDescriptionPanel;
        }

        /// <summary>
        /// Unsubscribes and clears the reference, so OnStop no longer closes the popup on this
        /// disaster's behalf.
        /// </summary>
        public void OnHideDescriptionPanel()
        {
            if (descriptionPanel != null)
            {
                descriptionPanel.OnHideDescriptionPanel -= OnHideDescriptionPanel;
                descriptionPanel = null;
            }
        }

        public virtual void CheckAffectedBlock(Block block)
        {
        }

        protected void BeginZoomIn(float scale)
        {
            _isZoomIn = true;
            _zoomInScale = scale;
        }

        /// <summary>
        /// Grows by _growSpeed × deltaTime per call. From scale 1 with speed 2 and deltaTime 0.1,
        /// the steps go 1.2, 1.4, then 1.6 passes a target of 1.5 and EndZoomIn snaps to 1.5.
        /// </summary>
        protected void OnZoomIn()
        {
            float current = _scale;
            current += _growSpeed * TimeManager.Instance.deltaTime;
            if (current > _zoomInScale)
            {
                EndZoomIn();
                return;
            }
            SetScale(current);
        }

        protected void EndZoomIn()
        {
            _isZoomIn = false;
            SetScale(_zoomInScale);
            BeginZoomOut(_endScale);
        }

        /// <summary>
        /// The rate is spread so the scale falls from its current value to the target over the
        /// remaining lifetime; 1.5 down to 0.1 over 14 gives 0.1 per time unit. Clamping at 0 keeps
        /// the scale from growing when the target is above the current scale.
        /// </summary>
        protected void BeginZoomOut(float scale)
        {
            _isZoomOut = true;
            _zoomOutScale = scale;
            _zoomOutSpeed = (_scale - scale) / lifeTime;
            _zoomOutSpeed = Mathf.Max(_zoomOutSpeed, 0);
        }

        /// <summary>
        /// Shrinks by the stored rate per deltaTime. When the next step would pass the target, it
        /// snaps to the target and stops.
        /// </summary>
        protected void OnZoomOut()
        {
            float current = _scale;
            current -= _zoomOutSpeed * TimeManager.Instance.deltaTime;
            if (current < _zoomOutScale)
            {
                EndZoomOut();
                return;
            }
            SetScale(current);
        }

        protected void EndZoomOut()
        {
            _isZoomOut = false;
            SetScale(_zoomOutScale);
            return;
        }

        /// <summary>
        /// The ray starts 10 units outward from the disaster, away from the earth centre, and
        /// points back toward the centre, so it crosses the surface under the disaster. Land blocks
        /// on the MapRegion layer are tried before the Sea layer.
        /// </summary>
        private void _InitAffectBlock()
        {
            Vector3 dir = GameConstConfig.earthcenter - transform.position;
            float offset = 10;
            Vector3 origin = transform.position + (-1f*dir/dir.magnitude * offset);
            Ray ray = new Ray(origin, dir);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("MapRegion")) ||
            Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Sea")))
            {
                affectBlock = hit.transform.gameObject.GetComponent<Block>();
                if(affectBlock == null)
                {
                    Debug.LogWarning("Disaster affected block not found!");
                    //allow no blocks.
                }
            }
        }

        /// <summary>
        /// Chooses a sound clip by type. RIOT reuses the war clip, TSUNAMI plays on its own
        /// channel, and any type not listed plays nothing.
        /// </summary>
        private void _PlayDisasterSfx()
        {
            switch(type)
            {
                case EDisasterType.EXTREMEHOT:
                    SoundManager.PlaySFXOnCap("item_heat", "Disasters");
                    break;
                case EDisasterType.WAR:
                    SoundManager.PlaySFXOnCap("item_war", "Disasters");
                    break;
                case EDisasterType.FLOOD:
                    SoundManager.PlaySFXOnCap("item_flood", "Disasters");
                    break;
                case EDisasterType.HURRICANE:
                    SoundManager.PlaySFXOnCap("item_typhoon", "Disasters");
                    break;
                case EDisasterType.TSUNAMI:
                    SoundManager.PlaySFXOnCap("item_seaquake", "Seaquake");
                    break;
                case EDisasterType.SANDSTORM:
                    SoundManager.PlaySFXOnCap("item_sandstorm", "Disasters");
                    break;
                case EDisasterType.PESTILENCE:
                    SoundManager.PlaySFXOnCap("item_plague", "Disasters");
                    break;
                case EDisasterType.WILDFIRE:
                    SoundManager.PlaySFXOnCap("item_fire", "Disasters");
                    break;
                case EDisasterType.DEBRISFLOW:
                    SoundManager.PlaySFXOnCap("item_mudslide", "Disasters");
                    break;
                case EDisasterType.RIOT:
                    SoundManager.PlaySFXOnCap("item_war", "Disasters");
                    break;
                case EDisasterType.DROUGHT:
                    SoundManager.PlaySFXOnCap("item_drought", "Disasters");
                    break;
                case EDisasterType.SEALEVELRISING:
                    SoundManager.PlaySFXOnCap("item_icemelting", "Disasters");
                    // For sea level rising on these two specific block ids, a world news item is
                    // queued as well.
                    if (affectBlock != null && affectBlock.blockId == 1006)
                    {
                        WorldManager.Instance.AddToTopNewsList(0, null, ENewsType.C, ENamePosition.NONE, ELocType.SLR_P3, ENewsArea.WORLD, TimeManager.Instance.GameTime);
                    }
                    else if(affectBlock != null && affectBlock.blockId == 6010)
                    {
                        WorldManager.Instance.AddToTopNewsList(0, null, ENewsType.C, ENamePosition.NONE, ELocType.SLR_P4, ENewsArea.WORLD, TimeManager.Instance.GameTime);
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Hurricane and hot-air disasters never highlight their block. The highlight component on
        /// the block is reused if present, and its end callback removes it again.
        /// </summary>
        public void HighlightBlockWhenDisasterAlive(bool isHighlight)
        {
            if (type == EDisasterType.HURRICANE || type == EDisasterType.HOTAIR)
            {
                return;
            }
            if (affectBlock != null)
            {
                DisasterManager.Instance.RefreshVFXBgPrefabDictionary();
                if (isHighlight)
                {
                    if (DisasterManager.Instance.DisasterVFXBgPrefabDictionary.ContainsKey(type))
                    {
                        _highlightFadeComponent = affectBlock.gameObject.GetComponent<HighlightFadeOnBlock>();
                        if (_highlightFadeComponent == null)
                        {
                            _highlightFadeComponent = affectBlock.gameObject.AddComponent<HighlightFadeOnBlock>();
                        }
                        _highlightFadeComponent.StartFadeIn(affectBlock, DisasterManager.Instance.DisasterVFXBgPrefabDictionary[type].highlightColor);
                        _highlightFadeComponent.onHighlightFadeEnd += _OnHighlightVFXEnd;
                    }
                    else
                    {
                        Debug.LogErrorFormat("DisasterVFXBgPrefabDictionary doesn't contain {0}", type.ToString());
                    }
                }
                else
                {
                    // Fading out only happens if this disaster set up the highlight earlier. The
                    // component is looked up again because the end callback may already have
                    // removed it.
                    if (_highlightFadeComponent != null)
                    {
                        _highlightFadeComponent = affectBlock.gameObject.GetComponent<HighlightFadeOnBlock>();
                        if (_highlightFadeComponent != null)
                        {
                            _highlightFadeComponent.StartFadeOut();
                        }
                    }
                }
                _ShowDamageVFX(isHighlight);
            }
        }

        /// <summary>
        /// The damage VFX is placed on the block with its up axis along the disaster's forward
        /// direction. On removal it is recycled to the pool rather than destroyed.
        /// </summary>
        protected virtual void _ShowDamageVFX(bool isHighlight)
        {
            //show damage vfx
            if (isHighlight)
            {
                _highlightVFXBgObj = DisasterManager.Instance.CreateDisasterDamageVfx(type);
                if (_highlightVFXBgObj != null)
                {
                    _highlightVFXBgObj.transform.position = affectBlock.transform.position;
                    _highlightVFXBgObj.transform.up = transform.forward;
                    WorldManager.Instance.InitializeObjectPlaySpeed(_highlightVFXBgObj);
                }
            }
            else
            {
                if (_highlightVFXBgObj != null)
                {
                    SimpleObjectPool.Instance.RecycleObject(_highlightVFXBgObj);
                    _highlightVFXBgObj = null;
                }
            }
        }

        /// <summary>
        /// Called when the highlight fade finishes. It unsubscribes before destroying the component
        /// so no callback reaches a destroyed object.
        /// </summary>
        private void _OnHighlightVFXEnd()
        {
            if(_highlightFadeComponent == null)
            {
                return;
            }
            _highlightFadeComponent.onHighlightFadeEnd -= _OnHighlightVFXEnd;
            Destroy(_highlightFadeComponent);
            _highlightFadeComponent = null;
        }

        #region ISerialize

        /// <summary>
        /// The integer values are the keys written to save data. Changing a value or reusing one
        /// would break loading of existing saves.
        /// </summary>
        enum SaveLoadItem
        {
        	INITAFFECTRADIUS=0,
			INITVELOCITY=1,
			ENHANCEDVELOCITY=2,
			BEGINSCALE=3,
			ENDSCALE=4,
			ENHANCEDSCALE=5,
			GROWSPEED=6,
			VELOCITY=7,
			SCALE=8,
			INITMODELSIZE=9,
			INITCOLLIDERSIZE=10,
			ISZOOMOUT=11,
			ZOOMOUTSCALE=12,
			ZOOMOUTSPEED=13,
			ISZOOMIN=14,
			ZOOMINSCALE=15,
			TYPE=16,
			CREATESTAGE=17,
			LIFETIME=18,
			KILLRATE=19,
			ENHANCED=20,
			INTERACTABLE=21,
			SIZE=22,
			INSTANCEID=23,
			ISDRAGGING=24,
			SPREADREDUCE=25,
			SPREADRANGE=26,
			SCALEINCREASEONSPREAD=27,
			DAMAGEINCREASEONSPREAD=28,
			DISASTERCONTROLLER=29,
			AFFECTEDBLOCKIDS=30,
            TRIGGERINBLOCKDISASTERTYPE = 31,
            DESTROYCITIES = 32,
		}

		/// <summary>
		/// Turns a save item into its numeric key, so TYPE becomes "16".
		/// </summary>
		string T(SaveLoadItem item)
		{
			return ((int)item).ToString();
		}

        /// <summary>
        /// The controller is saved as its own nested dictionary. Destroyed cities are boxed into a
        /// List&lt;object&gt;, matching the shape Deserialize reads back.
        /// </summary>
        public virtual Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

			data[T(SaveLoadItem.INITAFFECTRADIUS)] = _initAffectRadius;
			data[T(SaveLoadItem.INITVELOCITY)] = _initVelocity;
			data[T(SaveLoadItem.ENHANCEDVELOCITY)] = _enhancedVelocity;
			data[T(SaveLoadItem.BEGINSCALE)] = _beginScale;
			data[T(SaveLoadItem.ENDSCALE)] = _endScale;
			data[T(SaveLoadItem.ENHANCEDSCALE)] = _enhancedScale;
			data[T(SaveLoadItem.GROWSPEED)] = _growSpeed;
			data[T(SaveLoadItem.VELOCITY)] = _velocity;
			data[T(SaveLoadItem.SCALE)] = _scale;
			data[T(SaveLoadItem.INITMODELSIZE)] = _initModelSize;
			data[T(SaveLoadItem.INITCOLLIDERSIZE)] = _initColliderSize;
			data[T(SaveLoadItem.ISZOOMOUT)] = _isZoomOut;
			data[T(SaveLoadItem.ZOOMOUTSCALE)] = _zoomOutScale;
			data[T(SaveLoadItem.ZOOMOUTSPEED)] = _zoomOutSpeed;
			data[T(SaveLoadItem.ISZOOMIN)] = _isZoomIn;
			data[T(SaveLoadItem.ZOOMINSCALE)] = _zoomInScale;
			data[T(SaveLoadItem.TYPE)] = _type;
			data[T(SaveLoadItem.CREATESTAGE)] = _createStage;
			data[T(SaveLoadItem.LIFETIME)] = _lifeTime;
			data[T(SaveLoadItem.KILLRATE)] = _killRate;
			data[T(SaveLoadItem.ENHANCED)] = _enhanced;
			data[T(SaveLoadItem.INTERACTABLE)] = _interactable;
			data[T(SaveLoadItem.SIZE)] = _size;
			data[T(SaveLoadItem.INSTANCEID)] = UniqueId;
			data[T(SaveLoadItem.ISDRAGGING)] = _isDragging;
			data[T(SaveLoadItem.SPREADREDUCE)] = spreadReduce;
			data[T(SaveLoadItem.SPREADRANGE)] = spreadRange;
			data[T(SaveLoadItem.SCALEINCREASEONSPREAD)] = _scaleIncreaseOnSpread;
			data[T(SaveLoadItem.DAMAGEINCREASEONSPREAD)] = _damageIncreaseOnSpread;
			data[T(SaveLoadItem.DISASTERCONTROLLER)] = _disasterController.Serialize(context);
			data[T(SaveLoadItem.AFFECTEDBLOCKIDS)] = _affectedBlockIds;
            data[T(SaveLoadItem.TRIGGERINBLOCKDISASTERTYPE)] = (int)TriggerInBlockDisasterType;
            List<object> cities = new List<object>();
            for(int i = 0; i < DestroyedCities.Count; i++)
            {
                cities.Add(DestroyedCities[i]);
            }
            data[T(SaveLoadItem.DESTROYCITIES)] = cities;
            return data;
        }

        /// <summary>
        /// Deserialize loads into the existing _disasterController, so OnConstruct, or something
        /// else that sets the controller, must run first. Enum.Parse on the stored value's text
        /// accepts either an enum name or a number. The two lists tolerate a missing or wrongly
        /// typed entry and come back empty. The final SetScale reapplies the collider, model and
        /// particle sizes from the restored scale.
        /// </summary>
        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
			_zoomInScale = Convert.ToSingle(data[T(SaveLoadItem.ZOOMINSCALE)]);
			_isZoomIn = Convert.ToBoolean(data[T(SaveLoadItem.ISZOOMIN)]);
			_zoomOutSpeed = Convert.ToSingle(data[T(SaveLoadItem.ZOOMOUTSPEED)]);
			_zoomOutScale = Convert.ToSingle(data[T(SaveLoadItem.ZOOMOUTSCALE)]);
			_isZoomOut = Convert.ToBoolean(data[T(SaveLoadItem.ISZOOMOUT)]);
			_initColliderSize = Convert.ToSingle(data[T(SaveLoadItem.INITCOLLIDERSIZE)]);
			_initModelSize = Convert.ToSingle(data[T(SaveLoadItem.INITMODELSIZE)]);
			_scale = Convert.ToSingle(data[T(SaveLoadItem.SCALE)]);
			_velocity = Convert.ToSingle(data[T(SaveLoadItem.VELOCITY)]);
			_growSpeed = Convert.ToSingle(data[T(SaveLoadItem.GROWSPEED)]);
			_enhancedScale = Convert.ToSingle(data[T(SaveLoadItem.ENHANCEDSCALE)]);
			_endScale = Convert.ToSingle(data[T(SaveLoadItem.ENDSCALE)]);
			_beginScale = Convert.ToSingle(data[T(SaveLoadItem.BEGINSCALE)]);
			_enhancedVelocity = Convert.ToSingle(data[T(SaveLoadItem.ENHANCEDVELOCITY)]);
			_initVelocity = Convert.ToSingle(data[T(SaveLoadItem.INITVELOCITY)]);
			_initAffectRadius = Convert.ToSingle(data[T(SaveLoadItem.INITAFFECTRADIUS)]);
			_size = Convert.ToSingle(data[T(SaveLoadItem.SIZE)]);
			_interactable = Convert.ToBoolean(data[T(SaveLoadItem.INTERACTABLE)]);
			_enhanced = Convert.ToBoolean(data[T(SaveLoadItem.ENHANCED)]);
			_killRate = Convert.ToSingle(data[T(SaveLoadItem.KILLRATE)]);
			_lifeTime = Convert.ToSingle(data[T(SaveLoadItem.LIFETIME)]);
			_createStage = Convert.ToInt32(data[T(SaveLoadItem.CREATESTAGE)]);
			UniqueId = Convert.ToInt32(data[T(SaveLoadItem.INSTANCEID)]);
			_isDragging = Convert.ToBoolean(data[T(SaveLoadItem.ISDRAGGING)]);
			_type = (EDisasterType)Enum.Parse(typeof(EDisasterType), data[T(SaveLoadItem.TYPE)].ToString());
			spreadReduce = Convert.ToSingle(data[T(SaveLoadItem.SPREADREDUCE)]);
			spreadRange = Convert.ToInt32(data[T(SaveLoadItem.SPREADRANGE)]);
			_scaleIncreaseOnSpread = Convert.ToSingle(data[T(SaveLoadItem.SCALEINCREASEONSPREAD)]);
			_damageIncreaseOnSpread = Convert.ToSingle(data[T(SaveLoadItem.DAMAGEINCREASEONSPREAD)]);
			CWDictionary<string, object> controllerDict = new CWDictionary<string, object>(
				data[T(SaveLoadItem.DISASTERCONTROLLER)] as Dictionary<string, object>
			);
			_disasterController.Deserialize(context, controllerDict);
			TriggerInBlockDisasterType = (EDisasterType)Convert.ToInt16(data[T(SaveLoadItem.TRIGGERINBLOCKDISASTERTYPE)]);
			var blockIds = data[T(SaveLoadItem.AFFECTEDBLOCKIDS)] as List<object>;
			_affectedBlockIds = new List<int>();
			for (var i = 0; blockIds != null && i < blockIds.Count; ++i) 
			{
				_affectedBlockIds.Add(Convert.ToInt32(blockIds[i]));
			}
            DestroyedCities.Clear();
            var cities = data[T(SaveLoadItem.DESTROYCITIES)] as List<object>;
            for(int i = 0; cities != null && i < cities.Count; i++)
            {
                DestroyedCities.Add(Convert.ToInt32(cities[i]));
            }
            SetScale(_scale);
        }

        #endregion
    }
}

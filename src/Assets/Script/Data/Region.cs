/*
 * Drives one world region as a Unity component, from setup through per-period simulation to save
 * and load. Initialize loads the region's static row, builds the coin container and subscribes to
 * ability events, then calls Reset, which rebuilds counters from the world and ability managers.
 * Each period, OnUpdatePerPeriod updates the cities, recomputes pollution, awareness and bio
 * research, turns uncollected currency into pooled coin objects, refreshes the HUD figures and
 * appends a history sample. Update runs every frame and only registers or unregisters fog flashing
 * with WorldManager when it changes. Collected coins go through RemoveCoinById into
 * DarkForceManager, and Serialize and Deserialize rebuild the counters and the coin objects.
 */
#region Using Declarations

using Assets.Script;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;   // Debug

#endregion

namespace Assets.Script.Data
{
  //===========================================================================
  //===========================================================================
  //===========================================================================
  //===========================================================================
  public class Region : MonoBehaviour, ISerializableData
  {
    #region Nested Enumeration

    public enum ERegionAffiliation
    {
      DEVIL   = 0
      , LEO     = 1
      , NEUTRAL = 2
      , DEAD    = 3
    }

    // regionId of each continent: its blocks' neighbours are in BlockMatrixStatic_<id>
    public enum Continents
    {
      /// <summary>
      /// Numbering starts at 1, which matches the 1-based regionId that _UpdateDataCollection turns
      /// into a list index with regionId - 1.
      /// </summary>
      Asia      = 1
      , America = 2
      , Africa  = 3
      , Europe  = 4
      , Arctic  = 5
      , Oceania = 6
    }

    #endregion

    #region Fields

    /// <summary>
    /// Set before Initialize runs, because the static RegionTableStatic row, the harbor ids
    /// (regionId * 100 + link), the ability manager lookups and every dispatched event key on this
    /// value.
    /// </summary>
    public int regionId = -1;
    /// <summary>
    /// Initialize overwrites this with the GameObject's name, and that name is then used in the
    /// coin container's name.
    /// </summary>
    [HideInInspector] public string regionName="Missing Text";

    #endregion

    #region Fields (protected)

    /// <summary>
    /// Gates SetCurrencyByDisaster so that only the first call after a reset stores a value, and
    /// _ResetRegionState clears it again.
    /// </summary>
    protected bool _hasCurrencyCollectionEnhanced;
    protected bool _hasCurrencyCostReceded;
    protected bool _isPollutionAbilityLearned;
    protected bool _isRegionSelected;

    /// <summary>
    /// Recomputed each period as the sum of every city's PollutionPoints; _maxPollutionPoints is
    /// the sum of the cities' MaxPollutionPoints, taken at reset.
    /// </summary>
    protected float _pollutionPoints;
    protected float _maxPollutionPoints;
    /// <summary>
    /// Kept within 0 and MaxAwareness by _IncreaseResearchAwareness.
    /// GetRegionResearchAwarenessPoints may report 0 while this still holds a value.
    /// </summary>
    protected float _researchAwarenessPoints;
    /// <summary>
    /// Grows each period by the HUD and lab CCS contributions, and UpdateCCSPointsAfterSourceDead
    /// shrinks it by a fraction in every region.
    /// </summary>
    protected float _bioResearchPoints;
    protected float _bioResearchDeltaPoints;

    protected GlobalTableStatic globalTable;
    protected RegionTableStatic   regionTable;

    /// <summary>
    /// Currency earned but not yet shown as coins. A new coin spawns once the floored value exceeds
    /// _coinCount * OneCoinValue by at least one coin's worth, and collecting a coin subtracts
    /// OneCoinValue from this value and 1 from _coinCount, so the two stay in step.
    /// </summary>
    protected float _currencyNotCollect;
    protected int   _showTime;
    protected int   _coinCount;
    /// <summary>
    /// Number of combo coins already spawned. Entries in comboProfitList beyond this index have no
    /// coin object yet.
    /// </summary>
    protected int   _comboCoinCount;

    /// <summary>
    /// Parent of every normal, combo and harbor coin of this region. _ClearCoinContainer walks its
    /// children to refund and recycle coins.
    /// </summary>
    protected GameObject _coinContainer;
    [HideInInspector] public MeshRenderer meshRenderer;

    [HideInInspector] public GameObject linkPointObject;
    [HideInInspector] public GameObject moneyPointObject;

    /// <summary>
    /// Both references can be null; every use of moneyPackVFX in this class is guarded with a null
    /// check except the reset in AddContinuesPollutionAwareness.
    /// </summary>
    public  VFXMoneyPack_Icon moneyPackVFX;
    public  VFXMoneyPack_Ring moneyPackRing;

    /// <summary>
    /// Per-period Leo effect on emission and awareness, computed from the current Leo phase in
    /// _UpdateRegionPollutionAndAwareness and saved with the region.
    /// </summary>
    protected float _leoPollutionChangeValue;
    protected float _leoAwarenessChangeValue;
    [HideInInspector] public Dictionary<string, GameObject> linkDic_cultural    = new Dictionary<string, GameObject>();
    [HideInInspector] public Dictionary<string, GameObject> revLinkDic_cultural = new Dictionary<string, GameObject>();

    protected Color _currentHighlightColor = Color.clear;

    /// <summary>
    /// Running income and awareness streams started by AddContinuesPollutionAwareness; each is
    /// advanced once per period and removed when finished or when its harbor is inactive.
    /// </summary>
    protected List<CurrencyAwarenessData> currencyAwarenessDatas = new List<CurrencyAwarenessData>();

    protected List<int>             shelterCityList;
    public List<DamageNode> damageNodes              =new List<DamageNode>(20);      // Disaster nodes currently affecting this Region

    /// <summary>
    /// Harbor keys encoded as regionId * 100 + ability.affectLink; for example, region 3 with link
    /// 7 gives 307, which indexes WorldManager.harborDatas.
    /// </summary>
    protected List<int>                 HarborIds              =new List<int>();

    /// <summary>
    /// One child container per harbor id, created lazily under _coinContainer so that
    /// _ClearCoinContainer can tell harbor coins from normal coins.
    /// </summary>
    protected Dictionary<int, GameObject>       harborCoinContainers   = new Dictionary<int, GameObject>();
    /// <summary>
    /// comboProfitList holds the profit of each pending combo coin; comboCarbonlist is drained and
    /// cleared by _UpdateCurrency, and each entry expands every city's fog.
    /// </summary>
    public List<int>           comboProfitList            =new List<int>();
    public List<float>         comboCarbonlist            =new List<float>();
    /// <summary>
    /// Candidates picked by ChooseShelterCities; BuildShelterInCities then moves them into
    /// shelterCityList.
    /// </summary>
    protected List<int>                 newShelterCityList;

    /// <summary>
    /// Copies of the last period's HUD and lab CCS increments, which _UpdateDataCollection reads
    /// for the research chart.
    /// </summary>
    public float ccsFromHud;
    public float ccsFromLab;

    public bool LeoNeedToGo;
    private bool _isRegionDestroyed;

    /// <summary>
    /// Keyed by city id; the shelter code indexes it with node.m_sourceId, so each key is expected
    /// to equal its node's m_sourceId.
    /// </summary>
    public Dictionary<int, SourceNode> sourceNodeDictionary=new Dictionary<int,SourceNode>();

    public List<GameObject>   regionBoundaryList=new List<GameObject>();     // Whole-Region border visuals
    [HideInInspector] public List<GameObject>   meshColliderList  =new List<GameObject>();
    public List<GameObject>   regionMeshList    =new List<GameObject>();     // List of the mesh GameObject tile(s) for this region

    protected bool   _isRegionFogFlashing;

    /// <summary>
    /// Ratio of this region's MaxAwareness to the world maximum; for example, 800 / 1000 = 0.8,
    /// which makes the HUD awareness equal to awareness / 1000.
    /// </summary>
    protected  float _regionAwarenessPercentage     = 1.0f;

    /// <summary>
    /// HUD values cached once per period by OnUpdatePerPeriod and zeroed while the region is
    /// destroyed.
    /// </summary>
    protected float _HUD_AwarenessStats;
    protected float _HUD_CCSProgressStats;
    protected float _currencyByDisasterNotCollect;

    /// <summary>
    /// Accumulated per-turn and total coin amounts; CoinPopupTurns divides total by per-turn, and
    /// unflashing the fogs clears both.
    /// </summary>
    protected float _coinPopupOneTurn;
    protected float _coinPopupTotal;


    /// <summary>
    /// Monthly history samples keyed by month; the SortedDictionary keeps keys ascending, and
    /// _UpdateDataCollection thins it once it exceeds MaxDataCollectionCount.
    /// </summary>
    private SortedDictionary<int, DataCollection> regionDataDic = new SortedDictionary<int, DataCollection>();
    #endregion

    #region Initialization

    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    /// <summary>
    /// Sets up the Region's static data and its coin container
    /// </summary>
    /// <returns>
    /// <c>true</c> if Initialize succeeds.
    /// </returns>  
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    public bool Initialize()
    {
      // The static row must load first: Reset reads MaxAwareness from regionTable, so a missing
      // row has to stop initialization here.
      regionTable = Singleton<StaticDataManager>.Instance.Get<RegionTableStatic>(regionId);

      if (regionTable == null)
      {
        // Without a static row, the region is dropped from the world dictionary and this component
        // is destroyed, and the caller gets false.
        WorldManager.Instance.RemoveRegionFromDictionary(this.regionId);
        Destroy(this);

        return false;
      }

      this.regionName          = this.gameObject.name;
      this.meshRenderer = this.GetComponent<MeshRenderer>();

      this.shelterCityList    = new List<int>();
      this.newShelterCityList = new List<int>();

      // Create the holding container for all gold coins
      float coinContainerScale = 20.0f;
      // The container is created before Reset runs, because Reset calls _ClearCoinContainer, which
      // iterates this transform. linkPointObject must already be assigned at this point.
      _coinContainer = new GameObject();
      _coinContainer.name = "CoinContainer_" + regionName;
      _coinContainer.transform.position = this.linkPointObject.transform.position;
      _coinContainer.transform.localScale = Vector3.one * coinContainerScale;
      // LookAt points the container at the Earth centre, and the -90 degree X rotation then tilts
      // it so coins stand out from the surface.
      _coinContainer.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
      _coinContainer.transform.localEulerAngles = _coinContainer.transform.localEulerAngles - Vector3.right * 90f;

      // Subscribes once per Initialize; _OnAbilityGenerated then reacts to abilities learned for
      // this region.
      EventManager.Instance.OnAbilityGenerated += _OnAbilityGenerated;

      this.Reset();

      return true;
    }
    //-------------------------------------------------------------------------
    public void Reset()
    {
      // globalTable must be set before _ResetRegionState, which divides InitialBioccs by the
      // region count.
      globalTable = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(Assets.Script.Manager.WorldManager.Instance.GlobalTableReadLine);

      // For example, a MaxAwareness of 800 against a world MaxRegionAwareness of 1000 gives 0.8.
      _regionAwarenessPercentage = this.MaxAwareness / WorldManager.Instance.MaxRegionAwareness;

      this._ResetRegionState();

      // Gold Coin currency
      currencyAwarenessDatas.Clear();

      _showTime             = 0;
      _currencyNotCollect   = 0.0f;
      _coinCount            = 0;
      comboProfitList.Clear();
      // Refunds and recycles any coins still on screen before the counters below are zeroed.
      this._ClearCoinContainer();
      _comboCoinCount       = 0;

      // Laborers
      shelterCityList.Clear();

      // Trade Ability
      HarborIds.Clear();

      // Rebuilds the harbor list from learned import/export abilities that import into this
      // region; the Contains check keeps one entry per harbor even when several abilities share a
      // link.
      foreach (LearntAbility learntAbility in AbilityManager.Instance.AbilityDictionary.Values)
      {
        if (learntAbility.skillType == SkillType.IMPORT_EXPORT && learntAbility.ImportRegionId == this.regionId)
        {
          int harborId = this.regionId * 100 + learntAbility.affectLink;
          if (!HarborIds.Contains(harborId))
            HarborIds.Add(harborId);
        }
      }

      harborCoinContainers.Clear();

      _leoPollutionChangeValue = 0;
      _leoAwarenessChangeValue = 0;
    }
    //-------------------------------------------------------------------------
    public void _ResetRegionState()
    {
      // reset for the second or more scenario
      this.SetRegionSelected(false);
      // SetRegionDestroyed(false) still runs its full side effects: it restores landscape and
      // boundary materials, hides fogs of cities that are already destroyed and calls
      // SetDataForDestroyedCity on each city.
      this.SetRegionDestroyed(false);
      _GrayScaleRegion     (false);

      // Cleared here so that later region resets do not carry an old highlight colour.
      _currentHighlightColor = Color.clear;          // to avoid ResetRegions clear the color 

      _pollutionPoints                      = 0.0f;
      _researchAwarenessPoints              = 0.0f;
      // The initial bio CCS is split evenly across regions; for example, 100 over 6 regions gives
      // about 16.67 each.
      _bioResearchPoints                    = globalTable.InitialBioccs / WorldManager.Instance.GetRegionDictionary().Count;
      _bioResearchDeltaPoints               = 0.0f;

      _hasCurrencyCollectionEnhanced  = false;
      _hasCurrencyCostReceded         = false;
      _currencyByDisasterNotCollect   = 0.0f;
      _isPollutionAbilityLearned      = false;
      _isRegionFogFlashing = false;

      _maxPollutionPoints                      = 0.0f;
      // The pollution maximum is the sum over all cities, and GetRegionPollutionPercent and the
      // carbon chart divide by it.
      foreach (int item in sourceNodeDictionary.Keys)
      {
        _maxPollutionPoints                    += sourceNodeDictionary[item].MaxPollutionPoints;
      }
    }
    //-------------------------------------------------------------------------
    public int GetAliveCityCount
    {
      // Counts cities whose GetIsDestroyed is false; _UpdateDataCollection divides this by the
      // total city count.
      get
      {
        int count = 0;
        foreach (SourceNode node in sourceNodeDictionary.Values)
        {
          if (!node.GetIsDestroyed())
          {
            count++;
          }
        }
        return count;
      }
    }
    //-------------------------------------------------------------------------
    public List<int> GetAliveCityList()
    {
      // Returns the ids of cities still standing, in the dictionary's enumeration order.
      List<int> res = new List<int>();
      foreach (SourceNode node in sourceNodeDictionary.Values)
      {
        if (!node.GetIsDestroyed())
        {
          res.Add(node.m_sourceId);
        }
      }

      return res;
    }
    //-------------------------------------------------------------------------
    public float RegionHealthPoint
    {
      // The sum of current city health, which _UpdateDataCollection uses as the population
      // numerator.
      get
      {
        float res = 0;
        foreach (SourceNode node in sourceNodeDictionary.Values)
          res += node.CityHealthPoint;

        return res;
      }
    }
    //-------------------------------------------------------------------------
    public float RegionInitialHealthPoint
    {
      // The sum of the initial city health, the population denominator, which stays fixed as
      // cities lose health.
      get
      {
        float res = 0;
        foreach (SourceNode node in sourceNodeDictionary.Values)
          res += node.CityInitHealthPoint;

        return res;
      }
    }
    //-------------------------------------------------------------------------
    public void SendAffectedEvent()
    {
      EventManager.Instance.DispatchEvent(new OnRegionAffectedArgs(regionId));
    }
    //-------------------------------------------------------------------------
    public void SendKillEvent(float killRate)
    {
      EventManager.Instance.DispatchEvent(new OnRegionKillArgs(regionId, killRate));
    }
    //-------------------------------------------------------------------------
    public float GetShelterModify()
    {
      // Returns 0 when no shelter-modify ability is learned for this region.
      if (AbilityManager.Instance.LearntShelterModify.ContainsKey(this.regionId))
      {
        return AbilityManager.Instance.LearntShelterModify[this.regionId].shelterModify;
      }
      return 0f;
    }
    //-------------------------------------------------------------------------
    #endregion

    #region MonoBehaviour Callbacks (private)

    //-------------------------------------------------------------------------
    void Start ()
    {
      
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// Fog flash check per region
    /// </summary>
    //-------------------------------------------------------------------------
    void Update()
    {
      // True when any city's fog is flashing; with no cities it stays false.
      bool isDestroyed = false;
      foreach (SourceNode sNode in sourceNodeDictionary.Values)
      {
        isDestroyed |= sNode.IsCityFogFlashing;
      }

      // All fogs stop flashing
      if (!isDestroyed)
      {
        // Only transitions call OnFlashRegionFogs, so WorldManager gets one register or unregister
        // per change instead of one per frame.
        if (this._isRegionFogFlashing)      // Not in list
        {
          this.OnFlashRegionFogs(false);
        }
      }
      else
      {
        if (!this._isRegionFogFlashing)     // In list
        {
          this.OnFlashRegionFogs(true);
        }
      }
    }
    //-------------------------------------------------------------------------
    public void InitMoneyPackVFX_Icon()
    {
      // Creates the icon from a prefab under moneyPointObject, faces it toward the Earth centre
      // and hides it at once without animation until a profit stream starts.
      GameObject moneyPack = Instantiate(WorldManager.Instance.moneyPackPrefab);
      this.moneyPackVFX = moneyPack.GetComponent<VFXMoneyPack_Icon>();
      this.moneyPackVFX.transform.SetParent(this.moneyPointObject.transform, false);
      this.moneyPackVFX.transform.LookAt(GameConstConfig.earthcenter);
      this.moneyPackVFX.Initialize();
      this._ShowHideMoneyPack(false, false);
    }
    //-------------------------------------------------------------------------
    public void CreateMoneyPackVFX_Ring()
    {
      // Taken from the object pool for each new normal coin; moneyPackRing is overwritten, so it
      // refers to the latest ring only.
      GameObject result   = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.MONEY_PACK_RING_VFX);
      VFXMoneyPack_Ring spinRing = result.GetComponent<VFXMoneyPack_Ring>();
      spinRing.transform.SetParent(this.moneyPointObject.transform, false);
      spinRing.transform.LookAt(GameConstConfig.earthcenter);
      spinRing.Initialize();
      this.moneyPackRing = spinRing;
    }
    //-------------------------------------------------------------------------
    #endregion

    #region Updates "per X" (protected)

    public void OnUpdatePerPeriod()
    {
      // The order matters: the awareness-prevent countdown ticks first, cities update next, then
      // the region totals, then the currency, and the HUD figures come last.
      this._CheckAwarenessPreventAbility();
      //
      // Update cities
      //
      foreach (SourceNode node in sourceNodeDictionary.Values)
      {
        node.OnUpdate();
      }

      // This step reads GetCCSProgressStatsForHUD, which still holds the previous period's value
      // because _HUD_CCSProgressStats is recomputed further down.
      this._UpdateRegionPollutionAndAwareness();
      this._UpdateCurrency();

      if (_isRegionDestroyed)
      {
        _HUD_AwarenessStats = 0f;
        _HUD_CCSProgressStats = 0f;
      }
      else
      {
        // RegionAwarenessPercentage times awareness over MaxAwareness reduces to awareness over
        // the world maximum; for example, 0.8 * (200 / 800) = 0.2. It reads 0 while awareness rise
        // is prevented.
        _HUD_AwarenessStats = RegionAwarenessPercentage * (this.GetRegionResearchAwarenessPoints() / MaxAwareness );
        // Phase1 and Phase2 have their own multipliers, and every other phase falls to P3.
        float phaseMultiplier = 1.0f;
        if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase1)
          phaseMultiplier = WorldManager.Instance.GlobalTable.P1PerBudgetModify;
        else if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase2)
          phaseMultiplier = WorldManager.Instance.GlobalTable.P2PerBudgetModify;
        else
          phaseMultiplier = WorldManager.Instance.GlobalTable.P3PerBudgetModify;

        float globalModify = 0f;
        // An optional world-reaction modifier raises or lowers the budget, for example by 0.2 for
        // +20%.
        if (WorldManager.Instance.currentWorldReaction.globalModifierDic.ContainsKey(WorldReactionModifiedType.GLOBAL_RESEARCH_BUDGET))
        {
          globalModify = WorldManager.Instance.currentWorldReaction.globalModifierDic[WorldReactionModifiedType.GLOBAL_RESEARCH_BUDGET];
        }

        // For example, awareness 250 with PerBudgetResearchAwareness 100 floors to 2; adding an
        // initial budget of 3 gives 5, then 5 * (1 + 0.2) * 0.5 = 3.
        _HUD_CCSProgressStats = (Mathf.Floor(this.GetRegionResearchAwarenessPoints() / globalTable.PerBudgetResearchAwareness) + regionTable.InitialResearchBudget) * (1.0f + globalModify) * phaseMultiplier;
      }

      _UpdateDataCollection();
    }
    //-------------------------------------------------------------------------
    public void OnFlashRegionFogs(bool isFlash)
    {
      // Registering with WorldManager lets it track every region that has flashing fogs;
      // unregistering also clears the coin popup counters for the turn.
      if (isFlash)
      {
        WorldManager.Instance.OnRegisterFlashFogRegion(this.regionId);
      }
      else
      {
        WorldManager.Instance.OnUnRegisterFlashFogRegion(this.regionId);
        this._ClearCoinPopupTurnData();
      }

      _isRegionFogFlashing = isFlash;
    }

    #endregion
    
    #region getter

    public float GetAwarenessStatsForHUD()
    {
      return _HUD_AwarenessStats;
    }
    // -------------------------------------------------------------------------
    public float GetCCSProgressStatsForHUD()
    {
      return _HUD_CCSProgressStats;
    }
    //--------------------------------------------------------------------------
    public int GetLeoLabCount()
    {
      int res       = 0;
      // Counts this region's cities that appear in WorldManager's Leo lab list.
      Region region = WorldManager.Instance.GetRegionDictionary()[this.regionId];
      foreach (SourceNode node in region.sourceNodeDictionary.Values)
      {
        if (WorldManager.Instance.PM_GetLeoLabList().Contains(node.m_sourceId))
          res++;
      }
      return res;
    }
    //--------------------------------------------------------------------------
    #endregion

    #region Shelter

    protected bool InsertShelterCity(int cityId)
    {
      // Duplicate ids are rejected and return false. The id must be a key of sourceNodeDictionary,
      // because the shelter countdown is started on that node.
      if (!shelterCityList.Contains(cityId))
      {
        shelterCityList.Add(cityId);
        this.sourceNodeDictionary[cityId].StartCountDownForShelter();
        return true;
      }
      return false;
    }
    //--------------------------------------------------------------------------
    public void RemoveShelterCity(int cityId)
    {
      // Stops the city's shelter countdown only when the city is currently listed; unknown ids do
      // nothing.
      if (shelterCityList.Contains(cityId))
      {
        shelterCityList.Remove(cityId);
        this.sourceNodeDictionary[cityId].StopCountDownForShelter();
      }
    }
    //--------------------------------------------------------------------------
    public void BuildSheltersInAllCities()
    {
      int shelterNumber = 0;
      // Passing the full city count makes ChooseShelterCities take its "all cities" branch, so
      // every eligible city gets a shelter.
      shelterNumber     = sourceNodeDictionary.Count;
      ChooseShelterCities(shelterNumber);
      BuildShelterInCities();
    }
    //--------------------------------------------------------------------------
    public void BuildShelterInCities()
    {
      // Cities already sheltered return false from InsertShelterCity and are skipped.
      foreach (int index in newShelterCityList)
      {
        InsertShelterCity(index);
      }
    }
    //--------------------------------------------------------------------------
    public void ChooseShelterCities(int shelterNumber)
    {
      // Skips cities already listed, cities with a built shelter and destroyed cities in both
      // branches, so the result can hold fewer than shelterNumber ids.
      newShelterCityList.Clear();

      int mCount        = sourceNodeDictionary.Count;
      // just use all cities
      if (mCount <= shelterNumber)
      {
        // -------- Get all cities, shelterNumber = sourceNodeDictionary.Count --------
        foreach (int index in sourceNodeDictionary.Keys)
        {
          // With shelterNumber at least the city count, every remaining eligible city is chosen
          // without ranking.
          if (shelterCityList.Contains(index) || sourceNodeDictionary[index].IsShelterBuilt || sourceNodeDictionary[index].GetIsDestroyed())
            continue;
          newShelterCityList.Add(index);
        }
      }
      else
      {
        // -------------- Rank cities by weight points then get top ranked ones --------------
        Dictionary<int, float> weightDictionary = new Dictionary<int, float>();
        foreach (SourceNode node in sourceNodeDictionary.Values)
        {
          if (shelterCityList.Contains(node.m_sourceId) || sourceNodeDictionary[node.m_sourceId].IsShelterBuilt)
            continue;

          if(sourceNodeDictionary[node.m_sourceId].GetIsDestroyed())
            continue;

          int weightPoints  = node.GetShelterWeightPoints();
          // Each eligible city's weight is scaled by a random factor in [0, 1]; for example,
          // weight 10 with a roll of 0.3 scores 3.
          weightDictionary.Add(node.m_sourceId, weightPoints * UnityEngine.Random.Range(0.0f, 1.0f));
        }

        // OrderBy sorts ascending, so the cities with the smallest scaled weights come first and
        // the first shelterNumber of them are taken.
        System.Linq.IOrderedEnumerable<KeyValuePair<int, float>> result = weightDictionary.OrderBy(pair => pair.Value);

        int count      = 0;
        foreach (KeyValuePair<int, float> item in result)
        {
          newShelterCityList.Add(item.Key);
          count++;
          if (count >= shelterNumber)
            break;
        }
      }
    }

    #endregion
    
    #region Coins

    //-------------------------------------------------------------------------
    public void UpdateWhenGameEnd()
    {
      // Hides every coin at once by disabling the container, and hides the money pack without
      // animation.
      this._coinContainer.SetActive(false);
      this._ShowHideMoneyPack(false, false);
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// in the middle or the end of turn
    /// </summary>
    //-------------------------------------------------------------------------
    protected void _ShowHideMoneyPack(bool isShow, bool isAnimated = true)
    {
      // Forwards to the icon only when one exists; isAnimated picks between an animated and an
      // instant show or hide.
      if (this.moneyPackVFX != null)
      {
        this.moneyPackVFX.OnShowHideIcon(isShow, isAnimated);
      }
    }
    //-------------------------------------------------------------------------
    protected void _UpdateCurrency()
    {
      // A destroyed region stops producing currency, coins and combo fog.
      if (this.GetRegionDestroyed())
        return;

      // Per-turn streams go in first, then the disaster lump sum, so this period's coin check sees
      // both.
      this._UpdateCurrencyAwareness();
      this._UpdateCurrencyByDisaster();

      float currencyNotCollect = Mathf.Floor(_currencyNotCollect);
      foreach (int harborId in HarborIds)
      {
        HarborData hData = WorldManager.Instance.harborDatas[harborId];
        float harborNotCollect = Mathf.Floor(hData.currencyNotCollect);
        // Harbors use a strict greater-than, unlike the >= for normal coins; with OneCoinValue 25
        // and 2 coins out, a harbor needs more than 75 uncollected, while normal coins spawn at
        // 75.
        if (harborNotCollect - hData.coinCount * WorldManager.Instance.OneCoinValue > WorldManager.Instance.OneCoinValue)
        {
          hData.coinCount++;
          this.CreateCoinObject(harborId);
        }
      }

      // At most one normal coin spawns per call. For example, floored currency 75 with 2 coins and
      // OneCoinValue 25 gives 75 - 50 = 25 >= 25, so a third coin appears.
      if (currencyNotCollect - _coinCount * WorldManager.Instance.OneCoinValue >= WorldManager.Instance.OneCoinValue)
      {
        _coinCount++;
        this.CreateCoinObject();
        this.CreateMoneyPackVFX_Ring();
      }

      // update combo coins
      if (comboProfitList.Count > _comboCoinCount)
      {
        // Spawns one coin for each combo profit added since the last call, advancing
        // _comboCoinCount in step.
        for (int ci = _comboCoinCount; ci < comboProfitList.Count; ci++)
        {
          _comboCoinCount++;
          this._CreateComboCoinObject(comboProfitList[ci]);
        }
      }

      //update combo fog
      if (comboCarbonlist.Count > 0)
      {
        for (int ci = 0; ci < comboCarbonlist.Count; ci++)
        {
          // Each recorded carbon amount is applied to every city's fog, and the list is cleared so
          // each amount is applied once.
          this._OnExpandFogForCombo(comboCarbonlist[ci]);
        }
        comboCarbonlist.Clear();
      }
    }
    //-------------------------------------------------------------------------
    public bool CanCollectCoin()
    {
      // True if any harbor, normal or combo coin is outstanding.
      bool toReturn = false;
      foreach (int harborId in HarborIds)
      {
        HarborData hData = WorldManager.Instance.harborDatas[harborId];
        if (hData.coinCount > 0)
        {
          toReturn = true;
          break;
        }
      }
      if (_coinCount > 0)
      {
        toReturn = true;
      }
      if (_comboCoinCount > 0)
      {
        toReturn = true;
      }
      return toReturn;
    }
    //-------------------------------------------------------------------------
    public void CreateCoinObject(int harborId = -1)
    {
      // 创建金币考虑因素
      // 海港
      // 游戏后段

      SoundManager.PlayCoinFireSFX(ESFXType.COIN);
      // Send event to DebugManager in case DebugManager need
      EventManager.Instance.DispatchEvent(new OnProfitCoinGenerateEventArgs(this.regionId));

      // Generate 1 coin object from the Object Pool
      GameObject coinBase   = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN);
      // Sets the spawned coin's play speed through WorldManager before it is placed.
      WorldManager.Instance.InitializeObjectPlaySpeed(coinBase);

      // Harbor coins scatter over 15% of the normal offset range; for example, a CoinMaxXOffset of
      // 2 gives ±0.3 instead of ±2.
      float coinRepeatingRatio = 1f;
      // if harbor - change parent
      if(harborId == -1)
      {
        coinBase.transform.SetParent(_coinContainer.transform);
      }
      else
      {
        coinRepeatingRatio = 0.15f;
        GameObject coinContainer = null;
        if (harborCoinContainers.ContainsKey(harborId))
        {
          coinContainer = harborCoinContainers[harborId];
        }
        else
        {
          // Created on first use for each harbor, placed at the harbor object's position and
          // parented under _coinContainer so that clearing finds it.
          coinContainer = new GameObject();
          coinContainer.name = "harborCoinContainer_" + harborId;
          coinContainer.transform.SetParent(_coinContainer.transform, false);
          coinContainer.transform.position = WorldManager.Instance.harborDatas[harborId].HarborObj.transform.position;
          harborCoinContainers.Add(harborId, coinContainer);
        }

        coinBase.transform.SetParent(coinContainer.transform);
      }

      // Set coinBase (gameObject) transform
      coinBase.transform.localPosition  = Vector3.zero;
      coinBase.transform.localScale     = Vector3.one;

      // Faces the coin along its world position projected on the XZ plane, normalized by its
      // length.
      Vector3 coinForwardVector = new Vector3(coinBase.transform.position.x, 0f, coinBase.transform.position.z);
      coinBase.transform.forward = coinForwardVector / coinForwardVector.magnitude;

      // Find the GonObject's animator
      Animator coinAnimator = coinBase.GetComponent<Animator>();
      // The tag marks the coin's animator with WorldManager's tag_animator.
      coinAnimator.gameObject.tag = WorldManager.Instance.tag_animator;

      // Assign an operator to the coinAnimator
      if (UnityEngine.Random.Range(-1f, 1f) > 0f)
      {
        // A random sign picks one half of the range, giving a scatter offset anywhere in [-max,
        // max] for each axis.
        coinAnimator.SetFloat("Coin_X", UnityEngine.Random.Range(0f, WorldManager.Instance.CoinMaxXOffset * coinRepeatingRatio));
      }
      else
      {
        coinAnimator.SetFloat("Coin_X",  UnityEngine.Random.Range(-WorldManager.Instance.CoinMaxXOffset * coinRepeatingRatio, 0f));
      }
      if (UnityEngine.Random.Range(-1f, 1f) > 0f)
      {
        coinAnimator.SetFloat("Coin_Y", UnityEngine.Random.Range(0f, WorldManager.Instance.CoinMaxYOffset * coinRepeatingRatio));
      }
      else
      {
        coinAnimator.SetFloat("Coin_Y", UnityEngine.Random.Range(-WorldManager.Instance.CoinMaxYOffset * coinRepeatingRatio, 0f));
      }

      // Send reference of the region this coin belongs to and other logic vars. to CurrencyCoin
      CurrencyCoin intCurrencyCoin = coinBase.GetComponent<CurrencyCoin>();
      // The coin stores its region, harbor id (-1 for normal coins) and zero combo profit, so
      // RemoveCoinById can route it back on collection.
      intCurrencyCoin.ParentRegion = this;
      intCurrencyCoin.harborId     = harborId;
      intCurrencyCoin.comboProfit  = 0;
      intCurrencyCoin.GenerateGameTime = TimeManager.Instance.gameTime;
    }
    //-------------------------------------------------------------------------
    protected void _CreateComboCoinObject(int profit)
    {
      // 创建金币考虑因素
      // 海港
      // 游戏后段
      GameObject coinBase = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COMBO_COIN);
      WorldManager.Instance.InitializeObjectPlaySpeed(coinBase);

      coinBase.transform.SetParent(_coinContainer.transform);

      coinBase.transform.localPosition = Vector3.zero;
      coinBase.transform.localScale = Vector3.one;
      Vector3 coinForwardVector = new Vector3(coinBase.transform.position.x, 0f, coinBase.transform.position.z);
      coinBase.transform.forward = coinForwardVector / coinForwardVector.magnitude;

      //// Find the GonObject's animator
      float coinRepeatingRatio = 1f;
      // Combo coins can nest several animators, so each child animator gets the tag.
      Animator[] allAnimator = coinBase.GetComponentsInChildren<Animator>();
      for (int ai = 0; ai < allAnimator.Length; ai++)
      {
        allAnimator[ai].gameObject.tag = WorldManager.Instance.tag_animator;
      }

      // Send reference of the region this coin belongs to
      CurrencyCoin intCurrencyCoin = coinBase.GetComponent<CurrencyCoin>();
      intCurrencyCoin.ParentRegion = this;
      intCurrencyCoin.harborId = -1;
      // A nonzero comboProfit is what marks this coin as a combo coin when it is cleared or
      // collected.
      intCurrencyCoin.comboProfit = profit;
      intCurrencyCoin.GenerateGameTime = TimeManager.Instance.gameTime;
    }
    //-------------------------------------------------------------------------
    protected void _OnExpandFogForCombo(float carbonEmission)
    {
      foreach (SourceNode sNode in sourceNodeDictionary.Values)
      {
        sNode.OnExpandFogManuallyForCombo(carbonEmission);
      }
    }
    //-------------------------------------------------------------------------
    public void OnCollectCurrency()
    {
    }
    //-------------------------------------------------------------------------
    public void IncreaseCoinCount(int coinCount)
    {
      // Adjusts the spawned-coin counter directly; _UpdateCurrency compares currency against this
      // count.
      _coinCount += coinCount;
    }
    //-------------------------------------------------------------------------
    public void OnCollectOneCoin(int harborId = -1)
    {
      // Normal coins debit the region's uncollected currency and count. Harbor coins debit the
      // matching HarborData, so the spawn checks in _UpdateCurrency stay consistent.
      if (harborId == -1)
      {
        _currencyNotCollect -= WorldManager.Instance.OneCoinValue;
        _coinCount--;
      }
      else
      {
        HarborData hData = WorldManager.Instance.harborDatas[harborId];
        hData.currencyNotCollect -= WorldManager.Instance.OneCoinValue;
        hData.coinCount--;
      }
    }
    //-------------------------------------------------------------------------
    public void OnCollectComboCoin(int profit = -1)
    {
      // Removes only the first entry equal to profit, while the count drops by one even when no
      // entry matches.
      if (comboProfitList.Contains(profit))
      {
        comboProfitList.Remove(profit);
      }
      _comboCoinCount--;
    }
    //-------------------------------------------------------------------------
    protected void _ClearCoinContainer()
    {
      List<GameObject> normalCoins = new List<GameObject>();
      List<GameObject> harborCoins = new List<GameObject>();
      // Harbor coins sit one level deeper inside their harbor container and are collected from
      // there. Only active children are taken, since pooled inactive coins may remain as children.
      foreach (Transform coin in this._coinContainer.transform)
      {
        if (this.harborCoinContainers.ContainsValue(coin.gameObject))
        {
          foreach (Transform sonCoin in coin)
          {
            if (sonCoin.gameObject.activeSelf)
              harborCoins.Add(sonCoin.gameObject);
          }
          continue;
        }

        if (coin.gameObject.activeSelf)
        {
          normalCoins.Add(coin.gameObject);
        }
      }

      for (int ci = 0; ci < harborCoins.Count; ci++)
      {
        CurrencyCoin thisCoin = harborCoins[ci].GetComponent<CurrencyCoin>();
        if (thisCoin != null)
        {

          // Each cleared harbor coin pays one OneCoinValue of DFP as it is recycled.
          GameObject normalCoin = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
          normalCoin.transform.position = thisCoin.transform.position;

          // 出金币后，让DFP数值发生变化
          DarkForceManager.Instance.IncreaseDFP((int)WorldManager.Instance.OneCoinValue);
          SimpleObjectPool.Instance.RecycleObject(harborCoins[ci]);
        }
      }

      for (int ci = 0; ci < normalCoins.Count; ci++)
      {
        int comboProfit = 0;
        GameObject thisCoinObj = normalCoins[ci];
        CurrencyCoin thisCoin = normalCoins[ci].GetComponent<CurrencyCoin>();
        if (thisCoin != null)
        {
          comboProfit = thisCoin.comboProfit;
          // A nonzero comboProfit marks a combo coin, which pays its own profit as DFP; other
          // coins pay OneCoinValue.
          if (comboProfit != 0)
          {
            GameObject comboCoin = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_COMBO);
            comboCoin.transform.position = thisCoin.GoldMesh.transform.position;
            // 出金币后，让DFP数值发生变化
            DarkForceManager.Instance.IncreaseDFP(comboProfit);
            if (comboProfitList.Contains(comboProfit))
            {
              comboProfitList.Remove(comboProfit);
            }
            _comboCoinCount--;
          }
          else
          {
            GameObject normalCoin = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
            normalCoin.transform.position = thisCoinObj.transform.position;
            // 出金币后，让DFP数值发生变化
            DarkForceManager.Instance.IncreaseDFP((int)WorldManager.Instance.OneCoinValue);
            _coinCount--;
          }
          SimpleObjectPool.Instance.RecycleObject(thisCoinObj);
        }
      }
      // All harbor and normal counts are zeroed at the end, so the container and the counters
      // agree after a clear.
      foreach (int harborId in HarborIds)
      {
        HarborData hData = WorldManager.Instance.harborDatas[harborId];
        hData.coinCount = 0;
      }
      _coinCount = 0;

    }
    //-------------------------------------------------------------------------
    public void RemoveCoinById(CurrencyCoin coin)
    {
      // Routes collection by coin type: combo coins have harborId -1 and profit > 0, normal coins
      // have harborId -1, and the rest are harbor coins.
      if (coin == null)
        return;
      if (coin.harborId == -1)
      {
        int profit = coin.comboProfit;
        if (profit > 0)
        {
          this.OnCollectComboCoin(profit);
          GameObject comboCoin = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_COMBO);
          comboCoin.transform.position = coin.GoldMesh.transform.position;
          // 出金币后，让DFP数值发生变化
          DarkForceManager.Instance.IncreaseDFP(profit);
        }
        else
        {
          this.OnCollectOneCoin(coin.harborId);
          GameObject normalCoin = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
          normalCoin.transform.position = coin.transform.position;
          // 出金币后，让DFP数值发生变化
          DarkForceManager.Instance.IncreaseDFP((int)WorldManager.Instance.OneCoinValue);
        }
      }
      else
      {
        this.OnCollectOneCoin(coin.harborId);
        GameObject normalCoin = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
        normalCoin.transform.position = coin.transform.position;
        // 出金币后，让DFP数值发生变化
        DarkForceManager.Instance.IncreaseDFP((int)WorldManager.Instance.OneCoinValue);

        if (WorldManager.Instance.harborDatas.ContainsKey(coin.harborId))
        {
          // Keeps the harbor count from going below zero after the decrement in OnCollectOneCoin.
          WorldManager.Instance.harborDatas[coin.harborId].coinCount = Mathf.Max(WorldManager.Instance.harborDatas[coin.harborId].coinCount, 0);
        }
      }

      SoundManager.PlayCoinFireSFX(ESFXType.COIN_IN);
      // Returns the collected coin to the pool after its collect effect and DFP have been handled.
      SimpleObjectPool.Instance.RecycleObject(coin.gameObject);
    }
    //-------------------------------------------------------------------------
    #endregion

    #region Pollution Hurt - for each turn


    // currency and awareness would moved at the same time
    protected  virtual void _UpdateCurrencyAwareness()
    {
      // no currency datas
      if (this.currencyAwarenessDatas.Count == 0)
      {
        // With no active streams, the money pack is hidden and _showTime is not advanced.
        this._ShowHideMoneyPack(false);
        return;
      }

      float totalPerTurn = 0.0f;
      List<CurrencyAwarenessData> toRemove = new List<CurrencyAwarenessData>();
      foreach (CurrencyAwarenessData item in currencyAwarenessDatas)
      {
        // Each stream's id must exist in AbilityDictionary; import/export streams route profit to
        // their harbor key.
        LearntAbility ability = AbilityManager.Instance.AbilityDictionary[item.id];
        if (ability.skillType == SkillType.IMPORT_EXPORT)
        {
          int harborId = this.regionId * 100 + ability.affectLink;
       
          HarborData hData = WorldManager.Instance.harborDatas[harborId];
          if (hData.IsActive)
          {
            // Profit and awareness for a harbor stream are advanced only while its harbor is
            // active; an inactive harbor drops the stream without advancing it.
            hData.currencyNotCollect    += item.UpdateProfit();
            _IncreaseResearchAwareness(item.UpdateAwareness());
          }
          else
          {
            toRemove.Add(item);
          }
        }
        else
        {
          // Non-harbor profit goes to the region and into totalPerTurn, which drives the money
          // pack ring speed.
          var currentChangeValue = item.UpdateProfit();
          _currencyNotCollect += currentChangeValue;
          totalPerTurn += currentChangeValue;
          _IncreaseResearchAwareness(item.UpdateAwareness());
        }

        // The Contains check keeps an item from being queued twice. Removal happens after the loop
        // because removing from a List during foreach throws.
        if (!toRemove.Contains(item) && item.IsFinishedChange())
        {
          toRemove.Add(item);
        }
      }

      if (this.moneyPackVFX != null)
      {
        this.moneyPackVFX.OnUpdateRingSpeed(totalPerTurn);
        // Hides the money pack when no non-harbor profit came in this period.
        if (totalPerTurn <= 0f)
        {
          this._ShowHideMoneyPack(false);
        }
      }

      foreach (CurrencyAwarenessData item in toRemove)
      {
        currencyAwarenessDatas.Remove(item);
      }
      toRemove.Clear();

      _showTime++;
    }
    //-------------------------------------------------------------------------
    protected void _ClearCoinPopupTurnData()
    {
      _coinPopupOneTurn = 0f;
      _coinPopupTotal = 0f;
    }
    //-------------------------------------------------------------------------
    public float GetCurrencyByDisaster()
    {
      return _currencyByDisasterNotCollect;
    }
    //-------------------------------------------------------------------------
    public void SetCurrencyByDisaster(float currency)
    {
      // Only the first disaster payout after a reset is stored; later calls are ignored until
      // _ResetRegionState clears the flag.
      if (!_hasCurrencyCollectionEnhanced)
      {
        _currencyByDisasterNotCollect = currency;
        _hasCurrencyCollectionEnhanced = true;
      }
    }
    //-------------------------------------------------------------------------
    protected void _UpdateCurrencyByDisaster()
    {
      // The disaster payout moves into the normal uncollected pool once and is then zeroed, so it
      // is counted for one period only.
      this._currencyNotCollect            += this._currencyByDisasterNotCollect;
      this._currencyByDisasterNotCollect  = 0.0f;
    }
    //-------------------------------------------------------------------------
    protected void _CheckAwarenessPreventAbility()
    {
      if (AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(regionId))
      {
        // The countdown is decremented once per period; the end event fires only on the period it
        // drops from positive to zero or below.
        if (AbilityManager.Instance.LearntAwarenessPreventRise[regionId].stopAwarenessTurn > 0)
        {
          AbilityManager.Instance.LearntAwarenessPreventRise[regionId].stopAwarenessTurn--;

          if (AbilityManager.Instance.LearntAwarenessPreventRise[regionId].stopAwarenessTurn <= 0)
          {
            EventManager.Instance.DispatchEvent(new AwarenessCountDownEndEventArgs(this.regionId));
          }
        }
      }
    }
    #endregion

    #region REGION STATUS

    //-------------------------------------------------------------------------
    public bool GetRegionSelected()
    {
      return _isRegionSelected;
    }
    //-------------------------------------------------------------------------
    public void SetRegionSelected(bool isSelected)
    {
      // Reapplies the boundary material so the selection state is visible right away.
      _isRegionSelected = isSelected;

      // Handle the visual effects
      this._UpdateBoundaryVisualEffects();
    }
    //-------------------------------------------------------------------------
    public bool GetRegionDestroyed()
    {
      return _isRegionDestroyed;
    }
    //-------------------------------------------------------------------------
    public void SetRegionDestroyed(bool isDestroyed)
    {
      // All the destroyed-state side effects run for both true and false.
      _isRegionDestroyed = isDestroyed;

      // Handle the visual effects
      this._GrayScaleRegion(isDestroyed);
      this._HideAllCityFogs();
      this._SetDataForDestroyedRegion();
      this._ShowHideMoneyPack(false);
    }

    public bool IsRegionFogFlashing { get { return _isRegionFogFlashing; } }
    //-------------------------------------------------------------------------
    public Color GetCurrentHighlightColor()
    {
      return _currentHighlightColor;
    }
    //-------------------------------------------------------------------------

    public float RegionAwarenessPercentage      { get { return _regionAwarenessPercentage; } }
    public bool  IsPollutionAbilityLearned      { get { return _isPollutionAbilityLearned; } }
    public float BioResearchDeltaPoints         { get { return _bioResearchDeltaPoints; } }
    public List<int> NewShelterCityList         { get { return newShelterCityList; } set { newShelterCityList = value; } }
    public SortedDictionary<int, DataCollection> RegionDataDic { get { return regionDataDic; } }
    public float leoPollutionChangeValue        { get { return _leoPollutionChangeValue; } }
    public float leoAwarenessChangeValue        { get { return _leoAwarenessChangeValue; } }
    public GameObject coinContainer             { get { return _coinContainer; } }
    #endregion

    #region Region Ability

    /// <summary>
    /// Returns 0 instead of dividing when no per-turn amount has been recorded; for example, totals
    /// of 70 over 15 per turn give about 4.67.
    /// </summary>
    public float CoinPopupTurns         { get { if (_coinPopupOneTurn == 0.0f) return 0.0f; else return _coinPopupTotal / _coinPopupOneTurn; } }
    //-------------------------------------------------------------------------

    /// <summary>
    /// start count down for a new gold coin and awareness points
    /// </summary>
    public void AddContinuesPollutionAwareness(int id, float profitOneTurn, float profitTotal, float awarenessOneTurn, float awarenessTotal)
    {
      // The new stream starts with nothing applied; _UpdateCurrencyAwareness advances it each
      // period.
      CurrencyAwarenessData ability = new CurrencyAwarenessData();
      ability.id = id;
      ability.profitOneTurn = profitOneTurn;
      ability.profitTotal = profitTotal;
      ability.awarenessOneTurn = awarenessOneTurn;
      ability.awarenessTotal = awarenessTotal;

      // Totals at or above 9999 add exportFogExpansionTurns to both popup counters instead of the
      // given profits.
      if (profitTotal >= 9999.0f)
      {
        this._coinPopupOneTurn += WorldManager.Instance.exportFogExpansionTurns;
        this._coinPopupTotal += WorldManager.Instance.exportFogExpansionTurns;
      }
      else
      {
        this._coinPopupOneTurn += profitOneTurn;
        this._coinPopupTotal += profitTotal;
      }

      // add the skill to the dictionary
      currencyAwarenessDatas.Add(ability);

      if (profitTotal >= 9999.0f)
      {
        Debug.LogWarning("Be careful for the money pack vfx!");
      }
      else if (profitTotal > 0.0f)        // set the money pack vfx
      {
        // The money pack restarts with the profit still owed by every non-harbor stream, this one
        // included.
        float totalProfit = this.GetRegionProfitTotalLeft();
        this.moneyPackVFX.OnReset(totalProfit, 0f, WorldManager.Instance.OneCoinValue, 0f);
        this._ShowHideMoneyPack(true);
      }
    }
    //-------------------------------------------------------------------------
    public float GetRegionProfitTotalLeft()
    {
      // Harbor streams are excluded because their profit goes to harbor coins, not the region's
      // money pack.
      float res = 0f;
      foreach (CurrencyAwarenessData item in currencyAwarenessDatas)
      {
        LearntAbility ability = AbilityManager.Instance.AbilityDictionary[item.id];
        if (ability.skillType != SkillType.IMPORT_EXPORT)
        {
          res += item.GetProfitTotalLeft();
        }
      }
      return res;
    }

    //-------------------------------------------------------------------------
    public void UpdateDisasterAwarenessPoints(float point)
    {
      float awarenessPreventDisaster = 0.0f;
      if (AbilityManager.Instance.LearntAwarenessPreventDisaster.ContainsKey(this.regionId))
      {
        awarenessPreventDisaster = AbilityManager.Instance.LearntAwarenessPreventDisaster[this.regionId].disasterAwarenessReduce;
        // The reduction is clamped to [0, 1]; for example, 10 points with a 0.3 reduction raise
        // awareness by 7.
        awarenessPreventDisaster = Mathf.Clamp(awarenessPreventDisaster, 0.0f, 1.0f);
      }

      float toIncrease = point * (1 - awarenessPreventDisaster);
      _IncreaseResearchAwareness(toIncrease);
    }
    //-------------------------------------------------------------------------
    public float GetRegionResearchAwarenessPoints()
    {
      // Reports 0 while a prevent-rise countdown is running, without changing the stored points.
      if (AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(regionId))
      {
        if (AbilityManager.Instance.LearntAwarenessPreventRise[regionId].stopAwarenessTurn > 0)
        {
          return 0.0f;
        }
      }
      return _researchAwarenessPoints;
    }
    //-------------------------------------------------------------------------
    public float RegionBioResearchPoints
    {
      get
      {
        return _bioResearchPoints;
      }
      set
      {
        _bioResearchPoints = value;
      }
    }
    //-------------------------------------------------------------------------
    public float GetHUDPollutionPointsOfRegion()
    {
      // A destroyed region reports no HUD pollution; otherwise it sums each city's HUD value.
      if (_isRegionDestroyed)
        return 0f;

      float res = 0f;
      foreach (SourceNode source in sourceNodeDictionary.Values)
      {
        res += source.GetHUDPollutionPointsOfCity();
      }
      return res;
    }
    //-------------------------------------------------------------------------
    public float GetRegionPollutionPoints()
    {
      return _pollutionPoints;
    }
    //-------------------------------------------------------------------------
    public float GetRegionTotalPollutionPoints()
    {
      return _maxPollutionPoints;
    }
    //-------------------------------------------------------------------------
    public void ReduceAwareness(float awareness)
    {
      // Consumes pending awareness from streams in list order so they do not add it back later,
      // then subtracts the full amount. For example, pending 5 and 10 with a reduction of 8 fill
      // the first stream and add 3 to the second.
      float remaining = awareness;
      foreach (CurrencyAwarenessData item in currencyAwarenessDatas)
      {
        if (remaining > 0f)
        {
          if (item.awarenessTotal - item.changedAwareness < remaining)
          {
            remaining -= item.awarenessTotal - item.changedAwareness;
            item.changedAwareness = item.awarenessTotal;
          }
          else
          {
            item.changedAwareness += remaining;
            remaining = 0f;
          }
        }
        else
        {
          break;
        }
      }
      _IncreaseResearchAwareness(-awareness);
    }
    //-------------------------------------------------------------------------
    public float PotentialAwareness
    {
      get
      {
        float res = 0f;
        foreach (CurrencyAwarenessData item in currencyAwarenessDatas)
        {
          // Awareness still to be delivered by every active stream.
          res += item.awarenessTotal - item.changedAwareness;
        }
        return res;
      }
    }

    //-------------------------------------------------------------------------
    public float GetRegionPollutionPercent()
    {
      // The region's current pollution as a fraction of the sum of its cities' maxima.
      return this._pollutionPoints / this._maxPollutionPoints;
    }
    //-------------------------------------------------------------------------
    public void GetFirstSkillPercentage(ref float carbonEmission, ref float awareness, ref float profit)
    {
      int firstLevelSkillId = 0;
      // Takes the first unlocked ability belonging to this region in UnlockedAbilities order; when
      // none matches, id 0 is looked up instead.
      foreach (int index in  AbilityManager.Instance.UnlockedAbilities)
      {
        if (AbilityManager.Instance.AbilityDictionary[index].belongRegionId == regionId)
        {
          firstLevelSkillId = index;
          break;
        }
      }
      AbilityCollectionStatic effect = Singleton<StaticDataManager>.Instance.Get<AbilityCollectionStatic>(firstLevelSkillId);
      // The ref outputs keep the caller's values when no static row is found; otherwise each shown
      // value is divided by UIAbilityShowBaseValue.
      if (effect != null)
      {
        carbonEmission = effect.CarbonShow / AbilityManager.Instance.UIAbilityShowBaseValue;
        awareness = effect.AwarenessShow / AbilityManager.Instance.UIAbilityShowBaseValue;
        profit = effect.ProfitShow / AbilityManager.Instance.UIAbilityShowBaseValue;
      }
    }
    //-------------------------------------------------------------------------
    public float MaxAwareness
    {
      get
      {
        return regionTable.MaxResearchAwareness;
      }
    }
    //-------------------------------------------------------------------------
    public float GetAwarenessPercent
    {
      get
      {
        // Divides by the world maximum, not this region's MaxAwareness, and reports 0 while
        // prevent-rise is active.
        return GetRegionResearchAwarenessPoints() / WorldManager.Instance.MaxRegionAwareness;
      }
    }
    //-------------------------------------------------------------------------
    public float GetAwarenessPercentAfterReduce(float reduceValue)
    {
      float awarenessAfterReduce = GetRegionResearchAwarenessPoints() - reduceValue;
      // Clamped at zero; for example, awareness 30 reduced by 50 reports 0.
      if (awarenessAfterReduce < 0)
        awarenessAfterReduce = 0;
      return awarenessAfterReduce / WorldManager.Instance.MaxRegionAwareness;
    }
    //-------------------------------------------------------------------------
    public void UpdateCCSPointsAfterSourceDead(int cityId)
    {
      // Caches the city's static row in WorldManager on first use.
      if (!WorldManager.Instance.regionCityTableDic.ContainsKey(cityId))
      {
        WorldManager.Instance.regionCityTableDic.Add(cityId, Singleton<StaticDataManager>.GetInstance().Get<RegionCityStatic>(cityId));
      }
      RegionCityStatic regionCity = WorldManager.Instance.regionCityTableDic[cityId];
      float modifier = regionCity.ResearchReduceModifier;

      foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
      {
        // Every region loses the same fraction of its bio points; for example, a modifier of 0.1
        // turns 200 into 180.
        region.RegionBioResearchPoints -= region.RegionBioResearchPoints * modifier;
      }
    }
    #endregion
    
    #region private

    //-------------------------------------------------------------------------
    protected virtual void _UpdateRegionPollutionAndAwareness()
    {
      if (this.GetRegionDestroyed())
        return;

      // Cities where any Leo is staying; these get Leo work instead of passive recovery below.
      List<int> RemovingLabsSourceIds = new List<int>();
      for (int i = 0; i < CharacterManager.Instance.LeoList.Count; i++)
      {
        int m_sourceId = CharacterManager.Instance.LeoList[i].StaySourceId;
        if (m_sourceId != -1 && !RemovingLabsSourceIds.Contains(m_sourceId))
        {
          RemovingLabsSourceIds.Add(m_sourceId);
        }
      }

      // activate boss effect
      float cityThreshold = 0.0f;
      // A learned rumor ability weakens the Leo effect by leoReduce scaled through the UI show
      // factors.
      if (AbilityManager.Instance.LearntRumorLeoAbilities.ContainsKey(regionId))
      {
        cityThreshold = AbilityManager.Instance.LearntRumorLeoAbilities[regionId].leoReduce;
      }
      
      // activte import export effect
      float productExportPopModifier          = 0f;
      float productExportEmissionIncrease     = 0f;
      if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(regionId))
      {
        LearntAbility learntProduct       = AbilityManager.Instance.LearntProductAbilities[regionId];
        productExportPopModifier          += learntProduct.pollutionPopulationModifier;
        productExportEmissionIncrease     += learntProduct.pollutionIncrease;
      }
      if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(regionId))
      {
        LearntAbility learntImpExp        = AbilityManager.Instance.LearntImpExpAbilities[regionId];
        productExportPopModifier          += learntImpExp.pollutionPopulationModifier;
        productExportEmissionIncrease     += learntImpExp.pollutionIncrease;
      }

      switch (WorldManager.Instance.PM_LeoCurrentPhase)
      {
        case 0:
          _leoPollutionChangeValue = 0;
          _leoAwarenessChangeValue = 0;
          break;
        case 1:
          // For example, LeoDecreaseCarbonP1 2 with a speed modifier of 1.5, cityThreshold 0.4 and
          // LeoCarbonUiShow 5 gives 3 - 2 = 1. Phase 0 and unlisted phases leave both values at 0
          // or unchanged.
          _leoPollutionChangeValue = globalTable.LeoDecreaseCarbonP1 * WorldManager.Instance.PM_LeoSpeedNewsModifier - cityThreshold * globalTable.LeoCarbonUiShow;
          _leoAwarenessChangeValue = globalTable.LeoIncreaseResearchAwarenessP1 * WorldManager.Instance.PM_LeoSpeedNewsModifier - cityThreshold * globalTable.LeoAwarenessUiShow;
          break;
        case 2:
          _leoPollutionChangeValue = globalTable.LeoDecreaseCarbonP2 * WorldManager.Instance.PM_LeoSpeedNewsModifier - cityThreshold * globalTable.LeoCarbonUiShow;
          _leoAwarenessChangeValue = globalTable.LeoIncreaseResearchAwarenessP2 * WorldManager.Instance.PM_LeoSpeedNewsModifier - cityThreshold * globalTable.LeoAwarenessUiShow;
          break;
        case 3:
          _leoPollutionChangeValue = globalTable.LeoDecreaseCarbonP3 * WorldManager.Instance.PM_LeoSpeedNewsModifier - cityThreshold * globalTable.LeoCarbonUiShow;
          _leoAwarenessChangeValue = globalTable.LeoIncreaseResearchAwarenessP3 * WorldManager.Instance.PM_LeoSpeedNewsModifier - cityThreshold * globalTable.LeoAwarenessUiShow;
          break;
      }

      // update city emission
      foreach (SourceNode source in sourceNodeDictionary.Values)
      {
        if (WorldManager.Instance.PM_GetLeoLabList().Contains(source.m_sourceId))
        {
          // Lab cities build up Leo reduction toward their cap; with the numbers above, each
          // period adds 1 / 1.5 + 0.4 * 5 ≈ 2.67, capped at LeoCanDecreasePollutionPoints.
          if (source.LeoDecreasePollutionNumber < source.LeoCanDecreasePollutionPoints)
          {
            source.LeoDecreasePollutionNumber = source.LeoDecreasePollutionNumber + _leoPollutionChangeValue / WorldManager.Instance.PM_LeoSpeedNewsModifier + cityThreshold * globalTable.LeoCarbonUiShow;
            if (source.LeoDecreasePollutionNumber > source.LeoCanDecreasePollutionPoints)
            {
              source.LeoDecreasePollutionNumber = source.LeoCanDecreasePollutionPoints;
            }
          }
        }
        else
        {
          // Non-lab cities get pollution from population times the product or import/export
          // modifier plus the flat increase; for example, health 200 * 0.05 + 3 = 13, or 0 with no
          // such abilities.
          source.PollutionPoints = source.CityHealthPoint * productExportPopModifier + productExportEmissionIncrease;
        }

        if (source.LeoDecreasePollutionNumber > 0 && !RemovingLabsSourceIds.Contains(source.m_sourceId))
        {
          // Without a Leo present, the reduction decays faster when awareness is low; for example,
          // CarbonRecoverSpeed 4 with awareness 250 of 1000 removes 4 * 0.75 = 3, stopping at 0.
          source.LeoDecreasePollutionNumber = source.LeoDecreasePollutionNumber - globalTable.CarbonRecoverSpeed * ((MaxAwareness - _researchAwarenessPoints) / MaxAwareness);

          if (source.LeoDecreasePollutionNumber < 0)
            source.LeoDecreasePollutionNumber = 0;
        }
        else if(RemovingLabsSourceIds.Contains(source.m_sourceId))
        {
          for (int i = 0; i < CharacterManager.Instance.LeoList.Count; i++)
          {
            CharacterLeo leo = CharacterManager.Instance.LeoList[i];
            if (leo.StaySourceId == source.m_sourceId)
            {
              if (leo.ActiveState == 2)
              {
                // Influence averages the awareness and emission changes, each divided by its UI
                // show factor, and is floored at zero.
                leo.Influence = (_leoAwarenessChangeValue / globalTable.LeoAwarenessUiShow + _leoPollutionChangeValue / globalTable.LeoCarbonUiShow) / 2;
                if (leo.Influence < 0)
                  leo.Influence = 0;

                float awarenessChangeRatio = 1f;
                float emissionChangeRatio = 1f;
                // Action mode 1 suppresses awareness gain, modes 2 and 4 suppress emission
                // reduction, and mode 3 suppresses both.
                switch (WorldManager.Instance.PM_LeoActionMode)
                {
                  case 1:
                    awarenessChangeRatio = 0f;
                    break;
                  case 2:
                    emissionChangeRatio = 0f;
                    break;
                  case 3:
                    awarenessChangeRatio = 0f;
                    emissionChangeRatio = 0f;
                    break;
                  case 4:
                    emissionChangeRatio = 0f;
                    break;
                }

                // A city damaged by a disaster on this game time gets no Leo work, and its Leo is
                // shown as DISABLE.
                if (source.LastDamageByDisasterTime != TimeManager.Instance.gameTime)
                {
                  if (source.LeoDecreasePollutionNumber < source.LeoCanDecreasePollutionPoints)
                  {
                    source.LeoDecreasePollutionNumber = source.LeoDecreasePollutionNumber + _leoPollutionChangeValue * emissionChangeRatio;
                    if (source.LeoDecreasePollutionNumber > source.LeoCanDecreasePollutionPoints)
                    {
                      source.LeoDecreasePollutionNumber = source.LeoCanDecreasePollutionPoints;
                    }
                  }
                  _IncreaseResearchAwareness(_leoAwarenessChangeValue * awarenessChangeRatio);
                  // Without a rumor ability, the Leo works until its city reaches the reduction
                  // cap. With one, the Leo drives away once the value its mode still affects falls
                  // to the threshold, and otherwise shows AGAINST.
                  if (cityThreshold == 0.0f)
                  {
                    if (source.LeoDecreasePollutionNumber == source.LeoCanDecreasePollutionPoints)
                    {
                      leo.currentState = LeoState.NOT_WORK;
                    }
                    else
                    {
                      leo.currentState = LeoState.WORK;
                    }
                  }
                  else
                  {
                    if (WorldManager.Instance.PM_LeoActionMode == 1)
                    {
                      if (_leoPollutionChangeValue <= WorldManager.Instance.PM_LeoEmissionThreshold)
                      {
                        leo.currentState = LeoState.DRIVE_AWAY;
                      }
                      else
                      {
                        leo.currentState = LeoState.AGAINST;
                      }
                    }
                    else if (WorldManager.Instance.PM_LeoActionMode == 2 || WorldManager.Instance.PM_LeoActionMode == 4)
                    {
                      if (_leoAwarenessChangeValue <= WorldManager.Instance.PM_LeoAwarenessThreshold)
                      {
                        leo.currentState = LeoState.DRIVE_AWAY;
                      }
                      else
                      {
                        leo.currentState = LeoState.AGAINST;
                      }
                    }
                    else
                    {
                      leo.currentState = LeoState.AGAINST;
                    }
                  }
                }
                else
                {
                  leo.currentState = LeoState.DISABLE;
                  leo.Influence = 0;
                }
              }
              else
              {
                leo.currentState = LeoState.NONE;
                leo.Influence = 0;
              }
            }
          }
        }
      }

      // The region total is rebuilt from the city values set above.
      _pollutionPoints = 0.0f;
      foreach (SourceNode source in sourceNodeDictionary.Values)
      {
        _pollutionPoints += source.PollutionPoints;
      }

      float researchReduce = 1.0f;
      if (AbilityManager.Instance.LearntAwarenessReduce.ContainsKey(regionId))
      {
        // For example, a researchAwarenessReduce of 0.3 leaves 70% of the HUD CCS contribution.
        researchReduce = 1.0f - AbilityManager.Instance.LearntAwarenessReduce[regionId].researchAwarenessReduce;
        researchReduce = Mathf.Clamp(researchReduce, 0.0f, 1.0f);
      }

      float ccsFromHud = 0;
      float ccsFromLab = 0;

      ccsFromHud = GetCCSProgressStatsForHUD() * researchReduce;
      ccsFromLab = WorldManager.Instance.PM_CCSIncreaseFromLabs;

      this.ccsFromHud = ccsFromHud;
      this.ccsFromLab = ccsFromLab;

      // increase region's bio research points
      if (this._bioResearchPoints > 0)
      {
        if (!WorldManager.Instance.IsSequenceStart)
        {
          this._bioResearchPoints += ccsFromHud;
          this._bioResearchPoints += ccsFromLab;
          this._bioResearchDeltaPoints = ccsFromHud + ccsFromLab;
        }
      }
      else if (globalTable.InitialBioccs > 0 || SequenceManager.Instance.IsCcsTutorialHappened)
      {
        if (!WorldManager.Instance.IsSequenceStart)
        {
          this._bioResearchPoints += ccsFromHud;
          this._bioResearchPoints += ccsFromLab;
          this._bioResearchDeltaPoints = ccsFromHud + ccsFromLab;
        }
      }

    }
    //-------------------------------------------------------------------------
    private void _UpdateDataCollection()
    {
      DataCollection data = new DataCollection();
      data.populations = 0;
      float initPopulations = 0;

      // population
      data.cityNumbers = 1.0f * this.GetAliveCityCount / this.sourceNodeDictionary.Count;
      foreach (SourceNode source in sourceNodeDictionary.Values)
      {
        data.populations += source.CityHealthPoint;
        initPopulations += source.CityInitHealthPoint;
      }
      data.populations = data.populations / initPopulations;
      data.ccpProgress = WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints;
      data.awareness = this.GetAwarenessStatsForHUD();
      data.tempIncrease = (WorldManager.Instance.WorldTemperature - WorldManager.Instance.GlobalTable.InitialTempature) / (WorldManager.Instance.GlobalTable.DisplayMaxTemperature - WorldManager.Instance.GlobalTable.InitialTempature);
      data.carbonEmission = this.GetRegionPollutionPoints() / this.GetRegionTotalPollutionPoints();

      float budget            = WorldManager.Instance.GlobalTable.PerBudgetResearchAwareness; 
      int labCount            = GetLeoLabCount();
      float currentAwareness  = this.GetAwarenessStatsForHUD();
      float maxAwareness      = this.MaxAwareness;
      float bioResearchFromHarborAbility = 0f;
      switch (WorldManager.Instance.CurrentGamePhase)
      {
        case GamePhase.Phase1:
          bioResearchFromHarborAbility = globalTable.P1PerBudgetModify;
          break;
        case GamePhase.Phase2:
          bioResearchFromHarborAbility = globalTable.P2PerBudgetModify;
          break;
        case GamePhase.Phase3:
        case GamePhase.Phase4:
          bioResearchFromHarborAbility = globalTable.P3PerBudgetModify;
          break;
      }

      float currentBioResearch  = ccsFromHud + ccsFromLab;
      // For example, MaxAwareness 1000 / 100 = 10, plus budget 2 gives 12, times the largest phase
      // modifier 1.5 is 18, times chart modify 1.2 is 21.6, plus min(3 labs, 5 cities) * 1.5 =
      // 4.5, for 26.1.
      float maxBioResearch      = ((Mathf.FloorToInt(this.MaxAwareness / globalTable.PerBudgetResearchAwareness) + regionTable.InitialResearchBudget) * Mathf.Max(globalTable.P1PerBudgetModify, globalTable.P2PerBudgetModify, globalTable.P3PerBudgetModify)) * globalTable.ChartMaxResearchModify + Mathf.Min(globalTable.MaxLab, this.sourceNodeDictionary.Count) * Mathf.Max(globalTable.P1PerBudgetModify, globalTable.P2PerBudgetModify, globalTable.P3PerBudgetModify);
      data.research = currentBioResearch / maxBioResearch;

      if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO3)
      {
        // Scenario 3 instead divides by a per-region maximum looked up with regionId - 1.
        data.research = currentBioResearch / WorldManager.Instance.maxAwarenessPointsList[regionId - 1];
      }

      if (!WorldManager.Instance.IsCCPStart)
      {
        data.research = 0;
      }

      if (_isRegionDestroyed)
      {
        data.research = 0;
      }

      data.currency = (DarkForceManager.Instance.DarkForcePoints * 1.0f) / WinLoseManager.Instance.GetDFP();

      // Thins history by keeping only months divisible by a power of two. For example, a
      // month-to-limit ratio of 3 gives log2 3 ≈ 1.58, rounded up to 2, so only months divisible
      // by 4 remain.
      int roundNum = Mathf.CeilToInt(Mathf.Log((float)(WorldManager.Instance.GetMonth / WorldManager.Instance.MaxDataCollectionCount), 2));
      roundNum = (int)Mathf.Pow(2, roundNum);
      
      List<int> removeKeys = new List<int>();
      if (regionDataDic.Count > WorldManager.Instance.MaxDataCollectionCount)
      {
        foreach (int key in regionDataDic.Keys)
        {
          if (key % roundNum != 0)
          {
            removeKeys.Add(key);
          }
        }
        for (int i = 0; i < removeKeys.Count; i++)
        {
          regionDataDic.Remove(removeKeys[i]);
        }
      }
      // At most one sample per month is stored; the first one recorded for a month is kept.
      if (!regionDataDic.ContainsKey(WorldManager.Instance.GetMonth))
      {
        regionDataDic.Add(WorldManager.Instance.GetMonth, data);
      }
    }

    //-------------------------------------------------------------------------
    public void _IncreaseResearchAwareness(float awarenessPoint)
    {
      // Gains are ignored during a prevent countdown while losses still apply; the result is
      // clamped, so 790 + 30 with a max of 800 gives 800.
      if (awarenessPoint > 0.0f && WorldManager.Instance.IsInAwarenessPreventCountDown(this.regionId))
      {
        return;
      }

      _researchAwarenessPoints += awarenessPoint;

      if (_researchAwarenessPoints > this.MaxAwareness)
        _researchAwarenessPoints = this.MaxAwareness;

      if (_researchAwarenessPoints < 0.0f)
        _researchAwarenessPoints = 0.0f;
    }
    //-------------------------------------------------------------------------
    public void CheckIfDead()
    {
      // A region with no cities also counts as dead. Once it is dead, the destroyed state is
      // applied and a top-news item names the region.
      bool isDead = true;

      foreach (SourceNode item in sourceNodeDictionary.Values)
      {
        if (!item.GetIsDestroyed())
        {
          isDead = false;
          break;
        }
      }

      if (isDead)
      {
        this.SetRegionDestroyed(true);
        string longName = "LOC_UI_Ability_Tab_Abbr_" + this.regionId.ToString();

        List<string> variables = new List<string>();

        // Description
        variables.Add(longName);

        // Product to Cash + describe location
        WorldManager.Instance.AddToTopNewsList(this.regionId, variables, ENewsType.C, ENamePosition.FRONT, ELocType.REGION_DESTROYED, ENewsArea.BOTH, TimeManager.Instance.GameTime);
      }
    }
    //--------------------------------------------------------------------------
    public void UpdateBoundaryVisualEffects()
    {
      // Handle the visual effects
      this._UpdateBoundaryVisualEffects();
    }
    //-------------------------------------------------------------------------
    protected void _UpdateBoundaryVisualEffects()
    {
      // Each boundary gets the selected or plain neutral outline material from WorldManager.
      for (int i = 0; i < regionBoundaryList.Count; i++)
      {
        MeshRenderer thisRegionBoundMeshRend = regionBoundaryList[i].GetComponent<MeshRenderer>();
        if (GetRegionSelected() == true)
        {
          thisRegionBoundMeshRend.material = WorldManager.Instance.GetOutlineDictionary()[WorldManager.EOutlineMat.NEUTRAL_SEL];
        }
        else
        {
          thisRegionBoundMeshRend.material = WorldManager.Instance.GetOutlineDictionary()[WorldManager.EOutlineMat.NEUTRAL];
        }
      }
    }
    //-------------------------------------------------------------------------
    protected void _GrayScaleRegion(bool  toGrayScale)
    {
      // Only land blocks of this region change material; ice blocks and coastal blocks with zero
      // altitude weight keep their own look.
      foreach (Block item in WorldManager.Instance.GetBlockDictionary().Values)
      {
        if (item.belongRegion == null)
        {
          continue;
        }
        if (item.belongRegion.regionId != this.regionId)
        {
          continue;
        }
        if (item.IsIceBlock)
        {
          continue;
        }

        BlockListStatic blockInfo = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(item.blockId);
        if (blockInfo.Ice > 0)
        {
          continue;
        }
        if (blockInfo.Coastal && item.GetLandscape().GetLandscapeWeightByType(ELandscapeType.ALTITUDE) == 0)
        {
          continue;
        }
        if (toGrayScale)
        {
          item.SetLandscapeMaterial(ELandscapeChangeType.DESTROY);
        }
        else
        {
          item.SetLandscapeMaterial(ELandscapeChangeType.NORMAL);
        }
      }

      // The boundary becomes DEAD or NEUTRAL, which replaces any selection outline.
      for (int i = 0; i < regionBoundaryList.Count; i++)
      {
        if (toGrayScale)
        {
          MeshRenderer thisRegionBoundMeshRend = regionBoundaryList[i].GetComponent<MeshRenderer>();
          thisRegionBoundMeshRend.material = WorldManager.Instance.GetOutlineDictionary()[WorldManager.EOutlineMat.DEAD];
        }
        else
        {
          MeshRenderer thisRegionBoundMeshRend = regionBoundaryList[i].GetComponent<MeshRenderer>();
          thisRegionBoundMeshRend.material = WorldManager.Instance.GetOutlineDictionary()[WorldManager.EOutlineMat.NEUTRAL];
        }
      }
    }
    //-------------------------------------------------------------------------
    protected void _HideAllCityFogs()
    {
      // Only cities that are already destroyed have their fogs hidden.
      foreach (SourceNode s in sourceNodeDictionary.Values)
      {
        if (s.GetIsDestroyed())
        {
          s.HideAllCityFogs();
        }
      }
    }
    //-------------------------------------------------------------------------
    protected void _ColorTheFogMesh()
    {
      foreach (SourceNode s in sourceNodeDictionary.Values)
      {
        // The first fog entry of each city has its shader switched out of grey and its alpha set
        // to 0.55.
        MeshRenderer fogRenderer = s.fogTransDictionary[0].GetComponent<MeshRenderer>();
        if (fogRenderer != null)
        {
          fogRenderer.material.SetInt("isFogGray", 0);
          fogRenderer.material.SetFloat("outAlpha", 0.55f);
        }
      }
    }
    /// <summary>
    /// Zeroes the bio delta and forwards to every city, whatever flag SetRegionDestroyed received.
    /// </summary>
    protected void _SetDataForDestroyedRegion()
    {
      _bioResearchDeltaPoints = 0f;
      foreach (SourceNode s in sourceNodeDictionary.Values)
      {
        s.SetDataForDestroyedCity();
      }
    }
    protected void _OnAbilityGenerated(object sender, AbilityGenerateEventArgs args)
    {
      // The first ability owned by or importing into this region colours the fogs and marks both
      // this region and the world; later abilities skip this.
      if (!_isPollutionAbilityLearned)
      {
        if (AbilityManager.Instance.AbilityDictionary[args.id].belongRegionId == this.regionId || AbilityManager.Instance.AbilityDictionary[args.id].ImportRegionId == this.regionId)
        {
          _ColorTheFogMesh();
          _isPollutionAbilityLearned = true;
          WorldManager.Instance.SetAnyPollutionAbilityLearned(true);
        }
      }

      // A shelter-modify ability owned by this region shelters every eligible city and posts a
      // news item.
      if (args.type == SkillType.SHELTER_MODIFY)
      {
        if (AbilityManager.Instance.AbilityDictionary[args.id].belongRegionId == this.regionId)
        {
          BuildSheltersInAllCities();
          // Add to News List
          NewsList.Instance.AddNewsListItem(NewsListType.BUILD_SHELTER, regionId);
        }
      }

    }
    //--------------------------------------------------------------------------
    public void HighlightRegionForTutorial(bool isTurnOn)
    {
      this._HighlightRegionMesh(isTurnOn);
    }

    protected void _HighlightRegionMesh(bool isHighlight)
    {
      // Accessing .material gives each renderer its own material instance, so the highlight colour
      // and shine flag affect only this region's meshes.
      foreach (GameObject region in regionMeshList)
      {
        MeshRenderer regionMeshRenderer = region.GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
          Material mat = regionMeshRenderer.material;
          if (isHighlight)
          {
            Color highlightColor = WorldManager.Instance.highlightColorTutorail;
            mat.SetColor("blendColor", highlightColor);
            mat.SetInt("isShinning", 1);
          }
          else
          {
            mat.SetColor("blendColor", Color.clear);
            mat.SetInt("isShinning", 0);
          }
        }
        else
        {
          Debug.LogError("Region's MeshRenderer is null!");
          return;
        }
      }
    }

    #endregion
    
    #region Saveload

    //-------------------------------------------------------------------------
    /// <summary>
    /// save load
  /// </summary>
    //-------------------------------------------------------------------------
    private enum SaveLoadItem
    {
      /// <summary>
      /// Keys are written as each member's integer value, so inserting or reordering members
      /// changes the keys used in existing saves.
      /// </summary>
      SOURCENODEDICTIONARY
      , ISREGIONDESTROYED
      , POLLUTIONPOINTS
      , RESEARCHAWARENESSPOINTS
      , BIORESEARCHPOINTS
      , ISMASKREVEALED
      , SHOWTIME
      , CURRENCYNOTCOLLECT
      , COINCOUNT
      , COMBOCOINCOUNT
      , COMBOPROFITLIST
      , HASCURRENCYCOLLECTIONENHANCED
      , HASCURRENCYCOSTRECEDED
      , CURRENCYBYDISASTERNOTCOLLECT
      , ISPOLLUTIONABILITYLEARNED
      , SHELTERCITYLIST
      , LEOPOLLUTIONCHANGEVALUE
      , LEOAWARENESSCHANGEVALUE
      , COINPOPUPTURNS
      , COINPOPUPONETURN
      , COINPOPUPTOTAL
      , HUD_AWARENESSSTATS
      , RDATALIST
      , CURRENCYDATAS
      , NEWSHELTERCITYLIST
      , MONEYPACKVFX
      , HUD_CCSPROGRESSSTATS
    }
    //-------------------------------------------------------------------------
    private string T(SaveLoadItem item)
    {
      // For example, POLLUTIONPOINTS becomes "2".
      return ((int)item).ToString();
    }
    //-------------------------------------------------------------------------
    public virtual Dictionary<string, object> Serialize(SerializationContext context)
    {
      Dictionary<string, object> data = new Dictionary<string, object>();

      List<object> sourceNodeDictionaryList = new List<object>();
      // Each city is written as a K/V pair of its dictionary key and its serialized node.
      foreach (KeyValuePair<int, SourceNode> pair in sourceNodeDictionary)
      {
        Dictionary<string, object> sourceNode = new Dictionary<string, object>();
        sourceNode["K"] = pair.Key;
        sourceNode["V"] = pair.Value.Serialize(context);
        sourceNodeDictionaryList.Add(sourceNode);
      }
      data[T(SaveLoadItem.SOURCENODEDICTIONARY)]              = sourceNodeDictionaryList;
      data[T(SaveLoadItem.ISREGIONDESTROYED)]                 = this._isRegionDestroyed;
      data[T(SaveLoadItem.POLLUTIONPOINTS)]                   = this._pollutionPoints;
      data[T(SaveLoadItem.RESEARCHAWARENESSPOINTS)]           = this._researchAwarenessPoints;
      data[T(SaveLoadItem.BIORESEARCHPOINTS)]                 = this._bioResearchPoints;
      data[T(SaveLoadItem.SHOWTIME)]                          = this._showTime;
      data[T(SaveLoadItem.CURRENCYNOTCOLLECT)]                = this._currencyNotCollect;
      data[T(SaveLoadItem.COINCOUNT)]                         = this._coinCount;
      data[T(SaveLoadItem.COMBOCOINCOUNT)]                    = this._comboCoinCount;
      data[T(SaveLoadItem.COMBOPROFITLIST)]                   = this.comboProfitList;
      data[T(SaveLoadItem.HASCURRENCYCOLLECTIONENHANCED)]     = this._hasCurrencyCollectionEnhanced;
      data[T(SaveLoadItem.HASCURRENCYCOSTRECEDED)]            = this._hasCurrencyCostReceded;
      data[T(SaveLoadItem.CURRENCYBYDISASTERNOTCOLLECT)]      = this._currencyByDisasterNotCollect;
      data[T(SaveLoadItem.ISPOLLUTIONABILITYLEARNED)]         = this._isPollutionAbilityLearned;
      data[T(SaveLoadItem.SHELTERCITYLIST)]                   = shelterCityList;
      data[T(SaveLoadItem.LEOPOLLUTIONCHANGEVALUE)]           = _leoPollutionChangeValue;
      data[T(SaveLoadItem.LEOAWARENESSCHANGEVALUE)]           = _leoAwarenessChangeValue;
      data[T(SaveLoadItem.COINPOPUPONETURN)]                  = this._coinPopupOneTurn;
      data[T(SaveLoadItem.COINPOPUPTOTAL)]                    = this._coinPopupTotal;
      data[T(SaveLoadItem.HUD_AWARENESSSTATS)]                = this._HUD_AwarenessStats;

      // regionDataDic
      List<object> regionDataDicList = new List<object>();
      Dictionary<string, float> _tempFloatDic = new Dictionary<string, float>();
      foreach (KeyValuePair<int, DataCollection> pair in regionDataDic)
      {
        Dictionary<string, object> region = new Dictionary<string, object>();
        region["K"] = pair.Key;
        // The same dictionary is passed to every entry's Serialize and refilled afterwards with
        // that entry's eight values, so each call receives the previous entry's values, or an
        // empty dictionary for the first.
        region["V"] = pair.Value.Serialize(context, _tempFloatDic);
        _tempFloatDic["0"] = pair.Value.cityNumbers;
        _tempFloatDic["1"] = pair.Value.populations;
        _tempFloatDic["2"] = pair.Value.ccpProgress;
        _tempFloatDic["3"] = pair.Value.awareness;
        _tempFloatDic["4"] = pair.Value.research;
        _tempFloatDic["5"] = pair.Value.tempIncrease;
        _tempFloatDic["6"] = pair.Value.carbonEmission;
        _tempFloatDic["7"] = pair.Value.currency;
        regionDataDicList.Add(region);
      }
      data[T(SaveLoadItem.RDATALIST)] = regionDataDicList;

      List<object> currencyAwarenessDatasList = new List<object>();
      foreach (CurrencyAwarenessData item in currencyAwarenessDatas)
      {
        currencyAwarenessDatasList.Add(item.Serialize(context));
      }
      data[T(SaveLoadItem.CURRENCYDATAS)] = currencyAwarenessDatasList;
      data[T(SaveLoadItem.NEWSHELTERCITYLIST)] = NewShelterCityList;

      if (moneyPackVFX != null)
      {
        data[T(SaveLoadItem.MONEYPACKVFX)]  = moneyPackVFX.Serialize(context);
      }

      data[T(SaveLoadItem.HUD_CCSPROGRESSSTATS)] = this._HUD_CCSProgressStats;

      return data;
    }
    //-------------------------------------------------------------------------
    public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
    {
      // Fetches the global table the same way Reset does before the loaded values are applied.
      globalTable = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

      // isRegionDestroyed
      bool isRegionDestroyed = Convert.ToBoolean(data[T(SaveLoadItem.ISREGIONDESTROYED)]);
      // SetRegionDestroyed also reapplies the grey or normal visuals and the city data for the
      // loaded state.
      this.SetRegionDestroyed(isRegionDestroyed);

      this._pollutionPoints = Convert.ToSingle(data[T(SaveLoadItem.POLLUTIONPOINTS)]);
      this._researchAwarenessPoints = Convert.ToSingle(data[T(SaveLoadItem.RESEARCHAWARENESSPOINTS)]);
      this._bioResearchPoints = Convert.ToSingle(data[T(SaveLoadItem.BIORESEARCHPOINTS)]);

      this._currencyNotCollect = Convert.ToSingle(data[T(SaveLoadItem.CURRENCYNOTCOLLECT)]);
      this._showTime = Convert.ToInt32(data[T(SaveLoadItem.SHOWTIME)]);
      this._coinCount = Convert.ToInt32(data[T(SaveLoadItem.COINCOUNT)]);
      this._comboCoinCount = Convert.ToInt32(data[T(SaveLoadItem.COMBOCOINCOUNT)]);

      this._HUD_AwarenessStats = Convert.ToSingle(data[T(SaveLoadItem.HUD_AWARENESSSTATS)]);

      List<object> comboProfitList = data[T(SaveLoadItem.COMBOPROFITLIST)] as List<object>;
      // Loaded combo profits are appended to the existing list, not replacing it.
      for (int i = 0; comboProfitList != null && i < comboProfitList.Count; ++i)
      {
        this.comboProfitList.Add(Convert.ToInt32(comboProfitList[i]));
      }

      this._hasCurrencyCollectionEnhanced = Convert.ToBoolean(data[T(SaveLoadItem.HASCURRENCYCOLLECTIONENHANCED)]);
      this._hasCurrencyCostReceded = Convert.ToBoolean(data[T(SaveLoadItem.HASCURRENCYCOSTRECEDED)]);
      this._currencyByDisasterNotCollect = Convert.ToSingle(data[T(SaveLoadItem.CURRENCYBYDISASTERNOTCOLLECT)]);

      this._leoPollutionChangeValue = Convert.ToSingle(data[T(SaveLoadItem.LEOPOLLUTIONCHANGEVALUE)]);
      this._leoAwarenessChangeValue = Convert.ToSingle(data[T(SaveLoadItem.LEOAWARENESSCHANGEVALUE)]);

      this._coinPopupOneTurn = Convert.ToSingle(data[T(SaveLoadItem.COINPOPUPONETURN)]);
      this._coinPopupTotal = Convert.ToSingle(data[T(SaveLoadItem.COINPOPUPTOTAL)]);

      this._HUD_CCSProgressStats = Convert.ToSingle(data[T(SaveLoadItem.HUD_CCSPROGRESSSTATS)]);

      this._isPollutionAbilityLearned = Convert.ToBoolean(data[T(SaveLoadItem.ISPOLLUTIONABILITYLEARNED)]);

      // Loaded pollution-ability state restores the coloured fogs.
      if (this._isPollutionAbilityLearned)
      {
        this._ColorTheFogMesh();
      }

      List<object> shelterCityList = data[T(SaveLoadItem.SHELTERCITYLIST)] as List<object>;
      for (int i = 0; shelterCityList != null && i < shelterCityList.Count; ++i)
      {
        // Going through InsertShelterCity restarts each loaded shelter's countdown and skips ids
        // already listed.
        this.InsertShelterCity(Convert.ToInt32(shelterCityList[i]));
      }
      //
      // Deserialize the EndLevel date
      //
      List<object> endLevelDataList = data[T(SaveLoadItem.RDATALIST)] as List<object>;
      Dictionary<string, float> _tempFloatDic = new Dictionary<string, float>();
      for (int i = 0; endLevelDataList != null && i < endLevelDataList.Count; i++)
      {
        Dictionary<string, object> singleData = endLevelDataList[i] as Dictionary<string, object>;
        int key = Convert.ToInt32(singleData["K"]);
        DataCollection value = new DataCollection();
        value.Deserialize(context, singleData["V"] as Dictionary<string, object>, _tempFloatDic);
        _tempFloatDic["0"] = value.cityNumbers;
        _tempFloatDic["1"] = value.populations;
        _tempFloatDic["2"] = value.ccpProgress;
        _tempFloatDic["3"] = value.awareness;
        _tempFloatDic["4"] = value.research;
        _tempFloatDic["5"] = value.tempIncrease;
        _tempFloatDic["6"] = value.carbonEmission;
        _tempFloatDic["7"] = value.currency;
        // Duplicate month keys keep the first sample and log a warning.
        if (!regionDataDic.ContainsKey(key))
        {
          regionDataDic.Add(key, value);
        }
        else
        {
          Debug.LogWarning("Deserialize error");
        }
      }

      currencyAwarenessDatas.Clear();
      List<object> currencyAwarenessDatasList = data[T(SaveLoadItem.CURRENCYDATAS)] as List<object>;
      for (int i = 0; currencyAwarenessDatasList != null && i < currencyAwarenessDatasList.Count; ++i)
      {
        CurrencyAwarenessData param = new CurrencyAwarenessData();
        CWDictionary<string, object> jsonData = new CWDictionary<string, object>(currencyAwarenessDatasList[i] as Dictionary<string, object>);
        param.Deserialize(context, jsonData);
        currencyAwarenessDatas.Add(param);
      }

      List<object> newShelterCityList = data[T(SaveLoadItem.NEWSHELTERCITYLIST)] as List<object>;
      for (int i = 0; newShelterCityList != null && i < newShelterCityList.Count; ++i)
      {
        NewShelterCityList.Add(Convert.ToInt32(newShelterCityList[i]));
      }

      List<object> sourceNodeDictionaryList = data[T(SaveLoadItem.SOURCENODEDICTIONARY)] as List<object>;
      for (int i = 0; sourceNodeDictionaryList != null && i < sourceNodeDictionaryList.Count; ++i)
      {
        Dictionary<string, object> sourceNode = sourceNodeDictionaryList[i] as Dictionary<string, object>;
        int key = Convert.ToInt32(sourceNode["K"]);
        SourceNode value = null;
        // Only cities that already exist in the dictionary are restored; saved keys with no
        // matching node are ignored.
        if (this.sourceNodeDictionary.TryGetValue(key, out value))
        {
          CWDictionary<string, object> jsonData = new CWDictionary<string, object>(sourceNode["V"] as Dictionary<string, object>);
          value.Deserialize(context, jsonData);
        }

      }

      // Coin objects are not saved. They are respawned from the loaded counts, with harbor coins
      // taken from HarborIds and each HarborData's count.
      for (int i = 0; i < _coinCount; i++)
      {
        this.CreateCoinObject();
      }
      foreach (int harborId in HarborIds)
      {
        HarborData hData = WorldManager.Instance.harborDatas[harborId];
        for (int i = 0; i < hData.coinCount; i++)
        {
          this.CreateCoinObject(harborId);
        }
      }
      if (this.comboProfitList.Count > 0)
      {
        // The combo count is rebuilt from the loaded profit list, so each profit gets exactly one
        // coin.
        _comboCoinCount = 0;
        for (int ci = 0; ci < this.comboProfitList.Count; ci++)
        {
          _comboCoinCount++;
          this._CreateComboCoinObject(this.comboProfitList[ci]);
        }
      }

      if (this.moneyPackVFX != null)
      {
        this.moneyPackVFX.Deserialize(context, data[T(SaveLoadItem.MONEYPACKVFX)] as Dictionary<string, object>);

        // The money pack stays hidden for a region that was saved as destroyed.
        if (isRegionDestroyed)
        {
          this._ShowHideMoneyPack(false, false);
        }
      }

    }
    #endregion
  }
}

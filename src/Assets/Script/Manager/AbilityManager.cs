/*
 * Keeps the player's ability state as a singleton component: which abilities are learnt and which
 * are unlocked, per-region running totals of their effects grouped by skill type, and per-region
 * counters that raise the price of each later learn or removal. Initialize runs Reset, which
 * clears this state, seeds a zero counter for each region known to WorldManager, builds
 * AbilityDictionary from the static ability tables, computes the unlocked list and replays the
 * learnt abilities into the totals. GenerateAbility and DegenerateAbility check the id, then go
 * through _AddAbility or _RemoveAbility to update the learnt list, totals, unlocks, counters and
 * DarkForceManager points, and only then dispatch an event through EventManager. Serialize stores
 * only the learnt ids, both counters and the first-ability flag. Deserialize restores those and
 * re-runs the building steps, and AbilityDictionary has to be built before unlocks and totals can
 * be derived from it.
 */
using Assets.Script.Data;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class AbilityManager : MonoBehaviour, ISerializableData
    {
        /// <summary>
        /// Save keys are the integer values of these members turned into strings by T, so
        /// LEARNTABILITIES is stored under "0" and ISFIRSTABILITYLEARNED under "3". Reordering or
        /// inserting members changes the keys and breaks loading of existing saves.
        /// </summary>
        private enum SaveLoadItem
        {
            LEARNTABILITIES,
            GENERATETIMEDIC,
            DEGENERATETIMEDIC,
            ISFIRSTABILITYLEARNED,
        }

        public int UIAbilityShowBaseValue = 10;
        /// <summary>
        /// This list holds all ability icons that user can click to have more information,
        /// they are directly connected with buttons as images.
        /// </summary>
        public List<Sprite> abilityIconLearn;
        public List<Sprite> abilityIconHasMoney;
        public List<Sprite> abilityIconNoMoney;
        public Sprite abilityIconDirectExport;
        [HideInInspector]
        /// <summary>
        /// This list contains all Learnt ability ids, which represents all abilities user have
        /// been learnt.
        /// Please KEEP IN MIND that they should be at a certain order based on their sequence,
        /// because they need to be showed at exact a certain order in side panel. This order
        /// cannot be changed.
        /// </summary>
        public List<int> LearntAbilities = new List<int>();
        /// <summary>
        /// _InitUnlockedList replaces this list with a new instance after every learn, removal or
        /// load, so any reference to the old list held elsewhere stops being updated.
        /// </summary>
        [HideInInspector]
        /// <summary>
        /// This list contains all unlocked ability ids, which represents all abilities user
        /// could currently have available to learn
        /// </summary>
        public List<int> UnlockedAbilities = new List<int>();
        /// <summary>
        /// Each value is a separate aggregate LearntAbility created in _AddAbilityStoreInfo, not an
        /// entry of AbilityDictionary. The first learnt ability of the region is copied into it and
        /// later ones add to its fields.
        /// </summary>
        [HideInInspector]
        /// <summary>
        /// This dictionary contains all learnt product abilities <regionId, LearntAbility>.
        /// For each region, there is only one LearntAbility which contains all the learnt
        /// product abilities.
        /// </summary>  
        public Dictionary<int, LearntAbility> LearntProductAbilities = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// The code keys this dictionary by the ability's ImportRegionId, both when adding in
        /// _AddAbilityStoreInfo and when subtracting in _RemoveAbilityFromSources.
        /// </summary>
        [HideInInspector]
        /// <summary>
        /// This dictionary contains all learnt import export abilities <exportToRegionId, LearntAbility>.
        /// For each region, there is only one LearntAbility which contains all the learnt
        /// import export abilities.
        /// </summary>  
        public Dictionary<int, LearntAbility> LearntImpExpAbilities = new Dictionary<int, LearntAbility>();
        [HideInInspector]
        /// <summary>
        /// This dictionary contains all learnt awareness rumor abilities <regionId, LearntAbility>.
        /// For each region, there is only one LearntAbility which contains all the learnt
        /// awareness rumor abilities.
        /// </summary>  
        public Dictionary<int, LearntAbility> LearntRumorAwarenessAbilities = new Dictionary<int, LearntAbility>();
        [HideInInspector]
        /// <summary>
        /// This dictionary contains all learnt Leonardo rumor abilities <regionId, LearntAbility>.
        /// For each region, there is only one LearntAbility which contains all the learnt
        /// Leonardo rumor abilities.
        /// </summary>  
        public Dictionary<int, LearntAbility> LearntRumorLeoAbilities = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// Keyed by belongRegionId. For AWARENESS_PREVENT_RISE abilities only stopAwarenessTurn is
        /// summed into the region's aggregate after the first copy.
        /// </summary>
        public Dictionary<int, LearntAbility> LearntAwarenessPreventRise = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// Keyed by belongRegionId. For AWARENESS_PREVENT_DISASTER abilities only
        /// disasterAwarenessReduce is summed after the first copy.
        /// </summary>
        public Dictionary<int, LearntAbility> LearntAwarenessPreventDisaster = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// Keyed by belongRegionId. For AWARENESS_REDUCE abilities only researchAwarenessReduce is
        /// summed after the first copy.
        /// </summary>
        public Dictionary<int, LearntAbility> LearntAwarenessReduce = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// Keyed by belongRegionId. slowdownLeo and slowdownFollower are summed, and the four
        /// enable...Follower flags hold 1 if any learnt RUMOR_SLOWDOWN_LEO ability of the region
        /// sets them.
        /// </summary>
        public Dictionary<int, LearntAbility> LearntRumorSlowdownLeo = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// Keyed by belongRegionId. For SHELTER_MODIFY abilities only shelterModify is summed after
        /// the first copy.
        /// </summary>
        public Dictionary<int, LearntAbility> LearntShelterModify = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// Every learnt ability is recorded here under its belongRegionId, whatever its skill type,
        /// in the order it was learnt. Removal takes the id out but keeps the region's list, even
        /// when that leaves it empty.
        /// </summary>
        [HideInInspector]
        /// <summary>
        /// This dictionary hold all ability ids for each region <regionId, AbilityIds>
        /// This is being used to print ability in a certain sequence in side panel
        /// </summary>
        public Dictionary<int, List<int>> LearntAbilityDictionary = new Dictionary<int, List<int>>();
        [HideInInspector]
        /// <summary>
        /// This dictionary contains all abilities <abilityId, LearntAbility> no matter learnt or not.
        /// It is initialized at the beginning and never change.
        /// </summary>
        public Dictionary<int, LearntAbility> AbilityDictionary = new Dictionary<int, LearntAbility>();
        [HideInInspector]
        /// <summary>
        /// This dictionary contains all abilities <regionId, AbilityIds> no matter learnt or not.
        /// It is initialized at the beginning and never change.
        /// </summary>
        public Dictionary<int, List<int>> AbilityDictionaryByRegionId = new Dictionary<int, List<int>>();
        /// <summary>
        /// Per region, how many abilities have been generated. GetCost and _AddAbility add this
        /// count times GenerateIncrease to the price, and Reset seeds 0 for every region.
        /// </summary>
        [HideInInspector]
        public Dictionary<short, int> GenerateTimeDic = new Dictionary<short, int>();
        /// <summary>
        /// Per region, how many abilities have been degenerated. Each count lowers the refund by
        /// DegenerateIncrease, and Reset seeds 0 for every region.
        /// </summary>
        [HideInInspector]
        public Dictionary<short, int> DegenerateTimeDic = new Dictionary<short, int>();

        /// <summary>
        /// Set once, on the first successful GenerateAbility, and stored in saves so the
        /// first-skill handling in WorldManager is not repeated after loading.
        /// </summary>
        private bool _isFirstAbilityLearned;
        private static AbilityManager _instance;

        /// <summary>
        /// Base refund for degenerating. With DegenerateDFP 2, DegenerateIncrease 1 and a region
        /// count of 0, GetCost reports -2 and _RemoveAbility passes 2 to IncreaseDFP. With a count
        /// of 3, GetCost reports 1 and the amount passed becomes -1.
        /// </summary>
        public int DegenerateDFP = 2;
        public int DegenerateIncrease;
        /// <summary>
        /// Overwritten by _InitLearntAbilities from the global table row that
        /// WorldManager.GlobalTableReadLine selects. DegenerateIncrease is not assigned anywhere in
        /// this class.
        /// </summary>
        public int GenerateIncrease;

        public bool IsFirstAbilityLearned
        {
            get
            {
                return _isFirstAbilityLearned;
            }
        }

        /// <summary>
        /// Returns null until a component has run Awake, and again after that component is
        /// destroyed.
        /// </summary>
        public static AbilityManager Instance
        {
            get
            {
                return AbilityManager._instance;
            }
        }

        /// <summary>
        /// Keeps the first instance. A later duplicate destroys only itself as a component, not its
        /// GameObject.
        /// </summary>
        private void Awake()
        {
            if (AbilityManager._instance != null && AbilityManager._instance != this)
            {
                UnityEngine.Object.Destroy(this);
            }
            else
            {
                AbilityManager._instance = this;
            }
        }

        /// <summary>
        /// The check stops a destroyed duplicate from clearing the reference to the live instance.
        /// </summary>
        private void OnDestroy()
        {
            if (AbilityManager._instance == this)
            {
                AbilityManager._instance = null;
            }
        }

        /// <summary>
        /// The order of steps matters: _InitUnlockedList reads AbilityDictionary, so
        /// _InitAbilityDic must run first. After the clears the learnt list is empty, so
        /// _InitLearntAbilities only reloads GenerateIncrease here.
        /// </summary>
        public virtual void Reset()
        {
            LearntAbilities.Clear();
            UnlockedAbilities.Clear();
            LearntProductAbilities.Clear();
            LearntImpExpAbilities.Clear();
            LearntRumorAwarenessAbilities.Clear();
            LearntRumorLeoAbilities.Clear();
            LearntAwarenessPreventRise.Clear();
            LearntAwarenessPreventDisaster.Clear();
            LearntAwarenessReduce.Clear();
            LearntRumorSlowdownLeo.Clear();
            LearntShelterModify.Clear();
            LearntAbilityDictionary.Clear();
            GenerateTimeDic.Clear();
            DegenerateTimeDic.Clear();
            foreach (int regionId in WorldManager.Instance.GetRegionDictionary().Keys)
            {
                // Region ids are cast to short to match the counter keys. Later cost lookups throw
                // KeyNotFoundException for a region missing from these dictionaries.
                GenerateTimeDic[(short)regionId] = 0;
                DegenerateTimeDic[(short)regionId] = 0;
            }
            _InitAbilityDic();
            _InitUnlockedList();
            _InitLearntAbilities();
        }

        /// <summary>
        /// For an ability not yet learnt this is the generate price: RoundToInt(cost * (1 +
        /// costPercent)) + costModify + region count * GenerateIncrease. With cost 10, costPercent
        /// 0.5, costModify 2, count 3 and GenerateIncrease 5 that is 15 + 2 + 15 = 32. For a learnt
        /// ability it is the degenerate value, where a negative result is a refund.
        /// </summary>
        public virtual int GetCost(int abilityId)
        {
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            if(!LearntAbilities.Contains(abilityId))
            {
                cost = Mathf.RoundToInt(ability.cost * (1 + ability.costPercent)) + ability.costModify
                    + GenerateTimeDic[(short)ability.belongRegionId] * GenerateIncrease;
            }
            else
            {
                cost = -DegenerateDFP + DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            }
            return cost;
        }

        /// <summary>
        /// Same as GetCost but without costPercent and costModify, so the example from GetCost
        /// gives 10 + 15 = 25. Learnt abilities get the same degenerate value as in GetCost.
        /// </summary>
        public virtual int GetOriginalCost(int abilityId)
        {
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            if (!LearntAbilities.Contains(abilityId))
            {
                cost = ability.cost + GenerateTimeDic[(short)ability.belongRegionId] * GenerateIncrease;
            }
            else
            {
                cost = -DegenerateDFP + DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            }
            return cost;
        }

        /// <summary>
        /// Because GetCost switches formulas, this also answers for learnt abilities, using the
        /// degenerate value.
        /// </summary>
        public virtual bool CanGenerate(int abilityId)
        {
            return GetCost(abilityId) <= DarkForceManager.Instance.DarkForcePoints;
        }

        /// <summary>
        /// True only when the id is in the current unlocked list and the region named by the table
        /// row's BelongRegion is destroyed. It throws if that region is not in the world's region
        /// dictionary.
        /// </summary>
        public virtual bool IsRefreshIconForDestroyedRegion(AbilityCollectionStatic abilityTable, int ID)
        {
            if (UnlockedAbilities.Contains(ID) && WorldManager.Instance.GetRegionDictionary()[abilityTable.BelongRegion].GetRegionDestroyed())
            {
                return true;
            }
            return false; 
        }

        /// <summary>
        /// -cost equals the learnt-branch value of GetCost. With DegenerateDFP 2,
        /// DegenerateIncrease 1 and a count of 5, cost is -3, so at least 3 points are needed. With
        /// a count of 0 the check needs at least -2 points. It does not check that the ability is
        /// learnt.
        /// </summary>
        public virtual bool CanDegenerate(int abilityId)
        {
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            cost = DegenerateDFP - DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            return -cost <= DarkForceManager.Instance.DarkForcePoints;
        }

        /// <summary>
        /// This function is called when user try to GENERATE an ability.
        /// </summary>
        /// <param name="abilityId"> The unique ability ID </param>
        /// <param name="isCost"> Whether the DFP cost is charged </param>
        public void GenerateAbility(int abilityId, bool isCost = true)
        {
            if(LearntAbilities.Contains(abilityId))
            {
                Debug.LogError("The ability ID: " + abilityId + " has already been learn! You cannot learn it again!");
                return;
            }
            if(!UnlockedAbilities.Contains(abilityId))
            {
                Debug.LogError("The ability ID: " + abilityId + " has not unlocked yet! You cannot learn it!");
                return;
            }
            // Affordability is not checked here, so callers use CanGenerate first. The flag is set
            // before _AddAbility, and WorldManager receives the region of the first generated
            // ability.
            if (!_isFirstAbilityLearned)
            {
                _isFirstAbilityLearned = true;
                WorldManager.Instance.DealWithCoinForFirstSkill(AbilityDictionary[abilityId].belongRegionId);
            }
            // The event is dispatched after every list, total and counter is updated, so listeners
            // see the new state.
            _AddAbility(abilityId, isCost);
            EventManager.Instance.DispatchEvent(new AbilityGenerateEventArgs(abilityId, 
                AbilityDictionary[abilityId].skillType, AbilityDictionary[abilityId].comboSkill));
        }

        /// <summary>
        /// No point check is made here, so callers use CanDegenerate. The event also follows the
        /// state change.
        /// </summary>
        public void DegenerateAbility(int abilityId)
        {
            if (!LearntAbilities.Contains(abilityId))
            {
                Debug.LogError("The ability ID: " + abilityId + " has not been learnt! " +
                    "You cannot degenerate an ability that you haven't learnt!");
                return;
            }
            _RemoveAbility(abilityId);
            EventManager.Instance.DispatchEvent(new AbilityDegenerateEventArgs(abilityId,
                AbilityDictionary[abilityId].skillType));
        }

        /// <summary>
        /// Initialize the ability manager
        /// </summary>
        public void Initialize()
        {
            //NOTE: This function will be called again when loading back from a save
            //      we need to set things up again
            Reset();
        }

        /// <summary>
        /// After user confirm to spend DFP generate an ability
        /// AbilityTable will call this function, which will automatically
        /// </summary>
        /// <param name="abilityId"> Id of this ability, which is unique</param>
        protected virtual void _AddAbility(int abilityId, bool isCost = true)
        {
            //Add to learn list
            LearntAbilities.Add(abilityId);

            // Totals are updated before the unlock list is rebuilt. The rebuild reads
            // LearntAbilities, which already contains the new id.
            _AddAbilityStoreInfo(abilityId);
            
            _InitUnlockedList();

            int cost = 0;
            int changeIncrease = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            // The price is computed before the counter is incremented, so the charge equals what
            // GetCost reported just before the call.
            cost = Mathf.RoundToInt(ability.cost * (1 + ability.costPercent)) + ability.costModify
                    + GenerateTimeDic[(short)ability.belongRegionId] * GenerateIncrease;
            changeIncrease = 1;
            GenerateTimeDic[(short)ability.belongRegionId] += changeIncrease;
            // With isCost false nothing is charged, but the region counter has still been
            // incremented, so later prices rise all the same.
            if (isCost)
            {
                DarkForceManager.Instance.DecreaseDFP(cost);
            }
        }

        /// <summary>
        /// This function is called when user want to remove an ability.
        /// </summary>
        protected virtual void _RemoveAbility(int abilityId)
        {
            // The id has to leave LearntAbilities before _RemoveAbilityFromSources runs. That
            // method rebuilds the slowdown flags from the remaining learnt abilities.
            LearntAbilities.Remove(abilityId);
            _RemoveAbilityFromSources(abilityId);
            _InitUnlockedList();

            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            // The refund uses the count before incrementing it. With DegenerateDFP 2 and
            // DegenerateIncrease 1, the first removal in a region refunds 2 and the second refunds
            // 1.
            cost = DegenerateDFP - DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            DegenerateTimeDic[(short)ability.belongRegionId]++;
            DarkForceManager.Instance.IncreaseDFP(cost);
        }

        /// <summary>
        /// This function will be called for each time an ability has been learnt
        /// it will update unlock list and add it to the pool for follower
        /// </summary>
        protected void _InitUnlockedList()
        {
            UnlockedAbilities = new List<int>();
            // The predicate accepts every row, so this is the whole ability table.
            List<AbilityCollectionStatic> abilityCollectionStatic = StaticDataManager.GetInstance().Filter<AbilityCollectionStatic>((obj) =>
            {
                return true;
            });
            foreach(AbilityCollectionStatic ability in abilityCollectionStatic)
            {
                // First pass: any ability that is not learnt and whose first two prerequisite
                // slots are 0 is unlocked. This also happens when nothing is learnt yet.
                if (!LearntAbilities.Contains(ability.Id) && StaticDataManager.GetInstance().Get<AbilityUIStatic>(ability.Id).PreRequestAbilityId01 == 0
                    && StaticDataManager.GetInstance().Get<AbilityUIStatic>(ability.Id).PreRequestAbilityId02 == 0)
                {
                    UnlockedAbilities.Add(ability.Id);
                }
            }
            //for abilities with pre requests
            if(LearntAbilities.Count > 0)
            {
                // Second pass over every ability, skipped while nothing is learnt. It needs
                // AbilityDictionary to be built.
                foreach (LearntAbility ability in AbilityDictionary.Values)
                {
                    bool canUnlock = true;
                    if(LearntAbilities.Contains(ability.ID))
                    {
                        continue;
                    }
                    // EVOLUTION abilities unlock when any one non-zero condition is learnt. With
                    // conditions {5, 7, 0} and learnt {5}, an EVOLUTION ability unlocks but other
                    // types do not. If all conditions are 0, this pass leaves an EVOLUTION ability
                    // locked; only the first pass can have added it.
                    if (ability.skillType == SkillType.EVOLUTION)
                    {
                        canUnlock = false;
                        foreach(int id in ability.UnlockConditions)
                        {
                            if(LearntAbilities.Contains(id) && id != 0)
                            {
                                canUnlock = true;
                            }
                        }
                    }
                    else
                    {
                        // Other types need every non-zero condition learnt. Zero slots are
                        // ignored, so all-zero conditions unlock.
                        canUnlock = true;
                        foreach (int id in ability.UnlockConditions)
                        {
                            if (!LearntAbilities.Contains(id) && id != 0)
                            {
                                canUnlock = false;
                            }
                        }
                    }
                    // The check avoids a duplicate id when the first pass already added the
                    // ability.
                    if(!UnlockedAbilities.Contains(ability.ID) && canUnlock)
                    {
                        UnlockedAbilities.Add(ability.ID);
                    }
                }
            }
        }

        /// <summary>
        /// This function will read data from resource file and initialize ability
        /// dictionary.
        /// </summary>
        protected virtual void _InitAbilityDic()
        {
            // Built from scratch on each call. Adding a repeated id throws ArgumentException.
            AbilityDictionary = new Dictionary<int, LearntAbility>();
            List<AbilityCollectionStatic> abilityCollectionStatic = StaticDataManager.GetInstance().Filter<AbilityCollectionStatic>((obj) =>
            {
                return true;
            });
            foreach(AbilityCollectionStatic ability in abilityCollectionStatic)
            {
                LearntAbility realAbility = new LearntAbility();
                realAbility.ID = ability.Id;
                realAbility.cost = ability.Cost;
                realAbility.skillType = (SkillType)(ability.SkillType);
                realAbility.belongRegionId = ability.BelongRegion;
                realAbility.ImportRegionId = ability.ImportRegion;
                realAbility.pollutionIncrease = ability.PollutionIncrease;
                realAbility.pollutionPopulationModifier = ability.PopulationPollutionModifier;
                realAbility.pollutionExport = ability.PollutionExport;
                realAbility.pollutionExportBonus = ability.PollutionExportBonus;
                realAbility.awarenessOneTurn = ability.AwarenessOneTurn;
                realAbility.awarenessTotal = ability.AwarenessTotal;
                realAbility.profitOneTurn = ability.ProfitOneTurn;
                realAbility.profitTotal = ability.ProfitTotal;
                realAbility.leoReduce = ability.LeoReduce;
                realAbility.affectLink = ability.AffectLink;
                realAbility.UICarbonShow = ability.CarbonShow;
                realAbility.UIProfitShow = ability.ProfitShow;
                realAbility.UIAwarenessShow = ability.AwarenessShow;
                realAbility.comboSkill = ability.ComboSkill;
                realAbility.comboProfit = ability.ComboProfit;
                realAbility.comboCarbon = ability.ComboCarbon;
                realAbility.stopAwarenessTurn = ability.StopAwarenessTurn;
                realAbility.disasterAwarenessReduce = ability.ReduceDisasterAwareness;
                realAbility.researchAwarenessReduce = ability.ResearchReduce;
                realAbility.shelterModify = ability.ShelterModify;
                realAbility.enableAwarenessFollower = ability.EnableAwarenessFollower;
                realAbility.enableCarbonFollower = ability.EnableCarbonFollower;
                realAbility.enableCCSFollower = ability.EnableCCSFollower;
                realAbility.enableSpecialFollower = ability.EnableSpecialFollower;
                realAbility.slowdownLeo = ability.SlowdownLeo;
                realAbility.slowdownFollower = ability.SlowdownFollower;
                // The UI table row with the same id supplies the three prerequisite and three
                // direct-export ids. A 0 in a slot is treated as empty by _InitUnlockedList.
                AbilityUIStatic abilityUIStatic = StaticDataManager.GetInstance().Get<AbilityUIStatic>(realAbility.ID);
                realAbility.UnlockConditions = new List<int>{abilityUIStatic.PreRequestAbilityId01, abilityUIStatic.PreRequestAbilityId02,
                    abilityUIStatic.PreRequestAbilityId03};
                realAbility.ExportRelatedAbilityIds = new List<int>{abilityUIStatic.DirectExportId01, abilityUIStatic.DirectExportId02,
                    abilityUIStatic.DirectExportId03};
                realAbility.icon = StaticDataManager.GetInstance().Get<AbilityUIStatic>(realAbility.ID).Icon;
                realAbility.Initialize();
                AbilityDictionary.Add(realAbility.ID, realAbility);
                // Groups ability ids by belongRegionId in the order Filter returned the rows.
                if(!AbilityDictionaryByRegionId.ContainsKey(realAbility.belongRegionId))
                {
                    AbilityDictionaryByRegionId[realAbility.belongRegionId] = new List<int>{realAbility.ID};
                }
                else
                {
                    AbilityDictionaryByRegionId[realAbility.belongRegionId].Add(realAbility.ID);
                }
            }
        }

        /// <summary>
        /// This function will be called when ever a new ability has been learnt.
        /// It will show the value changing on world map to display what has been learnt
        /// </summary>
        /// <param name="abilityId"></param>
        protected virtual void _AddAbilityStoreInfo(int abilityId)
        {
            // Folds one ability into its region's total for its skill type. Types without a
            // branch, such as EVOLUTION, get no total but are still recorded in
            // LearntAbilityDictionary.
            LearntAbility ability = AbilityDictionary[abilityId];

            // Product totals are keyed by belongRegionId. A later ability adds pollution scaled by
            // (1 + carbonModify): pollutionIncrease 4 with carbonModify 0.25 adds 5. The first
            // ability is copied through CopyAbility, which scales the same way.
            if (AbilityDictionary[abilityId].skillType == SkillType.PRODUCT)
            {
                if (LearntProductAbilities.ContainsKey(ability.belongRegionId))
                {
                    LearntProductAbilities[ability.belongRegionId].pollutionIncrease += ability.pollutionIncrease * (1 + ability.carbonModify);
                    LearntProductAbilities[ability.belongRegionId].pollutionPopulationModifier += ability.pollutionPopulationModifier * (1 + ability.carbonModify);
                    LearntProductAbilities[ability.belongRegionId].UICarbonShow += ability.UICarbonShow;
                    LearntProductAbilities[ability.belongRegionId].UIProfitShow += ability.UIProfitShow;
                    LearntProductAbilities[ability.belongRegionId].UIAwarenessShow += ability.UIAwarenessShow;
                }
                else
                {
                    LearntProductAbilities[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntProductAbilities[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.IMPORT_EXPORT)
            {
                // Import/export totals use ImportRegionId as the key, with the same scaled sums as
                // the product branch.
                if (LearntImpExpAbilities.ContainsKey(ability.ImportRegionId))
                {
                    LearntImpExpAbilities[ability.ImportRegionId].pollutionIncrease += ability.pollutionIncrease * (1 + ability.carbonModify);
                    LearntImpExpAbilities[ability.ImportRegionId].pollutionPopulationModifier += ability.pollutionPopulationModifier * (1 + ability.carbonModify);
                    LearntImpExpAbilities[ability.ImportRegionId].UICarbonShow += ability.UICarbonShow;
                    LearntImpExpAbilities[ability.ImportRegionId].UIProfitShow += ability.UIProfitShow;
                    LearntImpExpAbilities[ability.ImportRegionId].UIAwarenessShow += ability.UIAwarenessShow;
                }
                else
                {
                    LearntImpExpAbilities[ability.ImportRegionId] = new LearntAbility();
                    CopyAbility(LearntImpExpAbilities[ability.ImportRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.RUMOR_LEO)
            {
                // For this type only leoReduce accumulates. The other fields keep the first
                // ability's copied values.
                if (LearntRumorLeoAbilities.ContainsKey(ability.belongRegionId))
                {
                    LearntRumorLeoAbilities[ability.belongRegionId].leoReduce += ability.leoReduce;
                }
                else
                {
                    LearntRumorLeoAbilities[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntRumorLeoAbilities[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.AWARENESS_PREVENT_RISE)
            {
                if (LearntAwarenessPreventRise.ContainsKey(ability.belongRegionId))
                {
                    LearntAwarenessPreventRise[ability.belongRegionId].stopAwarenessTurn += ability.stopAwarenessTurn;
                }
                else
                {
                    LearntAwarenessPreventRise[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntAwarenessPreventRise[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.AWARENESS_PREVENT_DISASTER)
            {
                if (LearntAwarenessPreventDisaster.ContainsKey(ability.belongRegionId))
                {
                    LearntAwarenessPreventDisaster[ability.belongRegionId].disasterAwarenessReduce += ability.disasterAwarenessReduce;
                }
                else
                {
                    LearntAwarenessPreventDisaster[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntAwarenessPreventDisaster[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.AWARENESS_REDUCE)
            {
                if (LearntAwarenessReduce.ContainsKey(ability.belongRegionId))
                {
                    LearntAwarenessReduce[ability.belongRegionId].researchAwarenessReduce += ability.researchAwarenessReduce;
                }
                else
                {
                    LearntAwarenessReduce[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntAwarenessReduce[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.RUMOR_SLOWDOWN_LEO)
            {
                if (LearntRumorSlowdownLeo.ContainsKey(ability.belongRegionId))
                {
                    LearntRumorSlowdownLeo[ability.belongRegionId].slowdownLeo += ability.slowdownLeo;
                    LearntRumorSlowdownLeo[ability.belongRegionId].slowdownFollower += ability.slowdownFollower;
                    // Flags are combined with OR: once any learnt ability sets a flag to 1, the
                    // total keeps it until _RemoveAbilityFromSources recomputes it.
                    if (ability.enableCarbonFollower == 1)
                    {
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableCarbonFollower = 1;
                    }
                    if (ability.enableAwarenessFollower == 1)
                    {
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableAwarenessFollower = 1;
                    }
                    if (ability.enableCCSFollower == 1)
                    {
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableCCSFollower = 1;
                    }
                    if (ability.enableSpecialFollower == 1)
                    {
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableSpecialFollower = 1;
                    }
                }
                else
                {
                    LearntRumorSlowdownLeo[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntRumorSlowdownLeo[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.SHELTER_MODIFY)
            {
                if (LearntShelterModify.ContainsKey(ability.belongRegionId))
                {
                    LearntShelterModify[ability.belongRegionId].shelterModify += ability.shelterModify;
                }
                else
                {
                    LearntShelterModify[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntShelterModify[ability.belongRegionId], ability);
                }
            }

            // Runs for every skill type, so this list keeps the region's learn order, which the
            // side panel relies on.
            if (!LearntAbilityDictionary.ContainsKey(ability.belongRegionId))
            {
                LearntAbilityDictionary[ability.belongRegionId] = new List<int> { ability.ID };
            }
            else
            {
                LearntAbilityDictionary[ability.belongRegionId].Add(ability.ID);
            }
        }

        /// <summary>
        /// Fills a new total from its first ability. The pollution fields are pre-scaled by (1 +
        /// carbonModify) to match what the add path sums. Cost, combo fields, icon, unlock and
        /// export lists, and carbonModify itself are not copied.
        /// </summary>
        protected void CopyAbility(LearntAbility newAbility, LearntAbility baseAbility)
        {
            newAbility.ID = baseAbility.ID;
            newAbility.skillType = baseAbility.skillType;
            newAbility.belongRegionId = baseAbility.belongRegionId;
            newAbility.ImportRegionId = baseAbility.ImportRegionId;
            newAbility.pollutionIncrease = baseAbility.pollutionIncrease * (1 + baseAbility.carbonModify);
            newAbility.pollutionPopulationModifier = baseAbility.pollutionPopulationModifier * (1 + baseAbility.carbonModify);
            newAbility.pollutionExport = baseAbility.pollutionExport;
            newAbility.pollutionExportBonus = baseAbility.pollutionExportBonus;
            newAbility.awarenessOneTurn = baseAbility.awarenessOneTurn;
            newAbility.awarenessTotal = baseAbility.awarenessTotal;
            newAbility.profitOneTurn = baseAbility.profitOneTurn;
            newAbility.profitTotal = baseAbility.profitTotal;
            newAbility.leoReduce = baseAbility.leoReduce;
            newAbility.stopAwarenessTurn = baseAbility.stopAwarenessTurn;
            newAbility.disasterAwarenessReduce = baseAbility.disasterAwarenessReduce;
            newAbility.researchAwarenessReduce = baseAbility.researchAwarenessReduce;
            newAbility.shelterModify = baseAbility.shelterModify;
            newAbility.enableAwarenessFollower = baseAbility.enableAwarenessFollower;
            newAbility.enableCarbonFollower = baseAbility.enableCarbonFollower;
            newAbility.enableCCSFollower = baseAbility.enableCCSFollower;
            newAbility.enableSpecialFollower = baseAbility.enableSpecialFollower;
            newAbility.slowdownLeo = baseAbility.slowdownLeo;
            newAbility.slowdownFollower = baseAbility.slowdownFollower;
            newAbility.UICarbonShow = baseAbility.UICarbonShow;
            newAbility.UIProfitShow = baseAbility.UIProfitShow;
            newAbility.UIAwarenessShow = baseAbility.UIAwarenessShow;
        }

        /// <summary>
        /// Whenever user decide to degenerate an ability.
        /// </summary>
        /// <param name="abilityId"></param>
        protected virtual void _RemoveAbilityFromSources(int abilityId)
        {
            // Subtracts the same amounts _AddAbilityStoreInfo added. The region's total must
            // already exist, or the dictionary indexer throws. Totals stay in their dictionaries
            // even when they fall to zero.
            LearntAbility ability = AbilityDictionary[abilityId];
            if (ability.skillType == SkillType.PRODUCT)
            {
                LearntProductAbilities[ability.belongRegionId].pollutionIncrease -= ability.pollutionIncrease * (1 + ability.carbonModify);
                LearntProductAbilities[ability.belongRegionId].pollutionPopulationModifier -= ability.pollutionPopulationModifier * (1 + ability.carbonModify);
            }
            else if (ability.skillType == SkillType.IMPORT_EXPORT)
            {
                //If we avoid IE, we need to avoid both import region and export region, which need to lookup rather than 
                //avoid in CalculateCarbon in worldMap, it is the same as RUMOR_LEO
                LearntImpExpAbilities[ability.ImportRegionId].pollutionIncrease -= ability.pollutionIncrease * (1 + ability.carbonModify);
                LearntImpExpAbilities[ability.ImportRegionId].pollutionPopulationModifier -= ability.pollutionPopulationModifier * (1 + ability.carbonModify);
                LearntImpExpAbilities[ability.ImportRegionId].UICarbonShow -= ability.UICarbonShow;
                LearntImpExpAbilities[ability.ImportRegionId].UIProfitShow -= ability.UIProfitShow;
                LearntImpExpAbilities[ability.ImportRegionId].UIAwarenessShow -= ability.UIAwarenessShow;
            }
            else if (ability.skillType == SkillType.RUMOR_LEO)
            {
                LearntRumorLeoAbilities[ability.belongRegionId].leoReduce -= ability.leoReduce;

            }
            else if (ability.skillType == SkillType.AWARENESS_PREVENT_RISE)
            {
                LearntAwarenessPreventRise[ability.belongRegionId].stopAwarenessTurn -= ability.stopAwarenessTurn;
            }
            else if (ability.skillType == SkillType.AWARENESS_PREVENT_DISASTER)
            {
                LearntAwarenessPreventDisaster[ability.belongRegionId].disasterAwarenessReduce -= ability.disasterAwarenessReduce;
            }
            else if (ability.skillType == SkillType.AWARENESS_REDUCE)
            {
                LearntAwarenessReduce[ability.belongRegionId].researchAwarenessReduce -= ability.researchAwarenessReduce;
            }
            else if (ability.skillType == SkillType.RUMOR_SLOWDOWN_LEO)
            {
                // The flags cannot be subtracted, so they are cleared and rebuilt from the
                // RUMOR_SLOWDOWN_LEO abilities of the same region that are still learnt. The
                // removed id is already gone from LearntAbilities.
                LearntAbility slowdown = LearntRumorSlowdownLeo[ability.belongRegionId];
                slowdown.slowdownLeo -= ability.slowdownLeo;
                slowdown.slowdownFollower -= ability.slowdownFollower;
                slowdown.enableCarbonFollower = 0;
                slowdown.enableAwarenessFollower = 0;
                slowdown.enableCCSFollower = 0;
                slowdown.enableSpecialFollower = 0;
                foreach (int id in LearntAbilities)
                {
                    LearntAbility other = AbilityDictionary[id];
                    if (other.skillType == SkillType.RUMOR_SLOWDOWN_LEO && other.belongRegionId == ability.belongRegionId)
                    {
                        if (other.enableCarbonFollower == 1)
                        {
                            slowdown.enableCarbonFollower = 1;
                        }
                        if (other.enableAwarenessFollower == 1)
                        {
                            slowdown.enableAwarenessFollower = 1;
                        }
                        if (other.enableCCSFollower == 1)
                        {
                            slowdown.enableCCSFollower = 1;
                        }
                        if (other.enableSpecialFollower == 1)
                        {
                            slowdown.enableSpecialFollower = 1;
                        }
                    }
                }
            }
            else if (ability.skillType == SkillType.SHELTER_MODIFY)
            {
                LearntShelterModify[ability.belongRegionId].shelterModify -= ability.shelterModify;
            }

            // List.Remove takes out only the first occurrence of the id.
            if (LearntAbilityDictionary.ContainsKey(ability.belongRegionId))
            {
                LearntAbilityDictionary[ability.belongRegionId].Remove(abilityId);
            }
        }

        /// <summary>
        /// This function will be called when loading back from save
        /// This is used to initilize all learnt abilities to show on map
        /// </summary>
        private void _InitLearntAbilities()
        {
            // Replays each learnt id into the totals in learn order, without charging points or
            // touching the counters. The first id of each region and type becomes the copied base
            // of that total.
            foreach (int id in LearntAbilities)
            {
                _AddAbilityStoreInfo(id);
            }

            GenerateIncrease = StaticDataManager.GetInstance().Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine).AbilityPointIncreaseValue;
        }

        #region ISerializableData implement
        /// <summary>
        /// Turns an enum member into its integer text, for example ISFIRSTABILITYLEARNED becomes
        /// "3".
        /// </summary>
        private String T(SaveLoadItem item) { return ((int)item).ToString(); }

        /// <summary>
        /// Only the learnt ids, both counters and the first-ability flag are written. Unlocks and
        /// totals are derived again on load.
        /// </summary>
        public virtual Dictionary<String, System.Object> Serialize(
            SerializationContext context)
        {
            Dictionary<String, System.Object> GOData = new Dictionary<String, System.Object>();
            List<object> learntAbilities = new List<object>();
            for (int i = 0; i < LearntAbilities.Count; ++i)
            {
                learntAbilities.Add(LearntAbilities[i]);
            }
            GOData[T(SaveLoadItem.LEARNTABILITIES)] = learntAbilities;

            List<object> burgeonTimes = new List<object>();
            foreach (var regionId in GenerateTimeDic)
            {
                Dictionary<string, object> Data = new Dictionary<string, object>();
                // Each counter entry is stored as a small dictionary: "K" holds the region id as
                // text and "V" holds the count.
                Data["K"] = regionId.Key.ToString();
                Data["V"] = regionId.Value;
                burgeonTimes.Add(Data);
            }
            GOData[T(SaveLoadItem.GENERATETIMEDIC)] = burgeonTimes;

            List<object> leverageTimes = new List<object>();
            foreach (var regionId in DegenerateTimeDic)
            {
                Dictionary<string, object> Data = new Dictionary<string, object>();
                Data["K"] = regionId.Key.ToString();
                Data["V"] = regionId.Value;
                leverageTimes.Add(Data);
            }
            GOData[T(SaveLoadItem.DEGENERATETIMEDIC)] = leverageTimes;

            GOData[T(SaveLoadItem.ISFIRSTABILITYLEARNED)] = _isFirstAbilityLearned;
            return GOData;
        }

        public virtual void Deserialize(SerializationContext context,
            CWDictionary<String, System.Object> data)
        {
            LearntAbilities.Clear();
            UnlockedAbilities.Clear();
            GenerateTimeDic.Clear();
            DegenerateTimeDic.Clear();

            // A value that is not a List<object> gives null, and the loop is then skipped, leaving
            // no learnt abilities.
            var learntData = data[T(SaveLoadItem.LEARNTABILITIES)] as List<object>;
            for (int i = 0; learntData != null && i < learntData.Count; ++i)
            {
                LearntAbilities.Add(Convert.ToInt32(learntData[i]));
            }

            var burgeonTimeData = data[T(SaveLoadItem.GENERATETIMEDIC)] as List<object>;
            for (var i = 0; burgeonTimeData != null && i < burgeonTimeData.Count; i++)
            {
                var Data = burgeonTimeData[i] as Dictionary<string, object>;
                // The region id text is parsed back into the short key type.
                var Key = Convert.ToInt16(Data["K"]);
                var Value = Convert.ToInt32(Data["V"]);
                GenerateTimeDic[Key] = Value;
            }

            // Counters are restored only for regions present in the save, because Reset's
            // zero-seeding is not repeated here.
            var leverageTimeData = data[T(SaveLoadItem.DEGENERATETIMEDIC)] as List<object>;
            for (var i = 0; leverageTimeData != null && i < leverageTimeData.Count; i++)
            {
                var Data = leverageTimeData[i] as Dictionary<string, object>;
                var Key = Convert.ToInt16(Data["K"]);
                var Value = Convert.ToInt32(Data["V"]);
                DegenerateTimeDic[Key] = Value;
            }

            _isFirstAbilityLearned = Convert.ToBoolean(data[T(SaveLoadItem.ISFIRSTABILITYLEARNED)]);

            //NOTE: Initialize again
            _InitAbilityDic();
            // The unlock list can only be computed after the learnt list is restored and
            // AbilityDictionary is rebuilt.
            _InitUnlockedList();
            // Replays the restored learnt ids into the totals and reloads GenerateIncrease from
            // the global table.
            _InitLearntAbilities();
        }
        #endregion
    }
}

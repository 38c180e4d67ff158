/*
 * Adds a follower system for CharacterManager.Instance.Leo to the world manager. Followers are
 * kept per type as a map from city id to a countdown value. PM_ActionRandomness picks a kind of
 * action, and the PM_New* and PM_Get* selectors pick a city. PM_RecruitFollower stores the
 * follower, its starting counter and any regional special slot. OnUpdatePerPeriod counts these
 * values down each period, and the PM_Execute* methods reload any that reach 0; for special
 * followers they also add a world reaction for the region. Initialize must build the per-type maps
 * before anything indexes them, and Serialize and Deserialize carry all three collections through
 * a save.
 */
using UnityEngine;
using Assets.Script.SaveLoad;
using Assets.Script.Data;
using System.Collections.Generic;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    public class WorldManager_Scenario4 : WorldManager
    {
        /// <summary>
        /// Reaction-type key whose first list entry in reactionDictionaryByType becomes the
        /// fallback government action in PM_ExecuteSpecialFollower when no region-specific reaction
        /// passes the filter.
        /// </summary>
        public int SpecialGovernmentActionId;
        /// <summary>
        /// Reaction-type key whose first list entry becomes the fallback region requirement for
        /// corrupted special followers in PM_ExecuteSpecialFollower.
        /// </summary>
        public int SpecialRegionRequirementId;

        public float awarenessModifier;
        public float awarenessModifier_Bad;
        public float ccsModifier;
        public float ccsModifier_Bad;
        public float carbonModifier;
        public float carbonModifier_Bad;

        /// <summary>
        /// The outer key is the follower type, with maps created for the nine type codes 0 to 8 by
        /// Initialize. Each inner value is a countdown: OnUpdatePerPeriod lowers it toward 0, and
        /// the PM_Execute* methods reload it once it is exactly 0.
        /// </summary>
        public Dictionary<Leo_Follower_Type, Dictionary<int, float>> PM_LeoFollower_List 
            = new Dictionary<Leo_Follower_Type, Dictionary<int, float>>();  //<city Id, counter>
        /// <summary>
        /// Lists every city that has received a follower of any type. PM_IsAbleCreateFollower and
        /// the PM_New* selectors skip cities listed here, and entries leave only through
        /// RemoveCityFollower or a clear.
        /// </summary>
        public List<int> PM_LeoFollower_RecordList = new List<int>();       //<city Id>
        /// <summary>
        /// Region ids here come from floor(cityId / 100) in PM_RecruitFollower. A region listed
        /// here is skipped by PM_NewSpecialFollower and by the special-weight check, and a later
        /// special recruit in the same region overwrites the stored type.
        /// </summary>
        public Dictionary<int, Leo_Follower_Type> PM_LeoSpecialFollower_List = new Dictionary<int, Leo_Follower_Type>(); //<region Id, special follower type> such as special and special corrupted.

        /// <summary>
        /// Reset to 0 by Initialize and stored in saves under the BRIBETIMES key.
        /// </summary>
        private int bribeTimes;
        public int BribeTimes 
        {
            get
            {
                return bribeTimes;
            }
            set
            {
                bribeTimes = value;
            }
        }

        

        public int brideAddOnMoney = 4;

        

        /// <summary>
        /// Resets follower state for a new game. It clears all three collections, then builds an
        /// empty map for each type code 0 to 8 before base.Initialize runs. The rest of the class
        /// indexes PM_LeoFollower_List[type] without a ContainsKey check, so a missing type would
        /// throw KeyNotFoundException.
        /// </summary>
        public override void Initialize()
        {
            PM_LeoFollower_RecordList.Clear();
            PM_LeoSpecialFollower_List.Clear();
            PM_LeoFollower_List.Clear();

            for (int i=0;i<9;i++)
            {
                PM_LeoFollower_List[(Leo_Follower_Type) i] = new Dictionary<int, float>();
            }
            
            bribeTimes = 0;
            base.Initialize();
        }

        /// <summary>
        /// Counts every follower counter down once per period, skipped while
        /// WorldManager.Instance.IsSequenceStart is set. Only counters above 0 move, and each
        /// result is clamped back to 0, so a counter at 0 stays there until a PM_Execute* method
        /// reloads it. Plain followers lose 2 when Leo stays in their city and 1 otherwise.
        /// Corrupted followers lose 1 only while Leo is elsewhere. Example: a plain counter of 1
        /// with Leo present becomes 1 - 2 = -1, then is clamped to 0.
        /// </summary>
        public override void OnUpdatePerPeriod()
        {
            // The base period update always runs, even when the sequence-start check below returns
            // early.
            base.OnUpdatePerPeriod();
            
            if (WorldManager.Instance.IsSequenceStart)
                return;

            // The keys are copied into a list so the loop can write counters back by key without
            // enumerating the dictionary it changes; every type block below uses the same pattern.
            List<int> keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER][followerCity] > 0)
                {

                    // A special follower's countdown pauses while any active GOVERNMENT_ACTION
                    // reaction targets its city's region. The scan checks the whole active list
                    // rather than stopping at the first match.
                    bool isExist = false;
                    int followerRegion = WorldManager.Instance.GetSourceBelongRegionId(followerCity);
                    for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
                    {
                        WorldReactionType type = WorldManager.Instance.activeReactionList[i].type;
                        if (type != WorldReactionType.GOVERNMENT_ACTION)
                            continue;

                        if (WorldManager.Instance.activeReactionList[i].affectRegionId == followerRegion)
                        {
                            isExist = true;
                        }
                    }
                    if (!isExist)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId == followerCity)
                        {
                            PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER][followerCity] -= 2;
                        }
                        else
                        {
                            PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER][followerCity]--;
                        }
                        if (PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER][followerCity] < 0)
                            PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER][followerCity] = 0;
                    }

                }
            }

            // Corrupted special followers pause on an active REGION_REQUIREMENT reaction in their
            // region instead. Here the region is read through the source node rather than
            // GetSourceBelongRegionId.
            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED][followerCity] > 0)
                {

                    bool isExist = false;
                    int followerRegion = WorldManager.Instance.GetSourceNode(followerCity).GetBelongRegionId();
                    for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
                    {
                        WorldReactionType type = WorldManager.Instance.activeReactionList[i].type;
                        if (type != WorldReactionType.REGION_REQUIREMENT)
                            continue;

                        if (WorldManager.Instance.activeReactionList[i].affectRegionId == followerRegion)
                        {
                            isExist = true;
                        }
                    }
                    if (!isExist)
                    {
                        if (CharacterManager.Instance.Leo.StaySourceId != followerCity)
                        {
                            PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED][followerCity]--;
                        }
                        if (PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED][followerCity] < 0)
                            PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED][followerCity] = 0;

                    }

                }
            }


            // Awareness, CCS and carbon followers have no reaction check. Plain ones always count
            // down, and corrupted ones hold their value while Leo stays in their city.
            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][followerCity] > 0)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId == followerCity)
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][followerCity] -= 2;
                    }
                    else
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][followerCity]--;
                    }
                    if (PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][followerCity] < 0)
                        PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][followerCity] = 0;
                }
            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED][followerCity] > 0)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != followerCity)
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED][followerCity]--;
                    }
                    if (PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED][followerCity] < 0)
                        PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED][followerCity] = 0;
                }
            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][followerCity] > 0)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId == followerCity)
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][followerCity] -= 2;
                    }
                    else
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][followerCity]--;
                    }
                    if (PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][followerCity] < 0)
                        PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][followerCity] = 0;
                }
            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED][followerCity] > 0)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != followerCity)
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED][followerCity]--;
                    }
                    if (PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED][followerCity] < 0)
                        PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED][followerCity] = 0;
                }
            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER][followerCity] > 0)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId == followerCity)
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER][followerCity] -= 2;
                    }
                    else
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER][followerCity]--;
                    }
                    if (PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER][followerCity] < 0)
                        PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER][followerCity] = 0;
                }
            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED].Keys);
            foreach (int followerCity in keyList)
            {
                if (PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED][followerCity] > 0)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId != followerCity)
                    {
                        PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED][followerCity]--;
                    }
                    if (PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED][followerCity] < 0)
                        PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED][followerCity] = 0;
                }
            }
        }

        /// <summary>
        /// Makes a weighted pick of the next action. It returns 1 carbon, 2 awareness, 3 CCS, 4
        /// special, 5 help or 6 block, or 0 when every weight ends up 0. The first four match the
        /// case numbers of the int PM_RecruitFollower overload. Weights for impossible actions are
        /// zeroed first: help needs a plain follower, block a corrupted one, special a living
        /// region without a special slot, CCS a living region at half its max awareness, and the
        /// four recruit kinds need a free living city.
        /// </summary>
        public int PM_ActionRandomness(int awarenessWeight,int carbonWeight,int specialWeight,int CCSWeight,int helpWeight ,int blockWeight)
        {
            if (!PM_IsAbleHelpFollower())
            {
                helpWeight = 0;
            }

            if (!PM_IsAbleBlockFollower())
            {
                blockWeight = 0;
            }

            bool hasSpecialCity = false;
            bool hasCCSTarget = false;

            //check possibility of special follower
            foreach (Data.Region r in m_regionDictionary.Values)
            {
                // A region counts for special only if its health is above 0 and it has no special
                // slot yet; one such region is enough to stop the scan.
                if (r.RegionHealthPoint > 0 && //can not create leo follower on destroyed city
                    !PM_LeoSpecialFollower_List.ContainsKey(r.regionId))
                {
                    hasSpecialCity = true;
                    break;
                }
            }

            if (!hasSpecialCity)
                specialWeight = 0;

            //check possibility of ccs follower
            foreach (Data.Region r in m_regionDictionary.Values)
            {
                // CCS becomes possible once any living region's research awareness points reach
                // half its MaxAwareness, for example 50 out of a max of 100.
                if (r.RegionHealthPoint > 0 && //can not create leo follower on destroyed city
                    r.GetRegionResearchAwarenessPoints() >= r.MaxAwareness *0.5f)
                {
                    hasCCSTarget = true;
                    break;
                }
            }

            if (!hasCCSTarget)
                CCSWeight = 0;

            // When no free living city remains, all four recruit kinds drop to 0, leaving only
            // help and block.
            if (!PM_IsAbleCreateFollower())
            {
                awarenessWeight = 0;
                carbonWeight = 0;
                specialWeight = 0;
                CCSWeight = 0;
            }
            
            // Fewer than two special entries in total, plain and corrupted together, doubles the
            // special weight. A weight already zeroed stays 0.
            if (PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER].Count + PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED].Count < 2)
            {
                specialWeight = specialWeight * 2;
            }

            // While PM_LeoCurrentPhase is 1, help and block are never chosen.
            if (PM_LeoCurrentPhase == 1)
            {
                helpWeight = 0;
                blockWeight = 0;

            }

            int action = 0;

            List<int> weightList = new List<int>();
            int basis = awarenessWeight + carbonWeight + specialWeight + CCSWeight + helpWeight + blockWeight;
            // The draw falls in 0 to basis - 1, because Random.Range with int arguments excludes
            // the upper bound.
            int rand = Random.Range(0, basis);

            // The slot order fixes the returned code: carbon, awareness, CCS, special, help and
            // block map to 1 through 6. This order differs from the parameter order.
            weightList.Add(carbonWeight);
            weightList.Add(awarenessWeight);
            weightList.Add(CCSWeight);
            weightList.Add(specialWeight);
            weightList.Add(helpWeight);
            weightList.Add(blockWeight);

            // A cumulative scan: the first slot whose running total exceeds the draw wins.
            // Zero-weight slots are skipped, so they can never match. Example: weights 10, 20, 0,
            // 5, 0, 0 give a basis of 35. A draw of 25 fails against 10 and passes against 30, so
            // slot index 1 returns 2 (awareness).
            int cs = 0;
            for(int i=0;i<weightList.Count;i++)
            {
                if (weightList[i] == 0)
                    continue;

                cs+=weightList[i];
                
                if (rand < cs)
                {
                    action = i+1;
                    break;
                }
            }

            return action;
        }

        /// <summary>
        /// Returns true when at least one living city is not yet in PM_LeoFollower_RecordList. The
        /// scan does not stop at a match, so it always walks every city.
        /// </summary>
        public bool PM_IsAbleCreateFollower()
        {
            bool isAble = false;
            foreach (Data.Region r in m_regionDictionary.Values)
            {
                foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                {
                    if (!PM_LeoFollower_RecordList.Contains(s.m_sourceId) 
                        && s.CityHealthPoint > 0)
                        isAble = true;
                }
            }
            return isAble;
        }

        /// <summary>
        /// Returns true when any plain follower entry exists. Entries whose counter is 0 still
        /// count, since only the map sizes are checked.
        /// </summary>
        public bool PM_IsAbleHelpFollower()
        {
            bool isAble = false;
            if (PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER].Count > 0 
                || PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER].Count > 0
                || PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER].Count > 0
                || PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER].Count > 0)
                isAble = true;

            return isAble;
        }

        /// <summary>
        /// The corrupted counterpart of PM_IsAbleHelpFollower, checking the four corrupted type
        /// maps instead.
        /// </summary>
        public bool PM_IsAbleBlockFollower()
        {
            bool isAble = false;
            if (PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED].Count > 0
                || PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED].Count > 0
                || PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED].Count > 0
                || PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED].Count > 0)
                isAble = true;

            return isAble;
        }

        /// <summary>
        /// Picks a random free living city for a carbon follower. It prefers cities with
        /// PollutionPoints above 0 and falls back to any free living city. Returns 0 when neither
        /// pass finds a city.
        /// </summary>
        public int PM_NewCarbonFollower()
        {
            int cityId = 0;
            List<int> selectionList = new List<int>();
            foreach (Data.Region r in m_regionDictionary.Values)
            {   
                foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                {
                    if (!PM_LeoFollower_RecordList.Contains(s.m_sourceId) 
                        && s.CityHealthPoint > 0 //a destroyed city can't be given carbon point
                        && s.PollutionPoints > 0)
                    {
                        selectionList.Add(s.m_sourceId);
                    }
                }
            }

            if (selectionList.Count == 0)
            {
                foreach (Data.Region r in m_regionDictionary.Values)
                {
                    foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                    {
                        if (!PM_LeoFollower_RecordList.Contains(s.m_sourceId)
                            && s.CityHealthPoint > 0)
                        {
                            selectionList.Add(s.m_sourceId);
                        }
                    }
                }
            }

            if (selectionList.Count > 0)
            {
                cityId = selectionList[Random.Range(0, selectionList.Count)];
            }

            return cityId;
        }

        /// <summary>
        /// Picks a random free city whose health is above the average of living cities, falling
        /// back to any free living city. Returns 0 when neither pass finds one.
        /// </summary>
        public int PM_NewAwarenessFollower()
        {
            int cityId = 0;
            List<int> selectionList = new List<int>();
            long avgHealth = -1;
            long healthSum = 0;
            long cityCount = 0;

            foreach (Data.Region r in m_regionDictionary.Values)
            {
                foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                {
                    if (s.CityHealthPoint > 0)
                    {
                        healthSum += s.CityHealthPoint;
                        cityCount++;
                    }
                }
            }

            // Integer division truncates the average. Example: living cities at 10, 20 and 35 sum
            // to 65 over 3, giving 21, so only the city at 35 is a candidate. The truncated
            // average is never below the lowest living health, so cities with health at or below 0
            // cannot pass the first filter.
            avgHealth = healthSum / cityCount;

            foreach (Data.Region r in m_regionDictionary.Values)
            {   
                foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                {
                    if (s.CityHealthPoint > avgHealth 
                        && !PM_LeoFollower_RecordList.Contains(s.m_sourceId))
                    {
                        selectionList.Add(s.m_sourceId);
                    }
                }
            }

            if (selectionList.Count == 0)
            {
                foreach (Data.Region r in m_regionDictionary.Values)
                {
                    foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                    {
                        if (s.CityHealthPoint > 0
                            && !PM_LeoFollower_RecordList.Contains(s.m_sourceId))
                        {
                            selectionList.Add(s.m_sourceId);
                        }
                    }
                }
            }

            if (selectionList.Count > 0)
            {
                cityId = selectionList[Random.Range(0, selectionList.Count)];
            }

            return cityId;
        }

        /// <summary>
        /// Only regions that are alive and whose research awareness points have reached the full
        /// MaxAwareness supply candidates. Inside those regions, any free living city may be
        /// picked. Returns 0 when none qualifies.
        /// </summary>
        public int PM_NewCCSFollower()
        {
            int cityId = 0;
            List<int> selectionList = new List<int>();
            foreach (Data.Region r in m_regionDictionary.Values)
            {
                if (r.RegionHealthPoint <= 0 || //can not create leo follower on destroyed city
                    r.GetRegionResearchAwarenessPoints() < r.MaxAwareness)
                    continue;
   
                foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                {
                    if (s.CityHealthPoint > 0  && !PM_LeoFollower_RecordList.Contains(s.m_sourceId))
                    {
                        selectionList.Add(s.m_sourceId);
                    }
                }
            }

            if (selectionList.Count > 0)
            {
                cityId = selectionList[Random.Range(0, selectionList.Count)];
            }

            return cityId;
        }

        /// <summary>
        /// Draws from free living cities in living regions that have no entry in
        /// PM_LeoSpecialFollower_List yet. Returns 0 when there are none.
        /// </summary>
        public int PM_NewSpecialFollower()
        {
            int cityId = 0;

            List<int> selectionList = new List<int>();
            foreach (Data.Region r in m_regionDictionary.Values)
            {
                if (r.RegionHealthPoint <= 0 || //can not create leo follower on destroyed city
                    PM_LeoSpecialFollower_List.ContainsKey(r.regionId))
                    continue;

                foreach (Data.SourceNode s in r.sourceNodeDictionary.Values)
                {
                    if (s.CityHealthPoint > 0  && !PM_LeoFollower_RecordList.Contains(s.m_sourceId))
                    {
                        selectionList.Add(s.m_sourceId);
                    }
                }
            }
            
            if (selectionList.Count > 0)
            {
                cityId = selectionList[Random.Range(0, selectionList.Count)];
            }

            return cityId;
        }

        /// <summary>
        /// Picks uniformly from the city keys of all four plain follower maps. Returns 0 when every
        /// one of them is empty, the same condition PM_IsAbleHelpFollower reports.
        /// </summary>
        public int PM_GetHelpFollowerCityId()
        {
            int cityId = 0;

            List<int> selectionList = new List<int>();
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER])
            {
                selectionList.Add(city.Key);
            }
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER])
            {
                selectionList.Add(city.Key);
            }
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER])
            {
                selectionList.Add(city.Key);
            }
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER])
            {
                selectionList.Add(city.Key);
            }

            if (selectionList.Count > 0)
            {
                cityId = selectionList[Random.Range(0, selectionList.Count)];
            }

            return cityId;
        }

        /// <summary>
        /// The corrupted counterpart of PM_GetHelpFollowerCityId, drawing from the four corrupted
        /// type maps.
        /// </summary>
        public int PM_GetBlockFollowerCityId()
        {
            int cityId = 0;

            List<int> selectionList = new List<int>();
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED])
            {
                selectionList.Add(city.Key);
            }
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED])
            {
                selectionList.Add(city.Key);
            }
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED])
            {
                selectionList.Add(city.Key);
            }
            foreach (KeyValuePair<int, float> city in PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED])
            {
                selectionList.Add(city.Key);
            }

            if (selectionList.Count > 0)
            {
                cityId = selectionList[Random.Range(0, selectionList.Count)];
            }

            return cityId;
        }

        /// <summary>
        /// This also clears the outer type map, so the per-type maps are gone afterward. Initialize
        /// or Deserialize must rebuild them before any method indexes PM_LeoFollower_List[type].
        /// </summary>
        public void PM_ClearFollowerList()
        {
            PM_LeoFollower_List.Clear();
            PM_LeoFollower_RecordList.Clear();
            PM_LeoSpecialFollower_List.Clear();
        }

        /// <summary>
        /// Records a follower from a raw type. The four corrupted types start at their GlobalTable
        /// strength. Any other type falls to the default case and starts at 0, which the
        /// PM_Execute* methods treat as ready to reload. Unlike the int overload, this adds no
        /// slowdown and raises no city event or news item.
        /// </summary>
        public void PM_RecruitFollower(int recruitCity, Leo_Follower_Type followerType)
        {
            float strength = 0;
            switch (followerType)
            {
                case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
                    strength = GlobalTable.CarbonFollowerStrength;
                    break;
                case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
                    strength = GlobalTable.AwarenessFollowerStrength;
                    break;
                case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
                    strength = GlobalTable.CCSFollowerStrength;
                    break;
                case Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED:
                    strength = GlobalTable.SpecialFollowerStrength;
                    break;
                default:
                    break;
            }
            // An existing entry for the city under this type is kept, so recruiting twice does not
            // reset its counter.
            if (!PM_LeoFollower_List[followerType].ContainsKey(recruitCity))
                PM_LeoFollower_List[followerType].Add(recruitCity, strength);

            // The region id is the city id floored by 100; for example, city 304 gives 3.04 and
            // region 3. The region's special slot is overwritten with the new type.
            if (followerType == Leo_Follower_Type.SPECIAL_FOLLOWER || followerType == Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED)
            {
                int regionId = Mathf.FloorToInt((recruitCity / 100.0f));
                PM_LeoSpecialFollower_List[regionId] = followerType;
            }

            if (!PM_LeoFollower_RecordList.Contains(recruitCity))
                PM_LeoFollower_RecordList.Add(recruitCity);


        }

        /// <summary>
        /// Recruits from an action code: 1 carbon, 2 awareness, 3 CCS, 4 special. Each case starts
        /// the counter at the GlobalTable strength plus the region's follower slowdown. It also
        /// rewrites the code to the stored type code: 1 stays 1, 2 becomes 3, 3 becomes 5 and 4
        /// becomes 7. Any other code keeps its value and gets a strength of 0.
        /// </summary>
        public void PM_RecruitFollower(int recruitCity, int followerType)
        {
            float strength = 0;
            int regionId = Mathf.FloorToInt((recruitCity / 100.0f));
            switch (followerType)
            {
                case 1: //carbon
                    strength = GlobalTable.CarbonFollowerStrength + PM_GetRegionFollowerSlowDown(regionId);
                    break;
                case 2: //awareness
                    strength = GlobalTable.AwarenessFollowerStrength + PM_GetRegionFollowerSlowDown(regionId);
                    followerType = 3;
                    break;
                case 3: //CCS
                    strength = GlobalTable.CCSFollowerStrength + PM_GetRegionFollowerSlowDown(regionId);
                    followerType = 5;
                    break;
                case 4: //special
                    strength = GlobalTable.SpecialFollowerStrength + PM_GetRegionFollowerSlowDown(regionId);
                    followerType = 7;
                    break;
                default:
                    break;
            }
            // The rewritten code is cast to Leo_Follower_Type, so it has to be one of the nine
            // codes whose maps Initialize created.
            if (!PM_LeoFollower_List[(Leo_Follower_Type)followerType].ContainsKey(recruitCity))
                PM_LeoFollower_List[(Leo_Follower_Type)followerType].Add(recruitCity, strength);

            // Type codes 7 and 8 claim the region's special slot.
            if (followerType == 7 || followerType == 8)
            {
                int srcRegionId = Mathf.FloorToInt((recruitCity / 100.0f));
                PM_LeoSpecialFollower_List[srcRegionId] = (Leo_Follower_Type)followerType;
            }

            if (!PM_LeoFollower_RecordList.Contains(recruitCity))
                PM_LeoFollower_RecordList.Add(recruitCity);

            // The same integer type code is reused as a CityEventType, and RemoveCityFollower
            // removes the event with the same cast.
            WorldManager.Instance.AddtoCityEvents((Assets.Script.UI.CityEventType)followerType, recruitCity);

            AddRecruitToTopNews((Leo_Follower_Type)followerType, recruitCity);
        }

        //for city destroyed
        public void RemoveCityFollower(int destroyCity)
        {
            // Stops at the first type map that holds the city, removing both the entry and its
            // city event under the matching cast. A city listed under two types would keep its
            // later entry.
            for (int ii = 0; ii < 9; ii++)
            {
                if (PM_LeoFollower_List[(Leo_Follower_Type)ii].ContainsKey(destroyCity))
                {
                    PM_LeoFollower_List[(Leo_Follower_Type)ii].Remove(destroyCity);

                    //remove from event map
                    WorldManager.Instance.RemoveFromCityEvents((Assets.Script.UI.CityEventType)ii, destroyCity);
                    break;
                }
            }

            if (PM_LeoSpecialFollower_List.ContainsKey(destroyCity))
            {
                PM_LeoSpecialFollower_List.Remove(destroyCity);
            }

            // Removing the city from the record list undoes the mark that PM_RecruitFollower set.
            if (PM_LeoFollower_RecordList.Contains(destroyCity))
                PM_LeoFollower_RecordList.Remove(destroyCity);
        }

        /// <summary>
        /// Posts a recruit item to the top news. The localisation keys are the follower-type name,
        /// only for the four plain types, followed by LOC_City_ plus the city id. Corrupted types
        /// therefore post only the city key.
        /// </summary>
        private void AddRecruitToTopNews(Leo_Follower_Type type, int cityId)
        {
            string srcCity = "LOC_City_" + cityId.ToString();
            int regionId = 0;

            // The region is found by scanning each region's source nodes. It stays 0 when no
            // region holds the city, and the last match wins.
            foreach (Region r in GetRegionDictionary().Values)
            {
                if (r.sourceNodeDictionary.ContainsKey(cityId))
                {
                    regionId = r.regionId;
                }
            }

            var strings = new List<string>();
            switch (type)
            {
                case Leo_Follower_Type.CARBON_FOLLOWER:
                    strings.Add("LOC_Leo_Follower_Carbon_Name");
                    break;
                case Leo_Follower_Type.AWARENESS_FOLLOWER:
                    strings.Add("LOC_Leo_Follower_Awareness_Name");
                    break;
                case Leo_Follower_Type.CCS_FOLLOWER:
                    strings.Add("LOC_Leo_Follower_CCS_Name");
                    break;
                case Leo_Follower_Type.SPECIAL_FOLLOWER:
                    strings.Add("LOC_Leo_Follower_Special_Name");
                    break;
                default:
                    break;
            }
            strings.Add(srcCity);

            AddToTopNewsList(regionId,
                    strings,
                    ENewsType.A,
                    ENamePosition.FRONT,
                    UI.ELocType.RECRUIT_FOLLOWER,
                    ENewsArea.BOTH,
                    TimeManager.Instance.GameTime);
        }

        


        /// <summary>
        /// Returns a wait time drawn uniformly from timeStandard - timeOffset to timeStandard +
        /// timeOffset inclusive; the + 1 covers Random.Range's exclusive int bound. For example, 10
        /// and 3 give 7 to 13. A targetCityId other than -1 adds slowdownLeo from a learnt rumor
        /// ability in that city's region.
        /// </summary>
        public int PM_ActionTimeRandomness(int timeStandard, int timeOffset, int targetCityId)
        {
            int min = 0;
            min = Random.Range(timeStandard - timeOffset, timeStandard + timeOffset + 1);


            if (targetCityId != -1)
            {
                int regionId = WorldManager.Instance.GetSourceBelongRegionId(targetCityId);

                if (AbilityManager.Instance.LearntRumorSlowdownLeo.ContainsKey(regionId))
                {
                    LearntAbility learnedAbility = AbilityManager.Instance.LearntRumorSlowdownLeo[regionId];

                    min += learnedAbility.slowdownLeo;
                }
            }

            return min;
        }

        /// <summary>
        /// Reloads awareness counters that have reached exactly 0 and leaves counters above 0
        /// alone. Plain ones get AwarenessFollowerStrength + 1 + the region's follower slowdown;
        /// for example, strength 3 with slowdown 2 gives 6. Corrupted ones get the strength + 1
        /// with no slowdown.
        /// </summary>
        public void PM_ExecuteAwarenessFollower()
        {
            List<int> keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER].Keys);

            foreach (int cityId in keyList)
            {
                int regionId = Mathf.FloorToInt((cityId / 100.0f));
                
                if (PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][cityId] == 0)
                    PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][cityId] = globalTable.AwarenessFollowerStrength + 1 + PM_GetRegionFollowerSlowDown(regionId);

            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED].Keys);

            foreach (int cityId in keyList)
            {
                int regionId = Mathf.FloorToInt((cityId / 100.0f));


                if (PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED][cityId] == 0)
                    PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED][cityId] = globalTable.AwarenessFollowerStrength + 1;

            }
        }

        /// <summary>
        /// Applies the same reload rule as PM_ExecuteAwarenessFollower, using CCSFollowerStrength:
        /// plain counters add the regional slowdown and corrupted ones do not.
        /// </summary>
        public void PM_ExecuteCCSFollower()
        {
            List<int> keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER].Keys);

            foreach (int cityId in keyList)
            {
                int regionId = Mathf.FloorToInt((cityId / 100.0f));
                if (PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][cityId] == 0)
                    PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][cityId] = globalTable.CCSFollowerStrength + 1 + PM_GetRegionFollowerSlowDown(regionId);
            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED].Keys);

            foreach (int cityId in keyList)
            {
                int regionId = Mathf.FloorToInt((cityId / 100.0f));
                if (PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED][cityId] == 0)
                    PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED][cityId] = globalTable.CCSFollowerStrength + 1 ;
            }
        }

        /// <summary>
        /// Returns the amount a region adds to its followers' counters, taken from slowdownFollower
        /// of a learnt rumor ability in AbilityManager.Instance.LearntRumorSlowdownLeo. Returns 0
        /// when the region has no such ability.
        /// </summary>
        public int PM_GetRegionFollowerSlowDown(int regionId)
        {
            int slowdown = 0;

            if (AbilityManager.Instance.LearntRumorSlowdownLeo.ContainsKey(regionId))
            {
                LearntAbility learnedAbility = AbilityManager.Instance.LearntRumorSlowdownLeo[regionId];

                slowdown += learnedAbility.slowdownFollower;
            }

            return slowdown;
        }

        /// <summary>
        /// For each plain special follower whose counter is 0, adds a government-action reaction
        /// for its region and reloads the counter; corrupted ones add a region requirement instead.
        /// Candidates must be absent from usedReactionList and their region not destroyed. For
        /// government actions, region awareness percent times 100 must also reach
        /// completeAwareness. Each candidate also needs a modify ability that exists, is not banned
        /// and is not yet learnt. A random survivor is used; failing that, the first fallback
        /// reaction is used, pointed at the follower's region.
        /// </summary>
        public void PM_ExecuteSpecialFollower()
        {
            List<int> keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER].Keys);

            foreach (int cityId in keyList)
            {
                
                if (PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER][cityId] == 0)
                {
                    int regionId = Mathf.FloorToInt((cityId / 100.0f));
                    int finalSpecialGovernmentActionId = 0;
                    
                    // Regions 1 to 6 map to reaction types 201 to 206. Any other region leaves 0,
                    // which is still used as the lookup key below.
                    switch (regionId)
                    {
                        case 1:
                            finalSpecialGovernmentActionId = 201;
                            break;
                        case 2:
                            finalSpecialGovernmentActionId = 202;
                            break;
                        case 3:
                            finalSpecialGovernmentActionId = 203;
                            break;
                        case 4:
                            finalSpecialGovernmentActionId = 204;
                            break;
                        case 5:
                            finalSpecialGovernmentActionId = 205;
                            break;
                        case 6:
                            finalSpecialGovernmentActionId = 206;
                            break;
                        default:
                            break;
                    }

                    WorldReactionData action = null;
                    // The dictionary is indexed directly, so a list must exist under the chosen
                    // reaction type.
                    List<WorldReactionData> l = WorldManager.Instance.reactionDictionaryByType[finalSpecialGovernmentActionId];
                    List<WorldReactionData> filter = new List<WorldReactionData>();

                    for (int jj = 0; jj < l.Count; jj++)
                    {
                        if (WorldManager.Instance.usedReactionList.Contains(l[jj].Id))
                            continue;
                        if (WorldManager.Instance.GetRegionDictionary()[l[jj].affectRegionId].GetRegionDestroyed())
                            continue;
                        if (WorldManager.Instance.GetRegionDictionary()[l[jj].affectRegionId].GetAwarenessPercent * 100 < l[jj].completeAwareness)
                            continue;

                        List<int> modifyAbilities = l[jj].modifyAblities;
                        // The flag becomes true when at least one listed ability exists in
                        // AbilityDictionary, is not banned and is not in LearntAbilities;
                        // otherwise the reaction is skipped.
                        bool flag = false;
                        for (int m = 0; m < modifyAbilities.Count; m++)
                        {
                            if (!AbilityManager.Instance.AbilityDictionary.ContainsKey(modifyAbilities[m]))
                                continue;
                            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[modifyAbilities[m]];
                            if (ability.IsBan)
                                continue;
                            if (!AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                                flag = true;
                        }
                        if (!flag)
                            continue;

                        filter.Add(l[jj]);
                    }

                    if (filter.Count > 0)
                    {
                        action = new WorldReactionData();
                        // The filtered path keeps the template's own affectRegionId and sets only
                        // holdCityId to the follower's city.
                        action.initializeStaticProperty(filter[Random.Range(0, filter.Count)]);
                        action.holdCityId = cityId;
                    }
                    if (action == null)
                    {
                        action = new WorldReactionData();
                        action.initializeStaticProperty(WorldManager.Instance.reactionDictionaryByType[SpecialGovernmentActionId][0]);
                        action.affectRegionId = regionId;
                        action.holdCityId = cityId;
                    }
                    if (action != null)
                    {
                        // governmentActionTimes is raised only from 0 to 1 here, never beyond.
                        if (WorldManager.Instance.currentWorldReaction.governmentActionTimes == 0)
                            WorldManager.Instance.currentWorldReaction.governmentActionTimes++;

                        if (WorldManager.Instance.usedReactionList.Contains(action.Id))
                            WorldManager.Instance.usedReactionList.Remove(action.Id);

                        WorldManager.Instance.activeReactionList.Add(action);

                        //add to top news list
                        UI.NewsList.Instance.AddNewsListItem(UI.NewsListType.GA, action.affectRegionId);

                    }


                    // The reload happens whichever reaction was used, so each plain special
                    // follower adds one reaction per full countdown.
                    PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER][cityId] = globalTable.SpecialFollowerStrength + 1 + PM_GetRegionFollowerSlowDown(regionId);
                }
            }

            keyList = new List<int>(PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED].Keys);

            foreach (int cityId in keyList)
            {
                
                if (PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED][cityId] == 0)
                {
                    int regionId = Mathf.FloorToInt((cityId / 100.0f));
                    int finalSpecialRegionRequirementId = 0;
                    // Regions 1 to 6 map to reaction types 301 to 306. Any other region leaves 0,
                    // which is still used as the lookup key below.
                    switch (regionId)
                    {
                        case 1:
                            finalSpecialRegionRequirementId = 301;
                            break;
                        case 2:
                            finalSpecialRegionRequirementId = 302;
                            break;
                        case 3:
                            finalSpecialRegionRequirementId = 303;
                            break;
                        case 4:
                            finalSpecialRegionRequirementId = 304;
                            break;
                        case 5:
                            finalSpecialRegionRequirementId = 305;
                            break;
                        case 6:
                            finalSpecialRegionRequirementId = 306;
                            break;
                        default:
                            break;
                    }

                    WorldReactionData action = null;
                    List<WorldReactionData> l = WorldManager.Instance.reactionDictionaryByType[finalSpecialRegionRequirementId];
                    List<WorldReactionData> filter = new List<WorldReactionData>();

                    // This filter has no awareness check; it only skips used reactions, destroyed
                    // regions and reactions with no learnable modify ability.
                    for (int jj = 0; jj < l.Count; jj++)
                    {
                        if (WorldManager.Instance.usedReactionList.Contains(l[jj].Id))
                            continue;
                        if (WorldManager.Instance.GetRegionDictionary()[l[jj].affectRegionId].GetRegionDestroyed())
                            continue;

                        List<int> modifyAbilities = l[jj].modifyAblities;
                        bool flag = false;
                        for (int m = 0; m < modifyAbilities.Count; m++)
                        {
                            if (!AbilityManager.Instance.AbilityDictionary.ContainsKey(modifyAbilities[m]))
                                continue;
                            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[modifyAbilities[m]];
                            if (ability.IsBan)
                                continue;
                            if (!AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                                flag = true;
                        }
                        if (!flag)
                            continue;

                        filter.Add(l[jj]);
                    }

                    if (filter.Count > 0)
                    {
                        action = new WorldReactionData();
                        action.initializeStaticProperty(filter[Random.Range(0, filter.Count)]);
                        action.holdCityId = cityId;
                    }
                    if (action == null)
                    {
                        action = new WorldReactionData();
                        action.initializeStaticProperty(WorldManager.Instance.reactionDictionaryByType[SpecialRegionRequirementId][0]);
                        action.affectRegionId = regionId;
                        action.holdCityId = cityId;
                    }
                    if (action != null)
                    {
                        // Each modify ability of the new requirement is added once to
                        // currentWorldReaction.requireAbilities, with duplicates skipped.
                        for (int jj = 0; jj < action.modifyAblities.Count; jj++)
                        {
                            if(!WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(action.modifyAblities[jj]))
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Add(action.modifyAblities[jj]);
                        }

                        // regionRequirementTimes is raised only from 0 to 1 here, never beyond.
                        if (WorldManager.Instance.currentWorldReaction.regionRequirementTimes == 0)
                            WorldManager.Instance.currentWorldReaction.regionRequirementTimes++;

                        if (WorldManager.Instance.usedReactionList.Contains(action.Id))
                            WorldManager.Instance.usedReactionList.Remove(action.Id);

                        WorldManager.Instance.activeReactionList.Add(action);

                        UI.NewsList.Instance.AddNewsListItem(UI.NewsListType.RR, action.affectRegionId);
                    }

                    // Corrupted special followers reload without the regional slowdown.
                    PM_LeoFollower_List[Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED][cityId] = globalTable.SpecialFollowerStrength + 1;
                }
            }
        }

        /// <summary>
        /// Adds the follower collections and bribe count to the map that base.Serialize returns.
        /// The collection objects themselves are stored, not copies. Deserialize reads the same
        /// SaveLoadItem keys, so the two must stay in step.
        /// </summary>
        public override Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();

            saveData = base.Serialize(context);

            saveData[T(SaveLoadItem.LEO_FOLLOWER_RECORDLIST)] = PM_LeoFollower_RecordList;

            //special follower list
            saveData[T(SaveLoadItem.LEOSPECIALFOLLOWER_LIST)] = PM_LeoSpecialFollower_List;

            //leo follower list
            saveData[T(SaveLoadItem.LEOFOLLOWER_LIST)] = PM_LeoFollower_List;

            saveData[T(SaveLoadItem.BRIBETIMES)] = bribeTimes;

            return saveData;
        }

        public override void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Base state is restored before the follower collections.
            base.Deserialize(context, data);

            // Saved ids are appended to whatever the record list already holds, each converted
            // with Convert.ToInt32. A missing or non-list entry fails the null check and adds
            // nothing.
            List<object> followRecordlist = data[T(SaveLoadItem.LEO_FOLLOWER_RECORDLIST)] as List<object>;
            for (int i = 0; followRecordlist != null && i < followRecordlist.Count; i++)
            {
                PM_LeoFollower_RecordList.Add(System.Convert.ToInt32(followRecordlist[i]));
            }

            // Special slots come back with string keys holding region ids and values holding enum
            // names, which Enum.Parse turns back into types.
            Dictionary<string, object> data_speicalFollowerList = data[T(SaveLoadItem.LEOSPECIALFOLLOWER_LIST)] as Dictionary<string, object>;
            if (data_speicalFollowerList != null)
            {
                foreach (KeyValuePair<string, object> list in data_speicalFollowerList)
                {
                    Leo_Follower_Type data_structure = (Leo_Follower_Type)System.Enum.Parse(typeof(Leo_Follower_Type), System.Convert.ToString(list.Value));
                    PM_LeoSpecialFollower_List.Add(System.Convert.ToInt32(list.Key), data_structure);
                }
            }

            // The type map is cleared and rebuilt only from saved types, so a type absent from the
            // save has no inner map afterward.
            PM_LeoFollower_List.Clear();
            Dictionary<string, object> data_LeoFollowerList = data[T(SaveLoadItem.LEOFOLLOWER_LIST)] as Dictionary<string, object>;
            if (data_LeoFollowerList != null)
            {
                foreach (KeyValuePair<string, object> list_type in data_LeoFollowerList)
                {
                    // Each outer key is a follower-type name. Each inner pair is a city id string
                    // with a counter converted to float.
                    Leo_Follower_Type type_List = (Leo_Follower_Type)System.Enum.Parse(typeof(Leo_Follower_Type), list_type.Key);
                    Dictionary<string, object> temp_list = list_type.Value as Dictionary<string, object>;
                    Dictionary<int, float> list = new Dictionary<int, float>();
                    foreach (KeyValuePair<string, object> l in temp_list)
                    {
                        list.Add(System.Convert.ToInt32(l.Key), System.Convert.ToSingle(l.Value));
                    }
                    PM_LeoFollower_List.Add(type_List, list);
                }
            }
            // The bribe count is converted with Convert.ToInt32 from whatever numeric form the
            // save holds.
            bribeTimes = System.Convert.ToInt32(data[T(SaveLoadItem.BRIBETIMES)]);
        }

        
    }
}

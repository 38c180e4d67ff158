/*
 * Decides which follow-up disasters a running disaster causes and queues them, with a round delay,
 * in DisasterSequenceManager. A disaster can start a different type inside its own block, chosen
 * per landscape from a table and ranked by a randomized weight. It can also spread its own type to
 * neighbouring blocks or linked cities, or start a city disaster. Each outcome is packed into a
 * SequenceData. OnCreateSequenceDisaster turns an entry into a live disaster and records its
 * unique id in the target block, and IsBlockAvailableForDisaster reads that record so one chain
 * does not re-enter a block. SequenceData also converts itself to and from a string-keyed
 * dictionary for save data.
 */
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// Orders SequenceData by disasterWeight from largest to smallest, so after List.Sort the
    /// strongest candidate sits at index 0. A null on either side counts as equal to anything.
    /// </summary>
    public class SequenceComparer : IComparer<SequenceData>
    {
        public int Compare(SequenceData x, SequenceData y)
        {
            if (null == x || null == y)
            {
                return 0;
            }

            if (x.disasterWeight < y.disasterWeight)
            {
                return 1;
            }
            else if (x.disasterWeight > y.disasterWeight)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// One queued follow-up disaster: the type to create, the rounds to wait, where it travels from
    /// and to, the block it lands in, and the spread values it carries forward to its own later
    /// spreading.
    /// </summary>
    public class SequenceData
    {
        public EDisasterType disasterType;
        /// <summary>
        /// Rounds to wait before creation, filled from triggerDelay, the source's SpreadDelay or
        /// the table's SequenceDelay depending on which trigger method built the entry.
        /// </summary>
        public int leftDelayRound;
        public Vector3 startPosition;
        public Vector3 endPosition;
        public List<Vector3> destPositionList;
        /// <summary>
        /// Randomized weight from GetSequenceRandom, or a fixed 1 for city entries; it drives the
        /// sort order and, multiplied by spreadReduce, the spread threshold check.
        /// </summary>
        public float disasterWeight;
        public int disasterSequenceId;
        /// <summary>
        /// Outward spreads reuse the source's id, so a block that already received this type with
        /// this id is skipped.
        /// </summary>
        public int disasterUniqueId;
        public int blockId;
        /// <summary>
        /// Multiplicative factor that compounds per hop: each new entry stores the table reduce for
        /// its type times the source's spreadReduce, e.g. 0.8 × 0.9 = 0.72.
        /// </summary>
        public float spreadReduce;
        /// <summary>
        /// Hops left; outward spread stores the source's range minus 1, and TriggerDisasterOutBlock
        /// returns at once below 1.
        /// </summary>
        public int spreadRange;
        public float scaleIncreaseOnSpread;
        public float damageIncreaseOnSpread;

        /// <summary>
        /// Instance id of the spread effect object, 0 when none was created.
        /// </summary>
        public int spreadVFXId;

        /// <summary>
        /// Point-to-point form; destPositionList stays null, so Serialize writes no list key for
        /// such entries.
        /// </summary>
        public SequenceData(EDisasterType type, int delay, Vector3 startPosition, Vector3 endPosition, float disasterWeight, int sequenceId, int uniqueId, int blockId, float spreadReduce, int spreadRange, float scaleIncreaseOnSpread = 1.0f, float damageIncreaseOnSpread = 1.0f, int spreadVFXId = 0)
        {
            this.disasterType = type;
            this.leftDelayRound = delay;
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.destPositionList = null;
            this.disasterWeight = disasterWeight;
            this.disasterSequenceId = sequenceId;
            this.disasterUniqueId = uniqueId;
            this.blockId = blockId;
            this.spreadReduce = spreadReduce;
            this.spreadRange = spreadRange;
            this.scaleIncreaseOnSpread = scaleIncreaseOnSpread;
            this.damageIncreaseOnSpread = damageIncreaseOnSpread;
            this.spreadVFXId = spreadVFXId;
        }

        /// <summary>
        /// Multi-destination form. The list is copied, so later changes to the caller's list do not
        /// reach this entry, and a null list throws from the List constructor. startPosition and
        /// spreadVFXId keep their default zero values.
        /// </summary>
        public SequenceData(EDisasterType type, int delay, Vector3 endPosition, List<Vector3> destPosList, float disasterWeight, int sequenceId, int uniqueId, int blockId, float spreadReduce, int spreadRange, float scaleIncreaseOnSpread = 1.0f, float damageIncreaseOnSpread = 1.0f)
        {
            this.disasterType = type;
            this.leftDelayRound = delay;
            this.endPosition = endPosition;
            this.destPositionList = new List<Vector3>(destPosList);
            this.disasterWeight = disasterWeight;
            this.disasterSequenceId = sequenceId;
            this.disasterUniqueId = uniqueId;
            this.blockId = blockId;
            this.spreadReduce = spreadReduce;
            this.spreadRange = spreadRange;
            this.scaleIncreaseOnSpread = scaleIncreaseOnSpread;
            this.damageIncreaseOnSpread = damageIncreaseOnSpread;
        }

        /// <summary>
        /// Blank entry for loading: destPositionList starts empty so Deserialize can clear and
        /// refill it.
        /// </summary>
        public SequenceData()
        {
            this.disasterType = EDisasterType.NONE;
            this.leftDelayRound = 0;
            this.startPosition = Vector3.zero;
            this.endPosition = Vector3.zero;
            this.destPositionList = new List<Vector3>();
            this.disasterWeight = 0f;
            this.disasterSequenceId = 0;
            this.disasterUniqueId = 0;
            this.blockId = 0;
            this.spreadReduce = 1.0f;
            this.spreadRange = 0;
            this.scaleIncreaseOnSpread = 1.0f;
            this.damageIncreaseOnSpread = 1.0f;
        }

        /// <summary>
        /// Each item's integer value, as a string, is its dictionary key, so reordering or
        /// inserting members changes the keys that existing saves use.
        /// </summary>
        private enum SaveLoadItem
        {
            DISASTERTYPE,
            LEFTDELAYROUND,
            STARTPOSITION,
            ENDPOSITION,
            DESTPOSITIONLIST,
            DISASTERWEIGHT,
            SEQUENCEID,
            UNIQUEID,
            BLOCKID,
            SPREADREDUCE,
            SPREADRANGE,
            SCALEINCREASEONSPREAD,
            DAMAGEINCREASEONSPREAD,
            SPREADVFXOBJ,
        };

        /// <summary>
        /// E.g. DISASTERWEIGHT becomes "5".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Vectors go through JsonConverter into nested objects. spreadVFXId is not among the
        /// written values, so after Deserialize it keeps whatever the object held, 0 from the
        /// parameterless constructor.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();

            data[T(SaveLoadItem.DISASTERTYPE)] = (int)this.disasterType;
            data[T(SaveLoadItem.LEFTDELAYROUND)] = this.leftDelayRound;
            data[T(SaveLoadItem.STARTPOSITION)] = JsonConverter.ToJsonObj(this.startPosition);
            data[T(SaveLoadItem.ENDPOSITION)] = JsonConverter.ToJsonObj(this.endPosition);

            // A null list writes no key at all, which Deserialize reads back as an empty list.
            if (null != this.destPositionList)
            {
                List<object> destPosListObjs = new List<object>();
                for (int i = 0; i < this.destPositionList.Count; ++i)
                {
                    Vector3 vec3 = this.destPositionList[i];
                    destPosListObjs.Add(JsonConverter.ToJsonObj(vec3));
                }

                data[T(SaveLoadItem.DESTPOSITIONLIST)] = destPosListObjs;
            }

            data[T(SaveLoadItem.DISASTERWEIGHT)] = this.disasterWeight;
            data[T(SaveLoadItem.SEQUENCEID)] = this.disasterSequenceId;
            data[T(SaveLoadItem.UNIQUEID)] = this.disasterUniqueId;
            data[T(SaveLoadItem.BLOCKID)] = this.blockId;
            data[T(SaveLoadItem.SPREADREDUCE)] = this.spreadReduce;
            data[T(SaveLoadItem.SPREADRANGE)] = this.spreadRange;
            data[T(SaveLoadItem.SCALEINCREASEONSPREAD)] = this.scaleIncreaseOnSpread;
            data[T(SaveLoadItem.DAMAGEINCREASEONSPREAD)] = this.damageIncreaseOnSpread;

            return data;
        }

        /// <summary>
        /// Every key except the destination list is read unconditionally. Values go through
        /// Convert, so any boxed numeric type in the loaded data is accepted. destPositionList must
        /// already be non-null, as the parameterless constructor leaves it, because it is cleared
        /// before refilling.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            this.disasterType = (EDisasterType)Convert.ToInt32(data[T(SaveLoadItem.DISASTERTYPE)]);
            this.leftDelayRound = Convert.ToInt32(data[T(SaveLoadItem.LEFTDELAYROUND)]);
            this.startPosition = JsonConverter.ToVector3(data[T(SaveLoadItem.STARTPOSITION)] as Dictionary<string, object>);
            this.endPosition = JsonConverter.ToVector3(data[T(SaveLoadItem.ENDPOSITION)] as Dictionary<string, object>);
            this.destPositionList.Clear();
            if (data.ContainsKey(T(SaveLoadItem.DESTPOSITIONLIST)))
            {
                var destPosListObjs = data[T(SaveLoadItem.DESTPOSITIONLIST)] as List<object>;
                // A stored value of another type is treated like a missing list.
                if (null != destPosListObjs)
                {
                    for (int i = 0; null != destPosListObjs && i < destPosListObjs.Count; ++i)
                    {
                        Vector3 vec3 = JsonConverter.ToVector3(destPosListObjs[i] as Dictionary<string, object>);
                        this.destPositionList.Add(vec3);
                    }
                }
            }

            this.disasterWeight = Convert.ToSingle(data[T(SaveLoadItem.DISASTERWEIGHT)]);
            this.disasterSequenceId = Convert.ToInt32(data[T(SaveLoadItem.SEQUENCEID)]);
            this.disasterUniqueId = Convert.ToInt32(data[T(SaveLoadItem.UNIQUEID)]);
            this.blockId = Convert.ToInt32(data[T(SaveLoadItem.BLOCKID)]);
            this.spreadReduce = Convert.ToSingle(data[T(SaveLoadItem.SPREADREDUCE)]);
            this.spreadRange = Convert.ToInt32(data[T(SaveLoadItem.SPREADRANGE)]);
            this.scaleIncreaseOnSpread = Convert.ToSingle(data[T(SaveLoadItem.SCALEINCREASEONSPREAD)]);
            this.damageIncreaseOnSpread = Convert.ToSingle(data[T(SaveLoadItem.DAMAGEINCREASEONSPREAD)]);
        }
    }

    /// <summary>
    /// Base behaviour for disaster chaining as a Unity component. The trigger and create methods
    /// are virtual so subclasses can change the selection rules, and OnCreateSpreadVFX is the hook
    /// for drawing a spread effect.
    /// </summary>
    public class DisasterSequenceBase : MonoBehaviour
    {
        protected GameObject spreadVFXObj;

        /// <summary>
        /// Shared comparer so every sort here puts the highest weight first.
        /// </summary>
        protected SequenceComparer _sequenceComparer = new SequenceComparer();

        private void Start()
        {

        }

        private void Update()
        {

        }

        /// <summary>
        /// Besides any city disaster, picks at most one different disaster type to start inside
        /// affectBlock. Each landscape type of the block maps, through the table property with its
        /// camel-case name, to a candidate type; NONE, the current type and city disasters are
        /// dropped. Each candidate gets a random weight and only the heaviest is kept. It is
        /// created at once when isInstantTrigger is set, otherwise queued with triggerDelay rounds
        /// under its new unique id.
        /// </summary>
        public virtual void TriggerDisasterInBlock(DisasterSequenceInsideBlockStatic sequenceTable, Block affectBlock, DisasterBase disaster, Vector3 pos, GlobalTableStatic global, int triggerDelay, bool isInstantTrigger = false)
        {
            List<SequenceData> sequenceDataList = new List<SequenceData>();

            BlockListStatic blockTable = StaticDataManager.Instance.Get<BlockListStatic>(affectBlock.blockId);
            // Blocks tied to a city try the city disaster first; that call may set
            // TriggerInBlockDisasterType, which the landscape result below overwrites when it
            // finds a candidate.
            if (blockTable.CityId > 0)
            {
                TriggerDisasterInCity(disaster, disaster.SequenceId, blockTable, sequenceTable, global);
            }
            List<ELandscapeType> landScapeList = affectBlock.GetLandscape().GetLandscapeTypeList();
            for (int i = 0; i < landScapeList.Count; ++i)
            {
                EDisasterType nextDisasterType = EDisasterType.NONE;

                string sequencePropertyName = DisasterManager.Instance.TranslateStrToCamel(landScapeList[i].ToString());
                // Each landscape type needs an int property with the translated name on the table,
                // otherwise GetProperty returns null and the call throws.
                int typeValue = (int)typeof(DisasterSequenceInsideBlockStatic).GetProperty(sequencePropertyName).GetValue(sequenceTable, null);

                float weight = affectBlock.GetLandscape().GetLandscapeWeightByType(landScapeList[i]);
                // E.g. weight 0.6 with a random range of 0.8 to 1.2 gives 0.48 to 0.72.
                float random = GetSequenceRandom(weight);

                nextDisasterType = (EDisasterType)typeValue;

                if (EDisasterType.NONE != nextDisasterType && disaster.type != nextDisasterType && !DisasterSequenceManager.Instance.IsCityDisaster(nextDisasterType))
                {
                    float spreadReduce = DisasterManager.Instance.GetDisasterSpreadReduce(nextDisasterType);
                    float sequenceReduce = spreadReduce * disaster.spreadReduce;

                    int sequenceSpreadRange = 0;
                    // A HOTAIR source gives the new disaster the range configured for its own
                    // type; any other source passes its remaining range on unchanged.
                    if (disaster.type == EDisasterType.HOTAIR)
                    {
                        sequenceSpreadRange = DisasterManager.Instance.GetDisasterSpreadRange(nextDisasterType);
                    }
                    else
                    {
                        sequenceSpreadRange = disaster.spreadRange;
                    }

                    // In-block results get a fresh unique id, so they start a new chain rather
                    // than continuing the source's.
                    int sequenceUniqueId = DisasterManager.Instance.GenerateDisasterUniqueId(disaster.GetInstanceID());
                    // The start position is the source disaster's own block, which can differ from
                    // affectBlock; pos is where the new disaster appears.
                    sequenceDataList.Add(new SequenceData(nextDisasterType, triggerDelay, disaster.affectBlock.transform.position, pos, random, disaster.SequenceId, sequenceUniqueId, affectBlock.blockId, sequenceReduce, sequenceSpreadRange));
                }
            }
            // Sort from big to small
            sequenceDataList.Sort(_sequenceComparer);

            if (sequenceDataList.Count > 0)
            {
                disaster.TriggerInBlockDisasterType = sequenceDataList[0].disasterType;

                if (isInstantTrigger)
                {
                    DisasterSequenceManager.Instance.CreateSequenceDisaster(sequenceDataList[0].disasterType, sequenceDataList[0]);
                }
                else
                {
                    DisasterSequenceManager.Instance.InsertInDisasterSequence(sequenceDataList[0].disasterUniqueId, sequenceDataList[0]);
                }
            }
        }

        /// <summary>
        /// Spreads the disaster's own type to neighbouring blocks, or for city disasters to linked
        /// cities, one hop at a time. Range counts down: a disaster with range 2 queues neighbours
        /// with range 1, their spread queues range 0, and those return here immediately.
        /// </summary>
        public virtual void TriggerDisasterOutBlock(DisasterSequenceStatic sequenceTable, Block affectBlock, DisasterBase disaster, GlobalTableStatic global)
        {
            if (disaster.spreadRange < 1)
            {
                return;
            }

            // City disasters never spread block to block; they follow the city link table instead.
            if (DisasterSequenceManager.Instance.IsCityDisaster(disaster.type))
            {
                TriggerDisasterOutCity(disaster);
                return;
            }

            List<SequenceData> sequenceDataList = new List<SequenceData>();
            List<int> neighbourIdsList = affectBlock.GetNeighbourBlockIdList();
            for (int i = 0; i < neighbourIdsList.Count; ++i)
            {
                // The neighbour list can include the block itself.
                if (neighbourIdsList[i] == affectBlock.blockId)
                {
                    continue;
                }

                Block neighbourBlock;
                bool result = WorldManager.Instance.GetBlockDictionary().TryGetValue(neighbourIdsList[i], out neighbourBlock);
                if (result)
                {
                    List<ELandscapeType> landScapeList = neighbourBlock.GetLandscape().GetLandscapeTypeList();
                    for (int k = 0; k < landScapeList.Count; ++k)
                    {
                        string sequencePropertyName = DisasterManager.Instance.TranslateStrToCamel(landScapeList[k].ToString());
                        int typeValue = (int)typeof(DisasterSequenceStatic).GetProperty(sequencePropertyName).GetValue(sequenceTable, null);
                        EDisasterType nextDisasterType = (EDisasterType)typeValue;

                        // A neighbour only receives the spread through a landscape whose table
                        // entry is the same type as the source.
                        if (EDisasterType.NONE != nextDisasterType && disaster.type == nextDisasterType)
                        {

                            float weight = neighbourBlock.GetLandscape().GetLandscapeWeightByType(landScapeList[k]);
                            float random = GetSequenceRandom(weight);

                            // Neighbours already hit by this chain, with the same type and unique
                            // id, or not highlighted are skipped, which keeps a spread from
                            // looping back.
                            if (IsBlockAvailableForDisaster(affectBlock, neighbourBlock, disaster.type, disaster.UniqueId))
                            {
                                float spreadReduce = DisasterManager.Instance.GetDisasterSpreadReduce(nextDisasterType);
                                float sequenceReduce = spreadReduce * disaster.spreadReduce;
                                // Scale and damage growth compound per hop, e.g. a global 1.1 on a
                                // source carrying 1.21 gives 1.331.
                                float scaleIncreaseOnSpread = global.ScaleIncrease * disaster.ScaleIncreaseOnSpread;
                                float damageIncreaseOnSpread = global.DamageIncrease * disaster.DamageIncreaseOnSpread;

                                int sequenceSpreadRange = disaster.spreadRange - 1;
                                // The queued entry keeps the source's unique id so the chain is
                                // recognised in every block it reaches.
                                sequenceDataList.Add(new SequenceData(nextDisasterType, disaster.SpreadDelay, disaster.affectBlock.transform.position, neighbourBlock.transform.position, random, disaster.SequenceId, disaster.UniqueId, neighbourBlock.blockId, sequenceReduce, sequenceSpreadRange, scaleIncreaseOnSpread, damageIncreaseOnSpread));
                                // One entry per neighbour: the first matching landscape that
                                // passes the availability check wins.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("Can't find such block!");
                }
            }
            // Sort from big to small
            sequenceDataList.Sort(_sequenceComparer);

            float spreadThreshold = DisasterManager.Instance.GetDisasterSpreadThreshold(disaster.type);
            for (int i = 0; i < sequenceDataList.Count; ++i)
            {
                // Effective strength is weight times accumulated reduce, e.g. 0.5 × 0.8 = 0.4,
                // which passes a 0.3 threshold. Sorting first means stronger spreads are queued
                // and get their effect first.
                if ((sequenceDataList[i].disasterWeight * sequenceDataList[i].spreadReduce) >= spreadThreshold)
                {
                    VFXDisasterSpread vfx = OnCreateSpreadVFX(sequenceDataList[i].startPosition, sequenceDataList[i].endPosition, sequenceDataList[i].leftDelayRound);
                    if (null != vfx)
                    {
                        sequenceDataList[i].spreadVFXId = vfx.gameObject.gameObject.GetInstanceID();
                    }

                    DisasterSequenceManager.Instance.InsertInDisasterSequence(disaster.UniqueId, sequenceDataList[i]);
                }
            }
        }

        /// <summary>
        /// Sends a city disaster on to each city linked to the one it influences. Each link is
        /// tested on its own: a missing model only logs a warning, and a destroyed city, a failed
        /// region check or a failed trigger roll skips just that link.
        /// </summary>
        public virtual void TriggerDisasterOutCity(DisasterBase disaster)
        {
            List<CityLinkTableStatic> CityLinkObjList = StaticDataManager.GetInstance().Filter<CityLinkTableStatic>(
                delegate(CityLinkTableStatic obj)
                {
                    return obj.CityId == disaster.InfluencedSourceId;
                }
            );
            foreach (CityLinkTableStatic cityLinkItem in CityLinkObjList)
            {
                var sourceNode = WorldManager.Instance.GetSourceNode(cityLinkItem.LinkCityId);
                if (null == sourceNode)
                {
                    Debug.LogWarningFormat("The linked city {0} has no 3d model", cityLinkItem.LinkCityId);
                    continue;
                }
                if (sourceNode.GetIsDestroyed())
                    continue;

                if (!DisasterSequenceManager.Instance.CheckSecondaryDisasterSpreadInRegion(disaster.type))
                {
                    continue;
                }

                // The roll happens per link, so each linked city has an independent chance.
                if (!DisasterSequenceManager.Instance.CheckSecondaryDisasterTriggerChance(disaster.type))
                {
                    continue;
                }

                GenerateOutCityDisaster(sourceNode, disaster);
            }
        }

        /// <summary>
        /// Queues a city disaster of targetDisasterType in the city of blockTable, built from plain
        /// values instead of a DisasterBase. It stops early when the type is not a city disaster,
        /// the game phase does not allow it, the city is destroyed or the trigger roll fails.
        /// </summary>
        public void TriggerDisasterInCityByType(EDisasterType targetDisasterType, EDisasterType disasterType, int disasterSpreadRange, int disasterUniqueId, int disasterSequenceId, BlockListStatic blockTable, DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            if (!DisasterSequenceManager.Instance.IsCityDisaster(targetDisasterType))
            {
                return;
            }

            if (!_isGamePhaseQualified(targetDisasterType))
            {
                return;
            }

            var city = WorldManager.Instance.GetSourceNode(blockTable.CityId);
            if (city.GetIsDestroyed()) return;

            if (!DisasterSequenceManager.Instance.CheckSecondaryDisasterTriggerChance(targetDisasterType))
            {
                return;
            }

            // The delay comes from the first DisasterTableStatic row matching the current phase
            // and the source type; at least one such row must exist or the index below throws.
            List<DisasterTableStatic> disasterTableList = StaticDataManager.Instance.Filter<DisasterTableStatic>(delegate (DisasterTableStatic obj)
            {
                return obj.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase && obj.DisasterId == (int)disasterType;
            });

            int sequenceSpreadRange = 0;
            if (disasterType == EDisasterType.HOTAIR)
            {
                sequenceSpreadRange = DisasterManager.Instance.GetDisasterSpreadRange(targetDisasterType);
            }
            else
            {
                sequenceSpreadRange = disasterSpreadRange;
            }

            int blockId = blockTable.Id;
            Block affectBlock = WorldManager.Instance.GetBlockDictionary()[blockId];
            // City entries use a fixed weight of 1, no extra reduce and unique id -1, and land in
            // the block the city belongs to, travelling from blockTable's block to the city.
            SequenceData data = new SequenceData(targetDisasterType, disasterTableList[0].SequenceDelay, affectBlock.transform.position, city.transform.position, 1, disasterSequenceId, -1, city.BelongBlock, 1.0f, sequenceSpreadRange);
            DisasterSequenceManager.Instance.InsertInDisasterSequence(disasterUniqueId, data);
        }

        /// <summary>
        /// Same checks and entry as TriggerDisasterInCityByType, but the city disaster type is read
        /// from the table's city landscape property and the range always comes from that type's
        /// configured range, with no HOTAIR case. It also records the type on the source disaster
        /// and queues under the source's unique id.
        /// </summary>
        public virtual void TriggerDisasterInCity(DisasterBase disaster, int disasterSequenceId, BlockListStatic blockTable, DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            string sequencePropertyName = DisasterManager.Instance.TranslateStrToCamel(ELandscapeType.CITY.ToString());
            int typeValue = (int)typeof(DisasterSequenceInsideBlockStatic).GetProperty(sequencePropertyName).GetValue(sequenceTable, null);
            EDisasterType nextDisasterType = (EDisasterType)typeValue;

            if (!DisasterSequenceManager.Instance.IsCityDisaster(nextDisasterType))
            {
                return;
            }

            if (!_isGamePhaseQualified(nextDisasterType))
            {
                return;
            }

            var city = WorldManager.Instance.GetSourceNode(blockTable.CityId);
            if (city.GetIsDestroyed()) return;

            if (!DisasterSequenceManager.Instance.CheckSecondaryDisasterTriggerChance(nextDisasterType))
            {
                return;
            }

            List<DisasterTableStatic> disasterTableList = StaticDataManager.Instance.Filter<DisasterTableStatic>(delegate (DisasterTableStatic obj)
            {
                return obj.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase && obj.DisasterId == (int)disaster.type;
            });

            int sequenceSpreadRange = 0;

            sequenceSpreadRange = DisasterManager.Instance.GetDisasterSpreadRange(nextDisasterType);

            int blockId = blockTable.Id;
            Block affectBlock = WorldManager.Instance.GetBlockDictionary()[blockId];
            SequenceData data = new SequenceData(nextDisasterType, disasterTableList[0].SequenceDelay, affectBlock.transform.position, city.transform.position, 1, disaster.SequenceId, -1, city.BelongBlock, 1.0f, sequenceSpreadRange);
            disaster.TriggerInBlockDisasterType = data.disasterType;
            DisasterSequenceManager.Instance.InsertInDisasterSequence(disaster.UniqueId, data);
        }

        /// <summary>
        /// Turns a queued entry into a live disaster, unless the target block already holds this
        /// type with this unique id, in which case it returns null. Wildfire creations are counted
        /// in DisasterManager.
        /// </summary>
        public virtual DisasterBase OnCreateSequenceDisaster(SequenceData data)
        {
            DisasterBase disaster = null;
            Block block = WorldManager.Instance.GetBlockDictionary()[data.blockId];

            if (block.IsDisasterOnceInBlock(data.disasterType, data.disasterUniqueId))
            {
                return null;
            }

            disaster = DisasterManager.Instance.CreateDisaster(data.disasterType, data.endPosition, data.spreadRange, data.spreadReduce,
                data.disasterSequenceId, data.disasterUniqueId, data.blockId, data.scaleIncreaseOnSpread, data.damageIncreaseOnSpread);
            // Recording the created disaster's id is what lets the once-per-block check above, and
            // IsBlockAvailableForDisaster, turn away later spreads of the same chain.
            block.InsertInPastDisaterDictionary(disaster.type, disaster.UniqueId);

            if (data.disasterType == EDisasterType.WILDFIRE)
                ++DisasterManager.Instance.WildFireTotalCount;

            return disaster;
        }

        public virtual bool CanDisasterTypeSpreadOut(DisasterBase diaster)
        {
            // Only flood and wildfire return true here.
            return diaster.type == EDisasterType.FLOOD ||
                                    diaster.type == EDisasterType.WILDFIRE;
        }

        /// <summary>
        /// A target qualifies when DisasterManager marks it for highlighting and it has not already
        /// received this type with this unique id.
        /// </summary>
        public virtual bool IsBlockAvailableForDisaster(Block sourceBlock, Block targetBlock, EDisasterType disasterType, int uniqueId)
        {
            if (DisasterManager.Instance.ShouldBlockHighlightForDisaster(targetBlock.blockId) && !targetBlock.IsDisasterOnceInBlock(disasterType, uniqueId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Queues the disaster's own type toward a linked city, once per chain per city. Weight is
        /// fixed at 1, so only the accumulated reduce is compared with the threshold, and here it
        /// must strictly exceed it, e.g. 0.72 passes a 0.5 threshold.
        /// </summary>
        public virtual bool GenerateOutCityDisaster(SourceNode city, DisasterBase disaster)
        {
            var createDisaster = false;
            var globalTable = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            float city_spreadReduce = DisasterManager.Instance.GetDisasterSpreadReduce(disaster.type);
            float city_sequenceReduce = city_spreadReduce * disaster.spreadReduce;
            int city_sequenceSpreadRange = disaster.spreadRange - 1;

            // CityDisasterList holds unique ids already in the city, which blocks a repeat of the
            // same chain.
            if (!city.GetIsDestroyed() &&
                !city.CityDisasterList.Contains(disaster.UniqueId)
                )
            {
                if (city_sequenceReduce > DisasterManager.Instance.GetDisasterSpreadThreshold(disaster.type))
                {
                    float scaleIncreaseOnSpread = globalTable.ScaleIncrease * disaster.ScaleIncreaseOnSpread;
                    float damageIncreaseOnSpread = globalTable.DamageIncrease * disaster.DamageIncreaseOnSpread;

                    SequenceData city_data = new SequenceData(disaster.type, disaster.SpreadDelay, disaster.gameObject.transform.position, city.gameObject.transform.position, 1, disaster.SequenceId, disaster.UniqueId, city.BelongBlock, city_sequenceReduce, city_sequenceSpreadRange, scaleIncreaseOnSpread, damageIncreaseOnSpread);
                    {
                        VFXDisasterSpread vfx = OnCreateSpreadVFX(city_data.startPosition, city_data.endPosition, city_data.leftDelayRound);
                        if (null != vfx)
                        {
                            city_data.spreadVFXId = vfx.gameObject.gameObject.GetInstanceID();
                        }
                    }
                    DisasterSequenceManager.Instance.InsertInDisasterSequence(disaster.UniqueId, city_data);
                }
            }
            return createDisaster;
        }
        /// <summary>
        /// Base version creates no effect and returns null; callers then leave spreadVFXId
        /// unchanged.
        /// </summary>
        protected virtual VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound)
        {
            return null;
        }

        /// <summary>
        /// Scales a landscape weight by a random factor between the global table's
        /// SequenceRandomMin and SequenceRandomMax, reading the row at GlobalTableReadLine on each
        /// call.
        /// </summary>
        protected float GetSequenceRandom(float weight)
        {
            GlobalTableStatic globalTable = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            float sequenceRandomMin = globalTable.SequenceRandomMin;
            float sequenceRandomMax = globalTable.SequenceRandomMax;

            return weight * UnityEngine.Random.Range(sequenceRandomMin, sequenceRandomMax);
        }

        /// <summary>
        /// The phase rule lives in DisasterSequenceManager; both city triggers check it before any
        /// roll or table lookup.
        /// </summary>
        protected bool _isGamePhaseQualified(EDisasterType disasterType)
        {
            return DisasterSequenceManager.Instance.IsGamePhaseQualified(disasterType);
        }
    }
}

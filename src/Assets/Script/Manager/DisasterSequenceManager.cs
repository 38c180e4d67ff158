/*
 * Runs chained disasters. TriggerDisasterSequence passes each disaster that hits a block to a
 * per-type DisasterSequenceBase controller. Entries added with InsertInDisasterSequence wait in a
 * queue until OnUpdatePerPeriod counts their delay down, then go to CreateSequenceDisaster and
 * leave the queue. Per-sequence active counts and DisasterSequenceGeneralData records sit
 * alongside the queue; OnDisasterEnd uses the counts to spot a finished sequence, raises
 * DisasterSequenceEndEventArgs and drops its record. Initialize must run before any other call,
 * because it creates every collection, subscribes the end handler and builds the controllers.
 */
using System;
using Assets.Script.SaveLoad;
using Assets.Script.GamePlay.Visual;
using UnityEngine;
using Assets.Script.Data;
using System.Collections.Generic;
using Assets.Script.Skill;
using Assets.Script.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager
{
    public class DisasterSequenceManager :MonoBehaviour
    {
		/// <summary>
		/// Deserialize instantiates this prefab to recreate each saved spread effect.
		/// </summary>
		[SerializeField]
		private GameObject _disasterSpreadVFXPrefab;

		[SerializeField]
		private bool _isAllowManualIceMelt=false;
		public bool IsAllowManualIceMelt
		{
			get
			{
				return _isAllowManualIceMelt;
			}
		}

		/// <summary>
		/// Keyed by disaster sequence id. An entry is created by the first SequenceData inserted
		/// for that sequence and removed once OnDisasterEnd finds the sequence finished. Reset
		/// leaves it alone; Deserialize clears it.
		/// </summary>
		public Dictionary<int, DisasterSequenceGeneralData> sequenceGeneralDataDic;//存储一个灾害序列的数据

		/// <summary>
		/// Next sequence id that GetDisasterSequenceId hands out.
		/// </summary>
		private int _disasterSequenceId = 0;
		/// <summary>
		/// Static, so every manager instance shares this counter, including the scenario subclass,
		/// and Reset does not touch it. It keys the inner dictionaries of _disasterSequenceDataDic
		/// and wraps to 0 once it reaches 65535.
		/// </summary>
		private static int _sequenceUniqueId = 0;

		static private DisasterSequenceManager _instance = null;

		/// <summary>
		/// The outer key is the uniqueId passed to InsertInDisasterSequence. The inner key is the
		/// value _sequenceUniqueId had at insert time. An outer entry is dropped as soon as its
		/// inner dictionary becomes empty.
		/// </summary>
		private Dictionary<int, Dictionary<int, SequenceData> >_disasterSequenceDataDic;//key : DisasterSequenceId ; value:index-dat
		/// <summary>
		/// Filled by _InitDisasterSequence with one controller component per disaster type.
		/// Indexing with a type that has no controller throws KeyNotFoundException.
		/// </summary>
		private Dictionary<EDisasterType, DisasterSequenceBase>_sequenceControlDictionary;
		/// <summary>
		/// Keyed by disaster sequence id. OnDisasterEnd lowers the count on each ended disaster and
		/// removes the key at 0, which it treats as the sequence being finished.
		/// </summary>
		private Dictionary<int, int> _activeSequenceCountDic;

		/// <summary>
		/// Spread effects, keyed by the id that SequenceData.spreadVFXId refers to.
		/// </summary>
		private Dictionary<int, VFXDisasterSpread> _spreadVFXDictionary;

		static public DisasterSequenceManager Instance
		{
			get
			{
				return _instance;
			}
		}

        /// <summary>
        /// Keeps the first instance. A later one destroys only its own component, not its
        /// GameObject, and leaves Instance unchanged.
        /// </summary>
        private void Awake()
        {
            if (_instance)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        /// <summary>
        /// Clears Instance only when this is the registered instance, so destroying a rejected
        /// duplicate keeps the live one.
        /// </summary>
        void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }

		/// <summary>
		/// Scans every queued entry in every group one by one and returns on the first entry whose
		/// blockId matches.
		/// </summary>
		public bool IsThereSequencedDisasterInBlock(int blockId)
		{
			foreach(KeyValuePair<int, Dictionary<int, SequenceData>> p in _disasterSequenceDataDic)
			{
				foreach(SequenceData d in p.Value.Values)
				{
					if(d.blockId == blockId)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Throws if no controller is registered for the type. After the controller runs, the
		/// spread effect tied to this entry goes back to the pool; an id with no stored effect is
		/// ignored.
		/// </summary>
		public void CreateSequenceDisaster(EDisasterType type,SequenceData data)
		{
			//trigger
			_sequenceControlDictionary[type].OnCreateSequenceDisaster(data);
			RemoveSpreadVFX(data.spreadVFXId);
		}

		/// <summary>
		/// Creates and initialises the record the first time a sequence id appears. Every
		/// SequenceData, the first one included, is then folded in through UpdateData.
		/// </summary>
		public void UpdateSequenceGeneralData(SequenceData data)
		{
			if(!this.sequenceGeneralDataDic.ContainsKey(data.disasterSequenceId))
			{//This is the first sequence data
				this.sequenceGeneralDataDic.Add(data.disasterSequenceId, new DisasterSequenceGeneralData());
				//Initial GeneralData
				this.sequenceGeneralDataDic[data.disasterSequenceId].SetInitialRegionId(data.disasterSequenceId,data.blockId,EDisasterType.HOTAIR);
			}

			this.sequenceGeneralDataDic[data.disasterSequenceId].UpdateData(data);
		}

		public void RemoveSequenceGeneralData(int disasterSequenceId)
		{
			this.sequenceGeneralDataDic.Remove(disasterSequenceId);
		}

		/// <summary>
		/// The collections must exist before the handler can fire or the controllers are built.
		/// Reset then empties the queue, counts and effects, but leaves the general-data dictionary
		/// it was given.
		/// </summary>
		public void Initialize()
		{
			sequenceGeneralDataDic = new Dictionary<int, DisasterSequenceGeneralData>();

			_disasterSequenceDataDic = new Dictionary<int, Dictionary<int, SequenceData> >();
			_activeSequenceCountDic = new Dictionary<int, int>();
			_spreadVFXDictionary = new Dictionary<int, VFXDisasterSpread>();
			
			// From here on OnDisasterEnd changes _activeSequenceCountDic, so the handler is
			// attached only after that dictionary exists.
			EventManager.Instance.OnDisasterEnd += OnDisasterEnd;
			this._InitDisasterSequence();
			Reset();
		}

		/// <summary>
		/// Leaves sequenceGeneralDataDic and the static _sequenceUniqueId as they are. Spread
		/// effects are forgotten here, not recycled through the pool.
		/// </summary>
		public void Reset()
		{
			this._disasterSequenceDataDic.Clear();
			this._activeSequenceCountDic.Clear();
			this._spreadVFXDictionary.Clear();
		}

		/// <summary>
		/// Called once per game period. Every queued entry loses one round of delay, and entries
		/// that reach 0 or below are released.
		/// </summary>
		public void OnUpdatePerPeriod()
		{
			// Removals are gathered here and applied after the loops, because removing during
			// enumeration would invalidate the enumerators.
			Dictionary<int, List<int>> removeItemDictionary = new Dictionary<int, List<int>>();

			// Loops over shallow copies of both levels, so a change to the live dictionaries while
			// the loop runs cannot break it. The copies hold the same SequenceData objects, so the
			// decrement below still lands on the queued entries.
			Dictionary<int, Dictionary<int, SequenceData> > tmpDisasterSequenceDataDic = new Dictionary<int, Dictionary<int, SequenceData>> (this._disasterSequenceDataDic);
			foreach (KeyValuePair<int, Dictionary<int, SequenceData> > p in tmpDisasterSequenceDataDic)
			{
				Dictionary<int, SequenceData> tmpSequenceDataDic = new Dictionary<int, SequenceData>(p.Value);
				foreach(KeyValuePair<int, SequenceData> data in tmpSequenceDataDic)
				{
					data.Value.leftDelayRound--;

					// Example: an entry inserted with leftDelayRound 2 drops to 1 in the first
					// period. In the second it reaches 0, is created and is marked for removal.
					if(data.Value.leftDelayRound <= 0)
					{//UnLock this Sequenced Disaster
						this.CreateSequenceDisaster(data.Value.disasterType, data.Value);
						
						if(!removeItemDictionary.ContainsKey(p.Key))
							removeItemDictionary.Add(p.Key, new List<int>());
						removeItemDictionary[p.Key].Add(data.Key);
					}
				}
			}

			// Each removal deletes the inner key, and once a group is empty it deletes the group
			// too.
			foreach(KeyValuePair<int, List<int>> item in removeItemDictionary)
			{
				for(int i = 0; i < item.Value.Count; ++i)
				{
					this.RemoveInDisasterSequence(item.Key, item.Value[i]);
				}
			}
		}

		/// <summary>
		/// An existing id is overwritten, and the effect it held is not recycled.
		/// </summary>
		public void InsertSpreadVFX(int id, VFXDisasterSpread spreadVFX)
		{
			if(this._spreadVFXDictionary.ContainsKey(id))
				this._spreadVFXDictionary[id] = spreadVFX;
			else
				this._spreadVFXDictionary.Add(id, spreadVFX);
		}

		/// <summary>
		/// Hands the effect's GameObject back to SimpleObjectPool. An unknown id does nothing.
		/// </summary>
		public void RemoveSpreadVFX(int id)
		{
			if(this._spreadVFXDictionary.ContainsKey(id))
			{
				SimpleObjectPool.Instance.RecycleObject(this._spreadVFXDictionary[id].gameObject);
			}
		}
				
		public Dictionary<EDisasterType,DisasterSequenceBase> GetSequenceControlDictionary()
		{
			return _sequenceControlDictionary;
		}
		
		/// <summary>
		/// Ids run from 0 to 65534. The check comes before the post-increment, so after 65534 is
		/// returned the counter holds 65535, and the next call resets it and returns 0.
		/// </summary>
		public int GetDisasterSequenceId()
		{
			if(_disasterSequenceId >= 65535)
			{
				_disasterSequenceId = 0;
			}

			return _disasterSequenceId++;
		}

		/// <summary>
		/// Handles every disaster end. Example: a sequence count of 2 drops to 1 on one end and to
		/// 0 on the next, and at 0 the key is removed.
		/// </summary>
		public void OnDisasterEnd(System.Object obj,DisasterEndEventArgs args)
		{
			//感觉不需要跟踪每一个灾害的结束，只需要监控灾害序列是否完成就行了
			int disasterSeqId = args.disaster.SequenceId;
			if(_activeSequenceCountDic.ContainsKey(disasterSeqId))
			{
				_activeSequenceCountDic[disasterSeqId]--;
				
				if(_activeSequenceCountDic[disasterSeqId] == 0)
				{
					_activeSequenceCountDic.Remove(disasterSeqId);
				}
			}

			//sequenceGeneralDataDic
			int sequenceId = args.disaster.SequenceId;
			// A disaster outside any sequence carries -1 and is skipped. Any other id with no
			// active count ends its sequence, whether the count was just removed above or never
			// existed.
			if(sequenceId != -1 && !_activeSequenceCountDic.ContainsKey(sequenceId))
			{
				if(!this.sequenceGeneralDataDic.ContainsKey(sequenceId))
				{
					// Logs and stops when the record is already gone, so the end event fires at
					// most once for each record.
					Debug.LogWarning("sequenceGeneralDataDic doesn't contain the key: " + sequenceId);
					return ;
				}

				DisasterSequenceGeneralData generalData = this.sequenceGeneralDataDic[sequenceId];
				// Handlers get the record before it is removed from the dictionary.
				EventManager.Instance.DispatchEvent(new DisasterSequenceEndEventArgs(generalData));
				this.RemoveSequenceGeneralData(sequenceId);
			}
		}

		/// <summary>
		/// The base rule accepts every type.
		/// </summary>
		public bool IsGamePhaseQualified(EDisasterType disasterType)
		{
			return true;
		}

		/// <summary>
		/// Reads both sequence tables by the integer value of the disaster type, and the global
		/// table by the row WorldManager names. A disaster still at -1 first gets a fresh id, so
		/// everything it triggers shares that id. The controller then handles the hit block first
		/// and the neighbouring blocks after.
		/// </summary>
		public void TriggerDisasterSequence(Block affectBlock,DisasterBase disaster,Vector3 pos)
		{
			DisasterSequenceStatic cfg = Singleton<StaticDataManager>.Instance.Get<DisasterSequenceStatic>((int)disaster.type);
			DisasterSequenceInsideBlockStatic cfg2 = Singleton<StaticDataManager>.Instance.Get<DisasterSequenceInsideBlockStatic>((int)disaster.type);
			GlobalTableStatic globalConfig = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
			
			if(disaster.SequenceId == -1)
			{
				disaster.SequenceId = this.GetDisasterSequenceId();
			}

			//trigger current block
			_sequenceControlDictionary[disaster.type].TriggerDisasterInBlock(cfg2, affectBlock, disaster, pos, globalConfig, disaster.SpreadDelay, false);
			//trigger neighbour block

			_sequenceControlDictionary[disaster.type].TriggerDisasterOutBlock(cfg,affectBlock,disaster, globalConfig);
		}

		/// <summary>
		/// The group key and the entry's sequence id can differ. The entry is stored under the
		/// current _sequenceUniqueId; after a wrap, Add throws if that key is still present in the
		/// group.
		/// </summary>
		public void InsertInDisasterSequence(int uniqueId, SequenceData sequenceData)
		{
			if(!this._activeSequenceCountDic.ContainsKey((sequenceData.disasterSequenceId)))
			{
				this._activeSequenceCountDic.Add((sequenceData.disasterSequenceId),1);
			}
			this._activeSequenceCountDic[(sequenceData.disasterSequenceId)]++;

			if(!_disasterSequenceDataDic.ContainsKey(uniqueId))
			{
				_disasterSequenceDataDic.Add(uniqueId,new Dictionary<int, SequenceData>());
			}

			_disasterSequenceDataDic[uniqueId].Add(_sequenceUniqueId,sequenceData);

			_sequenceUniqueId++;

			if(_sequenceUniqueId >= 65535)
			{
				_sequenceUniqueId = 0;
			}

			// Keeps the sequence's general record in step with each inserted entry.
			this.UpdateSequenceGeneralData(sequenceData);
		}

		/// <summary>
		/// Throws KeyNotFoundException when uniqueId has no group. An inner key that is missing is
		/// simply ignored by Remove.
		/// </summary>
		public void RemoveInDisasterSequence(int uniqueId, int uniqueSequenceId)
		{
			this._disasterSequenceDataDic[uniqueId].Remove(uniqueSequenceId);

			if(this._disasterSequenceDataDic[uniqueId].Count == 0)
			{
				this._disasterSequenceDataDic.Remove(uniqueId);
			}
		}

		/// <summary>
		/// The base versions return true; DisasterSequenceManager_Scenario2 overrides both.
		/// </summary>
		public virtual bool CheckSecondaryDisasterTriggerChance(EDisasterType disasterType)
		{
			return true;
		}
		public virtual bool CheckSecondaryDisasterSpreadInRegion(EDisasterType disasterType)
		{
			return true;
		}

        /// <summary>
        /// Tries enum values 1 through 14 in turn. Each matched case adds its controller as a
        /// component on this GameObject, and an unmatched value registers nothing.
        /// </summary>
        private void _InitDisasterSequence()
		{
			_sequenceControlDictionary = new Dictionary<EDisasterType, DisasterSequenceBase>();
			
			for(int j = 1 ; j < 15 ; j++)
			{
				EDisasterType type = (EDisasterType)j;
				DisasterSequenceBase sequenceBase = null;
				
				switch(type)
				{
				case EDisasterType.DEBRISFLOW:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceDebrisFlow>();
					break;
				case EDisasterType.DROUGHT:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceDrought>();
					break;
				case EDisasterType.EXTREMEHOT:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceExtremeHot>();
					break;
				case EDisasterType.FAMINE:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceFamine>();
					break;
				case EDisasterType.FLOOD:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceFlood>();
					break;
				case EDisasterType.HOTAIR:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceHotCyclone>();
					break;
				case EDisasterType.HURRICANE:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceHurricane>();
					break;
				case EDisasterType.PESTILENCE:
					sequenceBase = this.gameObject.AddComponent<DisasterSequencePestilence>();
					break;
				case EDisasterType.RIOT:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceRiot>();
					break;
				case EDisasterType.SANDSTORM:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceSandstorm>();
					break;
				case EDisasterType.SEALEVELRISING:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceSeaLevelRising>();
					break;
				case EDisasterType.WAR:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceWar>();
					break;
				case EDisasterType.WILDFIRE:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceWildFire>();
					break;
				case EDisasterType.TSUNAMI:
					sequenceBase = this.gameObject.AddComponent<DisasterSequenceTsunami>();
					break;
				default:
					break;
				}

				if(sequenceBase != null)
				{
					_sequenceControlDictionary.Add(type,sequenceBase);
				}
			}
		}

		/// <summary>
		/// Exactly four types count as city disasters.
		/// </summary>
		public bool IsCityDisaster(EDisasterType type)
		{
			return(type == EDisasterType.FAMINE || type == EDisasterType.RIOT || type == EDisasterType.PESTILENCE || type == EDisasterType.WAR);
		}

		/// <summary>
		/// T turns these integer values into packet keys, so they must not change or existing saves
		/// will not load.
		/// </summary>
		private enum SaveLoadItem
		{
			SEQUENCELIST = 0,
			SEQUENCEDATALIST = 1,
			SPREADVFXLIST = 2
		}

		/// <summary>
		/// Example: SEQUENCEDATALIST becomes "1".
		/// </summary>
		private string T(SaveLoadItem item)
		{
			return ((int)item).ToString ();
		}

		/// <summary>
		/// Builds three lists of {"K","V"} dictionaries. Queue entries are flattened across all
		/// groups, and each is stored with its inner key.
		/// </summary>
		public Dictionary<string,object> Serialize(SerializationContext context)
		{
			Dictionary<string,object> packet = new Dictionary<string,object>();
			List<object> sequence = new List<object>();
			foreach (var item in _disasterSequenceDataDic)
			{
				foreach (var pair in item.Value)
				{
					Dictionary<string,object> p = new Dictionary<string, object>();
					p["K"] = pair.Key;
					p["V"] = pair.Value.Serialize(context);
					sequence.Add(p);
				}
			}
			packet[T(SaveLoadItem.SEQUENCELIST)] = sequence;

			List<object> seqDataList = new List<object>();
			foreach (var item in sequenceGeneralDataDic)
			{
				Dictionary<string,object> p = new Dictionary<string, object>();
				p["K"] = item.Key;
				p["V"] = item.Value.Serialize(context);
				seqDataList.Add(p);
			}
			packet[T(SaveLoadItem.SEQUENCEDATALIST)] = seqDataList;

			List<object> spreadVFXList = new List<object>();
			foreach (var item in _spreadVFXDictionary)
			{
				Dictionary<string,object> p = new Dictionary<string, object>();
				p["K"] = item.Key;
				p["V"] = item.Value.Serialize(context);
				spreadVFXList.Add(p);
			}
			packet[T(SaveLoadItem.SPREADVFXLIST)] = spreadVFXList;

			return packet;
		}

		/// <summary>
		/// Each section is cleared before loading, and a missing or non-list section leaves it
		/// empty. Queue entries go back in through InsertInDisasterSequence, using the saved key as
		/// the group key, which also rebuilds counts and general records.
		/// </summary>
		public void Deserialize(SerializationContext context,CWDictionary<string,object> data)
		{
			List<object> sequence = data[T(SaveLoadItem.SEQUENCELIST)] as List<object>;
			_disasterSequenceDataDic.Clear ();
			for (int i = 0; sequence != null && i < sequence.Count; ++i)
			{
				Dictionary<string,object> pair = sequence[i] as Dictionary<string,object>;
				
				int key = Convert.ToInt32(pair["K"]);
				SequenceData sequenceData = new SequenceData();
				CWDictionary<string,object> value = new CWDictionary<string,object>(pair["V"] as Dictionary<string,object>);
				sequenceData.Deserialize(context,value);

				this.InsertInDisasterSequence(key, sequenceData);
			}

			List<object> seqDataList = data[T(SaveLoadItem.SEQUENCEDATALIST)] as List<object>;
			// Clearing here throws away the records InsertInDisasterSequence just rebuilt, so the
			// saved records take their place.
			sequenceGeneralDataDic.Clear ();
			for (int i = 0; seqDataList != null && i < seqDataList.Count; ++i)
			{
				Dictionary<string,object> pair = seqDataList[i] as Dictionary<string,object>;
				
				int key = Convert.ToInt32(pair["K"]);
				
				DisasterSequenceGeneralData value = new DisasterSequenceGeneralData();
				CWDictionary<string,object> saveValue = new CWDictionary<string,object>(pair["V"] as Dictionary<string,object>);
				value.Deserialize(context,saveValue);
				
				sequenceGeneralDataDic.Add(key, value);
			}

			List<object> spreadVFXList = data[T(SaveLoadItem.SPREADVFXLIST)] as List<object>;
			this._spreadVFXDictionary.Clear();
			for (int i = 0; spreadVFXList != null && i < spreadVFXList.Count; ++i)
			{
				Dictionary<string,object> pair = spreadVFXList[i] as Dictionary<string,object>;
				
				int key = Convert.ToInt32(pair["K"]);
				
				// Each saved effect gets a new instance of the prefab rather than a pooled object.
				VFXDisasterSpread value = Instantiate(_disasterSpreadVFXPrefab).GetComponent<VFXDisasterSpread>();
				CWDictionary<string,object> saveValue = new CWDictionary<string,object>(pair["V"] as Dictionary<string,object>);
				value.Deserialize(context,saveValue);
				
				_spreadVFXDictionary.Add(key, value);
			}
		}
    }
}

/*
 * Keeps a weight for each landscape type a block starts with, changes those weights when a
 * disaster hits, and swaps the block's look to desert or sea. Initialize must run first: it finds
 * the Block and MeshRenderer on this object, subscribes the block to onLandscapeChange, and calls
 * Reset, which reads the starting weights from the block's BlockListStatic row by reflection.
 * ChangeLandscapeWeightByDisasterType applies the disaster's deltas for the current game phase and
 * records desert, sea and famine outcomes. CheckToChangeLandScape applies the visual change later,
 * once that disaster has left the block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Data
{
    public class Landscape : MonoBehaviour
    {
        Block belongBlock;

        /// <summary>
        /// ChangeLandscapeWeightByDisasterType indexes _weightDictionary by every entry in
        /// _typeList, so each listed type must also be a weight key; this matters when a list is
        /// passed to SetTypeList.
        /// </summary>
        List<ELandscapeType> _typeList = null;
        Dictionary<ELandscapeType, float> _weightDictionary = null;
        /// <summary>
        /// A copy of the starting weights, taken at the end of Reset.
        /// </summary>
        Dictionary<ELandscapeType, float> _weightInitialDictionary = null;

        /// <summary>
        /// Set only through the |= in ChangeLandscapeWeightByDisasterType, so it stays true until
        /// Reset or Deserialize assigns it again.
        /// </summary>
        bool _isLandscapeChanged;

        public delegate void callback(ELandscapeChangeType t);
        public event callback onLandscapeChange;

        MeshRenderer meshRenderer;

        /// <summary>
        /// Recorded for the last disaster that changed the weights; of these four, only the unique
        /// id is saved and checked later.
        /// </summary>
        EDisasterType _affectDisasterType;
        int _affectDisasterSpreadRange;
        int _affectDisasterUniqueId;
        int _affectDisasterSequenceId;


        /// <summary>
        /// Pending visual changes, decided when the weights change and applied by
        /// CheckToChangeLandScape.
        /// </summary>
        bool isChangeLandscapeToDesert;
        bool isCoveredBySea;

        void OnDestroy()
        {
            // Removes the block handler that Initialize subscribed.
            onLandscapeChange -= belongBlock.OnLandscapeChange;
        }

        public void Initialize()
        {
            // Block and MeshRenderer are looked up on this same GameObject, so a Landscape must
            // sit next to a Block.
            belongBlock = gameObject.transform.GetComponent<Block>();
            meshRenderer = gameObject.transform.GetComponent<MeshRenderer>();
            onLandscapeChange += belongBlock.OnLandscapeChange;

            Reset();
        }

        public void Reset()
        {
            _isLandscapeChanged = false;
            isChangeLandscapeToDesert = false;
            isCoveredBySea = false;

            _affectDisasterType = EDisasterType.NONE;
            _affectDisasterSpreadRange = 0;
            _affectDisasterUniqueId = 0;
            _affectDisasterSequenceId = 0;

            // New collections are built instead of clearing the old ones, so any list given
            // earlier to SetTypeList is replaced.
            _typeList = new List<ELandscapeType>();
            _weightDictionary = new Dictionary<ELandscapeType, float>();
            BlockListStatic block = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(belongBlock.blockId);
            // Tries enum values 0 to 11: each name is turned to camel case and looked up as a
            // BlockListStatic property. Types with no such property are skipped, and only positive
            // weights are kept.
            for (int i = 0; i < 12; ++i)
            {
                ELandscapeType type = (ELandscapeType)i;
                string handleStr = DisasterManager.Instance.TranslateStrToCamel(type.ToString());
                PropertyInfo info = typeof(BlockListStatic).GetProperty(handleStr);
                if (info != null)
                {
                    // The unboxing cast throws if the property holds anything other than a float.
                    float weight = (float)info.GetValue(block, null);
                    if (weight > 0)
                    {
                        _typeList.Add(type);
                        _weightDictionary.Add(type, weight);
                    }
                }
            }
            _weightInitialDictionary = new Dictionary<ELandscapeType, float>(_weightDictionary);
        }

        /// <summary>
        /// Gets the type list.
        /// </summary>
        /// <returns>The type list.</returns>
        public List<ELandscapeType> GetLandscapeTypeList()
        {
            return _typeList;
        }

        public void SetTypeList(List<ELandscapeType> typeList)
        {
            // Stores the given list reference as is, without a copy and without touching the
            // weights.
            _typeList = typeList;
        }

        /// <summary>
        /// Gets the weight by ELandscapeType.
        /// </summary>
        /// <returns>The landscape weight by type.</returns>
        /// <param name="type">Type.</param>
        public float GetLandscapeWeightByType(ELandscapeType type)
        {
            if (!_weightDictionary.ContainsKey(type))
            {
                // A type the block never had reads as weight 0.
                return 0;
            }
            return _weightDictionary[type];
        }

        /// <summary>
        /// Changes the landscape weight by value.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="offset">Offset.</param>
        public void ChangeLandscapeWeightByValue(ELandscapeType type, float offset)
        {
            if (!_weightDictionary.ContainsKey(type))
            {
                // An offset for an absent type is ignored rather than adding a key, and unlike the
                // disaster path this does not clamp the result at zero.
                return;
            }

            _weightDictionary[type] += offset;
        }

        private BlockLandscapeChangeStatic _GetLandscapeTableRow(EDisasterType type)
        {
            // Rows match on both disaster id and the current game phase. If several match, the
            // first is used; if none match, an error is logged and null is returned.
            int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
            List<BlockLandscapeChangeStatic> changeList = Singleton<StaticDataManager>.Instance.Filter<BlockLandscapeChangeStatic>((obj) =>
            {
                return obj.DisasterId == (int)type && obj.GameStage == gamephase;
            });
            if (changeList.Count < 1)
            {
                Debug.LogErrorFormat("Can't find the landscape row for disaster {0} in GamePhase #{1}!", type.ToString(), gamephase);
                return null;
            }
            return changeList[0];
        }

        /// <summary>
        /// Changes the landscape weight by ELandscapeType.
        /// </summary>
        /// <param name="disasterType">Disaster Type</param>
        public void ChangeLandscapeWeightByDisasterType(EDisasterType disasterType, int disasterSpreadRange, int disasterUniqueId, int disasterSequenceId)
        {
            BlockLandscapeChangeStatic change = _GetLandscapeTableRow(disasterType);
            if (change == null)
            {
                // With no table row or no block, nothing is recorded and the weights stay as they
                // were.
                return;
            }
			if (belongBlock == null)
			{
				return;
			}

			this._affectDisasterType = disasterType;
			this._affectDisasterSpreadRange = disasterSpreadRange;
			this._affectDisasterUniqueId = disasterUniqueId;
			this._affectDisasterSequenceId = disasterSequenceId;
			BlockListStatic block = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(belongBlock.blockId);
            // The weights from before this disaster are kept so the famine check can tell crops
            // that just reached zero from crops that were already at zero.
            Dictionary<ELandscapeType, float> recordNotChangedWeight = new Dictionary<ELandscapeType, float>(_weightDictionary);
			// Example: crops at 2 with a row delta of -3 goes to -1 and is clamped to 0. A type
			// with no matching BlockLandscapeChangeStatic property gets a delta of 0.
			for (int i = 0; i < _typeList.Count; ++i)
			{
				ELandscapeType type = _typeList[i];
				float value = 0;
				string valueStr = DisasterManager.Instance.TranslateStrToCamel(type.ToString());
				PropertyInfo valueInfo = typeof(BlockLandscapeChangeStatic).GetProperty(valueStr);
				if (valueInfo != null)
				{
					value = (float)valueInfo.GetValue(change, null);
				}
				_weightDictionary[type] += value;
				if (_weightDictionary[type] < 0)
				{
					_weightDictionary[type] = 0;
				}
			}

            // Only forest and crops decide desert. The flag ends false if either has a positive
            // weight and true if every one present is 0, and it stays unchanged if the block has
            // neither.
            for (int i = 0; i < _typeList.Count; ++i)
            {
                ELandscapeType ltype = _typeList[i];
                if (!_IsLandscapeChangeType(ltype))
                {
                    continue;
                }

                if (_weightDictionary[ltype] > 0)
                {
                    isChangeLandscapeToDesert = false;
                    break;
                }
                else
                {
                    isChangeLandscapeToDesert = true;
                }
            }

            // On a coastal block, altitude or ice at or below 0 marks the block for sea; this
            // method never clears that flag once it is set.
            if (belongBlock.IsBlockCoastal())
            {
                if ((_weightDictionary.ContainsKey(ELandscapeType.ALTITUDE) && _weightDictionary[ELandscapeType.ALTITUDE] <= 0) ||
                    (_weightDictionary.ContainsKey(ELandscapeType.ICE) && _weightDictionary[ELandscapeType.ICE] <= 0))
                {
                    isCoveredBySea = true;
                }
            }

            // A positive FamineSource names another block. Famine is triggered there only when
            // crops drop to 0 in this call, and it carries this disaster's type, range and ids.
            int famineId = block.FamineSource;
            if (famineId > 0)
            {
                if (_weightDictionary.ContainsKey(ELandscapeType.CROPS) &&
                    _weightDictionary[ELandscapeType.CROPS] <= 0 &&
                    recordNotChangedWeight[ELandscapeType.CROPS] > 0)
                {
                    GlobalTableStatic gtRow = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
                    BlockListStatic famineBlock = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(famineId);
                    DisasterSequenceManager.Instance.GetSequenceControlDictionary()[disasterType].TriggerDisasterInCityByType(EDisasterType.FAMINE, disasterType, disasterSpreadRange, disasterUniqueId, disasterSequenceId, famineBlock, null, gtRow);
                }
            }

            // True when no type other than altitude is positive, including when there are no
            // weights at all. It feeds only _isLandscapeChanged and not the sea visual.
            bool coveredBySea = true;
            foreach (var weight in _weightDictionary)
            {
                if (weight.Value > 0 && weight.Key != ELandscapeType.ALTITUDE)
                {
                    coveredBySea = false;
                    break;
                }
            }

            _isLandscapeChanged |= coveredBySea;
            _isLandscapeChanged |= isCoveredBySea;

        }

        private bool _IsLandscapeChangeType(ELandscapeType type)
        {
            return type == ELandscapeType.FOREST || type == ELandscapeType.CROPS;
        }

        public void CheckToChangeLandScape(int disasterUniqueId)
        {
            // Only the disaster that last changed the weights can apply their result, and only
            // after no disaster remains active on the block.
            if (disasterUniqueId != _affectDisasterUniqueId)
            {
                return;
            }

            if (belongBlock.GetActiveDisasterListOnBlock().Count > 0)
            {
                return;
            }

            // Desert is skipped for a destroyed region. Sea can follow desert in the same call, in
            // which case the renderer ends up disabled.
            if (isChangeLandscapeToDesert && !belongBlock.belongRegion.GetRegionDestroyed())
            {
                ChangeLandscapeByType(ELandscapeChangeType.DESERT);
            }

            if (isCoveredBySea)
            {
                ChangeLandscapeByType(ELandscapeChangeType.SEA);
            }
        }
        /// <summary>
        /// Returns block land scape destroyed status
        /// </summary>
        /// <returns><c>true</c>, if land scape changed was ised, <c>false</c> otherwise.</returns>
        public bool IsLandscapeChanged()
        {
            return _isLandscapeChanged;
        }

        public void ChangeLandscapeByType(ELandscapeChangeType type)
        {
            belongBlock.UpdateBlockOutline(false);

            int materialListCount = belongBlock.MaterialIDSuffixList.Count;
            Material[] materials = new Material[materialListCount];
            for (int i = 0; i < materialListCount; i++)
            {
                // MaterialIDSuffixList holds ids starting at 1, so an id of 1 selects index 0 of
                // the chosen LandscapeManager list.
                int materialIndex = belongBlock.MaterialIDSuffixList[i] - 1;

                // No branch fills the array for SEA; the SEA case below disables the renderer and
                // never reads it.
                if (type == ELandscapeChangeType.DESTROY)
                    materials[i] = LandscapeManager.Instance.m_block_grayscale_list[materialIndex];
                else if (type == ELandscapeChangeType.NORMAL)
                    materials[i] = LandscapeManager.Instance.m_block_normal_list[materialIndex];
                else if (type == ELandscapeChangeType.DESERT)
                    materials[i] = LandscapeManager.Instance.m_block_desert_list[materialIndex];
            }

            if (type == ELandscapeChangeType.SEA)
            {
                // Sea hides the block by disabling its renderer and sets isCoveredBySea, even when
                // this method is called directly.
                belongBlock.transform.gameObject.GetComponent<MeshRenderer>().enabled = false;
                isCoveredBySea = true;
            }
            else if (materialListCount > 1)
            {
                // Several materials are assigned as a whole array; a single one goes through the
                // material property.
                belongBlock.transform.gameObject.GetComponent<MeshRenderer>().materials = materials;
            }
            else if (materialListCount == 1)
            {
                belongBlock.transform.gameObject.GetComponent<MeshRenderer>().material = materials[0];
            }
            else
            {
                Debug.LogWarningFormat("{0}'s material count is ZERO", belongBlock.name);
            }
        }

        /// <summary>
        /// For save and load
        /// </summary>
        private enum SaveLoadItem
        {
            ISLANDSCAPECHANGED = 0,

            TYPELIST,

            WEIGHTLIST,

            ISCHANGELANDSCAPETODESERT,
            ISCOVEREDBYSEA,

            AFFECTDISASTERUNIQUEID
        }


        /// <summary>
        /// Keys are the enum's integer values as strings, so TYPELIST becomes "1"; reordering the
        /// enum would change the keys that saved data uses.
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> landscapeData = new Dictionary<string, object>();
			landscapeData[T(SaveLoadItem.ISLANDSCAPECHANGED)] = _isLandscapeChanged;

            List<object> typeList = new List<object>();
            for (int i = 0; i < _typeList.Count; i++)
            {
                typeList.Add((int)_typeList[i]);
            }
            landscapeData[T(SaveLoadItem.TYPELIST)] = typeList;

            // Each weight is saved as a small map with "K" for the enum value as an int and "V"
            // for the weight.
            List<object> weightList = new List<object>();
            foreach (KeyValuePair<ELandscapeType, float> pair in _weightDictionary)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["K"] = (int)pair.Key;
                dic["V"] = pair.Value;
                weightList.Add(dic);
            }
            landscapeData[T(SaveLoadItem.WEIGHTLIST)] = weightList;

            landscapeData[T(SaveLoadItem.ISCHANGELANDSCAPETODESERT)] = isChangeLandscapeToDesert;
            landscapeData[T(SaveLoadItem.ISCOVEREDBYSEA)] = isCoveredBySea;
            landscapeData[T(SaveLoadItem.AFFECTDISASTERUNIQUEID)] = _affectDisasterUniqueId;

            return landscapeData;
        }



        /// <summary>
        /// Rebuilds state from a map written by Serialize. A type or weight entry that is missing
        /// or not a list gives an empty collection. Of the affecting-disaster fields, only the
        /// unique id is restored, and the starting-weight copy keeps its current value.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            _isLandscapeChanged = Convert.ToBoolean(data[T(SaveLoadItem.ISLANDSCAPECHANGED)]);

            List<object> typeList = data[T(SaveLoadItem.TYPELIST)] as List<object>;
            _typeList = new List<ELandscapeType>();
            for (int i = 0; typeList != null && i < typeList.Count; ++i)
            {
                _typeList.Add((ELandscapeType)Convert.ToInt32(typeList[i]));
            }

            List<object> weightList = data[T(SaveLoadItem.WEIGHTLIST)] as List<object>;
            _weightDictionary = new Dictionary<ELandscapeType, float>();
            for (int i = 0; weightList != null && i < weightList.Count; ++i)
            {
                Dictionary<string, object> dic = weightList[i] as Dictionary<string, object>;
                ELandscapeType k = (ELandscapeType)Convert.ToInt32(dic["K"]);
                float v = Convert.ToSingle(dic["V"]);
                _weightDictionary.Add(k, v);
            }

            isChangeLandscapeToDesert = Convert.ToBoolean(data[T(SaveLoadItem.ISCHANGELANDSCAPETODESERT)]);
            isCoveredBySea = Convert.ToBoolean(data[T(SaveLoadItem.ISCOVEREDBYSEA)]);
            _affectDisasterUniqueId = Convert.ToInt32(data[T(SaveLoadItem.AFFECTDISASTERUNIQUEID)]);

            // Re-applies any pending desert or sea change after loading, which reads belongBlock
            // and so needs Initialize to have run; the block must still have no active disaster.
            CheckToChangeLandScape(_affectDisasterUniqueId);
        }
    }
}

/*
 * Unity component for one map block. Initialize loads the block's static table row and reads its
 * neighbour ids from a matrix table chosen by region. It then attaches a Landscape component, and
 * an IceMelting component for ice blocks, and finishes with Reset, which clears per-game disaster
 * state. During play the block keeps two disaster records: the ids of disasters currently on it,
 * and, for each disaster type, every unique id it has experienced. Highlighting swaps each
 * material to a "_Shinning" shader variant and sets its blend parameters. Initialize must run
 * before other members, since Reset, highlighting and serialization use the components it creates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Reflection;
using Assets.Script.GamePlay;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using MemberInfo = System.Reflection.MemberInfo;
using Assets.Script.SaveLoad;
using Assets.Script.Manager;
using Assets.Script.Skill;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
    public class Block : MonoBehaviour
    {
        /// <summary>
        /// Row id in the block list table; stays 0 until Initialize gets past the table check.
        /// </summary>
        protected int _blockId = 0;
        /// <summary>
        /// Continent id that selects the neighbour matrix table read by InitNeighbourBlocks and
        /// keys the lookup of belongRegion.
        /// </summary>
        protected int _regionId = 0;
        /// <summary>
        /// Unique ids of disasters currently on the block. It can hold duplicates, because
        /// InsertActiveDisasterInList warns but still adds. Reset recreates it empty.
        /// </summary>
        protected List<int> _activeDisasterIdList = null;
        protected List<int> _neighbourBlockIdList = null;
        protected Landscape _landscape = null;
        protected Region _belongRegion = null;
        /// <summary>
        /// Maps each disaster type to the unique ids this block has experienced; a type stays a key
        /// only while its set is non-empty.
        /// </summary>
        protected Dictionary<EDisasterType, HashSet<int>> _pastDisasterDictionary = null;

        /// <summary>
        /// Set only in _InitIceMeltComponent when the table's Ice value is positive. Ice blocks
        /// ignore highlighting unless manual ice melting is allowed, and skip the region and city
        /// checks in IsLandscapeChanged.
        /// </summary>
        protected bool m_isIceBlock;
																								
	
        /// <summary>
        /// Indicator instantiated from the world prefab and parented under this block; shown or
        /// hidden by DisplayIconIndicator.
        /// </summary>
        protected GameObject _landscapeIconObj = null;
        public GameObject LandscapeIconObj
        {
            get { return _landscapeIconObj; }
        }

        /// <summary>
        /// Null for non-ice blocks, so users of IceMeltingComponent must check it.
        /// </summary>
        protected IceMelting _iceMeltingComponent = null;

        public IceMelting IceMeltingComponent
        {
            get { return _iceMeltingComponent; }
        }

        public bool IsIceBlock
        {
            get { return m_isIceBlock; }
        }

        public int blockId
        {
            get { return _blockId; }
        }

        public int regionId
        {
            get { return _regionId; }
        }

        public Region belongRegion
        {
            get { return _belongRegion; }
        }

        /// <summary>
        /// Optional outline object; UpdateBlockOutline does nothing while it is null.
        /// </summary>
        protected GameObject _blockOutlineObj = null;

        public GameObject BlockOutlineObj
        {
            get { return _blockOutlineObj; }
            set { _blockOutlineObj = value; }
        }

        /// <summary>
        /// Gets the block table.
        /// </summary>
        /// <value>The block table.</value>
        public BlockListStatic BlockTable { get; private set; }


        /// <summary>
        /// Two-digit numeric suffixes parsed from material names, in material order; names whose
        /// suffix fails to parse are skipped.
        /// </summary>
        private List<int> _materialIDSuffixList;
        public List<int> MaterialIDSuffixList
        {
            get { return _materialIDSuffixList; }
        }

        /// <summary>
        /// Cached in Initialize; the highlight and shader helpers read its materials.
        /// </summary>
        private MeshRenderer _meshRenderer = null;
        public MeshRenderer meshRenderer
        {
            get { return _meshRenderer; }
        }
		
        public void OnClick()
        {

        }

		public void OnPointerDown()
		{

		}

		public void OnPointerUp()
		{

		}

        /// <summary>
        /// blockId is to fetch the corresponding data from blockList data table. 
        /// while regionId is to fetch data from blockXX data table, e.g. block01, etc.
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="regionId"></param>
        public bool Initialize(int blockId, int regionId)
        {
            // A missing table row aborts setup: the id is dropped from WorldManager's block
            // dictionary, this component (not its GameObject) is destroyed, and false is returned.
            BlockTable = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(blockId);

            if (BlockTable == null)
            {
                WorldManager.Instance.RemoveBlockFromDictionary(blockId);
                Destroy(this);
                return false;
            }

            _blockId = blockId;
            _regionId = regionId;

            // The ids are assigned first because InitNeighbourBlocks reads blockId and regionId
            // through their properties.
            InitNeighbourBlocks();

            // TryGetValue leaves _belongRegion null when no region has this id; IsLandscapeChanged
            // allows for that.
            WorldManager.Instance.GetRegionDictionary().TryGetValue(_regionId, out _belongRegion);

            //add landscape component
            _landscape = gameObject.AddComponent<Landscape>();
            _landscape.Initialize();

            // Runs after the landscape is initialized because the indicator is given
            // GetBlockLandscapeType, which reads the landscape's type list.
            _InitLandscapeIconObj();
            _InitIceMeltComponent();
            _InitLandMaterialInfo();

            _meshRenderer = GetComponent<MeshRenderer>();

            // Reset comes last because it uses _landscape and the optional ice component created
            // above.
            Reset();

            return true;
        }

        public void Reset()
        {

            // New collections rather than Clear, so a list returned earlier by
            // GetActiveDisasterListOnBlock is no longer the live one.
            _activeDisasterIdList = new List<int>();
            _pastDisasterDictionary = new Dictionary<EDisasterType, HashSet<int>>();

            // Only the flag is cleared here; the materials are left as they are.
            isHighlighted = false;
            _landscape.Reset();
            if (_iceMeltingComponent != null)
            {
                _iceMeltingComponent.Reset();
            }
        }

        /// <summary>
        /// Is Block is coastal..
        /// </summary>
        /// <returns><c>true</c>, if block coastal was ised, <c>false</c> otherwise.</returns>
        public bool IsBlockCoastal()
        {
            BlockListStatic tableData = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(blockId);

            return tableData.Coastal;
        }

        /// <summary>
        /// Determines whether this block has already once experienced the disaster with unique id.
        /// </summary>
        /// <returns><c>true</c> if this instance is disaster once in block the specified disasterType uniqueId; otherwise, <c>false</c>.</returns>
        /// <param name="disasterType">Disaster type.</param>
        /// <param name="uniqueId">Unique identifier.</param>
        public bool IsDisasterOnceInBlock(EDisasterType disasterType, int uniqueId)
        {
            // The id counts only if its type has a set and that set contains it; a type never
            // recorded returns false.
            if (_pastDisasterDictionary.ContainsKey(disasterType))
            {
                if (_pastDisasterDictionary[disasterType].Contains(uniqueId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Raises the environment chang event.
        /// </summary>
        /// <param name="changeType">Landscape change type.</param>
        public void OnLandscapeChange(ELandscapeChangeType changeType)
        {
            // Only a change to sea matters. If the table names a city (id above 0), that city
            // takes damage equal to its initial health point value, tagged as sea level rising.
            if (changeType == ELandscapeChangeType.SEA)
            {
                int cityId = GetCityIdOnBlock();

                if (cityId > 0)
                {
                    SourceNode city = WorldManager.Instance.GetSourceNode(cityId);

                    // change city to destorted landscape
                    city.ApplyDisasterDamage(city.CityInitHealthPoint, EDisasterType.SEALEVELRISING, -1, 0f);
                }
            }
        }

        /// <summary>
        /// Sets the landscape material depend on the new change type
        /// </summary>
        public void SetLandscapeMaterial(ELandscapeChangeType changeType)
        {
            // change all 
            GetLandscape().ChangeLandscapeByType(changeType);
        }

        /// <summary>
        /// Inserts the past disater dictionary.
        /// </summary>
        /// <param name="disasterType">Disaster type.</param>
        /// <param name="uniqueId">Unique identifier.</param>
        public void InsertInPastDisaterDictionary(EDisasterType disasterType, int uniqueId)
        {
            // The first id of a type creates its set; later ids are added once, since repeats are
            // skipped.
            if (_pastDisasterDictionary.ContainsKey(disasterType) == false)
            {
                _pastDisasterDictionary.Add(disasterType, new HashSet<int>() { uniqueId });
            }
            else
            {
                if(_pastDisasterDictionary[disasterType].Contains(uniqueId) == false)
                {
                    _pastDisasterDictionary[disasterType].Add(uniqueId);
                }
            }
        }

        public void RemoveInPastDisasterDictonary(EDisasterType disasterType, int uniqueId)
        {
            if (_pastDisasterDictionary.ContainsKey(disasterType))
            {
                if(_pastDisasterDictionary[disasterType].Contains(uniqueId))
                {
                    _pastDisasterDictionary[disasterType].Remove(uniqueId);
                    // An emptied set is removed, so the dictionary keys only types that still have
                    // recorded ids.
                    if (_pastDisasterDictionary[disasterType].Count == 0)
                    {
                        _pastDisasterDictionary.Remove(disasterType);
                    }
                }
            }
        }

        /// <summary>
        /// According to block id, fetch BlockMatrixX to save neighbour block id
        /// PS. the basic value of element in BlockMatrixX is 0, if it equal 1, it is the neighbour
        /// </summary>
		public void InitNeighbourBlocks()
		{
			// Rebuilt from scratch on every call, so calling again does not duplicate ids.
			_neighbourBlockIdList = new List<int>();
			
			FEBaseStaticModel data = null;
            PropertyInfo[] properties = null;

			// Each continent has its own matrix table type. An unlisted regionId leaves data and
			// properties null, and the list stays empty.
			switch(regionId)
			{
			case (int)Region.Continents.Asia:
				data = Singleton<StaticDataManager>.Instance.Get<BlockMatrixStatic_1>(blockId);
				properties = typeof(BlockMatrixStatic_1).GetProperties();
				break;
			case (int)Region.Continents.America:
				data = Singleton<StaticDataManager>.Instance.Get<BlockMatrixStatic_2>(blockId);
				properties = typeof(BlockMatrixStatic_2).GetProperties();
				break;
			case (int)Region.Continents.Africa:
				data = Singleton<StaticDataManager>.Instance.Get<BlockMatrixStatic_3>(blockId);
				properties = typeof(BlockMatrixStatic_3).GetProperties();
				break;
			case (int)Region.Continents.Europe:
                data = Singleton<StaticDataManager>.Instance.Get<BlockMatrixStatic_4>(blockId);
				properties = typeof(BlockMatrixStatic_4).GetProperties();
				break;
			case (int)Region.Continents.Arctic:
                data = Singleton<StaticDataManager>.Instance.Get<BlockMatrixStatic_5>(blockId);
				properties = typeof(BlockMatrixStatic_5).GetProperties();
				break;
            case (int)Region.Continents.Oceania:
                data = Singleton<StaticDataManager>.Instance.Get<BlockMatrixStatic_6>(blockId);
                properties = typeof(BlockMatrixStatic_6).GetProperties();
                break;
			default:
				break;		
			}

            if (properties != null && data != null)
            { 
                for (int i = 0; i < properties.Length; i++)
                {
                    // Each property whose name starts with 'B' is read as a neighbour flag: its
                    // value is unboxed as a byte, and if it is positive, the digits after the 'B'
                    // give the neighbour's block id. Example: B17 holding 1 adds 17, while B18
                    // holding 0 adds nothing.
                    if (properties[i].Name.Length > 0 && properties[i].Name[0].Equals('B')
                        && (byte)properties[i].GetValue(data, null) > 0)
                    {
                        string strValue = properties[i].Name.Substring(1);
                        int blockValue = System.Convert.ToInt32(strValue);
                        _neighbourBlockIdList.Add(blockValue);
                    }
                }
            }
		}

        /// <summary>
        /// Gets the neighbour block identifier list.
        /// </summary>
        /// <returns>The neighbour block identifier list.</returns>
        public List<int> GetNeighbourBlockIdList()
        {
            return _neighbourBlockIdList;
        }

        /// <summary>
        /// Gets the city identifier on this block.
        /// </summary>
        /// <returns>The city identifier on this block.</returns>
        public int GetCityIdOnBlock()
        {
            // A city id of 0 or less means no city; OnLandscapeChange and IsThereCityOnBlock both
            // treat only positive ids as cities.
            BlockListStatic tableData = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(blockId);

            return tableData.CityId;
        }

        /// <summary>
        /// Determines if there is city on block.
        /// </summary>
        /// <returns><c>true</c> if city exsits <c>false</c> otherwise.</returns>
        public bool IsThereCityOnBlock()
        {
            // Reads the cached BlockTable row, while GetCityIdOnBlock queries the static data
            // manager again.
            if (BlockTable.CityId > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the landscape. This is managed by WorldManager.
        /// </summary>
        /// <returns>The landscape.</returns>
        public Landscape GetLandscape()
        {
            return _landscape;
        }

        /// <summary>
        /// Gets the source id of famine source or -1 if there is no famine source
        /// </summary>
        /// <returns>The famine source identifier.</returns>
        public int GetFamineSourceId()
        {
            BlockListStatic tableData = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(blockId);
            return tableData.FamineSource;
        }

        /// <summary>
        /// Gets the disaster id list on this block.
        /// </summary>
        /// <returns>The disaster identifier list.</returns>
        public List<int> GetActiveDisasterListOnBlock()
        {
            // Returns the live list, not a copy; Reset and Deserialize replace it, so callers
            // should not hold it across those calls.
            return _activeDisasterIdList;
        }

        public void InsertActiveDisasterInList(int disasterUniqueId)
        {
            // A duplicate id is logged but still added, so it then needs two removals to leave the
            // list.
            if (_activeDisasterIdList.Contains(disasterUniqueId)) {
                Debug.LogWarningFormat("Same disaster {0} on block {1}", disasterUniqueId, blockId);
            }

            _activeDisasterIdList.Add(disasterUniqueId);
        }

        public void RemoveActiveDisasterInList(int disasterUniqueId)
        {
            // A missing id is only logged. List.Remove drops just the first matching entry.
            if (!_activeDisasterIdList.Contains(disasterUniqueId))
            {
                Debug.LogWarningFormat("No disaster {0} on block {1}", disasterUniqueId, blockId);
            }
            else
            { 
                _activeDisasterIdList.Remove(disasterUniqueId);
            }
        }

        protected bool isHighlighted = false;

        public bool IsHighlighted
        {
            get { return isHighlighted; }
        }

        public ELandscapeType GetBlockLandscapeType()
        {
            // The first entry of the landscape type list counts as the block's type; an empty list
            // gives NONE.
            if (_landscape.GetLandscapeTypeList().Count == 0)
            {
                return ELandscapeType.NONE;
            }

            return _landscape.GetLandscapeTypeList()[0];
        }

        public void OnHighlight(bool isHighlight)
        {
            // Does nothing when the requested state is already set, so repeated calls neither swap
            // shaders again nor restart the blink.
            if (isHighlighted == isHighlight)
            {
                return;
            }

            // While manual ice melting is disallowed, ice blocks ignore both highlighting and
            // unhighlighting.
            if (!DisasterSequenceManager.Instance.IsAllowManualIceMelt && m_isIceBlock)
            {
                return;
            }

            // Unity's Renderer.materials returns this renderer's own material instances, so the
            // changes below affect only this block. The first material's shader name decides the
            // shader for all of them.
            Material[] materials = _meshRenderer.materials;
            string shaderName = materials[0].shader.name;

            if (isHighlight)
            {
                // Cyan is the fallback for NONE and any type that has no world color case below.
                Color color = Color.cyan;
                switch(GetBlockLandscapeType())
                {
                    case ELandscapeType.CITY:
                        color = WorldManager.Instance.color_city;
                    break;
                    case ELandscapeType.MOUNTAIN:
                        color = WorldManager.Instance.color_mountain;
                    break;
                    case ELandscapeType.RIVER:
                        color = WorldManager.Instance.color_river;
                    break;
                    case ELandscapeType.FOREST:
                        color = WorldManager.Instance.color_forest;
                    break;
                    case ELandscapeType.CROPS:
                        color = WorldManager.Instance.color_crops;
                   break;
                   case ELandscapeType.BARREN:
                        color = WorldManager.Instance.color_barren;
                   break;
                   case ELandscapeType.DESERT:
                        color = WorldManager.Instance.color_desert;
                   break;
                   case ELandscapeType.SEA:
                        color = WorldManager.Instance.color_sea;
                   break;
                   case ELandscapeType.ICE:
                        color = WorldManager.Instance.color_ice;
                   break;
                   default:
                   break;
                }

                // The blinking variant is found by name with a "_Shinning" suffix, and the check
                // keeps the suffix from being added twice. For example, "Land" becomes
                // "Land_Shinning", and "Land_Shinning" stays as it is.
                if (!shaderName.Contains("_Shinning"))
                {
                    shaderName += "_Shinning";
                }
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i].shader = Shader.Find(shaderName);
                    // Every material gets the type color with its alpha set to level 3, plus the
                    // blink flag and the blend time.
                    color.a = WorldManager.Instance.color_landcape_level3;

                    materials[i].SetColor("blendColor", color);
                    materials[i].SetInt("isShinning", 1);
                    materials[i].SetFloat("blendTime", WorldManager.Instance.color_landcape_blendTime);
                }

                // The blink alpha ranges from level 1 to level 3, and resetting the start time
                // begins the cycle now.
                SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level3);
                ResetShaderShinningStartTime();

                UpdateBlockOutline(true);

				isHighlighted = true;
            }
            else
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    // Removing the suffix returns each material to the base shader found by name.
                    materials[i].shader = Shader.Find(shaderName.Replace("_Shinning", string.Empty));
                    materials[i].SetInt("isShinning", 0);
                }

                // While disasters remain on the block, the outline stays visible.
                if (GetActiveDisasterListOnBlock().Count == 0)
                {
                    // no disaster show on this block, hide the outline
                    UpdateBlockOutline(false);
                } else
                {
                    // show disaster, 
                    HighlightFadeOnBlock highlightFadeOnBlock = this.GetComponent<HighlightFadeOnBlock>();
                    // If a fade is running, every material's isHighlight is set to 1 so the fade
                    // restarts from its white highlight.
                    if (highlightFadeOnBlock != null && highlightFadeOnBlock.IsInFading)
                    {
                        // make sure restart from white hightlight
                        for (int i = 0; i < materials.Length; i++)
                        {
                            materials[i].SetInt("isHighlight", 1);
                        }
                    }
                }

				isHighlighted = false;
            }
		}

        public void SetShaderAlphaMinAndMax(float fMin, float fMax)
        {
            // Writes the same alpha bounds to every material; the shader blends its color alpha
            // between them.
            Material[] materials = _meshRenderer.materials;
            if (materials == null)
            {
                return;
            }

            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].SetFloat("blendColorAlphaMin", fMin);
                materials[i].SetFloat("blendColorAlphaMax", fMax);
            }
        }

        public void ResetShaderShinningStartTime()
        {
            Material[] materials = _meshRenderer.materials;
            if (materials == null)
            {
                return;
            }

            for (int i = 0; i < materials.Length; i++)
            {
                // Time since level load becomes the origin of the blink cycle for every material.
                materials[i].SetFloat("startTime", Time.timeSinceLevelLoad);
            }
        }

        public void SetShaderShinningStartTimeToHalf()
        {
            Material[] materials = _meshRenderer.materials;
            if (materials == null)
            {
                return;
            }

            for (int i = 0; i < materials.Length; i++)
            {
                // Places the start time one blend time ahead of now, so the blink phase is offset
                // by one blend time from ResetShaderShinningStartTime.
                materials[i].SetFloat("startTime", Time.timeSinceLevelLoad + WorldManager.Instance.color_landcape_blendTime);
            }
        }

        public void UpdateBlockOutline(bool isHighlight)
        {
            if (_blockOutlineObj != null)
            {
                _blockOutlineObj.SetActive(isHighlight);
            } else
            {
            }
        }

        public bool IsLandscapeChanged()
        {
            // True if any source reports a change: the landscape itself, or, for a non-ice block
            // with a region, a destroyed region or a destroyed city on the block. Ice blocks
            // consult only their landscape.
            bool bRet = false;
            bRet |= _landscape.IsLandscapeChanged();
            if (belongRegion != null && !m_isIceBlock)
            {
                bRet |= belongRegion.GetRegionDestroyed();
                // The null check skips the city test when no source node is found for this block's
                // city id.
                SourceNode sourceNode = WorldManager.Instance.GetSourceNode(GetCityIdOnBlock());
                if (sourceNode != null)
                {
                    bRet |= sourceNode.GetIsDestroyed();
                }
            }
            return bRet;
        }

        /// <summary>
        /// Displaies the icon indicator.
        /// </summary>
        /// <param name="isHighlight">Is highlight.</param>
        public void DisplayIconIndicator(bool isHighlight)
        {
            // Relies on _InitLandscapeIconObj, which Initialize runs, having created the object.
            _landscapeIconObj.SetActive(isHighlight);
            return;
        }

        protected void _InitLandscapeIconObj()
        {
            // Each block gets its own indicator instance. It is set up with the block's current
            // landscape type and linked back to this GameObject before being parented under it.
            _landscapeIconObj = GameObject.Instantiate(WorldManager.Instance.landscapeIconPrefab);

            BlockIndicator indicatorIcon = _landscapeIconObj.GetComponent<BlockIndicator>();
            indicatorIcon.Initialize(GetBlockLandscapeType());
            indicatorIcon.SetBelongBlock(this.gameObject);
            _landscapeIconObj.transform.SetParent(this.transform);
        }

        protected void _InitIceMeltComponent()
        {
            BlockListStatic tableData = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(_blockId);

            // A positive Ice value marks an ice block and adds IceMelting; otherwise the component
            // stays null.
            if (tableData.Ice > 0)
            {
                m_isIceBlock = true;

                _iceMeltingComponent = gameObject.AddComponent<IceMelting>();
                _iceMeltingComponent.Initialize();
            }
        }

        protected void _InitLandMaterialInfo()
        {
            MeshRenderer meshRender = GetComponent<MeshRenderer>();
            _materialIDSuffixList = new List<int>();
            for (int i = 0; i < meshRender.materials.Length; i++)
            {
                string strMaterialName = meshRender.materials[i].name;
                string[] strArray = strMaterialName.Split('_');
                int iMaterialIDSuffix = 0;
                // Takes the first two characters after the last underscore. For example,
                // "Ground_07 (Instance)" splits into "Ground" and "07 (Instance)", and "07" parses
                // to 7. "Ground_ab" fails to parse and is skipped.
                bool bRet = Int32.TryParse(strArray[strArray.Length - 1].Substring(0, 2), out iMaterialIDSuffix);
                if (bRet)
                {
                    _materialIDSuffixList.Add(iMaterialIDSuffix);
                }
            }
        }

        #region ISerializable Support

        /// <summary>
        /// Save keys are the enum ordinals as strings: "0" for active disasters, "1" for landscape
        /// and "2" for ice melt. Reordering the members changes the saved keys.
        /// </summary>
        enum SaveLoadItem
        {
            ACTIVEDISASTERIDLIST,
            LANDSCAPE,
            ICEMELT,
        };

        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        /// <summary>
        /// The active list is stored by reference, and the landscape and ice data are nested
        /// dictionaries from their own Serialize. The ice entry is written only for ice blocks.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data[T(SaveLoadItem.ACTIVEDISASTERIDLIST)] = _activeDisasterIdList;
            data[T(SaveLoadItem.LANDSCAPE)] = _landscape.Serialize(context);

            if (_iceMeltingComponent != null)
            {
                data[T(SaveLoadItem.ICEMELT)] = _iceMeltingComponent.Serialize(context);
            }

            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Reset clears the past disaster records first; they are not in the save data, so they
            // start empty after a load.
            Reset();

            // restore _activeDisasterIdList
            List<object> list = data[T(SaveLoadItem.ACTIVEDISASTERIDLIST)] as List<object>;
            _activeDisasterIdList = new List<int>();
            for (var i = 0; list != null && i < list.Count; ++i)
            {
                _activeDisasterIdList.Add(System.Convert.ToInt32(list[i]));
            }

            // Components are fetched again from the GameObject, and each restore is skipped when
            // its component is absent.
            _landscape = gameObject.GetComponent<Landscape>();
            if(_landscape != null)
            {              
                CWDictionary<string, object> landscapeData = new CWDictionary<string, object>(data[T(SaveLoadItem.LANDSCAPE)] as Dictionary<string, object>);
                _landscape.Deserialize(context, landscapeData);
            }

            _iceMeltingComponent = gameObject.GetComponent<IceMelting>();
            if (_iceMeltingComponent != null)
            {
                // The ICEMELT entry is read whenever an IceMelting component exists on the
                // GameObject.
                CWDictionary<string, object> tmpData = new CWDictionary<string, object>(data[T(SaveLoadItem.ICEMELT)] as Dictionary<string, object>);
                _iceMeltingComponent.Deserialize(context, tmpData);
            }

        }

        #endregion

    }
}

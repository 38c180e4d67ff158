/*
 * Keeps the player's skill tree: which skills are purchased, which sit in equipment slots, and the
 * static per-skill data merged from two config tables. Initialize must run before use, because
 * Reset creates every collection and _OnInitIcons fills the icon data from EmpowerCollectionConfig
 * and EmpowerUIConfig. Purchasing spends the scenario's red planet count. Equipping and unloading
 * update both the slot map and the equipped ID set, then save. RefreshCommonAffection turns the
 * equipped set into a summed per-disaster attribute table that GetEquipAffection reads. The
 * Effects methods scan the equipped set for special modify types, and Serialize and Deserialize
 * carry all of this state through save data.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Manager.General
{
	/// <summary>
	/// 技能树管理器.
	/// </summary>
	public class SkillMapManager : MonoBehaviour, ISerializableData
	{
        /// <summary>
		///     已经解锁的技能点.
		/// </summary>
		public HashSet<int> UnlockedSlots { get; private set; }

		/// <summary>
		///     已装备技能的slot ID到 skill ID的映射.
		/// </summary>
		public Dictionary<int, int> EquippedSkillDic { get; private set; }

		#region private member

		/// <summary>
		///     已装备技能的skill ID的集合.
		/// </summary>
		private HashSet<int> _equippedSkillSet;

		/// <summary>
		///     已解锁技能的skill ID的集合.
		/// </summary>
		private HashSet<int> _purchasedSkillSet;

		/// <summary>
		///     skill ID到icon数据的映射.
		/// </summary>
		private Dictionary<int, SkillMapIconData> _skillMapIconDic;

		/// <summary>
		///     已装备属性(技能作用点影响).
		/// </summary>
		private Dictionary<EDisasterType, Dictionary<EAffection, float>> _equipCommonAffectionDic;

		#endregion

		#region singleton

		/// <summary>
		///     单例模式.
		/// </summary>
		private static SkillMapManager _instance = null;

		/// <summary>
		/// Holds the first SkillMapManager that ran Awake; it stays null until then.
		/// </summary>
		public static SkillMapManager Instance
		{
			get { return _instance; }
		}


		#endregion


		/// <summary>
		/// A duplicate destroys its whole GameObject. The check uses Unity's object truthiness, so
		/// an instance that has already been destroyed counts as absent.
		/// </summary>
		private void Awake()
		{
			if (_instance)
			{
				Destroy(gameObject);
				return;
			}
			_instance = this;
		}

		// Use this for initialization
		private void Start() { }

		private void Update() { }

		/// <summary>
		///     所有静态只和技能点相关的数据.
		/// </summary>
		public Dictionary<int, SkillMapIconData> SkillMapIconDic
		{
			get { return _skillMapIconDic; }
		}

		/// <summary>
		///     icon路径的通用前缀.
		/// </summary>
		private string iconPathPrefix = "UI_Image/Page_EmpowerAbility/SkillTree/Icon_DisasterPower_";

		/// <summary>
		///     是否已经解锁了所有技能.
		/// </summary>
		public bool IsAllActived
		{
			// Compares only the counts of configured and purchased skills, not which IDs they
			// hold.
			get { return SkillMapIconDic.Count == _purchasedSkillSet.Count; }
		}

		/// <summary>
		///     技能树管理器的初始化
		/// </summary>
		public void Initialize()
		{
			// The order matters: Reset replaces the icon dictionary with an empty one, so calling
			// it after _OnInitIcons would discard the loaded config.
			Reset();
			_OnInitIcons();
		}


		/// <summary>
		///     技能树管理器的重置.
		/// </summary>
		public void Reset()
		{
			// New collections are created instead of clearing the old ones, so any reference taken
			// earlier still sees the old contents.
			UnlockedSlots = new HashSet<int>();
			EquippedSkillDic = new Dictionary<int, int>();
			_equippedSkillSet = new HashSet<int>();
			_purchasedSkillSet = new HashSet<int>();
			_skillMapIconDic = new Dictionary<int, SkillMapIconData>();
			_equipCommonAffectionDic = new Dictionary<EDisasterType, Dictionary<EAffection, float>>();
		}

		/// <summary>
		///     获取技能作用点的属性影响值.
		/// </summary>
		/// <param name="disasterType">影响的灾难种类.</param>
		/// <param name="affectType">影响的属性类别.全部加成没有这个属性</param>
		/// <returns>返回属性值.</returns>
		public float GetEquipAffection(EDisasterType disasterType, EAffection affectType)
		{
			// Sums the value stored for the given disaster type and attribute. For DAMAGE it also
			// adds the global NONE entry. For example, a disaster's own DAMAGE of 0.2 plus a NONE
			// DAMAGE of 0.1 gives 0.3. Missing entries count as 0.
			var result = 0f;
			if (_equipCommonAffectionDic == null)
			{
				return 0.0f;
			}
			if (_equipCommonAffectionDic.ContainsKey(disasterType) &&
				_equipCommonAffectionDic[disasterType] != null &&
				_equipCommonAffectionDic[disasterType].ContainsKey(affectType))
			{
				result = _equipCommonAffectionDic[disasterType][affectType];
			}
			//这里代码特殊处理了伤害属性，因为全局的伤害属性（NONE）需要加到每个灾难的伤害上.
			if (affectType == EAffection.DAMAGE &&
				_equipCommonAffectionDic.ContainsKey(EDisasterType.NONE) &&
				_equipCommonAffectionDic[EDisasterType.NONE].ContainsKey(EAffection.DAMAGE))
			{
				result += _equipCommonAffectionDic[EDisasterType.NONE][EAffection.DAMAGE];
			}
			return result;
		}

		/// <summary>
		///     获取技能作用点数据.
		/// </summary>
		/// <param name="id">技能ID.</param>
		/// <returns>技能作用数据.</returns>
		public SkillMapIconData GetSkillMapIconData(int id)
		{
			// Returns null for IDs that are not in either config table.
			if (_skillMapIconDic.ContainsKey(id))
			{
				return _skillMapIconDic[id];
			}
			Debug.LogWarningFormat("No id-{0} found in the csv!", id);
			return null;
		}

		/// <summary>
		///     购买指定技能.
		/// </summary>
		/// <param name="skillId">技能ID.</param>
		public void OnPurchaseSkill(int skillId)
		{
			// The skill is marked purchased before the cost is checked. If the cost exceeds the
			// balance, the balance is set to 0 and not made negative: a cost of 5 against 3 leaves
			// 0, while a cost of 5 against 8 leaves 3. No save is triggered here.
			if (_purchasedSkillSet.Contains(skillId))
			{
				Debug.LogError("Skill already purchased: " + skillId);
				return;
			}
			_purchasedSkillSet.Add(skillId);
			if (GetSkillMapIconData(skillId).Cost > ScenarioManager.Instance.CurrentRedPlanetsNum)
			{
				Debug.LogWarning("Hot earth count is abnormal!");
				ScenarioManager.Instance.CurrentRedPlanetsNum = 0;
			}
			else
			{
				ScenarioManager.Instance.CurrentRedPlanetsNum -= GetSkillMapIconData(skillId).Cost;
			}
		}
		/// <summary>
		///     添加技能点.
		/// </summary>
		/// <param name="nSkillId">技能ID.</param>
		public void ForceActiveSkill(int nSkillId)
		{
			// Marks a skill purchased without spending anything; a repeated call does nothing.
			if(_purchasedSkillSet.Contains(nSkillId))
				return;
			_purchasedSkillSet.Add(nSkillId);
		}
		/// <summary>
		///     装备技能.
		/// </summary>
		/// <param name="slotID">插槽ID</param>
		/// <param name="skillId">技能ID.</param>
		public void OnEquippedSkill(int slotID, int skillId)
		{
			// Skill ID 0 stands for an empty selection and is ignored. Putting a skill into an
			// occupied slot overwrites that slot's entry, while _equippedSkillSet is only added
			// to. Purchase is not checked, and the affection table is not rebuilt here;
			// RefreshCommonAffection does that from _equippedSkillSet.
			if (skillId == 0)
			{
				return;
			}
			if (!_equippedSkillSet.Contains(skillId))
			{
				_equippedSkillSet.Add(skillId);
			}
			if (!EquippedSkillDic.ContainsKey(slotID))
			{
				EquippedSkillDic.Add(slotID, skillId);
			}
			else
			{
				EquippedSkillDic[slotID] = skillId;
			}
			//装备技能后就存档.
			Singleton<SaveLoadManager>.Instance.Save(true);
		}

		/// <summary>
		///     卸载技能.
		/// </summary>
		/// <param name="slotID">插槽ID</param>
		/// <param name="skillId">技能ID</param>
		public void OnUnloadSkill(int slotID, int skillId)
		{
			// The skill leaves _equippedSkillSet before the slot is checked. So if the slot has no
			// entry, the set has already changed when the method logs and returns without saving.
			if (skillId == 0)
			{
				return;
			}
			if (!_equippedSkillSet.Contains(skillId))
			{
				Debug.LogError("Skill not equipped: " + skillId);
				return;
			}
			_equippedSkillSet.Remove(skillId);
			if (!EquippedSkillDic.ContainsKey(slotID))
			{
				Debug.LogError("Slot not equipped in EquippedSkillDic: " + slotID);
				return;
			}
			EquippedSkillDic.Remove(slotID);
			//卸载技能后就存档.
			Singleton<SaveLoadManager>.Instance.Save(true);
		}

		/// <summary>
		///     技能是否可以点亮.
		/// </summary>
		/// <param name="skillId">技能ID.</param>
		/// <returns>符合前置条件返回true,不符合返回false.</returns>
		public bool IsSkillPurchasible(int skillId)
		{
			// All configured prerequisites (IDs above 0) must be purchased. A skill with none, or
			// an ID missing from the config, returns true. Cost and whether the skill is already
			// owned are not considered.
			var active = true;
			if (_skillMapIconDic.ContainsKey(skillId))
			{
				var preRequestSkillId1 = _skillMapIconDic[skillId].PreRequestAbilityId01;
				var preRequestSkillId2 = _skillMapIconDic[skillId].PreRequestAbilityId02;
				var preRequestSkillId3 = _skillMapIconDic[skillId].PreRequestAbilityId03;
				if (preRequestSkillId1 > 0)
				{
					active &= IsSkillPurchased(preRequestSkillId1);
				}
				if (preRequestSkillId2 > 0)
				{
					active &= IsSkillPurchased(preRequestSkillId2);
				}
				if (preRequestSkillId3 > 0)
				{
					active &= IsSkillPurchased(preRequestSkillId3);
				}
			}
			return active;
		}

		/// <summary>
		///     判断技能是否已购买.
		/// </summary>
		/// <param name="skillId">技能ID.</param>
		/// <returns>购买则返回true，否则false.</returns>
		public bool IsSkillPurchased(int skillId)
		{
			return _purchasedSkillSet.Contains(skillId);
		}

		/// <summary>
		///     判断技能是否已装备..
		/// </summary>
		/// <param name="skillId">技能ID.</param>
		/// <returns>装备返回true，否则false.</returns>
		public bool IsSkillEquipped(int skillId)
		{
			return _equippedSkillSet.Contains(skillId);
		}

		/// <summary>
		///     判断红土是否足够.
		/// </summary>
		/// <param name="skillId">技能ID.</param>
		/// <returns>红土够返回true，否则false.</returns>
		public bool IsSkillHotEarthEnough(int skillId)
		{
			var result = false;
			// The dictionary indexer throws KeyNotFoundException for an ID that has no config
			// entry.
			if (ScenarioManager.Instance.CurrentRedPlanetsNum >= _skillMapIconDic[skillId].Cost)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		///     重置已装备属性(技能作用点影响).
		/// </summary>
		public void RefreshCommonAffection()
		{
			// Rebuilds the table from scratch out of the equipped skills. ModifyType values of 200
			// and above are skipped because they are handled by the Effects methods. Values with
			// the same disaster type and attribute add up: two equipped skills giving 0.1 and 0.2
			// to the same pair store 0.3.
			_equipCommonAffectionDic.Clear();
			foreach (var equippedSkillId in _equippedSkillSet)
			{
				var techAblityType = (EAffection)(int)_skillMapIconDic[equippedSkillId].ModifyType; //影响的属性类别
				if ((int)techAblityType >= 200)
				{
					//这几项不是属性修改类的（例如增加终止回合，增加灾难上限值，减灾上限，灾难持续时间，氮气总量）
					continue;
				}
				var affectedDisasterType = (EDisasterType)(int)_skillMapIconDic[equippedSkillId].ModifyDisasterType; //俩类 全部or单类
				var affectValue = _skillMapIconDic[equippedSkillId].ModifyValue;
				if (!_equipCommonAffectionDic.ContainsKey(affectedDisasterType))
				{
					_equipCommonAffectionDic.Add(affectedDisasterType, new Dictionary<EAffection, float>());
				}
				if (!_equipCommonAffectionDic[affectedDisasterType].ContainsKey(techAblityType))
				{
					_equipCommonAffectionDic[affectedDisasterType].Add(techAblityType, affectValue);
				}
				else
				{
					_equipCommonAffectionDic[affectedDisasterType][techAblityType] += affectValue;
				}
			}
		}

		/// <summary>
		///     读取技能点图的配置.
		/// </summary>
		private void _OnInitIcons()
		{
			// Two passes merge the two config tables by EmpowerAbilityId. An ID found in only one
			// table keeps default values for the other table's fields, and a later row with the
			// same ID overwrites an earlier one.
			var empowerCollectionConfig = Singleton<EmpowerCollectionConfig>.Instance.GetItemList();
			for (var i = 0; i < empowerCollectionConfig.Count; i++)
			{
				if (!_skillMapIconDic.ContainsKey(empowerCollectionConfig[i].EmpowerAbilityId))
				{
					_skillMapIconDic.Add(empowerCollectionConfig[i].EmpowerAbilityId, new SkillMapIconData());
				}
				_skillMapIconDic[empowerCollectionConfig[i].EmpowerAbilityId].EmpowerAbilityId = empowerCollectionConfig[i].EmpowerAbilityId;
				_skillMapIconDic[empowerCollectionConfig[i].EmpowerAbilityId].ModifyDisasterType = empowerCollectionConfig[i].ModifyDisasterType;
				_skillMapIconDic[empowerCollectionConfig[i].EmpowerAbilityId].ModifyType = empowerCollectionConfig[i].ModifyType;
				_skillMapIconDic[empowerCollectionConfig[i].EmpowerAbilityId].ModifyValue = empowerCollectionConfig[i].ModifyValue;
			}

			var empowerUiConfig = Singleton<EmpowerUIConfig>.Instance.GetItemList();
			for (var i = 0; i < empowerUiConfig.Count; i++)
			{
				if (!_skillMapIconDic.ContainsKey(empowerUiConfig[i].EmpowerAbilityId))
				{
					_skillMapIconDic.Add(empowerUiConfig[i].EmpowerAbilityId, new SkillMapIconData());
				}
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].Cost = empowerUiConfig[i].Cost;
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].LocName = empowerUiConfig[i].LocName;
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].LocExplain = empowerUiConfig[i].LocExplain;
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].PreRequestAbilityId01 = empowerUiConfig[i].PreRequestAbilityId01;
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].PreRequestAbilityId02 = empowerUiConfig[i].PreRequestAbilityId02;
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].PreRequestAbilityId03 = empowerUiConfig[i].PreRequestAbilityId03;

				// IDs below 100 get one leading zero and others are used as they are: 7 becomes
				// "07", 42 becomes "042", 105 stays "105".
				var id = empowerUiConfig[i].EmpowerAbilityId < 100 ? "0" + empowerUiConfig[i].EmpowerAbilityId : "" + empowerUiConfig[i].EmpowerAbilityId;
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].IconPathNormal = iconPathPrefix + id + "_normal";
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].IconPathAvailable = iconPathPrefix + id + "_available";
				_skillMapIconDic[empowerUiConfig[i].EmpowerAbilityId].IconPathDisabled = iconPathPrefix + id + "_diabled";
			}
		}

		#region Effects

		/// <summary>
		///     火药破坏城市后,是否可以返还充能按钮次数.
		/// </summary>
		public bool IsRetrieveDisasterTokenByDestroyCity()
		{
			// When equip affection is not valid, this returns true. Otherwise it returns true only
			// if an equipped skill of type TOKENRETRIEVEPROB has a positive value.
			if(!DisasterManager.Instance.IsEquipAffectionValid())
				return true;
			foreach (int skillMapIconData in _equippedSkillSet)
			{
				if (_skillMapIconDic[skillMapIconData].ModifyType == (int)EAffection.TOKENRETRIEVEPROB && _skillMapIconDic[skillMapIconData].ModifyValue > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		///     瘟疫是否可以传播到相邻区域.
		/// </summary>
		public bool CanPestilenceSpreadOutRegion()
		{
			// Unlike the token check, this returns false when equip affection is not valid, so
			// spreading needs an equipped skill with a positive value.
			if (!DisasterManager.Instance.IsEquipAffectionValid())
				return false;
			foreach (var equippedSkillId in _equippedSkillSet)
			{
				if (_skillMapIconDic[equippedSkillId].ModifyType == (int)EAffection.CAN_SPREAD_TO_NEIGHBOR && _skillMapIconDic[equippedSkillId].ModifyValue > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		///     灾难装备冷却.
		/// </summary>
		public float GetCoolDownTime()
		{
			// Returns the ModifyValue of the first positive COOLDOWNTIME skill found in the set's
			// iteration order, replacing the global cooldown rather than adding to it. The global
			// table value is used when affection is not valid or no such skill is equipped.
			if (!DisasterManager.Instance.IsEquipAffectionValid())
				return WorldManager.Instance.GlobalTable.DisatserCooldown;
			foreach (int skillMapIconData in _equippedSkillSet)
			{
				if (_skillMapIconDic[skillMapIconData].ModifyType == (int)EAffection.COOLDOWNTIME && _skillMapIconDic[skillMapIconData].ModifyValue > 0)
				{
					return _skillMapIconDic[skillMapIconData].ModifyValue;
				}
			}
			return WorldManager.Instance.GlobalTable.DisatserCooldown;
		}

		/// <summary>
		///     战争是否已解锁.
		/// </summary>
		public bool IsWarUnlocked()
		{
			// War counts as unlocked whenever equip affection is not valid; otherwise it needs an
			// equipped WARUNLOCK skill with a positive value.
			if (!DisasterManager.Instance.IsEquipAffectionValid())
				return true;
			foreach (var equippedSkillId in _equippedSkillSet)
			{
				if (_skillMapIconDic[equippedSkillId].ModifyType == (int)EAffection.WARUNLOCK)
				{
					if (_skillMapIconDic[equippedSkillId].ModifyValue > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool IsWarCostRemoved()
		{
			if (!DisasterManager.Instance.IsEquipAffectionValid())
				return false;
			foreach (var equippedSkillId in _equippedSkillSet)
			{
				if (_skillMapIconDic[equippedSkillId].ModifyType == (int)EAffection.WARCOSTCLEAN)
				{
					if (_skillMapIconDic[equippedSkillId].ModifyValue > 0)
					{
						return true;
					}
				}
			}
			return false;
		}	
		
		/// <summary>
		/// Returns a multiplier: a value of 0.25 gives 1.25, and 1.0 means no change. Only the
		/// first matching skill counts.
		/// </summary>
		public float GetWarTriggerModify()
		{
			if (!DisasterManager.Instance.IsEquipAffectionValid())
				return 1.0f;
			foreach (var equippedSkillId in _equippedSkillSet)
			{
				if (_skillMapIconDic[equippedSkillId].ModifyType == (int)EAffection.WARDISASTERMODIFY)
				{
					if (_skillMapIconDic[equippedSkillId].ModifyValue > 0)
					{
						return 1.0f + _skillMapIconDic[equippedSkillId].ModifyValue;
					}
				}
			}
			return 1.0f;
		}

		/// <summary>
		/// Returns true when affection is not valid, otherwise only when an equipped
		/// TOKENRECOVERYPHASE3 skill has a positive value.
		/// </summary>
		public bool IsTokenAutoChargeAfterPhase3()
		{
			if (!DisasterManager.Instance.IsEquipAffectionValid())
				return true;
			foreach (var equippedSkillId in _equippedSkillSet)
			{
				if (_skillMapIconDic[equippedSkillId].ModifyType == (int)EAffection.TOKENRECOVERYPHASE3)
				{
					if (_skillMapIconDic[equippedSkillId].ModifyValue > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first positive CARBONBUBBLE value as it is, or 0 when there is none.
		/// </summary>
		public float GetCarbonBubbleIncrease()
		{
			if (!DisasterManager.Instance.IsEquipAffectionValid())
				return 0.0f;
			foreach (var equippedSkillId in _equippedSkillSet)
			{
				if (_skillMapIconDic[equippedSkillId].ModifyType == (int)EAffection.CARBONBUBBLE)
				{
					if (_skillMapIconDic[equippedSkillId].ModifyValue > 0)
					{
						return _skillMapIconDic[equippedSkillId].ModifyValue;
					}
				}
			}
			return 0.0f;

		}


        #endregion
		
        #region net

        /// <summary>
        /// Every value is written as a List or a string-keyed Dictionary of boxed values. Slot IDs
        /// are turned into text keys, and the nested affection table becomes a list of {key, value}
        /// entries whose value is a list of {subKey, subValue}. These key names must match
        /// Deserialize exactly.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
		{
			var data = new Dictionary<string, object>();
			var unlockedList = new List<object>();
			foreach (var slot in UnlockedSlots)
			{
				unlockedList.Add(slot);
			}
			data["unlockedSlots"] = unlockedList;
			var equippedDic = new Dictionary<string, object>();
			foreach (var kv in EquippedSkillDic)
			{
				equippedDic.Add(kv.Key.ToString(), kv.Value);
			}
			data["equiptedSkillList"] = equippedDic;
			var purchasedList = new List<object>();
			foreach (var skill in _purchasedSkillSet)
			{
				purchasedList.Add(skill);
			}
			data["purchasedSkillList"] = purchasedList;
			var effAffectList = new List<object>();
			foreach (var kv in _equipCommonAffectionDic)
			{
				if (kv.Value == null)
				{
					continue;
				}
				var effData = new Dictionary<string, object>();
				effData["key"] = (int)kv.Key;
				var effValueList = new List<object>();
				foreach (var subkv in kv.Value)
				{
					var subEffData = new Dictionary<string, object>();
					subEffData["subKey"] = (int)subkv.Key;
					subEffData["subValue"] = subkv.Value;
					effValueList.Add(subEffData);
				}
				effData["value"] = effValueList;
				effAffectList.Add(effData);
			}
			data["equipAffectList"] = effAffectList;
			return data;
		}

		/// <summary>
		/// Must run after Reset, which creates the collections. UnlockedSlots is added to without
		/// clearing, while the other collections are cleared first. The affection table is restored
		/// as saved and not recomputed from the equipped skills.
		/// </summary>
		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			var unLockedList = data["unlockedSlots"] as List<object>;
			for (var i = 0; i < unLockedList.Count; i++)
			{
				UnlockedSlots.Add(Convert.ToInt32(unLockedList[i]));
			}
			EquippedSkillDic.Clear();
			_equippedSkillSet.Clear();
			var equiptedList = data["equiptedSkillList"] as Dictionary<string, object>;
			foreach (var item in equiptedList)
			{
				// Convert.ToInt32 accepts whatever boxed numeric type the loaded data holds. Each
				// equipped skill ID goes into both the slot map and the set so that the two stay
				// consistent.
				EquippedSkillDic.Add(Convert.ToInt32(item.Key), Convert.ToInt32(item.Value));
				_equippedSkillSet.Add(Convert.ToInt32(item.Value));
			}
			_purchasedSkillSet.Clear();
			var purchasedList = data["purchasedSkillList"] as List<object>;
			for (var i = 0; i < purchasedList.Count; i++)
			{
				_purchasedSkillSet.Add(Convert.ToInt32(purchasedList[i]));
			}
			_equipCommonAffectionDic.Clear();
			var effAffectList = data["equipAffectList"] as List<object>;
			for (var i = 0; i < effAffectList.Count; i++)
			{
				var valueGrp = effAffectList[i] as Dictionary<string, object>;
				// The disaster type and attribute keys are stored as their integer enum values and
				// cast back here.
				var selfKey = Convert.ToInt32(valueGrp["key"]);
				var subValue = valueGrp["value"] as List<object>;
				var subValueDic = new Dictionary<EAffection, float>();
				for (var j = 0; j < subValue.Count; j++)
				{
					var listValue = subValue[j] as Dictionary<string, object>;
					var subKey = Convert.ToInt32(listValue["subKey"]);
					var subFloat = Convert.ToSingle(listValue["subValue"]);
					subValueDic.Add((EAffection)subKey, subFloat);
				}
				_equipCommonAffectionDic.Add((EDisasterType)selfKey, subValueDic);
			}
		}

		#endregion
    }
}

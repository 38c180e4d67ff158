/*
 * Tracks which abilities the player has learnt in this scenario, prices them in dark force points,
 * and keeps running per-disaster-type totals of their effects. Learning goes through _AddAbility:
 * it records the id in LearntAbilities, folds the ability's table values into one of four category
 * accumulators (_AddAbilityStoreInfo), rebuilds the unlocked list, and then charges points.
 * Removal runs the same steps in reverse: it subtracts the same fields and passes DegenerateDFP to
 * IncreaseDFP. Every cost, add and remove call indexes AbilityDictionary directly, so
 * _InitAbilityDic must have filled it first. The Get*Show methods then read the accumulators to
 * sum display values for one disaster type.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.SaveLoad;
using UnityEngine;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Utilities;
using Assets.Script.Skill;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Splits learnt abilities into four categories by SkillType: common, secondary, war and
    /// key-block unlock. Each category has its own accumulator dictionary, and only the fields that
    /// matter to that category are summed into it.
    /// </summary>
    public class AbilityManager_Scenario2 : AbilityManager
    {
		/// <summary>
		/// Each value is a single LearntAbilityDisaster used as an accumulator: it holds the sum of
		/// all learnt abilities of this category for that disaster type, not one ability's data.
		/// </summary>
		public Dictionary<EDisasterType, LearntAbility> LearntSecondaryDisasterAbilities = new Dictionary<EDisasterType, LearntAbility>();
		public Dictionary<EDisasterType, LearntAbility> LearntCommonDisasterAbilities = new Dictionary<EDisasterType, LearntAbility>();
		public Dictionary<EDisasterType, LearntAbility> LearntWarDisasterAbilities = new Dictionary<EDisasterType, LearntAbility>();
		public Dictionary<EDisasterType, LearntAbility> LearntUnlockBlockAbilities = new Dictionary<EDisasterType, LearntAbility>();

		/// <summary>
		/// Holds the UnlockBlockGroup of each learnt UNLOCK_KEYBLOCK ability. Because it is a set,
		/// two learnt abilities with the same group store that group only once.
		/// </summary>
		[HideInInspector]
		public HashSet<int> LearntUnlockKeyblockLevelList = new HashSet<int>();

		/// <summary>
		/// Clears this class's accumulators and level set before base.Reset, so no totals from a
		/// previous run carry over into the next.
		/// </summary>
		public override void Reset ()
		{
			LearntSecondaryDisasterAbilities.Clear();
			LearntCommonDisasterAbilities.Clear();
			LearntWarDisasterAbilities.Clear();
			LearntUnlockBlockAbilities.Clear();
			LearntUnlockKeyblockLevelList.Clear();

			base.Reset();
		}

		/// <summary>
		/// For an ability not yet learnt, the cost is cost × (1 + costPercent), rounded with
		/// Mathf.RoundToInt, plus costModify. For example, cost 10, costPercent 0.3 and costModify
		/// -2 give RoundToInt(13) - 2 = 11. For an ability already learnt, it returns
		/// -DegenerateDFP, the amount tied to undoing it. An id that is not in AbilityDictionary
		/// throws KeyNotFoundException.
		/// </summary>
		public override int GetCost(int abilityId)
		{
			int result = 0;
			LearntAbility value = AbilityDictionary[abilityId];
			if (!LearntAbilities.Contains(abilityId))
			{
				result = Mathf.RoundToInt((float)value.cost * (1f + value.costPercent)) + value.costModify;
			}
			else {
				result = -DegenerateDFP;
			}
			return result;
		}

		/// <summary>
		/// Same branching as GetCost, but an unlearnt ability returns the raw table cost, with
		/// neither costPercent nor costModify applied.
		/// </summary>
		public override int GetOriginalCost(int abilityId)
		{
			int result = 0;
			LearntAbility value = AbilityDictionary[abilityId];
			if (!LearntAbilities.Contains(abilityId))
			{
				result = value.cost ;
			}
			else {
				result = -DegenerateDFP;
			}
			return result;
		}

		/// <summary>
		/// Returns true for every id; this override checks neither affordability nor prerequisites.
		/// </summary>
		public override bool CanGenerate(int abilityId)
		{
				return true;
		}
		/// <summary>
		/// Always false, so this scenario never asks for region icons to be refreshed.
		/// </summary>
		public override bool IsRefreshIconForDestroyedRegion(AbilityCollectionStatic abilityTable, int ID)
        {
			return false;
        }

		/// <summary>
		/// The result depends only on DegenerateDFP and the current points. For example, a
		/// DegenerateDFP of -5 requires at least 5 dark force points. The dictionary lookup still
		/// throws for an unknown id.
		/// </summary>
		public override bool CanDegenerate(int abilityId)
		{
			int num = 0;
			LearntAbility value = AbilityDictionary[abilityId];
				num = DegenerateDFP;
			return -num <= DarkForceManager.Instance.DarkForcePoints;
		}

		/// <summary>
		/// Adds the DamageShow of the type's accumulator in each of the four categories. A category
		/// that has no entry for the type contributes nothing, so a type with no learnt abilities
		/// returns 0.
		/// </summary>
		public float GetDamageShow (EDisasterType type)
		{
			float result = 0;

			if (LearntCommonDisasterAbilities.ContainsKey(type))
			{
				result += (LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).DamageShow;
			}

			if (LearntSecondaryDisasterAbilities.ContainsKey(type))
			{
				result += (LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).DamageShow;
			}

			if (LearntWarDisasterAbilities.ContainsKey (type))
			{
				result += (LearntWarDisasterAbilities [type] as LearntAbilityDisaster).DamageShow;
			}
			if (LearntUnlockBlockAbilities.ContainsKey (type))
			{
				result += (LearntUnlockBlockAbilities [type] as LearntAbilityDisaster).DamageShow;
			}
			return result;
		}

		/// <summary>
		/// Same summing as GetDamageShow, but over SpreadShow.
		/// </summary>
		public float GetSpreadShow(EDisasterType type)
		{
			float result = 0;

			if (LearntCommonDisasterAbilities.ContainsKey(type))
			{
				result += (LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).SpreadShow;
			}

			if (LearntSecondaryDisasterAbilities.ContainsKey(type))
			{
				result += (LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).SpreadShow;
			}

			if (LearntWarDisasterAbilities.ContainsKey(type))
			{
				result += (LearntWarDisasterAbilities[type] as LearntAbilityDisaster).SpreadShow;
			}
			if (LearntUnlockBlockAbilities.ContainsKey(type))
			{
				result += (LearntUnlockBlockAbilities[type] as LearntAbilityDisaster).SpreadShow;
			}
			return result;
		}

		/// <summary>
		/// Same summing as GetDamageShow, but over AwarenessShow.
		/// </summary>
		public float GetAwarenessShow(EDisasterType type)
		{
			float result = 0;

			if (LearntCommonDisasterAbilities.ContainsKey(type))
			{
				result += (LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).AwarenessShow;
			}

			if (LearntSecondaryDisasterAbilities.ContainsKey(type))
			{
				result += (LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).AwarenessShow;
			}

			if (LearntWarDisasterAbilities.ContainsKey(type))
			{
				result += (LearntWarDisasterAbilities[type] as LearntAbilityDisaster).AwarenessShow;
			}

			if (LearntUnlockBlockAbilities.ContainsKey(type))
			{
				result += (LearntUnlockBlockAbilities[type] as LearntAbilityDisaster).AwarenessShow;
			}

			return result;
		}

		/// <summary>
		/// The id leaves LearntAbilities and the accumulators before _InitUnlockedList runs, so the
		/// rebuilt list reflects the removal. This method does not itself check that the ability
		/// was learnt or that points suffice; CanDegenerate is the separate check for points.
		/// </summary>
		protected override void _RemoveAbility(int abilityId)
		{
			LearntAbilities.Remove(abilityId);
			_RemoveAbilityFromSources(abilityId);
			_InitUnlockedList();
			int num = DegenerateDFP;
			DarkForceManager.Instance.IncreaseDFP(num);
		}

		/// <summary>
		/// The cost formula is repeated here rather than calling GetCost. After
		/// LearntAbilities.Add, GetCost would take its learnt branch and return -DegenerateDFP
		/// instead of the purchase price.
		/// </summary>
		protected override void _AddAbility (int abilityId, bool isCost = true)
		{
			LearntAbilities.Add (abilityId);
			_AddAbilityStoreInfo (abilityId);
			_InitUnlockedList ();

			LearntAbility value = AbilityDictionary [abilityId];
			int num = Mathf.RoundToInt ((float)value.cost * ( 1f + value.costPercent)) + value.costModify;
			// With isCost false, the ability is still recorded and aggregated, but no points are
			// deducted.
			if (isCost)
			{
				DarkForceManager.Instance.DecreaseDFP (num);
			}
		}

		/// <summary>
		/// Rebuilds AbilityDictionary from scratch with one LearntAbilityDisaster per
		/// AbilityCollectionStatic row. The always-true filter takes every row. Each row also needs
		/// an AbilityUIStatic with the same Id for its prerequisites, exports and icon.
		/// </summary>
		protected override void _InitAbilityDic()
		{
			AbilityDictionary = new Dictionary<int, LearntAbility>();

			List<AbilityCollectionStatic> collection = Singleton<StaticDataManager>.GetInstance().Filter<AbilityCollectionStatic>((AbilityCollectionStatic obj) => true);

			foreach (AbilityCollectionStatic abilityTable in collection)
			{
				LearntAbilityDisaster lad = new LearntAbilityDisaster();

				// Initialize runs before the table fields are assigned, so the table values below
				// override anything it sets on the same fields.
				lad.Initialize ();
				lad.ID = abilityTable.Id;
				lad.cost = abilityTable.Cost;

				lad.skillType = (SkillType)abilityTable.SkillType;
				lad.AffectDisasterType = (EDisasterType)abilityTable.AffectDisasterType;

				lad.UnlockBlockGroup = abilityTable.UnlockBlockGroup;

				lad.TriggerChanceUp = abilityTable.TriggerChanceUp;
				lad.SpreadInRegion = abilityTable.SpreadInRegion;

				lad.IncreaseDamage = abilityTable.IncreaseDamage;
				lad.IncreaseDuration = abilityTable.IncreaseDuration;
				lad.IncreaseSpreadRange = abilityTable.IncreaseSpreadRange;
				lad.IncreaseCarbon = abilityTable.IncreaseCarbon;

				lad.ReduceAwareness = abilityTable.ReduceAwareness;
				lad.UnlockReturnToken = abilityTable.UnlockReturnToken;
				lad.ReduceCcsProgression = abilityTable.ReduceCcsProgression;

				lad.ReduceWarThreshold = abilityTable.ReduceWarThreshold;
				lad.UnlockAutoWar = abilityTable.UnlockAutoWar;

				lad.DamageShow = abilityTable.DamageShow;
				lad.SpreadShow = abilityTable.SpreadShow;
				lad.AwarenessShow = abilityTable.AwarenessShow;

				var ability = Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(lad.ID);

				// All three prerequisite slots and all three export slots are copied as stored,
				// whatever their values; the list length is always three.
				lad.UnlockConditions = new List<int>() { ability.PreRequestAbilityId01, ability.PreRequestAbilityId02, ability.PreRequestAbilityId03 };
				lad.ExportRelatedAbilityIds = new List<int>() { ability.DirectExportId01, ability.DirectExportId02, ability.DirectExportId03 };

				lad.icon = Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(lad.ID).Icon;

				// Dictionary.Add throws ArgumentException if two table rows share an Id.
				AbilityDictionary.Add (lad.ID, lad);
			}

		}

		/// <summary>
		/// The accumulator for the ability's disaster type is created on first use in its category;
		/// only then are that category's fields added, plus the three Show values shared by all
		/// four categories. A skill type outside these four categories is recorded in
		/// LearntAbilities by the caller but is added to no accumulator.
		/// </summary>
		protected override void _AddAbilityStoreInfo(int abilityId)
		{
			LearntAbilityDisaster value = AbilityDictionary[abilityId] as LearntAbilityDisaster;

			EDisasterType type = value.AffectDisasterType;

			if (AbilityDictionary[abilityId].skillType == SkillType.COMMON_DISASTER)
			{
				//通用
				if (!LearntCommonDisasterAbilities.ContainsKey(type))
				{
					// Accumulators are created with new LearntAbilityDisaster() and, unlike table
					// entries, Initialize is not called on them.
					LearntCommonDisasterAbilities.Add(type, new LearntAbilityDisaster());
				}
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).IncreaseDamage += value.IncreaseDamage;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).IncreaseDuration += value.IncreaseDuration;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).IncreaseSpreadRange += value.IncreaseSpreadRange;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).IncreaseCarbon += value.IncreaseCarbon;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).ReduceAwareness += value.ReduceAwareness;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).UnlockReturnToken += value.UnlockReturnToken;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).ReduceCcsProgression += value.ReduceCcsProgression;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).DamageShow += value.DamageShow;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).SpreadShow += value.SpreadShow;
				(LearntCommonDisasterAbilities[type] as LearntAbilityDisaster).AwarenessShow += value.AwarenessShow;
			}
			else if (AbilityDictionary[abilityId].skillType == SkillType.SECONDARY_DISASTER)
			{
				//次生
				if (!LearntSecondaryDisasterAbilities.ContainsKey(type))
				{
					LearntSecondaryDisasterAbilities.Add(type, new LearntAbilityDisaster());
				}
				(LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).TriggerChanceUp += value.TriggerChanceUp;
				(LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).SpreadInRegion += value.SpreadInRegion;
				(LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).DamageShow += value.DamageShow;
				(LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).SpreadShow += value.SpreadShow;
				(LearntSecondaryDisasterAbilities[type] as LearntAbilityDisaster).AwarenessShow += value.AwarenessShow;
			}
			else if (AbilityDictionary[abilityId].skillType == SkillType.UNLOCK_KEYBLOCK)
			{
				//（天道、地势、人口提升）解锁某等级的关键区块
				int type2 = value.UnlockBlockGroup;
				// The set would ignore a duplicate anyway, so this check only skips a redundant
				// Add.
				if (!LearntUnlockKeyblockLevelList.Contains(type2))
				{
					LearntUnlockKeyblockLevelList.Add(type2);
				}

				if (!LearntUnlockBlockAbilities.ContainsKey(type))
				{
					LearntUnlockBlockAbilities.Add(type, new LearntAbilityDisaster());
				}

				(LearntUnlockBlockAbilities[type] as LearntAbilityDisaster).DamageShow += value.DamageShow;
				(LearntUnlockBlockAbilities[type] as LearntAbilityDisaster).SpreadShow += value.SpreadShow;
				(LearntUnlockBlockAbilities[type] as LearntAbilityDisaster).AwarenessShow += value.AwarenessShow;
			}
			else if (AbilityDictionary[abilityId].skillType == SkillType.WAR)
			{
				//战争
				if (!LearntWarDisasterAbilities.ContainsKey(type))
				{
					LearntWarDisasterAbilities.Add(type, new LearntAbilityDisaster());
				}
				(LearntWarDisasterAbilities[type] as LearntAbilityDisaster).ReduceWarThreshold += value.ReduceWarThreshold;
				(LearntWarDisasterAbilities[type] as LearntAbilityDisaster).UnlockAutoWar += value.UnlockAutoWar;
				(LearntWarDisasterAbilities[type] as LearntAbilityDisaster).DamageShow += value.DamageShow;
				(LearntWarDisasterAbilities[type] as LearntAbilityDisaster).SpreadShow += value.SpreadShow;
				(LearntWarDisasterAbilities[type] as LearntAbilityDisaster).AwarenessShow += value.AwarenessShow;
			}
		}

		/// <summary>
		/// Mirrors _AddAbilityStoreInfo field for field, subtracting what was added. It uses the
		/// indexer without ContainsKey, so it relies on the ability having been added earlier;
		/// otherwise it throws KeyNotFoundException. Accumulators stay in their dictionaries after
		/// their totals drop back, so GetDamageShow and the other Show methods still find them.
		/// </summary>
		protected override void _RemoveAbilityFromSources(int abilityId)
		{
			LearntAbilityDisaster value = AbilityDictionary[abilityId] as LearntAbilityDisaster;
			if (value.skillType == SkillType.UNLOCK_KEYBLOCK)
			{
				// Removes the group from the set regardless of other learnt abilities that list
				// the same group.
				LearntUnlockKeyblockLevelList.Remove(value.UnlockBlockGroup);
				(LearntUnlockBlockAbilities[value.AffectDisasterType] as LearntAbilityDisaster).DamageShow -= value.DamageShow;
				(LearntUnlockBlockAbilities[value.AffectDisasterType] as LearntAbilityDisaster).SpreadShow -= value.SpreadShow;
				(LearntUnlockBlockAbilities[value.AffectDisasterType] as LearntAbilityDisaster).AwarenessShow -= value.AwarenessShow;
			}
			else if (value.skillType == SkillType.SECONDARY_DISASTER)
			{
				(LearntSecondaryDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).TriggerChanceUp -= value.TriggerChanceUp;
				(LearntSecondaryDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).SpreadInRegion -= value.SpreadInRegion;
				(LearntSecondaryDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).DamageShow -= value.DamageShow;
				(LearntSecondaryDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).SpreadShow -= value.SpreadShow;
				(LearntSecondaryDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).AwarenessShow -= value.AwarenessShow;
			}
			else if (value.skillType == SkillType.COMMON_DISASTER)
			{
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).IncreaseDamage -= value.IncreaseDamage;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).IncreaseDuration -= value.IncreaseDuration;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).IncreaseSpreadRange -= value.IncreaseSpreadRange;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).IncreaseCarbon -= value.IncreaseCarbon;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).ReduceAwareness -= value.ReduceAwareness;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).UnlockReturnToken -= value.UnlockReturnToken;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).ReduceCcsProgression -= value.ReduceCcsProgression;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).DamageShow -= value.DamageShow;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).SpreadShow -= value.SpreadShow;
				(LearntCommonDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).AwarenessShow -= value.AwarenessShow;
			}
			else if (value.skillType == SkillType.WAR)
			{
				(LearntWarDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).ReduceWarThreshold -= value.ReduceWarThreshold;
				(LearntWarDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).UnlockAutoWar -= value.UnlockAutoWar;
				(LearntWarDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).DamageShow -= value.DamageShow;
				(LearntWarDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).SpreadShow -= value.SpreadShow;
				(LearntWarDisasterAbilities[value.AffectDisasterType] as LearntAbilityDisaster).AwarenessShow -= value.AwarenessShow;
			}
		}

		/// <summary>
		/// Adds no entries of its own, so the four accumulators and LearntUnlockKeyblockLevelList
		/// are not written here.
		/// </summary>
		public override Dictionary<string, object> Serialize (SerializationContext context)
		{
			Dictionary<string, object> dictionary = base.Serialize (context);

			return dictionary;
		}

		/// <summary>
		/// Delegates entirely to the base class; this method restores none of this class's own
		/// collections.
		/// </summary>
		public override void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			base.Deserialize(context, data);
		}
	}
}

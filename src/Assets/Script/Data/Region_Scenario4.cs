/*
 * Runs one update step of a region's carbon, research awareness and CCS values in scenario 4. It
 * first collects the source ids where a Leo is staying and reads the ability modifiers learnt for
 * this region. It then walks every source node, letting the follower entries in the scenario 4
 * world manager adjust each node's pollution decrease and the region-wide awareness and CCS
 * values. The total pollution is rebuilt from the nodes, and the CCS progress for this step is
 * added last.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Facebook.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Script.Data
{
	public class Region_Scenario4 : Region, SaveLoad.ISerializableData
	{	
		protected override void _UpdateRegionPollutionAndAwareness()
		{
			if (GetRegionDestroyed())	return;
			// Source ids that hold at least one Leo. Followers on these sources apply double
			// modifiers, and corrupted followers on them have no effect.
			List<int> sourceRegionIdList = new List<int>();
			for (var i = 0; i < CharacterManager.Instance.LeoList.Count; i++)
			{
				var leo = CharacterManager.Instance.LeoList[i];
				int sourceId = leo.StaySourceId;
				if (sourceId != -1 && !sourceRegionIdList.Contains(sourceId))
				{
					sourceRegionIdList.Add(sourceId);
				}
			}
			float leoReduce = 0;
			if (AbilityManager.Instance.LearntRumorLeoAbilities.ContainsKey(regionId))
			{
				leoReduce = AbilityManager.Instance.LearntRumorLeoAbilities[regionId].leoReduce;
			}

			float r_1_up = 0;
			float r_2 = 0;
			if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(regionId))
			{
				LearntAbility tmpAbility = AbilityManager.Instance.LearntProductAbilities[regionId];
				r_1_up += tmpAbility.pollutionPopulationModifier;
				r_2 += tmpAbility.pollutionIncrease;
			}
			if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(regionId))
			{
				LearntAbility tmpAbility = AbilityManager.Instance.LearntImpExpAbilities[regionId];
				r_1_up += tmpAbility.pollutionPopulationModifier;
				r_2 += tmpAbility.pollutionIncrease;
			}
			// Any phase outside 0 to 3 keeps the previous values.
			switch (WorldManager.Instance.PM_LeoCurrentPhase)
			{
			case 0:
				_leoPollutionChangeValue = 0;
				_leoAwarenessChangeValue = 0;
				break;
			case 1:	
				_leoPollutionChangeValue = globalTable.LeoDecreaseCarbonP1 - leoReduce * globalTable.LeoCarbonUiShow;
				_leoAwarenessChangeValue = globalTable.LeoIncreaseResearchAwarenessP1 - leoReduce * globalTable.LeoAwarenessUiShow;
				break;
			case 2:
				_leoPollutionChangeValue = globalTable.LeoDecreaseCarbonP2 - leoReduce * globalTable.LeoCarbonUiShow;
				_leoAwarenessChangeValue = globalTable.LeoIncreaseResearchAwarenessP2 - leoReduce * globalTable.LeoAwarenessUiShow;
				break;
			case 3:	
				_leoPollutionChangeValue = globalTable.LeoDecreaseCarbonP3 - leoReduce * globalTable.LeoCarbonUiShow;
				_leoAwarenessChangeValue = globalTable.LeoIncreaseResearchAwarenessP3 - leoReduce * globalTable.LeoAwarenessUiShow;
				break;
			}

			// The cast throws if the world manager is not the scenario 4 type.
			WorldManager_Scenario4 world_4 = (WorldManager_Scenario4)WorldManager.Instance;
			bool is_ccs_decrease = false;
			foreach (var sourceNode in sourceNodeDictionary.Values)
			{
				// Each node's pollution is recomputed from scratch every step as health times the
				// summed modifier plus the flat increase.
				sourceNode.PollutionPoints = sourceNode.CityHealthPoint * r_1_up + r_2;
				// A carbon follower acts only while its entry equals 0 and the node is below its
				// cap. The increase is then clamped to LeoCanDecreasePollutionPoints.
				if (world_4.PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER].ContainsKey(sourceNode.m_sourceId) && 
					world_4.PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER][sourceNode.m_sourceId] == 0f && sourceNode.LeoDecreasePollutionNumber < sourceNode.LeoCanDecreasePollutionPoints)
				{
					if (sourceRegionIdList.Contains(sourceNode.m_sourceId))
					{
						sourceNode.LeoDecreasePollutionNumber += world_4.carbonModifier * 2;
					}
					else
					{
						sourceNode.LeoDecreasePollutionNumber += world_4.carbonModifier;
					}

					if (sourceNode.LeoDecreasePollutionNumber > sourceNode.LeoCanDecreasePollutionPoints)
					{
						sourceNode.LeoDecreasePollutionNumber = sourceNode.LeoCanDecreasePollutionPoints;
					}
				}

				if (sourceNode.LeoDecreasePollutionNumber > 0 && !world_4.PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER].ContainsKey(sourceNode.m_sourceId))
				{
					// Without a carbon follower, the decrease recovers more slowly as awareness
					// rises. For example, with speed 2, max 100 and awareness 75, it drops by 2 *
					// 25 / 100 = 0.5 per step and is floored at 0.
					sourceNode.LeoDecreasePollutionNumber -= globalTable.CarbonRecoverSpeed * (MaxAwareness - _researchAwarenessPoints) / MaxAwareness;
					if (sourceNode.LeoDecreasePollutionNumber < 0) {
						sourceNode.LeoDecreasePollutionNumber = 0;
					}
				}

				if (world_4.PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER].ContainsKey(sourceNode.m_sourceId) && 
					world_4.PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER][sourceNode.m_sourceId] == 0f)
				{
					if (sourceRegionIdList.Contains(sourceNode.m_sourceId))
					{
						_researchAwarenessPoints += world_4.awarenessModifier * 2;
					}
					else
					{
						_researchAwarenessPoints += world_4.awarenessModifier;
					}

					if (_researchAwarenessPoints > MaxAwareness)	
					{
						_researchAwarenessPoints = MaxAwareness;
					}
				}
				else if (world_4.PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED].ContainsKey(sourceNode.m_sourceId) &&
						world_4.PM_LeoFollower_List[Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED][sourceNode.m_sourceId] == 0f)
				{
					if (!sourceRegionIdList.Contains(sourceNode.m_sourceId))
					{
						_researchAwarenessPoints -= world_4.awarenessModifier_Bad;
					}
					
					if (_researchAwarenessPoints < 0)	_researchAwarenessPoints = 0;
				}

				// CCS followers only add once CCS is already above zero and no sequence is
				// running.
				if (_bioResearchPoints > 0 && world_4.PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER].ContainsKey(sourceNode.m_sourceId) && 
					world_4.PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER][sourceNode.m_sourceId] == 0f)
				{
					if (!WorldManager.Instance.IsSequenceStart)
					{
						if (sourceRegionIdList.Contains(sourceNode.m_sourceId))
						{
							_bioResearchPoints += world_4.ccsModifier * 2;
						}
						else
						{
							_bioResearchPoints += world_4.ccsModifier;
						}
					}
				}
				else if (_bioResearchPoints > 0 && world_4.PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED].ContainsKey(sourceNode.m_sourceId) && 
						world_4.PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED][sourceNode.m_sourceId] == 0f)
				{
					if (!sourceRegionIdList.Contains(sourceNode.m_sourceId))
					{
						// This is a single flag, so any number of corrupted CCS sources subtract
						// ccsModifier_Bad only once below.
						is_ccs_decrease = true;
					}
				}
			}

			// The total is summed after the loop so that it uses this step's node values.
			_pollutionPoints = 0;
			foreach (var sourceNode in sourceNodeDictionary.Values)
			{
				_pollutionPoints += sourceNode.PollutionPoints;
			}
			
			float k1_down = 1;
			if (AbilityManager.Instance.LearntAwarenessReduce.ContainsKey(regionId))
			{
				// For example, a reduce of 0.3 gives a factor of 0.7; a reduce above 1 clamps the
				// factor to 0, which stops HUD progress.
				k1_down = 1 - AbilityManager.Instance.LearntAwarenessReduce[regionId].researchAwarenessReduce;
				k1_down = Mathf.Clamp(k1_down, 0, 1);
			}
			float deltaPoints = 0;
			float currencyPoints = 0;

			deltaPoints = GetCCSProgressStatsForHUD() * k1_down;
			currencyPoints = WorldManager.Instance.PM_CCSIncreaseFromLabs;
			
			ccsFromHud = deltaPoints;
			ccsFromLab = currencyPoints;
			// Normal growth path: HUD and lab gains, minus any corrupted penalty, with the result
			// floored at 0.
			if (_bioResearchPoints > 0)
			{
				if (!WorldManager.Instance.IsSequenceStart)
				{
					float finalDeltaPoints = deltaPoints + currencyPoints;
					if (is_ccs_decrease)
					{
						finalDeltaPoints -= world_4.ccsModifier_Bad;
					}

					_bioResearchPoints += finalDeltaPoints;
					_bioResearchDeltaPoints = (float)finalDeltaPoints;
					if (_bioResearchPoints < 0) _bioResearchPoints = 0f;
				}
			}
			else if (globalTable.InitialBioccs > 0f || SequenceManager.Instance.IsCcsTutorialHappened)
			{
				if (!WorldManager.Instance.IsSequenceStart)
				{
					_bioResearchPoints += deltaPoints;
					_bioResearchPoints += currencyPoints;
					_bioResearchDeltaPoints = (float)(deltaPoints + currencyPoints);
				}
			}
		}
	}
}

// Scenarios 2 to 5: scenario 1's world made from each scenario's .INFO, with the scenario's manager and panel classes.
using Assets.Script.Manager;
using Assets.Script.UI;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>Scenario 5's dark force target (WinLoseManager_Scenario5.WinDarkForcePoints, serialized in its scene).</summary>
		public const int Scenario5WinDarkForcePoints = 500;

		static void RegisterScenarioScenes()
		{
			// Disasters are the player's abilities: key blocks open, secondary disasters, stronger disasters, war; dark force comes with the heat.
			EngineLoop.RegisterScene("Scenario2", () => BuildGameScene(new GameScene
			{
				ResourcePath = "Common/ScenarioInfo/Scenario2.INFO",
				Classes =
				{
					[typeof(WorldManager)] = typeof(WorldManager_Scenario2),
					[typeof(AbilityManager)] = typeof(AbilityManager_Scenario2),
					[typeof(DisasterManager)] = typeof(DisasterManager_Scenario2),
					[typeof(DarkForceManager)] = typeof(DarkForceManager_Scenario2),
					[typeof(DisasterSequenceManager)] = typeof(DisasterSequenceManager_Scenario2),
					[typeof(Panel_AbilityMap)] = typeof(Panel_AbilityMap_Scenario2),
				},
			}));
			// Scenario 1's rules with the climate summits (COP_SCENARIO3 reactions) in its data.
			EngineLoop.RegisterScene("Scenario3", () => BuildGameScene(new GameScene { ResourcePath = "Common/ScenarioInfo/Scenario3.INFO" }));
			// Leo recruits followers in the cities; the player bribes them.
			EngineLoop.RegisterScene("Scenario4", () => BuildGameScene(new GameScene
			{
				ResourcePath = "Common/ScenarioInfo/Scenario4.INFO",
				Classes =
				{
					[typeof(WorldManager)] = typeof(WorldManager_Scenario4),
					[typeof(CharacterManager)] = typeof(CharacterManager_Scenario4),
					[typeof(Panel_NewsHint)] = typeof(Panel_NewsHint_Scenario4),
					[typeof(Panel_SourceBillboard)] = typeof(Panel_SourceBillboard_Scenario4),
				},
				Extend = () =>
				{
					WorldManager_Scenario4 world = Object.FindObjectOfType<WorldManager_Scenario4>();
					world.awarenessModifier = world.awarenessModifier_Bad = 1f;
					world.ccsModifier = world.ccsModifier_Bad = 1f;
					world.carbonModifier = world.carbonModifier_Bad = 1f;
					world.SpecialGovernmentActionId = 200;
					world.SpecialRegionRequirementId = 300;
					// Leo recruits from his first phase on: a follower each stay in a city.
					Object.FindObjectOfType<CharacterManager>().LeoTravelInterval1 = 10;
				},
			}));
			// Won at the dark force target, lost also when every region is destroyed; the disaster tokens fall on random candidate blocks.
			EngineLoop.RegisterScene("Scenario5", () => BuildGameScene(new GameScene
			{
				ResourcePath = "Common/ScenarioInfo/Scenario5.INFO",
				Classes =
				{
					[typeof(WinLoseManager)] = typeof(WinLoseManager_Scenario5),
					[typeof(DisasterManager)] = typeof(DisasterManager_Scenario5),
				},
				Extend = () => Object.FindObjectOfType<WinLoseManager_Scenario5>().WinDarkForcePoints = Scenario5WinDarkForcePoints,
			}));
		}
	}
}

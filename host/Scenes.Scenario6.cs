// Scenario 6 (the last survivor's exploration): scenario 1's world with the survivor's managers (travel, objectives,
// inventory, resources, its news) and panels (HUD, travel, explore, events, inventory, objectives).
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.UI;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>What the survivor's hint layouts (Panel_TutorialHint_layout<n>, n = TutorialLayoutType) tell.</summary>
		static readonly Dictionary<TutorialLayoutType, string> SurvivorHints = new Dictionary<TutorialLayoutType, string>
		{
			[TutorialLayoutType.LOSE_CONDITION] = "Running low: when fuel, health or the jeep cannot pay for the next step, use your supplies or give up.",
			[TutorialLayoutType.CONSUME_INVENTORY] = "Inventory: supplies restore fuel, health or the jeep; equipment lowers what the road costs while you carry it.",
			[TutorialLayoutType.EXPLORE] = "Explore: search the ruins of the block you are on. It takes days, fuel and health, and may find supplies or trouble.",
		};

		/// <summary>
		/// Scenario 6 is built in two steps: first its hint texts, then the game scene from
		/// Scenario6.INFO. The scene pairs three base managers with their Scenario6 classes, adds
		/// four managers and ten panels, leaves Leo out, and sets the start hint keys.
		/// </summary>
		static void BuildScenario6()
		{
			// The hint texts cover three layout types: the lose condition, inventory use and
			// exploring. They are registered before the scene is built.
			HintLayouts(SurvivorHints);
			BuildGameScene(new GameScene
			{
				ResourcePath = "Common/ScenarioInfo/Scenario6.INFO",
				Classes =
				{
					[typeof(GameManager)] = typeof(GameManager_Scenario6),
					[typeof(TimeManager)] = typeof(TimeManager_Scenario6),
					[typeof(WinLoseManager)] = typeof(WinLoseManager_Scenario6),
				},
				Managers = { typeof(TravelManager), typeof(ObjectiveManager), typeof(InventoryManager), typeof(NewsManager_Scenario6) },
				Panels =
				{
					(UIPanelType.Hud_Scenario6, typeof(Panel_Hud_Scenario6)),
					(UIPanelType.Survivor, typeof(Panel_Survivor)),
					(UIPanelType.Objective, typeof(Panel_Objective)),
					(UIPanelType.AskTravel, typeof(Panel_AskTravel)),
					(UIPanelType.Jeep, typeof(Panel_Jeep)),
					(UIPanelType.ExploreSelect, typeof(Panel_ExploreSelect)),
					(UIPanelType.Event, typeof(Panel_Event)),
					(UIPanelType.MakeChoice, typeof(Panel_MakeChoice)),
					(UIPanelType.EventResult, typeof(Panel_EventResult)),
					(UIPanelType.Inventory, typeof(Panel_Inventory)),
				},
				Leo = false,
				Extend = () =>
				{
					// When Extend runs, the UIManager is looked up among the loaded objects.
					UIManager ui = Object.FindObjectOfType<UIManager>();
					// The two start hints are localisation keys, not texts.
					ui.Loc_Start_Hint_1 = "LOC_Scenario6_Start_Hint_1";
					ui.Loc_Start_Hint_2 = "LOC_Scenario6_Start_Hint_2";
				},
			});
		}
	}
}

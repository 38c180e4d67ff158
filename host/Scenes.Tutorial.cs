// The tutorial scene: scenario 1's world with the tutorial's managers and panels, region 1 unlocked, and the hint layouts.
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.UI;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The regions the tutorial unlocks (the others stay locked) and its disaster block in each of them.</summary>
		static readonly List<int> TutorialRegions = new List<int> { 1 }, TutorialDisasterBlocks = new List<int> { 1018 };

		/// <summary>What each tutorial hint layout (Panel_TutorialHint_layout<n>, n = TutorialLayoutType) tells.</summary>
		static readonly Dictionary<TutorialLayoutType, string> TutorialHints = new Dictionary<TutorialLayoutType, string>
		{
			[TutorialLayoutType.FOG] = "Fog: the grey cloud over a region is its people's awareness. Where it spreads, your abilities earn less.",
			[TutorialLayoutType.BUBBLE] = "CO2 clouds: tap the clouds over the cities to collect them; they fill the disaster gauge.",
			[TutorialLayoutType.CCS] = "Carbon shield: the world researches carbon capture. If the shield bar fills up, you lose.",
			[TutorialLayoutType.DISASTER] = "Disasters: tap the disaster button, then a block, to strike it. Destroyed cities pay you back.",
		};

		static void BuildTutorialScene()
		{
			HintLayouts(TutorialHints);
			BuildGameScene(new GameScene
			{
				ResourcePath = "Common/ScenarioInfo/Tutorial.INFO",
				Classes =
				{
					[typeof(WorldManager)] = typeof(WorldManager_Tutorial),
					[typeof(WinLoseManager)] = typeof(WinLoseManager_Tutorial),
					[typeof(Panel_StartNews)] = typeof(Panel_StartNews_Tutorial),
					[typeof(Panel_NewsHint)] = typeof(Panel_NewsHint_Tutorial),
					[typeof(Panel_AbilityMap)] = typeof(Panel_AbilityMap_Tutorial),
				},
				Extend = () =>
				{
					WorldManager_Tutorial world = Object.FindObjectOfType<WorldManager_Tutorial>();
					world.unlockRegions = new List<int>(TutorialRegions);
					world.TutorialDisasterBlockCandidates = new List<int>(TutorialDisasterBlocks);
					UIManager ui = Object.FindObjectOfType<UIManager>();
					ui.Loc_Start_Hint_1 = "LOC_Tutorial_Start_Hint_1";
					ui.Loc_Start_Hint_2 = "LOC_Tutorial_Start_Hint_2";
				},
			});
		}
	}
}

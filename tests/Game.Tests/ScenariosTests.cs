/*
 * Plays scenarios 2 to 5 from the title, each up to the rule that sets it apart, and asserts on
 * the managers and on what the screen shows. Picked stops at the difficulty choice and reports
 * whether the power select appeared. Play carries on into the scene, and Started chains the two
 * together. PlayUntil advances time in steps until a condition holds, which is how tests wait for
 * Leo, the summit or a result.
 */
using System.Linq;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Skill;
using Assets.Script.UI;
using Host;
using Xunit;

namespace Game.Tests
{
	// Scenarios 2 to 5, each from the title through scenario select and difficulty to its own rule.
	public class ScenariosTests
	{
		// A player past the tutorial who unlocked the scenario picks it and EASY; true when the difficulty led to the power select.
		static TestGame Picked(EScenarioType scenario, out bool powers)
		{
			TestGame game = new TestGame();
			// Without the tutorial flag and the unlock, the scenario could not be picked from the
			// select screen.
			ScenarioManager.Instance.IsTutorialFinished = true;
			ScenarioManager.Instance.UnLockScenario(scenario);
			game.Run("click Panel_StartMenu OnClickStart", "click Panel_ScenarioSelect OnClickScenario " + (int)scenario, "click Panel_DifficultySelect OnClickEasy");
			// Get returns null when no active power select is found, which is how the difficulty
			// click's destination is told apart.
			powers = game.Get<Panel_DisasterPowerSelect>() != null;
			return game;
		}

		// ... then plays (without powers), enters the scene and answers the start news.
		static TestGame Play(TestGame game, bool powers)
		{
			// The play click is sent only when the power select showed. Otherwise an empty command
			// takes its place, and the scene wait and two news clicks follow either way.
			return game.Run(powers ? "click Panel_DisasterPowerSelect OnClickPlayButton" : "", "wait 8", "click Panel_StartNews OnClickNewsButtonOk",
				"click Panel_StartNews OnClickNewsButtonOk");
		}

		internal static TestGame Started(EScenarioType scenario)
		{
			return Play(Picked(scenario, out bool powers), powers);
		}

		static string Aim(int blockId)
		{
			// Builds the command that aims a disaster token at a block by its id.
			return "click UIDisasterCreator OnSelectBlock " + blockId;
		}

		[Fact]
		public void Scenario2SkipsThePowersAndItsDisasterAbilitiesOpenTheKeyBlocksAndLengthenTheHeatWave()
		{
			using TestGame game = Picked(EScenarioType.SCENARIO2, out bool powers);
			Assert.False(powers);
			Play(game, powers);
			DisasterManager disasters = DisasterManager.Instance;
			// Abilities and tokens are only used after the disaster button has appeared in the
			// opening sequence.
			game.PlayUntil(() => SequenceManager.Instance.IsDisasterButtonShow);

			// Shanghai's block (1001) is a key block: the token is refused there until an unlock-key-block ability opens its group.
			game.Run("click UIDisasterCreator OnClickDisasterButton", Aim(1001), "click UIDisasterCreator OnRelease");
			// Releasing the token on a key block shows the illegal place tip, and no disaster
			// starts.
			Assert.True(disasters.IsShowIllegalPlaceTip);
			Assert.Empty(disasters.activeDisasterList);
			game.Run("click UIDisasterCreator OnClickDisasterButton", "click Panel_InGameHUD OnClickAbility");
			foreach (int ability in new[] { 21101, 21301 })
			{
				game.Run("click Panel_AbilityMap_Scenario2 OnSelectAbility AbilityIcon_" + ability, "click Panel_AbilityMap_Scenario2 OnClickActiveButton");
			}
			Assert.Equal(new[] { 21101, 21301 }, AbilityManager.Instance.LearntAbilities);
			AbilityCollectionStatic longer = StaticDataManager.Instance.Get<AbilityCollectionStatic>(21301);
			// The dark force points start at 30, and each learned ability's static cost is
			// subtracted from them.
			Assert.Equal(30 - StaticDataManager.Instance.Get<AbilityCollectionStatic>(21101).Cost - longer.Cost, DarkForceManager.Instance.DarkForcePoints);

			game.Run("click Panel_AbilityMap_Scenario2 OnClickClose", "click UIDisasterCreator OnClickDisasterButton", Aim(1001), "click UIDisasterCreator OnRelease");
			DisasterBase heat = Assert.Single(disasters.activeDisasterList, d => d.type == EDisasterType.HOTAIR);
			Assert.Equal(1001, heat.affectBlock.blockId);
			// This selects the heat wave row for the current game phase, whose base lifetime the
			// ability extends. [0] throws if no such row exists.
			DisasterTableStatic table = StaticDataManager.Instance.Filter<DisasterTableStatic>(t => t.DisasterId == (int)EDisasterType.HOTAIR
				&& t.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase)[0];
			Assert.Equal(table.LifeTime + longer.IncreaseDuration, heat.lifeTime);
		}

		[Fact]
		public void Scenario3ClimateSummitOpensInACityAndPassesAsAnEarthActionCuttingItsRegionsCarbonGrowth()
		{
			using TestGame game = Started(EScenarioType.SCENARIO3);
			game.PlayUntil(() => WorldManager.Instance.activeReactionList.Any(r => r.type == WorldReactionType.COP_SCENARIO3));
			// Single also checks that the summit is the only active reaction.
			WorldReactionData summit = WorldManager.Instance.activeReactionList.Single();
			string city = Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_City_" + summit.holdCityId);
			Assert.Contains("The nations meet in " + city + " to cut carbon growth; a treaty is due in 6 months.", game.Show());

			// Once the reaction list empties, the summit has been resolved.
			game.PlayUntil(() => WorldManager.Instance.activeReactionList.Count == 0);
			Assert.Equal(WorldReactionData.ResultType.SUCCESS, summit.result);
			Assert.Equal((1, 0), (WorldManager.Instance.EarthActionTotalTimes, WorldManager.Instance.EarthActionFailTimes));
			// The summit's region gets a carbon reduction of 0.3.
			Assert.Equal(0.3f, WorldManager.Instance.currentWorldReaction.carbonReducePercentDic[summit.reduceCarbonRegionId]);
			// The news ticker has the treaty next.
			Assert.Contains("Climate treaty signed: Asia cuts its emissions", WorldManager.Instance.newsWaitToShowDic.SelectMany(news => news.Value));
		}

		[Fact]
		public void Scenario4LeoRecruitsAFollowerAndABribeTurnsItForItsPrice()
		{
			using TestGame game = Started(EScenarioType.SCENARIO4);
			WorldManager_Scenario4 world = (WorldManager_Scenario4)WorldManager.Instance;
			// A product ability warms the world until Leo comes; he recruits a follower in the city where he worked, who can be bribed once he has left.
			game.Run("click Panel_InGameHUD OnClickAbility", "click Panel_AbilityMap OnSelectAbility AbilityIcon_2101", "click Panel_AbilityMap OnClickActiveButton",
				"click Panel_AbilityMap OnClickClose");
			// An active state of 2 is the state the test waits for before reading the city where
			// Leo is staying.
			game.PlayUntil(() => CharacterManager.Instance.Leo.ActiveState == 2);
			int city = CharacterManager.Instance.Leo.StaySourceId;
			game.Run("click LeoIcon_Scenario4 OnClickShortcut");
			// The follower can only be bribed once it is recorded in that city and Leo has moved
			// elsewhere.
			game.PlayUntil(() => world.PM_LeoFollower_RecordList.Contains(city) && CharacterManager.Instance.Leo.StaySourceId != city);
			Leo_Follower_Type follower = world.PM_LeoFollower_List.Single(list => list.Value.ContainsKey(city)).Key;

			string icon = "LeoFollowerIcon@Follower_" + city + "_Icon";
			string popup = game.Run("click " + icon + " OnClick").Show();
			// The price is read from the popup's text. The test finds the single line with the
			// cost label, trims it, drops the label and parses the rest.
			int price = int.Parse(popup.Split('\n').Single(l => l.Contains("CostText: Cost")).Trim().Substring("CostText: Cost".Length));
			int points = DarkForceManager.Instance.DarkForcePoints;
			game.Run("click " + icon + " OnClickBride");

			Assert.Equal(points - price, DarkForceManager.Instance.DarkForcePoints);
			// A bribe moves the city's entry to the next follower type value.
			Assert.True(world.PM_LeoFollower_List[follower + 1].ContainsKey(city));
			Assert.False(world.PM_LeoFollower_List[follower].ContainsKey(city));
			Assert.Equal(1, world.BribeTimes);
			Assert.Contains("Your bribed follower", game.Show());
		}

		// Scenario 5 is won at its dark force target; it is lost when every region is destroyed, or when the CCS shield completes first.
		[Theory]
		[InlineData("target", "You amassed the dark force you needed: the world is yours to burn.")]
		[InlineData("cities", "Every region is destroyed and there is no one left to pay you.")]
		[InlineData("shield", "Humanity found a way out before you amassed enough dark force.")]
		public void Scenario5IsWonAtTheDarkForceTargetAndLostWhenEveryRegionIsDestroyedOrTheShieldCompletesFirst(string end, string result)
		{
			using TestGame game = Started(EScenarioType.SCENARIO5);
			// The counter starts at 30 points, shown out of the win target.
			Assert.Contains("scenario4CoinNumber: 30/" + Scenes.Scenario5WinDarkForcePoints, game.Show());
			if (end == "target")
			{
				// This adds exactly the gap between the current points and the target.
				DarkForceManager.Instance.IncreaseDFP(Scenes.Scenario5WinDarkForcePoints - 30);
			}
			else if (end == "cities")
			{
				foreach (Assets.Script.Data.SourceNode city in WorldManager.Instance.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values))
				{
					// Every city of every region takes heat wave damage far beyond anything it can
					// hold.
					city.ApplyDisasterDamage(1000000000L, EDisasterType.HOTAIR);
				}
			}
			else
			{
				// Filling one region's research points to the maximum completes the shield.
				WorldManager.Instance.GetRegionDictionary()[1].RegionBioResearchPoints = WorldManager.Instance.MaxBioCCSResearchPoints;
			}
			// Each ending is waited for until the result popup exists.
			game.PlayUntil(() => game.Get<Panel_ResultPopup>() != null);
			Assert.Equal(end == "target", WinLoseManager.Instance.IsWin);
			Assert.Equal(end == "cities", ((WinLoseManager_Scenario5)WinLoseManager.Instance).LoseBecauseDestroyCity);
			// The wait lets the result page show its text.
			game.Run("wait 12");
			Assert.Contains(result, game.Show());
		}

		[Fact]
		public void Scenario5TokensFallOnRandomCandidateBlocks()
		{
			using TestGame game = Started(EScenarioType.SCENARIO5);
			DisasterManager disasters = DisasterManager.Instance;
			game.PlayUntil(() => SequenceManager.Instance.IsDisasterButtonShow);
			// Exactly one token is available at the start.
			Assert.Equal(1, disasters.disasterPointManager.userAvailableDisasterCount);

			game.Run("click UIDisasterCreator OnClickDisasterButton");
			// Pressing the button picks one random candidate block, and the token lands there
			// without being aimed.
			int block = Assert.Single(disasters.GetDisasterCandidateBlocks());
			game.Run("click UIDisasterCreator OnRelease");

			Assert.Equal(block, Assert.Single(disasters.activeDisasterList, d => d.type == EDisasterType.HOTAIR).affectBlock.blockId);
			Assert.Equal(0, disasters.disasterPointManager.userAvailableDisasterCount);
			// Spending the token clears the candidates.
			Assert.Empty(disasters.GetDisasterCandidateBlocks());
		}
	}
}

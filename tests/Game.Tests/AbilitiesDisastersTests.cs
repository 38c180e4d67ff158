using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Scenario 1: the ability map, disaster tokens and launch, disasters running their course, riots, the disaster info.
	public class AbilitiesDisastersTests
	{
		const string Learn = "click Panel_AbilityMap OnClickActiveButton";

		// Scenario 1 started from the title (tutorial done); "wars" buys and equips the power that unlocks riots first.
		static TestGame Started(bool wars = false)
		{
			TestGame game = new TestGame();
			ScenarioManager.Instance.IsTutorialFinished = true;
			game.Run("click Panel_StartMenu OnClickStart", "click Panel_ScenarioSelect OnClickScenario 1", "click Panel_DifficultySelect OnClickDifficuLty EASY");
			if (wars)
			{
				game.Run("click Panel_DisasterPowerSelect OnClickSlot 1", "click InputListener@Icon31 OnPointerClick", "click Panel_SkillMap OnInvest", "click Panel_SkillMap OnEquipt");
			}
			return game.Run("click Panel_DisasterPowerSelect OnClickPlayButton", "wait 8", "click Panel_StartNews OnClickNewsButtonOk", "click Panel_StartNews OnClickNewsButtonOk");
		}

		// Runs the commands, plays until the disaster button shows (the news of turn 6), then aims at the block.
		static TestGame Aiming(int block, bool wars = false, params string[] first)
		{
			TestGame game = Started(wars).Run(first);
			// Waits for GAME_ON as well as the button, so the aiming clicks come while the game is
			// running and not while it is paused.
			game.PlayUntil(() => SequenceManager.Instance.IsDisasterButtonShow && TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_ON);
			// Gives the aim a few frames, so the precast is up before the tests read it.
			return game.Run("click UIDisasterCreator OnClickDisasterButton", "click UIDisasterCreator OnSelectBlock " + block, "frames 30");
		}

		static SourceNode City(int id)
		{
			return WorldManager.Instance.GetSourceNode(id);
		}

		static List<DisasterBase> Disasters(EDisasterType type)
		{
			return DisasterManager.Instance.activeDisasterList.Where(d => d.type == type).ToList();
		}

		// The cities whose icons show the damage a disaster aimed there would do.
		static IEnumerable<string> Precast()
		{
			return UnityEngine.Object.FindObjectsOfType<SourceIcon>().Where(i => i.hp_value_damage.gameObject.activeSelf).Select(i => i.name).OrderBy(n => n);
		}

		// Plays until the condition holds, noting the disasters seen on the way as "TYPE@block".
		static void Watch(TestGame game, HashSet<string> seen, Func<bool> done)
		{
			game.PlayUntil(() =>
			{
				// A set, so a disaster seen on many polls is noted once; only the disasters alive
				// at a poll are noted.
				seen.UnionWith(DisasterManager.Instance.activeDisasterList.Select(d => d.type + "@" + d.affectBlock.blockId));
				return done();
			});
		}

		static DisasterTableStatic Row(EDisasterType type)
		{
			// The stage 1 row of the type; indexing with [0] throws when the table has no such
			// row.
			return StaticDataManager.Instance.Filter<DisasterTableStatic>(r => r.DisasterId == (int)type && r.DisasterStage == 1)[0];
		}

		[Fact]
		public void TheAbilityMapLearnsAnAbilityForItsPointsAndItsRegionEmitsAndPaysFromTheNextTurn()
		{
			using TestGame game = Started();
			game.Run("click Panel_InGameHUD OnClickAbility", "click Panel_AbilityMap OnClickTab 1", "wait 1", "click Panel_AbilityMap OnSelectAbility AbilityIcon_1101");
			Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());
			Assert.Contains("TitleText: Coal Power", game.Show());
			Assert.Contains("CostText: 5", game.Show());
			float pollution = City(101).PollutionPoints;

			game.Run(Learn);
			// 30 points before learning minus Coal Power's cost of 5 (the CostText above).
			Assert.Equal(25, DarkForceManager.Instance.DarkForcePoints);
			Assert.Contains("MediaWarningText: Already invested.", game.Show());
			// Learning changes nothing this turn; the emission starts with the next one.
			Assert.Equal(pollution, City(101).PollutionPoints);

			int turns = TimeManager.Instance.PassTurns;
			game.Run("click Panel_AbilityMap OnClickClose", "wait 1.5");
			Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
			game.PlayUntil(() => TimeManager.Instance.PassTurns > turns);
			// Coal Power: the region's cities emit Health_Point * 0.01 + 4 more; the region pays its 25 points of profit a point a turn.
			Assert.Equal(pollution + City(101).CityHealthPoint * 0.01f + 4, City(101).PollutionPoints, 3);
			Assert.Equal(24, WorldManager.Instance.GetRegionDictionary()[1].GetRegionProfitTotalLeft());
		}

		[Fact]
		public void AnAbilityNeedsItsPrerequisiteAndThePointsAndALearntOneStays()
		{
			using TestGame game = Started();
			Panel_AbilityMap map = game.Run("click Panel_InGameHUD OnClickAbility", "wait 1", "click Panel_AbilityMap OnSelectAbility AbilityIcon_1102").Get<Panel_AbilityMap>();
			Assert.Contains("MediaWarningText: Locked: invest in the ability before it first.", game.Show());
			Assert.False(map.ActiveButton.gameObject.activeSelf);
			// A locked ability is not learnt and costs nothing: the points stay at 30.
			game.Run(Learn);
			Assert.Empty(AbilityManager.Instance.LearntAbilities);
			Assert.Equal(30, DarkForceManager.Instance.DarkForcePoints);

			// Learnt Coal Power unlocks Megacities; the other regions' first abilities leave too few points for it.
			foreach (int id in new[] { 1101, 2101, 3101, 4101 })
			{
				// These four take 20 of the 30 points, so 10 are left when 1102 is selected.
				game.Run("click Panel_AbilityMap OnSelectAbility AbilityIcon_" + id, Learn);
			}
			game.Run("click Panel_AbilityMap OnSelectAbility AbilityIcon_1102");
			Assert.Equal(10, DarkForceManager.Instance.DarkForcePoints);
			Assert.Contains("CostText: " + AbilityManager.Instance.GetCost(1102), game.Show());
			// Too dear: the button shows but cannot be pressed, so the Learn below leaves the 10
			// points.
			Assert.True(AbilityManager.Instance.GetCost(1102) > 10);
			Assert.True(map.ActiveButton.gameObject.activeSelf);
			Assert.False(map.ActiveButton.interactable);
			game.Run(Learn);
			Assert.Equal(10, DarkForceManager.Instance.DarkForcePoints);

			// A learnt ability hides the button: it cannot be unlearnt.
			game.Run("click Panel_AbilityMap OnSelectAbility AbilityIcon_1101", Learn);
			Assert.Contains(1101, AbilityManager.Instance.LearntAbilities);
		}

		[Fact]
		public void TheDisasterButtonAimsWithAPrecastAndReleasesAHeatWaveForAToken()
		{
			// The forest block 2014 would start a wildfire that reaches the cities of its neighbours 2001, 2003 and 3027.
			using TestGame game = Aiming(2014);
			Assert.Contains("[Disaster_Precast]", game.Show());
			Assert.Contains("tokenCount: 1", game.Show());
			// Sorted by Precast, so the order is fixed whatever the order of the icons.
			Assert.Equal(new[] { "City_201_Icon", "City_202_Icon", "City_302_Icon" }, Precast());
			Dictionary<int, Region> regions = WorldManager.Instance.GetRegionDictionary();
			// Read before the release; the check below compares the two gains as a ratio, so it
			// holds for any row values. Region 3 must gain something, or the ratio would divide by
			// zero.
			float[] awareness = { regions[2].GetRegionResearchAwarenessPoints(), regions[3].GetRegionResearchAwarenessPoints() };

			game.Run("click UIDisasterCreator OnRelease");
			Assert.Equal(2014, Disasters(EDisasterType.HOTAIR).Single().affectBlock.blockId);
			// the struck block's continent gains the disaster's local awareness, the others its global one
			float other = regions[3].GetRegionResearchAwarenessPoints() - awareness[1];
			Assert.True(other > 0f);
			Assert.Equal(Row(EDisasterType.HOTAIR).IncreaseAwareness / Row(EDisasterType.HOTAIR).IncreaseAwarenessGlobal, (regions[2].GetRegionResearchAwarenessPoints() - awareness[0]) / other, 3);
			Assert.Contains("tokenCount: 0", game.Show());
			Assert.DoesNotContain("[Disaster_Precast]", game.Show());
			Assert.Empty(Precast());
			Assert.True(DisasterManager.Instance.IsDuringCoolDown);
			// The cool-down started by the release keeps the button from activating.
			game.Run("click UIDisasterCreator OnClickDisasterButton");
			Assert.False(game.Get<UIDisasterCreator>().IsButtonActive());
		}

		[Fact]
		public void TheButtonCancelsRefusesADeadBlockAndWaitsForATokenAndTheCoolDown()
		{
			using TestGame game = Aiming(2001);
			UIDisasterCreator creator = game.Get<UIDisasterCreator>();
			DisasterPointManager gauge = DisasterManager.Instance.disasterPointManager;
			game.Run("click UIDisasterCreator OnClickDisasterButton");
			Assert.False(creator.IsButtonActive());
			Assert.DoesNotContain("[Disaster_Precast]", game.Show());

			// A block whose city is destroyed takes no disaster: the tip shows, the token stays.
			City(201).SetIsDestroyed(true);
			game.Run("click UIDisasterCreator OnClickDisasterButton", "click UIDisasterCreator OnSelectBlock 2001", "click UIDisasterCreator OnRelease");
			// The tip is only shown after one more frame.
			Assert.Contains("Text: No disaster can strike there.", game.Run("frames 1").Show());
			Assert.Equal(1, gauge.userAvailableDisasterCount);
			game.Run("click UIDisasterCreator OnSelectBlock 2014", "click UIDisasterCreator OnRelease");
			Assert.Equal(0, gauge.userAvailableDisasterCount);

			// A token per gauge length (5 in phase 1), the rest fills the gauge; none is used while the button cools down.
			gauge.Increase(7f);
			game.Run("frames 1", "click UIDisasterCreator OnClickDisasterButton");
			Assert.Contains("tokenCount: 1", game.Show());
			Assert.Equal(0.4f, creator.tokenFill.fillAmount, 3);
			Assert.False(creator.IsButtonActive());
			game.PlayUntil(() => !DisasterManager.Instance.IsDuringCoolDown && TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_ON);
			game.Run("click UIDisasterCreator OnClickDisasterButton");
			Assert.True(creator.IsButtonActive());
		}

		[Fact]
		public void AHeatWaveLivesItsTimeHarmsItsCitySetsOffOthersThatSpreadAndEndsTheCity()
		{
			using TestGame game = Aiming(2001);
			Region america = WorldManager.Instance.GetRegionDictionary()[2];
			Landscape land = WorldManager.Instance.GetBlockDictionary()[2001].GetLandscape();
			(float temperature, float awareness, float forest) = (WorldManager.Instance.WorldTemperature, america.GetRegionResearchAwarenessPoints(), land.GetLandscapeWeightByType(ELandscapeType.FOREST));
			game.Run("click UIDisasterCreator OnRelease");
			int turn = TimeManager.Instance.PassTurns;
			// The heat wave and the wildfire it sets off in the forest: their carbon, awareness and landscape change.
			Assert.Single(Disasters(EDisasterType.WILDFIRE));
			GlobalTableStatic global = WorldManager.Instance.GlobalTable;
			float carbon = Row(EDisasterType.HOTAIR).IncreaseCarbon + Row(EDisasterType.WILDFIRE).IncreaseCarbon;
			// The rise is linear in carbon: (MaxTempature - InitialTempature) * carbon /
			// MaxCarbonAmount. Both disasters count, as the wildfire starts with the same release.
			Assert.Equal(temperature + (global.MaxTempature - global.InitialTempature) * carbon / global.MaxCarbonAmount, WorldManager.Instance.WorldTemperature, 4);
			Assert.True(america.GetRegionResearchAwarenessPoints() > awareness);
			// The two disasters together lower the forest weight by 0.4 (0.1 + 0.3).
			Assert.Equal(forest - 0.1f - 0.3f, land.GetLandscapeWeightByType(ELandscapeType.FOREST), 3);

			// Each turn the city loses health; the wildfire spreads to the forests next to it, the riot in the city becomes a war that reaches the linked city 202.
			HashSet<string> seen = new HashSet<string>();
			long health = City(201).CityHealthPoint;
			Watch(game, seen, () => TimeManager.Instance.PassTurns > turn);
			Assert.True(City(201).CityHealthPoint < health);
			Watch(game, seen, () => Disasters(EDisasterType.HOTAIR).Count == 0);
			// The heat wave ends exactly LifeTime turns after the turn of its release.
			Assert.Equal(turn + Row(EDisasterType.HOTAIR).LifeTime, TimeManager.Instance.PassTurns);
			// Superset: these must all have been seen, and other disasters may have been seen too.
			Assert.Superset(new HashSet<string> { "WILDFIRE@2002", "WILDFIRE@2014", "RIOT@2001", "WAR@2001", "WAR@2003" }, seen);

			// At no health the city is destroyed and pays its Destroy_Currency in coins.
			int points = 0;
			game.PlayUntil(() =>
			{
				// Keeps the points of the last poll before the destruction, so the gain below is
				// the destruction payment alone.
				points = City(201).GetIsDestroyed() ? points : DarkForceManager.Instance.DarkForcePoints;
				return City(201).GetIsDestroyed();
			});
			// Gives the HUD time to show the count of cities left.
			game.Run("wait 1.5");
			Assert.Contains("_citiesRemainText: 10", game.Show());
			// The coin value is cast to int before it multiplies DestroyCurrency.
			Assert.Equal(points + City(201).sourceTable.DestroyCurrency * (int)WorldManager.Instance.OneCoinValue, DarkForceManager.Instance.DarkForcePoints);
		}

		// The region's learnt abilities: Disaster_Modify raises the damage there, disaster_affect_ability_list pays for the disasters they name (2102: wildfires).
		[Theory]
		[InlineData(false, 50, 0)]
		[InlineData(true, 60, 8)]
		public void ARegionsAbilitiesRaiseTheDamageAndPayForItsDisasters(bool learnt, int damage, float money)
		{
			using TestGame game = Aiming(2001, false, learnt ? new[] { "click Panel_InGameHUD OnClickAbility", "wait 1", "click Panel_AbilityMap OnSelectAbility AbilityIcon_2101", Learn,
				"click Panel_AbilityMap OnSelectAbility AbilityIcon_2102", Learn, "click Panel_AbilityMap OnClickClose" } : new string[0]);
			// Without the abilities the damage is 50; with 2101 and 2102 learnt it is 60.
			Assert.Equal(damage, DisasterManager.Instance.GetDisasterDamage(EDisasterType.HOTAIR, WorldManager.Instance.GetBlockDictionary()[2001]));
			game.Run("click UIDisasterCreator OnRelease");
			Assert.Single(Disasters(EDisasterType.WILDFIRE));
			Assert.Equal(money, WorldManager.Instance.GetRegionDictionary()[2].GetCurrencyByDisaster());
		}

		// A wildfire spreads to the neighbours whose weight of a landscape it burns (times a random 0.8..1.2) reaches Spread_Threshold, not to dead blocks.
		[Theory]
		[InlineData(0f, false, "2001,2003,3027")]
		[InlineData(0.7f, false, "")]
		[InlineData(0f, true, "2003,3027")]
		public void AWildfireSpreadsToTheNeighboursOverTheThreshold(float threshold, bool cityDestroyed, string blocks)
		{
			using TestGame game = Aiming(2014);
			// Spread_Threshold is changed on the table row before the release. At 0 every
			// neighbour is reached; at 0.7 no neighbour's weight, times the random factor, reaches
			// it.
			Row(EDisasterType.WILDFIRE).SpreadThreshold = threshold;
			if (cityDestroyed)
			{
				// The block of the destroyed city 201, 2001, drops out of the spread.
				City(201).SetIsDestroyed(true);
			}
			game.Run("click UIDisasterCreator OnRelease");
			int turn = TimeManager.Instance.PassTurns;
			HashSet<string> seen = new HashSet<string>();
			Watch(game, seen, () => TimeManager.Instance.PassTurns > turn + 3);
			// Substring(9) cuts off "WILDFIRE@", which is 9 characters; the start block 2014 is
			// left out.
			Assert.Equal(blocks, string.Join(",", seen.Where(d => d.StartsWith("WILDFIRE@") && d != "WILDFIRE@2014").Select(d => d.Substring(9)).OrderBy(b => b)));
		}

		// With the power that unlocks wars, a city whose health falls under Vulnerable_Health_Point shows the riot button: a riot for the RIOT row's Interact_Cost.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ARiotOnAWeakCityCostsTheRiotRowsInteractCost(bool wars)
		{
			using TestGame game = Aiming(2001, wars).Run("click UIDisasterCreator OnRelease");
			game.PlayUntil(() => City(201).CityHealthPoint < City(201).CityVulnerableHealthPoint);
			// The icon shows its button only a frame or two after the health falls.
			game.Run("frames 2");
			Assert.Equal(wars, game.Get<SourceIcon>("City_201_Icon").IsShowDisasterButton);
			if (wars)
			{
				int points = DarkForceManager.Instance.DarkForcePoints, riots = Disasters(EDisasterType.RIOT).Count;
				Assert.Contains("costText: Cost <color=\"#ffffffff\">" + Row(EDisasterType.RIOT).InteractCost + "</color>", game.Show());
				game.Run("click SourceIcon@City_201_Icon OnClickDisasterButton");
				// The riot costs exactly the RIOT row's Interact_Cost, shown in the cost text
				// above.
				Assert.Equal(points - Row(EDisasterType.RIOT).InteractCost, DarkForceManager.Instance.DarkForcePoints);
				Assert.Equal(riots + 1, Disasters(EDisasterType.RIOT).Count);
				Assert.True(City(201).RiotGenerated);
				Assert.False(game.Get<SourceIcon>("City_201_Icon").IsShowDisasterButton);
			}
		}

		[Fact]
		public void TappingADisasterShowsItsInfoAndEnhancingBuysItsLifeTimeIncrease()
		{
			using TestGame game = Aiming(2001).Run("click UIDisasterCreator OnRelease");
			DisasterBase fire = Disasters(EDisasterType.WILDFIRE).Single();
			float life = fire.lifeTime;
			// Tapping the disaster pauses the game while its info is open.
			game.Run("click InputListener@" + fire.name + " OnPointerClick");
			string show = game.Show();
			Assert.Contains("_txtName: Wildfire", show);
			Assert.Contains("_txtLeftTime: " + life + " months left", show);
			Assert.Contains("_txtCostValue: 5", show);
			Assert.Contains("_txtLifeChange: Enhanced: " + life + " → " + (life + 1) + " months", show);
			Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());

			game.Run("click Button@_btnEnhance OnPointerClick");
			// 30 points minus the enhancement cost of 5 shown above.
			Assert.Equal(25, DarkForceManager.Instance.DarkForcePoints);
			Assert.Equal(life + Row(EDisasterType.WILDFIRE).LifeTimeIncrease, fire.lifeTime);
			Assert.DoesNotContain("[InGame_DisasterInfo]", game.Show());
			Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());

			// An enhanced disaster only shows its info.
			game.Run("click InputListener@" + fire.name + " OnPointerClick");
			Assert.Contains("_txtNormalTip: At full strength.", game.Show());
			Assert.DoesNotContain("_txtCostValue", game.Show());
		}

		// A cast disaster, tapped and dragged over the sea, gets a track there and moves along it over the next turns (the tap on the globe
		// closes its info). Saved on pause, it loads with its track drawn under the track root, goes on along it and ends with no error.
		[Fact]
		public void ACastDisasterDraggedOverTheSeaMovesAlongItsTrackThroughContinue()
		{
			using TestGame first = Aiming(2014).Run("click UIDisasterCreator OnRelease");
			DisasterBase heat = Disasters(EDisasterType.HOTAIR).Single();
			// The drag moves the disaster 400 right and 100 down; the tap on the globe closes its
			// info.
			first.Run("click InputListener@" + heat.name + " OnPointerClick", "drag " + heat.name + " 400 -100", "click Earth@Map02_land_14 OnPointerClick");
			List<Vector3> path = UnityEngine.Object.FindObjectsOfType<DisasterTrackLine>().Single(t => t.GetTrackPath().Count > 0).GetTrackPath();
			// The distance left to the end of the track; after two turns it must have shrunk by
			// more than 1.
			float left = Vector3.Distance(heat.transform.position, path.Last());
			int turn = TimeManager.Instance.PassTurns;
			// The pause saves the game that the restarted game loads.
			first.PlayUntil(() => TimeManager.Instance.PassTurns == turn + 2).Run("pause");
			Assert.True(Vector3.Distance(heat.transform.position, path.Last()) < left - 1f);

			using TestGame game = first.Restart().Run("click Panel_StartMenu OnClickLoad", "wait 8");
			DisasterTrackLine track = UnityEngine.Object.FindObjectsOfType<DisasterTrackLine>().Single(t => t.GetTrackPath().Count > 0);
			Assert.Equal(DisasterManager.Instance.DisasterTrackRoot, track.transform.parent);
			// Compared as a tuple, so one assert checks both the length and the end point of the
			// reloaded track.
			Assert.Equal((path.Count, path.Last()), (track.GetTrackPath().Count, track.GetTrackPath().Last()));
			game.PlayUntil(() => Disasters(EDisasterType.HOTAIR).Count == 0);
			Assert.DoesNotContain("Exception", game.Log.ToString());
		}

		// Aiming highlights the live blocks and shows each cluster's icon on its key block (touching blocks of one landscape join, 1001 and 1003).
		[Fact]
		public void AimingHighlightsTheLiveBlocksAndEachClustersIconOnItsKeyBlock()
		{
			using TestGame game = Started();
			Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
			City(201).SetIsDestroyed(true);
			Assert.False(DisasterManager.Instance.ShouldBlockHighlightForDisaster(2001));
			// An unknown block gives false.
			Assert.False(DisasterManager.Instance.ShouldBlockHighlightForDisaster(9999));
			DisasterManager.Instance.HighlightKeyBlock(true);
			// The order matters: the keys and values of one dictionary enumerate in the same
			// order, so the ids must match that order.
			Assert.Equal(blocks.Keys.Where(b => b != 2001), blocks.Values.Where(b => b.IsHighlighted).Select(b => b.blockId));
			Assert.True(blocks[1001].LandscapeIconObj.activeSelf);
			// 1003 joins 1001's cluster, and only the key block shows the cluster's icon.
			Assert.False(blocks[1003].LandscapeIconObj.activeSelf);
			DisasterManager.Instance.HighlightKeyBlock(false);
			Assert.DoesNotContain(blocks.Values, b => b.IsHighlighted);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Script.AI;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// News and hints, world reactions, Leo, statistics (scenario 1).
	public class NewsTests
	{
		// A scenario 1 game on EASY past its start news (tutorial done), with America's product abilities learnt.
		static TestGame Started(params int[] abilities)
		{
			TestGame game = TestGame.Playing().Run("click Panel_InGameHUD OnClickAbility");
			foreach (int id in abilities)
			{
				game.Run("click Panel_AbilityMap OnSelectAbility AbilityIcon_" + id, "click Panel_AbilityMap OnClickActiveButton");
			}
			return game.Run("click Panel_AbilityMap OnClickClose");
		}

		// Plays on (answering the news popups) until the condition holds; the texts `show` printed on the way.
		static string PlayUntil(TestGame game, Func<bool> done, int turns = 80)
		{
			StringBuilder seen = new StringBuilder();
			game.PlayUntil(done, turns * 4, seen);
			return seen.ToString();
		}

		static int Turn { get { return TimeManager.Instance.PassTurns; } }

		static string Text(string key)
		{
			return LocalizationManager.Instance.GetText(key);
		}

		static WorldReactionData Reaction(WorldReactionType type)
		{
			return WorldManager.Instance.activeReactionList.FirstOrDefault(r => r.type == type);
		}

		// The news list's item (it adds one at most every 0.9 s of game time).
		static NewsListItem Item(TestGame game, NewsListType type, int id)
		{
			for (int i = 0; i < 40 && NewsList.Instance.GetNewsListItem(type, id) == null; i++)
			{
				game.Run("frames 3");
			}
			return NewsList.Instance.GetNewsListItem(type, id);
		}

		// The city the camera faces.
		static int Facing()
		{
			Vector3 camera = CameraControl.Instance.cameraContainer.transform.position;
			return Cities().OrderBy(c => Vector3.Angle(c.transform.position, camera)).First().m_sourceId;
		}

		static IEnumerable<SourceNode> Cities()
		{
			return WorldManager.Instance.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values);
		}

		static Region Region(int id)
		{
			return WorldManager.Instance.GetRegionDictionary()[id];
		}

		// The player turns the globe to that place.
		static void Look(TestGame game, GameObject at)
		{
			CameraControl.Instance.SetCameraLookAt(at.transform.position, CameraControl.Instance.MinSize);
			game.Run("wait 5");
		}

		[Fact]
		public void BigNewsStopsTimeUntilOkWhileSmallNewsAndTickerRunOnAndNewsDoNotRepeat()
		{
			using TestGame game = Started(2101);
			game.Run("wait 2.1");
			Assert.Contains("[InGame_NewsHint] Panel_NewsHint_Scenario1\n  TitleText: Business as usual", game.Show());
			Assert.Contains("Text_NewsContent: Industry booms: emissions climb worldwide.", game.Show());
			game.Run("wait 6");
			Assert.Equal((1, TimeManager.EGameState.GAME_PAUSE), (Turn, TimeManager.Instance.GetGameState()));

			game.Run("click Panel_NewsHint_Scenario1 OnClickOk", "frames 2");
			Assert.DoesNotContain("[InGame_NewsHint]", game.Show());
			Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
			PlayUntil(game, () => game.Show().Contains("[InGame_NewsSmall] Panel_NewsSmall\n  TextNewsTitle: Record profits"));
			int turn = Turn;
			game.Run("wait 2.1");
			Assert.Equal(turn + 1, Turn);
			Assert.Contains("[InGame_NewsSmall]", game.Show());

			// Its trigger (game time from 1 on) still holds, but the news does not come again; the conference a news started stays in the
			// news list, whose item turns the camera to it.
			string seen = PlayUntil(game, () => Turn >= 20);
			Assert.DoesNotContain("Business as usual", seen);
			int city = Reaction(WorldReactionType.COP_VOTE).holdCityId;
			NewsListItem item = Item(game, NewsListType.COP, city);
			Assert.Equal("Conference in " + Text("LOC_City_" + city), item.newsText.text);
			item.OnClick();
			game.Run("wait 5");
			Assert.Equal(city, Facing());
		}

		[Fact]
		public void ReactionsStartFromTheNewsShowOnTheMapAndEndWithTheirResults()
		{
			using TestGame game = Started(2101, 2102);
			PlayUntil(game, () => Reaction(WorldReactionType.COP_VOTE) != null);
			WorldReactionData cop = Reaction(WorldReactionType.COP_VOTE);
			string city = Text("LOC_City_" + cop.holdCityId);
			Assert.Contains("Text_NewsContent: " + city + " hosts a climate conference: in 12 months the nations vote to ban Heavy Industry.", game.Show());
			Look(game, WorldManager.Instance.GetSourceNode(cop.holdCityId).gameObject);
			game.Run("click SourceIcon@City_" + cop.holdCityId + "_Icon OnClickCOP");
			Assert.Contains("Text: Climate conference\n    Text: On the agenda: a ban on Heavy Industry\n    Text: " + cop.countdownTurn + " months left\n    Text: THE BAN FAILS", game.Show());

			// Asia taxes its industry, America builds shelters, then demands American Industry.
			// The news list's second item (the conference's is the first) turns the globe to its icon and opens it.
			PlayUntil(game, () => Reaction(WorldReactionType.GOVERNMENT_ACTION) != null);
			Item(game, NewsListType.GA, 1);
			Assert.Contains("  @News_COP_" + cop.holdCityId, game.Show());
			game.Run("click NewsListItem@News_GA_1 OnClick", "wait 5");
			Assert.Contains("@Government_1_Icon", game.Show());
			Assert.Contains("panelContentText: Asia will tax Asian Industry in 8 months.", game.Show());
			string seen = PlayUntil(game, () => Reaction(WorldReactionType.REGION_REQUIREMENT) != null);
			Assert.Contains("TitleText: America builds shelters", seen);
			Assert.Contains(Region(2).sourceNodeDictionary.Values, c => c.IsShelterBuilt || c.ShelterCountDown > 0);
			Assert.Contains("Text_NewsContent: Conference in " + city + " fails", seen);
			Assert.Equal(WorldReactionData.ResultType.FAIL, cop.result);
			Look(game, Region(2).linkPointObject);
			game.Run("click RequirementIcon@Requirement_2_Icon OnClick");
			Assert.Contains("panelContentText: America wants you to invest in American Industry.", game.Show());

			// Investing in what it demands fulfils it: its profit bonus goes to America.
			game.Run("click Panel_InGameHUD OnClickAbility", "click Panel_AbilityMap OnSelectAbility AbilityIcon_2201", "click Panel_AbilityMap OnClickActiveButton",
				"click Panel_AbilityMap OnClickClose");
			WorldReactionData rr = Reaction(WorldReactionType.REGION_REQUIREMENT);
			seen += PlayUntil(game, () => Reaction(WorldReactionType.REGION_REQUIREMENT) == null);
			Assert.Equal(WorldReactionData.ResultType.SUCCESS, rr.result);
			// The ticker shows one news after another: this one is still to come.
			Assert.Contains("Asia drops the carbon tax", WorldManager.Instance.newsWaitToShowDic.SelectMany(n => n.Value));
			Assert.Contains(5, Region(2).comboProfitList);
		}

		// A HIGH news shows as soon as its triggers hold; a MUST news (the small news of turn 4) waits for a turn without HIGH news and
		// SequenceManager.newsIntervalTime turns after the life time of the last MUST or LOW news. A news that may repeat shows again while
		// its triggers hold.
		[Theory]
		[InlineData(2, 0, 1, true)]
		[InlineData(3, 0, 1, false)]
		[InlineData(2, 1, 5, false)]
		public void NewsPriorityHoldsTheOthersBackAndRepeatShowsAgain(int priority, int repeat, int popups, bool smallNews)
		{
			using TestGame game = Started();
			NewsHintStatic first = StaticDataManager.Instance.Get<NewsHintStatic>(1);
			(first.Priority, first.IsRepeat) = (priority, repeat);

			string seen = PlayUntil(game, () => Turn >= 5);
			Assert.Equal(popups, seen.Split("TitleText: Business as usual").Length - 1);
			Assert.Equal(smallNews, seen.Contains("TextNewsTitle: Record profits"));
		}

		// The five trigger fields all have to hold: the conference needs game time 18 and one ability learnt, the ticker's news the ability.
		[Theory]
		[InlineData(new int[0], false)]
		[InlineData(new[] { 2101 }, true)]
		public void NewsNeedAllTheirTriggers(int[] abilities, bool learnt)
		{
			using TestGame game = Started(abilities);
			string seen = PlayUntil(game, () => Turn >= 19);
			Assert.Equal(learnt, Reaction(WorldReactionType.COP_VOTE) != null);
			Assert.Equal(learnt, seen.Contains("Industry booms"));
		}

		// A reaction counts down a turn a period and ends once its countdown passes 0: a vote passes when at least half the regions reach its
		// Complete_Awareness (the conference's ban then bars the group's abilities), a government action when its region does (its tax
		// raises their price).
		[Theory]
		[InlineData(1, 0f, WorldReactionData.ResultType.SUCCESS)]
		[InlineData(1, 30f, WorldReactionData.ResultType.FAIL)]
		[InlineData(2, 0f, WorldReactionData.ResultType.SUCCESS)]
		[InlineData(2, 20f, WorldReactionData.ResultType.FAIL)]
		public void AReactionEndsAfterItsCountdownWithTheResultAwarenessGives(int id, float awareness, WorldReactionData.ResultType result)
		{
			using TestGame game = Started();
			WorldReactionData reaction = new WorldReactionData { holdCityId = 101 };
			reaction.initializeStaticProperty(StaticDataManager.Instance.Get<WorldReactionTableStatic>(id));
			(reaction.completeAwareness, reaction.countdownTurn, reaction.carbonModifier, reaction.awarenessModifier) = (awareness, 1, 0.5f, 2f);
			WorldManager.Instance.activeReactionList.Add(reaction);
			int cost = AbilityManager.Instance.GetCost(1101);

			PlayUntil(game, () => reaction.countdownTurn == 0);
			Assert.Contains(reaction, WorldManager.Instance.activeReactionList);
			PlayUntil(game, () => !WorldManager.Instance.activeReactionList.Contains(reaction));
			Assert.Equal(-1, reaction.countdownTurn);
			Assert.Equal(result, reaction.result);
			bool passed = result == WorldReactionData.ResultType.SUCCESS;
			Assert.Equal(passed && id == 1, AbilityManager.Instance.AbilityDictionary[1101].IsBan);
			Assert.Equal(cost + (passed && id == 2 ? 2 : 0), AbilityManager.Instance.GetCost(1101));
			// A passed reaction's carbon and awareness modifiers each go to their own ability modifier.
			Assert.Equal(passed ? (0.5f, 2f) : (0f, 0f), (AbilityManager.Instance.AbilityDictionary[1101].carbonModify, AbilityManager.Instance.AbilityDictionary[1101].awarenessModify));
		}

		// The news list adds an item at most every 0.9 s of game time, so each comes while its reaction lasts: a game played to its end
		// logs no error.
		[Fact]
		public void ALongGameListsEachReactionWhileItLasts()
		{
			using TestGame game = Started(2101, 2102, 1101, 1102, 3101, 3102, 4101, 4102);
			PlayUntil(game, () => TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END, 120);
			Assert.DoesNotContain("Error:", game.Log.ToString());
		}

		[Fact]
		public void LeoAppearsPastHisTemperatureGetsReadyAndWorksInACity()
		{
			using TestGame game = Started(2101, 2102);
			CharacterLeo leo = CharacterManager.Instance.Leo;
			Assert.Equal(0, leo.ActiveState);
			PlayUntil(game, () => leo.ActiveState == 1);
			Assert.True(WorldManager.Instance.WorldTemperature > CharacterManager.Instance.LeoPhase1Temp);
			string city = Text("LOC_City_" + leo.StaySourceId);
			PlayUntil(game, () => game.Show().Contains("TextHintContent: Leo, the green hero, has appeared in " + city + "."), 2);
			Item(game, NewsListType.LEO, leo.StaySourceId).OnClick();
			game.Run("frames 60", "click LeoIcon OnClick");
			Assert.Contains("panelText: Leo gets ready: he starts work in " + WorldManager.Instance.PM_LeoCurrentDisappearWait + " months.", game.Show());

			// At work he lowers his city's carbon or raises its region's awareness, as his action mode says.
			SourceNode node = WorldManager.Instance.GetSourceNode(leo.StaySourceId);
			float awareness = node.BelongedRegion.GetRegionResearchAwarenessPoints();
			PlayUntil(game, () => leo.ActiveState == 2);
			PlayUntil(game, () => node.BelongedRegion.GetRegionResearchAwarenessPoints() > awareness || node.LeoDecreasePollutionNumber > 0, 4);
			int mode = WorldManager.Instance.PM_LeoActionMode;
			Assert.Equal(mode == 2, node.BelongedRegion.GetRegionResearchAwarenessPoints() > awareness);
			Assert.Equal(mode == 1, node.LeoDecreasePollutionNumber > 0);
			game.Run("click LeoIcon OnClick", "click LeoIcon OnClick");
			Assert.Contains("panelText: Leo " + (mode == 1 ? "plants trees" : "opens people's eyes") + " here: he moves on in", game.Show());
		}

		// When his work ends Leo builds the lab he was building (each lab adds P<game phase>_Per_Budget_Modify to every region's CCS research),
		// moves on to his next city while he has moves left, else leaves and comes back LeoLearnInterval<phase> turns later.
		[Fact]
		public void LeoBuildsALabThatRaisesTheShieldMovesOnThenLeavesAndComesBack()
		{
			using TestGame game = Started();
			(CharacterManager characters, WorldManager world) = (CharacterManager.Instance, WorldManager.Instance);
			CharacterLeo leo = characters.Leo;
			(characters.LeoPhase1Temp, characters.LeoPhase2Temp, characters.LeoLearnInterval2) = (0, 0, 3);
			PlayUntil(game, () => leo.ActiveState == 1);
			int lab = leo.StaySourceId, moves = leo.MovingTimeLeft, turn = Turn;
			(world.PM_LeoActionMode, leo.ActiveState, world.PM_LeoCurrentActionInterval) = (3, 2, 1);
			PlayUntil(game, () => Turn > turn);
			Assert.Equal(new[] { lab }, world.PM_GetLeoLabList());
			Assert.NotEqual(lab, leo.StaySourceId);
			Assert.Equal(moves - 1, leo.MovingTimeLeft);
			PlayUntil(game, () => Turn > turn + 2);
			Assert.Equal(world.GlobalTable.P1PerBudgetModify, world.PM_CCSIncreaseFromLabs);
			Assert.All(world.GetRegionDictionary().Values, r => Assert.Equal(world.GlobalTable.P1PerBudgetModify, r.ccsFromLab));

			(leo.MovingTimeLeft, world.PM_LeoCurrentActionInterval) = (0, 1);
			PlayUntil(game, () => leo.ActiveState == 0);
			int left = Turn;
			Assert.Contains("Leo returns in 3 months", game.Show());
			PlayUntil(game, () => leo.ActiveState == 1);
			Assert.Equal(left + 3, Turn);
		}

		[Fact]
		public void InfoShowsTopNewsGraphsAndTheCityListAndFindsACity()
		{
			using TestGame game = Started(2101);
			PlayUntil(game, () => Reaction(WorldReactionType.COP_VOTE) != null);
			string city = Text("LOC_City_" + Reaction(WorldReactionType.COP_VOTE).holdCityId);
			game.Run("click Panel_InGameHUD OnClickInfo", "frames 2");
			Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());
			string show = game.Show();
			Assert.Contains("[InGame_Info] Panel_Info\n  cityLeftToDestroy: Cities left to destroy\n  cityCount: 2\n  Text: Population\n  CityName: New York", show);
			Assert.Contains("newsTitle: Regional Top news", show);

			// The world tab: its top news, the graphs of the turns so far, the regions' cities.
			game.Run("click Panel_Info OnClickTab 0", "frames 2", "click Panel_SubInfo2 OnClickCarbonEmission");
			show = game.Show();
			Assert.Contains("newsTitle: World Top news\n  Text_blue: Climate conference opens in " + city + "\n  Text: " + TimeManager.Instance.GameTime.ToString("MMM yyyy", CultureInfo.InvariantCulture).ToUpperInvariant(), show);
			Assert.Contains("text_selected: World carbon emission\n  ico_tick: [drawn]", show);
			Assert.Contains("cityCount: 11", show);
			Assert.Equal(Turn + 1, WorldManager.Instance.WorldDataDic.Count);
			Assert.True(WorldManager.Instance.WorldDataDic.Values.Last().tempIncrease > WorldManager.Instance.WorldDataDic.Values.First().tempIncrease);

			// A city card of a region, then "find": the panel closes and the camera turns to the city.
			game.Run("click Panel_Info OnClickTab 2", "frames 2", "click Panel_SubInfo3 OnClickCityCard 1", "click Panel_SubInfo3 OnClickFindCity", "wait 5");
			Assert.DoesNotContain("[InGame_Info]", game.Show());
			Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
			Assert.Equal(202, Facing());
		}
	
		// In scenario 4 a follower's bribe costs the *_Follower_Price of its kind and brideAddOnMoney more for each bribe before it.
		[Fact]
		public void Scenario4BribesCostTheFollowersPriceAndMoreForEachBribeBefore()
		{
			using TestGame game = ScenariosTests.Started(EScenarioType.SCENARIO4);
			WorldManager_Scenario4 world = (WorldManager_Scenario4)WorldManager.Instance;
			world.PM_RecruitFollower(201, Leo_Follower_Type.CARBON_FOLLOWER);
			world.PM_RecruitFollower(202, Leo_Follower_Type.CCS_FOLLOWER);
			int points = DarkForceManager.Instance.DarkForcePoints;
			foreach ((int city, int price) in new[] { (201, world.GlobalTable.CarbonFollowerPrice), (202, world.GlobalTable.CCSFollowerPrice + world.brideAddOnMoney) })
			{
				game.Run("frames 2", "click LeoFollowerIcon@Follower_" + city + "_Icon OnClick");
				Assert.Contains("CostText: Cost" + price, game.Show());
				game.Run("click LeoFollowerIcon@Follower_" + city + "_Icon OnClickBride");
				Assert.Equal(points -= price, DarkForceManager.Instance.DarkForcePoints);
			}
			Assert.True(world.PM_LeoFollower_List[Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED].ContainsKey(202));
		}
	}
}

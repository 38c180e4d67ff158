/*
 * Numbers every kind of tracked analytics record, from run summaries and in-game actions to
 * tutorial steps, purchases, sessions and menu use. Members are laid out in blocks of consecutive
 * values, most opened by a header member on a round number and closed by an end member one past
 * the block's last entry. A few names are aliases sharing another member's value, so values, not
 * names, identify a record type.
 */
namespace DataTrack
{
    public enum EDataTrackType
    {
        /// <summary>
        /// Sits below every block so a record with no type never collides with summary at 0.
        /// </summary>
        NONE = -1,
        // summary
        summary = 0,
        reportId = 1,
        startTime = 2,
        scenarioId = 3,
        difficulty = 4,  
        playCnt =  5,
        gameResult = 6,
        finalCcs = 7,
        finalTempIncrease = 8,
        finalTurns = 9,
        totalTimeInMin = 10,
        leftCityAmount = 11,
        totalProfit = 12,
        leftProfit = 13,
        manualWarCnt = 14,
        totalToken = 15,
        leftTaken = 16,
        totalWildfireCnt = 17,
        manualWildfireCnt = 18,
        /// <summary>
        /// Closes the summary block, whose fields run 1 to 18, so a new field takes 19 only if this
        /// marker moves up past it.
        /// </summary>
        summaryEnd = 19,

        // action
        action = 99,
        actionId = 100,
        selectStartRegion = 101,
        unlockSkill = 102,
        disasterType = 103,
        castDisaster = 104,
        triggerRiot = 105,
        LeoAppear = 106,
        LeoDisappear = 107,
        LeoStartMove = 108,
        LeoBuildLab = 109,
        LeoDestroyLab = 110,
        /// <summary>
        /// Closes the action block, whose entries run 100 to 110.
        /// </summary>
        actionEnd = 111,

        // tutorial
        tutorial = 200,
        TUT_Event_S0_Enter = 201,
        TUT_Script01_01_02_1stIntro = 202,
        TUT_Script01_02_02_2ndIntro = 203,
        TUT_Script02_01_05_EnterSkillPage = 204,
        TUT_Script02_02_05_Click1stSkill = 205,
        TUT_Script02_03_05_ReadIntro = 206,
        TUT_Script02_04_05_Buy1stSkill = 207,
        TUT_Script02_05_05_CloseSkillPage = 208,
        TUT_Script03_01_03_EnterSkillPage = 209,
        TUT_Script03_02_03_Click2ndSkill = 210,
        TUT_Script03_03_03_Buy2ndSkill = 211,
        TUT_Event_S0_Buy3ndSkill = 212,
        TUT_Event_S0_Buy4thSkill = 213,
        TUT_Event_S0_Buy5thSkill = 214,
        TUT_Event_S0_Buy6thSkill = 215,
        TUT_Event_S0_Buy7thSkill = 216,
        TUT_Event_S0_Buy8thSkill = 217,
        TUT_Event_S0_Buy9thSkill = 218,
        TUT_Event_S0_Buy10thSkill = 219,
        TUT_Event_S0_EnterP2 = 220,
        TUT_Script03_01_02_ReadP2News = 221,
        TUT_Script03_02_02_ReadP2Devil = 222,
        TUT_Script04_01_04_ClickDisaster = 223,
        TUT_Script04_02_04_SeeHighlight = 224,
        TUT_Script04_03_04_ShowPreCast = 225,
        TUT_Script04_04_04_Cast1stDisaster = 226,
        TUT_Script05_01_02_ReadCCPNews = 227,
        TUT_Script05_02_02_ReadCCPDevil = 228,
        TUT_Event_S0_Buy1stMedia = 229,
        TUT_Event_S0_EnterP3 = 230,
        TUT_Event_S0_ReadSealevelNews = 231,
        TUT_Event_S0_Player1stClickDisaster = 232,
        TUT_Event_S0_CastOnBlock = 233,
        TUT_Event_S0_DestroyCity101 = 234,
        TUT_Event_S0_DestroyCity102 = 235,
        TUT_Event_S0_DestroyCity103 = 236,
        TUT_Event_S0_DestroyCity104 = 237,
        TUT_Event_S0_DestroyCity105 = 238,
        TUT_Event_S0_Win = 239,
        TUT_Event_S0_Lose = 240,
        TUT_Event_S0_FinishScenario = 241,
        //新增
        Tutorial_Step_ID = 242,
        /// <summary>
        /// Stays at 243 so Tutorial_Step_ID at 242 still falls inside the tutorial block that
        /// starts at 200.
        /// </summary>
        tutorialEnd = 243,

        // game
        gameTurnNumber = 301,
        
        // IAP
        IAPStart = 1000,
        IAPRecord = 1001,
        IAPConsume = 1002,
        IAPEnd = 1003,

        // achievement
        Achievement = 1100,
        achievements = 1101,
        AchievementEnd = 1102,

        // hardCurrency
        HardCurrency = 1200,
        hardCurrencies = 1201,
        HardCurrencyEnd = 1202,

        // rating
        Rating = 1300,
        ratingStars = 1301,
        ratingEmailReview = 1302,
        ratingAppStoreReview = 1303,
        RatingEnd = 1304,

        // scenarioCurrency
        ScenarioCurrency = 1400,
        scenarioCurrencySpent = 1401,
        scenarioCurrencyGain = 1402,
        ScenarioCurrencyEnd = 1403,

        // startNewScenario
        StartNewScenario = 1500,
        startNewScenario_1 = 1501,
        startNewScenario_2 = 1502,
        startNewScenario_3 = 1503,
        startNewScenario_4 = 1504,
        startNewScenario_5 = 1505,
        startNewScenario_6 = 1506,
        startNewScenario_7 = 1507,
        StartNewScenarioEnd = 1508,


        // facebook
        FacebookAction = 1600,
        FacebookLogin = 1601,
        FacebookLogout = 1602,
        FacebookShare = 1603,
        FacebookEnd = 1604,

        // session
        Session = 1700,
        StartSession = 1701,
        EndSession = 1702,
        GameSessionId = 1703,
        SessionEnd = 1704,

        // deubg
        Debugging = 1800,
        /// <summary>
        /// The Debugging block opened at 1800 has no end until DebuggingEnd at 2101, so the
        /// scenario flow, difficulty, settings and DebugFacebook values all fall inside its range.
        /// </summary>
        GeneralLog = 1801,
        Sound = 1802,
        DeviceInfo = 1803,

        // scenario game flow
        ScenarioBeging_Game_Flow = 1900,
        Scenario1_Game_Flow = 1901,
        Scenario2_Game_Flow = 1902,
        Scenario3_Game_Flow = 1903,
        Scenario4_Game_Flow = 1904,
        Scenario5_Game_Flow = 1905,
        /// <summary>
        /// DT_1900 and ScenarioMission_1 both equal 1900, so parsing either name yields
        /// ScenarioBeging_Game_Flow's value, and Enum.ToString on 1900 may return any of the three
        /// names.
        /// </summary>
        DT_1900 = ScenarioBeging_Game_Flow,
        ScenarioMission_1 = ScenarioBeging_Game_Flow,

        // ScenarioDifficulty
        ScenarioDifficulty = 1906,
        ScenarioEvent = 1907,

        // game setting
        LoadingScene = 2000,
        ChangingLanguage = 2001,


        // debugFacebook
        DebugFacebook = 2100,
        DebuggingEnd = 2101,

        // userId
        userId = 2200,

        // mainmenu
        MainMenu = 2300,
        NewGame = 2301,
        LoadGame = 2302,
        Graphic_Option = 2303,
        Facebook = 2304,
        GameCenter = 2305,
        GooglePlay = 2306,
        Shop = 2307,
        Help = 2308,
        Result = 2309,

        //能力系統
        EmpowerSystem = 2400, //能力系統

        //解鎖抉擇
        Scenario_Unlock_Slot = 2401, // scenario循序解鎖
        /// <summary>
        /// The unlock and purchase records share the 2400 range with EmpowerSystem, which has no
        /// end marker.
        /// </summary>
        Purchase_Unlock_Slot = 2402, // 錯視石解鎖
        Ability_Purchase = 2403, // 購買技能 - 購買當下減紅星
        Ability_UnLockAll = 2404, // 購買技能 - 全解鎖
        Slot1 = 2405, //搶險對策
        Slot2 = 2406, //環保科技
        Slot3 = 2407, //邊緣之星
        Slot4 = 2408, //乾枯競速
        Slot5 = 2409, //捨死取義
        /// <summary>
        /// An alias of Slot1 at 2405, so both names denote one record type.
        /// </summary>
        slot_skillName_1 = Slot1,

        /// <summary>
        /// Opens a new block at 2500 with no end marker; Objective_Title follows at 2501.
        /// </summary>
        Objective = 2500,
        Objective_Title = 2501,
    }
}

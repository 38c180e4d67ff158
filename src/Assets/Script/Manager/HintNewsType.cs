/*
 * Declares the kinds of in-game hint and news as integer codes grouped into numeric bands.
 * Disasters use the 300s, regions the 400s, abilities the 500s, and later hundreds and thousands
 * cover tokens, world temperature, game time, pollution, shields, LEO, regions, resources and
 * population.
 */
namespace Assets.Script.Manager
{
    /// <summary>
    /// Every value is set explicitly, so inserting or reordering members never shifts an existing
    /// number, but renumbering one changes the integer any stored or compared value carries.
    /// </summary>
    public enum HintNewsType
    {
        /// <summary>
        /// NONE is 0, which makes it the value of default(HintNewsType) and of any uninitialized
        /// field of this type.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// At 300, DISASTER_MIN lies below every other member of the 3xx band.
        /// </summary>
        DISASTER_MIN = 300,

        /// <summary>
        /// 災害降臨
        /// </summary>
        DISASTER_HAPPEN = 301,

        /// <summary>
        /// 災害結束
        /// </summary>
        DISASTER_END = 302,

        /// <summary>
        /// 整區都在封鎖區
        /// </summary>
        DISASTER_AFFECT_BLOCK = 320,

        /// <summary>
        /// 災難對一般區域造成破壞
        /// </summary>
        DISASTER_DAMAGE = 311,

        /// <summary>
        /// 冰川融化
        /// </summary>
        DISASTER_GREENLAND_DESTROY = 331,

        /// <summary>
        /// 海平面上升
        /// </summary>
        DISASTER_ANTARCTICA_DESTROY = 332,

        /// <summary>
        /// Declaration order does not affect values here: 399 comes before 398, just as
        /// DISASTER_DAMAGE (311) is listed after 320.
        /// </summary>
        DISASTER_COUNT = 399,
        DISASTER_COUNT_SPECIFIC = 398,

        /// <summary>
        /// REGION_MIN is 401, and the named region hints follow at 402 to 404.
        /// </summary>
        REGION_MIN = 401,

        /// <summary>
        /// 你的區域目前影響多大要點提高CCS防護盾 R140
        /// </summary>
        REGION_FIRST_AFFECTED = 402,

        /// <summary>
        /// 你的區域目前影響多大要點提高CCS防護盾 R140
        /// </summary>
        REGION_DESTROYED = 403,

        /// <summary>
        /// 你的區域目前影響多大要點提高CCS防護盾 R140
        /// </summary>
        REGION_HALF_KILL = 404,
        /// <summary>
        /// 學習新的能力
        /// </summary>
        LEARN_ABILITY = 500,

        /// <summary>
        /// The last digit matches the ability number in each name, as it does for
        /// LAST_LEARN_ABILITY1_AFTER to LAST_LEARN_ABILITY3_AFTER at 1201 to 1203.
        /// </summary>
        ABILITY1_LESS = 501,
        ABILITY2_LESS = 502,
        ABILITY3_LESS = 503,
        INVEST_REGION_COUNT = 531,

        LINK_LINE_COUNT = 541,
        LINK_LINE_BONUS_COUNT = 542,

        /// <summary>
        /// ABILITY_COUNT takes 599, and its MORE and LESS variants sit just below at 597 and 598.
        /// </summary>
        ABILITY_COUNT = 599,
        ABILITY_COUNT_MORE = 597,
        ABILITY_COUNT_LESS = 598,

        //持有XXX災難代幣數量
        DISASTER_TOKEN_AMOUNT = 701,

        // World
        //氣溫上升速度快
        WORLD_TEMP_MIN = 800,

        //氣溫上升速度 XXX度  升/快
        WORLD_TEMP_ABOVE = 801,

        //氣溫上升速度 XXX度  穩/慢
        WORLD_TEMP_BELOW = 802,

        GAME_TIME_MIN = 900,
        GAME_TIME_BEFORE = 901,
        GAME_TIME_AFTER = 902,

        GAME_STAGE = 1101,

        //學習新的能力後XX回合
        LAST_LEARN_ABILITY_AFTER = 1200,

        LAST_LEARN_ABILITY1_AFTER = 1201,
        LAST_LEARN_ABILITY2_AFTER = 1202,
        LAST_LEARN_ABILITY3_AFTER = 1203,

        //最後施放災難代幣後XX回合
        LAST_RELEASE_DISASTER_AFTER = 1204,

        // 污染
        //累積污染量至500(自動滾動累加數字UI) -
        POLLUTE_ADDUP_VALUE_MIN = 1300,

        //目前累積污染量高於250,那要快點阻止污染
        POLLUTE_VALUE_ABOVE = 1301,

        //目前累積污染量 要多碳排放才能進入瀕臨毀滅階段
        POLLUTE_VALUE_BELOW = 1302,

        // 碳防護盾
        //當前碳防護盾XX % / 碳防護盾接近毀滅
        BIO_CCS_ABOVE = 1401,

        //當前碳防護盾XX % / 碳防護盾接近毀滅
        BIO_CCS_BELOW = 1402,

        //輿論str200 / 輿論str99
        AWARENESS_ABOVE = 1403,

        //輿論str200 / 輿論str99
        AWARENESS_BELOW = 1404,

        // LEO
        LEO_BE_WEAKED = 1501,

        // 地區毀滅
        //地區1的城市淪陷
        REGION_1_ALIVE_CITY_MORE_THAN = 1601,

        //地區2的城市淪陷
        REGION_2_ALIVE_CITY_MORE_THAN = 1602,
        /// <summary>
        /// The last digit equals the region number, so regions 1 to 6 map to 1601 to 1606.
        /// </summary>
        REGION_3_ALIVE_CITY_MORE_THAN = 1603,
        REGION_4_ALIVE_CITY_MORE_THAN = 1604,
        REGION_5_ALIVE_CITY_MORE_THAN = 1605,
        REGION_6_ALIVE_CITY_MORE_THAN = 1606,

        /// <summary>
        /// The LEO event kinds fill 1700 to 1706 consecutively, and the follower kinds start
        /// separately at 1760.
        /// </summary>
        LEO_PREPARE = 1700,
        LEO_APPEAR = 1701,
        LEO_TRAVEL = 1702,
        LEO_CITY_BE_ATTACKED = 1703,
        LEO_CITY_BE_DESTROYED = 1704,
        LEO_CITY_BUILD_LAB = 1705,
        LEO_REBIRTH = 1706,

        LEO_FOLLOWER_COUNT = 1760,
        LEO_FOLLOWER_CREATE = 1761,

        //施放災難有新按鈕
        DISASTER_BUTTON_FULL = 1801,

        //遊戲中累積沽囊
        PLAYER_TRAVEL_COUNT = 1901,

        // 碳泡泡產生
        CARBON_BUBLE_GENERATE = 2003,

        // 產出幣產生
        PROFIT_COIN_GENERATE = 2004,


        // 關於CCP, Govt, CR
        ACTIVE_COP = 2101,
        ACTIVE_GOV_ACT = 2102,
        ACTIVE_REGION_REQ = 2103,

        /// <summary>
        /// From here on the codes are five-digit values, from 10150 up to 30000.
        /// </summary>
        POLLUTE_ABOVE_50 = 10150,
        POLLUTE_BELOW_50 = 10250,
        
        REGION_POPULATION_ABOVE_50 = 20150,
        REGION_POPULATION_BELOW_50 = 20250,
        /// <summary>
        /// The EQUAL_ZERO members take 20999 and 21999, the top of the region and city population
        /// thousands.
        /// </summary>
        REGION_POPULATION_EQUAL_ZERO = 20999,

        CITY_POPULATION_ABOVE_50 = 21150,
        CITY_POPULATION_BELOW_50 = 21250,
        CITY_POPULATION_EQUAL_ZERO = 21999,

        DISASTER_COUNT_ABOVE_FAMINE = 23001,
        DISASTER_COUNT_ABOVE_PLAGUE = 23002,
        DISASTER_COUNT_ABOVE_RIOT = 23003,
        DISASTER_COUNT_ABOVE_WILDFIRE = 23004,
        DISASTER_COUNT_ABOVE_FLOOD = 23005,

        DISASTER_DAMAGE_REGION = 24000,
        
        /// <summary>
        /// NEWS_POP_TIME_PAST, at 30000, is the largest value in the enum.
        /// </summary>
        NEWS_POP_TIME_PAST = 30000,
    }
}

/*
 * Localization categories for news and event texts, grouped by comments into government action,
 * COP, Leo, RR and follower sets. Every member has an explicit value from 1 to 31 with no gaps,
 * and LocTypeStruct pairs each one with a string id. A new entry at 32 leaves every existing
 * number as it is.
 */
namespace Assets.Script.UI
{
    public enum ELocType
    {
        NONE = 0,

        // GA
        LOCAL_NEEDS_EVENT = 1,
        LOCAL_NEEDS_EVENT_SHORT = 2,
        POLICY_REDUCE_CARBON = 3,
        POLICY_ADD_TAX = 4,
        POLICY_BAN = 5,
        POLICY_FINE_MONEY = 6,

        // COP
        COP_VOTE_YES = 7,
        COP_VOTE_NO = 8,

        // Leo
        LEO_BUILDING_LAB = 9,
        LEO_CLEANING_CARBON = 10,
        LEO_RISING_AWARENESS = 11,

        // RR
        CITY_DESTROYED = 12,
        REGION_DESTROYED = 13,
        CCS_START = 14,
        COP_OPEN = 15,
        COP_RESULT_PASS = 16,
        COP_RESULT_NOT_PASS = 17,
        COP_RESULT_CITY_DIE = 18,
        PHASE_CHANGE = 19,
        SLR_P3 = 20,
        SLR_P4 = 21,
        FOUNDATION_APPEAR = 22,
        FOUNDATION_DISAPPEAR = 23,
        COP_RESTRICT = 24,
        COP_BAN = 25,
        SHELTER = 26,

        // Leo Follower
        RECRUIT_FOLLOWER = 27,
        HELP_FOLLOWER = 28,
        BLOCK_FOLLOWER = 29,

        /// <summary>
        /// These two split one COP scenario-two topic into a regional entry at 30 and a global
        /// entry at 31.
        /// </summary>
        COP_SCENARIO2_REGION = 30,  // COP_SCENARIO2抵制設施報冊區域
        COP_SCENARIO2_WORLD = 31,   // COP_SCENARIO2抵制設施報冊全球
    }
}

/*
 * Tutorial layouts numbered from FOG at 1 to EXPLORE at 18, so the default 0 names no layout.
 * Names shared with TutorialType carry different numbers: LEO_APPEAR is 11 here and 106 there.
 */
namespace Assets.Script.UI
{
    public enum TutorialLayoutType
    {
        FOG = 1,
        BUBBLE,
        CCS,
        DISASTER,
        CCS_REDUCE_1,
        CCS_REDUCE_2,
        MONEY_RETURN,
        AUTO_DISASTER,
        REGION_REQUIREMENT_APPEAR,
        GOVERNMENT_ACTION_APPEAR,
        LEO_APPEAR,
        LEO_RUMOR,
        LEO_BUILD_LAB,
        LEO_FOLLOWER_CREATE,
        COP_APPEAR,
        LOSE_CONDITION,
        CONSUME_INVENTORY,
        EXPLORE
    }
}

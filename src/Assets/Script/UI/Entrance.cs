/*
 * Entry points where SCENARIO1 to SCENARIO7 take the values 1 to 7, the same as in EScenarioType.
 * POWER_SELECT follows at 8.
 */
using Assets.Script.Manager.General;

namespace Assets.Script.UI
{
    public enum Entrance
    {
        NONE = -1,
        SHOP_BUTTON,

        // below are scenario type!
        SCENARIO1,
        SCENARIO2,
        SCENARIO3,
        SCENARIO4,
        SCENARIO5,
        SCENARIO6,
        SCENARIO7,

        POWER_SELECT,
        ABILITY_SELECT,
    }
}

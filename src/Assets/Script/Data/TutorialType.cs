/*
 * Names tutorial steps. The early steps take implicit values 0 to 9, and the later ones take
 * explicit codes from 100, plus 400 and 500. SUM follows LEO_FOLLOWER_CREATE, so it equals 501,
 * not a count of members.
 */
namespace Assets.Script.Data
{
    public enum TutorialType
    {
        NONE = 0,
        LEARN_ABILITY,
        COIN_FIRST_APPEAR,
        BUBBLE_FIRST_APPEAR,// 技能區塊高亮
        CCS_FIRST_APPEAR,//碳防護盾高亮
        FOG_FIRST_APPEAR,//戰爭迷霧教學
        REDUCE_CCS,//降低碳防護盾
        BUBBLE_PHASE_CHANGE, // P1轉P2, P2轉P3 t2
        DISASTER_OPERATION_TUTORIAL,//災害操作教學
        MONEY_RETURN,//災害返金教學
        ICEMELT_GREENLAND = 100,
        ICELMELT_SOUTHPOLE = 101,
        SHOW_DISASTER_BUTTON = 102,//降低碳防護盾施放災害
        COP_APPEAR = 103,
        GOVERNMENT_ACTION_APPEAR = 104,
        REGION_REQUIREMENT_APPEAR = 105,
        LEO_APPEAR = 106,
        LEO_RUMOR = 107,
        LEO_BUILD_LAB = 108,
        DISASTER_BUTTON_ENOUGH = 109,
        DISASTER_BUTTON_SECOND_IN_OCCUPIED_TERRITORY = 110,
        DISASTER_BUTTON_FIRST_RELEASED = 111,
        /// <summary>
        /// These aliases share values 4 and 102 with earlier members, so Enum.GetName or ToString
        /// on those values may return either name.
        /// </summary>
        UNLOCK_CCS = CCS_FIRST_APPEAR,
        DISASTER_BUTTON_FIRST_IN_FULL = SHOW_DISASTER_BUTTON,
        AUTO_DISASTER = 400, //自動災害
        LEO_FOLLOWER_CREATE = 500,
        SUM
    }
}

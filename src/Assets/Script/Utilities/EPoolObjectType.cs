/*
 * Keys for object-pool entries: coins, one effect per disaster type, spread effects, darkforce
 * points, coin-collect effects and a CO2 bubble. Values are implicit, starting with COIN at 0, so
 * inserting a member shifts every value after it.
 */
using System;

namespace Assets.Script.Utilities
{
    /// <summary>
    /// 物件池中的Rule
    /// </summary>
    [Serializable]
    public enum EPoolObjectType
    {
        COIN,
        DISASTER_POINT,
        /// <summary>
        /// DISASTER_HURRICANE through DISASTER_ICEMELT follow EDisasterType order, each one higher
        /// than that disaster's value. FLOOD is 8 there and DISASTER_FLOOD is 9 here, and ICEMELT
        /// sits in the position of SEALEVELRISING.
        /// </summary>
        DISASTER_HURRICANE,
        DISASTER_TSUNAMI,
        DISASTER_FAMINE,
        DISASTER_RIOT,
        DISASTER_EXTREMEHOT,
        DISASTER_HOTAIR,
        DISASTER_WAR,
        DISASTER_FLOOD,
        DISASTER_WILDFIRE,
        DISASTER_SANDSTORM,
        DISASTER_PESTILENCE,
        DISASTER_DROUGHT,
        DISASTER_DEBRISFLOW,
        DISASTER_ICEMELT, //海平面上升
        VFX_CITY_DESTROY,
        DARKFORCE_POINT,
        COMBO_COIN,
        DISASTER_BG,
        DISASTER_HIT,
        DARKFORCE_POINT_SCENARIO_2,
        MONEY_PACK_RING_VFX,
        DARKFORCE_POINT_NEW,
        DARKFORCE_POINT_SCENARIO_2_HUD_NEW,
        DARKFORCE_POINT_SCENARIO_2_NEW,
        DISASTER_SPREAD_WILDFIRE,
        DISASTER_SPREAD_FLOOD,
        DISASTER_SPREAD_PESTILENCE,
        DISASTER_SPREAD_SANDSTORM,

        COIN_COLLECT_NORMAL,
        COIN_COLLECT_COMBO,
        COIN_COLLECT_RED,

        CO2_BUBBLE,
    }
}

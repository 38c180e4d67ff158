/*
 * Sound effect kinds, with NONE at 0 as the default value.
 */
namespace Assets.Script.Data
{
    public enum ESFXType
    {
        NONE,
        COIN,
        COIN_IN,
        CARBON,
        CARBON_IN
    }
}

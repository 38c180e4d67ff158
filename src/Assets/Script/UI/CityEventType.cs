/*
 * City event kinds. Each role has an odd value with its _CORRUPT form right after it, for example
 * SCIENTIST at 5 and SCIENTIST_CORRUPT at 6. LAB, COP, SHELTER and LEO follow.
 */
namespace Assets.Script.UI
{
    public enum CityEventType
    {
        NONE = 0,
        ENGINEER,
        ENGINEER_CORRUPT,
        CELEBRITY,
        CELEBRITY_CORRUPT,
        SCIENTIST,
        SCIENTIST_CORRUPT,
        POLITITION,
        POLITITION_CORRUPT,
        LAB,
        COP,
        SHELTER,
        LEO,
    }
}

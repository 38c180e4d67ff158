/*
 * Highlight color keys: five development levels from developed to underdeveloped, then HOT and
 * COLD.
 */
namespace Assets.Script.Manager
{
    public enum EHighlightColor
    {
        DEVELOPED,
        DEVELOPED_DEVELOPING,
        DEVELOPING,
        DEVELOPING_UNDERDEVELPED,
        UNDERDEVELPED,
        HOT,
        COLD,
    }
}

/*
 * Description popup layouts; NONE is -1, so WITH_BUTTON is 0.
 */
namespace Assets.Script.UI
{
    public enum EDescriptionType
    {
        NONE = -1,
        WITH_BUTTON,
        WITHOUT_BUTTON,
        WITHOUT_BUTTON_BAR,
        CITYINFO_DIALOGUE,
        COPINFO_DIALOGUE,
    }
}

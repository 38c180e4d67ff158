/*
 * Display states of a skill icon; NORMAL is 0 and so is the default.
 */
namespace Assets.Script.UI
{
    public enum ESkillIconStatus
    {
        NORMAL,
        AVAILABLE,
        DISABLED,
    }
}

/*
 * Difficulty levels, with NONE at 0 as the unset default.
 */
namespace Assets.Script.Manager
{
    public enum GameDifficulty
    {
        NONE,
        EASY,
        NORMAL,
        HARD
    }
}

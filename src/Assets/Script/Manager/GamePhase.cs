/*
 * Game phases where each PhaseN has the value N and NONE is 0.
 */
namespace Assets.Script.Manager
{
    public enum GamePhase
    {
        NONE = 0,
        Phase1,
        Phase2,
        Phase3,
        Phase4,
    }
}

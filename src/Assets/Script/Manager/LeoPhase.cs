/*
 * Leo phases phase0 to phase3 take the values 0 to 3, so the default is phase0.
 */
namespace Assets.Script.Manager
{
    public enum LeoPhase
    {
        phase0,
        phase1,
        phase2,
        phase3
    }
}

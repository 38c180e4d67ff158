/*
 * Contract for objects that emit pollution by numbered level. Each level can be started, stopped,
 * paused and resumed, and there are variants that act on all levels at once. Leo has its own pause
 * calls, and there is a per-update step, a level query, a restore after deserialization and a show
 * or hide switch.
 */
namespace Assets.Script.Data
{
    public interface IPollutionBehaviour
    {
        void StartEmitPollution(int level);
        void StopEmitPollution(int level);
        void StopAllEmitPollution();
        void ResetEmitPollution();
        void PauseEmitPollution(int level);
        void ResumeEmitPollution(int level);
        void PauseAllEmitPollution();
        void ResumeAllEmitPollution();
        void PauseEmitPollutionForLeo(int level);
        void PauseAllEmitPollutionForLeo();
        void UpdateEmitPollution();
        int GetPollutionLevel();
        void SetPollutionFromDeserialze();
        void ShowHideAllPollution(bool isShow);
    }
}

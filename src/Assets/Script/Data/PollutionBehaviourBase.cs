/*
 * Base pollution-effect state for one region or source, tracking two levels of emission. Start and
 * Stop only set the per-level flags that GetPollutionLevel reads. Pause, resume, clear and
 * show/hide act on the level one and level two GameObjects, which this class never creates and
 * which subclasses assign. Loops over levels use EPollutionLevel.LEVEL_SUM as an exclusive bound.
 * ResetEmitPollution goes through the virtual StopAllEmitPollution, so a subclass override of
 * StopEmitPollution runs for each level.
 */
using Assets.Script.Manager;
using UnityEngine;
namespace Assets.Script.Data
{

    public class PollutionBehaviourBase : IPollutionBehaviour
    {
        /// <summary>
        /// LEVEL_ONE and LEVEL_TWO are the actual levels. LEVEL_SUM is one past the highest and
        /// serves only as a loop bound.
        /// </summary>
        public enum EPollutionLevel
        {
            LEVEL_ONE = 1,
            LEVEL_TWO = 2,
            LEVEL_SUM = 3
        }

        protected int regionId;
        protected int sourceId;

        protected bool isPollutionLvTwoCreated;
        protected bool isPollutionLvOneCreated;
        protected GameObject PollutionLvTwoObject;
        protected GameObject PollutionLvOneObject;

        protected float basicEmissionRateLvTwo;
        protected float basicEmissionRateLvOne;
        protected float basicLifeTimeLv2;
        protected float basicLifeTimeLv1;
        protected float basicSizeLv2;
        protected float basicSizeLv1;

        /// <summary>
        /// Starts with no IDs (-1), no active levels and no effect objects.
        /// </summary>
        public PollutionBehaviourBase()
        {
            regionId = -1;
            sourceId = -1;
            isPollutionLvTwoCreated = false;
            isPollutionLvOneCreated = false;
            PollutionLvTwoObject = null;
            PollutionLvOneObject = null;

            basicEmissionRateLvTwo = 0.0f;
            basicEmissionRateLvOne = 0.0f;
            basicLifeTimeLv2 = 0.0f;
            basicLifeTimeLv1 = 0.0f;
            basicSizeLv2 = 0.0f;
            basicSizeLv1 = 0.0f;
        }

        public virtual void ResetEmitPollution()
        {
            StopAllEmitPollution();
        }

        /// <summary>
        /// Levels other than 1 and 2 are ignored. Only the flag changes here; building the visual
        /// effect is left to overrides.
        /// </summary>
        public virtual void StartEmitPollution(int level)
        {
            if (level == (int)EPollutionLevel.LEVEL_TWO)
            {
                isPollutionLvTwoCreated = true;
            }
            else if (level == (int)EPollutionLevel.LEVEL_ONE)
            {
                isPollutionLvOneCreated = true;
            }
        }

        public virtual void StopEmitPollution(int level)
        {
            if (level == (int)EPollutionLevel.LEVEL_TWO)
            {
                isPollutionLvTwoCreated = false;
            }
            else if (level == (int)EPollutionLevel.LEVEL_ONE)
            {
                isPollutionLvOneCreated = false;
            }
        }

        /// <summary>
        /// Walks levels 0, 1 and 2. Level 0 matches neither branch, so in effect level one and
        /// level two are stopped, each through the virtual StopEmitPollution.
        /// </summary>
        public virtual void StopAllEmitPollution()
        {
            for (int level = 0;
                level < (int)EPollutionLevel.LEVEL_SUM;
                level++)
            {
                StopEmitPollution(level);
            }
        }

        public virtual void UpdateEmitPollution() { }

        /// <summary>
        /// Returns the highest flagged level: 2 if level two is on (even when level one is too),
        /// otherwise 1 if level one is on, otherwise 0.
        /// </summary>
        public virtual int GetPollutionLevel()
        {
            int level = 0;
            if (isPollutionLvTwoCreated)
            {
                level = (int)EPollutionLevel.LEVEL_TWO;
            }
            else if (isPollutionLvOneCreated)
            {
                level = (int)EPollutionLevel.LEVEL_ONE;
            }
            return level;
        }

        /// <summary>
        /// Pauses the ParticleSystem on the level's object, keeping its current particles frozen in
        /// place. If the level is unknown or its object is null, it only logs a warning.
        /// </summary>
        public virtual void PauseEmitPollution(int level)
        {
            if (level == (int)EPollutionLevel.LEVEL_TWO
                && PollutionLvTwoObject != null)
            {
                PollutionLvTwoObject.GetComponent<ParticleSystem>().Pause();
            }
            else if (level == (int)EPollutionLevel.LEVEL_ONE
                && PollutionLvOneObject != null)
            {
                PollutionLvOneObject.GetComponent<ParticleSystem>().Pause();
            }
            else
            {
                Debug.LogWarning(
                    "Unexpected pollution level(PauseEmitPollution)!");
                return;
            }
        }

        /// <summary>
        /// Visits levels 1 and 2, so each level without an object produces one warning.
        /// </summary>
        public virtual void PauseAllEmitPollution()
        {
            for (int level = (int)EPollutionLevel.LEVEL_ONE;
                level < (int)EPollutionLevel.LEVEL_SUM;
                level++)
            {
                PauseEmitPollution(level);
            }
        }

        /// <summary>
        /// Restarts playback of the level's ParticleSystem, with the same fall-through to a warning
        /// as PauseEmitPollution.
        /// </summary>
        public virtual void ResumeEmitPollution(int level)
        {
            if (level == (int)EPollutionLevel.LEVEL_TWO
                && PollutionLvTwoObject != null)
            {
                PollutionLvTwoObject.GetComponent<ParticleSystem>().Play();
                Debug.Log("Play partilce 2: {0}" + sourceId);
            }
            else if (level == (int)EPollutionLevel.LEVEL_ONE
                && PollutionLvOneObject != null)
            {
                PollutionLvOneObject.GetComponent<ParticleSystem>().Play();
                Debug.Log("Play partilce 1: {0}" + sourceId);
            }
            else
            {
                Debug.LogWarning(
                    "Unexpected pollution level(ResumeEmitPollution)!");
                return;
            }
        }

        public virtual void ResumeAllEmitPollution()
        {
            for (int level = (int)EPollutionLevel.LEVEL_ONE;
                level < (int)EPollutionLevel.LEVEL_SUM;
                level++)
            {
                ResumeEmitPollution(level);
            }
        }

        /// <summary>
        /// Unlike PauseEmitPollution, this clears the live particles and then stops emission, so
        /// the effect vanishes at once instead of freezing in place. The level flag is left
        /// unchanged.
        /// </summary>
        public virtual void PauseEmitPollutionForLeo(int level)
        {
            if (level == (int)EPollutionLevel.LEVEL_TWO
                && PollutionLvTwoObject != null)
            {
                PollutionLvTwoObject.GetComponent<ParticleSystem>().Clear();
                PollutionLvTwoObject.GetComponent<ParticleSystem>().Stop();
            }
            else if (level == (int)EPollutionLevel.LEVEL_ONE
                && PollutionLvOneObject != null)
            {
                PollutionLvOneObject.GetComponent<ParticleSystem>().Clear();
                PollutionLvOneObject.GetComponent<ParticleSystem>().Stop();
            }
            else
            {
                Debug.LogWarning(
                    "Unexpected pollution level(PauseEmitPollution)!");
                return;
            }
        }

        /// <summary>
        /// Visits levels 1 and 2 in turn, with the same warning for each level that has no object.
        /// </summary>
        public virtual void PauseAllEmitPollutionForLeo()
        {
            for (int level = (int)EPollutionLevel.LEVEL_ONE;
                level < (int)EPollutionLevel.LEVEL_SUM;
                level++)
            {
                PauseEmitPollutionForLeo(level);
            }
        }

        public virtual void SetPollutionFromDeserialze() { }

        /// <summary>
        /// Toggles only the objects' active state. The level flags and GetPollutionLevel are
        /// unaffected, and a missing object is skipped.
        /// </summary>
        public virtual void ShowHideAllPollution(
            bool isShow)
        {
            if (PollutionLvTwoObject != null)
            {
                PollutionLvTwoObject.SetActive(isShow);
            }
            if (PollutionLvOneObject != null)
            {
                PollutionLvOneObject.SetActive(isShow);
            }
        }
    }

}

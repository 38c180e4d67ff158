/*
 * A learnt ability that also carries disaster-related modifiers as properties. Initialize returns
 * them to a neutral state, so a fresh or reused instance starts with no effect.
 */
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class LearntAbilityDisaster : LearntAbility
    {
        public LearntAbilityDisaster()
        {

        }

        public EDisasterType AffectDisasterType { get; set; }
        public int UnlockBlockGroup { get; set; }
        public float TriggerChanceUp { get; set; }
        public float SpreadInRegion { get; set; }
        public float IncreaseDamage { get; set; }
        public int IncreaseDuration { get; set; }
        public int IncreaseSpreadRange { get; set; }
        public float IncreaseCarbon { get; set; }
        public float ReduceAwareness { get; set; }
        public int UnlockReturnToken { get; set; }

        public float ReduceCcsProgression { get; set; }

        // 减少战争阈值、自动觉醒战争
        public float ReduceWarThreshold { get; set; }
        public int UnlockAutoWar { get; set; }

        // UI 显示用数值
        public float DamageShow { get; set; }
        public float SpreadShow { get; set; }
        public float AwarenessShow { get; set; }

        /// <summary>
        /// Runs LearntAbility's empty Initialize first, then sets AffectDisasterType to
        /// EDisasterType.NONE and sets the listed numeric modifiers and display values to zero.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            AffectDisasterType = EDisasterType.NONE;
            UnlockBlockGroup = 0;
            TriggerChanceUp = 0f;
            IncreaseDamage = 0f;
            IncreaseDuration = 0;
            IncreaseSpreadRange = 0;
            ReduceAwareness = 0f;
            ReduceWarThreshold = 0f;
            UnlockAutoWar = 0;
            UnlockReturnToken = 0;
            ReduceCcsProgression = 0f;
            DamageShow = 0f;
            SpreadShow = 0f;
            AwarenessShow = 0f;
        }
    }
}

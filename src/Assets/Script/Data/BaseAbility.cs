/*
 * Abstract base for ability definitions. It holds an ID, type tags, an icon index and two lists of
 * integer IDs, and leaves setup to each subclass through Initialize.
 */
namespace Assets.Script.Data
{
    public abstract class BaseAbility
    {
        /// <summary>
        /// 技能ID
        /// </summary>
        public int ID;

        public AbilityType Type;

        /// <summary>
        /// 技能种类
        /// </summary>
        public SkillType skillType;

        /// <summary>
        /// 类型
        /// </summary>
        public int type;

        /// <summary>
        /// 图标
        /// </summary>
        public int icon;

        /// <summary>
        /// 解锁条件
        /// </summary>
        public System.Collections.Generic.List<int> UnlockConditions =
            new System.Collections.Generic.List<int>();

        /// <summary>
        /// Each instance gets its own empty list, as UnlockConditions does, so entries added to one
        /// ability never appear in another.
        /// </summary>
        public System.Collections.Generic.List<int> ExportRelatedAbilityIds =
            new System.Collections.Generic.List<int>();

        public abstract void Initialize();
    }
}

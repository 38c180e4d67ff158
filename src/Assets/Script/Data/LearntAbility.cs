/*
 * Holds the numbers a learnt ability applies, such as cost, pollution, awareness, profit, combo
 * bonuses and follower switches. It also exposes live modifiers read from
 * WorldManager.Instance.currentWorldReaction by the ability's ID. Each modifier property looks its
 * ID up in one dictionary on every read and falls back to 0, 0f or false when the ID has no entry,
 * so values follow changes to the current world reaction without any caching. The class does no
 * calculation of its own; other code combines these fields and modifiers.
 */
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;
namespace Assets.Script.Data
{
    public class LearntAbility : BaseAbility
    {
        /// <summary>
        /// Integer cost adjustment from abilityPriceModifierDic. For example, with ID 5 absent the
        /// result is 0, and with ID 5 mapped to 3 the result is 3.
        /// </summary>
        public int costModify
        {
            get
            {
                int modify = 0;
                if (
                    WorldManager.Instance.currentWorldReaction.abilityPriceModifierDic.ContainsKey(
                        ID
                    )
                )
                {
                    modify = WorldManager.Instance.currentWorldReaction.abilityPriceModifierDic[
                        ID
                    ];
                }
                return modify;
            }
        }

        /// <summary>
        /// Cost percentage from abilityPricePercentDic, or 0 when the ID is absent. The stored
        /// value is returned as is, with no scaling here.
        /// </summary>
        public float costPercent
        {
            get
            {
                float percent = 0f;
                if (
                    WorldManager.Instance.currentWorldReaction.abilityPricePercentDic.ContainsKey(
                        ID
                    )
                )
                {
                    percent = WorldManager.Instance.currentWorldReaction.abilityPricePercentDic[
                        ID
                    ];
                }
                return percent;
            }
        }

        /// <summary>
        /// Carbon adjustment from abilityCarbonModifierDic, or 0f when the ID has no entry.
        /// </summary>
        public float carbonModify
        {
            get
            {
                float modify = 0f;
                if (
                    WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(
                        ID
                    )
                )
                {
                    modify = WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic[
                        ID
                    ];
                }
                return modify;
            }
        }

        /// <summary>
        /// Awareness adjustment from abilityAwarenessModifierDic, or 0f when the ID has no entry.
        /// </summary>
        public float awarenessModify
        {
            get
            {
                float modify = 0f;
                if (
                    WorldManager.Instance.currentWorldReaction.abilityAwarenessModifierDic.ContainsKey(
                        ID
                    )
                )
                {
                    modify = WorldManager.Instance.currentWorldReaction.abilityAwarenessModifierDic[
                        ID
                    ];
                }
                return modify;
            }
        }

        /// <summary>
        /// Integer profit adjustment from abilityProfitModifierDic, or 0 when the ID has no entry.
        /// </summary>
        public int profitModify
        {
            get
            {
                int modify = 0;
                if (
                    WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(
                        ID
                    )
                )
                {
                    modify = WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic[
                        ID
                    ];
                }
                return modify;
            }
        }

        /// <summary>
        /// Profit percentage from abilityProfitPercentDic, or 0 when the ID has no entry.
        /// </summary>
        public float profitPercent
        {
            get
            {
                float percent = 0;
                if (
                    WorldManager.Instance.currentWorldReaction.abilityProfitPercentDic.ContainsKey(
                        ID
                    )
                )
                {
                    percent = WorldManager.Instance.currentWorldReaction.abilityProfitPercentDic[
                        ID
                    ];
                }
                return percent;
            }
        }

        /// <summary>
        /// True only when banAbilityDic maps this ID to true. A missing ID counts as not banned.
        /// </summary>
        public bool IsBan
        {
            get
            {
                bool isBan = false;
                if (
                    WorldManager.Instance.currentWorldReaction.banAbilityDic.ContainsKey(ID)
                )
                {
                    isBan = WorldManager.Instance.currentWorldReaction.banAbilityDic[ID];
                }
                return isBan;
            }
        }

        /// <summary>
        /// 技能消费（相对于基础消费的修正值）
        /// </summary>
        public int cost;

        /// <summary>
        /// 增加值所属国家ID（模仿家庭财产，目前增加值只加在Home国家上）
        /// </summary>
        public int belongRegionId;

        /// <summary>
        /// 影响连接线的增加值所属国家ID
        /// </summary>
        public int ImportRegionId;

        /// <summary>
        /// 地域污染增加值
        /// </summary>
        public float pollutionIncrease;

        /// <summary>
        /// 地域污染人口影响的修正值
        /// </summary>
        public float pollutionPopulationModifier;

        /// <summary>
        /// 出口污染增加值
        /// </summary>
        public float pollutionExport;

        /// <summary>
        /// 出口污染加成（相当于公式里面的E）
        /// </summary>
        public float pollutionExportBonus;

        /// <summary>
        /// 单回合觉醒值
        /// </summary>
        public float awarenessOneTurn;

        /// <summary>
        /// 累计觉醒值（永久增加，需要存档）
        /// </summary>
        public float awarenessTotal;

        /// <summary>
        /// 单回合盈利
        /// </summary>
        public float profitOneTurn;

        /// <summary>
        /// 累计盈利（永久增加，需要存档）
        /// </summary>
        public float profitTotal;

        /// <summary>
        /// 减缓Leo移动速度
        /// </summary>
        public float leoReduce;

        /// <summary>
        /// 是否有出口奖励
        /// </summary>
        public bool bonusExport;

        /// <summary>
        /// 影响连接线类型
        /// </summary>
        public int affectLink;
        public int stopAwarenessTurn;
        public float disasterAwarenessReduce;
        public float researchAwarenessReduce;
        public float shelterModify;
        public int slowdownLeo;
        public int slowdownFollower;
        public int enableCarbonFollower;
        public int enableAwarenessFollower;
        public int enableSpecialFollower;
        public int enableCCSFollower;

        /// <summary>
        /// These values are held separately from the effect fields above, and nothing in this class
        /// keeps them in step with those fields.
        /// </summary>
        public float UIProfitShow;
        public float UICarbonShow;
        public float UIAwarenessShow;

        // Combo技能，连续使用该技能有加成
        public int comboSkill;

        // 每combo一次的额外盈利加成
        public int comboProfit;

        // 每combo一次的额外碳排放加成
        public float comboCarbon;

        /// <summary>
        /// Leaves every field at its default (0, 0f or false) and the inherited lists empty.
        /// </summary>
        public LearntAbility()
        {
        }

        /// <summary>
        /// Does no setup of its own. LearntAbilityDisaster's override still calls it first.
        /// </summary>
        public override void Initialize()
        {
        }
    }
}

/*
 * Keeps a running record of how world reactions have changed abilities, regions and global values,
 * and turns it into a save dictionary and back. UpdateReaction is the write path: depending on the
 * reaction type it adds to the per-ability modifier dictionaries, applies pollution and combo
 * profit to learnt abilities and regions, builds shelters, or adds up per-region carbon reduction.
 * Some branches also move coin through the source node and DarkForceManager. Serialize and
 * Deserialize use the same SaveLoadItem keys, so the two must stay in step whenever a field is
 * added or the enum changes.
 */
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class CurrentWorldReaction
    {
        /// <summary>
        /// all id, bonus
        /// </summary>

        //Note: Add new variable, need update in UpdateReaction, PopulationGrowth, SaveLoad
        public Dictionary<int, short> abilityProfitModifierDic = new Dictionary<int, short>();
        /// <summary>
        /// Each per-ability dictionary is keyed by ability id and holds the sum of every matching
        /// reaction value applied so far. An entry is created only when the first value is
        /// non-zero, so a missing key means nothing has touched that ability yet.
        /// </summary>
        public Dictionary<int, short> abilityPriceModifierDic = new Dictionary<int, short>();
        public Dictionary<int, float> abilityCarbonModifierDic = new Dictionary<int, float>();
        public Dictionary<int, float> abilityAwarenessModifierDic = new Dictionary<int, float>();

        /// <summary>
        /// Percent variants of the profit and price modifiers, built up the same way as the flat
        /// ones.
        /// </summary>
        public Dictionary<int, float> abilityProfitPercentDic = new Dictionary<int, float>();
        public Dictionary<int, float> abilityPricePercentDic = new Dictionary<int, float>();
        /// <summary>
        /// Keyed by region id rather than ability id and filled only by COP_SCENARIO3 reactions.
        /// </summary>
        public Dictionary<int, float> carbonReducePercentDic = new Dictionary<int, float>();

        //Prevent if adding new global modify, need update isDirty, Save&Load 
        public Dictionary<WorldReactionModifiedType, float> globalModifierDic = new Dictionary<WorldReactionModifiedType, float>();
        /// <summary>
        /// UpdateReaction only ever sets an entry to true; a loaded save can restore false values.
        /// </summary>
        public Dictionary<int, bool> banAbilityDic = new Dictionary<int, bool>();
        /// <summary>
        /// Regions Cost 
        /// </summary>
        public int governmentActionTimes = 0;
        /// <summary>
        /// These counters and the lists below are never changed inside this class except by
        /// Deserialize, which restores them.
        /// </summary>
        public int copTimes = 0;
        public int regionRequirementTimes = 0;
        public int shelterBuildTimes = 0;

        /// <summary>
        /// Saved and loaded alongside the counters, while requireConditionAbilities is not written
        /// to the save dictionary.
        /// </summary>
        public List<int> requireAbilities = new List<int>();
        public List<int> requireConditionAbilities = new List<int>();

        /// <summary>
        /// Applies one reaction to the shared state, choosing the branch by data.type; types not
        /// listed fall through to default and change nothing.
        /// </summary>
        public void UpdateReaction(WorldReactionData data)
        {
            switch (data.type)
            {
                case WorldReactionType.COP_VOTE:
                case WorldReactionType.GOVERNMENT_ACTION:
                case WorldReactionType.MODIFIED_SECRETLY:
                case WorldReactionType.MODIFIED_ABOVE_BOARD:
                    // Every id in modifyAblities gets the same set of deltas. For each dictionary,
                    // an existing entry is always added to, even by zero, and a new entry is
                    // created only for a non-zero value. For example, profit deltas of 0, 3 and -3
                    // leave no entry after the first call, then 3, then an entry of 0 that stays
                    // in the dictionary.
                    for (int i = 0; i < data.modifyAblities.Count; ++i)
                    {
                        int abilityId = data.modifyAblities[i];
                        if (abilityProfitModifierDic.ContainsKey(abilityId))
                        {
                            // The short dictionaries are updated by compound assignment, which
                            // narrows the sum back to short.
                            abilityProfitModifierDic[abilityId] += data.profitModifier;
                        }
                        else if (data.profitModifier != 0)
                        {
                            abilityProfitModifierDic[abilityId] = data.profitModifier;
                        }

                        if (abilityPriceModifierDic.ContainsKey(abilityId))
                        {
                            abilityPriceModifierDic[abilityId] += data.priceModifier;
                        }
                        else if (data.priceModifier != 0)
                        {
                            abilityPriceModifierDic[abilityId] = data.priceModifier;
                        }

                        if (abilityCarbonModifierDic.ContainsKey(abilityId))
                        {
                            abilityCarbonModifierDic[abilityId] += data.carbonModifier;
                        }
                        else if (data.carbonModifier != 0)
                        {
                            abilityCarbonModifierDic[abilityId] = data.carbonModifier;
                        }

                        if (abilityAwarenessModifierDic.ContainsKey(abilityId))
                        {
                            abilityAwarenessModifierDic[abilityId] += data.awarenessModifier;
                        }
                        else if (data.awarenessModifier != 0)
                        {
                            abilityAwarenessModifierDic[abilityId] = data.awarenessModifier;
                        }

                        if (abilityProfitPercentDic.ContainsKey(abilityId))
                        {
                            abilityProfitPercentDic[abilityId] += data.profitPercent;
                        }
                        else if (data.profitPercent != 0)
                        {
                            abilityProfitPercentDic[abilityId] = data.profitPercent;
                        }

                        if (abilityPricePercentDic.ContainsKey(abilityId))
                        {
                            abilityPricePercentDic[abilityId] += data.pricePercent;
                        }
                        else if (data.pricePercent != 0)
                        {
                            abilityPricePercentDic[abilityId] = data.pricePercent;
                        }

                        // Only a banFlag of exactly 1 bans the ability; any other value leaves an
                        // existing ban in place.
                        if (data.banFlag == 1)
                        {
                            banAbilityDic[abilityId] = true;
                        }
                    }

                    // Unlike the per-ability dictionaries, global entries are created even when
                    // the value is zero.
                    foreach (var modifier in data.globalModifier)
                    {
                        if (globalModifierDic.ContainsKey(modifier.Key))
                        {
                            globalModifierDic[modifier.Key] += modifier.Value;
                        }
                        else
                        {
                            globalModifierDic[modifier.Key] = modifier.Value;
                        }
                    }

                    //Deal with coin
                    if (data.totalProfitModifier != 0)
                    {
                        // Clamps a loss to the points currently held, so with 30 points a modifier
                        // of -50 becomes -30. The clamp writes back into data.totalProfitModifier,
                        // so the caller's object holds the reduced value afterwards.
                        if (data.totalProfitModifier < 0 && data.totalProfitModifier < -DarkForceManager.Instance.DarkForcePoints)
                            data.totalProfitModifier = -DarkForceManager.Instance.DarkForcePoints;//Can't set dirt force below 0

                        // The coin effect is played on the holding city's node with the clamped
                        // amount before the points are changed.
                        var holdSourceNode = WorldManager.Instance.GetSourceNode(data.holdCityId);
                        holdSourceNode.PlayGetCoint(data.totalProfitModifier);
                        DarkForceManager.Instance.IncreaseDFP(data.totalProfitModifier);
                    }

                    break;
                case WorldReactionType.REGION_REQUIREMENT:
                    // Only abilities the player has learnt are affected; unlearnt ids in the list
                    // are skipped.
                    for (int i = 0; i < data.modifyAblities.Count; ++i)
                    {
                        LearntAbility ability = AbilityManager.Instance.AbilityDictionary[data.modifyAblities[i]];
                        if (AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                        {
                            if (AbilityManager.Instance.AbilityDictionary[ability.ID].skillType == SkillType.PRODUCT)
                            {
                                if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(ability.belongRegionId))
                                {
                                    // Adds the ability's base pollution scaled by its own carbon
                                    // modify and the reaction's carbonModifier to the learnt entry
                                    // of the ability's home region. For example, base 10,
                                    // carbonModify 0.2 and carbonModifier 0.5 add 10 × 1.2 × 0.5 =
                                    // 6.
                                    AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].pollutionIncrease += ability.pollutionIncrease * (1 + ability.carbonModify) * data.carbonModifier;
                                    AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].pollutionPopulationModifier += ability.pollutionPopulationModifier * (1 + ability.carbonModify) * data.carbonModifier;
                                }
                            }
                            else if (AbilityManager.Instance.AbilityDictionary[ability.ID].skillType == SkillType.IMPORT_EXPORT)
                            {
                                // Import/export abilities get the same scaling, applied to the
                                // import/export table instead of the product table.
                                if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(ability.belongRegionId))
                                {
                                    AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].pollutionIncrease += ability.pollutionIncrease * (1 + ability.carbonModify) * data.carbonModifier;
                                    AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].pollutionPopulationModifier += ability.pollutionPopulationModifier * (1 + ability.carbonModify) * data.carbonModifier;
                                }
                            }
                            // The region comes from data.affectRegionId, not from the ability's
                            // belongRegionId, so the profit goes to the reaction's target region.
                            var region = WorldManager.Instance.GetRegionDictionary()[data.affectRegionId];

                            if (data.profitModifier > 0)
                            {
                                // A positive profitModifier is appended once per learnt ability in
                                // the list, so three learnt ids add three equal combo entries.
                                region.comboProfitList.Add(data.profitModifier);
                            }
                        }
                    }

                    //Deal with coin
                    if (data.totalProfitModifier != 0)
                    {
                        // Same coin handling and clamping as in the modifier branch.
                        if (data.totalProfitModifier < 0 && data.totalProfitModifier < -DarkForceManager.Instance.DarkForcePoints)
                            data.totalProfitModifier = -DarkForceManager.Instance.DarkForcePoints;//Can't set dirt force below 0

                        var holdSourceNode = WorldManager.Instance.GetSourceNode(data.holdCityId);
                        holdSourceNode.PlayGetCoint(data.totalProfitModifier);
                        DarkForceManager.Instance.IncreaseDFP(data.totalProfitModifier);
                    }
                    break;
                case WorldReactionType.BUILD_SHELTER:
                    // A missing region only logs a warning; no shelter is built and no news item
                    // is added.
                    var targetRegion = WorldManager.Instance.TryGetRegionByRegionId(data.shelterRegionId);
                    if (targetRegion != null)
                    {
                        targetRegion.BuildShelterInCities();
                        NewsList.Instance.AddNewsListItem(NewsListType.BUILD_SHELTER, data.shelterRegionId);

                    }
                    else
                    {
                        Debug.LogWarning("Can't find the region of " + data.shelterRegionId);
                    }
                    break;
                case WorldReactionType.COP_SCENARIO3:
                    // Adds to the reduction already stored for the region, starting a new entry on
                    // first use.
                    if (!carbonReducePercentDic.ContainsKey(data.reduceCarbonRegionId))
                        carbonReducePercentDic.Add(data.reduceCarbonRegionId, data.reduceRegionCarbonIncrease);
                    else
                        carbonReducePercentDic[data.reduceCarbonRegionId] += data.reduceRegionCarbonIncrease;

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The numeric value of each member is its save key, so members must keep their positions.
        /// Inserting or reordering a member shifts the keys of everything after it and no longer
        /// matches existing saves.
        /// </summary>
        private enum SaveLoadItem
        {
            ABILITYPROFITMODIFIERDIC = 0,
            ABILITYPROFITPERCENTDIC,
            ABILITYPRICEMODIFIERDIC,
            ABILITYPRICEPERCENTDIC,
            ABILITYCARBONMODIFIERDIC,
            ABILITYAWARENESSMODIFIERDIC,
            GLOBALMODIFIERDIC,
            BANABILITYDIC,
            GOVERNMENTACTIONTIMES,
            COPTIMES,
            REGIONREQUIREMENTTIMES,
            SHELTERBUILDTIMES,
            REQUIREABILITIES,
            CARBONREDUCEPERCENTDIC,
        };

        /// <summary>
        /// Converts an enum member to its numeric string key, for example GLOBALMODIFIERDIC gives
        /// "6".
        /// </summary>
        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        /// <summary>
        /// Each dictionary is written as a list of small maps with a "k" key and a "v" value, since
        /// the save format takes string-keyed maps and lists rather than integer-keyed
        /// dictionaries.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            List<object> tmp = new List<object>();

            foreach (var entry in abilityProfitModifierDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.ABILITYPROFITMODIFIERDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in abilityProfitPercentDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.ABILITYPROFITPERCENTDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in abilityPriceModifierDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.ABILITYPRICEMODIFIERDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in abilityPricePercentDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.ABILITYPRICEPERCENTDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in abilityCarbonModifierDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.ABILITYCARBONMODIFIERDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in abilityAwarenessModifierDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.ABILITYAWARENESSMODIFIERDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in globalModifierDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                // Enum keys are stored as their int value and cast back to
                // WorldReactionModifiedType on load.
                item["k"] = (int)entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.GLOBALMODIFIERDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in banAbilityDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.BANABILITYDIC)] = tmp;

            tmp = new List<object>();
            foreach (var entry in carbonReducePercentDic)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["k"] = entry.Key;
                item["v"] = entry.Value;
                tmp.Add(item);
            }
            dict[T(SaveLoadItem.CARBONREDUCEPERCENTDIC)] = tmp;

            dict[T(SaveLoadItem.GOVERNMENTACTIONTIMES)] = governmentActionTimes;
            dict[T(SaveLoadItem.COPTIMES)] = copTimes;
            dict[T(SaveLoadItem.REGIONREQUIREMENTTIMES)] = regionRequirementTimes;
            dict[T(SaveLoadItem.SHELTERBUILDTIMES)] = shelterBuildTimes;
            // The list object itself is placed in the result rather than a copy of its elements.
            dict[T(SaveLoadItem.REQUIREABILITIES)] = requireAbilities;

            return dict;
        }

        //do NOT need to clear existing contents when load
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            var tmp = data[T(SaveLoadItem.ABILITYPROFITMODIFIERDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                // Values go back to short with Convert.ToInt16, matching the short values in these
                // two dictionaries.
                abilityProfitModifierDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToInt16(item["v"]));
            }

            tmp = data[T(SaveLoadItem.ABILITYPROFITPERCENTDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                abilityProfitPercentDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToSingle(item["v"]));
            }

            tmp = data[T(SaveLoadItem.ABILITYPRICEMODIFIERDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                abilityPriceModifierDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToInt16(item["v"]));
            }

            tmp = data[T(SaveLoadItem.ABILITYPRICEPERCENTDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                abilityPricePercentDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToSingle(item["v"]));
            }

            tmp = data[T(SaveLoadItem.ABILITYCARBONMODIFIERDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                abilityCarbonModifierDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToSingle(item["v"]));
            }

            tmp = data[T(SaveLoadItem.ABILITYAWARENESSMODIFIERDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                abilityAwarenessModifierDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToSingle(item["v"]));
            }

            tmp = data[T(SaveLoadItem.GLOBALMODIFIERDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                globalModifierDic.Add((WorldReactionModifiedType)System.Convert.ToInt32(item["k"]), System.Convert.ToSingle(item["v"]));
            }

            tmp = data[T(SaveLoadItem.BANABILITYDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                // Ban flags are restored exactly as saved, including false entries.
                banAbilityDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToBoolean(item["v"]));
            }

            tmp = data[T(SaveLoadItem.CARBONREDUCEPERCENTDIC)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                var item = tmp[i] as Dictionary<string, object>;
                carbonReducePercentDic.Add(System.Convert.ToInt32(item["k"]), System.Convert.ToSingle(item["v"]));
            }

            // Unlike the dictionaries, this list is cleared before loading, so loading twice does
            // not duplicate its ids.
            requireAbilities.Clear();
            tmp = data[T(SaveLoadItem.REQUIREABILITIES)] as List<object>;
            for (int i = 0; tmp != null && i < tmp.Count; ++i)
            {
                // Each saved id is converted with Convert.ToInt32, so whatever numeric type the
                // save format returned is read as int.
                requireAbilities.Add(System.Convert.ToInt32(tmp[i]));
            }

            // The counters are converted with Convert.ToInt32 and overwrite the current values
            // rather than adding to them.
            governmentActionTimes = System.Convert.ToInt32(data[T(SaveLoadItem.GOVERNMENTACTIONTIMES)]);
            copTimes = System.Convert.ToInt32(data[T(SaveLoadItem.COPTIMES)]);
            regionRequirementTimes = System.Convert.ToInt32(data[T(SaveLoadItem.REGIONREQUIREMENTTIMES)]);
            shelterBuildTimes = System.Convert.ToInt32(data[T(SaveLoadItem.SHELTERBUILDTIMES)]);
        }
	}
}

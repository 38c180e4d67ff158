/*
 * Holds one world reaction: static settings read from a reaction table row, or copied from another
 * instance, plus a small runtime state of countdown, host city, affected region and outcome.
 * Callers initialise it with one of the initializeStaticProperty overloads, call UpdatePerPeriod
 * to count the countdown down, and call CheckComplete to learn whether the reaction has ended.
 * CheckComplete ends a reaction early when the places it depends on are destroyed. Otherwise it
 * asks GetResult to judge success, usually against regional awareness, and GetResult posts the
 * matching top-news items through WorldManager. Saves store only the runtime fields; loading
 * rebuilds everything else from the static table by Id.
 */
namespace Assets.Script.Manager
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;

    /// <summary>
    /// The runtime fields are result, countdownTurn, holdCityId, maxCountdown and affectRegionId.
    /// The rest is configuration that both initializers fill in.
    /// </summary>
    public class WorldReactionData
    {
        /// <summary>
        /// Starts as NONE, the first enum member, until CheckComplete or GetResult decides SUCCESS
        /// or FAIL.
        /// </summary>
        public ResultType result;
        /// <summary>
        /// Stays -1 until an initializer runs. Deserialize uses the saved Id to find the static
        /// table row again.
        /// </summary>
        public int Id = -1;
        public WorldReactionType type;
        public int affectRegionId;
        /// <summary>
        /// Neither initializer sets this. A value of 0 turns off every host-city destruction check
        /// in CheckComplete.
        /// </summary>
        public int holdCityId;
        public float totalProfitModifier;
        public float carbonModifier;
        public float awarenessModifier;
        public short profitModifier;
        public short priceModifier;
        /// <summary>
        /// Written from the ABILITY_PRICE_PRECENT modifier entry. Only the initializers in this
        /// class touch it.
        /// </summary>
        public float pricePercent;
        public float profitPercent;
        public int shelterNumber;
        public int shelterRegionId;
        /// <summary>
        /// Both REDUCE_REGION_INCREASE and REDUCE_GLOBAL_CARBON modifier entries write this one
        /// field, so the later entry in the modifier string wins.
        /// </summary>
        public float reduceRegionCarbonIncrease;
        public int reduceCarbonRegionId;
        /// <summary>
        /// AddGAToTopNews treats any nonzero value as a ban. AddCOPPassToTopNews chooses the ban
        /// headline only when the value is exactly 1.
        /// </summary>
        public int banFlag;
        /// <summary>
        /// Counts down once per UpdatePerPeriod. CheckComplete treats a value below zero as expiry.
        /// </summary>
        public int countdownTurn;
        /// <summary>
        /// A percentage, not a fraction. GetResult divides it by 100 before comparing it with a
        /// region's awareness percent, so 60 means 0.6.
        /// </summary>
        public float completeAwareness;
        public float triggerAwareness;
        /// <summary>
        /// Keeps the countdown's starting value, because countdownTurn itself is consumed as turns
        /// pass.
        /// </summary>
        public int maxCountdown;
        public int hostExpressionStart;
        public int hostExpressionComplete;
        public int hostExpressionDestroy;
        public int hostExpressionCancel;
        public int pictureStart;
        public int pictureStartSmall;
        public int pictureComplete;
        public int pictureCompleteSmall;
        public int pictureDestroy;
        public int pictureCancel;
        public int pictureCancelSmall;
        /// <summary>
        /// The table initializer only stores GLOBAL_RESEARCH_BUDGET here. The other modifier kinds
        /// go into dedicated fields.
        /// </summary>
        public Dictionary<WorldReactionModifiedType, float> globalModifier = new Dictionary<WorldReactionModifiedType, float>();
        /// <summary>
        /// Ability ids taken from the ability group named by the table. REGION_REQUIREMENT and
        /// GOVERNMENT_ACTION logic depend on whether this list is empty.
        /// </summary>
        public List<int> modifyAblities = new List<int>();
        public string locTitleStart = string.Empty;
        public string locTitleComplete = string.Empty;
        public string locTitleDestroy = string.Empty;
        public string locTitleCancel = string.Empty;
        public string locContentStart = string.Empty;
        public string locContentComplete = string.Empty;
        public string locContentDestroy = string.Empty;
        public string locContentCancel = string.Empty;
        public string locGroupName = string.Empty;

        /// <summary>
        /// Copies static settings from another instance. It appends to globalModifier and
        /// modifyAblities rather than replacing them, so it expects a fresh instance.
        /// Dictionary.Add throws if a key is already present. It does not copy holdCityId or
        /// result.
        /// </summary>
        public void initializeStaticProperty(WorldReactionData data)
        {
            this.Id = data.Id;
            this.type = data.type;
            this.totalProfitModifier = data.totalProfitModifier;
            this.carbonModifier = data.carbonModifier;
            this.awarenessModifier = data.awarenessModifier;
            this.profitModifier = data.profitModifier;
            this.priceModifier = data.priceModifier;
            this.profitPercent = data.profitPercent;
            this.pricePercent = data.pricePercent;
            // A new entry is added for each pair, so the two instances do not share one dictionary
            // object.
            foreach (KeyValuePair<WorldReactionModifiedType, float> pair in data.globalModifier)
            {
                this.globalModifier.Add(pair.Key, pair.Value);
            }
            this.banFlag = data.banFlag;
            this.countdownTurn = data.countdownTurn;
            this.completeAwareness = data.completeAwareness;
            this.triggerAwareness = data.triggerAwareness;
            for (int i = 0; i < data.modifyAblities.Count; i++)
            {
                this.modifyAblities.Add(data.modifyAblities[i]);
            }
            this.affectRegionId = data.affectRegionId;
            this.locTitleStart = data.locTitleStart;
            this.locTitleComplete = data.locTitleComplete;
            this.locTitleDestroy = data.locTitleDestroy;
            this.locTitleCancel = data.locTitleCancel;
            this.locContentStart = data.locContentStart;
            this.locContentComplete = data.locContentComplete;
            this.locContentDestroy = data.locContentDestroy;
            this.locContentCancel = data.locContentCancel;
            this.hostExpressionStart = data.hostExpressionStart;
            this.hostExpressionComplete = data.hostExpressionComplete;
            this.hostExpressionDestroy = data.hostExpressionDestroy;
            this.hostExpressionCancel = data.hostExpressionCancel;
            this.locGroupName = data.locGroupName;
            this.pictureStart = data.pictureStart;
            this.pictureStartSmall = data.pictureStartSmall;
            this.pictureComplete = data.pictureComplete;
            this.pictureCompleteSmall = data.pictureCompleteSmall;
            this.pictureDestroy = data.pictureDestroy;
            this.pictureCancel = data.pictureCancel;
            this.pictureCancelSmall = data.pictureCancelSmall;
            this.shelterNumber = data.shelterNumber;
            this.shelterRegionId = data.shelterRegionId;
            this.reduceRegionCarbonIncrease = data.reduceRegionCarbonIncrease;
            this.reduceCarbonRegionId = data.reduceCarbonRegionId;
            // Taken from the source's current countdownTurn, not its maxCountdown. If the source
            // has already counted down, the copy's starting value is the reduced one.
            this.maxCountdown = data.countdownTurn;
        }

        /// <summary>
        /// Builds the settings from a static table row. The reaction type comes from the hundreds
        /// band of the row's type code, and numeric modifiers are parsed from a text field. Ability
        /// ids, the affected region and the group name come from the referenced ability group.
        /// </summary>
        public void initializeStaticProperty(Assets.Script.Plugin.Models.WorldReactionTableStatic table)
        {
            this.Id = table.Id;
            WorldReactionType reactionType = WorldReactionType.NONE;
            int worldReactionType = table.WorldReactionType;
            // Each band of 100 maps to one type. For example, 215 falls in 200–299 and becomes
            // GOVERNMENT_ACTION. A code below 100 or at 800 and above leaves the type as NONE,
            // which CheckComplete handles through its default branch.
            if ((worldReactionType >= 100) && (worldReactionType < 200))
            {
                reactionType = WorldReactionType.COP_VOTE;
            }
            else if ((worldReactionType >= 200) && (worldReactionType < 300))
            {
                reactionType = WorldReactionType.GOVERNMENT_ACTION;
            }
            else if ((worldReactionType >= 300) && (worldReactionType < 400))
            {
                reactionType = WorldReactionType.REGION_REQUIREMENT;
            }
            else if ((worldReactionType >= 400) && (worldReactionType < 500))
            {
                reactionType = WorldReactionType.MODIFIED_SECRETLY;
            }
            else if ((worldReactionType >= 500) && (worldReactionType < 600))
            {
                reactionType = WorldReactionType.MODIFIED_ABOVE_BOARD;
            }
            else if ((worldReactionType >= 600) && (worldReactionType < 700))
            {
                reactionType = WorldReactionType.BUILD_SHELTER;
            }
            else if ((worldReactionType >= 700) && (worldReactionType < 800))
            {
                reactionType = WorldReactionType.COP_SCENARIO3;
            }
            this.type = reactionType;
            // These seven values are reset so that a repeated call starts from zero. shelterNumber
            // and reduceRegionCarbonIncrease are written only when their entry appears in the
            // string.
            this.totalProfitModifier = 0f;
            this.carbonModifier = 0f;
            this.priceModifier = 0;
            this.profitModifier = 0;
            this.awarenessModifier = 0f;
            this.pricePercent = 0f;
            this.profitPercent = 0f;
            this.globalModifier = new Dictionary<WorldReactionModifiedType, float>();
            // The modifier text is a ';'-separated list of NAME=value pairs. Null, empty or the
            // literal "0" means no modifiers.
            if ((table.Modifier != null) && (table.Modifier != string.Empty))
            {
                if (table.Modifier != "0")
                {
                    char[] separator = new char[] { ';' };
                    string[] modifierEntries = table.Modifier.Split(separator);
                    for (int i = 0; i < modifierEntries.Length; i++)
                    {
                        char[] pairSeparator = new char[] { '=' };
                        string[] pair = modifierEntries[i].Split(pairSeparator);
                        // Enum.Parse throws on a name that is not a WorldReactionModifiedType
                        // member. Indexing pair[1] below also throws if an entry has no '='. For
                        // example, "TOTAL_PROFIT=1.5;ABILITY_PRICE=3" yields totalProfitModifier
                        // 1.5 and priceModifier 3.
                        WorldReactionModifiedType modifiedType = (WorldReactionModifiedType) Enum.Parse(typeof(WorldReactionModifiedType), pair[0]);
                        switch (modifiedType)
                        {
                            case WorldReactionModifiedType.TOTAL_PROFIT:
                                // Float values are parsed with the invariant culture, so a '.'
                                // decimal point works in every locale. The short.Parse calls pass
                                // no culture and use the current one.
                                this.totalProfitModifier = float.Parse(pair[1], CultureInfo.InvariantCulture);
                                break;

                            case WorldReactionModifiedType.ABILITY_CARBON:
                                this.carbonModifier = float.Parse(pair[1], CultureInfo.InvariantCulture);
                                break;

                            case WorldReactionModifiedType.ABILITY_PRICE:
                                this.priceModifier = short.Parse(pair[1]);
                                break;

                            case WorldReactionModifiedType.ABILITY_PROFIT:
                                this.profitModifier = short.Parse(pair[1]);
                                break;

                            case WorldReactionModifiedType.ABILITY_AWARENESS:
                                this.awarenessModifier = float.Parse(pair[1], CultureInfo.InvariantCulture);
                                break;

                            case WorldReactionModifiedType.ABILITY_PRICE_PRECENT:
                                this.pricePercent = float.Parse(pair[1], CultureInfo.InvariantCulture);
                                break;

                            case WorldReactionModifiedType.ABILITY_PROFIT_PRECENT:
                                this.profitPercent = float.Parse(pair[1], CultureInfo.InvariantCulture);
                                break;

                            case WorldReactionModifiedType.GLOBAL_RESEARCH_BUDGET:
                                this.globalModifier[modifiedType] = float.Parse(pair[1], CultureInfo.InvariantCulture);
                                break;

                            case WorldReactionModifiedType.BUILD_SHELTER_NUMBER:
                                this.shelterNumber = short.Parse(pair[1]);
                                break;

                            case WorldReactionModifiedType.REDUCE_REGION_INCREASE:
                            case WorldReactionModifiedType.REDUCE_GLOBAL_CARBON:
                                this.reduceRegionCarbonIncrease = float.Parse(pair[1], CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                }
            }
            this.banFlag = table.BanFlag;
            this.countdownTurn = table.CountdownTurn;
            this.completeAwareness = table.CompleteAwareness;
            this.triggerAwareness = table.TriggerAwareness;
            // The list is cleared first so that re-initialising does not stack ability ids.
            this.modifyAblities.Clear();
            // A ModifyGroup of 0 means no ability group. In that case modifyAblities stays empty,
            // and affectRegionId and locGroupName keep whatever they held before.
            if (table.ModifyGroup != 0)
            {
                Assets.Script.Plugin.Models.AbilityGroupStatic abilityGroup = Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.StaticSync.StaticDataManager>.Instance.Get<Assets.Script.Plugin.Models.AbilityGroupStatic>(table.ModifyGroup);
                char[] abilitySeparator = new char[] { ';' };
                // ContainAbility is a ';'-separated list of integer ids. int.Parse throws on an
                // empty or non-numeric piece.
                string[] abilityIds = abilityGroup.ContainAbility.Split(abilitySeparator);
                for (int j = 0; j < abilityIds.Length; j++)
                {
                    this.modifyAblities.Add(int.Parse(abilityIds[j]));
                }
                this.affectRegionId = abilityGroup.BelongRegionId;
                this.locGroupName = abilityGroup.LocGroupName;
            }
            this.shelterRegionId = table.ShelterRegionId;
            this.reduceCarbonRegionId = table.ReduceCarbonRegionId;
            this.locTitleStart = table.LocTitleStart;
            this.locTitleComplete = table.LocTitleComplete;
            this.locTitleDestroy = table.LocTitleDestroy;
            this.locTitleCancel = table.LocTitleCancel;
            this.locContentStart = table.LocContentStart;
            this.locContentComplete = table.LocContentComplete;
            this.locContentDestroy = table.LocContentDestroy;
            this.locContentCancel = table.LocContentCancel;
            this.hostExpressionStart = table.HostExpressionStart;
            this.hostExpressionComplete = table.HostExpressionComplete;
            this.hostExpressionDestroy = table.HostExpressionDestroy;
            this.hostExpressionCancel = table.HostExpressionCancel;
            this.pictureStart = table.PictureStart;
            this.pictureStartSmall = table.PictureStartSmall;
            this.pictureComplete = table.PictureComplete;
            this.pictureCompleteSmall = table.PictureCompleteSmall;
            this.pictureDestroy = table.PictureDestroy;
            this.pictureCancel = table.PictureCancel;
            this.pictureCancelSmall = table.PictureCancelSmall;
            // Set last, after countdownTurn has been read from the table.
            this.maxCountdown = this.countdownTurn;
        }

        /// <summary>
        /// Call once per game period before CheckComplete. With a starting countdownTurn of 3, the
        /// value goes 3, 2, 1, 0, -1, so the reaction expires on the fourth call.
        /// </summary>
        public void UpdatePerPeriod()
        {
            this.countdownTurn--;
        }

        /// <summary>
        /// Posts a world-wide headline that the host city was destroyed. The news is filed under
        /// the region the city belongs to. It takes the first static city record with a matching
        /// id, so at least one record must exist or the [0] index throws.
        /// </summary>
        private void AddCOPCityDieToTopNews(int holdCityId)
        {
            List<Assets.Script.Plugin.Models.RegionCityStatic> cityList = Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.StaticSync.StaticDataManager>.Instance.Filter<Assets.Script.Plugin.Models.RegionCityStatic>(obj => obj.Id == holdCityId);
            string item = "LOC_City_" + holdCityId.ToString();
            List<string> wildcardText = new List<string>();
            wildcardText.Add(item);
            int belongRegion = cityList[0].BelongRegion;
            WorldManager.Instance.AddToTopNewsList(belongRegion, wildcardText, Assets.Script.Data.ENewsType.D, Assets.Script.Data.ENamePosition.MIDDLE, Assets.Script.UI.ELocType.COP_RESULT_CITY_DIE, Assets.Script.Data.ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Posts a regional headline for a government action. Its wildcards are the region's
        /// abbreviation key and the ability group name. The headline kind goes by priority: a
        /// carbon modifier comes first, then a ban, then a fine when there are no abilities, and
        /// otherwise a tax.
        /// </summary>
        public void AddGAToTopNews()
        {
            List<string> item = new List<string>();
            int affectRegionId = this.affectRegionId;
            string str = "LOC_UI_Ability_Tab_Abbr_" + affectRegionId.ToString();
            item.Add(str);
            item.Add(this.locGroupName);
            if (this.carbonModifier != 0f)
            {
                WorldManager.Instance.AddToTopNewsList(affectRegionId, item, Assets.Script.Data.ENewsType.A, Assets.Script.Data.ENamePosition.BEHIND, Assets.Script.UI.ELocType.POLICY_REDUCE_CARBON, Assets.Script.Data.ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
            else if (this.banFlag != 0)
            {
                WorldManager.Instance.AddToTopNewsList(affectRegionId, item, Assets.Script.Data.ENewsType.A, Assets.Script.Data.ENamePosition.MIDDLE, Assets.Script.UI.ELocType.POLICY_BAN, Assets.Script.Data.ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
            else if (this.modifyAblities.Count == 0)
            {
                // The fine headline is posted only when the game language is simplified or
                // traditional Chinese. In other languages this branch posts nothing.
                if ((Assets.Script.Localization.LocalizationManager.Instance.LocalizationLanguage == Assets.Script.Localization.LocalizationManager.ELanguage.CHINESE_SIMPLIFIED) || (Assets.Script.Localization.LocalizationManager.Instance.LocalizationLanguage == Assets.Script.Localization.LocalizationManager.ELanguage.CHINESE_TRADITIONAL))
                {
                    WorldManager.Instance.AddToTopNewsList(affectRegionId, item, Assets.Script.Data.ENewsType.A, Assets.Script.Data.ENamePosition.NONE, Assets.Script.UI.ELocType.POLICY_FINE_MONEY, Assets.Script.Data.ENewsArea.REGION, TimeManager.Instance.GameTime);
                }
            }
            else
            {
                WorldManager.Instance.AddToTopNewsList(affectRegionId, item, Assets.Script.Data.ENewsType.A, Assets.Script.Data.ENamePosition.BEHIND, Assets.Script.UI.ELocType.POLICY_ADD_TAX, Assets.Script.Data.ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
        }

        /// <summary>
        /// Returns true once the reaction is over, with result set to SUCCESS or FAIL. Each type
        /// first checks its failure conditions and then its countdown. A false return leaves the
        /// reaction running, although REGION_REQUIREMENT may still have written a FAIL result along
        /// the way.
        /// </summary>
        public bool CheckComplete()
        {
            bool completed = false;
            switch (this.type)
            {
                case WorldReactionType.COP_VOTE:
                case WorldReactionType.COP_SCENARIO3:
                    // Destruction of the host city ends a COP reaction at once as a failure,
                    // before any vote. The countdown is checked only when the city survives.
                    if ((this.holdCityId != 0) && WorldManager.Instance.GetSourceNode(this.holdCityId).GetIsDestroyed())
                    {
                        completed = true;
                        this.result = ResultType.FAIL;
                        this.AddCOPCityDieToTopNews(this.holdCityId);
                    }
                    else if (this.countdownTurn < 0)
                    {
                        completed = true;
                        this.GetResult();
                    }
                    // However a COP reaction ends, its city event on the host city is removed so
                    // that the map no longer shows it.
                    if (completed)
                    {
                        WorldManager.Instance.RemoveFromCityEvents(Assets.Script.UI.CityEventType.COP, this.holdCityId);
                    }
                    return completed;

                case WorldReactionType.GOVERNMENT_ACTION:
                    // The region lookup indexes the region dictionary directly, so a nonzero
                    // affectRegionId must be a key there.
                    if ((this.affectRegionId != 0) && WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetRegionDestroyed())
                    {
                        completed = true;
                        this.result = ResultType.FAIL;
                        return completed;
                    }
                    if ((this.holdCityId != 0) && WorldManager.Instance.GetSourceNode(this.holdCityId).GetIsDestroyed())
                    {
                        completed = true;
                        this.result = ResultType.FAIL;
                        return completed;
                    }
                    // A countdown of zero or more means still running. The outcome is judged only
                    // once the countdown drops below zero.
                    if (this.countdownTurn >= 0)
                    {
                        return completed;
                    }
                    completed = true;
                    this.GetResult();
                    return completed;

                case WorldReactionType.REGION_REQUIREMENT:
                    // Every way a REGION_REQUIREMENT can end removes its ability ids from the
                    // shared requireAbilities collection of the current world reaction. This keeps
                    // those abilities from staying required after the reaction is gone.
                    if ((this.affectRegionId != 0) && WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetRegionDestroyed())
                    {
                        for (int j = 0; j < this.modifyAblities.Count; j++)
                        {
                            if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[j]))
                            {
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[j]);
                            }
                        }
                        completed = true;
                        this.result = ResultType.FAIL;
                        return completed;
                    }
                    if ((this.holdCityId != 0) && WorldManager.Instance.GetSourceNode(this.holdCityId).GetIsDestroyed())
                    {
                        for (int k = 0; k < this.modifyAblities.Count; k++)
                        {
                            if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[k]))
                            {
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[k]);
                            }
                        }
                        completed = true;
                        this.result = ResultType.FAIL;
                        return completed;
                    }
                    if (this.countdownTurn < 0)
                    {
                        for (int m = 0; m < this.modifyAblities.Count; m++)
                        {
                            if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[m]))
                            {
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[m]);
                            }
                        }
                        completed = true;
                        this.GetResult();
                        return completed;
                    }
                    // Before expiry, a reaction with abilities is re-judged on every call, so
                    // learning one of its abilities ends it early as a success. If no listed
                    // ability is learnt, GetResult sets FAIL but the reaction keeps running. A
                    // reaction with an empty list can end only through expiry or destruction.
                    if (this.modifyAblities.Count > 0)
                    {
                        this.GetResult();
                    }
                    if (this.result == ResultType.SUCCESS)
                    {
                        for (int i = 0; i < this.modifyAblities.Count; i++)
                        {
                            if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(this.modifyAblities[i]))
                            {
                                WorldManager.Instance.currentWorldReaction.requireAbilities.Remove(this.modifyAblities[i]);
                            }
                        }
                        completed = true;
                    }
                    return completed;

                case WorldReactionType.BUILD_SHELTER:
                {
                    // An empty NewShelterCityList leaves allSheltersDestroyed true, so the
                    // reaction fails at once. Entries equal to 0 are skipped and do not count as
                    // live shelters.
                    Assets.Script.Data.Region region = WorldManager.Instance.TryGetRegionByRegionId(this.shelterRegionId);
                    bool allSheltersDestroyed = true;
                    for (int n = 0; n < region.NewShelterCityList.Count; n++)
                    {
                        int shelterCityId = region.NewShelterCityList[n];
                        if ((shelterCityId != 0) && !WorldManager.Instance.GetSourceNode(shelterCityId).GetIsDestroyed())
                        {
                            allSheltersDestroyed = false;
                        }
                    }
                    if (allSheltersDestroyed)
                    {
                        completed = true;
                        this.result = ResultType.FAIL;
                        return completed;
                    }
                    if (this.countdownTurn >= 0)
                    {
                        return completed;
                    }
                    completed = true;
                    this.GetResult();
                    return completed;
                }
                // Covers MODIFIED_SECRETLY, MODIFIED_ABOVE_BOARD and NONE. These fail only when
                // their region is destroyed. On expiry, GetResult falls through to SUCCESS for
                // them.
                default:
                    if ((this.affectRegionId != 0) && WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetRegionDestroyed())
                    {
                        completed = true;
                        this.result = ResultType.FAIL;
                        return completed;
                    }
                    if (this.countdownTurn >= 0)
                    {
                        return completed;
                    }
                    completed = true;
                    this.GetResult();
                    return completed;
            }
        }

        /// <summary>
        /// Posts a world-wide headline that the COP vote did not pass. It is filed under the host
        /// city's region, and the first matching static city record must exist.
        /// </summary>
        private void AddCOPNotPassToTopNews(int cityId)
        {
            List<Assets.Script.Plugin.Models.RegionCityStatic> list = Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.StaticSync.StaticDataManager>.Instance.Filter<Assets.Script.Plugin.Models.RegionCityStatic>(obj => obj.Id == cityId);
            int belongRegion = list[0].BelongRegion;
            WorldManager.Instance.AddToTopNewsList(belongRegion, null, Assets.Script.Data.ENewsType.D, Assets.Script.Data.ENamePosition.NONE, Assets.Script.UI.ELocType.COP_RESULT_NOT_PASS, Assets.Script.Data.ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Posts the passing headline, filed under the host city's region and shown in both the
        /// world and region news areas. Non-SCENARIO3 COP reactions name the ability group and
        /// choose a ban or restrict wording. SCENARIO3 names either the whole world, when
        /// reduceCarbonRegionId is 0, or that region's abbreviation.
        /// </summary>
        private void AddCOPPassToTopNews(int cityId, WorldReactionData data)
        {
            List<Assets.Script.Plugin.Models.RegionCityStatic> cityList = Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.StaticSync.StaticDataManager>.Instance.Filter<Assets.Script.Plugin.Models.RegionCityStatic>(obj => obj.Id == cityId);
            List<string> wildcardText = new List<string>();
            int belongRegion = cityList[0].BelongRegion;
            if (data.type != WorldReactionType.COP_SCENARIO3)
            {
                wildcardText.Add(this.locGroupName);
                Assets.Script.UI.ELocType locText;
                if (data.banFlag == 1)
                {
                    locText = Assets.Script.UI.ELocType.COP_BAN;
                }
                else
                {
                    locText = Assets.Script.UI.ELocType.COP_RESTRICT;
                }
                WorldManager.Instance.AddToTopNewsList(belongRegion, wildcardText, Assets.Script.Data.ENewsType.B, Assets.Script.Data.ENamePosition.BEHIND, locText, Assets.Script.Data.ENewsArea.BOTH, TimeManager.Instance.GameTime);
            }
            else if (data.reduceCarbonRegionId == 0)
            {
                wildcardText.Add("LOC_World");
                WorldManager.Instance.AddToTopNewsList(belongRegion, wildcardText, Assets.Script.Data.ENewsType.B, Assets.Script.Data.ENamePosition.BEHIND, Assets.Script.UI.ELocType.COP_SCENARIO2_WORLD, Assets.Script.Data.ENewsArea.BOTH, TimeManager.Instance.GameTime);
            }
            else
            {
                wildcardText.Add("LOC_UI_Ability_Tab_Abbr_" + data.reduceCarbonRegionId.ToString());
                WorldManager.Instance.AddToTopNewsList(belongRegion, wildcardText, Assets.Script.Data.ENewsType.B, Assets.Script.Data.ENamePosition.BEHIND, Assets.Script.UI.ELocType.COP_SCENARIO2_REGION, Assets.Script.Data.ENewsArea.BOTH, TimeManager.Instance.GameTime);
            }
        }

        /// <summary>
        /// Posts one region's vote as news. A yes uses news type A and a no uses type C, and
        /// neither has a wildcard.
        /// </summary>
        private void AddCOPVoteToTopNews(Assets.Script.Data.Region region, bool result)
        {
            int regionId = region.regionId;
            if (result)
            {
                WorldManager.Instance.AddToTopNewsList(regionId, null, Assets.Script.Data.ENewsType.A, Assets.Script.Data.ENamePosition.NONE, Assets.Script.UI.ELocType.COP_VOTE_YES, Assets.Script.Data.ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
            else
            {
                WorldManager.Instance.AddToTopNewsList(regionId, null, Assets.Script.Data.ENewsType.C, Assets.Script.Data.ENamePosition.NONE, Assets.Script.UI.ELocType.COP_VOTE_NO, Assets.Script.Data.ENewsArea.REGION, TimeManager.Instance.GameTime);
            }
        }

        /// <summary>
        /// Like the fine headline in AddGAToTopNews, this posts only when the game language is
        /// simplified or traditional Chinese.
        /// </summary>
        private void AddRegionRequirementAddMoneyToTopNews()
        {
            if ((Assets.Script.Localization.LocalizationManager.Instance.LocalizationLanguage == Assets.Script.Localization.LocalizationManager.ELanguage.CHINESE_SIMPLIFIED) || (Assets.Script.Localization.LocalizationManager.Instance.LocalizationLanguage == Assets.Script.Localization.LocalizationManager.ELanguage.CHINESE_TRADITIONAL))
            {
                List<string> wildcardText = new List<string>();
                WorldManager.Instance.AddToTopNewsList(this.affectRegionId, wildcardText, Assets.Script.Data.ENewsType.C, Assets.Script.Data.ENamePosition.NONE, Assets.Script.UI.ELocType.LOCAL_NEEDS_EVENT_SHORT, Assets.Script.Data.ENewsArea.BOTH, TimeManager.Instance.GameTime);
            }
        }

        /// <summary>
        /// Names the fulfilled ability's group and this reaction's region, and files the headline
        /// under the ability's own region. The group is found by a substring test on its
        /// ContainAbility text. For id 12, a group listing "112;5" also matches, and the first
        /// match in the filter's order is used.
        /// </summary>
        private void AddRegionRequirementToTopNews(int abilityId)
        {
            List<Assets.Script.Plugin.Models.AbilityGroupStatic> abilityGroupCollect = Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.StaticSync.StaticDataManager>.Instance.Filter<Assets.Script.Plugin.Models.AbilityGroupStatic>(obj => obj.ContainAbility.Contains(abilityId.ToString()));
            int belongRegionId = AbilityManager.Instance.AbilityDictionary[abilityId].belongRegionId;
            List<string> wildcardText = new List<string>();
            wildcardText.Add(abilityGroupCollect[0].LocGroupName);
            wildcardText.Add("LOC_UI_Ability_Tab_Abbr_" + this.affectRegionId.ToString());
            WorldManager.Instance.AddToTopNewsList(belongRegionId, wildcardText, Assets.Script.Data.ENewsType.C, Assets.Script.Data.ENamePosition.BEHIND, Assets.Script.UI.ELocType.LOCAL_NEEDS_EVENT, Assets.Script.Data.ENewsArea.BOTH, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Collects the ids of all prerequisites of an ability, depth first, with each
        /// prerequisite's own prerequisites listed before it. If A needs B and B needs C, the
        /// result is [C, B]. Zero entries are skipped. A shared prerequisite appears once per path
        /// that reaches it, and the unlock chain must not be cyclic or the recursion never ends.
        /// </summary>
        private List<int> _GetConditionList(int abilityId)
        {
            List<int> conditions = new List<int>();
            Assets.Script.Data.LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilityId];
            for (int i = 0; i < ability.UnlockConditions.Count; i++)
            {
                if (ability.UnlockConditions[i] != 0)
                {
                    List<int> subConditions = this._GetConditionList(ability.UnlockConditions[i]);
                    for (int j = 0; j < subConditions.Count; j++)
                    {
                        conditions.Add(subConditions[j]);
                    }
                    conditions.Add(ability.UnlockConditions[i]);
                }
            }
            return conditions;
        }

        /// <summary>
        /// Judges the outcome when a reaction ends or, for REGION_REQUIREMENT, on each check, and
        /// posts the matching news. Types without their own case are SUCCESS by default.
        /// </summary>
        private void GetResult()
        {
            switch (this.type)
            {
                case WorldReactionType.COP_VOTE:
                {
                    float approveCount = 0f;
                    float regionCount = 0f;
                    // Only surviving regions vote. A region approves when its awareness percent
                    // reaches completeAwareness divided by 100. With completeAwareness 60, a
                    // region at 0.65 approves and one at 0.55 does not.
                    foreach (Assets.Script.Data.Region region in WorldManager.Instance.GetRegionDictionary().Values)
                    {
                        if (!region.GetRegionDestroyed())
                        {
                            regionCount += 1f;
                            if (region.GetAwarenessPercent >= (this.completeAwareness / 100f))
                            {
                                approveCount += 1f;
                                this.AddCOPVoteToTopNews(region, true);
                            }
                            else
                            {
                                this.AddCOPVoteToTopNews(region, false);
                            }
                        }
                    }
                    // A tie passes: 3 approvals out of 6 gives 0.5. If every region is destroyed,
                    // 0/0 in float is NaN, the comparison is false, and the vote fails.
                    if ((approveCount / regionCount) >= 0.5f)
                    {
                        this.result = ResultType.SUCCESS;
                        this.AddCOPPassToTopNews(this.holdCityId, this);
                        // CopApproveTime counts passed COP votes, and only this branch increments
                        // it.
                        WorldManager.Instance.CopApproveTime++;
                    }
                    else
                    {
                        this.result = ResultType.FAIL;
                        this.AddCOPNotPassToTopNews(this.holdCityId);
                    }
                    return;
                }
                // A SCENARIO3 reaction that reaches expiry always passes. It can fail only through
                // host-city destruction in CheckComplete.
                case WorldReactionType.COP_SCENARIO3:
                    this.result = ResultType.SUCCESS;
                    this.AddCOPPassToTopNews(this.holdCityId, this);
                    return;

                case WorldReactionType.GOVERNMENT_ACTION:
                    // A government action without abilities succeeds unconditionally. Otherwise it
                    // needs the affected region's awareness to reach the threshold.
                    if (this.modifyAblities.Count == 0)
                    {
                        this.result = ResultType.SUCCESS;
                        return;
                    }
                    if (WorldManager.Instance.GetRegionDictionary()[this.affectRegionId].GetAwarenessPercent >= (this.completeAwareness / 100f))
                    {
                        this.result = ResultType.SUCCESS;
                        return;
                    }
                    this.result = ResultType.FAIL;
                    return;

                case WorldReactionType.BUILD_SHELTER:
                    // Judged on the shelter region's awareness, which must be a key in the region
                    // dictionary.
                    if (WorldManager.Instance.GetRegionDictionary()[this.shelterRegionId].GetAwarenessPercent >= (this.completeAwareness / 100f))
                    {
                        this.result = ResultType.SUCCESS;
                        return;
                    }
                    this.result = ResultType.FAIL;
                    return;

                case WorldReactionType.REGION_REQUIREMENT:
                    if (this.modifyAblities.Count == 0)
                    {
                        this.result = ResultType.SUCCESS;
                        this.AddRegionRequirementAddMoneyToTopNews();
                        return;
                    }
                    else
                    {
                        // Walks the abilities from last to first and stops at the first one the
                        // player has learnt. Only that ability gets a headline. For the list [5,
                        // 9], 9 is checked first; if only 5 is learnt, the result is SUCCESS with
                        // news about 5. If none is learnt, the result ends as FAIL.
                        for (int i = this.modifyAblities.Count - 1; i >= 0; i--)
                        {
                            Assets.Script.Data.LearntAbility ability = AbilityManager.Instance.AbilityDictionary[this.modifyAblities[i]];
                            if (AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                            {
                                this.result = ResultType.SUCCESS;
                                this.AddRegionRequirementToTopNews(this.modifyAblities[i]);
                                break;
                            }
                            this.result = ResultType.FAIL;
                        }
                    }
                    return;
            }
            this.result = ResultType.SUCCESS;
        }

        /// <summary>
        /// Save keys are the SaveLoadItem member's integer as text, so ID becomes "0" and
        /// AFFECTREGIONID becomes "5". Reordering or inserting enum members changes the keys and
        /// breaks existing saves.
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int) item).ToString();
        }

        /// <summary>
        /// Writes only the runtime values. Every static setting is restored on load from the table
        /// row found by Id.
        /// </summary>
        public Dictionary<string, object> Serialize(Assets.Script.SaveLoad.SerializationContext context)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary[this.T(SaveLoadItem.ID)] = this.Id;
            dictionary[this.T(SaveLoadItem.COUNTDOWNTURN)] = this.countdownTurn;
            dictionary[this.T(SaveLoadItem.HOLDCITYID)] = this.holdCityId;
            // The result is stored as its integer value and cast back in Deserialize.
            dictionary[this.T(SaveLoadItem.RESULT)] = (int) this.result;
            dictionary[this.T(SaveLoadItem.MAXCOUNTDOWN)] = this.maxCountdown;
            dictionary[this.T(SaveLoadItem.AFFECTREGIONID)] = this.affectRegionId;
            return dictionary;
        }

        /// <summary>
        /// Rebuilds the static settings from the table row first and then overwrites the runtime
        /// fields. The order matters because the table initializer resets countdownTurn,
        /// maxCountdown and affectRegionId. Convert.ToInt32 accepts whatever boxed numeric type the
        /// save data holds.
        /// </summary>
        public void Deserialize(Assets.Script.SaveLoad.SerializationContext context, Assets.Script.Utilities.CWDictionary<string, object> data)
        {
            Assets.Script.Plugin.Models.WorldReactionTableStatic reactionTable = Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.StaticSync.StaticDataManager>.Instance.Get<Assets.Script.Plugin.Models.WorldReactionTableStatic>(Convert.ToInt32(data[this.T(SaveLoadItem.ID)]));
            this.initializeStaticProperty(reactionTable);
            this.countdownTurn = Convert.ToInt32(data[this.T(SaveLoadItem.COUNTDOWNTURN)]);
            this.holdCityId = Convert.ToInt32(data[this.T(SaveLoadItem.HOLDCITYID)]);
            this.result = (ResultType) Convert.ToInt32(data[this.T(SaveLoadItem.RESULT)]);
            this.maxCountdown = Convert.ToInt32(data[this.T(SaveLoadItem.MAXCOUNTDOWN)]);
            this.affectRegionId = Convert.ToInt32(data[this.T(SaveLoadItem.AFFECTREGIONID)]);
        }

        /// <summary>
        /// NONE means not yet decided. CheckComplete and GetResult are the only code here that set
        /// SUCCESS or FAIL.
        /// </summary>
        public enum ResultType
        {
            NONE,
            SUCCESS,
            FAIL
        }

        /// <summary>
        /// The values of these members are the on-disk keys produced by T, so their order is part
        /// of the save format.
        /// </summary>
        private enum SaveLoadItem
        {
            ID,
            COUNTDOWNTURN,
            HOLDCITYID,
            RESULT,
            MAXCOUNTDOWN,
            AFFECTREGIONID
        }
    }
}

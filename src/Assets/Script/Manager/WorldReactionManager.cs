/*
 * Turns the static world-reaction table into runtime reaction objects and advances the active ones
 * once per period. Initialize builds reactionDictionaryByType from every table row, grouped by
 * type, and then calls Reset. UpdatePerPeriod ticks each active reaction. When a reaction
 * completes, it moves the reaction's Id to usedReactionList and, according to its type and result,
 * bumps WorldManager counters, posts a news line or queues a news popup. activeReactionList,
 * usedReactionList and currentWorldReaction are the state that Serialize and Deserialize carry
 * across saves.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.UI;
using Assets.Script.Localization;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Handle things about reaction except battle
    /// </summary>
    public class WorldReactionManager : ISerializableData
    {
        /// <summary>
        /// Runtime reactions keyed by their table WorldReactionType, built once in Initialize;
        /// Reset does not touch it, so the catalogue survives a game reset.
        /// </summary>
        public Dictionary<int, List<WorldReactionData>> reactionDictionaryByType = new Dictionary<int, List<WorldReactionData>>();
        /// <summary>
        /// Reactions currently running; UpdatePerPeriod removes each one in the same pass in which
        /// CheckComplete first returns true.
        /// </summary>
        public List<WorldReactionData> activeReactionList = new List<WorldReactionData>();
        /// <summary>
        /// Ids of completed reactions, whether they succeeded or failed; appended in completion
        /// order and saved as-is.
        /// </summary>
        public List<int> usedReactionList = new List<int>();
        /// <summary>
        /// Counters such as copTimes, governmentActionTimes, regionRequirementTimes and
        /// shelterBuildTimes that gate the one-off news lines in UpdatePerPeriod; Reset replaces it
        /// with a fresh instance.
        /// </summary>
        public CurrentWorldReaction currentWorldReaction = new CurrentWorldReaction();

        public void Initialize()
        {
            // The predicate returns true for every row, so this yields the whole
            // WorldReactionTableStatic table.
            var worldReactionList = StaticDataManager.Instance.Filter<WorldReactionTableStatic>(obj =>
            {
                return true;
            });

            var size = worldReactionList.Count;
            for (int i = 0; i < size; ++i)
            {
                WorldReactionTableStatic staticdata = worldReactionList[i];
                WorldReactionData data = new WorldReactionData();
                data.initializeStaticProperty(staticdata);
                // Creates the bucket the first time a type is seen; for example, rows of types 2,
                // 5 and 2 produce two keys, with key 2 holding two entries in table order.
                if (!this.reactionDictionaryByType.ContainsKey(staticdata.WorldReactionType))
                {
                    this.reactionDictionaryByType[staticdata.WorldReactionType] = new List<WorldReactionData>();
                }

                this.reactionDictionaryByType[staticdata.WorldReactionType].Add(data);
            }

            // Clears per-game state only after the catalogue exists, so a freshly initialized
            // manager starts with no active or used reactions.
            Reset();
        }

        /// <summary>
        /// Discards per-game progress (active, used and counter state) while keeping
        /// reactionDictionaryByType.
        /// </summary>
        public void Reset()
        {
            this.currentWorldReaction = new CurrentWorldReaction();
            this.activeReactionList.Clear();
            this.usedReactionList.Clear();
        }

        /// <summary>
        /// Called once per period. Each active reaction is ticked and tested for completion, and a
        /// completed one produces its side effects through the success or failure switch below.
        /// </summary>
        public void UpdatePerPeriod()
        {
            //Not excute before pre-sequence start.
            if(WorldManager.Instance.IsSequenceStart)
            {
                // Nothing is ticked or completed while WorldManager reports IsSequenceStart as
                // true.
                return;
            }

            // Walks backwards so that removing the current element does not shift the reactions
            // not yet visited.
            for(int i = this.activeReactionList.Count - 1; i >= 0; --i)
            {
                var reaction = this.activeReactionList[i];
                reaction.UpdatePerPeriod();
                if(reaction.CheckComplete())
                {
                    // The Id is recorded before the result is inspected, so failed reactions also
                    // count as used.
                    this.usedReactionList.Add(reaction.Id);
                    this.activeReactionList.Remove(reaction);

                    if(reaction.result == WorldReactionData.ResultType.SUCCESS)
                    {
                        // Only successful reactions are passed to UpdateReaction, and this happens
                        // before the counter checks in the switch below read currentWorldReaction.
                        this.currentWorldReaction.UpdateReaction(reaction);

                        //Calculate Earth Action.
                        switch (reaction.type)
                        {
                            // Each completed COP_VOTE adds one to EarthActionTotalTimes. The news
                            // line is posted only when copTimes reads exactly 1, and incrementing
                            // it to 2 makes further completions skip the message until the counter
                            // reads 1 again.
                            case WorldReactionType.COP_VOTE: // give time because treaty
                                WorldManager.Instance.EarthActionTotalTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    this.currentWorldReaction.copTimes++;

                                    // Built as a popup record, but in this case it only supplies
                                    // title, content and object names to the scrolling text and is
                                    // not queued anywhere.
                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    scrollNews.objNames = new List<string>();
                                    scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);
                                    scrollNews.objNames.Add(reaction.locGroupName);
                                    scrollNews.imgIndex = reaction.pictureComplete;
                                    scrollNews.hostExpression = reaction.hostExpressionComplete;
                                    scrollNews.panelStyle = 1;

                                    // The localized title is formatted with the object-name
                                    // contents, here the reaction's group name, and sent to the
                                    // HUD ticker.
                                    string message = NewsManager.Instance.FormatNewsText(scrollNews.title, scrollNews.GetObjNameContents());
                                    // The as-cast gives null if the registered panel is not a
                                    // Panel_InGameHUD, and the next line dereferences it.
                                    var panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                    panelInGameHUD.AddScrollingNews(1, message);
                                }
                                break;
                            // Same as COP_VOTE, except that the object name is a region
                            // abbreviation key, added only when reduceCarbonRegionId is positive;
                            // with 0 the list stays empty.
                            case WorldReactionType.COP_SCENARIO3: // give time because treaty
                                WorldManager.Instance.EarthActionTotalTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    this.currentWorldReaction.copTimes++;

                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    scrollNews.objNames = new List<string>();
                                    scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);
                                    if(reaction.reduceCarbonRegionId > 0)
                                    {
                                        scrollNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.reduceCarbonRegionId);
                                    }
                                    scrollNews.imgIndex = reaction.pictureComplete;
                                    scrollNews.hostExpression = reaction.hostExpressionComplete;
                                    scrollNews.panelStyle = 1;

                                    string message = NewsManager.Instance.FormatNewsText(scrollNews.title, scrollNews.GetObjNameContents());
                                    var panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                    panelInGameHUD.AddScrollingNews(1, message);
                                }
                                break;
                            case WorldReactionType.GOVERNMENT_ACTION: // give time because treaty
                                // AddGAToTopNews runs on every successful government action,
                                // before and independent of the governmentActionTimes gate.
                                reaction.AddGAToTopNews();
                                WorldManager.Instance.EarthActionTotalTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.governmentActionTimes == 1)
                                {
                                    this.currentWorldReaction.governmentActionTimes++;

                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    scrollNews.objNames = new List<string>();
                                    scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);

                                    // The order of the object names matters to FormatNewsText: the
                                    // region abbreviation key comes first and then the group name;
                                    // for example, affectRegionId 4 gives
                                    // "LOC_UI_Ability_Tab_Abbr_4".
                                    scrollNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.affectRegionId);
                                    scrollNews.objNames.Add(reaction.locGroupName);
                                    scrollNews.imgIndex = reaction.pictureComplete;
                                    scrollNews.hostExpression = reaction.hostExpressionComplete;
                                    scrollNews.panelStyle = 1;

                                    string message = NewsManager.Instance.FormatNewsText(scrollNews.title, scrollNews.GetObjNameContents());
                                    var panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                    panelInGameHUD.AddScrollingNews(1, message);
                                }
                                break;
                            case WorldReactionType.REGION_REQUIREMENT: // give time because treaty
                                // Region requirements advance RRTime instead of
                                // EarthActionTotalTimes, so they do not count toward the
                                // earth-action totals.
                                WorldManager.Instance.RRTime++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.regionRequirementTimes == 1)
                                {
                                    this.currentWorldReaction.regionRequirementTimes++;

                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    scrollNews.objNames = new List<string>();
                                    scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);

                                    scrollNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.affectRegionId);
                                    scrollNews.objNames.Add(reaction.locGroupName);
                                    scrollNews.imgIndex = reaction.pictureComplete;
                                    scrollNews.hostExpression = reaction.hostExpressionComplete;
                                    scrollNews.panelStyle = 0;

                                    // Unlike the other cases, the ticker text is built from the
                                    // content string rather than the title, and the popup uses
                                    // panelStyle 0.
                                    string message = NewsManager.Instance.FormatNewsText(scrollNews.content, scrollNews.GetObjNameContents());
                                    var panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                    panelInGameHUD.AddScrollingNews(1, message);
                                }
                                break;
                            case WorldReactionType.BUILD_SHELTER: // give time because extra shelter
                                // A successful shelter build counts as an earth action; its news
                                // goes to the popup queue rather than the ticker.
                                WorldManager.Instance.EarthActionTotalTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.shelterBuildTimes == 1)
                                {
                                    this.currentWorldReaction.shelterBuildTimes++;
                                
                                    // The dereference below assumes that shelterRegionId resolves
                                    // to a region.
                                    Region region = WorldManager.Instance.TryGetRegionByRegionId(reaction.shelterRegionId);
                                    string locStr = string.Empty;
                                    // Joins the new shelter city keys with ", "; for example, a
                                    // list of 3 and 7 gives "LOC_City_3, LOC_City_7", and an empty
                                    // list gives an empty string.
                                    for (int i2 = 0, length = region.NewShelterCityList.Count; i2 < length; i2++)
                                    {
                                        if (i2 != 0)
                                        {
                                            locStr += ", ";
                                        }
                                        locStr += "LOC_City_" + region.NewShelterCityList[i2];
                                    }

                                    // This popup is inserted at index 0 of
                                    // NewsManager.PanelNewsList, ahead of entries already waiting
                                    // there, instead of becoming a scrolling line.
                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    scrollNews.objNames = new List<string>();
                                    scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleComplete);
                                    scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentComplete);

                                    scrollNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.shelterRegionId);
                                    scrollNews.objNames.Add(locStr);
                                    scrollNews.imgIndex = reaction.pictureComplete;
                                    scrollNews.hostExpression = reaction.hostExpressionComplete;
                                    scrollNews.panelStyle = 1;

                                    //Insert to top of the list.
                                    NewsManager.Instance.PanelNewsList.Insert(0, scrollNews);
                                }
                                break;
                        }
                    }
                    else
                    {
                        //Calculate Earth Action.
                        switch(reaction.type)
                        {
                            // Failures add one to both EarthActionTotalTimes and
                            // EarthActionFailTimes. UpdateReaction is not called here, so the
                            // counter read below is whatever earlier successes left.
                            case WorldReactionType.COP_VOTE:// give time because treaty
                                WorldManager.Instance.EarthActionTotalTimes++;
                                WorldManager.Instance.EarthActionFailTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    this.currentWorldReaction.copTimes++;

                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    // All failure messages use panelStyle 0, set before the title
                                    // and content are chosen.
                                    scrollNews.panelStyle = 0;
                                    scrollNews.objNames = new List<string>();
                                    // Picks the destroy texts and image if the reaction's hold
                                    // city node is destroyed, and the cancel texts otherwise. Both
                                    // variants name the city through its "LOC_City_" key.
                                    if(WorldManager.Instance.GetSourceNode(reaction.holdCityId).GetIsDestroyed())
                                    {
                                        scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleDestroy);
                                        scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentDestroy);
                                        scrollNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        scrollNews.imgIndex = reaction.pictureDestroy;
                                        scrollNews.hostExpression = reaction.hostExpressionDestroy;
                                    }
                                    else
                                    {
                                        scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleCancel);
                                        scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentCancel);
                                        scrollNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        scrollNews.imgIndex = reaction.pictureCancel;
                                        scrollNews.hostExpression = reaction.hostExpressionCancel;
                                    }

                                    string message = NewsManager.Instance.FormatNewsText(scrollNews.title, scrollNews.GetObjNameContents());
                                    var panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                    panelInGameHUD.AddScrollingNews(1, message);
                                }
                                break;
                            // Handled the same way as a failed COP_VOTE, sharing the same copTimes
                            // gate.
                            case WorldReactionType.COP_SCENARIO3:// give time because treaty
                                WorldManager.Instance.EarthActionTotalTimes++;
                                WorldManager.Instance.EarthActionFailTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.copTimes == 1)
                                {
                                    this.currentWorldReaction.copTimes++;

                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    scrollNews.panelStyle = 0;
                                    scrollNews.objNames = new List<string>();
                                    if (WorldManager.Instance.GetSourceNode(reaction.holdCityId).GetIsDestroyed())
                                    {
                                        scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleDestroy);
                                        scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentDestroy);
                                        scrollNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        scrollNews.imgIndex = reaction.pictureDestroy;
                                        scrollNews.hostExpression = reaction.hostExpressionDestroy;
                                    }
                                    else
                                    {
                                        scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleCancel);
                                        scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentCancel);
                                        scrollNews.objNames.Add("LOC_City_" + reaction.holdCityId);
                                        scrollNews.imgIndex = reaction.pictureCancel;
                                        scrollNews.hostExpression = reaction.hostExpressionCancel;
                                    }

                                    string message = NewsManager.Instance.FormatNewsText(scrollNews.title, scrollNews.GetObjNameContents());
                                    var panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                    panelInGameHUD.AddScrollingNews(1, message);
                                }
                                break;
                            case WorldReactionType.GOVERNMENT_ACTION:// give time because treaty
                                // A failed government action is counted like the others, but
                                // AddGAToTopNews is not called on this path.
                                WorldManager.Instance.EarthActionTotalTimes++;
                                WorldManager.Instance.EarthActionFailTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.governmentActionTimes == 1)
                                {
                                    this.currentWorldReaction.governmentActionTimes++;

                                    NewsPopup scrollNews = new NewsPopup();
                                    scrollNews.ID = 0;
                                    scrollNews.priorityType = SequencePriorityType.MUST_SHOW;
                                    scrollNews.tutorialType = TutorialType.NONE;
                                    scrollNews.affectWorldType = "0";
                                    scrollNews.lastTime = 10;
                                    scrollNews.delayTime = 0;
                                    scrollNews.panelStyle = 0;
                                    scrollNews.objNames = new List<string>();

                                    // If the affected region is destroyed, or the hold city is set
                                    // and destroyed, this break leaves the switch with no ticker
                                    // line, although governmentActionTimes was already
                                    // incremented. A holdCityId of 0 skips the city check.
                                    if(WorldManager.Instance.GetRegionDictionary()[reaction.affectRegionId].GetRegionDestroyed() || 
                                       (reaction.holdCityId != 0 && WorldManager.Instance.GetSourceNode(reaction.holdCityId).GetIsDestroyed()))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        scrollNews.title = LocalizationManager.Instance.GetText(reaction.locTitleCancel);
                                        scrollNews.content = LocalizationManager.Instance.GetText(reaction.locContentCancel);

                                        scrollNews.objNames.Add("LOC_UI_Ability_Tab_Abbr_" + reaction.affectRegionId);
                                        scrollNews.objNames.Add(reaction.locGroupName);
                                        scrollNews.imgIndex = reaction.pictureCancel;
                                        scrollNews.hostExpression = reaction.hostExpressionCancel;
                                    }

                                    string message = NewsManager.Instance.FormatNewsText(scrollNews.title, scrollNews.GetObjNameContents());
                                    var panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                    panelInGameHUD.AddScrollingNews(1, message);
                                }
                                break;
                            case WorldReactionType.BUILD_SHELTER:// give time because extra shelter
                                // On failure, the region's pending NewShelterCityList is emptied,
                                // so the cities listed for this shelter build are dropped.
                                Region region = WorldManager.Instance.TryGetRegionByRegionId(reaction.shelterRegionId);

                                region.NewShelterCityList.Clear();

                                WorldManager.Instance.EarthActionTotalTimes++;
                                WorldManager.Instance.EarthActionFailTimes++;

                                //Check if last message was about the same reaction.
                                if (currentWorldReaction.shelterBuildTimes == 1)
                                {
                                    // The counter still advances past 1 on failure, but no message
                                    // is produced for a failed shelter build.
                                    this.currentWorldReaction.shelterBuildTimes++;
                                }
                                break;
                            // A failed region requirement changes no counter and posts nothing.
                            case WorldReactionType.REGION_REQUIREMENT:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        
        ////////////////////////////////////////////////////////////////////////
        // Save / Load

        private enum SaveLoadItem
        {
            /// <summary>
            /// Each member's integer value becomes its save key through T, so reordering or
            /// inserting members changes the keys used in existing saves.
            /// </summary>
            ACTIVEREACTIONLIST,
            USEDREACTIONLIST,
            CURRENTWORLDREACTION,
        }

        /// <summary>
        /// Turns the enum into its numeric string; for example, CURRENTWORLDREACTION becomes "2".
        /// </summary>
        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        /// <summary>
        /// Builds a dictionary with three entries: the serialized active reactions, the used Id
        /// list and the serialized counter object.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var savedData = new Dictionary<string, object>();

            List<object> savedActiveReactionList = new List<object>();
            for (int i = 0; i < this.activeReactionList.Count; ++i)
            {
                var one = this.activeReactionList[i];
                var savedOne = one.Serialize(context);
                savedActiveReactionList.Add(savedOne);
            }

            savedData[T(SaveLoadItem.ACTIVEREACTIONLIST)] = savedActiveReactionList;

            // The list instance itself is stored, not a copy.
            savedData[T(SaveLoadItem.USEDREACTIONLIST)] = this.usedReactionList;

            savedData[T(SaveLoadItem.CURRENTWORLDREACTION)] = this.currentWorldReaction.Serialize(context);

            return savedData;
        }

        /// <summary>
        /// Appends to the existing lists rather than replacing them, so the manager should be in
        /// its Reset state before loading. A missing or mistyped list makes its loop run zero
        /// times.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            List<object> savedActiveReactionList = data[T(SaveLoadItem.ACTIVEREACTIONLIST)] as List<object>;
            for (int i = 0; savedActiveReactionList != null && i < savedActiveReactionList.Count; ++i)
            {
                var one = new WorldReactionData();
                // Each saved reaction is wrapped in a CWDictionary and loaded into a new
                // WorldReactionData.
                var pair = new CWDictionary<string, object>(savedActiveReactionList[i] as Dictionary<string, object>);
                one.Deserialize(context, pair);
                this.activeReactionList.Add(one);
            }

            List<object> savedUsedReactionList = data[T(SaveLoadItem.USEDREACTIONLIST)] as List<object>;
            for (int i = 0; savedUsedReactionList != null && i < savedUsedReactionList.Count; ++i)
            {
                // Convert.ToInt32 accepts any convertible numeric entry, so Ids that come back as
                // long or double still load.
                var one = System.Convert.ToInt32(savedUsedReactionList[i]);
                this.usedReactionList.Add(one);
            }
            
            // The counters are loaded into the existing currentWorldReaction instance rather than
            // a new one.
            var dictionaryCurrentWorldReaction = new CWDictionary<string, object>(data[T(SaveLoadItem.CURRENTWORLDREACTION)] as Dictionary<string, object> );
            this.currentWorldReaction.Deserialize(context, dictionaryCurrentWorldReaction);
        }
    }
}

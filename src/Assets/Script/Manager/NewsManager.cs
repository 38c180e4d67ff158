/*
 * Queued news items are turned into on-screen UI here: small news, ticker (scrolling) news, big
 * news panels and hint popups, kept by one MonoBehaviour reached through a static instance. Each
 * period, OnUpdatePerPeriod first tries the must-show items, then the ordinary ones, then one
 * ticker item, and only after that counts down delay and lifetime on the queued entries. A panel
 * entry whose affectWorldType holds a nonzero numeric code does not just show text. The hundreds
 * band of the code picks a world-reaction type, and a candidate is chosen from WorldManager's
 * per-code reaction lists, filtered by used and active reactions, destroyed regions and ability
 * state. The chosen reaction is then announced on the HUD ticker, the news list or the big panel,
 * and registered with WorldManager. Initialize must run once WorldManager and StaticDataManager
 * are ready, because the small-news methods read the global table it loads; only the scrolling
 * list is written by Serialize and read back by Deserialize.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.UI;
using Assets.Script.Data;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.Localization;

using UnityEngine.UI;

namespace Assets.Script.Manager
{
    /// <summary>
    /// 负责处理新闻实例的更新及其他操作
    /// </summary>
    public class NewsManager : MonoBehaviour
    {

        // Singleton instance
        private static NewsManager _instance;
        /// <summary>
        /// Returns the component that registered itself in Awake; it is null before any Awake has
        /// run and again after that component is destroyed.
        /// </summary>
        public static NewsManager Instance
        {
            get
            {
                return _instance;
            }
        }


        /// <summary>
        /// Small news entries wait here until one is shown or its lifetime runs out in
        /// OnUpdatePerPeriod. Initialize and Reset do not touch this list, so its entries survive
        /// both calls.
        /// </summary>
        public List<NewsSmall> SmallNewsList = new List<NewsSmall>();
        /// <summary>
        /// Ticker entries stay in this list after they are broadcast; isBroadcasted marks them so
        /// OnUpdateScrollingNews skips them. This is the only queue that Serialize writes out.
        /// </summary>
        public List<NewsScrolling> ScrollNewsList = new List<NewsScrolling>();
        /// <summary>
        /// Panel news entries are either titled (they carry their own text) or untitled (they use
        /// the NewsHintStatic row for their ID). In both update passes they are only looked at
        /// after the hint queue.
        /// </summary>
        public List<NewsPopup> PanelNewsList = new List<NewsPopup>();
        /// <summary>
        /// Hint entries are shown through the table path with IsHint set to true, and they are
        /// checked before panel news in HasMustHave, OnUpdateMustHave and OnUpdateNewsHint.
        /// </summary>
        public List<HintPopup> PanelHintList = new List<HintPopup>();

        /// <summary>
        /// Set by Initialize. Both _showSmallNews overloads read SmallNewsMinInterval and
        /// SmallNewsLifetime from it, so no small news can be shown before Initialize has run.
        /// </summary>
        private GlobalTableStatic globalTable;

        /// <summary>
        /// These set how many of the top-ranked candidates a random pick may choose from.
        /// awarenessCandidateCount ranks regions by awareness (government action);
        /// abilityCandidateCount ranks reactions by available abilities (COP vote and government
        /// action). Example: with 5 ranked entries and a value of 3, Random.Range(0, 3) picks one
        /// of the first three.
        /// </summary>
        public int awarenessCandidateCount = 3;
        public int abilityCandidateCount = 3;
        /// <summary>
        /// Threshold on CityHealthPoint used when a COP branch picks its city. If the largest
        /// surviving city reaches it, cities below it are dropped; otherwise every surviving city
        /// stays eligible. Example: largest 520 with limit 400 keeps only cities at 400 or more;
        /// largest 350 keeps them all.
        /// </summary>
        public int poppulationLimit = 400;

        /// <summary>
        /// The first instance to wake becomes the static instance, and any later one removes itself
        /// at once, so Instance keeps pointing at the first.
        /// </summary>
        void Awake()
        {
            // Implementation of singleton pattern
            if (_instance != null)
            {
                // Destroy(this) removes only this component; the GameObject it sits on and its
                // other components stay.
                Destroy(this);
                return;
            }

            _instance = this;
        }

        /// <summary>
        /// The static field is cleared only when the instance being destroyed is the registered
        /// one, so a duplicate removed in Awake cannot wipe out the live manager.
        /// </summary>
        void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }

        /// <summary>
        /// The global table row is chosen by WorldManager.GlobalTableReadLine, so
        /// WorldManager.Instance must exist before this call. The call then rebuilds the scroll,
        /// panel news and hint queues.
        /// </summary>
        public void Initialize()
        {
            //初始化全局
            globalTable = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            // New lists replace any that were filled in the inspector or kept from earlier play;
            // SmallNewsList is left as it is.
            ScrollNewsList = new List<NewsScrolling>();
            PanelNewsList = new List<NewsPopup>();
            PanelHintList = new List<HintPopup>();
            Reset();
        }

        /// <summary>
        /// Empties the scroll, panel news and hint queues in place, so other holders of these list
        /// objects see them empty too; small news entries stay.
        /// </summary>
        public void Reset()
        {
            ScrollNewsList.Clear();
            PanelNewsList.Clear();
            PanelHintList.Clear();
        }

        #region 更新

        // 优先展示必须展示的新闻，否则展示其他新闻，最后处理滚动新闻
        public void OnUpdateAll()
        {
            // The ordinary pass runs only when the must-show pass reports that no hint or panel
            // news was handled. The ticker step runs either way, so each call adds at most one
            // scrolling item.
            if (!OnUpdateMustHave())
            {
                OnUpdateNewsHint();
            }
            OnUpdateScrollingNews();
        }

        /// <summary>
        /// Read-only check: it reports whether a must-show hint or panel news item with no delay
        /// left is waiting, and it changes no queue. For a table-driven item that carries a
        /// world-reaction code, the result turns false when that reaction type has already run in
        /// the current world reaction. Only the first match is used, and hints win over panel news.
        /// </summary>
        public bool HasMustHave()
        {
            bool re = false;
            string affectType = string.Empty;
            string title = string.Empty;
            int result;
            TutorialType tutorialType = TutorialType.NONE;
            // The hint loop never sets title, so a matching hint always goes on to the
            // reaction-code check below.
            for (int i = 0; i < PanelHintList.Count; i++)
            {
                if (PanelHintList[i].mustHave && PanelHintList[i].delayTime == 0)
                {
                    affectType = PanelHintList[i].affectWorldType;
                    tutorialType = PanelHintList[i].tutorialType;
                    re = true;
                    break;
                }
            }
            if (!re)
            {
                // Panel news is scanned only when no hint matched. Its title is kept so that a
                // titled item skips the code check and counts as must-show.
                for (int i = 0; i < PanelNewsList.Count; i++)
                {
                    if (PanelNewsList[i].mustHave && PanelNewsList[i].delayTime == 0)
                    {
                        title = PanelNewsList[i].title;
                        affectType = PanelNewsList[i].affectWorldType;
                        tutorialType = PanelNewsList[i].tutorialType;
                        re = true;
                        break;
                    }
                }
            }
            if (re)
            {
                // Only untitled items with a non-empty code are checked further. Titled items and
                // items with no code keep re as true.
                if (affectType != string.Empty && title == string.Empty)
                {
                    // A code list separated by ';' is reduced to one code picked at random, so the
                    // check may differ between calls. Example: "105;210" gives 105 or 210 with
                    // equal chance. Each part must be an integer string for int.Parse.
                    string[] items = affectType.Split(';');
                    if (items.Length > 1)
                    {
                        result = int.Parse(items[UnityEngine.Random.Range(0, items.Length)]);
                    }
                    else
                    {
                        if (affectType == string.Empty)
                        {
                            result = 0;
                        }
                        else
                        {
                            result = int.Parse(affectType);
                        }
                    }
                    // The hundreds band picks the reaction type: 100–199 vote, 200–299 government
                    // action, 300–399 region requirement, 400–499 secret change, 500–599 open
                    // change, 600–699 shelter, 700–799 scenario three. Example: 215 maps to
                    // GOVERNMENT_ACTION, while 0 or 800 leaves NONE.
                    WorldReactionType type = WorldReactionType.NONE;
                    if (result >= 100 && result < 200)
                    {
                        type = WorldReactionType.COP_VOTE;
                    }
                    else if (result >= 200 && result < 300)
                    {
                        type = WorldReactionType.GOVERNMENT_ACTION;
                    }
                    else if (result >= 300 && result < 400)
                    {
                        type = WorldReactionType.REGION_REQUIREMENT;
                    }
                    else if (result >= 400 && result < 500)
                    {
                        type = WorldReactionType.MODIFIED_SECRETLY;
                    }
                    else if (result >= 500 && result < 600)
                    {
                        type = WorldReactionType.MODIFIED_ABOVE_BOARD;
                    }
                    else if (result >= 600 && result < 700)
                    {
                        type = WorldReactionType.BUILD_SHELTER;
                    }
                    else if (result >= 700 && result < 800)
                    {
                        type = WorldReactionType.COP_SCENARIO3;
                    }
                    // A nonzero counter on the current world reaction cancels the must-show
                    // result. COP_VOTE and COP_SCENARIO3 share copTimes, so either one blocks the
                    // other. The two modified types and NONE have no case here and leave re true.
                    switch (type)
                    {
                        case WorldReactionType.COP_VOTE:
                        case WorldReactionType.COP_SCENARIO3:
                            if (WorldManager.Instance.currentWorldReaction.copTimes != 0)
                            {
                                re = false;
                            }
                            break;
                        case WorldReactionType.GOVERNMENT_ACTION:
                            if (WorldManager.Instance.currentWorldReaction.governmentActionTimes != 0)
                            {
                                re = false;
                            }
                            break;
                        case WorldReactionType.REGION_REQUIREMENT:
                            if (WorldManager.Instance.currentWorldReaction.regionRequirementTimes != 0)
                            {
                                re = false;
                            }
                            break;
                        case WorldReactionType.BUILD_SHELTER:
                            if (WorldManager.Instance.currentWorldReaction.shelterBuildTimes != 0)
                            {
                                re = false;
                            }
                            break;
                    }
                }
            }
            return re;
        }

        // 处理并展示需要优先展示的新闻
        public bool OnUpdateMustHave()
        {
            // This pass runs in three steps: small news, then hints, then panel news. The returned
            // flag reflects only the hint and panel-news steps, so a small news shown here still
            // lets OnUpdateNewsHint run. The hint step runs even when a small news was just shown,
            // but panel news is tried only when the hint step returned false.
            bool re = false;
            // 展示小新闻
            for (int i = 0; i < SmallNewsList.Count; i++)
            {
                if (SmallNewsList[i].mustHave)
                {
                    // The first must-show small news with no delay ends the loop whether or not it
                    // was displayed. If the panel's minimum interval has not yet passed, the entry
                    // stays queued and is tried again on the next call.
                    if (SmallNewsList[i].delayTime == 0)
                    {
                        bool result = false;
                        // A titled entry supplies its own title, content, image and style. An
                        // untitled one takes localized text, picture and style from the
                        // NewsHintStatic row for its ID.
                        if (SmallNewsList[i].title != string.Empty)
                        {
                            result = _showSmallNews(
                                SmallNewsList[i].title, SmallNewsList[i].content, SmallNewsList[i].imgIndex,
                                SmallNewsList[i].GetObjNameContents(), SmallNewsList[i].panelStyle);
                        }
                        else
                        {
                            var smallHint = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(SmallNewsList[i].ID);
                            result = _showSmallNews(smallHint, SmallNewsList[i].GetObjNameContents());
                        }
                        // The entry leaves the queue only after a successful display. Both
                        // branches then break, so at most one small news is handled per call.
                        if (result)
                        {
                            SmallNewsList.RemoveAt(i);
                            break;
                        }
                        break;
                    }
                }
            }
            // 展示提示
            for (int i = 0; i < PanelHintList.Count; i++)
            {
                if (PanelHintList[i].mustHave)
                {
                    if (PanelHintList[i].delayTime == 0)
                    {
                        // The entry's fields are copied into locals before it is removed, because
                        // RemoveAt shifts the rest of the list down.
                        NewsHintStatic city = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(PanelHintList[i].ID);
                        List<string> names = PanelHintList[i].GetObjNameContents();
                        TutorialType tuty = PanelHintList[i].tutorialType;
                        string type = PanelHintList[i].affectWorldType;
                        if (i < PanelHintList.Count)
                        {
                            // The hint is removed before it is shown, so it is gone even when
                            // _showNewsPanel returns false, for example when its reaction code
                            // finds no candidate.
                            PanelHintList.RemoveAt(i);
                        }
                        // re takes the display result. A false here, such as a reaction branch
                        // that showed nothing, lets the panel-news step below still run in this
                        // call.
                        re = _showNewsPanel(
                        city,
                        names, tuty, true, type);//传走hint
                        break;
                    }
                }
            }
            // 展示新闻
            if (!re)
            {
                // Like the hint step, this takes only the first due must-show item and drops it
                // from the queue before showing it.
                for (int i = 0; i < PanelNewsList.Count; i++)
                {
                    if (PanelNewsList[i].mustHave)
                    {
                        if (PanelNewsList[i].delayTime == 0)
                        {
                            // For a titled item the void overload is used, so re is set to true by
                            // hand before the display.
                            if (PanelNewsList[i].title != string.Empty)
                            {
                                string title = PanelNewsList[i].title;
                                string content = PanelNewsList[i].content;
                                List<string> names = PanelNewsList[i].GetObjNameContents();
                                int imageIndex = PanelNewsList[i].imgIndex;
                                int expreIndex = PanelNewsList[i].hostExpression;
                                int paneStyle = PanelNewsList[i].panelStyle;
                                PanelNewsList.RemoveAt(i);
                                re = true;
                                _showNewsPanel(title, content, names, imageIndex, expreIndex, paneStyle);
                            }
                            else
                            {
                                // An untitled item goes through the table and reaction path with
                                // IsHint set to false, and that path's result decides re.
                                NewsHintStatic city = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(PanelNewsList[i].ID);
                                List<string> names = PanelNewsList[i].GetObjNameContents();
                                TutorialType tuty = PanelNewsList[i].tutorialType;
                                string type = PanelNewsList[i].affectWorldType;
                                PanelNewsList.RemoveAt(i);
                                re = _showNewsPanel(
                                city,
                                names, tuty, false, type);
                            }
                            // The break ends the scan after the first due must-show item,
                            // whichever branch handled it.
                            break;
                        }
                    }
                }
            }
            return re;
        }

        // 处理Hint
        public void OnUpdateNewsHint()
        {
            // Same shape as the must-show pass, except that hints and panel news are taken whether
            // or not they are must-show. The small news step below still handles only must-show
            // entries.
            bool flag = false;
            // 展示小新闻
            // 如果面板超出上限，则取消展示
            for (int i = 0; i < SmallNewsList.Count; i++)
            {
                if (SmallNewsList[i].mustHave)
                {
                    if (SmallNewsList[i].delayTime == 0)
                    {
                        bool result = false;
                        if (SmallNewsList[i].title != string.Empty)
                        {
                            // Here the titled entry's own objNames list is passed, not
                            // GetObjNameContents. FormatNewsText removes empty strings from the
                            // list it receives, so this edits the stored list in place.
                            result = _showSmallNews(
                            SmallNewsList[i].title, SmallNewsList[i].content, SmallNewsList[i].imgIndex,
                            SmallNewsList[i].objNames, SmallNewsList[i].panelStyle);
                        }
                        else
                        {
                            var smallHint = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(SmallNewsList[i].ID);
                            result = _showSmallNews(smallHint, SmallNewsList[i].GetObjNameContents());
                        }
                        // Unlike the must-show pass, a failed display does not end the loop, so
                        // later due must-show entries are also tried in the same call.
                        if (result)
                        {
                            SmallNewsList.RemoveAt(i);
                            break;
                        }
                    }
                }
            }


            // This loop has no break, so several due hints can be removed and shown in one call.
            // flag holds the result of the last one shown.
            for (int i = 0; i < PanelHintList.Count; i++)
            {
                if (PanelHintList[i].delayTime == 0)
                {
                    NewsHintStatic city = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(PanelHintList[i].ID);
                    List<string> names = PanelHintList[i].GetObjNameContents();
                    TutorialType tuty = PanelHintList[i].tutorialType;
                    string type = PanelHintList[i].affectWorldType;
                    PanelHintList.RemoveAt(i);
                    flag = _showNewsPanel(
                    city,
                    names, tuty, true, type);//传走hint
                }
            }

            // 展示新闻
            if (!flag)
            {
                // Panel news runs only when no hint display returned true. This loop has no break
                // either, so several due items can be shown in one pass.
                for (int i = 0; i < PanelNewsList.Count; i++)
                {
                    // delayTime alone decides eligibility here; mustHave is not checked.
                    if (PanelNewsList[i].delayTime == 0)
                    {
                        if (PanelNewsList[i].title != string.Empty)
                        {
                            string title = PanelNewsList[i].title;
                            string content = PanelNewsList[i].content;
                            List<string> names = PanelNewsList[i].GetObjNameContents();
                            int imageIndex = PanelNewsList[i].imgIndex;
                            int expreIndex = PanelNewsList[i].hostExpression;
                            int paneStyle = PanelNewsList[i].panelStyle;
                            PanelNewsList.RemoveAt(i);
                            flag = true;
                            _showNewsPanel(title, content, names, imageIndex, expreIndex, paneStyle);
                        }
                        else
                        {
                            NewsHintStatic city = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(PanelNewsList[i].ID);
                            List<string> names = PanelNewsList[i].GetObjNameContents();
                            TutorialType tuty = PanelNewsList[i].tutorialType;
                            string type = PanelNewsList[i].affectWorldType;
                            PanelNewsList.RemoveAt(i);
                            flag = _showNewsPanel(
                            city,
                            names, tuty, false, type);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理广播类新闻，显示到新闻滚动条
        /// </summary>
        public void OnUpdateScrollingNews()
        {
            // Broadcasts the first entry not yet sent. Its localized content is filled with names
            // and passed to the HUD ticker with the table's priority, then the loop stops. With
            // three unsent entries, three calls are needed to send them all. The HUD panel must
            // already exist, because the result of GetPanel is used directly.
            if (ScrollNewsList.Count > 0)
            {
                for (int i = 0; i < ScrollNewsList.Count; i++)
                {
                    if (!ScrollNewsList[i].isBroadcasted)
                    {
                        var news = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(ScrollNewsList[i].ID);

                        Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                        hudPanel.AddScrollingNews(news.Priority, FormatNewsText(LocalizationManager.Instance.GetText(news.LocContent), ScrollNewsList[i].GetObjNameContents()));

                        // The entry is marked, not removed, so it is not broadcast twice and still
                        // gets saved.
                        ScrollNewsList[i].isBroadcasted = true;
                        break;
                    }
                }
            }
        }

        #endregion

        #region 展示

        /// <summary>
        /// 展现小新闻
        /// </summary>
        /// <returns><c>true</c>, if small news was _showed, <c>false</c> otherwise.</returns>
        /// <param name="title">Title.</param>
        /// <param name="content">Content.</param>
        /// <param name="imageIndex">Image index.</param>
        /// <param name="objNames">Object names.</param>
        private bool _showSmallNews(string title, string content, int imageIndex, List<string> objNames, int panelStyle)
        {
            // Throttle: when the panel exists and less than SmallNewsMinInterval of game time has
            // passed since its showGameTime, nothing is shown. Example: interval 10, shown at 95,
            // now 100 gives 5 < 10, so false; at 105 it gives 10, which is not below 10, so it
            // shows. When the panel does not exist yet, the check is skipped.
            Panel_NewsSmall panel_ns = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (panel_ns != null &&
                TimeManager.Instance.gameTime - panel_ns.showGameTime < globalTable.SmallNewsMinInterval)
            {
                return false;
            }

            //首先确定panel是显示着的然后再设置新闻面板的相关内容
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsSmall, false, false);
            // Together with the hide call on the line above, this leaves the panel on screen
            // before its layout is set, even if it was already visible.
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsSmall, true, false);
            // The panel is looked up again because the first lookup may have been null before
            // ShowPanel created it.
            panel_ns = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            // Title and content are filled from the same name list. Lifetime and minimum interval
            // are passed on so the panel can time itself from the same global values the throttle
            // above uses.
            panel_ns.SetLayout(
                FormatNewsText(title, objNames),
                FormatNewsText(content, objNames),
                imageIndex, globalTable.SmallNewsLifetime, globalTable.SmallNewsMinInterval, panelStyle);
            return true;
        }

        /// <summary>
        /// 展现小新闻
        /// </summary>
        /// <returns><c>true</c>, if small news was _showed, <c>false</c> otherwise.</returns>
        /// <param name="table">NewsHint 的静态数据</param>
        /// <param name="objNames">Object names.</param>
        private bool _showSmallNews(NewsHintStatic table, List<string> objNames)
        {
            // Same throttle and show sequence as the titled overload, with the localized title and
            // content, picture and panel style all taken from the table row.
            Panel_NewsSmall panel_ns = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (panel_ns != null &&
                TimeManager.Instance.gameTime - panel_ns.showGameTime < globalTable.SmallNewsMinInterval)
            {
                return false;
            }

            //首先确定panel是显示着的然后再设置新闻面板的相关内容
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsSmall, false, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsSmall, true, false);
            panel_ns = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            panel_ns.SetLayout(
                FormatNewsText(LocalizationManager.Instance.GetText(table.LocTitle), objNames),
                FormatNewsText(LocalizationManager.Instance.GetText(table.LocContent), objNames),
                table.Picture, globalTable.SmallNewsLifetime, globalTable.SmallNewsMinInterval, table.PanelStyle);
            return true;
        }
        /// <summary>
        /// 普通NewsPanel
        /// </summary>
        /// <param name="table">静态数据</param>
        /// <param name="objNames">替换字段中会使用的名字</param>
        /// <param name="IsHint">是不是Hint</param>
        /// <param name="affectType">是否涉及WorldReac的explore类型</param>
        /// <returns></returns>
        private bool _showNewsPanel(NewsHintStatic table, List<string> objNames, TutorialType tutorialType, bool IsHint, string affectType = "0")
        {
            // The code in affectType is parsed the same way HasMustHave parses it. Zero, including
            // an empty string or the default "0", shows the table's own big news; any other value
            // runs the reaction branch for its band. The result is true when big news was shown or
            // a reaction was started in a branch that sets it.
            bool result = false;
            int type = 0;
            string[] items = affectType.Split(';');
            if (items.Length > 1)
            {
                type = int.Parse(items[UnityEngine.Random.Range(0, items.Length)]);
            }
            else
            {
                if (affectType == string.Empty)
                {
                    type = 0;
                }
                else
                {
                    type = int.Parse(affectType);
                }
            }
            // In the reaction branch the caller's names are dropped for a fresh list. objNames
            // feeds title placeholders, while titleObjNames feeds content and ticker placeholders.
            if (type != 0)
            {
                WorldReactionData item = null;
                objNames = new List<string>();
                List<string> titleObjNames = new List<string>();
                WorldReactionType world = WorldReactionType.NONE;
                // A code outside 100–799 leaves NONE, falls to the default case and returns false
                // without showing anything.
                if (type >= 100 && type < 200)
                {
                    world = WorldReactionType.COP_VOTE;
                }
                else if (type >= 200 && type < 300)
                {
                    world = WorldReactionType.GOVERNMENT_ACTION;
                }
                else if (type >= 300 && type < 400)
                {
                    world = WorldReactionType.REGION_REQUIREMENT;
                }
                else if (type >= 400 && type < 500)
                {
                    world = WorldReactionType.MODIFIED_SECRETLY;
                }
                else if (type >= 500 && type < 600)
                {
                    world = WorldReactionType.MODIFIED_ABOVE_BOARD;
                }
                else if (type >= 600 && type < 700)
                {
                    world = WorldReactionType.BUILD_SHELTER;
                }
                else if (type >= 700 && type < 800)
                {
                    world = WorldReactionType.COP_SCENARIO3;
                }
                // 配合WorldManager中的内容，获取可用的item
                Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                switch (world)
                {
                    // COP vote: first gather every surviving city in every surviving region and
                    // track the largest CityHealthPoint, so the poppulationLimit filter can be
                    // applied.
                    case WorldReactionType.COP_VOTE:
                        int maxPoppulationCityId = 0;
                        int maxPoppulation = 0;
                        long maxPoppulationCity = 0;
                        int targetRegionIndex = 0;
                        List<SourceNode> sourceNodeList = new List<SourceNode>();
                        Dictionary<int, short> CanBeTriggeredCount = new Dictionary<int,short>();
                        foreach (Region r in WorldManager.Instance.GetRegionDictionary().Values)
                        {
                            if (r.GetRegionDestroyed())
                            {
                                continue;
                            }
                            foreach (SourceNode n in r.sourceNodeDictionary.Values)
                            {
                                if (n.GetIsDestroyed())
                                {
                                    continue;
                                }
                                sourceNodeList.Add(n);
                                if (n.CityHealthPoint > maxPoppulationCity)
                                {
                                    maxPoppulationCity = n.CityHealthPoint;
                                }
                            }
                        }
                        // The filter runs only when at least one city reaches the limit, which
                        // keeps the list from emptying. Removal walks backwards so RemoveAt does
                        // not skip entries.
                        if (maxPoppulationCity >= poppulationLimit)
                        {
                            for (int i = sourceNodeList.Count - 1; i >= 0; i--)
                            {
                                if (sourceNodeList[i].CityHealthPoint < poppulationLimit)
                                {
                                    sourceNodeList.RemoveAt(i);
                                }
                            }
                        }
                        // A random city from the remaining list hosts the reaction. At least one
                        // surviving city is needed, since index 0 of an empty list cannot be read.
                        maxPoppulationCityId = sourceNodeList[UnityEngine.Random.Range(0, sourceNodeList.Count)].m_sourceId;
                        CanBeTriggeredCount.Clear();
                        maxPoppulation = 0;
                        WorldReactionData candidateItem = null;
                        List<WorldReactionData> candidateList = new List<WorldReactionData>();
                        // Reaction templates are keyed by the full code (for example 105), not by
                        // the band, so the dictionary must hold that exact code.
                        List<WorldReactionData> reactionDataByType = WorldManager.Instance.reactionDictionaryByType[type];
                        // For each template not yet used, this counts the listed abilities that
                        // exist, are not banned and are not learnt, and whose home region, if
                        // known, is not destroyed. A template with no such ability never gets a
                        // dictionary key and is skipped below.
                        for (int i = 0; i < reactionDataByType.Count; i++)
                        {
                            if (WorldManager.Instance.usedReactionList.Contains(reactionDataByType[i].Id))
                            {
                                continue;
                            }
                            List<int> abilities = reactionDataByType[i].modifyAblities;
                            for (int j = 0; j < abilities.Count; j++)
                            {
                                if (!AbilityManager.Instance.AbilityDictionary.ContainsKey(abilities[j]))
                                {
                                    continue;
                                }
                                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilities[j]];
                                Region region = null;
                                bool re = WorldManager.Instance.GetRegionDictionary().TryGetValue(ability.belongRegionId, out region);
                                if (re && region.GetRegionDestroyed())
                                {
                                    continue;
                                }
                                if (ability.IsBan)
                                {
                                    continue;
                                }
                                if (AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                                {
                                    continue;
                                }
                                if (CanBeTriggeredCount.ContainsKey(reactionDataByType[i].Id))
                                {
                                    CanBeTriggeredCount[reactionDataByType[i].Id] = (short)(CanBeTriggeredCount[reactionDataByType[i].Id] + 1);
                                }
                                else
                                {
                                    CanBeTriggeredCount[reactionDataByType[i].Id] = 1;
                                }
                            }
                            // Candidates are ranked by that count: one that beats the running
                            // maximum is appended, and any other is inserted before the first
                            // candidate with a smaller count, or appended. Example counts 3, 1, 2:
                            // [A], then [A, B], then C (2 > 1) goes before B, giving [A, C, B].
                            if (CanBeTriggeredCount.ContainsKey(reactionDataByType[i].Id))
                            {
                                if (CanBeTriggeredCount[reactionDataByType[i].Id] > maxPoppulation)
                                {
                                    maxPoppulation = CanBeTriggeredCount[reactionDataByType[i].Id];
                                    candidateList.Add(reactionDataByType[i]);
                                }
                                else
                                {
                                    bool have = false;
                                    for (int j = 0; j < candidateList.Count; j++)
                                    {
                                        if (CanBeTriggeredCount[reactionDataByType[i].Id] > CanBeTriggeredCount[candidateList[j].Id])
                                        {
                                            have = true;
                                            candidateList.Insert(j, reactionDataByType[i]);
                                            break;
                                        }
                                    }
                                    if (!have)
                                    {
                                        candidateList.Add(reactionDataByType[i]);
                                    }
                                }
                            }
                        }
                        if (candidateList.Count > 0)
                        {
                            // The pick is random among the first min(abilityCandidateCount, list
                            // size) candidates; targetRegionIndex holds that bound. Example: 2
                            // candidates with abilityCandidateCount 3 picks index 0 or 1.
                            targetRegionIndex = abilityCandidateCount > candidateList.Count ? candidateList.Count : abilityCandidateCount;
                            candidateItem = candidateList[UnityEngine.Random.Range(0, targetRegionIndex)];
                        }
                        // A new WorldReactionData is filled from the chosen template and given the
                        // picked city. That new object, not the template, is what goes to the
                        // active list.
                        if (candidateItem != null)
                        {
                            item = new WorldReactionData();
                            item.initializeStaticProperty(candidateItem);
                            item.holdCityId = maxPoppulationCityId;
                        }

                        if (item != null)
                        {
                            result = true;
                            // The announcement (names, optional big news and ticker line) happens
                            // only while copTimes is 0, which then becomes 1. Later COP reactions
                            // are still added to the news list and the active list, but silently.
                            if (WorldManager.Instance.currentWorldReaction.copTimes == 0)
                            {
                                if (WorldManager.Instance.currentWorldReaction.copTimes == 0)
                                {
                                    WorldManager.Instance.currentWorldReaction.copTimes += 1;
                                }
                                // The city name fills the title. For the content, placeholder 0 is
                                // the city, 1 is the countdown and 2 is the localized group name.
                                objNames.Add(LocalizationManager.Instance.GetText("LOC_City_" + maxPoppulationCityId));
                                titleObjNames.Add(LocalizationManager.Instance.GetText("LOC_City_" + maxPoppulationCityId));
                                titleObjNames.Add(item.maxCountdown.ToString());
                                titleObjNames.Add(LocalizationManager.Instance.GetText(item.locGroupName));
                                string result_node = FormatNewsText(
                                    LocalizationManager.Instance.GetText(item.locContentStart),
                                    titleObjNames);
                                // The big panel is shown only when a tutorial type was given, and
                                // it is tied to the host city's transform. The ticker line below
                                // is added either way.
                                if (tutorialType != TutorialType.NONE)
                                {
                                    this._ShowBigNews(FormatNewsText(
                                                                    LocalizationManager.Instance.GetText(item.locTitleStart),
                                                                    objNames), result_node,
                                                        item.pictureStart,
                                                        item.hostExpressionStart, IsHint, tutorialType,
                                                        table.PanelStyle, WorldManager.Instance.GetSourceNode(item.holdCityId).transform);
                                }
                                Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                hudPanel.AddScrollingNews(1, result_node);

                            }
                            NewsList.Instance.AddNewsListItem(NewsListType.COP, maxPoppulationCityId);
                            WorldManager.Instance.activeReactionList.Add(item);
                        }
                        // These two calls sit outside the item check, so top news and city events
                        // record the chosen city even when no template qualified and result stays
                        // false.
                        AddCopOpenToTopNews(maxPoppulationCityId);
                        WorldManager.Instance.AddtoCityEvents(CityEventType.COP, maxPoppulationCityId);
                        break;
                    // Scenario three picks its city the same way as the vote. Its template,
                    // though, is drawn uniformly from the unused ones whose carbon region, if
                    // known, is not destroyed, with no ability ranking and no big news.
                    case WorldReactionType.COP_SCENARIO3:
                        int targetCityId = 0;
                        long targetCityPoppulationLimit = 0;
                        List<SourceNode> hostCities = new List<SourceNode>();
                        Dictionary<int, short> canBeTriggeredDictionary = new Dictionary<int, short>();
                        foreach (Region r in WorldManager.Instance.GetRegionDictionary().Values)
                        {
                            if (r.GetRegionDestroyed())
                            {
                                continue;
                            }
                            foreach (SourceNode n in r.sourceNodeDictionary.Values)
                            {
                                if (n.GetIsDestroyed())
                                {
                                    continue;
                                }
                                hostCities.Add(n);
                                if (n.CityHealthPoint > targetCityPoppulationLimit)
                                {
                                    targetCityPoppulationLimit = n.CityHealthPoint;
                                }
                            }
                        }
                        if (targetCityPoppulationLimit >= poppulationLimit)
                        {
                            for (int i = hostCities.Count - 1; i >= 0; i--)
                            {
                                if (hostCities[i].CityHealthPoint < poppulationLimit)
                                {
                                    hostCities.RemoveAt(i);
                                }
                            }
                        }
                        targetCityId = hostCities[UnityEngine.Random.Range(0, hostCities.Count)].m_sourceId;
                        WorldReactionData targetItem = null;
                        List<WorldReactionData> usableScenarioThree = new List<WorldReactionData>();
                        List<WorldReactionData> scenarioThreeData = WorldManager.Instance.reactionDictionaryByType[type];
                        for (int i = 0; i < scenarioThreeData.Count; i++)
                        {
                            if (WorldManager.Instance.usedReactionList.Contains(scenarioThreeData[i].Id))
                            {
                                continue;
                            }
                            // A reduceCarbonRegionId missing from the region dictionary does not
                            // exclude the template.
                            if (WorldManager.Instance.GetRegionDictionary().ContainsKey(scenarioThreeData[i].reduceCarbonRegionId))
                            {
                                Region region = WorldManager.Instance.GetRegionDictionary()[scenarioThreeData[i].reduceCarbonRegionId];
                                if (region.GetRegionDestroyed())
                                {
                                    continue;
                                }
                            }
                            usableScenarioThree.Add(scenarioThreeData[i]);
                        }
                        if (usableScenarioThree.Count > 0)
                        {
                            targetItem = usableScenarioThree[UnityEngine.Random.Range(0, usableScenarioThree.Count)];
                        }
                        if (targetItem != null)
                        {
                            item = new WorldReactionData();
                            item.initializeStaticProperty(targetItem);
                            item.holdCityId = targetCityId;
                            result = true;
                            if (WorldManager.Instance.currentWorldReaction.copTimes == 0)
                            {
                                if (WorldManager.Instance.currentWorldReaction.copTimes == 0)
                                {
                                    WorldManager.Instance.currentWorldReaction.copTimes += 1;
                                }
                                objNames.Add(LocalizationManager.Instance.GetText("LOC_City_" + targetCityId));
                                titleObjNames.Add(LocalizationManager.Instance.GetText("LOC_City_" + targetCityId));
                                titleObjNames.Add(item.maxCountdown.ToString());
                                string result_node = FormatNewsText(
                                    LocalizationManager.Instance.GetText(item.locContentStart),
                                    titleObjNames);
                                Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                hudPanel.AddScrollingNews(1, result_node);
                            }
                            NewsList.Instance.AddNewsListItem(NewsListType.COP, targetCityId);
                            WorldManager.Instance.activeReactionList.Add(item);
                        }
                        AddCopOpenToTopNews(targetCityId);
                        WorldManager.Instance.AddtoCityEvents(CityEventType.COP, targetCityId);
                        break;
                    // Government action is a two-stage pick: first a region, weighted toward high
                    // awareness, then a reaction for that region, weighted toward more available
                    // abilities.
                    case WorldReactionType.GOVERNMENT_ACTION:
                        Dictionary<int, short> canBeTriggeredDic = new Dictionary<int, short>();
                        int targetRegion = 0;
                        WorldReactionData govItem = null;
                        int govActionCandidateCount = 0;
                        List<WorldReactionData> governmentActionData = WorldManager.Instance.reactionDictionaryByType[type];
                        List<WorldReactionData> validRegList = new List<WorldReactionData>();
                        for (int i = 0; i < governmentActionData.Count; i++)
                        {
                            // A template is excluded when it is already used, or when an active
                            // reaction has the same Id or the same nonzero affectRegionId. This
                            // keeps one active reaction per region.
                            if (WorldManager.Instance.usedReactionList.Contains(governmentActionData[i].Id))
                            {
                                continue;
                            }
                            bool result0 = false;
                            foreach (WorldReactionData rData in WorldManager.Instance.activeReactionList)
                            {
                                if (rData.Id == governmentActionData[i].Id)
                                {
                                    result0 = true;
                                }
                                else if (rData.affectRegionId != 0 && rData.affectRegionId == governmentActionData[i].affectRegionId)
                                {
                                    result0 = true;
                                }
                            }
                            if (result0)
                            {
                                continue;
                            }
                            // The indexer requires affectRegionId to be a known region.
                            if (WorldManager.Instance.GetRegionDictionary()[governmentActionData[i].affectRegionId].GetRegionDestroyed())
                            {
                                continue;
                            }
                            // Awareness is compared as a percentage. Example: GetAwarenessPercent
                            // 0.35 gives 35, which is below a triggerAwareness of 40, so the
                            // template is skipped.
                            if (WorldManager.Instance.GetRegionDictionary()[governmentActionData[i].affectRegionId].GetAwarenessPercent * 100f < governmentActionData[i].triggerAwareness)
                            {
                                continue;
                            }
                            List<int> abilities = governmentActionData[i].modifyAblities;
                            bool result1 = false;
                            // At least one listed ability must exist, be unbanned and not be
                            // learnt; otherwise the template is dropped.
                            for (int j = 0; j < abilities.Count; j++)
                            {
                                if (!AbilityManager.Instance.AbilityDictionary.ContainsKey(abilities[j]))
                                {
                                    continue;
                                }
                                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilities[j]];
                                if (ability.IsBan)
                                {
                                    continue;
                                }
                                if (!AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                                {
                                    result1 = true;
                                    break;
                                }
                            }
                            if (!result1)
                            {
                                continue;
                            }
                            validRegList.Add(governmentActionData[i]);
                        }
                        // Regions are ranked by awareness: a new maximum goes to the front, and
                        // any other region goes before the first one with lower awareness. Example
                        // 0.2, 0.5, 0.3: [R1], then [R2, R1], then [R2, R3, R1]. A region appears
                        // once for each valid template that targets it.
                        float currentPoppulation = 0f;
                        int maxPoppulationRegion = -1;
                        List<Region> regionCandidateList = new List<Region>();
                        for (int i = 0; i < validRegList.Count; i++)
                        {
                            Region rn = WorldManager.Instance.GetRegionDictionary()[validRegList[i].affectRegionId];
                            if (rn.GetAwarenessPercent > currentPoppulation)
                            {
                                currentPoppulation = rn.GetAwarenessPercent;
                                regionCandidateList.Insert(0, rn);
                            }
                            else
                            {
                                bool flag = false;
                                for (int j = 0; j < regionCandidateList.Count; j++)
                                {
                                    if (rn.GetAwarenessPercent > regionCandidateList[j].GetAwarenessPercent)
                                    {
                                        flag = true;
                                        regionCandidateList.Insert(j, rn);
                                        break;
                                    }
                                }
                                if (!flag)
                                {
                                    regionCandidateList.Add(rn);
                                }
                            }
                        }
                        // The list is empty only when validRegList is, so the -1 default never
                        // needs to match anything in the loop below.
                        if (regionCandidateList.Count > 0)
                        {
                            govActionCandidateCount = awarenessCandidateCount > regionCandidateList.Count ? regionCandidateList.Count : awarenessCandidateCount;
                            maxPoppulationRegion = regionCandidateList[UnityEngine.Random.Range(0, govActionCandidateCount)].regionId;
                        }
                        //选出市民感知度符合要求的
                        List<WorldReactionData> regionList = new List<WorldReactionData>();
                        // Only templates for the chosen region are ranked, by count of available
                        // abilities, using the same insertion rule as the COP vote. Unlike there,
                        // the home regions of the abilities are not checked.
                        for (int i = 0; i < validRegList.Count; i++)
                        {
                            if (validRegList[i].affectRegionId != maxPoppulationRegion)
                            {
                                continue;
                            }
                            List<int> abilities = validRegList[i].modifyAblities;
                            for (int j = 0; j < abilities.Count; j++)
                            {
                                if (!AbilityManager.Instance.AbilityDictionary.ContainsKey(abilities[j]))
                                {
                                    continue;
                                }
                                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilities[j]];
                                if (ability.IsBan)
                                {
                                    continue;
                                }
                                if (AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                                {
                                    continue;
                                }
                                if (canBeTriggeredDic.ContainsKey(validRegList[i].Id))
                                {
                                    canBeTriggeredDic[validRegList[i].Id] = (short)(canBeTriggeredDic[validRegList[i].Id] + 1);
                                }
                                else
                                {
                                    canBeTriggeredDic[validRegList[i].Id] = 1;
                                }
                            }
                            if (canBeTriggeredDic.ContainsKey(validRegList[i].Id))
                            {
                                if (canBeTriggeredDic[validRegList[i].Id] > targetRegion)
                                {
                                    targetRegion = canBeTriggeredDic[validRegList[i].Id];
                                    regionList.Add(validRegList[i]);
                                }
                                else
                                {
                                    bool flag = false;
                                    for (int j = 0; j < regionList.Count; j++)
                                    {
                                        if (canBeTriggeredDic[validRegList[i].Id] > canBeTriggeredDic[regionList[j].Id])
                                        {
                                            flag = true;
                                            regionList.Insert(j, validRegList[i]);
                                            break;
                                        }
                                    }
                                    if (!flag)
                                    {
                                        regionList.Add(validRegList[i]);
                                    }
                                }
                            }
                        }
                        // The pick is random among the top min(abilityCandidateCount, list size)
                        // templates.
                        if (regionList.Count > 0)
                        {
                            govActionCandidateCount = abilityCandidateCount > regionList.Count ? regionList.Count : abilityCandidateCount;
                            govItem = regionList[UnityEngine.Random.Range(0, govActionCandidateCount)];
                        }
                        if (govItem != null)
                        {
                            item = new WorldReactionData();
                            item.initializeStaticProperty(govItem);
                            // The region's abbreviated name comes from the
                            // "LOC_UI_Ability_Tab_Abbr_" key plus its id. It fills the title and
                            // content placeholder 0, with the countdown and group name as
                            // placeholders 1 and 2.
                            objNames.Add(LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + item.affectRegionId));
                            titleObjNames.Add(LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + item.affectRegionId));
                            titleObjNames.Add(item.maxCountdown.ToString());
                            titleObjNames.Add(LocalizationManager.Instance.GetText(item.locGroupName));

                        }
                        if (item != null)
                        {
                            result = true;
                            // Only the first government action goes to the ticker. Both branches
                            // add the news list entry and the active reaction, and no big panel is
                            // shown.
                            if (WorldManager.Instance.currentWorldReaction.governmentActionTimes == 0)
                            {
                                if (WorldManager.Instance.currentWorldReaction.governmentActionTimes == 0)
                                {
                                    WorldManager.Instance.currentWorldReaction.governmentActionTimes++;
                                }
                                string newsContent = FormatNewsText(
                                            LocalizationManager.Instance.GetText(item.locContentStart),
                                            titleObjNames);
                                Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                                hudPanel.AddScrollingNews(1, newsContent);
                                NewsList.Instance.AddNewsListItem(NewsListType.GA, item.affectRegionId);
                                WorldManager.Instance.activeReactionList.Add(item);
                            }
                            else
                            {
                                NewsList.Instance.AddNewsListItem(NewsListType.GA, item.affectRegionId);
                                WorldManager.Instance.activeReactionList.Add(item);
                            }
                        }
                        break;
                    // Region requirement uses the same used and active exclusions as government
                    // action. It keeps every template with at least one available ability and then
                    // picks uniformly, with no awareness or ranking step.
                    case WorldReactionType.REGION_REQUIREMENT:
                        Dictionary<int, short> regionCandidateDic = new Dictionary<int, short>();
                        WorldReactionData regionItem = null;
                        List<WorldReactionData> regionRequirementData = WorldManager.Instance.reactionDictionaryByType[type];
                        List<WorldReactionData> regionRequirementRegionList = new List<WorldReactionData>();
                        for (int i = 0; i < regionRequirementData.Count; i++)
                        {
                            if (WorldManager.Instance.usedReactionList.Contains(regionRequirementData[i].Id))
                            {
                                continue;
                            }
                            bool result0 = false;
                            foreach (WorldReactionData rData in WorldManager.Instance.activeReactionList)
                            {
                                if (rData.Id == regionRequirementData[i].Id)
                                {
                                    result0 = true;
                                }
                                else if (rData.affectRegionId != 0 && rData.affectRegionId == regionRequirementData[i].affectRegionId)
                                {
                                    result0 = true;
                                }
                            }
                            if (result0)
                            {
                                continue;
                            }
                            List<int> abilities = regionRequirementData[i].modifyAblities;
                            // Seeding the count with 0 means the lookup after the ability loop
                            // always finds a key.
                            regionCandidateDic[regionRequirementData[i].Id] = 0;
                            for (int j = 0; j < abilities.Count; j++)
                            {
                                if (!AbilityManager.Instance.AbilityDictionary.ContainsKey(abilities[j]))
                                {
                                    continue;
                                }
                                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilities[j]];
                                Region region = null;
                                bool re = WorldManager.Instance.GetRegionDictionary().TryGetValue(ability.belongRegionId, out region);
                                if (re && region.GetRegionDestroyed())
                                {
                                    continue;
                                }
                                if (ability.IsBan)
                                {
                                    continue;
                                }
                                if (AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                                {
                                    continue;
                                }
                                regionCandidateDic[regionRequirementData[i].Id] = (short)(regionCandidateDic[regionRequirementData[i].Id] + 1);
                            }
                            if (regionCandidateDic[regionRequirementData[i].Id] > 0)
                            {
                                regionRequirementRegionList.Add(regionRequirementData[i]);
                            }
                        }
                        if (regionRequirementRegionList.Count > 0)
                        {
                            // The chosen template is copied, and banned or learnt abilities are
                            // removed from the copy's list. Walking from the end keeps the
                            // remaining indices valid. Abilities missing from AbilityDictionary
                            // stay in the list.
                            int regRequireCandidateIndex = UnityEngine.Random.Range(0, regionRequirementRegionList.Count);
                            regionItem = new WorldReactionData();
                            regionItem.initializeStaticProperty(regionRequirementRegionList[regRequireCandidateIndex]);
                            for (int mdAblIndex = regionItem.modifyAblities.Count - 1; mdAblIndex >= 0; mdAblIndex--)
                            {
                                if (!AbilityManager.Instance.AbilityDictionary.ContainsKey(regionItem.modifyAblities[mdAblIndex]))
                                {
                                    continue;
                                }
                                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[regionItem.modifyAblities[mdAblIndex]];
                                if (ability.IsBan)
                                {
                                    regionItem.modifyAblities.Remove(regionItem.modifyAblities[mdAblIndex]);
                                }
                                else if (AbilityManager.Instance.LearntAbilities.Contains(ability.ID))
                                {
                                    regionItem.modifyAblities.Remove(regionItem.modifyAblities[mdAblIndex]);
                                }
                            }
                        }
                        if (regionItem != null)
                        {
                            result = true;
                            // The counter is bumped only the first time, but the ticker line, news
                            // list entry and active reaction are added for every region
                            // requirement.
                            if (WorldManager.Instance.currentWorldReaction.regionRequirementTimes == 0)
                            {
                                WorldManager.Instance.currentWorldReaction.regionRequirementTimes++;
                            }
                            objNames.Add(LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + regionItem.affectRegionId));
                            objNames.Add(LocalizationManager.Instance.GetText(regionItem.locGroupName));
                            titleObjNames.Add(LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + regionItem.affectRegionId));
                            titleObjNames.Add(LocalizationManager.Instance.GetText(regionItem.locGroupName));
                            Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                            hudPanel.AddScrollingNews(1, FormatNewsText(
                                                                            LocalizationManager.Instance.GetText(regionItem.locContentStart),
                                                                            titleObjNames));
                            NewsList.Instance.AddNewsListItem(NewsListType.RR, regionItem.affectRegionId);
                            WorldManager.Instance.activeReactionList.Add(regionItem);
                            // Each remaining ability is added to requireAbilities once, so an
                            // ability shared by two requirements is not listed twice.
                            for (int i = 0; i < regionItem.modifyAblities.Count; i++)
                            {
                                if (!WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(regionItem.modifyAblities[i]))
                                {
                                    WorldManager.Instance.currentWorldReaction.requireAbilities.Add(regionItem.modifyAblities[i]);
                                }
                            }
                        }
                        break;
                    // A secret change is drawn uniformly from unused templates, marked used and
                    // applied through UpdateReaction right away. Nothing is shown and result stays
                    // false, so the caller may go on to other news.
                    case WorldReactionType.MODIFIED_SECRETLY:
                        //隐形能力，不限制城市最大人口以及修改能力数量，随机
                        List<WorldReactionData> secretlyData = new List<WorldReactionData>();
                        List<WorldReactionData> modifiedSecretlyData = WorldManager.Instance.reactionDictionaryByType[type];
                        for (int i = 0; i < modifiedSecretlyData.Count; i++)
                        {
                            if (WorldManager.Instance.usedReactionList.Contains(modifiedSecretlyData[i].Id))
                            {
                                continue;
                            }
                            secretlyData.Add(modifiedSecretlyData[i]);
                        }
                        if (secretlyData.Count > 0)
                        {
                            item = new WorldReactionData();
                            item.initializeStaticProperty(secretlyData[UnityEngine.Random.Range(0, secretlyData.Count)]);
                        }
                        if (item != null)
                        {
                            WorldManager.Instance.usedReactionList.Add(item.Id);
                            WorldManager.Instance.currentWorldReaction.UpdateReaction(item);


                        }
                        break;
                    case WorldReactionType.MODIFIED_ABOVE_BOARD:
                        //公开修改能力，不限制城市最大人口以及修改能力数量，全局
                        List<WorldReactionData> aboveBoardData = new List<WorldReactionData>();
                        List<WorldReactionData> modifiedAboveBoardData = WorldManager.Instance.reactionDictionaryByType[type];
                        for (int i = 0; i < modifiedAboveBoardData.Count; i++)
                        {
                            if (WorldManager.Instance.usedReactionList.Contains(modifiedAboveBoardData[i].Id))
                            {
                                continue;
                            }
                            aboveBoardData.Add(modifiedAboveBoardData[i]);
                        }
                        if (aboveBoardData.Count > 0)
                        {
                            item = new WorldReactionData();
                            item.initializeStaticProperty(aboveBoardData[UnityEngine.Random.Range(0, aboveBoardData.Count)]);
                        }
                        // The open change is shown as big news and applied at once. Both name
                        // lists are empty here, so FormatNewsText returns the localized title and
                        // content unchanged.
                        if (item != null)
                        {
                            result = true;
                            this._ShowBigNews(FormatNewsText(
                                                            LocalizationManager.Instance.GetText(item.locTitleStart), objNames),
                                                            FormatNewsText(
                        LocalizationManager.Instance.GetText(item.locContentStart), titleObjNames),
                                                            item.pictureStart,
                            item.hostExpressionStart, IsHint, tutorialType,
                                                            table.PanelStyle, null);
                            WorldManager.Instance.usedReactionList.Add(item.Id);
                            WorldManager.Instance.currentWorldReaction.UpdateReaction(item);


                        }
                        break;
                    // Shelter templates must be unused, and their shelter region, which must be in
                    // the region dictionary, must not be destroyed.
                    case WorldReactionType.BUILD_SHELTER:
                        //掩体
                        List<WorldReactionData> usableShelter = new List<WorldReactionData>();
                        List<WorldReactionData> buildShelterData = WorldManager.Instance.reactionDictionaryByType[type];
                        for (int i = 0; i < buildShelterData.Count; i++)
                        {
                            if (WorldManager.Instance.usedReactionList.Contains(buildShelterData[i].Id))
                            {
                                continue;
                            }
                            if (WorldManager.Instance.GetRegionDictionary()[buildShelterData[i].shelterRegionId].GetRegionDestroyed())
                            {
                                continue;
                            }
                            usableShelter.Add(buildShelterData[i]);
                        }
                        if (usableShelter.Count > 0)
                        {
                            item = new WorldReactionData();
                            item.initializeStaticProperty(usableShelter[UnityEngine.Random.Range(0, usableShelter.Count)]);
                        }
                        if (item != null)
                        {
                            // The region picks shelterNumber cities. A shelter with
                            // completeAwareness 0 is applied and marked used at once; any other is
                            // left to the active list below.
                            Region shelterTarget = WorldManager.Instance.TryGetRegionByRegionId(item.shelterRegionId);
                            if (shelterTarget != null)
                            {
                                shelterTarget.ChooseShelterCities(item.shelterNumber);
                            }
                            if (item.completeAwareness == 0)
                            {
                                WorldManager.Instance.usedReactionList.Add(item.Id);
                                WorldManager.Instance.currentWorldReaction.UpdateReaction(item);
                            }

                        }

                        if (item != null)
                        {
                            result = true;
                            // Only the first shelter build is announced, with the region name and,
                            // when exactly one new shelter city was chosen, that city's name.
                            // Later builds are not shown, but those with a nonzero
                            // completeAwareness are still listed and tracked.
                            if (WorldManager.Instance.currentWorldReaction.shelterBuildTimes == 0)
                            {
                                if (WorldManager.Instance.currentWorldReaction.shelterBuildTimes == 0)
                                {
                                    WorldManager.Instance.currentWorldReaction.shelterBuildTimes++;
                                }
                                objNames.Clear();
                                string regionShelterName = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + item.shelterRegionId.ToString());
                                objNames.Add(regionShelterName);
                                titleObjNames.Add(regionShelterName);
                                Region tmpRegion = WorldManager.Instance.TryGetRegionByRegionId(item.shelterRegionId);
                                if (tmpRegion.NewShelterCityList.Count == 1)
                                {
                                    string newcityName = LocalizationManager.Instance.GetText("LOC_City_" + tmpRegion.NewShelterCityList[0].ToString());
                                    objNames.Add(newcityName);
                                    titleObjNames.Add(newcityName);
                                }
                                this._ShowBigNews(FormatNewsText(
                                  LocalizationManager.Instance.GetText(item.locTitleStart), objNames), FormatNewsText(
                                                    LocalizationManager.Instance.GetText(item.locContentStart), titleObjNames),
                                                    item.pictureStart,
                                                    item.hostExpressionStart, IsHint, tutorialType,
                                                    table.PanelStyle, null);
                                if (item.completeAwareness != 0)
                                {
                                    NewsList.Instance.AddNewsListItem(NewsListType.SHELTER, item.shelterRegionId);
                                    WorldManager.Instance.activeReactionList.Add(item);
                                }
                            }
                            else if (item.completeAwareness != 0)
                            {
                                NewsList.Instance.AddNewsListItem(NewsListType.SHELTER, item.shelterRegionId);
                                WorldManager.Instance.activeReactionList.Add(item);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // With code 0 the table row is shown as big news, and the caller's names fill both
                // title and content.
                result = true;
                _ShowBigNews(FormatNewsText(
                    LocalizationManager.Instance.GetText(table.LocTitle), objNames), FormatNewsText(
                                                                LocalizationManager.Instance.GetText(table.LocContent), objNames),
               table.Picture,
               table.HostExpression, IsHint, tutorialType, table.PanelStyle, null);
            }
            return result;
        }

        /// <summary>
        /// Shows the big news or hint panel. flag is false only when the panel already exists and
        /// is active; in every other case the panel is shown by this call. flag is passed to
        /// SetLayout with the content, picture, host expression, tutorial type, style and optional
        /// target transform.
        /// </summary>
        private void _ShowBigNews(string title, string description, int pictureIndex, int hostExpressIndex, bool isHint, TutorialType tuType, int panelStyleIndex = 0, Transform trans = null)
        {
            Panel_NewsHint panel_newsHint = null;
            bool flag = true;
            //检查NewsHint是否呈显示状态
            if (UIManager.Instance.GetPanel(UIPanelType.InGame_NewsHint) != null)
            {

                panel_newsHint = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsHint) as Panel_NewsHint;
                if (panel_newsHint.gameObject.activeSelf)
                {
                    flag = false;
                }
                else
                {
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, true, false);
                }

            }
            else
            {
                //显示NewsHint界面
                UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, true, false);
                // The panel is looked up only after ShowPanel, because it did not exist when the
                // check above ran.
                panel_newsHint = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsHint) as Panel_NewsHint;
            }
            panel_newsHint.SetLayout(title, description, pictureIndex, hostExpressIndex, isHint, tuType, panelStyleIndex, trans, flag);
        }

        /// <summary>
        /// Gathers the prerequisite ability IDs depth first: for each nonzero unlock condition,
        /// that condition's own prerequisites come first and then the condition itself. Example: A
        /// needs B and B needs C gives [C, B]. Every ID reached must be in AbilityDictionary, the
        /// prerequisite chain must not loop, and a shared prerequisite appears once for each path
        /// to it.
        /// </summary>
        private List<int> _GetConditionList(int abilityId)
        {
            List<int> result = new List<int>();
            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilityId];
            for (int i = 0; i < ability.UnlockConditions.Count; i++)
            {
                if (ability.UnlockConditions[i] != 0)
                {
                    List<int> temp = _GetConditionList(ability.UnlockConditions[i]);
                    for (int j = 0; j < temp.Count; j++)
                    {
                        result.Add(temp[j]);
                    }
                    result.Add(ability.UnlockConditions[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Titled news is shown as a plain big panel: not a hint, no tutorial and no target
        /// transform.
        /// </summary>
        private void _showNewsPanel(string title, string content, List<string> objNames, int imgIndex, int hostExpression, int panelStyle)
        {
            _ShowBigNews(FormatNewsText(title, objNames),
                FormatNewsText(content, objNames), imgIndex, hostExpression, false, TutorialType.NONE, panelStyle, null);
        }
        #endregion

        #region 定时更新

        /// <summary>
        /// Display runs before the countdown, so an entry whose delay reaches 0 in this call is
        /// first eligible on the next one. Each queue is walked backwards so RemoveAt is harmless.
        /// Example: delay 2 and lastTime 3 wait two periods, then stay eligible while lastTime goes
        /// 2, 1, 0, and are dropped in the fifth period if still unshown. Scrolling entries have no
        /// timers.
        /// </summary>
        public void OnUpdatePerPeriod()
        {
            OnUpdateAll();
            //更新各新闻与提示的计时
            for (int i = PanelHintList.Count - 1; i >= 0; i--)
            {
                if (PanelHintList[i].delayTime > 0)
                {
                    PanelHintList[i].delayTime--;
                }
                else
                {
                    PanelHintList[i].lastTime--;
                    if (PanelHintList[i].lastTime == 0)
                    {
                        PanelHintList.RemoveAt(i);
                    }
                }
            }
            for (int i = PanelNewsList.Count - 1; i >= 0; i--)
            {
                if (PanelNewsList[i].delayTime > 0)
                {
                    PanelNewsList[i].delayTime--;
                }
                else
                {
                    PanelNewsList[i].lastTime--;
                    if (PanelNewsList[i].lastTime == 0)
                    {
                        PanelNewsList.RemoveAt(i);
                    }
                }
            }
            for (int i = SmallNewsList.Count - 1; i >= 0; i--)
            {
                if (SmallNewsList[i].delayTime > 0)
                {
                    SmallNewsList[i].delayTime--;
                }
                else
                {
                    SmallNewsList[i].lastTime--;
                    if (SmallNewsList[i].lastTime == 0)
                    {
                        SmallNewsList.RemoveAt(i);
                    }
                }
            }
        }

        #endregion


        #region Public Function

        /// <summary>
        /// 用名字列表填充新闻文本中的占位符
        /// </summary>
        /// <param name="content"></param>
        public string FormatNewsText(string content, List<string> objNames)
        {
            // Fills placeholders {0}..{2} with up to three names. Example: "{0} stays for {1}
            // days" with ["X", "30"] gives "X stays for 30 days". A null list, an empty list or
            // more than three names returns the content unchanged.
            string result = content;

            if (objNames == null)
            {
                return result;
            }

            // Empty names are removed from the caller's own list, so the count and the placeholder
            // order shift. Example: ["", "X"] becomes ["X"], and X fills {0}.
            while (objNames.Contains(string.Empty))
            {
                objNames.Remove(string.Empty);
            }

            // A placeholder with no matching name, such as {2} with two names, makes string.Format
            // throw. The error is logged as a warning and the unformatted content is returned.
            try
            {
                if (objNames.Count == 1)
                    result = string.Format(content, objNames[0]);
                else if (objNames.Count == 2)
                    result = string.Format(content, objNames[0], objNames[1]);
                else if (objNames.Count == 3)
                    result = string.Format(content, objNames[0], objNames[1], objNames[2]);
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(ex.ToString());
                result = content;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Finds the city row whose Id equals cityId and takes its BelongRegion, so at least one
        /// row must match. It then queues a world top-news item stamped with the current game time,
        /// passing the unlocalized "LOC_City_" key as the name.
        /// </summary>
        private void AddCopOpenToTopNews(int cityId)
        {
            var cities = Singleton<StaticDataManager>.Instance.Filter<RegionCityStatic>(obj => obj.Id == cityId);
            var cityName = "LOC_City_" + cityId.ToString();
            var objNames = new List<string> { cityName };
            var regionId = cities[0].BelongRegion;

            WorldManager.Instance.AddToTopNewsList(regionId, objNames, ENewsType.A, ENamePosition.BEHIND,
                ELocType.COP_OPEN, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }
        #region SaveAndLoad

        /// <summary>
        /// Save keys are the enum's integer values written as strings.
        /// </summary>
        private enum SaveLoadItem : int
        {
            SCROLLNEWSLIST = 0
        };

        /// <summary>
        /// Example: SaveLoadItem.SCROLLNEWSLIST gives "0".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Writes each scrolling entry's own dictionary into one list under key "0". The small
        /// news, panel news and hint queues are not saved.
        /// </summary>
        public virtual Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();


            List<object> scrollns = new List<object>();
            for (int i = 0; i < ScrollNewsList.Count; i++)
            {
                scrollns.Add(ScrollNewsList[i].Serialize(context));
            }
            data[T(SaveLoadItem.SCROLLNEWSLIST)] = scrollns;


            return data;
        }

        /// <summary>
        /// Restored entries are appended to the current list, so Initialize or Reset should run
        /// first to avoid duplicates. When the key's value is not a List&lt;object&gt;, the cast
        /// gives null and nothing is added.
        /// </summary>
        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            List<object> scrollns = data[T(SaveLoadItem.SCROLLNEWSLIST)] as List<object>;
            for (int i = 0; scrollns != null && i < scrollns.Count; i++)
            {
                // Each saved item is wrapped in a CWDictionary. A new entry is added first and
                // then filled in place through its own Deserialize.
                var sdata = new CWDictionary<string, object>(scrollns[i] as Dictionary<string, object>);
                ScrollNewsList.Add(new NewsScrolling());
                ScrollNewsList[ScrollNewsList.Count - 1].Deserialize(context, sdata);
            }
        }
        #endregion
    }
}

/*
 * Collects game-state snapshots and game events into a per-period list of integer trigger records,
 * matches them against table-driven news and hint conditions, and queues the matching entries into
 * NewsManager's display lists. Event handlers subscribed in Initialize append records between
 * periods. OnUpdatePerPeriod appends world, ability and sequence snapshots, runs CheckAllTriggers,
 * lets NewsManager update, and then clears the records. Each table entry has five condition
 * columns that Reset parses once: all five must hold, and within a column any one alternative is
 * enough. Shown entries that do not repeat leave the pending list, and that list also decides
 * which tutorials count as happened. Serialize and Deserialize save and restore the pending ids,
 * records, timers and counters, while the parsed conditions always come from Reset.
 */
using System;
using System.Collections.Generic;

using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>
    /// A singleton manager that collects game triggers each period and queues news, hints and tutorial popups.
    /// </summary>
    public class SequenceManager : MonoBehaviour, Assets.Script.SaveLoad.ISerializableData
    {
        #region General

        /// <summary>
        /// Save keys are the members' integer values turned into strings by T, so inserting or
        /// reordering members changes the keys that existing saves were written under.
        /// </summary>
        private enum SaveLoadItem
        {
            TRIGGERONEROUND, HINTNEWSTOSHOWLIST, SHOWNEWSTIME, LASTRELEASEDISASTERTIME, LASTLEARNABILITYTIME,
            LASTLEARNABILITY1TIME, LASTLEARNABILITY2TIME, LASTLEARNABILITY3TIME, SPECIFICDISASTERCOUNTS, LEOLABS,
            NEWSPOPTIMEDIC
        }

        /// <summary>
        /// Set by Reset and Deserialize to whether no pending entry still carries the CCS unlock
        /// tutorial type.
        /// </summary>
        [HideInInspector]
        public bool IsCcsTutorialHappened;

        /// <summary>
        /// Mirrors whether the first-in-full disaster button tutorial has left the pending list;
        /// Reset and Deserialize recompute it.
        /// </summary>
        bool _isDisasterButtonShow;

        public bool IsDisasterButtonShow
        {
            get { return _isDisasterButtonShow; }
            set { _isDisasterButtonShow = value; }
        }

        /// <summary>
        /// Stays null until Awake runs, so code in other components' Awake methods may see null,
        /// depending on Unity's script order.
        /// </summary>
        private static SequenceManager _instance;
        public static SequenceManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Keeps the first instance. Destroy(this) removes only this component from a duplicate, so
        /// the duplicate's GameObject stays alive.
        /// </summary>
        void Awake()
        {
            if (_instance != null)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        void OnDestroy()
        {
            // The identity check stops a destroyed duplicate from clearing the live instance.
            if (_instance == this) _instance = null;
        }

        /// <summary>
        /// Minimum gap of game time, counted after the last news lifetime ends, before another
        /// non-HIGH entry can show; see CheckAllTriggers.
        /// </summary>
        public int newsIntervalTime = 40;
        public int LeoAppearDelay = 5;
        public int LeoEnhanceDelay = 5;
        public bool testCodeEnable = true;

        /// <summary>
        /// Guards the event subscriptions. Repeated Initialize calls therefore do not attach the
        /// handlers twice, which would append every event record twice.
        /// </summary>
        private bool Initialized = false;

        /// <summary>
        /// Table entries still waiting to show. An entry that has been removed from this list is
        /// what the _Is...Happened checks treat as having happened.
        /// </summary>
        private List<NewsHintStatic> HintNewsToShowList = new List<NewsHintStatic>();
        /// <summary>
        /// Maps each entry id to the parsed alternatives of condition column 1. Each int[] is one
        /// alternative: a type code followed by one or two values. Columns 2 to 5 below have the
        /// same shape.
        /// </summary>
        private Dictionary<int, List<int[]>> HintTriggerDictionary_1 = new Dictionary<int, List<int[]>>();
        private Dictionary<int, List<int[]>> HintTriggerDictionary_2 = new Dictionary<int, List<int[]>>();
        private Dictionary<int, List<int[]>> HintTriggerDictionary_3 = new Dictionary<int, List<int[]>>();
        private Dictionary<int, List<int[]>> HintTriggerDictionary_4 = new Dictionary<int, List<int[]>>();
        private Dictionary<int, List<int[]>> HintTriggerDictionary_5 = new Dictionary<int, List<int[]>>();
        /// <summary>
        /// Maps each entry id to the ids of other entries that are dropped from the pending list
        /// when this one shows; an empty array means none.
        /// </summary>
        private Dictionary<int, int[]> NewsAgainstList = new Dictionary<int, int[]>();

        /// <summary>
        /// Must run before Deserialize and before the first period update, because Reset builds the
        /// per-id condition tables that CheckAllTriggers looks up for every pending id.
        /// </summary>
        public void Initialize()
        {
            if (!Initialized)
            {
                EventManager.Instance.OnDisasterBegin += OnDisasterBeginEvent;
                EventManager.Instance.OnDisasterEnd += OnDisasterEndEvent;
                EventManager.Instance.OnDisasterDamage += OnDisasterDamageEvent;
                EventManager.Instance.OnAbilityGenerated += OnAbilityLearntEvent;
                EventManager.Instance.OnLeoAppear += OnLeoAppearEvent;
                EventManager.Instance.OnLeoTravel += OnLeoTravelEvent;
                EventManager.Instance.OnRegionKill += OnRegionKillEvent;
                EventManager.Instance.OnRegionAffected += OnRegionAffectedEvent;
                EventManager.Instance.OnCarbonBarbleGenerate += OnCarbonBubleEvent;
                EventManager.Instance.OnProfitCoinGenerate += OnProfitCoinGenerateEvent;
                EventManager.Instance.OnLeoWeak += OnLeoWeakEvent;
                EventManager.Instance.OnDisasterButtonFull += OnDisasterButtonFullEvent;
                EventManager.Instance.OnDisasterSequenceEnd += OnDisasterSequenceEnd;

                Initialized = true;
            }

            // Reset runs on every call, so calling Initialize again rebuilds all tables and
            // returns every entry to pending.
            Reset();
        }


        /// <summary>
        /// Rebuilds the pending entries and condition tables from the static NewsHintStatic rows,
        /// restarts the time anchors at the current game time, snapshots the existing Leo labs, and
        /// recomputes the tutorial flags.
        /// </summary>
        public void Reset()
        {
            HintNewsToShowList = new List<NewsHintStatic>();
            HintTriggerDictionary_1.Clear();
            HintTriggerDictionary_2.Clear();
            HintTriggerDictionary_3.Clear();
            HintTriggerDictionary_4.Clear();
            HintTriggerDictionary_5.Clear();
            NewsAgainstList.Clear();

            // The always-true filter takes every NewsHintStatic row.
            var staticData = Singleton<StaticDataManager>.GetInstance().Filter<NewsHintStatic>(obj => true);

            foreach (NewsHintStatic item in staticData)
            {
                HintNewsToShowList.Add(item);

                // Dictionary.Add throws on a repeated key, so every row's Id must be unique across
                // the table.
                HintTriggerDictionary_1.Add(item.Id, new List<int[]>());
                UpdateTriggerStringList(HintTriggerDictionary_1[item.Id], item.Trigger1);

                HintTriggerDictionary_2.Add(item.Id, new List<int[]>());
                UpdateTriggerStringList(HintTriggerDictionary_2[item.Id], item.Trigger2);

                HintTriggerDictionary_3.Add(item.Id, new List<int[]>());
                UpdateTriggerStringList(HintTriggerDictionary_3[item.Id], item.Trigger3);

                HintTriggerDictionary_4.Add(item.Id, new List<int[]>());
                UpdateTriggerStringList(HintTriggerDictionary_4[item.Id], item.Trigger4);

                HintTriggerDictionary_5.Add(item.Id, new List<int[]>());
                UpdateTriggerStringList(HintTriggerDictionary_5[item.Id], item.Trigger5);

                // NewsAgainst is parsed as ids separated by ';'. For example, "12;15" becomes {12,
                // 15}. Null, empty, "0" or "-1" give an empty array, meaning nothing is cancelled.
                if (item.NewsAgainst != null)
                {
                    string[] NewsAgainstStringList = item.NewsAgainst.Split(';');
                    if (NewsAgainstStringList.Length > 1)
                    {
                        // With two or more pieces, every piece must be an integer. An empty piece,
                        // such as the one after a trailing ';', makes int.Parse throw.
                        int[] conditionStringAgainst = new int[NewsAgainstStringList.Length];
                        for (int k = 0; k < NewsAgainstStringList.Length; k++)
                        {
                            conditionStringAgainst.SetValue(int.Parse(NewsAgainstStringList[k]), k);
                        }
                        NewsAgainstList.Add(item.Id, conditionStringAgainst);
                    }
                    else
                    {
                        if (item.NewsAgainst == string.Empty || item.NewsAgainst == "0" || item.NewsAgainst == "-1")
                        {
                            NewsAgainstList.Add(item.Id, new int[0]);
                        }
                        else
                        {
                            NewsAgainstList.Add(item.Id, new int[1] { int.Parse(item.NewsAgainst) });
                        }
                    }
                }
                else
                {
                    NewsAgainstList.Add(item.Id, new int[0]);
                }
            }

            // The time anchors start at the current game time, so the elapsed-time records in
            // OnUpdateSequence begin near zero after a reset.
            _lastLearnAbilityTime  = TimeManager.Instance.gameTime;
            _lastLearnAbility1Time = TimeManager.Instance.gameTime;
            _lastLearnAbility2Time = TimeManager.Instance.gameTime;
            _lastLearnAbility3Time = TimeManager.Instance.gameTime;
            _lastReleaseDisasterTime = TimeManager.Instance.gameTime;
            // Per-type disaster counts and first-pop times from the previous run are dropped.
            _specificDisasterCounts.Clear();
            newsPopTimeDic.Clear();
            // The labs present now are snapshotted, so OnUpdateSequence reports only labs built
            // after this point.
            _leoLabs.Clear();
            int count = WorldManager.Instance.PM_GetLeoLabList().Count;
            for (int i = 0;i < count;i++)
            {
                _leoLabs.Add(WorldManager.Instance.PM_GetLeoLabList()[i]);
            }

            // Clears any records gathered before the reset.
            UpdateLists();

            // The tutorial flags come from the freshly filled pending list, so a flag is true here
            // only when no row in the table carries that tutorial type at all.
            IsCcsTutorialHappened = _IsTutorialHappened((int)Data.TutorialType.UNLOCK_CCS);
            IsDisasterButtonShow = _IsTutorialHappened((int)Data.TutorialType.DISASTER_BUTTON_FIRST_IN_FULL);
            // The disaster button stays forbidden while an entry of the 'enough' tutorial type is
            // still pending.
            WorldManager.Instance.FobitDisasterButtonForTutorial = !_IsTutorialHappened((int)Data.TutorialType.DISASTER_BUTTON_ENOUGH);
        }

        /// <summary>
        /// Parses one condition column: ';' separates alternatives and '=' separates the numbers
        /// within one. For example, "5=2;7=0=3" gives {5,2} and {7,0,3}, and "-1" gives {-1}, which
        /// CheckSingleTrigger treats as always true. At least one array is always added. Every
        /// field must parse as an int, so a null column throws, and so does an empty one through
        /// int.Parse.
        /// </summary>
        private void UpdateTriggerStringList(List<int[]> triggerStringList, string triggerString)
        {
            string[] triggerStringsList = triggerString.Split(';');
            if (triggerStringsList.Length > 1)
            {
                for (int i = 0; i < triggerStringsList.Length; i++)
                {
                    string[] conditionStringList = triggerStringsList[i].Split('=');
                    int[] conditionString = new int[conditionStringList.Length];
                    for (int j = 0; j < conditionStringList.Length; j++ )
                    {
                        conditionString.SetValue(int.Parse(conditionStringList[j]), j);
                    }
                    triggerStringList.Add(conditionString);
                }
            }
            else
            {
                string[] conditionStringList = triggerString.Split('=');
                int[] conditionString = new int[conditionStringList.Length];
                for (int i = 0; i < conditionStringList.Length; i++)
                {
                    conditionString.SetValue(int.Parse(conditionStringList[i]), i);
                }
                triggerStringList.Add(conditionString);
            }
        }
        #endregion

        #region PerPeriod Update
        /// <summary>
        /// Clears the per-period trigger records. It is called at the end of every period that is
        /// not skipped, and from Reset.
        /// </summary>
        void UpdateLists()
        {
            triggerOneRound.Clear();
        }

        /// <summary>
        /// Game time of the most recent ability learnt of any type, as set by OnAbilityLearntEvent,
        /// Reset or Deserialize.
        /// </summary>
        public int LastLearnAbilityTime
        {
            get { return _lastLearnAbilityTime; }
        }

        /// <summary>
        /// Trigger records for the current period. Element 0 is the code matched against a
        /// condition's first number, followed by one or two values. Event handlers add records
        /// between periods, and the snapshot methods add them inside OnUpdatePerPeriod. The list is
        /// cleared only after the triggers have been checked.
        /// </summary>
        private List<List<int>> triggerOneRound = new List<List<int>>();


        /// <summary>
        /// Game time after which the news interval is counted, set to show time plus lifetime. The
        /// start value of -40 lets non-HIGH news through once currentTime + 40 exceeds
        /// newsIntervalTime; with the default of 40, that is any time after 0.
        /// </summary>
        double _showNewsTime = -40d;
        int _lastReleaseDisasterTime;
        int _lastLearnAbilityTime;
        int _lastLearnAbility1Time;
        int _lastLearnAbility2Time;
        int _lastLearnAbility3Time;

        /// <summary>
        /// Number of disaster begins per disaster type value, kept across periods and saved.
        /// </summary>
        Dictionary<int, long> _specificDisasterCounts = new Dictionary<int, long>();
        /// <summary>
        /// Snapshot of Leo lab ids, used to spot newly built labs.
        /// </summary>
        List<int> _leoLabs = new List<int>();

        /// <summary>
        /// The whole update is skipped while a sequence is running. Because UpdateLists is skipped
        /// too, records that event handlers add during that time remain and are seen by the next
        /// period that runs.
        /// </summary>
        public void OnUpdatePerPeriod()
        {
            if (WorldManager.Instance.IsSequenceStart) return;

            // All snapshot collectors must run before CheckAllTriggers, since conditions only see
            // the records present in the list when it runs.
            OnUpdateSequence();
            OnUpdateWorldRegion();
            OnUpdateAbility();
            OnUpdateWorldReaction();

            CheckAllTriggers();

            NewsManager.Instance.OnUpdatePerPeriod();

            // Clearing after the check means an event's record is checked once and then dropped.
            UpdateLists();
        }
        
        /// <summary>
        /// Returns true when no pending entry has this id: the entry has shown without repeating,
        /// was cancelled by another entry, or is not in the table.
        /// </summary>
        bool _IsSequenceHappened(int sequenceId)
        {
            bool result = true;
            for (int i = 0; i < HintNewsToShowList.Count; i++)
            {
                NewsHintStatic item = HintNewsToShowList[i];
                if (item.Id == sequenceId)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same rule as _IsSequenceHappened, keyed by tutorial type: true only when no pending
        /// entry carries that type.
        /// </summary>
        bool _IsTutorialHappened(int tutorialType)
        {
            bool result = true;
            for (int i = 0; i < HintNewsToShowList.Count; i++)
            {
                NewsHintStatic item = HintNewsToShowList[i];
                if (item.TutorialType == tutorialType)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// True only when none of the three disaster-button tutorial types is still pending.
        /// </summary>
        public bool IsPhaseTutorialHappened()
        {
            bool result = true;
            for (int i = 0; i < HintNewsToShowList.Count; i++)
            {
                NewsHintStatic item = HintNewsToShowList[i];
                if (item.TutorialType == (int)Data.TutorialType.DISASTER_BUTTON_FIRST_IN_FULL ||
                    item.TutorialType == (int)Data.TutorialType.DISASTER_BUTTON_SECOND_IN_OCCUPIED_TERRITORY
                    || item.TutorialType == (int)Data.TutorialType.DISASTER_BUTTON_FIRST_RELEASED)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks every pending entry against this period's records. HIGH entries are shown
        /// directly; other ordinary entries are shown directly once the news interval has passed.
        /// Triggered MUST entries are pooled for a random pick, which is used only if nothing else
        /// showed.
        /// </summary>
        private void CheckAllTriggers()
        {
            List<NewsHintStatic> normalNewsToShow = new List<NewsHintStatic>();
            bool isShow = false;
            int currentTime = TimeManager.Instance.gameTime;
            // Iterates from the end, so removing the current entry does not shift the entries
            // still to be visited.
            for (int messageIndex = HintNewsToShowList.Count - 1; messageIndex >= 0; messageIndex--)
            {
                // Cancelling 'against' entries can remove entries at higher indices, so the index
                // may now be past the end; such an index is skipped.
                if (messageIndex >= HintNewsToShowList.Count) continue;
                NewsHintStatic table = HintNewsToShowList[messageIndex];
                bool trigger_1 = CheckSingleTriggerList(HintTriggerDictionary_1[table.Id]);
                bool trigger_2 = CheckSingleTriggerList(HintTriggerDictionary_2[table.Id]);
                bool trigger_3 = CheckSingleTriggerList(HintTriggerDictionary_3[table.Id]);
                bool trigger_4 = CheckSingleTriggerList(HintTriggerDictionary_4[table.Id]);
                bool trigger_5 = CheckSingleTriggerList(HintTriggerDictionary_5[table.Id]);
                // All five columns must hold. Within a column any one alternative is enough, and a
                // column of -1 always holds.
                bool isTriggered = ( trigger_1 && trigger_2 && trigger_3 && trigger_4 && trigger_5 );

                if (!isTriggered) continue;
                    
                // MUST entries are only pooled, and only after the interval has passed; the pool
                // is used after the loop.
                if (table.Priority == (int)HintNewsPriorityType.MUST)
                {
                    // Example: a non-HIGH entry with lifetime 10 shown at time 100 sets
                    // _showNewsTime to 110. With an interval of 40, the next one needs currentTime
                    // - 110 > 40, so it waits until time 151 or later.
                    if (currentTime - _showNewsTime > newsIntervalTime)
                    {
                        normalNewsToShow.Add(table);
                    }
                }
                else if (table.Priority == (int)HintNewsPriorityType.HIGH ||
                    currentTime - _showNewsTime > newsIntervalTime)
                {
                    // HIGH entries ignore the interval; other non-MUST entries need it to have
                    // passed. Names for the text are gathered one column at a time, in column
                    // order.
                    List<string> objNames = new List<string>();
                    UpdateStringList(ref objNames, HintTriggerDictionary_1[table.Id]);
                    UpdateStringList(ref objNames, HintTriggerDictionary_2[table.Id]);
                    UpdateStringList(ref objNames, HintTriggerDictionary_3[table.Id]);
                    UpdateStringList(ref objNames, HintTriggerDictionary_4[table.Id]);
                    UpdateStringList(ref objNames, HintTriggerDictionary_5[table.Id]);
                    // ShowNewsHint returns true only if at least one NewsManager list grew. A LOW
                    // entry dropped because its list was busy therefore counts as not shown and
                    // stays pending.
                    bool isShowNewsHintPopUp = ShowNewsHint(table, objNames);

                    if (isShowNewsHintPopUp)
                    {
                        // Each listed id is removed from the pending list. If that id is no longer
                        // pending, Find returns null and Remove finds nothing to remove.
                        foreach(int againstNewsId in NewsAgainstList[table.Id])
                        {
                            NewsHintStatic AgainstNews = HintNewsToShowList.Find(obj => obj.Id == againstNewsId);
                            HintNewsToShowList.Remove(AgainstNews);
                        }

                        // HIGH entries leave the interval timer untouched, so they neither wait
                        // for other news nor delay it.
                        if (table.Priority != (int)HintNewsPriorityType.HIGH)
                        {
                            _showNewsTime = currentTime + table.NewsLifeTime;
                        }

                        // For entries with NeedRecord 1, only the first pop time is kept;
                        // OnUpdateSequence turns it into an elapsed-time record each period.
                        if (!newsPopTimeDic.ContainsKey(table.Id) && table.NeedRecord == 1)
                        {
                            newsPopTimeDic.Add(table.Id, TimeManager.Instance.gameTime);
                        }
                        // Any direct show suppresses the random MUST pick below.
                        isShow = true;
                    }
                    // Repeating entries (IsRepeat not 0) stay pending and can show again in later
                    // periods.
                    if (table.IsRepeat == 0 && isShowNewsHintPopUp)
                    {
                        HintNewsToShowList.Remove(table);
                    }
                }
            }
            // When nothing was shown directly, one pooled MUST entry is picked at random. It is
            // handled like a direct show, except that it always sets the interval timer and
            // cancels no 'against' entries.
            if ((!isShow) && (normalNewsToShow.Count > 0))
            {
                int showNewsIndex = UnityEngine.Random.Range(0, normalNewsToShow.Count);
                if (showNewsIndex == normalNewsToShow.Count) showNewsIndex = normalNewsToShow.Count - 1;
                NewsHintStatic table = normalNewsToShow[showNewsIndex];

                List<string> objNames = new List<string>();
                UpdateStringList(ref objNames, HintTriggerDictionary_1[table.Id]);
                UpdateStringList(ref objNames, HintTriggerDictionary_2[table.Id]);
                UpdateStringList(ref objNames, HintTriggerDictionary_3[table.Id]);
                UpdateStringList(ref objNames, HintTriggerDictionary_4[table.Id]);
                UpdateStringList(ref objNames, HintTriggerDictionary_5[table.Id]);
                bool isShowNewsHintPopUp = ShowNewsHint(table, objNames);
                if (isShowNewsHintPopUp)
                {
                    if (!newsPopTimeDic.ContainsKey(table.Id) && table.NeedRecord == 1)
                    {
                        newsPopTimeDic.Add(table.Id, TimeManager.Instance.gameTime);
                    }
                    _showNewsTime = currentTime + table.NewsLifeTime;
                }
                if (table.IsRepeat == 0 && isShowNewsHintPopUp)
                {
                    HintNewsToShowList.Remove(table);
                }
            }
        }

        /// <summary>
        /// Appends the name for one column: the name of the alternative that matched, split at '='
        /// into two entries if it contains one. A name without '=' adds exactly one entry, possibly
        /// empty, so the entries keep column order.
        /// </summary>
        private void UpdateStringList(ref List<string> objNames, List<int[]> triggerStringList)
        {
            string triggerString = GetSingleTriggerList(triggerStringList);
            string[] conditionStringList = triggerString.Split('=');
            if (conditionStringList.Length > 1)
            {
                objNames.Add(conditionStringList[0]); 
                objNames.Add(conditionStringList[1]);
            }
            else
            {
                objNames.Add(triggerString); 
            }
        }

        /// <summary>
        /// A column holds if any of its alternatives holds. An empty list would give false, though
        /// parsing always adds at least one alternative.
        /// </summary>
        private bool CheckSingleTriggerList(List<int[]> triggerStringList)
        {
            for (int i = triggerStringList.Count, m = 0; m < i; m++)
            {
                bool isTriggered = CheckSingleTrigger( triggerStringList[m] );
                if (isTriggered)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches one alternative against this period's records. An empty array, or a first number
        /// of -1, always holds. Otherwise records with the same code are scanned, and the first
        /// record that satisfies the rule for the condition's length returns true. A condition with
        /// only a code and no values matches nothing, since both branches need at least two
        /// numbers.
        /// </summary>
        private bool CheckSingleTrigger(int[] conditionString)
        {
            if (conditionString.Length == 0 || conditionString[0] == -1)
            {
                return true;
            }

            for (int j = triggerOneRound.Count, n = 0; n < j; n++)
            {
                List<int> merits = triggerOneRound[n];
                int triggerType = merits[0];

                if (triggerType == conditionString[0])
                {
                    int currentCountData = merits[1];
                    // Three-number conditions compare the record's second and third values, so
                    // records with only one value cannot match them and are skipped.
                    if (conditionString.Length > 2)
                    {
                        if (merits.Count < 3) continue;
                        int currentCountData2 = merits[2];
                        switch ((HintNewsType)triggerType)
                        {
                            // Example: the condition {code, 2, 30} holds for a record {code, 2,
                            // 25} but not for {code, 2, 31}.
                            case HintNewsType.AWARENESS_BELOW:
                                // Trigger, times, percentage
                                if (currentCountData == conditionString[1] && currentCountData2 <= conditionString[2])
                                {
                                    return true;
                                }
                                break;
                            // Holds once the third value reaches the threshold. For example, with
                            // {code, 12, 60}, a record {code, 12, 75} matches.
                            case HintNewsType.NEWS_POP_TIME_PAST:
                                // Actually is Trigger, news id, period
                                if (currentCountData == conditionString[1] && currentCountData2 >= conditionString[2])
                                {
                                    return true;
                                }
                                break;
                            case HintNewsType.AWARENESS_ABOVE:
                                // Trigger, times, percentage
                                if (currentCountData == conditionString[1] && currentCountData2 >= conditionString[2])
                                {
                                    return true;
                                }
                                break;
                            // Zero in the condition's second or third slot works as a wildcard.
                            // For example, {code, 0, 3} matches any record whose third value is 3.
                            case HintNewsType.DISASTER_END:
                            case HintNewsType.DISASTER_DAMAGE:
                            case HintNewsType.DISASTER_DAMAGE_REGION:
                                if (conditionString[1] == currentCountData || conditionString[1] == 0)
                                {
                                    if (conditionString[2] == currentCountData2 || conditionString[2] == 0)
                                    {
                                        return true;
                                    }
                                }
                                break;
                            // The second value must match exactly; only the third slot accepts 0
                            // as a wildcard.
                            case HintNewsType.LEO_FOLLOWER_CREATE:
                                if (conditionString[1] == currentCountData)
                                {
                                    if (conditionString[2] == currentCountData2 || conditionString[2] == 0)
                                    {
                                        return true;
                                    }
                                }
                                break;
                            // Any other three-number condition needs both values to be equal.
                            default:
                                if (conditionString[1] == currentCountData && conditionString[2] == currentCountData2)
                                {
                                    return true;
                                }
                                break;
                        }
                    }
                    else if (conditionString.Length > 1)
                    {
                        // For every code, a two-number condition holds first on exact equality.
                        // The switch below then adds threshold and wildcard rules for the codes it
                        // lists.
                        if (conditionString[1] == currentCountData)
                        {
                            return true;
                        }
                        switch ((HintNewsType)triggerType)
                        {
                            // 'At most' codes hold when the recorded value is at or below the
                            // condition value. For example, a condition of 50 accepts a record of
                            // 42.
                            case HintNewsType.ABILITY1_LESS:
                            case HintNewsType.ABILITY2_LESS:
                            case HintNewsType.ABILITY3_LESS:
                            case HintNewsType.ABILITY_COUNT_LESS:
                            case HintNewsType.WORLD_TEMP_BELOW:
                            case HintNewsType.GAME_TIME_BEFORE:
                            case HintNewsType.POLLUTE_VALUE_BELOW:
                            case HintNewsType.BIO_CCS_BELOW:
                                if (currentCountData <= conditionString[1])
                                {
                                    return true;
                                }
                                break;

                            // 'At least' codes hold when the recorded value is at or above the
                            // condition value. For example, a condition of 3 accepts records of 3
                            // or more.
                            case HintNewsType.REGION_1_ALIVE_CITY_MORE_THAN:
                            case HintNewsType.REGION_2_ALIVE_CITY_MORE_THAN:
                            case HintNewsType.REGION_3_ALIVE_CITY_MORE_THAN:
                            case HintNewsType.REGION_4_ALIVE_CITY_MORE_THAN:
                            case HintNewsType.REGION_5_ALIVE_CITY_MORE_THAN:
                            case HintNewsType.REGION_6_ALIVE_CITY_MORE_THAN:
                            case HintNewsType.LAST_LEARN_ABILITY_AFTER:
                            case HintNewsType.LAST_LEARN_ABILITY1_AFTER:
                            case HintNewsType.LAST_LEARN_ABILITY2_AFTER:
                            case HintNewsType.LAST_LEARN_ABILITY3_AFTER:
                            case HintNewsType.LAST_RELEASE_DISASTER_AFTER:
                            case HintNewsType.DISASTER_COUNT_ABOVE_FAMINE:
                            case HintNewsType.DISASTER_COUNT_ABOVE_PLAGUE:
                            case HintNewsType.DISASTER_COUNT_ABOVE_RIOT:
                            case HintNewsType.DISASTER_COUNT_ABOVE_WILDFIRE:
                            case HintNewsType.DISASTER_COUNT_ABOVE_FLOOD:
                            case HintNewsType.ABILITY_COUNT_MORE:
                            case HintNewsType.WORLD_TEMP_ABOVE:
                            case HintNewsType.GAME_TIME_AFTER:
                            case HintNewsType.POLLUTE_VALUE_ABOVE:
                            case HintNewsType.BIO_CCS_ABOVE:
                            case HintNewsType.DISASTER_TOKEN_AMOUNT:
                                if (currentCountData >= conditionString[1])
                                {
                                    return true;
                                }
                                break;
                            // For event codes, a condition value of 0 accepts a record with any
                            // id; a nonzero value has already been handled by the equality test
                            // above.
                            case HintNewsType.LEO_APPEAR:
                            case HintNewsType.LEO_TRAVEL:
                            case HintNewsType.LEO_CITY_BE_ATTACKED:
                            case HintNewsType.LEO_CITY_BE_DESTROYED:
                            case HintNewsType.LEO_CITY_BUILD_LAB:
                            case HintNewsType.CARBON_BUBLE_GENERATE:
                            case HintNewsType.PROFIT_COIN_GENERATE:
                                if (conditionString[1] == 0)
                                {
                                    return true;
                                }
                                break;
                        }
                    }
                }
            }
            // Reached when no record with the same code satisfied the condition.
            return false;
        }

        /// <summary>
        /// Picks the alternative whose name is shown. With several alternatives, it takes the first
        /// one that matches now, or returns an empty string if none does. With a single
        /// alternative, it takes that one whether or not it matches. The list must be nonempty,
        /// which parsing guarantees.
        /// </summary>
        private string GetSingleTriggerList(List<int[]> triggerStringList)
        {
            if (triggerStringList.Count > 1)
            {
                for (int i = triggerStringList.Count, m = 0; m < i; m++)
                {
                    bool isTriggered = CheckSingleTrigger(triggerStringList[m]);
                    if (isTriggered)
                    {
                        return GetTriggerString(triggerStringList[m]);
                    }
                }
            }
            else
            {
                return GetTriggerString(triggerStringList[0]);
            }
            return string.Empty;
        }
          
        /// <summary>
        /// Builds a localisation key for one alternative from its second number, or from this
        /// period's records when that number is 0. Codes not listed here, and alternatives with
        /// fewer than two numbers, give an empty string.
        /// </summary>
        private string GetTriggerString(int[] condtionString)
        {
            string objName = string.Empty;
            if (condtionString.Length > 1)
            {
                int triggerType = condtionString[0];
                int regionID = condtionString[1];
                switch ((HintNewsType)triggerType)
                {
                    case HintNewsType.REGION_DESTROYED:
                    case HintNewsType.REGION_HALF_KILL:
                    case HintNewsType.AWARENESS_ABOVE:
                    case HintNewsType.AWARENESS_BELOW:
                    case HintNewsType.POLLUTE_ABOVE_50:
                    case HintNewsType.POLLUTE_BELOW_50:
                    case HintNewsType.REGION_POPULATION_ABOVE_50:
                    case HintNewsType.REGION_POPULATION_BELOW_50:
                    case HintNewsType.REGION_POPULATION_EQUAL_ZERO:
                        // A nonzero id gives "LOC_UI_Ability_Tab_" plus the id, so 3 gives
                        // "LOC_UI_Ability_Tab_3"; 0 gives "LOC_World".
                        if (regionID != 0)
                        {
                            objName = "LOC_UI_Ability_Tab_" + regionID;
                        }
                        else
                        {
                            objName = "LOC_World";
                        }
                        break;
                    case HintNewsType.LEARN_ABILITY:
                        // Looks up the AbilityUIStatic row by the condition's second number and
                        // uses its LocName.
                        objName = Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(regionID).LocName;
                        break;

                    case HintNewsType.LEO_APPEAR:
                    case HintNewsType.LEO_TRAVEL:
                    case HintNewsType.LEO_CITY_BUILD_LAB:
                    case HintNewsType.LEO_REBIRTH:
                    case HintNewsType.CITY_POPULATION_ABOVE_50:
                    case HintNewsType.CITY_POPULATION_BELOW_50:
                    case HintNewsType.CITY_POPULATION_EQUAL_ZERO:
                        // With an id of 0, the key comes from the first record of the same code
                        // this period. For example, a record {code, 12} gives "LOC_City_12". If no
                        // such record exists, the name stays empty.
                        if (regionID != 0)
                        {
                            objName = "LOC_City_" + regionID;
                        }
                        else
                        {
                            foreach (List<int> merits in triggerOneRound)
                            {
                                if (merits.Count > 1 && merits[0] == triggerType)
                                {
                                    objName = "LOC_City_" + merits[1];
                                    break;
                                }
                            }
                        }
                        break;

                    case HintNewsType.LEO_CITY_BE_ATTACKED:
                    case HintNewsType.LEO_CITY_BE_DESTROYED:
                        // Uses the same fallback as the city codes above, with the disaster key
                        // prefix.
                        if (regionID != 0)
                        {
                            objName = "LOC_Disaster_" + regionID;
                        }
                        else
                        {
                            foreach (List<int> merits in triggerOneRound)
                            {
                                if (merits.Count > 1 && merits[0] == triggerType)
                                {
                                    objName = "LOC_Disaster_" + merits[1];
                                    break;
                                }
                            }
                        }
                        break;

                    // With an id of 0, the fallback record must also agree with the condition's
                    // third number unless that number is 0, mirroring the wildcard rule in
                    // CheckSingleTrigger. This reads a third number, so such conditions carry
                    // three numbers.
                    case HintNewsType.DISASTER_DAMAGE_REGION:
                        if (regionID != 0)
                        {
                            objName = "LOC_UI_Ability_Tab_" + regionID;
                        }
                        else
                        {
                            foreach (List<int> merits in triggerOneRound)
                            {
                                if (merits.Count > 2 && merits[0] == triggerType
                                    && (merits[2] == condtionString[2] || condtionString[2]==0) )
                                {
                                    objName = "LOC_UI_Ability_Tab_" + merits[1];
                                    break;
                                }
                            }
                        }
                        break;

                    // The id always comes from this period's first record of the code, whatever
                    // the condition's own value.
                    case HintNewsType.CARBON_BUBLE_GENERATE:
                        foreach (List<int> merits in triggerOneRound)
                        {
                            if (merits.Count > 1 && merits[0] == triggerType)
                            {
                                objName = "LOC_City_" + merits[1];
                                break;
                            }
                        }
                        break;

                    case HintNewsType.PROFIT_COIN_GENERATE:
                        foreach (List<int> merits in triggerOneRound)
                        {
                            if (merits.Count > 1 && merits[0] == triggerType)
                            {
                                objName = "LOC_UI_Ability_Tab_" + merits[1];
                                break;
                            }
                        }
                        break;

                    // Uses city keys, with the same id-0 fallback and third-number filter as the
                    // region damage case.
                    case HintNewsType.DISASTER_END:
                    case HintNewsType.DISASTER_DAMAGE:
                        if (regionID != 0)
                        {
                            objName = "LOC_City_" + regionID;
                        }
                        else
                        {
                            foreach (List<int> merits in triggerOneRound)
                            {
                                if (merits.Count > 2 && merits[0] == triggerType 
                                    && (merits[2] == condtionString[2] || condtionString[2] == 0) )
                                {
                                    objName = "LOC_City_" + merits[1];
                                    break;
                                }
                            }
                        }
                        break;

                    // Here the condition's second number acts as a minimum count. The first record
                    // whose second value reaches it supplies its third value as the key: with the
                    // condition {code, 2}, a record {code, 3, 4} gives "LOC_UI_Ability_Tab_4".
                    case HintNewsType.DISASTER_COUNT_ABOVE_FAMINE:
                    case HintNewsType.DISASTER_COUNT_ABOVE_PLAGUE:
                    case HintNewsType.DISASTER_COUNT_ABOVE_RIOT:
                    case HintNewsType.DISASTER_COUNT_ABOVE_WILDFIRE:
                    case HintNewsType.DISASTER_COUNT_ABOVE_FLOOD:
                        foreach (List<int> merits in triggerOneRound)
                        {
                            if (merits.Count > 2 && merits[0] == triggerType && merits[1] >= regionID)
                            {
                                objName = "LOC_UI_Ability_Tab_" + merits[2];
                                break;
                            }
                        }
                        break;

                    // A nonzero third number in the condition names the city directly. Otherwise,
                    // the first record with the same second value supplies its third value.
                    case HintNewsType.LEO_FOLLOWER_CREATE:
                        if (condtionString.Length > 2 && condtionString[2] != 0)
                        {
                            objName = "LOC_City_" + condtionString[2];
                        }
                        else
                        {
                            foreach (List<int> merits in triggerOneRound)
                            {
                                if (merits.Count > 2 && merits[0] == triggerType && merits[1] == regionID)
                                {
                                    objName = "LOC_City_" + merits[2];
                                    break;
                                }
                            }
                        }
                        break; 
                }
            }
            return objName;
        }

        #endregion

        #region Triggers

        /// <summary>
        /// Adds snapshot records for: the token count, the game time, the time since the last
        /// ability and the last disaster release, the per-type disaster counts, newly built Leo
        /// labs, Leo activity, the elapsed time since each recorded news pop, and, in the Scenario4
        /// world, follower counts.
        /// </summary>
        private void OnUpdateSequence()
        {
            int currentTime = TimeManager.Instance.gameTime;
            // Example: a disaster last released at 100, with the time now 130, gives 30, which is
            // recorded below as 29.
            int infoReleaseDisaster = currentTime - _lastReleaseDisasterTime;
            int infoLearnAbility = currentTime - _lastLearnAbilityTime;

            triggerOneRound.Add(new List<int>() { 701, DisasterManager.Instance.disasterPointManager.UserTotalDisasterTokenCount });
            triggerOneRound.Add(new List<int>() { 902, TimeManager.Instance.gameTime });
            triggerOneRound.Add(new List<int>() { 901, TimeManager.Instance.gameTime});
            triggerOneRound.Add(new List<int>() { 1200, infoLearnAbility - 1 });
            triggerOneRound.Add(new List<int>() { 1204, infoReleaseDisaster - 1 });

            // Adds one record per disaster type begun so far, as {code, type value, count}; the
            // long count is cast to int.
            foreach (KeyValuePair<int, long> kvp in _specificDisasterCounts)
            {
                triggerOneRound.Add(new List<int>() { 398, kvp.Key, (int)kvp.Value});
            }
            
            int leoLabCount = WorldManager.Instance.PM_GetLeoLabList().Count;
            bool triggerLabBuildNews = false;
            // A lab counts as new if it is missing from the snapshot, and each new one gets a
            // record with its id.
            for (int i = 0;i < leoLabCount;i++)
            {
                if (!_leoLabs.Contains(WorldManager.Instance.PM_GetLeoLabList()[i]))
                {
                    triggerLabBuildNews = true;
                    triggerOneRound.Add(new List<int>() { 1705, WorldManager.Instance.PM_GetLeoLabList()[i] });
                }
            }

            if (CharacterManager.Instance.Leo.ActiveState == 1)
            {
                triggerOneRound.Add(new List<int>() { 1700, 0 });
            }
            
            // The snapshot is refreshed only when something new appeared, so each lab is reported
            // in one period.
            if (triggerLabBuildNews)
            {
                _leoLabs.Clear();
                for (int i = 0;i < leoLabCount;i++)
                {
                    _leoLabs.Add(WorldManager.Instance.PM_GetLeoLabList()[i]);
                }
            }

            // For each recorded news id, adds the game time elapsed since it first popped. For
            // example, a pop at 200 with the time now 260 gives {code, id, 60}.
            foreach (KeyValuePair<int, long> kvp in newsPopTimeDic)
            {
                triggerOneRound.Add(new List<int>() { 30000, kvp.Key, TimeManager.Instance.gameTime - (int)kvp.Value});
            }

            // Follower records are added only when the world manager is the Scenario4 type.
            if (WorldManager.Instance is WorldManager_Scenario4)
            {
                WorldManager_Scenario4 worldManager = (WorldManager_Scenario4)WorldManager.Instance;
                int carbonBelieverAmount = 0;
                foreach (KeyValuePair<Leo_Follower_Type, Dictionary<int, float>> item in worldManager.PM_LeoFollower_List)
                {
                    // Adds one record per follower type: {code, type value, number of entries}.
                    triggerOneRound.Add(new List<int>() { 1760, (int)item.Key, item.Value.Count });

                    if (item.Key == Leo_Follower_Type.CARBON_FOLLOWER ||
                        item.Key == Leo_Follower_Type.AWARENESS_FOLLOWER ||
                        item.Key == Leo_Follower_Type.CCS_FOLLOWER ||
                        item.Key == Leo_Follower_Type.SPECIAL_FOLLOWER)
                    {
                        carbonBelieverAmount += item.Value.Count;
                    }

                    // When a type has exactly one entry, its only key is recorded as the third
                    // value; the loop simply reads that single key.
                    if (item.Value.Count == 1)
                    {
                        int regionId = 0;
                        foreach (int item2 in item.Value.Keys)
                        {
                            regionId = item2;
                        }
                        triggerOneRound.Add(new List<int>() { 1761, (int)item.Key , regionId});
                    }
                }
                // The total across the four listed follower types is recorded with 0 in place of
                // the type.
                triggerOneRound.Add(new List<int>() { 1760, 0, carbonBelieverAmount });
            }
        }

        /// <summary>
        /// Records three world reaction states. It adds a flag if any COP vote reaction is active,
        /// and a record for each region 1 to 6 that is not under a government action. It adds a
        /// region-0 record as well when no region is under one, and a flag if any region
        /// requirement is active.
        /// </summary>
        private void OnUpdateWorldReaction()
        {
            int intervetion = 0;
            List<int> regions_Affected = new List<int>();
            int requirement = 0;
            for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
            {
                switch (WorldManager.Instance.activeReactionList[i].type)
                {
                    case WorldReactionType.COP_VOTE:
                        intervetion = 1;
                        break;
                    case WorldReactionType.GOVERNMENT_ACTION:
                        regions_Affected.Add(WorldManager.Instance.activeReactionList[i].affectRegionId);
                        break;
                    case WorldReactionType.REGION_REQUIREMENT:
                        requirement = 1;
                        break;
                    default:
                        break;
                }
            }
            triggerOneRound.Add(new List<int>() { 2101, intervetion });
            // Example: a government action on region 2 alone gives records for regions 1 and 3 to
            // 6, and no region-0 record.
            for (int i = 1; i < 7; i++)
            {
                if (!regions_Affected.Contains(i))
                {
                    triggerOneRound.Add(new List<int>() { 2102, i, 0 });
                }
            }
            if (regions_Affected.Count == 0)
            {
                triggerOneRound.Add(new List<int>() { 2102, 0, 0 });
            }
            triggerOneRound.Add(new List<int>() { 2103, requirement });
        }

        /// <summary>
        /// Records each learnt ability id, the count of learnt abilities, the number of distinct
        /// regions owning a learnt ability, and the number of link lines turned on.
        /// </summary>
        private void OnUpdateAbility()
        {
            List<int> productRegionsAffected = new List<int>();
            foreach (int abilityId in AbilityManager.Instance.LearntAbilities)
            {
                // Region ids of 0 or below do not count as owning regions, and each region is
                // counted once however many of its abilities are learnt.
                LearntAbility learntAbility = AbilityManager.Instance.AbilityDictionary[abilityId];
                triggerOneRound.Add(new List<int>() { 500, abilityId });

                //for checking production affection
                if (learntAbility.belongRegionId > 0 && !productRegionsAffected.Contains(learntAbility.belongRegionId))
                {
                    productRegionsAffected.Add(learntAbility.belongRegionId);
                }
            }
            int profitAbilityCount = AbilityManager.Instance.LearntAbilities.Count;

            triggerOneRound.Add(new List<int>() { 597, profitAbilityCount });
            triggerOneRound.Add(new List<int>() { 598, profitAbilityCount });

            int lineTurnedOn = 0;
            int lineBusy = 0;
            // Each link line GameObject is expected to carry a RegionLinkLine component; only
            // lines that are turned on are counted.
            foreach (GameObject go in WorldManager.Instance.GetRegionLinkLineDic().Values)
            {
                RegionLinkLine line = go.transform.GetComponent<RegionLinkLine>();
                if (line.IsTurnedOn)
                {
                    lineTurnedOn += 1;
                    if (line.PollutionPoints > 0)
                    {
                        lineBusy += 1;
                    }
                }
            }

            triggerOneRound.Add(new List<int>() { 531, productRegionsAffected.Count });
            triggerOneRound.Add(new List<int>() { 541, lineTurnedOn });
        }

        /// <summary>
        /// Adds population, pollution, awareness, temperature, bio CCS, alive-city and ice records
        /// per city, per region and for the whole world, using region id 0 for world-level values.
        /// </summary>
        private void OnUpdateWorldRegion()
        {
            float totalPollutionAmount = 0f;
            float totalPopulation = 0f;
            float totalInitPop = 0f;
            foreach (var item in WorldManager.Instance.GetRegionDictionary())
            {
                float regionPopulation = 0f;
                float regionInitPopulation = 0f;
                foreach (var city in item.Value.sourceNodeDictionary.Values)
                {
                    // Compares each city's health ratio with 0.5: a ratio above 0.5 gives one code
                    // and anything else another, and a ratio of exactly 0 adds a third. For
                    // example, 30 of 100 gives only the 'not above half' record.
                    float regionPopulationPercent = (float)city.CityHealthPoint / city.CityInitHealthPoint;
                    regionPopulation += city.CityHealthPoint;
                    regionInitPopulation += city.CityInitHealthPoint;
                    if (regionPopulationPercent > 0.5f)
                    {
                        triggerOneRound.Add(new List<int>() { 21150, city.m_sourceId });
                    }
                    else
                    {
                        triggerOneRound.Add(new List<int>() { 21250, city.m_sourceId });
                    }

                    if (regionPopulationPercent == 0)
                    {
                        triggerOneRound.Add(new List<int>() { 21999, city.m_sourceId });
                    }
                }



                // A region's ratio is its summed city health over its summed initial health, with
                // the same half and zero rules as for cities.
                float populationPercent = regionPopulation / regionInitPopulation;
                if (populationPercent > 0.5f)
                {
                    triggerOneRound.Add(new List<int>() { 20150, item.Key });
                }
                else
                {
                    triggerOneRound.Add(new List<int>() { 20250, item.Key });
                }

                if (populationPercent == 0)
                {
                    triggerOneRound.Add(new List<int>() { 20999, item.Key });
                }

                float currentPollutionAmount = 0;
                // A destroyed region contributes 0 pollution, both to its own record and to the
                // world average.
                if (!item.Value.GetRegionDestroyed())
                {
                    currentPollutionAmount = item.Value.GetRegionPollutionPercent();
                }


                if (currentPollutionAmount > 0.5f)
                {
                    triggerOneRound.Add(new List<int>() { 10150, item.Key });
                }
                else
                {
                    triggerOneRound.Add(new List<int>() { 10250, item.Key });
                }

                totalPollutionAmount += currentPollutionAmount;
                totalPopulation += regionPopulation;
                totalInitPop += regionInitPopulation;

                // Awareness is recorded as a percentage, floored for one code and ceiled for the
                // other: 0.374 gives 37 and 38.
                triggerOneRound.Add(new List<int>() { 1403, item.Value.regionId, Mathf.FloorToInt(item.Value.GetAwarenessPercent * 100) });
                triggerOneRound.Add(new List<int>() { 1404, item.Value.regionId, Mathf.CeilToInt(item.Value.GetAwarenessPercent * 100) });
                
            }

            // World awareness uses the same pair of codes with region 0.
            triggerOneRound.Add(new List<int>() { 1403, 0, (int)Mathf.Floor(WorldManager.Instance.AwarenessPoints / WorldManager.Instance.MaxAwarenessPoints * 100)});
            triggerOneRound.Add(new List<int>() { 1404, 0, (int)Mathf.Ceil(WorldManager.Instance.AwarenessPoints / WorldManager.Instance.MaxAwarenessPoints * 100) });
            // Temperature is scaled by 100, then floored or ceiled: 1.234 gives 123 and 124.
            triggerOneRound.Add(new List<int>() { 801, (int)Mathf.Floor(WorldManager.Instance.WorldTemperature * 100)});
            triggerOneRound.Add(new List<int>() { 802, (int)Mathf.Ceil(WorldManager.Instance.WorldTemperature * 100) });
            // Turns the summed pollution into the average pollution fraction across all regions.
            totalPollutionAmount /= WorldManager.Instance.GetRegionDictionary().Count;
            if (totalPollutionAmount > 0.5f)
            {
                triggerOneRound.Add(new List<int>() { 10150, 0 });
            }
            else
            {
                triggerOneRound.Add(new List<int>() { 10250, 0 });
            }

            if (totalPopulation / totalInitPop > 0.5f)
            {
                triggerOneRound.Add(new List<int>() { 20150, 0 });
            }
            else
            {
                triggerOneRound.Add(new List<int>() { 20250, 0 });
            }

            triggerOneRound.Add(new List<int>() { 399, DisasterManager.Instance.createdDisaterCount});
            triggerOneRound.Add(new List<int>() { 1101, (int)WorldManager.Instance.CurrentGamePhase });
            triggerOneRound.Add(new List<int>() { 1301, Mathf.FloorToInt(totalPollutionAmount * 100) });
            triggerOneRound.Add(new List<int>() { 1302, Mathf.CeilToInt(totalPollutionAmount * 100) });
            float currentBioCCSPercent = WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints * 100;
            triggerOneRound.Add(new List<int>() { 1401, Mathf.FloorToInt(currentBioCCSPercent) });
            triggerOneRound.Add(new List<int>() { 1402, Mathf.CeilToInt(currentBioCCSPercent) });
            // Expects regions 1 to 6 to be present in the region dictionary.
            triggerOneRound.Add(new List<int>() { 1601, WorldManager.Instance.GetRegionDictionary()[1].GetAliveCityCount });
            triggerOneRound.Add(new List<int>() { 1602, WorldManager.Instance.GetRegionDictionary()[2].GetAliveCityCount });
            triggerOneRound.Add(new List<int>() { 1603, WorldManager.Instance.GetRegionDictionary()[3].GetAliveCityCount });
            triggerOneRound.Add(new List<int>() { 1604, WorldManager.Instance.GetRegionDictionary()[4].GetAliveCityCount });
            triggerOneRound.Add(new List<int>() { 1605, WorldManager.Instance.GetRegionDictionary()[5].GetAliveCityCount });
            triggerOneRound.Add(new List<int>() { 1606, WorldManager.Instance.GetRegionDictionary()[6].GetAliveCityCount });
            // Two fixed blocks are looked up by id, and each gets a record when its ice weight is
            // exactly 0.
            Block battleBlock2 = WorldManager.Instance.GetBlockDictionary()[1006];
            Block battleBlock1 = WorldManager.Instance.GetBlockDictionary()[6010];
            if (battleBlock2.GetLandscape().GetLandscapeWeightByType(ELandscapeType.ICE) == 0f)
            {
                triggerOneRound.Add(new List<int>() { 331, 0});
            }
            if (battleBlock1.GetLandscape().GetLandscapeWeightByType(ELandscapeType.ICE) == 0f)
            {
                triggerOneRound.Add(new List<int>() { 332, 0 });
            }
        }

        /// <summary>
        /// At the end of a disaster sequence, maps each disaster type to its code and adds {code,
        /// count of that type, region} for every damaged region. For example, a FAMINE count of 2
        /// with damaged regions 2 and 4 adds {23001, 2, 2} and {23001, 2, 4}. Types not listed here
        /// use code 0.
        /// </summary>
        void OnDisasterSequenceEnd(object o, DisasterSequenceEndEventArgs args)
        {
            foreach (KeyValuePair<EDisasterType, int> disasterType in args.generalData.sequenceDisasterCounts)
            {
                int trigger = 0;
                switch (disasterType.Key)
                {
                    case EDisasterType.FAMINE:
                        trigger = 23001;
                        break;
                    case EDisasterType.PESTILENCE:
                        trigger = 23002;
                        break;
                    case EDisasterType.RIOT:
                        trigger = 23003;
                        break;
                    case EDisasterType.WILDFIRE:
                        trigger = 23004;
                        break;
                    case EDisasterType.FLOOD:
                        trigger = 23005;
                        break;
                    default:
                        break;
                }
                foreach (int item in args.generalData.damagedRegions)
                {
                    triggerOneRound.Add(new List<int>() { trigger, disasterType.Value, item});
                }
            }
        }

        /// <summary>
        /// Records the region in which a profit coin appeared.
        /// </summary>
        void OnProfitCoinGenerateEvent(object o, OnProfitCoinGenerateEventArgs args)
        {
            triggerOneRound.Add(new List<int>() { 2004, args.regionId });
        }

        /// <summary>
        /// Records that the disaster button filled, with 0 as its value.
        /// </summary>
        void OnDisasterButtonFullEvent(object o, OnDisasterButtonFullArgs args)
        {
            triggerOneRound.Add(new List<int>() { 1801, 0 });
        }

        /// <summary>
        /// These are exact float comparisons, so only kill rates of exactly 0.5 or exactly 0
        /// produce records.
        /// </summary>
        void OnRegionKillEvent(object o, OnRegionKillArgs args)
        {
            if (args.killRate == 0.5f)
            {
                triggerOneRound.Add(new List<int>() { 404, args.regionId });
            }
            if (args.killRate == 0)
            {
                triggerOneRound.Add(new List<int>() { 403, args.regionId });
            }
        }

        void OnRegionAffectedEvent(object o, OnRegionAffectedArgs args)
        {
        }

        /// <summary>
        /// Besides resetting the release time, records the disaster type and affected block, and
        /// counts begins per type for the per-period count records.
        /// </summary>
        void OnDisasterBeginEvent(object o, DisasterBeginEventArgs args)
        {
            // reset _lastReleaseDisasterTime
            // for infoReleaseDisaster of trigger 1204
            _lastReleaseDisasterTime = TimeManager.Instance.gameTime;
            triggerOneRound.Add(new List<int>() { 301, (int)args.disaster.type});
            triggerOneRound.Add(new List<int>() { 320, args.disaster.affectBlock.blockId });

            // The first begin of a type starts its count at 1.
            if (_specificDisasterCounts.ContainsKey((int)args.disaster.type))
            {
                _specificDisasterCounts[(int)args.disaster.type]++;
            }
            else
            {
                _specificDisasterCounts[(int)args.disaster.type] = 1;
            }
        }



        /// <summary>
        /// Records each damage hit by city and type, and by region and type. A hit on the city
        /// where Leo stays adds a Leo record, plus another when that city's health reaches 0.
        /// </summary>
        void OnDisasterDamageEvent(object o, DisasterDamageEventArgs args)
        {
            int disasterType = (int)args.disasterType;
            int cityId = args.sourceId;
            int regionId = args.regionId;

            triggerOneRound.Add(new List<int>() { 311, cityId, disasterType });

            if (CharacterManager.Instance.Leo.StaySourceId == cityId)
            {
                triggerOneRound.Add(new List<int>() { 1703, disasterType });
                if (args.healthPoint == 0)
                {
                    triggerOneRound.Add(new List<int>() { 1704, disasterType });
                }
            }

            triggerOneRound.Add(new List<int>() {24000, regionId, disasterType });
        }

        /// <summary>
        /// Adds one record per destroyed city, or a single record with city 0 when none was
        /// destroyed, so every ended disaster leaves at least one record of its type.
        /// </summary>
        void OnDisasterEndEvent(object o, DisasterEndEventArgs args)
        {
            int disasterType = (int)args.disaster.type;

            foreach (int item in args.disaster.DestroyedCities)
            {
                triggerOneRound.Add(new List<int>() { 302, item, disasterType });
            }

            if (args.disaster.DestroyedCities.Count == 0)
            {
                triggerOneRound.Add(new List<int>() { 302, 0, disasterType });
            }
        }

        /// <summary>
        /// Chooses between two appear codes by whether Leo's remaining moving time equals the
        /// moving limit.
        /// </summary>
        void OnLeoAppearEvent(object o, LeoAppearEventArgs args)
        {
            if (CharacterManager.Instance.Leo.MovingTimeLeft == CharacterManager.Instance.LeoMovingLimit)
            {
                triggerOneRound.Add(new List<int>() { 1701, args.cityId });
            }else{
                triggerOneRound.Add(new List<int>() { 1706, args.cityId });
            }
            
        }

        /// <summary>
        /// Records the city Leo travelled to.
        /// </summary>
        void OnLeoTravelEvent(object o, LeoTravelEventArgs args)
        {
            triggerOneRound.Add(new List<int>() { 1702, args.cityId });
        }

        /// <summary>
        /// Records the city where a carbon bubble was generated.
        /// </summary>
        void OnCarbonBubleEvent(object o, CarbonBarbleGenerateEventArgs args)
        {
            triggerOneRound.Add(new List<int>() { 2003, args.cityId });
        }

        /// <summary>
        /// Records the region reported by the Leo weak event.
        /// </summary>
        void OnLeoWeakEvent(object o, LeoWeakEventArgs args)
        {
            triggerOneRound.Add(new List<int>() { 1501, args.regionId });
        }

        /// <summary>
        /// Updates the overall last-learn time, and also the type's own time for PRODUCT and
        /// IMPORT_EXPORT skills; other skill types update only the overall time.
        /// </summary>
        void OnAbilityLearntEvent(object o, AbilityGenerateEventArgs args)
        {
            _lastLearnAbilityTime = TimeManager.Instance.gameTime;
            switch ((SkillType)args.type)
            {
                case SkillType.PRODUCT:
                    _lastLearnAbility1Time = TimeManager.Instance.gameTime;
                    break;
                case SkillType.IMPORT_EXPORT:
                    _lastLearnAbility2Time = TimeManager.Instance.gameTime;
                    break;
            }
        }
        #endregion

        #region CheckTriggers

        /// <summary>
        /// First pop time per news id, kept only for entries with NeedRecord 1. It is saved, and
        /// turned into elapsed-time records each period.
        /// </summary>
        Dictionary<int, long> newsPopTimeDic = new Dictionary<int, long>();

        /// <summary>
        /// Queues one entry into NewsManager. If popups are on, it adds a hint or a news panel
        /// entry, with IsHint choosing which. It also adds a scrolling entry and a small news entry
        /// when those flags are on. Returns true only if the total size of the four lists grew.
        /// </summary>
        private bool ShowNewsHint(NewsHintStatic table, List<string> objNames)
        {
            int beforeNews = NewsManager.Instance.PanelHintList.Count + NewsManager.Instance.PanelNewsList.Count + NewsManager.Instance.ScrollNewsList.Count + NewsManager.Instance.SmallNewsList.Count;
            int add = 0;
            if (table.IsPopup == (int)Data.IsPopup.POPUP_ON)
            {
                if (table.IsHint == (int)Data.IsHint.HINT_ON)
                {
                    HintPopup data = new HintPopup();
                    data.ID = table.Id;
                    data.objNames = objNames;
                    data.priorityType = (SequencePriorityType)(table.Priority);
                    data.tutorialType = (Data.TutorialType)(table.TutorialType);
                    data.affectWorldType = table.WorldReaction;
                    data.lastTime = table.NewsLifeTime;
                    data.delayTime = table.NewsDelay;
                    // A non-LOW entry goes before the first queued entry with a lower priority
                    // value, or at the end if none is lower. The list therefore stays in
                    // descending priority, with ties in arrival order. For example, [2, 1] plus a
                    // new 2 gives [2, 2, 1], and plus a new 1 gives [2, 1, 1].
                    if (data.priorityType != SequencePriorityType.LOW)
                    {
                        for (int i = 0; i < NewsManager.Instance.PanelHintList.Count; i++)
                        {
                            if (NewsManager.Instance.PanelHintList[i].priorityType >= data.priorityType)
                            {
                                if (i == NewsManager.Instance.PanelHintList.Count - 1)
                                {
                                    NewsManager.Instance.PanelHintList.Add(data);
                                    break;
                                }
                            }
                            else
                            {
                                NewsManager.Instance.PanelHintList.Insert(i, data);
                                break;
                            }
                        }
                        // The loop body never runs on an empty list, so the entry is added here.
                        if (NewsManager.Instance.PanelHintList.Count == 0)
                        {
                            NewsManager.Instance.PanelHintList.Add(data);
                        }
                    }
                    else
                    {
                        // LOW entries are queued only into an empty list and are otherwise
                        // dropped, which ShowNewsHint reports as not shown.
                        if (NewsManager.Instance.PanelHintList.Count == 0)
                        {
                            NewsManager.Instance.PanelHintList.Add(data);
                        }
                    }
                }
                else
                {
                    // Applies the same priority rules as the hint list, to the news panel list.
                    NewsPopup data = new NewsPopup();
                    data.ID = table.Id;
                    data.objNames = objNames;
                    data.priorityType = (SequencePriorityType)(table.Priority);
                    data.tutorialType = (Data.TutorialType)(table.TutorialType);
                    data.affectWorldType = table.WorldReaction;
                    data.lastTime = table.NewsLifeTime;
                    data.delayTime = table.NewsDelay;
                    if (data.priorityType != SequencePriorityType.LOW)
                    {
                        for (int i = 0; i < NewsManager.Instance.PanelNewsList.Count; i++)
                        {
                            if (NewsManager.Instance.PanelNewsList[i].priorityType >= data.priorityType)
                            {
                                if (i == NewsManager.Instance.PanelNewsList.Count - 1)
                                {
                                    NewsManager.Instance.PanelNewsList.Add(data);
                                    break;
                                }
                            }
                            else
                            {
                                NewsManager.Instance.PanelNewsList.Insert(i, data);
                                break;
                            }
                        }
                        if (NewsManager.Instance.PanelNewsList.Count == 0)
                        {
                            NewsManager.Instance.PanelNewsList.Add(data);
                        }
                    }
                    else
                    {
                        if (NewsManager.Instance.PanelNewsList.Count == 0)
                        {
                            NewsManager.Instance.PanelNewsList.Add(data);
                        }
                    }
                }
            }

            // Scrolling news does not depend on the popup flag and uses the same insertion rules.
            if (table.IsScroll == (int)Data.IsScroll.SCROLL_ON)
            {
                NewsScrolling data = new NewsScrolling();
                data.ID = table.Id;
                data.objNames = objNames;
                data.priorityType = (SequencePriorityType)(table.Priority);
                data.tutorialType = (Data.TutorialType)(table.TutorialType);
                data.affectWorldType = table.WorldReaction;
                data.lastTime = table.NewsLifeTime;
                data.delayTime = table.NewsDelay;
                if (data.priorityType != SequencePriorityType.LOW)
                {
                    for (int i = 0; i < NewsManager.Instance.ScrollNewsList.Count; i++)
                    {
                        if (NewsManager.Instance.ScrollNewsList[i].priorityType >= data.priorityType)
                        {
                            if (i == NewsManager.Instance.ScrollNewsList.Count - 1)
                            {
                                NewsManager.Instance.ScrollNewsList.Add(data);
                                break;
                            }
                        }
                        else
                        {
                            NewsManager.Instance.ScrollNewsList.Insert(i, data);
                            break;
                        }
                    }
                    if (NewsManager.Instance.ScrollNewsList.Count == 0)
                    {
                        NewsManager.Instance.ScrollNewsList.Add(data);
                    }
                }
                else
                {
                    if (NewsManager.Instance.ScrollNewsList.Count == 0)
                    {
                        NewsManager.Instance.ScrollNewsList.Add(data);
                    }
                }
            }

            // Small news follows the same pattern with its own list.
            if (table.IsSmallNews == (int)Data.IsSmallNews.SMALLNEWS_ON)
            {
                NewsSmall data = new NewsSmall();
                data.ID = table.Id;
                data.objNames = objNames;
                data.priorityType = (SequencePriorityType)(table.Priority);
                data.tutorialType = (Data.TutorialType)(table.TutorialType);
                data.affectWorldType = table.WorldReaction;
                data.lastTime = table.NewsLifeTime;
                data.delayTime = table.NewsDelay;
                if (data.priorityType != SequencePriorityType.LOW)
                {
                    for (int i = 0; i < NewsManager.Instance.SmallNewsList.Count; i++)
                    {
                        if (NewsManager.Instance.SmallNewsList[i].priorityType >= data.priorityType)
                        {
                            if (i == NewsManager.Instance.SmallNewsList.Count - 1)
                            {
                                NewsManager.Instance.SmallNewsList.Add(data);
                                break;
                            }
                        }
                        else
                        {
                            NewsManager.Instance.SmallNewsList.Insert(i, data);
                            break;
                        }
                    }
                    if (NewsManager.Instance.SmallNewsList.Count == 0)
                    {
                        NewsManager.Instance.SmallNewsList.Add(data);
                    }
                }
                else
                {
                    if (NewsManager.Instance.SmallNewsList.Count == 0)
                    {
                        NewsManager.Instance.SmallNewsList.Add(data);
                    }
                }
            }

            // Comparing totals rather than the count of each list means any one channel accepting
            // the entry is enough.
            int afterNews = NewsManager.Instance.PanelHintList.Count + NewsManager.Instance.PanelNewsList.Count + NewsManager.Instance.ScrollNewsList.Count + NewsManager.Instance.SmallNewsList.Count + add;
            if (afterNews > beforeNews)
            {
                return true;
            }
            return false;
        }

        #endregion


        #region Serialization
        /// <summary>
        /// Turns a save item into its integer value as a string key; for example, the third member
        /// gives "2".
        /// </summary>
        string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Writes the pending entries as ids, the current trigger records, the timers and the lab
        /// snapshot. The per-type disaster counts and the first-pop times are written as lists of
        /// K/V maps. Condition tables are not saved, because they come from Reset.
        /// </summary>
        public Dictionary<string, object> Serialize(Assets.Script.SaveLoad.SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            List<object> hintNewsToShowList = new List<object>();
            for (int i = 0; i < HintNewsToShowList.Count;i++ )
            {
                hintNewsToShowList.Add(HintNewsToShowList[i].Id);
            }

            List<object> _triggerOneRound = new List<object>();
            for (int i = 0; i < triggerOneRound.Count;i++)
            {
                // Each record is stored as its List<int>; Deserialize reads them back as lists of
                // boxed numbers.
                _triggerOneRound.Add(triggerOneRound[i]);
            }

            data[T(SaveLoadItem.TRIGGERONEROUND)] = _triggerOneRound;
            data[T(SaveLoadItem.HINTNEWSTOSHOWLIST)] = hintNewsToShowList;
            data[T(SaveLoadItem.SHOWNEWSTIME)] = _showNewsTime;
            data[T(SaveLoadItem.LASTRELEASEDISASTERTIME)] = _lastReleaseDisasterTime;
            data[T(SaveLoadItem.LASTLEARNABILITYTIME)] = _lastLearnAbilityTime;
            data[T(SaveLoadItem.LASTLEARNABILITY1TIME)] = _lastLearnAbility1Time;
            data[T(SaveLoadItem.LASTLEARNABILITY2TIME)] = _lastLearnAbility2Time;
            data[T(SaveLoadItem.LASTLEARNABILITY3TIME)] = _lastLearnAbility3Time;


            List<object> specificDisasterCounts = new List<object>();
            foreach (KeyValuePair<int, long> kvp in _specificDisasterCounts)
            {
                Dictionary<string, object> element = new Dictionary<string, object>();
                element["K"] = kvp.Key;
                element["V"] = kvp.Value;

                specificDisasterCounts.Add(element);
            }
            data[T(SaveLoadItem.SPECIFICDISASTERCOUNTS)] = specificDisasterCounts;
            data[T(SaveLoadItem.LEOLABS)] = _leoLabs;

            List<object> isHappenDic = new List<object>();
            foreach (KeyValuePair<int, long> kvp in newsPopTimeDic)
            {
                Dictionary<string, object> element = new Dictionary<string, object>();
                element["K"] = kvp.Key;
                element["V"] = kvp.Value;

                isHappenDic.Add(element);
            }
            data[T(SaveLoadItem.NEWSPOPTIMEDIC)] = isHappenDic;

            return data;
        }

        /// <summary>
        /// Restores saved state on top of what Reset built. Ids missing from the static data are
        /// dropped, and the tutorial flags are recomputed from the restored pending list.
        /// Initialize must have run first, since CheckAllTriggers looks up the restored ids in
        /// condition tables that only Reset fills.
        /// </summary>
        public void Deserialize(Assets.Script.SaveLoad.SerializationContext context, Assets.Script.Utilities.CWDictionary<string, object> data)
        {
            HintNewsToShowList.Clear();
            // The as cast yields null for a value that is not a List<object>, and the loop
            // condition then treats it as empty.
            List<object> hintNewsToShowList = data[T(SaveLoadItem.HINTNEWSTOSHOWLIST)] as List<object>;
            for (int i = 0; hintNewsToShowList != null && i < hintNewsToShowList.Count; i++)
            {
                NewsHintStatic hintTable = Singleton<StaticDataManager>.GetInstance().Get<NewsHintStatic>(Convert.ToInt32(hintNewsToShowList[i]));
                if(hintTable != null)
                {
                    HintNewsToShowList.Add(hintTable);
                }
            }

            triggerOneRound.Clear();
            List<object> _triggerOneRound = data[T(SaveLoadItem.TRIGGERONEROUND)] as List<object>;
            for (int i = 0; _triggerOneRound != null && i < _triggerOneRound.Count; i++)
            {
                // Each stored record must come back as a List<object>; its items are converted
                // back to int.
                List<object> list = _triggerOneRound[i] as List<object>;
                List<int> list2 = new List<int>();
                for (int j = 0; j < list.Count; j++)
                {
                    list2.Add(Convert.ToInt32(list[j]));
                }
                triggerOneRound.Add(list2);
            }

            _leoLabs.Clear();
            List<object> leoLabs = data[T(SaveLoadItem.LEOLABS)] as List<object>;
            for (int i = 0; leoLabs != null && i < leoLabs.Count; i++)
            {
                _leoLabs.Add(Convert.ToInt32(leoLabs[i]));
            }


            _specificDisasterCounts.Clear();
            List<object> specificDisasterCounts = data[T(SaveLoadItem.SPECIFICDISASTERCOUNTS)] as List<object>;
            for (int i = 0; specificDisasterCounts != null && i < specificDisasterCounts.Count; i++)
            {
                // Dictionary entries are read back through their K and V fields, with V converted
                // to long.
                Dictionary<string, object> element = specificDisasterCounts[i] as Dictionary<string, object>;
                int key = Convert.ToInt32(element["K"]);
                long value = Convert.ToInt64(element["V"]);

                _specificDisasterCounts[key] = value;
            }

            newsPopTimeDic.Clear();
            List<object> newsPopTimeDics = data[T(SaveLoadItem.NEWSPOPTIMEDIC)] as List<object>;
            for (int i = 0; newsPopTimeDics != null && i < newsPopTimeDics.Count; i++)
            {
                Dictionary<string, object> element = newsPopTimeDics[i] as Dictionary<string, object>;
                int key = Convert.ToInt32(element["K"]);
                long value = Convert.ToInt64(element["V"]);

                newsPopTimeDic[key] = value;
            }


            // The scalar timers go through Convert, so any boxed numeric type is accepted.
            _showNewsTime = Convert.ToDouble(data[T(SaveLoadItem.SHOWNEWSTIME)]);
            _lastReleaseDisasterTime = Convert.ToInt32(data[T(SaveLoadItem.LASTRELEASEDISASTERTIME)]);
            _lastLearnAbilityTime = Convert.ToInt32(data[T(SaveLoadItem.LASTLEARNABILITYTIME)]);
            _lastLearnAbility1Time = Convert.ToInt32(data[T(SaveLoadItem.LASTLEARNABILITY1TIME)]);
            _lastLearnAbility2Time = Convert.ToInt32(data[T(SaveLoadItem.LASTLEARNABILITY2TIME)]);
            _lastLearnAbility3Time = Convert.ToInt32(data[T(SaveLoadItem.LASTLEARNABILITY3TIME)]);


            // The flags are recomputed here because the restored pending list may differ from the
            // one Reset built.
            IsCcsTutorialHappened = _IsTutorialHappened((int)Data.TutorialType.UNLOCK_CCS);
            IsDisasterButtonShow = _IsTutorialHappened((int)Data.TutorialType.DISASTER_BUTTON_FIRST_IN_FULL);
            WorldManager.Instance.FobitDisasterButtonForTutorial = !_IsTutorialHappened((int)Data.TutorialType.DISASTER_BUTTON_ENOUGH);
        }
        #endregion
    }
}

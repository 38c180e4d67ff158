/*
 * Tracks the disaster gauge that turns accumulated points into disaster tokens the player can
 * spend. Increase adds points on each call; whenever the gauge passes the current phase's maximum,
 * the overflow becomes whole tokens and the remainder stays as progress. ReleaseUserDisasterPoints
 * and DecreaseAvailableDisasterCount spend tokens. The maximum comes from the global static table
 * row loaded in Reset, so Initialize or Reset must run before any other call. Points, progress and
 * counts are saved and restored through dictionaries with integer-string keys.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.Utilities;
using Assets.Script.Plugin;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;

namespace Assets.Script.Manager
{
    public class DisasterPointManager : ISerializableData
    {
        // Variables

        public const string SAVE_LOAD_KEY = "DisasterPointManager";

        /// <summary>
        /// Gates Increase; the game-phase change handler turns it back on.
        /// </summary>
        private bool _enableIncreasement = true;

        // user disaster points
        private ObscuredFloat _userDisasterPoint = 0f; // 0f, x, real disaster point
        /// <summary>
        /// Progress is the value that carries over between calls: Increase rebuilds the point total
        /// from it, so a change in the phase maximum keeps the gauge fraction rather than the raw
        /// points.
        /// </summary>
        private float _userDisasterPointProgress = 0f; // 0f ~ 1f, real disaster point progress

        // auto disaster points
        private ObscuredInt _autoDisasterPoint = 0;
        private float _autoDisasterPointProgress = 0f; // 0f ~ 1f, demo show

        private bool _abilityDecreaseMaxDisasterPointNext = false;

        // available disaster count
        private int _userAvailableDisasterCount = 0;
        /// <summary>
        /// Row of the global static table loaded in Reset; it supplies the initial value and the
        /// three phase gauge lengths.
        /// </summary>
        private Plugin.Models.GlobalTableStatic global;

        // total disaster token count generated
        private int _userTotalDisasterTokenCount = 0;
        /// <summary>
        /// Counts tokens earned through Increase since the last Reset; spending tokens does not
        /// lower it.
        /// </summary>
        public int UserTotalDisasterTokenCount
        {
            get { return _userTotalDisasterTokenCount; }
        }

        public int userAvailableDisasterCount
        {
            get { return _userAvailableDisasterCount; }
            set { _userAvailableDisasterCount = value; }
        }

        public float userDisasterPoint
        {
            get { return _userDisasterPoint; }
        }

        public float userDisasterPointProgress
        {
            get { return _userDisasterPointProgress; }
        }

        public float autoDisasterPointProgress
        {
            get { return _autoDisasterPointProgress; }
        }

        public bool enableIncreasement
        {
            get { return _enableIncreasement; }
            set { _enableIncreasement = value; }
        }

        #region Interface

        // Interface function, interval = game frames
        public void Increase(float increased)
        {
            // Nothing accumulates until the disaster button is showing and the world is at least
            // as warm as the disaster bar's show temperature.
            if (!SequenceManager.Instance.IsDisasterButtonShow || WorldManager.Instance.WorldTemperature < WorldManager.Instance.DisasterBarShowTemperature)
                return;

            if (!_enableIncreasement)
                return;

            float maxDisasterPoint = GetMaxDisasterPoint();

            // Rebuilds the point total from progress under the current maximum: with progress 0.9
            // and a maximum of 100 this gives 90.
            _userDisasterPoint = _userDisasterPointProgress * maxDisasterPoint;
           
            _userDisasterPoint += increased;

            if (increased > 0)
            {
                EventManager.Instance.DispatchEvent(new DisasterPointIncreasedEventArgs(increased));
            }

            // Progress is recomputed only inside this branch, so with user disaster creation off,
            // the next call starts again from the unchanged progress.
            if (Singleton<GameSettings>.Instance.userDisaterCreation)
            {
                if (_userDisasterPoint >= maxDisasterPoint)
                {
                    // Overflow becomes whole tokens: 90 + 25 = 115 against a maximum of 100 gives
                    // 1 token and 15 left over, so progress becomes 0.15; 230 would give 2 tokens
                    // and 30 left over.
                    int addedCount = Mathf.FloorToInt((float)_userDisasterPoint / maxDisasterPoint);

                    _userDisasterPoint -= maxDisasterPoint*addedCount;
                    _userAvailableDisasterCount += addedCount;

                    _userTotalDisasterTokenCount += addedCount;

                    // The full event fires only when the count lands on exactly 1; if two tokens
                    // arrive at once from zero, the count jumps to 2 and no event is sent.
                    if (_userAvailableDisasterCount == 1) // not full -> full
                    {
                        EventManager.Instance.DispatchEvent(new OnDisasterButtonFullArgs());
                    }

                    _abilityDecreaseMaxDisasterPointNext = false;
                }

                _userDisasterPointProgress = (float)_userDisasterPoint / maxDisasterPoint;
            }
        }

        /// <summary>
        /// Spends one token and empties the gauge; unlike DecreaseAvailableDisasterCount, the count
        /// is not clamped and can go below zero if called with no tokens.
        /// </summary>
        public void ReleaseUserDisasterPoints()
        {
            _userDisasterPointProgress = 0f;
            float maxDisasterPoint = GetMaxDisasterPoint();
            _userDisasterPoint = _userDisasterPointProgress * maxDisasterPoint;

            _userAvailableDisasterCount--;
        }

        /// <summary>
        /// Spends several tokens at once; zero or negative counts are ignored, and the result never
        /// drops below zero.
        /// </summary>
        public void DecreaseAvailableDisasterCount(int count)
        {
            if (count <= 0)
            {
                return;
            }

            _userAvailableDisasterCount -= count;

            if (_userAvailableDisasterCount < 0)
            {
                _userAvailableDisasterCount = 0;
            }
        }

        public void RaiseDisasterPoint(int sourceId, int disasterPt)
        {
        }

        public void OnUpdatePerPeriod()
        {
        }        

        // Initialization
        public void Initialize()
        {
            // add event
            EventManager.Instance.OnAbilityGenerated += OnAbilityGenerated;
            EventManager.Instance.OnAbilityDegenerated += OnAbilityDegenerated;
            EventManager.Instance.OnGamePhaseChange += OnGamePhaseChangeInternal;

            // Reset runs after the handlers are attached, and it loads the table row that
            // GetMaxDisasterPoint needs.
            Reset();
        }
        #endregion

        public float GetMaxDisasterPoint()
        {
            float maxDisasterPoint = InitialMaxDisasterPoint();

            return maxDisasterPoint;
        }

        private float InitialMaxDisasterPoint()
        {
            // The phase 1 length is also the fallback for any phase not listed.
            float maxDisasterPoint = global.P1DisasterGaugeLength;

            switch (WorldManager.Instance.CurrentTemperaturePhase)
            {
                case TemperaturePhase.Phase1:
                    maxDisasterPoint = global.P1DisasterGaugeLength;
                    break;
                case TemperaturePhase.Phase2:
                    maxDisasterPoint = global.P2DisasterGaugeLength;
                    break;
                case TemperaturePhase.Phase3:
                    maxDisasterPoint = global.P3DisasterGaugeLength;
                    break;
                default:
                    break;
            }

            return maxDisasterPoint;
        }

        public void Reset()
        {
            // initial data
            global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            // Both gauges start from the table's initial value, which may already exceed the
            // maximum.
            _userDisasterPoint = (float)global.FirstDisasterInitialValue;

            _autoDisasterPoint = global.FirstDisasterInitialValue;

            _abilityDecreaseMaxDisasterPointNext = false;

            float maxDisasterPoint = GetMaxDisasterPoint();

            _userDisasterPointProgress = (float)_userDisasterPoint / maxDisasterPoint;
            // Auto progress uses the initial value before any overflow is removed, so it can
            // exceed 1.
            _autoDisasterPointProgress = (float)_autoDisasterPoint / maxDisasterPoint;

            _userTotalDisasterTokenCount = 0;
            _userAvailableDisasterCount = 0;

            // first time check out
            if (_userDisasterPoint >= maxDisasterPoint)
            {
                // Starting overflow becomes tokens at once: an initial 250 against a maximum of
                // 100 gives 2 tokens and 50 points, so progress is 0.5; these tokens are not added
                // to the total token count.
                int addedCount = Mathf.FloorToInt((float)_userDisasterPoint / maxDisasterPoint);

                _userDisasterPoint -= maxDisasterPoint * addedCount;
                _userAvailableDisasterCount += addedCount;

                if (_userAvailableDisasterCount == 1) // not full -> full
                {
                    EventManager.Instance.DispatchEvent(new OnDisasterButtonFullArgs());
                }

                _abilityDecreaseMaxDisasterPointNext = false;
            }

            _userDisasterPointProgress = (float)_userDisasterPoint / maxDisasterPoint;
            
            _enableIncreasement = true;
        }

        private void OnAbilityGenerated(object sender, AbilityGenerateEventArgs args)
        {

        }

        private void OnAbilityDegenerated(object sender, AbilityDegenerateEventArgs args)
        {

        }

        /// <summary>
        /// Each item's ordinal becomes its save key through T, so reordering or inserting members
        /// changes the keys, and saves made earlier no longer match.
        /// </summary>
        private enum SaveLoadItem
        {
            USERDISASTERPOINT,
            USERDISASTERPOINTPROGRESS,

            AUTODISASTERPOINT,
            AUTODISASTERPOINTPROGRESS,

            ABILITYDECREASEMAXDISASTERPOINTNEXT,

            USERAVAILABLEDISASTERCOUNT,
            ENABLEINCREASEMENT,

            USERTOTALDISASTERCOUNT
        }

        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            return new Dictionary<string, object>()
            {
                { T(SaveLoadItem.USERDISASTERPOINT), _userDisasterPoint },
                { T(SaveLoadItem.USERDISASTERPOINTPROGRESS), _userDisasterPointProgress },

                { T(SaveLoadItem.AUTODISASTERPOINT), _autoDisasterPoint },
                { T(SaveLoadItem.AUTODISASTERPOINTPROGRESS), _autoDisasterPointProgress },

                { T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT), _abilityDecreaseMaxDisasterPointNext },

                { T(SaveLoadItem.USERAVAILABLEDISASTERCOUNT), _userAvailableDisasterCount },
                { T(SaveLoadItem.ENABLEINCREASEMENT), _enableIncreasement },
                { T(SaveLoadItem.USERTOTALDISASTERCOUNT), _userTotalDisasterTokenCount }
            };
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Reset runs first to reload the table row and default fields, and may dispatch the
            // full-button event; every value is then overwritten from the saved data.
            Reset();

            _abilityDecreaseMaxDisasterPointNext = Convert.ToBoolean(data[T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT)]);

            // Progress and points are restored separately, so they need not agree with the current
            // maximum.
            _userDisasterPointProgress = Convert.ToSingle(data[T(SaveLoadItem.USERDISASTERPOINTPROGRESS)]);
            _userDisasterPoint = Convert.ToSingle(data[T(SaveLoadItem.USERDISASTERPOINT)]);

            _autoDisasterPointProgress = Convert.ToSingle(data[T(SaveLoadItem.AUTODISASTERPOINTPROGRESS)]);
            _autoDisasterPoint = Convert.ToInt32(data[T(SaveLoadItem.AUTODISASTERPOINT)]);

            _userAvailableDisasterCount = Convert.ToInt32(data[T(SaveLoadItem.USERAVAILABLEDISASTERCOUNT)]);

            _enableIncreasement = Convert.ToBoolean(data[T(SaveLoadItem.ENABLEINCREASEMENT)]);

            _userTotalDisasterTokenCount = Convert.ToInt32(data[T(SaveLoadItem.USERTOTALDISASTERCOUNT)]);
        }

        private void OnGamePhaseChangeInternal(object sender, GamePhaseChangeEventArgs args)
        {
            // Any game phase change re-enables gauge growth.
            _enableIncreasement = true;
        }
    }
}

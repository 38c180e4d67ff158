/*
 * Tracks a periodic vote and a countdown toward a rush stage, both driven by OnUpdatePerPeriod.
 * The first period call anchors voteBeginTime to game time. Each later call either advances an
 * active countdown or checks whether the game phase or a vote should start one. Once
 * hasCountDownBegun is true, calls only update downCounter until it reaches zero. Reset clears the
 * state, and Serialize and Deserialize carry it through saves with times stored via
 * DateTime.ToBinary.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Manager;
using Assets.Script.Data;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Models;
using Assets.Script.Localization;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.GamePlay.RushStage
{
    public class RushStageVote : MonoBehaviour
    {
        /// <summary>
        /// Singleton backing field: the first instance to Awake keeps it, and later ones destroy
        /// their own GameObject.
        /// </summary>
        static private RushStageVote _instance;
        static public RushStageVote Instance
        {
            get
            {
                return _instance;
            }
        }

        [HideInInspector]
        public int voteCount;
        [HideInInspector]
        public System.DateTime voteBeginTime;
        /// <summary>
        /// Days between votes, compared against elapsed game days since voteBeginTime.
        /// </summary>
        public int voteTimePeriod = 365; // Each 365 day, a vote will happen.

        [HideInInspector]
        public System.DateTime downCounterBeginTime;
        [HideInInspector]
        public bool hasCountDownBegun;
        /// <summary>
        /// Starting value of downCounter, which counts down as elapsed days divided by OneRoundTime
        /// grow.
        /// </summary>
        public int rushStagePeriod = 365;   // After 365 day, the rushStage will happen.

        /// <summary>
        /// -1 marks that no vote has been computed since Reset.
        /// </summary>
        [HideInInspector]
        public float supportPrecent = -1f;
        [HideInInspector]
        public float opponentPrecent = -1f;
        [HideInInspector]
        public float neutrualPrecent = -1f;
        /// <summary>
        /// Compared with supportPrecent as a fraction between 0 and 1.
        /// </summary>
        public float rushStageThreshold = 0.8f; // 80%
        /// <summary>
        /// -1 before a countdown starts; it stays at 0 once the countdown runs out.
        /// </summary>
        [HideInInspector]
        public int downCounter = -1;


        private void Awake()
        {
            // Unity's bool conversion treats a destroyed instance as false, so a replacement can
            // take over.
            if (_instance)
            {
                Destroy(this.gameObject);
                return;
            }
            _instance = this;
        }

        #region General
        public void Initialize()
        {
            Reset();
        }

        public void Reset()
        {
            hasCountDownBegun = false;
            supportPrecent = -1f;
            opponentPrecent = -1f;
            neutrualPrecent = -1f;
            voteCount = 0;
            downCounter = -1;
            // Reset uses the wall clock; OnUpdatePerPeriod replaces voteBeginTime with game time
            // while voteCount is 0.
            downCounterBeginTime = System.DateTime.Now;
            voteBeginTime = System.DateTime.Now;
        }
        #endregion

        #region TimeEvent

        public void OnInitialize()
        {
        }

        public void OnUpdatePerPeriod()
        {
            if (0 == voteCount)
            {
                voteBeginTime = TimeManager.Instance.GameTime;
            }

            // Once a countdown is active, no further phase checks or votes happen.
            if (hasCountDownBegun)
            {
                _CountDownInRushStage();
                return;
            }

            // Reaching phase 3 or 4 starts the countdown without a vote, and execution still
            // continues to the vote check in the same call.
            if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase3
                || WorldManager.Instance.CurrentGamePhase == GamePhase.Phase4)
            {
                hasCountDownBegun = true;
                downCounterBeginTime = TimeManager.Instance.GameTime;
                downCounter = rushStagePeriod;
            }

            // Do vote?
            if (((TimeManager.Instance.GameTime - voteBeginTime).TotalDays
                - (voteCount - 1) * voteTimePeriod)
                >= voteTimePeriod)
            {
                // The vote test fires when elapsed days reach voteCount times voteTimePeriod. On
                // the first call voteCount is 0 and elapsed is 0, and 0 + 365 >= 365, so vote 1
                // happens at once. Vote 2 needs 365 days and vote 3 needs 730.
                voteCount += 1;

                // A vote that reaches the threshold starts the countdown from the current game
                // time.
                if (_DoVote())
                {
                    hasCountDownBegun = true;
                    downCounterBeginTime = TimeManager.Instance.GameTime;
                    downCounter = rushStagePeriod;
                }
            }
        }

        /// <summary>
        /// Support and opponent shares are counts divided by the total, the neutral share is the
        /// remainder, and the result is true when support meets rushStageThreshold. The total
        /// starts at 1, so the division always has a non-zero divisor.
        /// </summary>
        private bool _DoVote()
        {
            bool hasRushStageHappened = false;

            long nNumSupport = 0;
            long nNumOpponent = 0;
            long nNumSum = 1;

            this.supportPrecent = (float)((double)nNumSupport / (double)nNumSum);
            this.opponentPrecent = (float)((double)nNumOpponent / (double)nNumSum);
            this.neutrualPrecent = 1 - this.supportPrecent - this.opponentPrecent;

            if (this.supportPrecent >= this.rushStageThreshold)
            {
                hasRushStageHappened = true;
            }

            return hasRushStageHappened;
        }

        private void _CountDownInRushStage()
        {
            // Stops once the counter hits zero, so it stays 0 until Reset or a load.
            if (this.downCounter <= 0)
            {
                return;
            }

            // The cast truncates TotalDays before integer division by OneRoundTime. With
            // OneRoundTime 1, 100 elapsed days leave 265, and 400 days exceed 365, so the counter
            // becomes 0.
            int nCountDays = (int)(TimeManager.Instance.GameTime - downCounterBeginTime).TotalDays / (int)TimeManager.Instance.OneRoundTime;
            if(nCountDays > rushStagePeriod)
            {
                this.downCounter = 0;
            }
            else
            {
                this.downCounter = rushStagePeriod - nCountDays;
            }
        }
        #endregion

        #region Save & Load
        /// <summary>
        /// Fields are stored under their own names; voteTimePeriod, rushStagePeriod and
        /// rushStageThreshold are not saved, so their inspector values apply after a load.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["supportPrecent"] = this.supportPrecent;
            data["opponentPrecent"] = this.opponentPrecent;
            data["neutrualPrecent"] = this.neutrualPrecent;
            data["voteCount"] = this.voteCount;
            data["hasCountDownBegun"] = this.hasCountDownBegun;
            data["downCounter"] = this.downCounter;
            data["downCounterBeginTime"] = this.downCounterBeginTime.ToBinary();
            data["voteBeginTime"] = this.voteBeginTime.ToBinary();
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, System.Object> data)
        {
            this.supportPrecent = System.Convert.ToSingle(data["supportPrecent"]);
            this.opponentPrecent = System.Convert.ToSingle(data["opponentPrecent"]);
            this.neutrualPrecent = System.Convert.ToSingle(data["neutrualPrecent"]);
            this.voteCount = System.Convert.ToInt32(data["voteCount"]);
            this.hasCountDownBegun = System.Convert.ToBoolean(data["hasCountDownBegun"]);
            this.downCounter = System.Convert.ToInt32(data["downCounter"]);
            // FromBinary restores the ticks and DateTimeKind that ToBinary wrote.
            this.downCounterBeginTime = System.DateTime.FromBinary(System.Convert.ToInt64(data["downCounterBeginTime"]));
            this.voteBeginTime = System.DateTime.FromBinary(System.Convert.ToInt64(data["voteBeginTime"]));
        }
        #endregion
    }
}

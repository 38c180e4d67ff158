/*
 * Runs the game clock and the turn cycle. OnUpdate adds the last frame's real duration
 * (Time.deltaTime) to an accumulator. When that total reaches UpdateInterval divided by the
 * current time factor, one period ends: the turn count rises, GameTime advances through AddTime,
 * and a fixed chain of per-period updates runs across the world, disaster, character, dark-force,
 * win/lose and sequence managers. TimePlay, TimePause and TimeAccelerate set the speed state first
 * and then call SetGameState, which turns state plus speed into a time factor and dispatches
 * change events. Serialize and Deserialize persist the calendar, the turn count and the per-round
 * play statistics.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Manager.General;
using UnityEngine;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.UI;
using Debug = Assets.Script.Plugin.Logging.Debug;

namespace Assets.Script.Manager
{
    public class TimeManager : MonoBehaviour, ISerializableData
    {
        /// <summary>
        /// In OnUpdate, NONE and GAME_END stop all work except the played-minutes count. Only
        /// GAME_ON accumulates time, advances periods and updates characters.
        /// </summary>
        public enum EGameState
        {
            NONE = -1,
            GAME_START,
            GAME_END,
            GAME_PAUSE,
            GAME_ON,
            LOGIC_PAUSE,
            NUM
        }


		


        /// <summary>
        /// SetGameState maps these to time factors under GAME_ON. NORMAL gives 1, ACCELERATE gives
        /// 2 (or the debug factor), and PAUSE gives 1.
        /// </summary>
        public enum EGameSpeedState
        {
            NORMAL,
            ACCELERATE,
            PAUSE
        }

        /// <summary>
        /// Used only for ACCELERATE, when isDebugForceTimeFactor is true and this value exceeds the
        /// current _timeFactor. Reset restores both fields.
        /// </summary>
        public float DebugTimeFactor = 1.0f;
        public bool isDebugForceTimeFactor = false;

        private static TimeManager _instance;
        private EGameState _currentGameState = EGameState.NONE;
        private EGameSpeedState _gameSpeedState = EGameSpeedState.PAUSE;
        /// <summary>
        /// Speed state as of the last completed Time* call. SetGameState compares it with
        /// _gameSpeedState to detect a speed-only change, so callers must update it after
        /// SetGameState returns, not before.
        /// </summary>
        private EGameSpeedState _lastGameSpeedState = EGameSpeedState.PAUSE;
        /// <summary>
        /// 0 while paused, 1 at normal speed, 2 when accelerated. It divides UpdateInterval to give
        /// the real seconds each period lasts.
        /// </summary>
        private float _timeFactor = 1.0f;

        /// <summary>
        /// Real seconds per period at factor 1. With factor 2, a 2-second interval shrinks to 1
        /// second per period.
        /// </summary>
        public float UpdateInterval = 2; // in seconds
        public float OneRoundTime = 7; // in months

        private float SaveTimeInterval = 20;
        public DateTime GameBeginTime;
        public DateTime GameTime;
        /// <summary>
        /// Real seconds accumulated while GAME_ON. It is held at zero while a tutorial sequence
        /// runs.
        /// </summary>
        private float _saveDeltaTime = 0;
        /// <summary>
        /// Real seconds since the last period ended. It is reset to zero when a period fires.
        /// </summary>
        private float _deltaTime;
        /// <summary>
        /// Fraction of a period that elapsed in the latest frame. For example, 0.02 s / 2 s ×
        /// factor 2 = 0.02. It is exposed as the deltaTime property and handed to
        /// CharacterManager.OnUpdate.
        /// </summary>
        private float _deltaDay;
        /// <summary>
        /// Set only by TimePause. While it is true and a start region has been chosen, SetGameState
        /// forces GAME_PAUSE whatever state is requested. Only TimePlay or TimeAccelerate clear it.
        /// </summary>
        private bool _isManuallyPaused = false;
        /// <summary>
        /// Local wall-clock time at Reset, stored as text. The minutes field counts real time since
        /// then, including paused time.
        /// </summary>
        private string _startTimeOfThisRound = "";
        private double _playedMinutesOfThisRound = 0;

        public bool isNeedAutoSave = true;

        public static TimeManager Instance
        {
            get { return _instance; }
        }

        public bool IsManullyPaused
        {
            get { return _isManuallyPaused; }
        }

        public string StartTimeofThisRound
        {
            get { return this._startTimeOfThisRound; }
        }
        public double PlayedMinutesOfThisRound
        {
            get { return this._playedMinutesOfThisRound; }
        }
        #region save load


        /// <summary>
        /// Save keys are these members' integer values as strings ("0" to "4"). Reordering or
        /// inserting members changes the keys, and existing save data would then be read into the
        /// wrong fields.
        /// </summary>
        private enum SaveLoadItem
        {
            GAMETIME,
            GAMEBEGINTIME,
            PASSTURNS,
            STARTTIMEOFTHISROUND,
            PLAYEDTIMEOFTHISROUND
        }

        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// DateTime values are stored through ToBinary, which keeps the Kind, and Deserialize
        /// reverses them with FromBinary. Game state, speed and the accumulators are not part of
        /// the saved data.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[T(SaveLoadItem.GAMETIME)] = GameTime.ToBinary();
            data[T(SaveLoadItem.GAMEBEGINTIME)] = GameBeginTime.ToBinary();
            data[T(SaveLoadItem.PASSTURNS)] = _passTurns;
            data[T(SaveLoadItem.STARTTIMEOFTHISROUND)] = _startTimeOfThisRound;
            data[T(SaveLoadItem.PLAYEDTIMEOFTHISROUND)] = _playedMinutesOfThisRound;
            return data;
        }

        /// <summary>
        /// The Convert calls accept whatever numeric type the loader produced. The "as string" cast
        /// leaves the round start null if the stored value is not a string.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            GameTime = DateTime.FromBinary(Convert.ToInt64(data[T(SaveLoadItem.GAMETIME)]));
            GameBeginTime = DateTime.FromBinary(Convert.ToInt64(data[T(SaveLoadItem.GAMEBEGINTIME)]));
            this._passTurns = Convert.ToInt32(data[T(SaveLoadItem.PASSTURNS)]);
            this._startTimeOfThisRound = data[T(SaveLoadItem.STARTTIMEOFTHISROUND)] as string;
            this._playedMinutesOfThisRound = Convert.ToDouble(data[T(SaveLoadItem.PLAYEDTIMEOFTHISROUND)]);
        }

        #endregion

        public void Initialize()
        {
            Reset();
        }

        /// <summary>
        /// Both timestamps are set to now, so gameTotalDays starts at 0. The factor is set to 1
        /// even though speed is PAUSE, and it only drops to 0 once SetGameState enters GAME_PAUSE.
        /// The HUD time button is reset when that panel exists, which requires UIManager.Instance
        /// to be set.
        /// </summary>
        public void Reset()
        {
            GameTime = DateTime.Now;
            GameBeginTime = DateTime.Now;
            this._passTurns = 0;
            this._currentGameState = EGameState.GAME_START;
            this._gameSpeedState = EGameSpeedState.PAUSE;
            this._lastGameSpeedState = EGameSpeedState.PAUSE;

            this._deltaTime = 0.0f;
            this._saveDeltaTime = 0.0f;
            this._deltaDay = 0.0f;
            this._timeFactor = 1.0f;
            this._isManuallyPaused = false;

            this.DebugTimeFactor = 1.0f;
            this.isDebugForceTimeFactor = false;

            Panel_InGameHUD tmpIngameHUDPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (null != tmpIngameHUDPanel)
            {
                tmpIngameHUDPanel.ResetTimeButtonVisualState();
            }

            this._startTimeOfThisRound = System.DateTime.Now.ToString();
            this._playedMinutesOfThisRound = 0f;
        }

        /// <summary>
        /// Until a start region is chosen, every request becomes GAME_PAUSE. An event fires only
        /// when the state actually changes. Factors are recomputed on a state change or a speed
        /// change; GAME_START, GAME_END and NONE leave the factor alone. Example: TimeAccelerate
        /// during normal play keeps GAME_ON, but ACCELERATE differs from the last state NORMAL.
        /// That sets the factor to 2 and dispatches a speed change from 1 to 2.
        /// </summary>
        public void SetGameState(EGameState gameState)
        {
            EGameState previousState = this._currentGameState;

            if (WorldManager.Instance.StartRegionChoosed)
            {
                _currentGameState = this._isManuallyPaused ? EGameState.GAME_PAUSE : gameState;
            }
            else
            {
                _currentGameState = EGameState.GAME_PAUSE;
            }

            if (previousState != this._currentGameState)
            {
                EventManager.Instance.DispatchEvent(new GameStateChangeEventArgs(previousState, this._currentGameState));
            }

            if (previousState != this._currentGameState || this._lastGameSpeedState != this._gameSpeedState)
            {
                float currentFactor = 0f;
                float previousFactor = 0f;
                switch (this._currentGameState)
                {
                    case EGameState.GAME_ON:
                        SoundManager.UnPause();
                        if (_gameSpeedState == EGameSpeedState.NORMAL)
                        {
                            currentFactor = 1;
                            previousFactor = _timeFactor;
                        }
                        else if (_gameSpeedState == EGameSpeedState.ACCELERATE)
                        {
                            // The debug factor wins only if it exceeds the current factor. From
                            // factor 1 with a debug value of 4, the result is 4; with a debug
                            // value of 1.5 and a current factor of 2, the result stays 2.
                            if (DebugTimeFactor > _timeFactor && isDebugForceTimeFactor == true)
                            {
                                currentFactor = DebugTimeFactor;
                            }
                            else
                            {
                                currentFactor = 2;
                            }

                            previousFactor = _timeFactor;
                        }
                        else
                        {
                            currentFactor = 1;
                            previousFactor = _timeFactor;
                        }

                        _timeFactor = currentFactor;
                        SetGameSpeed(previousFactor, currentFactor);

                        break;

                    // Sound is paused and the factor drops to 0, which makes GetTimeUpdateInterval
                    // return infinity.
                    case EGameState.GAME_PAUSE:
                        SoundManager.Pause();
                        currentFactor = 0f;
                        previousFactor = _timeFactor;
                        _timeFactor = currentFactor;
                        SetGameSpeed(previousFactor, currentFactor);

                        break;

                    // The factor is 1 and sound keeps playing. Because IsNewPeriodBegins counts
                    // only in GAME_ON, no periods advance in this state.
                    case EGameState.LOGIC_PAUSE:
                        currentFactor = 1f;
                        previousFactor = _timeFactor;
                        _timeFactor = currentFactor;
                        SetGameSpeed(previousFactor, currentFactor);
                        break;
                }
            }
        }

        public EGameState GetGameState()
        {
            return _currentGameState;
        }

        public bool IsLogicPause()
        {
            return this._currentGameState == EGameState.LOGIC_PAUSE;
        }

        /// <summary>
        /// Only dispatches the speed-change event when the factor really changed. Callers must
        /// assign _timeFactor themselves.
        /// </summary>
        public void SetGameSpeed(float previousFactor, float currentFactor)
        {
            if (previousFactor != currentFactor)
            {
                EventManager.Instance.DispatchEvent(new GameSpeedChangeEventArgs(previousFactor, currentFactor));
            }
        }

        /// <summary>
        /// Writing through the setter skips SetGameState, so no speed event is dispatched.
        /// </summary>
        public float timeFactor
        {
            get { return this._timeFactor; }
            set { this._timeFactor = value; }
        }

        /// <summary>
        /// Returns the per-frame fraction of a period, not seconds.
        /// </summary>
        public float deltaTime
        {
            get { return this._deltaDay; }
        }

        /// <summary>
        /// Same value as PassTurns: the number of completed periods.
        /// </summary>
        public int gameTime
        {
            get { return this._passTurns; }
        }

        public int gameTotalDays
        {
            // Whole days between start and current game time, truncated. For example, two monthly
            // periods from March 1 reach May 1, giving 61 days.
            get { return (int) (GameTime - GameBeginTime).TotalDays; }
        }

        /// <summary>
        /// Real seconds a period lasts at the current factor. For example, 2 / 2 = 1 s. With factor
        /// 0 it returns infinity, so the accumulator never reaches it.
        /// </summary>
        public float GetTimeUpdateInterval()
        {
            if (_timeFactor == 0f)
            {
                return float.PositiveInfinity;
            }
            return UpdateInterval/this._timeFactor;
        }

        public int			PassTurns	{ get { return this._passTurns;} }
        private int			_passTurns;

        /// <summary>
        /// Played minutes grow on every call, even before the early return. The period check also
        /// refreshes _deltaDay, so it must run before CharacterManager reads deltaTime. The
        /// scenario 6 display queue updates on every call that gets past the early return, paused
        /// or not.
        /// </summary>
        public void OnUpdate()
        {
            _playedMinutesOfThisRound +=  Time.deltaTime / 60;

            if (_currentGameState == EGameState.NONE || _currentGameState == EGameState.GAME_END )
            {
                return;
            }
    
            if (IsNewPeriodBegins())
            {
                OnUpdateDataPerPeriod();
            }
            if (GetGameState()== EGameState.GAME_ON)
            { 
                CharacterManager.Instance.OnUpdate(deltaTime);
            }
			if(ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
			{
				//this will update display every delta time, subjected to timescale
				Singleton<LastSurvivorDisplayQueue>.Instance.Update();
			}
        }

        /// <summary>
        /// Clears any manual pause so SetGameState can honour GAME_ON. Closes the disaster button
        /// and presses the travel button when a travel is pending. TravelManager is null-checked
        /// here; DisasterManager is not.
        /// </summary>
        public void TimeAccelerate()
        {
            this._isManuallyPaused = false;
            this._gameSpeedState = EGameSpeedState.ACCELERATE;
            SetGameState(EGameState.GAME_ON);
            this._lastGameSpeedState = this._gameSpeedState;

            if(DisasterManager.Instance.IsUIDisasterButtonActive())
            {
                DisasterManager.Instance.ShutDownUIDisasterButton();
            }

            if ( null != TravelManager.Instance)
            {
                if (TravelManager.Instance.CurrentTravelState == ETravelState.eToTravel
                    || TravelManager.Instance.CurrentTravelState == ETravelState.eToTavelConsidering)
                {
                    TravelManager.Instance.OnClickTravelButton();
                }
            }
            

        }

        /// <summary>
        /// The manual-pause flag is set first and stays set. Later SetGameState(GAME_ON) calls from
        /// elsewhere still produce GAME_PAUSE until the player resumes.
        /// </summary>
        public void TimePause()
        {
            this._isManuallyPaused = true;
            this._gameSpeedState = EGameSpeedState.PAUSE;
            SetGameState(EGameState.GAME_PAUSE);
            this._lastGameSpeedState = this._gameSpeedState;            
        }

        public void TimePlay()
        {
            this._isManuallyPaused = false;
            this._gameSpeedState = EGameSpeedState.NORMAL;
            SetGameState(EGameState.GAME_ON);
            this._lastGameSpeedState = this._gameSpeedState;

            if (DisasterManager.Instance.IsUIDisasterButtonActive())
            {
                DisasterManager.Instance.ShutDownUIDisasterButton();
            }
        }

        /// <summary>
        /// Keeps the first instance. Any later one destroys its whole GameObject.
        /// </summary>
        private void Awake()
        {
            if (_instance)
            {
                Destroy(this.gameObject);
                return;
            }
            _instance = this;
        }

        private void OnDestroy()
        {
            // Clears the static reference only when this object is the registered instance, so
            // destroying a duplicate leaves the live instance reachable.
            if (_instance == this)
            {
                _instance = null;
            }
        }


        /// <summary>
        /// Outside GAME_ON it zeroes _deltaDay and accumulates nothing. Once the threshold is
        /// reached, the accumulator resets to 0 and the overshoot is dropped, so at most one period
        /// fires per call. Example: with a 2 s interval at factor 1 and 0.5 s frames, the fourth
        /// call reaches 2.0 and returns true.
        /// </summary>
        private bool IsNewPeriodBegins()
        {
            if (_currentGameState != EGameState.GAME_ON)
            {
                _deltaDay = 0f;
                return false;
            }

            bool isNewPeriodBegins = false;
            _deltaDay = Time.deltaTime/UpdateInterval*timeFactor;

            _deltaTime += Time.deltaTime;
            _saveDeltaTime += Time.deltaTime;

            // no save time is counted during tutorial sequences
            if (WorldManager.Instance.IsSequenceStart)
            {
                _saveDeltaTime = 0.0f;
            }

            if (_deltaTime >= GetTimeUpdateInterval())
            {
                _deltaTime = 0.0f;
                isNewPeriodBegins = true;
            }

            return isNewPeriodBegins;
        }

        /// <summary>
        /// Runs the per-period chain without counting a turn or advancing GameTime, after clearing
        /// both accumulators.
        /// </summary>
        public void OnUpdateDataFirstTime()
        {
            this._deltaTime = 0f;
            this._saveDeltaTime = 0f;
            OnUpdateDataPerPeriod(true);
        }

        /// <summary>
        /// Advances the calendar by one month per period. Subclasses override this to change the
        /// step.
        /// </summary>
        protected virtual void AddTime()
        {
            GameTime = GameTime.AddMonths(1);
        }

        /// <summary>
        /// The MaxValue guard stops GameTime from advancing once it would pass DateTime.MaxValue,
        /// where AddMonths would throw. Population growth fires when the turn count is a positive
        /// multiple of the interval; with an interval of 12, that is turns 12, 24 and so on. An
        /// interval of 0 makes the modulo throw DivideByZeroException. The win/lose check runs
        /// after every other world update for the period.
        /// </summary>
        private void OnUpdateDataPerPeriod(bool firstTime = false)
        {
            if (!firstTime)
            {
                this._passTurns += 1;

                if (GameTime <= DateTime.MaxValue.AddMonths(-1))
                {
                    AddTime();
                }
            }

            if (gameTime > 0 && gameTime%WorldManager.Instance.PopulationGrowthInterval == 0)
            {
                WorldManager.Instance.PopulationGrowthTimes++;

                WorldManager.Instance.OnUpdateHUDWorldPopulation();
            }

            DisasterSequenceManager.Instance.OnUpdatePerPeriod();
            DisasterManager.Instance.OnUpdate();
            WorldManager.Instance.OnUpdatePerPeriod();

            foreach (KeyValuePair<int, Data.Region> Iterator in WorldManager.Instance.GetRegionDictionary())
            {
                Iterator.Value.OnUpdatePerPeriod();
            }

            WorldManager.Instance.GetMonth += 1;
            CharacterManager.Instance.OnUpdatePerPeriod();
            DisasterManager.Instance.disasterPointManager.OnUpdatePerPeriod();
            DarkForceManager.Instance.OnUpdatePerPeriod();
            WinLoseManager.Instance.CheckGameResult();

            SequenceManager.Instance.OnUpdatePerPeriod();
            OnUpdateVisualEffect();
        }

        /// <summary>
        /// Refreshes region boundaries, the atmosphere halo and the pollution-based temperature cap
        /// after the period's data has changed.
        /// </summary>
        private void OnUpdateVisualEffect()
        {
            foreach (KeyValuePair<int, Data.Region> Iterator in WorldManager.Instance.GetRegionDictionary())
            {
                Iterator.Value.UpdateBoundaryVisualEffects();
            }

            WorldManager.Instance.CheckAtmosphereHalo();
            WorldManager.Instance.CalcUpLimitTemperatureByPollution();
        }
    }
}

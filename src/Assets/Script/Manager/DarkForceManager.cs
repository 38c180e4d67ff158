/*
 * Tracks the dark force currency, its running total and Leo force points through one scene-wide
 * instance. Reset loads the global table row and sets the starting value. OnUpdatePerPeriod adds a
 * relief amount that depends on the game phase, once any ability has been learnt. Whole-number
 * increases apply at once, send an increase event, and in scenario 5 log the first crossing of 200
 * and 400. Fractional increases build up until they pass ±1, and then the whole part is moved in.
 * Decreases clamp at zero, and Serialize and Deserialize store every field under ordinal keys.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Cameras;
using Assets.Script.UI;
using Assets.Script.Utilities;
using Assets.Script.SaveLoad;
using CodeStage.AntiCheat.ObscuredTypes;
using DataTrack;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;

namespace Assets.Script.Manager
{
    public class DarkForceManager : MonoBehaviour, ISerializableData {
        private float _pollutionDarkPoint;
        private static DarkForceManager _instance;
        private GlobalTableStatic globalTable;

        /// <summary>
        /// Holds the part of fractional increases not yet added to the points. It stays between -1
        /// and 1 after each IncreaseDFP(float) call.
        /// </summary>
        private float m_fractionalDarkForcePoints = 0.0f;
        /// <summary>
        /// Stored as an anti-cheat ObscuredFloat, so the value is not kept in plain form in memory.
        /// </summary>
        private ObscuredFloat m_DarkForcePoints;
        /// <summary>
        /// Increases and the starting value add to this total, but DecreaseDFP does not lower it.
        /// </summary>
        private float _totalDarkForcePoints;
        private float m_LeoForcePoints;

        private bool _isDarkForceVFX3D = true;
        public bool IsDarkForceVFX3D { get { return _isDarkForceVFX3D; } }

        public static DarkForceManager Instance
        {
            get
            {
                return _instance;
            }
        }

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
			if (_instance == this)
				_instance = null;
		}

		/// <summary>
		/// Each property floors its value, so 12.7 points read as 12.
		/// </summary>
		public int DarkForcePoints { get { return Mathf.FloorToInt(m_DarkForcePoints); } }
        public int TotalDarkForcePoints { get { return Mathf.FloorToInt(_totalDarkForcePoints); } }
        public int LeoForcePoints { get { return Mathf.FloorToInt(m_LeoForcePoints); } }

        /// <summary>
        /// Make each scenario threshold log fire at most once. They are saved, so reloading does
        /// not log a crossing again.
        /// </summary>
        private bool m_PointsHasPassed200 = false;
        private bool m_PointsHasPassed400 = false;

	    /// <summary>
	    /// Needs EventManager, WorldManager and StaticDataManager ready, because Reset reads the
	    /// global table row.
	    /// </summary>
	    public void Initialize()
        {
            EventManager.Instance.OnGamePhaseChange += OnGamePhaseChange;
            Reset();
        }

        /// <summary>
        /// The total is set to zero before _SetDFP, so after a reset it equals the starting value.
        /// </summary>
        public void Reset()
        {
            m_PointsHasPassed200 = false;
            m_PointsHasPassed400 = false;
            _pollutionDarkPoint = 0;
            _isDarkForceVFX3D = true;
            _totalDarkForcePoints = 0;
            m_DarkForcePoints = 0;
            m_fractionalDarkForcePoints = 0.0f;
            //Initialize the parameter first, then reset based on properly settings
            globalTable = StaticDataManager.GetInstance().Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            _SetDFP(globalTable.InitialDarkForceValue);
        }

        /// <summary>
        /// Relies on globalTable having been loaded by Reset or Deserialize. Phase4 uses the Phase3
        /// rate, and any other phase adds nothing.
        /// </summary>
        public virtual void OnUpdatePerPeriod()
        {
            if (AbilityManager.Instance.LearntAbilities.Count > 0)
            {
                switch (WorldManager.Instance.CurrentGamePhase)
                {
                    case (GamePhase.Phase1):
                        IncreaseDFP(globalTable.ReliefFundPhase1); break;
                    case (GamePhase.Phase2):
                        IncreaseDFP(globalTable.ReliefFundPhase2); break;
                    case (GamePhase.Phase3):
                    case (GamePhase.Phase4):
                        IncreaseDFP(globalTable.ReliefFundPhase3); break;
                }
            }
        }

        /// <summary>
        /// Replaces the current points but adds to the total.
        /// </summary>
        private void _SetDFP(float point) {
            m_DarkForcePoints = point;
            _totalDarkForcePoints += point;
        }

        private void _SetLFP(float point) {
            m_LeoForcePoints = point;
        }

        /// <summary>
        /// tempG keeps the value from before the increase so a threshold crossing can be detected.
        /// For example, 190 plus 15 gives 205, which crosses 200 once. Negative values also pass
        /// through here, unclamped, and send no event.
        /// </summary>
        public void IncreaseDFP(int point)
        {
            float tempG = this.m_DarkForcePoints;//temp加总值
            m_DarkForcePoints += point;
            _totalDarkForcePoints += point;
            if (point > 0)
            {
                EventManager.Instance.DispatchEvent(new DarkForcePointIncreasedEventArgs(point));
            }

            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
            {
                if (!m_PointsHasPassed200 && tempG < 200 && m_DarkForcePoints >= 200)
                {
                    m_PointsHasPassed200 = true;
                    // The tracking event id is 1900 plus the scenario's enum value.
                    EDataTrackType gameEvent = (EDataTrackType)(1900 + (int)ScenarioManager.Instance.CurrentScenarioType);
                    Dictionary<EDataTrackType, object> parameters = new Dictionary<EDataTrackType, object>();
                    parameters.Add(EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString());
                    parameters.Add(EDataTrackType.ScenarioEvent, "CurrencyReach200");
                    DataTrackManager.Instance.SetEventLog(gameEvent, parameters);
                }
                if (!m_PointsHasPassed400 && tempG < 400 && m_DarkForcePoints >= 400)
                {
                    m_PointsHasPassed400 = true;
                    EDataTrackType gameEvent = (EDataTrackType)(1900 + (int)ScenarioManager.Instance.CurrentScenarioType);
                    Dictionary<EDataTrackType, object> parameters = new Dictionary<EDataTrackType, object>();
                    parameters.Add(EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString());
                    parameters.Add(EDataTrackType.ScenarioEvent, "CurrencyReach400");
                    DataTrackManager.Instance.SetEventLog(gameEvent, parameters);
                }
            }
        }

        /// <summary>
        /// Example: 0.6 then 0.6 gives 1.2, so 1 is moved into the points and 0.2 is kept. An exact
        /// 1.0 stays pending because the test is strict. A value of -1.2 floors to -2 and leaves
        /// 0.8. This path has no threshold logging and no clamp.
        /// </summary>
        public void IncreaseDFP(float point)
        {
            m_fractionalDarkForcePoints += point;
            if (m_fractionalDarkForcePoints > 1.0f || m_fractionalDarkForcePoints < -1.0f)
            {
                float f = Mathf.Floor(m_fractionalDarkForcePoints);
                m_DarkForcePoints += f;
                _totalDarkForcePoints += f;
                m_fractionalDarkForcePoints -= f;
                EventManager.Instance.DispatchEvent(new DarkForcePointIncreasedEventArgs(f));
            }
        }

        public void IncreaseLFP(int point) {
            m_LeoForcePoints += point;
        }

        public void DecreaseLFP(int point) {
            m_LeoForcePoints -= point;
            _ValidateLFP();
        }

        /// <summary>
        /// Only spawns a pooled coin effect at the region's link point and leaves the points
        /// unchanged. Values of zero or less are ignored.
        /// </summary>
        public void RaiseDarkForcePoint(int regionId, int darkforce) {
            if (darkforce <= 0) 
                return;
            GameObject coin = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
            coin.transform.position = WorldManager.Instance.GetRegionDictionary()[regionId].linkPointObject.transform.position;
        }

        /// <summary>
        /// Clamps at zero. TotalDarkForcePoints is not reduced.
        /// </summary>
        public void DecreaseDFP(int point) {
            m_DarkForcePoints -= point;
            _ValidateDFP();
        }

        void _ValidateLFP() {
            if (m_LeoForcePoints < 0)
                m_LeoForcePoints = 0;
        }

        void _ValidateDFP() {
            if (m_DarkForcePoints < 0)
                m_DarkForcePoints = 0;
        }

		/// <summary>
		/// Does nothing here. Subclasses may override it to react to phase changes.
		/// </summary>
		protected virtual void OnGamePhaseChange(object sender, GamePhaseChangeEventArgs args)
		{
			return;
		}

        #region Save/ Load System
        /// <summary>
        /// Ordinal keys, as in the other managers. Reordering the members changes the saved keys.
        /// </summary>
        enum SaveLoadItem
        {
            DARKFORCEPOINTS,
            LEOFORCEPOINTS,
            POLLUTIONDARKPOINT,
            TOTALDARKFORCEPOINTS,
            FRACTIONDARKFORCEPOINTS,
            POINTSPASS200,
            POINTSPASS400
        }

        string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> responseData = new Dictionary<string, object>();
            responseData[T(SaveLoadItem.DARKFORCEPOINTS)] = m_DarkForcePoints;
            responseData[T(SaveLoadItem.LEOFORCEPOINTS)] = m_LeoForcePoints;
            responseData[T(SaveLoadItem.POLLUTIONDARKPOINT)] = _pollutionDarkPoint;
            responseData[T(SaveLoadItem.TOTALDARKFORCEPOINTS)] = _totalDarkForcePoints;
            responseData[T(SaveLoadItem.FRACTIONDARKFORCEPOINTS)] = m_fractionalDarkForcePoints;
            responseData[T(SaveLoadItem.POINTSPASS200)] = m_PointsHasPassed200;
            responseData[T(SaveLoadItem.POINTSPASS400)] = m_PointsHasPassed400;
            return responseData;
        }

        /// <summary>
        /// Reloads globalTable so OnUpdatePerPeriod works after loading without a Reset. Every key
        /// is read directly, so the stored data must contain all of them.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            globalTable = StaticDataManager.GetInstance().Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine); 
            m_DarkForcePoints = Convert.ToSingle(data[T(SaveLoadItem.DARKFORCEPOINTS)]);
            m_LeoForcePoints = Convert.ToSingle(data[T(SaveLoadItem.LEOFORCEPOINTS)]);
            _pollutionDarkPoint = Convert.ToInt32(data[T(SaveLoadItem.POLLUTIONDARKPOINT)]);
            _totalDarkForcePoints = Convert.ToSingle(data[T(SaveLoadItem.TOTALDARKFORCEPOINTS)]);
            m_fractionalDarkForcePoints = Convert.ToSingle(data[T(SaveLoadItem.FRACTIONDARKFORCEPOINTS)]);
            m_PointsHasPassed200 = Convert.ToBoolean(data[T(SaveLoadItem.POINTSPASS200)]);
            m_PointsHasPassed400 = Convert.ToBoolean(data[T(SaveLoadItem.POINTSPASS400)]);
        }
        #endregion
    }
}

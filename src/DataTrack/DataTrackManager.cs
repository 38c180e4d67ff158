// Analytics: logs the game's tracked events and keeps the summary of the game in progress; where the shipped game sent them to Amplitude, it logs a line.
using System;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace DataTrack
{
	/// <summary>
	/// End-game fields are added to whatever summary is current, so a game's summary must first
	/// come from GenerateSummaryForNewGame or be restored by Deserialize.
	/// </summary>
	public class DataTrackManager : Singleton<DataTrackManager>
	{
		/// <summary>
		/// Save keys are these members' numbers as strings ("0", "1", "2"). Reordering or inserting
		/// members would make saved data be read under the wrong keys.
		/// </summary>
		private enum SaveLoadItem
		{
			SUMMARY,
			PLAYCOUNT,
			PLAYSECONDS,
		}

		// summary .. summaryEnd fields of the game in progress
		private Dictionary<EDataTrackType, object> m_summary = new Dictionary<EDataTrackType, object>();
		private int m_playCount;
		private float m_playSeconds;	// play time of this game before m_playStart
		private float m_playStart;		// real time the current stretch of play began

		/// <summary>
		/// For example, PLAYSECONDS gives "2".
		/// </summary>
		private string T(SaveLoadItem item)
		{
			return ((int)item).ToString();
		}

		/// <summary>
		/// The saved time plus the current stretch. For example, with 120 s restored, a stretch
		/// that began at real time 30 and the clock now at 90, the result is 120 + 90 - 30 = 180 s.
		/// Real time keeps running while the game is paused or time-scaled.
		/// </summary>
		private float PlaySeconds
		{
			get { return m_playSeconds + Time.realtimeSinceStartup - m_playStart; }
		}

		/// <summary>
		/// Turns the enum keys into their names for the log line, whereas Serialize stores them by
		/// number.
		/// </summary>
		public void SetEventLog(EDataTrackType eventType, Dictionary<EDataTrackType, object> parameters)
		{
			Dictionary<string, object> named = new Dictionary<string, object>();
			foreach (KeyValuePair<EDataTrackType, object> pair in parameters)
			{
				named[pair.Key.ToString()] = pair.Value;
			}
			SetEventLog(eventType, named);
		}

		/// <summary>
		/// Only writes a Unity log line with Time.time to two decimals and the parameters
		/// serialized as JSON.
		/// </summary>
		public void SetEventLog(EDataTrackType eventType, Dictionary<string, object> parameters)
		{
			Debug.Log(string.Format("DataTrack [{0:F2}] {1} {2}", Time.time, eventType, Json.Serialize(parameters)));
		}

		/// <summary>
		/// The text goes under a single "info" parameter.
		/// </summary>
		public void SendLogToDataTrack(string info, EDataTrackType type)
		{
			SetEventLog(type, new Dictionary<string, object> { { "info", info } });
		}

		/// <summary>
		/// A purchase without receipt and signature; both are logged as null.
		/// </summary>
		public void SetLogRevenue(string productId, int quantity, double price)
		{
			SetLogRevenue(productId, quantity, price, null, null);
		}

		public void SetLogRevenue(string productId, int quantity, double price, string receipt, string signature)
		{
			SetEventLog(EDataTrackType.IAPConsume, new Dictionary<string, object>
			{
				{ "productId", productId }, { "quantity", quantity }, { "price", price }, { "receipt", receipt }, { "signature", signature }
			});
		}

		/// <summary>
		/// Each new game raises the play count, restarts the timer and replaces the whole summary,
		/// so the previous game's entries, end-game ones included, are dropped.
		/// </summary>
		public void GenerateSummaryForNewGame()
		{
			m_playCount++;
			m_playSeconds = 0f;
			m_playStart = Time.realtimeSinceStartup;
			m_summary = new Dictionary<EDataTrackType, object>
			{
				{ EDataTrackType.reportId, Guid.NewGuid().ToString() },
				{ EDataTrackType.startTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
				{ EDataTrackType.scenarioId, ScenarioManager.Instance.CurrentScenarioType.ToString() },
				{ EDataTrackType.difficulty, ScenarioManager.Instance.Difficulty.ToString() },
				{ EDataTrackType.playCnt, m_playCount },
			};
		}

		/// <summary>
		/// Overwrites the end-game entries on the current summary and then logs it. totalTimeInMin
		/// is PlaySeconds / 60, so 450 s gives 7.5. finalTempIncrease is the current temperature
		/// minus the table's initial one.
		/// </summary>
		public void GenerateSummaryForEndGame()
		{
			WorldManager world = WorldManager.Instance;
			DisasterManager disasters = DisasterManager.Instance;
			m_summary[EDataTrackType.gameResult] = WinLoseManager.Instance.IsWin ? "Win" : "Lose";
			m_summary[EDataTrackType.finalCcs] = world.BioCCSResearchPoints;
			m_summary[EDataTrackType.finalTempIncrease] = world.WorldTemperature - world.GlobalTable.InitialTempature;
			m_summary[EDataTrackType.finalTurns] = TimeManager.Instance.PassTurns;
			m_summary[EDataTrackType.totalTimeInMin] = PlaySeconds / 60f;
			m_summary[EDataTrackType.leftCityAmount] = world.GetAliveCityCount();
			m_summary[EDataTrackType.totalProfit] = DarkForceManager.Instance.TotalDarkForcePoints;
			m_summary[EDataTrackType.leftProfit] = DarkForceManager.Instance.DarkForcePoints;
			m_summary[EDataTrackType.manualWarCnt] = disasters.ManualTriggerRiotCount;
			m_summary[EDataTrackType.totalToken] = disasters.disasterPointManager.UserTotalDisasterTokenCount;
			m_summary[EDataTrackType.leftTaken] = disasters.disasterPointManager.userAvailableDisasterCount;
			m_summary[EDataTrackType.totalWildfireCnt] = disasters.WildFireTotalCount;
			m_summary[EDataTrackType.manualWildfireCnt] = disasters.ManualWildFireCount;
			SetEventLog(EDataTrackType.summary, m_summary);
		}

		/// <summary>
		/// Summary keys are the EDataTrackType numbers as strings, so renaming a member keeps saves
		/// readable but renumbering one does not. PLAYSECONDS includes the stretch still running.
		/// </summary>
		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			Dictionary<string, object> summary = new Dictionary<string, object>();
			foreach (KeyValuePair<EDataTrackType, object> pair in m_summary)
			{
				summary[((int)pair.Key).ToString()] = pair.Value;
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data[T(SaveLoadItem.SUMMARY)] = summary;
			data[T(SaveLoadItem.PLAYCOUNT)] = m_playCount;
			data[T(SaveLoadItem.PLAYSECONDS)] = PlaySeconds;
			return data;
		}

		/// <summary>
		/// data is a CWDictionary, so a missing entry reads as null. A missing summary leaves the
		/// summary empty, and Convert turns a null count or time into 0.
		/// </summary>
		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			m_summary = new Dictionary<EDataTrackType, object>();
			Dictionary<string, object> summary = data[T(SaveLoadItem.SUMMARY)] as Dictionary<string, object>;
			if (summary != null)
			{
				foreach (KeyValuePair<string, object> pair in summary)
				{
					// int.Parse throws on a key that is not an integer. A number with no enum
					// member is still kept as a cast value.
					m_summary[(EDataTrackType)int.Parse(pair.Key)] = pair.Value;
				}
			}
			m_playCount = Convert.ToInt32(data[T(SaveLoadItem.PLAYCOUNT)]);
			m_playSeconds = Convert.ToSingle(data[T(SaveLoadItem.PLAYSECONDS)]);
			// Restarting the stretch here keeps the real time that passed before the load out of
			// the saved total.
			m_playStart = Time.realtimeSinceStartup;
		}
	}
}

/*
 * Keeps the player's scenario progress and hard currency, and starts and leaves scenarios through
 * the scene manager. A run goes EnterScenario, then OnGameEnd, then TranslatePrevStar. OnGameEnd
 * files a win, or any tutorial end, in the pending-pass table. TranslatePrevStar turns pending
 * passes into currency using per-scenario config and moves them into the permanent pass record.
 * Play counts, both pass tables, the currency, the rating and warning stamps and the current
 * scenario and difficulty are written and read by Serialize and Deserialize as a string-keyed
 * dictionary. Initialize must run before use: it resets state, seeds the currency from config and
 * then loads or creates the save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager.General
{
	/// <summary>
	/// Awake keeps the single live instance in _instance, and other code reaches it through
	/// Instance.
	/// </summary>
	public class ScenarioManager : MonoBehaviour, ISerializableData
	{
		private static ScenarioManager _instance;
		private EScenarioType _currentScenarioType;

		/// <summary>
		/// Play counts per scenario and difficulty. Reset creates the table, EnterScenario
		/// increments it, and Deserialize merges loaded counts into it rather than replacing it.
		/// </summary>
		private Dictionary<EScenarioType, Dictionary<GameDifficulty, int>> _playCount_scenario_difficulty;
		private GameDifficulty _difficulty;

		[HideInInspector]
		public bool lastRatingResult = false;
		[HideInInspector]
		public DateTime lastRatingTime = DateTime.MinValue;

		[HideInInspector]
		public bool lastNotifyWarningResult = false;
		[HideInInspector]
		public DateTime lastNotifyWarningTime = DateTime.MinValue;

		/// <summary>
		/// Permanent passes. A key with an empty list means the scenario is unlocked by
		/// UnLockScenario but no difficulty has been rewarded yet; TranslatePrevStar adds
		/// difficulties here.
		/// </summary>
		private Dictionary<EScenarioType, List<GameDifficulty>> m_ScenarioPassRecord = new Dictionary<EScenarioType, List<GameDifficulty>>();

		/// <summary>
		/// Passes won since the last TranslatePrevStar call and not yet paid out. Each scenario and
		/// difficulty pair appears at most once, because OnGameEnd returns early on a duplicate.
		/// </summary>
		private Dictionary<EScenarioType, List<GameDifficulty>> m_PrevPassedScenario = new Dictionary<EScenarioType, List<GameDifficulty>>();

		/// <summary>
		/// Hard-currency count, held as the anti-cheat library's obscured int and exposed through
		/// CurrentRedPlanetsNum.
		/// </summary>
		private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_CurrentRedPlanetsNum;

		[HideInInspector]
		public bool isInitialized;

		public static ScenarioManager Instance
		{
			get
			{
				return ScenarioManager._instance;
			}
		}

		public Dictionary<EScenarioType, Dictionary<GameDifficulty, int>> PlayCount_scenario_difficulty
		{
			get
			{
				return this._playCount_scenario_difficulty;
			}
		}

		public GameDifficulty Difficulty
		{
			get
			{
				return this._difficulty;
			}
			set
			{
				this._difficulty = value;
			}
		}

		public EScenarioType CurrentScenarioType
		{
			get
			{
				return this._currentScenarioType;
			}
			set
			{
				this._currentScenarioType = value;
			}
		}

		public bool IsTutorialFinished
		{
			get;
			set;
		}

		public bool IsStartNewGame
		{
			get;
			set;
		}

		public int CurrentRedPlanetsNum
		{
			get
			{
				return this.m_CurrentRedPlanetsNum;
			}
			// Only a real change is sent to data tracking, but every assignment, even of the same
			// value, saves the game and calls OnCurrentRPChanged. Writing the field directly, as
			// Initialize and Deserialize do, skips all three.
			set
			{
				if (this.m_CurrentRedPlanetsNum != value)
				{
					Dictionary<DataTrack.EDataTrackType, object> trackData = new Dictionary<DataTrack.EDataTrackType, object>{
						{ DataTrack.EDataTrackType.hardCurrencies, value }
					};
					DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.HardCurrency, trackData);
				}
				this.m_CurrentRedPlanetsNum = value;
				Singleton<SaveLoadManager>.Instance.Save(true);
				this.OnCurrentRPChanged();
			}
		}

		public Dictionary<EScenarioType, List<GameDifficulty>> PrevPassedScenario
		{
			get
			{
				return this.m_PrevPassedScenario;
			}
		}

		public Dictionary<EScenarioType, List<GameDifficulty>> ScenarioPassRecord
		{
			get
			{
				return this.m_ScenarioPassRecord;
			}
		}

		public bool IsInScenario
		{
			get;
			private set;
		}

		/// <summary>
		/// A second copy destroys its own GameObject, so the first instance stays the one returned
		/// by Instance.
		/// </summary>
		private void Awake()
		{
			if (ScenarioManager._instance)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				ScenarioManager._instance = this;
			}
		}

		private void Start()
		{
		}

		private void Update()
		{
		}

		/// <summary>
		/// Order matters. Reset first creates the empty play-count table that loading merges into.
		/// The currency then gets its config default "rp", which a loaded save may overwrite. New
		/// is used when no save exists.
		/// </summary>
		public void Initialize()
		{
			this.Reset();
			this.m_CurrentRedPlanetsNum = Convert.ToInt32(Singleton<GlobalValueConfig>.Instance.GetValue("rp"));
			if (Singleton<SaveLoadManager>.Instance.IsSaveExist(true))
			{
				Singleton<SaveLoadManager>.Instance.Load(true);
			}
			else
			{
				Singleton<SaveLoadManager>.Instance.New(true);
			}
			this.isInitialized = true;
		}

		/// <summary>
		/// Clears only the rating and warning stamps, the scenario type, the play counts and
		/// IsInScenario. The pass tables, currency, difficulty and tutorial flag keep their values.
		/// </summary>
		public void Reset()
		{
			this.lastRatingTime = DateTime.MinValue;
			this.lastRatingResult = false;
			this.lastNotifyWarningTime = DateTime.MinValue;
			this.lastNotifyWarningResult = false;
			this._currentScenarioType = EScenarioType.NONE;
			this._playCount_scenario_difficulty = new Dictionary<EScenarioType, Dictionary<GameDifficulty, int>>();
			this.IsInScenario = false;
		}

		/// <summary>
		/// The scene load runs as a coroutine and finishes later, so the play count and save below
		/// happen before the new scene is active.
		/// </summary>
		public void EnterScenario()
		{
			this.IsInScenario = true;
			// NONE and any type not listed here load no scene, yet the play count below is still
			// incremented and saved.
			switch (this._currentScenarioType)
			{
			case EScenarioType.TUTORIAL:
				SceneManager.Instance.LoadScene(ESceneType.TUTORIAL);
				break;
			case EScenarioType.SCENARIO1:
				SceneManager.Instance.LoadScene(ESceneType.SCENARIO1);
				break;
			case EScenarioType.SCENARIO2:
				SceneManager.Instance.LoadScene(ESceneType.SCENARIO2);
				break;
			case EScenarioType.SCENARIO3:
				SceneManager.Instance.LoadScene(ESceneType.SCENARIO3);
				break;
			case EScenarioType.SCENARIO5:
				SceneManager.Instance.LoadScene(ESceneType.SCENARIO5);
				break;
			case EScenarioType.SCENARIO4:
				SceneManager.Instance.LoadScene(ESceneType.SCENARIO4);
				break;
			case EScenarioType.SCENARIO6:
				SceneManager.Instance.LoadScene(ESceneType.SCENARIO6);
				break;
			case EScenarioType.SCENARIO7:
				SceneManager.Instance.LoadScene(ESceneType.SCENARIO7);
				break;
			}
			// Example: the first run of SCENARIO2 on a difficulty creates its inner table with
			// count 1, and a second run on the same difficulty makes it 2.
			if (this._playCount_scenario_difficulty.ContainsKey(this._currentScenarioType))
			{
				if (this._playCount_scenario_difficulty[this._currentScenarioType].ContainsKey(this._difficulty))
				{
					this._playCount_scenario_difficulty[this._currentScenarioType][this._difficulty]++;
				}
				else
				{
					this._playCount_scenario_difficulty[this._currentScenarioType].Add(this._difficulty, 1);
				}
			}
			else
			{
				this._playCount_scenario_difficulty.Add(this._currentScenarioType, new Dictionary<GameDifficulty, int>());
				this._playCount_scenario_difficulty[this._currentScenarioType].Add(this._difficulty, 1);
			}
			SkillMapManager.Instance.RefreshCommonAffection();
			Singleton<SaveLoadManager>.Instance.Save(true);
		}

		public void ExitScenario()
		{
			this.IsInScenario = false;
			SceneManager.Instance.LoadScene(ESceneType.TITLE_SCREEN);
		}

		/// <summary>
		/// Two events are logged under one tracking type, DT_1900 offset by the scenario's integer
		/// value: first "Complete", then "Win" or "Lose".
		/// </summary>
		public void OnGameEnd(bool bWin)
		{
			DataTrack.EDataTrackType eTrackEvent = DataTrack.EDataTrackType.DT_1900 + (int)ScenarioManager.Instance.CurrentScenarioType;
			Dictionary<DataTrack.EDataTrackType, object> value = new Dictionary<DataTrack.EDataTrackType, object>{
				{
					DataTrack.EDataTrackType.ScenarioDifficulty,
					ScenarioManager.Instance.Difficulty.ToString()
				},
				{
					DataTrack.EDataTrackType.ScenarioEvent,
					"Complete"
				}
			};
			DataTrack.DataTrackManager.Instance.SetEventLog(eTrackEvent, value);
			value = new Dictionary<DataTrack.EDataTrackType, object>{
				{
					DataTrack.EDataTrackType.ScenarioDifficulty,
					ScenarioManager.Instance.Difficulty.ToString()
				},
				{
					DataTrack.EDataTrackType.ScenarioEvent,
					bWin ? "Win" : "Lose"
				}
			};
			DataTrack.DataTrackManager.Instance.SetEventLog(eTrackEvent, value);
			// A tutorial end counts as a pass even when lost. A pair that is already pending
			// returns early, so TranslatePrevStar pays it out once.
			if (bWin || this.CurrentScenarioType == EScenarioType.TUTORIAL)
			{
				if (this.m_PrevPassedScenario.ContainsKey(this.CurrentScenarioType) && this.m_PrevPassedScenario[this.CurrentScenarioType].Contains(this.Difficulty))
				{
					return;
				}
				if (!this.m_PrevPassedScenario.ContainsKey(this.CurrentScenarioType))
				{
					this.m_PrevPassedScenario.Add(this.CurrentScenarioType, new List<GameDifficulty>());
				}
				this.m_PrevPassedScenario[this.CurrentScenarioType].Add(this.Difficulty);
			}
		}

		/// <summary>
		/// Unlocking adds an empty difficulty list and saves. An already unlocked scenario is left
		/// untouched and nothing is saved.
		/// </summary>
		public void UnLockScenario(EScenarioType eScenarioType)
		{
			if (this.m_ScenarioPassRecord.ContainsKey(eScenarioType))
			{
				return;
			}
			this.m_ScenarioPassRecord.Add(eScenarioType, new List<GameDifficulty>());
			Singleton<SaveLoadManager>.Instance.Save(true);
		}

		/// <summary>
		/// Raised by the CurrentRedPlanetsNum setter after the new value has been saved.
		/// </summary>
		public delegate void OnCurrentRPChangedDelegate();
		public OnCurrentRPChangedDelegate OnCurrentRPChanged;

		/// <summary>
		/// Pays out every pending pass. A difficulty not yet in the pass record earns the
		/// first-clear amount and is added to the record; one already there earns the repeat
		/// amount. Example: pending difficulties 1 and 2, with 2 already recorded, earn
		/// Earn_Red_Planet_Number[0] plus Repeat_Earn_Red_Planet_Number[1].
		/// </summary>
		public void TranslatePrevStar()
		{
			int earned = 0;
			foreach (KeyValuePair<EScenarioType,List<GameDifficulty>> pair in this.m_PrevPassedScenario)
			{
				ScenarioRedPlanetItem item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem((int)pair.Key);
				foreach (GameDifficulty difficulty in pair.Value)
				{
					// Config arrays are indexed by the difficulty's integer value minus one, so
					// value 1 reads index 0.
					int index = (int)(difficulty - 1);
					if (this.m_ScenarioPassRecord.ContainsKey(pair.Key) && this.m_ScenarioPassRecord[pair.Key].Contains(difficulty))
					{
						earned += item.Repeat_Earn_Red_Planet_Number[index];
					}
					else
					{
						if (!this.m_ScenarioPassRecord.ContainsKey(pair.Key))
						{
							this.m_ScenarioPassRecord.Add(pair.Key, new List<GameDifficulty>());
						}
						this.m_ScenarioPassRecord[pair.Key].Add(difficulty);
						earned += item.Earn_Red_Planet_Number[index];
					}
				}
			}
			// Pending passes are cleared before the currency is added, so the setter's save stores
			// the emptied pending table together with the new total.
			this.m_PrevPassedScenario.Clear();
			this.CurrentRedPlanetsNum += earned;
			Dictionary<DataTrack.EDataTrackType, object> value = new Dictionary<DataTrack.EDataTrackType, object>{
				{
					DataTrack.EDataTrackType.scenarioCurrencyGain,
					earned
				}
			};
			DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.ScenarioCurrency, value);
		}

		/// <summary>
		/// Returns null for a scenario never unlocked or passed, and an empty list for one unlocked
		/// but not yet rewarded. Otherwise it returns the stored list itself, so a caller's changes
		/// alter the record.
		/// </summary>
		public List<GameDifficulty> GetPassDifficulty(EScenarioType type)
		{
			if (!this.m_ScenarioPassRecord.ContainsKey(type))
			{
				return null;
			}
			return this.m_ScenarioPassRecord[type];
		}

		/// <summary>
		/// Each member's integer value, turned into a string by T, is the save key for one field.
		/// Reordering or inserting members changes the keys, and older saves then stop matching.
		/// </summary>
		private enum SaveLoadItem
		{
			SCENARIOPASSRECORD,
			PREVPASSEDSCENARIO,
			CURRENTREDPLANETSNUM,
			CURRENTSCENARIOTYPE,
			ISTUTORIALFINISHED,
			DIFFICULTY,
			PLAYCOUNT_SCENARIO_DIFFICULTY,
			LASTRATINGRESULT,
			LASTRATINGTIME,
			LASTNOTIFYWARNINGRESULT,
			LASTNOTIFYWARNINGTIME,
		}
		/// <summary>
		/// Example: SCENARIOPASSRECORD gives the key "0" and LASTNOTIFYWARNINGTIME gives "10".
		/// </summary>
		private string T(SaveLoadItem item) { return (((int)item).ToString()); }

		/// <summary>
		/// Enums are stored as integers, and pass-table keys as integer strings. Play counts become
		/// a list of maps with K as the scenario and V as a list of K difficulty and V count maps.
		/// Times are stored as long values through DateTime.ToBinary.
		/// </summary>
		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			Dictionary<string, object> passRecord = new Dictionary<string, object>();
			foreach (KeyValuePair<EScenarioType, List<GameDifficulty>> pair in this.m_ScenarioPassRecord)
			{
				List<object> difficulties = new List<object>();
				foreach (GameDifficulty difficulty in pair.Value)
				{
					difficulties.Add(Convert.ToInt32(difficulty));
				}
				passRecord.Add(Convert.ToInt32(pair.Key).ToString(), difficulties);
			}
			data.Add(this.T(SaveLoadItem.SCENARIOPASSRECORD), passRecord);
			Dictionary<string, object> prevPassed = new Dictionary<string, object>();
			foreach (KeyValuePair<EScenarioType, List<GameDifficulty>> pair in this.m_PrevPassedScenario)
			{
				List<object> difficulties = new List<object>();
				foreach (GameDifficulty difficulty in pair.Value)
				{
					difficulties.Add(Convert.ToInt32(difficulty));
				}
				prevPassed.Add(Convert.ToInt32(pair.Key).ToString(), difficulties);
			}
			data.Add(this.T(SaveLoadItem.PREVPASSEDSCENARIO), prevPassed);
			data.Add(this.T(SaveLoadItem.CURRENTREDPLANETSNUM), this.m_CurrentRedPlanetsNum);
			data[this.T(SaveLoadItem.CURRENTSCENARIOTYPE)] = (int)this._currentScenarioType;
			data[this.T(SaveLoadItem.ISTUTORIALFINISHED)] = this.IsTutorialFinished;
			// Difficulty is written as a short and read back with ToInt16.
			data[this.T(SaveLoadItem.DIFFICULTY)] = (short)this._difficulty;
			List<object> playCounts = new List<object>();
			foreach (KeyValuePair<EScenarioType, Dictionary<GameDifficulty, int>> scenarioPair in this._playCount_scenario_difficulty)
			{
				Dictionary<string, object> scenarioEntry = new Dictionary<string, object>();
				List<object> difficultyEntries = new List<object>();
				foreach (KeyValuePair<GameDifficulty, int> difficultyPair in scenarioPair.Value)
				{
					Dictionary<string, object> difficultyEntry = new Dictionary<string, object>();
					difficultyEntry.Add("K", (int)difficultyPair.Key);
					difficultyEntry.Add("V", difficultyPair.Value);
					difficultyEntries.Add(difficultyEntry);
				}
				scenarioEntry.Add("K", (int)scenarioPair.Key);
				scenarioEntry.Add("V", difficultyEntries);
				playCounts.Add(scenarioEntry);
			}
			data[this.T(SaveLoadItem.PLAYCOUNT_SCENARIO_DIFFICULTY)] = playCounts;
			data[this.T(SaveLoadItem.LASTRATINGRESULT)] = this.lastRatingResult;
			data[this.T(SaveLoadItem.LASTRATINGTIME)] = this.lastRatingTime.ToBinary();
			data[this.T(SaveLoadItem.LASTNOTIFYWARNINGRESULT)] = this.lastNotifyWarningResult;
			data[this.T(SaveLoadItem.LASTNOTIFYWARNINGTIME)] = this.lastNotifyWarningTime.ToBinary();
			return data;
		}

		/// <summary>
		/// The pass tables and the currency are optional keys. The scenario type, tutorial flag,
		/// difficulty, play counts and rating stamps are read by indexer, so they must be present.
		/// </summary>
		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			this.m_ScenarioPassRecord = new Dictionary<EScenarioType, List<GameDifficulty>>();
			if (data.ContainsKey(this.T(SaveLoadItem.SCENARIOPASSRECORD)))
			{
				Dictionary<string, object> passRecord = data[this.T(SaveLoadItem.SCENARIOPASSRECORD)] as Dictionary<string, object>;
				if (passRecord != null)
				{
					foreach (KeyValuePair<string, object> pair in passRecord)
					{
						EScenarioType scenarioType = (EScenarioType)Convert.ToInt32(pair.Key);
						List<GameDifficulty> difficulties = new List<GameDifficulty>();
						List<object> rawDifficulties = pair.Value as List<object>;
						for (int i = 0; rawDifficulties != null && i < rawDifficulties.Count; i++)
						{
							difficulties.Add((GameDifficulty)Convert.ToInt32(rawDifficulties[i]));
						}
						this.m_ScenarioPassRecord.Add(scenarioType, difficulties);
					}
				}
			}
			this.m_PrevPassedScenario = new Dictionary<EScenarioType, List<GameDifficulty>>();
			if (data.ContainsKey(this.T(SaveLoadItem.PREVPASSEDSCENARIO)))
			{
				Dictionary<string, object> prevPassed = data[this.T(SaveLoadItem.PREVPASSEDSCENARIO)] as Dictionary<string, object>;
				if (prevPassed != null)
				{
					foreach (KeyValuePair<string, object> pair in prevPassed)
					{
						EScenarioType scenarioType = (EScenarioType)Convert.ToInt32(pair.Key);
						List<GameDifficulty> difficulties = new List<GameDifficulty>();
						List<object> rawDifficulties = pair.Value as List<object>;
						for (int j = 0; rawDifficulties != null && j < rawDifficulties.Count; j++)
						{
							difficulties.Add((GameDifficulty)Convert.ToInt32(rawDifficulties[j]));
						}
						this.m_PrevPassedScenario.Add(scenarioType, difficulties);
					}
				}
			}

			if (data.ContainsKey(this.T(SaveLoadItem.CURRENTREDPLANETSNUM)))
			{
				this.m_CurrentRedPlanetsNum = Convert.ToInt32(data[this.T(SaveLoadItem.CURRENTREDPLANETSNUM)]);
			}
			this._currentScenarioType = (EScenarioType)Convert.ToInt32(data[this.T(SaveLoadItem.CURRENTSCENARIOTYPE)]);
			this.IsTutorialFinished = Convert.ToBoolean(data[this.T(SaveLoadItem.ISTUTORIALFINISHED)]);
			this._difficulty = (GameDifficulty)Convert.ToInt16(data[this.T(SaveLoadItem.DIFFICULTY)]);
			// Loaded play counts are merged into the existing table, and a loaded count replaces
			// any count already there for the same pair.
			List<object> playCounts = data[this.T(SaveLoadItem.PLAYCOUNT_SCENARIO_DIFFICULTY)] as List<object>;
			for (int k = 0; playCounts != null && k < playCounts.Count; k++)
			{
				Dictionary<string, object> scenarioEntry = playCounts[k] as Dictionary<string, object>;
				EScenarioType playedScenario = (EScenarioType)Convert.ToInt32(scenarioEntry["K"]);
				if (!this._playCount_scenario_difficulty.ContainsKey(playedScenario))
				{
					this._playCount_scenario_difficulty.Add(playedScenario, new Dictionary<GameDifficulty, int>());
				}
				List<object> difficultyEntries = scenarioEntry["V"] as List<object>;
				for (int l = 0; difficultyEntries != null && l < difficultyEntries.Count; l++)
				{
					Dictionary<string, object> difficultyEntry = difficultyEntries[l] as Dictionary<string, object>;
					GameDifficulty playedDifficulty = (GameDifficulty)Convert.ToInt32(difficultyEntry["K"]);
					if (this._playCount_scenario_difficulty[playedScenario].ContainsKey(playedDifficulty))
					{
						this._playCount_scenario_difficulty[playedScenario][playedDifficulty] = Convert.ToInt32(difficultyEntry["V"]);
					}
					else
					{
						this._playCount_scenario_difficulty[playedScenario].Add(playedDifficulty, Convert.ToInt32(difficultyEntry["V"]));
					}
				}
			}

			// Right after an app update the rating and warning stamps are not read, so they keep
			// the values Reset gave them. The warning pair is also skipped in saves that lack its
			// time key.
			if (!Singleton<DynamicUpdater>.Instance.IsJustPassAppUpdate())
			{
				this.lastRatingTime = DateTime.FromBinary(Convert.ToInt64(data[this.T(SaveLoadItem.LASTRATINGTIME)]));
				this.lastRatingResult = Convert.ToBoolean(data[this.T(SaveLoadItem.LASTRATINGRESULT)]);
				if (data.ContainsKey(T(SaveLoadItem.LASTNOTIFYWARNINGTIME)))
				{
					this.lastNotifyWarningTime = DateTime.FromBinary(Convert.ToInt64(data[this.T(SaveLoadItem.LASTNOTIFYWARNINGTIME)]));
					this.lastNotifyWarningResult = Convert.ToBoolean(data[this.T(SaveLoadItem.LASTNOTIFYWARNINGRESULT)]);
				}
			}
		}
	}
}

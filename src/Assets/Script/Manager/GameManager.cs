/*
 * Drives scenario startup and the game lifecycle. Start launches a coroutine that picks a
 * difficulty-specific config file, loads static data, and on the next frame initializes the
 * managers in a fixed order before starting a new game or loading a save. NewGame and LoadGame
 * both reset the shared managers first, then set WorldManager.PM_GameStateFlag: 1 for new, 2 for
 * loaded, and 3 after EndGame or QuitGame. Update advances the camera and time each frame.
 * Subclasses can override the init coroutine, the reset step and the visual-state steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Cameras;
using Assets.Script.UI;
using Assets.Script.SaveLoad;
using Assets.Script.Manager.General;
using Assets.Script.TestScripts;

namespace Assets.Script.Manager
{
	public class GameManager : MonoBehaviour
	{
		[SerializeField] private GameObject DebugCanvasPrefab;
		public GameObject SimpleObjectPrefab;
		
		public int voteTimePeriod;
		public int rushStagePeriod;
		public float rushStageThreshold;

		/// <summary>
		/// Appended to resourcePath. For example, EASY gives
		/// "Common/ScenarioInfo/Scenario1.INFO_D1.txt" and a tutorial gives
		/// "Common/ScenarioInfo/Scenario1.INFO.txt".
		/// </summary>
		public string csvInfo_postfix = ".txt";
		public string csvInfo_d1_postfix = "_D1.txt";
		public string csvInfo_d2_postfix = "_D2.txt";
		public string csvInfo_d3_postfix = "_D3.txt";

		public string resourcePath = "Common/ScenarioInfo/Scenario1.INFO";

		private Test_DebugCanvas _DebugCanvas;

		#region singleton members
		// singleton members
		static GameManager m_instance = null;
		public static GameManager instance
		{
			get { return m_instance; }
		}
		#endregion

		void Awake()
		{
			if (m_instance)
			{
				// Unlike EventManager and GameDBViewer, a duplicate here destroys its whole
				// GameObject.
				Destroy(gameObject);
				return;
			}
			m_instance = this;
		}

		void Start()
		{
			Initialize();
		}


		void OnDestroy()
		{
			if (m_instance == this)
				m_instance = null;
		}

		/// <summary>
		/// Runs from the first frame, while the init coroutine is still pending, so it needs
		/// CameraControl.Instance and TimeManager.Instance to be set already.
		/// </summary>
		void Update()
		{
			CameraControl.Instance.OnUpdate();
			TimeManager.Instance.OnUpdate();
		}

		#region interface
		public void Initialize()
		{
			StartCoroutine(_OnInit());
		}

		/// <summary>
		/// Spans two frames: static data and the object pool are loaded first, and yield return
		/// null defers manager initialization to the next frame.
		/// </summary>
		protected virtual IEnumerator _OnInit()
		{
			GameObject.Instantiate(SimpleObjectPrefab);

			string sPath = resourcePath;
			if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.TUTORIAL)
			{
				switch (ScenarioManager.Instance.Difficulty)
				{
					case GameDifficulty.EASY:
						sPath += csvInfo_d1_postfix;
						break;
					case GameDifficulty.NORMAL:
						sPath += csvInfo_d2_postfix;
						break;
					case GameDifficulty.HARD:
						sPath += csvInfo_d3_postfix;
						break;
					// An unknown difficulty logs an error and leaves the path without any suffix.
					default:
						Debug.LogError("No difficulty data input!");
						break;
				}
			}
			else
				sPath += csvInfo_postfix;

			Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.Models.LastSurviviorEventGroupStaticMgr>.Instance.Clear();
			Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.Models.LastSurviviorEventStaticMgr>.Instance.Clear();

			GameDBViewer.Instance.Initialize(sPath);
			Utilities.SimpleObjectPool.Instance.Initialize();

			yield return null;

			// Managers are initialized in this fixed order, once per scenario start. Moving one
			// changes which managers are already initialized when another's Initialize runs.
			WorldManager.Instance.Initialize();
			AbilityManager.Instance.Initialize();
			UIManager.Instance.Initialize();
			DarkForceManager.Instance.Initialize();
			TimeManager.Instance.Initialize();
			DisasterManager.Instance.Initialize();
			SequenceManager.Instance.Initialize();
			NewsManager.Instance.Initialize();
			CharacterManager.Instance.Initialize();
			CameraControl.Instance.Initialize();
			Plugin.Utilities.Singleton<GameSettings>.Instance.Initialize();
			DisasterSequenceManager.Instance.Initialize();
			LogicResManager.Instance.Initialize();

			Intro();
			// The Scenario 6 objective, inventory and news managers start before the new-game or
			// load step. TravelManager and LastSurvivorEventManager wait until after SceneManager
			// has been notified.
			if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
			{
				ObjectiveManager.Instance.Initialize();
				InventoryManager.Instance.Initialize();
				NewsManager_Scenario6.Instance.Initialize();
			}

			if (ScenarioManager.Instance.IsStartNewGame)
			{
				NewGame();
				SoundManager.PlayConnection(UIManager.Instance.GetSoundConnection, false);
			}
			else
			{
				LoadGame();
				SoundManager.PlayConnection(UIManager.Instance.GetSoundConnection, false);
			}
			SceneManager.Instance.OnScenarioInitialized();
			// AIManager is optional; when no instance exists, AI setup is skipped.
			if (AI.AIManager.Instance != null) AI.AIManager.Instance.Initialize();

			if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
			{
				TravelManager.Instance.Initialize();
				LastSurvivorEventManager.Instance.Initialize();
			}
		}
		
		/// <summary>
		/// LogicResManager is not reset here: NewGame resets it separately, and LoadGame leaves it
		/// as it is.
		/// </summary>
		protected virtual void _Reset()
		{
			CameraControl.Instance.Reset();
			WorldManager.Instance.Reset();
			AbilityManager.Instance.Reset();
			DarkForceManager.Instance.Reset();
			UIManager.Instance.Reset();
			TimeManager.Instance.Reset();
			DisasterManager.Instance.Reset();
			SequenceManager.Instance.Reset();
			NewsManager.Instance.Reset();
			CharacterManager.Instance.Reset();
			Plugin.Utilities.Singleton<GameSettings>.Instance.Reset();
			DisasterSequenceManager.Instance.Reset();
		}

		public void NewGame()
		{
			_Reset();
			LogicResManager.Instance.Reset();
			DataTrack.DataTrackManager.Instance.GenerateSummaryForNewGame();
			SaveLoadManager.Instance.New();
			_ResetGameVisualStates();

			// 1 marks a new game; LoadGame sets 2, and EndGame and QuitGame set 3.
			WorldManager.Instance.PM_GameStateFlag = 1;
			UIManager.Instance.ShowPanel(UIPanelType.Start_News);
			WorldManager.Instance.SwitchSourceIconCanvasBlock(false);
			Play();
		}

		public void Play()
		{

		}

		public void LoadGame()
		{
			_Reset();
			// Managers are reset before the save is read, and the HUD and UI state are rebuilt
			// afterwards from the loaded data.
			SaveLoadManager.Instance.Load();
			_ResetGameVisualStates();
			_LoadUIState();

			WorldManager.Instance.PM_GameStateFlag = 2;
			Play();

			// A save made before a start region was chosen resumes at the start news panel, as a
			// new game would; otherwise the camera is restored and time switches to GAME_ON.
			if (WorldManager.Instance.StartRegionChoosed)
			{
				CameraControl.Instance.SetLoadGamePos();
				TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
				if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL)
					UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialObject);
				if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
				{
					UIManager.Instance.ShowPanel(UIPanelType.Hud_Scenario6);
					UIManager.Instance.ShowPanel(UIPanelType.Survivor);
					UIManager.Instance.ShowPanel(UIPanelType.Objective);
					Panel_Hud_Scenario6 pHuds6 = UIManager.Instance.GetPanel(UIPanelType.Hud_Scenario6) as Panel_Hud_Scenario6;
					pHuds6.ShowObjective();
				}
			}
			else
			{
				UIManager.Instance.ShowPanel(UIPanelType.Start_News);
			}
		}

		public void EndGame()
		{
			// Marks the tutorial finished on any game end, before the forced save writes it.
			ScenarioManager.Instance.IsTutorialFinished = true;
			SaveLoadManager.Instance.Save(true);

			WorldManager.Instance.PM_GameStateFlag = 3;
			TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
		}

		/// <summary>
		/// Quitting leaves the scenario without saving.
		/// </summary>
		public void QuitGame()
		{
			ExploreManager.Instance.Reset();
			WorldManager.Instance.PM_GameStateFlag = 3;
			Intro();

			ScenarioManager.Instance.ExitScenario();
		}

		protected void Intro()
		{
		}

		protected virtual void _ResetGameVisualStates()
		{
			UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD);
			UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard);

			// Until a start region is chosen, the gameplay UI is hidden through
			// ShowHideUIForGameStart(false).
			if (!WorldManager.Instance.StartRegionChoosed)
				UIManager.ShowHideUIForGameStart(false);
		}

		protected virtual void _LoadUIState()
		{
			Panel_InGameHUD pIngameHud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			// Fills the HUD temperature bar from WorldManager's value after a load.
			pIngameHud.OnUpdateTemperatureBufferBar(WorldManager.Instance.GetUpLimitTemperatureForHUD(), false);
		}
		#endregion

		public Test_DebugCanvas DebugCanvas
		{
			get { return _DebugCanvas; }
		}
	}
}

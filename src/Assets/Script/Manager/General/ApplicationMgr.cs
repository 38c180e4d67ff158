// The application: its start (data update check, configuration, the player's save, services, then the title), the coroutines of plain objects, the graphics quality and the back key.
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using Assets.ServiceSocial;
using UnityEngine;

namespace Assets.Script.Manager.General
{
	public class ApplicationMgr : MonoBehaviour
	{
		private const int HIGH_QUALITY_SHADER_LOD = 600;
		private const int LOW_QUALITY_SHADER_LOD = 200;

		public static ApplicationMgr Instance { get; private set; }

		// The Android package id (the store page).
		public string PACKAGE_NAME = "com.studio.carbonwarfare";

		// On the common managers' object, which CommonManager keeps across scene loads; a second one (the first scene loaded again) goes.
		private void Awake()
		{
			if (Instance != null)
			{
				Destroy(gameObject);
				return;
			}
			Instance = this;
		}

		private void Start()
		{
			Singleton<DynamicUpdater>.Instance.BeginUpdate(_OnUpdateOver);
		}

		private void Update()
		{
			Singleton<FPSChecker>.Instance.Update();
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackKey();
			}
		}

		// After the update check (a new config.ab may have come): the configuration, then what reads it, the scenario save, the services, the title.
		private void _OnUpdateOver()
		{
			Singleton<ConfigLoader>.Instance.Load();
			Singleton<ConfigInitializer>.Instance.Init();
			SkillMapManager.Instance.Initialize();
			ScenarioManager.Instance.Initialize();
			SocialManager.Instance.Initialize();
			Singleton<FPSChecker>.Instance.Init();
			RefreshShaderLOD();
			SceneManager.Instance.LoadScene(ESceneType.TITLE_SCREEN);
		}

		// The shader detail of the chosen graphics quality.
		public void RefreshShaderLOD()
		{
			Shader.globalMaximumLOD = Singleton<GlobalSettings>.Instance.IsUseHighQuality ? HIGH_QUALITY_SHADER_LOD : LOW_QUALITY_SHADER_LOD;
		}

		// The Android back key: asks whether to quit (pressed again: closes the question).
		public void OnBackKey()
		{
			UIGeneralManager.Instance.ShowPanel(UIPanelType.AskQuit);
		}
	}
}

/*
 * Loads game scenes by type behind a loading panel, and removes the panel once the new scene is
 * ready. LoadScene picks a random localized tip and runs the panel's fade-out. It then loads the
 * scene asynchronously, holding activation back until the panel reports done, and activates it.
 * The title screen finishes loading right away; any other scene must call OnScenarioInitialized,
 * which logs a start event for new games and then fades the panel away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Localization;
using Assets.Script.UI;

namespace Assets.Script.Manager.General
{
	/// <summary>
	/// Awake sets the single instance and builds the table from scene type to scene name; a
	/// duplicate destroys its own GameObject.
	/// </summary>
	public class SceneManager : MonoBehaviour
	{
		private Dictionary<ESceneType, string> m_SceneName;
		private ESceneType _currentSceneType;

		private static SceneManager _instance = null;

		public static SceneManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for a type missing from the table.
		/// </summary>
		public string GetSceneName(ESceneType type)
		{
			return m_SceneName[type];
		}

		public ESceneType GetCurrentSceneType
		{
			get
			{
				return this._currentSceneType;
			}
		}

		public delegate void onEndFadeOut();

		public onEndFadeOut OnEndFadeOut;
		private void Awake()
		{
			if (SceneManager._instance)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			SceneManager._instance = this;

			m_SceneName = new Dictionary<ESceneType, string>();
			m_SceneName.Add(ESceneType.TITLE_SCREEN, "StartScene");
			m_SceneName.Add(ESceneType.TUTORIAL, "TutorialScene");
			m_SceneName.Add(ESceneType.SCENARIO1, "MainScene");
			m_SceneName.Add(ESceneType.SCENARIO2, "Scenario2");
			m_SceneName.Add(ESceneType.SCENARIO3, "Scenario3");
			m_SceneName.Add(ESceneType.SCENARIO4, "Scenario4");
			m_SceneName.Add(ESceneType.SCENARIO5, "Scenario5");
			m_SceneName.Add(ESceneType.SCENARIO6, "Scenario6");
			m_SceneName.Add(ESceneType.SCENARIO7, "Scenario7");
			m_SceneName.Add(ESceneType.LOADING, "LoadingScene");
		}

		public void Initialize()
		{

		}

		/// <summary>
		/// Types without a scene name are ignored; otherwise the load runs as a coroutine on this
		/// object.
		/// </summary>
		public void LoadScene(ESceneType eSceneType)
		{
			if (!m_SceneName.ContainsKey(eSceneType))
			{
				return;
			}
			StartCoroutine(LoadScene_Coroutine(eSceneType));
		}
		private IEnumerator LoadScene_Coroutine(ESceneType eSceneType)
		{
			List<LoadingTipItem> tipItemList = new List<LoadingTipItem>();
			// Tips from the title-screen list always join the pool. Scenario scenes also add the
			// list at their type value minus one, while the title screen and tutorial add nothing
			// more.
			var temp = Singleton<LoadingTipConfig>.Instance.GetList((int)ESceneType.TITLE_SCREEN);
			if (temp != null)
			{
				tipItemList.AddRange(temp);
			}
			if (eSceneType != ESceneType.TITLE_SCREEN && eSceneType != ESceneType.TUTORIAL)
			{
				temp = Singleton<LoadingTipConfig>.Instance.GetList((int)eSceneType - 1);
				if (temp != null)
				{
					tipItemList.AddRange(temp);
				}
			}
			string tip = string.Empty;
			if (tipItemList.Count > 0)
			{
				int nRand = UnityEngine.Random.Range(0, tipItemList.Count);
				string strLoc = tipItemList[nRand].Loc;
				tip = LocalizationManager.Instance.GetText(strLoc);
			}

			// Show Background
			UIGeneralManager.Instance.ShowPanel(UIPanelType.Loading_Page);
			Panel_LoadingPage loadingPage = UIGeneralManager.Instance.GetPanel(UIPanelType.Loading_Page) as Panel_LoadingPage;
			loadingPage.ShowProgress(false);
			loadingPage.Reset();

			// Notice User
			loadingPage.SetTip(tip, false);

			// Waits for the panel's own fade-out time before raising OnEndFadeOut and reporting
			// LOADING as the current scene.
			float fFadeOutTime = loadingPage.FadeOut();
			yield return new WaitForSeconds(fFadeOutTime);

			if (OnEndFadeOut != null)
			{
				OnEndFadeOut();
			}
			this._currentSceneType = ESceneType.LOADING;
			loadingPage.ShowProgress(true);
			loadingPage.SetProgress(0.0f);

			// load
			AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(m_SceneName[eSceneType]);
			operation.allowSceneActivation = false;
			// While allowSceneActivation is false, Unity stops progress at 0.9, so dividing by 0.9
			// maps it to 0..1. For example, 0.45 shows 0.5, and reaching 0.9 ends the loop.
			while (true)
			{
				// 這是Unity源碼規劃的，但其實仍可能有神祕的最後一點百分比會有跳動。
				float fProgress = operation.progress / 0.9f;

				loadingPage.SetProgress(fProgress);

				if (fProgress >= 1.0f)
				{
					loadingPage.SetProgress(1.0f);
					break;
				}
				yield return null;
			}

			// Scene loaded
			while (true)
			{
				// Activation waits until the loading page reports that it is done.
				if (loadingPage.IsDone)
					break;
				yield return null;
			}

			// Set before activation, so the title check below and OnLoadingEnd_Coroutine see the
			// target scene.
			this._currentSceneType = eSceneType;

            // For main scene, keep init first
            if (eSceneType != ESceneType.TITLE_SCREEN)
            {
                // Non-title scenes show an initializing tip and wait one frame before activation.
                // Their loading panel stays up until OnScenarioInitialized is called.
                loadingPage.SetTip(LocalizationManager.Instance.GetText("LOC_Loading_Initialize"), true);
                yield return null;
                operation.allowSceneActivation = true;
            }
            else
            {
                operation.allowSceneActivation = true;
            }

            // For titile menu, end loading now
			if (this._currentSceneType == ESceneType.TITLE_SCREEN)
			{
				ApplicationMgr.Instance.StartCoroutine(OnLoadingEnd_Coroutine());
			}
		}
        /// <summary>
        /// Logs a Start event only for a new game, using the same DT_1900 offset as
        /// ScenarioManager.OnGameEnd, then ends loading.
        /// </summary>
        public void OnScenarioInitialized()
        {
            if (ScenarioManager.Instance.IsStartNewGame)
            {
                DataTrack.EDataTrackType eTrackEvent = DataTrack.EDataTrackType.DT_1900 + (int)ScenarioManager.Instance.CurrentScenarioType;
                var value = new Dictionary<DataTrack.EDataTrackType, object>
                    {
                        { DataTrack.EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString() },
                        { DataTrack.EDataTrackType.ScenarioEvent, "Start" }
                    };
                DataTrack.DataTrackManager.Instance.SetEventLog(eTrackEvent, value);
            }
            ApplicationMgr.Instance.StartCoroutine(OnLoadingEnd_Coroutine());
        }
		/// <summary>
		/// Unloads unused assets, then splits the panel's fade-in time into two halves. For the
		/// title screen, music and the start menu come in at the midpoint, and the loading panel is
		/// hidden at the end.
		/// </summary>
		private IEnumerator OnLoadingEnd_Coroutine()
		{
			Resources.UnloadUnusedAssets();

			// Hide background
			Panel_LoadingPage loadingPage = UIGeneralManager.Instance.GetPanel(UIPanelType.Loading_Page) as Panel_LoadingPage;
			float fFadeInTime = loadingPage.FadeIn();
			yield return new WaitForSeconds(fFadeInTime / 2.0f);

			// Open Start Menu
			if (this._currentSceneType == ESceneType.TITLE_SCREEN && UIGeneralManager.Instance != null)
			{
				SoundManager.Instance.HandleLevel((int)this._currentSceneType);
				UIGeneralManager.Instance.ShowPanel(UIPanelType.Start_Menu);
			}
			yield return new WaitForSeconds(fFadeInTime / 2.0f);

            UIGeneralManager.Instance.ShowPanel(UIPanelType.Loading_Page, false);
		}

	}
}

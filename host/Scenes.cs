using System;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using Assets.ServiceSocial;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	/// <summary>
	/// The scene builders: what each Unity scene holds for the scripts. The first scene (LoadingScene) holds the
	/// common managers kept across scenes; the title scene (StartScene) only a camera and the event system.
	/// </summary>
	public static partial class Scenes
	{
		// The panels UIGeneralManager shows (menus, popups, loading page, message boxes).
		static readonly (UIPanelType, Type)[] GeneralPanels =
		{
			(UIPanelType.Dynamic_Update, typeof(Panel_DynamicUpdate)),
			(UIPanelType.Loading_Page, typeof(Panel_LoadingPage)),
			(UIPanelType.Start_Menu, typeof(Panel_StartMenu)),
			(UIPanelType.PopUp_Scenario_Select, typeof(Panel_ScenarioSelect)),
			(UIPanelType.PopUp_Difficulty, typeof(Panel_DifficultySelect)),
			(UIPanelType.DisasterPowerSelect, typeof(Panel_DisasterPowerSelect)),
			(UIPanelType.Skill_Map, typeof(Panel_SkillMap)),
			(UIPanelType.RedPlanetShop, typeof(Panel_RedPlanet_Shop)),
			(UIPanelType.SlotReward, typeof(Panel_SlotReward)),
			(UIPanelType.InGame_Settings, typeof(Panel_Settings)),
			(UIPanelType.User_Manual, typeof(Panel_UserManual)),
			(UIPanelType.Ingame_loading, typeof(Panel_IngameLoading)),
			(UIPanelType.SocialShare, typeof(Panel_share)),
			(UIPanelType.AskQuit, typeof(Panel_AskQuit)),
			(UIPanelType.AskQuality, typeof(Panel_AskQuality)),
			(UIPanelType.PopUp_MessageBox, typeof(Panel_PopUpMessageBox)),
		};

		public static void Register()
		{
			EngineLoop.RegisterScene("LoadingScene", BuildLoadingScene);
			EngineLoop.RegisterScene("StartScene", BuildStartScene);
			EngineLoop.RegisterScene("TutorialScene", BuildTutorialScene);
			RegisterGameScenes();
			RegisterScenarioScenes();
			EngineLoop.RegisterScene("Scenario6", BuildScenario6);
		}

		static partial void RegisterGameScenes();

		static void BuildLoadingScene()
		{
			GameObject common = new GameObject("CommonManager");
			common.AddComponent<CommonManager>();
			common.AddComponent<ApplicationMgr>();
			common.AddComponent<Assets.Script.Manager.General.SceneManager>();
			common.AddComponent<ScenarioManager>();
			common.AddComponent<SkillMapManager>();
			common.AddComponent<SocialManager>();
			common.AddComponent<SoundManager>();
			AddPanels(common.AddComponent<UIGeneralManager>(), GeneralPanels);
		}

		static void BuildStartScene()
		{
			Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
			camera.tag = "MainCamera";
			GameObject events = new GameObject("EventSystem");
			events.AddComponent<EventSystem>();
			events.AddComponent<CWTouchInputModule>();
		}

		/// <summary>Registers each panel's prefab at its path and lists it in the manager's UIPanelInfo list.</summary>
		static void AddPanels(UIPanelManager manager, (UIPanelType, Type)[] panels)
		{
			foreach ((UIPanelType type, Type panelClass) in panels)
			{
				string path = "UI/Panels/" + panelClass.Name;
				if (Resources.Load<GameObject>(path) == null)
				{
					Resources.Register(path, PanelPrefabs.Build(panelClass));
				}
				manager.PanelInfoList.Add(new UIPanelInfo { type = type, path = path });
			}
		}
	}
}

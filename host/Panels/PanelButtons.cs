// The panel prefabs' buttons and the handlers their persistent listeners call, as each prefab's inspector wires them.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class PanelPrefabs
	{
		// Per class: "button path=handler [argument]"; a "{..}" path expands, and a "{..}" call with as many alternatives goes with it one by one.
		// A '!' in the path leaves that object hidden, as the prefab has it until the code shows it.
		static readonly Dictionary<Type, string[]> s_buttons = new Dictionary<Type, string[]>
		{
			[typeof(Panel_StartMenu)] = new[] { "StartButton=OnClickStart", "LoadButton=OnClickLoad", "Bt_Option=OnClickOption", "Bt_achievement=OnClickAchievement",
				"Bt_leadboard=OnClickLeaderboard", "Bt_share=OnClickFBConnect", "Bt_Shop=OnClickPopupShopBtn", "notifyWarningPanel/Btn_Allow=OnClickAllowNotify",
				"notifyWarningPanel/Btn_Refuse=OnClickNagetiveNotify" },
			[typeof(Panel_Settings)] = new[] { "Btn_Close=OnClickClose", "Btn_BGM=OnClickBGM", "Btn_SFX=OnClickSFX", "QualitySettingObject/QualitySetting=OnClickQualitySetting",
				"panel_language/Btn_Language{0-6}=OnClickLanguages {0-6}", "panel_language/btn_lan_back=OnClickBack",
				"panel_language/btn_lan_close=OnClickCloseLanguage", "StartMenuFBConnect=OnClickFBConnect", "IngameFBConnect=OnClickFBConnect",
				"StartMenuGamecenter=OnClickGameCenter", "IngameGamecenter=OnClickGameCenter", "StartMenuGooglePlay=OnClickGameCenter", "IngameGooglePlay=OnClickGameCenter",
				"ButtonManual=OnClickUserManual", "ButtonSaveQuit=OnClickSaveAndQuiteGame", "Btn_Contact=OnClickContactUs", "Debug_ForceWin=OnClickForceWin",
				"Debug_ForceLose=OnClickForceLose", "go_add_money=GetCurrency", "go_skip_tutorial=SkipTutorial", "DebugGroup/Btn_SaveUrSelf=OnClickSaveUrSelf" },
			[typeof(Panel_ScenarioSelect)] = new[] { "Scenarios/Scenario{0-7}=OnClickScenario {0-7}", "Btn_Back=OnClickBack", "BtnDebugAddRP=OnClickAddRP", "BtnRPShop=OnClickPlusBtn",
				"UnLockPopup/ConsumeBtn=OnClickPopupUnLockBtn", "UnLockPopup/ShopBtn=OnClickPopupShopBtn", "UnLockPopup/CancelBtn=OnClickPopupCancelBtn" },
			[typeof(Panel_DifficultySelect)] = new[] { "Difficulty{1-3}=OnClick{Easy,Normal,Hard}", "Btn_Back=OnClickBack", "Btn_Manual=OnClickUserManual" },
			[typeof(Panel_DisasterPowerSelect)] = new[] { "Btn_Play=OnClickPlayButton", "Btn_Close=OnClickCloseButton", "BtnDebugAddRP=OnClickDebugAddRP",
				"UnLockPopup/ShopButton=OnClickShopButton", "UnLockPopup/CancelButton=OnClickCancelButton" },
			[typeof(Panel_SkillMap)] = new[] { "bottomBlock!/btn_invest=OnInvest", "bottomBlock/btn_equip=OnEquipt", "bottomBlock/btn_dequip=OnDequip", "Btn_UnLockAll=OnClickInvestAll",
				"Btn_Back=OnBack", "popup_shop/Btn_Shop=OnClickShopButton", "popup_shop/Btn_Close=OnHideShopPopup" },
			[typeof(Panel_RedPlanet_Shop)] = new[] { "Btn_Back=OnClickBack" },
			[typeof(Panel_SlotReward)] = new[] { "Btn_Ok=OnClickOk" },
			[typeof(Panel_UserManual)] = new[] { "Btn_Close=OnClickClose" },
			[typeof(Panel_AskQuit)] = new[] { "Btn_Cancel=OnClickCancel", "Btn_Confirm=OnClickConfirm" },
			[typeof(Panel_AskQuality)] = new[] { "Btn_Cancel=OnClickCancel", "Btn_Confirm=OnClickConfirm" },
			[typeof(Panel_DynamicUpdate)] = new[] { "CancelButton=OnClickCancel", "ConfirmButton=OnClickConfirm" },
			[typeof(Panel_share)] = new[] { "Btn_Share=OnClickShare", "Btn_Close=OnClickClose" },
			[typeof(Panel_StartNews)] = new[] { "NextButton=OnClickNewsButtonOk", "CloseButton=OnClickNewsButtonOk" },
			[typeof(Panel_StartNews_Tutorial)] = new[] { "NextButton=OnClickNewsButtonOk", "CloseButton=OnClickNewsButtonOk" },
			[typeof(Panel_InGameHUD)] = new[] { "RightContainer/AbilityButton=OnClickAbility", "Btn_Setting=OnClickSetting", "Btn_Info=OnClickInfo", "Btn_Compass=OnClickCompass",
				"TutorialButton=OnClickTutorial", "Btn_Date=OnClickTimeBoard_Date", "Btn_{Accelerate,Pause,Play}=OnClickTime{Accelerate,Pause,Play}" },
			[typeof(Panel_Hud_Scenario6)] = new[] { "Btn_Setting=OnClickSetting", "Btn_Travel=OnClickTravel", "ExploreButton=OnClickExplore", "Btn_Inventory=OnClickInventory",
				"Btn_{Pause,Normal,FF}=OnClickTime{Pause,Normal,FF}" },
			[typeof(Panel_NewsHint)] = new[] { "{RedPanel,BluePanel}/{ButtonNext,ButtonClose}=OnClickOk", "HintPanel/{HintNextButton,HintCloseButton}=OnClickOk" },
			[typeof(Panel_NewsHint_Tutorial)] = new[] { "TutorialPanel/{continueButton!,closeButton}=OnClickOk", "{ClickLearnPanel,QuitAbilitPanel}/Button=OnClickOk",
				"DisasterPanel/DisasterPanel_{0,1}=OnClickOk" },
			[typeof(Panel_NewsHint_Scenario1)] = new[] { "TutorialPanel/{continueButton!,closeButton!}=OnClickOk", "{leoDefaultPanel,leoLabPanel}!/Button=OnClickOk" },
			[typeof(Panel_NewsHint_Scenario4)] = new[] { "TutorialPanel/{continueButton!,closeButton!}=OnClickOk", "leoFollowerPanel!/Button=OnClickOk" },
			[typeof(Panel_NewsSmall)] = new[] { "Btn_News=OnClick" },
			[typeof(Panel_AbilityMap)] = new[] { "ActiveButton=OnClickActiveButton", "Btn_Close=OnClickClose", "MainPanel/Tab{1-6}=OnClickTab {1-6}",
				"DebugActiveAll=Debug_OnClickActiveAll" },
			[typeof(Panel_Leo)] = new[] { "ActiveButton=OnClickActiveButton", "CloseButton=OnClickClose" },
			[typeof(Panel_Info)] = new[] { "Tabs/Tab{0-7}=OnClickTab {0-7}", "btn_close=OnClickClose", "Btn_Left=OnClickLeft", "Btn_Right=OnClickRight" },
			[typeof(Panel_ResultPopup)] = new[] { "panel/btn_close=OnClickClose", "panel/btn_data=OnClickStatistics", "panel/ButtonGameCenter=OnClickGameCenter",
				"panel/Btn_Achievement=OnClickAchievement", "panel/Btn_Leaderboard=OnClickLeaderboard", "panel/Btn_Share=OnClickShare" },
			[typeof(Panel_RatingPanel)] = new[] { "ratingPanel/img_star_{1-5}=OnClickStars {1-5}", "confirmPanel_type1/Btn_Mail=OnClickNetwork",
				"confirmPanel_type2/Btn_Rate=OnClickRating", "{ratingPanel,confirmPanel_type1,confirmPanel_type2}/Btn_Later=OnClickLater" },
			[typeof(Panel_Tutorial)] = new[] { "Layout{1-6}/ButtonOK=OnClickOk" },
			[typeof(Panel_TutorialHint)] = new[] { "NextButton=OnClickNext false", "PreviousButton=OnClickNext true", "Btn_Close=OnClick" },
			[typeof(Panel_StartRegionButton)] = new[] { "_buttonObj=OnClickOK" },
			[typeof(Panel_PopupDescription)] = new[] { "{_withButton,_withoutButton,_withoutButtonBar,_cityInfoDialogue,_copInfoDialogue}/Layout{1-4}/Button=OnClickButtonOK" },
			[typeof(Panel_MakeChoice)] = new[] { "Button_Option1=OnClickOption1", "Button_Option2=OnClickOption2" },
			[typeof(Panel_Event)] = new[] { "Layout{1,3}/Btn_Close=OnClickClose", "Layout2/Btn_Option{1-2}=OnClickOption{1-2}" },
			[typeof(Panel_EventResult)] = new[] { "Btn_Next=OnClickNext" },
			[typeof(Panel_ExploreSelect)] = new[] { "Btn_Close=OnClickClose" },
			[typeof(Panel_AskTravel)] = new[] { "Button_Confirm=OnClickConfirm" },
			[typeof(Panel_Inventory)] = new[] { "Btn_Close=OnClose", "go_btn_drop=OnClickDrop", "go_btn_consume!=OnClickConsume", "Btn_GrabAll=GrabAll" },
		};

		// Sets the buttons' persistent listeners: the button at each path (made where missing) calls that handler of the target.
		static void Wire(Component target, params string[] specs)
		{
			// Each spec is applied in list order, and later specs reuse the objects earlier ones
			// made. Node only deactivates and never reactivates, so in "bottomBlock!/btn_invest"
			// followed by "bottomBlock/btn_equip" the second spec finds the already hidden
			// bottomBlock and leaves it hidden.
			foreach (string spec in specs)
			{
				// Every spec must hold an '=': sides[1] is read unconditionally. Anything after a
				// second '=' is dropped. The call side keeps its space and argument, so
				// "NextButton=OnClickNext false" gives the path "NextButton" and the call
				// "OnClickNext false".
				string[] sides = spec.Split('=');
				// Both sides expand on their own. "Difficulty{1-3}=OnClick{Easy,Normal,Hard}"
				// gives paths Difficulty1, Difficulty2, Difficulty3 and calls OnClickEasy,
				// OnClickNormal, OnClickHard.
				// "{RedPanel,BluePanel}/{ButtonNext,ButtonClose}=OnClickOk" gives four paths and
				// one call. "Layout{1,3}" is a list, not a range, so it gives only Layout1 and
				// Layout3.
				string[] paths = Expand(sides[0]).ToArray(), calls = Expand(sides[1]).ToArray();
				// Paths and calls pair by index unless there is a single call, which every path
				// then shares. With more than one call, calls needs at least as many entries as
				// paths. In "panel_language/Btn_Language{0-6}=OnClickLanguages {0-6}" the call
				// side expands to "OnClickLanguages 0" through "OnClickLanguages 6", so
				// Btn_Language3 gets the argument "3".
				for (int i = 0; i < paths.Length; i++)
				{
					// call[0] is the handler name and call[1], if present, is its single argument
					// kept as a string; words after it are ignored. Carries and Click in HostGame
					// later convert that string to the handler's parameter type when matching a
					// command's arguments. Node makes any missing objects on the path, and Add
					// reuses an existing Button or adds one with an Image, so the listener always
					// lands on a Button that Refusal can check.
					string[] call = calls[calls.Length == 1 ? 0 : i].Split(' ');
					((Button)Add(Node(target.transform, paths[i]), typeof(Button))).onClick.AddPersistentListener(target, call[0], call.Length > 1 ? call[1] : null);
				}
			}
		}
	}
}

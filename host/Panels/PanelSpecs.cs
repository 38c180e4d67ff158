// What each panel class's code looks up in its prefab: named children, their components, and the serialized fields set by hand.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static partial class PanelPrefabs
	{
		// Per class (a subclass also gets its bases' specs, base first); panels missing here need only the root and the stand-in's placeholders.
		static readonly Dictionary<Type, Action<Component>> s_specs = new Dictionary<Type, Action<Component>>
		{
			[typeof(Panel_AbilityMap)] = p =>
			{
				// ActiveButton is renewed before it is linked again below, now to an object that
				// also carries a UIActiveButton.
				Renew(p, "ActiveButton");
				Link(p, "ActiveButton", "ActiveButton:UIActiveButton");
				// Every bar pattern repeats over Bar_1 to Bar_8, so the container gets eight bars.
				// Each bar has three value images, four marker children, and a gray awareness
				// overlay with its own CanvasGroup, Animator and two images.
				C(p, "ActiveButton/nerfObj", "MediaWarningText:Text", "ButtonText_{First,Second,Third,Fourth,Fifth,Sixth}:Shadow",
					"RightContainer/BarContainer/img_bg_{red,blue,blue2}", "RightContainer/BarContainer/Bar_{1-8}/{barValue,barPValue,barValueCondition}:Image",
					"RightContainer/BarContainer/Bar_{1-8}/{nerfObj,WdReaction,COP,flashBar}",
					"RightContainer/BarContainer/Bar_{1-8}/prgsbar_stop_awa_gray:CanvasGroup,Animator",
					"RightContainer/BarContainer/Bar_{1-8}/prgsbar_stop_awa_gray/{barValue,ico_awa_gray}:Image");
				// Six tab centres sit under MainPanel, TabCenter1 to TabCenter6, and six continent
				// sprites follow.
				Link(p, "tab_center_points", "MainPanel/TabCenter{1-6}");
				Link(p, "ContinentSprites", "Continent{1-6}");
				// The map's ten icon positions are children named 0 to 9 under IconTrans itself.
				Link(p, "IconTrans", "IconTrans/{0-9}");
				// There is one page offset per tab, each 1280 further left: i = 0 gives x 0, i = 2
				// gives -2560 and i = 5 gives -6400. The field is looked up on Panel_AbilityMap,
				// not on p's runtime type.
				Field(typeof(Panel_AbilityMap), "PanelPositions").SetValue(p, Enumerable.Range(0, 6).Select(i => new Vector3(-1280f * i, 0f, 0f)).ToList());
				// The id list follows p's runtime type. A Panel_AbilityMap_Scenario2, or any class
				// derived from it, takes Scenario2AbilityIds, and every other panel takes
				// AbilityIds.
				foreach (int id in p is Panel_AbilityMap_Scenario2 ? Scenario2AbilityIds : AbilityIds)
				{
					// Each id gets a node under IconNode named by the id, and that node's text
					// child shows the id: id 12 gives IconNode!/12/text reading "12".
					C(p, "IconNode!/" + id + "/text:Text").GetComponent<Text>().text = id.ToString();
				}
				// The icon and line templates come from AbilitySamples, which Panel_Leo's entry
				// calls as well.
				AbilitySamples(p);
			},
			[typeof(Panel_Leo)] = p =>
			{
				C(p, "ActiveButton/{CostText,Cost}:Text", "ActiveButton/DarkForceIcon:Image");
				// Panel_Leo's ten icon positions sit under BehaviourPanel as Position0 to
				// Position9, not under IconTrans as on the ability map.
				Link(p, "IconTrans", "BehaviourPanel/Position{0-9}");
				AbilitySamples(p);
			},
			[typeof(Panel_NewsHint)] = p =>
			{
				// The red and the blue panel get the same children: title and description texts,
				// news and face images, and next and close buttons.
				C(p, "{RedPanel,BluePanel,HintPanel}:Animation", "{RedPanel,BluePanel}/img_mask/{titleImage/TitleText,DescriptionText}:Text",
					"{RedPanel,BluePanel}/img_mask/{outlineImage/NewsImage,img_char/img_face}:Image", "{RedPanel,BluePanel}/{ButtonNext,ButtonClose}:Button",
					"DisasterPanel:Canvas", "DisasterPanel/{CenterMask,BackImage}");
				// There are sixteen news backgrounds, NewsPicture0 to NewsPicture15, the same set
				// that Panel_NewsSmall links.
				Link(p, "backImages", "NewsPicture{0-15}");
				Link(p, "expressionImages", "HostExpression{0-5}");
				// The hint's and the guide's texts and buttons sit in their panels.
				foreach (string part in new[] { "HintPanel/TextHintContent", "HintPanel/HintNextButton", "HintPanel/HintCloseButton", "TutorialPanel/TextTutorialContent",
					"TutorialPanel/continueButton", "TutorialPanel/closeButton" }.Where(f => p.GetType().GetField(f.Split('/')[1]) != null))
				{
					// Only parts whose second segment names a public field on p's runtime type
					// reach this line, because Type.GetField(string) finds public fields only. The
					// field takes that segment: "TutorialPanel/closeButton" links closeButton to
					// the object at that path.
					Link(p, part.Split('/')[1], part);
				}
			},
			[typeof(Panel_NewsHint_Tutorial)] = p =>
			{
				((Panel_NewsHint_Tutorial)p).FocusFogCity = FocusFogCities.ToList();
				// The guided steps' panels carry their texts.
				string[][] texts = { new[] { "ClickLearnPanel!", "Tap Learn: it costs Dark Force points." }, new[] { "QuitAbilitPanel!", "Close the map and watch Asia pollute." },
					new[] { "DisasterPanel/DisasterPanel_0!", "The sight marks the block the disaster strikes." },
					new[] { "DisasterPanel/DisasterPanel_1!", "It spreads around: the brighter a block, the harder it is hit." },
					new[] { "DisasterPanel/DisasterPanel_2!", "Release it on the block." } };
				foreach (string[] text in texts)
				{
					// The field name is the path's last segment with its '!' trimmed:
					// "DisasterPanel/DisasterPanel_1!" gives DisasterPanel_1, and
					// "ClickLearnPanel!" gives ClickLearnPanel. The Text child of the linked
					// object then gets the step's line.
					C(Link(p, text[0].Split('/').Last().TrimEnd('!'), text[0]), "Text:Text").GetComponent<Text>().text = text[1];
				}
			},
			[typeof(Panel_NewsSmall)] = p => Link(p, "backImages", "NewsPicture{0-15}"),
			[typeof(Panel_InGameHUD)] = p =>
			{
				// The HUD's fixed parts: awareness icons and bars, the CCS panel, the thermometer,
				// the dark force counter, the flash, the start region box with its three stat
				// bars, and the news mask.
				C(p, "awareness_panel/Icon/{WdReaction,COP,DeadRegion}", "awareness_panel/{Bar/FillAmount_condition,Icon/IconGray/ico_awa_gray}:Image",
					"CCS_panel:Animator,Canvas", "AbilityHint/arrow", "themometerTrans:Canvas", "themometerTrans/{ShinningAnim2C,ShinningAnim4C,ShinningAnim6C,Arrow}",
					"themometerMaskTrans:Image", "RightContainer/AbilityButton:Button", "{Number_DarkForcePoints,breakingNewsObj}:CanvasGroup", "FlashAnimation:Animator",
					"startRegionObj/{Title,Subtitle,Description}/Text:Text", "startRegionObj/ContentBar/{CarbonEmission,Awareness,Profit}/Text:Text",
					"startRegionObj/ContentBar/{CarbonEmission,Awareness,Profit}/FillAmount:Image", "News/news_mask_r");
				// The CCS shield bar starts empty; its reduce animation (hidden, inside the CCS panel: the game start shows the HUD's direct children) plays when the shield loses research:
				// its clip empties the lost part in half a second, and the bar follows the shield again.
				C(p, "_ccsProgressFill:Image").GetComponent<Image>().fillAmount = 0f;
				// The Animation component is added in code to the linked ReduceAnimation object,
				// so the clip built below needs no asset.
				Animation reduce = Link(p, "ReduceAnimation", "CCS_panel/ReduceAnimation!").gameObject.AddComponent<Animation>();
				reduce.clip = new AnimationClip { name = "ReduceAnimation" };
				// The empty relative path makes the curve drive the Image on the same object. The
				// linear curve takes fillAmount from 1 at 0 seconds to 0 at 0.5 seconds.
				reduce.clip.SetCurve("", typeof(Image), "fillAmount", AnimationCurve.Linear(0f, 1f, 0.5f, 0f));
				Link(p, "LeoCountDownText", "LeoCountDownContainer/LeoCountDownText");
				Link(p, "Text_NewsContent", "News/Mask/Text_NewsContent");
				Link(p, "Text_NewsContent_2", "News/Mask/Text_NewsContent_2");
				// The field takes the UIDisasterCreator object, which is looked up with a Canvas.
				Link(p, "_uiDisaterCreator", "UIDisasterCreator:Canvas");
				Labels(p, "_disasterHintIllegalPlace/Text", "No disaster can strike there.");
				Link(p, "_darkForcePointScale", "DarkForcePointScale");
				Link(p, "_darkForcePointFloatManager", "DarkForcePointFloat");
				Link(p, "_disasterPointFloatManager", "DisasterPointFloat");
				// The empty suffix gives the base list. "" links temperaturePanelList to Phase1
				// through Phase4, and "_tutorial" links temperaturePanelList_tutorial to
				// Phase_tutorial1 through Phase_tutorial4.
				foreach (string list in new[] { "", "_tutorial", "_scenario3", "_scenario4" })
				{
					Link(p, "temperaturePanelList" + list, "descriptionTemperaturePanel/Phase" + list + "{1-4}");
				}
				((Panel_InGameHUD)p).AbilityHintAnim.clip = Resources.Load<AnimationClip>("AbilityHint");
				// There are four stable phase tags, Phase1 to Phase4 under phaseTagTrans, and each
				// has a Text child.
				Link(p, "stablePhaseTagList", "phaseTagTrans/Phase{1-4}");
				C(p, "phaseTagTrans/Phase{1-4}/Text:Text");
				// ShowHideForGameStart activates every child of the HUD: the template sits one level deeper, under an inactive object.
				Link(p, "scenario2PhaseChangeCoinEffect", "Samples!/Off!/PhaseChangeCoin:DarkForcePoint_PhaseChange");
				// There are three coin start points, CoinEffectStart0 to CoinEffectStart2.
				Link(p, "scenario2PhaseChangeCoinEffectStartTran", "CoinEffectStart{0-2}");
				((Panel_InGameHUD)p).descriptionCCPList = Enumerable.Range(1, 6).Select(r => new DescriptionPanelCCP
				{
					regionId = r,
					regionName = C(p, "descriptionCCPPanel/Region" + r + "/Name:Text").GetComponent<Text>(),
					barBackground = C(p, "descriptionCCPPanel/Region" + r + "/Background:Image").GetComponent<Image>(),
					barForeground = C(p, "descriptionCCPPanel/Region" + r + "/Foreground:Image").GetComponent<Image>(),
					labCount = C(p, "descriptionCCPPanel/Region" + r + "/LabCount:Text").GetComponent<Text>(),
				}).ToList();
			},
			[typeof(Panel_Hud_Scenario6)] = p => C(p, "{RewardCover,ExploreButtonBG}:Animator", "go_reward/{Water,Food,Fuel}", "{go_obj1,go_obj2}/Text:Text", "{go_obj1,go_obj2}/Check"),
			[typeof(Panel_ResultPopup)] = p =>
			{
				// The result shows once the end sequence is over (panel on): layouts, texts and buttons under it.
				foreach (string side in new[] { "win", "lose" })
				{
					// For side "win" the fields are winBG (winBG0 and winBG1), winLayout,
					// winDescriptionText, winTitleText, and the title and content texts of Box0 to
					// Box2. The "lose" side mirrors them under the same names.
					Link(p, side + "BG", side + "BG{0-1}");
					Link(p, side + "Layout", "panel/" + side + "Layout");
					Link(p, side + "DescriptionText", "panel/" + side + "DescriptionText");
					Link(p, side + "TitleText", "panel/" + side + "TitleText");
					Link(p, side + "_title_box_list", "panel/" + side + "Layout/Box{0-2}/Title:Text");
					Link(p, side + "_content_box_list", "panel/" + side + "Layout/Box{0-2}/Content:Text");
				}
				// The three buttons sit directly under panel, beside both layouts.
				Link(p, "btn_close", "panel/btn_close");
				Link(p, "ButtonGameCenter", "panel/ButtonGameCenter");
				Link(p, "btn_data", "panel/btn_data");
			},
			[typeof(Panel_PopupDescription)] = p =>
			{
				// Five containers times four layouts give twenty layout paths, and each of them
				// gets every child pattern in the next call.
				string layouts = "{_withButton,_withoutButton,_withoutButtonBar,_cityInfoDialogue,_copInfoDialogue}/Layout{1-4}";
				C(p, layouts + ":CanvasGroup", layouts + "/{Title,Subtitle,Description,Button}/Text:Text", layouts + "/ContentBar/Habit_Top{1-3}/Text:Text",
					layouts + "/ContentBar/Habit_Top{1-3}/FillAmount:Image", layouts + "/Panel/TitleImage:Image", layouts + "/Panel/{Title,Subtitle1,Subtitle2,Description}/Text:Text",
					layouts + "/Panel/Subtitle2/SubtitleImages/{0-4}:Image", layouts + "/Panel/Description/DesImages/{0-4}/icon:Image");
				// The field and its element type are read from p's runtime type, so the array is
				// built for whatever element type the field declares.
				System.Reflection.FieldInfo f = Field(p.GetType(), "disasterIconArray");
				Type iconType = f.FieldType.GetElementType();
				// The array has one slot per EDisasterType value, and each icon is stored at the
				// index given by its value's integer.
				Array icons = Array.CreateInstance(iconType, Enum.GetValues(typeof(EDisasterType)).Length);
				foreach (EDisasterType type in Enum.GetValues(typeof(EDisasterType)))
				{
					// The true argument lets a non-public parameterless constructor be used.
					object icon = Activator.CreateInstance(iconType, true);
					// If the element type is a struct, icon is a boxed copy. Its type and sprite
					// fields are set on that box before SetValue copies the box into the array, so
					// both fields must be set first.
					iconType.GetField("type").SetValue(icon, type);
					// Each sprite is loaded from Resources under DisasterIcon_ followed by the
					// enum value's name.
					iconType.GetField("sprite").SetValue(icon, Resources.Load<Sprite>("DisasterIcon_" + type));
					icons.SetValue(icon, (int)type);
				}
				f.SetValue(p, icons);
			},
			[typeof(Panel_SourceBillboard)] = p =>
			{
				// This is the source icon template; its own children, fields and handlers are set
				// through the returned component below.
				Component sourceIcon = Link(p, "SourceIconPrefab", "Samples!/SourceIcon:CanvasGroup,Animator");
				// There are thirteen city sprites, CityIcon0 to CityIcon12.
				Link(sourceIcon, "newSourceIconImg", "CityIcon{0-12}");
				C(sourceIcon, "{iconContainer,buttonContainer,populationAnim}:CanvasGroup", "copObj:Animator",
					"buttonContainer2/Button:Button", "buttonContainer2/costText:Text", "hp_bg:Image", "damageVfxContainer", "_shelterObj/shelterVfx",
					"_shelterObj/shelterImg/Foreground:Image", "hp_value_damage!");
				// Each pair names a child button and, after the '=', the handler on the icon that
				// it calls.
				Wire(sourceIcon, "buttonContainer/Button=OnClickStartButton", "buttonContainer2/Button=OnClickDisasterButton");
				// The COP popup over the conference city: the vote's agenda, each region's yes/no and the months left.
				string bars = "copContainer/Bars/AwarenessStats_{1-6}";
				// The COP container carries a Panel_COP. The bars pattern expands to six
				// AwarenessStats rows, each with two fill images and two icons.
				C(sourceIcon, "copContainer:CanvasGroup,Panel_COP", "copContainer/{Title,Subtitle,time}/Text:Text", "copContainer/Result/{Text,Text_Bg}:Text",
					"copContainer/{BackImg,BackImg_Red_Mask/BackImg_Red}", bars + "/Bar/{FillAmount,FillAmount_condition}:Image", bars + "/Icon/{Foreground,DeadForground}");
				for (int r = 1; r <= 6; r++)
				{
					// Each of the six rows gets a yes line and a no line naming it: r = 3 gives
					// "region 3 yes" and "region 3 no".
					Labels(sourceIcon, "copContainer/Bars/AwarenessStats_" + r + "/Text_yes", "region " + r + " yes", "copContainer/Bars/AwarenessStats_" + r + "/Text_no", "region " + r + " no");
				}
				// The icons' popups: what they show lies in their panelContainer, hidden with it.
				LeoIconSample(Link(p, "LeoIconPrefab", "Samples!/LeoIcon:CanvasGroup"));
				// The requirement and the government icon share one layout: an icon container, and
				// a popup whose title, text, image, time and button parts sit under panelContent.
				foreach (string icon in new[] { "RequirementIcon", "GovernmentIcon" })
				{
					Component c = Link(p, icon + "Prefab", "Samples!/" + icon + ":CanvasGroup");
					C(c, "iconContainer:Animator,CanvasGroup", "panelContainer:CanvasGroup");
					Link(c, "panelContent", "panelContainer/panelContent");
					foreach (string f in new[] { "panelTitle", "panelText", "panelImage", "panelTime", "panelButton" })
					{
						Link(c, f, "panelContainer/panelContent/" + f);
					}
					// The text and button fields sit one level below their parts, under
					// panelTitle, panelText, panelTime and panelButton.
					Link(c, "panelTitleText", "panelContainer/panelContent/panelTitle/panelTitleText");
					Link(c, "panelContentText", "panelContainer/panelContent/panelText/panelContentText");
					Link(c, "panelTimeText", "panelContainer/panelContent/panelTime/panelTimeText");
					Link(c, "gotoButton", "panelContainer/panelContent/panelButton/gotoButton");
				}
				Link(p, "HarborIconPrefab", "Samples!/HarborIcon:CanvasGroup");
			},
			[typeof(Panel_SourceBillboard_Scenario4)] = p =>
			{
				// Panel_SourceBillboard's entry links LeoIconPrefab with only a CanvasGroup. This
				// entry renews the field and links it again, adding LeoIcon_Scenario4.
				Renew(p, "LeoIconPrefab");
				LeoIconSample(Link(p, "LeoIconPrefab", "Samples!/LeoIcon:LeoIcon_Scenario4,CanvasGroup"));
				Component follower = Link(p, "LeoFollowerIconPrefab", "Samples!/LeoFollowerIcon");
				// The popup (panelContainer) holds the texts and the bribe button.
				C(follower, "{panelContainer,iconContainer}:CanvasGroup");
				foreach (string field in new[] { "panelContent", "panelContent/panelTitle", "panelContent/titleText", "panelContent/panelText", "panelContent/panelImage",
					"panelContent/panelButton", "panelContent/panelButton/BrideButton", "panelContent/panelButton/BrideButton/CostObj",
					"panelContent/panelButton/BrideButton/CostObj/CostText", "panelContent/panelButton/BrideButton/BrideText" })
				{
					// The field is the last path segment. "panelContent" has no slash, so it keeps
					// its whole name, while
					// "panelContent/panelButton/BrideButton/CostObj/CostText" gives CostText.
					// Every path is taken under panelContainer.
					Link(follower, field.Substring(field.LastIndexOf('/') + 1), "panelContainer/" + field);
				}
				C(follower, "panelContainer/panelContent:Image");
				// BrideText is read from the field that the loop above has just linked, so that
				// loop must run first.
				follower.GetComponent<LeoFollowerIcon>().BrideText.text = "Bribe";
				// The icon container and the bribe button each call their handler on the follower.
				Wire(follower, "iconContainer=OnClick", "panelContainer/panelContent/panelButton/BrideButton=OnClickBride");
			},
			[typeof(Panel_SkillMap)] = p =>
			{
				// Each status picture carries its meaning as a text (what the player sees on the icon).
				string[] status = { "normal", "available", "diabled" }, meaning = { "bought", "available", "locked" };
				// For each id, the icon object gets an Image, an InputListener and a SkillMapIcon,
				// and the icon's ID is set to that id.
				foreach (int id in SkillMapIds)
				{
					SkillMapIcon icon = C(p, "SkillMapLayout/Icons/Icon" + id + ":Image,InputListener,SkillMapIcon").GetComponent<SkillMapIcon>();
					icon.ID = id;
					// The three images come from the icon's own fields, in the same order as
					// status and meaning.
					Image[] images = { icon.normalImage, icon.availableImage, icon.disabledImage };
					for (int i = 0; i < 3; i++)
					{
						// The id is padded to three digits: id 7 with i = 1 loads
						// .../Icon_DisasterPower_007_available.
						images[i].sprite = Resources.Load<Sprite>("UI_Image/Page_EmpowerAbility/SkillTree/Icon_DisasterPower_" + id.ToString("000") + "_" + status[i]);
						// Each state image's Text child names the id and the meaning: id 7 gives
						// "7 bought", "7 available" and "7 locked".
						C(images[i], "state:Text").GetComponent<Text>().text = id + " " + meaning[i];
					}
				}
				foreach (int[] l in SkillMapLines)
				{
					// Each entry holds the line id first and the two icon ids it joins after it,
					// so it needs at least three numbers.
					SkillMapLine line = C(p, "SkillMapLayout/Lines/Line" + l[0] + ":SkillMapLine").GetComponent<SkillMapLine>();
					line.lineID = l[0];
					line.iconID_1 = l[1];
					line.iconID_2 = l[2];
				}
				// Each bottom field is a direct child of bottomBlock with the same name.
				foreach (string field in new[] { "bottom_icon", "bottom_title", "bottom_description", "bottom_warning", "bottom_hint_equipped", "bottom_hint_unlockPrev", "btn_invest", "btn_equip", "btn_dequip" })
				{
					Link(p, field, "bottomBlock/" + field);
				}
				Link(p, "invest_cost", "bottomBlock/btn_invest/invest_cost");
				C(p, "bottomBlock/{btn_invest,btn_equip,btn_dequip}:Button");
				Link(p, "PowerNotEnough", "popup_shop!/PowerNotEnough");
				Link(p, "Text_CostAll", "Btn_UnLockAll/Text_CostAll");
				Labels(p, "tipText", "Choose a power.", "bottomBlock/bottom_warning", "Equip the Doom Core in another slot first.",
					"bottomBlock/bottom_hint_equipped", "Equipped in another slot.", "bottomBlock/bottom_hint_unlockPrev", "Buy the powers before it first.",
					"bottomBlock/btn_equip/Text", "Equip", "bottomBlock/btn_dequip/Text", "Unequip", "Btn_UnLockAll/Text", "Buy all");
				// There are five equip effects, EquipVFX1 to EquipVFX5.
				Link(p, "equipVFXList", "SkillMapLayout/EquipVFX{1-5}");
			},
			[typeof(Panel_SlotReward)] = p =>
			{
				// Five slots each carry an Animator, and each slot has new and grey markers and a
				// skill icon image.
				Link(p, "SlotAnimators", "Slots/Slot{1-5}:Animator");
				C(p, "Slots/Slot{1-5}/{slot_red/slot_new,slot_grey}", "Slots/Slot{1-5}/skill_icon:Image");
			},
			[typeof(Panel_ScenarioSelect)] = p =>
			{
				// There are eight scenario buttons, Scenario0 to Scenario7, and each card has an
				// image, markers and two texts.
				Link(p, "scenarioButtonList", "Scenarios/Scenario{0-7}:Button");
				C(p, "Scenarios/Scenario{0-7}/scenario_image:Image", "Scenarios/Scenario{0-7}/{img_complete,Image_bg,ComeSoon}",
					"Scenarios/Scenario{0-7}/{Text_Description,Text_title}:Text", "LockSample!:Animator", "LockSample/ico_star/need_count:Text",
					"LockSample/Btn_UnlockNow:Button", "UnLockPopup!/{Description,Text_title}:Text", "UnLockPopup/Image:Image");
				for (int i = 0; i < 8; i++)
				{
					// Card 0 is titled "Tutorial" and the others by number, so i = 3 gives
					// "Scenario 3". Every card's ComeSoon child reads "Coming soon".
					Labels(p, "Scenarios/Scenario" + i + "/Text_title", i == 0 ? "Tutorial" : "Scenario " + i, "Scenarios/Scenario" + i + "/ComeSoon/Text", "Coming soon");
				}
				Link(p, "UnLockPopupConsumeBtn", "UnLockPopup/ConsumeBtn");
				Link(p, "UnLockPopupShopBtn", "UnLockPopup/ShopBtn");
				Link(p, "UnLockPopupCancelBtn", "UnLockPopup/CancelBtn");
				Labels(p, "UnLockPopup/ShopBtn/Text", "Shop", "UnLockPopup/CancelBtn/Text", "Cancel");
				((Panel_ScenarioSelect)p).RPGetEffectSpeed = 2000f;
			},
			[typeof(Panel_DifficultySelect)] = p =>
			{
				// There are three difficulty buttons, each with lock parts, a star count text and
				// a background image.
				Link(p, "DifficultyButtonList", "Difficulty{1-3}:Button");
				C(p, "Difficulty{1-3}/lockAbout/{Image_destroyed,lockPic}", "Difficulty{1-3}/lockAbout/icoAbout/ico_star_count:Text", "Difficulty{1-3}/img_bg:Image");
			},
			[typeof(Panel_DisasterPowerSelect)] = p =>
			{
				Link(p, "NodeTrans", "Nodes/Node{1-5}");
				C(p, "LightSample:Button", "LightSample/icon:Image", "{AddSample,GraySample}:Button,Animator");
				// Each of the three slot samples gets its state as text on its slot child.
				Labels(p, "LightSample/slot", "power equipped", "AddSample/slot", "empty", "GraySample/slot", "locked");
				Link(p, "UnlockDesc", "UnLockPopup/UnlockDesc");
				Link(p, "ShopButton", "UnLockPopup/ShopButton");
				Link(p, "ConfirmButton", "UnLockPopup/ConfirmButton");
			},
			[typeof(Panel_Info)] = p =>
			{
				// There are eight tabs, Tab0 to Tab7, and each has two selected markers.
				Link(p, "btn_tabs", "Tabs/Tab{0-7}:Button");
				// The marks of the pages: the one shown is the container's child page + 1.
				C(p, "Tabs/Tab{0-7}/{Text_selected,Selected_A}", "bottomContainer/0");
				Labels(p, "bottomContainer/Page1", "1/3", "bottomContainer/Page2", "2/3", "bottomContainer/Page3", "3/3");
				Link(p, "contentTran", "ScrollContent/contentTran");
				for (int n = 1; n <= 3; n++)
				{
					// Each page is linked as panel1, panel2 or panel3. Its parentPanel is set to
					// this panel before Apply runs on the page, and the page classes
					// Panel_SubInfo1 to Panel_SubInfo3 have their own entries below.
					Component sub = Link(p, "panel" + n, "ScrollContent/contentTran/SubInfo" + n);
					Field(sub.GetType(), "parentPanel").SetValue(sub, p);
					Apply(sub);
				}
				Panel_Info info = (Panel_Info)p;
				// The content becomes dragged pages, with the panel's OnStartDrag and OnEndDrag
				// called as a drag starts and ends.
				DragPages(info.contentTran, info.OnStartDrag, info.OnEndDrag);
			},
			[typeof(Panel_SubInfo1)] = s =>
			{
				// The regional page (localInfo) and the world page (worldInfo), each with its bars and speeds, the one shown by the tab.
				foreach (string f in new[] { "localRed", "localBlue", "regionBar_ems", "regionBar_aws", "regionBar_lab", "regionTempSpeed" })
				{
					// The regional fields are direct children of localInfo, and the world fields
					// are direct children of worldInfo.
					Link(s, f, "localInfo/" + f);
				}
				foreach (string f in new[] { "worldRed", "worldBlue", "worldTempSpeed", "worldAwsSpeed" })
				{
					Link(s, f, "worldInfo/" + f);
				}
				C(s, "worldInfo/{worldRed,worldBlue}/Text:Text", "worldInfo/{worldRed,worldBlue}/{Title,Bar}", "worldInfo/{worldRed,worldBlue}/Region{1-6}/Text:Text",
					"worldInfo/{worldRed,worldBlue}/Region{1-6}/{Value,bg_prgsbar}:Image", "localInfo/localRed/Text:Text", "localInfo/localBlue/RegionBar_aws/Text:Text",
					"localInfo/{regionBar_ems,regionBar_aws}/{Value,bg_prgsbar}:Image", "localInfo/regionBar_lab/{Title,Bar}", "localInfo/regionBar_lab/Lab{1-3}:Text");
				// Both speed fields end in an object named AwsSpeed, one under the awareness bar
				// and one under the lab bar.
				Link(s, "regionAwsSpeed", "localInfo/regionBar_aws/AwsSpeed");
				Link(s, "regionLabSpeed", "localInfo/regionBar_lab/AwsSpeed");
				// The nested braces list five speed objects, three under localInfo and two under
				// worldInfo. Each gets a Text, a TextUnit and a TextNA reading "N/A".
				string speeds = "{localInfo/{regionTempSpeed,regionBar_aws/AwsSpeed,regionBar_lab/AwsSpeed},worldInfo/{worldTempSpeed,worldAwsSpeed}}";
				C(s, speeds + "/Text:Text", speeds + "/TextUnit");
				Labels(s, speeds + "/TextNA", "N/A");
				C(s, "scrollView:ScrollRect", "newsListObj/News{1-7}/{blue,red}", "newsListObj/News{1-7}/{Text_blue,Text_red,Date/Text}:Text", "newsListObj/News{1-7}/Date/Image:Image");
				Link(s, "newsCards", "newsListObj/News{1-7}");
				// A top news card's text key by its kind (LOC_TopNews_<kind>), its colour by its news type (A, B good news: blue; C, D bad: red).
				Panel_SubInfo1 info = (Panel_SubInfo1)s;
				// There is one entry per ELocType value, with its key built from the value's name:
				// a value named X gives "LOC_TopNews_X".
				info.localIdList = Enum.GetValues(typeof(ELocType)).Cast<ELocType>().Select(t => new LocTypeStruct { type = t, locId = "LOC_TopNews_" + t }).ToArray();
				// The colour test compares enum values, so A and B count as blue only while their
				// values are below C's.
				info.colorTypeList = new[] { ENewsType.A, ENewsType.B, ENewsType.C, ENewsType.D }
					.Select(t => new ColorTypeStruct { type = t, color = t < ENewsType.C ? "blue" : "red" }).ToArray();
			},
			[typeof(Panel_SubInfo2)] = s =>
			{
				// The pattern yields eight panels per type, two for city, three for CCP, two for
				// temperature and one for profit, so typeLocal and typeWorld have sixteen in all.
				// Each gets a selected text and a tick labelled "[drawn]".
				string panels = "{typeLocal,typeWorld}/{panelCity/{City Numbers,Populations},panelCCP/{CCP Progress,Awareness,Research},panelTemperature/{Temperature Increase,Carbon Emission},panelProfit/Coin}";
				// The graph axis has twelve labels, named 0 to 11.
				C(s, "{typeLocal,typeWorld}/{panelCity,panelCCP,panelTemperature}/Text:Text", panels + "/Selected/text_selected:Text", "axis/{0-11}:Text");
				// The tick of a drawn graph, after its name.
				Labels(s, panels + "/ico_tick", "[drawn]");
				// The array has one white colour per EGraphType value.
				Field(s.GetType(), "graphColor").SetValue(s, Enumerable.Repeat(Color.white, Enum.GetValues(typeof(EGraphType)).Length).ToArray());
			},
			[typeof(Panel_SubInfo3)] = s =>
			{
				// There are eight city cards, and six regions that each hold eight city buttons.
				string card = "cityContainer/City{1-8}", region = "regionContainer/Region{1-6}";
				// Each card has sixteen population marks per state and five event images.
				C(s, card + ":Button", card + "/{Text,CityName,DestroyedBy}:Text", card + "/{BottomContainer,selected A}", card + "/Population_{normal,destroyed}/{1-16}",
					card + "/EventContainer/{1-5}:Image", card + "/{iconBack,icon,City_lab}:Image", region + "/{CityName,Text_selected}:Text", region + "/{BottomContainer,Title}",
					region + "/City{1-8}:Button", region + "/City{1-8}/{iconBack,icon,City_lab}:Image", region + "/City{1-8}/selected A");
				Link(s, "newSourceIconImg", "CityIcon{0-12}");
				// The range's top is the count of CityEventType values minus one: with five values
				// the path reads CityEvent{0-4}, one sprite per value.
				Link(s, "eventImg", "CityEvent{0-" + (Enum.GetValues(typeof(CityEventType)).Length - 1) + "}");
			},
			[typeof(Panel_Inventory)] = p =>
			{
				// The item slot template is a Button with an icon image, a highlight, and a shine
				// Animator.
				C(Link(p, "itemSlotPrefab", "Samples!/ItemSlot:Button"), "Icon:Image", "Highlight", "Shine:Animator");
				// The hint shows while no slot is selected, the selected item's name and description else.
				Link(p, "hintText", "go_Text1/hintText:Text");
				// The title and description sit under go_Text2, apart from the hint under
				// go_Text1.
				Link(p, "txt_title", "go_Text2/txt_title:Text");
				Link(p, "txt_desc", "go_Text2/txt_desc:Text");
			},
			[typeof(Panel_ExploreSelect)] = p =>
			{
				Link(p, "Option_Arr", "Options/Option{1-3}");
				// The loop reads Option_Arr right after the Link above, so each of the three
				// options gets its own gain texts, Gain1 to Gain3.
				foreach (ExploreSelectOption option in ((Panel_ExploreSelect)p).Option_Arr)
				{
					Link(option, "Text_GainItemName_Arr", "Gain{1-3}/Text:Text");
				}
			},
			[typeof(Panel_UserManual)] = p =>
			{
				Link(p, "ContentTran", "Pages/ContentTran");
				// The page template sits inside the dragged content, with three items that each
				// have an icon and a description.
				Component page = Link(p, "PageSample", "Pages/ContentTran/PageSample");
				Link(page, "Item_Tran", "Item{1-3}");
				Link(page, "Item_Icon", "Item{1-3}/Icon:Image");
				Link(page, "Item_Descrition", "Item{1-3}/Text:Text");
				Panel_UserManual manual = (Panel_UserManual)p;
				// The manual's pages use the same drag setup, with OnStopDrag called as the drag
				// ends.
				DragPages(manual.ContentTran, manual.OnStartDrag, manual.OnStopDrag);
			},
			[typeof(Panel_Tutorial)] = p => C(p, "Layout{1-6}/ButtonOK:Button", "Layout{1-6}/{ButtonOK/Text,TextContent,TextTitle,NewsText}:Text", "Layout{1-6}/HintImage:Image",
				"backImage:Image,InputListener"),
			[typeof(Panel_PopUpMessageBoxBlue)] = p => Link(p, "btnSprites", "MessageBoxButton{0-1}"),
			[typeof(Panel_RedPlanet_Shop)] = p =>
			{
				// The shop item template is a Button with description and price texts and a token
				// icon.
				C(p, "ItemSample!:Button", "ItemSample/{Text_description,Text_price}:Text", "ItemSample/icon_token:Image");
				Link(p, "text_progress", "ClickAvoid/text_progress");
			},
			[typeof(Panel_EventResult)] = p => C(p, "IconSample!/Icon:Image", "IconSample/Text:Text"),
			[typeof(Panel_Event)] = p =>
			{
				Link(p, "layoutGroup", "Layout{1-3}");
				// Each layout's texts and pictures sit under it (only the shown layout's texts are seen).
				foreach (string field in new[] { "1/img_layout1", "1/txt_title1", "1/txt_content1", "2/img_layout2", "2/txt_title2", "2/txt_content_option1",
					"2/txt_content_option2", "2/opt1Cost", "2/opt2Cost", "3/txt_title3", "3/txt_content3" })
				{
					// The leading digit and slash are cut off for the field name: "2/opt1Cost"
					// links opt1Cost to Layout2/opt1Cost.
					Link(p, field.Substring(2), "Layout" + field);
				}
				// Each option's cost has fuel, health and jeep children.
				C(p, "Layout2/{opt1Cost,opt2Cost}/{Fuel,Health,Jeep}");
			},
			[typeof(Panel_RatingPanel)] = p => C(p, "ratingPanel/img_star_{1-5}/img_red_star", "confirmPanel_type{1-2}"),
			[typeof(Panel_TutorialHint)] = p => ((Panel_TutorialHint)p).layoutPath = "UI/TutorialHint",
			[typeof(Panel_TutorialObject)] = p =>
			{
				// The checklist: a goal a line, its tick hidden (alpha 0) until the goal is met; the lines after the first show as the tutorial goes on.
				Panel_TutorialObject o = (Panel_TutorialObject)p;
				string[] goals = { "Unlock the disasters", "Warm the world to phase 3", "Destroy every city of Asia", "Learn Asia's rumour ability" };
				for (int n = 1; n <= 4; n++)
				{
					// Layout n shows goals[n - 1], so layout1 reads "Unlock the disasters".
					C(p, "Layouts/layout" + n + "/Text:Text").GetComponent<Text>().text = goals[n - 1];
					// Only layout1 starts active, because n == 1 holds for the first line alone.
					Link(p, "layout" + n, "Layouts/layout" + n).gameObject.SetActive(n == 1);
					((Image)Link(p, "tick" + n, "Layouts/layout" + n + "/tick")).color = new Color(1f, 1f, 1f, 0f);
				}
			},
			[typeof(Panel_Settings)] = p =>
			{
				((Panel_Settings)p).mailTo = "mailto:";
				((Panel_Settings)p).url = "support@studio.example";
			},
			[typeof(Panel_LoadingPage)] = p => C(p, ":Animator", "text_progress:LetterSpacing"),
			[typeof(Panel_DisasterPrecast)] = p =>
			{
				// The sight sits where the camera shows the point it looks at (CameraControl tilts it): 0.5965 of the height at the default zoom.
				C(p, ":CanvasScaler").GetComponent<CanvasScaler>().referenceResolution = new Vector2(800f, 600f);
				((Panel_DisasterPrecast)p).Image_Foreground.rectTransform.anchoredPosition = new Vector2(0f, 58f);
			},
			[typeof(Panel_DisasterInfo)] = p =>
			{
				// The background image takes an InputListener.
				C(p, "_imgBg:InputListener");
				Labels(p, "_txtFirstTip", "Enhance it to make it last longer.", "_txtNormalTip", "At full strength.", "_txtCostTitle", "Cost", "_btnEnhance/Text", "Enhance");
			},
			[typeof(Panel_DynamicUpdate)] = p =>
			{
				C(p, "AskAppUpdate:Text");
				// Each of the three state objects gets its line on a Text child.
				Labels(p, "CheckingUpdate", "Checking for updates...", "Updating", "Downloading...", "AskRetry", "The update failed. Try again?");
				// The file size text sits under AskUpdate, and the progress and amount sit under
				// Updating.
				Link(p, "FileSize", "AskUpdate/FileSize");
				Link(p, "UpdatingProgress", "Updating/UpdatingProgress");
				Link(p, "UpdatingAmount", "Updating/UpdatingAmount");
			},
			[typeof(Panel_StartRegionButton)] = p => C(p, "_buttonObj:CanvasGroup"),
			[typeof(Panel_Jeep)] = p => C(p, "jeep:Animator"),
			[typeof(Panel_Objective)] = p => C(p, "ObjectiveIcon:ObjectiveIcon", "ObjectiveIcon/objectiveIcon:CanvasGroup"),
		};

		// Fixed texts: pairs of a path (made as by C; each object a "{..}" path expands to gets the text) and its text.
		static void Labels(Component at, params string[] pathsAndTexts)
		{
			// Paths sit at even indexes with their texts right after. An odd-length list makes the
			// last pathsAndTexts[i + 1] throw an IndexOutOfRangeException.
			for (int i = 0; i < pathsAndTexts.Length; i += 2)
			{
				// A path with braces gives several objects, and all of them get the same text.
				foreach (string path in Expand(pathsAndTexts[i]))
				{
					// The path is passed on with ":Text", and the Text component of the result
					// takes the line.
					C(at, path + ":Text").GetComponent<Text>().text = pathsAndTexts[i + 1];
				}
			}
		}

		// Pages side by side in the content, which a drag on its parent (the view, a page of 1280 wide) moves: the view's ScrollRect moves
		// it, its EventTrigger calls the panel's handlers as the drag begins and ends. Both stand at their left edge (pivot x 0), so the
		// content's x is 0 on the first page, minus a page width on the second, and so on.
		static void DragPages(RectTransform content, UnityAction begin, UnityAction end)
		{
			// The view is the content's parent, which has to be a RectTransform for the cast to
			// succeed.
			RectTransform view = (RectTransform)content.parent;
			// The chained assignment gives the view and the content the same size of 1280 by 720.
			view.sizeDelta = content.sizeDelta = new Vector2(1280f, 720f);
			view.pivot = content.pivot = new Vector2(0f, 0.5f);
			// The ScrollRect sits on the view and moves the content assigned to it.
			view.gameObject.AddComponent<ScrollRect>().content = content;
			EventTrigger trigger = view.gameObject.AddComponent<EventTrigger>();
			// The begin and end handlers are paired with their event types, which adds two entries
			// to the trigger.
			foreach ((EventTriggerType id, UnityAction call) in new[] { (EventTriggerType.BeginDrag, begin), (EventTriggerType.EndDrag, end) })
			{
				EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
				entry.callback.AddListener(call);
				trigger.triggers.Add(entry);
			}
		}

		// The Leo icon template: its popup's texts and bar in its panelContainer.
		static void LeoIconSample(Component leo)
		{
			// The Leo template's LeoPrepare child carries an Animator and a CanvasGroup, and both
			// of its containers have CanvasGroups.
			C(leo, "LeoPrepare:Animator,CanvasGroup", "{panelContainer,iconContainer}:CanvasGroup");
			Link(leo, "panelContent", "panelContainer/panelContent");
			foreach (string f in new[] { "panelTitle", "panelText", "panelImage", "panelBarObj" })
			{
				Link(leo, f, "panelContainer/panelContent/" + f);
			}
			// The progress bar sits one level below panelBarObj.
			Link(leo, "panelBarProgress", "panelContainer/panelContent/panelBarObj/panelBarProgress");
		}

		// The ability icon and line templates the ability maps instantiate.
		static void AbilitySamples(Component p)
		{
			// The ability icon template is a Button, with an icon CanvasGroup and a combo
			// Animation.
			Component icon = Link(p, "PrefabIcon", "Samples!/AbilityIcon:Button");
			C(icon, "iconImg:CanvasGroup", "comboObj:Animation");
			// The handler pair has no child path before the '=', only the method OnClick.
			Wire(icon, "=OnClick");
			// The line template has three lines, line1 to line3, and each has a CanvasGroup.
			C(Link(p, "PrefabLine", "Samples!/AbilityLine"), "line{1-3}:CanvasGroup");
		}
	}
}

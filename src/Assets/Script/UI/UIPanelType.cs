/*
 * Identifies each UI panel, split by comments into general screens and in-game screens, with None
 * at 0 and Max last. Values are implicit, so Max equals 49, one past PopUp_MessageBoxBlue.
 * Inserting a member mid-list renumbers every member after it. Unity stores enum fields such as
 * UIPanelInfo.type as integers, so serialized data would then point at different panels.
 */
namespace Assets.Script.UI
{
    public enum UIPanelType
    {
        None,

        /*
		 * general
		 */
        Start_Menu,
        Start_News,
        Setting_Menu,
        PopUp_MessageBox,
        PopUp_Description,
        PopUp_Difficulty,
        PopUp_Scenario_Select,
        Start_Region,
        Loading_Page,
        Ingame_loading,
        User_Manual,
        Disaster_Precast,
        RedPlanetShop,
        Dynamic_Update,
        SocialShare,
        AskQuit,

        /*
		 * general in game
		 */
        InGame_HUD,
        InGame_NewsHint,
        InGame_NewsSmall,
        InGame_Ability,
        InGame_Info,
        InGame_Leo,
        InGame_ResultPopup,
        InGame_DisasterInfo,
        InGame_Overview,
        InGame_SourceBillboard,
        InGame_Settings,
        InGame_Tutorial,
        InGame_ShowTime,
        InGame_TutorialHint,
        InGame_TutorialObject,
        InGame_Rating,
        AskQuality,
        Skill_Map,
        DisasterPowerSelect,
        SlotReward,
        InGame_Facility,
        Hud_Scenario6,
        AskTravel,
        Survivor,
        Event,
        Objective,
        Inventory,
        ExploreSelect,
        Jeep,
        MakeChoice,
        EventResult,
        PopUp_MessageBoxBlue,
        Max,
    }
}

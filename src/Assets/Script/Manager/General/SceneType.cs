/*
 * Scene stages where each scenario is one above its EScenarioType value: SCENARIO3 is 4 here and 3
 * there. LOADING sits apart at 255, and START is another name for TITLE_SCREEN.
 */
namespace Assets.Script.Manager.General
{
    /// <summary>
    /// 遊戲目前場景的階段設定
    /// </summary>
    public enum ESceneType
    {
        TITLE_SCREEN = 0,
        TUTORIAL,
        SCENARIO1,
        SCENARIO2,
        SCENARIO3,
        SCENARIO4,
        SCENARIO5,
        SCENARIO6,
        SCENARIO7,
        LOADING = 255,
        NONE = -1,
        START = TITLE_SCREEN,
    };
}

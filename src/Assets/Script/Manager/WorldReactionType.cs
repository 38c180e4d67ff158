/*
 * World reaction kinds coded in hundreds from 100 to 700, with NONE at 0 and SUM at 800, one step
 * past the last.
 */
namespace Assets.Script.Manager
{
    public enum WorldReactionType
    {
        NONE = 0,
        COP_VOTE = 100,
        GOVERNMENT_ACTION = 200,
        REGION_REQUIREMENT = 300,
        MODIFIED_SECRETLY = 400,//世界輿論挑戰
        MODIFIED_ABOVE_BOARD = 500,//世界財團挑戰
        BUILD_SHELTER = 600,//改善避難所   
		COP_SCENARIO3 = 700,//COP_SCENARIO3
        SUM = 800
    }
}

namespace Assets.Script.Manager
{
    public enum Leo_Follower_Type
    {
        NONE = 0,
        CARBON_FOLLOWER,//低碳亦低輿論的市民
        CARBON_FOLLOWER_CORRUPTED,//低碳卻高輿論的市民
        AWARENESS_FOLLOWER,//低輿論卻高碳的市民
        AWARENESS_FOLLOWER_CORRUPTED,//低輿論亦低碳的市民
        CCS_FOLLOWER,//高CCS的市民
        CCS_FOLLOWER_CORRUPTED,//低CCS的市民
        SPECIAL_FOLLOWER,//特殊市民(加分項)
        SPECIAL_FOLLOWER_CORRUPTED,//特殊市民(減分項)
        SUM
    }
}

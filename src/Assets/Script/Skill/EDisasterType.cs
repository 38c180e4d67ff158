namespace Assets.Script.Skill
{
    public enum EDisasterType
    {
        NONE,           //無
        HURRICANE,      //颶風
        TSUNAMI,        //海嘯
        FAMINE,	        //饑荒
        RIOT,	        //暴亂
        EXTREMEHOT,     //極熱
        HOTAIR,	        //熱浪
        WAR,            //戰爭
        FLOOD,	        //洪水
        WILDFIRE,       //野火
        SANDSTORM,      //沙塵暴
        PESTILENCE,	    //疫災
        DROUGHT,        //乾旱
        DEBRISFLOW,     //土石流
        SEALEVELRISING, // 全球暖化 - 海平面上升
        SUM
    }
}

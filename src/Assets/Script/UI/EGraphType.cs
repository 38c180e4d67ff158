namespace Assets.Script.UI
{
    public enum EGraphType
    {
        NONE,
        CITY_NUMBERS,               //市民人數
        POPULATIONS,                //人口數
        CCP_PROGRESS,               //市民滿意度
        AWARENESS,                  //市民輿論
        RESEARCH,                   //研究經費
        TEMPERATUE_INCREASE,        //溫度增幅
        CARBON_EMISSION,            //碳排放
        CURRENCY,                   //貨幣
    }
}

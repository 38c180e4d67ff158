namespace Assets.Script.Manager
{
    public enum WorldReactionModifiedType
    {
        TOTAL_PROFIT = 0,   // 全部產出
        ABILITY_PROFIT,     // 單一能力產出
        ABILITY_PRICE,      // 單一能力進價
        ABILITY_CARBON,     // 單一能力碳
        ABILITY_AWARENESS,  // 單一能力輿論
        ABILITY_PROFIT_PRECENT, //增加百分比產出
        ABILITY_PRICE_PRECENT,  //增加百分比進價
        GLOBAL_RESEARCH_BUDGET, //全球研究經費
        BUILD_SHELTER_NUMBER, //避難所數量
        REDUCE_REGION_INCREASE, //區數量增加
        REDUCE_GLOBAL_CARBON, //全球碳汙染降低
    }
}

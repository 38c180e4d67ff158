namespace Assets.Script.Data
{
    public enum SkillType
    {
        NONE = 0,
        PRODUCT = 1,  // 產能效果
        IMPORT_EXPORT = 2,  // 進出口效果
        RUMOR_AWARENESS = 3,  // 醞釀媒體輿論
        RUMOR_LEO = 4,  // 醞釀LEO的力量
        AWARENESS_PREVENT_RISE = 5,  // 輿論阻止污染率提升
        AWARENESS_PREVENT_DISASTER = 6,  // 輿論防止災害
        AWARENESS_REDUCE = 7,  // 輿論降低
        SHELTER_MODIFY = 8,  // 救災效率
        EVOLUTION = 9,  // unlocked once one of its UnlockConditions is learnt
        UNLOCK_KEYBLOCK = 11,  //解鎖關鍵方塊
		SECONDARY_DISASTER = 12,  // 次生災害
        COMMON_DISASTER = 13,  // 一般災害
        WAR = 14,  // 戰爭
        RUMOR_SLOWDOWN_LEO = 20,  // 醞釀LEO的阻力
    }

    public enum SpecialAffectType
    {
        NONE = 0,
        REDUCE_LEO_INFLUENCE = 1,                    //降低LEO抵達率
        INCREASE_POLLUTION_LITHALITY = 2,            //提高污染嚴重度
        REDUCE_REGION_CLEAN_SPEED = 3,               //減少地區淨化新增速率
        REDUCE_AWARENESS_VALUE_POLLUTION = 4,        //地區負面輿論對CCS要求值的增減值(污染)
        REDUCE_AWARENESS_VALUE_DISASTER = 5,
    }
}

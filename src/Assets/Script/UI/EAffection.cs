namespace Assets.Script.UI
{
    public enum EAffection
    {
        //基本能力影響definition
        BEGIN_COMMON     = 100,
        AWARENESS        = 101,  //輿論
        CARBON           = 102,  //碳
        CCS              = 103,  //碳防護盾
        DAMAGE           = 104,  //破壞
        DURATION         = 105,  //持續時間

        /*
		 * 一般災難人物脈絡：
		 * 增產Effect（害怕）
		 * 避災Effect（犧牲）
		 * 分擔之債（濫情）
		 * 惜地如金（不情願）
		 * 金錢報償（殺了人）
		 */

        /*
         * S2觸發災難人物脈絡：
         * 災難代幣自填充（害怕）
         * 持有災難代幣（犧牲）
         */

        ////專屬災難effect
        BEGIN_SPECIAL              = 200,       //以下是特有能力 101 (下一階災難代幣自動回充
        //200 剩下的回合可施放次數 Action Times cooldown
        AUTO_CHARGE_TOKEN  = 201,               //自動回充
        CARBON_BUBBLE_INCREASE = 202,           //碳泡泡
        UNLOCK_WAR         = 203,               //解鎖戰爭
        REMOVE_WAR_COST    = 204,               //移除戰爭代價
        MODIFY_WAR_TRIGGER = 205,               //修改戰爭觸發
        DESTROY_CITY_RETRIEVE   = 206,          //摧毀城市回收
        PESTILENCE_SPREAD_OUT_REGION = 207,     //瘟疫可擴散至鄰近地區
        COOL_DOWN_TIME     = 208,               //總施放間隔

        // the names SkillMapManager reads them by
        TOKENRECOVERYPHASE3    = AUTO_CHARGE_TOKEN,
        CARBONBUBBLE           = CARBON_BUBBLE_INCREASE,
        WARUNLOCK              = UNLOCK_WAR,
        WARCOSTCLEAN           = REMOVE_WAR_COST,
        WARDISASTERMODIFY      = MODIFY_WAR_TRIGGER,
        TOKENRETRIEVEPROB      = DESTROY_CITY_RETRIEVE,
        CAN_SPREAD_TO_NEIGHBOR = PESTILENCE_SPREAD_OUT_REGION,
        COOLDOWNTIME           = COOL_DOWN_TIME,
    }
}

namespace Assets.Script.Data
{
    public enum LeoState
    {
        NONE = 0,           //無狀態
        WORK = 1,           //正常執行
        NOT_WORK = 2,       //停止執行(存活)
        AGAINST = 3,        //抵制玩家(依然碎念)
        DRIVE_AWAY = 4,     //驅逐玩家(依然碎念)
        DISABLE = 5,        //消失(被玩家驅逐)
        HIDE = NONE,        //not on the map (ActiveState 0)
    }
}

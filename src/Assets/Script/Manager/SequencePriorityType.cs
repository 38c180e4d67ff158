namespace Assets.Script.Manager
{
    /// <summary>
    /// 播放Sequence的優先度，分為三種，分別為：
    /// 1. 絕對強制要播的，例如初次觸發某高轉折點
    /// 2. 強制播放，但是如果玩家點選怕跳過
    /// 3. 被動觸發，有特定條件會播放，若沒有條件則不播放
    /// </summary>
    public enum SequencePriorityType
    {
        MUST_SHOW = 1,
        HIGH,
        LOW
    };
}

namespace Assets.Script.Manager
{
    /// <summary>
    /// 對於遊戲中Object, 設掛該Object上的Tag
    /// 並透過Tag來指定要Enable / Disable / Pause / 等等動作
    /// </summary>
    public enum EObjectTag
    {
        TAG_ANIMATION,
        TAG_ANIMATOR,
        TAG_PARTICLE,
    }
}

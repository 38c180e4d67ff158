namespace Assets.Script.UI
{
    /// <summary>
    /// UI Time的控制
    /// </summary>
    public enum UITimeType
    {
        Normal,
        StartGame,
        StopGame,
        EndGame,
        Keep,
    }
}

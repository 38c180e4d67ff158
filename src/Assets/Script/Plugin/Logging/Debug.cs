namespace Assets.Script.Plugin.Logging
{
	/// <summary>
	/// The game's own log front (WinLoseManager logs through it); hands on to the engine's log.
	/// </summary>
	public static class Debug
	{
		public static void LogFormat(string format, params object[] args)
		{
			UnityEngine.Debug.LogFormat(format, args);
		}
	}
}

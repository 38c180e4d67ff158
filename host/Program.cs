using System;

namespace Host
{
	/// <summary>
	/// `dotnet run --project host`: starts the game and reads the player's commands, one a line:
	/// click &lt;Component&gt;[@&lt;object&gt;] &lt;method&gt; [args] | drag &lt;object&gt; &lt;dx&gt; &lt;dy&gt; | key &lt;KeyCode&gt; | wait &lt;seconds&gt; | frames &lt;n&gt; | show | quit.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			// CW_UPDATE_SERVE=<folder>: the update server stand-in serves that folder at the updater's address.
			string serve = Environment.GetEnvironmentVariable("CW_UPDATE_SERVE");
			using UpdateServer.FolderServer server = serve == null ? null
				: new UpdateServer.FolderServer(serve, Environment.GetEnvironmentVariable("CW_UPDATE_ADDRESS") ?? HostGame.UpdateAddress);
			HostGame game = new HostGame();
			game.Start();
			string line;
			while (!game.HasQuit && (line = Console.ReadLine()) != null)
			{
				if (!game.Execute(line))
				{
					break;
				}
			}
			return 0;
		}
	}
}

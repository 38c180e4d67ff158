using System;

namespace Host
{
	/// <summary>
	/// `dotnet run --project host`: starts the game and reads the player's commands, one a line:
	/// click &lt;Component&gt;[@&lt;object&gt;] &lt;method&gt; [args] | wait &lt;seconds&gt; | frames &lt;n&gt; | show | quit.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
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

using System;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Starts the game the way the host does, on a persistent folder of its own (fresh unless given),
	/// and drives it with the host's commands (after the whole start sequence, or its first seconds); what the game logs is kept in <see cref="Log"/>.
	/// </summary>
	public sealed class TestGame : IDisposable
	{
		public readonly string Folder;
		public readonly HostGame Host;
		public readonly StringWriter Log = new StringWriter();
		readonly bool m_ownFolder;
		/// <summary>
		/// Taken at construction, before the log is swapped in; Restart and Dispose put it back.
		/// </summary>
		readonly TextWriter m_console = Console.Out;

		public TestGame(string folder = null, float bootSeconds = HostGame.BootSeconds)
		{
			m_ownFolder = folder == null;
			Folder = folder ?? Path.Combine(Path.GetTempPath(), "cw-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			// Set before the host starts, so the game saves to and reads from this folder.
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Folder);
			// Redirected before the host starts, so the boot is logged too.
			Console.SetOut(Log);
			Host = new HostGame(Log);
			Host.Start(bootSeconds);
		}

		/// <summary>
		/// A player past the tutorial (these difficulties of the scenario passed; by default those below the one chosen) goes from the
		/// title through scenario select, difficulty and power select into a new game, at its start news.
		/// </summary>
		public static TestGame NewGame(GameDifficulty difficulty = GameDifficulty.EASY, TestGame game = null, EScenarioType scenario = EScenarioType.SCENARIO1, params GameDifficulty[] passed)
		{
			game = game ?? new TestGame();
			ScenarioManager.Instance.IsTutorialFinished = true;
			// With no passed difficulties, every value from 1 up to one below the chosen one
			// passes: a difficulty of value 3 passes 1 and 2. A chosen value of 0 makes the count
			// -1, and Range throws.
			ScenarioManager.Instance.ScenarioPassRecord[scenario] = passed.Length > 0 ? passed.ToList() : Enumerable.Range(1, (int)difficulty - 1).Cast<GameDifficulty>().ToList();
			return game.Run("click Panel_StartMenu OnClickStart", "click Panel_ScenarioSelect OnClickScenario " + (int)scenario, "click Panel_DifficultySelect OnClickDifficuLty " + difficulty,
				"click Panel_DisasterPowerSelect OnClickPlayButton", "wait 8");
		}

		/// <summary>The same, the start news read: the game runs.</summary>
		public static TestGame Playing(GameDifficulty difficulty = GameDifficulty.EASY, TestGame game = null, EScenarioType scenario = EScenarioType.SCENARIO1, params GameDifficulty[] passed)
		{
			return NewGame(difficulty, game, scenario, passed).Run("click Panel_StartNews OnClickNewsButtonOk", "click Panel_StartNews OnClickNewsButtonOk");
		}

		/// <summary>Runs the host's commands, one a line.</summary>
		public TestGame Run(params string[] commands)
		{
			foreach (string command in commands)
			{
				Host.Execute(command);
			}
			return this;
		}

		/// <summary>
		/// Plays on, 15 frames a step (at most that many steps), until done, answering the news popup that stops the time (not a scripted
		/// one, which shows no button: a frame passes, popup or not); what `show` prints after each step's frames goes to seen, where given.
		/// </summary>
		public TestGame PlayUntil(Func<bool> done, int steps = 400, StringBuilder seen = null)
		{
			for (int i = 0; i < steps && !done(); i++)
			{
				Run("frames 15");
				seen?.Append(Show());
				// The sequence has stopped, and a news popup is taken as the cause.
				if (!WorldManager.Instance.IsSequenceStart)
				{
					Panel_NewsHint hint = UnityEngine.Object.FindObjectOfType<Panel_NewsHint>();
					// When there is no button to click, one frame is run instead.
					Run(hint != null ? "click " + hint.GetType().Name + " OnClickOk" : "frames 1");
				}
			}
			// Fails the test when the steps ran out first.
			Assert.True(done());
			return this;
		}

		/// <summary>The active component of that type (on the object of that name, where given).</summary>
		public T Get<T>(string objectName = null) where T : Component
		{
			return (T)HostGame.FindComponent(typeof(T).Name, objectName);
		}

		public string Show()
		{
			return HostGame.Show();
		}

		/// <summary>The same player's folder, started anew (a restart of the host).</summary>
		public TestGame Restart()
		{
			// Put back first, or the new game would take this one's log as its console.
			Console.SetOut(m_console);
			// Given the folder, the new game does not own it and leaves it; this one deletes it
			// when disposed.
			return new TestGame(Folder);
		}

		public void Dispose()
		{
			Console.SetOut(m_console);
			EngineLoop.Reset();
			if (m_ownFolder)
			{
				// A folder still in use is left behind rather than failing the test.
				try { Directory.Delete(Folder, true); } catch (IOException) { }
			}
		}
	}
}

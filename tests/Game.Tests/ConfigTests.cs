/*
 * Checks that a fresh TestGame has loaded the loading-tip table from the bundled config CSV,
 * matching each data row by type and key.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.Plugin.Utilities;
using Xunit;

namespace Game.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void StartLoadsTheProfileTablesFromConfigBundle()
		{
			using TestGame game = new TestGame();

			// The game's start opened config.ab and its loaders read loading_tip.csv through CsvReaderAdapter.
			string[] rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "StreamingAssets/config.ab/Common/CsvConfig/loading_tip.csv"))
				.Skip(1).Where(l => l.Length > 0).ToArray();
			// AllData holds items grouped by key, so flattening the groups gives one item per
			// loaded row, and equal counts show no row was dropped or doubled.
			var loaded = Singleton<LoadingTipConfig>.Instance.AllData.SelectMany(pair => pair.Value).ToArray();
			Assert.Equal(rows.Length, loaded.Length);
			foreach (string row in rows)
			{
				// Column 0 is parsed as the type passed to GetList; column 1 must appear as some
				// item's Loc.
				string[] cells = row.Split(',');
				Assert.Contains(Singleton<LoadingTipConfig>.Instance.GetList(int.Parse(cells[0])), item => item.Loc == cells[1]);
			}
		}
	}
}

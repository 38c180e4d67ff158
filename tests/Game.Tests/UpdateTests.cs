/*
 * Tests the data update check at start: each test writes a metaInfo.txt and a packed
 * config.ab.lzma into a served folder, points the game at it through the CW_UPDATE_ADDRESS
 * variable, then starts a TestGame on its own player folder. The checks cover the prompt, the
 * title's version and red-planet count, and the files left behind. The constructor and Dispose
 * bracket each test with a fresh temp folder, server and variable, all removed afterwards. Tables
 * builds the bytes a package should decode to, and Serve packs them and records their MD5.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Assets.Script.UI;
using SharpCompress.Compressors.LZMA;
using UpdateServer;
using Xunit;

namespace Game.Tests
{
	// J01: the start's data update check against the update server stand-in on a free port.
	public sealed class UpdateTests : IDisposable
	{
		/// <summary>
		/// The log line expected when the game opens the store page.
		/// </summary>
		const string Store = "[Application.OpenURL] http://play.google.com/store/apps/details?id=com.studio.carbonwarfare";
		/// <summary>
		/// A fresh folder per test instance keeps tests from sharing files.
		/// </summary>
		readonly string m_dir = Path.Combine(Path.GetTempPath(), "cw-update-" + Guid.NewGuid().ToString("N"));
		readonly string m_address;
		readonly FolderServer m_server;

		public UpdateTests()
		{
			Directory.CreateDirectory(Path.Combine(m_dir, "serve"));
			Directory.CreateDirectory(Player);
			m_address = "http://127.0.0.1:" + FreePort() + "/live/android";
			m_server = new FolderServer(Path.Combine(m_dir, "serve"), m_address);
			// Set before any TestGame is created so the game's update check reads this address;
			// Dispose clears it again.
			Environment.SetEnvironmentVariable("CW_UPDATE_ADDRESS", m_address);
		}

		public void Dispose()
		{
			m_server.Dispose();
			Environment.SetEnvironmentVariable("CW_UPDATE_ADDRESS", null);
			Directory.Delete(m_dir, true);
		}

		string Player { get { return Path.Combine(m_dir, "player"); } }

		static int FreePort()
		{
			// Binding to port 0 lets the system pick a free port, which is read and released for
			// the server to take.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		// The shipped tables zipped, a new player's red planets (global_value.csv "rp") changed: what a packed config.ab decodes to.
		static byte[] Tables(int rp)
		{
			// The unpacked shipped tables copied next to the test binary.
			string root = Path.Combine(AppContext.BaseDirectory, "StreamingAssets/config.ab");
			MemoryStream m = new MemoryStream();
			// leaveOpen keeps m usable after the archive is disposed, and ToArray runs after the
			// using block so the zip is complete.
			using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
			{
				foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					using StreamWriter w = new StreamWriter(zip.CreateEntry(Path.GetRelativePath(root, f)).Open());
					// Swaps the shipped "rp,10" for the given count, e.g. Tables(25) writes
					// "rp,25", which the title then shows as RPNumber: 25.
					w.Write(File.ReadAllText(f).Replace("rp,10", "rp," + rp));
				}
			}
			return m.ToArray();
		}

		// Serves metaInfo.txt of that version and the tables packed as DynamicUpdater reads them (5 property bytes, 8-byte length, LZMA data).
		void Serve(string version, byte[] tables, string md5 = null)
		{
			MemoryStream body = new MemoryStream();
			byte[] props;
			using (LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(), false, body))
			{
				// The encoder's property bytes are taken to be written ahead of the data.
				props = lzma.Properties;
				lzma.Write(tables, 0, tables.Length);
			}
			// Written as the property bytes, the uncompressed length as a long, then the
			// compressed body, read after the encoder is disposed and its data written out.
			File.WriteAllBytes(Path.Combine(m_dir, "serve/config.ab.lzma"), props.Concat(BitConverter.GetBytes((long)tables.Length)).Concat(body.ToArray()).ToArray());
			// The MD5 is of the uncompressed zip unless a test passes its own.
			md5 ??= Convert.ToHexStringLower(MD5.HashData(tables));
			// PkgSize is shown verbatim in the download prompt.
			File.WriteAllText(Path.Combine(m_dir, "serve/metaInfo.txt"), "{\"Version\":\"" + version + "\",\"PkgSize\":\"13 KB\",\"FileList\":[{\"FileUrl\":\""
				+ m_address + "/config.ab.lzma\",\"FileMD5\":\"" + md5 + "\"}]}");
		}

		string Read(string file)
		{
			return File.ReadAllText(Path.Combine(Player, file));
		}

		[Fact]
		public void NewerDataIsDownloadedAndTheTitleReadsIt()
		{
			byte[] tables = Tables(25);
			Serve("1.0.0.1", tables);
			using TestGame game = new TestGame(Player);
			Assert.Contains("FileSize: An update of 13 KB is available. Download it now?", game.Show());

			game.Run("click Panel_DynamicUpdate OnClickConfirm", "wait 8");
			Assert.Contains("VersionText: Version 1.0.0.1\n  RPNumber: 25", game.Show());
			Assert.Equal("1.0.0.1", Read("version.txt"));
			// The stored config.ab is byte-for-byte the zip that was served.
			Assert.Equal(tables, File.ReadAllBytes(Path.Combine(Player, "config.ab")));
		}

		[Fact]
		public void CancelGoesOnWithTheShippedData()
		{
			Serve("1.0.0.1", Tables(25));
			using TestGame game = new TestGame(Player);
			game.Run("click Panel_DynamicUpdate OnClickCancel", "wait 8");
			Assert.Contains("VersionText: Version 1.0.0.0\n  RPNumber: 10", game.Show());
			Assert.Equal("1.0.0.0", Read("version.txt"));
			// Cancel leaves no downloaded tables in the player folder.
			Assert.False(File.Exists(Path.Combine(Player, "config.ab")));
		}

		// A player who has the 1.0.0.1 data: a 1.0.0.2 package whose MD5 does not match is dropped, the old data stays.
		[Fact]
		public void WrongMd5KeepsTheOldData()
		{
			byte[] old = Tables(25);
			File.WriteAllBytes(Path.Combine(Player, "config.ab"), old);
			File.WriteAllText(Path.Combine(Player, "version.txt"), "1.0.0.1");
			// The MD5 given does not match the package, so the download must be rejected.
			Serve("1.0.0.2", Tables(40), "0123456789abcdef0123456789abcdef");
			using TestGame game = new TestGame(Player);
			game.Run("click Panel_DynamicUpdate OnClickConfirm", "wait 1");
			Assert.Contains("AskRetry: The update failed. Try again?", game.Show());

			game.Run("click Panel_DynamicUpdate OnClickCancel", "wait 8");
			Assert.Contains("VersionText: Version 1.0.0.1\n  RPNumber: 25", game.Show());
			Assert.Equal(old, File.ReadAllBytes(Path.Combine(Player, "config.ab")));
			// Only these three files remain, so nothing from the failed download is left.
			Assert.Equal(new[] { "config.ab", "scenario.save", "version.txt" }, Directory.GetFiles(Player).Select(Path.GetFileName).Order());
		}

		[Fact]
		public void NewerAppVersionOpensTheStore()
		{
			// A change in the second version part asks for an app update rather than a data
			// update.
			Serve("1.1.0.0", Tables(25));
			using TestGame game = new TestGame(Player);
			Assert.Contains("AskAppUpdate: A new version of the game is available on Google Play. Update now?", game.Show());

			game.Run("click Panel_DynamicUpdate OnClickConfirm", "wait 8");
			Assert.Contains(Store, game.Log.ToString());
			// The tables stay the shipped ones, with the count of 10.
			Assert.Contains("RPNumber: 10", game.Show());
		}

		// No prompt, the title with the shipped data: same version, no metaInfo.txt (404), not JSON, a server that never answers (the 5 s time-out).
		[Theory]
		[InlineData("{\"Version\":\"1.0.0.0\"}")]
		[InlineData(null)]
		[InlineData("<html>")]
		[InlineData("silent")]
		public void NoNewerVersionGoesOnToTheTitle(string metaInfo)
		{
			using TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			// The listener accepts connections but never answers, and the game is pointed at it.
			if (metaInfo == "silent")
			{
				silent.Start();
				Environment.SetEnvironmentVariable("CW_UPDATE_ADDRESS", "http://" + silent.LocalEndpoint + "/live/android");
			}
			else if (metaInfo != null)
			{
				// With null no metaInfo.txt is written, so the server returns 404.
				File.WriteAllText(Path.Combine(m_dir, "serve/metaInfo.txt"), metaInfo);
			}
			using TestGame game = new TestGame(Player);
			// Six seconds outlast the 5 s time-out of the silent case.
			game.Run("wait 6");
			Assert.Contains("[Start_Menu] Panel_StartMenu\n  VersionText: Version 1.0.0.0\n  RPNumber: 10", game.Show());
		}
	}
}

/*
 * These tests drive a GameSession against its stub server: log in, pick and enter a server, and
 * check what the client downloads into its data folder and which requests it makes. Restart,
 * LogRequests and Read let one test start the client several times on the same folder. Call
 * LogRequests before each Restart to give the server a fresh StringWriter, then call Read to take
 * that phase's requests. The last test gives ResMgr.UnzipData an in-memory zip and needs no
 * session.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Picking a server and entering it; downloading and loading the data and bundles.</summary>
	public class UpdateTests
	{
		/// <summary>
		/// Resolves a name under the session's client data folder, the same folder Restart passes
		/// with --data.
		/// </summary>
		static string Client(GameSession game, string file)
		{
			return Path.Combine(game.dataDir, "client", file);
		}

		/// <summary>
		/// Starts the program again on the same data folder and logs in with the saved account and
		/// its password typed again.
		/// </summary>
		static void Restart(GameSession game)
		{
			GameLoop.Reset();
			Program.Start(new[] { "--server", game.server.BaseUrl, "--data", Path.Combine(game.dataDir, "client") });
			// Waiting for the name field to show the saved account proves the restarted client
			// read it from the data folder, so only the password has to be typed.
			game.WaitFor("inputName  input \"player1\"");
			game.Do("type Dlg/DlgLogin/inputPass secret1");
			game.Do("click Dlg/DlgLogin/btnLogin");
		}

		/// <summary>What the server logs (each web request) from now on.</summary>
		static StringWriter LogRequests(GameSession game)
		{
			StringWriter log = new StringWriter();
			// Requests logged before this call are not in the new writer, so each phase of a test
			// sees only its own requests.
			game.server.Output = log;
			return log;
		}

		static string Read(GameSession game, StringWriter log)
		{
			// Taking the text under a lock on game.server gives one consistent snapshot; ToString
			// returns a new string, so later writes do not change the result.
			lock (game.server)
			{
				return log.ToString();
			}
		}

		[Fact]
		public void PickedServerIsKeptAndEntered()
		{
			using (GameSession game = new GameSession())
			{
				LoginTests.MakeAccount(game, "player1", "secret1");
				LoginTests.Login(game, "player1", "secret1");
				Assert.Contains("labServer  label \"1服\"", game.WaitFor("labServer  label"));
				game.Do("click Dlg/DlgEnterGame/btnServer");
				string screen = game.WaitFor("Dlg/DlgServerList");
				Assert.Contains("labText  label \"2服\"", screen);
				Assert.Contains("labText  label \"1服\"", screen);
				game.Do("wait 0.1");
				game.Do("click Dlg/DlgServerList/listChannel/ChannelItem(Clone)");    // the first item: 2服
				screen = game.WaitFor("labServer  label");
				Assert.Contains("labServer  label \"2服\"", screen);
				Assert.DoesNotContain("Dlg/DlgServerList", screen);
				// sel_server holds 2 after the pick, and the enter request later sends it as
				// user_server=2.
				Assert.Equal(2, UserBaseInfo.instance.sel_server);

				StringWriter log = LogRequests(game);
				game.Do("click Dlg/DlgEnterGame/btnEnter");
				// Polls up to 500 times, waiting briefly for EnterGame each time and stepping the
				// game loop in between so the client can finish entering and open its link; the
				// next assertion, with a zero wait, fails if the loop only ran out.
				for (int i = 0; i < 500 && game.server.WaitForPacket("EnterGame", 20) == null; i++)
				{
					GameLoop.Step();
				}
				Assert.NotNull(game.server.WaitForPacket("EnterGame", 0));
				Assert.Contains("/enter_game.php user_serial=10001&user_token=", Read(game, log));
				Assert.Contains("&user_server=2", Read(game, log));
				// channelService is the host and port the client was told to connect to, which
				// must be the stub server's TCP port on loopback.
				Assert.Equal("127.0.0.1:" + game.server.TcpPort, UserBaseInfo.instance.channelService);
			}
		}

		[Fact]
		public void FreshClientDownloadsDataAndBundlesThenLoadsEveryTable()
		{
			using (GameSession game = new GameSession())
			{
				LoginTests.MakeAccount(game, "player1", "secret1");
				LoginTests.Login(game, "player1", "secret1");
				// The bar reaching 1.00 marks the end of the downloads, before the enter screen
				// shows.
				Assert.Contains("bar 1.00", game.WaitFor("bar 1.00"));
				Assert.Contains("Dlg/DlgEnterGame", game.WaitFor("Dlg/DlgEnterGame"));
				// The version files on disk must equal the server's versions; the next test shows
				// that a start with matching versions fetches nothing.
				Assert.Equal(game.server.DataVer, File.ReadAllText(Client(game, "ver_data.txt")));
				Assert.Equal(game.server.ResVer, File.ReadAllText(Client(game, "ver_res.txt")));
				Assert.True(File.Exists(Client(game, "static_table/jingling.json")));
				Assert.True(File.Exists(Client(game, "mapdata/10201_md.txt")));
				foreach (string bundle in new[] { "win", "nametag", "bubble" })
				{
					// Each bundle saved by the client must have the same text as the server's
					// copy.
					Assert.Equal(File.ReadAllText(Path.Combine(game.server.RootDir, "gamedata", "bundles", bundle)), File.ReadAllText(Client(game, bundle)));
				}
				// Non-null atlases show the nametag and bubble bundles were loaded, not just
				// saved.
				Assert.NotNull(ResMgr.atlasNameTag);
				Assert.NotNull(ResMgr.atlasBubble);
			}
		}

		[Fact]
		public void OnlyWhatTheServerChangedIsDownloadedAgain()
		{
			using (GameSession game = new GameSession())
			{
				LoginTests.MakeAccount(game, "player1", "secret1");
				LoginTests.Login(game, "player1", "secret1");
				game.WaitFor("Dlg/DlgEnterGame");

				// same versions: nothing is fetched, the data on disk loads
				StringWriter log = LogRequests(game);
				Restart(game);
				Assert.Contains("Dlg/DlgEnterGame", game.WaitFor("Dlg/DlgEnterGame"));
				// "http /res/" is how the server logs resource requests; with unchanged versions
				// none may appear.
				Assert.DoesNotContain("http /res/", Read(game, log));

				// new data version: only the data zip
				game.server.DataVer = "20990101";
				log = LogRequests(game);
				Restart(game);
				game.WaitFor("Dlg/DlgEnterGame");
				string requests = Read(game, log);
				Assert.Contains("/gamedata20990101.zip", requests);
				// No filelist.json shows the resource side was left alone when only the data
				// version changed.
				Assert.DoesNotContain("filelist.json", requests);
				Assert.Equal("20990101", File.ReadAllText(Client(game, "ver_data.txt")));

				// new resource version with the same bundles: the list, and no bundle whose md5 is unchanged
				game.server.ResVer = "20990102";
				log = LogRequests(game);
				Restart(game);
				Assert.Contains("Dlg/DlgEnterGame", game.WaitFor("Dlg/DlgEnterGame"));
				requests = Read(game, log);
				Assert.Contains("/res/20990102/win/filelist.json", requests);
				// With unchanged md5s only the file list is fetched: no bundle path and no data
				// zip appear in the log.
				Assert.DoesNotContain("/win/win", requests);
				Assert.DoesNotContain("/win/nametag", requests);
				Assert.DoesNotContain("/gamedata", requests);
				Assert.Equal("20990102", File.ReadAllText(Client(game, "ver_res.txt")));
			}
		}

		[Fact]
		public void DataZipUnpacksInLowerCaseAndNothingOutsideTheFolder()
		{
			// A fresh folder under the temp path for each run, removed at the end.
			string dir = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
			MemoryStream ms = new MemoryStream();
			using (ZipOutputStream zip = new ZipOutputStream(ms))
			{
				// Without this, disposing the ZipOutputStream would also close the MemoryStream,
				// and it could not be rewound and read.
				zip.IsStreamOwner = false;
				// One mixed-case path to check lower-casing and one "../" path that would land
				// beside the data folder if it were followed.
				foreach (string name in new[] { "Static_Table/NPC.json", "../outside.txt" })
				{
					// Each entry holds its own name as content, so reading a file back shows which
					// entry made it.
					byte[] bytes = Encoding.UTF8.GetBytes(name);
					zip.PutNextEntry(new ZipEntry(name));
					zip.Write(bytes, 0, bytes.Length);
				}
			}
			ms.Position = 0;
			ResMgr.UnzipData(ms, Path.Combine(dir, "data"));
			// The path is lower-cased on disk while the content keeps its original case.
			Assert.Equal("Static_Table/NPC.json", File.ReadAllText(Path.Combine(dir, "data", "static_table", "npc.json")));
			// outside.txt would sit in dir, the parent of data, had the "../" entry been written.
			Assert.False(File.Exists(Path.Combine(dir, "outside.txt")));
			Directory.Delete(dir, true);
		}
	}
}

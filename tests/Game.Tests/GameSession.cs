using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// The game started as Program starts it, in a data folder of its own, against the server
	/// stand-in on free loopback ports; the test runs the frames.
	/// </summary>
	public sealed class GameSession : IDisposable
	{
		public readonly GameServer.Server server;
		public readonly string dataDir;

		// The versions and platform the program starts with: statics outlive GameLoop.Reset in the test
		// process, and each session must start from these, as a new process does (a data folder without
		// ver_data.txt/ver_res.txt; a platform picked, or set by --editor, in an earlier session).
		static readonly string startVerData = ResMgr.ver_data;
		static readonly string startVerRes = ResMgr.ver_res;
		static readonly string startPt = GameStart.pt;

		/// <param name="args">Further start arguments, such as --editor.</param>
		public GameSession(params string[] args)
		{
			GameLoop.Reset();
			ResMgr.ver_data = startVerData;
			ResMgr.ver_res = startVerRes;
			GameStart.pt = startPt;
			dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataDir);
			server = new GameServer.Server { DataDir = Path.Combine(dataDir, "server"), Output = TextWriter.Null };
			server.Start(0, 0);
			string[] start = { "--server", server.BaseUrl, "--data", Path.Combine(dataDir, "client") };
			Program.Start(start.Concat(args).ToArray());
			GameLoop.Step(2);
		}

		public string Do(string command)
		{
			string output = GameLoop.Execute(command);
			GameLoop.Step();
			return output;
		}

		/// <summary>
		/// Waits for the text, then runs two frames more so that what just appeared has started
		/// before the next click (a dialog's Start wires its buttons and makes its rows, whose own
		/// Start wires theirs); returns the screen.
		/// </summary>
		public string See(string text)
		{
			WaitFor(text);
			GameLoop.Step(2);
			return GameLoop.Tree();
		}

		/// <summary>
		/// Registers a new account, enters the game, makes a role of that name and runs frames until
		/// its map has loaded; returns the screen.
		/// </summary>
		public string EnterWorld(string roleName)
		{
			See("Dlg/DlgLogin");
			Do("click Dlg/DlgLogin/btnReg");
			See("Dlg/DlgReg");
			Do("type Dlg/DlgReg/inputName player" + Guid.NewGuid().ToString("N").Substring(0, 6));
			Do("type Dlg/DlgReg/inputPass secret1");
			Do("type Dlg/DlgReg/inputPass2 secret1");
			Do("click Dlg/DlgReg/btnReg");
			See("Dlg/DlgEnterGame");
			Do("click Dlg/DlgEnterGame/btnEnter");
			See("Dlg/DlgCreateRole");
			Do("type Dlg/DlgCreateRole/inputName " + roleName);
			Do("click Dlg/DlgCreateRole/btnOK");
			WaitFor("mainBall");
			WaitUntil(() => MapMonitor.cs != null && !MapMonitor.cs.bLoading && !GameLoop.Tree().Contains("Dlg/DlgLoadingMap"));
			return See("mainBall");
		}

		/// <summary>
		/// Runs frames, with a little real time for the web and channel work, until the screen
		/// shows the text; returns the screen. Fails the test after ten seconds.
		/// </summary>
		public string WaitFor(string text)
		{
			WaitUntil(() => GameLoop.Tree().Contains(text), "the screen to show \"" + text + "\"");
			return GameLoop.Tree();
		}

		/// <summary>
		/// Runs frames, with a little real time for the web and channel work, until the condition
		/// holds. Fails the test after ten seconds (500 frames), naming what it waited for.
		/// </summary>
		public static void WaitUntil(Func<bool> done, [CallerArgumentExpression("done")] string what = null)
		{
			for (int i = 0; !done(); i++)
			{
				if (i == 500)
				{
					Assert.Fail("Waited ten seconds in vain for " + what + "\nThe screen:\n" + GameLoop.Tree());
				}
				GameLoop.Step();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Runs frames until the game has sent a packet of that proto (since the start or the last
		/// ClearReceived); returns it. Fails the test after ten seconds.
		/// </summary>
		public string WaitForSent(string proto)
		{
			string p = null;
			WaitUntil(() => (p = server.WaitForPacket(proto, 0)) != null, "the game to send " + proto);
			return p;
		}

		public void Dispose()
		{
			GameLoop.Reset();
			server.Stop();
		}
	}
}

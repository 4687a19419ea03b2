using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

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

		// The versions the program starts with: statics outlive GameLoop.Reset in the test process,
		// and a data folder without ver_data.txt/ver_res.txt must start from these, as a new process does.
		static readonly string startVerData = ResMgr.ver_data;
		static readonly string startVerRes = ResMgr.ver_res;

		/// <param name="args">Further start arguments, such as --editor.</param>
		public GameSession(params string[] args)
		{
			GameLoop.Reset();
			ResMgr.ver_data = startVerData;
			ResMgr.ver_res = startVerRes;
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
		/// Waits for the text, then runs one frame more so that what just appeared has started (its
		/// buttons wired) before the next click; returns the screen.
		/// </summary>
		public string See(string text)
		{
			WaitFor(text);
			GameLoop.Step();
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
		/// shows the text or ten seconds have passed; returns the screen.
		/// </summary>
		public string WaitFor(string text)
		{
			WaitUntil(() => GameLoop.Tree().Contains(text));
			return GameLoop.Tree();
		}

		/// <summary>
		/// Runs frames, with a little real time for the web and channel work, until the condition
		/// holds or ten seconds have passed.
		/// </summary>
		public static void WaitUntil(Func<bool> done)
		{
			for (int i = 0; i < 500 && !done(); i++)
			{
				GameLoop.Step();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Runs frames until the game has sent a packet of that proto; returns it (null after ten
		/// seconds).
		/// </summary>
		public string WaitForSent(string proto)
		{
			string p = null;
			WaitUntil(() => (p = server.WaitForPacket(proto, 0)) != null);
			return p;
		}

		public void Dispose()
		{
			GameLoop.Reset();
			server.Stop();
		}
	}
}

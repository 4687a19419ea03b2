using System;
using System.IO;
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

		public GameSession()
		{
			GameLoop.Reset();
			ResMgr.ver_data = startVerData;
			ResMgr.ver_res = startVerRes;
			dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataDir);
			server = new GameServer.Server { DataDir = Path.Combine(dataDir, "server"), Output = TextWriter.Null };
			server.Start(0, 0);
			Program.Start(new[] { "--server", server.BaseUrl, "--data", Path.Combine(dataDir, "client") });
			GameLoop.Step(2);
		}

		public string Do(string command)
		{
			string output = GameLoop.Execute(command);
			GameLoop.Step();
			return output;
		}

		/// <summary>
		/// Runs frames, with a little real time for the web and channel work, until the screen
		/// shows the text or ten seconds have passed; returns the screen.
		/// </summary>
		public string WaitFor(string text)
		{
			string screen = GameLoop.Tree();
			for (int i = 0; i < 500 && !screen.Contains(text); i++)
			{
				GameLoop.Step();
				Thread.Sleep(20);
				screen = GameLoop.Tree();
			}
			return screen;
		}

		public void Dispose()
		{
			GameLoop.Reset();
			server.Stop();
		}
	}
}

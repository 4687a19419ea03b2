// Stand-in for the Unity engine (UnityEngine): GameLoop (stand-in extra) — runs frames and the console commands that play the game.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class GameLoop
    {
        /// Set by Application.Quit() and the `quit` command.
        public static bool quitRequested;

        /// Runs one frame: Start (for behaviours new since the last frame), Update, Invoke timers, coroutines,
        /// LateUpdate, WaitForEndOfFrame coroutines, pending web work, end-of-frame Destroy; then Time advances 1/30 s.
        public static void Step()
        {
            Input.BeginFrame();
            WebRequests.Poll();
            Engine.RunPass("Start");
            Engine.RunPass("Update");
            Invoker.Step();
            Coroutines.Step(false);
            Engine.RunPass("LateUpdate");
            Coroutines.Step(true);
            Engine.ProcessDestroyQueue();
            Time.Advance();
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// Destroys every object and clears the engine's state (time, input, coroutines, timers, quit flag).
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            quitRequested = false;
        }

        /// The screen as text: every active object, indented under its parent, with what its components show.
        public static string Tree()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Engine.Objects())
                if (go.m_transform.m_parent == null && go.inScene && go.activeSelf) TreeLine(go, 0, sb);
            return sb.ToString();
        }

        static void TreeLine(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.m_components)
            {
                if (c.m_destroyed) continue;
                string d = null;
                try { d = c.DescribeForTree(); } catch (Exception ex) { d = "(" + ex.GetType().Name + ")"; }
                if (!string.IsNullOrEmpty(d)) sb.Append("  ").Append(d);
            }
            sb.Append('\n');
            foreach (Transform t in go.m_transform.m_children)
                if (t.m_gameObject.activeSelf && !t.m_gameObject.m_destroyed) TreeLine(t.m_gameObject, depth + 1, sb);
        }

        /// Runs one console command and returns what it prints.
        public static string Execute(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line == "" || line.StartsWith("#")) return "";
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd.ToLowerInvariant())
            {
                case "tree":
                    return Tree();
                case "click":
                    {
                        GameObject go = FindTarget(rest);
                        if (go == null) return "not found: " + rest + "\n";
                        if (!TapReaches(go)) return "collider off: " + rest + "\n";
                        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                        if (go.activeInHierarchy) go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                        if (go.activeInHierarchy) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                        return "";
                    }
                case "type":
                    {
                        int s2 = rest.IndexOf(' ');
                        string path = s2 < 0 ? rest : rest.Substring(0, s2);
                        string text = s2 < 0 ? "" : rest.Substring(s2 + 1);
                        GameObject go = FindTarget(path);
                        if (go == null) return "not found: " + path + "\n";
                        go.SendMessage("OnConsoleType", text, SendMessageOptions.DontRequireReceiver);
                        return "";
                    }
                case "submit":
                    {
                        GameObject go = FindTarget(rest);
                        if (go == null) return "not found: " + rest + "\n";
                        go.SendMessage("OnConsoleSubmit", SendMessageOptions.DontRequireReceiver);
                        return "";
                    }
                case "key":
                    {
                        // Several names press the keys together, a chord such as `key LeftControl Return`.
                        foreach (string name in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        {
                            KeyCode k;
                            if (!Enum.TryParse(name, true, out k)) return "unknown key: " + name + "\n";
                            Input.Press(k);
                        }
                        return "";
                    }
                case "wait":
                    {
                        float seconds;
                        if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) return "usage: wait SECONDS\n";
                        RunRealTime(seconds, () => quitRequested);
                        return "";
                    }
                case "quit":
                    quitRequested = true;
                    return "";
                default:
                    return "unknown command: " + cmd + " (tree, click PATH, type PATH TEXT, submit PATH, key NAME..., wait SECONDS, quit)\n";
            }
        }

        /// Whether a tap reaches the object: no collider on it is switched off (one with no collider takes taps as before).
        public static bool TapReaches(GameObject go)
        {
            Collider col = go.GetComponent<Collider>();
            Collider2D col2 = go.GetComponent<Collider2D>();
            return (col == null || col.enabled) && (col2 == null || col2.enabled);
        }

        static GameObject FindTarget(string path)
        {
            if (path == "") return null;
            return Engine.FindActive(path, true);
        }

        /// Runs frames at ~30 a second of real time (so web requests can finish) until `seconds` pass or stop() says so.
        static void RunRealTime(float seconds, Func<bool> stop)
        {
            Stopwatch sw = Stopwatch.StartNew();
            int frames = Mathf.CeilToInt(seconds * 30f);
            for (int i = 0; i < frames && !stop(); i++)
            {
                Step();
                long due = (long)((i + 1) * 1000.0 / 30.0);
                long now = sw.ElapsedMilliseconds;
                if (due > now) Thread.Sleep((int)(due - now));
            }
        }

        /// The console loop: frames at ~30/s; typed lines run between frames (one per frame); ends on `quit`, Application.Quit() or end of input.
        public static void Run(TextReader input, TextWriter output)
        {
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            bool inputEnded = false;
            Thread reader = new Thread(() =>
            {
                try { string l; while ((l = input.ReadLine()) != null) lines.Enqueue(l); }
                catch (Exception) { }
                inputEnded = true;
            });
            reader.IsBackground = true;
            reader.Start();

            Stopwatch sw = Stopwatch.StartNew();
            long frame = 0;
            while (!quitRequested)
            {
                string l;
                if (lines.TryDequeue(out l))
                {
                    string o = Execute(l);
                    if (o.Length > 0) { output.Write(o); output.Flush(); }
                }
                if (quitRequested) break;
                if (inputEnded && lines.IsEmpty)
                {
                    RunRealTime(1f, () => quitRequested);
                    break;
                }
                Step();
                frame++;
                long due = (long)(frame * 1000.0 / 30.0), now = sw.ElapsedMilliseconds;
                if (due > now) Thread.Sleep((int)(due - now));
                else if (now - due > 1000) { frame = (long)(now * 30.0 / 1000.0); }
            }
            Engine.Broadcast("OnApplicationQuit", null, false);
            output.Flush();
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): AssetBundle and AssetBundleManifest, read from a plain text bundle format (below).
//
// BUNDLE FORMAT (UTF-8 text; what AssetBundle.LoadFromFile / LoadFromMemory read):
//   STANDIN-ASSETBUNDLE                    first line (optional) naming the format
//   bundle NAME DEP1 DEP2 ...              manifest entries (in the manifest bundle): a bundle and its direct dependencies;
//                                          the bundle's LoadAsset("AssetBundleManifest") gives an AssetBundleManifest of them
//   === ASSET/PATH/NAME.EXT                starts an asset; the lines up to the next `=== ` line are its content
// Lines before the first `===` other than the above are ignored. Assets by extension:
//   .prefab    the prefab text format of Resources.cs   -> LoadAsset<GameObject> (or a component type on its root)
//   .sprites   sprite names, one a line (a sprite sheet) -> LoadAssetWithSubAssets<Sprite> / LoadAllAssets<Sprite>
//   any other  text (.txt, .json, .bytes ...)           -> LoadAsset<TextAsset>
// An asset is found by its path or file name, with or without extension, ignoring case. Art asked for by type
// (Sprite, Texture2D, AudioClip, Material...) that the bundle doesn't hold loads as a blank placeholder.
//
// Example:
//   STANDIN-ASSETBUNDLE
//   === nametagatlas.prefab
//   UIAtlas
//   === 1001.json
//   {"id":1001}
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        class Entry { public string path; public string content; }
        List<Entry> m_entries = new List<Entry>();
        Dictionary<string, string[]> m_deps = new Dictionary<string, string[]>();
        Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            AssetBundle ab = Parse(File.ReadAllText(path, Encoding.UTF8));
            ab.m_name = Path.GetFileName(path);
            return ab;
        }
        public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : Parse(Encoding.UTF8.GetString(binary)); }
        static AssetBundle Parse(string text)
        {
            AssetBundle ab = new AssetBundle();
            Entry cur = null;
            List<string> lines = new List<string>();
            foreach (string raw in text.Replace("\r\n", "\n").Split('\n'))
            {
                if (raw.StartsWith("=== "))
                {
                    if (cur != null) { cur.content = string.Join("\n", lines); ab.m_entries.Add(cur); }
                    cur = new Entry { path = raw.Substring(4).Trim() };
                    lines.Clear();
                }
                else if (cur != null) lines.Add(raw);
                else if (raw.Trim().StartsWith("bundle "))
                {
                    string[] p = raw.Trim().Substring(7).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (p.Length > 0) ab.m_deps[p[0]] = p[1..];
                }
            }
            if (cur != null) { cur.content = string.Join("\n", lines); ab.m_entries.Add(cur); }
            return ab;
        }

        Entry Find(string name)
        {
            string n = (name ?? "").Replace('\\', '/').ToLowerInvariant();
            foreach (Entry e in m_entries)
            {
                string p = e.path.ToLowerInvariant(), file = Path.GetFileName(p);
                if (p == n || file == n || Strip(p) == n || Strip(file) == n) return e;
            }
            return null;
        }
        static string Strip(string p) { int dot = p.LastIndexOf('.'); return dot > p.LastIndexOf('/') && dot >= 0 ? p.Substring(0, dot) : p; }
        static string Ext(Entry e) { return Path.GetExtension(e.path).ToLowerInvariant(); }


        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (name == "AssetBundleManifest" && (type == typeof(Object) || type == typeof(AssetBundleManifest)) && Find(name) == null)
                return new AssetBundleManifest(m_deps) { m_name = "AssetBundleManifest" };
            Entry e = Find(name);
            if (e == null) return typeof(Component).IsAssignableFrom(type) ? null : Resources.Placeholder(type, name);
            return Load(e, type);
        }

        Object Load(Entry e, Type type)
        {
            string key = e.path + "|" + type.FullName;
            Object o;
            if (m_loaded.TryGetValue(key, out o) && o != null) return o;
            string ext = Ext(e), name = Path.GetFileNameWithoutExtension(e.path);
            if (ext == ".prefab" && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                GameObject go = Prefabs.Build(e.content.Split('\n'), name);
                o = typeof(Component).IsAssignableFrom(type) ? (Object)go.GetComponent(type) : go;
            }
            else if (ext == ".sprites" && (type == typeof(Object) || type == typeof(Sprite)))
            {
                List<Sprite> l = Resources.Sheet(e.content.Split('\n'));
                o = l.Count > 0 ? l[0] : null;
            }
            else if (ext != ".prefab" && ext != ".sprites" && (type == typeof(Object) || type == typeof(TextAsset)))
                o = new TextAsset(name, Encoding.UTF8.GetBytes(e.content));
            else o = Resources.Placeholder(type, name);
            if (o is Component && !(typeof(Component).IsAssignableFrom(type))) o = null;
            if (o != null) m_loaded[key] = o;
            return o;
        }

        /// A sprite sheet's sprites (other assets: the asset itself).
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { return Array.ConvertAll(LoadAssetWithSubAssets(name, typeof(T)), x => (T)x); }
        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            Entry e = Find(name);
            if (e == null) return new Object[0];
            return SubAssets(e, type).ToArray();
        }

        List<Object> SubAssets(Entry e, Type type)
        {
            List<Object> r = new List<Object>();
            if (Ext(e) == ".sprites")
            {
                if (type == typeof(Object) || type == typeof(Sprite)) foreach (Sprite s in Resources.Sheet(e.content.Split('\n'))) r.Add(s);
                return r;
            }
            bool prefab = Ext(e) == ".prefab";
            bool fits = type == typeof(Object) || (prefab ? type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) : type == typeof(TextAsset));
            Object o = fits ? Load(e, type) : null;
            if (o != null && type.IsInstanceOfType(o)) r.Add(o);
            return r;
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return Array.ConvertAll(LoadAllAssets(typeof(T)), x => (T)x); }
        public Object[] LoadAllAssets(Type type)
        {
            List<Object> r = new List<Object>();
            foreach (Entry e in m_entries) r.AddRange(SubAssets(e, type));
            return r.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_loaded.Values) if (o is GameObject) Engine.DestroyNow(o);
            m_loaded.Clear();
        }
    }

    public class AssetBundleManifest : Object
    {
        Dictionary<string, string[]> m_deps;
        internal AssetBundleManifest(Dictionary<string, string[]> deps) { m_deps = deps; }

        public string[] GetAllAssetBundles() { List<string> l = new List<string>(m_deps.Keys); l.Sort(StringComparer.Ordinal); return l.ToArray(); }
        public string[] GetDirectDependencies(string assetBundleName)
        {
            string[] d;
            return m_deps.TryGetValue(assetBundleName, out d) ? (string[])d.Clone() : new string[0];
        }
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> result = new List<string>();
            Stack<string> todo = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                string b = todo.Pop();
                if (b == assetBundleName || result.Contains(b)) continue;
                result.Add(b);
                foreach (string d in GetDirectDependencies(b)) todo.Push(d);
            }
            return result.ToArray();
        }
    }

}

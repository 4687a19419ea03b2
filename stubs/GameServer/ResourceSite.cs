// Stand-in for the game's servers: the resource download site (file list, preload list, bundles and gamedata<ver>.zip made from gamedata/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Paths below update_url ("/res/"), as ResMgr builds them from remotePath = update_url + res_ver + "/" + os + "/":
    ///   RESVER/OS/filelist.json   {"files":[{"name":..., "md5":...}]} of gamedata/bundles/
    ///   RESVER/OS/NAME            the bundle gamedata/bundles/NAME (name lower case)
    ///   RESVER/OS/NAME.zip        a zip holding that one file (filelist.json or a bundle), as Downloader's zip mode fetches it
    ///   RESVER/preload.txt        gamedata/preload.txt, else empty
    ///   RESVER/gamedataVER.zip    gamedata/ zipped (static_table/..., mapdata/..., every folder but bundles/ and activity/)
    ///   RESVER/activity/FILE      gamedata/activity/FILE
    /// </summary>
    class ResourceSite
    {
        readonly string gamedataDir;
        readonly string bundlesDir;

        public ResourceSite(string gamedataDir)
        {
            this.gamedataDir = gamedataDir;
            bundlesDir = Path.Combine(gamedataDir, "bundles");
        }

        static string Rel(string dir, string file)
        {
            return Path.GetRelativePath(dir, file).Replace('\\', '/');
        }

        static string Md5(byte[] bytes)
        {
            return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        }

        /// <summary>Bundle name (lower case, '/' separated) -> file.</summary>
        SortedDictionary<string, string> Bundles()
        {
            SortedDictionary<string, string> ret = new SortedDictionary<string, string>(StringComparer.Ordinal);
            if (Directory.Exists(bundlesDir))
            {
                foreach (string f in Directory.GetFiles(bundlesDir, "*", SearchOption.AllDirectories))
                {
                    ret[Rel(bundlesDir, f).ToLowerInvariant()] = f;
                }
            }
            return ret;
        }

        /// <summary>Zip entry name -> file, for the data zip.</summary>
        SortedDictionary<string, string> DataFiles()
        {
            SortedDictionary<string, string> ret = new SortedDictionary<string, string>(StringComparer.Ordinal);
            if (Directory.Exists(gamedataDir))
            {
                foreach (string dir in Directory.GetDirectories(gamedataDir))
                {
                    string name = Path.GetFileName(dir);
                    if (name == "bundles" || name == "activity")
                    {
                        continue;
                    }
                    foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    {
                        ret[Rel(gamedataDir, f)] = f;
                    }
                }
            }
            return ret;
        }

        static string VersionOf(SortedDictionary<string, string> files)
        {
            MemoryStream ms = new MemoryStream();
            foreach (KeyValuePair<string, string> kv in files)
            {
                byte[] name = Encoding.UTF8.GetBytes(kv.Key + "\n");
                ms.Write(name, 0, name.Length);
                byte[] bytes = File.ReadAllBytes(kv.Value);
                ms.Write(bytes, 0, bytes.Length);
            }
            return Md5(ms.ToArray()).Substring(0, 8);
        }

        public string DataVersion()
        {
            return VersionOf(DataFiles());
        }

        public string ResVersion()
        {
            return VersionOf(Bundles());
        }

        public byte[] FileList()
        {
            JsonData files = new JsonData();
            files.SetJsonType(JsonType.Array);
            foreach (KeyValuePair<string, string> kv in Bundles())
            {
                JsonData one = new JsonData();
                one["name"] = kv.Key;
                one["md5"] = Md5(File.ReadAllBytes(kv.Value));
                files.Add(one);
            }
            JsonData jd = new JsonData();
            jd["files"] = files;
            return Encoding.UTF8.GetBytes(jd.ToJson());
        }

        public byte[] DataZip()
        {
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(ms))
            {
                zip.IsStreamOwner = false;
                zip.UseZip64 = UseZip64.Off;
                foreach (KeyValuePair<string, string> kv in DataFiles())
                {
                    byte[] bytes = File.ReadAllBytes(kv.Value);
                    ZipEntry e = new ZipEntry(kv.Key);
                    e.DateTime = File.GetLastWriteTime(kv.Value);
                    e.Size = bytes.Length;
                    zip.PutNextEntry(e);
                    zip.Write(bytes, 0, bytes.Length);
                    zip.CloseEntry();
                }
            }
            return ms.ToArray();
        }

        static byte[] ZipOne(string entryName, byte[] bytes)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(ms))
            {
                zip.IsStreamOwner = false;
                zip.UseZip64 = UseZip64.Off;
                ZipEntry e = new ZipEntry(entryName);
                e.Size = bytes.Length;
                zip.PutNextEntry(e);
                zip.Write(bytes, 0, bytes.Length);
                zip.CloseEntry();
            }
            return ms.ToArray();
        }

        /// <summary>The file at path (below /res/), or null.</summary>
        public byte[] Get(string path, out string type)
        {
            type = "application/octet-stream";
            int slash = path.IndexOf('/');
            if (slash < 0)
            {
                return null;
            }
            string rest = path.Substring(slash + 1);    // the res version in front is not checked
            if (rest == "preload.txt")
            {
                type = "text/plain; charset=utf-8";
                string f = Path.Combine(gamedataDir, "preload.txt");
                return File.Exists(f) ? File.ReadAllBytes(f) : new byte[0];
            }
            if (rest.StartsWith("gamedata") && rest.EndsWith(".zip") && rest.IndexOf('/') < 0)
            {
                type = "application/zip";
                return DataZip();
            }
            if (rest.StartsWith("activity/"))
            {
                string f = Path.Combine(gamedataDir, rest);
                return File.Exists(f) ? File.ReadAllBytes(f) : null;
            }
            slash = rest.IndexOf('/');
            if (slash < 0)
            {
                return null;
            }
            string name = rest.Substring(slash + 1);    // below the os folder; every os gets the same bundles
            if (name.EndsWith(".zip"))
            {
                // Downloader's zip mode: NAME.zip holds the file NAME, unzipped beside where NAME goes.
                byte[] inner = Get(path.Substring(0, path.Length - 4), out type);
                type = "application/zip";
                return inner == null ? null : ZipOne(Path.GetFileName(name.Substring(0, name.Length - 4)), inner);
            }
            if (name == "filelist.json")
            {
                type = "application/json; charset=utf-8";
                return FileList();
            }
            string file;
            return Bundles().TryGetValue(name.ToLowerInvariant(), out file) ? File.ReadAllBytes(file) : null;
        }
    }
}

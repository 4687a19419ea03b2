using System.Collections.Generic;

/// <summary>
/// One downloadable resource file: its path under the resource root and the md5 of its content.
/// </summary>
public class JsonFileInList
{
    public string name;
    public string md5;
}

/// <summary>
/// A resource file list as the download site's filelist.json holds it and as the game keeps its
/// local copy: {"files":[{"name":"...","md5":"..."}, ...]}.
/// </summary>
public class JsonFileList
{
    public List<JsonFileInList> files = new List<JsonFileInList>();

    public JsonFileInList Find(string name)
    {
        foreach (JsonFileInList f in files)
        {
            if (f.name == name)
            {
                return f;
            }
        }
        return null;
    }

    /// <summary>
    /// An entry of the same name is replaced.
    /// </summary>
    public void Add(JsonFileInList jf)
    {
        for (int i = 0; i < files.Count; i++)
        {
            if (files[i].name == jf.name)
            {
                files[i] = jf;
                return;
            }
        }
        files.Add(jf);
    }
}

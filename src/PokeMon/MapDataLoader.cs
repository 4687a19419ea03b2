namespace PokeMon
{
    /// <summary>
    /// Returns the text of a map data file ("&lt;mapId&gt;_md.txt"), or null/empty when there is none.
    /// </summary>
    public delegate string MapDataLoader(string mapFile);
}

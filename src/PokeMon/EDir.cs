namespace PokeMon
{
    /// <summary>
    /// Facing and step directions on the map grid: 0 is y-1, 1 is x+1, 2 is y+1, 3 is x-1, so
    /// (dir + 2) % 4 is the opposite direction.
    /// </summary>
    public enum EDir
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3,
    }
}

namespace PokeMon
{
    /// <summary>
    /// One cell of a map's path mesh: its position and tile class (zd).
    /// </summary>
    public class PathFindingGrid
    {
        public int x;
        public int y;
        public int zd;

        public PathFindingGrid(int xx, int yy, int zdVal)
        {
            x = xx;
            y = yy;
            zd = zdVal;
        }

        public override string ToString()
        {
            return x + "," + y;
        }
    }
}

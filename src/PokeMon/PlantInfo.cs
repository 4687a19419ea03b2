/*
 * Table row for plants, keyed by seed id through InfoMgr<PlantInfo>.
 */
namespace PokeMon
{
    public class PlantInfo : StaticInfo
    {
        public int[] t = new int[4];
        public int[] c = new int[2];

        public static PlantInfo GetInfo(int seed)
        {
            return InfoMgr<PlantInfo>.GetInfo(seed);
        }
    }
}

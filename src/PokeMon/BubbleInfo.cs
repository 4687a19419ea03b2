/*
 * Holds a bubble row's resource, price, flags and x, y position, and fetches a row by id through
 * InfoMgr.
 */
using SLua;

namespace PokeMon
{
    public partial class BubbleInfo : StaticInfo
    {
        public string res;
        public int price, fc, no_sell, open, init;
        public int x, y;

        public BubbleInfo()
        {
        }
        public static BubbleInfo GetInfo(int id)
        {
            return InfoMgr<BubbleInfo>.GetInfo(id);
        }
    }
}

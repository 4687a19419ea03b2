/*
 * Holds a name tag row's resource, numeric fields, price, flags and x, y position, and fetches a
 * row by id.
 */
using SLua;

namespace PokeMon
{
    public partial class NameTagInfo : StaticInfo
    {
        public string res;
        public int l, m, r, mc, fc, price, no_sell, open, init;
        public int x, y;

        public NameTagInfo()
        {
        }
        public static NameTagInfo GetInfo(int id)
        {
            return InfoMgr<NameTagInfo>.GetInfo(id);
        }
    }
}

/*
 * Row type for the buff table, with lookup by id through the shared per-type InfoMgr cache.
 */
namespace PokeMon
{
    [SLua.CustomLuaClassAttribute()]
    public class BuffInfo : StaticInfo
    {
        public int target_type;
        public int inherit;
        public string se;
        public int visible;
        public int order;

        public BuffInfo()
        {
        }

        public static BuffInfo GetInfo(int itemId)
        {
            return InfoMgr<BuffInfo>.GetInfo(itemId);
        }
    }
}

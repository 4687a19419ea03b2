/*
 * Holds an IapInfo row with its single field d and fetches rows by id.
 */
using SLua;

namespace PokeMon
{
    public partial class IapInfo : StaticInfo
    {
        public int d;

        public IapInfo()
        {
        }
        public static IapInfo GetInfo(int iapId)
        {
            return InfoMgr<IapInfo>.GetInfo(iapId);
        }
    }
}

/*
 * Keys sound rows by the hash of their cond text, so GetInfo finds a row by hashing the same
 * condition string.
 */
using SLua;

namespace PokeMon
{
    public class SndInfo : StaticInfo
    {
        public string cond;
        public string res;
        public int pause_bgm;

        public SndInfo()
        {
        }

        public override int GetKey()
        {
            return this.cond.GetHashCode();
        }
        public static SndInfo GetInfo(string cond)
        {
            return InfoMgr<SndInfo>.GetInfo(cond.GetHashCode());
        }

    }
}

/*
 * Holds one attribute's 18 rate values and returns a source attribute's rate against a
 * destination, by name or id, or 1 when the source row is missing or the destination id is 0.
 */
using SLua;

namespace PokeMon
{
	public class AttrInfo: StaticInfo
	{
		public double[] v=new double[18];

		public AttrInfo()
		{
		}

		public static double GetRate(string sourceAttr, string destAttr)
		{
			AttrInfo ai = InfoMgr<AttrInfo>.GetInfo(sourceAttr);
			var destId = InfoMgr<AttrInfo>.Name2Id(destAttr);
			if (ai == null)
			{
				return 1;
			}
			if (destId == 0){
				return 1;
			}
			// Destination ids are 1-based, so id 3 reads v[2].
			return ai.v[destId-1];
		}
		public static double GetRate(int sourceAttr, int destAttr)
		{
			AttrInfo ai = InfoMgr<AttrInfo>.GetInfo(sourceAttr);
			if (ai == null)
			{
				return 1;
			}
			if (destAttr==0){
				return 1;
			}
			return ai.v[destAttr-1];
		}

		public static int Name2Id(string attr)
		{
			return InfoMgr<AttrInfo>.Name2Id(attr);
		}
		public static AttrInfo GetInfo(int attr)
		{
			return InfoMgr<AttrInfo>.GetInfo(attr);
		}
	}
}

/*
 * Builds randomized box contents from static config rows. PvpBoxInfo weights four cookie colors,
 * picks a point value and per-color totals, and spreads each total over that color's cookies.
 * BoxIdxWin and BoxIdxQuest map a running count to a color by cycling through their rows.
 */
using System;

namespace PokeMon
{
	public class PvpBoxInfo : StaticInfo{
		public int arena;
		public int color;
		public int bp;
		public int bp_max;
		public int[] tz = new int[5];
		public int tz_total;
		public int t_total;
		public int h;
		public int t1;
		public int t2;
		public double[] rate_color = new double[4];
		int rate_total;

		public static PvpBoxInfo GetInfo(int boxId)
		{
			return InfoMgr<PvpBoxInfo>.GetInfo(boxId);
		}

		public override void Init ()
		{
			base.Init ();
			for(int i = 0; i < rate_color.Length; i++){
				rate_total += Convert.ToInt32(1000 * rate_color[i]);
			}
            // Registers this box as the arena's box for its color; colors 8 and above are not
            // registered.
            if (arena > 0 && color < 8)
            {
                ArenaInfo.GetInfo(arena).boxId[color] = id;
            }
		}

		/// <summary>
		/// Weights are rate_color scaled by 1000. Example: rates 0.5, 0.3, 0.15 and 0.05 give 500,
		/// 300, 150 and 50, and a draw of 820 passes colors 0 and 1 and returns 2.
		/// </summary>
		public int GetRandomCookieColor(){
			int rnd = MyRandom.Rand (rate_total);
			for (int i = 0; i < rate_color.Length; i++) {
				if (rnd < Convert.ToInt32(1000 * rate_color[i]))
					return i;
				rnd -= Convert.ToInt32(1000 * rate_color[i]);
			}
			return 0;
		}

		public BoxContent GetBoxContent(){
			BoxContent box = new BoxContent ();
			box.box = id;
			box.bp = bp;
			if (bp_max > bp)
				box.bp = MyRandom.Rand (bp, bp_max + 1);
			int[] cookies = new int[4];
			cookies[1] = t1;
			cookies[2] = t2;

			for (int i = 0; i < t_total - t1 - t2; i++) {
				int colorIdx = GetRandomCookieColor ();
				cookies [colorIdx]++;
			}
			int[] tz_count = new int[4];
			tz_count[1] = tz[0];
			if (tz [1] > tz [0])
				tz_count [1] = MyRandom.Rand (tz [0], tz [1] + 1);
			tz_count [2] = tz [2];
			if (tz [3] > tz [2])
				tz_count [2] = MyRandom.Rand (tz [2], tz [3] + 1);
			if (cookies [3] > 0) {
				tz_count [3] = 1;
				if (tz [4] > 1)
					tz_count [3] = MyRandom.Rand (1, tz [4] + 1);
			}
			// Color 0 takes whatever is left of tz_total after colors 1 to 3.
			tz_count [0] = tz_total - tz_count [1] - tz_count [2] - tz_count [3];
			
            // 按颜色逐一处理
            for(int colorIdx = 0; colorIdx < cookies.Length; colorIdx++){
                // 每种颜色的纹章数量为 tz_count[colorIdx]
                int tzRemain = tz_count[colorIdx] - cookies[colorIdx];
				// Each cookie gets at least 1, and the last takes the rest. Example: a total of 5
				// over 2 cookies leaves tzRemain 3; if the first draws 2, tzRemain drops to 2 and
				// the last gets 3.
				for(int j = 0; j < cookies[colorIdx]; j++){
					int cid = CookieInfo.GetRandomKeyInColor(colorIdx);
					if (cid == 0)
						System.Console.WriteLine ("RandInvalid");
					int cnt = 1 + MyRandom.Rand (tzRemain);
					if (j == cookies [colorIdx] - 1) {
						cnt = 1 + tzRemain;
					} else {
						tzRemain -= cnt - 1;
					}
					box.AddCookie (cid, cnt);
				}
			}
			return box;
		}
	}

	public class BoxIdxWin: StaticInfo{
		public int color;

		public static int GetColor(int curTimes){
			// Cycles through ids 1 to MaxID; with MaxID 4, curTimes 5 selects row 2.
			int boxIdx = 1 + curTimes % InfoMgr<BoxIdxWin>.MaxID;
			return InfoMgr<BoxIdxWin> .GetInfo (boxIdx).color;
		}
	}

	public class BoxIdxQuest: StaticInfo{
		public int color;

		public static int GetColor(int curTimes){
			int boxIdx = 1 + curTimes % InfoMgr<BoxIdxQuest>.MaxID;
			return InfoMgr<BoxIdxQuest> .GetInfo (boxIdx).color;
		}
	}
}

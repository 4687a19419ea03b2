/*
 * Holds each season's time-of-day ranges and names the current part of the day. Init turns the
 * morning, day, evening and night texts into start and end hours, and GetCurTimeName picks the row
 * for the current month and tests the current hour against those ranges.
 */
using System;
using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class SeasonInfo: StaticInfo
	{
		public string season;
		public string month;
		public string morning;
		public string day;
		public string evening;
		public string night;

		private int hour_begin_morning;
		private int hour_end_morning;
		private int hour_begin_day;
		private int hour_end_day;
		private int hour_begin_evening;
		private int hour_end_evening;
		private int hour_begin_night;
		private int hour_end_night;

		public SeasonInfo()
		{
		}

		public override void Init()
		{
			base.Init();
			// Splitting on both '-' and ':' means a text such as 5:00-8:00 gives [5, 00, 8, 00],
			// so index 0 is the start hour and index 2 the end hour.
			String[] idxMorning = morning.Split(new char[] { '-', ':' });
			hour_begin_morning = Convert.ToInt32(idxMorning[0]);
			hour_end_morning = Convert.ToInt32(idxMorning[2]);

			String[] idxDay = day.Split(new char[] { '-', ':' });
			hour_begin_day = Convert.ToInt32(idxDay[0]);
			hour_end_day = Convert.ToInt32(idxDay[2]);

			String[] idxEvening = evening.Split(new char[] { '-', ':' });
			hour_begin_evening = Convert.ToInt32(idxEvening[0]);
			hour_end_evening = Convert.ToInt32(idxEvening[2]);

			String[] idxNight = night.Split(new char[] { '-', ':' });
			hour_begin_night = Convert.ToInt32(idxNight[0]);
			hour_end_night = Convert.ToInt32(idxNight[2]);
		}
		private static SeasonInfo GetCurSeasonInfo()
		{
			// Rows are keyed 1 to 4 by month modulo 4: month 5 gives row 1, and month 4 gives 0,
			// which is remapped to 4.
			int curSeason = DateTime.Now.Month % 4;
			if (curSeason == 0)
				curSeason = 4;
			return InfoMgr<SeasonInfo>.GetInfo(curSeason);
		}
		public static string GetCurTimeName()
		{
			SeasonInfo curSeason = GetCurSeasonInfo();
			int curHour = DateTime.Now.Hour;
			// Ranges are tested in order with inclusive ends, so an hour in two ranges goes to the
			// earlier one, and an hour outside the first three, including any night range, falls
			// to the night name.
			if ((curHour >= curSeason.hour_begin_morning) && (curHour <= curSeason.hour_end_morning))
			{
				return "清晨";
			}
			else if ((curHour >= curSeason.hour_begin_day) && (curHour <= curSeason.hour_end_day))
			{
				return "白天";
			}
			else if ((curHour >= curSeason.hour_begin_evening) && (curHour <= curSeason.hour_end_evening))
			{
				return "傍晚";
			}
			return "夜晚";
		}
	}
}

/*
 * Runs interval callbacks from a caller-driven Update and supplies static time helpers.
 * TimerManager keeps Timer entries in a list. Update first applies removals requested through
 * RemoveTimer, then adds delta to each timer's elapsed, fires td when interval is reached, and
 * drops timers whose loop count runs out. Timer's static helpers turn local DateTime.Now values
 * into whole seconds since 1970-01-01, shift them by gameDayDelayHours into game time, and format
 * durations.
 */
using System.Collections.Generic;
using System;

namespace PokeMon
{
	[SLua.CustomLuaClass]
	public class Timer
	{
        /// <summary>
        /// The number of hours by which a game day starts after a real day; ToGameDateTime
        /// subtracts it and GameDateTimeToTimestamp adds it back.
        /// </summary>
        static public int gameDayDelayHours = 0;
		public int timerId;
		public int interval = 1000;
		/// <summary>
		/// -1 repeats forever; n &gt;= 0 fires n + 1 times before removal.
		/// </summary>
		public int loopTimes = -1;
		public TimerDelegate td;
		public int elapsed;

		public Timer ()
		{
		}

        static public int TimestampNow()
        {
            var ts = DateTime.Now - new DateTime(1970, 1, 1);
            return (int)ts.TotalSeconds;
        }

        static public int Timestamp(string dtString)
        {
            var ts = Convert.ToDateTime(dtString) - new DateTime(1970, 1, 1);
            return (int)ts.TotalSeconds;
        }

        static public DateTime ToDateTime(int timestamp)
        {
            return new DateTime(1970, 1, 1).AddSeconds(timestamp);
        }

        static public int ToTimestamp(DateTime dt)
        {
            var ts = dt - new DateTime(1970, 1, 1);
            return (int)ts.TotalSeconds;
        }

        static public int TodayHourTimestamp(int hour)
        {
            var cur = DateTime.Now.Date.AddHours(hour);
            return Timer.ToTimestamp(cur);
        }

        static public string Seconds2String(int seconds, int jingdu){
            var ts = new System.TimeSpan(seconds / 3600, (seconds / 60) % 60, seconds % 60);
            return TimeSpan2String(ts, jingdu);
        }

        /// <summary>
        /// The coarse form (jingdu &lt;= 1) shows only the leading unit plus one, and finer forms
        /// show two units. Example: 3700 seconds gives 2小时 in the coarse form and 1小时1分钟 otherwise.
        /// Zero or negative spans give an empty string.
        /// </summary>
        static public string TimeSpan2String(TimeSpan ts, int jingdu){
            if (ts.TotalSeconds > 0)
            {                
                if (ts.TotalHours >= 24)
                {
                    if (jingdu <= 1)
                        return String.Format("{0}天", ts.Days + 1);
                    else
                        return String.Format("{0}天{1}小时", ts.Days, ts.Hours);
                }
                else if (ts.TotalMinutes >= 60)
                {
                    if (jingdu <= 1)
                        return String.Format("{0}小时", ts.Hours + 1);
                    else
                        return String.Format("{0}小时{1}分钟", ts.Hours, ts.Minutes);
                }
                else if (ts.TotalSeconds >= 60){
                    if (jingdu <= 1)
                        return String.Format("{0}分钟", ts.Minutes + 1);
                    else
                        return String.Format("{0}分钟{1}秒", ts.Minutes, ts.Seconds);
                }
                else
                {
                    return String.Format("{0}秒", ts.Seconds);
                }
            }
            return String.Empty;
        }



        // ----------------------------
        // game day 相关
        // ----------------------------

        // 游戏中的一天比真实时间的一天加longer 取值范围为 0 ~ 23
        static public DateTime ToGameDateTime(DateTime dt)
        {
            // Example: with gameDayDelayHours 5, 03:00 real time maps to 22:00 of the previous
            // day, so GetDay reports the previous day.
            return dt.AddHours(- gameDayDelayHours);
        }

        static public DateTime GameNow()
        {
            return ToGameDateTime(DateTime.Now);
        }

        static public DateTime ToGameDateTime(int timestamp)
        {
            return ToGameDateTime(ToDateTime(timestamp));
        }

        static public int GameDateTimeToTimestamp(DateTime dt){
            return ToTimestamp(dt.AddHours(gameDayDelayHours));
        }

        static public int GetDay(DateTime dt)
        {
            // Packs the date as yyyymmdd; for example, March 5 adds 305 to Year * 10000, and ToDay
            // unpacks the same layout.
            return dt.Year * 10000 + dt.Month * 100 + dt.Day;
        }

        static public DateTime ToDay(int day)
        {
            return new DateTime(day / 10000, (day / 100) % 100, day % 100);
        }

        static public int GameNowDay()
        {
            var dt = GameNow();
            return GetDay(dt);
        }

        static public int Timestamp2GameDay(int timestamp)
        {
            var dt = ToGameDateTime(timestamp);
            return GetDay(dt);
        }

        static public bool TimestampInGameToday(int timestamp)
        {
            return Timestamp2GameDay(timestamp) == GameNowDay();
        }

        static public int GetCurDayTimeSection()
        {
            int h = DateTime.Now.Hour;
            // Hours 18 to 5 give 3, 6 to 9 give 0, 10 to 16 give 1, and 17 gives 2.
            if (h < 6 || h >= 18)
                return 3;
            if (h < 10)
                return 0;
            if (h < 17)
                return 1;
            return 2;
        }

        static public int GetDayOfWeek()
        {
            return (int) DateTime.Now.DayOfWeek;
        }

        static public int GetDayOfMonth()
        {
            return DateTime.Now.Day;
        }

        static public int GetDayOfYear()
        {
            return DateTime.Now.DayOfYear;
        }
	}

	[SLua.CustomLuaClass]
	public class TimerManager
	{
		private int timerId = 0;

		private List<Timer> listTimer = new List<Timer>();

		private List<int> listRemove = new List<int>();

	    private List<int> listDel = new List<int>();

		public TimerManager()
		{
			
		}

		public int AddTimer(int interval, TimerDelegate timer)
		{
			return AddTimer(interval, -1, timer);
		}

		public int AddTimer(int interval, int loopTimes, TimerDelegate timer)
		{
			Timer newTimer = new Timer ();
			// Ids start at 1 and increase by one per added timer.
			newTimer.timerId = ++timerId;
			newTimer.interval = interval;
			newTimer.td = timer;
			newTimer.loopTimes = loopTimes;
			listTimer.Add(newTimer);
			return newTimer.timerId;
		}

		// 游戏逻辑中多用服务器时间而不是游戏帧连续递进
		// 该方法是为了把服务器时间约等时间同步的方式
		public void CallbackAfterSeconds(int seconds, TimerDelegate callback)
		{
			// loopTimes 0 makes the callback fire once, after seconds * 1000 units of accumulated
			// delta, and then removes the timer.
			AddTimer (seconds * 1000, 0, callback);
		}

		public void RemoveTimer(int timerId)
		{
			// Removal waits until the start of the next Update, so a callback can request it
			// without changing listTimer during the loop.
			listRemove.Add(timerId);
		}

		public void Update(int delta)
		{
            foreach (int oldid in listRemove)
			{
				int idx = FindTimer(oldid);
				if(idx >= 0)
				{
					listTimer.RemoveAt(idx);
				}
			}
			listRemove.Clear();
			int i = 0;
			// Count is reread on each pass, so a timer added by a callback is also advanced by
			// this delta.
			for(i = 0; i < listTimer.Count; i++)
			{
				Timer timer = listTimer[i];
				timer.elapsed += delta;
				if(timer.elapsed >= timer.interval)
				{
					// Fires at most once per Update and carries the overshoot: interval 1000,
					// elapsed 900 and delta 250 give one call and leave elapsed at 150.
					timer.elapsed -= timer.interval;
					timer.td(timer.timerId);
				    if (timer.loopTimes >= 0)
				    {
				        timer.loopTimes--;
				        if (timer.loopTimes < 0)
				        {
				            // Indices are inserted at the front so listDel is in descending order,
				            // and each RemoveAt leaves the lower indices still valid.
				            listDel.Insert(0, i);
				        }
				    }
				}
			}
            foreach (int idx in listDel)
            {
                listTimer.RemoveAt(idx);
            }
			listDel.Clear();
		}

        int FindTimer(int timerId)
		{
			for(int i = 0; i < listTimer.Count; i++)
			{
				if(timerId == listTimer[i].timerId)
					return i;
			}
			return -1;
		}
	}
}

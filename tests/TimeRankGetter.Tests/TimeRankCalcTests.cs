using System;
using System.Collections.Generic;
using System.Reflection;
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    public class TimeRankCalcTests
    {
        static List<string> TimerList(int shopCount, Dictionary<string, int> averages)
        {
            MethodInfo method = typeof(TimeRankCalc).GetMethod("GetTimeRankTimerList", BindingFlags.Static | BindingFlags.NonPublic);
            return (List<string>)method.Invoke(null, new object[] { shopCount, averages });
        }

        static Dictionary<string, int> Day(params (string time, int count)[] counts)
        {
            var day = new Dictionary<string, int>();
            for (DateTime t = new DateTime(1900, 1, 1); t.Day == 1; t = t.AddMinutes(1))
            {
                day[t.ToString("HH:mm")] = 0;
            }
            foreach (var c in counts)
            {
                day[c.time] = c.count;
            }
            return day;
        }

        [Fact]
        public void TimerIsTheQuietMinuteAfterABusyOne()
        {
            // 10:00 is over the border: of the three 3-minute blocks after it, the last quiet one is
            // 10:06-10:08, and its last quiet minute is taken
            Assert.Equal(new[] { "10:08" }, TimerList(0, Day(("10:00", 2))));
            // within the quiet block, the quietest minute from its busiest one on
            Assert.Equal(new[] { "10:07" }, TimerList(0, Day(("10:00", 2), ("10:03", 1), ("10:05", 1), ("10:06", 1), ("10:08", 1))));
            // a border of 1% of the shops: 2 of 300 shops is not over it
            Assert.Empty(TimerList(300, Day(("10:00", 2))));
        }

        [Fact]
        public void BorderRisesUntilNoMoreThan24Timers()
        {
            var counts = new List<(string, int)>();
            for (int hour = 0; hour < 24; hour++)
            {
                counts.Add((hour.ToString("00") + ":00", 2));
                counts.Add((hour.ToString("00") + ":30", hour < 6 ? 3 : 2));
            }
            List<string> timers = TimerList(0, Day(counts.ToArray()));
            Assert.Equal(6, timers.Count);
            Assert.All(timers, t => Assert.EndsWith(":38", t));
        }
    }
}

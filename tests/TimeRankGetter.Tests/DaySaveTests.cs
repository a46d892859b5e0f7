/*
 * Drives FrmMain's end-of-day save and TimeRankCalc's timer work against the PHP table API that
 * PhpApiStubFixture keeps running, then reads the stored rows back through PhpAccess to check
 * them. Each test takes fresh ids from nextId, so rows left from an earlier run are not met again.
 * In the first test, SetTimeRankTimer works from what the two RegistTimeRankToDB calls stored,
 * together with page views inserted after them. The private members are reached by name through
 * TestEnv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    /// <summary>
    /// The day's save (FrmMain.RegistTimeRankToDB, TimeRankCalc.SetTimeRankTimer, PostErrFlag) against the API stand-in.
    /// </summary>
    [Collection("Program")]
    public class DaySaveTests : IClassFixture<PhpApiStubFixture>
    {
        /// <summary>
        /// A fixed day for every row, so the save, the page views and the schedule all fall on the
        /// same date whatever the clock says.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 12, 17);
        /// <summary>
        /// A random base from 501000 to 20499000 in steps of 1000, so ids of one run miss rows a
        /// still-running server kept from another; each test takes its ids with ++nextId.
        /// </summary>
        static long nextId = new Random().Next(1, 20000) * 1000 + 500000;

        static TimeRankEntity Rank(long themeId, DateTime at, string type)
        {
            return new TimeRankEntity { ThemeID = themeId, WriteDate = at, ThemeType = type, RegistDate = at, UpdateDate = at };
        }

        /// <summary>
        /// Inserts the shop-theme row at once and returns it; timerExists stays "0" unless a test
        /// needs it set.
        /// </summary>
        static ShopThemeEntity ShopTheme(long shopId, long themeId, string timerExists = "0")
        {
            var shopTheme = new ShopThemeEntity { ShopID = shopId, ThemeID = themeId, TimeRankTimerExists = timerExists, RegistDate = Day, UpdateDate = Day };
            PhpAccess.InsertShopTheme(shopTheme);
            return shopTheme;
        }

        /// <summary>
        /// Writes one page-view row per hour, 24 in all, timed "00:00" to "23:00" on Day; countAt
        /// gives each hour's count.
        /// </summary>
        static void PageViews(long shopId, Func<int, int> countAt)
        {
            for (int hour = 0; hour < 24; hour++)
            {
                PhpAccess.InsertPageView(new PageViewEntity { ShopID = shopId, PvTime = hour.ToString("00") + ":00", PvTimeCount = countAt(hour), RegistDate = Day, UpdateDate = Day });
            }
        }

        /// <summary>
        /// Calls the private RegistTimeRankToDB with one-entry dictionaries keyed by the theme
        /// (ranks, type "1" count, type "2" count, schedule) and a save time of 23:40 on Day.
        /// </summary>
        static void Save(FrmMain main, long themeId, List<TimeRankEntity> ranks, int shopNum, int shopNumSp, TimeRankScheduleEntity schedule)
        {
            TestEnv.Call(main, "RegistTimeRankToDB", new Dictionary<long, List<TimeRankEntity>> { { themeId, ranks } },
                new Dictionary<long, int> { { themeId, shopNum } }, new Dictionary<long, int> { { themeId, shopNumSp } },
                new Dictionary<long, TimeRankScheduleEntity> { { themeId, schedule } }, Day.AddHours(23).AddMinutes(40));
        }

        [Fact]
        public void DaySaveWritesRanksCountsScheduleAndTimers()
        {
            long themeId = ++nextId, shopWithViews = ++nextId, shopWithout = ++nextId;
            // The last run was four days back with BetweenDay 4, so the save should move
            // ScheduleDate to Day plus 4 and LastScheduleDate to Day.
            var schedule = new TimeRankScheduleEntity { ThemeID = themeId, ServerID = 1, ScheduleDate = Day, LastScheduleDate = Day.AddDays(-4), BetweenDay = 4, RegistDate = Day, UpdateDate = Day };
            PhpAccess.InsertTimeRankSchedule(schedule);
            var ranks = new List<TimeRankEntity>
            {
                Rank(themeId, Day.AddDays(-1).AddHours(15), "1"),       // the day before: saved then, not now
                Rank(themeId, Day.AddHours(10), "1"), Rank(themeId, Day.AddHours(10), "1"), Rank(themeId, Day.AddHours(10), "1"),
                Rank(themeId, Day.AddHours(10).AddSeconds(30), "2"),
            };
            // Only the previous day's rank is stored beforehand; the total of 5 below holds only
            // if the save writes the four ranks of Day and skips this one.
            PhpAccess.InsertTimeRank(ranks[0]);

            using (FrmMain main = new FrmMain())
            {
                Save(main, themeId, ranks, 1, 1, schedule);
                // A second save with no ranks: the counts read back are 40 and 3, so it replaces
                // the first save's 1 and 1 while the rank total stays 5.
                Save(main, themeId, new List<TimeRankEntity>(), 40, 3, schedule);
            }

            Assert.Equal(5, PhpAccess.SelectTimeRank(themeId).Count);
            Assert.Equal(40, PhpAccess.SelectTimeRankShopNum(themeId, "1").ShopNum);
            Assert.Equal(3, PhpAccess.SelectTimeRankShopNum(themeId, "2").ShopNum);
            TimeRankScheduleEntity saved = PhpAccess.SelectTimeRankSchedule(themeId);
            Assert.Equal(Day.AddDays(4), saved.ScheduleDate);
            Assert.Equal(Day, saved.LastScheduleDate);

            // averages over the 2 days of type 1: 10:00 holds ceil(3 / 2) = 2, over the border of 1% of 40 shops
            PageViews(shopWithViews, hour => 1);
            TimeRankCalc.SetTimeRankTimer(themeId, new List<ShopThemeEntity> { ShopTheme(shopWithViews, themeId), ShopTheme(shopWithout, themeId) });

            // Shop id 0 holds the list worked out from the ranks; a shop with no page views gets
            // that list unchanged.
            Assert.Equal(new[] { "10:08" }, PhpAccess.SelectTimeRankTimer(0, themeId, "1").Select(t => t.Time));
            Assert.Empty(PhpAccess.SelectTimeRankTimer(0, themeId, "2"));    // ceil(1 / 1) = 1 is not over the border
            Assert.Equal(new[] { "10:08" }, PhpAccess.SelectTimeRankTimer(shopWithout, themeId, "1").Select(t => t.Time));
            List<string> topped = PhpAccess.SelectTimeRankTimer(shopWithViews, themeId, "1").Select(t => t.Time).ToList();
            Assert.Equal(24, topped.Distinct().Count());
            Assert.Contains("10:08", topped);
            // Type "2" has no timer from the ranks, so the views, equal in every hour, give one
            // timer at the start of each hour.
            Assert.Equal(Enumerable.Range(0, 24).Select(h => h.ToString("00") + ":00"), PhpAccess.SelectTimeRankTimer(shopWithViews, themeId, "2").Select(t => t.Time));
            Assert.All(PhpAccess.SelectShopThemeByThemeId(themeId), s => Assert.Equal("1", s.TimeRankTimerExists));
        }

        [Fact]
        public void PageViewTopUpFillsTo24ByTheBusiestHours()
        {
            long shopId = ++nextId;
            Assert.Equal(new[] { "09:00" }, TimeRankCalc.GetPageViewTimerList(shopId, new List<string> { "09:00" }));   // no page views: as it was

            PageViews(shopId, hour => hour == 20 ? 12 : hour == 8 ? 6 : 0);
            // none yet: 24 spread over the hours by their share of the views, evenly within each hour
            List<string> spread = TimeRankCalc.GetPageViewTimerList(shopId, new List<string>());
            Assert.Equal(16, spread.Count(t => t.StartsWith("20:")));
            // Eight timers in hour 8 step by 60 / 8 = 7 minutes in whole numbers: 08:00 up to
            // 08:49.
            Assert.Equal(new[] { "08:00", "08:07", "08:14", "08:21", "08:28", "08:35", "08:42", "08:49" }, spread.Where(t => t.StartsWith("08:")));

            // some already: the busiest hours first, each time in the widest gap of its hour
            List<string> filled = TimeRankCalc.GetPageViewTimerList(shopId, new List<string> { "20:10", "20:30" });
            Assert.Equal(24, filled.Count);
            // Around 20:10 and 20:30 the gaps are 10, 20 and 30 minutes; the widest, 20:30 to
            // 21:00, gets its midpoint, which is added after the two given times.
            Assert.Equal("20:45", filled[2]);
            // Hour 8 gets a time before hour 20 gets a second new one.
            Assert.StartsWith("08:", filled[3]);
            // a minute under ten keeps its leading zero
            Assert.Contains("20:09", TimeRankCalc.GetPageViewTimerList(shopId, new List<string> { "20:00", "20:18", "20:24", "20:36", "20:48" }));

            // none yet, and the hours rounded to no timer take the ones left over
            long manyHoursShop = ++nextId;
            // 100 views at 20:00 and 1 in each other hour, so every other hour's share of 24
            // rounds to no timer.
            PageViews(manyHoursShop, hour => hour == 20 ? 100 : 1);
            List<string> padded = TimeRankCalc.GetPageViewTimerList(manyHoursShop, new List<string>());
            Assert.Equal(24, padded.Distinct().Count());
            Assert.Equal(new[] { "21:00", "22:00", "23:00" }, padded.Where(t => !t.StartsWith("20:")).OrderBy(t => t));
        }

        [Fact]
        public void ErrorFlagIsRaisedAfterADayOfFailedSlots()
        {
            long failedAll = ++nextId, failedSome = ++nextId, shopId = ++nextId;
            var themes = new Dictionary<long, ThemeMasterEntity>();
            foreach (long themeId in new[] { failedAll, failedSome })
            {
                themes[themeId] = new ThemeMasterEntity { ThemeID = themeId, PrefID = "13", ThemeName = "t", ThemeUrl = "u", CheckError = "0", RegistDate = Day, UpdateDate = Day };
                PhpAccess.InsertThemeMaster(themes[themeId]);
                ShopTheme(shopId, themeId, "1");
            }
            using (FrmMain main = new FrmMain())
            {
                // Gives FrmMain's fields the two themes and error counts of 72 and 71, which
                // PostErrFlag reads.
                TestEnv.SetField(main, "themeDic", themes);
                TestEnv.SetField(main, "errorCountDic", new Dictionary<long, int> { { failedAll, 72 }, { failedSome, 71 } });
                TestEnv.Call(main, "PostErrFlag");
            }

            // 72 sets CheckError to "1", while 71 leaves it at "0"; the border lies between the
            // two counts.
            Assert.Equal("1", PhpAccess.SelectThemeMaster(failedAll).CheckError);
            Assert.Equal("0", PhpAccess.SelectThemeMaster(failedSome).CheckError);
            // Both of the shop's rows, created with "1", end at "0". This includes the row for the
            // theme under the border.
            Assert.All(PhpAccess.SelectShopTheme(shopId), s => Assert.Equal("0", s.TimeRankTimerExists));
        }
    }
}

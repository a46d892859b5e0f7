/*
 * Exercises PhpAccess and PhpAccessOld through the PHP table API that PhpApiStubFixture keeps
 * running: first against the rows seeded from the data file, then with rows the tests create.
 * Round-trip tests fill an entity with Fill, insert it, compare the read-back with Same, change a
 * column, compare again, then delete and check the row is gone. A missing single row reads back as
 * an entity with default keys, and a missing list as empty. Tests that change seeded rows write
 * the seeded values back, since other tests read them. The failure test runs in its own AppDomain,
 * whose config sends every request to a closed port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    /// <summary>
    /// PhpAccess against the stand-in (stubs/PhpApiStub, data stubs/phpapi-data.json). Run with TZ=Asia/Tokyo.
    /// </summary>
    public class PhpAccessTests : IClassFixture<PhpApiStubFixture>
    {
        // New for each run, so that a stand-in left running keeps no rows that a test would meet again.
        private static int seed = new Random().Next(1, 20000) * 1000;

        // An entity with a distinct value in every property (ids far from the data file's).
        private static T Fill<T>() where T : new()
        {
            var e = new T();
            // Only writable properties are set. seed is shared by every call, so values differ
            // between the properties of one entity and between entities.
            foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                // The 900000 offset keeps ids clear of the small seeded ids. For example, seed
                // 7000 before the call gives n = 907001.
                int n = ++seed + 900000;
                // Any property that is not a string, int, long or bool gets a DateTime, seed * 61
                // seconds after the base, so each such property also gets a value of its own.
                object v = p.PropertyType == typeof(string) ? n.ToString() : p.PropertyType == typeof(int) ? n : p.PropertyType == typeof(long) ? (long)n
                    : p.PropertyType == typeof(bool) ? true : (object)new DateTime(2026, 1, 1).AddSeconds(seed * 61);
                p.SetValue(e, v);
            }
            return e;
        }

        // Every serialized property of the entity came back (the ones named in skip are not read back).
        private static void Same<T>(T expected, T actual, params string[] skip)
        {
            // Only properties marked DataMember or JsonProperty are compared; skip drops those the
            // API does not return for the type.
            foreach (var p in typeof(T).GetProperties().Where(p => !skip.Contains(p.Name)
                && (p.GetCustomAttribute<DataMemberAttribute>() != null || p.GetCustomAttribute<JsonPropertyAttribute>() != null)))
            {
                // object.Equals compares the boxed values by value. The message names the type,
                // the property and both values, so a failing column is found at once.
                Assert.True(Equals(p.GetValue(expected), p.GetValue(actual)), typeof(T).Name + "." + p.Name + ": " + p.GetValue(expected) + " != " + p.GetValue(actual));
            }
        }

        private static List<TemplateRequestData> Req(ITemplate t)
        {
            // A single request built from the entity's ShopID, SubContentID and TemplateID, the
            // form the SelectMulti reads take, so each of them should return just this row.
            return new List<TemplateRequestData> { new TemplateRequestData(t.ShopID, t.SubContentID, t.TemplateID) };
        }

        [Fact]
        public void ThemeListLoad()
        {
            // These values come from the seeded data, not from any test, so editing the data file
            // changes what these asserts expect.
            Assert.Contains(PhpAccess.FindCustomerMaster(), c => c.BelmeniaID == "c001" && c.BelmeniaPassword == "pass001");
            Assert.Equal(new long[] { 101, 102 }, PhpAccess.SelectShopMaster(1).Select(s => s.ShopID));
            var prefs = PhpAccess.FindPrefMaster().ToDictionary(p => p.PrefID, p => p.PrefName);
            var schedules = PhpAccess.FindTimeRankSchedule().ToDictionary(s => s.ThemeID);
            var themes = PhpAccess.FindThemeMaster().Where(t => t.ThemeID <= 5).ToList(); // the stand-in's five; DaySaveTests add their own

            Assert.Equal(5, themes.Count);
            Assert.Equal("東京都", prefs[themes[0].PrefID]);
            Assert.Equal("http://127.0.0.1:8082/theme1.html", themes[0].ThemeUrl);
            Assert.Equal("1", themes[2].CheckError);
            Assert.Equal(1, schedules[1].ServerID);
            // Theme 5 is seeded without a schedule, so the dictionary built from
            // FindTimeRankSchedule has no key 5.
            Assert.Equal(new DateTime(2026, 12, 15), schedules[1].LastScheduleDate);
            Assert.False(schedules.ContainsKey(5));
        }

        [Fact]
        public void PreviewData()
        {
            Assert.Equal(16, TimeRankCalc.GetTimeRankFromDB(1, 4).Count);
            // The shop names follow the order of theme 1's state rows, and each is looked up by
            // its ShopID.
            Assert.Equal(new[] { "居酒屋 はなまる", "焼肉 たけし" }, PhpAccess.SelectTimeRankStateByThemeId(1).Select(s => PhpAccess.SelectShopMaster(s.ShopID).ShopName));
            Assert.Equal(new[] { "08:10", "12:00", "18:30" }, PhpAccess.SelectTimeRankTimer(101, 1, "1").Select(t => t.Time));
        }

        [Fact]
        public void PortalPages()
        {
            PhpAccessOld.UpdateThemelistErr("3", "0");
            // Matches the raw list text, key order included, so a change to the field order or to
            // the escaping of the Japanese text breaks this check.
            Assert.Contains("\"No\":\"3\",\"Districts\":\"神奈川県\",\"Theme\":\"横浜 中華\",\"URL\":\"http://127.0.0.1:8082/theme3.html\",\"Err\":\"0\"", PhpAccessOld.GetThemelist());
            // Writes the seeded "1" back so that later reads of theme 3 see the data as seeded.
            PhpAccessOld.UpdateThemelistErr("3", "1");

            // Takes the current value and then the new one; the second call swaps them, which
            // restores the seeded processing day.
            PhpAccessOld.UpdateProcessingday("2026/12/17", "2026/12/18");
            Assert.Equal("2026/12/18", PhpAccessOld.GetProcessingday());
            PhpAccessOld.UpdateProcessingday("2026/12/18", "2026/12/17");
        }

        [Fact]
        public void ThemeMastersRoundTrip()
        {
            var theme = Fill<ThemeMasterEntity>();
            var schedule = Fill<TimeRankScheduleEntity>();
            var shopTheme = Fill<ShopThemeEntity>();
            PhpAccess.InsertThemeMaster(theme);
            PhpAccess.InsertTimeRankSchedule(schedule);
            PhpAccess.InsertShopTheme(shopTheme);
            // Each entity is read back by its own keys right after it is inserted.
            Same(theme, PhpAccess.SelectThemeMaster(theme.ThemeID));
            Same(schedule, PhpAccess.SelectTimeRankSchedule(schedule.ThemeID));
            Same(shopTheme, PhpAccess.SelectShopTheme(shopTheme.ShopID, shopTheme.ThemeID).Single());

            theme.CheckError = "1";
            schedule.ScheduleDate = new DateTime(2026, 12, 24);
            shopTheme.TimeRankTimerExists = "0";
            PhpAccess.UpdateThemeMaster(theme);
            PhpAccess.UpdateTimeRankSchedule(schedule);
            PhpAccess.UpdateShopTheme(shopTheme);
            Same(theme, PhpAccess.SelectThemeMaster(theme.ThemeID));
            Same(schedule, PhpAccess.SelectTimeRankSchedule(schedule.ThemeID));
            // After the update the shop theme is read through SelectShopThemeByThemeId, and Single
            // also proves that no second row shares the theme.
            Same(shopTheme, PhpAccess.SelectShopThemeByThemeId(shopTheme.ThemeID).Single());

            PhpAccess.DeleteThemeMaster(theme.ThemeID);
            PhpAccess.DeleteTimeRankSchedule(schedule.ThemeID);
            PhpAccess.DeleteShopTheme(shopTheme.ShopID, shopTheme.ThemeID);
            // A deleted single row reads back as an entity whose ThemeID is 0, not as null.
            Assert.Equal(0, PhpAccess.SelectThemeMaster(theme.ThemeID).ThemeID);
            Assert.Equal(0, PhpAccess.SelectTimeRankSchedule(schedule.ThemeID).ThemeID);
            Assert.Empty(PhpAccess.SelectShopTheme(shopTheme.ShopID));
        }

        [Fact]
        public void TimeRankDataRoundTrip()
        {
            var rank = Fill<TimeRankEntity>();
            var shopNum = Fill<TimeRankShopNumEntity>();
            var state = Fill<TimeRankStateEntity>();
            var timer = Fill<TimeRankTimerEntity>();
            PhpAccess.InsertTimeRank(rank);
            PhpAccess.InsertTimeRankShopNum(shopNum);
            PhpAccess.InsertTimeRankState(state);
            PhpAccess.InsertTimeRankTimer(timer);
            // The rank read is narrowed by WriteDate, and the timer read by all four of its keys.
            Same(rank, PhpAccess.SelectTimeRank(rank.ThemeID, rank.WriteDate).Single());
            Same(shopNum, PhpAccess.SelectTimeRankShopNum(shopNum.ThemeID, shopNum.ThemeType));
            Same(state, PhpAccess.SelectTimeRankState(state.ShopID, state.ContentID));
            Same(timer, PhpAccess.SelectTimeRankTimer(timer.ShopID, timer.ThemeID, timer.ThemeType, timer.TimerID));

            shopNum.ShopNum = 7;
            state.TimerState = "0";
            timer.Time = "23:50";
            PhpAccess.UpdateTimeRankShopNum(shopNum);
            PhpAccess.UpdateTimeRankState(state);
            PhpAccess.UpdateTimeRankTimer(timer);
            Same(shopNum, PhpAccess.SelectTimeRankShopNum(shopNum.ThemeID, shopNum.ThemeType));
            Same(state, PhpAccess.SelectTimeRankStateByThemeId(state.ThemeID).Single());
            // Single fails if a second timer row exists for the shop, so this also checks that the
            // update did not add a row.
            Same(timer, PhpAccess.SelectTimeRankTimer(timer.ShopID).Single());

            // The deletes use coarser keys: all ranks of the theme, all states of the shop, and
            // all timers of the shop and theme.
            PhpAccess.DeleteTimeRank(rank.ThemeID);
            PhpAccess.DeleteTimeRankState(state.ShopID);
            PhpAccess.DeleteTimeRankTimer(timer.ShopID, timer.ThemeID);
            Assert.Empty(PhpAccess.SelectTimeRank(rank.ThemeID));
            Assert.Empty(PhpAccess.SelectTimeRankStateByThemeId(state.ThemeID));
            Assert.Empty(PhpAccess.SelectTimeRankTimer(timer.ShopID));
        }

        [Fact]
        public void CustomerAndServerMastersRoundTrip()
        {
            var customer = Fill<CustomerMasterEntity>();
            var server = Fill<ServerMasterEntity>();
            var syoukai = Fill<SyoukaiMasterEntity>();
            var pref = Fill<PrefMasterEntity>();
            // The customer calls return a bool, and each must be true.
            Assert.True(PhpAccess.InsertCustomerMaster(customer));
            PhpAccess.InsertServerMaster(server);
            PhpAccess.InsertSyoukaiMaster(syoukai);
            PhpAccess.InsertPrefMaster(pref);
            Same(customer, PhpAccess.SelectCustomerMaster(customer.BelmeniaID));
            Same(server, PhpAccess.SelectServerMaster(server.ServerID));
            Same(syoukai, PhpAccess.SelectSyoukaiMaster(syoukai.SyoukaiCode));
            // The prefecture row is found in the full list by its PrefID.
            Same(pref, PhpAccess.FindPrefMaster().Single(p => p.PrefID == pref.PrefID));

            customer.CustomerName = "変更";
            server.ServerNote = "変更";
            syoukai.UpdateDate = new DateTime(2026, 12, 24, 9, 30, 0);
            Assert.True(PhpAccess.UpdateCustomerMaster(customer));
            PhpAccess.UpdateServerMaster(server);
            PhpAccess.UpdateSyoukaiMaster(syoukai);
            Same(customer, PhpAccess.SelectCustomerMaster(customer.BelmeniaID));
            Same(server, PhpAccess.FindServerMaster().Single(s => s.ServerID == server.ServerID));
            Same(syoukai, PhpAccess.FindSyoukaiMaster().Single(s => s.SyoukaiCode == syoukai.SyoukaiCode));

            Assert.True(PhpAccess.DeleteCustomerMaster(customer.BelmeniaID));
            PhpAccess.DeleteServerMaster(server.ServerID);
            PhpAccess.DeleteSyoukaiMaster(syoukai.SyoukaiCode);
            // DeletePrefMaster takes the whole entity rather than a key.
            PhpAccess.DeletePrefMaster(pref);
            // Missing customer and syoukai rows come back with null string keys; a missing server
            // comes back with ServerID 0.
            Assert.Null(PhpAccess.SelectCustomerMaster(customer.BelmeniaID).BelmeniaID);
            Assert.Equal(0, PhpAccess.SelectServerMaster(server.ServerID).ServerID);
            Assert.Null(PhpAccess.SelectSyoukaiMaster(syoukai.SyoukaiCode).SyoukaiCode);
            Assert.DoesNotContain(PhpAccess.FindPrefMaster(), p => p.PrefID == pref.PrefID);
        }

        [Fact]
        public void ShopContentsRoundTrip()
        {
            var topics = Fill<TopicsEntity>();
            var tokusyu = Fill<TokusyuEntity>();
            var saishin = Fill<SaishinEntity>();
            var hitosara = Fill<HitosaraOshiraseboardEntity>();
            var hotpepper = Fill<HotpepperMessageEntity>();
            // These TokusyuEntity properties do not come back from reads, so both comparisons
            // leave them out.
            string[] unread = { "BoxName", "Image5", "Image6", "Image7", "Image8", "Image9", "Image10" };
            PhpAccess.InsertTopics(topics);
            PhpAccess.InsertTokusyu(tokusyu);
            PhpAccess.InsertSaishin(saishin);
            PhpAccess.InsertHitosaraOshiraseboard(hitosara);
            PhpAccess.InsertHotpepperMessage(hotpepper);
            Same(topics, PhpAccess.SelectMultiTopics(Req(topics)).Single());
            Same(tokusyu, PhpAccess.SelectMultiTokusyu(Req(tokusyu)).Single(), unread);
            Same(saishin, PhpAccess.SelectMultiSaishin(Req(saishin)).Single());
            Same(hitosara, PhpAccess.SelectMultiHitosaraOshiraseboard(Req(hitosara)).Single());
            Same(hotpepper, PhpAccess.SelectMultiHotpepperMessage(Req(hotpepper)).Single());

            // A single chained assignment puts the same text in each entity's content column.
            topics.TopicsContent = tokusyu.PR = saishin.PR = hitosara.HitosaraOshiraseboardPr = hotpepper.HotpepperMessage = "変更";
            PhpAccess.UpdateTopics(topics);
            PhpAccess.UpdateTokusyu(tokusyu);
            PhpAccess.UpdateSaishin(saishin);
            PhpAccess.UpdateHitosaraOshiraseboard(hitosara);
            PhpAccess.UpdateHotpepperMessage(hotpepper);
            // After the update, the single selects by ShopID, SubContentID and TemplateID are
            // checked instead of the multi reads.
            Same(topics, PhpAccess.SelectTopics(topics.ShopID, topics.SubContentID, topics.TemplateID));
            Same(tokusyu, PhpAccess.SelectTokusyu(tokusyu.ShopID, tokusyu.SubContentID, tokusyu.TemplateID), unread);
            Same(saishin, PhpAccess.SelectSaishin(saishin.ShopID, saishin.SubContentID, saishin.TemplateID));
            Same(hitosara, PhpAccess.SelectHitosaraOshiraseboard(hitosara.ShopID, hitosara.SubContentID, hitosara.TemplateID));
            Same(hotpepper, PhpAccess.SelectHotpepperMessage(hotpepper.ShopID, hotpepper.SubContentID, hotpepper.TemplateID));

            // && stops at the first delete that returns false, and the assert then fails without
            // calling the rest.
            Assert.True(PhpAccess.DeleteTopics(topics.ShopID) && PhpAccess.DeleteTokusyu(tokusyu.ShopID) && PhpAccess.DeleteSaishin(saishin.ShopID)
                && PhpAccess.DeleteHitosaraOshiraseboard(hitosara.ShopID) && PhpAccess.DeleteHotpepperMessage(hotpepper.ShopID));
            // Concat<object> joins the five differently typed lists, so a single Empty check
            // covers every table.
            Assert.Empty(PhpAccess.SelectTopics(topics.ShopID).Concat<object>(PhpAccess.SelectTokusyu(tokusyu.ShopID)).Concat(PhpAccess.SelectSaishin(saishin.ShopID))
                .Concat(PhpAccess.SelectHitosaraOshiraseboard(hitosara.ShopID)).Concat(PhpAccess.SelectHotpepperMessage(hotpepper.ShopID)));
        }

        [Fact]
        public void ShopRecordsRoundTrip()
        {
            var timer = Fill<TimerEntity>();
            var template = Fill<TimerTemplateEntity>();
            var kuuseki = Fill<KuusekiEntity>();
            var count = Fill<UpdateCountEntity>();
            var pageView = Fill<PageViewEntity>();
            var error = Fill<ErrorEntity>();
            var log = Fill<LogTableEntity>();
            PhpAccess.InsertTimer(timer);
            PhpAccess.InsertTimerTemplate(template);
            PhpAccess.InsertKuuseki(kuuseki);
            PhpAccess.InsertUpdateCount(count);
            PhpAccess.InsertPageView(pageView);
            PhpAccess.InsertError(error);
            PhpAccess.InsertLogTable(log);
            Same(timer, PhpAccess.SelectTimer(timer.ShopID, timer.ContentID, timer.TimerID));
            Same(template, PhpAccess.SelectTimerTemplate(template.ShopID, template.ContentID, template.YoubiID));
            Same(kuuseki, PhpAccess.SelectKuuseki(kuuseki.ShopID, kuuseki.ContentID, kuuseki.TimerID));
            Same(count, PhpAccess.SelectUpdateCount(count.ShopID, count.ContentID));
            Same(pageView, PhpAccess.SelectPageView(pageView.ShopID).Single());
            Same(error, PhpAccess.SelectError(error.ShopID, error.SubContentID, error.TemplateID));
            // Page views and log rows are read as lists, so Single also checks that only the
            // inserted row matches.
            Same(log, PhpAccess.SelectLogTable(log.ShopID, log.ContentID).Single());

            timer.Time = template.Time1 = "09:45";
            count.Count = pageView.PvTimeCount = 3;
            error.UpdateDate = new DateTime(2026, 12, 24);
            PhpAccess.UpdateTimer(timer);
            PhpAccess.UpdateTimerTemplate(template);
            PhpAccess.UpdateUpdateCount(count);
            PhpAccess.UpdatePageView(pageView);
            PhpAccess.UpdateError(error);
            // The timer is read back through the two-key overload this time.
            Same(timer, PhpAccess.SelectTimer(timer.ShopID, timer.ContentID).Single());
            Same(template, PhpAccess.SelectTimerTemplate(template.ShopID, template.ContentID, template.YoubiID));
            Same(count, PhpAccess.SelectUpdateCount(count.ShopID, count.ContentID));
            Same(pageView, PhpAccess.SelectPageView(pageView.ShopID).Single());
            Same(error, PhpAccess.SelectError(error.ShopID).Single());

            Assert.True(PhpAccess.DeleteTimer(timer.ShopID) && PhpAccess.DeleteTimerTemplate(template.ShopID) && PhpAccess.DeleteKuuseki(kuuseki.ShopID)
                && PhpAccess.DeleteUpdateCount(count.ShopID) && PhpAccess.DeletePageView(pageView.ShopID) && PhpAccess.DeleteError(error.ShopID, error.SubContentID));
            Assert.Empty(PhpAccess.SelectTimer(timer.ShopID, timer.ContentID).Concat<object>(PhpAccess.SelectKuuseki(kuuseki.ShopID))
                .Concat(PhpAccess.SelectPageView(pageView.ShopID)).Concat(PhpAccess.SelectError(error.ShopID)));
            // TimerTemplate and UpdateCount reads give an entity with ShopID 0 once the row is
            // gone.
            Assert.Equal(0, PhpAccess.SelectTimerTemplate(template.ShopID, template.ContentID, template.YoubiID).ShopID);
            Assert.Equal(0, PhpAccess.SelectUpdateCount(count.ShopID, count.ContentID).ShopID);
        }

        [Fact]
        public void FindReadsEveryPageUntil1011()
        {
            // The count is taken before inserting, so rows left by the seed or by other tests do
            // not matter.
            int before = PhpAccess.FindCustomerMaster().Count;
            var customer = Fill<CustomerMasterEntity>();
            // The same entity goes in 1001 times. A rise of exactly 1001 shows that duplicate keys
            // are kept as separate rows and that FindCustomerMaster gathers every one of them
            // across its pages.
            for (int i = 0; i < 1001; i++)
            {
                PhpAccess.InsertCustomerMaster(customer);
            }

            Assert.Equal(before + 1001, PhpAccess.FindCustomerMaster().Count);
            // Clean-up by the key that all the copies share.
            PhpAccess.DeleteCustomerMaster(customer.BelmeniaID);
        }

        [Fact]
        public void PagedReadsLogAFailureWhenEveryTryFails()
        {
            // PhpUrlRoot at a closed port, in an AppDomain of its own so that the other tests keep the stand-in
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key=\"PhpUrlRoot\" value=\"http://127.0.0.1:1/\" /></appSettings></configuration>");
            // The new domain uses the temp config and the test's own base directory.
            // AppDomain.CreateDomain needs a runtime with multiple AppDomains, such as .NET
            // Framework or Mono.
            AppDomain domain = AppDomain.CreateDomain("closed-port", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // The reads run inside that domain. Their results come back through SetData and
                // GetData as a string array and an int, values that can cross the domain boundary.
                domain.DoCallBack(ReadEveryPagedTable);
                // Every read returns an empty collection rather than throwing, and each read
                // yields one entry.
                Assert.Equal(new[] { "FindCustomerMaster 0", "FindUsedCustomerMaster 0", "FindShopMaster 0", "FindPageView 0", "FindLogTable 0",
                    "FindErrorTable 0", "FindTopics 0", "FindTokusyu 0", "FindSaishin 0", "FindHitosaraOshiraseboard 0", "FindHotpepperMessage 0",
                    "FindUpdateCount 0", "FindTimeRankSchedule 0", "SelectTimeRank 0", "FindTimeRankTimer 0", "FindTimer 0" }, (string[])domain.GetData("reads"));
                // One failure log entry per read, 16 in all.
                Assert.Equal(16, (int)domain.GetData("failures"));
            }
            finally
            {
                // Runs even when an assert fails, so the domain is unloaded and the temp config
                // removed.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        private static void ReadEveryPagedTable()
        {
            // Runs PhpAccess's static constructor first, so its settings come from this domain's
            // config before anything else is loaded, in the same way PhpApiStubFixture does.
            RuntimeHelpers.RunClassConstructor(typeof(PhpAccess).TypeHandle);
            // Sixteen reads: fifteen Find methods plus SelectTimeRank(1), wrapped in a lambda so
            // it fits Func<ICollection>.
            var reads = new Func<ICollection>[] { PhpAccess.FindCustomerMaster, PhpAccess.FindUsedCustomerMaster, PhpAccess.FindShopMaster,
                PhpAccess.FindPageView, PhpAccess.FindLogTable, PhpAccess.FindErrorTable, PhpAccess.FindTopics, PhpAccess.FindTokusyu,
                PhpAccess.FindSaishin, PhpAccess.FindHitosaraOshiraseboard, PhpAccess.FindHotpepperMessage, PhpAccess.FindUpdateCount,
                PhpAccess.FindTimeRankSchedule, () => PhpAccess.SelectTimeRank(1), PhpAccess.FindTimeRankTimer, PhpAccess.FindTimer };
            AppDomain.CurrentDomain.SetData("reads", reads.Select(read =>
            {
                // The lambda's method has no readable name, so it is labelled SelectTimeRank by
                // hand.
                string name = read.Method.Name.StartsWith("<") ? "SelectTimeRank" : read.Method.Name;
                try
                {
                    // Records the row count, or the exception's type name if a read throws, so the
                    // caller can tell the two outcomes apart.
                    return name + " " + read().Count;
                }
                catch (Exception e)
                {
                    return name + " " + e.GetType().Name;
                }
            }).ToArray());
            // Counts the queued entries whose Title ends with the failure suffix. LogQueue items
            // are cast to LogData before Title is read.
            AppDomain.CurrentDomain.SetData("failures", Log.LogQueue.ToArray().Count(l => ((LogData)l).Title.EndsWith("取得失敗")));
        }

        [Fact]
        public void UpdateByKeyOrKeyColumnChangesOnlyThatRow()
        {
            // Theme 2 and the second state row of theme 1 are each changed in one column and
            // written back whole.
            var theme = PhpAccess.SelectThemeMaster(2);
            theme.ThemeName = "変更";
            PhpAccess.UpdateThemeMaster(theme);
            var state = PhpAccess.SelectTimeRankStateByThemeId(1)[1];
            state.TimerState = "0";
            PhpAccess.UpdateTimeRankState(state);

            // Only the changed row differs: the names of the first three themes and the content
            // "1" states of shops 101 to 103 are checked side by side.
            Assert.Equal(new[] { "渋谷 居酒屋", "変更", "横浜 中華" }, PhpAccess.FindThemeMaster().Take(3).Select(t => t.ThemeName));
            Assert.Equal(new[] { "1", "0", "1" }, new long[] { 101, 102, 103 }.Select(s => PhpAccess.SelectTimeRankState(s, "1").TimerState));
            // The seeded values go back in, so that later tests see the data as seeded.
            theme.ThemeName = "新宿 焼肉";
            PhpAccess.UpdateThemeMaster(theme);
            state.TimerState = "1";
            PhpAccess.UpdateTimeRankState(state);
        }

        [Fact]
        public void WhitelistUpdatesOnlyListedColumns()
        {
            var shop = PhpAccess.SelectShopMaster(101L);
            shop.ShopName = "変更";
            shop.SortNum = 9;
            // The column list names only shop_name, so the changed SortNum is not written.
            PhpAccess.UpdateShopMaster(shop, new List<string> { "shop_name" });

            var stored = PhpAccess.SelectShopMaster(101L);
            Assert.Equal("変更", stored.ShopName);
            // 1 is the seeded SortNum, left as it was.
            Assert.Equal(1, stored.SortNum);
            stored.ShopName = "居酒屋 はなまる";
            // The overload without a list writes every column, which restores the seeded name.
            PhpAccess.UpdateShopMaster(stored);
        }

        [Fact]
        public void ViewTimerHasARowPerFilledSlotJoinedToTheShop()
        {
            var template = Fill<TimerTemplateEntity>();
            template.ShopID = 102;
            // Slots 2, 3 and 5 are null, and slots 6 to 24 are empty strings, so only slots 1 and
            // 4 hold a time.
            template.Time2 = template.Time3 = template.Time5 = null;
            for (int n = 6; n <= 24; n++)
            {
                typeof(TimerTemplateEntity).GetProperty("Time" + n).SetValue(template, "");
            }
            PhpAccess.InsertTimerTemplate(template);

            var rows = PhpAccess.FindViewTimer();
            // The view gives one row per filled slot, in slot order; empty and null slots give
            // none. The exact match expects no other timer template rows to be stored.
            Assert.Equal(new[] { template.Time1, template.Time4 }, rows.Select(r => r.Time));
            // Each row is joined to shop 102's seeded name and to server id 1, checked together as
            // one string.
            Assert.All(rows, r => Assert.Equal("焼肉 たけし1", r.ShopName + r.ServerID));
            var row = PhpAccess.SelectViewTimer(template.Time4, "1", template.YoubiID).Single();
            // The slot 4 row carries that slot's sub content, template and kuuseki ids together
            // with the template's ContentID, compared as one string.
            Assert.Equal(template.SubContentID4 + template.TemplateID4 + template.KuusekiId4 + template.ContentID, row.SubContentID + row.TemplateID + row.KuusekiId + row.ContentID);
            // Removes every template of shop 102, so later reads of the view start empty again.
            PhpAccess.DeleteTimerTemplate(102);
        }

        [Fact]
        public void DatesGoAsTextAndUnsetDatesAsNull()
        {
            var customer = Fill<CustomerMasterEntity>();
            customer.OrderDate = CommonDefine.NullDate;
            customer.KakinDate = new DateTime(2026, 12, 24, 23, 59, 58);
            PhpAccess.InsertCustomerMaster(customer);

            var stored = PhpAccess.SelectCustomerMaster(customer.BelmeniaID);
            // NullDate is the unset value, and it reads back as NullDate.
            Assert.Equal(CommonDefine.NullDate, stored.OrderDate);
            // A set date with seconds survives the round trip exactly.
            Assert.Equal(customer.KakinDate, stored.KakinDate);
            // The seeded c002 customer has no KakinDate, which reads back as NullDate.
            Assert.Equal(CommonDefine.NullDate, PhpAccess.SelectCustomerMaster("c002").KakinDate);
            PhpAccess.DeleteCustomerMaster(customer.BelmeniaID);
        }
    }
}

/*
 * Builds per-theme lists of daily "HH:mm" trigger times for theme types "1" and "2" and stores
 * them through PhpAccess. SetTimeRankTimer drives the flow: records from the newest four recorded
 * days are counted per minute and averaged per day. GetTimeRankTimerList picks at most 24 times
 * per type, which are written under shop ID 0. Each shop then gets a copy, topped up toward 24
 * from its page views by GetPageViewTimerList and stored by position through
 * WriteTimeRankTimerListToDB. All methods except GenerateRandomMinute catch and log their own
 * exceptions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ValriTia
{
    /// <summary>
    /// タイムランク解析クラス
    /// </summary>
    public static class TimeRankCalc
    {


        /// <summary>
        /// タイムランク設定タイマー取得
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        public static void SetTimeRankTimer(long prmThemeId, List<ShopThemeEntity> prmShopThemeList)
        {
            Log.Output(Log.LogKindInfo, "△テーマID:" + prmThemeId.ToString() + " タイムランク設定タイマ取得開始△", "対象店舗数:" + prmShopThemeList.Count.ToString() + "件", false);
            try
            {
                //登録済みのタイムランクリストを取得
                List<TimeRankEntity> timeRankList = GetTimeRankFromDB(prmThemeId, 4);

                //ユーザーページに掲載されている設定総数を取得
                int recruitShopNum = PhpAccess.SelectTimeRankShopNum(prmThemeId, "1").ShopNum;
                int ticketShopNum = PhpAccess.SelectTimeRankShopNum(prmThemeId, "2").ShopNum;

                //対象期間の登録日を取得
                List<string> recruitDayRegistered = new List<string>();
                List<string> ticketDayRegistered = new List<string>();

                //対象日の登録済みタイムランク数
                Dictionary<string, int> recruitRegisteredAverageDic = new Dictionary<string, int>();
                Dictionary<string, int> ticketRegisteredAverageDic = new Dictionary<string, int>();

                //開始時刻は0時から
                DateTime timeTmp = DateTime.Parse("1900/01/01 00:00:00");

                // Walks all 1440 minutes of one day; the 1900/01/01 date only carries the time,
                // since matching compares "HH:mm" strings.
                while (timeTmp < DateTime.Parse("1900/01/02 00:00:00"))
                {
                    //対象時刻の登録数
                    int recruitRegisteredNumber = 0;
                    int ticketRegisteredNumber = 0;

                    //対象日
                    foreach (TimeRankEntity timeRankEntity in timeRankList)
                    {
                        //対象時間の登録数の総数を出す
                        if (timeRankEntity.WriteDate.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo) == timeTmp.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo))
                        {
                            if (timeRankEntity.ThemeType == "1")
                            {
                                recruitRegisteredNumber++;

                            }
                            else if (timeRankEntity.ThemeType == "2")
                            {
                                ticketRegisteredNumber++;
                            }
                        }

                        //対象期間を出す
                        if (timeRankEntity.ThemeType == "1")
                        {
                            if (!recruitDayRegistered.Contains(timeRankEntity.WriteDate.ToShortDateString()))
                            {
                                recruitDayRegistered.Add(timeRankEntity.WriteDate.ToShortDateString());
                            }
                        }
                        else if (timeRankEntity.ThemeType == "2")
                        {
                            if (!ticketDayRegistered.Contains(timeRankEntity.WriteDate.ToShortDateString()))
                            {
                                ticketDayRegistered.Add(timeRankEntity.WriteDate.ToShortDateString());
                            }
                        }
                    }

                    //対象時間の登録数平均を抽出
                    int recruitAverage = 0;
                    if (recruitDayRegistered.Count > 0)
                    {
                        // Rounds up, dividing by the days that had any record of this type.
                        // Example: 5 records at 09:15 across 4 days gives 1.25, stored as 2; no
                        // days leaves 0.
                        recruitAverage = (int)Math.Ceiling((decimal)recruitRegisteredNumber / recruitDayRegistered.Count);
                    }

                    int ticketAverage = 0;
                    if (ticketDayRegistered.Count > 0)
                    {
                        ticketAverage = (int)Math.Ceiling((decimal)ticketRegisteredNumber / ticketDayRegistered.Count);
                    }

                    //時刻をDictionaryに記録
                    recruitRegisteredAverageDic.Add(timeTmp.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo), recruitAverage);
                    ticketRegisteredAverageDic.Add(timeTmp.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo), ticketAverage);

                    //加算
                    timeTmp = timeTmp.AddMinutes(1);
                }

                Log.Output(Log.LogKindInfo, "タイムランク集計完了", "テーマID:" + prmThemeId.ToString(),false);
                //掲載数に対する登録数の比
                List<string> recruitTimerList = GetTimeRankTimerList(recruitShopNum, recruitRegisteredAverageDic);
                List<string> ticketTimerList = GetTimeRankTimerList(ticketShopNum, ticketRegisteredAverageDic);

                Log.Output(Log.LogKindInfo, "タイムランク解析完了", "テーマID:" + prmThemeId.ToString(), false);

                // Called with 0, the same shop ID under which the theme-wide lists are written
                // next. That write also sorts both lists in place, so the copies below start
                // ascending.
                PhpAccess.DeleteTimeRankTimer(0, prmThemeId);
                WriteTimeRankTimerListToDB(prmThemeId, 0, "1", recruitTimerList);
                WriteTimeRankTimerListToDB(prmThemeId, 0, "2", ticketTimerList);

                foreach (ShopThemeEntity shopTheme in prmShopThemeList)
                {
                    long shopId = shopTheme.ShopID;
                    // Copies are needed because GetPageViewTimerList appends to the list it
                    // receives and the write sorts it in place; the shared lists must stay as they
                    // are for the next shop.
                    List<string> recruitShopTimerList = new List<string>(recruitTimerList);
                    List<string> ticketShopTimerList = new List<string>(ticketTimerList);

                    // GetTimeRankTimerList returns at most 24 times, so only shorter lists are
                    // topped up from page views.
                    if (recruitShopTimerList.Count < 24)
                    {
                        //PVで24件になるまで補完
                        recruitShopTimerList = GetPageViewTimerList(shopId, recruitShopTimerList);
                    }

                    if (ticketShopTimerList.Count < 24)
                    {
                        //PVで24件になるまで補完
                        ticketShopTimerList = GetPageViewTimerList(shopId, ticketShopTimerList);
                    }

                    WriteTimeRankTimerListToDB(prmThemeId, shopId, "1", recruitShopTimerList);
                    WriteTimeRankTimerListToDB(prmThemeId, shopId, "2", ticketShopTimerList);
                    // Flags the shop-theme row after both its lists are written; an exception for
                    // one shop skips every remaining shop, since the catch covers the whole loop.
                    shopTheme.TimeRankTimerExists = "1";
                    shopTheme.UpdateDate = DateTime.Now;
                    PhpAccess.UpdateShopTheme(shopTheme);
                }
                Log.Output(Log.LogKindInfo, "PV解析完了", "テーマID:" + prmThemeId.ToString(), false);
            }
            catch(Exception e)
            {
                Log.Output(Log.LogKindError, "タイムランク設定タイマ作成中にエラー発生", e.ToString(), false);
            }
            // Written whether or not the run above ended in an exception.
            Log.Output(Log.LogKindInfo, "▽テーマID:" + prmThemeId.ToString() + " タイムランク設定タイマ取得終了▽", "", false);
        }

        /// <summary>
        /// 平均リストから掲載件数の比で上位件数のリストを取得する
        /// </summary>
        /// <param name="prmShopCount">テーマ掲載店舗数</param>
        /// <param name="prmAverageDic">時刻別の登録数平均</param>
        /// <returns></returns>
        private static List<string> GetTimeRankTimerList(int prmShopCount, Dictionary<string, int> prmAverageDic)
        {
            List<string> resultList = new List<string>();

            try
            {
                int toriritsu = 1;
                // The threshold is 1% of the shop count, truncated, and at least 1. Example: 250
                // shops give 2, and 80 shops give 0, which becomes 1. A minute triggers only when
                // its average is strictly above the threshold.
                int registerBorder = (int)(prmShopCount * ((decimal)toriritsu / 100));
                if (registerBorder <= 0)
                {
                    registerBorder = 1;
                }

                // Rescans the day with a threshold one higher whenever a scan yields more than 24
                // times, so the result holds at most 24. Once the threshold exceeds every average,
                // the list is empty and the loop ends.
                while (true)
                {
                    // Starts at 05:00 today and steps through midnight back to 04:59; "HH:mm" keys
                    // wrap, so windows near midnight read the early-morning slots.
                    DateTime timeTmp = DateTime.Parse("05:00");

                    while (true)
                    {
                        if (prmAverageDic[timeTmp.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo)] > registerBorder)
                        {
                            //3区間に分割
                            List<int> recruitList = new List<int>();

                            // Splits the nine minutes starting at the triggering minute into three
                            // 3-minute segments and sums each one.
                            for (int i = 0; i < 3; i++)
                            {
                                int recruitListSum = 0;
                                int beginTime = 0;
                                for (int c = 0; c < 3; c++)
                                {
                                    beginTime = i * 3 + c;
                                    recruitListSum += prmAverageDic[timeTmp.AddMinutes(beginTime).ToString("HH:mm", DateTimeFormatInfo.InvariantInfo)];
                                }
                                recruitList.Add(recruitListSum);
                            }

                            //3区間の中で最低合計値を出している区間をピックアップ
                            int lowestBegin = 0;
                            int subLowestBegin = 0;

                            int totalRecruitLowest = int.MaxValue;
                            int tmpResult = 0;
                            foreach (var data in recruitList)
                            {
                                // <= keeps the last segment among equal sums. Example: offsets 0
                                // to 8 holding 3,1,0 2,2,2 0,4,1 give sums 4, 6 and 5, so
                                // lowestBegin is 0.
                                if (data <= totalRecruitLowest)
                                {
                                    totalRecruitLowest = data;
                                    lowestBegin = tmpResult * 3;
                                }
                                tmpResult += 1;
                            }
                            

                            //3分間の中で最大値を抜き出す。
                            subLowestBegin = lowestBegin;
                            int subTotalRecruitLowest = 0;
                            // Finds the peak inside the chosen segment, taking the first one on
                            // ties; if all values are zero it stays at the segment start. In the
                            // example that is offset 0, with value 3.
                            for (int l = 0; l < 3; l++)
                            {
                                int lowest = lowestBegin + l;
                                int low = prmAverageDic[timeTmp.AddMinutes(lowest).ToString("HH:mm", DateTimeFormatInfo.InvariantInfo)];
                                if (low > subTotalRecruitLowest)
                                {
                                    subTotalRecruitLowest = low;
                                    subLowestBegin = lowest;
                                }
                            }

                            //最終的に変化した区間を算出
                            int subLowestBeginEnd = subLowestBegin;

                            totalRecruitLowest = int.MaxValue;
                            // From the peak to the segment end, takes the lowest minute, the last
                            // one on ties. In the example offsets 0 to 2 hold 3,1,0, so the result
                            // is the triggering minute plus 2.
                            for (int s = subLowestBegin; s < (lowestBegin + 3); s++)
                            {
                                int total = prmAverageDic[timeTmp.AddMinutes(s).ToString("HH:mm", DateTimeFormatInfo.InvariantInfo)];
                                if (total <= totalRecruitLowest)
                                {
                                    totalRecruitLowest = total;
                                    subLowestBeginEnd = s;
                                }
                            }

                            string beginTimeGetPoint = timeTmp.AddMinutes(subLowestBeginEnd).ToString("HH:mm", DateTimeFormatInfo.InvariantInfo);
                            // Several triggering minutes can lead to the same time, which is
                            // stored only once.
                            if (!resultList.Contains(beginTimeGetPoint))
                            {
                                resultList.Add(beginTimeGetPoint);
                            }
                        }
                        timeTmp = timeTmp.AddMinutes(1);
                        if (timeTmp.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo) == "05:00")
                        {
                            break;
                        }

                        // Ends the scan once 25 times are collected, since the threshold will be
                        // raised anyway.
                        if (resultList.Count > 24)
                        {
                            break;
                        }
                    }
                    if (resultList.Count > 24)
                    {
                        registerBorder += 1;
                    }
                    else
                    {
                        break;
                    }
                    resultList.Clear();
                }

            }
            catch (Exception e)
            {
                // On an exception, the times collected so far are returned.
                Log.Output(Log.LogKindError, "タイムランク解析時にエラー発生", e.ToString(), false);
            }
            return resultList;
        }

        /// <summary>
        /// 登録済みタイムランクリストを取得
        /// </summary>
        /// <param name="prmThemeId"></param>
        /// <returns>タイムランクリスト</returns>
        public static List<TimeRankEntity> GetTimeRankFromDB(long prmThemeId, int prmDaysCount)
        {
            List<TimeRankEntity> timeRankList = new List<TimeRankEntity>();

            try
            {
                //まずはタイムランク取得
                List<TimeRankEntity> timeRankListAll = PhpAccess.SelectTimeRank(prmThemeId);

                //登録日リスト取得
                List<DateTime> todayList = new List<DateTime>();
                foreach (TimeRankEntity timeRankEntity in timeRankListAll)
                {
                    // Round-tripping through the short date string drops the time of day, so all
                    // records of one date map to one entry.
                    todayList.Add(DateTime.Parse(timeRankEntity.WriteDate.ToShortDateString()));
                }
                // Distinct dates, newest first. Example: records on days 2, 2, 5, 6, 7 and 9 with
                // prmDaysCount 4 keep days 9, 7, 6 and 5.
                todayList = todayList.Distinct().ToList();
                todayList.Sort();
                todayList.Reverse();

                //ログ用-
                StringBuilder logStr = new StringBuilder();
                //-ログ用

                int totalDays = 0;
                foreach (DateTime today in todayList)
                {
                    // Called once per kept date with the already loaded full list; results are
                    // appended in newest-first date order.
                    List<TimeRankEntity> list = PhpAccess.SelectTimeRank(prmThemeId, today, timeRankListAll);

                    timeRankList.AddRange(list);

                    totalDays++;
                    if (totalDays >= prmDaysCount)
                    {
                        break;
                    }
                }

                Log.Output(Log.LogKindInfo, "タイムランク解析用データ取得", "テーマID:" + prmThemeId.ToString() + "\r\n対象日:\r\n" + logStr.ToString(),false);
            }
            catch(Exception e)
            {
                // Records gathered before a failure are still returned.
                Log.Output(Log.LogKindError, "登録済みタイムランクリスト取得時にエラー発生", e.ToString(), false);
            }

            return timeRankList;
        }

        /// <summary>
        /// タイムランク設定タイマーが足りない分をページビューから補完
        /// </summary>
        /// <param name="prmShopId">ショップID</param>
        /// <param name="prmTimerList">タイムランク設定タイマーリスト</param>
        /// <returns>24件配列に満たされたタイムランク設定タイマーリスト</returns>
        public static List<string> GetPageViewTimerList(long prmShopId, List<string> prmTimerList)
        {
            // Not a copy: additions go into the caller's list. Because prmTimerList is the same
            // object, times added in earlier rounds below also show up when prmTimerList is
            // scanned.
            List<string> resultTimerList = prmTimerList;
            try
            {
                List<PageViewEntity> pageViewList = PhpAccess.SelectPageView(prmShopId);

                //データがあるか確認
                bool hasPageView = false;
                foreach (PageViewEntity pageView in pageViewList)
                {
                    if (pageView.PvTimeCount != 0)
                    {
                        hasPageView = true;
                        break;
                    }
                }

                // Only shops with at least one nonzero page-view count are filled; otherwise the
                // list comes back unchanged and an error is logged.
                if (pageViewList.Count > 0 & hasPageView)
                {
                    //空の場合
                    if (prmTimerList.Count <= 0)
                    {
                        Log.Output(Log.LogKindInfo, "タイムランクから取得した更新時刻なし", "", false);

                        int totalPvCount = 0;
                        foreach (PageViewEntity pageView in pageViewList)
                        {
                            totalPvCount += pageView.PvTimeCount;
                        }


                        Dictionary<string, int> baseDic = new Dictionary<string, int>();
                        int timerCount = 0;
                        foreach (PageViewEntity pageView in pageViewList)
                        {
                            int pvnum = 0;
                            if (totalPvCount > 0)
                            {
                                // Each hour's share of 24, rounded by decimal Math.Round's default
                                // to-even rule. Example: counts 50, 30 and 20 give 12, 7.2 to 7
                                // and 4.8 to 5, totalling 24. Hours that round to 0 get no entry
                                // yet.
                                pvnum = (int)Math.Round(24 * ((decimal)pageView.PvTimeCount / totalPvCount));
                            }
                            if (pvnum > 0)
                            {
                                //Keyが時刻
                                //Valueが本数
                                baseDic.Add(pageView.PvTime, pvnum);
                                timerCount += pvnum;
                            }
                        }

                        //ゼロ埋め処理
                        if (timerCount > 24)
                        {
                            timerCount = 24;
                        }
                        List<string> exceptTimeList = new List<string>();
                        // Each fill round picks the not-yet-picked page-view hour with the largest
                        // count, the last one on ties, zero counts included, and adds one timer to
                        // it. TryGetValue yields 0 for an hour without an entry, so such an hour
                        // gets its first timer.
                        for (int i = 0; i < (24 - timerCount); i++)
                        {
                            string minKey = "";
                            int minValue = 0;
                            foreach (PageViewEntity pageView in pageViewList)
                            {
                                if (!exceptTimeList.Contains(pageView.PvTime))
                                {
                                    if (pageView.PvTimeCount >= minValue)
                                    {
                                        minKey = pageView.PvTime;
                                        minValue = pageView.PvTimeCount;
                                    }
                                }
                            }
                            //0本に丸められた時刻は1本目として追加
                            int minCount;
                            baseDic.TryGetValue(minKey, out minCount);
                            baseDic[minKey] = minCount + 1;
                            exceptTimeList.Add(minKey);
                        }


                        //リストに記録
                        foreach (var dic in baseDic)
                        {

                            DateTime dt = CommonDefine.NullDate;
                            if (!DateTime.TryParse(dic.Key, out dt))
                            {
                                Log.Output(Log.LogKindError, "タイマ時刻変換エラー", "", false);
                            }

                            int countBegin = 0;
                            // Spreads an hour's timers evenly using integer division. Example: an
                            // hour starting at 09:00 with 3 timers gives 09:00, 09:20 and 09:40;
                            // with 7 timers the step is 8, ending at 09:48.
                            for (int i = 0; i < dic.Value; i++)
                            {
                                resultTimerList.Add(dt.AddMinutes(countBegin).ToString("HH:mm", DateTimeFormatInfo.InvariantInfo));
                                countBegin += (60 / dic.Value);
                            }
                        }
                    }
                    else if (prmTimerList.Count < 24)
                    {
                        Log.Output(Log.LogKindInfo, "タイムランクから取得した更新時刻が不足", "設定済みタイマー数:" + prmTimerList.Count.ToString(), false);

                        // Fixed before any addition, so exactly this many times are added.
                        int countDiff = 24 - prmTimerList.Count;

                        List<string> exceptTimeList = new List<string>();

                        for (int m = 0; m < countDiff; m++)
                        {

                            // Same pick as the fill rounds: the unpicked hour with the largest
                            // page-view count. PvTime's first two characters are taken as the
                            // hour, and its first three as "HH:".
                            string minKey = "";
                            int minValue = 0;
                            foreach (PageViewEntity pageView in pageViewList)
                            {
                                if (!exceptTimeList.Contains(pageView.PvTime))
                                {
                                    if (pageView.PvTimeCount >= minValue)
                                    {
                                        minKey = pageView.PvTime;
                                        minValue = pageView.PvTimeCount;
                                    }
                                }
                            }
                            exceptTimeList.Add(minKey);
                            //PVは時までしか出てない

                            //該当する時刻が一致するリスト
                            List<string> possibleList = new List<string>();
                            foreach (string rs in prmTimerList)
                            {
                                if (rs.Substring(0, 2) == minKey.Substring(0, 2))
                                {
                                    possibleList.Add(rs);
                                }
                            }

                            //該当する時刻が存在しない場合は、ランダム時刻を発行
                            if (possibleList.Count <= 0)
                            {
                                // When no existing time falls in that hour, the minute comes from
                                // a Random seeded by the hour, so the same hour yields the same
                                // minute on every call.
                                resultTimerList.Add(minKey.Substring(0, 3) + GenerateRandomMinute(Int32.Parse(minKey.Substring(0, 2))));
                            }
                            else
                            {
                                //存在する場合は、

                                int subLowestBegin = 0;
                                int lastDiff = 0;
                                string possibleTimer = "";
                                // Finds the widest gap between consecutive existing minutes of the
                                // hour, measuring the last one to 60, and aims at its middle; this
                                // assumes possibleList ascends by minute. Example: 09:10 and 09:40
                                // give gaps of 30 and 20, so the candidate is 09:25.
                                for (int i = 0; i < possibleList.Count; i++)
                                {

                                    int rg = 0;
                                    int rgn = 0;

                                    rg = Int32.Parse(possibleList[i].Substring(3, 2));
                                    if (i < possibleList.Count - 1)
                                    {
                                        rgn = Int32.Parse(possibleList[i + 1].Substring(3, 2));
                                    }
                                    else
                                    {
                                        rgn = 60;
                                    }

                                    int diff = (rgn - rg);

                                    if (diff > lastDiff)
                                    {
                                        lastDiff = diff;
                                        subLowestBegin = rg;
                                    }

                                    possibleTimer = (possibleList[0].Substring(0, 2) + ":" + (subLowestBegin + (lastDiff / 2)).ToString("00"));

                                    // If the candidate is already taken, the gap before the
                                    // current time, measured from the previous time or from minute
                                    // 0, is also tried.
                                    if (resultTimerList.Contains(possibleTimer))
                                    {
                                        rg = 0;
                                        rgn = 0;
                                        rgn = Int32.Parse(possibleList[i].Substring(3, 2));
                                        if (i > 0)
                                        {
                                            rg = Int32.Parse(possibleList[i - 1].Substring(3, 2));
                                        }
                                        else
                                        {
                                            rg = 0;
                                        }
                                        diff = (rgn - rg);
                                        if (diff > lastDiff)
                                        {
                                            lastDiff = diff;
                                            subLowestBegin = rg;

                                            possibleTimer = (possibleList[0].Substring(0, 2) + ":" + (subLowestBegin + (lastDiff / 2)).ToString("00"));
                                        }

                                    }
                                }
                                // Still taken: tries 5, 10, 15 minutes later and so on within the
                                // same day, then the same steps earlier. If none is free, a
                                // duplicate error is logged and the time is added anyway.
                                if (resultTimerList.Contains(possibleTimer))
                                {
                                    bool getSp = false;

                                    //後ろに寄せる
                                    DateTime dt = DateTime.ParseExact(possibleTimer, "HH:mm", null);
                                    for (int i = 0; i < 100; i++)
                                    {
                                        DateTime itime = dt.AddMinutes(5 * (i + 1));
                                        if (itime.Day != dt.Day)
                                        {
                                            break;
                                        }

                                        if (!resultTimerList.Contains(itime.ToString("HH:mm")))
                                        {
                                            getSp = true;
                                            possibleTimer = itime.ToString("HH:mm");
                                            break;
                                        }
                                    }

                                    //前に寄せる

                                    if (!getSp)
                                    {
                                        for (int i = 0; i < 100; i++)
                                        {
                                            DateTime itime = dt.AddMinutes(-5 * (i + 1));
                                            if (itime.Day != dt.Day)
                                            {
                                                break;
                                            }

                                            if (!resultTimerList.Contains(itime.ToString("HH:mm")))
                                            {
                                                getSp = true;
                                                possibleTimer = itime.ToString("HH:mm");
                                                break;
                                            }
                                        }
                                    }
                                    if (resultTimerList.Contains(possibleTimer))
                                    {

                                        Log.Output(Log.LogKindError, "タイムランクタイマー重複[" + prmShopId.ToString() + "]", "", false);
                                    }
                                }

                                resultTimerList.Add(possibleTimer);
                            }
                        }
                    }
                }
                else
                {
                    Log.Output(Log.LogKindError, "PV未取得です", "shopID:" + prmShopId.ToString(), false);
                }
            }
            catch(Exception e)
            {
                Log.Output(Log.LogKindError, "PVでタイムランク設定タイマー補完時にエラー発生", e.ToString(), false);
            }

            return resultTimerList;
        }

        /// <summary>
        /// 指定のタイムランク設定時刻一覧をDBに記録
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        /// <param name="prmShopId">ショップID</param>
        /// <param name="prmThemeType">テーマ番号</param>
        /// <param name="prmTimerList">タイムランク設定時刻一覧</param>
        public static void WriteTimeRankTimerListToDB(long prmThemeId, long prmShopId, string prmThemeType, List<string> prmTimerList)
        {
            try
            {
                DateTime registTime = DateTime.Now;
                // Sorts the caller's list in place; zero-padded "HH:mm" strings sort
                // chronologically, and timer IDs 1, 2, 3 and so on follow that order.
                prmTimerList.Sort();
                int timerId = 1;

                foreach (string timer in prmTimerList)
                {
                    // A ThemeID of 0 in the returned entity is read as no existing row for this
                    // shop, theme, type and ID.
                    TimeRankTimerEntity timeRankTimerEntity = PhpAccess.SelectTimeRankTimer(prmShopId, prmThemeId, prmThemeType, timerId);

                    if (timeRankTimerEntity.ThemeID != 0)
                    {
                        //存在する場合
                        if (timeRankTimerEntity.Time != timer)
                        {
                            timeRankTimerEntity.Time = timer;
                            timeRankTimerEntity.UpdateDate = registTime;
                            PhpAccess.UpdateTimeRankTimer(timeRankTimerEntity);
                        }
                    }
                    else
                    {
                        //存在しない場合
                        timeRankTimerEntity.ShopID = prmShopId;
                        timeRankTimerEntity.ThemeID = prmThemeId;
                        timeRankTimerEntity.ThemeType = prmThemeType;
                        timeRankTimerEntity.TimerID = timerId;
                        timeRankTimerEntity.Time = timer;
                        timeRankTimerEntity.RegistDate = registTime;
                        timeRankTimerEntity.UpdateDate = registTime;
                        PhpAccess.InsertTimeRankTimer(timeRankTimerEntity);
                    }
                    // Rows with IDs beyond the list length are not touched here; an exception
                    // stops the remaining writes, while earlier ones stay.
                    timerId++;
                }
            }
            catch (Exception e)
            {
                Log.Output(Log.LogKindError, "タイムランクタイマー書き込み時にエラー発生", e.ToString(), false);
            }
        }

        /// <summary>
        /// ランダムで時刻(分)を出す
        /// </summary>
        /// <param name="prmSeed">時刻</param>
        /// <returns></returns>
        private static string GenerateRandomMinute(int prmSeed)
        {
            // Seeding with the hour makes the result repeat for the same hour; the value runs from
            // 0 to 59 and is formatted as two digits.
            Random random = new Random(prmSeed);
            int minute = random.Next(60);
            return minute.ToString("00");
        }
    }
}

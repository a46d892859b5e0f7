/*
 * Reads rows of the t_timerank_timer table from a remote HTTP endpoint and turns them into
 * TimeRankTimerEntity objects. FindTimeRankTimer walks through pages of up to 10000 rows. The two
 * SelectTimeRankTimer overloads post an encrypted JSON filter, either by shop or by shop, theme
 * and theme type. Each request is tried up to five times, and each reply is decrypted,
 * deserialized into a list of string-keyed dictionaries and checked field by field. Rows with a
 * bad or empty required field are logged and dropped and the rest are returned; if a call never
 * succeeds, one failure entry is logged and the list built so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;

namespace ValriTia
{
    public static partial class PhpAccess
    {
        /// <summary>
        /// Collects every row of t_timerank_timer by requesting page 1, 2, 3 and so on, each capped
        /// at 10000 rows, and appends the valid rows of every page to one list. Paging ends on the
        /// raw reply "1011", after page 300, or when a page fails five times in a row. In that last
        /// case the rows already gathered are still returned.
        /// </summary>
        public static List<TimeRankTimerEntity> FindTimeRankTimer()
        {
            // Becomes true once any page has been deserialized. A later page that fails five times
            // sets it back to false, so the final failure log is written even though the earlier
            // pages are kept.
            var success = false;
            var response = string.Empty;
            var json = string.Empty;
            var listTimeRankTimer = new List<TimeRankTimerEntity>();

            // At most 300 pages are requested, so with 10000 rows per page the method can return
            // at most 3,000,000 rows. An empty page does not stop the loop; only the "1011" reply,
            // this cap or a failed page does.
            for (var i = 1; i <= 300; i++)
            {
                var received = false;  // 取得できたか.
                // There are up to five attempts per page. For page 3 the request path ends in
                // table:t_timerank_timer/mode:find/limit:10000/page:3/, and the body is just json=
                // with no filter.
                for (var count = 0; count < 5; count++)
                {
                    using (var web = GetWebClient())
                    {
                        try
                        {
                            // The raw reply is compared with "1011" before decryption, so that
                            // code is recognized only when it arrives undecrypted.
                            response = web.UploadString(Url + "table:t_timerank_timer/mode:find/limit:10000/page:" + i.ToString() + "/", "json=");

                            // 1011は取得失敗の場合のエラーコード...
                            if (response == "1011")
                            {
                                // Marking the page as received lets the outer loop see the code
                                // and stop paging, instead of treating the page as failed.
                                received = true;
                                break;  // このエラーのときはリトライしない.
                            }

                            // Decryption happens inside the try, so an exception while decrypting
                            // is retried like a network error. A reply that decrypts without error
                            // ends the attempts, even if it comes out empty.
                            response = DecryptJsonString(response);
                            received = true;
                            break;
                        }
                        catch (Exception e)
                        {
                            // The exception text replaces the response so that the final failure
                            // log shows the last error. Because nothing follows the catch, the for
                            // loop then simply moves on to the next attempt.
                            response = e.ToString();
                        }
                    }
                }

                // 5回とも失敗したときは中断.
                if (!received)
                {
                    // Leaving after five exceptions ends paging entirely. Later pages are not
                    // fetched, and success is false even if earlier pages filled the list.
                    success = false;
                    break;
                }

                // An empty decrypted reply skips this page without deserializing it, and paging
                // continues with the next page number.
                if (response != string.Empty)
                {
                    // This can match only through the received branch above, where response still
                    // holds the undecrypted code. The break leaves the page loop and ends the
                    // fetch.
                    if (response == "1011")
                    {
                        break;  // このエラーのときはリトライしない.
                    }

                    var jss = new JavaScriptSerializer();
                    // Deserialize, the dictionary lookups and the string casts below all run
                    // outside any try. A malformed body, a missing key or a non-string value
                    // therefore throws out of the method instead of being retried or skipped.
                    var listDictionary = jss.Deserialize<List<Dictionary<string, object>>>(response);

                    // This is set before the rows are checked, so a page whose rows are all
                    // rejected still counts as a success.
                    success = true;

                    // データを構造体に移し替え.
                    if (listDictionary.Count > 0)
                    {
                        // Each row is checked on its own: every field problem is appended to
                        // message as one line, and only a row whose message stays empty is added
                        // to the list. A JSON null reaches the casts as null and is then handled
                        // as an empty field.
                        foreach (var dic in listDictionary)
                        {
                            // データを構造体に.
                            var shopId = (string)dic["shop_id"];
                            var themeId = (string)dic["theme_id"];
                            var themeType = (string)dic["theme_type"];
                            var timerId = (string)dic["timer_id"];
                            var time = (string)dic["time"];
                            var registDate = (string)dic["regist_date"];
                            var updateDate = (string)dic["update_date"];
                            var message = new StringBuilder();
                            var timeRankTimer = new TimeRankTimerEntity();

                            // ショップID.
                            if (!string.IsNullOrEmpty(shopId))
                            {
                                // long.TryParse with the default integer style accepts an optional
                                // sign and surrounding white space. Text like "12a", or a value
                                // above long.MaxValue, fails and is reported with the raw text in
                                // brackets.
                                var tempLong = 0L;
                                if (long.TryParse(shopId, out tempLong))
                                {
                                    timeRankTimer.ShopID = tempLong;
                                }
                                else
                                {
                                    message.Append("shop_idエラー[" + shopId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("shop_idが空です\r\n");
                            }

                            // テーマID.
                            if (!string.IsNullOrEmpty(themeId))
                            {
                                var tempLong = 0L;
                                if (long.TryParse(themeId, out tempLong))
                                {
                                    timeRankTimer.ThemeID = tempLong;
                                }
                                else
                                {
                                    message.Append("theme_idエラー[" + themeId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("theme_idが空です\r\n");
                            }

                            // 種別.
                            if (!string.IsNullOrEmpty(themeType))
                            {
                                // Theme type is kept as text with no further check; only an empty
                                // or null value rejects the row.
                                timeRankTimer.ThemeType = themeType;
                            }
                            else
                            {
                                message.Append("theme_typeが空です\r\n");
                            }

                            // タイマーID.
                            if (!string.IsNullOrEmpty(timerId))
                            {
                                var tempId = 0;
                                // Timer IDs are parsed as int. "2147483648" overflows, TryParse
                                // returns false, and the row is dropped with a timer_id error even
                                // though the text is numeric.
                                if (int.TryParse(timerId, out tempId))
                                {
                                    timeRankTimer.TimerID = tempId;
                                }
                                else
                                {
                                    message.Append("timer_idエラー[" + timerId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("timer_idが空です\r\n");
                            }

                            // 時間.
                            timeRankTimer.Time = time;

                            // 登録日時.
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                // Both dates are optional: an empty or null regist_date or
                                // update_date adds no error and leaves the entity's own initial
                                // value. A non-empty string that DateTime.TryParse rejects under
                                // the current culture drops the row. The time value above is
                                // copied as is, even when it is null.
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out tempDate))
                                {
                                    timeRankTimer.RegistDate = tempDate;
                                }
                                else
                                {
                                    message.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            // 更新日時.
                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out tempDate))
                                {
                                    timeRankTimer.UpdateDate = tempDate;
                                }
                                else
                                {
                                    message.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            // エラーがあったかどうか.
                            if (!string.IsNullOrEmpty(message.ToString()))
                            {
                                // For example, an empty shop_id and timer_id "x" give two error
                                // lines followed by this summary line naming ShopID[] and
                                // TimerID[x]. The whole text is logged once per rejected row.
                                message.Append("ShopID[" + shopId + "]TimerID[" + timerId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", message.ToString(), false);
                            }
                            else
                            {
                                // Rows are appended in the order the server returned them, and
                                // duplicates are not detected.
                                listTimeRankTimer.Add(timeRankTimer);
                            }
                        }
                    }
                }
            }

            // The entry records the last reply or exception text held in response. The list is
            // returned either way, so a failure shows up only in the log.
            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }

            // The list holds only the fully valid rows from every page read before paging stopped.
            return listTimeRankTimer;
        }

        /// <summary>
        /// Fetches the rows of one shop with a single filtered request, retried up to five times.
        /// Rows are checked and skipped exactly as in FindTimeRankTimer, and a successful reply
        /// with no rows yields an empty list.
        /// </summary>
        public static List<TimeRankTimerEntity> SelectTimeRankTimer(long prmShopId)
        {
            var success = false;
            var response = string.Empty;
            var json = string.Empty;
            var listTimeRankTimer = new List<TimeRankTimerEntity>();

            for (var count = 0; count < 5; count++)
            {
                // For prmShopId 42 the payload is [{"json":{"shop_id":"42"}}]. The number is
                // quoted as a string, and the whole text is encrypted before it is posted as the
                // json form field.
                json = "[{\"json\":{\"shop_id\":\"" + prmShopId + "\"}}]";
                using (var web = GetWebClient())
                {
                    // This header matches the key=value form body that UploadString posts.
                    web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        response = web.UploadString(Url + "table:t_timerank_timer/mode:select/", "json=" + EncryptJsonString(json));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception e)
                    {
                        // continue starts the next attempt, so an exception never reaches the
                        // parsing below. After the fifth exception, its text is what the failure
                        // log shows.
                        response = e.ToString();
                        continue;
                    }
                }

                // An empty reply is treated like a failed attempt: success stays false and the
                // loop tries again.
                if (response != string.Empty)
                {
                    var jss = new JavaScriptSerializer();
                    var listDictionary = jss.Deserialize<List<Dictionary<string, object>>>(response);

                    // データを構造体に移し替え.
                    if (listDictionary.Count > 0)
                    {
                        foreach (var dic in listDictionary)
                        {
                            // データを構造体に.
                            var shopId = (string)dic["shop_id"];
                            var themeId = (string)dic["theme_id"];
                            var themeType = (string)dic["theme_type"];
                            var timerId = (string)dic["timer_id"];
                            var time = (string)dic["time"];
                            var registDate = (string)dic["regist_date"];
                            var updateDate = (string)dic["update_date"];
                            var message = new StringBuilder();
                            // A new entity is made for each row, so values from a rejected row
                            // never carry into the next one.
                            var timeRankTimer = new TimeRankTimerEntity();

                            // ショップID.
                            if (!string.IsNullOrEmpty(shopId))
                            {
                                var tempLong = 0L;
                                if (long.TryParse(shopId, out tempLong))
                                {
                                    timeRankTimer.ShopID = tempLong;
                                }
                                else
                                {
                                    message.Append("shop_idエラー[" + shopId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("shop_idが空です\r\n");
                            }

                            // テーマID.
                            if (!string.IsNullOrEmpty(themeId))
                            {
                                var tempLong = 0L;
                                if (long.TryParse(themeId, out tempLong))
                                {
                                    timeRankTimer.ThemeID = tempLong;
                                }
                                else
                                {
                                    message.Append("theme_idエラー[" + themeId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("theme_idが空です\r\n");
                            }

                            // 種別.
                            if (!string.IsNullOrEmpty(themeType))
                            {
                                timeRankTimer.ThemeType = themeType;
                            }
                            else
                            {
                                message.Append("theme_typeが空です\r\n");
                            }

                            // タイマーID.
                            if (!string.IsNullOrEmpty(timerId))
                            {
                                var tempId = 0;
                                if (int.TryParse(timerId, out tempId))
                                {
                                    timeRankTimer.TimerID = tempId;
                                }
                                else
                                {
                                    message.Append("timer_idエラー[" + timerId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("timer_idが空です\r\n");
                            }

                            // 時間.
                            timeRankTimer.Time = time;

                            // 登録日時.
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out tempDate))
                                {
                                    timeRankTimer.RegistDate = tempDate;
                                }
                                else
                                {
                                    message.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            // 更新日時.
                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out tempDate))
                                {
                                    timeRankTimer.UpdateDate = tempDate;
                                }
                                else
                                {
                                    message.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            // エラーがあったかどうか.
                            if (!string.IsNullOrEmpty(message.ToString()))
                            {
                                message.Append("ShopID[" + shopId + "]TimerID[" + timerId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", message.ToString(), false);
                            }
                            else
                            {
                                listTimeRankTimer.Add(timeRankTimer);
                            }
                        }
                    }

                    // Any non-empty reply ends the retries, even one whose rows were all rejected.
                    success = true;
                    break;
                }
            }

            // This is reached only when all five attempts threw or came back empty. The log pairs
            // the plain-text request with the last reply.
            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }

            return listTimeRankTimer;
        }

        /// <summary>
        /// Narrows the select to one shop, one theme and one theme type. Reply handling, retries
        /// and logging are the same as in the shop-only overload.
        /// </summary>
        public static List<TimeRankTimerEntity> SelectTimeRankTimer(long prmShopId, long prmThemeId, string prmThemeType)
        {
            var success = false;
            var response = string.Empty;
            var json = string.Empty;
            var listTimeRankTimer = new List<TimeRankTimerEntity>();

            for (var count = 0; count < 5; count++)
            {
                // For shop 42, theme 7 and type "a" the payload is
                // [{"json":{"shop_id":"42","theme_id":"7","theme_type":"a"}}].
                json = "[{\"json\":{\"shop_id\":\"" + prmShopId + "\",\"theme_id\":\"" + prmThemeId + "\",\"theme_type\":\"" + prmThemeType + "\"}}]";
                using (var web = GetWebClient())
                {
                    web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        response = web.UploadString(Url + "table:t_timerank_timer/mode:select/", "json=" + EncryptJsonString(json));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception e)
                    {
                        response = e.ToString();
                        continue;
                    }
                }

                if (response != string.Empty)
                {
                    var jss = new JavaScriptSerializer();
                    var listDictionary = jss.Deserialize<List<Dictionary<string, object>>>(response);

                    // データを構造体に移し替え.
                    if (listDictionary.Count > 0)
                    {
                        foreach (var dic in listDictionary)
                        {
                            // データを構造体に.
                            var shopId = (string)dic["shop_id"];
                            var themeId = (string)dic["theme_id"];
                            var themeType = (string)dic["theme_type"];
                            var timerId = (string)dic["timer_id"];
                            var time = (string)dic["time"];
                            var registDate = (string)dic["regist_date"];
                            var updateDate = (string)dic["update_date"];
                            var message = new StringBuilder();
                            var timeRankTimer = new TimeRankTimerEntity();

                            // ショップID.
                            if (!string.IsNullOrEmpty(shopId))
                            {
                                var tempLong = 0L;
                                if (long.TryParse(shopId, out tempLong))
                                {
                                    timeRankTimer.ShopID = tempLong;
                                }
                                else
                                {
                                    message.Append("shop_idエラー[" + shopId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("shop_idが空です\r\n");
                            }

                            // テーマID.
                            if (!string.IsNullOrEmpty(themeId))
                            {
                                var tempLong = 0L;
                                if (long.TryParse(themeId, out tempLong))
                                {
                                    timeRankTimer.ThemeID = tempLong;
                                }
                                else
                                {
                                    message.Append("theme_idエラー[" + themeId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("theme_idが空です\r\n");
                            }

                            // 種別.
                            if (!string.IsNullOrEmpty(themeType))
                            {
                                timeRankTimer.ThemeType = themeType;
                            }
                            else
                            {
                                message.Append("theme_typeが空です\r\n");
                            }

                            // タイマーID.
                            if (!string.IsNullOrEmpty(timerId))
                            {
                                var tempId = 0;
                                if (int.TryParse(timerId, out tempId))
                                {
                                    timeRankTimer.TimerID = tempId;
                                }
                                else
                                {
                                    message.Append("timer_idエラー[" + timerId + "]\r\n");
                                }
                            }
                            else
                            {
                                message.Append("timer_idが空です\r\n");
                            }

                            // 時間.
                            timeRankTimer.Time = time;

                            // 登録日時.
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out tempDate))
                                {
                                    timeRankTimer.RegistDate = tempDate;
                                }
                                else
                                {
                                    message.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            // 更新日時.
                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out tempDate))
                                {
                                    timeRankTimer.UpdateDate = tempDate;
                                }
                                else
                                {
                                    message.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            // エラーがあったかどうか.
                            if (!string.IsNullOrEmpty(message.ToString()))
                            {
                                message.Append("ShopID[" + shopId + "]TimerID[" + timerId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", message.ToString(), false);
                            }
                            else
                            {
                                listTimeRankTimer.Add(timeRankTimer);
                            }
                        }
                    }

                    // The returned list can hold several timers for the same shop, theme and type,
                    // one for each valid row.
                    success = true;
                    break;
                }
            }

            if (!success)
            {
                // Both overloads log under the same title, so the json text in the entry is what
                // tells them apart.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }

            return listTimeRankTimer;
        }
    }
}

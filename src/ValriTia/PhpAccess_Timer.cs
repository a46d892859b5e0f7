/*
 * Reads and writes rows of the t_timer table through the same remote HTTP endpoint, mapping them
 * to and from TimerEntity. FindTimer pages through all rows, and the two SelectTimer overloads
 * filter by shop and content, and optionally by timer. UpdateTimer, InsertTimer and DeleteTimer
 * send changes. Reads follow one pattern: up to five attempts, then decrypt, deserialize to
 * dictionaries, check each field and keep only rows with no error. Writes build a JSON payload and
 * encrypt it, treat only a raw reply of exactly "0" as success, and after five misses log the
 * payload and the last reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;

namespace ValriTia
{
    public static partial class PhpAccess
    {
        /// <summary>
        /// Reads all of t_timer page by page with the same scheme as the time-rank read: 10000 rows
        /// per page, pages 1 to 300 and five attempts per page. The raw "1011" reply ends the scan,
        /// and five exceptions in a row abort it, returning the rows gathered so far.
        /// </summary>
        public static List<TimerEntity> FindTimer()
        {
            var success = false;
            var response = string.Empty;
            var listTimer = new List<TimerEntity>();

            // An empty page does not end the scan; only the raw "1011" reply, the 300-page cap or
            // five failed attempts do.
            for (var i = 1; i <= 300; i++)
            {
                var received = false;  // 取得できたか.
                for (var count = 0; count < 5; count++)
                {
                    // Each attempt gets a client from GetWebClient, and the using block disposes
                    // of it before the next attempt.
                    using (var web = GetWebClient())
                    {
                        try
                        {
                            // The body json= carries no filter, and no Content-Type header is
                            // added here, unlike in the select and write calls.
                            response = web.UploadString(Url + "table:t_timer/mode:find/limit:10000/page:" + i.ToString() + "/", "json=");

                            // 1011は取得失敗の場合のエラーコード...
                            if (response == "1011")
                            {
                                // Counting "1011" as received keeps it from being retried; the
                                // outer loop then stops paging on it.
                                received = true;
                                break;  // このエラーのときはリトライしない.
                            }

                            // Decryption sits inside the try, so an exception while decrypting is
                            // retried like a network error.
                            response = DecryptJsonString(response);
                            received = true;
                            break;
                        }
                        catch (Exception e)
                        {
                            // After the exception text is recorded, the for loop goes straight to
                            // the next attempt. That text becomes the failure log entry if all
                            // five attempts throw.
                            response = e.ToString();
                        }
                    }
                }

                // 5回とも失敗したときは中断.
                if (!received)
                {
                    // Aborting here also cancels the earlier success, so a failure in the middle
                    // of the scan is logged even though the pages before it are returned.
                    success = false;
                    break;
                }

                if (response != string.Empty)
                {
                    // Only the undecrypted code from the received branch can match here, because
                    // every other reply has been decrypted.
                    if (response == "1011")
                    {
                        break;  // このエラーのときはリトライしない.
                    }

                    var jss = new JavaScriptSerializer();
                    // The reply must be a JSON array of objects; each object becomes a dictionary
                    // keyed by column name.
                    var listDictionary = jss.Deserialize<List<Dictionary<string, object>>>(response);

                    // This is set before the rows are checked, so a page of rejected rows still
                    // counts as read.
                    success = true;

                    // Deserialize, the dictionary indexer and the string casts are all outside any
                    // try. A malformed body, or a row missing any of the eight keys read below,
                    // throws out of the method.
                    if (listDictionary.Count > 0)
                    {
                        // データを構造体に移し替え.
                        foreach (var dic in listDictionary)
                        {
                            // データを構造体に.
                            var shopId = (string)dic["shop_id"];
                            var contentId = (string)dic["content_id"];
                            var timerId = (string)dic["timer_id"];
                            var time = (string)dic["time"];
                            var subContentId = (string)dic["sub_content_id"];
                            var templateId = (string)dic["template_id"];
                            var registDate = (string)dic["regist_date"];
                            var updateDate = (string)dic["update_date"];
                            var message = new StringBuilder();
                            // A new entity for each row keeps values from a rejected row out of
                            // the next one.
                            var timer = new TimerEntity();

                            // ショップID.
                            if (!string.IsNullOrEmpty(shopId))
                            {
                                // shop_id must parse as a long. An empty string or null is
                                // reported as empty, while text like "1.5" fails TryParse and is
                                // logged in brackets.
                                var tempLong = 0L;
                                if (long.TryParse(shopId, out tempLong))
                                {
                                    timer.ShopID = tempLong;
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

                            // コンテンツID.
                            if (!string.IsNullOrEmpty(contentId))
                            {
                                // Content IDs stay as strings, unlike the numeric shop and timer
                                // IDs, and are only checked for being non-empty.
                                timer.ContentID = contentId;
                            }
                            else
                            {
                                message.Append("content_idが空です\r\n");
                            }

                            // タイマーID.
                            if (!string.IsNullOrEmpty(timerId))
                            {
                                var tempId = 0;
                                // timer_id is an int, so "3000000000" is above int.MaxValue
                                // (2147483647), fails to parse and rejects the row.
                                if (int.TryParse(timerId, out tempId))
                                {
                                    timer.TimerID = tempId;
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
                            timer.Time = time;

                            // サブＩＤ.
                            timer.SubContentID = subContentId;

                            // テンプレートＩＤ.
                            if (!string.IsNullOrEmpty(templateId))
                            {
                                // template_id is optional: an empty or null value leaves
                                // TemplateID at the entity's initial value with no error, while
                                // non-numeric text rejects the row. The time and sub_content_id
                                // values above are copied as is, nulls included.
                                var tempId = 0;
                                if (int.TryParse(templateId, out tempId))
                                {
                                    timer.TemplateID = tempId;
                                }
                                else
                                {
                                    message.Append("template_idエラー[" + templateId + "]\r\n");
                                }
                            }

                            // 登録日時.
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                // Both dates are optional in the same way; only a non-empty value
                                // that DateTime.TryParse cannot read under the current culture
                                // adds an error.
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out tempDate))
                                {
                                    timer.RegistDate = tempDate;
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
                                    timer.UpdateDate = tempDate;
                                }
                                else
                                {
                                    message.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            // エラーがあったかどうか.
                            if (!string.IsNullOrEmpty(message.ToString()))
                            {
                                // The summary names the row only by shop and timer ID. Two
                                // rejected rows with different contents but the same pair
                                // therefore produce identical final lines.
                                message.Append("ShopID[" + shopId + "]TimerID[" + timerId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", message.ToString(), false);
                            }
                            else
                            {
                                listTimer.Add(timer);
                            }
                        }
                    }
                }
            }

            if (!success)
            {
                // Unlike the other read methods, this entry logs only the last reply or exception
                // text, without the request json.
                Log.Output(Log.LogKindError, "全件取得失敗", response, false);
            }

            // Returns an empty list when nothing was read, and a partial list when paging stopped
            // partway.
            return listTimer;
        }

        /// <summary>
        /// Fetches the timers of one shop and content with one filtered request, retried up to five
        /// times. Any non-empty reply ends the retries, and its valid rows are returned.
        /// </summary>
        public static List<TimerEntity> SelectTimer(long prmShopId, string prmContentId)
        {
            var success = false;
            var response = string.Empty;
            var json = string.Empty;
            var listTimer = new List<TimerEntity>();

            for (var count = 0; count < 5; count++)
            {
                // For shop 42 and content "c1" the payload is
                // [{"json":{"shop_id":"42","content_id":"c1"}}], which is encrypted and sent as
                // the json form field.
                json = "[{\"json\":{\"shop_id\":\"" + prmShopId + "\",\"content_id\":\"" + prmContentId + "\"}}]";
                using (var web = GetWebClient())
                {
                    // The header is set because the body is a form field of the shape
                    // json=<encrypted text>.
                    web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        response = web.UploadString(Url + "table:t_timer/mode:select/", "json=" + EncryptJsonString(json));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception e)
                    {
                        // continue skips the parsing for this attempt. After five exceptions the
                        // loop ends with success false, and the exception text is logged.
                        response = e.ToString();
                        continue;
                    }
                }

                // A reply that is empty after decryption is retried just like an exception.
                if (response != string.Empty)
                {
                    var jss = new JavaScriptSerializer();
                    // The reply is expected in the same array-of-objects shape as the paged read.
                    // An empty array leaves the list empty but still counts as a success.
                    var listDictionary = jss.Deserialize<List<Dictionary<string, object>>>(response);

                    // データを構造体に移し替え.
                    if (listDictionary.Count > 0)
                    {
                        foreach (var dic in listDictionary)
                        {
                            // データを構造体に.
                            var shopId = (string)dic["shop_id"];
                            var contentId = (string)dic["content_id"];
                            var timerId = (string)dic["timer_id"];
                            var time = (string)dic["time"];
                            var subContentId = (string)dic["sub_content_id"];
                            var templateId = (string)dic["template_id"];
                            var registDate = (string)dic["regist_date"];
                            var updateDate = (string)dic["update_date"];
                            var message = new StringBuilder();
                            var timer = new TimerEntity();

                            // ショップID.
                            if (!string.IsNullOrEmpty(shopId))
                            {
                                var tempLong = 0L;
                                if (long.TryParse(shopId, out tempLong))
                                {
                                    timer.ShopID = tempLong;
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

                            // コンテンツID.
                            if (!string.IsNullOrEmpty(contentId))
                            {
                                timer.ContentID = contentId;
                            }
                            else
                            {
                                message.Append("content_idが空です\r\n");
                            }

                            // タイマーID.
                            if (!string.IsNullOrEmpty(timerId))
                            {
                                var tempId = 0;
                                if (int.TryParse(timerId, out tempId))
                                {
                                    timer.TimerID = tempId;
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
                            timer.Time = time;

                            // サブＩＤ.
                            timer.SubContentID = subContentId;

                            // テンプレートＩＤ.
                            if (!string.IsNullOrEmpty(templateId))
                            {
                                var tempId = 0;
                                if (int.TryParse(templateId, out tempId))
                                {
                                    timer.TemplateID = tempId;
                                }
                                else
                                {
                                    message.Append("template_idエラー[" + templateId + "]\r\n");
                                }
                            }

                            // 登録日時.
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out tempDate))
                                {
                                    timer.RegistDate = tempDate;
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
                                    timer.UpdateDate = tempDate;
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
                                listTimer.Add(timer);
                            }
                        }
                    }

                    // Rows are checked exactly as in FindTimer, and a reply with only rejected
                    // rows still ends the retries with success.
                    success = true;
                    break;
                }
            }

            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }

            return listTimer;
        }

        /// <summary>
        /// Looks up a single timer by shop, content and timer ID and returns the first valid row of
        /// the reply. If no row is valid, or every attempt fails, the result is the new TimerEntity
        /// created at the start, so callers get an entity rather than null.
        /// </summary>
        public static TimerEntity SelectTimer(long prmShopId, string prmContentId, int prmTimerId)
        {
            var success = false;
            var response = string.Empty;
            var json = string.Empty;
            var resultTimer = new TimerEntity();

            for (var count = 0; count < 5; count++)
            {
                // For shop 42, content "c1" and timer 7 the payload is
                // [{"json":{"shop_id":"42","content_id":"c1","timer_id":"7"}}].
                json = "[{\"json\":{\"shop_id\":\"" + prmShopId + "\",\"content_id\":\"" + prmContentId + "\",\"timer_id\":\"" + prmTimerId + "\"}}]";
                using (var web = GetWebClient())
                {
                    web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        response = web.UploadString(Url + "table:t_timer/mode:select/", "json=" + EncryptJsonString(json));
                        // Decryption sits inside the try, so a failure to decrypt is retried like
                        // a network error.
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
                        // Rows are checked in reply order; a rejected row is logged and the search
                        // moves on to the next one.
                        foreach (var dic in listDictionary)
                        {
                            // データを構造体に.
                            var shopId = (string)dic["shop_id"];
                            var contentId = (string)dic["content_id"];
                            var timerId = (string)dic["timer_id"];
                            var time = (string)dic["time"];
                            var subContentId = (string)dic["sub_content_id"];
                            var templateId = (string)dic["template_id"];
                            var registDate = (string)dic["regist_date"];
                            var updateDate = (string)dic["update_date"];
                            var message = new StringBuilder();
                            var timer = new TimerEntity();

                            // ショップID.
                            if (!string.IsNullOrEmpty(shopId))
                            {
                                var tempLong = 0L;
                                if (long.TryParse(shopId, out tempLong))
                                {
                                    timer.ShopID = tempLong;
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

                            // コンテンツID.
                            if (!string.IsNullOrEmpty(contentId))
                            {
                                timer.ContentID = contentId;
                            }
                            else
                            {
                                message.Append("content_idが空です\r\n");
                            }

                            // タイマーID.
                            if (!string.IsNullOrEmpty(timerId))
                            {
                                var tempId = 0;
                                if (int.TryParse(timerId, out tempId))
                                {
                                    timer.TimerID = tempId;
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
                            timer.Time = time;

                            // サブＩＤ.
                            timer.SubContentID = subContentId;

                            // テンプレートＩＤ.
                            if (!string.IsNullOrEmpty(templateId))
                            {
                                var tempId = 0;
                                if (int.TryParse(templateId, out tempId))
                                {
                                    timer.TemplateID = tempId;
                                }
                                else
                                {
                                    message.Append("template_idエラー[" + templateId + "]\r\n");
                                }
                            }

                            // 登録日時.
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                var tempDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out tempDate))
                                {
                                    timer.RegistDate = tempDate;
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
                                    timer.UpdateDate = tempDate;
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
                                // The first valid row wins; later rows, valid or not, are neither
                                // checked nor logged.
                                resultTimer = timer;
                                // This break leaves only the foreach. The code below still marks
                                // the attempt as a success and ends the retries.
                                break;
                            }
                        }
                    }

                    // Reaching this point with a non-empty reply ends the retries, whether or not
                    // any row matched.
                    success = true;
                    break;
                }
            }

            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }

            return resultTimer;
        }

        /// <summary>
        /// Sends one TimerEntity as an update keyed by its shop, content and timer ID, trying up to
        /// five times until the reply is exactly "0". Nothing is returned, so a failure is visible
        /// only in the log.
        /// </summary>
        public static void UpdateTimer(TimerEntity prmTimer)
        {
            var success = false;
            var response = string.Empty;
            var json = string.Empty;

            for (var count = 0; count < 5; count++)
            {
                // データをJson文字列化.
                var ms = new MemoryStream();
                // DataContractJsonSerializer writes the entity's DateTime members in its own
                // /Date(...)/ form; ConvertDateFormat is applied to the text afterwards.
                var serializer = new DataContractJsonSerializer(typeof(TimerEntity));
                serializer.WriteObject(ms, prmTimer);
                // The stream bytes are decoded as UTF-8, which is the encoding this serializer
                // writes by default.
                json = Encoding.UTF8.GetString(ms.ToArray());
                // The serialized bytes were already copied out by ToArray, so the stream can be
                // released before the text is reshaped.
                ms.Close();
                ms.Dispose();

                // 日付フォーマットをPHPに置き換える.
                json = ConvertDateFormat(json);

                // Keyを付ける.
                json = "[{\"key\":{\"shop_id\":\"" + prmTimer.ShopID + "\",\"content_id\":\"" + prmTimer.ContentID + "\",\"timer_id\":\"" + prmTimer.TimerID + "\"},\"json\":" + json + "}]";

                // 送信.
                using (var web = GetWebClient())
                {
                    web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // For shop 42, content "c1" and timer 7 the posted text wraps the record
                        // as
                        // [{"key":{"shop_id":"42","content_id":"c1","timer_id":"7"},"json":{...}}].
                        // The key values therefore come from the same entity as the record.
                        response = web.UploadString(Url + "table:t_timer/mode:update/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception e)
                    {
                        response = e.ToString();
                        continue;
                    }
                }

                // The reply is compared without decryption. Any text other than "0", including an
                // empty string, counts as a failed attempt and is retried.
                if (response == "0")
                {
                    success = true;
                    break;
                }
            }

            if (!success)
            {
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
        }

        /// <summary>
        /// Serializes the entity as UpdateTimer does but sends it to the insert mode without a key
        /// object. Again only "0" counts as success, and nothing is returned.
        /// </summary>
        public static void InsertTimer(TimerEntity prmTimer)
        {
            var success = false;
            var response = string.Empty;
            var json = string.Empty;

            for (var count = 0; count < 5; count++)
            {
                // データをJson文字列化.
                var ms = new MemoryStream();
                var serializer = new DataContractJsonSerializer(typeof(TimerEntity));
                serializer.WriteObject(ms, prmTimer);
                json = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                ms.Dispose();

                // 日付フォーマットをPHPに置き換える.
                json = ConvertDateFormat(json);

                // The record becomes the single element of an array under "json", as in
                // [{"json":{...}}].
                json = "[{\"json\":" + json + "}]";

                // 送信.
                using (var web = GetWebClient())
                {
                    web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // As with update, the reply is taken raw and must be exactly "0".
                        response = web.UploadString(Url + "table:t_timer/mode:insert/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception e)
                    {
                        response = e.ToString();
                        continue;
                    }
                }

                // Five replies other than "0" end the loop, and each retry posts the same record
                // again.
                if (response == "0")
                {
                    success = true;
                    break;
                }
            }

            if (!success)
            {
                // Insert and update failures log under the same title, so the json text shows
                // which call failed.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
        }

        /// <summary>
        /// Sends a delete whose filter carries only prmShopId, so content and timer ID play no
        /// part. Returns true only when a reply of exactly "0" arrived within five attempts.
        /// </summary>
        public static bool DeleteTimer(long prmShopId)
        {
            var success = false;
            var response = string.Empty;
            var json = string.Empty;

            for (var count = 0; count < 5; count++)
            {
                // For shop 42 the payload is [{"json":{"shop_id":"42"}}], the same shape the
                // shop-only selects use.
                json = "[{\"json\":{\"shop_id\":\"" + prmShopId + "\"}}]";
                using (var web = GetWebClient())
                {
                    web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // The delete mode receives the encrypted filter in the json field, and its
                        // reply is not decrypted.
                        response = web.UploadString(Url + "table:t_timer/mode:delete/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception e)
                    {
                        // An exception skips the "0" check below and moves on to the next attempt;
                        // its text is logged if all five attempts fail.
                        response = e.ToString();
                        continue;
                    }
                }

                if (response == "0")
                {
                    success = true;
                    break;
                }
            }

            if (!success)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }

            // The same flag drives the failure log, so a false return always has a matching log
            // entry.
            return success;
        }
    }
}

/*
 * Reads, writes and deletes rows of the t_timerank_timer and t_timer_template tables by posting
 * JSON to a remote endpoint built from Url plus a table:/mode: route. Every call builds a JSON
 * array holding one object, passes it through EncryptJsonString and posts it as the json form
 * field. Each call makes up to five attempts and gets a fresh client from GetWebClient each time.
 * Select calls pass the reply through DecryptJsonString, parse it as a list of dictionaries and
 * return the first row whose fields all convert, logging and skipping the rest. Insert, update and
 * delete calls count only a reply of exactly "0" as success. When all five attempts fail, the last
 * request JSON and the last reply or exception text are written to the error log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace ValriTia
{
    public static partial class PhpAccess
    {
        /// <param name="prmShopId">対象のShopID</param>
        /// <param name="prmThemeId">対象のThemeID</param>
        /// <param name="prmThemeType">対象のThemeType</param>
        /// <param name="prmTimerId">対象のTimerID</param>
        public static TimeRankTimerEntity SelectTimeRankTimer(long prmShopId, long prmThemeId, string prmThemeType, int prmTimerId)
        {

            // Looks up one t_timerank_timer row by its four-part key and returns it as a
            // TimeRankTimerEntity. finish becomes true once a non-empty reply has been parsed,
            // whether or not any row in it was usable. dString and jString live outside the loop
            // so the failure log after it can show the last request and the last reply.
            bool finish = false;
            string dString = "";
            string jString = "";

            // Returned as-is when the reply holds no usable row, so callers get an empty entity
            // rather than null and must tell a miss apart by its field values.
            TimeRankTimerEntity ret = new TimeRankTimerEntity();

            // Up to five attempts, run back to back with no pause; a thrown exception or an empty
            // reply moves on to the next attempt.
            for (int index = 0; index < 5; index++)
            {
                // Example: shop 12, theme 3, type "A", timer 2 gives
                // [{"json":{"shop_id":"12","theme_id":"3","theme_type":"A","timer_id":"2"}}].
                // Every value is sent as a JSON string, the numbers included, and the text is the
                // same on every attempt.
                jString = $@"[{{""json"":{{""shop_id"":""{prmShopId.ToString()}"",""theme_id"":""{prmThemeId.ToString()}"",""theme_type"":""{prmThemeType}"",""timer_id"":""{prmTimerId.ToString()}""}}}}]";
                // A new client per attempt, disposed at the end of the using block, so no headers
                // or state carry over from a failed attempt.
                using (WebClient wc = GetWebClient())
                {
                    // The body is sent as a form field named json, so the content type is set to
                    // form encoding before the upload.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The route names the table and the operation. Only select replies go
                        // through DecryptJsonString; the update, insert and delete replies are
                        // compared as raw text.
                        dString = wc.UploadString(Url + "table:t_timerank_timer/mode:select/", "json=" + EncryptJsonString(jString));
                        dString = DecryptJsonString(dString);
                    }
                    catch (Exception e)
                    {
                        // Keeping the exception text in dString means that if every attempt
                        // throws, the failure log after the loop shows the last exception instead
                        // of an empty reply.
                        dString = e.ToString();
                        // Skips the parsing below; this attempt counts as failed and the loop
                        // tries again.
                        continue;
                    }
                }
                // An empty reply is treated like a failure and retried. Any other reply, including
                // an empty JSON array, ends the loop as done, even when none of its rows pass
                // validation.
                if (dString != "")
                {
                    JavaScriptSerializer dJsonSerializer = new JavaScriptSerializer();
                    // Each row becomes a dictionary of column name to value. A reply that is not
                    // valid JSON throws here, outside the try block, so it leaves the method
                    // rather than being retried.
                    List<Dictionary<string, object>> vJsonList = dJsonSerializer.Deserialize<List<Dictionary<string, object>>>(dString);

                    if (vJsonList.Count > 0)
                    {
                        // Rows are tried in reply order. The first one with no conversion errors
                        // becomes the result and stops the scan; rows before it are logged and
                        // skipped.
                        foreach (Dictionary<string, object> vJsonDic in vJsonList)
                        {
                            // Every column is read with an indexer and a string cast, so each
                            // listed key must be present and its value must be a JSON string or
                            // null. A missing key or a numeric value throws out of the method.
                            string vShopId = (string)vJsonDic["shop_id"];
                            string vThemeId = (string)vJsonDic["theme_id"];
                            string vThemeType = (string)vJsonDic["theme_type"];
                            string vTimerId = (string)vJsonDic["timer_id"];
                            string vTime = (string)vJsonDic["time"];
                            string vRegistDate = (string)vJsonDic["regist_date"];
                            string vUpdateDate = (string)vJsonDic["update_date"];

                            // vError collects one line per bad field, so all problems in a row are
                            // reported together rather than stopping at the first one.
                            StringBuilder vError = new StringBuilder();
                            TimeRankTimerEntity vData = new TimeRankTimerEntity();
                            // shop_id is required: an empty value and a non-numeric one are both
                            // errors. Example: "12" sets ShopID to 12, while "12x" appends
                            // shop_idエラー[12x].
                            if (!string.IsNullOrEmpty(vShopId))
                            {
                                long resultLong = 0;
                                if (long.TryParse(vShopId, out resultLong))
                                {
                                    vData.ShopID = resultLong;
                                }
                                else
                                {
                                    vError.Append("shop_idエラー[" + vShopId + "]\r\n");
                                }
                            }
                            else
                            {
                                vError.Append("shop_idが空です\r\n");
                            }

                            // Same rule as shop_id: required, and it must parse as a long.
                            if (!string.IsNullOrEmpty(vThemeId))
                            {
                                long resultLong = 0;
                                if (long.TryParse(vThemeId, out resultLong))
                                {
                                    vData.ThemeID = resultLong;
                                }
                                else
                                {
                                    vError.Append("theme_idエラー[" + vThemeId + "]\r\n");
                                }
                            }
                            else
                            {
                                vError.Append("theme_idが空です\r\n");
                            }

                            // theme_type is kept as text; only an empty or null value is an error.
                            if (!string.IsNullOrEmpty(vThemeType))
                            {
                                vData.ThemeType = vThemeType;
                            }
                            else
                            {
                                vError.Append("theme_typeが空です\r\n");
                            }

                            // timer_id must parse as an int, which is narrower than the long used
                            // for the shop and theme ids. A value above 2147483647 fails TryParse
                            // and is reported as timer_idエラー.
                            if (!string.IsNullOrEmpty(vTimerId))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTimerId, out resultInt))
                                {
                                    vData.TimerID = resultInt;
                                }
                                else
                                {
                                    vError.Append("timer_idエラー[" + vTimerId + "]\r\n");
                                }
                            }
                            else
                            {
                                vError.Append("timer_idが空です\r\n");
                            }
                            // time is copied without any check, so null or empty text passes
                            // through and never marks the row as bad.
                            vData.Time = vTime;

                            // Unlike the ids, an empty regist_date is not an error and leaves
                            // RegistDate at the entity's default. Only non-empty text that
                            // DateTime.TryParse rejects under the current culture's date rules is
                            // an error.
                            if (!string.IsNullOrEmpty(vRegistDate))
                            {
                                // TryParse overwrites this start value in every case; RegistDate
                                // is assigned only when the parse succeeds.
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(vRegistDate, out resultDt))
                                {
                                    vData.RegistDate = resultDt;
                                }
                                else
                                {
                                    vError.Append("regist_dateエラー[" + vRegistDate + "]\r\n");
                                }
                            }

                            // Same rule as regist_date: optional, and checked only when present.
                            if (!string.IsNullOrEmpty(vUpdateDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(vUpdateDate, out resultDt))
                                {
                                    vData.UpdateDate = resultDt;
                                }
                                else
                                {
                                    vError.Append("update_dateエラー[" + vUpdateDate + "]\r\n");
                                }
                            }

                            // エラーチェック
                            if (!string.IsNullOrEmpty(vError.ToString()))
                            {
                                // The row's raw shop and timer ids are appended so the log entry
                                // can be matched to the server data, even when those ids are the
                                // fields that failed.
                                vError.Append("ShopID[" + vShopId + "]TimerID[" + vTimerId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", vError.ToString(), false);
                                // Moves on to the next row. If no later row is clean, ret stays
                                // the empty entity while finish is still set below.
                                continue;
                            }
                            else
                            {
                                //成功したらデータを返す
                                ret = vData;
                                // Stops at the first clean row; later rows in the same reply are
                                // never examined or logged.
                                break;
                            }
                        }
                    }
                    // Reached for any non-empty parsed reply, so a reply holding only bad rows is
                    // not retried; those rows have already been logged one by one.
                    finish = true;
                    break;
                }
            }
            if (!finish)
            {
                // Logged only after five failed attempts, where each upload either threw or came
                // back empty.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + jString + "\r\nResponse:\r\n" + dString, false);
            }

            return ret;

        }

        /// <summary>
        /// Overwrites the t_timerank_timer row identified by the entity's shop, theme, type and
        /// timer ids with the entity's serialized fields. Success means the server replied with
        /// exactly "0". Anything else, or an exception, is retried up to five times, and a final
        /// failure is only logged, never reported to the caller.
        /// </summary>
        public static void UpdateTimeRankTimer(TimeRankTimerEntity prmTimeRankTimer)
        {
            bool finish = false;
            string dString = "";
            string jString = "";

            for (int index = 0; index < 5; index++)
            {
                // The whole entity is serialized by its data contract, so which properties appear
                // and under what JSON names is decided by TimeRankTimerEntity's attributes, not
                // here.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TimeRankTimerEntity));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, prmTimeRankTimer);
                    // ToArray copies every written byte regardless of the stream position, and the
                    // serializer writes UTF-8, so decoding the bytes as UTF-8 yields the JSON
                    // text.
                    jString = Encoding.UTF8.GetString(stream.ToArray());
                }

                // DataContractJsonSerializer writes DateTime values in its own \/Date(...)\/ form;
                // the text passes through ConvertDateFormat before it is wrapped and sent.
                jString = ConvertDateFormat(jString);
                // The key block repeats the four ids straight from the entity, and json holds the
                // full serialized entity. Example: ids 12, 3, "A", 2 give
                // [{"key":{"shop_id":"12","theme_id":"3","theme_type":"A","timer_id":"2"},"json":{...}}].
                jString = $@"[{{""key"":{{""shop_id"":""{prmTimeRankTimer.ShopID.ToString()}"",""theme_id"":""{prmTimeRankTimer.ThemeID.ToString()}"",""theme_type"":""{prmTimeRankTimer.ThemeType}"",""timer_id"":""{prmTimeRankTimer.TimerID.ToString()}""}},""json"":{jString}}}]";

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply is not passed through DecryptJsonString; it is compared below
                        // as raw text.
                        dString = wc.UploadString(Url + "table:t_timerank_timer/mode:update/", "json=" + EncryptJsonString(jString));
                    }
                    catch (Exception e)
                    {
                        // Stored so the final log shows the last exception when every attempt
                        // throws.
                        dString = e.ToString();
                        continue;
                    }
                }

                // Only an exact "0" counts as success. A reply such as "0" with a trailing
                // newline, "1" or an error page is treated as a failure, and the request is sent
                // again.
                if (dString == "0")
                {
                    finish = true;
                    break;
                }
            }

            // The caller gets no signal of this failure; the log entry holds the request JSON and
            // the last reply or exception text.
            if (!finish)
            {
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + jString + "\r\nResponse:\r\n" + dString, false);
            }

        }

        /// <summary>
        /// Adds a t_timerank_timer row from the entity. Unlike the update, the request carries no
        /// separate key block, only the serialized entity under json. The five-attempt loop and the
        /// exact "0" success check match the update, and a final failure is only logged.
        /// </summary>
        public static void InsertTimeRankTimer(TimeRankTimerEntity prmTimeRankTimer)
        {
            bool finish = false;
            string dString = "";
            string jString = "";

            for (int index = 0; index < 5; index++)
            {
                // Serialized the same way as in UpdateTimeRankTimer, so the JSON names come from
                // the entity's data contract.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TimeRankTimerEntity));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, prmTimeRankTimer);
                    jString = Encoding.UTF8.GetString(stream.ToArray());
                }
                // Dates pass through ConvertDateFormat before wrapping, as in the update.
                jString = ConvertDateFormat(jString);
                // Example: a serialized entity {...} becomes [{"json":{...}}], a one-element array
                // like every other request here.
                jString = $@"[{{""json"":{jString}}}]";
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Posted to the insert route; the reply is compared raw, without
                        // DecryptJsonString.
                        dString = wc.UploadString(Url + "table:t_timerank_timer/mode:insert/", "json=" + EncryptJsonString(jString));
                    }
                    catch (Exception e)
                    {
                        dString = e.ToString();
                        continue;
                    }
                }

                // Success only on an exact "0" reply, as in the update; any other reply leads to
                // another attempt.
                if (dString == "0")
                {
                    finish = true;
                    break;
                }
            }
            if (!finish)
            {
                // Logged under 挿入失敗 after five failed attempts; the method returns normally either
                // way.
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + jString + "\r\nResponse:\r\n" + dString, false);
            }
        }

        /// <summary>
        /// Deletes using shop_id as the only condition sent. Returns true only when the server
        /// answered "0" within five attempts, which lets callers react to a failure that the
        /// two-argument overload only logs.
        /// </summary>
        public static bool DeleteTimeRankTimer(long prmShopId)
        {

            bool finish = false;
            string dString = "";
            string jString = "";

            for (int index = 0; index < 5; index++)
            {
                // Example: shop 12 gives [{"json":{"shop_id":"12"}}]. The conditions sit under
                // json, the same place the select puts its lookup fields.
                jString = $@"[{{""json"":{{""shop_id"":""{prmShopId.ToString()}""}}}}]";

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Shares the delete route with the two-argument overload; only the fields
                        // inside the json object differ.
                        dString = wc.UploadString(Url + "table:t_timerank_timer/mode:delete/", "json=" + EncryptJsonString(jString));
                    }
                    catch (Exception e)
                    {
                        dString = e.ToString();
                        continue;
                    }
                }

                // An exact "0" is required; any other reply is retried.
                if (dString == "0")
                {
                    finish = true;
                    break;
                }
            }
            if (!finish)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + jString + "\r\nResponse:\r\n" + dString, false);
            }

            // false here means all five attempts threw or answered something other than "0"; the
            // failure has also been logged.
            return finish;
        }

        /// <summary>
        /// Deletes using shop_id and theme_id as the conditions. It runs the same loop as the
        /// one-argument overload but returns nothing, so its failure is visible only in the log.
        /// </summary>
        public static void DeleteTimeRankTimer(long prmShopId, long prmThemeId)
        {

            bool finish = false;
            string dString = "";
            string jString = "";

            for (int index = 0; index < 5; index++)
            {
                // Example: shop 12, theme 3 give [{"json":{"shop_id":"12","theme_id":"3"}}].
                jString = $@"[{{""json"":{{""shop_id"":""{prmShopId.ToString()}"",""theme_id"":""{prmThemeId.ToString()}""}}}}]";
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        dString = wc.UploadString(Url + "table:t_timerank_timer/mode:delete/", "json=" + EncryptJsonString(jString));
                    }
                    catch (Exception e)
                    {
                        dString = e.ToString();
                        continue;
                    }
                }

                // An exact "0" is required here as well; any other reply is retried.
                if (dString == "0")
                {
                    finish = true;
                    break;
                }
            }
            if (!finish)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + jString + "\r\nResponse:\r\n" + dString, false);
            }

        }

        /// <summary>
        /// Fetches the t_timer_template row for one shop, content id and youbi id, carrying 24
        /// numbered slots each of time, sub content id, template id and kuuseki id. The flow
        /// matches SelectTimeRankTimer: up to five attempts, decrypt, parse, and return the first
        /// row that converts without error, with a default entity as the fallback.
        /// </summary>
        public static TimerTemplateEntity SelectTimerTemplate(long prmShopId, string prmContentId, string prmYoubiId)
        {

            bool finish = false;
            string dString = "";
            string jString = "";

            // This default is what the caller gets when no clean row arrives.
            TimerTemplateEntity ret = new TimerTemplateEntity();
            //【精算機の情報に空に相当する"0"を設定しておく】
            ret.KuusekiId1 = "0";
            // All 24 kuuseki slots start as "0", the empty value named in the comment above, but
            // only in this fallback. A row from the server replaces the whole object, and its
            // kuuseki values are copied unchecked and may be null.
            ret.KuusekiId2 = "0";
            ret.KuusekiId3 = "0";
            ret.KuusekiId4 = "0";
            ret.KuusekiId5 = "0";
            ret.KuusekiId6 = "0";
            ret.KuusekiId7 = "0";
            ret.KuusekiId8 = "0";
            ret.KuusekiId9 = "0";
            ret.KuusekiId10 = "0";
            ret.KuusekiId11 = "0";
            ret.KuusekiId12 = "0";
            ret.KuusekiId13 = "0";
            ret.KuusekiId14 = "0";
            ret.KuusekiId15 = "0";
            ret.KuusekiId16 = "0";
            ret.KuusekiId17 = "0";
            ret.KuusekiId18 = "0";
            ret.KuusekiId19 = "0";
            ret.KuusekiId20 = "0";
            ret.KuusekiId21 = "0";
            ret.KuusekiId22 = "0";
            ret.KuusekiId23 = "0";
            ret.KuusekiId24 = "0";

            // Same five-attempt pattern as the other calls, with no delay between attempts.
            for (int index = 0; index < 5; index++)
            {
                // Example: shop 12, content "C1", youbi "2" give
                // [{"json":{"shop_id":"12","content_id":"C1","youbi_id":"2"}}]. content_id and
                // youbi_id are strings and are placed as given.
                jString = $@"[{{""json"":{{""shop_id"":""{prmShopId.ToString()}"",""content_id"":""{prmContentId}"",""youbi_id"":""{prmYoubiId}""}}}}]";
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        dString = wc.UploadString(Url + "table:t_timer_template/mode:select/", "json=" + EncryptJsonString(jString));
                        // As in the other select, the reply is decrypted before parsing.
                        dString = DecryptJsonString(dString);
                    }
                    catch (Exception e)
                    {
                        dString = e.ToString();
                        // Counts as a failed attempt; the exception text stays in dString for the
                        // final log.
                        continue;
                    }
                }

                // An empty reply means retry; any non-empty reply is parsed and ends the loop.
                if (dString != "")
                {
                    JavaScriptSerializer dJsonSerializer = new JavaScriptSerializer();
                    // Invalid JSON throws here, outside the try block, and leaves the method
                    // instead of being retried.
                    List<Dictionary<string, object>> vJsonList = dJsonSerializer.Deserialize<List<Dictionary<string, object>>>(dString);

                    if (vJsonList.Count > 0)
                    {
                        // The first clean row wins; rows with errors are logged and skipped.
                        foreach (Dictionary<string, object> vJsonDic in vJsonList)
                        {
                            // All 102 columns are read by key and cast to string before any check.
                            // Every key, including all 24 of each numbered group, must be in the
                            // row and hold a string or null; any gap or non-string value throws
                            // out of the method.
                            string vShopId = (string)vJsonDic["shop_id"];
                            string vContentId = (string)vJsonDic["content_id"];
                            string vYoubiId = (string)vJsonDic["youbi_id"];
                            string vTimerValid = (string)vJsonDic["valid"];
                            string vTime1 = (string)vJsonDic["time1"];
                            string vTime2 = (string)vJsonDic["time2"];
                            string vTime3 = (string)vJsonDic["time3"];
                            string vTime4 = (string)vJsonDic["time4"];
                            string vTime5 = (string)vJsonDic["time5"];
                            string vTime6 = (string)vJsonDic["time6"];
                            string vTime7 = (string)vJsonDic["time7"];
                            string vTime8 = (string)vJsonDic["time8"];
                            string vTime9 = (string)vJsonDic["time9"];
                            string vTime10 = (string)vJsonDic["time10"];
                            string vTime11 = (string)vJsonDic["time11"];
                            string vTime12 = (string)vJsonDic["time12"];
                            string vTime13 = (string)vJsonDic["time13"];
                            string vTime14 = (string)vJsonDic["time14"];
                            string vTime15 = (string)vJsonDic["time15"];
                            string vTime16 = (string)vJsonDic["time16"];
                            string vTime17 = (string)vJsonDic["time17"];
                            string vTime18 = (string)vJsonDic["time18"];
                            string vTime19 = (string)vJsonDic["time19"];
                            string vTime20 = (string)vJsonDic["time20"];
                            string vTime21 = (string)vJsonDic["time21"];
                            string vTime22 = (string)vJsonDic["time22"];
                            string vTime23 = (string)vJsonDic["time23"];
                            string vTime24 = (string)vJsonDic["time24"];
                            string vSubContentId1 = (string)vJsonDic["sub_content_id1"];
                            string vSubContentId2 = (string)vJsonDic["sub_content_id2"];
                            string vSubContentId3 = (string)vJsonDic["sub_content_id3"];
                            string vSubContentId4 = (string)vJsonDic["sub_content_id4"];
                            string vSubContentId5 = (string)vJsonDic["sub_content_id5"];
                            string vSubContentId6 = (string)vJsonDic["sub_content_id6"];
                            string vSubContentId7 = (string)vJsonDic["sub_content_id7"];
                            string vSubContentId8 = (string)vJsonDic["sub_content_id8"];
                            string vSubContentId9 = (string)vJsonDic["sub_content_id9"];
                            string vSubContentId10 = (string)vJsonDic["sub_content_id10"];
                            string vSubContentId11 = (string)vJsonDic["sub_content_id11"];
                            string vSubContentId12 = (string)vJsonDic["sub_content_id12"];
                            string vSubContentId13 = (string)vJsonDic["sub_content_id13"];
                            string vSubContentId14 = (string)vJsonDic["sub_content_id14"];
                            string vSubContentId15 = (string)vJsonDic["sub_content_id15"];
                            string vSubContentId16 = (string)vJsonDic["sub_content_id16"];
                            string vSubContentId17 = (string)vJsonDic["sub_content_id17"];
                            string vSubContentId18 = (string)vJsonDic["sub_content_id18"];
                            string vSubContentId19 = (string)vJsonDic["sub_content_id19"];
                            string vSubContentId20 = (string)vJsonDic["sub_content_id20"];
                            string vSubContentId21 = (string)vJsonDic["sub_content_id21"];
                            string vSubContentId22 = (string)vJsonDic["sub_content_id22"];
                            string vSubContentId23 = (string)vJsonDic["sub_content_id23"];
                            string vSubContentId24 = (string)vJsonDic["sub_content_id24"];
                            // Of the four numbered groups, only the template_id columns are parsed
                            // and validated below.
                            string vTemplateId1 = (string)vJsonDic["template_id1"];
                            string vTemplateId2 = (string)vJsonDic["template_id2"];
                            string vTemplateId3 = (string)vJsonDic["template_id3"];
                            string vTemplateId4 = (string)vJsonDic["template_id4"];
                            string vTemplateId5 = (string)vJsonDic["template_id5"];
                            string vTemplateId6 = (string)vJsonDic["template_id6"];
                            string vTemplateId7 = (string)vJsonDic["template_id7"];
                            string vTemplateId8 = (string)vJsonDic["template_id8"];
                            string vTemplateId9 = (string)vJsonDic["template_id9"];
                            string vTemplateId10 = (string)vJsonDic["template_id10"];
                            string vTemplateId11 = (string)vJsonDic["template_id11"];
                            string vTemplateId12 = (string)vJsonDic["template_id12"];
                            string vTemplateId13 = (string)vJsonDic["template_id13"];
                            string vTemplateId14 = (string)vJsonDic["template_id14"];
                            string vTemplateId15 = (string)vJsonDic["template_id15"];
                            string vTemplateId16 = (string)vJsonDic["template_id16"];
                            string vTemplateId17 = (string)vJsonDic["template_id17"];
                            string vTemplateId18 = (string)vJsonDic["template_id18"];
                            string vTemplateId19 = (string)vJsonDic["template_id19"];
                            string vTemplateId20 = (string)vJsonDic["template_id20"];
                            string vTemplateId21 = (string)vJsonDic["template_id21"];
                            string vTemplateId22 = (string)vJsonDic["template_id22"];
                            string vTemplateId23 = (string)vJsonDic["template_id23"];
                            string vTemplateId24 = (string)vJsonDic["template_id24"];
                            string vKuusekiId1 = (string)vJsonDic["kuuseki_id1"];
                            string vKuusekiId2 = (string)vJsonDic["kuuseki_id2"];
                            string vKuusekiId3 = (string)vJsonDic["kuuseki_id3"];
                            string vKuusekiId4 = (string)vJsonDic["kuuseki_id4"];
                            string vKuusekiId5 = (string)vJsonDic["kuuseki_id5"];
                            string vKuusekiId6 = (string)vJsonDic["kuuseki_id6"];
                            string vKuusekiId7 = (string)vJsonDic["kuuseki_id7"];
                            string vKuusekiId8 = (string)vJsonDic["kuuseki_id8"];
                            string vKuusekiId9 = (string)vJsonDic["kuuseki_id9"];
                            string vKuusekiId10 = (string)vJsonDic["kuuseki_id10"];
                            string vKuusekiId11 = (string)vJsonDic["kuuseki_id11"];
                            string vKuusekiId12 = (string)vJsonDic["kuuseki_id12"];
                            string vKuusekiId13 = (string)vJsonDic["kuuseki_id13"];
                            string vKuusekiId14 = (string)vJsonDic["kuuseki_id14"];
                            string vKuusekiId15 = (string)vJsonDic["kuuseki_id15"];
                            string vKuusekiId16 = (string)vJsonDic["kuuseki_id16"];
                            string vKuusekiId17 = (string)vJsonDic["kuuseki_id17"];
                            string vKuusekiId18 = (string)vJsonDic["kuuseki_id18"];
                            string vKuusekiId19 = (string)vJsonDic["kuuseki_id19"];
                            string vKuusekiId20 = (string)vJsonDic["kuuseki_id20"];
                            string vKuusekiId21 = (string)vJsonDic["kuuseki_id21"];
                            string vKuusekiId22 = (string)vJsonDic["kuuseki_id22"];
                            string vKuusekiId23 = (string)vJsonDic["kuuseki_id23"];
                            string vKuusekiId24 = (string)vJsonDic["kuuseki_id24"];
                            string vRegistDate = (string)vJsonDic["regist_date"];
                            string vUpdateDate = (string)vJsonDic["update_date"];

                            StringBuilder vError = new StringBuilder();
                            TimerTemplateEntity vData = new TimerTemplateEntity();
                            // shop_id is required and must parse as a long, as in
                            // SelectTimeRankTimer.
                            if (!string.IsNullOrEmpty(vShopId))
                            {
                                long resultLong = 0;
                                if (long.TryParse(vShopId, out resultLong))
                                {
                                    vData.ShopID = resultLong;
                                }
                                else
                                {
                                    vError.Append("shop_idエラー[" + vShopId + "]\r\n");
                                }
                            }
                            else
                            {
                                vError.Append("shop_idが空です\r\n");
                            }

                            // content_id and youbi_id are kept as text and are only required to be
                            // non-empty.
                            if (!string.IsNullOrEmpty(vContentId))
                            {
                                vData.ContentID = vContentId;
                            }
                            else
                            {
                                vError.Append("content_idが空です\r\n");
                            }

                            if (!string.IsNullOrEmpty(vYoubiId))
                            {
                                vData.YoubiID = vYoubiId;
                            }
                            else
                            {
                                vError.Append("youbi_idが空です\r\n");
                            }

                            // Only the exact string "1" gives true; "0", "true", an empty value
                            // and null all give false, and this field never marks the row as bad.
                            vData.Valid = (vTimerValid == "1");

                            // The 24 time values are copied as-is; null or malformed text is not
                            // checked.
                            vData.Time1 = vTime1;
                            vData.Time2 = vTime2;
                            vData.Time3 = vTime3;
                            vData.Time4 = vTime4;
                            vData.Time5 = vTime5;
                            vData.Time6 = vTime6;
                            vData.Time7 = vTime7;
                            vData.Time8 = vTime8;
                            vData.Time9 = vTime9;
                            vData.Time10 = vTime10;
                            vData.Time11 = vTime11;
                            vData.Time12 = vTime12;
                            vData.Time13 = vTime13;
                            vData.Time14 = vTime14;
                            vData.Time15 = vTime15;
                            vData.Time16 = vTime16;
                            vData.Time17 = vTime17;
                            vData.Time18 = vTime18;
                            vData.Time19 = vTime19;
                            vData.Time20 = vTime20;
                            vData.Time21 = vTime21;
                            vData.Time22 = vTime22;
                            vData.Time23 = vTime23;
                            vData.Time24 = vTime24;
                            // The 24 sub content ids are copied as-is, with no check.
                            vData.SubContentID1 = vSubContentId1;
                            vData.SubContentID2 = vSubContentId2;
                            vData.SubContentID3 = vSubContentId3;
                            vData.SubContentID4 = vSubContentId4;
                            vData.SubContentID5 = vSubContentId5;
                            vData.SubContentID6 = vSubContentId6;
                            vData.SubContentID7 = vSubContentId7;
                            vData.SubContentID8 = vSubContentId8;
                            vData.SubContentID9 = vSubContentId9;
                            vData.SubContentID10 = vSubContentId10;
                            vData.SubContentID11 = vSubContentId11;
                            vData.SubContentID12 = vSubContentId12;
                            vData.SubContentID13 = vSubContentId13;
                            vData.SubContentID14 = vSubContentId14;
                            vData.SubContentID15 = vSubContentId15;
                            vData.SubContentID16 = vSubContentId16;
                            vData.SubContentID17 = vSubContentId17;
                            vData.SubContentID18 = vSubContentId18;
                            vData.SubContentID19 = vSubContentId19;
                            vData.SubContentID20 = vSubContentId20;
                            vData.SubContentID21 = vSubContentId21;
                            vData.SubContentID22 = vSubContentId22;
                            vData.SubContentID23 = vSubContentId23;
                            vData.SubContentID24 = vSubContentId24;

                            // Each template id is optional: empty or null leaves the entity
                            // default, while text that does not parse as an int adds an error
                            // naming its slot. Example: template_id5 "7" sets TemplateID5 to 7, ""
                            // leaves it, and "7a" adds template_id5エラー[7a], so the whole row is
                            // skipped.
                            if (!string.IsNullOrEmpty(vTemplateId1))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId1, out resultInt))
                                {
                                    vData.TemplateID1 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id1エラー[" + vTemplateId1 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId2))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId2, out resultInt))
                                {
                                    vData.TemplateID2 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id2エラー[" + vTemplateId2 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId3))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId3, out resultInt))
                                {
                                    vData.TemplateID3 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id3エラー[" + vTemplateId3 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId4))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId4, out resultInt))
                                {
                                    vData.TemplateID4 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id4エラー[" + vTemplateId4 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId5))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId5, out resultInt))
                                {
                                    vData.TemplateID5 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id5エラー[" + vTemplateId5 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId6))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId6, out resultInt))
                                {
                                    vData.TemplateID6 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id6エラー[" + vTemplateId6 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId7))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId7, out resultInt))
                                {
                                    vData.TemplateID7 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id7エラー[" + vTemplateId7 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId8))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId8, out resultInt))
                                {
                                    vData.TemplateID8 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id8エラー[" + vTemplateId8 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId9))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId9, out resultInt))
                                {
                                    vData.TemplateID9 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id9エラー[" + vTemplateId9 + "]\r\n");
                                }
                            }
                            // Slots 10 to 24 follow the same rule. The slot number in each error
                            // text points the log reader at the exact column.
                            if (!string.IsNullOrEmpty(vTemplateId10))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId10, out resultInt))
                                {
                                    vData.TemplateID10 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id10エラー[" + vTemplateId10 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId11))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId11, out resultInt))
                                {
                                    vData.TemplateID11 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id11エラー[" + vTemplateId11 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId12))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId12, out resultInt))
                                {
                                    vData.TemplateID12 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id12エラー[" + vTemplateId12 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId13))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId13, out resultInt))
                                {
                                    vData.TemplateID13 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id13エラー[" + vTemplateId13 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId14))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId14, out resultInt))
                                {
                                    vData.TemplateID14 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id14エラー[" + vTemplateId14 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId15))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId15, out resultInt))
                                {
                                    vData.TemplateID15 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id15エラー[" + vTemplateId15 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId16))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId16, out resultInt))
                                {
                                    vData.TemplateID16 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id16エラー[" + vTemplateId16 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId17))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId17, out resultInt))
                                {
                                    vData.TemplateID17 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id17エラー[" + vTemplateId17 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId18))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId18, out resultInt))
                                {
                                    vData.TemplateID18 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id18エラー[" + vTemplateId18 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId19))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId19, out resultInt))
                                {
                                    vData.TemplateID19 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id19エラー[" + vTemplateId19 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId20))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId20, out resultInt))
                                {
                                    vData.TemplateID20 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id20エラー[" + vTemplateId20 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId21))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId21, out resultInt))
                                {
                                    vData.TemplateID21 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id21エラー[" + vTemplateId21 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId22))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId22, out resultInt))
                                {
                                    vData.TemplateID22 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id22エラー[" + vTemplateId22 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId23))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId23, out resultInt))
                                {
                                    vData.TemplateID23 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id23エラー[" + vTemplateId23 + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(vTemplateId24))
                            {
                                int resultInt = 0;
                                if (int.TryParse(vTemplateId24, out resultInt))
                                {
                                    vData.TemplateID24 = resultInt;
                                }
                                else
                                {
                                    vError.Append("template_id24エラー[" + vTemplateId24 + "]\r\n");
                                }
                            }
                            // The kuuseki ids from the row overwrite the object, so the "0"
                            // defaults set on ret never reach a returned row; null values pass
                            // straight through.
                            vData.KuusekiId1 = vKuusekiId1;
                            vData.KuusekiId2 = vKuusekiId2;
                            vData.KuusekiId3 = vKuusekiId3;
                            vData.KuusekiId4 = vKuusekiId4;
                            vData.KuusekiId5 = vKuusekiId5;
                            vData.KuusekiId6 = vKuusekiId6;
                            vData.KuusekiId7 = vKuusekiId7;
                            vData.KuusekiId8 = vKuusekiId8;
                            vData.KuusekiId9 = vKuusekiId9;
                            vData.KuusekiId10 = vKuusekiId10;
                            vData.KuusekiId11 = vKuusekiId11;
                            vData.KuusekiId12 = vKuusekiId12;
                            vData.KuusekiId13 = vKuusekiId13;
                            vData.KuusekiId14 = vKuusekiId14;
                            vData.KuusekiId15 = vKuusekiId15;
                            vData.KuusekiId16 = vKuusekiId16;
                            vData.KuusekiId17 = vKuusekiId17;
                            vData.KuusekiId18 = vKuusekiId18;
                            vData.KuusekiId19 = vKuusekiId19;
                            vData.KuusekiId20 = vKuusekiId20;
                            vData.KuusekiId21 = vKuusekiId21;
                            vData.KuusekiId22 = vKuusekiId22;
                            vData.KuusekiId23 = vKuusekiId23;
                            vData.KuusekiId24 = vKuusekiId24;

                            // Dates are optional, as in SelectTimeRankTimer; only non-empty text
                            // that DateTime.TryParse rejects is an error.
                            if (!string.IsNullOrEmpty(vRegistDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(vRegistDate, out resultDt))
                                {
                                    vData.RegistDate = resultDt;
                                }
                                else
                                {
                                    vError.Append("regist_dateエラー[" + vRegistDate + "]\r\n");
                                }
                            }

                            // Same rule for update_date.
                            if (!string.IsNullOrEmpty(vUpdateDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(vUpdateDate, out resultDt))
                                {
                                    vData.UpdateDate = resultDt;
                                }
                                else
                                {
                                    vError.Append("update_dateエラー[" + vUpdateDate + "]\r\n");
                                }
                            }
                            
                            // エラーチェック
                            if (!string.IsNullOrEmpty(vError.ToString()))
                            {
                                // The three lookup values are appended so the log entry can be
                                // tied to the request that fetched the row.
                                vError.Append("ShopID[" + vShopId + "]ContentID[" + vContentId + "]YoubiID[" + vYoubiId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", vError.ToString(), false);
                                // Tries the next row; if none is clean, the fallback with "0"
                                // kuuseki ids is returned.
                                continue;
                            }
                            else
                            {
                                //成功したらデータを返す
                                ret = vData;
                                // The first clean row ends the scan; later rows are not examined.
                                break;
                            }
                        }
                    }
                    // Any parsed non-empty reply ends the retries, even when every row in it was
                    // skipped.
                    finish = true;
                    break;
                }
            }
            if (!finish)
            {
                // Reached only after five attempts that each threw or returned empty text.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + jString + "\r\nResponse:\r\n" + dString, false);
            }

            // Never null: either the first clean row or the fallback built at the top.
            return ret;

        }

        /// <summary>
        /// Adds a t_timer_template row. Unlike InsertTimeRankTimer, it sends a key block with
        /// shop_id, content_id and youbi_id next to the serialized entity, the same shape
        /// UpdateTimeRankTimer uses. Success is an exact "0" reply within five attempts, and a
        /// failure is only logged.
        /// </summary>
        public static void InsertTimerTemplate(TimerTemplateEntity prmTimerTemplate)
        {
            bool finish = false;
            string dString = "";
            string jString = "";

            for (int index = 0; index < 5; index++)
            {
                // Which properties appear, and under which JSON names, comes from
                // TimerTemplateEntity's data contract.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TimerTemplateEntity));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, prmTimerTemplate);
                    jString = Encoding.UTF8.GetString(stream.ToArray());
                }

                // Dates pass through ConvertDateFormat before wrapping, as in the other writes.
                jString = ConvertDateFormat(jString);
                // Example: shop 12, content "C1", youbi "2" give
                // [{"key":{"shop_id":"12","content_id":"C1","youbi_id":"2"},"json":{...}}].
                jString = $@"[{{""key"":{{""shop_id"":""{prmTimerTemplate.ShopID.ToString()}"",""content_id"":""{prmTimerTemplate.ContentID}"",""youbi_id"":""{prmTimerTemplate.YoubiID}""}},""json"":{jString}}}]";

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Posted to the insert route of t_timer_template; the reply is compared
                        // raw, without DecryptJsonString.
                        dString = wc.UploadString(Url + "table:t_timer_template/mode:insert/", "json=" + EncryptJsonString(jString));
                    }
                    catch (Exception e)
                    {
                        // Stored so the final log shows the last exception when every attempt
                        // throws.
                        dString = e.ToString();
                        continue;
                    }
                }

                // Only an exact "0" counts; anything else leads to another attempt.
                if (dString == "0")
                {
                    finish = true;
                    break;
                }
            }
            if (!finish)
            {
                // Logged under 挿入失敗 with the last request and reply; the caller is not told of the
                // failure.
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + jString + "\r\nResponse:\r\n" + dString, false);
            }
        }

    }
}

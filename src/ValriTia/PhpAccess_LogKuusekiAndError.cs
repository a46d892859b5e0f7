/*
 * Reads and writes the t_log, t_kuuseki and t_error tables through HTTP POSTs to a PHP endpoint
 * whose address is Url plus a "table:<name>/mode:<op>/" path. Most methods build a filter or
 * record as JSON inside a [{"json":...}] envelope, encrypt it with EncryptJsonString and send it
 * as the form field json=...; select replies are decrypted with DecryptJsonString and parsed by
 * JavaScriptSerializer into string dictionaries, which are then turned into entities field by
 * field. Each method tries up to five times, with a fresh WebClient from GetWebClient on every
 * try, and writes a Log.Output error entry if it never succeeds. A row with a field that will not
 * parse is logged and left out of the result, so callers receive only rows that converted cleanly.
 * FindErrorTable works differently: it reads the whole t_error table page by page and sends an
 * empty, unencrypted body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace ValriTia
{
    public static partial class PhpAccess
    {
        /// <summary>
        /// log_tableからShopIDで絞込んで出力
        /// </summary>
        public static List<LogTableEntity> SelectLogTable(long prmShopId)
        {
            // success becomes true only when a try gets a non-empty decrypted body, and it alone
            // decides whether the failure log at the end is written.
            bool success = false;
            // response keeps the last body or exception text across tries, so the failure log can
            // show what the fifth try returned.
            string response = "";

            // json is declared outside the loop so the failure log after the loop can print the
            // last request that was built.
            string json = "";

            //t_log Select
            List<LogTableEntity> retLogList = new List<LogTableEntity>();

            // Up to five tries. A try ends early with continue when the upload or the decryption
            // throws, and the loop ends with break once a non-empty body has been parsed. An empty
            // body falls through to the next try without any log entry.
            for (int i = 0; i < 5; i++)
            {
                // Filters by shop only. For example, prmShopId 123 gives
                // [{"json":{"shop_id":"123"}}]; the id is sent as a JSON string, not a number.
                json =
                  @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";

                // UploadString sends this string as the request body exactly as it is, so any
                // encoding the form value needs must already come from EncryptJsonString.
                string tmpJson = "json=" + EncryptJsonString(json);

                // A new WebClient is created for every try and disposed before the body is parsed,
                // so no headers or state carry over between tries.
                using (WebClient wc = GetWebClient())
                {
                    // The header has to be added on every try because each client is new; the
                    // payload is sent as a form field, not as raw JSON.
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // The path selects table t_log in select mode. The reply has to be
                        // decrypted before parsing, and that step is inside the try, so a
                        // decryption failure also leads to a retry.
                        response = wc.UploadString(Url + "table:t_log/mode:select/", tmpJson);
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        // The exception text replaces response so the final failure log shows it,
                        // and continue moves straight to the next try.
                        response = ex.ToString();
                        continue;
                    }
                }

                // Any non-empty decrypted body counts as an answer, even an empty JSON array, so
                // "[]" stops the retries and returns an empty list.
                if (response != "")
                {
                    var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // Deserialize sits outside the try, so a body that is not a JSON array of
                    // objects throws out of the method rather than causing a retry.
                    var retValue = jsonSerializer.Deserialize<List<Dictionary<string, object>>>(response);

                    if (retValue.Count > 0)
                    {
                        foreach (var item in retValue)
                        {
                            // Each field is read by key and cast to string. Every row therefore
                            // has to carry all six keys with string or null values; a missing key
                            // or a numeric JSON value throws.
                            string belmenia_id = (string)item["belmenia_id"];
                            string shop_id = (string)item["shop_id"];
                            string content_id = (string)item["content_id"];
                            string log_text = (string)item["log_text"];
                            string regist_date = (string)item["regist_date"];
                            string update_date = (string)item["update_date"];

                            // errBuf collects every parse problem for this row. If it is non-empty
                            // at the end, the row is skipped.
                            StringBuilder errBuf = new StringBuilder();
                            LogTableEntity log = new LogTableEntity();

                            log.BelmeniaID = belmenia_id;

                            // An empty or missing shop_id is not treated as an error here; ShopID
                            // just keeps its default. Only a value that is present but is not a
                            // long, such as "12a", is recorded.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long work_longI;
                                if (long.TryParse(shop_id, out work_longI))
                                {
                                    log.ShopID = work_longI;
                                }
                                else
                                {
                                    errBuf.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }

                            // ContentID and LogText are copied without checks, so they can be null
                            // or empty in returned rows.
                            log.ContentID = content_id;
                            log.LogText = log_text;

                            // DateTime.TryParse uses the current culture, so which date texts are
                            // accepted depends on the machine running this code. An empty date is
                            // allowed and leaves RegistDate at its default.
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(regist_date, out work_dateI))
                                {
                                    log.RegistDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }

                            // update_date follows the same rule: an empty value is allowed, and
                            // text that cannot be parsed marks the row as bad.
                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(update_date, out work_dateI))
                                {
                                    log.UpdateDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }


                            // A single bad field drops the whole row. The collected errors, plus
                            // the row's shop id and update date, go to the error log, and the row
                            // is not added to the list.
                            if (!string.IsNullOrEmpty(errBuf.ToString()))
                            {
                                errBuf.Append("ShopID[" + shop_id + "]update_date[" + update_date + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errBuf.ToString());
                            }
                            else
                            {
                                retLogList.Add(log);
                            }
                        }
                    }

                    // This is reached with any non-empty body, whether or not rows parsed, so
                    // skipped rows never cause another request.
                    success = true;
                    break;
                }

            }

            // After five failed tries, the last request JSON and the last response or exception
            // text are logged, and the empty list is still returned instead of an error.
            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }


            return retLogList;
        }

        /// <summary>
        /// log_tableからShopIDで絞込んで出力
        /// </summary>
        public static List<LogTableEntity> SelectLogTable(long prmShopId, string prmContentId)
        {
            // Same retry, decryption and row-parsing flow as the shop-only overload; only the
            // filter changes, and it adds content_id.
            bool success = false;
            string response = "";

            string json = "";

            //t_log Select
            List<LogTableEntity> retLogList = new List<LogTableEntity>();

            // Up to five tries, ended by break once a non-empty body arrives, or moved on by
            // continue when the upload or decryption throws.
            for (int i = 0; i < 5; i++)
            {
                // prmContentId is inserted as it stands between quotes, so it must not contain
                // characters that JSON requires to be escaped. Shop 123 and content "abc" give
                // [{"json":{"shop_id":"123","content_id":"abc"}}].
                json =
                  @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @""",""content_id"":""" + prmContentId + @"""}}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // The same t_log select endpoint as the shop-only overload; the server
                        // tells the two filters apart only by the keys in the JSON.
                        response = wc.UploadString(Url + "table:t_log/mode:select/", tmpJson);
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }

                // A non-empty body ends the retries even when it holds no rows.
                if (response != "")
                {
                    var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // As in the other overload, a parse failure here is not caught and does not
                    // lead to another try.
                    var retValue = jsonSerializer.Deserialize<List<Dictionary<string, object>>>(response);

                    if (retValue.Count > 0)
                    {
                        foreach (var item in retValue)
                        {
                            // All six keys must be present in each row; the string casts accept
                            // null but throw on numbers.
                            string belmenia_id = (string)item["belmenia_id"];
                            string shop_id = (string)item["shop_id"];
                            string content_id = (string)item["content_id"];
                            string log_text = (string)item["log_text"];
                            string regist_date = (string)item["regist_date"];
                            string update_date = (string)item["update_date"];

                            StringBuilder errBuf = new StringBuilder();
                            LogTableEntity log = new LogTableEntity();

                            log.BelmeniaID = belmenia_id;

                            // An empty shop_id is accepted and leaves ShopID at its default; only
                            // text that is not a long is an error.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long work_longI;
                                if (long.TryParse(shop_id, out work_longI))
                                {
                                    log.ShopID = work_longI;
                                }
                                else
                                {
                                    errBuf.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }

                            log.ContentID = content_id;
                            log.LogText = log_text;

                            // Dates are parsed with the current culture; unparsable text marks the
                            // row as bad, while an empty value is simply left unset.
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(regist_date, out work_dateI))
                                {
                                    log.RegistDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(update_date, out work_dateI))
                                {
                                    log.UpdateDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }


                            // Rows with any recorded error are logged together with their shop id
                            // and update date and are left out of the result.
                            if (!string.IsNullOrEmpty(errBuf.ToString()))
                            {
                                errBuf.Append("ShopID[" + shop_id + "]update_date[" + update_date + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errBuf.ToString());
                            }
                            else
                            {
                                retLogList.Add(log);
                            }
                        }
                    }

                    // Reaching this point means a body was received, so no more tries follow even
                    // if every row was skipped.
                    success = true;
                    break;
                }

            }

            // Logs the last filter JSON and the last reply or exception text when all five tries
            // failed; the caller still gets a list.
            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }


            return retLogList;
        }


        /// <summary>
        /// log_tableへの挿入
        /// </summary>
        public static void InsertLogTable(LogTableEntity prmLog)
        {
            // Here success means the server replied with exactly "0"; any other reply counts as a
            // failure.
            bool success = false;
            string response = "";

            string json = "";

            // Five tries; the entity is serialized again on every try, which gives the same JSON
            // each time.
            for (int i = 0; i < 5; i++)
            {
                // The record is written with DataContractJsonSerializer into a memory stream and
                // read back as UTF-8 text, not built by hand like the select filters.
                var s = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(LogTableEntity));
                using (var st = new System.IO.MemoryStream())
                {
                    s.WriteObject(st, prmLog);
                    json = System.Text.Encoding.UTF8.GetString(st.ToArray());
                }
                // DataContractJsonSerializer writes DateTime values in its own \/Date(...)\/ form,
                // and the text passes through ConvertDateFormat before it is wrapped.
                json = ConvertDateFormat(json);

                // Wraps the whole serialized record in the same [{"json":...}] envelope the select
                // filters use.
                json =
                   @"[{""json"":" + json + "}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // The insert reply is compared as raw text, without DecryptJsonString,
                        // unlike the select replies.
                        response = wc.UploadString(Url + "table:t_log/mode:insert/", tmpJson);
                    }
                    catch (Exception ex)
                    {
                        // A thrown upload leaves its exception text in response, so it shows up in
                        // the failure log if no later try succeeds.
                        response = ex.ToString();
                        continue;
                    }
                }

                // Only an exact "0" ends the retries; any other body, such as an error code, leads
                // to another try with the same payload.
                if (response == "0")
                {
                    success = true;
                    break;
                }

            }

            // The method returns nothing, so the caller learns of a failed insert only through
            // this log entry.
            if (!success)
            {
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }
        }


        /// <summary>
        /// t_kuusekiSelect
        /// </summary>
        public static KuusekiEntity SelectKuuseki(long prmShopId, string prmContentId, int prmTimerId)
        {
            // Same retry and decryption flow as the t_log selects, but the result is a single
            // entity instead of a list.
            bool success = false;
            string response = "";

            string json = "";

            //t_kuuseki Select
            KuusekiEntity retKuuseki = new KuusekiEntity();
            // retKuuseki starts as a blank entity with KuusekiId "0". The caller gets exactly this
            // when no row matches, every row is skipped, or all tries fail.
            retKuuseki.KuusekiId = "0";

            for (int i = 0; i < 5; i++)
            {
                // Filters by shop, content and timer, all sent as JSON strings. For example, timer
                // 7 is sent as "7", and prmContentId goes in without escaping.
                json =
                  @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @""",""content_id"":""" + prmContentId + @""",""timer_id"":""" + prmTimerId.ToString() + @"""}}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // The path selects table t_kuuseki in select mode; decryption is inside
                        // the try, so a decryption failure also leads to a retry.
                        response = wc.UploadString(Url + "table:t_kuuseki/mode:select/", tmpJson);
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }

                // Any non-empty body ends the retries, including one that holds no rows, which
                // leaves the "0" default in place.
                if (response != "")
                {
                    var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var retValue = jsonSerializer.Deserialize<List<Dictionary<string, object>>>(response);

                    if (retValue.Count > 0)
                    {
                        foreach (var item in retValue)
                        {
                            // Every row must carry all six keys with string or null values, or the
                            // lookup or cast throws out of the method.
                            string shop_id = (string)item["shop_id"];
                            string content_id = (string)item["content_id"];
                            string timer_id = (string)item["timer_id"];
                            string kuuseki_id = (string)item["kuuseki_id"];
                            string regist_date = (string)item["regist_date"];
                            string update_date = (string)item["update_date"];

                            StringBuilder errBuf = new StringBuilder();
                            KuusekiEntity kuuseki = new KuusekiEntity();

                            // An empty shop_id leaves ShopID at its default; only text that is not
                            // a long, such as "12a", is recorded as an error.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long work_longI;
                                if (long.TryParse(shop_id, out work_longI))
                                {
                                    kuuseki.ShopID = work_longI;
                                }
                                else
                                {
                                    errBuf.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }

                            kuuseki.ContentID = content_id;

                            // An empty timer_id leaves TimerID at its default; text that
                            // int.TryParse rejects, such as "1.5", is recorded as an error.
                            if (!string.IsNullOrEmpty(timer_id))
                            {
                                int work_intI;
                                if (int.TryParse(timer_id, out work_intI))
                                {
                                    kuuseki.TimerID = work_intI;
                                }
                                else
                                {
                                    errBuf.Append("timer_idエラー[" + timer_id + "]\r\n");
                                }
                            }

                            // kuuseki_id is copied without checks, so a returned row can carry a
                            // null or empty KuusekiId instead of the "0" default.
                            kuuseki.KuusekiId = kuuseki_id;

                            // Dates go through DateTime.TryParse with the current culture; empty
                            // values are allowed and left unset.
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(regist_date, out work_dateI))
                                {
                                    kuuseki.RegistDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(update_date, out work_dateI))
                                {
                                    kuuseki.UpdateDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }


                            // A row with errors is logged and never replaces the default, so an
                            // all-bad response still returns KuusekiId "0".
                            if (!string.IsNullOrEmpty(errBuf.ToString()))
                            {
                                errBuf.Append("ShopID[" + shop_id + "]update_date[" + update_date + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errBuf.ToString());
                            }
                            else
                            {
                                // Each valid row overwrites retKuuseki, so when several rows
                                // match, the last valid row in the response is the one returned.
                                retKuuseki = kuuseki;
                            }
                        }
                    }

                    success = true;
                    break;
                }

            }

            // On total failure the last filter JSON and reply are logged, and the "0" default is
            // returned as if nothing had been found.
            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }


            return retKuuseki;

        }


        /// <summary>
        /// t_kuusekiSelect
        /// </summary>
        public static List<KuusekiEntity> SelectKuuseki(long prmShopId)
        {
            // Same flow as the three-key overload, but every valid row for the shop is collected
            // into a list instead of keeping only the last one.
            bool success = false;
            string response = "";

            string json = "";

            //t_kuuseki Select
            List<KuusekiEntity> retKuuseki = new List<KuusekiEntity>();

            for (int i = 0; i < 5; i++)
            {
                // Filters by shop only, so every t_kuuseki row for that shop is returned, whatever
                // its content or timer.
                json =
                  @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        response = wc.UploadString(Url + "table:t_kuuseki/mode:select/", tmpJson);
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }

                // A non-empty body ends the retries; "[]" gives an empty list without another
                // request.
                if (response != "")
                {
                    var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var retValue = jsonSerializer.Deserialize<List<Dictionary<string, object>>>(response);

                    if (retValue.Count > 0)
                    {
                        foreach (var item in retValue)
                        {
                            // Reading by key with string casts requires all six keys in each row
                            // and no numeric values.
                            string shop_id = (string)item["shop_id"];
                            string content_id = (string)item["content_id"];
                            string timer_id = (string)item["timer_id"];
                            string kuuseki_id = (string)item["kuuseki_id"];
                            string regist_date = (string)item["regist_date"];
                            string update_date = (string)item["update_date"];

                            StringBuilder errBuf = new StringBuilder();
                            KuusekiEntity kuuseki = new KuusekiEntity();

                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long work_longI;
                                if (long.TryParse(shop_id, out work_longI))
                                {
                                    kuuseki.ShopID = work_longI;
                                }
                                else
                                {
                                    errBuf.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }

                            kuuseki.ContentID = content_id;

                            // timer_id follows the same rule as in the single-row overload: empty
                            // is allowed, and a non-integer is an error.
                            if (!string.IsNullOrEmpty(timer_id))
                            {
                                int work_intI;
                                if (int.TryParse(timer_id, out work_intI))
                                {
                                    kuuseki.TimerID = work_intI;
                                }
                                else
                                {
                                    errBuf.Append("timer_idエラー[" + timer_id + "]\r\n");
                                }
                            }

                            kuuseki.KuusekiId = kuuseki_id;

                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(regist_date, out work_dateI))
                                {
                                    kuuseki.RegistDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(update_date, out work_dateI))
                                {
                                    kuuseki.UpdateDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }


                            // A row with any error is logged with its shop id and update date and
                            // left out of the list; the rest are kept in response order.
                            if (!string.IsNullOrEmpty(errBuf.ToString()))
                            {
                                errBuf.Append("ShopID[" + shop_id + "]update_date[" + update_date + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errBuf.ToString());
                            }
                            else
                            {
                                retKuuseki.Add(kuuseki);
                            }
                        }
                    }

                    // The loop stops here once a body has arrived, even if every row was skipped.
                    success = true;
                    break;
                }

            }

            if (!success)
            {
                // Logs the last filter JSON and reply after five failed tries; an empty list is
                // returned either way.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }


            return retKuuseki;

        }




        /// <summary>
        /// t_kuusekiへの挿入
        /// </summary>
        public static void InsertKuuseki(KuusekiEntity prmKuuseki)
        {
            // success is set only by a raw "0" reply from the insert endpoint.
            bool success = false;
            string response = "";

            string json = "";

            // Five tries; the record is serialized and converted the same way on each one.
            for (int i = 0; i < 5; i++)
            {
                // Uses DataContractJsonSerializer, then ConvertDateFormat, just like
                // InsertLogTable, so both insert payloads get the same date handling.
                var s = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(KuusekiEntity));
                using (var st = new System.IO.MemoryStream())
                {
                    s.WriteObject(st, prmKuuseki);
                    json = System.Text.Encoding.UTF8.GetString(st.ToArray());
                }
                json = ConvertDateFormat(json);

                // The record goes inside the [{"json":...}] envelope before encryption.
                json =
                   @"[{""json"":" + json + "}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply is not decrypted; it is compared as plain text.
                        response = wc.UploadString(Url + "table:t_kuuseki/mode:insert/", tmpJson);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }

                // Any reply other than exactly "0" leads to another try with the same payload.
                if (response == "0")
                {
                    success = true;
                    break;
                }

            }

            // A failed insert is reported only through this log, because the method returns
            // nothing.
            if (!success)
            {
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }
        }


        /// <summary>
        /// t_kuusekiのShopIDで削除
        /// </summary>
        public static bool DeleteKuuseki(long prmShopId)
        {
            // Unlike the inserts, this method returns success, so the caller can tell whether the
            // server replied "0".
            bool success = false;
            string response = "";

            string json = "";

            for (int i = 0; i < 5; i++)
            {
                // The filter is the shop id only, so the request covers every t_kuuseki row for
                // that shop; 123 gives [{"json":{"shop_id":"123"}}].
                json =
                  @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // The path selects delete mode. The reply is compared as raw text, without
                        // DecryptJsonString.
                        response = wc.UploadString(Url + "table:t_kuuseki/mode:delete/", tmpJson);
                    }
                    catch (Exception ex)
                    {
                        // Exception text is kept in response for the failure log, and the next try
                        // follows.
                        response = ex.ToString();
                        continue;
                    }
                }

                // Only an exact "0" reply counts as a completed delete and stops the retries.
                if (response == "0")
                {
                    success = true;
                    break;
                }

            }

            if (!success)
            {
                // After five tries without a "0", the filter JSON and the last reply or exception
                // are logged before false is returned.
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }

            return success;

        }



        /// <summary>
        /// t_error全件Select
        /// </summary>
        public static List<ErrorEntity> FindErrorTable()
        {
            // success turns true when a page is parsed, and a page that cannot be fetched after
            // five tries sets it back to false.
            bool success = false;
            string response = "";
            
            // Valid rows from every page are added to this one list in page order.
            List<ErrorEntity> retErrorList = new List<ErrorEntity>();

            // Pages are numbered from 1 and capped at 500. At 5000 rows per page, that limits the
            // read to 2,500,000 rows.
            for (int pageLoop = 1;pageLoop <= 500; pageLoop++)
            {
                //取得できたか
                bool received = false;

                // Up to five tries per page. Any reply, including "1011", ends the tries for that
                // page, and only thrown exceptions lead to another one.
                for (int i = 0; i < 5; i++)
                {
                    // No Content-Type header is added, and the body is a bare "json=", so no
                    // filter or encrypted payload goes with this request.
                    using (WebClient wc = GetWebClient())
                    {
                        try
                        {
                            // The page size and page number are part of the URL path; page 3, for
                            // example, requests ".../limit:5000/page:3/".
                            response = wc.UploadString(Url + "table:t_error/mode:find/limit:5000/page:" + pageLoop.ToString() + "/", "json=");
                            // "1011" is checked before decryption because it arrives as plain
                            // text; decrypting it first would lose the value the outer loop looks
                            // for.
                            if (response == "1011")
                            {
                                //ページオーバー
                                received = true;
                                break;
                            }
                            else
                            {
                                // Only real page data goes through DecryptJsonString; a decryption
                                // failure lands in the catch and causes another try for the same
                                // page.
                                response = DecryptJsonString(response);
                                received = true;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception text stays in response, and it is what the final log
                            // shows if this page never arrives.
                            response = ex.ToString();
                            continue;
                        }
                    }

                }

                //5回とも失敗した場合は中断
                if (!received)
                {
                    // If all five tries for a page threw, reading stops here. success is forced
                    // false so the failure log is written, and rows from earlier pages are still
                    // returned.
                    success = false;
                    break;
                }

                // An empty decrypted page is neither parsed nor treated as the end; the loop goes
                // on to the next page number.
                if (response != "")
                {
                    // "1011" ends the paging. If the very first page already returns it, success
                    // is still false and the failure log is written, even though no rows exist.
                    if (response == "1011")
                    {
                        break;
                    }
                    else
                    {
                        var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        // Deserialize is outside any try, so a malformed page throws out of the
                        // method and the rows collected so far are lost.
                        var retValue = jsonSerializer.Deserialize<List<Dictionary<string, object>>>(response);

                        // success is set before the rows are checked, so a page whose rows are all
                        // skipped still counts as received.
                        success = true;

                        if (retValue.Count > 0)
                        {
                            foreach (var item in retValue)
                            {
                                // Every row must have all six keys with string or null values; a
                                // missing key or a numeric value throws.
                                string shop_id = (string)item["shop_id"];
                                string sub_content_id = (string)item["sub_content_id"];
                                string template_id = (string)item["template_id"];
                                string error_code = (string)item["error_code"];
                                string regist_date = (string)item["regist_date"];
                                string update_date = (string)item["update_date"];

                                StringBuilder errBuf = new StringBuilder();
                                ErrorEntity errorTable = new ErrorEntity();

                                // Unlike t_log and t_kuuseki, an empty shop_id here is an error in
                                // itself, and the row is skipped.
                                if (!string.IsNullOrEmpty(shop_id))
                                {
                                    long work_longI;
                                    if (long.TryParse(shop_id, out work_longI))
                                    {
                                        errorTable.ShopID = work_longI;
                                    }
                                    else
                                    {
                                        errBuf.Append("shop_idエラー[" + shop_id + "]\r\n");
                                    }
                                }
                                else
                                {
                                    errBuf.Append("shop_idが空です\r\n");
                                }

                                // sub_content_id is also required; a null or empty value marks the
                                // row as bad instead of leaving the field unset.
                                if (!string.IsNullOrEmpty(sub_content_id))
                                {
                                    errorTable.SubContentID = sub_content_id;
                                }
                                else
                                {
                                    errBuf.Append("sub_content_idが空です\r\n");
                                }

                                // template_id is optional: empty leaves TemplateID at its default,
                                // and only text that is not an int is an error.
                                if (!string.IsNullOrEmpty(template_id))
                                {
                                    int work_intI;
                                    if (int.TryParse(template_id, out work_intI))
                                    {
                                        errorTable.TemplateID = work_intI;
                                    }
                                    else
                                    {
                                        errBuf.Append("template_idエラー[" + template_id + "]\r\n");
                                    }
                                }

                                // error_code is copied without checks and can be null in returned
                                // rows.
                                errorTable.ErrorCode = error_code;

                                // Dates are parsed with the current culture; empty values are
                                // allowed, and unparsable text marks the row as bad.
                                if (!string.IsNullOrEmpty(regist_date))
                                {
                                    DateTime work_dateI;
                                    if (DateTime.TryParse(regist_date, out work_dateI))
                                    {
                                        errorTable.RegistDate = work_dateI;
                                    }
                                    else
                                    {
                                        errBuf.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(update_date))
                                {
                                    DateTime work_dateI;
                                    if (DateTime.TryParse(update_date, out work_dateI))
                                    {
                                        errorTable.UpdateDate = work_dateI;
                                    }
                                    else
                                    {
                                        errBuf.Append("update_dateエラー[" + update_date + "]\r\n");
                                    }
                                }


                                // The skip log for t_error rows also shows sub_content_id,
                                // template_id and error_code, so a skipped row can be found again.
                                if (!string.IsNullOrEmpty(errBuf.ToString()))
                                {
                                    errBuf.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id + "]templeteID[" + template_id + "]ErrorCode[" + error_code + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", errBuf.ToString());
                                }
                                else
                                {
                                    retErrorList.Add(errorTable);
                                }

                            }
                        }
                    }
                }

            }

            // Only the last response or exception text is logged, because this request has no JSON
            // body to show.
            if (!success)
            {
                Log.Output(Log.LogKindError, "全件取得失敗", response);
            }

            // Holds every valid row from the pages read before paging stopped, even when the
            // failure log was written.
            return retErrorList;
        }


        /// <summary>
        /// t_errorのShopIDで絞込み
        /// </summary>
        public static List<ErrorEntity> SelectError(long prmShopId)
        {
            // Same retry, decryption and parse flow as the t_log selects, but with the stricter
            // t_error rules for each row.
            bool success = false;
            string response = "";

            string json = "";

            //t_error Select
            List<ErrorEntity> retErrorList = new List<ErrorEntity>();


            // Up to five tries; break after a non-empty body, and continue after an exception from
            // the upload or the decryption.
            for (int i = 0; i < 5; i++)
            {
                // Filters by shop only, e.g. [{"json":{"shop_id":"123"}}] for shop 123; the
                // request is encrypted, unlike FindErrorTable's.
                json =
                  @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // The path selects table t_error in select mode; the reply is decrypted
                        // before parsing, so only non-empty plaintext ends the retries.
                        response = wc.UploadString(Url + "table:t_error/mode:select/", tmpJson);
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }

                // A non-empty body ends the retries, including one that holds no rows.
                if (response != "")
                {
                    var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var retValue = jsonSerializer.Deserialize<List<Dictionary<string, object>>>(response);

                    if (retValue.Count > 0)
                    {
                        foreach (var item in retValue)
                        {
                            // All six keys must be present in each row, with string or null
                            // values.
                            string shop_id = (string)item["shop_id"];
                            string sub_content_id = (string)item["sub_content_id"];
                            string template_id = (string)item["template_id"];
                            string error_code = (string)item["error_code"];
                            string regist_date = (string)item["regist_date"];
                            string update_date = (string)item["update_date"];

                            StringBuilder errBuf = new StringBuilder();
                            ErrorEntity errorTable = new ErrorEntity();

                            // An empty shop_id is an error here and drops the row, as it does in
                            // FindErrorTable.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long work_longI;
                                if (long.TryParse(shop_id, out work_longI))
                                {
                                    errorTable.ShopID = work_longI;
                                }
                                else
                                {
                                    errBuf.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errBuf.Append("shop_idが空です\r\n");
                            }

                            // sub_content_id is required; null or empty marks the row as bad.
                            if (!string.IsNullOrEmpty(sub_content_id))
                            {
                                errorTable.SubContentID = sub_content_id;
                            }
                            else
                            {
                                errBuf.Append("sub_content_idが空です\r\n");
                            }

                            // template_id is optional, but text that is not an int, such as "x1",
                            // drops the row.
                            if (!string.IsNullOrEmpty(template_id))
                            {
                                int work_intI;
                                if (int.TryParse(template_id, out work_intI))
                                {
                                    errorTable.TemplateID = work_intI;
                                }
                                else
                                {
                                    errBuf.Append("template_idエラー[" + template_id + "]\r\n");
                                }
                            }

                            errorTable.ErrorCode = error_code;

                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(regist_date, out work_dateI))
                                {
                                    errorTable.RegistDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(update_date, out work_dateI))
                                {
                                    errorTable.UpdateDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }


                            // Rows with any error are logged with their identifying fields and
                            // left out; valid rows keep their response order.
                            if (!string.IsNullOrEmpty(errBuf.ToString()))
                            {
                                errBuf.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id + "]TemplateID[" + template_id + "]ErrorCode[" + error_code + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errBuf.ToString());
                            }
                            else
                            {
                                retErrorList.Add(errorTable);
                            }
                        }
                    }

                    // The loop stops once a body is received, even if all rows were skipped.
                    success = true;
                    break;
                }

            }

            // After five failed tries, the filter JSON and the last reply or exception are logged,
            // and an empty list is returned.
            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }

            return retErrorList;

        }


        /// <summary>
        /// t_errorのShopIDとSubContentIDで絞込み
        /// </summary>
        public static List<ErrorEntity> SelectError(long prmShopId, string prmSubContentId)
        {
            // Same flow and row rules as the shop-only SelectError, with sub_content_id added to
            // the filter.
            bool success = false;
            string response = "";

            string json = "";

            //t_error Select
            List<ErrorEntity> retErrorList = new List<ErrorEntity>();


            for (int i = 0; i < 5; i++)
            {
                // prmSubContentId is placed between quotes without escaping, e.g. shop 123 and
                // "s1" give [{"json":{"shop_id":"123","sub_content_id":"s1"}}].
                json =
                  @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @""",""sub_content_id"":""" + prmSubContentId + @"""}}]";

                string tmpJson = "json=" + EncryptJsonString(json);

                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    try
                    {
                        // Uses the same t_error select endpoint; the server tells the filters
                        // apart only by the keys sent.
                        response = wc.UploadString(Url + "table:t_error/mode:select/", tmpJson);
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }

                // Any non-empty decrypted body stops the retries, even one with no matching rows.
                if (response != "")
                {
                    var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var retValue = jsonSerializer.Deserialize<List<Dictionary<string, object>>>(response);

                    if (retValue.Count > 0)
                    {
                        foreach (var item in retValue)
                        {
                            string shop_id = (string)item["shop_id"];
                            string sub_content_id = (string)item["sub_content_id"];
                            string template_id = (string)item["template_id"];
                            string error_code = (string)item["error_code"];
                            string regist_date = (string)item["regist_date"];
                            string update_date = (string)item["update_date"];

                            StringBuilder errBuf = new StringBuilder();
                            ErrorEntity errorTable = new ErrorEntity();

                            // shop_id and sub_content_id are both required in each row; missing
                            // values drop the row even though they were part of the filter.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long work_longI;
                                if (long.TryParse(shop_id, out work_longI))
                                {
                                    errorTable.ShopID = work_longI;
                                }
                                else
                                {
                                    errBuf.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errBuf.Append("shop_idが空です\r\n");
                            }

                            if (!string.IsNullOrEmpty(sub_content_id))
                            {
                                errorTable.SubContentID = sub_content_id;
                            }
                            else
                            {
                                errBuf.Append("sub_content_idが空です\r\n");
                            }

                            if (!string.IsNullOrEmpty(template_id))
                            {
                                int work_intI;
                                if (int.TryParse(template_id, out work_intI))
                                {
                                    errorTable.TemplateID = work_intI;
                                }
                                else
                                {
                                    errBuf.Append("template_idエラー[" + template_id + "]\r\n");
                                }
                            }

                            errorTable.ErrorCode = error_code;

                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(regist_date, out work_dateI))
                                {
                                    errorTable.RegistDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime work_dateI;
                                if (DateTime.TryParse(update_date, out work_dateI))
                                {
                                    errorTable.UpdateDate = work_dateI;
                                }
                                else
                                {
                                    errBuf.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }


                            // A row with any recorded error is logged and skipped; the others go
                            // into the list.
                            if (!string.IsNullOrEmpty(errBuf.ToString()))
                            {
                                errBuf.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id + "]TemplateID[" + template_id + "]ErrorCode[" + error_code + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errBuf.ToString());
                            }
                            else
                            {
                                retErrorList.Add(errorTable);
                            }
                        }
                    }

                    // A body was received, so the loop ends here whether or not rows survived.
                    success = true;
                    break;
                }

            }

            if (!success)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response);
            }

            // The list is empty if all tries failed, nothing matched, or every row was skipped;
            // only the log tells these cases apart.
            return retErrorList;

        }

    }
}

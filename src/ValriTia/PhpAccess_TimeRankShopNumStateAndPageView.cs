/*
 * Sends table operations (insert, update, delete, select and a paged find) to a remote HTTP
 * endpoint, with one URL path per table and mode, for the time-ranking, shop-count, ranking-state
 * and page-view tables. Most methods build a JSON array holding one wrapper object, encrypt it
 * with EncryptJsonString, and post it as a form field named json through a client from
 * GetWebClient. Each request is tried at most five times. Write methods count only a reply of
 * exactly "0" as success. Select methods decrypt the reply with DecryptJsonString, turn each row
 * dictionary into an entity, check its fields and log rows that fail. When every attempt fails,
 * the last request and reply, or the exception text, go to Log.Output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.IO;

namespace ValriTia
{
    /// <summary>
    /// PHPアクセスクラス
    /// </summary>
    public static partial class PhpAccess
    {
        /// <summary>
        /// ランキングテーブルへ挿入
        /// </summary>
        /// <param name="prmTimeRank">挿入するデータ</param>
        public static void InsertTimeRank(TimeRankEntity prmTimeRank)
        {
            // The entity is serialized with DataContractJsonSerializer, passed through
            // ConvertDateFormat, wrapped as [{"json":{...}}] and posted to the t_timerank insert
            // path. Nothing is returned, so a caller learns of a failure only through the error
            // log written at the end.
            bool rSuccess = false;

            // These live outside the retry loop so that, after the loop, the failure log can show
            // the payload and the reply or exception text of the final attempt.
            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // JSON文字列化
                DataContractJsonSerializer rJsonSer = new DataContractJsonSerializer(typeof(TimeRankEntity));
                // The serializer writes UTF-8 bytes into the stream, and decoding ToArray as UTF-8
                // gives the JSON text. DateTime members are written in the serializer's
                // "\/Date(...)\/" form, and the text then goes through ConvertDateFormat before it
                // is wrapped.
                using (MemoryStream rMs = new MemoryStream())
                {
                    rJsonSer.WriteObject(rMs, prmTimeRank);
                    rJson = System.Text.Encoding.UTF8.GetString(rMs.ToArray());
                }
                rJson = ConvertDateFormat(rJson);
                // Wraps the single serialized object in the array-of-wrapper shape the endpoint
                // receives, so {...} becomes [{"json":{...}}], with no key object for an insert.
                rJson = "[{\"json\":" + rJson + "}]";

                // A new client is created and disposed on every attempt, so the header added on
                // the next line is never added twice across retries.
                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        // The request body is the form pair json=<encrypted text>, and the
                        // trailing + "" adds nothing to it. The upload sits inside the try so that
                        // network errors count as a failed attempt.
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank/mode:insert/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        // The exception text replaces the reply so that, if this was the last
                        // attempt, the log shows it. The continue starts the next of the five
                        // attempts.
                        rResponse = rex.ToString();
                        continue;
                    }
                    // Only the exact string "0" counts as success. Any other reply falls through
                    // without a break, so the loop sends the same payload again until five
                    // attempts are used.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            // Reached with rSuccess false after five attempts that each either threw or returned
            // something other than "0". The log carries only the final attempt's payload and
            // reply.
            if (!rSuccess)
            {
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }
        }

        /// <summary>
        /// ランキングテーブルの削除
        /// </summary>
        /// <param name="prmThemeId"></param>
        public static void DeleteTimeRank(Int64 prmThemeId)
        {
            // Deletes by theme ID alone: the payload carries only theme_id. Success and retries
            // follow the same "0" rule as the insert methods.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // The ID is written as a JSON string, not as a number. For example, theme ID 42
                // gives [{"json":{"theme_id":"42"}}].
                rJson = "[{\"json\":{\"theme_id\":\"" + prmThemeId.ToString() + "\"}}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank/mode:delete/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // A reply other than "0" is retried until five attempts are used, just as an
                    // exception is.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            if (!rSuccess)
            {
                // Unlike DeleteTimeRankState, this method returns nothing, so this log entry is
                // the only trace of a failed delete.
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }
        }

        /// <summary>
        /// 指定したテーマIDのランキング件数を取得する
        /// </summary>
        /// <param name="prmThemeId"></param>
        /// <param name="prmThemeType"></param>
        /// <returns></returns>
        public static TimeRankShopNumEntity SelectTimeRankShopNum(long prmThemeId, string prmThemeType)
        {
            // Looks up the shop-count row for one theme ID and theme type. If no usable row
            // arrives, or every attempt fails, the caller gets the newly constructed
            // TimeRankShopNumEntity created below, with its default values.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";
            TimeRankShopNumEntity rResult = new TimeRankShopNumEntity();

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // Both keys are sent as JSON strings. For example, ID 5 and type "a" give
                // [{"json":{"theme_id":"5","theme_type":"a"}}]. prmThemeType is inserted exactly
                // as given.
                rJson = "[{\"json\":{\"theme_id\":\"" + prmThemeId.ToString() + "\",\"theme_type\":\"" + prmThemeType + "\"}}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_shopnum/mode:select/", "json=" + EncryptJsonString(rJson) + "");
                        // Decryption sits inside the try, so an exception thrown while decrypting
                        // counts as a failed attempt and is retried like a network error.
                        rResponse = DecryptJsonString(rResponse);
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // An empty decrypted reply is not taken as "no rows". Without a break the loop
                    // tries again, and five empty replies end with rSuccess false and an error
                    // log.
                    if (rResponse != "")
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        // JavaScriptSerializer turns each JSON object into a dictionary: JSON
                        // strings become string, null becomes null, and numbers become numeric
                        // types.
                        var rObj = jsSerializer.Deserialize<List<Dictionary<string, object>>>(rResponse);
                        if (rObj.Count > 0)
                        {
                            foreach (var rRow in rObj)
                            {
                                // レコード値取得
                                string rThemeId = (string)rRow["theme_id"];
                                // The string casts need every column present, since a missing key
                                // throws KeyNotFoundException. Each value must also arrive as a
                                // JSON string or null, since a JSON number fails the cast. These
                                // reads are outside the try, so such exceptions leave the method
                                // instead of starting another attempt.
                                string rThemeType = (string)rRow["theme_type"];
                                string rShopNum = (string)rRow["shop_num"];
                                string rCreateDate = (string)rRow["regist_date"];
                                string rUpdateDate = (string)rRow["update_date"];

                                // Every check below appends to this builder instead of stopping,
                                // so a single log entry lists all problems of the row at once.
                                System.Text.StringBuilder rErrorMsg = new StringBuilder();
                                TimeRankShopNumEntity rRecord = new TimeRankShopNumEntity();

                                // Get値設定
                                if (!string.IsNullOrEmpty(rThemeId))
                                {
                                    // theme_id is required. An empty or null value adds
                                    // "theme_idが空です", and a value that does not parse as Int64,
                                    // such as "7a", adds an error that shows the raw text in
                                    // brackets.
                                    Int64 rValue = 0L;
                                    if (Int64.TryParse(rThemeId, out rValue))
                                    {
                                        rRecord.ThemeID = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("theme_idエラー[" + rThemeId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    rErrorMsg.Append("theme_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(rThemeType))
                                {
                                    rRecord.ThemeType = rThemeType;
                                }
                                else
                                {
                                    // theme_type is the second required column. An empty or null
                                    // value adds an error, and no further format check is made on
                                    // it.
                                    rErrorMsg.Append("theme_typeが空です\r\n");
                                }

                                // shop_num may be absent, which leaves ShopNum at its default, but
                                // a value that is present must parse as int. For example,
                                // "3000000000" overflows Int32, TryParse fails, and the whole row
                                // is skipped.
                                if (!string.IsNullOrEmpty(rShopNum))
                                {
                                    int rValue = 0;
                                    if (int.TryParse(rShopNum, out rValue))
                                    {
                                        rRecord.ShopNum = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("shop_numエラー[" + rShopNum + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(rCreateDate))
                                {
                                    // The date columns are optional in the same way.
                                    // DateTime.TryParse uses the current culture and always
                                    // overwrites the NullDate start value, but only a successful
                                    // parse reaches the record.
                                    DateTime rValue = CommonDefine.NullDate;
                                    if (DateTime.TryParse(rCreateDate, out rValue))
                                    {
                                        rRecord.RegistDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("regist_dateエラー[" + rCreateDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(rUpdateDate))
                                {
                                    DateTime rValue = CommonDefine.NullDate;
                                    if (DateTime.TryParse(rUpdateDate, out rValue))
                                    {
                                        rRecord.UpdateDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("update_dateエラー[" + rUpdateDate + "]\r\n");
                                    }
                                }

                                // 必須カラムにエラーがあれば
                                if (!string.IsNullOrEmpty(rErrorMsg.ToString()))
                                {
                                    // Any message at all skips the row, whether it comes from a
                                    // required column or from a badly formatted optional one. The
                                    // raw theme ID is appended so the log entry names the row.
                                    rErrorMsg.Append("ThemeID[" + rThemeId + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", rErrorMsg.ToString(), false);
                                }
                                else
                                {
                                    // Each valid row replaces the previous one and the loop does
                                    // not stop. With several valid rows the last one wins, unlike
                                    // SelectTimeRankState, which keeps the first.
                                    rResult = rRecord;
                                }
                            }
                        }

                        // Reached for any non-empty reply, including an empty array or a reply
                        // whose rows were all skipped, so such replies also end the retries as a
                        // success.
                        rSuccess = true;
                        break;
                    }
                }
            }

            if (!rSuccess)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }

            // Returns either the last valid row or the default entity. The two cases carry no
            // separate flag, so a caller can tell them apart only by the entity's values.
            return rResult;
        }

        /// <summary>
        /// TimeRankShopNumテーブルへ挿入
        /// </summary>
        /// <param name="prmTimeRankShopNum">挿入するデータ</param>
        public static void InsertTimeRankShopNum(TimeRankShopNumEntity prmTimeRankShopNum)
        {
            // Same flow as InsertTimeRank, but it serializes a TimeRankShopNumEntity and posts to
            // the t_timerank_shopnum insert path.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // JSON文字列化
                DataContractJsonSerializer rJsonSer = new DataContractJsonSerializer(typeof(TimeRankShopNumEntity));
                using (MemoryStream rMs = new MemoryStream())
                {
                    rJsonSer.WriteObject(rMs, prmTimeRankShopNum);
                    rJson = System.Text.Encoding.UTF8.GetString(rMs.ToArray());
                }
                // ConvertDateFormat is applied to the serialized text before wrapping, as in every
                // method here that serializes an entity.
                rJson = ConvertDateFormat(rJson);
                rJson = "[{\"json\":" + rJson + "}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_shopnum/mode:insert/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // Only "0" ends the loop early. Any other reply, or an exception, uses up one
                    // of the five attempts.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            if (!rSuccess)
            {
                // After five failed attempts the final wrapped JSON and reply are logged, and the
                // caller gets no signal.
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }
        }

        /// <summary>
        /// 合計店舗数テーブルのデータを更新
        /// </summary>
        /// <param name="prmTimeRankShopNum"></param>
        public static void UpdateTimeRankShopNum(TimeRankShopNumEntity prmTimeRankShopNum)
        {
            // Updates the row identified by the pair theme ID and theme type. The pair is sent in
            // a "key" object beside the full serialized entity.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // JSON文字列化
                DataContractJsonSerializer rJsonSer = new DataContractJsonSerializer(typeof(TimeRankShopNumEntity));
                using (MemoryStream rMs = new MemoryStream())
                {
                    rJsonSer.WriteObject(rMs, prmTimeRankShopNum);
                    rJson = System.Text.Encoding.UTF8.GetString(rMs.ToArray());
                }
                rJson = ConvertDateFormat(rJson);
                // For example, ThemeID 5 and ThemeType "a" give
                // [{"key":{"theme_id":"5","theme_type":"a"},"json":{...}}]. The key values come
                // from the same entity that is serialized, so they match the json body.
                rJson = "[{\"key\":{\"theme_id\":\"" + prmTimeRankShopNum.ThemeID.ToString() + "\",\"theme_type\":\"" + prmTimeRankShopNum.ThemeType + "\"},\"json\":" + rJson + "}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_shopnum/mode:update/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // Same success rule as the insert methods: an exact "0" ends the loop, and
                    // anything else is sent again until five attempts are used.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            if (!rSuccess)
            {
                // Logged only after all five attempts failed, with the key-plus-json payload of
                // the last attempt.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }
        }

        /// <summary>
        /// 指定した店舗ID・コンテンツIDの時間ランキング状態を取得する
        /// </summary>
        /// <param name="prmShopId"></param>
        /// <param name="prmContentId"></param>
        /// <returns></returns>
        public static TimeRankStateEntity SelectTimeRankState(long prmShopId, string prmContentId)
        {
            // Looks up one ranking-state row by shop ID and content ID. It returns the first row
            // that passes the checks, or a new default TimeRankStateEntity when none does or every
            // attempt fails.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";
            TimeRankStateEntity rResult = new TimeRankStateEntity();

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // Both keys are sent as JSON strings. For example, 12 and "c1" give
                // [{"json":{"shop_id":"12","content_id":"c1"}}].
                rJson = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\",\"content_id\":\"" + prmContentId + "\"}}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_state/mode:select/", "json=" + EncryptJsonString(rJson) + "");
                        // A decryption exception is caught below and counts as a failed attempt,
                        // like a network error.
                        rResponse = DecryptJsonString(rResponse);
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // Five empty decrypted replies in a row end with rSuccess false and an error
                    // log, not with an empty result.
                    if (rResponse != "")
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        var rObj = jsSerializer.Deserialize<List<Dictionary<string, object>>>(rResponse);
                        if (rObj.Count > 0)
                        {
                            foreach (var rRow in rObj)
                            {
                                // レコード値取得
                                string rShopId = (string)rRow["shop_id"];
                                // All eight columns must exist in each row dictionary and be
                                // strings or null, or the cast or lookup throws out of the method.
                                string rContentId = (string)rRow["content_id"];
                                string rPrefId = (string)rRow["pref_id"];
                                string rThemeId = (string)rRow["theme_id"];
                                string rThemeType = (string)rRow["theme_type"];
                                string rTimerState = (string)rRow["timer_state"];
                                string rCreateDate = (string)rRow["regist_date"];
                                string rUpdateDate = (string)rRow["update_date"];

                                System.Text.StringBuilder rErrorMsg = new StringBuilder();
                                TimeRankStateEntity rRecord = new TimeRankStateEntity();

                                // Get値設定
                                if (!string.IsNullOrEmpty(rShopId))
                                {
                                    // shop_id and content_id are required, and shop_id must also
                                    // parse as Int64. The other columns are optional, but theme_id
                                    // and both dates must parse when present.
                                    Int64 rValue = 0L;
                                    if (Int64.TryParse(rShopId, out rValue))
                                    {
                                        rRecord.ShopID = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("shop_idエラー[" + rShopId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    rErrorMsg.Append("shop_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(rContentId))
                                {
                                    rRecord.ContentID = rContentId;
                                }
                                else
                                {
                                    rErrorMsg.Append("content_idが空です\r\n");
                                }

                                // pref_id, theme_type and timer_state are copied only when
                                // non-empty and never add an error, so an empty value leaves the
                                // entity's default.
                                if (!string.IsNullOrEmpty(rPrefId))
                                {
                                    rRecord.PrefID = rPrefId;
                                }

                                // For example, a theme_id of "x1" rejects the whole row even
                                // though an empty theme_id would have been accepted.
                                if (!string.IsNullOrEmpty(rThemeId))
                                {
                                    Int64 rValue = 0L;
                                    if (Int64.TryParse(rThemeId, out rValue))
                                    {
                                        rRecord.ThemeID = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("theme_idエラー[" + rThemeId + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(rThemeType))
                                {
                                    rRecord.ThemeType = rThemeType;
                                }

                                if (!string.IsNullOrEmpty(rTimerState))
                                {
                                    rRecord.TimerState = rTimerState;
                                }

                                if (!string.IsNullOrEmpty(rCreateDate))
                                {
                                    DateTime rValue = CommonDefine.NullDate;
                                    // A date that fails to parse in the current culture adds an
                                    // error and skips the row. An empty date is simply left unset.
                                    if (DateTime.TryParse(rCreateDate, out rValue))
                                    {
                                        rRecord.RegistDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("regist_dateエラー[" + rCreateDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(rUpdateDate))
                                {
                                    DateTime rValue = CommonDefine.NullDate;
                                    if (DateTime.TryParse(rUpdateDate, out rValue))
                                    {
                                        rRecord.UpdateDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("update_dateエラー[" + rUpdateDate + "]\r\n");
                                    }
                                }

                                // 必須カラムにエラーがあれば
                                if (!string.IsNullOrEmpty(rErrorMsg.ToString()))
                                {
                                    // The raw shop ID is appended so the log entry names the
                                    // rejected row. The row is then dropped and the next row is
                                    // examined.
                                    rErrorMsg.Append("ShopID[" + rShopId + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", rErrorMsg.ToString(), false);
                                }
                                else
                                {
                                    // The record becomes the result, and the break below leaves
                                    // the row loop at the first valid row, so any later rows in
                                    // the reply are ignored.
                                    rResult = rRecord;
                                    break;
                                }
                            }
                        }

                        // Any non-empty reply ends the retries as a success, even if no row passed
                        // the checks and the default entity is returned.
                        rSuccess = true;
                        break;
                    }
                }
            }

            if (!rSuccess)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }

            // A caller cannot tell a found row from the default entity except by its values, such
            // as a zero ShopID.
            return rResult;
        }

        /// <summary>
        /// テーマIDにヒットするレコードを取得
        /// </summary>
        /// <param name="prmThemeId"></param>
        /// <returns></returns>
        public static List<TimeRankStateEntity> SelectTimeRankStateByThemeId(long prmThemeId)
        {
            // Uses the same select path and row checks as SelectTimeRankState, but filters only by
            // theme ID and collects every valid row. An empty list means either no valid rows or
            // that all attempts failed, and only the latter is logged.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";
            List<TimeRankStateEntity> rResult = new List<TimeRankStateEntity>();

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // Only theme_id is sent, as a JSON string. For example, 9 gives
                // [{"json":{"theme_id":"9"}}].
                rJson = "[{\"json\":{\"theme_id\":\"" + prmThemeId.ToString() + "\"}}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_state/mode:select/", "json=" + EncryptJsonString(rJson) + "");
                        // The reply is decrypted inside the try, so a decryption error uses up an
                        // attempt and is retried.
                        rResponse = DecryptJsonString(rResponse);
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // Empty replies are retried. A non-empty reply is parsed and ends the loop.
                    if (rResponse != "")
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        var rObj = jsSerializer.Deserialize<List<Dictionary<string, object>>>(rResponse);
                        if (rObj.Count > 0)
                        {
                            foreach (var rRow in rObj)
                            {
                                // レコード値取得
                                string rShopId = (string)rRow["shop_id"];
                                // A missing column or a non-string value throws here, outside the
                                // try, so the method stops instead of retrying.
                                string rContentId = (string)rRow["content_id"];
                                string rPrefId = (string)rRow["pref_id"];
                                string rThemeId = (string)rRow["theme_id"];
                                string rThemeType = (string)rRow["theme_type"];
                                string rTimerState = (string)rRow["timer_state"];
                                string rCreateDate = (string)rRow["regist_date"];
                                string rUpdateDate = (string)rRow["update_date"];

                                System.Text.StringBuilder rErrorMsg = new StringBuilder();
                                TimeRankStateEntity rRecord = new TimeRankStateEntity();

                                // Get値設定
                                if (!string.IsNullOrEmpty(rShopId))
                                {
                                    // shop_id must be present and fit Int64. content_id must be
                                    // non-empty.
                                    Int64 rValue = 0L;
                                    if (Int64.TryParse(rShopId, out rValue))
                                    {
                                        rRecord.ShopID = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("shop_idエラー[" + rShopId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    rErrorMsg.Append("shop_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(rContentId))
                                {
                                    rRecord.ContentID = rContentId;
                                }
                                else
                                {
                                    rErrorMsg.Append("content_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(rPrefId))
                                {
                                    rRecord.PrefID = rPrefId;
                                }

                                // theme_id is optional but checked when present, even though the
                                // request was filtered by theme ID.
                                if (!string.IsNullOrEmpty(rThemeId))
                                {
                                    Int64 rValue = 0L;
                                    if (Int64.TryParse(rThemeId, out rValue))
                                    {
                                        rRecord.ThemeID = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("theme_idエラー[" + rThemeId + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(rThemeType))
                                {
                                    rRecord.ThemeType = rThemeType;
                                }

                                if (!string.IsNullOrEmpty(rTimerState))
                                {
                                    rRecord.TimerState = rTimerState;
                                }

                                if (!string.IsNullOrEmpty(rCreateDate))
                                {
                                    DateTime rValue = CommonDefine.NullDate;
                                    if (DateTime.TryParse(rCreateDate, out rValue))
                                    {
                                        rRecord.RegistDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("regist_dateエラー[" + rCreateDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(rUpdateDate))
                                {
                                    DateTime rValue = CommonDefine.NullDate;
                                    if (DateTime.TryParse(rUpdateDate, out rValue))
                                    {
                                        rRecord.UpdateDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("update_dateエラー[" + rUpdateDate + "]\r\n");
                                    }
                                }

                                // 必須カラムにエラーがあれば
                                if (!string.IsNullOrEmpty(rErrorMsg.ToString()))
                                {
                                    // An invalid row is logged with its raw shop ID and left out
                                    // of the list, while the other rows are still kept.
                                    rErrorMsg.Append("ShopID[" + rShopId + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", rErrorMsg.ToString(), false);
                                }
                                else
                                {
                                    // No break here: every valid row is added, in the order of the
                                    // reply.
                                    rResult.Add(rRecord);
                                }
                            }
                        }

                        // Success means the reply was non-empty and parsed, regardless of how many
                        // rows were kept.
                        rSuccess = true;
                        break;
                    }
                }
            }

            if (!rSuccess)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }

            // The list is always non-null: it is empty when nothing valid arrived or all attempts
            // failed.
            return rResult;
        }

        /// <summary>
        /// 時間ランキングテーブルのデータを更新
        /// </summary>
        /// <param name="prmTimeRankState"></param>
        public static void UpdateTimeRankState(TimeRankStateEntity prmTimeRankState)
        {
            // Updates the state row identified by shop ID and content ID. The pair is sent as a
            // "key" object beside the serialized entity.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // JSON文字列化
                DataContractJsonSerializer rJsonSer = new DataContractJsonSerializer(typeof(TimeRankStateEntity));
                using (MemoryStream rMs = new MemoryStream())
                {
                    rJsonSer.WriteObject(rMs, prmTimeRankState);
                    rJson = System.Text.Encoding.UTF8.GetString(rMs.ToArray());
                }
                rJson = ConvertDateFormat(rJson);
                // For example, ShopID 12 and ContentID "c1" give
                // [{"key":{"shop_id":"12","content_id":"c1"},"json":{...}}]. Both key values come
                // from the entity being sent.
                rJson = "[{\"key\":{\"shop_id\":\"" + prmTimeRankState.ShopID.ToString() + "\",\"content_id\":\"" + prmTimeRankState.ContentID + "\"},\"json\":" + rJson + "}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_state/mode:update/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // The update counts as done only when the reply is exactly "0". Any other
                    // reply triggers another attempt.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            if (!rSuccess)
            {
                // Only the final attempt's payload and reply are logged, and nothing is returned
                // to the caller.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }
        }

        /// <summary>
        /// 時間ランキング状態テーブルのデータを挿入
        /// </summary>
        /// <param name="prmTimeRankState"></param>
        public static void InsertTimeRankState(TimeRankStateEntity prmTimeRankState)
        {
            // Sends the same key-plus-json payload shape as UpdateTimeRankState. Only the mode in
            // the path differs (insert).
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // JSON文字列化
                DataContractJsonSerializer rJsonSer = new DataContractJsonSerializer(typeof(TimeRankStateEntity));
                using (MemoryStream rMs = new MemoryStream())
                {
                    rJsonSer.WriteObject(rMs, prmTimeRankState);
                    rJson = System.Text.Encoding.UTF8.GetString(rMs.ToArray());
                }
                rJson = ConvertDateFormat(rJson);
                // The key object is built from ShopID and ContentID exactly as in the update
                // method.
                rJson = "[{\"key\":{\"shop_id\":\"" + prmTimeRankState.ShopID.ToString() + "\",\"content_id\":\"" + prmTimeRankState.ContentID + "\"},\"json\":" + rJson + "}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_state/mode:insert/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // An exact "0" reply marks success. Other replies and exceptions use up
                    // attempts.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            if (!rSuccess)
            {
                // The failure entry uses the same 更新失敗 title as the update method, so log entries
                // from the two methods share one title.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }
        }

        /// <summary>
        /// 指定した店舗IDの時間ランキング状態を削除する
        /// </summary>
        /// <param name="prmShopId"></param>
        /// <returns></returns>
        public static bool DeleteTimeRankState(Int64 prmShopId)
        {
            // Deletes state rows by shop ID only, with no content ID sent. It returns whether an
            // attempt got "0", so callers can react to failure.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // For example, shop 12 gives [{"json":{"shop_id":"12"}}].
                rJson = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\"}}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_timerank_state/mode:delete/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // Any reply other than "0" is retried until five attempts are used.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            if (!rSuccess)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }

            // True only when an attempt got "0". False after five failed attempts, with the error
            // already logged.
            return rSuccess;
        }

        /// <summary>
        /// アクセス数テーブルの取得
        /// </summary>
        /// <returns></returns>
        public static List<PageViewEntity> FindPageView()
        {
            // Reads the page-view table page by page instead of by key. Here rSuccess means the
            // most recent fetched page that produced a non-empty reply was decoded, not that every
            // page was read.
            bool rSuccess = false;

            string rResponse = "";
            // Rows from all pages build up in this one list. It is returned even after a failure,
            // holding whatever was read before paging stopped.
            List<PageViewEntity> rResult = new List<PageViewEntity>();

            // Up to 25 pages of at most 10000 rows each are requested, so at most 250000 rows can
            // be collected. Page numbering starts at 1.
            for(int rPage = 1; rPage <= 25; rPage++)
            {
                // 取得できたか
                bool rGet = false;

                // リトライカウント(5回まで)
                for (int rCounter = 0; rCounter < 5; rCounter++)
                {
                    // No content-type header is set here, and the body is just "json=" with no
                    // payload, so the path alone carries the limit and page.
                    using (WebClient rWebClient = GetWebClient())
                    {
                        try
                        {
                            // For example, page 3 requests Url +
                            // "table:t_pageview/mode:find/limit:10000/page:3/".
                            rResponse = rWebClient.UploadString(Url + "table:t_pageview/mode:find/limit:10000/page:" + rPage.ToString() + "/", "json=");
                            // The reply "1011" is checked before decryption and kept as it is. It
                            // is treated below as the end of paging.
                            if (rResponse == "1011")
                            {
                                rGet = true;
                                break;
                            }

                            // Any reply that does not throw ends the retries, whatever its
                            // content. Only exceptions from the upload or from DecryptJsonString
                            // cause another attempt.
                            rResponse = DecryptJsonString(rResponse);
                            rGet = true;
                            break;
                        }
                        catch (System.Exception rex)
                        {
                            // The exception text is kept so that, if all five attempts fail, it
                            // becomes the logged text.
                            rResponse = rex.ToString();
                            continue;
                        }
                    }
                }

                // 5回とも失敗した場合は中断
                if (!rGet)
                {
                    // A page that fails five times stops paging. Rows from earlier pages stay in
                    // the result, but rSuccess is set false even if those pages worked, so the
                    // failure is logged.
                    rSuccess = false;
                    break;
                }

                // An empty decrypted reply neither stops paging nor marks success. The loop moves
                // on to the next page.
                if (rResponse != "")
                {
                    // "1011" ends the page loop. If it arrives on page 1, rSuccess is still false,
                    // so the method logs 全件取得失敗 with "1011" as the text and returns an empty list.
                    if (rResponse == "1011")
                    {
                        break;
                    }

                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    var rObj = jsSerializer.Deserialize<List<Dictionary<string, object>>>(rResponse);
                    // rSuccess becomes true as soon as one page deserializes, even if that page
                    // holds zero rows or all its rows are rejected.
                    rSuccess = true;
                    if (rObj.Count > 0)
                    {
                        foreach (var rRow in rObj)
                        {
                            // レコード値取得
                            string rShopId = (string)rRow["shop_id"];
                            // These casts need every column present as a string or null. An
                            // exception here leaves the method and discards the rows already
                            // gathered.
                            string rPvTime = (string)rRow["pv_time"];
                            string rPvTimeCount = (string)rRow["pv_time_count"];
                            string rCreateDate = (string)rRow["regist_date"];
                            string rUpdateDate = (string)rRow["update_date"];

                            System.Text.StringBuilder rErrorMsg = new StringBuilder();
                            PageViewEntity rRecord = new PageViewEntity();

                            // Get値設定
                            if (!string.IsNullOrEmpty(rShopId))
                            {
                                // shop_id is required and must fit Int64. pv_time is also required
                                // but is kept as a string, without any parsing.
                                Int64 rValue = 0L;
                                if (Int64.TryParse(rShopId, out rValue))
                                {
                                    rRecord.ShopID = rValue;
                                }
                                else
                                {
                                    rErrorMsg.Append("shop_idエラー[" + rShopId + "]\r\n");
                                }
                            }
                            else
                            {
                                rErrorMsg.Append("shop_idが空です\r\n");
                            }

                            if (!string.IsNullOrEmpty(rPvTime))
                            {
                                rRecord.PvTime = rPvTime;
                            }
                            else
                            {
                                rErrorMsg.Append("timeが空です\r\n");
                            }

                            if (!string.IsNullOrEmpty(rPvTimeCount))
                            {
                                // pv_time_count may be empty, leaving the default, but a
                                // non-numeric or out-of-range value such as "1e3" or "3000000000"
                                // rejects the row.
                                int rValue = 0;
                                if (int.TryParse(rPvTimeCount, out rValue))
                                {
                                    rRecord.PvTimeCount = rValue;
                                }
                                else
                                {
                                    rErrorMsg.Append("pv_time_countエラー[" + rPvTimeCount + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(rCreateDate))
                            {
                                DateTime rValue = CommonDefine.NullDate;
                                if (DateTime.TryParse(rCreateDate, out rValue))
                                {
                                    rRecord.RegistDate = rValue;
                                }
                                else
                                {
                                    rErrorMsg.Append("regist_dateエラー[" + rCreateDate + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(rUpdateDate))
                            {
                                DateTime rValue = CommonDefine.NullDate;
                                if (DateTime.TryParse(rUpdateDate, out rValue))
                                {
                                    rRecord.UpdateDate = rValue;
                                }
                                else
                                {
                                    rErrorMsg.Append("update_dateエラー[" + rUpdateDate + "]\r\n");
                                }
                            }

                            // 必須カラムにエラーがあれば
                            if (!string.IsNullOrEmpty(rErrorMsg.ToString()))
                            {
                                // A rejected row is logged with its raw shop ID and left out, and
                                // the remaining rows of the page are still read.
                                rErrorMsg.Append("ShopID[" + rShopId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", rErrorMsg.ToString(), false);
                            }
                            else
                            {
                                // Valid rows are added in page order and then reply order, with no
                                // duplicate check across pages.
                                rResult.Add(rRecord);
                            }
                        }
                    }
                }
            }

            if (!rSuccess)
            {
                // Only the last reply or exception text is logged. There is no request body to
                // log, since this method sends none.
                Log.Output(Log.LogKindError, "全件取得失敗", rResponse, false);
            }

            // May be partial: rows from pages read before a failure or a "1011" reply are returned
            // together.
            return rResult;
        }

        /// <summary>
        /// 指定した店舗IDのアクセス数を取得する
        /// </summary>
        /// <param name="prmShopId"></param>
        /// <returns></returns>
        public static List<PageViewEntity> SelectPageView(Int64 prmShopId)
        {
            // Returns all valid page-view rows of one shop. It applies the same per-row checks as
            // FindPageView, but uses a single keyed select request with retries like the other
            // select methods.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";
            List<PageViewEntity> rResult = new List<PageViewEntity>();

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // For example, shop 12 gives [{"json":{"shop_id":"12"}}].
                rJson = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\"}}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_pageview/mode:select/", "json=" + EncryptJsonString(rJson) + "");
                        // Decryption inside the try makes a decryption error count as a failed
                        // attempt.
                        rResponse = DecryptJsonString(rResponse);
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // An empty reply is retried, and five empty replies end in the 取得失敗 log with
                    // an empty list.
                    if (rResponse != "")
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        var rObj = jsSerializer.Deserialize<List<Dictionary<string, object>>>(rResponse);
                        if (rObj.Count > 0)
                        {
                            foreach (var rRow in rObj)
                            {
                                // レコード値取得
                                string rShopId = (string)rRow["shop_id"];
                                // Missing columns or non-string values throw here, outside the
                                // try, and leave the method.
                                string rPvTime = (string)rRow["pv_time"];
                                string rPvTimeCount = (string)rRow["pv_time_count"];
                                string rCreateDate = (string)rRow["regist_date"];
                                string rUpdateDate = (string)rRow["update_date"];

                                System.Text.StringBuilder rErrorMsg = new StringBuilder();
                                PageViewEntity rRecord = new PageViewEntity();

                                // Get値設定
                                if (!string.IsNullOrEmpty(rShopId))
                                {
                                    // shop_id is required and must fit Int64. A value like "12a"
                                    // rejects the row.
                                    Int64 rValue = 0L;
                                    if (Int64.TryParse(rShopId, out rValue))
                                    {
                                        rRecord.ShopID = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("shop_idエラー[" + rShopId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    rErrorMsg.Append("shop_idが空です\r\n");
                                }

                                // pv_time is required but stored as text without format checks.
                                if (!string.IsNullOrEmpty(rPvTime))
                                {
                                    rRecord.PvTime = rPvTime;
                                }
                                else
                                {
                                    rErrorMsg.Append("timeが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(rPvTimeCount))
                                {
                                    int rValue = 0;
                                    if (int.TryParse(rPvTimeCount, out rValue))
                                    {
                                        rRecord.PvTimeCount = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("pv_time_countエラー[" + rPvTimeCount + "]\r\n");
                                    }
                                }

                                // Dates are optional and parsed in the current culture. A present
                                // but unparsable value rejects the row.
                                if (!string.IsNullOrEmpty(rCreateDate))
                                {
                                    DateTime rValue = CommonDefine.NullDate;
                                    if (DateTime.TryParse(rCreateDate, out rValue))
                                    {
                                        rRecord.RegistDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("regist_dateエラー[" + rCreateDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(rUpdateDate))
                                {
                                    DateTime rValue = CommonDefine.NullDate;
                                    if (DateTime.TryParse(rUpdateDate, out rValue))
                                    {
                                        rRecord.UpdateDate = rValue;
                                    }
                                    else
                                    {
                                        rErrorMsg.Append("update_dateエラー[" + rUpdateDate + "]\r\n");
                                    }
                                }

                                // 必須カラムにエラーがあれば
                                if (!string.IsNullOrEmpty(rErrorMsg.ToString()))
                                {
                                    // The rejected row is logged with its raw shop ID, and the
                                    // loop continues with the next row.
                                    rErrorMsg.Append("ShopID[" + rShopId + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", rErrorMsg.ToString(), false);
                                }
                                else
                                {
                                    // Every valid row is kept, in reply order.
                                    rResult.Add(rRecord);
                                }
                            }
                        }

                        // A non-empty parsed reply ends the retries even when every row was
                        // rejected.
                        rSuccess = true;
                        break;
                    }
                }
            }

            if (!rSuccess)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }

            // Never null. An empty list can mean no rows, all rows rejected, or all attempts
            // failed, and only the last case is logged.
            return rResult;
        }

        /// <summary>
        /// アクセス数テーブルへ挿入
        /// </summary>
        /// <param name="prmPageView"></param>
        public static void InsertPageView(PageViewEntity prmPageView)
        {
            // Serializes a PageViewEntity and posts it to the t_pageview insert path in the plain
            // [{"json":{...}}] shape, with no key object.
            bool rSuccess = false;

            string rResponse = "";
            string rJson = "";

            // リトライカウント(5回まで)
            for (int rCounter = 0; rCounter < 5; rCounter++)
            {
                // JSON文字列化
                DataContractJsonSerializer rJsonSer = new DataContractJsonSerializer(typeof(PageViewEntity));
                using (MemoryStream rMs = new MemoryStream())
                {
                    rJsonSer.WriteObject(rMs, prmPageView);
                    rJson = System.Text.Encoding.UTF8.GetString(rMs.ToArray());
                }
                // The date text is converted before wrapping, in the same order as the other
                // insert methods.
                rJson = ConvertDateFormat(rJson);
                rJson = "[{\"json\":" + rJson + "}]";

                using (WebClient rWebClient = GetWebClient())
                {
                    rWebClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    try
                    {
                        rResponse = rWebClient.UploadString(Url + @"table:t_pageview/mode:insert/", "json=" + EncryptJsonString(rJson) + "");
                    }
                    catch (System.Exception rex)
                    {
                        rResponse = rex.ToString();
                        continue;
                    }
                    // Only an exact "0" stops the retries. Any other reply or exception uses up
                    // one of the five attempts.
                    if (rResponse == "0")
                    {
                        rSuccess = true;
                        break;
                    }

                }
            }

            if (!rSuccess)
            {
                // After five failed attempts the final payload and reply are logged, and the
                // caller gets no return value to check.
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + rJson + "\r\nResponse:\r\n" + rResponse, false);
            }
        }

    }
}

/************************************************

PHPとのデータ受け渡し処理

************************************************/

using System;
using System.Web;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Data;


namespace ValriTia
{
    public static partial class PhpAccess
    {
        /// <summary>
        /// m_shopテーブルを全件取得する
        /// </summary>
        public static List<ShopMasterEntity> FindShopMaster()
        {
            // Reads every m_shop row one page at a time. The outer loop asks for pages 1 to 10
            // with up to 1000 rows each, so at most 10,000 rows can come back and rows past that
            // are never requested. result only decides whether the closing error log is written.
            // The list is returned whatever happens.
            bool result = false;
            // postResult holds the last raw or decrypted response, or the exception text after a
            // failed call. It is what the final failure log prints.
            string postResult = "";

            // One list gathers the valid shops from all pages, in the order they arrive.
            var shopList = new List<ShopMasterEntity>();

            // The page number goes into the URL path. The loop ends early on a "1011" reply, or
            // when one page fails five attempts in a row. Example: 2,500 rows come back as pages
            // of 1000, 1000 and 500, and the fourth request is the one expected to return "1011".
            for (int pageNum = 1; pageNum <= 10; pageNum++)
            {
                // 取得できたか
                bool got = false;

                // 最大リトライ回数：5回
                for (int retryCount = 0; retryCount < 5; retryCount++)
                {
                    // A new client is created on each attempt and disposed in the finally block,
                    // so no client carries over from a failed try to the next one.
                    var webClient = GetWebClient();

                    try
                    {
                        // The paging parameters travel in the URL. The body is only an empty json
                        // field, so this request never goes through EncryptJsonString, unlike the
                        // select, update and delete calls.
                        postResult = webClient.UploadString(Url + "table:m_shop/mode:find/limit:1000/page:" + pageNum.ToString() + "/"
                                                            , "json=");
                        // The raw reply is checked before decryption, so this marker has to arrive
                        // unencrypted. postResult keeps the literal "1011", and the check after
                        // the retry loop uses it to stop paging.
                        if (postResult == "1011")
                        {
                            // データ無し
                            got = true;
                            // Leaving the retry loop here skips DecryptJsonString. This marker is
                            // the one reply that is not decrypted.
                            break;
                        }

                        // 復号化
                        postResult = DecryptJsonString(postResult);

                        // An attempt counts as a success only after decryption returns without
                        // throwing. An exception in either the upload or DecryptJsonString goes to
                        // the catch and uses up one of the five attempts.
                        got = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        // No continue is needed because the catch is the last step of the attempt.
                        // The exception text is kept so the failure log can show the most recent
                        // error.
                        postResult = ex.ToString();
                    }
                    finally
                    {
                        // finally runs after both break statements above and after the catch, so
                        // the client is disposed on every way out of an attempt.
                        if (webClient != null)
                        {
                            webClient.Dispose();
                            webClient = null;
                        }
                    }
                }   // リトライ回数FOR        

                // 5回とも失敗した場合は中断
                if (!got)
                {
                    // If one page fails five times, the whole read stops. Shops collected from
                    // earlier pages stay in shopList and are still returned.
                    result = false;
                    break;
                }

                // A page that decrypts to an empty string is neither parsed nor treated as the
                // end. The loop moves on to the next page number.
                if (postResult != "")
                {
                    // Reaching this point with "1011" means the server returned the marker for
                    // this page, so no later pages are requested.
                    if (postResult == "1011") break;

                    // JSONでデータ返却された場合、Deserializeする
                    var jsonSerializer = new JavaScriptSerializer();
                    // JavaScriptSerializer turns each JSON object in the array into a dictionary
                    // keyed by field name. The string casts below need every value to be a JSON
                    // string or null. A number, or a missing key, throws, and only the upload
                    // above sits inside the try.
                    List<Dictionary<string, object>> findResult =
                        jsonSerializer.Deserialize<List<Dictionary<string, object>>>(postResult);
                    // Marks that at least one page was parsed. This suppresses the closing failure
                    // log even if every record on the page is later skipped.
                    result = true;

                    // An empty JSON array adds nothing and still counts as a read page.
                    if (findResult.Count > 0)
                    {
                        foreach (Dictionary<string, object> record in findResult)
                        {
                            // Every key except keep_tabelog_password is read with the indexer, so
                            // each one must be present in every record. keep_tabelog_password is
                            // the only optional field.
                            var shopID = (string)record["shop_id"];
                            var belmeniaID = (string)record["belmenia_id"];
                            var groupID = (string)record["group_id"];
                            var shopName = (string)record["shop_name"];    // 要デコード
                            var shopName2 = (string)record["shop_name_2"]; // 要デコード
                            var loginID = (string)record["login_id"];      // 要デコード
                            var loginPass = (string)record["login_password"]; // 要デコード
                            var loginIDTabelog = (string)record["login_id_tabelog"];         // 要デコード
                            var loginPassTabelog = (string)record["login_password_tabelog"]; // 要デコード
                            var loginIDHotpepper = (string)record["login_id_hotpepper"];         // 要デコード
                            var loginPassHotpepper = (string)record["login_password_hotpepper"]; // 要デコード
                            var loginIDHitosara = (string)record["login_id_hitosara"];         // 要デコード
                            var loginPassHitosara = (string)record["login_password_hitosara"]; // 要デコード
                            // The login check fields are read as strings and later copied to the
                            // entity without any parsing.
                            var loginCheck = (string)record["login_check"];
                            var loginCheckGurunavi = (string)record["login_check_gurunavi"];
                            var loginCheckTabelog = (string)record["login_check_tabelog"];
                            var loginCheckHotPepper = (string)record["login_check_hotpepper"];
                            var loginCheckHitosara = (string)record["login_check_hitosara"];
                            var sortNum = (string)record["sort_num"];
                            var serverID = (string)record["server_id"];
                            var delScheduleDate = (string)record["del_schedule_date"];
                            var alwaysTimerank = (string)record["always_timerank"];
                            // When keep_tabelog_password is absent, the entity gets null here.
                            // SelectShopMaster(long) uses an empty string instead.
                            string keepTabelogPassword = null;
                            if (record.ContainsKey("keep_tabelog_password"))
                            {
                                keepTabelogPassword =  (string)record["keep_tabelog_password"];
                            }
                            
                            var registDate = (string)record["regist_date"];
                            var updateDate = (string)record["update_date"];

                            // sb collects one line for each field that fails validation. A record
                            // is kept only if sb is still empty at the end, so a single bad field
                            // drops the whole shop.
                            var sb = new System.Text.StringBuilder();
                            // Fields not assigned below, such as an empty sort_num, keep whatever
                            // default ShopMasterEntity gives them.
                            ShopMasterEntity shop = new ShopMasterEntity();

                            // ShopID
                            if (!string.IsNullOrEmpty(shopID))
                            {
                                long resultLong = 0;
                                // Example: "1024" becomes ShopID 1024, while "12a" adds
                                // "shop_idエラー[12a]" and the record is skipped. An empty shop_id is
                                // also an error, unlike the optional numeric fields further down.
                                if (long.TryParse(shopID, out resultLong))
                                {
                                    shop.ShopID = resultLong;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + shopID + "]\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です\r\n");
                            }

                            // Trim is called directly on the raw value, so belmenia_id must be a
                            // non-null string.
                            shop.BelmeniaID = belmeniaID.Trim();

                            shop.GroupID = groupID;
                            // Names are HTML-decoded, so "&amp;" becomes "&". Unlike the login
                            // values, they are not trimmed.
                            shop.ShopName = System.Web.HttpUtility.HtmlDecode(shopName);
                            shop.ShopName2 = System.Web.HttpUtility.HtmlDecode(shopName2);
                            // This check ensures ShopName2 is never null after this point, so an
                            // absent second name reaches callers as an empty string.
                            if (shop.ShopName2 == null)
                            {
                                shop.ShopName2 = "";
                            }
                            // Login IDs and passwords are HTML-decoded and then trimmed, so a
                            // stored " abc " reaches callers as "abc". Trim runs on the decoded
                            // value, so these fields need to be non-null strings.
                            shop.LoginID = System.Web.HttpUtility.HtmlDecode(loginID).Trim();
                            shop.LoginPassword = System.Web.HttpUtility.HtmlDecode(loginPass).Trim();
                            shop.LoginIDTabelog = System.Web.HttpUtility.HtmlDecode(loginIDTabelog).Trim();
                            shop.LoginPasswordTabelog = System.Web.HttpUtility.HtmlDecode(loginPassTabelog).Trim();
                            shop.LoginIDHotpepper = System.Web.HttpUtility.HtmlDecode(loginIDHotpepper).Trim();
                            shop.LoginPasswordHotpepper = System.Web.HttpUtility.HtmlDecode(loginPassHotpepper).Trim();
                            shop.LoginIDHitosara = System.Web.HttpUtility.HtmlDecode(loginIDHitosara).Trim();
                            shop.LoginPasswordHitosara = System.Web.HttpUtility.HtmlDecode(loginPassHitosara).Trim();
                            // The login check flags are stored as raw strings exactly as the
                            // server sent them.
                            shop.LoginCheck = loginCheck;
                            shop.LoginCheckGurunavi = loginCheckGurunavi;
                            shop.LoginCheckTabelog = loginCheckTabelog;
                            shop.LoginCheckHotPepper = loginCheckHotPepper;
                            shop.LoginCheckHitosara = loginCheckHitosara;

                            // SortNum
                            if (!string.IsNullOrEmpty(sortNum))
                            {
                                // sort_num is optional. Empty keeps the entity default with no
                                // error, "12" becomes 12, and "x1" or a value outside the int
                                // range adds an error line.
                                int resultInt = 0;
                                if (int.TryParse(sortNum, out resultInt))
                                {
                                    shop.SortNum = resultInt;
                                }
                                else
                                {
                                    sb.Append("sort_numエラー[" + sortNum + "]\r\n");
                                }
                            }

                            // ServerID
                            if (!string.IsNullOrEmpty(serverID))
                            {
                                // server_id follows the same rule as sort_num: it is optional, but
                                // if present it must parse as an int.
                                int resultInt = 0;
                                if (int.TryParse(serverID, out resultInt))
                                {
                                    shop.ServerID = resultInt;
                                }
                                else
                                {
                                    sb.Append("server_idエラー[" + serverID + "]\r\n");
                                }
                            }

                            // DelScheduleDate
                            if (!string.IsNullOrEmpty(delScheduleDate) && delScheduleDate != "0000-00-00 00:00:00")
                            {
                                // The starting value is overwritten by TryParse whether it
                                // succeeds or fails. On failure only the appended error line
                                // matters.
                                DateTime resultDt = CommonDefine.NullDate;
                                // DateTime.TryParse uses the current culture, so the server's date
                                // text has to be a format that culture accepts.
                                if (DateTime.TryParse(delScheduleDate, out resultDt))
                                {
                                    shop.DelScheduleDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("del_schedule_dateエラー[" + delScheduleDate + "]\r\n");
                                }
                            }
                            else
                            {
                                // An empty value and the all-zero timestamp both map to
                                // CommonDefine.NullDate. DateTime cannot represent a zero month or
                                // day, so the all-zero text would otherwise fail TryParse and drop
                                // the record.
                                shop.DelScheduleDate = CommonDefine.NullDate;
                            }

                            // AlwaysTimerank
                            shop.AlwaysTimerank = alwaysTimerank;

                            // Copied unchanged, which means null when the key was missing.
                            shop.KeepTabelogPassword = keepTabelogPassword;

                            // RegistDate
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                // regist_date is optional like sort_num. Empty keeps the entity
                                // default, and text that will not parse marks the record as bad.
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out resultDt))
                                {
                                    shop.RegistDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            // UpdateDate
                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                // update_date follows the same optional rule as regist_date.
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out resultDt))
                                {
                                    shop.UpdateDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            // A skipped record is logged with all of its field errors plus the raw
                            // shop_id text and then left out. It does not change result or stop
                            // paging.
                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shopID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                // Shops are appended in server order. Nothing here sorts the list
                                // or removes duplicates.
                                shopList.Add(shop);
                            }

                        }
                    }
                }
    
            }   // 取得件数FOR

            // リトライ回数のループを抜けても成功フラグがオフのまま　⇒　全件取得失敗
            if (!result)
            {
                // Logged only when no page was ever parsed. postResult then holds the last reply
                // or exception text.
                Log.Output(Log.LogKindError, "全件取得失敗", postResult);
            }

            // Callers always get a list, never null. An empty list can mean either no rows or a
            // failed read, and only the log tells the two apart.
            return shopList;

        }

        /// <summary>
        /// m_shopテーブルから1件取得する
        /// </summary>
        /// <param name="prmShopId"></param>
        public static ShopMasterEntity SelectShopMaster(long prmShopId)
        {
            // Looks up one shop by shop_id, with up to five attempts. result becomes true once a
            // non-empty decrypted reply has been parsed, whether or not it held a usable record.
            bool result = false;
            string postResult = "";
            string json = "";
            // If no valid record arrives, this freshly constructed entity is returned instead of
            // null. Callers must inspect its fields to tell whether anything was found.
            var resultShop = new ShopMasterEntity();

            // 最大リトライ回数：5回
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                // The filter is rebuilt on every attempt and kept outside the loop so the failure
                // log can show it. A long prints as digits with an optional minus sign, so no
                // escaping is needed. For 42 the text is [{"json":{"shop_id":"42"}}].
                json = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\"}}]";
                var webClient = GetWebClient();
                // The body is a form field, json=..., holding the encrypted filter, so the form
                // content type is declared on each new client.
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                try
                {
                    // Here the request body is encrypted and the reply is decrypted straight away.
                    // A failure in the upload or in either conversion counts as one attempt.
                    postResult = webClient.UploadString(Url + "table:m_shop/mode:select/"
                                                        , "json=" + EncryptJsonString(json));

                    // 復号化
                    postResult = DecryptJsonString(postResult);

                }
                catch (Exception ex)
                {
                    postResult = ex.ToString();
                    // continue skips the parsing below, but the finally block still disposes the
                    // client before the next attempt starts.
                    continue;
                }
                finally
                {
                    if (webClient != null)
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }

                // An empty decrypted reply is not parsed and does not end the loop, so it uses up
                // one of the five attempts.
                if (postResult != "")
                {
                    // JSONでデータ返却された場合、Deserializeする
                    var jsonSerializer = new JavaScriptSerializer();
                    // As in FindShopMaster, every value must be a string or null. A cast or
                    // missing-key exception here leaves the method, because parsing sits outside
                    // the try.
                    List<Dictionary<string, object>> findResult =
                        jsonSerializer.Deserialize<List<Dictionary<string, object>>>(postResult);

                    if (findResult.Count > 0)
                    {
                        foreach (Dictionary<string, object> record in findResult)
                        {
                            var shopID = (string)record["shop_id"];
                            var belmeniaID = (string)record["belmenia_id"];
                            var groupID = (string)record["group_id"];
                            var shopName = (string)record["shop_name"];    // 要デコード
                            var shopName2 = (string)record["shop_name_2"]; // 要デコード
                            var loginID = (string)record["login_id"];      // 要デコード
                            var loginPass = (string)record["login_password"]; // 要デコード
                            var loginIDTabelog = (string)record["login_id_tabelog"];         // 要デコード
                            var loginPassTabelog = (string)record["login_password_tabelog"]; // 要デコード
                            var loginIDHotpepper = (string)record["login_id_hotpepper"];         // 要デコード
                            var loginPassHotpepper = (string)record["login_password_hotpepper"]; // 要デコード
                            var loginIDHitosara = (string)record["login_id_hitosara"];         // 要デコード
                            var loginPassHitosara = (string)record["login_password_hitosara"]; // 要デコード
                            var loginCheck = (string)record["login_check"];
                            var loginCheckGurunavi = (string)record["login_check_gurunavi"];
                            var loginCheckTabelog = (string)record["login_check_tabelog"];
                            var loginCheckHotPepper = (string)record["login_check_hotpepper"];
                            var loginCheckHitosara = (string)record["login_check_hitosara"];
                            var sortNum = (string)record["sort_num"];
                            var serverID = (string)record["server_id"];
                            var delScheduleDate = (string)record["del_schedule_date"];
                            var alwaysTimerank = (string)record["always_timerank"];
                            // Here a missing keep_tabelog_password becomes an empty string,
                            // whereas the other readers leave it null.
                            string keepTabelogPassword = "";
                            if (record.ContainsKey("keep_tabelog_password"))
                            {
                                keepTabelogPassword = (string)record["keep_tabelog_password"];
                            }

                            var registDate = (string)record["regist_date"];
                            var updateDate = (string)record["update_date"];

                            var sb = new System.Text.StringBuilder();
                            // Each record gets its own entity and sb, and is checked with the same
                            // field rules as FindShopMaster.
                            var shop = new ShopMasterEntity();

                            // ShopID
                            if (!string.IsNullOrEmpty(shopID))
                            {
                                long resultLong = 0;
                                if (long.TryParse(shopID, out resultLong))
                                {
                                    shop.ShopID = resultLong;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + shopID + "]\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です\r\n");
                            }

                            shop.BelmeniaID = belmeniaID.Trim();

                            shop.GroupID = groupID;
                            shop.ShopName = System.Web.HttpUtility.HtmlDecode(shopName);
                            shop.ShopName2 = System.Web.HttpUtility.HtmlDecode(shopName2);
                            if (shop.ShopName2 == null)
                            {
                                shop.ShopName2 = "";
                            }
                            shop.LoginID = System.Web.HttpUtility.HtmlDecode(loginID).Trim();
                            shop.LoginIDTabelog = System.Web.HttpUtility.HtmlDecode(loginIDTabelog).Trim();
                            shop.LoginPasswordTabelog = System.Web.HttpUtility.HtmlDecode(loginPassTabelog).Trim();
                            shop.LoginPassword = System.Web.HttpUtility.HtmlDecode(loginPass).Trim().Trim();
                            shop.LoginIDHotpepper = System.Web.HttpUtility.HtmlDecode(loginIDHotpepper).Trim();
                            shop.LoginPasswordHotpepper = System.Web.HttpUtility.HtmlDecode(loginPassHotpepper).Trim();
                            shop.LoginIDHitosara = System.Web.HttpUtility.HtmlDecode(loginIDHitosara).Trim();
                            shop.LoginPasswordHitosara = System.Web.HttpUtility.HtmlDecode(loginPassHitosara).Trim();
                            shop.LoginCheck = loginCheck;
                            shop.LoginCheckGurunavi = loginCheckGurunavi;
                            shop.LoginCheckTabelog = loginCheckTabelog;
                            shop.LoginCheckHotPepper = loginCheckHotPepper;
                            shop.LoginCheckHitosara = loginCheckHitosara;

                            // SortNum
                            if (!string.IsNullOrEmpty(sortNum))
                            {
                                int resultInt = 0;
                                if (int.TryParse(sortNum, out resultInt))
                                {
                                    shop.SortNum = resultInt;
                                }
                                else
                                {
                                    sb.Append("sort_numエラー[" + sortNum + "]\r\n");
                                }
                            }

                            // ServerID
                            if (!string.IsNullOrEmpty(serverID))
                            {
                                int resultInt = 0;
                                if (int.TryParse(serverID, out resultInt))
                                {
                                    shop.ServerID = resultInt;
                                }
                                else
                                {
                                    sb.Append("server_idエラー[" + serverID + "]\r\n");
                                }
                            }

                            // DelScheduleDate
                            if (!string.IsNullOrEmpty(delScheduleDate) && delScheduleDate != "0000-00-00 00:00:00")
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(delScheduleDate, out resultDt))
                                {
                                    shop.DelScheduleDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("del_schedule_dateエラー[" + delScheduleDate + "]\r\n");
                                }
                            }
                            else
                            {
                                shop.DelScheduleDate = CommonDefine.NullDate;
                            }

                            // AlwaysTimerank
                            shop.AlwaysTimerank = alwaysTimerank;

                            shop.KeepTabelogPassword = keepTabelogPassword;

                            // RegistDate
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out resultDt))
                                {
                                    shop.RegistDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            // UpdateDate
                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out resultDt))
                                {
                                    shop.UpdateDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shopID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                // The first record that passes every check is returned, and break
                                // leaves only the foreach. Any later rows in the reply are
                                // ignored. Records that failed before it have already been logged
                                // and skipped.
                                resultShop = shop;
                                break;
                            }

                        }
                    }
                    // Reached for any parsed reply, including an empty array or one where every
                    // record was skipped. Those cases count as success and are not retried.
                    result = true;
                    break;
                }

            }

            // リトライ回数のループを抜けても成功フラグがオフのまま　⇒　取得失敗
            if (!result)
            {
                // Logs the filter sent and the last reply or exception text. This happens only
                // when all five attempts threw or decrypted to an empty string.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + postResult);
            }

            // Returns either the matched shop or the blank entity created at the start.
            return resultShop;

        }

        /// <summary>
        /// m_shopテーブルからサーバーIDで取得する
        /// </summary>
        /// <param name="prmServerId"></param>
        public static List<ShopMasterEntity> SelectShopMaster(int prmServerId)
        {
            // Fetches every shop whose server_id matches. It uses the same retries, decryption and
            // record checks as the single-shop lookup, but collects every valid record instead of
            // stopping at the first.
            bool result = false;
            string postResult = "";
            string json = "";
            var resultList = new List<ShopMasterEntity>();

            // 最大リトライ回数：5回
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                // Example: server 3 gives [{"json":{"server_id":"3"}}]. The number is sent inside
                // a JSON string, like the other id filters.
                json = "[{\"json\":{\"server_id\":\"" + prmServerId.ToString() + "\"}}]";
                var webClient = GetWebClient();
                // The same form content type as the other select calls, because the encrypted
                // filter goes in the json form field.
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                try
                {
                    postResult = webClient.UploadString(Url + "table:m_shop/mode:select/"
                                                        , "json=" + EncryptJsonString(json));

                    // 復号化
                    postResult = DecryptJsonString(postResult);

                }
                catch (Exception ex)
                {
                    postResult = ex.ToString();
                    // A failed call or decryption moves to the next attempt. Parsing is skipped
                    // and the client is still disposed by finally.
                    continue;
                }
                finally
                {
                    if (webClient != null)
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }

                // An empty decrypted reply triggers another attempt instead of returning an empty
                // list.
                if (postResult != "")
                {
                    // JSONでデータ返却された場合、Deserializeする
                    var jsonSerializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> findResult =
                        jsonSerializer.Deserialize<List<Dictionary<string, object>>>(postResult);

                    if (findResult.Count > 0)
                    {
                        foreach (Dictionary<string, object> record in findResult)
                        {
                            var shopID = (string)record["shop_id"];
                            var belmeniaID = (string)record["belmenia_id"];
                            var groupID = (string)record["group_id"];
                            var shopName = (string)record["shop_name"];    // 要デコード
                            var shopName2 = (string)record["shop_name_2"]; // 要デコード
                            var loginID = (string)record["login_id"];      // 要デコード
                            var loginPass = (string)record["login_password"]; // 要デコード
                            var loginIDTabelog = (string)record["login_id_tabelog"];         // 要デコード
                            var loginPassTabelog = (string)record["login_password_tabelog"]; // 要デコード
                            var loginIDHotpepper = (string)record["login_id_hotpepper"];         // 要デコード
                            var loginPassHotpepper = (string)record["login_password_hotpepper"]; // 要デコード
                            var loginIDHitosara = (string)record["login_id_hitosara"];         // 要デコード
                            var loginPassHitosara = (string)record["login_password_hitosara"]; // 要デコード
                            var loginCheck = (string)record["login_check"];
                            var loginCheckGurunavi = (string)record["login_check_gurunavi"];
                            var loginCheckTabelog = (string)record["login_check_tabelog"];
                            var loginCheckHotPepper = (string)record["login_check_hotpepper"];
                            var loginCheckHitosara = (string)record["login_check_hitosara"];
                            var sortNum = (string)record["sort_num"];
                            var serverID = (string)record["server_id"];
                            var delScheduleDate = (string)record["del_schedule_date"];
                            var alwaysTimerank = (string)record["always_timerank"];
                            // Left null when the reply has no keep_tabelog_password key.
                            string keepTabelogPassword = null;
                            if (record.ContainsKey("keep_tabelog_password"))
                            {
                                keepTabelogPassword = (string)record["keep_tabelog_password"];
                            }

                            var registDate = (string)record["regist_date"];
                            var updateDate = (string)record["update_date"];

                            var sb = new System.Text.StringBuilder();
                            // Each record is validated on its own, so one bad row does not affect
                            // the others.
                            var shop = new ShopMasterEntity();

                            // ShopID
                            if (!string.IsNullOrEmpty(shopID))
                            {
                                long resultLong = 0;
                                if (long.TryParse(shopID, out resultLong))
                                {
                                    shop.ShopID = resultLong;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + shopID + "]\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です\r\n");
                            }

                            shop.BelmeniaID = belmeniaID.Trim();

                            shop.GroupID = groupID;
                            shop.ShopName = System.Web.HttpUtility.HtmlDecode(shopName);
                            shop.ShopName2 = System.Web.HttpUtility.HtmlDecode(shopName2);
                            if (shop.ShopName2 == null)
                            {
                                shop.ShopName2 = "";
                            }
                            shop.LoginID = System.Web.HttpUtility.HtmlDecode(loginID).Trim();
                            shop.LoginPassword = System.Web.HttpUtility.HtmlDecode(loginPass).Trim();
                            shop.LoginIDTabelog = System.Web.HttpUtility.HtmlDecode(loginIDTabelog).Trim();
                            shop.LoginPasswordTabelog = System.Web.HttpUtility.HtmlDecode(loginPassTabelog).Trim();
                            shop.LoginIDHotpepper = System.Web.HttpUtility.HtmlDecode(loginIDHotpepper).Trim();
                            shop.LoginPasswordHotpepper = System.Web.HttpUtility.HtmlDecode(loginPassHotpepper).Trim();
                            shop.LoginIDHitosara = System.Web.HttpUtility.HtmlDecode(loginIDHitosara).Trim();
                            shop.LoginPasswordHitosara = System.Web.HttpUtility.HtmlDecode(loginPassHitosara).Trim();
                            shop.LoginCheck = loginCheck;
                            shop.LoginCheckGurunavi = loginCheckGurunavi;
                            shop.LoginCheckTabelog = loginCheckTabelog;
                            shop.LoginCheckHotPepper = loginCheckHotPepper;
                            shop.LoginCheckHitosara = loginCheckHitosara;

                            // SortNum
                            if (!string.IsNullOrEmpty(sortNum))
                            {
                                int resultInt = 0;
                                if (int.TryParse(sortNum, out resultInt))
                                {
                                    shop.SortNum = resultInt;
                                }
                                else
                                {
                                    sb.Append("sort_numエラー[" + sortNum + "]\r\n");
                                }
                            }

                            // ServerID
                            if (!string.IsNullOrEmpty(serverID))
                            {
                                int resultInt = 0;
                                if (int.TryParse(serverID, out resultInt))
                                {
                                    shop.ServerID = resultInt;
                                }
                                else
                                {
                                    sb.Append("server_idエラー[" + serverID + "]\r\n");
                                }
                            }

                            // DelScheduleDate
                            if (!string.IsNullOrEmpty(delScheduleDate) && delScheduleDate != "0000-00-00 00:00:00")
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(delScheduleDate, out resultDt))
                                {
                                    shop.DelScheduleDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("del_schedule_dateエラー[" + delScheduleDate + "]\r\n");
                                }
                            }
                            else
                            {
                                shop.DelScheduleDate = CommonDefine.NullDate;
                            }

                            // AlwaysTimerank
                            shop.AlwaysTimerank = alwaysTimerank;

                            shop.KeepTabelogPassword = keepTabelogPassword;

                            // RegistDate
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out resultDt))
                                {
                                    shop.RegistDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            // UpdateDate
                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out resultDt))
                                {
                                    shop.UpdateDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shopID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                // Every record that passes is added. Invalid ones are logged and
                                // skipped without ending the loop.
                                resultList.Add(shop);
                            }

                        }
                    }
                    // Any parsed reply ends the retries, even when it matched no shops or all of
                    // them were skipped.
                    result = true;
                    break;
                }

            }

            // リトライ回数のループを抜けても成功フラグがオフのまま　⇒　取得失敗
            if (!result)
            {
                // Written only if all five attempts failed, so an empty returned list without this
                // log means the server matched nothing valid.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + postResult);
            }

            // The caller always receives a list. An empty list covers both no match and total
            // failure.
            return resultList;

        }

        /// <summary>
        /// m_shopテーブルからbenlee_idで取得する
        /// </summary>
        /// <param name="prmBelmeniaId"></param>
        public static List<ShopMasterEntity> SelectShopMaster(string prmBelmeniaId)
        {
            // Fetches every shop with a given belmenia_id. The retry, decryption and validation
            // flow is identical to the server_id overload, and it collects all valid records.
            bool result = false;
            string postResult = "";
            string json = "";
            var resultList = new List<ShopMasterEntity>();

            // 最大リトライ回数：5回
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                // JavaScriptStringEncode escapes quotes, backslashes and control characters so the
                // value cannot end the JSON string early. For example, ab"c is sent as ab\"c.
                // Escaping happens before EncryptJsonString encrypts the finished JSON.
                json = "[{\"json\":{\"belmenia_id\":\"" + HttpUtility.JavaScriptStringEncode(prmBelmeniaId) + "\"}}]";
                var webClient = GetWebClient();
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                try
                {
                    postResult = webClient.UploadString(Url + "table:m_shop/mode:select/"
                                                        , "json=" + EncryptJsonString(json));

                    // 復号化
                    postResult = DecryptJsonString(postResult);

                }
                catch (Exception ex)
                {
                    // The exception text replaces postResult, and the loop goes on to the next
                    // attempt.
                    postResult = ex.ToString();
                    continue;
                }
                finally
                {
                    if (webClient != null)
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }

                // An empty decrypted reply uses up an attempt and is not parsed.
                if (postResult != "")
                {
                    // JSONでデータ返却された場合、Deserializeする
                    var jsonSerializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> findResult =
                        jsonSerializer.Deserialize<List<Dictionary<string, object>>>(postResult);

                    if (findResult.Count > 0)
                    {
                        foreach (Dictionary<string, object> record in findResult)
                        {
                            var shopID = (string)record["shop_id"];
                            var belmeniaID = (string)record["belmenia_id"];
                            var groupID = (string)record["group_id"];
                            var shopName = (string)record["shop_name"];    // 要デコード
                            var shopName2 = (string)record["shop_name_2"]; // 要デコード
                            var loginID = (string)record["login_id"];      // 要デコード
                            var loginPass = (string)record["login_password"]; // 要デコード
                            var loginIDTabelog = (string)record["login_id_tabelog"];         // 要デコード
                            var loginPassTabelog = (string)record["login_password_tabelog"]; // 要デコード
                            var loginIDHotpepper = (string)record["login_id_hotpepper"];         // 要デコード
                            var loginPassHotpepper = (string)record["login_password_hotpepper"]; // 要デコード
                            var loginIDHitosara = (string)record["login_id_hitosara"];         // 要デコード
                            var loginPassHitosara = (string)record["login_password_hitosara"]; // 要デコード
                            var loginCheck = (string)record["login_check"];
                            var loginCheckGurunavi = (string)record["login_check_gurunavi"];
                            var loginCheckTabelog = (string)record["login_check_tabelog"];
                            var loginCheckHotPepper = (string)record["login_check_hotpepper"];
                            var loginCheckHitosara = (string)record["login_check_hitosara"];
                            var sortNum = (string)record["sort_num"];
                            var serverID = (string)record["server_id"];
                            var delScheduleDate = (string)record["del_schedule_date"];
                            var alwaysTimerank = (string)record["always_timerank"];
                            string keepTabelogPassword = null;
                            if (record.ContainsKey("keep_tabelog_password"))
                            {
                                keepTabelogPassword = (string)record["keep_tabelog_password"];
                            }

                            var registDate = (string)record["regist_date"];
                            var updateDate = (string)record["update_date"];

                            var sb = new System.Text.StringBuilder();
                            var shop = new ShopMasterEntity();

                            // ShopID
                            if (!string.IsNullOrEmpty(shopID))
                            {
                                long resultLong = 0;
                                if (long.TryParse(shopID, out resultLong))
                                {
                                    shop.ShopID = resultLong;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + shopID + "]\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です\r\n");
                            }

                            // The returned BelmeniaID is trimmed, but the filter sent to the
                            // server used prmBelmeniaId exactly as given.
                            shop.BelmeniaID = belmeniaID.Trim();

                            shop.GroupID = groupID;
                            shop.ShopName = System.Web.HttpUtility.HtmlDecode(shopName);
                            shop.ShopName2 = System.Web.HttpUtility.HtmlDecode(shopName2);
                            if (shop.ShopName2 == null)
                            {
                                shop.ShopName2 = "";
                            }
                            shop.LoginID = System.Web.HttpUtility.HtmlDecode(loginID).Trim();
                            shop.LoginPassword = System.Web.HttpUtility.HtmlDecode(loginPass).Trim();
                            shop.LoginIDTabelog = System.Web.HttpUtility.HtmlDecode(loginIDTabelog).Trim();
                            shop.LoginPasswordTabelog = System.Web.HttpUtility.HtmlDecode(loginPassTabelog).Trim();
                            shop.LoginIDHotpepper = System.Web.HttpUtility.HtmlDecode(loginIDHotpepper).Trim();
                            shop.LoginPasswordHotpepper = System.Web.HttpUtility.HtmlDecode(loginPassHotpepper).Trim();
                            shop.LoginIDHitosara = System.Web.HttpUtility.HtmlDecode(loginIDHitosara).Trim();
                            shop.LoginPasswordHitosara = System.Web.HttpUtility.HtmlDecode(loginPassHitosara).Trim();
                            shop.LoginCheck = loginCheck;
                            shop.LoginCheckGurunavi = loginCheckGurunavi;
                            shop.LoginCheckTabelog = loginCheckTabelog;
                            shop.LoginCheckHotPepper = loginCheckHotPepper;
                            shop.LoginCheckHitosara = loginCheckHitosara;

                            // SortNum
                            if (!string.IsNullOrEmpty(sortNum))
                            {
                                int resultInt = 0;
                                if (int.TryParse(sortNum, out resultInt))
                                {
                                    shop.SortNum = resultInt;
                                }
                                else
                                {
                                    sb.Append("sort_numエラー[" + sortNum + "]\r\n");
                                }
                            }

                            // ServerID
                            if (!string.IsNullOrEmpty(serverID))
                            {
                                int resultInt = 0;
                                if (int.TryParse(serverID, out resultInt))
                                {
                                    shop.ServerID = resultInt;
                                }
                                else
                                {
                                    sb.Append("server_idエラー[" + serverID + "]\r\n");
                                }
                            }

                            // DelScheduleDate
                            if (!string.IsNullOrEmpty(delScheduleDate) && delScheduleDate != "0000-00-00 00:00:00")
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(delScheduleDate, out resultDt))
                                {
                                    shop.DelScheduleDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("del_schedule_dateエラー[" + delScheduleDate + "]\r\n");
                                }
                            }
                            else
                            {
                                shop.DelScheduleDate = CommonDefine.NullDate;
                            }

                            // AlwaysTimerank
                            shop.AlwaysTimerank = alwaysTimerank;

                            shop.KeepTabelogPassword = keepTabelogPassword;

                            // RegistDate
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out resultDt))
                                {
                                    shop.RegistDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            // UpdateDate
                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                DateTime resultDt = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out resultDt))
                                {
                                    shop.UpdateDate = resultDt;
                                }
                                else
                                {
                                    sb.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shopID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                // Valid shops are collected in reply order. Skipped ones appear
                                // only in the error log.
                                resultList.Add(shop);
                            }

                        }
                    }
                    // Stops retrying after any parsed reply, whatever it contained.
                    result = true;
                    break;
                }

            }

            // リトライ回数のループを抜けても成功フラグがオフのまま　⇒　取得失敗
            if (!result)
            {
                // The log shows the escaped filter and the last reply or exception text.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + postResult);
            }

            // Returns the collected shops, which may be an empty list.
            return resultList;

        }

        /// <summary>
        /// m_shopテーブルを更新する
        /// </summary>
        /// <param name="prmShop"></param>
        /// <param name="prmWhiteList"></param>
        public static void UpdateShopMaster(ShopMasterEntity prmShop, List<string> prmWhiteList = null)
        {
            // Sends the whole entity as an update, with up to five attempts. Success is recognised
            // only by a reply of exactly "0". The method returns nothing, so a caller learns of a
            // failure only through the error log.
            bool result = false;
            string postResult = "";
            string json = "";

            // 最大リトライ回数：5回
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                // JSON作成
                var jsonSerializer = new DataContractJsonSerializer(typeof(ShopMasterEntity));
                // DataContractJsonSerializer writes the entity into a memory stream using its
                // data-contract member names. The bytes are then read back as UTF-8 text. This
                // whole step runs again on every attempt.
                using (var stream = new MemoryStream())
                {
                    jsonSerializer.WriteObject(stream, prmShop);
                    // This serializer writes DateTime values in its own /Date(...)/ form, which is
                    // why the text is passed to ConvertDateFormat before sending.
                    json = Encoding.UTF8.GetString(stream.ToArray());
                }

                // JSON内にある値の日付フォーマットを修正
                json = ConvertDateFormat(json);

                // prmWhiteList is passed on as given, which is null when the caller leaves it out.
                var whiteListJson = GetWhiteListJsonText(prmWhiteList);

                // The whitelist text is placed directly after the entity object inside the same
                // wrapper. To keep the JSON valid it must be empty or start with its own
                // separator.
                json = "[{\"json\":" + json + whiteListJson + "}]";

                var webClient = GetWebClient();
                // The encrypted payload goes in the json form field, as in the select calls.
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                try
                {
                    // The reply is compared exactly as received. It is not passed through
                    // DecryptJsonString, unlike the select calls.
                    postResult = webClient.UploadString(Url + "table:m_shop/mode:update/"
                                                        , "json=" + EncryptJsonString(json));
                    
                }
                catch (Exception ex)
                {
                    postResult = ex.ToString();
                    // A thrown call skips the "0" check below, so it always leads to another
                    // attempt until five are used.
                    continue;
                }
                finally
                {
                    if (webClient != null)
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }

                // 結果返却判定はケース外
                if (postResult == "0")
                {
                    // Any reply other than "0", including a server error message, leaves result
                    // false and the update is sent again.
                    result = true;
                    break;
                }
            }
            
            // リトライ回数のループを抜けても成功フラグがオフのまま　⇒　更新失敗
            if (!result)
            {
                // When prmShop is null, the log shows an empty ShopID. Otherwise it shows the id,
                // followed by the last reply or exception text.
                string shopIdText = prmShop != null ? prmShop.ShopID.ToString() : "";
                Log.Output(Log.LogKindError, "更新失敗", "ShopID:" + shopIdText + "\r\nResponse:\r\n" + postResult);
            }
        }

        /// <summary>
        /// m_shopテーブルから削除する
        /// </summary>
        /// <param name="prmShopId"></param>
        public static bool DeleteShopMaster(long prmShopId)
        {
            // Deletes one shop by shop_id. It returns true only if the server replied "0" within
            // five attempts.
            bool result = false;
            string postResult = "";
            string json = "";

            // 最大リトライ回数：5回
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                // Same filter shape as the select call. For 42 it is [{"json":{"shop_id":"42"}}],
                // encrypted before sending.
                json = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\"}}]";
                var webClient = GetWebClient();
                // Each attempt sets up its own client with the form content type, and the client
                // is disposed in finally.
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                try
                {
                    postResult = webClient.UploadString(Url + "table:m_shop/mode:delete/"
                                                        , "json=" + EncryptJsonString(json));

                }
                catch (Exception ex)
                {
                    postResult = ex.ToString();
                    // The exception text is kept for the failure log, and the next attempt starts.
                    continue;
                }
                finally
                {
                    if (webClient != null)
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }

                // The raw reply is checked without decryption. Any text other than "0" counts as a
                // failed attempt.
                if (postResult == "0")
                {
                    result = true;
                    break;
                }
            }

            // リトライ回数のループを抜けても成功フラグがオフのまま　⇒　削除失敗
            if (!result)
            {
                // Logs the filter and the last reply or exception text after five failed attempts.
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + postResult);
            }

            // false means all five attempts failed, and the reason is in the log. Unlike
            // UpdateShopMaster, the caller can act on the result directly.
            return result;
        }

    }
}

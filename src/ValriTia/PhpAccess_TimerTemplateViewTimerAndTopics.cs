/*
 * Sends JSON requests over HTTP to a remote table endpoint for three tables: the t_timer_template
 * table (update and delete), the v_timer view (read all rows, or rows for one time, server and
 * youbi) and the t_topics table (paged read, selects, multi-select, insert, update and delete).
 * Most methods build a JSON array string, pass it through EncryptJsonString and post it as the
 * form field json=, appending a table:…/mode:…/ path to Url. Each request gets up to five
 * attempts, and every attempt uses a new client from GetWebClient. Write methods accept only a raw
 * reply of exactly "0". Read methods pass the reply through DecryptJsonString, parse it into rows
 * and keep only the rows that pass field checks. A failure is recorded with Log.Output; exceptions
 * thrown outside the try blocks still leave the method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Data.Common;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValriTia
{
    public static partial class PhpAccess
    {
        //-------------------------------------------------------------
        //
        // t_timer_template
        //
        //-------------------------------------------------------------
        #region update
        static public void UpdateTimerTemplate(TimerTemplateEntity prmTimerTemplate)
        {
            // Posts one timer template as an update whose key is shop_id, content_id and youbi_id.
            // The method returns nothing, so a caller cannot see a failure; after five failed
            // attempts the only trace is an error log entry. These three locals sit outside the
            // loop so that the final log can show the request and reply of the last attempt.
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            // Each pass rebuilds the request and gets a new client. A pass with an exception, or
            // with a reply other than "0", goes on to the next pass, so at most five posts are
            // made.
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TimerTemplateEntity));
                // A new serializer and stream are created on every pass; the JSON text is the same
                // each time because prmTimerTemplate is not changed here.
                using (var ms = new MemoryStream())
                {
                    // DataContractJsonSerializer writes the whole entity as UTF-8 bytes, which is
                    // why the bytes are decoded with Encoding.UTF8 on the next line.
                    serializer.WriteObject(ms, prmTimerTemplate);
                    requestJsonString = Encoding.UTF8.GetString(ms.ToArray());
                }

                // ConvertDateFormat has to receive the bare serializer output before the key
                // wrapper is added around it; DataContractJsonSerializer writes any DateTime
                // member in its own \/Date(...)\/ form.
                requestJsonString = ConvertDateFormat(requestJsonString);

                // The key values are sent as JSON strings. For example, ShopID 12, ContentID "A"
                // and YoubiID "1" give
                // [{"key":{"shop_id":"12","content_id":"A","youbi_id":"1"},"json":{…entity…}}].
                requestJsonString =
                "[{\"key\":{\"shop_id\":\"" +
                    prmTimerTemplate.ShopID.ToString() +
                "\",\"content_id\":\"" +
                    prmTimerTemplate.ContentID +
                "\",\"youbi_id\":\"" +
                    prmTimerTemplate.YoubiID +
                "\"},\"json\":" +
                    requestJsonString +
                "}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    // The header is set on the client obtained for this pass, so the body is read
                    // as a form post whose only field is json.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply of an update is compared as raw text. Unlike the select
                        // methods, it is not passed through DecryptJsonString.
                        response = wc.UploadString(Url + "table:t_timer_template/mode:update/", "json=" + EncryptJsonString(requestJsonString));
                    }
                    catch (Exception exc)
                    {
                        // The exception text is stored as the reply so that the final log entry
                        // shows the last error. continue skips the "0" check, and the using block
                        // disposes the client before the next pass.
                        response = exc.ToString();
                        continue;
                    }
                }

                // Only the exact string "0" counts as success. Any other reply, including an empty
                // string, leads to another attempt.
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // The log entry holds the last request JSON as plain text (before
                // EncryptJsonString) and the last reply or exception text.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
        }
        #endregion

        #region delete
        /// <summary>
        /// Deletes by shop_id alone. The request has no key object, only a json object holding the
        /// shop id as a string; for example, 42 gives [{"json":{"shop_id":"42"}}]. Returns true
        /// only when a reply of exactly "0" arrives within five attempts.
        /// </summary>
        static public bool DeleteTimerTemplate(long prmShopId)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            // The request text does not change between passes; it is rebuilt on each pass only
            // because it is built inside the loop.
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                requestJsonString =
                "[{\"json\":{\"shop_id\":\"" +
                    prmShopId.ToString() +
                "\"}}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // As with the update, the raw reply is compared without decryption.
                        response = wc.UploadString(Url + "table:t_timer_template/mode:delete/", "json=" + EncryptJsonString(requestJsonString));
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // Any reply other than "0", such as an error code from the endpoint, counts as a
                // failed attempt and is retried.
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // The failure is logged here as well as being returned, so callers that ignore the
                // bool still leave a trace in the log.
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
            // Callers receive false after five failed attempts; this method does not throw on HTTP
            // errors.
            return isSuccess;
        }
        #endregion

        //-------------------------------------------------------------
        //
        // v_timer
        //
        //-------------------------------------------------------------
        #region select
        static public List<ViewTimerEntity> FindViewTimer()
        {
            // Reads every row of the v_timer view and maps it to a ViewTimerEntity. The request
            // carries an empty json field, and no Content-Type header is added. The result is
            // never null: an empty list comes back when every attempt fails or when every row is
            // rejected.
            bool isSuccess = false;
            string response = "";
            List<ViewTimerEntity> list = new List<ViewTimerEntity>();
            // An empty decrypted reply reaches neither break nor continue, so the loop posts
            // again. A non-empty reply ends the loop even if no row passes the checks.
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                // POST
                using (WebClient wc = GetWebClient())
                {
                    try
                    {
                        // The body "json=" carries no payload, so the path alone selects the data.
                        response = wc.UploadString(Url + "table:v_timer/mode:find/", "json=");
                        // Decryption is inside the try, so an exception from DecryptJsonString
                        // counts as a failed attempt and is retried like a network error.
                        response = DecryptJsonString(response);
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // Deserialization and row mapping run outside the try. A reply that is not a JSON
                // array of objects throws out of the method instead of being retried.
                if (response != "")
                {
                    var serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = serializer.Deserialize<List<Dictionary<string, object>>>(response);
                    // An empty array still counts as a successful read and gives an empty list.
                    if (rows.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in rows)
                        {
                            // Each value is cast straight to string. An absent key throws
                            // KeyNotFoundException, and a JSON number, which JavaScriptSerializer
                            // turns into a numeric type, fails the cast. Every field must
                            // therefore arrive as a JSON string or null.
                            string prm_shop_id = (string)row["shop_id"];
                            string prm_time = (string)row["time"];
                            string prm_content_id = (string)row["content_id"];
                            string prm_sub_content_id = (string)row["sub_content_id"];
                            string prm_template_id = (string)row["template_id"];
                            string prm_shop_name = (string)row["shop_name"];
                            string prm_login_id = (string)row["login_id"];
                            string prm_login_password = (string)row["login_password"];
                            string prm_login_id_tabelog = (string)row["login_id_tabelog"];
                            string prm_login_password_tabelog = (string)row["login_password_tabelog"];
                            string prm_login_id_hotpepper = (string)row["login_id_hotpepper"];
                            string prm_login_password_hotpepper = (string)row["login_password_hotpepper"];
                            string prm_login_id_hitosara = (string)row["login_id_hitosara"];
                            string prm_login_password_hitosara = (string)row["login_password_hitosara"];
                            string prm_server_id = (string)row["server_id"];
                            string prm_kuuseki_id = (string)row["kuuseki_id"];
                            string prm_youbi_id = (string)row["youbi_id"];

                            // sb collects every problem found in this row. If sb is non-empty at
                            // the end, the row is logged and left out of the result.
                            StringBuilder sb = new StringBuilder();

                            ViewTimerEntity vte = new ViewTimerEntity();
                            // shop_id is required and must parse as a long. For example, "00123"
                            // becomes 123, while "12a" appends a shop_id error and the row is
                            // dropped.
                            if (!string.IsNullOrEmpty(prm_shop_id))
                            {
                                long loLng;
                                if (long.TryParse(prm_shop_id, out loLng))
                                {
                                    vte.ShopID = loLng;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + prm_shop_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です" + "\r\n");
                            }
                            // time is copied without any check and may be null.
                            vte.Time = prm_time;
                            // content_id is required. A null or empty value is recorded as an
                            // error but is not otherwise validated.
                            if (!string.IsNullOrEmpty(prm_content_id))
                            {
                                vte.ContentID = prm_content_id;
                            }
                            else
                            {
                                sb.Append("content_idが空です" + "\r\n");
                            }
                            vte.SubContentID = prm_sub_content_id;
                            // template_id is optional. If it is null or empty, TemplateID keeps
                            // the entity's default value; if it is present but not an int, the row
                            // is rejected.
                            if (!string.IsNullOrEmpty(prm_template_id))
                            {
                                int loInt;
                                if (int.TryParse(prm_template_id, out loInt))
                                {
                                    vte.TemplateID = loInt;
                                }
                                else
                                {
                                    sb.Append("template_idエラー[" + prm_template_id + "]" + "\r\n");
                                }
                            }
                            // The shop name and the four login id/password pairs are copied as
                            // they are, without checks, and may be null.
                            vte.ShopName = prm_shop_name;
                            vte.LoginID = prm_login_id;
                            vte.LoginPassword = prm_login_password;
                            vte.LoginIDTabelog = prm_login_id_tabelog;
                            vte.LoginPasswordTabelog = prm_login_password_tabelog;
                            vte.LoginIDHotpepper = prm_login_id_hotpepper;
                            vte.LoginPasswordHotpepper = prm_login_password_hotpepper;
                            vte.LoginIDHitosara = prm_login_id_hitosara;
                            vte.LoginPasswordHitosara = prm_login_password_hitosara;
                            // server_id follows the same rule as template_id: it is optional, but
                            // if present it must parse as an int.
                            if (!string.IsNullOrEmpty(prm_server_id))
                            {
                                int loInt;
                                if (int.TryParse(prm_server_id, out loInt))
                                {
                                    vte.ServerID = loInt;
                                }
                                else
                                {
                                    sb.Append("server_idエラー[" + prm_server_id + "]" + "\r\n");
                                }
                            }
                            // kuuseki_id and youbi_id are not checked in this method.
                            // SelectViewTimer does check youbi.
                            vte.KuusekiId = prm_kuuseki_id;
                            vte.YoubiID = prm_youbi_id;

                            // A row is added only when every check above passed. Otherwise all
                            // collected messages go out as one error log entry.
                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                list.Add(vte);
                            }
                        }
                    }
                    // Success is set once per call, after the first non-empty reply, no matter how
                    // many rows were kept.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // Only the reply is logged here, because this request has no JSON. After five
                // empty replies this entry is empty; after exceptions it holds the last exception
                // text.
                Log.Output(Log.LogKindError, "全件取得失敗", response);
            }
            return list;
        }

        /// <summary>
        /// Reads the v_timer rows for one time, server id and youbi id. The three arguments are
        /// sent as JSON strings in one json object, and the rows are mapped with the same checks as
        /// FindViewTimer, plus a required youbi.
        /// </summary>
        static public List<ViewTimerEntity> SelectViewTimer(string prmTime, string prmServerId, string prmYoubiId)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            List<ViewTimerEntity> list = new List<ViewTimerEntity>();
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                requestJsonString =
                "[{\"json\":{\"time\":\"" +
                    prmTime +
                "\",\"server_id\":\"" +
                    prmServerId +
                "\",\"youbi_id\":\"" +
                    prmYoubiId +
                "\"}}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // This call posts an encrypted payload and decrypts the reply in the same
                        // try, so a failure in either step leads to another attempt.
                        response = wc.UploadString(Url + "table:v_timer/mode:select/", "json=" + EncryptJsonString(requestJsonString));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // As in FindViewTimer, an empty reply is retried, and the first non-empty reply
                // ends the loop.
                if (response != "")
                {
                    var serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = serializer.Deserialize<List<Dictionary<string, object>>>(response);
                    if (rows.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in rows)
                        {
                            string prm_shop_id = (string)row["shop_id"];
                            string prm_time = (string)row["time"];
                            string prm_content_id = (string)row["content_id"];
                            string prm_sub_content_id = (string)row["sub_content_id"];
                            string prm_template_id = (string)row["template_id"];
                            string prm_shop_name = (string)row["shop_name"];
                            string prm_login_id = (string)row["login_id"];
                            string prm_login_password = (string)row["login_password"];
                            string prm_login_id_tabelog = (string)row["login_id_tabelog"];
                            string prm_login_password_tabelog = (string)row["login_password_tabelog"];
                            string prm_login_id_hotpepper = (string)row["login_id_hotpepper"];
                            string prm_login_password_hotpepper = (string)row["login_password_hotpepper"];
                            string prm_login_id_hitosara = (string)row["login_id_hitosara"];
                            string prm_login_password_hitosara = (string)row["login_password_hitosara"];
                            // server_id and youbi_id are taken from the arguments, not from the
                            // row. Every entity therefore carries the requested values, and the
                            // reply is never read for those two keys.
                            string prm_server_id = prmServerId;
                            string prm_kuuseki_id = (string)row["kuuseki_id"];
                            string prm_youbi_id = prmYoubiId;

                            StringBuilder sb = new StringBuilder();

                            ViewTimerEntity vte = new ViewTimerEntity();
                            if (!string.IsNullOrEmpty(prm_shop_id))
                            {
                                long loLng;
                                if (long.TryParse(prm_shop_id, out loLng))
                                {
                                    vte.ShopID = loLng;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + prm_shop_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です" + "\r\n");
                            }
                            vte.Time = prm_time;
                            if (!string.IsNullOrEmpty(prm_content_id))
                            {
                                vte.ContentID = prm_content_id;
                            }
                            else
                            {
                                sb.Append("content_idが空です" + "\r\n");
                            }
                            vte.SubContentID = prm_sub_content_id;
                            if (!string.IsNullOrEmpty(prm_template_id))
                            {
                                int loInt;
                                if (int.TryParse(prm_template_id, out loInt))
                                {
                                    vte.TemplateID = loInt;
                                }
                                else
                                {
                                    sb.Append("template_idエラー[" + prm_template_id + "]" + "\r\n");
                                }
                            }
                            vte.ShopName = prm_shop_name;
                            vte.LoginID = prm_login_id;
                            vte.LoginPassword = prm_login_password;
                            vte.LoginIDTabelog = prm_login_id_tabelog;
                            vte.LoginPasswordTabelog = prm_login_password_tabelog;
                            vte.LoginIDHotpepper = prm_login_id_hotpepper;
                            vte.LoginPasswordHotpepper = prm_login_password_hotpepper;
                            vte.LoginIDHitosara = prm_login_id_hitosara;
                            vte.LoginPasswordHitosara = prm_login_password_hitosara;
                            // Because prm_server_id is the argument, a non-numeric prmServerId
                            // rejects every row and the method returns an empty list. An empty
                            // prmServerId leaves ServerID at its default.
                            if (!string.IsNullOrEmpty(prm_server_id))
                            {
                                int loInt;
                                if (int.TryParse(prm_server_id, out loInt))
                                {
                                    vte.ServerID = loInt;
                                }
                                else
                                {
                                    sb.Append("server_idエラー[" + prm_server_id + "]" + "\r\n");
                                }
                            }
                            vte.KuusekiId = prm_kuuseki_id;
                            // Unlike FindViewTimer, youbi is required here. An empty prmYoubiId
                            // rejects every row, and the bracketed value in the message is empty.
                            if (!string.IsNullOrEmpty(prm_youbi_id))
                            {
                                vte.YoubiID = prm_youbi_id;
                            }
                            else
                            {
                                sb.Append("youbiIdエラー[" + prm_youbi_id + "]" + "\r\n");
                            }

                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                list.Add(vte);
                            }
                        }
                    }
                    // Success here means only that a non-empty reply was parsed. Rows rejected
                    // above have already been logged one by one.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // The failure entry includes the request JSON, so the time, server and youbi that
                // were queried can be seen.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
            return list;
        }
        #endregion
        
#region topics

        //-------------------------------------------------------------
        //
        // t_topics
        //
        //-------------------------------------------------------------
        #region select
        static public List<TopicsEntity> FindTopics()
        {
            // Reads all of t_topics page by page, requesting pages 1 to 25 with limit:10000 in the
            // URL and giving each page up to five attempts. Paging stops on a raw reply of "1011",
            // on a page that fails all five attempts, or after page 25. Valid rows from every page
            // read collect in one list.
            bool isSuccess = false;
            string response = "";
            List<TopicsEntity> list = new List<TopicsEntity>();
            // The page number goes into the URL path, so page n is requested as
            // …/limit:10000/page:n/. The upper limit of 25 pages is fixed here.
            for (int loopPage = 1; loopPage <= 25; loopPage++)
            {
                // 取得できたか
                bool isGet = false;
                // Every page gets its own five attempts. A break inside the try leaves this inner
                // for loop, and the using block disposes the client on the way out.
                for (int loopCount = 0; loopCount < 5; loopCount++)
                {
                    // POST
                    using (WebClient wc = GetWebClient())
                    {
                        try
                        {
                            // Like FindViewTimer, this posts an empty json field with no
                            // Content-Type header.
                            response = wc.UploadString(Url + "table:t_topics/mode:find/limit:10000/page:" + loopPage.ToString() + "/", "json=");
                            // "1011" is checked on the raw reply, before DecryptJsonString, so it
                            // has to arrive unencrypted. It counts as a completed attempt, and the
                            // code below handles it by ending the paging.
                            if (response == "1011")
                            {
                                isGet = true;
                                break;
                            }
                            // Decryption runs only for replies other than "1011". An exception
                            // here is caught below and leads to another attempt on the same page.
                            response = DecryptJsonString(response);
                            isGet = true;
                            break;
                        }
                        catch (Exception exc)
                        {
                            // After five exceptions on one page, isGet stays false and response
                            // holds the last exception text.
                            response = exc.ToString();
                            continue;
                        }
                    }
                }

                // 5回とも失敗した場合は中断
                if (!isGet)
                {
                    // Setting false here overrides a success from earlier pages. The failure is
                    // logged while the list still holds the rows already read, and that partial
                    // list is returned.
                    isSuccess = false;
                    break;
                }

                // An empty decrypted reply skips this page and moves on to the next one. It does
                // not retry the page, unlike the single-request read methods.
                if (response != "")
                {
                    // If "1011" arrives on page 1, isSuccess is still false, so the method logs a
                    // failure with "1011" as the response and returns an empty list.
                    if (response == "1011")
                    {
                        break;
                    }
                    var serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = serializer.Deserialize<List<Dictionary<string, object>>>(response);
                    // isSuccess is set before the rows are checked, so a page whose rows are all
                    // rejected still counts as read.
                    isSuccess = true;
                    if (rows.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in rows)
                        {
                            // As in the view methods, every field must be present and be a JSON
                            // string or null; otherwise the cast throws and the exception leaves
                            // the method.
                            string prm_shop_id = (string)row["shop_id"];
                            string prm_sub_content_id = (string)row["sub_content_id"];
                            string prm_template_id = (string)row["template_id"];
                            string prm_template_name = (string)row["template_name"];
                            string prm_topics = (string)row["topics"];
                            string prm_term_id = (string)row["term_id"];
                            string prm_regist_date = (string)row["regist_date"];
                            string prm_update_date = (string)row["update_date"];

                            StringBuilder sb = new StringBuilder();

                            TopicsEntity vte = new TopicsEntity();
                            // shop_id is required and must parse as a long. For example, "0042"
                            // becomes 42.
                            if (!string.IsNullOrEmpty(prm_shop_id))
                            {
                                long loLng;
                                if (long.TryParse(prm_shop_id, out loLng))
                                {
                                    vte.ShopID = loLng;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + prm_shop_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です" + "\r\n");
                            }
                            // Unlike the view rows, sub_content_id is required here.
                            if (!string.IsNullOrEmpty(prm_sub_content_id))
                            {
                                vte.SubContentID = prm_sub_content_id;
                            }
                            else
                            {
                                sb.Append("sub_content_idが空です" + "\r\n");
                            }
                            // Here template_id is required and must parse as an int. The view
                            // methods treat it as optional.
                            if (!string.IsNullOrEmpty(prm_template_id))
                            {
                                int loInt;
                                if (int.TryParse(prm_template_id, out loInt))
                                {
                                    vte.TemplateID = loInt;
                                }
                                else
                                {
                                    sb.Append("template_idエラー[" + prm_template_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("template_idが空です" + "\r\n");
                            }
                            vte.TemplateName = prm_template_name;
                            // topics must be present, because the decoded text is trimmed straight
                            // away. HtmlDecode runs first, then Trim; for example, " Fish &amp;
                            // chips \r\n" becomes "Fish & chips".
                            vte.TopicsContent = System.Web.HttpUtility.HtmlDecode(prm_topics).Trim();
                            // template_name and term_id are copied without checks.
                            vte.TermID = prm_term_id;
                            // regist_date is optional. DateTime.TryParse uses the current culture
                            // and always overwrites loDate, but the entity is changed only on
                            // success. A date that fails to parse rejects the row.
                            if (!string.IsNullOrEmpty(prm_regist_date))
                            {
                                DateTime loDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(prm_regist_date, out loDate))
                                {
                                    vte.RegistDate = loDate;
                                }
                                else
                                {
                                    sb.Append("regist_dateエラー[" + prm_regist_date + "]" + "\r\n");
                                }
                            }
                            // update_date follows the same optional rule as regist_date.
                            if (!string.IsNullOrEmpty(prm_update_date))
                            {
                                DateTime loDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(prm_update_date, out loDate))
                                {
                                    vte.UpdateDate = loDate;
                                }
                                else
                                {
                                    sb.Append("update_dateエラー[" + prm_update_date + "]" + "\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                // The identifying suffix is added only when the row is being
                                // rejected, so the log shows which shop, sub content and template
                                // were skipped.
                                sb.Append("ShopID[" + prm_shop_id + "]SubContentID[" + prm_sub_content_id + "]TemplateID[" + prm_template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                list.Add(vte);
                            }
                        }
                    }
                }
            }
            if (isSuccess == false)
            {
                // The logged response is whatever the last attempt left: an exception text, "1011"
                // or the last decrypted page.
                Log.Output(Log.LogKindError, "全件取得失敗", response);
            }
            return list;
        }

        /// <summary>
        /// Reads every topics row for one shop. The request is a json object holding only shop_id,
        /// and the rows get the same checks as FindTopics.
        /// </summary>
        static public List<TopicsEntity> SelectTopics(long prmShopId)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            List<TopicsEntity> list = new List<TopicsEntity>();
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                requestJsonString =
                "[{\"json\":{\"shop_id\":\"" +
                    prmShopId.ToString() +
                "\"}}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The request is encrypted and the reply decrypted inside the try, so
                        // errors in either step lead to another attempt.
                        response = wc.UploadString(Url + "table:t_topics/mode:select/", "json=" + EncryptJsonString(requestJsonString));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // An empty reply is retried, and the first non-empty reply ends the loop.
                if (response != "")
                {
                    var serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = serializer.Deserialize<List<Dictionary<string, object>>>(response);
                    if (rows.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in rows)
                        {
                            string prm_shop_id = (string)row["shop_id"];
                            string prm_sub_content_id = (string)row["sub_content_id"];
                            string prm_template_id = (string)row["template_id"];
                            string prm_template_name = (string)row["template_name"];
                            string prm_topics = (string)row["topics"];
                            string prm_term_id = (string)row["term_id"];
                            string prm_regist_date = (string)row["regist_date"];
                            string prm_update_date = (string)row["update_date"];

                            StringBuilder sb = new StringBuilder();

                            TopicsEntity vte = new TopicsEntity();
                            if (!string.IsNullOrEmpty(prm_shop_id))
                            {
                                long loLng;
                                if (long.TryParse(prm_shop_id, out loLng))
                                {
                                    vte.ShopID = loLng;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + prm_shop_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です" + "\r\n");
                            }
                            if (!string.IsNullOrEmpty(prm_sub_content_id))
                            {
                                vte.SubContentID = prm_sub_content_id;
                            }
                            else
                            {
                                sb.Append("sub_content_idが空です" + "\r\n");
                            }
                            if (!string.IsNullOrEmpty(prm_template_id))
                            {
                                int loInt;
                                if (int.TryParse(prm_template_id, out loInt))
                                {
                                    vte.TemplateID = loInt;
                                }
                                else
                                {
                                    sb.Append("template_idエラー[" + prm_template_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("template_idが空です" + "\r\n");
                            }
                            vte.TemplateName = prm_template_name;
                            vte.TopicsContent = System.Web.HttpUtility.HtmlDecode(prm_topics).Trim();
                            vte.TermID = prm_term_id;
                            if (!string.IsNullOrEmpty(prm_regist_date))
                            {
                                DateTime loDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(prm_regist_date, out loDate))
                                {
                                    vte.RegistDate = loDate;
                                }
                                else
                                {
                                    sb.Append("regist_dateエラー[" + prm_regist_date + "]" + "\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(prm_update_date))
                            {
                                DateTime loDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(prm_update_date, out loDate))
                                {
                                    vte.UpdateDate = loDate;
                                }
                                else
                                {
                                    sb.Append("update_dateエラー[" + prm_update_date + "]" + "\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + prm_shop_id + "]SubContentID[" + prm_sub_content_id + "]TemplateID[" + prm_template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                list.Add(vte);
                            }
                        }
                    }
                    // A reply whose rows are all rejected still ends the retries and returns an
                    // empty list.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // After five failures the log holds the request and the last reply or exception
                // text.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
            return list;
        }

        /// <summary>
        /// Reads a single topics row by shop_id, sub_content_id and template_id and returns the
        /// first row that passes the checks. It never returns null: when no row passes, or every
        /// attempt fails, the caller receives the freshly constructed TopicsEntity with default
        /// fields.
        /// </summary>
        static public TopicsEntity SelectTopics(long prmShopId, string prmSubContentId, int prmTemplateId)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            // This starting value is what a caller receives on failure. A caller can tell "not
            // found" from a real row only by looking at the fields.
            TopicsEntity vteTe = new TopicsEntity();
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                requestJsonString =
                "[{\"json\":{\"shop_id\":\"" +
                    prmShopId.ToString() +
                "\",\"sub_content_id\":\"" +
                    prmSubContentId +
                "\",\"template_id\":\"" +
                    prmTemplateId.ToString() +
                "\"}}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        response = wc.UploadString(Url + "table:t_topics/mode:select/", "json=" + EncryptJsonString(requestJsonString));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // Empty replies are retried, as in the other select methods.
                if (response != "")
                {
                    var serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = serializer.Deserialize<List<Dictionary<string, object>>>(response);
                    if (rows.Count > 0)
                    {
                        // Invalid rows that come before the first valid one are still logged as
                        // skipped.
                        foreach (Dictionary<string, object> row in rows)
                        {
                            string prm_shop_id = (string)row["shop_id"];
                            string prm_sub_content_id = (string)row["sub_content_id"];
                            string prm_template_id = (string)row["template_id"];
                            string prm_template_name = (string)row["template_name"];
                            string prm_topics = (string)row["topics"];
                            string prm_term_id = (string)row["term_id"];
                            string prm_regist_date = (string)row["regist_date"];
                            string prm_update_date = (string)row["update_date"];

                            StringBuilder sb = new StringBuilder();

                            TopicsEntity vte = new TopicsEntity();
                            if (!string.IsNullOrEmpty(prm_shop_id))
                            {
                                long loLng;
                                if (long.TryParse(prm_shop_id, out loLng))
                                {
                                    vte.ShopID = loLng;
                                }
                                else
                                {
                                    sb.Append("shop_idエラー[" + prm_shop_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("shop_idが空です" + "\r\n");
                            }
                            if (!string.IsNullOrEmpty(prm_sub_content_id))
                            {
                                vte.SubContentID = prm_sub_content_id;
                            }
                            else
                            {
                                sb.Append("sub_content_idが空です" + "\r\n");
                            }
                            if (!string.IsNullOrEmpty(prm_template_id))
                            {
                                int loInt;
                                if (int.TryParse(prm_template_id, out loInt))
                                {
                                    vte.TemplateID = loInt;
                                }
                                else
                                {
                                    sb.Append("template_idエラー[" + prm_template_id + "]" + "\r\n");
                                }
                            }
                            else
                            {
                                sb.Append("template_idが空です" + "\r\n");
                            }
                            vte.TemplateName = prm_template_name;
                            vte.TopicsContent = System.Web.HttpUtility.HtmlDecode(prm_topics).Trim();
                            vte.TermID = prm_term_id;
                            if (!string.IsNullOrEmpty(prm_regist_date))
                            {
                                DateTime loDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(prm_regist_date, out loDate))
                                {
                                    vte.RegistDate = loDate;
                                }
                                else
                                {
                                    sb.Append("regist_dateエラー[" + prm_regist_date + "]" + "\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(prm_update_date))
                            {
                                DateTime loDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(prm_update_date, out loDate))
                                {
                                    vte.UpdateDate = loDate;
                                }
                                else
                                {
                                    sb.Append("update_dateエラー[" + prm_update_date + "]" + "\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + prm_shop_id + "]SubContentID[" + prm_sub_content_id + "]TemplateID[" + prm_template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                // This break leaves only the foreach loop, so later rows are never
                                // checked. The isSuccess assignment and break below then end the
                                // retry loop.
                                vteTe = vte;
                                break;
                            }
                        }
                    }
                    // Reached even when no row passed, so a non-empty reply with only bad rows
                    // ends the retries and returns the empty entity.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
            return vteTe;
        }

        /// <summary>
        /// Fetches topics for many requests at once by posting the whole TemplateRequestData list,
        /// serialized with Newtonsoft, under json. The reply is mapped straight to TopicsEntity by
        /// Newtonsoft, with none of the per-field checks or row skipping that the other select
        /// methods use.
        /// </summary>
        static public List<TopicsEntity> SelectMultiTopics(List<TemplateRequestData> prmTemplateRequestData)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            List<TopicsEntity> list = new List<TopicsEntity>();
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                // JsonConvert.SerializeObject turns the list into a JSON array. For example, two
                // items give [{"json":[{…},{…}]}], and a null list gives [{"json":null}].
                requestJsonString =
                "[{\"json\":" +
                    JsonConvert.SerializeObject(prmTemplateRequestData) +
                "}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        response = wc.UploadString(Url + "table:t_topics/mode:select_multi/", "json=" + EncryptJsonString(requestJsonString));
                        // The reply is decrypted inside the try, so a decryption error is retried
                        // like a network error.
                        response = DecryptJsonString(response);
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // An empty reply is retried. The first non-empty reply is parsed and ends the
                // loop.
                if (response != "")
                {
                    // The decrypted text passes through ConvertSafeJsonString before Newtonsoft
                    // parses it. The parse is outside the try, so a parse error is not retried and
                    // leaves the method.
                    list = JsonConvert.DeserializeObject<List<TopicsEntity>>(ConvertSafeJsonString(response));
                    // The lambda changes the same TopicsEntity objects and ToList builds a new
                    // list of them. TemplateName is HTML-decoded but not trimmed, while
                    // TopicsContent is both decoded and trimmed.
                    list = list.Select(elem =>
                    {
                        elem.TemplateName = System.Web.HttpUtility.HtmlDecode(elem.TemplateName);
                        elem.TopicsContent = System.Web.HttpUtility.HtmlDecode(elem.TopicsContent).Trim();
                        return (elem);
                    }).ToList();
                    // Success is set as soon as one non-empty reply has been parsed.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // The log title names the table, and the logged request JSON is the plain text
                // before encryption.
                Log.Output(Log.LogKindError, "取得失敗(t_topics)", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
            return list;
        }
        #endregion

        #region insert
        /// <summary>
        /// Inserts one topics entity. The body is the serialized entity wrapped as [{"json":{…}}]
        /// with no key object. Nothing is returned, so a failure shows up only in the error log.
        /// </summary>
        static public void InsertTopics(TopicsEntity prmTopics)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TopicsEntity));
                using (var ms = new MemoryStream())
                {
                    // The bytes are UTF-8, matching the Encoding.UTF8 decode on the next line.
                    serializer.WriteObject(ms, prmTopics);
                    requestJsonString = Encoding.UTF8.GetString(ms.ToArray());
                }

                // ConvertDateFormat runs on the bare serializer output before wrapping, as in the
                // update methods, so any DateTime member is converted before it is sent.
                requestJsonString = ConvertDateFormat(requestJsonString);

                // For example, the serialized entity {…} becomes [{"json":{…}}].
                requestJsonString =
                "[{\"json\":" +
                    requestJsonString +
                "}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply to the insert is compared raw, without DecryptJsonString.
                        response = wc.UploadString(Url + "table:t_topics/mode:insert/", "json=" + EncryptJsonString(requestJsonString));
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // Only an exact "0" stops the retries. Each failed attempt posts the same insert
                // again.
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // The logged request contains the full serialized entity.
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
        }
        #endregion

        #region update
        /// <summary>
        /// Updates one topics row. The key object (shop_id, sub_content_id, template_id) and the
        /// json body are both read from prmTopics, so changing those three fields on the entity
        /// changes which row the key points to.
        /// </summary>
        static public void UpdateTopics(TopicsEntity prmTopics)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TopicsEntity));
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, prmTopics);
                    requestJsonString = Encoding.UTF8.GetString(ms.ToArray());
                }

                // ConvertDateFormat must run before the key wrapper is added, because it receives
                // only the serializer output.
                requestJsonString = ConvertDateFormat(requestJsonString);

                // For example, ShopID 42, SubContentID "S1" and TemplateID 7 give
                // [{"key":{"shop_id":"42","sub_content_id":"S1","template_id":"7"},"json":{…}}].
                requestJsonString =
                "[{\"key\":{\"shop_id\":\"" +
                    prmTopics.ShopID.ToString() +
                "\",\"sub_content_id\":\"" +
                    prmTopics.SubContentID +
                "\",\"template_id\":\"" +
                    prmTopics.TemplateID.ToString() +
                "\"},\"json\":" +
                    requestJsonString +
                "}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The raw reply is compared with "0" without decryption, as in the other
                        // write methods.
                        response = wc.UploadString(Url + "table:t_topics/mode:update/", "json=" + EncryptJsonString(requestJsonString));
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // Any other reply, including an empty one, leads to another attempt, up to five.
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // The update is void, so this log entry is the only record of a failed update.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
        }
        #endregion

        #region delete
        /// <summary>
        /// Sends a delete whose json object holds only shop_id, the same body shape that
        /// SelectTopics(long) sends to the select mode. Returns true only after a reply of exactly
        /// "0".
        /// </summary>
        static public bool DeleteTopics(long prmShopId)
        {
            bool isSuccess = false;
            string response = "";
            string requestJsonString = "";
            for (int loopCount = 0; loopCount < 5; loopCount++)
            {
                //データ作成
                requestJsonString =
                "[{\"json\":{\"shop_id\":\"" +
                    prmShopId.ToString() +
                "\"}}]";

                // POST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply is not decrypted before the "0" check below.
                        response = wc.UploadString(Url + "table:t_topics/mode:delete/", "json=" + EncryptJsonString(requestJsonString));
                    }
                    catch (Exception exc)
                    {
                        response = exc.ToString();
                        continue;
                    }
                }

                // Only an exact "0" stops the retries; every other reply leads to another attempt.
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + requestJsonString + "\r\nResponse:\r\n" + response);
            }
            // false means all five attempts failed, and the error has already been logged above.
            return isSuccess;
        }
#endregion
#endregion
    }
}

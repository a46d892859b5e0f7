/*
 * Reads and writes rows of remote tables over HTTP POST. Each call builds a JSON array, sends it
 * as a form field named json to Url plus a table and mode path, and checks the response. Update,
 * insert and delete calls pass the payload through EncryptJsonString and count only an exact "0"
 * reply as success. Find and select calls pass the reply through DecryptJsonString, parse it into
 * dictionaries and then into entities, and leave out and log any row whose id or dates fail to
 * parse. Each request is tried up to five times with a fresh client from GetWebClient, and the
 * last payload or reply goes to Log.Output when every try fails. The term, content, icon and genre
 * lists are fixed in code and send no request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;

namespace ValriTia
{
    /// <summary>
    /// PHPアクセスクラス
    /// </summary>
    public static partial class PhpAccess
    {
        /// <summary>
        /// t_pageviewの更新
        /// </summary>
        /// <param name="prmPageView">保存データ</param>
        public static void UpdatePageView(PageViewEntity prmPageView)
        {
            // Stays false unless some attempt gets the reply "0"; after the loop it decides
            // whether the failure entry is written.
            bool sucFlg = false;
            // body and json are declared outside the loop so the last attempt's reply and payload
            // are still there for the failure log.
            string body = "";
            string json = "";
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                //UPDATEデータの作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PageViewEntity));
                using (var ms = new MemoryStream())
                {
                    // The entity is serialized again on every attempt; prmPageView is not changed
                    // inside this method, so each attempt sends the same text.
                    serializer.WriteObject(ms, prmPageView);
                    // The serializer writes UTF-8 bytes into the stream, so decoding them as UTF-8
                    // gives back the JSON object text.
                    json = Encoding.UTF8.GetString(ms.ToArray());
                }
                // The converted text is placed below as the value of "json", so it must still be a
                // single JSON object.
                json = ConvertDateFormat(json);
                // Wraps the row in a one-element array with a key object beside it, e.g. ShopID 12
                // gives [{"key":{"shop_id":"12","pv_time":"<PvTime>"},"json":{...}}]; both key
                // values are sent as quoted strings.
                json = "[" +
                    "{" +
                    "\"key\":{" +
                    "\"shop_id\":" + "\"" + prmPageView.ShopID.ToString() + "\"" + "," +
                    "\"pv_time\":" + "\"" + prmPageView.PvTime + "\"" +
                    "}," +
                    "\"json\":" + json + "}]";

                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    // Each attempt gets a new client, so the header is added once per client and
                    // never piles up across retries.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The path picks the table and the operation; the encrypted payload is the
                        // value of the form field json.
                        body = wc.UploadString(Url + "table:t_pageview/mode:update/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        // The exception text is kept in body so that, if this was the last
                        // attempt, it is what the failure log shows.
                        body = ex.ToString();
                        // Skips the success check and starts the next attempt; the using block
                        // disposes this client first.
                        continue;
                    }
                }

                //送信結果が0ならば、成功
                if (body == "0")
                {
                    // Only the exact reply "0" counts; any other reply, an empty one included,
                    // leads to another attempt.
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // Written only after all five attempts fail. The method still returns normally, so
                // callers cannot tell that the update failed.
                Log.Output(Log.LogKindError, "更新失敗", "json:" + "\r\n" + json + "\r\n" + "Response:" + "\r\n" + body, false);
            }
        }

        /// <summary>
        /// t_pageviewの削除
        /// </summary>
        /// <param name="prmShopId">削除対象</param>
        /// <returns>成功：true 失敗：false</returns>
        public static bool DeletePageView(long prmShopId)
        {
            // Returned at the end, so callers of this delete, unlike the update above, can see
            // whether it worked.
            bool sucFlg = false;
            string body = "";
            string json = "";
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                // Sends only the id, e.g. prmShopId 7 gives [{"json":{"shop_id":"7"}}], with the
                // number sent as a quoted string.
                json = "[{\"json\":"
                    + "{\"shop_id\":" + "\"" + prmShopId.ToString() + "\"" + "}" + "}]";

                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Same form-field scheme as the update, with the delete mode in the path.
                        body = wc.UploadString(Url + "table:t_pageview/mode:delete/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        // Kept for the failure log; the next attempt follows.
                        body = ex.ToString();
                        continue;
                    }
                }

                //送信結果が0ならば、成功
                if (body == "0")
                {
                    // An exact "0" ends the retries with success.
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // Logs the last payload and the last reply or exception text.
                Log.Output(Log.LogKindError, "削除失敗", "json:" + "\r\n" + json + "\r\n" + "Response:" + "\r\n" + body, false);
            }

            // True only if one of the five attempts got "0".
            return sucFlg;
        }

        /// <summary>
        /// m_prefectureの全件取得
        /// </summary>
        /// <returns></returns>
        public static List<PrefMasterEntity> FindPrefMaster()
        {
            // Set once a non-empty decrypted reply has been parsed; a reply with no usable rows
            // still counts.
            bool sucFlg = false;
            string body = "";
            // Created before the loop, so the method returns an empty list, never null, when every
            // attempt fails.
            List<PrefMasterEntity> PrefMasterList = new List<PrefMasterEntity>();
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    try
                    {
                        // A find sends an empty json field with no payload, and no Content-Type
                        // header is added here, unlike the write calls.
                        body = wc.UploadString(Url + "table:m_prefecture/mode:find/", "json=");
                        // Decryption sits inside the try, so an exception thrown while decrypting
                        // also counts as a failed attempt.
                        body = DecryptJsonString(body);
                    }
                    catch (Exception ex)
                    {
                        // On the last attempt this exception text becomes the logged reply.
                        body = ex.ToString();
                        continue;
                    }
                }

                //中身がないときは、リトライ
                if (body != "")
                {
                    // Parsing is outside the try: malformed JSON throws out of the method and is
                    // not retried.
                    var json = new JavaScriptSerializer();
                    var DataList = json.Deserialize<List<Dictionary<string, object>>>(body);
                    // An empty array skips the row loop but is still treated as success below, so
                    // an empty list comes back with no log entry.
                    if (DataList.Count > 0)
                    {
                        foreach (var item in DataList)
                        {
                            // A missing key throws KeyNotFoundException, a JSON null becomes a
                            // null string, and a value the serializer reads as a number fails this
                            // string cast.
                            string prefID = (string)item["pref_id"];
                            string prefName = (string)item["pref_name"];
                            string registDate = (string)item["regist_date"];
                            string updateDate = (string)item["update_date"];

                            //形式エラーの蓄積
                            StringBuilder errMsg = new StringBuilder();

                            //保存データ作成
                            PrefMasterEntity entity = new PrefMasterEntity();
                            // pref_id is required: null or empty adds an error, and the row is
                            // then left out.
                            if (!String.IsNullOrEmpty(prefID))
                                entity.PrefID = prefID;
                            else
                                errMsg.Append("pref_idが空です" + "\r\n");

                            // The name is copied without any check and may be null.
                            entity.PrefName = prefName;

                            // Dates are optional: an empty value leaves the entity's own default,
                            // while a value that does not parse rejects the row. DateTime.TryParse
                            // here uses the current culture.
                            if (!String.IsNullOrEmpty(registDate))
                            {
                                // The starting value is overwritten by TryParse either way and is
                                // used only when parsing succeeds.
                                DateTime convDT = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out convDT))
                                    entity.RegistDate = convDT;
                                else
                                    errMsg.Append("regist_dateエラー[" + registDate + "]" + "\r\n");
                            }
                            if (!String.IsNullOrEmpty(updateDate))
                            {
                                DateTime convDT = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out convDT))
                                    entity.UpdateDate = convDT;
                                else
                                    errMsg.Append("update_dateエラー[" + updateDate + "]" + "\r\n");
                            }

                            //エラーが蓄積されていたらログを出して、リストに追加しない
                            if (!String.IsNullOrEmpty(errMsg.ToString()))
                            {
                                // Errors are collected for the whole row first, so one log entry
                                // lists every bad field of that row.
                                errMsg.Append("PrefID[" + prefID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errMsg.ToString(), false);
                            }
                            else
                                PrefMasterList.Add(entity);
                        }
                    }
                    // Any non-empty reply ends the retries, even if some or all rows were skipped.
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // The logged body is the last exception text or, when every reply came back empty,
                // an empty string.
                Log.Output(Log.LogKindError, "全件取得失敗", body, false);
            }
            // Holds only the rows that passed every check, in the order the service returned them.
            return PrefMasterList;
        }

        /// <summary>
        /// m_prefectureの挿入
        /// </summary>
        /// <param name="prmPref">保存データ</param>
        public static void InsertPrefMaster(PrefMasterEntity prmPref)
        {
            bool sucFlg = false;
            string body = "";
            string json = "";
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                //INSERTデータの作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PrefMasterEntity));
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, prmPref);
                    json = Encoding.UTF8.GetString(ms.ToArray());
                }
                json = ConvertDateFormat(json);
                // Unlike the page view update, the insert sends no key object: just
                // [{"json":{...}}] holding the whole entity.
                json = "[{\"json\":" + json + "}]";

                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Encrypted payload sent to the insert mode of m_prefecture.
                        body = wc.UploadString(Url + "table:m_prefecture/mode:insert/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        // On the last attempt this text is what gets logged.
                        body = ex.ToString();
                        continue;
                    }
                }

                //送信結果が0ならば、成功
                if (body == "0")
                {
                    // Only "0" counts as a successful insert.
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // Nothing is returned, so a failed insert is visible only in this log entry.
                Log.Output(Log.LogKindError, "挿入失敗", "json:" + "\r\n" + json + "\r\n" + "Response:" + "\r\n" + body, false);
            }
        }

        /// <summary>
        /// m_prefectureの削除
        /// </summary>
        /// <param name="prmPref">削除対象</param>
        public static void DeletePrefMaster(PrefMasterEntity prmPref)
        {
            bool sucFlg = false;
            string body = "";
            string json = "";
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                //DELETEデータの作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PrefMasterEntity));
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, prmPref);
                    json = Encoding.UTF8.GetString(ms.ToArray());
                }
                json = ConvertDateFormat(json);
                // The delete sends the whole serialized entity, not just pref_id, in the same
                // [{"json":{...}}] wrapper as the insert.
                json = "[{\"json\":" + json + "}]";

                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Delete mode of m_prefecture; the reply must be exactly "0".
                        body = wc.UploadString(Url + "table:m_prefecture/mode:delete/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        body = ex.ToString();
                        continue;
                    }
                }

                //送信結果が0ならば、成功
                if (body == "0")
                {
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // Logs the last payload and reply; the method returns nothing.
                Log.Output(Log.LogKindError, "削除失敗", "json:" + "\r\n" + json + "\r\n" + "Response:" + "\r\n" + body, false);
            }
        }

        /// <summary>
        /// m_serverの全件取得
        /// </summary>
        /// <returns></returns>
        public static List<ServerMasterEntity> FindServerMaster()
        {
            // Returned as is; it stays empty if every attempt fails or no row passes the checks.
            var rtnList = new List<ServerMasterEntity>();
            var bodyStr = "";
            var sucFlg = false;

            //5回リトライ
            for (int tryCnt = 0; tryCnt < 5; tryCnt++)
            {
                //サーバーにPOST
                using (var web = GetWebClient())
                {
                    try
                    {
                        // Empty json field, as with the other finds; the reply is decrypted inside
                        // the same try.
                        bodyStr = web.UploadString(Url + "table:m_server/mode:find/", "json=");
                        bodyStr = DecryptJsonString(bodyStr);
                    }
                    catch (Exception ex)
                    {
                        bodyStr = ex.ToString();
                        continue;
                    }
                }

                //bodyが空の時は、リトライ
                if (bodyStr != "")
                {
                    var json = new JavaScriptSerializer();
                    // A parse failure here throws out of the method because it is outside the try.
                    var DataList = json.Deserialize<List<Dictionary<string, object>>>(bodyStr);
                    // An empty array still ends the retries as a success, with no log entry.
                    if (DataList.Count > 0)
                    {
                        foreach (var item in DataList)
                        {
                            // Every field is read by key, so a row missing any of these nine keys
                            // throws; a JSON null becomes a null string.
                            var serverID = (string)item["server_id"];
                            var ipAddress = (string)item["ip_address"];
                            var userID = (string)item["user_id"];
                            var userPassWord = (string)item["user_password"];
                            var controlPanelUrl = (string)item["control_panel_url"];
                            var serverState = (string)item["server_state"];
                            var serverNote = (string)item["server_note"];
                            var registDate = (string)item["regist_date"];
                            var updateDate = (string)item["update_date"];

                            //形式エラー蓄積
                            var errMsg = new StringBuilder();

                            //保存データ作成
                            var entity = new ServerMasterEntity();

                            // server_id is required and must parse as an int: "12" becomes 12,
                            // while "12a" or "2147483648" adds an error and the row is skipped.
                            if (!String.IsNullOrEmpty(serverID))
                            {
                                int temp = 0;
                                if (int.TryParse(serverID, out temp))
                                    entity.ServerID = temp;
                                else
                                    errMsg.Append("server_idエラー[" + serverID + "]" + "\r\n");
                            }
                            else
                                errMsg.Append("server_idが空です" + "\r\n");

                            // These text fields, user_password included, are copied without checks
                            // and may be null.
                            entity.IPAddress = ipAddress;
                            entity.UserID = userID;
                            entity.UserPassword = userPassWord;
                            entity.ControlPanelUrl = controlPanelUrl;
                            entity.ServerState = serverState;
                            entity.ServerNote = serverNote;

                            // Same optional date rule as the other finds: empty is allowed,
                            // unparseable rejects the row.
                            if (!String.IsNullOrEmpty(registDate))
                            {
                                var temp = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out temp))
                                    entity.RegistDate = temp;
                                else
                                    errMsg.Append("regist_dateエラー[" + registDate + "]" + "\r\n");
                            }

                            if (!String.IsNullOrEmpty(updateDate))
                            {
                                var temp = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out temp))
                                    entity.UpdateDate = temp;
                                else
                                    errMsg.Append("update_dateエラー[" + updateDate + "]" + "\r\n");
                            }

                            //エラーが蓄積されていたらログ出してリストに追加しない
                            if (!String.IsNullOrEmpty(errMsg.ToString()))
                            {
                                // The raw server_id text is logged so a row whose id did not parse
                                // can still be identified.
                                errMsg.Append("ServerID[" + serverID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errMsg.ToString(), false);
                            }
                            else
                                rtnList.Add(entity);
                        }
                    }

                    // A non-empty reply ends the retries even if every row was rejected.
                    sucFlg = true;
                    break;
                }
            }

            //失敗した場合は、エラーとして記録
            if (!sucFlg)
            {
                // Only the last reply or exception text is logged, since a find sends no payload.
                Log.Output(Log.LogKindError, "全件取得失敗", bodyStr, false);
            }

            // Callers get whichever rows passed the checks; rejected rows are only in the log.
            return rtnList;
        }

        /// <summary>
        /// m_serverの1件取得
        /// </summary>
        /// <param name="prmServerId">server_id</param>
        /// <returns></returns>
        public static ServerMasterEntity SelectServerMaster(int prmServerId)
        {
            // A fresh entity is returned unchanged when every attempt fails or no returned row
            // passes the checks.
            var rtnServer = new ServerMasterEntity();
            var bodyStr = "";
            var sucFlg = false;
            var sndData = "";

            //5回リトライ
            for (int tryCnt = 0; tryCnt < 5; tryCnt++)
            {
                // Built as, e.g., prmServerId 3 giving [{"json":{"server_id":"3"}}], with the id
                // as a quoted string.
                sndData = "[{\"json\":{\"server_id\":" + "\"" + prmServerId.ToString() + "\"" + "}}]";

                //サーバーにPOST
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Unlike the finds, select both encrypts the payload and decrypts the
                        // reply, and both steps are inside the try.
                        bodyStr = wc.UploadString(Url + "table:m_server/mode:select/", "json=" + EncryptJsonString(sndData));
                        bodyStr = DecryptJsonString(bodyStr);
                    }
                    catch (Exception ex)
                    {
                        bodyStr = ex.ToString();
                        continue;
                    }
                }

                //bodyが空の時は、リトライ
                if (bodyStr != "")
                {
                    var json = new JavaScriptSerializer();
                    var DataList = json.Deserialize<List<Dictionary<string, object>>>(bodyStr);
                    // An empty result still counts as success and leaves the fresh entity in
                    // place.
                    if (DataList.Count > 0)
                    {
                        foreach (var item in DataList)
                        {
                            // Every field is read by key, so a row missing any of these keys
                            // throws out of the method.
                            var serverID = (string)item["server_id"];
                            var ipAddress = (string)item["ip_address"];
                            var userID = (string)item["user_id"];
                            var userPassWord = (string)item["user_password"];
                            var controlPanelUrl = (string)item["control_panel_url"];
                            var serverState = (string)item["server_state"];
                            var serverNote = (string)item["server_note"];
                            var registDate = (string)item["regist_date"];
                            var updateDate = (string)item["update_date"];

                            //形式エラー蓄積
                            var errMsg = new StringBuilder();

                            //保存データ作成
                            var entity = new ServerMasterEntity();

                            // Same id rule as FindServerMaster: the value must be present and
                            // parse as an int.
                            if (!String.IsNullOrEmpty(serverID))
                            {
                                int temp = 0;
                                if (int.TryParse(serverID, out temp))
                                    entity.ServerID = temp;
                                else
                                    errMsg.Append("server_idエラー[" + serverID + "]" + "\r\n");
                            }
                            else
                                errMsg.Append("server_idが空です" + "\r\n");

                            entity.IPAddress = ipAddress;
                            entity.UserID = userID;
                            entity.UserPassword = userPassWord;
                            entity.ControlPanelUrl = controlPanelUrl;
                            entity.ServerState = serverState;
                            entity.ServerNote = serverNote;

                            if (!String.IsNullOrEmpty(registDate))
                            {
                                var temp = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out temp))
                                    entity.RegistDate = temp;
                                else
                                    errMsg.Append("regist_dateエラー[" + registDate + "]" + "\r\n");
                            }

                            if (!String.IsNullOrEmpty(updateDate))
                            {
                                var temp = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out temp))
                                    entity.UpdateDate = temp;
                                else
                                    errMsg.Append("update_dateエラー[" + updateDate + "]" + "\r\n");
                            }

                            //エラーが蓄積されていたらログ出してリストに追加しない
                            if (!String.IsNullOrEmpty(errMsg.ToString()))
                            {
                                errMsg.Append("ServerID[" + serverID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errMsg.ToString(), false);
                            }
                            else
                            {
                                // The first row that passes every check wins.
                                rtnServer = entity;
                                // Leaves only the row loop, so any later rows are ignored; the
                                // retry loop ends just below.
                                break;
                            }
                        }
                    }

                    // Success means a non-empty reply was parsed, not that a valid row was found.
                    sucFlg = true;
                    break;
                }
            }

            //失敗した場合は、エラーとして記録
            if (!sucFlg)
            {
                // Here the logged payload is sndData, which holds only the id.
                Log.Output(Log.LogKindError, "取得失敗", "json:" + "\r\n" + sndData + "\r\n" + "Response:" + "\r\n" + bodyStr, false);
            }

            // Callers get either the first valid row or the untouched fresh entity.
            return rtnServer;
        }

        /// <summary>
        /// m_serverの登録
        /// </summary>
        /// <param name="prmServer"></param>
        public static void InsertServerMaster(ServerMasterEntity prmServer)
        {
            bool sucFlg = false;
            string body = "";
            string json = "";
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                //server_idからINSERTデータの作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ServerMasterEntity));
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, prmServer);
                    json = Encoding.UTF8.GetString(ms.ToArray());
                }
                json = ConvertDateFormat(json);
                // The whole serialized entity goes in the [{"json":{...}}] wrapper with no
                // separate key object.
                json = "[{\"json\":" + json + "}]";

                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Insert mode of m_server; the payload is encrypted like every other
                        // write.
                        body = wc.UploadString(Url + "table:m_server/mode:insert/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        // On the last attempt this text becomes the logged reply.
                        body = ex.ToString();
                        continue;
                    }
                }

                //送信結果が0ならば、成功
                if (body == "0")
                {
                    // Only "0" ends the retries with success.
                    sucFlg = true;
                    break;
                }
            }

            //失敗した場合は、エラーとして記録（パスワードを含むため送信データは記録しない）
            if (!sucFlg)
            {
                // The failure entry identifies the row by prmServer.ServerID and the last reply
                // only.
                Log.Output(Log.LogKindError, "挿入失敗", "ServerID:" + prmServer.ServerID.ToString() + "\r\n" + "Response:" + "\r\n" + body, false);
            }
        }

        /// <summary>
        /// m_serverの更新
        /// </summary>
        /// <param name="prmServer"></param>
        public static void UpdateServerMaster(ServerMasterEntity prmServer)
        {
            bool sucFlg = false;
            string body = "";
            string json = "";
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                //server_idからUPDATEデータの作成
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ServerMasterEntity));
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, prmServer);
                    json = Encoding.UTF8.GetString(ms.ToArray());
                }
                json = ConvertDateFormat(json);
                // The wrapper matches the insert; only the mode in the path differs.
                json = "[{\"json\":" + json + "}]";

                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Update mode of m_server; the reply must be exactly "0".
                        body = wc.UploadString(Url + "table:m_server/mode:update/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        // The exception text is kept for the log, then the next attempt runs.
                        body = ex.ToString();
                        continue;
                    }
                }

                //送信結果が0ならば、成功
                if (body == "0")
                {
                    // Success ends the retries.
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録（パスワードを含むため送信データは記録しない）
            if (sucFlg == false)
            {
                // No return value, so callers learn of a failure only from this entry.
                Log.Output(Log.LogKindError, "更新失敗", "ServerID:" + prmServer.ServerID.ToString() + "\r\n" + "Response:" + "\r\n" + body, false);
            }
        }

        /// <summary>
        /// m_serverの削除
        /// </summary>
        /// <param name="prmServerId"></param>
        public static void DeleteServerMaster(int prmServerId)
        {
            bool sucFlg = false;
            string body = "";
            string json = "";
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                // Only the id is sent, e.g. prmServerId 5 gives [{"json":{"server_id":"5"}}].
                json = "[{\"json\":"
                    + "{\"server_id\":" + "\"" + prmServerId.ToString() + "\"" + "}" + "}]";

                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Delete mode of m_server, using the same encrypted form field.
                        body = wc.UploadString(Url + "table:m_server/mode:delete/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        // On the last attempt this text is logged.
                        body = ex.ToString();
                        continue;
                    }
                }

                //送信結果が0ならば、成功
                if (body == "0")
                {
                    // Only the exact reply "0" counts.
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // Logs the id-only payload and the last reply.
                Log.Output(Log.LogKindError, "更新失敗", "json:" + "\r\n" + json + "\r\n" + "Response:" + "\r\n" + body, false);
            }
        }

        /// <summary>
        /// m_term
        /// </summary>
        /// <returns></returns>
        public static List<TermMasterEntity> FindTermMaster()
        {
            // Built fresh in code on every call, with no request, so each caller gets its own list
            // to change.
            var rtnList = new List<TermMasterEntity>();

            // ID "0" comes first, with an empty TermValue; the other TermValue codes are used
            // exactly as written.
            rtnList.Add(new TermMasterEntity { TermID = "0", TermName = "未選択", TermValue = "" });
            rtnList.Add(new TermMasterEntity { TermID = "1", TermName = "指定なし", TermValue = "y3" });
            rtnList.Add(new TermMasterEntity { TermID = "2", TermName = "6時間後まで", TermValue = "h6" });
            rtnList.Add(new TermMasterEntity { TermID = "3", TermName = "12時間後まで", TermValue = "h12" });
            rtnList.Add(new TermMasterEntity { TermID = "4", TermName = "1日後まで", TermValue = "d1" });
            rtnList.Add(new TermMasterEntity { TermID = "5", TermName = "3日後まで", TermValue = "d3" });
            rtnList.Add(new TermMasterEntity { TermID = "6", TermName = "5日後まで", TermValue = "d5" });
            rtnList.Add(new TermMasterEntity { TermID = "7", TermName = "7日後まで", TermValue = "d7" });
            rtnList.Add(new TermMasterEntity { TermID = "8", TermName = "10日後まで", TermValue = "d10" });
            rtnList.Add(new TermMasterEntity { TermID = "9", TermName = "30日後まで", TermValue = "d30" });
            // IDs run "0" to "10" in order, eleven entries in all.
            rtnList.Add(new TermMasterEntity { TermID = "10", TermName = "月末まで", TermValue = "m0" });

            return rtnList;
        }

        /// <summary>
        /// m_content
        /// </summary>
        /// <returns></returns>
        public static List<ContentMasterEntity> FindContentMaster()
        {
            // A fixed list of two entries, each with UpdatableCount 24, built without any request.
            var rtnList = new List<ContentMasterEntity>();

            rtnList.Add(new ContentMasterEntity { ContentID = "1", ContentName = "特集", UpdatableCount = 24 });
            rtnList.Add(new ContentMasterEntity { ContentID = "2", ContentName = "最新情報", UpdatableCount = 24 });

            return rtnList;
        }

        /// <summary>
        /// m_icon
        /// </summary>
        /// <returns></returns>
        public static List<IconMasterEntity> FindIconMaster()
        {
            // Fixed list: "0" has an empty value, and for IDs "1" to "6" IconValue is the ID minus
            // one, e.g. ID "3" gives "2".
            var rtnList = new List<IconMasterEntity>();

            rtnList.Add(new IconMasterEntity { IconID = "0", IconName = "未選択", IconValue = "" });
            rtnList.Add(new IconMasterEntity { IconID = "1", IconName = "注目！", IconValue = "0" });
            rtnList.Add(new IconMasterEntity { IconID = "2", IconName = "お得！", IconValue = "1" });
            rtnList.Add(new IconMasterEntity { IconID = "3", IconName = "イチオシ", IconValue = "2" });
            rtnList.Add(new IconMasterEntity { IconID = "4", IconName = "期間限定", IconValue = "3" });
            rtnList.Add(new IconMasterEntity { IconID = "5", IconName = "駅近！", IconValue = "4" });
            rtnList.Add(new IconMasterEntity { IconID = "6", IconName = "おすすめコース", IconValue = "5" });

            return rtnList;
        }

        /// <summary>
        /// m_genre
        /// </summary>
        /// <returns></returns>
        public static List<GenreMasterEntity> FindGenreMaster()
        {
            // Fixed list: "0" has an empty value, and for IDs "1" to "7" GenreValue is the ID
            // times ten, e.g. ID "3" gives "30".
            var rtnList = new List<GenreMasterEntity>();

            rtnList.Add(new GenreMasterEntity { GenreID = "0", GenreName = "未選択", GenreValue = "" });
            rtnList.Add(new GenreMasterEntity { GenreID = "1", GenreName = "ニュース", GenreValue = "10" });
            rtnList.Add(new GenreMasterEntity { GenreID = "2", GenreName = "イベント情報", GenreValue = "20" });
            rtnList.Add(new GenreMasterEntity { GenreID = "3", GenreName = "空席情報", GenreValue = "30" });
            rtnList.Add(new GenreMasterEntity { GenreID = "4", GenreName = "割引・クーポン情報", GenreValue = "40" });
            rtnList.Add(new GenreMasterEntity { GenreID = "5", GenreName = "日替わりランチ", GenreValue = "50" });
            rtnList.Add(new GenreMasterEntity { GenreID = "6", GenreName = "ランチクーポン", GenreValue = "60" });
            rtnList.Add(new GenreMasterEntity { GenreID = "7", GenreName = "ニュース(ランチ)", GenreValue = "70" });

            return rtnList;
        }

        /// <summary>
        /// m_youbiの全件取得
        /// </summary>
        /// <returns></returns>
        public static List<YoubiMasterEntity> FindYoubiMaster()
        {
            // Follows the same request, retry and row-check steps as FindPrefMaster, against
            // m_youbi.
            bool sucFlg = false;
            string body = "";

            var rtnList = new List<YoubiMasterEntity>();
            //5回リトライ
            for (int i = 0; i < 5; i++)
            {
                //HTTPデータ送信
                using (WebClient wc = GetWebClient())
                {
                    try
                    {
                        // Empty json field; the reply is decrypted inside the try.
                        body = wc.UploadString(Url + "table:m_youbi/mode:find/", "json=");
                        body = DecryptJsonString(body);
                    }
                    catch (Exception ex)
                    {
                        body = ex.ToString();
                        continue;
                    }
                }

                //中身がないときは、リトライ
                if (body != "")
                {
                    var json = new JavaScriptSerializer();
                    // Parsing is outside the try, so malformed JSON throws out of the method.
                    var DataList = json.Deserialize<List<Dictionary<string, object>>>(body);
                    if (DataList.Count > 0)
                    {
                        foreach (var item in DataList)
                        {
                            // Here prefID and prefName hold youbi_id and youbi_name; a missing key
                            // throws.
                            string prefID = (string)item["youbi_id"];
                            string prefName = (string)item["youbi_name"];
                            string registDate = (string)item["regist_date"];
                            string updateDate = (string)item["update_date"];

                            //形式エラーの蓄積
                            StringBuilder errMsg = new StringBuilder();

                            //保存データ作成
                            YoubiMasterEntity entity = new YoubiMasterEntity();
                            // youbi_id is required; an empty value rejects the row.
                            if (!String.IsNullOrEmpty(prefID))
                                entity.YoubiID = prefID;
                            else
                                errMsg.Append("youbi_idが空です" + "\r\n");

                            // The name is copied unchecked.
                            entity.YoubiName = prefName;

                            // Dates are optional but must parse if present.
                            if (!String.IsNullOrEmpty(registDate))
                            {
                                DateTime convDT = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out convDT))
                                    entity.RegistDate = convDT;
                                else
                                    errMsg.Append("regist_dateエラー[" + registDate + "]" + "\r\n");
                            }
                            if (!String.IsNullOrEmpty(updateDate))
                            {
                                DateTime convDT = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out convDT))
                                    entity.UpdateDate = convDT;
                                else
                                    errMsg.Append("update_dateエラー[" + updateDate + "]" + "\r\n");
                            }

                            //エラーが蓄積されていたらログを出して、リストに追加しない
                            if (!String.IsNullOrEmpty(errMsg.ToString()))
                            {
                                // The skip message names the row by its raw youbi_id text.
                                errMsg.Append("youbiID[" + prefID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errMsg.ToString(), false);
                            }
                            else
                                rtnList.Add(entity);
                        }
                    }
                    // Any non-empty reply ends the retries.
                    sucFlg = true;
                    break;
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // Logs the last reply or exception text.
                Log.Output(Log.LogKindError, "全件取得失敗", body, false);
            }
            // Returns the rows that passed, possibly none.
            return rtnList;
        }

        /// <summary>
        /// FindLog
        /// </summary>
        /// <returns></returns>
        public static List<LogTableEntity> FindLogTable()
        {
            // Turned true by the first page that parses and back to false if a later page fails
            // every attempt, so its final value reflects the last page tried.
            bool sucFlg = false;
            string body = "";

            // Gathers rows from every page read; rows from earlier pages are kept even if a later
            // page fails.
            var rtnList = new List<LogTableEntity>();

            //limit:5000で最大500ページ
            for (int pageCnt = 1; pageCnt <= 500; pageCnt++)
            {
                //取得できたか
                bool getFlg = false;

                //5回リトライ
                for (int i = 0; i < 5; i++)
                {
                    using (WebClient wc = GetWebClient())
                    {
                        try
                        {
                            // Requests pages of up to 5000 rows, numbered from 1; with 500 pages
                            // at most, that is at most 2,500,000 rows.
                            body = wc.UploadString(Url + "table:t_log/mode:find/limit:5000/page:" + pageCnt.ToString() + "/",
                                "json=");
                            // 1011 is checked on the raw reply, before decryption, because it is
                            // the end-of-data marker.
                            if (body == "1011")
                            {
                                getFlg = true;
                                break;
                            }
                            else
                                body = DecryptJsonString(body);
                        }
                        catch (Exception ex)
                        {
                            // A failed try keeps the exception text and goes on to the next of the
                            // five tries.
                            body = ex.ToString();
                            continue;
                        }
                    }
                    // Reached after any reply that raised no exception, an empty one included, so
                    // one good reply ends this page's retries.
                    getFlg = true;
                    break;
                }
                //5回とも失敗した場合は中断
                if (!getFlg)
                {
                    // After five failed tries paging stops and the failure entry is written, even
                    // though rows from earlier pages are still returned.
                    sucFlg = false;
                    break;
                }
                // An empty decrypted reply is not parsed, and paging moves on to the next page.
                if (body != "")
                {
                    //1011はデータの最後
                    if (body == "1011")
                        break;

                    // A parse failure throws out of the method, losing the rows gathered so far.
                    var json = new JavaScriptSerializer();
                    var DataList = json.Deserialize<List<Dictionary<string, object>>>(body);
                    // Set before the rows are checked, so a page whose rows are all rejected still
                    // counts as read.
                    sucFlg = true;
                    if (DataList.Count > 0)
                    {
                        foreach (var item in DataList)
                        {
                            // Every key is read by index, so a row missing any of them throws.
                            var belmeniaID = (string)item["belmenia_id"];
                            var shopID = (string)item["shop_id"];
                            var contentID = (string)item["content_id"];
                            var logText = (string)item["log_text"];
                            var registDate = (string)item["regist_date"];
                            var updateDate = (string)item["update_date"];

                            //形式エラーの蓄積
                            StringBuilder errMsg = new StringBuilder();

                            LogTableEntity entity = new LogTableEntity();
                            // belmenia_id is copied without a check.
                            entity.BelmeniaID = belmeniaID;

                            // Unlike the ids in the other finds, shop_id may be empty; when
                            // present it must parse as a long, or the row is skipped.
                            if (!String.IsNullOrEmpty(shopID))
                            {
                                long temp = 0;
                                if (long.TryParse(shopID, out temp))
                                    entity.ShopID = temp;
                                else
                                    errMsg.Append("shop_idエラー[" + shopID + "]" + "\r\n");
                            }

                            // content_id and log_text are copied as is and may be null.
                            entity.ContentID = contentID;

                            entity.LogText = logText;

                            if (!String.IsNullOrEmpty(registDate))
                            {
                                DateTime convDT = CommonDefine.NullDate;
                                if (DateTime.TryParse(registDate, out convDT))
                                    entity.RegistDate = convDT;
                                else
                                    errMsg.Append("regist_dateエラー[" + registDate + "]" + "\r\n");
                            }
                            if (!String.IsNullOrEmpty(updateDate))
                            {
                                DateTime convDT = CommonDefine.NullDate;
                                if (DateTime.TryParse(updateDate, out convDT))
                                    entity.UpdateDate = convDT;
                                else
                                    errMsg.Append("update_dateエラー[" + updateDate + "]" + "\r\n");
                            }

                            //エラーが蓄積されていたらログを出して、リストに追加しない
                            if (!String.IsNullOrEmpty(errMsg.ToString()))
                            {
                                // The message names the row by both shop_id and update_date, since
                                // neither is required to be present.
                                errMsg.Append("ShopID[" + shopID + "]");
                                errMsg.Append("update_date[" + updateDate + "]");
                                errMsg.Append("データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errMsg.ToString(), false);
                            }
                            else
                                rtnList.Add(entity);
                        }
                    }
                }
            }
            //失敗した場合は、エラーとして記録
            if (sucFlg == false)
            {
                // This also fires when the first page already answers 1011, because no page was
                // parsed and sucFlg is still false; the logged body is then "1011".
                Log.Output(Log.LogKindError, "全件取得失敗", body, false);
            }

            // Returns every row that passed the checks, across all pages read.
            return rtnList;
        }
    }
}

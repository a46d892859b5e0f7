/*
 * Reads and writes rows of two remote tables, t_hitosara_oshiraseboard and t_hotpepper_message, by
 * posting a form field named json to Url plus a table:/mode: path. Most methods build a JSON
 * request, pass it through EncryptJsonString and try up to five times; a thrown exception counts
 * as a failed attempt, and its text becomes the logged response. Reads pass the reply through
 * DecryptJsonString. They then either check each row field by field into entities or hand the text
 * to Newtonsoft.Json. Writes accept only a raw reply of "0". When every attempt fails, the failure
 * is written to Log instead of thrown, so callers get a default entity, a partial or empty list,
 * or false. The whole-table message read pages through results 5000 rows at a time, with up to
 * five attempts per page, until the service answers 1011.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace ValriTia
{
    /// <summary>
    /// PHPへアクセスするためのクラス
    /// </summary>
    public static partial class PhpAccess
    {
        /// <summary>
        /// ヒトサラお知らせボードデータを１件取得する
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <param name="prmSubContentId">サブコンテンツID</param>
        /// <param name="prmTemplateId">テンプレートID</param>
        /// <returns>取得したお知らせボードデータ</returns>
        public static HitosaraOshiraseboardEntity SelectHitosaraOshiraseboard(long prmShopId, string prmSubContentId, int prmTemplateId)
        {
            // isSuccess turns true only once a non-empty decrypted reply has been parsed. response
            // and json live outside the loop so the final failure log can show the last request
            // and the last reply or exception text.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 返却用単一データ
            HitosaraOshiraseboardEntity retData = new HitosaraOshiraseboardEntity();
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // Builds a one-element array wrapping a json object whose three values are all
                // strings. For shop 123, sub content "a1" and template 7, the body before
                // encryption is
                // [{"json":{"shop_id":"123","sub_content_id":"a1","template_id":"7"}}].
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @""",""sub_content_id"":""" + prmSubContentId
                    + @""",""template_id"":""" + prmTemplateId.ToString() + @"""}}]";
                // A new client is created and disposed on every attempt, so the header added below
                // is set once per request and never builds up across retries.
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    // Both the post and the decryption sit inside the try, so a network error and
                    // a DecryptJsonString exception each use up one of the five attempts.
                    try
                    {
                        // The request body is the literal prefix json= followed by the
                        // EncryptJsonString output, posted to the select mode of the oshiraseboard
                        // table.
                        response = webCl.UploadString(
                            Url + "table:t_hitosara_oshiraseboard/mode:select/", "json=" + EncryptJsonString(json));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        // The exception text replaces response so that, if this was the fifth
                        // attempt, the failure log records why it failed. continue skips parsing
                        // and starts the next attempt.
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response != "")
                {
                    // Jsonデータがあれば出力
                    System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // An empty decrypted reply skips this block and the loop simply tries again. A
                    // non-empty reply must be a JSON array of objects, and each field used below
                    // is cast to string.
                    List<Dictionary<string, object>> data = ser.Deserialize<List<Dictionary<string, object>>>(response);
                    // データが１件でもあればリストなので返却すrテータは１件となる
                    if (data.Count > 0)
                    {
                        // Rows are checked in reply order, and the first row that passes every
                        // check becomes the result. Rows with errors are logged and skipped, so a
                        // later valid row can still be returned.
                        foreach (Dictionary<string, object> row in data)
                        {
                            var shop_id = (string)row["shop_id"];
                            var sub_content_id = (string)row["sub_content_id"];
                            var template_id = (string)row["template_id"];
                            var template_name = (string)row["template_name"];
                            var hitosara_oshiraseboard_title = (string)row["title"];
                            var hitosara_oshiraseboard_pr = (string)row["pr"];
                            var hitosara_oshiraseboard_link_url = (string)row["link_url"];
                            var hitosara_oshiraseboard_kikanshitei_flg = (string)row["kikan_shitei_flg"];
                            var hitosara_oshiraseboard_dayspan = (string)row["dayspan"];
                            var hitosara_oshiraseboard_start_date = (string)row["start_date"];
                            var hitosara_oshiraseboard_end_date = (string)row["end_date"];
                            var regist_date = (string)row["regist_date"];
                            var update_date = (string)row["update_date"];

                            // errorRecord collects one line per problem in this row; a non-empty
                            // builder after all checks is what marks the row as rejected.
                            StringBuilder errorRecord = new StringBuilder();
                            HitosaraOshiraseboardEntity elem = new HitosaraOshiraseboardEntity();

                            // The three key fields are required. A null or empty shop_id,
                            // sub_content_id or template_id rejects the row, and so does a shop_id
                            // that does not parse as long or a template_id that does not parse as
                            // int.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long iShop_id = 0;
                                if (long.TryParse(shop_id, out iShop_id))
                                {
                                    elem.ShopID = iShop_id;
                                }
                                else
                                {
                                    errorRecord.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("shop_idが空です\r\n");
                            }
                            // sub_content_id is kept as text and not parsed, so any non-empty
                            // value is accepted.
                            if (!string.IsNullOrEmpty(sub_content_id))
                            {
                                elem.SubContentID = sub_content_id;
                            }
                            else
                            {
                                errorRecord.Append("sub_content_idが空です\r\n");
                            }
                            if (!string.IsNullOrEmpty(template_id))
                            {
                                int iTemplate_id = 0;
                                if (int.TryParse(template_id, out iTemplate_id))
                                {
                                    elem.TemplateID = iTemplate_id;
                                }
                                else
                                {
                                    errorRecord.Append("template_idエラー[" + template_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("template_idが空です\r\n");
                            }
                            // TemplateName is stored exactly as received; only the four text
                            // fields below are HTML-decoded on this path.
                            elem.TemplateName = template_name;
                            // HTMLデコードによって"＆"が出力したときに"＆amp;"に入っているのを避けるため
                            // サーバサイドでのデコードをせずにクライアント側でデコード
                            elem.HitosaraOshiraseboardTitle = System.Web.HttpUtility.HtmlDecode(hitosara_oshiraseboard_title);
                            elem.HitosaraOshiraseboardPr = System.Web.HttpUtility.HtmlDecode(hitosara_oshiraseboard_pr);
                            elem.HitosaraOshiraseboardLinkUrl = System.Web.HttpUtility.HtmlDecode(hitosara_oshiraseboard_link_url);
                            elem.HitosaraOshiraseboardKikanShiteiFlg = System.Web.HttpUtility.HtmlDecode(hitosara_oshiraseboard_kikanshitei_flg);

                            // dayspan never rejects a row. An empty value leaves the entity
                            // default, and a non-numeric value makes int.TryParse output 0, which
                            // is then stored, so "abc" becomes a span of 0.
                            if (!string.IsNullOrEmpty(hitosara_oshiraseboard_dayspan))
                            {
                                int idayspan = 0;
                                int.TryParse(hitosara_oshiraseboard_dayspan, out idayspan);
                                elem.HitosaraOshiraseboardDaySpan = idayspan;
                            }
                            // Start and end dates are optional. Empty text leaves the entity
                            // default, and a parseable value is stored. Unparseable text rejects
                            // the row unless it is exactly 0000-00-00 00:00:00; that value is let
                            // through and the property is left unset.
                            if (!string.IsNullOrEmpty(hitosara_oshiraseboard_start_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(hitosara_oshiraseboard_start_date, out iDate))
                                {
                                    elem.HitosaraOshiraseboardStartDate = iDate;
                                }
                                else
                                {
                                    // 0000-00-00 00:00:00はエラー扱いにしない
                                    if (hitosara_oshiraseboard_start_date != "0000-00-00 00:00:00")
                                    {
                                        errorRecord.Append("start_dateエラー[" + hitosara_oshiraseboard_start_date + "]\r\n");
                                    }
                                }
                            }
                            // Same rules as start_date. The end date is not compared with the
                            // start date here, so an end before the start is accepted.
                            if (!string.IsNullOrEmpty(hitosara_oshiraseboard_end_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(hitosara_oshiraseboard_end_date, out iDate))
                                {
                                    elem.HitosaraOshiraseboardEndDate = iDate;
                                }
                                else
                                {
                                    // 0000-00-00 00:00:00はエラー扱いにしない
                                    if (hitosara_oshiraseboard_end_date != "0000-00-00 00:00:00")
                                    {
                                        errorRecord.Append("end_dateエラー[" + hitosara_oshiraseboard_end_date + "]\r\n");
                                    }
                                }
                            }
                            // Unlike start and end dates, registration and update dates have no
                            // exception for 0000-00-00 00:00:00, so that text rejects the row.
                            // Empty text is still accepted.
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out iDate))
                                {
                                    elem.RegistDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out iDate))
                                {
                                    elem.UpdateDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }
                            // A rejected row is logged with its key values appended so it can be
                            // traced, and the loop moves on without touching retData.
                            if (!string.IsNullOrEmpty(errorRecord.ToString()))
                            {
                                errorRecord.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id + "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errorRecord.ToString(), false);
                            }
                            else
                            {
                                // エラー無しは取得成功なので抜け出す
                                retData = elem;
                                // This break leaves only the row loop; control then reaches the
                                // success flag and the second break, which ends the retry loop.
                                break;
                            }
                        }
                    }
                    // Any non-empty reply that parsed counts as success, even when it held no rows
                    // or every row was rejected, so those cases cause neither a retry nor the 取得失敗
                    // log.
                    isSuccess = true;
                    break;
                }
            }
            // Reached only when every attempt threw or came back empty. The log keeps the plain
            // request JSON, not the encrypted form.
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
            // 返却用データ
            return retData;
        }
        /// <summary>
        /// ヒトサラお知らせボードデータを複数取得する
        /// </summary>
        /// <param name="prmTemplateRequestData">リクエストデータ</param>
        /// <returns>取得したお知らせボードデータ</returns>
        public static List<HitosaraOshiraseboardEntity> SelectMultiHitosaraOshiraseboard(List<TemplateRequestData> prmTemplateRequestData)
        {
            // Uses the same retry and logging pattern as the single-row select, but the reply is
            // mapped straight onto entities, with no per-row checks and no skipping.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 返却用データ
            List<HitosaraOshiraseboardEntity> retData = new List<HitosaraOshiraseboardEntity>();
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // The whole request list is serialized by Newtonsoft and wrapped as
                // [{"json":[...]}]; an empty list gives [{"json":[]}]. The body is rebuilt on
                // every attempt from the unchanged input.
                json = @"[{""json"":" + Newtonsoft.Json.JsonConvert.SerializeObject(prmTemplateRequestData) + @"}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Posts to the select_multi mode of the oshiraseboard table.
                        response = webCl.UploadString(
                            Url + "table:t_hitosara_oshiraseboard/mode:select_multi/", "json=" + EncryptJsonString(json));
                        // As in the single-row select, a decryption exception is caught below and
                        // counts as a failed attempt.
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response != "")
                {
                    // The decrypted reply goes through ConvertSafeJsonString before Newtonsoft
                    // maps it onto the entity list, so field matching follows the entity type
                    // rather than the string casts used in the single-row method. An exception
                    // thrown here is outside the try block, so it leaves the method instead of
                    // counting as a failed attempt.
                    retData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<HitosaraOshiraseboardEntity>>(ConvertSafeJsonString(response));
                    // HTMLデコードによって"＆"が出力したときに"＆amp;"に入っているのを避けるため
                    // サーバサイドでのデコードをせずにクライアント側でデコード
                    retData = retData.Select(elem =>
                    {
                        elem.TemplateName = System.Web.HttpUtility.HtmlDecode(elem.TemplateName);
                        elem.HitosaraOshiraseboardTitle = System.Web.HttpUtility.HtmlDecode(elem.HitosaraOshiraseboardTitle);
                        elem.HitosaraOshiraseboardPr = System.Web.HttpUtility.HtmlDecode(elem.HitosaraOshiraseboardPr);
                        elem.HitosaraOshiraseboardLinkUrl = System.Web.HttpUtility.HtmlDecode(elem.HitosaraOshiraseboardLinkUrl);
                        elem.HitosaraOshiraseboardKikanShiteiFlg = System.Web.HttpUtility.HtmlDecode(elem.HitosaraOshiraseboardKikanShiteiFlg);
                        return elem;
                    }).ToList();

                    // As with the single-row select, any non-empty reply ends the loop as success.
                    // If all five attempts come back empty or throw, the empty list created above
                    // is returned.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // The table name in the title separates this failure from the message-table multi
                // select, which logs with the same wording.
                Log.Output(Log.LogKindError, "取得失敗(t_hitosara_oshiraseboard)", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
            // 返却用データ
            return retData;
        }
        /// <summary>
        /// ヒトサラお知らせボードデータを１件テーブルに追加する
        /// </summary>
        /// <param name="prmHitosaraOshiraseboard">データ</param>
        public static void InsertHitosaraOshiraseboard(HitosaraOshiraseboardEntity prmHitosaraOshiraseboard)
        {
            // Nothing is returned to the caller; the outcome shows only through the 挿入失敗 log
            // entry.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // JSONデータへ返還
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(HitosaraOshiraseboardEntity));
                // The entity is serialized with DataContractJsonSerializer into a memory stream,
                // and the UTF-8 bytes are read back as a string. This repeats on every attempt,
                // although the input does not change.
                using (var memory = new MemoryStream())
                {
                    serializer.WriteObject(memory, prmHitosaraOshiraseboard);
                    json = Encoding.UTF8.GetString(memory.ToArray());
                }
                // 日付文字をフォーマット
                json = ConvertDateFormat(json);
                // The serialized entity, after ConvertDateFormat, becomes the value of json in a
                // one-element array: [{"json":{...entity fields...}}].
                json = @"[{""json"":" + json + @"}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Unlike the reads, the reply is not decrypted. Success requires the raw
                        // reply text to be exactly "0".
                        response = webCl.UploadString(
                            Url + "table:t_hitosara_oshiraseboard/mode:insert/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response == "0")
                {
                    // Only a "0" reply stops the loop; any other text, such as an error code,
                    // leads to another full attempt, up to five in all.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
        }
        /// <summary>
        /// ヒトサラお知らせボードデータを１件テーブルを更新する
        /// </summary>
        /// <param name="prmHitosaraOshiraseboard">データ</param>
        public static void UpdateHitosaraOshiraseboard(HitosaraOshiraseboardEntity prmHitosaraOshiraseboard)
        {
            // Follows the same flow as the insert, but the request also carries a key object that
            // identifies the row to change.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // JSONデータへ返還
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(HitosaraOshiraseboardEntity));
                using (var memory = new MemoryStream())
                {
                    serializer.WriteObject(memory, prmHitosaraOshiraseboard);
                    json = Encoding.UTF8.GetString(memory.ToArray());
                }
                // 日付文字をフォーマット
                json = ConvertDateFormat(json);
                // Builds [{"key":{...},"json":{...}}], with the key taken from the entity's
                // current ShopID, SubContentID and TemplateID. For shop 123, "a1" and template 7,
                // the key is {"shop_id":"123","sub_content_id":"a1","template_id":"7"}, so
                // changing those properties before the call targets a different row.
                json = @"[{""key"":{""shop_id"":""" + prmHitosaraOshiraseboard.ShopID.ToString() + @""",""sub_content_id"":""" + prmHitosaraOshiraseboard.SubContentID
                    + @""",""template_id"":""" + prmHitosaraOshiraseboard.TemplateID.ToString() + @"""},""json"":" + json + @"}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Posts to the update mode. As with the insert, the reply is compared raw,
                        // without DecryptJsonString.
                        response = webCl.UploadString(
                            Url + "table:t_hitosara_oshiraseboard/mode:update/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // A failure is only logged as 更新失敗; the method returns normally either way.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
        }
        /// <summary>
        /// ヒトサラお知らせボードデータを店舗単位でテーブルから削除する
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <returns>true:成功 false:失敗</returns>
        public static bool DeleteHitosaraOshiraseboard(long prmShopId)
        {
            // Of the write methods shown here, this is the only one that returns its outcome to
            // the caller.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // The body carries only shop_id, with no sub content or template. Shop 123 gives
                // [{"json":{"shop_id":"123"}}].
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        response = webCl.UploadString(
                            Url + "table:t_hitosara_oshiraseboard/mode:delete/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
            // Returns true only when some attempt got exactly "0" back. It returns false after
            // five attempts that threw or returned anything else, and that case is also logged.
            return isSuccess;
        }

        /// <summary>
        /// ホットペッパービューティー返事メッセージデータを全て取得する
        /// </summary>
        /// <returns>取得したデータ</returns>
        public static List<HotpepperMessageEntity> FindHotpepperMessage()
        {
            // isSuccess turns true when any page is parsed. It is set back to false when a page
            // fails five times, so that later failure is logged even though rows from earlier
            // pages are still returned.
            bool isSuccess = false;
            string response = "";
            // データ返還用リスト
            List<HotpepperMessageEntity> retData = new List<HotpepperMessageEntity>();
            // 50回分として最大25万件とする
            int maxPage = 50;
            // 5000件取得単位で取得していく
            for (int i = 1; i <= maxPage; i++)
            {
                // 取得できたか
                bool isGet = false;
                // 取得単位ごとに5回はリトライする
                for (int j = 0; j < 5; j++)
                {
                    // Each page gets up to five attempts: i numbers the page from 1 and j counts
                    // attempts. The break statements below leave only this attempt loop.
                    using (var webCl = GetWebClient())
                    {
                        try
                        {
                            // No Content-Type header is added, and the body is just json= with
                            // nothing encrypted. The path fixes 5000 rows per page, so i = 3
                            // requests .../limit:5000/page:3/, and the 50-page limit caps the read
                            // at 250,000 rows.
                            response = webCl.UploadString(
                                Url + "table:t_hotpepper_message/mode:find/limit:5000/page:" + i.ToString() + "/", "json=");
                            // The raw reply 1011 is checked before decryption and marks that no
                            // further rows remain. It stays undecrypted in response so the page
                            // loop below can see it and stop.
                            if (response == "1011")
                            {
                                // ここまで取得
                                isGet = true;
                                break;
                            }
                            // Any other reply is decrypted. A decryption exception also lands in
                            // the catch and uses up one attempt for this page.
                            response = DecryptJsonString(response);
                            isGet = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            // After five exceptions, isGet stays false and response holds the last
                            // exception text, which becomes the body of the final log entry.
                            response = ex.ToString();
                            continue;
                        }
                    }
                }
                // 5回とも失敗した場合は中断
                if (!isGet)
                {
                    // If one page fails all five attempts, paging stops and isSuccess is reset to
                    // false, even if earlier pages succeeded. Rows already collected stay in
                    // retData and are returned.
                    isSuccess = false;
                    break;
                }
                // An empty decrypted reply skips this page without stopping, and paging continues
                // with the next page number.
                if (response != "")
                {
                    // Seen here only when the attempt loop stopped on the raw 1011; breaking the
                    // page loop is the normal end of a complete read.
                    if (response == "1011")
                    {
                        // ここまで取得
                        break;
                    }
                    System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // Each page's rows go through the same field checks as the per-shop and
                    // single-row message selects.
                    List<Dictionary<string, object>> data = ser.Deserialize<List<Dictionary<string, object>>>(response);
                    // 成功フラグON
                    isSuccess = true;
                    if (data.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in data)
                        {
                            // Each listed key must be present and hold a string or null for these
                            // casts to succeed; the values are then checked field by field.
                            var shop_id = (string)row["shop_id"];
                            var sub_content_id = (string)row["sub_content_id"];
                            var template_id = (string)row["template_id"];
                            var template_name = (string)row["template_name"];
                            var message = (string)row["message"];
                            var regist_date = (string)row["regist_date"];
                            var update_date = (string)row["update_date"];

                            StringBuilder errorRecord = new StringBuilder();
                            // A new entity is created for each row. It is added to retData only if
                            // errorRecord is still empty after every check.
                            HotpepperMessageEntity elem = new HotpepperMessageEntity();

                            // shop_id must parse as long and template_id as int. Either one being
                            // empty or unparseable rejects the row, and so does an empty
                            // sub_content_id.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long iShop_id = 0;
                                if (long.TryParse(shop_id, out iShop_id))
                                {
                                    elem.ShopID = iShop_id;
                                }
                                else
                                {
                                    errorRecord.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("shop_idが空です\r\n");
                            }
                            if (!string.IsNullOrEmpty(sub_content_id))
                            {
                                elem.SubContentID = sub_content_id;
                            }
                            else
                            {
                                errorRecord.Append("sub_content_idが空です\r\n");
                            }
                            if (!string.IsNullOrEmpty(template_id))
                            {
                                int iTemplate_id = 0;
                                if (int.TryParse(template_id, out iTemplate_id))
                                {
                                    elem.TemplateID = iTemplate_id;
                                }
                                else
                                {
                                    errorRecord.Append("template_idエラー[" + template_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("template_idが空です\r\n");
                            }
                            // TemplateName is copied without decoding. The message is HTML-decoded
                            // and then trimmed of surrounding white space, so "  a &amp; b "
                            // becomes "a & b".
                            elem.TemplateName = template_name;
                            elem.HotpepperMessage = System.Web.HttpUtility.HtmlDecode(message).Trim();
                            // Registration and update dates may be empty. Any non-empty text that
                            // DateTime.TryParse rejects, including 0000-00-00 00:00:00, rejects
                            // the row.
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out iDate))
                                {
                                    elem.RegistDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out iDate))
                                {
                                    elem.UpdateDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }
                            // Each rejected row gets its own log entry with its key values, and
                            // reading continues with the next row and page.
                            if (!string.IsNullOrEmpty(errorRecord.ToString()))
                            {
                                errorRecord.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id + "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errorRecord.ToString(), false);
                            }
                            else
                            {
                                // リストに追加
                                retData.Add(elem);
                            }
                        }
                    }
                }
            }
            // When page 1 already answers 1011, no page is parsed and isSuccess stays false. This
            // entry is then written with 1011 as its text, and the returned list is empty.
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "全件取得失敗", response, false);
            }

            // The list holds only rows that passed the checks, in page and row order, and it is
            // never null.
            return retData;
        }

        /// <summary>
        /// ホットペッパービューティー返事メッセージデータを店舗単位で取得する
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <returns>取得したデータ</returns>
        public static List<HotpepperMessageEntity> SelectHotpepperMessage(long prmShopId)
        {
            // Reads messages by shop, using the same retry, decryption and per-row checks as
            // FindHotpepperMessage. One request returns every matching row, and all valid rows are
            // collected.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 返却用データ
            List<HotpepperMessageEntity> retData = new List<HotpepperMessageEntity>();
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // Only shop_id is sent, in the same body shape as the oshiraseboard delete: shop
                // 123 gives [{"json":{"shop_id":"123"}}].
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Posts to the same select mode as the three-key overload; the two differ
                        // only in the keys placed in the body.
                        response = webCl.UploadString(
                            Url + "table:t_hotpepper_message/mode:select/", "json=" + EncryptJsonString(json));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response != "")
                {
                    // Jsonデータがあれば出力
                    System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // An empty decrypted reply leads to another attempt, while an empty array
                    // counts as success and returns an empty list.
                    List<Dictionary<string, object>> data = ser.Deserialize<List<Dictionary<string, object>>>(response);
                    if (data.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in data)
                        {
                            var shop_id = (string)row["shop_id"];
                            var sub_content_id = (string)row["sub_content_id"];
                            var template_id = (string)row["template_id"];
                            var template_name = (string)row["template_name"];
                            var message = (string)row["message"];
                            var regist_date = (string)row["regist_date"];
                            var update_date = (string)row["update_date"];

                            StringBuilder errorRecord = new StringBuilder();
                            HotpepperMessageEntity elem = new HotpepperMessageEntity();

                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long iShop_id = 0;
                                if (long.TryParse(shop_id, out iShop_id))
                                {
                                    elem.ShopID = iShop_id;
                                }
                                else
                                {
                                    errorRecord.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("shop_idが空です\r\n");
                            }
                            if (!string.IsNullOrEmpty(sub_content_id))
                            {
                                elem.SubContentID = sub_content_id;
                            }
                            else
                            {
                                errorRecord.Append("sub_content_idが空です\r\n");
                            }
                            if (!string.IsNullOrEmpty(template_id))
                            {
                                int iTemplate_id = 0;
                                if (int.TryParse(template_id, out iTemplate_id))
                                {
                                    elem.TemplateID = iTemplate_id;
                                }
                                else
                                {
                                    errorRecord.Append("template_idエラー[" + template_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("template_idが空です\r\n");
                            }
                            elem.TemplateName = template_name;
                            // The message text is HTML-decoded and trimmed, as in the whole-table
                            // read, and TemplateName is left as received.
                            elem.HotpepperMessage = System.Web.HttpUtility.HtmlDecode(message).Trim();
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out iDate))
                                {
                                    elem.RegistDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out iDate))
                                {
                                    elem.UpdateDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }
                            // Invalid rows are logged and left out, while valid ones are appended,
                            // so the result can hold several rows for one shop.
                            if (!string.IsNullOrEmpty(errorRecord.ToString()))
                            {
                                errorRecord.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id + "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errorRecord.ToString(), false);
                            }
                            else
                            {
                                // リストに追加
                                retData.Add(elem);
                            }
                        }
                    }
                    // Any parsed reply ends the retries, however many rows survived the checks.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // Logged only after five attempts that threw or returned empty text; the returned
                // list is then empty.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
            // 返却用データ
            return retData;
        }

        /// <summary>
        /// ホットペッパービューティー返事メッセージデータを１件取得する
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <param name="prmSubContentId">サブコンテンツID</param>
        /// <param name="prmTemplateId">テンプレートID</param>
        /// <returns>取得したデータ</returns>
        public static HotpepperMessageEntity SelectHotpepperMessage(long prmShopId, string prmSubContentId, int prmTemplateId)
        {
            // Reads one message row by shop, sub content and template. It mirrors
            // SelectHitosaraOshiraseboard, including returning the first row that passes the
            // checks.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 返却用単一データ
            HotpepperMessageEntity retData = new HotpepperMessageEntity();
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // Uses the same three-key body as the oshiraseboard single select, e.g.
                // [{"json":{"shop_id":"123","sub_content_id":"a1","template_id":"7"}}] for shop
                // 123, "a1" and template 7.
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @""",""sub_content_id"":""" + prmSubContentId
                    + @""",""template_id"":""" + prmTemplateId.ToString() + @"""}}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        response = webCl.UploadString(
                            Url + "table:t_hotpepper_message/mode:select/", "json=" + EncryptJsonString(json));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response != "")
                {
                    // Jsonデータがあれば出力
                    System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // If the reply has rows but none pass the checks, retData stays the blank
                    // entity created before the loop and is returned as a success.
                    List<Dictionary<string, object>> data = ser.Deserialize<List<Dictionary<string, object>>>(response);
                    // データが１件でもあればリストなので返却すrテータは１件となる
                    if (data.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in data)
                        {
                            var shop_id = (string)row["shop_id"];
                            var sub_content_id = (string)row["sub_content_id"];
                            var template_id = (string)row["template_id"];
                            var template_name = (string)row["template_name"];
                            var message = (string)row["message"];
                            var regist_date = (string)row["regist_date"];
                            var update_date = (string)row["update_date"];

                            StringBuilder errorRecord = new StringBuilder();
                            HotpepperMessageEntity elem = new HotpepperMessageEntity();

                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                long iShop_id = 0;
                                if (long.TryParse(shop_id, out iShop_id))
                                {
                                    elem.ShopID = iShop_id;
                                }
                                else
                                {
                                    errorRecord.Append("shop_idエラー[" + shop_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("shop_idが空です\r\n");
                            }
                            if (!string.IsNullOrEmpty(sub_content_id))
                            {
                                elem.SubContentID = sub_content_id;
                            }
                            else
                            {
                                errorRecord.Append("sub_content_idが空です\r\n");
                            }
                            if (!string.IsNullOrEmpty(template_id))
                            {
                                int iTemplate_id = 0;
                                if (int.TryParse(template_id, out iTemplate_id))
                                {
                                    elem.TemplateID = iTemplate_id;
                                }
                                else
                                {
                                    errorRecord.Append("template_idエラー[" + template_id + "]\r\n");
                                }
                            }
                            else
                            {
                                errorRecord.Append("template_idが空です\r\n");
                            }
                            elem.TemplateName = template_name;
                            // The message gets the same decode-then-trim as in the other
                            // row-by-row readers.
                            elem.HotpepperMessage = System.Web.HttpUtility.HtmlDecode(message).Trim();
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out iDate))
                                {
                                    elem.RegistDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("regist_dateエラー[" + regist_date + "]\r\n");
                                }
                            }
                            if (!string.IsNullOrEmpty(update_date))
                            {
                                DateTime iDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out iDate))
                                {
                                    elem.UpdateDate = iDate;
                                }
                                else
                                {
                                    errorRecord.Append("update_dateエラー[" + update_date + "]\r\n");
                                }
                            }
                            // A rejected row does not end the search. The first row with no error
                            // lines is taken, and the break below then ignores any later rows.
                            if (!string.IsNullOrEmpty(errorRecord.ToString()))
                            {
                                errorRecord.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id + "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", errorRecord.ToString(), false);
                            }
                            else
                            {
                                // エラー無しは取得成功なので抜け出す
                                retData = elem;
                                break;
                            }
                        }
                    }
                    // Reached whether or not a valid row was found; only an empty reply or an
                    // exception causes another attempt.
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
            // 返却用データ
            return retData;
        }


        /// <summary>
        /// ホットペッパービューティー返事メッセージデータを複数取得する
        /// </summary>
        /// <param name="prmTemplateRequestData">リクエストデータ</param>
        /// <returns>取得したデータ</returns>
        public static List<HotpepperMessageEntity> SelectMultiHotpepperMessage(List<TemplateRequestData> prmTemplateRequestData)
        {
            // Same flow as the oshiraseboard multi select, against t_hotpepper_message: the reply
            // is mapped with Newtonsoft and not checked row by row.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 返却用データ
            List<HotpepperMessageEntity> retData = new List<HotpepperMessageEntity>();
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // A request list with two entries becomes [{"json":[{...},{...}]}], where each
                // element holds whatever Newtonsoft writes for TemplateRequestData.
                json = @"[{""json"":" + Newtonsoft.Json.JsonConvert.SerializeObject(prmTemplateRequestData) + @"}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        response = webCl.UploadString(
                            Url + "table:t_hotpepper_message/mode:select_multi/", "json=" + EncryptJsonString(json));
                        response = DecryptJsonString(response);
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response != "")
                {
                    // ConvertSafeJsonString runs on the decrypted text before deserialization. An
                    // exception from either call is outside the try block, so it leaves the method
                    // rather than using up an attempt.
                    retData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<HotpepperMessageEntity>>(ConvertSafeJsonString(response));
                    // HTMLデコードによって"＆"が出力したときに"＆amp;"に入っているのを避けるため
                    // サーバサイドでのデコードをせずにクライアント側でデコード
                    retData = retData.Select(elem =>
                    {
                        elem.TemplateName = System.Web.HttpUtility.HtmlDecode(elem.TemplateName);
                        // HotpepperMessage is decoded and then trimmed, as in the row-by-row
                        // readers, while TemplateName is decoded here but copied undecoded on
                        // those paths.
                        elem.HotpepperMessage = System.Web.HttpUtility.HtmlDecode(elem.HotpepperMessage).Trim();
                        return elem;
                    }).ToList();

                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "取得失敗(t_hotpepper_message)", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
            // 返却用データ
            return retData;
        }

        /// <summary>
        /// ホットペッパービューティー返事メッセージデータを１件テーブルに追加する
        /// </summary>
        /// <param name="prmHotpepperMessage">データ</param>
        public static void InsertHotpepperMessage(HotpepperMessageEntity prmHotpepperMessage)
        {
            // Follows the same insert flow as the oshiraseboard insert, against the message table.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // JSONデータへ返還
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(HotpepperMessageEntity));
                using (var memory = new MemoryStream())
                {
                    // The posted field names are whatever DataContractJsonSerializer produces for
                    // HotpepperMessageEntity.
                    serializer.WriteObject(memory, prmHotpepperMessage);
                    json = Encoding.UTF8.GetString(memory.ToArray());
                }
                // 日付文字をフォーマット
                json = ConvertDateFormat(json);
                // Wrapped as [{"json":{...}}] with no key object, unlike the update below.
                json = @"[{""json"":" + json + @"}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Here too, success means a raw, undecrypted reply of exactly "0".
                        response = webCl.UploadString(
                            Url + "table:t_hotpepper_message/mode:insert/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // A failure is only logged; callers cannot detect it from this void method.
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
        }
        /// <summary>
        /// ホットペッパービューティー返事メッセージデータを１件テーブルを更新する
        /// </summary>
        /// <param name="prmHotpepperMessage">データ</param>
        public static void UpdateHotpepperMessage(HotpepperMessageEntity prmHotpepperMessage)
        {
            // Updates one message row, with the key that identifies the row taken from the entity
            // itself.
            bool isSuccess = false;
            string response = "";
            string json = "";
            // 5回はリトライする
            for (int i = 0; i < 5; i++)
            {
                // JSONデータへ返還
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(HotpepperMessageEntity));
                using (var memory = new MemoryStream())
                {
                    serializer.WriteObject(memory, prmHotpepperMessage);
                    json = Encoding.UTF8.GetString(memory.ToArray());
                }
                // 日付文字をフォーマット
                json = ConvertDateFormat(json);
                // For ShopID 123, SubContentID "a1" and TemplateID 7, the key part is
                // {"shop_id":"123","sub_content_id":"a1","template_id":"7"}, followed by "json"
                // holding the serialized entity.
                json = @"[{""key"":{""shop_id"":""" + prmHotpepperMessage.ShopID.ToString() + @""",""sub_content_id"":""" + prmHotpepperMessage.SubContentID
                    + @""",""template_id"":""" + prmHotpepperMessage.TemplateID.ToString() + @"""},""json"":" + json + @"}]";
                using (var webCl = GetWebClient())
                {
                    // POSTに必要なヘッダを設定する
                    webCl.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Posts to the update mode of t_hotpepper_message. Like the other writes,
                        // it treats only a raw "0" as success, across up to five attempts.
                        response = webCl.UploadString(
                            Url + "table:t_hotpepper_message/mode:update/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        response = ex.ToString();
                        continue;
                    }
                }
                // 成功するまで繰り返す
                if (response == "0")
                {
                    isSuccess = true;
                    break;
                }
            }
            if (isSuccess == false)
            {
                // After five failed attempts, the request JSON, with both key and data, and the
                // last reply or exception text are logged as 更新失敗.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + response, false);
            }
        }
    }
}

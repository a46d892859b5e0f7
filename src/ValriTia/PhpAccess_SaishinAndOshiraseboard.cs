/*
 * Reads and writes rows of the t_saishin and t_hitosara_oshiraseboard tables through an HTTP
 * backend, posting a form body of the form json=value to Url followed by a table:/mode: path. Most
 * methods build the request text, open a client from GetWebClient, and try the post up to five
 * times, moving to the next attempt when the post throws or the reply is not the expected one.
 * Read replies go through DecryptJsonString and are parsed either into dictionaries, checked field
 * by field, or straight into entities. Write calls count a raw reply of "0" as success. Retry
 * failures end in a Log.Output entry, not an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace ValriTia
{
    /// <summary>
    /// PHP(バックエンド)へのアクセスクラス
    /// </summary>
    public static partial class PhpAccess
    {
        #region public method

        /// <summary>
        /// 最新情報取得
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <returns>最新情報リスト</returns>
        public static List<SaishinEntity> SelectSaishin(long prmShopId)
        {
            // Fetches the t_saishin rows for one shop and returns those that pass validation. The
            // request is the shop id alone. Failed posts are retried up to five times. A row with
            // a bad or missing key field or a bad registration or update date is logged and left
            // out. The list comes back empty both when nothing matched and when every attempt
            // failed; only the log tells these apart.
            var isSuccess = false;
            var responseJson = "";
            var json = "";
            var result = new List<SaishinEntity>();

            // Each pass is one attempt. A thrown post goes straight to the next pass. An empty
            // reply falls past the if without a break, so it also counts as a failed attempt. Only
            // a non-empty reply is parsed, and parsing ends the loop.
            for (int i = 0; i < 5; i++)
            {
                // Rebuilt on every pass with the same text. For shop 42 it reads
                // [{"json":{"shop_id":"42"}}], so the id reaches the backend as a quoted string.
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";

                // The client is created fresh for each attempt. It is disposed when the using
                // block ends, also when the catch jumps to the next pass with continue.
                using (var wc = PhpAccess.GetWebClient())
                {
                    // The body is sent as an ordinary form post whose single field json carries
                    // the value returned by EncryptJsonString.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply is decrypted inside the same try. A failure in
                        // DecryptJsonString is handled like a network failure and leads to another
                        // attempt.
                        responseJson = wc.UploadString(Url + "table:t_saishin/mode:select/", "json=" + EncryptJsonString(json));
                        responseJson = DecryptJsonString(responseJson);
                    }
                    catch (Exception ex)
                    {
                        // Keeps the exception text as the last reply, so the failure log after the
                        // loop shows why the final attempt failed.
                        responseJson = ex.ToString();
                        continue;
                    }

                    #region リストお知らせ取得成功

                    // Only a non-empty reply counts. An empty string is neither parsed nor logged
                    // here, and the loop tries again.
                    if (responseJson != "")
                    {
                        var serializer = new JavaScriptSerializer();
                        // The reply must be a JSON array of objects. Each object becomes a
                        // dictionary keyed by column name. This call is outside the try, so an
                        // exception from it leaves the method instead of starting another attempt.
                        List<Dictionary<string, object>> data = serializer.Deserialize<List<Dictionary<string, object>>>(responseJson);

                        if (data.Count > 0)
                        {
                            foreach (var item in data)
                            {
                                // Each lookup throws KeyNotFoundException when the column is
                                // absent. Each cast throws InvalidCastException when the value is
                                // not a string or null, for example a bare JSON number. A JSON
                                // null gives a null string, which the IsNullOrEmpty checks below
                                // treat as empty.
                                var shopId = (string)(item["shop_id"]);
                                var subContentId = (string)(item["sub_content_id"]);
                                var templateId = (string)(item["template_id"]);
                                var templateName = (string)(item["template_name"]);
                                var main_image = (string)(item["main_image"]);
                                var genreId = (string)(item["genre_id"]);
                                var pr = (string)(item["pr"]);
                                var startFlg = (string)(item["start_flg"]);
                                var startDate = (string)(item["start_date"]);
                                var endFlg = (string)(item["end_flg"]);
                                var endDate = (string)(item["end_date"]);
                                var registDate = (string)(item["regist_date"]);
                                var updateDate = (string)(item["update_date"]);

                                // Collects every problem found in this row. The row is added to
                                // the result only if nothing was appended, so one bad field drops
                                // the whole row.
                                var error = new StringBuilder();
                                var subResult = new SaishinEntity();

                                if (!string.IsNullOrEmpty(shopId))
                                {
                                    long shopIdNum = 0;

                                    // Text such as "123" becomes 123. Text such as "12a", or a
                                    // value beyond the range of long, adds an error and the row is
                                    // skipped.
                                    if (long.TryParse(shopId, out shopIdNum))
                                    {
                                        subResult.ShopID = shopIdNum;
                                    }
                                    else
                                    {
                                        error.Append("shop_idエラー[" + shopId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    error.Append("shop_idが空です\r\n");
                                }

                                // The sub content id is kept as text. It only has to be non-empty.
                                if (!string.IsNullOrEmpty(subContentId))
                                {
                                    subResult.SubContentID = subContentId;
                                }
                                else
                                {
                                    error.Append("sub_content_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(templateId))
                                {
                                    int templateIdNum = 0;

                                    // The template id must fit in int. For example "7" is
                                    // accepted, but "3000000000" fails TryParse and the row is
                                    // skipped.
                                    if (int.TryParse(templateId, out templateIdNum))
                                    {
                                        subResult.TemplateID = templateIdNum;
                                    }
                                    else
                                    {
                                        error.Append("template_idエラー[" + templateId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    error.Append("template_idが空です\r\n");
                                }

                                // The template name, main image, genre id and start flag are
                                // copied as received, including null. Only PR is HTML-decoded, so
                                // entities such as &amp; in it become plain characters.
                                subResult.TemplateName = templateName;
                                subResult.MainImage = main_image;
                                subResult.GenreID = genreId;
                                subResult.PR = HttpUtility.HtmlDecode(pr);
                                subResult.StartFlg = startFlg;

                                // The start date is optional. An empty value or text that
                                // DateTime.TryParse rejects leaves StartDate at its default and
                                // adds no error.
                                if (!string.IsNullOrEmpty(startDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(startDate, out date))
                                    {
                                        subResult.StartDate = date;
                                    }
                                }

                                // The end date follows the same rule as the start date. A value
                                // that cannot be parsed is dropped without an error.
                                subResult.EndFlg = endFlg;

                                if (!string.IsNullOrEmpty(endDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(endDate, out date))
                                    {
                                        subResult.EndDate = date;
                                    }
                                }

                                // The registration date may be empty. Non-empty text that does not
                                // parse, under the current culture's rules, is an error and drops
                                // the row.
                                if (!string.IsNullOrEmpty(registDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(registDate, out date))
                                    {
                                        subResult.RegistDate = date;
                                    }
                                    else
                                    {
                                        error.Append("regist_dateエラー[" + registDate + "]\r\n");
                                    }
                                }

                                // The update date follows the same rule as the registration date.
                                // It may be empty, but text that does not parse is an error.
                                if (!string.IsNullOrEmpty(updateDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(updateDate, out date))
                                    {
                                        subResult.UpdateDate = date;
                                    }
                                    else
                                    {
                                        error.Append("update_dateエラー[" + updateDate + "]\r\n");
                                    }
                                }

                                // The identifying keys are appended as raw text, so the log entry
                                // names the row even when those keys were the ones that failed.
                                // Later rows are still processed.
                                if (!string.IsNullOrEmpty(error.ToString()))
                                {
                                    error.Append("ShopID[" + shopId + "]SubContentID[" + subContentId + "]TemplateID[" + templateId + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", error.ToString(), false);
                                }
                                else
                                {
                                    result.Add(subResult);
                                }
                            }
                        }

                        // A parsed reply counts as success even when it holds no rows or every row
                        // was rejected. In that case the empty list is returned without a failure
                        // log.
                        isSuccess = true;
                        break;
                    }

                    #endregion
                }
            }

            // Reached only after five failed attempts. The entry shows the request text and the
            // last reply, which is either exception text or an empty string.
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + responseJson, false);
            }

            return result;
        }

        /// <summary>
        /// 最新情報取得(対象の最新情報)
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <param name="prmSubContentId">サブコンテンツID</param>
        /// <param name="prmTemplateId">テンプレートID</param>
        /// <returns>最新情報</returns>
        public static SaishinEntity SelectSaishin(long prmShopId, string prmSubContentId, int prmTemplateId)
        {
            // Fetches one t_saishin row selected by shop, sub content and template. The request is
            // the same as the list overload but with all three keys. It returns the first row in
            // the reply that passes validation. When no row passes, or every attempt fails, the
            // caller gets the freshly constructed SaishinEntity with its default values.
            var isSuccess = false;
            var responseJson = "";
            var json = "";
            var result = new SaishinEntity();

            for (int i = 0; i < 5; i++)
            {
                // For shop 42, sub content "s1" and template 7 this reads
                // [{"json":{"shop_id":"42","sub_content_id":"s1","template_id":"7"}}]. The sub
                // content id is placed between the quotes exactly as passed.
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @""",""sub_content_id"":""" + prmSubContentId + @""",""template_id"":""" + prmTemplateId.ToString() + @"""}}]";

                using (var wc = PhpAccess.GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Uses the same select endpoint as the list overload. The two extra keys
                        // in the request body are the only difference.
                        responseJson = wc.UploadString(Url + "table:t_saishin/mode:select/", "json=" + EncryptJsonString(json));
                        responseJson = DecryptJsonString(responseJson);
                    }
                    catch (Exception ex)
                    {
                        responseJson = ex.ToString();
                        continue;
                    }

                    #region リストお知らせ取得成功

                    // The retry rules match the list overload. An empty reply is retried, and a
                    // non-empty reply is parsed once and ends the loop.
                    if (responseJson != "")
                    {
                        var serializer = new JavaScriptSerializer();
                        List<Dictionary<string, object>> data = serializer.Deserialize<List<Dictionary<string, object>>>(responseJson);

                        if (data.Count > 0)
                        {
                            foreach (var item in data)
                            {
                                // Column lookups and casts behave as in the list overload. A
                                // missing column or a non-string value throws, and the exception
                                // leaves the method.
                                var shopId = (string)(item["shop_id"]);
                                var subContentId = (string)(item["sub_content_id"]);
                                var templateId = (string)(item["template_id"]);
                                var templateName = (string)(item["template_name"]);
                                var main_image = (string)(item["main_image"]);
                                var genreId = (string)(item["genre_id"]);
                                var pr = (string)(item["pr"]);
                                var startFlg = (string)(item["start_flg"]);
                                var startDate = (string)(item["start_date"]);
                                var endFlg = (string)(item["end_flg"]);
                                var endDate = (string)(item["end_date"]);
                                var registDate = (string)(item["regist_date"]);
                                var updateDate = (string)(item["update_date"]);

                                // Validation is identical to the list overload. Here a clean row
                                // replaces result instead of being added to a list.
                                var error = new StringBuilder();
                                var subResult = new SaishinEntity();

                                if (!string.IsNullOrEmpty(shopId))
                                {
                                    long shopIdNum = 0;

                                    if (long.TryParse(shopId, out shopIdNum))
                                    {
                                        subResult.ShopID = shopIdNum;
                                    }
                                    else
                                    {
                                        error.Append("shop_idエラー[" + shopId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    error.Append("shop_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(subContentId))
                                {
                                    subResult.SubContentID = subContentId;
                                }
                                else
                                {
                                    error.Append("sub_content_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(templateId))
                                {
                                    int templateIdNum = 0;

                                    if (int.TryParse(templateId, out templateIdNum))
                                    {
                                        subResult.TemplateID = templateIdNum;
                                    }
                                    else
                                    {
                                        error.Append("template_idエラー[" + templateId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    error.Append("template_idが空です\r\n");
                                }

                                subResult.TemplateName = templateName;
                                subResult.MainImage = main_image;
                                subResult.GenreID = genreId;
                                subResult.PR = HttpUtility.HtmlDecode(pr);
                                subResult.StartFlg = startFlg;

                                if (!string.IsNullOrEmpty(startDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(startDate, out date))
                                    {
                                        subResult.StartDate = date;
                                    }
                                }

                                subResult.EndFlg = endFlg;

                                if (!string.IsNullOrEmpty(endDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(endDate, out date))
                                    {
                                        subResult.EndDate = date;
                                    }
                                }

                                if (!string.IsNullOrEmpty(registDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(registDate, out date))
                                    {
                                        subResult.RegistDate = date;
                                    }
                                    else
                                    {
                                        error.Append("regist_dateエラー[" + registDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(updateDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(updateDate, out date))
                                    {
                                        subResult.UpdateDate = date;
                                    }
                                    else
                                    {
                                        error.Append("update_dateエラー[" + updateDate + "]\r\n");
                                    }
                                }

                                // An invalid row is logged and the foreach moves on, so a later
                                // valid row can still be returned.
                                if (!string.IsNullOrEmpty(error.ToString()))
                                {
                                    error.Append("ShopID[" + shopId + "]SubContentID[" + subContentId + "]TemplateID[" + templateId + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", error.ToString(), false);
                                }
                                else
                                {
                                    // Takes the first valid row and leaves the foreach. Rows after
                                    // it are neither checked nor logged.
                                    result = subResult;
                                    break;
                                }
                            }
                        }

                        // Ends the retry loop even if no row was accepted, in which case the
                        // default entity from the start is returned.
                        isSuccess = true;
                        break;
                    }

                    #endregion
                }
            }

            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + responseJson, false);
            }

            return result;
        }

        /// <summary>
        /// 複数最新情報取得
        /// </summary>
        /// <param name="prmTemplateRequestData">テンプレートリクエストデータリスト</param>
        /// <returns>最新情報リスト</returns>
        public static List<SaishinEntity> SelectMultiSaishin(List<TemplateRequestData> prmTemplateRequestData)
        {
            // Fetches t_saishin rows for many template requests in one call. The reply is
            // deserialized straight into SaishinEntity objects, without the per-row checks or
            // skipping that the dictionary-based readers do. On five failed attempts it logs and
            // returns an empty list.
            var isSuccess = false;
            var responseJson = "";
            var json = "";
            var result = new List<SaishinEntity>();

            for (int i = 0; i < 5; i++)
            {
                // Newtonsoft serializes the whole request list as the json value. Two requests
                // give [{"json":[{…},{…}]}], where each element's members follow
                // TemplateRequestData's serialized properties.
                json = @"[{""json"":" + Newtonsoft.Json.JsonConvert.SerializeObject(prmTemplateRequestData) + @"}]";

                using (var wc = PhpAccess.GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // Posts to the select_multi mode. The decrypted reply is expected to be a
                        // JSON array of rows.
                        responseJson = wc.UploadString(Url + "table:t_saishin/mode:select_multi/", "json=" + EncryptJsonString(json));
                        responseJson = DecryptJsonString(responseJson);
                    }
                    catch (Exception ex)
                    {
                        responseJson = ex.ToString();
                        continue;
                    }

                    // An empty reply leads to another attempt, as in the other readers.
                    if (responseJson != "")
                    {
                        // The reply passes through ConvertSafeJsonString before Newtonsoft maps it
                        // onto SaishinEntity. This runs outside the try, so a malformed reply
                        // throws out of the method instead of being retried.
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SaishinEntity>>(ConvertSafeJsonString(responseJson));
                        // The Select changes the deserialized entities in place, HTML-decoding
                        // TemplateName and PR. ToList forces this to run at once. A null field
                        // stays null.
                        result = result.Select(elem =>
                        {
                            elem.TemplateName = HttpUtility.HtmlDecode(elem.TemplateName);
                            elem.PR = HttpUtility.HtmlDecode(elem.PR);
                            return elem;
                        }).ToList();

                        isSuccess = true;
                        break;
                    }
                }
            }

            if (isSuccess == false)
            {
                // The log title names the table, unlike the other read failures in this class.
                Log.Output(Log.LogKindError, "取得失敗(t_saishin)", "json:\r\n" + json + "\r\nResponse:\r\n" + responseJson, false);
            }

            return result;
        }

        /// <summary>
        /// 最新情報登録
        /// </summary>
        /// <param name="prmSaishin">最新情報</param>
        public static void InsertSaishin(SaishinEntity prmSaishin)
        {
            // Adds one t_saishin row built from the whole entity. Success is a raw reply of "0".
            // The method returns nothing, so a failure after five attempts shows up only in the
            // log.
            var isSuccess = false;
            var responseJson = "";
            var json = "";

            for (int i = 0; i < 5; i++)
            {
                // The entity is serialized again on every attempt. Nothing changes it between
                // attempts, so each post sends the same text.
                var serializer = new DataContractJsonSerializer(typeof(SaishinEntity));
                using (var ms = new System.IO.MemoryStream())
                {
                    serializer.WriteObject(ms, prmSaishin);
                    // The serializer writes UTF-8 bytes to the stream, and they are decoded back
                    // to a string here.
                    json = Encoding.UTF8.GetString(ms.ToArray());
                }

                // DataContractJsonSerializer writes DateTime members in its own \/Date(…)\/
                // notation, and this text passes through ConvertDateFormat before it is wrapped.
                // Default dates are sent as they are, without the year-1 substitution that
                // UpdateSaishin does.
                json = ConvertDateFormat(json);
                json = @"[{""json"":" + json + @"}]";

                using (var wc = PhpAccess.GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply is compared as received. No DecryptJsonString call is made for
                        // write modes.
                        responseJson = wc.UploadString(Url + "table:t_saishin/mode:insert/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        responseJson = ex.ToString();
                        continue;
                    }

                    #region 登録成功

                    // Only the exact text "0" counts as success. Any other reply, including an
                    // empty one, sends the same insert again on the next pass.
                    if (responseJson == "0")
                    {
                        isSuccess = true;
                        break;
                    }

                    #endregion
                }
            }

            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + responseJson, false);
            }
        }

        /// <summary>
        /// 最新情報更新
        /// </summary>
        /// <param name="prmSaishin">最新情報</param>
        public static void UpdateSaishin(SaishinEntity prmSaishin)
        {
            // Rewrites the t_saishin row identified by the entity's shop id, sub content id and
            // template id, sending the full entity as the new values. Success is a raw reply of
            // "0". After five failures it only logs.
            var isSuccess = false;
            var responseJson = "";
            var json = "";

            // Year 1 marks a DateTime left at its default, 0001-01-01. It is swapped for
            // CommonDefine.NullDate before serialization. This writes into the caller's entity, so
            // the caller sees the changed StartDate and EndDate after the call.
            if (prmSaishin.StartDate.Year == 1)
            {
                prmSaishin.StartDate = CommonDefine.NullDate;
            }

            if (prmSaishin.EndDate.Year == 1)
            {
                prmSaishin.EndDate = CommonDefine.NullDate;
            }

            // Serialization and date conversion repeat on every attempt, as in InsertSaishin.
            for (int i = 0; i < 5; i++)
            {
                var serializer = new DataContractJsonSerializer(typeof(SaishinEntity));
                using (var ms = new System.IO.MemoryStream())
                {
                    serializer.WriteObject(ms, prmSaishin);
                    json = Encoding.UTF8.GetString(ms.ToArray());
                }

                json = ConvertDateFormat(json);
                // The key block selects the row and the json block carries the new values. ShopID
                // 12, SubContentID "a1" and TemplateID 3 give
                // [{"key":{"shop_id":"12","sub_content_id":"a1","template_id":"3"},"json":{…}}].
                json = @"[{""key"":{""shop_id"":""" + prmSaishin.ShopID.ToString() + @""",""sub_content_id"":""" + prmSaishin.SubContentID + @""",""template_id"":""" + prmSaishin.TemplateID.ToString() + @"""},""json"":" + json + @"}]";

                using (var wc = PhpAccess.GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // The reply is not decrypted. The raw text is compared below.
                        responseJson = wc.UploadString(Url + "table:t_saishin/mode:update/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        responseJson = ex.ToString();
                        continue;
                    }

                    #region 更新成功

                    // Any reply other than "0" triggers another attempt with the same update.
                    if (responseJson == "0")
                    {
                        isSuccess = true;
                        break;
                    }

                    #endregion
                }
            }

            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + responseJson, false);
            }
        }

        /// <summary>
        /// 最新情報削除
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <returns>結果</returns>
        public static bool DeleteSaishin(long prmShopId)
        {
            // Sends a delete for the t_saishin table with the shop id as the only criterion. It
            // returns true only when one of up to five attempts got the raw reply "0"; otherwise
            // the failure is logged and false is returned.
            var isSuccess = false;
            var responseJson = "";
            var json = "";

            for (int i = 0; i < 5; i++)
            {
                // For shop 42 the body value is [{"json":{"shop_id":"42"}}]. No sub content or
                // template id narrows the request.
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";

                using (var wc = PhpAccess.GetWebClient())
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        responseJson = wc.UploadString(Url + "table:t_saishin/mode:delete/", "json=" + EncryptJsonString(json));
                    }
                    catch (Exception ex)
                    {
                        responseJson = ex.ToString();
                        continue;
                    }

                    #region 削除成功

                    // A reply other than "0" is retried, so the same delete can be posted up to
                    // five times.
                    if (responseJson == "0")
                    {
                        isSuccess = true;
                        break;
                    }

                    #endregion
                }
            }

            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + responseJson, false);
            }

            // false means five attempts passed without a "0" reply.
            return isSuccess;
        }

        /// <summary>
        /// 一覧画面お知らせ取得
        /// </summary>
        /// <returns></returns>
        public static List<HitosaraOshiraseboardEntity> FindHitosaraOshiraseboard()
        {
            // Reads the whole t_hitosara_oshiraseboard table page by page. Each page gets up to
            // five attempts. Rows from every page pass through the same field checks as
            // SelectHitosaraOshiraseboard, and the accepted rows are returned together.
            var isSuccess = false;
            var responseJson = "";
            var result = new List<HitosaraOshiraseboardEntity>();

            // Pages run from 1 to 50 with 5000 rows each, so at most 250,000 rows are requested.
            // Paging ends early on the "1011" reply or when a page fails five times.
            for (int i = 1; i <= 50; i++)
            {
                // Tells the page loop whether any of the five attempts for this page got a reply.
                var isGet = false;  //取得できたか
                for (int j = 0; j < 5; j++)
                {
                    // Unlike the other methods, no Content-Type header is added and the body is
                    // just "json=" with an empty value, so nothing passes through
                    // EncryptJsonString.
                    using (var wc = PhpAccess.GetWebClient())
                    {
                        try
                        {
                            // The page number is part of the URL path, for example
                            // …/limit:5000/page:3/ on the third pass.
                            responseJson = wc.UploadString(Url + "table:t_hitosara_oshiraseboard/mode:find/limit:5000/page:" + i.ToString() + "/", "json=");

                            // A reply of exactly "1011" is kept undecrypted and counts as a
                            // received reply. The code after the retry loop reads it as the end of
                            // the pages.
                            if (responseJson == "1011")
                            {
                                isGet = true;
                                break;
                            }

                            // Any other reply is decrypted. A failure here is caught like a post
                            // failure and the page is tried again.
                            responseJson = DecryptJsonString(responseJson);
                            isGet = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            responseJson = ex.ToString();
                            // Moves to the next attempt for the same page. After the fifth failure
                            // isGet stays false.
                            continue;
                        }
                        finally
                        {
                            // Disposes the client as each attempt ends, in addition to the dispose
                            // done by the enclosing using block.
                            if (wc != null)
                            {
                                wc.Dispose();
                            }
                        }
                    }
                }

                //5回とも失敗した場合は中断
                if (!isGet)
                {
                    // Stops paging when a page fails five times. Rows taken from earlier pages
                    // stay in result and are returned, while isSuccess is set to false so the
                    // failure is still logged.
                    isSuccess = false;
                    break;
                }

                #region リストお知らせ取得成功

                // An empty reply skips parsing and the loop goes on to the next page.
                if (responseJson != "")
                {
                    // "1011" stops paging. If it comes on page 1, isSuccess is still false and the
                    // failure log below is written with "1011" as its text.
                    if (responseJson == "1011")
                    {
                        break;
                    }

                    var serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> data = serializer.Deserialize<List<Dictionary<string, object>>>(responseJson);
                    // Success is recorded as soon as any page parses, even if every row on it is
                    // later rejected.
                    isSuccess = true;

                    if (data.Count > 0)
                    {
                        foreach (var item in data)
                        {
                            // Column lookups and casts behave as in the t_saishin readers. A
                            // missing column or a non-string value throws, and the exception ends
                            // the method.
                            var shopId = (string)(item["shop_id"]);
                            var subContentId = (string)(item["sub_content_id"]);
                            var templateId = (string)(item["template_id"]);
                            var templateName = (string)(item["template_name"]);
                            var title = (string)(item["title"]);
                            var pr = (string)(item["pr"]);
                            var linkUrl = (string)(item["link_url"]);
                            var kikanShiteiFlg = (string)(item["kikan_shitei_flg"]);
                            var daySpan = (string)(item["dayspan"]);
                            var startDate = (string)(item["start_date"]);
                            var endDate = (string)(item["end_date"]);
                            var registDate = (string)(item["regist_date"]);
                            var updateDate = (string)(item["update_date"]);

                            var error = new StringBuilder();
                            var subResult = new HitosaraOshiraseboardEntity();

                            if (!string.IsNullOrEmpty(shopId))
                            {
                                long shopIdNum = 0;

                                if (long.TryParse(shopId, out shopIdNum))
                                {
                                    subResult.ShopID = shopIdNum;
                                }
                                else
                                {
                                    error.Append("shop_idエラー[" + shopId + "]\r\n");
                                }
                            }
                            else
                            {
                                error.Append("shop_idが空です\r\n");
                            }

                            if (!string.IsNullOrEmpty(subContentId))
                            {
                                subResult.SubContentID = subContentId;
                            }
                            else
                            {
                                error.Append("sub_content_idが空です\r\n");
                            }

                            if (!string.IsNullOrEmpty(templateId))
                            {
                                int templateIdNum = 0;

                                if (int.TryParse(templateId, out templateIdNum))
                                {
                                    subResult.TemplateID = templateIdNum;
                                }
                                else
                                {
                                    error.Append("template_idエラー[" + templateId + "]\r\n");
                                }
                            }
                            else
                            {
                                error.Append("template_idが空です\r\n");
                            }

                            // The template name is copied raw. The title, PR, link URL and period
                            // flag are HTML-decoded, so &amp; becomes &; a null value stays null.
                            subResult.TemplateName = templateName;
                            subResult.HitosaraOshiraseboardTitle = HttpUtility.HtmlDecode(title);
                            subResult.HitosaraOshiraseboardPr = HttpUtility.HtmlDecode(pr);
                            subResult.HitosaraOshiraseboardLinkUrl = HttpUtility.HtmlDecode(linkUrl);
                            subResult.HitosaraOshiraseboardKikanShiteiFlg = HttpUtility.HtmlDecode(kikanShiteiFlg);

                            // The day span is optional and is never an error. Text that does not
                            // parse, such as "abc", stores 0, and an empty value leaves the
                            // property at its default.
                            if (!string.IsNullOrEmpty(daySpan))
                            {
                                var daySpanNum = 0;
                                int.TryParse(daySpan, out daySpanNum);
                                subResult.HitosaraOshiraseboardDaySpan = daySpanNum;
                            }

                            // A parsable start date is stored. The all-zero text "0000-00-00
                            // 00:00:00" cannot be parsed because year 0 does not exist in
                            // DateTime, so it is accepted without an error and leaves the property
                            // at its default. Any other unparsable text is an error that drops the
                            // row.
                            if (!string.IsNullOrEmpty(startDate))
                            {
                                var date = CommonDefine.NullDate;

                                if (DateTime.TryParse(startDate, out date))
                                {
                                    subResult.HitosaraOshiraseboardStartDate = date;
                                }
                                else if (startDate != "0000-00-00 00:00:00")
                                {
                                    error.Append("start_dateエラー[" + startDate + "]\r\n");
                                }
                            }

                            // The end date follows the same rule as the start date, including the
                            // accepted all-zero text.
                            if (!string.IsNullOrEmpty(endDate))
                            {
                                var date = CommonDefine.NullDate;

                                if (DateTime.TryParse(endDate, out date))
                                {
                                    subResult.HitosaraOshiraseboardEndDate = date;
                                }
                                else if (endDate != "0000-00-00 00:00:00")
                                {
                                    error.Append("end_dateエラー[" + endDate + "]\r\n");
                                }
                            }

                            // The registration and update dates get no all-zero exception.
                            // Non-empty text that does not parse is an error and the row is
                            // skipped.
                            if (!string.IsNullOrEmpty(registDate))
                            {
                                var date = CommonDefine.NullDate;

                                if (DateTime.TryParse(registDate, out date))
                                {
                                    subResult.RegistDate = date;
                                }
                                else
                                {
                                    error.Append("regist_dateエラー[" + registDate + "]\r\n");
                                }
                            }

                            if (!string.IsNullOrEmpty(updateDate))
                            {
                                var date = CommonDefine.NullDate;

                                if (DateTime.TryParse(updateDate, out date))
                                {
                                    subResult.UpdateDate = date;
                                }
                                else
                                {
                                    error.Append("update_dateエラー[" + updateDate + "]\r\n");
                                }
                            }

                            // The keys are appended for the log, the row is dropped, and the
                            // remaining rows on the page are still processed.
                            if (!string.IsNullOrEmpty(error.ToString()))
                            {
                                error.Append("ShopID[" + shopId + "]SubContentID[" + subContentId + "]TemplateID[" + templateId + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", error.ToString(), false);
                            }
                            else
                            {
                                result.Add(subResult);
                            }
                        }
                    }
                }

                #endregion
            }

            if (isSuccess == false)
            {
                // No request body exists here, so only the last reply is logged: exception text,
                // "1011" on an empty first page, or the last page's reply.
                Log.Output(Log.LogKindError, "全件取得失敗", responseJson, false);
            }

            // May hold rows from the pages read before paging stopped, even when the failure log
            // was written.
            return result;
        }

        /// <summary>
        /// お知らせボード取得
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <returns>一覧画面お知らせ情報リスト</returns>
        public static List<HitosaraOshiraseboardEntity> SelectHitosaraOshiraseboard(long prmShopId)
        {
            // Fetches the t_hitosara_oshiraseboard rows of one shop in a single request with up to
            // five attempts. It applies the same field checks as FindHitosaraOshiraseboard,
            // including the accepted all-zero start and end dates. It returns the accepted rows,
            // or an empty list after logging when every attempt fails.
            var isSuccess = false;
            var responseJson = "";
            var json = "";
            var result = new List<HitosaraOshiraseboardEntity>();

            for (int i = 0; i < 5; i++)
            {
                // For shop 42 the body value is [{"json":{"shop_id":"42"}}], the same shape as the
                // t_saishin shop query.
                json = @"[{""json"":{""shop_id"":""" + prmShopId.ToString() + @"""}}]";

                using (var wc = PhpAccess.GetWebClient())
                {
                    // Unlike the full-table read, this request sets the form content type and
                    // passes the body through EncryptJsonString.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        responseJson = wc.UploadString(Url + "table:t_hitosara_oshiraseboard/mode:select/", "json=" + EncryptJsonString(json));
                        responseJson = DecryptJsonString(responseJson);
                    }
                    catch (Exception ex)
                    {
                        responseJson = ex.ToString();
                        continue;
                    }

                    #region リストお知らせ取得成功

                    // There is no "1011" check here. Any non-empty reply is parsed as a row array,
                    // and an empty one triggers another attempt.
                    if (responseJson != "")
                    {
                        var serializer = new JavaScriptSerializer();
                        List<Dictionary<string, object>> data = serializer.Deserialize<List<Dictionary<string, object>>>(responseJson);

                        if (data.Count > 0)
                        {
                            foreach (var item in data)
                            {
                                // A missing column or a non-string value throws out of the method,
                                // as in the other dictionary-based readers.
                                var shopId = (string)(item["shop_id"]);
                                var subContentId = (string)(item["sub_content_id"]);
                                var templateId = (string)(item["template_id"]);
                                var templateName = (string)(item["template_name"]);
                                var title = (string)(item["title"]);
                                var pr = (string)(item["pr"]);
                                var linkUrl = (string)(item["link_url"]);
                                var kikanShiteiFlg = (string)(item["kikan_shitei_flg"]);
                                var daySpan = (string)(item["dayspan"]);
                                var startDate = (string)(item["start_date"]);
                                var endDate = (string)(item["end_date"]);
                                var registDate = (string)(item["regist_date"]);
                                var updateDate = (string)(item["update_date"]);

                                var error = new StringBuilder();
                                var subResult = new HitosaraOshiraseboardEntity();

                                if (!string.IsNullOrEmpty(shopId))
                                {
                                    long shopIdNum = 0;

                                    if (long.TryParse(shopId, out shopIdNum))
                                    {
                                        subResult.ShopID = shopIdNum;
                                    }
                                    else
                                    {
                                        error.Append("shop_idエラー[" + shopId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    error.Append("shop_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(subContentId))
                                {
                                    subResult.SubContentID = subContentId;
                                }
                                else
                                {
                                    error.Append("sub_content_idが空です\r\n");
                                }

                                if (!string.IsNullOrEmpty(templateId))
                                {
                                    int templateIdNum = 0;

                                    if (int.TryParse(templateId, out templateIdNum))
                                    {
                                        subResult.TemplateID = templateIdNum;
                                    }
                                    else
                                    {
                                        error.Append("template_idエラー[" + templateId + "]\r\n");
                                    }
                                }
                                else
                                {
                                    error.Append("template_idが空です\r\n");
                                }

                                subResult.TemplateName = templateName;
                                subResult.HitosaraOshiraseboardTitle = HttpUtility.HtmlDecode(title);
                                subResult.HitosaraOshiraseboardPr = HttpUtility.HtmlDecode(pr);
                                subResult.HitosaraOshiraseboardLinkUrl = HttpUtility.HtmlDecode(linkUrl);
                                subResult.HitosaraOshiraseboardKikanShiteiFlg = HttpUtility.HtmlDecode(kikanShiteiFlg);

                                // An unparsable day span stores 0 without an error, as in the
                                // full-table read.
                                if (!string.IsNullOrEmpty(daySpan))
                                {
                                    var daySpanNum = 0;
                                    int.TryParse(daySpan, out daySpanNum);
                                    subResult.HitosaraOshiraseboardDaySpan = daySpanNum;
                                }

                                // The all-zero date text is accepted without an error, while other
                                // unparsable start or end dates drop the row.
                                if (!string.IsNullOrEmpty(startDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(startDate, out date))
                                    {
                                        subResult.HitosaraOshiraseboardStartDate = date;
                                    }
                                    else if (startDate != "0000-00-00 00:00:00")
                                    {
                                        error.Append("start_dateエラー[" + startDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(endDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(endDate, out date))
                                    {
                                        subResult.HitosaraOshiraseboardEndDate = date;
                                    }
                                    else if (endDate != "0000-00-00 00:00:00")
                                    {
                                        error.Append("end_dateエラー[" + endDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(registDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(registDate, out date))
                                    {
                                        subResult.RegistDate = date;
                                    }
                                    else
                                    {
                                        error.Append("regist_dateエラー[" + registDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(updateDate))
                                {
                                    var date = CommonDefine.NullDate;

                                    if (DateTime.TryParse(updateDate, out date))
                                    {
                                        subResult.UpdateDate = date;
                                    }
                                    else
                                    {
                                        error.Append("update_dateエラー[" + updateDate + "]\r\n");
                                    }
                                }

                                if (!string.IsNullOrEmpty(error.ToString()))
                                {
                                    error.Append("ShopID[" + shopId + "]SubContentID[" + subContentId + "]TemplateID[" + templateId + "]データをスキップします");
                                    Log.Output(Log.LogKindError, "データエラー", error.ToString(), false);
                                }
                                else
                                {
                                    result.Add(subResult);
                                }
                            }
                        }

                        // A parsed reply ends the retries even when it contains no accepted rows.
                        isSuccess = true;
                        break;
                    }

                    #endregion
                }
            }

            // The entry includes the request text and the last reply from the fifth attempt.
            if (isSuccess == false)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + json + "\r\nResponse:\r\n" + responseJson, false);
            }

            return result;
        }

        #endregion
    }
}

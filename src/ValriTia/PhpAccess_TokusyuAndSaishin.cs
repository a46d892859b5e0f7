/*
 * Reads and writes two remote tables, t_tokusyu and t_saishin, by posting form bodies to URLs
 * built from Url plus a table:/mode: path, using a new WebClient from GetWebClient for each
 * attempt. Requests that carry data wrap a JSON array, encrypt it with EncryptJsonString and send
 * it as the form field json. Replies to reads go through DecryptJsonString before parsing, while
 * replies to insert, update and delete are compared unencrypted with "0". Each call makes up to
 * five attempts and writes an error entry through Log.Output when it still fails, rather than
 * throwing for network or decryption errors. The Find methods page through a whole table until the
 * server answers 1011 or the page cap is reached, and the dictionary-based readers log and drop
 * rows whose key fields are missing or malformed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

namespace ValriTia
{
    /// <summary>
    /// 特集コンテンツのテーブル操作クラス
    /// </summary>
    public static partial class PhpAccess
    {
        #region 特集

        /// <summary>
        /// 全特集データ取得
        /// </summary>
        public static List<TokusyuEntity> FindTokusyu()
        {
            // isSuccess only becomes true once a page has been deserialized, and it is set back to
            // false if a later page fails all five attempts, so the failure log at the end can be
            // written even though rows from earlier pages are still returned.
            var isSuccess = false;
            // ret_json holds the latest reply: decrypted text, the plain 1011 marker or exception
            // text. The final failure log prints whichever was seen last.
            var ret_json = "";
            // Valid rows from every page collect here; the list is returned in every case, so it
            // may be partial or empty.
            var fetch_data = new List<TokusyuEntity>();

            //★=================================
            var limit = 5000; //★1件取得する数
            // With 5000 rows per page and at most 250 pages, no more than 1,250,000 rows can be
            // read; rows beyond page 250 are never requested.
            var loop_max = 250; //★ループ数最大
            //★=================================

            for (int i = 1; i <= loop_max; i++)
            {
                // is_get tells the page loop whether any of the five attempts for page i produced
                // a reply.
                var is_get = false; //取得できたか
                // Up to five attempts per page, each with its own WebClient that the using block
                // disposes.
                for (int j = 0; j < 5; j++)
                {
                    using (var wc = GetWebClient())
                    {
                        // The body is only "json=" with no encrypted payload; limit and page
                        // travel in the URL path, and page numbering starts at 1 because i starts
                        // at 1.
                        try
                        {
                            //push data via POST
                            ret_json =
                            wc.UploadString(Url + "table:t_tokusyu/mode:find/limit:" +
                                limit.ToString() + "/page:" + i.ToString() + "/", "json=");
                            // The 1011 check comes before decryption because that reply is
                            // compared as plain text. It counts as a successful fetch and is left
                            // in ret_json for the end-of-data test below.
                            if (ret_json == "1011")
                            {
                                is_get = true;
                                break;
                            }
                            // Decryption sits inside the try, so an exception from it is treated
                            // like a network error and the attempt is repeated.
                            ret_json = DecryptJsonString(ret_json);
                            is_get = true;
                            break;

                        }
                        catch (Exception ex)
                        {
                            // The exception text replaces ret_json so the final log can show it;
                            // the next attempt starts at once, with no delay.
                            ret_json = ex.ToString();
                        }
                    }
                }

                //5回とも失敗した場合は中断
                if (!is_get)
                {
                    // Breaking here abandons all remaining pages, but rows already in fetch_data
                    // are kept and returned.
                    isSuccess = false;
                    break;
                }

                //受取ったデータ処理
                if (ret_json != "")
                {
                    // Paging ends only at the first reply equal to 1011; a page shorter than limit
                    // does not end it, so the next page is still requested. An empty decrypted
                    // reply skips this block for that page and paging continues.
                    if (ret_json == "1011") break;

                    // One dictionary is produced per row. The reply must be a JSON array of
                    // objects; any other shape throws out of the method, because this code is
                    // outside the try.
                    var serializer = new JavaScriptSerializer();
                    var results = serializer.Deserialize<List<Dictionary<string, object>>>(ret_json);

                    // Set as soon as a page parses, even when the page holds no rows.
                    isSuccess = true;

                    if (results.Count > 0)
                    {
                        foreach(var kvp in results)
                        {
                            // Every key read below must be present in the row and hold a string or
                            // null; a missing key or a non-string value such as a JSON number
                            // throws and ends the whole fetch.
                            var shop_id = (string)kvp["shop_id"];
                            var sub_content_id = (string)kvp["sub_content_id"];
                            var template_id = (string)kvp["template_id"];
                            var template_name = (string)kvp["template_name"];
                            var icon_id = (string)kvp["icon_id"];
                            var catchcopy = (string)kvp["catchcopy"];
                            var main_image = (string)kvp["main_image"];
                            var pr = (string)kvp["pr"];
                            var sp_image_left = (string)kvp["sp_image_left"];
                            var sp_image_center = (string)kvp["sp_image_center"];
                            var sp_image_right = (string)kvp["sp_image_right"];
                            var sp_caption_left = (string)kvp["sp_caption_left"];
                            var sp_caption_center = (string)kvp["sp_caption_center"];
                            var sp_caption_right = (string)kvp["sp_caption_right"];
                            var regist_date = (string)kvp["regist_date"];
                            var update_date = (string)kvp["update_date"];

                            // sb collects every problem found in the row, so one log entry can
                            // list several errors before the row is dropped.
                            var sb = new StringBuilder();
                            // work_budget is filled field by field and reaches fetch_data only if
                            // sb is still empty at the end.
                            var work_budget = new TokusyuEntity();

                            // shop_id is required and must parse as long; "123" sets ShopID to
                            // 123, while "12a" appends "shop_idエラー[12a]" and the row is later
                            // skipped.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                var work_val = 0L;
                                if (long.TryParse(shop_id, out work_val))
                                    work_budget.ShopID = work_val;
                                else
                                    sb.Append("shop_idエラー[" + shop_id + "]\r\n");
                            }
                            else
                                sb.Append("shop_idが空です\r\n");

                            // sub_content_id is required but kept as text, with no check beyond
                            // being non-empty.
                            if (!string.IsNullOrEmpty(sub_content_id))
                                work_budget.SubContentID = sub_content_id;
                            else
                                sb.Append("sub_content_idが空です\r\n");

                            // template_id is required and must parse as int, so a value such as
                            // "abc" or one above 2147483647 fails TryParse and the row is skipped.
                            if (!string.IsNullOrEmpty(template_id))
                            {
                                var work_val = 0;
                                if (int.TryParse(template_id, out work_val))
                                    work_budget.TemplateID = work_val;
                                else
                                    sb.Append("template_idエラー[" + template_id + "]\r\n");
                            }
                            else
                                sb.Append("template_idが空です\r\n");

                            // The remaining text fields are optional and never produce an error;
                            // template name, icon id and image names are stored exactly as
                            // received.
                            work_budget.TemplateName = template_name;
                            work_budget.IconID = icon_id;
                            // Entities such as &amp; become their characters before storing. Trim
                            // is called on the decoded value, so catchcopy is expected to be
                            // present in every row.
                            work_budget.CatchCopy = HttpUtility.HtmlDecode(catchcopy).Trim();
                            work_budget.MainImage = main_image;
                            work_budget.PR = HttpUtility.HtmlDecode(pr);
                            work_budget.ImageLeftSP = sp_image_left;
                            work_budget.ImageCenterSP = sp_image_center;
                            work_budget.ImageRightSP = sp_image_right;
                            // Captions and PR are HTML-decoded but, unlike the catch copy, not
                            // trimmed.
                            work_budget.CaptionLeftSP = HttpUtility.HtmlDecode(sp_caption_left);
                            work_budget.CaptionCenterSP = HttpUtility.HtmlDecode(sp_caption_center);
                            work_budget.CaptionRightSP = HttpUtility.HtmlDecode(sp_caption_right);

                            // Dates are optional: an empty value leaves RegistDate at the
                            // TokusyuEntity default, while a non-empty value that
                            // DateTime.TryParse rejects under the current culture marks the row as
                            // bad.
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                // The NullDate start value is overwritten by TryParse whether or
                                // not parsing succeeds, so it only fixes the variable's type.
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out work_val))
                                    work_budget.RegistDate = work_val;
                                else
                                    sb.Append("regist_dateエラー[" + regist_date + "]\r\n");
                            }

                            // Same rule as regist_date: empty is accepted, unparseable text
                            // rejects the row.
                            if (!string.IsNullOrEmpty(update_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out work_val))
                                    work_budget.UpdateDate = work_val;
                                else
                                    sb.Append("update_dateエラー[" + update_date + "]\r\n");
                            }

                            // A non-empty sb means at least one error. The key values are appended
                            // so the log names the dropped row, e.g.
                            // "ShopID[12a]SubContentID[s1]TemplateID[3]データをスキップします".
                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id +
                                    "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                                fetch_data.Add(work_budget);
                        }
                    }
                }

            }

            // Also reached when the very first page already answers 1011, because isSuccess is set
            // only after a page is parsed; the log then shows 1011 as the reply.
            if (!isSuccess)
            {
                Log.Output(Log.LogKindError, "全件取得失敗", ret_json);
            }

            // Rows come back in page order, then reply order within each page.
            return fetch_data;
        }

        /// <summary>
        /// 特集データ取得
        /// </summary>
        public static List<TokusyuEntity> SelectTokusyu(long prmShopId)
        {
            // isSuccess becomes true only after a non-empty decrypted reply has been processed,
            // which also ends the retry loop.
            var isSuccess = false;
            var ret_json = "";
            var ins_json = "";
            var fetch_data = new List<TokusyuEntity>();

            // Up to five attempts: exceptions and empty decrypted replies both lead to another
            // try, while any non-empty reply ends the loop whatever rows it held.
            for (int i = 0; i < 5; i++)
            {
                // The shop id is sent as a JSON string; prmShopId 42 gives
                // [{"json":{"shop_id":"42"}}], which is encrypted and posted as the form field
                // json.
                ins_json = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\"}}]";

                using (var wc = GetWebClient())
                {
                    // The header is added on each attempt because every attempt uses a new
                    // WebClient.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
					    //push data via POST
					    var data =
                        wc.UploadString(Url + "table:t_tokusyu/mode:select/",
                            "json=" + EncryptJsonString(ins_json));
                        // Decryption runs inside the try, so a failure there counts as a failed
                        // attempt like a network error.
                        ret_json = DecryptJsonString(data);
                    }
                    catch (Exception ex)
                    {
                        ret_json = ex.ToString();
                        // continue skips the parsing below, so exception text is never handed to
                        // the serializer.
                        continue;
                    }
                }

                //受取ったデータ処理
                if (ret_json != "")
                {
                    var serializer = new JavaScriptSerializer();
                    var results = serializer.Deserialize<List<Dictionary<string, object>>>(ret_json);

                    // An empty array is a valid answer: the method returns an empty list, sets
                    // isSuccess and logs nothing.
                    if (results.Count > 0)
                    {
                        foreach (var kvp in results)
                        {
                            // As in FindTokusyu, every listed key must exist and hold a string or
                            // null, otherwise the cast or lookup throws out of the method.
                            var shop_id = (string)kvp["shop_id"];
                            var sub_content_id = (string)kvp["sub_content_id"];
                            var template_id = (string)kvp["template_id"];
                            var template_name = (string)kvp["template_name"];
                            var icon_id = (string)kvp["icon_id"];
                            var catchcopy = (string)kvp["catchcopy"];
                            var main_image = (string)kvp["main_image"];
                            var pr = (string)kvp["pr"];
                            var sp_image_left = (string)kvp["sp_image_left"];
                            var sp_image_center = (string)kvp["sp_image_center"];
                            var sp_image_right = (string)kvp["sp_image_right"];
                            var sp_caption_left = (string)kvp["sp_caption_left"];
                            var sp_caption_center = (string)kvp["sp_caption_center"];
                            var sp_caption_right = (string)kvp["sp_caption_right"];
                            var regist_date = (string)kvp["regist_date"];
                            var update_date = (string)kvp["update_date"];

                            var sb = new StringBuilder();
                            var work_budget = new TokusyuEntity();

                            // Validation matches FindTokusyu: shop_id and template_id must parse,
                            // sub_content_id must be non-empty, and dates may be empty but must
                            // parse when given; any failure logs the row and leaves it out.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                var work_val = 0L;
                                if (long.TryParse(shop_id, out work_val))
                                    work_budget.ShopID = work_val;
                                else
                                    sb.Append("shop_idエラー[" + shop_id + "]\r\n");
                            }
                            else
                                sb.Append("shop_idが空です\r\n");

                            if (!string.IsNullOrEmpty(sub_content_id))
                                work_budget.SubContentID = sub_content_id;
                            else
                                sb.Append("sub_content_idが空です\r\n");

                            if (!string.IsNullOrEmpty(template_id))
                            {
                                var work_val = 0;
                                if (int.TryParse(template_id, out work_val))
                                    work_budget.TemplateID = work_val;
                                else
                                    sb.Append("template_idエラー[" + template_id + "]\r\n");
                            }
                            else
                                sb.Append("template_idが空です\r\n");

                            work_budget.TemplateName = template_name;
                            work_budget.IconID = icon_id;
                            // Trim applies to the decoded catch copy only; the other decoded
                            // fields keep their surrounding spaces.
                            work_budget.CatchCopy = HttpUtility.HtmlDecode(catchcopy).Trim();
                            work_budget.MainImage = main_image;
                            work_budget.PR = HttpUtility.HtmlDecode(pr);
                            work_budget.ImageLeftSP = sp_image_left;
                            work_budget.ImageCenterSP = sp_image_center;
                            work_budget.ImageRightSP = sp_image_right;
                            work_budget.CaptionLeftSP = HttpUtility.HtmlDecode(sp_caption_left);
                            work_budget.CaptionCenterSP = HttpUtility.HtmlDecode(sp_caption_center);
                            work_budget.CaptionRightSP = HttpUtility.HtmlDecode(sp_caption_right);

                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out work_val))
                                    work_budget.RegistDate = work_val;
                                else
                                    sb.Append("regist_dateエラー[" + regist_date + "]\r\n");
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out work_val))
                                    work_budget.UpdateDate = work_val;
                                else
                                    sb.Append("update_dateエラー[" + update_date + "]\r\n");
                            }

                            // Rejected rows are logged one at a time here; valid rows keep their
                            // reply order in fetch_data.
                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id +
                                    "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                                fetch_data.Add(work_budget);
                        }
                    }

                    // Reached after any non-empty reply, even when every row was rejected, so in
                    // that case only the per-row entries appear and no 取得失敗 entry is written.
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // Written only after five failed attempts; it shows the request JSON before
                // encryption and the last reply or exception text.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + ins_json +
                    "\r\nResponse:\r\n" + ret_json);
            }

            // An empty list is returned both on failure and on an empty result, so callers cannot
            // tell the two apart from the return value.
            return fetch_data;
        }

        /// <summary>
        /// 特集データ取得
        /// </summary>
        public static TokusyuEntity SelectTokusyu(long prmShopId, string prmSubContentId,
            int prmTemplateId)
        {
            // isSuccess follows the same rule as the list overload: true once a non-empty reply
            // has been processed.
            var isSuccess = false;
            var ret_json = "";
            var ins_json = "";
            // fetch_data starts as a new TokusyuEntity, so the method never returns null; callers
            // get this default object when no valid row came back.
            var fetch_data = new TokusyuEntity();

            for (int i = 0; i < 5; i++)
            {
                // All three keys are sent as JSON strings; 42, "a1" and 3 give
                // [{"json":{"shop_id":"42","sub_content_id":"a1","template_id":"3"}}].
                // prmSubContentId is inserted as given.
                ins_json = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() +
                    "\",\"sub_content_id\":\"" + prmSubContentId + "\",\"template_id\":\"" +
                    prmTemplateId.ToString() + "\"}}]";

                using (var wc = GetWebClient())
                {
                    // Header added per attempt, since each attempt creates its own WebClient.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
					    //push data via POST
					    var data =
                        wc.UploadString(Url + "table:t_tokusyu/mode:select/",
                            "json=" + EncryptJsonString(ins_json));
                        // Decryption failures are caught below and retried like network errors.
                        ret_json = DecryptJsonString(data);
                    }
                    catch (Exception ex)
                    {
                        ret_json = ex.ToString();
                        // continue skips parsing, so exception text is not deserialized.
                        continue;
                    }
                }

                //受取ったデータ処理
                if (ret_json != "")
                {
                    var serializer = new JavaScriptSerializer();
                    // The reply is expected to be a JSON array of row objects even though a single
                    // entity is wanted.
                    var results = serializer.Deserialize<List<Dictionary<string, object>>>(ret_json);

                    if (results.Count > 0)
                    {
                        // Rows are checked in reply order and the first one that passes validation
                        // is returned; invalid rows before it are logged, rows after it are never
                        // looked at.
                        foreach (var kvp in results)
                        {
                            // The same keys as in the list readers must be present and hold
                            // strings or null.
                            var shop_id = (string)kvp["shop_id"];
                            var sub_content_id = (string)kvp["sub_content_id"];
                            var template_id = (string)kvp["template_id"];
                            var template_name = (string)kvp["template_name"];
                            var icon_id = (string)kvp["icon_id"];
                            var catchcopy = (string)kvp["catchcopy"];
                            var main_image = (string)kvp["main_image"];
                            var pr = (string)kvp["pr"];
                            var sp_image_left = (string)kvp["sp_image_left"];
                            var sp_image_center = (string)kvp["sp_image_center"];
                            var sp_image_right = (string)kvp["sp_image_right"];
                            var sp_caption_left = (string)kvp["sp_caption_left"];
                            var sp_caption_center = (string)kvp["sp_caption_center"];
                            var sp_caption_right = (string)kvp["sp_caption_right"];
                            var regist_date = (string)kvp["regist_date"];
                            var update_date = (string)kvp["update_date"];

                            var sb = new StringBuilder();
                            var work_budget = new TokusyuEntity();

                            // Same checks as the other readers: shop_id as long, sub_content_id
                            // non-empty, template_id as int, optional dates that must parse when
                            // given.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                var work_val = 0L;
                                if (long.TryParse(shop_id, out work_val))
                                    work_budget.ShopID = work_val;
                                else
                                    sb.Append("shop_idエラー[" + shop_id + "]\r\n");
                            }
                            else
                                sb.Append("shop_idが空です\r\n");

                            if (!string.IsNullOrEmpty(sub_content_id))
                                work_budget.SubContentID = sub_content_id;
                            else
                                sb.Append("sub_content_idが空です\r\n");

                            if (!string.IsNullOrEmpty(template_id))
                            {
                                var work_val = 0;
                                if (int.TryParse(template_id, out work_val))
                                    work_budget.TemplateID = work_val;
                                else
                                    sb.Append("template_idエラー[" + template_id + "]\r\n");
                            }
                            else
                                sb.Append("template_idが空です\r\n");

                            work_budget.TemplateName = template_name;
                            work_budget.IconID = icon_id;
                            // Catch copy is decoded and trimmed; captions and PR are only decoded.
                            work_budget.CatchCopy = HttpUtility.HtmlDecode(catchcopy).Trim();
                            work_budget.MainImage = main_image;
                            work_budget.PR = HttpUtility.HtmlDecode(pr);
                            work_budget.ImageLeftSP = sp_image_left;
                            work_budget.ImageCenterSP = sp_image_center;
                            work_budget.ImageRightSP = sp_image_right;
                            work_budget.CaptionLeftSP = HttpUtility.HtmlDecode(sp_caption_left);
                            work_budget.CaptionCenterSP = HttpUtility.HtmlDecode(sp_caption_center);
                            work_budget.CaptionRightSP = HttpUtility.HtmlDecode(sp_caption_right);

                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out work_val))
                                    work_budget.RegistDate = work_val;
                                else
                                    sb.Append("regist_dateエラー[" + regist_date + "]\r\n");
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out work_val))
                                    work_budget.UpdateDate = work_val;
                                else
                                    sb.Append("update_dateエラー[" + update_date + "]\r\n");
                            }

                            // An invalid row is logged with its key values and the loop moves on
                            // to the next row.
                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id +
                                    "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                            {
                                // break leaves only the foreach; the retry loop is ended by the
                                // break after isSuccess below.
                                fetch_data = work_budget;
                                break;
                            }
                        }
                    }

                    // A reply containing no valid row still counts as success, so the default
                    // entity is returned without a 取得失敗 entry.
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // Logged after five failed attempts with the unencrypted request and the last
                // reply or exception text.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + ins_json +
                    "\r\nResponse:\r\n" + ret_json);
            }

            // Either the first valid row or the default entity created at the start.
            return fetch_data;
        }

        /// <summary>
        /// 特集データ挿入
        /// </summary>
        public static void InsertTokusyu(TokusyuEntity prmTokusyu)
        {
            // isSuccess becomes true only when the server answers exactly "0".
            var isSuccess = false;
            var ret_json = "";
            var ins_json = "";

            // Each attempt rebuilds the JSON from the same prmTokusyu, so every retry sends the
            // same body.
            for (int i = 0; i < 5; i++)
            {
                // DataContractJsonSerializer maps the entity by its data-contract members, unlike
                // the Json.NET serializer used in SelectMultiTokusyu.
                DataContractJsonSerializer Serializer =
                    new DataContractJsonSerializer(typeof(TokusyuEntity));

                using (MemoryStream stream = new MemoryStream())
                {
                    // The stream holds UTF-8 bytes, which are decoded back into a string on the
                    // next line.
                    Serializer.WriteObject(stream, prmTokusyu);
                    ins_json = Encoding.UTF8.GetString(stream.ToArray());
                }
                
                // DataContractJsonSerializer writes DateTime values in its /Date(...)/ form; the
                // whole text is passed through ConvertDateFormat before wrapping.
                ins_json = ConvertDateFormat(ins_json);
                
                // The serialized entity becomes the json value of a one-element array,
                // [{"json":{...}}], matching the shape used by the select requests.
                ins_json = "[{\"json\":" + ins_json + "}]";

                using (var wc = GetWebClient())
                {
                    // Header added per attempt because each attempt uses a new WebClient.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        //push data via POST
                        ret_json =
                        wc.UploadString(Url + "table:t_tokusyu/mode:insert/",
                            "json=" + EncryptJsonString(ins_json));
                    }
                    catch (Exception ex)
                    {
                        // Exception text is kept for the log and the next attempt starts
                        // immediately.
                        ret_json = ex.ToString();
                        continue;
                    }
                }

                // The reply is compared raw, without decryption; any answer other than "0",
                // including an empty string, counts as a failure and triggers another attempt.
                if (ret_json == "0")
                {
                    isSuccess = true;
                    break;
                }
            }

            // The method returns nothing, so this log entry is the only record of a failed insert;
            // it holds the unencrypted request and the last reply.
            if (!isSuccess)
            {
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + ins_json +
                    "\r\nResponse:\r\n" + ret_json);
            }
        }

        /// <summary>
        /// 指定した特集データ群を取得
        /// </summary>
        public static List<TokusyuEntity> SelectMultiTokusyu(
            List<TemplateRequestData> prmTemplateRequestData)
        {
            // isSuccess is set once a non-empty decrypted reply has been deserialized.
            var isSuccess = false;
            var ret_json = "";
            var ins_json = "";
            // Returned empty when all five attempts fail.
            var fetch_data = new List<TokusyuEntity>();

            for (int i = 0; i < 5; i++)
            {
                // Json.NET serializes the request list as the json value, so an empty list sends
                // [{"json":[]}]; the same text is rebuilt on every attempt.
                ins_json = "[{\"json\":" +
                    JsonConvert.SerializeObject(prmTemplateRequestData) + "}]";

                using (var wc = GetWebClient())
                {
                    // Header added per attempt, since the WebClient is new each time.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        var data =
                        wc.UploadString(Url + "table:t_tokusyu/mode:select_multi/",
                            "json=" + EncryptJsonString(ins_json));
                        // Decryption runs inside the try, so its failures are retried like network
                        // errors.
                        ret_json = DecryptJsonString(data);

                    }
                    catch (Exception ex)
                    {
                        // continue skips deserialization, so exception text never reaches
                        // Json.NET.
                        ret_json = ex.ToString();
                        continue;
                    }
                }

                //受取ったデータ処理
                if (ret_json != "")
                {
                    // The decrypted reply passes through ConvertSafeJsonString and is then mapped
                    // onto TokusyuEntity by Json.NET. No per-row validation or skipping happens
                    // here, unlike the dictionary-based readers.
                    fetch_data = JsonConvert.DeserializeObject<List<TokusyuEntity>>(
                        ConvertSafeJsonString(ret_json));

                    // The lambda changes each entity in place and returns the same object; ToList
                    // builds the list that replaces fetch_data.
                    fetch_data = fetch_data.Select(elem =>
                    {
                        //以下はBENLEE側でもやってほしいが・・・
                        elem.TemplateName = HttpUtility.HtmlDecode(elem.TemplateName);
                        // Catch copy is trimmed after decoding, as in the other readers;
                        // TemplateName and BoxName are decoded here, whereas the dictionary
                        // readers store TemplateName as received.
                        elem.CatchCopy = HttpUtility.HtmlDecode(elem.CatchCopy).Trim();
                        elem.PR = HttpUtility.HtmlDecode(elem.PR);
                        elem.CaptionLeftSP = HttpUtility.HtmlDecode(elem.CaptionLeftSP);
                        elem.CaptionCenterSP = HttpUtility.HtmlDecode(elem.CaptionCenterSP);
                        elem.CaptionRightSP = HttpUtility.HtmlDecode(elem.CaptionRightSP);
                        elem.BoxName = HttpUtility.HtmlDecode(elem.BoxName);

                        return elem;

                    }).ToList();

                    // Any non-empty reply ends the retries, even one that maps to an empty list.
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // The log title names the table, which sets these entries apart from the 取得失敗
                // entries of SelectTokusyu.
                Log.Output(Log.LogKindError, "取得失敗(t_tokusyu)",
                            "json:\r\n" + ins_json +
                            "\r\nResponse:\r\n" + ret_json);
            }

            // Decoded entities in reply order, or an empty list after failure.
            return fetch_data;
        }

        /// <summary>
        /// 特集データ修正
        /// </summary>
        public static void UpdateTokusyu(TokusyuEntity prmTokusyu)
        {
            // isSuccess becomes true only on a raw "0" reply.
            var isSuccess = false;
            var ret_json = "";
            var ins_json = "";

            for (int i = 0; i < 5; i++)
            {
                // Serializer and JSON are rebuilt on each attempt from the same entity, so retries
                // send identical bodies.
                DataContractJsonSerializer Serializer =
                    new DataContractJsonSerializer(typeof(TokusyuEntity));

                using (MemoryStream stream = new MemoryStream())
                {
                    Serializer.WriteObject(stream, prmTokusyu);
                    // UTF-8 bytes from the stream are decoded back into the JSON string.
                    ins_json = Encoding.UTF8.GetString(stream.ToArray());
                }

                // After date conversion, the body is placed next to a key object taken from the
                // same entity; ShopID 42, SubContentID "a1" and TemplateID 3 give
                // [{"key":{"shop_id":"42","sub_content_id":"a1","template_id":"3"},"json":{...}}].
                ins_json = ConvertDateFormat(ins_json);

                //以下の指定はサンプルにあったピッタシにした
                ins_json = "[{" +
                    "\"key\":{" +
                    "\"shop_id\":\"" + prmTokusyu.ShopID.ToString() + "\"," +
                    "\"sub_content_id\":\"" + prmTokusyu.SubContentID + "\"," +
                    "\"template_id\":\"" + prmTokusyu.TemplateID.ToString() + "\"" +
                    "}," +
                    "\"json\":" + ins_json +
                    "}]";

                using (var wc = GetWebClient())
                {
                    // Header added per attempt, since each attempt creates a new WebClient.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        //push data via POST
                        ret_json =
                        wc.UploadString(Url + "table:t_tokusyu/mode:update/",
                            "json=" + EncryptJsonString(ins_json));

                    }
                    catch (Exception ex)
                    {
                        // Exception text is kept for the log and the loop moves to the next
                        // attempt.
                        ret_json = ex.ToString();
                        continue;
                    }
                }

                // Same raw test as insert: only the exact string "0" ends the retries as success.
                if (ret_json == "0")
                {
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // Update returns nothing, so this entry is the only trace of a failed update; it
                // shows the full request with its key.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + ins_json +
                    "\r\nResponse:\r\n" + ret_json);
            }

        }

        /// <summary>
        /// 特集データ削除
        /// </summary>
        public static bool DeleteTokusyu(long prmShopId)
        {
            // ret serves as both success flag and return value: true only when the server answers
            // "0" within five attempts.
            var ret = false;
            var ret_json = "";
            var ins_json = "";

            for (int i = 0; i < 5; i++)
            {
                // Only shop_id is sent; prmShopId 42 gives [{"json":{"shop_id":"42"}}], with no
                // sub content id or template id in the request.
                ins_json = "[{" +
                    "\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\"}" +
                    "}]";

                using (var wc = GetWebClient())
                {
                    // Header added per attempt because every attempt uses a new WebClient.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        //push data via POST
                        ret_json =
                        wc.UploadString(Url + "table:t_tokusyu/mode:delete/",
                            "json=" + EncryptJsonString(ins_json));

                    }
                    catch (Exception ex)
                    {
                        // Exception text is kept for the log and another attempt follows.
                        ret_json = ex.ToString();
                        continue;
                    }
                }

                // The reply is checked raw, without decryption; anything but "0" is retried.
                if (ret_json == "0")
                {
                    ret = true;
                    break;
                }
            }

            if (!ret)
            {
                // Logged after five attempts with the unencrypted request and the last reply or
                // exception text.
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + ins_json +
                    "\r\nResponse:\r\n" + ret_json);
            }

            // false after five failed attempts, with the failure already logged above.
            return ret;
        }

        #endregion

        #region 最新情報

        /// <summary>
        /// 最新情報データ取得
        /// </summary>
        public static List<SaishinEntity> FindSaishin()
        {
            // Same role as in FindTokusyu: true once a page parses, false again if a later page
            // fails every attempt.
            var isSuccess = false;
            var ret_json = "";
            // Valid rows from all pages; returned even when paging stopped early.
            var fetch_data = new List<SaishinEntity>();

            //★=================================
            var limit = 5000; //★1件取得する数
            // With 5000 rows per page and at most 50 pages, at most 250,000 rows are read, a fifth
            // of the cap used for t_tokusyu.
            var loop_max = 50; //★ループ数最大
            //★=================================

            for (int i = 1; i <= loop_max; i++)
            {
                // is_get records whether any of the five attempts for page i got a reply.
                var is_get = false; //取得できたか
                for (int j = 0; j < 5; j++)
                {
                    // A new WebClient per attempt, disposed by the using block.
                    using (var wc = GetWebClient())
                    {
                        try
                        {
                            //push data via POST
                            ret_json =
                            wc.UploadString(Url + "table:t_saishin/mode:find/limit:" +
                                limit.ToString() + "/page:" + i.ToString() + "/", "json=");
                            // The 1011 marker is compared before decryption and counts as a
                            // successful fetch that ends paging below.
                            if (ret_json == "1011")
                            {
                                is_get = true;
                                break;
                            }
                            // Decryption inside the try means its exceptions are retried like
                            // network errors.
                            ret_json = DecryptJsonString(ret_json);
                            is_get = true;
                            break;

                        }
                        catch (Exception ex)
                        {
                            // Exception text replaces ret_json for the final log; the next attempt
                            // follows immediately.
                            ret_json = ex.ToString();
                        }
                    }
                }

                //5回とも失敗した場合は中断
                if (!is_get)
                {
                    // All five attempts failed: the remaining pages are abandoned but collected
                    // rows are returned.
                    isSuccess = false;
                    break;
                }

                //受取ったデータ処理
                if (ret_json != "")
                {
                    // Paging stops at the first 1011 reply, not at a short page; an empty
                    // decrypted reply skips the page without ending the loop.
                    if (ret_json == "1011") break;

                    var serializer = new JavaScriptSerializer();
                    // The reply must be a JSON array of row objects; other shapes throw out of the
                    // method.
                    var results = serializer.Deserialize<List<Dictionary<string, object>>>(ret_json);

                    // Set when a page parses, even an empty one.
                    isSuccess = true;

                    if (results.Count > 0)
                    {
                        foreach (var kvp in results)
                        {
                            // Every listed key must exist and hold a string or null; a missing key
                            // or a non-string value throws and ends the fetch.
                            var shop_id = (string)kvp["shop_id"];
                            var sub_content_id = (string)kvp["sub_content_id"];
                            var template_id = (string)kvp["template_id"];
                            var template_name = (string)kvp["template_name"];
                            var main_image = (string)kvp["main_image"];
                            var genre_id = (string)kvp["genre_id"];
                            var pr = (string)kvp["pr"];
                            var start_flg = (string)kvp["start_flg"];
                            var start_date = (string)kvp["start_date"];
                            var end_flg = (string)kvp["end_flg"];
                            var end_date = (string)kvp["end_date"];
                            var regist_date = (string)kvp["regist_date"];
                            var update_date = (string)kvp["update_date"];

                            // sb gathers every error in the row so one log entry covers all of
                            // them.
                            var sb = new StringBuilder();
                            var work_budget = new SaishinEntity();

                            // The same three key fields are required as for tokusyu rows: shop_id
                            // as long, sub_content_id non-empty, template_id as int.
                            if (!string.IsNullOrEmpty(shop_id))
                            {
                                var work_val = 0L;
                                if (long.TryParse(shop_id, out work_val))
                                    work_budget.ShopID = work_val;
                                else
                                    sb.Append("shop_idエラー[" + shop_id + "]\r\n");
                            }
                            else
                                sb.Append("shop_idが空です\r\n");

                            if (!string.IsNullOrEmpty(sub_content_id))
                                work_budget.SubContentID = sub_content_id;
                            else
                                sb.Append("sub_content_idが空です\r\n");

                            if (!string.IsNullOrEmpty(template_id))
                            {
                                var work_val = 0;
                                if (int.TryParse(template_id, out work_val))
                                    work_budget.TemplateID = work_val;
                                else
                                    sb.Append("template_idエラー[" + template_id + "]\r\n");
                            }
                            else
                                sb.Append("template_idが空です\r\n");

                            // TemplateName, MainImage and GenreID are stored as received; in this
                            // row type only PR is HTML-decoded.
                            work_budget.TemplateName = template_name;
                            work_budget.MainImage = main_image;
                            work_budget.GenreID = genre_id;
                            work_budget.PR = HttpUtility.HtmlDecode(pr);
                            // StartFlg and EndFlg are copied as text with no check of their value.
                            work_budget.StartFlg = start_flg;

                            // start_date and end_date follow the same date rule as regist_date:
                            // empty keeps the SaishinEntity default, unparseable text marks the
                            // row as bad.
                            if (!string.IsNullOrEmpty(start_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(start_date, out work_val))
                                    work_budget.StartDate = work_val;
                                else
                                    sb.Append("start_dateエラー[" + start_date + "]\r\n");
                            }

                            work_budget.EndFlg = end_flg;

                            if (!string.IsNullOrEmpty(end_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(end_date, out work_val))
                                    work_budget.EndDate = work_val;
                                else
                                    sb.Append("end_dateエラー[" + end_date + "]\r\n");
                            }

                            // Registration and update dates are optional, but must parse when
                            // present.
                            if (!string.IsNullOrEmpty(regist_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(regist_date, out work_val))
                                    work_budget.RegistDate = work_val;
                                else
                                    sb.Append("regist_dateエラー[" + regist_date + "]\r\n");
                            }

                            if (!string.IsNullOrEmpty(update_date))
                            {
                                var work_val = CommonDefine.NullDate;
                                if (DateTime.TryParse(update_date, out work_val))
                                    work_budget.UpdateDate = work_val;
                                else
                                    sb.Append("update_dateエラー[" + update_date + "]\r\n");
                            }

                            // Any recorded error drops the row and logs it with its key values;
                            // otherwise the row is added.
                            if (!string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append("ShopID[" + shop_id + "]SubContentID[" + sub_content_id +
                                    "]TemplateID[" + template_id + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString());
                            }
                            else
                                fetch_data.Add(work_budget);
                        }
                    }
                }

            }

            // Also written when the first page already answers 1011, because isSuccess is only set
            // after a page parses.
            if (!isSuccess)
            {
                Log.Output(Log.LogKindError, "全件取得失敗", ret_json);
            }

            // Rows in page order, possibly partial when paging stopped on a failed page.
            return fetch_data;
        }

        #endregion

    }
}

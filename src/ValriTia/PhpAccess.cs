/*
 * Reads and writes two customer tables, m_customer and m_used_customer, through HTTP POST calls to
 * a remote PHP API. Every request gets a client from GetWebClient that already carries the Basic
 * Authorization header, is sent with WebClient.UploadString, and is tried up to five times.
 * Lookups pass the reply through DecryptJsonString, parse it with JavaScriptSerializer into rows
 * of string values, and map each row onto an entity; a row with any invalid field is logged and
 * left out. Writes serialize the entity with DataContractJsonSerializer, pass it through
 * ConvertDateFormat and EncryptJsonString, and count only the exact reply "0" as success. Request
 * failures that outlast the retries are written through Log.Output and reach callers only as an
 * empty result or false.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Net;
using System.Web.Script.Serialization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

namespace ValriTia
{
    /// <summary>
    /// phpアクセスクラス
    /// </summary>
    public static partial class PhpAccess
    {
        //ベースUrl
        private static readonly string UrlRoot = System.Configuration.ConfigurationManager.AppSettings["PhpUrlRoot"] ?? @"https://cp.service.example/";

        //アクセスURL
        private static readonly string Url = UrlRoot + @"blapi/";

        //画像URLベース
        public const string ImgUrlBase = @"https://cp.service.example/";
        //ベーシック認証ID
        private const string BasicAuthId = "YOUR_BASIC_AUTH_ID";

        //ベーシック認証パスワード
        private const string BasicAuthPass = @"YOUR_BASIC_AUTH_PASSWORD";

        //ベーシック認証文字列
        public const string BasicAuthString = @"YOUR_BASIC_AUTH_STRING";

        /// <summary>
        /// WEB通信クライアントの取得
        /// </summary>
        /// <returns></returns>
        private static WebClient GetWebClient()
        {
            //WebReqestを作成
            WebClient wc = new WebClient();
            //Basic認証の情報をHTTPヘッダに付加
            wc.Headers.Add("Authorization", "Basic " + BasicAuthString);

            // The client comes back already carrying the Basic Authorization header built from
            // BasicAuthString, so no request below has to set up authentication itself. Callers
            // wrap it in a using block and ask for a new one on every retry, so any header they
            // add, such as Content-Type, lasts for that one attempt only.
            return wc;
        }

        #region 得意先マスタ
        /// <summary>
        /// 得意先マスタ検索
        /// </summary>
        /// <returns>検索結果</returns>
        public static List<CustomerMasterEntity> FindCustomerMaster()
        {
            // Set to true once any page has been parsed, and forced back to false if a later page
            // uses up its retries. It only decides whether the closing 全件取得失敗 entry is logged; the
            // rows collected so far are returned either way.
            bool isSuccess = false;

            //レスポンス
            string response = "";

            //返却値
            List<CustomerMasterEntity> retList = new List<CustomerMasterEntity>();

            //ページ数でループ
            for (int page = 1; page <= 10; page++)
            {
                //取得できたか
                bool isGet = false;

                //5回試行
                for (int retryCount = 0; retryCount < 5; retryCount++)
                {
                    // A new client is created for each attempt and disposed when the using block
                    // ends, whether the attempt breaks out, continues or throws.
                    using (WebClient wc = GetWebClient())
                    {
                        try
                        {
                            // The find request posts an empty json= field and puts the page size
                            // and page number in the path instead. For page 3 the address ends in
                            // table:m_customer/mode:find/limit:1000/page:3/, so the ten pages of
                            // the outer loop ask for at most 10,000 customers.
                            response = wc.UploadString(Url + @"table:m_customer/mode:find/limit:1000/page:" + page.ToString() + @"/", "json=");

                            // This marker is checked on the raw reply, before DecryptJsonString
                            // runs. It counts as a successful fetch that simply has no rows.
                            if (response == "1011")   //該当データなし
                            {
                                // Leaving the retry loop with isGet set keeps the raw "1011" in
                                // response, and the check after the retry loop uses that value to
                                // stop paging.
                                isGet = true;
                                break;
                            }

                            //データ復号化
                            response = DecryptJsonString(response);

                            // A page counts as fetched only when both the upload and
                            // DecryptJsonString finish without throwing. An exception from either
                            // one lands in the catch and uses up one of the five attempts.
                            isGet = true;
                            break;
                        }
                        catch (Exception e)
                        {
                            // The exception text replaces the response. If every attempt fails,
                            // the closing failure log then shows the last error instead of an
                            // empty string.
                            response = e.ToString();
                            continue;
                        }
                    }
                }

                //5回とも失敗した場合は中断
                if (!isGet)
                {
                    // A page that fails five times in a row ends the whole scan and no later page
                    // is tried. isSuccess is cleared even when earlier pages loaded, so the error
                    // gets logged while the rows already gathered are still returned.
                    isSuccess = false;
                    break;
                }

                //レスポンスがある場合
                if (response != "")
                {
                    // Here "1011" means the server had no rows for this page, and paging stops.
                    // Example: if page 1 answers "1011", isSuccess stays false, 全件取得失敗 is logged
                    // with "1011", and an empty list comes back. If page 4 answers it, the rows of
                    // pages 1 to 3 stand and nothing is logged.
                    if (response == "1011")   //該当データなし
                    {
                        break;
                    }

                    // The decrypted text must be a JSON array of objects. JavaScriptSerializer
                    // throws on anything else, and this method does not catch that exception.
                    JavaScriptSerializer sr = new JavaScriptSerializer();
                    List<Dictionary<string, object>> res = sr.Deserialize<List<Dictionary<string, object>>>(response);

                    //処理済み
                    isSuccess = true;

                    // An empty array still marks the scan as processed. Paging then goes on to the
                    // next page number rather than stopping.
                    if (res.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in res)
                        {
                            // Every column is read with a direct string cast. A key missing from
                            // the reply throws KeyNotFoundException, a JSON null becomes a null
                            // string, and a JSON number or boolean throws InvalidCastException.
                            // None of these is caught in this method.
                            string rowBelmeniaID = (string)row["belmenia_id"];
                            string rowBelmeniaPassword = (string)row["belmenia_password"];
                            string rowCustomerName = (string)row["customer_name"];
                            string rowShopNum = (string)row["shop_num"];
                            string rowOrderDate = (string)row["order_date"];
                            string rowChangeShopNum = (string)row["change_shop_num"];
                            string rowCustomerTantouName = (string)row["customer_tantou_name"];
                            string rowCustomerAddress = (string)row["customer_address"];
                            string rowCustomerTel = (string)row["customer_tel"];
                            string rowCustomerMail = (string)row["customer_mail"];
                            string rowEigyoTantouName = (string)row["eigyo_tantou_name"];
                            string rowDairitenName = (string)row["dairiten_name"];
                            string rowDounyuDate = (string)row["dounyu_date"];
                            string rowKakuninDate = (string)row["kakunin_date"];
                            string rowOtameshiEndDate = (string)row["otameshi_end_date"];
                            string rowKakinDate = (string)row["kakin_date"];
                            string rowTouketsuDate = (string)row["touketsu_date"];
                            string rowOchiDate = (string)row["ochi_date"];
                            string rowDeleteDate = (string)row["delete_date"];
                            string rowOchiTantouName = (string)row["ochi_tantou_name"];
                            string rowDeleteTantouName = (string)row["delete_tantou_name"];
                            string rowPrefId = (string)row["pref_id"];
                            string rowEigyoStatus = (string)row["eigyo_status"];
                            string rowJyuchuId = (string)row["jyuchu_id"];
                            string rowNextEndDate = (string)row["next_end_date"];
                            string rowHoujinName = (string)row["houjin_name"];
                            string rowRenrakuTimeStart = (string)row["renraku_time_start"];
                            string rowRenrakuTimeEnd = (string)row["renraku_time_end"];
                            string rowSyoukaiCode = (string)row["syoukai_code"];
                            string rowOemCode = (string)row["oem_code"];
                            string rowCsvCode = (string)row["csv_code"];
                            string rowRegistDate = (string)row["regist_date"];
                            string rowUpdateDate = (string)row["update_date"];

                            // Each problem found below adds one line to this builder. A non-empty
                            // builder at the end means the row is logged and left out of the
                            // result.
                            StringBuilder sb = new StringBuilder();

                            CustomerMasterEntity ce = new CustomerMasterEntity();

                            // belmenia_id is the one column that must be present. Without it the
                            // entity is still filled in, but the error check at the end drops it.
                            if (!String.IsNullOrEmpty(rowBelmeniaID))
                            {
                                ce.BelmeniaID = rowBelmeniaID;
                            }
                            else
                            {
                                //ベンリーIDがない場合はエラー
                                sb.Append("belmenia_idが空です\r\n");
                            }

                            // Free-text columns are copied as they arrive, null included, with no
                            // validation.
                            ce.BelmeniaPassword = rowBelmeniaPassword;
                            ce.CustomerName = rowCustomerName;

                            // An empty shop_num leaves ShopNum at the entity's default. Only a
                            // non-empty value that int.TryParse rejects is an error: "12a", for
                            // instance, adds the line shop_numエラー[12a] and the row is skipped.
                            if (!String.IsNullOrEmpty(rowShopNum))
                            {
                                int hshopNum = 0;
                                if (int.TryParse(rowShopNum, out hshopNum))
                                {
                                    ce.ShopNum = hshopNum;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("shop_numエラー[" + rowShopNum + "]\r\n");
                                }
                            }

                            //注文日
                            if (!String.IsNullOrEmpty(rowOrderDate) && rowOrderDate != CommonDefine.LowDateStr)
                            {
                                // This is the pattern for every dated column up to next_end_date.
                                // A blank value, or one equal to CommonDefine.LowDateStr, is
                                // stored as CommonDefine.NullDate. A value DateTime.TryParse
                                // accepts under the current culture is stored as parsed, and
                                // anything else is recorded as an error.
                                DateTime dtOrderDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowOrderDate, out dtOrderDate))
                                {
                                    ce.OrderDate = dtOrderDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("order_dateエラー[" + rowOrderDate + "]\r\n");
                                }
                            }
                            else
                            {
                                // Blank and LowDateStr values both become CommonDefine.NullDate,
                                // so callers see one marker for a missing date whichever form the
                                // server sent.
                                ce.OrderDate = CommonDefine.NullDate;
                            }

                            //変更先店舗コード
                            if (!String.IsNullOrEmpty(rowChangeShopNum))
                            {
                                // change_shop_num follows the shop_num rule: a blank value leaves
                                // the default, and a non-integer value is logged as an error.
                                int hChangeShopNum = 0;
                                if (int.TryParse(rowChangeShopNum, out hChangeShopNum))
                                {
                                    ce.ChangeShopNum = hChangeShopNum;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("change_shop_numエラー[" + rowChangeShopNum + "]\r\n");
                                }
                            }

                            // These contact and sales columns are copied unchanged; a null from
                            // the reply stays null on the entity.
                            ce.CustomerTantouName = rowCustomerTantouName;
                            ce.CustomerAddress = rowCustomerAddress;
                            ce.CustomerTel = rowCustomerTel;
                            ce.CustomerMail = rowCustomerMail;
                            ce.EigyoTantouName = rowEigyoTantouName;
                            ce.DairitenName = rowDairitenName;

                            //導入予定日
                            if (!String.IsNullOrEmpty(rowDounyuDate) && rowDounyuDate != CommonDefine.LowDateStr)
                            {
                                // The pre-set NullDate does not survive a failed parse, because
                                // TryParse writes DateTime.MinValue to the out variable on
                                // failure. That value is discarded here anyway, since the failure
                                // branch only logs.
                                DateTime dtDounyuDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowDounyuDate, out dtDounyuDate))
                                {
                                    ce.DounyuDate = dtDounyuDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("dounyu_dateエラー[" + rowDounyuDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.DounyuDate = CommonDefine.NullDate;
                            }

                            //確認日
                            if (!String.IsNullOrEmpty(rowKakuninDate) && rowKakuninDate != CommonDefine.LowDateStr)
                            {
                                // kakunin_date uses the same blank, LowDateStr and parse handling
                                // as order_date.
                                DateTime dtKakuninDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowKakuninDate, out dtKakuninDate))
                                {
                                    ce.KakuninDate = dtKakuninDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("kakunin_dateエラー[" + rowKakuninDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.KakuninDate = CommonDefine.NullDate;
                            }

                            //お試し終了日
                            if (!String.IsNullOrEmpty(rowOtameshiEndDate) && rowOtameshiEndDate != CommonDefine.LowDateStr)
                            {
                                // otameshi_end_date is converted the same way; a text that does
                                // not parse adds one error line and makes the whole row be
                                // skipped.
                                DateTime dtOtameshiEndDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowOtameshiEndDate, out dtOtameshiEndDate))
                                {
                                    ce.OtameshiEndDate = dtOtameshiEndDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("otameshi_end_dateエラー[" + rowOtameshiEndDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.OtameshiEndDate = CommonDefine.NullDate;
                            }

                            //課金日
                            if (!String.IsNullOrEmpty(rowKakinDate) && rowKakinDate != CommonDefine.LowDateStr)
                            {
                                // kakin_date follows the same three-way outcome: NullDate, the
                                // parsed date, or an error line.
                                DateTime dtKakinDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowKakinDate, out dtKakinDate))
                                {
                                    ce.KakinDate = dtKakinDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("kakin_dateエラー[" + rowKakinDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.KakinDate = CommonDefine.NullDate;
                            }

                            //凍結日
                            if (!String.IsNullOrEmpty(rowTouketsuDate) && rowTouketsuDate != CommonDefine.LowDateStr)
                            {
                                // touketsu_date is handled like the other dated columns above.
                                DateTime dtTouketsuDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowTouketsuDate, out dtTouketsuDate))
                                {
                                    ce.TouketsuDate = dtTouketsuDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("touketsu_dateエラー[" + rowTouketsuDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.TouketsuDate = CommonDefine.NullDate;
                            }

                            //落日
                            if (!String.IsNullOrEmpty(rowOchiDate) && rowOchiDate != CommonDefine.LowDateStr)
                            {
                                // ochi_date is handled like the other dated columns; its error
                                // line carries the raw text in brackets so the bad value shows in
                                // the log.
                                DateTime dtOchiDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowOchiDate, out dtOchiDate))
                                {
                                    ce.OchiDate = dtOchiDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("ochi_dateエラー[" + rowOchiDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.OchiDate = CommonDefine.NullDate;
                            }

                            //削除日
                            if (!String.IsNullOrEmpty(rowDeleteDate) && rowDeleteDate != CommonDefine.LowDateStr)
                            {
                                // delete_date is handled the same way; a blank or LowDateStr value
                                // yields NullDate rather than an error.
                                DateTime dtDeleteDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowDeleteDate, out dtDeleteDate))
                                {
                                    ce.DeleteDate = dtDeleteDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("delete_dateエラー[" + rowDeleteDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.DeleteDate = CommonDefine.NullDate;
                            }

                            // These columns are kept as the raw strings the server sent; PrefId,
                            // EigyoStatus and JyuchuId are not parsed into numbers.
                            ce.OchiTantouName = rowOchiTantouName;
                            ce.DeleteTantouName = rowDeleteTantouName;
                            ce.PrefId = rowPrefId;
                            ce.EigyoStatus = rowEigyoStatus;
                            ce.JyuchuId = rowJyuchuId;

                            //次回終了日
                            if (!String.IsNullOrEmpty(rowNextEndDate) && rowNextEndDate != CommonDefine.LowDateStr)
                            {
                                // next_end_date is the last column that goes through the
                                // LowDateStr check and the NullDate fallback.
                                DateTime dtNextEndDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowNextEndDate, out dtNextEndDate))
                                {
                                    ce.NextEndDate = dtNextEndDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("next_end_dateエラー[" + rowNextEndDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.NextEndDate = CommonDefine.NullDate;
                            }

                            // The contact time range is kept as text; RenrakuTimeStart and
                            // RenrakuTimeEnd are not parsed or compared.
                            ce.HoujinName = rowHoujinName;
                            ce.RenrakuTimeStart = rowRenrakuTimeStart;
                            ce.RenrakuTimeEnd = rowRenrakuTimeEnd;
                            ce.SyoukaiCode = rowSyoukaiCode;
                            ce.OemCode = rowOemCode;
                            ce.CsvCode = rowCsvCode;

                            // regist_date and update_date follow a different rule. There is no
                            // LowDateStr check and no NullDate fallback, so a blank value leaves
                            // the property at the entity's default, and a value equal to
                            // LowDateStr goes through TryParse like any other string.
                            if (!String.IsNullOrEmpty(rowRegistDate))
                            {
                                DateTime dtRegistDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowRegistDate, out dtRegistDate))
                                {
                                    ce.RegistDate = dtRegistDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("regist_dateエラー[" + rowRegistDate + "]\r\n");
                                }
                            }

                            // update_date uses the same rule as regist_date: skipped when blank,
                            // an error when it does not parse.
                            if (!String.IsNullOrEmpty(rowUpdateDate))
                            {
                                DateTime dtUpDateDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowUpdateDate, out dtUpDateDate))
                                {
                                    ce.UpdateDate = dtUpDateDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("update_dateエラー[" + rowUpdateDate + "]\r\n");
                                }
                            }

                            //エラーログ
                            if (!String.IsNullOrEmpty(sb.ToString()))
                            {
                                // The closing line names the belmenia_id, which may be empty or
                                // null, so the log entry shows which row was dropped. The row
                                // never reaches retList.
                                sb.Append("BelmeniaID[" + rowBelmeniaID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString(), false);
                            }
                            else
                            {
                                // Only rows with no recorded problem are added, in the order the
                                // server returned them, page after page.
                                retList.Add(ce);
                            }
                        }
                    }
                }
            }

            //最終的に処理済みでない場合
            if (!isSuccess)
            {
                // response holds whatever the last step left there: the exception text after five
                // failed attempts, or "1011" when the very first page was empty.
                Log.Output(Log.LogKindError, "全件取得失敗", response, false);
            }

            // The list may be partial or empty, and nothing in it shows whether the scan finished;
            // that is only visible in the log.
            return retList;
        }

        /// <summary>
        /// 得意先マスタ取得
        /// </summary>
        /// <param name="prmBelmeniaId">ベンリーID</param>
        /// <returns>該当データ</returns>
        public static CustomerMasterEntity SelectCustomerMaster(string prmBelmeniaId)
        {
            // Set only after a reply has been parsed, even when that reply held no row that passed
            // validation.
            bool isSuccess = false;

            //レスポンス
            string response = "";

            //送信jsonデータ
            string sendData = "";

            //返却値
            CustomerMasterEntity retEntity = new CustomerMasterEntity();

            //5回試行
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                //送信jsonデータを生成
                sendData = @"[{""json"":{""belmenia_id"":""" + prmBelmeniaId + @"""}}]";

                // The id is placed into the JSON text by string concatenation. For an id of ABC
                // the payload is [{"json":{"belmenia_id":"ABC"}}], which is then encrypted and
                // sent as the value of the json form field.
                using (WebClient wc = GetWebClient())
                {
                    // The body is a form field, so the request is labelled
                    // application/x-www-form-urlencoded. The header lives on this attempt's client
                    // only.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    try
                    {
                        // This address is built from UrlRoot directly and gives the same blapi/
                        // prefix as Url. The upload and DecryptJsonString both run inside the try,
                        // so a failure in either one costs one attempt.
                        response = wc.UploadString(UrlRoot + @"blapi/table:m_customer/mode:select/", "json=" + EncryptJsonString(sendData));

                        //データ復号化
                        response = DecryptJsonString(response);
                    }
                    catch (Exception e)
                    {
                        // The exception text is kept for the failure log, and the loop moves on to
                        // the next attempt.
                        response = e.ToString();
                        continue;
                    }
                }

                //レスポンスがある場合
                if (response != "")
                {
                    // Any non-empty reply ends the retry loop once this block is done, whether or
                    // not it held a usable row. Only an exception or an empty decrypted reply
                    // leads to another attempt.
                    JavaScriptSerializer sr = new JavaScriptSerializer();
                    List<Dictionary<string, object>> res = sr.Deserialize<List<Dictionary<string, object>>>(response);

                    // Rows are mapped under the same rules as in FindCustomerMaster. The first row
                    // that passes every check becomes the result.
                    if (res.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in res)
                        {
                            // The same direct casts apply: a missing key or a non-string JSON
                            // value throws out of the method instead of being logged.
                            string rowBelmeniaID = (string)row["belmenia_id"];
                            string rowBelmeniaPassword = (string)row["belmenia_password"];
                            string rowCustomerName = (string)row["customer_name"];
                            string rowShopNum = (string)row["shop_num"];
                            string rowOrderDate = (string)row["order_date"];
                            string rowChangeShopNum = (string)row["change_shop_num"];
                            string rowCustomerTantouName = (string)row["customer_tantou_name"];
                            string rowCustomerAddress = (string)row["customer_address"];
                            string rowCustomerTel = (string)row["customer_tel"];
                            string rowCustomerMail = (string)row["customer_mail"];
                            string rowEigyoTantouName = (string)row["eigyo_tantou_name"];
                            string rowDairitenName = (string)row["dairiten_name"];
                            string rowDounyuDate = (string)row["dounyu_date"];
                            string rowKakuninDate = (string)row["kakunin_date"];
                            string rowOtameshiEndDate = (string)row["otameshi_end_date"];
                            string rowKakinDate = (string)row["kakin_date"];
                            string rowTouketsuDate = (string)row["touketsu_date"];
                            string rowOchiDate = (string)row["ochi_date"];
                            string rowDeleteDate = (string)row["delete_date"];
                            string rowOchiTantouName = (string)row["ochi_tantou_name"];
                            string rowDeleteTantouName = (string)row["delete_tantou_name"];
                            string rowPrefId = (string)row["pref_id"];
                            string rowEigyoStatus = (string)row["eigyo_status"];
                            string rowJyuchuId = (string)row["jyuchu_id"];
                            string rowNextEndDate = (string)row["next_end_date"];
                            string rowHoujinName = (string)row["houjin_name"];
                            string rowRenrakuTimeStart = (string)row["renraku_time_start"];
                            string rowRenrakuTimeEnd = (string)row["renraku_time_end"];
                            string rowSyoukaiCode = (string)row["syoukai_code"];
                            string rowOemCode = (string)row["oem_code"];
                            string rowCsvCode = (string)row["csv_code"];
                            string rowRegistDate = (string)row["regist_date"];
                            string rowUpdateDate = (string)row["update_date"];

                            // Problems for this row are collected here. A row with any problem is
                            // logged and the next row in the reply is tried.
                            StringBuilder sb = new StringBuilder();

                            CustomerMasterEntity ce = new CustomerMasterEntity();

                            // An empty belmenia_id marks the row invalid, even though the request
                            // asked for a specific id.
                            if (!String.IsNullOrEmpty(rowBelmeniaID))
                            {
                                ce.BelmeniaID = rowBelmeniaID;
                            }
                            else
                            {
                                //ベンリーIDがない場合はエラー
                                sb.Append("belmenia_idが空です\r\n");
                            }

                            ce.BelmeniaPassword = rowBelmeniaPassword;
                            ce.CustomerName = rowCustomerName;

                            // shop_num and change_shop_num below keep the entity default when
                            // blank and record an error when they are not integers.
                            if (!String.IsNullOrEmpty(rowShopNum))
                            {
                                int hshopNum = 0;
                                if (int.TryParse(rowShopNum, out hshopNum))
                                {
                                    ce.ShopNum = hshopNum;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("shop_numエラー[" + rowShopNum + "]\r\n");
                                }
                            }

                            //注文日
                            if (!String.IsNullOrEmpty(rowOrderDate) && rowOrderDate != CommonDefine.LowDateStr)
                            {
                                // The dated columns from order_date to next_end_date map blank or
                                // LowDateStr values to NullDate and record an error for text that
                                // does not parse.
                                DateTime dtOrderDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowOrderDate, out dtOrderDate))
                                {
                                    ce.OrderDate = dtOrderDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("order_dateエラー[" + rowOrderDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.OrderDate = CommonDefine.NullDate;
                            }

                            //変更先店舗コード
                            if (!String.IsNullOrEmpty(rowChangeShopNum))
                            {
                                int hChangeShopNum = 0;
                                if (int.TryParse(rowChangeShopNum, out hChangeShopNum))
                                {
                                    ce.ChangeShopNum = hChangeShopNum;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("change_shop_numエラー[" + rowChangeShopNum + "]\r\n");
                                }
                            }

                            // Contact and sales columns are copied as text without checks.
                            ce.CustomerTantouName = rowCustomerTantouName;
                            ce.CustomerAddress = rowCustomerAddress;
                            ce.CustomerTel = rowCustomerTel;
                            ce.CustomerMail = rowCustomerMail;
                            ce.EigyoTantouName = rowEigyoTantouName;
                            ce.DairitenName = rowDairitenName;

                            //導入予定日
                            if (!String.IsNullOrEmpty(rowDounyuDate) && rowDounyuDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtDounyuDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowDounyuDate, out dtDounyuDate))
                                {
                                    ce.DounyuDate = dtDounyuDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("dounyu_dateエラー[" + rowDounyuDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.DounyuDate = CommonDefine.NullDate;
                            }

                            //確認日
                            if (!String.IsNullOrEmpty(rowKakuninDate) && rowKakuninDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtKakuninDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowKakuninDate, out dtKakuninDate))
                                {
                                    ce.KakuninDate = dtKakuninDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("kakunin_dateエラー[" + rowKakuninDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.KakuninDate = CommonDefine.NullDate;
                            }

                            //お試し終了日
                            if (!String.IsNullOrEmpty(rowOtameshiEndDate) && rowOtameshiEndDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtOtameshiEndDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowOtameshiEndDate, out dtOtameshiEndDate))
                                {
                                    ce.OtameshiEndDate = dtOtameshiEndDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("otameshi_end_dateエラー[" + rowOtameshiEndDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.OtameshiEndDate = CommonDefine.NullDate;
                            }

                            //課金日
                            if (!String.IsNullOrEmpty(rowKakinDate) && rowKakinDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtKakinDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowKakinDate, out dtKakinDate))
                                {
                                    ce.KakinDate = dtKakinDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("kakin_dateエラー[" + rowKakinDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.KakinDate = CommonDefine.NullDate;
                            }

                            //凍結日
                            if (!String.IsNullOrEmpty(rowTouketsuDate) && rowTouketsuDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtTouketsuDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowTouketsuDate, out dtTouketsuDate))
                                {
                                    ce.TouketsuDate = dtTouketsuDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("touketsu_dateエラー[" + rowTouketsuDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.TouketsuDate = CommonDefine.NullDate;
                            }

                            //落日
                            if (!String.IsNullOrEmpty(rowOchiDate) && rowOchiDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtOchiDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowOchiDate, out dtOchiDate))
                                {
                                    ce.OchiDate = dtOchiDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("ochi_dateエラー[" + rowOchiDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.OchiDate = CommonDefine.NullDate;
                            }

                            //削除日
                            if (!String.IsNullOrEmpty(rowDeleteDate) && rowDeleteDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtDeleteDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowDeleteDate, out dtDeleteDate))
                                {
                                    ce.DeleteDate = dtDeleteDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("delete_dateエラー[" + rowDeleteDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.DeleteDate = CommonDefine.NullDate;
                            }

                            // These identifier and status columns are copied as raw strings.
                            ce.OchiTantouName = rowOchiTantouName;
                            ce.DeleteTantouName = rowDeleteTantouName;
                            ce.PrefId = rowPrefId;
                            ce.EigyoStatus = rowEigyoStatus;
                            ce.JyuchuId = rowJyuchuId;

                            //次回終了日
                            if (!String.IsNullOrEmpty(rowNextEndDate) && rowNextEndDate != CommonDefine.LowDateStr)
                            {
                                DateTime dtNextEndDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowNextEndDate, out dtNextEndDate))
                                {
                                    ce.NextEndDate = dtNextEndDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("next_end_dateエラー[" + rowNextEndDate + "]\r\n");
                                }
                            }
                            else
                            {
                                ce.NextEndDate = CommonDefine.NullDate;
                            }

                            ce.HoujinName = rowHoujinName;
                            ce.RenrakuTimeStart = rowRenrakuTimeStart;
                            ce.RenrakuTimeEnd = rowRenrakuTimeEnd;
                            ce.SyoukaiCode = rowSyoukaiCode;
                            ce.OemCode = rowOemCode;
                            ce.CsvCode = rowCsvCode;

                            // As in the list lookup, regist_date and update_date have no
                            // LowDateStr check, and a blank value leaves the entity default in
                            // place.
                            if (!String.IsNullOrEmpty(rowRegistDate))
                            {
                                DateTime dtRegistDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowRegistDate, out dtRegistDate))
                                {
                                    ce.RegistDate = dtRegistDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("regist_dateエラー[" + rowRegistDate + "]\r\n");
                                }
                            }

                            if (!String.IsNullOrEmpty(rowUpdateDate))
                            {
                                DateTime dtUpDateDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowUpdateDate, out dtUpDateDate))
                                {
                                    ce.UpdateDate = dtUpDateDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("update_dateエラー[" + rowUpdateDate + "]\r\n");
                                }
                            }

                            //エラーログ
                            if (!String.IsNullOrEmpty(sb.ToString()))
                            {
                                // The invalid row is logged with its id and skipped; retEntity
                                // keeps whatever it held before.
                                sb.Append("BelmeniaID[" + rowBelmeniaID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString(), false);
                            }
                            else
                            {
                                // This break leaves only the row loop. The retry loop is left by
                                // the unconditional break after isSuccess is set.
                                retEntity = ce;
                                break;
                            }
                        }
                    }

                    //処理済み
                    isSuccess = true;

                    // Reaching this point means a reply was parsed, so no further attempts are
                    // made.
                    break;
                }
            }

            // The log holds the request JSON before encryption, together with the last response,
            // which after five exceptions is the text of the final one.
            if (!isSuccess)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + sendData + "\r\nResponse:\r\n" + response, false);
            }

            // When nothing valid came back, this is the empty entity created at the start, not
            // null, so its fields keep their default values.
            return retEntity;
        }

        /// <summary>
        /// 得意先マスタ更新
        /// </summary>
        /// <param name="prmCustomer">得意先データ</param>
        /// <returns>成功か否か</returns>
        public static bool UpdateCustomerMaster(CustomerMasterEntity prmCustomer)
        {
            // Becomes true only when the server answers with exactly "0".
            bool isSuccess = false;

            //レスポンス
            string response = "";

            //送信jsonデータ
            string sendData = "";

            //5回試行
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                //送信jsonデータを生成
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(CustomerMasterEntity));
                // The entity is serialized again on every attempt. prmCustomer is not changed in
                // this method, so each attempt sends the same payload.
                using (MemoryStream ms = new MemoryStream())
                {
                    // DataContractJsonSerializer writes the data-contract members of the entity.
                    // By default it writes DateTime values in its /Date(...)/ notation, and
                    // ConvertDateFormat rewrites the text before it is sent.
                    ser.WriteObject(ms, prmCustomer);
                    // The bytes are decoded as UTF-8, the encoding this serializer writes by
                    // default.
                    sendData = Encoding.UTF8.GetString(ms.ToArray());
                }

                // ConvertDateFormat works on the bare serialized object, before the envelope below
                // is added around it.
                sendData = ConvertDateFormat(sendData);

                // The object is wrapped as [{"json": ... }], the same envelope that the select and
                // delete payloads build by hand.
                sendData = @"[{""json"":" + sendData + "}]";

                using (WebClient wc = GetWebClient())
                {
                    // The encrypted payload travels as the json form field, hence the
                    // form-urlencoded content type on this attempt's client.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        //更新処理をWebアクセスで実施
                        response = wc.UploadString(Url + @"table:m_customer/mode:update/", "json=" + EncryptJsonString(sendData));
                    }
                    catch (Exception e)
                    {
                        // An exception uses up one attempt, and its text becomes the response
                        // shown in the failure log.
                        response = e.ToString();
                        continue;
                    }
                }

                //レスポンスが0の場合、成功
                if (response == "0")
                {
                    // Any other reply, such as an error code from the server, is not final. The
                    // loop tries again until five attempts are spent, and only the last reply is
                    // logged.
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // The log holds the plain-text payload before encryption, so the values that were
                // sent can be read there.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + sendData + "\r\nResponse:\r\n" + response, false);
            }

            // false means five attempts passed without a "0" reply, and the reason is in the log
            // rather than returned.
            return isSuccess;
        }

        /// <summary>
        /// 得意先マスタ追加
        /// </summary>
        /// <param name="prmCustomer">得意先データ</param>
        /// <returns>成功か否か</returns>
        public static bool InsertCustomerMaster(CustomerMasterEntity prmCustomer)
        {
            // Becomes true only on an exact "0" reply from the insert endpoint.
            bool isSuccess = false;

            //レスポンス
            string response = "";

            //送信jsonデータ
            string sendData = "";

            //5回試行
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                //送信jsonデータを生成
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(CustomerMasterEntity));
                // The payload is built just as in UpdateCustomerMaster; only the mode in the
                // address differs.
                using (MemoryStream ms = new MemoryStream())
                {
                    ser.WriteObject(ms, prmCustomer);
                    sendData = Encoding.UTF8.GetString(ms.ToArray());
                }

                // Date text is rewritten by ConvertDateFormat, and the object is then wrapped in
                // the [{"json": ... }] envelope.
                sendData = ConvertDateFormat(sendData);
                sendData = @"[{""json"":" + sendData + "}]";

                using (WebClient wc = GetWebClient())
                {
                    // Each attempt gets a fresh client, so this header is added once per request.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        //追加処理をWebアクセスで実施
                        response = wc.UploadString(Url + @"table:m_customer/mode:insert/", "json=" + EncryptJsonString(sendData));
                    }
                    catch (Exception e)
                    {
                        // A thrown upload uses up one of the five attempts; its text is kept for
                        // the failure log.
                        response = e.ToString();
                        continue;
                    }
                }

                //レスポンスが0の場合、成功
                if (response == "0")
                {
                    // Only "0" ends the loop early. A non-zero reply leads to another insert
                    // attempt with the same payload.
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // The same 更新失敗 title as the update method is used here. The payload and the last
                // response in the message show what was sent and what came back.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + sendData + "\r\nResponse:\r\n" + response, false);
            }

            // Returns false after five attempts without a "0" reply.
            return isSuccess;
        }

        /// <summary>
        /// 得意先マスタ削除
        /// </summary>
        /// <param name="prmBelmeniaId">ベンリーID</param>
        /// <returns>成功か否か</returns>
        public static bool DeleteCustomerMaster(string prmBelmeniaId)
        {
            // Becomes true only on an exact "0" reply.
            bool isSuccess = false;

            //レスポンス
            string response = "";

            //送信jsonデータ
            string sendData = "";

            //5回試行
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                //送信jsonデータを生成
                sendData = @"[{""json"":{""belmenia_id"":""" + prmBelmeniaId + @"""}}]";

                // The payload is the same hand-built [{"json":{"belmenia_id":...}}] text as in
                // SelectCustomerMaster, with the id put in by concatenation.
                using (WebClient wc = GetWebClient())
                {
                    // The encrypted payload goes out as the json form field, so the
                    // form-urlencoded content type is set on this attempt's client.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        //削除処理をWebアクセスで実施
                        response = wc.UploadString(Url + @"table:m_customer/mode:delete/", "json=" + EncryptJsonString(sendData));
                    }
                    catch (Exception e)
                    {
                        // An exception uses up one attempt, and its text is kept for the failure
                        // log.
                        response = e.ToString();
                        continue;
                    }
                }

                //レスポンスが0の場合、成功
                if (response == "0")
                {
                    // A reply other than "0" is retried until the five attempts are spent.
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // The log holds the id payload before encryption and the last response, under the
                // title 削除失敗.
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + sendData + "\r\nResponse:\r\n" + response, false);
            }

            // Returns false when no attempt got a "0" reply; the details are only in the log.
            return isSuccess;
        }

        #endregion

        #region 削除予定得意先マスタ
        /// <summary>
        /// 削除予定得意先マスタ全件取得
        /// </summary>
        /// <returns>検索結果</returns>
        public static List<UsedCustomerMasterEntity> FindUsedCustomerMaster()
        {
            // Follows the same paging and success rules as FindCustomerMaster: set once a page is
            // parsed, and cleared if a later page uses up its retries.
            bool isSuccess = false;

            //レスポンス
            string response = "";

            //返却値
            List<UsedCustomerMasterEntity> retList = new List<UsedCustomerMasterEntity>();

            //ページ数でループ
            for (int page = 1; page <= 10; page++)
            {
                //取得できたか
                bool isGet = false;

                //5回試行
                for (int retryCount = 0; retryCount < 5; retryCount++)
                {
                    // A new client per attempt, disposed at the end of the using block.
                    using (WebClient wc = GetWebClient())
                    {
                        try
                        {
                            // This table asks for 10,000 rows per page. Page 2, for example,
                            // requests table:m_used_customer/mode:find/limit:10000/page:2/, so the
                            // ten pages cover at most 100,000 rows.
                            response = wc.UploadString(Url + @"table:m_used_customer/mode:find/limit:10000/page:" + page.ToString() + @"/", "json=");

                            // "1011" is tested on the raw reply before decryption and counts as a
                            // successful fetch with no rows.
                            if (response == "1011")   //該当データなし
                            {
                                isGet = true;
                                break;
                            }

                            //データ復号化
                            response = DecryptJsonString(response);

                            // A page counts as fetched only after DecryptJsonString has also
                            // finished without throwing.
                            isGet = true;
                            break;
                        }
                        catch (Exception e)
                        {
                            // The exception text is kept so that the closing failure log shows the
                            // last error.
                            response = e.ToString();
                            continue;
                        }
                    }
                }

                //5回とも失敗した場合は中断
                if (!isGet)
                {
                    // A page that fails five times stops the scan, and the failure is logged even
                    // if earlier pages loaded. The rows gathered so far are still returned.
                    isSuccess = false;
                    break;
                }

                //レスポンスがある場合
                if (response != "")
                {
                    // "1011" ends paging. When the very first page returns it, nothing was
                    // processed and 全件取得失敗 is logged.
                    if (response == "1011")   //該当データなし
                    {
                        break;
                    }

                    // The decrypted text must be a JSON array of objects; a parse error is not
                    // caught here.
                    JavaScriptSerializer sr = new JavaScriptSerializer();
                    List<Dictionary<string, object>> res = sr.Deserialize<List<Dictionary<string, object>>>(response);

                    //処理済み
                    isSuccess = true;

                    // An empty array counts as a processed page, and paging goes on to the next
                    // page number.
                    if (res.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in res)
                        {
                            // Only three columns are read for this table, with the same direct
                            // string casts as for m_customer.
                            string rowBelmeniaID = (string)row["belmenia_id"];
                            string rowRegistDate = (string)row["regist_date"];
                            string rowUpdateDate = (string)row["update_date"];

                            // Problems for this row are collected here. Any entry means the row is
                            // logged and dropped.
                            StringBuilder sb = new StringBuilder();

                            UsedCustomerMasterEntity ce = new UsedCustomerMasterEntity();

                            // A missing belmenia_id is recorded as an error, and the row will be
                            // skipped.
                            if (!String.IsNullOrEmpty(rowBelmeniaID))
                            {
                                ce.BelmeniaID = rowBelmeniaID;
                            }
                            else
                            {
                                //ベンリーIDがない場合はエラー
                                sb.Append("belmenia_idが空です\r\n");
                            }

                            // regist_date has no LowDateStr check and no NullDate fallback. A
                            // blank value leaves the entity default, and text that does not parse
                            // is an error.
                            if (!String.IsNullOrEmpty(rowRegistDate))
                            {
                                DateTime dtRegistDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowRegistDate, out dtRegistDate))
                                {
                                    ce.RegistDate = dtRegistDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("regist_dateエラー[" + rowRegistDate + "]\r\n");
                                }
                            }

                            // update_date uses the same rule as regist_date.
                            if (!String.IsNullOrEmpty(rowUpdateDate))
                            {
                                DateTime dtUpDateDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(rowUpdateDate, out dtUpDateDate))
                                {
                                    ce.UpdateDate = dtUpDateDate;
                                }
                                else
                                {
                                    //変換エラー
                                    sb.Append("update_dateエラー[" + rowUpdateDate + "]\r\n");
                                }
                            }

                            //エラーログ
                            if (!String.IsNullOrEmpty(sb.ToString()))
                            {
                                // The log line names the id, which may be empty, so the dropped
                                // row can be identified.
                                sb.Append("BelmeniaID[" + rowBelmeniaID + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sb.ToString(), false);
                            }
                            else
                            {
                                // Valid rows are appended in server order, page after page.
                                retList.Add(ce);
                            }
                        }
                    }
                }
            }

            //最終的に処理済みでない場合
            if (!isSuccess)
            {
                // response is the last exception text, or "1011" when the first page was already
                // empty.
                Log.Output(Log.LogKindError, "全件取得失敗", response, false);
            }

            // The list may be partial or empty; only the log shows whether the scan finished.
            return retList;
        }

        /// <summary>
        /// 削除予定得意先マスタ追加
        /// </summary>
        /// <param name="prmCustomer">削除予定得意先データ</param>
        /// <returns>成功か否か</returns>
        public static bool InsertUsedCustomerMaster(UsedCustomerMasterEntity prmCustomer)
        {
            // Becomes true only on an exact "0" reply from the insert endpoint.
            bool isSuccess = false;

            //レスポンス
            string response = "";

            //送信jsonデータ
            string sendData = "";

            //5回試行
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                //送信jsonデータを生成
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(UsedCustomerMasterEntity));
                // UsedCustomerMasterEntity is serialized again on every attempt; the argument is
                // not changed here, so every attempt sends the same text.
                using (MemoryStream ms = new MemoryStream())
                {
                    // DataContractJsonSerializer writes the data-contract members of the entity
                    // into the memory stream.
                    ser.WriteObject(ms, prmCustomer);
                    sendData = Encoding.UTF8.GetString(ms.ToArray());
                }

                // ConvertDateFormat rewrites the date text before the envelope is added, the same
                // order used for m_customer writes.
                sendData = ConvertDateFormat(sendData);
                // The result is wrapped as [{"json": ... }], the shape every write in this class
                // sends.
                sendData = @"[{""json"":" + sendData + "}]";

                using (WebClient wc = GetWebClient())
                {
                    // The json form field needs the form-urlencoded content type, set on this
                    // attempt's client only.
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        //追加処理をWebアクセスで実施
                        response = wc.UploadString(Url + @"table:m_used_customer/mode:insert/", "json=" + EncryptJsonString(sendData));
                    }
                    catch (Exception e)
                    {
                        // An exception uses up one attempt, and its text is kept for the failure
                        // log.
                        response = e.ToString();
                        continue;
                    }
                }

                //レスポンスが0の場合、成功
                if (response == "0")
                {
                    // Any reply other than "0" is retried, up to five attempts in all.
                    isSuccess = true;
                    break;
                }
            }

            if (!isSuccess)
            {
                // The log holds the plain-text payload and the last response, under the 更新失敗
                // title.
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + sendData + "\r\nResponse:\r\n" + response, false);
            }

            // Returns false when none of the five attempts got a "0" reply; the reason is only in
            // the log.
            return isSuccess;
        }

        #endregion
    }
}

/*
 * Reads and writes rows of the t_error and m_syoukai tables through a server endpoint, addressed
 * as Url plus table:NAME/mode:ACTION/. Most request bodies are a JSON array holding one object
 * with a json member (UpdateError adds a key member). That array is encrypted by CryptString and
 * URL-encoded into a json= form field, and read answers are decrypted. Every public method makes
 * up to five attempts: an exception or an unexpected answer starts the next one, and after the
 * fifth the last JSON and answer are logged. ConvertDateFormat rewrites dates in outgoing
 * serializer output. ConvertSafeJsonString patches null or zero dates in answers before Json.NET
 * parses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Net;
using System.IO;
using System.Web;

using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Json;

namespace ValriTia
{
    #region PhpAccess

    /// <summary>
    /// PhpAccess
    /// </summary>
    public static partial class PhpAccess
    {
        #region エラー情報取得

        /// <summary>
        /// エラーデータ取得
        /// </summary>
        /// <param name="prmShopId">shop_id</param>
        /// <param name="prmSubContentId">sub_content_id</param>
        /// <param name="prmTemplateId">template_id</param>
        /// <returns>ErrorEntity</returns>
        public static ErrorEntity SelectError(long prmShopId, string prmSubContentId, int prmTemplateId)
        {
            // Becomes true only once a non-empty answer has been parsed; it decides whether the
            // failure log is written.
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";
            // Returned as is when all five attempts fail, when the answer holds no rows, or when
            // every row fails validation, so callers get a fresh ErrorEntity rather than null.
            ErrorEntity retError = new ErrorEntity();

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // All three values are sent as JSON strings; for shop 12, sub content "a" and
                // template 3 the text is
                // [{"json":{"shop_id":"12","sub_content_id":"a","template_id":"3"}}].
                strJsonKey = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\",\"sub_content_id\":\"" + prmSubContentId + "\",\"template_id\":\"" + prmTemplateId.ToString() + "\"}}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    // The try covers both the upload and the decryption. On any exception its text
                    // replaces the answer so the final log shows it, and continue skips parsing
                    // and starts the next attempt.
                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:t_error/mode:select/", "json=" + EncryptJsonString(strJsonKey));
                        strResponse = DecryptJsonString(strResponse);
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                // An empty decrypted answer retries. Any other answer ends the loop after this
                // block, even if no row turns out usable.
                if (strResponse != "")
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    // Parsing sits outside the try, so malformed JSON throws out of the method
                    // instead of starting another attempt.
                    var objHashResult = jsSerializer.Deserialize<List<Dictionary<string, object>>>(strResponse);

                    if (objHashResult.Count > 0)
                    {
                        foreach (var objHash in objHashResult)
                        {
                            // Each field must be present and must be a JSON string or null. A
                            // missing key throws KeyNotFoundException, and a number or other type
                            // throws InvalidCastException.
                            string strShopId = (string)objHash["shop_id"];
                            string strSubContentId = (string)objHash["sub_content_id"];
                            string strTemplateId = (string)objHash["template_id"];
                            string strErrorCode = (string)objHash["error_code"];
                            string strRegistDate = (string)objHash["regist_date"];
                            string strUpdateDate = (string)objHash["update_date"];

                            // Collects one message line per bad field; any text here rejects the
                            // whole row.
                            StringBuilder sbError = new StringBuilder();

                            ErrorEntity clsError = new ErrorEntity();

                            // ShopID
                            if (!String.IsNullOrEmpty(strShopId))
                            {
                                // 変換失敗ならスキップする
                                long lngShopId = 0;
                                // Text that is not a long, or is outside the long range, fails
                                // TryParse. ShopID then keeps its default and the row is rejected.
                                if (long.TryParse(strShopId, out lngShopId))
                                {
                                    clsError.ShopID = lngShopId;
                                }
                                else
                                {
                                    sbError.Append("shop_idエラー[" + strShopId + "]\r\n");
                                }
                            }
                            else { sbError.Append("shop_idが空です\r\n"); }

                            // SubContentID
                            if (!String.IsNullOrEmpty(strSubContentId))
                            {
                                clsError.SubContentID = strSubContentId;
                            }
                            else { sbError.Append("sub_content_idが空です\r\n"); }

                            // TemplateID
                            if (!String.IsNullOrEmpty(strTemplateId))
                            {
                                // 変換失敗ならスキップする
                                int intTemplateID = 0;
                                // An empty template_id adds no message, so that row is accepted
                                // with TemplateID at its default; only text that does not parse
                                // rejects it.
                                if (int.TryParse(strTemplateId, out intTemplateID))
                                {
                                    clsError.TemplateID = intTemplateID;
                                }
                                else { sbError.Append("template_idエラー[" + strTemplateId + "]\r\n"); }
                            }

                            // ErrorCode
                            clsError.ErrorCode = strErrorCode;

                            // RegistDate
                            if (!String.IsNullOrEmpty(strRegistDate))
                            {
                                // 変換失敗ならスキップする
                                DateTime dtmRegistDate = CommonDefine.NullDate;
                                // DateTime.TryParse here follows the current culture. An empty
                                // date stays at the entity default, while one that does not parse
                                // rejects the row.
                                if (DateTime.TryParse(strRegistDate, out dtmRegistDate))
                                {
                                    clsError.RegistDate = dtmRegistDate;
                                }
                                else { sbError.Append("regist_dateエラー[" + strRegistDate + "]\r\n"); }
                            }

                            // UpdateDate
                            if (!String.IsNullOrEmpty(strUpdateDate))
                            {
                                // 変換失敗ならスキップする
                                DateTime dtmUpdateDate = CommonDefine.NullDate;
                                if (DateTime.TryParse(strUpdateDate, out dtmUpdateDate))
                                {
                                    clsError.UpdateDate = dtmUpdateDate;
                                }
                                else { sbError.Append("update_dateエラー[" + strUpdateDate + "]\r\n"); }
                            }

                            // A rejected row is logged with its raw identifiers, and the loop
                            // moves on to the next row.
                            if (!String.IsNullOrEmpty(sbError.ToString()))
                            {
                                sbError.Append("ShopID[" + strShopId + "]SubContentID[" + strSubContentId + "]TemplateID[" + strTemplateId + "]ErrorCode[" + strErrorCode + "]データをスキップします");
                                Log.Output(Log.LogKindError, "データエラー", sbError.ToString());
                                continue;
                            }

                            // The first row that passes every check is returned; any later rows
                            // are ignored.
                            retError = clsError;
                            break;
                        }
                    }

                    // Set even when no row was accepted, so an answer with zero rows or only bad
                    // rows yields the default entity without the 取得失敗 log.
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                // Includes the last key and the last answer, which after an exception is the
                // exception text.
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }

            return retError;
        }


        #endregion エラー情報取得

        #region エラー情報挿入

        /// <summary>
        /// エラーデータ挿入
        /// </summary>
        /// <param name="prmError">エラー情報</param>
        public static void InsertError(ErrorEntity prmError)
        {
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // ErrorEntityをJSONシリアライズ
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ErrorEntity));
                // DataContractJsonSerializer writes UTF-8 bytes, so decoding with UTF8 gives the
                // JSON text; member names follow ErrorEntity's data contract.
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, prmError);
                    strJsonKey = Encoding.UTF8.GetString(stream.ToArray());
                }
                // Must run before wrapping so the serializer's \/Date(...)\/ values reach the
                // server as plain date text or null.
                strJsonKey = ConvertDateFormat(strJsonKey);

                // Gives [{"json":{...}}], the same envelope the select call uses, but holding
                // every serialized member.
                strJsonKey = "[{\"json\":" + strJsonKey + "}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:t_error/mode:insert/", "json=" + EncryptJsonString(strJsonKey));
                    }
                    catch (Exception ex)
                    {
                        // Keeps the exception text as the answer so that, if every attempt fails,
                        // the log shows why.
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                // Only the exact answer 0 counts as success. Any other text, such as a server
                // message, makes another attempt, and after five the last text is logged.
                if (strResponse == "0")
                {
                    blnSuccess = true;
                    break;
                }
            }

            // The method returns nothing, so a failed insert is visible only through this log
            // entry.
            if (!blnSuccess)
            {
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }
        }

        /// <summary>
        /// エラーデータ更新
        /// </summary>
        /// <param name="prmError">エラー情報</param>
        public static void UpdateError(ErrorEntity prmError)
        {
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // ErrorEntityをJSONシリアライズ
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ErrorEntity));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, prmError);
                    strJsonKey = Encoding.UTF8.GetString(stream.ToArray());
                }
                // Runs before the key is prefixed, so only dates in the serialized json member are
                // rewritten.
                strJsonKey = ConvertDateFormat(strJsonKey);

                // The key object identifies the row from prmError's own shop, sub content,
                // template and error code, while json carries all members. For shop 12 the key
                // starts {"shop_id":"12",... Both parts come from the same entity, so the key
                // always matches the json values for those four fields.
                strJsonKey = "[{\"key\":{\"shop_id\":\"" + prmError.ShopID.ToString() + "\",\"sub_content_id\":\"" + prmError.SubContentID + "\",\"template_id\":\"" + prmError.TemplateID.ToString() + "\",\"error_code\":\"" + prmError.ErrorCode + "\"},\"json\":" + strJsonKey + "}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:t_error/mode:update/", "json=" + EncryptJsonString(strJsonKey));
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                // Same success rule as InsertError: only the exact answer 0 stops the retries.
                if (strResponse == "0")
                {
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }
        }

        #endregion エラー情報挿入

        #region エラー情報削除

        /// <summary>
        /// エラーデータ削除
        /// </summary>
        /// <param name="prmShopId">shop_id</param>
        /// <param name="prmSubContentId">sub_content_id</param>
        public static bool DeleteError(long prmShopId, string prmSubContentId)
        {
            // Unlike insert and update, this overload reports the outcome to the caller.
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // Only shop_id and sub_content_id are sent, for example
                // [{"json":{"shop_id":"12","sub_content_id":"a"}}].
                strJsonKey = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\",\"sub_content_id\":\"" + prmSubContentId + "\"}}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:t_error/mode:delete/", "json=" + EncryptJsonString(strJsonKey));
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                if (strResponse == "0")
                {
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }

            // True only if one of the five attempts got exactly 0.
            return blnSuccess;
        }

        /// <summary>
        /// エラーデータ削除
        /// </summary>
        /// <param name="prmShopId">shop_id</param>
        /// <param name="prmSubContentId">sub_content_id</param>
        /// <param name="prmTemplateId">template_id</param>
        public static bool DeleteError(long prmShopId, string prmSubContentId, int prmTemplateId)
        {
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // Adds template_id to the same envelope as the two-argument overload, so the key
                // carries one more field.
                strJsonKey = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\",\"sub_content_id\":\"" + prmSubContentId + "\",\"template_id\":\"" + prmTemplateId.ToString() + "\"}}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:t_error/mode:delete/", "json=" + EncryptJsonString(strJsonKey));
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                if (strResponse == "0")
                {
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }

            return blnSuccess;
        }

        #endregion エラー情報削除

        #region 掲載リミッター情報取得

        /// <summary>
        /// 掲載リミッター情報全件データ取得
        /// </summary>
        /// <returns>SyoukaiMaster List</returns>
        public static List<SyoukaiMasterEntity> FindSyoukaiMaster()
        {
            bool blnSuccess = false;
            string strResponse = "";
            // Stays an empty list when every attempt fails.
            List<SyoukaiMasterEntity> retSyoukaiList = new List<SyoukaiMasterEntity>();

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // No key is sent: the body is json= with an empty value, so nothing is
                    // encrypted.
                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:m_syoukai/mode:find/", "json=");
                        // The decrypted answer replaces the raw one, so an empty decryption result
                        // counts as a failed attempt.
                        strResponse = DecryptJsonString(strResponse);
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                // Null and zero dates are patched first so Json.NET gets dates it can parse; a
                // literal null answer would make the result null rather than an empty list.
                if (strResponse != "")
                {
                    // JSON to C# Entity
                    retSyoukaiList = JsonConvert.DeserializeObject<List<SyoukaiMasterEntity>>(ConvertSafeJsonString(strResponse));

                    // Set only after deserialization returns, so an exception from Json.NET leaves
                    // the method before this flag changes.
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                // Logs only the last answer, since no key was sent.
                Log.Output(Log.LogKindError, "全件取得失敗", strResponse);
            }

            return retSyoukaiList;
        }

        /// <summary>
        /// 掲載リミッター情報取得
        /// </summary>
        /// <param name="prmSyoukaiCode">syoukai_code</param>
        /// <returns>SyoukaiMasterEntity</returns>
        public static SyoukaiMasterEntity SelectSyoukaiMaster(string prmSyoukaiCode)
        {
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";
            // Returned unchanged when all attempts fail or the answer array is empty.
            SyoukaiMasterEntity retSyoukai = new SyoukaiMasterEntity();

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // The code is inserted as a JSON string inside the json member, for example
                // [{"json":{"syoukai_code":"A1"}}].
                strJsonKey = "[{\"json\":{\"syoukai_code\":\"" + prmSyoukaiCode + "\"}}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:m_syoukai/mode:select/", "json=" + EncryptJsonString(strJsonKey));
                        // Decryption is inside the try, so a failure there also counts as a failed
                        // attempt.
                        strResponse = DecryptJsonString(strResponse);
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                if (strResponse != "")
                {
                    // JSON to C# Entity
                    List<SyoukaiMasterEntity> listSyoukai = JsonConvert.DeserializeObject<List<SyoukaiMasterEntity>>(ConvertSafeJsonString(strResponse));

                    // Takes the first element only; an empty array leaves the default entity.
                    foreach (SyoukaiMasterEntity clsSyoukai in listSyoukai)
                    {
                        retSyoukai = clsSyoukai;
                        break;
                    }

                    // Any non-empty answer ends the loop, including one with no rows.
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }

            return retSyoukai;
        }

        #endregion 掲載リミッター情報取得

        #region 掲載リミッター情報挿入

        /// <summary>
        /// 掲載リミッター情報挿入
        /// </summary>
        /// <param name="prmSyoukai">掲載リミッター情報</param>
        public static void InsertSyoukaiMaster(SyoukaiMasterEntity prmSyoukai)
        {
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // Serialized by Json.NET rather than DataContractJsonSerializer, and not passed
                // through ConvertDateFormat, so dates go out in Json.NET's own format.
                strJsonKey = JsonConvert.SerializeObject(prmSyoukai);

                strJsonKey = "[{\"json\":" + strJsonKey + "}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:m_syoukai/mode:insert/", "json=" + EncryptJsonString(strJsonKey));
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                // The exact answer 0 means success; anything else retries, up to five times.
                if (strResponse == "0")
                {
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                // Logs the last wrapped JSON sent together with the last answer.
                Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }
        }

        #endregion 掲載リミッター情報挿入

        #region 掲載リミッター情報更新

        /// <summary>
        /// 掲載リミッター情報更新
        /// </summary>
        /// <param name="prmSyoukai">掲載リミッター情報</param>
        public static void UpdateSyoukaiMaster(SyoukaiMasterEntity prmSyoukai)
        {
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // No separate key member is sent, unlike in UpdateError, so the server receives
                // only the serialized entity.
                strJsonKey = JsonConvert.SerializeObject(prmSyoukai);

                strJsonKey = "[{\"json\":" + strJsonKey + "}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:m_syoukai/mode:update/", "json=" + EncryptJsonString(strJsonKey));
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                // Same rule as the insert: the exact answer 0 ends the loop.
                if (strResponse == "0")
                {
                    blnSuccess = true;
                    break;
                }
            }

            if (!blnSuccess)
            {
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }
        }

        /// <summary>
        /// 掲載リミッター情報削除
        /// </summary>
        /// <param name="prmSyoukaiCode">掲載リミッター情報をキー</param>
        public static void DeleteSyoukaiMaster(string prmSyoukaiCode)
        {
            bool blnSuccess = false;
            string strResponse = "";
            string strJsonKey = "";

            // エラー0になるまで繰り返し（最大5回）
            for (int i = 0; i < 5; i++)
            {
                // Same envelope as SelectSyoukaiMaster, sent to the delete mode.
                strJsonKey = "[{\"json\":{\"syoukai_code\":\"" + prmSyoukaiCode + "\"}}]";

                // WebClient
                using (WebClient wc = GetWebClient())
                {
                    // URLエンコードでパスワード等を送る用
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    try
                    {
                        // URL&パラメータを指定してPHPにJson文字列で送信
                        strResponse = wc.UploadString(Url + "table:m_syoukai/mode:delete/", "json=" + EncryptJsonString(strJsonKey));
                    }
                    catch (Exception ex)
                    {
                        strResponse = ex.ToString();
                        continue;
                    }
                }

                if (strResponse == "0")
                {
                    blnSuccess = true;
                    break;
                }
            }

            // Failure is logged after the fifth attempt; the method itself returns nothing.
            if (!blnSuccess)
            {
                Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + strJsonKey + "\r\nResponse:\r\n" + strResponse);
            }
        }

        #endregion 掲載リミッター情報取得

        #region privateメソッド

        #region 内部向けPHP呼び出し

        /// <summary>
        /// 日付形式を変換
        /// </summary>
        /// <param name="prmJsonText">JSON文字列</param>
        /// <returns>日付形式の変更した文字列</returns>
        /// <remarks>
        /// PHPからのレスポンスの日付型が\/Date(1469205600000+0900)\/のような形式で
        /// javascriptのDate型ならパースできるがそれ以外はパースに失敗するので
        /// もしアプリ側がJSON型で返却するなら日付型が入るフィールドにだけ"(ダブルクォテーション)をつける
        /// </remarks>
        private static string ConvertDateFormat(string prmJsonText)
        {
            // Starts as the input, so text without any \/Date(...)\/ match comes back unchanged.
            string retConvertDateFormatStr = prmJsonText;

            // Matches the escaped \/Date(...)\/ form that the serializer writes inside a quoted
            // string. The non-greedy group stops at the first )\/, so several dates in one text
            // are matched separately.
            Regex regMS = new Regex(@"\\/Date\((?<1>.+?)\)\\/");
            MatchCollection mcJson = regMS.Matches(prmJsonText);
            foreach (Match m in mcJson)
            {
                // Group 1 is the text between the parentheses, such as 3600000+0000.
                string strDate = m.Groups[1].Value;
                string[] time = strDate.Split('+');
                // Only values with exactly one plus sign are rewritten. A value with a minus
                // offset, no offset or extra plus signs keeps its serializer form.
                if (time != null && time.Length == 2)
                {
                    // The offset written in the text is not used: the milliseconds are added to
                    // the epoch and nine hours are always added. So Date(3600000+0000) gives the
                    // epoch plus 1 hour plus 9 hours, that is 10:00:00 on the epoch day.
                    DateTime dt = new DateTime(1970, 1, 1);
                    try
                    {
                        // long.Parse accepts a leading minus, so dates before the epoch give
                        // negative milliseconds and still convert.
                        long ms = long.Parse(time[0]);
                        dt = dt.AddMilliseconds(ms);
                        dt = dt.AddHours(9);
                        // A value that lands exactly on CommonDefine.NullDate is the unset marker
                        // and becomes JSON null instead of a date.
                        if (DateTime.Compare(dt, CommonDefine.NullDate) != 0)
                        {
                            // Only the inner match is replaced, so the surrounding quotes stay and
                            // the field becomes a quoted yyyy-MM-dd HH:mm:ss string. Replace also
                            // changes any identical match elsewhere in the text.
                            retConvertDateFormatStr = retConvertDateFormatStr.Replace(m.ToString(), dt.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
                        }
                        else
                        {
                            // Here the quotes are part of the search, so the result is a bare null
                            // rather than the string "null".
                            retConvertDateFormatStr = retConvertDateFormatStr.Replace("\"" + m.ToString() + "\"", "null");
                        }
                    }
                    catch
                    {
                        // Digits that do not parse as a long, or a result outside the DateTime
                        // range, also turn the quoted value into null.
                        retConvertDateFormatStr = retConvertDateFormatStr.Replace("\"" + m.ToString() + "\"", "null");
                    }
                }
            }

            return retConvertDateFormatStr;
        }

        /// <summary>
        /// WhiteListのJSON文字列を生成
        /// </summary>
        /// <param name="prmWhiteList">WhiteList</param>
        /// <returns>WhiteListのJSON文字列</returns>
        /// <remarks>
        /// WhiteListのJSON文字列を生成
        /// </remarks>
        private static string GetWhiteListJsonText(List<string> prmWhiteList)
        {
            // Empty for a null or empty list, so appending it adds nothing.
            string retGetWhiteListJsonStr = "";
            if (prmWhiteList != null && prmWhiteList.Count > 0)
            {
                retGetWhiteListJsonStr = JsonConvert.SerializeObject(prmWhiteList);
                // The leading comma lets the caller append this after another member inside an
                // object; a list a, b gives ,"whitelist":["a","b"].
                retGetWhiteListJsonStr = ",\"whitelist\":" + retGetWhiteListJsonStr;
            }

            return retGetWhiteListJsonStr;
        }

        #endregion 内部向けPHP呼び出し

        #region JSON処理

        /// <summary>
        /// nullのJSON文字列を日付文字列に変換
        /// </summary>
        /// <param name="prmJsonStr">JSON文字列</param>
        /// <returns>変換したJSON文字列</returns>
        /// <remarks>
        /// WEBAPIのFIND処理の引数としてNULL形式では渡せないため
        /// .NET側でnull形式のJSONで取得したデータをデフォルト値(0001-01-01 00:00:00)で返却する
        /// </remarks>
        private static string ConvertSafeJsonString(string prmJsonStr)
        {
            string retConvertSafeJsonStr = prmJsonStr;
            // Only these four member names are patched; null or zero dates under any other name
            // pass through unchanged.
            List<string> listDateTimeKey = new List<string>() { "start_date", "end_date", "regist_date", "update_date" };

            // The replacement is CommonDefine.NullDate formatted as yyyy-MM-dd HH:mm:ss and put in
            // quotes, so it parses as an ordinary date.
            string strInitDateValue = "\"" + CommonDefine.NullDate.ToString("yyyy-MM-dd HH:mm:ss") + "\"";
            foreach (string strDateTimeKey in listDateTimeKey)
            {
                // Matching is plain text, so the member must be written with no space around the
                // colon, as in "end_date":null.
                retConvertSafeJsonStr = retConvertSafeJsonStr.Replace("\"" + strDateTimeKey + "\":null", "\"" + strDateTimeKey + "\":" + strInitDateValue);
                // The zero-date text is the same as CommonDefine.LowDateStr, which no DateTime can
                // parse because month and day are zero.
                retConvertSafeJsonStr = retConvertSafeJsonStr.Replace("\"" + strDateTimeKey + "\":\"0000-00-00 00:00:00\"", "\"" + strDateTimeKey + "\":" + strInitDateValue);
            }

            return retConvertSafeJsonStr;
        }

        /// <summary>
        /// JSON文字列を暗号化
        /// </summary>
        /// <param name="prmInput">入力文字列</param>
        /// <returns>暗号化後文字列</returns>
        /// <remarks>
        /// WEBAPI用に変換
        /// </remarks>
        private static string EncryptJsonString(string prmInput)
        {
            string retEncryptJsonStr = "";

            // The encrypted text is URL-encoded because it travels as the value of a json= form
            // field, where characters such as + and & would otherwise be altered or split the
            // field.
            retEncryptJsonStr = HttpUtility.UrlEncode(CryptString.EncryptString(prmInput));

            return retEncryptJsonStr;
        }

        /// <summary>
        /// JSON文字列を複合化
        /// </summary>
        /// <param name="prmInput">入力文字列</param>
        /// <returns>複合化後文字列</returns>
        /// <remarks>
        /// WEBAPI用に変換
        /// </remarks>
        private static string DecryptJsonString(string prmInput)
        {
            string retDecryptJsonStr = "";

            // Answers are decrypted as received, with no URL decoding.
            retDecryptJsonStr = CryptString.DecryptString(prmInput);

            return retDecryptJsonStr;
        }

        #endregion JSON処理

        #endregion privateメソッド
    }

    #endregion PhpAccess
}

using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Web;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ValriTia
{
    /// <summary>
    /// このクラスはPHPと密に連携して処理するためのリファレンスです
    /// </summary>
    public static partial class PhpAccess
    {
        #region t_hotpepper_message
        /// <summary>
        /// ホットペッパーのメッセージをテーブルから削除します
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <returns>結果</returns>
        public static bool DeleteHotpepperMessage( long prmShopId )
        {
            // tranFlg turns true only when the server answers exactly "0". It is both the return
            // value and the switch for the error log after the loop.
            bool tranFlg = false;
            string responseString = "";

            // Declared outside the loop so the failure log can show the last payload that was
            // built.
            string jsonString = "";
            // Up to five attempts. An exception and any reply other than "0" both lead to another
            // attempt, so a rejected delete is posted up to five times in all.
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                // Builds [{"json":{"shop_id":"<id>"}}]; for shop 42 this is
                // [{"json":{"shop_id":"42"}}]. shop_id is the only condition sent.
                jsonString = "[";
                jsonString += "{\"json\":{";
                jsonString += "\"shop_id\":\"" + prmShopId.ToString() + "\"";
                jsonString += "}}";
                jsonString += "]";

                // A new WebClient is created and disposed on every attempt, so the Content-Type
                // header has to be added again each time.
                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    // The encrypted text is appended after "json=" with no further encoding in
                    // this method.
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        responseString = webClient.UploadString( Url + "table:t_hotpepper_message/mode:delete/", postString );
                    }
                    catch ( Exception exc )
                    {
                        // The exception text replaces the reply so that, when every attempt fails,
                        // the log shows the last exception. The continue skips the "0" check.
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Only the exact string "0" counts as success. Surrounding whitespace or any other
                // text is treated as a failure and retried.
                if ( responseString == "0" )
                {
                    tranFlg = true;
                    break;
                }
            }

            if ( !tranFlg )
            {
                // The failure is logged, not thrown; the caller sees it only through the false
                // return value.
                Log.Output( Log.LogKindError, "削除失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }

            return tranFlg;
        }
        #endregion

        #region t_update_count
        /// <summary>
        /// 全件取得する
        /// </summary>
        /// <returns>更新回数リスト</returns>
        public static List<UpdateCountEntity> FindUpdateCount()
        {

            // tranFlg is set true when a page is deserialized and reset to false when a page fails
            // all five attempts. It only decides whether the final log entry is written.
            bool tranFlg = false;
            string responseString = "";
            // Filled across pages. Rows from pages read before a failure are still returned, and
            // the list is empty, never null, when nothing is read.
            List<UpdateCountEntity> countList = new List<UpdateCountEntity>();

            // At most five pages of up to 10000 rows are requested, so no more than 5 × 10000 =
            // 50000 rows are read by one call.
            for ( int page = 1; page <= 5; page++ )
            {
                // 取得できたか
                bool getFlg = false;
                // Each page gets its own five attempts. getFlg records whether any attempt
                // finished without an exception.
                for ( int tryCount = 0; tryCount < 5; tryCount++ )
                {
                    using (WebClient webClient = GetWebClient() )
                    {
                        try
                        {
                            // The body is just "json=" with no filter, and no Content-Type header
                            // is added, unlike the filtered requests.
                            responseString = webClient.UploadString( Url + "table:t_update_count/mode:find/limit:10000/page:" + page.ToString() + "/", "json=" );
                            // The raw reply "1011" is checked before decryption and kept as it is,
                            // so the page loop below can stop on it.
                            if ( responseString == "1011" )
                            {
                                getFlg = true;
                                break;
                            }
                            // DecryptJsonString runs inside the try, so an exception from it also
                            // counts as a failed attempt and leads to a retry.
                            responseString = DecryptJsonString( responseString );
                            getFlg = true;
                            break;
                        }
                        catch ( Exception exc )
                        {
                            // The continue moves on to the next attempt for the same page.
                            responseString = exc.ToString();
                            continue;
                        }
                    }
                }

                // 5回とも失敗した場合は中断
                if ( !getFlg )
                {
                    // Paging stops at the first page that failed five times. tranFlg false then
                    // makes the final log entry appear even if earlier pages succeeded.
                    tranFlg = false;
                    break;
                }

                // An empty decrypted reply moves on to the next page without changing tranFlg.
                if ( responseString == "" )
                {
                    continue;
                }

                // "1011" ends paging. If it comes on page 1, tranFlg stays false and the final log
                // entry is written with "1011" as its text.
                if ( responseString == "1011" )
                {
                    break;
                }

                // Deserialization is outside the retry's try, so JSON it cannot read throws out of
                // this method instead of being retried or logged.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                List<Dictionary<string, object>> jsonArray = serializer.Deserialize<List<Dictionary<string, object>>>( responseString );

                tranFlg = true;
                if ( jsonArray.Count > 0 )
                {
                    foreach ( Dictionary<string, object> dictionary in jsonArray )
                    {
                        // Each field is read by indexer and cast to string. A missing key throws
                        // KeyNotFoundException, a JSON null gives null, and a non-string value
                        // such as a bare number throws InvalidCastException.
                        string sShopId = (string)dictionary[ "shop_id" ];
                        string sContentId = (string)dictionary[ "content_id" ];
                        string sUpdateCount = (string)dictionary[ "update_count" ];
                        string sRegistDate = (string)dictionary[ "regist_date" ];
                        string sUpdateDate = (string)dictionary[ "update_date" ];

                        // Collects one line per bad field. Any text in it at the end causes the
                        // whole row to be skipped.
                        StringBuilder strInfo = new StringBuilder();

                        // Fields that are not set below keep the entity's default values.
                        UpdateCountEntity info = new UpdateCountEntity();

                        //shop_id
                        if ( !string.IsNullOrEmpty( sShopId ) )
                        {
                            // shop_id is required. An empty value, or one that long.TryParse
                            // rejects such as "12a" (recorded as "shop_idエラー[12a]"), marks the row
                            // for skipping.
                            long workLong;
                            if ( long.TryParse( sShopId, out workLong ) )
                            {
                                info.ShopID = workLong;
                            }
                            else
                            {
                                strInfo.Append( "shop_idエラー[" + sShopId + "]\r\n" );
                            }
                        }
                        else
                        {
                            strInfo.Append( "shop_idが空です\r\n" );
                        }

                        //content_id
                        if ( !string.IsNullOrEmpty( sContentId ) )
                        {
                            // content_id is required but is stored as text without any further
                            // check.
                            info.ContentID = sContentId;
                        }
                        else
                        {
                            strInfo.Append( "content_idが空です\r\n" );
                        }

                        //update_count
                        if ( !string.IsNullOrEmpty( sUpdateCount ) )
                        {
                            // update_count is optional: empty leaves Count at its default. A
                            // non-integer, or a value beyond int range such as "3000000000", marks
                            // the row bad.
                            int workInt;
                            if ( int.TryParse( sUpdateCount, out workInt ) )
                            {
                                info.Count = workInt;
                            }
                            else
                            {
                                strInfo.Append( "update_countエラー[" + sUpdateCount + "]\r\n" );
                            }
                        }

                        //regist_date
                        if ( !string.IsNullOrEmpty( sRegistDate ) )
                        {
                            // The NullDate start value is always overwritten by TryParse's out
                            // argument, so it never reaches the entity. Dates are parsed with the
                            // current culture's rules.
                            DateTime workDate = CommonDefine.NullDate;
                            if ( DateTime.TryParse( sRegistDate, out workDate ) )
                            {
                                info.RegistDate = workDate;
                            }
                            else
                            {
                                strInfo.Append( "regist_dateエラー[" + sRegistDate + "]\r\n" );
                            }
                        }
                    
                        //update_date
                        if ( !string.IsNullOrEmpty( sUpdateDate ) )
                        {
                            // update_date follows the same rule as regist_date. Empty is allowed
                            // and leaves the default; text that cannot be parsed marks the row
                            // bad.
                            DateTime workDate = CommonDefine.NullDate;
                            if ( DateTime.TryParse( sUpdateDate, out workDate ) )
                            {
                                info.UpdateDate = workDate;
                            }
                            else
                            {
                                strInfo.Append( "update_dateエラー[" + sUpdateDate + "]\r\n" );
                            }
                        }


                        // A row with several problems produces one log entry that lists all of
                        // them, followed by its shop and content IDs, and is then left out of the
                        // list.
                        if ( !string.IsNullOrEmpty( strInfo.ToString() ) )
                        {
                            strInfo.Append( "ShopID[" + sShopId + "]ContentID[" + sContentId + "]データをスキップします" );
                            Log.Output( Log.LogKindError, "データエラー", strInfo.ToString(), false );
                            continue;
                        }

                        // Only rows that passed every check are added, in the order the server
                        // returned them.
                        countList.Add( info );
                    }
                }
            }

            if ( !tranFlg )
            {
                // The log text is the last reply, which may be exception text, decrypted JSON or
                // "1011".
                Log.Output( Log.LogKindError, "全件取得失敗", responseString, false );
            }

            return countList;
        }

        /// <summary>
        /// 条件を指定して検索する
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <param name="prmContentId">コンテンツID</param>
        /// <returns>更新回数</returns>
        public static UpdateCountEntity SelectUpdateCount( long prmShopId, string prmContentId )
        {
            // tranFlg turns true as soon as a non-empty reply is deserialized, whether or not any
            // row in it was valid.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            // Created before the loop, so a fresh default entity is returned when no valid row is
            // found or every attempt fails. The return value alone does not tell these cases
            // apart.
            UpdateCountEntity info = new UpdateCountEntity();
            // Five attempts. An exception and an empty decrypted reply both lead to another
            // attempt.
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                jsonString = "[";
                jsonString += "{\"json\":{";
                // shop_id and content_id together form the condition. For shop 42 and content
                // "abc" the payload is [{"json":{"shop_id":"42","content_id":"abc"}}].
                jsonString += "\"shop_id\":\"" + prmShopId.ToString() + "\",";
                jsonString += "\"content_id\":\"" + prmContentId + "\"";
                jsonString += "}}";
                jsonString += "]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        // The request and the decryption share one try, so a failure in either
                        // leads to a retry.
                        responseString = webClient.UploadString( Url + "table:t_update_count/mode:select/", postString );
                        responseString = DecryptJsonString( responseString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Any non-empty reply, including an empty array, ends the retry loop below.
                if ( responseString != "" )
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // Deserialization is not inside a try; JSON it cannot read throws out of the
                    // method.
                    List<Dictionary<string, object>> jsonArray = serializer.Deserialize<List<Dictionary<string, object>>>( responseString );

                    if ( jsonArray.Count > 0 )
                    {
                        // Rows are checked in order and the first valid one is returned. Invalid
                        // rows before it are logged and skipped.
                        foreach ( Dictionary<string, object> dictionary in jsonArray )
                        {
                            // Same cast rules as in FindUpdateCount: a missing key throws, and
                            // non-string values throw InvalidCastException.
                            string sShopId = (string)dictionary[ "shop_id" ];
                            string sContentId = (string)dictionary[ "content_id" ];
                            string sUpdateCount = (string)dictionary[ "update_count" ];
                            string sRegistDate = (string)dictionary[ "regist_date" ];
                            string sUpdateDate = (string)dictionary[ "update_date" ];

                            StringBuilder strInfo = new StringBuilder();

                            // Parsed into a separate entity, so a row that fails validation never
                            // overwrites info.
                            UpdateCountEntity rowInfo = new UpdateCountEntity();

                            //shop_id
                            if ( !string.IsNullOrEmpty( sShopId ) )
                            {
                                // shop_id and content_id are both required here, as in
                                // FindUpdateCount.
                                long workLong;
                                if ( long.TryParse( sShopId, out workLong ) )
                                {
                                    rowInfo.ShopID = workLong;
                                }
                                else
                                {
                                    strInfo.Append( "shop_idエラー[" + sShopId + "]\r\n" );
                                }
                            }
                            else
                            {
                                strInfo.Append( "shop_idが空です\r\n" );
                            }

                            //content_id
                            if ( !string.IsNullOrEmpty( sContentId ) )
                            {
                                rowInfo.ContentID = sContentId;
                            }
                            else
                            {
                                strInfo.Append( "content_idが空です\r\n" );
                            }

                            //update_count
                            if ( !string.IsNullOrEmpty( sUpdateCount ) )
                            {
                                // An empty update_count leaves Count at its default; a non-integer
                                // marks the row bad.
                                int workInt;
                                if ( int.TryParse( sUpdateCount, out workInt ) )
                                {
                                    rowInfo.Count = workInt;
                                }
                                else
                                {
                                    strInfo.Append( "update_countエラー[" + sUpdateCount + "]\r\n" );
                                }
                            }

                            //regist_date
                            if ( !string.IsNullOrEmpty( sRegistDate ) )
                            {
                                // Dates are optional. Empty leaves the default, and text that
                                // cannot be parsed marks the row bad.
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sRegistDate, out workDate ) )
                                {
                                    rowInfo.RegistDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "regist_dateエラー[" + sRegistDate + "]\r\n" );
                                }
                            }
                        
                            //update_date
                            if ( !string.IsNullOrEmpty( sUpdateDate ) )
                            {
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sUpdateDate, out workDate ) )
                                {
                                    rowInfo.UpdateDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "update_dateエラー[" + sUpdateDate + "]\r\n" );
                                }
                            }


                            // An invalid row is logged with its IDs, and the loop goes on to the
                            // next row.
                            if ( !string.IsNullOrEmpty( strInfo.ToString() ) )
                            {
                                strInfo.Append( "ShopID[" + sShopId + "]ContentID[" + sContentId + "]データをスキップします" );
                                Log.Output( Log.LogKindError, "データエラー", strInfo.ToString(), false );
                                continue;
                            }

                            // This break leaves only the foreach. The outer retry loop is left by
                            // the break after tranFlg is set.
                            info = rowInfo;
                            break;
                        }
                    }
                    // Also reached when every row was invalid or the array was empty, so such a
                    // reply is not retried.
                    tranFlg = true;
                    break;
                }
            }
            if ( !tranFlg )
            {
                // The log holds the payload and the last reply or exception text.
                Log.Output( Log.LogKindError, "取得失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }

            return info;
        }
        #endregion

        #region t_update_count
        /// <summary>
        /// 更新する
        /// </summary>
        /// <param name="prmUpdateCount">更新回数</param>
        public static void UpdateUpdateCount( UpdateCountEntity prmUpdateCount )
        {
            // Returns nothing; success or failure shows only in the log.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            // Serialization is repeated on every attempt with the same entity and gives the same
            // text each time.
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                // DataContractJsonSerializer writes the entity's data-contract members, with
                // DateTime values in its own "\/Date(...)\/" form. The text then goes through
                // ConvertDateFormat.
                DataContractJsonSerializer json = new DataContractJsonSerializer( typeof( UpdateCountEntity ) );
                using ( MemoryStream ms = new MemoryStream() )
                {
                    json.WriteObject( ms, prmUpdateCount );
                    // Decoded as UTF-8, which is the encoding DataContractJsonSerializer writes by
                    // default.
                    jsonString = Encoding.UTF8.GetString( ms.ToArray() );
                }

                // Runs after serialization and before wrapping, so it sees only the entity's own
                // JSON and not the key object.
                jsonString = ConvertDateFormat( jsonString );

                //どの条件でUPDATEするか
                jsonString = "[{\"key\":{\"shop_id\":\"" + prmUpdateCount.ShopID.ToString() + "\",\"content_id\":\"" + prmUpdateCount.ContentID + "\"},\"json\":" + jsonString + "}]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    // The whole wrapped array, key included, is encrypted as one string.
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        responseString = webClient.UploadString( Url + "table:t_update_count/mode:update/", postString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Any reply except "0" leads to another attempt, so the same update may be posted
                // up to five times.
                if ( responseString == "0" )
                {
                    tranFlg = true;
                    break;
                }
            }

            if ( !tranFlg )
            {
                // Logs the last payload and reply and returns normally, with no signal to the
                // caller.
                Log.Output( Log.LogKindError, "更新失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }
        }

        /// <summary>
        /// 挿入する
        /// </summary>
        /// <param name="prmUpdateCount">更新回数</param>
        public static void InsertUpdateCount( UpdateCountEntity prmUpdateCount )
        {
            // Returns nothing; a failed insert shows only in the log.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                // Serialized the same way as in UpdateUpdateCount, including the ConvertDateFormat
                // step.
                DataContractJsonSerializer json = new DataContractJsonSerializer( typeof( UpdateCountEntity ) );
                using ( MemoryStream ms = new MemoryStream() )
                {
                    json.WriteObject( ms, prmUpdateCount );
                    jsonString = Encoding.UTF8.GetString( ms.ToArray() );
                }

                jsonString = ConvertDateFormat( jsonString );

                // No key object is sent; the payload is [{"json":{...}}] and holds only the
                // entity's fields.
                jsonString = "[{\"json\":" + jsonString + "}]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        responseString = webClient.UploadString( Url + "table:t_update_count/mode:insert/", postString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Any reply except "0", including a rejection from the server, leads to another
                // attempt, so the insert may be posted up to five times.
                if ( responseString == "0" )
                {
                    tranFlg = true;
                    break;
                }
            }

            if ( !tranFlg )
            {
                // Logged with the last payload and reply; nothing is thrown.
                Log.Output( Log.LogKindError, "挿入失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }
        }

        /// <summary>
        /// 削除する
        /// </summary>
        /// <param name="prmShopId">店舗ID</param>
        /// <returns>結果</returns>
        public static bool DeleteUpdateCount( long prmShopId )
        {
            // Same retry and success rules as DeleteHotpepperMessage, but against t_update_count.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                // Only shop_id is sent, with no content_id, so the condition covers the shop
                // rather than one content row.
                jsonString = "[";
                jsonString += "{\"json\":{";
                jsonString += "\"shop_id\":\"" + prmShopId.ToString() + "\"";
                jsonString += "}}";
                jsonString += "]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        responseString = webClient.UploadString( Url + "table:t_update_count/mode:delete/", postString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Only the exact reply "0" counts as success.
                if ( responseString == "0" )
                {
                    tranFlg = true;
                    break;
                }
            }

            if ( !tranFlg )
            {
                Log.Output( Log.LogKindError, "削除失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }

            // Returns true on success; on failure the log has already been written.
            return tranFlg;
        }
        #endregion

        #region t_timerank_schedule
        /// <summary>
        /// 全件取得する
        /// </summary>
        /// <returns>スケジュールリスト</returns>
        public static List<TimeRankScheduleEntity> FindTimeRankSchedule()
        {

            // Same role as in FindUpdateCount: set by a deserialized page, cleared by a page that
            // failed five times.
            bool tranFlg = false;
            string responseString = "";
            List<TimeRankScheduleEntity> scheduleList = new List<TimeRankScheduleEntity>();

            // Up to 50 pages of 1000 rows, so at most 50 × 1000 = 50000 rows. This is the same
            // ceiling as FindUpdateCount, reached with smaller pages.
            for ( int page = 1; page <= 50; page++ )
            {
                // 取得できたか
                bool getFlg = false;
                for ( int tryCount = 0; tryCount < 5; tryCount++ )
                {
                    using (WebClient webClient = GetWebClient() )
                    {
                        try
                        {
                            // Sends an empty "json=" body with no filter and no added Content-Type
                            // header.
                            responseString = webClient.UploadString( Url + "table:t_timerank_schedule/mode:find/limit:1000/page:" + page.ToString() + "/", "json=" );
                            // The raw "1011" reply is kept undecrypted so the page loop can stop
                            // on it.
                            if ( responseString == "1011" )
                            {
                                getFlg = true;
                                break;
                            }
                            // A decryption exception is caught below and counts as a failed
                            // attempt.
                            responseString = DecryptJsonString( responseString );
                            getFlg = true;
                            break;
                        }
                        catch ( Exception exc )
                        {
                            responseString = exc.ToString();
                            continue;
                        }
                    }
                }

                // 5回とも失敗した場合は中断
                if ( !getFlg )
                {
                    // A page that failed five times stops paging. Rows gathered from earlier pages
                    // are still returned.
                    tranFlg = false;
                    break;
                }

                if ( responseString == "" )
                {
                    // An empty page is skipped and the next page is requested.
                    continue;
                }

                if ( responseString == "1011" )
                {
                    // "1011" ends paging. On page 1 this leaves tranFlg false, so the failure log
                    // is written.
                    break;
                }

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // Deserialization exceptions are not caught and leave the method.
                List<Dictionary<string, object>> jsonArray = serializer.Deserialize<List<Dictionary<string, object>>>( responseString );

                tranFlg = true;
                if ( jsonArray.Count > 0 )
                {
                    foreach ( Dictionary<string, object> dictionary in jsonArray )
                    {
                        // Seven fields are read. A missing key throws, and a non-string value
                        // throws InvalidCastException.
                        string sThemeId = (string)dictionary[ "theme_id" ];
                        string sServerId = (string)dictionary[ "server_id" ];
                        string sScheduleDate = (string)dictionary[ "schedule_date" ];
                        string sLastScheduleDate = (string)dictionary[ "last_schedule_date" ];
                        string sBetweenDay = (string)dictionary[ "between_day" ];
                        string sRegistDate = (string)dictionary[ "regist_date" ];
                        string sUpdateDate = (string)dictionary[ "update_date" ];

                        StringBuilder strInfo = new StringBuilder();

                        TimeRankScheduleEntity info = new TimeRankScheduleEntity();

                        //theme_id
                        if ( !string.IsNullOrEmpty( sThemeId ) )
                        {
                            // theme_id is required: empty or non-numeric text marks the row bad.
                            long workLong;
                            if ( long.TryParse( sThemeId, out workLong ) )
                            {
                                info.ThemeID = workLong;
                            }
                            else
                            {
                                strInfo.Append( "theme_idエラー[" + sThemeId + "]\r\n" );
                            }
                        }
                        else
                        {
                            strInfo.Append( "theme_idが空です\r\n" );
                        }

                        //server_id
                        if ( !string.IsNullOrEmpty( sServerId ) )
                        {
                            // server_id is optional with no else branch: empty leaves the default,
                            // and a non-integer marks the row bad.
                            int workInt;
                            if ( int.TryParse( sServerId, out workInt ) )
                            {
                                info.ServerID = workInt;
                            }
                            else
                            {
                                strInfo.Append( "server_idエラー[" + sServerId + "]\r\n" );
                            }
                        }

                        //schedule_date
                        if ( !string.IsNullOrEmpty( sScheduleDate ) && sScheduleDate != "0000-00-00 00:00:00" )
                        {
                            DateTime workDate = CommonDefine.NullDate;
                            if ( DateTime.TryParse( sScheduleDate, out workDate ) )
                            {
                                info.ScheduleDate = workDate;
                            }
                            else
                            {
                                strInfo.Append( "schedule_dateエラー[" + sScheduleDate + "]\r\n" );
                            }
                        }
                        else
                        {
                            // Reached for empty text and for "0000-00-00 00:00:00", which
                            // DateTime.TryParse would reject. Both become NullDate instead of an
                            // error.
                            info.ScheduleDate = CommonDefine.NullDate;
                        }

                        //last_schedule_date
                        if ( !string.IsNullOrEmpty( sLastScheduleDate ) && sLastScheduleDate != "0000-00-00 00:00:00" )
                        {
                            DateTime workDate = CommonDefine.NullDate;
                            if ( DateTime.TryParse( sLastScheduleDate, out workDate ) )
                            {
                                info.LastScheduleDate = workDate;
                            }
                            else
                            {
                                strInfo.Append( "last_schedule_dateエラー[" + sLastScheduleDate + "]\r\n" );
                            }
                        }
                        else
                        {
                            // The same zero-date handling as schedule_date: empty or all-zero text
                            // becomes NullDate rather than an error.
                            info.LastScheduleDate = CommonDefine.NullDate;
                        }

                        //between_day
                        if ( !string.IsNullOrEmpty( sBetweenDay ) )
                        {
                            int workInt;
                            if ( int.TryParse( sBetweenDay, out workInt ) )
                            {
                                info.BetweenDay = workInt;
                            }
                            else
                            {
                                strInfo.Append( "between_dayエラー[" + sBetweenDay + "]\r\n" );
                            }
                        }
                        else
                        {
                            // An empty between_day is stored as 0 explicitly; non-integer text
                            // marks the row bad.
                            info.BetweenDay = 0;
                        }

                        //regist_date
                        if ( !string.IsNullOrEmpty( sRegistDate ) )
                        {
                            // regist_date and update_date have no zero-date exception. "0000-00-00
                            // 00:00:00" here fails TryParse and the row is skipped.
                            DateTime workDate = CommonDefine.NullDate;
                            if ( DateTime.TryParse( sRegistDate, out workDate ) )
                            {
                                info.RegistDate = workDate;
                            }
                            else
                            {
                                strInfo.Append( "regist_dateエラー[" + sRegistDate + "]\r\n" );
                            }
                        }
                    
                        //update_date
                        if ( !string.IsNullOrEmpty( sUpdateDate ) )
                        {
                            DateTime workDate = CommonDefine.NullDate;
                            if ( DateTime.TryParse( sUpdateDate, out workDate ) )
                            {
                                info.UpdateDate = workDate;
                            }
                            else
                            {
                                strInfo.Append( "update_dateエラー[" + sUpdateDate + "]\r\n" );
                            }
                        }


                        // The skip message names only the theme ID, the one key field of this
                        // table.
                        if ( !string.IsNullOrEmpty( strInfo.ToString() ) )
                        {
                            strInfo.Append( "ThemeID[" + sThemeId + "]データをスキップします" );
                            Log.Output( Log.LogKindError, "データエラー", strInfo.ToString(), false );
                            continue;
                        }

                        // Valid rows are added in server order across all pages read.
                        scheduleList.Add( info );
                    }
                }
            }

            if ( !tranFlg )
            {
                // The last reply is logged, which may be exception text, decrypted JSON or "1011".
                Log.Output( Log.LogKindError, "全件取得失敗", responseString, false );
            }

            return scheduleList;
        }

        /// <summary>
        /// 条件を指定して検索する
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        /// <returns>スケジュール</returns>
        public static TimeRankScheduleEntity SelectTimeRankSchedule( long prmThemeId )
        {
            // Set once a non-empty reply has been deserialized, even if it held no valid row.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            // A default entity is returned when nothing valid is found or every attempt fails.
            TimeRankScheduleEntity info = new TimeRankScheduleEntity();
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                // Selects by theme only. For theme 7 the payload is [{"json":{"theme_id":"7"}}].
                jsonString = "[";
                jsonString += "{\"json\":{";
                jsonString += "\"theme_id\":\"" + prmThemeId.ToString() + "\"";
                jsonString += "}}";
                jsonString += "]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        // The request and the decryption share one try; a failure in either counts
                        // as a failed attempt.
                        responseString = webClient.UploadString( Url + "table:t_timerank_schedule/mode:select/", postString );
                        responseString = DecryptJsonString( responseString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // An empty decrypted reply is retried. Any other reply is parsed and ends the
                // retry loop.
                if ( responseString != "" )
                {

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // Deserialization is outside the try, so JSON it cannot read throws to the
                    // caller.
                    List<Dictionary<string, object>> jsonArray = serializer.Deserialize<List<Dictionary<string, object>>>( responseString );

                    if ( jsonArray.Count > 0 )
                    {
                        // The first row that passes every check is returned, and later rows are
                        // ignored.
                        foreach ( Dictionary<string, object> dictionary in jsonArray )
                        {
                            string sThemeId = (string)dictionary[ "theme_id" ];
                            string sServerId = (string)dictionary[ "server_id" ];
                            string sScheduleDate = (string)dictionary[ "schedule_date" ];
                            string sLastScheduleDate = (string)dictionary[ "last_schedule_date" ];
                            string sBetweenDay = (string)dictionary[ "between_day" ];
                            string sRegistDate = (string)dictionary[ "regist_date" ];
                            string sUpdateDate = (string)dictionary[ "update_date" ];

                            StringBuilder strInfo = new StringBuilder();

                            // A separate entity keeps an invalid row from overwriting info.
                            TimeRankScheduleEntity rowInfo = new TimeRankScheduleEntity();

                            //theme_id
                            if ( !string.IsNullOrEmpty( sThemeId ) )
                            {
                                long workLong;
                                if ( long.TryParse( sThemeId, out workLong ) )
                                {
                                    rowInfo.ThemeID = workLong;
                                }
                                else
                                {
                                    strInfo.Append( "theme_idエラー[" + sThemeId + "]\r\n" );
                                }
                            }
                            else
                            {
                                strInfo.Append( "theme_idが空です\r\n" );
                            }

                            //server_id
                            if ( !string.IsNullOrEmpty( sServerId ) )
                            {
                                int workInt;
                                if ( int.TryParse( sServerId, out workInt ) )
                                {
                                    rowInfo.ServerID = workInt;
                                }
                                else
                                {
                                    strInfo.Append( "server_idエラー[" + sServerId + "]\r\n" );
                                }
                            }

                            //schedule_date
                            if ( !string.IsNullOrEmpty( sScheduleDate ) && sScheduleDate != "0000-00-00 00:00:00" )
                            {
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sScheduleDate, out workDate ) )
                                {
                                    rowInfo.ScheduleDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "schedule_dateエラー[" + sScheduleDate + "]\r\n" );
                                }
                            }
                            else
                            {
                                // Empty or all-zero schedule_date becomes NullDate instead of an
                                // error, as in FindTimeRankSchedule.
                                rowInfo.ScheduleDate = CommonDefine.NullDate;
                            }

                            //last_schedule_date
                            if ( !string.IsNullOrEmpty( sLastScheduleDate ) && sLastScheduleDate != "0000-00-00 00:00:00" )
                            {
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sLastScheduleDate, out workDate ) )
                                {
                                    rowInfo.LastScheduleDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "last_schedule_dateエラー[" + sLastScheduleDate + "]\r\n" );
                                }
                            }
                            else
                            {
                                // The same zero-date rule applies to last_schedule_date.
                                rowInfo.LastScheduleDate = CommonDefine.NullDate;
                            }

                            //between_day
                            if ( !string.IsNullOrEmpty( sBetweenDay ) )
                            {
                                int workInt;
                                if ( int.TryParse( sBetweenDay, out workInt ) )
                                {
                                    rowInfo.BetweenDay = workInt;
                                }
                                else
                                {
                                    strInfo.Append( "between_dayエラー[" + sBetweenDay + "]\r\n" );
                                }
                            }
                            else
                            {
                                // An empty between_day is stored as 0.
                                rowInfo.BetweenDay = 0;
                            }

                            //regist_date
                            if ( !string.IsNullOrEmpty( sRegistDate ) )
                            {
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sRegistDate, out workDate ) )
                                {
                                    rowInfo.RegistDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "regist_dateエラー[" + sRegistDate + "]\r\n" );
                                }
                            }
                        
                            //update_date
                            if ( !string.IsNullOrEmpty( sUpdateDate ) )
                            {
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sUpdateDate, out workDate ) )
                                {
                                    rowInfo.UpdateDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "update_dateエラー[" + sUpdateDate + "]\r\n" );
                                }
                            }


                            // An invalid row is logged and the next row is tried.
                            if ( !string.IsNullOrEmpty( strInfo.ToString() ) )
                            {
                                strInfo.Append( "ThemeID[" + sThemeId + "]データをスキップします" );
                                Log.Output( Log.LogKindError, "データエラー", strInfo.ToString(), false );
                                continue;
                            }

                            // This break leaves only the foreach. The outer retry loop is left by
                            // the break after tranFlg is set.
                            info = rowInfo;
                            break;
                        }
                    }
                    // Reached whether or not a valid row was found, so an array with only invalid
                    // rows is not retried.
                    tranFlg = true;
                    break;
                }
            }
            if ( !tranFlg )
            {
                // Logs the payload and the last reply or exception text; the default entity is
                // still returned.
                Log.Output( Log.LogKindError, "取得失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }

            return info;
        }
        #endregion

        #region t_timerank_schedule
        /// <summary>
        /// 更新する
        /// </summary>
        /// <param name="prmSchedule">スケジュール</param>
        public static void UpdateTimeRankSchedule( TimeRankScheduleEntity prmSchedule )
        {
            // Returns nothing; failures show only in the log.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                // The entity is serialized again on each attempt and then passed through
                // ConvertDateFormat, as in the other write methods.
                DataContractJsonSerializer json = new DataContractJsonSerializer( typeof( TimeRankScheduleEntity ) );
                using ( MemoryStream ms = new MemoryStream() )
                {
                    json.WriteObject( ms, prmSchedule );
                    jsonString = Encoding.UTF8.GetString( ms.ToArray() );
                }

                jsonString = ConvertDateFormat( jsonString );

                // Unlike UpdateUpdateCount, no "key" object is added. The payload has the same
                // shape as an insert, and only the mode in the URL differs.
                jsonString = "[{\"json\":" + jsonString + "}]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        responseString = webClient.UploadString( Url + "table:t_timerank_schedule/mode:update/", postString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Any reply except "0" leads to another attempt, up to five posts in all.
                if ( responseString == "0" )
                {
                    tranFlg = true;
                    break;
                }
            }

            if ( !tranFlg )
            {
                // Logged with the last payload and reply; the caller is not told.
                Log.Output( Log.LogKindError, "更新失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }
        }

        /// <summary>
        /// 挿入する
        /// </summary>
        /// <param name="prmSchedule">スケジュール</param>
        public static void InsertTimeRankSchedule( TimeRankScheduleEntity prmSchedule )
        {
            // Same steps as InsertUpdateCount, against t_timerank_schedule.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer( typeof( TimeRankScheduleEntity ) );
                using ( MemoryStream ms = new MemoryStream() )
                {
                    json.WriteObject( ms, prmSchedule );
                    jsonString = Encoding.UTF8.GetString( ms.ToArray() );
                }

                jsonString = ConvertDateFormat( jsonString );

                // The payload is [{"json":{...}}] with the serialized schedule and no key object.
                jsonString = "[{\"json\":" + jsonString + "}]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        responseString = webClient.UploadString( Url + "table:t_timerank_schedule/mode:insert/", postString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Only "0" ends the loop. Any other reply posts the insert again, up to five
                // times.
                if ( responseString == "0" )
                {
                    tranFlg = true;
                    break;
                }
            }

            if ( !tranFlg )
            {
                // Logs the failure without throwing.
                Log.Output( Log.LogKindError, "挿入失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }
        }

        /// <summary>
        /// 削除する
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        public static void DeleteTimeRankSchedule( long prmThemeId )
        {
            // Unlike DeleteUpdateCount this returns nothing, so a failed delete shows only in the
            // log.
            bool tranFlg = false;
            string responseString = "";

            string jsonString = "";
            for ( int tryCount = 0; tryCount < 5; tryCount++ )
            {
                jsonString = "[";
                jsonString += "{\"json\":{";
                // theme_id is the only condition. For theme 7 the payload is
                // [{"json":{"theme_id":"7"}}].
                jsonString += "\"theme_id\":\"" + prmThemeId.ToString() + "\"";
                jsonString += "}}";
                jsonString += "]";

                using ( WebClient webClient = GetWebClient() )
                {
                    webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                    string postString = "json=" + EncryptJsonString( jsonString );

                    try
                    {
                        responseString = webClient.UploadString( Url + "table:t_timerank_schedule/mode:delete/", postString );
                    }
                    catch ( Exception exc )
                    {
                        responseString = exc.ToString();
                        continue;
                    }
                }
                // Only the exact reply "0" is success.
                if ( responseString == "0" )
                {
                    tranFlg = true;
                    break;
                }
            }

            if ( !tranFlg )
            {
                // Logs the last payload and reply after five failed attempts.
                Log.Output( Log.LogKindError, "削除失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }
        }
        #endregion

        #region t_timerank
        /// <summary>
        /// 条件を指定して検索する
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        /// <returns>タイムランクリスト</returns>
        public static List<TimeRankEntity> SelectTimeRank( long prmThemeId )
        {
            // Set by any deserialized page and cleared by a page that failed five times. It only
            // controls the final log entry.
            bool tranFlg = false;
            string responseString = "";

            // Kept outside the loops so the failure log can show the payload.
            string jsonString = "";
            // Holds rows from every page read, including rows read before a later page failed.
            List<TimeRankEntity> entityList = new List<TimeRankEntity>();
            // Up to 50 pages of up to 10000 rows each, so one call reads at most 500000 rows for a
            // theme.
            for ( int page = 1; page <= 50; page++ )
            {
                // 取得できたか
                bool getFlg = false;
                // Each page gets up to five attempts.
                for ( int tryCount = 0; tryCount < 5; tryCount++ )
                {
                    // Rebuilt on every attempt with the same theme filter. Only the page number in
                    // the URL changes between pages.
                    jsonString = "[";
                    jsonString += "{\"json\":{";
                    jsonString += "\"theme_id\":\"" + prmThemeId.ToString() + "\"";
                    jsonString += "}}";
                    jsonString += "]";

                    using ( WebClient webClient = GetWebClient() )
                    {
                        webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
                        string postString = "json=" + EncryptJsonString( jsonString );

                        try
                        {
                            // The same encrypted filter is posted for each page, with paging
                            // carried in the URL.
                            responseString = webClient.UploadString( Url + "table:t_timerank/mode:select/limit:10000/page:" + page.ToString() + "/", postString );
                            // The raw "1011" reply is kept undecrypted and ends paging below.
                            if ( responseString == "1011" )
                            {
                                getFlg = true;
                                break;
                            }
                            // A decryption exception is caught below and leads to another attempt
                            // for the same page.
                            responseString = DecryptJsonString( responseString );
                            getFlg = true;
                            break;
                        }
                        catch ( Exception exc )
                        {
                            responseString = exc.ToString();
                            continue;
                        }
                    }
                }

                // 5回とも失敗した場合は中断
                if ( !getFlg )
                {
                    // A page that failed all five attempts stops paging; rows already gathered are
                    // still returned.
                    tranFlg = false;
                    break;
                }
                // An empty reply skips this block and the next page is requested.
                if ( responseString != "" )
                {
                    // "1011" ends paging. On page 1 this leaves tranFlg false and the failure log
                    // is written.
                    if ( responseString == "1011" )
                    {
                        break;
                    }

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // Deserialization exceptions are not caught and leave the method.
                    List<Dictionary<string, object>> jsonArray = serializer.Deserialize<List<Dictionary<string, object>>>( responseString );

                    tranFlg = true;
                    if ( jsonArray.Count > 0 )
                    {
                        foreach ( Dictionary<string, object> dictionary in jsonArray )
                        {
                            // Five fields are read. A missing key throws KeyNotFoundException, and
                            // non-string values throw InvalidCastException.
                            string sThemeId = (string)dictionary[ "theme_id" ];
                            string sWriteDate = (string)dictionary[ "write_date" ];
                            string sThemeType = (string)dictionary[ "theme_type" ];
                            string sRegistDate = (string)dictionary[ "regist_date" ];
                            string sUpdateDate = (string)dictionary[ "update_date" ];

                            StringBuilder strInfo = new StringBuilder();

                            TimeRankEntity info = new TimeRankEntity();

                            //theme_id
                            if ( !string.IsNullOrEmpty( sThemeId ) )
                            {
                                // theme_id is required; empty or non-numeric text marks the row
                                // bad.
                                long workLong;
                                if ( long.TryParse( sThemeId, out workLong ) )
                                {
                                    info.ThemeID = workLong;
                                }
                                else
                                {
                                    strInfo.Append( "theme_idエラー[" + sThemeId + "]\r\n" );
                                }
                            }
                            else
                            {
                                strInfo.Append( "theme_idが空です\r\n" );
                            }

                            //write_date
                            if ( !string.IsNullOrEmpty( sWriteDate ) && sWriteDate != "0000-00-00 00:00:00" )
                            {
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sWriteDate, out workDate ) )
                                {
                                    info.WriteDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "write_dateエラー[" + sWriteDate + "]\r\n" );
                                }
                            }
                            else
                            {
                                // Empty or all-zero write_date becomes NullDate, so such rows are
                                // kept and reach the date filters with NullDate as their
                                // WriteDate.
                                info.WriteDate = CommonDefine.NullDate;
                            }

                            //theme_type
                            info.ThemeType = sThemeType;

                            //regist_date
                            if ( !string.IsNullOrEmpty( sRegistDate ) )
                            {
                                // theme_type above is copied without any check, so it may be null
                                // or empty without marking the row bad.
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sRegistDate, out workDate ) )
                                {
                                    info.RegistDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "regist_dateエラー[" + sRegistDate + "]\r\n" );
                                }
                            }
                        
                            //update_date
                            if ( !string.IsNullOrEmpty( sUpdateDate ) )
                            {
                                DateTime workDate = CommonDefine.NullDate;
                                if ( DateTime.TryParse( sUpdateDate, out workDate ) )
                                {
                                    info.UpdateDate = workDate;
                                }
                                else
                                {
                                    strInfo.Append( "update_dateエラー[" + sUpdateDate + "]\r\n" );
                                }
                            }


                            // A row with any bad field is logged with its theme ID and left out.
                            if ( !string.IsNullOrEmpty( strInfo.ToString() ) )
                            {
                                strInfo.Append( "ThemeID[" + sThemeId + "]データをスキップします" );
                                Log.Output( Log.LogKindError, "データエラー", strInfo.ToString(), false );
                                continue;
                            }
                            // Valid rows are kept in server order across pages.
                            entityList.Add( info );
                        }
                    }
                }
            }
            if ( !tranFlg )
            {
                // Logs the last payload and reply; whatever rows were gathered are still returned.
                Log.Output( Log.LogKindError, "取得失敗", "json:\r\n" + jsonString + "\r\nResponse:\r\n" + responseString, false );
            }

            return entityList;
        }

        /// <summary>
        /// 指定日付内のタイムランク
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        /// <param name="prmDate">当該日付</param>
        /// <returns>指定日付内のタイムランクリスト</returns>
        public static List<TimeRankEntity> SelectTimeRank( long prmThemeId, DateTime prmDate )
        {
            // Filled only with rows whose WriteDate lies inside the one-day window.
            List<TimeRankEntity> retEntityList = new List<TimeRankEntity>();

            // Fetches every page for the theme on each call, then filters in memory.
            List<TimeRankEntity> allEntityList = SelectTimeRank( prmThemeId );

            // The window is half-open, from prmDate up to but not including prmDate plus one day.
            // prmDate is not truncated, so 10:00 selects 10:00 up to just before 10:00 the next
            // day. With midnight, 23:59:59 of the same day is kept and the next midnight is not.
            DateTime tgtDate_From = prmDate;
            DateTime tgtDate_To = prmDate.AddDays( 1 );
            foreach ( TimeRankEntity info in allEntityList )
            {
                DateTime workDate = info.WriteDate;
                // DateTime.Compare compares ticks only. The lower bound is inclusive and the upper
                // bound exclusive.
                if ( DateTime.Compare( workDate, tgtDate_From ) >= 0 && DateTime.Compare( workDate, tgtDate_To ) < 0 )
                {
                    retEntityList.Add( info );
                }
            }

            // Matching rows keep their original order.
            return retEntityList;
        }

        /// <summary>
        /// 指定日付内のタイムランク
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        /// <param name="prmDate">当該日付</param>
        /// <param name="prmTimeRankList">TimeRankリスト</param>
        /// <returns>指定日付内のタイムランクリスト</returns>
        public static List<TimeRankEntity> SelectTimeRank( long prmThemeId, DateTime prmDate, List<TimeRankEntity> prmTimeRankList )
        {
            // The same one-day filter as the overload above, applied to a list the caller already
            // holds instead of fetching one.
            List<TimeRankEntity> retEntityList = new List<TimeRankEntity>();

            // Half-open window from prmDate up to but not including prmDate plus one day; prmDate
            // is used as given, time of day included.
            DateTime tgtDate_From = prmDate;
            DateTime tgtDate_To = prmDate.AddDays( 1 );
            // No request is made; an empty list gives an empty result.
            foreach ( TimeRankEntity info in prmTimeRankList )
            {
                DateTime workDate = info.WriteDate;
                if ( DateTime.Compare( workDate, tgtDate_From ) >= 0 && DateTime.Compare( workDate, tgtDate_To ) < 0 )
                {
                    retEntityList.Add( info );
                }
            }

            // Returns a new list; prmTimeRankList itself is not changed.
            return retEntityList;
        }

        #endregion
        

    }


}

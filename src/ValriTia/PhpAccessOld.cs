/*
 * Calls four fixed server addresses over HTTP with WebClient and UTF-8 text, making one
 * unencrypted attempt per call. The two readers download a string and strip its line breaks. The
 * two updaters post form fields and ignore the reply body. Every exception is caught, logged with
 * its text through Log.Output, and turned into an empty string or false, so callers get no
 * exception from these methods.
 */
using System;
using System.Net;

namespace ValriTia
{
    #region PhpAccessOld

    /// <summary>
    /// PhpAccessOld
    /// </summary>
    public static class PhpAccessOld
    {
        #region テーマ取得

        /// <summary>
        /// 特集一覧取得
        /// </summary>
        /// <returns>改行を削除したテーマ一覧文字列</returns>
        public static string GetThemelist()
        {
            // Stays empty when the download throws, so an empty result can mean either a failure
            // or an empty answer.
            string strLines = "";
            try
            {
                // WebClientのインスタンス作成
                using (WebClient wc = new WebClient())
                {
                    // HTMLを取得
                    wc.Encoding = System.Text.Encoding.GetEncoding("utf-8");
                    strLines = wc.DownloadString(ServerAddress.PhpGetThemeList);
                    // CRLF is removed before lone LF so both line-ending styles vanish; for
                    // example "a\r\nb\n" becomes "ab", while a lone CR would stay.
                    strLines = strLines.Replace("\r\n", ""); //改行削除
                    strLines = strLines.Replace("\n", "");   //改行削除
                }
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown; the caller only sees the empty string.
                Log.Output(Log.LogKindError, "テーマ一覧取得エラー", ex.ToString());
            }

            return strLines;
        }

        /// <summary>
        /// エラー更新
        /// </summary>
        /// <param name="prmNumber">テーマ毎に割り振られたNumber</param>
        /// <param name="prmErrorText">エラー文</param>
        /// <returns>結果</returns>
        public static bool UpdateThemelistErr(string prmNumber, string prmErrorText)
        {
            // Stays true unless an exception is thrown; the server's reply text is not checked.
            bool blnSuccess = true;
            try
            {
                //WebClientのインスタンス作成
                using (WebClient wc = new WebClient())
                {
                    // HTMLを取得
                    wc.Encoding = System.Text.Encoding.GetEncoding("utf-8");
                    System.Collections.Specialized.NameValueCollection postValues =
                      new System.Collections.Specialized.NameValueCollection();
                    postValues.Add("No", prmNumber);
                    postValues.Add("Err", prmErrorText);

                    // UploadValues sends No and Err as a form POST. The only failure noticed is
                    // the call throwing, for example on a network error or an HTTP error status.
                    wc.UploadValues(ServerAddress.PhpUpdateThemeListErr,
                       postValues);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "テーマエラー設定時にエラー発生", ex.ToString());
                blnSuccess = false;
            }

            return blnSuccess;
        }

        /// <summary>
        /// 処理日更新
        /// </summary>
        /// <param name="prmOldDateStr">処理前の日付</param>
        /// <param name="prmNewDateStr">処理後の日付</param>
        /// <returns>結果</returns>
        public static bool UpdateProcessingday(string prmOldDateStr, string prmNewDateStr)
        {
            // Same pattern as UpdateThemelistErr: success means only that the POST did not throw.
            bool blnSuccess = true;
            try
            {
                //WebClientのインスタンス作成
                using (WebClient wc = new WebClient())
                {
                    // HTMLを取得
                    wc.Encoding = System.Text.Encoding.GetEncoding("utf-8");
                    System.Collections.Specialized.NameValueCollection postValues =
                      new System.Collections.Specialized.NameValueCollection();
                    // OldDate and NewDate are passed on unchanged, so their format is whatever the
                    // caller supplies.
                    postValues.Add("OldDate", prmOldDateStr);
                    postValues.Add("NewDate", prmNewDateStr);

                    wc.UploadValues(ServerAddress.PhpUpdateProcessingDay,
                       postValues);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "処理日更新時にエラー発生", ex.ToString());
                blnSuccess = false;
            }

            return blnSuccess;
        }

        /// <summary>
        /// 処理日取得
        /// </summary>
        /// <returns>処理日</returns>
        public static string GetProcessingday()
        {
            string strLines = "";
            try
            {
                // WebClientのインスタンス作成
                using (WebClient wc = new WebClient())
                {
                    // HTMLを取得
                    wc.Encoding = System.Text.Encoding.GetEncoding("utf-8");
                    // Stripped the same way as in GetThemelist; the result is an empty string on
                    // failure.
                    strLines = wc.DownloadString(ServerAddress.PhpGetProcessingDay);
                    strLines = strLines.Replace("\r\n", ""); //改行削除
                    strLines = strLines.Replace("\n", "");   //改行削除
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "処理日取得時にエラー発生", ex.ToString());
            }

            return strLines;
        }

        #endregion テーマ取得
    }

    #endregion PhpAccessOld
}

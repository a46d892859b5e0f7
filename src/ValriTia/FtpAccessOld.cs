/*
 * Moves single files between a local path and an FTP server over TLS in passive, binary mode,
 * using the fixed credentials held in static fields. Both transfer methods get a configured
 * request from GetWebRequest and then copy data in 1024-byte chunks. Upload returns an FtpErrCode
 * and logs any exception, while download returns nothing and ends every failure in an empty catch
 * block.
 */
using System;
using System.Net;
using System.IO;

namespace ValriTia
{
  public class FtpAccessOld
  {
    #region 定数

    //エラーコード
    public enum FtpErrCode
    {
      /// <summary>
      /// UpdataFtpFile returns SUCCESS only after the server response arrives with no exception;
      /// every other path returns FAILD.
      /// </summary>
      SUCCESS = 0,
      FAILD
    }

    //FTP URL
    public static string FtpUrl = System.Configuration.ConfigurationManager.AppSettings["FtpOldUrl"] ?? "ftp://files.example/public_html/Program/TimeRankList/";
    // ログインID 
    private static string loginId = "<FTP_LOGIN_ID>";
    // パスワード 
    private static string loginPass = "<FTP_PASSWORD>";

    // データ形式はbinary
    private static bool useBinary = true;

    // データ接続後に切断
    // trueの場合はファイル転送後、データコネクションを閉じないため、
    // 連続してサーバにアクセスする場合はfalseにする。
    private static bool keepAlive = false;

    // アクティブモードはブラウザで規制されていることも多いので、
    // パッシブモードを使用できるようtrueにしておく。
    private static bool usePassive = true;
    #endregion

    #region ファイルダウンロードメソッド[DownloadFtpFile]
    /// <summary>
    /// 指定したパスからダウンロードする。
    /// </summary>
    /// <param name="prmRemotePath">ftp:// から始まる絶対パス</param>
    /// <param name="prmLocalPath">絶対パス</param>
    public static void DownloadFtpFile(string prmRemotePath, string prmLocalPath)
    {
      try
      {
        FtpWebRequest request = GetWebRequest(prmRemotePath, WebRequestMethods.Ftp.DownloadFile);
        request.UseBinary = useBinary;

        // For a download, the response stream carries the file bytes.
        FtpWebResponse response = (FtpWebResponse)request.GetResponse();
        Stream reqStream = response.GetResponseStream();

        // FileMode.Create overwrites any existing local file, so a download that fails midway can
        // leave a partial file.
        FileStream fs = new FileStream(prmLocalPath, FileMode.Create, System.IO.FileAccess.Write);
        byte[] buffer = new byte[1024];

        while (true)
        {
          // Read returns 0 only at the end of the stream, and only bytesRead bytes are written.
          // For example, 2500 bytes are written as 1024, 1024 and 452.
          int bytesRead = reqStream.Read(buffer, 0, buffer.Length);
          if (bytesRead == 0)
          {
            break;
          }
          fs.Write(buffer, 0, bytesRead);
        }

        fs.Close();
        reqStream.Close();
        response.Close();
      }
      catch
      {
        //ダウンロードエラー
      }
    }
    #endregion

    #region ファイルアップロードメソッド[UpdataFtpFile]
    /// <summary>
    /// 指定のパスにアップロードする
    /// </summary>
    /// <param name="prmLocalPath">絶対パス</param>
    /// <param name="prmRemotePath">ftp:// から始まる絶対パス</param>
    /// <returns></returns>
    public static FtpErrCode UpdataFtpFile( string prmLocalPath, string prmRemotePath )
    {
      FtpErrCode errCode = FtpErrCode.FAILD;

      try
      {
        FtpWebRequest request = GetWebRequest(prmRemotePath, WebRequestMethods.Ftp.UploadFile);
        request.UseBinary = useBinary;

        // An upload writes into the request stream instead of reading a response stream.
        Stream reqStream = request.GetRequestStream();
        FileStream fs = new FileStream(prmLocalPath, FileMode.Open, System.IO.FileAccess.Read);

        byte[] buffer = new byte[1024];

        while (true)
        {
          int bytesRead = fs.Read(buffer, 0, buffer.Length);
          if (bytesRead == 0)
          {
            break;
          }
          reqStream.Write(buffer, 0, bytesRead);
        }

        fs.Close();
        // The request stream must be closed before GetResponse, because the upload completes only
        // when GetResponse returns.
        reqStream.Close();
        FtpWebResponse response = (FtpWebResponse)request.GetResponse();
        response.Close();
        errCode = FtpErrCode.SUCCESS;
      }
      catch ( Exception ex )
      {
        Log.Output(Log.LogKindError, "FTPファイルアップロードエラー", ex.ToString(), false);
        errCode = FtpErrCode.FAILD;
      }

      return errCode;
    }
    #endregion

    #region WebRequest生成メソッド[GetWebRequest]
    /// <summary>
    /// WebRequest.Create is outside the try, so a bad URL throws to the caller. If setting a
    /// property fails, the error is logged and the partly configured request is still returned.
    /// </summary>
    private static FtpWebRequest GetWebRequest(string prmUrl, string prmRequest)
    {
      FtpWebRequest request = (FtpWebRequest)WebRequest.Create(prmUrl);
      try
      {
        // ログイン情報
        request.Credentials = new NetworkCredential(loginId, loginPass);
        // リクエストの種類
        request.Method = prmRequest;
        // With keepAlive false, the control connection is closed after each request.
        request.KeepAlive = keepAlive;
        request.UsePassive = usePassive;
        // 認証情報とデータを暗号化する（AUTH TLS）
        request.EnableSsl = true;
        // ふつうはプロキシを使用しないからnullをセットしないと受付でエラーになる
        request.Proxy = null;
      }
      catch ( System.Exception ex )
      {
        //エラーログ出力
        Log.Output(Log.LogKindError, "FTP WebRequest生成失敗", ex.ToString(), false);
      }
      
      return request;
    }
    #endregion
  }
}

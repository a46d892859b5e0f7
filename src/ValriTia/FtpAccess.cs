/*
 * Wraps one FluentFTP connection to a fixed FTPS server and reports transfers and file operations
 * as bool or list results instead of exceptions. The constructor connects at once through
 * GetFtpClient, every method reuses that one client, and Dispose disconnects it and drops it. The
 * static remote paths are built from each other when the class initializes, so assigning
 * FtpRootPath later does not change the paths derived from it. GetDairitenIdList chains
 * DownloadFileFromFtp with reading the local copy into CommonDefine.DairitenIdList.
 */
using FluentFTP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Authentication;


namespace ValriTia
{
    /// <summary>
    /// Ftpデータアクセスクラス
    /// </summary>
    public class FtpAccess : IDisposable
    {
        /// <summary>
        /// ＦＴＰホスト
        /// </summary>
        public static string FtpHost = System.Configuration.ConfigurationManager.AppSettings["FtpHost"] ?? "203.0.113.10";
        /// <summary>
        /// FTPルートのパス
        /// </summary>
        public static string FtpRootPath = "/";
        /// <summary>
        /// FTPユーザー名
        /// </summary>
        public static string FtpUserId = "YOUR_FTP_USER";
        /// <summary>
        /// FTPパスワード
        /// </summary>
        public static string FtpUserPassword = "YOUR_FTP_PASSWORD";
        /// <summary>
        /// FTPのDLフォルダパス
        /// </summary>
        public static string FtpDownloadFolderPath = FtpRootPath + @"DL/";
        /// <summary>
        /// ＦＴＰのチェックツール用担当者リストのテキストファイルのパス
        /// </summary>
        public static string FtpTantouListFilePath = FtpRootPath + @"cp.service-host.example/app/views/elements/email/continuationconfirm/tantouList.txt";

        /// <summary>
        /// ＦＴＰのチェックツール用代理店ｉｄリストのテキストファイルのパス
        /// </summary>
        public static string FtpDairitenIdListFilePath = FtpRootPath + @"cp.service-host.example/app/views/elements/email/continuationconfirm/dairitenIdList.txt";
        /// <summary>
        /// ＦＴＰのログのフォルダのパス
        /// </summary>
        public static string FtpLogFolderPath = FtpDownloadFolderPath + @"Log/";
        /// <summary>
        /// ＦＴＰのPVログのフォルダのパス
        /// </summary>
        public static string FtpLogPVFolderPath = FtpLogFolderPath + @"PV/";
        /// <summary>
        /// ＦＴＰのタイムランクサーバログのフォルダのパス
        /// </summary>
        public static string FtpLogServerPath = FtpLogFolderPath + @"Server/";
        /// <summary>
        /// ＦＴＰのタイムランクサーバマネージャログのフォルダのパス
        /// </summary>
        public static string FtpLogServerManagerPath = FtpLogFolderPath + @"ServerManager/";
        /// <summary>
        /// ＦＴＰのオフラインJimuログのフォルダのパス
        /// </summary>
        public static string FtpLogTimeRankPath = FtpLogFolderPath + @"TimeRank/";
        /// <summary>
        /// ＦＴＰのアプリのフォルダのパス
        /// </summary>
        public static string FtpAppFolderPath = FtpDownloadFolderPath + @"App/";
        /// <summary>
        /// ＦＴＰのタイムランクサーバアプリのフォルダのパス
        /// </summary>
        public static string FtpAppServerPath = FtpAppFolderPath + @"Server/";
        /// <summary>
        /// ＦＴＰのタイムランクサーバアプリのdllフォルダのパス
        /// </summary>
        public static string FtpAppServerDllPath = FtpAppServerPath + @"DLL/";
        /// <summary>
        /// ＦＴＰのタイムランクサーバマネージャアプリのフォルダのパス
        /// </summary>
        public static string FtpAppServerManagerPath = FtpAppFolderPath + @"ServerManager/";
        /// <summary>
        /// ＦＴＰのオフラインJimuアプリのフォルダのパス
        /// </summary>
        public static string FtpAppTimeRankPath = FtpAppFolderPath + @"TimeRank/";
        /// <summary>
        /// ＦＴＰのPVアプリのフォルダのパス
        /// </summary>
        public static string FtpAppPVFolderPath = FtpAppFolderPath + @"PV/";
        /// <summary>
        /// ＦＴＰの顧客管理ツールアプリのフォルダのパス
        /// </summary>
        public static string FtpAppCustomerManagerPath = FtpAppFolderPath + @"CustomerManager/";
        /// <summary>
        /// ＦＴＰの顧客管理ツールアプリのdllのフォルダのパス
        /// </summary>
        public static string FtpAppCustomerManagerDllPath = FtpAppCustomerManagerPath + @"DLL/";
        /// <summary>
        /// ＦＴＰの顧客検索ツールアプリのフォルダのパス
        /// </summary>
        public static string FtpAppCustomerSearchPath = FtpAppFolderPath + @"CustomerSearch/";
        /// <summary>
        /// ＦＴＰのログツールアプリのフォルダのパス
        /// </summary>
        public static string FtpAppLogToolPath = FtpAppFolderPath + @"LogTool/";
        /// <summary>
        /// ＦＴＰのタイムランクマネージャツールアプリのフォルダのパス
        /// </summary>
        public static string FtpAppTimeRankManagerPath = FtpAppFolderPath + @"TimeRankManager/";

        /// <summary>
        /// FtpClientオブジェクト
        /// </summary>
        private FtpClient client { get; set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FtpAccess()
        {
            // Connect runs inside the constructor, so a failed connection throws out of `new
            // FtpAccess()` and the caller never gets an instance to dispose.
            client = GetFtpClient();
        }
        /// <summary>
        /// インターフェースの実装
        /// </summary>
        public void Dispose()
        {
            // The null check lets Dispose run more than once; the second call does nothing.
            if (client != null)
            {
                client.Disconnect();
                // After this, each method's call on client throws a NullReferenceException inside
                // its try block, so it returns false or an empty list.
                client = null;
            }
        }
        /// <summary>
        /// Ftpクライアンクの動的作成
        /// </summary>
        /// <returns>Ftpクライアンアント</returns>
        private FtpClient GetFtpClient()
        {
            FtpClient ftpClient = new FtpClient();
            ftpClient.Host = FtpHost;
            // Port 21 together with Explicit encryption below means the session opens in plain
            // text and then upgrades to TLS.
            ftpClient.Port = 21;
            ftpClient.Credentials = new NetworkCredential(FtpUserId, FtpUserPassword);
            // The value is in milliseconds, so 5000 gives the connection five seconds before it
            // fails.
            ftpClient.ConnectTimeout = 5000;
            // AutoActive lets FluentFTP try the active data-connection modes in turn, with the
            // client listening for the server's data connection.
            ftpClient.DataConnectionType = FtpDataConnectionType.AutoActive;
            // Binary mode moves bytes unchanged, so Shift_JIS text files and DLLs arrive exactly
            // as stored.
            ftpClient.DownloadDataType = FtpDataType.Binary;
            ftpClient.EncryptionMode = FtpEncryptionMode.Explicit;
            // Only TLS 1.2 is offered during the handshake, so a server without it fails the
            // connect.
            ftpClient.SslProtocols = SslProtocols.Tls12;
            ftpClient.Connect();
            return ftpClient;
        }
        /// <summary>
        /// ダウンロード
        /// </summary>
        /// <param name="prmLocalPath">自PCでのパス</param>
        /// <param name="prmRemotePath">FTPでのパス</param>
        /// <returns>結果</returns>
        public bool DownloadFileFromFtp(string prmLocalPath, string prmRemotePath)
        {
            bool res = true;
            try
            {
                // FluentFTP reports some failures as a Failed status rather than an exception.
                // Throwing here sends both kinds down the same logging path. Any other status
                // counts as success.
                if (client.DownloadFile(prmLocalPath, prmRemotePath) == FtpStatus.Failed)
                {
                    throw new FileNotFoundException(prmRemotePath);
                }
            }
            catch (Exception ex)
            {
                // The log entry holds both paths, so a failed download can be traced to its source
                // and target.
                Log.Output(Log.LogKindError, "FTPダウンロードエラー", ex.ToString() + "\r\nlocal:" + prmLocalPath + "\r\nremote:" + prmRemotePath);
                res = false;
            }
            finally
            {
                
            }
            return res;
        }
        /// <summary>
        /// アップロード
        /// </summary>
        /// <param name="prmLocalPath">自PCでのパス</param>
        /// <param name="prmRemotePath">FTPでのパス</param>
        /// <returns>結果</returns>
        public bool UploadFileToFtp(string prmLocalPath, string prmRemotePath)
        {
            bool res = true;
            try
            {
                // The returned status is not checked here, so only an exception produces false.
                client.UploadFile(prmLocalPath, prmRemotePath);
            }
            catch
            {
                // Unlike download, an upload failure is not logged; the caller sees only false.
                res = false;
            }
            return res;
        }
        /// <summary>
        /// ディレクトリ、ファイルの存在確認
        /// </summary>
        /// <param name="prmRemoteDir">FTPでのディレクトリ</param>
        /// <returns>結果</returns>
        public bool FileOrDirExists(string prmRemoteDir)
        {
            bool res = false;
            try
            {
                // The directory check runs first and short-circuits, so FileExists is asked only
                // for non-directories. An exception from either check leaves res false, the same
                // as "does not exist".
                res = client.DirectoryExists(prmRemoteDir) || client.FileExists(prmRemoteDir);
            }
            catch {}
            return res;
        }
        /// <summary>
        /// ディレクトリ作成
        /// </summary>
        /// <param name="prmDir">FTPでのディレクトリ</param>
        /// <returns>結果</returns>
        public bool MakeDir(string prmDir)
        {
            bool res = true;
            try
            {
                client.CreateDirectory(prmDir);
            }
            catch (Exception ex)
            {
                // The path is appended to the log so the failed directory can be identified.
                Log.Output(Log.LogKindError, "ディレクトリ作成エラー", ex.ToString() + "\r\n" + prmDir);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// 指定ディレクトリ配下の名前リストを取得する
        /// </summary>
        /// <param name="prmDir">FTPでのディレクトリ</param>
        /// <returns>指定ディレクトリ配下の名前リスト</returns>
        public List<string> GetFileList(string prmDir)
        {
            List<string> list = new List<string>();
            try
            {
                // The listing can include both files and subdirectories of prmDir.
                var fileinfos = client.GetListing(prmDir);
                if (fileinfos.Length > 0)
                {
                    // Full remote paths are returned, not bare names, so callers can pass the
                    // items straight to DeleteFile or DownloadFileFromFtp.
                    list = fileinfos.Select(x => x.FullName).ToList();
                }
            }
            catch { }
            // An empty directory and a failed listing both return an empty list, so the caller
            // cannot tell them apart.
            return list;
        }
        /// <summary>
        /// FTP上のファイルを削除する
        /// </summary>
        /// <param name="prmRemotePath">FTPでのパス</param>
        /// <returns>結果</returns>
        public bool DeleteFile(string prmRemotePath)
        {
            bool res = true;
            try
            {
                // A missing file or a refused delete surfaces as an exception, which becomes false
                // without logging.
                client.DeleteFile(prmRemotePath);
            }
            catch
            {
                res = false;
            }
            return res;
        }
        /// <summary>
        /// FTP上のファイルをリネームする
        /// </summary>
        /// <param name="prmRemotePath">FTPでの対象のパス</param>
        /// <param name="prmChangedName">リネーム後の名前</param>
        /// <returns>結果</returns>
        public bool RenameFile(string prmRemotePath, string prmChangedName)
        {
            bool res = true;
            try
            {
                // prmChangedName is passed unchanged as the rename target.
                client.Rename(prmRemotePath, prmChangedName);
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "ファイルリネームエラー", ex.ToString() + "\r\n" + prmRemotePath);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// FTPから代理店idリストのテキストファイルをダウンロードして、閲覧するための共通部品を更新
        /// </summary>
        /// <returns>結果</returns>
        public bool GetDairitenIdList()
        {
            bool isSuccesful = false;
            try
            {
                string fileFtpPath = FtpAccess.FtpDairitenIdListFilePath;
                string filePath = CommonDefine.DairitenIdListFilePath;
                // The remote list overwrites the local file at
                // CommonDefine.DairitenIdListFilePath. A failed download is already logged inside
                // DownloadFileFromFtp.
                isSuccesful = DownloadFileFromFtp(filePath, fileFtpPath);
                if (isSuccesful)
                {
                    // The file is decoded as Shift_JIS, so it must be saved in that encoding.
                    using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding("shift_jis")))
                    {
                        string line = "";
                        // Every line is added as read, including empty lines. Nothing here clears
                        // the shared list first, so each successful call appends the file's lines
                        // again.
                        while ((line = sr.ReadLine()) != null)
                        {
                            CommonDefine.DairitenIdList.Add(line);
                        }
                        sr.Close();
                    }
                }

            }
            catch
            {
                // If reading fails partway, the lines already added stay in
                // CommonDefine.DairitenIdList even though the method returns false.
                isSuccesful = false;
            }

            return isSuccesful;
        }
    }
}

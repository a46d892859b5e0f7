/*
 * Tests start-up pieces of the program against the temporary documents folder and the FTP server.
 * These are: saving settings from the dialog, the background log writer, rotation of log
 * generations, uploading the version file, and fetching the id list. Several tests call private
 * handlers through TestEnv reflection. They also read or change static state such as
 * Log.WholeLogList, CommonDefine.DairitenIdList and files under CommonDefine.MyDocumentPath. Being
 * in the "Program" collection keeps them from running in parallel with the other classes in it.
 */
using FluentFTP;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    [Collection("Program")]
    public class StartupTests
    {

        [Fact]
        public void SettingDialogSavesServerIdForTheMainForm()
        {
            using (FrmMain main = new FrmMain())
            using (FrmSettingDialog dialog = new FrmSettingDialog(main))
            {
                ((TextBox)TestEnv.Field(dialog, "TxtServerID")).Text = "7";
                // Saving copies the id to the main form's ServerId and writes the settings file,
                // which is read back next.
                TestEnv.Call(dialog, "BtnSave_Click", null, EventArgs.Empty);

                Assert.Equal("7", main.ServerId);
                Settings saved = SettingsFileAccess.GetSettingsFromXml();
                Assert.Equal("7", saved.ServerID);
                Assert.True(saved.SettingOK());
                // A default Settings fails SettingOK, so the true result above depends on what the
                // dialog saved.
                Assert.False(new Settings().SettingOK());
            }
        }

        [Fact]
        public void LogWriterAppendsQueuedEntriesToLog0()
        {
            using (FrmMain main = new FrmMain())
            {
                // DoWork runs directly on a plain thread and keeps going until workStatus is set
                // to -1 below; Join then waits for it to end.
                Thread writer = new Thread(() => TestEnv.Call(main, "BgwLogWrite_DoWork", null, null));
                writer.Start();
                // Waiting until WholeLogList holds Define.Generation lists shows the writer has
                // started, so its clearing of the queue cannot drop the entry queued next.
                while (Log.WholeLogList.Count < Define.Generation)
                {
                    Thread.Sleep(100);  // the writer clears the queue when it starts
                }
                string title = "test-" + Guid.NewGuid();
                Log.Output(Log.LogKindInfo, title, "detail");

                // The generation 0 file is the base path with 0 before .xml, for example log.xml
                // becomes log0.xml.
                string log0 = Define.LogSavePath.Replace(".xml", "0.xml");
                bool written = false;
                for (int i = 0; i < 20 && !written; i++)
                {
                    Thread.Sleep(500);
                    written = File.Exists(log0) && LogFileAccess.GetLogFromXml(log0).Any(l => l.Title == title && l.Detail == "detail");
                }
                TestEnv.SetField(main, "workStatus", -1);
                writer.Join();

                Assert.True(written);
                Assert.Contains(Log.WholeLogList[0], l => l.Title == title);
            }
        }

        [Fact]
        public void LogRotationShiftsGenerationsPastTheMaximum()
        {
            string basePath = Path.Combine(CommonDefine.MyDocumentPath, "rotate.xml");
            Func<int, string> gen = idx => basePath.Replace(".xml", idx + ".xml");
            // Exactly MaxLogNum entries, which is at the maximum, so the first rotation leaves
            // generation 0 in place.
            List<LogData> full = Enumerable.Range(0, Log.MaxLogNum).Select(i => new LogData { Date = DateTime.Now, Kind = "Info", Title = "t" + i }).ToList();
            // Generations 1 to Generation-1 each get one entry titled by its index, so each file's
            // move can be followed.
            for (int idx = 1; idx < Log.Generation; idx++)
            {
                LogFileAccess.SetLogToXml(new List<LogData> { new LogData { Title = "g" + idx } }, gen(idx));
            }

            LogFileAccess.SetLogToXml(full, gen(0));
            Log.LogLotate(basePath);
            Assert.True(File.Exists(gen(0)));   // not over the maximum yet

            full.Add(new LogData { Title = "over" });
            LogFileAccess.SetLogToXml(full, gen(0));
            Log.LogLotate(basePath);

            Assert.False(File.Exists(gen(0)));
            // One entry over the maximum moves generation 0 whole into 1 and shifts each older
            // file up one, so g1 lands in 2 and g2 in 3.
            Assert.Equal(Log.MaxLogNum + 1, LogFileAccess.GetLogFromXml(gen(1)).Count);
            Assert.Equal("g1", LogFileAccess.GetLogFromXml(gen(2))[0].Title);
            Assert.Equal("g2", LogFileAccess.GetLogFromXml(gen(3))[0].Title);
        }

        [Fact]
        public void VersionFileIsUploadedToTheServerFolder()
        {
            using (FrmMain main = new FrmMain())
            {
                main.ServerId = "9";
                // Reading Handle creates the window handle before UploadVersionFile runs.
                IntPtr handle = main.Handle;
                TestEnv.Call(main, "UploadVersionFile");

                string fileVersion = FileVersionInfo.GetVersionInfo(typeof(FrmMain).Assembly.Location).FileVersion;
                Assert.Equal(fileVersion, ((Label)TestEnv.Field(main, "LblVersion")).Text);

                string local = Path.Combine(CommonDefine.MyDocumentPath, "version-dl.xml");
                using (FtpAccess ftp = new FtpAccess())
                {
                    // Both the download and the existence check use folder "9/", taken from
                    // ServerId.
                    Assert.True(ftp.DownloadFileFromFtp(local, FtpAccess.FtpAppTimeRankPath + "9/" + Define.VersionFileName));
                    Assert.True(ftp.FileOrDirExists(FtpAccess.FtpAppTimeRankPath + "9/" + Define.VersionFileName));
                    // over TLS (AUTH TLS), with the stand-in's certificate checked
                    Assert.True(((FtpClient)typeof(FtpAccess).GetProperty("client", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ftp)).IsEncrypted);
                }
                Assert.Equal(fileVersion, VersionFileAccess.GetVersionFromXml(local).FileVersion);
            }
        }

        [Fact]
        public void DairitenIdListIsDownloadedAndRead()
        {
            string source = Path.Combine(CommonDefine.MyDocumentPath, "dairiten-src.txt");
            File.WriteAllLines(source, new[] { "BID900", "BID901" });
            using (FtpAccess ftp = new FtpAccess())
            {
                string remote = FtpAccess.FtpDairitenIdListFilePath;
                // The remote parent directory, cut at the last slash, is made before the upload.
                ftp.MakeDir(remote.Substring(0, remote.LastIndexOf('/')));
                Assert.True(ftp.UploadFileToFtp(source, remote));

                // Fetches to CommonDefine.DairitenIdListFilePath, which TestEnv points into the
                // temp folder, and fills DairitenIdList from its lines.
                Assert.True(ftp.GetDairitenIdList());
            }

            Assert.True(File.Exists(CommonDefine.DairitenIdListFilePath));
            Assert.Contains("BID901", CommonDefine.DairitenIdList);
            Assert.True(Check.IsDairitenId("BID900"));
        }
    }
}

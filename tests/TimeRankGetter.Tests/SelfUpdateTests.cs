/*
 * Drives FrmMain's private VersionUp twice in a temporary working directory, using a schedule file
 * and the FTP folder for server id 5. When the scheduled version equals the running file version,
 * nothing names the exe's FTP path. When the scheduled version differs, the download is tried, its
 * failure is logged, there is no restart entry, and the local exe is left as it was. The working
 * directory and Define.UpScheduleSavePath are process-wide, so the finally block restores them. A
 * second test round-trips the schedule and version XML helpers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    [Collection("Program")]
    public class SelfUpdateTests
    {
        [Fact]
        public void VersionUpSkipsSameVersionAndRollsBackWhenExeIsMissing()
        {
            // Folder "5/" matches the ServerId set on the form below, so VersionUp looks for the
            // exe at this path.
            string exeFtpPath = FtpAccess.FtpAppTimeRankPath + "5/" + Define.ApplicationFileName;
            using (FtpAccess ftp = new FtpAccess())
            {
                ftp.DeleteFile(exeFtpPath); // the failure case needs no exe there
            }
            string dir = Path.Combine(Path.GetTempPath(), "selfupdate-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string savedDir = Environment.CurrentDirectory;
            string savedSchedule = Define.UpScheduleSavePath;
            FrmMain form = new FrmMain { ServerId = "5" };
            string running = FileVersionInfo.GetVersionInfo(typeof(FrmMain).Assembly.Location).FileVersion;
            try
            {
                Environment.CurrentDirectory = dir;
                Define.UpScheduleSavePath = Path.Combine(dir, "upschedule.xml");
                // Writes a fake exe into the working directory; after the failed update its text
                // must be unchanged and no .old copy may be left.
                File.WriteAllText(Define.ApplicationFileName, "running exe");

                UpScheduleFileAccess.SetUpScheduleToXml(new UpSchedule { Version = running, ExecutionDate = new DateTime(2020, 1, 1) }, Define.UpScheduleSavePath);
                TestEnv.Call(form, "VersionUp", DateTime.Now);
                Assert.DoesNotContain(Log.LogQueue.ToArray().Cast<LogData>(), l => l.Detail != null && l.Detail.Contains(exeFtpPath));

                UpScheduleFileAccess.SetUpScheduleToXml(new UpSchedule { Version = running + ".9", ExecutionDate = new DateTime(2020, 1, 1) }, Define.UpScheduleSavePath);
                TestEnv.Call(form, "VersionUp", DateTime.Now);
                Assert.Contains(Log.LogQueue.ToArray().Cast<LogData>(), l => l.Title == "FTPダウンロードエラー" && l.Detail.Contains(exeFtpPath));
                Assert.DoesNotContain(Log.LogQueue.ToArray().Cast<LogData>(), l => l.Title == "アプリケーション再起動");

                Assert.Equal("running exe", File.ReadAllText(Define.ApplicationFileName));
                Assert.False(File.Exists("TimeRankGetter.old"));
            }
            finally
            {
                Environment.CurrentDirectory = savedDir;
                Define.UpScheduleSavePath = savedSchedule;
                form.Dispose();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UpScheduleAndVersionFilesRoundTrip()
        {
            string path = Path.GetTempFileName();
            try
            {
                DateTime date = new DateTime(2024, 5, 6, 7, 8, 9);
                UpScheduleFileAccess.SetUpScheduleToXml(new UpSchedule { Version = "1.2.3.4", ExecutionDate = date }, path);
                UpSchedule schedule = UpScheduleFileAccess.GetUpScheduleFromXml(path);
                Assert.Equal("1.2.3.4", schedule.Version);
                Assert.Equal(date, schedule.ExecutionDate);

                // The same temp path is overwritten by the version file, so one file serves both
                // checks.
                VersionFileAccess.SetVersionToXml(new ValriTia.Version { FileVersion = "1.2.3.5" }, path);
                Assert.Equal("1.2.3.5", VersionFileAccess.GetVersionFromXml(path).FileVersion);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}

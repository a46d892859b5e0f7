using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ValriTia;
using Xunit;

namespace TimeRankGetter.Tests
{
    /// <summary>
    /// The preview window's reload worker (FrmTimeRankPreview) against the API stand-in.
    /// </summary>
    [Collection("Program")]
    public class PreviewTests : IClassFixture<PhpApiStubFixture>
    {
        // theme 1 of the stand-in, in a table laid out like the main form's theme list
        static DataTable Themes(Type idType)
        {
            var themes = new DataTable();
            themes.Columns.Add("No", idType);
            foreach (string name in new[] { "Districts", "Theme", "URL", "Err", "ServerID", "WorkDate", "LastUpdate", "Interval" })
            {
                themes.Columns.Add(name);
            }
            themes.Rows.Add(1, "東京都", "渋谷 居酒屋", "http://127.0.0.1:8082/theme1.html", "0", "1", "", "", "4");
            return themes;
        }

        // shows the form (its load starts the first reload) and runs the given steps while that reload is still busy
        static FrmTimeRankPreview ShowAndSettle(Type idType, Action<FrmTimeRankPreview> whileBusy)
        {
            // as under Application.Run, so that the worker's progress and completion come back to this thread
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new FrmTimeRankPreview(Themes(idType));
            form.Show();
            var worker = (BackgroundWorker)TestEnv.Field(form, "BgwReloadTimeRank");
            Assert.True(worker.IsBusy);
            whileBusy(form);
            for (int i = 0; i < 400 && worker.IsBusy; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void RefreshAndThemeClickDuringAReloadDoNotThrow()
        {
            using (FrmTimeRankPreview form = ShowAndSettle(typeof(long), f =>
            {
                TestEnv.Call(f, "BtnRefresh_Click", null, EventArgs.Empty);
                TestEnv.Call(f, "DgvThemeList_CellClick", null, new DataGridViewCellEventArgs(0, 0));
            }))
            {
                Assert.False(form.PicLoading.Visible);
            }
        }

        [Fact]
        public void FailedReloadIsLoggedAndUncoversTheWindow()
        {
            // an id column that is not a long makes the reload throw
            using (FrmTimeRankPreview form = ShowAndSettle(typeof(int), f => { }))
            {
                Assert.False(form.PicLoading.Visible);
                Assert.Contains(Log.LogQueue.ToArray().OfType<LogData>(), l => l.Detail != null && l.Detail.Contains("InvalidCastException"));
            }
        }
    }
}

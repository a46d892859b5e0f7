/*
 * Lets the user pick a listing theme from a grid and charts how many ranking entries were written
 * for it in each time-of-day slot. Each slot's count is drawn as a row of red cells, and the
 * slot's label is tinted orange when the selected shop has a timer time inside it. Every reload
 * goes through one BackgroundWorker whose DoWork hands the whole rebuild back to the UI thread
 * with Invoke, while progress 0 and 100 show and hide a full-window loading picture; a reload
 * that throws is logged and the picture hidden when the worker completes. The
 * themeChanged flag decides whether the shop and date drop-downs are rebuilt or only the chart is
 * recomputed. The load handler must run first, since it creates the chart table and column layout
 * that every reload fills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ValriTia;

namespace TimeRankGetter
{
    /// <summary>
    /// Class FrmTimeRankPreview.
    /// Implements the <see cref="System.Windows.Forms.Form" />
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
    public class FrmTimeRankPreview : Form
    {
        /// <summary>
        /// The theme search index
        /// </summary>
        private int themeSearchIndex = 0;
        /// <summary>
        /// The theme list dt
        /// </summary>
        private DataTable themeListDt;
        /// <summary>
        /// The time rank dt
        /// </summary>
        private DataTable timeRankDt;
        /// <summary>
        /// The date dt
        /// </summary>
        private DataTable dateDt;
        /// <summary>
        /// The theme changed
        /// </summary>
        private bool themeChanged = true;
        /// <summary>
        /// The shop dt
        /// </summary>
        private DataTable shopDt;

        /// <summary>
        /// The components
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// The DGV time rank preview
        /// </summary>
        private DataGridView DgvTimeRankPreview;
        /// <summary>
        /// The type
        /// </summary>
        private GroupBox grpType;
        /// <summary>
        /// The RDO type normal
        /// </summary>
        private RadioButton RdoTypeNormal;
        /// <summary>
        /// The RDO type sp
        /// </summary>
        private RadioButton RdoTypeSp;
        /// <summary>
        /// The interval
        /// </summary>
        private GroupBox grpInterval;
        /// <summary>
        /// The RDO1minute
        /// </summary>
        private RadioButton Rdo1minute;
        /// <summary>
        /// The RDO5minute
        /// </summary>
        private RadioButton Rdo5minute;
        /// <summary>
        /// The RDO10minute
        /// </summary>
        private RadioButton Rdo10minute;
        /// <summary>
        /// The RDO30minute
        /// </summary>
        private RadioButton Rdo30minute;
        /// <summary>
        /// The RDO60minute
        /// </summary>
        private RadioButton Rdo60minute;
        /// <summary>
        /// The BTN close
        /// </summary>
        private Button BtnClose;
        /// <summary>
        /// The LBL search theme
        /// </summary>
        private Label LblSearchTheme;
        /// <summary>
        /// The TXT search theme
        /// </summary>
        private TextBox TxtSearchTheme;
        /// <summary>
        /// The BTN search theme
        /// </summary>
        private Button BtnSearchTheme;
        /// <summary>
        /// The DGV theme list
        /// </summary>
        private DataGridView DgvThemeList;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmTimeRankPreview"/> class.
        /// </summary>
        public FrmTimeRankPreview()
        {
            // With this overload themeListDt stays null, yet the load handler's column setup needs
            // a bound table with at least eight columns.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmTimeRankPreview"/> class.
        /// </summary>
        /// <param name="prmThemeList">The PRM theme list.</param>
        public FrmTimeRankPreview(DataTable prmThemeList)
        {
            InitializeComponent();
            // The table is kept by reference and bound as it is. It must hold a long theme id in
            // column 0, the theme name in column 2 and an Err column, which the reload, search and
            // coloring code read.
            themeListDt = prmThemeList;
        }

        /// <summary>
        /// Handles the Load event of the TimeRankPreview control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TimeRankPreview_Load(object sender, EventArgs e)
        {
            // Binding creates the grid columns from the table, so the widths and headers below
            // need at least eight columns.
            DgvThemeList.DataSource = themeListDt;
            DgvThemeList.RowHeadersVisible = false;
            DgvThemeList.ColumnHeadersVisible = true;
            DgvThemeList.Columns[0].Width = 25;
            DgvThemeList.Columns[0].HeaderText = "No";
            DgvThemeList.Columns[1].Width = 55;
            DgvThemeList.Columns[1].HeaderText = "地域";
            DgvThemeList.Columns[2].Width = 200;
            DgvThemeList.Columns[2].HeaderText = "掲載テーマ";
            DgvThemeList.Columns[3].Width = 450;
            DgvThemeList.Columns[3].HeaderText = "URL";
            DgvThemeList.Columns[4].Visible = true;
            DgvThemeList.Columns[5].Visible = true;
            DgvThemeList.Columns[6].Visible = true;
            DgvThemeList.Columns[7].Visible = true;

            // Colors the rows whose Err cell is "1" in red, so the grid must already be bound.
            ReloadThemeList();

            // テーマタイムテール
            timeRankDt = new DataTable();
            // One row per time slot. Time holds the slot start as HH:mm, CountAll holds the entry
            // count, and the Count columns are only cells to color red as the bar.
            timeRankDt.Columns.Add("Time", Type.GetType("System.String"));
            timeRankDt.Columns.Add("CountAll", Type.GetType("System.Int32"));
            for (var x = 0; x < CommonDefine.ColumnNum; x++)
            {
                timeRankDt.Columns.Add("Count" + x, Type.GetType("System.String"));
            }

            // Row and column headers are hidden so the narrow Count cells read as one bar. Column
            // 1 is read back as an int when the bar is drawn.
            DgvTimeRankPreview.DataSource = timeRankDt;
            DgvTimeRankPreview.RowHeadersVisible = false;
            DgvTimeRankPreview.ColumnHeadersVisible = false;
            DgvTimeRankPreview.Columns[0].Width = 80;
            DgvTimeRankPreview.Columns[1].Width = 25;
            for (var x = 0; x < CommonDefine.ColumnNum; x++)
            {
                DgvTimeRankPreview.Columns[x + 2].Width = 10;
            }

            // First chart load. themeChanged starts true, so this run also fills the shop and date
            // drop-downs.
            BgwReloadTimeRank.RunWorkerAsync();
        }

        /// <summary>
        /// Reloads the theme list.
        /// </summary>
        private void ReloadThemeList()
        {
            // Only recolors the rows; it does not fetch the bound rows again.
            ChangeCellColor();
        }

        /// <summary>
        /// Changes the color of the cell.
        /// </summary>
        private void ChangeCellColor()
        {
            var index = 0;
            foreach (DataGridViewRow row in DgvThemeList.Rows)
            {
                // Err is compared as text, so any value other than "1" leaves the row's color as
                // it was. A row that was colored red earlier is never set back.
                if (row.Cells["Err"].Value.ToString() == "1")
                {
                    DgvThemeList.Rows[index].DefaultCellStyle.ForeColor = Color.Red;
                }

                index++;
            }

            // Copying the normal colors into the selection colors makes a selected row look like
            // an unselected one, so a red error row stays red when selected. With MultiSelect off
            // this touches one row.
            foreach (DataGridViewRow row in DgvThemeList.SelectedRows)
            {
                row.DefaultCellStyle.SelectionBackColor = row.DefaultCellStyle.BackColor;
                row.DefaultCellStyle.SelectionForeColor = row.DefaultCellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the DgvThemeList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DgvThemeList_SelectionChanged(object sender, EventArgs e)
        {
            // Each selection change recolors, so the row just selected gets selection colors that
            // match its normal ones.
            ChangeCellColor();
        }

        /// <summary>
        /// Handles the ColumnHeaderMouseClick event of the DgvThemeList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridViewCellMouseEventArgs"/> instance containing the event data.</param>
        private void DgvThemeList_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A header click can reorder the bound rows, so the coloring is run again over the
            // rows as they now stand.
            ChangeCellColor();
        }

        /// <summary>
        /// Handles the DoWork event of the BgwReloadTimeRank control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void BgwReloadTimeRank_DoWork(object sender, DoWorkEventArgs e)
        {
            // Progress 0 and 100 bracket the reload. They are handled on the UI thread to show and
            // hide the loading picture.
            BgwReloadTimeRank.ReportProgress(0);
            // ReloadTimeRank does all its work inside Invoke, so this call waits until the UI
            // thread has finished the rebuild.
            ReloadTimeRank();
            BgwReloadTimeRank.ReportProgress(100);
        }

        /// <summary>
        /// Handles the ProgressChanged event of the BgwReloadTimeRank control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void BgwReloadTimeRank_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 0)
            {
                // PicLoading is docked to fill and added first to the form's controls, so it sits
                // on top and covers the whole window while shown.
                PicLoading.Visible = true;
            }

            if (e.ProgressPercentage == 100)
            {
                PicLoading.Visible = false;
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the BgwReloadTimeRank control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void BgwReloadTimeRank_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A reload that threw never reported 100, so its error is logged and the picture hidden here.
            if (e.Error != null)
            {
                Log.Output(Define.LogKindError, "タイムランク表示更新時にエラー発生", e.Error.ToString(), false);
            }
            PicLoading.Visible = false;
        }

        /// <summary>
        /// Handles the CellClick event of the DgvThemeList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridViewCellEventArgs"/> instance containing the event data.</param>
        private void DgvThemeList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Marks the theme as new so the reload rebuilds the shop and date lists for it. A
            // click on any cell does this, even one in the row that is already selected. While a
            // reload is still running no other is started; the flag stays for the next one.
            themeChanged = true;
            if (BgwReloadTimeRank.IsBusy) { return; }
            BgwReloadTimeRank.RunWorkerAsync();
        }

        /// <summary>
        /// Handles the Click event of the BtnRefresh control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BtnRefresh_Click(object sender, EventArgs e)
        {
            // Reloads without setting themeChanged, so the shop and date choices are kept. Only
            // the chart is recomputed, using the current date, type and interval. Nothing is
            // started while a reload is still running.
            if (BgwReloadTimeRank.IsBusy) { return; }
            BgwReloadTimeRank.RunWorkerAsync();
        }

        /// <summary>
        /// Reloads the time rank.
        /// </summary>
        private void ReloadTimeRank()
        {
            // Everything below touches controls, so it runs on the UI thread. The
            // Application.DoEvents calls let the window handle pending messages, such as repaints,
            // during the long loops.
            Invoke(new MethodInvoker(() =>
            {
                Application.DoEvents();
                // With no theme rows nothing is loaded, and the chart keeps its previous contents.
                if (DgvThemeList.RowCount <= 0) { return; }
                // Column 0 must hold a boxed long, because this unboxing cast fails for any other
                // type.
                var themeId = (long)DgvThemeList.CurrentRow.Cells[0].Value;
                var timeRankList = TimeRankCalc.GetTimeRankFromDB(themeId, 4);

                if (themeChanged)
                {
                    // The flag is cleared first, so later refreshes skip this block until another
                    // theme cell is clicked.
                    themeChanged = false;
                    // The shop table is created and bound only while the combo is empty. Later
                    // runs refill the same bound table, so the binding stays in place.
                    if (CmbShop.Items.Count == 0)
                    {
                        shopDt = new DataTable();
                        shopDt.Columns.Add("key", Type.GetType("System.String"));
                        shopDt.Columns.Add("value", Type.GetType("System.String"));
                        CmbShop.DataSource = shopDt;
                        CmbShop.DisplayMember = "key";
                        CmbShop.ValueMember = "value";
                    }

                    shopDt.Clear();
                    // Shops come from the theme's time-rank state rows. Each shop id is then
                    // looked up, and a result with ShopID 0 is treated as not found and skipped. A
                    // shop that appears twice in the state rows is listed twice.
                    var timeRankStateList = PhpAccess.SelectTimeRankStateByThemeId(themeId);
                    foreach (var timeRankState in timeRankStateList)
                    {
                        var shop = PhpAccess.SelectShopMaster(timeRankState.ShopID);
                        if (shop.ShopID != 0)
                        {
                            // The shop name is shown and the shop id is kept as the value. The
                            // timer lookup later parses this value back to long.
                            shopDt.Rows.Add(shop.ShopName, shop.ShopID);
                        }
                    }

                    if (shopDt.Rows.Count > 0)
                    {
                        // Selecting the first shop gives the timer lookup a value. With no shops,
                        // the timer step is skipped.
                        CmbShop.SelectedIndex = 0;
                    }

                    // 日付選択
                    if (CmbDate.Items.Count == 0)
                    {
                        // Created and bound only once, the same way as the shop table.
                        dateDt = new DataTable();
                        dateDt.Columns.Add("key", Type.GetType("System.String"));
                        dateDt.Columns.Add("value", Type.GetType("System.String"));
                        CmbDate.DataSource = dateDt;
                        CmbDate.DisplayMember = "key";
                        CmbDate.ValueMember = "value";
                    }

                    var dateTimes = new List<DateTime>();

                    foreach (var timeRankListItem in timeRankList)
                    {
                        // Formatting to short-date text and parsing it back drops the time of day,
                        // so Distinct leaves one entry per calendar day. Both steps use the
                        // current culture.
                        dateTimes.Add(DateTime.Parse(timeRankListItem.WriteDate.ToShortDateString()));
                    }

                    dateTimes = dateTimes.Distinct().ToList();
                    dateDt.Clear();
                    if (dateTimes.Count > 0)
                    {
                        // This first row, shown as the average label with an empty value, selects
                        // the all-days branch below. It is added only when at least one date
                        // exists.
                        dateDt.Rows.Add("平均値", "");
                    }

                    foreach (var dateTimesValue in dateTimes)
                    {
                        // The value column is text, so the date is stored as text and parsed back
                        // with DateTime.Parse when it is chosen.
                        dateDt.Rows.Add(dateTimesValue.ToShortDateString(), dateTimesValue);
                    }

                    if (dateDt.Rows.Count > 0)
                    {
                        CmbDate.SelectedIndex = 0;
                    }

                    Application.DoEvents();
                }

                // Cleared on every run. Rows are rebuilt only when the date list has entries, so a
                // theme with no entries shows an empty chart.
                timeRankDt.Clear();

                if (dateDt.Rows.Count > 0)
                {
                    // Both tables hold each entry's write time as invariant text "yyyy/M/d
                    // HH:mm:ss", so the Like filter below can match on the trailing time part.
                    var normalDt = new DataTable();
                    normalDt.Columns.Add("Time", Type.GetType("System.String"));
                    var spDt = new DataTable();
                    spDt.Columns.Add("Time", Type.GetType("System.String"));
                    // Distinct day strings for each slot type. They are filled only in the
                    // all-days branch and serve as the divisor for the average.
                    var normalDateTime = new List<string>();
                    var spDateTime = new List<string>();

                    // Time Set
                    if (CmbDate.SelectedValue.ToString() == "")
                    {
                        // 全部の時
                        foreach (var timeRankListValue in timeRankList)
                        {
                            // All-days branch, chosen by an empty combo value. Every entry goes to
                            // the table of its type, and each type records the days it was seen
                            // on.
                            var date = timeRankListValue.WriteDate;
                            var timeString = date.ToString("yyyy/M/d HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                            // ThemeType "1" counts as normal; any other value goes to the special
                            // table.
                            if (timeRankListValue.ThemeType == "1")
                            {
                                normalDt.Rows.Add(timeString);
                                // Example: type-1 entries on two different days, plus three more
                                // on one of those days, leave two day strings here.
                                if (!normalDateTime.Contains(timeRankListValue.WriteDate.ToShortDateString()))
                                {
                                    normalDateTime.Add(timeRankListValue.WriteDate.ToShortDateString());
                                }
                            }
                            else
                            {
                                spDt.Rows.Add(timeString);
                                if (!spDateTime.Contains(timeRankListValue.WriteDate.ToShortDateString()))
                                {
                                    spDateTime.Add(timeRankListValue.WriteDate.ToShortDateString());
                                }
                            }
                            Application.DoEvents();
                        }
                    }
                    else
                    {
                        // 日付指定の場合
                        var selectDate = DateTime.Parse(CmbDate.SelectedValue.ToString());
                        // Single-date branch, which keeps only entries whose short-date text
                        // equals the chosen date. The day lists stay empty here, so the counts
                        // below are totals, not averages.
                        foreach (var timeRankListValue in timeRankList)
                        {
                            var date = timeRankListValue.WriteDate;
                            if (date.ToShortDateString() == selectDate.ToShortDateString())
                            {
                                var timeString = date.ToString("yyyy/M/d HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                                if (timeRankListValue.ThemeType == "1")
                                {
                                    normalDt.Rows.Add(timeString);
                                }
                                else
                                {
                                    spDt.Rows.Add(timeString);
                                }
                            }
                            Application.DoEvents();
                        }
                    }
                    Application.DoEvents();

                    var timeTable = new DataTable();
                    var timeTableTime = new List<string>();

                    // The type radio decides which table and day list feed the count. Type "1"
                    // comes from the normal radio.
                    if (GetSelectedType() == "1")
                    {
                        timeTable = normalDt;
                        timeTableTime = normalDateTime;
                    }
                    else
                    {
                        timeTable = spDt;
                        timeTableTime = spDateTime;
                    }

                    var nowInterval = GetInterval();

                    if (timeTable != null)
                    {
                        // Parsing a bare time gives today's date at midnight. Only the time part
                        // matters for the text filter and the labels.
                        var nowDateTime = DateTime.Parse("00:00:00");
                        // Steps through the day one minute at a time, in blocks of nowInterval
                        // minutes. The loop stops only when a block ends exactly at midnight, so
                        // the interval must divide 1440. A 10-minute interval gives 144 rows.
                        while (true)
                        {
                            var count = 0;
                            for (var t = 0; t < nowInterval; t++)
                            {
                                // Counts rows whose time text ends with this minute's HH:mm:ss.
                                // Because nowDateTime's seconds are always 00, the pattern always
                                // ends in :00.
                                var result = timeTable.Select("Time Like '%" + nowDateTime.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "'");
                                count += result.Length;
                                nowDateTime = nowDateTime.AddMinutes(1);
                            }
                            if (timeTableTime.Count > 0)
                            {
                                // Integer division by the number of days this type was seen on, so
                                // 7 matches over 3 days give 2. With an empty day list, as in the
                                // single-date branch, the total is kept.
                                count /= timeTableTime.Count;
                            }
                            // nowDateTime has already moved past the block, so subtracting the
                            // interval labels the row with the block's start. For example, the
                            // first 10-minute row is 00:00. The 40 empty strings fill Count
                            // columns, and Rows.Add fails if there are more values than columns.
                            timeRankDt.Rows.Add(
                                nowDateTime.AddMinutes(0 - nowInterval).ToString("HH:mm", DateTimeFormatInfo.InvariantInfo),
                                count,
                                "", "", "", "", "", "", "", "", "", "",
                                "", "", "", "", "", "", "", "", "", "",
                                "", "", "", "", "", "", "", "", "", "",
                                "", "", "", "", "", "", "", "", "", "");
                            // Ends after the block that reaches the next midnight. Comparing only
                            // the formatted time ignores the date rolling over.
                            if (nowDateTime.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo) == "00:00:00") { break; }
                            Application.DoEvents();
                        }
                    }
                    Application.DoEvents();


                    // タイマーデータ取得
                    var timerList = new List<TimeRankTimerEntity>();

                    // The timer list stays empty when the theme has no shops, so no slot is
                    // tinted.
                    if (shopDt.Rows.Count > 0)
                    {
                        // Timers are looked up for the selected shop, the theme and the selected
                        // slot type.
                        timerList = PhpAccess.SelectTimeRankTimer(long.Parse(CmbShop.SelectedValue.ToString()), themeId, GetSelectedType());
                    }

                    // Reads the bound grid row by row. Column 1 comes back as the int stored in
                    // CountAll.
                    for (var spanIndex = 0; spanIndex < DgvTimeRankPreview.RowCount; spanIndex++)
                    {
                        // カラム数
                        var columnData = (int)DgvTimeRankPreview[1, spanIndex].Value;

                        // 間隔
                        if (nowInterval == CommonDefine.Interval4)
                        {
                            // Longer intervals shrink the bar: the count is divided by 3 for the
                            // 30-minute choice and by 5 for the 60-minute choice. For example, 17
                            // with the 60-minute choice gives 3 red cells.
                            columnData /= 3;
                        }
                        else if (nowInterval == CommonDefine.Interval5)
                        {
                            columnData /= 5;
                        }

                        // 該当枚数分の線灯
                        for (var columnLightIndex = 0; columnLightIndex < columnData; columnLightIndex++)
                        {
                            // Caps the bar at the number of Count columns, so larger counts stop
                            // at the last column.
                            if (columnLightIndex >= CommonDefine.ColumnNum)
                            {
                                break;
                            }

                            // The offset of 2 skips the Time and CountAll columns.
                            DgvTimeRankPreview[columnLightIndex + 2, spanIndex].Style.BackColor = Color.Red;
                        }

                        // タイマー分の黄背景
                        var timeRankTime = DateTime.Parse(DgvTimeRankPreview[0, spanIndex].Value.ToString());
                        // The slot window runs from the start up to, but not including, start plus
                        // the interval. The label is parsed as a bare time, so it lands on today's
                        // date.
                        var timeRankTimeEnd = timeRankTime.AddMinutes(nowInterval);

                        foreach (var timerListValue in timerList)
                        {
                            // A time-only timer string also lands on today's date, which the
                            // comparison below needs in order to line up with the slot.
                            var nowTimerTime = DateTime.Parse(timerListValue.Time);

                            // Example: in a 10-minute chart, a timer at 08:10 marks the 08:10 row,
                            // not the 08:00 row.
                            if (DateTime.Compare(nowTimerTime, timeRankTime) >= 0 && DateTime.Compare(nowTimerTime, timeRankTimeEnd) < 0)
                            {
                                // One matching timer is enough to tint the label, so the search
                                // stops.
                                DgvTimeRankPreview[0, spanIndex].Style.BackColor = Color.Orange;
                                break;
                            }
                        }
                    }
                    Application.DoEvents();
                }
            }));
        }

        /// <summary>
        /// Gets the type of the selected.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetSelectedType()
        {
            // The normal radio maps to "1", and anything else, meaning the special radio, maps to
            // "2". This value picks the table above and is passed to the timer lookup.
            var type = "";

            if (RdoTypeNormal.Checked)
            {
                type = "1";
            }
            else
            {
                type = "2";
            }

            return type;
        }

        /// <summary>
        /// Gets the interval.
        /// </summary>
        /// <returns>System.Int32.</returns>
        private int GetInterval()
        {
            // Falls back to the 10-minute constant when no radio is checked. The form starts with
            // the 10-minute radio checked.
            int interval = CommonDefine.Interval3;
            if (Rdo1minute.Checked)
            {
                interval = CommonDefine.Interval1;
            }
            else if (Rdo5minute.Checked)
            {
                interval = CommonDefine.Interval2;
            }
            else if (Rdo10minute.Checked)
            {
                interval = CommonDefine.Interval3;
            }
            else if (Rdo30minute.Checked)
            {
                interval = CommonDefine.Interval4;
            }
            else if (Rdo60minute.Checked)
            {
                interval = CommonDefine.Interval5;
            }

            return interval;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the DgvTimeRankPreview control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DgvTimeRankPreview_SelectionChanged(object sender, EventArgs e)
        {
            // Uses the same color mirroring as the theme list, so red bar cells and orange labels
            // stay visible when selected.
            foreach (DataGridViewCell cell in DgvTimeRankPreview.SelectedCells)
            {
                cell.Style.SelectionBackColor = cell.Style.BackColor;
                cell.Style.SelectionForeColor = cell.Style.ForeColor;
            }
        }

        /// <summary>
        /// Handles the Click event of the BtnSearchTheme control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BtnSearchTheme_Click(object sender, EventArgs e)
        {
            SearchTheme();
        }

        /// <summary>
        /// Handles the KeyDown event of the TxtSearchTheme control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void TxtSearchTheme_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter searches for the next match. Any other key resets the start, so an edited
            // search begins again from the top.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    SearchTheme();
                    break;
                default:
                    themeSearchIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// Searches the theme.
        /// </summary>
        private void SearchTheme()
        {
            if (DgvThemeList.RowCount <= 0) { return; }
            // Resumes after the last hit and looks in the theme name column with a case-sensitive
            // IndexOf. An empty search text matches every row.
            for (var x = themeSearchIndex; x < DgvThemeList.Rows.Count; x++)
            {
                if (DgvThemeList[2, x].Value.ToString().IndexOf(TxtSearchTheme.Text) >= 0)
                {
                    // Moving the current cell selects the row but raises no CellClick, so no
                    // reload starts here.
                    DgvThemeList.CurrentCell = DgvThemeList[0, x];
                    // The next search starts one row below this hit.
                    themeSearchIndex = x + 1;
                    return;
                }
            }

            // No match is left, so the user is told the end was reached, and both the search start
            // and the current cell go back to the first row. The row-count check above ensures row
            // 0 exists.
            MessageBox.Show("終端まで検索しました");
            themeSearchIndex = 0;
            DgvThemeList.CurrentCell = DgvThemeList[0, 0];
        }

        /// <summary>
        /// Handles the Click event of the BtnClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit dispose, then lets
            // the base form release the controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTimeRankPreview));
            this.DgvTimeRankPreview = new System.Windows.Forms.DataGridView();
            this.grpType = new System.Windows.Forms.GroupBox();
            this.RdoTypeNormal = new System.Windows.Forms.RadioButton();
            this.RdoTypeSp = new System.Windows.Forms.RadioButton();
            this.grpInterval = new System.Windows.Forms.GroupBox();
            this.Rdo1minute = new System.Windows.Forms.RadioButton();
            this.Rdo5minute = new System.Windows.Forms.RadioButton();
            this.Rdo10minute = new System.Windows.Forms.RadioButton();
            this.Rdo30minute = new System.Windows.Forms.RadioButton();
            this.Rdo60minute = new System.Windows.Forms.RadioButton();
            this.BtnClose = new System.Windows.Forms.Button();
            this.LblSearchTheme = new System.Windows.Forms.Label();
            this.TxtSearchTheme = new System.Windows.Forms.TextBox();
            this.BtnSearchTheme = new System.Windows.Forms.Button();
            this.DgvThemeList = new System.Windows.Forms.DataGridView();
            this.BtnRefresh = new System.Windows.Forms.Button();
            this.CmbDate = new System.Windows.Forms.ComboBox();
            this.CmbShop = new System.Windows.Forms.ComboBox();
            this.BgwReloadTimeRank = new System.ComponentModel.BackgroundWorker();
            this.PicLoading = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.DgvTimeRankPreview)).BeginInit();
            this.grpType.SuspendLayout();
            this.grpInterval.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DgvThemeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PicLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // DgvTimeRankPreview
            // 
            this.DgvTimeRankPreview.AllowUserToAddRows = false;
            this.DgvTimeRankPreview.AllowUserToDeleteRows = false;
            this.DgvTimeRankPreview.AllowUserToResizeColumns = false;
            this.DgvTimeRankPreview.AllowUserToResizeRows = false;
            this.DgvTimeRankPreview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DgvTimeRankPreview.Location = new System.Drawing.Point(261, 107);
            this.DgvTimeRankPreview.Name = "DgvTimeRankPreview";
            this.DgvTimeRankPreview.ReadOnly = true;
            this.DgvTimeRankPreview.RowTemplate.Height = 21;
            this.DgvTimeRankPreview.Size = new System.Drawing.Size(525, 533);
            this.DgvTimeRankPreview.TabIndex = 7;
            this.DgvTimeRankPreview.SelectionChanged += new System.EventHandler(this.DgvTimeRankPreview_SelectionChanged);
            // 
            // grpType
            // 
            this.grpType.Controls.Add(this.RdoTypeNormal);
            this.grpType.Controls.Add(this.RdoTypeSp);
            this.grpType.Location = new System.Drawing.Point(651, 50);
            this.grpType.Name = "grpType";
            this.grpType.Size = new System.Drawing.Size(131, 29);
            this.grpType.TabIndex = 5;
            this.grpType.TabStop = false;
            // 
            // RdoTypeNormal
            // 
            this.RdoTypeNormal.AutoSize = true;
            this.RdoTypeNormal.Checked = true;
            this.RdoTypeNormal.Location = new System.Drawing.Point(3, 9);
            this.RdoTypeNormal.Name = "RdoTypeNormal";
            this.RdoTypeNormal.Size = new System.Drawing.Size(59, 16);
            this.RdoTypeNormal.TabIndex = 0;
            this.RdoTypeNormal.TabStop = true;
            this.RdoTypeNormal.Text = "通常枠";
            this.RdoTypeNormal.UseVisualStyleBackColor = true;
            // 
            // RdoTypeSp
            // 
            this.RdoTypeSp.AutoSize = true;
            this.RdoTypeSp.Location = new System.Drawing.Point(66, 9);
            this.RdoTypeSp.Name = "RdoTypeSp";
            this.RdoTypeSp.Size = new System.Drawing.Size(59, 16);
            this.RdoTypeSp.TabIndex = 1;
            this.RdoTypeSp.Text = "特別枠";
            this.RdoTypeSp.UseVisualStyleBackColor = true;
            // 
            // grpInterval
            // 
            this.grpInterval.Controls.Add(this.Rdo1minute);
            this.grpInterval.Controls.Add(this.Rdo5minute);
            this.grpInterval.Controls.Add(this.Rdo10minute);
            this.grpInterval.Controls.Add(this.Rdo30minute);
            this.grpInterval.Controls.Add(this.Rdo60minute);
            this.grpInterval.Location = new System.Drawing.Point(261, 50);
            this.grpInterval.Name = "grpInterval";
            this.grpInterval.Size = new System.Drawing.Size(388, 29);
            this.grpInterval.TabIndex = 4;
            this.grpInterval.TabStop = false;
            // 
            // Rdo1minute
            // 
            this.Rdo1minute.AutoSize = true;
            this.Rdo1minute.Location = new System.Drawing.Point(5, 9);
            this.Rdo1minute.Name = "Rdo1minute";
            this.Rdo1minute.Size = new System.Drawing.Size(65, 16);
            this.Rdo1minute.TabIndex = 0;
            this.Rdo1minute.Text = "1分間隔";
            this.Rdo1minute.UseVisualStyleBackColor = true;
            // 
            // Rdo5minute
            // 
            this.Rdo5minute.AutoSize = true;
            this.Rdo5minute.Location = new System.Drawing.Point(76, 9);
            this.Rdo5minute.Name = "Rdo5minute";
            this.Rdo5minute.Size = new System.Drawing.Size(67, 16);
            this.Rdo5minute.TabIndex = 1;
            this.Rdo5minute.Text = "５分間隔";
            this.Rdo5minute.UseVisualStyleBackColor = true;
            // 
            // Rdo10minute
            // 
            this.Rdo10minute.AutoSize = true;
            this.Rdo10minute.Checked = true;
            this.Rdo10minute.Location = new System.Drawing.Point(149, 9);
            this.Rdo10minute.Name = "Rdo10minute";
            this.Rdo10minute.Size = new System.Drawing.Size(75, 16);
            this.Rdo10minute.TabIndex = 2;
            this.Rdo10minute.TabStop = true;
            this.Rdo10minute.Text = "１０分間隔";
            this.Rdo10minute.UseVisualStyleBackColor = true;
            // 
            // Rdo30minute
            // 
            this.Rdo30minute.AutoSize = true;
            this.Rdo30minute.Location = new System.Drawing.Point(230, 9);
            this.Rdo30minute.Name = "Rdo30minute";
            this.Rdo30minute.Size = new System.Drawing.Size(75, 16);
            this.Rdo30minute.TabIndex = 3;
            this.Rdo30minute.Text = "３０分間隔";
            this.Rdo30minute.UseVisualStyleBackColor = true;
            // 
            // Rdo60minute
            // 
            this.Rdo60minute.AutoSize = true;
            this.Rdo60minute.Location = new System.Drawing.Point(311, 9);
            this.Rdo60minute.Name = "Rdo60minute";
            this.Rdo60minute.Size = new System.Drawing.Size(75, 16);
            this.Rdo60minute.TabIndex = 4;
            this.Rdo60minute.Text = "６０分間隔";
            this.Rdo60minute.UseVisualStyleBackColor = true;
            // 
            // BtnClose
            // 
            this.BtnClose.Location = new System.Drawing.Point(686, 12);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(96, 32);
            this.BtnClose.TabIndex = 0;
            this.BtnClose.Text = "閉じる";
            this.BtnClose.UseVisualStyleBackColor = true;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // LblSearchTheme
            // 
            this.LblSearchTheme.AutoSize = true;
            this.LblSearchTheme.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblSearchTheme.Location = new System.Drawing.Point(13, 29);
            this.LblSearchTheme.Name = "LblSearchTheme";
            this.LblSearchTheme.Size = new System.Drawing.Size(108, 15);
            this.LblSearchTheme.TabIndex = 56;
            this.LblSearchTheme.Text = "掲載テーマ検索";
            // 
            // TxtSearchTheme
            // 
            this.TxtSearchTheme.Location = new System.Drawing.Point(16, 50);
            this.TxtSearchTheme.Name = "TxtSearchTheme";
            this.TxtSearchTheme.Size = new System.Drawing.Size(214, 19);
            this.TxtSearchTheme.TabIndex = 1;
            this.TxtSearchTheme.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtSearchTheme_KeyDown);
            // 
            // BtnSearchTheme
            // 
            this.BtnSearchTheme.Location = new System.Drawing.Point(16, 75);
            this.BtnSearchTheme.Name = "BtnSearchTheme";
            this.BtnSearchTheme.Size = new System.Drawing.Size(214, 23);
            this.BtnSearchTheme.TabIndex = 2;
            this.BtnSearchTheme.Text = "掲載テーマ検索";
            this.BtnSearchTheme.UseVisualStyleBackColor = true;
            this.BtnSearchTheme.Click += new System.EventHandler(this.BtnSearchTheme_Click);
            // 
            // DgvThemeList
            // 
            this.DgvThemeList.AllowUserToAddRows = false;
            this.DgvThemeList.AllowUserToResizeColumns = false;
            this.DgvThemeList.AllowUserToResizeRows = false;
            this.DgvThemeList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DgvThemeList.Location = new System.Drawing.Point(12, 104);
            this.DgvThemeList.MultiSelect = false;
            this.DgvThemeList.Name = "DgvThemeList";
            this.DgvThemeList.ReadOnly = true;
            this.DgvThemeList.RowTemplate.Height = 21;
            this.DgvThemeList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DgvThemeList.Size = new System.Drawing.Size(218, 535);
            this.DgvThemeList.TabIndex = 3;
            this.DgvThemeList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvThemeList_CellClick);
            this.DgvThemeList.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DgvThemeList_ColumnHeaderMouseClick);
            this.DgvThemeList.SelectionChanged += new System.EventHandler(this.DgvThemeList_SelectionChanged);
            // 
            // BtnRefresh
            // 
            this.BtnRefresh.Location = new System.Drawing.Point(551, 83);
            this.BtnRefresh.Name = "BtnRefresh";
            this.BtnRefresh.Size = new System.Drawing.Size(96, 22);
            this.BtnRefresh.TabIndex = 60;
            this.BtnRefresh.Text = "表示更新";
            this.BtnRefresh.UseVisualStyleBackColor = true;
            this.BtnRefresh.Click += new System.EventHandler(this.BtnRefresh_Click);
            // 
            // CmbDate
            // 
            this.CmbDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmbDate.FormattingEnabled = true;
            this.CmbDate.Location = new System.Drawing.Point(261, 83);
            this.CmbDate.Name = "CmbDate";
            this.CmbDate.Size = new System.Drawing.Size(121, 20);
            this.CmbDate.TabIndex = 59;
            // 
            // CmbShop
            // 
            this.CmbShop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmbShop.FormattingEnabled = true;
            this.CmbShop.Location = new System.Drawing.Point(398, 83);
            this.CmbShop.Name = "CmbShop";
            this.CmbShop.Size = new System.Drawing.Size(121, 20);
            this.CmbShop.TabIndex = 61;
            // 
            // BgwReloadTimeRank
            // 
            this.BgwReloadTimeRank.WorkerReportsProgress = true;
            this.BgwReloadTimeRank.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwReloadTimeRank_DoWork);
            this.BgwReloadTimeRank.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BgwReloadTimeRank_ProgressChanged);
            this.BgwReloadTimeRank.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BgwReloadTimeRank_RunWorkerCompleted);
            // 
            // PicLoading
            // 
            this.PicLoading.BackColor = System.Drawing.Color.White;
            this.PicLoading.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PicLoading.Image = ((System.Drawing.Image)(resources.GetObject("PicLoading.Image")));
            this.PicLoading.Location = new System.Drawing.Point(0, 0);
            this.PicLoading.Name = "PicLoading";
            this.PicLoading.Size = new System.Drawing.Size(798, 651);
            this.PicLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.PicLoading.TabIndex = 154;
            this.PicLoading.TabStop = false;
            // 
            // FrmTimeRankPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(798, 651);
            this.Controls.Add(this.PicLoading);
            this.Controls.Add(this.CmbShop);
            this.Controls.Add(this.BtnRefresh);
            this.Controls.Add(this.CmbDate);
            this.Controls.Add(this.LblSearchTheme);
            this.Controls.Add(this.TxtSearchTheme);
            this.Controls.Add(this.BtnSearchTheme);
            this.Controls.Add(this.DgvThemeList);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.DgvTimeRankPreview);
            this.Controls.Add(this.grpType);
            this.Controls.Add(this.grpInterval);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(814, 689);
            this.MinimumSize = new System.Drawing.Size(814, 689);
            this.Name = "FrmTimeRankPreview";
            this.Text = "タイムランク確認";
            this.Load += new System.EventHandler(this.TimeRankPreview_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DgvTimeRankPreview)).EndInit();
            this.grpType.ResumeLayout(false);
            this.grpType.PerformLayout();
            this.grpInterval.ResumeLayout(false);
            this.grpInterval.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DgvThemeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PicLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// The loading
        /// </summary>
        public PictureBox PicLoading;
        /// <summary>
        /// Its DoWork and ProgressChanged handlers are wired in InitializeComponent. RunWorkerAsync
        /// is called from the load handler, from theme clicks and from the refresh button.
        /// </summary>
        private BackgroundWorker BgwReloadTimeRank;
        /// <summary>
        /// Bound to shopDt. Its value is the shop id as text.
        /// </summary>
        private ComboBox CmbShop;
        private Button BtnRefresh;
        /// <summary>
        /// Bound to dateDt. An empty value selects the all-days average.
        /// </summary>
        private ComboBox CmbDate;
        #endregion


    }
}

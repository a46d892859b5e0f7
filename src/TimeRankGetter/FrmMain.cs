/*
 * Main window of a collector that picks the themes due today for this server, fetches each theme's
 * listing pages every collectionIntervalMin minutes all day, records shops that are new or have
 * moved ahead, and writes the results to the database once the date changes. BgwTimerCheck drives
 * the flow: it reloads themeListDt (the grid's source) and fills workQueue. It then starts the
 * three BgwGetUpTime workers, which share timeRankDic, shopNumDic, shopNumSpDic and errorCountDic
 * under dicLock, and waits for them each round. When the day ends it flags failing themes and
 * hands copies of the dictionaries to a save thread. BgwLogWrite flushes the log queue to XML
 * generations, and the timer also polls an FTP schedule to replace its own executable and restart.
 * workStatus, read and written by all these threads, gates closing, settings and the minute tasks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ValriTia;
using Newtonsoft.Json;

namespace TimeRankGetter
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Values of workStatus. StatusClosing stops the log writer loop and suppresses annotation
        /// updates. It is set by VersionUp before restarting, and by choosing Ignore when closing
        /// while work is in progress.
        /// </summary>
        const int StatusWaiting = 0;		//作業ステータス・待機中
        const int StatusWorking = 1;		//作業ステータス・作業中
        const int StatusClosing = -1;		//作業ステータス・終了中

        /// <summary>
        /// Start of the window covered by the latest round, always targetEndDate minus
        /// collectionIntervalMin. DoSave receives it after the day ends, so at that point it holds
        /// the start of the last round of the day.
        /// </summary>
        private DateTime targetStartDate;   //対象日開始日付

        /// <summary>
        /// End of the latest round's window: the time the round started, truncated to the minute,
        /// so 10:20:03 becomes 10:20.
        /// </summary>
        private DateTime targetEndDate;     //対象日終了日付

        /// <summary>
        /// Holds string pairs {theme No, URL}, refilled by the timer before each round and drained
        /// by the three collection workers. DoCollection still locks SyncRoot, because checking
        /// Count and dequeuing must happen as one step.
        /// </summary>
        private Queue workQueue = Queue.Synchronized(new Queue());  //作業依頼キュー

        /// <summary>
        /// Compared as text with the ServerID column and with row values, so it must equal the
        /// integer's ToString form, such as "2" rather than "02".
        /// </summary>
        public String ServerId = "";	    //作業を行うサーバを識別するためのID

        /// <summary>
        /// Replaced on each ReloadThemeList together with shopList; DoSave looks up BelmeniaID in
        /// shopList and then the password in this list.
        /// </summary>
        private List<CustomerMasterEntity> customerList = new List<CustomerMasterEntity>(); //顧客リスト

        List<ShopMasterEntity> shopList = new List<ShopMasterEntity>(); //店舗リスト

        /// <summary>
        /// Backing table of DgvThemeList. Its column order is relied on by index in Main_Load and
        /// SearchTheme, and by name in ChangeCellColor, LoadLastUpdate, GetNextWorkDate and the
        /// timer.
        /// </summary>
        DataTable themeListDt = new DataTable();    //テーマリストを保持するデータテーブル

        /// <summary>
        /// Keyed by ThemeID. PostErrFlag takes the entity it updates from here, so a theme must
        /// have been loaded by ReloadThemeList before its error flag can be written.
        /// </summary>
        Dictionary<long, ThemeMasterEntity> themeDic = new Dictionary<long, ThemeMasterEntity>();   //テーマ情報辞書

        /// <summary>
        /// PrefID to prefecture name, used to fill the Districts column.
        /// </summary>
        Dictionary<string, string> prefDic = new Dictionary<string, string>();  //都道府県名辞書

        /// <summary>
        /// Holds only themes that have a schedule record in the database. Themes without one still
        /// get a default row in the grid but are not added here, and RegistTimeRankToDB reads its
        /// schedule entities from a copy of this dictionary.
        /// </summary>
        Dictionary<long, TimeRankScheduleEntity> scheduleDic = new Dictionary<long, TimeRankScheduleEntity>();   //タイムランク取得スケジュール辞書

        /// <summary>
        /// Row index at which the next SearchTheme scan starts, so repeated Enter presses step
        /// through matches.
        /// </summary>
        int themeSearchIndex = 0;   //検索開始位置

        /// <summary>
        /// Read and written by the UI, timer, log, save and collection threads without a lock.
        /// </summary>
        int workStatus = StatusWaiting;     //作業ステータスを保持する変数

        /// <summary>
        /// Per theme, the rank records collected so far. Seeded from the database at the start of
        /// the collection day and appended to by GetUpTime in every round.
        /// </summary>
        private Dictionary<long, List<TimeRankEntity>> timeRankDic = new Dictionary<long, List<TimeRankEntity>>();      //タイムランク情報辞書

        /// <summary>
        /// Latest non-SP shop count per theme (total minus SP), overwritten by each successful
        /// fetch.
        /// </summary>
        private Dictionary<long, int> shopNumDic = new Dictionary<long, int>();      //テーマ別登録店舗数辞書（通常）

        /// <summary>
        /// Latest SP shop count per theme, overwritten by each successful fetch.
        /// </summary>
        private Dictionary<long, int> shopNumSpDic = new Dictionary<long, int>();    //テーマ別登録店舗数辞書（SP店舗）

        /// <summary>
        /// Guards the four result dictionaries while the three collection workers update them at
        /// the same time.
        /// </summary>
        private readonly object dicLock = new object();     //収集スレッド間で共有する辞書のロック

        /// <summary>
        /// Per theme, the number of fetches during the current collection day whose error message
        /// contained 404 or 500. Cleared at the start of the day and read by PostErrFlag at its
        /// end.
        /// </summary>
        private Dictionary<long, int> errorCountDic = new Dictionary<long, int>();

        //情報収集対象時間[分]
        int collectionIntervalMin = 20;

        /// <summary>
        /// Date seen on the previous timer pass. Starting at NullDate makes the first pass differ
        /// from today, so the list is reloaded and due themes are picked right after start-up.
        /// </summary>
        DateTime oldDate = CommonDefine.NullDate;

        /// <summary>
        /// -1 never equals a real minute, so the per-minute tasks run on the very first timer pass.
        /// </summary>
        int oldMin = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FrmMain()
        {
            // Wires the event handlers; Main_Load runs later, when the form is loaded.
            InitializeComponent();
        }

        /// <summary>
        /// メインフォーム起動時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Main_Load(object sender, EventArgs e)
        {
            // Sets which protocols outgoing connections made through ServicePointManager, such as
            // the WebClient page downloads, may negotiate.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            Settings settings;

            //フォルダチェック
            foreach (string dir in Define.DirList)
            {
                // Each missing folder from Define.DirList is created, so the later log, JSON and
                // version files can be written.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }

            //代理店IDリストを取得
            using (FtpAccess ftp = new FtpAccess())
            {
                // The using block disposes the FTP connection right after GetDairitenIdList
                // returns.
                ftp.GetDairitenIdList();
            }

            //ログ書込みスレッドを起動
            BgwLogWrite.RunWorkerAsync();

            // Allows at most three concurrent connections per host, the same number as the
            // BgwGetUpTime workers that download at once.
            ServicePointManager.DefaultConnectionLimit = 3;

            //設定ファイルを読み込み、未設定ならば設定ダイアログを表示
            settings = SettingsFileAccess.GetSettingsFromXml();
            // When SettingOK reports false, the modal settings dialog is shown and start-up waits
            // until it is closed.
            if (!settings.SettingOK())
            {
                ShowSettingDialog();
            }

            //サーバーID取得
            settings = SettingsFileAccess.GetSettingsFromXml();
            // The file is read a second time, so ServerId reflects the settings as stored after
            // the dialog, if one was shown.
            ServerId = settings.ServerID;

            //テーマリストを保持するデータテーブルを作成
            themeListDt = new DataTable(Define.ListTn);
            // The order of these columns fixes the grid indexes set below, the index used by
            // SearchTheme and the order of values in ReloadThemeList's Rows.Add.
            themeListDt.Columns.Add("No", System.Type.GetType("System.Int64"));
            themeListDt.Columns.Add("Districts", System.Type.GetType("System.String"));
            themeListDt.Columns.Add("Theme", System.Type.GetType("System.String"));
            themeListDt.Columns.Add("URL", System.Type.GetType("System.String"));
            themeListDt.Columns.Add("Err", System.Type.GetType("System.String"));
            themeListDt.Columns.Add("ServerID", System.Type.GetType("System.Int32"));
            themeListDt.Columns.Add("WorkDate", System.Type.GetType("System.DateTime"));
            themeListDt.Columns.Add("LastUpdate", System.Type.GetType("System.DateTime"));
            themeListDt.Columns.Add("Interval", System.Type.GetType("System.Int32"));

            // Binding generates one grid column per table column in the same order, which the
            // index-based formatting below relies on.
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
            // Err and ServerID stay in the table for ChangeCellColor and the timer's filter, but
            // are hidden from the user.
            DgvThemeList.Columns[4].Visible = false;
            DgvThemeList.Columns[5].Visible = false;
            DgvThemeList.Columns[6].Width = 100;
            DgvThemeList.Columns[6].HeaderText = "次回更新日";
            DgvThemeList.Columns[6].Visible = true;
            DgvThemeList.Columns[7].Width = 100;
            DgvThemeList.Columns[7].HeaderText = "最終更新日";
            DgvThemeList.Columns[7].Visible = true;
            DgvThemeList.Columns[8].Width = 50;
            DgvThemeList.Columns[8].HeaderText = "更新間隔";
            DgvThemeList.Columns[8].Visible = true;

            //掲載テーマ一覧をリフレッシュ
            ReloadThemeList();

            //メインのタイマスレッドを起動
            BgwTimerCheck.RunWorkerAsync();
        }

        /// <summary>
        /// 掲載テーマ一覧をリフレッシュする
        /// </summary>
        private void ReloadThemeList()
        {
            // Runs on the UI thread through Invoke, because themeListDt is bound to the grid and
            // this method is also called from the timer and save threads. When called on the UI
            // thread, as from Main_Load, Invoke runs the delegate directly.
            this.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    // Clearing only the rows keeps the columns and the grid formatting set up in
                    // Main_Load.
                    if (themeListDt.Rows.Count > 0)
                    {
                        themeListDt.Clear();
                    }

                    //顧客一覧取得
                    customerList = PhpAccess.FindCustomerMaster();

                    //店舗一覧取得
                    int.TryParse(ServerId, out int serverId);
                    // A ServerId that does not parse leaves serverId at 0, and that 0 is what
                    // SelectShopMaster receives.
                    shopList = PhpAccess.SelectShopMaster(serverId);

                    //都道府県Id、名辞書を作成
                    prefDic.Clear();
                    // Dictionary.Add throws on a repeated PrefID; the catch below then logs it and
                    // the rest of the reload is skipped.
                    List<PrefMasterEntity> pmEntities = PhpAccess.FindPrefMaster();
                    foreach (PrefMasterEntity pmEntity in pmEntities)
                    {
                        prefDic.Add(pmEntity.PrefID, pmEntity.PrefName);
                    }

                    //スケジュール情報辞書を作成
                    scheduleDic.Clear();
                    // A repeated ThemeID in the schedule list likewise throws into the catch.
                    List<TimeRankScheduleEntity> scheduleEntities = PhpAccess.FindTimeRankSchedule();
                    foreach (TimeRankScheduleEntity scheduleEntity in scheduleEntities)
                    {
                        scheduleDic.Add(scheduleEntity.ThemeID, scheduleEntity);
                    }

                    //テーマ一覧を取得
                    themeDic.Clear();
                    List<ThemeMasterEntity> tmEntities = PhpAccess.FindThemeMaster();
                    foreach (ThemeMasterEntity tmEntity in tmEntities)
                    {
                        themeDic.Add(tmEntity.ThemeID, tmEntity);
                        // A theme without a schedule record gets a default: ServerID 0, NullDate
                        // dates and Define.UpdateInterval days. It shows as assigned to server 0
                        // and passes the timer's ServerID filter only if ServerId is "0".
                        TimeRankScheduleEntity scheduleEntity = new TimeRankScheduleEntity();
                        if (scheduleDic.ContainsKey(tmEntity.ThemeID))
                        {
                            scheduleEntity = scheduleDic[tmEntity.ThemeID];
                        }
                        else
                        {
                            scheduleEntity.ThemeID = tmEntity.ThemeID;
                            scheduleEntity.ServerID = 0;
                            scheduleEntity.ScheduleDate = CommonDefine.NullDate;
                            scheduleEntity.LastScheduleDate = CommonDefine.NullDate;
                            scheduleEntity.BetweenDay = Define.UpdateInterval;
                            scheduleEntity.RegistDate = CommonDefine.NullDate;
                            scheduleEntity.UpdateDate = CommonDefine.NullDate;
                        }
                        // Values follow the column order from Main_Load. prefDic[tmEntity.PrefID]
                        // throws for an unknown prefecture, which ends the loop in the catch with
                        // only the rows added so far.
                        themeListDt.Rows.Add(new Object[] { tmEntity.ThemeID, prefDic[tmEntity.PrefID], tmEntity.ThemeName, tmEntity.ThemeUrl, tmEntity.CheckError, 
                            scheduleEntity.ServerID, scheduleEntity.ScheduleDate, scheduleEntity.LastScheduleDate, scheduleEntity.BetweenDay });
                    }

                    // An empty list is only logged. It is refilled on the next date change,
                    // settings close or save, whichever comes first.
                    if (themeListDt.Rows.Count == 0)
                    {
                        Log.Output(Define.LogKindError, "テーマ一覧取得失敗", "", false);
                    }

                    //セルの背景色を変更する
                    ChangeCellColor();
                    // LoadLastUpdate and the title depend on the freshly added rows, so they run
                    // after them.
                    this.LoadLastUpdate();
                    this.Text = "TimeRankGetter " + ServerId + "号機";
                }
                catch (Exception ex)
                {
                    Log.Output(Define.LogKindError, "テーマ一覧更新時にエラー発生", ex.ToString(), false);
                }
            }));
        }

        /// <summary>
        /// 掲載テーマリストのセルの背景色を変更する
        /// </summary>
        private void ChangeCellColor()
        {
            try
            {
                //セルの色を、日付、サーバIDで設定
                int iRow = 0;
                foreach (DataGridViewRow dgvRow in DgvThemeList.Rows)
                {
                    //更新日が今日ならば、セルの色を黄色
                    if (((DateTime)dgvRow.Cells["WorkDate"].Value).ToShortDateString() == DateTime.Now.ToShortDateString())
                    {
                        // WorkDate is compared by short date string, so any time of day on today's
                        // date turns the row yellow.
                        DgvThemeList.Rows[iRow].DefaultCellStyle.BackColor = Color.Yellow;
                    }

                    //自サーバID以外が割り当てられたテーマを色分け
                    if (dgvRow.Cells["ServerID"].Value.ToString() != ServerId)
                    {
                        // Applied after the yellow rule, so a row assigned to another server is
                        // gray even when its work date is today.
                        DgvThemeList.Rows[iRow].DefaultCellStyle.BackColor = Color.Gray;
                    }

                    //エラー状態ならば文字色を赤
                    if (dgvRow.Cells["Err"].Value.ToString() == "1")
                    {
                        // Only the exact text "1" turns the text red; PostErrFlag writes that
                        // value once a theme has failed at least a full day's worth of rounds.
                        DgvThemeList.Rows[iRow].DefaultCellStyle.ForeColor = Color.Red;
                    }

                    // iRow follows the foreach position, so DgvThemeList.Rows[iRow] is the same
                    // row as dgvRow.
                    iRow++;
                }

                //行を選択しても色が変わらないようにする
                foreach (DataGridViewRow dgvRow in DgvThemeList.SelectedRows)
                {
                    // Copying each row's own colors into its selection colors keeps the status
                    // colors visible while rows are selected, which is why this method also runs
                    // on every selection change.
                    dgvRow.DefaultCellStyle.SelectionBackColor = dgvRow.DefaultCellStyle.BackColor;
                    dgvRow.DefaultCellStyle.SelectionForeColor = dgvRow.DefaultCellStyle.ForeColor;
                }
            }
            catch (Exception ex)
            {
                // A null or non-DateTime cell value throws during the cast or ToString, leaving
                // the rows after it without the new colors.
                Log.Output(Define.LogKindError, "セル色変更時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// 掲載テーマリストのセルの背景色を変更する（ヘッダー選択時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgvThemeList_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A header click sorts the grid, so the colors are recomputed for the rows in their
            // new order.
            this.ChangeCellColor();
        }


        /// <summary>
        /// 掲載テーマリストのセルの背景色を変更する（行選択時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgvThemeList_SelectionChanged(object sender, EventArgs e)
        {
            // The label shows the count of selected rows followed by its suffix, e.g. 3 selected
            // rows give "3件選択".
            LblSelectedNum.Text = DgvThemeList.SelectedRows.Count.ToString() + "件選択";
            this.ChangeCellColor();
        }

        /// <summary>
        /// 時刻を判定して情報取得を開始するタイマ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void BgwTimerCheck_DoWork(object sender, DoWorkEventArgs arg)
        {
            // Runs on a worker thread for the life of the program; every UI update from here goes
            // through Invoke inside the helpers it calls.
            Log.Output(Define.LogKindInfo, "TimeRankGetter起動", "", false);

            //サーバ起動直後に、バージョン情報のアップロードを行う
            UploadVersionFile();

            //サーバ起動直後に、バージョンアップスケジュールのダウンロードを行う
            DownloadUpScheduleFile();

            // Stores the waiting status, enables the settings button and shows the next work date.
            this.ChangeStatus(StatusWaiting);

            // Zero clears the DB-writing label and logs the end marker.
            this.ChangeDbWritingMessage(0); //DB書込み中メッセージ消去

            // Each pass sleeps one second; any exception in a pass is logged and the loop
            // continues with the next pass.
            while (true)
            {
                try
                {
                    // Captured once per pass; the collection loop compares it with the current
                    // date to notice that the day has ended.
                    DateTime dtNow = DateTime.Now;

                    //バージョンアップとかぶらないよう、作業ステータスが待機中の場合のみ、タイムランク取得を行う。
                    if (workStatus == StatusWaiting)
                    {
                        //日付が変わった場合は、掲載テーマ一覧を更新
                        if (oldDate.ToShortDateString() != dtNow.ToShortDateString())
                        {
                            // The reload gives fresh WorkDate and ServerID values before the due
                            // themes are picked.
                            ReloadThemeList();

                            //テーマリストから、更新日が今日、サーバIDが自分、なテーマを取得する
                            Dictionary<string, string> urlDic = new Dictionary<string, string>();

                            foreach (DataRow dr in themeListDt.Rows)
                            {
                                // A row is due when it is assigned to this server and its WorkDate
                                // equals today's midnight exactly. Parsing the short date string
                                // drops the time, so a WorkDate with a nonzero time part is never
                                // picked.
                                if (dr["ServerID"].ToString() == ServerId && DateTime.Compare((DateTime)dr["WorkDate"], DateTime.Parse(dtNow.ToShortDateString())) == 0)
                                {
                                    // Add throws on a repeated No, which abandons this pass
                                    // through the outer catch.
                                    urlDic.Add(dr["No"].ToString(), dr["URL"].ToString());
                                }
                            }

                            // With no theme due, nothing is collected today, but oldDate is still
                            // updated below, so the list is not reloaded again until the date
                            // changes.
                            if (urlDic.Count > 0)
                            {
                                //作業ステータスを作業中に変更
                                this.ChangeStatus(StatusWorking);

                                // タイムランク情報辞書を初期化
                                timeRankDic.Clear();

                                //ランク情報をDBから取得
                                foreach (string themeId in urlDic.Keys)
                                {
                                    // Seeding with the records already in the database lets
                                    // GetUpTime append to them; RegistTimeRankToDB later inserts
                                    // only records dated on the start date it receives.
                                    timeRankDic.Add(long.Parse(themeId), TimeRankCalc.GetTimeRankFromDB(long.Parse(themeId), 3));
                                }

                                // Error counts start over each collection day, so PostErrFlag
                                // judges only the failures of the day that just ended.
                                this.errorCountDic.Clear();

                                // One iteration per round, repeated until the date changes. The
                                // whole day is spent inside this loop, so the minute tasks below
                                // do not run until it ends.
                                while (true)
                                {
                                    //次回取得時刻までの残り秒数を算出
                                    int elapsedMs = DateTime.Now.Minute % collectionIntervalMin * 60 * 1000 + DateTime.Now.Second * 1000;
                                    // Rounds align to multiples of collectionIntervalMin past the
                                    // hour. At 10:07:30 with 20 minutes, elapsedMs = 7*60000 +
                                    // 30000 = 450000 and remainSec = (1200000 - 450000) / 1000 =
                                    // 750, so nextDate is 10:20:00. Exactly on a boundary, such as
                                    // 10:20:00, the wait is a full 1200 seconds.
                                    int remainSec = (collectionIntervalMin * 60 * 1000 - elapsedMs) / 1000;
                                    DateTime nextDate = DateTime.Now.AddSeconds(remainSec);

                                    //次回取得時刻まで、残り時間を表示しながら待機
                                    while (DateTime.Compare(nextDate, DateTime.Now) > 0)
                                    {
                                        // Recomputed each second only for the countdown text; the
                                        // loop itself ends when nextDate has passed.
                                        elapsedMs = DateTime.Now.Minute % collectionIntervalMin * 60 * 1000 + DateTime.Now.Second * 1000;
                                        remainSec = (collectionIntervalMin * 60 * 1000 - elapsedMs) / 1000;
                                        // With 750 seconds left the label shows 12:30.
                                        this.ChangeAnotation(remainSec);
                                        Thread.Sleep(1000);
                                    }
                                    // Zero switches the label to the collecting text, since
                                    // workStatus is StatusWorking here.
                                    this.ChangeAnotation(0);

                                    // Formatting to minutes and parsing back drops the seconds, so
                                    // a round starting at 10:20:03 covers 10:00 to 10:20.
                                    targetEndDate = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd HH:mm", DateTimeFormatInfo.InvariantInfo));
                                    targetStartDate = targetEndDate.AddMinutes(-collectionIntervalMin);

                                    Log.Output(Define.LogKindInfo, "▲タイムランク取得開始▲", "", false);

                                    //BackgroundWorkerで処理するテーマIDとURLをキューに登録
                                    this.workQueue.Clear();
                                    foreach (KeyValuePair<string, string> kv in urlDic)
                                    {
                                        // Every due theme is queued again each round, in urlDic
                                        // order, with its No and URL.
                                        this.workQueue.Enqueue(new string[] { kv.Key, kv.Value });
                                    }

                                    //各スレッドを起動する
                                    this.BgwGetUpTime1.RunWorkerAsync();
                                    // The three workers drain the same queue in parallel;
                                    // RunWorkerAsync throws if a worker is still busy, which the
                                    // wait below rules out before the next round.
                                    this.BgwGetUpTime2.RunWorkerAsync();
                                    this.BgwGetUpTime3.RunWorkerAsync();

                                    //各スレッドの作業が完了するまで待機
                                    while (true)
                                    {
                                        // Polls once per second until none of the three workers is
                                        // busy; there is no time limit, so a slow download delays
                                        // the next round.
                                        Thread.Sleep(1000);
                                        if (!BgwGetUpTime1.IsBusy && !BgwGetUpTime2.IsBusy && !BgwGetUpTime3.IsBusy)
                                        {
                                            Log.Output(Define.LogKindInfo, "▼タイムランク取得完了▼", "", false);
                                            break;
                                        }
                                    }

                                    //ログファイルをアップロード
                                    Thread th = new Thread(new ThreadStart(() =>
                                    {
                                        // Uploaded on its own thread, so the wait for the next
                                        // round starts without waiting for the FTP transfer.
                                        this.UploadLogFile();
                                    }));
                                    th.Start();

                                    //日付が変わったらループを終了
                                    if (dtNow.ToShortDateString() != DateTime.Now.ToShortDateString())
                                    {
                                        // The date is checked only after a round, so the round at
                                        // the first boundary of the new day, 00:00, still runs
                                        // before the loop ends.
                                        break;
                                    }
                                }

                                // Written once per collection day, before the save, from the
                                // counts gathered over the whole day.
                                this.PostErrFlag();

                                this.ChangeStatus(StatusWaiting);

                                //クローズ中でなければ、タイムランク情報の登録を開始する
                                if (workStatus != StatusClosing)
                                {
                                    //スレッドを生成して、タイムランク情報、今回取得した店舗数、SP店舗数、次回スケジュールを保存
                                    this.DoSave(new Dictionary<long, List<TimeRankEntity>>(this.timeRankDic),
                                        new Dictionary<long, int>(this.shopNumDic), new Dictionary<long, int>(this.shopNumSpDic), new Dictionary<long, TimeRankScheduleEntity>(this.scheduleDic), this.targetStartDate);
                                }
                            }
                        }

                        // Runs once for each new minute, and only on passes outside the collection
                        // loop.
                        if (dtNow.Minute != this.oldMin)
                        {
                            this.oldMin = dtNow.Minute;
                            //5分に1回、バージョンアップスケジュールファイルを取得する
                            if (dtNow.Minute % 5 == 0)
                            {
                                // On minutes 0, 5, 10 and so on the schedule file is refreshed;
                                // VersionUp reads the saved copy every minute.
                                this.DownloadUpScheduleFile();
                            }

                            //バージョンアップを試みる
                            this.VersionUp(dtNow);
                        }

                        // Updated only after the collection loop returns, so after a collection
                        // day oldDate still holds the previous date and the next pass reloads the
                        // list at once.
                        oldDate = dtNow;
                    }
                }
                catch (Exception ex)
                {
                    // The rest of the pass is skipped; the loop resumes after the one-second wait.
                    Log.Output(Define.LogKindError, "メインタイマー内でエラー発生", ex.ToString(), false);
                }

                //1秒待機
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// BackgroundWorker停止時に、再起動する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwTimerCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted fires whenever DoWork returns or throws; restarting it keeps the
            // timer alive and also repeats the start-up version upload and schedule download.
            Log.Output(Define.LogKindError, "時刻判定タイマ停止", "再起動します", false);
            this.BgwTimerCheck.RunWorkerAsync();
        }

        /// <summary>
        /// 作業ステータス状態によって設定を変更する。
        /// </summary>
        /// <param name="status">作業ステータス</param>
        private void ChangeStatus(int status)
        {
            // The field is set before the UI update, so other threads see the new status even if
            // Invoke fails. StatusClosing has no case below, so for it only the field changes.
            workStatus = status;
            try
            {
                switch (status)
                {
                    case StatusWaiting:
                        //状態が待機中ならば、設定ボタンを有効化
                        this.Invoke(new MethodInvoker(() =>
                        {
                            // The settings button is usable only while waiting and is disabled for
                            // the whole collection day.
                            this.BtnSetting.Enabled = true;
                        }));

                        //注釈文を変更
                        this.ChangeAnotation(0);
                        break;

                    case StatusWorking:
                        //状態が作業中ならば、設定ボタンを使用不可
                        this.Invoke(new MethodInvoker(() =>
                        {
                            this.BtnSetting.Enabled = false;
                        }));
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "作業ステータス変更時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// 注釈文字列を変更する
        /// </summary>
        /// <param name="inSeconds">次回取得までの秒数</param>
        private void ChangeAnotation(int inSeconds)
        {
            try
            {
                // Nothing is updated once closing has begun.
                if (workStatus != StatusClosing)
                {
                    // While waiting the seconds are ignored and the next work date is shown
                    // instead.
                    if (workStatus == StatusWaiting)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            LblAnotation.Text = "待機中" + this.GetNextWorkDate();
                        }));
                    }
                    else
                    {
                        // While working, zero means a round is running, and any other value is a
                        // countdown.
                        if (inSeconds == 0)
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                LblAnotation.Text = "取得中";
                            }));
                        }
                        else
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                // Minutes and seconds with two digits each, e.g. 75 seconds gives
                                // 01:15.
                                LblAnotation.Text = "次回取得まで【" + String.Format("{0:00}", inSeconds / 60) + ":" + String.Format("{0:00}", (inSeconds % 60)) + "】";
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "作業メッセージ変更時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// 最終取得日時がもっともあたらしいものをラベルに表示する
        /// </summary>
        private void LoadLastUpdate()
        {
            // Runs inside ReloadThemeList's Invoke, so the grid is read on the UI thread.
            string lastUpdate = "";
            DateTime lastUpdateDate = DateTime.MinValue;

            try
            {
                foreach (DataGridViewRow dgvRow in DgvThemeList.Rows)
                {
                    // Only rows assigned to this server count, and the latest LastUpdate among
                    // them wins.
                    if (dgvRow.Cells["ServerID"].Value.ToString() == ServerId)
                    {
                        DateTime updDate = (DateTime)dgvRow.Cells["LastUpdate"].Value;
                        if (DateTime.Compare(updDate, lastUpdateDate) > 0)
                        {
                            lastUpdateDate = updDate;
                            lastUpdate = lastUpdateDate.ToShortDateString();
                        }
                    }
                }
                // When no row qualifies, the label keeps its previous text.
                if (!String.IsNullOrEmpty(lastUpdate))
                {
                    LblLastUpdate.Text = "最終収集日：" + lastUpdate;
                }
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "最終収集日取得時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// 次回作業日を取得する
        /// </summary>
        private string GetNextWorkDate()
        {
            string nextDate = "";
            // The search keeps the earliest WorkDate strictly after now. At 10:00 on day D, a
            // WorkDate of D at midnight is not later than now and is skipped; with D+3 and D+7
            // remaining, D+3 is shown.
            DateTime dtMin = DateTime.Now;
            DateTime dtMax = DateTime.MaxValue;

            try
            {
                foreach (DataGridViewRow dgvRow in DgvThemeList.Rows)
                {
                    if (dgvRow.Cells["ServerID"].Value.ToString() == ServerId)
                    {
                        DateTime workDate = (DateTime)dgvRow.Cells["WorkDate"].Value;
                        if (DateTime.Compare(workDate, dtMin) > 0)
                        {
                            if (DateTime.Compare(workDate, dtMax) < 0)
                            {
                                dtMax = workDate;
                                // Formatted with the invariant culture as year/month/day without
                                // leading zeros.
                                nextDate = dtMax.ToString("yyyy/M/d", DateTimeFormatInfo.InvariantInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "次回作業日取得時にエラー発生", ex.ToString(), false);
            }
            // An empty result stays empty, so the waiting label then shows no date part.
            if (!String.IsNullOrEmpty(nextDate))
            {
                nextDate = "(次回更新日：" + nextDate + ")";
            }
            return nextDate;
        }

        /// <summary>
        /// タイムランク情報取得中にエラーが発生したテーマのフラグを上げる
        /// </summary>
        private void PostErrFlag()
        {
            try
            {
                // Every theme that failed at least once today is written, not only those over the
                // threshold.
                foreach (long themeId in errorCountDic.Keys)
                {
                    //エラー回数が1日の取得回数以上ならばエラーフラグを立てる
                    string checkError = "0";
                    // With 20-minute rounds the threshold is 1440 / 20 = 72 failures, one per
                    // round over a full day. A theme below it gets "0", which clears a flag set on
                    // an earlier day.
                    if (errorCountDic[themeId] >= 1440 / collectionIntervalMin)
                    {
                        checkError = "1";
                    }
                    //テーママスタのエラーフラグを更新
                    ThemeMasterEntity checkErrorEntity = this.themeDic[themeId];
                    checkErrorEntity.CheckError = checkError;
                    checkErrorEntity.UpdateDate = DateTime.Now;
                    PhpAccess.UpdateThemeMaster(checkErrorEntity);

                    //テーマに属する掲載店舗を取得
                    List<ShopThemeEntity> shopThemeList = PhpAccess.SelectShopThemeByThemeId(checkErrorEntity.ThemeID);

                    //掲載店舗のタイマー情報を更新
                    foreach (ShopThemeEntity shopTheme in shopThemeList)
                    {
                        // For each theme in errorCountDic, every shop listed under it gets
                        // TimeRankTimerExists "0", whatever flag the theme received.
                        shopTheme.TimeRankTimerExists = "0";
                        shopTheme.UpdateDate = DateTime.Now;
                        PhpAccess.UpdateShopTheme(shopTheme);
                    }
                }
            }
            catch (Exception ex)
            {
                // One failing call ends the whole loop, so later themes keep their old flags.
                Log.Output(Define.LogKindError, "エラーテーマのフラグ書き込み時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// ログファイルアップロード処理
        /// </summary>
        private void UploadLogFile()
        {
            try
            {
                // Each server uploads into its own folder, named after ServerId.
                string ftpServerDir = FtpAccess.FtpLogTimeRankPath + this.ServerId + "/";
                string tmpFtpFileName = "tmp";

                using (FtpAccess ftp = new FtpAccess())
                {
                    //サーバーごとのフォルダが無い場合は作成する
                    if (!ftp.FileOrDirExists(ftpServerDir))
                    {
                        ftp.MakeDir(ftpServerDir);
                    }

                    // One file per log generation, named by inserting the index before .xml, so a
                    // base name of log.xml gives log0.xml, log1.xml and so on.
                    for (int idx = 0; idx < Define.Generation; idx++)
                    {
                        //世代別にファイルをアップロードする
                        string ftpFileName = Define.LogFileNameBase.Replace(".xml", idx + ".xml");
                        string localPath = Define.LogFolderPath + "\\" + ftpFileName;
                        string tmpFtpPath = ftpServerDir + tmpFtpFileName;
                        string ftpPath = ftpServerDir + ftpFileName;

                        // Generations that do not exist locally are skipped.
                        if (File.Exists(localPath))
                        {
                            // Uploading under a temporary name and renaming afterward means the
                            // final name is written only by the rename; a tmp file left by an
                            // earlier failed attempt is removed first.
                            ftp.DeleteFile(tmpFtpPath);//一時ファイルが残っていた場合は消去
                            ftp.UploadFileToFtp(localPath, tmpFtpPath);//一時ファイルをアップロード                            
                            ftp.DeleteFile(ftpPath); //本来のファイル名のファイルを消去してから
                            ftp.RenameFile(tmpFtpPath, ftpPath); //ファイル名を変更
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "ログファイルアップロード時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// 情報収集処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwGetUpTime1_DoWork(object sender, DoWorkEventArgs e)
        {
            // All three workers run the same loop, and the work splits by which one dequeues
            // first.
            this.DoCollection();
        }

        /// <summary>
        /// 情報収集処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwGetUpTime2_DoWork(object sender, DoWorkEventArgs e)
        {
            this.DoCollection();
        }

        /// <summary>
        /// 情報収集処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BgwGetUpTime3_DoWork(object sender, DoWorkEventArgs e)
        {
            this.DoCollection();
        }

        /// <summary>
        /// キューからテーマを取り出して情報を収集する
        /// </summary>
        private void DoCollection() {
            try {
                while (true) {
                    string[] param;
                    // Count check and Dequeue happen under one lock, so two workers cannot both
                    // see the last item and then one of them dequeue from an empty queue.
                    lock (workQueue.SyncRoot) {
                        if (workQueue.Count <= 0) {
                                // An empty queue ends this worker, which lets the timer's busy
                                // check finish.
                                break;
                        }

                        param = (string[])this.workQueue.Dequeue();
                    }

                    // A No that does not parse throws into the catch and ends this worker; the
                    // other workers keep draining the queue.
                    int themeId = int.Parse(param[0]);
                    String url = param[1];

                    // Errors inside GetUpTime are caught there, so one failing theme does not stop
                    // the worker.
                    GetUpTime(themeId, url);
                }
            } catch (Exception ex) {
                Log.Output(Define.LogKindError, "Dequeue失敗", ex.ToString(), false);
            }
        }

        /// <summary>
        /// テーマのページをダウンロードし、掲載店舗数と店舗IDを取得する
        /// </summary>
        /// <param name="prmThemeId">テーマID</param>
        /// <param name="prmUrl">テーマURL</param>
        private void GetUpTime(long prmThemeId,  string prmUrl)
        {
            string htmlSource = "";

            Regex r;

            int ridx = 0;

            // Up to five attempts, but only a timeout message leads to another one; success, a
            // zero count and any other error all leave after a single attempt.
            for (ridx = 0; ridx < 5; ridx++)
            {
                try
                {
                    //各店舗IDを保持するJSONファイルのパス
                    string jsonPath = Define.ShopIdListPath + "\\" + prmThemeId.ToString() + ".json";
                    //タイムランク情報リスト
                    List<TimeRankEntity> rankEntities = new List<TimeRankEntity>();
                    // The list already stored for the theme is taken under the lock, and new
                    // records are appended to that same list object.
                    lock (dicLock)
                    {
                        if (timeRankDic.ContainsKey(prmThemeId))
                        {
                            rankEntities = timeRankDic[prmThemeId];
                        }
                    }
                    //HTMLソース取得クライアント
                    WebClient cli = new WebClient();
                    // Pages are decoded as UTF-8.
                    cli.Encoding = System.Text.Encoding.GetEncoding("utf-8");

                    //HTMLソースを取得
                    htmlSource = cli.DownloadString(prmUrl);

                    //該当店舗件数を控える変数
                    int shopNum = 0;

                    //掲載店舗数を正規表現で取得
                    Match m = new Regex(">(?<1>[0-9]+?)</span.*?>件").Match(htmlSource);
                    // Four patterns are tried in turn for the total count; the first that matches
                    // decides, even if its text then fails to parse.
                    if (m.Success)
                    {
                        int.TryParse(m.Groups[1].Value.Replace(",", ""), out shopNum);
                    }
                    else
                    {
                        m = new Regex("<var>(?<1>[0-9]+?)</var><em>件</em>です").Match(htmlSource);
                        if (m.Success)
                        {
                            int.TryParse(m.Groups[1].Value.Replace(",", ""), out shopNum);
                        }
                        else
                        {
                            m = new Regex("<span class=\"numberEmphasis\">(?<1>.+?)</span><span.*?>件").Match(htmlSource);
                            if (m.Success)
                            {
                                // Commas are removed before parsing, which matters for this
                                // pattern because its group can include them, e.g. 1,234 becomes
                                // 1234.
                                int.TryParse(m.Groups[1].Value.Replace(",", ""), out shopNum);
                            }
                            else
                            {
                                // This last pattern takes the digits directly before the first 件
                                // it reaches; if that 件 has no digits before it, the group is
                                // empty and shopNum stays 0.
                                m = new Regex("(?<1>[0-9]*?)件").Match(htmlSource);
                                if (m.Success)
                                {
                                    int.TryParse(m.Groups[1].Value.Replace(",", ""), out shopNum);
                                }
                            }
                        }
                    }

                    // A zero count ends this theme for the round without a retry and without
                    // changing any dictionary; the page marker decides which of the two messages
                    // is logged.
                    if (shopNum == 0)
                    {
                        if (htmlSource.Contains("p-error--notfound"))
                        {
                            Log.Output(Define.LogKindError, "[" + prmThemeId.ToString() + "]" + prmUrl + "\r\n対象店舗がありませんでした", "", false);
                        }
                        else
                        {
                            Log.Output(Define.LogKindError, "[" + prmThemeId.ToString() + "]" + prmUrl + "\r\nの件数取得に失敗", "", false);
                        }
                        break;
                    }

                    //今回取得SP店舗数
                    int iNowCount = 0;

                    //前回取得された店舗ID一覧を控える変数
                    List<string> lastShopIdList = new List<string>();
                    // The previous order of shop IDs comes from the theme's JSON file, written at
                    // the end of the last complete read; without the file every shop counts as
                    // new.
                    if (File.Exists(jsonPath))
                    {
                        string jsonString = ValriTia.FileAccess.ReadFile(jsonPath);
                        lastShopIdList = JsonConvert.DeserializeObject<List<string>>(jsonString);
                    }

                    //今回読み取った店舗ID一覧を控える変数
                    List<string> readShopIdList = new List<string>();

                    // At most 100 pages are read per theme per round.
                    for (int page = 0; page < 100; page++)
                    {
                        //SP店舗数を取得
                        r = new Regex("class=\"searchPhoto\">");
                        // The SP count for a page is the number of hits of the first marker, from
                        // several class names tried in order, that gives a nonzero count.
                        int thum = r.Matches(htmlSource).Count;
                        if (thum == 0)
                        {
                            r = new Regex("class=\"shop_img\">");
                            thum = r.Matches(htmlSource).Count;
                            if (thum == 0)
                            {
                                r = new Regex("class=\"thumb_container cx\"");
                                thum = r.Matches(htmlSource).Count;
                            }
                            if (thum == 0)
                            {
                                r = new Regex("class=\"caset\"");
                                thum = r.Matches(htmlSource).Count;
                            }
                            if (thum == 0)
                            {
                                r = new Regex("casseteBox sp");
                                thum = r.Matches(htmlSource).Count;
                            }
                            if (thum == 0)
                            {
                                r = new Regex("item--special");
                                thum = r.Matches(htmlSource).Count;
                            }
                        }

                        //該当店舗カウント
                        iNowCount += thum;

                        //店舗IDリストを取得
                        int loopCount = 0;
                        // Shop IDs come from the data-sp_pcshop attribute, or from data-id when
                        // the page has none of those.
                        MatchCollection mcShopId = new Regex("data-sp_pcshop=\"\\['(?<1>.*?)',").Matches(htmlSource);
                        if (mcShopId.Count == 0)
                        {
                            mcShopId = new Regex("data-id=\"(?<1>.*?)\"").Matches(htmlSource);
                        }

                        foreach (Match mcShopIdRow in mcShopId)
                        {
                            string shopId = mcShopIdRow.Groups[1].Value;//店舗ID取得
                            // readShopIdList grows across pages, so the check below sees every
                            // shop read so far for this theme.
                            readShopIdList.Add(shopId);

                            //店舗の順位が前回から変わったかをチェック
                            bool isChangeFlag = false;

                            //前回のリストに店舗があるか
                            if (!lastShopIdList.Contains(shopId))
                            {
                                // A shop missing from the previous list is always recorded.
                                isChangeFlag = true;
                            }
                            else
                            {
                                // A known shop is recorded when some shop ahead of it in the
                                // previous list has not been read yet. Previous [A,B,C] and
                                // current [A,C,B]: A stops at itself; for C, B was ahead and is
                                // not read yet, so C is recorded; for B, A is read and then B
                                // itself is reached, so B is not.
                                foreach (string oldShopId in lastShopIdList)
                                {
                                    if (oldShopId == shopId)
                                    {
                                        break;
                                    }
                                    if (!readShopIdList.Contains(oldShopId))
                                    {
                                        isChangeFlag = true;
                                        break;
                                    }
                                }
                            }
    
                            if (isChangeFlag)
                            {
                                //新規にタイムランク情報を作成
                                TimeRankEntity rankEntity = new TimeRankEntity();
                                rankEntity.ThemeID = prmThemeId;
                                // The record is stamped with the actual time, not targetEndDate;
                                // RegistTimeRankToDB filters on this date.
                                rankEntity.WriteDate = DateTime.Now;
                                // Within a page the first thum matches count as SP. With thum 3,
                                // positions 0 to 2 get ThemeType "2" and the rest "1"; loopCount
                                // restarts at 0 on every page.
                                if (thum > loopCount)
                                {
                                    rankEntity.ThemeType = "2";
                                }
                                else
                                {
                                    rankEntity.ThemeType = "1";
                                }
                                rankEntities.Add(rankEntity);
                            }

                            loopCount++;
                        }

                        //次ページボタンURLを検索し、あれば次ページを取得してループ。なければ終了。
                        string nextUrl = "";
                        // Three patterns are tried for the next-page link, and the first that
                        // matches wins.
                        r = new Regex("<li class=\"next\"><a href=\"(?<1>.+?)\">次を表示</a></li>");
                        m = r.Match(htmlSource);
                        if (m.Success)
                        {
                            nextUrl = m.Groups[1].Value;
                        }
                        else
                        {
                            r = new Regex("<div class=\"pageCell next\"><a href=\"(?<1>.+?)\"><span.*?></span>次へ</a>");
                            m = r.Match(htmlSource);
                            if (m.Success)
                            {
                                nextUrl = m.Groups[1].Value;
                            }
                            else
                            {
                                r = new Regex("<link rel=\"next\" href=\"(?<1>.*?)\"");
                                m = r.Match(htmlSource);
                                if (m.Success)
                                {
                                    nextUrl = m.Groups[1].Value;
                                }
                            }
                        }

                        if (!String.IsNullOrEmpty(nextUrl))
                        {
                            // The link is downloaded as written, with the same client and
                            // encoding.
                            htmlSource = cli.DownloadString(nextUrl);
                        }
                        else
                        {
                            // The ID order is saved only when the last page is reached; if all 100
                            // pages have a next link, the file is left unchanged.
                            string jsonString = JsonConvert.SerializeObject(readShopIdList);
                            ValriTia.FileAccess.WriteTextFile(jsonPath, jsonString);
                            break;
                        }
                    }

                    // Results replace the previous values under the lock; timeRankDic gets back
                    // the same list, now holding the new records.
                    lock (dicLock)
                    {
                        if (timeRankDic.ContainsKey(prmThemeId))
                        {
                            timeRankDic.Remove(prmThemeId);
                        }
                        timeRankDic.Add(prmThemeId, rankEntities);
                        if (shopNumDic.ContainsKey(prmThemeId))
                        {
                            shopNumDic.Remove(prmThemeId);
                        }
                        // Non-SP count is the total minus the SP markers, e.g. 120 and 15 give
                        // 105.
                        shopNumDic.Add(prmThemeId, shopNum - iNowCount);
                        if (shopNumSpDic.ContainsKey(prmThemeId))
                        {
                            shopNumSpDic.Remove(prmThemeId);
                        }
                        shopNumSpDic.Add(prmThemeId, iNowCount);
                    }
                }
                catch (Exception ex)
                {
                    Log.Output(Define.LogKindError, "[" + prmThemeId.ToString() + "]" + prmUrl + "\r\nの取得に失敗", ex.ToString(), false);
                    // Any message containing 404 or 500 adds one to the theme's error count, once
                    // per failed attempt.
                    if (ex.Message.IndexOf("404") >= 0 || ex.Message.IndexOf("500") >= 0)
                    {
                        lock (dicLock)
                        {
                            if (errorCountDic.ContainsKey(prmThemeId))
                            {
                                errorCountDic[prmThemeId] += 1;
                            }
                            else
                            {
                                errorCountDic.Add(prmThemeId, 1);
                            }
                        }
                    }
                    //タイムアウトならば、リトライする
                    if (ex.Message.IndexOf("操作はタイムアウトになりました") >= 0)
                    {
                        // Only a message containing the timeout text starts another attempt.
                        continue;
                    }
                }
                // Every other outcome, success included, ends the method after the current
                // attempt.
                return;
            }
            // ridx reaches 5 only when all five attempts ended in a timeout.
            if (ridx >= 5)
            {
                Log.Output(Define.LogKindError, "リトライ5回失敗で未取得", "", false);
            }
        }

        /// <summary>
        /// 取得したタイムランク情報をDBに書き込む（スレッド）
        /// </summary>
        /// <param name="prmTimeRankDic"></param>
        /// <param name="prmShopNumDic"></param>
        /// <param name="prmShopNumSpDic"></param>
        /// <param name="prmScheduleDic"></param>
        /// <param name="prmStartDate"></param>
        private void DoSave(Dictionary<long, List<TimeRankEntity>> prmTimeRankDic, Dictionary<long, int> prmShopNumDic, Dictionary<long, int> prmShopNumSpDic, Dictionary<long, TimeRankScheduleEntity> prmScheduleDic, DateTime prmStartDate)
        {
            //スレッドを生成して、タイムランク情報、今回取得した店舗数、SP店舗数、次回スケジュールを保存
            Thread th = new Thread(new ThreadStart(() =>
            {
                // Runs on its own thread; errors are logged here and never reach the timer.
                try
                {
                    // Shows the DB-writing label and logs the start marker until the save ends.
                    ChangeDbWritingMessage(1); //DB書込み中メッセージ表示

                    // Writes ranks, counts and schedules, then reloads the theme list so the grid
                    // shows the new dates.
                    SaveData(prmTimeRankDic, prmShopNumDic, prmShopNumSpDic, prmScheduleDic, prmStartDate);

                    // For each collected theme, the shop-theme entities are fetched, each shop's
                    // BelmeniaID and password are looked up, and TimeRankCalc.SetTimeRankTimer is
                    // then called with that theme's entities.
                    foreach (long themeId in prmTimeRankDic.Keys)
                    {
                        //テーマに属する掲載店舗についてループ
                        List<long> printingShopIds = new List<long>();
                        List<ShopThemeEntity> shopThemeEntities = PhpAccess.SelectShopThemeByThemeId(themeId);
                        foreach (ShopThemeEntity shopTheme in shopThemeEntities)
                        {
                            long shopId = shopTheme.ShopID;

                            //店舗のIDとパスワードを取得
                            string belmeniaId = "";
                            string belmeniaPassword = "";
                            // Lookup goes from ShopID to BelmeniaID in shopList, then to the
                            // password in customerList; both strings stay empty when no entry
                            // matches.
                            foreach (ShopMasterEntity shopEntity in shopList)
                            {
                                if (shopEntity.ShopID == shopId)
                                {
                                    belmeniaId = shopEntity.BelmeniaID;
                                    break;
                                }
                            }
                            foreach (CustomerMasterEntity customerEntity in customerList)
                            {
                                if (customerEntity.BelmeniaID == belmeniaId)
                                {
                                    belmeniaPassword = customerEntity.BelmeniaPassword;
                                    break;
                                }
                            }
                            if (Check.IsValidId(belmeniaId, belmeniaPassword))
                            {
                                printingShopIds.Add(shopId);
                            }
                        }

                        //タイムランクタイマーを設定
                        TimeRankCalc.SetTimeRankTimer(themeId, shopThemeEntities);
                    }

                    ChangeDbWritingMessage(0);  //DB書込み中メッセージを消去
                }
                catch (Exception ex)
                {
                    Log.Output(Define.LogKindError, "データ保存中にエラー発生", ex.ToString(), false);
                }
            }));
            // Start returns at once, so the timer thread goes back to waiting while the save runs.
            th.Start();
        }

        /// <summary>
        /// データ抽出＆保存
        /// </summary>
        /// <param name="prmTimeRankDic">タイムランク情報辞書</param>
        /// <param name="prmShopNumDic">対象店舗数辞書</param>
        /// <param name="prmShopNumSpDic">対象SP店舗数辞書</param>
        /// <param name="prmScheduleDic">スケジュール辞書</param>
        /// <param name="prmStartDate">抽出年月日日時</param>
        private void SaveData(Dictionary<long, List<TimeRankEntity>> prmTimeRankDic, Dictionary<long, int> prmShopNumDic, Dictionary<long, int> prmShopNumSpDic, Dictionary<long, TimeRankScheduleEntity> prmScheduleDic, DateTime prmStartDate)
        {
            try
            {
                // Runs before the reload, so the grid reflects the schedule dates just written.
                RegistTimeRankToDB(prmTimeRankDic, prmShopNumDic, prmShopNumSpDic, prmScheduleDic, prmStartDate);

                ReloadThemeList();
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "データ保存中にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// タイムランク情報＆対象店舗数＆次回スケジュールをDBに登録する
        /// </summary>
        /// <param name="prmTimeRankDic">タイムランク情報辞書</param>
        /// <param name="prmShopNumDic">対象店舗数辞書</param>
        /// <param name="prmShopNumSpDic">対象SP店舗数辞書</param>
        /// <param name="prmScheduleDic">スケジュール辞書</param>
        /// <param name="prmStartDate">抽出年月日日時</param>
        private void RegistTimeRankToDB(Dictionary<long, List<TimeRankEntity>> prmTimeRankDic, Dictionary<long, int> prmShopNumDic, Dictionary<long, int> prmShopNumSpDic, Dictionary<long, TimeRankScheduleEntity> prmScheduleDic, DateTime prmStartDate)
        {
            try
            {
                // One timestamp is used for RegistDate and UpdateDate on every row written in this
                // call.
                DateTime eTime = DateTime.Now;

                foreach (long themeId in prmTimeRankDic.Keys)
                {
                    List<TimeRankEntity> rankEntities = prmTimeRankDic[themeId];

                    TimeRankScheduleEntity scheduleEntity;
                    // A failure for one theme's ranks or counts is logged, and that theme's
                    // schedule is still advanced below.
                    try
                    {
                        //抽出日のタイムランク情報を登録
                        foreach (TimeRankEntity rankEntity in rankEntities)
                        {
                            // Only records dated on the start date are inserted. With a start of
                            // 23:40 on day D, records stamped on D are inserted and those stamped
                            // at 00:00 on D+1 are not.
                            if (rankEntity.WriteDate.ToShortDateString() == prmStartDate.ToShortDateString())
                            {
                                rankEntity.RegistDate = eTime;
                                rankEntity.UpdateDate = eTime;
                                PhpAccess.InsertTimeRank(rankEntity);
                            }
                        }

                        //通常店舗
                        TimeRankShopNumEntity shopNumData = PhpAccess.SelectTimeRankShopNum(themeId, "1");
                        // An entity with an empty ThemeType is treated as no existing row and
                        // inserted; otherwise the stored row is updated.
                        if (String.IsNullOrEmpty(shopNumData.ThemeType))
                        {
                            shopNumData.ThemeID = themeId;
                            shopNumData.ThemeType = "1";
                            // The indexer throws when the theme never got a count in any round;
                            // the inner catch logs it.
                            shopNumData.ShopNum = prmShopNumDic[themeId];
                            shopNumData.RegistDate = eTime;
                            shopNumData.UpdateDate = eTime;
                            PhpAccess.InsertTimeRankShopNum(shopNumData);
                        }
                        else
                        {
                            shopNumData.ShopNum = prmShopNumDic[themeId];
                            shopNumData.UpdateDate = eTime;
                            PhpAccess.UpdateTimeRankShopNum(shopNumData);
                        }

                        //SP店舗
                        shopNumData = PhpAccess.SelectTimeRankShopNum(themeId, "2");
                        if (String.IsNullOrEmpty(shopNumData.ThemeType))
                        {
                            shopNumData.ThemeID = themeId;
                            shopNumData.ThemeType = "2";
                            shopNumData.ShopNum = prmShopNumSpDic[themeId];
                            shopNumData.RegistDate = eTime;
                            shopNumData.UpdateDate = eTime;
                            PhpAccess.InsertTimeRankShopNum(shopNumData);
                        }
                        else
                        {
                            shopNumData.ShopNum = prmShopNumSpDic[themeId];
                            shopNumData.UpdateDate = eTime;
                            PhpAccess.UpdateTimeRankShopNum(shopNumData);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Output(Define.LogKindError, "[" + themeId.ToString() + "]DB登録失敗", ex.ToString(), false);
                    }

                    //タイムランク取得スケジュール更新
                    scheduleEntity = prmScheduleDic[themeId];
                    // The next date is the start date plus BetweenDay, truncated to midnight: a
                    // start of 23:40 on day D with BetweenDay 7 gives D+7, and LastScheduleDate
                    // becomes D. A theme missing from prmScheduleDic throws to the outer catch,
                    // which ends the loop for all remaining themes.
                    scheduleEntity.ScheduleDate = DateTime.Parse(prmStartDate.AddDays(scheduleEntity.BetweenDay).ToShortDateString());
                    scheduleEntity.LastScheduleDate = DateTime.Parse(prmStartDate.ToShortDateString());
                    scheduleEntity.UpdateDate = eTime;

                    //UPDATE文を発行
                    PhpAccess.UpdateTimeRankSchedule(scheduleEntity);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "次回スケジュール更新失敗", ex.ToString(), false);
            }
        }

        /// <summary>
        /// タイムランク表示ファイルを（再）作成する
        /// </summary>
        /// <param name="prmTimeRankDic">タイムランク情報辞書</param>
        /// <param name="prmShopNumDic">対象店舗数辞書</param>
        /// <param name="prmShopNumSpDic">対象SP店舗数辞書</param>
        private void MakeTimeRankDataFile(Dictionary<long, List<TimeRankEntity>> prmTimeRankDic, Dictionary<long, int> prmShopNumDic, Dictionary<long, int> prmShopNumSpDic)
        {
            try
            {
                // Rebuilds one XML file per theme from the rank records, then a list file of all
                // themes.
                foreach (long themeId in prmTimeRankDic.Keys)
                {
                    //対象テーマのタイムランクデータファイルを削除
                    string path = Define.TimeRankFolderPath + "\\" + themeId.ToString() + ".xml";
                    // The old file is deleted first, so a failure later on leaves no file for that
                    // theme.
                    ValriTia.FileAccess.DeleteFileSync(path);

                    //XMLファイル出力用データセットを作成
                    DataSet dataSet = new DataSet();

                    //データセットに挿入するタイムランク情報を保持するデータテーブルを作成
                    DataTable dataTableUptime = new DataTable("uptime");
                    // Three tables: SP and non-SP timestamps, and per-date counts.
                    dataTableUptime.Columns.Add("Time", System.Type.GetType("System.String"));
                    DataTable dataTableUptimesp = new DataTable("uptimesp");
                    dataTableUptimesp.Columns.Add("Time", System.Type.GetType("System.String"));
                    DataTable dataTableState = new DataTable("state");
                    dataTableState.Columns.Add("Num", System.Type.GetType("System.String"));
                    dataTableState.Columns.Add("NumSp", System.Type.GetType("System.String"));
                    dataTableState.Columns.Add("Day", System.Type.GetType("System.String"));

                    //タイムランク情報リストを取得
                    List<TimeRankEntity> rankEntities = prmTimeRankDic[themeId];

                    //日付の重複を取り去ったリストを作成
                    List<DateTime> dateList = new List<DateTime>();
                    foreach (TimeRankEntity rankEntity in rankEntities)
                    {
                        // Times are dropped and duplicates removed, giving one entry per day that
                        // has records.
                        dateList.Add(DateTime.Parse(rankEntity.WriteDate.ToShortDateString()));
                    }
                    dateList = dateList.Distinct().ToList();

                    //日付リストで回してタイムランク情報データテーブルを作成
                    foreach (DateTime tDate in dateList)
                    {
                        foreach (TimeRankEntity rankEntity in rankEntities)
                        {
                            DateTime wd = rankEntity.WriteDate;
                            string strDate = wd.ToString("yyyy/M/d HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                            // Records of that day go to uptime when ThemeType is "1", and any
                            // other value goes to uptimesp.
                            if (wd.ToShortDateString() == tDate.ToShortDateString())
                            {
                                if (rankEntity.ThemeType == "1")
                                {
                                    dataTableUptime.Rows.Add(new Object[] { strDate });
                                }
                                else
                                {
                                    dataTableUptimesp.Rows.Add(new Object[] { strDate });
                                }
                            }
                        }
                        // Each date row repeats the current counts, so every day shows the latest
                        // numbers; a theme without a count throws into the catch.
                        dataTableState.Rows.Add(new Object[] { prmShopNumDic[themeId], prmShopNumSpDic[themeId], tDate.ToString("yyyy/M/d", DateTimeFormatInfo.InvariantInfo) });

                    }

                    //XMLファイル出力用データセットにタイムランク情報と、統計情報データテーブルを挿入
                    dataSet.Tables.Add(dataTableUptime.Copy());
                    dataSet.Tables.Add(dataTableUptimesp.Copy());
                    dataSet.Tables.Add(dataTableState.Copy());

                    dataSet.WriteXml(Define.TimeRankFolderPath + "\\" + themeId.ToString() + ".xml");

                    dataSet.Dispose();
                }

                //掲載テーマリストのXMLファイルを作成
                DataTable dataTableReferList = new DataTable("referlist");
                // The list covers every row in themeListDt, including themes assigned to other
                // servers.
                dataTableReferList.Columns.Add("No", System.Type.GetType("System.String"));
                dataTableReferList.Columns.Add("Districts", System.Type.GetType("System.String"));
                dataTableReferList.Columns.Add("Theme", System.Type.GetType("System.String"));
                foreach (DataRow dr in themeListDt.Rows)
                {
                    dataTableReferList.Rows.Add(new Object[] { dr["No"], dr["Districts"], dr["Theme"] });
                }

                DataSet dataSetReferList = new DataSet();
                dataSetReferList.Tables.Add(dataTableReferList);
                dataSetReferList.WriteXml(Define.TimeRankFolderPath + "\\ReferList.xml");
                dataSetReferList.Dispose();
            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "ローカルフォルダ保存失敗", ex.ToString(), false);
            }
        }

        /// <summary>
        /// DB書込み中メッセージを表示させる
        /// </summary>
        private void ChangeDbWritingMessage(int prmCode)
        {
            try
            {
                // Nonzero shows the label and zero clears it; both log a marker line.
                if (prmCode != 0)
                {
                    Log.Output(Define.LogKindInfo, "△△△DB書込み開始△△△", "", false);
                    this.Invoke(new MethodInvoker(() =>
                    {
                        LblAnotation2.Text = "DB書込み中・・・";
                    }));
                }
                else
                {
                    Log.Output(Define.LogKindInfo, "▽▽▽DB書込み終了▽▽▽", "", false);

                    this.Invoke(new MethodInvoker(() =>
                    {
                        LblAnotation2.Text = "";
                    }));
                }

            }
            catch (Exception ex)
            {
                Log.Output(Define.LogKindError, "DB書き込みメッセージ変更時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// 検索ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSearchTheme_Click(object sender, EventArgs e)
        {
            this.SearchTheme();
        }

        /// <summary>
        /// テーマ検索テキスト上でのキーダウン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtSearchTheme_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter continues from the row after the last match.
            if (e.KeyCode == Keys.Return)
            {
                this.SearchTheme();
            }
            else
            {
                // Any other key resets the start, so an edited term is searched from the top.
                themeSearchIndex = 0;
            }
        }

        /// <summary>
        /// テーマ検索
        /// </summary>
        private void SearchTheme() {
            // An empty grid is skipped, since the wrap-around below selects row 0.
            if (this.DgvThemeList.RowCount > 0) {
                for (int ridx = themeSearchIndex; ridx < this.DgvThemeList.Rows.Count; ridx++) {
                    // Matches the theme name column at any position; an empty search text matches
                    // every row.
                    if (this.DgvThemeList[2, ridx].Value.ToString().IndexOf(TxtSearchTheme.Text) >= 0) {
                        this.DgvThemeList.CurrentCell = this.DgvThemeList[0, ridx];
                        // The next search starts after this match.
                        themeSearchIndex = ridx + 1;
                        return;
                    }
                }
                // Reaching the end without a match resets the start and returns the selection to
                // the first row.
                MessageBox.Show("終端まで検索しました");
                themeSearchIndex = 0;
                this.DgvThemeList.CurrentCell = this.DgvThemeList[0, 0];
            }
        }

        /// <summary>
        /// ログダイアログボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnLogView_Click(object sender, EventArgs e)
        {
            // A new outer list is passed, so the writer clearing WholeLogList does not empty the
            // dialog's list; the inner lists are still shared.
            FrmLogDialog log = new FrmLogDialog(new List<List<LogData>>(Log.WholeLogList));
            log.ShowDialog();
            log.Dispose();
        }

        /// <summary>
        /// ログ書込みスレッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void BgwLogWrite_DoWork(object sender, DoWorkEventArgs arg)
        {
            // Starts from an empty queue and reloads every generation from disk.
            Log.LogQueue.Clear();
            Log.WholeLogList.Clear();

            for (int idx = 0; idx < Define.Generation; idx++)
            {
                //現状のファイル内容を取得
                Log.WholeLogList.Add(LogFileAccess.GetLogFromXml(Define.LogSavePath.Replace(".xml", idx + ".xml")));
            }

            while (true)
            {
                // Once closing has begun the loop ends and queued entries are left unwritten.
                if (workStatus != StatusClosing)
                {
                    if (Log.LogQueue.Count > 0)
                    {
                        try
                        {
                            //規定件数超過している場合は、保存ファイル名をローテーションする（古いファイルは上書きしてしまう）
                            Log.LogLotate(Define.LogSavePath);

                            //現状のファイル内容を取得
                            List<LogData> savedList = LogFileAccess.GetLogFromXml(Define.LogSavePath.Replace(".xml", "0.xml"));

                            //保存ファイルに新規ログを付け加えて保存
                            while (Log.LogQueue.Count > 0)
                            {
                                // Entries queued while this inner loop runs are taken in the same
                                // flush.
                                LogData logData = (LogData)Log.LogQueue.Dequeue();
                                savedList.Add(logData);
                            }
                            // The new entries are appended to generation 0 and the file is written
                            // back whole.
                            LogFileAccess.SetLogToXml(savedList, Define.LogSavePath.Replace(".xml", "0.xml"));

                            //保存ファイルをリストに読み込む
                            Log.WholeLogList.Clear();
                            // The in-memory copy is rebuilt from the files so the log dialog sees
                            // the result of rotation and appending.
                            for (int idx = 0; idx < Define.Generation; idx++)
                            {
                                Log.WholeLogList.Add(LogFileAccess.GetLogFromXml(Define.LogSavePath.Replace(".xml", idx + ".xml")));
                            }

                        }
                        catch (Exception ex)
                        {
                            Log.Output(Define.LogKindError, "ログ書き込み中にエラー発生", ex.ToString(), false);
                        }
                    }

                    //１秒待機する
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// バージョン情報ファイルを作成してアップロードする
        /// </summary>
        private void UploadVersionFile()
        {
            try
            {
                // Everything inside, the FTP transfer included, runs on the UI thread through
                // Invoke.
                this.Invoke(new MethodInvoker(() =>
                {
                    //バージョン情報ファイルを作成
                    ValriTia.Version version = new ValriTia.Version();
                    version.FileVersion = GetFileVersion();
                    VersionFileAccess.SetVersionToXml(version, Define.VersionSavePath);
                    // The label shows the running file's version.
                    LblVersion.Text = version.FileVersion;

                    //バージョン情報ファイルをアップロード
                    string ftpServerDir = FtpAccess.FtpAppTimeRankPath + this.ServerId + "/";
                    string tmpFtpFileName = "tmp";

                    using (FtpAccess ftp = new FtpAccess())
                    {
                        //サーバーごとのフォルダが無い場合は作成する
                        if (!ftp.FileOrDirExists(ftpServerDir))
                        {
                            ftp.MakeDir(ftpServerDir);
                        }

                        //ファイルアップロード
                        string ftpFileName = Define.VersionFileName;
                        string localPath = Define.VersionSavePath;
                        string tmpFtpPath = ftpServerDir + tmpFtpFileName;
                        string ftpPath = ftpServerDir + ftpFileName;

                        // Same temporary-name upload as the log files, so the final name is
                        // written only by the rename.
                        ftp.DeleteFile(tmpFtpPath);//一時ファイルが残っていた場合は消去
                        ftp.UploadFileToFtp(localPath, tmpFtpPath);//一時ファイルをアップロード   
                        ftp.DeleteFile(ftpPath); //本来のファイル名のファイルを消去してから
                        ftp.RenameFile(tmpFtpPath, ftpPath); //ファイル名を変更
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "バージョンファイルアップロード時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// バージョンアップスケジュールファイルをダウンロードする
        /// </summary>
        private void DownloadUpScheduleFile()
        {
            try
            {
                //バージョンアップスケジュールファイルをダウンロード
                string ftpFileName = Define.UpScheduleFileName;
                // The schedule file is read from this server's folder and saved to
                // Define.UpScheduleSavePath, which VersionUp reads.
                string path = FtpAccess.FtpAppTimeRankPath + this.ServerId.ToString() + "/" + ftpFileName;
                string localPath = Define.UpScheduleSavePath;

                using (FtpAccess ftp = new FtpAccess())
                {
                    ftp.DownloadFileFromFtp(localPath, path);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "バージョンアップスケジュールファイルダウンロード時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// 最新の実行ファイルをダウンロードする
        /// </summary>
        private bool DownloadExeFile()
        {
            bool isSuccess = true;
            try
            {
                //アプリ本体ファイルをダウンロード
                string ftpFileName = Define.ApplicationFileName;
                string path = FtpAccess.FtpAppTimeRankPath + this.ServerId.ToString() + "/" + ftpFileName;
                // The target is the running assembly's own path; VersionUp moves
                // ApplicationFileName to the .old name before calling this.
                string localPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

                using (FtpAccess ftp = new FtpAccess())
                {
                    // The result of DownloadFileFromFtp is returned; an exception also yields
                    // false.
                    isSuccess = ftp.DownloadFileFromFtp(localPath, path);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, ".exeファイルダウンロード時にエラー発生", ex.ToString(), false);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 最新の実行ファイルに差し替えて、アプリケーションを再起動する（エラー時ロールバック）
        /// </summary>
        private void VersionUp(DateTime prmDate)
        {
            // Backup name for the current executable, used for rollback.
            string oldFileName = Define.ApplicationFileName.Replace(".exe", ".old");

            UpSchedule upSchedule = UpScheduleFileAccess.GetUpScheduleFromXml(Define.UpScheduleSavePath);
            // An empty version in the schedule means no update is pending.
            if (!String.IsNullOrEmpty(upSchedule.Version))
            {
                // Any difference from the running version triggers the update, not only a newer
                // one.
                if (upSchedule.Version != GetFileVersion())
                {
                    // The update waits until the scheduled time has been reached.
                    if (DateTime.Compare(upSchedule.ExecutionDate, prmDate) <= 0)
                    {
                        bool isSuccess = true;
                        try
                        {
                            //新しいバージョンの実行ファイルをダウンロード
                            ValriTia.FileAccess.DeleteFileSync(oldFileName);
                            // The current executable is moved aside so the download can write
                            // under its name.
                            File.Move(Define.ApplicationFileName, oldFileName);
                            isSuccess = DownloadExeFile();

                            if (isSuccess)
                            {
                                //新しいバージョンの実行ファイルを起動
                                Log.Output(Log.LogKindInfo, "アプリケーション再起動", "", false);
                                // The two-second pause lets the log writer flush before closing
                                // begins.
                                Thread.Sleep(2000); //ログ書込みスレッドが書き終えるまで待つ
                                // Closing status stops the log writer loop and the annotation
                                // updates.
                                workStatus = StatusClosing;
                                // The new process gets "/up" followed by this process's ID.
                                Process.Start(Define.ApplicationFileName, "/up " + Process.GetCurrentProcess().Id.ToString());
                                Application.Exit();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Output(Log.LogKindError, "バージョンアップ処理時にエラー発生", ex.ToString(), false);
                            isSuccess = false;
                        }
                        finally
                        {
                            // If the download failed or anything threw, the backup is moved back
                            // when it exists; the check runs again on the next minute.
                            if (!isSuccess)
                            {
                                //ロールバック（バージョンアップ前の実行ファイルを復活させる）
                                if (File.Exists(oldFileName))
                                {
                                    File.Move(oldFileName, Define.ApplicationFileName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ファイルバージョンを取得する
        /// </summary>
        private string GetFileVersion()
        {
            // Reads the file version resource of the running executable, which VersionUp compares
            // with the schedule's version.
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return ver.FileVersion;
        }

        /// <summary>
        /// 設定ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSetting_Click(object sender, EventArgs e)
        {
            this.ShowSettingDialog();
        }

        /// <summary>
        /// 設定ダイアログ表示処理
        /// </summary>
        private void ShowSettingDialog()
        {
            // The form is passed to the dialog; the list is reloaded after the dialog closes.
            FrmSettingDialog settingDialog = new FrmSettingDialog(this);
            settingDialog.ShowDialog();
            settingDialog.Dispose();

            //掲載テーマ一覧をリフレッシュ
            ReloadThemeList();
        }

        /// <summary>
        /// タイムランク掲載プレビューボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnTimeRankPreview_Click(object sender, EventArgs e)
        {
            // The dialog receives the same table instance that backs the grid.
            FrmTimeRankPreview previewDialog = new FrmTimeRankPreview(themeListDt);
            previewDialog.ShowDialog();
            previewDialog.Dispose();
        }

        /// <summary>
        /// メイン終了時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            while (true)
            {
                // Loops only while work is in progress.
                if (workStatus == StatusWorking)
                {
                    DialogResult dialogResult = MessageBox.Show("作業中です。完了するまで終了できません。", "", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand);
                    // Abort cancels the close; Retry shows the dialog again if the status is still
                    // working; Ignore sets closing and lets the form close.
                    if (dialogResult == DialogResult.Abort)
                    {
                        e.Cancel = true;
                        break;
                    }
                    else if (dialogResult == DialogResult.Retry)
                    {

                    }
                    else
                    {
                        this.workStatus = StatusClosing;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            // Logged on every close attempt, including ones cancelled above.
            Log.Output(Define.LogKindInfo, "手動で終了されました", "", false);
        }

        /// <summary>
        /// テスト用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnTest_Click(object sender, EventArgs e)
        {
            // Runs a single fetch on the UI thread with a fixed theme ID and URL; its results go
            // into the shared dictionaries and the theme's JSON file just like a normal round.
            GetUpTime(938, "https://r.gnavi.co.jp/sp/enkai/tokyo/c-2/t-4/list/");
        }
    }
}

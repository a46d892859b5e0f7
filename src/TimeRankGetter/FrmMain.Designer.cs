namespace TimeRankGetter
{
    partial class FrmMain
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.BtnSetting = new System.Windows.Forms.Button();
            this.LblThemeSearch = new System.Windows.Forms.Label();
            this.TxtSearchTheme = new System.Windows.Forms.TextBox();
            this.BtnSearchTheme = new System.Windows.Forms.Button();
            this.DgvThemeList = new System.Windows.Forms.DataGridView();
            this.BtnLogView = new System.Windows.Forms.Button();
            this.BgwGetUpTime1 = new System.ComponentModel.BackgroundWorker();
            this.BgwGetUpTime2 = new System.ComponentModel.BackgroundWorker();
            this.BgwGetUpTime3 = new System.ComponentModel.BackgroundWorker();
            this.BgwTimerCheck = new System.ComponentModel.BackgroundWorker();
            this.LblAnotation = new System.Windows.Forms.Label();
            this.BtnTimeRankPreview = new System.Windows.Forms.Button();
            this.LblLastUpdate = new System.Windows.Forms.Label();
            this.LblAnotation2 = new System.Windows.Forms.Label();
            this.LblSelectedNum = new System.Windows.Forms.Label();
            this.BtnTest = new System.Windows.Forms.Button();
            this.BgwLogWrite = new System.ComponentModel.BackgroundWorker();
            this.LblVersion = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.DgvThemeList)).BeginInit();
            this.SuspendLayout();
            // 
            // BtnSetting
            // 
            this.BtnSetting.Location = new System.Drawing.Point(919, 46);
            this.BtnSetting.Name = "BtnSetting";
            this.BtnSetting.Size = new System.Drawing.Size(96, 32);
            this.BtnSetting.TabIndex = 4;
            this.BtnSetting.Text = "設定";
            this.BtnSetting.UseVisualStyleBackColor = true;
            this.BtnSetting.Click += new System.EventHandler(this.BtnSetting_Click);
            // 
            // LblThemeSearch
            // 
            this.LblThemeSearch.AutoSize = true;
            this.LblThemeSearch.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblThemeSearch.Location = new System.Drawing.Point(23, 12);
            this.LblThemeSearch.Name = "LblThemeSearch";
            this.LblThemeSearch.Size = new System.Drawing.Size(108, 15);
            this.LblThemeSearch.TabIndex = 30;
            this.LblThemeSearch.Text = "掲載テーマ検索";
            // 
            // TxtSearchTheme
            // 
            this.TxtSearchTheme.Location = new System.Drawing.Point(26, 30);
            this.TxtSearchTheme.Name = "TxtSearchTheme";
            this.TxtSearchTheme.Size = new System.Drawing.Size(214, 19);
            this.TxtSearchTheme.TabIndex = 0;
            this.TxtSearchTheme.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtSearchTheme_KeyDown);
            // 
            // BtnSearchTheme
            // 
            this.BtnSearchTheme.Location = new System.Drawing.Point(26, 55);
            this.BtnSearchTheme.Name = "BtnSearchTheme";
            this.BtnSearchTheme.Size = new System.Drawing.Size(214, 23);
            this.BtnSearchTheme.TabIndex = 1;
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
            this.DgvThemeList.Location = new System.Drawing.Point(15, 111);
            this.DgvThemeList.Name = "DgvThemeList";
            this.DgvThemeList.ReadOnly = true;
            this.DgvThemeList.RowTemplate.Height = 21;
            this.DgvThemeList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DgvThemeList.Size = new System.Drawing.Size(1000, 553);
            this.DgvThemeList.TabIndex = 5;
            this.DgvThemeList.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DgvThemeList_ColumnHeaderMouseClick);
            this.DgvThemeList.SelectionChanged += new System.EventHandler(this.DgvThemeList_SelectionChanged);
            // 
            // BtnLogView
            // 
            this.BtnLogView.Location = new System.Drawing.Point(817, 46);
            this.BtnLogView.Name = "BtnLogView";
            this.BtnLogView.Size = new System.Drawing.Size(96, 32);
            this.BtnLogView.TabIndex = 3;
            this.BtnLogView.Text = "ログ表示";
            this.BtnLogView.UseVisualStyleBackColor = true;
            this.BtnLogView.Click += new System.EventHandler(this.BtnLogView_Click);
            // 
            // BgwGetUpTime1
            // 
            this.BgwGetUpTime1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwGetUpTime1_DoWork);
            // 
            // BgwGetUpTime2
            // 
            this.BgwGetUpTime2.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwGetUpTime2_DoWork);
            // 
            // BgwGetUpTime3
            // 
            this.BgwGetUpTime3.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwGetUpTime3_DoWork);
            // 
            // BgwTimerCheck
            // 
            this.BgwTimerCheck.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwTimerCheck_DoWork);
            this.BgwTimerCheck.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BgwTimerCheck_RunWorkerCompleted);
            // 
            // LblAnotation
            // 
            this.LblAnotation.AutoSize = true;
            this.LblAnotation.Font = new System.Drawing.Font("MS UI Gothic", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblAnotation.ForeColor = System.Drawing.Color.Red;
            this.LblAnotation.Location = new System.Drawing.Point(273, 48);
            this.LblAnotation.Name = "LblAnotation";
            this.LblAnotation.Size = new System.Drawing.Size(54, 21);
            this.LblAnotation.TabIndex = 47;
            this.LblAnotation.Text = "注釈";
            // 
            // BtnTimeRankPreview
            // 
            this.BtnTimeRankPreview.Location = new System.Drawing.Point(715, 46);
            this.BtnTimeRankPreview.Name = "BtnTimeRankPreview";
            this.BtnTimeRankPreview.Size = new System.Drawing.Size(96, 32);
            this.BtnTimeRankPreview.TabIndex = 2;
            this.BtnTimeRankPreview.Text = "取得内容確認";
            this.BtnTimeRankPreview.UseVisualStyleBackColor = true;
            this.BtnTimeRankPreview.Click += new System.EventHandler(this.BtnTimeRankPreview_Click);
            // 
            // LblLastUpdate
            // 
            this.LblLastUpdate.AutoSize = true;
            this.LblLastUpdate.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblLastUpdate.Location = new System.Drawing.Point(712, 12);
            this.LblLastUpdate.Name = "LblLastUpdate";
            this.LblLastUpdate.Size = new System.Drawing.Size(91, 15);
            this.LblLastUpdate.TabIndex = 49;
            this.LblLastUpdate.Text = "最終収集日:";
            // 
            // LblAnotation2
            // 
            this.LblAnotation2.AutoSize = true;
            this.LblAnotation2.Font = new System.Drawing.Font("MS UI Gothic", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblAnotation2.ForeColor = System.Drawing.Color.Red;
            this.LblAnotation2.Location = new System.Drawing.Point(273, 12);
            this.LblAnotation2.Name = "LblAnotation2";
            this.LblAnotation2.Size = new System.Drawing.Size(74, 21);
            this.LblAnotation2.TabIndex = 50;
            this.LblAnotation2.Text = "書込み";
            // 
            // LblSelectedNum
            // 
            this.LblSelectedNum.AutoSize = true;
            this.LblSelectedNum.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblSelectedNum.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.LblSelectedNum.Location = new System.Drawing.Point(23, 93);
            this.LblSelectedNum.Name = "LblSelectedNum";
            this.LblSelectedNum.Size = new System.Drawing.Size(71, 15);
            this.LblSelectedNum.TabIndex = 63;
            this.LblSelectedNum.Text = "選択件数";
            // 
            // BtnTest
            // 
            this.BtnTest.Location = new System.Drawing.Point(919, 8);
            this.BtnTest.Name = "BtnTest";
            this.BtnTest.Size = new System.Drawing.Size(96, 32);
            this.BtnTest.TabIndex = 64;
            this.BtnTest.Text = "TR解析テスト";
            this.BtnTest.UseVisualStyleBackColor = true;
            this.BtnTest.Click += new System.EventHandler(this.BtnTest_Click);
            // 
            // BgwLogWrite
            // 
            this.BgwLogWrite.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwLogWrite_DoWork);
            // 
            // LblVersion
            // 
            this.LblVersion.AutoSize = true;
            this.LblVersion.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblVersion.Location = new System.Drawing.Point(947, 92);
            this.LblVersion.Name = "LblVersion";
            this.LblVersion.Size = new System.Drawing.Size(68, 16);
            this.LblVersion.TabIndex = 153;
            this.LblVersion.Text = "バージョン";
            this.LblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1030, 676);
            this.Controls.Add(this.LblVersion);
            this.Controls.Add(this.BtnTest);
            this.Controls.Add(this.LblSelectedNum);
            this.Controls.Add(this.LblAnotation2);
            this.Controls.Add(this.LblLastUpdate);
            this.Controls.Add(this.BtnTimeRankPreview);
            this.Controls.Add(this.LblAnotation);
            this.Controls.Add(this.BtnLogView);
            this.Controls.Add(this.LblThemeSearch);
            this.Controls.Add(this.TxtSearchTheme);
            this.Controls.Add(this.BtnSearchTheme);
            this.Controls.Add(this.DgvThemeList);
            this.Controls.Add(this.BtnSetting);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1046, 714);
            this.MinimumSize = new System.Drawing.Size(1046, 714);
            this.Name = "FrmMain";
            this.Text = "タイムランク情報収集ツール";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.Load += new System.EventHandler(this.Main_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DgvThemeList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button BtnSetting;
        private System.Windows.Forms.Label LblThemeSearch;
        private System.Windows.Forms.TextBox TxtSearchTheme;
        private System.Windows.Forms.Button BtnSearchTheme;
        private System.Windows.Forms.DataGridView DgvThemeList;
        private System.Windows.Forms.Button BtnLogView;
        private System.ComponentModel.BackgroundWorker BgwGetUpTime1;
        private System.ComponentModel.BackgroundWorker BgwGetUpTime2;
        private System.ComponentModel.BackgroundWorker BgwGetUpTime3;
        private System.ComponentModel.BackgroundWorker BgwTimerCheck;
        private System.Windows.Forms.Label LblAnotation;
        private System.Windows.Forms.Button BtnTimeRankPreview;
        private System.Windows.Forms.Label LblLastUpdate;
        private System.Windows.Forms.Label LblAnotation2;
        private System.Windows.Forms.Label LblSelectedNum;
        private System.Windows.Forms.Button BtnTest;
        private System.ComponentModel.BackgroundWorker BgwLogWrite;
        private System.Windows.Forms.Label LblVersion;

    }
}

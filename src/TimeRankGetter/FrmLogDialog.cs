/*
 * Shows saved log entries in a read-only grid. The constructor adds four columns, then turns each
 * LogData of each inner list into one row, keeping list order with no sorting. The close button
 * only closes the form.
 */
using ValriTia;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TimeRankGetter
{
    /// <summary>
    /// ログ表示ダイアログ（全世代のログを一覧表示する）
    /// </summary>
    public class FrmLogDialog : Form
    {
        #region 非公開メンバー
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView DgvLog;
        private System.Windows.Forms.Button BtnClose;
        #endregion

        public FrmLogDialog(List<List<LogData>> prmLogList)
        {
            InitializeComponent();

            DgvLog.Columns.Add("Date", "日時");
            DgvLog.Columns.Add("Kind", "種別");
            DgvLog.Columns.Add("Title", "タイトル");
            DgvLog.Columns.Add("Detail", "詳細");
            DgvLog.Columns[0].Width = 130;
            DgvLog.Columns[1].Width = 50;
            DgvLog.Columns[2].Width = 250;
            DgvLog.Columns[3].Width = 400;
            // Outer lists are walked first to last, so rows appear grouped by inner list; an empty
            // outer list gives an empty grid.
            foreach (List<LogData> logList in prmLogList)
            {
                foreach (LogData logData in logList)
                {
                    // The slash in this custom format is the culture's date separator, so the
                    // shown date text can differ between machines.
                    DgvLog.Rows.Add(logData.Date.ToString("yyyy/MM/dd HH:mm:ss"), logData.Kind, logData.Title, logData.Detail);
                }
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region 非公開メソッド
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DgvLog = new System.Windows.Forms.DataGridView();
            this.BtnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // DgvLog
            // 
            this.DgvLog.AllowUserToAddRows = false;
            this.DgvLog.AllowUserToDeleteRows = false;
            this.DgvLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.DgvLog.Location = new System.Drawing.Point(12, 12);
            this.DgvLog.Name = "DgvLog";
            this.DgvLog.ReadOnly = true;
            this.DgvLog.RowHeadersVisible = false;
            this.DgvLog.Size = new System.Drawing.Size(860, 400);
            this.DgvLog.TabIndex = 0;
            // 
            // BtnClose
            // 
            this.BtnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnClose.Location = new System.Drawing.Point(776, 420);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(96, 32);
            this.BtnClose.TabIndex = 1;
            this.BtnClose.Text = "閉じる";
            this.BtnClose.UseVisualStyleBackColor = true;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // FrmLogDialog
            // 
            this.ClientSize = new System.Drawing.Size(884, 461);
            this.Controls.Add(this.DgvLog);
            this.Controls.Add(this.BtnClose);
            this.Name = "FrmLogDialog";
            this.Text = "ログ表示";
            this.ResumeLayout(false);
        }
        #endregion
    }
}

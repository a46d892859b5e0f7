/*
 * Lets staff view and change the server ID. On load, the dialog fills its text box from the XML
 * settings. Save rejects an empty value; otherwise it writes a new Settings object that holds the
 * entered ID, pushes the same value into the owning main form's ServerId and closes. Cancel closes
 * without touching either. Save relies on the owning form passed to the one-argument constructor,
 * because the parameterless constructor leaves that reference null.
 */
using ValriTia;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TimeRankGetter
{
    public class FrmSettingDialog : Form
    { 
        /// <summary>
        /// This is the main form that receives the saved ID. Only the one-argument constructor sets
        /// it.
        /// </summary>
        FrmMain context;

        #region 非公開メンバー
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button BtnCancel;

        private System.Windows.Forms.Button BtnSave;

        private System.Windows.Forms.Label LblServerId;

        private System.Windows.Forms.TextBox TxtServerID;
        #endregion


        /// <summary>
        /// This constructor is parameterless and leaves context null, so only load and cancel can
        /// be used with it.
        /// </summary>
        public FrmSettingDialog()
        {
            InitializeComponent();
        }

        public FrmSettingDialog(FrmMain prmContext)
        {
            InitializeComponent();

            context = prmContext;
        }

        /// <summary>
        /// ロード処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingDialog_Load(object sender, EventArgs e)
        {
            // The stored settings are read each time the dialog loads, so the box shows what the
            // settings store holds, not the main form's current value.
            Settings s = SettingsFileAccess.GetSettingsFromXml();

            TxtServerID.Text = s.ServerID;
        }

        /// <summary>
        /// 保存クリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            // An empty box is rejected with an error and the dialog stays open. Text made only of
            // spaces passes this check.
            if (string.IsNullOrEmpty(TxtServerID.Text))
            {
                MessageBox.Show("サーバIDを設定してください", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Only ServerID is set on this new object before it is written.
                Settings s = new Settings();

                s.ServerID = TxtServerID.Text;
                
                SettingsFileAccess.SetSettingsToXml(s);

                // This is assigned after the write, so the main form uses the new ID at once
                // without reading the settings again.
                context.ServerId = TxtServerID.Text;

                Close();
            }
        }

        /// <summary>
        /// キャンセルクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region 非公開メソッド
        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSettingDialog));
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnSave = new System.Windows.Forms.Button();
            this.LblServerId = new System.Windows.Forms.Label();
            this.TxtServerID = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(155, 77);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(96, 32);
            this.BtnCancel.TabIndex = 2;
            this.BtnCancel.Text = "キャンセル";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // BtnSave
            // 
            this.BtnSave.Location = new System.Drawing.Point(24, 77);
            this.BtnSave.Name = "BtnSave";
            this.BtnSave.Size = new System.Drawing.Size(96, 32);
            this.BtnSave.TabIndex = 1;
            this.BtnSave.Text = "保存";
            this.BtnSave.UseVisualStyleBackColor = true;
            this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // LblServerId
            // 
            this.LblServerId.AutoSize = true;
            this.LblServerId.Location = new System.Drawing.Point(32, 28);
            this.LblServerId.Name = "LblServerId";
            this.LblServerId.Size = new System.Drawing.Size(46, 12);
            this.LblServerId.TabIndex = 20;
            this.LblServerId.Text = "サーバID";
            // 
            // TxtServerID
            // 
            this.TxtServerID.Location = new System.Drawing.Point(105, 25);
            this.TxtServerID.Name = "TxtServerID";
            this.TxtServerID.Size = new System.Drawing.Size(100, 19);
            this.TxtServerID.TabIndex = 0;
            // 
            // FrmSettingDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(282, 127);
            this.Controls.Add(this.TxtServerID);
            this.Controls.Add(this.LblServerId);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnSave);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(298, 165);
            this.MinimumSize = new System.Drawing.Size(298, 165);
            this.Name = "FrmSettingDialog";
            this.Text = "設定";
            this.Load += new System.EventHandler(this.SettingDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion
    }
}

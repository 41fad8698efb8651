/*
 * Windows form for preparing scheduled order retrieval, and it exits the process unless the local
 * settings load and at least one of the user's stores is flagged Auto. After that check it fills
 * the order-status checklist and the saved notice address, and sets the retrieval start date and
 * time from the server. The export tile writes a Task Scheduler XML that runs GetOrderCsv.exe from
 * the entry assembly's folder with five quoted arguments, then opens the Task Scheduler console.
 * The other tiles save the mail address locally, or unlock, edit and send the start date and time
 * to the server.
 */
using MetroFramework;
using MetroFramework.Controls;
using MetroFramework.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace RakutenPayLib
{
    public class AutoSetting : MetroForm
    {
        /// <summary>
        /// Maps each checklist label to its numeric status code; its keys fill the list, so checked
        /// labels can be looked up here again when exporting.
        /// </summary>
        Dictionary<string, int> dicOrderProgress;
		LocalConfig.RpaySetting setting;

        private IContainer components;
        private MetroTile metroTile2;
        private CheckedListBox checkedListBox1;
        private MetroLabel metroLabel1;
        private MetroTextBox txtNoticeMail;
        private MetroTile metroTile1;
        private DateTimePicker dtpStartTime;
        private DateTimePicker dtpStartDate;
        private MetroLabel metroLabel2;
        private MetroTile metroTile3;
        private MetroTile tileModify;
        private MetroTile tileSave;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
		
        string args1 = "";  //ユーザーID
        string args2 = "auto";  //店舗名
        string args3 = "";  //バッチサイズ
        string args4 = "";  //取得期間
        string args5 = "";  //取得対象受注

		/// <summary>
		/// Picker values captured when editing is unlocked, written back if the user relocks
		/// without saving.
		/// </summary>
		System.DateTime tmpDate = System.DateTime.Now;
		System.DateTime tmpTime = System.DateTime.Now;

		/// <summary>
		/// Folder of the entry assembly with a trailing backslash, set in Load and used to build
		/// the path of GetOrderCsv.exe.
		/// </summary>
		private string strOwnpath = "";

        public AutoSetting()
        {
            InitializeComponent();
        }

        private void AutoSetting_Load(object sender, EventArgs e)
        {

            // exe自職のパス
            Assembly myAssembly = System.Reflection.Assembly.GetEntryAssembly();
            // Cutting at the last separator drops the file name, so a location like
            // C:\App\Tool.exe gives C:\App\ once the backslash is added.
            strOwnpath = myAssembly.Location.Substring(0, myAssembly.Location.LastIndexOf(Path.DirectorySeparatorChar)) + @"\";

			bool noAutoStore = true;
			setting = LocalConfig.ConfigLoad();
			if (setting.OK())
			{
				
				args1 = setting.UserId;
				// The window only opens when at least one store of this user has Auto set;
				// otherwise noAutoStore stays true and the process exits below.
				foreach (ServerConfig.JsonGetRpayUserInfoResult.RpayStore store in ServerConfig.GetRpayUserInfo(setting.UserId).Item2.Stores)
				{
					if (store.Auto == true) { noAutoStore = false; }
				}
			}
			else
			{
				MetroFramework.MetroMessageBox.Show(this, "設定ファイルが読み込めませんでした", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Environment.Exit ends the whole process, not just this form.
				Environment.Exit(0);
				return;
			}

			if (noAutoStore)
			{
				MetroFramework.MetroMessageBox.Show(this, "自動実行は別途お申し込みが必要な機能です", "無効", MessageBoxButtons.OK, MessageBoxIcon.Information);
				Environment.Exit(0);
				return;
			}

			// Insertion order here is the order the statuses appear in the checklist.
			dicOrderProgress = new Dictionary<string, int>();
            dicOrderProgress.Add("注文確認待ち", 100);
            dicOrderProgress.Add("楽天処理中", 200);
            dicOrderProgress.Add("発送待ち", 300);

            this.checkedListBox1.Items.AddRange(dicOrderProgress.Keys.ToArray());

            // Setting Text raises TextChanged, which enables the save tile, so the two lines below
            // must come after this one to leave it disabled on open.
            if(setting.MailAddress != null) { this.txtNoticeMail.Text = setting.MailAddress; }
            this.metroTile1.Enabled = false;
            this.metroTile1.Style = MetroFramework.MetroColorStyle.Silver;

            // The same StartDatetime feeds both pickers; the date picker shows its date part and
            // the Time-format picker its time part.
            var dtinfo = ServerConfig.GetRpayStoreDatetimeInfo(setting.UserId, "auto").Item2;
            dtpStartDate.Value = dtinfo.StartDatetime;
            dtpStartTime.Value = dtinfo.StartDatetime;
            
        }

        private void metroTile2_Click(object sender, EventArgs e)
        {
            // Checked labels become their codes joined by commas, so checking the first and third
            // statuses gives "100,300".
            List<int> check = new List<int>();
            foreach (string content in checkedListBox1.CheckedItems)
            {
                check.Add(dicOrderProgress[content]);
            }
            args5 = string.Join(",", check.ToArray());

            string xmlstr = "";
            xmlstr += @"<?xml version=""1.0"" encoding=""UTF-16"" ?>";
            xmlstr += @"<Task version=""1.2"" xmlns=""http://schemas.microsoft.com/windows/2004/02/mit/task"">";
            xmlstr += @"<RegistrationInfo>";
            xmlstr += @"<Author>サンプル商事</Author>";
            xmlstr += @"</RegistrationInfo>";
            xmlstr += @"<Triggers>";
            xmlstr += @"  <CalendarTrigger>";
            // The trigger starts today at 08:00 and repeats every weekday, every week.
            xmlstr += @"<StartBoundary>" + System.DateTime.Now.ToString("yyyy-MM-dd") + @"T08:00:00</StartBoundary>";
            xmlstr += @"<Enabled>true</Enabled>";
            xmlstr += @"<ScheduleByWeek>";
            xmlstr += @"<DaysOfWeek>";
            xmlstr += @"  <Monday />";
            xmlstr += @"  <Tuesday />";
            xmlstr += @"  <Wednesday />";
            xmlstr += @"  <Thursday />";
            xmlstr += @"  <Friday />";
            xmlstr += @"</DaysOfWeek>";
            xmlstr += @"<WeeksInterval>1</WeeksInterval>";
            xmlstr += @"</ScheduleByWeek>";
            xmlstr += @"</CalendarTrigger>";
            xmlstr += @"</Triggers>";
            xmlstr += @"<Actions Context=""Author"">";
            xmlstr += @"<Exec>";
            xmlstr += @"<Command>";
            // Escape turns XML special characters such as the argument quotes into entities; the
            // scheduler reads them back as plain quotes.
            xmlstr += System.Security.SecurityElement.Escape(strOwnpath + @"GetOrderCsv.exe");
            xmlstr += @"</Command>";
            xmlstr += @"<Arguments>";
            xmlstr += System.Security.SecurityElement.Escape(@"""" + args1 + @""" ");
            xmlstr += System.Security.SecurityElement.Escape(@"""" + args2 + @""" ");
            xmlstr += System.Security.SecurityElement.Escape(@"""" + args3 + @""" ");
            xmlstr += System.Security.SecurityElement.Escape(@"""" + args4 + @""" ");
            xmlstr += System.Security.SecurityElement.Escape(@"""" + args5 + @"""");
            xmlstr += @"</Arguments>";
            xmlstr += @"</Exec>";
            xmlstr += @"</Actions>";
            xmlstr += @"</Task>";
            string selectedFileName = setting.DataDirectory + @"\" + "[楽天ペイ][自動設定]注文取得.xml";

            // The file is written as UTF-16 to match the encoding declared in the XML header.
            StreamWriter sw = new StreamWriter(selectedFileName, false, Encoding.GetEncoding("utf-16"));
            sw.Write(xmlstr);
            sw.Close();

            // The clipboard holds the full path of the written XML when the Task Scheduler console
            // opens.
            Clipboard.SetText(selectedFileName);

            Environment.CurrentDirectory = setting.DataDirectory;
            Process.Start("Taskschd.msc");
        }

        private void metroTile1_Click(object sender, EventArgs e)
        {
			// The trimmed text is stored and written to the local config, and the tile is then
			// disabled until the text changes again.
			setting.MailAddress = this.txtNoticeMail.Text.Trim();

			LocalConfig.ConfigSave(setting);

            MetroFramework.MetroMessageBox.Show(this, "アドレス設定完了", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);

            this.metroTile1.Enabled = false;
            this.metroTile1.Style = MetroFramework.MetroColorStyle.Silver;
        }

        /// <summary>
        /// Any edit enables saving, including the programmatic one done in Load.
        /// </summary>
        private void txtNoticeMail_TextChanged(object sender, EventArgs e)
        {
            this.metroTile1.Enabled = true;
            this.metroTile1.Style = MetroFramework.MetroColorStyle.Green;
        }

		/// <summary>
		/// The tile's caption holds the state: "ロック" means editing is unlocked. Clicking then
		/// restores the captured values and relocks, discarding edits. Any other caption captures
		/// the current values and unlocks.
		/// </summary>
		private void tileModify_Click(object sender, EventArgs e)
		{
			if (this.tileModify.Text == "ロック")
			{
				this.dtpStartDate.Value = tmpDate;
				this.dtpStartTime.Value = tmpTime;

				this.tileModify.Text = "ロック解除";
				this.tileSave.Enabled = false;
				this.tileSave.Style = MetroFramework.MetroColorStyle.Silver;
				this.dtpStartDate.Enabled = false;
				this.dtpStartTime.Enabled = false;
				return;
			}
			
			this.tmpDate = this.dtpStartDate.Value;
			this.tmpTime = this.dtpStartTime.Value;

			this.tileModify.Text = "ロック";
			this.tileSave.Enabled = true;
			this.tileSave.Style = MetroFramework.MetroColorStyle.Blue;
			this.dtpStartDate.Enabled = true;
			this.dtpStartTime.Enabled = true;
		}

		private void tileSave_Click(object sender, EventArgs e)
		{
            // Formatting the date picker as "yyyy-MM-dd " and the time picker as "HH:mm:ss" joins
            // them into one string that DateTime.Parse reads as a single moment, which is then
            // sent to the server.
            ServerConfig.ResetRpayStoreDatetimeInfo(setting.UserId, "auto", DateTime.Parse(dtpStartDate.Value.ToString("yyyy-MM-dd ") + dtpStartTime.Value.ToString("HH:mm:ss")));
			
			this.tileModify.Text = "ロック解除";
			this.tileSave.Enabled = false;
			this.tileSave.Style = MetroFramework.MetroColorStyle.Silver;
			this.dtpStartDate.Enabled = false;
			this.dtpStartTime.Enabled = false;
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The initial states set here match the locked state that tileModify_Click expects: the
        /// caption is "ロック解除", and the pickers, tileSave and metroTile1 are disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.metroTile2 = new MetroFramework.Controls.MetroTile();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.metroLabel1 = new MetroFramework.Controls.MetroLabel();
            this.txtNoticeMail = new MetroFramework.Controls.MetroTextBox();
            this.metroTile1 = new MetroFramework.Controls.MetroTile();
            this.dtpStartTime = new System.Windows.Forms.DateTimePicker();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.metroLabel2 = new MetroFramework.Controls.MetroLabel();
            this.metroTile3 = new MetroFramework.Controls.MetroTile();
            this.tileModify = new MetroFramework.Controls.MetroTile();
            this.tileSave = new MetroFramework.Controls.MetroTile();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // metroTile2
            // 
            this.metroTile2.ActiveControl = null;
            this.metroTile2.Location = new System.Drawing.Point(23, 292);
            this.metroTile2.Name = "metroTile2";
            this.metroTile2.Size = new System.Drawing.Size(285, 58);
            this.metroTile2.TabIndex = 4;
            this.metroTile2.Text = "出力＆タスクスケジューラ起動";
            this.metroTile2.UseSelectable = true;
            this.metroTile2.Click += new System.EventHandler(this.metroTile2_Click);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.Font = new System.Drawing.Font("MS UI Gothic", 12F);
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new System.Drawing.Point(23, 63);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(285, 220);
            this.checkedListBox1.TabIndex = 3;
            // 
            // metroLabel1
            // 
            this.metroLabel1.AutoSize = true;
            this.metroLabel1.Location = new System.Drawing.Point(10, 15);
            this.metroLabel1.Name = "metroLabel1";
            this.metroLabel1.Size = new System.Drawing.Size(112, 19);
            this.metroLabel1.TabIndex = 5;
            this.metroLabel1.Text = "メール通知アドレス";
            // 
            // txtNoticeMail
            // 
            this.txtNoticeMail.CustomButton.Image = null;
            this.txtNoticeMail.CustomButton.Location = new System.Drawing.Point(249, 2);
            this.txtNoticeMail.CustomButton.Name = "";
            this.txtNoticeMail.CustomButton.Size = new System.Drawing.Size(33, 33);
            this.txtNoticeMail.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.txtNoticeMail.CustomButton.TabIndex = 1;
            this.txtNoticeMail.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.txtNoticeMail.CustomButton.UseSelectable = true;
            this.txtNoticeMail.CustomButton.Visible = false;
            this.txtNoticeMail.FontSize = MetroFramework.MetroTextBoxSize.Tall;
            this.txtNoticeMail.Lines = new string[0];
            this.txtNoticeMail.Location = new System.Drawing.Point(10, 37);
            this.txtNoticeMail.MaxLength = 32767;
            this.txtNoticeMail.Name = "txtNoticeMail";
            this.txtNoticeMail.PasswordChar = '\0';
            this.txtNoticeMail.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtNoticeMail.SelectedText = "";
            this.txtNoticeMail.SelectionLength = 0;
            this.txtNoticeMail.SelectionStart = 0;
            this.txtNoticeMail.ShortcutsEnabled = true;
            this.txtNoticeMail.Size = new System.Drawing.Size(285, 38);
            this.txtNoticeMail.TabIndex = 6;
            this.txtNoticeMail.UseSelectable = true;
            this.txtNoticeMail.WaterMarkColor = System.Drawing.Color.FromArgb(109, 109, 109);
            this.txtNoticeMail.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            this.txtNoticeMail.TextChanged += new System.EventHandler(this.txtNoticeMail_TextChanged);
            // 
            // metroTile1
            // 
            this.metroTile1.ActiveControl = null;
            this.metroTile1.Enabled = false;
            this.metroTile1.Location = new System.Drawing.Point(10, 84);
            this.metroTile1.Name = "metroTile1";
            this.metroTile1.Size = new System.Drawing.Size(285, 58);
            this.metroTile1.Style = MetroFramework.MetroColorStyle.Silver;
            this.metroTile1.TabIndex = 7;
            this.metroTile1.Text = "メールアドレス保存";
            this.metroTile1.UseSelectable = true;
            this.metroTile1.Click += new System.EventHandler(this.metroTile1_Click);
            // 
            // dtpStartTime
            // 
            this.dtpStartTime.Enabled = false;
            this.dtpStartTime.Font = new System.Drawing.Font("MS UI Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpStartTime.Location = new System.Drawing.Point(197, 40);
            this.dtpStartTime.Name = "dtpStartTime";
            this.dtpStartTime.ShowUpDown = true;
            this.dtpStartTime.Size = new System.Drawing.Size(98, 26);
            this.dtpStartTime.TabIndex = 8;
            // 
            // dtpStartDate
            // 
            this.dtpStartDate.Enabled = false;
            this.dtpStartDate.Font = new System.Drawing.Font("MS UI Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dtpStartDate.Location = new System.Drawing.Point(10, 40);
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.Size = new System.Drawing.Size(181, 26);
            this.dtpStartDate.TabIndex = 9;
            // 
            // metroLabel2
            // 
            this.metroLabel2.AutoSize = true;
            this.metroLabel2.Location = new System.Drawing.Point(10, 15);
            this.metroLabel2.Name = "metroLabel2";
            this.metroLabel2.Size = new System.Drawing.Size(132, 19);
            this.metroLabel2.TabIndex = 5;
            this.metroLabel2.Text = "現在の取得開始日時";
            // 
            // metroTile3
            // 
            this.metroTile3.ActiveControl = null;
            this.metroTile3.Location = new System.Drawing.Point(11, 72);
            this.metroTile3.Name = "metroTile3";
            this.metroTile3.Size = new System.Drawing.Size(111, 40);
            this.metroTile3.TabIndex = 10;
            this.metroTile3.Text = "変更";
            this.metroTile3.UseSelectable = true;
            // 
            // tileModify
            // 
            this.tileModify.ActiveControl = null;
            this.tileModify.Location = new System.Drawing.Point(10, 72);
            this.tileModify.Name = "tileModify";
            this.tileModify.Size = new System.Drawing.Size(111, 40);
            this.tileModify.TabIndex = 10;
            this.tileModify.Text = "ロック解除";
            this.tileModify.UseSelectable = true;
            this.tileModify.Click += new System.EventHandler(this.tileModify_Click);
            // 
            // tileSave
            // 
            this.tileSave.ActiveControl = null;
            this.tileSave.Enabled = false;
            this.tileSave.Location = new System.Drawing.Point(127, 72);
            this.tileSave.Name = "tileSave";
            this.tileSave.Size = new System.Drawing.Size(111, 40);
            this.tileSave.Style = MetroFramework.MetroColorStyle.Silver;
            this.tileSave.TabIndex = 10;
            this.tileSave.Text = "保存";
            this.tileSave.UseSelectable = true;
            this.tileSave.Click += new System.EventHandler(this.tileSave_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.metroLabel1);
            this.groupBox1.Controls.Add(this.txtNoticeMail);
            this.groupBox1.Controls.Add(this.metroTile1);
            this.groupBox1.Location = new System.Drawing.Point(337, 63);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(307, 155);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.metroLabel2);
            this.groupBox2.Controls.Add(this.dtpStartDate);
            this.groupBox2.Controls.Add(this.tileSave);
            this.groupBox2.Controls.Add(this.dtpStartTime);
            this.groupBox2.Controls.Add(this.tileModify);
            this.groupBox2.Controls.Add(this.metroTile3);
            this.groupBox2.Location = new System.Drawing.Point(337, 224);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(307, 126);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            // 
            // AutoSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(666, 371);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.metroTile2);
            this.Controls.Add(this.checkedListBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoSetting";
            this.Resizable = false;
            this.Text = "自動実行設定出力";
            this.Load += new System.EventHandler(this.AutoSetting_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
	}
}

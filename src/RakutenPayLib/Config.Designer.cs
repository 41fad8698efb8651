namespace RakutenPayLib
{
    partial class Config
    {
        private System.ComponentModel.IContainer components = null;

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
            this.metroTabControl1 = new MetroFramework.Controls.MetroTabControl();
            this.txtDataDirectory = new MetroFramework.Controls.MetroTextBox();
            this.btnHozon = new MetroFramework.Controls.MetroTile();
            this.btnReload = new MetroFramework.Controls.MetroTile();
            this.metroLabel1 = new MetroFramework.Controls.MetroLabel();
            this.txtUserId = new MetroFramework.Controls.MetroTextBox();
            this.metroLabel2 = new MetroFramework.Controls.MetroLabel();
            this.btnSansyo = new MetroFramework.Controls.MetroTile();
            this.metroLabel3 = new MetroFramework.Controls.MetroLabel();
            this.metroComboBox1 = new MetroFramework.Controls.MetroComboBox();
            this.metroLabel4 = new MetroFramework.Controls.MetroLabel();
            this.endTimeChecker = new MetroFramework.Controls.MetroCheckBox();
            this.SuspendLayout();
            // 
            // metroTabControl1
            // 
            this.metroTabControl1.Location = new System.Drawing.Point(23, 178);
            this.metroTabControl1.Name = "metroTabControl1";
            this.metroTabControl1.Size = new System.Drawing.Size(568, 346);
            this.metroTabControl1.TabIndex = 0;
            this.metroTabControl1.UseSelectable = true;
            this.metroTabControl1.Visible = false;
            // 
            // txtDataDirectory
            // 
            this.txtDataDirectory.CustomButton.Font = new System.Drawing.Font("MS UI Gothic", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtDataDirectory.CustomButton.Image = null;
            this.txtDataDirectory.CustomButton.Location = new System.Drawing.Point(365, 2);
            this.txtDataDirectory.CustomButton.Name = "";
            this.txtDataDirectory.CustomButton.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDataDirectory.CustomButton.Size = new System.Drawing.Size(35, 35);
            this.txtDataDirectory.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.txtDataDirectory.CustomButton.TabIndex = 1;
            this.txtDataDirectory.CustomButton.Text = "参照";
            this.txtDataDirectory.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.txtDataDirectory.CustomButton.UseSelectable = true;
            this.txtDataDirectory.CustomButton.Visible = false;
            this.txtDataDirectory.DisplayIcon = true;
            this.txtDataDirectory.FontSize = MetroFramework.MetroTextBoxSize.Tall;
            this.txtDataDirectory.Lines = new string[0];
            this.txtDataDirectory.Location = new System.Drawing.Point(122, 75);
            this.txtDataDirectory.MaxLength = 32767;
            this.txtDataDirectory.Name = "txtDataDirectory";
            this.txtDataDirectory.PasswordChar = '\0';
            this.txtDataDirectory.PromptText = "参照ボタンから指定してください";
            this.txtDataDirectory.ReadOnly = true;
            this.txtDataDirectory.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtDataDirectory.SelectedText = "";
            this.txtDataDirectory.SelectionLength = 0;
            this.txtDataDirectory.SelectionStart = 0;
            this.txtDataDirectory.ShortcutsEnabled = true;
            this.txtDataDirectory.Size = new System.Drawing.Size(403, 40);
            this.txtDataDirectory.TabIndex = 2;
            this.txtDataDirectory.UseSelectable = true;
            this.txtDataDirectory.WaterMark = "参照ボタンから指定してください";
            this.txtDataDirectory.WaterMarkColor = System.Drawing.Color.FromArgb(109, 109, 109);
            this.txtDataDirectory.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            // 
            // btnHozon
            // 
            this.btnHozon.ActiveControl = null;
            this.btnHozon.Location = new System.Drawing.Point(23, 549);
            this.btnHozon.Name = "btnHozon";
            this.btnHozon.Size = new System.Drawing.Size(127, 44);
            this.btnHozon.Style = MetroFramework.MetroColorStyle.Blue;
            this.btnHozon.TabIndex = 4;
            this.btnHozon.Text = "設定保存";
            this.btnHozon.TileTextFontSize = MetroFramework.MetroTileTextSize.Tall;
            this.btnHozon.UseSelectable = true;
            this.btnHozon.Click += new System.EventHandler(this.btnHozon_Click);
            // 
            // btnReload
            // 
            this.btnReload.ActiveControl = null;
            this.btnReload.Location = new System.Drawing.Point(170, 549);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(127, 44);
            this.btnReload.Style = MetroFramework.MetroColorStyle.Red;
            this.btnReload.TabIndex = 4;
            this.btnReload.Text = "設定再読込";
            this.btnReload.TileTextFontSize = MetroFramework.MetroTileTextSize.Tall;
            this.btnReload.UseSelectable = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // metroLabel1
            // 
            this.metroLabel1.AutoSize = true;
            this.metroLabel1.Location = new System.Drawing.Point(23, 87);
            this.metroLabel1.Name = "metroLabel1";
            this.metroLabel1.Size = new System.Drawing.Size(83, 19);
            this.metroLabel1.TabIndex = 5;
            this.metroLabel1.Text = "データ保存先";
            // 
            // txtUserId
            // 
            this.txtUserId.CustomButton.Image = null;
            this.txtUserId.CustomButton.Location = new System.Drawing.Point(431, 2);
            this.txtUserId.CustomButton.Name = "";
            this.txtUserId.CustomButton.Size = new System.Drawing.Size(35, 35);
            this.txtUserId.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.txtUserId.CustomButton.TabIndex = 1;
            this.txtUserId.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.txtUserId.CustomButton.UseSelectable = true;
            this.txtUserId.CustomButton.Visible = false;
            this.txtUserId.FontSize = MetroFramework.MetroTextBoxSize.Tall;
            this.txtUserId.Lines = new string[0];
            this.txtUserId.Location = new System.Drawing.Point(122, 132);
            this.txtUserId.MaxLength = 32767;
            this.txtUserId.Name = "txtUserId";
            this.txtUserId.PasswordChar = '\0';
            this.txtUserId.PromptText = "弊社よりお伝えしたAPIユーザIDを入力してください";
            this.txtUserId.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtUserId.SelectedText = "";
            this.txtUserId.SelectionLength = 0;
            this.txtUserId.SelectionStart = 0;
            this.txtUserId.ShortcutsEnabled = true;
            this.txtUserId.Size = new System.Drawing.Size(469, 40);
            this.txtUserId.TabIndex = 7;
            this.txtUserId.UseSelectable = true;
            this.txtUserId.WaterMark = "弊社よりお伝えしたAPIユーザIDを入力してください";
            this.txtUserId.WaterMarkColor = System.Drawing.Color.FromArgb(109, 109, 109);
            this.txtUserId.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            // 
            // metroLabel2
            // 
            this.metroLabel2.AutoSize = true;
            this.metroLabel2.Location = new System.Drawing.Point(32, 142);
            this.metroLabel2.Name = "metroLabel2";
            this.metroLabel2.Size = new System.Drawing.Size(75, 19);
            this.metroLabel2.TabIndex = 6;
            this.metroLabel2.Text = "APIユーザID";
            // 
            // btnSansyo
            // 
            this.btnSansyo.ActiveControl = null;
            this.btnSansyo.Location = new System.Drawing.Point(524, 75);
            this.btnSansyo.Name = "btnSansyo";
            this.btnSansyo.Size = new System.Drawing.Size(67, 40);
            this.btnSansyo.Style = MetroFramework.MetroColorStyle.Blue;
            this.btnSansyo.TabIndex = 4;
            this.btnSansyo.Text = "参照";
            this.btnSansyo.TileTextFontSize = MetroFramework.MetroTileTextSize.Tall;
            this.btnSansyo.UseSelectable = true;
            this.btnSansyo.Click += new System.EventHandler(this.CustomButton_Click);
            // 
            // metroLabel3
            // 
            this.metroLabel3.AutoSize = true;
            this.metroLabel3.FontSize = MetroFramework.MetroLabelSize.Tall;
            this.metroLabel3.Location = new System.Drawing.Point(159, 324);
            this.metroLabel3.Name = "metroLabel3";
            this.metroLabel3.Size = new System.Drawing.Size(303, 25);
            this.metroLabel3.TabIndex = 8;
            this.metroLabel3.Text = "有効なAPIユーザIDを入力してください。";
            // 
            // metroComboBox1
            // 
            this.metroComboBox1.FontSize = MetroFramework.MetroComboBoxSize.Tall;
            this.metroComboBox1.FormattingEnabled = true;
            this.metroComboBox1.ItemHeight = 29;
            this.metroComboBox1.Items.AddRange(new object[] {
            "utf-8",
            "shift_jis"});
            this.metroComboBox1.Location = new System.Drawing.Point(447, 549);
            this.metroComboBox1.Name = "metroComboBox1";
            this.metroComboBox1.Size = new System.Drawing.Size(144, 35);
            this.metroComboBox1.TabIndex = 9;
            this.metroComboBox1.UseSelectable = true;
            this.metroComboBox1.SelectedIndexChanged += new System.EventHandler(this.metroComboBox1_SelectedIndexChanged);
            // 
            // metroLabel4
            // 
            this.metroLabel4.AutoSize = true;
            this.metroLabel4.Location = new System.Drawing.Point(345, 546);
            this.metroLabel4.Name = "metroLabel4";
            this.metroLabel4.Size = new System.Drawing.Size(96, 38);
            this.metroLabel4.TabIndex = 10;
            this.metroLabel4.Text = "注文CSV\r\n出力文字コード";
            // 
            // endTimeChecker
            // 
            this.endTimeChecker.AutoSize = true;
            this.endTimeChecker.Location = new System.Drawing.Point(367, 45);
            this.endTimeChecker.Name = "endTimeChecker";
            this.endTimeChecker.Size = new System.Drawing.Size(224, 15);
            this.endTimeChecker.TabIndex = 11;
            this.endTimeChecker.Text = "注文日(終了)を常に30分前を設定する";
            this.endTimeChecker.UseSelectable = true;
            // 
            // Config
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(614, 606);
            this.Controls.Add(this.endTimeChecker);
            this.Controls.Add(this.metroLabel4);
            this.Controls.Add(this.metroComboBox1);
            this.Controls.Add(this.txtUserId);
            this.Controls.Add(this.metroLabel2);
            this.Controls.Add(this.metroLabel1);
            this.Controls.Add(this.btnReload);
            this.Controls.Add(this.btnSansyo);
            this.Controls.Add(this.btnHozon);
            this.Controls.Add(this.txtDataDirectory);
            this.Controls.Add(this.metroTabControl1);
            this.Controls.Add(this.metroLabel3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Config";
            this.Text = "楽天ペイAPI設定";
            this.Load += new System.EventHandler(this.Config_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private MetroFramework.Controls.MetroTabControl metroTabControl1;
        private MetroFramework.Controls.MetroTextBox txtDataDirectory;
        private MetroFramework.Controls.MetroTile btnHozon;
        private MetroFramework.Controls.MetroTile btnReload;
        private MetroFramework.Controls.MetroLabel metroLabel1;
        private MetroFramework.Controls.MetroTextBox txtUserId;
        private MetroFramework.Controls.MetroLabel metroLabel2;
        private MetroFramework.Controls.MetroTile btnSansyo;
        private MetroFramework.Controls.MetroLabel metroLabel3;
        private MetroFramework.Controls.MetroComboBox metroComboBox1;
        private MetroFramework.Controls.MetroLabel metroLabel4;
        private MetroFramework.Controls.MetroCheckBox endTimeChecker;
    }
}

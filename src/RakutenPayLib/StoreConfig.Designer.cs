namespace RakutenPayLib
{
    partial class StoreConfig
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
            this.authErrorPanel = new System.Windows.Forms.Panel();
            this.authErrorLabel = new MetroFramework.Controls.MetroLabel();
            this.htmlPanel1 = new System.Windows.Forms.Label();
            this.metroLabel1 = new MetroFramework.Controls.MetroLabel();
            this.txtStoreName = new MetroFramework.Controls.MetroTextBox();
            this.metroLabel2 = new MetroFramework.Controls.MetroLabel();
            this.txtStoreId = new MetroFramework.Controls.MetroTextBox();
            this.metroLabel3 = new MetroFramework.Controls.MetroLabel();
            this.txtLicenceKey = new MetroFramework.Controls.MetroTextBox();
            this.authErrorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // authErrorPanel
            // 
            this.authErrorPanel.BackColor = System.Drawing.Color.MistyRose;
            this.authErrorPanel.Controls.Add(this.htmlPanel1);
            this.authErrorPanel.Controls.Add(this.authErrorLabel);
            this.authErrorPanel.Location = new System.Drawing.Point(10, 10);
            this.authErrorPanel.Name = "authErrorPanel";
            this.authErrorPanel.Size = new System.Drawing.Size(530, 90);
            this.authErrorPanel.TabIndex = 0;
            // 
            // authErrorLabel
            // 
            this.authErrorLabel.AutoSize = true;
            this.authErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.authErrorLabel.Location = new System.Drawing.Point(8, 6);
            this.authErrorLabel.Name = "authErrorLabel";
            this.authErrorLabel.Size = new System.Drawing.Size(96, 19);
            this.authErrorLabel.TabIndex = 0;
            this.authErrorLabel.Text = "認証キーエラー";
            // 
            // htmlPanel1
            // 
            this.htmlPanel1.Location = new System.Drawing.Point(8, 30);
            this.htmlPanel1.Name = "htmlPanel1";
            this.htmlPanel1.Size = new System.Drawing.Size(514, 54);
            this.htmlPanel1.TabIndex = 1;
            // 
            // metroLabel1
            // 
            this.metroLabel1.AutoSize = true;
            this.metroLabel1.Location = new System.Drawing.Point(10, 120);
            this.metroLabel1.Name = "metroLabel1";
            this.metroLabel1.Size = new System.Drawing.Size(51, 19);
            this.metroLabel1.TabIndex = 1;
            this.metroLabel1.Text = "店舗名";
            // 
            // txtStoreName
            // 
            this.txtStoreName.FontSize = MetroFramework.MetroTextBoxSize.Tall;
            this.txtStoreName.Location = new System.Drawing.Point(130, 110);
            this.txtStoreName.Name = "txtStoreName";
            this.txtStoreName.Size = new System.Drawing.Size(410, 40);
            this.txtStoreName.TabIndex = 2;
            this.txtStoreName.UseSelectable = true;
            // 
            // metroLabel2
            // 
            this.metroLabel2.AutoSize = true;
            this.metroLabel2.Location = new System.Drawing.Point(10, 170);
            this.metroLabel2.Name = "metroLabel2";
            this.metroLabel2.Size = new System.Drawing.Size(51, 19);
            this.metroLabel2.TabIndex = 3;
            this.metroLabel2.Text = "店舗ID";
            // 
            // txtStoreId
            // 
            this.txtStoreId.FontSize = MetroFramework.MetroTextBoxSize.Tall;
            this.txtStoreId.Location = new System.Drawing.Point(130, 160);
            this.txtStoreId.Name = "txtStoreId";
            this.txtStoreId.ReadOnly = true;
            this.txtStoreId.Size = new System.Drawing.Size(410, 40);
            this.txtStoreId.TabIndex = 4;
            this.txtStoreId.UseSelectable = true;
            // 
            // metroLabel3
            // 
            this.metroLabel3.AutoSize = true;
            this.metroLabel3.Location = new System.Drawing.Point(10, 220);
            this.metroLabel3.Name = "metroLabel3";
            this.metroLabel3.Size = new System.Drawing.Size(96, 19);
            this.metroLabel3.TabIndex = 5;
            this.metroLabel3.Text = "API認証キー";
            // 
            // txtLicenceKey
            // 
            this.txtLicenceKey.FontSize = MetroFramework.MetroTextBoxSize.Tall;
            this.txtLicenceKey.Location = new System.Drawing.Point(130, 210);
            this.txtLicenceKey.Name = "txtLicenceKey";
            this.txtLicenceKey.Size = new System.Drawing.Size(410, 40);
            this.txtLicenceKey.TabIndex = 6;
            this.txtLicenceKey.UseSelectable = true;
            // 
            // StoreConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.authErrorPanel);
            this.Controls.Add(this.metroLabel1);
            this.Controls.Add(this.txtStoreName);
            this.Controls.Add(this.metroLabel2);
            this.Controls.Add(this.txtStoreId);
            this.Controls.Add(this.metroLabel3);
            this.Controls.Add(this.txtLicenceKey);
            this.Name = "StoreConfig";
            this.Size = new System.Drawing.Size(550, 270);
            this.authErrorPanel.ResumeLayout(false);
            this.authErrorPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.Panel authErrorPanel;
        public MetroFramework.Controls.MetroLabel authErrorLabel;
        public System.Windows.Forms.Label htmlPanel1;
        private MetroFramework.Controls.MetroLabel metroLabel1;
        public MetroFramework.Controls.MetroTextBox txtStoreName;
        private MetroFramework.Controls.MetroLabel metroLabel2;
        public MetroFramework.Controls.MetroTextBox txtStoreId;
        private MetroFramework.Controls.MetroLabel metroLabel3;
        public MetroFramework.Controls.MetroTextBox txtLicenceKey;
    }
}

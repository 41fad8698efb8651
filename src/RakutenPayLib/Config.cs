/*
 * Edits the pay API settings: a data folder, an API user id and a CSV encoding saved through
 * LocalConfig, plus one tab per store fetched from ServerConfig. setteiLoad rebuilds the whole
 * form from those two sources and runs on Load, from the reload tile and after every save.
 * btnHozon_Click pushes each store tab to the server, saves the local settings, then reloads. The
 * WarningLincenKeyUpdate flag links save and reload: once a save has changed a key, later reloads
 * skip the license check.
 */
using System;
using System.CodeDom;
using System.Text;
using System.Windows.Forms;
using MetroFramework.Forms;
using MetroFramework;
using RakutenPayLib;

namespace RakutenPayLib
{
    public partial class Config : MetroForm
    {
        /// <summary>
        /// Set true by a save that changed any store key; from then on setteiLoad hides the key
        /// error panels without calling SearchOrder.CheckLicenseKey. Within this form only Load
        /// sets it back to false.
        /// </summary>
        public bool WarningLincenKeyUpdate;

        public Config()
        {
            InitializeComponent();
        }

        private void Config_Load(object sender, EventArgs e)
        {
            // Reset here so the first load always checks every store key.
            WarningLincenKeyUpdate = false;
            setteiLoad();
        }

        void setteiLoad()
        {
            // Clearing the tabs first keeps repeated reloads from stacking duplicate store tabs; each
            // removed tab is disposed with its store control.
            for (int t = metroTabControl1.Controls.Count - 1; t >= 0; t--) metroTabControl1.Controls[t].Dispose();
            metroTabControl1.Controls.Clear();
            LocalConfig.RpaySetting config = LocalConfig.ConfigLoad();
            txtUserId.Text = config.UserId;
            txtDataDirectory.Text = config.DataDirectory;
            // A setting with no stored encoding falls back to shift_jis, one of the two combo
            // items.
            if (config.Encoding != null)
            {
                metroComboBox1.Text = config.Encoding;

            }
            else
            {
                metroComboBox1.Text = "shift_jis";
            }

            // Item2 of the returned tuple carries the store list; tabs are added only when its
            // Status is exactly "OK", otherwise the cleared tab control gets no stores.
            var response = ServerConfig.GetRpayUserInfo(config.UserId).Item2;

            if (response.Status == "OK")
            {
                // With several failing stores this ends up holding the last one; i counts tabs, so
                // the index matches the tab order.
                int searchIndex = -1; //APIキーが無効のストアindex
                int i = 0;

                foreach (var store in response.Stores)
                {
                    metroTabControl1.Visible = true;
                    metroLabel3.Visible = false; //こっちの表示を消す。

                    TabPage p = new TabPage();
                    StoreConfig c = new StoreConfig();
                    c.txtStoreName.Text = store.StoreName;
                    c.txtStoreId.Text = store.StoreId;
                    // The checkbox is shared by the whole form, so after the loop it holds the
                    // last store's value, and on save that one value is sent for every store.
                    endTimeChecker.Checked = store.TimeChecker;
                    // Keys are stored encrypted with the user and store ids; the decrypted text is
                    // shown and kept as InitLicenseKey so that a save can tell whether it was
                    // edited.
                    string key = RakutenPayLib.Library.Decrypt(store.LicenseKey, config.UserId, store.StoreId);
                    c.txtLicenceKey.Text = key;
                    c.InitLicenseKey = key;
                    if (WarningLincenKeyUpdate)
                    {
                        c.htmlPanel1.Visible = false;
                        c.authErrorLabel.Visible = false;
                        c.authErrorPanel.Visible = false;
                    }
                    else
                    {
                        // The check gets the stored key value and the service secret; a failing
                        // store keeps its error panel visible with the resource message, and its
                        // key box turns bold.
                        if (!SearchOrder.CheckLicenseKey(config.UserId, store.StoreId, store.LicenseKey, store.ServiceSecret))
                        {
                            searchIndex = i;
                            c.htmlPanel1.Text = RakutenPayLib.Properties.Resources.LicenseKeyError;
                            c.txtLicenceKey.FontWeight = MetroTextBoxWeight.Bold;
                        }
                        else
                        {
                            c.htmlPanel1.Visible = false;
                            c.authErrorLabel.Visible = false;
                            c.authErrorPanel.Visible = false;
                        }
                    }

                    p.Controls.Add(c);
                    p.Text = store.StoreName;
                    metroTabControl1.Controls.Add(p);
                    i++;
                }

                // Only one dialog is shown however many stores fail, and the tab of the recorded
                // store is selected before it.
                if (searchIndex > -1)
                {
                    metroTabControl1.SelectedIndex = searchIndex; //APIキーエラーのタブを表示する
                    MetroMessageBox.Show(this, "楽天API認証キーが期限切れの可能性があります。", "認証キーエラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        private void CustomButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "データを保存するフォルダを指定して下さい。";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                txtDataDirectory.Text = dialog.SelectedPath;
            }
            // Disposed whether or not a folder was chosen; a cancelled dialog leaves the path
            // unchanged.
            dialog.Dispose();
        }

        private void btnHozon_Click(object sender, EventArgs e)
        {
            try
            {
                // Saving is refused when either field is blank.
                if (txtDataDirectory.Text.Trim().Length == 0 || txtUserId.Text.Trim().Length == 0)
                {
                    MetroMessageBox.Show(this, "設定を入力してください", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    if (MetroMessageBox.Show(this, "編集中の設定を保存します。\r\nよろしいですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // A fresh setting object is built from the fields, so only the directory,
                        // user id and encoding go to LocalConfig.
                        LocalConfig.RpaySetting config = new LocalConfig.RpaySetting();
                        config.DataDirectory = txtDataDirectory.Text;
                        config.UserId = txtUserId.Text;
                        config.Encoding = metroComboBox1.Text;

                        // Each tab holds one StoreConfig. Every store is sent to the server before
                        // the local file is written, so an exception partway through leaves
                        // earlier stores updated and the local settings unsaved.
                        foreach (TabPage p in metroTabControl1.Controls)
                        {
                            foreach (StoreConfig c in p.Controls)
                            {
                                // Encryption uses the trimmed user id from this form, so changing
                                // the user id here encrypts every key under the new id.
                                string lincenseKey = Library.Encrypt(c.txtLicenceKey.Text.Trim(), txtUserId.Text.Trim(), c.txtStoreId.Text.Trim());
                                bool endTimeChecker = this.endTimeChecker.Checked;

                                ServerConfig.UpdateRpayStoreInfo(txtUserId.Text.Trim(), c.txtStoreId.Text.Trim(), c.txtStoreName.Text.Trim(), lincenseKey, endTimeChecker);
                                p.Text = c.txtStoreName.Text;

                                // Comparing against InitLicenseKey, which was set on the last
                                // load, decides whether later reloads skip the license check.
                                if (c.InitLicenseKey != c.txtLicenceKey.Text.Trim())
                                {
                                    WarningLincenKeyUpdate = true;
                                }
                            }
                        }

                        LocalConfig.ConfigSave(config);
                        // Reloading rebuilds the tabs from the server, so the form then shows what
                        // was stored rather than what was typed.
                        setteiLoad();
                        MetroMessageBox.Show(this, "保存しました", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure from the server calls, the encryption or the local save is shown as
                // its message instead of propagating.
                MetroMessageBox.Show(this, error.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            setteiLoad();
        }

        private void metroComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}

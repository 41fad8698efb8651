using System.Windows.Forms;

namespace RakutenPayLib
{
    /// <summary>
    /// One store's settings on its tab of Config: name, id and the API licence key, with the
    /// key-check error shown above them.
    /// </summary>
    public partial class StoreConfig : UserControl
    {
        /// <summary>
        /// The key as loaded, so that Config can tell whether it was changed before saving.
        /// </summary>
        public string InitLicenseKey;

        public StoreConfig()
        {
            InitializeComponent();
        }
    }
}

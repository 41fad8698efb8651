// Stand-in for the Metro UI package (MetroFramework), which no registry here serves.
// Each type is its Windows Forms counterpart with only the members the project uses.
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework
{
    public enum MetroColorStyle { Blue, Red, Silver, Green }
    public enum MetroThemeStyle { Light }
    public enum MetroLabelSize { Tall }
    public enum MetroTextBoxSize { Tall }
    public enum MetroTileTextSize { Tall }
    public enum MetroComboBoxSize { Tall }
    public enum MetroTextBoxWeight { Regular, Bold }

    public static class MetroMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Shows a standard Windows message box, whereas MetroFramework's MetroMessageBox draws
            // its own styled box over the owner form.
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}

namespace MetroFramework.Forms
{
    public class MetroForm : Form
    {
        public bool Resizable
        {
            get { return FormBorderStyle == FormBorderStyle.Sizable; }
            set { FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }
        }
    }
}

namespace MetroFramework.Controls
{
    public class MetroLabel : Label
    {
        /// <summary>
        /// Only stored here, whereas in MetroFramework the label's size setting changes the font it
        /// draws.
        /// </summary>
        public MetroLabelSize FontSize { get; set; }
    }

    public class MetroTextBox : TextBox
    {
        public class MetroTextButton : Button
        {
            public MetroColorStyle Style { get; set; }
            public MetroThemeStyle Theme { get; set; }
            public bool UseSelectable { get; set; }
        }

        private MetroTextBoxWeight fontWeight;

        public MetroTextButton CustomButton { get; } = new MetroTextButton();
        public bool DisplayIcon { get; set; }
        public MetroTextBoxSize FontSize { get; set; }
        public MetroTextBoxWeight FontWeight
        {
            get { return fontWeight; }
            set { fontWeight = value; Font = new Font(Font, value == MetroTextBoxWeight.Bold ? FontStyle.Bold : FontStyle.Regular); }
        }
        public string PromptText { get; set; }
        public bool UseSelectable { get; set; }
        public string WaterMark { get; set; }
        public Color WaterMarkColor { get; set; }
        public Font WaterMarkFont { get; set; }
    }

    public class MetroTile : Button
    {
        public Control ActiveControl { get; set; }
        public MetroColorStyle Style { get; set; }
        public MetroTileTextSize TileTextFontSize { get; set; }
        public bool UseSelectable { get; set; }
    }

    public class MetroTabControl : TabControl
    {
        public bool UseSelectable { get; set; }
    }

    public class MetroCheckBox : CheckBox
    {
        public bool UseSelectable { get; set; }
    }

    public class MetroComboBox : ComboBox
    {
        public MetroComboBoxSize FontSize { get; set; }
        public bool UseSelectable { get; set; }
    }
}

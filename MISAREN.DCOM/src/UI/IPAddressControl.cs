/*
 * Wraps one borderless TextBox that fills the control. It filters keystrokes to digits, dots and
 * control keys, and raises its own TextChanged whenever the inner box's text changes. Text maps
 * blank input to and from "...".
 */
using System;
using System.Windows.Forms;

namespace MISAREN.UI.IPAddressControl
{
    /// <summary>
    /// IP地址输入框：Text 为点分IP，空地址为"..."
    /// </summary>
    public class IPAddressControl : UserControl
    {
        private TextBox textBox = new TextBox();

        public IPAddressControl()
        {
            textBox.BorderStyle = BorderStyle.None;
            textBox.Dock = DockStyle.Fill;
            textBox.KeyPress += delegate (object sender, KeyPressEventArgs e)
            {
                // Filtering applies to key presses only. Text that is pasted or assigned through
                // Text is not filtered, and no four-part format is enforced.
                e.Handled = !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.';
            };
            textBox.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
            Controls.Add(textBox);
        }

        /// <summary>
        /// Tab 键是否在各段之间移动；本控件只有一个输入框
        /// </summary>
        public bool AllowInternalTab { get; set; }

        /// <summary>
        /// 高度随字体自动调整
        /// </summary>
        public bool AutoHeight
        {
            get { return autoHeight; }
            set
            {
                autoHeight = value;
                if (autoHeight)
                {
                    // The height is set only when AutoHeight is turned on. Turning it off keeps
                    // the current height.
                    Height = textBox.PreferredHeight + 4;
                }
            }
        }
        private bool autoHeight;

        public bool ReadOnly
        {
            get { return textBox.ReadOnly; }
            set { textBox.ReadOnly = value; }
        }

        public override string Text
        {
            // Surrounding spaces are trimmed, so an empty box or one holding only spaces reads as
            // "...".
            get { return textBox.Text.Trim().Length == 0 ? "..." : textBox.Text.Trim(); }
            // Assigning "..." clears the box, so an empty address survives a round trip. Any other
            // value is stored as given, without trimming.
            set { textBox.Text = (value == "...") ? "" : value; }
        }
    }
}

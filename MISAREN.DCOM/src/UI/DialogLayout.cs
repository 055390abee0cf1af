/*
 * Builds fixed-size dialogs by growing the client area downward. Init sets the width and a
 * 12-pixel top margin. Each AddRow places its label and control at the current bottom edge and
 * extends the height. AddButtons appends the button row. Calls must come in this order, because
 * each step reads ClientSize.Height as the next free position.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 本程序各小对话框共用的布局：左侧标签、右侧输入框逐行排列，底部确定/取消按钮
    /// </summary>
    internal static class DialogLayout
    {
        public static void Init(Form _form, string _title, int _width)
        {
            _form.Text = _title;
            _form.FormBorderStyle = FormBorderStyle.FixedDialog;
            _form.MaximizeBox = false;
            _form.MinimizeBox = false;
            _form.ShowInTaskbar = false;
            _form.StartPosition = FormStartPosition.CenterScreen;
            _form.ClientSize = new Size(_width, 12);
        }

        /// <summary>
        /// 在对话框底部加一行：标签和控件，返回该控件
        /// </summary>
        public static T AddRow<T>(Form _form, string _label, T _control) where T : Control
        {
            int y = _form.ClientSize.Height;
            Label label = new Label();
            label.Text = _label;
            label.TextAlign = ContentAlignment.MiddleRight;
            label.SetBounds(8, y, 110, 23);
            // Controls start at x=124 and keep a 12-pixel right margin, so a 320-wide form gives
            // inputs 184 pixels wide. A ListBox is 120 pixels high and every other control is 23.
            _control.SetBounds(124, y, _form.ClientSize.Width - 136, _control is ListBox ? 120 : 23);
            _form.Controls.Add(label);
            _form.Controls.Add(_control);
            // The next row starts 8 pixels below this control. For example, from the initial 12, a
            // TextBox row raises the height to 43.
            _form.ClientSize = new Size(_form.ClientSize.Width, y + _control.Height + 8);
            return _control;
        }

        /// <summary>
        /// 在对话框底部右侧加按钮，自右向左排列；第一个为确定(AcceptButton)，有第二个时为取消(CancelButton)
        /// </summary>
        public static Button[] AddButtons(Form _form, params string[] _texts)
        {
            int y = _form.ClientSize.Height + 4;
            Button[] buttons = new Button[_texts.Length];
            for (int i = 0; i < _texts.Length; i++)
            {
                buttons[i] = new Button();
                buttons[i].Text = _texts[i];
                // Each button is placed 88 pixels from the right edge for every button from it to
                // the end. With three buttons on a 420-wide form, the x positions are 156, 244 and
                // 332, each button 80 wide, leaving 8-pixel gaps and an 8-pixel margin.
                buttons[i].SetBounds(_form.ClientSize.Width - 88 * (_texts.Length - i), y, 80, 25);
                _form.Controls.Add(buttons[i]);
            }
            // At least one text is required, because with none, buttons[0] throws
            // IndexOutOfRangeException.
            _form.AcceptButton = buttons[0];
            if (buttons.Length > 1)
            {
                // Only the last button closes the dialog by itself. The caller must set
                // DialogResult for the first button.
                buttons[buttons.Length - 1].DialogResult = DialogResult.Cancel;
                _form.CancelButton = buttons[buttons.Length - 1];
            }
            _form.ClientSize = new Size(_form.ClientSize.Width, y + 33);
            return buttons;
        }
    }
}

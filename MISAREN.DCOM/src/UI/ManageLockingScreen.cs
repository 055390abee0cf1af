/*
 * Shows a borderless, topmost window over the primary screen's bounds that stays open until the
 * given password is entered. Both the button handler and the FormClosing handler capture the
 * unlocked flag. Every close that raises FormClosing is cancelled until a correct entry sets the
 * flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MISAREN.LockScreen
{
    /// <summary>
    /// 锁屏：全屏模态窗口，输入当前本地用户的密码才能解锁
    /// </summary>
    public static class ManageLockingScreen
    {
        public static string FormTitle { get; set; }

        public static void LockScreen(string _userName, string _password, Form _owner)
        {
            // ShowDialog blocks the caller until the window closes after a correct entry.
            CreateLockForm(_userName, _password).ShowDialog(_owner);
        }

        /// <summary>
        /// 锁屏窗口：输入的密码与 _password 相同时才能关闭
        /// </summary>
        public static Form CreateLockForm(string _userName, string _password)
        {
            Form lockForm = new Form();
            bool unlocked = false;
            lockForm.FormBorderStyle = FormBorderStyle.None;
            // 覆盖整个屏幕(不依赖窗口管理器的最大化)
            lockForm.StartPosition = FormStartPosition.Manual;
            lockForm.Bounds = Screen.PrimaryScreen.Bounds;
            lockForm.TopMost = true;
            lockForm.ShowInTaskbar = false;
            lockForm.Text = FormTitle;

            Label lblTitle = new Label();
            lblTitle.Text = FormTitle + "\r\n\r\n本地用户：" + _userName + "，请输入密码解锁";
            lblTitle.Font = new Font(lockForm.Font.FontFamily, 16F);
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 200;
            TextBox txtPassword = new TextBox();
            txtPassword.UseSystemPasswordChar = true;
            txtPassword.Width = 200;
            Button btUnlock = new Button();
            btUnlock.Text = "解锁";
            lockForm.Controls.Add(lblTitle);
            lockForm.Controls.Add(txtPassword);
            lockForm.Controls.Add(btUnlock);
            lockForm.AcceptButton = btUnlock;
            lockForm.Layout += delegate
            {
                // Centres a 290-pixel-wide group made of the 200-wide box and the button beside
                // it, 20 pixels below the title. For example, on a 1920-pixel-wide client the box
                // starts at x=815.
                txtPassword.Location = new Point((lockForm.ClientSize.Width - 290) / 2, lblTitle.Bottom + 20);
                btUnlock.Location = new Point(txtPassword.Right + 10, txtPassword.Top - 2);
            };
            btUnlock.Click += delegate
            {
                // The entry must match the plain password passed in exactly, including case.
                if (txtPassword.Text == _password)
                {
                    unlocked = true;
                    lockForm.Close();
                }
                else
                {
                    // A wrong entry keeps the window open, shows the error in the title label and
                    // clears the box for another try.
                    lblTitle.Text = FormTitle + "\r\n\r\n本地用户：" + _userName + "，密码错误，请重新输入";
                    txtPassword.Clear();
                }
            };
            lockForm.FormClosing += delegate (object sender, FormClosingEventArgs e) { e.Cancel = !unlocked; };
            return lockForm;
        }
    }
}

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
            Form lockForm = new Form();
            bool unlocked = false;
            lockForm.FormBorderStyle = FormBorderStyle.None;
            lockForm.WindowState = FormWindowState.Maximized;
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
                txtPassword.Location = new Point((lockForm.ClientSize.Width - 290) / 2, lblTitle.Bottom + 20);
                btUnlock.Location = new Point(txtPassword.Right + 10, txtPassword.Top - 2);
            };
            btUnlock.Click += delegate
            {
                if (txtPassword.Text == _password)
                {
                    unlocked = true;
                    lockForm.Close();
                }
                else
                {
                    MessageBox.Show(lockForm, "密码错误", FormTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtPassword.Clear();
                }
            };
            lockForm.FormClosing += delegate (object sender, FormClosingEventArgs e) { e.Cancel = !unlocked; };
            lockForm.ShowDialog(_owner);
        }
    }
}

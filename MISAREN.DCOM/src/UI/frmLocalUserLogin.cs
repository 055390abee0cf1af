using System;
using System.Windows.Forms;
using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 本地操作员登录。尚无当前操作员时(程序启动)必须登录成功才能关闭。
    /// </summary>
    public class frmLocalUserLogin : Form
    {
        private Account account;
        private UIInterface uiInterface;
        private ComboBox cbUserName = new ComboBox();
        private TextBox txtPassword = new TextBox();

        public frmLocalUserLogin(Account _account, UIInterface _uiInterface)
        {
            account = _account;
            uiInterface = _uiInterface;
            DialogLayout.Init(this, "本地用户登录", 320);
            cbUserName.Items.AddRange(account.UserNames.ToArray());
            txtPassword.UseSystemPasswordChar = true;
            DialogLayout.AddRow(this, "用户名:", cbUserName);
            DialogLayout.AddRow(this, "密码:", txtPassword);
            Button[] buttons = DialogLayout.AddButtons(this, "登录", "取消");
            buttons[0].Click += new EventHandler(btLogin_Click);
            // Cancel is enabled only when an operator is already current. At start-up the only way
            // past this dialog is a successful login.
            buttons[1].Enabled = (account.Current != null);
            FormClosing += new FormClosingEventHandler(frmLocalUserLogin_FormClosing);
        }

        private void btLogin_Click(object sender, EventArgs e)
        {
            string userName = cbUserName.Text.Trim();
            // An empty name is refused before Login is called.
            if (userName.Length == 0 || !account.Login(userName, txtPassword.Text))
            {
                MessageBox.Show(this, "用户名或密码错误", "本地用户登录", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Only the password is cleared, so the chosen user name stays for the next
                // attempt.
                txtPassword.Clear();
                return;
            }
            // 锁屏以本地登录用户的用户名和密码解锁
            GlobalBuffer.GetInstance().ChangeLocalLoginUserInfo(new EtyUserInfo { UserName = userName, PassWord = txtPassword.Text });
            uiInterface.NewMessage(LogLevel.INFO, "本地用户" + userName + "登录");
            // Setting DialogResult starts the close, and FormClosing still cancels it if
            // account.Current is null.
            DialogResult = DialogResult.OK;
        }

        private void frmLocalUserLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This refuses every way of closing, the title-bar button included, while no operator
            // is current.
            if (account.Current == null)
            {
                e.Cancel = true;
            }
        }
    }
}

using System;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 本地操作员管理：新建帐号或重设其密码，删除帐号(当前操作员不能删除)
    /// </summary>
    public class frmManageLocalUser : Form
    {
        private Account account;
        private ListBox lbUsers = new ListBox();
        private TextBox txtUserName = new TextBox();
        private TextBox txtPassword = new TextBox();

        public frmManageLocalUser(Account _account)
        {
            account = _account;
            DialogLayout.Init(this, "查看/编辑用户信息", 360);
            DialogLayout.AddRow(this, "本地用户:", lbUsers);
            DialogLayout.AddRow(this, "用户名:", txtUserName);
            txtPassword.UseSystemPasswordChar = true;
            DialogLayout.AddRow(this, "密码:", txtPassword);
            Button[] buttons = DialogLayout.AddButtons(this, "保存", "删除", "关闭");
            buttons[0].Click += new EventHandler(btSave_Click);
            buttons[1].Click += new EventHandler(btDelete_Click);
            // Picking a user fills in the name box, so Save then sets a new password for that
            // user.
            lbUsers.SelectedIndexChanged += delegate { txtUserName.Text = lbUsers.Text; };
            lbUsers.Items.AddRange(account.UserNames.ToArray());
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            string userName = txtUserName.Text.Trim();
            if (userName.Length == 0 || txtPassword.Text.Length == 0)
            {
                MessageBox.Show(this, "请输入用户名和密码", Text);
                return;
            }
            // SetUser is used both to add a user and to change a password. The list gains the name
            // only when it is new.
            account.SetUser(userName, txtPassword.Text);
            if (!lbUsers.Items.Contains(userName))
            {
                lbUsers.Items.Add(userName);
            }
            txtPassword.Clear();
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            // account.Current must be non-null here. The current operator is recognised by the
            // selected name's text.
            if (lbUsers.SelectedItem == null || lbUsers.Text == account.Current.name)
            {
                MessageBox.Show(this, "请选择要删除的用户(当前用户不能删除)", Text);
                return;
            }
            // The name is removed from the account first, then from the list.
            account.RemoveUser(lbUsers.Text);
            lbUsers.Items.Remove(lbUsers.SelectedItem);
        }
    }
}

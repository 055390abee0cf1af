/*
 * Edits one XML stream interface user in one of two modes, chosen by fields set before the dialog
 * is shown. Adding needs a name not yet in XMLSTRMUIUsers. Resetting, with IsChangingPassword and
 * UserChanging set, locks the name and fills in that user's description. Both modes need a
 * non-empty password typed the same way twice. On OK, a new EtyXMLSTRMUIUser is placed in
 * XmlStrmUIUser and SelectedResult is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 新建XML流接口用户(用户系统标识AppIdr、密码、描述)；IsChangingPassword 时为 UserChanging 重置密码
    /// </summary>
    public class frmAddXMLUser : Form
    {
        private TextBox txtUserName = new TextBox();
        private TextBox txtPassword = new TextBox();
        private TextBox txtConfirm = new TextBox();
        private TextBox txtDescription = new TextBox();

        public List<EtyXMLSTRMUIUser> XMLSTRMUIUsers;
        public string UserChanging;
        public bool IsChangingPassword;
        public bool SelectedResult;
        public EtyXMLSTRMUIUser XmlStrmUIUser;

        public frmAddXMLUser()
        {
            DialogLayout.Init(this, "XML流接口用户", 360);
            txtPassword.UseSystemPasswordChar = true;
            txtConfirm.UseSystemPasswordChar = true;
            DialogLayout.AddRow(this, "用户系统标识:", txtUserName);
            DialogLayout.AddRow(this, "密码:", txtPassword);
            DialogLayout.AddRow(this, "确认密码:", txtConfirm);
            DialogLayout.AddRow(this, "描述:", txtDescription);
            Button[] buttons = DialogLayout.AddButtons(this, "确定", "取消");
            buttons[0].Click += new EventHandler(btOk_Click);
            Load += delegate
            {
                if (IsChangingPassword)
                {
                    Text = "重置密码";
                    txtUserName.Text = UserChanging;
                    txtUserName.ReadOnly = true;
                    // UserChanging must be in XMLSTRMUIUsers, because Find returns null for a
                    // missing name and reading Description would then throw.
                    txtDescription.Text = XMLSTRMUIUsers.Find(delegate (EtyXMLSTRMUIUser u) { return u.UserName == UserChanging; }).Description;
                }
            };
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            string userName = txtUserName.Text.Trim();
            string error = null;
            // The name is trimmed but the password is not, so a password made only of spaces is
            // accepted and kept as typed.
            if (userName.Length == 0 || txtPassword.Text.Length == 0)
            {
                error = "请输入用户系统标识和密码";
            }
            else if (txtPassword.Text != txtConfirm.Text)
            {
                error = "两次输入的密码不一致";
            }
            else if (!IsChangingPassword && XMLSTRMUIUsers.Exists(delegate (EtyXMLSTRMUIUser u) { return u.UserName == userName; }))
            {
                error = userName + "用户已存在";
            }
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The password is returned exactly as typed. In reset mode the description may have
            // been edited and is returned as well.
            XmlStrmUIUser = new EtyXMLSTRMUIUser { UserName = userName, Password = txtPassword.Text, Description = txtDescription.Text.Trim() };
            SelectedResult = true;
            DialogResult = DialogResult.OK;
        }
    }
}

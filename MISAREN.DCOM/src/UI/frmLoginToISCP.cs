using System;
using System.Windows.Forms;
using MISAREN.CA;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 登录ISCP主站：用户号和密码；使用EKey时用户号和证书指纹取自所选证书(文件证书方式取签名证书文件)
    /// </summary>
    public class frmLoginToISCP : Form
    {
        private TextBox txtUserName = new TextBox();
        private TextBox txtPassword = new TextBox();
        /// <summary>
        /// Stays "" when the EKey is not used, so LoginToISCP then receives an empty thumbprint.
        /// </summary>
        private string thumbprint = "";

        public frmLoginToISCP(MISAREN.DCOM.Business.ctlDCOM _ctlDCOM)
        {
            CTLInterface ctlInterface = _ctlDCOM.CtlInterface;
            DialogLayout.Init(this, "登录服务器", 320);
            txtUserName.Text = ConfigInfoXML.GetInstance().DisplayUserName;
            txtPassword.UseSystemPasswordChar = true;
            DialogLayout.AddRow(this, "用户号:", txtUserName);
            DialogLayout.AddRow(this, "密码:", txtPassword);
            Button[] buttons = DialogLayout.AddButtons(this, "登录", "取消");
            buttons[0].Click += new EventHandler(btLogin_Click);

            if (ctlInterface.GetUseEKey())
            {
                string userName, systemCode;
                DateTime expDate;
                bool doubleCert;
                // Only certificate mode 1 passes the signing-certificate file path. Every other
                // mode passes "".
                string certPath = (1 == ctlInterface.GetCertMode()) ? ctlInterface.GetSignCertPath() : "";
                CERT_OP_ERROR_TYPE result = EKey.GetUserInfoFromKey(certPath, out userName, out systemCode, out expDate, out thumbprint, out doubleCert);
                if (CERT_OP_ERROR_TYPE.OK == result)
                {
                    txtUserName.Text = userName;
                    // With a readable certificate, the user number comes from the certificate and
                    // cannot be edited.
                    txtUserName.ReadOnly = true;
                }
                else
                {
                    MessageBox.Show("读取用户证书失败：" + result.ToString(), "登录服务器", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Login stays disabled when the certificate cannot be read, so only Cancel
                    // closes the dialog.
                    buttons[0].Enabled = false;
                }
            }
        }

        public string UserName
        {
            get { return txtUserName.Text.Trim(); }
        }

        public string PassWord
        {
            // Returned untrimmed, unlike UserName. An empty password is passed on without a check.
            get { return txtPassword.Text; }
        }

        public string ThumbprintOfSelectedCert
        {
            get { return thumbprint; }
        }

        private void btLogin_Click(object sender, EventArgs e)
        {
            // Only the user number is required here.
            if (UserName.Length == 0)
            {
                MessageBox.Show(this, "请输入用户号", "登录服务器");
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}

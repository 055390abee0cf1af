/*
 * A one-button dialog showing the program name and the login version constant. It also shows
 * whether the global buffer marks this PC as main or standby, and the controller's server
 * addresses joined by commas.
 */
using System.Windows.Forms;
using MISAREN.DCOM.Common;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 关于：程序名称、版本日期、本机的主备角色和主站服务器地址
    /// </summary>
    public class frmAbout : Form
    {
        public frmAbout(MISAREN.DCOM.Business.ctlDCOM _ctlDCOM)
        {
            DialogLayout.Init(this, "关于", 360);
            Label lblInfo = new Label();
            lblInfo.Text = "D-COM通信网关\r\n\r\n程序版本日期：" + MISAREN.DCOM.MACL.IscpLogin.LOGIN_VERSION + "\r\n运行方式："
                + (GlobalBuffer.GetInstance().IsDCOMMainPC ? "主用机器" : "备用机器")
                + "\r\n主站服务器：" + string.Join(", ", _ctlDCOM.CtlInterface.GetServerAddress().ToArray());
            lblInfo.SetBounds(16, 16, 328, 110);
            Controls.Add(lblInfo);
            // The height is set after the label, replacing the one Init gave, so AddButtons places
            // the OK button below the label.
            ClientSize = new System.Drawing.Size(360, 130);
            DialogLayout.AddButtons(this, "确定");
            // AddButtons gives a dialog result only to a second button, so the single OK button
            // needs its result set here to close the dialog.
            AcceptButton.DialogResult = DialogResult.OK;
        }
    }
}

/*
 * Asks for one server IPv4 address and accepts it only if it has four dot-separated parts that
 * IPAddress.TryParse can read. On success, Action is set and the dialog closes with OK.
 */
using System;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 增加一个主站服务器IP地址
    /// </summary>
    public class frmAddIPAddress : Form
    {
        private TextBox txtIPAddress = new TextBox();
        public bool Action;

        public frmAddIPAddress()
        {
            DialogLayout.Init(this, "增加IP", 320);
            DialogLayout.AddRow(this, "IP地址:", txtIPAddress);
            Button[] buttons = DialogLayout.AddButtons(this, "确定", "取消");
            buttons[0].Click += new EventHandler(btOk_Click);
        }

        public string IPAddress
        {
            get { return txtIPAddress.Text.Trim(); }
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            System.Net.IPAddress address;
            // The four-part check rejects shorthand that TryParse would accept, such as "10.1"
            // read as 10.0.0.1. IPv6 text also fails it.
            if (IPAddress.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(IPAddress, out address))
            {
                MessageBox.Show(this, "请输入正确的IP地址", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Action = true;
            DialogResult = DialogResult.OK;
        }
    }
}

using System;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 版本更新说明。IsNotUpdate 为 true 表示操作员选择了升级(调用处按此判断)。
    /// </summary>
    public class frmVersionExplanation : Form
    {
        private TextBox txtCurrent = new TextBox();
        private TextBox txtLast = new TextBox();
        private TextBox txtExplanation = new TextBox();
        private bool isNotUpdate;

        public frmVersionExplanation()
        {
            DialogLayout.Init(this, "版本更新", 480);
            txtCurrent.ReadOnly = true;
            txtLast.ReadOnly = true;
            txtExplanation.ReadOnly = true;
            txtExplanation.Multiline = true;
            txtExplanation.ScrollBars = ScrollBars.Vertical;
            DialogLayout.AddRow(this, "当前版本:", txtCurrent);
            DialogLayout.AddRow(this, "最新版本:", txtLast);
            DialogLayout.AddRow(this, "更新说明:", txtExplanation).Height = 160;
            // The height is refit after the explanation box's height has been raised to 160.
            ClientSize = new System.Drawing.Size(ClientSize.Width, txtExplanation.Bottom + 8);
            Button[] buttons = DialogLayout.AddButtons(this, "升级", "取消");
            // Cancel or the close button leaves isNotUpdate false.
            buttons[0].Click += delegate { isNotUpdate = true; DialogResult = DialogResult.OK; };
        }

        /// <summary>
        /// The three texts are write-only and must be set before ShowDialog.
        /// </summary>
        public string CurrentVersion
        {
            set { txtCurrent.Text = value; }
        }

        public string LastTargetVersion
        {
            set { txtLast.Text = value; }
        }

        public string VersionExplanation
        {
            set { txtExplanation.Text = value; }
        }

        public bool IsNotUpdate
        {
            get { return isNotUpdate; }
        }
    }
}

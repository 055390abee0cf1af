using System.Drawing;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 启动画面：在主线程上显示启动进度，初始化完成后由主窗口关闭
    /// </summary>
    public class frmSplashScreen : Form
    {
        /// <summary>
        /// Null whenever no splash is shown. Every static member checks it or replaces it.
        /// </summary>
        private static frmSplashScreen splashForm;
        private Label lblStatus = new Label();

        private frmSplashScreen()
        {
            Label lblTitle = new Label();
            lblTitle.Text = "D-COM通信网关";
            lblTitle.Font = new Font(Font.FontFamily, 18F, FontStyle.Bold);
            lblTitle.Dock = DockStyle.Fill;
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            lblStatus.Dock = DockStyle.Bottom;
            lblStatus.Height = 30;
            lblStatus.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(lblTitle);
            Controls.Add(lblStatus);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 160);
        }

        public static Form SplashForm
        {
            // Null after CloseForm, so callers must not use it after the splash has closed.
            get { return splashForm; }
        }

        public static void ShowSplashScreen()
        {
            splashForm = new frmSplashScreen();
            splashForm.Show();
            // The UI thread is busy initialising and no message loop is running, so the form is
            // painted at once here.
            splashForm.Refresh();
        }

        /// <summary>
        /// 未显示启动画面时不做任何事
        /// </summary>
        public static void SetStatus(string _status)
        {
            if (splashForm != null)
            {
                splashForm.lblStatus.Text = _status;
                // Repaints straight away for the same reason; a queued paint would not run until
                // initialisation ends.
                splashForm.Refresh();
            }
        }

        public static void CloseForm()
        {
            if (splashForm != null)
            {
                splashForm.Close();
                // Cleared so that later SetStatus and CloseForm calls do nothing.
                splashForm = null;
            }
        }
    }
}

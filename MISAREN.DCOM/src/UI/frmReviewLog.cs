using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 审计日志检索：在日期范围内的日志文件(Log\yyyy-MM-dd.log)中查找含关键字的行。
    /// 检索在主窗口的 SearchLogThread 上运行，并在 SearchLogThreadStop 置位时停止。
    /// </summary>
    public class frmReviewLog : Form
    {
        /// <summary>
        /// Must be set before the dialog is shown. The search thread and its stop flag live on the
        /// main form, so StopSearchLogThread can wait for them.
        /// </summary>
        public frmDCOM MainForm;
        private DateTimePicker dtBegin = new DateTimePicker();
        private DateTimePicker dtEnd = new DateTimePicker();
        private TextBox txtKeyword = new TextBox();
        private ListBox lbResult = new ListBox();

        public frmReviewLog()
        {
            DialogLayout.Init(this, "审计日志", 640);
            // The begin date starts at today and the end date keeps its default, so an untouched
            // search covers today's file.
            dtBegin.Value = DateTime.Today;
            DialogLayout.AddRow(this, "开始日期:", dtBegin);
            DialogLayout.AddRow(this, "结束日期:", dtEnd);
            DialogLayout.AddRow(this, "关键字:", txtKeyword);
            lbResult.HorizontalScrollbar = true;
            DialogLayout.AddRow(this, "检索结果:", lbResult).Height = 300;
            // The height is refit after AddRow's list height has been raised to 300.
            ClientSize = new System.Drawing.Size(ClientSize.Width, lbResult.Bottom + 8);
            Button[] buttons = DialogLayout.AddButtons(this, "检索", "关闭");
            buttons[0].Click += new EventHandler(btSearch_Click);
            // 关闭窗口时停止检索线程并等它结束(其后不再向本窗口添加结果)
            FormClosing += delegate { MainForm.StopSearchLogThread(); };
        }

        private void btSearch_Click(object sender, EventArgs e)
        {
            // A click while a search is still running is ignored, not queued.
            if (MainForm.SearchLogThread != null && MainForm.SearchLogThread.IsAlive)
            {
                return;
            }
            lbResult.Items.Clear();
            // The flag is cleared before the thread starts, so a stop left over from an earlier
            // search does not end this one at once.
            MainForm.SearchLogThreadStop = false;
            MainForm.SearchLogThread = new Thread(new ThreadStart(searchLog));
            // A background thread does not keep the process alive on exit.
            MainForm.SearchLogThread.IsBackground = true;
            MainForm.SearchLogThread.Start();
        }

        private void searchLog()
        {
            DateTime end = dtEnd.Value.Date;
            string keyword = txtKeyword.Text;
            // Dates are compared by day only. A begin date after the end date reads no files.
            for (DateTime day = dtBegin.Value.Date; day <= end && !MainForm.SearchLogThreadStop; day = day.AddDays(1))
            {
                string fileName = Path.Combine(Path.Combine(Application.StartupPath, "Log"), day.ToString("yyyy-MM-dd") + ".log");
                if (!File.Exists(fileName))
                {
                    continue;
                }
                // 日志可能正被写入，按共享读写方式打开
                using (StreamReader reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Default))
                {
                    string line;
                    // The stop flag is checked on every line as well as every day, so a stop takes
                    // effect within one line of a large file.
                    while ((line = reader.ReadLine()) != null && !MainForm.SearchLogThreadStop)
                    {
                        // Contains is case-sensitive. An empty keyword matches every line.
                        if (line.Contains(keyword))
                        {
                            // Each match gets its own copy, so every posted delegate adds the line
                            // it found.
                            string found = line;
                            // BeginInvoke does not wait for the UI thread. That thread may itself
                            // be blocked in StopSearchLogThread waiting for this thread to exit.
                            BeginInvoke(new MethodInvoker(delegate { lbResult.Items.Add(found); }));
                        }
                    }
                }
            }
        }
    }
}

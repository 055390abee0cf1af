using System.Windows.Forms;
using MISAREN.DCOM.FileTranTask;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 文件管理：列出文件传输任务(文件名、方向、状态、本地路径)
    /// </summary>
    public class frmFileManager : Form
    {
        /// <summary>
        /// The list is a snapshot taken when the dialog is constructed. It does not refresh while
        /// the dialog is open.
        /// </summary>
        public frmFileManager()
        {
            DialogLayout.Init(this, "文件管理", 720);
            ListView lvFiles = new ListView();
            lvFiles.View = View.Details;
            lvFiles.FullRowSelect = true;
            lvFiles.Columns.Add("文件名", 200);
            lvFiles.Columns.Add("方向", 60);
            lvFiles.Columns.Add("状态", 80);
            lvFiles.Columns.Add("本地路径", 360);
            lvFiles.SetBounds(8, 8, 704, 360);
            Controls.Add(lvFiles);
            ClientSize = new System.Drawing.Size(720, 376);
            DialogLayout.AddButtons(this, "关闭");
            AcceptButton.DialogResult = DialogResult.OK;

            FileTaskManager manager = FileTaskManager.GetInstance();
            for (int index = 0; index < manager.FileTaskNum; index++)
            {
                ClientFileTask task = manager.GetFileTaskByIndex(index);
                // Null entries returned by GetFileTaskByIndex are skipped, not shown as blank
                // rows.
                if (task != null)
                {
                    lvFiles.Items.Add(new ListViewItem(new string[] {
                        task.CFTInfo.FileName, task.CFTInfo.Side, frmDCOM.fileTaskStatusNames[(int)task.CFTInfo.Status], task.CFTInfo.FilePath }));
                }
            }
        }
    }
}

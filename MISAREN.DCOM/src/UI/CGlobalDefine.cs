/*
 * Opens a CHM help file from the program directory at the keyword held in strChmIndex, or shows a
 * notice when no CHM file is there.
 */
using System.IO;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 帮助：strChmIndex 为当前操作对应的帮助主题，F1 按此主题打开程序目录下的CHM帮助文档
    /// </summary>
    public static class CGlobalDefine
    {
        public static string strChmIndex = "";

        public static void ChmHelpSet(Form _form)
        {
            string[] chmFiles = Directory.GetFiles(Application.StartupPath, "*.chm");
            if (chmFiles.Length == 0)
            {
                MessageBox.Show(_form, "程序目录下没有帮助文档", "帮助文档", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // When there are several CHM files, the one used is whichever Directory.GetFiles
            // returns first.
            Help.ShowHelp(_form, chmFiles[0], HelpNavigator.KeywordIndex, strChmIndex);
        }
    }
}

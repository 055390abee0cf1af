/*
 * Every field is a public plain string except the integer priority.
 */
namespace MISAREN.DCOM.FileTranTask
{
    /// <summary>
    /// 主站下发的文件类型(FileTaskManager.SaveFileType保存到本地配置)
    /// </summary>
    public class FileTypeA
    {
        public string typeName;
        public string groupName;
        public string fileNamePattern;
        public string fileStructure;
        public string checkRules;
        public string isUpDown;//"U":上传 "D":下载
        /// <summary>
        /// E.g. "083000#153000" yields "153000".
        /// </summary>
        public string deadLine;//HHmmss#HHmmss，取最后一段
        public int priority;
    }
}

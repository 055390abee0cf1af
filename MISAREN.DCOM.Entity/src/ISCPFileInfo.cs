/*
 * Serializable record of one file's id, name, status, path, progress, write time, attachments,
 * length and type, handed by value to IST terminals by the gateway's file-list calls.
 */
using System;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 终端可见的文件信息（文件任务快照或网关目录中的文件），经Remoting传给IST终端
    /// </summary>
    [Serializable]
    public class ISCPFileInfo
    {
        public int FileID;
        public string FileName;
        public FileTaskStatus FileStatus;
        public string Path;
        public int Process;
        public DateTime LastWriteTime;
        public string AttachFiles;
        public long FileLength;
        public string TypeName;
        public bool IsDownload;
        public ANNOUNCE_FILE_TYPE FileType;
    }
}

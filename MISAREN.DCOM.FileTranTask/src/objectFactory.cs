/*
 * Provides a lazily created singleton that builds a logger and turns a ClientFileTask into an
 * ISCPFileInfo snapshot. The snapshot copies values out of the task's CFTInfo, so building one
 * runs those getters, including the path resolution and completion checks.
 */
using System;
using MISAREN.DCOM.Entity;  

namespace MISAREN.DCOM.FileTranTask
{
    class objectFactory
    {
        
        private objectFactory()
        {
            
        }
        private static objectFactory instance;
        public static objectFactory GetInstance()
        {
            if (null == instance)
            {
                instance = new objectFactory();
            }
            return instance;
        }

        public MISAREN.Log.ILog CreateLoggerObject()
        {
            return new Log.Logger();
        }

        /// <summary>
        /// Path takes ClientFileFullName, the path without the ".mid" suffix. Reading Progress and
        /// Path may create local directories or rename a finished download.
        /// </summary>
        public ISCPFileInfo createISCPFileInfoObject(ClientFileTask _fileTask)
        {
            return new ISCPFileInfo()
            {
                FileID = _fileTask.CFTInfo.FileId,
                FileName = _fileTask.CFTInfo.ClientFileName,
                FileStatus = _fileTask.CFTInfo.Status,
                Path = _fileTask.CFTInfo.ClientFileFullName,
                Process = _fileTask.CFTInfo.Progress,
                LastWriteTime = _fileTask.CFTInfo.FileTime,
                AttachFiles = _fileTask.CFTInfo.Attachment,
                FileLength = _fileTask.CFTInfo.FileLength,
                TypeName = _fileTask.CFTInfo.TypeName,
                IsDownload = _fileTask.CFTInfo.IsDownload
            };
        }
    }
}

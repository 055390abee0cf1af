/*
 * Holds one client-side file transfer task and works out the status it should start in. The
 * constructor puts the given FileTaskInfo into a fresh ClientFileTaskInfo. InitStatus then reads
 * the task's direction and progress flags and asks the passed FileTaskManager to check the local
 * file. From that it sets Status to Complete, Ready, Waiting or Error. ResponseBeginClientFileTask
 * pairs such a task with a short return code.
 */
using System;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Entity;
using System.IO;
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
    public class ResponseBeginClientFileTask
    {
        // 开始传输
        public ClientFileTask TaskData;//TaskData           ClientFileTask  TaskData           c# 数据任务
        public short RetCode;
    }

    /// <summary>
    /// 客户端文件任务信息
    /// </summary>
    public class ClientFileTask
    {
        public long LastPosition;
        /// <summary>
        /// Starts at DateTime.MinValue, the earliest representable DateTime, until a caller assigns
        /// it.
        /// </summary>
        public DateTime LastTime = DateTime.MinValue;

        /// <summary>
        /// Each task instance creates its own logger from the factory when it is constructed.
        /// </summary>
        ILog logger = objectFactory.GetInstance().CreateLoggerObject();

        /// <summary>
        /// 文件任务信息
        /// </summary>
        public ClientFileTaskInfo CFTInfo
        {
            get
            {
                return cftInfo;
            }
        }

        /// <summary>
        /// Created eagerly, so CFTInfo is never null and the constructor can set MyFileTask on it
        /// at once.
        /// </summary>
        private ClientFileTaskInfo cftInfo = new ClientFileTaskInfo();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ft">文件任务</param>
        public ClientFileTask(FileTaskInfo ft)
        {
            CFTInfo.MyFileTask = ft;
        }

        /// <summary>
        /// 初始化客户端文件任务
        /// </summary>
        /// <param name="_fileTaskManager"></param>
        public void InitStatus(FileTaskManager _fileTaskManager)
        {
            try
            {
                if (!CFTInfo.IsDownload)
                {
                    try
                    {
                        // An upload with every packet sent and a server status of 0 counts as
                        // complete without any file check. Every other combination goes through
                        // the manager's upload check.
                        if (CFTInfo.IsCompleted && CFTInfo.ServerStatus == 0)
                        {
                            //封包已传输完且文件上传中断，传输完成
                            CFTInfo.Status = FileTaskStatus.Complete;
                        }
                        else
                        {
                            string strErr;

                            // When the check fails, the manager's strErr is logged and the method
                            // returns with Error, so Ready is never set.
                            if (!_fileTaskManager.CheckUploadFile(out strErr, this))
                            {
                                //封包未传输完且不能进行断点续传，传输状态显示异常
                                logger.PublishMsg(LogLevel.ERROR, true, strErr);
                                CFTInfo.Status = FileTaskStatus.Error;
                                logger.PublishMsg(LogLevel.INFO, true, "InitStatus3,停止文件任务传输，文件任务状态:" + CFTInfo.Status);
                                return;
                            }
                            CFTInfo.Status = FileTaskStatus.Ready;
                        }
                    }
                    catch (Exception x)
                    {
                        // Any exception from the upload check is caught here and turned into Error
                        // instead of reaching the caller.
                        logger.PublishMsg(LogLevel.ERROR, true, "初始化文件任务失败，原因：" + x.Message + "，类型：" + x.GetType() + "，位置：" + x.StackTrace);
                        CFTInfo.Status = FileTaskStatus.Error;
                        logger.PublishMsg(LogLevel.INFO, true, "InitStatus2,停止文件任务传输，文件任务状态:" + CFTInfo.Status);
                    }
                }
                else
                {
                    try
                    {
                        // This check runs before the completion test. A failing check only deletes
                        // the file at FilePath, and the status is still chosen below from
                        // IsCompleted and CurrentPosition. An exception from File.Delete lands in
                        // the catch below and sets Error.
                        if (!_fileTaskManager.CheckDownloadFile(this))
                        {
                            //下载时，判断大小是否出错，如果出错则删除已经下载了的文件；下载类型的，如果中途关闭程序并重启，则需要把文件删除重新下载
                            File.Delete(CFTInfo.FilePath);
                        }

                        if (CFTInfo.IsCompleted)
                        {
                            CFTInfo.Status = FileTaskStatus.Complete;
                        }
                        else
                        {
                            // A download that has not started waits for the user unless it is an
                            // auto-download; a partial one resumes. For example, position 0 with
                            // IsAutoDownload false gives Waiting, while position 4096 gives Ready
                            // whatever the flag.
                            if (CFTInfo.CurrentPosition == 0)
                            {
                                if (!CFTInfo.IsAutoDownload)
                                {
                                    //非自动下载文件类型直接显示等待下载
                                    CFTInfo.Status = FileTaskStatus.Waiting;
                                }
                                else
                                {
                                    CFTInfo.Status = FileTaskStatus.Ready;
                                }
                            }
                            else
                            {
                                CFTInfo.Status = FileTaskStatus.Ready;//文件下载中继续下载操作
                            }
                        }

                    }
                    catch (Exception x)
                    {
                        logger.PublishMsg(LogLevel.ERROR, true, "初始化文件任务失败，原因：" + x.Message + "，类型：" + x.GetType() + "，位置：" + x.StackTrace);
                        CFTInfo.Status = FileTaskStatus.Error;
                        logger.PublishMsg(LogLevel.INFO, true, "InitStatus,停止文件任务传输，文件任务状态:" + CFTInfo.Status);
                    }
                }
            }
            catch (Exception)
            {
                // The inner try blocks cover both branches, so this only catches failures from
                // reading IsDownload or from the inner catch blocks' own logging. It leaves Status
                // as it was.
                logger.PublishMsg(LogLevel.ERROR, true, "初始化客户端文件任务失败.");
            }
        }
    }
}

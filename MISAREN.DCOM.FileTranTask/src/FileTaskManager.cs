namespace MISAREN.DCOM.FileTranTask
{
    using MISAREN.DCOM.Common;
    using MISAREN.DCOM.Configuration;
    using MISAREN.DCOM.ControlerInterface;
    using MISAREN.DCOM.DBFile;
    using MISAREN.DCOM.Entity;
    using MISAREN.DCOM.Entity.WanM;
    using MISAREN.DCOM.WanM;
    using MISAREN.Log;
    using MISAREN.OnlineUpdate;
    using MISAREN.Zip;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web.Services.Protocols;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Reached only through GetInstance, which hands out one shared manager. The constructor sets
    /// nothing, so all state comes from the field initializers and from the CtlInterface and
    /// UIInterface setters. CtlInterface must be assigned before a DBF check rejects a file or
    /// before a downloaded AuthList.dat or USERCONFIG.ZIP completes, because those paths call
    /// ctlInterface without testing it for null.
    /// </summary>
    public class FileTaskManager
    {
        /// <summary>
        /// Filled on the first GetInstance call and never replaced afterwards.
        /// </summary>
        private static FileTaskManager instance;
        /// <summary>
        /// Log sink shared with other code through the Logger property; the CtlInterface setter
        /// subscribes the control interface's DisplayMsg to its PublishMsgEvent, so log messages
        /// also reach that interface.
        /// </summary>
        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        // Used for send uploading file
        private CTLInterface ctlInterface;
        /// <summary>
        /// Open stream belonging to the task named by ActiveFileId; DeactiveFileTask closes it and
        /// always sets this field back to null afterwards.
        /// </summary>
        public FileStream ActiveFS = null; 
        /// <summary>
        /// Configuration singleton read for folders, user name, display language, the cached file
        /// type table, the scan interval and the RealDebugInfo switch throughout the class.
        /// </summary>
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();
        /// <summary>
        /// Only exposed through the TypeInfo property; the upload checks in this class read the
        /// type table from config.Get_TypeInfoConfigValue instead of from this field.
        /// </summary>
        private Dictionary<string, FileTypeConfig> typeInfo;	// 文件类型及其参数 DEFAULT@DEFAULT

        /// <summary>
        /// Used by doSendUserConfigToISCP to pack the found configuration files into one
        /// USERCONFIG.ZIP in the auto-upload folder.
        /// </summary>
        private IZip zipper = new ZipLib();

        //保存发送的开始传输文件请求
        private List<ClientFileTask> sentBeginFileTaskReqs = new List<ClientFileTask>();
        //保存已经响应的开始传输文件请求
        private List<ResponseBeginClientFileTask> ackBeginFileTaskReqs = new List<ResponseBeginClientFileTask>();

        public List<ClientFileTask> FinishTargetFile = new List<ClientFileTask>();

        // 文件任务列表
        private ArrayList clientFileTaskList = new ArrayList();

        // 当前选中的文件任务编号，-1为无效值
        public int ActiveFileId = -1;

        /// <summary>
        /// Set to the byte count of the last upload block read by doSendUploadFileData, so it is at
        /// most 16384; nothing in this class resets it to zero.
        /// </summary>
        public int TransferSpeed;
        private int downloadSize;
        /// <summary>
        /// Backing field of IsUploadingUserConfig; it is only read and written through that
        /// property here.
        /// </summary>
        private bool isUploadingUserConfig;

        /// <summary>
        /// Private so that GetInstance stays the only way to obtain a manager.
        /// </summary>
        private FileTaskManager()
        {
        }

        public ILog Logger
        {
            get { return logger; }
        }

        /// <summary>
        /// 用对sentBeginFileTaskReqs进行添加和删除操作之用,
        /// true:add,false:delete
        /// </summary>
        /// <param name="_target"></param>
        /// <param name="_delOrAdd"></param>
        /// <returns></returns>
        private bool updateSentBeginFileTaskReqsBuffer(ClientFileTask _target, bool _delOrAdd)
        {
            // Add appends without looking for an existing entry with the same FileId, which is why
            // SendBeginTranFileDataReq checks hasSentBeginTranFileDataReq first; delete removes
            // only the first entry whose FileId matches and does nothing when none does.
            if (_delOrAdd)//add
            {
                lock (sentBeginFileTaskReqs)
                {
                    sentBeginFileTaskReqs.Add(_target);
                }
            }
            else//delete
            {
                lock (sentBeginFileTaskReqs)
                {                    
                    foreach (ClientFileTask ctf in sentBeginFileTaskReqs)
                    {
                        if (ctf.CFTInfo.FileId == _target.CFTInfo.FileId)
                        {
                            // Leaving the loop right after Remove keeps the foreach valid:
                            // enumerating a List after changing it throws
                            // InvalidOperationException on the next step.
                            sentBeginFileTaskReqs.Remove(ctf);
                            break;
                        }
                    }
                }
            }
            // True in every case, including a delete that found nothing to remove, so callers
            // cannot tell whether an entry was present.
            return true;
        }
        /// <summary>
        /// The getter returns the live list, so outside code that walks or edits it should lock
        /// this same list object; the setter replaces the object that every lock in this class
        /// uses.
        /// </summary>
        public List<ClientFileTask> SentBeginFileTaskReqs
        {
            get { return sentBeginFileTaskReqs; }
            set { sentBeginFileTaskReqs = value; }
        }

        /// <summary>
        /// 找出已响应的开始传输文件请求中fileid与_fileID相等的ResponseBeginClientFileTask
        /// </summary>
        /// <param name="_fileID"></param>
        /// <returns></returns> 
        public ResponseBeginClientFileTask FindResponseBeginClientFileTask(int _fileID)
        {
            // Linear search under the list lock that returns the first acknowledged entry with
            // this FileId, or null, so an unknown FileId and a begin request not yet acknowledged
            // look the same to the caller.
            lock (ackBeginFileTaskReqs)
            {
                foreach (ResponseBeginClientFileTask rbcft in ackBeginFileTaskReqs)
                {
                    if (_fileID == rbcft.TaskData.CFTInfo.FileId)
                    {
                        return rbcft;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 用对AckBeginFileTaskReqs进行添加和删除操作之用,
        /// true:add,false:delete
        /// </summary>
        /// <param name="_target"></param>
        /// <param name="_delOrAdd"></param>
        /// <returns></returns>
        private bool updateAckBeginFileTaskReqsBuffer(ResponseBeginClientFileTask _target, bool _delOrAdd)
        {
            // Deletion matches on TaskData.CFTInfo.FileId, so callers such as SaveDownloadFileData
            // and HandleFileUpldFinishResp can pass a freshly built ResponseBeginClientFileTask
            // wrapping the task; it need not be the object that was stored.
            if (_delOrAdd)//add
            {
                lock (ackBeginFileTaskReqs)
                {
                    ackBeginFileTaskReqs.Add(_target);
                }
            }
            else//delete
            {
                lock (ackBeginFileTaskReqs)
                {
                    foreach (ResponseBeginClientFileTask ctf in ackBeginFileTaskReqs)
                    {
                        if (ctf.TaskData.CFTInfo.FileId == _target.TaskData.CFTInfo.FileId)
                        {
                            ackBeginFileTaskReqs.Remove(ctf);
                            break;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Same live-list exposure as SentBeginFileTaskReqs: readers outside should lock the list
        /// object, and assigning a new list changes what the locks here guard.
        /// </summary>
        public List<ResponseBeginClientFileTask> AckBeginFileTaskReqs
        {
            get { return ackBeginFileTaskReqs; }
            set { ackBeginFileTaskReqs = value; }
        }

        public static FileTaskManager GetInstance()
        {
            // Creates the manager on the first call and returns that same object on every later
            // call.
            if (instance == null)
            {
                instance = new FileTaskManager();
            }
            return instance;
        }

        /// <summary>
        /// 设置控制接口，并将日志消息转发给该接口显示
        /// </summary>
        public CTLInterface CtlInterface
        {
            // Set it once: each assignment subscribes another DisplayMsg handler to the logger's
            // event and none is ever removed, so assigning the same interface twice would deliver
            // every message twice.
            set
            {
                this.ctlInterface = value;
                this.logger.PublishMsgEvent += new PublishMsgDgt(ctlInterface.DisplayMsg);
            }
        }

        /// <summary>
        /// Writes an XML declaration and one empty root element named by _rootNodeName, replacing
        /// any file already at that path. CreateFileDir and saveAttachInfoOfAnnounce call it with
        /// root AttachInfo, the element addAnnounceNodeToXmlFile looks up by tag name.
        /// </summary>
        private void createXmlFile(string _fileName,string _rootNodeName)
        {
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.AppendChild(xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", ""));
            xmlDoc.AppendChild(xmlDoc.CreateElement(_rootNodeName));

            xmlDoc.Save(_fileName);
        }

        /// <summary>
        /// 清理历史文件,设置清理时间
        /// </summary>
        /// <returns>0:成功，-1:失败</returns>
        public int ClearHistoricFile()
        {
            // A StoreFileDateCount of zero or below turns all pruning off. The helpers catch and
            // log their own exceptions, so a failing folder does not stop the next one, and the
            // method returns 0 in every case.
            int dateCount = this.config.StoreFileDateCount;
            if (0 < dateCount)
            {
                // 公告类型历史文件
                this.clearAnnounceHistoricFile(dateCount);

                // 业务文件的历史文件
                this.clearBizHistoriceFile(dateCount);

                // 自动上传文件的历史文件
                this.clearAutoUploadHistoricFile(dateCount);
                
                // 清理IST上传文件的历史文件
                this.clearISTUploadHistoricFile(dateCount);

                // 清除在线更新目录的历史文件
                this.clearOnlineUpdateHistoricFile(dateCount);
            }
            
            return 0;
        }

        /// <summary>
        /// This base folder is pruned as a set of date-named subfolders, the same way as the
        /// business and announce folders, not file by file.
        /// </summary>
        private void clearISTUploadHistoricFile(int _dateCount)
        {
            string targetBaseDir = this.config.ISTUploadFileBaseDir;
            this.clearDateDirHistoricFile(_dateCount, targetBaseDir);
        }

        /// <summary>
        /// The update folder is pruned file by file by last write time; the helper keeps the two
        /// schema files it skips by name.
        /// </summary>
        private void clearOnlineUpdateHistoricFile(int _dateCount)
        {
            string targetDir = this.config.UpdateFileDir;
            this.clearHistoricFilesOfSpecifyDir(_dateCount, targetDir);
        }

        /// <summary>
        /// Auto-upload files, including old .OK, .FAIL and .TX markers and the USERCONFIG.ZIP pack,
        /// are pruned by last write time like any other file in that folder.
        /// </summary>
        private void clearAutoUploadHistoricFile(int _dateCount)
        {
            string _dir = this.config.AutoUploadFileDir;
            this.clearHistoricFilesOfSpecifyDir(_dateCount, _dir);
        }

        /// <summary>
        /// Looks only at files directly inside _dir; subfolders and their contents are left alone.
        /// Age is last write time against now minus _dateCount whole days: with 7, a file written 7
        /// days and one minute ago goes, one written 6 days and 23 hours ago stays. The first
        /// exception, from GetFiles on a missing folder or from a locked file, ends the pass after
        /// one log entry.
        /// </summary>
        private void clearHistoricFilesOfSpecifyDir(int _dateCount, string _dir)
        {
            try
            {
                string[] files = Directory.GetFiles(_dir);

                // 求得日期界限值，即哪天以前的文件为历史文件
                TimeSpan ts = new TimeSpan(_dateCount, 0, 0, 0);
                DateTime dateLimit = DateTime.Now - ts;

                foreach (string filePath in files)
                {
                    // MsgHdr.xsd and common.xsd are kept whatever their age; the name comparison
                    // ignores case and only the file name part is compared.
                    if ((String.Compare(Path.GetFileName(filePath), "MsgHdr.xsd", true) == 0)
                            || (String.Compare(Path.GetFileName(filePath), "common.xsd", true) == 0))
                    {
                        this.logger.PublishMsg(LogLevel.WARN, "跳过删除文件：" + filePath);
                        continue;
                    }
                    if( DateTime.Compare(File.GetLastWriteTime(filePath), dateLimit) < 0)
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.ERROR, "清理" + _dir + "目录下面的历史文件失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
        }

        private void clearBizHistoriceFile(int _dateCount)
        {
            string targetBaseDir = this.config.BizFileBaseDir;
            this.clearDateDirHistoricFile(_dateCount, targetBaseDir);
        }

        private void clearAnnounceHistoricFile(int _dateCount)
        {
            string targetBaseDir = this.config.AnnounceFileBaseDir;
            this.clearDateDirHistoricFile(_dateCount, targetBaseDir);
        }

        /// <summary>
        /// Each subfolder's name is parsed with DateTime.Parse, which follows the current culture's
        /// date formats, and the folder tree is deleted when that date, taken as midnight, lies
        /// before now minus _dateCount days.
        /// </summary>
        private void clearDateDirHistoricFile(int _dateCount, string _baseDir)
        {
            try
            {
                string[] days = Directory.GetDirectories(_baseDir);

                // 求得日期界限值，即哪天以前的文件为历史文件
                TimeSpan ts = new TimeSpan(_dateCount, 0, 0, 0); 
                DateTime dateLimit = DateTime.Now - ts;
                foreach (string day in days)
                {
                    // GetDirectories returns full paths, so the piece after the last backslash is
                    // the bare folder name that gets parsed.
                    string[] tmp = day.Split('\\');
                    DateTime date = new DateTime();
                    try
                    {
                        date = DateTime.Parse(tmp[tmp.Length - 1]);
                    }
                    catch (Exception)
                    {
                        // Folders whose names do not parse as dates are reported at INFO level and
                        // left in place, and the loop carries on with the next folder.
                        this.logger.PublishMsg(LogLevel.INFO, day + "目录为非日期目录，跳过清除历史文件目录.");
                        continue;
                    }
                    // 删除历史(按时间分)目录
                    if (date < dateLimit)
                    {
                        // Because the parsed date is midnight, with _dateCount 7 the folder of
                        // exactly seven days ago is already deleted once today has begun, while
                        // the folder of six days ago waits until tomorrow. The delete is
                        // recursive, and a locked file inside throws outside the inner try, ending
                        // the pass for the folders not yet visited.
                        Directory.Delete(day, true);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.ERROR, "清理DCOM上历史日期目录失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型信息)");
            }
        }

        /// <summary>
        /// 根据文件任务列表计算目录路径后创建目录
        /// </summary>
        public bool CreateFileDir()
        {
            // Folders are made in a fixed order and existing ones are left untouched. The first
            // one that cannot be created logs a FATAL message naming savedDir and returns false,
            // so every folder after it in the sequence is not attempted on this call.
            string savedDir = "";
            try
            {
                // 创建公告(public)路径
                savedDir = this.config.AnnounceFileDir;
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 如果存储公告文件（public）的目录下还没有AttachInfo.dat文件，则创建
                // 用于公告类型的附件信息存储
                string attachInfoFilePath = savedDir + "\\AttachInfo.dat";
                // AttachInfo.dat sits in the announce folder and is created empty only when it is
                // absent, never overwritten here, so attachment entries saved earlier survive a
                // restart.
                try
                {
                    if (false == File.Exists(attachInfoFilePath))
                    {
                        this.createXmlFile(attachInfoFilePath,"AttachInfo");
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + attachInfoFilePath + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 创建DCOM端发送的文件路径，用于UploadLogToISCP
                savedDir = ConfigInfoXML.SendFileDir;
                // SendFileDir is read from the ConfigInfoXML type itself rather than from the
                // config instance; HandleUploadFileTaskReq copies each ready file into this folder
                // before requesting its upload.
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 在线更新文件路径
                savedDir = this.config.UpdateFileDir;
                // The update folder is also what clearOnlineUpdateHistoricFile prunes; with it
                // absent, that pruning would only log a failure from Directory.GetFiles.
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }


                //D_COM日志路径
                savedDir = this.config.LogFileDir;
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 创建业务文件目录
                savedDir = this.config.BizFileDir;
                // BizFileDir is also the folder SaveFileType assigns to newly cached types other
                // than PUB, ATTACH and XZGX.
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 自动上传文件目录
                savedDir = this.config.AutoUploadFileDir;
                // HandleUploadFileTaskReq returns with an error log when this folder is absent, so
                // creating it here is what lets the automatic upload scan run at all.
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 创建主站日载数据文件目录
                savedDir = this.config.ISTUploadFileDir;
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 创建用户配置路径
                savedDir = DCOMSystemBizFlag.ConfigFileDir;
                // This folder holds the files targetConfigFileIsExist looks for when
                // doSendUserConfigToISCP packs the user configuration.
                try
                {
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }

                // 如果是特殊组，则创建其组目录
                Dictionary<string, EtyInstGroupInfo> igDic = this.config.Get_InstGroupInfoConfigValue();
                // Every configured instance group gets its GroupPath folder; an empty dictionary
                // skips this step, and one path that cannot be created stops the method exactly as
                // the fixed folders do.
                foreach (KeyValuePair<string, EtyInstGroupInfo> item in igDic)
                {
                    savedDir = item.Value.GroupPath;
                    try
                    {
                        if (false == Directory.Exists(savedDir))
                        {
                            Directory.CreateDirectory(savedDir);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                        "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                        return false;
                    }
                }

                //生成当日ISTClient使用（生成坐席日载表）的存放目录
                try
                {
                    // ISTDailyData is placed under the folder of the running executable,
                    // Application.StartupPath, instead of under a configured path.
                    savedDir = Application.StartupPath + "\\ISTDailyData";
                    if (false == Directory.Exists(savedDir))
                    {
                        Directory.CreateDirectory(savedDir);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "创建文件目录(" + savedDir + ")失败，请检查配置文件数据是否正确或者网络连接是否正常，" +
                        "原因：" + ex.Message + "，位置:" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions thrown outside the inner blocks, such as while
                // reading a config value or the group dictionary; it logs FATAL but falls through,
                // so the method then returns true.
                this.logger.PublishMsg(LogLevel.FATAL, true, "根据配置文件信息创建文件目录失败，请检查配置文件数据是否正确，原因：" + ex.Message +
                "，位置：" + ex.StackTrace + "，类型：" + ex.GetType().ToString());
            }

            return true;
        }

        /// <summary>
        /// 从主站获取文件类型列表后，保存到本地配置缓存中
        /// </summary>
        public Dictionary<string, FileTypeConfig> TypeInfo
        {
            get { return typeInfo; }
            set { typeInfo = value; }
        }

        /// <summary>
        /// 检查上传文件是否存在，以及修改时间和长度是否与文件任务中记录的相同
        /// </summary>
        /// <param name="Msg">提示信息</param>
        /// <param name="_clientFileTask"></param>
        /// <returns>"true" 文件没有更改过; "false" 文件不存在或改变过, 不应上传</returns>
        public bool CheckUploadFile(out string Msg, ClientFileTask _clientFileTask)
        {       
            //判断文件是否存在
            if (!System.IO.File.Exists(_clientFileTask.CFTInfo.FilePath))
            {
                // A missing file gives false with a message naming its path; in
                // doSendUploadFileData that outcome sends a stop request for the task instead of
                // the next block.
                Msg = string.Format("检查上传文件{0}时发生错误,文件不存在.",_clientFileTask.CFTInfo.FilePath);
                return false;
            }
            // Write time may differ from the recorded FileTime by up to three seconds either way,
            // inclusive, while the length must match to the byte: a file written 2.5 seconds later
            // with the same length passes, the same file with one extra byte fails.
            System.IO.FileInfo fileinfo = new System.IO.FileInfo(_clientFileTask.CFTInfo.FilePath);
            // 修改时间可能会有3秒左右的偏差。anyway，本地时间和DB时间相差3秒内认为是相同文件
            if (Math.Abs((fileinfo.LastWriteTime - _clientFileTask.CFTInfo.FileTime).TotalSeconds) <= 3
                && fileinfo.Length == _clientFileTask.CFTInfo.FileLength)
            {
                Msg = string.Empty;
                return true;
            }
            // The message carries both the local and the recorded time and length, so the log
            // shows which of the two values changed.
            Msg = string.Format("文件{0}已经修改，请确认是否正确并重新上传. [本地时间{1},长度{2},Hub时间{3},长度{4}]",
                _clientFileTask.CFTInfo.FilePath, fileinfo.LastWriteTime, fileinfo.Length, _clientFileTask.CFTInfo.FileTime, _clientFileTask.CFTInfo.FileLength);
            return false;
        }

        /// <summary>
        /// 接收文件时检查已经存在的文件是否相同，如果相同则不需重传。
        /// </summary>
        /// <param name="_clientFileTask"></param>
        /// <returns></returns>
        public bool CheckDownloadFile(ClientFileTask _clientFileTask)
        {
            // The whole comparison is delegated to the task's CFTInfo.CheckDownloadFile; nothing
            // is checked in this class.
            return _clientFileTask.CFTInfo.CheckDownloadFile();
        }

        /// <summary>
        /// 通过索引获取FileTaskList中的任务
        /// </summary>
        /// <param name="index">任务列表索引</param>
        /// <returns></returns>
        public ClientFileTask GetFileTaskByIndex(int index)
        {
            // Indexes outside 0 to Count minus 1, negative ones included, give null instead of
            // throwing.
            lock (this.clientFileTaskList)
            {
                if ((0 <= index) && (index < this.clientFileTaskList.Count))
                {
                    return (ClientFileTask)this.clientFileTaskList[index];
                }
                return null;
            }
        }

        /// <summary>
        /// 通过FileID获取文件任务
        /// </summary>
        /// <param name="FileID">ISCP主站上的文件ID</param>
        /// <returns>ClientFileTask or null</returns>
        public ClientFileTask GetFileTaskByFileId(int FileId)
        {
            // Returns the first task in list order whose FileId matches, or null; FileIds come
            // from the station and are not checked for uniqueness here.
            lock (this.clientFileTaskList)
            {
                for (int i = 0; i < this.clientFileTaskList.Count; i++)
                {
                    ClientFileTask clientFileTask = (ClientFileTask)this.clientFileTaskList[i];
                    if (clientFileTask.CFTInfo.FileId == FileId)
                    {
                        return clientFileTask;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 根据文件路径获取文件任务
        /// </summary>
        /// <param name="FilePath">正在传输的文件目录</param>
        /// <returns>ClientFileTask or null</returns>
        public ClientFileTask GetFileTaskByFilePath(string FilePath)
        {
            // Both full paths are upper-cased before comparing, so case is ignored but different
            // spellings of one location, such as a relative path against an absolute one, do not
            // match.
            lock (this.clientFileTaskList)
            {
                for (int i = 0; i < this.clientFileTaskList.Count; i++)
                {
                    ClientFileTask clientFileTask = (ClientFileTask)this.clientFileTaskList[i];
                    if (clientFileTask.CFTInfo.FilePath.ToUpper() == FilePath.ToUpper())
                    {
                        return clientFileTask;
                    }
                }
                return null;
            }
        }
        
        /// <summary>
        /// 根据文件路径获取文件任务
        /// </summary>
        /// <param name="FilePath">正在传输的文件名</param>
        /// <returns>ClientFileTask or null</returns>
        public ClientFileTask GetFileTaskByFileName(string FilePath)
        {
            // Only the name parts are compared, ignoring case: the task's ClientFileFullName
            // against the name part of the argument, so an argument ending in X.DBF matches a task
            // whose full name ends in x.dbf in any folder.
            lock (this.clientFileTaskList)
            {
                for (int i = 0; i < this.clientFileTaskList.Count; i++)
                {
                    ClientFileTask clientFileTask = (ClientFileTask)this.clientFileTaskList[i];
                    if (Path.GetFileName(clientFileTask.CFTInfo.ClientFileFullName).ToUpper() == Path.GetFileName(FilePath).ToUpper())
                    {
                        return clientFileTask;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 根据文件名获取上传文件任务
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public ClientFileTask GetUploadFileTaskByFileName(string FileName)
        {
            // Download tasks are skipped; CFTInfo.FileName is compared with FileName ignoring
            // case, and the first matching upload task in list order is returned.
            lock (this.clientFileTaskList)
            {
                for (int i = 0; i < this.clientFileTaskList.Count; i++)
                {
                    ClientFileTask clientFileTask = (ClientFileTask)this.clientFileTaskList[i];
                    if (!clientFileTask.CFTInfo.IsDownload && clientFileTask.CFTInfo.FileName.ToUpper() == FileName.ToUpper())
                    {
                        return clientFileTask;
                    }
                }
                return null;
            }
        }
        
        /// <summary>
        /// 清除任务列表中的任务
        /// </summary>
        /// <returns></returns>
        public void ClearFileTask()
        {
            // Removes from the front one at a time so the UI gets OnRemovedOneFileTask for each
            // task in list order while the lock is held. Unlike removeOldSameFileTask it neither
            // closes a task's file nor asks the station to stop a transfer, and the two request
            // lists keep their entries.
            lock (this.clientFileTaskList)
            {
                while (this.clientFileTaskList.Count > 0)
                {
                    ClientFileTask cft = (ClientFileTask)this.clientFileTaskList[0];
                    this.clientFileTaskList.RemoveAt(0);
                    if (this.uiInterface != null)
                    {
                        this.uiInterface.OnRemovedOneFileTask(cft);
                    }
                }
            }
            // ActiveFileId goes back to -1 after the lock is released; ActiveFS is not touched
            // here.
            this.ActiveFileId = -1;
            return;
        }

        /// <summary>
        /// 枚举出传输中的文件任务（有序枚举）
        /// 1、返回系统当前正在传输的文件任务列表。
        /// 2、不足上限时，将按照优先级排列的已创建任务置为传输状态并加入列表
        /// 传输文件任务数为：10
        /// </summary>
        public List<ClientFileTask> TransferingTasks
        {
            get
            {
                // Each read builds a new list, and reading has side effects because it changes
                // task Status values, so even inspecting this property promotes or demotes tasks.
                List<ClientFileTask> transferingTasks = new List<ClientFileTask>();

                // 为了避免频繁的对this.clientFileTaskList进行改变，先对其做一次深层clone
                ArrayList arTmp = new ArrayList();
                lock (this.clientFileTaskList)
                {
                    // The copy is taken under the lock so sorting and scanning work on a snapshot;
                    // the status changes below are made on the objects that
                    // HelpTool.DeepCloneArrayList placed in that copy.
                    arTmp = HelpTool.DeepCloneArrayList(this.clientFileTaskList);
                }

                // 按照文件任务的优先级进行排序
                // 如遇到sender或者receiver为null时，会出现异常，此时记录文件任务信息
                try
                {
                    // A failed sort is logged together with each task's name and priority, and the
                    // unsorted copy is then used as it is, so selection below follows plain list
                    // order.
                    arTmp.Sort(ClientFileTaskComparer.GetComparer());
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.ERROR, "按照优先级给文件任务进行排序时失败，原因：" + ex.Message + "(" + ex.GetType() + "类型异常)");
                    try
                    {
                        this.logger.PublishMsg(LogLevel.INFO, "文件任务信息如下：");
                        // An element that is not a ClientFileTask becomes null through the as cast
                        // and the next line throws; the inner catch reports that and stops
                        // listing.
                        foreach (object i in arTmp)
                        {
                            ClientFileTask ctf = i as ClientFileTask;
                            this.logger.PublishMsg(LogLevel.INFO, "文件名:" + ctf.CFTInfo.ClientFileName + "优先级:" + ctf.CFTInfo.Priority);
                        }
                    }
                    catch (Exception ex1)
                    {
                        this.logger.PublishMsg(LogLevel.ERROR, "枚举文件任务信息失败，原因:" + ex1.Message + "(" + ex1.GetType() + "类型异常)");
                    }
                }

                // 枚举文件任务中的传输中的文件任务
                // 找到当前正在传输的文件任务
                int curTransferingFileCnt = 0;
                // Tasks already in INOUPBEGIN are always returned, even when there are more than
                // ten of them.
                lock (this.clientFileTaskList)
                {
                    foreach (ClientFileTask item in arTmp)
                    {
                        if (FileTaskStatus.INOUPBEGIN == item.CFTInfo.Status)
                        {
                            transferingTasks.Add(item);
                            curTransferingFileCnt++;
                        }
                    }
                }

                // With ten or more already transferring, nothing is promoted or demoted and the
                // list of INOUPBEGIN tasks is returned as found.
                if (curTransferingFileCnt >= 10)
                {
                    return transferingTasks;
                }

                // 设置文件任务的传输状态，并将其加入到正在传输的文件之列
                for (int i = 0; i < arTmp.Count; i++)
                {
                    // Walking the sorted copy, CREATE tasks, and HAULTED ones when
                    // AutoDnldMDTypeFile is on, become INOUPBEGIN until the count reaches ten.
                    // Example: with 7 already transferring and CREATE tasks at positions 2, 4, 5
                    // and 9, positions 2, 4 and 5 are promoted, the count hits 10, and position 9
                    // stays CREATE.
                    if (curTransferingFileCnt < 10)
                    {
                        //对文件任务的状态为已创建类型添加传输状态
                        if ((arTmp[i] as ClientFileTask).CFTInfo.Status == FileTaskStatus.CREATE)
                        {
                            (arTmp[i] as ClientFileTask).CFTInfo.Status = FileTaskStatus.INOUPBEGIN;
                            curTransferingFileCnt++;
                            transferingTasks.Add(arTmp[i] as ClientFileTask);
                        }
                        else if ((FileTaskStatus.HAULTED == (arTmp[i] as ClientFileTask).CFTInfo.Status) && this.config.AutoDnldMDTypeFile)
                        {
                            (arTmp[i] as ClientFileTask).CFTInfo.Status = FileTaskStatus.INOUPBEGIN;
                            curTransferingFileCnt++;
                            transferingTasks.Add(arTmp[i] as ClientFileTask);
                        }
                    } // 找到新的传输文件任务，并将其列入到正在传输的文件中
                    else
                        // 超出传输数量上限的传输中任务恢复为已创建状态
                    {
                        // Once all ten slots are taken, an INOUPBEGIN task met later in priority
                        // order is set back to CREATE, so it yields its slot to the
                        // higher-priority tasks promoted earlier in this walk.
                        if ((arTmp[i] as ClientFileTask).CFTInfo.Status == FileTaskStatus.INOUPBEGIN)
                        {
                            (arTmp[i] as ClientFileTask).CFTInfo.Status = FileTaskStatus.CREATE;
                        }
                    }
                }
                return transferingTasks;
            }
        }

        private XmlNode findSpecialNode(XmlNodeList _nodeList, string _value)
        {
            // Returns the first node whose filename attribute equals _value exactly, case
            // included. Every node must carry that attribute: the Attributes indexer yields null
            // when it is absent, and reading Value then throws.
            XmlNode node = null;
            foreach (XmlNode item in _nodeList)
            {
                if (item.Attributes["filename"].Value == _value)
                {
                    node = item;
                    break;
                }
            }
            return node;
        }

        private XmlNode addAnnounceNodeToXmlFile(XmlDocument _xmlFile, string _fileName, string _attachment)
        {
            // Appends under the first AttachInfo element; the element name annoucne must stay
            // exactly as written, because saveAttachInfoOfAnnounce searches for that same tag
            // name.
            XmlNode root = _xmlFile.GetElementsByTagName("AttachInfo")[0];
            XmlElement node = _xmlFile.CreateElement("annoucne");
            node.SetAttribute("filename", _fileName);
            node.SetAttribute("attachment", _attachment);
            root.AppendChild(node);
            return node;
        }

        /// <summary>
        /// 备份上次（远程升级或者在线更新）的更新文件
        /// </summary>
        /// <param name="_clientFileTask"></param>
        /// <param name="_updateFileBackup"></param>
        /// <param name="_updateFileMarked"></param>
        private void backupLastUpdateFiles(ClientFileTask _clientFileTask, out string _updateFileBackup, out string _updateFileMarked)
        {
            _updateFileBackup = "";
            _updateFileMarked = "";
        }

        /// <summary>
        /// 远程升级或在现更新功能中备份旧文件
        /// </summary>
        /// <param name="_clientFileTask"></param>
        private void backupUpdateFiles(ClientFileTask _clientFileTask)
        {
            // 如果是下载过来的公版目标升级文件或者是新版的在线更新器文件，则将目录中旧的备份
            string fileName = Path.GetFileName(_clientFileTask.CFTInfo.FilePath).Split('.')[0]; // 需要更新的文件名，可能包含时间戳的
            // The downloaded file's name and both pattern names are cut at the first dot before
            // comparing, and the comparison ignores case.
            string fileBackup = "";
            string fileBackupPattern = "";
            string serverFileName = MISAREN.OnlineUpdate.ManageOnlineUpdating.GetIOnlineUpdate().GetTargetUpdateFilePatternName().Split(new char[] { '.' })[0]; // 不包含时间戳的远程升级文件名称
            string serverFileName1 = MISAREN.OnlineUpdate.ManageOnlineUpdating.GetIOnlineUpdate().GetOnlineUpdateFilePatternName().Split(new char[] { '.' })[0]; // 不包含时间戳的在线更新文件名称
            if (string.Compare(fileName, serverFileName, true) == 0)
            {
                fileBackup = serverFileName + ".*.bk";
                fileBackupPattern = serverFileName + "*";
            }
            else if (string.Compare(fileName, serverFileName1, true) == 0)
            {
                fileBackup = serverFileName1 + ".*.bk";
                fileBackupPattern = serverFileName1 + "*";
            }
            // Old backups matching the pattern name followed by .*.bk are deleted first, then
            // every file starting with the pattern name is renamed with .bk appended; the task's
            // own file, compared by full path ignoring case, is skipped in both passes.
            string[] oldBackupFiles = Directory.GetFiles(this.config.UpdateFileDir, fileBackup, SearchOption.TopDirectoryOnly);
            foreach (string i in oldBackupFiles)
            {
                if (string.Compare(i, _clientFileTask.CFTInfo.FilePath, true) != 0)
                {
                    this.logger.PublishMsg(LogLevel.INFO, "删除旧的备份文件" + i);
                    File.Delete(i);
                }
            }
            // This second listing runs after the deletions, so backups removed above are no longer
            // found here.
            string[] oldFiles = Directory.GetFiles(this.config.UpdateFileDir, fileBackupPattern, SearchOption.TopDirectoryOnly);
            foreach (string j in oldFiles)
            {
                if (string.Compare(j, _clientFileTask.CFTInfo.FilePath, true) != 0)
                {
                    this.logger.PublishMsg(LogLevel.INFO, "备份版本更新文件" + j + "到" + j + ".bk");
                    File.Move(j, (j + ".bk"));
                }
            }
        }

        /// <summary>
        /// Records or updates the task's Attachment text under its ClientFileName in the
        /// AttachInfo.dat file of the folder that holds the task's FilePath, all inside the shared
        /// ATTACHINFO_ACCESS_LOCKFLAG lock so that calls through this method never interleave.
        /// </summary>
        private void saveAttachInfoOfAnnounce(ClientFileTask _clientFileTask)
        {
            // 访问AttachInfo.dat时加锁
            lock (DCOMSystemBizFlag.ATTACHINFO_ACCESS_LOCKFLAG)
            {
                // 附加信息文件路径，附加信息文件存储在公告文件后缀名为.dat的文件目录下的AttachInfo.dat文件中
                string attachInfoFilePath = Path.GetDirectoryName(_clientFileTask.CFTInfo.FilePath) + "\\AttachInfo.dat";

                XmlDocument attachInfoXml;

                // 如果没有AttachInfo.dat文件，就创建之；加载文件，如果有错，删除重建
                while (true)
                {
                    // The loop ends only when Load succeeds: an absent file is created empty, and
                    // a file that fails to load is deleted and recreated on the next pass, which
                    // drops all of its entries. If creating or deleting throws, for example on a
                    // locked file, the exception leaves the method; AddFileTask catches the
                    // IOException case.
                    if (false == File.Exists(attachInfoFilePath))
                    {
                        this.createXmlFile(attachInfoFilePath, "AttachInfo");
                    }
                    attachInfoXml = new XmlDocument();
                    try
                    {
                        attachInfoXml.Load(attachInfoFilePath);
                        break;
                    }
                    catch (Exception ex)
                    {
                        this.logger.PublishMsg(LogLevel.INFO, "加载" + attachInfoFilePath + "文件失败，重新加载，原因:" + ex.Message + "(位置:" + ex.StackTrace + ",类型" + ex.GetType().ToString() + ")");
                        File.Delete(attachInfoFilePath);
                    }
                }

                // 查找是否已经有同名节点
                XmlNodeList nodeList = attachInfoXml.GetElementsByTagName("annoucne");
                // With no entries yet a node is appended at once; otherwise an entry with the same
                // file name is updated in place, so each announce file keeps a single node.
                if (0 < nodeList.Count)
                {
                    XmlNode findNode = this.findSpecialNode(nodeList, _clientFileTask.CFTInfo.ClientFileName);
                    if (findNode == null)//not found
                    {
                        this.addAnnounceNodeToXmlFile(attachInfoXml, _clientFileTask.CFTInfo.ClientFileName, _clientFileTask.CFTInfo.Attachment);
                    }
                    else
                    {
                        (findNode as XmlElement).SetAttribute("attachment", _clientFileTask.CFTInfo.Attachment);
                    }
                }
                else //not root node
                {
                    this.addAnnounceNodeToXmlFile(attachInfoXml, _clientFileTask.CFTInfo.ClientFileName, _clientFileTask.CFTInfo.Attachment);
                }
                
                // The whole document is written back on every call, even when the attachment text
                // did not change.
                attachInfoXml.Save(attachInfoFilePath);
            }
        }
        


        /// <summary>
        /// Optional receiver of add and remove notifications; every use in this class tests it for
        /// null first.
        /// </summary>
        private IWorkerEvt uiInterface;
        public IWorkerEvt UIInterface
        {
            set
            {
                this.uiInterface = value;
            }
        }

        /// <summary>
        /// Closes every task's persisted file under the list lock; a failure on one task is logged
        /// as FATAL and the loop continues with the next one, and 0 is returned in every case.
        /// </summary>
        public int CloseFilePersistingOfClientFileTaskList()
        {
            lock (this.clientFileTaskList)
            {
                foreach (ClientFileTask item in this.clientFileTaskList)
                {
                    try
                    {
                        item.CFTInfo.CloseFilePersisting();
                    }
                    catch (Exception ex)
                    {
                        this.logger.PublishMsg(LogLevel.FATAL, "关闭文件句柄并设置文件最后修改时间失败，原因：" + ex.Message + "，类型：" +
                            ex.GetType().ToString() + "，位置：" + ex.StackTrace);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 删除与新来任务同名的现有文件任务
        /// </summary>
        /// <param name="_newFileName"></param>
        /// <param name="_newFileID"></param>
        /// <param name="_newOverWrittenID"></param>
        /// <param name="_queryID"></param>
        /// <returns>true：删除的旧文件任务为开始传输文件任务，false:删除的旧文件任务不是开始传输文件任务</returns>
        private bool removeOldSameFileTask(string _newFileName, int _newFileID, int _newOverWrittenID, string _queryID)
        {
            // Expects clientFileTaskList to be locked by the caller; AddFileTask and
            // RemoveFileTask both hold that lock around the call. With _newOverWrittenID -1 only a
            // name match counts; other values also remove the task whose FileId equals it. Names
            // are compared lower-cased, and both upload and download tasks can match.
            bool doSendEndingFileTaskTx = false;
            // 1) 如果同一文件被强制覆盖，则在D_COM端取消掉被覆盖的文件的传输
            if (-1 == _newOverWrittenID)
            {
                // The index moves on only when nothing was removed, because RemoveAt shifts the
                // following entry into position i.
                for (int i = 0; i < this.clientFileTaskList.Count; )
                {
                    ClientFileTask clientFileTask = (ClientFileTask)this.clientFileTaskList[i];
                    if (clientFileTask.CFTInfo.ClientFileName.ToLower() == _newFileName.ToLower())
                    {
                        // A stop request goes out only for a task whose begin request was sent,
                        // per FileTaskIsTx, and that has neither a stop nor an upload-finish
                        // request pending; the flag is set only when the send worked, and
                        // HandleEndingFileTaskTxResponse clears it again.
                        if (this.FileTaskIsTx(clientFileTask) 
                            && !(bool)clientFileTask.CFTInfo.HasSentFileTaskStopReq 
                            && !(bool)clientFileTask.CFTInfo.HasSentUpldFileOKReq)
                        {
                            lock (clientFileTask.CFTInfo.HasSentFileTaskStopReq)
                            {
                                // The task's own IsDownload value is passed as the direction of
                                // the stop request.
                                if (this.DoSendEndingTranFileDataReq((uint)clientFileTask.CFTInfo.FileId, clientFileTask.CFTInfo.IsDownload, _queryID))
                                {
                                    clientFileTask.CFTInfo.HasSentFileTaskStopReq = true;
                                }
                            }
                            doSendEndingFileTaskTx = true;//添加的文件任务为覆盖即开始传输的文件任务
                        }
                        // 2) 从传输文件任务列表中移除同名文件任务
                        clientFileTask.CFTInfo.CloseFilePersisting();
                        // The task is closed and dropped whether or not a stop request was sent.
                        // The request lists are not touched here; when the stop response arrives,
                        // HandleEndingFileTaskTxResponse removes the FileId from both even though
                        // the task is no longer listed.
                        this.clientFileTaskList.RemoveAt(i);

                        if (this.uiInterface != null)
                        {
                            this.uiInterface.OnRemovedOneFileTask(clientFileTask);
                        }

                        // 3) 记录日志
                        this.logger.PublishMsg(LogLevel.INFO, "移除掉同名文件任务，文件名:" + _newFileName + ",新文件任务ID(FileID):" +
                            _newFileID + ",新文件的覆盖ID(overwrittenID):" + _newOverWrittenID + ",旧文件任务ID(FileID):" +
                            clientFileTask.CFTInfo.FileId + ",旧文件任务状态:" + clientFileTask.CFTInfo.Status);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            else // overwrittenID != -1
            {
                // Same steps as the branch above, but a task also qualifies when its FileId equals
                // _newOverWrittenID, so the overwritten task is removed even if its name differs.
                for (int i = 0; i < this.clientFileTaskList.Count; )
                {
                    ClientFileTask clientFileTask = (ClientFileTask)this.clientFileTaskList[i];
                    if (clientFileTask.CFTInfo.FileId == _newOverWrittenID || clientFileTask.CFTInfo.ClientFileName.ToLower() == _newFileName.ToLower())
                    {
                        if (this.FileTaskIsTx(clientFileTask)
                            && !(bool)clientFileTask.CFTInfo.HasSentFileTaskStopReq
                            && !(bool)clientFileTask.CFTInfo.HasSentUpldFileOKReq)
                        {
                            lock (clientFileTask.CFTInfo.HasSentFileTaskStopReq)
                            {
                                if (this.DoSendEndingTranFileDataReq((uint)clientFileTask.CFTInfo.FileId, clientFileTask.CFTInfo.IsDownload, _queryID))
                                {
                                    clientFileTask.CFTInfo.HasSentFileTaskStopReq = true;
                                } 
                            }
                            doSendEndingFileTaskTx = true;//添加的文件任务为覆盖即开始传输的文件任务
                        }
                        // 2) 从传输文件任务列表中移除同名文件任务
                        clientFileTask.CFTInfo.CloseFilePersisting();
                        this.clientFileTaskList.RemoveAt(i);

                        if (this.uiInterface != null)
                        {
                            this.uiInterface.OnRemovedOneFileTask(clientFileTask);
                        }

                        // 3) 记录日志
                        this.logger.PublishMsg(LogLevel.INFO, "移除掉同名文件任务，文件名:" + _newFileName + ",新文件任务ID(FileID):" +
                            _newFileID + ",新文件的覆盖ID(overwrittenID):" + _newOverWrittenID + ",旧文件任务ID(FileID):" +
                            clientFileTask.CFTInfo.FileId + ",旧文件任务状态:" + clientFileTask.CFTInfo.Status);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            // True when at least one removed task was in transfer; AddFileTask and RemoveFileTask
            // pass it through or ignore it.
            return doSendEndingFileTaskTx;
        }

        /// <summary>
        /// 完成了主动发送的文件请求的文件任务的合并，要求的文件任务的添加
        /// (将主站收到的添加文件任务列表中的文件添加到本地端任务的文件链表中)
        /// </summary>
        /// <param name="filetasks">文件任务列表</param>
        public void AddFileTask(List<FileTaskInfo> filetasks)
        {
            // The whole batch is handled under the list lock, so lookups from other threads wait
            // until every task is added; a null list returns without doing anything.
            lock (this.clientFileTaskList)
            {   
                // 将新的文件任务添加到文件任务链表中
                if (filetasks == null)
                {
                    return;
                }

                for (int i = 0; i < filetasks.Count; i++)
                {
                    try
                    {
                        // For each incoming task, any older task with the same name, or with the
                        // FileId this one overwrites, is removed before the new task is added;
                        // both ids are cast to int.
                        FileTaskInfo fileTask = filetasks[i];
                        // 1、如果同一文件被强制重复上传，需要清理掉旧的文件任务
                        this.removeOldSameFileTask(fileTask.ClientFileName, (int)fileTask.FileID, (int)fileTask.OverWrittenID, DCOMSystemBizFlag.QUERYID_DCOM);

                        // 2、添加ClientFileTask
                        //    文件添加
                        //      (1> 附加信息设置
                        //      (2> 获取FileStatus
                        ClientFileTask clientFileTask = new ClientFileTask(fileTask); // 自动构造附加信息
                        // InitStatus receives this manager and runs while the list lock is held;
                        // Monitor locks can be re-entered by the same thread.
                        clientFileTask.InitStatus(this);

                        //执行此次文件复制的是对方的公告文件
                        if ("PUB" == clientFileTask.CFTInfo.GroupName)
                        {
                            // Announce tasks of group PUB have their attachment text saved to
                            // AttachInfo.dat before they are listed.
                            this.saveAttachInfoOfAnnounce(clientFileTask);
                        }

                        this.logger.PublishMsg(LogLevel.INFO, "文件名:" + fileTask.ClientFileName + ",文件任务ID(FileID):" + fileTask.FileID + ",覆盖ID(overwrittenID):" +
                            fileTask.OverWrittenID + ",文件修改时间:" + fileTask.FileTime + ",文件长度:" + fileTask.FileLength + ",文件传输状态:" +
                            clientFileTask.CFTInfo.Status);
                        // Appended at the end, so GetLastFileId reports the last task of the most
                        // recent batch.
                        this.clientFileTaskList.Add(clientFileTask);

                        // The UI hears about new tasks only while a login is active; removals are
                        // reported by ClearFileTask and removeOldSameFileTask without that
                        // condition.
                        if (this.uiInterface != null && GlobalBuffer.GetInstance().HasRequireLogin)
                        {
                            this.uiInterface.OnAddedOneFileTask(clientFileTask);
                        }
                    }
                    catch (IOException ex)
                    {
                        // Only IOException is caught per task: that task is skipped and not added,
                        // although any older same-name task was already removed. Other exception
                        // types leave the method and abandon the rest of the batch.
                        this.logger.PublishMsg(LogLevel.INFO, "添加文件任务中，保存公告文件的附件信息到文件中时，该文件可能被其他程序或线程占用，本次跳过对该文件的读写，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// 判断指定日期是否为今天
        /// </summary>
        /// <param name="_date"></param>
        /// <returns>YES:今天 NO：非今天</returns>
        private bool isTodayTime(DateTime _date)
        {
            // Only the date part is compared with today, so any time of day today gives true.
            int diffDateCnff = System.DateTime.Compare(_date.Date, System.DateTime.Today);

            // 非今天
            if (diffDateCnff != 0)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// 从文件任务列表中找出发给本用户或公共接收者的业务文件任务（不含公告、附件和更新类文件）
        /// </summary>
        /// <param name="_task"></param>
        /// <returns></returns>
        private List<ClientFileTask> getBizClientFileTaskList(ArrayList _task)
        {
            // Keeps tasks addressed to this user or to PUB whose group is not PUB, ATTACH or XZGX;
            // every comparison is exact and case-sensitive.
            List<ClientFileTask> bizTasks = new List<ClientFileTask>();
            // The foreach casts every element to ClientFileTask, so the ArrayList must hold
            // nothing else.
            foreach (ClientFileTask item in _task)
            {
                if (item.CFTInfo.Receiver == this.config.UserName || item.CFTInfo.Receiver == "PUB")
                {
                    if ("PUB" != item.CFTInfo.GroupName && "ATTACH" != item.CFTInfo.GroupName && "XZGX" != item.CFTInfo.GroupName)
                    {
                        bizTasks.Add(item);
                    }
                }
            }
            return bizTasks;
        }

        /// <summary>
        /// 根据文件任务列表生成ISCPFileInfo列表
        /// 对历史日期的文件，查找带日期戳的同名文件任务或本地文件来确定其状态
        /// </summary>
        /// <param name="_clientFileTaskList"></param>
        /// <param name="_markFileStatusInfo">是否为今天的文件任务</param>
        /// <param name="_date"></param>
        /// <returns></returns>
        private Dictionary<string, ISCPFileInfo> generateISCPFileInfoList(List<ClientFileTask> _clientFileTaskList, bool _markFileStatusInfo, DateTime _date)
        {
            // The result is keyed by ClientFileName, so two tasks with the same name collapse into
            // one entry and the later one wins. For today's list each entry is simply the
            // factory's snapshot of the task.
            lock (this.clientFileTaskList)
            {
                Dictionary<string, ISCPFileInfo> fileInfos = new Dictionary<string, ISCPFileInfo>();
                string fileName = "";
                string fileDir = "";
                string datedFilePath = "";
                foreach (ClientFileTask item in _clientFileTaskList)
                {
                    fileInfos[item.CFTInfo.ClientFileName] = objectFactory.GetInstance().createISCPFileInfoObject(item);
                    // For a past date the entry is replaced by the info of a live task whose name
                    // carries that day's stamp, or else its status is taken from the stamped local
                    // file.
                    if (!_markFileStatusInfo)
                    {
                        // 查找文件任务列表中带日期戳的同名文件任务
                        string clientFileName = item.CFTInfo.ClientFileName;
                        // baseName is the text before the first dot and the stamp is placed right
                        // after it: ABC.DBF becomes ABC, then the day as yyyyMMdd, then .DBF. The
                        // local-file path below cuts at the last dot instead, so a name such as
                        // A.B.DBF gives two different stamped forms.
                        string baseName = clientFileName.Split('.')[0];
                        string datedFileName = baseName + _date.Date.ToString("yyyyMMdd") + clientFileName.Substring(baseName.Length, clientFileName.Length - baseName.Length);
                        // Searched case-insensitively in the live task list, which the lock above
                        // protects during the search.
                        ClientFileTask datedTask = this.findClientFileTaskByFileName(this.clientFileTaskList, datedFileName);
                        if (datedTask != null)
                        {
                            fileInfos[item.CFTInfo.ClientFileName] = objectFactory.GetInstance().createISCPFileInfoObject(datedTask);
                            // FileName is set back to the unstamped name so the caller still sees
                            // the file it asked about.
                            fileInfos[item.CFTInfo.ClientFileName].FileName = item.CFTInfo.FileName;
                        }
                        else
                        {
                            // 检查本地带日期戳的文件是否有效
                            fileName = item.CFTInfo.ClientFileName;
                            fileDir = Path.GetDirectoryName(item.CFTInfo.ClientFileFullName);
                            // A name without a dot gets the stamp appended at its end.
                            int dotIndex = fileName.LastIndexOf(".");
                            if (-1 == dotIndex)
                            {
                                datedFilePath = fileDir + "\\" + fileName + _date.Date.ToString("yyyyMMdd");
                            }
                            else
                            {
                                datedFilePath = fileDir + "\\" + fileName.Substring(0, dotIndex) + _date.Date.ToString("yyyyMMdd") + fileName.Substring(dotIndex);
                            }
                            // Constructing FileInfo on an absent file does not throw, and
                            // LastWriteTime then reports a default value; File.Exists in the next
                            // test rules that case out before Length is read.
                            FileInfo datedFileInfo = new FileInfo(datedFilePath);
                            TimeSpan ts = datedFileInfo.LastWriteTime - item.CFTInfo.FileTime;
                            // The stamped file counts as complete when it exists, its write time
                            // is within three seconds of FileTime and it is no longer than
                            // FileLength: written one second apart with 9000 of 10000 bytes
                            // passes.
                            if (File.Exists(datedFilePath) && Math.Abs(ts.TotalSeconds) <= 3 && datedFileInfo.Length <= item.CFTInfo.FileLength)
                            {
                                fileInfos[item.CFTInfo.ClientFileName].FileStatus = FileTaskStatus.COMPLETE;
                                fileInfos[item.CFTInfo.ClientFileName].Process = 100;
                                fileInfos[item.CFTInfo.ClientFileName].Path = datedFilePath;
                            }
                            else
                            {
                                // Otherwise the stamped file is deleted, which does nothing when
                                // it is absent, and the entry is reported as HAULTED at 0 percent.
                                File.Delete(datedFilePath);
                                fileInfos[item.CFTInfo.ClientFileName].FileStatus = FileTaskStatus.HAULTED;
                                fileInfos[item.CFTInfo.ClientFileName].Process = 0;
                            }
                        }
                    }
                }
                return fileInfos;
            }
        }
        
        /// <summary>
        /// 获取业务文件列表（public, local computer）
        /// </summary>
        /// <param name="_date"></param>
        /// <param name="_fileInfo"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            // 获取指定日期的文件任务列表
            bool isToday = this.isTodayTime(_date);// 是否为今天
            // Today's tasks come from the live list under its lock; any other date asks the
            // station for that day's task list through getHistoricBizFileTask.
            List<ClientFileTask> bizFiles = new List<ClientFileTask>();
            if (isToday)
            {
                lock (clientFileTaskList)
                {
                    bizFiles = this.getBizClientFileTaskList(this.clientFileTaskList);
                }
            }
            else
            {
                ArrayList historyFileTaskList = this.getHistoricBizFileTask(_date);
                bizFiles = this.getBizClientFileTaskList(historyFileTaskList);
            }

            // 搜集关于文件任务列表的ISCPFileInfo
            // 检查文件状态，如文件已下载或者已经发送标记为文件'COMPLETE',否则为未完成传输状态
            _fileInfo = this.generateISCPFileInfoList(bizFiles, isToday, _date);
            
            // Returns 0 in every case; a failed history query shows up as an empty dictionary
            // rather than as an error code.
            return 0;
        }

        /// <summary>
        /// 从本地获取历史上传或下载的文件任务
        /// </summary>
        /// <param name="_date"></param>
        /// <returns></returns>
        private ArrayList getHistoricBizFileTask(DateTime _date)
        {
            // 获取指定日期的文件任务列表
            ArrayList historyFileTaskList = new ArrayList();
            // The day goes out as eight digits, year, month and day zero-padded.
            string date = String.Format("{0:0000}{1:00}{2:00}",_date.Year,_date.Month,_date.Day);
            List<FileTaskInfo> fileTasks = new List<FileTaskInfo>();
            try
            {
                // 从ISCP主站服务器上获取XX日的历史文件任务列表
                fileTasks = this.getFileTaskFromISCP(date);
            }
            catch (SoapException ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "getFileTasks", ex.Message);
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }
            catch (WebException ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "getFileTasks", ex.Message);
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }
            catch (InvalidOperationException ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "getFileTasks", ex.Message);
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }

            // 将文件任务列表封装成为ArrayList形式
            if (null != fileTasks)
            {
                // 用类型FileTaskInfo对象作为参数创建ClientFileTask类型对象
                foreach (FileTaskInfo i in fileTasks)
                {
                    // Each FileTaskInfo is wrapped in a new ClientFileTask that is not added to
                    // the live list and gets no InitStatus call; a null list from the station is
                    // skipped.
                    ClientFileTask clientFileTask = new ClientFileTask(i); // 自动构造附加信息
                    historyFileTaskList.Add(clientFileTask);
                }
            }
            return historyFileTaskList;
        }

        /// <summary>
        /// 从ISCP主站获取历史日期yyyymmdd指定日期的文件任务，包括上传和下载的
        /// </summary>
        /// <param name="yyyymmdd">日期，格式 yyyymmdd</param>
        /// <returns>文件清单</returns>
        private List<FileTaskInfo> getFileTaskFromISCP(string yyyymmdd)
        {
            // Starts with an empty list, which is what the caller gets when the send fails, the
            // station returns a non-zero RetCode or any exception is caught.
            List<FileTaskInfo> filetasks = new List<FileTaskInfo>();
            try
            {
                // QUERYID_IST tags the request so the matching ACK_FILETASK_HISTORY reply can be
                // picked out of TempBuffer by the same id.
                string queryID = DCOMSystemBizFlag.QUERYID_IST;

                //向WanM发送消息
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktFileTaskHistoryQuery>(WanMProtocolEngine.CreatePktFileTaskHistoryQuery(yyyymmdd, queryID));
                if (!WanMCommProxy.GetInstance().SendMsg(sendMessage))
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站服务器发送历时文件任务查询请求字节数据时,向WanM中间件发送消息数据时失败");
                    return filetasks; //如果没有消息发送给WanM,则终止查询过程,返回空列表
                }

                //记录日志
                logger.PublishMsg(LogLevel.INFO, true, "向ISCP主站服务器发送查询历时文件任务请求成功");

                //2从ISCP主站框架获取查询响应
                PktAckFileTaskHistoryQuery ackAFTHQ = (PktAckFileTaskHistoryQuery)TempBuffer.GetInstance().GetAckPktFromAckPktListBuffer(queryID, TempBuffer.PacketType.ACK_FILETASK_HISTORY);
                // The reply is taken from TempBuffer by query id and packet type; its RetCode
                // decides between returning its FileTasks and logging the station's message.
                logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站服务器查询历时文件任务响应");

                if (ackAFTHQ.RetCode == 0)
                {
                    filetasks =  ackAFTHQ.FileTasks;
                }
                else
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "从ISCP主站获取指定历史日期的文件任务列表时失败，原因:" + WSMsgList.GetMsg(ackAFTHQ.RetCode));
                }
                TempBuffer.GetInstance().UpdateAFTHQList(ackAFTHQ, false);
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "从ISCP主站获取指定历史日期的文件任务列表时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
            return filetasks;
        }

        /// <summary>
        /// 对于超过FileID指定的传输期限的文件，从中心节点的日历史目录中下载到指定目录
        /// </summary>
        /// <param name="_date"></param>
        /// <param name="_fileFullName"></param>
        /// <param name="_fileID"></param>
        /// <returns>YES:已经下载此文件,或者已经在下载列表中 NO:下载失败</returns>
        private bool DoDownloadOutdatedFile(DateTime _date, string _fileFullName, int _fileID)
        {
            //在文件列表中已经存在该文件的下载任务,直接返回
            if ((null != _fileFullName) && (null != this.GetFileTaskByFilePath(_fileFullName)))
            {
                // A path already held by a listed task counts as success without contacting the
                // station; a null path skips that check.
                return true;
            }

            bool retSucc = false;
            string yyyymmdd = String.Format("{0:0000}{1:00}{2:00}", _date.Year, _date.Month, _date.Day);
            try
            {
                // 从ISCP主站服务器上下载对应日期的指定ID的文件
                retSucc = this.downloadOutdatedFileFromIscp(_date, _fileFullName, _fileID);
            }
            catch (SoapException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                this.logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "downloadRequest", ex.Message);
            }
            catch (WebException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                this.logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "downloadRequest", ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                this.logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "downloadRequest", ex.Message);
            }
            return retSucc;
        }
        /// <summary>
        /// Sends a history-file request for the given day and FileID and reports only whether the
        /// station accepted it; true does not mean the file has arrived, and no task is created
        /// here.
        /// </summary>
        private bool downloadOutdatedFileFromIscp(DateTime _date, string _fileFullName, int _fileID)
        {
            bool retSucc = false;
            try
            {
                string queryID = DCOMSystemBizFlag.QUERYID_IST;

                //向WanM发送消息
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktReqHisFile>(WanMProtocolEngine.CreatePktReqHisFile(String.Format("{0:0000}{1:00}{2:00}", _date.Year, _date.Month, _date.Day), _fileID, queryID));
                if (!WanMCommProxy.GetInstance().SendMsg(sendMessage))
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送请求下载历史文件请求时,向WanM中间件发送消息数据时失败");
                    return false; //如果没有消息发送给WanM,则终止下载的过程
                }

                //记录日志
                logger.PublishMsg(LogLevel.INFO, true, "向ISCP主站发送下载历史文件请求成功");

                //2从ISCP主站框架获取下载文件响应
                PktAckReqHisFile ackRHF = (PktAckReqHisFile)TempBuffer.GetInstance().GetAckPktFromAckPktListBuffer(queryID, TempBuffer.PacketType.ACK_REQ_HISTORYFILE);
                logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站下载历史文件响应");

                //3将文件响应返回
                if (ackRHF.RetCode == 0)
                {
                    retSucc = true;
                }
                else
                {
                    retSucc = false;
                    this.logger.PublishMsg(LogLevel.FATAL, true, "从ISCP主站上下载历史日期文件失败，原因:" + WSMsgList.GetMsg(ackRHF.RetCode));
                }
                TempBuffer.GetInstance().UpdateARHFList(ackRHF, false);
            }
            catch (Exception ex)
            {
                retSucc = false;
                this.logger.PublishMsg(LogLevel.FATAL, true, "从ISCP主站上下载历史日期文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }

            return retSucc;
        }

        /// <summary>
        /// 从ISCP主站下载配置文件USERCONFIG.zip
        /// </summary>
        /// <returns></returns>
        private bool downloadConfigFileFromIscp()
        {
            // Same request-and-reply pattern as the history download, with reply type ARC_FILE;
            // true means the station accepted the request. Completion of a downloaded
            // USERCONFIG.ZIP is signalled separately, in SaveDownloadFileData.
            bool retSucc = false;
            try
            {
                string queryID = DCOMSystemBizFlag.QUERYID_IST;

                //向WanM发送消息
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktReqCfgFile>(WanMProtocolEngine.CreatePktReqCfgFile(queryID));
                if (!WanMCommProxy.GetInstance().SendMsg(sendMessage))
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送请求下载配置文件请求时,向WanM中间件发送消息数据时失败");
                    return false; //如果没有消息发送给WanM,则终止下载的过程
                }

                //记录日志
                logger.PublishMsg(LogLevel.INFO, true, "向ISCP主站发送下载配置文件请求成功");

                //2从ISCP主站框架获取下载文件响应
                PktAckReqCfgFile ackRCfgF = (PktAckReqCfgFile)TempBuffer.GetInstance().GetAckPktFromAckPktListBuffer(queryID, TempBuffer.PacketType.ARC_FILE);
                logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站下载配置文件响应");

                //3将文件响应返回
                if (ackRCfgF.RetCode == 0)
                {
                    retSucc = true;
                }
                else
                {
                    retSucc = false;
                    string msg = "";
                    msg = WSMsgList.GetMsg(ackRCfgF.RetCode);
                    // The not-found case is recognised by exact equality with the message text
                    // from WSMsgList and gets a hint to upload first; a change to that text there
                    // turns the hint off.
                    if (msg == "主站文件不存在！")
                    {
                        this.logger.PublishMsg(LogLevel.FATAL, true, "从ISCP主站上下载配置文件失败，原因:" + msg + "请先上传配置文件再点击下载！");
                    }
                    else
                    {
                        this.logger.PublishMsg(LogLevel.FATAL, true, "从ISCP主站上下载配置文件失败，原因:" + msg);
                    }
                }
                TempBuffer.GetInstance().UpdateARConfigList(ackRCfgF, false);
            }
            catch (Exception ex)
            {
                retSucc = false;
                this.logger.PublishMsg(LogLevel.FATAL, true, "从ISCP主站上下载配置文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }

            return retSucc;
        }
   
        /// <summary>
        /// 人工请求下载异常状态的文件
        /// </summary>
        /// <param name="_fileTask"></param>
        private void manualDownloadFile(ClientFileTask _fileTask)
        {
            try
            {
                // A null task is ignored.
                if (_fileTask == null)
                {
                    return;
                }
                // HAULTED and FAIL return to CREATE so the next TransferingTasks read can promote
                // them. A COMPLETE download has its local file deleted and returns to CREATE; a
                // COMPLETE upload instead sends a new create-upload request. Tasks in any other
                // status are left alone.
                switch (_fileTask.CFTInfo.Status)
                {
                    case FileTaskStatus.HAULTED:
                    case FileTaskStatus.FAIL:
                        //对于文件状态为被停传或传输失败的文件，则直接置其状态为已创建文件，等待自动重新传输
                        _fileTask.CFTInfo.Status = FileTaskStatus.CREATE;

                        break;
                    case FileTaskStatus.COMPLETE:
                        //对于下载文件，先删除客户端文件，再请求下载；对于上传文件，则重新发送上传建立文件请求
                        if (_fileTask.CFTInfo.IsDownload)
                        {
                            System.IO.File.Delete(_fileTask.CFTInfo.FilePath);
                            _fileTask.CFTInfo.Status = FileTaskStatus.CREATE;
                        }
                        else
                        {
                            // HasSentCreateFileTaskReq stops a second request while one is
                            // pending; ResponseUploadFileReq clears it when the station answers.
                            if (false == _fileTask.CFTInfo.HasSentCreateFileTaskReq)
                            {
                                StringBuilder strbErrMessage = new StringBuilder();
                                string queryID = DCOMSystemBizFlag.QUERYID_DCOM;
                                // The task's own group and type are passed, so no DEFAULT pattern
                                // matching happens, and the empty ready-file name ties no .RDY
                                // marker to the request.
                                if (false != this.DoStartSendFileReq(_fileTask.CFTInfo.FilePath, _fileTask.CFTInfo.GroupName, _fileTask.CFTInfo.TypeName, "" /* not file ready */, queryID, ref strbErrMessage))
                                {
                                    _fileTask.CFTInfo.HasSentCreateFileTaskReq = true;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "手动下载文件任务失败，原因:" + ex.Message + "，位置:" + ex.StackTrace +
                    "(" + ex.GetType().ToString() + "类型异常)");
            }
        }
       
        /// <summary>
        /// 对当前文件状态信息进行快照
        /// </summary>
        /// <param name="_fileStatusInfos"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            // Keyed by FileId, so if two tasks share an id the later one in the list replaces the
            // earlier; the snapshot objects are built by the factory while the list lock is held.
            lock (this.clientFileTaskList)
            {
                _fileStatusInfos = new Dictionary<int, ISCPFileInfo>();
                foreach (ClientFileTask ctfk in this.clientFileTaskList)
                {
                    _fileStatusInfos[ctfk.CFTInfo.FileId] = objectFactory.GetInstance().createISCPFileInfoObject(ctfk);
                }
                return 0;
            }
        }

        /// <summary>
        /// 对指定FileID的文件进行人工下载处理
        /// </summary>
        /// <param name="_fileID"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
        {
            // The lookup runs under the lock, but manualDownloadFile then runs without it; an
            // unknown FileId is ignored and 0 is returned either way.
            ClientFileTask clientFileTask = null;
            // 通过FileID在文件任务列表中查找该项文件任务 
            lock (this.clientFileTaskList)
            {
                foreach (ClientFileTask item in this.clientFileTaskList)
                {
                    if (_fileID == item.CFTInfo.FileId)
                    {
                        clientFileTask = item;
                        break;
                    }
                }
            }
            // 人工请求文件下载
            if (null != clientFileTask)
            {
                this.manualDownloadFile(clientFileTask);
            }
            return 0;
        }

        public bool DownloadOutdatedFile(DateTime t, string FileFullName, int FileId)
        {
            return this.DoDownloadOutdatedFile(t, FileFullName, FileId);
        }

        /// <summary>
        /// 从主站服务器下载配置文件
        /// </summary>
        /// <returns></returns>
        public bool DownloadConfigFile()
        {
            return this.downloadConfigFileFromIscp();
        }

        public bool IsDownload(int FileId)
        {
            // An unknown FileId reads as not a download.
            ClientFileTask task = this.GetFileTaskByFileId(FileId);
            if (task == null)
            {
                return false;
            }
            return task.CFTInfo.IsDownload;
        }

        /// <summary>
        /// 获取文件任务传输的百分比
        /// </summary>
        /// <param name="FileId"></param>
        /// <returns></returns>
        public int GetFileTransPercent(int FileId)
        {
            //返回文件任务的传输百分比
            int Pos = 0;
            // An unknown FileId gives 0 and a zero-length file gives 100, which also keeps both
            // divisions below from dividing by zero.
            ClientFileTask Task = this.GetFileTaskByFileId(FileId);
            if (Task == null)
            {
                return Pos;
            }

            if (0 == Task.CFTInfo.FileLength)
            {
                Pos = 100;
                return Pos;
            }

            // For downloads progress is CurrentPosition over FileLength: 40960 of 163840 bytes
            // gives 4096000 / 163840 = 25. An exception there is logged at WARN and leaves 0.
            if (this.IsDownload(FileId))
            {
                try
                {
                    Pos = (int)((Task.CFTInfo.CurrentPosition * 100) / (Task.CFTInfo.FileLength));
                }
                catch (Exception ex)
                {
                    this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                }
            }
            else
            {
                // For uploads the count is HubFileLen, the bytes doSendUploadFileData has sent,
                // used only while the local write time is strictly within three seconds of
                // FileTime; a changed or absent file reads as 0 percent.
                System.IO.FileInfo finfo = new System.IO.FileInfo(Task.CFTInfo.FilePath);
                TimeSpan ts = finfo.LastWriteTime - Task.CFTInfo.FileTime;

                if (Math.Abs(ts.TotalSeconds) < 3)
                {
                    Pos = (int)((Task.CFTInfo.HubFileLen * 100) / Task.CFTInfo.FileLength);
                }
                else
                {
                    Pos = 0;
                }
            }
            return Pos;
        }

        /// <summary>
        /// 关闭当前选中的文件任务的文件输出流，重置当前选中的文件任务的编号为无效值
        /// </summary>
        public void DeactiveFileTask()
        {
            ClientFileTask clientFileTask = null;
            // Two outcomes. When the active task exists, a stream is open and the task's Receiver
            // is this user, the stream is closed and the file's write time set to FileTime while
            // ActiveFileId is kept. Otherwise ActiveFileId becomes -1 and any open stream is
            // closed. Errors while closing are ignored, and ActiveFS is cleared either way.
            if (this.ActiveFileId != -1)
            {
                clientFileTask = this.GetFileTaskByFileId(this.ActiveFileId);
            }
            if (null != clientFileTask && null != this.ActiveFS
                && null != ConfigInfoXML.GetInstance() && clientFileTask.CFTInfo.Receiver == ConfigInfoXML.GetInstance().UserName)
            {
                try
                {
                    this.ActiveFS.Close();
                    File.SetLastWriteTime(clientFileTask.CFTInfo.FilePath, clientFileTask.CFTInfo.FileTime);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                this.ActiveFileId = -1;
                if (null != this.ActiveFS)
                {
                    try
                    {
                        this.ActiveFS.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            this.ActiveFS = null;
        }

        public int FileTaskNum
        {
            get
            {
                lock (this.clientFileTaskList)
                {
                    return this.clientFileTaskList.Count;
                }
            }
        }

        /// <summary>
        /// 获取文件任务中的最新文件的FileId
        /// </summary>
        /// <returns></returns>
        public int GetLastFileId()
        {
            lock (this.clientFileTaskList)
            {
                // An empty list gives -1, the same value ActiveFileId uses for no selection;
                // otherwise the FileId of the task appended last.
                if (0 == this.clientFileTaskList.Count)
                {
                    return -1;
                }
                return ((ClientFileTask)this.clientFileTaskList[this.clientFileTaskList.Count - 1]).CFTInfo.FileId;
            }
        }

        /// <summary>
        /// 返回文件长度
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        private int GetFileLen(string FilePath)
        {
            int fileLen;
            try
            {
                System.IO.FileInfo fInfo = new System.IO.FileInfo(FilePath);
                fileLen = (int)fInfo.Length;
            }
            catch
            {
                // 文件不存在，返回长度为0
                return 0;
            }
            return fileLen;
        }

        public void HandleCreateUploadFileTaskReq(RealPublicMessageDgt _realPubMsg, ref string RunningPosition)
        {
            // Throttles the folder scan: HandleUploadFileTaskReq runs only when at least
            // SCAN_FILE_INTERVAL milliseconds separate now from GlobalBuffer's last stamp. With
            // 5000 and a stamp 3200 ms old nothing happens; at 5100 ms the stamp moves to now and
            // the scan runs. Math.Abs makes a stamp lying in the future count the same way.
            ConfigInfoXML config = this.config;

            try
            {
                DateTime now = System.DateTime.Now;
                if (Math.Abs((now - GlobalBuffer.GetInstance().LastTimeFileTask).TotalMilliseconds) >= ConfigInfoXML.GetInstance().SCAN_FILE_INTERVAL)
                {
                    // The stamp moves before scanning, so a scan that throws still waits a full
                    // interval before the next attempt.
                    GlobalBuffer.GetInstance().ChangeLastTimeFileTask(now);
                    GetInstance().HandleUploadFileTaskReq(_realPubMsg, ref RunningPosition);
                }
            }
            catch (SoapException ex)
            {
                logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.EXCEPTION), "HandleFile", ex.Message);
                logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }
            catch (WebException ex)
            {
                logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.EXCEPTION), "HandleFile", ex.Message);
                logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }
            catch (InvalidOperationException ex)
            {
                logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.EXCEPTION), "HandleFile", ex.Message);
                logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }
            catch (ISCPException ex)
            {
                // Every failure is logged twice, as a display message in the configured language
                // and as a WARN entry with the stack trace, and none is rethrown; ISCPException
                // shows its ErrMessage instead of Message.
                logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.NORMALERROR), "HandleFile", ex.ErrMessage);
                logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.NORMALERROR), "HandleFile", ex.Message);
                logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 保存文件类型到本地缓存
        /// </summary>
        /// <param name="FileTypes"></param>
        /// <returns></returns>
        public bool SaveFileType(FileTypeA[] FileTypes)
        {
            // Null input leaves the cached type table as it is and counts as success.
            if (null == FileTypes)
            {
                return true;
            }

            // Works on the dictionary taken from config and stores it back with
            // Set_TypeInfoConfigValue at the end. Entries already present are updated in place and
            // keep local settings such as AutoUpload, OKFilePath and FileDir.
            Dictionary<string, FileTypeConfig> fileTypes = config.Get_TypeInfoConfigValue();

            foreach (FileTypeA fileType in FileTypes) //将下载的文件类型及其参数缓存到本地数据结构中
            {
                try
                {
                    // The key is type@group, the same form DoStartSendFileReq builds for its
                    // lookup and splits when resolving DEFAULT.
                    string typeKeyValue = fileType.typeName + "@" + fileType.groupName;
                    if (fileTypes.ContainsKey(typeKeyValue))            // 将文件类型加入文件向量
                    {
                        FileTypeConfig cache = fileTypes[typeKeyValue];
                        cache.FileName = fileType.fileNamePattern;

                        // Deadline is the number after the last # in deadLine, or the whole string
                        // when it holds none: #153000 gives 153000, read later as 15:30:00.
                        // Non-numeric text makes Convert.ToInt32 throw, the catch below logs it,
                        // and that type is skipped.
                        string[] deadline = fileType.deadLine.Split('#');
                        cache.Deadline = System.Convert.ToInt32(deadline[deadline.Length - 1]);

                        cache.CheckField = fileType.checkRules;
                        cache.Enabled = true;
                        cache.IsUpload = ((fileType.isUpDown == "U") ? true : false);
                        cache.FileStructStr = fileType.fileStructure;
                        cache.priority = fileType.priority;
                    }
                    else
                    {
                        FileTypeConfig cache = new FileTypeConfig();
                        cache.AutoUpload = false;
                        cache.OKFilePath = "";
                        cache.FileName = fileType.fileNamePattern;

                        string[] deadline = fileType.deadLine.Split('#');
                        cache.Deadline = System.Convert.ToInt32(deadline[deadline.Length - 1]);

                        cache.CheckField = fileType.checkRules;
                        cache.Enabled = true;

                        // New types get a folder by type name: PUB and ATTACH use the announce
                        // folder, XZGX the update folder and every other type the business folder.
                        if (fileType.typeName == "PUB" || fileType.typeName == "ATTACH")
                        {
                            cache.FileDir = config.AnnounceFileDir;
                        }
                        else if (fileType.typeName == "XZGX")
                        {
                            cache.FileDir = config.UpdateFileDir;
                        }
                        else
                        {
                            cache.FileDir = config.BizFileDir;
                        }
                        cache.priority = fileType.priority;
                        try
                        {
                            if (false == Directory.Exists(cache.FileDir))
                            {
                                Directory.CreateDirectory(cache.FileDir);
                            }
                        }
                        catch (Exception ex)
                        {
                            this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                            this.logger.PublishMsg(LogLevel.FATAL, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.LISTFILETYPEERROR2), cache.FileDir, ex.Message);
                            // A folder that cannot be created returns false at once, before the
                            // enabling pass and before anything is stored back to config, so the
                            // types already processed in this call are not saved.
                            return false;
                        }
                        cache.IsUpload = ((fileType.isUpDown == "U") ? true : false);
                        cache.FileStructStr = fileType.fileStructure;
                        // The new type is added only after its folder exists.
                        fileTypes.Add(typeKeyValue, cache);
                    }
                }
                catch (Exception ex)
                {
                    // Any other per-type error is logged and the loop continues with the next type
                    // from the station.
                    this.logger.PublishMsg(LogLevel.FATAL, true, "将主站服务器的文件类型列表信息保存到本地配置缓存中失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                }
            }
            // 主站未下发的文件类型置为不可用
            IDictionaryEnumerator myEnum=fileTypes.GetEnumerator();
            // Every cached type, old or new, is then enabled only if the station's list names its
            // exact type and group; keys without exactly one @ are disabled. Example: cached A@G1
            // and B@G1 with the station sending only A for G1 leaves B disabled but keeps its
            // settings.
            while(myEnum.MoveNext())
            {
                string key = (string)myEnum.Key;
                FileTypeConfig cache = (FileTypeConfig)myEnum.Value;
                string[] keyNames = key.Split('@');
                bool Flag = false;
                if ((keyNames != null)&&(keyNames.Length==2))
                {
                    foreach (FileTypeA fileType in FileTypes)
                    {
                        if(keyNames[0]==fileType.typeName&&keyNames[1]==fileType.groupName)
                        {
                            Flag=true;
                            break;
                        }
                    }
                }
                cache.Enabled=Flag;
            }
            config.Set_TypeInfoConfigValue(fileTypes);
            // Returns true even when individual types failed to parse in the first loop.
            return true;
        }

        private bool doSendUploadFileTaskReqToIscp(string _groupName, string _typeName, string _readyFileName, 
            string _sender, string _receiver, string _clientFileName, long _fileLength, int _overwrittenID, 
            string _fileTime, string _queryID)
        {
            // Builds the create-upload packet with the length as ulong and hands it to
            // WanMCommProxy; the packet is stored in TempBuffer only when the send worked, and
            // ResponseUploadFileReq finds it there by query id when the answer arrives.
            bool sendReqSucc = true;
            try
            {
                //打包上传文件请求数据包
                PktReqUploadFile sendPkt = WanMProtocolEngine.CreatePktReqUploadFile(_groupName, _typeName, _readyFileName, _sender,
                _receiver, _clientFileName, (ulong)_fileLength, _overwrittenID, _fileTime, _queryID);
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktReqUploadFile>(sendPkt);

                //发送信息出错
                if (!WanMCommProxy.GetInstance().SendMsg(sendMessage))
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站服务器发送建立上传文件任务请求时,向WanM中间件发送消息数据时失败");
                    sendReqSucc = false;
                }
                else
                {
                    // Stored after a successful send; ResponseUploadFileReq calls
                    // UpdateReqUpldFileList with false for the same packet.
                    TempBuffer.GetInstance().UpdateReqUpldFileList(sendPkt, true);
                    logger.PublishMsg(LogLevel.INFO, true, "向ISCP主站服务器发送建立上传文件任务请求成功(文件名:" + sendPkt.ClientFileName + ")");
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站服务器发送建立上传文件任务请求时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                sendReqSucc = false;
            }
            return sendReqSucc;
        }

        /// <summary>
        /// 处理欲上传的文件任务:对于自动上传目录中准备好的文件，发送创建文件任务请求
        /// </summary>
        public void HandleUploadFileTaskReq(RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            // A blank AutoUploadFileDir turns automatic upload off without a message, while a
            // configured folder that does not exist is logged as an error.
            if (this.config.AutoUploadFileDir.Trim() == "")
            {
                return;
            }

            if (false == Directory.Exists(this.config.AutoUploadFileDir))
            {
                this.logger.PublishMsg(LogLevel.ERROR, "您配置的自动上传目录'" + this.config.AutoUploadFileDir + "'不存在，请检查系统配置");
                return;
            }

            // 在自动上传目录中找到准备好需要上传的文件根据每个上传文件，建立文件上传任务并发送请求
            RunningPosition = "2.1.在自动上传文件夹中搜索指定的上传文件列表.";
            if (config.RealDebugInfo)
            {
                _realPubMsgEvent(LogLevel.INFO, RunningPosition);
            }
            // A ready marker is a file ending in .RDY beside its data file: X.DBF.RDY asks for
            // X.DBF to be uploaded. Only the top level of the folder is searched.
            string[] autuUploadFiles = Directory.GetFiles(this.config.AutoUploadFileDir, "*.RDY");
            if (null == autuUploadFiles || 0 == autuUploadFiles.Length)
            {
                return;
            }

            for (int i = 0; i < autuUploadFiles.Length; i++)
            {
                // 找出去掉扩展名.RDY,获取发送文件完全路径
                string fileName = autuUploadFiles[i].Substring(0, autuUploadFiles[i].Length - ".RDY".Length);
                
                StringBuilder strbErrMessage = new StringBuilder();

                //将自动上传文件复制到发送文件目录下
                string savedFileName = MISAREN.DCOM.Configuration.ConfigInfoXML.SendFileDir + "\\" +
                                        Path.GetFileName(fileName);
                // A marker whose data file is absent is deleted, a .FAIL file with the reason is
                // written, and the whole scan ends with return, so the markers after it wait for
                // the next interval.
                if (false == File.Exists(fileName))
                {
                    File.Delete(autuUploadFiles[i]);

                    //创建一个失败文件
                    StreamWriter sr = new StreamWriter(fileName + ".FAIL");
                    string error = "自动上传文件错误，文件'" + fileName + "'不存在！";
                    sr.WriteLine(error);
                    sr.Close();
                    this.logger.PublishMsg(LogLevel.ERROR, error);
                    return;
                }

                // The upload is requested for a copy in SendFileDir, overwriting any earlier copy
                // with that name.
                File.Copy(fileName, savedFileName, true);

                // DEFAULT for both group and type makes DoStartSendFileReq pick the type by
                // file-name pattern, and the full .RDY path travels with the request so
                // ResponseUploadFileReq can find the marker files again.
                bool sendts = this.DoStartSendFileReq(savedFileName, "DEFAULT", "DEFAULT", autuUploadFiles[i], DCOMSystemBizFlag.QUERYID_DCOM, ref strbErrMessage, _realPubMsgEvent, ref RunningPosition);
                // Leftover .TX, .OK and .FAIL flags from an earlier round are removed first. File.Move
                // throws when the target exists, so without this a second upload of the same name
                // could not be marked .TX.
                if (File.Exists(fileName + ".TX"))
                {
                    File.Delete(fileName + ".TX");
                }
                if (File.Exists(fileName + ".FAIL"))
                {
                    File.Delete(fileName + ".FAIL");
                }
                if (File.Exists(fileName + ".OK"))
                {
                    File.Delete(fileName + ".OK");
                }
                // The marker becomes .TX when the request went out and .FAIL otherwise;
                // doSendUploadFileData later turns .TX into .OK, and ResponseUploadFileReq
                // replaces .TX with .FAIL when the station refuses.
                if (sendts)
                {
                    // 更改标志文件为XX.TX，表示正在传输
                    File.Move(autuUploadFiles[i], fileName + ".TX");
                }
                else
                {
                    File.Move(autuUploadFiles[i], fileName + ".FAIL");
                }
            }
        }

        /// <summary>
        /// Checks a file for upload and, if every check passes, sends the create-upload request;
        /// any rejection returns false with the reason appended to strbErrMessage. Order: the file
        /// exists, a same-name upload task is looked up, the group is one of the user's, DEFAULT is
        /// resolved by pattern, the type exists, is before its deadline and is an upload type, and
        /// the DBF check passes.
        /// </summary>
        public bool DoStartSendFileReq(string FilePath, string GroupName, string TypeName, string _readyFileName, string _queryID, 
            ref StringBuilder strbErrMessage, RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            string tmp = "";
            try
            {
                if (false == File.Exists(FilePath))
                {
                    this.logger.PublishMsg(LogLevel.ERROR, FilePath + "文件不存在，取消上传该文件。");
                    return false;
                }

                ClientFileTask fileTask = null; // 用来接收获取的文件任务
                // When a same-name upload task exists, its FileId is sent as the overwritten id;
                // otherwise -1 is sent.
                bool sameFileExist = false; // 是否存在相同的文件任务
                RunningPosition = "2.2.查找FilePath指定的文件并判断是否需要上传";
                // Progress labels always go into RunningPosition and reach _realPubMsgEvent only
                // when RealDebugInfo is on and a delegate was given.
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                //fileTask在此发生变化
                for (int i = 0; i < this.FileTaskNum; i++)// 寻找是否已经存在相同文件的上传文件任务
                {
                    fileTask = this.GetFileTaskByIndex(i);
                    // Only the file names are compared, ignoring folder and case, and only upload
                    // tasks count; the first match in list order is used.
                    if (Path.GetFileName(fileTask.CFTInfo.FilePath).ToUpper() == Path.GetFileName(FilePath).ToUpper()
                        && false == fileTask.CFTInfo.IsDownload)
                    {
                        sameFileExist = true;
                        break;
                    }
                }


                RunningPosition = "2.3.查找GroupName指定的组名";
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                // 如果欲上传指定的文件的组名不在本地组列表中则禁止上载
                List<string> groupNames = this.config.Get_MyGroupConfigValue();
                // The group check runs before DEFAULT resolution, so a DEFAULT call passes only if
                // DEFAULT itself is in the user's group list.
                if (false == groupNames.Contains(GroupName))
                {
                    tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR3), System.IO.Path.GetFileName(FilePath));
                    this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                    strbErrMessage.Append(tmp);
                    return false;
                }
                RunningPosition = "2.4.获取组名和类型信息";
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                // 检查文件时间是否在文件分发时间内
                FileTypeConfig fileTypeConfig = null;

                Dictionary<string, FileTypeConfig> cachedTypeInfo = this.config.Get_TypeInfoConfigValue();
                // 如果类型是默认类型，则选择合适的类型,修改types、groups的值以便获取对应的类型配置信息
                if (TypeName == "DEFAULT" && GroupName == "DEFAULT")
                {
                    foreach (string key in cachedTypeInfo.Keys)
                    {
                        FileTypeConfig tmpFileTypeConfig = cachedTypeInfo[key];
                        if (tmpFileTypeConfig.Enabled) // 若能匹配到合适的组名和类型fileTypeConfig则跳出循环
                        {
                            // Each enabled type's FileName pattern becomes a regex: <YYYYMMDD>
                            // turns into an eight-digit date pattern for years starting 19 or 20,
                            // <N> into one or more digits. The regex is unanchored and tested
                            // against the upper-cased name, so ABC<N>.DBF also matches XABC12.DBF.
                            // The first match in the dictionary's enumeration order wins, and an
                            // invalid pattern throws into the general catch.
                            string classifyCriteria = tmpFileTypeConfig.FileName.Replace("<YYYYMMDD>", "(19|20)[0-9]{2}(0[1-9]|1[012])(0[1-9]|[12][0-9]|3[01])");
                            classifyCriteria = classifyCriteria.Replace("<N>", @"\d+");
                            Regex reg = new Regex(classifyCriteria);
                            if (!string.IsNullOrEmpty(classifyCriteria) && reg.IsMatch(Path.GetFileName(FilePath).ToUpper()))
                            {
                                fileTypeConfig = tmpFileTypeConfig;
                                // 将文件类型的名及组名填充到type和group中
                                string[] typeAndGroup = key.Split('@');
                                // A key without @ matches but resolves nothing, so the loop
                                // continues and a later matching type can still set the names.
                                if (2 <= typeAndGroup.Length)
                                {
                                    TypeName = typeAndGroup[0];
                                    GroupName = typeAndGroup[1];
                                    break;
                                }
                            }
                        }
                    }
                }
                // 用types、groups的值获取文件类型配置信息
                RunningPosition = "2.5.获取文件类型配置信息";
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                // The lookup uses the resolved names; when no pattern matched, the key is
                // DEFAULT@DEFAULT, which then has to exist in the cache itself.
                if (cachedTypeInfo.ContainsKey(TypeName + "@" + GroupName))
                {
                    fileTypeConfig = cachedTypeInfo[TypeName + "@" + GroupName];

                    DateTime now = System.DateTime.Now;
                    // Deadline is HHmmss held as an integer and now is built the same way: with
                    // Deadline 153000 at 16:05:07, 160507 exceeds it and the upload is refused
                    // with 15:30:00 in the message, while at exactly 15:30:00 it is still allowed.
                    if ((now.Hour * 10000 + now.Minute * 100 + now.Second) > fileTypeConfig.Deadline)
                    {
                        int deadline = fileTypeConfig.Deadline;
                        int sec = deadline % 100;
                        int tmp0 = deadline / 100;
                        int min = tmp0 % 100;
                        int hour = tmp0 / 100;

                        string dltime = hour.ToString("00") + ":" + min.ToString("00") + ":" + sec.ToString("00");
                        tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.UPLOAD_OVERDUE), System.IO.Path.GetFileName(FilePath), dltime);
                        this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                        strbErrMessage.Append(tmp);
                        return false;
                    }
                }
                else
                {
                    tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR3), System.IO.Path.GetFileName(FilePath));
                    this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                    strbErrMessage.Append(tmp);
                    return false;
                }

                // 文件类型不属于上传类型时不予上传
                if (!fileTypeConfig.IsUpload)
                {
                    tmp = string.Format("文件 {0} 不属于上传类型, 不予上传.", System.IO.Path.GetFileName(FilePath));
                    this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                    strbErrMessage.Append(tmp);
                    return false;
                }

                // 对指定的DBF数据库的指定字段进行有效性检查
                RunningPosition = "2.6.对指定的DBF数据库的指定字段进行有效性检查";
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }

                if (null != fileTypeConfig)
                {
                    string errorMsg = "";
                    // Return values without a case, such as a passing check, fall through to
                    // sending the request.
                    switch (CheckDBF.DoCheck(FilePath, fileTypeConfig.CheckField, this.config.Get_BrokerNoConfigValue(), fileTypeConfig.FileStructStr, ref errorMsg))
                    {
                        case ISCPException.EXCEPTIONTYPE.FILE_OPEN_FAIL:
                            // 打开文件失败时仅记录提示，不中止上传
                            this.logger.PublishMsg(LogLevel.INFO, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.UPLOAD_TSFF), System.IO.Path.GetFileName(FilePath), fileTypeConfig.CheckField, errorMsg);
                            break;

                        case ISCPException.EXCEPTIONTYPE.FIELD_NOT_EXIST:
                            // Rejections are also reported through ctlInterface.UploadLogToISCP,
                            // so CtlInterface has to be set before any upload can be refused here.
                            ctlInterface.UploadLogToISCP("上传文件{0}中无字段{1}，不予上传，错误信息为：{2}", System.IO.Path.GetFileName(FilePath), fileTypeConfig.CheckField, errorMsg);
                            tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR4), System.IO.Path.GetFileName(FilePath), fileTypeConfig.CheckField, errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;

                        case ISCPException.EXCEPTIONTYPE.FIELD_CONTENT_INVALID:
                            ctlInterface.UploadLogToISCP("上传文件{0}不合法，不予上传，错误信息为：{1}", System.IO.Path.GetFileName(FilePath), errorMsg);
                            tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR6), System.IO.Path.GetFileName(FilePath), errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;

                        case ISCPException.EXCEPTIONTYPE.FIELD_STRUCT_INVALID:
                            ctlInterface.UploadLogToISCP("上传文件{0}结构不合法，不予上传，错误信息为：{1}", System.IO.Path.GetFileName(FilePath), errorMsg);
                            tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR7), System.IO.Path.GetFileName(FilePath), errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;

                        case ISCPException.EXCEPTIONTYPE.FILE_IO_ERROR:
                            ctlInterface.UploadLogToISCP("上传文件{0}出现输入输出错误，不予上传，错误信息为：{1}", System.IO.Path.GetFileName(FilePath), errorMsg);
                            tmp = ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.NORMALERROR);
                            tmp = string.Format(tmp, System.IO.Path.GetFileName(FilePath), errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;
                    } 
                }
                
                // 获取文件长度
                FileInfo fileInfo = new FileInfo(FilePath);
                // Sender is the configured UserName and receiver the fixed name CENTRALHUB; the
                // file name goes out upper-cased.
                this.logger.PublishMsg(LogLevel.INFO, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR2), System.IO.Path.GetFileName(FilePath), fileInfo.Length);

                // Length and write time are read from the file as it is now; CheckUploadFile later
                // compares the file against the time and length the task records.
                String cftFileTime = ConvFunc.FromDateTimeToString(fileInfo.LastWriteTime);

                // 发送创建文件任务请求
                return doSendUploadFileTaskReqToIscp(GroupName, TypeName, _readyFileName, this.config.UserName, "CENTRALHUB",
                    fileInfo.Name.ToUpper(), fileInfo.Length, sameFileExist ? (fileTask.CFTInfo.FileId) : (-1), 
                    cftFileTime, _queryID);
            }
            catch (SecurityException ex)
            {
                // Every exception ends in false with a message appended: SecurityException uses
                // the permission message, SOAP, web and invalid-operation errors share one
                // uploadRequest message, and anything else uses the general one.
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PERMISSIONDENIED), FilePath, ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (SoapException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "uploadRequest", ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (WebException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "uploadRequest", ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (InvalidOperationException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "uploadRequest", ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.NORMALERROR), FilePath, ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
        }

        // 发送上传文件请求
        public bool DoStartSendFileReq(string FilePath, string GroupName, string TypeName, string _readyFileName, string _queryID, ref StringBuilder strbErrMessage)
        {
            // Variant without progress reporting: passes a null delegate and a discarded
            // RunningPosition.
            string tmp = "";
            return this.DoStartSendFileReq(FilePath, GroupName, TypeName, _readyFileName, _queryID, ref strbErrMessage, null, ref tmp);
        }

        public bool DoStartSendFileReqWithRefreshHeartTime(string FilePath, string GroupName, string TypeName, string _readyFileName,
            string _queryID, ref StringBuilder strbErrMessage, DelegateRefreshHeartBeatTimeBy _refreshHeartBeatTimeByFunc, 
            string _userName)
        {
            // Same checks and request as DoStartSendFileReq without progress labels, except that
            // the DBF check goes through DoCheckWithRefreshHeartTime. Changes to the upload rules
            // have to be made in both methods to keep them alike.
            string tmp = "";
            try
            {
                if (false == File.Exists(FilePath))
                {
                    this.logger.PublishMsg(LogLevel.ERROR, FilePath + "文件不存在，取消上传该文件。");
                    return false;
                }

                ClientFileTask fileTask = null; // 用来接收获取的文件任务
                bool sameFileExist = false; // 是否存在相同的文件任务

                //fileTask在此发生变化
                for (int i = 0; i < this.FileTaskNum; i++)// 寻找是否已经存在相同文件的上传文件任务
                {
                    fileTask = this.GetFileTaskByIndex(i);
                    if (Path.GetFileName(fileTask.CFTInfo.FilePath).ToUpper() == Path.GetFileName(FilePath).ToUpper()
                        && false == fileTask.CFTInfo.IsDownload)
                    {
                        sameFileExist = true;
                        break;
                    }
                }
                // 如果欲上传指定的文件的组名不在本地组列表中则禁止上载
                List<string> groupNames = this.config.Get_MyGroupConfigValue();
                if (false == groupNames.Contains(GroupName))
                {
                    tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR3), System.IO.Path.GetFileName(FilePath));
                    this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                    strbErrMessage.Append(tmp);
                    return false;
                }
                // 检查文件时间是否在文件分发时间内
                FileTypeConfig fileTypeConfig = null;

                Dictionary<string, FileTypeConfig> cachedTypeInfo = this.config.Get_TypeInfoConfigValue();
                // 如果类型是默认类型，则选择合适的类型,修改types、groups的值以便获取对应的类型配置信息
                if (TypeName == "DEFAULT" && GroupName == "DEFAULT")
                {
                    foreach (string key in cachedTypeInfo.Keys)
                    {
                        FileTypeConfig tmpFileTypeConfig = cachedTypeInfo[key];
                        if (tmpFileTypeConfig.Enabled) // 若能匹配到合适的组名和类型fileTypeConfig则跳出循环
                        {
                            string classifyCriteria = tmpFileTypeConfig.FileName.Replace("<YYYYMMDD>", "(19|20)[0-9]{2}(0[1-9]|1[012])(0[1-9]|[12][0-9]|3[01])");
                            classifyCriteria = classifyCriteria.Replace("<N>", @"\d+");
                            Regex reg = new Regex(classifyCriteria);
                            if (!string.IsNullOrEmpty(classifyCriteria) && reg.IsMatch(Path.GetFileName(FilePath).ToUpper()))
                            {
                                fileTypeConfig = tmpFileTypeConfig;
                                // 将文件类型的名及组名填充到type和group中
                                string[] typeAndGroup = key.Split('@');
                                if (2 <= typeAndGroup.Length)
                                {
                                    TypeName = typeAndGroup[0];
                                    GroupName = typeAndGroup[1];
                                    break;
                                }
                            }
                        }
                    }
                }

                if (cachedTypeInfo.ContainsKey(TypeName + "@" + GroupName))
                {
                    fileTypeConfig = cachedTypeInfo[TypeName + "@" + GroupName];

                    DateTime now = System.DateTime.Now;
                    if ((now.Hour * 10000 + now.Minute * 100 + now.Second) > fileTypeConfig.Deadline)
                    {
                        int deadline = fileTypeConfig.Deadline;
                        int sec = deadline % 100;
                        int tmp0 = deadline / 100;
                        int min = tmp0 % 100;
                        int hour = tmp0 / 100;

                        string dltime = hour.ToString("00") + ":" + min.ToString("00") + ":" + sec.ToString("00");
                        tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.UPLOAD_OVERDUE), System.IO.Path.GetFileName(FilePath), dltime);
                        this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                        strbErrMessage.Append(tmp);
                        return false;
                    }
                }
                else
                {
                    tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR3), System.IO.Path.GetFileName(FilePath));
                    this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                    strbErrMessage.Append(tmp);
                    return false;
                }

                // 文件类型不属于上传类型时不予上传
                if (!fileTypeConfig.IsUpload)
                {
                    tmp = string.Format("文件 {0} 不属于上传类型, 不予上传.", System.IO.Path.GetFileName(FilePath));
                    this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                    strbErrMessage.Append(tmp);
                    return false;
                }

                if (null != fileTypeConfig)
                {
                    string errorMsg = "";
                    // The heartbeat delegate and user name are passed to the checker; its results
                    // are handled exactly as in DoStartSendFileReq.
                    switch (CheckDBF.DoCheckWithRefreshHeartTime(FilePath, fileTypeConfig.CheckField, this.config.Get_BrokerNoConfigValue(), fileTypeConfig.FileStructStr, ref errorMsg, _refreshHeartBeatTimeByFunc, _userName))
                    {
                        case ISCPException.EXCEPTIONTYPE.FILE_OPEN_FAIL:
                            // 打开文件失败时仅记录提示，不中止上传
                            this.logger.PublishMsg(LogLevel.INFO, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.UPLOAD_TSFF), System.IO.Path.GetFileName(FilePath), fileTypeConfig.CheckField, errorMsg);
                            break;

                        case ISCPException.EXCEPTIONTYPE.FIELD_NOT_EXIST:
                            ctlInterface.UploadLogToISCP("上传文件{0}中无字段{1}，不予上传，错误信息为：{2}", System.IO.Path.GetFileName(FilePath), fileTypeConfig.CheckField, errorMsg);
                            tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR4), System.IO.Path.GetFileName(FilePath), fileTypeConfig.CheckField, errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;

                        case ISCPException.EXCEPTIONTYPE.FIELD_CONTENT_INVALID:
                            ctlInterface.UploadLogToISCP("上传文件{0}不合法，不予上传，错误信息为：{1}", System.IO.Path.GetFileName(FilePath), errorMsg);
                            tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR6), System.IO.Path.GetFileName(FilePath), errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;

                        case ISCPException.EXCEPTIONTYPE.FIELD_STRUCT_INVALID:
                            ctlInterface.UploadLogToISCP("上传文件{0}结构不合法，不予上传，错误信息为：{1}", System.IO.Path.GetFileName(FilePath), errorMsg);
                            tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR7), System.IO.Path.GetFileName(FilePath), errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;

                        case ISCPException.EXCEPTIONTYPE.FILE_IO_ERROR:
                            ctlInterface.UploadLogToISCP("上传文件{0}出现输入输出错误，不予上传，错误信息为：{1}", System.IO.Path.GetFileName(FilePath), errorMsg);
                            tmp = ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.NORMALERROR);
                            tmp = string.Format(tmp, System.IO.Path.GetFileName(FilePath), errorMsg);
                            this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                            strbErrMessage.Append(tmp);
                            return false;
                    }
                }

                // 获取文件长度
                FileInfo fileInfo = new FileInfo(FilePath);
                this.logger.PublishMsg(LogLevel.INFO, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PACKERROR2), System.IO.Path.GetFileName(FilePath), fileInfo.Length);

                String cftFileTime = ConvFunc.FromDateTimeToString(fileInfo.LastWriteTime);

                // 发送创建文件任务请求
                return doSendUploadFileTaskReqToIscp(GroupName, TypeName, _readyFileName, this.config.UserName, "CENTRALHUB",
                    fileInfo.Name.ToUpper(), fileInfo.Length, sameFileExist ? (fileTask.CFTInfo.FileId) : (-1), cftFileTime, _queryID);
            }
            catch (SecurityException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.PERMISSIONDENIED), FilePath, ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (SoapException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "uploadRequest", ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (WebException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "uploadRequest", ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (InvalidOperationException ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.EXCEPTION), "uploadRequest", ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                tmp = string.Format(ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.NORMALERROR), FilePath, ex.Message);
                this.logger.PublishMsg(LogLevel.FATAL, true, tmp);
                strbErrMessage.Append(tmp);
                return false;
            }
        }

        /// <summary>
        /// 上传一块文件数据；文件已传完时，标记自动上传文件并通知主站上传完毕
        /// </summary>
        /// <param name="_cftUpldFileData"></param>
        /// <param name="_realPubMsgEvent"></param>
        /// <param name="RunningPosition"></param>
        /// <returns></returns>
        private bool doSendUploadFileData(ClientFileTask _cftUpldFileData, RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            // One call does one step of an upload: while the task is not IsCompleted it sends the
            // next block, and once it is, it sends the finish request. False comes back only when
            // the file changed or a block failed to send, and SendFileData then pauses 50 ms.
            bool retSucc = true;
            if (!_cftUpldFileData.CFTInfo.IsCompleted)
            {
                RunningPosition = "2.4.如果文件被修改,设置文件任务状态为传输停止";
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                string checkMsg;
                // A changed or absent file stops the task: a stop request goes out once, guarded
                // by the two pending flags, the reason is logged, and no block is sent.
                if (!this.CheckUploadFile(out checkMsg, _cftUpldFileData)
                    && !(bool)_cftUpldFileData.CFTInfo.HasSentFileTaskStopReq
                    && !(bool)_cftUpldFileData.CFTInfo.HasSentUpldFileOKReq)
                {
                    lock (_cftUpldFileData.CFTInfo.HasSentFileTaskStopReq)
                    {
                        string queryID = DCOMSystemBizFlag.QUERYID_DCOM;
                        if (this.DoSendEndingTranFileDataReq((uint)_cftUpldFileData.CFTInfo.FileId, false, queryID))
                        {
                            _cftUpldFileData.CFTInfo.HasSentFileTaskStopReq = true;
                        }
                    }
                    this.logger.PublishMsg(LogLevel.FATAL, true, checkMsg);
                    return false;
                }

                RunningPosition = "2.5.打开目标文件";
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                // FileShare.ReadWrite lets the file be read even while another program holds it
                // open for writing.
                using (BinaryReader reader = new BinaryReader(new FileStream(_cftUpldFileData.CFTInfo.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    int blockSize = 16384;
                    RunningPosition = "2.6.从目标文件中读取字节数据";
                    if (this.config.RealDebugInfo)
                    {
                        _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                    }
                    // Reading starts at CurrentPosition, and ReadBytes returns fewer than 16384
                    // bytes near the end: a 40000-byte file read from 32768 gives a last block of
                    // 7232 bytes, and from 40000 on an empty array.
                    reader.BaseStream.Position = _cftUpldFileData.CFTInfo.CurrentPosition;
                    byte[] buffer = reader.ReadBytes(blockSize);
                    int readLength = buffer.Length;
                    if (!this.doSendUploadFileToISCP(_cftUpldFileData.CFTInfo.FileId, _cftUpldFileData.CFTInfo.CurrentPosition, buffer, _realPubMsgEvent, ref RunningPosition))
                    {
                        reader.Close();
                        return false;
                    }
                    // HubFileLen grows by the bytes sent and feeds upload progress in
                    // GetFileTransPercent; CurrentPosition is not changed in this method.
                    _cftUpldFileData.CFTInfo.HubFileLen += readLength;
                    reader.Close();
                    this.TransferSpeed = readLength;
                }
            }
            else if (_cftUpldFileData.CFTInfo.IsCompleted
                && !(bool)_cftUpldFileData.CFTInfo.HasSentUpldFileOKReq
                && FileTaskStatus.INOUPBEGIN == _cftUpldFileData.CFTInfo.Status)
            {
                // The finish step runs only when the task is IsCompleted, no finish request is
                // pending and its status is still INOUPBEGIN.
                RunningPosition = "2.11.设置自动上传文件标志";
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                // Markers are looked up in the auto-upload folder by the uploaded file's name, so
                // an upload with no such markers skips this; an old .OK is removed first so the
                // rename from .TX cannot collide.
                string autoUploadFilePath = this.config.AutoUploadFileDir + "\\" + Path.GetFileName(_cftUpldFileData.CFTInfo.FilePath);
                if (File.Exists(autoUploadFilePath + ".OK"))
                {
                    File.Delete(autoUploadFilePath + ".OK");
                }
                if (File.Exists(autoUploadFilePath + ".TX"))
                {
                    File.Move(autoUploadFilePath + ".TX", autoUploadFilePath + ".OK");
                }

                RunningPosition = "2.12.通知主站服务器文件上传完毕,HasSentUpldFileOKReq:" + ((bool)_cftUpldFileData.CFTInfo.HasSentUpldFileOKReq).ToString()
                    + ",Status:" + _cftUpldFileData.CFTInfo.Status.ToString();
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                // HasSentUpldFileOKReq is set only when the send worked, so a failed send is tried
                // again on a later pass; HandleFileUpldFinishResp clears the flag.
                if (this.doSendUploadOKToISCP(_cftUpldFileData.CFTInfo.FileId, _realPubMsgEvent, ref RunningPosition))
                {
                    _cftUpldFileData.CFTInfo.HasSentUpldFileOKReq = true;
                    this.logger.PublishMsg(LogLevel.INFO, true, _cftUpldFileData.CFTInfo.ClientFileName + "文件上传结束，等待来自ISCP主站上传文件完成响应...");
                }
                else
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, _cftUpldFileData.CFTInfo.ClientFileName + "文件上传结束时，向ISCP主站发送上传文件完成请求失败.");
                }
            }
            return retSucc;
        }

        /// <summary>
        /// 向ISCP主站发送文件上传完成指令
        /// </summary>
        /// <param name="_fileID"></param>
        /// <param name="_realPubMsgEvent"></param>
        /// <param name="RunningPosition"></param>
        /// <returns></returns>
        private bool doSendUploadOKToISCP(int _fileID, RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            // Returns false when SendMsg fails or an exception is caught; the method itself never
            // changes the task.
            bool retSucc = true;
            try
            {
                RunningPosition = "2.13.构造消息包";
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                PktUploadFileFinish sendPkt = WanMProtocolEngine.CreatePktUploadFileFinish(_fileID);
                RunningPosition = "2.14.根据消息包生成字节流消息";
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktUploadFileFinish>(sendPkt);
                // The free-space figure from GetWanMBufferAval only feeds the progress label and
                // decides nothing.
                RunningPosition = "2.15.开始向WanM发送字节流消息,WanM队列可用空间:" + WanMCommProxy.GetInstance().GetWanMBufferAval(sendMessage.GetMessageProperty().Priority);
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                bool sendRes = WanMCommProxy.GetInstance().SendMsg(sendMessage);
                if (!sendRes)
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送文件上传完成指令时,向WanM中间件发送消息数据时失败");
                    retSucc = false;
                }
                RunningPosition = "2.16.向WanM发送字节流消息结束，发送结果:" + sendRes.ToString();
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                logger.PublishMsg(LogLevel.INFO, true, "向ISCP主站发送文件(文件ID:" + _fileID + ")上传完成指令成功");
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送文件上传完成指令时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                retSucc = false;
            }
            return retSucc;
        }

        /// <summary>
        /// 向ISCP主站发送一块上传文件数据
        /// </summary>
        /// <param name="_fileID"></param>
        /// <param name="_startPos"></param>
        /// <param name="_data"></param>
        /// <param name="_realPubMsgEvent"></param>
        /// <param name="RunningPosition"></param>
        /// <returns></returns>
        private bool doSendUploadFileToISCP(int _fileID, long _startPos, byte[] _data, RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            // One PktFileData per call carrying FileId, start offset and the bytes; false on a
            // failed send or an exception, and nothing is retried here.
            bool retSucc = true;
            try
            {
                RunningPosition = "2.7.构造消息包";
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                PktFileData sendPkt = WanMProtocolEngine.CreatePktFileData(_fileID, _startPos, _data);
                RunningPosition = "2.8.根据消息包生成字节流消息";
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktFileData>(sendPkt);
                RunningPosition = "2.9.开始向WanM发送字节流消息,WanM队列可用空间:" + WanMCommProxy.GetInstance().GetWanMBufferAval(sendMessage.GetMessageProperty().Priority);
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                bool sendRes = WanMCommProxy.GetInstance().SendMsg(sendMessage);
                if (!sendRes)
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站服务器发送上传文件字节数据时,向WanM中间件发送消息数据时失败");
                    retSucc = false;
                }
                RunningPosition = "2.10.向WanM发送字节流消息结束，发送结果:" + sendRes.ToString();
                if (this.config.RealDebugInfo)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站服务器发送上传文件字节数据时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                retSucc = false;
            }
            return retSucc;
        }

        private void setClientFileTasksStatus(List<ClientFileTask> _ctfList, FileTaskStatus _status)
        {
            foreach (ClientFileTask item in _ctfList)
            {
                item.CFTInfo.Status = _status;
            }
        }

        /// <summary>
        /// 处理上传文件数据，即完成2级优先级任务中的一个上传文件数据工作：
        /// 从已经响应的开始传输文件请求中取出上传文件任务，逐个发送文件数据
        /// </summary>
        /// <param name="_realPubMsgEvent"></param>
        /// <param name="RunningPosition"></param>
        /// <returns></returns>
        public int SendFileData(RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            // 该循环体完成：创建文件包、发送文件包
            // 连续循环发送101个文件数据包
            for (int i = 0; i <= 100; i++)
            {
                //对于用户随时会注销的问题需要随时进行判断
                if (!GlobalBuffer.GetInstance().HasRequireLogin)
                {
                    // A lost login ends the whole loop at once, even in the middle of the 101
                    // passes.
                    break;
                }
                // 处于连接状态时才发送
                if (COMMSTATUS.CONTENT == GlobalBuffer.GetInstance().CommStatus)
                {
                    // 取出上传文件任务
                    List<ClientFileTask> _cftList = new List<ClientFileTask>();
                    // While the link status is not CONTENT a pass does nothing and does not wait,
                    // so a disconnected call runs through its remaining passes at once. Upload
                    // tasks are copied out of ackBeginFileTaskReqs under its lock, so sending
                    // below does not hold that lock; download entries are skipped.
                    RunningPosition = "2.1.以独占方式从传输文件任务列表中获取上传文件任务列表";
                    if (this.config.RealDebugInfo)
                    {
                        _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                    }
                    lock (ackBeginFileTaskReqs)
                    {
                        foreach (ResponseBeginClientFileTask rbcft in ackBeginFileTaskReqs)
                        {
                            if (!rbcft.TaskData.CFTInfo.IsDownload)
                            {
                                _cftList.Add(rbcft.TaskData);
                            }
                        }
                    }
                    // 如果没有需要上传的文件任务，则休息50毫秒
                    RunningPosition = "2.2.如果没有需要上传的文件任务，则休息50毫秒,_uploadFileTasks.Count:"+_cftList.Count;
                    if (this.config.RealDebugInfo)
                    {
                        _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                    }
                    // With nothing to upload a pass sleeps 50 ms, so an idle call lasts about 101
                    // × 50 ms, roughly five seconds, while connected and logged in.
                    if (_cftList.Count <= 0)
                    {
                        Thread.Sleep(50);
                    }

                    foreach (ClientFileTask _cftUpldFileData in _cftList)
                    {
                        lock (_cftUpldFileData.CFTInfo.HasSentFileTaskStopReq) //此文件任务没有被用户要求结束传输
                        {
                            RunningPosition = "2.3.文件名:" + _cftUpldFileData.CFTInfo.FileName + ",文件ID:" + _cftUpldFileData.CFTInfo.FileId +
                                ",HasSentFileTaskStopReq:" + _cftUpldFileData.CFTInfo.HasSentFileTaskStopReq + ",Statue:" +
                                _cftUpldFileData.CFTInfo.Status;
                            if (this.config.RealDebugInfo)
                            {
                                _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                            }

                            // A task is sent only while no stop request is pending and its status
                            // is INOUPBEGIN; HandleEndingFileTaskTxResponse and
                            // HandleFileUpldFinishResp move it out of that status.
                            if (false == (bool)_cftUpldFileData.CFTInfo.HasSentFileTaskStopReq && FileTaskStatus.INOUPBEGIN == _cftUpldFileData.CFTInfo.Status)
                            {
                                if (!this.doSendUploadFileData(_cftUpldFileData, _realPubMsgEvent, ref RunningPosition))
                                {
                                    // A failed step pauses 50 ms before the loop turns to the next
                                    // task.
                                    Thread.Sleep(50);
                                }
                            }
                        }
                    }
                }
            }
            // Returns 0 in every case.
            return 0;
        }
        public bool IsUploadingUserConfig
        {
            set { this.isUploadingUserConfig = value; }
            get { return isUploadingUserConfig; }
        }
       

        /// <summary>
        /// 遍历添加配置文件列表，判断文件是否存在，只列出存在的文件
        /// </summary>
        /// <param name="ConfigFilePathCollection"></param>
        /// <returns></returns>
        private bool targetConfigFileIsExist(out ArrayList ConfigFilePathCollection)
        {
            // Builds ConfigFileDir plus each name in ConfigFileName2Update and puts only the files
            // that exist into ConfigFilePathCollection, logging each one found or skipped.
            int addCount = 0;
            string configFilePath;
            bool ExistConfigFile = true;
            string[] configFileNames = DCOMSystemBizFlag.ConfigFileName2Update;
            ConfigFilePathCollection = new ArrayList();
            configFilePath = "";
            ArrayList arr = new ArrayList();
            foreach (string theConfigName in configFileNames)
            {
                configFilePath
                    = DCOMSystemBizFlag.ConfigFileDir
                    + "\\" + theConfigName;
                arr.Add(configFilePath);
            }
            foreach (string item in arr)
            {
                if (System.IO.File.Exists(item))
                {
                    this.logger.PublishMsg(LogLevel.INFO, "文件" + item + "存在,将打包！");
                    addCount++;
                    ConfigFilePathCollection.Add(item);
                }
                else
                {
                    this.logger.PublishMsg(LogLevel.INFO, "文件" + item + "不存在,跳过上传此文件！");
                }
            }
            // The result is true whatever was found, so an empty collection is passed on to the
            // packing step.
            return ExistConfigFile;
        }
        /// <summary>
        /// 上传用户配置文件
        /// 如果有，则打包，创建文件上传(RDY文件)，否则跳过，直接跳出
        /// 遇到错误，则记录日志，返回false
        /// </summary>
        /// <returns></returns>
        public bool doSendUserConfigToISCP()
        {
            // Packs the configuration files into USERCONFIG.ZIP in the auto-upload folder and
            // creates USERCONFIG.ZIP.RDY beside it, which the next HandleUploadFileTaskReq scan
            // turns into an upload request. Each branch deletes the old zip if there is one,
            // rebuilds it and writes an empty .RDY; which marker files are deleted first depends
            // on the branch.
            bool uplflag = false;
            string tarFilePath = config.AutoUploadFileDir + "\\USERCONFIG.ZIP";
            string readyFilePath = tarFilePath + ".RDY";
            string fsucFilePath = tarFilePath + ".OK";
            string failFilePath = tarFilePath + ".FAIL";
            string txFilePath = tarFilePath + ".TX";
            ArrayList arr = new ArrayList();
            this.logger.PublishMsg(LogLevel.INFO, true, "上传配置文件,开始...");
            if (false == targetConfigFileIsExist(out arr))
            {
                uplflag = false;
            }
            else
            {
                try
                {
                    // With a zip left from before, the marker beside it shows the previous
                    // outcome: .OK for done, .FAIL for refused, .TX or .RDY for still pending.
                    if (File.Exists(tarFilePath))
                    {
                        if (File.Exists(fsucFilePath))
                        {
                            File.Delete(fsucFilePath);
                            File.Delete(tarFilePath);
                            this.logger.PublishMsg(LogLevel.INFO, true, "打包配置文件" + tarFilePath + "...");
                            zipper.CompressSeveralFilesToOneZipFile(arr, tarFilePath);
                            // The stream from File.Create is closed right away; the empty .RDY
                            // file only marks the zip as ready.
                            FileStream fs = File.Create(readyFilePath);
                            this.logger.PublishMsg(LogLevel.INFO, true, "正在上传配置文件" + tarFilePath + "，请等待...");
                            fs.Close();
                        }
                        else
                        {
                            if (File.Exists(failFilePath))
                            {
                                File.Delete(failFilePath);
                                File.Delete(tarFilePath);
                                this.logger.PublishMsg(LogLevel.INFO, true, "打包配置文件" + tarFilePath + "...");
                                zipper.CompressSeveralFilesToOneZipFile(arr, tarFilePath);
                                FileStream fs = File.Create(readyFilePath);
                                this.logger.PublishMsg(LogLevel.INFO, true, "正在上传配置文件" + tarFilePath + "，请等待...");
                                fs.Close();
                            }
                            if (File.Exists(txFilePath)||File.Exists(readyFilePath))
                            {
                                if(File.Exists(txFilePath))
                                {
                                    this.logger.PublishMsg(LogLevel.INFO, true, "存在："+txFilePath+"，将删除重新上传...");
                                    File.Delete(txFilePath);
                                }
                                if (File.Exists(readyFilePath))
                                {
                                    this.logger.PublishMsg(LogLevel.INFO, true, "存在："+readyFilePath+"，将删除重新上传...");
                                    File.Delete(readyFilePath);
                                }
                                File.Delete(tarFilePath);
                                this.logger.PublishMsg(LogLevel.INFO, true, "打包配置文件" + tarFilePath + "...");
                                zipper.CompressSeveralFilesToOneZipFile(arr, tarFilePath);
                                FileStream fs = File.Create(readyFilePath);
                                this.logger.PublishMsg(LogLevel.INFO, true, "正在上传配置文件" + tarFilePath + "，请等待...");
                                fs.Close();
                            }
                            else
                            {
                                File.Delete(tarFilePath);
                                this.logger.PublishMsg(LogLevel.INFO, true, "打包配置文件" + tarFilePath + "...");
                                zipper.CompressSeveralFilesToOneZipFile(arr, tarFilePath);
                                FileStream fs = File.Create(readyFilePath);
                                this.logger.PublishMsg(LogLevel.INFO, true, "正在上传配置文件" + tarFilePath + "，请等待...");
                                fs.Close();
                            }
                        }
                    }
                    else
                    {
                        // With no old zip, all four marker files are deleted before packing.
                        if (File.Exists(readyFilePath))
                        {
                            File.Delete(readyFilePath);
                        }
                        if (File.Exists(fsucFilePath))
                        {
                            File.Delete(fsucFilePath);
                        }
                        if (File.Exists(failFilePath))
                        {
                            File.Delete(failFilePath);
                        }
                        if(File.Exists(txFilePath))
                        {
                            File.Delete(txFilePath);
                        }
                        this.logger.PublishMsg(LogLevel.INFO, true, "打包配置文件" + tarFilePath + "...");
                        zipper.CompressSeveralFilesToOneZipFile(arr, tarFilePath);
                        FileStream fs = File.Create(readyFilePath);
                        this.logger.PublishMsg(LogLevel.INFO, true, "正在上传配置文件" + tarFilePath + "，请等待...");
                        fs.Close();
                    }
                    // True means the zip and marker were written, not that the upload took place;
                    // any exception while packing gives false and a FATAL log.
                    uplflag = true;
                }
                catch (Exception ewe)
                {
                    uplflag = false;
                    this.logger.PublishMsg(LogLevel.FATAL, true, "打包配置文件" + tarFilePath
                        + "时失败，原因：" + ewe.Message + "(异常类型:" + ewe.GetType().ToString() + ")");
                }
            }
            return uplflag;
        }

        /// <summary>
        /// 保存主站下发的下载文件数据
        /// 只接收起始偏移值等于文件当前长度的数据包；
        /// 当文件数据大小等于该文件大小时，关闭文件、标记完成并通知主站
        /// </summary>
        /// <param name="_cftDnldFileData">下载文件任务</param>
        /// <param name="_position">数据包起始偏移值</param>
        /// <param name="_fileData">主站服务器传输的文件数据字节</param>
        public void SaveDownloadFileData(ClientFileTask _cftDnldFileData, long _position, byte[] _fileData)
        {
            try
            {
                // Serialised per task on CFTInfo.MyFileTask; the output stream is opened on the
                // first block or whenever the stream is null again.
                lock (_cftDnldFileData.CFTInfo.MyFileTask)
                {
                    if (null == _cftDnldFileData.CFTInfo.DownloadedFileStrm)
                    {
                        _cftDnldFileData.CFTInfo.OpenFileToPersist();
                    }
                    //只接收起始为文件长度的数据包偏移值为文件长度的数据包，其他丢弃
                    if (_cftDnldFileData.CFTInfo.DownloadedFileStrm.Length != _position)
                    {
                        // A block is taken only when it starts exactly at the current file length:
                        // with 32768 bytes on disk a block at 32768 is appended, while a repeated
                        // block at 16384 is dropped and the file closed.
                        this.logger.PublishMsg(LogLevel.INFO, "ISCP主站下发的" + _cftDnldFileData.CFTInfo.FilePath + "文件的数据包的起始偏移值错误(文件当前长度:" + _cftDnldFileData.CFTInfo.DownloadedFileStrm.Length + ",数据包偏移值:" + _position + "，丢弃该数据包");
                        // 出错，关闭文件
                        _cftDnldFileData.CFTInfo.CloseFilePersisting();
                        return;
                    }
                    // The writer is positioned at _position, which the check above has just made
                    // equal to the end of the file.
                    _cftDnldFileData.CFTInfo.DownloadedBinWrter.BaseStream.Position = _position;
                    _cftDnldFileData.CFTInfo.DownloadedBinWrter.Write(_fileData, 0, _fileData.Length);

                    // 如果文件已经完成接收，则关闭文件，标记完成并通知主站
                    if (_cftDnldFileData.CFTInfo.DownloadedFileStrm.Length == _cftDnldFileData.CFTInfo.FileLength)
                    {
                        // Completion is a file length equal to FileLength; a failure while closing
                        // is logged and does not stop the steps that follow.
                        try
                        {
                            _cftDnldFileData.CFTInfo.CloseFilePersisting();
                        }
                        catch (Exception ex)
                        {
                            this.logger.PublishMsg(LogLevel.FATAL, "关闭文件句柄并设置文件最后修改时间失败，原因：" + ex.Message + "，类型：" +
                            ex.GetType().ToString() + "，位置：" + ex.StackTrace);
                        }
                        // Order: mark COMPLETE, tell the station, then drop the task from both
                        // request lists. doSendDownloadOKToISCP throws on failure, so a failed
                        // notice leaves the task COMPLETE but still listed, and the catch below
                        // rethrows.
                        _cftDnldFileData.CFTInfo.Status = FileTaskStatus.COMPLETE;
                        
                        // 通知ISCP主站,客户端下载目标文件完毕
                        this.doSendDownloadOKToISCP(_cftDnldFileData.CFTInfo.FileId);

                        //从未处理的开始传输文件请求队列中删除指定的请求
                        this.updateSentBeginFileTaskReqsBuffer(_cftDnldFileData, false);

                        //从已经处理的开始传输文件请求队列中删除指定的请求
                        ResponseBeginClientFileTask rbcft = new ResponseBeginClientFileTask();
                        rbcft.TaskData = _cftDnldFileData;
                        rbcft.RetCode = 0;
                        this.logger.PublishMsg(LogLevel.INFO, rbcft.TaskData.CFTInfo.ClientFileName + "文件下载完成，移除开始传输文件响应");
                        this.updateAckBeginFileTaskReqsBuffer(rbcft,false);

                        string tmp = string.Format("下载文件\"{0}\"成功，文件长度{1}", _cftDnldFileData.CFTInfo.FileName, _cftDnldFileData.CFTInfo.FileLength);
                        this.logger.PublishMsg(LogLevel.INFO, true, tmp);

                        // Two file names, compared ignoring case, trigger callbacks on the control
                        // interface once their download completes.
                        if (_cftDnldFileData.CFTInfo.FileName.Equals("AuthList.dat", StringComparison.OrdinalIgnoreCase))
                        {
                            ctlInterface.DownloadAuthListFileOK();
                        }
                        if (_cftDnldFileData.CFTInfo.FileName.Equals("USERCONFIG.ZIP", StringComparison.OrdinalIgnoreCase))
                        {
                            ctlInterface.DownloadConfigFileOK();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "下载" + _cftDnldFileData.CFTInfo.FileName + "文件出错，处理下载文件数据任务时失败，原因:" + ex.Message + "(位置:" + ex.StackTrace
                    + "\t" + ex.GetType().ToString() + "类型异常)");
                // Logged and rethrown, so the caller sees every failure; throw ex starts the
                // rethrown exception's stack trace at this line.
                throw ex;
            }
        }

        /// <summary>
        /// 向ISCP主站发送传输文件完成指令
        /// </summary>
        /// <param name="_fileID"></param>
        /// <returns></returns>
        private bool doSendDownloadOKToISCP(int _fileID)
        {
            // Unlike the other senders this one throws: a failed send raises an exception, the
            // catch logs it and rethrows, and SaveDownloadFileData therefore stops before removing
            // the task from the request lists.
            bool retSucc = true;
            try
            {
                //打包下载文件数据完成请求数据包
                PktDownloadFileFinish sendPkt = WanMProtocolEngine.CreatePktDownloadFileFinish(_fileID);
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktDownloadFileFinish>(sendPkt);
                //发送信息出错
                if (!WanMCommProxy.GetInstance().SendMsg(sendMessage))
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送文件下载完成指令时,向WanM中间件发送消息数据时失败");
                    retSucc = false;
                    throw new Exception("向ISCP主站发送文件下载完成指令时,向WanM中间件发送消息数据时失败");
                }
                else
                {
                    //防止数据还没到ISCP就被关闭了
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送文件下载完成指令时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                retSucc = false;
                throw ex;
            }
            return retSucc;
        }
        /// <summary>
        /// 在给定文件任务队列中查找是否存在指定文件名的文件任务
        /// 如果存在，则返回true
        /// 否则返回false
        /// </summary>
        /// <param name="_cftList"></param>
        /// <param name="_fileName"></param>
        /// <returns></returns>
        private bool findClientFileTaskByFileName(List<ClientFileTask> _cftList, string _fileName)
        {
            foreach (ClientFileTask ctf in _cftList)
            {
                if (ctf.CFTInfo.ClientFileName == _fileName)
                {
                    return true;
                }
            }
            return false;
        }

        private ClientFileTask findClientFileTaskByFileName(ArrayList _cftList, string _fileName)
        {
            // Case-insensitive match on ClientFileName, first match in list order; the caller is
            // responsible for any locking of the list passed in.
            foreach (ClientFileTask ctf in _cftList)
            {
                if (0 == string.Compare(ctf.CFTInfo.ClientFileName, _fileName, true))
                {
                    return ctf;
                }
            }
            return null;
        }

        /// <summary>
        ///判断此文件任务是否已经开始传输过即，检查是否在已经与主站进行过开始传输文件任务请求
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        private bool hasSentBeginTranFileDataReq(ClientFileTask _source)
        {
            // Iterates under the lock on this list; SendBeginTranFileDataReq already holds it,
            // which Monitor allows on the same thread.
            lock (sentBeginFileTaskReqs)
            {
                // Matches by FileId only, so the entry found may be a different ClientFileTask
                // object for the same file.
                foreach (ClientFileTask ctf in sentBeginFileTaskReqs)
                {
                    if (_source.CFTInfo.FileId == ctf.CFTInfo.FileId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 判断此文件任务是否传输完毕：
        /// 若文件任务在传输文件列表中且状态不为已完成，则未完毕
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        private bool isEndingTranFileData(ClientFileTask _source)
        {
            foreach (ClientFileTask ctf in this.TransferingTasks)
            {
                if ((_source.CFTInfo.FileId == ctf.CFTInfo.FileId) && (_source.CFTInfo.Status != FileTaskStatus.COMPLETE))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 对当前文件任务传送队列中的文件任务，如果此文件任务还没有向ISCP发送开始传送的请求，则发送此请求
        /// </summary>
        /// <param name="_realPubMsgEvent"></param>
        /// <param name="RunningPosition"></param>
        /// <returns></returns>
        public void SendBeginTranFileDataReq(RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            // Runs only while the link status is CONTENT. Reading TransferingTasks here is what
            // promotes CREATE tasks, so each call both picks transfers and starts them.
            if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.CONTENT)
            {
                List<ClientFileTask> _cftList = new List<ClientFileTask>();
                RunningPosition = "3.1.获取TransferingTasks";
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                // The returned tasks include every INOUPBEGIN task found, possibly more than ten
                // when many were already running.
                _cftList = this.TransferingTasks;

                // sentBeginFileTaskReqs stays locked across the whole loop, so the check and the
                // add for each task cannot interleave with another thread adding or removing
                // entries.
                lock (sentBeginFileTaskReqs)
                {
                    RunningPosition = "3.2.开始循环开始发送_cftList的开始传输文件请求,_cftList.count:" + _cftList.Count;
                    if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                    {
                        _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                    }

                    foreach (ClientFileTask _item in _cftList)
                    {
                        lock (_item.CFTInfo.HasSentFileTaskStopReq)
                        {
                            bool hasSend = this.hasSentBeginTranFileDataReq(_item);
                            RunningPosition = "3.3.文件名:" + _item.CFTInfo.FileName + ",FileID:" + _item.CFTInfo.FileId + "hasSentBeginTranFileDataReq:" + hasSend +
                                ",HasSentFileTaskStopReq:" + _item.CFTInfo.HasSentFileTaskStopReq + ",Status:" + _item.CFTInfo.Status;
                            if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                            {
                                _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                            }
                            if (false == hasSend
                                && false == (bool)_item.CFTInfo.HasSentFileTaskStopReq
                                && FileTaskStatus.COMPLETE != _item.CFTInfo.Status) // 没有发送开始传输文件请求、没有发送结束传输文件请求、文件状态不为已完成的情况下由进行的操作
                            {
                                // The task enters the sent buffer only when the send worked;
                                // FileTaskIsTx reports exactly this.
                                if (this.doSendBeginTranFileDataReq(_item, _realPubMsgEvent, ref RunningPosition))
                                {
                                    // 加入开始传输的文件请求列表,用来区分哪些是发送了哪些没发送开始传输文件请求
                                    this.updateSentBeginFileTaskReqsBuffer(_item, true);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 向ISCP主站发送终止传输文件数据请求
        /// </summary>
        /// <param name="_fileID"></param>
        /// <param name="_downloadOrUpload"></param>
        /// <param name="_queryID"></param>
        public bool DoSendEndingTranFileDataReq(uint _fileID, bool _downloadOrUpload,string _queryID)
        {
            // The assignment inside the condition stores the send result as the return value. True
            // only means the stop packet was handed to WanMCommProxy; the task itself changes
            // later, in HandleEndingFileTaskTxResponse.
            bool retSucc = true;
            try
            {
                //打包停止文件任务数据包
                PktFileTaskStop sendPkt = WanMProtocolEngine.CreatePktFileTaskStop(_fileID, _downloadOrUpload, _queryID);
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktFileTaskStop>(sendPkt);
                //向WanM发送停止任务数据包
                if (!(retSucc = WanMCommProxy.GetInstance().SendMsg(sendMessage)))
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送终止传输文件数据请求时,向WanM中间件发送消息数据时失败");
                }
                else
                {
                    logger.PublishMsg(LogLevel.INFO, true, "向ISCP主站发送了终止传输文件数据请求(文件ID:" + _fileID + ")，请稍后...");
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送终止传输文件数据请求时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                retSucc = false;
            }
            return retSucc;
        }
        /// <summary>
        /// 封装成PktFileTaskBegin包，将文件传输列表中的任务传向主站
        /// </summary>
        /// <param name="_item"></param>
        /// <returns></returns>
        private bool doSendBeginTranFileDataReq(ClientFileTask _item, RealPublicMessageDgt _realPubMsgEvent, ref string RunningPosition)
        {
            // The begin packet carries FileId and CurrentPosition, telling the station the offset
            // at which the transfer starts; false on a failed send or an exception.
            bool retSucc = true;
            try
            {
                RunningPosition = "3.4.构造消息包";
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                //打包数据包
                PktFileTaskBegin sendPkt = WanMProtocolEngine.CreatePktFileTaskBegin(_item.CFTInfo.FileId, _item.CFTInfo.CurrentPosition);
                RunningPosition = "3.5.根据消息包生成字节流消息";
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktFileTaskBegin>(sendPkt);
                RunningPosition = "3.6.开始向WanM发送字节流消息,WanM队列可用空间:" + WanMCommProxy.GetInstance().GetWanMBufferAval(sendMessage.GetMessageProperty().Priority);
                
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
                //发送请求
                bool sendRes = WanMCommProxy.GetInstance().SendMsg(sendMessage);
                if (!sendRes)
                {
                    logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送开始传输文件数据请求时,向WanM中间件发送消息数据时失败");
                    retSucc = false;
                }
                else
                {
                    logger.PublishMsg(LogLevel.INFO, true, "向ISCP主站发送开始传输数据请求成功(文件名:" + _item.CFTInfo.ClientFileName + "，fileID:" + _item.CFTInfo.FileId + ")");
                    retSucc = true;
                }
                RunningPosition = "3.7.向WanM发送字节流消息结束，发送结果:" + sendRes.ToString();
                if (this.config.RealDebugInfo && null != _realPubMsgEvent)
                {
                    _realPubMsgEvent(LogLevel.INFO, RunningPosition);
                }
            }
            catch (Exception ex)
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "向ISCP主站发送开始传输文件数据请求时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                retSucc = false;
            }
            return retSucc;
        }

        private bool doSendBeginTranFileDataReq(ClientFileTask _item)
        {
            string tmp = "";
            return this.doSendBeginTranFileDataReq(_item, null, ref tmp);
        }

        /// <summary>
        /// 处理来自ISCP主站的对开始传输文件数据请求的响应
        /// </summary>
        /// <param name="_ackFTB"></param>
        /// <returns></returns>
        public void HandleBeginTransFileResponse(PktAckFileTaskBegin _ackFTB)
        {
            // Responses for FileIds no longer listed are logged and otherwise ignored.
            ClientFileTask task = this.GetFileTaskByFileId((int)_ackFTB.FileID);
            if (null == task)
            {
                this.logger.PublishMsg(LogLevel.INFO, "FileID为:" + _ackFTB.FileID + "的旧文件任务在D-COM上不存在，忽略该开始文件传输响应。");
                return;
            }
            // Accepted: an ack entry is added, which SendFileData reads for uploads and
            // FindResponseBeginClientFileTask finds, while the sent entry stays. Refused: the
            // status becomes FAIL and the sent entry is removed, so manualDownloadFile can reset
            // the task and a later begin request is allowed.
            if (0 == _ackFTB.RetCode)
            {
                //将此进行开始传输文件的文件放到一个队列中供2级优先级任务进行传输使用
                ResponseBeginClientFileTask rbcft = new ResponseBeginClientFileTask();
                rbcft.TaskData = task;
                rbcft.RetCode = _ackFTB.RetCode;
                this.updateAckBeginFileTaskReqsBuffer(rbcft, true);
                if (task.CFTInfo.IsDownload)
                {
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站的开始传送文件数据响应，" + task.CFTInfo.ClientFileFullName + "文件开始进行下载文件数据");
                }
                else
                {
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站的开始传送文件数据响应，" + task.CFTInfo.ClientFileFullName + "文件开始进行上传文件数据");
                }
            }
            else
            {
                task.CFTInfo.Status = FileTaskStatus.FAIL;
                // 从开始传输文件请求队列中删除文件任务
                this.updateSentBeginFileTaskReqsBuffer(task, false);
                if (task.CFTInfo.IsDownload)
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "收到来自ISCP主站的开始传送文件数据响应，" + task.CFTInfo.ClientFileFullName
                        + "文件开始进行下载文件数据失败，原因:" + WSMsgList.GetMsg(_ackFTB.RetCode));
                }
                else
                {
                    this.logger.PublishMsg(LogLevel.FATAL, true, "收到来自ISCP主站的开始传送文件数据响应，" + task.CFTInfo.ClientFileFullName
                        + "文件开始进行上传文件数据失败，原因:" + WSMsgList.GetMsg(_ackFTB.RetCode));
                }
            }


        }
        /// <summary>
        /// 处理来自主站服务器结束文件任务(中止文件数据传输)的响应
        /// </summary>
        /// <param name="_ackFTS"></param>
        public void HandleEndingFileTaskTxResponse(PktAckFileTaskStop _ackFTS)
        {
            // On success the FileId is removed from both request lists even when the task is no
            // longer listed; on failure both lists keep their entries and only a log line is
            // written.
            ClientFileTask task = this.GetFileTaskByFileId((int)_ackFTS.FileID);
            if (0 == _ackFTS.RetCode)
            {
                if (task == null)
                {
                    // Built from a FileTaskInfo holding only the FileID, which is all the two
                    // removal helpers compare.
                    task = new ClientFileTask(new FileTaskInfo { FileID = _ackFTS.FileID });
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站的终止文件响应，终止传输FileID为" + task.CFTInfo.FileId + "文件数据成功");
                }
                else
                {
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站的终止文件响应，终止传输" + task.CFTInfo.ClientFileFullName + "文件数据成功");
                }

                //从未处理的开始传输文件请求队列中删除指定的请求
                this.updateSentBeginFileTaskReqsBuffer(task, false);

                //从已经处理的开始传输文件请求队列中删除指定的请求
                ResponseBeginClientFileTask rbcft = new ResponseBeginClientFileTask();
                rbcft.TaskData = task;
                rbcft.RetCode = 0;
                this.logger.PublishMsg(LogLevel.INFO, rbcft.TaskData.CFTInfo.ClientFileName + "文件接收到停止传送文件数据响应，移除开始传输文件响应");
                this.updateAckBeginFileTaskReqsBuffer(rbcft,false);
            }
            else
            {
                // An unknown task is named by its FileID in the failure message.
                string taskName = (null != task) ? task.CFTInfo.ClientFileFullName : ("FileID为" + _ackFTS.FileID + "的");
                this.logger.PublishMsg(LogLevel.FATAL, true, "收到来自ISCP主站的终止文件响应，终止传输" + taskName
                    + "文件数据失败，原因:" + WSMsgList.GetMsg(_ackFTS.RetCode));
            }
            // For a listed task, any status but COMPLETE becomes FAIL, which takes it out of
            // SendFileData and out of promotion; for uploads the station's CurFileLen is stored as
            // ReceivedLength; the stop flag is cleared so a later stop can be sent.
            if (null != task)
            {
                lock (task.CFTInfo.HasSentFileTaskStopReq)
                {
                    if (FileTaskStatus.COMPLETE != task.CFTInfo.Status) // Can not be COMPLETE
                    {
                        task.CFTInfo.Status = FileTaskStatus.FAIL; // 脱离循环
                        this.logger.PublishMsg(LogLevel.INFO, true, "HandleEndingFileTaskTxResponse,停止文件任务传输，文件任务状态:"
                            + task.CFTInfo.Status);
                    }
                    //更新上传文件的已经传输的断点文件长度
                    if (!task.CFTInfo.IsDownload)
                    {
                        // CurFileLen is the length the station reports holding for this upload
                        // when it stopped.
                        task.CFTInfo.MyFileTask.ReceivedLength = _ackFTS.CurFileLen;
                    }
                    task.CFTInfo.HasSentFileTaskStopReq = false;
                }
            }

            //若是前端通过UploadLog请求的停止传输文件，则将对应的响应加入列表，表示已经得到对应请求的响应；
            //若是通过其他请求得到的终止传输文件的响应，则无需加入，直接丢弃该响应。
            if (DCOMSystemBizFlag.QUERYID_DCOM != _ackFTS.QueryID)
            {
                TempBuffer.GetInstance().UpdateAckFileTaskStopList(_ackFTS, true);
            }
        }
        /// <summary>
        /// 从主站接收上传文件请求响应，处理自动上传文件的标志文件并记录结果
        /// </summary>
        /// <param name="_ackRUF"></param>
        public void ResponseUploadFileReq(PktAckReqUploadFile _ackRUF)
        {
            //根据消息响应找到原始上传文件请求消息体
            PktReqUploadFile reqUploadFileMsg = TempBuffer.GetInstance().FindReqUploadFile(_ackRUF.QueryID);

            //如果是自动上传文件且请求失败,要删除TX文件并生成FAIL文件
            if (!string.IsNullOrEmpty(_ackRUF.ReadyFileName))
            {
                //需要去掉文件名中的".RDY"
                string tmp = reqUploadFileMsg.ReadyFileName;
                // The ready name comes from the stored request and loses four characters for .RDY:
                // X.DBF.RDY becomes X.DBF, to which .TX or .FAIL is then appended.
                string tmpFileName = tmp.Substring(0, tmp.Length - ".RDY".Length);
                if (_ackRUF.RetCode != 0)
                {
                    // On refusal the .TX marker is deleted and a .FAIL file holding the station's
                    // message is written, the same marker HandleUploadFileTaskReq writes on its
                    // own failures.
                    File.Delete(tmpFileName + ".TX");
                    //创建一个失败文件
                    StreamWriter sr = new StreamWriter(tmpFileName + ".FAIL");
                    sr.WriteLine(WSMsgList.GetMsg(_ackRUF.RetCode));
                    sr.Close();
                }
            }

            // The task with the requested name gets HasSentCreateFileTaskReq cleared whatever the
            // outcome, so manualDownloadFile may send again.
            ClientFileTask tempTask = this.findClientFileTaskByFileName(this.clientFileTaskList, reqUploadFileMsg.ClientFileName);
            if (null != tempTask)
            {
                tempTask.CFTInfo.HasSentCreateFileTaskReq = false;
            }

            if (0 == _ackRUF.RetCode)
            {
                this.logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站的建立上传文件任务响应，请求建立上传" + reqUploadFileMsg.ClientFileName + "文件任务成功");
            }
            else
            {
                this.logger.PublishMsg(LogLevel.FATAL, true, "收到来自ISCP主站的建立上传文件任务响应，请求建立上传" + reqUploadFileMsg.ClientFileName
                    + "文件任务失败，原因:" + WSMsgList.GetMsg(_ackRUF.RetCode));
            }

            // Requests made with QUERYID_DCOM only have their stored request dropped; any other
            // query id also gets the reply queued in TempBuffer under that id.
            if (DCOMSystemBizFlag.QUERYID_DCOM == _ackRUF.QueryID)
            {
                TempBuffer.GetInstance().UpdateReqUpldFileList(reqUploadFileMsg, false);
                return;
            }
            TempBuffer.GetInstance().UpdateReqUpldFileList(reqUploadFileMsg, false);
            TempBuffer.GetInstance().UpdateAckReqUpldFileList(_ackRUF, true);
        }

        /// <summary>
        /// 处理来自ISCP主站的上传文件完成响应
        /// </summary>
        /// <param name="_auffPkt"></param>
        public void HandleFileUpldFinishResp(PktAckUploadFileFinish _auffPkt)
        {
            // An unknown FileId is logged as a successful upload and otherwise ignored.
            ClientFileTask task = this.GetFileTaskByFileId((int)_auffPkt.FileID);
            if (null == task)
            {
                this.logger.PublishMsg(LogLevel.INFO, true, "收到自ISCP主站的上传文件完成响应，上传文件(FileID:" + _auffPkt.FileID + ")成功");
                return;
            }

            // The finish flag is cleared first; RetCode 0 makes the task COMPLETE and any other
            // value FAIL, and in both cases the task leaves both request lists, which ends its
            // upload.
            task.CFTInfo.HasSentUpldFileOKReq = false;
            if (0 == _auffPkt.RetCode)
            {
                task.CFTInfo.Status = FileTaskStatus.COMPLETE;
            }
            else
            {
                task.CFTInfo.Status = FileTaskStatus.FAIL;
                this.logger.PublishMsg(LogLevel.INFO, true, "HandleFileUpldFinishResp,停止文件任务传输，文件任务状态:" + task.CFTInfo.Status);
            }

            //从未处理的开始传输文件请求队列中删除指定的请求
            this.updateSentBeginFileTaskReqsBuffer(task, false);

            //从已经处理的开始传输文件请求队列中删除指定的请求
            ResponseBeginClientFileTask rbcft = new ResponseBeginClientFileTask();
            rbcft.TaskData = task;
            rbcft.RetCode = 0;
            this.updateAckBeginFileTaskReqsBuffer(rbcft, false);

            // Only 0, 200, 621 and -1 get a line here; other codes are reported only through the
            // FAIL status message above.
            switch (_auffPkt.RetCode)
            {
                case 0:
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到自ISCP主站的上传文件完成响应，上传" + task.CFTInfo.ClientFileName + "文件(FileID:" + _auffPkt.FileID + ")成功");
                    break;
                case 200:
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到自ISCP主站的上传文件完成响应，上传" + task.CFTInfo.ClientFileName + "文件(FileID:" + _auffPkt.FileID + ")失败，原因:数据库错误(返回码:200)");
                    break;
                case 621:
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到自ISCP主站的上传文件完成响应，上传" + task.CFTInfo.ClientFileName + "文件(FileID:" + _auffPkt.FileID + ")失败，原因:长度不完整(返回码:621)");
                    break;
                case -1:
                    this.logger.PublishMsg(LogLevel.INFO, true, "收到自ISCP主站的上传文件完成响应，上传" + task.CFTInfo.ClientFileName + "文件(FileID:" + _auffPkt.FileID + ")失败，原因:其他错误(返回码:-1)");
                    break;
            }
        }

        /// <summary>
        /// 查找文件任务列表中是否存在指定文件名的文件任务
        /// </summary>
        /// <param name="_clientFileName"></param>
        /// <param name="_clientFileTask"></param>
        /// <returns></returns>
        public bool ExistSameUploadFileTask(string _clientFileName, out ClientFileTask _clientFileTask)
        {
            // Matches tasks of either direction by ClientFileName, ignoring case, under the list
            // lock; _clientFileTask is null when nothing matches.
            bool exist = false;
            _clientFileTask = null;
            lock (this.clientFileTaskList)
            {
                ClientFileTask found = null;
                found = this.findClientFileTaskByFileName(this.clientFileTaskList, _clientFileName);
                if (found != null)
                {
                    exist = true;
                    _clientFileTask = found;
                }
            }
            return exist;
        }

        /// <summary>
        /// 移除指定文件任务（同名文件任务），传输中的先请求终止传输
        /// </summary>
        /// <param name="_fileFileTask"></param>
        /// <param name="_queryID"></param>
        /// <returns></returns>
        public bool RemoveFileTask(ClientFileTask _fileFileTask, string _queryID)
        {
            // Passing -1 for both IDs makes the removal match by name alone, so every task with
            // this ClientFileName goes, in either direction. Returns true when one of them was in
            // transfer. The list lock is held during the removal.
            lock (this.clientFileTaskList)
            {
                return this.removeOldSameFileTask(_fileFileTask.CFTInfo.ClientFileName, -1, -1, _queryID);
            }
        }

        /// <summary>
        /// 判断文件任务是否已发送开始传输请求
        /// </summary>
        /// <param name="_clientFileTask"></param>
        /// <returns></returns>
        public bool FileTaskIsTx(ClientFileTask _clientFileTask)
        {
            // True from a successful begin request until a stop response, an upload finish, a
            // completed download or a refused begin removes the FileId from sentBeginFileTaskReqs.
            return this.hasSentBeginTranFileDataReq(_clientFileTask);
        }
    }
}

/*
 * Wraps one server-side FileTaskInfo record and adds the client's view of that transfer: its
 * direction, its local path, its progress and whether it is complete. MyFileTask must be set
 * before almost any other member is read, because they all dereference myFileTask. The local path
 * is resolved once and cached. While a download is incomplete it is written to that path with
 * ".mid" appended, and IsCompleted renames the file once its length matches FileLength.
 * CurrentPosition, IsCompleted, CloseFilePersisting and CheckDownloadFile lock on the wrapped
 * task, and they share the writer pair that OpenFileToPersist opens.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Entity.WanM;
using System.IO;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using System.Web;
using System.Collections;

namespace MISAREN.DCOM.FileTranTask
{
    public class ClientFileTaskInfo
    {
        /// <summary>
        /// Progress unboxes this field as Boolean, so it must only ever hold a bool, or the cast
        /// throws and Progress falls back to 0.
        /// </summary>
        public Object HasSentUpldFileOKReq = false;
        public Object HasSentFileTaskStopReq = false;
        private string innerFilePath = "";
        private FileTaskInfo myFileTask;
        public FileTaskInfo MyFileTask
        { 
            get { return myFileTask; }
            set { myFileTask = value; }
        }

        public FileTaskStatus Status;

        public string ClientFileName { get { return myFileTask.ClientFileName; } }
        public string Attachment { get { return myFileTask.Attachment; } }
        public int ServerStatus { get { return myFileTask.FileStatus; } }

        public Boolean _HasRecvUpldFileOKAck;
        public Boolean HasSentCreateFileTaskReq; //是否已经发送了FileTaskService.CreateFileTask请求
        public Object TreeNode;//客户端界面与当前文件元数据对应的节点，或者TreeNode或者ListViewItem
        public FileStream DownloadedFileStrm;
        public BinaryWriter DownloadedBinWrter;

        public bool IsDownload
        {
            // Download is chosen when the receiver is "PUB" or the logged-in user's name; any
            // other receiver makes this an upload. This needs GlobalBuffer's logged-in user to be
            // set before the first call.
            get {
                if (myFileTask.Receiver == "PUB" || myFileTask.Receiver == GlobalBuffer.GetInstance().LoggedToIscpUser.UserName)
                    return true;
                return false;}
        }

        public string Side
        {
            get { if (IsDownload) return "下载"; return "上传"; }
        }

        public int FileId
        {
            get { return (int)myFileTask.FileID; }
        }

        public string GroupTitle
        {
            get
            {
                // A group without a title of its own is shown by its name.
                string title = GroupName;

                if (GroupName == "PUB" || GroupName == "ATTACH")
                {
                    title = "公告文件";
                }
                else if ("XZGX" == GroupName)
                {
                    title = "更新文件";
                }
                else if ("PUBDATA" == GroupName)
                {
                    title = "现货文件";
                }
                else if ("SQDATA" == GroupName)
                {
                    title = "期权文件";
                }
                else if ("HKDATA" == GroupName)
                {
                    title = "深港通文件";
                }

                return title;
            }
        }

        public string GroupName
        {
            get { return myFileTask.GroupName; }
        }
        /// <summary>
        /// Downloads return int.MaxValue, so ClientFileTaskComparer puts them before every upload.
        /// An upload takes the priority of its matching type configuration, or 0 when no entry
        /// matches.
        /// </summary>
        public int Priority
        {
            get 
            {
                if (IsDownload)
                {
                    return int.MaxValue;
                }
                if (TypeConfig == null)
                {
                    return 0;
                }
                return TypeConfig.priority;
            }
        }

        public FileTypeConfig TypeConfig
        {
            get
            {
                // Makes a linear scan over keys of the form "type@group" and returns the first
                // entry whose two parts both equal this task's TypeName and GroupName. A key
                // without '@' makes strs[1] throw IndexOutOfRangeException.
                foreach (KeyValuePair<string, FileTypeConfig> kv in ConfigInfoXML.GetInstance().Get_TypeInfoConfigValue())
                {
                    string[] strs = kv.Key.ToString().Split(new char[]{'@'});
                    string typeName = strs[0];
                    string groupName = strs[1];
                    FileTypeConfig ftc = kv.Value;//优先级、最大值、提醒上限
                    if (this.TypeName == typeName && this.GroupName == groupName)
                    {
                        return ftc;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The first eight characters of _fileTime are read as four year digits, two month digits
        /// and two day digits. A shorter string throws. The dated subfolder name comes from the
        /// configured short-date format, and the folder is created if it is missing.
        /// </summary>
        private string LocalDirOfFileToBeDownload(string _baseDir, string _fileTime)
        {
            string dir = "";
            DateTime fileTime = new DateTime(int.Parse(_fileTime.Substring(0, 4)), int.Parse(_fileTime.Substring(4, 2)), int.Parse(_fileTime.Substring(6, 2)));
            string mydateStr = ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
            dir = _baseDir + @"\" + fileTime.ToString(mydateStr);

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        public string ClientFileFullName
        {
            get { return InnerFilePath; }
        }

        //拼接目录与文件名，并确认结果仍位于该目录之下
        private static string CombineInDir(string _dir, string _fileName)
        {
            // The returned path is the plain concatenation, not the normalised one. Only the check
            // below uses normalised paths.
            string basePath = _dir + @"\";
            string fullPath = basePath + _fileName;
            string fullBase = Path.GetFullPath(basePath);
            // A trailing separator is added to the base so that a sibling directory sharing the
            // prefix does not pass. For example, "D:\Ann" would otherwise accept "D:\Annex\x".
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            // For example, dir "D:\Ann" with name "..\x.txt" resolves to "D:\x.txt". That does not
            // start with "D:\Ann\", so an IOException is thrown. The comparison ignores case.
            if (!Path.GetFullPath(fullPath).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("文件名不在目标目录内：" + _fileName);
            }
            return fullPath;
        }

        /// <summary>
        /// Picks the base directory by direction and group. PUB and ATTACH downloads go under the
        /// announcement base in a dated subfolder. XZGX downloads go directly into the update
        /// directory, other downloads go under the business base in a dated subfolder, and uploads
        /// come from SendFileDir. The result is stored in innerFilePath as well as returned.
        /// </summary>
        private string generateInnerFilePath()
        {
            if (IsDownload)//下载
            {
                string announceDir = "";
                string hubFileDir = "";
                string updateFileDir = "";
                if ("PUB" == myFileTask.GroupName || "ATTACH" == myFileTask.GroupName)
                {
                    announceDir = LocalDirOfFileToBeDownload(ConfigInfoXML.GetInstance().AnnounceFileBaseDir,myFileTask.FileTime);
                    innerFilePath = CombineInDir(announceDir, myFileTask.ClientFileName);
                    return innerFilePath;
                }
                if ("XZGX" == myFileTask.GroupName)
                {
                    updateFileDir = ConfigInfoXML.GetInstance().UpdateFileDir;
                    innerFilePath = CombineInDir(updateFileDir, myFileTask.ClientFileName);
                    return innerFilePath;
                }
                
                hubFileDir = LocalDirOfFileToBeDownload(ConfigInfoXML.GetInstance().BizFileBaseDir, myFileTask.FileTime);
                innerFilePath = CombineInDir(hubFileDir, myFileTask.ClientFileName);
                return innerFilePath;
            }
			else
            {
                innerFilePath = CombineInDir(ConfigInfoXML.SendFileDir, myFileTask.ClientFileName);
                // The client file name goes up upper-cased, while the copy in Send keeps the case of its source.
                if (!File.Exists(innerFilePath))
                    innerFilePath = Array.Find(Directory.GetFiles(ConfigInfoXML.SendFileDir), f => 0 == string.Compare(Path.GetFileName(f), myFileTask.ClientFileName, true)) ?? innerFilePath;
                return innerFilePath;
            }
        }

        /// <summary>
        /// An empty cache triggers generation. After that the path stays fixed, even if MyFileTask
        /// is later replaced, because the setter does not clear innerFilePath.
        /// </summary>
        private string InnerFilePath
        {
            get 
            {
                if (string.IsNullOrEmpty(innerFilePath))
                {
                    innerFilePath = generateInnerFilePath();
                }
                return innerFilePath;
            }
        }

        //获得下载或者上传文件的物理路径
        public string FilePath
        {
            get
            {
                string tmp = InnerFilePath;//创建本地目录是幂等的                
                // Reading FilePath evaluates IsCompleted, which can delete or rename files on disk
                // as a side effect.
                if (!IsCompleted && IsDownload)
                {
                    tmp += ".mid";
                }
                return tmp;

            }

            
        }


        public string TypeName
        {
            get { return myFileTask.TypeName; }
        }
        public string Sender
        {
            get { return myFileTask.Sender; }
        }
        public string Receiver
        {
            get { return myFileTask.Receiver; }
        }
        public long FileLength
        {
            get { return (long)myFileTask.FileLength; }
        }
        public long HubFileLen
        {
            get { return (long)myFileTask.ReceivedLength; }
            set { myFileTask.ReceivedLength = (ulong)value; }
        }

        public DateTime FileTime
        {
            get { return ConvFunc.FromStringToDateTime(myFileTask.FileTime); }
        }

        public bool IsAutoDownload
        {
            get {
                if (myFileTask.IsAutoDownload == "Y")
                    return true;
                return false;
            }
        }
        public bool IsCompleted
        {
            get
            {
                // CurrentPosition locks the same object again. Monitor locks are reentrant, so
                // that nested lock does not block.
                lock (myFileTask)
                {
                    //通过临时.Mid文件名后缀来区分文件是否下载完毕
                    //以 InnerFilePath为基础判断处理
                    if (IsDownload)
                    {                        
                        //1、如果文件已经下载完成，确保删掉了.mid文件
                        if (File.Exists(InnerFilePath) && CurrentPosition == FileLength)
                        {
                            // CurrentPosition returns the final file's length only when its write
                            // time is within 3 s of FileTime, and otherwise returns 0. A file with
                            // the wrong timestamp therefore fails this case unless FileLength is
                            // also 0.
                            try
                            {
                                if (File.Exists(InnerFilePath + ".mid"))
                                {
                                    File.Delete(InnerFilePath + ".mid");
                                    GlobalBuffer.GetInstance().Logger.PublishMsg(Log.LogLevel.INFO, "文件已经下载到DCOM，删除.mid临时中间文件：" + InnerFilePath + ".mid");
                                }
                            }
                            catch (Exception e)
                            { }
                            return true;
                        }
                        //2、InnerFilePath存在，但是长度不是MyFilesize，上次下载不完整，先删了
                        if (File.Exists(InnerFilePath) && CurrentPosition != FileLength)
                        {
                            try
                            {
                                File.Delete(InnerFilePath);
                                // A .mid whose length already equals FileLength is kept. A missing
                                // .mid, or one of any other length, is deleted. Either way the
                                // call reports not complete.
                                if (!File.Exists(InnerFilePath + ".mid") || new System.IO.FileInfo(InnerFilePath + ".mid").Length != FileLength)
                                    File.Delete(InnerFilePath + ".mid");
                                GlobalBuffer.GetInstance().Logger.PublishMsg(Log.LogLevel.INFO, "删除旧的已经下载到DCOM的文件(包括.mid临时中间文件)：" + InnerFilePath);
                            }
                            catch (Exception e) 
                            { }
                            return false;
                        }

                        //3、InnerFilePath.mid文件存在且长度正确，判定下载完整

                        if (File.Exists(InnerFilePath + ".mid") && CurrentPosition == FileLength)
                        {
                            // Cases 1 and 2 return whenever the final file exists. At this point
                            // CurrentPosition therefore came from the open stream or from the .mid
                            // length.
                            if (File.Exists(InnerFilePath))
                            {
                                try
                                {
                                    File.Delete(InnerFilePath);
                                    GlobalBuffer.GetInstance().Logger.PublishMsg(Log.LogLevel.INFO, ".mid临时中间文件接收完毕，删除上次下载的该文件");
                                }
                                catch (Exception e) 
                                { }
                            }

                            // The writer must be flushed and closed before the timestamp is set
                            // and the file moved. Otherwise the Move fails on the open handle, and
                            // the download is not reported complete.
                            if (null != DownloadedFileStrm)
                            {
                                DownloadedBinWrter.Flush();
                                DownloadedFileStrm.Flush();
                                DownloadedBinWrter.Close();
                                DownloadedFileStrm.Close();

                                DownloadedFileStrm = null;
                                DownloadedBinWrter = null;
                            }
                            // Stamping FileTime on the file lets CurrentPosition's 3-second check
                            // accept the renamed file on later calls, so those calls take case 1.
                            File.SetLastWriteTime(InnerFilePath + ".mid", FileTime);
                            //如果存在InnerFilePath.mid文件，将文件名的Mid修改掉:
                            try
                            {
                                File.Move(InnerFilePath + ".mid", InnerFilePath);
                                GlobalBuffer.GetInstance().Logger.PublishMsg(Log.LogLevel.INFO, "文件下载完成，去掉.mid文件名后缀：" + InnerFilePath);
                            }
                            catch (Exception e) 
                            { return false; }
                            return true;//说明下载完成
                        }

                        //其它情况，说明当前下载任务与服务器Hub上的任务不符                      
                        return false;
                    }
                    else //上载当文件当前长度Position等于文件总长度MyFileSize，认为任务完成
                    {
                        // Uploads compare against the length the server reports as received, not
                        // against anything on disk.
                        if (CurrentPosition == FileLength)
                        {
                            return true;
                        }
                        return false;

                    }
                }  
            }
        }

        public string FileName
        {
            get
            {
                return Path.GetFileName(InnerFilePath);
            }
        }
        public long CurrentPosition
        {
            get
            {
                // The order of checks is: the open stream's length, then the final file (counted
                // only if its write time is within 3 s of FileTime), then the .mid length, then 0.
                // For example, a final file written 2 s after FileTime counts at full length,
                // while one written 5 s after counts as 0.
                if (IsDownload)
                {
                    lock (MyFileTask)
                    {
                        //下载文件正在下载中
                        if (null != DownloadedFileStrm)
                        {
                            return DownloadedFileStrm.Length;
                        }
                        //1. 考察InnerFilePath是否存在，如果存在，且长度符合, 
                        if (File.Exists(InnerFilePath))
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(InnerFilePath);

                            //需要检查一下文件时间以判断是否是同一个文件
                            TimeSpan  ts = FileTime - fi.LastWriteTime;
                            if (fi.Exists && (Math.Abs(ts.TotalSeconds) <= 3))//如果不是同一个文件认为Position是0
                            {
                                return fi.Length;//从实际文件中获得长度
                            }
                            else
                            {
                                return 0L;
                            }
                        }
                        //2. 考察InnerFilePath.mid文件正在下载中
                        else if (File.Exists(InnerFilePath + ".mid"))
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(InnerFilePath+".mid");
                            return fi.Length;//从实际文件中获得长度
                        }

                        else return 0L;
                    }
                }
                else//上传文件总是以服务器hub端文件当前位置为准
                {
                    return (long)myFileTask.ReceivedLength;
                }
            }
        }

        public int Progress
        {
            get
            {
                double progress;
                // An empty file shows 100 when IsCompleted holds and 0 otherwise. Evaluating
                // IsCompleted here may also finish the rename.
                if (FileLength == 0L)//服务器端文件长度为0时，已完成则进度为100%
                {
                    if (this.IsCompleted)
                    {
                        progress = 100.0;
                    }
                    else
                    {
                        progress = 0.0;
                    }
                }
                else
                {
                    try
                    {
                        // The percentage is truncated toward zero. For example, 1023 of 2048 bytes
                        // gives 49.95, which is shown as 49.
                        progress = (Convert.ToDouble(CurrentPosition) / Convert.ToDouble(FileLength)) * 100;

                        //上传文件已发送OK请求时，进度显示为99%
                        if ((int)progress == 100 && !IsDownload)
                        {
                            // Once the upload-OK request has been sent, a full upload shows 99
                            // instead of 100.
                            if ((Boolean)HasSentUpldFileOKReq)
                            {
                                progress = 99;
                            }
                        }

                    }
                    catch
                    {
                        // Any exception from reading the position, touching the files, or unboxing
                        // the flag yields 0.
                        progress = 0.0;

                    }
                }
                return (int)progress;
            }

        }

        public string ProgressString
        {
            get
            {
                // The number is left-padded to three characters, so 5 becomes "  5%" and 100
                // becomes "100%".
                return Progress.ToString().PadLeft(3, ' ') + "%";
            }
        }

        public void CloseFilePersisting()
        {

            // The writer is flushed before the stream so that its buffered bytes reach the stream
            // before both are closed.
            lock (myFileTask)
            {
                if (null != DownloadedFileStrm)
                {
                    DownloadedBinWrter.Flush();
                    DownloadedFileStrm.Flush();
                    DownloadedBinWrter.Close();
                    DownloadedFileStrm.Close();

                    DownloadedFileStrm = null;
                    DownloadedBinWrter = null;

                    // FilePath is read after the stream is closed. If the .mid has reached full
                    // length, IsCompleted renames it here and the timestamp goes onto the final
                    // file; otherwise the timestamp goes onto the .mid.
                    File.SetLastWriteTime(FilePath, FileTime);
                }

            }
        }

        /// <summary>
        /// Does nothing while a stream is already open. Otherwise it opens FilePath, which is the
        /// .mid path while a download is incomplete. OpenOrCreate opens with the position at 0, so
        /// writes start at the beginning unless the caller seeks.
        /// </summary>
        public void OpenFileToPersist()
        {
            {
                if(null == DownloadedFileStrm)
                {
                    DownloadedFileStrm = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                    DownloadedBinWrter = new BinaryWriter(DownloadedFileStrm);
                }
            }
        }

        //判断如果Client端文件存在，如果文件长度和服务器端上传完毕的文件相等，说明是传过来了但客户端先下载过，服务端
        //还没有删除，服务器端可以删除掉服务器端的文件
        public bool CheckDownloadFile()
        {

            lock (myFileTask)
            {
                // The check uses FilePath, so an incomplete download is judged by its .mid file.
                System.IO.FileInfo fi = new System.IO.FileInfo(FilePath);
                if (!fi.Exists)
                {
                    return true;//按照这个判断，如果服务器端文件还没有生成
                }
                TimeSpan ts = fi.LastWriteTime - FileTime;

                // Returns true only when the local file's write time is within 3 s of FileTime and
                // its length does not exceed FileLength. An older or longer file returns false.
                if (Math.Abs(ts.TotalSeconds) <= 3 && fi.Length <= FileLength)
                {
                    return true;
                }
                return false;
            }

        }
    }

    public class ClientFileTaskComparer : IComparer
    {
        #region IComparer 成员

        /// <summary>
        /// Returns a positive value when b outranks a, so tasks sort by descending Priority.
        /// Arguments that are not ClientFileTask become null and throw on CFTInfo.
        /// </summary>
        int IComparer.Compare(object _a, object _b)
        {
            ClientFileTask a = _a as ClientFileTask;
            ClientFileTask b = _b as ClientFileTask;
            return b.CFTInfo.Priority - a.CFTInfo.Priority;
        }

        #endregion

        
        public static ClientFileTaskComparer GetComparer()
        {
            // Each call returns a new comparer; the comparer keeps no state.
            return new ClientFileTaskComparer();
        }
    }
}

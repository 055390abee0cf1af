/*
 * Each public method forwards its call to the handler attached to the matching event and returns
 * that handler's result, or a fixed fallback value when nothing is subscribed. Other components
 * subscribe with +=, and callers go through the wrapper methods, because only this class can raise
 * the events. The delegate types nested at the end fix every signature. The class keeps no data
 * besides the event handler lists, so each setting, path and file list lives with whichever
 * component handles the event. Two notification methods run their handlers asynchronously; all
 * other wrappers run handlers on the caller's thread and block until they return.
 */
namespace MISAREN.DCOM.ControlerInterface
{
    using MISAREN.DCOM.Entity;
    using MISAREN.DCOM.Entity.XMLStreamUI;
    using MISAREN.Log;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// These are field-like events, so outside code can only add or remove handlers. When several
    /// handlers are attached to an event whose delegate returns a value, all of them run in
    /// subscription order and the wrapper sees only the last one's value: handlers returning 100
    /// and then 200 make GetSendRate return 200.
    /// </summary>
    public class CTLInterface
    {
        /// <summary>
        /// For setter events whose delegates return int, the number travels back unchanged through
        /// the wrapper. Its meaning is decided by the subscribed handler, not by this class.
        /// </summary>
        public event SetStoreFileDateCountDgt SetStoreFileDateCountEvent;

        public event SaveConfigDgt SaveConfigEvent;

        public event SetSignKeyPathDgt SetSignKeyPathEvent;

        public event SetSignCertPathDgt SetSignCertPathEvent;

        public event SetServerAddressDgt SetServerAddressEvent;

        public event SetSendRateDgt SetSendRateEvent;

        public event SetCertModeDgt SetCertModeEvent;

        public event SetCaCertPathDgt SetCaCertPathEvent;

        public event SetAutoUploadFileDirDgt SetAutoUploadFileDirEvent;

        public event SetAutoDnldMDTypeFileDgt SetAutoDnldMDTypeFileEvent;

        /// <summary>
        /// This delegate returns bool, but SetAutoBackup is void and drops that value. SetUseEKey
        /// does the same with SetUseEKeyEvent, and SetCertMode does the same with the int from
        /// SetCertModeEvent.
        /// </summary>
        public event SetAutoBackupDgt SetAutoBackupEvent;

        public event SetAnnounceFileBaseDirDgt SetAnnounceFileBaseDirEvent;

        public event SetUseEKeyDgt SetUseEKeyEvent;

        public event SetBizFileBaseDirDgt SetBizFileBaseDirEvent;

        public event SnapshotFileStatusInfoDgt SnapshotFileStatusInfoEvent;

        public event ServiceTimeUpdateDgt ServiceTimeUpdateEvent;

        public event SetEncKeyPathDgt SetEncKeyPathEvent;

        public event SetEncCertPathDgt SetEncCertPathEvent;

        public event DownloadOutdatedFileDgt DownloadOutdatedFileEvent;

        public event DownloadManualDnldTypeFileDgt DownloadManualDnldTypeFileEvent;

        /// <summary>
        /// DownloadConfigFileOK raises this event on a thread pool thread, so handlers must not
        /// assume they run on the caller's thread or a UI thread.
        /// </summary>
        public event DownloadConfigFileOKDgt DownloadConfigFileOKEvent;

        public event DownloadConfigFileDgt DownloadConfigFileEvent;

        /// <summary>
        /// DownloadAuthListFileOK raises this event asynchronously in the same way, so the same
        /// threading rule applies to its handlers.
        /// </summary>
        public event DownloadAuthListFileOKDgt DownloadAuthListFileOKEvent;

        public event SetIsLogXMLDataDgt SetIsLogXMLDataEvent;

        public event SetXMLStrmUIUserInfoDgt SetXMLStrmUIUserInfoEvent;

        public event SyncDCOMMainPC_GetDataDgt SyncDCOMMainPC_GetDataEvent;

        public event GetSignKeyPathDgt GetSignKeyPathEvent;

        public event GetSignCertPathDgt GetSignCertPathEvent;

        public event GetServerAddressDgt GetServerAddressEvent;

        public event GetISTUploadFileDirDgt GetISTUploadFileDirEvent;

        public event GetCertModeDgt GetCertModeEvent;

        public event GetCaCertPathDgt GetCaCertPathEvent;

        public event GetAutoUploadFileDirDgt GetAutoUploadFileDirEvent;

        public event GetAutoDnlMDTypeFileDgt GetAutoDnldMDTypeFileEvent;

        public event GetAutoBackupDgt GetAutoBackupEvent;

        public event GetAnnounceFileBaseDirDgt GetAnnounceFileBaseDirEvent;

        public event GetUseEKeyDgt GetUseEKeyEvent;

        public event GetBizFileBaseDirDgt GetBizFileBaseDirEvent;

        public event GetStoreFileDateCountDgt GetStoreFileDateCountEvent;

        public event GetSendRateDgt GetSendRateEvent;

        public event SetRecvRateDgt SetRecvRateEvent;

        public event GetRecvRateDgt GetRecvRateEvent;

        public event GetIsLogXMLDataDgt GetIsLogXMLDataEvent;

        public event GetXMLStrmUIUserDgt GetXMLStrmUIUserEvent;

        public event SyncDCOMMainPC_QueryDgt SyncDCOMMainPC_QueryEvent;

        /// <summary>
        /// GetLSNumSegEvent backs the two-argument GetLSNum overload and GetLSNumEvent backs the
        /// one-argument overload. Subscribing to only one leaves the other overload returning its
        /// fallback.
        /// </summary>
        public event GetLSNumSegDgt GetLSNumSegEvent;

        public event GetLSNumDgt GetLSNumEvent;

        public event GetInstFileDiresDgt GetInstFileDiresEvent;

        public event SetInstGroupInfoDgt SetInstGroupInfoEvent;

        public event GetFileTransPercentDgt GetFileTransPercentEvent;

        public event GetEncKeyPathDgt GetEncKeyPathEvent;

        public event GetEncCertPathDgt GetEncCertPathEvent;

        public event ExeGCDgt ExeGCEvent;

        /// <summary>
        /// DisplayMsg raises this event with a message text and a LogLevel. Unlike the other
        /// events, its name does not match its delegate type name.
        /// </summary>
        public event PublishMsgDgt DisplayMsgEvent;

        public event GetBizFileListDgt GetBizFileListEvent;

        public event LoginToISCPDgt LoginToISCPEvent;

        public event LogOffFromISCPDgt LogOffFromISCPEvent;

        public event OnLinkOKDgt OnLinkOKEvent;

        public event UploadLogToISCPDgt UploadLogToISCPEvent;

        public event UserIsLoginDgt UserIsLoginEvent;

        /// <summary>
        /// InitialDCOMSystem is the only wrapper that calls its event without a null check, so a
        /// handler must be subscribed to this event before that method runs.
        /// </summary>
        public event InitialDCOMSystemDgt InitialDCOMSystemEvent;



        /// <summary>
        /// The date, full file name and file ID are passed to the handler unchanged; nothing here
        /// checks them.
        /// </summary>
        public RSERV_ERR_TYPE DownloadOutdatedFile(DateTime dt, string FileFullName, int FileID)
        {
            // When no handler is attached, the result is default(RSERV_ERR_TYPE), the enum's zero
            // value. The other download wrappers start instead from the explicit RS_ERR_OTHER.
            RSERV_ERR_TYPE er_RSERV_ERR_TYPE = default(RSERV_ERR_TYPE);
            if (this.DownloadOutdatedFileEvent != null)
            {
                er_RSERV_ERR_TYPE = this.DownloadOutdatedFileEvent(dt, FileFullName, FileID);
            }
            return er_RSERV_ERR_TYPE;
        }

        /// <summary>
        /// The call is fire-and-forget: it returns as soon as the handler run is queued and does
        /// not wait for the handlers to finish.
        /// </summary>
        public void DownloadAuthListFileOK()
        {
            if (this.DownloadAuthListFileOKEvent != null)
            {
                // Copying the event to a local first means the lambda calls the handler list as it
                // stood at the null check. Handlers added or removed afterwards do not change this
                // call.
                DownloadAuthListFileOKDgt handlers = this.DownloadAuthListFileOKEvent;
                Action runHandlers = () => handlers();
                // BeginInvoke runs the lambda on a thread pool thread. The null callback means the
                // caller gets no completion notice, and EventArgs.Empty is passed only as the
                // async state object, which the shown code never reads.
                runHandlers.BeginInvoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This uses the same asynchronous local-copy-and-BeginInvoke pattern as
        /// DownloadAuthListFileOK, applied to DownloadConfigFileOKEvent.
        /// </summary>
        public void DownloadConfigFileOK()
        {
            if (this.DownloadConfigFileOKEvent != null)
            {
                DownloadConfigFileOKDgt handlers = this.DownloadConfigFileOKEvent;
                Action runHandlers = () => handlers();
                runHandlers.BeginInvoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 下载指定类型文件
        /// </summary>
        /// <param name="_fileID"></param>
        public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
        {
            // RS_ERR_OTHER is returned untouched when nobody handles the request. An unhandled
            // call therefore reports the same code as a handler that itself returns RS_ERR_OTHER.
            RSERV_ERR_TYPE rslOfActn = RSERV_ERR_TYPE.RS_ERR_OTHER;
            if (this.DownloadManualDnldTypeFileEvent != null)
            {
                rslOfActn = this.DownloadManualDnldTypeFileEvent(_fileID);
            }
            return rslOfActn;
        }

        public RSERV_ERR_TYPE DownloadConfigFile()
        {
            // The fallback is the same as in DownloadManualDnldTypeFile: with no handler, the
            // caller receives RS_ERR_OTHER.
            RSERV_ERR_TYPE rslOfActn = RSERV_ERR_TYPE.RS_ERR_OTHER;
            if (this.DownloadConfigFileEvent != null)
            {
                rslOfActn = this.DownloadConfigFileEvent();
            }
            return rslOfActn;
        }

        /// <summary>
        /// The handler runs synchronously; with no subscriber the call does nothing.
        /// </summary>
        public void ExeGC()
        {
            if (this.ExeGCEvent != null)
            {
                this.ExeGCEvent();
            }
        }

        /// <summary>
        /// 获取一个序列号
        /// </summary>
        /// <param name="_dbType">序列号所在数据库类型</param>
        /// <returns></returns>
        public string GetLSNum(DCOM_DB_TYPE _dbType)
        {
            // The string "-1" is the fallback when no handler is attached, so a caller cannot tell
            // it apart from a handler that itself returns "-1".
            string rslOfActn = "-1";
            if (this.GetLSNumEvent != null)
            {
                rslOfActn = this.GetLSNumEvent(_dbType);
            }
            return rslOfActn;
        }

        /// <summary>
        /// 获取 序列号
        /// </summary>
        /// <param name="num">序列号数量</param>
        /// <returns></returns>
        public List<string> GetLSNum(DCOM_DB_TYPE _dbType, int num)
        {
            // A new empty list is the fallback. When a handler is attached, whatever list it
            // returns replaces this one, and a null from the handler is passed straight through to
            // the caller.
            List<string> rslOfActn = new List<string>();
            if (this.GetLSNumSegEvent != null)
            {
                rslOfActn = this.GetLSNumSegEvent(_dbType, num);
            }
            return rslOfActn;
        }

        public Dictionary<string, EtyInstGroupInfo> GetInstFileDires()
        {
            // A fresh empty dictionary is created on each call and returned when nobody handles
            // it. Otherwise whatever dictionary the handler returns, including null, is passed
            // back as is.
            Dictionary<string, EtyInstGroupInfo> rslOfActn = new Dictionary<string, EtyInstGroupInfo>();
            if (this.GetInstFileDiresEvent != null)
            {
                rslOfActn = this.GetInstFileDiresEvent();
            }
            return rslOfActn;
        }

        /// <summary>
        /// The caller's dictionary is handed to the handler. The method returns 0 without a
        /// handler, otherwise the handler's int.
        /// </summary>
        public int SetInstGroupInfo(Dictionary<string, EtyInstGroupInfo> _fileDires)
        {
            int num = 0;
            if (this.SetInstGroupInfoEvent != null)
            {
                num = this.SetInstGroupInfoEvent(_fileDires);
            }
            return num;
        }

        public int GetFileTransPercent(int _fileID)
        {
            // Without a handler this returns 0, so it cannot be told apart from a handler that
            // reports 0 for the given file ID.
            int rslOfActn = 0;
            if (this.GetFileTransPercentEvent != null)
            {
                rslOfActn = this.GetFileTransPercentEvent(_fileID);
            }
            return rslOfActn;
        }

        public int InitialDCOMSystem()
        {
            // Invoking an event with no subscriber throws NullReferenceException, so a handler
            // must be wired before this call. With several subscribers, all of them run and only
            // the last one's int is returned.
            return this.InitialDCOMSystemEvent();
        }

        public void OnLinkOK()
        {
            // The handler runs synchronously on the caller's thread; the call does nothing when no
            // handler is attached.
            if (this.OnLinkOKEvent != null)
            {
                this.OnLinkOKEvent();
            }
        }

        public int LogOffFromISCP(bool _synch)
        {
            // The _synch flag is passed through untouched. The method returns 0 when no handler is
            // attached.
            int num = 0;
            if (this.LogOffFromISCPEvent != null)
            {
                num = this.LogOffFromISCPEvent(_synch);
            }
            return num;
        }

        public int LoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            // The user name, password and thumbprint go straight to the handler; nothing here
            // checks or keeps them. The result is 0 when no handler is attached.
            int num = 0;
            if (this.LoginToISCPEvent != null)
            {
                num = this.LoginToISCPEvent(_userName, _passWord, _thumbprint);
            }
            return num;
        }

        public void DisplayMsg(string _msg, LogLevel _logLevel)
        {
            // The handler runs on the caller's thread, so a slow message handler delays whoever
            // calls DisplayMsg.
            if (this.DisplayMsgEvent != null)
            {
                this.DisplayMsgEvent(_msg, _logLevel);
            }
        }

        public string GetBizFileBaseDir()
        {
            // An empty string marks an unhandled call. Every string getter in this class uses the
            // same "" fallback.
            string str = "";
            if (this.GetBizFileBaseDirEvent != null)
            {
                str = this.GetBizFileBaseDirEvent();
            }
            return str;
        }

        public int GetStoreFileDateCount()
        {
            // Here -1 rather than 0 is the fallback, unlike most int getters, so an unhandled call
            // differs from a handler answering 0.
            int num = -1;
            if (this.GetStoreFileDateCountEvent != null)
            {
                num = this.GetStoreFileDateCountEvent();
            }
            return num;
        }

        public int SetStoreFileDateCount(int _dateCount)
        {
            // This int setter, like SetBizFileBaseDir, SetAnnounceFileBaseDir,
            // SetAutoDnldMDTypeFile, SaveConfig and the path setters below, returns 0 when no
            // handler is attached.
            int num = 0;
            if (this.SetStoreFileDateCountEvent != null)
            {
                num = this.SetStoreFileDateCountEvent(_dateCount);
            }
            return num;
        }

        public int SetBizFileBaseDir(string _fileDir)
        {
            int num = 0;
            if (this.SetBizFileBaseDirEvent != null)
            {
                num = this.SetBizFileBaseDirEvent(_fileDir);
            }
            return num;
        }

        public string GetAnnounceFileBaseDir()
        {
            string str = "";
            if (this.GetAnnounceFileBaseDirEvent != null)
            {
                str = this.GetAnnounceFileBaseDirEvent();
            }
            return str;
        }

        public List<EtyXMLSTRMUIUser> GetXMLStrmUIUser()
        {
            // An empty list is the fallback; the handler's list, possibly null, replaces it.
            List<EtyXMLSTRMUIUser> rslOfActn = new List<EtyXMLSTRMUIUser>();
            if (this.GetXMLStrmUIUserEvent != null)
            {
                rslOfActn = this.GetXMLStrmUIUserEvent();
            }
            return rslOfActn;
        }

        public bool GetAutoDnldMDTypeFile()
        {
            // Returns false when no handler is attached; GetAutoBackup below uses the same
            // fallback.
            bool flag = false;
            if (this.GetAutoDnldMDTypeFileEvent != null)
            {
                flag = this.GetAutoDnldMDTypeFileEvent();
            }
            return flag;
        }

        public int SetAnnounceFileBaseDir(string _fileDir)
        {
            int num = 0;
            if (this.SetAnnounceFileBaseDirEvent != null)
            {
                num = this.SetAnnounceFileBaseDirEvent(_fileDir);
            }
            return num;
        }

        public int SetAutoDnldMDTypeFile(bool _autoDnldMDTypeFile)
        {
            int num = 0;
            if (this.SetAutoDnldMDTypeFileEvent != null)
            {
                num = this.SetAutoDnldMDTypeFileEvent(_autoDnldMDTypeFile);
            }
            return num;
        }

        public int SaveConfig()
        {
            int num = 0;
            if (this.SaveConfigEvent != null)
            {
                num = this.SaveConfigEvent();
            }
            return num;
        }

        public string GetAutoUploadFileDir()
        {
            string str = "";
            if (this.GetAutoUploadFileDirEvent != null)
            {
                str = this.GetAutoUploadFileDirEvent();
            }
            return str;
        }

        public int SetAutoUploadFileDir(string _fileDir)
        {
            int num = 0;
            if (this.SetAutoUploadFileDirEvent != null)
            {
                num = this.SetAutoUploadFileDirEvent(_fileDir);
            }
            return num;
        }

        public string GetISTUploadFileDir()
        {
            string str = "";
            if (this.GetISTUploadFileDirEvent != null)
            {
                str = this.GetISTUploadFileDirEvent();
            }
            return str;
        }

        public bool GetAutoBackup()
        {
            bool flag = false;
            if (this.GetAutoBackupEvent != null)
            {
                flag = this.GetAutoBackupEvent();
            }
            return flag;
        }

        public bool GetUseEKey()
        {
            // The fallback is true, not false, so with no handler the caller is told true.
            bool flag = true;
            if (this.GetUseEKeyEvent != null)
            {
                flag = this.GetUseEKeyEvent();
            }
            return flag;
        }

        public int GetCertMode()
        {
            // Returns 0 when no handler is attached, the same value a handler could return for a
            // real mode.
            int num = 0;
            if (this.GetCertModeEvent != null)
            {
                num = this.GetCertModeEvent();
            }
            return num;
        }

        public void SetCertMode(int _CertMode)
        {
            // SetCertModeEvent returns an int, but this wrapper is void and discards it.
            if (this.SetCertModeEvent != null)
            {
                this.SetCertModeEvent(_CertMode);
            }
        }

        public string GetCaCertPath()
        {
            string str = "";
            if (this.GetCaCertPathEvent != null)
            {
                str = this.GetCaCertPathEvent();
            }
            return str;
        }

        public int SetCaCertPath(string _filePath)
        {
            int num = 0;
            if (this.SetCaCertPathEvent != null)
            {
                num = this.SetCaCertPathEvent(_filePath);
            }
            return num;
        }

        public string GetSignCertPath()
        {
            string str = "";
            if (this.GetSignCertPathEvent != null)
            {
                str = this.GetSignCertPathEvent();
            }
            return str;
        }

        public int SetSignCertPath(string _filePath)
        {
            int num = 0;
            if (this.SetSignCertPathEvent != null)
            {
                num = this.SetSignCertPathEvent(_filePath);
            }
            return num;
        }

        public string GetSignKeyPath()
        {
            string str = "";
            if (this.GetSignKeyPathEvent != null)
            {
                str = this.GetSignKeyPathEvent();
            }
            return str;
        }

        public int SetSignKeyPath(string _filePath)
        {
            int num = 0;
            if (this.SetSignKeyPathEvent != null)
            {
                num = this.SetSignKeyPathEvent(_filePath);
            }
            return num;
        }

        public string GetEncCertPath()
        {
            string str = "";
            if (this.GetEncCertPathEvent != null)
            {
                str = this.GetEncCertPathEvent();
            }
            return str;
        }

        public int SetEncCertPath(string _filePath)
        {
            int num = 0;
            if (this.SetEncCertPathEvent != null)
            {
                num = this.SetEncCertPathEvent(_filePath);
            }
            return num;
        }

        public string GetEncKeyPath()
        {
            string str = "";
            if (this.GetEncKeyPathEvent != null)
            {
                str = this.GetEncKeyPathEvent();
            }
            return str;
        }

        public int SetEncKeyPath(string _filePath)
        {
            int num = 0;
            if (this.SetEncKeyPathEvent != null)
            {
                num = this.SetEncKeyPathEvent(_filePath);
            }
            return num;
        }

        public void SetAutoBackup(bool autoBackup)
        {
            if (this.SetAutoBackupEvent != null)
            {
                // The bool returned by SetAutoBackupEvent is discarded because this wrapper
                // returns void.
                this.SetAutoBackupEvent(autoBackup);
            }
        }

        public void SetUseEKey(bool _useEKey)
        {
            if (this.SetUseEKeyEvent != null)
            {
                // The bool returned by SetUseEKeyEvent is likewise dropped.
                this.SetUseEKeyEvent(_useEKey);
            }
        }

        public void SetServerAddress(List<string> ipAddress)
        {
            if (this.SetServerAddressEvent != null)
            {
                // Lists are reference types, so the handler receives the same List instance the
                // caller holds, not a separate list.
                this.SetServerAddressEvent(ipAddress);
            }
        }

        public void SetSendRate(int sendRate)
        {
            if (this.SetSendRateEvent != null)
            {
                // There is no range check here; any int, including zero or a negative value,
                // reaches the handler as given.
                this.SetSendRateEvent(sendRate);
            }
        }

        public void SetIsLogXMLData(bool isLogXMLData)
        {
            if (this.SetIsLogXMLDataEvent != null)
            {
                this.SetIsLogXMLDataEvent(isLogXMLData);
            }
        }

        public void SetXMLStrmUIUserInfo(List<EtyXMLSTRMUIUser> xmlStrmUIUsers)
        {
            if (this.SetXMLStrmUIUserInfoEvent != null)
            {
                this.SetXMLStrmUIUserInfoEvent(xmlStrmUIUsers);
            }
        }

        public void SetRecvRate(int recvRate)
        {
            if (this.SetRecvRateEvent != null)
            {
                this.SetRecvRateEvent(recvRate);
            }
        }

        public List<string> GetServerAddress()
        {
            // The fallback here is null, not an empty list, unlike the other list getters. Callers
            // must check for null before iterating.
            List<string> rslOfActn = null;
            if (this.GetServerAddressEvent != null)
            {
                rslOfActn = this.GetServerAddressEvent();
            }
            return rslOfActn;
        }

        public int GetRecvRate()
        {
            // -1 marks an unhandled call, as it does in GetSendRate below.
            int rslOfActn = -1;
            if (this.GetRecvRateEvent != null)
            {
                rslOfActn = this.GetRecvRateEvent();
            }
            return rslOfActn;
        }

        public int GetSendRate()
        {
            int rslOfActn = -1;
            if (this.GetSendRateEvent != null)
            {
                rslOfActn = this.GetSendRateEvent();
            }
            return rslOfActn;
        }

        public bool GetIsLogXMLData()
        {
            // The fallback is true when no handler is attached, the same direction as GetUseEKey.
            bool rslOfActn = true;
            if (this.GetIsLogXMLDataEvent != null)
            {
                rslOfActn = this.GetIsLogXMLDataEvent();
            }
            return rslOfActn;
        }

        /// <summary>
        /// 获取商业文件列表（参考状态）和生成时间
        /// </summary>
        /// <param name="_fileInfo">文件列表及状态key:文件ID</param>
        /// <returns>成功|失败</returns>
        public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            RSERV_ERR_TYPE rslOfActn = RSERV_ERR_TYPE.RS_ERR_OTHER;
            // An out parameter must be assigned on every path, so an empty dictionary is set
            // first. An attached handler then overwrites it through its own out argument.
            _fileInfo = new Dictionary<string, ISCPFileInfo>();
            if (this.GetBizFileListEvent != null)
            {
                // With several handlers, each one assigns _fileInfo in turn, and the caller gets
                // the last handler's dictionary and return code.
                rslOfActn = this.GetBizFileListEvent(_date, out _fileInfo);
            }
            return rslOfActn;
        }


        /// <summary>
        /// 获取备份的文件列表(参考状态)和生成时间
        /// </summary>
        /// <param name="_fileStatusInfos">备份的状态信息为[文件ID,文件状态信息]</param>
        /// <returns>成功|失败</returns>
        public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            RSERV_ERR_TYPE rslOfActn = RSERV_ERR_TYPE.RS_ERR_OTHER;
            // An empty dictionary satisfies the out assignment rule when no handler exists. A
            // handler's out value replaces it.
            _fileStatusInfos = new Dictionary<int, ISCPFileInfo>();
            if (this.SnapshotFileStatusInfoEvent != null)
            {
                rslOfActn = this.SnapshotFileStatusInfoEvent(out _fileStatusInfos);
            }
            return rslOfActn;
        }

        /// <summary>
        /// ISCP DCOM主体 同步数据
        /// </summary>
        /// <param name="_syncType"></param>
        /// <returns></returns>
        public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data)
        {
            SYNC_DCOMMainPC_RETURNTYPE rslOfActn = SYNC_DCOMMainPC_RETURNTYPE.RS_None;
            // _data starts as null and stays null when no handler is attached, with RS_None
            // returned. Its runtime type depends entirely on the handler for the given _syncType.
            _data = null;
            if (this.SyncDCOMMainPC_GetDataEvent != null)
            {
                rslOfActn = this.SyncDCOMMainPC_GetDataEvent(_syncType, _bizName, out _data);
            }
            return rslOfActn;
        }

        /// <summary>
        /// 查询是否有最新的可用数据制品
        /// </summary>
        /// <returns></returns>
        public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_Query(out List<EtySyncDCOMMainPC_QueryInfo> _queryList)
        {
            SYNC_DCOMMainPC_RETURNTYPE rslOfActn = SYNC_DCOMMainPC_RETURNTYPE.RS_None;
            // An empty list is the unhandled out value, paired with an RS_None result.
            _queryList = new List<EtySyncDCOMMainPC_QueryInfo>();
            if (this.SyncDCOMMainPC_QueryEvent != null)
            {
                rslOfActn = this.SyncDCOMMainPC_QueryEvent(out _queryList);
            }
            return rslOfActn;
        }

        public bool UserIsLogin(string _userName)
        {
            // The short-circuit && yields false when no handler exists, so an unhandled query
            // answers false for every user name.
            return ((this.UserIsLoginEvent != null) && this.UserIsLoginEvent(_userName));
        }

        public void ServiceTimeUpdate()
        {
            // The handler runs synchronously; with no subscriber the call does nothing.
            if (this.ServiceTimeUpdateEvent != null)
            {
                this.ServiceTimeUpdateEvent();
            }
        }

        public void UploadLogToISCP(string _strformat, params object[] _paraList)
        {
            if (this.UploadLogToISCPEvent != null)
            {
                // The format string and argument array are forwarded without any formatting here.
                // Because of params, a call with no extra arguments still passes a zero-length
                // array rather than null.
                this.UploadLogToISCPEvent(_strformat, _paraList);
            }
        }

        /// <summary>
        /// Because these delegate types are nested, outside code names them with the class prefix,
        /// for example CTLInterface.OnLinkOKDgt, when declaring compatible handlers.
        /// </summary>
        public delegate void DownloadAuthListFileOKDgt();

        public delegate RSERV_ERR_TYPE DownloadConfigFileDgt();

        public delegate void DownloadConfigFileOKDgt();

        public delegate RSERV_ERR_TYPE DownloadManualDnldTypeFileDgt(int _fileID);

        public delegate RSERV_ERR_TYPE DownloadOutdatedFileDgt(DateTime dt, string FileFullName, int FileID);

        public delegate void ExeGCDgt();

        public delegate bool FetchFileTaskByGroupDgt(string GroupName, DateTime t, out ArrayList cfts);

        public delegate string GetAnnounceFileBaseDirDgt();

        public delegate bool GetAutoBackupDgt();

        public delegate bool GetAutoDnlMDTypeFileDgt();

        public delegate string GetAutoUploadFileDirDgt();

        public delegate string GetBizFileBaseDirDgt();

        public delegate RSERV_ERR_TYPE GetBizFileListDgt(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo);

        public delegate string GetCaCertPathDgt();

        public delegate int GetCertModeDgt();

        public delegate string GetEncCertPathDgt();

        public delegate string GetEncKeyPathDgt();

        public delegate int GetFileTransPercentDgt(int FileId);

        public delegate string GetISTUploadFileDirDgt();

        public delegate Dictionary<string, EtyInstGroupInfo> GetInstFileDiresDgt();

        public delegate bool GetIsLogXMLDataDgt();

        public delegate string GetLSNumDgt(DCOM_DB_TYPE _dbType);

        public delegate List<string> GetLSNumSegDgt(DCOM_DB_TYPE _dbType, int num);

        public delegate int GetRecvRateDgt();

        public delegate int GetSendRateDgt();

        public delegate List<string> GetServerAddressDgt();

        public delegate string GetSignCertPathDgt();

        public delegate string GetSignKeyPathDgt();

        public delegate int GetStoreFileDateCountDgt();

        public delegate bool GetUseEKeyDgt();

        public delegate List<EtyXMLSTRMUIUser> GetXMLStrmUIUserDgt();

        public delegate int InitialDCOMSystemDgt();

        public delegate int LogOffFromISCPDgt(bool _synch);

        public delegate int LoginToISCPDgt(string _userName, string _passWord, string _thumbprint);

        public delegate void OnLinkOKDgt();

        public delegate int SaveConfigDgt();

        public delegate void ServiceTimeUpdateDgt();

        public delegate int SetAnnounceFileBaseDirDgt(string _fileDir);

        public delegate bool SetAutoBackupDgt(bool _autoBackup);

        public delegate int SetAutoDnldMDTypeFileDgt(bool _autoDnldMDTypeFile);

        public delegate int SetAutoUploadFileDirDgt(string _fileDir);

        public delegate int SetBizFileBaseDirDgt(string _fileDir);

        public delegate int SetCaCertPathDgt(string _filePath);

        public delegate int SetCertModeDgt(int _CertMode);

        public delegate int SetEncCertPathDgt(string _filePath);

        public delegate int SetEncKeyPathDgt(string _filePath);

        public delegate int SetInstGroupInfoDgt(Dictionary<string, EtyInstGroupInfo> _fileDires);

        public delegate void SetIsLogXMLDataDgt(bool isLogXMLData);

        public delegate void SetRecvRateDgt(int recvRate);

        public delegate void SetSendRateDgt(int sendRate);

        public delegate void SetServerAddressDgt(List<string> ipAddress);

        public delegate int SetSignCertPathDgt(string _filePath);

        public delegate int SetSignKeyPathDgt(string _filePath);

        public delegate int SetStoreFileDateCountDgt(int _dateCount);

        public delegate bool SetUseEKeyDgt(bool _useEKey);

        public delegate void SetXMLStrmUIUserInfoDgt(List<EtyXMLSTRMUIUser> _xmlStrmUIUsers);

        public delegate RSERV_ERR_TYPE SnapshotFileStatusInfoDgt(out Dictionary<int, ISCPFileInfo> _fileStatusInfos);

        public delegate SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetDataDgt(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data);

        public delegate SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_QueryDgt(out List<EtySyncDCOMMainPC_QueryInfo> _queryList);

        /// <summary>
        /// Handlers receive the params array as an ordinary object[] and must do any formatting
        /// themselves.
        /// </summary>
        public delegate void UploadLogToISCPDgt(string strformat, params object[] list);

        public delegate bool UserIsLoginDgt(string _userName);
    }
}

/*
 * Acts as the gateway's central controller. One lazily created instance hooks its handlers to the
 * events of a CTLInterface object and of the WanM connection proxy. It answers each event by
 * reading or writing ConfigInfoXML, by handing the work to singletons such as FileTaskManager,
 * ManageInstTran and IscpLogin, or by forwarding it to the UI interface. The host must assign
 * UiInterface before the init event fires, because initialization passes that interface to other
 * components and also calls it directly. Login runs on its own thread. A closed link stops the
 * worker threads and goes to IscpLogin.OnLinkBroken, and quitting saves the config, logs off and
 * shuts down the servers.
 */
namespace MISAREN.DCOM.Business
{
    using MISAREN.DCOM.Common;
    using MISAREN.DCOM.Configuration;
    using MISAREN.DCOM.ControlerInterface;
    using MISAREN.DCOM.Entity;
    using MISAREN.DCOM.Entity.XMLStreamUI;
    using MISAREN.DCOM.FileTranTask;
    using MISAREN.DCOM.InstTran;
    using MISAREN.DCOM.ISTBIZ;
    using MISAREN.DCOM.ISTConfig;
    using MISAREN.DCOM.ISTUserManagement;
    using MISAREN.DCOM.ISTVoucher;
    using MISAREN.DCOM.MACL;
    using MISAREN.DCOM.Monitor;
    using MISAREN.DCOM.Remoting;
    using MISAREN.DCOM.SyncDCOMMainPC;
    using MISAREN.DCOM.WanM;
    using MISAREN.DCOM.XMLStreamUI;
    using MISAREN.Log;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Lifetime;
    using System.Threading;
    using System.Web.Services.Protocols;
    using System.Windows.Forms;

    /// <summary>
    /// Its constructor is private, so GetInstance is the only way to get an object, and every event
    /// handler is bound to that one instance.
    /// </summary>
    public class ctlDCOM
    {
        /// <summary>
        /// The UI callback target, assigned from outside through UiInterface. It is null until
        /// then. onDisplayMsg and onDownloadConfigFileOK check for null, but most other handlers
        /// and onInitialDCOMSystem call it directly, so it must be set before initialization.
        /// </summary>
        private MISAREN.DCOM.FileTranTask.UIInterface uiInterface;
        /// <summary>
        /// Created in the constructor before any handlers are attached. It is the source of nearly
        /// every event this class handles, and it is also handed to other singletons in
        /// SetInteractiveInterface.
        /// </summary>
        private MISAREN.DCOM.ControlerInterface.CTLInterface ctlInterface;
        /// <summary>
        /// The shared config singleton, fetched once when the instance is built. Every get and set
        /// dispatch handler reads or writes its properties.
        /// </summary>
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();
        private static ctlDCOM instance;
        /// <summary>
        /// Static, so CheckFileTypeConfigInfo in createWorkerThread runs only on the first call in
        /// the process, even if that method is called again.
        /// </summary>
        private static bool hasCreateWorker;
        /// <summary>
        /// Messages published by this logger are forwarded to ctlInterface.DisplayMsg in
        /// setCTLInterface.
        /// </summary>
        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        /// <summary>
        /// Each worker-thread log has a stream, a writer and a recent-lines buffer. All three are
        /// passed by ref to serializeRealMessage, which opens them lazily and replaces them when
        /// the file is cut back.
        /// </summary>
        private System.IO.FileStream recvFileStream;
        private System.IO.StreamWriter recvStreamWriter;
        private List<string> recvBuffer = new List<string>();
        /// <summary>
        /// The file path is fixed when the instance is built, from LogFileDir as it stands at that
        /// moment, so a later change to LogFileDir does not move this log.
        /// </summary>
        private string recvLogFileName = (MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().LogFileDir + @"\RecvMsgThread.log");
        /// <summary>
        /// Same value as the 0xf4240 literal (1,000,000 bytes) that serializeRealMessage compares
        /// the file length against.
        /// </summary>
        private const int REALMESSAGEFILESIZE = 0xf4240;
        /// <summary>
        /// Same value as the literal 60 in serializeRealMessage: the most recent lines kept in
        /// memory for each log file.
        /// </summary>
        private const int REALMESSAGELOCALBUFFERSIZE = 60;
        private string sendFileDataLogFileName = (MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().LogFileDir + @"\SendFileDataThread.log");
        private System.IO.FileStream sendFileDataFileStream;
        private System.IO.StreamWriter sendFileDataStreamWrite;
        private List<string> sendFileDataBuffer = new List<string>();
        private string sendInstLogFileName = (MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().LogFileDir + @"\SendInstThread.log");
        private System.IO.FileStream sendInstFileStream;
        private System.IO.StreamWriter sendInstStreamWriter;
        private List<string> sendInstBuffer = new List<string>();
        /// <summary>
        /// The thread-state log is written only by RefreshThreadState, through the same size-capped
        /// writer as the three worker logs.
        /// </summary>
        private System.IO.FileStream threadStateFileStream;
        private System.IO.StreamWriter threadStateStreamWriter;
        private List<string> threadStateBuffer = new List<string>();
        private string threadStateLogFileName = (MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().LogFileDir + @"\ThreadState.log");
        /// <summary>
        /// These three fields carry the login arguments to loginToISCPThread, because a ThreadStart
        /// delegate cannot take parameters.
        /// </summary>
        private string threadParaUserName;
        private string threadParaPassword;
        private string threadThumbprint;
        /// <summary>
        /// Holds the thread started by the latest asyncLoginToISCP call. It is overwritten on each
        /// login request.
        /// </summary>
        private Thread loginThread;
        static ctlDCOM()
        {
        }

        /// <summary>
        /// Builds the event source first, then attaches every handler to it, so no event can be
        /// raised into an unhooked instance.
        /// </summary>
        private ctlDCOM()
        {
            this.ctlInterface = new MISAREN.DCOM.ControlerInterface.CTLInterface();
            this.setCTLInterface();
        }

        /// <summary>
        /// Reads DateTime.Now once and stamps all five last-activity times with that same value, so
        /// every interval starts from the same moment.
        /// </summary>
        private void setIntialTime()
        {
            DateTime now = DateTime.Now;
            GlobalBuffer.GetInstance().ChangeLastTimeInst(now);
            GlobalBuffer.GetInstance().ChangeLastTimeFileTask(now);
            GlobalBuffer.GetInstance().ChangeLastTimeFileData(now);
            GlobalBuffer.GetInstance().ChangeLastTimeReconnect(now);
            GlobalBuffer.GetInstance().ChangeLastTimeMarketInfo(now);
        }

        /// <summary>
        /// Connects each CTLInterface event to its handler, plus the two WanM proxy events.
        /// Handlers are added with += and never removed here. The only removal in this class is of
        /// the connection-close handler, in OnQuitSys.
        /// </summary>
        private void setCTLInterface()
        {
            this.ctlInterface.InitialDCOMSystemEvent += this.onInitialDCOMSystem;
            this.ctlInterface.ExeGCEvent += this.onExeGC;
            this.ctlInterface.OnLinkOKEvent += this.onLinkOK;
            this.ctlInterface.LogOffFromISCPEvent += this.onLogOffFromISCP;
            this.ctlInterface.LoginToISCPEvent += this.onLoginToISCP;
            this.ctlInterface.DisplayMsgEvent += this.onDisplayMsg;
            this.ctlInterface.ServiceTimeUpdateEvent += this.onServiceTimeUpdate;
            this.ctlInterface.UploadLogToISCPEvent += this.onUploadLogToISCP;
            this.ctlInterface.DownloadOutdatedFileEvent += this.dispatchDownloadOutdatedFileMsg;
            this.ctlInterface.GetFileTransPercentEvent += this.dispatchGetFileTransPercentMsg;
            this.ctlInterface.SnapshotFileStatusInfoEvent += this.dispatchSnapshotFileStatusInfoMsg;
            this.ctlInterface.DownloadManualDnldTypeFileEvent += this.dispatchDownloadManualDnldTypeFileMsg;
            this.ctlInterface.DownloadConfigFileEvent += this.dispatchDownloadConfigFileMsg;
            this.ctlInterface.GetBizFileListEvent += this.dispatchGetBizFileListMsg;
            this.ctlInterface.GetLSNumEvent += this.dispatchGetLSNumMsg;
            this.ctlInterface.GetLSNumSegEvent += this.dispatchGetLSNumSegMsg;
            this.ctlInterface.GetStoreFileDateCountEvent += this.dispatchGetStoreFileDateCountMsg;
            this.ctlInterface.GetInstFileDiresEvent += this.dispatchGetInstFileDiresMsg;
            this.ctlInterface.GetBizFileBaseDirEvent += this.dispatchGetBizFileDirMsg;
            this.ctlInterface.GetAnnounceFileBaseDirEvent += this.dispatchGetAnnounceFileDirMsg;
            this.ctlInterface.GetAutoDnldMDTypeFileEvent += this.dispatchGetAutoDnldMDTypeFileMsg;
            this.ctlInterface.SetAutoDnldMDTypeFileEvent += this.dispatchSetAutoDnlMDTypeFileMsg;
            this.ctlInterface.SetInstGroupInfoEvent += this.dispatchSetInstGroupInfoMsg;
            this.ctlInterface.SetStoreFileDateCountEvent += this.dispatchSetStoreFileDateCountMsg;
            this.ctlInterface.SetBizFileBaseDirEvent += this.dispatchSetBizFileDirMsg;
            this.ctlInterface.SetAnnounceFileBaseDirEvent += this.dispatchSetAnnounceFileBaseDirMsg;
            this.ctlInterface.SaveConfigEvent += this.dispatchSaveConfigMsg;
            this.ctlInterface.GetAutoUploadFileDirEvent += this.dispatchGetAutoUploadFileDirMsg;
            this.ctlInterface.SetAutoUploadFileDirEvent += this.dispatchSetAutoUploadFileDirMsg;
            this.ctlInterface.GetISTUploadFileDirEvent += this.dispatchGetISTUploadFileDirMsg;
            this.ctlInterface.GetAutoBackupEvent += this.dispatchGetAutoBackupMsg;
            this.ctlInterface.SetAutoBackupEvent += this.dispatchSetAutoBackupMsg;
            this.ctlInterface.GetUseEKeyEvent += this.dispatchGetUseEKeyEvent;
            this.ctlInterface.SetUseEKeyEvent += this.dispatchSetUseEKeyEvent;
            this.ctlInterface.GetCertModeEvent += this.dispatchGetCertModeEvent;
            this.ctlInterface.SetCertModeEvent += this.dispatchSetCertModeEvent;
            this.ctlInterface.GetCaCertPathEvent += this.dispatchGetCaCertPath;
            this.ctlInterface.GetSignCertPathEvent += this.dispatchGetSignCertPath;
            this.ctlInterface.GetEncCertPathEvent += this.dispatchGetEncCertPath;
            this.ctlInterface.GetSignKeyPathEvent += this.dispatchGetSignKeyPath;
            this.ctlInterface.GetEncKeyPathEvent += this.dispatchGetEncKeyPath;
            this.ctlInterface.SetCaCertPathEvent += this.dispatchSetCaCertPath;
            this.ctlInterface.SetSignCertPathEvent += this.dispatchSetSignCertPath;
            this.ctlInterface.SetEncCertPathEvent += this.dispatchSetEncCertPath;
            this.ctlInterface.SetSignKeyPathEvent += this.dispatchSetSignKeyPath;
            this.ctlInterface.SetEncKeyPathEvent += this.dispatchSetEncKeyPath;
            this.ctlInterface.GetServerAddressEvent += this.dispatchGetServerAddressMsg;
            this.ctlInterface.GetRecvRateEvent += this.dispatchGetRecvRateMsg;
            this.ctlInterface.GetSendRateEvent += this.dispatchGetSendRateMsg;
            this.ctlInterface.SetRecvRateEvent += this.dispatchSetRecvRateMsg;
            this.ctlInterface.SetSendRateEvent += this.dispatchSetSendRateMsg;
            this.ctlInterface.SetIsLogXMLDataEvent += this.dispatchSetIsLogXMLDataMsg;
            this.ctlInterface.SetServerAddressEvent += this.dispatchSetServerAddressMsg;
            this.ctlInterface.DownloadAuthListFileOKEvent += this.onDownloadAuthListFileOK;
            this.ctlInterface.DownloadConfigFileOKEvent += this.onDownloadConfigFileOK;
            this.ctlInterface.GetIsLogXMLDataEvent += this.DispatchGetIsLogXMLDataMsg;
            this.ctlInterface.GetXMLStrmUIUserEvent += this.ctlInterface_GetXMLStrmUIUserEvent;
            this.ctlInterface.SetXMLStrmUIUserInfoEvent += this.ctlInterface_SetXMLStrmUIUserInfoEvent;
            this.ctlInterface.SyncDCOMMainPC_GetDataEvent += this.ctlInterface_SyncDCOMMainPC_GetDataEvent;
            this.ctlInterface.SyncDCOMMainPC_QueryEvent += this.ctlInterface_SyncDCOMMainPC_QueryEvent;
            this.ctlInterface.UserIsLoginEvent += this.ctlInterface_UserIsLoginEvent;
            WanMCommProxy.GetInstance().ConnectionCloseEvent += this.ctlDCOM_ConnectionCloseEvent;
            WanMCommProxy.GetInstance().BeforeConnectionEvent += this.ctlDCOM_BeforeConnectionEvent;
            // The logger's published messages go to ctlInterface.DisplayMsg instead of straight to
            // the UI.
            this.logger.PublishMsgEvent += this.ctlInterface.DisplayMsg;
        }

        /// <summary>
        /// Ignores the IP, port and thumbprint. It only changes the communication buttons, passing
        /// false then true, before a connection attempt.
        /// </summary>
        private void ctlDCOM_BeforeConnectionEvent(string _ip, ushort _port, string _thumbprint)
        {
            this.uiInterface.ChangeCommunicationButtonStatus(false, true);
        }

        /// <summary>
        /// Runs when the WanM link closes. It marks the link and the system XML user as offline,
        /// stops file transfer and the receive and file-data threads, and stops persisting the file
        /// task list. It then drops all XML stream users before handing over to onLinkBroken.
        /// </summary>
        private void ctlDCOM_ConnectionCloseEvent(misaren.WanM.DotNetWanM.Connection connection, misaren.WanM.DotNetWanM.ErrorCode errCode, string errInfo)
        {
            IscpLogin.GetInstance().SetCommStatus(COMMSTATUS.OFFLINE, false);
            GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(false);
            FileTaskManager.GetInstance().DeactiveFileTask();
            RecvMsgThread.StopThread();
            SendFileDataThread.StopThread();
            FileTaskManager.GetInstance().CloseFilePersistingOfClientFileTaskList();
            // The buttons are reset to the offline state only when no login is wanted. While
            // HasRequireLogin is true they are left alone, since a new login is about to follow.
            if (!GlobalBuffer.GetInstance().HasRequireLogin)
            {
                this.uiInterface.ChangeCommunicationButtonStatus(true, false);
            }
            XMLStreamServer.GetInstance().KickOutAllUser();
            // While the user still wants to be logged in, the lost link is logged in again.
            this.onLinkBroken();
        }

        private void ctlInterface_SetXMLStrmUIUserInfoEvent(List<EtyXMLSTRMUIUser> _xmlStrmUIUsers)
        {
            this.config.Set_XMLSTRMUserInfo(_xmlStrmUIUsers);
        }

        private List<EtyXMLSTRMUIUser> ctlInterface_GetXMLStrmUIUserEvent()
        {
            return this.config.Get_XMLSTRMUIUserInfo();
        }

        /// <summary>
        /// Returns the local data set for one sync category. _bizName is used only by the BIZNAME,
        /// STRNINDX and DCOMCFGDATA cases. The result is always RETURN_OK, and an unlisted type
        /// leaves _data null.
        /// </summary>
        private SYNC_DCOMMainPC_RETURNTYPE ctlInterface_SyncDCOMMainPC_GetDataEvent(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data)
        {
            SYNC_DCOMMainPC_RETURNTYPE result = SYNC_DCOMMainPC_RETURNTYPE.SYNC_DCOMMainPC_RETURN_OK;
            _data = null;
            switch (_syncType)
            {
                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_USERCFG:
                    _data = ISTUserCfg.GetUserDataSet();
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_CNAPSCFG:
                    _data = ISTCfg.GetCfgDataSet();
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_MT202:
                    _data = ISTManageVoucher.GetRtgsCfgDS();
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_VOUCHER:
                    _data = ISTManageVoucher.GetVoucherDataSet();
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_STRNMT:
                    _data = ISTManageVoucher.GetVoucherEtyInfo();
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_BIZNAME:
                    _data = ISTManageBIZ.GetBizInfo(_bizName);
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_STRNINDX:
                    _data = ISTManageBIZ.GetEtyInfo(_bizName);
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_DCOMCFGDATA:
                    // For DCOM config data, _bizName is a category key handled by GetDCOMCfgData,
                    // not a business name.
                    _data = this.GetDCOMCfgData(_bizName);
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_ZDGDCFG:
                    _data = ISTCfg.GetZDGDCfgData();
                    break;

                case SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_RTGSINFO:
                    {
                        // The RTGS process list is filled as an out argument from the "RTGSProcInfo"
                        // table, and the list itself is returned as the data.
                        List<EtyRTGSProcInfoItem> lst = new List<EtyRTGSProcInfoItem>();
                        ISTManageVoucher.GetRTGSProcInfoListOfSQLiteDB("RTGSProcInfo", out lst);
                        _data = lst;
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Lists every sync category with its last update time, so a peer can compare times and ask
        /// GetData only for what changed. Each entry's QueryType and BizName match the arguments
        /// GetData accepts. The result is always RETURN_OK.
        /// </summary>
        private SYNC_DCOMMainPC_RETURNTYPE ctlInterface_SyncDCOMMainPC_QueryEvent(out List<EtySyncDCOMMainPC_QueryInfo> _queryList)
        {
            _queryList = new List<EtySyncDCOMMainPC_QueryInfo>();
            EtySyncDCOMMainPC_QueryInfo item = new EtySyncDCOMMainPC_QueryInfo {
                LastTime = GlobalBuffer.GetInstance().UserCfgUpdateTime,
                QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_USERCFG
            };
            _queryList.Add(item);
            item = new EtySyncDCOMMainPC_QueryInfo {
                LastTime = GlobalBuffer.GetInstance().AccountCfgUpdateTime,
                QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_CNAPSCFG
            };
            _queryList.Add(item);
            item = new EtySyncDCOMMainPC_QueryInfo {
                LastTime = GlobalBuffer.GetInstance().RtgsCfgUpdateTime,
                QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_MT202
            };
            _queryList.Add(item);
            item = new EtySyncDCOMMainPC_QueryInfo {
                LastTime = GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime,
                QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_ZDGDCFG
            };
            _queryList.Add(item);
            item = new EtySyncDCOMMainPC_QueryInfo {
                LastTime = GlobalBuffer.GetInstance().VoucherUpdateTime,
                QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_VOUCHER
            };
            _queryList.Add(item);
            // STRNMT reuses VoucherUpdateTime, so it is reported as changed whenever the voucher
            // data is.
            item = new EtySyncDCOMMainPC_QueryInfo {
                LastTime = GlobalBuffer.GetInstance().VoucherUpdateTime,
                QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_STRNMT
            };
            _queryList.Add(item);
            item = new EtySyncDCOMMainPC_QueryInfo {
                LastTime = GlobalBuffer.GetInstance().RtgsProcUpdateTime,
                QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_RTGSINFO
            };
            _queryList.Add(item);
            // Every key in XmlUpdateTime adds two entries, BIZNAME and STRNINDX, with the same
            // time. With 3 business names and 4 DcomCfgUpdateTime keys, the list holds 7 + 3×2 + 4
            // = 17 entries.
            Dictionary<string, DateTime> xmlUpdateTime = GlobalBuffer.GetInstance().XmlUpdateTime;
            foreach (KeyValuePair<string, DateTime> pair in xmlUpdateTime)
            {
                item = new EtySyncDCOMMainPC_QueryInfo {
                    LastTime = pair.Value,
                    BizName = pair.Key,
                    QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_BIZNAME
                };
                _queryList.Add(item);
            }
            foreach (KeyValuePair<string, DateTime> pair2 in xmlUpdateTime)
            {
                item = new EtySyncDCOMMainPC_QueryInfo {
                    LastTime = pair2.Value,
                    BizName = pair2.Key,
                    QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_STRNINDX
                };
                _queryList.Add(item);
            }
            foreach (KeyValuePair<string, DateTime> pair3 in GlobalBuffer.GetInstance().DcomCfgUpdateTime)
            {
                item = new EtySyncDCOMMainPC_QueryInfo {
                    LastTime = pair3.Value,
                    BizName = pair3.Key,
                    QueryType = SYNC_DCOMMainPC_TYPE.SYNC_DCOMMainPC_DATA_DCOMCFGDATA
                };
                _queryList.Add(item);
            }
            return SYNC_DCOMMainPC_RETURNTYPE.SYNC_DCOMMainPC_RETURN_OK;
        }

        /// <summary>
        /// Fills only the fields of one category, chosen by _bizName. Numbers and flags are turned
        /// into strings. An unknown name falls through and returns an empty data object.
        /// </summary>
        private object GetDCOMCfgData(string _bizName)
        {
            EtySyncDCOMMainPC_DCOMCfgData data = new EtySyncDCOMMainPC_DCOMCfgData();
            // The category fields are read under a lock on the config object, so one snapshot is
            // not mixed across a locked writer. Returning from inside the lock still releases it.
            lock (this.config)
            {
                if (_bizName == "DcomCfg_LSNum_Type")
                {
                    data.ZJSXLSNum = this.config.ZJSXLSNum.ToString();
                    data.XMLSXLSNum = this.config.XMLSXLSNum.ToString();
                    data.XMLStreamLSNum = this.config.XMLStreamLSNum.ToString();
                    return data;
                }
                if (_bizName == "DcomCfg_NetCfg_Type")
                {
                    data.ServerIpAddressList = this.config.Get_ServerIPAddressConfigValue();
                    data.CurrentIPAddress = this.config.CurrentIPAddress;
                    return data;
                }
                if (_bizName == "DcomCfg_XMLCfg_Type")
                {
                    data.XMLSTRMUIUserList = this.config.Get_XMLSTRMUIUserInfo();
                    return data;
                }
                if (_bizName == "DcomCfg_Other_Type")
                {
                    data.SendRate = this.config.SendRate.ToString();
                    data.RecvRate = this.config.RecvRate.ToString();
                    data.UseEkey = this.config.UseEKey.ToString();
                    data.CertMode = this.config.CertMode.ToString();
                    data.IsLogXMLData = this.config.IsLogXMLData.ToString();
                    data.StoreFileDateCount = this.config.StoreFileDateCount.ToString();
                    data.AutoBackup = this.config.AutoBackup.ToString();
                    data.AutoDnldMDTypeFile = this.config.AutoDnldMDTypeFile.ToString();
                    return data;
                }
            }
            return data;
        }

        private bool ctlInterface_UserIsLoginEvent(string _userName)
        {
            return (GlobalBuffer.GetInstance().FindISTUserLogin(_userName) != null);
        }

        /// <summary>
        /// Lists the log files that match IscpLogWildName in the log directory and sorts them by
        /// name. It then deletes from index Length - _logCount down to index 0, the entries that
        /// sort first. With fewer files than _logCount the start index is negative, so nothing is
        /// deleted.
        /// </summary>
        private int deleteOutdateLog(int _logCount)
        {
            try
            {
                string[] files = Directory.GetFiles(Path.GetDirectoryName(ConfigInfoXML.GetInstance().LogFilePath), ConfigInfoXML.IscpLogWildName);
                Array.Sort<string>(files);
                for (int i = files.Length - _logCount; i >= 0; i--)
                {
                    File.Delete(files[i]);
                }
                files = null;
            }
            catch (Exception exception)
            {
                this.logger.PublishMsg(LogLevel.LOGLEVEL_MSG, "删除过期日志失败，原因：" + exception.Message + "，类型：" + exception.GetType().ToString() + "，位置：" + exception.StackTrace);
                return -1;
            }
            return 0;
        }

        private bool DispatchGetIsLogXMLDataMsg()
        {
            return this.config.IsLogXMLData;
        }

        private int dispatchGetSendRateMsg()
        {
            return this.config.SendRate;
        }

        private int dispatchGetRecvRateMsg()
        {
            return this.config.RecvRate;
        }

        private List<string> dispatchGetServerAddressMsg()
        {
            return this.config.Get_ServerIPAddressConfigValue();
        }

        /// <summary>
        /// The set handlers here only assign config properties. dispatchSaveConfigMsg is the
        /// handler that calls config.Save.
        /// </summary>
        private void dispatchSetSendRateMsg(int sendRate)
        {
            this.config.SendRate = sendRate;
        }

        private void dispatchSetRecvRateMsg(int recvRate)
        {
            this.config.RecvRate = recvRate;
        }

        private void dispatchSetIsLogXMLDataMsg(bool isLogXMLData)
        {
            this.config.IsLogXMLData = isLogXMLData;
        }

        /// <summary>
        /// Stores a copy of the new address list. It keeps CurrentIPAddress if the new list
        /// contains it, and otherwise switches to the first entry. Example: current "A", new list
        /// ["B","C"] gives "B". An empty list always fails the search, so ipAddress[0] throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void dispatchSetServerAddressMsg(List<string> ipAddress)
        {
            List<string> list = new List<string>();
            foreach (string str in ipAddress)
            {
                list.Add(str);
            }
            this.config.Set_ServerIPAddressConfigValue(list);
            string currentIPAddress = this.config.CurrentIPAddress;
            bool flag = false;
            foreach (string str2 in ipAddress)
            {
                if (currentIPAddress == str2)
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                this.config.CurrentIPAddress = ipAddress[0];
            }
        }

        private bool dispatchSetUseEKeyEvent(bool _useEKey)
        {
            this.config.UseEKey = _useEKey;
            return true;
        }

        private bool dispatchGetUseEKeyEvent()
        {
            return this.config.UseEKey;
        }

        /// <summary>
        /// Unlike the path setters, which always return 0, this one returns the mode it just
        /// stored.
        /// </summary>
        private int dispatchSetCertModeEvent(int _certMode)
        {
            this.config.CertMode = _certMode;
            return _certMode;
        }

        private int dispatchGetCertModeEvent()
        {
            return this.config.CertMode;
        }

        private int dispatchSetCaCertPath(string _filePath)
        {
            this.config.CaCertPath = _filePath;
            return 0;
        }

        private string dispatchGetCaCertPath()
        {
            return this.config.CaCertPath;
        }

        private int dispatchSetSignCertPath(string _filePath)
        {
            this.config.SignCertPath = _filePath;
            return 0;
        }

        private string dispatchGetSignCertPath()
        {
            return this.config.SignCertPath;
        }

        private int dispatchSetEncCertPath(string _filePath)
        {
            this.config.EncCertPath = _filePath;
            return 0;
        }

        private string dispatchGetEncCertPath()
        {
            return this.config.EncCertPath;
        }

        private int dispatchSetSignKeyPath(string _filePath)
        {
            this.config.SignKeyPath = _filePath;
            return 0;
        }

        private string dispatchGetSignKeyPath()
        {
            return this.config.SignKeyPath;
        }

        private int dispatchSetEncKeyPath(string _filePath)
        {
            this.config.EncKeyPath = _filePath;
            return 0;
        }

        private string dispatchGetEncKeyPath()
        {
            return this.config.EncKeyPath;
        }

        private bool dispatchSetAutoBackupMsg(bool _autoBackup)
        {
            this.config.AutoBackup = _autoBackup;
            return true;
        }

        private bool dispatchGetAutoBackupMsg()
        {
            return this.config.AutoBackup;
        }

        /// <summary>
        /// Forwards to FileTaskManager. The error code and the out dictionary both come from there
        /// unchanged.
        /// </summary>
        private MISAREN.DCOM.Entity.RSERV_ERR_TYPE dispatchGetBizFileListMsg(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            return FileTaskManager.GetInstance().GetBizFileList(_date, out _fileInfo);
        }

        private int dispatchSetAutoDnlMDTypeFileMsg(bool _autoDnldMDTypeFile)
        {
            this.config.AutoDnldMDTypeFile = _autoDnldMDTypeFile;
            return 0;
        }

        private bool dispatchGetAutoDnldMDTypeFileMsg()
        {
            return this.config.AutoDnldMDTypeFile;
        }

        private int dispatchSetAutoUploadFileDirMsg(string _fileDir)
        {
            this.config.AutoUploadFileDir = _fileDir;
            return 0;
        }

        private string dispatchGetAutoUploadFileDirMsg()
        {
            return this.config.AutoUploadFileDir;
        }

        private string dispatchGetISTUploadFileDirMsg()
        {
            return this.config.ISTUploadFileBaseDir;
        }

        private int dispatchSaveConfigMsg()
        {
            this.config.Save();
            return 0;
        }

        private int dispatchSetAnnounceFileBaseDirMsg(string _fileDir)
        {
            this.config.AnnounceFileBaseDir = _fileDir;
            return 0;
        }

        private int dispatchSetBizFileDirMsg(string _fileDir)
        {
            this.config.BizFileBaseDir = _fileDir;
            return 0;
        }

        private int dispatchSetStoreFileDateCountMsg(int _dateCount)
        {
            this.config.StoreFileDateCount = _dateCount;
            return 0;
        }

        private int dispatchSetInstGroupInfoMsg(Dictionary<string, EtyInstGroupInfo> _fileDires)
        {
            this.config.Set_InstGroupInfoConfigValue(_fileDires);
            return 0;
        }

        private string dispatchGetAnnounceFileDirMsg()
        {
            return this.config.AnnounceFileBaseDir;
        }

        private string dispatchGetBizFileDirMsg()
        {
            return this.config.BizFileBaseDir;
        }

        private int dispatchGetStoreFileDateCountMsg()
        {
            return this.config.StoreFileDateCount;
        }

        private Dictionary<string, EtyInstGroupInfo> dispatchGetInstFileDiresMsg()
        {
            return this.config.Get_InstGroupInfoConfigValue();
        }

        private string dispatchGetLSNumMsg(DCOM_DB_TYPE _dbType)
        {
            return ManageInstTran.GetInstance().GetAvailableLSNum(_dbType);
        }

        /// <summary>
        /// Asks ManageInstTran for num available serial numbers of the given database type, where
        /// the single version asks for one.
        /// </summary>
        private List<string> dispatchGetLSNumSegMsg(DCOM_DB_TYPE _dbType, int num)
        {
            return ManageInstTran.GetInstance().GetAvailableLSNum(_dbType, num);
        }

        private MISAREN.DCOM.Entity.RSERV_ERR_TYPE dispatchDownloadManualDnldTypeFileMsg(int _fileID)
        {
            return FileTaskManager.GetInstance().DownloadManualDnldTypeFile(_fileID);
        }

        private MISAREN.DCOM.Entity.RSERV_ERR_TYPE dispatchSnapshotFileStatusInfoMsg(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            return FileTaskManager.GetInstance().SnapshotFileStatusInfo(out _fileStatusInfos);
        }

        /// <summary>
        /// FileTaskManager reports only success or failure, so any failure becomes
        /// RSERV_ERR_DOWNLOAD_FAIL and success becomes RSERV_ERR_NONE.
        /// </summary>
        private MISAREN.DCOM.Entity.RSERV_ERR_TYPE dispatchDownloadOutdatedFileMsg(DateTime dt, string FileFullName, int FileID)
        {
            MISAREN.DCOM.Entity.RSERV_ERR_TYPE error = MISAREN.DCOM.Entity.RSERV_ERR_TYPE.RSERV_ERR_NONE;
            if (!FileTaskManager.GetInstance().DownloadOutdatedFile(dt, FileFullName, FileID))
            {
                error = MISAREN.DCOM.Entity.RSERV_ERR_TYPE.RSERV_ERR_DOWNLOAD_FAIL;
            }
            return error;
        }

        private int dispatchGetFileTransPercentMsg(int _fileID)
        {
            return FileTaskManager.GetInstance().GetFileTransPercent(_fileID);
        }

        private MISAREN.DCOM.Entity.RSERV_ERR_TYPE dispatchDownloadConfigFileMsg()
        {
            MISAREN.DCOM.Entity.RSERV_ERR_TYPE error = MISAREN.DCOM.Entity.RSERV_ERR_TYPE.RSERV_ERR_NONE;
            if (!FileTaskManager.GetInstance().DownloadConfigFile())
            {
                error = MISAREN.DCOM.Entity.RSERV_ERR_TYPE.RSERV_ERR_DOWNLOAD_FAIL;
            }
            return error;
        }

        /// <summary>
        /// Thread body. It reads the three login fields set by asyncLoginToISCP and ignores
        /// DoLogin's result.
        /// </summary>
        private void loginToISCPThread()
        {
            IscpLogin.GetInstance().DoLogin(this.threadParaUserName, this.threadParaPassword, this.threadThumbprint);
        }

        /// <summary>
        /// Stores the credentials in fields before starting the thread, since the new thread reads
        /// them only after Start.
        /// </summary>
        private void asyncLoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            this.threadParaUserName = _userName;
            this.threadParaPassword = _passWord;
            this.threadThumbprint = _thumbprint;
            this.loginThread = new Thread(new ThreadStart(this.loginToISCPThread));
            this.loginThread.Start();
        }

        /// <summary>
        /// Blocking variant that maps DoLogin's bool to 0 on success and -1 on failure.
        /// </summary>
        private int synchLoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            bool flag = IscpLogin.GetInstance().DoLogin(_userName, _passWord, _thumbprint);
            int num = 0;
            if (!flag)
            {
                num = -1;
            }
            return num;
        }

        /// <summary>
        /// Returns 0 as soon as the login thread starts, so the result does not reflect whether the
        /// login succeeded.
        /// </summary>
        private int onLoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            this.asyncLoginToISCP(_userName, _passWord, _thumbprint);
            return 0;
        }

        /// <summary>
        /// Stops the receive, instruction-send and file-data threads and closes task-list
        /// persistence before calling IscpLogin.DoLogOff. The buttons are reset only if the state
        /// is already OFFLINE at this point.
        /// </summary>
        private void doLogOff()
        {
            RecvMsgThread.StopThread();
            SendInstDataThread.StopThread();
            SendFileDataThread.StopThread();
            FileTaskManager.GetInstance().CloseFilePersistingOfClientFileTaskList();
            if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.OFFLINE)
            {
                this.uiInterface.ChangeCommunicationButtonStatus(true, false);
            }
            IscpLogin.GetInstance().DoLogOff();
        }

        /// <summary>
        /// With _synch true the logoff finishes before this returns, which OnQuitSys relies on
        /// before it shuts the servers down. Otherwise it runs on a new thread. Both paths return
        /// 0.
        /// </summary>
        private int onLogOffFromISCP(bool _synch)
        {
            if (_synch)
            {
                this.doLogOff();
            }
            else
            {
                Thread thread = new Thread(new ThreadStart(this.doLogOff));
                thread.Start();
            }
            return 0;
        }

        private void onLinkOK()
        {
            this.uiInterface.OnLinkOK();
        }

        private void onLinkBroken()
        {
            IscpLogin.GetInstance().OnLinkBroken();
        }

        /// <summary>
        /// Calls CheckFileTypeConfigInfo on the first call only, guarded by the static flag. The
        /// flag is set afterwards, so an exception in the check leaves it false.
        /// </summary>
        private void createWorkerThread()
        {
            new TypeInfo();
            if (!hasCreateWorker)
            {
                ManagConfig.GetInstance().CheckFileTypeConfigInfo(ConfigInfoXML.GetInstance());
            }
            hasCreateWorker = true;
        }

        /// <summary>
        /// Messages that arrive before UiInterface is assigned are dropped instead of throwing.
        /// </summary>
        private void onDisplayMsg(string _msg, LogLevel _logLevel)
        {
            if (this.uiInterface != null)
            {
                this.uiInterface.NewMessage(_logLevel, _msg);
            }
        }

        /// <summary>
        /// Saves the config first, then clears HasRequireLogin so that closing the connection does
        /// not re-enable login. The link's close handler is unhooked, as its report would reach the
        /// main window on the link's thread after the window is gone. Next it logs off
        /// synchronously, and only then tears down the servers.
        /// </summary>
        public void OnQuitSys()
        {
            this.config.Save();
            GlobalBuffer.GetInstance().HasRequireLogin = false;
            WanMCommProxy.GetInstance().ConnectionCloseEvent -= this.ctlDCOM_ConnectionCloseEvent;
            this.onLogOffFromISCP(true);
            this.onSysQuit();
        }

        /// <summary>
        /// Closes an open transfer stream first. When the active task's receiver is the configured
        /// user, the file's last write time is then set back to the task's FileTime. This is done
        /// after Close, so the final flush cannot overwrite it. If no task matches the active ID,
        /// the stream is left open.
        /// </summary>
        private void onSysQuit()
        {
            if ((FileTaskManager.GetInstance().ActiveFS != null) && (FileTaskManager.GetInstance().ActiveFileId != -1))
            {
                ClientFileTask _cft = FileTaskManager.GetInstance().GetFileTaskByFileId(FileTaskManager.GetInstance().ActiveFileId);
                if (_cft != null)
                {
                    if (_cft.CFTInfo.Receiver == this.config.UserName)
                    {
                        FileTaskManager.GetInstance().ActiveFS.Close();
                        System.IO.File.SetLastWriteTime(_cft.CFTInfo.FilePath, _cft.CFTInfo.FileTime);
                    }
                    else
                    {
                        FileTaskManager.GetInstance().ActiveFS.Close();
                    }
                }
            }
            // The link proxy is shut down before the monitor and XML stream servers.
            WanMCommProxy.GetInstance().Uninit();
            MonitorServer.GetInstance().Quit();
            XMLStreamServer.GetInstance().Quit();
        }

        /// <summary>
        /// Only SoapException, WebException and InvalidOperationException are caught. Each writes a
        /// debug entry with type, message and stack trace, then a localized upload-failed message.
        /// Any other exception reaches the caller.
        /// </summary>
        private void onUploadLogToISCP(string strformat, params object[] list)
        {
            try
            {
                IscpLogin.GetInstance().SendLogMsgToISCP(strformat, list);
            }
            catch (SoapException exception)
            {
                this.logger.PublishMsg(LogLevel.LOGLEVEL_DEBUG, "{0}:{1}\r\n{2}", new object[] { exception.GetType(), exception.Message, exception.StackTrace });
                this.logger.PublishMsg(LogLevel.LOGLEVEL_MSG, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.UPLOADLOG_CALLWEBSERVICE_FAIL), new object[] { "uploadLogs", exception.Message });
            }
            catch (WebException exception2)
            {
                this.logger.PublishMsg(LogLevel.LOGLEVEL_DEBUG, "{0}:{1}\r\n{2}", new object[] { exception2.GetType(), exception2.Message, exception2.StackTrace });
                this.logger.PublishMsg(LogLevel.LOGLEVEL_MSG, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.UPLOADLOG_CALLWEBSERVICE_FAIL), new object[] { "uploadLogs", exception2.Message });
            }
            catch (InvalidOperationException exception3)
            {
                this.logger.PublishMsg(LogLevel.LOGLEVEL_DEBUG, "{0}:{1}\r\n{2}", new object[] { exception3.GetType(), exception3.Message, exception3.StackTrace });
                this.logger.PublishMsg(LogLevel.LOGLEVEL_MSG, true, ISCPMsgFormatList.GetMsgFormat(this.config.DspLanguage, MSGTYPE.UPLOADLOG_CALLWEBSERVICE_FAIL), new object[] { "uploadLogs", exception3.Message });
            }
        }

        /// <summary>
        /// Loads the remoting setup from the "D-COM.Config" file, then starts the general server.
        /// The four IST remoting servers start only on the main PC. The monitor and XML stream
        /// servers start in every case. It always returns 0, and exceptions reach
        /// onInitialDCOMSystem's catch.
        /// </summary>
        private int StartupRemotingServers()
        {
            RemotingConfiguration.Configure("D-COM.Config");
            RemotingServer.StartupRemotingServer();
            if (GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                ISTManageVoucher.StartupRemotingServer();
                ISTCfg.StartupRemotingServer();
                ISTUserCfg.StartupRemotingServer();
                ISTManageBIZ.StartupRemotingServer();
            }
            MonitorServer.GetInstance().Start();
            XMLStreamServer.GetInstance().Start();
            return 0;
        }

        /// <summary>
        /// Writes two timestamped lines to ThreadState.log: first the run positions, then the
        /// thread states of the instruction-send, file-data-send and receive threads.
        /// </summary>
        internal void RefreshThreadState()
        {
            this.serializeRealMessage(this.threadStateLogFileName, ref this.threadStateFileStream, ref this.threadStateStreamWriter, ref this.threadStateBuffer, DateTime.Now.ToString() + "\t发送指令线程运行位置:" + SendInstDataThread.RunningPosition + ",发送文件数据线程运行位置:" + SendFileDataThread.RunningPosition + ",接收线程运行位置:" + RecvMsgThread.RunningPosition);
            this.serializeRealMessage(this.threadStateLogFileName, ref this.threadStateFileStream, ref this.threadStateStreamWriter, ref this.threadStateBuffer, DateTime.Now.ToString() + "\t发送指令线程状态:" + SendInstDataThread.GetThreadState() + ",发送文件数据线程状态:" + SendFileDataThread.GetThreadState() + ",接收线程状态:" + RecvMsgThread.GetThreadState());
        }

        /// <summary>
        /// A failed load does not stop startup. The error is only logged along with its reason.
        /// </summary>
        public void LoadConfig()
        {
            ConfigInfoXML instance = ConfigInfoXML.GetInstance();
            string errMsg = "";
            if (!instance.LoadEx(ref errMsg))
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, string.Format("D-COM通信网关系统读取配置文件失败，将采用系统默认配置值，原因:{0}", errMsg), new object[0]);
            }
        }

        /// <summary>
        /// The order matters. Interfaces are handed out first and the UI is set to offline before
        /// any component runs. Directories and databases are prepared before the remoting servers
        /// start. The WanM proxy is initialized last. Any exception shows a message box, logs the
        /// error and returns -1, skipping every later step.
        /// </summary>
        private int onInitialDCOMSystem()
        {
            int num = 0;
            try
            {
                this.SetInteractiveInterface();
                this.setIntialTime();
                GlobalBuffer.GetInstance().ChangeCommStatus(COMMSTATUS.OFFLINE);
                GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(false);
                this.uiInterface.ChangeCommunicationStateIcon(false);
                
                // Keeps the newest log files in name order, with 30 as the threshold passed to
                // deleteOutdateLog.
                this.deleteOutdateLog(30);

                FileTaskManager instance = FileTaskManager.GetInstance();
                // A failed directory creation is reported but does not end initialization.
                if (!instance.CreateFileDir())
                {
                    MessageBox.Show("初始化D-COM通信网关系统失败，原因:创建必要的文件目录失败!", "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    this.logger.PublishMsg(LogLevel.LOGLEVEL_MSG, true, "初始化D-COM通信网关系统失败，原因:创建必要的文件目录失败", new object[0]);
                }
                instance.ClearHistoricFile();

                ManageInstTran tran = ManageInstTran.GetInstance();
                tran.InitialDBFDatabase();
                tran.InitialISFDatabase();
                tran.AutoBackupDBF();

                IscpLogin.GetInstance().ResetXMLMsgOfUserCount();
                tran.CheckOtherDateHBOfXXDBF();
                this.StartupRemotingServers();

                // The file type info is loaded before createWorkerThread runs its type check.
                instance.TypeInfo = this.config.Get_TypeInfoConfigValue();
                this.createWorkerThread();
                
                // Only a machine that is not the main PC starts the thread that syncs data from
                // the main PC. The main PC instead serves that data through the remoting servers
                // started above.
                if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
                {
                    SyncDCOMMainPCDataThread.StartupThread();
                }
                IscpLogin.GetInstance().GetMaxLSNum();
                ISTManageBIZ.DailyInitTimerInit();
                ISTManageVoucher.DailyInitTimerInit();
                ISTCfg.DailyInitTimerInit();
                WanMCommProxy.GetInstance().Init();
                // The logger is assigned after Init, so messages written during Init do not use
                // this logger.
                WanMCommProxy.GetInstance().Logger = this.logger;
            }
            catch (Exception exception)
            {
                MessageBox.Show("初始化D-COM通信网关系统失败,原因:" + exception.Message, "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.logger.PublishMsg(LogLevel.LOGLEVEL_MSG, true, "初始化DCOM系统失败," +
                                       $"原因:{exception.Message}({exception.GetType().ToString()}类型异常)," +
                                       $"位置:{exception.StackTrace}.", new object[0]);
                num = -1;
            }
            return num;
        }
        
        /// <summary>
        /// Passes the controller and UI interfaces to the singletons and static servers that call
        /// back into them. It also subscribes this instance to the three worker threads' log
        /// events. Each call adds one more handler to each of these events.
        /// </summary>
        public void SetInteractiveInterface()
        {
            FileTaskManager.GetInstance().CtlInterface = this.ctlInterface;
            FileTaskManager.GetInstance().UIInterface = this.uiInterface;
            ManageInstTran.GetInstance().CtlInterface = this.ctlInterface;
            IscpLogin.GetInstance().CtlInterface = this.ctlInterface;
            IscpLogin.GetInstance().UiInterface = this.uiInterface;
            ManagConfig.GetInstance().CtlInterface = this.ctlInterface;
            MISAREN.DCOM.Remoting.RemotingServer.CtlInterface = this.ctlInterface;
            ISTUserCfg.CtlInterface = this.ctlInterface;
            MISAREN.DCOM.Remoting.RemotingServer.WorkerEvt = this.uiInterface;
            SendFileDataThread.RealPublicMessageEvent += new RealPublicMessageDgt(this.SendFileDataThread_LogMessageEvent);
            SendInstDataThread.RealPublicMessageEvent += new RealPublicMessageDgt(this.SendInstDataThread_LogMessageEvent);
            RecvMsgThread.RealPublicMessageEvent += new RealPublicMessageDgt(this.RecvMsgThread_LogMessageEvent);
        }

        /// <summary>
        /// Appends one line and flushes. The first call opens the file and writer. Once the file
        /// reaches 1,000,000 bytes it is reopened truncated, and the buffered recent lines and the
        /// new line are written back. Otherwise the line is written and added to a buffer of the
        /// latest 60. Example: with 60 lines buffered and the file at 1,000,000 bytes, the file is
        /// cut back to those 60 lines plus the new one, and the buffer is emptied.
        /// </summary>
        private void serializeRealMessage(string _fileName, ref System.IO.FileStream _tarFileStream, ref System.IO.StreamWriter _tarStreamWriter, ref List<string> _localBuf, string _msg)
        {
            if (_tarFileStream == null)
            {
                _tarFileStream = new System.IO.FileStream(_fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                _tarStreamWriter = new System.IO.StreamWriter(_tarFileStream);
                _localBuf.Add(_msg);
                _tarStreamWriter.WriteLine(_msg);
            }
            else if (_tarFileStream.Length >= 0xf4240L)
            {
                _tarFileStream.Close();
                _tarFileStream.Dispose();
                _tarFileStream = new System.IO.FileStream(_fileName, FileMode.Truncate, FileAccess.Write);
                _tarStreamWriter = new System.IO.StreamWriter(_tarFileStream);
                foreach (string str in _localBuf)
                {
                    _tarStreamWriter.WriteLine(str);
                }
                _tarStreamWriter.WriteLine(_msg);
                // After a truncation the buffer starts empty, and the line just written is not
                // added to it.
                _localBuf.Clear();
            }
            else
            {
                _tarStreamWriter.WriteLine(_msg);
                // Once the buffer holds 60 lines, the oldest is dropped before the new one is
                // added, so it never grows past 60.
                if (_localBuf.Count >= 60)
                {
                    _localBuf.RemoveAt(0);
                    _localBuf.Add(_msg);
                }
                else
                {
                    _localBuf.Add(_msg);
                }
            }
            _tarStreamWriter.Flush();
        }

        /// <summary>
        /// Each of these three handlers adds a timestamp and a tab, then writes into its own
        /// thread's log file. _level is not used.
        /// </summary>
        private void RecvMsgThread_LogMessageEvent(LogLevel _level, string _msg)
        {
            this.serializeRealMessage(this.recvLogFileName, ref this.recvFileStream, ref this.recvStreamWriter, ref this.recvBuffer, DateTime.Now.ToString() + "\t" + _msg);
        }

        private void SendInstDataThread_LogMessageEvent(LogLevel _level, string _msg)
        {
            this.serializeRealMessage(this.sendInstLogFileName, ref this.sendInstFileStream, ref this.sendInstStreamWriter, ref this.sendInstBuffer, DateTime.Now.ToString() + "\t" + _msg);
        }

        private void SendFileDataThread_LogMessageEvent(LogLevel _level, string _msg)
        {
            this.serializeRealMessage(this.sendFileDataLogFileName, ref this.sendFileDataFileStream, ref this.sendFileDataStreamWrite, ref this.sendFileDataBuffer, DateTime.Now.ToString() + "\t" + _msg);
        }

        private void onServiceTimeUpdate()
        {
            this.uiInterface.OnServiceTimeUpdate();
        }

        /// <summary>
        /// The info message is logged first, then the local authorization list is rebuilt from the
        /// downloaded file.
        /// </summary>
        private void onDownloadAuthListFileOK()
        {
            this.logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "D-COM终端权限文件下载完成，准备更新D-COM终端权限...", new object[0]);
            ISTUserCfg.UpdateAuthList();
        }

        /// <summary>
        /// A new config file makes the UI restart the process. Without a UI attached, nothing
        /// happens.
        /// </summary>
        private void onDownloadConfigFileOK()
        {
            if (this.uiInterface != null)
            {
                this.uiInterface.RebootDCOMSelf();
            }
        }

        /// <summary>
        /// Creates the instance on first use. Because the private constructor hooks all events, the
        /// first call also completes the wiring.
        /// </summary>
        public static ctlDCOM GetInstance()
        {
            if (instance == null)
            {
                instance = new ctlDCOM();
            }
            return instance;
        }

        /// <summary>
        /// Runs a full collection only when more than 30,000 ms separate now from the last one, in
        /// either direction. Example: last at 10:00:00, a call at 10:00:20 is skipped, and a call
        /// at 10:00:31 collects and updates the stamp.
        /// </summary>
        private void onExeGC()
        {
            DateTime now = DateTime.Now;
            if (Math.Abs(GlobalBuffer.GetInstance().LastTimeGC.Subtract(now).TotalMilliseconds) > 30000.0)
            {
                GlobalBuffer.GetInstance().ChangeLastTimeGC(now);
                GC.Collect();
            }
        }

        public MISAREN.DCOM.FileTranTask.UIInterface UiInterface
        {
            get
            {
                return this.uiInterface;
            }
            set
            {
                this.uiInterface = value;
            }
        }

        /// <summary>
        /// Returns the same field as the UiInterface getter.
        /// </summary>
        public MISAREN.DCOM.FileTranTask.UIInterface GetUIInterface()
        {
            return this.uiInterface;
        }

        /// <summary>
        /// Read-only, since handlers are attached to this object in the constructor. Replacing it
        /// would leave them attached to the old object.
        /// </summary>
        public MISAREN.DCOM.ControlerInterface.CTLInterface CtlInterface
        {
            get
            {
                return this.ctlInterface;
            }
        }
    }
}

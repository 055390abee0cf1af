/*
 * Runs the process's single link to the central server through one shared instance that is created
 * on first use. DoLogin connects, retrying while a plain failure occurs and login is still wanted,
 * then sends the login packet and reads its answer directly. On success it stores the credentials
 * in GlobalBuffer, marks the link CONNECTED and only then starts the receive, file-data and
 * instruction threads and sends the start-up requests. OnLinkBroken goes offline and, when login
 * is still wanted, runs relogin on a background thread that waits for the three threads to end
 * before calling DoLogin with the stored credentials. CtlInterface and UiInterface must be set
 * before any login, since the status and failure paths call through them.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using MISAREN.Log;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.XMLStreamUI;

namespace MISAREN.DCOM.MACL
{
    /// <summary>
    /// 登录ISCP主站：连接、登录应答、启动收发线程与初始化请求；退出登录、断线重登、通信状态、日志上传、主站时间
    /// </summary>
    public class IscpLogin
    {
        /// <summary>
        /// The program version sent with PktLogin (the version date the main window shows).
        /// </summary>
        public const string LOGIN_VERSION = "20250306";

        /// <summary>
        /// Created on the first GetInstance call under instanceLock and kept for the life of the
        /// process.
        /// </summary>
        private static IscpLogin instance = null;
        private static object instanceLock = new object();

        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();
        private CTLInterface ctlInterface = null;
        private MISAREN.DCOM.FileTranTask.UIInterface uiInterface = null;
        private Form mainWindow = null;

        private IscpLogin()
        {
        }

        public static IscpLogin GetInstance()
        {
            // The lock makes callers racing on first use all receive the same object.
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new IscpLogin();
                }
                return instance;
            }
        }

        public CTLInterface CtlInterface
        {
            get { return ctlInterface; }
            set
            {
                ctlInterface = value;
                // Each assignment adds one more handler to the logger's event and none is removed,
                // so setting the property twice delivers every message to both handlers.
                logger.PublishMsgEvent += new PublishMsgDgt(ctlInterface.DisplayMsg);
            }
        }

        public MISAREN.DCOM.FileTranTask.UIInterface UiInterface
        {
            set { uiInterface = value; }
        }

        /// <summary>
        /// Owner of the EKey dialogs.
        /// </summary>
        public Form MainWindow
        {
            set { mainWindow = value; }
        }

        /// <summary>
        /// Connects to CurrentIPAddress (GMPort with file certificates, else Port), again every
        /// RECONNECT_INTERVAL with AutoReconnect while login is still wanted, then logs in. On
        /// success the link is CONNECTED, the receive, file-data and instruction threads run and the
        /// start-up requests are sent.
        /// </summary>
        public bool DoLogin(string _userName, string _passWord, string _thumbprint)
        {
            GlobalBuffer globalBuffer = GlobalBuffer.GetInstance();
            // The port follows the certificate mode: UseEKey true with CertMode 1 selects GMPort,
            // while CertMode 0 or UseEKey false selects Port. The choice is stored later through
            // ChangeLogin2ISCPPort.
            int port = (config.UseEKey && config.CertMode == 1) ? config.GMPort : config.Port;
            logger.PublishMsg(LogLevel.INFO, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.START_LOGIN), config.CurrentIPAddress + ":" + port));
            while (true)
            {
                CONNECTION_RESULT result = WanMCommProxy.GetInstance().Connection(config.CurrentIPAddress, (ushort)port, _thumbprint, mainWindow, globalBuffer.CurrentDoubleCert);
                if (CONNECTION_RESULT.OK == result)
                {
                    break;
                }
                // Only a plain FAIL result is retried; any other non-OK result ends the login at
                // once, as does AutoReconnect being off or HasRequireLogin being false.
                if (CONNECTION_RESULT.FAIL != result || !config.AutoReconnect || !globalBuffer.HasRequireLogin)
                {
                    return loginFailed();
                }
                Thread.Sleep(config.RECONNECT_INTERVAL);
                // Checked again after the wait, so a login that is no longer wanted stops here
                // instead of connecting once more.
                if (!globalBuffer.HasRequireLogin)
                {
                    return loginFailed();
                }
            }

            misaren.WanM.DotNetWanM.Message ackMsg;
            // The answer is read synchronously here because RecvMsgThread is not started until
            // after a successful login.
            if (!WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(WanMProtocolEngine.CreatePktLogin(_userName, _passWord, LOGIN_VERSION)))
                || !WanMCommProxy.GetInstance().ReceiveMsg(out ackMsg))
            {
                logger.PublishMsg(LogLevel.ERROR, true, "登录ISCP主站失败，原因:发送登录请求或接收登录应答失败");
                WanMCommProxy.GetInstance().CloseConnection();
                return loginFailed();
            }
            PktAckLogin ackLogin = null;
            if (WanMPackType.LINKACKLOGIN == WanMProtocolEngine.GetWanMPacketType(ackMsg))
            {
                ackLogin = WanMProtocolEngine.DeserializePktAckLogin(ackMsg);
            }
            // ackLogin stays null when the reply is some other packet type; a nonzero RetCode is
            // the server's refusal, whose text comes from WSMsgList.
            if (ackLogin == null || ackLogin.RetCode != 0)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "登录ISCP主站失败，原因:" + (ackLogin == null ? "主站的应答不是登录应答" : WSMsgList.GetMsg(ackLogin.RetCode)));
                WanMCommProxy.GetInstance().CloseConnection();
                return loginFailed();
            }

            // User name, password and certificate are kept in GlobalBuffer so relogin can repeat
            // the login with them.
            globalBuffer.ChangeLoggedToIscpUser(_userName);
            config.UserName = _userName;
            config.DisplayUserName = _userName;
            globalBuffer.ChangeLoginToISCPServerPassword(_passWord);
            globalBuffer.ChangeCurrentCert(_thumbprint);
            globalBuffer.ChangeLogin2ISCPPort(port);
            TempBuffer.GetInstance().ResetTempBuffer();
            // The init flags start false and gate sending in SendInstDataThread: file transfers
            // wait for FileInitStatus, each instruction kind for its own flag, and XML uplink for
            // the system XML user's login status.
            globalBuffer.FileInitStatus = false;
            globalBuffer.ISTInitStatus = false;
            globalBuffer.FJYInitStatus = false;
            globalBuffer.SSKHInitStatus = false;
            globalBuffer.ChangeSysDefXMLUserLoginStatus(false);
            // Must precede the thread start-up: the instruction loop runs only while CommStatus is
            // CONNECTED, so started earlier it would end at once.
            SetCommStatus(COMMSTATUS.CONNECTED, true);
            uiInterface.ChangeCommunicationButtonStatus(false, true);
            logger.PublishMsg(LogLevel.INFO, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.LOGIN_OK));

            RecvMsgThread.StartupThread();
            SendFileDataThread.StartupThread();
            SendInstDataThread.StartupThread();
            sendStartupRequests();
            return true;
        }

        /// <summary>
        /// A failed login ends the wish to log in, so the login button works again.
        /// </summary>
        private bool loginFailed()
        {
            // Clearing HasRequireLogin stops both the connect retry loop and any later automatic
            // relogin.
            GlobalBuffer.GetInstance().HasRequireLogin = false;
            SetCommStatus(COMMSTATUS.OFFLINE, false);
            uiInterface.ChangeCommunicationButtonStatus(true, false);
            return false;
        }

        /// <summary>
        /// File module (201), each instruction kind the user's groups hold (MyGroup lists the
        /// instruction name) with the records of every instruction group (101), the system XML
        /// user's session (108) and the server time (21).
        /// </summary>
        private void sendStartupRequests()
        {
            WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(WanMProtocolEngine.CreatePktFileInit()));
            foreach (string instName in new string[] { "IST", "FJY1", "SSKH" })
            {
                // Contains is a substring test on the configured group value, so an instruction
                // kind is included whenever its name appears anywhere in that value.
                if (!config.Get_MyGroupConfigValue().Contains(instName))
                {
                    continue;
                }
                PktInstInfo pkt = new PktInstInfo();
                pkt.Type = (ushort)WanMPackType.PacketTypeInstInfo;
                pkt.InstName = instName;
                foreach (EtyInstStore store in ManageInstTran.GetInstance().InstStores)
                {
                    if (store.InstName != instName)
                    {
                        continue;
                    }
                    // SentRecNum is rewound to ConfirmedRecNum so records sent but never confirmed
                    // go out again; with 40 confirmed and 55 sent, sendDBFInst resumes from record
                    // 40, which is also the OrderStartRecNo reported here.
                    store.SXDBF.SentRecNum = store.SXDBF.ConfirmedRecNum;
                    InstInfo instInfo = new InstInfo();
                    instInfo.GroupName = store.GroupName;
                    instInfo.OrderStartRecNo = (uint)store.SXDBF.ConfirmedRecNum;
                    // TnovrAccount carries the record count of the store's XXDBF file.
                    instInfo.TnovrAccount = (uint)store.XXDBF.RecNum;
                    pkt.InstInfoList.Add(instInfo);
                }
                // The count is cast to ushort, matching the packet field.
                pkt.InstInfoNumber = (ushort)pkt.InstInfoList.Count;
                WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(pkt));
            }
            // The XML uplink file gets the same rewind to its confirmed count as the DBF stores.
            if (ManageInstTran.GetInstance().XMLSXISF_File != null)
            {
                ManageInstTran.GetInstance().XMLSXISF_File.SentRecNum = ManageInstTran.GetInstance().XMLSXISF_File.ConfirmedRecNum;
            }
            WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(
                WanMProtocolEngine.CreatePktSession(ManageInstTran.SYSDEF_XML_SESSIONNAME, ManageInstTran.SYSDEF_XML_SESSIONID, XMLStreamServer.HEARTBEAT_TIMEOUT)));
            SendFileDataThread.SendMarketTimeReqToISCP();
        }

        /// <summary>
        /// Sends PktQuit while linked and closes the link. It neither stops the threads (it is also
        /// called from the receive thread, which they would wait for) nor changes HasRequireLogin.
        /// </summary>
        public void DoLogOff()
        {
            // PktQuit goes out only on a CONNECTED link; otherwise the connection is just closed.
            if (COMMSTATUS.CONNECTED == GlobalBuffer.GetInstance().CommStatus)
            {
                WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(WanMProtocolEngine.CreatePktQuit(GlobalBuffer.GetInstance().LoggedToIscpUser.UserName)));
            }
            SetCommStatus(COMMSTATUS.OFFLINE, false);
            GlobalBuffer.GetInstance().FileInitStatus = false;
            WanMCommProxy.GetInstance().CloseConnection();
            logger.PublishMsg(LogLevel.INFO, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.LOGOUT_OK));
        }

        /// <summary>
        /// The link is lost: offline, and while the user still wants to be logged in (and
        /// AutoReconnect), a new login with the last credentials once the threads have ended.
        /// </summary>
        public void OnLinkBroken()
        {
            // Going OFFLINE first makes the instruction loop's condition false, which lets the
            // worker threads end.
            SetCommStatus(COMMSTATUS.OFFLINE, false);
            if (GlobalBuffer.GetInstance().HasRequireLogin && config.AutoReconnect)
            {
                // relogin blocks until the worker threads have ended, so it runs on its own
                // background thread rather than on the caller's.
                Thread reloginThread = new Thread(relogin);
                reloginThread.IsBackground = true;
                reloginThread.Start();
            }
        }

        private void relogin()
        {
            // Each StopThread waits until its thread is no longer alive.
            RecvMsgThread.StopThread();
            SendFileDataThread.StopThread();
            SendInstDataThread.StopThread();
            Thread.Sleep(config.RECONNECT_INTERVAL);
            // Login may have been abandoned during the wait; then no new login is attempted.
            if (GlobalBuffer.GetInstance().HasRequireLogin)
            {
                EtyUserInfo user = GlobalBuffer.GetInstance().LoggedToIscpUser;
                DoLogin(user.UserName, GlobalBuffer.GetInstance().Password, GlobalBuffer.GetInstance().CurrentCert);
            }
        }

        public void SetCommStatus(COMMSTATUS _commStatus, bool _linked)
        {
            GlobalBuffer.GetInstance().ChangeCommStatus(_commStatus);
            // Only a linked state (_linked true) also notifies the controller through OnLinkOK.
            uiInterface.ChangeCommunicationStateIcon(_linked);
            if (_linked)
            {
                ctlInterface.OnLinkOK();
            }
        }

        /// <summary>
        /// Uploads a log line to the central server while linked.
        /// </summary>
        public void SendLogMsgToISCP(string _format, params object[] _paraList)
        {
            // The text is formatted before the connection check so the warning can include it.
            string msg = string.Format(_format, _paraList);
            if (COMMSTATUS.CONNECTED != GlobalBuffer.GetInstance().CommStatus)
            {
                logger.PublishMsg(LogLevel.WARN, "未连接ISCP主站，日志未上传:" + msg);
                return;
            }
            // The timestamp is local time as a 14-digit string, year first down to seconds.
            WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(WanMProtocolEngine.CreatePktUploadLog(msg, DateTime.Now.ToString("yyyyMMddHHmmss"))));
        }

        /// <summary>
        /// The central server's time is shown; the clock of this host is left alone.
        /// </summary>
        public void ResponseQueryServerTimeReq(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktAckServerTime pkt = WanMProtocolEngine.DeserializePktAckServerTime(_wanMsg);
                // The stored time is this host's clock at the moment the answer arrives, not the
                // server's time in the packet.
                GlobalBuffer.GetInstance().ChangeLastTimeQueryServerTime(DateTime.Now);
                logger.PublishMsg(LogLevel.INFO, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.SHOW_TIME), pkt.NowTime));
                ctlInterface.ServiceTimeUpdate();
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收ISCP主站服务器时间失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// The XML users' message counters start again.
        /// </summary>
        public void ResetXMLMsgOfUserCount()
        {
            XMLStreamServer.GetInstance().DailyInit();
        }

        /// <summary>
        /// The last serial numbers handed out, from the configuration.
        /// </summary>
        public void GetMaxLSNum()
        {
            // Copies the four per-kind serial counters from the configuration into GlobalBuffer.
            GlobalBuffer.GetInstance().ChangeISTMaxLSNum(config.ZJSXLSNum);
            GlobalBuffer.GetInstance().ChangeFJYMaxLSNum(config.FJYSXLSNum);
            GlobalBuffer.GetInstance().ChangeSSKHMaxLSNum(config.SSKHSXLSNum);
            GlobalBuffer.GetInstance().ChangeXMLMaxLSNum(config.XMLSXLSNum);
        }
    }
}

/*
 * Wraps one WanM communication context so callers can open an SSL connection to the upstream ISCP
 * master server, send messages and collect replies. Init registers this object as the context's
 * event, log and message handler and starts the context. Connection then builds the connection
 * settings, creates the connection under a lock on the context, and polls a result field that the
 * OnConnectOK and OnConnectFail callbacks set. OnMessage drains received messages into a shared
 * queue, which GetMsgQueueOfBuffer and ReceiveMsg empty under the same lock. The certificate and
 * key read from an EKey are kept in static fields and reused while the chosen thumbprint stays the
 * same.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MISAREN.DCOM.Entity;
using misaren.WanM.DotNetWanM;
using MISAREN.Log;
using System.Threading;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.DBFile;
using System;
using misaren.ssl.DotNetSsl;
using LogLevel = MISAREN.Log.LogLevel;
using Message = misaren.WanM.DotNetWanM.Message;

namespace MISAREN.DCOM.WanM
{
    /// <summary>
    /// 封装WanM类，其它程序引用本类进行通信前置平台开发.
    /// </summary>
    public class WanMCommProxy : ICommContextEventHandler, IConnectionEventHandler, IMessageEventHandler, ILogHandler
    {
        /// <summary>
        /// Thumbprint of the certificate currently cached in the static fields below. It is
        /// compared case-insensitively to decide whether the EKey must be read again, and
        /// ResetEKeyBuffer clears it along with them.
        /// </summary>
        private static string readThumbprint = "";

        /// <summary>
        /// Signing certificate, private key and, in double-certificate mode, encryption certificate
        /// filled by SSCCEKey. They are static, so they survive across connections until
        /// ResetEKeyBuffer clears them.
        /// </summary>
        private static X509Certificate cert = null;

        private static EVP_PKEY privateKey = null;
        private static X509Certificate cert_enc = null;

        private ILog logger = new Logger();


        /// <summary>
        /// Private so that instances come only from GetInstance; the context is created here but is
        /// not initialised until Init runs.
        /// </summary>
        private WanMCommProxy()
        {
            this.comm_ctx = new CommContext();
        }

        private static WanMCommProxy instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static WanMCommProxy GetInstance()
        {
            if (WanMCommProxy.instance == null)
            {
                WanMCommProxy.instance = new WanMCommProxy();
            }

            return WanMCommProxy.instance;
        }
        public ILog Logger
        {
            get
            {
                return this.logger;
            }
            set
            {
                this.logger = value;
            }
        }

        /// <summary>
        /// These settings objects are reused: Init hands comm_cfg to the context once, and
        /// ConfigConnCfg overwrites conn_cfg on each Connection call.
        /// </summary>
        private CommContextConfig comm_cfg = new CommContextConfig();
        private ConnectionConfig conn_cfg = new ConnectionConfig();
        private ListenerConfig ltn_cfg = new ListenerConfig();

        /// <summary>
        /// CloseConnection, Uninit and GetWanMBufferAval check this for null. SendDirectMsg,
        /// SendMsg, ReceiveMsg and GetMsgQueueOfBuffer call it directly, so they need a Connection
        /// call to have created it first.
        /// </summary>
        private Connection conn;
        private CommContext comm_ctx;
        private string serverIP;
        private ushort serverPort;

        public ushort ServerPort
        {
            get { return serverPort; }
        }

        public string ServerIP
        {
            get { return serverIP; }
        }

        /// <summary>
        /// Upper bound on queued messages: obtainMessage stops reading once msgQueue holds this
        /// many, and OnMessage warns when a single call reads exactly this many.
        /// </summary>
        public const int BUFFERSIZE = 30000;

        /// <summary>
        /// Filled through obtainMessage and emptied by GetMsgQueueOfBuffer and ReceiveMsg, each
        /// under lock(msgQueue).
        /// </summary>
        private Queue<Message> msgQueue = new Queue<Message>();
        /// <summary>
        /// The handlers are assigned before comm_ctx.Init receives comm_cfg, so they are already in
        /// place when the context is initialised and started.
        /// </summary>
        public void Init()
        {
            this.comm_cfg.EventHandler = this;
            this.comm_cfg.LogHandler = this;

            this.conn_cfg.EventHandler = this;
            this.conn_cfg.MsgHandler = this;

            this.comm_ctx.Init(this.comm_cfg);
            this.comm_ctx.Start();
        }

            /// <summary>
            /// Written by OnConnectOK and OnConnectFail and polled by Connection; Connection resets
            /// it to WAITTING before each attempt.
            /// </summary>
            private CONNECTION_RESULT CurrentConnectResult = CONNECTION_RESULT.WAITTING;
        public delegate void BeforeConnectionDgt(string _ip, ushort _port, string _thumbprint);
        /// <summary>
        /// Raised after the connection settings are built successfully and before the connection is
        /// created, with the same IP, port and thumbprint passed to Connection.
        /// </summary>
        public event BeforeConnectionDgt BeforeConnectionEvent;

        /// <summary>
        /// 连接上级ISCP主站服务器
        /// </summary>
        /// <param name="_ip">上级服务器IP</param>
        /// <param name="_port">上级服务器端口</param>
        /// <returns>是否连接成功</returns>
        public CONNECTION_RESULT Connection(string _ip, ushort _port, string _thumbprint, Form _mainWin, bool _doublecertOfSelectedCert)
        {
            try
            {
                // Stored first so that log text and the ServerIP/ServerPort properties reflect the
                // latest attempt even when it fails.
                serverIP = _ip;
                serverPort = _port;

                //把WanM的配置读到connCfg里去
                CONNECTION_RESULT ret = ConfigConnCfg(this.conn_cfg, _thumbprint, _mainWin, _doublecertOfSelectedCert);
                // A non-OK result from the certificate step is returned unchanged, so the caller
                // can tell a certificate problem apart from a failed connect.
                if (CONNECTION_RESULT.OK != ret)
                {
                    return ret;
                }

                if (BeforeConnectionEvent != null)
                {
                    BeforeConnectionEvent(_ip, _port, _thumbprint);
                }

                ErrorCode error_code;
                // Locking the context serialises connection creation with Uninit, which stops and
                // destroys the same context under this lock.
                lock (comm_ctx)
                {
                    // If login is no longer required, the attempt is abandoned with
                    // ENDINGCONNECTION before any connection is created.
                    if (!GlobalBuffer.GetInstance().HasRequireLogin)
                    {
                        return CONNECTION_RESULT.ENDINGCONNECTION;
                    }
                    // Reset before NewConnection so that a result left by an earlier attempt
                    // cannot end the wait loop below.
                    CurrentConnectResult = CONNECTION_RESULT.WAITTING;
                    logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "正在创建到ISCP主站服务器(IP:" + serverIP + ",Port:" + serverPort.ToString() + ")的连接...");
                    conn = comm_ctx.NewConnection(serverIP, serverPort, conn_cfg, out error_code);
                    // A non-OK error code and a null connection both lead to FAIL with the same
                    // log text.
                    if (error_code != ErrorCode.ERROR_OK)
                    {
                        logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "调用WanM中间件进行通信连接时，创建到ISCP主站服务器(IP:" + serverIP + ",Port:" + serverPort.ToString() + ")的连接失败，错误码:" + error_code.ToString());
                        return CONNECTION_RESULT.FAIL;
                    }

                    if (conn == null)
                    {
                        logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "调用WanM中间件进行通信连接时，创建到ISCP主站服务器(IP:" + serverIP + ",Port:" + serverPort.ToString() + ")的连接失败，错误码:" + error_code.ToString());
                        return CONNECTION_RESULT.FAIL;
                    }
                }

                // Polls every 100 ms until a callback changes the result or HasRequireLogin turns
                // false. The loop itself has no time limit, so it ends only through one of those
                // two events.
                do
                {
                    Thread.Sleep(100);
                }
                while (CurrentConnectResult == CONNECTION_RESULT.WAITTING && GlobalBuffer.GetInstance().HasRequireLogin);

                // Checked before the callback result, so ending the login takes precedence even if
                // a callback has already reported OK or FAIL.
                if (!GlobalBuffer.GetInstance().HasRequireLogin)
                {
                    return CONNECTION_RESULT.ENDINGCONNECTION;
                }
                if (CurrentConnectResult == CONNECTION_RESULT.FAIL)
                {
                    return CONNECTION_RESULT.FAIL;
                }

                // Messages left over from an earlier connection are discarded once the new
                // connection is up.
                this.msgQueue.Clear();

                logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "调用WanM中间件进行通信连接时，创建到ISCP主站服务器(IP:" + serverIP + ",Port:" + serverPort.ToString() + ")的连接成功，当前连接状态:" + conn.GetStatus().ToString());
            }
            catch (Exception ex)
            {
                // Any exception from the settings, the event subscribers or the middleware is
                // logged with its stack trace and reported as FAIL.
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "调用WanM中间件进行通信连接时失败，原因:" + ex.Message + ",位置" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                return CONNECTION_RESULT.FAIL;
            }

            return CONNECTION_RESULT.OK;
        }

        /// <summary>
        /// Clearing the cache makes the next EKey-mode ConfigConnCfg read the EKey again, because
        /// NeedGetValidCertKeyGM returns true when cert is null.
        /// </summary>
        public static void ResetEKeyBuffer()
        {
            readThumbprint = "";
            cert = null;
            privateKey = null;
            cert_enc = null;
        }

        /// <summary>
        /// 把WanM的配置读到connCfg里去
        /// </summary>
        /// <param name="connCfg">WanM的配置</param>
        /// <param name="_mainWin">宿主主窗体</param>
        protected CONNECTION_RESULT ConfigConnCfg(ConnectionConfig connCfg, string _thumbprintOfSelectedCert, Form _mainWin, bool _doublecertOfSelectedCert)
        {
            // Stays OK unless an EKey read runs. A failed read is returned at once, before connCfg
            // is changed.
            CONNECTION_RESULT ret = CONNECTION_RESULT.OK;
            if (ConfigInfoXML.GetInstance().UseEKey)
            {
                // CertMode 1 takes certificate and key files named in the configuration, so
                // nothing is read from the EKey here; any other mode reads from the EKey.
                if (ConfigInfoXML.GetInstance().CertMode == 1)
                {
                    logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "使用文件证书...");
                    if (!string.IsNullOrEmpty(_thumbprintOfSelectedCert))
                    {
                        logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "正在读取文件证书数据...,证书数字指纹是[" + _thumbprintOfSelectedCert + "]");
                    }
                }
                else
                {
                    // With an empty thumbprint no EKey read happens, and whatever cert and key are
                    // cached (possibly null) are used as they are.
                    if (!string.IsNullOrEmpty(_thumbprintOfSelectedCert))
                    {
                        // Skipped when the cached certificate already belongs to this thumbprint,
                        // so repeated connections do not reopen the EKey.
                        if (NeedGetValidCertKeyGM(_thumbprintOfSelectedCert, _doublecertOfSelectedCert))
                        {
                            logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "正在读取EKey数据...,选取的EKey数字指纹是[" + _thumbprintOfSelectedCert + "]");

                            if (_doublecertOfSelectedCert)
                            {
                                logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "_doublecertOfSelectedCert == true...");

                                ret = SSCCEKey.GetValidCertKeyFromEkeyGM(out cert, out privateKey, out cert_enc, _thumbprintOfSelectedCert, _doublecertOfSelectedCert, _mainWin);
                            }
                            else
                            {
                                logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "_doublecertOfSelectedCert == false...");

                                ret = SSCCEKey.GetValidCertKeyFromEkey(out cert, out privateKey, _thumbprintOfSelectedCert, _mainWin);
                                // Cleared so that an encryption certificate from an earlier
                                // double-certificate read is not carried into single-certificate
                                // mode.
                                cert_enc = null;
                            }

                            if (CONNECTION_RESULT.OK != ret)
                            {
                                return ret;
                            }
                            // Recorded only after a successful read; NeedGetValidCertKeyGM
                            // compares later thumbprints against it.
                            readThumbprint = _thumbprintOfSelectedCert;
                            logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "读取EKey数据成功");
                        }
                    }
                }
            }

            // SSL is always enabled. The branches below only choose the GM flag, the certificate
            // source and the verification mode.
            connCfg.SslCfg.UseSsl = true;

            connCfg.SslCfg.CertificationMode = 0;

            if (ConfigInfoXML.GetInstance().UseEKey)
            {
                if (ConfigInfoXML.GetInstance().CertMode == 1)
                {
                    // File mode uses GM SSL with certification mode 1, takes the CA, signing and
                    // encryption certificate and key paths from the configuration, and marks the
                    // global buffer as using double certificates.
                    connCfg.SslCfg.UseSsl = true;
                    connCfg.SslCfg.UseSsl_GM = true;

                    connCfg.SslCfg.CertificationMode = 1;

                    connCfg.SslCfg.CaCertificationPath = ConfigInfoXML.GetInstance().CaCertPath;
                    connCfg.SslCfg.LocalCertificationPath = ConfigInfoXML.GetInstance().SignCertPath;
                    connCfg.SslCfg.PrivateKeyFile = ConfigInfoXML.GetInstance().SignKeyPath;
                    connCfg.SslCfg.LocalCertificationPath_Enc = ConfigInfoXML.GetInstance().EncCertPath;
                    connCfg.SslCfg.PrivateKeyFile_Enc = ConfigInfoXML.GetInstance().EncKeyPath;

                    connCfg.SslCfg.VerifyMode = 0; //不认证

                    GlobalBuffer.GetInstance().ChangeCurrentDoubleCert(true);

                    logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "Use Double Cert with software_encrypt certificates...");
                }
                else
                {
                    // In EKey mode, the double-certificate path sets both certificates but no
                    // private key object. The single path sets the certificate and its key, with
                    // GM off and no verification.
                    if (_doublecertOfSelectedCert)
                    {
                        connCfg.SslCfg.UseSsl_GM = true;

                        connCfg.SslCfg.X509Cert = cert;
                        connCfg.SslCfg.X509Cert_Enc = cert_enc;

                        logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "Use Double Cert...");
                    }
                    else
                    {
                        connCfg.SslCfg.UseSsl_GM = false;

                        connCfg.SslCfg.X509Cert = cert;

                        connCfg.SslCfg.PrivateKey = privateKey;

                        connCfg.SslCfg.VerifyMode = 0; //不认证

                        logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "Use Single Cert......");
                    }
                }

            }
            else
            {
                // Without an EKey no local certificate is set: only plain SSL without GM and
                // without verification.
                connCfg.SslCfg.UseSsl_GM = false;
                connCfg.SslCfg.VerifyMode = 0; //不认证

                logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "Use Single Cert without Ekey......");
            }
            // Rate limits come from the configuration; the other values are fixed, such as
            // 16384-byte fragments, timeouts of 30, a heartbeat interval of 10 and queues of 10000
            // messages each.
            connCfg.SendRateMode = 0;
            connCfg.SendRate = ConfigInfoXML.GetInstance().SendRate;
            connCfg.RecvRateMode = 0;
            connCfg.RecvRate = ConfigInfoXML.GetInstance().RecvRate;
            connCfg.FragmentSize = 16384;
            connCfg.TimeOut = 30;
            connCfg.NeedHeartBeat = 1;
            connCfg.TimeHeartBeat = 10;
            connCfg.SendQueueLen = 10000;
            connCfg.RecvQueueLen = 10000;
            connCfg.SslCfg.HandShakeTimeout = 30;

            return ret;
        }



        /// <summary>
        /// Returns true when the cert or key is missing, or when the thumbprint differs from the
        /// last one read, ignoring case; for example, cached "AB12" and requested "ab12" give
        /// false.
        /// </summary>
        private bool NeedGetValidCertKey(string _thumbprintOfSelectedCert)
        {
            if (null == cert || null == privateKey)
            {
                return true;
            }

            int compareRet = String.Compare(_thumbprintOfSelectedCert, readThumbprint, true);//第三个忽略大小写

            if (compareRet == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same test as NeedGetValidCertKey, except that in double-certificate mode only cert is
        /// checked for null before the thumbprints are compared.
        /// </summary>
        private bool NeedGetValidCertKeyGM(string _thumbprintOfSelectedCert, bool _doublecertOfSelectedCert)
        {
            if(_doublecertOfSelectedCert)
            {
                if (null == cert)      //由于加解密证书的来源不同，加解密的证书未必能用EKeyHelper.GetInstance().ComputeC3Thumbprint算出,
                                       //故只判断1个证书，而不是像使用单证书时那样判断2个证书
                {
                    return true;
                }
            }
            else
            {
                if (null == cert || null == privateKey)
                {
                    return true;
                }
            }

            int compareRet = String.Compare(_thumbprintOfSelectedCert, readThumbprint, true);//第三个忽略大小写

            if (compareRet == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void CloseConnection()
        {
            // Closes only a connection that currently reports CONNECTION_OK; a null connection or
            // one in any other state is left alone.
            if (conn != null && ConnectionStatus.CONNECTION_OK == conn.GetStatus())
            {
                conn.Close();
            }
        }

        /// <summary>
        /// 关闭连接.关闭WanM服务
        /// </summary>
        public void Uninit()
        {
            // Closes any existing connection whatever its status, then stops and destroys the
            // context under the lock that Connection uses.
            lock (this.comm_ctx)
            {
                if (null != conn)
                {
                    conn.Close();
                }

                this.comm_ctx.Stop();
                this.comm_ctx.Destroy();
            }
        }

        /// <summary>
        /// 发送透明消息，业务层使用
        /// </summary>
        /// <param name="_msg">消息体</param>
        /// <returns>true:已发送消息  false:发送失败</returns>
        public bool SendDirectMsg(Message _msg)
        {
            bool ret = false;

            // Sends without a wait time. ERROR_VALIDATE returns false without a log entry; any
            // other non-OK code is logged and returns false.
            ErrorCode error_code = conn.SendMsg(_msg);
            if (ErrorCode.ERROR_OK == error_code)
            {
                ret = true;
            }
            else if (ErrorCode.ERROR_VALIDATE == error_code)
            {
                ret = false;
            }
            else if (error_code != ErrorCode.ERROR_OK)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "向WanM发送消息时失败，原因:" + error_code);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="_msg">消息体</param>
        /// <returns>true:已发送消息 false:发送失败</returns>
        public bool SendMsg(Message _msg)
        {
            int nWaitTime = 300;
            // Passes a wait value of 300 to the middleware send; any non-OK code is logged and
            // returns false.
            ErrorCode error_code = conn.SendMsg(_msg, nWaitTime);
            if (error_code != ErrorCode.ERROR_OK)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "向WanM发送消息时失败，原因:" + error_code);
                return false;
            }

            return true;
        }

        public Queue<Message> GetMsgQueueOfBuffer()
        {
            Queue<Message> tempMsgQueue = null;
            lock (msgQueue)
            {
                // Always returns a new queue, never null, and leaves msgQueue empty. When nothing
                // is buffered it first reads from conn directly, so callers can get messages even
                // if OnMessage has not run; an empty result means nothing arrived.
                tempMsgQueue = new Queue<Message>();
                if (msgQueue.Count <= 0)
                {
                    obtainMessage(conn);
                }

                while (msgQueue.Count > 0)
                {
                    tempMsgQueue.Enqueue(msgQueue.Dequeue());
                }
            }
            return tempMsgQueue;
        }

        /// <summary>
        /// 接收消息，该方法为阻塞模式,没有消息时消息主进程会一直阻塞等待消息到来
        /// </summary>
        /// <param name="_msgBuf">消息体</param>
        /// <returns>true:已接收到消息</returns>
        public bool ReceiveMsg(out Message _msgBuf)
        {
            // Assigned up front so that the out parameter holds an empty message when false is
            // returned.
            _msgBuf = new Message();

            // Polls every 100 ms while the connection stays OK.
            while (ConnectionStatus.CONNECTION_OK == conn.GetStatus()) //等待消息到来
            {
                int msgCnt = 0;
                lock (msgQueue)
                {
                    msgCnt = msgQueue.Count;
                }

                if (msgCnt > 0)
                {
                    break;
                }

                Thread.Sleep(100);
                continue;
            }

            // Returns false with a log entry once the connection is no longer OK, even if messages
            // are still queued.
            if (conn.GetStatus() != ConnectionStatus.CONNECTION_OK)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "以阻塞的方式接收WanM消息时失败，原因:sockect连接已关闭");
                return false;
            }

            lock (msgQueue)
            {
                _msgBuf = msgQueue.Dequeue();
            }

            return true;
        }

        /***************************回调函数*********************/
        public virtual void OnAcceptFailed(Listener listener, string peerIp, string interfaceIp, ushort port, ErrorCode errCode, string errInfo)
        {
        }

        //出现错误发送的消息
        public virtual void OnConnectFail(Connection connection, ErrorCode errCode, string errInfo)
        {
            // Ends the wait loop in Connection with FAIL.
            CurrentConnectResult = CONNECTION_RESULT.FAIL;
            ConnectionInfo connInfo = connection.GetInfo();
            logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "连接ISCP主站服务器(IP:" + connInfo.PeerIp + ",Port:" + connInfo.Port + ")失败,原因:" + errInfo + "(" + errCode + ")!");
        }

        public virtual void OnConnectionAccepted(Listener listener, Connection connection, out ConnectionConfig connectionConfig)
        {
            connectionConfig = new ConnectionConfig();
        }

        public delegate void ConnectionCloseDgt(Connection connection, ErrorCode errCode, string errInfo);
        public event ConnectionCloseDgt ConnectionCloseEvent;
        public virtual void OnConnectionClose(Connection connection, ErrorCode errCode, string errInfo)
        {
            ConnectionInfo connInfo = connection.GetInfo();
            if (ConnectionCloseEvent != null)
            {
                // Subscribers are notified before the close is logged.
                ConnectionCloseEvent(connection, errCode, errInfo);
            }
            logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "关闭与ISCP主站服务器(IP:" + connInfo.PeerIp + ",Port:" + connInfo.Port + ")的连接");
        }

        public virtual void OnConnectOK(Connection connection)
        {
            ConnectionInfo connInfo = connection.GetInfo();
            // Ends the wait loop in Connection with OK.
            CurrentConnectResult = CONNECTION_RESULT.OK;
            logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "连接ISCP主站服务器(IP:" + connInfo.PeerIp + ",Port:" + connInfo.Port + ")成功!");
        }

        public virtual void OnListenerClose(Listener listener, ErrorCode errCode, string errInfo)
        {
        }

        public virtual void OnListenerReady(Listener listener)
        {
        }

        public virtual void OnHeartBeatWanted(Connection connection)
        {
        }

        public virtual void OnRecvQueueFull(Connection connection)
        {

        }

        public virtual void OnSendQueueWritable(Connection connection, int prio)
        {

        }

        /// <summary>
        /// Reads with RecvMsg(msg, false) until a read returns a non-OK code or the queue reaches
        /// BUFFERSIZE, and returns how many messages it queued. A fresh Message is allocated after
        /// each enqueue so the queued object is not reused. Both callers hold lock(msgQueue).
        /// </summary>
        private int obtainMessage(Connection _connection)
        {
            Message msg = new Message();
            int msgCnt = 0;
            while (msgQueue.Count < BUFFERSIZE)
            {
                if (_connection.RecvMsg(msg, false) != ErrorCode.ERROR_OK)
                {
                    break;
                }
                msgQueue.Enqueue(msg);
                ++msgCnt;
                msg = new Message();
            }
            return msgCnt;
        }

        public virtual void OnMessage(Connection connection)
        {
            ///调用WanM中间件接收上级:ISCP主站服务器返回的信息
            int msgCnt = 0;
            lock (msgQueue)
            {
                msgCnt = obtainMessage(connection);
            }

            // True only when this call alone filled the queue from empty to BUFFERSIZE; for
            // example, with 100 already queued the read stops at 29900 and no warning is logged.
            if (msgCnt == BUFFERSIZE)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_WARN, "OnMessage,从WanM中获取的Msg数目达到设定的BUFFERSIZE:" + msgCnt);
            }
        }

        public virtual int OnMessageParse(Connection connection, byte[] buffer)
        {
            return 0;
        }

        public virtual void Log(misaren.WanM.DotNetWanM.LogLevel level, string message)
        {
            if (misaren.WanM.DotNetWanM.LogLevel.LOGLEVEL_NONE == level)
            {
                return;
            }
            // The level value is cast straight across, so the two enums are assumed to share
            // numbering. NONE is dropped, TIMERECORD becomes INFO and RELEASE becomes DEBUG.
            MISAREN.Log.LogLevel targetLevel = (MISAREN.Log.LogLevel)level;
            if (level == misaren.WanM.DotNetWanM.LogLevel.LOGLEVEL_TIMERECORD)
            {
                targetLevel = MISAREN.Log.LogLevel.LOGLEVEL_INFO;
            }
            else if (misaren.WanM.DotNetWanM.LogLevel.LOGLEVEL_RELEASE == level)
            {
                targetLevel = MISAREN.Log.LogLevel.LOGLEVEL_DEBUG;
            }

            logger.PublishMsg(targetLevel, message);
        }

        /// <summary>
        /// Returns the middleware's available buffer for the given priority, or 0 when there is no
        /// connection or its status is not OK.
        /// </summary>
        public int GetWanMBufferAval(int _priority)
        {
            int ret = 0;
            if (conn != null && conn.GetStatus() == ConnectionStatus.CONNECTION_OK)
            {
                ret = conn.GetMsgBufAval(_priority);
            }

            return ret;
        }
    }
}

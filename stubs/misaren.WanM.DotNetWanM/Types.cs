// Stand-in for the vendor messaging library misaren.WanM.DotNetWanM, which cannot be had: the
// codes, configuration classes and callback interfaces its callers (MISAREN.DCOM.WanM, MISAREN.DCOM.MACL, MISAREN.DCOM.FileTranTask, MISAREN.DCOM) use.
// Written from those callers only.
using misaren.ssl.DotNetSsl;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// Results of the library's calls. ERROR_OK answers connection and queue calls,
    /// SmcSccWanMessageSuccessed answers Message.Read*; both are 0.
    /// </summary>
    public enum ErrorCode
    {
        ERROR_OK = 0,
        SmcSccWanMessageSuccessed = ERROR_OK,
        /// <summary>Refused: the send queue has no room, or the context is not started.</summary>
        ERROR_VALIDATE = 1,
        /// <summary>A connect, bind or accept failed.</summary>
        ERROR_CONNECT = 2,
        /// <summary>The connection is closed, or was closed by the far side.</summary>
        ERROR_CLOSED = 3,
        /// <summary>Nothing was heard from the far side within ConnectionConfig.TimeOut seconds.</summary>
        ERROR_TIMEOUT = 4,
        /// <summary>No received message is waiting.</summary>
        ERROR_EMPTY = 5,
        /// <summary>A read past the end of a message.</summary>
        SmcSccWanMessageInvalidMessage = 6
    }

    public enum ConnectionStatus
    {
        CONNECTION_CONNECTING,
        CONNECTION_OK,
        CONNECTION_CLOSED
    }

    /// <summary>
    /// Levels of the library's log lines. INFO..ERROR have the values of MISAREN.Log.LogLevel
    /// (INFO=0, DEBUG=1, WARN=2, ERROR=3), to which WanMCommProxy casts them; the other three it
    /// maps itself.
    /// </summary>
    public enum LogLevel
    {
        LOGLEVEL_INFO = 0,
        LOGLEVEL_DEBUG = 1,
        LOGLEVEL_WARN = 2,
        LOGLEVEL_ERROR = 3,
        LOGLEVEL_TIMERECORD = 4,
        LOGLEVEL_RELEASE = 5,
        LOGLEVEL_NONE = 6
    }

    /// <summary>
    /// Compression asked for a message. The stand-in sends every message uncompressed.
    /// </summary>
    public enum CompressModel
    {
        APPCOM_NONE = 0,
        APPCOM_ZLIB = 1
    }

    public class MessageProperty
    {
        /// <summary>Send queue of the message: the lower the number, the sooner it is sent.</summary>
        public int Priority;
        public CompressModel CompressModel;
    }

    public class ConnectionInfo
    {
        public string PeerIp;
        public ushort Port;
    }

    public class SslConfig
    {
        public bool UseSsl;
        public bool UseSsl_GM;
        public int CertificationMode;
        public int VerifyMode;
        public int HandShakeTimeout;
        public string CaCertificationPath;
        public string LocalCertificationPath;
        public string PrivateKeyFile;
        public string LocalCertificationPath_Enc;
        public string PrivateKeyFile_Enc;
        public X509Certificate X509Cert;
        public X509Certificate X509Cert_Enc;
        public EVP_PKEY PrivateKey;
    }

    /// <summary>
    /// Settings of one connection. Heartbeat and timeout are in seconds; a TimeOut of 0 never
    /// times out. Rates, FragmentSize and SslCfg are kept but not used: the stand-in runs plain TCP
    /// and sends each message in one frame.
    /// </summary>
    public class ConnectionConfig
    {
        public IConnectionEventHandler EventHandler;
        public IMessageEventHandler MsgHandler;
        public SslConfig SslCfg = new SslConfig();
        public int SendRateMode;
        public int SendRate;
        public int RecvRateMode;
        public int RecvRate;
        public int FragmentSize = 16384;
        public int TimeOut;
        public int NeedHeartBeat;
        public int TimeHeartBeat = 10;
        public int SendQueueLen = 10000;
        public int RecvQueueLen = 10000;
    }

    public class CommContextConfig
    {
        public ICommContextEventHandler EventHandler;
        public ILogHandler LogHandler;
    }

    public class ListenerConfig
    {
    }

    /// <summary>
    /// Listener events, raised on the listener's own thread.
    /// </summary>
    public interface ICommContextEventHandler
    {
        void OnListenerReady(Listener listener);
        void OnConnectionAccepted(Listener listener, Connection connection, out ConnectionConfig connectionConfig);
        void OnAcceptFailed(Listener listener, string peerIp, string interfaceIp, ushort port, ErrorCode errCode, string errInfo);
        void OnListenerClose(Listener listener, ErrorCode errCode, string errInfo);
    }

    /// <summary>
    /// Connection events, raised on the connection's own thread, never from inside a call of the user.
    /// </summary>
    public interface IConnectionEventHandler
    {
        void OnConnectOK(Connection connection);
        void OnConnectFail(Connection connection, ErrorCode errCode, string errInfo);
        void OnConnectionClose(Connection connection, ErrorCode errCode, string errInfo);
    }

    /// <summary>
    /// Raised on the connection's reader thread when a message is waiting for Connection.RecvMsg.
    /// </summary>
    public interface IMessageEventHandler
    {
        void OnMessage(Connection connection);
    }

    public interface ILogHandler
    {
        void Log(LogLevel level, string message);
    }
}

// The frame between an XML-stream user and the gateway, both ways over one TCP connection:
//
//   [MsgType: 1 byte][BodyLen: 4 bytes, unsigned, big-endian][Body: BodyLen bytes, UTF-8]
//
// MsgType is an XMLMsgType (SESSIONACK 0, HEARTBEAT 1, BIZDATA 2). The 5-byte header stays within the 32 bytes
// EtyUserSessionData allows beside each message, and BodyLen may not exceed ConfigInfoXML.XMLMsgMaxLen: a larger
// BodyLen ends the session. Received bytes are appended with Add2XMLMsgDataBuffer and one whole frame at a time is
// taken out with MoveOutCompleteMsgFromRXMLMB, so a frame may arrive in any number of pieces.
//
// Bodies:
//   user -> gateway SESSIONACK, the first frame of a connection:
//       <Session><UserName>name</UserName><Password>password</Password></Session>
//   gateway -> user SESSIONACK answering it: <Session><AuthResult>n</AuthResult></Session>, n an AuthResultType value;
//       on anything but Success (2) the gateway closes the connection.
//   gateway -> user SESSIONACK when the central server answers the user's session:
//       <Session><SessionID>id</SessionID><RetCode>n</RetCode></Session>; on RetCode other than 0 the gateway closes.
//   BIZDATA: one XML business message (<Msg>...</Msg>), carried unchanged to and from the central server.
//   HEARTBEAT: empty body. The gateway sends one after HEARTBEAT_INTERVAL seconds without sending anything, and ends a
//       session that has sent nothing for HEARTBEAT_TIMEOUT seconds.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM.XMLStreamUI
{
    /// <summary>
    /// XML流接口服务：本地XML用户通过TCP接入，认证后其XML报文经网关与主站交互
    /// </summary>
    public class XMLStreamServer
    {
        /// <summary>
        /// Bytes before the body in every frame: MsgType and BodyLen.
        /// </summary>
        public const int HEADER_LEN = 5;
        /// <summary>
        /// Seconds without sending after which the gateway sends a heartbeat to the user.
        /// </summary>
        public const uint HEARTBEAT_INTERVAL = 10;
        /// <summary>
        /// Seconds without receiving after which a session ends; also sent to the central server as HBNumber.
        /// </summary>
        public const uint HEARTBEAT_TIMEOUT = 30;
        /// <summary>
        /// Seconds to wait for the central server's answer to a PktSession before sending it again.
        /// </summary>
        public const int SESSION_ACK_TIMEOUT = 30;

        private static XMLStreamServer instance = null;
        private static object instanceLock = new object();
        private static ILog logger = ManageLogger.GetILog();

        private ConcurrentDictionary<string, EtyUserSessionData> userSessDataSet = new ConcurrentDictionary<string, EtyUserSessionData>();
        private TcpListener listener = null;
        private object sessIDLock = new object();

        private XMLStreamServer()
        {
        }

        public static XMLStreamServer GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new XMLStreamServer();
                }
                return instance;
            }
        }

        /// <summary>
        /// Authenticated sessions keyed by user name. Safe to enumerate while sessions come and go.
        /// </summary>
        public IDictionary<string, EtyUserSessionData> UserSessDataSet
        {
            get { return userSessDataSet; }
        }

        /// <summary>
        /// Listens on ConfigInfoXML.XMLStreamUIPort; each connection gets a receive and a send thread.
        /// </summary>
        public void Start()
        {
            try
            {
                TcpListener newListener = new TcpListener(IPAddress.Any, ConfigInfoXML.GetInstance().XMLStreamUIPort);
                newListener.Start();
                listener = newListener;
                Thread acceptThread = new Thread(doAccept);
                acceptThread.IsBackground = true;
                acceptThread.Start(newListener);
                logger.PublishMsg(LogLevel.INFO, "XML流接口服务已在端口" + ConfigInfoXML.GetInstance().XMLStreamUIPort + "启动");
            }
            catch (SocketException er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "XML流接口服务启动失败，原因:" + er.Message);
            }
        }

        /// <summary>
        /// Stops listening and ends every user's session.
        /// </summary>
        public void Quit()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            KickOutAllUser();
        }

        /// <summary>
        /// Closes every user's connection, which ends its threads, and empties UserSessDataSet.
        /// </summary>
        public void KickOutAllUser()
        {
            foreach (EtyUserSessionData session in userSessDataSet.Values)
            {
                endSession(session);
            }
        }

        /// <summary>
        /// The counters of the statistics grid count one day.
        /// </summary>
        public void DailyInit()
        {
            foreach (EtyUserSessionData session in userSessDataSet.Values)
            {
                session.SentToISCPCount = 0;
                session.SentToUserCount = 0;
            }
        }

        /// <summary>
        /// The central server's answer to a user's PktSession: passed on to the user; RetCode 0 lets the user's
        /// business messages go up.
        /// </summary>
        public void SaveXXXMLMsgs2User(PktAckSession _pktAckSession)
        {
            EtyUserSessionData session;
            if (!userSessDataSet.TryGetValue(_pktAckSession.SessionName, out session) || session.SessID != _pktAckSession.SessionID)
            {
                logger.PublishMsg(LogLevel.WARN, "收到会话标识响应，但会话" + _pktAckSession.SessionName + ":" + _pktAckSession.SessionID + "不存在");
                return;
            }
            if (_pktAckSession.RetCode == 0)
            {
                session.LoginAckComplete = true;
            }
            EtyXMLMsg xmlMsg = new EtyXMLMsg();
            xmlMsg.MsgType = XMLMsgType.SESSIONACK;
            xmlMsg.SessionACK = _pktAckSession;
            lock (session.ToUserXMLMsg)
            {
                session.ToUserXMLMsg.Enqueue(xmlMsg);
            }
        }

        /// <summary>
        /// Downlink XML from the central server: each record goes to the user whose SessID is the GroupName.
        /// </summary>
        public void SaveXXXMLMsgs2User(PktTnover _pktTnover)
        {
            foreach (EtyUserSessionData session in userSessDataSet.Values)
            {
                if (session.SessID != _pktTnover.GroupName)
                {
                    continue;
                }
                lock (session.ToUserXMLMsg)
                {
                    foreach (Tnover tnover in _pktTnover.TnoverList)
                    {
                        EtyXMLMsg xmlMsg = new EtyXMLMsg();
                        xmlMsg.MsgType = XMLMsgType.BIZDATA;
                        xmlMsg.BizData = tnover.TnoverData;
                        session.ToUserXMLMsg.Enqueue(xmlMsg);
                    }
                }
                return;
            }
            logger.PublishMsg(LogLevel.WARN, "收到XML下行数据，但会话" + _pktTnover.GroupName + "不存在");
        }

        private void doAccept(object _listener)
        {
            TcpListener tcpListener = (TcpListener)_listener;
            while (true)
            {
                Socket socket;
                try
                {
                    socket = tcpListener.AcceptSocket();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                EtyUserSessionData session = new EtyUserSessionData();
                IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
                session.IPAddress = remote.Address.ToString();
                session.Port = remote.Port;
                session.SessionHandler = socket;
                session.AllocateRecvBuffer();
                session.HeartBeatTime = nowSeconds();
                session.LastSendUserPktTime = nowSeconds();
                session.UserSessionThread = new Thread(doUserSession);
                session.UserSessionThread.IsBackground = true;
                session.SendUserDataThread = new Thread(doSendUserData);
                session.SendUserDataThread.IsBackground = true;
                session.UserSessionThread.Start(session);
                session.SendUserDataThread.Start(session);
            }
        }

        /// <summary>
        /// Receive thread: rebuilds frames from the received bytes, authenticates the first one and queues business
        /// messages for the central server.
        /// </summary>
        private void doUserSession(object _session)
        {
            EtyUserSessionData session = (EtyUserSessionData)_session;
            try
            {
                while (!session.StopSession)
                {
                    if (!session.SessionHandler.Poll(1000000, SelectMode.SelectRead))
                    {
                        if (nowSeconds() - session.HeartBeatTime > HEARTBEAT_TIMEOUT)
                        {
                            logger.PublishMsg(LogLevel.WARN, "XML用户" + session.UserName + "(" + session.IPAddress + ":" + session.Port + ")心跳超时");
                            break;
                        }
                        continue;
                    }
                    int recvLen = session.SessionHandler.Receive(session.RecvBuffer);
                    if (recvLen <= 0)
                    {
                        break;
                    }
                    session.Add2XMLMsgDataBuffer(ref session.RecvBuffer, recvLen);
                    if (!handleCompleteMsgs(session))
                    {
                        break;
                    }
                }
            }
            catch (Exception er)
            {
                if (!session.StopSession)
                {
                    logger.PublishMsg(LogLevel.ERROR, "XML用户" + session.UserName + "(" + session.IPAddress + ":" + session.Port + ")会话出错，原因:" + er.Message);
                }
            }
            endSession(session);
        }

        /// <summary>
        /// Handles every whole frame in the buffer; false ends the session.
        /// </summary>
        private bool handleCompleteMsgs(EtyUserSessionData _session)
        {
            while (_session.XMLMsgDataBufferLen >= HEADER_LEN)
            {
                byte[] buffer = _session.XMLMsgDataBuffer;
                XMLMsgType msgType = (XMLMsgType)buffer[0];
                int bodyLen = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, 1));
                if (bodyLen < 0 || bodyLen > ConfigInfoXML.GetInstance().XMLMsgMaxLen)
                {
                    logger.PublishMsg(LogLevel.ERROR, "XML用户" + _session.UserName + "(" + _session.IPAddress + ":" + _session.Port + ")的报文长度" + bodyLen + "超过上限");
                    return false;
                }
                byte[] completeMsg = _session.MoveOutCompleteMsgFromRXMLMB(HEADER_LEN + bodyLen);
                if (completeMsg == null)
                {
                    return true;
                }
                _session.HeartBeatTime = nowSeconds();
                string body = Encoding.UTF8.GetString(completeMsg, HEADER_LEN, bodyLen);

                if (!_session.LoginSuccess)
                {
                    AuthResultType result = AuthResultType.Unknown;
                    if (msgType == XMLMsgType.SESSIONACK)
                    {
                        result = authenticate(_session, body);
                    }
                    sendFrame(_session, XMLMsgType.SESSIONACK, "<Session><AuthResult>" + (int)result + "</AuthResult></Session>");
                    if (result != AuthResultType.Success)
                    {
                        logger.PublishMsg(LogLevel.WARN, "XML用户(" + _session.IPAddress + ":" + _session.Port + ")认证失败:" + result);
                        return false;
                    }
                    _session.LoginSuccess = true;
                    logger.PublishMsg(LogLevel.INFO, "XML用户" + _session.UserName + "(" + _session.IPAddress + ":" + _session.Port + ")认证成功，会话标识:" + _session.SessID);
                }
                else if (msgType == XMLMsgType.BIZDATA)
                {
                    EtyUserXMLMsgDataBlock block = new EtyUserXMLMsgDataBlock();
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(body);
                        block.XmlMsgNode = doc.DocumentElement;
                    }
                    catch (XmlException er)
                    {
                        logger.PublishMsg(LogLevel.ERROR, "XML用户" + _session.UserName + "的业务报文不是合法的XML，已丢弃，原因:" + er.Message);
                        continue;
                    }
                    block.XMLMsg = body;
                    block.RawData = new byte[bodyLen];
                    Array.Copy(completeMsg, HEADER_LEN, block.RawData, 0, bodyLen);
                    lock (_session.FrUserXMLMsgQueue)
                    {
                        _session.FrUserXMLMsgQueue.Enqueue(block);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the credentials against ConfigInfoXML's XML users; on Success the session is in UserSessDataSet
        /// and has its SessID.
        /// </summary>
        private AuthResultType authenticate(EtyUserSessionData _session, string _body)
        {
            string userName;
            string password;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_body);
                userName = doc.SelectSingleNode("/Session/UserName").InnerText;
                password = doc.SelectSingleNode("/Session/Password").InnerText;
            }
            catch (Exception)
            {
                return AuthResultType.Unknown;
            }

            EtyXMLSTRMUIUser user = null;
            foreach (EtyXMLSTRMUIUser configUser in ConfigInfoXML.GetInstance().Get_XMLSTRMUIUserInfo())
            {
                if (configUser.UserName == userName)
                {
                    user = configUser;
                    break;
                }
            }
            if (user == null)
            {
                return AuthResultType.UnknownUser;
            }
            if (user.Password != password)
            {
                return AuthResultType.PasswordError;
            }
            _session.UserName = userName;
            _session.Password = password;
            if (!userSessDataSet.TryAdd(userName, _session))
            {
                return AuthResultType.UserExist;
            }
            lock (sessIDLock)
            {
                _session.SessID = ConfigInfoXML.GetInstance().GetMaxXMLStreamLSNum().ToString();
            }
            return AuthResultType.Success;
        }

        /// <summary>
        /// Send thread: registers the session with the central server, sends the user's business messages up and
        /// the queued messages and heartbeats down to the user.
        /// </summary>
        private void doSendUserData(object _session)
        {
            EtyUserSessionData session = (EtyUserSessionData)_session;
            try
            {
                while (!session.StopSession)
                {
                    if (session.LoginSuccess)
                    {
                        postSessionToISCP(session);
                        sendUserMsgsToISCP(session);
                        if (!sendMsgsToUser(session))
                        {
                            break;
                        }
                    }
                    Thread.Sleep(50);
                }
            }
            catch (Exception er)
            {
                if (!session.StopSession)
                {
                    logger.PublishMsg(LogLevel.ERROR, "向XML用户" + session.UserName + "发送数据时失败，原因:" + er.Message);
                }
            }
            endSession(session);
        }

        /// <summary>
        /// Sends PktSession once linked, and again when no answer came within SESSION_ACK_TIMEOUT.
        /// </summary>
        private void postSessionToISCP(EtyUserSessionData _session)
        {
            if (_session.LoginAckComplete || !isLinkedToISCP())
            {
                return;
            }
            if (_session.PostSessIDToISCP && (DateTime.Now - _session.PostSessIDTime).TotalSeconds < SESSION_ACK_TIMEOUT)
            {
                return;
            }
            PktSession pkt = WanMProtocolEngine.CreatePktSession(_session.UserName, _session.SessID, HEARTBEAT_TIMEOUT);
            if (WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(pkt)))
            {
                _session.PostSessIDTime = DateTime.Now;
                _session.PostSessIDToISCP = true;
            }
        }

        /// <summary>
        /// After the central server accepted the session, each business message goes up as PktOrder "XML" with
        /// the SessID as group name; a message the WanM queue refuses stays queued.
        /// </summary>
        private void sendUserMsgsToISCP(EtyUserSessionData _session)
        {
            while (_session.LoginAckComplete && isLinkedToISCP())
            {
                EtyUserXMLMsgDataBlock block;
                lock (_session.FrUserXMLMsgQueue)
                {
                    if (_session.FrUserXMLMsgQueue.Count == 0)
                    {
                        return;
                    }
                    block = _session.FrUserXMLMsgQueue.Peek();
                }
                PktOrder pkt = WanMProtocolEngine.CreatePktOrder(block.RawData, block.XmlMsgNode, _session.SessID);
                if (!WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(pkt)))
                {
                    return;
                }
                lock (_session.FrUserXMLMsgQueue)
                {
                    _session.FrUserXMLMsgQueue.Dequeue();
                }
                _session.SentToISCPCount++;
            }
        }

        /// <summary>
        /// Writes ToUserXMLMsg to the user, then a heartbeat if the line has been quiet; false ends the session.
        /// </summary>
        private bool sendMsgsToUser(EtyUserSessionData _session)
        {
            while (true)
            {
                EtyXMLMsg xmlMsg;
                lock (_session.ToUserXMLMsg)
                {
                    if (_session.ToUserXMLMsg.Count == 0)
                    {
                        break;
                    }
                    xmlMsg = _session.ToUserXMLMsg.Dequeue();
                }
                if (xmlMsg.MsgType == XMLMsgType.SESSIONACK)
                {
                    sendFrame(_session, XMLMsgType.SESSIONACK, "<Session><SessionID>" + xmlMsg.SessionACK.SessionID + "</SessionID><RetCode>" + xmlMsg.SessionACK.RetCode + "</RetCode></Session>");
                    if (xmlMsg.SessionACK.RetCode != 0)
                    {
                        logger.PublishMsg(LogLevel.ERROR, "XML用户" + _session.UserName + "向主站注册会话失败，返回码:" + xmlMsg.SessionACK.RetCode);
                        return false;
                    }
                }
                else
                {
                    sendFrame(_session, XMLMsgType.BIZDATA, xmlMsg.BizData);
                    _session.SentToUserCount++;
                }
            }
            if (nowSeconds() - _session.LastSendUserPktTime >= HEARTBEAT_INTERVAL)
            {
                sendFrame(_session, XMLMsgType.HEARTBEAT, new byte[0]);
            }
            return true;
        }

        private void sendFrame(EtyUserSessionData _session, XMLMsgType _msgType, string _body)
        {
            sendFrame(_session, _msgType, Encoding.UTF8.GetBytes(_body));
        }

        private void sendFrame(EtyUserSessionData _session, XMLMsgType _msgType, byte[] _body)
        {
            byte[] frame = new byte[HEADER_LEN + _body.Length];
            frame[0] = (byte)_msgType;
            Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(_body.Length)), 0, frame, 1, 4);
            Array.Copy(_body, 0, frame, HEADER_LEN, _body.Length);
            lock (_session.SessionHandler)
            {
                _session.SessionHandler.Send(frame);
            }
            _session.LastSendUserPktTime = nowSeconds();
        }

        /// <summary>
        /// Stops the session and closes its connection; the first call for an authenticated session takes it out of
        /// UserSessDataSet and ends its session with the central server.
        /// </summary>
        private void endSession(EtyUserSessionData _session)
        {
            _session.StopSession = true;
            _session.SessionHandler.Close();
            if (!((ICollection<KeyValuePair<string, EtyUserSessionData>>)userSessDataSet).Remove(new KeyValuePair<string, EtyUserSessionData>(_session.UserName, _session)))
            {
                return;
            }
            logger.PublishMsg(LogLevel.INFO, "XML用户" + _session.UserName + "(" + _session.IPAddress + ":" + _session.Port + ")已断开");
            if (_session.PostSessIDToISCP && isLinkedToISCP())
            {
                WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(WanMProtocolEngine.CreatePktSessionQuit(_session.UserName)));
            }
        }

        private static bool isLinkedToISCP()
        {
            return GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.LINKED;
        }

        private static uint nowSeconds()
        {
            return (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
    }
}

// The monitoring protocol on ConfigInfoXML.MonitorPort (TCP, any number of monitoring clients at once):
//
//   Every message, both ways, is one line of text in MonitorFlag.UNICODE_ENCODING_NO (GB18030) ended by "\n", made of
//   fields "name=value" separated by ";". Field names are MONITOR_FIELD_TYPE names. The first field is "type": a
//   MONITOR_COMMAND_TYPE name from the client, a MONITOR_RESPONSE_TYPE name in the gateway's answer.
//
//   QuerySupportedVersion  -> SupportedVersion;version=1.00,2.00
//   QueryVersion           -> Version;version=<the session's version, 1.00 until set>
//   SetVersion;version=v   -> Version;version=v, or Error;error=InvalidVersion
//   QueryDateTime          -> DateTime;date=yyyyMMdd;time=HHmmss
//   QueryStaticStatus      -> StaticStatus;progVersion;systemType (main or backup machine);certification (login mode);
//                             certificationExpireTime (yyyyMMdd, empty while unknown);brokerNo (","-joined);userId;
//                             serverAddress
//   QueryRunStatus         -> RunStatus;commStatus=CONNECT_OK|OFFLINE;marketStatus=<market hours from the server>
//   QueryZJBizRunStatus    -> ZJBizRunStatus;pendingOrderCount;sentOrderCount;successOrderCount;invalidOrderCount;tradeCount
//   QueryFJYBizRunStatus, QuerySSKHBizRunStatus -> FJYBizRunStatus, SSKHBizRunStatus with the same five counts, over
//                             the FJY1 and SSKH instruction stores of every group
//   QueryXMLBizRunStatus   -> XMLBizRunStatus; the same five counts; appCount; then appIdr;appType;appSentOrderCount;
//                             appTradeCount for each connected XML-stream user
//   HeartBeat              -> HearBeat
//   Error                  -> no answer
//   A field without "=" gives Error;error=MalformedMessage, an empty name InvalidFieldName, a name that is no
//   MONITOR_FIELD_TYPE UnknowField, a first field other than type NeedMessageType, and SetVersion without version
//   MissingField; an unknown type is answered UnknownMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.Monitor;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.XMLStreamUI;

namespace MISAREN.DCOM.Monitor
{
    /// <summary>
    /// 监控服务：监控端经TCP查询网关的版本、时间、静态信息和运行状态
    /// </summary>
    public class MonitorServer
    {
        /// <summary>
        /// Created lazily by GetInstance under instanceLock, so every caller shares one listener
        /// and one client list.
        /// </summary>
        private static MonitorServer instance;
        private static object instanceLock = new object();
        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        private TcpListener listener;
        /// <summary>
        /// Every connected monitoring client. The accept thread adds to it, each session thread
        /// removes its own client, and Quit closes and clears them all, so every access locks on
        /// the list itself.
        /// </summary>
        private List<TcpClient> clients = new List<TcpClient>();

        private MonitorServer()
        {
        }

        public static MonitorServer GetInstance()
        {
            // The lock makes two threads that call GetInstance at the same time receive the same
            // instance.
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new MonitorServer();
                }
                return instance;
            }
        }

        /// <summary>
        /// A SocketException, for example when MonitorPort is already taken, is logged and no
        /// accept thread is started. The gateway keeps running without monitoring.
        /// </summary>
        public void Start()
        {
            try
            {
                listener = new TcpListener(IPAddress.Any, ConfigInfoXML.GetInstance().MonitorPort);
                listener.Start();
                Thread acceptThread = new Thread(doAccept);
                acceptThread.IsBackground = true;
                // The listener is handed to the thread as its argument, so the accept loop keeps
                // its own reference after Quit sets the field to null.
                acceptThread.Start(listener);
                logger.PublishMsg(LogLevel.INFO, "监控服务已在端口" + ConfigInfoXML.GetInstance().MonitorPort + "启动");
            }
            catch (SocketException er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "监控服务启动失败，原因:" + er.Message);
            }
        }

        /// <summary>
        /// 停止监听并断开所有监控端
        /// </summary>
        public void Quit()
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends doAccept.
            // Closing each client makes its session thread's ReadLine fail or return null, and
            // that thread then tries its own Remove and Close.
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        /// <summary>
        /// The loop ends only through an exception, normally the one Quit causes by stopping the
        /// listener. Each accepted client gets its own background session thread.
        /// </summary>
        private void doAccept(object _listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = ((TcpListener)_listener).AcceptTcpClient();
                    // The client is added before its thread starts, so a Quit that runs in between
                    // still closes it.
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    Thread sessionThread = new Thread(doSession);
                    sessionThread.IsBackground = true;
                    sessionThread.Start(client);
                }
            }
            catch (Exception)
            {
                // 监听已停止
            }
        }

        private void doSession(object _client)
        {
            TcpClient client = (TcpClient)_client;
            Encoding encoding = Encoding.GetEncoding(MonitorFlag.UNICODE_ENCODING_NO);
            // Each connection has its own message version. It starts at 1.00 and changes only when
            // Answer sets it through the ref parameter on a valid SetVersion.
            string version = MonitorFlag.VER_1_00;
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), encoding);
                StreamWriter writer = new StreamWriter(client.GetStream(), encoding);
                string line;
                // ReadLine returns null when the client closes the connection, which ends the loop
                // normally. A reset connection instead throws and is caught below.
                while ((line = reader.ReadLine()) != null)
                {
                    string answer = Answer(line.TrimEnd('\r'), ref version);
                    // Answer returns null only for the Error command, so that command gets no
                    // reply line.
                    if (answer != null)
                    {
                        // The line is written with an explicit "\n" so the terminator matches the
                        // protocol whatever NewLine is. The flush is needed because StreamWriter
                        // buffers, and the client would otherwise wait for the reply.
                        writer.Write(answer + "\n");
                        writer.Flush();
                    }
                }
            }
            catch (Exception)
            {
                // 连接已断开
            }
            // This runs whether the loop ended or threw. If Quit already cleared the list, Remove
            // simply finds nothing.
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Close();
        }

        /// <summary>
        /// 一条监控命令的应答，无应答时为 null。version 为该连接当前使用的消息版本。
        /// </summary>
        internal static string Answer(string _message, ref string _version)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            // Split always yields at least one part, so an empty line becomes one part without "="
            // and gets MalformedMessage. A trailing ";" does the same. Only the first "=" in a
            // part separates name and value, so a value may itself contain "=". Parsing stops at
            // the first bad field.
            foreach (string part in _message.Split(';'))
            {
                int at = part.IndexOf('=');
                if (at < 0)
                {
                    return error(MONITOR_FIELD_TYPE.MalformedMessage);
                }
                string name = part.Substring(0, at).Trim();
                if (name.Length == 0)
                {
                    return error(MONITOR_FIELD_TYPE.InvalidFieldName);
                }
                // The name check is case-sensitive, so "Type=QueryVersion" is answered UnknowField
                // and not NeedMessageType.
                if (!Enum.IsDefined(typeof(MONITOR_FIELD_TYPE), name))
                {
                    return error(MONITOR_FIELD_TYPE.UnknowField);
                }
                fields.Add(new KeyValuePair<string, string>(name, part.Substring(at + 1).Trim()));
            }
            // fields cannot be empty here, because every part either returned an error or was
            // added.
            if (fields[0].Key != MONITOR_FIELD_TYPE.type.ToString())
            {
                return error(MONITOR_FIELD_TYPE.NeedMessageType);
            }
            MONITOR_COMMAND_TYPE command;
            // TryParse also accepts a number in place of a name. IsDefined then rejects any number
            // that is not a defined command, so it too gets UnknownMessage.
            if (!Enum.TryParse(fields[0].Value, out command) || !Enum.IsDefined(typeof(MONITOR_COMMAND_TYPE), command))
            {
                return message(MONITOR_RESPONSE_TYPE.UnknownMessage);
            }

            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            switch (command)
            {
                case MONITOR_COMMAND_TYPE.QuerySupportedVersion:
                    return message(MONITOR_RESPONSE_TYPE.SupportedVersion, "version", MonitorFlag.VER_1_00 + "," + MonitorFlag.VER_2_00);
                case MONITOR_COMMAND_TYPE.QueryVersion:
                    return message(MONITOR_RESPONSE_TYPE.Version, "version", _version);
                case MONITOR_COMMAND_TYPE.SetVersion:
                    // Find returns a default pair whose Value is null when no field is named
                    // version, and that gives MissingField. If version appears twice, the first
                    // one is used. Example: "type=SetVersion;version=2.00" sets _version to "2.00"
                    // and answers "type=Version;version=2.00".
                    string version = fields.Find(delegate (KeyValuePair<string, string> f) { return f.Key == "version"; }).Value;
                    if (version == null)
                    {
                        return error(MONITOR_FIELD_TYPE.MissingField);
                    }
                    // Only the exact strings of the two supported versions are accepted. A
                    // rejected value leaves the session's version unchanged.
                    if (version != MonitorFlag.VER_1_00 && version != MonitorFlag.VER_2_00)
                    {
                        return error(MONITOR_FIELD_TYPE.InvalidVersion);
                    }
                    _version = version;
                    return message(MONITOR_RESPONSE_TYPE.Version, "version", _version);
                case MONITOR_COMMAND_TYPE.QueryDateTime:
                    // Date and time come from a single local clock reading, so the two fields
                    // cannot straddle midnight.
                    DateTime now = DateTime.Now;
                    return message(MONITOR_RESPONSE_TYPE.DateTime, "date", now.ToString("yyyyMMdd"), "time", now.ToString("HHmmss"));
                case MONITOR_COMMAND_TYPE.QueryStaticStatus:
                    // certification is "未使用EKey" when UseEKey is off. Otherwise it is the
                    // file-certificate text when CertMode is 1, and "EKey" for any other mode. A
                    // CertExpireTime still at DateTime.MinValue, and a null broker list, are both
                    // sent as empty values.
                    return message(MONITOR_RESPONSE_TYPE.StaticStatus,
                        "progVersion", MISAREN.DCOM.MACL.IscpLogin.LOGIN_VERSION,
                        "systemType", GlobalBuffer.GetInstance().IsDCOMMainPC ? "D-COM通信网关主用机器" : "D-COM通信网关备用机器",
                        "certification", !config.UseEKey ? "未使用EKey" : (1 == config.CertMode ? "文件证书" : "EKey"),
                        "certificationExpireTime", DateTime.MinValue == GlobalBuffer.GetInstance().CertExpireTime ? "" : GlobalBuffer.GetInstance().CertExpireTime.ToString("yyyyMMdd"),
                        "brokerNo", null == config.Get_BrokerNoConfigValue() ? "" : string.Join(",", config.Get_BrokerNoConfigValue()),
                        "userId", config.DisplayUserName,
                        "serverAddress", config.CurrentIPAddress);
                case MONITOR_COMMAND_TYPE.QueryRunStatus:
                    // Only CommStatus CONNECT_OK is reported as CONNECT_OK; every other status is
                    // reported as OFFLINE.
                    return message(MONITOR_RESPONSE_TYPE.RunStatus,
                        "commStatus", COMMSTATUS.CONNECT_OK == GlobalBuffer.GetInstance().CommStatus ? "CONNECT_OK" : "OFFLINE",
                        "marketStatus", MarketServiceTimeCfg.MarketServiceTimeCfgStr);
                case MONITOR_COMMAND_TYPE.QueryZJBizRunStatus:
                    ManageInstTran instTran = ManageInstTran.GetInstance();
                    // The pending count is the total minus the sent count. Example: ISTSXNumTotal
                    // 10 and ISTSXNumSent 7 give pendingOrderCount=3.
                    return message(MONITOR_RESPONSE_TYPE.ZJBizRunStatus,
                        "pendingOrderCount", instTran.ISTSXNumTotal - instTran.ISTSXNumSent,
                        "sentOrderCount", instTran.ISTSXNumSent,
                        "successOrderCount", instTran.ISTSXNumOK,
                        "invalidOrderCount", instTran.ISTSXNumBad,
                        "tradeCount", instTran.ISTXXNumTotal);
                case MONITOR_COMMAND_TYPE.QueryFJYBizRunStatus:
                    return instBizRunStatus(MONITOR_RESPONSE_TYPE.FJYBizRunStatus, "FJY1");
                case MONITOR_COMMAND_TYPE.QuerySSKHBizRunStatus:
                    return instBizRunStatus(MONITOR_RESPONSE_TYPE.SSKHBizRunStatus, "SSKH");
                case MONITOR_COMMAND_TYPE.QueryXMLBizRunStatus:
                    return xmlBizRunStatus();
                case MONITOR_COMMAND_TYPE.HeartBeat:
                    return message(MONITOR_RESPONSE_TYPE.HearBeat);
                case MONITOR_COMMAND_TYPE.Error:
                    return null;
                default:
                    return message(MONITOR_RESPONSE_TYPE.InvalidOperation, "text", "D-COM通信网关不办理该业务");
            }
        }

        /// <summary>
        /// 某类指令(ManageInstTran 的指令名)在各分组指令库中的上行与下行记录数之和
        /// </summary>
        private static string instBizRunStatus(MONITOR_RESPONSE_TYPE _type, string _instName)
        {
            // All five counts stay zero when no store has the requested InstName, so the answer
            // still carries every field.
            int total = 0, sent = 0, ok = 0, bad = 0, trade = 0;
            List<EtyInstStore> stores = ManageInstTran.GetInstance().InstStores;
            // The shared store list is locked while it is walked, so the sums come from a single
            // consistent pass.
            lock (stores)
            {
                foreach (EtyInstStore store in stores)
                {
                    if (store.InstName == _instName)
                    {
                        // The first four counts are summed from each matching store's SXDBF.
                        // tradeCount is summed from its XXDBF record count.
                        total += store.SXDBF.RecNum;
                        sent += store.SXDBF.SentRecNum;
                        ok += store.SXDBF.OKRecNum;
                        bad += store.SXDBF.BadRecNum;
                        trade += store.XXDBF.RecNum;
                    }
                }
            }
            return message(_type, "pendingOrderCount", total - sent, "sentOrderCount", sent,
                "successOrderCount", ok, "invalidOrderCount", bad, "tradeCount", trade);
        }

        private static string xmlBizRunStatus()
        {
            ManageInstTran instTran = ManageInstTran.GetInstance();
            List<object> fields = new List<object> {
                "pendingOrderCount", instTran.XMLSXISF_File.RecNum - (ulong)instTran.XMLSXISF_File.SentRecNum,
                "sentOrderCount", instTran.XMLSXISF_File.SentRecNum,
                "successOrderCount", instTran.XMLSXISF_File.OKRecNum,
                "invalidOrderCount", instTran.XMLSXISF_File.BadRecNum,
                "tradeCount", instTran.XMLXXISF_File.RecNum };
            // A ConcurrentDictionary's Values is a snapshot, so appCount and the per-user groups
            // describe the same set of sessions. A session enters UserSessDataSet only after it
            // authenticates, so unauthenticated connections are not listed.
            ICollection<EtyUserSessionData> sessions = XMLStreamServer.GetInstance().UserSessDataSet.Values;
            fields.AddRange(new object[] { "appCount", sessions.Count });
            foreach (EtyUserSessionData session in sessions)
            {
                // The four fields repeat once per user under the same names. Only their order ties
                // each appIdr to the counts that follow it.
                fields.AddRange(new object[] { "appIdr", session.UserName, "appType", "XML流接口",
                    "appSentOrderCount", session.SentToISCPCount, "appTradeCount", session.SentToUserCount });
            }
            return message(MONITOR_RESPONSE_TYPE.XMLBizRunStatus, fields.ToArray());
        }

        private static string error(MONITOR_FIELD_TYPE _error)
        {
            // Example: error(MONITOR_FIELD_TYPE.MissingField) gives
            // "type=Error;error=MissingField", because enum values are concatenated as their
            // names.
            return message(MONITOR_RESPONSE_TYPE.Error, "error", _error);
        }

        /// <summary>
        /// type=响应类型，其后为成对的字段名和值
        /// </summary>
        private static string message(MONITOR_RESPONSE_TYPE _type, params object[] _nameValues)
        {
            StringBuilder text = new StringBuilder("type=" + _type);
            // Arguments are read as name/value pairs, and a final unpaired argument is ignored
            // because of the i + 1 bound. Values are joined by string concatenation, so a null
            // value becomes empty. Example: message(Version, "version", "1.00") gives
            // "type=Version;version=1.00".
            for (int i = 0; i + 1 < _nameValues.Length; i += 2)
            {
                text.Append(";" + _nameValues[i] + "=" + _nameValues[i + 1]);
            }
            return text.ToString();
        }
    }
}

// Stand-in for the central ISCP server (see Program.cs): one gateway connection. Reads each
// packet the gateway sends (layouts of WanMProtocolEngine's Serialize*), answers it in the
// layout its Deserialize* read, and logs both to stdout. Downloads are sent by a thread each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using MISAREN.DCOM.Entity.WanM;
using misaren.WanM.DotNetWanM;

namespace ISCPServer
{
    public class Session : IConnectionEventHandler, IMessageEventHandler
    {
        private const int CHUNK_SIZE = 16384;
        /// <summary>Answer code for a file or task the server does not hold.</summary>
        private const short NO_SUCH_OBJECT = 204;

        /// <summary>A download being sent; Position is the next byte to send.</summary>
        private class Transfer
        {
            public volatile bool Stopped;
            public long Position;
        }

        private readonly Program server;
        private readonly Connection connection;
        private readonly string peer;
        private readonly Dictionary<uint, Transfer> downloads = new Dictionary<uint, Transfer>();
        private readonly List<ServerFileTask> uploads = new List<ServerFileTask>();
        private string user = "";

        public Session(Program _server, Connection _connection)
        {
            this.server = _server;
            this.connection = _connection;
            this.peer = _connection.GetInfo().PeerIp + ":" + _connection.GetInfo().Port;
        }

        public void OnMessage(Connection connection)
        {
            Message msg = new Message();
            while (ErrorCode.ERROR_OK == connection.RecvMsg(msg, false))
            {
                try
                {
                    this.handle(msg);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(this.peer + " bad packet: " + ex.Message);
                }
                msg = new Message();
            }
        }

        public void OnConnectOK(Connection connection)
        {
        }

        public void OnConnectFail(Connection connection, ErrorCode errCode, string errInfo)
        {
        }

        /// <summary>
        /// Stops the downloads of this connection and closes the upload files it had open.
        /// </summary>
        public void OnConnectionClose(Connection connection, ErrorCode errCode, string errInfo)
        {
            Console.WriteLine(this.peer + " closed: " + errInfo);
            lock (this.server.Sessions)
            {
                this.server.Sessions.Remove(this);
            }
            lock (this.downloads)
            {
                foreach (Transfer transfer in this.downloads.Values)
                {
                    transfer.Stopped = true;
                }
            }
            lock (this.uploads)
            {
                this.uploads.ForEach(this.closeUpload);
            }
        }

        private void handle(Message _msg)
        {
            WanMPackType type = (WanMPackType)this.u16(_msg);
            this.u16(_msg);
            switch (type)
            {
                case WanMPackType.LINKLOGIN:
                    string version = this.ascii(_msg, Encoding.ASCII);
                    string userID = this.ascii(_msg, Encoding.ASCII);
                    string password = this.ascii(_msg, Encoding.ASCII);
                    string expected;
                    short loginCode = this.server.Accounts.TryGetValue(userID, out expected) && expected == password ? (short)0 : (short)300;
                    this.received(type, "Version=" + version + " UserID=" + userID);
                    if (loginCode == 0)
                    {
                        this.user = userID;
                    }
                    Message ackLogin = begin(WanMPackType.LINKACKLOGIN);
                    ackLogin.AppendInt(loginCode);
                    this.send(ackLogin, "RetCode=" + loginCode);
                    break;
                case WanMPackType.LINKQUIT:
                    this.received(type, "UserID=" + this.ascii(_msg, Encoding.ASCII));
                    this.connection.Close();
                    break;
                case WanMPackType.LINKUPLOADLOG:
                    string time = this.ascii(_msg, Encoding.ASCII);
                    this.received(type, "Time=" + time + " Msg=" + this.ascii(_msg, Encoding.GetEncoding("GB2312")));
                    break;
                case WanMPackType.CONFQUERYFIELTYPE:
                case WanMPackType.CONFQUERYBROKERNO:
                case WanMPackType.CONFQUERYSYSPARAM:
                case WanMPackType.CONFQEURYERRMSG:
                case WanMPackType.CONFQEURYGROUP:
                case WanMPackType.CONFQUERYKHDH:
                    this.received(type, "");
                    Message emptyList = begin(type + 1);
                    emptyList.AppendInt((ushort)0);
                    this.send(emptyList, "count=0");
                    break;
                case WanMPackType.CONFQUERYSERVERTIME:
                    this.received(type, "");
                    string now = DateTime.Now.ToString("yyyyMMddHHmmss");
                    Message ackTime = begin(WanMPackType.CONFACKSERVERTIME);
                    ackTime.AppendString(now);
                    this.send(ackTime, "NowTime=" + now);
                    break;
                case WanMPackType.INSTINFO:
                    this.recvInstInfo(_msg);
                    break;
                case WanMPackType.INSTSXDATA:
                    this.recvOrder(_msg);
                    break;
                case WanMPackType.INSTSXSKIP:
                    string skipInst = this.str(_msg);
                    string skipGroup = this.str(_msg);
                    uint startRecNo = this.u32(_msg);
                    this.received(type, "InstName=" + skipInst + " GroupName=" + skipGroup + " RecNo=" + startRecNo + ".." + this.u32(_msg));
                    break;
                case WanMPackType.LINKSESSION:
                    string instName = this.str(_msg);
                    string sessionName = this.str(_msg);
                    string sessionID = this.str(_msg);
                    this.received(type, "InstName=" + instName + " SessionName=" + sessionName + " SessionID=" + sessionID + " HBNumber=" + this.u32(_msg));
                    Message ackSession = begin(WanMPackType.LINKACKSEEEION);
                    ackSession.AppendInt((short)0);
                    ackSession.AppendString(instName);
                    ackSession.AppendString(sessionName);
                    ackSession.AppendString(sessionID);
                    this.send(ackSession, "RetCode=0 InstName=" + instName + " SessionName=" + sessionName + " SessionID=" + sessionID);
                    break;
                case WanMPackType.SESSIONQUIT:
                    string quitInst = this.str(_msg);
                    this.received(type, "InstName=" + quitInst + " SessionName=" + this.str(_msg));
                    break;
                case WanMPackType.FILEINFO:
                    this.received(type, "");
                    Message ackFileInit = begin(WanMPackType.FILEACKINFO);
                    ackFileInit.AppendInt((short)0);
                    this.send(ackFileInit, "RetCode=0");
                    this.sendFileTasks(this.server.ScanFiles(false));
                    break;
                case WanMPackType.FILEBEGINTASK:
                    uint beginID = this.u32(_msg);
                    ulong offset = this.u64(_msg);
                    this.received(type, "FileID=" + beginID + " Offset=" + offset);
                    this.beginTask(beginID, (long)offset);
                    break;
                case WanMPackType.FILESTOPTASK:
                    uint stopID = this.u32(_msg);
                    string stopQueryID = this.str(_msg);
                    this.received(type, "FileID=" + stopID + " QueryID=" + stopQueryID);
                    this.stopTask(stopID, stopQueryID);
                    break;
                case WanMPackType.FILEDATA:
                    this.recvFileData(_msg);
                    break;
                case WanMPackType.FILEDOWNLOADFINISH:
                    this.received(type, "FileID=" + this.u32(_msg));
                    break;
                case WanMPackType.FILEHISTORYTASKQUERY:
                    string date = this.str(_msg);
                    string historyQueryID = this.str(_msg);
                    this.received(type, "Date=" + date + " QueryID=" + historyQueryID);
                    List<ServerFileTask> ofDate = this.server.TasksOfDate(date, this.user);
                    Message ackHistory = begin(WanMPackType.FILEACKHISTORYTASKQUERY);
                    ackHistory.AppendString(historyQueryID);
                    ackHistory.AppendInt((short)0);
                    ackHistory.AppendInt((uint)ofDate.Count);
                    ofDate.ForEach(t => this.appendTask(ackHistory, t));
                    this.send(ackHistory, "QueryID=" + historyQueryID + " RetCode=0 count=" + ofDate.Count);
                    break;
                case WanMPackType.FILEHISTORYREQUEST:
                    string fileDate = this.str(_msg);
                    uint historyID = this.u32(_msg);
                    string fileQueryID = this.str(_msg);
                    this.received(type, "Date=" + fileDate + " FileID=" + historyID + " QueryID=" + fileQueryID);
                    ServerFileTask historyTask = this.server.FindTask(historyID);
                    short historyCode = historyTask == null ? NO_SUCH_OBJECT : (short)0;
                    Message ackHistoryFile = begin(WanMPackType.FILEACKHISTORYREQUEST);
                    ackHistoryFile.AppendInt(historyID);
                    ackHistoryFile.AppendString(fileQueryID);
                    ackHistoryFile.AppendInt(historyCode);
                    this.send(ackHistoryFile, "FileID=" + historyID + " QueryID=" + fileQueryID + " RetCode=" + historyCode);
                    if (historyTask != null)
                    {
                        this.sendFileTasks(new List<ServerFileTask> { historyTask });
                    }
                    break;
                case WanMPackType.FILEUPLOADREQUEST:
                    this.recvUploadRequest(_msg);
                    break;
                case WanMPackType.FILEUPLOADFINISH:
                    uint finishID = this.u32(_msg);
                    this.received(type, "FileID=" + finishID);
                    this.finishUpload(finishID);
                    break;
                case WanMPackType.FILECONFIGREQUEST:
                    string configQueryID = this.str(_msg);
                    this.received(type, "QueryID=" + configQueryID);
                    ServerFileTask configTask = this.server.ScanFiles(true).Find(t => string.Equals(t.Info.ClientFileName, Program.USERCONFIG_FILE, StringComparison.OrdinalIgnoreCase));
                    short configCode = configTask == null ? NO_SUCH_OBJECT : (short)0;
                    Message ackConfig = begin(WanMPackType.FILEACKCONFIGREQUEST);
                    ackConfig.AppendString(configQueryID);
                    ackConfig.AppendInt(configCode);
                    this.send(ackConfig, "QueryID=" + configQueryID + " RetCode=" + configCode);
                    if (configTask != null)
                    {
                        this.sendFileTasks(new List<ServerFileTask> { configTask });
                    }
                    break;
                default:
                    this.received(type, "not answered");
                    break;
            }
        }

        /// <summary>
        /// 5: a server message to a logged-in gateway.
        /// </summary>
        public void SendDownloadMsg(ushort _commandType, string _text)
        {
            if (this.user == "")
            {
                return;
            }
            Message msg = begin(WanMPackType.LINKDOWNLOADMSG);
            msg.AppendInt(_commandType);
            msg.AppendString(_text);
            this.send(msg, "CommandType=" + _commandType + " Msg=" + _text);
        }

        /// <summary>
        /// 100: InstName, then the groups, written by hand as int length + ASCII. Answered with 101.
        /// </summary>
        private void recvInstInfo(Message _msg)
        {
            string instName = this.ascii(_msg, Encoding.ASCII);
            ushort count = this.u16(_msg);
            StringBuilder groups = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                string groupName = this.ascii(_msg, Encoding.ASCII);
                uint orderStartRecNo = this.u32(_msg);
                this.server.HoldOrders(this.user, instName, groupName, orderStartRecNo, false);
                groups.Append(" " + groupName + "(start " + orderStartRecNo + ", count " + this.u32(_msg) + ")");
            }
            this.received(WanMPackType.INSTINFO, "InstName=" + instName + " groups:" + groups);
            Message ack = begin(WanMPackType.INSTACKINFO);
            ack.AppendString(instName);
            ack.AppendInt((short)0);
            this.send(ack, "InstName=" + instName + " RetCode=0");
        }

        /// <summary>
        /// 102: confirmed with 105 (the records held of the instruction and group, a running total),
        /// then answered by a downlink 106 of the same instruction and group: for "XML" one reply
        /// message per record, else one downlink record per record.
        /// </summary>
        private void recvOrder(Message _msg)
        {
            string instName = this.str(_msg);
            string groupName = this.str(_msg);
            uint count = this.u32(_msg);
            List<uint> recNos = new List<uint>();
            List<byte[]> records = new List<byte[]>();
            for (int i = 0; i < count; i++)
            {
                recNos.Add(this.u32(_msg));
                byte[] data = new byte[this.u32(_msg)];
                if (data.Length != _msg.ReadData(data, data.Length))
                {
                    throw new InvalidDataException("order record " + i + " is cut short");
                }
                records.Add(data);
            }
            this.received(WanMPackType.INSTSXDATA, "InstName=" + instName + " GroupName=" + groupName + " count=" + count);
            Message confirm = begin(WanMPackType.INSTACKSXDATA);
            confirm.AppendString(instName);
            confirm.AppendString(groupName);
            uint held = this.server.HoldOrders(this.user, instName, groupName, count, true);
            confirm.AppendInt(held);
            this.send(confirm, "InstName=" + instName + " GroupName=" + groupName + " OrderCfmAccount=" + held);

            bool xml = string.Compare("XML", instName, true) == 0;
            Message downlink = begin(WanMPackType.INSTXXDATA);
            downlink.AppendString(instName);
            downlink.AppendString(groupName);
            downlink.AppendInt(count);
            for (int i = 0; i < count; i++)
            {
                byte[] data = xml ? replyXml(records[i]) : this.server.DownlinkRecord(instName, records[i]);
                downlink.AppendInt(recNos[i]);
                downlink.AppendInt((uint)data.Length);
                downlink.AppendData(data);
            }
            this.send(downlink, "InstName=" + instName + " GroupName=" + groupName + " count=" + count, WanMMessagePriority.WANM_PRIORITY_ORD_SUPP);
        }

        /// <summary>
        /// The reply to an XML order: a message whose AppHdr/Rltd names the order's
        /// AppHdr/BizMsgIdr (empty when the order has none or is no XML).
        /// </summary>
        private static byte[] replyXml(byte[] _order)
        {
            string related = "";
            try
            {
                XmlDocument order = new XmlDocument();
                order.XmlResolver = null;
                order.LoadXml(Encoding.UTF8.GetString(_order));
                XmlNode id = order.SelectSingleNode("//Msg/AppHdr/BizMsgIdr");
                if (id != null)
                {
                    related = id.InnerText;
                }
            }
            catch (XmlException)
            {
            }
            XmlDocument reply = new XmlDocument();
            reply.AppendChild(reply.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement msg = reply.CreateElement("Msg");
            XmlElement appHdr = reply.CreateElement("AppHdr");
            XmlElement rltd = reply.CreateElement("Rltd");
            rltd.InnerText = related;
            appHdr.AppendChild(rltd);
            msg.AppendChild(appHdr);
            reply.AppendChild(msg);
            return Encoding.UTF8.GetBytes(reply.OuterXml);
        }

        /// <summary>
        /// 212: a new upload task, answered with 213 and pushed as a 202.
        /// </summary>
        private void recvUploadRequest(Message _msg)
        {
            PktReqUploadFile request = new PktReqUploadFile();
            request.GroupName = this.str(_msg);
            request.TypeName = this.str(_msg);
            request.Sender = this.str(_msg);
            request.Receiver = this.str(_msg);
            request.ClientFileName = this.str(_msg);
            request.FileLength = this.u64(_msg);
            request.OverWrittenID = (long)this.u64(_msg);
            request.FileTime = this.str(_msg);
            request.QueryID = this.str(_msg);
            request.ReadyFileName = this.str(_msg);
            this.received(WanMPackType.FILEUPLOADREQUEST, "GroupName=" + request.GroupName + " TypeName=" + request.TypeName + " Sender=" + request.Sender
                + " Receiver=" + request.Receiver + " ClientFileName=" + request.ClientFileName + " FileLength=" + request.FileLength
                + " OverWrittenID=" + request.OverWrittenID + " FileTime=" + request.FileTime + " QueryID=" + request.QueryID + " ReadyFileName=" + request.ReadyFileName);
            ServerFileTask task = this.server.AddUpload(request);
            Message ack = begin(WanMPackType.FILEACKUPLOADREQUEST);
            ack.AppendString(request.QueryID);
            ack.AppendString(request.ReadyFileName);
            ack.AppendInt((short)0);
            this.send(ack, "QueryID=" + request.QueryID + " ReadyFileName=" + request.ReadyFileName + " RetCode=0");
            this.sendFileTasks(new List<ServerFileTask> { task });
        }

        /// <summary>
        /// 203: answered with 205; a download is then sent from the offset, an upload file is
        /// opened and cut to the offset.
        /// </summary>
        private void beginTask(uint _fileID, long _offset)
        {
            ServerFileTask task = this.server.FindTask(_fileID);
            short code = task == null ? NO_SUCH_OBJECT : (short)0;
            if (task != null && task.Upload)
            {
                lock (task)
                {
                    if (task.Stream == null)
                    {
                        task.Stream = new FileStream(task.Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                        lock (this.uploads)
                        {
                            this.uploads.Add(task);
                        }
                    }
                    task.Stream.SetLength(_offset);
                    task.Info.ReceivedLength = (ulong)_offset;
                }
            }
            Message ack = begin(WanMPackType.FILEACKBEGINTASK);
            ack.AppendInt(_fileID);
            ack.AppendInt(code);
            this.send(ack, "FileID=" + _fileID + " RetCode=" + code);
            if (task != null && !task.Upload)
            {
                Transfer transfer = new Transfer();
                transfer.Position = _offset;
                lock (this.downloads)
                {
                    Transfer running;
                    if (this.downloads.TryGetValue(_fileID, out running))
                    {
                        running.Stopped = true;
                    }
                    this.downloads[_fileID] = transfer;
                }
                Thread sender = new Thread(() => this.sendFile(task, transfer));
                sender.IsBackground = true;
                sender.Start();
            }
        }

        /// <summary>
        /// Sends the download from transfer.Position to the task's FileLength in 207 chunks.
        /// </summary>
        private void sendFile(ServerFileTask _task, Transfer _transfer)
        {
            try
            {
                using (FileStream file = new FileStream(_task.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    file.Position = _transfer.Position;
                    long length = (long)_task.Info.FileLength;
                    while (!_transfer.Stopped && _transfer.Position < length)
                    {
                        byte[] chunk = new byte[Math.Min(CHUNK_SIZE, length - _transfer.Position)];
                        int count = file.Read(chunk, 0, chunk.Length);
                        if (count == 0)
                        {
                            break;
                        }
                        Array.Resize(ref chunk, count);
                        Message data = begin(WanMPackType.FILEDATA);
                        data.AppendInt(_task.Info.FileID);
                        data.AppendInt((ulong)_transfer.Position);
                        data.AppendInt((uint)count);
                        data.AppendData(chunk);
                        if (!this.send(data, "FileID=" + _task.Info.FileID + " StartPos=" + _transfer.Position + " DataLen=" + count, WanMMessagePriority.WANM_PRIORITY_DATA_NORMAL))
                        {
                            break;
                        }
                        _transfer.Position += count;
                    }
                }
            }
            catch (IOException ex)
            {
                Console.WriteLine(this.peer + " sending " + _task.Path + " failed: " + ex.Message);
            }
        }

        /// <summary>
        /// 204: a download stops sending, an upload file is closed; 206 tells the bytes so far.
        /// </summary>
        private void stopTask(uint _fileID, string _queryID)
        {
            ServerFileTask task = this.server.FindTask(_fileID);
            short code = task == null ? NO_SUCH_OBJECT : (short)0;
            ulong length = 0;
            if (task != null && task.Upload)
            {
                this.closeUpload(task);
                length = task.Info.ReceivedLength;
            }
            else if (task != null)
            {
                lock (this.downloads)
                {
                    Transfer transfer;
                    if (this.downloads.TryGetValue(_fileID, out transfer))
                    {
                        transfer.Stopped = true;
                        length = (ulong)transfer.Position;
                        this.downloads.Remove(_fileID);
                    }
                }
            }
            Message ack = begin(WanMPackType.FILEACKSTOPTASK);
            ack.AppendInt(_fileID);
            ack.AppendInt(length);
            ack.AppendInt(code);
            ack.AppendString(_queryID);
            this.send(ack, "FileID=" + _fileID + " CurFileLen=" + length + " RetCode=" + code + " QueryID=" + _queryID);
        }

        /// <summary>
        /// 207 of an upload: written at its StartPos.
        /// </summary>
        private void recvFileData(Message _msg)
        {
            uint fileID = this.u32(_msg);
            ulong startPos = this.u64(_msg);
            byte[] data = new byte[this.u32(_msg)];
            if (data.Length != _msg.ReadData(data, data.Length))
            {
                throw new InvalidDataException("file data is cut short");
            }
            ServerFileTask task = this.server.FindTask(fileID);
            bool stored = false;
            if (task != null && task.Upload)
            {
                lock (task)
                {
                    if (task.Stream != null)
                    {
                        task.Stream.Position = (long)startPos;
                        task.Stream.Write(data, 0, data.Length);
                        task.Info.ReceivedLength = (ulong)task.Stream.Length;
                        stored = true;
                    }
                }
            }
            this.received(WanMPackType.FILEDATA, "FileID=" + fileID + " StartPos=" + startPos + " DataLen=" + data.Length + (stored ? "" : " dropped (no upload running)"));
        }

        /// <summary>
        /// 214: the upload file is closed; 216 answers 0 when it holds FileLength bytes, else 621.
        /// </summary>
        private void finishUpload(uint _fileID)
        {
            ServerFileTask task = this.server.FindTask(_fileID);
            short code = NO_SUCH_OBJECT;
            if (task != null && task.Upload)
            {
                this.closeUpload(task);
                code = task.Info.ReceivedLength == task.Info.FileLength ? (short)0 : (short)621;
                if (code == 0)
                {
                    task.Info.FileStatus = 0;
                }
            }
            Message ack = begin(WanMPackType.FILEACKUPLOADFINISH);
            ack.AppendInt(_fileID);
            ack.AppendInt(code);
            this.send(ack, "FileID=" + _fileID + " RetCode=" + code);
        }

        private void closeUpload(ServerFileTask _task)
        {
            lock (_task)
            {
                if (_task.Upload && _task.Stream != null)
                {
                    _task.Info.ReceivedLength = (ulong)_task.Stream.Length;
                    _task.Stream.Close();
                    _task.Stream = null;
                }
            }
        }

        /// <summary>
        /// 202: today's date and the tasks, a download addressed to this session's user.
        /// </summary>
        private void sendFileTasks(List<ServerFileTask> _tasks)
        {
            Message push = begin(WanMPackType.FILETASK);
            push.AppendInt(uint.Parse(DateTime.Now.ToString("yyyyMMdd")));
            push.AppendInt((uint)_tasks.Count);
            StringBuilder names = new StringBuilder();
            foreach (ServerFileTask task in _tasks)
            {
                this.appendTask(push, task);
                names.Append(" " + task.Info.FileID + ":" + task.Info.ClientFileName);
            }
            this.send(push, "count=" + _tasks.Count + names);
        }

        /// <summary>
        /// One FileTaskInfo in the order WanMProtocolEngine.readFileTaskInfo reads it.
        /// </summary>
        private void appendTask(Message _msg, ServerFileTask _task)
        {
            FileTaskInfo info = _task.Info;
            _msg.AppendInt(info.FileID);
            _msg.AppendString(info.GroupName);
            _msg.AppendString(info.TypeName);
            _msg.AppendString(info.Sender);
            _msg.AppendString(_task.Upload ? info.Receiver : this.user);
            _msg.AppendString(info.ClientFileName);
            _msg.AppendInt(info.FileLength);
            _msg.AppendInt(info.ReceivedLength);
            _msg.AppendInt(info.FileStatus);
            _msg.AppendInt(info.OverWrittenID);
            _msg.AppendString(info.FileTime);
            _msg.AppendString(info.IsAutoDownload);
            _msg.AppendString(info.Attachment);
        }

        private static Message begin(WanMPackType _type)
        {
            Message msg = new Message();
            msg.AppendInt((ushort)_type);
            msg.AppendInt((ushort)0);
            return msg;
        }

        private bool send(Message _msg, string _text)
        {
            return this.send(_msg, _text, WanMMessagePriority.WANM_PRIORITY_VER_CONTROL);
        }

        /// <summary>
        /// Sets LenOfData (wrapping above 65535 as the gateway's does) and queues the packet,
        /// waiting while the queue is full. False once the connection is closed.
        /// </summary>
        private bool send(Message _msg, string _text, WanMMessagePriority _priority)
        {
            _msg.SetPosition(2);
            _msg.WriteInt((ushort)(_msg.GetDataLen() - 4));
            _msg.SetPosition(0);
            ushort type;
            _msg.ReadUInt16(out type);
            MessageProperty property = new MessageProperty();
            property.Priority = (int)_priority;
            _msg.MsgProperty = property;
            ErrorCode code;
            while (ErrorCode.ERROR_VALIDATE == (code = this.connection.SendMsg(_msg, 1000)))
            {
            }
            Console.WriteLine(this.peer + " " + this.user + " -> " + type + " " + (WanMPackType)type + " " + _text + (code == ErrorCode.ERROR_OK ? "" : " not sent: " + code));
            return code == ErrorCode.ERROR_OK;
        }

        private void received(WanMPackType _type, string _text)
        {
            Console.WriteLine(this.peer + " " + this.user + " <- " + (int)_type + " " + _type + " " + _text);
        }

        private ushort u16(Message _msg)
        {
            ushort value;
            check(_msg.ReadUInt16(out value));
            return value;
        }

        private uint u32(Message _msg)
        {
            uint value;
            check(_msg.ReadUInt32(out value));
            return value;
        }

        private ulong u64(Message _msg)
        {
            ulong value;
            check(_msg.ReadUInt64(out value));
            return value;
        }

        private string str(Message _msg)
        {
            string value;
            check(_msg.ReadString(out value));
            return value;
        }

        /// <summary>
        /// A string written by hand as an int byte count and the bytes (PktLogin, PktQuit,
        /// PktInstInfo, PktUploadLog).
        /// </summary>
        private string ascii(Message _msg, Encoding _encoding)
        {
            byte[] bytes = new byte[this.u32(_msg)];
            if (bytes.Length != _msg.ReadData(bytes, bytes.Length))
            {
                throw new InvalidDataException("string is cut short");
            }
            return _encoding.GetString(bytes);
        }

        private static void check(ErrorCode _code)
        {
            if (_code != ErrorCode.SmcSccWanMessageSuccessed)
            {
                throw new InvalidDataException("read past the end of the packet");
            }
        }
    }
}

// Stand-in for the central ISCP server the gateway logs in to, which cannot be had: a console
// program on the WanM stand-in's Listener, bound to 127.0.0.1, answering what the gateway asks
// (protocol of WanMProtocolEngine, packet classes and codes of MISAREN.DCOM.Entity.WanM).
//
//   ISCPServer.exe --port N --account USER:PASSWORD [--account USER:PASSWORD ...] --files DIR --uploads DIR
//
// --port 0 listens on a free port. Once listening it prints "ISCPServer listening on 127.0.0.1:PORT".
// --account may be given more than once. Each file of --files (top level) is a download task
// for every user, USERCONFIG.ZIP only on the configuration file request (in group XZGX, so it lands
// in the gateway's update folder, as does an update package NAME.yyyyMMdd.zip, with or without
// .force); each file of --files/manual is a download task the gateway
// fetches only when asked (IsAutoDownload N). Uploads are stored
// into --uploads under their client file name. Orders are confirmed with the running count of
// records held per user, instruction and group, and answered with downlink records in the layout of
// the downlink table (MISAREN.DCOM.DBFile classes). Every packet received and sent is logged to stdout; it runs
// until it is killed. Each line read from a redirected stdin, "COMMANDTYPE TEXT", is pushed as a server
// message (5, PktDownloadMsg) to every logged-in gateway: 0 shows TEXT, 1 makes the gateway log in again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity.WanM;
using misaren.WanM.DotNetWanM;

namespace ISCPServer
{
    /// <summary>
    /// A file task the server holds: a file of the files folder (download) or a file a gateway
    /// uploads. The Receiver of a download is the user of the session that sends it.
    /// </summary>
    public class ServerFileTask
    {
        public FileTaskInfo Info;
        public string Path;
        public bool Upload;
        /// <summary>The upload file while a transfer of it runs.</summary>
        public FileStream Stream;
    }

    public class Program : ICommContextEventHandler, ILogHandler
    {
        public const string USERCONFIG_FILE = "USERCONFIG.ZIP";
        public const string MANUAL_FOLDER = "manual";
        private const string USAGE = "usage: ISCPServer.exe --port N --account USER:PASSWORD [--account ...] --files DIR --uploads DIR";

        public readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();
        public string FilesDir;
        public string UploadsDir;
        private readonly Dictionary<uint, ServerFileTask> tasks = new Dictionary<uint, ServerFileTask>();
        private uint lastFileID;
        /// <summary>
        /// The uplink and downlink table of each DBF instruction kind, by InstName; their columns lay
        /// out the orders' records and the downlink records built from them.
        /// </summary>
        private readonly Dictionary<string, DBF[]> instTables = new Dictionary<string, DBF[]>();
        /// <summary>Records held per user, InstName and GroupName.</summary>
        private readonly Dictionary<string, uint> heldOrders = new Dictionary<string, uint>();
        private readonly ManualResetEvent listenerClosed = new ManualResetEvent(false);
        /// <summary>The open gateway connections, for the server messages.</summary>
        public readonly List<Session> Sessions = new List<Session>();

        public static int Main(string[] args)
        {
            Program server = new Program();
            int port = -1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--port":
                        port = ushort.Parse(value);
                        break;
                    case "--account":
                        int colon = value.IndexOf(':');
                        if (colon > 0)
                        {
                            server.Accounts[value.Substring(0, colon)] = value.Substring(colon + 1);
                        }
                        break;
                    case "--files":
                        server.FilesDir = Path.GetFullPath(value);
                        break;
                    case "--uploads":
                        server.UploadsDir = Path.GetFullPath(value);
                        break;
                    default:
                        port = -1;
                        i = args.Length;
                        break;
                }
            }
            if (port < 0 || args.Length % 2 != 0 || server.Accounts.Count == 0 || server.FilesDir == null || server.UploadsDir == null)
            {
                Console.Error.WriteLine(USAGE);
                return 2;
            }
            Directory.CreateDirectory(server.FilesDir);
            Directory.CreateDirectory(server.UploadsDir);
            server.openInstTables();

            CommContext context = new CommContext();
            CommContextConfig config = new CommContextConfig();
            config.EventHandler = server;
            config.LogHandler = server;
            context.Init(config);
            context.Start();
            ErrorCode code;
            if (null == context.NewListener("127.0.0.1", (ushort)port, new ListenerConfig(), out code))
            {
                Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + code);
                return 1;
            }
            // A terminal's stdin is left alone: reading it from a background job would stop the server.
            if (Console.IsInputRedirected)
            {
                Thread console = new Thread(server.readMessages);
                console.IsBackground = true;
                console.Start();
            }
            server.listenerClosed.WaitOne();
            context.Destroy();
            return 1;
        }

        /// <summary>
        /// Pushes each stdin line "COMMANDTYPE TEXT" to the logged-in gateways until stdin ends.
        /// </summary>
        private void readMessages()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split(new char[] { ' ' }, 2);
                ushort commandType;
                if (!ushort.TryParse(parts[0], out commandType))
                {
                    Console.WriteLine("stdin: expected \"COMMANDTYPE TEXT\", got \"" + line + "\"");
                    continue;
                }
                lock (this.Sessions)
                {
                    this.Sessions.ForEach(s => s.SendDownloadMsg(commandType, parts.Length > 1 ? parts[1] : ""));
                }
            }
        }

        /// <summary>
        /// Each instruction table is created empty in a temporary folder and opened, which gives it
        /// its columns, then closed; the folder is removed.
        /// </summary>
        private void openInstTables()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ISCPServer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            this.instTables["IST"] = new DBF[] { new ISTSXDBF(Path.Combine(dir, "ZJSXK.dbf")), new ISTXXDBF(Path.Combine(dir, "ZJXXK.dbf")) };
            this.instTables["FJY1"] = new DBF[] { new FJYBSDBF(Path.Combine(dir, "FJYBS.dbf")), new FJYQRDBF(Path.Combine(dir, "FJYQR.dbf")) };
            this.instTables["SSKH"] = new DBF[] { new SJSKWDBF(Path.Combine(dir, "SJSKW.dbf")), new SJSKBDBF(Path.Combine(dir, "SJSKB.dbf")) };
            foreach (DBF[] tables in this.instTables.Values)
            {
                foreach (DBF table in tables)
                {
                    table.Open();
                    table.Close();
                }
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The downlink record for a record of an order of a DBF instruction kind, both as the record
        /// image without its flag byte: each column of the downlink table takes the bytes of the
        /// uplink column of the same name after the two-letter table prefix (the serial number among
        /// them), the others are spaces.
        /// </summary>
        public byte[] DownlinkRecord(string _instName, byte[] _order)
        {
            DBF[] tables = this.instTables[_instName];
            byte[] record = Encoding.ASCII.GetBytes(new string(' ', tables[1].GetRecStructLen()));
            foreach (FieldInfo xx in tables[1].GetFldInf())
            {
                foreach (FieldInfo sx in tables[0].GetFldInf())
                {
                    if (sx.Name.Substring(2) == xx.Name.Substring(2))
                    {
                        Array.Copy(_order, sx.Offset - 1, record, xx.Offset - 1, Math.Min(sx.Length, xx.Length));
                    }
                }
            }
            return record;
        }

        /// <summary>
        /// The records the server holds of the user's instruction kind and group, once _count is
        /// added (the records of a 102) or set (a 100's OrderStartRecNo: the records before it are held).
        /// </summary>
        public uint HoldOrders(string _user, string _instName, string _groupName, uint _count, bool _add)
        {
            string key = _user + "/" + _instName + "/" + _groupName;
            lock (this.heldOrders)
            {
                uint held;
                this.heldOrders.TryGetValue(key, out held);
                return this.heldOrders[key] = _add ? held + _count : _count;
            }
        }

        /// <summary>
        /// The download tasks of the files folder and its manual folder as they are now: a file keeps
        /// its FileID while its name stays, a new file gets the next one. USERCONFIG.ZIP is left out
        /// unless asked for.
        /// </summary>
        public List<ServerFileTask> ScanFiles(bool _withUserConfig)
        {
            List<ServerFileTask> found = new List<ServerFileTask>();
            string manualDir = Path.Combine(this.FilesDir, MANUAL_FOLDER);
            List<string> paths = new List<string>(Directory.GetFiles(this.FilesDir));
            if (Directory.Exists(manualDir))
            {
                paths.AddRange(Directory.GetFiles(manualDir));
            }
            paths.Sort(StringComparer.Ordinal);
            lock (this.tasks)
            {
                foreach (string path in paths)
                {
                    string name = Path.GetFileName(path);
                    if (!_withUserConfig && string.Equals(name, USERCONFIG_FILE, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    ServerFileTask task = null;
                    foreach (ServerFileTask known in this.tasks.Values)
                    {
                        if (!known.Upload && known.Path == path)
                        {
                            task = known;
                        }
                    }
                    FileInfo file = new FileInfo(path);
                    if (task == null)
                    {
                        task = new ServerFileTask();
                        task.Path = path;
                        task.Info = new FileTaskInfo();
                        task.Info.FileID = ++this.lastFileID;
                        task.Info.GroupName = string.Equals(name, USERCONFIG_FILE, StringComparison.OrdinalIgnoreCase)
                            || Regex.IsMatch(name, @"^[^.]+\.\d{8}\.zip(\.force)?$", RegexOptions.IgnoreCase) ? "XZGX" : "DEFAULT";
                        task.Info.TypeName = "DEFAULT";
                        task.Info.Sender = "CENTRALHUB";
                        task.Info.ClientFileName = name;
                        task.Info.OverWrittenID = -1;
                        task.Info.IsAutoDownload = Path.GetDirectoryName(path) == manualDir ? "N" : "Y";
                        task.Info.Attachment = "";
                        this.tasks.Add(task.Info.FileID, task);
                    }
                    task.Info.FileLength = (ulong)file.Length;
                    task.Info.ReceivedLength = (ulong)file.Length;
                    task.Info.FileTime = file.LastWriteTime.ToString("yyyyMMddHHmmss");
                    found.Add(task);
                }
            }
            return found;
        }

        /// <summary>
        /// A new upload task for a PktReqUploadFile, stored into the uploads folder.
        /// </summary>
        public ServerFileTask AddUpload(PktReqUploadFile _request)
        {
            ServerFileTask task = new ServerFileTask();
            task.Upload = true;
            task.Path = Path.Combine(this.UploadsDir, Path.GetFileName(_request.ClientFileName));
            task.Info = new FileTaskInfo();
            task.Info.GroupName = _request.GroupName;
            task.Info.TypeName = _request.TypeName;
            task.Info.Sender = _request.Sender;
            task.Info.Receiver = _request.Receiver;
            task.Info.ClientFileName = _request.ClientFileName;
            task.Info.FileLength = _request.FileLength;
            task.Info.ReceivedLength = 0;
            task.Info.FileStatus = 1;
            task.Info.OverWrittenID = _request.OverWrittenID;
            task.Info.FileTime = _request.FileTime;
            task.Info.IsAutoDownload = "N";
            task.Info.Attachment = "";
            lock (this.tasks)
            {
                task.Info.FileID = ++this.lastFileID;
                this.tasks.Add(task.Info.FileID, task);
            }
            return task;
        }

        public ServerFileTask FindTask(uint _fileID)
        {
            ServerFileTask task;
            lock (this.tasks)
            {
                this.tasks.TryGetValue(_fileID, out task);
            }
            return task;
        }

        /// <summary>
        /// Downloads of the files folder (but USERCONFIG.ZIP) and the user's uploads whose file
        /// time falls on the date (yyyyMMdd).
        /// </summary>
        public List<ServerFileTask> TasksOfDate(string _date, string _user)
        {
            List<ServerFileTask> found = this.ScanFiles(false).FindAll(t => t.Info.FileTime.StartsWith(_date));
            lock (this.tasks)
            {
                foreach (ServerFileTask task in this.tasks.Values)
                {
                    if (task.Upload && task.Info.Sender == _user && task.Info.FileTime != null && task.Info.FileTime.StartsWith(_date))
                    {
                        found.Add(task);
                    }
                }
            }
            return found;
        }

        public void OnListenerReady(Listener listener)
        {
            Console.WriteLine("ISCPServer listening on " + listener.GetInfo().PeerIp + ":" + listener.GetInfo().Port);
        }

        public void OnConnectionAccepted(Listener listener, Connection connection, out ConnectionConfig connectionConfig)
        {
            Session session = new Session(this, connection);
            lock (this.Sessions)
            {
                this.Sessions.Add(session);
            }
            connectionConfig = new ConnectionConfig();
            connectionConfig.EventHandler = session;
            connectionConfig.MsgHandler = session;
        }

        public void OnAcceptFailed(Listener listener, string peerIp, string interfaceIp, ushort port, ErrorCode errCode, string errInfo)
        {
            Console.WriteLine("accept failed: " + errCode + " " + errInfo);
        }

        public void OnListenerClose(Listener listener, ErrorCode errCode, string errInfo)
        {
            Console.WriteLine("listener closed: " + errCode + " " + errInfo);
            this.listenerClosed.Set();
        }

        public void Log(misaren.WanM.DotNetWanM.LogLevel level, string message)
        {
            Console.WriteLine("wanm " + level + ": " + message);
        }
    }
}

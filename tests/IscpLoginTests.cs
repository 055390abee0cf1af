/*
 * Integration tests for the gateway's login to an ISCP server, run against a separate
 * ISCPServer.exe process under mono. StandInISCPServer starts that process and reads its port from
 * stdout. It then rewrites the shipped configuration to point at that port, wires the
 * FileTaskManager, ManageInstTran and IscpLogin singletons to one CTLInterface, and starts the XML
 * stream server and the WAN proxy. One instance is shared by the whole collection. Each test logs
 * in and checks downloads, uploads, a transfer stop, instruction sending, an XML stream session or
 * the logoff, asserting on local files and on the lines the server logged. Dispose logs off
 * afterwards so the shared global state starts the next test offline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.MACL;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.XMLStreamUI;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>
    /// The stand-in ISCP server on a free loopback port, and the gateway set up as ctlDCOM starts it, with the shipped
    /// DCOMConfig.Cfg pointed at that port.
    /// </summary>
    public class StandInISCPServer : IDisposable
    {
        /// <summary>
        /// USER:PASSWORD is the server process's only account; XML_USER is a separate user of the
        /// XML stream port whose password is XML_USER followed by "-pw".
        /// </summary>
        public const string USER = "dcomuser";
        public const string PASSWORD = "dcompw";
        public const string XML_USER = "xmluser1";

        public readonly string FilesDir = LibraryTests.NewDir();
        public readonly string UploadsDir = LibraryTests.NewDir();
        /// <summary>
        /// This holds every stdout line of the server process. The list is filled on the output
        /// event thread and read by tests, so each access locks it.
        /// </summary>
        public readonly List<string> ServerLines = new List<string>();
        /// <summary>
        /// Text raised through DisplayMsgEvent, locked the same way as ServerLines.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// The XML stream port is picked in advance so tests can connect to it directly.
        /// </summary>
        public readonly int XMLStreamPort = SyncMonitorTests.FreePort();
        public readonly CTLInterface CtlInterface = new CTLInterface();
        private readonly Process server = new Process();

        public StandInISCPServer()
        {
            ManualResetEvent listening = new ManualResetEvent(false);
            // The output handler writes this before listening.Set, and it is read only after
            // WaitOne returns, so the event orders the write before the read.
            int port = 0;
            server.StartInfo = new ProcessStartInfo("mono", string.Join(" ", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ISCPServer.exe") + "\"",
                "--port 0 --account", USER + ":" + PASSWORD, "--files", FilesDir, "--uploads", UploadsDir));
            server.StartInfo.UseShellExecute = false;
            server.StartInfo.RedirectStandardOutput = true;
            // Stdin is redirected so Push can send lines to the running server.
            server.StartInfo.RedirectStandardInput = true;
            server.OutputDataReceived += (sender, e) =>
            {
                // A null Data marks the end of the output stream.
                if (e.Data == null)
                    return;
                lock (ServerLines)
                    ServerLines.Add(e.Data);
                Match match = Regex.Match(e.Data, @"listening on 127\.0\.0\.1:(\d+)");
                if (match.Success)
                {
                    port = int.Parse(match.Groups[1].Value);
                    listening.Set();
                }
            };
            server.Start();
            // Asynchronous reading can begin only after Start; without it the handler never fires
            // and the wait below times out.
            server.BeginOutputReadLine();
            Assert.True(listening.WaitOne(TimeSpan.FromSeconds(60)), "the stand-in server did not start");

            Directory.CreateDirectory(DCOMSystemBizFlag.ConfigFileDir);
            // The shipped file overwrites the ISCP config path and the backup file is deleted
            // before LoadEx loads it; the next assertion requires its address to be loopback, so
            // only the port has to change.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DCOMConfig.Cfg"), ConfigInfoXML.ISCPConfigFilePath, true);
            File.Delete(ConfigInfoXML.ISCPConfigBackupFilePath);
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            string err = "";
            Assert.True(config.LoadEx(ref err), err);
            Assert.Equal("127.0.0.1", config.CurrentIPAddress);
            // The port, the XML port and the directories are overridden in memory after loading,
            // each directory new and empty.
            config.Port = port;
            config.XMLStreamUIPort = XMLStreamPort;
            config.BizFileBaseDir = LibraryTests.NewDir();
            config.AutoUploadFileDir = LibraryTests.NewDir();
            string instDir = LibraryTests.NewDir();
            Dictionary<string, EtyInstGroupInfo> groups = new Dictionary<string, EtyInstGroupInfo>();
            // Each instruction group is moved to a folder under one new directory, and the rebuilt
            // dictionary is keyed by that new GroupPath.
            foreach (EtyInstGroupInfo group in config.Get_InstGroupInfoConfigValue().Values)
            {
                group.GroupPath = Path.Combine(instDir, group.GroupName);
                groups[group.GroupPath] = group;
            }
            config.Set_InstGroupInfoConfigValue(groups);
            config.Set_XMLSTRMUserInfo(new List<EtyXMLSTRMUIUser> { new EtyXMLSTRMUIUser { UserName = XML_USER, Password = XML_USER + "-pw" } });
            // This registers the text of message code 300; the wrong-password test later looks for
            // it among the displayed messages.
            WSMsgList.AddMsg(300, "帐号/密码错！");

            CTLInterface ctlInterface = CtlInterface;
            ctlInterface.DisplayMsgEvent += (msg, level) => { lock (Messages) Messages.Add(msg); };
            UIInterface uiInterface = new UIInterface();
            FileTaskManager.GetInstance().CtlInterface = ctlInterface;
            FileTaskManager.GetInstance().UIInterface = uiInterface;
            ManageInstTran.GetInstance().CtlInterface = ctlInterface;
            IscpLogin.GetInstance().CtlInterface = ctlInterface;
            IscpLogin.GetInstance().UiInterface = uiInterface;
            // These run after the configuration is rewritten, so directories and databases are
            // created under the new paths.
            FileTaskManager.GetInstance().CreateFileDir();
            ManageInstTran.GetInstance().InitialDBFDatabase();
            ManageInstTran.GetInstance().InitialISFDatabase();
            FileTaskManager.GetInstance().TypeInfo = config.Get_TypeInfoConfigValue();
            XMLStreamServer.GetInstance().Start();
            WanMCommProxy.GetInstance().Init();
        }

        /// <summary>
        /// Whether the stand-in logged a line holding all the parts.
        /// </summary>
        public bool ServerSaw(params string[] _parts)
        {
            // Each line must hold every part. For example, ("<- 102 ", "count=1") matches only
            // lines that contain both texts.
            lock (ServerLines)
                return ServerLines.Exists(line => Array.TrueForAll(_parts, part => line.Contains(part)));
        }

        /// <summary>
        /// How many lines the stand-in logged that hold the text.
        /// </summary>
        public int LinesWith(string _text)
        {
            lock (ServerLines)
                return ServerLines.FindAll(line => line.Contains(_text)).Count;
        }

        /// <summary>
        /// A line to the stand-in's stdin: "COMMANDTYPE TEXT" pushes a server message.
        /// </summary>
        public void Push(string _line)
        {
            server.StandardInput.WriteLine(_line);
            server.StandardInput.Flush();
        }

        public void Dispose()
        {
            // The process is killed without a request to quit, and the wait for its exit is
            // bounded at 10 seconds.
            server.Kill();
            server.WaitForExit(10000);
        }
    }

    /// <summary>
    /// One stand-in for every class of the collection: the gateway's file tasks outlive a class, and a new stand-in
    /// would hand out their FileIDs again.
    /// </summary>
    [CollectionDefinition("StandInISCPServer")]
    public class StandInISCPServerCollection : ICollectionFixture<StandInISCPServer>
    {
    }

    /// <summary>
    /// Tests of one collection do not run in parallel, so each test here has the server and the
    /// gateway's singletons to itself; that is why each must end logged off.
    /// </summary>
    [Collection("StandInISCPServer")]
    public class IscpLoginTests : IDisposable
    {
        /// <summary>
        /// The file is 64 MiB, large enough that the download is still under way when the stop
        /// request is sent.
        /// </summary>
        private const int BIG_FILE_LENGTH = 64 * 1024 * 1024;
        private readonly StandInISCPServer standIn;

        public IscpLoginTests(StandInISCPServer _standIn)
        {
            standIn = _standIn;
        }

        /// <summary>
        /// Each test ends logged off.
        /// </summary>
        public void Dispose()
        {
            // These slots are freed so a terminal identity or client address set by one test does
            // not carry over to later code on this thread.
            CallContext.FreeNamedDataSlot("ImplicationParam");
            CallContext.FreeNamedDataSlot("ClientIPAddress");
            // A refused login clears HasRequireLogin and leaves the link OFFLINE, as the first
            // test asserts, so in that case no logoff is needed.
            if (GlobalBuffer.GetInstance().HasRequireLogin || COMMSTATUS.CONNECTED == GlobalBuffer.GetInstance().CommStatus)
                logoff();
        }

        private static void within(int _seconds, Action _action)
        {
            // Task.Run lets a hung action be abandoned at the timeout; an exception thrown by the
            // action is rethrown by Wait.
            Assert.True(Task.Run(_action).Wait(TimeSpan.FromSeconds(_seconds)), "timed out");
        }

        internal static void waitFor(Func<bool> _condition, string _what)
        {
            // The condition is polled every 50 ms for up to 60 seconds, then evaluated once more,
            // so the assertion reports the final state even after the deadline has passed.
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (!_condition() && DateTime.Now < deadline)
                Thread.Sleep(50);
            Assert.True(_condition(), _what);
        }

        /// <summary>
        /// The user's login as frmDCOM starts it; waits for the start-up answers of the central server.
        /// </summary>
        internal static bool login(string _password)
        {
            bool ok = false;
            // The flag is set before DoLogin, as frmDCOM does; Dispose reads it to decide whether
            // to log off.
            GlobalBuffer.GetInstance().HasRequireLogin = true;
            within(60, () => ok = IscpLogin.GetInstance().DoLogin(StandInISCPServer.USER, _password, ""));
            // Only a successful login waits for the three start-up flags; a refused login returns
            // false at once.
            if (ok)
                waitFor(() => GlobalBuffer.GetInstance().FileInitStatus && GlobalBuffer.GetInstance().ISTInitStatus && GlobalBuffer.GetInstance().SystemDefXMLUserLogin, "start-up answers");
            return ok;
        }

        /// <summary>
        /// The user's logoff as frmDCOM and ctlDCOM.doLogOff run it.
        /// </summary>
        internal static void logoff()
        {
            // The flag is cleared first. The receive thread and both sending threads are then
            // stopped, file task persistence is closed, and only then is DoLogOff called.
            GlobalBuffer.GetInstance().HasRequireLogin = false;
            within(60, () =>
            {
                RecvMsgThread.StopThread();
                SendInstDataThread.StopThread();
                SendFileDataThread.StopThread();
                FileTaskManager.GetInstance().CloseFilePersistingOfClientFileTaskList();
                IscpLogin.GetInstance().DoLogOff();
            });
        }

        [Fact]
        public void LoginIsAcceptedAndAWrongPasswordIsRefusedWithItsMessage()
        {
            Assert.True(login(StandInISCPServer.PASSWORD));
            Assert.Equal(COMMSTATUS.CONNECTED, GlobalBuffer.GetInstance().CommStatus);
            Assert.Equal(StandInISCPServer.USER, GlobalBuffer.GetInstance().LoggedToIscpUser.UserName);
            // The server logs each request it receives as "<- " and a number; the login line
            // carries the client's LOGIN_VERSION and user ID.
            Assert.True(standIn.ServerSaw("<- 2 ", "Version=" + IscpLogin.LOGIN_VERSION + " UserID=" + StandInISCPServer.USER));
            waitFor(() => standIn.ServerSaw("<- 20 "), "server time asked");
            logoff();

            // After a logoff the same process can try again; with a wrong password the link stays
            // OFFLINE and the code 300 text is displayed.
            Assert.False(login("wrong"));
            Assert.Equal(COMMSTATUS.OFFLINE, GlobalBuffer.GetInstance().CommStatus);
            Assert.False(GlobalBuffer.GetInstance().HasRequireLogin);
            lock (standIn.Messages)
                Assert.Contains(standIn.Messages, m => m.Contains("帐号/密码错！"));
        }

        [Fact]
        public void TerminalsAreToldTheLoggedInServerUser()
        {
            Assert.True(login(StandInISCPServer.PASSWORD));
            Assert.Equal(StandInISCPServer.USER, new RemotingServer().GetISCPLoginUserName());
        }

        [Fact]
        public void FileInTheServersFolderArrivesWholeInTheBusinessDirectory()
        {
            // A random upper-case name means each run offers a file that has not been downloaded
            // before.
            string name = "BIZ" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + ".DBF";
            byte[] data = new byte[40000];
            new Random().NextBytes(data);
            File.WriteAllBytes(Path.Combine(standIn.FilesDir, name), data);
            // Downloads land in BizFileBaseDir, in a folder named by today's date in the
            // configured short-date format.
            string local = Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, DateTime.Now.ToString(ConfigInfoXML.GetInstance().DateTimeFormatShortDate), name);

            Assert.True(login(StandInISCPServer.PASSWORD));
            // The file exists while it is still being written, so the wait also requires the full
            // length before the bytes are compared.
            waitFor(() => File.Exists(local) && new FileInfo(local).Length == data.Length, "download of " + local);
            Assert.Equal(data, File.ReadAllBytes(local));
        }

        [Fact]
        public void TodaysBusinessFileListAskedWithTheTimeOfDayHoldsTheDownloadedFile()
        {
            string name = "BIZ" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + ".DBF";
            string serverFile = Path.Combine(standIn.FilesDir, name);
            File.WriteAllBytes(serverFile, new byte[1000]);
            try
            {
                Assert.True(login(StandInISCPServer.PASSWORD));
                waitFor(() =>
                {
                    Dictionary<string, ISCPFileInfo> files;
                    // DateTime.Now is passed with its time of day, not only the date, and the list
                    // must still contain the downloaded file as COMPLETE.
                    FileTaskManager.GetInstance().GetBizFileList(DateTime.Now, out files);
                    return files.ContainsKey(name) && FileTaskStatus.COMPLETE == files[name].FileStatus;
                }, "today's list with " + name);
            }
            finally
            {
                // The server's copy is removed even when the wait fails.
                File.Delete(serverFile);
            }
        }

        [Fact]
        public void UpdatePackageInTheServersFolderArrivesInTheUpdateFolder()
        {
            // A name starting with UPD and ending in .zip.force is expected in OnlineUpdateFiles
            // under the application's startup path, not in the business directory.
            string name = "UPD" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + ".20240301.zip.force";
            File.WriteAllBytes(Path.Combine(standIn.FilesDir, name), new byte[3000]);
            string local = Path.Combine(System.Windows.Forms.Application.StartupPath, "OnlineUpdateFiles", name);
            try
            {
                Assert.True(login(StandInISCPServer.PASSWORD));
                waitFor(() => File.Exists(local) && new FileInfo(local).Length == 3000, "download of " + local);
            }
            finally
            {
                File.Delete(Path.Combine(standIn.FilesDir, name));
                File.Delete(local);
            }
        }

        [Fact]
        public void ReadyFileInTheAutoUploadDirectoryReachesTheServerAndItsFlagBecomesOK()
        {
            // A lower-case name: the request and the server's copy carry it upper-cased.
            string name = "up" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt";
            string path = Path.Combine(ConfigInfoXML.GetInstance().AutoUploadFileDir, name);
            byte[] data = Encoding.ASCII.GetBytes(new string('x', 50000));
            File.WriteAllBytes(path, data);

            Assert.True(login(StandInISCPServer.PASSWORD));
            // The lines are counted before the flag is written, so the wait below looks for a new
            // line rather than one left by an earlier upload.
            int finished = standIn.LinesWith("<- 214 ");
            // An empty .RDY file marks the upload file as ready; the assertions check that it is
            // replaced by a .OK file.
            File.WriteAllText(path + ".RDY", "");
            waitFor(() => File.Exists(path + ".OK"), "the .OK flag");
            Assert.False(File.Exists(path + ".RDY"));
            string uploaded = Path.Combine(standIn.UploadsDir, name.ToUpper());
            // The server's copy is compared only after a new such line has been logged.
            waitFor(() => standIn.LinesWith("<- 214 ") > finished, "the upload finished");
            Assert.Equal(data, File.ReadAllBytes(uploaded));
        }

        [Fact]
        public void StopDuringATransferIsAcknowledged()
        {
            string name = "BIG" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + ".DAT";
            string serverFile = Path.Combine(standIn.FilesDir, name);
            File.WriteAllBytes(serverFile, new byte[BIG_FILE_LENGTH]);
            try
            {
                Assert.True(login(StandInISCPServer.PASSWORD));
                ClientFileTask task = null;
                // The assignment inside the condition keeps the task that was last found, and a
                // CurrentPosition above 0 shows that bytes have arrived.
                waitFor(() => (task = FileTaskManager.GetInstance().GetFileTaskByFileName(name)) != null && task.CFTInfo.CurrentPosition > 0, "the download under way");

                // The stop request carries the query ID QUERYID_IST, and its answer is looked up
                // in TempBuffer under the same ID.
                Assert.True(FileTaskManager.GetInstance().DoSendEndingTranFileDataReq((uint)task.CFTInfo.FileId, true, DCOMSystemBizFlag.QUERYID_IST));

                waitFor(() => TempBuffer.GetInstance().FindAckFileTaskStop(DCOMSystemBizFlag.QUERYID_IST) != null, "the stop answer");
                Assert.Equal(FileTaskStatus.FAIL, task.CFTInfo.Status);
                // The stopped task ends as FAIL with only part of the file transferred.
                Assert.True(task.CFTInfo.CurrentPosition < BIG_FILE_LENGTH);
            }
            finally
            {
                File.Delete(serverFile);
            }
        }

        [Fact]
        public void ZJSXInstructionsStoredThroughSendInstAreConfirmedAndTheirDownlinksStored()
        {
            Assert.True(login(StandInISCPServer.PASSWORD));
            // The counts are taken first because earlier tests may already have stored
            // instructions in group 00 of the shared stores.
            int okBefore = ManageInstTran.GetInstance().GetISTSXNumOK("00");
            EtyInstStore store = ManageInstTran.GetInstance().InstStores.Find(s => s.InstName == "IST" && s.GroupName == "00");
            int xxBefore = store.XXDBF.RecNum;
            EtyISTUserInfo terminal = new EtyISTUserInfo();
            terminal.UserBaseInfo.name = "ist8";
            // Terminal ist8 is registered as logged in from loopback, and the call context names
            // it, so SendInst runs as a call from that terminal.
            CallContext.SetData("ClientIPAddress", IPAddress.Loopback);
            GlobalBuffer.GetInstance().AddISTUserLogin(terminal);
            CallContext.SetData("ImplicationParam", new EtyImplicationParam { UserName = "ist8" });
            // Two orders, the second after the first is confirmed: the confirmation counts all the group's orders.
            string[] lsNums = new string[2];
            for (int i = 0; i < 2; i++)
            {
                // Each order takes the next available serial number for ZJSXK.
                lsNums[i] = ManageInstTran.GetInstance().GetAvailableLSNum(DCOM_DB_TYPE.ZJSXK);
                ISTSXREC rec = LibraryTests.SxRecord(lsNums[i], "008");
                rec.SXCLBZ = "z";
                int recno;
                // A RemotingServer as remoting activation makes one, on the stores of this configuration.
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, new RemotingServer().SendInst(DCOM_DB_TYPE.DCOM_DB_ZJSX, rec, out recno));
                // The record number returned by SendInst is polled until its flag reads WTDBF.OK.
                waitFor(() => store.SXDBF.GetCLBZ(recno) == WTDBF.OK, "the confirmation");
            }
            // At least one request to the server carried a single IST order of group 00.
            Assert.True(standIn.ServerSaw("<- 102 ", "InstName=IST GroupName=00 count=1"));
            Assert.Equal(okBefore + 2, ManageInstTran.GetInstance().GetISTSXNumOK("00"));

            // The two downlinks are appended after the XXDBF record count taken before the orders.
            waitFor(() => store.XXDBF.RecNum == xxBefore + 2, "the downlinks");
            Assert.Equal(COMMSTATUS.CONNECTED, GlobalBuffer.GetInstance().CommStatus);
            // The downlinks come back in order, each carrying its order's serial number, compared
            // after trimming.
            Assert.Equal(lsNums, Array.ConvertAll(store.XXDBF.GetRecord(xxBefore, 2), r => ((ISTXXREC)r).XXSQLS.Trim()));
        }

        [Fact]
        public void ZJSXInstructionsStoredAfterTheFirstStartsBackupOfNewInstructionFilesGoUpWhole()
        {
            // The stand-in's instruction files are new, as on a first start, whose daily backup empties them.
            ConfigInfoXML.GetInstance().BackupTime = DateTime.MinValue;
            ManageInstTran.GetInstance().AutoBackupDBF();
            ZJSXInstructionsStoredThroughSendInstAreConfirmedAndTheirDownlinksStored();
        }

        internal static byte[] frame(XMLMsgType type, string body)
        {
            // A frame has a type byte at offset 0, the body length as a 4-byte big-endian integer
            // at offsets 1 to 4, and the UTF-8 body from HEADER_LEN on.
            byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
            byte[] data = new byte[XMLStreamServer.HEADER_LEN + bodyBytes.Length];
            data[0] = (byte)type;
            // HostToNetworkOrder makes the length big-endian; for example, a body of 300 bytes
            // gives the length bytes 00 00 01 2C.
            Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(bodyBytes.Length)), 0, data, 1, 4);
            Array.Copy(bodyBytes, 0, data, XMLStreamServer.HEADER_LEN, bodyBytes.Length);
            return data;
        }

        internal static byte[] readExactly(NetworkStream stream, int count)
        {
            byte[] data = new byte[count];
            // Read may return fewer bytes than asked for, so it loops until count bytes are in; a
            // return of 0 means the peer closed, which throws instead of leaving zero bytes.
            for (int read = 0; read < count; )
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return data;
        }

        private static void sendFrame(NetworkStream _stream, XMLMsgType _type, string _body)
        {
            byte[] data = frame(_type, _body);
            _stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// The body of the next frame of the given type, heartbeats skipped.
        /// </summary>
        private static string readFrame(NetworkStream _stream, XMLMsgType _type)
        {
            while (true)
            {
                byte[] header = readExactly(_stream, XMLStreamServer.HEADER_LEN);
                // The body is read in full even when the type does not match, so the stream stays
                // aligned on the next header.
                string body = Encoding.UTF8.GetString(readExactly(_stream, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 1))));
                if (header[0] == (byte)_type)
                    return body;
            }
        }

        [Fact]
        public void XMLStreamUsersSessionIsAcknowledgedItsOrderGoesUpAndTheDownlinkComesBack()
        {
            Assert.True(login(StandInISCPServer.PASSWORD));
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, standIn.XMLStreamPort);
                client.ReceiveTimeout = 60000;
                NetworkStream stream = client.GetStream();
                // Credentials go in a SESSIONACK frame. Two SESSIONACK answers follow: first the
                // authentication result, then the session ID with RetCode 0.
                sendFrame(stream, XMLMsgType.SESSIONACK, "<Session><UserName>" + StandInISCPServer.XML_USER + "</UserName><Password>" + StandInISCPServer.XML_USER + "-pw</Password></Session>");
                Assert.Equal("<Session><AuthResult>" + (int)AuthResultType.Success + "</AuthResult></Session>", readFrame(stream, XMLMsgType.SESSIONACK));
                // The expected session ID is read from the XML stream server's own session table
                // for this user.
                string sessID = XMLStreamServer.GetInstance().UserSessDataSet[StandInISCPServer.XML_USER].SessID;
                Assert.Equal("<Session><SessionID>" + sessID + "</SessionID><RetCode>0</RetCode></Session>", readFrame(stream, XMLMsgType.SESSIONACK));

                // The BIZDATA reply refers to message T8, and the server logs the order with
                // InstName XML and the session ID as its group name.
                sendFrame(stream, XMLMsgType.BIZDATA, "<Msg><AppHdr><BizMsgIdr>T8</BizMsgIdr></AppHdr></Msg>");
                Assert.Contains("<Rltd>T8</Rltd>", readFrame(stream, XMLMsgType.BIZDATA));
                Assert.True(standIn.ServerSaw("<- 102 ", " InstName=XML GroupName=" + sessID + " count=1"));
            }
        }

        [Fact]
        public void LogoffSendsTheQuitAndClosesTheLink()
        {
            Assert.True(login(StandInISCPServer.PASSWORD));
            // Server lines accumulate across tests, so both counts are taken before the logoff.
            int closedBefore = standIn.LinesWith(" closed: ");
            int quitsBefore = standIn.LinesWith("<- 1 ");

            logoff();

            Assert.Equal(COMMSTATUS.OFFLINE, GlobalBuffer.GetInstance().CommStatus);
            waitFor(() => standIn.LinesWith(" closed: ") > closedBefore, "the server sees the link closed");
            // The logoff produces exactly one new "<- 1 " line on the server.
            Assert.Equal(quitsBefore + 1, standIn.LinesWith("<- 1 "));
        }
    }
}

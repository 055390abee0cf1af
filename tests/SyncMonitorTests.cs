/*
 * Starts three copies of the built gateway as separate mono processes and tests how the backups
 * sync from the main and what the monitor port answers. The copies are a main, a backup of it, and
 * a backup of that backup, each on its own loopback address but all on one remoting port.
 * GatewayProcess copies the test output into a new folder, rewrites the tcp channel and the
 * gateway config there, starts the exe, and waits until the remoting port accepts connections.
 * MainAndBackupGateways is an xUnit class fixture, so the processes start once and every test
 * shares them, including their users, files and logs. Tests call remoting services under a user
 * name placed in the call context, then poll the backup's decrypted user file and logs with
 * WaitFor, because syncing happens on the backup's own schedule.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Remoting;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>
    /// The built gateway (D-COM网关.exe) under mono in a folder of its own: its remoting channel bound to one loopback
    /// address, its monitor and XML-stream ports free ones, the rest of DCOMConfig.Cfg as given.
    /// </summary>
    public sealed class GatewayProcess : IDisposable
    {
        /// <summary>
        /// A new folder per gateway; Dispose deletes it recursively, logs included.
        /// </summary>
        public readonly string Dir = LibraryTests.NewDir();
        /// <summary>
        /// Written into the gateway's config below; tests connect here to query the monitor.
        /// </summary>
        public readonly int MonitorPort = SyncMonitorTests.FreePort();
        readonly Process process;

        public GatewayProcess(string bindTo, int remotingPort, string settings)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Every file of the test output folder is copied, including the exe and D-COM.Config,
            // so each gateway resolves Config and Log under its own folder; File.Copy would throw
            // on an existing name, which the new folder rules out.
            foreach (string file in Directory.GetFiles(bin))
            {
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            }
            XmlDocument remoting = new XmlDocument();
            remoting.Load(Path.Combine(bin, "D-COM.Config"));
            // The cast expects a channel with ref='tcp'; without one, SelectSingleNode returns
            // null and SetAttribute throws.
            XmlElement channel = (XmlElement)remoting.SelectSingleNode("//channel[@ref='tcp']");
            channel.SetAttribute("port", remotingPort.ToString());
            // bindTo gives each gateway its own loopback address, which is how three processes
            // share one port number.
            channel.SetAttribute("bindTo", bindTo);
            remoting.Save(Path.Combine(Dir, "D-COM.Config"));
            Directory.CreateDirectory(Path.Combine(Dir, "Config"));
            // The settings string is inserted verbatim after the two port elements, so it must be
            // well-formed child elements of DCOMCfgInfo; the rest of the config is whatever the
            // gateway defaults to.
            File.WriteAllText(Path.Combine(Dir, "Config", "DCOMConfig.Cfg"), "<DCOMCfgInfo><MonitorPort value=\"" + MonitorPort +
                "\" /><XMLStreamUIPort value=\"" + SyncMonitorTests.FreePort() + "\" />" + settings + "</DCOMCfgInfo>");

            // The exe path is quoted because the folder path may contain spaces; the working
            // directory is set to Dir so relative paths resolve inside it.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "D-COM网关.exe") + "\"");
            start.UseShellExecute = false;
            start.WorkingDirectory = Dir;
            // MONO_IOMAP=all makes mono tolerate Windows-style paths: backslashes and case
            // differences.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            process = Process.Start(start);
            // The servers are up once InitialDCOMSystem has run; the window then waits at the local login.
            if (!SyncMonitorTests.WaitFor(() => connects(bindTo, remotingPort), 60))
            {
                // The constructor is failing, so the caller never receives an object to dispose;
                // the process is killed and the folder removed here before the exception.
                Dispose();
                throw new TimeoutException("the gateway in " + Dir + " did not open its remoting port");
            }
        }

        /// <summary>
        /// A refused connection raises SocketException and means "not listening yet"; any other
        /// exception propagates out of WaitFor.
        /// </summary>
        static bool connects(string address, int port)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    client.Connect(IPAddress.Parse(address), port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Concatenates every *.log under Log in GetFiles order. FileShare.ReadWrite | Delete lets
        /// it open files the running gateway still holds for writing. If Log does not exist yet,
        /// GetFiles throws.
        /// </summary>
        public string Log()
        {
            StringBuilder log = new StringBuilder();
            foreach (string file in Directory.GetFiles(Path.Combine(Dir, "Log"), "*.log"))
            {
                using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    log.Append(reader.ReadToEnd());
                }
            }
            return log.ToString();
        }

        public void Dispose()
        {
            // Waits up to 10 s after Kill so the process releases its files before the folder is
            // deleted.
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(10000);
            }
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// A main gateway on 127.0.0.1, a backup of it on 127.0.0.2 and a backup pointed at that backup on 127.0.0.3, all on
    /// one free remoting port.
    /// </summary>
    public sealed class MainAndBackupGateways : IDisposable
    {
        /// <summary>
        /// One port for all three; each process binds it on a different address.
        /// </summary>
        public readonly int RemotingPort = SyncMonitorTests.FreePort();
        public GatewayProcess Main, Backup, BackupOfBackup;

        public MainAndBackupGateways()
        {
            try
            {
                // SendRate 64 differs from the backup's default 0.
                Main = new GatewayProcess("127.0.0.1", RemotingPort, "<IsDCOMMainPC value=\"True\" /><SendRate value=\"64\" />");
                Backup = new GatewayProcess("127.0.0.2", RemotingPort, "<IsDCOMMainPC value=\"False\" /><DCOMMainPCAddress value=\"127.0.0.1\" />");
                // Points at the backup rather than the main; ABackupRefusesTerminalsAndSyncPasses
                // relies on this.
                BackupOfBackup = new GatewayProcess("127.0.0.3", RemotingPort, "<IsDCOMMainPC value=\"False\" /><DCOMMainPCAddress value=\"127.0.0.2\" />");
            }
            catch
            {
                // If a later gateway fails to start, the ones already running are stopped; fields
                // never assigned are null and are skipped by Dispose.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Stops the gateways in reverse order of starting.
            foreach (GatewayProcess gateway in new[] { BackupOfBackup, Backup, Main })
            {
                if (gateway != null)
                {
                    gateway.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// xUnit builds one MainAndBackupGateways for the whole class and hands the same instance to
    /// each test's constructor.
    /// </summary>
    public class SyncMonitorTests : IClassFixture<MainAndBackupGateways>
    {
        readonly MainAndBackupGateways gateways;

        public SyncMonitorTests(MainAndBackupGateways _gateways)
        {
            gateways = _gateways;
        }

        internal static int FreePort()
        {
            // Port 0 lets the OS pick an unused port; stopping the listener frees it for the
            // gateway to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        internal static bool WaitFor(Func<bool> condition, int seconds)
        {
            // Checks every 200 ms until the deadline; a 30 s wait makes about 150 checks.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                if (condition())
                {
                    return true;
                }
            }
            // One more check after the deadline, so a condition that became true during the last
            // sleep still counts.
            return condition();
        }

        // Calls a gateway's remote service as a terminal logged in as the given user, with a time limit.
        void remote<TService>(string address, string uri, string userName, Action<TService> calls)
        {
            string unused = RemotingTests.Url.Value; // the client channel
            // The call runs on a worker thread so a hung remote call is bounded by the Wait below.
            // If calls throws, for example through a failing Assert, Wait rethrows it as an
            // AggregateException.
            Task task = Task.Run(() =>
            {
                CallContext.SetData("ImplicationParam", new EtyImplicationParam { UserName = userName });
                // Activator.GetObject only builds a proxy; the network is used at the first method
                // call.
                calls((TService)Activator.GetObject(typeof(TService), "tcp://" + address + ":" + gateways.RemotingPort + "/" + uri));
            });
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "remoting call timed out");
        }

        /// <summary>
        /// Decrypts UserCfg.dat with GlobalCrypt's decryptor and returns the text; any failure
        /// gives an empty string, so polling simply goes on.
        /// </summary>
        static string userFile(GatewayProcess gateway)
        {
            try
            {
                using (FileStream file = new FileStream(Path.Combine(gateway.Dir, "Config", "UserCfg.dat"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(new CryptoStream(file, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read)))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return ""; // not yet written, or being written
            }
        }

        // Adds a terminal user on the main; returns its name.
        string addUserOnTheMain()
        {
            // Eight hex characters from a new Guid keep names distinct across tests sharing the
            // fixture and across repeated runs.
            string name = "sync" + Guid.NewGuid().ToString("N").Substring(0, 8);
            remote<IUserCfg>("127.0.0.1", "IUserCfg", "admin", users =>
            {
                EtyISTUserInfo admin;
                // Add is called inside an admin session that is closed again, so later tests can
                // log in afresh.
                Assert.Equal(RSERV_ERR_TYPE.OK, users.Login("admin", "12345678", out admin));
                EtyISTUserInfo user = new EtyISTUserInfo();
                user.UserBaseInfo.name = name;
                user.UserBaseInfo.passWord = "pw";
                user.UserBaseInfo.description = "terminal";
                Assert.Equal(RSERV_ERR_TYPE.OK, users.Add(user));
                Assert.Equal(RSERV_ERR_TYPE.OK, users.Logout());
            });
            return name;
        }

        [Fact]
        public void ATerminalUserAddedOnTheMainAndTheMainsSettingsReachTheBackup()
        {
            string name = addUserOnTheMain();

            // The backup asks every 10 s and copies the user file whose time changed.
            Assert.True(WaitFor(() => userFile(gateways.Backup).Contains("<Name>" + name + "</Name>"), 30), "the user did not reach the backup");
            string log = gateways.Backup.Log();
            // Both the user data and the other DCOM settings must have been synced by now.
            Assert.Contains("SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:127.0.0.1)用户配置数据！", log);
            Assert.Contains("SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:127.0.0.1)DCOM配置数据(DcomCfg_Other_Type)！", log);
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(gateways.Backup.Dir, "Config", "DCOMConfig.Cfg"));
            // SendRate 64 was set only on the main, so it proves the settings were copied;
            // IsDCOMMainPC stays False, so the backup keeps its role.
            Assert.Equal("64", config.SelectSingleNode("//DCOMCfgInfo/SendRate/@value").Value);
            Assert.Equal("False", config.SelectSingleNode("//DCOMCfgInfo/IsDCOMMainPC/@value").Value);
        }

        [Fact]
        public void AUserSyncThatFailsOnTheBackupIsTriedAgain()
        {
            // Counts matches over the whole shared log; the baseline below is taken first because
            // earlier tests may have logged failures already.
            Func<int> failures = () => Regex.Matches(gateways.Backup.Log(), "用户配置数据失败").Count;
            int failed = failures();
            string file = Path.Combine(gateways.Backup.Dir, "Config", "UserCfg.dat");
            File.Delete(file);
            // A directory at the file's path makes the backup's write of its user file fail.
            Directory.CreateDirectory(file); // the backup cannot write its user file
            string name = addUserOnTheMain();
            Assert.True(WaitFor(() => failures() > failed, 30), "the backup did not fail to save the users");
            // With the obstacle gone, only a later, repeated sync can make the user appear, which
            // shows the failed sync was retried.
            Directory.Delete(file);
            Assert.True(WaitFor(() => userFile(gateways.Backup).Contains("<Name>" + name + "</Name>"), 30), "the user did not reach the backup");
        }

        [Fact]
        public void ABackupRefusesTerminalsAndSyncPasses()
        {
            Exception refused = null;
            remote<IRemotingService>("127.0.0.2", "IRemotingService", "admin", service =>
            {
                DateTime time;
                // Record.Exception stores the exception the backup throws for this terminal call
                // instead of failing the task; if nothing were thrown, refused would stay null.
                refused = Record.Exception(() => service.TestService(out time));
            });
            Assert.Equal("不可以登录到D-COM网关备用机器", refused.Message);

            // The backup of the backup logs the refusal of its pass once.
            Assert.True(WaitFor(() => gateways.BackupOfBackup.Log().Contains(
                "SyncDCOMMainPCLog:同步D-COM网关主用机器数据失败(IP地址:127.0.0.2),原因:不可以登录到D-COM网关备用机器"), 30));
            // Checked after the failure has been seen: the backup of the backup never logged a
            // completed sync from the backup.
            Assert.DoesNotContain("SyncDCOMMainPCLog:完成同步", gateways.BackupOfBackup.Log());
        }

        [Fact]
        public void TheMonitorAnswersEachCommandFromTheRunningGateway()
        {
            // A terminal's fund instruction waits in the main's uplink store.
            remote<IUserCfg>("127.0.0.1", "IUserCfg", "admin", users =>
            {
                EtyISTUserInfo admin;
                Assert.Equal(RSERV_ERR_TYPE.OK, users.Login("admin", "12345678", out admin));
            });
            try
            {
                remote<IRemotingService>("127.0.0.1", "IRemotingService", "admin", service =>
                {
                    int recno;
                    // This stores one fund instruction; it is the pendingOrderCount=1 asserted
                    // through the monitor below.
                    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.SendInst(DCOM_DB_TYPE.DCOM_DB_ZJSX, LibraryTests.SxRecord("1", "001"), out recno));
                });
            }
            finally
            {
                // Logout runs in finally, so the admin session ends even when SendInst fails.
                remote<IUserCfg>("127.0.0.1", "IUserCfg", "admin", users => users.Logout());
            }

            // The monitor protocol is newline-terminated GB18030 text with one reply line per
            // command. ReceiveTimeout makes ReadLine fail after 10 s instead of hanging.
            using (TcpClient client = new TcpClient())
            {
                client.ReceiveTimeout = 10000;
                client.Connect(IPAddress.Loopback, gateways.Main.MonitorPort);
                Encoding gb = Encoding.GetEncoding("GB18030");
                StreamWriter writer = new StreamWriter(client.GetStream(), gb);
                StreamReader reader = new StreamReader(client.GetStream(), gb);
                Func<string, string> ask = command =>
                {
                    writer.Write(command + "\n");
                    writer.Flush();
                    return reader.ReadLine();
                };
                Assert.Equal("type=SupportedVersion;version=1.00,2.00", ask("type=QuerySupportedVersion"));
                Assert.Equal("type=Version;version=1.00", ask("type=QueryVersion"));
                // SetVersion changes the version for this connection; the rejected 3.00 below
                // leaves it at 2.00, as the next QueryVersion shows.
                Assert.Equal("type=Version;version=2.00", ask("type=SetVersion;version=2.00"));
                Assert.Equal("type=Error;error=InvalidVersion", ask("type=SetVersion;version=3.00"));
                Assert.Equal("type=Version;version=2.00", ask("type=QueryVersion"));
                Assert.StartsWith("type=DateTime;date=", ask("type=QueryDateTime"));
                Assert.StartsWith("type=StaticStatus;progVersion=20250306;systemType=D-COM通信网关主用机器;certification=", ask("type=QueryStaticStatus"));
                Assert.StartsWith("type=RunStatus;commStatus=OFFLINE;marketStatus=", ask("type=QueryRunStatus"));
                Assert.Equal("type=ZJBizRunStatus;pendingOrderCount=1;sentOrderCount=0;successOrderCount=0;invalidOrderCount=0;tradeCount=0",
                    ask("type=QueryZJBizRunStatus"));
                Assert.Equal("type=FJYBizRunStatus;pendingOrderCount=0;sentOrderCount=0;successOrderCount=0;invalidOrderCount=0;tradeCount=0",
                    ask("type=QueryFJYBizRunStatus"));
                Assert.Equal("type=SSKHBizRunStatus;pendingOrderCount=0;sentOrderCount=0;successOrderCount=0;invalidOrderCount=0;tradeCount=0",
                    ask("type=QuerySSKHBizRunStatus"));
                Assert.Equal("type=XMLBizRunStatus;pendingOrderCount=0;sentOrderCount=0;successOrderCount=0;invalidOrderCount=0;tradeCount=0;appCount=0",
                    ask("type=QueryXMLBizRunStatus"));
                // With type not as the first field, the monitor answers with an error, as this
                // case shows.
                Assert.Equal("type=Error;error=NeedMessageType", ask("version=1.00;type=HeartBeat"));
                Assert.Equal("type=HearBeat", ask("type=HeartBeat"));
            }
            // The backup's monitor reports the backup system type.
            Assert.Contains(";systemType=D-COM通信网关备用机器;", GatewayStartTests.askMonitor(gateways.Backup.MonitorPort, "type=QueryStaticStatus"));
        }
    }
}

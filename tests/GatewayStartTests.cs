using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.Remoting;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>
    /// The gateway as Program.Main sets it going, without its windows, inside an AppDomain of its own so its remoting
    /// channel, singletons and servers stay apart from the other tests.
    /// </summary>
    public class Gateway : MarshalByRefObject
    {
        public int MonitorPort, XMLStreamPort;

        /// <summary>
        /// ctlDCOM start-up from the shipped DCOMConfig.Cfg on free loopback ports, with D-COM.Config as shipped but for
        /// its port.
        /// </summary>
        public int Start(string dir)
        {
            Directory.CreateDirectory(DCOMSystemBizFlag.ConfigFileDir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DCOMConfig.Cfg"), ConfigInfoXML.ISCPConfigFilePath, true);
            File.Delete(ConfigInfoXML.ISCPConfigBackupFilePath);
            ctlDCOM ctl = ctlDCOM.GetInstance();
            ctl.LoadConfig();
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            GlobalBuffer.GetInstance().IsDCOMMainPC = config.IsDCOMMainPC;
            // the instruction groups' stores in a folder of this gateway's own (other tests hold the default ones open)
            Dictionary<string, EtyInstGroupInfo> groups = new Dictionary<string, EtyInstGroupInfo>();
            foreach (EtyInstGroupInfo group in config.Get_InstGroupInfoConfigValue().Values)
            {
                group.GroupPath = Directory.CreateDirectory(Path.Combine(dir, group.GroupName)).FullName;
                groups[group.GroupPath] = group;
            }
            config.Set_InstGroupInfoConfigValue(groups);
            RemotingConfig.RemotingPort = SyncMonitorTests.FreePort();
            config.MonitorPort = MonitorPort = SyncMonitorTests.FreePort();
            config.XMLStreamUIPort = XMLStreamPort = SyncMonitorTests.FreePort();
            XmlDocument remoting = new XmlDocument();
            remoting.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "D-COM.Config"));
            ((XmlElement)remoting.SelectSingleNode("//channel[@ref='tcp']")).SetAttribute("port", RemotingConfig.RemotingPort.ToString());
            remoting.Save(Path.Combine(dir, "D-COM.Config"));

            ctl.UiInterface = new UIInterface();
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                return ctl.CtlInterface.InitialDCOMSystem();
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        public RSERV_ERR_TYPE TestService()
        {
            DateTime time;
            return ((IRemotingService)Activator.GetObject(typeof(IRemotingService),
                "tcp://127.0.0.1:" + RemotingConfig.RemotingPort + "/IRemotingService")).TestService(out time);
        }

        /// <summary>Logs in as the login menu does and waits up to 30 s for the link; true once connected.</summary>
        public bool Login(int port, string userName, string password)
        {
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            config.Port = port;
            GlobalBuffer.GetInstance().HasRequireLogin = true;
            ctlDCOM.GetInstance().CtlInterface.LoginToISCP(userName, password, "");
            for (int i = 0; i < 300 && COMMSTATUS.CONNECT_OK != GlobalBuffer.GetInstance().CommStatus; i++)
            {
                Thread.Sleep(100);
            }
            return COMMSTATUS.CONNECT_OK == GlobalBuffer.GetInstance().CommStatus;
        }

        /// <summary>Logs off synchronously as the quit path does; true once offline.</summary>
        public bool LogOff()
        {
            GlobalBuffer.GetInstance().HasRequireLogin = false;
            ctlDCOM.GetInstance().CtlInterface.LogOffFromISCP(true);
            return COMMSTATUS.OFFLINE == GlobalBuffer.GetInstance().CommStatus;
        }

        /// <summary>Quits as the main window does, then drops the configuration it saved so other tests start from the defaults.</summary>
        public void Quit()
        {
            ctlDCOM.GetInstance().OnQuitSys();
            File.Delete(ConfigInfoXML.ISCPConfigFilePath);
            File.Delete(ConfigInfoXML.ISCPConfigBackupFilePath);
        }

        /// <summary>Quits as Quit does; returns how many connection-icon changes reached the UI within a second from a thread other than the quitting one.</summary>
        public int QuitCountingIconChangesFromOtherThreads()
        {
            int others = 0;
            Thread quitting = Thread.CurrentThread;
            ctlDCOM.GetInstance().UiInterface.ChangeCommunicationStateIconEvent += state => { if (Thread.CurrentThread != quitting) Interlocked.Increment(ref others); };
            Quit();
            Thread.Sleep(1000);
            return others;
        }
    }

    public class GatewayFixture : IDisposable
    {
        public readonly AppDomain Domain;
        public readonly Gateway Gateway;
        public readonly int StartResult;

        public GatewayFixture()
        {
            Domain = AppDomain.CreateDomain("gateway", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            Gateway = (Gateway)Domain.CreateInstanceAndUnwrap(typeof(Gateway).Assembly.FullName, typeof(Gateway).FullName);
            StartResult = Gateway.Start(LibraryTests.NewDir());
        }

        public void Dispose()
        {
            Gateway.Quit();
            AppDomain.Unload(Domain);
        }
    }

    public class GatewayStartTests : IClassFixture<GatewayFixture>
    {
        readonly GatewayFixture gateway;

        public GatewayStartTests(GatewayFixture _gateway)
        {
            gateway = _gateway;
        }

        internal static string askMonitor(int port, string command)
        {
            using (TcpClient client = new TcpClient())
            {
                client.ReceiveTimeout = 10000;
                client.Connect(IPAddress.Loopback, port);
                Encoding gb = Encoding.GetEncoding("GB18030");
                byte[] data = gb.GetBytes(command + "\n");
                client.GetStream().Write(data, 0, data.Length);
                return new StreamReader(client.GetStream(), gb).ReadLine();
            }
        }

        [Fact]
        public void StartupRunsTheRemotingXMLStreamAndMonitorServers()
        {
            Assert.Equal(0, gateway.StartResult);
            // Offline, a caller that is no logged-in terminal is told the gateway is not logged in to the server.
            Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_ROPEN_NOTLOGIN_ISCP, gateway.Gateway.TestService());
            Assert.StartsWith("type=RunStatus;commStatus=OFFLINE;", askMonitor(gateway.Gateway.MonitorPort, "type=QueryRunStatus"));
            Assert.Equal("type=UnknownMessage", askMonitor(gateway.Gateway.MonitorPort, "type=NoSuchCommand"));
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, gateway.Gateway.XMLStreamPort);
            }
        }

        [Fact]
        public void LoginToTheStandInServerAndLogOff()
        {
            string dir = LibraryTests.NewDir();
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" --port 0 --account dcom01:pw01 --files \"{1}\" --uploads \"{1}\"",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ISCPServer.exe"), dir));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process server = Process.Start(start))
            {
                try
                {
                    System.Threading.Tasks.Task<string> firstLine = server.StandardOutput.ReadLineAsync();
                    Assert.True(firstLine.Wait(30000), "the stand-in server did not start");
                    string line = firstLine.Result;
                    Assert.StartsWith("ISCPServer listening on 127.0.0.1:", line);
                    // the server logs every packet: keep its output drained
                    System.Threading.Tasks.Task.Run(() => server.StandardOutput.ReadToEnd());
                    Assert.True(gateway.Gateway.Login(int.Parse(line.Substring(line.LastIndexOf(':') + 1)), "dcom01", "pw01"));
                    Assert.True(gateway.Gateway.LogOff());
                }
                finally
                {
                    server.Kill();
                }
            }
        }
    }
}

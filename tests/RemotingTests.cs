/*
 * Runs the gateway's remoting service in-process on loopback TCP and calls it as a terminal would.
 * The first test that reads Url loads a fresh configuration, creates the data directories, picks a
 * free port, writes it into a copy of D-COM.Config and registers the server; every later test
 * reuses that server. Login adds the user to GlobalBuffer through a remoting call, and AsTerminal
 * then sends the user's name in the call context of each IRemotingService call. That pairing lets
 * tests check file access, refusal of unknown callers, instruction round trips and file listings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Xml;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Remoting;
using Xunit;

// The gateway's singletons (ConfigInfoXML, GlobalBuffer, the remoting channel) are shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DCOM.Tests
{
    /// <summary>Logs a terminal user in on the server side of a remoting call, as ISTUserCfg.Login does.</summary>
    public class TerminalLogin : MarshalByRefObject
    {
        /// <summary>
        /// Only the name is set here. The last test expects MachineIP, read back after
        /// AddISTUserLogin, to be the loopback address of the calling client.
        /// </summary>
        public string Login(string userName)
        {
            EtyISTUserInfo user = new EtyISTUserInfo();
            user.UserBaseInfo.name = userName;
            GlobalBuffer.GetInstance().AddISTUserLogin(user);
            return user.MachineIP;
        }
    }

    public class RemotingTests
    {
        /// <summary>
        /// Lazy&lt;string&gt; in its default thread-safe mode runs StartServer once per process, on
        /// first access, and caches the URL for every later test.
        /// </summary>
        internal static readonly Lazy<string> Url = new Lazy<string>(StartServer);

        // D-COM.Config as shipped, on a free loopback port, then RemotingServer registered as ctlDCOM does.
        static string StartServer()
        {
            // Removing the config file and its backup first means LoadEx cannot pick up values
            // left by an earlier run.
            Directory.CreateDirectory(DCOMSystemBizFlag.ConfigFileDir);
            File.Delete(ConfigInfoXML.ISCPConfigFilePath);
            File.Delete(ConfigInfoXML.ISCPConfigBackupFilePath);
            string err = "";
            ConfigInfoXML.GetInstance().LoadEx(ref err);
            // The DBF and ISF directories named by the loaded configuration are created so the
            // service's file operations have somewhere to work.
            Directory.CreateDirectory(ConfigInfoXML.GetInstance().ISTDBFPath);
            Directory.CreateDirectory(ConfigInfoXML.GetInstance().XMLISFPath);

            // Binding to port 0 makes the operating system choose a free port. The listener is
            // stopped once the number is read so the remoting channel can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            RemotingConfig.RemotingPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "D-COM.Config"));
            ((XmlElement)config.SelectSingleNode("//channel[@ref='tcp']")).SetAttribute("port", RemotingConfig.RemotingPort.ToString());
            // The edited configuration goes to a temp copy, and the shipped file stays unchanged.
            string path = Path.Combine(LibraryTests.NewDir(), "D-COM.Config");
            config.Save(path);
            // The second argument is ensureSecurity, which is turned off here.
            RemotingConfiguration.Configure(path, false);
            RemotingServer.StartupRemotingServer();
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(TerminalLogin), "ITestLogin", WellKnownObjectMode.Singleton);
            return "tcp://127.0.0.1:" + RemotingConfig.RemotingPort + "/";
        }

        // Runs a terminal's calls as the given user (null: a caller that sends no ImplicationParam), with a time limit.
        static T AsTerminal<T>(string userName, Func<IRemotingService, T> calls)
        {
            // Url.Value is read before the task starts, so server start-up does not count against
            // the 60-second limit.
            string url = Url.Value;
            Task<T> task = Task.Run(() =>
            {
                // The slot is cleared first so a value from an earlier call on this pool thread
                // cannot leak into a call meant to carry none.
                CallContext.FreeNamedDataSlot("ImplicationParam");
                if (userName != null)
                    CallContext.SetData("ImplicationParam", new EtyImplicationParam { UserName = userName });
                // The calls run inside the task, on the thread whose call context was just set, so
                // the ImplicationParam accompanies them.
                return calls((IRemotingService)Activator.GetObject(typeof(IRemotingService), url + "IRemotingService"));
            });
            // The time limit turns a hung call into a failed assertion. task.Result then rethrows
            // any exception from the calls inside an AggregateException.
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "remoting call timed out");
            return task.Result;
        }

        /// <summary>
        /// Calls the TerminalLogin singleton with the same start-up and time limit as AsTerminal,
        /// but with no call context.
        /// </summary>
        static string Login(string userName)
        {
            string url = Url.Value;
            Task<string> task = Task.Run(() => ((TerminalLogin)Activator.GetObject(typeof(TerminalLogin), url + "ITestLogin")).Login(userName));
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "remoting call timed out");
            return task.Result;
        }

        [Fact]
        public void LoggedInTerminalCreatesAFileAppendsToItAndReadsItBack()
        {
            Login("ist1");
            string name = "up" + Guid.NewGuid().ToString("N") + ".txt";
            AsTerminal("ist1", service =>
            {
                string fullName, err;
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.CreateFile(name, out fullName, out err));
                // CreateFile places the file in a per-user folder, so fullName ends in the user
                // name, a backslash and the file name.
                Assert.EndsWith(@"ist1\" + name, fullName);
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.AppendFile(fullName, new byte[] { 1, 2, 3 }, out err));
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.AppendFile(fullName, new byte[] { 4, 5 }, out err));
                byte[] data;
                // The two appends leave bytes 1..5, so reading 4 bytes from offset 1 gives
                // {2,3,4,5}.
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.GetFile(fullName, 1, 4, out data));
                Assert.Equal(new byte[] { 2, 3, 4, 5 }, data);

                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_FILE_EXISTED, service.CreateFile(name, out fullName, out err));
                return 0;
            });
        }

        [Fact]
        public void TerminalReadsOnlyFilesInTheFileDirectoriesAndChangesOnlyThoseInTheUploadDirectory()
        {
            Login("ist5");
            // This file lies in a fresh temp directory, outside the directories the service works
            // in.
            string other = Path.Combine(LibraryTests.NewDir(), "a.txt");
            File.WriteAllBytes(other, new byte[] { 7 });
            string name = "up" + Guid.NewGuid().ToString("N") + ".txt";
            string uploaded = AsTerminal("ist5", service =>
            {
                string fullName, err;
                byte[] data;
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.CreateFile(name, out fullName, out err));
                // Only failure is required for each operation on the outside file, not any
                // particular error code.
                Assert.NotEqual(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.GetFile(other, 0, 1, out data));
                Assert.NotEqual(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.GetFileEx(other, 0, 1, out data));
                Assert.NotEqual(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.AppendFile(other, new byte[] { 1 }, out err));
                Assert.NotEqual(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.RemoveFile(other));
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.RemoveFile(fullName));
                return fullName;
            });
            // The outside file still holds its single byte. The user's own uploaded file is gone,
            // so RemoveFile did work inside the upload directory.
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(other));
            Assert.False(File.Exists(uploaded));
        }

        [Fact]
        public void CallerNotLoggedInIsRefused()
        {
            string path = Path.Combine(LibraryTests.NewDir(), "a.txt");
            File.WriteAllBytes(path, new byte[] { 7 });
            // "nobody" never logged in, and null sends no ImplicationParam; both must get
            // ERR_APP_UNLOGIN.
            foreach (string userName in new[] { "nobody", null })
            {
                AsTerminal(userName, service =>
                {
                    string fullName, err;
                    byte[] data;
                    int recno;
                    Assert.Equal(RSERV_ERR_TYPE.ERR_APP_UNLOGIN, service.CreateFile("x.txt", out fullName, out err));
                    Assert.Equal(RSERV_ERR_TYPE.ERR_APP_UNLOGIN, service.AppendFile(path, new byte[] { 1 }, out err));
                    Assert.Equal(RSERV_ERR_TYPE.ERR_APP_UNLOGIN, service.GetFile(path, 0, 1, out data));
                    Assert.Equal(RSERV_ERR_TYPE.ERR_APP_UNLOGIN, service.SendInst(DCOM_DB_TYPE.DCOM_DB_ZJSX, LibraryTests.SxRecord("1", "001"), out recno));
                    // RecvInst reports the refusal by returning null rather than an error code.
                    Assert.Null(service.RecvInst(DCOM_DB_TYPE.DCOM_DB_ZJSX, 0, 1));
                    return 0;
                });
            }
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(path));
        }

        [Fact]
        public void SendInstAppendsAZJSXRecordThatRecvInstReadsBack()
        {
            Login("ist2");
            // Next's upper bound is exclusive, so the serial falls in 1..99999998. The random
            // value distinguishes this record from ones left in the shared store by other runs.
            string lsNum = new Random().Next(1, 99999999).ToString();
            AsTerminal("ist2", service =>
            {
                int before = service.GetRecCount(DCOM_DB_TYPE.DCOM_DB_ZJSX);
                int recno;
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, service.SendInst(DCOM_DB_TYPE.DCOM_DB_ZJSX, LibraryTests.SxRecord(lsNum, "002"), out recno));
                // recno is zero-based: with `before` records already present, the new record lands
                // at index before, and the count grows by one.
                Assert.Equal(before, recno);
                Assert.Equal(before + 1, service.GetRecCount(DCOM_DB_TYPE.DCOM_DB_ZJSX));
                // RecvInst returns object, so its result is cast to Record[]. The one record read
                // at recno must carry the random SXSQLS.
                MISAREN.DCOM.DBFile.Record[] recs = (MISAREN.DCOM.DBFile.Record[])service.RecvInst(DCOM_DB_TYPE.DCOM_DB_ZJSX, recno, 1);
                Assert.Equal(lsNum, ((ISTSXREC)Assert.Single(recs)).SXSQLS);

                // Only the upward stores take instructions.
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_FileIO, service.SendInst(DCOM_DB_TYPE.DCOM_DB_ZJXX, LibraryTests.SxRecord(lsNum, "002"), out recno));
                return 0;
            });
        }

        [Fact]
        public void GetFileListListsTheFilesOfADayInTheBusinessDirectory()
        {
            Login("ist3");
            string dir = ConfigInfoXML.GetInstance().BizFileDir;
            Directory.CreateDirectory(dir);
            string name = "biz" + Guid.NewGuid().ToString("N");
            // Two files share a stem: a 10-byte .dbf and a 1-byte .temp.
            File.WriteAllBytes(dir + @"\" + name + ".dbf", new byte[10]);
            File.WriteAllBytes(dir + @"\" + name + ".temp", new byte[1]);
            Dictionary<string, ISCPFileInfo> files = AsTerminal("ist3", service =>
            {
                Dictionary<string, ISCPFileInfo> list;
                // The range is today to today, and both files were written just before the call.
                service.GetFileList(DCOM_FILE_TYPE.DCOM_FILE_BIZ, DateTime.Today, DateTime.Today, out list);
                return list;
            });
            // Exactly one listed name may contain the stem, and it must be the .dbf with length
            // 10, so the .temp file is left out of the listing.
            ISCPFileInfo info = Assert.Single(files.Values, f => f.FileName.Contains(name));
            Assert.EndsWith(name + ".dbf", info.FileName);
            Assert.Equal(10, info.FileLength);
        }

        [Fact]
        public void ClientAddressReachesTheCallContextThroughTheSink()
        {
            // Because GlobalBuffer lives in this process, the test can read the server's record
            // directly. The address returned by Login and the one stored under "ist4" must both be
            // the loopback client's.
            Assert.Equal("127.0.0.1", Login("ist4"));
            Assert.Equal("127.0.0.1", GlobalBuffer.GetInstance().FindISTUserLogin("ist4").MachineIP);
        }
    }
}

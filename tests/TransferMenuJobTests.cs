using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ISTUserManagement;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>
    /// The main window's file-task menu, configuration buttons and server messages, through the classes its handlers
    /// call, against the stand-in ISCP server; the forced re-login through a whole gateway (ctlDCOM) of its own.
    /// </summary>
    [Collection("StandInISCPServer")]
    public class TransferMenuJobTests : IClassFixture<GatewayFixture>, IDisposable
    {
        /// <summary>
        /// At 64 MiB the file is large enough for a cancel to arrive while its transfer is still
        /// under way.
        /// </summary>
        private const int BIG_FILE_LENGTH = 64 * 1024 * 1024;
        private readonly StandInISCPServer standIn;
        private readonly GatewayFixture gateway;

        public TransferMenuJobTests(StandInISCPServer _standIn, GatewayFixture _gateway)
        {
            standIn = _standIn;
            gateway = _gateway;
        }

        public void Dispose()
        {
            // Logging off runs when either a login is required or the link is connected.
            if (GlobalBuffer.GetInstance().HasRequireLogin || COMMSTATUS.CONNECTED == GlobalBuffer.GetInstance().CommStatus)
                IscpLoginTests.logoff();
        }

        /// <summary>
        /// A file of the stand-in's manual folder, and its task once logged in.
        /// </summary>
        private ClientFileTask manualTask(string _name, byte[] _data)
        {
            // The file is written to the server before the login, and after the login the task is
            // polled for by file name.
            Directory.CreateDirectory(Path.Combine(standIn.FilesDir, "manual"));
            File.WriteAllBytes(Path.Combine(standIn.FilesDir, "manual", _name), _data);
            Assert.True(IscpLoginTests.login(StandInISCPServer.PASSWORD));
            ClientFileTask task = null;
            IscpLoginTests.waitFor(() => (task = FileTaskManager.GetInstance().GetFileTaskByFileName(_name)) != null, "the task of " + _name);
            return task;
        }

        [Fact]
        public void ConfigurationUploadPacksTheConfigurationFilesIntoTheServersUploads()
        {
            // The program's start writes UserCfg.dat when it is missing.
            ISTUserCfg.Load();
            Assert.True(IscpLoginTests.login(StandInISCPServer.PASSWORD));
            // The 214 lines are counted before the upload, so a higher count marks this upload's
            // end; earlier uploads in the same server run are not mistaken for it.
            int finished = standIn.LinesWith("<- 214 ");

            Assert.True(FileTaskManager.GetInstance().doSendUserConfigToISCP());

            string uploaded = Path.Combine(standIn.UploadsDir, "USERCONFIG.ZIP");
            IscpLoginTests.waitFor(() => standIn.LinesWith("<- 214 ") > finished, "the upload");
            // The zip's UserCfg.dat entry must equal the config folder's file byte for byte.
            using (ZipFile zip = new ZipFile(uploaded))
            using (MemoryStream entry = new MemoryStream())
            {
                zip.GetInputStream(zip.GetEntry("UserCfg.dat")).CopyTo(entry);
                Assert.Equal(File.ReadAllBytes(Path.Combine(DCOMSystemBizFlag.ConfigFileDir, "UserCfg.dat")), entry.ToArray());
            }
        }

        [Fact]
        public void ConfigurationDownloadArrivesInTheUpdateFolderAndAsksForTheRestart()
        {
            byte[] data = new byte[5000];
            new Random().NextBytes(data);
            string serverFile = Path.Combine(standIn.FilesDir, "USERCONFIG.ZIP");
            File.WriteAllBytes(serverFile, data);
            // The local file is deleted first, so the bytes compared later can only come from this
            // download.
            string local = Path.Combine(Application.StartupPath, "OnlineUpdateFiles", "USERCONFIG.ZIP");
            File.Delete(local);
            ManualResetEvent reboot = new ManualResetEvent(false);
            CTLInterface.DownloadConfigFileOKDgt onDownloaded = delegate { reboot.Set(); };
            standIn.CtlInterface.DownloadConfigFileOKEvent += onDownloaded;
            try
            {
                Assert.True(IscpLoginTests.login(StandInISCPServer.PASSWORD));

                Assert.True(FileTaskManager.GetInstance().DownloadConfigFile());

                Assert.True(reboot.WaitOne(TimeSpan.FromSeconds(60)), "the restart asked for");
                Assert.Equal(data, File.ReadAllBytes(local));
            }
            finally
            {
                standIn.CtlInterface.DownloadConfigFileOKEvent -= onDownloaded;
                File.Delete(serverFile);
                File.Delete(local);
            }
        }

        [Fact]
        public void DownloadedConfigurationIsAppliedAtTheNextStart()
        {
            ISTUserCfg.Load();
            string live = Path.Combine(DCOMSystemBizFlag.ConfigFileDir, "UserCfg.dat");
            byte[] old = File.ReadAllBytes(live);
            byte[] data = new byte[300];
            new Random().NextBytes(data);
            // A zip holding a single UserCfg.dat entry of random bytes is placed in the folder and
            // under the name that ISTUserCfg gives.
            string zip = Path.Combine(ISTUserCfg.UserConfigFileSourceDir, ISTUserCfg.UserConfigFileName);
            try
            {
                using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zip)))
                {
                    zipStream.PutNextEntry(new ZipEntry("UserCfg.dat"));
                    zipStream.Write(data, 0, data.Length);
                }

                ISTUserCfg.UpdateConfigFile();

                // After the update, the live file holds the zip's bytes, ConfigBackup holds the
                // previous content, and a success mark sits beside the zip.
                Assert.Equal(data, File.ReadAllBytes(live));
                Assert.Equal(old, File.ReadAllBytes(Path.Combine(DCOMSystemBizFlag.ConfigFileDir, "ConfigBackup", "UserCfg.dat")));
                Assert.True(File.Exists(zip + ISTUserCfg.UpdatedSuccessSurfix));
            }
            finally
            {
                // The live file and its .bak copy get the earlier content back, and the zip and
                // its mark are removed.
                File.WriteAllBytes(live, old);
                File.WriteAllBytes(live + ".bak", old);
                File.Delete(zip);
                File.Delete(zip + ISTUserCfg.UpdatedSuccessSurfix);
            }
        }

        [Fact]
        public void ManualDownloadFileWaitsUntilStartIsChosen()
        {
            // The 8-character upper-case random part keeps file names apart between runs.
            string name = "MAN" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + ".DAT";
            byte[] data = new byte[40000];
            new Random().NextBytes(data);
            // The local copy is expected in the business-file folder, under today's date in the
            // configured short-date format.
            string local = Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, DateTime.Now.ToString(ConfigInfoXML.GetInstance().DateTimeFormatShortDate), name);

            ClientFileTask task = manualTask(name, data);
            // A manual task stays HAULTED, with no local file, until its download is asked for.
            Assert.Equal(FileTaskStatus.HAULTED, task.CFTInfo.Status);
            // The grid's group row: a group without a title of its own is shown by its name.
            Assert.Equal("DEFAULT", task.CFTInfo.GroupTitle);
            Assert.False(File.Exists(local));

            FileTaskManager.GetInstance().DownloadManualDnldTypeFile(task.CFTInfo.FileId);

            IscpLoginTests.waitFor(() => FileTaskStatus.COMPLETE == task.CFTInfo.Status, "the download of " + name);
            Assert.Equal(data, File.ReadAllBytes(local));
        }

        [Fact]
        public void CancelDuringATransferStopsItAndStartResumesIt()
        {
            string name = "CAN" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + ".DAT";
            ClientFileTask task = manualTask(name, new byte[BIG_FILE_LENGTH]);
            try
            {
                FileTaskManager.GetInstance().DownloadManualDnldTypeFile(task.CFTInfo.FileId);
                // The test waits for the first bytes, so the cancel falls inside the transfer.
                IscpLoginTests.waitFor(() => task.CFTInfo.CurrentPosition > 0, "the download under way");

                // 取消传输 of a transfer under way, as the grid's menu sends it.
                Assert.True(FileTaskManager.GetInstance().DoSendEndingTranFileDataReq((uint)task.CFTInfo.FileId, task.CFTInfo.IsDownload, DCOMSystemBizFlag.QUERYID_DCOM));

                IscpLoginTests.waitFor(() => FileTaskStatus.FAIL == task.CFTInfo.Status, "the transfer stopped");
                // The server must have seen a 204 line carrying this QueryID, and the task's
                // position must have stopped short of the file's length.
                Assert.True(standIn.ServerSaw("<- 204 ", "QueryID=" + DCOMSystemBizFlag.QUERYID_DCOM));
                Assert.True(task.CFTInfo.CurrentPosition < BIG_FILE_LENGTH);

                // Starting the same task again after FAIL must carry it on to COMPLETE.
                FileTaskManager.GetInstance().DownloadManualDnldTypeFile(task.CFTInfo.FileId);
                IscpLoginTests.waitFor(() => FileTaskStatus.COMPLETE == task.CFTInfo.Status, "the transfer resumed to its end");
            }
            finally
            {
                // Only the server-side file is removed here.
                File.Delete(Path.Combine(standIn.FilesDir, "manual", name));
            }
        }

        [Fact]
        public void ServerMessageTextReachesTheMessageList()
        {
            Assert.True(IscpLoginTests.login(StandInISCPServer.PASSWORD));
            string text = "notice " + Guid.NewGuid().ToString("N");

            // A pushed line starting with 0 must reach the message list with its text behind a
            // fixed prefix, and the link must stay connected.
            standIn.Push("0 " + text);

            IscpLoginTests.waitFor(() => { lock (standIn.Messages) return standIn.Messages.Exists(m => m.Contains("来自ISCP主站消息：" + text)); }, "the message");
            Assert.Equal(COMMSTATUS.CONNECTED, GlobalBuffer.GetInstance().CommStatus);
        }

        [Fact]
        public void ForcedReloginFromTheServerLogsTheGatewayInAgain()
        {
            Assert.True(gateway.Gateway.Login(ConfigInfoXML.GetInstance().Port, StandInISCPServer.USER, StandInISCPServer.PASSWORD));
            // Successful logins and quit lines are counted first. The relogin must add one quit
            // and at least one successful login.
            int logins = standIn.LinesWith("-> 3 LINKACKLOGIN RetCode=0");
            int quits = standIn.LinesWith("<- 1 ");
            try
            {
                standIn.Push("1 relogin");

                IscpLoginTests.waitFor(() => standIn.LinesWith("-> 3 LINKACKLOGIN RetCode=0") > logins, "the login again");
                Assert.Equal(quits + 1, standIn.LinesWith("<- 1 "));
            }
            finally
            {
                // The shared gateway is logged off in finally, even when the wait fails.
                Assert.True(gateway.Gateway.LogOff());
            }
        }

        [Fact]
        public void QuitWhileLoggedInReportsTheLinkOnlyFromTheQuittingThread()
        {
            // a gateway of its own, as the quit ends it; the link's close thread would reach the main window after it is gone
            GatewayFixture own = new GatewayFixture();
            try
            {
                Assert.True(own.Gateway.Login(ConfigInfoXML.GetInstance().Port, StandInISCPServer.USER, StandInISCPServer.PASSWORD));
                // Zero means no icon change came from another thread during the quit.
                Assert.Equal(0, own.Gateway.QuitCountingIconChangesFromOtherThreads());
            }
            finally
            {
                AppDomain.Unload(own.Domain);
            }
        }
    }
}

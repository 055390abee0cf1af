/*
 * These tests check the online update and the install steps on disk. Helpers lay out a program
 * folder with its version and upgrader config files, zip update packages into its
 * OnlineUpdateFiles folder, and copy built executables, with every DLL, into the folder they act
 * on. The update notice is checked in-process against Application.StartupPath. The upgrader and
 * the install step run as child processes, and their results are read back from files: the
 * replaced program files, the version in Config, and the .success or .fail mark beside the
 * package. Installer steps run through CustomInstaller with the current directory and the desktop
 * variable redirected, then restored.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CustomInstall;
using ICSharpCode.SharpZipLib.Zip;
using MISAREN.OnlineUpdate;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>
    /// These tests lay out program folders (one of them Application.StartupPath), start the upgrader and the install
    /// step as processes and change the current directory, so they run apart from the other tests.
    /// </summary>
    [CollectionDefinition("OnlineUpdateInstall", DisableParallelization = true)]
    public class OnlineUpdateInstallCollection
    {
    }

    [Collection("OnlineUpdateInstall")]
    public class OnlineUpdateInstallTests
    {
        /// <summary>
        /// This is the tests' output folder; the built executables and DLLs are copied from here.
        /// </summary>
        private static readonly string binDir = AppDomain.CurrentDomain.BaseDirectory;

        private static string NewFolder()
        {
            // The dash-free GUID gives each call a folder of its own. Callers delete it
            // themselves.
            string folder = Path.Combine(Path.GetTempPath(), "dcom-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static void WriteVersionInfo(string _dir, string _version, string _upgraterDir)
        {
            Directory.CreateDirectory(_dir);
            // Every folder gets the same XML shape: the version, the upgrader folder name, and one
            // version entry. That entry's explanation carries the feature item that
            // GetTargetVersionExplanation is later checked for.
            File.WriteAllText(Path.Combine(_dir, "VersionInfo.Cfg"),
                "<Info><Version value=\"" + _version + "\"/><OnlineUpgraterDir value=\"" + _upgraterDir + "\"/>"
                + "<Versions><VersionNo value=\"" + _version + "\"><Explanations><Featrue value=\"新功能\"><Item value=\"批量下载\"/></Featrue>"
                + "<MatchingVersion value=\"匹配终端版本号\"><Item value=\"3\"/></MatchingVersion></Explanations></VersionNo></Versions></Info>");
        }

        /// <summary>
        /// A program folder as the update expects it: Config\VersionInfo.Cfg, OnlineUpgrater\OnlineUpgrate.Cfg and
        /// OnlineUpgrater\VersionInfo.Cfg, and OnlineUpdateFiles for the packages.
        /// </summary>
        private static void LayOutProgramFolder(string _programDir, string _version, string _packagePattern)
        {
            // The program's own version goes in Config, while the upgrader folder gets a fixed
            // version of its own.
            WriteVersionInfo(Path.Combine(_programDir, "Config"), _version, "OnlineUpgrater");
            WriteVersionInfo(Path.Combine(_programDir, "OnlineUpgrater"), "20200101", "OnlineUpgrater");
            // OnlineUpgrate.Cfg points at this folder's OnlineUpdateFiles and names this folder as
            // the target, so an upgrader started here works only on this layout. _packagePattern
            // gives the file-name form that packages follow.
            File.WriteAllText(Path.Combine(_programDir, "OnlineUpgrater", "OnlineUpgrate.Cfg"),
                "<OnlineUpgrate><UpdateFilesPos value=\"" + Path.Combine(_programDir, "OnlineUpdateFiles") + "\"/>"
                + "<OnlineUpgrateFileName value=\"OnlineUpgrade.20000101.zip\"/><TargetUpgrateFileName value=\"" + _packagePattern + "\"/>"
                + "<TargetDir value=\"" + _programDir + "\"/><TargetCfgFileRelativePos value=\"Config\"/>"
                + "<TargetCfgFileName value=\"VersionInfo.Cfg\"/></OnlineUpgrate>");
            Directory.CreateDirectory(Path.Combine(_programDir, "OnlineUpdateFiles"));
        }

        /// <summary>
        /// Zips a package whose Config\VersionInfo.Cfg carries _version, plus the given files, into OnlineUpdateFiles.
        /// </summary>
        private static string PutPackage(string _programDir, string _fileName, string _version, params string[] _filesAndContents)
        {
            string source = NewFolder();
            WriteVersionInfo(Path.Combine(source, "Config"), _version, "OnlineUpgrater");
            // The arguments are taken in pairs, relative path then content, so the count is
            // expected to be even.
            for (int i = 0; i < _filesAndContents.Length; i += 2)
            {
                // Parent folders are created first, so nested paths such as Help/manual.chm can be
                // written.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(source, _filesAndContents[i])));
                File.WriteAllText(Path.Combine(source, _filesAndContents[i]), _filesAndContents[i + 1]);
            }
            string package = Path.Combine(_programDir, "OnlineUpdateFiles", _fileName);
            // The source folder is zipped recursively, so entries keep their relative paths,
            // Config/VersionInfo.Cfg included. The staging folder is then removed.
            new FastZip().CreateZip(package, source, true, null);
            Directory.Delete(source, true);
            return package;
        }

        private static void Run(string _exe, string _arguments, string _workingDir)
        {
            ProcessStartInfo start = new ProcessStartInfo(_exe, _arguments);
            start.WorkingDirectory = _workingDir;
            start.UseShellExecute = false;
            using (Process process = Process.Start(start))
            {
                // A process still running after 60 seconds is killed, and the test fails instead
                // of hanging.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    Assert.Fail(_exe + " did not finish within 60 s");
                }
            }
        }

        /// <summary>
        /// Copies an exe built beside the tests, with the assemblies it loads, into _dir.
        /// </summary>
        private static string CopyExe(string _exeName, string _dir)
        {
            Directory.CreateDirectory(_dir);
            // Every DLL of the test output is copied, overwriting earlier copies, so the exe finds
            // the assemblies it loads beside it.
            foreach (string file in Directory.GetFiles(binDir, "*.dll"))
                File.Copy(file, Path.Combine(_dir, Path.GetFileName(file)), true);
            File.Copy(Path.Combine(binDir, _exeName), Path.Combine(_dir, _exeName), true);
            return Path.Combine(_dir, _exeName);
        }

        /// <summary>
        /// Inits OnlineUpdate on a package set in Application.StartupPath and reports whether the notice came
        /// within two timer rounds.
        /// </summary>
        private static bool IsAnnounced(IOnlineUpdate _onlineUpdate, string _packageDate, out string _fileName)
        {
            string startup = Application.StartupPath;
            // The current version is set between the two package versions the tests use, so
            // announcing or not depends only on _packageDate.
            LayOutProgramFolder(startup, "20240101", "OnlineUpdateTest.20000101.zip");
            PutPackage(startup, "OnlineUpdateTest." + _packageDate + ".zip", _packageDate);
            string announced = null;
            ManualResetEvent noticed = new ManualResetEvent(false);
            // The handler records the file name and wakes the waiting test. It returns 0 and
            // ignores the force flag.
            _onlineUpdate.AvailableVersionEvent += delegate (string _file, bool _force) { announced = _file; noticed.Set(); return 0; };
            _onlineUpdate.Init();
            // The result is false when no notice arrived within 8 seconds; _fileName then stays
            // null.
            bool result = noticed.WaitOne(8000);
            _fileName = announced;
            return result;
        }

        private static void RemoveStartupLayout()
        {
            string startup = Application.StartupPath;
            // This removes only what IsAnnounced laid out. The Config and OnlineUpdateFiles
            // folders stay, along with any packages not named OnlineUpdateTest.
            Directory.Delete(Path.Combine(startup, "OnlineUpgrater"), true);
            File.Delete(Path.Combine(startup, "Config", "VersionInfo.Cfg"));
            foreach (string package in Directory.GetFiles(Path.Combine(startup, "OnlineUpdateFiles"), "OnlineUpdateTest.*"))
                File.Delete(package);
        }

        [Fact]
        public void NewerPackageIsAnnouncedAndItsVersionShown()
        {
            IOnlineUpdate onlineUpdate = ManageOnlineUpdating.GetIOnlineUpdate();
            try
            {
                string announced;
                Assert.True(IsAnnounced(onlineUpdate, "20240301", out announced));
                Assert.Equal("OnlineUpdateTest.20240301.zip", Path.GetFileName(announced));
                // Once the notice has come, reading the config must succeed. The current version
                // then comes from Config, and the last version and its explanation come from the
                // newer package.
                Assert.Equal(0, onlineUpdate.ExecuteReadCfg());
                Assert.Equal("20240101", onlineUpdate.GetCurrentVersion());
                Assert.Equal("20240301", onlineUpdate.GetLastVersion());
                Assert.Contains("批量下载", onlineUpdate.GetTargetVersionExplanation());
            }
            finally
            {
                RemoveStartupLayout();
            }
        }

        [Fact]
        public void OlderPackageIsNotAnnounced()
        {
            try
            {
                string announced;
                Assert.False(IsAnnounced(ManageOnlineUpdating.GetIOnlineUpdate(), "20231201", out announced));
            }
            finally
            {
                RemoveStartupLayout();
            }
        }

        [Fact]
        public void UpgraderReplacesProgramFilesFromThePackage()
        {
            string programDir = NewFolder();
            LayOutProgramFolder(programDir, "20240101", "DCOM.20000101.zip");
            File.WriteAllText(Path.Combine(programDir, "Business.dll"), "old");
            // The package name ends in .force and the upgrader is started with -f. Afterwards
            // Business.dll must hold "new", Config must carry the package's version, and a
            // .success mark must sit beside the package name.
            string package = PutPackage(programDir, "DCOM.20240301.zip.force", "20240301", "Business.dll", "new");

            Run(CopyExe("OnlineUpgrade.exe", programDir), "-f", programDir);

            Assert.Equal("new", File.ReadAllText(Path.Combine(programDir, "Business.dll")));
            Assert.Contains("\"20240301\"", File.ReadAllText(Path.Combine(programDir, "Config", "VersionInfo.Cfg")));
            Assert.True(File.Exists(package + ".success"));
            Directory.Delete(programDir, true);
        }

        [Fact]
        public void UpgraderRestoresProgramFilesWhenThePackageFails()
        {
            string programDir = NewFolder();
            LayOutProgramFolder(programDir, "20240101", "DCOM.20000101.zip");
            File.WriteAllText(Path.Combine(programDir, "Business.dll"), "old");
            // "Help" is a file in the program folder, so the package's Help\ folder cannot be made.
            File.WriteAllText(Path.Combine(programDir, "Help"), "file");
            string package = PutPackage(programDir, "DCOM.20240301.zip", "20240301", "Business.dll", "new", "Help/manual.chm", "chm");

            // The upgrader is started without arguments. The failed Help folder must leave the old
            // Business.dll and the old version in place and mark the package .fail.
            Run(CopyExe("OnlineUpgrade.exe", programDir), "", programDir);

            Assert.Equal("old", File.ReadAllText(Path.Combine(programDir, "Business.dll")));
            Assert.Contains("\"20240101\"", File.ReadAllText(Path.Combine(programDir, "Config", "VersionInfo.Cfg")));
            Assert.True(File.Exists(package + ".fail"));
            Directory.Delete(programDir, true);
        }

        [Fact]
        public void UpgraderMarksAPackageThatFailsToUnzip()
        {
            string programDir = NewFolder();
            LayOutProgramFolder(programDir, "20240101", "DCOM.20000101.zip");
            string package = Path.Combine(programDir, "OnlineUpdateFiles", "DCOM.20240301.zip.force");
            // The text starts like a zip but is not one, so unzipping fails and only the .fail
            // mark is checked.
            File.WriteAllText(package, "PK broken");

            Run(CopyExe("OnlineUpgrade.exe", programDir), "-f", programDir);

            Assert.True(File.Exists(package + ".fail"));
            Directory.Delete(programDir, true);
        }

        [Fact]
        public void DoInstallUnpacksTheNet40FilesIntoTheInstallFolder()
        {
            string installDir = NewFolder();
            string packageSource = NewFolder();
            File.WriteAllText(Path.Combine(packageSource, "MISAREN.DCOM.Common.dll"), "dll");
            // The zip lies at the install folder's root. The exe runs from a DCOMDoInstall
            // subfolder, with the install folder as its working directory.
            new FastZip().CreateZip(Path.Combine(installDir, "NF40For64Bit.zip"), packageSource, true, null);
            Directory.Delete(packageSource, true);
            Directory.CreateDirectory(Path.Combine(installDir, "OnlineUpgrater"));
            // After the run, the 40 config has become OnlineUpgrate.cfg and the 20 config is gone.
            File.WriteAllText(Path.Combine(installDir, "OnlineUpgrater", "OnlineUpgrate40.cfg"), "40");
            File.WriteAllText(Path.Combine(installDir, "OnlineUpgrater", "OnlineUpgrate20.cfg"), "20");
            File.WriteAllText(Path.Combine(installDir, "uninst.exe"), "uninst");
            // setup.tmp must be removed while uninst.exe stays, and no _unziptmp staging folder
            // may remain.
            File.WriteAllText(Path.Combine(installDir, "setup.tmp"), "left by setup");

            Run(CopyExe("DCOMDoInstall.exe", Path.Combine(installDir, "DCOMDoInstall")), "", installDir);

            Assert.Equal("dll", File.ReadAllText(Path.Combine(installDir, "MISAREN.DCOM.Common.dll")));
            Assert.Equal("40", File.ReadAllText(Path.Combine(installDir, "OnlineUpgrater", "OnlineUpgrate.cfg")));
            Assert.False(File.Exists(Path.Combine(installDir, "OnlineUpgrater", "OnlineUpgrate20.cfg")));
            Assert.False(File.Exists(Path.Combine(installDir, "setup.tmp")));
            Assert.True(File.Exists(Path.Combine(installDir, "uninst.exe")));
            Assert.False(Directory.Exists(Path.Combine(installDir, "_unziptmp")));
            // InstallLog.txt is read from the exe's own folder, not from the install folder.
            Assert.Contains("安装成功结束", File.ReadAllText(Path.Combine(installDir, "DCOMDoInstall", "InstallLog.txt")));
            Directory.Delete(installDir, true);
        }

        /// <summary>
        /// Runs installer steps the way setup does, with targetDir as parameter and current directory (or
        /// _currentDir), and the desktop in targetDir\Desktop.
        /// </summary>
        private static void RunInstaller(string _targetDir, Action<CustomInstaller> _steps, string _currentDir = null)
        {
            string desktop = Path.Combine(_targetDir, "Desktop");
            Directory.CreateDirectory(desktop);
            // Both the current directory and the desktop variable are saved and then restored in
            // finally, so later tests see them unchanged even when a step throws.
            string savedDir = Environment.CurrentDirectory;
            string savedDesktop = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
            // Pointing XDG_DESKTOP_DIR at targetDir\Desktop keeps the desktop shortcut inside the
            // test folder.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            // When _currentDir is null, the target folder is also the current directory.
            Environment.CurrentDirectory = _currentDir ?? _targetDir;
            try
            {
                CustomInstaller installer = new CustomInstaller();
                // Mono's InstallContext keeps a leading '/' in the parameter name, so the name is given without it.
                installer.Context = new InstallContext(null, new[] { "targetDir=" + _targetDir });
                _steps(installer);
            }
            finally
            {
                Environment.CurrentDirectory = savedDir;
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", savedDesktop);
            }
        }

        /// <summary>
        /// LayOutSetupFiles writes each path here with .tmp added, and the Commit test checks it
        /// without .tmp. The content of each file is its own relative path.
        /// </summary>
        private static readonly string[] systemFiles = { "Config/AuthList.dat", "Config/ISTStepCfg.cfg", "Config/VersionInfo.cfg",
            "Help/D-COM网关用户手册.chm", "OnlineUpdateFiles/common.xsd", "OnlineUpdateFiles/MsgHdr.xsd", "OnlineUpgrater/OnlineUpgrate.cfg",
            "OnlineUpgrater/VersionInfo.cfg", "D-COM.config" };

        /// <summary>
        /// What setup leaves in targetDir for Commit: the system files as *.tmp, WanMWrapper.64, mt.exe and the manifest.
        /// </summary>
        private static void LayOutSetupFiles(string _targetDir)
        {
            foreach (string file in systemFiles)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_targetDir, file)));
                // Using the path as content lets the test tell each renamed file from the others.
                File.WriteAllText(Path.Combine(_targetDir, file + ".tmp"), file);
            }
            File.WriteAllText(Path.Combine(_targetDir, "WanMWrapper.64"), "wrapper");
            // The manifest tool the setup leaves beside the program; here a script that does nothing.
            File.WriteAllText(Path.Combine(_targetDir, "mt.exe"), "#!/bin/sh\nexit 0\n");
            File.WriteAllText(Path.Combine(_targetDir, "D-COM网关.manifest"), "<assembly/>");
            // chmod runs through Run, so the script is executable before any installer step
            // starts.
            Run("chmod", "+x mt.exe", _targetDir);
        }

        [Fact]
        public void CommitRenamesTheTmpFilesAndWritesTheShortcuts()
        {
            string targetDir = NewFolder();
            LayOutSetupFiles(targetDir);
            RunInstaller(targetDir, delegate (CustomInstaller _installer)
            {
                Hashtable state = new Hashtable();
                // Install and then Commit share one state table.
                _installer.Install(state);
                _installer.Commit(state);
            });

            foreach (string file in systemFiles)
            {
                Assert.Equal(file, File.ReadAllText(Path.Combine(targetDir, file)));
                Assert.False(File.Exists(Path.Combine(targetDir, file + ".tmp")));
            }
            // WanMWrapper.64 must end up as WanMWrapper.dll, and mt.exe and the manifest must be
            // gone.
            Assert.True(File.Exists(Path.Combine(targetDir, "WanMWrapper.dll")));
            Assert.False(File.Exists(Path.Combine(targetDir, "mt.exe")));
            Assert.False(File.Exists(Path.Combine(targetDir, "D-COM网关.manifest")));
            string program = Path.Combine(targetDir, "D-COM网关.exe");
            Assert.Contains(program, File.ReadAllText(Path.Combine(targetDir, "Desktop", "D-COM网关.lnk")));
            // Mono has no Programs folder (an empty path), so the start-menu link lands under the current directory.
            Assert.Contains(program, File.ReadAllText(Path.Combine(targetDir, "MISAREN", "D-COM通信网关系统", "D-COM网关.lnk")));
            Directory.Delete(targetDir, true);
        }

        [Fact]
        public void UninstallRemovesTheShortcutsAndUpdateMarks()
        {
            string targetDir = NewFolder();
            string startMenu = Path.Combine(targetDir, "MISAREN", "D-COM通信网关系统");
            Directory.CreateDirectory(startMenu);
            Directory.CreateDirectory(Path.Combine(targetDir, "Desktop"));
            Directory.CreateDirectory(Path.Combine(targetDir, "OnlineUpdateFiles"));
            // Uninstall must delete every one of these: both shortcuts, the .success mark and
            // WanMWrapper.dll.
            string[] removed = { Path.Combine(targetDir, "Desktop", "D-COM网关.lnk"), Path.Combine(startMenu, "D-COM网关.lnk"),
                Path.Combine(targetDir, "OnlineUpdateFiles", "DCOM.20240301.zip.success"), Path.Combine(targetDir, "WanMWrapper.dll") };
            foreach (string file in removed)
                File.WriteAllText(file, "x");
            // The package itself, which has no mark, must survive the uninstall.
            File.WriteAllText(Path.Combine(targetDir, "OnlineUpdateFiles", "DCOM.20240301.zip"), "package");

            RunInstaller(targetDir, delegate (CustomInstaller _installer) { _installer.Uninstall(new Hashtable()); });

            foreach (string file in removed)
                Assert.False(File.Exists(file));
            // The emptied start-menu folder tree is removed as well.
            Assert.False(Directory.Exists(Path.Combine(targetDir, "MISAREN")));
            Assert.True(File.Exists(Path.Combine(targetDir, "OnlineUpdateFiles", "DCOM.20240301.zip")));
            Directory.Delete(targetDir, true);
        }

        [Fact]
        public void UninstallFromTheSetupFolderRemovesWhatCommitWrote()
        {
            string targetDir = NewFolder();
            string setupDir = NewFolder();
            LayOutSetupFiles(targetDir);
            string mark = Path.Combine(targetDir, "OnlineUpdateFiles", "DCOM.20240301.zip.success");
            File.WriteAllText(mark, "x");
            // The current directory is the separate setupDir, so the start-menu link is written
            // and then removed under it rather than under targetDir.
            RunInstaller(targetDir, delegate (CustomInstaller _installer)
            {
                Hashtable state = new Hashtable();
                _installer.Install(state);
                _installer.Commit(state);
                _installer.Uninstall(state);
            }, setupDir);

            Assert.False(Directory.Exists(Path.Combine(setupDir, "MISAREN")));
            Assert.False(File.Exists(mark));
            // Neither Install.log nor WanMWrapper.dll may remain in the target folder after the
            // uninstall.
            Assert.False(File.Exists(Path.Combine(targetDir, "Install.log")));
            Assert.False(File.Exists(Path.Combine(targetDir, "WanMWrapper.dll")));
            Directory.Delete(targetDir, true);
            Directory.Delete(setupDir, true);
        }
    }
}

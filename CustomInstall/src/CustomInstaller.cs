using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;
using MISAREN.DCOM.Configuration;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using IWshRuntimeLibrary;

namespace CustomInstall
{
    [RunInstaller(true)]
    public class CustomInstaller : Installer
    {
        private System.ComponentModel.IContainer components;

        public CustomInstaller()
        {
            InitializeComponent();
        }
        private const bool spt64Sys = true;

        #region InstallProgram override
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            BackUpSystemFile();
            base.Install(stateSaver);
        }
        /// <summary>
        /// 备份系统文件
        /// </summary>
        private void BackUpSystemFile()
        {
            StreamWriter sw = new StreamWriter("Install.log");
            try
            {
                string _targetDir = Context.Parameters["targetDir"];
                if (File.Exists(_targetDir + "\\Config\\VersionInfo.cfg"))
                {
                    //卸载以前版本可以会出现的问题，管理程序会替换该配置文件。
                    File.Move(_targetDir + "\\Config\\VersionInfo.cfg",
                        _targetDir + "\\Config\\VersionInfo.cfg." + DateTime.Now.ToString("yyyyMMddHHmmss"));
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("备份文件失败，原因:" + err.Message + "，位置：" + err.StackTrace + "(" + err.GetType().ToString() + "类型)");
                sw.Write("备份文件失败，原因:" + err.Message + "，位置：" + err.StackTrace + "(" + err.GetType().ToString() + "类型)");
            }
            finally
            {
                sw.Close();
            }
        }
        #endregion

        #region CommitProgram override
        /// <summary>
        /// 设置Program权限。
        /// </summary>
        private void SetProgramPermission()
        {
            //设置程序执行权限。
            string _targetDir = Context.Parameters["targetDir"];
            string _currDir = Environment.CurrentDirectory;
            //重设程序执行目录。
            Environment.CurrentDirectory = _targetDir;
            StreamWriter sw = new StreamWriter("Install.log");
            try
            {
                Process mtProcess = new Process();
                mtProcess.StartInfo.FileName = "mt.exe";
                mtProcess.StartInfo.Arguments = "-manifest D-COM网关.manifest -outputresource:D-COM网关.exe;#1";
                mtProcess.StartInfo.WorkingDirectory = _targetDir;
                mtProcess.StartInfo.UseShellExecute = false;
                mtProcess.StartInfo.RedirectStandardError = true;
                mtProcess.StartInfo.RedirectStandardOutput = true;
                mtProcess.Start();
                mtProcess.WaitForExit();
                sw.Write(mtProcess.StandardError.ReadToEnd());
                sw.Write(mtProcess.StandardOutput.ReadToEnd());
                File.Delete("D-COM网关.manifest");
                File.Delete("mt.exe");

                Environment.CurrentDirectory = _currDir;
            }
            catch (Exception err)
            {
                MessageBox.Show("设置目标程序执行权限，原因:" + err.Message + "，位置:" + err.StackTrace + "(" + err.GetType().ToString() + "类型异常)");
                sw.Write("设置目标程序执行权限，原因:" + err.Message + "，位置:" + err.StackTrace + "(" + err.GetType().ToString() + "类型异常)");
            }
            finally
            {
                sw.Close();
            }
        }
        /// <summary>
        /// 创建快捷方式
        /// </summary>
        private void CreateShortcut()
        {
            string _targetDir = Context.Parameters["targetDir"];
            WshShellClass _shell = new WshShellClass();
            IWshShortcut _appShortCut = _shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\D-COM网关.lnk") as IWshShortcut;
            _appShortCut.TargetPath = Path.Combine(_targetDir, "D-COM网关.exe");
            _appShortCut.WindowStyle = 1;
            _appShortCut.WorkingDirectory = _targetDir;
            _appShortCut.IconLocation = ",0";
            _appShortCut.Save();

            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MISAREN", "D-COM通信网关系统")))
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MISAREN", "D-COM通信网关系统"));
            }
            IWshShortcut _appShortCut1 = _shell.CreateShortcut(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MISAREN", "D-COM通信网关系统", "D-COM网关.lnk")) as IWshShortcut;
            _appShortCut1.TargetPath = Path.Combine(_targetDir, "D-COM网关.exe");
            _appShortCut1.WindowStyle = 1;
            _appShortCut1.WorkingDirectory = _targetDir;
            _appShortCut1.IconLocation = ",0";
            _appShortCut1.Save();
            
            //删除就版本可能出现的快捷方式。
            try
            {
                File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "D-COM", "D-COM.lnk"));
                File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "D-COM", "D-COM网关.lnk"));
                Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "D-COM"));
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// 定义系统文件名。
        /// </summary>
        private void RenameNonAssemblyFile(string _sourceFile, string _targetFile)
        {
            if (File.Exists(_targetFile))
            {
                File.Delete(_targetFile);
            }
            File.Move(_sourceFile, _targetFile);
        }
        #endregion

        #region CommitProgram override
        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
            SetProgramPermission();
            CreateShortcut();
            CreateSystemFile();
        }
        private void CreateSystemFile() 
        {  
           // 修改系统运行过程中用到的一些非程序集文件名。
            string _targetDir = Context.Parameters["targetDir"];
            try
            {
                RenameNonAssemblyFile(_targetDir + "\\Config\\AuthList.dat.tmp", _targetDir + "\\Config\\AuthList.dat");
                RenameNonAssemblyFile(_targetDir + "\\Config\\ISTStepCfg.cfg.tmp", _targetDir + "\\Config\\ISTStepCfg.cfg");
                RenameNonAssemblyFile(_targetDir + "\\Config\\VersionInfo.cfg.tmp", _targetDir + "\\Config\\VersionInfo.cfg");
                RenameNonAssemblyFile(_targetDir + "\\Help\\D-COM网关用户手册.chm.tmp", _targetDir + "\\Help\\D-COM网关用户手册.chm");
                RenameNonAssemblyFile(_targetDir + "\\OnlineUpdateFiles\\common.xsd.tmp", _targetDir + "\\OnlineUpdateFiles\\common.xsd");
                RenameNonAssemblyFile(_targetDir + "\\OnlineUpdateFiles\\MsgHdr.xsd.tmp", _targetDir + "\\OnlineUpdateFiles\\MsgHdr.xsd");
                RenameNonAssemblyFile(_targetDir + "\\OnlineUpgrater\\OnlineUpgrate.cfg.tmp", _targetDir + "\\OnlineUpgrater\\OnlineUpgrate.cfg");
                RenameNonAssemblyFile(_targetDir + "\\OnlineUpgrater\\VersionInfo.cfg.tmp", _targetDir + "\\OnlineUpgrater\\VersionInfo.cfg");
                RenameNonAssemblyFile(_targetDir + "\\D-COM.config.tmp", _targetDir + "\\D-COM.config");
            }
            catch (Exception err)
            {
                MessageBox.Show("更新非程序集文件失败，原因：" + err.Message + "，位置:" + err.StackTrace + "，类型：" + err.GetType().ToString());
                throw err;
            }

            //实现WAN-M协议。
            try
            {
                if (File.Exists(_targetDir + "\\WanMWrapper.dll"))
                {
                    File.Delete(_targetDir + "\\WanMWrapper.dll");
                }
                File.Move(_targetDir + "\\WanMWrapper.64", _targetDir + "\\WanMWrapper.dll");
                FileStream fs = new FileStream(_targetDir + "\\WanMWrapper.dll", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Seek(0x0, SeekOrigin.Begin);
                writer.Write((byte)0x4D);
                writer.Flush();
                fs.Flush();
                writer.Close();
                fs.Close();
            }
            catch (Exception err)
            {
                MessageBox.Show("安装程序集" + _targetDir + "\\WanMWrapper.dll时，重置程序集失败，原因：" + err.Message + "，位置:" + err.StackTrace + "，类型：" + err.GetType().ToString());
                throw err;
            }
        }
        #endregion

        #region Uninstall override
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
            string _targetDir = Context.Parameters["targetDir"];
            string _currDir = Environment.CurrentDirectory;
            ConfigInfoXML cxml = ConfigInfoXML.GetInstance();

            try
            {
                //删除快捷方式
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\D-COM.lnk");
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\D-COM网关.lnk");
                File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MISAREN", "D-COM通信网关系统", "D-COM.lnk"));
                File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MISAREN", "D-COM通信网关系统", "D-COM网关.lnk"));
                Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MISAREN", "D-COM通信网关系统"));
                try
                {
                    Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MISAREN"));
                }
                catch (Exception)
                { 
                }

                //重设程序执行目录。
                Environment.CurrentDirectory = _targetDir;
                string[] _files = Directory.GetFiles("OnlineUpdateFiles");
                foreach (string _file in _files)
                {
                    string _extension = Path.GetExtension(_file);
                    if (".success".ToLower() == _extension.ToLower())
                    {
                        File.Delete(_file);
                    }
                }

                //删除系统日志与WAN.M加密文件。
                File.Delete("Install.log");
                if (File.Exists(_targetDir + "\\WanMWrapper.dll"))
                {
                    File.Delete(_targetDir + "\\WanMWrapper.dll");
                }
            }
            catch (Exception)
            {
            }
            Environment.CurrentDirectory = _currDir;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent generated by designer/do not edit/

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}

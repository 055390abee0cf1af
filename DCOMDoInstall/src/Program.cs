/*
 * Performs a post-install step beside the folder the program runs from, writing every message to
 * both the console and a log file. Main opens the log, cleans the parent folder and picks a
 * package by the runtime's major version. It unzips that package into a temporary folder, moves
 * the files up into the parent, and swaps in the matching upgrade config. On major version 4 it
 * then runs the bundled runtime installer. The helper methods write through the shared LogWriter,
 * so Main must open the log before it calls any of them.
 */
using MISAREN.Zip;
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace DCOMDoInstall
{
    /// <summary>
    /// Runs the whole job from static methods that share one log writer.
    /// </summary>
    class Program
    {
        /// <summary>
        /// 日志文件[包括FileStream和Writer]
        /// </summary>
        private static StreamWriter LogWriter = null;
        /// <summary>
        /// LogWriter wraps this stream and is closed together with it at the end of Main or in its
        /// catch block.
        /// </summary>
        private static FileStream LogFile = null;

        /// <summary>
        /// 解压缩文件到指定目录
        /// </summary>
        /// <param name="_zipFileName">zip压缩文件名</param>
        /// <param name="_targetDir">压缩目标路径</param>
        private static void UnzipFileToTargetDir(string _zipFileName, string _targetDir)
        {
            // Any existing target folder is deleted first, so the unzip always starts from an
            // empty directory.
            IZip zip = new ZipLib();
            Console.WriteLine("正在解压缩" + _zipFileName + "文件到" + _targetDir + "目录.");
            LogWriter.WriteLine("正在解压缩" + _zipFileName + "文件到" + _targetDir + "目录.");
            if (Directory.Exists(_targetDir))
                Directory.Delete(_targetDir, true);
            zip.Unzip(_zipFileName, _targetDir);
        }

        /// <summary>
        /// 检测并输出版本信息
        /// </summary>
        private static void DetectVersionInfo()
        {
            Console.WriteLine(".Net Framework 版本号:" + Environment.Version.ToString());
            LogWriter.WriteLine(".Net Framework 版本号:" + Environment.Version.ToString());

            Console.WriteLine(".Net Framework 主版本号:" + Environment.Version.Major.ToString());
            LogWriter.WriteLine(".Net Framework 主版本号:" + Environment.Version.Major.ToString());
            
            // IntPtr.Size reports the bitness of the running process: 8 bytes for a 64-bit process
            // and 4 for a 32-bit one.
            if (8 == IntPtr.Size)
            {
                Console.WriteLine("64位操作系统版本号: " + Environment.OSVersion.ToString());
                LogWriter.WriteLine("64位操作系统版本号: " + Environment.OSVersion.ToString());
            }
            else
            {
                Console.WriteLine("32位操作系统版本号: " + Environment.OSVersion.ToString());
                LogWriter.WriteLine("32位操作系统版本号: " + Environment.OSVersion.ToString());
            }
        }

        /// <summary>
        /// 将源目录下的文件移动到目标目录
        /// </summary>
        private static void MoveSourceDirToTargetDir(string _sourceDir, string _targetDir)
        {
            DirectoryInfo source = new DirectoryInfo(_sourceDir);
            // GetFiles lists only top-level files, so subfolders in the source stay behind.
            // File.Move throws if the target already holds a file of the same name.
            FileInfo[] fileinfos = source.GetFiles();
            foreach (FileInfo fileinfo in fileinfos)
            {
                File.Move(fileinfo.FullName, Path.Combine(_targetDir, fileinfo.Name));
                Console.WriteLine("移动" + fileinfo.FullName + "文件到" + _targetDir + "目录");
                LogWriter.WriteLine("移动" + fileinfo.FullName + "文件到" + _targetDir + "目录");
            }
        }

        /// <summary>
        /// 通过mt方式赋予目标程序执行权限
        /// </summary>
        /// <param name="_workDir">目标程序所在目录</param>
        private static void SetProgramPermission(string _workDir)
        {
            // The current directory is switched so that the relative tool and file names resolve
            // inside _workDir.
            string savecurdir = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = _workDir;

            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "mt.exe";
                // Embeds the manifest file into the executable as resource #1. The manifest and
                // the tool are deleted once the tool has exited.
                proc.StartInfo.Arguments = "-manifest D-COM.manifest -outputresource:D-COM.exe;#1";
                proc.StartInfo.WorkingDirectory = _workDir;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.Start();
                proc.WaitForExit();

                File.Delete(@"D-COM.manifest");
                File.Delete(@"mt.exe");

                System.Environment.CurrentDirectory = savecurdir;
            }
            catch (Exception ex)
            {
                Console.WriteLine("设置目标程序执行权限失败，原因:" + ex.Message + @"，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                LogWriter.WriteLine("设置目标程序执行权限失败，原因:" + ex.Message + @"，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
        }

        static void Main(string[] args)
        {
            try
            {
                //保存安装路径
                string proInstDir = Application.StartupPath;

                // FileMode.Create truncates any log left by an earlier run.
                LogFile = new FileStream(Path.Combine(proInstDir, "InstallLog.txt"), FileMode.Create, FileAccess.Write);
                LogWriter = new StreamWriter(LogFile);
                Console.WriteLine("程序路径:" + proInstDir);
                LogWriter.WriteLine("程序路径:" + proInstDir);
                // Cuts the path back to the parent of the DCOMDoInstall folder. For example,
                // "C:\App\DCOMDoInstall" gives LastIndexOf 7, so Substring(0, 6) yields "C:\App".
                // If the name is absent, the length becomes -2, Substring throws, and the outer
                // catch reports the error.
                proInstDir = proInstDir.Substring(0, proInstDir.LastIndexOf(@"DCOMDoInstall") - 1);

                DetectVersionInfo();

                Console.WriteLine("清理安装路径:" + proInstDir);
                LogWriter.WriteLine("清理安装路径:" + proInstDir);
                //清理程序包之外的文件
                DirectoryInfo parentdirinfo = new DirectoryInfo(proInstDir);
                FileInfo[] fileinfos = parentdirinfo.GetFiles();
                foreach (FileInfo fileinfo in fileinfos)
                {
                    // Keeps both packages, the uninstaller, the runtime installer, files with no
                    // extension and .url shortcuts. Every other top-level file in the parent
                    // folder is deleted, while subfolders are not touched.
                    if (0 == string.Compare(fileinfo.Name, "NF35For64Bit.zip", true) ||
                        0 == string.Compare(fileinfo.Name, "NF40For64Bit.zip", true) ||
                        0 == string.Compare(fileinfo.Name, "uninst.exe", true) ||
                        0 == string.Compare(fileinfo.Name, "vcredist_x64_vc2013.exe", true) ||
                        string.IsNullOrEmpty(fileinfo.Extension) || 0 == string.Compare(fileinfo.Extension, ".url", true) ||
                        !File.Exists(fileinfo.FullName))
                        continue;

                    File.Delete(fileinfo.FullName);
                }
                if (Directory.Exists(Path.Combine(proInstDir, "_unziptmp")))
                {
                    Directory.Delete(Path.Combine(proInstDir, "_unziptmp"), true);
                }
                // The old config has to be removed here because the File.Move calls below throw
                // when the destination already exists.
                if (File.Exists(Path.Combine(proInstDir, "OnlineUpgrater", "OnlineUpgrate.cfg")))
                {
                    File.Delete(Path.Combine(proInstDir, "OnlineUpgrater", "OnlineUpgrate.cfg"));
                }                

                bool _needmoveFile = false;
                // Environment.Version is the runtime version. Major 2 selects the 3.5 package,
                // which is accepted only in a 64-bit process, and major 4 selects the 4.0 package.
                if (2 == Environment.Version.Major)
                {
                    _needmoveFile = true;
                    if (8 == IntPtr.Size)
                    {
                        UnzipFileToTargetDir(proInstDir + @"\NF35For64Bit.zip", proInstDir + @"\_unziptmp");
                        LogWriter.WriteLine(proInstDir + @"\NF35For64Bit.zip解压完成");

                        File.Move(proInstDir + @"\OnlineUpgrater\OnlineUpgrate20.cfg",
                                  proInstDir + @"\OnlineUpgrater\OnlineUpgrate.cfg");
                        File.Delete(proInstDir + @"\OnlineUpgrater\OnlineUpgrate20.cfg");
                        File.Delete(proInstDir + @"\OnlineUpgrater\OnlineUpgrate40.cfg");
                    }
                    else
                    {
                        LogWriter.WriteLine("D-COM网关程序不支持32位版本操作系统，安装程序退出");
                        // Closing the writer also closes LogFile, so this early return leaves no
                        // open handle.
                        LogWriter.Close();
                        return;
                    }
                }
                else if (4 == Environment.Version.Major)
                {
                    _needmoveFile = true;
                    UnzipFileToTargetDir(Path.Combine(proInstDir, "NF40For64Bit.zip"), 
                        Path.Combine(proInstDir, "_unziptmp"));
                    LogWriter.WriteLine(proInstDir + @"\NF40For64Bit.zip解压完成");
                    
                    File.Move(Path.Combine(proInstDir, "OnlineUpgrater", "OnlineUpgrate40.cfg"),
                              Path.Combine(proInstDir, "OnlineUpgrater", "OnlineUpgrate.cfg"));
                    File.Delete(Path.Combine(proInstDir, "OnlineUpgrater", "OnlineUpgrate40.cfg"));
                    File.Delete(Path.Combine(proInstDir, "OnlineUpgrater", "OnlineUpgrate20.cfg"));
                }
                else
                {
                    // With an unknown version nothing is unzipped or moved, but the run still goes
                    // on to report success.
                    Console.WriteLine("未知.net framework版本");
                    LogWriter.WriteLine("未知.net framework版本");
                }

                if (_needmoveFile)
                {
                    MoveSourceDirToTargetDir(Path.Combine(proInstDir, "_unziptmp"), proInstDir);
                    // Only top-level files were moved out, so any folders from the archive are
                    // discarded along with _unziptmp.
                    Directory.Delete(Path.Combine(proInstDir, "_unziptmp"), true);
                    Console.WriteLine("删除" + proInstDir + @"\_unziptmp目录");
                    LogWriter.WriteLine("删除" + proInstDir + @"\_unziptmp目录");
                }
                
                // The runtime installer is run only for version 4 packages.
                if (4 == Environment.Version.Major)
                {
                    InstallCPP11RuntimeLib(proInstDir);                    
                }

                Console.WriteLine("安装成功结束");
                LogWriter.WriteLine("安装成功结束");

                // The writer is flushed before the stream so that its buffered text reaches the
                // file before both are closed.
                LogWriter.Flush();
                LogFile.Flush();
                LogWriter.Close();
                LogFile.Close();
            }
            catch (Exception ex)
            {
                // LogWriter is null if the failure happened before the log was opened. In that
                // case the error appears only on the console and in the message box.
                if (LogWriter != null)
                {
                    LogWriter.Flush();
                    LogFile.Flush();
                    LogWriter.Close();
                    LogFile.Close();
                }
                Console.WriteLine("执行安装失败,原因:" + ex.Message);
                MessageBox.Show("执行安装失败,原因:" + ex.Message);
            }
        }

        static void InstallCPP11RuntimeLib(string _workDir)
        {
            Console.WriteLine("开始安装C++11运行时库(vcredist_x64_vc2013.exe)");
            LogWriter.WriteLine("开始安装C++11运行时库(vcredist_x64_vc2013.exe),workdir:" + _workDir);
            string savecurdir = System.Environment.CurrentDirectory;
            // Switching the current directory lets the bare installer file name resolve inside
            // _workDir when the shell is not used.
            System.Environment.CurrentDirectory = _workDir;
            
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "vcredist_x64_vc2013.exe";
                proc.StartInfo.WorkingDirectory = _workDir;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.Start();
                // Blocks until the installer exits, so Main's success message is logged only after
                // installation has finished.
                proc.WaitForExit();

                System.Environment.CurrentDirectory = savecurdir;
            }
            catch (Exception ex)
            {
                // Failures are logged here and not rethrown, so Main continues and still records
                // its own result.
                Console.WriteLine("安装C++11运行时库失败，原因:" + ex.Message + @"，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                LogWriter.WriteLine("安装C++11运行时库失败，原因:" + ex.Message + @"，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
            Console.WriteLine("安装C++11运行时库(vcredist_x64_vc2013.exe)完成");
            LogWriter.WriteLine("安装C++11运行时库(vcredist_x64_vc2013.exe)完成");
        }
    }
}

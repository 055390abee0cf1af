/*
 * Drives two update flows for a desktop application and keeps rollback data between their steps.
 * The single ManageUpgrating instance from GetInstance needs Init called first: Init deletes the
 * temporary folders under StartupPath\OnlineUpgrater and loads the two configuration objects that
 * later path building and version checks read. For the target application,
 * IsNeedUpdatingAgainstTarget or IsNeedToUnzip unzips the downloaded package into targetunziptemp
 * and checks its version. UpgrateTarget then copies those files over the target folder with
 * per-file backups, rolls back on failure, marks the package with a .success or .fail file and
 * raises CompleteUpdateEvent. For the updater itself, UpgrateSelf runs twice: once from the normal
 * folder to unzip and launch a copy in lastvertemp, then from that copy to overwrite its parent
 * folder and relaunch it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using MISAREN.OnlineUpdate.Config;
using MISAREN.Log;
using MISAREN.Zip;
using System.Threading;

namespace MISAREN.OnlineUpgrade
{

    #region 更新文件的操作类型
    /// <summary>
    /// 更新文件的操作类型
    /// </summary>
    public enum UPDATING_OPERATOR_TYPE
    {
        /// <summary>
        /// 添加
        /// </summary>
        ADD = 0,
        /// <summary>
        /// 替换
        /// </summary>
        REPLACE = 1,
        /// <summary>
        /// 删除
        /// </summary>
        DELETE = 2
    }
    #endregion

    /// <summary>
    /// 升级组件管理类
    /// </summary>
    class ManageUpgrating
    {
        #region 升级上下文环境
        /// <summary>
        /// 回调函数定义,通知升级组件到调用者
        /// </summary>
        /// <param name="_updateResult">升级结果</param>
        /// <param name="_failReason">升级失败原因</param>
        public delegate int CompleteUpdateDgt(bool _updateResult, string _failReason);

        /// <summary>
        /// 升级进度回调函数
        /// </summary>
        /// <param name="_process">升级进度百分比</param>
        public delegate int RefreshProcessDgt(int _process);
        #endregion

        #region 升级组件对象需保持的相关属性
        /// <summary>
        /// 唯一实例
        /// </summary>
        private static ManageUpgrating theInstance;

        /// <summary>
        /// 保存当前软件版本更新过程中的备份信息
        /// </summary>
        private List<UpdatingFileInfo> updateFileInfoVector;

        /// <summary>
        /// 在线更新器的配置文件对象
        /// </summary>
        OnlineUpgrateConfig onlineUpgrateConfigFile;

        /// <summary>
        /// 当前在线更新组件的版本信息配置文件对象
        /// </summary>
        OnlineVerInfoConfig onlineVerInfoConfigFile;

        /// <summary>
        /// 日志类
        /// </summary>
        ILog logger;

        /// <summary>
        /// 解压缩类
        /// </summary>
        IZip zipper;

        /// <summary>
        /// 返回在线更新组件的有关设置信息
        /// </summary>
        public OnlineUpgrateConfig OnlineUpgrateConfigFile
        {
            // Null until Init has loaded it; the path-building methods below read it, so they
            // depend on Init having succeeded.
            get { return onlineUpgrateConfigFile; }
        }
        #endregion

        #region ManageUpgrating类构造函数以及(唯一)实例的获取和释放
        /// <summary>
        /// 私有构造函数
        /// </summary>
        private ManageUpgrating()
        {
            // 初始化日志记录对象
            logger = new Logger();

            // 初始化压缩解压缩对象
            zipper = new ZipLib();
        }

        /// <summary>
        /// 初始化在线升级模块中使用的日志接口对象
        /// </summary>
        public ILog Logger
        {
            get { return logger; }
        }

        /// <summary>
        /// 单件构造方法（如果没有实例则创建，如果存在则直接使用）
        /// </summary>
        public static ManageUpgrating GetInstance()
        {
            // Creates the instance lazily on first call and returns the same object afterwards;
            // the constructor only sets up the logger and zipper, so Init must still run before
            // any method that reads the configuration.
            if (theInstance == null)
            {
                theInstance = new ManageUpgrating();
            }
            return theInstance;
        }

        /// <summary>
        /// 释放在线升级模块结束时申请的外部资源
        /// </summary>
        public int Uninit()
        {
            // Deletes the temporary folders again so extracted packages and backups do not outlive
            // the session; always reports 0, and any IO exception from the deletes reaches the
            // caller.
            resetResource();
            return 0;
        }
        #endregion

        #region 初始化和释放资源的相关方法
        /// <summary>
        /// 在线更新器新版本程序的最新启动路径
        /// </summary>
        private string NewApplictionStartupPath
        {
            get { return System.Windows.Forms.Application.StartupPath + "\\OnlineUpgrater"; }
        }

        /// <summary>
        /// 释放在线更新器初始化过程中占用的资源
        /// </summary>
        private int resetResource()
        {
            // 如果在线更新器自身已下载到最新在线更新程序包，则映射在线更新器的生存文件夹
            String tmpstr = Path.Combine(Application.StartupPath, "OnlineUpgrater", "lastvertemp");
            // 映射备份文件的存储文件夹
            String tmpstr_2 = Path.Combine(Application.StartupPath, "OnlineUpgrater", "backuptemp");
            // 映射目标程序备份的存储文件夹
            String tmpstr_1 = Path.Combine(Application.StartupPath, "OnlineUpgrater", "targetbackuptem");
            // 映射目标程序解压缩的存储文件夹
            String tmpstr_3 = Path.Combine(Application.StartupPath, "OnlineUpgrater", "targetunziptemp");

            // 如果备份文件夹已存在，则先临时递归删除
            if (Directory.Exists(tmpstr))
                Directory.Delete(tmpstr, true);
            // The remaining folders follow the same pattern: each is removed recursively only when
            // present, so a missing folder is not an error, while an exception from
            // Directory.Delete, such as one for a locked file, leaves later folders in place and
            // propagates.
            if (Directory.Exists(tmpstr_2))
                Directory.Delete(tmpstr_2, true);
            if (Directory.Exists(tmpstr_1))
                Directory.Delete(tmpstr_1, true);
            if (Directory.Exists(tmpstr_3))
                Directory.Delete(tmpstr_3, true);
            return 0;
        }

        /// <summary>
        /// 初始化在线更新器
        /// </summary>
        public int Init()
        {
            int err = 0;
            try
            {
                // Any exception in the steps below is caught, logged, shown in a message box and
                // turned into the return value 1; success returns 0.
                logger.PublishMsg(LogLevel.Info, true, "Init,begin.");

                // 释放在线更新器占用的资源
                resetResource();
                // Leftover extractions and backups from an earlier run are gone at this point, so
                // later file listings start from empty folders.
                logger.PublishMsg(LogLevel.Info, true, "Reset resource ok!");

                // 装载在线更新器运行自身更新时所需依赖的配置文件
                onlineUpgrateConfigFile = new OnlineUpgrateConfig();
                String startUpPath = Application.StartupPath + "\\OnlineUpgrater";
                // When this process is the copy running from a lastvertemp folder, the Substring
                // below cuts the trailing \OnlineUpgrater again, so the configuration loads using
                // StartupPath itself; for example ...\lastvertemp becomes
                // ...\lastvertemp\OnlineUpgrater and then ...\lastvertemp. startUpPath keeps this
                // value for the second load below.
                if (theInstanceIsLastVersion())
                {
                    // 在线更新器配置文件加载自身最新包内的配置文件
                    startUpPath = startUpPath.Substring(0, startUpPath.LastIndexOf("\\"));
                    onlineUpgrateConfigFile.LoadConfigFile(startUpPath);
                }
                else
                    onlineUpgrateConfigFile.LoadConfigFile(startUpPath);
                logger.PublishMsg(LogLevel.Info, true, "Load onlineUpgrateConfig file ok!");

                // 装载解压缩完毕的本系统最新更新文件包中的配置文件
                onlineVerInfoConfigFile = new OnlineVerInfoConfig();
                // Uses the same startUpPath chosen above, so both configuration objects come from
                // one location; its Version is the updater's own version that
                // isLastVersionUpdateFiles compares against.
                onlineVerInfoConfigFile.LoadConfigFile(startUpPath);
                logger.PublishMsg(LogLevel.Info, true, "Load onlineVerInfoConfig file ok!");

                logger.PublishMsg(LogLevel.Info, true, "Init,end.");
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.Error, true, "ManageUpgrating对象初始化失败,原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
                MessageBox.Show("ManageUpgrating对象初始化失败,原因:" + e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Every failure kind gives the same code 1; the exception detail goes only to the
                // log and the message box.
                err = 1;
            }
            return err;
        }

        /// <summary>
        /// 判断在线更新器是否已更新自身到最新版本
        /// </summary>
        private bool theInstanceIsLastVersion()
        {
            bool theInstanceIsLastVersion = false;
            string path = Application.StartupPath;
            // Only the last folder name of StartupPath is checked, lowered first, so any folder
            // named lastvertemp in any casing counts, whatever its parent.
            if ("lastvertemp" == Path.GetFileName(path).ToLower())
                theInstanceIsLastVersion = true;
            return theInstanceIsLastVersion;
        }
        #endregion

        #region 映射文件名和文件夹的相关方法定义
        /// <summary>
        /// 拼接路径名和文件名
        /// </summary>
        /// <param name="_dir">路径名，可以是相对路径</param>
        /// <param name="_fileShortName">文件名</param>
        private string combineDirAndFileName(string _dir, string _fileShortName)
        {
            // A relative directory is resolved by Path.GetFullPath against the process's current
            // working directory, which need not equal StartupPath. Path.Combine returns
            // _fileShortName unchanged if it is itself rooted.
            if (!Path.IsPathRooted(_dir))
            {
                _dir = Path.GetFullPath(_dir);
            }
            return Path.Combine(_dir, _fileShortName);
        }

        /// <summary>
        /// 映射从服务端下载下来的更新文件
        /// </summary>
        private string getOnlineUpdateFileName()
        {
            // Both parts come from the loaded configuration, so Init must have succeeded before
            // this is called.
            String filePathRelative = onlineUpgrateConfigFile.OnlineUpgrateFileName;
            String filePath = onlineUpgrateConfigFile.UpdateFilesPos;
            return combineDirAndFileName(filePath, filePathRelative);
        }

        /// <summary>
        /// 映射从客户端系统指定文件夹下监测的更新文件
        /// </summary>
        internal string getTargetUpdateFileName()
        {
            // Same folder as the updater package, but with the target package name; the result is
            // used both to find the package and to name its .success or .fail marker.
            String filePathRelative = onlineUpgrateConfigFile.TargetUpgrateFileName;
            String filePath = onlineUpgrateConfigFile.UpdateFilesPos;
            return combineDirAndFileName(filePath, filePathRelative);
        }
        #endregion

        #region 解压缩文件的相关方法
        /// <summary>
        /// 解压缩程序资源压缩文件
        /// </summary>
        /// <param name="_zipFileName">压缩文件</param>
        /// <param name="_targetDir">解压路径</param>
        private void unzipFileToTargetDir(string _zipFileName, string _targetDir)
        {
            logger.PublishMsg(LogLevel.Info, true, "正在解压缩" + _zipFileName + "文件到" + _targetDir + "目录.");
            // Clearing the destination first leaves only this package's files afterwards, which
            // matters because updateSystemFile copies every file it finds there.
            if (Directory.Exists(_targetDir))
            {
                Directory.Delete(_targetDir, true);
            }
            zipper.Unzip(_zipFileName, _targetDir);
        }
        #endregion

        #region 检测在线更新器自身是否需要更新
        /// <summary>
        /// 获取版本更新文件中的目标应用程序的版本信息
        /// </summary>
        /// <param name="_fileName">版本更新文件名</param>
        /// <returns>目标应用程序的版本字符串串</returns>
        private string getLastVersion(string _fileName)
        {
            // A fresh config object is loaded from the given location, typically an extraction
            // folder, so the shared onlineVerInfoConfigFile stays untouched.
            OnlineVerInfoConfig onlineInfoConfig = new OnlineVerInfoConfig();
            onlineInfoConfig.LoadConfigFile(_fileName);
            return onlineInfoConfig.Version;
        }

        /// <summary>
        /// 比较两个版本号的大小
        /// </summary>
        /// <param name="_ver1">版本1</param>
        /// <param name="_ver2">版本2</param>
        /// <returns>1,版本1更高;0,版本相同;-1,版本2更高</returns>
        public int CompareVersion(string _ver1, string _ver2)
        {
            // Only the first eight characters are used, read as four digits of year, two of month
            // and two of day, and turned into DateTime values; anything after the eighth character
            // is ignored, so two strings differing only there compare as equal. A string shorter
            // than eight characters, non-digits or an impossible month or day makes Substring,
            // Int32.Parse or the DateTime constructor throw. Callers only test the sign of the
            // result.
            DateTime dt1=new DateTime(Int32.Parse(_ver1.Substring(0, 4)), Int32.Parse(_ver1.Substring(4, 2)), Int32.Parse(_ver1.Substring(6, 2)));
            DateTime dt2 = new DateTime(Int32.Parse(_ver2.Substring(0, 4)), Int32.Parse(_ver2.Substring(4, 2)), Int32.Parse(_ver2.Substring(6, 2)));
            int result = DateTime.Compare(dt1, dt2);
            return result;        
        }

        /// <summary>
        /// 为更新在线更新系统自身进行相关处理
        /// </summary>
        private void prepareUpgrateSelf()
        {
            logger.PublishMsg(LogLevel.Info,true,"prepareUpgrateSelf,begin.");
            // The updater package is extracted under this process's own OnlineUpgrater folder, and
            // the new copy is launched from there.
            string lastVerTempDir = Application.StartupPath + "\\OnlineUpgrater\\lastvertemp";
            string backUpDir = Application.StartupPath + "\\OnlineUpgrater\\backuptemp";

            // 检测是否存在在线更新程序的最新版本包在更新文件夹中
            string onlineUpdateFileName = getOnlineUpdateFileName();
            bool isOnlineUgrateFilesAreValid = false;
            // UpdateFileIsExist can rewrite the name through ref; when it reports no package,
            // self-update is skipped and the method returns without exiting the process.
            if (!UpdateConfig.UpdateFileIsExist(ref onlineUpdateFileName, out isOnlineUgrateFilesAreValid))
            {
                logger.PublishMsg(LogLevel.Info, true, "没有需要执行更新的在线更新系统的版本更新文件" + onlineUpdateFileName + "，跳过在线更新系统进行自我更新.");
                return;
            }

            // 把在线更新器的在线更新文件进行临时解压缩到临时的更新文件夹,准备在线更新程序的升级工作
            unzipFileToTargetDir(onlineUpdateFileName, lastVerTempDir);
            // An extracted package that is not strictly newer has its folder deleted and nothing
            // is launched.
            if (!isLastVersionUpdateFiles(lastVerTempDir, onlineUpdateFileName))
                return;

            // 启动新下载的在线升级器进行在线更新控制继续
            String appExe = lastVerTempDir + "\\OnlineUpgrade.exe";
            // The launched copy's StartupPath ends in lastvertemp, which makes
            // theInstanceIsLastVersion true there and sends that process to doUpgrateSelf.
            startProgram(appExe);
            logger.PublishMsg(LogLevel.Info, true, "prepareUpgrateSelf,end.");
            // Exits at once after launching the copy, so code after UpgrateSelf in the caller
            // never runs on this path.
            Environment.Exit(0);
        }

        /// <summary>
        /// 判断在线更新系统的版本更新文件包是否为最新版本
        /// </summary>
        /// <param name="_lastvertemp">解压后的最新在线更新器版本更新包文件夹路径</param>
        /// <param name="_onlineUpdateFileName">从在线升级服务器上下载下来的最新的在线升级器的在线更新系统的版本更新文件</param>
        private bool isLastVersionUpdateFiles(string _lastvertemp, string _onlineUpdateFileName)
        {
            string lastVersionOfOnlineUpdate = getLastVersion(_lastvertemp);
            // Updates only if the package version is strictly later than the running updater's
            // version; an equal or older package returns false after its extraction folder is
            // deleted.
            if (0 >= CompareVersion(lastVersionOfOnlineUpdate, onlineVerInfoConfigFile.Version))
            {
                logger.PublishMsg(LogLevel.Info, true, "在线更新系统的版本更新文件" + _onlineUpdateFileName + "不是最新版本文件，跳过在线更新系统进行自我更新.");
                Directory.Delete(_lastvertemp, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 启动程序
        /// </summary>
        /// <param name="_program">要启动的应用程序</param>
        private void startProgram(string _program)
        {
            logger.PublishMsg(LogLevel.Info, true, "启动" + _program + "程序");
            // Process.Start returns without waiting for the new program to finish.
            System.Diagnostics.Process.Start(_program);
        }

        /// <summary>
        /// 通知升级组件到端的升级进度事件
        /// </summary>
        public event RefreshProcessDgt RefreshProcessEvent;

        /// <summary>
        /// 计算文件夹下所有文件的数量，以获取刷新进度所必需的参数
        /// </summary>
        /// <param name="_sourceDir">文件夹路径</param>
        /// <param name="_currentDir">当前遍历的文件夹路径</param>
        /// <param name="_fileNamesList">所有文件名的集合</param>
        /// <returns>文件夹下所有文件的数量</returns>
        private int countFilesNumberOfSourceDir(string _sourceDir, string _currentDir, ref List<string> _fileNamesList)
        {
            // 取出当前文件夹下的所由文件
            foreach(string fileName in Directory.GetFiles(_currentDir))
            {
                // Strips _sourceDir plus one separator, leaving a path relative to the top folder:
                // for source folder X and file X\sub\a.dll the entry is sub\a.dll. This relies on
                // _sourceDir having no trailing separator, since exactly one character after it is
                // dropped.
                _fileNamesList.Add(fileName.Substring(_sourceDir.Length + 1, fileName.Length - _sourceDir.Length - 1));
            }

            // 递归取出所有子文件夹中的文件
            foreach (string subDir in Directory.GetDirectories(_currentDir))
            {
                // Recursive calls append to the same list; their return values are not needed.
                countFilesNumberOfSourceDir(_sourceDir, subDir, ref _fileNamesList);
            }

            // Returns the list's total size, which also counts any entries the caller put in
            // before the call; updateSystemFile passes an empty list.
            return _fileNamesList.Count;
        }

        /// <summary>
        /// 备份系统文件
        /// </summary>
        /// <param name="_targetDir">系统文件所在的路径</param>
        /// <param name="_backupDir">备份文件存储的路径</param>
        /// <param name="_fileName">系统文件名</param>
        /// <returns>false，则说明是新增文件;true,则说明是替换文件</returns>
        private bool backupSystemFile(string _targetDir, string _backupDir, string _fileName)
        {
            string targetFileName = Path.Combine(_targetDir, _fileName);
            string backupFileName = Path.Combine(_backupDir, _fileName);
            // Relative names keep their subfolders, so the backup tree mirrors the target tree.
            logger.PublishMsg(LogLevel.Info, true, "正在备份" + targetFileName + "文件到" + backupFileName);
            // Returns true only when a file existed to back up, which later marks it REPLACE for
            // rollback; a new file returns false and becomes ADD. An older backup of the same name
            // is overwritten.
            if (File.Exists(targetFileName))
            {
                if (!Directory.Exists(Path.GetDirectoryName(backupFileName)))
                    Directory.CreateDirectory(Path.GetDirectoryName(backupFileName));
                File.Copy(targetFileName, backupFileName, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 复制系统文件
        /// </summary>
        /// <param name="_sourceDir">系统文件（源头）所在的路径</param>
        /// <param name="_targetDir">系统文件（目标）所在的路径</param>
        /// <param name="_fileName">系统文件名</param>
        private void copySystemFile(string _sourceDir, string _targetDir, string _fileName)
        {
            string targetFile = Path.Combine(_targetDir, _fileName);
            string sourceFile = Path.Combine(_sourceDir, _fileName);
            logger.PublishMsg(LogLevel.Info, true, "正在复制" + sourceFile + "文件到目标文件" + targetFile);
            // Missing subfolders are created so nested relative names can be copied.
            if (!Directory.Exists(Path.GetDirectoryName(targetFile)))
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
            // Files with a .log extension, compared case-insensitively, are not copied, except one
            // named exactly Release.log with that casing; every other file goes through the retry
            // loop below.
            if((0 != string.Compare(Path.GetExtension(targetFile), ".log", true))||("Release.log" == Path.GetFileName(targetFile)))
            {
                // Up to five attempts: each IOException is logged and followed by a three-second
                // sleep, and the fifth failure is rethrown, so a locked file costs about fifteen
                // seconds before failing. Exceptions of other types leave at once, and a
                // successful copy breaks the loop.
                for(int i=0;i<5;i++)
                {
                    try
                    {
                        File.Copy(sourceFile, targetFile, true);
                    }
                    catch(IOException ioe)
                    {
                        logger.PublishMsg(LogLevel.Error, true, "Failed to updating file " + sourceFile + ". Reason: " + ioe.Message + "(" + ioe.GetType().ToString() + ")");
                        // 用户可能使用了该文件导致了拷贝失败, 等待3秒, 继续使用原来的方法拷贝资源文件
                        Thread.Sleep(3000);
                        if (4 == i)
                            throw ioe;
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 刷新文件信息缓冲区，以供更新失败回滚使用
        /// </summary>
        /// <param name="_backupResult">更新文件之前备份的结果标志true,则成功；false,则失败</param>
        /// <param name="_fileName">更新到目标系统的文件名</param>
        /// <param name="_fileInfoVector">本轮更新的文件结构集合</param>
        private void refreshUpdatingFileInfoBuffer(bool _backupResult,string _fileName,ref List<UpdatingFileInfo> _fileInfoVector)
        {
            // One record per copied file tells rollback whether to restore a backup (REPLACE) or
            // delete the file (ADD).
            UpdatingFileInfo fileInfo = new UpdatingFileInfo();
            fileInfo.FileName = _fileName;
            if(!_backupResult)
                fileInfo.UpdateOperType = UPDATING_OPERATOR_TYPE.ADD;
            else
                fileInfo.UpdateOperType = UPDATING_OPERATOR_TYPE.REPLACE;
            _fileInfoVector.Add(fileInfo);
        }

        /// <summary>
        /// 刷新升级过程进度
        /// </summary>
        /// <param name="_currentCount">当前升级的文件数</param>
        /// <param name="_total">总共的升级文件数</param>
        /// <param name="_fileName">当前升级的文件名</param>
        private void refreshUpdatingProcess(double _currentCount, double _total, string _fileName)
        {
            // Integer percentage truncated toward zero: after 1 of 3 files this gives 33, after 3
            // of 3 it gives 100.
            int process = (int)(_currentCount / _total * 100);
            if (RefreshProcessEvent != null)
                RefreshProcessEvent(process);
            logger.PublishMsg(LogLevel.Info, true, "更新目标系统文件" + _fileName + "成功，进度:" + process + "%.");
        }

        /// <summary>
        /// 向系统注册DLL文件
        /// </summary>
        /// <param name="DllFileName">dll文件的全路径名</param>
        private void registerSystemDllFile(string DllFileName)
        {
            // 如果是DLL文件,则进行反射绑定注册
            if (".dll" == Path.GetExtension(DllFileName))
            {
                // Only an extension of exactly .dll in that casing passes the check above;
                // regsvr32 runs without a window and the loop below waits until it exits, so files
                // register one at a time.
                logger.PublishMsg(LogLevel.Info, true, "正在注册" + DllFileName + "文件.");
                Process pr = new Process();
                pr.StartInfo.FileName = "regsvr32.exe";
                pr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                pr.StartInfo.CreateNoWindow = true;
                pr.StartInfo.Arguments = "\"" + DllFileName + "\"";
                pr.Start();
                do{}
                while (!pr.HasExited);
            }
        }

        /// <summary>
        /// 删除在线更新器同步文件 
        /// </summary>
        /// <param name="_targetDir">在线更新器文件所在的目录</param>
        /// <param name="_FileName">在线更新器文件名</param>
        private void deleteSystemFile(string _targetDir, string _FileName)
        {
            string targetFile = Path.Combine(_targetDir, _FileName);
            logger.PublishMsg(LogLevel.Info, true, "正在删除" + targetFile + "文件.");
            // A file that is already gone is skipped instead of raising an error.
            if (File.Exists(targetFile))
                File.Delete(targetFile);
        }

        /// <summary>
        /// 回滚系统文件 
        /// </summary>
        /// <param name="_targetDir">要回滚到的系统文件目录</param>
        /// <param name="_backupDir">要回滚的备份文件目录</param>
        /// <param name="_updateFileInfoVector">更新失败后本轮收集的有关文件集合</param>
        /// <param name="_total">总共需要回滚的文件数目</param>
        /// <returns>成功回滚的文件数</returns>
        private int rollbackSystemFile(string _targetDir, string _backupDir, ref List<UpdatingFileInfo> _updateFileInfoVector, int _total)
        {
            // 获取要回退的文件数
            int rollbackCount = _updateFileInfoVector.Count;
            // The counter starts at the record count and goes down, so progress is reported
            // falling toward 0%: with four records and _total of four, the values are 75, 50, 25
            // and 0.
            try
            {
                foreach (UpdatingFileInfo updateFileInfo in _updateFileInfoVector)
                {
                    // Records are handled in the order the files were updated; restoring a REPLACE
                    // goes through copySystemFile, so .log files other than Release.log are not
                    // restored and locked files get the same retries.
                    if (UPDATING_OPERATOR_TYPE.REPLACE == updateFileInfo.UpdateOperType)
                    {
                        // 为替换则直接复制备份文件覆盖目标文件
                        copySystemFile(_backupDir, _targetDir, updateFileInfo.FileName);
                    }
                    else if (UPDATING_OPERATOR_TYPE.ADD == updateFileInfo.UpdateOperType)
                    {
                        // 新增的文件则删除当前系统文件
                        deleteSystemFile(_targetDir, updateFileInfo.FileName);
                    }

                    // 回滚进度更新
                    rollbackCount--;
                    // Passes the number of records still left, not the number done, so the
                    // reported percentage shrinks.
                    refreshRollbackProcess(rollbackCount, _total, updateFileInfo.FileName);
                }
            }
            catch (Exception e)
            {
                // The first exception stops the rollback, leaving later records unprocessed, and
                // is only logged; the method returns 0 whatever happened, and handleUpgrateResult
                // does not read the value.
                logger.PublishMsg(LogLevel.Error, true, "回滚系统文件时失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型信息)");
            }
            return 0;
        }

        /// <summary>
        /// 刷新回滚过程进度
        /// </summary>
        /// <param name="_rollbackCount">当前已回滚的文件数</param>
        /// <param name="_total">总共的回滚文件数</param>
        /// <param name="_fileName">当前回滚处理的文件名</param>
        private void refreshRollbackProcess(double _rollbackCount, double _total, string _fileName)
        {
            // Same truncated percentage as refreshUpdatingProcess, here from the remaining count,
            // so the last record reports 0.
            int process = (int)(_rollbackCount / _total * 100);
            if (RefreshProcessEvent != null)
                RefreshProcessEvent(process);
            logger.PublishMsg(LogLevel.Info, true, "回滚目标系统文件" + _fileName + "成功，进度:" + process + "%.");
        }

        /// <summary>
        /// 系统文件更新操作
        /// </summary>
        /// <param name="_targetDir">要更新的系统文件路径</param>
        /// <param name="_sourceDir">用于更新文件来源的系统文件路径</param>
        /// <param name="_backupDir">备份原始文件存放的路径</param>
        /// <param name="_fileInfoVector">本轮更新的文件结构集合</param>
        /// <param name="_total">总共需要更新的文件数目</param>
        /// <param name="_failReason">更新过程中收集的任何出错信息</param>
        /// <returns>更新结果,true,成功;false,失败</returns>
        private bool updateSystemFile(string _targetDir,string _sourceDir, string _backupDir,out List<UpdatingFileInfo> _fileInfoVector,out int _total,out String _failReason)
        {
            logger.PublishMsg(LogLevel.Info, true, "updateSystemFile,begin.");
            // Out parameters are assigned at the start so the caller receives a list and a reason
            // string whenever the loop below fails.
            _fileInfoVector = new List<UpdatingFileInfo>();
            List<string> fileNamesList = new List<string>();
            _failReason = "";

            // 搜索出本轮升级所需要更新的文件总数，以获取升级进度
            double total = countFilesNumberOfSourceDir(_sourceDir, _sourceDir, ref fileNamesList);
            string currentUpdatedFileName = "";
            double currentUpdatedCount = 0;
            bool updateResult = true;
            try
            {
                bool backupResult = false;
                foreach (string fileName in fileNamesList)
                {
                    // Per file the order is backup, copy, then record: the original must be saved
                    // before it is overwritten, and a record is added only after the copy
                    // succeeded, so rollback acts only on files that were written.
                    currentUpdatedFileName = fileName;

                    // 备份原始文件
                    backupResult = backupSystemFile(_targetDir, _backupDir, currentUpdatedFileName);

                    // 复制新文件到目标系统
                    copySystemFile(_sourceDir, _targetDir, currentUpdatedFileName);

                    // 刷新回滚信息缓冲区
                    refreshUpdatingFileInfoBuffer(backupResult, currentUpdatedFileName, ref _fileInfoVector);

                    // 刷新进度
                    currentUpdatedCount++;
                    // Progress is raised after each file and reaches 100 after the last one.
                    refreshUpdatingProcess(currentUpdatedCount, total, currentUpdatedFileName);
                }
            }
            catch (Exception e)
            {
                // The first failure stops the loop; files already copied stay in place until
                // handleUpgrateResult rolls them back using _fileInfoVector.
                _failReason = e.Message;
                logger.PublishMsg(LogLevel.Error, true, "更新目标系统文件" + currentUpdatedFileName + "时失败，进度:" + (int)(currentUpdatedCount / total * 100) + "%，原因:" + e.Message + "(" + e.GetType().ToString() + "类型)");
                updateResult = false;
            }
            // The file count is handed back as the rollback progress denominator.
            _total = (int)total;
            logger.PublishMsg(LogLevel.Info, true, "updateSystemFile,end.");
            return updateResult;
        }
        #endregion

        #region 在线通知相关
        /// <summary>
        /// 判断下载的目标升级文件是否为在线升级模块的升级包
        /// </summary>
        /// <param name="_fileName">下载的升级文件名</param>
        private bool isOnlineUpgrateFiles(string _fileName)
        {
            // Names are split on dots; a file matches when it has exactly three parts and its
            // first and third parts equal the configured name's, ignoring case, with the middle
            // part free. For a configured name a.1.zip, the name a.2.zip matches and a.zip does
            // not.
            string[] onlineUpgratePatternName = Path.GetFileName(onlineUpgrateConfigFile.OnlineUpgrateFileName).Split('.');
            string[] updateFileNameArray = Path.GetFileName(_fileName).Split('.');
            if (3 == updateFileNameArray.Length && 0 == string.Compare(updateFileNameArray[0], onlineUpgratePatternName[0], true) && 0 == string.Compare(updateFileNameArray[2], onlineUpgratePatternName[2], true))
                return true;
            return false;
        }

        /// <summary>
        /// 更新升级文件的升级状态
        /// </summary>
        /// <param name="_filePatternName">更新升级文件的文件名</param>
        /// <param name="_sucessOrFail">更新状态,1,成功;0,失败</param>
        internal void markUpdateFileStatus(string _filePatternName, bool _sucessOrFail)
        {
            bool isValid = false;
            // UpdateFileIsExist can rewrite the name through ref, and the marker is built from the
            // name it leaves; without a package no marker is written.
            if (false == UpdateConfig.UpdateFileIsExist(ref _filePatternName, out isValid))
            {
                logger.PublishMsg(LogLevel.Warning, true, "标注版本更新文件" + _filePatternName + "的更新状态标识失败，原因是该文件不存在.");
                return;
            }
            string BackupFileName = _filePatternName;
            // The marker sits beside the package, with .success or .fail appended to its full
            // name.
            if (_sucessOrFail)
                BackupFileName += ".success";
            else
                BackupFileName += ".fail";

            // An older marker of the same name is deleted first, and then an empty file is
            // created.
            logger.PublishMsg(LogLevel.Info, true, "标注版本更新文件" + _filePatternName + "的更新状态标识到" + BackupFileName);

            // 如果存在备份文件,则删除该文件
            if (File.Exists(BackupFileName))
                File.Delete(BackupFileName);

            // 创建更新状态标识文件
            File.Create(BackupFileName);
        }

        /// <summary>
        /// 通知升级组件到调用者的升级完成事件
        /// </summary>
        public event CompleteUpdateDgt CompleteUpdateEvent;

        /// <summary>
        /// 升级在线升级器的程序退出处理
        /// </summary>
        /// <param name="_updateResult">升级成功或失败</param>
        /// <param name="_failReason">升级失败的原因</param>
        private void exitUpgrateTarget(bool _updateResult, string _failReason)
        {
            // Handlers receive the result and the failure reason; with no handler attached nothing
            // is reported.
            if (CompleteUpdateEvent != null)
                CompleteUpdateEvent(_updateResult, _failReason);
        }

        /// <summary>
        /// 升级在线升级器自身的程序退出处理
        /// </summary>
        private void exitUpgrateSelf()
        {
            // 如果已在替换在线更新器程序上次临时更新目标的进度,则将控制权移交给覆盖后的在线更新器
            logger.PublishMsg(LogLevel.Info, true, "exitUpgrateSelf,begin.");

            // 加上版本号,则使用该版本号更新的在线更新器工作的文件夹
            string updateExe = Application.StartupPath;
            // Removes \lastvertemp from the end of StartupPath, the extra character covering the
            // separator; this assumes the process runs from that folder, which UpgrateSelf checks
            // first. For ...\OnlineUpgrater\lastvertemp the result is
            // ...\OnlineUpgrater\OnlineUpgrade.exe.
            updateExe = updateExe.Substring(0, updateExe.Length - "lastvertemp".Length - 1);
            updateExe = updateExe  + "\\OnlineUpgrade.exe";

            // 拷贝日志文件
            string logFile = Application.StartupPath + "\\OnlineUpgrater\\Log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            // This run's log for the current day, named with the yyyy-MM-dd format, is copied into
            // the parent folder's Log folder with .ugs added, overwriting any earlier copy, so the
            // relaunched updater keeps a record of it.
            if (File.Exists(logFile))
            {
                File.Copy(logFile, updateExe.Substring(0,updateExe.Length - "OnlineUpgrade.exe".Length) + "Log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log" + ".ugs", true);
            }

            logger.PublishMsg(LogLevel.Info, true, "正在启动更新成功的在线升级程序" + updateExe + "...");
            logger.PublishMsg(LogLevel.Info, true, "exitUpgrateSelf,end.");
            // Starts the overwritten updater in the parent folder and ends this process, so
            // nothing after doUpgrateSelf runs here.
            Process.Start(updateExe);
            Environment.Exit(0);
        }

        /// <summary>
        /// 处理升级的结果
        /// </summary>
        /// <param name="_upgrateResult">升级结果,true,则升级成功;false,则升级失败</param>
        /// <param name="_filePatternName">更新时包的名称</param>
        /// <param name="_updateFileInfoVector">更新操作过程中所有文件操作信息集合</param>
        /// <param name="_total">总共的文件更新数</param>
        /// <param name="_targetDir">更新的文件夹</param>
        /// <param name="_sourceDir">被更新的文件夹</param>
        /// <param name="_backupDir">备份文件的文件夹</param>
        private void handleUpgrateResult(bool _upgrateResult,string _filePatternName,ref List<UpdatingFileInfo> _updateFileInfoVector,int _total,string _targetDir,string _sourceDir, string _backupDir)
        {
            // Both branches mark the package; only the failure branch first restores files using
            // the records from updateSystemFile.
            if (_upgrateResult)
            {
                // 升级成功则备份更新包,重命名文件名
                logger.PublishMsg(LogLevel.Info, true, "升级成功，备份版本更新文件.");
                markUpdateFileStatus(_filePatternName, _upgrateResult);
            }
            else
            {
                // 升级失败则回滚到上一个版本
                logger.PublishMsg(LogLevel.Info, true, "升级失败，开始进行回滚.");
                rollbackSystemFile(_targetDir, _backupDir, ref _updateFileInfoVector, _total);
                markUpdateFileStatus(_filePatternName, _upgrateResult);
            }
            // Clears the shared record list so a later run starts without stale entries.
            _updateFileInfoVector.Clear();
        }
        #endregion

        #region 将更新文档中的文件升级到本系统的相关方法
        /// <summary>
        /// 升级目标客户端程序
        /// </summary>
        public void UpgrateTarget()
        {
            // The configured target folder may be relative and is then resolved against the
            // current working directory. Expects targetunziptemp to be filled already by
            // IsNeedUpdatingAgainstTarget or IsNeedToUnzip.
            string targetDir = Path.GetFullPath(onlineUpgrateConfigFile.TargetDir);
            string targetBackupDir = Path.Combine(Application.StartupPath, "OnlineUpgrater", "targetbackuptem");
            string targetUnZipTempDir = Path.Combine(Application.StartupPath, "OnlineUpgrater", "targetunziptemp");
            int total = 0;
            string failReason = "";

            // 1. 执行升级
            bool updateResult = updateSystemFile(targetDir, targetUnZipTempDir, targetBackupDir, out updateFileInfoVector, out total, out failReason);

            // 2. 处理升级后结果
            string updateFileName = getTargetUpdateFileName();
            // The field updateFileInfoVector carries the records from the update step into
            // rollback.
            handleUpgrateResult(updateResult, updateFileName, ref updateFileInfoVector, total, targetDir, targetUnZipTempDir, targetBackupDir);

            // 3. 退出目标程序在线升级
            exitUpgrateTarget(updateResult,failReason);
        }

        /// <summary>
        /// 升级在线升级器自身
        /// </summary>
        private void doUpgrateSelf()
        {
            // 1、程序升级开始
            logger.PublishMsg(LogLevel.Info, true, "doUpgrateSelf,begin.");

            // 2、执行在线升级器系统文件升级
            string updateFileName = getOnlineUpdateFileName();

            // When running from lastvertemp, the parent folder is the one overwritten and the
            // running folder is the source; backups go to backuptemp inside the parent.
            string targetDir = Application.StartupPath;
            targetDir = targetDir.Substring(0, targetDir.Length - "lastvertemp".Length - 1);

            string backUpDir = targetDir + "\\backuptemp";
            string sourceDir = Application.StartupPath;
            int total = 0;
            string failReason = "";

            // 文件更新
            bool updateResult = updateSystemFile(targetDir, sourceDir, backUpDir, out updateFileInfoVector, out total, out failReason);

            // 3、处理升级后结果
            handleUpgrateResult(updateResult, updateFileName, ref updateFileInfoVector, total, targetDir, sourceDir, backUpDir);

            // 4、退出目标程序在线升级
            exitUpgrateSelf();
        }

        /// <summary>
        /// 升级在线升级器自身的外部控制方法
        /// </summary>
        public void UpgrateSelf()
        {
            // Dispatches on the running folder: outside lastvertemp it prepares and launches the
            // copy, inside it installs the copy. Both paths that do work end the process, so the
            // end log below appears only when prepareUpgrateSelf found nothing to install.
            logger.PublishMsg(LogLevel.Info, true, "UpgrateSelf,begin.");

            // 如果在线升级器未下载最新版本,则先准备在线升级器的升级工作
            if (!theInstanceIsLastVersion())
                prepareUpgrateSelf();
            else
                doUpgrateSelf();

            logger.PublishMsg(LogLevel.Info, true, "UpgrateSelf,end.");
        }
        #endregion

        #region 前端交互界面需实时显示的相关信息获取接口
        /// <summary>
        /// 取得本系统当前的版本
        /// </summary>
        public string GetCurrentTargetVersion()
        {
            // The current version is read from the Config folder under this program's StartupPath,
            // not from the target folder named in the configuration.
            string targetVersionInfoFile = Application.StartupPath + "\\Config";
            VersionInfoConfig targetVersionInfoConfig = new VersionInfoConfig();
            targetVersionInfoConfig.LoadConfigFile(targetVersionInfoFile);
            return targetVersionInfoConfig.Version;
        }

        /// <summary>
        /// 取得本系统从指定地址下载下来的待升级文件包的版本
        /// </summary>
        public string GetLastTargetVersion()
        {
            // Reads from the extracted package, so it gives a useful value only after the package
            // was unzipped into targetunziptemp; the relative position comes from the updater
            // configuration.
            string targetVersionInfoFile = Application.StartupPath + "\\OnlineUpgrater\\targetunziptemp\\" + onlineUpgrateConfigFile.TargetCfgFileRelativePos;
            VersionInfoConfig targetVersionInfoConfig = new VersionInfoConfig();
            targetVersionInfoConfig.LoadConfigFile(targetVersionInfoFile);
            return targetVersionInfoConfig.Version;
        }

        /// <summary>
        /// 取得待升级目标系统版本的说明
        /// </summary>
        public string GetLastTargetVersionExplanation()
        {
            // Same location as GetLastTargetVersion, returning the explanation text instead of the
            // version.
            string targetVersionInfoFile = Application.StartupPath + "\\OnlineUpgrater\\targetunziptemp\\" + onlineUpgrateConfigFile.TargetCfgFileRelativePos;
            VersionInfoConfig targetVersionInfoConfig = new VersionInfoConfig();
            targetVersionInfoConfig.LoadConfigFile(targetVersionInfoFile);
            return targetVersionInfoConfig.VersionsExplanation;
        }
        #endregion

        #region 与用户交互的通知方法
        /// <summary>
        /// 用户选择不更新目标系统的提示
        /// </summary>
        /// <param name="_lastTargetVersion">用户取消升级的目标版本</param>
        public void UserChooseNotToUpdate(string _lastTargetVersion)
        {
            // Only logs the cancel; no files or folders are changed.
            String logStr = "用户取消升级版本" + _lastTargetVersion + "程序";
            logger.PublishMsg(LogLevel.Info, true, logStr);
        }
        #endregion 

        #region 检测在线升级器是否需要升级的目标应用程序的相关方法及判断
        /// <summary>
        /// 目标系统已存在版本更新文件的检测
        /// </summary>
        /// <param name="_updateFiles">返回给调用者的版本更新文件</param>
        private bool targetUpdateFileIsExist(out string _updateFiles)
        {
            // The name comes from the configuration and is returned to the caller even when no
            // package exists.
            _updateFiles = getTargetUpdateFileName();
            bool isValid = false;
            if (false == UpdateConfig.UpdateFileIsExist(ref _updateFiles, out isValid))
            {
                ManageUpgrating.GetInstance().Logger.PublishMsg(LogLevel.Warning, "没有需要执行更新的目标版本更新文件" + _updateFiles + ",在线更新程序退出.");
                MessageBox.Show("没有需要执行更新的目标版本更新文件" + _updateFiles + ",在线更新程序退出.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same check for a caller-given name; any name change from UpdateFileIsExist stays local
        /// here and is not passed back, unlike the out overload.
        /// </summary>
        private bool targetUpdateFileIsExist(string _updateFiles)
        {
            bool isValid = false;
            if (false == UpdateConfig.UpdateFileIsExist(ref _updateFiles, out isValid))
            {
                ManageUpgrating.GetInstance().Logger.PublishMsg(LogLevel.Warning, "没有需要执行更新的目标版本更新文件" + _updateFiles + ",在线更新程序退出.");
                MessageBox.Show("没有需要执行更新的目标版本更新文件" + _updateFiles + ",在线更新程序退出.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否需要根据目标系统更新文件的版本执行更新的判断
        /// </summary>
        /// <param name="_updateFiles">目标更新系统的版本更新文件名</param>
        /// <param name="_targetDir">更新文件的目标系统</param>
        private bool isNeedToUpdateByVersion(string _updateFiles,string _targetDir)
        {
            // Both versions go through CompareVersion, so both must start with eight date digits.
            string currentTargetVersion = GetCurrentTargetVersion();
            String lastTargetVersion = GetLastTargetVersion();
            logger.PublishMsg(LogLevel.Info, true, "目标程序当前版本号:" + currentTargetVersion + ",目标程序的版本更新文件的版本号:" + lastTargetVersion);
            // Updates only when the package is strictly later; on an equal or older version the
            // user is told and the folder passed as _targetDir, which both callers set to the
            // extraction folder, is deleted.
            if (0 >= CompareVersion(lastTargetVersion, currentTargetVersion))
            {
                logger.PublishMsg(LogLevel.Warning, true, "目标版本更新文件" + _updateFiles + "不是最新版本，在线更新程序退出.");
                MessageBox.Show("目标版本更新文件" + _updateFiles + "不是最新版本，在线更新程序退出.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (Directory.Exists(_targetDir))
                    Directory.Delete(_targetDir, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否需要针对目标应用程序执行更新的判断
        /// </summary>
        public bool IsNeedUpdatingAgainstTarget()
        {
            // 在线升级器检测自身是否存在最新的在线更新器更新包
            string readOnlyTargetFile = "";
            // For a missing package the user has already been shown a message inside
            // targetUpdateFileIsExist.
            if (!targetUpdateFileIsExist(out readOnlyTargetFile))
            {
                return false;
            }

            // 把指定文件夹下待更新的文件临时解压到在线更新程序自身更新包期待解压的文件夹下，准备在线更新
            String targetUnZipTempDir = Path.Combine(Application.StartupPath, "OnlineUpgrater", "targetunziptemp");
            // Extraction comes before the version check because the package version is read from
            // the extracted files.
            unzipFileToTargetDir(readOnlyTargetFile, targetUnZipTempDir);
            if (!isNeedToUpdateByVersion(readOnlyTargetFile,targetUnZipTempDir))
                return false;
            return true;
        }

        /// <summary>
        /// 是否需要针对目标应用程序执行更新的判断
        /// </summary>
        /// <param name="_updateFileName">更新文件名</param>
        public bool IsNeedToUnzip(string _updateFileName)
        {
            // 在线升级器检测自身是否存在最新的在线更新器更新包
            string readOnlyTargetFile = "";
            // Same flow as IsNeedUpdatingAgainstTarget, but with the package name given by the
            // caller instead of the configured one.
            readOnlyTargetFile = _updateFileName;
            if (!targetUpdateFileIsExist(readOnlyTargetFile))
            {
                return false;
            }

            // 把指定文件夹下待更新的文件临时解压到在线更新程序自身更新包期待解压的文件夹下，准备在线更新
            String targetUnZipTempDir = Path.Combine(Application.StartupPath, "OnlineUpgrater", "targetunziptemp");
            unzipFileToTargetDir(readOnlyTargetFile, targetUnZipTempDir);
            if (!isNeedToUpdateByVersion(readOnlyTargetFile, targetUnZipTempDir))
                return false;
            return true;
        }
        #endregion
    }
}

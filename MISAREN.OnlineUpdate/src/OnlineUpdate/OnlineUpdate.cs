/*
 * Watches for a downloaded update package and hands control to a separate upgrader executable.
 * Init resolves the expected package path from the upgrader's config, which is found through the
 * VersionInfo config under the application's Config folder, and then starts a five-second timer.
 * Each tick checks that the package exists and is dated later than the current version, then
 * raises AvailableVersionEvent with its path and a force flag. The host can then call
 * ExecuteUpdate, which stops the timer, launches the upgrader (with -f when forced) and exits the
 * process. Init must run before InitManageUpgrating and its callers, because they lock on the file
 * name that Init sets.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using MISAREN.OnlineUpdate.Config;
using MISAREN.OnlineUpgrade;
using MISAREN.Log;


namespace MISAREN.OnlineUpdate
{
    class OnlineUpdate:IOnlineUpdate
    {
        /// <summary>
        /// 升级文件名
        /// </summary>
        private string updateFileName;

        /// <summary>
        /// Created only by createOnlineTimer. It stays null until Init runs, which is why
        /// resetResource checks for null before disposing.
        /// </summary>
        private System.Timers.Timer onlineTimer;

        private ILog logger;

        /// <summary>
        /// 在类构造时获取日志对象
        /// </summary>
        public OnlineUpdate()
        {
            logger = ManageLogger.GetILog();
        }

        /// <summary>
        /// 定时提示RemotingServer中可用的更新文件
        /// </summary>
        /// <returns>成功 0 失败 -1 </returns>
        private int createOnlineTimer()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default.
            // So handlers of AvailableVersionEvent run off the UI thread, once every 5000 ms, for
            // as long as a package qualifies.
            onlineTimer = new System.Timers.Timer();
            onlineTimer.Interval = 5000;
            onlineTimer.Elapsed += new System.Timers.ElapsedEventHandler(onlineTimer_Elapsed);

            onlineTimer.Enabled = true; 

            // Always returns 0; nothing in this method reports failure.
            return 0;
        }

       

        /// <summary>
        ///  获取可用版本
        /// </summary>
        /// <returns>成功 0 失败 -1</returns>
        public int GetAvailableVersion(out string _fileName,out bool _forceUpdate)
        {
            int iResult = -1;
            // The out flag is assigned first because it must be set on every path, including when
            // the empty-name check short-circuits past UpdateFileIsExist. Unlike the timer tick,
            // this method does not compare dates, so an existing package is reported even when it
            // is not newer than the current version.
            _forceUpdate = false;   
            if ( !string.IsNullOrEmpty(updateFileName) 
                && UpdateConfig.UpdateFileIsExist(ref updateFileName,out _forceUpdate))
            {
                logger.PublishMsg(LogLevel.INFO, "可用版本更新文件" + updateFileName);
                // Receives the value left after UpdateFileIsExist, which may have changed the
                // field through ref.
                _fileName = updateFileName;
                iResult = 0;
            }
            else
            {
                logger.PublishMsg(LogLevel.ERROR, "可用版本更新文件不存在");
                _fileName = "";
                iResult = -1;
            }

            return iResult;
        }

        /// <summary>
        /// 销毁相关资源
        /// </summary>
        private void resetResource()
        {
            logger.PublishMsg(LogLevel.INFO, "销毁相关资源，包括时钟.");
            if (onlineTimer != null)
            {
                // Disabling stops further Elapsed raises before the timer is released.
                onlineTimer.Enabled = false;
                onlineTimer.Dispose();
            }
        }

        /// <summary>
        /// 启动在线更新程序
        /// </summary>
        private void startupOnlineUprater(bool _forceUpdate)
        {
            //准备启动在线更新进程
            string onlinUpgraterName = getUpgraterExeName();
            logger.PublishMsg(LogLevel.INFO, "启动在线更新程序" + onlinUpgraterName);
            // Changes the working directory of the whole process to the upgrader's folder. No
            // WorkingDirectory is given to Process.Start, so the child process starts with this
            // folder as its current directory.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(onlinUpgraterName));
            // -f is the only argument ever passed, and only when a forced update was flagged.
            if (_forceUpdate)
                Process.Start(onlinUpgraterName, "-f");
            else
                Process.Start(onlinUpgraterName);
        }

        /// <summary>
        /// 执行更新
        /// </summary>
        /// <returns>成功 0</returns>
        public int ExecuteUpdate(bool _forceUpdate)
        {
            // The timer is stopped first so that no tick raises AvailableVersionEvent while the
            // upgrader is launching or the process is exiting.
            resetResource();
            startupOnlineUprater(_forceUpdate);
            logger.PublishMsg(LogLevel.INFO, "退出目标程序.");
            // Environment.Exit ends the process here, so the return below is never reached and
            // callers never receive a result.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// 初始化在线更新实例--ReadCfg
        /// 主要是从在线更新进程的配置文件中获取配置信息
        /// </summary>
        /// <returns>成功 0 失败 1</returns>
        public int ExecuteReadCfg()
        {
            // Passes InitManageUpgrating's result through: 0 when the package needs unzipping, and
            // 1 otherwise or on error.
            return InitManageUpgrating()==0 ? 0 : 1 ;
        }

        /// <summary>
        /// 获取当前版本
        /// </summary>
        public string GetCurrentVersion()
        {
            string currentVesion = "";
            string cfgPath = "";

            try
            {
                VersionInfoConfig versionIno = new VersionInfoConfig();
                cfgPath = Application.StartupPath + @"\Config";
                versionIno.LoadConfigFile(cfgPath);
                // _isLastUpdateVersion later reads this string as yyyyMMdd in its first eight
                // characters.
                currentVesion = versionIno.Version;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true
                  , "从配置文件" + cfgPath + "VersionInfo.Cfg中获取获取当前版本号时失败,原因:"
                  + e.Message + "(" + e.GetType().ToString() + "类型异常)");
                // The error is logged and then rethrown, so callers still receive the exception;
                // the other config getters below follow the same pattern.
                throw e;
            }
            return currentVesion;
        }

        /// <summary>
        /// 获取在线升级中心上最新版本
        /// </summary>
        public string GetLastVersion()
        {
            //最近的在线升级中心上的版本
            string lastVersion = "未取到值";
            
            // ExecuteReadCfg reinitialises ManageUpgrating on every call. The version is read only
            // when the package needs unzipping; otherwise the placeholder text is returned.
            if (ExecuteReadCfg() == 0)
            {
                lastVersion = ManageUpgrating.GetInstance().GetLastTargetVersion();
            }
         
            return lastVersion;
        }

        /// <summary>
        /// 获取升级版本的详细说明
        /// </summary>
        public string GetTargetVersionExplanation()
        {
            //在线升级中心上最新版本的说明
            string targetVersionExplanation = "未取到值";

            // Uses the same gate and placeholder as GetLastVersion.
            if (ExecuteReadCfg() == 0)
            {
                targetVersionExplanation = ManageUpgrating.GetInstance().GetLastTargetVersionExplanation();
            }

            return targetVersionExplanation;
        }

        /// <summary>
        /// 获取在线更新进程程序名称
        /// </summary>
        private string getUpgraterExeName()
        {
            string upgraterExeName = "";

            string cfgPath = "";
            try
            {
                VersionInfoConfig versionIno = new VersionInfoConfig();
                cfgPath = Application.StartupPath + @"\Config";
                versionIno.LoadConfigFile(cfgPath);
                // Path.Combine drops StartupPath if OnlineUpgraterDir is an absolute path.
                // getUpgraterConfigDir concatenates with a backslash instead, so the two paths can
                // differ in that case.
                upgraterExeName = Path.Combine(Application.StartupPath
                            , versionIno.OnlineUpgraterDir, "OnlineUpgrade.exe");
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true
                  ,"从配置文件"+ cfgPath+"VersionInfo.Cfg中获取在线更新程序名时失败,原因:"
                  + e.Message + "(" + e.GetType().ToString()+"类型异常)");
                throw e;
            }
            return upgraterExeName;
        }

        /// <summary>
        /// 获取在线更新进程配置目录
        /// </summary>
        private string getUpgraterConfigDir()
        {
            string upgraterConfigDir = "";

            try
            {
                VersionInfoConfig versionIno = new VersionInfoConfig();
                string cfgPath = Application.StartupPath + @"\Config";
                versionIno.LoadConfigFile(cfgPath);
                upgraterConfigDir = Application.StartupPath + @"\" + versionIno.OnlineUpgraterDir;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true
                   , "从目标程序VersionInfo.Cfg配置文件中获取在线更新程序全路径名失败，原因:"
                   + e.Message + "(" + e.GetType().ToString() + "类型异常)");
                throw e;
            }

            return upgraterConfigDir;
        }

        /// <summary>
        /// 获取在线升级系统的文件名模式
        /// </summary>
        /// <returns>成功：返回在线升级系统的文件模式 失败：异常</returns>
        public string GetOnlineUpdateFilePatternName()
        {
            string onlineUpdateFilePattern = "";
            try
            {
                OnlineUpgrateConfig onlineUpgrateVersionInfo = getOnlineUpgrateConfig();
                onlineUpdateFilePattern = onlineUpgrateVersionInfo.OnlineUpgrateFileName;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "从配置文件中获取在线升级系统更新文件模式名时失败,原因:"
                   + e.Message + "(" + e.GetType().ToString() + "类型异常)");
                throw e;
            }

            return onlineUpdateFilePattern;
        }

        /// <summary>
        /// 获取升级系统升级目标系统的名称模式（如：文件名模式、数据库名模式）
        /// </summary>
        public string GetTargetUpdateFilePatternName()
        {
            string targetUpdateFilePattern = "";
            try
            {
                OnlineUpgrateConfig onlineUpgrateVersionInfo = getOnlineUpgrateConfig();
                targetUpdateFilePattern = onlineUpgrateVersionInfo.TargetUpgrateFileName;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "从配置文件中获取目标更新文件模式名时失败,原因:"
                    + e.Message + "(" + e.GetType().ToString() + "类型异常)");
                throw e;
            }
            return targetUpdateFilePattern;
        }

        /// <summary>
        /// 获取在线升级配置对象
        /// </summary>
        private OnlineUpgrateConfig getOnlineUpgrateConfig()
        {
            string upgraterVersionPath = "";
            //准备执行在线更新配置文件中的数据
            upgraterVersionPath = getUpgraterConfigDir();
            OnlineUpgrateConfig onlineUpgrateVersionInfo = new OnlineUpgrateConfig();
            onlineUpgrateVersionInfo.LoadConfigFile(upgraterVersionPath);
            return onlineUpgrateVersionInfo;
        }

        /// <summary>
        /// 获取更新文件名称
        /// </summary>
        private string getUpdateFileName()
        {
            string strUpdateFileName = "";

            try
            {
                OnlineUpgrateConfig onlineUpgrateVersionInfo = getOnlineUpgrateConfig();
                // The result is StartupPath\OnlineUpdateFiles\TargetUpgrateFileName, and it is the
                // path the timer later checks.
                strUpdateFileName = Path.Combine(Application.StartupPath, "OnlineUpdateFiles"
                                  , onlineUpgrateVersionInfo.TargetUpgrateFileName);
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true,"从配置文件中获取更新文件名时失败,原因:"
                    + e.Message + "(" + e.GetType().ToString() + "类型异常)");
                throw e;
            }
            return strUpdateFileName;
        }

        /// <summary>
        /// 初始化在线更新对象并创建定时器，用来获取可用更新
        /// 应由目标程序启动时执行
        /// </summary>
        public int Init()
        {
            // If getUpdateFileName throws, the exception leaves Init before any timer exists.
            updateFileName = getUpdateFileName();
            createOnlineTimer();
            return 0;
        }

        /// <summary>
        /// 反初始化
        /// 应由目标程序在退出之前执行
        /// </summary>
        /// <returns>成功0 失败非0</returns>
        public int UnInit()
        {
            // Only the ManageUpgrating singleton is uninitialised here; the timer keeps firing
            // until ExecuteUpdate disposes it.
            ManageUpgrating.GetInstance().Uninit();
            return 0;
        }

        /// <summary>
        /// 初始化更新服务
        /// </summary>
        public int InitManageUpgrating()
        {
            try
            {
                // lock throws ArgumentNullException if Init has not set updateFileName. The catch
                // below turns that into a logged error, a message box and a return of 1.
                lock (updateFileName)
                {
                    //设置在线升级配置
                    ManageUpgrating.GetInstance().Init();
                    // Returns 0 only when ManageUpgrating reports that the package needs
                    // unzipping, and 1 otherwise.
                    if (!ManageUpgrating.GetInstance().IsNeedToUnzip(updateFileName))
                    {
                        return 1;
                    }
                    else
                        return 0;
                }
            }
            catch (System.Exception e)
            {
                ManageUpgrating.GetInstance().Logger.PublishMsg(LogLevel.ERROR, true
                    , "系统错误,原因:" + e.Message + ",位置:" + e.StackTrace
                    + "(" + e.GetType().ToString() + "类型异常)");
                // The message box appears on whichever thread called, and it blocks that caller
                // until it is dismissed.
                System.Windows.Forms.MessageBox.Show("系统错误,原因:" + e.Message + ",位置:" + e.StackTrace
                        + "(" + e.GetType().ToString() + "类型异常)", "错误",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                return 1;
            }
        }

        //判断是否为最新
        private bool _isLastUpdateVersion(string _version)
        {
            // Expects a file name whose second dot-separated segment begins with yyyyMMdd, such as
            // name.yyyyMMdd.ext; strs[1] is that segment. A name without a dot throws
            // IndexOutOfRangeException, and non-digits make Int32.Parse throw.
            string[] strs = Path.GetFileName(_version).Split(new char[] { '.' });
            string targetUpdateFileDateStr = strs[1];
            // A fresh instance is created here to read the current version from the VersionInfo
            // config.
            string strCurrentVersion = ManageOnlineUpdating.GetIOnlineUpdate().GetCurrentVersion();
            DateTime targetUpdateFileDateTime = new DateTime(Int32.Parse(targetUpdateFileDateStr.Substring(0, 4))
                                                       , Int32.Parse(targetUpdateFileDateStr.Substring(4, 2))
                                                       , Int32.Parse(targetUpdateFileDateStr.Substring(6, 2)));

            DateTime currentVersionFileDateTime = new DateTime(Int32.Parse(strCurrentVersion.Substring(0, 4))
                                                        , Int32.Parse(strCurrentVersion.Substring(4, 2))
                                                        , Int32.Parse(strCurrentVersion.Substring(6, 2)));

            // Only the year, month and day are compared, so anything after the eight digits is
            // ignored. Equal dates give 0 and return false, so a package dated the same day as the
            // current version is not offered. For example, current day 14 and package day 15 in
            // the same month give -1, which returns true.
            int iRet = DateTime.Compare(currentVersionFileDateTime, targetUpdateFileDateTime);

            if (iRet >= 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 可用更新文件已通知事件
        /// </summary>
        public event AvailableVersionDgt AvailableVersionEvent;

        /// <summary>
        /// 定时提示RemotingServer中可用的更新文件
        /// </summary>
        private void onlineTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                lock (updateFileName)
                {
                    //获取升级文件
                    bool _isForceUpdate = false;
                    // The conditions are checked in order and short-circuit: empty name, package
                    // presence (which sets the force flag and may rewrite the name), a newer date,
                    // and finally a subscriber being present. The event is raised while the lock
                    // is held.
                    if (!string.IsNullOrEmpty(updateFileName)
                        && UpdateConfig.UpdateFileIsExist(ref updateFileName, out _isForceUpdate)
                        && _isLastUpdateVersion(updateFileName)
                        && AvailableVersionEvent != null)
                    {
                        AvailableVersionEvent(updateFileName, _isForceUpdate);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception ends only the current tick; the timer fires again after 5000 ms and
                // repeats the whole check.
                string error = ex.Message;
            }
        }


    }
}

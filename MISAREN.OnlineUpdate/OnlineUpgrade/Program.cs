using System;
using System.Diagnostics;
using System.IO;
using MISAREN.Log;

namespace MISAREN.OnlineUpgrade
{
    /// <summary>
    /// OnlineUpgrade.exe, started by OnlineUpdate.ExecuteUpdate ("-f" for a forced update). ManageUpgrating takes the
    /// folder of this exe as the program folder: Config\VersionInfo.Cfg there holds the installed version,
    /// OnlineUpgrater\OnlineUpgrate.Cfg and OnlineUpgrater\VersionInfo.Cfg set up the upgrade, OnlineUpgrater\*temp are
    /// its work folders, and relative paths in OnlineUpgrate.Cfg are taken from the current directory.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The program in TargetDir that the installer's shortcuts start; it is started again after the upgrade.
        /// </summary>
        private const string TargetProgramName = "D-COM网关.exe";

        [STAThread]
        static void Main(string[] args)
        {
            ManageUpgrating upgrating = ManageUpgrating.GetInstance();
            // The program asks the user before a voluntary update and nobody before a forced one, so "-f" is only logged.
            upgrating.Logger.PublishMsg(LogLevel.Info, true, "OnlineUpgrade " + string.Join(" ", args));
            try
            {
                if (0 != upgrating.Init() || !upgrating.IsNeedUpdatingAgainstTarget())
                    return;
            }
            catch (Exception e)
            {
                // A package that cannot be unzipped ends as a failed copy does.
                upgrating.markUpdateFileStatus(upgrating.getTargetUpdateFileName(), false);
                restartTarget(false, e.Message);
                return;
            }
            upgrating.CompleteUpdateEvent += restartTarget;
            upgrating.UpgrateTarget();
        }

        /// <summary>
        /// After the upgrade, or after its rollback, starts the program again.
        /// </summary>
        private static int restartTarget(bool _updateResult, string _failReason)
        {
            string program = Path.Combine(Path.GetFullPath(ManageUpgrating.GetInstance().OnlineUpgrateConfigFile.TargetDir), TargetProgramName);
            ManageUpgrating.GetInstance().Logger.PublishMsg(LogLevel.Info, true
                , (_updateResult ? "升级成功" : "升级失败并已回滚,原因:" + _failReason) + ",启动" + program);
            if (File.Exists(program))
                Process.Start(program);
            return 0;
        }
    }
}

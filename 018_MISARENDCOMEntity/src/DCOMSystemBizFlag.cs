using System.IO;
using System.Windows.Forms;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 系统级标识：请求来源的QueryID、共享锁、配置文件目录与文件名、指令库默认目录
    /// </summary>
    public static class DCOMSystemBizFlag
    {
        /// <summary>
        /// QueryID of requests made for an IST terminal and of those the gateway makes itself.
        /// </summary>
        public const string QUERYID_IST = "IST";
        public const string QUERYID_DCOM = "DCOM";

        /// <summary>
        /// Held by everyone reading or writing an announcement directory's AttachInfo.dat.
        /// </summary>
        public static readonly object ATTACHINFO_ACCESS_LOCKFLAG = new object();

        /// <summary>
        /// DCOMConfig.Cfg, the IST user, right and configuration files, beside VersionInfo.Cfg.
        /// </summary>
        public static readonly string ConfigFileDir = Path.Combine(Application.StartupPath, "Config");

        /// <summary>
        /// The configuration files packed into USERCONFIG.ZIP and restored from it.
        /// </summary>
        public static readonly string[] ConfigFileName2Update = new string[]
        {
            "AuthCfg.dat", "AuthList.dat", "ISTCfg.dat", "ISTStepCfg.cfg", "UserCfg.dat"
        };

        /// <summary>
        /// Instruction store directories of the system group "00" and the user group "01".
        /// </summary>
        public static readonly string DefaultInstFileDir = Path.Combine(Application.StartupPath, "InstFile");
        public static readonly string DefaultUserInstFileDir = Path.Combine(Application.StartupPath, "UserInstFile");

        public const string XMLSXFILE_DAILYNAME = "XMLSXDaily.isf";
        public const string XMLXXFILE_DAILYNAME = "XMLXXDaily.isf";
        public const string VoucherFileShortName = "Voucher.dat";
    }

    /// <summary>
    /// .NET Remoting 服务端口（D-COM.Config 中 tcp 通道的端口须与之相同）
    /// </summary>
    public static class RemotingConfig
    {
        public static int RemotingPort = 7331;
    }
}

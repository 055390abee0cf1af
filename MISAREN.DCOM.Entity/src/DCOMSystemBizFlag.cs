using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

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
    /// .NET Remoting 服务端口：程序目录下 D-COM.Config 中 tcp 通道的端口（读不到时为 7331），本机的服务与连往主用机的地址共用
    /// </summary>
    public static class RemotingConfig
    {
        public static int RemotingPort = channelPort(Path.Combine(Application.StartupPath, "D-COM.Config"), 7331);

        static int channelPort(string _remotingConfigFile, int _defaultPort)
        {
            try
            {
                XmlDocument remotingConfig = new XmlDocument();
                remotingConfig.Load(_remotingConfigFile);
                return int.Parse(((XmlElement)remotingConfig.SelectSingleNode("//channel[@ref='tcp']")).GetAttribute("port"));
            }
            catch (Exception)
            {
                return _defaultPort;
            }
        }
    }
}

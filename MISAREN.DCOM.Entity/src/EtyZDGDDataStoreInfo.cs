/*
 * Names the .db3 files and the per-business tables for the automatic check data, and builds their
 * CREATE TABLE statements. Both file paths are static and are rebuilt on every read. The table
 * names and statements come from the instance's BizName, so each business needs its own object
 * with BizName set before these properties are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 自动勾单 各业务的数据存储信息: 额度配置库(每业务一张配置表和一张资金账户权限表)和当日的勾单处理信息库(每业务一张表)
    /// </summary>
    public class EtyZDGDDataStoreInfo
    {
        /// <summary>
        /// 额度配置库, 备份库为其后加".bk"
        /// </summary>
        public static string BizCfgFullFileName
        {
            get { return Path.Combine(DCOMSystemBizFlag.ConfigFileDir, "ZDGDConfig.db3"); }
        }

        /// <summary>
        /// 当日的勾单处理信息库, 备份库为其后加".bk"; 跨日后为新的一天的文件
        /// </summary>
        public static string BizProcInfoFullFileName
        {
            // Computed from DateTime.Now on each read, giving
            // ISTDailyData\ZDGD\ZDGDProcInfo.<year-month-day>.db3 beside the program; a read just
            // before midnight and one just after name different files.
            get { return Path.Combine(Application.StartupPath, "ISTDailyData", "ZDGD", "ZDGDProcInfo." + DateTime.Now.ToString("yyyy-MM-dd") + ".db3"); }
        }

        /// <summary>
        /// After _ZDGD_, the business part must be one or more letters, digits or hyphens: BizName
        /// "RTGS" gives "_ZDGD_RTGS_Config", which matches, while the default empty BizName gives
        /// "_ZDGD__Config", which does not.
        /// </summary>
        public const string RegexPattern_ConfigTableName = @"^_ZDGD_[a-zA-Z0-9\-]+_Config$";
        public const string RegexPattern_CashAccountTableName = @"^_ZDGD_[a-zA-Z0-9\-]+_CashAccountRight$";
        public const string RegexPattern_ProcInfoTableName = @"^_ZDGD_[a-zA-Z0-9\-]+_ProcInfo$";

        public string BizName = "";

        public string BizCfgTableName { get { return "_ZDGD_" + BizName + "_Config"; } }
        public string CashAccountRightTableName { get { return "_ZDGD_" + BizName + "_CashAccountRight"; } }
        public string BizProcInfoTableName { get { return "_ZDGD_" + BizName + "_ProcInfo"; } }

        public string CreateConfigTableStructStatement
        {
            get { return "CREATE TABLE " + BizCfgTableName + "(Account TEXT, Total TEXT, Remain TEXT, EndFlag TEXT, ConfigTime TEXT, ResetRemainTime TEXT)"; }
        }

        public string CreateCashAccountRightTableStructStatement
        {
            get { return "CREATE TABLE " + CashAccountRightTableName + "(AccountID TEXT, GroupID TEXT, UserName TEXT, JSXW TEXT, JSZH TEXT, JSZHMC TEXT, ZHLX TEXT, BZ TEXT)"; }
        }

        public string CreateProcInfoTableStructStatement
        {
            get { return "CREATE TABLE " + BizProcInfoTableName + "(RecordID TEXT, ProcType TEXT, ProcAct TEXT, ProcCash TEXT, ProcUser TEXT, ProcAdd TEXT, ProcTime TEXT)"; }
        }
    }

    /// <summary>
    /// 自动勾单额度配置详细信息(配置信息及可用额度的重置时间)
    /// </summary>
    [Serializable]
    public class EtyZDGDConfigInfoDetail
    {
        public EtyZDGDConfigInfoItem ZDGDConfigInfoItem = new EtyZDGDConfigInfoItem();
        public DateTime ResetRemainTime = DateTime.MinValue;
    }
}

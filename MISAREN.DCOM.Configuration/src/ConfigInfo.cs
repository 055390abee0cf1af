/*
 * Reads the old binary configuration file into one process-wide object that other code reads
 * through GetInstance. LoadEx builds the path from the configuration directory, checks that the
 * file exists, deserializes it with BinaryFormatter and swaps the result into the static field;
 * the long list of properties is what the file carries. A missing file, an unreadable stream or a
 * stored object of another type ends in false with a message, and the previous instance stays in
 * place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.Configuration
{
    /// <summary>
    /// 旧格式配置（ISCPConfig.Cfg，二进制序列化的ConfigInfo对象）；ConfigInfoXML 在 DCOMConfig.Cfg
    /// 及其备份都读不出时用它转换
    /// </summary>
    [Serializable]
    public class ConfigInfo
    {
        public const string ConfigInfoFileName = "ISCPConfig.Cfg";

        /// <summary>
        /// Static, so it is not part of what BinaryFormatter writes or reads; until LoadEx
        /// succeeds, GetInstance returns an object whose properties are all at their defaults
        /// (null, 0, false, DateTime.MinValue).
        /// </summary>
        private static ConfigInfo instance = new ConfigInfo();

        public static ConfigInfo GetInstance()
        {
            return instance;
        }

        public static string ConfigInfoFilePath
        {
            // Rebuilt on each read; with the Config directory under the program folder it gives
            // "<program folder>\Config\ISCPConfig.Cfg".
            get { return DCOMSystemBizFlag.ConfigFileDir + "\\" + ConfigInfoFileName; }
        }

        /// <summary>
        /// Reads the old file into the shared instance; false with the reason when it is missing or
        /// unreadable.
        /// </summary>
        public bool LoadEx(ref string _errMsg)
        {
            try
            {
                if (!File.Exists(ConfigInfoFilePath))
                {
                    _errMsg = "旧格式配置文件" + ConfigInfoFilePath + "不存在";
                    return false;
                }
                using (FileStream fs = File.OpenRead(ConfigInfoFilePath))
                {
                    // The cast throws InvalidCastException when the file holds some other type,
                    // and the catch below handles it. Callers that took the object from
                    // GetInstance before this line keep the old one.
                    instance = (ConfigInfo)new BinaryFormatter().Deserialize(fs);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The true paths never assign _errMsg, so on success the caller's value stays as
                // it was.
                _errMsg = "读取旧格式配置文件" + ConfigInfoFilePath + "失败，原因:" + ex.Message;
                return false;
            }
        }

        public int ZJSXLSNum { get; set; }
        public string FJYSXLSNum { get; set; }
        public DateTime ConfigTime { get; set; }
        public bool AutoDnldMDTypeFile { get; set; }
        public int SCAN_FILE_INTERVAL { get; set; }
        public int SCAN_INST_INTERVAL { get; set; }
        public int RECONNECT_INTERVAL { get; set; }
        public DateTime MARKET_OPEN_TIME { get; set; }
        public DateTime MARKET_CLOSE_TIME { get; set; }
        public int CLOSEMARKET_DEAL_FILEDATA_INTERVAL { get; set; }
        public int CLOSEMARKET_LEN_PER_DOWNLOAD { get; set; }
        public int CLOSEMARKET_LEN_PER_UPLOAD { get; set; }
        public int OPENMARKET_DEAL_FILEDATA_INTERVAL { get; set; }
        public int OPENMARKET_LEN_PER_DOWNLOAD { get; set; }
        public int OPENMARKET_LEN_PER_UPLOAD { get; set; }
        public int INST_PER_DOWNLOAD { get; set; }
        public int INST_PER_UPLOAD { get; set; }
        public int SERV_TIMEOUT { get; set; }
        public string[] BrokerNo { get; set; }
        /// <summary>
        /// Full addresses, "protocol://host:port".
        /// </summary>
        public List<string> ServerAddress { get; set; }
        public string DisplayUserName { get; set; }
        public string UserName { get; set; }
        public string UserCertificatePath { get; set; }
        /// <summary>
        /// "TYPE@GROUP" -> FileTypeConfig.
        /// </summary>
        public Hashtable TypeInfo { get; set; }
        public ArrayList MyGroup { get; set; }
        public bool AutoReconnect { get; set; }
        public DSPLANGUAGE DspLanguage { get; set; }
        public bool AutoBackup { get; set; }
        public string BizFileBaseDir { get; set; }
        public string AnnounceFileBaseDir { get; set; }
        public int DisplayTransTaskInterval { get; set; }
        /// <summary>
        /// GroupPath -> EtyInstGroupInfo.
        /// </summary>
        public Hashtable InstGroupInfo { get; set; }
        public string ConfigFileVer { get; set; }
        public string AutoUploadFileDir { get; set; }
        public string CurrAddress { get; set; }
        public long UpdatedISTVer { get; set; }
        public string HomePageUri { get; set; }
        public long UpdateExeVer { get; set; }
        public string UpdateExeUri { get; set; }
        public string MainExeUri { get; set; }
    }
}

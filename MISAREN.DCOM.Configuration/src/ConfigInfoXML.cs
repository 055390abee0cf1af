/*
 * Keeps the program's settings as one in-memory XML tree under a DCOMCfgInfo root, with a private
 * field per setting acting as a typed cache that most getters return. The single instance from
 * GetInstance starts with a tree of defaults built by InitConfigItem. LoadEx then replaces listed
 * nodes with those read from the main file, the backup file or a converted legacy ConfigInfo, and
 * copies the nodes into their fields through updateLocalBuffer. Setters write both the field and
 * the node's value attribute, and some stamp a category time in GlobalBuffer, but nothing reaches
 * disk until Save writes the tree to the main and backup files. The sequence-number methods
 * increment a counter and save at once, and the path properties derive file locations from the
 * group named 00 and from the current date.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using MISAREN.Log;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.Common;


namespace MISAREN.DCOM.Configuration
{
    /// <summary>
    /// 配置文件信息操作类(读取，保存)
    ///     为了做到与DLL Export to COM相适应，调用方代码中对于配置文件的操作从
    ///     ConfigInfo(多次索引)转成ConfigInfoXML(单次索引)
    /// </summary>
    [Serializable]
    public class ConfigInfoXML
    {
        /// <summary>
        /// Root DCOMCfgInfo element of configFile, created by InitConfigItem. Every getter, setter
        /// and helper finds its node by searching from here with SelectSingleNode. A setter whose
        /// path matches no node fails with a NullReferenceException when it reaches Attributes, so
        /// each item a property touches must be one that InitConfigItem appends.
        /// </summary>
        private XmlNode currentConVal;

        #region 对照ConfigInfo类型的字段
        /// <summary>
        /// Each setting has a pair of constants: the element name that InitConfigItem and the Set_
        /// methods create, and an XPath used to find it. The form //DCOMCfgInfo//Name selects the
        /// first element called Name at any depth below the root, in document order. A name reused
        /// inside a collection node therefore resolves to the top-level item only while that item
        /// comes earlier in the tree.
        /// </summary>
        public const string CI_IsDCOMMainPC = "IsDCOMMainPC";
        public const string CI_IsDCOMMainPC_PATH = "//DCOMCfgInfo//IsDCOMMainPC";

        public const string CI_DCOMMainPCAddress = "DCOMMainPCAddress";
        public const string CI_DCOMMainPCAddress_PATH = "//DCOMCfgInfo//DCOMMainPCAddress";

        public const string CI_IsBackupDCOMMainPCSXDBF = "IsBackupDCOMMainPCSXDBF";
        public const string CI_IsBackupDCOMMainPCSXDBF_PATH = "//DCOMCfgInfo//IsBackupDCOMMainPCSXDBF";

        public const string CI_XML_UPDATETIME = "XmlUpdateTime";
        public const string CI_XML_UPDATETIME_PATH = "//DCOMCfgInfo//XmlUpdateTime";

        public const string CI_XML_USER_SXCOUNT = "XMLUSERSXCOUNT";
        public const string CI_XML_USER_SXCOUNT_PATH = "//DCOMCfgInfo//XMLUSERSXCOUNT";

        public const string CI_XML_USER_XXCOUNT = "XMLUSERXXCOUNT";
        public const string CI_XML_USER_XXCOUNT_PATH = "//DCOMCfgInfo//XMLUSERXXCOUNT";

        public const string CI_ZJSXLSNum = "ZJSXLSNum";
        public const string CI_ZJSXLSNum_PATH = "//DCOMCfgInfo//ZJSXLSNum";

        public const string CI_XMLSXLSNum = "XMLSXLSNum";
        public const string CI_XMLSXLSNum_PATH = "//DCOMCfgInfo//XMLSXLSNum";

        public const string CI_XMLSTREAMLSNum = "XMLSTREAMLSNum";
        public const string CI_XMLSTREAMLSNum_PATH = "//DCOMCfgInfo//XMLSTREAMLSNum";

        public const string CI_SSKHSXLSNum = "SSKHSXLSNum";
        public const string CI_SSKHSXLSNum_PATH = "//DCOMCfgInfo//SSKHSXLSNum";

        public const string CI_AutoDnldMDTypeFile = "AutoDnldMDTypeFile";
        public const string CI_AutoDnldMDTypeFile_PATH = "//DCOMCfgInfo//AutoDnldMDTypeFile";

        public const string CI_FJYSXLSNum = "FJYSXLSNum";
        public const string CI_FJYSXLSNum_PATH = "//DCOMCfgInfo//FJYSXLSNum";

        public const string CI_ConfigTime = "CONFIGTIME";
        public const string CI_ConfigTime_PATH = "//DCOMCfgInfo//CONFIGTIME";

        /// <summary>
        /// Attribute that holds every item's value. Collection nodes such as ServerIPAddress,
        /// TypeInfo, MyGroup, BrokerNo and KHDH use it for their child count, and each of their
        /// children uses it for its own value.
        /// </summary>
        public const string XML_DEFAULT_ATT_NAME = "value";
        public const string CI_ROOT_NAME = "DCOMCfgInfo";

        public const string CI_ScanFileInterval = "SCAN_FILE_INTERVAL";
        public const string CI_ScanFileInterval_PATH = "//DCOMCfgInfo//SCAN_FILE_INTERVAL";

        public const string CI_ScanInstInterval = "SCAN_INST_INTERVAL";
        public const string CI_ScanInstInterval_PATH = "//DCOMCfgInfo//SCAN_INST_INTERVAL";

        public const string CI_ReconnectInterval = "RECONNECT_INTERVAL";
        public const string CI_ReconnectInterval_PATH = "//DCOMCfgInfo//RECONNECT_INTERVAL";

        public const string CI_MarketOpenTime = "MARKET_OPEN_TIME";
        public const string CI_MarketOpenTime_PATH = "//DCOMCfgInfo//MARKET_OPEN_TIME";

        public const string CI_MarketCloseTime = "MARKET_CLOSE_TIME";
        public const string CI_MarketCloseTime_PATH = "//DCOMCfgInfo//MARKET_CLOSE_TIME";

        public const string CI_CloseMarketDealFileDataInterval = "CLOSEMARKET_DEAL_FILEDATA_INTERVAL";
        public const string CI_CloseMarketDealFileDataInterval_PATH = "//DCOMCfgInfo//CLOSEMARKET_DEAL_FILEDATA_INTERVAL";

        public const string CI_CloseMarketLenPerDownload = "CLOSEMARKET_LEN_PER_DOWNLOAD";
        public const string CI_CloseMarketLenPerDownload_PATH = "//DCOMCfgInfo//CLOSEMARKET_LEN_PER_DOWNLOAD";

        public const string CI_CloseMarketLenPerUpload = "CLOSEMARKET_LEN_PER_UPLOAD";
        public const string CI_CloseMarketLenPerUpload_PATH = "//DCOMCfgInfo//CLOSEMARKET_LEN_PER_UPLOAD";

        public const string CI_OpenMarketDealFileDataInterval = "OPENMARKET_DEAL_FILEDATA_INTERVAL";
        public const string CI_OpenMarketDealFileDataInterval_PATH = "//DCOMCfgInfo//OPENMARKET_DEAL_FILEDATA_INTERVAL";

        public const string CI_OpenMarketLenPerDownload = "OPENMARKET_LEN_PER_DOWNLOAD";
        public const string CI_OpenMarketLenPerDownload_PATH = "//DCOMCfgInfo//OPENMARKET_LEN_PER_DOWNLOAD";

        public const string CI_OpenMarketLenPerUpload = "OPENMARKET_LEN_PER_UPLOAD";
        public const string CI_OpenMarketLenPerUpload_PATH = "//DCOMCfgInfo//OPENMARKET_LEN_PER_UPLOAD";

        public const string CI_InstPerDownLoad = "INST_PER_DOWNLOAD";
        public const string CI_InstPerDownLoad_PATH = "//DCOMCfgInfo//INST_PER_DOWNLOAD";

        public const string CI_XmlPerUpload = "XML_PER_UPLOAD";
        public const string CI_XmlPerUpload_PATH = "//DCOMCfgInfo//XML_PER_UPLOAD";

        public const string CI_InstPerUpload = "INST_PER_UPLOAD";
        public const string CI_InstPerUpload_PATH = "//DCOMCfgInfo//INST_PER_UPLOAD";

        public const string CI_SSKHInstPerUpload = "SSKH_INST_PER_UPLOAD";
        public const string CI_SSKHInstPerUpload_PATH = "//DCOMCfgInfo//SSKH_INST_PER_UPLOAD";

        public const string CI_ServTimeout = "SERV_TIMEOUT";
        public const string CI_ServTimeout_PATH = "//DCOMCfgInfo//SERV_TIMEOUT";

        public const string CI_ISTCount = "IST_COUNT";
        public const string CI_ISTCount_PATH = "//DCOMCfgInfo//IST_COUNT";

        /// <summary>
        /// Collection item: the node's value attribute is the number of BrokerNoElement children,
        /// and each child carries one string.
        /// </summary>
        public const string CI_BrokerNo = "BrokerNo";
        public const string CI_BrokerNo_PATH = "//DCOMCfgInfo//BrokerNo";


        /// <summary>
        /// Collection item read like BrokerNo: a count on the node and one KHDHElement child per
        /// string.
        /// </summary>
        public const string CI_KHDH = "KHDH";
        public const string CI_KHDH_PATH = "//DCOMCfgInfo//KHDH";

        /// <summary>
        /// Default server hosts. InitConfigItem writes both as IPAddress children of
        /// ServerIPAddress, and the first one also seeds currentIpAddress and the CurrentIPAddress
        /// node.
        /// </summary>
        public const string DEFAUL_IP_ADDRESS = "172.27.2.168";
        public const string DEFAUL_IP_ADDRESS2 = "172.27.130.168";
        /// <summary>
        /// Default ports written by InitConfigItem. The legacy conversion sets Port and GMPort back
        /// to the first two constants instead of taking them from the old configuration.
        /// </summary>
        public const int DEFAULT_PORT = 7031;
        public const int DEFAULT_GMPORT = 7035; //国密加密使用端口
        public const int DEFAULT_MONITOR_PORT = 7131;
        public const int DEFAULT_XMLSTREAMUI_PORT = 7231;
        /// <summary>
        /// Collection item whose children are all named IPAddress; updateLocalBuffer reads them by
        /// iterating the child nodes, so they need no numbering.
        /// </summary>
        public const string CI_ServerIPAddress = "ServerIPAddress";
        public const string CI_ServerIPAddress_PATH = "//DCOMCfgInfo//ServerIPAddress";

        public const string CI_DisplayUserName = "DisplayUserName";
        public const string CI_DisplayUserName_PATH = "//DCOMCfgInfo//DisplayUserName";

        public const string CI_UserName = "UserName";
        public const string CI_UserName_PATH = "//DCOMCfgInfo//UserName";

        /// <summary>
        /// Same value as the userCertificatePath field initializer, and the default InitConfigItem
        /// writes to the UserCertificatePath node.
        /// </summary>
        public const string DEFAUL_USERCERTIFICATEPATH = @"d:\cert\cert.der";
        public const string CI_UserCertificatePath = "UserCertificatePath";
        public const string CI_UserCertificatePath_PATH = "//DCOMCfgInfo//UserCertificatePath";

        /// <summary>
        /// Collection item whose children are numbered TypeInfoElement1, TypeInfoElement2 and so
        /// on, each holding ten value children.
        /// </summary>
        public const string CI_TypeInfo = "TypeInfo";
        public const string CI_TypeInfo_PATH = "//DCOMCfgInfo//TypeInfo";

        public const string CI_MONITOR_PORT = "MonitorPort";
        public const string CI_MONITOR_PORT_PATH = "//DCOMCfgInfo//MonitorPort";

        public const string CI_XMLSTREAMUI_PORT = "XMLStreamUIPort";
        public const string CI_XMLSTREAMUI_PORT_PATH = "//DCOMCfgInfo//XMLStreamUIPort";

        /// <summary>
        /// Collection item whose children are numbered UserElment1, UserElment2 and so on, each
        /// holding UserName, Password and Description children.
        /// </summary>
        public const string CI_XMLSTRMUIUser = "XMLSTRMUIUser";
        public const string CI_XMLSTRMUIUser_PATH = "//DCOMCfgInfo//XMLSTRMUIUser";

        public const string CI_MyGroup = "MyGroup";
        public const string CI_MyGroup_PATH = "//DCOMCfgInfo//MyGroup";

        public const string CI_AutoReconnect = "AutoReconnect";
        public const string CI_AutoReconnect_PATH = "//DCOMCfgInfo//AutoReconnect";

        public const string CI_DspLanguage = "DspLanguage";
        public const string CI_DspLanguage_PATH = "//DCOMCfgInfo//DspLanguage";

        public const string CI_AutoBackup = "AutoBackup";
        public const string CI_AutoBackup_PATH = "//DCOMCfgInfo//AutoBackup";

        public const string CI_SendRate = "SendRate";
        public const string CI_SendRate_PATH = "//DCOMCfgInfo//SendRate";

        public const string CI_RecvRate = "RecvRate";
        public const string CI_RecvRate_PATH = "//DCOMCfgInfo//RecvRate";

        public const string CI_BizFileBaseDir = "BizFileBaseDir";
        public const string CI_BizFileBaseDir_PATH = "//DCOMCfgInfo//BizFileBaseDir";

        public const string CI_UseEKey = "UserEKey";
        public const string CI_UseEKey_PATH = "//DCOMCfgInfo//UserEKey";

        public const string CI_CertMode = "CertMode";
        public const string CI_CertMode_PATH = "//DCOMCfgInfo//CertMode";

        public const string CI_CaCertPath = "CaCertPath";
        public const string CI_CaCert_PATH = "//DCOMCfgInfo//CaCertPath";

        public const string CI_SignCertPath = "SignCertPath";
        public const string CI_SignCert_PATH = "//DCOMCfgInfo//SignCertPath";

        public const string CI_SignKeyPath = "SignKeyPath";
        public const string CI_SignKey_PATH = "//DCOMCfgInfo//SignKeyPath";

        public const string CI_EncCertPath = "EncCertPath";
        public const string CI_EncCert_PATH = "//DCOMCfgInfo//EncCertPath";

        public const string CI_EncKeyPath = "EncKeyPath";
        public const string CI_EncKey_PATH = "//DCOMCfgInfo//EncKeyPath";

        public const string CI_AnnounceFileBaseDir = "AnnounceFileBaseDir";
        public const string CI_AnnounceFileBaseDir_PATH = "//DCOMCfgInfo//AnnounceFileBaseDir";

        public const string CI_DisplayTransTaskInterval = "DisplayTransTaskInterval";
        public const string CI_DisplayTransTaskInterval_PATH = "//DCOMCfgInfo//DisplayTransTaskInterval";

        public const string CI_StoreFileDateCount = "StoreFileDateCount";
        public const string CI_StoreFileDateCount_PATH = "//DCOMCfgInfo//StoreFileDateCount";

        /// <summary>
        /// Collection item whose children are numbered InstGroupElement1, InstGroupElement2 and so
        /// on, one per group, each holding six value children.
        /// </summary>
        public const string CI_InstGroupInfo = "InstGroupInfo";
        public const string CI_InstGroupInfo_PATH = "//DCOMCfgInfo//InstGroupInfo";

        public const string CI_ConfigFileVer = "ConfigFileVer";
        public const string CI_ConfigFileVer_PATH = "//DCOMCfgInfo//ConfigFileVer";

        public const string CI_XMLMSGMAXLEN = "XMLMsgMaxLength";
        public const string CI_XMLMSGMAXLEN_PATH = "//DCOMCfgInfo//XMLMsgMaxLength";

        public const string CI_AutoUploadFileDir = "AutoUploadFileDir";
        public const string CI_AutoUploadFileDir_PATH = "//DCOMCfgInfo//AutoUploadFileDir";

        public const string CI_CurrentIPAddress = "CurrentIPAddress";
        public const string CI_CurrentIPAddress_PATH = "//DCOMCfgInfo//CurrentIPAddress";

        public const string CI_Port = "Port";
        public const string CI_Port_PATH = "//DCOMCfgInfo//Port";

        public const string CI_GMPort = "GMPort";
        public const string CI_GMPort_PATH = "//DCOMCfgInfo//GMPort";

        public const string CI_IsLogXMLData = "IsLogXMLData";
        public const string CI_IsLogXMLData_PATH = "//DCOMCfgInfo//IsLogXMLData";

        public const string CI_BackupTime = "BackupTime";
        public const string CI_BackupTime_PATH = "//DCOMCfgInfo//BackupTime";

        public const string CI_UpdatedISTVer = "UpdatedISTVer";
        public const string CI_UpdatedISTVer_PATH = "//DCOMCfgInfo//UpdatedISTVer";

        public const string CI_HomePageUri = "HomePageUri";
        public const string CI_HomePageUri_PATH = "//DCOMCfgInfo//HomePageUri";

        public const string CI_UpdateExeVer = "UpdateExeVer";
        public const string CI_UpdateExeVer_PATH = "//DCOMCfgInfo//UpdateExeVer";

        public const string CI_UpdateExeUri = "UpdateExeUri";
        public const string CI_UpdateExeUri_PATH = "//DCOMCfgInfo//UpdateExeUri";

        public const string CI_MainExeUri = "MainExeUri";
        public const string CI_MainExeUri_PATH = "//DCOMCfgInfo//MainExeUri";

        public const string CI_RealDebugInfo = "RealDebugInfo";
        public const string CI_RealDebugInfo_PATH = "//DCOMCfgInfo//RealDebugInfo";

        public const string CI_DateTimeFormatShortdate = "DateTimeFormatShortdate";
        public const string CI_DateTimeFormatShortdate_PATH = "//DCOMCfgInfo//DateTimeFormatShortdate";


        private bool realDebugInfo;
        public bool RealDebugInfo
        {
            get { return realDebugInfo; }
            set
            {
                realDebugInfo = value;
                // Pattern shared by the typed properties below: the getter returns the cached
                // field, the setter updates the field and writes value.ToString() into the node's
                // value attribute. A setter never saves; the change stays in memory until Save.
                // Booleans are written as True or False, which bool.Parse in updateLocalBuffer
                // reads back without regard to case.
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_RealDebugInfo_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        #endregion

        #region 待扩充属性定义
        /// <summary>
        /// Ten is written by InitConfigItem as the LSPrefix of group 01, and the FJYInstFZLSBS
        /// getter compares the 00 group's prefix with it to choose its random branch. It also seeds
        /// istCount and the ISTCount node.
        /// </summary>
        public const int IST_COUNT_DEFAULT = 10; //登录IST个数默认10个
        private string sskhsxLsNum = "";
        public string SSKHSXLSNum
        {
            get { return sskhsxLsNum; }
            set
            {
                sskhsxLsNum = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_SSKHSXLSNum_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// Starts at IST_COUNT_DEFAULT, and updateLocalBuffer sets it back to that before parsing,
        /// so an unparsable ISTCount node is rewritten as 10 on every load.
        /// </summary>
        private int istCount = IST_COUNT_DEFAULT; //ergodic需要的变量
        public int ISTCount
        {
            get { return istCount; }
            set
            {
                istCount = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_ISTCount_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        private bool isBackupDCOMMainPCSXDBF; //是否备份DCOM主键点上的SX库
        /// <summary>
        /// The field starts at -1 while InitConfigItem writes 0 to the node. updateLocalBuffer sets
        /// the field to 0 before parsing, so after LoadEx a node that fails to parse is repaired to
        /// 0, not -1.
        /// </summary>
        private int zjsxLsNum = -1;
        public int ZJSXLSNum
        {
            get { return zjsxLsNum; }
            set
            {
                zjsxLsNum = value;
                this.currentConVal.SelectSingleNode(CI_ZJSXLSNum_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// 获取XMLStream系统最大内部流水号（系统级）
        /// </summary>
        /// <returns></returns>
        public int GetMaxXMLStreamLSNum()
        {
            // Same as the overload below with logging turned on.
            return GetMaxXMLStreamLSNum(true);
        }
        /// <summary>
        /// 获取XMLStream系统最大内部流水号（系统级）
        /// </summary>
        /// <param name="_displayLog">是否显示日志信息</param>
        /// <returns></returns>
        public int GetMaxXMLStreamLSNum(bool _displayLog)
        {
            // Only the log line depends on the flag; the increment and the save happen in every
            // case.
            if (_displayLog)
            {
                ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.DEBUG, "XMLStreamLSNum:" + XMLStreamLSNum);
            }
            // Reserves the next number: read the counter, add one, store it through the property
            // so the node and the DcomCfg_LSNum_Type time in GlobalBuffer change, then save both
            // files before returning. With XMLStreamLSNum at 41 the call stores and returns 42.
            // The value from Save is not checked, so the number is returned whether or not the
            // files were written.
            int retMaxLSNum = XMLStreamLSNum;
            retMaxLSNum++;
            XMLStreamLSNum = retMaxLSNum;
            this.Save();
            return retMaxLSNum;
        }
        /// <summary>
        /// 获取XML系统最大外部共享流水号（系统级）
        /// </summary>
        /// <returns></returns>
        public int GetMaxXMLSXLSNum()
        {
            ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.DEBUG, "XMLSXLSNum:" + XMLSXLSNum);
            // Same increment-and-save sequence as the stream counter, but
            // GlobalBuffer.ChangeXMLMaxLSNum receives the new value before the property stores it,
            // and the XMLSXLSNum setter stamps no update time. From 100 the call stores and
            // returns 101.
            int retMaxLSNum = XMLSXLSNum;
            retMaxLSNum++;
            GlobalBuffer.GetInstance().ChangeXMLMaxLSNum(retMaxLSNum);
            XMLSXLSNum = retMaxLSNum;
            this.Save();
            return retMaxLSNum;
        }

        /// <summary>
        /// Reserves num numbers in one step and returns the last one of the block: from 100 with
        /// num 5 it stores and returns 105, so 101 to 105 are not produced by later calls. A num of
        /// zero returns the current value again and saves, and a negative num moves the counter
        /// back.
        /// </summary>
        public int GetMaxXMLSXLSNum(int num)
        {
            ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.DEBUG, "XMLSXLSNum:" + XMLSXLSNum);
            int retMaxLSNum = XMLSXLSNum;
            retMaxLSNum = retMaxLSNum + num;
            GlobalBuffer.GetInstance().ChangeXMLMaxLSNum(retMaxLSNum);
            XMLSXLSNum = retMaxLSNum;
            this.Save();
            return retMaxLSNum;
        }
        /// <summary>
        /// Initialized to -1, but updateLocalBuffer sets it to 0 before parsing, so the value seen
        /// after LoadEx is the node's number or 0.
        /// </summary>
        private int xmlStreamLsNum = -1;
        public int XMLStreamLSNum
        {
            get { return xmlStreamLsNum; }
            set
            {
                xmlStreamLsNum = value;
                this.currentConVal.SelectSingleNode(CI_XMLSTREAMLSNum_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
                // Every assignment to the stream counter, including the one in
                // GetMaxXMLStreamLSNum, marks the sequence-number category as changed in
                // GlobalBuffer's DcomCfgUpdateTime table.
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_LSNum_Type"] = DateTime.Now;
            }
        }
        /// <summary>
        /// Initialized to -1 and reset to 0 by updateLocalBuffer before parsing, like the stream
        /// counter above.
        /// </summary>
        private int xmlsxLsNum = -1;
        public int XMLSXLSNum
        {
            get { return xmlsxLsNum; }
            set
            {
                xmlsxLsNum = value;
                this.currentConVal.SelectSingleNode(CI_XMLSXLSNum_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// Plain string item: updateLocalBuffer copies the node text into it without parsing, so
        /// any text, including an empty one, is accepted.
        /// </summary>
        private string fjySxLsNum = "";
        public string FJYSXLSNum
        {
            get { return fjySxLsNum; }
            set
            {
                fjySxLsNum = value;
                this.currentConVal.SelectSingleNode(CI_FJYSXLSNum_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value;
            }
        }
        /// <summary>
        /// configTime has no setter; UpdateConfigTime is the only public way to change it and, like
        /// the setters, writes the node without saving.
        /// </summary>
        DateTime configTime = DateTime.MinValue;
        public void UpdateConfigTime(DateTime _value)
        {
            configTime = _value;
            // Written in the current culture's default date and time format, the same one
            // DateTime.Parse uses when updateLocalBuffer reads it back.
            this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_ConfigTime_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = _value.ToString();
        }
        public DateTime ConfigTime
        {
            get { return configTime; }
        }
        /// <summary>
        /// XML部分的配置文件最后修改时间
        /// </summary>
        DateTime XMLUpdateTime = DateTime.MinValue;
        public DateTime XMLLastUpdateTime
        {
            get { return XMLUpdateTime; }
            set
            {
                XMLUpdateTime = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_XML_UPDATETIME_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// 是否是DCOM主键点
        /// </summary>
        private bool isDCOMMainPC = true;
        /// <summary>
        /// Defaults to true here and in InitConfigItem, and updateLocalBuffer also resets it to
        /// true before parsing.
        /// </summary>
        public bool IsDCOMMainPC
        {
            get { return isDCOMMainPC; }
            set
            {
                isDCOMMainPC = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_IsDCOMMainPC_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// 是否是备份DCOM主键点上的SX库
        /// </summary>
        public bool IsBackupDCOMMainPCSXDBF
        {
            // The backing field has no initializer, so it reads false until LoadEx has run
            // updateLocalBuffer.
            get { return isBackupDCOMMainPCSXDBF; }
            set
            {
                isBackupDCOMMainPCSXDBF = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_IsBackupDCOMMainPCSXDBF_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// DCOM主键点地址
        /// </summary>
        private string _DCOMMainPCAddress = "";
        public string DCOMMainPCAddress
        {
            get { return _DCOMMainPCAddress; }
            set
            {
                _DCOMMainPCAddress = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_DCOMMainPCAddress_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// DateTime.MinValue until loaded; InitConfigItem writes MinValue as text and
        /// updateLocalBuffer parses it back to the same value.
        /// </summary>
        DateTime backupTime = DateTime.MinValue;
        public DateTime BackupTime
        {
            get { return backupTime; }
            set
            {
                backupTime = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_BackupTime_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private bool autoDnldMDTypeFile = false;
        public bool AutoDnldMDTypeFile
        {
            get { return autoDnldMDTypeFile; }
            set
            {
                autoDnldMDTypeFile = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_AutoDnldMDTypeFile_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
                // Marks the DcomCfg_Other_Type category. The setters that stamp the same key are
                // AutoDnldMDTypeFile, IsLogXMLData, AutoBackup, SendRate, RecvRate,
                // StoreFileDateCount and UseEKey.
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            }
        }

        /// <summary>
        /// The three interval defaults here (5000, 4000, 10000) match the node defaults
        /// InitConfigItem writes, so field and node agree before the first load.
        /// </summary>
        private int scanFileInterval = 5000;
        public int SCAN_FILE_INTERVAL
        {
            get { return scanFileInterval; }
            set
            {
                scanFileInterval = value;
                this.currentConVal.SelectSingleNode(CI_ScanFileInterval_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private int scanInstInterval = 4000;
        public int SCAN_INST_INTERVAL
        {
            get { return scanInstInterval; }
            set
            {
                scanInstInterval = value;
                this.currentConVal.SelectSingleNode(CI_ScanInstInterval_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private int reconnectInterval = 10000;
        public int RECONNECT_INTERVAL
        {
            get { return reconnectInterval; }
            set
            {
                reconnectInterval = value;
                this.currentConVal.SelectSingleNode(CI_ReconnectInterval_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        /// <summary>
        /// Market hours are stored as DateTime values on year 1, month 1, day 1 so that only the
        /// time of day takes part in the window tests below: 08:00 to 15:30 by default.
        /// </summary>
        private DateTime marketOpenTime = new DateTime(1, 1, 1, 8, 0, 0);
        private DateTime marketCloseTime = new DateTime(1, 1, 1, 15, 30, 0);

        /// <summary>
        /// Pairs of close-market and open-market values; DEAL_FILEDATA_INTERVAL, LEN_PER_DOWNLOAD
        /// and LEN_PER_UPLOAD pick one of each pair from the current time.
        /// </summary>
        private int closeMarketDealFileDataInterval = 100;
        private int closeMarketLenPerDownload = 10000;
        private int closeMarketLenPerUpload = 10000;
        private int openMarketDealFileDataInterval = 1000;
        /// <summary>
        /// 1024 * 4 is 4096, the same number InitConfigItem writes to both open-market length
        /// nodes.
        /// </summary>
        private int openMarketLenPerDownload = 1024 * 4;
        private int openMarketLenPerUpload = 1024 * 4;
        public int DEAL_FILEDATA_INTERVAL
        {
            get
            {
                DateTime now = DateTime.Now;
                // Drops today's date by rebuilding the current time on year 1, month 1, day 1, so
                // it can be compared with the stored market times, which carry that date when they
                // come from InitConfigItem or from a node that kept it.
                DateTime nowLocalTime = new DateTime(1, 1, 1, now.Hour, now.Minute, now.Second);

                // Both bounds are exclusive: at 10:15:00 the open-market value (1000 by default)
                // is returned, while at exactly 08:00:00 or 15:30:00 the close-market value (100)
                // is. If the stored open time is not earlier than the close time, no moment lies
                // strictly between them and the close-market value is always returned.
                if (nowLocalTime > MARKET_OPEN_TIME && nowLocalTime < MARKET_CLOSE_TIME)
                    return OPENMARKET_DEAL_FILEDATA_INTERVAL;

                return CLOSEMARKET_DEAL_FILEDATA_INTERVAL;
            }
        }
        public int LEN_PER_DOWNLOAD
        {
            get
            {
                DateTime now = DateTime.Now;
                DateTime nowLocalTime = new DateTime(1, 1, 1, now.Hour, now.Minute, now.Second);

                // Same window test as DEAL_FILEDATA_INTERVAL; with defaults the result is 4096
                // inside the window and 10000 outside it.
                if (nowLocalTime > MARKET_OPEN_TIME && nowLocalTime < MARKET_CLOSE_TIME)
                    return OPENMARKET_LEN_PER_DOWNLOAD;

                return CLOSEMARKET_LEN_PER_DOWNLOAD;
            }
        }
        public int LEN_PER_UPLOAD
        {
            get
            {
                DateTime now = DateTime.Now;
                DateTime nowLocalTime = new DateTime(1, 1, 1, now.Hour, now.Minute, now.Second);

                // Same window test again, choosing between the open-market and close-market upload
                // lengths.
                if (nowLocalTime > MARKET_OPEN_TIME && nowLocalTime < MARKET_CLOSE_TIME)
                    return this.OPENMARKET_LEN_PER_UPLOAD;

                return this.CLOSEMARKET_LEN_PER_UPLOAD;
            }
        }

        /// <summary>
        /// The window tests compare full DateTime values against a year-1 time, so a value set here
        /// needs year 1, month 1, day 1 for the comparison to depend on the time of day alone; a
        /// later date makes the current time never exceed it.
        /// </summary>
        public DateTime MARKET_OPEN_TIME
        {
            get { return marketOpenTime; }
            set
            {
                marketOpenTime = value;
                this.currentConVal.SelectSingleNode(CI_MarketOpenTime_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        /// <summary>
        /// Same date-part rule as MARKET_OPEN_TIME; the close time is the upper, exclusive bound of
        /// the window.
        /// </summary>
        public DateTime MARKET_CLOSE_TIME
        {
            get { return marketCloseTime; }
            set
            {
                marketCloseTime = value;
                this.currentConVal.SelectSingleNode(CI_MarketCloseTime_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        public int CLOSEMARKET_DEAL_FILEDATA_INTERVAL
        {
            get { return closeMarketDealFileDataInterval; }
            set
            {
                closeMarketDealFileDataInterval = value;
                this.currentConVal.SelectSingleNode(CI_CloseMarketDealFileDataInterval_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        public int CLOSEMARKET_LEN_PER_DOWNLOAD
        {
            get { return closeMarketLenPerDownload; }
            set
            {
                closeMarketLenPerDownload = value;
                this.currentConVal.SelectSingleNode(CI_CloseMarketLenPerDownload_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        public int CLOSEMARKET_LEN_PER_UPLOAD
        {
            get { return closeMarketLenPerUpload; }
            set
            {
                closeMarketLenPerUpload = value;
                this.currentConVal.SelectSingleNode(CI_CloseMarketLenPerUpload_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        public int OPENMARKET_DEAL_FILEDATA_INTERVAL
        {
            get { return openMarketDealFileDataInterval; }
            set
            {
                openMarketDealFileDataInterval = value;
                this.currentConVal.SelectSingleNode(CI_OpenMarketDealFileDataInterval_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        public int OPENMARKET_LEN_PER_DOWNLOAD
        {
            get { return openMarketLenPerDownload; }
            set
            {
                openMarketLenPerDownload = value;
                this.currentConVal.SelectSingleNode(CI_OpenMarketLenPerDownload_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        public int OPENMARKET_LEN_PER_UPLOAD
        {
            get { return openMarketLenPerUpload; }
            set
            {
                openMarketLenPerUpload = value;
                this.currentConVal.SelectSingleNode(CI_OpenMarketLenPerUpload_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private int instPerDownload = 30;
        public int INST_PER_DOWNLOAD
        {
            get { return instPerDownload; }
            set
            {
                instPerDownload = value;
                this.currentConVal.SelectSingleNode(CI_InstPerDownLoad_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// Defaults to MAX_FILE_TASK, 300, the same number InitConfigItem writes and
        /// updateLocalBuffer resets to before parsing.
        /// </summary>
        private int sskhInstPerUpload = MAX_FILE_TASK;
        public int SSKH_INST_PER_UPLOAD
        {
            get { return sskhInstPerUpload; }
            set
            {
                sskhInstPerUpload = value;
                this.currentConVal.SelectSingleNode(CI_SSKHInstPerUpload_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// The field starts at 1 while InitConfigItem writes 30 to the node. updateLocalBuffer does
        /// not reset it first, so on the first load a node that fails to parse is rewritten with 1,
        /// and on later loads with the previous value.
        /// </summary>
        private int xmlPerUpload = 1;
        public int XML_PER_UPLOAD
        {
            get { return xmlPerUpload; }
            set
            {
                xmlPerUpload = value;
                this.currentConVal.SelectSingleNode(CI_XmlPerUpload_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        private int instPerUpload = 30;
        public int INST_PER_UPLOAD
        {
            get { return instPerUpload; }
            set
            {
                instPerUpload = value;
                this.currentConVal.SelectSingleNode(CI_InstPerUpload_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// 5 * 60 * 1000 is 300000, the same number InitConfigItem writes to the ServTimeout node.
        /// </summary>
        private int servTimeout = 5 * 60 * 1000;
        public int SERV_TIMEOUT
        {
            get { return servTimeout; }
            set
            {
                servTimeout = value;
                this.currentConVal.SelectSingleNode(CI_ServTimeout_PATH).Attributes[XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        /// <summary>
        /// Null until a KHDH node with children is loaded or Set_KHDH is called; CheckKHDH treats
        /// null as no match.
        /// </summary>
        private string[] khdhs;
        /// <summary>
        /// Linear search with string ==, so matching is ordinal and case-sensitive, and a null
        /// argument matches only a null entry. With entries A and B, CheckKHDH("B") returns true
        /// after two comparisons and CheckKHDH("b") returns false.
        /// </summary>
        public bool CheckKHDH(string _khdh)
        {
            bool isCheck = false;
            if (khdhs == null)
            {
                return isCheck;
            }
            foreach (string s in khdhs)
            {
                if (s == _khdh)
                {
                    isCheck = true;
                    break;
                }
            }
            return isCheck;
        }
        /// <summary>
        /// Returns the stored array itself; editing its elements changes the cache but not the XML,
        /// which only changes through Set_KHDH.
        /// </summary>
        public string[] Get_KHDH()
        {
            return khdhs;
        }
        public void Set_KHDH(string[] _KHDH)
        {
            // The field takes the argument even when it is null or empty, but only a non-empty
            // array rewrites the node. After Set_KHDH(null) the getter returns null while the KHDH
            // node keeps its old children, so the next LoadEx brings them back.
            khdhs = _KHDH;
            if (_KHDH == null || _KHDH.Length == 0)
            {
                return;
            }
            else
            {
                // Builds a replacement KHDH element whose value attribute is the count and whose
                // children are KHDHElement nodes, one per string in array order; duplicate strings
                // are written as separate children.
                XmlElement xeTypeInfo = configFile.CreateElement(ConfigInfoXML.CI_KHDH);
                xeTypeInfo.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _KHDH.Length.ToString());
                foreach (string s in _KHDH)
                {
                    XmlElement xeKeyNode = configFile.CreateElement("KHDHElement");
                    xeKeyNode.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, s);
                    xeTypeInfo.AppendChild(xeKeyNode);
                }
                // The new element is inserted after the old one before the old one is removed, so
                // the item keeps its place among the root's children; the descendant paths depend
                // on document order, and the saved file keeps its layout.
                XmlElement xeCon = this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_KHDH_PATH) as XmlElement;
                XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                xeConParent.InsertAfter(xeTypeInfo, xeCon);
                xeConParent.RemoveChild(xeCon);
            }
        }

        /// <summary>
        /// Null until a BrokerNo node with children is loaded or Set_BrokerNoConfigValue is given
        /// an array.
        /// </summary>
        private string[] brokerNo;
        public string[] Get_BrokerNoConfigValue()
        {
            return brokerNo;
        }
        /// <summary>
        /// Same rules as Set_KHDH: the field always takes the argument, and only a non-empty array
        /// replaces the BrokerNo node, here with BrokerNoElement children.
        /// </summary>
        public void Set_BrokerNoConfigValue(string[] _brokerNo)
        {
            brokerNo = _brokerNo;
            if (_brokerNo == null || _brokerNo.Length == 0)
            {
                return;
            }
            else
            {
                XmlElement xeTypeInfo = configFile.CreateElement(ConfigInfoXML.CI_BrokerNo);
                xeTypeInfo.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _brokerNo.Length.ToString());
                foreach (string s in _brokerNo)
                {
                    XmlElement xeKeyNode = configFile.CreateElement("BrokerNoElement");
                    xeKeyNode.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, s);
                    xeTypeInfo.AppendChild(xeKeyNode);
                }
                XmlElement xeCon = this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_BrokerNo_PATH) as XmlElement;
                XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                xeConParent.InsertAfter(xeTypeInfo, xeCon);
                xeConParent.RemoveChild(xeCon);
            }
        }

        /// <summary>
        /// Filled by updateLocalBuffer, which clears and refills this list object in place on each
        /// load.
        /// </summary>
        List<String> serverIpAddress = new List<string>();
        public List<String> Get_ServerIPAddressConfigValue()
        {
            return serverIpAddress;
        }
        public void Set_ServerIPAddressConfigValue(List<string> _serverIpAddress)
        {
            // The caller's list object itself is stored, so the caller and this class share it; a
            // later LoadEx clears and refills that same list.
            serverIpAddress = _serverIpAddress;
            // An empty or null list leaves the node unchanged while the field still takes the
            // argument, and the DcomCfg_NetCfg_Type time below is stamped in every case.
            if (_serverIpAddress == null || _serverIpAddress.Count == 0)
            {
            }
            else
            {
                // Rebuilt with a count attribute and one IPAddress child per entry, in list order,
                // then swapped in at the old node's position as in Set_KHDH.
                XmlElement xeServerIPAddress = configFile.CreateElement(ConfigInfoXML.CI_ServerIPAddress);
                xeServerIPAddress.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _serverIpAddress.Count.ToString());
                foreach (string s in _serverIpAddress)
                {
                    XmlElement xeKeyNode = configFile.CreateElement("IPAddress");
                    xeKeyNode.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, s);
                    xeServerIPAddress.AppendChild(xeKeyNode);
                }
                XmlElement xeCon = this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_ServerIPAddress_PATH) as XmlElement;
                XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                xeConParent.InsertAfter(xeServerIPAddress, xeCon);
                xeConParent.RemoveChild(xeCon);
            }
            GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_NetCfg_Type"] = DateTime.Now;
        }

        /// <summary>
        /// The URI fields below hold the same defaults that InitConfigItem writes to their nodes,
        /// and updateLocalBuffer copies the node text back without checking it.
        /// </summary>
        private string mainExeUri = "http://www.portal.example/ICSP/Update.exe";//主程序URI
        public string MainExeUri
        {
            get { return mainExeUri; }
            set
            {
                mainExeUri = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_MainExeUri_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string updateExeUri = "http://www.portal.example/ICSP/Update.exe";//更新程序URI
        public string UpdateExeUri
        {
            get { return updateExeUri; }
            set
            {
                updateExeUri = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_UpdateExeUri_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        /// <summary>
        /// The field default matches the UpdateExeVer node default; updateLocalBuffer parses the
        /// node with long.Parse and writes this value back if that fails.
        /// </summary>
        private long updateExeVer = 20040201;//更新程序版本号
        public long UpdateExeVer
        {
            get { return updateExeVer; }
            set
            {
                updateExeVer = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_UpdateExeVer_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        public const long MainExeVer = 20250306;

        /// <summary>
        /// 0 until loaded; parsed with long.Parse, with the current value written back when the
        /// node cannot be parsed.
        /// </summary>
        private long updatedISTVer = 0;
        public long UpdatedISTVer
        {
            get { return updatedISTVer; }
            set
            {
                updatedISTVer = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_UpdatedISTVer_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private string homePageUri = "http://www.portal.example";//网站首页URI
        public string HomePageUri
        {
            get { return homePageUri; }
            set
            {
                homePageUri = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_HomePageUri_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string displayUserName = "";//显示用户名
        public string DisplayUserName
        {
            get { return displayUserName; }
            set
            {
                displayUserName = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_DisplayUserName_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }
        private bool isLogXMLData = true;
        /// <summary>
        /// Stamps the DcomCfg_Other_Type category in GlobalBuffer on every assignment.
        /// </summary>
        public bool IsLogXMLData
        {
            get { return isLogXMLData; }
            set
            {
                isLogXMLData = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_IsLogXMLData_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            }
        }
        private string userName = "";//登陆用户名
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_UserName_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string userCertificatePath = @"d:\cert\cert.der";//用户证书
        public string UserCertificatePath
        {
            get { return userCertificatePath; }
            set
            {
                userCertificatePath = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_UserCertificatePath_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        /// <summary>
        /// Keyed by the value attribute of each TypeInfoElementN child. updateLocalBuffer clears
        /// and refills it in place; the setter stores the caller's dictionary object.
        /// </summary>
        private Dictionary<string, FileTypeConfig> typeInfo = new Dictionary<string, FileTypeConfig>();
        public Dictionary<string, FileTypeConfig> Get_TypeInfoConfigValue()
        {
            return typeInfo;
        }
        /// <summary>
        /// Appends a child element named _nameOfValueNode with its value in the value attribute.
        /// The element is changed in place through the reference; nothing new is assigned to the
        /// ref parameter. The child is created by configFile because only nodes owned by that
        /// document can be appended into its tree.
        /// </summary>
        void addValueNodeOfKeyNoe(ref XmlElement _keyNode, string _nameOfValueNode, string _valueOfValueNode)
        {
            XmlElement xeValueNode = configFile.CreateElement(_nameOfValueNode);
            xeValueNode.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _valueOfValueNode);
            _keyNode.AppendChild(xeValueNode);
        }
        public void Set_TypeInfoConfigValue(Dictionary<string, FileTypeConfig> _typeInfo)
        {
            typeInfo = _typeInfo;
            // A null or empty dictionary only replaces the field; the TypeInfo node keeps its
            // previous children.
            if (_typeInfo == null || _typeInfo.Count == 0)
            {
                return;
            }
            else
            {
                XmlElement xeTypeInfo = configFile.CreateElement(ConfigInfoXML.CI_TypeInfo);
                xeTypeInfo.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _typeInfo.Count.ToString());
                int i = 1;
                foreach (KeyValuePair<string, FileTypeConfig> entry in _typeInfo)
                {
                    //处理Key节点
                    XmlElement xeKeyNode = configFile.CreateElement("TypeInfoElement" + i.ToString());
                    // Children are numbered TypeInfoElement1, TypeInfoElement2 and so on in
                    // dictionary enumeration order because updateLocalBuffer builds an XPath from
                    // each child's name, and two children with one name would resolve to the same
                    // first node. The dictionary key goes into the child's value attribute and
                    // becomes the key again on reload.
                    xeKeyNode.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, entry.Key);
                    i++;
                    //在Key节点下写值
                    addValueNodeOfKeyNoe(ref xeKeyNode, "AutoUpload", entry.Value.AutoUpload.ToString());
                    // Ten value children are written per type; updateLocalBuffer reads the same
                    // ten names back, parsing AutoUpload, Enabled and IsUpload as bool and
                    // Deadline and priority as int.
                    addValueNodeOfKeyNoe(ref xeKeyNode, "CheckField", entry.Value.CheckField);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "Deadline", entry.Value.Deadline.ToString());
                    addValueNodeOfKeyNoe(ref xeKeyNode, "Enabled", entry.Value.Enabled.ToString());
                    addValueNodeOfKeyNoe(ref xeKeyNode, "FileDir", entry.Value.FileDir);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "FileName", entry.Value.FileName);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "FileStructStr", entry.Value.FileStructStr);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "IsUpload", entry.Value.IsUpload.ToString());
                    addValueNodeOfKeyNoe(ref xeKeyNode, "OKFilePath", entry.Value.OKFilePath);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "priority", entry.Value.priority.ToString());
                    //添加节点到父节点下
                    xeTypeInfo.AppendChild(xeKeyNode);
                }
                // The new TypeInfo element takes the old node's position, as in Set_KHDH.
                XmlElement xeCon = this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_TypeInfo_PATH) as XmlElement;
                XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                xeConParent.InsertAfter(xeTypeInfo, xeCon);
                xeConParent.RemoveChild(xeCon);
            }
        }

        /// <summary>
        /// Cleared and refilled in place by updateLocalBuffer from the MyGroupElement children; the
        /// setter stores the caller's list object.
        /// </summary>
        List<String> myGroup = new List<string>();
        public List<string> Get_MyGroupConfigValue()
        {
            return myGroup;
        }
        public void Set_MyGroupConfigValue(List<string> _myGroup)
        {
            myGroup = _myGroup;
            if (_myGroup == null || _myGroup.Count == 0)
                return;
            else
            {
                // All children share the name MyGroupElement because updateLocalBuffer reads them
                // through getChildValues, which walks child nodes instead of looking them up by
                // path.
                XmlElement xeMyGroup = configFile.CreateElement(ConfigInfoXML.CI_MyGroup);
                xeMyGroup.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _myGroup.Count.ToString());
                if (_myGroup != null)
                {
                    foreach (string s in _myGroup)
                    {
                        XmlElement xeKeyNode = configFile.CreateElement("MyGroupElement");
                        xeKeyNode.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, s);
                        xeMyGroup.AppendChild(xeKeyNode);
                    }
                }
                XmlElement xeCon = this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_MyGroup_PATH) as XmlElement;
                XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                xeConParent.InsertAfter(xeMyGroup, xeCon);
                xeConParent.RemoveChild(xeCon);
            }
        }


        private bool autoReconnect = true;
        public bool AutoReconnect
        {
            get { return autoReconnect; }
            set
            {
                autoReconnect = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_AutoReconnect_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        /// <summary>
        /// 读取XML路径
        /// </summary>
        public string XMLISFPath
        {
            get
            {
                string retVal = "";
                // This returns the key of the "00" group, which updateLocalBuffer sets to
                // GroupPath. It returns an empty string when there is no such group, so the paths
                // built from it are bare file names.
                foreach (KeyValuePair<string, EtyInstGroupInfo> entry in this.Get_InstGroupInfoConfigValue())
                {
                    EtyInstGroupInfo egif = entry.Value;
                    // string.Compare with default arguments compares with the current culture and
                    // is case-sensitive; ISTDBFPath makes the same test with ==, which is ordinal.
                    // The loop stops at the first group named 00 in dictionary enumeration order.
                    if (string.Compare("00", egif.GroupName) == 0)
                    {
                        retVal = entry.Key;
                        break;
                    }
                }
                return retVal;
            }
        }
        /// <summary>
        /// 读取IST路径
        /// </summary>
        public string ISTDBFPath
        {
            get
            {
                // Same lookup as XMLISFPath, so both properties return the same directory: the key
                // of the first group named 00, or an empty string when there is none.
                string retVal = "";
                foreach (KeyValuePair<string, EtyInstGroupInfo> entry in this.Get_InstGroupInfoConfigValue())
                {
                    EtyInstGroupInfo egif = entry.Value;
                    if (egif.GroupName == "00")
                    {
                        retVal = entry.Key;
                        break;
                    }
                }
                return retVal;
            }
        }

        public string SSKHSXPath
        {
            get
            {
                // This and the similar properties below join a fixed file name to the "00" group
                // directory. They return the bare file name, such as "SJSKW.dbf", when that
                // directory is empty.
                return Path.Combine(this.ISTDBFPath, "SJSKW.dbf");
            }
        }

        public string SSKHXXPath
        {
            get
            {
                return Path.Combine(this.ISTDBFPath, "SJSKB.dbf");
            }
        }
        public string FJYSXPath
        {
            get
            {
                return Path.Combine(this.ISTDBFPath, "FJYBS.dbf");
            }
        }
        public string FJYXXPath
        {
            get
            {
                return Path.Combine(this.ISTDBFPath, "FJYQR.dbf");
            }
        }
        public string ISTSXPath
        {
            get
            {
                return Path.Combine(this.ISTDBFPath, "ZJSXK.dbf");
            }
        }
        public string ISTXXPath
        {
            get
            {
                return Path.Combine(this.ISTDBFPath, "ZJXXK.dbf");
            }
        }
        public string XMLSXPath
        {
            get
            {
                // The XML file paths are built on XMLISFPath, which resolves to the same directory
                // as ISTDBFPath.
                return Path.Combine(this.XMLISFPath, "XMLSX.isf");
            }
        }
        public string XMLSXDailyPath
        {
            get
            {
                // The daily file name comes from DCOMSystemBizFlag; only the directory is chosen
                // here.
                return Path.Combine(this.XMLISFPath, DCOMSystemBizFlag.XMLSXFILE_DAILYNAME);
            }
        }
        public string XMLXXPath
        {
            get
            {
                return Path.Combine(this.XMLISFPath, "XMLXX.isf");
            }
        }
        public string XMLXXDailyPath
        {
            get
            {
                return Path.Combine(this.XMLISFPath, DCOMSystemBizFlag.XMLXXFILE_DAILYNAME);
            }
        }

        //display language
        private DSPLANGUAGE dspLanguage = DSPLANGUAGE.LANGUAGE_SCH;
        public DSPLANGUAGE DspLanguage
        {
            get { return dspLanguage; }
            set
            {
                dspLanguage = value;
                // Stored as the enum's integer. updateLocalBuffer casts the parsed int back to
                // DSPLANGUAGE, and an integer that names no member is kept as is.
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_DspLanguage_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = ((int)value).ToString();
            }
        }
        //AutoBackup
        private bool autoBackup = true;
        public bool AutoBackup
        {
            get { return autoBackup; }
            set
            {
                autoBackup = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_AutoBackup_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
                // Stamps the DcomCfg_Other_Type category, like the other setters in that group.
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            }
        }

        //当前发送数据率
        private int sendRate = 0;
        public int SendRate
        {
            get { return sendRate; }
            set
            {
                sendRate = value;
                // The legacy conversion sets SendRate and RecvRate to zero, so both setters stamp
                // the DcomCfg_Other_Type time during that conversion too.
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_SendRate_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            }
        }
        //当前接收数据率
        private int recvRate = 0;
        public int RecvRate
        {
            get { return recvRate; }
            set
            {
                recvRate = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_RecvRate_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            }
        }


        /// <summary>
        /// Application.StartupPath is read when the single instance is built, so the default
        /// directory follows the executable's folder.
        /// </summary>
        private string bizFileBaseDir = Application.StartupPath + "\\File";
        public string BizFileBaseDir
        {
            get { return bizFileBaseDir; }
            set
            {
                bizFileBaseDir = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_BizFileBaseDir_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        public string BizFileDir
        {
            get
            {
                // Calls GetInstance instead of using this; since the constructor is private and
                // GetInstance keeps one instance, both are the same object. The folder name
                // follows DateTimeFormatShortDate, yyyy-M-d by default, so month and day have no
                // leading zeros and the folder changes at local midnight.
                string dateFormat = ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
                string retVar = BizFileBaseDir + "\\" + DateTime.Now.ToString(dateFormat);
                return retVar;
            }
        }

        private string announceFileBaseDir = Application.StartupPath + "\\Announce";
        public String AnnounceFileBaseDir
        {
            get { return announceFileBaseDir; }
            set
            {
                announceFileBaseDir = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_AnnounceFileBaseDir_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string istUploadFileBaseDir = Application.StartupPath + "\\ISTUpload";
        /// <summary>
        /// Read-only and backed by no node, so it is always the ISTUpload folder under the program
        /// directory.
        /// </summary>
        public string ISTUploadFileBaseDir
        {
            get { return istUploadFileBaseDir; }
        }

        private string datetimeFormatShortDate = "yyyy-M-d";//短日期格式显示
        public string DateTimeFormatShortDate
        {
            // Unlike the other getters this one reads the node on every call, so the field only
            // serves as the fallback that updateLocalBuffer writes back when the node is empty.
            get { return this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_DateTimeFormatShortdate_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value; }
            set
            {
                datetimeFormatShortDate = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_DateTimeFormatShortdate_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private int displayTransTaskInterval = 5;//ms
        public int DisplayTransTaskInterval
        {
            get { return displayTransTaskInterval; }
            set
            {
                displayTransTaskInterval = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_DisplayTransTaskInterval_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        /// <summary>
        /// 0 until loaded; the legacy conversion also sets it to 0 instead of copying it.
        /// </summary>
        private int storeFileDateCount = 0;//日数
        public int StoreFileDateCount
        {
            get { return storeFileDateCount; }
            set
            {
                storeFileDateCount = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_StoreFileDateCount_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            }
        }
        /// <summary>
        /// Cleared and refilled in place by updateLocalBuffer; the setter below stores the caller's
        /// list object.
        /// </summary>
        List<EtyXMLSTRMUIUser> xmlStrmUIUserInfo = new List<EtyXMLSTRMUIUser>();
        public List<EtyXMLSTRMUIUser> Get_XMLSTRMUIUserInfo()
        {
            return xmlStrmUIUserInfo;
        }
        public void Set_XMLSTRMUserInfo(List<EtyXMLSTRMUIUser> _xmlStrmUIUserInfo)
        {
            xmlStrmUIUserInfo = _xmlStrmUIUserInfo;
            // Any non-null list passes this test, including an empty one, which writes an
            // XMLSTRMUIUser node with value 0 and no children. A null list only replaces the
            // field. The DcomCfg_XMLCfg_Type time is stamped in both cases.
            if (_xmlStrmUIUserInfo != null && 0 <= _xmlStrmUIUserInfo.Count)
            {
                XmlElement xmlStrmUIUser = configFile.CreateElement(ConfigInfoXML.CI_XMLSTRMUIUser);
                xmlStrmUIUser.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _xmlStrmUIUserInfo.Count.ToString());
                int i = 1;
                foreach (EtyXMLSTRMUIUser tmpEntity in _xmlStrmUIUserInfo)
                {
                    // Children are numbered UserElment1, UserElment2 and so on for the same
                    // path-lookup reason as TypeInfoElementN, each holding UserName, Password and
                    // Description children. Because UserName is reused here, the top-level
                    // UserName item must stay earlier in the tree for //DCOMCfgInfo//UserName to
                    // find it.
                    XmlElement xeKeyNode = configFile.CreateElement("UserElment" + i.ToString());
                    i++;
                    addValueNodeOfKeyNoe(ref xeKeyNode, ConfigInfoXML.CI_UserName, tmpEntity.UserName);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "Password", tmpEntity.Password);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "Description", tmpEntity.Description);
                    xmlStrmUIUser.AppendChild(xeKeyNode);
                }
                XmlElement xeCon = this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_XMLSTRMUIUser_PATH) as XmlElement;
                XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                xeConParent.InsertAfter(xmlStrmUIUser, xeCon);
                xeConParent.RemoveChild(xeCon);
            }
            GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_XMLCfg_Type"] = DateTime.Now;
        }

        /// <summary>
        /// The setter stores the caller's dictionary and keys as given; only a load rebuilds the
        /// keys from the stored groups.
        /// </summary>
        private Dictionary<string, EtyInstGroupInfo> instGroupInfo = new Dictionary<string, EtyInstGroupInfo>();
        public Dictionary<string, EtyInstGroupInfo> Get_InstGroupInfoConfigValue()
        {
            return instGroupInfo;
        }
        public void Set_InstGroupInfoConfigValue(Dictionary<string, EtyInstGroupInfo> _instGrpInfo)
        {
            instGroupInfo = _instGrpInfo;
            if (_instGrpInfo == null || _instGrpInfo.Count == 0)
            {
                return;
            }
            else
            {
                XmlElement xeInstGroup = configFile.CreateElement(ConfigInfoXML.CI_InstGroupInfo);
                // The dictionary key is not written, only the six members of each group, so on
                // reload the key is rebuilt from GroupPath. Two groups that share a GroupPath
                // collapse into one entry on reload, the later child winning.
                xeInstGroup.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _instGrpInfo.Count.ToString());
                int i = 1;
                foreach (KeyValuePair<string, EtyInstGroupInfo> entry in _instGrpInfo)
                {
                    //处理Key节点
                    XmlElement xeKeyNode = configFile.CreateElement("InstGroupElement" + i.ToString());
                    i++;
                    //在Key节点下写值
                    addValueNodeOfKeyNoe(ref xeKeyNode, "DBF", entry.Value.DBF);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "Description", entry.Value.Description);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "GroupName", entry.Value.GroupName);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "GroupPath", entry.Value.GroupPath);
                    addValueNodeOfKeyNoe(ref xeKeyNode, "IsCheckInst", entry.Value.IsCheckInst.ToString());
                    // LSPrefix is stored as the enum's integer and read back by casting the parsed
                    // int.
                    addValueNodeOfKeyNoe(ref xeKeyNode, "LSPrefix", ((int)entry.Value.LSPrefix).ToString());
                    //添加节点到父节点下
                    xeInstGroup.AppendChild(xeKeyNode);
                }
                XmlElement xeCon = this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_InstGroupInfo_PATH) as XmlElement;
                XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                xeConParent.InsertAfter(xeInstGroup, xeCon);
                xeConParent.RemoveChild(xeCon);
            }
        }

        #endregion
        #region new方式中未使用变量
        public string ISTUploadFileDir
        {
            // Same dated-folder rule as BizFileDir, under the ISTUpload directory.
            get { return istUploadFileBaseDir + "\\" + DateTime.Now.ToString(ConfigInfoXML.GetInstance().DateTimeFormatShortDate); }
        }

        private string voucherFileDir = Path.Combine(Application.StartupPath, "ISTDailyData");
        public string VoucherFileDir
        {
            get { return voucherFileDir; }
        }

        public string SSKHInstFZLSBS_ERRORVAL
        {
            // The SSKH properties forward to the FJY ones, so both read one prefix from the 00
            // group.
            get { return this.FJYInstFZLSBS_ERRORVAL; }
        }

        public string SSKHInstFZLSBS
        {
            get { return this.FJYInstFZLSBS; }
        }

        public string FJYInstFZLSBS_ERRORVAL
        {
            // Each read calls the FJYInstFZLSBS getter again; when that getter picks a random
            // prefix, this value and FJYInstFZLSBS_STARTVAL can carry different prefixes. With
            // prefix A the result is A-000001.
            get { return this.FJYInstFZLSBS + "-000001"; }
        }

        public string FJYInstFZLSBS
        {
            get
            {
                string retVal = "";
                Dictionary<string, EtyInstGroupInfo> etyintGroups = this.Get_InstGroupInfoConfigValue();
                // TYPE_XML is the prefix used when no group is named 00, which is the case before
                // LoadEx fills instGroupInfo; InitConfigItem calls this getter at that stage.
                LS_VALUE_TYPE validPfx = LS_VALUE_TYPE.TYPE_XML;
                foreach (KeyValuePair<string, EtyInstGroupInfo> entry in etyintGroups)
                {
                    EtyInstGroupInfo etyVar = entry.Value;
                    if ("00" == etyVar.GroupName)
                    {
                        validPfx = etyVar.LSPrefix;
                        break;
                    }
                }

                // A new Random is created on every read and two branches draw from it, so repeated
                // reads can return different prefixes.
                Random ran = new Random();
                // The 00 group's prefix is compared with IST_COUNT_DEFAULT cast to LS_VALUE_TYPE,
                // the number InitConfigItem writes as group 01's LSPrefix. In that case one of ten
                // consecutive values starting at TYPE_ERGODIC_START is chosen, since ran.Next(10)
                // gives 0 to 9, and it is returned as its decimal digits.
                if ((LS_VALUE_TYPE)IST_COUNT_DEFAULT == validPfx)
                {
                    //ergodic 0-(IST_COUNT_DEFAULT)
                    validPfx = (LS_VALUE_TYPE)((int)LS_VALUE_TYPE.TYPE_ERGODIC_START + ran.Next(IST_COUNT_DEFAULT));

                    retVal = ((int)validPfx).ToString();
                }
                else if (LS_VALUE_TYPE.TYPE_LARGE_FE == validPfx)
                {
                    //large fe 11-62
                    validPfx = (LS_VALUE_TYPE)((int)LS_VALUE_TYPE.TYPE_DCOM + ran.Next(52));
                    // Here and in the last branch the prefix is the one-character text of the
                    // value (a letter). The ergodic branches return the digit.
                    retVal = EtyLSNumPrefix.ConvertLSValueToString(validPfx);
                }
                else if (validPfx >= LS_VALUE_TYPE.TYPE_ERGODIC_START && validPfx <= LS_VALUE_TYPE.TYPE_ERGODIC_END)
                {
                    //ergodic 0-(IST_COUNT_DEFAULT)
                    retVal = ((int)validPfx).ToString();
                }
                else
                {
                    // Any other prefix, TYPE_XML included, is converted as it stands. The
                    // TYPE_LARGE_FE branch above first picks one of 52 consecutive values starting
                    // at TYPE_DCOM, since ran.Next(52) gives 0 to 51, before the same conversion,
                    // and a prefix inside the ergodic range is returned as its digits.
                    retVal = EtyLSNumPrefix.ConvertLSValueToString(validPfx);
                }
                return retVal;
            }
            set
            {
                // Converts the string with ConvertStringToLSValue, assigns it to the first group
                // named 00 and rewrites the whole InstGroupInfo node from the dictionary. With no
                // 00 group nothing is assigned but the node is still rewritten from the current
                // dictionary, or left alone if that dictionary is empty.
                Dictionary<string, EtyInstGroupInfo> etyintGroups = this.Get_InstGroupInfoConfigValue();
                foreach (KeyValuePair<string, EtyInstGroupInfo> entry in etyintGroups)
                {
                    EtyInstGroupInfo etyVar = entry.Value;
                    if ("00" == etyVar.GroupName)
                    {
                        etyVar.LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue(value);
                        break;
                    }
                }
                this.Set_InstGroupInfoConfigValue(etyintGroups);
            }
        }

        public string SSKHInstFZLSBS_STARTVAL
        {
            get { return this.FJYInstFZLSBS_STARTVAL; }
        }

        public string FJYInstFZLSBS_STARTVAL
        {
            // The prefix followed by seven zeros: with prefix A this is A0000000, eight
            // characters, the same as FJYLSNumLen when the prefix is one character.
            get { return (this.FJYInstFZLSBS + "0000000"); }
        }
        public const int ISTInstLSNum_STARTVAL = 0;
        public const int XMLInstLSNum_STARTVAL = 0;
        public const int XMLStreamLSNum_STARTVAL = 0;
        public const int FJYLSNumLen = 8;


        /// <summary>
        /// 1024 * 64 is 65536, the value InitConfigItem writes to the XMLMsgMaxLength node.
        /// </summary>
        private int MaxLenOfXMLMsg = 1024 * 64;
        public int XMLMsgMaxLen
        {
            get { return MaxLenOfXMLMsg; }
            set
            {
                MaxLenOfXMLMsg = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_XMLMSGMAXLEN_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        /// <summary>
        /// Same default as the ConfigFileVer node; updateLocalBuffer copies the node text back
        /// without checking it.
        /// </summary>
        private string configFileVer = "2.0";
        public string ConfigFileVer
        {
            get { return configFileVer; }
            set
            {
                configFileVer = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_ConfigFileVer_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        // 保存文件的目录
        private string fjyFileDir = Path.Combine(Application.StartupPath, "ISTDailyData");
        public string FJYFileDir
        {
            get { return fjyFileDir; }
        }

        public string TodayFoldOfISTDailyData
        {
            // Uses DateTimeFormatShortDate, so the dated folder name matches the one BizFileDir
            // and AnnounceFileDir build.
            get { return Path.Combine(fjyFileDir, DateTime.Now.ToString(DateTimeFormatShortDate)); }
        }

        public string XMLFileDir
        {
            // XML subfolder of the same ISTDailyData directory that VoucherFileDir points to.
            get { return Path.Combine(this.fjyFileDir, "XML"); }
        }

        private string updateFileDir = Application.StartupPath + "\\OnlineUpdateFiles";
        public string UpdateFileDir
        {
            get { return updateFileDir; }
        }

        // 用于传递文件的目录
        public static string SendFileDir = Application.StartupPath + "\\Send";

        public string AnnounceFileDir
        {
            get
            {
                // Same dated-folder rule as BizFileDir, under AnnounceFileBaseDir.
                string dateFormat = ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
                string retVar = AnnounceFileBaseDir + "\\" + DateTime.Now.ToString(dateFormat);
                return retVar;
            }
        }

        /// <summary>
        /// Ends with a backslash; LogFilePath inserts it in front of the file name.
        /// </summary>
        string logFileDir = Application.StartupPath + "\\Log\\";
        public string LogFileDir
        {
            get { return logFileDir; }
        }

        public string LogFilePath
        {
            // Uses Replace on literal {0} and {1} markers rather than string.Format. The date part
            // is always yyyyMMdd, whatever DateTimeFormatShortDate holds, so the log file name
            // changes daily.
            get { return "{0}\\ISCP{1}.log".Replace("{0}", this.LogFileDir).Replace("{1}", DateTime.Now.ToString("yyyyMMdd")); }
        }

        public const string SUFFIX_UPLOADFILE_READYFLAG = ".RDY";
        public const string SUFFIX_UPLOADFILE_TRANSINGFLAG = ".TX";
        public const string SUFFIX_UPLOADFILE_OKFLAG = ".OK";
        public const string SUFFIX_UPLOADFILE_FAILFLAG = ".FAIL";

        private string autoUploadFileDir = Application.StartupPath + "\\AutoUpload";
        public string AutoUploadFileDir
        {
            get { return autoUploadFileDir; }
            set
            {
                autoUploadFileDir = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_AutoUploadFileDir_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        /// <summary>
        /// Starts at the first default host; updateLocalBuffer copies the CurrentIPAddress node
        /// text into it without checking.
        /// </summary>
        private string currentIpAddress = ConfigInfoXML.DEFAUL_IP_ADDRESS;
        public string CurrentIPAddress
        {
            get { return currentIpAddress; }
            set
            {
                currentIpAddress = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_CurrentIPAddress_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
                // Marks the network category, the same key Set_ServerIPAddressConfigValue stamps.
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_NetCfg_Type"] = DateTime.Now;
            }
        }

        private int port = DEFAULT_PORT;
        public int Port
        {
            get { return port; }
            set
            {
                port = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_Port_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private int gmport = DEFAULT_GMPORT;
        public int GMPort
        {
            get { return gmport; }
            set
            {
                gmport = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_GMPort_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }
        private int monitorPort = DEFAULT_MONITOR_PORT;
        public int MonitorPort
        {
            get { return monitorPort; }
            set
            {
                monitorPort = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_MONITOR_PORT_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private int xmlStreamUIPort = DEFAULT_XMLSTREAMUI_PORT;
        public int XMLStreamUIPort
        {
            get { return xmlStreamUIPort; }
            set
            {
                xmlStreamUIPort = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_XMLSTREAMUI_PORT_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        private bool useEKey = true;
        public bool UseEKey
        {
            get { return useEKey; }
            set
            {
                useEKey = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_UseEKey_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
                // Also stamps DcomCfg_Other_Type; updateLocalBuffer resets useEKey to true before
                // parsing its node.
                GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            }
        }
        private int certMode = 0;
        public int CertMode
        {
            get { return certMode; }
            set
            {
                certMode = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_CertMode_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value.ToString();
            }
        }

        /// <summary>
        /// The certificate and key paths default to files in a cer folder under the program
        /// directory and are copied from their nodes without checks on load.
        /// </summary>
        private string caCertPath = Application.StartupPath + "\\cer\\ca.pem";
        public string CaCertPath
        {
            get { return caCertPath; }
            set
            {
                caCertPath = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_CaCert_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string signCertPath = Application.StartupPath + "\\cer\\sign.pem";
        public string SignCertPath
        {
            get { return signCertPath; }
            set
            {
                signCertPath = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_SignCert_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string encCertPath = Application.StartupPath + "\\cer\\enc.pem";
        public string EncCertPath
        {
            get { return encCertPath; }
            set
            {
                encCertPath = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_EncCert_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string signKeyPath = Application.StartupPath + "\\cer\\sign.key";
        public string SignKeyPath
        {
            get { return signKeyPath; }
            set
            {
                signKeyPath = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_SignKey_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }

        private string encKeyPath = Application.StartupPath + "\\cer\\enc.key";
        public string EncKeyPath
        {
            get { return encKeyPath; }
            set
            {
                encKeyPath = value;
                this.currentConVal.SelectSingleNode(ConfigInfoXML.CI_EncKey_PATH).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = value;
            }
        }
        #endregion

        #region configInfoMTClone
        /// <summary>
        /// File names looked up in the configuration directory and, on first use, in the program
        /// directory, from which doLoadConfigFile moves them.
        /// </summary>
        public const string ISCPConfigFileName = "DCOMConfig.Cfg";
        public const string ISCPConfigBakFileName = "DCOMConfig.bak";

        //ISCP configuration file
        public static string ISCPConfigFilePath
        {
            // DCOMSystemBizFlag.ConfigFileDir supplies the directory; Save writes this file first
            // and then the backup.
            get { return DCOMSystemBizFlag.ConfigFileDir + "\\" + ISCPConfigFileName; }
        }

        public static string ISCPConfigBackupFilePath
        {
            get { return DCOMSystemBizFlag.ConfigFileDir + "\\" + ISCPConfigBakFileName; }
        }

        /// <summary>
        /// Wildcard pattern for log file names, DCOM*.log unless changed at run time through the
        /// static setter.
        /// </summary>
        private static string iscpLogWildName = "DCOM*.log";
        public static string IscpLogWildName
        {
            get { return iscpLogWildName; }
            set { iscpLogWildName = value; }
        }
        #endregion

        #region 变量不来自配置文件
        /// <summary>
        /// 下载XML报文任务中的两次下载请求时间间隔
        /// </summary>
        public const string GET_FILE_TASK_INTERVAL = "get.file.task.interval";
        public const string GET_INSTRUCTION_INTERVAL = "get.instruction.interval";
        public const string AUTO_CONNECT_INTERVAL = "auto.connect.interval";
        public const string PROCESS_FILE_DATA_INTERVAL = "process.file.data.interval";
        public const string UPLOAD_FILE_DATA_LEN = "upload.file.data.len";
        public const string UPLOAD_INSTRUCTION_COUNT = "upload.instruction.count";
        public const string UPLOAD_XMLMESSAGE_COUNT = "upload.xmlmessage.count";
        public const string UPLOAD_SSKH_INSTRUCTION_COUNT = "upload.SSKH.instruction.count";
        public const string DOWNLOAD_INSTRUCTION_COUNT = "download.instruction.count";
        public const string MAIN_PROGRAM_URL = "main.program.url";//主程序URI
        public const string MAIN_PROGRAM_VERSION = "main.program.version";//主程序版本号
        public const string UPDATE_PROGRAM_URL = "update.program.url";//更新程序URI
        public const string UPDATE_PROGRAM_VERSION = "update.program.version";//更新程序版本号
        public const string DOWNLOAD_FILE_DATA_LEN = "download.file.data.len";//单个数据包大小
        public const string SERVER_ADDRESS = "server.address";//应用服务器地质列表
        public const string SERVICE_TIMEOUT = "service.timeout";//超时时限
        public const string HOMEPAGE_URL = "homepage.url";//网站首页URI
        public const string MY_GROUP = "my.groups";//用户特定组号
        public const string MAIL_SERVER_ADDRESS = "mail.server.address";//SMTP邮件服务器地址
        public const string MARKET_SERVICE_TIME = "market.service.time";//开市收市时间
        public const string UPDATED_IST_VERSION = "updated.ist.version";//最近一次更新的IST文件版本号


        public const string MARKET_OPENCLOSE_TIME = "process.file.markettime";
        public const char MARKET_OPENCLOSE_TIME_SEPARATOR = '#';

        /// <summary>
        /// Year, month and day 1, the date part InitConfigItem and the market-window properties put
        /// on time-of-day values.
        /// </summary>
        public const int SYSTEM_DEFAUL_YEAER = 1;
        public const int SYSTEM_DEFAUL_MONTH = 1;
        public const int SYSTEM_DEFAUL_DAY = 1;


        public const string CLOSEMARKET_PROCESS_FILE_DATA_INTERVAL = "process.file.data.interval.close";
        public const string CLOSEMARKET_DOWNLOAD_FILE_DATA_LEN = "download.file.data.len.close";
        public const string CLOSEMARKET_UPLOAD_FILE_DATA_LEN = "upload.file.data.len.close";

        public const string IST_COUNT = "ist.count";

        public const string XML_MSG_MAXLEN = "xml.msg.maxlength";

        //每次任务管理模块从下载XXX队列中取最大个数
        public const int MAX_FILE_TASK = 300;


        //校验错误类型的最大数量
        public const int MAX_ERR_TYPE = 100;

        //取得文件类型的最大数量
        public const int MAX_FILE_TYPE = 100;
        public const string ErrMsgName = "ErrMsg.xml";//错误代码和错误信息的给定文件

        //主循环单位时间
        public const int MAIN_WORKLOOP_INTEVAL = 50;//毫秒
        public const int MARKETSERVICETIME_INTEVAL = 300000;//5*60*1000 //检查是否开市是5分钟 ms
        public const int GC_INTEVAL = 30000;//30*1000//30秒 ms


        #endregion

        #region 配置文件的加载与保存
        /// <summary>
        /// The whole configuration as one XmlDocument. It is declared late in the class, but
        /// instance field initializers run in textual order before the constructor body, so it
        /// exists when the constructor calls InitConfigItem.
        /// </summary>
        private XmlDocument configFile = new XmlDocument();

        /// <summary>
        /// Paths that ReadConfigFile copies from a file. It has to match the items InitConfigItem
        /// appends: a path listed but never created is skipped on load, and an item created but not
        /// listed keeps its current value whatever the file holds. It is a public, writable array,
        /// so changing its entries changes what the next load imports.
        /// </summary>
        public string[] CI_PATH_LIST = new string[]
        {
            CI_ZJSXLSNum_PATH, CI_FJYSXLSNum_PATH, CI_ConfigTime_PATH, CI_AutoDnldMDTypeFile_PATH,
            CI_ScanFileInterval_PATH, CI_ScanInstInterval_PATH, CI_ReconnectInterval_PATH,
            CI_MarketOpenTime_PATH, CI_MarketCloseTime_PATH,
            CI_CloseMarketDealFileDataInterval_PATH, CI_CloseMarketLenPerDownload_PATH, CI_CloseMarketLenPerUpload_PATH,
            CI_OpenMarketDealFileDataInterval_PATH, CI_OpenMarketLenPerDownload_PATH, CI_OpenMarketLenPerUpload_PATH,
            CI_InstPerDownLoad_PATH, CI_InstPerUpload_PATH, CI_ServTimeout_PATH, CI_BrokerNo_PATH,
            CI_ServerIPAddress_PATH, CI_DisplayUserName_PATH, CI_UserName_PATH, CI_UserCertificatePath_PATH,
            CI_TypeInfo_PATH, CI_MyGroup_PATH, CI_AutoReconnect_PATH, CI_DspLanguage_PATH, CI_AutoBackup_PATH,
            CI_SendRate_PATH, CI_RecvRate_PATH, CI_BizFileBaseDir_PATH, CI_AnnounceFileBaseDir_PATH,
            CI_DateTimeFormatShortdate_PATH, CI_DisplayTransTaskInterval_PATH, CI_StoreFileDateCount_PATH,
            CI_InstGroupInfo_PATH, CI_ConfigFileVer_PATH, CI_AutoUploadFileDir_PATH, CI_CurrentIPAddress_PATH,
            CI_Port_PATH, CI_GMPort_PATH, CI_UpdatedISTVer_PATH, CI_HomePageUri_PATH, CI_UpdateExeVer_PATH,
            CI_UpdateExeUri_PATH, CI_MainExeUri_PATH, CI_RealDebugInfo_PATH, CI_KHDH_PATH, CI_SSKHSXLSNum_PATH,
            CI_UseEKey_PATH, CI_CertMode_PATH, CI_CaCert_PATH, CI_SignCert_PATH, CI_SignKey_PATH,
            CI_EncCert_PATH, CI_EncKey_PATH, CI_BackupTime_PATH, CI_SSKHInstPerUpload_PATH,
            CI_MONITOR_PORT_PATH, CI_XMLSTREAMUI_PORT_PATH, CI_IsLogXMLData_PATH, CI_XMLSTRMUIUser_PATH,
            CI_XMLSXLSNum_PATH, CI_ISTCount_PATH, CI_XmlPerUpload_PATH, CI_XML_USER_SXCOUNT_PATH,
            CI_XML_USER_XXCOUNT_PATH, CI_XML_UPDATETIME_PATH, CI_IsDCOMMainPC_PATH,
            CI_IsBackupDCOMMainPCSXDBF_PATH, CI_DCOMMainPCAddress_PATH, CI_XMLSTREAMLSNum_PATH,
            CI_XMLMSGMAXLEN_PATH
        };

        /// <summary>
        /// Set on the first GetInstance call and kept for the life of the process.
        /// </summary>
        private static ConfigInfoXML instance = null;

        private ConfigInfoXML()
        {
            // Builds only the default tree; values come from the file once LoadEx is called.
            InitConfigItem();
        }

        public static ConfigInfoXML GetInstance()
        {
            // Lazy creation on first use, so the default tree is built the first time any caller
            // asks for the instance.
            if (instance == null)
            {
                instance = new ConfigInfoXML();
            }
            return instance;
        }

        /// <summary>
        /// 在根节点下添加一个配置项节点
        /// </summary>
        private XmlElement appendConfigNode(string _nodeName, string _value)
        {
            XmlElement xeNode = configFile.CreateElement(_nodeName);
            xeNode.SetAttribute(ConfigInfoXML.XML_DEFAULT_ATT_NAME, _value);
            // Appends at the end of the root, so InitConfigItem's call order is the order of items
            // in the tree and in saved files.
            this.currentConVal.AppendChild(xeNode);
            return xeNode;
        }

        /// <summary>
        /// 生成带默认值的配置节点
        /// </summary>
        private void InitConfigItem()
        {
            // Creates the root and attaches it to configFile. This runs from the constructor
            // before anything else touches currentConVal, and every setter depends on the nodes
            // created below.
            currentConVal = configFile.CreateElement(ConfigInfoXML.CI_ROOT_NAME);
            configFile.AppendChild(currentConVal);

            appendConfigNode(CI_ZJSXLSNum, "0");

            // InstGroupInfo starts with two groups, 00 and 01, under numbered element names so
            // updateLocalBuffer's path lookups stay distinct. 00 gets TYPE_XML as LSPrefix; 01
            // gets IST_COUNT_DEFAULT, the number the FJYInstFZLSBS getter tests for on the 00
            // group.
            XmlElement xeInstGroup = appendConfigNode(CI_InstGroupInfo, "2");
            XmlElement xeSysGroup = configFile.CreateElement("InstGroupElement1");
            addValueNodeOfKeyNoe(ref xeSysGroup, "LSPrefix", ((int)LS_VALUE_TYPE.TYPE_XML).ToString());
            addValueNodeOfKeyNoe(ref xeSysGroup, "IsCheckInst", true.ToString());
            addValueNodeOfKeyNoe(ref xeSysGroup, "GroupPath", DCOMSystemBizFlag.DefaultInstFileDir);
            addValueNodeOfKeyNoe(ref xeSysGroup, "GroupName", "00");
            addValueNodeOfKeyNoe(ref xeSysGroup, "Description", "系统分组");
            addValueNodeOfKeyNoe(ref xeSysGroup, "DBF", "FJYBS.dbf;FJYQR.dbf;ZJSXK.dbf;ZJXXK.dbf;SJSKW.dbf;SJSKB.dbf");
            xeInstGroup.AppendChild(xeSysGroup);
            XmlElement xeUserGroup = configFile.CreateElement("InstGroupElement2");
            addValueNodeOfKeyNoe(ref xeUserGroup, "LSPrefix", IST_COUNT_DEFAULT.ToString());
            addValueNodeOfKeyNoe(ref xeUserGroup, "IsCheckInst", true.ToString());
            addValueNodeOfKeyNoe(ref xeUserGroup, "GroupPath", DCOMSystemBizFlag.DefaultUserInstFileDir);
            addValueNodeOfKeyNoe(ref xeUserGroup, "GroupName", "01");
            addValueNodeOfKeyNoe(ref xeUserGroup, "Description", "用户应用分组");
            addValueNodeOfKeyNoe(ref xeUserGroup, "DBF", "FJYBS.dbf;FJYQR.dbf;ZJSXK.dbf;ZJXXK.dbf;SJSKW.dbf;SJSKB.dbf");
            xeInstGroup.AppendChild(xeUserGroup);

            // FJYInstFZLSBS_STARTVAL runs while instGroupInfo is still empty, so the getter starts
            // from TYPE_XML, not from the groups written just above.
            appendConfigNode(CI_FJYSXLSNum, FJYInstFZLSBS_STARTVAL);
            // The default ConfigTime is the moment the instance is built.
            appendConfigNode(CI_ConfigTime, DateTime.Now.ToString());
            appendConfigNode(CI_AutoDnldMDTypeFile, false.ToString());
            appendConfigNode(CI_ScanFileInterval, "5000");
            appendConfigNode(CI_ScanInstInterval, "4000");
            appendConfigNode(CI_ReconnectInterval, "10000");
            appendConfigNode(CI_MarketOpenTime, new DateTime(1, 1, 1, 8, 0, 0).ToString());
            appendConfigNode(CI_MarketCloseTime, new DateTime(1, 1, 1, 15, 30, 0).ToString());
            appendConfigNode(CI_CloseMarketDealFileDataInterval, "100");
            appendConfigNode(CI_CloseMarketLenPerDownload, "10000");
            appendConfigNode(CI_CloseMarketLenPerUpload, "10000");
            appendConfigNode(CI_OpenMarketDealFileDataInterval, "1000");
            appendConfigNode(CI_OpenMarketLenPerDownload, "4096");
            appendConfigNode(CI_OpenMarketLenPerUpload, "4096");
            appendConfigNode(CI_InstPerDownLoad, "30");
            appendConfigNode(CI_InstPerUpload, "30");
            appendConfigNode(CI_ServTimeout, "300000");
            // BrokerNo, TypeInfo, MyGroup, KHDH and XMLSTRMUIUser start as count 0 with no
            // children, so getChildValues and the loops in updateLocalBuffer find nothing in them
            // until a file or setter adds entries.
            appendConfigNode(CI_BrokerNo, "0");

            // ServerIPAddress starts with a count of 2 and one IPAddress child for each default
            // host.
            XmlElement xeServerIP = appendConfigNode(CI_ServerIPAddress, "2");
            XmlElement xeIPNode = configFile.CreateElement("IPAddress");
            xeIPNode.SetAttribute(XML_DEFAULT_ATT_NAME, DEFAUL_IP_ADDRESS);
            xeServerIP.AppendChild(xeIPNode);
            xeIPNode = configFile.CreateElement("IPAddress");
            xeIPNode.SetAttribute(XML_DEFAULT_ATT_NAME, DEFAUL_IP_ADDRESS2);
            xeServerIP.AppendChild(xeIPNode);

            appendConfigNode(CI_DisplayUserName, "");
            // UserName is appended well before XMLSTRMUIUser, whose user children also contain
            // UserName elements; //DCOMCfgInfo//UserName returns the first match in document
            // order, so this order keeps it on the top-level item.
            appendConfigNode(CI_UserName, "DemoUser");
            appendConfigNode(CI_UserCertificatePath, DEFAUL_USERCERTIFICATEPATH);
            appendConfigNode(CI_TypeInfo, "0");
            appendConfigNode(CI_MyGroup, "0");
            appendConfigNode(CI_AutoReconnect, true.ToString());
            appendConfigNode(CI_DspLanguage, "0");
            appendConfigNode(CI_AutoBackup, true.ToString());
            appendConfigNode(CI_SendRate, "0");
            appendConfigNode(CI_RecvRate, "0");
            appendConfigNode(CI_BizFileBaseDir, Application.StartupPath + "\\File");
            appendConfigNode(CI_AnnounceFileBaseDir, Application.StartupPath + "\\Announce");
            appendConfigNode(CI_DateTimeFormatShortdate, "yyyy-M-d");
            appendConfigNode(CI_DisplayTransTaskInterval, "5");
            appendConfigNode(CI_StoreFileDateCount, "0");
            appendConfigNode(CI_ConfigFileVer, "2.0");
            appendConfigNode(CI_AutoUploadFileDir, Application.StartupPath + "\\AutoUpload");
            appendConfigNode(CI_CurrentIPAddress, DEFAUL_IP_ADDRESS);
            appendConfigNode(CI_Port, DEFAULT_PORT.ToString());
            appendConfigNode(CI_GMPort, DEFAULT_GMPORT.ToString());
            appendConfigNode(CI_UpdatedISTVer, "0");
            appendConfigNode(CI_HomePageUri, "http://www.portal.example");
            appendConfigNode(CI_UpdateExeVer, "20040201");
            appendConfigNode(CI_UpdateExeUri, "http://www.portal.example/ICSP/Update.exe");
            appendConfigNode(CI_MainExeUri, "http://www.portal.example/ICSP/Update.exe");
            appendConfigNode(CI_RealDebugInfo, false.ToString());
            appendConfigNode(CI_KHDH, "0");
            // Like the FJY default, computed from TYPE_XML because instGroupInfo is still empty.
            appendConfigNode(CI_SSKHSXLSNum, SSKHInstFZLSBS_STARTVAL);
            appendConfigNode(CI_UseEKey, true.ToString());
            appendConfigNode(CI_CertMode, "0");
            appendConfigNode(CI_CaCertPath, Application.StartupPath + "\\cer\\ca.pem");
            appendConfigNode(CI_SignCertPath, Application.StartupPath + "\\cer\\sign.pem");
            appendConfigNode(CI_EncCertPath, Application.StartupPath + "\\cer\\enc.pem");
            appendConfigNode(CI_SignKeyPath, Application.StartupPath + "\\cer\\sign.key");
            appendConfigNode(CI_EncKeyPath, Application.StartupPath + "\\cer\\enc.key");
            // DateTime.MinValue written as text; updateLocalBuffer parses it back to MinValue
            // under the same culture.
            appendConfigNode(CI_BackupTime, DateTime.MinValue.ToString());
            appendConfigNode(CI_SSKHInstPerUpload, "300");
            appendConfigNode(CI_MONITOR_PORT, DEFAULT_MONITOR_PORT.ToString());
            appendConfigNode(CI_XMLSTREAMUI_PORT, DEFAULT_XMLSTREAMUI_PORT.ToString());
            appendConfigNode(CI_IsLogXMLData, true.ToString());
            appendConfigNode(CI_XMLSTRMUIUser, "0");
            appendConfigNode(CI_XMLSXLSNum, "0");
            appendConfigNode(CI_ISTCount, IST_COUNT_DEFAULT.ToString());
            appendConfigNode(CI_XmlPerUpload, "30");
            appendConfigNode(CI_XML_USER_SXCOUNT, "0");
            appendConfigNode(CI_XML_USER_XXCOUNT, "0");
            appendConfigNode(CI_XML_UPDATETIME, DateTime.MinValue.ToString());
            appendConfigNode(CI_IsDCOMMainPC, true.ToString());
            appendConfigNode(CI_IsBackupDCOMMainPCSXDBF, false.ToString());
            appendConfigNode(CI_DCOMMainPCAddress, "");
            appendConfigNode(CI_XMLSTREAMLSNum, "0");
            // Uses the field's current value, 65536, since field initializers have already run.
            appendConfigNode(CI_XMLMSGMAXLEN, MaxLenOfXMLMsg.ToString());
        }

        /// <summary>
        /// 读取配置文件，用文件中的节点替换默认节点
        /// </summary>
        public bool ReadConfigFile(string _fileFullName, ref string _errMsg)
        {
            // A separate document is used so a file that fails to load leaves the current tree
            // untouched.
            XmlDocument xdFile = new XmlDocument();
            // With no resolver the load does not fetch external DTDs or entities.
            xdFile.XmlResolver = null;
            try
            {
                xdFile.Load(_fileFullName);
            }
            catch (Exception ex)
            {
                // The load error message goes back through _errMsg; the later false return leaves
                // _errMsg as it was.
                _errMsg = ex.Message;
                return false;
            }
            // Only the document's first child node is used, as an element, for every lookup. If
            // that first child is not an element, xeRoot is null and the next call throws, which
            // doLoadConfigFile catches and reports as a failed load.
            XmlElement xeRoot = xdFile.FirstChild as XmlElement;
            XmlElement xeCfgInfo = xeRoot.SelectSingleNode("//" + ConfigInfoXML.CI_ROOT_NAME) as XmlElement;
            if (xeCfgInfo == null)
            {
                return false;
            }
            // Each listed path is looked up in the file and in the current tree. Where both exist,
            // the file's node is imported deep and put in the current node's place, so its whole
            // subtree, children included, replaces it. Items missing from the file keep their
            // current nodes.
            foreach (string path in CI_PATH_LIST)
            {
                XmlElement xeFileNode = xeRoot.SelectSingleNode(path) as XmlElement;
                XmlElement xeCon = this.currentConVal.SelectSingleNode(path) as XmlElement;
                if (xeFileNode != null && xeCon != null)
                {
                    XmlElement xeConParent = xeCon.ParentNode as XmlElement;
                    // ImportNode is needed because a node owned by xdFile cannot be inserted into
                    // configFile directly.
                    xeConParent.InsertAfter(configFile.ImportNode(xeFileNode, true), xeCon);
                    xeConParent.RemoveChild(xeCon);
                }
            }
            // true only means the file parsed and had a DCOMCfgInfo element; it says nothing about
            // how many items were found.
            return true;
        }

        private string getConfigValue(string _path)
        {
            // Throws NullReferenceException when the path finds no node or the node has no value
            // attribute.
            return this.currentConVal.SelectSingleNode(_path).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value;
        }

        private void setConfigValue(string _path, string _value)
        {
            // Same lookup as getConfigValue, so it also throws on a missing node or attribute,
            // including inside updateLocalBuffer's catch blocks.
            this.currentConVal.SelectSingleNode(_path).Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value = _value;
        }

        private string[] getChildValues(string _path)
        {
            XmlElement xeParent = this.currentConVal.SelectSingleNode(_path) as XmlElement;
            // Returns null, not an empty array, when the node is missing or has no children, so
            // callers can keep their previous values; otherwise one value per child in document
            // order, read from each child's value attribute.
            if (xeParent == null || xeParent.ChildNodes.Count == 0)
            {
                return null;
            }
            List<string> values = new List<string>();
            foreach (XmlNode xnChild in xeParent.ChildNodes)
            {
                values.Add(xnChild.Attributes[ConfigInfoXML.XML_DEFAULT_ATT_NAME].Value);
            }
            return values.ToArray();
        }

        /// <summary>
        /// 将XML节点中的值读入本地缓存，无法解析的值用缓存值回写
        /// </summary>
        private void updateLocalBuffer()
        {
            // Pattern used throughout: the field gets a fallback, here 0, the node text is parsed
            // into it, and if parsing throws the fallback is written back so field and node agree.
            // A ZJSXLSNum node of x thus becomes 0. Fields not reset first fall back to what they
            // already held: their initializer on the first load, the previous value on a later
            // one.
            zjsxLsNum = 0;
            try { zjsxLsNum = int.Parse(getConfigValue(CI_ZJSXLSNum_PATH)); }
            catch (Exception) { setConfigValue(CI_ZJSXLSNum_PATH, zjsxLsNum.ToString()); }

            // Plain string items are copied without checks; an empty attribute gives an empty
            // string.
            fjySxLsNum = getConfigValue(CI_FJYSXLSNum_PATH);

            // configTime is not reset first, so a bad node is rewritten with DateTime.MinValue on
            // the first load and with the previous time on a later one.
            try { configTime = DateTime.Parse(getConfigValue(CI_ConfigTime_PATH)); }
            catch (Exception) { setConfigValue(CI_ConfigTime_PATH, configTime.ToString()); }

            try { autoDnldMDTypeFile = bool.Parse(getConfigValue(CI_AutoDnldMDTypeFile_PATH)); }
            catch (Exception) { setConfigValue(CI_AutoDnldMDTypeFile_PATH, autoDnldMDTypeFile.ToString()); }

            try { scanFileInterval = int.Parse(getConfigValue(CI_ScanFileInterval_PATH)); }
            catch (Exception) { setConfigValue(CI_ScanFileInterval_PATH, scanFileInterval.ToString()); }

            try { scanInstInterval = int.Parse(getConfigValue(CI_ScanInstInterval_PATH)); }
            catch (Exception) { setConfigValue(CI_ScanInstInterval_PATH, scanInstInterval.ToString()); }

            try { reconnectInterval = int.Parse(getConfigValue(CI_ReconnectInterval_PATH)); }
            catch (Exception) { setConfigValue(CI_ReconnectInterval_PATH, reconnectInterval.ToString()); }

            // A parsed value keeps whatever date its text carries; the defaults carry year 1,
            // which the market-window tests need.
            try { marketOpenTime = DateTime.Parse(getConfigValue(CI_MarketOpenTime_PATH)); }
            catch (Exception) { setConfigValue(CI_MarketOpenTime_PATH, marketOpenTime.ToString()); }

            try { marketCloseTime = DateTime.Parse(getConfigValue(CI_MarketCloseTime_PATH)); }
            catch (Exception) { setConfigValue(CI_MarketCloseTime_PATH, marketCloseTime.ToString()); }

            try { closeMarketDealFileDataInterval = int.Parse(getConfigValue(CI_CloseMarketDealFileDataInterval_PATH)); }
            catch (Exception) { setConfigValue(CI_CloseMarketDealFileDataInterval_PATH, closeMarketDealFileDataInterval.ToString()); }

            try { closeMarketLenPerDownload = int.Parse(getConfigValue(CI_CloseMarketLenPerDownload_PATH)); }
            catch (Exception) { setConfigValue(CI_CloseMarketLenPerDownload_PATH, closeMarketLenPerDownload.ToString()); }

            try { closeMarketLenPerUpload = int.Parse(getConfigValue(CI_CloseMarketLenPerUpload_PATH)); }
            catch (Exception) { setConfigValue(CI_CloseMarketLenPerUpload_PATH, closeMarketLenPerUpload.ToString()); }

            try { openMarketDealFileDataInterval = int.Parse(getConfigValue(CI_OpenMarketDealFileDataInterval_PATH)); }
            catch (Exception) { setConfigValue(CI_OpenMarketDealFileDataInterval_PATH, openMarketDealFileDataInterval.ToString()); }

            try { openMarketLenPerDownload = int.Parse(getConfigValue(CI_OpenMarketLenPerDownload_PATH)); }
            catch (Exception) { setConfigValue(CI_OpenMarketLenPerDownload_PATH, openMarketLenPerDownload.ToString()); }

            try { openMarketLenPerUpload = int.Parse(getConfigValue(CI_OpenMarketLenPerUpload_PATH)); }
            catch (Exception) { setConfigValue(CI_OpenMarketLenPerUpload_PATH, openMarketLenPerUpload.ToString()); }

            try { instPerDownload = int.Parse(getConfigValue(CI_InstPerDownLoad_PATH)); }
            catch (Exception) { setConfigValue(CI_InstPerDownLoad_PATH, instPerDownload.ToString()); }

            try { instPerUpload = int.Parse(getConfigValue(CI_InstPerUpload_PATH)); }
            catch (Exception) { setConfigValue(CI_InstPerUpload_PATH, instPerUpload.ToString()); }

            try { xmlPerUpload = int.Parse(getConfigValue(CI_XmlPerUpload_PATH)); }
            catch (Exception) { setConfigValue(CI_XmlPerUpload_PATH, xmlPerUpload.ToString()); }

            try { servTimeout = int.Parse(getConfigValue(CI_ServTimeout_PATH)); }
            catch (Exception) { setConfigValue(CI_ServTimeout_PATH, servTimeout.ToString()); }

            // BrokerNo and KHDH keep their previous arrays when their nodes have no children,
            // while MyGroup below is emptied first.
            string[] brokerNoValues = getChildValues(CI_BrokerNo_PATH);
            if (brokerNoValues != null)
            {
                brokerNo = brokerNoValues;
            }

            // Cleared and refilled in place; the cast relies on the ServerIPAddress node existing,
            // which InitConfigItem ensures and ReadConfigFile only replaces.
            serverIpAddress.Clear();
            foreach (XmlNode xnIP in (this.currentConVal.SelectSingleNode(CI_ServerIPAddress_PATH) as XmlElement).ChildNodes)
            {
                serverIpAddress.Add(xnIP.Attributes[XML_DEFAULT_ATT_NAME].Value);
            }

            mainExeUri = getConfigValue(CI_MainExeUri_PATH);
            updateExeUri = getConfigValue(CI_UpdateExeUri_PATH);

            try { updateExeVer = long.Parse(getConfigValue(CI_UpdateExeVer_PATH)); }
            catch (Exception) { setConfigValue(CI_UpdateExeVer_PATH, updateExeVer.ToString()); }

            try { updatedISTVer = long.Parse(getConfigValue(CI_UpdatedISTVer_PATH)); }
            catch (Exception) { setConfigValue(CI_UpdatedISTVer_PATH, updatedISTVer.ToString()); }

            homePageUri = getConfigValue(CI_HomePageUri_PATH);
            displayUserName = getConfigValue(CI_DisplayUserName_PATH);
            userName = getConfigValue(CI_UserName_PATH);
            userCertificatePath = getConfigValue(CI_UserCertificatePath_PATH);

            XmlElement xeTypeInfo = this.currentConVal.SelectSingleNode(CI_TypeInfo_PATH) as XmlElement;
            typeInfo.Clear();
            // TypeInfo children are read by building a path from each child's own name. These
            // parses have no fallback: a bad AutoUpload, Deadline or other typed value throws out
            // of updateLocalBuffer and LoadEx, leaving typeInfo with the entries read so far.
            if (xeTypeInfo != null && 0 < xeTypeInfo.ChildNodes.Count)
            {
                foreach (XmlNode xnType in xeTypeInfo.ChildNodes)
                {
                    string typePath = CI_TypeInfo_PATH + "//" + xnType.Name;
                    string typeKey = xnType.Attributes[XML_DEFAULT_ATT_NAME].Value;
                    FileTypeConfig typeCfg = new FileTypeConfig();
                    typeCfg.AutoUpload = bool.Parse(getConfigValue(typePath + "//AutoUpload"));
                    typeCfg.CheckField = getConfigValue(typePath + "//CheckField");
                    typeCfg.Deadline = int.Parse(getConfigValue(typePath + "//Deadline"));
                    typeCfg.Enabled = bool.Parse(getConfigValue(typePath + "//Enabled"));
                    typeCfg.FileDir = getConfigValue(typePath + "//FileDir");
                    typeCfg.FileName = getConfigValue(typePath + "//FileName");
                    typeCfg.FileStructStr = getConfigValue(typePath + "//FileStructStr");
                    typeCfg.IsUpload = bool.Parse(getConfigValue(typePath + "//IsUpload"));
                    typeCfg.OKFilePath = getConfigValue(typePath + "//OKFilePath");
                    typeCfg.priority = int.Parse(getConfigValue(typePath + "//priority"));
                    // Indexer assignment, so a key that appears twice keeps the later child's
                    // values.
                    typeInfo[typeKey] = typeCfg;
                }
            }

            string[] myGroupValues = getChildValues(CI_MyGroup_PATH);
            myGroup.Clear();
            if (myGroupValues != null)
            {
                myGroup.AddRange(myGroupValues);
            }

            try { autoReconnect = bool.Parse(getConfigValue(CI_AutoReconnect_PATH)); }
            catch (Exception) { setConfigValue(CI_AutoReconnect_PATH, autoReconnect.ToString()); }

            try { dspLanguage = (DSPLANGUAGE)int.Parse(getConfigValue(CI_DspLanguage_PATH)); }
            catch (Exception) { setConfigValue(CI_DspLanguage_PATH, ((int)dspLanguage).ToString()); }

            try { autoBackup = bool.Parse(getConfigValue(CI_AutoBackup_PATH)); }
            catch (Exception) { setConfigValue(CI_AutoBackup_PATH, autoBackup.ToString()); }

            try { sendRate = int.Parse(getConfigValue(CI_SendRate_PATH)); }
            catch (Exception) { setConfigValue(CI_SendRate_PATH, sendRate.ToString()); }

            try { recvRate = int.Parse(getConfigValue(CI_RecvRate_PATH)); }
            catch (Exception) { setConfigValue(CI_RecvRate_PATH, recvRate.ToString()); }

            bizFileBaseDir = getConfigValue(CI_BizFileBaseDir_PATH);
            announceFileBaseDir = getConfigValue(CI_AnnounceFileBaseDir_PATH);

            // An empty DateTimeFormatShortdate node is refilled through the property from the
            // field, yyyy-M-d unless changed; otherwise the field takes the node's text.
            if (string.IsNullOrEmpty(getConfigValue(CI_DateTimeFormatShortdate_PATH)))
            {
                DateTimeFormatShortDate = datetimeFormatShortDate;
            }
            else
            {
                datetimeFormatShortDate = getConfigValue(CI_DateTimeFormatShortdate_PATH);
            }

            try { displayTransTaskInterval = int.Parse(getConfigValue(CI_DisplayTransTaskInterval_PATH)); }
            catch (Exception) { setConfigValue(CI_DisplayTransTaskInterval_PATH, displayTransTaskInterval.ToString()); }

            try { storeFileDateCount = int.Parse(getConfigValue(CI_StoreFileDateCount_PATH)); }
            catch (Exception) { setConfigValue(CI_StoreFileDateCount_PATH, storeFileDateCount.ToString()); }

            instGroupInfo.Clear();
            // Groups are rebuilt from the InstGroupElementN children with no parse fallback: a bad
            // IsCheckInst or LSPrefix throws out of LoadEx after instGroupInfo was cleared.
            // LSPrefix is cast from int with no range check.
            foreach (XmlNode xnGroup in (this.currentConVal.SelectSingleNode(CI_InstGroupInfo_PATH) as XmlElement).ChildNodes)
            {
                string groupPath = CI_InstGroupInfo_PATH + "//" + xnGroup.Name;
                EtyInstGroupInfo groupInfo = new EtyInstGroupInfo();
                groupInfo.DBF = getConfigValue(groupPath + "//DBF");
                groupInfo.Description = getConfigValue(groupPath + "//Description");
                groupInfo.GroupName = getConfigValue(groupPath + "//GroupName");
                groupInfo.GroupPath = getConfigValue(groupPath + "//GroupPath");
                groupInfo.IsCheckInst = bool.Parse(getConfigValue(groupPath + "//IsCheckInst"));
                groupInfo.LSPrefix = (LS_VALUE_TYPE)int.Parse(getConfigValue(groupPath + "//LSPrefix"));
                instGroupInfo[groupInfo.GroupPath] = groupInfo;
            }

            // Unchecked string copies, like the URIs and certificate paths.
            configFileVer = getConfigValue(CI_ConfigFileVer_PATH);
            autoUploadFileDir = getConfigValue(CI_AutoUploadFileDir_PATH);
            currentIpAddress = getConfigValue(CI_CurrentIPAddress_PATH);

            try { port = int.Parse(getConfigValue(CI_Port_PATH)); }
            catch (Exception) { setConfigValue(CI_Port_PATH, port.ToString()); }

            try { gmport = int.Parse(getConfigValue(CI_GMPort_PATH)); }
            catch (Exception) { setConfigValue(CI_GMPort_PATH, gmport.ToString()); }

            try { realDebugInfo = bool.Parse(getConfigValue(CI_RealDebugInfo_PATH)); }
            catch (Exception) { setConfigValue(CI_RealDebugInfo_PATH, realDebugInfo.ToString()); }

            string[] khdhValues = getChildValues(CI_KHDH_PATH);
            if (khdhValues != null)
            {
                khdhs = khdhValues;
            }

            // The fallback is computed from the groups loaded just above, so this must stay after
            // the InstGroupInfo loop. No parsing happens here; only a missing node or attribute
            // reaches the catch.
            sskhsxLsNum = SSKHInstFZLSBS_STARTVAL;
            try { sskhsxLsNum = getConfigValue(CI_SSKHSXLSNum_PATH); }
            catch (Exception) { setConfigValue(CI_SSKHSXLSNum_PATH, sskhsxLsNum.ToString()); }

            // useEKey and most fields below are reset to fixed defaults before parsing, so a bad
            // node is repaired to that default on every load rather than to the previous value.
            useEKey = true;
            try { useEKey = bool.Parse(getConfigValue(CI_UseEKey_PATH)); }
            catch (Exception) { setConfigValue(CI_UseEKey_PATH, useEKey.ToString()); }

            try { certMode = int.Parse(getConfigValue(CI_CertMode_PATH)); }
            catch (Exception) { setConfigValue(CI_CertMode_PATH, certMode.ToString()); }

            caCertPath = getConfigValue(CI_CaCert_PATH);
            signCertPath = getConfigValue(CI_SignCert_PATH);
            encCertPath = getConfigValue(CI_EncCert_PATH);
            signKeyPath = getConfigValue(CI_SignKey_PATH);
            encKeyPath = getConfigValue(CI_EncKey_PATH);

            backupTime = DateTime.MinValue;
            try { backupTime = DateTime.Parse(getConfigValue(CI_BackupTime_PATH)); }
            catch (Exception) { setConfigValue(CI_BackupTime_PATH, backupTime.ToString()); }

            sskhInstPerUpload = MAX_FILE_TASK;
            try { sskhInstPerUpload = int.Parse(getConfigValue(CI_SSKHInstPerUpload_PATH)); }
            catch (Exception) { setConfigValue(CI_SSKHInstPerUpload_PATH, sskhInstPerUpload.ToString()); }

            monitorPort = DEFAULT_MONITOR_PORT;
            try { monitorPort = int.Parse(getConfigValue(CI_MONITOR_PORT_PATH)); }
            catch (Exception) { setConfigValue(CI_MONITOR_PORT_PATH, monitorPort.ToString()); }

            xmlStreamUIPort = DEFAULT_XMLSTREAMUI_PORT;
            try { xmlStreamUIPort = int.Parse(getConfigValue(CI_XMLSTREAMUI_PORT_PATH)); }
            catch (Exception) { setConfigValue(CI_XMLSTREAMUI_PORT_PATH, xmlStreamUIPort.ToString()); }

            isLogXMLData = true;
            try { isLogXMLData = bool.Parse(getConfigValue(CI_IsLogXMLData_PATH)); }
            catch (Exception) { setConfigValue(CI_IsLogXMLData_PATH, isLogXMLData.ToString()); }

            xmlStrmUIUserInfo.Clear();
            // Each user is read by a path built from its child name. Description is optional and
            // stays empty when its node is missing, while a missing UserName or Password throws
            // out of LoadEx.
            foreach (XmlNode xnUser in (this.currentConVal.SelectSingleNode(CI_XMLSTRMUIUser_PATH) as XmlElement).ChildNodes)
            {
                string userPath = CI_XMLSTRMUIUser_PATH + "//" + xnUser.Name;
                EtyXMLSTRMUIUser userInfo = new EtyXMLSTRMUIUser();
                userInfo.UserName = getConfigValue(userPath + "//" + CI_UserName);
                userInfo.Password = getConfigValue(userPath + "//Password");
                try
                {
                    userInfo.Description = "";
                    userInfo.Description = getConfigValue(userPath + "//Description");
                }
                catch (Exception)
                {
                }
                xmlStrmUIUserInfo.Add(userInfo);
            }

            xmlsxLsNum = 0;
            try { xmlsxLsNum = int.Parse(getConfigValue(CI_XMLSXLSNum_PATH)); }
            catch (Exception) { setConfigValue(CI_XMLSXLSNum_PATH, xmlsxLsNum.ToString()); }

            istCount = IST_COUNT_DEFAULT;
            try { istCount = int.Parse(getConfigValue(CI_ISTCount_PATH)); }
            catch (Exception) { setConfigValue(CI_ISTCount_PATH, istCount.ToString()); }

            XMLUpdateTime = DateTime.MinValue;
            try { XMLUpdateTime = DateTime.Parse(getConfigValue(CI_XML_UPDATETIME_PATH)); }
            catch (Exception) { setConfigValue(CI_XML_UPDATETIME_PATH, XMLUpdateTime.ToString()); }

            isDCOMMainPC = true;
            try { isDCOMMainPC = bool.Parse(getConfigValue(CI_IsDCOMMainPC_PATH)); }
            catch (Exception) { setConfigValue(CI_IsDCOMMainPC_PATH, isDCOMMainPC.ToString()); }

            // Reset to true here while the node default is False, so an unparsable node is
            // rewritten as True.
            isBackupDCOMMainPCSXDBF = true;
            try { isBackupDCOMMainPCSXDBF = bool.Parse(getConfigValue(CI_IsBackupDCOMMainPCSXDBF_PATH)); }
            catch (Exception) { setConfigValue(CI_IsBackupDCOMMainPCSXDBF_PATH, isBackupDCOMMainPCSXDBF.ToString()); }

            _DCOMMainPCAddress = "";
            try { _DCOMMainPCAddress = getConfigValue(CI_DCOMMainPCAddress_PATH); }
            catch (Exception) { setConfigValue(CI_DCOMMainPCAddress_PATH, _DCOMMainPCAddress); }

            xmlStreamLsNum = 0;
            // The field is set directly, not through XMLStreamLSNum, so loading stamps no time
            // here; LoadEx stamps all four categories once updateLocalBuffer returns.
            try { xmlStreamLsNum = int.Parse(getConfigValue(CI_XMLSTREAMLSNum_PATH)); }
            catch (Exception) { setConfigValue(CI_XMLSTREAMLSNum_PATH, xmlStreamLsNum.ToString()); }
        }

        /// <summary>
        /// 先加载配置文件，失败时加载备份配置文件
        /// </summary>
        private bool loadXMLConfig(ref string _errMsg)
        {
            // Tries the main file first and the backup only when the main one did not load.
            // Exceptions from either attempt are logged and count as failure, and _errMsg keeps
            // whatever the last attempt wrote.
            bool isLoaded = true;
            try
            {
                isLoaded = doLoadConfigFile(ISCPConfigFilePath, ISCPConfigFileName, ref _errMsg);
                if (isLoaded)
                {
                    // The success message names the main file so the log shows which copy was
                    // used.
                    ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.INFO, true, "加载" + ISCPConfigFilePath + "配置文件成功。");
                }
            }
            catch (Exception ex)
            {
                ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.ERROR, true, "加载" + ISCPConfigFilePath + "配置文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)");
                isLoaded = false;
            }
            try
            {
                if (!isLoaded)
                {
                    isLoaded = doLoadConfigFile(ISCPConfigBackupFilePath, ISCPConfigBakFileName, ref _errMsg);
                    if (isLoaded)
                    {
                        ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.INFO, true, "加载" + ISCPConfigBackupFilePath + "配置文件成功。");
                    }
                }
            }
            catch (Exception ex)
            {
                ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.ERROR, true, "加载" + ISCPConfigBackupFilePath + "配置文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)");
                isLoaded = false;
            }
            return isLoaded;
        }

        public bool LoadEx(ref string _errMsg)
        {
            // Tries the main file, the backup, then the legacy ConfigInfo, in that order.
            // updateLocalBuffer always runs, so even when all three fail the fields are taken from
            // the tree's current nodes, which are the defaults on a first call. Nothing is saved
            // here; a legacy conversion reaches disk only when Save is called.
            bool isLoaded = loadXMLConfig(ref _errMsg);
            if (!isLoaded)
            {
                isLoaded = loadISCPConfigCfgFile(ref _errMsg);
            }
            // A second LoadEx starts from the current tree, not from defaults: items absent from
            // the file keep the values set since the first load.
            updateLocalBuffer();
            // All four DcomCfgUpdateTime categories are stamped after the fields are refreshed,
            // whichever source loaded.
            GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_XMLCfg_Type"] = DateTime.Now;
            GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_NetCfg_Type"] = DateTime.Now;
            GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_LSNum_Type"] = DateTime.Now;
            GlobalBuffer.GetInstance().DcomCfgUpdateTime["DcomCfg_Other_Type"] = DateTime.Now;
            return isLoaded;
        }

        /// <summary>
        /// 加载旧格式配置文件并转换
        /// </summary>
        private bool loadISCPConfigCfgFile(ref string _errMsg)
        {
            // Loads the legacy ConfigInfo singleton and, if that succeeds, copies its values into
            // this tree through the setters.
            bool isLoaded = ConfigInfo.GetInstance().LoadEx(ref _errMsg);
            if (isLoaded)
            {
                isLoaded = converConfigInfoMTToConfigInfoXML(ConfigInfo.GetInstance());
            }
            return isLoaded;
        }

        /// <summary>
        /// 从"协议://主机:端口"格式的地址中取出主机部分
        /// </summary>
        private static string getHostOfAddress(string _address)
        {
            string host = _address.Substring(_address.IndexOf("//"));
            return host.Substring(2, host.IndexOf(":") - 2);
        }

        private bool converConfigInfoMTToConfigInfoXML(ConfigInfo _conInfoMT)
        {
            bool retVal = true;
            try
            {
                // Values are copied through the public setters so each node in the tree is
                // rewritten; the fields change too, but LoadEx re-reads them in updateLocalBuffer
                // afterwards. An exception part-way leaves the items before it converted and the
                // rest at their current values, and is only logged.
                ZJSXLSNum = _conInfoMT.ZJSXLSNum;
                FJYSXLSNum = _conInfoMT.FJYSXLSNum;
                UpdateConfigTime(_conInfoMT.ConfigTime);
                AutoDnldMDTypeFile = _conInfoMT.AutoDnldMDTypeFile;
                SCAN_FILE_INTERVAL = _conInfoMT.SCAN_FILE_INTERVAL;
                SCAN_INST_INTERVAL = _conInfoMT.SCAN_INST_INTERVAL;
                RECONNECT_INTERVAL = _conInfoMT.RECONNECT_INTERVAL;
                MARKET_OPEN_TIME = _conInfoMT.MARKET_OPEN_TIME;
                MARKET_CLOSE_TIME = _conInfoMT.MARKET_CLOSE_TIME;
                CLOSEMARKET_DEAL_FILEDATA_INTERVAL = _conInfoMT.CLOSEMARKET_DEAL_FILEDATA_INTERVAL;
                CLOSEMARKET_LEN_PER_DOWNLOAD = _conInfoMT.CLOSEMARKET_LEN_PER_DOWNLOAD;
                CLOSEMARKET_LEN_PER_UPLOAD = _conInfoMT.CLOSEMARKET_LEN_PER_UPLOAD;
                OPENMARKET_DEAL_FILEDATA_INTERVAL = _conInfoMT.OPENMARKET_DEAL_FILEDATA_INTERVAL;
                OPENMARKET_LEN_PER_DOWNLOAD = _conInfoMT.OPENMARKET_LEN_PER_DOWNLOAD;
                OPENMARKET_LEN_PER_UPLOAD = _conInfoMT.OPENMARKET_LEN_PER_UPLOAD;
                INST_PER_DOWNLOAD = _conInfoMT.INST_PER_DOWNLOAD;
                INST_PER_UPLOAD = _conInfoMT.INST_PER_UPLOAD;
                SERV_TIMEOUT = _conInfoMT.SERV_TIMEOUT;
                Set_BrokerNoConfigValue(_conInfoMT.BrokerNo);

                // Server addresses lose their scheme and port; only the hosts are stored.
                List<string> serverIPs = new List<string>();
                foreach (string address in _conInfoMT.ServerAddress)
                {
                    serverIPs.Add(getHostOfAddress(address));
                }
                Set_ServerIPAddressConfigValue(serverIPs);

                DisplayUserName = _conInfoMT.DisplayUserName;
                UserName = _conInfoMT.UserName;
                UserCertificatePath = _conInfoMT.UserCertificatePath;

                Dictionary<string, FileTypeConfig> typeInfos = new Dictionary<string, FileTypeConfig>();
                // The legacy non-generic tables are copied into typed dictionaries with
                // entry.Key.ToString(). A value that is not a FileTypeConfig becomes null through
                // the as cast and throws when Set_TypeInfoConfigValue reads its members.
                foreach (DictionaryEntry entry in _conInfoMT.TypeInfo)
                {
                    typeInfos[entry.Key.ToString()] = entry.Value as FileTypeConfig;
                }
                Set_TypeInfoConfigValue(typeInfos);

                Set_MyGroupConfigValue(HelpTool.ConvertArrayListToList<string>(_conInfoMT.MyGroup));
                AutoReconnect = _conInfoMT.AutoReconnect;
                DspLanguage = _conInfoMT.DspLanguage;
                AutoBackup = _conInfoMT.AutoBackup;
                // Rates and StoreFileDateCount are not taken from the legacy data; they start at
                // zero.
                SendRate = 0;
                RecvRate = 0;
                BizFileBaseDir = _conInfoMT.BizFileBaseDir;
                AnnounceFileBaseDir = _conInfoMT.AnnounceFileBaseDir;
                DisplayTransTaskInterval = _conInfoMT.DisplayTransTaskInterval;
                StoreFileDateCount = 0;

                Dictionary<string, EtyInstGroupInfo> instGroups = new Dictionary<string, EtyInstGroupInfo>();
                foreach (DictionaryEntry entry in _conInfoMT.InstGroupInfo)
                {
                    instGroups[entry.Key.ToString()] = entry.Value as EtyInstGroupInfo;
                }
                Set_InstGroupInfoConfigValue(instGroups);

                ConfigFileVer = _conInfoMT.ConfigFileVer;
                AutoUploadFileDir = _conInfoMT.AutoUploadFileDir;
                // The legacy current address goes through the same host extraction, so only its
                // host is kept and the ports come from the defaults below.
                CurrentIPAddress = getHostOfAddress(_conInfoMT.CurrAddress);
                Port = DEFAULT_PORT;
                GMPort = DEFAULT_GMPORT;
                UpdatedISTVer = _conInfoMT.UpdatedISTVer;
                HomePageUri = _conInfoMT.HomePageUri;
                UpdateExeVer = _conInfoMT.UpdateExeVer;
                UpdateExeUri = _conInfoMT.UpdateExeUri;
                MainExeUri = _conInfoMT.MainExeUri;
            }
            catch (Exception ex)
            {
                ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.ERROR, true, "将ConfigInfoMT转换为ConfigInfoXML失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
            return retVal;
        }

        /// <summary>
        /// 加载指定配置文件，不存在时从程序目录移入
        /// </summary>
        private bool doLoadConfigFile(string _fileFullName, string _fileName, ref string _errMsg)
        {
            bool isLoaded = true;
            try
            {
                // When the file is missing from the configuration directory, a file of the same
                // name in the program directory is moved there, not copied, so on later starts it
                // is found in place. File.Move throws if the target directory does not exist, and
                // the catch reports that as a failed load.
                if (!File.Exists(_fileFullName))
                {
                    string startupFile = Application.StartupPath + "\\" + _fileName;
                    if (!File.Exists(startupFile))
                    {
                        // _errMsg is set on this path and by ReadConfigFile's load failure; a file
                        // without a DCOMCfgInfo element returns false with _errMsg unchanged.
                        _errMsg = "配置文件不存在";
                        return false;
                    }
                    File.Move(startupFile, _fileFullName);
                }
                // The file exists at _fileFullName by now, either already or after the move.
                isLoaded = ReadConfigFile(_fileFullName, ref _errMsg);
            }
            catch (Exception ex)
            {
                isLoaded = false;
                ManagConfig.GetInstance().Logger.PublishMsg(LogLevel.ERROR, true, "读取配置文件失败，原因:" + ex + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)");
            }
            return isLoaded;
        }

        /// <summary>
        /// 保存配置文件及其备份
        /// </summary>
        public bool Save()
        {
            bool isSaved = true;
            try
            {
                // Writes the same tree to the main file and then the backup. If the first write
                // throws, the backup is not touched; if only the second throws, the main file is
                // already written but false is returned. Every setter change and every LoadEx
                // conversion stays in memory until this runs.
                configFile.Save(ISCPConfigFilePath);
                configFile.Save(ISCPConfigBackupFilePath);
                isSaved = true;
            }
            catch (Exception)
            {
                isSaved = false;
            }
            return isSaved;
        }
        #endregion

    }
}

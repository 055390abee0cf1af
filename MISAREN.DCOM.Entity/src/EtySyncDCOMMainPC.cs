/*
 * Data a main gateway hands a backup gateway through SyncDCOMMainPC_Query and
 * SyncDCOMMainPC_GetData. The query entries pair a kind of data, a business name and a last update
 * time; the other classes hold the data for one kind. All four are Serializable, so they cross
 * Remoting by value.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 主用网关各类数据的最后更新时间，备用网关据此决定同步哪些数据
    /// </summary>
    [Serializable]
    public class EtySyncDCOMMainPC_QueryInfo
    {
        public SYNC_DCOMMainPC_TYPE QueryType;
        public DateTime LastTime;
        public string BizName;
    }

    /// <summary>
    /// 主用网关同步给备用网关的D-COM配置数据
    /// </summary>
    [Serializable]
    public class EtySyncDCOMMainPC_DCOMCfgData
    {
        /// <summary>
        /// Every setting here travels as a string, flags and counts included, so the receiver
        /// parses each one.
        /// </summary>
        public string ZJSXLSNum;
        public string XMLSXLSNum;
        public string XMLStreamLSNum;
        public string SendRate;
        public string RecvRate;
        public string UseEkey;
        public string CertMode;
        public string IsLogXMLData;
        public string StoreFileDateCount;
        public string AutoBackup;
        public string AutoDnldMDTypeFile;
        public List<string> ServerIpAddressList;
        public string CurrentIPAddress;
        public List<EtyXMLSTRMUIUser> XMLSTRMUIUserList;
    }

    /// <summary>
    /// 主用网关同步给备用网关的自动勾单数据(每业务一项)
    /// </summary>
    [Serializable]
    public class EtySyncDCOMMainPC_ZDGDCfgData
    {
        /// <summary>
        /// Starts empty rather than null; the three lists inside each detail stay null until
        /// filled.
        /// </summary>
        public List<EtySyncDCOMMainPC_ZDGDCfgDataDetail> ZDGDConfigData = new List<EtySyncDCOMMainPC_ZDGDCfgDataDetail>();
    }

    /// <summary>
    /// 一个业务的自动勾单额度配置、资金账户权限和当日勾单处理信息
    /// </summary>
    [Serializable]
    public class EtySyncDCOMMainPC_ZDGDCfgDataDetail
    {
        public string BizType;
        public List<EtyZDGDConfigInfoDetail> ZDGDConfigInfoList;
        public List<EtyZDGDCashAccountRight> ZDGDCashAcntRightList;
        public List<EtyZDGDProcInfo> ZDGDProcInfoList;
    }
}

/*
 * Seven serializable enums name announcement file kinds, link states, database kinds, file kinds,
 * display languages, main-PC sync results and sync data kinds, each with aliases after the base
 * members. In each one the first base member is 0, so a default value reads as NOT_ANNO, UNLINK,
 * ZJSXK, BizFile, CHN, SUCCESS or USER_CFG.
 */
using System;

namespace MISAREN.DCOM.Entity
{
    [Serializable()]
    public enum ANNOUNCE_FILE_TYPE
    {
        NOT_ANNO,
        ANNO_BODY,
        ANNO_ATTACH,

        ANNOUNCE_FILE_TYPE_NORMAL = ANNO_BODY,
        ANNOUNCE_FILE_TYPE_ATTACHMENT = ANNO_ATTACH,
    }

    [Serializable()]
    public enum COMMSTATUS
    {
        UNLINK,
        LINKING,
        LINKED,

        /// <summary>
        /// OFFLINE, IN_SEND_AND_RECIEVE_DATA and UNLINK are all 0, the default, so a status that
        /// was never assigned also equals IN_SEND_AND_RECIEVE_DATA.
        /// </summary>
        OFFLINE = UNLINK,
        // TempBuffer ends its wait with "connection broken" when the status equals this name.
        IN_SEND_AND_RECIEVE_DATA = UNLINK,
        /// <summary>
        /// CONNECTED, CONNECT_OK, CONTENT and COMMSTATUS_DCOM are all LINKED, 2; LINKING, 1, has no
        /// alias.
        /// </summary>
        CONNECTED = LINKED,
        CONNECT_OK = LINKED,
        CONTENT = LINKED,
        COMMSTATUS_DCOM = LINKED,
    }

    [Serializable()]
    public enum DCOM_DB_TYPE
    {
        ZJSXK,
        ZJXXK,
        FJYBS,
        FJYQR,
        SSKHSX,
        SSKHXX,
        XMLSX,
        XMLXX,

        /// <summary>
        /// SSKHSX, 4, and SSKHXX, 5, are the only database kinds here with no DCOM_DB_ alias.
        /// </summary>
        DCOM_DB_ZJSX = ZJSXK,
        DCOM_DB_ZJXX = ZJXXK,
        DCOM_DB_FJYSX = FJYBS,
        DCOM_DB_FJYXX = FJYQR,
        DCOM_DB_XMLSX = XMLSX,
        DCOM_DB_XMLXX = XMLXX,
    }

    [Serializable()]
    public enum DCOM_FILE_TYPE
    {
        BizFile,
        Announce,
        ISTUpload,
        ISTUpdateFiles,

        DCOM_FILE_BIZ = BizFile,
        DCOM_FILE_ANNOUNCE = Announce,
        DCOM_FILE_ISTUPLOAD = ISTUpload,
        DCOM_FILE_ISTUPDATE = ISTUpdateFiles,
    }

    [Serializable()]
    public enum DSPLANGUAGE
    {
        CHN,
        ENG,

        DSPLANGUAGE_CHN = CHN,
        LANGUAGE_SCH = CHN,
        Chinese = CHN,
    }

    [Serializable()]
    public enum SYNC_DCOMMainPC_RETURNTYPE
    {
        SUCCESS,
        FAILURE,
        INVALID_CALL,

        OK = SUCCESS,
        SYNC_DCOMMainPC_RETURN_OK = SUCCESS,
        /// <summary>
        /// RS_None is FAILURE, 1, not SUCCESS, and CANNOT_MASTER is INVALID_CALL, 2.
        /// </summary>
        RS_None = FAILURE,
        RETURNTYPE_FAIL_Not_MainPC = INVALID_CALL,
        CANNOT_MASTER = INVALID_CALL,
    }

    [Serializable()]
    public enum SYNC_DCOMMainPC_TYPE
    {
        USER_CFG,				//用户配置文件
        ACCOUNT_CFG,			//交易账户配置
        RTGS_CFG,				//RTGS配置
        VOUCHER,				//保存在本机磁盘的TD.DBF
        XML,					//保存在本机磁盘的TD.XML
        DCOM_CFG,				//DCOM本身的配置：Filter.txt		
        ZDGD_CFG,				//交易所文件：Tra?Dep.txt
        VOUCHER_DB3,			//BS构建凭证库临时文件，存储于备份机
        XML_DB3,				//XML备份配置
        RTGS_PROC,				//RTGS清算处理

        // Names used by the backup sync thread and by the main PC's answer for the kinds above.
        User = USER_CFG,
        Account = ACCOUNT_CFG,
        RTGS = RTGS_CFG,
        VoucherXSD = VOUCHER,
        XMLXSD = XML,
        DCOMCfg = DCOM_CFG,
        ZDGDCfg = ZDGD_CFG,
        VoucherDB3 = VOUCHER_DB3,
        XMLDB3 = XML_DB3,
        RTGSPROC = RTGS_PROC,
        /// <summary>
        /// The SYNC_DCOMMainPC_DATA_ names each point at a base kind, for example
        /// SYNC_DCOMMainPC_DATA_BIZNAME is XML, 4, and SYNC_DCOMMainPC_DATA_RTGSINFO is RTGS_PROC,
        /// 9.
        /// </summary>
        SYNC_DCOMMainPC_DATA_USERCFG = USER_CFG,
        SYNC_DCOMMainPC_DATA_CNAPSCFG = ACCOUNT_CFG,
        SYNC_DCOMMainPC_DATA_MT202 = RTGS_CFG,
        SYNC_DCOMMainPC_DATA_VOUCHER = VOUCHER,
        SYNC_DCOMMainPC_DATA_BIZNAME = XML,
        SYNC_DCOMMainPC_DATA_DCOMCFGDATA = DCOM_CFG,
        SYNC_DCOMMainPC_DATA_ZDGDCFG = ZDGD_CFG,
        SYNC_DCOMMainPC_DATA_STRNMT = VOUCHER_DB3,
        SYNC_DCOMMainPC_DATA_STRNINDX = XML_DB3,
        SYNC_DCOMMainPC_DATA_RTGSINFO = RTGS_PROC
    }
}

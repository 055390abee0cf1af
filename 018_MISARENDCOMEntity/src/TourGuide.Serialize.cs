using System;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// Each member is numbered from 0 by its position, so adding or reordering members changes the
    /// stored and transmitted values.
    /// </summary>
    [Serializable()]
    public enum ANNOUNCE_FILE_TYPE
    {
        NOT_ANNO,
        ANNO_BODY,
        ANNO_ATTACH,
    }

    [Serializable()]
    public enum COMMSTATUS
    {
        UNLINK,
        LINKING,
        LINKED,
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
    }

    [Serializable()]
    public enum DCOM_FILE_TYPE
    {
        BizFile,
        Announce,
        ISTUpload,
        ISTUpdateFiles,
    }

    [Serializable()]
    public enum DSPLANGUAGE
    {
        CHN,
        ENG,
    }

    [Serializable()]
    public enum SYNC_DCOMMainPC_RETURNTYPE
    {
        SUCCESS,
        FAILURE,
        INVALID_CALL,
    }

    /// <summary>
    /// The values run from 0 for USER_CFG to 9 for RTGS_PROC; only append new kinds at the end.
    /// </summary>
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
        RTGS_PROC				//RTGS清算处理
    }
}

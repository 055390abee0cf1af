using System;

namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 包头：每个包以 u16 Type、u16 LenOfData 开始（LenOfData 为包头之后的字节数）。
    /// Fields, not properties, because the protocol engine reads them with out arguments.
    /// </summary>
    public class PackHeader
    {
        public UInt16 Type;
        public UInt16 LenOfData;
    }

    /// <summary>
    /// 登录请求包的实体类（扩展自PackHeader）
    /// </summary>
    public class PktLogin : PackHeader
    {
        public string Version;
        public string UserID;
        public string Password;
    }

    /// <summary>
    /// 登录响应包的实体类（扩展自PackHeader）；RetCode 0 表示登录成功，其他值见 WSMsgList
    /// </summary>
    public class PktAckLogin : PackHeader
    {
        public Int16 RetCode;
    }

    /// <summary>
    /// 上传文件完成响应包的实体类（扩展自PackHeader）
    /// </summary>
    public class PktAckUploadFileFinish : PackHeader
    {
        public UInt32 FileID;
        public Int16 RetCode;
    }

    /// <summary>
    /// WanM 发送队列优先级：控制包、委托包、文件数据包
    /// </summary>
    public enum WanMMessagePriority
    {
        WANM_PRIORITY_VER_CONTROL,
        WANM_PRIORITY_ORD_SUPP,
        WANM_PRIORITY_DATA_NORMAL
    }
}

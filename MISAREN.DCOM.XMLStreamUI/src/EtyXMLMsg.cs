using MISAREN.DCOM.WanM;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Common;


namespace MISAREN.DCOM.XMLStreamUI
{
    /// <summary>
    /// 与前置机一样了
    /// </summary>
    public enum XMLMsgType
    {
        /// <summary>
        /// 认证包
        /// </summary>
        SESSIONACK = 0x00, 

        /// <summary>
        /// 心跳包
        /// </summary>
        HEARTBEAT = 0x01,

        /// <summary>
        /// 业务包
        /// </summary>
        BIZDATA = 0x02
    }


    /// <summary>
    /// 数据包的实体类
    /// </summary>
    public class EtyXMLMsg
    {
        /// <summary>
        /// 包的类型
        /// </summary>
        public XMLMsgType MsgType;

        /// <summary>
        /// 包类型为认证包时的认证信息
        /// </summary>
        public PktAckSession SessionACK;	

        /// <summary>
        /// 包类型为业务数据包时的数据
        /// </summary>
        public byte[] BizData;



        /// <summary>
        /// 将业务数据包转换为XML字符串
        /// </summary>
        public string XmlMsgStr = "";


       
    }





}

using System;

namespace MISAREN.DCOM.Entity.WanM
{
    //全网网管A_B 14.8 下发消息
    public class PktDownloadMsg : PackHeader
    {
        //命令类型0：弹出消息
        //消息包内容： msg：消息内容
        //命令类型1：强制重新登录包
        //消息包内容：无

        public UInt16 CommandType;      //CommandType := 0 对应弹出消息{CommandType=1强制重新登录包}
        /// <summary>
        /// Msg carries content only for command type 0; a type 1 forced re-login packet has no
        /// content.
        /// </summary>
        public string Msg;              //消息包内容

        /// <summary>
        /// commandType的定义
        /// </summary>
        public enum COMMANDTYPE : int
        {
            /// <summary>
            /// These values must match the CommandType numbers; CommandType is UInt16 while this
            /// enum is int, so comparisons need a cast.
            /// </summary>
            DISPLAYMSG = 0,
            RECONNECT = 1
        }
    }
}

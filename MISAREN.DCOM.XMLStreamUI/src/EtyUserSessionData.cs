/*
 * Holds the per-connection state of one user session: the remote endpoint, credentials, send and
 * forward counters, login and stop flags, the message queues, the worker threads and the socket.
 * It also reassembles XML messages from the byte stream. Received bytes land in RecvBuffer and are
 * appended to a private reassembly buffer with Add2XMLMsgDataBuffer. Once a caller knows a
 * complete message's length, MoveOutCompleteMsgFromRXMLMB cuts that many bytes off the front and
 * keeps the rest for the next message. Both buffer sizes are derived in the constructor from the
 * configured maximum XML message length.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml;
using System.Timers;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM.XMLStreamUI
{
    /// <summary>
    /// 用户Session类
    /// </summary>
    public class EtyUserSessionData
    {
        #region 变量声明

        /// <summary>
        /// 远程终端IP
        /// </summary>
        public string IPAddress = "";

        /// <summary>
        /// 远程终端端口号
        /// </summary>
        public int Port = -1;

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName = "";

        /// <summary>
        /// Rltd
        /// </summary>
        public string Rltd = "";

        /// <summary>
        /// 密码
        /// </summary>
        public string Password = "";

        /// <summary>
        /// 最后一次心跳时间
        /// </summary>
        public uint HeartBeatTime;

        /// <summary>
        /// 最后一次发送用户数据时间
        /// </summary>
        public uint LastSendUserPktTime;

        /// <summary>
        /// 用户数据发送列表
        /// </summary>
        public System.Collections.Generic.Queue<EtyXMLMsg> ToUserXMLMsg = new Queue<EtyXMLMsg>();

        /// <summary>
        /// 用户退出时需要释放此线程
        /// </summary>
        public System.Threading.Thread UserSessionThread = null;

        /// <summary>
        /// 发送数据到用户的线程
        /// </summary>
        public System.Threading.Thread SendUserDataThread = null;

        /// <summary>
        /// 用户数据发送列表-口
        /// </summary>
        public System.Collections.Generic.Queue<EtyUserXMLMsgDataBlock> FrUserXMLMsgQueue = new Queue<EtyUserXMLMsgDataBlock>();

        /// <summary>
        /// Session传输的句柄
        /// </summary>
        public System.Net.Sockets.Socket SessionHandler = null;

        /// <summary>
        /// 已经转发的ISC请求笔数
        /// </summary>
        public UInt64 SentToISCPCount;
        /// <summary>
        /// 已经转发到用户的请求笔数
        /// </summary>
        public UInt64 SentToUserCount;
        /// <summary>
        /// Session认证后生成的Session ID，发送到ISCP以后，双方都会生成同样的SESSION ID
        /// </summary>
        public string SessID = "";
        /// <summary>
        /// SessionID发送到ISCP的时间，如果超时未得到确认则需要重发一次
        /// </summary>
        public DateTime PostSessIDTime = DateTime.MinValue;

        /// <summary>
        /// 通过_2DCOMMsg上送到ISCP的SessionID
        /// </summary>
        public bool PostSessIDToISCP = false;
        /// <summary>
        /// 收到过确认认证成功的用户数据
        /// </summary>
        public bool LoginAckComplete = false;
        /// <summary>
        /// 用户认证成功要退出时需要从原用户
        /// </summary>
        public bool LoginSuccess = false;
        /// <summary>
        /// 停止Session，Session发生错误时停止，用户退出时停止
        /// </summary>
        public bool StopSession = false;
        /// <summary>
        /// 用户的应用系统信息
        /// </summary>
        public EtyUserSystemInfo UserSystemInfo = null;

        /// <summary>
        /// 用户接收前置机数据的临时缓冲区
        /// </summary>
        public byte[] RecvBuffer = null;
        /// <summary>
        /// 接收缓冲区的大小
        /// </summary>
        public int RecvBufferLen;
        /// <summary>
        /// 可组成XML报文的数据缓冲区最大大小
        /// </summary>
        public int MAX_XMLMsgDataBufferLen;


        #endregion

        #region 常量
        /// <summary>
        /// 由XML报文数据组装的报文大小
        /// </summary>
        public const int MAX_RXMLMBLen = 128 * 1000;

        #endregion

        /// <summary>
        /// 构造函数初始化相关数据
        /// </summary>
        public EtyUserSessionData()
        {
            // Leaves room for two maximum-size messages plus 32 bytes each; for example,
            // XMLMsgMaxLen 8000 gives (8000 + 32) * 2 = 16064 bytes.
            RecvBufferLen = (ConfigInfoXML.GetInstance().XMLMsgMaxLen + 32) * 2;
            // Caps the receive buffer at 128 * 1024 = 131072 bytes, which any XMLMsgMaxLen above
            // 65504 would exceed.
            if(RecvBufferLen >(128*1024))
            {
                RecvBufferLen = (128*1024);
            }
            // Sized for four maximum messages and not capped; for example, 8000 gives 32128. The
            // methods in this class do not read this value.
            MAX_XMLMsgDataBufferLen = (ConfigInfoXML.GetInstance().XMLMsgMaxLen + 32) * 4;
        }
        /// <summary>
        /// 分配接收到数据的临时缓冲区
        /// </summary>
        public byte[] AllocateRecvBuffer()
        {
            // Each call replaces RecvBuffer with a new array, so any array a caller kept from an
            // earlier call is no longer the session's buffer.
            RecvBuffer = new byte[RecvBufferLen];
            Array.Clear(RecvBuffer, 0, RecvBufferLen);
            return RecvBuffer;
        }

        #region XMLMsgDataBuffer 操作函数

        /// <summary>
        /// 用于组成XML报文的数据缓冲区
        /// </summary>
        private byte[] xmlmsgdataBuffer = null;

        /// <summary>
        /// 清除XMLMsgDataBuffer的数据
        /// </summary>
        public void ClearXMLMsgDataBuffer()
        {
            // Drops any partially assembled message; the next append starts a fresh buffer and
            // XMLMsgDataBufferLen reads 0.
            xmlmsgdataBuffer = null;
        }
        /// <summary>
        /// 从XMLMsgDataBuffer的首部取出一段长度为_completeMsgLen的数据来，取出后XMLMsgDataBuffer中将不在有这些数据
        /// </summary>
        public byte[] MoveOutCompleteMsgFromRXMLMB(int _completeMsgLen)
        {
            // Null means nothing is buffered yet, so no message can be taken.
            if (xmlmsgdataBuffer == null)
            {
                return null;
            }
            // Too few bytes means the message is still incomplete; the buffer is left untouched so
            // later appends can complete it.
            if (xmlmsgdataBuffer.Length < _completeMsgLen)
            {
                return null;
            }
            byte[] completeMsg = null;
            // On an exact fit the stored array itself is returned without copying, and the buffer
            // is emptied.
            if (xmlmsgdataBuffer.Length == _completeMsgLen)
            {
                completeMsg = xmlmsgdataBuffer;
                xmlmsgdataBuffer = null;
                return completeMsg;
            }

            // Splits the buffer in two. For example, with 10 buffered bytes and _completeMsgLen 4,
            // bytes 0 to 3 are returned and bytes 4 to 9 become the new 6-byte buffer.
            completeMsg = new byte[_completeMsgLen];
            byte[] leftData = new byte[xmlmsgdataBuffer.Length - _completeMsgLen];
            Array.Copy(xmlmsgdataBuffer, 0, completeMsg, 0, _completeMsgLen);
            Array.Copy(xmlmsgdataBuffer, _completeMsgLen, leftData, 0, xmlmsgdataBuffer.Length - _completeMsgLen);
            xmlmsgdataBuffer = leftData;
            return completeMsg;
        }

        /// <summary>
        /// 取得XMLMsgDataBuffer对应的数据
        /// </summary>
        public byte[] XMLMsgDataBuffer
        {
            get
            {
                // Returns the live internal array, not a copy, and returns null when empty.
                return xmlmsgdataBuffer;
            }
        }
        /// <summary>
        /// 取得XMLMsgDataBuffer的长度
        /// </summary>
        public int XMLMsgDataBufferLen
        {
            get
            {
                // A null buffer is reported as length 0, so callers need not check for null.
                if (xmlmsgdataBuffer == null)
                {
                    return 0;
                }
                return xmlmsgdataBuffer.Length;
            }
        }
        /// <summary>
        /// 将指定大小的数据追加到XMLMsgDataBuffer的末尾
        /// </summary>
        public int Add2XMLMsgDataBuffer(ref byte[] _sourceBuffer, int _bufferLen)
        {
            //开始的时候XMLMsgDataBuffer为空
            if (xmlmsgdataBuffer == null)
            {
                // The first append copies exactly _bufferLen bytes, so the source array, such as
                // RecvBuffer, can be reused for the next receive. A length of 0 leaves an empty
                // array rather than null.
                xmlmsgdataBuffer = new byte[_bufferLen];
                Array.Copy(_sourceBuffer, 0, xmlmsgdataBuffer, 0, _bufferLen);
                return xmlmsgdataBuffer.Length;
            }

            //数据可以写入的
            byte[] newBuffer = new byte[xmlmsgdataBuffer.Length + _bufferLen];
            // Every append allocates a new array and copies the old contents first, then the new
            // bytes after them; 100 buffered bytes plus 50 new bytes give a 150-byte buffer.
            Array.Copy(xmlmsgdataBuffer, 0, newBuffer, 0, xmlmsgdataBuffer.Length);
            Array.Copy(_sourceBuffer, 0, newBuffer, xmlmsgdataBuffer.Length, _bufferLen);
            xmlmsgdataBuffer = newBuffer;
            // Returns the total number of buffered bytes after the append, not the number just
            // added.
            return xmlmsgdataBuffer.Length;
        }

        #endregion





    }
    /// <summary>
    /// 将数据转发到用户时需要的数据块，的XML格式
    /// </summary>
    public class EtyUserXMLMsgDataBlock
    {
        /// <summary>
        /// XML的XmlMsg节点
        /// </summary>
        public System.Xml.XmlNode XmlMsgNode = null;
        /// <summary>
        /// XML数据
        /// </summary>
        public string XMLMsg = "";
        /// <summary>
        /// ISCP返回的原始数据
        /// </summary>
        public byte[] RawData = null;
    }
}

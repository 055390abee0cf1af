/*
 * Converts WanM protocol packet objects to and from Message byte streams, and builds outgoing
 * packet objects. On the receiving side, a caller can peek at a message's type with
 * GetWanMPacketType and then call the matching Deserialize method. Each of these reads the header
 * and then its body fields in a fixed wire order. Any non-success read status becomes an
 * InvalidDataException through handleException, and after a full read the Message is rewound to
 * position 0. On the sending side, a Create method fills a packet with its Type and a LenOfData of
 * 0. SerializeWanMPacket then picks a private serializer by Type; that serializer appends the
 * header and body, patches the real length through resetLenOfDataField and attaches a
 * MessageProperty carrying a priority. Every member is static, so the only state a call changes is
 * the position and contents of the Message and packet passed to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using misaren.WanM.DotNetWanM;
using System.IO;
using System.Xml;

namespace MISAREN.DCOM.WanM
{
    public class WanMProtocolEngine
    {
        
        /// <summary>
        /// Turns a status code into an exception. Any code other than SmcSccWanMessageSuccessed
        /// raises InvalidDataException, whose text is the given context message followed by the
        /// code. Deserializers pass it the result of each Read call. They also pass
        /// SmcSccWanMessageInvalidMessage directly when their own length or count checks fail, so
        /// every parse error in this class surfaces as the same exception type.
        /// </summary>
        private static void handleException(ErrorCode _errCode, string _errMsg)
        {
            if (_errCode != ErrorCode.SmcSccWanMessageSuccessed)
                throw new InvalidDataException(_errMsg + "，错误码" + _errCode);
        }

        /// <summary>
        /// 根据登录响应字节流消息生成登录响应包对象
        /// </summary>
        /// <param name="_source">登录响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckLogin DeserializePktAckLogin(Message _source)
        {
            // Reads three fields in wire order: a 16-bit Type, a 16-bit LenOfData and a signed
            // 16-bit login RetCode. The header values are copied into the packet exactly as read.
            Entity.WanM.PktAckLogin packet = new Entity.WanM.PktAckLogin();
            // Each Read call advances the Message's position, so the order of these calls must
            // match the byte order on the wire. Swapping two reads would shift every later field.
            handleException(_source.ReadUInt16(out packet.Type), "根据登录响应字节流消息生成登录响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据登录响应字节流消息生成登录响应包对象时读取包长度失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据登录响应字节流消息生成登录响应包对象时读取登录返回码失败");
            // Rewinding to 0 lets the same Message be read again from the start, for example after
            // GetWanMPacketType has already peeked at it. If a read throws earlier, this line is
            // not reached and the position stays where the failed read stopped.
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询服务器时间字节流消息生成查询服务器时间响应包对象
        /// </summary>
        /// <param name="_source">根据查询服务器时间字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckSession DeserializePktAckSession(Message _source)
        {
            // After the header, reads a signed RetCode and then three strings: InstName,
            // SessionName and SessionID. The strings follow the same order in which
            // SerializePktSession writes them.
            Entity.WanM.PktAckSession packet = new Entity.WanM.PktAckSession();
            handleException(_source.ReadUInt16(out packet.Type), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取包长度失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取返回码失败");
            handleException(_source.ReadString(out packet.InstName), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取InstName失败");
            handleException(_source.ReadString(out packet.SessionName), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取SessionName失败");
            handleException(_source.ReadString(out packet.SessionID), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取SessionID失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询服务器时间字节流消息生成查询服务器时间响应包对象
        /// </summary>
        /// <param name="_source">根据查询服务器时间字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckServerTime DeserializePktAckServerTime(Message _source)
        {
            // The server time arrives as one string after the header. No date parsing happens
            // here, so NowTime keeps whatever text the server sent.
            Entity.WanM.PktAckServerTime packet = new Entity.WanM.PktAckServerTime();
            handleException(_source.ReadUInt16(out packet.Type), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.NowTime), "根据查询服务器时间字节流消息生成查询服务器时间响应包对象时读取时间字符串失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询错误消息列表响应字节流消息生成查询错误消息列表响应包对象
        /// </summary>
        /// <param name="_source">查询错误消息列表响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckErrMsg DeserializePktAckErrMsg(Message _source)
        {
            // Reads a counted list: a 16-bit count, then that many ErrMsg records, each made of a
            // 16-bit code and two strings. With a count of 0 the loop never runs, and only the
            // header and the count are consumed.
            Entity.WanM.PktAckErrMsg packet = new Entity.WanM.PktAckErrMsg();
            handleException(_source.ReadUInt16(out packet.Type), "根据查询错误消息列表响应字节流消息生成查询错误消息列表响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据查询错误消息列表响应字节流消息生成查询错误消息列表响应包对象时读取包长度失败");
            handleException(_source.ReadUInt16(out packet.ErrMsgNumber), "根据查询错误消息列表响应字节流消息生成查询错误消息列表响应包对象时读取错误消息数目失败");
            for (int i = 0; i < packet.ErrMsgNumber; i++)
            {
                Entity.WanM.ErrMsg em = new Entity.WanM.ErrMsg();
                // The index i placed in the error text is zero-based, so a failure in the first
                // record reports 第0个.
                handleException(_source.ReadUInt16(out em.Code), "根据查询错误消息列表响应字节流消息生成查询错误消息列表响应包对象时，在生成第" + i + "个消息实体时读取错误码失败");
                handleException(_source.ReadString(out em.Name), "根据查询错误消息列表响应字节流消息生成查询错误消息列表响应包对象时，在生成第" + i + "个消息实体时读取错误名失败");
                handleException(_source.ReadString(out em.Desc), "根据查询错误消息列表响应字节流消息生成查询错误消息列表响应包对象时，在生成第" + i + "个消息实体时读取错误描述字符串失败");
                // A record is added only after all its fields have been read, so a failure never
                // leaves a half-filled ErrMsg in the list. The packet itself is not returned when
                // an exception escapes.
                packet.ErrMsgList.Add(em);
            }
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询文件类型响应字节流消息生成查询文件类型包对象
        /// </summary>
        /// <param name="_source">查询文件类型响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckFileType DeserializePktAckFileType(Message _source)
        {
            // Each file type record has nine fields: eight strings followed by a 32-bit Priority.
            // IsCompressed and IsUpDown are read as strings rather than flags, so callers must
            // interpret their text themselves.
            Entity.WanM.PktAckFileType packet = new Entity.WanM.PktAckFileType();
            handleException(_source.ReadUInt16(out packet.Type), "根据查询文件类型响应字节流消息生成查询文件类型包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据查询文件类型响应字节流消息生成查询文件类型包对象时读取包长度失败");
            handleException(_source.ReadUInt16(out packet.FileTypeNumber), "根据查询文件类型响应字节流消息生成查询文件类型包对象时读取文件类型信息数失败");
            // The loop bound is the 16-bit FileTypeNumber just read, so at most 65535 records are
            // parsed from one message.
            for (int i = 0; i < packet.FileTypeNumber; i++)
            {
                Entity.WanM.FileType ft = new Entity.WanM.FileType();
                handleException(_source.ReadString(out ft.TypeName), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取类型名失败");
                handleException(_source.ReadString(out ft.GroupName), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取分组名失败");
                handleException(_source.ReadString(out ft.FileNamePattern), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取文件匹配模式字符串失败");
                handleException(_source.ReadString(out ft.FileStructure), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取文件结构字符串失败");
                handleException(_source.ReadString(out ft.CheckRules), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取文件校验规则字符串失败");
                handleException(_source.ReadString(out ft.IsCompressed), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取是否压缩选项失败");
                handleException(_source.ReadString(out ft.IsUpDown), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取是否上传字符串失败");
                handleException(_source.ReadString(out ft.DeadLine), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取下线时间字符串失败");
                // Priority is the only numeric field in the record and is read after all eight
                // strings, which matches its position on the wire.
                handleException(_source.ReadUInt32(out ft.Priority), "根据查询文件类型响应字节流消息生成查询文件类型包对象时，在生成第" + i + "个文件类型实体时读取优先级失败");
                packet.FileTypeList.Add(ft);
            }
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据下载历史文件响应字节流消息生成下载历史文件响应包对象
        /// </summary>
        /// <param name="_source">下载历史文件响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckReqHisFile DeserializePktAckReqHisFile(Message _source)
        {
            // Field order is FileID, QueryID, then RetCode. Here the return code comes after the
            // identifiers, unlike the login and session replies, where it directly follows the
            // header.
            Entity.WanM.PktAckReqHisFile packet = new Entity.WanM.PktAckReqHisFile();
            handleException(_source.ReadUInt16(out packet.Type), "根据下载历史文件响应字节流消息生成下载历史文件响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据下载历史文件响应字节流消息生成下载历史文件响应包对象时读取包长度失败");
            handleException(_source.ReadUInt32(out packet.FileID), "根据下载历史文件响应字节流消息生成下载历史文件响应包对象时读取文件ID失败");
            handleException(_source.ReadString(out packet.QueryID), "根据下载历史文件响应字节流消息生成下载历史文件响应包对象时读取查询ID失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据下载历史文件响应字节流消息生成下载历史文件响应包对象时读取返回码失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据下载配置文件响应字节流消息生成下载配置文件响应包对象
        /// </summary>
        /// <param name="_source">下载配置文件响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckReqCfgFile DeserializePktAckReqCfgFile(Message _source)
        {
            // Same layout as the history-file reply without the FileID: QueryID first, then a
            // signed 16-bit RetCode.
            Entity.WanM.PktAckReqCfgFile packet = new Entity.WanM.PktAckReqCfgFile();
            handleException(_source.ReadUInt16(out packet.Type), "根据下载配置文件响应字节流消息生成下载配置文件响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据下载配置文件响应字节流消息生成下载配置文件响应包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.QueryID), "根据下载配置文件响应字节流消息生成下载配置文件响应包对象时读取查询ID失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据下载配置文件响应字节流消息生成下载配置文件响应包对象时读取返回码失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据下发指令字节流消息生成下发指令包对象
        /// </summary>
        /// <param name="_source">下发指令字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktDownloadMsg DeserializePktDownloadMsg(Message _source)
        {
            // Unlike the Ack parsers, this one reads no return code. After the header come a
            // 16-bit CommandType and a Msg string.
            Entity.WanM.PktDownloadMsg packet = new Entity.WanM.PktDownloadMsg();
            handleException(_source.ReadUInt16(out packet.Type), "根据下发指令字节流消息生成下发指令包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据下发指令字节流消息生成下发指令包对象时读取包长度失败");
            handleException(_source.ReadUInt16(out packet.CommandType), "根据下发指令字节流消息生成下发指令包对象时读取命令类型失败");
            handleException(_source.ReadString(out packet.Msg), "根据下发指令字节流消息生成下发指令包对象时读取消息内容失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询开户代号响应字节流消息生成开户代号响应包对象
        /// </summary>
        /// <param name="_source">查询开户代号响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckKHDH DeserializePktAckKHDH(Message _source)
        {
            // Reads a 16-bit count, then one string per entry. Each string is wrapped in its own
            // KHDH object and appended to khdhs in arrival order.
            Entity.WanM.PktAckKHDH packet = new Entity.WanM.PktAckKHDH();
            handleException(_source.ReadUInt16(out packet.Type), "根据查询开户代号响应字节流消息生成开户代号响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据查询开户代号响应字节流消息生成开户代号响应包对象时读取包长度失败");
            handleException(_source.ReadUInt16(out packet.KHDHNumber), "根据查询开户代号响应字节流消息生成开户代号响应包对象时读取开户代号数目失败");
            for (int i = 0; i < packet.KHDHNumber; i++)
            {
                Entity.WanM.KHDH khdh = new Entity.WanM.KHDH();
                handleException(_source.ReadString(out khdh.khdh), "根据查询开户代号响应字节流消息生成开户代号响应包对象时，在生成第" + i + "个开户代号实体时读取开户代号字符串失败");
                packet.khdhs.Add(khdh);
            }
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询席位号响应字节流消息生成查询席位号响应包对象
        /// </summary>
        /// <param name="_source">查询席位号响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckBrokerNo DeserializePktAckBrokerNo(Message _source)
        {
            // Same counted-string shape as DeserializePktAckKHDH: a 16-bit count, then one
            // BrokerNumber string per BrokerNo entry added to BrokerNoList.
            Entity.WanM.PktAckBrokerNo packet = new Entity.WanM.PktAckBrokerNo();
            handleException(_source.ReadUInt16(out packet.Type), "根据查询席位号响应字节流消息生成查询席位号响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据查询席位号响应字节流消息生成查询席位号响应包对象时读取包长度失败");
            handleException(_source.ReadUInt16(out packet.BrokerNoNumber), "根据查询席位号响应字节流消息生成查询席位号响应包对象时读取席位号数目失败");
            for (int i = 0; i < packet.BrokerNoNumber; i++)
            {
                Entity.WanM.BrokerNo brokerNo = new Entity.WanM.BrokerNo();
                handleException(_source.ReadString(out brokerNo.BrokerNumber), "根据查询席位号响应字节流消息生成查询席位号响应包对象时，在生成第" + i + "个席位号实体时读取席位号字符串失败");
                packet.BrokerNoList.Add(brokerNo);
            }
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询历史文件任务响应字节流消息生成历史文件任务查询响应包对象
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        public static Entity.WanM.PktAckFileTaskHistoryQuery DeserializePktAckFileTaskHistoryQuery(Message _source)
        {
            // Reads the header, QueryID, RetCode and a 32-bit task count, then hands each task
            // record to readFileTaskInfo. DeserializePktFileTask uses the same reader, so both
            // packet types share one task layout, and a change to readFileTaskInfo affects both.
            Entity.WanM.PktAckFileTaskHistoryQuery packet = new Entity.WanM.PktAckFileTaskHistoryQuery();
            handleException(_source.ReadUInt16(out packet.Type), "根据历史文件任务查询响应字节流消息生成历史文件任务查询响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据历史文件任务查询响应字节流消息生成历史文件任务查询响应包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.QueryID), "根据历史文件任务查询响应字节流消息生成历史文件任务查询响应包对象时读取查询ID失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据历史文件任务查询响应字节流消息生成历史文件任务查询响应包对象时读取返回码失败");
            handleException(_source.ReadUInt32(out packet.FileTaskNumber), "根据历史文件任务查询响应字节流消息生成历史文件任务查询响应包对象时读取文件任务数目失败");
            // FileTasks is replaced with a new empty list before any record is read, so a count of
            // 0 still returns a non-null, empty list.
            packet.FileTasks = new List<Entity.WanM.FileTaskInfo>();
            if (packet.FileTaskNumber != 0)
            {
                for (int i = 0; i < packet.FileTaskNumber; i++)
                {
                    try
                    {
                        // readFileTaskInfo advances the same Message, so each iteration starts
                        // exactly where the previous task record ended.
                        Entity.WanM.FileTaskInfo fti = readFileTaskInfo(ref _source);
                        packet.FileTasks.Add(fti);
                    }
                    catch (Exception ex)
                    {
                        // Any failure inside a task record, including the InvalidDataException
                        // from handleException, is rethrown as a new InvalidDataException. The new
                        // text adds the zero-based task index, and only the inner message text is
                        // carried over, not the original exception object.
                        throw new InvalidDataException("根据历史文件任务查询响应字节流消息生成历史文件任务查询响应包对象时，在生成第" + i + "个文件任务实体时失败，原因:" + ex.Message);
                    }
                }//for (int i = 0; i < packet.FileTaskNumber; i++)
            }//if (packet.FileTaskNumber != 0)
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据上行记录确认信息字节流消息生成上行记录确认信息包对象
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        public static Entity.WanM.PktOrderCfmInfo DeserializePktOrderCfmInfo(Message _source)
        {
            // After the header, reads InstName, GroupName and a 32-bit OrderCfmAccount. This
            // packet carries no return code.
            Entity.WanM.PktOrderCfmInfo packet = new Entity.WanM.PktOrderCfmInfo();
            handleException(_source.ReadUInt16(out packet.Type), "根据上行记录确认信息字节流消息生成上行记录确认信息包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据上行记录确认信息字节流消息生成上行记录确认信息包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.InstName), "根据上行记录确认信息字节流消息生成上行记录确认信息包对象时读取指令名失败");
            handleException(_source.ReadString(out packet.GroupName), "根据上行记录确认信息字节流消息生成上行记录确认信息包对象时读取分组名失败");
            handleException(_source.ReadUInt32(out packet.OrderCfmAccount), "根据上行记录确认信息字节流消息生成上行记录确认信息包对象时读取读取确认笔数失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据查询系统配置信息响应字节流消息生成查询系统配置信息响应包对象
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        public static Entity.WanM.PktAckConfig DeserializePktAckConfig(Message _source)
        {
            // Reads a 16-bit count, then that many name/value string pairs into ConfigList. The
            // list does no lookup, so a name sent twice appears as two separate entries.
            Entity.WanM.PktAckConfig packet = new Entity.WanM.PktAckConfig();
            handleException(_source.ReadUInt16(out packet.Type), "根据查询系统配置信息响应字节流消息生成查询系统配置信息响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据查询系统配置信息响应字节流消息生成查询系统配置信息响应包对象时读取包长度失败");
            handleException(_source.ReadUInt16(out packet.ConfigNumber), "根据查询系统配置信息响应字节流消息生成查询系统配置信息响应包对象时读取配置项数目失败");
            for (int i = 0; i < packet.ConfigNumber; i++)
            {
                Entity.WanM.ConfigItem ci = new Entity.WanM.ConfigItem();
                handleException(_source.ReadString(out ci.ItemName), "根据查询系统配置信息响应字节流消息生成查询系统配置信息响应包对象时，在生成第" + i + "个配置项实体时读取配置项名称失败");
                handleException(_source.ReadString(out ci.ItemValue), "根据查询系统配置信息响应字节流消息生成查询系统配置信息响应包对象时，在生成第" + i + "个配置项实体时读取配置项值失败");
                packet.ConfigList.Add(ci);
            }
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// Reads one file task record of thirteen fields starting at the current position, and
        /// leaves the position just past it. That is what lets both callers loop over consecutive
        /// records. It does not rewind; each caller resets the Message once the whole list has been
        /// read.
        /// </summary>
        private static Entity.WanM.FileTaskInfo readFileTaskInfo(ref Message _source)
        {
            Entity.WanM.FileTaskInfo fti = new Entity.WanM.FileTaskInfo();
            handleException(_source.ReadUInt32(out fti.FileID), "从字节消息流中读取文件任务信息时读取文件ID失败");
            handleException(_source.ReadString(out fti.GroupName), "从字节消息流中读取文件任务信息时读取用户组名称失败");
            handleException(_source.ReadString(out fti.TypeName), "从字节消息流中读取文件任务信息时读取文件类型名失败");
            handleException(_source.ReadString(out fti.Sender), "从字节消息流中读取文件任务信息时读取发送者名称失败");
            handleException(_source.ReadString(out fti.Receiver), "从字节消息流中读取文件任务信息时读取接收者名称失败");
            handleException(_source.ReadString(out fti.ClientFileName), "从字节消息流中读取文件任务信息时读取客户端文件名失败");
            // The two sizes are read as unsigned 64-bit values. OverWrittenID, two reads later, is
            // the record's only signed 64-bit field, matching the long that CreatePktReqUploadFile
            // accepts for its overwrite id.
            handleException(_source.ReadUInt64(out fti.FileLength), "从字节消息流中读取文件任务信息时读取客户端文件名失败");
            handleException(_source.ReadUInt64(out fti.ReceivedLength), "从字节消息流中读取文件任务信息时读取已接收到的长度失败");
            handleException(_source.ReadUInt16(out fti.FileStatus), "从字节消息流中读取文件任务信息时读取文件状态失败");
            handleException(_source.ReadInt64(out fti.OverWrittenID), "从字节消息流中读取文件任务信息时读取覆盖ID失败");
            handleException(_source.ReadString(out fti.FileTime), "从字节消息流中读取文件任务信息时读取文件时间字符串失败");
            handleException(_source.ReadString(out fti.IsAutoDownload), "从字节消息流中读取文件任务信息时读取是否自动下载字符串失败");
            handleException(_source.ReadString(out fti.Attachment), "从字节消息流中读取文件任务信息时读取附件字符串失败");
            return fti;
        }

        /// <summary>
        /// 根据文件任务数据字节流消息生成文件任务数据包对象
        /// </summary>
        /// <param name="_source">文件任务数据字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktFileTask DeserializePktFileTask(Message _source)
        {
            // Reads the header, a 32-bit Date value and a 32-bit task count, then loops over
            // readFileTaskInfo like the history-query reply does. Unlike that method, it appends
            // to the FileTaskList the packet already holds, so that list must exist when the
            // packet is constructed.
            Entity.WanM.PktFileTask packet = new Entity.WanM.PktFileTask();
            handleException(_source.ReadUInt16(out packet.Type), "根据文件任务数据字节流消息生成文件任务数据包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据文件任务数据字节流消息生成文件任务数据包对象时读取包长度失败");
            handleException(_source.ReadUInt32(out packet.Date), "根据文件任务数据字节流消息生成文件任务数据包对象时读取是否是当天日期字符串失败");
            handleException(_source.ReadUInt32(out packet.FileTaskNumber), "根据文件任务数据字节流消息生成文件任务数据包对象时读取文件任务数目失败");
            // Each record read here is consumed in sequence from the shared position. A count
            // larger than the records actually present fails inside readFileTaskInfo, and the
            // failure is reported by the catch below.
            for (int i = 0; i < packet.FileTaskNumber; i++)
            {
                try
                {
                    Entity.WanM.FileTaskInfo fti = readFileTaskInfo(ref _source);
                    packet.FileTaskList.Add(fti);
                }
                catch (Exception ex)
                {
                    // As in the history-query parser, the task index in the message is zero-based,
                    // and only the inner exception's text is kept.
                    throw new InvalidDataException("根据文件任务数据字节流消息生成文件任务数据包对象时，在生成第" + i + "个文件任务实体时失败，原因:" + ex.Message);
                }
            }
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据文件数据字节流消息生成文件数据包对象
        /// </summary>
        /// <param name="_source">文件数据字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktFileData DeserializePktFileData(Message _source)
        {
            // Reads one chunk of file content: FileID, a 64-bit StartPos for the chunk's place in
            // the file, and a 32-bit DataLen, followed by DataLen raw bytes.
            Entity.WanM.PktFileData packet = new Entity.WanM.PktFileData();
            handleException(_source.ReadUInt16(out packet.Type), "根据文件数据字节流消息生成文件数据包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据文件数据字节流消息生成文件数据包对象时读取包长度失败");
            handleException(_source.ReadUInt32(out packet.FileID), "根据文件数据字节流消息生成文件数据包对象时读取文件ID失败");
            handleException(_source.ReadUInt64(out packet.StartPos), "根据文件数据字节流消息生成文件数据包对象时读取文件数据在文件中的起始位置失败");
            handleException(_source.ReadUInt32(out packet.DataLen), "根据文件数据字节流消息生成文件数据包对象时读取文件数据长度失败");
            // DataLen comes from the wire, so it is checked against the Message's data length
            // before it sizes an allocation. For example, a DataLen of 70000 in a 2000-byte
            // message throws here instead of allocating 70000 bytes.
            if (packet.DataLen > _source.GetDataLen())
                handleException(ErrorCode.SmcSccWanMessageInvalidMessage, "根据文件数据字节流消息生成文件数据包对象时文件数据长度超出消息长度");
            packet.Data = new byte[packet.DataLen];
            // ReadData returns how many bytes it actually copied. Any count other than DataLen is
            // reported as an invalid message.
            if (packet.DataLen != _source.ReadData(packet.Data, (int)packet.DataLen))
                handleException(ErrorCode.SmcSccWanMessageInvalidMessage, "根据文件数据字节流消息生成文件数据包对象时读取文件数据失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据申请建立上传文件任务响应字节流消息生成申请建立上传文件任务响应包对象
        /// </summary>
        /// <param name="_source">申请建立上传文件任务响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckReqUploadFile DeserializePktAckReqUploadFile(Message _source)
        {
            // Reads QueryID, then ReadyFileName, then RetCode. Both strings are also sent by
            // SerializePktReqUploadFile, where ReadyFileName is likewise the last string written.
            Entity.WanM.PktAckReqUploadFile packet = new Entity.WanM.PktAckReqUploadFile();
            handleException(_source.ReadUInt16(out packet.Type), "根据申请建立上传文件任务响应字节流消息生成申请建立上传文件任务响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据申请建立上传文件任务响应字节流消息生成申请建立上传文件任务响应包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.QueryID), "根据申请建立上传文件任务响应字节流消息生成申请建立上传文件任务响应包对象时读取查询ID失败");
            handleException(_source.ReadString(out packet.ReadyFileName), "根据申请建立上传文件任务响应字节流消息生成申请建立上传文件任务响应包对象时读取上传文件就绪标识文件名失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据申请建立上传文件任务响应字节流消息生成申请建立上传文件任务响应包对象时读取返回码失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据指令初始化响应字节流消息生成指令初始化响应包对象
        /// </summary>
        /// <param name="_source">指令初始化响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckTnovrInfo DeserializePktAckTnovrInfo(Message _source)
        {
            // After the header, reads an InstName string and a signed 16-bit RetCode.
            Entity.WanM.PktAckTnovrInfo packet = new Entity.WanM.PktAckTnovrInfo();
            handleException(_source.ReadUInt16(out packet.Type), "根据指令初始化响应字节流消息生成指令初始化响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据指令初始化响应字节流消息生成指令初始化响应包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.InstName), "根据指令初始化响应字节流消息生成指令初始化响应包对象时读取指令名失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据指令初始化响应字节流消息生成指令初始化响应包对象时读取返回码失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// Reads the header, a 32-bit FileID and a signed 16-bit RetCode for the upload-finish
        /// reply, in that order.
        /// </summary>
        public static Entity.WanM.PktAckUploadFileFinish DeserializePktAckUploadFileFinish(Message _source)
        {
            Entity.WanM.PktAckUploadFileFinish packet = new Entity.WanM.PktAckUploadFileFinish();

            handleException(_source.ReadUInt16(out packet.Type), "根据上传文件完成响应字节流消息生成上传文件完成响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据上传文件完成响应字节流消息生成上传文件完成响应包对象时读取包长度失败");
            handleException(_source.ReadUInt32(out packet.FileID), "根据上传文件完成响应字节流消息生成上传文件完成响应包对象时读取文件ID失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据上传文件完成响应字节流消息生成上传文件完成响应包对象时读取返回码失败");

            return packet;
        }

        /// <summary>
        /// 根据文件初始化响应字节流消息生成文件初始化响应包对象
        /// </summary>
        /// <param name="_source">文件初始化响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckFileInit DeserializePktAckFileInit(Message _source)
        {
            // The body is a single signed 16-bit RetCode. SerializePktFileInit, which builds the
            // request of the same family, sends only a header.
            Entity.WanM.PktAckFileInit packet = new Entity.WanM.PktAckFileInit();
            handleException(_source.ReadUInt16(out packet.Type), "根据文件初始化响应字节流消息生成文件初始化响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据文件初始化响应字节流消息生成文件初始化响应包对象时读取包长度失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据文件初始化响应字节流消息生成文件初始化响应包对象时读取返回码失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据开始传输文件响应字节流消息生成开始传输文件响应包对象
        /// </summary>
        /// <param name="_source">开始传输文件响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckFileTaskBegin DeserializePktAckFileTaskBegin(Message _source)
        {
            // FileID comes before RetCode. SerializePktFileTaskBegin sends a FileID as well, so
            // the reply carries an id that can be compared against the request's.
            Entity.WanM.PktAckFileTaskBegin packet = new Entity.WanM.PktAckFileTaskBegin();
            handleException(_source.ReadUInt16(out packet.Type), "根据开始传输文件响应字节流消息生成开始传输文件响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据开始传输文件响应字节流消息生成开始传输文件响应包对象时读取包长度失败");
            handleException(_source.ReadUInt32(out packet.FileID), "根据开始传输文件响应字节流消息生成开始传输文件响应包对象时读取文件ID失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据开始传输文件响应字节流消息生成开始传输文件响应包对象时读取返回码失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据上行错误委托信息字节流消息生成上行错误委托信息包对象
        /// </summary>
        /// <param name="_source">上行错误委托信息字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktBadOrder DeserializePktBadOrder(Message _source)
        {
            // Reads InstName, GroupName and a 32-bit RecNo, then one raw byte as ErrCode. That
            // byte is read with ReadData rather than a typed reader, so its only failure signal is
            // the returned byte count.
            Entity.WanM.PktBadOrder packet = new Entity.WanM.PktBadOrder();
            handleException(_source.ReadUInt16(out packet.Type), "根据上行错误委托信息字节流消息生成上行错误委托信息包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据上行错误委托信息字节流消息生成上行错误委托信息包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.InstName), "根据上行错误委托信息字节流消息生成上行错误委托信息包对象时读取指令名称失败");
            handleException(_source.ReadString(out packet.GroupName), "根据上行错误委托信息字节流消息生成上行错误委托信息包对象时读取分组名失败");
            handleException(_source.ReadUInt32(out packet.RecNo), "根据上行错误委托信息字节流消息生成上行错误委托信息包对象时读取指令序号失败");
            byte[] _datas = new byte[1];
            // ReadData returns the number of bytes copied; any value other than 1 means the error
            // byte was not available.
            if(1!=_source.ReadData(_datas,1))
                handleException(ErrorCode.SmcSccWanMessageInvalidMessage, "根据上行错误委托信息字节流消息生成上行错误委托信息包对象时读取错误码(1个ASCII字符)失败");
            // ErrCode keeps the raw byte value; no character conversion is applied.
            packet.ErrCode=_datas[0];
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据终止传输文件数据响应字节流消息生成终止传输文件数据响应包对象
        /// </summary>
        /// <param name="_source">终止传输文件数据响应字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckFileTaskStop DeserializePktAckFileTaskStop(Message _source)
        {
            // Field order is FileID, CurFileLen, RetCode and then QueryID. QueryID follows the
            // return code here, the reverse of the history and config replies, where QueryID comes
            // first.
            Entity.WanM.PktAckFileTaskStop packet = new Entity.WanM.PktAckFileTaskStop();
            handleException(_source.ReadUInt16(out packet.Type), "根据终止传输文件数据响应字节流消息生成终止传输文件数据响应包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据终止传输文件数据响应字节流消息生成终止传输文件数据响应包对象时读取包长度失败");
            handleException(_source.ReadUInt32(out packet.FileID), "根据终止传输文件数据响应字节流消息生成终止传输文件数据响应包对象时读取文件ID失败");
            handleException(_source.ReadUInt64(out packet.CurFileLen), "根据终止传输文件数据响应字节流消息生成终止传输文件数据响应包对象时读取已接收长度失败");
            handleException(_source.ReadInt16(out packet.RetCode), "根据终止传输文件数据响应字节流消息生成终止传输文件数据响应包对象时读取返回码失败");
            handleException(_source.ReadString(out packet.QueryID), "根据终止传输文件数据响应字节流消息生成终止传输文件数据响应包对象时读取查询ID失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据业务分组信息字节流消息生成业务分组信息包对象
        /// </summary>
        /// <param name="_source">业务分组信息字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktErrInst DeserializePktErrInst(Message _source)
        {
            // After the header, reads InstName, GroupName, a 32-bit RecNo and a BizSvc string, in
            // that order.
            Entity.WanM.PktErrInst packet = new Entity.WanM.PktErrInst();
            handleException(_source.ReadUInt16(out packet.Type), "根据业务分组信息字节流消息生成业务分组信息包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据业务分组信息字节流消息生成业务分组信息包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.InstName), "根据业务分组信息字节流消息生成业务分组信息包对象时读取指令类型失败");
            handleException(_source.ReadString(out packet.GroupName), "根据业务分组信息字节流消息生成业务分组信息包对象时读取分组类型失败");
            handleException(_source.ReadUInt32(out packet.RecNo), "根据业务分组信息字节流消息生成业务分组信息包对象时读取指令序号失败");
            handleException(_source.ReadString(out packet.BizSvc), "根据业务分组信息字节流消息生成业务分组信息包对象时读取业务类型失败");
            _source.SetPosition(0);
            return packet;
        }

        /// <summary>
        /// 根据业务分组信息字节流消息生成业务分组信息包对象
        /// </summary>
        /// <param name="_source">业务分组信息字节流消息</param>
        /// <returns></returns>
        public static Entity.WanM.PktAckGroup DeserializePktAckGroup(Message _source)
        {
            // Group names are not read with ReadString. Each one is a 32-bit byte count followed
            // by that many bytes, decoded as ASCII and trimmed. A count of 0 yields an empty
            // string entry.
            Entity.WanM.PktAckGroup packet = new Entity.WanM.PktAckGroup();
            handleException(_source.ReadUInt16(out packet.Type), "根据业务分组信息字节流消息生成业务分组信息包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据业务分组信息字节流消息生成业务分组信息包对象时读取包长度失败");
            handleException(_source.ReadUInt16(out packet.GroupNumber), "根据业务分组信息字节流消息生成业务分组信息包对象时读取业务分组数目失败");
            for (int i = 0; i < packet.GroupNumber; i++)
            {
                string grpName = "";
                uint grpNameLen = 0;
                _source.ReadUInt32(out grpNameLen);
                // The length read from the wire is bounded by the message's data length before it
                // sizes the buffer, as in DeserializePktFileData.
                if (grpNameLen > _source.GetDataLen())
                    handleException(ErrorCode.SmcSccWanMessageInvalidMessage, "根据业务分组信息字节流消息生成业务分组信息包对象时，第" + i + "个分组名长度超出消息长度");
                byte[] data = new byte[grpNameLen];
                // A short read means fewer name bytes were available than the count promised,
                // which is reported as an invalid message.
                if (grpNameLen != _source.ReadData(data, (int)grpNameLen))
                    handleException(ErrorCode.SmcSccWanMessageInvalidMessage, "根据业务分组信息字节流消息生成业务分组信息包对象时，在读取第" + i + "个分组名失败");
                // Encoding.ASCII maps every byte above 0x7F to '?', so only plain ASCII names come
                // through unchanged.
                grpName = Encoding.ASCII.GetString(data);
                // Trim strips leading and trailing whitespace, so a name padded to a fixed width,
                // such as "G1  ", is stored as "G1".
                packet.GroupNameList.Add(grpName.Trim());
            }
            _source.SetPosition(0);
            return packet;
        }
        /// <summary>
        /// 根据下行指令字节流消息生成下行指令包对象
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        public static Entity.WanM.PktTnover DeserializePktTnover(Message _source)
        {
            // Reads InstName and GroupName, a 32-bit record count, and then, for each record, a
            // 32-bit RecNo and a length-prefixed byte block. How each block is stored depends on
            // InstName, as the branches below show.
            Entity.WanM.PktTnover packet = new Entity.WanM.PktTnover();
            handleException(_source.ReadUInt16(out packet.Type), "根据下行指令字节流消息生成下行指令包对象时读取包类型失败");
            handleException(_source.ReadUInt16(out packet.LenOfData), "根据下行指令字节流消息生成下行指令包对象时读取包长度失败");
            handleException(_source.ReadString(out packet.InstName), "根据下行指令字节流消息生成下行指令包对象时读取指令名称失败");
            handleException(_source.ReadString(out packet.GroupName), "根据下行指令字节流消息生成下行指令包对象时读取分组名称失败");
            _source.ReadUInt32(out packet.TnoverNumber);
            for (int i = 0; i < packet.TnoverNumber; i++)
            {
                Entity.WanM.Tnover tnv = new Entity.WanM.Tnover();
                handleException(_source.ReadUInt32(out tnv.RecNo), "根据下行指令字节流消息生成下行指令包对象时，在生成第" + i + "个指令实体时读取指令序号失败");
                uint _accountTmp = 0;
                // The second 32-bit value of each record is its byte length. It is held in
                // _accountTmp and used both to size the buffer and as the expected ReadData count.
                handleException(_source.ReadUInt32(out _accountTmp), "根据下行指令字节流消息生成下行指令包对象时，在生成第" + i + "个指令实体时读取指令长度失败");
                // Bounds the wire length by the message size before allocating, so a corrupt
                // length fails as an invalid message rather than allocating a huge buffer.
                if (_accountTmp > _source.GetDataLen())
                    handleException(ErrorCode.SmcSccWanMessageInvalidMessage, "根据下行指令字节流消息生成下行指令包对象时，在生成第" + i + "个指令实体时指令长度超出消息长度");

                byte[] data = new byte[_accountTmp];
                if (_accountTmp != _source.ReadData(data, (int)_accountTmp))
                    handleException(ErrorCode.SmcSccWanMessageInvalidMessage, "根据下行指令字节流消息生成下行指令包对象时，在生成第" + i + "个指令实体时读取指令数据失败");
                // string.Compare with ignoreCase set to true matches "XML", "xml" and any other
                // casing. A null InstName compares as unequal and takes the else branch.
                if (string.Compare("XML", packet.InstName, true) == 0)
                {
                    // XML records are stored byte for byte, and RecLen equals the length read from
                    // the wire.
                    tnv.RecLen = _accountTmp;
                    tnv.TnoverData = new byte[tnv.RecLen];
                    Entity.HelpTool.CopyArray(data, 0, ref tnv.TnoverData, 0, data.Length);
                }
                else
                {
                    // Every other instruction type is widened by two bytes and framed with a space
                    // (0x20) at each end. For example, a 10-byte record becomes RecLen 12, with
                    // bytes 1 to 10 holding the data and bytes 0 and 11 set to 0x20.
                    tnv.RecLen = _accountTmp + 2;
                    tnv.TnoverData = new byte[tnv.RecLen];
                    Entity.HelpTool.CopyArray(data, 0, ref tnv.TnoverData, 1, data.Length);
                    tnv.TnoverData[0] = 0x20;
                    tnv.TnoverData[tnv.RecLen - 1] = 0x20;
                }
                packet.TnoverList.Add(tnv);
            }//for (int i = 0; i < packet.TnoverNumber; i++)
            _source.SetPosition(0);
            return packet;
        }

        #region  序列化

        /// <summary>
        /// 序列化玄武协议包数据，根据参数包类型生成包字节流
        /// </summary>
        /// <param name="_source">玄武协议包数据结构，必须是Entity.WanM命名空间下的类型</param>
        /// <returns></returns>
        public static Message SerializeWanMPacket<T>(T _source)
        {
            // Dispatch uses the Type field, not the runtime class. Each case casts _source with
            // as, so the object's class must agree with its Type, or the chosen serializer
            // receives null. _source itself must derive from PackHeader; otherwise packetHeader is
            // null and reading Type throws NullReferenceException.
            Entity.WanM.PackHeader packetHeader = _source as Entity.WanM.PackHeader;
            Message msg=null;
            switch (packetHeader.Type)
            {
                case (ushort)Entity.WanM.WanMPackType.PacketTypeLogin:
                    msg = SerializePktLogin(_source as Entity.WanM.PktLogin);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQueryErrMsg:
                    msg = SerializePktQueryErrMsg(_source as Entity.WanM.PktQueryErrMsg);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQueryServerTime:
                    msg = SerializePktQueryServerTime(_source as Entity.WanM.PktQueryServerTime);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQueryBrokerNo:
                    msg = SerializePktQueryBrokerNo(_source as Entity.WanM.PktQueryBrokerNo);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQueryKHDH:
                    msg= SerializePktQueryKHDH(_source as Entity.WanM.PktQueryKHDH);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQueryConfig:
                    msg = SerializePktQueryConfig(_source as Entity.WanM.PktQueryConfig);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeUploadLog:
                    msg=SerializePktUploadLog(_source as Entity.WanM.PktUploadLog);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQueryFileType:
                    msg= SerializePktQueryFileType(_source as Entity.WanM.PktQueryFileType);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeFileTaskHistoryQuery:
                    msg= SerializePktFileTaskHistoryQuery(_source as Entity.WanM.PktFileTaskHistoryQuery);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeReqHistoryFile:
                    msg= SerializePktReqHisFile(_source as Entity.WanM.PktReqHisFile);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeReqConfigFile:
                    msg= SerializePktReqCfgFile(_source as Entity.WanM.PktReqCfgFile);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeInstInfo:
                    msg= SerializePktInstInfo(_source as Entity.WanM.PktInstInfo);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeFileInit:
                    msg= SerializePktFileInit(_source as Entity.WanM.PktFileInit);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQueryGroup:
                    msg= SerializePktQueryGroup(_source as Entity.WanM.PktQueryGroup);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeQuit:
                    msg= SerializePktQuit(_source as Entity.WanM.PktQuit);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeOrder:
                    msg= SerializePktOrder(_source as Entity.WanM.PktOrder);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeBadOrderRange:
                    msg= SerializePktBadOrderRange(_source as Entity.WanM.PktBadOrderRange);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeReqUploadFile:
                    msg= SerializePktReqUploadFile(_source as Entity.WanM.PktReqUploadFile);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeFileTaskBegin:
                    msg= SerializePktFileTaskBegin(_source as Entity.WanM.PktFileTaskBegin);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeFileTaskStop:
                    msg= SerializePktFileTaskStop(_source as Entity.WanM.PktFileTaskStop);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeFileData:
                    msg= SerializePktFileData(_source as Entity.WanM.PktFileData);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeUploadFileFinish:
                    msg= SerializePktUploadFileFinish(_source as Entity.WanM.PktUploadFileFinish);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeDownloadFileFinish:
                    msg= SerializePktDownloadFileFinish(_source as Entity.WanM.PktDownloadFileFinish);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeSession:
                    msg = SerializePktSession(_source as Entity.WanM.PktSession);
                    break;
                case (ushort)Entity.WanM.WanMPackType.PacketTypeSessionQuit:
                    msg = SerializePktSessionQuit(_source as Entity.WanM.PktSessionQuit);
                    break;
                // Any Type with no case ends up here, including every reply type this engine only
                // deserializes. The exception text names the runtime class of _source rather than
                // the numeric Type.
                default:
                    throw new Entity.CustomException.InvalidProtocolException("WanM协议引擎未对" + _source.GetType().ToString() + "数据类型的包进行定义");
            }
            return msg;
        }

        /// <summary>
        /// Sends InstName and SessionName only; unlike SerializePktSession, there is no SessionID
        /// or heartbeat count. The LenOfData appended first is a placeholder that
        /// resetLenOfDataField overwrites once the body is complete.
        /// </summary>
        private static Message SerializePktSessionQuit(Entity.WanM.PktSessionQuit _source)
        {
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.InstName);
            msg.AppendString(_source.SessionName);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// Appends the header, three strings and HBNumber, then patches the length. HBNumber comes
        /// from the _maxHB argument of CreatePktSession.
        /// </summary>
        private static Message SerializePktSession(Entity.WanM.PktSession _source)
        {
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.InstName);
            msg.AppendString(_source.SessionName);
            msg.AppendString(_source.SessionID);
            msg.AppendInt(_source.HBNumber);
            // The length can only be computed once every body field is appended, so the reset must
            // stay after the last Append and before the message is returned.
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }



        /// <summary>
        /// 根据待序列化的下载历史包数据，序列化为下载历史包字节流
        /// </summary>
        /// <param name="_source">下载历史包数据</param>
        /// <returns>下载历史包字节流</returns>
        private static Message SerializePktReqHisFile(Entity.WanM.PktReqHisFile _source)
        {
            // Date goes on the wire as a string, FileID as an integer and QueryID as a string, in
            // that order. CreatePktReqHisFile stores the yyyymmdd text in Date unchanged.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.Date);
            msg.AppendInt(_source.FileID);
            msg.AppendString(_source.QueryID);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的历史文件任务查询包数据，序列化为历史文件任务查询包字节流
        /// </summary>
        /// <param name="_source">历史文件任务查询包数据</param>
        /// <returns>历史文件任务查询包字节流</returns>
        private static Message SerializePktFileTaskHistoryQuery(Entity.WanM.PktFileTaskHistoryQuery _source)
        {
            // The body is the Date and QueryID strings only; SerializePktReqHisFile has the same
            // pair plus a FileID between them.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.Date);
            msg.AppendString(_source.QueryID);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的下载配置文件包数据，序列化为下载配置文件包字节流
        /// </summary>
        /// <param name="_source">下载配置文件包数据</param>
        /// <returns>下载配置文件包字节流</returns>
        private static Message SerializePktReqCfgFile(Entity.WanM.PktReqCfgFile _source)
        {
            // The body is a single QueryID string, and DeserializePktAckReqCfgFile reads that same
            // QueryID back before the return code.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.QueryID);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的错误委托范围包数据，序列化为错误委托范围包字节流
        /// </summary>
        /// <param name="_source">错误委托范围包数据</param>
        /// <returns>错误委托范围包字节流</returns>
        private static Message SerializePktBadOrderRange(Entity.WanM.PktBadOrderRange _source)
        {
            // Sends InstName, GroupName and the StartRecNo/EndRecNo pair. This serializer and
            // SerializePktOrder are the only two tagged WANM_PRIORITY_ORD_SUPP rather than the
            // version-control priority.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.InstName);
            msg.AppendString(_source.GroupName);
            msg.AppendInt(_source.StartRecNo);
            msg.AppendInt(_source.EndRecNo);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_ORD_SUPP;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的下载文件完成包数据，序列化为下载文件完成包字节流
        /// </summary>
        /// <param name="_source">下载文件完成包数据</param>
        /// <returns>下载文件完成包字节流</returns>
        private static Message SerializePktDownloadFileFinish(Entity.WanM.PktDownloadFileFinish _source)
        {
            // The body is FileID alone. SerializePktUploadFileFinish has the same body but a
            // different priority.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendInt(_source.FileID);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的上传文件完成包数据，序列化为上传文件完成包字节流
        /// </summary>
        /// <param name="_source">上传文件完成包数据</param>
        /// <returns>上传文件完成包字节流</returns>
        private static Message SerializePktUploadFileFinish(Entity.WanM.PktUploadFileFinish _source)
        {
            // Uses WANM_PRIORITY_DATA_NORMAL, the same priority given to file data, rather than
            // the version-control priority of the download-finish packet.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendInt(_source.FileID);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_DATA_NORMAL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的文件数据包数据，序列化为文件数据包字节流
        /// </summary>
        /// <param name="_source">文件数据包数据</param>
        /// <returns>文件数据包字节流</returns>
        private static Message SerializePktFileData(Entity.WanM.PktFileData _source)
        {
            // Writes FileID, StartPos and DataLen, then the raw Data bytes. DataLen is written as
            // stored rather than recomputed, so it must equal Data.Length, because
            // DeserializePktFileData reads exactly DataLen bytes after it.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendInt(_source.FileID);
            msg.AppendInt(_source.StartPos);
            msg.AppendInt(_source.DataLen);
            msg.AppendData(_source.Data);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_DATA_NORMAL;
            // This is the only serializer in the class that sets a compression model, asking for
            // zlib on file content. Every other message leaves CompressModel at whatever value a
            // new MessageProperty starts with.
            mp.CompressModel=CompressModel.APPCOM_ZLIB;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的终止传输文件数据结构，序列化为终止传输文件数据的字节流
        /// </summary>
        /// <param name="_source">终止传输文件数据结构</param>
        /// <returns>终止传输文件数据的字节流</returns>
        private static Message SerializePktFileTaskStop(Entity.WanM.PktFileTaskStop _source)
        {
            // Sends FileID and QueryID only. The DownloadOrUpload flag set by
            // CreatePktFileTaskStop is not written to the message.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendInt(_source.FileID);
            msg.AppendString(_source.QueryID);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的开始传输文件结构，序列化为开始传输文件的字节流
        /// </summary>
        /// <param name="_source">开始传输文件结构</param>
        /// <returns>开始传输文件的字节流</returns>
        private static Message SerializePktFileTaskBegin(Entity.WanM.PktFileTaskBegin _source)
        {
            // The body is FileID followed by Offset, which CreatePktFileTaskBegin fills from its
            // long argument.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendInt(_source.FileID);
            msg.AppendInt(_source.Offset);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的申请建立上传文件任务结构，序列化为申请建立上传文件任务的字节流
        /// </summary>
        /// <param name="_source">申请建立上传文件任务结构</param>
        /// <returns>申请建立上传文件任务的字节流</returns>
        private static Message SerializePktReqUploadFile(Entity.WanM.PktReqUploadFile _source)
        {
            // Ten body fields in a fixed order: five strings, FileLength, OverWrittenID, then
            // FileTime, QueryID and ReadyFileName. This order differs from
            // CreatePktReqUploadFile's parameter order, where ReadyFileName is third, so wire
            // changes must follow this method, not the factory signature.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.GroupName);
            msg.AppendString(_source.TypeName);
            msg.AppendString(_source.Sender);
            msg.AppendString(_source.Receiver);
            msg.AppendString(_source.ClientFileName);
            msg.AppendInt(_source.FileLength);
            msg.AppendInt(_source.OverWrittenID);
            msg.AppendString(_source.FileTime);
            msg.AppendString(_source.QueryID);
            msg.AppendString(_source.ReadyFileName);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的下发指令包数据，序列化为下发指令包字节流
        /// </summary>
        /// <param name="_source">下发指令包数据</param>
        /// <returns>下发指令包字节流</returns>
        private static Message SerializePktOrder(Entity.WanM.PktOrder _source)
        {
            // Writes OrderNumber, then, for each order in OrderList, its RecNo, RecLen and raw
            // OrderData. OrderNumber is written as stored rather than recomputed from the list, so
            // the two must agree; each CreatePktOrder overload sets both together.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            msg.AppendString(_source.InstName);
            msg.AppendString(_source.GroupName);
            msg.AppendInt(_source.OrderNumber);
            foreach (Entity.WanM.Order ord in _source.OrderList)
            {
                msg.AppendInt(ord.RecNo);
                // RecLen goes before the data and must equal OrderData.Length; every
                // CreatePktOrder overload derives it from the array length.
                msg.AppendInt(ord.RecLen);
                msg.AppendData(ord.OrderData);
            }
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_ORD_SUPP;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的查询业务分组包数据，序列化为查询业务分组包字节流
        /// </summary>
        /// <param name="_source">查询业务分组包数据</param>
        /// <returns>查询业务分组包字节流</returns>
        private static Message SerializePktQueryGroup(Entity.WanM.PktQueryGroup _source)
        {
            // A header-only request. With nothing appended after the header, the length reset
            // writes a LenOfData of 0.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的退出包数据，序列化为退出包字节流
        /// </summary>
        /// <param name="_source">退出包数据结构</param>
        /// <returns>退出包字节流</returns>
        private static Message SerializePktQuit(Entity.WanM.PktQuit _source)
        {
            // Writes UserID as an explicit byte count plus ASCII bytes instead of using
            // AppendString. Encoding.ASCII.GetBytes throws ArgumentNullException for a null
            // UserID, and any non-ASCII character is sent as '?'.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            byte[] usrIDAsciiBytes = Encoding.ASCII.GetBytes(_source.UserID);
            msg.AppendInt(usrIDAsciiBytes.Length);
            msg.AppendData(usrIDAsciiBytes);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的文件初始化包数据，序列化为文件初始化包字节流
        /// </summary>
        /// <param name="_source">文件初始化包数据</param>
        /// <returns>文件初始化包字节流</returns>
        private static Message SerializePktFileInit(Entity.WanM.PktFileInit _source)
        {
            // Another header-only request; its LenOfData ends up 0 once resetLenOfDataField runs.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的查询文件类型包数据，序列化为查询文件类型包字节流
        /// </summary>
        /// <param name="_source">查询文件类型包数据</param>
        /// <returns>查询文件类型包字节流</returns>
        private static Message SerializePktQueryFileType(Entity.WanM.PktQueryFileType _source)
        {
            // Header only, like the other query requests; the file type list comes back through
            // DeserializePktAckFileType.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的指令初始化包数据，序列化为指令初始化包字节流
        /// </summary>
        /// <param name="_source">指令初始化包数据</param>
        /// <returns>指令初始化包字节流</returns>
        private static Message SerializePktInstInfo(Entity.WanM.PktInstInfo _source)
        {
            // InstName and each GroupName use the same count-plus-ASCII-bytes form as
            // SerializePktQuit. InstInfoNumber is written as stored, and then each entry adds its
            // group name, OrderStartRecNo and TnovrAccount.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            byte[] instNameAsciiBytes = Encoding.ASCII.GetBytes(_source.InstName);
            msg.AppendInt(instNameAsciiBytes.Length);
            msg.AppendData(instNameAsciiBytes);
            msg.AppendInt(_source.InstInfoNumber);
            // The loop walks InstInfoList itself, so InstInfoNumber, written just before, must
            // match its Count.
            foreach (Entity.WanM.InstInfo ii in _source.InstInfoList)
            {
                byte[] grpNameAsciiBytes = Encoding.ASCII.GetBytes(ii.GroupName);
                msg.AppendInt(grpNameAsciiBytes.Length);
                msg.AppendData(grpNameAsciiBytes);
                msg.AppendInt(ii.OrderStartRecNo);
                msg.AppendInt(ii.TnovrAccount);
            }
            resetLenOfDataField(ref _source, ref msg);
            

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的日志上传包数据，序列化为日志上传包字节流
        /// </summary>
        /// <param name="_source">日志上传包数据结构</param>
        /// <returns>日志上传包字节流</returns>
        private static Message SerializePktUploadLog(Entity.WanM.PktUploadLog _source)
        {
            // Time is ASCII-encoded, but Msg is encoded as GB2312 so Chinese log text keeps its
            // characters, and each is preceded by its own byte count. For example, a Msg of two
            // Chinese characters yields 4 bytes, since GB2312 uses two bytes for each such
            // character.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            byte[] timeAsciiBytes = Encoding.ASCII.GetBytes(_source.Time);
            msg.AppendInt(timeAsciiBytes.Length);
            msg.AppendData(timeAsciiBytes);
            byte[] msgGbBytes = Encoding.GetEncoding("GB2312").GetBytes(_source.Msg);
            msg.AppendInt(msgGbBytes.Length);
            msg.AppendData(msgGbBytes);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的查询系统配置信息包数据，序列化为查询系统配置信息包字节流
        /// </summary>
        /// <param name="_source">查询系统配置信息包数据结构</param>
        /// <returns>查询系统配置信息包字节流</returns>
        private static Message SerializePktQueryConfig(Entity.WanM.PktQueryConfig _source)
        {
            // Header only; the configuration pairs come back through DeserializePktAckConfig.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的查询服务器日期数据，序列化为查询服务器日期包字节流
        /// </summary>
        /// <param name="_source">查询服务器日期包数据结构</param>
        /// <returns>查询服务器日期包字节流</returns>
        private static Message SerializePktQueryServerTime(Entity.WanM.PktQueryServerTime _source)
        {
            // Header only; the reply's time string is read by DeserializePktAckServerTime.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的查询开户代号包数据，序列化为查询开户代号包字节流
        /// </summary>
        /// <param name="_source">查询开户代号包数据结构</param>
        /// <returns>查询开户代号包字节流</returns>
        private static Message SerializePktQueryKHDH(Entity.WanM.PktQueryKHDH _source)
        {
            // Header only; the reply's counted list is read by DeserializePktAckKHDH.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 根据待序列化的查询席位号包数据，序列化为查询席位号包字节流
        /// </summary>
        /// <param name="_source">查询席位号包数据结构</param>
        /// <returns>查询席位号包字节流</returns>
        private static Message SerializePktQueryBrokerNo(Entity.WanM.PktQueryBrokerNo _source)
        {
            // Header only; the reply's counted list is read by DeserializePktAckBrokerNo.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 获取玄武协议包头对象
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        public static Message SerializeWanMPackHeader(Entity.WanM.PackHeader _source)
        {
            // Builds a header-only Message from Type and LenOfData exactly as they stand. Unlike
            // the packet serializers, it neither recomputes LenOfData nor sets a MessageProperty.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            return msg;
        }
        /// <summary>
        /// 将字节流转换为报文头
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        public static Entity.WanM.PackHeader DeserializeWanMPackHeader(Message _source)
        {
            // Reads the 16-bit Type and LenOfData and rewinds to 0, so it can be used to peek at a
            // message before a full deserializer reads it again from the start.
            Entity.WanM.PackHeader packetHeader = new Entity.WanM.PackHeader();
            _source.ReadUInt16(out packetHeader.Type);
            _source.ReadUInt16(out packetHeader.LenOfData);
            _source.SetPosition(0);
            return packetHeader;
        }

        /// <summary>
        /// 根据待序列化的登录请求包数据，序列化为登录请求包字节流
        /// </summary>
        /// <param name="_source">登录请求包数据</param>
        /// <returns>登录请求包字节流</returns>
        private static Message SerializePktLogin(Entity.WanM.PktLogin _source)
        {
            // Sends Version, then UserID, then Password, each as a byte count plus ASCII bytes.
            // This order differs from the parameter order of CreatePktLogin (user name, password,
            // version).
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            byte[] usrVersionAsciiBytes = Encoding.ASCII.GetBytes(_source.Version);
            msg.AppendInt(usrVersionAsciiBytes.Length);
            msg.AppendData(usrVersionAsciiBytes);
            byte[] usrIDAsciiBytes = Encoding.ASCII.GetBytes(_source.UserID);
            msg.AppendInt(usrIDAsciiBytes.Length);
            msg.AppendData(usrIDAsciiBytes);
            byte[] usrPwdAsciiBytes = Encoding.ASCII.GetBytes(_source.Password);
            msg.AppendInt(usrPwdAsciiBytes.Length);
            msg.AppendData(usrPwdAsciiBytes);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        /// <summary>
        /// 重置玄武包头中的数据长度字段
        /// </summary>
        /// <param name="_packet"></param>
        /// <param name="_msg"></param>
        /// <returns></returns>
        private static Message resetLenOfDataField<T>(ref T _packet, ref Message _msg)
        {
            // Patches the length field after the body is built. The packet must derive from
            // PackHeader; otherwise _pkt is null and the next line throws. The packet object's own
            // LenOfData is updated too, so after serialization it holds the value actually sent
            // instead of the factory's 0.
            Entity.WanM.PackHeader _pkt = _packet as Entity.WanM.PackHeader;
            // The header is taken to be four bytes, so LenOfData counts body bytes only; for
            // example, a 20-byte message gets a LenOfData of 16. The ushort cast limits the field
            // to at most 65535.
            _pkt.LenOfData = (ushort)(_msg.GetDataLen() - 4);//是消息数据长度而不是整个消息包的长度
            // Offset 2 skips the two-byte Type field, so WriteInt overwrites the placeholder
            // LenOfData in place rather than appending to the end.
            _msg.SetPosition(2);//数据起始位置为2
            _msg.WriteInt(_pkt.LenOfData);
            return _msg;
        }

        /// <summary>
        /// 根据待序列化的查询错误消息列表包数据，序列化为查询错误消息列表包字节流
        /// </summary>
        /// <param name="_source">查询错误消息列表包数据</param>
        /// <returns>查询错误消息列表包字节流</returns>
        private static Message SerializePktQueryErrMsg(Entity.WanM.PktQueryErrMsg _source)
        {
            // Header only, like the other query requests; the error list comes back through
            // DeserializePktAckErrMsg.
            Message msg = new Message();
            msg.AppendInt(_source.Type);
            msg.AppendInt(_source.LenOfData);
            resetLenOfDataField(ref _source, ref msg);

            MessageProperty mp = new MessageProperty();
            mp.Priority = (int)Entity.WanM.WanMMessagePriority.WANM_PRIORITY_VER_CONTROL;
            msg.MsgProperty = mp;
            return msg;
        }

        #endregion

        /// <summary>
        /// 获取字节流中的玄武协议包类型
        /// </summary>
        /// <param name="_source"></param>
        /// <returns></returns>
        public static Entity.WanM.WanMPackType GetWanMPacketType(Message _source)
        {
            // Peeks at the Type through DeserializeWanMPackHeader, which rewinds the Message, so
            // the caller can pick a Deserialize method next and read from the start. A Type value
            // with no named enum member is still returned, because C# enum casts do not validate.
            return (Entity.WanM.WanMPackType)WanMProtocolEngine.DeserializeWanMPackHeader(_source).Type;
        }

        #region  创建对象
        /// <summary>
        /// 根据登录信息创建登录请求包
        /// </summary>
        /// <param name="_userName">用户名</param>
        /// <param name="_password">口令</param>
        /// <param name="_version">版本信息</param>
        /// <returns>登录请求包</returns>
        public static Entity.WanM.PktLogin CreatePktLogin(string _userName, string _password, string _version)
        {
            // Only fills fields. LenOfData starts at 0, and SerializeWanMPacket gives it its real
            // value through resetLenOfDataField; the other Create methods follow the same pattern.
            Entity.WanM.PktLogin pkt = new Entity.WanM.PktLogin();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeLogin;
            pkt.LenOfData = 0;
            pkt.UserID = _userName;
            pkt.Password = _password;
            pkt.Version = _version;
            return pkt;
        }

        /// <summary>
        /// 创建查询错误消息列表包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktQueryErrMsg CreatePktQueryErrMsg()
        {
            // A packet with no body fields; only Type selects the serializer.
            Entity.WanM.PktQueryErrMsg pkt = new Entity.WanM.PktQueryErrMsg();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQueryErrMsg;
            pkt.LenOfData = 0;
            return pkt;
        }


        /// <summary>
        /// 创建查询服务器时间包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktQueryServerTime CreatePktQueryServerTime()
        {
            // A packet with no body fields, dispatched by its PacketTypeQueryServerTime Type.
            Entity.WanM.PktQueryServerTime pkt = new Entity.WanM.PktQueryServerTime();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQueryServerTime;
            pkt.LenOfData = 0;
            return pkt;
        }

        /// <summary>
        /// 创建下发指令包数据结构
        /// </summary>
        /// <param name="_groupName">分组名</param>
        /// <param name="_data">单笔XML指令数据</param>
        /// <returns></returns>
        public static Entity.WanM.PktOrder CreatePktOrder(string _groupName, ref byte[] _data)
        {
            // Wraps one already-encoded XML payload as a single order with RecNo 1. OrderData
            // keeps a reference to the caller's array rather than a copy, so changing that array
            // before serialization changes what is sent.
            Entity.WanM.PktOrder pkt = new Entity.WanM.PktOrder();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeOrder;
            pkt.LenOfData = 0;
            pkt.InstName = "XML";
            pkt.GroupName = _groupName;
            pkt.OrderNumber = 1;
            pkt.OrderList = new List<Entity.WanM.Order>();
            Entity.WanM.Order order = new Entity.WanM.Order();
            order.RecNo = 1;
            order.OrderData = _data;
            order.RecLen = (uint)order.OrderData.Length;
            pkt.OrderList.Add(order);
            return pkt;
        }
        /// <summary>
        /// 创建下发指令包数据结构
        /// </summary>
        /// <param name="_xmlMsgData">单笔XML指令数据</param>
        /// <param name="_xmlMsgNode">XML指令节点</param>
        /// <param name="_groupName">分组名</param>
        /// <returns></returns>
        public static Entity.WanM.PktOrder CreatePktOrder(byte[] _xmlMsgData, XmlNode _xmlMsgNode, string _groupName)
        {
            // Builds the same single-order XML packet as the ref overload, and OrderData again
            // refers to the _xmlMsgData array itself.
            Entity.WanM.PktOrder pkt = new Entity.WanM.PktOrder();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeOrder;
            pkt.LenOfData = 0;
            pkt.InstName = "XML";
            pkt.GroupName = _groupName;
            pkt.OrderNumber = 1;
            pkt.OrderList = new List<Entity.WanM.Order>();
            Entity.WanM.Order order = new Entity.WanM.Order();
            order.RecNo = 1;
            order.OrderData = _xmlMsgData;
            order.RecLen = (uint)order.OrderData.Length;
            pkt.OrderList.Add(order);
            return pkt;
        }

        /// <summary>
        /// 创建下发指令包数据结构
        /// </summary>
        /// <param name="_xmlMsg">单笔XML指令数据</param>
        /// <param name="_xmlMsgNode">XML指令节点</param>
        /// <param name="_groupName">分组名</param>
        /// <returns></returns>
        public static Entity.WanM.PktOrder CreatePktOrder(string _xmlMsg, XmlNode _xmlMsgNode, string _groupName)
        {
            // Encodes the XML text as UTF-8 and stores it as the one order. RecLen is the byte
            // count, not the character count; for example, "<a>é</a>" has 8 characters but 9
            // bytes, so RecLen is 9.
            Entity.WanM.PktOrder pkt = new Entity.WanM.PktOrder();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeOrder;
            pkt.LenOfData = 0;
            pkt.InstName = "XML";
            pkt.GroupName = _groupName;
            pkt.OrderNumber = 1;
            pkt.OrderList = new List<Entity.WanM.Order>();
            Entity.WanM.Order order = new Entity.WanM.Order();
            order.RecNo = 1;
            order.OrderData = Encoding.GetEncoding("UTF-8").GetBytes(_xmlMsg);
            order.RecLen = (uint)order.OrderData.Length;
            pkt.OrderList.Add(order);
            return pkt;
        }

        /// <summary>
        /// 根据DBF指令和参数创建下发指令包数据结构
        /// </summary>
        /// <param name="_dbfFile">DBF指令文件</param>
        /// <param name="_sxRecList">上行指令记录列表</param>
        /// <param name="_instName">指令名</param>
        /// <param name="_groupName">分组名</param>
        /// <returns></returns>
        public static Entity.WanM.PktOrder CreatePktOrder(MISAREN.DCOM.DBFile.DBF _dbfFile, ArrayList _sxRecList, string _instName, string _groupName)
        {
            // Builds one order per record in _sxRecList, with OrderNumber set from the list count.
            // InstName comes from the caller rather than being fixed to XML.
            Entity.WanM.PktOrder pkt = new Entity.WanM.PktOrder();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeOrder;
            pkt.LenOfData = 0;
            pkt.InstName = _instName;
            pkt.GroupName = _groupName;
            pkt.OrderNumber = (uint)_sxRecList.Count;
            pkt.OrderList = new List<Entity.WanM.Order>();

            int instRecLen = _dbfFile.GetRecStructLen();
            // A zero record length is logged at FATAL level with the file path and the record
            // count, but building continues. Each order then gets an empty OrderData with a RecLen
            // of 0.
            if (instRecLen == 0)
            {
                WanMCommProxy.GetInstance().Logger.PublishMsg(Log.LogLevel.FATAL_INFO, "指令库文件："+_dbfFile.DBFPath+",记录数："+_sxRecList.Count+"，GetRecStructLen="+_dbfFile.GetRecStructLen());
            }
            // The foreach casts each element of _sxRecList to Record; an element of any other type
            // throws InvalidCastException.
            foreach (MISAREN.DCOM.DBFile.Record rec in _sxRecList)
            {
                Entity.WanM.Order order = new Entity.WanM.Order();
                // Each order keeps its own record number rather than the fixed 1 used by the XML
                // overloads, so RecNo values follow the DBF records.
                order.RecNo = (uint)rec.Recno;
                
                // GetRecordMemory hands back the record's bytes in recMemory.
                byte[] recMemory=new byte[1];
                _dbfFile.GetRecordMemory(rec, out recMemory);


                // Every order is sized by the DBF structure length, not by the length of
                // recMemory.
                order.OrderData = new byte[instRecLen];
                // The copy starts at index 1 of recMemory, so the buffer's first byte is left out
                // and bytes 1 through instRecLen land in OrderData. For example, with instRecLen
                // 5, recMemory[1..5] become OrderData[0..4].
                Entity.HelpTool.CopyArray<byte>(recMemory, 1, ref order.OrderData, 0, instRecLen);
                order.RecLen = (uint)order.OrderData.Length;
                pkt.OrderList.Add(order);
            }
            return pkt;
        }

        /// <summary>
        /// 创建查询席位号包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktQueryBrokerNo CreatePktQueryBrokerNo()
        {
            // A body-less query packet; only its Type matters to SerializeWanMPacket.
            Entity.WanM.PktQueryBrokerNo pkt = new Entity.WanM.PktQueryBrokerNo();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQueryBrokerNo;
            pkt.LenOfData = 0;
            return pkt;
        }

        /// <summary>
        /// 创建查询开户代号包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktQueryKHDH CreatePktQueryKHDH()
        {
            // A body-less query packet with the PacketTypeQueryKHDH Type.
            Entity.WanM.PktQueryKHDH pkt = new Entity.WanM.PktQueryKHDH();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQueryKHDH;
            pkt.LenOfData = 0;
            return pkt;
        }

        /// <summary>
        /// 创建系统配置信息包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktQueryConfig CreatePktQueryConfig()
        {
            // A body-less query packet with the PacketTypeQueryConfig Type.
            Entity.WanM.PktQueryConfig pkt = new Entity.WanM.PktQueryConfig();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQueryConfig;
            pkt.LenOfData = 0;
            return pkt;
        }

        /// <summary>
        /// 创建日志上传包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktUploadLog CreatePktUploadLog(string _msg,string _time)
        {
            // Msg and Time are stored as given. Their encodings, GB2312 for Msg and ASCII for
            // Time, are applied only in SerializePktUploadLog.
            Entity.WanM.PktUploadLog pkt = new Entity.WanM.PktUploadLog();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeUploadLog;
            pkt.LenOfData = 0;
            pkt.Msg = _msg;
            pkt.Time = _time;
            return pkt;
        }
        /// <summary>
        /// 创建查询文件类型包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktQueryFileType CreatePktQueryFileType()
        {
            // A body-less query packet with the PacketTypeQueryFileType Type.
            Entity.WanM.PktQueryFileType pkt = new Entity.WanM.PktQueryFileType();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQueryFileType;
            pkt.LenOfData = 0;
            return pkt;

        }

        /// <summary>
        /// 创建文件初始化包数据结构
        /// </summary>
        /// <returns></returns>
        public static Entity.WanM.PktFileInit CreatePktFileInit()
        {
            // A body-less packet with the PacketTypeFileInit Type.
            Entity.WanM.PktFileInit pkt = new Entity.WanM.PktFileInit();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeFileInit;
            pkt.LenOfData = 0;
            return pkt;
        }

        /// <summary>
        /// 创建退出包数据结构
        /// </summary>
        /// <param name="_userName">用户名</param>
        /// <returns>退出包数据结构</returns>
        public static Entity.WanM.PktQuit CreatePktQuit(string _userName)
        {
            // Stores the user name as UserID, which SerializePktQuit sends as ASCII bytes after a
            // byte count.
            Entity.WanM.PktQuit pkt = new Entity.WanM.PktQuit();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQuit;
            pkt.LenOfData = 0;
            pkt.UserID = _userName;
            return pkt;
        }

        /// <summary>
        /// 创建查询业务分组信息包数据结构
        /// </summary>
        /// <returns>查询业务分组信息包数据结构</returns>
        public static Entity.WanM.PktQueryGroup CreatePktQueryGroup()
        {
            // A body-less query packet; the group names come back through DeserializePktAckGroup.
            Entity.WanM.PktQueryGroup pkt = new Entity.WanM.PktQueryGroup();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeQueryGroup;
            pkt.LenOfData = 0;
            return pkt;
        }

        /// <summary>
        /// 创建申请建立上传文件任务结构
        /// </summary>
        /// <param name="_groupName"></param>
        /// <param name="_typeName"></param>
        /// <param name="_readyFileName"></param>
        /// <param name="_sender"></param>
        /// <param name="_receiver"></param>
        /// <param name="_clientFileName"></param>
        /// <param name="_fileLength"></param>
        /// <param name="_overwrittenID"></param>
        /// <param name="_fileTime"></param>
        /// <param name="_queryID"></param>
        /// <returns></returns>
        public static Entity.WanM.PktReqUploadFile CreatePktReqUploadFile(string _groupName, string _typeName, string _readyFileName, string _sender, string _receiver, string _clientFileName, ulong _fileLength, long _overwrittenID, string _fileTime, string _queryID)
        {
            // Copies each argument into the matching field. SerializePktReqUploadFile decides the
            // wire order, which does not follow this parameter list.
            Entity.WanM.PktReqUploadFile pkt = new Entity.WanM.PktReqUploadFile();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeReqUploadFile;
            pkt.LenOfData = 0;
            pkt.GroupName = _groupName;
            pkt.TypeName = _typeName;
            pkt.Sender = _sender;
            pkt.Receiver = _receiver;
            pkt.ClientFileName = _clientFileName;
            pkt.FileLength = _fileLength;
            pkt.OverWrittenID = _overwrittenID;
            pkt.FileTime = _fileTime;
            pkt.QueryID = _queryID;
            pkt.ReadyFileName = _readyFileName;
            return pkt;

        }

        /// <summary>
        /// 创建开始传输文件任务结构
        /// </summary>
        /// <param name="_fileID"></param>
        /// <param name="_offset"></param>
        /// <returns></returns>
        public static Entity.WanM.PktFileTaskBegin CreatePktFileTaskBegin(int _fileID, long _offset)
        {
            // Casts the signed arguments to the unsigned wire types. Under the default unchecked
            // context, a negative _fileID or _offset becomes a large unsigned value.
            Entity.WanM.PktFileTaskBegin pkt = new Entity.WanM.PktFileTaskBegin();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeFileTaskBegin;
            pkt.LenOfData = 0;
            pkt.FileID = (uint)_fileID;
            pkt.Offset = (ulong)_offset;
            return pkt;
        }

        /// <summary>
        /// 创建终止传输文件任务结构
        /// </summary>
        /// <param name="_fileID">终止的文件ID</param>
        /// <param name="_downloadOrUpload">true代表下载，false代表上传</param>
        /// <param name="_queryID">请求ID号</param>
        /// <returns></returns>
        public static Entity.WanM.PktFileTaskStop CreatePktFileTaskStop(uint _fileID, bool _downloadOrUpload, string _queryID)
        {
            Entity.WanM.PktFileTaskStop pkt = new Entity.WanM.PktFileTaskStop();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeFileTaskStop;
            pkt.LenOfData = 0;
            pkt.FileID = _fileID;
            pkt.QueryID = _queryID;
            // The flag stays on the packet object; nothing in this class reads it back.
            pkt.DownloadOrUpload = _downloadOrUpload;
            return pkt;
        }

        /// <summary>
        /// 创建文件数据包结构
        /// </summary>
        /// <param name="_fileID"></param>
        /// <param name="_startPos"></param>
        /// <param name="_data"></param>
        /// <returns></returns>
        public static Entity.WanM.PktFileData CreatePktFileData(int _fileID, long _startPos, byte[] _data)
        {
            // Data is stored by reference and DataLen is set from its length, which keeps the two
            // in the agreement SerializePktFileData depends on.
            Entity.WanM.PktFileData pkt = new Entity.WanM.PktFileData();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeFileData;
            pkt.LenOfData = 0;
            pkt.FileID = (uint)_fileID;
            pkt.StartPos = (ulong)_startPos;
            pkt.DataLen = (ushort)_data.Length;
            pkt.Data = _data;
            return pkt;
        }

        /// <summary>
        /// 创建上传文件完成包数据结构
        /// </summary>
        /// <param name="_fileID"></param>
        public static Entity.WanM.PktUploadFileFinish CreatePktUploadFileFinish(int _fileID)
        {
            // The int id is cast to the unsigned FileID field, the only body field
            // SerializePktUploadFileFinish sends.
            Entity.WanM.PktUploadFileFinish pkt = new Entity.WanM.PktUploadFileFinish();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeUploadFileFinish;
            pkt.LenOfData = 0;
            pkt.FileID = (uint)_fileID;
            return pkt;
        }

        /// <summary>
        /// 创建下载文件完成包数据结构
        /// </summary>
        /// <param name="_fileID"></param>
        public static Entity.WanM.PktDownloadFileFinish CreatePktDownloadFileFinish(int _fileID)
        {
            // The int id is cast to the unsigned FileID field, the only body field
            // SerializePktDownloadFileFinish sends.
            Entity.WanM.PktDownloadFileFinish pkt = new Entity.WanM.PktDownloadFileFinish();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeDownloadFileFinish;
            pkt.LenOfData = 0;
            pkt.FileID = (uint)_fileID;
            return pkt;
        }

        /// <summary>
        /// 创建错误委托范围包数据结构
        /// </summary>
        /// <param name="_groupName"></param>
        /// <param name="_instName"></param>
        /// <param name="_startRecNo"></param>
        /// <param name="_endRecNo"></param>
        /// <returns></returns>
        public static Entity.WanM.PktBadOrderRange CreatePktBadOrderRange(string _groupName, string _instName, uint _startRecNo, uint _endRecNo)
        {
            // The parameter order puts _groupName before _instName, while
            // SerializePktBadOrderRange writes InstName first.
            Entity.WanM.PktBadOrderRange pkt = new Entity.WanM.PktBadOrderRange();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeBadOrderRange;
            pkt.LenOfData = 0;
            pkt.InstName = _instName;
            pkt.GroupName = _groupName;
            pkt.StartRecNo = _startRecNo;
            pkt.EndRecNo = _endRecNo;
            return pkt;
        }

        /// <summary>
        /// 创建历史文件任务查询包数据结构
        /// </summary>
        /// <param name="_yyyymmdd"></param>
        /// <param name="_queryID"></param>
        /// <returns></returns>
        public static Entity.WanM.PktFileTaskHistoryQuery CreatePktFileTaskHistoryQuery(string _yyyymmdd, string _queryID)
        {
            // _yyyymmdd is stored as text without validation and is sent as a string by
            // SerializePktFileTaskHistoryQuery.
            Entity.WanM.PktFileTaskHistoryQuery pkt = new Entity.WanM.PktFileTaskHistoryQuery();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeFileTaskHistoryQuery;
            pkt.LenOfData = 0;
            pkt.Date = _yyyymmdd;
            pkt.QueryID = _queryID;
            return pkt;
        }
        /// <summary>
        /// 创建下载历史文件包数据结构
        /// </summary>
        /// <param name="_yyyymmdd"></param>
        /// <param name="_fileID"></param>
        /// <param name="_queryID"></param>
        /// <returns></returns>
        public static Entity.WanM.PktReqHisFile CreatePktReqHisFile(string _yyyymmdd, int _fileID, string _queryID)
        {
            // The date text is stored without checks and the int id is cast to the unsigned
            // FileID.
            Entity.WanM.PktReqHisFile pkt = new Entity.WanM.PktReqHisFile();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeReqHistoryFile;
            pkt.LenOfData = 0;
            pkt.Date = _yyyymmdd;
            pkt.FileID = (uint)_fileID;
            pkt.QueryID = _queryID;
            return pkt;
        }

        /// <summary>
        /// 创建下载配置文件包数据结构
        /// </summary>
        /// <param name="_queryID"></param>
        /// <returns></returns>
        public static Entity.WanM.PktReqCfgFile CreatePktReqCfgFile(string _queryID)
        {
            // The single QueryID is the only body field SerializePktReqCfgFile writes.
            Entity.WanM.PktReqCfgFile pkt = new Entity.WanM.PktReqCfgFile();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeReqConfigFile;
            pkt.LenOfData = 0;
            pkt.QueryID = _queryID;
            return pkt;
        }

        /// <summary>
        /// 创建会话包数据结构
        /// </summary>
        /// <param name="_sessionName"></param>
        /// <param name="_sessionID"></param>
        /// <param name="_maxHB"></param>
        /// <returns></returns>
        public static Entity.WanM.PktSession CreatePktSession(string _sessionName, string _sessionID, uint _maxHB)
        {
            // InstName is fixed to XML, and _maxHB becomes HBNumber, the last field
            // SerializePktSession writes.
            Entity.WanM.PktSession pkt = new Entity.WanM.PktSession();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeSession;
            pkt.LenOfData = 0;
            pkt.InstName = "XML";
            pkt.SessionName = _sessionName;
            pkt.SessionID = _sessionID;
            pkt.HBNumber = _maxHB;
            return pkt;
        }
        /// <summary>
        /// 创建会话退出包数据结构
        /// </summary>
        /// <param name="_sessName"></param>
        /// <returns></returns>
        public static Entity.WanM.PktSessionQuit CreatePktSessionQuit(string _sessName)
        {
            // InstName is fixed to XML, as in CreatePktSession, and _sessName becomes SessionName.
            Entity.WanM.PktSessionQuit pkt = new Entity.WanM.PktSessionQuit();
            pkt.Type = (ushort)Entity.WanM.WanMPackType.PacketTypeSessionQuit;
            pkt.LenOfData = 0;
            pkt.InstName = "XML";
            pkt.SessionName = _sessName;
            return pkt;
        }

        #endregion


    }
}

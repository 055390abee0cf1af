/*
 * Stores received messages in two files: an index file of fixed 235-byte binary headers, and a
 * data file (the index path plus ".dat") that holds each message body after a '#' marker byte.
 * ISFMessageHeader converts a header to and from its 235-byte layout. ISFFile.PutMsg appends the
 * body first and the header second. The readers seek to the record index times 235 in the index
 * file, decode the header, then follow its StartPos and Len into the data file. Each file has one
 * FileStream shared by its reader and writer, so every seek followed by a read or write runs under
 * one lock. Open must succeed before other calls return data, and CloseFile releases both files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using MISAREN.Log;

namespace MISAREN.ISF 
{
    /// <summary>
    /// ISF消息头结构体
    /// </summary>
    [Serializable]   
    public class ISFMessageHeader           //消息头信息结构       
    {
        /// <summary>
        /// Status byte at offset 0 of the serialized header. GetCLBZ and SetCLBZ read or overwrite
        /// just this byte in place. Zero means no flag has been set.
        /// </summary>
        public byte      CLBZ;                     //处理标志
        /// <summary>
        /// ASCII slot of 64 bytes at offset 1.
        /// </summary>
        public string    UserName;                 //操作员
        /// <summary>
        /// ASCII slot of 64 bytes at offset 65.
        /// </summary>
        public string    GroupName;                //组名       
        /// <summary>
        /// Only six ASCII bytes are kept on disk, at offset 129, and longer text is cut off when
        /// serialized.
        /// </summary>
        public string    RecvTime;                 //接收时间
        /// <summary>
        /// Eight ASCII bytes at offset 135.
        /// </summary>
        public string    BizSvc;                   //消息类型
        /// <summary>
        /// 64 ASCII bytes at offset 143. SetCLBZ(string) and IndexOfMsgByMsgID match against this
        /// value.
        /// </summary>
        public string    MsgID;                    //消息报文ID
        /// <summary>
        /// Offset in the data file of the '#' marker that precedes the body, not of the body
        /// itself. PutMsg sets it to the data file length just before writing.
        /// </summary>
        public UInt64    StartPos;                 //消息报文在消息数据文件中的起始位置
        /// <summary>
        /// Body length in bytes, excluding the marker. The caller sets it before PutMsg, which
        /// writes exactly this many bytes from Buffer.
        /// </summary>
        public UInt32    Len;                      //消息报文的长度
        /// <summary>
        /// The last 16 ASCII bytes of the header, at offsets 219 to 234.
        /// </summary>
        public string    SerialNumber;             //消息的唯一序列号
        /// <summary>
        /// Sum of the field widths used by the serializer: 1+64+64+6+8+64+8+4+16 = 235. The literal
        /// 235 in the two conversion methods must stay equal to this value.
        /// </summary>
        public const UInt32 MESSAGEHEADER_LENGTH = 235; //消息头大小

        public ISFMessageHeader()
        {
        }

        /// <summary>
        /// 将结构序列化为byte数组
        /// </summary>
        /// <param name="_msgHeader"></param>
        /// <returns></returns>
        public static byte[] SerializeISFMessageHeader(ISFMessageHeader _msgHeader)
        {
            // Holds the name of the field being processed, so the wrapped exception shows where
            // conversion stopped.
            string serializePos = ""; //当前在序列化哪一项
            try
            {
                serializePos = "new byte array";
                // The array starts zeroed, so any field that is null, empty or shorter than its
                // slot is padded with NUL bytes, which deserialization strips again.
                byte[] bufHdr = new byte[235];
                serializePos = "Zero byte array";
                for (int j = 0; j < bufHdr.Length; j++)
                {
                    bufHdr[j] = 0;
                }
                byte[] tmpb = null;
                serializePos = "CLBZ";
                bufHdr[0] = _msgHeader.CLBZ;
                serializePos = "UserName";
                // Text is encoded as ASCII, where any character outside that range becomes '?',
                // and is copied only up to the slot width; a 70-character UserName keeps its first
                // 64 bytes.
                if (!String.IsNullOrEmpty(_msgHeader.UserName))
                {
                    tmpb = System.Text.Encoding.ASCII.GetBytes(_msgHeader.UserName);
                    Array.Copy(tmpb, 0, bufHdr, 1, tmpb.Length > 64 ? 64 : tmpb.Length);
                }
                serializePos = "GroupName";
                if (!String.IsNullOrEmpty(_msgHeader.GroupName))
                {
                    tmpb = System.Text.Encoding.ASCII.GetBytes(_msgHeader.GroupName);
                    Array.Copy(tmpb, 0, bufHdr, 1 + 64, tmpb.Length > 64 ? 64 : tmpb.Length);
                }
                serializePos = "RecvTime";
                if (!String.IsNullOrEmpty(_msgHeader.RecvTime))
                {
                    tmpb = System.Text.Encoding.ASCII.GetBytes(_msgHeader.RecvTime);
                    // RecvTime lands at offset 1+64+64 = 129 and may use at most 6 bytes.
                    Array.Copy(tmpb, 0, bufHdr, 1 + 64 + 64, tmpb.Length > 6 ? 6 : tmpb.Length);
                }
                serializePos = "BizType";
                if (!String.IsNullOrEmpty(_msgHeader.BizSvc))
                {
                    tmpb = System.Text.Encoding.ASCII.GetBytes(_msgHeader.BizSvc);
                    Array.Copy(tmpb, 0, bufHdr, 1 + 64 + 64 + 6, tmpb.Length > 8 ? 8 : tmpb.Length);
                }
                serializePos = "MsgID";
                if (!String.IsNullOrEmpty(_msgHeader.MsgID))
                {
                    tmpb = System.Text.Encoding.ASCII.GetBytes(_msgHeader.MsgID);
                    // MsgID starts at offset 143, after the 8-byte BizSvc slot at 135.
                    Array.Copy(tmpb, 0, bufHdr, 1 + 64 + 64 + 6 + 8, tmpb.Length > 64 ? 64 : tmpb.Length);
                }
                serializePos = "StartPos";
                // Numeric fields go through BitConverter and so are laid out in the host's byte
                // order. StartPos occupies offsets 207 to 214 and Len 215 to 218.
                tmpb = BitConverter.GetBytes(_msgHeader.StartPos);
                Array.Copy(tmpb, 0, bufHdr, 1 + 64 + 64 + 6 + 8 + 64, 8);
                serializePos = "Len";
                tmpb = BitConverter.GetBytes(_msgHeader.Len);
                Array.Copy(tmpb, 0, bufHdr, 1 + 64 + 64 + 6 + 8 + 64 + 8, 4);
                serializePos = "SerialNumber";
                if (!String.IsNullOrEmpty(_msgHeader.SerialNumber))
                {
                    tmpb = System.Text.Encoding.ASCII.GetBytes(_msgHeader.SerialNumber);
                    Array.Copy(tmpb, 0, bufHdr, 1 + 64 + 64 + 6 + 8 + 64 + 8 + 4, tmpb.Length > 16 ? 16 : tmpb.Length);
                }
                return bufHdr;
            }
            catch (Exception ex)
            {

                // The rethrown exception carries only the field name and the original message
                // text, not the original exception object.
                throw new Exception("SerializeISFMessageHeader failed,serialize postion:" + serializePos + ",causation:" + ex.Message);
            }
        }

        /// <summary>
        /// 将byte数组反序列化为消息头结构
        /// </summary>
        /// <param name="_msgHdBlock"></param>
        /// <returns></returns>
        public static ISFMessageHeader DeserializeISFMessageHeader(byte[] _msgHdBlock)
        {
            string deserializePos = ""; //当前在反序列化哪一项
            try
            {
                // Longer arrays are accepted, and bytes past 235 are ignored. A null array fails
                // here before any field name is recorded, so the wrapped message shows an empty
                // position.
                if (_msgHdBlock.Length < 235)
                {
                    throw new Exception("DeserializeISFMessageHeader failed,Length of ISFMessageHeader memory block error!");
                }
                ISFMessageHeader MsgHdr = new ISFMessageHeader();
                string tmpStr = "";
                deserializePos = "CLBZ";
                MsgHdr.CLBZ = _msgHdBlock[0];
                deserializePos = "UserName";
                tmpStr = System.Text.Encoding.ASCII.GetString(_msgHdBlock, 1, 64);
                // Every NUL is removed, not only the trailing padding, so an embedded NUL also
                // disappears. A slot of all zeros gives an empty string, never null.
                MsgHdr.UserName = tmpStr.Replace("\0", "");
                deserializePos = "GroupName";
                tmpStr = System.Text.Encoding.ASCII.GetString(_msgHdBlock, 1 + 64, 64);
                MsgHdr.GroupName = tmpStr.Replace("\0", "");
                deserializePos = "RecvTime";
                tmpStr = System.Text.Encoding.ASCII.GetString(_msgHdBlock, 1 + 64 + 64, 6);
                MsgHdr.RecvTime = tmpStr.Replace("\0", "");
                deserializePos = "BizSvc";
                tmpStr = System.Text.Encoding.ASCII.GetString(_msgHdBlock, 1 + 64 + 64 + 6, 8);
                MsgHdr.BizSvc = tmpStr.Replace("\0", "");
                deserializePos = "MsgID";
                tmpStr = System.Text.Encoding.ASCII.GetString(_msgHdBlock, 1 + 64 + 64 + 6 + 8, 64);
                MsgHdr.MsgID = tmpStr.Replace("\0", "");
                deserializePos = "StartPos";
                // Must use the same offsets and byte order as SerializeISFMessageHeader. A header
                // written on a machine with the other endianness would decode to different
                // numbers.
                MsgHdr.StartPos = BitConverter.ToUInt64(_msgHdBlock, 1 + 64 + 64 + 6 + 8 + 64);
                deserializePos = "Len";
                MsgHdr.Len = BitConverter.ToUInt32(_msgHdBlock, 1 + 64 + 64 + 6 + 8 + 64 + 8);
                deserializePos = "SerialNumber";
                MsgHdr.SerialNumber = System.Text.Encoding.ASCII.GetString(_msgHdBlock, 1 + 64 + 64 + 6 + 8 + 64 + 8 + 4, 16).Replace("\0", "");
                return MsgHdr;
            }
            catch (Exception ex)
            {
                throw new Exception("DeserializeISFMessageHeader failed,serialize postion:" + deserializePos + ",causation:" + ex.Message);
            }
        }
    }

    /// <summary>
    /// ISF消息结构体
    /// </summary>
    [Serializable]
    public class ISFMessage
    {
        /// <summary>
        /// Starts with a fresh header so callers can fill its fields directly before PutMsg.
        /// </summary>
        public ISFMessageHeader Header = new ISFMessageHeader();
        /// <summary>
        /// Zero-based record number, filled in by GetMsg.
        /// </summary>
        public UInt64 RecIndex;
        /// <summary>
        /// Body bytes. PutMsg writes its first Header.Len bytes, and GetMsg fills it with at most
        /// Header.Len bytes read after the marker.
        /// </summary>
        public byte[] Buffer;
    }

    /// <summary>
    /// Flat copy of a header's fields together with its record number, with the text fields
    /// trimmed.
    /// </summary>
    [Serializable]
    public class ISFMessageIndex
    {
        public string UserName;
        public string GroupName;
        public string BizType;
        public string MsgID;
        public string RecvTime;
        public UInt64 StartPos;
        public UInt32 Len;
        public UInt64 Index;
        public byte CLBZ;
        public ISFMessageIndex()
        {
        }
        /// <summary>
        /// Trim is called on each text field, so every string in the header must be non-null.
        /// DeserializeISFMessageHeader always produces such a header, but a newly constructed
        /// header with unset strings throws here.
        /// </summary>
        public ISFMessageIndex(UInt64 _msgIdx, ISFMessageHeader _hdr)
        {
            UserName = _hdr.UserName.Trim();
            GroupName = _hdr.GroupName.Trim();
            BizType = _hdr.BizSvc.Trim();
            MsgID = _hdr.MsgID.Trim();
            RecvTime = _hdr.RecvTime.Trim();
            StartPos = _hdr.StartPos;
            Len = _hdr.Len;
            CLBZ = _hdr.CLBZ;
            Index = _msgIdx;
        }
    }

    /// <summary>
    /// ISF文件结构体，服务器收到的消息存储相关数据结构的封装
    /// </summary>
    [Serializable]
    public class ISFFile
    {
        /// <summary>
        /// Status values for CLBZ are the ASCII codes of the shown characters; for example, OK is
        /// 0x31. NULLCLBZ is 0, the value an unset header carries.
        /// </summary>
        public static readonly byte NOTSEND = Convert.ToByte('z');
        public static readonly byte OK = Convert.ToByte('1');
        public static readonly byte DEL = Convert.ToByte('x');
        public static readonly byte ERROR = Convert.ToByte('e');
        public static readonly byte NULLCLBZ = 0;
        public int OKRecNum = 0;            //报文已处理成功的数量
        public int BadRecNum = 0;           //报文收到却处理失败的数量
        public int SentRecNum = 0;          //报文发送给后台，但后台没收到的数量
        public int ConfirmedRecNum = 0;     //报文已发送给后台，并且后台已经收到的报文数量
        public int LastOKConfirmedRecCount = 0;  //最后一次成功传给后台的报文数量

        /// <summary>
        /// Guards both files. Each reader and writer shares its FileStream's position, so a seek
        /// and the read or write that follows must not interleave with another thread's.
        /// </summary>
        private object mutexObject = new Object();

        //---------消息头流索引文件------------
        private FileStream indexFile;                  //索引文件，存储消息头（*.isf文件部分）
        protected BinaryReader idxFileReader;   //索引文件读取对象
        protected BinaryWriter idxFileWriter;   //索引文件写入对象
        //---------消息数据流文件--------------
        private FileStream dataFile;                   //数据文件，存储消息数据（*.isf文件部分）
        protected BinaryReader datFileReader;   //数据文件读取对象
        protected BinaryWriter datFileWriter;   //数据文件写入对象

        private ILog logger;
        /// <summary>
        /// Files stay closed until Open is called. Until then RecNum is 0 and the accessors fail
        /// with negative codes.
        /// </summary>
        public ISFFile()
        {
            indexFile = null;
            dataFile = null;
            logger = new Logger();
        }
        /// <summary>
        /// Releases both files if they are still open. CloseFile skips any stream that is already
        /// null.
        /// </summary>
        ~ISFFile()
        {
            CloseFile();
        }

        /// <summary>
        /// Index中的记录数
        /// </summary>
        public UInt64 RecNum
        {
            // Derived from the index file length; for example, 2350 bytes gives 10 records. A
            // length not divisible by 235, such as one left by an interrupted header write, is
            // logged and reported as 0 records, and so is a closed file.
            get
            {
                if (indexFile == null)
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "文件已关闭，获取ISF文件记录数失败。");
                    return 0;
                }

                UInt64 flen = (UInt64)indexFile.Length;
                if (flen % ISFMessageHeader.MESSAGEHEADER_LENGTH != 0)
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "获取ISF文件记录数失败，索引文件" + filePath + "数据损坏,索引文件长度:" + flen + ",MsgHeader长度:" + ISFMessageHeader.MESSAGEHEADER_LENGTH);
                    return 0;
                }
                return flen / ISFMessageHeader.MESSAGEHEADER_LENGTH;
            }
        }
        private string filePath = "";
        public string FilePath
        {
            get {return filePath;}
        }

        public int GetMaxLSNum()
        {
            int maxi = -1;
            return maxi;
        }

        /// <summary>
        /// 打开ISF文件，即打开相关联的索引文件和数据文件
        /// </summary>
        /// <param name="_path"></param>
        /// <returns></returns>
        public int Open(string _path)
        {
            // Opens or creates the index file at _path and the data file at _path plus ".dat",
            // then checks them. Returns 0 on success, -10 when the index length is not a multiple
            // of 235, -7 or -8 when the last header cannot be reached or decoded, and -9 when the
            // data file length does not fit that header. Streams already open are kept, so a
            // repeated call only reruns the checks on them while FilePath takes the new value.
            lock (mutexObject)
            {
            filePath = _path;
            string util = _path + ".dat";

            if (indexFile == null)
            {
                if (File.Exists(_path))
                {
                    // Existing files are opened with a buffer size of 1, which leaves the
                    // FileStream effectively unbuffered. FileShare.ReadWrite lets other handles
                    // read and write the same files meanwhile.
                    indexFile = new FileStream(_path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                    idxFileWriter = new BinaryWriter(indexFile);
                    idxFileReader = new BinaryReader(indexFile);
                    if (indexFile == null || idxFileReader == null || idxFileWriter == null)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化" + _path + "失败，不能打开索引文件");
                        return -1;
                    }
                }
                else
                {
                        indexFile = new FileStream(_path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                        idxFileWriter = new BinaryWriter(indexFile);
                        idxFileReader = new BinaryReader(indexFile);
                        if (indexFile == null || idxFileReader == null || idxFileWriter == null)
                        {
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化" + _path + "失败，不能创建索引文件");
                        return -1;
                        }
                }
            }

                UInt64 flen = 0;
                flen = (UInt64)indexFile.Length;
                // Checked after opening the index file but before touching the data file. On -10
                // the data stream stays null, so PutMsg refuses with -1 and RecNum reads 0.
                if (flen % ISFMessageHeader.MESSAGEHEADER_LENGTH != 0)
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化" + _path + "失败,索引文件长度:" + flen + ",MsgHeader长度:" + ISFMessageHeader.MESSAGEHEADER_LENGTH);

                    return -10;
                }

                if (dataFile == null)
                {
                    if (File.Exists(util))
                    {
                        dataFile = new FileStream(util, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                        datFileReader = new BinaryReader(dataFile);
                        datFileWriter = new BinaryWriter(dataFile);
                        if (dataFile == null || datFileReader == null || datFileWriter == null)
                        {
                            logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化" + util + "失败，不能打开数据文件");
                            return -4;
                        }
                    }
                    else
                    {
                            dataFile = new FileStream(util, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                            datFileReader = new BinaryReader(dataFile);
                            datFileWriter = new BinaryWriter(dataFile);
                            if (dataFile == null || datFileReader == null || datFileWriter == null)
                            {
                                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化" + util + "失败，不能创建数据文件");
                                return -1;
                            }
                    }

                }

                UInt64 len = 0;
                len = (UInt64)dataFile.Length;

                
                // Only the last record is validated. A store with no records skips the check
                // whatever the data file length is.
                if (RecNum > 0)
                {
                    
                    try
                    {
                        // Seeks to the last header; with 10 records that is offset 235 * 9 = 2115.
                        indexFile.Seek(ISFMessageHeader.MESSAGEHEADER_LENGTH * ((long)RecNum - 1), SeekOrigin.Begin);
                    }
                    catch (Exception ex)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化时根据消息头结构计算并定位到索引文件" + _path + "结尾时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                        return -7;
                    }

                    byte[] buf = new byte[ISFMessageHeader.MESSAGEHEADER_LENGTH];
                    try
                    {
                        buf = idxFileReader.ReadBytes((int)ISFMessageHeader.MESSAGEHEADER_LENGTH);
                    }
                    catch (Exception ex)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化时读取索引文件" + _path + "最后一条记录索引信息时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                        return -8;
                    }
                    if (buf == null)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化时读取索引文件" + _path + "最后一条记录索引信息时失败，没有读取到数据");
                        return -8;
                    }
                    ISFMessageHeader lastmsg = null;
                    try
                    {
                        lastmsg = ISFMessageHeader.DeserializeISFMessageHeader(buf);
                    }
                    catch (Exception ex)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化时反序列化索引文件" + _path + "最后一条记录索引信息时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                        return -8;
                    }

                    //在程序异常中止时，数据文件的最后一条记录可能不完整，这里检查数据文件的最后一条记录是否完整。
                    if (len != lastmsg.StartPos + lastmsg.Len+1)
                    {
                        // The check above expects a data length of StartPos + Len + 1 for the '#'
                        // marker, so a last record at StartPos 500 with Len 100 needs a 601-byte
                        // data file. A body written without its header, left by an interruption
                        // between the two writes in PutMsg, makes the data file longer and fails
                        // here.
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "初始化时校验文件" + _path + "失败，Last Record StartPos=" + lastmsg.StartPos + ",Len=" + lastmsg.Len + ",DataFileLen=" + len);
                        return -9;
                    }

                }

                logger.PublishMsg(MISAREN.Log.LogLevel.INFO, "初始化" + _path + "成功，RecNumber=" + RecNum);
            }//lock
            return 0;
        }

        /// <summary>
        /// 向ISF中添加一条消息，其实是向接收数据文件的末尾添加消息头块和消息流块
        /// 即向数据文件.dat添加消息数据，向索引文件添加消息头
        /// </summary>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public int PutMsg(ref ISFMessage _msg)
        {
            // Appends the body first and the header second, so a header is only written for a body
            // that has already been flushed. The new record's index equals RecNum before the call.
            // Returns -1 when not open, -2, -7 or -4 for data-file failures, and -5 or -6 for
            // index-file failures.
            lock (mutexObject)
            {

            if (indexFile == null || dataFile == null)
            {
                return -1;
            }

            try
            {
                dataFile.Seek(0, SeekOrigin.End);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "向文件数据库写入消息流时定位到" + dataFile.Name + "文件末尾时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -2;
            }
            // StartPos is written back into the caller's header and records the marker position.
            // The first message in an empty data file gets StartPos 0, and its body starts at
            // offset 1.
            _msg.Header.StartPos = (UInt64)dataFile.Length;
            try
            {
                // BinaryWriter writes this char through its default UTF-8 encoding as the single
                // byte 0x23, which GetMsg checks before reading the body.
                datFileWriter.Write('#');
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "向文件数据库写入消息流时向data文件" + dataFile.Name + "文件末尾写入'#'(0x23)字符失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -7;
            }
            try
            {
                // Header.Len decides how many bytes go out. A Len larger than Buffer.Length makes
                // Write throw, giving -4.
                datFileWriter.Write(_msg.Buffer, 0, (int)_msg.Header.Len); //写入消息正文
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "向文件数据库写入消息流时向data文件" + dataFile.Name + "文件末尾写入消息流块失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -4;
            }

            // The data is flushed before the header is appended, so the header never points past
            // what has reached the stream.
            datFileWriter.Flush();
            dataFile.Flush();

            try
            {
                indexFile.Seek(0, SeekOrigin.End);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "向文件数据库写入消息流时定位到" + indexFile.Name + "文件末尾时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -5;
            }
            byte[] bsHdr = null;
            try
            {
                bsHdr = ISFMessageHeader.SerializeISFMessageHeader(_msg.Header);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "向文件数据库写入消息流时序列化消息头结构时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -5;
            }
            try
            {
                idxFileWriter.Write(bsHdr, 0, (int)ISFMessageHeader.MESSAGEHEADER_LENGTH);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "向文件数据库写入消息流时向index文件" + indexFile.Name + "文件末尾写入消息头流块失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -6;
            }

            // After this flush, RecNum counts the new record.
            idxFileWriter.Flush();
            indexFile.Flush();
            }//lock
            return 0;
        }

        /// <summary>
        /// 获取一条消息的消息头
        /// </summary>
        /// <param name="_idx"></param>
        /// <param name="_header"></param>
        /// <returns></returns>
        public int GetHeader(UInt64 _idx, out ISFMessageHeader _header)
        {
            // Reads the header of zero-based record _idx at offset _idx * 235. Returns -1 when
            // _idx is not below RecNum (this includes a closed or damaged store), -2 on seek
            // failure and -3 on read or decode failure. _header is null on every failure.
            lock (mutexObject)
            {
            if (RecNum <= _idx)
            {
                _header = null;
                return -1;
            }

            try
            {
                indexFile.Seek(ISFMessageHeader.MESSAGEHEADER_LENGTH * ((long)_idx), SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库获取消息头时在" + indexFile.Name + "文件中定位到" + _idx + "条记录的消息头位置时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _header = null;
                return -2;
            }

            byte[] tmpb = null;
            try
            {
                // ReadBytes may return fewer bytes at end of file. A short block then fails the
                // length check in deserialization and gives -3.
                tmpb = idxFileReader.ReadBytes((int)ISFMessageHeader.MESSAGEHEADER_LENGTH); //读消息头
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库获取消息头时从" + indexFile.Name + "文件读取消息头流块时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _header = null;
                return -3;
            }

            try
            {
                _header = ISFMessageHeader.DeserializeISFMessageHeader(tmpb);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库获取消息头时将消息头流块反序列化时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _header = null;
                return -3;
            }
            }//lock
            return 0;
        }

        /// <summary>
        /// 获取一条消息头中的处理标志
        /// </summary>
        /// <param name="_idx"></param>
        /// <param name="_clbz"></param>
        /// <returns></returns>
        public int GetCLBZ(UInt64 _idx, out byte _clbz)
        {
            // Reads only the first byte of the record, where CLBZ lives, without decoding the
            // rest. On failure _clbz is 0, the same as an unset flag, so callers must check the
            // return code.
            lock (mutexObject)
            {
            if (RecNum <= _idx)
            {
                _clbz = 0;
                return -1;
            }

            try
            {
                indexFile.Seek(ISFMessageHeader.MESSAGEHEADER_LENGTH * ((long)_idx), SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "在文件数据库中获取消息处理标志时在" + indexFile.Name + "文件中定位到" + _idx + "条记录的消息头位置失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _clbz = 0;
                return -2;
            }

            try
            {
                _clbz = idxFileReader.ReadByte();//直接读字符
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "在文件数据库中获取消息处理标志时在" + indexFile.Name + "文件中" + _idx + "条记录的消息头里面获取处理标志失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _clbz = 0;
                return -3;
            }
            }//lock
            return 0;
        }

        /// <summary>
        /// 设置消息的处理标志，因为系统中全部用占位符（\0）来约定当前末设置任何处理标志，
        /// 所以文件中的处理标志初始值必须都是\0
        /// </summary>
        /// <param name="_msgId"></param>
        /// <param name="_clbz"></param>
        /// <returns></returns>
        public int SetCLBZ(string _msgId, byte _clbz)
        {
            // Scans records from 0 upward until GetHeader fails, which normally happens at RecNum,
            // and updates every record whose MsgID matches ignoring case, not only the first.
            // Always returns 0, even when nothing matched or a write failed. Each call locks
            // separately, so the scan as a whole is not atomic.
            UInt64 idx = 0;
            int ret = 0;
            ISFMessageHeader _header = new ISFMessageHeader();
            while (true)
            {
                // A damaged record in the middle also makes GetHeader fail and ends the scan
                // there.
                ret = GetHeader(idx++, out _header);
                if (ret != 0) break;
                if (String.Compare(_msgId, _header.MsgID, true) == 0)
                {
                    // idx was already incremented by the read, so idx - 1 is the matching record.
                    // Being UInt64, it binds to the index overload rather than recursing into this
                    // one.
                    SetCLBZ(idx - 1, _clbz);
                }
            };
            return 0;
        }
        /// <summary>
        /// 设置消息头中的处理标志
        /// </summary>
        /// <param name="_idx">RecIndex&lt;文件中的消息总数</param>
        /// <param name="_clbz">状态标记为ISFMessageHeader中的定义</param>
        /// <returns></returns>
        public int SetCLBZ(UInt64 _idx, byte _clbz)
        {
            // Overwrites byte 0 of record _idx in place and flushes at once. Returns -1 when _idx
            // is out of range, -2 on seek failure and -3 on write failure.
            lock (mutexObject)
            {
            if (RecNum <= _idx)
            {
                return -1;
            }

            try
            {
                indexFile.Seek(ISFMessageHeader.MESSAGEHEADER_LENGTH * ((long)_idx), SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "在文件数据库中设置消息处理标志时在" + indexFile.Name + "文件中定位到" + _idx + "条记录的消息头位置失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -2;
            }

            try
            {
                idxFileWriter.Write(_clbz);
                idxFileWriter.Flush();
                indexFile.Flush();
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "在文件数据库中设置消息处理标志时在" + indexFile.Name + "文件中" + _idx + "条记录的消息头里面改写处理标志失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                return -3;
            }
            }//lock
            return 0;
        }

        public int IndexOfMsgByMsgID(string _msgID, int _startIndex)
        {
            // Linear, case-sensitive search for an exact MsgID from _startIndex onward. Returns
            // the record index, or -1 if nothing matches.
            if (RecNum <= 0)
            {
                return -1;
            }
            // A negative _startIndex casts to a huge unsigned value and so also yields -1.
            if ((ulong)_startIndex >= this.RecNum)
            {
                return -1;
            }

            ISFMessageHeader tmpHdr = new ISFMessageHeader();
            for (int i = _startIndex; (ulong)i < this.RecNum; i++)
            {
                // Records whose header cannot be read are skipped. RecNum is read again on each
                // pass, so records appended during the search are included.
                if (0 == this.GetHeader((ulong)i, out tmpHdr) && String.Compare(_msgID, tmpHdr.MsgID) == 0)
                {
                    return i;
                }
            }
            return -1;

        }
        public int IndexOfMsgByMsgIDOfRltdTag(string _msgID, int _startIndex)
        {
            // Returns the first record from _startIndex whose XML body has a Rltd element below
            // AppHdr below Msg, and whose first child value equals _msgID exactly; returns -1
            // otherwise.
            if (RecNum <= 0)
            {
                return -1;
            }
            if ((ulong)_startIndex >= this.RecNum)
            {
                return -1;
            }
            ISFMessage msg = new ISFMessage();
            XmlDocument xd = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities that a body
            // refers to.
            xd.XmlResolver = null;
            XmlNode msgNode = null;
            string recvMsgStr = "";
            string tmpRltdStr = "";
            for (int i = _startIndex; (ulong)i < this.RecNum; i++)
            {
                if (0 == this.GetMsg((ulong)i, out msg))
                {
                    // Bodies are decoded as UTF-8 XML. The search starts from the root element.
                    recvMsgStr = System.Text.Encoding.GetEncoding("UTF-8").GetString(msg.Buffer);
                    // A body that is not well-formed XML makes LoadXml throw. Nothing here catches
                    // it, so the search ends with that exception.
                    xd.LoadXml(recvMsgStr);
                    msgNode = xd.DocumentElement;
                    if (msgNode.SelectSingleNode("//Msg//AppHdr//Rltd") != null && msgNode.SelectSingleNode("//Msg//AppHdr//Rltd").ChildNodes.Count > 0)
                    {
                        // The first child's Value is the text when Rltd holds plain text. For an
                        // element child it is null, which never equals a non-null _msgID.
                        tmpRltdStr = msgNode.SelectSingleNode("//Msg//AppHdr//Rltd").ChildNodes[0].Value;
                        if (String.Compare(_msgID, tmpRltdStr) == 0)
                        {
                            return i;
                        }
                        
                    }
                }
            }

            return -1;

        }
        public Dictionary<string, int> GenerateIndexDict()
        {
            // Builds a map from each Rltd text to the index of the first record that carries it,
            // reading every record's body as XML. Later records with the same Rltd text are
            // ignored.
            Dictionary<string, int> msgIDIdxDict = new Dictionary<string, int>();
            int ret;
            // RecNum is read once and cast to int, so records appended during the pass are not
            // visited.
            int fileRecNum = (int)this.RecNum;
            if (0 >= fileRecNum)
            {
                return msgIDIdxDict;
            }
            ISFMessage msg = new ISFMessage();
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            XmlNode msgNode = null;
            string recvMsgStr = "";
            string tmpRltdStr = "";
            for (int i = 0; i < fileRecNum; i++)
            {
                ret = this.GetMsg((ulong)i, out msg);
                if (0 == ret)
                {
                    recvMsgStr = System.Text.Encoding.GetEncoding("UTF-8").GetString(msg.Buffer);
                    xd.LoadXml(recvMsgStr);
                    msgNode = xd.DocumentElement;
                    if (msgNode.SelectSingleNode("//Msg//AppHdr//Rltd") != null && msgNode.SelectSingleNode("//Msg//AppHdr//Rltd").ChildNodes.Count > 0)
                    {
                        tmpRltdStr = msgNode.SelectSingleNode("//Msg//AppHdr//Rltd").ChildNodes[0].Value;
                        if(!msgIDIdxDict.ContainsKey(tmpRltdStr))
                        {
                            msgIDIdxDict[tmpRltdStr] = i;
                        }
                    }
                }
                else
                {
                    // An unreadable record is logged and skipped. Malformed XML, by contrast,
                    // throws out of the method as in the search above.
                    logger.PublishMsg(LogLevel.ERROR, true, "发送系统默认用户的XML上行指令时失败，在" + FilePath + "索引文件数据库中获取第" + i + "条记录数据时失败，返回码：" + ret, new object[0]);
                }
            }
            return msgIDIdxDict;
        }

        public int GetMsg(UInt64 _msgIdx, UInt32 _msgCount, out List<ISFMessage> _msgs)  //pop up N messages from earliest message with index initial
        {
            // Reads up to _msgCount consecutive records from _msgIdx and stops early at RecNum.
            // With RecNum 10, _msgIdx 8 and _msgCount 5, it returns records 8 and 9 with code 0.
            List<ISFMessage> msgs = new List<ISFMessage>();
            try
            {
                int ret = 0;
                for (int i = 0; i < _msgCount && (ulong)i + _msgIdx < RecNum; i++)
                {
                    ISFMessage msg = null;
                    ret = GetMsg(_msgIdx + (ulong)i, out msg);
                    // On the first failing record, the list built so far is returned together with
                    // that record's error code.
                    if (0 != ret)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息列表数据时(GetMsgs)失败，原因：GetMsg返回" + ret + "错误");
                        _msgs = msgs;
                        return ret;
                    }
                    msgs.Add(msg);
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息列表数据时(GetMsgs)失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                // Exceptions are logged and rethrown, so on this path the caller gets no list.
                throw ex;
            }
            _msgs = msgs;
            return 0;
        }

        public int GetMsg(UInt64 _idx, out ISFMessage _msg)
        {
            // Reads the header, then the body, of record _idx. Returns -2 when out of range, -3 or
            // -4 for header seek, read or decode failure, -5 when the data seek fails, -7 when the
            // byte at StartPos is not '#' or cannot be read, and -6 when the body read fails. _msg
            // is null on every failure.
            ISFMessage tmpmsg = new ISFMessage();

            lock (mutexObject)
            {
            if (RecNum <= _idx)
            {
                _msg = null;
                return -2;
            }

            try
            {

                tmpmsg.RecIndex = _idx;
                indexFile.Seek(ISFMessageHeader.MESSAGEHEADER_LENGTH * ((long)_idx), SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息数据时在" + indexFile.Name + "文件中定位到" + _idx + "条记录的消息头位置失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _msg = null;
                return -3;
            }

            byte[] buft = null;
            try
            {
                buft = idxFileReader.ReadBytes((int)ISFMessageHeader.MESSAGEHEADER_LENGTH);//读取消息头流块内容
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息数据时从" + indexFile.Name + "文件读取消息头流块时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _msg = null;
                return -4;
            }
            try
            {
                tmpmsg.Header = ISFMessageHeader.DeserializeISFMessageHeader(buft);//消息头流反序列化
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息数据时将消息头流块反序列化时失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _msg = null;
                return -4;
            }

            try
            {
                // StartPos comes from the stored header, so the seek goes wherever that value
                // points. The marker check below rejects a position whose byte is not '#'.
                dataFile.Seek((long)tmpmsg.Header.StartPos, SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息数据时在" + dataFile.Name + "文件中定位到" + _idx + "条记录的消息数据位置失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _msg = null;
                return -5;
            }

            try
            {
                if ('#' != datFileReader.ReadByte())//读取消息正文开头的'#'
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息数据时" + dataFile.Name + "文件中的" + _idx + "条记录的数据不是以'#'(0x23)开始");
                    _msg = null;
                    return -7;
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息数据时在" + dataFile.Name + "文件中读取" + _idx + "条记录的消息数据的第一个字符'#'(0x23)失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _msg = null;
                return -7;
            }

            try
            {
                // ReadBytes returns fewer bytes at end of file without error, so Buffer can be
                // shorter than Header.Len when the data file is truncated.
                tmpmsg.Buffer = datFileReader.ReadBytes((int)tmpmsg.Header.Len);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, "从文件数据库中读取消息数据时在" + dataFile.Name + "文件中读取" + _idx + "条记录的消息数据块失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                _msg = null;
                return -6;
            }
            }//lock
            _msg = tmpmsg;
            return 0;
        }

        /// <summary>
        /// 将两个文件长度清为0。
        /// </summary>
        /// <returns>成功返回0</returns>
        public int ZeroFile()
        {
            // Empties both files but keeps them open. Pending writes are flushed first, then each
            // length is set to 0, after which RecNum is 0 and the next PutMsg writes with StartPos
            // 0.
            lock (mutexObject)
            {

            if (indexFile != null)
            {
                idxFileWriter.Flush();
                indexFile.Flush();
                indexFile.SetLength(0);
            }

            if (dataFile != null)
            {
                datFileWriter.Flush();
                dataFile.Flush();
                dataFile.SetLength(0);
            }

            }//lock
            return 0;
        }

        public int Flush()
        {
            // Pushes each writer's buffer into its stream, then the stream's buffer to the file. A
            // file that is not open is skipped.
            lock (mutexObject)
            {

            if (indexFile != null)
            {
                idxFileWriter.Flush();
                indexFile.Flush();
            }

            if (dataFile != null)
            {
                datFileWriter.Flush();
                dataFile.Flush();
            }

            }//lock

            return 0;
        }

        /// <summary>
        /// 关闭文件
        /// </summary>
        /// <returns></returns>
        public int CloseFile()
        {
            // Closes the reader, writer and stream of each file and nulls them, and resets
            // FilePath to empty. Afterwards RecNum returns 0 and other calls fail with their
            // not-open codes, and a second call does nothing.
            lock (mutexObject)
            {

            if (indexFile != null)
            {
                idxFileReader.Close();
                idxFileWriter.Close();
                indexFile.Close();
                indexFile = null;
                idxFileReader = null;
                idxFileWriter = null;
                filePath = "";
            }

            if (dataFile != null)
            {
                datFileReader.Close();
                datFileWriter.Close();
                dataFile.Close();
                dataFile = null;
                datFileReader = null;
                datFileWriter = null;
                filePath = "";
            }

            }//lock

            return 0;
        }
    }
}

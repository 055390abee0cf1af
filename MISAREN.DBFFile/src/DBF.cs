/*
 * Reads and writes a table file with a fixed layout: a 32-byte header, one 32-byte descriptor per
 * field ended by a 0x0D byte, then fixed-length records whose first byte is a deletion mark
 * (0x2A). Open or OpenReadOnly must run first; they either create the file from the required field
 * list or read the descriptors of an existing file and check each required field against them.
 * They set HeaderLen, RecLen and _Fields, which every read and write uses to find bytes at
 * HeaderLen + RecLen*recno + offset. Two handles on the same file are kept: _DBFFile with reader
 * and writer for data and header, and a separate read-only stream that RecNum uses to read the
 * record count at byte 4. AppendRecord, RecNum and the record readers retry on IO and access
 * errors, sleeping between tries, until LOCK_TIMEOUT passes. DelRec only marks records; Pack
 * copies the unmarked ones to a temp file, copies that over the table and reopens it.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using MISAREN.Log;
using System.Threading;

namespace MISAREN.DBFFile
{
    public abstract class DBF
    {
        /// <summary>
        /// Time budget in milliseconds (10 000) for a retry loop before it throws FILE_LOCKED; it
        /// is public, static and writable, so a change applies to every instance at once.
        /// </summary>
        public static int LOCK_TIMEOUT = 10*1000; //锁超时时间
        /// <summary>
        /// Milliseconds slept between retries in AppendRecord, GetRecord(int) and RecNum; the
        /// protected multi-record GetRecord sleeps a fixed 10 ms instead.
        /// </summary>
        public static int LOCK_SLEEP_TIMEOUT = 20; //锁睡眠时间
        
        protected string _DBFPath; //数据库文件路径
        protected FileStream _DBFFile = null; //用于操作数据库文件的第一个流，用于写
        protected BinaryReader reader = null; //用于操作数据库的第一个reader，用于读
        protected BinaryWriter writer = null; //用于操作数据库的第一个writer,用于写
        
        /// <summary>
        /// A second stream on the same file, so RecNum can seek to byte 4 and read the count
        /// without moving the position that reader and writer share on _DBFFile.
        /// </summary>
        protected FileStream _DBFReaderStream = null; //用于操作数据库记录数的第二个流
        protected BinaryReader recnum_reader = null; //用于操作数据库记录数的第二个reader
        protected ILog logger = new Logger(); //日志记录器
        /// <summary>
        /// Layout in use for all offset lookups; when a file is created it becomes the same list
        /// object as _FieldMustExist, and when an existing file is opened it is rebuilt from the
        /// file's descriptors.
        /// </summary>
        protected ArrayList _Fields = new ArrayList(); //当前使用的数据库的结构
        
        /// <summary>
        /// Fields the caller requires, filled by the Open overloads; an existing file must contain
        /// each of them with the same name, type and length, and the same decimals for type 'N'.
        /// </summary>
        protected ArrayList _FieldMustExist = new ArrayList(); //需要打开的数据库的结构


        /// <summary>
        /// Bytes per record including the leading deletion byte; set by Open and used in every
        /// position calculation, so it must match the file.
        /// </summary>
        public short RecLen; //记录长度
        /// <summary>
        /// Bytes before the first record: 32 header bytes, 32 per field descriptor, plus the 0x0D
        /// terminator.
        /// </summary>
        public short HeaderLen; //头记录长度

        /// <summary>
        /// Only stores the path; no file is opened until an Open overload runs.
        /// </summary>
        public DBF(string dbfpath)
        {
            this._DBFPath = dbfpath;
        }


        /// <summary>
        /// 获得这个DBF中记录的总长度
        /// </summary>
        /// <returns></returns>
        public int GetRecStructLen()
        {
            // Sums the lengths of the required fields only, without the deletion byte; e.g.
            // required lengths 10 and 3 give 13 while RecLen for that layout is 14.
            int recXXLen = 0;
            foreach (FieldInfo fldInf in _FieldMustExist)
            {
                recXXLen += fldInf.Length;
            }
            return recXXLen;
        }


        /// <summary>
        /// 根据域名获得域偏移量
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public int GetFldOffsetByFldName(String FieldName)
        {
            // Linear search by exact name in _Fields, first match wins; returns 0 when absent,
            // which is also the offset of the deletion byte, so 0 alone does not prove the field
            // exists.
            int i = 0;
            while (i < _Fields.Count)
            {
                FieldInfo fi = (FieldInfo) _Fields[i];
                if (fi.Name == FieldName)
                    return fi.Offset;
                i++;
            }
            return 0;
        }


        /// <summary>
        /// 根据域名获得域长度
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public int GetFldLenByFldName(String FieldName)
        {
            // Same search as the offset lookup; 0 means no field of that name is in _Fields.
            int i = 0;
            while (i < _Fields.Count)
            {
                FieldInfo fi = (FieldInfo) _Fields[i];
                if (fi.Name == FieldName)
                    return fi.Length;
                i++;
            }
            return 0;
        }


        /// <summary>
        /// 根据域名获得域基本信息
        /// </summary>
        /// <param name="FieldName"></param>
        /// <param name="resfi"></param>
        /// <returns></returns>
        public bool GetFldInfByFldName(String FieldName, ref FieldInfo resfi)
        {
            // Copies the first matching descriptor into resfi; when nothing matches resfi keeps
            // the caller's value, which is why callers pass a zero-length placeholder.
            int i = 0;
            while (i < _Fields.Count)
            {
                FieldInfo fi = (FieldInfo) _Fields[i];
                if (fi.Name == FieldName)
                {
                    resfi = fi;
                    return true;
                }
                i++;
            }
            return false;
        }


        /// <summary>
        /// 获得所有域的信息
        /// </summary>
        /// <returns></returns>
        public ArrayList GetFldInf()
        {
            // Returns the live list, not a copy, so a caller that edits it changes the layout
            // every lookup here uses.
            return _Fields;
        }


        /// <summary>
        ///  （接口）添加域
        /// </summary>
        /// <param name="f"></param>
        public void AddField(FieldInfo f)
        {
            // Only appends to the in-memory list; no descriptor is written and RecLen and
            // HeaderLen stay as they are. After a file was created, _Fields is the same list as
            // _FieldMustExist, so the field also becomes required.
            _Fields.Add(f);
        }


        /// <summary>
        /// 设置具体记录的值
        /// </summary>
        /// <param name="recno"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldValue"></param>
        /// <returns></returns>
        public bool SetFieldValue(int recno, String FieldName, String FieldValue)
        {
            // The value is encoded before the checks, so the length test below compares encoded
            // bytes with the field length, not characters.
            byte[] src = ConvFunc.GetBytes(FieldValue);
            FieldInfo fi = new FieldInfo("", 0, 0, 0, 0);

            try
            {
                // RecNum rereads the header count on every call; a record at or past it, an
                // unknown field name or an encoded value longer than the field each return false
                // without writing anything.
                if (recno >= RecNum) return false;
                if (!GetFldInfByFldName(FieldName, ref fi)) return false;
                if (src.Length > fi.Length) return false;

                // Position of the field inside the record; e.g. HeaderLen 97, RecLen 14, recno 2,
                // Offset 11 gives 97 + 28 + 11 = 136. The full Offset is used here, unlike the
                // 16-bit masked offset used when whole records are split.
                writer.Seek(HeaderLen + RecLen*recno + fi.Offset, SeekOrigin.Begin);
                writer.Write(src);
                // Pads the rest of the field with zero bytes. The pad size is taken from the
                // encoded byte count, not from the string's character count.
                writer.Write(new byte[(fi.Length - src.Length)]); //补足空位
            }
            catch (ObjectDisposedException ex)
            {
                // Stream failures surface as DBFException IO_ERROR, so callers deal with a single
                // exception type.
                string Msg = String.Format("Error: Read/Write at the end of file {0} when SetFieldValue, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (IOException ex)
            {
                string Msg = String.Format("Error: Read/Write file {0} error when SetFieldValue, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }

            return true;
        }


        /// <summary>
        /// 读出具体记录的值
        /// </summary>
        /// <param name="recno"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldValue"></param>
        /// <returns></returns>
        public bool GetFieldValue(int recno, String FieldName, ref String FieldValue)
        {
            // Zero-length placeholder that GetFldInfByFldName overwrites when the name is found.
            FieldInfo fi = new FieldInfo("", 0, 0, 0, 0);


            try
            {
                if (recno >= RecNum) return false;
                if (!GetFldInfByFldName(FieldName, ref fi)) return false;
                // The caller's incoming FieldValue works as a precondition: if it is longer than
                // the field, false is returned before any read, and a null FieldValue throws here,
                // outside the caught exception types.
                if (FieldValue.Length > fi.Length) return false;

                // Same position formula as SetFieldValue; exactly fi.Length bytes are read,
                // padding included, and ConvFunc.GetString decodes them as they are.
                _DBFFile.Seek(HeaderLen + RecLen*recno + fi.Offset, SeekOrigin.Begin);
                byte[] src = reader.ReadBytes((int) fi.Length);
                FieldValue = ConvFunc.GetString(src); //特别注意字符串长度
            }
            catch (ObjectDisposedException ex)
            {
                string Msg = String.Format("Error: Read/Write at the end of file {0} when GetFieldValue, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (IOException ex)
            {
                string Msg = String.Format("Error: read/write file {0} error when GetFieldValue, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }

            return true;
        }


        /// <summary>
        /// Resets layout and lengths and closes the main handles before a reopen. _Fields.Clear
        /// empties the list object itself, so when _Fields is the same list as _FieldMustExist
        /// (after a file was created) the required list is emptied as well.
        /// </summary>
        private void Clear() //清除DBFFile对象
        {
            if (_Fields != null) _Fields.Clear();
            RecLen = HeaderLen = 0;
            if (reader != null) reader.Close();
            reader = null;
            if (writer != null) writer.Close();
            writer = null;
            if (recnum_reader != null) recnum_reader.Close();
            if (_DBFFile != null) _DBFFile.Close();
            _DBFFile = null;
        }


        public virtual bool Open(string StructStr)
        {
            // Spec format: entries separated by '-', each "name#type#length#decimals", with the
            // type taken from the first character of the second part. E.g. "NAME#C#10#0-AGE#N#3#0"
            // gives NAME at offset 1 length 10 and AGE at offset 11 length 3.
            string[] StrIn = StructStr.Split('-');
            // Offsets start at 1 because byte 0 of every record holds the deletion mark.
            int offset = 1;
            foreach (string fld in StrIn)
            {
                // Empty pieces from doubled or trailing '-' are skipped, and entries without
                // exactly four parts are dropped without advancing the offset.
                if (fld == "") continue;

                string[] Segs = fld.Split('#');
                if ((Segs == null) || (Segs.Length != 4))
                    continue;

                FieldInfo f = new FieldInfo(Segs[0], (byte) Segs[1][0], offset, Convert.ToByte(Segs[2]), Convert.ToByte(Segs[3]));
                // Appended to whatever _FieldMustExist already holds, since this overload does not
                // clear it first. A non-numeric or over-255 length makes Convert.ToByte throw
                // here, outside Open's exception wrapping.
                _FieldMustExist.Add(f);

                offset += Convert.ToInt32(Segs[2]);
            }

            return Open();
        }

        public virtual bool Open(FieldInfo[] FieldMustExist)
        {
            // A null array keeps the current required list; otherwise the list is replaced and the
            // given offsets are used unchanged.
            if (FieldMustExist != null)
            {
                _FieldMustExist.Clear();
                foreach (FieldInfo f in FieldMustExist)
                    _FieldMustExist.Add(f);
            }

            return Open();
        }


        /// <summary>
        /// （接口）打开
        /// </summary>
        /// <returns></returns>
        public virtual bool Open()
        {
            // Clearing first lets a reopen, such as the one at the end of Pack, start from new
            // handles and zeroed lengths.
            Clear();

            int i;
            try
            {
                if (!File.Exists(_DBFPath))
                {
                    DateTime d = DateTime.Now;
                    // 文件不存在，操作顺序为：创建打开、关闭、再打开后写入文件头数据、最后写入域信息
                    _DBFFile = new FileStream(_DBFPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    // The second stream opens with FileMode.Open right after the first one created
                    // the file, and both share ReadWrite, so the two handles can coexist.
                    _DBFReaderStream = new FileStream(_DBFPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    writer = new BinaryWriter(_DBFFile);
                    reader = new BinaryReader(_DBFFile);
                    recnum_reader = new BinaryReader(_DBFReaderStream);

                    // No copy is made: from here both fields refer to one list.
                    _Fields = _FieldMustExist;//把变量中必须包含的域信息复制到文件头记录结构中
                    // RecLen comes from the end of the last field, so the field with the highest
                    // offset must come last; e.g. AGE at 11 with length 3 gives 14. An empty list
                    // makes index -1 throw ArgumentOutOfRangeException, which the
                    // ArgumentException catch below reports as IO_ERROR.
                    FieldInfo fi = (FieldInfo) _Fields[_Fields.Count - 1];
                    RecLen = (short) (fi.Offset + fi.Length); //记录总长度
                    // E.g. 2 fields give 2*32 + 32 + 1 = 97.
                    HeaderLen = (short) (_Fields.Count*32 + 32 + 1); //头记录总长度

                    // Header bytes: 0 flag, 1-3 date, 4-7 record count, 8-9 HeaderLen, 10-11
                    // RecLen, 12-27 reserved, 28-29 flags, 30-31 reserved, 32 bytes in all.
                    writer.Write((byte) 0x03); //数据库文件标志，项数固定
                    writer.Write((byte) (d.Year%100)); //年的最后两位
                    writer.Write((byte) d.Month); //月份
                    writer.Write((byte) d.Day); //日子
                    // An int literal, so four bytes of zero; AppendRecord later rewrites this
                    // count.
                    writer.Write(0); //记录条数,插入记录时手动修改
                    writer.Write(HeaderLen); //头长度
                    writer.Write(RecLen); //记录长度
                    writer.Write(new byte[16]); //预留位
                    writer.Write((byte) 0x00); //数据库表标志，项数固定
                    writer.Write((byte) 0x00); //数据库代码页标志，默认
                    writer.Write(new byte[2]); //预留24、25字节域

                    writer.Flush();//释放缓冲区中的数据，即写入文件

                    for (i = 0; i < _Fields.Count; i++) //保存域信息列表到文件
                    {
                        fi = (FieldInfo) _Fields[i];
                        // Each descriptor is 32 bytes: 11 name, 1 type, 4 offset, 1 length, 1
                        // decimals, 14 reserved. A name longer than 11 encoded bytes makes the pad
                        // size negative, and the array creation throws; the general catch reports
                        // that as IO_ERROR.
                        byte[] name = ConvFunc.GetBytes(fi.Name);
                        writer.Write(name); //域名 11 bytes
                        writer.Write(new byte[11 - name.Length]); //域名 11 bytes
                        writer.Write(fi.Type); //域类型 1 bytes
                        writer.Write(fi.Offset); //域偏移量 4 bytes
                        writer.Write(fi.Length); //域长度 1 bytes
                        writer.Write(fi.DecLen); //域解码 1 bytes
                        writer.Write((byte) 0x00); //预留 14
                        writer.Write(new byte[13]); //预留 14
                    }

                    // This terminator is the +1 in HeaderLen and the byte the descriptor loops
                    // look for with PeekChar.
                    writer.Write((byte) 0x0D); //域信息列表结束标志

                    writer.Flush(); //释放缓冲区中的数据，即写入文件
                }
                else
                {
                    if (_FieldMustExist == null) return true;

                    // 文件已存在的情况，每次都校验文件，以确保文件结构的正确性
                    _DBFFile = new FileStream(_DBFPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                    _DBFReaderStream = new FileStream(_DBFPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                    writer = new BinaryWriter(_DBFFile);
                    reader = new BinaryReader(_DBFFile);
                    recnum_reader = new BinaryReader(_DBFReaderStream);

                    /////////// 读文件头信息
                    _DBFFile.Seek(4, SeekOrigin.Begin);
                    int recno = reader.ReadInt32(); //记录条数
                    _DBFFile.Seek(8, SeekOrigin.Begin);
                    HeaderLen = reader.ReadInt16(); //头信息长度
                    RecLen = reader.ReadInt16(); //记录长度

                    _DBFFile.Seek(32, SeekOrigin.Begin); //地32字节处开始查找域信息
                    // Upper bound on descriptors; e.g. HeaderLen 97 gives 97/32 = 3, minus 1 for
                    // the header itself = 2.
                    int num = HeaderLen/32 - 1;
                    _Fields = new ArrayList();
                    int ll = 0;
                    FieldInfo fi;
                    for (i = 0; i < num; i++)
                    {
                        byte[] name = reader.ReadBytes(11); //域名 11 bytes
                        fi.Name = ConvFunc.GetString(name);
                        fi.Type = reader.ReadByte(); //域类型 1 bytes
                        fi.Offset = reader.ReadInt32(); //域偏移量 4 bytes
                        fi.Length = reader.ReadByte(); //域长度 1 bytes
                        fi.DecLen = reader.ReadByte(); //域解码 1 bytes
                        // Running total of field lengths, checked against RecLen after the loop.
                        ll += fi.Length;
                        reader.ReadByte(); //预留 14
                        reader.ReadBytes(13); //预留 14
                        _Fields.Add(fi);
                        // PeekChar looks at the next character without consuming it, so the loop
                        // stops at the terminator even if the bound above allows more.
                        if (reader.PeekChar() == 0x0D) //如果下一个域名的第一个字符是结束符，则退出
                            break;
                    }

                    // RecLen must equal the field lengths plus the deletion byte; e.g. 10 + 3 + 1
                    // = 14.
                    if (RecLen != ll + 1)
                    {
                        string err = string.Format("数据库{0}记录长度与头记录中信息不符合，请检查文件第11、12两个字节", _DBFPath);
                        throw (new DBFException(DBFException.EXCEPTIONTYPE.STRUCT_INVALID, err));
                    }

                    // The file must hold the header plus every counted record; extra bytes after
                    // them are accepted. E.g. 97 + 5*14 = 167 bytes at least.
                    if (_DBFFile.Length < HeaderLen + recno*RecLen)
                    {
                        string err = string.Format("数据库{0}文件长度与头记录中信息不符合，请检查文件第5到8字节", _DBFPath);
                        throw (new DBFException(DBFException.EXCEPTIONTYPE.STRUCT_INVALID, err));
                    }

                    // File fields that are not required are accepted; only the required ones are
                    // matched, and decimals matter only for type 'N'.
                    for (i = 0; i < _FieldMustExist.Count; i++)
                    {
                        FieldInfo mfld = (FieldInfo) _FieldMustExist[i];
                        bool found = false;
                        for (int j = 0; j < _Fields.Count; j++)
                        {
                            FieldInfo exfld = (FieldInfo) _Fields[j];
                            if ((mfld.Name == exfld.Name) && (mfld.Type == exfld.Type) && (mfld.Length == exfld.Length) &&
                                (mfld.Type == 'N' ? (mfld.DecLen == exfld.DecLen) : true) //校验小数点
                                )
                            {
                                found = true;
                                // Only the low 16 bits of the stored offset, sign-extended, are
                                // compared; e.g. 0x00010005 counts as 5. The record readers mask
                                // offsets the same way.
                                if ((exfld.Offset << 16 >> 16) > RecLen)
                                {
                                    string err = string.Format("数据库{0}字段{1}的偏移位置{2}超过了记录长度，请检查该字段的偏移值", _DBFPath, exfld.Name, exfld.Offset);
                                    throw (new DBFException(DBFException.EXCEPTIONTYPE.STRUCT_INVALID, err));
                                }
                                break;
                            }
                        }
                        if (!found)
                        {
                            string err = string.Format("数据库{1}中没有字段'{0}'，或者该字段属性不正确", mfld.Name, _DBFPath);
                            throw (new DBFException(DBFException.EXCEPTIONTYPE.STRUCT_INVALID, err));
                        }
                    }
                }
            }
            catch (ArgumentException ex)
            {
                string Msg = String.Format("Error: Open file {0} error, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (SecurityException ex)
            {
                string Msg = String.Format("Error: Open file {0} error, please insure the proper privilege to it, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (ObjectDisposedException ex)
            {
                string Msg = String.Format("Error: Read/Write at the end of file {0}, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (IOException ex)
            {
                string Msg = String.Format("Error: read/write file {0} IO error, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (DBFException)
            {
                // A DBFException is rethrown unchanged so STRUCT_INVALID reaches the caller;
                // without this catch the general one below would relabel it IO_ERROR.
                throw;
            }
            catch (Exception ex)
            {
                string Msg = String.Format("Error: read/write file {0} error, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }

            return true;
        }


        /// <summary>
        /// Returns false when the file is missing instead of creating it. It reads only HeaderLen
        /// and RecLen and skips the record-count, RecLen-sum, file-length and offset checks that
        /// Open makes; the main stream is still opened ReadWrite with a writer.
        /// </summary>
        public virtual bool OpenReadOnly()
        {
            Clear();

            int i;
            try
            {
                if (!File.Exists(_DBFPath))
                {
                    return false;
                }
                else
                {
                    if (_FieldMustExist == null) return true;

                    _DBFFile = new FileStream(_DBFPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    _DBFReaderStream = new FileStream(_DBFPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    writer = new BinaryWriter(_DBFFile);
                    reader = new BinaryReader(_DBFFile);
                    recnum_reader = new BinaryReader(_DBFReaderStream);

                    /////////// ------------读文件头信息
                    _DBFFile.Seek(8, SeekOrigin.Begin);
                    HeaderLen = reader.ReadInt16(); //头信息长度
                    RecLen = reader.ReadInt16(); //记录长度

                    _DBFFile.Seek(32, SeekOrigin.Begin); //地32字节处开始查找域信息
                    // Same descriptor bound as in Open, e.g. 97/32 - 1 = 2.
                    int num = HeaderLen/32 - 1;
                    _Fields = new ArrayList();
                    FieldInfo fi;
                    for (i = 0; i < num; i++)
                    {
                        byte[] name = reader.ReadBytes(11); //域名 11 bytes
                        fi.Name = ConvFunc.GetString(name);
                        fi.Type = reader.ReadByte(); //域类型 1 bytes
                        fi.Offset = reader.ReadInt32(); //域偏移量 4 bytes
                        fi.Length = reader.ReadByte(); //域长度 1 bytes
                        fi.DecLen = reader.ReadByte(); //域解码 1 bytes
                        reader.ReadByte(); //预留 14
                        reader.ReadBytes(13); //预留 14
                        _Fields.Add(fi);
                        if (reader.PeekChar() == 0x0D) //如果下一个域名的第一个字符是结束符，则退出
                            break;
                    }

                    //////////// ------------读文件头信息

                    for (i = 0; i < _FieldMustExist.Count; i++)
                    {
                        FieldInfo mfld = (FieldInfo) _FieldMustExist[i];
                        bool found = false;
                        for (int j = 0; j < _Fields.Count; j++)
                        {
                            FieldInfo exfld = (FieldInfo) _Fields[j];
                            if ((mfld.Name == exfld.Name) && (mfld.Type == exfld.Type) && (mfld.Length == exfld.Length) &&
                                (mfld.Type == 'N' ? (mfld.DecLen == exfld.DecLen) : true) //校验小数点
                                )
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            string err = string.Format("数据库{1}中没有字段'{0}'，或者该字段属性不正确", mfld.Name, _DBFPath);
                            throw (new DBFException(DBFException.EXCEPTIONTYPE.STRUCT_INVALID, err));
                        }
                    }
                }
            }
            catch (ArgumentException ex)
            {
                string Msg = String.Format("Error: Open file {0} error, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (SecurityException ex)
            {
                string Msg = String.Format("Error: Open file {0} error, please insure the proper privilege to it, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (ObjectDisposedException ex)
            {
                string Msg = String.Format("Error: Read/Write at the end of file {0}, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (IOException ex)
            {
                string Msg = String.Format("Error: read/write file {0} IO error, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (DBFException ex)
            {
                // Unlike Open, a STRUCT_INVALID from the field check is wrapped again as IO_ERROR,
                // with the original message inside.
                string Msg = String.Format("Error: read/write file {0} error, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (Exception ex)
            {
                string Msg = String.Format("Error: read/write file {0} error, error message = {1}", _DBFPath, ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }

            return true;
        }


        /// <summary>
        /// The writer is flushed first so buffered bytes reach the file; exceptions from flushing
        /// or closing it are swallowed, and the finally block still closes the remaining handles.
        /// The fields keep pointing at closed objects until an Open replaces them.
        /// </summary>
        public void Close()
        {
            //关闭流writer前要flush缓冲区中数据
            try
            {
                if (writer != null)
                {
                    writer.Flush();

                    // A closed stream reports CanWrite as false, so a writer whose stream is
                    // already closed is not closed again.
                    if (writer.BaseStream.CanWrite) //如果这个流具有写的能力则关闭流
                        writer.Close();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null) reader.Close();
                if (recnum_reader != null) recnum_reader.Close();
                if (_DBFFile != null) _DBFFile.Close();
                if (_DBFReaderStream != null) _DBFReaderStream.Close();
            }
        }


        /// <summary>
        /// 将一条记录转换为byte[]
        /// </summary>
        /// <param name="_source"></param>
        /// <param name="_target"></param>
        /// <returns></returns>
        public bool GetRecordMemory(Record _source, out byte[] _target)
        {
            //组记录
            byte[] repBytes = new byte[RecLen + 1];

            for (int j = 0; j < repBytes.Length; j++)
            {
                //全部初始化未空格字符，若字段为null则插入空的空格
                repBytes[j] = 0x20;
            }

            //首先将原来的记录转换为byte[]，然后从byte[]中直接截取内存字段
            int StartIndex = 1;
            for (int m = 0; m < _Fields.Count; m++)
            {
                FieldInfo fi = (FieldInfo) (_Fields[m]);
                // A field missing from the record stays as spaces, and a null value becomes
                // fi.Length spaces. Values are copied as they are, so each must fit in fi.Length
                // bytes; padding here is spaces while SetFieldValue pads with zeros.
                if (_source.HasField(fi.Name))
                {
                    byte[] rec = _source.GetValue(fi.Name);
                    if (rec == null)
                    {
                        rec = new byte[fi.Length];
                        for (int k = 0; k < fi.Length; k++)
                        {
                            //全部初始化未空格字符，若字段为null则插入空的空格
                            rec[k] = 0x20;
                        }
                    }

                    rec.CopyTo(repBytes, StartIndex);
                }

                StartIndex += fi.Length;
            }

            _target = repBytes;

            return true;
        }

        /// <summary>
        /// Appends only: recno must equal the current count, e.g. with 5 records the next must be
        /// 5. Returns false if the main stream is not open or cannot write.
        /// </summary>
        public bool AppendRecord(Record r, int recno)
        {
            // The lock serialises appends within this process; RecNum locks the same object, and
            // Monitor is re-entrant, so calling it inside is allowed.
            lock (this)
            {
                if (_DBFFile == null || (!_DBFFile.CanWrite))
                    return false;

                if (recno != this.RecNum)
                    return false;

                byte[] repBytes = new byte[1];
                // The out argument replaces the one-byte placeholder with the full record buffer.
                GetRecordMemory(r, out repBytes);

                // One start time for both loops, so the record write and the count update share a
                // single LOCK_TIMEOUT budget.
                DateTime startTime = DateTime.Now;

                while (true)
                {
                    TimeSpan span = DateTime.Now - startTime;
                    if (span.TotalMilliseconds > DBF.LOCK_TIMEOUT)
                    {
                        throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_LOCKED, "文件"
                                                                                       +
                                                                                       this._DBFFile.
                                                                                           Name +
                                                                                       "被锁住并超过了预定时间");
                    }


                    try
                    {
                        // IO and access errors are logged and retried after LOCK_SLEEP_TIMEOUT;
                        // any other exception becomes FILE_PERMISSION_ERROR at once.
                        writer.Seek(HeaderLen + RecLen*recno, SeekOrigin.Begin);
                        writer.Write(repBytes);
                        writer.Flush();
                        break;
                    }
                    catch (System.UnauthorizedAccessException unauthorizedException)
                    {
                        logger.PublishMsg(LogLevel.Debug, "超时,原因:" + unauthorizedException.Message + ",位置:" + unauthorizedException.StackTrace + "(" + unauthorizedException.GetType() + "类型异常)");
                        Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                        continue;
                    }
                    catch (System.IO.IOException ioException)
                    {
                        logger.PublishMsg(LogLevel.Debug, "超时,原因:" + ioException.Message + ",位置:" + ioException.StackTrace + "(" + ioException.GetType() + "类型异常)");
                        Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                        continue;
                    }
                    catch (System.Exception)
                    {
                        throw (new DBFException(DBFException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR,
                                                "文件" + this._DBFFile.Name + "的读写权限发生错误"));
                    }
                }


                // The count is raised only after the record bytes were flushed, so the header
                // never counts a record this call has not yet written.
                while (true)
                {
                    TimeSpan span = DateTime.Now - startTime;
                    if (span.TotalMilliseconds > DBF.LOCK_TIMEOUT)
                    {
                        throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_LOCKED, "文件"
                                                                                       +
                                                                                       this._DBFFile.
                                                                                           Name +
                                                                                       "被锁住并超过了预定时间");
                    }

                    try
                    {
                        writer.Seek(4, SeekOrigin.Begin);
                        // E.g. appending record 5 stores 6.
                        writer.Write(recno + 1);
                        writer.Flush();
                        break;
                    }
                    catch (System.UnauthorizedAccessException unauthorizedException)
                    {
                        logger.PublishMsg(LogLevel.Debug, "超时,原因:" + unauthorizedException.Message + ",位置:" + unauthorizedException.StackTrace + "(" + unauthorizedException.GetType() + "类型异常)");
                        Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                        continue;
                    }
                    catch (System.IO.IOException ioException)
                    {
                        logger.PublishMsg(LogLevel.Debug, "超时,原因:" + ioException.Message + ",位置:" + ioException.StackTrace + "(" + ioException.GetType() + "类型异常)");
                        Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                        continue;
                    }
                    catch (System.Exception)
                    {
                        throw (new DBFException(DBFException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR,
                                                "文件" + this._DBFFile.Name + "的读写权限发生错误"));
                    }
                }
            }

            return true;
        }



        
        #region（接口）主调度，获得对应记录编号的记录

        /// <summary>
        /// Fills a caller-made Record from an in-memory record buffer. _rec must be a Record whose
        /// field names are already added; any other T gives null here, and the
        /// NullReferenceException that follows is logged and rethrown.
        /// </summary>
        public bool GetRecord<T>(byte[] _source, int _recNo, ref T _rec)
        {
            if (null == _source) return false;

            //这个_rec实际上是Record的引用
            try
            {
                Record recTmp = _rec as Record;

                // A '*' (0x2A) in byte 0 marks the record deleted; any other value counts as
                // valid.
                if (_source[0] == 0x2A) //判断删除标记位
                    recTmp.DelFlag = true;
                else
                    recTmp.DelFlag = false; //设置有效记录

                //添加数据库域信息，同时赋值记录内存信息
                int i = 0;
                for (i = 0; i < recTmp.TotalField(); i++)
                {
                    //取得对应域的开始地址以及域长度，将域对应的数据从_source中直接取出，并设置域信息
                    FieldInfo f = new FieldInfo("", 0, 0, 0, 0);
                    string FieldName = recTmp.GetFieldName(i);
                    // The lookup result is ignored: an unknown name leaves f at offset 0 with
                    // length 0, so that field gets an empty array.
                    GetFldInfByFldName(FieldName, ref f);

                    byte[] recFldData = new byte[f.Length];
                    // Offset masked to 16 bits as in Open; _source must cover offset + length
                    // bytes or Array.Copy throws, which is logged and rethrown.
                    Array.Copy(_source, f.Offset << 16 >> 16, recFldData, 0, f.Length);
                    recTmp.SetValue(FieldName, recFldData);
                }

                recTmp.Recno = _recNo; //设置记录号  
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Info, "根据内存块生成对应的记录实体失败，原因:" + exp.Message + ",位置:" + exp.StackTrace + "(" + exp.GetType().ToString() + "类型异常)");
                throw exp;
            }

            return true;
        }

        #endregion


        /// <summary>
        /// The base version returns null; being virtual, a derived type can supply its own.
        /// </summary>
        public virtual Record[] GetRecord(int recno, int count) //获得多条记录
        {
            return null;
        }

        /// <summary>
        /// Fills r[0..count-1] from consecutive records starting at recno; r must already hold
        /// count Records with their field names added. There is no check against RecNum, and the
        /// return value is always count when no exception occurs.
        /// </summary>
        protected int GetRecord(int recno, int count, Record[] r) //获得多条记录
        {
            for (int i = 0; i < count; i++)
            {
                byte[] rec = null;

                // The timer restarts per record, so each record gets its own LOCK_TIMEOUT.
                DateTime startTime = DateTime.Now;

                while (true)
                {
                    TimeSpan span = DateTime.Now - startTime;
                    if (span.TotalMilliseconds > DBF.LOCK_TIMEOUT)
                    {
                        throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_LOCKED, "文件"
                                                                                       +
                                                                                       this._DBFFile.
                                                                                           Name +
                                                                                       "被锁住并超过了预定时间");
                    }

                    try
                    {
                        // IO and access errors are retried after a fixed 10 ms without logging.
                        long ll = _DBFFile.Seek(HeaderLen + RecLen*(recno + i), SeekOrigin.Begin);
                        rec = reader.ReadBytes(RecLen); //每次按记录长度读取流
                    }
                    catch (ObjectDisposedException ex)
                    {
                        string Msg = String.Format("Error: Get record# {0} at the end of file {1}, error message = {2}",
                                                   recno, _DBFPath, ex.Message);
                        throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    catch (System.IO.IOException)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    catch (System.Exception)
                    {
                        throw (new DBFException(DBFException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR,
                                                "文件" + this._DBFFile.Name + "的读写权限发生错误"));
                    }

                    if (rec == null) return 0;
                    else
                        break;
                }

                //----------------下面是服务于GetRecord函数的，包括生成记录，添加域信息，记录填充等-------

                if (rec[0] == 0x2A) //判断删除标记位
                    r[i].DelFlag = true;
                else
                    r[i].DelFlag = false; //设置有效记录


                for (int j = 0; j < r[i].TotalField(); j++) //添加数据库域信息，同时赋值记录内存信息
                {
                    //取得对应域的开始偏移和长度
                    FieldInfo f = new FieldInfo("", 0, 0, 0, 0);
                    string FieldName = r[i].GetFieldName(j);
                    // An unknown name gives an empty field, as in GetRecord<T>.
                    GetFldInfByFldName(FieldName, ref f);

                    //将偏移地址处的域查出并赋值，需要全部转过来
                    byte[] fld = new byte[f.Length];
                    Array.Copy(rec, f.Offset << 16 >> 16, fld, 0, f.Length);
                    r[i].SetValue(FieldName, fld);
                    fld = null;
                }

                // Record numbers run consecutively from recno.
                r[i].Recno = recno + i; //设置记录号  
            }

            return count;
        }


        /// <summary>
        /// （接口）得到对应recno的记录
        /// </summary>
        /// <param name="recno"></param>
        /// <returns></returns>
        public Record GetRecord(int recno)
        {
            byte[] rec = null;

            //记录实体
            Record r = new Record();

            //添加域信息
            for (int i = 0; i < _Fields.Count; i++)
            {
                FieldInfo f = (FieldInfo) _Fields[i];
                r.AddField(f.Name);
            }

            // Records at or past the header count give null before any read.
            if (recno >= RecNum) return null;

            DateTime startTime = DateTime.Now;

            while (true)
            {
                TimeSpan span = DateTime.Now - startTime;
                if (span.TotalMilliseconds > DBF.LOCK_TIMEOUT)
                {
                    throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_LOCKED, "文件"
                                                                                   +
                                                                                   this._DBFFile.
                                                                                       Name +
                                                                                   "被锁住并超过了预定时间");
                }

                try
                {
                    // Start of the record; e.g. HeaderLen 97, RecLen 14, recno 2 gives 125.
                    long loc = _DBFFile.Seek(HeaderLen + RecLen*recno, SeekOrigin.Begin);
                    //定位到实际记录的开始地址,流位置--when         reader begin to read

                    rec = reader.ReadBytes(RecLen); //每次按记录长度读取流，该方法读取后流的位置会移动
                }
                catch (ObjectDisposedException ex)
                {
                    string Msg = String.Format("Error: Get record# {0} at the end of file {1}, error message = {2}",
                                               recno, _DBFPath, ex.Message);
                    throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
                }
                catch (UnauthorizedAccessException unauthorizedException)
                {
                    // Logged at Debug, then retried after LOCK_SLEEP_TIMEOUT until the shared
                    // timer runs out.
                    logger.PublishMsg(LogLevel.Debug, "超时,原因:" + unauthorizedException.Message + ",位置:" + unauthorizedException.StackTrace + "(" + unauthorizedException.GetType() + "类型异常)");
                    Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                    continue;
                }
                catch (System.IO.IOException ioException)
                {
                    logger.PublishMsg(LogLevel.Debug, "超时,原因:" + ioException.Message + ",位置:" + ioException.StackTrace + "(" + ioException.GetType() + "类型异常)");
                    Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                    continue;
                }
                catch (System.Exception)
                {
                    throw (new DBFException(DBFException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR,
                                            "文件" + this._DBFFile.Name + "的读写权限发生错误"));
                }

                if (rec == null)
                    return null;
                else
                    break;
            }

            //++++++++  删除记录判断
            if (rec[0] == 0x2A) //判断删除标记位
                r.DelFlag = true;
            else
                r.DelFlag = false; //设置有效记录

            //++++++++  域信息赋值
            for (int i = 0; i < r.TotalField(); i++)
            {
                //取得对应域的开始地址以及域长度，将域对应的数据从rec byte[]中直接取出，并设置域信息
                FieldInfo f = new FieldInfo("", 0, 0, 0, 0);
                string FieldName = r.GetFieldName(i);
                // Names come from _Fields, so this lookup finds each one.
                GetFldInfByFldName(FieldName, ref f);

                byte[] recFldData = new byte[f.Length];
                // Offset masked to 16 bits, as in Open's offset check.
                Array.Copy(rec, f.Offset << 16 >> 16, recFldData, 0, f.Length);
                r.SetValue(FieldName, recFldData);

                recFldData = null;
            }

            //++++++++  设置记录属性号
            r.Recno = recno;

            return r;
        }


        /// <summary>
        /// (接口) 备份记录文件
        /// </summary>
        /// <param name="destname"></param>
        public virtual void BackupAndClear(String destname)
        {
            // Needs an open file; otherwise FILE_NOT_OPEN is thrown before anything is copied.
            if (_DBFFile == null)
                throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_NOT_OPEN,
                                       "File " + _DBFPath + " is not opened");

            //首先备份原始文件
            try
            {
                // Overwrites an existing destname; any failure is wrapped as IO_ERROR carrying
                // only the original message.
                File.Copy(_DBFFile.Name, destname, true);
            }
            catch (Exception ex)
            {
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, ex.Message));
            }

            //删除当前记录（只删除记录，不更改文件结构！）
            int total = RecNum;

            for (int i = 0; i < total; i++)
            {
                DelRec(i);
            }
            Pack();
        }

        /// <summary>
        /// 删除一条记录（只删除记录信息！）
        /// </summary>
        /// <param name="recno"></param>
        public void DelRec(int recno)
        {
            // Does nothing when the file is not open. recno is used as given; the mark stays in
            // the file until Pack drops the record.
            if (_DBFFile == null || reader == null || writer == null) return;

            writer.Seek(HeaderLen + recno*RecLen, SeekOrigin.Begin);
            writer.Write((byte) 0x2A);
            writer.Flush();
        }

        public void Pack()
        {
            if (_DBFFile == null || reader == null || writer == null) return;

            try
            {
                // Temp file beside the table; FileMode.Create overwrites a leftover one, and
                // FileShare.None keeps other handles off it while it is written.
                String tmpFilePath = _DBFPath + ".tmp"; //创建一个临时的备份文件

                FileStream newFs = new FileStream(tmpFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                BinaryWriter newWriter = new BinaryWriter(newFs);

                // The count is read from the header through the main reader, not through RecNum.
                _DBFFile.Seek(4, SeekOrigin.Begin);
                int i, size, total = reader.ReadInt32();

                //头记录复制
                _DBFFile.Seek(0, SeekOrigin.Begin);
                // The header is copied byte for byte, descriptors and date included, leaving
                // reader at the first record, so the loop reads records in order without seeking.
                newWriter.Write(reader.ReadBytes(HeaderLen));

                size = 0;
                for (i = 0; i < total; i++)
                {
                    byte[] bRec = reader.ReadBytes(RecLen);

                    // E.g. 5 records with 1 and 3 marked gives size 3, and the later records move
                    // down to numbers 1 and 2.
                    if (bRec[0] == 0x2A) continue; //如果是被删除的记录则跳过

                    newWriter.Write(bRec);
                    size++;
                }

                // Only the count in the copied header changes.
                newWriter.Seek(4, SeekOrigin.Begin); //修改记录条数
                newWriter.Write(size);

                newWriter.Close(); //关闭新的正式文件
                newFs.Close();

                // The table is closed before it is overwritten; the Open at the end checks the new
                // file against _FieldMustExist again, and a DBFException from it is not caught
                // here.
                Close(); //关闭正式的文件！

                File.Copy(tmpFilePath, _DBFPath, true); //将正式文件修改位新的正式文件

                File.Delete(tmpFilePath); //删除临时文件

                Open(); //再次打开正式的文件！
            }
            catch (ObjectDisposedException ex)
            {
                string Msg = String.Format("Error: file {0} is overflow when pack, error message = {1}", _DBFPath,
                                           ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
            catch (IOException ex)
            {
                string Msg = String.Format("Error: Read/Write file {0} error when pack, error message = {1}", _DBFPath,
                                           ex.Message);
                throw (new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, Msg));
            }
        }

        /// <summary>
        /// Reads the count from the file header on every access rather than caching it, so each use
        /// costs a seek and a read.
        /// </summary>
        public int RecNum
        {
            
            
            get //获得文件的记录数
            {
                int recnum;

                // Same lock object as AppendRecord, so a count read inside an append does not
                // block.
                lock (this)
                {
                    DateTime startTime = DateTime.Now;

                    while (true)
                    {
                        TimeSpan span = DateTime.Now - startTime;
                        if (span.TotalMilliseconds > DBF.LOCK_TIMEOUT)
                        {
                            throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_LOCKED, "文件"
                                                                                           +
                                                                                           this._DBFFile
                                                                                               .Name +
                                                                                           "被锁住并超过了预定时间");
                        }

                        try
                        {
                            // recnum_reader's own stream is used, so the position of _DBFFile,
                            // which callers set just before reading, stays where it is.
                            recnum_reader.BaseStream.Seek(4, SeekOrigin.Begin);
                            recnum = recnum_reader.ReadInt32(); //找到第5、、8字节处读取记录数	
                            break;
                        }
                        catch (System.UnauthorizedAccessException unauthorizedException)
                        {
                            logger.PublishMsg(LogLevel.Debug, "超时,原因:" + unauthorizedException.Message + ",位置:" + unauthorizedException.StackTrace + "(" + unauthorizedException.GetType() + "类型异常)");
                            Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                            continue;
                        }
                        catch (System.IO.IOException ioException)
                        {
                            logger.PublishMsg(LogLevel.Debug, "超时,原因:" + ioException.Message + ",位置:" + ioException.StackTrace + "(" + ioException.GetType() + "类型异常)");
                            Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
                            continue;
                        }
                        catch (System.Exception)
                        {
                            throw (new DBFException(
                                      DBFException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR,
                                      "文件" + this._DBFFile.Name + "的读写权限发生错误"));
                        }
                    }
                }

                return recnum;
            }
        }

       

        /// <summary>
        /// The path as given to the constructor.
        /// </summary>
        public string DBFPath
        {
            get { return _DBFPath; }
        }
        
    }
}

/*
 * Reads and writes a fixed-layout DBF table file: a 32-byte header, one 32-byte descriptor per
 * field, a 0x0D terminator, then fixed-length records whose first byte is a deletion flag. A
 * caller supplies the fields it requires through Open(string) or Open(FieldInfo[]). Open then
 * either creates the file from them or checks an existing file against them, filling _Fields,
 * HeaderLen and RecLen; every other method depends on that state. Field and record access seek on
 * one shared read/write stream and hold lock(this) around each seek-and-transfer, while RecNum
 * reads the count through a second read-only stream. Transient IO errors are retried until
 * LOCK_TIMEOUT expires, and Pack rewrites the file without deleted records and then reopens it.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using MISAREN.Log;

namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// Describes one column: its name, a one-byte type code, the byte offset inside a record (the
	/// flag byte is offset 0), the byte length and the number of decimals.
	/// </summary>
	public struct FieldInfo
	{
		public string Name;
		public byte Type;
		public int Offset;
		public byte Length;
		public byte DecLen;

		public FieldInfo(string Name,byte Type,int Offset,byte Length,byte DecLen)
		{
			this.Name	=Name;
			this.Type	=Type;
			this.Offset	=Offset;
			this.Length	=Length;
			this.DecLen	=DecLen;
		}

		/// <summary>
		/// Lets callers pass the type as a character such as 'N'; the char is cast to byte, so only
		/// its low byte is kept.
		/// </summary>
		public FieldInfo(string Name,char Type,int Offset,byte Length,byte DecLen)
			:this(Name,(byte)Type,Offset,Length,DecLen)
		{
		}
	}
	
	public abstract class DBF
	{
		protected System.IO.FileStream _DBFFile;
		/// <summary>
		/// reader and writer both wrap _DBFFile and share its position, so every seek followed by a
		/// read or write must run under lock(this) to keep another thread from moving the position
		/// in between.
		/// </summary>
		protected BinaryReader reader;
		protected BinaryWriter writer;
		/// <summary>
		/// A second handle on the same file, opened read-only and used only by recnum_reader in
		/// RecNum.
		/// </summary>
		protected System.IO.FileStream _DBFReaderStream;
		protected BinaryReader recnum_reader;
		protected string _DBFPath;
        public static int LOCK_TIMEOUT = 10000;   //记录/文件加锁超时时间
        /// <summary>
        /// Milliseconds to sleep between retries in AppendRecord, GetRecord(int) and RecNum; the
        /// protected GetRecord overload sleeps a fixed 10 ms instead.
        /// </summary>
        public static int LOCK_SLEEP_TIMEOUT = 20 ;

		/// <summary>
		/// Both values come from the header (offsets 10 and 8) or are computed when Open creates
		/// the file; they stay 0 until an Open call succeeds.
		/// </summary>
		public Int16 RecLen =0;
		public Int16 HeaderLen=0;

		protected ILog logger = new Logger();
		protected ArrayList _Fields = new ArrayList();	//the field defines
		protected ArrayList _FieldMustExist = new ArrayList();	//the field must exist in dbf file

		/// <summary>
		/// Sums the lengths of the required fields only, without the leading flag byte. For
		/// example, NAME of length 10 and AGE of length 3 give 13, one less than the RecLen of 14
		/// that Open derives for the same fields.
		/// </summary>
		public int GetRecStructLen()
		{
			int resLen =0;
			foreach(FieldInfo fsMustExist in _FieldMustExist)
			{
				resLen =resLen+fsMustExist.Length;
			}
			return resLen;
		}
		
		//根据字段名获得该字段的偏移
		public int GetFldOffsetByFldName(string FieldName)
		{
			for(int i=0; i<_Fields.Count; i++)
			{
				FieldInfo fi = (FieldInfo)_Fields[i];
				if(fi.Name==FieldName)
					return fi.Offset;
			}
			// 0 signals an unknown name; fields built by Open(string) start at offset 1, so for
			// them 0 never collides with a real offset.
			return 0;
		}
		
		//根据字段名获得该字段的长度
		public int GetFldLenByFldName(string FieldName)
		{
			for(int i=0; i<_Fields.Count; i++)
			{
				FieldInfo fi = (FieldInfo)_Fields[i];
				if(fi.Name==FieldName)
					return fi.Length;
			}
			return 0;
		}
		
		//根据字段名获得该字段的信息
		public bool GetFldInfByFldName(string FieldName, ref FieldInfo resfi)
		{

			for(int i=0; i<_Fields.Count; i++)
			{
				FieldInfo fi = (FieldInfo)_Fields[i];

				if(fi.Name==FieldName)
				{
					resfi = fi;
					return true;
				}
			}

			// On a miss resfi is left untouched, so callers that pre-fill it with a zeroed
			// FieldInfo end up with length 0 and offset 0.
			return false;
		}
		
		public ArrayList GetFldInf()
		{
			// Returns the live list rather than a copy, so changes by the caller affect later
			// lookups.
			return _Fields;
		}
		
		public DBF(string dbfpath)
		{
			_DBFPath = dbfpath;
		}

		/// <summary>
		/// Open clears and rebuilds _Fields, so a field added here before Open does not survive it.
		/// </summary>
		public void AddField(FieldInfo f)
		{
			_Fields.Add(f);
		}

		//set/get the fieldvalue of the specific record
		public bool SetFieldValue(int recno, string FieldName, string FieldValue)
		{
			// The value is converted to bytes before the length check, so the limit is in encoded
			// bytes, not characters.
			byte[] byteVal = ConvFunc.GetBytes(FieldValue);
			FieldInfo fs= new FieldInfo("", 0, 0, 0, 0);

			try
			{
				// RecNum takes lock(this) itself; the lock is reentrant, so calling it outside the
				// block below is fine.
				if(recno >= this.RecNum) return(false);

				if (!GetFldInfByFldName(FieldName, ref fs)) return false;

				// A value longer than the field is rejected rather than truncated.
				if(byteVal.Length > fs.Length) return(false);

				lock(this)
				{
					// Absolute position of the field: header, then recno whole records, then the
					// field offset. With HeaderLen 129, RecLen 14, recno 2 and offset 11 this
					// gives 129 + 28 + 11 = 168.
					writer.BaseStream.Position = HeaderLen + RecLen*recno + fs.Offset;
					writer.Write(byteVal);

					// Pads the rest of the field with zero bytes, so a shorter value overwrites
					// the old content completely.
					byte[] blank = new byte[fs.Length-byteVal.Length];

					writer.Write(blank);
				}
			}
			catch(ObjectDisposedException oe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Read/Write at the end of file {0} when SetFieldValue, error message = {1}", _DBFPath, oe.Message);
				// Both handlers turn stream failures into ISCPException IO_ERROR; any other
				// exception passes through unchanged.
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(System.IO.IOException ioe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Read/Write file {0} error when SetFieldValue, error message = {1}", _DBFPath, ioe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			return true;
		}

		public bool GetFieldValue(int recno, string FieldName, ref string FieldValue)
		{
			FieldInfo fs= new FieldInfo("", 0, 0, 0, 0);

			try
			{
				if(recno >= this.RecNum) return(false);

				if (!GetFldInfByFldName(FieldName, ref fs)) return false;

				// FieldValue must be non-null on entry, because its current length is checked
				// against the field length before it is overwritten.
				if(FieldValue.Length > fs.Length) return(false);

				lock(this)
				{
					_DBFFile.Seek(HeaderLen+RecLen*recno + fs.Offset, SeekOrigin.Begin);

					// Reads exactly the field's byte length from the record position computed the
					// same way as in SetFieldValue.
					byte[] byteVal = reader.ReadBytes(fs.Length);
					FieldValue = ConvFunc.GetString(byteVal);
				}
			}
			catch(ObjectDisposedException oe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Read/Write at the end of file {0} when GetFieldValue, error message = {1}", _DBFPath, oe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(System.IO.IOException ioe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: read/write file {0} error when GetFieldValue, error message = {1}", _DBFPath, ioe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			return true;
		}
		
		//clear the dbf class before open it
		private void Clear()
		{
			if (_Fields != null)
				_Fields.Clear();

			// The required-field list _FieldMustExist is deliberately kept, because the following
			// Open uses it to create or validate the file.
			HeaderLen = RecLen = 0;
			if (reader != null)
				reader.Close();
			reader = null;
			if (writer != null)
				writer.Close();
			writer = null;
			// Closing recnum_reader also closes _DBFReaderStream underneath it.
			if (recnum_reader != null)
				recnum_reader.Close();
			if (_DBFFile != null)
				_DBFFile.Close();
			_DBFFile = null;
		}

		//open DBF structure with parameter
		//structure string -	<name>#<type>#<length>#<decimal>-
		//								or parameter <field name>#<field type>#<field length>#<field decimal>-
		//type - any of (N,C,L,D,M)
		public virtual bool Open(string StructStr)
		{
			// Entries that are empty or do not split into exactly four '#' parts are skipped
			// silently; for example "NAME#C#10#0-AGE#N#3#0-" yields NAME at offset 1 with length
			// 10 and AGE at offset 11 with length 3.
			string[] st = StructStr.Split('-');
			// Offset 0 of each record is the deletion flag, so the first field starts at 1 and
			// each later field starts where the previous one ends.
			int tmpOffset =1;
			foreach (string fieldStr in st)
			{
				if (fieldStr != "")
				{
					string[] fieldValue = fieldStr.Split('#');
					if (fieldValue == null || fieldValue.Length != 4)
						continue;

					FieldInfo fi =new FieldInfo(fieldValue[0], (byte)fieldValue[1][0], 
						tmpOffset, Convert.ToByte(fieldValue[2]), Convert.ToByte(fieldValue[3]));
					// Entries are appended to whatever _FieldMustExist already holds; the list is
					// not cleared first.
					_FieldMustExist.Add(fi);
					// Length and decimals must parse into a byte (0 to 255), otherwise Convert
					// throws and no Open takes place.
					tmpOffset = tmpOffset + Convert.ToInt32(fieldValue[2]);
				}
			}

			return Open();
		}

		//open DBF with parameter
		//strcuture parameter -	FieldInfo
		public virtual bool Open(FieldInfo[] FieldMustExist)
		{
			if (FieldMustExist != null)
			{
				// A null array keeps the current required-field list and just reopens with it.
				_FieldMustExist.Clear();
				foreach (FieldInfo fi in FieldMustExist)
				{
					_FieldMustExist.Add(fi);
				}
			}

			return Open();
		}

		public virtual bool Open()
		{
			// Clear closes any previous streams and resets the structure, so Open can be called
			// again on the same instance, as Pack does.
			Clear();

			try
			{
				if(!File.Exists(_DBFPath))
				{
					int i;
					DateTime now = DateTime.Now;

                    // Both handles use FileShare.ReadWrite so that other instances and processes
                    // can keep the same table open at the same time.
                    _DBFFile = new System.IO.FileStream(_DBFPath, System.IO.FileMode.OpenOrCreate, 
							System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                    _DBFReaderStream = new System.IO.FileStream(_DBFPath, System.IO.FileMode.Open, 
						System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
 
					writer = new BinaryWriter(_DBFFile);
					reader = new BinaryReader(_DBFFile);

					recnum_reader = new BinaryReader(_DBFReaderStream);

					//Create a new file
					_Fields = new ArrayList(_FieldMustExist);

					// RecLen is the end of the last listed field, so the list must be in offset
					// order; an empty list makes the indexer throw ArgumentOutOfRangeException,
					// which the ArgumentException handler reports as IO_ERROR.
					FieldInfo fs = (FieldInfo) _Fields[_Fields.Count-1];
					RecLen = (short)(fs.Offset+fs.Length);
					// 32 header bytes, 32 per field descriptor and one byte for the 0x0D
					// terminator; for two fields this gives 2*32 + 32 + 1 = 97.
					HeaderLen = (short)((_Fields.Count)*32+32+1);

					//Header
					writer.Write((byte)3);
					writer.Write((byte)(now.Year%100));
					writer.Write((byte)(now.Month));
					writer.Write((byte)(now.Day));

					// The record count starts at 0; AppendRecord raises it later, and RecNum reads
					// it back from this position.
					writer.Write(0);	//records: 4 bytes begins at 4
					writer.Write(HeaderLen);//Lheadinfo:	2 bytes begins at 8
					writer.Write(RecLen);	//Lrecord: 2 bytes begins at 10
					writer.Write(new byte[16]); //16 bytes, "0" begin at 12
					writer.Write((byte)0);	//flag1, begins at 28
					writer.Write((byte)0);	//flag2, begins at 29
					writer.Write(new byte[2]);

					writer.Flush();

					//Fields struct		
					for(i=0; i<_Fields.Count; i++)
					{
						fs = (FieldInfo)_Fields[i];
						// Each descriptor is 32 bytes: an 11-byte zero-padded name, type, 4-byte
						// offset, length, decimals, one zero byte and 13 reserved bytes. A name
						// whose encoding exceeds 11 bytes makes the padding array size negative,
						// and the general handler reports that as IO_ERROR.
						byte[] b = ConvFunc.GetBytes(fs.Name);
						writer.Write(b);
						writer.Write(new byte[11-b.Length]);
						writer.Write(fs.Type);
						writer.Write(fs.Offset);
						writer.Write(fs.Length);
						writer.Write(fs.DecLen);
						writer.Write((byte)0);
						writer.Write(new byte[13]);
					}
					// The terminator closes the field list; the readers below use it to stop when
					// it is the next byte.
					writer.Write((byte)0x0d);

					writer.Flush();
				}
				else
				{
					//Open a existed file and validate the struct
					
					
					if (_FieldMustExist == null)
						return true;

                    // Unlike the create path, these streams are opened with a buffer size of 1, so
                    // almost nothing is held in memory between reads and the file's current
                    // content is what gets read.
                    _DBFFile = new System.IO.FileStream(_DBFPath, System.IO.FileMode.OpenOrCreate, 
						System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite, 1);

                    _DBFReaderStream = new System.IO.FileStream(_DBFPath, System.IO.FileMode.Open, 
						System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite, 1);

					writer = new BinaryWriter(_DBFFile);
					reader = new BinaryReader(_DBFFile);

					recnum_reader = new BinaryReader(_DBFReaderStream);

					// Header layout: the 4-byte record count at offset 4, the header length at 8,
					// the record length at 10, and field descriptors from 32.
					_DBFFile.Seek(4, SeekOrigin.Begin);
					int recNum = reader.ReadInt32();
					_DBFFile.Seek(8, SeekOrigin.Begin);
					HeaderLen = reader.ReadInt16();
					RecLen = reader.ReadInt16();
					_DBFFile.Seek(32, SeekOrigin.Begin);

					//read all fields
					int fieldCount = HeaderLen/32 -1;

					_Fields = new ArrayList();
					
					Int16 calcRecLen=0;		//calculate fields length

					for(int i=0; i<fieldCount; i++)
					{
						FieldInfo fs;

						byte[] fname = reader.ReadBytes(11);

                        fs.Name = ConvFunc.GetString(fname);
                      
						
						fs.Type = reader.ReadByte();
						fs.Offset = reader.ReadInt32();
						
						fs.Length = reader.ReadByte();
						fs.DecLen = reader.ReadByte();
						// calcRecLen is Int16, so the sum of lengths is kept in 16 bits.
						calcRecLen += fs.Length;
						// Skips the zero byte and the 13 reserved bytes, keeping the reader
						// aligned on 32-byte descriptors.
						reader.ReadByte();
						reader.ReadBytes(13);

						_Fields.Add(fs);

						//there are 0x0D in header when reach the last fields
						if(reader.PeekChar()==13)
							break;
					}

                    // Field lengths plus the one flag byte must equal the stored record length;
                    // for NAME(10) and AGE(3) the sum 13 must match a RecLen of 14.
                    if (calcRecLen != RecLen-1) 
					{
						string TempMessage = string.Format("数据库{0}记录长度与头记录中信息不符合，请检查文件第11、12两个字节", _DBFPath);
						throw new ISCPException(ISCPException.EXCEPTIONTYPE.STRUCT_INVALID, TempMessage);
					}

					// The file may be longer than the records it announces, but never shorter:
					// with HeaderLen 129, 5 records and RecLen 14 it needs at least 199 bytes.
					if (_DBFFile.Length < (HeaderLen + recNum*RecLen))
					{
						string TempMessage = string.Format("数据库{0}文件长度与头记录中信息不符合，请检查文件第5到8字节", _DBFPath);
						throw new ISCPException(ISCPException.EXCEPTIONTYPE.STRUCT_INVALID, TempMessage);
					}
					
					//validate fields
					for(int i=0; i<_FieldMustExist.Count; i++)
					{
						FieldInfo fs = (FieldInfo) _FieldMustExist[i];
						bool findit = false;
						for(int j=0; j<_Fields.Count; j++)
						{
							FieldInfo fsRead = (FieldInfo)_Fields[j];
							if (fs.Name == fsRead.Name && fs.Type == fsRead.Type && fs.Length == fsRead.Length &&
								(fs.Type == 'N' ?fs.DecLen == fsRead.DecLen:true))
							{
								findit = true;
								// Only the low 16 bits of the stored offset are used, read as a
								// signed value: an offset of 0x00010005 is taken as 5.
								if(((fsRead.Offset<<16)>>16) > RecLen)
								{
									string TempMessage = string.Format("数据库{0}字段{1}的偏移位置{2}超过了记录长度，请检查该字段的偏移值", this._DBFPath, fsRead.Name, fsRead.Offset);
									throw new ISCPException(ISCPException.EXCEPTIONTYPE.STRUCT_INVALID, TempMessage);
								}
								break;
							}
						}
						if (findit == false)
						{
							string TempMessage = string.Format("数据库{1}中没有字段'{0}'，或者该字段属性不正确", fs.Name, this._DBFPath);
							throw new ISCPException(ISCPException.EXCEPTIONTYPE.STRUCT_INVALID, TempMessage);
						}
					}
				}
			}
			catch (ArgumentException ae)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Open file {0} error, error message = {1}", _DBFPath, ae.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch (System.Security.SecurityException se)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Open file {0} error, please insure the proper privilege to it, error message = {1}", _DBFPath, se.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(ObjectDisposedException oe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Read/Write at the end of file {0}, error message = {1}", _DBFPath, oe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(System.IO.IOException ioe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: read/write file {0} IO error, error message = {1}", _DBFPath, ioe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(ISCPException ise)
			{
				throw ise;
			}
			catch(Exception e)
			{
				string TempMessage = string.Format("Error: read/write file {0} error, error message = {1}", _DBFPath, e.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}

			return true;
		}
		
		//open DBF file as ReadOnly mode
		public virtual bool OpenReadOnly()
		{
			Clear();

			try
			{
				// Unlike Open, a missing file is reported as false instead of being created.
				if(!File.Exists(_DBFPath))
				{
					return false;
				}

				if (_FieldMustExist == null)
					return true;

                _DBFFile = new System.IO.FileStream(_DBFPath, System.IO.FileMode.Open,
                        System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite); 

                _DBFReaderStream = new System.IO.FileStream(_DBFPath, System.IO.FileMode.Open, 
                        System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
 
				writer = new BinaryWriter(_DBFFile);
				reader = new BinaryReader(_DBFFile);

				recnum_reader = new BinaryReader(_DBFReaderStream);


				// The record count and the file length are not checked here, and there is no
				// offset check in the validation loop below; only the field list is matched
				// against _FieldMustExist.
				_DBFFile.Seek(8, SeekOrigin.Begin);
				HeaderLen = reader.ReadInt16();
				RecLen = reader.ReadInt16();
				_DBFFile.Seek(32, SeekOrigin.Begin);

				//read all fields
				int fieldCount = HeaderLen/32 -1;

				_Fields = new ArrayList();
					
				for(int i=0; i<fieldCount; i++)
				{
					FieldInfo fs;
					byte[] fname = reader.ReadBytes(11);
					fs.Name = ConvFunc.GetString(fname);
					fs.Type = reader.ReadByte();
					fs.Offset = reader.ReadInt32();
						
					fs.Length = reader.ReadByte();
					fs.DecLen = reader.ReadByte();
					reader.ReadByte();
					reader.ReadBytes(13);

					_Fields.Add(fs);

					//there are 0x0D in header when reach the last fields
					if(reader.PeekChar()==13)
						break;
				}
					
				//validate fields
				for(int i=0; i<_FieldMustExist.Count; i++)
				{
					FieldInfo fs = (FieldInfo)_FieldMustExist[i];
					bool findit = false;
					for(int j=0; j<_Fields.Count; j++)
					{
						FieldInfo fsRead = (FieldInfo)_Fields[j];
						if (fs.Name == fsRead.Name && fs.Type == fsRead.Type && fs.Length == fsRead.Length &&
							(fs.Type == 'N' ?fs.DecLen == fsRead.DecLen:true))
						{
							findit = true;
							break;
						}
					}
					
					if (findit == false)
					{
						string TempMessage = string.Format("数据库{1}中没有字段'{0}'，或者该字段属性不正确", fs.Name, this._DBFPath);
						throw new ISCPException(ISCPException.EXCEPTIONTYPE.STRUCT_INVALID, TempMessage);
					}
				}
			}
			catch (ArgumentException ae)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Open file {0} error, error message = {1}", _DBFPath, ae.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch (System.Security.SecurityException se)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Open file {0} error, please insure the proper privilege to it, error message = {1}", _DBFPath, se.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(ObjectDisposedException oe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Read/Write at the end of file {0}, error message = {1}", _DBFPath, oe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(System.IO.IOException ioe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: read/write file {0} IO error, error message = {1}", _DBFPath, ioe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(ISCPException ise)
			{
				throw ise;
			}
			catch(Exception e)
			{
				string TempMessage = string.Format("Error: read/write file {0} error, error message = {1}", _DBFPath, e.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}

			return true;
		}

		//close file and release resource
		//私有变量以及文件关闭之前的判断是为了文件重复关闭而不能打开时能退出
		public void Close()
		{
			try
			{
				// A failed flush or close of the writer is ignored, so the remaining readers and
				// streams are still closed.
				if (writer != null)
				{
					writer.Flush();
					if (writer.BaseStream.CanWrite)
						writer.Close();
				}
			}
			catch (Exception)
			{
			}
			
			if (reader != null)
				reader.Close();
			if (recnum_reader != null)
				recnum_reader.Close();
			if (_DBFFile != null)
				_DBFFile.Close();
			if (_DBFReaderStream != null)
				_DBFReaderStream.Close();
		}

		/// <summary>
		/// Fills the buffer with spaces, so the flag byte marks the record as not deleted and
		/// fields the source lacks stay blank. Values are copied in _Fields order from position 1
		/// by adding up lengths, not by using fs.Offset: NAME(10) goes to 1-10 and AGE(3) to 11-13.
		/// A value longer than its field runs into the next field's bytes.
		/// </summary>
		public bool GetRecordMemory(Record _source, out byte[] _target)
		{
			byte[] _recordTmp = new byte[RecLen+1];
			int _seek;

			//add a space (0x20) to indicate the space exists field
			for (int i=0; i<_recordTmp.Length; i++)
			{
				_recordTmp[i] = (byte)' ';
			}

			_seek = 1;	//begin at second byte for a record
			for (int i=0; i<this._Fields.Count; i++)
			{
				FieldInfo fs = (FieldInfo)this._Fields[i];

				if(_source.HasField(fs.Name))
				{
					byte[] valueByte = _source.GetValue(fs.Name);

					// A field that is present but has a null value is written as spaces of the
					// field's length.
					if(valueByte == null)
					{
						valueByte = new byte[fs.Length];
						for(int j=0; j<fs.Length; j++)
							valueByte[j] = (byte)' ';
					}

					valueByte.CopyTo(_recordTmp, _seek);
				}
				_seek = _seek + fs.Length;
			}
			
			_target = _recordTmp;
			return true;
		}

		public bool AppendRecord(Record r, int recno)
		{
			lock(this)
			{
				if(this._DBFFile == null
					||this._DBFFile.CanWrite == false)
					return false;

				// Appending is allowed only at the current end: the caller must pass the current
				// record count, otherwise false is returned and nothing is written.
				if(recno != this.RecNum)
					return false;

				byte[] valueRow = new byte[1];
				//获得记录的内存块数据
				GetRecordMemory(r, out valueRow);

                // Both retry loops below measure from this one start time, so writing the data and
                // updating the count share a single LOCK_TIMEOUT budget.
                DateTime waitBeg = DateTime.Now; //用于判断超时的开始时间
				
				while (true)				
				{
                    if ((DateTime.Now - waitBeg).TotalMilliseconds > LOCK_TIMEOUT)
                    {
                        throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_LOCKED, "文件" + this._DBFFile.Name + "被锁住并超过了预定时间");
                    }					
					
					try
					{
						// The record body is written and flushed before the count is raised, so a
						// reader going by RecNum does not see the new count before the record
						// bytes are on disk.
						writer.BaseStream.Position = HeaderLen + RecLen*recno;
						writer.Write(valueRow);
						writer.Flush();
						break;
					}
					catch (System.UnauthorizedAccessException ex)
					{
						logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
						System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
					}
					catch (System.IO.IOException ex)
					{
						logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
						System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
					}
					catch (Exception)
					{
                        throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + this._DBFFile.Name + "的读写权限发生错误");
					}
				}

				//添加记录完成后重新设置记录数
				while (true)
				{               

                    if ((System.DateTime.Now - waitBeg).TotalMilliseconds > LOCK_TIMEOUT)
                    {
                        throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_LOCKED, "文件" + this._DBFFile.Name + "被锁住并超过了预定时间");
                    }	

					try
					{
						writer.Seek(4, SeekOrigin.Begin);
						// Stores the new count at header offset 4, where RecNum reads it; recno
						// was equal to the old count, so this is the old count plus one.
						writer.Write(recno+1);
						writer.Flush();
						break;
					}
					catch (System.UnauthorizedAccessException ex)
					{
						logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
						System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
					}
					catch (System.IO.IOException ex)
					{
						logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
						System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
					}
					catch (Exception)
					{
						throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + this._DBFFile.Name + "的读写权限发生错误");
					}
                }
			}
			return true;
		}
		
		/// <summary>
		/// _rec must already be a Record (or derived from one) carrying the field names to fill;
		/// any other T returns false. _source is one raw record whose byte 0 is the deletion flag.
		/// </summary>
		public bool GetRecord<T>(byte[] _source, int _recNo, ref T _rec)
		{
			if (_source == null)
				return false;

			if (_rec == null)
			{
				return false;
			}

			Record rtmp = _rec as Record;

			if (rtmp == null)
				return false;
			
			try
			{
				if (_source[0] == '*')
					rtmp.DelFlag = true;
				else
					rtmp.DelFlag = false;

				for (Int32 i=0; i<rtmp.TotalField(); i++)
				{
					FieldInfo fs = new FieldInfo("", 0, 0, 0, 0);
					string fn = rtmp.GetFieldName(i);

					// A name the table does not know leaves fs zeroed, so that field gets an empty
					// byte array copied from offset 0.
					GetFldInfByFldName(fn, ref fs);

					byte[] bytes = new byte[fs.Length];
					
					System.Array.Copy(_source, ((fs.Offset<<16)>>16), bytes, 0, fs.Length);

					rtmp.SetValue(fn, bytes);
				}

				rtmp.Recno = _recNo;
			}
			catch(System.Exception he)
			{
				this.logger.PublishMsg(MISAREN.Log.LogLevel.LOG_ERROR, "根据内存块生成对应的记录实体失败，原因:" + he.Message + ",位置:" + he.StackTrace + "(" + he.GetType().ToString() + "类型异常)");
				// The failure is logged and then passed on to the caller.
				throw he;
			}

			return true;
		}

		//以下为读取DBF中记录的部分
		public virtual Record[] GetRecord(int recno, int count)
		{
			// The base version reads nothing and returns null; the protected overload below does
			// the reading into records supplied by the caller.
			return null;
		}

		/// <summary>
		/// r must have at least count elements, each already carrying the field names to fill.
		/// Records recno through recno+count-1 are read one at a time, each under its own lock, so
		/// other threads can act between records.
		/// </summary>
		protected int GetRecord(int recno, int count, Record[] r)
		{
			for (int i=0; i<count; i++)
			{
				byte[] _tmp = null;
				DateTime waitBeg = System.DateTime.Now; //用于判断超时的开始时间

				
				while (true)
				{
                    if ((System.DateTime.Now - waitBeg).TotalMilliseconds > LOCK_TIMEOUT)
                    {
                        throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_LOCKED, "文件" + this._DBFFile.Name + "被锁住并超过了预定时间");
                    }						
					
					try
					{
						lock(this)
						{
							_DBFFile.Seek(HeaderLen + RecLen * (recno+i), SeekOrigin.Begin);
							_tmp = reader.ReadBytes(RecLen);
						}
					}
					catch(ObjectDisposedException oe)
					{
						//if records are over the record number by mistake, throw exception to client
						string TempMessage = string.Format("Error: Get record# {0} at the end of file {1}, error message = {2}", recno, _DBFPath, oe.Message);
						throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
					}
					catch(System.UnauthorizedAccessException)
					{
                        System.Threading.Thread.Sleep(10);	
                        continue;
					}
					catch(System.IO.IOException)
					{
                        System.Threading.Thread.Sleep(10);	
                        continue;

					}
					catch (System.Exception)
					{
						throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + this._DBFFile.Name + "的读写权限发生错误");
					}
					
					break;
				}

				if (_tmp == null)
					return 0;

				if (_tmp[0] == '*')
					r[i].DelFlag = true;
				else
					r[i].DelFlag = false;

				for (Int32 j=0; j<r[i].TotalField(); j++)
				{
					FieldInfo fs = new FieldInfo("", 0, 0, 0, 0);
					string fn = r[i].GetFieldName(j);

					GetFldInfByFldName(fn, ref fs);

					byte[] bytes = new byte[fs.Length];
					
					System.Array.Copy(_tmp, ((fs.Offset<<16)>>16), bytes, 0, fs.Length);

					r[i].SetValue(fn, bytes);
					bytes=null;
				}

				r[i].Recno = recno + i;
			}

			return count;
		}

		public Record GetRecord(int recno)
		{
			byte[] _tmp = null;
			// The returned record gets every field of the table, in _Fields order.
			Record _rec = new Record();

			for(int i=0; i<_Fields.Count; i++)
			{
				FieldInfo fs = (FieldInfo)_Fields[i];
				_rec.AddField(fs.Name);
			}

			// Indexes at or past the stored count return null; the count is read from the header
			// on each call.
			if(recno >= this.RecNum)
				return null;

			DateTime waitBeg = System.DateTime.Now; //用于判断超时的开始时间

			while (true)			
			{
                if ((System.DateTime.Now - waitBeg).TotalMilliseconds > LOCK_TIMEOUT)
                {
                    throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_LOCKED, "文件" + this._DBFFile.Name + "被锁住并超过了预定时间");
                }					
					
				try
				{
					lock(this)
					{
						_DBFFile.Seek(HeaderLen+RecLen*recno, SeekOrigin.Begin);
						_tmp = reader.ReadBytes(RecLen);
					}
				}
				catch(ObjectDisposedException oe)
				{
					//if records are over the record number by mistake, throw exception to client
					string TempMessage = string.Format("Error: Get record# {0} at the end of file {1}, error message = {2}", recno, _DBFPath, oe.Message);
					throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
				}
				catch (System.UnauthorizedAccessException ex)
				{
					logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
					System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
					continue;
				}
				catch (System.IO.IOException ex)
				{
					logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
					System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
					continue;
				}
				catch (System.Exception)
				{
					throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + this._DBFFile.Name + "的读写权限发生错误");
				}
				
				break;
			}

			if (_tmp == null)
				return null;

			if (_tmp[0] == '*')
				_rec.DelFlag = true;
			else
				_rec.DelFlag = false;

			for (Int32 i=0; i<_rec.TotalField(); i++)
			{
				FieldInfo fs = new FieldInfo("", 0, 0, 0, 0);
				string fn = _rec.GetFieldName(i);

				GetFldInfByFldName(fn, ref fs);

				byte[] bytes = new byte[fs.Length];
				
				System.Array.Copy(_tmp, ((fs.Offset<<16)>>16), bytes, 0, fs.Length);

				_rec.SetValue(fn, bytes);
				bytes=null;
			}
				
			_rec.Recno = recno;

			return _rec;
		}
		
		/// <summary>
		/// Copies the current file to destname (overwriting it), then marks every record deleted
		/// and packs, leaving a table with zero records. If the copy fails, IO_ERROR is thrown
		/// before any record is touched.
		/// </summary>
		public virtual void BackupAndClear(string destname)
		{
			if (_DBFFile == null)
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_NOT_OPEN, "The file  is not opened");

			try
			{
				//备份当前的文件
				System.IO.File.Copy(_DBFFile.Name, destname, true);  
			}
			catch(System.Exception e)
			{
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR, e.Message);
			}

			int count = RecNum;

			for(int i=0; i<count; i++) DelRec(i);
			Pack();
		}

		/// <summary>
		/// Only marks the record: the '*' in byte 0 makes readers set DelFlag, and Pack later
		/// removes it. Does nothing if the file is not open, and flushes immediately so other
		/// handles see the mark.
		/// </summary>
		public void DelRec(int recno)
		{
			if (_DBFFile == null || reader == null || writer == null)
				return;

			//mark the record with '*'
				this.writer.BaseStream.Position = HeaderLen + recno*RecLen;
				this.writer.Write((byte)'*');
				writer.Flush();
		}

		/// <summary>
		/// Copies the header and every record not marked '*' into &lt;path&gt;.tmp, writes the
		/// surviving count there, closes this instance, overwrites the original with the temporary
		/// content, deletes the temporary file and reopens. For 5 records with 2 marked, the result
		/// holds 3 and the header count is 3.
		/// </summary>
		public void Pack()
		{
			if (_DBFFile == null || reader == null || writer == null)
				return;

			try
			{
				//創建新的文件存儲
				//文件名為原DBF文件名加.tmp
				string tDestFile = _DBFPath + ".tmp";

				System.IO.FileStream sfileStream = new System.IO.FileStream(tDestFile,System.IO.FileMode.Create,System.IO.FileAccess.Write,System.IO.FileShare.None);
				BinaryWriter swriter = new BinaryWriter(sfileStream);

				//取得記錄數
				this._DBFFile.Seek(4,SeekOrigin.Begin);
				int totalRecNum =this.reader.ReadInt32();
				
				//寫入文件Header
				this._DBFFile.Seek(0,SeekOrigin.Begin);
				// After reading the header the stream stands at HeaderLen, where the first record
				// begins, so the loop below reads records one after another with no further seek.
				swriter.Write(this.reader.ReadBytes(this.HeaderLen));

				//逐條寫入未被標註為刪除的記錄
				int newRecNum=0;	//New file record number
				for(int i=0;i<totalRecNum;i++)
				{
					byte[] tByteArr = this.reader.ReadBytes(this.RecLen);
					if (tByteArr[0]!='*') 
					{
						swriter.Write(tByteArr);
						newRecNum++;
					}
				}

				//修改寫回文件中  Total Record Num 的值
				swriter.Seek(4,SeekOrigin.Begin);
				swriter.Write(newRecNum);

				swriter.Close();
				sfileStream.Close();

				// This instance's streams must be closed before the original file is truncated and
				// rewritten below.
				this.Close();

				//刪除原文件，並更改文件名稱為原名
				// Written through a stream that shares the file: under Mono, File.Copy onto a table
				// another instance still holds open fails and leaves it empty.
				using (FileStream packedStream = new FileStream(this._DBFPath, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite))
				{
					byte[] packedBytes = File.ReadAllBytes(tDestFile);
					packedStream.Write(packedBytes, 0, packedBytes.Length);
				}
				// Open re-reads the new file and validates it against _FieldMustExist, so
				// HeaderLen, RecLen and _Fields match the packed content.
				File.Delete(tDestFile);  

				//設置當前類別的相關屬性
				this.Open();
			}
			catch(ObjectDisposedException oe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: file {0} is overflow when pack, error message = {1}", _DBFPath, oe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
			catch(System.IO.IOException ioe)
			{
				//if records are over the record number by mistake, throw exception to client
				string TempMessage = string.Format("Error: Read/Write file {0} error when pack, error message = {1}", _DBFPath, ioe.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR,TempMessage);
			}
		}
 
		/// <summary>
		/// Reads the 4-byte count at header offset 4 on every call instead of caching it, so
		/// appends by other instances sharing the file show up. Access and IO errors are logged and
		/// retried every LOCK_SLEEP_TIMEOUT ms until LOCK_TIMEOUT runs out, and then FILE_LOCKED is
		/// thrown.
		/// </summary>
		public int RecNum
		{
			get
			{		
				//read the record number through a separate stream, because when the file is locked
				//the RecNum can't be read through the main stream

				lock(this) //将变量设置为锁define，防止各个线程中不同访问会导致锁问题，
				{
					Int32 res;
                    DateTime waitBeg = System.DateTime.Now; //用于判断超时的开始时间

					
					while (true)
					{
                        if ((System.DateTime.Now - waitBeg).TotalMilliseconds > LOCK_TIMEOUT)
                        {
                            throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_LOCKED, "文件" + this._DBFFile.Name + "被锁住并超过了预定时间");
                        }	

						try
						{
							recnum_reader.BaseStream.Seek(4, System.IO.SeekOrigin.Begin);

							res = recnum_reader.ReadInt32();

							break;
						}
						catch (System.UnauthorizedAccessException ex)
						{
							logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
							System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
						}
						catch (System.IO.IOException ex)
						{
							logger.PublishMsg(LogLevel.LOG_WARNING, "超时,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType() + "类型异常)" );
							System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);	//Thread.Sleep
						}
						catch (System.Exception)
						{
                            throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + this._DBFFile.Name + "的读写权限发生错误");
						}
					}
				
					return res;				
				}
			}
		}

		public string DBFPath
		{
			get { return _DBFPath; }
		}
	}
}

/*
 * Abstract base for DBF files whose records carry a one-byte status field (CLBZ), plus counters of
 * records in each state. The protected SetCLBZ and GetCLBZ find the byte at HeaderLen + RecLen *
 * recno + field offset, then write or read that single byte. On UnauthorizedAccessException or
 * IOException they log, sleep and retry until LOCK_TIMEOUT milliseconds have passed, and then
 * throw FILE_LOCKED. Subclasses implement the public abstract overloads, which choose the field
 * name. BackupAndClear resets two of the counters.
 */
using System;
using System.IO;

namespace MISAREN.DBFFile
{
	public abstract class WTDBF : DBF
	{
		/// <summary>
		/// 委托未发送
		/// </summary>
		public static readonly Byte NOTSEND = Convert.ToByte('z');
		/// <summary>
		/// 已确认
		/// </summary>
		public static readonly Byte OK = Convert.ToByte('1');
		/// <summary>
		/// 已删除
		/// </summary>
		public static readonly Byte DEL = Convert.ToByte('x');
		/// <summary>
		/// 委托未处理
		/// </summary>
		public static readonly Byte NULLCLBZ = Convert.ToByte(0x00);

		/// <summary>
		/// 当前委托接受成功的委托数量
		/// </summary>
		public int OKRecNum = 0;

		/// <summary>
		/// Reset to zero together with OKRecNum in BackupAndClear; SentRecNum and ConfirmedRecNum
		/// are not reset there.
		/// </summary>
		public int BadRecNum = 0;

		/// <summary>
		/// 已经通过交易系统发送的委托数量
		/// </summary>
		public int SentRecNum = 0;

		/// <summary>
		/// 已经确认的委托数量
		/// </summary>
		public int ConfirmedRecNum = 0;

        /// <summary>
        /// 上次确认委托数量
        /// </summary>
        public int LastOKConfirmedRecCount = 0;

		public WTDBF(string dbfpath)
			: base(dbfpath)
		{
		}

		protected bool SetCLBZ(int recno, string fieldname, byte clbz)
		{
			try
			{
				// Returns false without writing if no file is open or it cannot be written. The
				// record check rejects only recno > RecNum, so recno equal to RecNum gets past it.
				if (_DBFFile == null || !_DBFFile.CanWrite) return false;
				if (recno > RecNum) return false;

				int offset = GetFldOffsetByFldName(fieldname);
				// An offset of 0 is treated as field not found, so no field at offset 0 of a
				// record can be written this way.
				if (offset == 0) return false;

				DateTime starttime = DateTime.Now;
				while (true)
				{
					TimeSpan dt = DateTime.Now - starttime;
					// The timeout is checked only at the start of each pass, so the total wait can
					// exceed LOCK_TIMEOUT by one attempt plus one sleep.
					if (dt.TotalMilliseconds > LOCK_TIMEOUT) 
						throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_LOCKED,"文件"+_DBFFile.Name+"被锁住并超过了预定时间");

					try
					{
						// Byte position example: HeaderLen 100, RecLen 50, recno 3 and offset 10
						// give 100 + 150 + 10 = 260.
						writer.Seek(this.HeaderLen + this.RecLen * recno + offset, SeekOrigin.Begin);
						writer.Write(clbz);
						// Flushing before the break makes the byte reach the stream before true is
						// returned.
						writer.Flush();

						break;
					}
					catch (UnauthorizedAccessException e)
					{
						logger.PublishMsg(MISAREN.Log.LogLevel.WARNING, "超时,原因:"+e.Message+",位置:"+e.StackTrace+"("+e.GetType()+"类型异常)");
						System.Threading.Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
						continue;
					}
					catch (IOException e)
					{
						logger.PublishMsg(MISAREN.Log.LogLevel.WARNING, "超时,原因:" + e.Message + ",位置:" + e.StackTrace + "(" + e.GetType() + "类型异常)");
						System.Threading.Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
						continue;
					}
					catch (Exception)
					{
						throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + _DBFFile.Name + "的读写权限发生错误");
					}
				}
			
			}
			catch (ObjectDisposedException ex)
			{
				string msg = string.Format("Error: Set CLBZ of record# {0} at the end of file {1}, error message = {2}", recno, _DBFPath, ex.Message);
				throw new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, msg);
			}
			catch (IOException ex)
			{
				string msg = string.Format("Error: Set CLBZ of record# {0} from file {1} error, error message = {2}", recno, _DBFPath, ex.Message);
				throw new DBFException(DBFException.EXCEPTIONTYPE.IO_ERROR, msg);
			}

			return true;
		}

		protected bool GetCLBZ(int recno, string fieldname, ref byte clbz)
		{
			DateTime starttime = DateTime.Now;
			while (true)
			{
				TimeSpan dt = DateTime.Now - starttime;
				if (dt.TotalMilliseconds > LOCK_TIMEOUT) 
					throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_LOCKED,"文件"+_DBFFile.Name+"被锁住并超过了预定时间");
				
				try
				{
                    // Unlike SetCLBZ, these checks sit inside the retry try, so an I/O error
                    // raised here is retried too. On a false return clbz is left unchanged.
                    if (_DBFFile == null || !_DBFFile.CanRead) return false;
                    if (recno > RecNum) return false;

                    int offset = GetFldOffsetByFldName(fieldname);
                    if (offset == 0)
                    {
                        return false;
                    }

                    // Same position formula as SetCLBZ; the byte read is stored into the caller's
                    // ref argument.
                    _DBFFile.Seek(this.HeaderLen + this.RecLen * recno + offset, SeekOrigin.Begin);
                    clbz = reader.ReadByte();
                    break;
                }
				catch (UnauthorizedAccessException e)
				{
					logger.PublishMsg(MISAREN.Log.LogLevel.WARNING, "超时,原因:"+e.Message+",位置:"+e.StackTrace+"("+e.GetType()+"类型异常)");
					System.Threading.Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
					continue;
				}
				catch (IOException e)
				{
					logger.PublishMsg(MISAREN.Log.LogLevel.WARNING, "超时,原因:" + e.Message + ",位置:" + e.StackTrace + "(" + e.GetType() + "类型异常)");
					System.Threading.Thread.Sleep(DBF.LOCK_SLEEP_TIMEOUT);
					continue;
				}
				catch (Exception)
				{
					throw new DBFException(DBFException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + _DBFFile.Name + "的读写权限发生错误");
				}

			}

			return true;
			}

		/// <summary>
		/// Clears all records from file and backups it
		/// </summary>
		public override void BackupAndClear(string destname)
		{
			base.BackupAndClear(destname);

			// Only these two counters are cleared after the base class has backed up and emptied
			// the file.
			this.BadRecNum = this.OKRecNum = 0;
		}

		/// <summary>
		/// Set CLBZ status of a record
		/// </summary>
		public abstract void SetCLBZ(int recno, byte clbz);

		/// <summary>
		/// Get CLBZ status of a record
		/// </summary>
		public abstract byte GetCLBZ(int recno);
	}
}

/*
 * Abstract base for DBF files whose records carry a one-byte status flag. It defines the flag
 * values and per-file record counters. Protected helpers read or write that single byte directly
 * in the file at header length plus record length times record number plus the field offset. Both
 * helpers retry on IO and access errors until LOCK_TIMEOUT milliseconds have passed. Subclasses
 * implement the abstract flag accessors, and BackupAndClear resets two of the counters after the
 * base class has backed up and cleared the file.
 */
using System;

namespace MISAREN.DCOM.DBFile
{

	//委托文件访问操作类
	public abstract class WTDBF : DBF
	{

		/// <summary>
		/// 已安全发送文件的状态字段取值(询价、开户、信息系类)
		/// </summary>
		public static readonly byte NOTSEND = System.Convert.ToByte('z');
		/// <summary>
		/// 记录已成功发送的状态字段取值(直接操作类)
		/// </summary>
		public static readonly byte OK = System.Convert.ToByte('1');

		/// <summary>
		/// 记录已删除
		/// </summary>
		public static readonly byte DEL = System.Convert.ToByte('x');

		/// <summary>
		/// 标记字段未被设置过
		/// </summary>
		public static readonly byte NULLCLBZ = 0;

		/// <summary>
		/// OK文件中的记录数
		/// </summary>
		public int OKRecNum;

		/// <summary>
		/// Bad文件中的记录数
		/// </summary>
		public int BadRecNum;

        /// <summary>
        /// 已发送的记录数(未经确认)
        /// </summary>
        public int SentRecNum;

        /// <summary>
        /// 已确认的记录数
        /// </summary>
        public int ConfirmedRecNum;

        /// <summary>
        /// 上次确认时的确认记录数,用于计算上次确认与本次确认之间的差,即已确认的记录数
        /// </summary>
        public int LastOKConfirmedRecCount;

        /// <summary>
        /// 设置指定记录中的处理标志
        /// </summary>
        /// <param name="recno">记录号，从0开始</param>
        /// <param name="clbz">处理标志</param>
        public abstract void SetCLBZ(int recno, byte clbz);
        /// <summary>
        /// Reading counterpart of the abstract SetCLBZ; the subclass decides which field holds the
        /// flag.
        /// </summary>
        public abstract byte GetCLBZ(int recno);
        
        public WTDBF(string dbfpath)
            : base (dbfpath)
        {
        }

        /// <summary>
		/// 设置指定记录的处理标志
		/// </summary>
		/// <param name="recno">记录号，从0开始，如果大于委托文件的最大记录数，返回false</param>
		/// <param name="fieldname">设置处理标志的域名</param>
		/// <param name="clbz">设置为该标志值</param>
		/// <returns>成功返回真</returns>
		protected bool SetCLBZ(int recno , string fieldname , byte clbz)
		{
			// The outer handlers turn ObjectDisposedException and IOException raised outside the
			// retry loop into ISCPException IO_ERROR, with the record number and path in the
			// message.
			try
			{
                // A file that is not open or not writable gives false instead of an exception.
                if(_DBFFile == null || !_DBFFile.CanWrite)
                {
                    return false;
                }

				if(recno> RecNum)
					return false ;

				int Offset = GetFldOffsetByFldName(fieldname);
				// An offset of 0 is treated as "field not found" and gives false.
				if(Offset ==0)
					return false;

                //增加超时机制
                System.DateTime start = DateTime.Now;

                // UnauthorizedAccessException and IOException are logged as warnings, followed by
                // a sleep of LOCK_SLEEP_TIMEOUT and another attempt. The number of attempts is
                // therefore roughly LOCK_TIMEOUT divided by LOCK_SLEEP_TIMEOUT. When the time runs
                // out, FILE_LOCKED is thrown.
                while (true)
                {
                    if ((DateTime.Now - start).TotalMilliseconds > LOCK_TIMEOUT)
                    {
                        throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_LOCKED, "文件" + _DBFFile.Name + "被锁住并超过了预定时间");
                    }

                    try
                    {
                        // Byte position of the flag: with HeaderLen 100, RecLen 50, recno 2 and
                        // Offset 10, the write goes to byte 210.
                        writer.BaseStream.Position = HeaderLen + RecLen * recno + Offset;
                        writer.Write(clbz);
                        // Flush pushes the single byte to the file before the loop ends, so
                        // readers of the file see the new flag.
                        writer.Flush();
                        break;
                    }
                    catch (System.UnauthorizedAccessException ue)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.WARN , "超时,原因:" + ue.Message + ",位置:" + ue.StackTrace+"("+ue.GetType()+"类型异常)");
                        System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);
                        continue;
                    }
                    catch (System.IO.IOException ioe)
                    {
                        logger.PublishMsg(MISAREN.Log.LogLevel.WARN, "超时,原因:" + ioe.Message + ",位置:" + ioe.StackTrace + "(" + ioe.GetType() + "类型异常)");
                        System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);
                        continue;
                    }
                    catch (System.Exception e)
                    {
                        // Any other exception type ends the retries at once and is reported as
                        // FILE_PERMISSION_ERROR.
                        throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + _DBFFile.Name + "的读写权限发生错误");
                    }
                }

			}
            catch (System.ObjectDisposedException e1)
            {
                string s = string.Format("Error: Set CLBZ of record# {0} at the end of file {1}, error message = {2}", recno, this._DBFPath, e1.Message);
                throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR, s);
            }
            catch (System.IO.IOException ex)
			{
                string s = string.Format("Error: Set CLBZ of record# {0} from file {1} error, error message = {2}", recno, this._DBFPath, ex.Message);
				throw new ISCPException(ISCPException.EXCEPTIONTYPE.IO_ERROR , s);
			}
			return true;
		}

		/// <summary>
		/// Uses the same offset formula and retry loop as SetCLBZ. Here the open, range and offset
		/// checks run inside the loop, and clbz stays unchanged whenever false is returned.
		/// </summary>
		protected bool GetCLBZ(int recno , string fieldname , ref byte clbz)
		{
            //增加超时机制
            System.DateTime start = DateTime.Now;

            while (true)
            {
                if ((DateTime.Now - start).TotalMilliseconds > LOCK_TIMEOUT)
                {
                    throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_LOCKED, "文件" + _DBFFile.Name + "被锁住并超过了预定时间");
                }

                try
                {
                    if (_DBFFile == null|| !_DBFFile.CanRead)
                    {
                        return false;
                    }

                    if (recno > RecNum)
                        return false;

                    int Offset = GetFldOffsetByFldName(fieldname);
                    if (Offset == 0)
                        return false;

                    // Positions the file at the flag byte and reads one byte into clbz.
                    _DBFFile.Seek(HeaderLen + RecLen * recno + Offset, System.IO.SeekOrigin.Begin);
                    clbz = reader.ReadByte();
                }
                catch (System.UnauthorizedAccessException ue)
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.WARN , "超时,原因:" + ue.Message + ",位置:" + ue.StackTrace+"("+ue.GetType()+"类型异常)");
                    System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);
                    continue;
                }
                catch (System.IO.IOException ioe)
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.WARN , "超时,原因:" + ioe.Message + ",位置:" + ioe.StackTrace+"("+ioe.GetType()+"类型异常)");
                    System.Threading.Thread.Sleep(LOCK_SLEEP_TIMEOUT);
                    continue;
                }
                catch (System.Exception e)
                {
                    throw new ISCPException(ISCPException.EXCEPTIONTYPE.FILE_PERMISSION_ERROR, "文件" + _DBFFile.Name + "的读写权限发生错误");
                }

                // Only reached after a successful read; a failed attempt skips this line with
                // continue.
                break;
            }

            return true;
		}

		/// <summary>
		/// 备份DBF文件后清空
		/// </summary>
		/// <param name="destname">备份文件不含路径</param>
		public override void BackupAndClear(string destname)
		{
			// The base call runs first. Afterwards only OKRecNum and BadRecNum are zeroed;
			// SentRecNum, ConfirmedRecNum and LastOKConfirmedRecCount keep their values.
			base.BackupAndClear (destname);
			OKRecNum = BadRecNum = 0;
		}
	}
}

/*
 * Describes a fixed-layout DBF table whose rows are read as FJYQRREC objects. Unlike the WTDBF
 * tables, it has no status-flag handling. Open also stores the QRLSHM serial of the last row as a
 * ten-digit string in LastQRLSH. GetMaxStreamNo scans QRWTXH in the same way as the sequence scans
 * of the other tables.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace MISAREN.DCOM.DBFile
{
    /// <summary>
    /// FJYQRDBF 的摘要说明。
    /// </summary>
	public class FJYQRDBF:DBF
    {
		/// <summary>
		/// Only Open sets this field: to "0000000000" for an empty table, otherwise to the last
		/// row's QRLSHM padded to ten digits. It stays null before Open runs or when base.Open
		/// fails.
		/// </summary>
		public string LastQRLSH; 

		public FJYQRDBF(string dbfpath):base(dbfpath)
		{
			_FieldMustExist = new ArrayList();

			// The starts advance by the previous width from position 1, so QRLSHM fills positions
			// 1 to 10, which matches the ten-digit padding in Open.
			_FieldMustExist.Add(new FieldInfo("QRLSHM",'C',1,10,0));
			_FieldMustExist.Add(new FieldInfo("QRZJJS",'C',11,6,0));
			_FieldMustExist.Add(new FieldInfo("QRYWLB",'C',17,2,0));
			_FieldMustExist.Add(new FieldInfo("QRWTLX",'C',19,1,0));
			_FieldMustExist.Add(new FieldInfo("QRWTXH",'C',20,8,0));
			_FieldMustExist.Add(new FieldInfo("QRZQDM",'C',28,6,0));
			_FieldMustExist.Add(new FieldInfo("QRGDDM",'C',34,10,0));
			_FieldMustExist.Add(new FieldInfo("QRXWDM",'C',44,6,0));
			_FieldMustExist.Add(new FieldInfo("QRYWSJ",'C',50,30,0));
			_FieldMustExist.Add(new FieldInfo("QRGFXZ",'C',80,2,0));
			_FieldMustExist.Add(new FieldInfo("QRWTSL",'N',82,12,0));
			_FieldMustExist.Add(new FieldInfo("QRWTZJ",'N',94,16,3));
			_FieldMustExist.Add(new FieldInfo("QRWTJG",'N',110,9,3));
			_FieldMustExist.Add(new FieldInfo("QRBZ1",'C',119,1,0));
			_FieldMustExist.Add(new FieldInfo("QRBZ2",'C',120,1,0));
			_FieldMustExist.Add(new FieldInfo("QRDFXW",'C',121,6,0));
			_FieldMustExist.Add(new FieldInfo("QRDFGD",'C',127,10,0));
			_FieldMustExist.Add(new FieldInfo("QRDFXZ",'C',137,2,0));
			_FieldMustExist.Add(new FieldInfo("QRNR1",'C',139,60,0));
			_FieldMustExist.Add(new FieldInfo("QRNR2",'C',199,120,0));
			_FieldMustExist.Add(new FieldInfo("QRRQ1",'N',319,8,0));
			_FieldMustExist.Add(new FieldInfo("QRRQ2",'N',327,8,0));
			_FieldMustExist.Add(new FieldInfo("QRWTRQ",'T',335,8,0));
			_FieldMustExist.Add(new FieldInfo("QRWTSJ",'C',343,8,0));
			_FieldMustExist.Add(new FieldInfo("QRCWDH",'C',351,3,0));
			_FieldMustExist.Add(new FieldInfo("QRQSBZ",'C',354,1,0));

		}
		#region 按字段，读取第recno条记录，取count条记录
		public override Record[] GetRecord(int recno, int count)
		{
			FJYQRREC[] recordArray = null;
			int recnum = this.RecNum;
			if(recno>recnum)
			{
				return null;
			}

			// The count is clamped to the rows left: with 10 rows, recno 9 and count 4, it gives
			// 1. A recno equal to RecNum gives an empty array.
			int _c = (recnum-recno)>count?count:(recnum-recno);
			recordArray= new FJYQRREC[_c];
			for(int idx=0;idx<_c;idx++)
			{
				recordArray[idx]=new FJYQRREC();
			}

			base.GetRecord(recno,_c,recordArray);

			return recordArray;
		}
		#endregion

        #region 取最大委托序号
        /// <summary>
        /// 分级基金登记系统取最大委托编号
        /// </summary>
        /// <param name="_fjyInstFZLSBS"></param>
        /// <returns></returns>
        public string GetMaxStreamNo(string _fjyInstFZLSBS)
		{
			int recnum = this.RecNum;

			if(recnum ==0)
				return _fjyInstFZLSBS+"-000001";

			int max = -1;
			string ret = _fjyInstFZLSBS+"-000001";
			for(int i=0;i<recnum;i++)
			{
				// Each call reads a single row. The cast holds because GetRecord above creates
				// FJYQRREC elements.
				FJYQRREC drec  =(FJYQRREC)this.GetRecord(i,1)[0];
				int iWTXH = -1;
				string strWTXH="";
				if(drec.QRWTXH.Trim() != "")
				{
					try 
					{
						strWTXH		=	drec.QRWTXH;
						// Characters 1 through 7 become the number, so "Q0000042" gives 42. A
						// short or non-numeric value becomes -1 and never beats the starting max.
						iWTXH		=	Convert.ToInt32(strWTXH.Substring(1,7));
					}
					catch(System.Exception)
					{
						iWTXH = -1; 
					}
					if(iWTXH >max)
					{
						max = iWTXH;
						ret = strWTXH;
					}
				}
			}

			return ret;
		}
		#endregion

		public override bool Open()
		{
			try
			{
				if(!base.Open())
				{
					return false;
				}
				int recnum = this.RecNum;
				if(recnum==0)
					this.LastQRLSH="0000000000";
				else
				{
					// Only the last physical row is read, so the result is that row's serial, not
					// necessarily the largest one in the file.
					string lastlsh = ConvFunc.GetString(((FJYQRREC[])this.GetRecord(recnum-1,1))[0].GetValue("QRLSHM"));
					// The round trip through int drops leading zeros and surrounding spaces before
					// re-padding, so "0000000123" becomes 123 and then "0000000123" again. A blank
					// or non-numeric value throws FormatException, and a ten-digit value above
					// 2147483647 throws OverflowException. Neither is an ISCPException, so both
					// pass the catch below unchanged.
					string tmpLSH   =Convert.ToInt32(lastlsh).ToString();
					this.LastQRLSH = tmpLSH.PadLeft(10,'0');
				}
			}
			catch(ISCPException e)
			{
				throw e;
			}
			return true;
		}

	}
}

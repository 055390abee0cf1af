/*
 * Maps a fixed-layout DBF table with QR-prefixed columns onto FJYQRREC objects. GetRecord builds
 * typed arrays that both GetMaxStreamNo and Open cast back. GetMaxStreamNo scans every row's
 * QRWTXH for the highest number. Open records the last row's QRLSHM as a ten-character,
 * zero-padded string in LastQRLSH.
 */
using System;
using System.Data;
using System.Collections;

namespace MISAREN.DBFFile 
{
	public class FJYQRDBF:DBF {
		#region 属性
		/// <summary>
		/// Set only by Open: ten zeros for an empty table, else the last row's QRLSHM reformatted
		/// to ten digits.
		/// </summary>
		public string LastQRLSH;
		#endregion
		#region 构造函数
		public FJYQRDBF(string dbfpath):base(dbfpath)
		{
			_FieldMustExist=new System.Collections.ArrayList();
			// Positions run on from one another, starting after the 10-wide QRLSHM, so QRZJJS
			// begins at 11 and QRQSBZ ends the layout at 354.
			_FieldMustExist.Add(new FieldInfo("QRLSHM",67,1,10,0));
			_FieldMustExist.Add(new FieldInfo("QRZJJS",67,11,6,0));
			_FieldMustExist.Add(new FieldInfo("QRYWLB",67,17,2,0));
			_FieldMustExist.Add(new FieldInfo("QRWTLX",67,19,1,0));
			_FieldMustExist.Add(new FieldInfo("QRWTXH",67,20,8,0));
			_FieldMustExist.Add(new FieldInfo("QRZQDM",67,28,6,0));
			_FieldMustExist.Add(new FieldInfo("QRGDDM",67,34,10,0));
			_FieldMustExist.Add(new FieldInfo("QRXWDM",67,44,6,0));
			_FieldMustExist.Add(new FieldInfo("QRYWSJ",67,50,30,0));
			_FieldMustExist.Add(new FieldInfo("QRGFXZ",67,80,2,0));
			_FieldMustExist.Add(new FieldInfo("QRWTSL",78,82,12,0));
			_FieldMustExist.Add(new FieldInfo("QRWTZJ",78,94,16,3));
			_FieldMustExist.Add(new FieldInfo("QRWTJG",78,110,9,3));
			_FieldMustExist.Add(new FieldInfo("QRBZ1",67,119,1,0));
			_FieldMustExist.Add(new FieldInfo("QRBZ2",67,120,1,0));
			_FieldMustExist.Add(new FieldInfo("QRDFXW",67,121,6,0));
			_FieldMustExist.Add(new FieldInfo("QRDFGD",67,127,10,0));
			_FieldMustExist.Add(new FieldInfo("QRDFXZ",67,137,2,0));
			_FieldMustExist.Add(new FieldInfo("QRNR1",67,139,60,0));
			_FieldMustExist.Add(new FieldInfo("QRNR2",67,199,120,0));
			_FieldMustExist.Add(new FieldInfo("QRRQ1",78,319,8,0));
			_FieldMustExist.Add(new FieldInfo("QRRQ2",78,327,8,0));
			_FieldMustExist.Add(new FieldInfo("QRWTRQ",68,335,8,0));
			_FieldMustExist.Add(new FieldInfo("QRWTSJ",67,343,8,0));
			_FieldMustExist.Add(new FieldInfo("QRCWDH",67,351,3,0));
			_FieldMustExist.Add(new FieldInfo("QRQSBZ",67,354,1,0));
		}
		#endregion

		#region DBF 公用方法

		/// <summary>
		/// 获取指定位置和大小的记录
		/// </summary>
		/// <param name="recno">指定的位置</param>
		/// <param name="count">记录大小</param>
		/// <returns>获取的记录</returns>
		public override Record[] GetRecord(int recno,int count)
		{
			int recordCount=RecNum;
			if(recno>recordCount)
			{
				return null;
			}

			// At most count rows; none when recno equals RecNum, and null when it is larger.
			int len=recordCount-recno>count?count:recordCount-recno;
			FJYQRREC[] record=new FJYQRREC[len];
			for(int i=0;i<len;i++)
			{
				record[i]=new FJYQRREC();
			}

			GetRecord(recno,len,record);

			return record;
		}

		/// <summary>
		/// 得到指定文件中的最大委托序号
		/// </summary>
		/// <param name="_fjyInstFZLSBS">非交易业务系统分支流水标识</param>
		/// <returns>得到的最大委托序号</returns>
		public string GetMaxStreamNo(string _fjyInstFZLSBS)
		{
			int recordCount=RecNum;

			if(recordCount==0)
			{
				// Default for an empty table; a non-empty table returns a stored QRWTXH value as
				// it is.
				return _fjyInstFZLSBS+"-000001";
			}

			int streamNo=-1;
			string wentuoxuhao=_fjyInstFZLSBS+"-000001";

			for(int j=0;j<recordCount;j++)
			{
				FJYQRREC[] r=(FJYQRREC[])GetRecord(j,1);

				int tmpStreamNo=-1;
				string _wtxh="";

				if(r[0].QRWTXH.Trim()!="")
				{
					try
					{
						_wtxh=r[0].QRWTXH;
						// Characters 1 to 7 are parsed. A short or non-numeric value scores -1 and
						// never replaces the default prefix-000001 result.
						tmpStreamNo=Convert.ToInt32(_wtxh.Substring(1,7)); //从0开始 1 2 3 4 5 6 7
					}
					catch(Exception)
					{
						tmpStreamNo=-1;
					}
						
					if(tmpStreamNo>streamNo)
					{
						streamNo=tmpStreamNo;
						wentuoxuhao=_wtxh;
					}
				}
			}
			return wentuoxuhao;
		}

		/// <summary>
		/// 获得文件的流水号
		/// </summary>
		/// <returns></returns>
		public override bool Open()
		{
			try
			{
				if(!base.Open())
					return false;
			
				int lastRecNo=RecNum;
				if(0==lastRecNo)
				{
					LastQRLSH="0000000000";
					return true;
				}

				// Only the last row is read, so earlier rows have no effect on LastQRLSH.
				FJYQRREC[] r=(FJYQRREC[])GetRecord(lastRecNo-1,1);
				// The int round trip drops leading zeros before PadLeft restores the width:
				// 0000000123 becomes 123 and then 0000000123 again. Convert.ToInt32 throws on
				// non-numeric text or on a value above int range, and that exception leaves Open.
				string lastQRLSH=Convert.ToInt32(ConvFunc.GetString(r[0].GetValue("QRLSHM"))).ToString();
				LastQRLSH=lastQRLSH.PadLeft(10,'0');

			}
			catch(DBFException e)
			{
				throw e;
			}
			return true;
		}

		#endregion

	}
}

/*
 * Maps a fixed-layout DBF table with BS-prefixed columns onto FJYBSREC objects. GetRecord builds
 * typed record arrays, and GetMaxStreamNo reads every row through it to find the BSWTXH value with
 * the highest number. The processing flag lives in BSCLBZ, which SetCLBZ and GetCLBZ reach by
 * zero-based record index. Open uses GetCLBZ to tally OK and bad rows from the start of the table.
 */
using System;
using System.Collections;
using MISAREN.Log;

namespace MISAREN.DBFFile 
{
	public class FJYBSDBF:WTDBF {
		#region 常量
		/// <summary>
		/// Held as bytes, the same type SetCLBZ takes and GetCLBZ returns.
		/// </summary>
		public static readonly byte DEL = Convert.ToByte('K'); 
		public static readonly byte LSERR = Convert.ToByte('C'); //流水错
		#endregion
		#region 构造函数
		public FJYBSDBF(string dbfpath):base(dbfpath)
		{
			// Each row's third argument equals the previous row's third plus its fourth: BSZJJS
			// sits at 1 with width 6, so BSYWLB sits at 7, and the layout ends with BSBYZD at 342.
			_FieldMustExist=new System.Collections.ArrayList();
			_FieldMustExist.Add(new FieldInfo("BSZJJS",ConvFunc.CHAR,1,6,0));
			_FieldMustExist.Add(new FieldInfo("BSYWLB",ConvFunc.CHAR,7,2,0));
			_FieldMustExist.Add(new FieldInfo("BSWTLX",ConvFunc.CHAR,9,1,0));
			_FieldMustExist.Add(new FieldInfo("BSWTXH",ConvFunc.CHAR,10,8,0));
			_FieldMustExist.Add(new FieldInfo("BSZQDM",ConvFunc.CHAR,18,6,0));
			_FieldMustExist.Add(new FieldInfo("BSGDDM",ConvFunc.CHAR,24,10,0));
			_FieldMustExist.Add(new FieldInfo("BSXWDM",ConvFunc.CHAR,34,6,0));
			_FieldMustExist.Add(new FieldInfo("BSYWSJ",ConvFunc.CHAR,40,30,0));
			_FieldMustExist.Add(new FieldInfo("BSGFXZ",ConvFunc.CHAR,70,2,0));
			_FieldMustExist.Add(new FieldInfo("BSWTSL",ConvFunc.NUMBER,72,12,0));
			_FieldMustExist.Add(new FieldInfo("BSWTZJ",ConvFunc.NUMBER,84,16,3));
			_FieldMustExist.Add(new FieldInfo("BSWTJG",ConvFunc.NUMBER,100,9,3));
			_FieldMustExist.Add(new FieldInfo("BSBZ1",ConvFunc.CHAR,109,1,0));
			_FieldMustExist.Add(new FieldInfo("BSBZ2",ConvFunc.CHAR,110,1,0));
			_FieldMustExist.Add(new FieldInfo("BSDFXW",ConvFunc.CHAR,111,6,0));
			_FieldMustExist.Add(new FieldInfo("BSDFGD",ConvFunc.CHAR,117,10,0));
			_FieldMustExist.Add(new FieldInfo("BSDFXZ",ConvFunc.CHAR,127,2,0));
			_FieldMustExist.Add(new FieldInfo("BSNR1",ConvFunc.CHAR,129,60,0));
			_FieldMustExist.Add(new FieldInfo("BSNR2",ConvFunc.CHAR,189,120,0));
			_FieldMustExist.Add(new FieldInfo("BSRQ1",ConvFunc.NUMBER,309,8,0));
			_FieldMustExist.Add(new FieldInfo("BSRQ2",ConvFunc.NUMBER,317,8,0));
			_FieldMustExist.Add(new FieldInfo("BSWTRQ",ConvFunc.DATE,325,8,0));
			_FieldMustExist.Add(new FieldInfo("BSWTSJ",ConvFunc.CHAR,333,8,0));
			_FieldMustExist.Add(new FieldInfo("BSCLBZ",ConvFunc.CHAR,341,1,0));
			_FieldMustExist.Add(new FieldInfo("BSBYZD",ConvFunc.CHAR,342,1,0));
		}
		#endregion

		#region DBF 公用方法

		/// <summary>
		/// 得到指定文件中的最大委托序号
		/// </summary>
		/// <param name="_fjyInstFZLSBS">非交易业务系统分支流水标识</param>
		/// <returns>得到的最大委托序号</returns>
		public string GetMaxStreamNo(string _fjyInstFZLSBS)
		{
			int recordCount=RecNum;

			// An empty table yields the prefix plus -000001. Otherwise the result is a stored
			// BSWTXH value returned untrimmed, not one built from the prefix.
			if(recordCount==0)
				return _fjyInstFZLSBS+"-000001";

			int streamNo=-1;
			string wentuoxuhao=_fjyInstFZLSBS+"-000001";

			for(int j=0;j<recordCount;j++)
			{
				FJYBSREC[] r=(FJYBSREC[])GetRecord(j,1);

				int tmpStreamNo=-1;
				string _wtxh="";

				if(r[0].BSWTXH.Trim()!="")
				{
					try
					{
						_wtxh=r[0].BSWTXH;
						// Characters 1 to 7 are the number, so A0000123 scores 123. A value
						// shorter than eight characters or with non-digits there throws and scores
						// -1, which never beats the starting -1.
						tmpStreamNo=Convert.ToInt32(_wtxh.Substring(1,7)); //从0开始 1 2 3 4 5 6 7
					}
					catch(Exception)
					{
						tmpStreamNo=-1;
					}
						
					// Strictly greater, so of two rows with the same number the earlier one is
					// kept.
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
		/// 获取指定位置和大小的记录
		/// </summary>
		/// <param name="recno">指定的位置</param>
		/// <param name="count">记录大小</param>
		/// <returns>获取的记录</returns>
		public override Record[] GetRecord(int recno,int count)
		{
			FJYBSREC[] record=null;

			int recordCount=RecNum;
			if(recno>recordCount)
				return null;

			// Clamps to the rows left: with 10 records, recno 8 and count 5 give 2. A recno equal
			// to RecNum gives an empty array, and a larger one returns null.
			int len=recordCount-recno>count?count:recordCount-recno;
			record=new FJYBSREC[len];
			for(int i=0;i<len;i++)
			{
				// Creating FJYBSREC instances here makes the array FJYBSREC[] at runtime, which
				// the cast in GetMaxStreamNo relies on.
				record[i]=new FJYBSREC();
			}
			
			GetRecord(recno,len,record);

			return record;
		}
		#endregion

		#region 子类实现
		public override void SetCLBZ(int recno, byte clbz)
		{
			if(!base.SetCLBZ(recno,"BSCLBZ",clbz))
			{
				// Reports the record counting from 1, so a failure on recno 0 names record 1.
				throw new Exception(string.Format("把数据库{0}第{1}条记录的字段{2}的值设置为{3}失败.",
					_DBFPath,recno+1,"BSCLBZ",clbz));
			}
		}
		/// <summary>
		/// 获得指定位置的记录的处理标志
		/// </summary>
		/// <param name="recno">记录的定位号(从零开始)</param>
		/// <returns>记录的处理标志</returns>
		public override byte GetCLBZ(int recno)
		{
			byte clbz=NULLCLBZ;
			if(GetCLBZ(recno,"BSCLBZ",ref clbz))
				return clbz;
			else
				return NULLCLBZ;
		}

		public override bool Open()
		{
			if(!base.Open())
				return false;

			int nCount=RecNum;

			for(int i=0;i<nCount;i++)
			{
				byte flag=GetCLBZ(i);
				// Counting stops at the first NOTSEND row, whatever later rows hold. Any flag
				// other than OK, including NULLCLBZ from a failed read, adds to BadRecNum, and
				// this method only adds to the counters.
				if(flag==NOTSEND)
					break;

				if(flag==OK)
				{
					OKRecNum++;
				}
				else
				{
					BadRecNum++;
				}
			}

			return true;
		}
		#endregion
	
	}
}

/*
 * Maps a fixed-layout table with KW-prefixed columns onto SJSKWREC objects. Its first 29 columns
 * sit at the same positions as those of SJSKBDBF, followed by KWWTRQ, KWWTXH, the KWCLBZ flag and
 * KWBYBZ. SetCLBZ and GetCLBZ reach KWCLBZ by zero-based record index, and Open uses GetCLBZ to
 * count OK and bad rows from the start. GetMaxStreamNo reads each row through GetRecord to find
 * the KWWTXH value with the highest number.
 */
using System;
using System.Collections;
using MISAREN.Log;

namespace MISAREN.DBFFile 
{
	public class SJSKWDBF:WTDBF {
		#region 常量
		/// <summary>
		/// 当前客户代号错误
		/// </summary>
		public static readonly byte KHDHERR = Convert.ToByte('A'); //客户代号错误

		public static readonly byte LSERR = Convert.ToByte('C'); //流水错
		#endregion
		#region 构造函数
		public SJSKWDBF(string dbfpath):base(dbfpath)
		{
			// Positions chain as start plus width. After KWBZNR (at 532, 60 wide) comes KWWTRQ at
			// 592, and the one-character flag KWCLBZ sits at 608.
			_FieldMustExist=new System.Collections.ArrayList();
			_FieldMustExist.Add(new FieldInfo("KWKHDH",ConvFunc.CHAR,1,6,0));
			_FieldMustExist.Add(new FieldInfo("KWGDDM",ConvFunc.CHAR,7,10,0));
			_FieldMustExist.Add(new FieldInfo("KWYWDH",ConvFunc.CHAR,17,2,0));
			_FieldMustExist.Add(new FieldInfo("KWGDXM",ConvFunc.CHAR,19,120,0));
			_FieldMustExist.Add(new FieldInfo("KWSFZH",ConvFunc.CHAR,139,40,0));
			_FieldMustExist.Add(new FieldInfo("KWSFJZ",ConvFunc.CHAR,179,8,0));
			_FieldMustExist.Add(new FieldInfo("KWZJLB",ConvFunc.CHAR,187,1,0));
			_FieldMustExist.Add(new FieldInfo("KWZZDM",ConvFunc.CHAR,188,16,0));
			_FieldMustExist.Add(new FieldInfo("KWZZJZ",ConvFunc.CHAR,204,8,0));
			_FieldMustExist.Add(new FieldInfo("KWZHLB",ConvFunc.CHAR,212,2,0));
			_FieldMustExist.Add(new FieldInfo("KWGDLB",ConvFunc.CHAR,214,1,0));
			_FieldMustExist.Add(new FieldInfo("KWGDXB",ConvFunc.CHAR,215,1,0));
			_FieldMustExist.Add(new FieldInfo("KWCSRQ",ConvFunc.CHAR,216,8,0));
			_FieldMustExist.Add(new FieldInfo("KWXLDM",ConvFunc.CHAR,224,2,0));
			_FieldMustExist.Add(new FieldInfo("KWZYXZ",ConvFunc.CHAR,226,2,0));
			_FieldMustExist.Add(new FieldInfo("KWGYSX",ConvFunc.CHAR,228,1,0));
			_FieldMustExist.Add(new FieldInfo("KWSSSX",ConvFunc.CHAR,229,1,0));
			_FieldMustExist.Add(new FieldInfo("KWZBSX",ConvFunc.CHAR,230,1,0));
			_FieldMustExist.Add(new FieldInfo("KWJGLB",ConvFunc.CHAR,231,2,0));
			_FieldMustExist.Add(new FieldInfo("KWDBXM",ConvFunc.CHAR,233,40,0));
			_FieldMustExist.Add(new FieldInfo("KWDBSF",ConvFunc.CHAR,273,40,0));
			_FieldMustExist.Add(new FieldInfo("KWTXDZ",ConvFunc.CHAR,313,108,0));
			_FieldMustExist.Add(new FieldInfo("KWYZBM",ConvFunc.CHAR,421,8,0));
			_FieldMustExist.Add(new FieldInfo("KWGJDM",ConvFunc.CHAR,429,3,0));
			_FieldMustExist.Add(new FieldInfo("KWYDDH",ConvFunc.CHAR,432,20,0));
			_FieldMustExist.Add(new FieldInfo("KWDHHM",ConvFunc.CHAR,452,20,0));
			_FieldMustExist.Add(new FieldInfo("KWCZHM",ConvFunc.CHAR,472,20,0));
			_FieldMustExist.Add(new FieldInfo("KWDZYX",ConvFunc.CHAR,492,40,0));
			_FieldMustExist.Add(new FieldInfo("KWBZNR",ConvFunc.CHAR,532,60,0));
			_FieldMustExist.Add(new FieldInfo("KWWTRQ",ConvFunc.DATE,592,8,0));
			_FieldMustExist.Add(new FieldInfo("KWWTXH",ConvFunc.CHAR,600,8,0));
			_FieldMustExist.Add(new FieldInfo("KWCLBZ",ConvFunc.CHAR,608,1,0));
			_FieldMustExist.Add(new FieldInfo("KWBYBZ",ConvFunc.CHAR,609,1,0));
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
				return null;

			// At most count rows; none when recno equals RecNum, and null when it is larger.
			int len=recordCount-recno>count?count:recordCount-recno;
			SJSKWREC[] record=new SJSKWREC[len];
			for(int i=0;i<len;i++)
			{
				// Creating SJSKWREC instances makes the array SJSKWREC[] at runtime, so
				// GetMaxStreamNo can cast the result.
				record[i]=new SJSKWREC();
			}
			
			GetRecord(recno,len,record);

			return record;
		}
		#endregion

		#region 子类实现

		public override void SetCLBZ(int recno, byte clbz)
		{
			if(!base.SetCLBZ(recno,"KWCLBZ",clbz))
			{
				// The message counts records from 1, so a failure on recno 0 reports record 1.
				throw new Exception(string.Format("把数据库{0}第{1}条记录的字段{2}的值设置为{3}失败.",
					_DBFPath,recno+1,"KWCLBZ",clbz));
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
			// A failed read returns NULLCLBZ instead of throwing, so the caller sees the same byte
			// as a stored NULLCLBZ flag.
			if(GetCLBZ(recno,"KWCLBZ",ref clbz))
				return clbz;
			else
				return NULLCLBZ;
		}

		public override bool Open()
		{
			if(!base.Open())
				return false;

			int nCount=RecNum;

			// Stops at the first NOTSEND row, so later rows are not counted whatever their flag.
			// Every flag other than OK, NULLCLBZ from a failed read included, adds to BadRecNum,
			// and this method never resets either counter.
			for(int i=0;i<nCount;i++)
			{
				byte flag=GetCLBZ(i);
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
		/// <summary>
		/// 得到指定文件中的最大委托序号
		/// </summary>
		/// <param name="_sskhInstFZLSBS">非交易业务系统分支流水标识</param>
		/// <returns>得到的最大委托序号</returns>
		public string GetMaxStreamNo(string _sskhInstFZLSBS)
		{
			int recordCount=RecNum;

			// An empty table gives the prefix plus -000001. Otherwise a stored KWWTXH value is
			// returned untrimmed.
			if(recordCount==0)
				return _sskhInstFZLSBS+"-000001";

			int streamNo=-1;
			string wentuoxuhao=_sskhInstFZLSBS+"-000001";

			for(int j=0;j<recordCount;j++)
			{
				SJSKWREC[] r=(SJSKWREC[])GetRecord(j,1);

				int tmpStreamNo=-1;
				string _wtxh="";

				if(r[0].KWWTXH.Trim()!="")
				{
					try
					{
						_wtxh=r[0].KWWTXH;
						// Characters 1 to 7 are parsed, so X0000042 scores 42. Shorter or
						// non-numeric values throw, score -1 and never beat the starting -1.
						tmpStreamNo=Convert.ToInt32(_wtxh.Substring(1,7)); //从0开始 1 2 3 4 5 6 7
					}
					catch(Exception)
					{
						tmpStreamNo=-1;
					}
						
					// Strictly greater, so ties keep the earlier row.
					if(tmpStreamNo>streamNo)
					{
						streamNo=tmpStreamNo;
						wentuoxuhao=_wtxh;
					}
				}
                
			}
			return wentuoxuhao;
		}
		#endregion

	}
}

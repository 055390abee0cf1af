/*
 * Maps a fixed-layout account table with KB-prefixed columns onto SJSKBREC objects. The
 * constructor lists its 35 required columns with their positions. GetRecord wraps a range of rows
 * into a typed SJSKBREC array. GetMaxStreamNo reads each row through GetRecord to find the KBWTXH
 * value with the highest number. The class derives from DBF rather than WTDBF and declares no
 * processing-flag column, so it has no flag methods or Open override.
 */
using System;
using System.Collections;
using MISAREN.Log;

namespace MISAREN.DBFFile 
{
	#region SJSKBDBF
	/// <summary>
	/// 上交上市开户表的类
	/// </summary>
	public class SJSKBDBF:DBF
	{
		/// <summary>
		/// 流水号
		/// </summary>
		public int LastKBId=-1;

		public SJSKBDBF(string dbfpath):base(dbfpath)
		{
			// Each third argument is the previous one plus the previous width: KBGDXM sits at 19
			// and is 120 wide, so KBSFZH sits at 139, and the last column, KBBYBZ, is at 620.
			_FieldMustExist=new System.Collections.ArrayList();
			_FieldMustExist.Add(new FieldInfo("KBKHDH",ConvFunc.CHAR,1,6,0));
			_FieldMustExist.Add(new FieldInfo("KBGDDM",ConvFunc.CHAR,7,10,0));
			_FieldMustExist.Add(new FieldInfo("KBYWDH",ConvFunc.CHAR,17,2,0));
			_FieldMustExist.Add(new FieldInfo("KBGDXM",ConvFunc.CHAR,19,120,0));
			_FieldMustExist.Add(new FieldInfo("KBSFZH",ConvFunc.CHAR,139,40,0));
			_FieldMustExist.Add(new FieldInfo("KBSFJZ",ConvFunc.CHAR,179,8,0));
			_FieldMustExist.Add(new FieldInfo("KBZJLB",ConvFunc.CHAR,187,1,0));
			_FieldMustExist.Add(new FieldInfo("KBZZDM",ConvFunc.CHAR,188,16,0));
			_FieldMustExist.Add(new FieldInfo("KBZZJZ",ConvFunc.CHAR,204,8,0));
			_FieldMustExist.Add(new FieldInfo("KBZHLB",ConvFunc.CHAR,212,2,0));
			_FieldMustExist.Add(new FieldInfo("KBGDLB",ConvFunc.CHAR,214,1,0));
			_FieldMustExist.Add(new FieldInfo("KBGDXB",ConvFunc.CHAR,215,1,0));
			_FieldMustExist.Add(new FieldInfo("KBCSRQ",ConvFunc.CHAR,216,8,0));
			_FieldMustExist.Add(new FieldInfo("KBXLDM",ConvFunc.CHAR,224,2,0));
			_FieldMustExist.Add(new FieldInfo("KBZYXZ",ConvFunc.CHAR,226,2,0));
			_FieldMustExist.Add(new FieldInfo("KBGYSX",ConvFunc.CHAR,228,1,0));
			_FieldMustExist.Add(new FieldInfo("KBSSSX",ConvFunc.CHAR,229,1,0));
			_FieldMustExist.Add(new FieldInfo("KBZBSX",ConvFunc.CHAR,230,1,0));
			_FieldMustExist.Add(new FieldInfo("KBJGLB",ConvFunc.CHAR,231,2,0));
			_FieldMustExist.Add(new FieldInfo("KBDBXM",ConvFunc.CHAR,233,40,0));
			_FieldMustExist.Add(new FieldInfo("KBDBSF",ConvFunc.CHAR,273,40,0));
			_FieldMustExist.Add(new FieldInfo("KBTXDZ",ConvFunc.CHAR,313,108,0));
			_FieldMustExist.Add(new FieldInfo("KBYZBM",ConvFunc.CHAR,421,8,0));
			_FieldMustExist.Add(new FieldInfo("KBGJDM",ConvFunc.CHAR,429,3,0));
			_FieldMustExist.Add(new FieldInfo("KBYDDH",ConvFunc.CHAR,432,20,0));
			_FieldMustExist.Add(new FieldInfo("KBDHHM",ConvFunc.CHAR,452,20,0));
			_FieldMustExist.Add(new FieldInfo("KBCZHM",ConvFunc.CHAR,472,20,0));
			_FieldMustExist.Add(new FieldInfo("KBDZYX",ConvFunc.CHAR,492,40,0));
			_FieldMustExist.Add(new FieldInfo("KBBZNR",ConvFunc.CHAR,532,60,0));
			_FieldMustExist.Add(new FieldInfo("KBPZSM",ConvFunc.CHAR,592,1,0));
			_FieldMustExist.Add(new FieldInfo("KBZYDH",ConvFunc.CHAR,593,3,0));
			_FieldMustExist.Add(new FieldInfo("KBYWRQ",ConvFunc.DATE,596,8,0));
			_FieldMustExist.Add(new FieldInfo("KBHBRQ",ConvFunc.DATE,604,8,0));
			_FieldMustExist.Add(new FieldInfo("KBWTXH",ConvFunc.CHAR,612,8,0));
			_FieldMustExist.Add(new FieldInfo("KBBYBZ",ConvFunc.CHAR,620,1,0));
		}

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

			// With RecNum 3, recno 1 and count 10 give 2 rows. A recno equal to RecNum gives an
			// empty array, and a larger one returns null.
			int len=recordCount-recno>count?count:recordCount-recno;
			SJSKBREC[] record=new SJSKBREC[len];
			for(int i=0;i<len;i++)
			{
				// Creating SJSKBREC instances makes the array SJSKBREC[] at runtime, which the
				// cast in GetMaxStreamNo relies on.
				record[i]=new SJSKBREC();
			}

			GetRecord(recno,len,record);

			return record;
		}


		/// <summary>
		/// 得到指定文件中的最大委托序号
		/// </summary>
		/// <param name="_sskhInstFZLSBS">非交易业务系统分支流水标识</param>
		/// <returns>得到的最大委托序号</returns>
		public string GetMaxStreamNo(string _sskhInstFZLSBS)
		{
			int recordCount=RecNum;

			// An empty table returns the prefix with -000001. A non-empty one returns a stored
			// KBWTXH value untrimmed, or this same default if no row parses.
			if(recordCount==0)
				return _sskhInstFZLSBS+"-000001";

			int streamNo=-1;
			string wentuoxuhao=_sskhInstFZLSBS+"-000001";

			for(int j=0;j<recordCount;j++)
			{
				SJSKBREC[] r=(SJSKBREC[])GetRecord(j,1);
				
				int tmpStreamNo=-1;
				string _wtxh="";

				if(r[0].KBWTXH.Trim()!="")
				{
					try
					{
						_wtxh=r[0].KBWTXH;
						// Characters 1 to 7 form the number. A value shorter than eight characters
						// or with non-digits throws, scores -1 and so never wins.
						tmpStreamNo=Convert.ToInt32(_wtxh.Substring(1,7)); //从0开始 1 2 3 4 5 6 7
					}
					catch(Exception)
					{
						tmpStreamNo=-1;
					}
						
					// Strictly greater, so the earliest of equal numbers is kept.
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
	#endregion
}

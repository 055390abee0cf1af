/*
 * Describes a fixed-layout DBF table of 35 fields whose rows are read as SJSKBREC objects, with no
 * status-flag column. GetRecord returns a clamped slice of rows. GetMaxStreamNo calls it once per
 * row to find the KBWTXH with the highest sequence number.
 */
using System;
using System.Collections;
namespace MISAREN.DCOM.DBFile
{
    /// <summary>
    /// SJSKBDBF 的摘要说明。
    /// </summary>
	public class SJSKBDBF:DBF
	{
		/// <summary>
		/// The field starts at -1, and nothing in this class changes it.
		/// </summary>
		public int LastKBId = -1;
				
		public SJSKBDBF(string dbfpath):base(dbfpath)
		{
			_FieldMustExist = new ArrayList();

			// The fields lie end to end from position 1, each start being the previous start plus
			// the previous width, up to KBBYBZ at 620. The names and their order match the list in
			// the SJSKBREC constructor.
			_FieldMustExist.Add(new FieldInfo("KBKHDH",'C',1,6,0));
			_FieldMustExist.Add(new FieldInfo("KBGDDM",'C',7,10,0));
			_FieldMustExist.Add(new FieldInfo("KBYWDH",'C',17,2,0));
			_FieldMustExist.Add(new FieldInfo("KBGDXM",'C',19,120,0));
			_FieldMustExist.Add(new FieldInfo("KBSFZH",'C',139,40,0));
			_FieldMustExist.Add(new FieldInfo("KBSFJZ",'C',179,8,0));
			_FieldMustExist.Add(new FieldInfo("KBZJLB",'C',187,1,0));
			_FieldMustExist.Add(new FieldInfo("KBZZDM",'C',188,16,0));
			_FieldMustExist.Add(new FieldInfo("KBZZJZ",'C',204,8,0));
			_FieldMustExist.Add(new FieldInfo("KBZHLB",'C',212,2,0));
			_FieldMustExist.Add(new FieldInfo("KBGDLB",'C',214,1,0));
			_FieldMustExist.Add(new FieldInfo("KBGDXB",'C',215,1,0));
			_FieldMustExist.Add(new FieldInfo("KBCSRQ",'C',216,8,0));
			_FieldMustExist.Add(new FieldInfo("KBXLDM",'C',224,2,0));
			_FieldMustExist.Add(new FieldInfo("KBZYXZ",'C',226,2,0));
			_FieldMustExist.Add(new FieldInfo("KBGYSX",'C',228,1,0));
			_FieldMustExist.Add(new FieldInfo("KBSSSX",'C',229,1,0));
			_FieldMustExist.Add(new FieldInfo("KBZBSX",'C',230,1,0));
			_FieldMustExist.Add(new FieldInfo("KBJGLB",'C',231,2,0));
			_FieldMustExist.Add(new FieldInfo("KBDBXM",'C',233,40,0));
			_FieldMustExist.Add(new FieldInfo("KBDBSF",'C',273,40,0));
			_FieldMustExist.Add(new FieldInfo("KBTXDZ",'C',313,108,0));
			_FieldMustExist.Add(new FieldInfo("KBYZBM",'C',421,8,0));
			_FieldMustExist.Add(new FieldInfo("KBGJDM",'C',429,3,0));
			_FieldMustExist.Add(new FieldInfo("KBYDDH",'C',432,20,0));
			_FieldMustExist.Add(new FieldInfo("KBDHHM",'C',452,20,0));
			_FieldMustExist.Add(new FieldInfo("KBCZHM",'C',472,20,0));
			_FieldMustExist.Add(new FieldInfo("KBDZYX",'C',492,40,0));
			_FieldMustExist.Add(new FieldInfo("KBBZNR",'C',532,60,0));
			_FieldMustExist.Add(new FieldInfo("KBPZSM",'C',592,1,0));
			_FieldMustExist.Add(new FieldInfo("KBZYDH",'C',593,3,0));
			_FieldMustExist.Add(new FieldInfo("KBYWRQ",'T',596,8,0));
			_FieldMustExist.Add(new FieldInfo("KBHBRQ",'T',604,8,0));
			_FieldMustExist.Add(new FieldInfo("KBWTXH",'C',612,8,0));
			_FieldMustExist.Add(new FieldInfo("KBBYBZ",'C',620,1,0));
		}
	#region 按字段，读取第recno条记录，取count条记录
		public override Record[] GetRecord(int recno, int count)
		{
			SJSKBREC[] recordArray = null;
			int recnum = this.RecNum;
			if(recno>recnum)
			{
				return null;
			}

			// The count is clamped to the rows left: with 5 rows, recno 3 and count 10, it gives
			// 2. A recno equal to RecNum yields an empty array, and only a recno past the end
			// yields null.
			int _c = (recnum-recno)>count?count:(recnum-recno);
			recordArray= new SJSKBREC[_c];
			for(int idx=0;idx<_c;idx++)
			{
				recordArray[idx]=new SJSKBREC();
			}

			// The base call receives SJSKBREC objects that are already built, which is what lets
			// GetMaxStreamNo cast the elements back to SJSKBREC.
			base.GetRecord(recno,_c,recordArray);

			return recordArray;
		}
		#endregion

		#region 取最大委托序号
        /// <summary>
        /// 开户取最大委托编号
        /// </summary>
        /// <param name="_sskhInstFZLSBS"></param>
        /// <returns></returns>
        public string GetMaxStreamNo(string _sskhInstFZLSBS)
		{
			// The method reads every row one at a time and ranks rows by characters 1 through 7 of
			// KBWTXH, so "X0000042" counts as 42. It returns the full original string of the
			// highest row, and the first row wins a tie.
			int recnum = this.RecNum;

			if(recnum ==0)
				return _sskhInstFZLSBS+"-000001";

			int max = -1;
			string ret = _sskhInstFZLSBS+"-000001";
			for(int i=0;i<recnum;i++)
			{
				SJSKBREC drec  =(SJSKBREC)this.GetRecord(i,1)[0];
				int iWTXH = -1;
				string strWTXH="";
				if(drec.KBWTXH.Trim() != "")
				{
					try 
					{
						strWTXH		=	drec.KBWTXH;
						// A value shorter than eight characters or holding non-digits throws here
						// and becomes -1. With max starting at -1, such a row is skipped.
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

			// If no row parsed, this is still the prefix plus "-000001", the same result as for an
			// empty table.
			return ret;
		}
		#endregion
    }
}

/*
 * Describes a fixed-layout DBF table of the WTDBF kind whose rows are read as SJSKWREC objects.
 * Each row's status lives in the one-character KWCLBZ field. Open tallies the status flags from
 * the first row until it meets NOTSEND. GetCLBZ and SetCLBZ go through the base class's
 * named-field helpers on KWCLBZ. GetMaxStreamNo ranks rows by the sequence number inside KWWTXH.
 */
using System;
using System.Collections;

namespace MISAREN.DCOM.DBFile
{
    /// <summary>
    /// SJSKWDBF 的摘要说明。
    /// </summary>
	public class SJSKWDBF:WTDBF
    {
        /// <summary>
        /// These flag bytes are the ASCII codes of their letters, so KHDHERR is 65 and LSERR is 67,
        /// matching a raw byte from a one-character field.
        /// </summary>
        public static readonly byte KHDHERR = Convert.ToByte('A');
		public static readonly byte LSERR = Convert.ToByte('C');

		public SJSKWDBF(string dbfpath):base(dbfpath)
		{
			_FieldMustExist = new ArrayList();

			// The first 29 fields have the same starts and widths as those in SJSKBDBF. After
			// them, this layout places KWWTRQ at 592, KWWTXH at 600, the status KWCLBZ at 608 and
			// KWBYBZ at 609. Each start equals the previous start plus the previous width.
			_FieldMustExist.Add(new FieldInfo("KWKHDH",'C',1,6,0));
			_FieldMustExist.Add(new FieldInfo("KWGDDM",'C',7,10,0));
			_FieldMustExist.Add(new FieldInfo("KWYWDH",'C',17,2,0));
			_FieldMustExist.Add(new FieldInfo("KWGDXM",'C',19,120,0));
			_FieldMustExist.Add(new FieldInfo("KWSFZH",'C',139,40,0));
			_FieldMustExist.Add(new FieldInfo("KWSFJZ",'C',179,8,0));
			_FieldMustExist.Add(new FieldInfo("KWZJLB",'C',187,1,0));
			_FieldMustExist.Add(new FieldInfo("KWZZDM",'C',188,16,0));
			_FieldMustExist.Add(new FieldInfo("KWZZJZ",'C',204,8,0));
			_FieldMustExist.Add(new FieldInfo("KWZHLB",'C',212,2,0));
			_FieldMustExist.Add(new FieldInfo("KWGDLB",'C',214,1,0)); 
			_FieldMustExist.Add(new FieldInfo("KWGDXB",'C',215,1,0));
			_FieldMustExist.Add(new FieldInfo("KWCSRQ",'C',216,8,0));
			_FieldMustExist.Add(new FieldInfo("KWXLDM",'C',224,2,0));
			_FieldMustExist.Add(new FieldInfo("KWZYXZ",'C',226,2,0));
			_FieldMustExist.Add(new FieldInfo("KWGYSX",'C',228,1,0));
			_FieldMustExist.Add(new FieldInfo("KWSSSX",'C',229,1,0));
			_FieldMustExist.Add(new FieldInfo("KWZBSX",'C',230,1,0));
			_FieldMustExist.Add(new FieldInfo("KWJGLB",'C',231,2,0));
			_FieldMustExist.Add(new FieldInfo("KWDBXM",'C',233,40,0));
			_FieldMustExist.Add(new FieldInfo("KWDBSF",'C',273,40,0));
			_FieldMustExist.Add(new FieldInfo("KWTXDZ",'C',313,108,0));
			_FieldMustExist.Add(new FieldInfo("KWYZBM",'C',421,8,0));
			_FieldMustExist.Add(new FieldInfo("KWGJDM",'C',429,3,0));
			_FieldMustExist.Add(new FieldInfo("KWYDDH",'C',432,20,0));
			_FieldMustExist.Add(new FieldInfo("KWDHHM",'C',452,20,0));
			_FieldMustExist.Add(new FieldInfo("KWCZHM",'C',472,20,0));
			_FieldMustExist.Add(new FieldInfo("KWDZYX",'C',492,40,0));
			_FieldMustExist.Add(new FieldInfo("KWBZNR",'C',532,60,0));
			_FieldMustExist.Add(new FieldInfo("KWWTRQ",'T',592,8,0));
			_FieldMustExist.Add(new FieldInfo("KWWTXH",'C',600,8,0));
			_FieldMustExist.Add(new FieldInfo("KWCLBZ",'C',608,1,0));
			_FieldMustExist.Add(new FieldInfo("KWBYBZ",'C',609,1,0));
		}
		#region 按字段，读取第recno条记录，取count条记录
		public override Record[] GetRecord(int recno, int count)
		{
			SJSKWREC[] recordArray = null;
			int recnum = this.RecNum;
			if(recno>recnum)
			{
				return null;
			}

			// The count is clamped to the rows left: with 10 rows, recno 8 and count 5, it gives
			// 2. A recno equal to RecNum yields an empty array, and only a recno past the end
			// returns null.
			int _c = (recnum-recno)>count?count:(recnum-recno);
			recordArray= new SJSKWREC[_c];
			for(int idx=0;idx<_c;idx++)
			{
				recordArray[idx]=new SJSKWREC();
			}

			// The pre-built SJSKWREC objects are handed to the base for filling, which is what
			// makes the casts in GetMaxStreamNo valid.
			base.GetRecord(recno,_c,recordArray);

			return recordArray;
		}
		#endregion
		#region 循环信息
		public override void SetCLBZ(int recno,byte clbz)
		{
			if(!SetCLBZ(recno,"KWCLBZ",clbz))
			{
				// The message shows recno+1, so the reported record number is 1-based although
				// recno is 0-based.
				throw new System.Exception(string.Format("把数据库{0}第{1}条记录的字段{2}的值设置为{3}失败.",this._DBFPath,recno+1,"KWCLBZ",clbz));
			}
		}

     
		public override byte GetCLBZ(int recno)
		{
			// When the base read fails, the method returns NULLCLBZ instead of throwing, and Open
			// then counts that row as bad.
			byte ret = WTDBF.NULLCLBZ;
			if(this.GetCLBZ(recno,"KWCLBZ",ref ret))
			{
				return ret;
			}
			else
			{
				return NULLCLBZ;
			}
		}

		public override bool Open()
		{
			if(!base.Open())
			{
				return false;
			}

			int recnum = this.RecNum;
			// The scan stops at the first NOTSEND row, so rows after it are not tallied even if
			// they are marked OK. Any flag other than NOTSEND and OK counts as bad. The counters
			// are only incremented here.
			for(int idx=0;idx<recnum;idx++)
			{
				byte clbz  =this.GetCLBZ(idx);
				if(clbz == WTDBF.NOTSEND)
				{
					break;
				}
				else if (clbz == WTDBF.OK)
				{
					this.OKRecNum++;
				}
				else
				{
					this.BadRecNum++;
				}
			}

			return true;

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
			// The method reads each row separately and ranks rows by characters 1 through 7 of
			// KWWTXH, so "K0000310" counts as 310. It returns the whole original KWWTXH of the
			// winner, and the earlier row wins a tie.
			int recnum = this.RecNum;

			if(recnum ==0)
				return _sskhInstFZLSBS+"-000001";

			int max = -1;
			string ret = _sskhInstFZLSBS+"-000001";
			for(int i=0;i<recnum;i++)
			{
				SJSKWREC drec  =(SJSKWREC)this.GetRecord(i,1)[0];
				int iWTXH = -1;
				string strWTXH="";
				if(drec.KWWTXH.Trim() != "")
				{
					try 
					{
						strWTXH		=	drec.KWWTXH;
						// A short or non-numeric value throws here and becomes -1, which never
						// exceeds the starting max of -1, so the row is skipped.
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

			// When no row parses, this is still the prefix plus "-000001", the same as for an
			// empty table.
			return ret;
		}
		#endregion
	}
}

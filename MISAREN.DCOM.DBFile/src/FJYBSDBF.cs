/*
 * Describes one fixed-layout DBF table of the WTDBF kind, whose rows are read as FJYBSREC objects
 * and each carry a one-character status in BSCLBZ. Open walks the status flags from the first row
 * to tally records. GetCLBZ and SetCLBZ read and write that flag through the base class's
 * named-field helpers. GetMaxStreamNo scans the BSWTXH of every row for the highest sequence
 * number. GetRecord builds FJYBSREC instances, and the casts in GetMaxStreamNo rely on that
 * element type.
 */
using System;
using System.Collections;

namespace MISAREN.DCOM.DBFile
{
    /// <summary>
    /// FJYBSDBF 的摘要说明。
    /// </summary>
	public class FJYBSDBF:WTDBF
    {
        /// <summary>
        /// These flag bytes are the ASCII codes of their letters, so DEL is 75 and LSERR is 67.
        /// They compare directly with a byte read from a one-character field.
        /// </summary>
        public static readonly byte DEL = Convert.ToByte('K');
        public static readonly byte LSERR = Convert.ToByte('C');

		public FJYBSDBF(string dbfpath):base(dbfpath)
		{
			// Each entry gives a name, a type letter, a start, a width and a decimal count. Every
			// start equals the previous start plus the previous width, so the fields lie end to
			// end from position 1 and BSCLBZ sits at 341.
			_FieldMustExist = new ArrayList();
			_FieldMustExist.Add(new FieldInfo("BSZJJS",'C',1,6,0));
			_FieldMustExist.Add(new FieldInfo("BSYWLB",'C',7,2,0));
			_FieldMustExist.Add(new FieldInfo("BSWTLX",'C',9,1,0));
			_FieldMustExist.Add(new FieldInfo("BSWTXH",'C',10,8,0));
			_FieldMustExist.Add(new FieldInfo("BSZQDM",'C',18,6,0));
			_FieldMustExist.Add(new FieldInfo("BSGDDM",'C',24,10,0));
			_FieldMustExist.Add(new FieldInfo("BSXWDM",'C',34,6,0));
			_FieldMustExist.Add(new FieldInfo("BSYWSJ",'C',40,30,0));
			_FieldMustExist.Add(new FieldInfo("BSGFXZ",'C',70,2,0));
			_FieldMustExist.Add(new FieldInfo("BSWTSL",'N',72,12,0));
			_FieldMustExist.Add(new FieldInfo("BSWTZJ",'N',84,16,3));
			_FieldMustExist.Add(new FieldInfo("BSWTJG",'N',100,9,3));
			_FieldMustExist.Add(new FieldInfo("BSBZ1",'C',109,1,0));
			_FieldMustExist.Add(new FieldInfo("BSBZ2",'C',110,1,0));
			_FieldMustExist.Add(new FieldInfo("BSDFXW",'C',111,6,0));
			_FieldMustExist.Add(new FieldInfo("BSDFGD",'C',117,10,0));
			_FieldMustExist.Add(new FieldInfo("BSDFXZ",'C',127,2,0));
			_FieldMustExist.Add(new FieldInfo("BSNR1",'C',129,60,0));
			_FieldMustExist.Add(new FieldInfo("BSNR2",'C',189,120,0));
			_FieldMustExist.Add(new FieldInfo("BSRQ1",'N',309,8,0));
			_FieldMustExist.Add(new FieldInfo("BSRQ2",'N',317,8,0));
			_FieldMustExist.Add(new FieldInfo("BSWTRQ",'T',325,8,0));
			_FieldMustExist.Add(new FieldInfo("BSWTSJ",'C',333,8,0));
			_FieldMustExist.Add(new FieldInfo("BSCLBZ",'C',341,1,0));
			_FieldMustExist.Add(new FieldInfo("BSBYZD",'C',342,1,0));
		}
        #region 取最大委托序号
        /// <summary>
        /// 分级基金登记系统取最大委托编号
        /// </summary>
        /// <param name="_fjyInstFZLSBS"></param>
        /// <returns></returns>
        public string GetMaxStreamNo(string _fjyInstFZLSBS)
		{
			// The number is taken from characters 1 through 7 of BSWTXH, and the first character
			// is ignored, so "A0000123" counts as 123. The method returns the whole BSWTXH of the
			// winning row, and the earlier row wins a tie.
			int recnum = this.RecNum;

			if(recnum ==0)
				return _fjyInstFZLSBS+"-000001";

			int max = -1;
			// If no row yields a number, because every BSWTXH is blank or unparsable, the default
			// prefix plus "-000001" is returned, the same as for an empty table.
			string ret = _fjyInstFZLSBS+"-000001";
			for(int i=0;i<recnum;i++)
			{
				FJYBSREC drec  =(FJYBSREC)this.GetRecord(i,1)[0];
				int iWTXH = -1;
				string strWTXH="";
				if(drec.BSWTXH.Trim() != "")
				{
					try 
					{
						strWTXH		=	drec.BSWTXH;
						// A value shorter than eight characters, or with non-digits in those seven
						// places, throws here and becomes -1. Because max starts at -1, such a row
						// never wins.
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
        
		#region 按字段，读取第recno条记录，取count条记录
		public override Record[] GetRecord(int recno, int count)
		{
			FJYBSREC[] recordArray = null;
			int recnum = this.RecNum;
			if(recno>recnum)
			{
				return null;
			}

			// The count is clamped to the rows left: with 10 rows, recno 8 and count 5, it gives
			// 2. A recno equal to RecNum yields an empty array, and only a recno past the end
			// returns null.
			int _c = (recnum-recno)>count?count:(recnum-recno);
			recordArray= new FJYBSREC[_c];
			for(int idx=0;idx<_c;idx++)
			{
				recordArray[idx]=new FJYBSREC();
			}

			base.GetRecord(recno,_c,recordArray);

			return recordArray;
		}
		#endregion

		#region 循环信息
		public override void SetCLBZ(int recno,byte clbz)
		{
			if(!SetCLBZ(recno,"BSCLBZ",clbz))
			{
				// The message shows recno+1, so the record number it reports is 1-based while
				// recno is 0-based.
				throw new System.Exception(string.Format("把数据库{0}第{1}条记录的字段{2}的值设置为{3}失败.",this._DBFPath,recno+1,"BSCLBZ",clbz));
			}
		}

      
		public override byte GetCLBZ(int recno)
		{
            // When the base read fails, the caller gets NULLCLBZ instead of an exception.
            byte ret = WTDBF.NULLCLBZ;
			if(this.GetCLBZ(recno,"BSCLBZ",ref ret))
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
			// Counting stops at the first NOTSEND row, so later rows are never tallied even when
			// they carry OK. Any flag other than NOTSEND and OK, including NULLCLBZ from a failed
			// read, counts as bad. The counters are only added to here.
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
	}

}

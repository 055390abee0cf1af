/*
 * Declares the six fields that each record of the opened DBF must hold, and returns ranges of
 * records as SJSXWREC objects, clamped to the records that remain.
 */
using MISAREN.DBFFile;
using System.Reflection;

namespace MISAREN.DBFFile
{
	public class SJSXWDBF:DBF
	{
		public SJSXWDBF(string dbfpath):base(dbfpath)
		{
			// Appended to the existing list. The entries chain from 1 (1+6=7, 7+42=49) up to
			// XWBYBZ at 59.
			_FieldMustExist.Add(new FieldInfo("XWJSXW", DBF.DBF_CHAR, 1, 6, 0));
			_FieldMustExist.Add(new FieldInfo("XWXWMC", DBF.DBF_CHAR, 7, 42, 0));
			_FieldMustExist.Add(new FieldInfo("XWXWLB", DBF.DBF_CHAR, 49, 1, 0));
			_FieldMustExist.Add(new FieldInfo("XWZTBZ", DBF.DBF_CHAR, 50, 1, 0));
			_FieldMustExist.Add(new FieldInfo("XWFSRQ", DBF.DBF_DATE, 51, 8, 0));
			_FieldMustExist.Add(new FieldInfo("XWBYBZ", DBF.DBF_CHAR, 59, 1, 0));
		}

		public override Record[] GetRecord(int recno,int count)
		{
			int RecAll=this.RecNum;
			if(recno>RecAll)
				return null;
			int realcount=(RecAll-recno>count)?count:RecAll-recno;
			SJSXWREC[] ret=new SJSXWREC[realcount];
			for(int i=0;i<realcount;i++)
			{
				ret[i]=new SJSXWREC();
			}
			this.GetRecord(recno,realcount,ret);
			return ret;
		}
	}
}

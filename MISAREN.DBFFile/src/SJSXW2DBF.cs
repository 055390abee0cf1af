/*
 * Declares the seven fields that each record of the opened DBF must hold, and returns ranges of
 * records as SJSXW2REC objects, clamped to the records that remain.
 */
using MISAREN.DBFFile;
using System.Reflection;

namespace MISAREN.DBFFile
{
	public class SJSXW2DBF:DBF
	{
		public SJSXW2DBF(string dbfpath):base(dbfpath)
		{
			// Appends to the existing list rather than assigning a new one. The layout is
			// SJSXWDBF's with XWZJJS in front, so every later entry sits 6 further on (XWJSXW at
			// 7, not 1).
			_FieldMustExist.Add(new FieldInfo("XWZJJS", DBF.DBF_CHAR, 1, 6, 0));
			_FieldMustExist.Add(new FieldInfo("XWJSXW", DBF.DBF_CHAR, 7, 6, 0));
			_FieldMustExist.Add(new FieldInfo("XWXWMC", DBF.DBF_CHAR, 13, 42, 0));
			_FieldMustExist.Add(new FieldInfo("XWXWLB", DBF.DBF_CHAR, 55, 1, 0));
			_FieldMustExist.Add(new FieldInfo("XWZTBZ", DBF.DBF_CHAR, 56, 1, 0));
			_FieldMustExist.Add(new FieldInfo("XWFSRQ", DBF.DBF_DATE, 57, 8, 0));
			_FieldMustExist.Add(new FieldInfo("XWBYBZ", DBF.DBF_CHAR, 65, 1, 0));
		}

		public override Record[] GetRecord(int recno,int count)
		{
			int RecAll=this.RecNum;
			if(recno>RecAll)
				return null;
			int realcount=(RecAll-recno>count)?count:RecAll-recno;
			SJSXW2REC[] ret=new SJSXW2REC[realcount];
			for(int i=0;i<realcount;i++)
			{
				ret[i]=new SJSXW2REC();
			}
			this.GetRecord(recno,realcount,ret);
			return ret;
		}
	}
}

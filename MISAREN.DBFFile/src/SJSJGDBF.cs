/*
 * Declares the forty-three fields that each record of the opened DBF must hold, listed in record
 * order, and returns ranges of records as SJSJGREC objects. GetRecord clamps the requested range
 * and pre-creates the typed records. It then lets the base three-argument GetRecord work on them
 * and returns that same array.
 */
using MISAREN.DBFFile;
using System.Collections;
using System.Reflection;

namespace MISAREN.DBFFile
{
	public class SJSJGDBF:DBF
	{
		public SJSJGDBF(string _dbfPath):base(_dbfPath)
		{
			// A fresh list, so only these entries are expected. The third argument of each entry
			// equals the previous third plus the previous fourth (81+12=93), ending with JGBYBZ at
			// 363, so the fields cover positions 1 to 364.
			this._FieldMustExist=new ArrayList();
			this._FieldMustExist.Add(new FieldInfo("JGJSZH", DBF.DBF_CHAR, 1,6,0));
			this._FieldMustExist.Add(new FieldInfo("JGBFZH", DBF.DBF_CHAR, 7,10,0));
			this._FieldMustExist.Add(new FieldInfo("JGSJLX", DBF.DBF_CHAR, 17,2,0));
			this._FieldMustExist.Add(new FieldInfo("JGYWLB", DBF.DBF_CHAR, 19,2,0));
			this._FieldMustExist.Add(new FieldInfo("JGZQDM", DBF.DBF_CHAR, 21,6,0));
			this._FieldMustExist.Add(new FieldInfo("JGJYXW", DBF.DBF_CHAR, 27,6,0));
			this._FieldMustExist.Add(new FieldInfo("JGXWDM", DBF.DBF_CHAR, 33,6,0));
			this._FieldMustExist.Add(new FieldInfo("JGGDDM", DBF.DBF_CHAR, 39,10,0));
			this._FieldMustExist.Add(new FieldInfo("JGWTXH", DBF.DBF_CHAR, 49,24,0));
			this._FieldMustExist.Add(new FieldInfo("JGCJHM", DBF.DBF_CHAR, 73,8,0));
			this._FieldMustExist.Add(new FieldInfo("JGQSLS", DBF.DBF_CHAR, 81,12,0));
			this._FieldMustExist.Add(new FieldInfo("JGCJSL", DBF.DBF_DECIMAL, 93,12,0));
			this._FieldMustExist.Add(new FieldInfo("JGQSSL", DBF.DBF_DECIMAL, 105,12,0));
			this._FieldMustExist.Add(new FieldInfo("JGJSSL", DBF.DBF_DECIMAL, 117,12,0));
			// The fifth argument is zero on every character and date entry. It is 9 on JGCJJG and
			// JGQSJG, 2 on JGQSBJ through JGSFJE, and 0 on the DBF_DECIMAL entries JGCJSL, JGQSSL
			// and JGJSSL.
			this._FieldMustExist.Add(new FieldInfo("JGCJJG", DBF.DBF_DECIMAL, 129,15,9));
			this._FieldMustExist.Add(new FieldInfo("JGQSJG", DBF.DBF_DECIMAL, 144,15,9));
			this._FieldMustExist.Add(new FieldInfo("JGXYJY", DBF.DBF_CHAR, 159,1,0));
			this._FieldMustExist.Add(new FieldInfo("JGPCBS", DBF.DBF_CHAR, 160,1,0));
			this._FieldMustExist.Add(new FieldInfo("JGZQLB", DBF.DBF_CHAR, 161,2,0));
			this._FieldMustExist.Add(new FieldInfo("JGGFXZ", DBF.DBF_CHAR, 163,2,0));
			this._FieldMustExist.Add(new FieldInfo("JGJSFS", DBF.DBF_CHAR, 165,1,0));
			this._FieldMustExist.Add(new FieldInfo("JGHBDH", DBF.DBF_CHAR, 166,3,0));
			this._FieldMustExist.Add(new FieldInfo("JGQSBJ", DBF.DBF_DECIMAL, 169,17,2));
			this._FieldMustExist.Add(new FieldInfo("JGYHS", DBF.DBF_DECIMAL, 186,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGJYF", DBF.DBF_DECIMAL, 198,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGJGGF", DBF.DBF_DECIMAL, 210,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGGHF", DBF.DBF_DECIMAL, 222,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGJSF", DBF.DBF_DECIMAL, 234,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGSXF", DBF.DBF_DECIMAL, 246,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGQSYJ", DBF.DBF_DECIMAL, 258,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGQTFY", DBF.DBF_DECIMAL, 270,12,2));
			this._FieldMustExist.Add(new FieldInfo("JGZJJE", DBF.DBF_DECIMAL, 282,17,2));
			this._FieldMustExist.Add(new FieldInfo("JGSFJE", DBF.DBF_DECIMAL, 299,18,2));
			this._FieldMustExist.Add(new FieldInfo("JGJSBZ", DBF.DBF_CHAR, 317,1,0));
			this._FieldMustExist.Add(new FieldInfo("JGZYDH", DBF.DBF_CHAR, 318,3,0));
			// SJSJGREC exposes these four date fields only as strings; it has no GetTime of its
			// own.
			this._FieldMustExist.Add(new FieldInfo("JGCJRQ", DBF.DBF_DATE, 321,8,0));
			this._FieldMustExist.Add(new FieldInfo("JGQSRQ", DBF.DBF_DATE, 329,8,0));
			this._FieldMustExist.Add(new FieldInfo("JGJSRQ", DBF.DBF_DATE, 337,8,0));
			this._FieldMustExist.Add(new FieldInfo("JGFSRQ", DBF.DBF_DATE, 345,8,0));
			this._FieldMustExist.Add(new FieldInfo("JGSCDM", DBF.DBF_CHAR, 353,2,0));
			this._FieldMustExist.Add(new FieldInfo("JGJYFS", DBF.DBF_CHAR, 355,2,0));
			this._FieldMustExist.Add(new FieldInfo("JGZQDM2", DBF.DBF_CHAR, 357,6,0));
			this._FieldMustExist.Add(new FieldInfo("JGBYBZ", DBF.DBF_CHAR, 363,1,0));
		}
		
		public override Record[] GetRecord(int recno,int count)
		{
			int RecAll=this.RecNum;
			if(recno>RecAll)
				return null;
			// A recno greater than RecNum returns null, while a recno equal to RecNum gives a
			// zero-length array.
			int realcount=(RecAll-recno>count)?count:RecAll-recno;
			SJSJGREC[] ret=new SJSJGREC[realcount];
			for(int i=0;i<realcount;i++)
			{
				ret[i]=new SJSJGREC();
			}
			// The elements are created first because a new array of a class type holds nulls. The
			// overload receives these SJSJGREC objects, and the same array is returned.
			this.GetRecord(recno,realcount,ret);
			return ret;
		}
	}
}

/*
 * Describes the fourteen fields that each record of the opened DBF must hold, and returns ranges
 * of records as BJSBPREC objects. The constructor sets the expected layout. GetRecord clamps the
 * request, creates blank typed records and hands them to the base overload.
 */
using MISAREN.DBFFile;
using System.Collections;
using System.Reflection;

namespace MISAREN.DBFFile
{
	public class BJSBPDBF:DBF
	{
		public BJSBPDBF(string _dbfPath):base(_dbfPath)
		{
			// A fresh list, so only these entries are expected. Each third argument is the
			// previous third plus the previous fourth (1+6=7, 7+6=13), which places the fields end
			// to end up to 139+1=140.
			this._FieldMustExist=new ArrayList();
			this._FieldMustExist.Add(new FieldInfo("BPZJJS", DBF.DBF_CHAR, 1,6,0));
			this._FieldMustExist.Add(new FieldInfo("BPXWDM", DBF.DBF_CHAR, 7,6,0));
			this._FieldMustExist.Add(new FieldInfo("BPZQDM", DBF.DBF_CHAR, 13,6,0));
			this._FieldMustExist.Add(new FieldInfo("BPGDDM", DBF.DBF_CHAR, 19,10,0));
			this._FieldMustExist.Add(new FieldInfo("BPGFXZ", DBF.DBF_CHAR, 29,2,0));
			this._FieldMustExist.Add(new FieldInfo("BPWTGS", DBF.DBF_DECIMAL, 31,12,0));
			this._FieldMustExist.Add(new FieldInfo("BPYWLB", DBF.DBF_CHAR, 43,2,0));
			this._FieldMustExist.Add(new FieldInfo("BPDFXW", DBF.DBF_CHAR, 45,6,0));
			this._FieldMustExist.Add(new FieldInfo("BPDFDM", DBF.DBF_CHAR, 51,10,0));
			this._FieldMustExist.Add(new FieldInfo("BPDFXZ", DBF.DBF_CHAR, 61,2,0));
			this._FieldMustExist.Add(new FieldInfo("BPWTXH", DBF.DBF_CHAR, 63,8,0));
			this._FieldMustExist.Add(new FieldInfo("BPWTRQ", DBF.DBF_DATE, 71,8,0));
			this._FieldMustExist.Add(new FieldInfo("BPBYZD", DBF.DBF_CHAR, 79,60,0));
			this._FieldMustExist.Add(new FieldInfo("BPBYBZ", DBF.DBF_CHAR, 139,1,0));
		}
		
		public override Record[] GetRecord(int recno,int count)
		{
			int RecAll=this.RecNum;
			if(recno>RecAll)
				return null;
			// Takes count or the records remaining, whichever is smaller: with 100 records, recno
			// 95 and count 10 give 5. A recno equal to RecNum gives an empty array, and a negative
			// count makes the array size negative, which throws.
			int realcount=(RecAll-recno>count)?count:RecAll-recno;
			BJSBPREC[] ret=new BJSBPREC[realcount];
			for(int i=0;i<realcount;i++)
			{
				ret[i]=new BJSBPREC();
			}
			this.GetRecord(recno,realcount,ret);
			return ret;
		}
	}
}

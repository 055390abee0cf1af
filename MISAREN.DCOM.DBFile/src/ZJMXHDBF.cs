/*
 * Reads a 20-field DBF file as ZJMXHREC objects: the constructor lists a layout of character, date
 * and numeric fields, and GetRecord clamps the requested range to RecNum and passes a typed array
 * to the base overload.
 */
namespace MISAREN.DCOM.DBFile
{
	public class ZJMXHDBF:DBF
	{
		

		public ZJMXHDBF(string dbfpath):base(dbfpath)
		{

			// Positions run back to back from 1: 1+6=7, 7+4=11, 11+8=19, up to XHBYZD at 195,
			// which ends at 200.
			_FieldMustExist.Add(new FieldInfo("XHXWDM" ,/*'C'*/67,1,6,0));
			_FieldMustExist.Add(new FieldInfo("XHJYDM" ,/*'C'*/67,7,4,0));
			_FieldMustExist.Add(new FieldInfo("XHSQLS" ,/*'N'*/78,11,8,0));
			_FieldMustExist.Add(new FieldInfo("XHCXZH" ,/*'C'*/67,19,20,0));
			_FieldMustExist.Add(new FieldInfo("XHQSRQ" ,/*'D'*/68,39,8,0));
			_FieldMustExist.Add(new FieldInfo("XHZZRQ" ,/*'D'*/68,47,8,0));
			// The four 16-wide 'N' entries (XHJESX, XHJEXX, XHFSJE, XHDQYE) take 2 as their last
			// argument; XHSQLS and XHPZHM take 0.
			_FieldMustExist.Add(new FieldInfo("XHJESX" ,/*'N'*/78,55,16,2));
			_FieldMustExist.Add(new FieldInfo("XHJEXX" ,/*'N'*/78,71,16,2));
			_FieldMustExist.Add(new FieldInfo("XHZJYT" ,/*'C'*/67,87,4,0));
			_FieldMustExist.Add(new FieldInfo("XHZDXW" ,/*'C'*/67,91,6,0));
			_FieldMustExist.Add(new FieldInfo("XHJZRQ" ,/*'D'*/68,97,8,0));
			_FieldMustExist.Add(new FieldInfo("XHMXZH" ,/*'C'*/67,105,10,0));
			_FieldMustExist.Add(new FieldInfo("XHDFZH" ,/*'C'*/67,115,10,0));
			_FieldMustExist.Add(new FieldInfo("XHZQDM" ,/*'C'*/67,125,6,0));
			_FieldMustExist.Add(new FieldInfo("XHFSXW" ,/*'C'*/67,131,6,0));
			_FieldMustExist.Add(new FieldInfo("XHPZHM" ,/*'N'*/78,137,10,0));
			_FieldMustExist.Add(new FieldInfo("XHFSJE" ,/*'N'*/78,147,16,2));
			_FieldMustExist.Add(new FieldInfo("XHDQYE" ,/*'N'*/78,163,16,2));
			_FieldMustExist.Add(new FieldInfo("XHTXXZ" ,/*'C'*/67,179,16,0));
			_FieldMustExist.Add(new FieldInfo("XHBYZD" ,/*'C'*/67,195,6,0));

		}

		/// <summary>
		/// 读取指定记录数的记录
		/// </summary>
		/// <param name="count">读取的记录数</param>
		/// <param name="recno">起始记录号, 从0记起</param>
		/// <returns>返回的记录集</returns>
		public override Record [] GetRecord(int recno, int count)
		{

			int rnum =RecNum;
		    
			if(recno >rnum)return null;

			int retcount ;
			// E.g. RecNum 20, recno 15, count 10: 20-15=5 is not above 10, so five records.
			if(rnum - recno > count)
				retcount = count;
			else
				retcount = rnum - recno;

			ZJMXHREC [] rt = new ZJMXHREC[retcount];

		    for (int i=0;i< retcount;i++)
			    rt[i] =new ZJMXHREC();

			base.GetRecord(recno,retcount,rt);

			return rt;
		}
	
	}
}

/*
 * Reads a 19-field DBF file as ZJCXHREC objects: the constructor lists a layout of character, date
 * and numeric fields, and GetRecord clamps the requested range to RecNum and passes a typed array
 * to the base overload.
 */
namespace MISAREN.DCOM.DBFile
{
	public class ZJCXHDBF:DBF
	{
		
		

		public ZJCXHDBF(string dbfpath):base(dbfpath)
		{

			// Positions run back to back from 1, each the previous plus the previous width: 1+6=7,
			// 7+4=11, up to XHBYZD at 306, which ends at 311.
			_FieldMustExist.Add(new FieldInfo("XHXWDM" ,/*'C'*/67, 1, 6, 0));
			_FieldMustExist.Add(new FieldInfo("XHJYDM" ,/*'C'*/67, 7, 4, 0));
			// Every 'D' entry in this layout is 8 wide.
			_FieldMustExist.Add(new FieldInfo("XHQSRQ" ,/*'D'*/68,11,8,0));
			_FieldMustExist.Add(new FieldInfo("XHJZRQ" ,/*'D'*/68, 19, 8, 0));
			_FieldMustExist.Add(new FieldInfo("XHDWMC" ,/*'C'*/67, 27, 60, 0));
			// XHFSJE is the only entry with a last argument of 2; the other 'N' entry, XHJYLS, has
			// 0.
			_FieldMustExist.Add(new FieldInfo("XHFSJE" ,/*'N'*/78, 87, 16, 2));
			_FieldMustExist.Add(new FieldInfo("XHHBDH" ,/*'C'*/67, 103, 3, 0));
			_FieldMustExist.Add(new FieldInfo("XHSKHH" ,/*'C'*/67, 106, 15, 0));
			_FieldMustExist.Add(new FieldInfo("XHSKZH" ,/*'C'*/67, 121, 30, 0));
			_FieldMustExist.Add(new FieldInfo("XHFKHH" ,/*'C'*/67, 151, 15, 0));
			_FieldMustExist.Add(new FieldInfo("XHFKZH" ,/*'C'*/67, 166, 30, 0));
			_FieldMustExist.Add(new FieldInfo("XHFKTD" ,/*'C'*/67, 196, 8, 0));
			_FieldMustExist.Add(new FieldInfo("XHZYNR" ,/*'C'*/67, 204, 60, 0));
			_FieldMustExist.Add(new FieldInfo("XHJYRQ" ,/*'D'*/68, 264, 8, 0));
			_FieldMustExist.Add(new FieldInfo("XHJYSJ" ,/*'C'*/67, 272, 8, 0));
			_FieldMustExist.Add(new FieldInfo("XHJYLS" ,/*'N'*/78, 280, 8, 0));
			_FieldMustExist.Add(new FieldInfo("XHZJBZ" ,/*'C'*/67, 288, 2, 0));
			_FieldMustExist.Add(new FieldInfo("XHTXXZ" ,/*'C'*/67, 290, 16, 0));
			_FieldMustExist.Add(new FieldInfo("XHBYZD" ,/*'C'*/67, 306, 6, 0));

		}

		/// <summary>
		/// 读取指定记录数的记录
		/// </summary>
		/// <param name="count">读取的记录数</param>
		/// <param name="recno">起始记录号, 从0记起</param>
		/// <returns>返回的记录集</returns>
		public override Record[] GetRecord(int recno, int count)
		{

			int rnum =RecNum;
		    
			// Null only for a start past RecNum; a start equal to it yields an empty array.
			if(recno >rnum)return null;

			int retcount ;
			if(rnum - recno > count)
				retcount = count;
			else
				retcount = rnum - recno;

			ZJCXHREC [] rt = new ZJCXHREC[retcount];

		    for (int i=0;i< retcount;i++)
			    rt[i] =new ZJCXHREC();

			base.GetRecord(recno,retcount,rt);

			return rt;
		}
		
		
	
	}
}

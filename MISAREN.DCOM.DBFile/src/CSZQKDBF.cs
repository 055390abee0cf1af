/*
 * Reads a DBF file of four character fields (ZQZQDH, ZQZQJC, ZQZQLB, ZQPYSX) as CSZQKREC objects;
 * GetRecord clamps the requested range to RecNum and returns a typed array after passing it to the
 * base overload.
 */
namespace MISAREN.DCOM.DBFile
{
	public class CSZQKDBF:DBF
	{
		
		

		public CSZQKDBF(string dbfpath):base(dbfpath)
		{

			_FieldMustExist.Add(new FieldInfo("ZQZQDH" ,/*'C'*/67,1,6,0));
			_FieldMustExist.Add(new FieldInfo("ZQZQJC" ,/*'C'*/67,7,12,0));
			_FieldMustExist.Add(new FieldInfo("ZQZQLB" ,/*'C'*/67,19,2,0));
			_FieldMustExist.Add(new FieldInfo("ZQPYSX" ,/*'C'*/67,21,5,0));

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
		    
			// A start equal to RecNum gets past this check and yields an empty array; only a start
			// beyond it gives null.
			if(recno >rnum)return null;

			int retcount ;
			if(rnum - recno > count)
				retcount = count;
			else
				retcount = rnum - recno;

			CSZQKREC [] rt = new CSZQKREC[retcount];

		    for (int i=0;i< retcount;i++)
			    rt[i] =new CSZQKREC();

			base.GetRecord(recno,retcount,rt);

			return rt;
		}
		
		
	
	}
}

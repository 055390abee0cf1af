/*
 * Reads a DBF file of three character fields as CSZHKREC objects: the constructor adds the layout
 * to _FieldMustExist, and GetRecord clamps the requested range to RecNum, then passes a typed
 * array to the base overload and returns it.
 */
namespace MISAREN.DCOM.DBFile
{
	public class CSZHKDBF:DBF
	{
		
		public CSZHKDBF(string dbfpath):base(dbfpath)
		{

			// The third arguments run back to back: 1+20=21, 21+62=83.
			_FieldMustExist.Add(new FieldInfo("ZHDWZH" ,/*'C'*/67,1,20,0));
			_FieldMustExist.Add(new FieldInfo("ZHDWMC" ,/*'C'*/67,21,62,0));
			_FieldMustExist.Add(new FieldInfo("ZHSSCS" ,/*'C'*/67,83,1,0));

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
			if(rnum - recno > count)
				retcount = count;
			else
				retcount = rnum - recno;

			CSZHKREC [] rt = new CSZHKREC[retcount];

		    for (int i=0;i< retcount;i++)
			    rt[i] =new CSZHKREC();

			base.GetRecord(recno,retcount,rt);
			
			return rt;
		}
	
    }
}

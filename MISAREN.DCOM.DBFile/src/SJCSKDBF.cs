/*
 * Reads a DBF file of five character fields (SJLB, YWDM, YWMS, YWBZ, BYBZ) as SJCSKREC objects,
 * with GetRecord clamping the requested range to RecNum.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// SJCSKDBF DBF文件的操作类
	/// </summary>
	public class SJCSKDBF:DBF
    {

      	public SJCSKDBF(string _dbfPath):base(_dbfPath)
		{
 			// Positions run back to back: 1+2=3, 3+10=13, 13+40=53, 53+2=55.
 			_FieldMustExist.Add(new FieldInfo("SJLB" ,/*'C'*/67,1,2,0));
            _FieldMustExist.Add(new FieldInfo("YWDM", /*'C'*/67, 3, 10, 0));
            _FieldMustExist.Add(new FieldInfo("YWMS", /*'C'*/67, 13,40, 0));
            _FieldMustExist.Add(new FieldInfo("YWBZ", /*'C'*/67, 53, 2, 0));
			_FieldMustExist.Add(new FieldInfo("BYBZ" ,/*'C'*/67,55,1,0));
			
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
		    
			// Only a start past RecNum gives null; a start equal to it gives an empty array.
			if(recno >rnum)return null;

			int retcount ;
			if(rnum - recno > count)
				retcount = count;
			else
				retcount = rnum - recno;

			SJCSKREC [] rt = new SJCSKREC[retcount];

		    for (int i=0;i< retcount;i++)
			    rt[i] =new SJCSKREC();

			base.GetRecord(recno,retcount,rt);

		    return rt;
		}
	
	}
}

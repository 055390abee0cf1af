/*
 * Reads a three-field DBF file (XXID, TSXX, BYZD) as SJTSXXREC objects, returning a typed array
 * for a range clamped to RecNum.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// SJTSXXDBF DBF文件的操作类
	/// </summary>
    public class SJTSXXDBF : DBF
    {
        public SJTSXXDBF(string _dbfPath)
            : base(_dbfPath)
        {

            // Positions run back to back: 1+6=7, 7+200=207, leaving BYZD as the single character
            // at 207.
            _FieldMustExist.Add(new FieldInfo("XXID", /*'C'*/67, 1, 6, 0));
            _FieldMustExist.Add(new FieldInfo("TSXX", /*'C'*/67, 7,200, 0));
            _FieldMustExist.Add(new FieldInfo("BYZD", /*'C'*/67, 207, 1, 0));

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
			// E.g. RecNum 4, recno 1, count 10: 4-1=3 is not above 10, so 3 records.
			if(rnum - recno > count)
				retcount = count;
			else
				retcount = rnum - recno;

			SJTSXXREC [] rt = new SJTSXXREC[retcount];

		    for (int i=0;i< retcount;i++)
                rt[i] = new SJTSXXREC();

			base.GetRecord(recno,retcount,rt);

		    return rt;
		}	
	}
}

/*
 * Reads a DBF file of three character fields (YWDM, YWSM, YWBZ) as YWDMREC objects; GetRecord
 * returns a typed array for a range clamped to RecNum.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// YWDMDBF DBF文件的操作类
	/// </summary>
    public class YWDMDBF : DBF
    {
		

		public YWDMDBF(string dbfpath):base(dbfpath)
		{


            // Positions run back to back: 1+4=5, 5+40=45, with YWBZ two characters wide at 45.
            _FieldMustExist.Add(new FieldInfo("YWDM", /*'C'*/67, 1,4,0));
            _FieldMustExist.Add(new FieldInfo("YWSM", /*'C'*/67, 5,40, 0));
            _FieldMustExist.Add(new FieldInfo("YWBZ", /*'C'*/67, 45,2, 0));


		}

		/// <summary>
        /// 读取指定记录数的记录
        /// </summary>
        /// <param name="count">读取的记录数</param>
        /// <param name="recno">起始记录号, 从0记起</param>
        /// <returns>返回的记录集</returns>
        public override Record[] GetRecord(int recno, int count)
        {

            int rnum = RecNum;

            // A start past RecNum gives null, while a start equal to it gives an empty array.
            if (recno > rnum) return null;

            int retcount;
            if (rnum - recno > count)
                retcount = count;
            else
                retcount = rnum - recno;

            YWDMREC[] rt = new YWDMREC[retcount];

            for (int i = 0; i < retcount; i++)
                rt[i] = new YWDMREC();

            base.GetRecord(recno, retcount, rt);

            return rt;
        }
	
	}
}

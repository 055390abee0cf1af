/*
 * Reads a DBF file of four character fields (JYCYRBM, JYCYRMC, BYZD1, BYZD2) as SJJYCYRREC
 * objects; GetRecord caps the count at the records left after recno and returns a typed array
 * after passing it to the base overload.
 */
namespace MISAREN.DCOM.DBFile
{
    public class SJJYCYRDBF : DBF
    {

        public SJJYCYRDBF(string dbfpath)
            : base(dbfpath)
        {

            _FieldMustExist.Add(new FieldInfo("JYCYRBM", /*'C'*/67, 1, 6, 0));
            _FieldMustExist.Add(new FieldInfo("JYCYRMC", /*'C'*/67, 7, 80, 0));
            _FieldMustExist.Add(new FieldInfo("BYZD1", /*'C'*/67, 87, 20, 0));
            _FieldMustExist.Add(new FieldInfo("BYZD2", /*'C'*/67, 107, 50, 0));
           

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

            if (recno > rnum) return null;

            int retcount;
            if (rnum - recno > count)
                retcount = count;
            else
                retcount = rnum - recno;

            // Every slot gets a fresh SJJYCYRREC before the base call, so no slot is null when the
            // base overload receives the array.
            SJJYCYRREC[] rt = new SJJYCYRREC[retcount];

            for (int i = 0; i < retcount; i++)
                rt[i] = new SJJYCYRREC();

            base.GetRecord(recno, retcount, rt);

            return rt;
        }
    }
}

/*
 * Describes a DBF table of 20 ZT-prefixed columns and returns its rows as SJSZTREC objects. It
 * derives from DBF directly, not WTDBF, and overrides no SetCLBZ, GetCLBZ or Open. Its first 16
 * columns match SJSZLDBF's ZL columns in order, start, width and decimals. ZTJCRQ, ZTZTBZ, ZTZYDH
 * and ZTBYBZ take the place of ZLTXBZ and ZLBYBZ.
 */
using MISAREN.Log;

namespace MISAREN.DCOM.DBFile
{
    public class SJSZTDBF : DBF
	{
        public SJSZTDBF(string dbfpath)
            : base(dbfpath)
		{
            // Replaces any inherited list. The four extra columns continue the back-to-back starts
            // from 110: 110+8=118, 118+40=158, 158+3=161.
            _FieldMustExist = new System.Collections.ArrayList();
            _FieldMustExist.Add(new FieldInfo("ZTXWDM", 'C', 1, 6, 0));
            _FieldMustExist.Add(new FieldInfo("ZTZQDM", 'C', 7, 6, 0));
            _FieldMustExist.Add(new FieldInfo("ZTGDDM", 'C', 13, 10, 0));
            _FieldMustExist.Add(new FieldInfo("ZTGFXZ", 'C', 23, 2, 0));
            _FieldMustExist.Add(new FieldInfo("ZTWTSL", 'N', 25, 12, 0));
            _FieldMustExist.Add(new FieldInfo("ZTYWLB", 'C', 37, 2, 0));
            _FieldMustExist.Add(new FieldInfo("ZTJSRQ", 'D', 39, 8, 0));
            _FieldMustExist.Add(new FieldInfo("ZTSFZL", 'C', 47, 3, 0));
            _FieldMustExist.Add(new FieldInfo("ZTHKFS", 'C', 50, 2, 0));
            _FieldMustExist.Add(new FieldInfo("ZTCJJG", 'N', 52, 9, 3));
            _FieldMustExist.Add(new FieldInfo("ZTWTJE", 'N', 61, 15, 3));
            _FieldMustExist.Add(new FieldInfo("ZTDFXW", 'C', 76, 6, 0));
            _FieldMustExist.Add(new FieldInfo("ZTDFDM", 'C', 82, 10, 0));
            _FieldMustExist.Add(new FieldInfo("ZTDFXZ", 'C', 92, 2, 0));
            _FieldMustExist.Add(new FieldInfo("ZTWTXH", 'C', 94, 8, 0));
            _FieldMustExist.Add(new FieldInfo("ZTWTRQ", 'D', 102, 8, 0));
            _FieldMustExist.Add(new FieldInfo("ZTJCRQ", 'D', 110, 8, 0));
            _FieldMustExist.Add(new FieldInfo("ZTZTBZ", 'C', 118, 40, 0));
            _FieldMustExist.Add(new FieldInfo("ZTZYDH", 'C', 158, 3, 0));
            _FieldMustExist.Add(new FieldInfo("ZTBYBZ", 'C', 161, 1, 0));
		}

        /// <summary>
        /// Same bounds rule as SJSZLDBF.GetRecord: null past the end, an empty array at the end,
        /// otherwise at most count rows.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = this.RecNum;
            if (recno > recnum)
            {
                return null;
            }
            int readnum = (recnum - recno > count) ? count : (recnum - recno);
            SJSZTREC[] recs = new SJSZTREC[readnum];
            int i;
            for (i = 0; i < readnum; ++i)
            {
                recs[i] = new SJSZTREC();
            }
            GetRecord(recno, readnum, recs);

            return recs;
        }
    }
}

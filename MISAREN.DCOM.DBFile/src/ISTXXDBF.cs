/*
 * Reads a 41-field DBF file as ISTXXREC objects and adds two scans over its XXSQLS column. The
 * constructor lists the layout, and GetRecord clamps a requested range to RecNum and passes a
 * typed array to the base overload. IndexOfRecord and GetMaxStreamNo call GetRecord once per row
 * they visit, so each scan costs one single-record read per row, and both pass over a blank or
 * unparsable XXSQLS.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
    public class ISTXXDBF : DBF
    {

        public int LastISTXXID = -1;


        public ISTXXDBF(string dbfpath)
            : base(dbfpath)
        {

            // Type codes are the character values the inline notes show ('C' 67, 'N' 78, 'D' 68);
            // each third argument is the previous third plus the previous fourth (1+10=11,
            // 11+4=15), so the fields run back to back and end at position 735.
            _FieldMustExist.Add(new FieldInfo("XXJGBS", /*'C'*/ 67, 1, 10, 0));
            _FieldMustExist.Add(new FieldInfo("XXJYDM", /*'C'*/ 67, 11, 4, 0));
            _FieldMustExist.Add(new FieldInfo("XXSQLS", /*'N'*/ 78, 15, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXMXZH", /*'C'*/ 67, 23, 20, 0));
            _FieldMustExist.Add(new FieldInfo("XXDWMC", /*'C'*/ 67, 43, 200, 0));
            _FieldMustExist.Add(new FieldInfo("XXFSJE", /*'N'*/ 78, 243, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXHBDH", /*'C'*/ 67, 259, 3, 0));
            _FieldMustExist.Add(new FieldInfo("XXSKHH", /*'C'*/ 67, 262, 15, 0));
            _FieldMustExist.Add(new FieldInfo("XXSKZH", /*'C'*/ 67, 277, 30, 0));
            _FieldMustExist.Add(new FieldInfo("XXFKHH", /*'C'*/ 67, 307, 15, 0));
            _FieldMustExist.Add(new FieldInfo("XXFKZH", /*'C'*/ 67, 322, 30, 0));
            _FieldMustExist.Add(new FieldInfo("XXFKHM", /*'C'*/ 67, 352, 40, 0));
            _FieldMustExist.Add(new FieldInfo("XXFKTD", /*'C'*/ 67, 392, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXJZRQ", /*'D'*/ 68, 400, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXCXLS", /*'N'*/ 78, 408, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXBMMY", /*'C'*/ 67, 416, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXZYNR", /*'C'*/ 67, 424, 60, 0));
            _FieldMustExist.Add(new FieldInfo("XXSQRQ", /*'D'*/ 68, 484, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXSQSJ", /*'C'*/ 67, 492, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXDQYE", /*'N'*/78, 500, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXYEJS", /*'N'*/78, 516, 18, 2));
            _FieldMustExist.Add(new FieldInfo("XXRCYE", /*'N'*/78, 534, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXDJJE", /*'N'*/78, 550, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXKTJE", /*'N'*/78, 566, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXSKBS", /*'N'*/78, 582, 4, 0));
            _FieldMustExist.Add(new FieldInfo("XXSKJE", /*'N'*/78, 586, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXCSBS", /*'N'*/78, 602, 4, 0));
            _FieldMustExist.Add(new FieldInfo("XXCSJE", /*'N'*/78, 606, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXFKBS", /*'N'*/78, 622, 4, 0));
            _FieldMustExist.Add(new FieldInfo("XXFKJE", /*'N'*/78, 626, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXCFBS", /*'N'*/78, 642, 4, 0));
            _FieldMustExist.Add(new FieldInfo("XXCFJE", /*'N'*/78, 646, 16, 2));
            _FieldMustExist.Add(new FieldInfo("XXXYLS", /*'N'*/78, 662, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXXYRQ", /*'D'*/68, 670, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXXYSJ", /*'C'*/67, 678, 8, 0));
            _FieldMustExist.Add(new FieldInfo("XXXYJG", /*'C'*/67, 686, 3, 0));
            _FieldMustExist.Add(new FieldInfo("XXCLBZ", /*'C'*/67, 689, 1, 0));
            _FieldMustExist.Add(new FieldInfo("XXBYZD", /*'C'*/67, 690, 6, 0));
            _FieldMustExist.Add(new FieldInfo("XXYWLB", /*'C'*/67, 696, 4, 0));
            _FieldMustExist.Add(new FieldInfo("XXBYZF", /*'C'*/67, 700, 20, 0));
            _FieldMustExist.Add(new FieldInfo("XXBYSZ", /*'N'*/78, 720, 16, 2));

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
            // With RecNum 10: recno 7, count 5 gives 10-7=3, not above 5, so 3 records; recno 2,
            // count 5 gives 8 > 5, so 5 records.
            if (rnum - recno > count)
                retcount = count;
            else
                retcount = rnum - recno;

            ISTXXREC[] rt = new ISTXXREC[retcount];

            for (int i = 0; i < retcount; i++)
                rt[i] = new ISTXXREC();

            base.GetRecord(recno, retcount, rt);

            return rt;
        }

        /// <summary>
        /// Returns the first index at or after startIndex whose XXSQLS equals lsNum, or -1.
        /// </summary>
        public int IndexOfRecord(int lsNum, int startIndex)
        {
            int recNum = RecNum;
            for (int i = startIndex; i < recNum; i++)
            {
                // For a nonnegative startIndex, i here is below RecNum, so the single-record read
                // through the override above returns an array of exactly one element.
                ISTXXREC rec = (ISTXXREC)GetRecord(i, 1)[0];
                int streamNo;
                // A padded value such as ' 12' matches lsNum 12; blank or non-numeric values fail
                // the parse and the scan moves on to the next record.
                if (int.TryParse(rec.XXSQLS.Trim(), out streamNo) && streamNo == lsNum)
                    return i;
            }
            // -1 also comes back at once when startIndex is at or past RecNum, since the loop body
            // never runs.
            return -1;
        }

        /// <summary>
        /// Returns the largest integer held in XXSQLS over all records, or -1 when there are no
        /// records or none parse; e.g. values '', '3', 'x', '7' give 7.
        /// </summary>
        public int GetMaxStreamNo()
        {
            int n = RecNum;

            if (n == 0) return -1;

            // Starting at -1 means a failed parse (t = -1) or any negative value never replaces
            // the maximum, so apart from -1 only values of 0 or more can be returned.
            int maxStreamNo = -1;

            for (int i = 0; i < n; i++)
            {
                ISTXXREC rec = (ISTXXREC)GetRecord(i, 1)[0];

                int t = -1;
                // Blank values skip the conversion; Convert.ToInt32 on a string accepts
                // surrounding spaces, so '  7' still parses, while text or values beyond the Int32
                // range throw and fall back to -1.
                if (rec.XXSQLS.Trim() != "")
                {
                    try
                    {
                        t = Convert.ToInt32(rec.XXSQLS);
                    }
                    catch (Exception)
                    {
                        t = -1;
                    }

                    if (t > maxStreamNo)
                        maxStreamNo = t;
                }
            }

            return maxStreamNo;
        }
    }
}

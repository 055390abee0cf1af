/*
 * Reads a fixed-layout DBF table of SX-prefixed rows for a WTDBF subclass. The constructor lists
 * the 38 columns the file must contain. GetRecord wraps requested rows in ISTSXREC objects, and
 * IndexOfRecord and GetMaxStreamNo call it one row at a time to search or scan SXSQLS. SetCLBZ and
 * GetCLBZ tie the flag to column SXCLBZ. Open uses GetCLBZ to tally rows by flag until it reaches
 * the first NOTSEND row.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
    public class ISTSXDBF : WTDBF
    {
        public ISTSXDBF(string dbfpath)
            : base(dbfpath)
        {
            // No fresh list is created first, so these entries add to whatever _FieldMustExist
            // already holds; SJSZLDBF and SJSZTDBF replace it instead. Each entry's third argument
            // equals the previous entry's third plus fourth (1+10=11, 11+4=15, 15+8=23), so the
            // columns sit back to back and the last, SXBYSZ at 672 with width 16, ends at 687. If
            // one width changes, every later start has to move to keep that pattern.
            _FieldMustExist.Add(new FieldInfo("SXJGBS", 'C', 1, 10, 0));
            _FieldMustExist.Add(new FieldInfo("SXJYDM", 'C', 11, 4, 0));
            // SXSQLS is declared numeric, width 8, no decimals, but ISTSXREC exposes it as text,
            // which is why the two search methods below parse it.
            _FieldMustExist.Add(new FieldInfo("SXSQLS", 'N', 15, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXMXZH", 'C', 23, 20, 0));
            // At width 200, SXDWMC is the widest column in this list.
            _FieldMustExist.Add(new FieldInfo("SXDWMC", 'C', 43, 200, 0));
            _FieldMustExist.Add(new FieldInfo("SXFSJE", 'N', 243, 16, 2));
            _FieldMustExist.Add(new FieldInfo("SXHBDH", 'C', 259, 3, 0));
            _FieldMustExist.Add(new FieldInfo("SXSKHH", 'C', 262, 15, 0));
            _FieldMustExist.Add(new FieldInfo("SXSKZH", 'C', 277, 30, 0));
            _FieldMustExist.Add(new FieldInfo("SXFKHH", 'C', 307, 15, 0));
            _FieldMustExist.Add(new FieldInfo("SXFKZH", 'C', 322, 30, 0));
            _FieldMustExist.Add(new FieldInfo("SXFKHM", 'C', 352, 40, 0));
            _FieldMustExist.Add(new FieldInfo("SXFKTD", 'C', 392, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXJZRQ", 'D', 400, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXCXLS", 'N', 408, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXBMMY", 'C', 416, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXZYNR", 'C', 424, 60, 0));
            _FieldMustExist.Add(new FieldInfo("SXSQRQ", 'D', 484, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXSQSJ", 'C', 492, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXDQYE", 'N', 500, 16, 2));
            _FieldMustExist.Add(new FieldInfo("SXYEJS", 'N', 516, 18, 2));
            _FieldMustExist.Add(new FieldInfo("SXSKBS", 'N', 534, 4, 0));
            _FieldMustExist.Add(new FieldInfo("SXSKJE", 'N', 538, 16, 2));
            _FieldMustExist.Add(new FieldInfo("SXCSBS", 'N', 554, 4, 0));
            _FieldMustExist.Add(new FieldInfo("SXCSJE", 'N', 558, 16, 2));
            _FieldMustExist.Add(new FieldInfo("SXFKBS", 'N', 574, 4, 0));
            _FieldMustExist.Add(new FieldInfo("SXFKJE", 'N', 578, 16, 2));
            _FieldMustExist.Add(new FieldInfo("SXCFBS", 'N', 594, 4, 0));
            _FieldMustExist.Add(new FieldInfo("SXCFJE", 'N', 598, 16, 2));
            _FieldMustExist.Add(new FieldInfo("SXXYLS", 'N', 614, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXXYRQ", 'D', 622, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXXYSJ", 'C', 630, 8, 0));
            _FieldMustExist.Add(new FieldInfo("SXXYJG", 'C', 638, 3, 0));
            // One character wide; this is the column SetCLBZ and GetCLBZ below address by name.
            _FieldMustExist.Add(new FieldInfo("SXCLBZ", 'C', 641, 1, 0));
            _FieldMustExist.Add(new FieldInfo("SXBYZD", 'C', 642, 6, 0));
            _FieldMustExist.Add(new FieldInfo("SXYWLB", 'C', 648, 4, 0));
            _FieldMustExist.Add(new FieldInfo("SXBYZF", 'C', 652, 20, 0));
            _FieldMustExist.Add(new FieldInfo("SXBYSZ", 'N', 672, 16, 2));
        }

        /// <summary>
        /// Returns the first index at or after startIndex whose SXSQLS equals lsNum, or -1.
        /// </summary>
        public int IndexOfRecord(int lsNum, int startIndex)
        {
            // RecNum is read once. Each pass fetches a single row through the GetRecord override,
            // which is why the cast to ISTSXREC holds. A blank or non-integer SXSQLS fails
            // TryParse and is skipped rather than ending the search. Example: rows " 7", "x", "7"
            // with lsNum 7 and startIndex 1 skip row 1 and return 2.
            int recNum = RecNum;
            for (int i = startIndex; i < recNum; i++)
            {
                ISTSXREC rec = (ISTSXREC)GetRecord(i, 1)[0];
                int streamNo;
                if (int.TryParse(rec.SXSQLS.Trim(), out streamNo) && streamNo == lsNum)
                    return i;
            }
            // Reached when no row from startIndex on matches, including when startIndex is at or
            // past RecNum and the loop never runs.
            return -1;
        }

        /// <summary>
        /// Returns the largest integer SXSQLS across all rows, or -1 when there are no rows or no
        /// row holds a value above -1. Example: "", " 12", "abc", "5" gives 12, because the blank
        /// is skipped and "abc" counts as -1.
        /// </summary>
        public int GetMaxStreamNo()
        {
            int recNum = RecNum;
            // The loop would also return -1 for an empty table, since max starts at -1.
            if (recNum == 0)
                return -1;
            int max = -1;
            for (int i = 0; i < recNum; i++)
            {
                ISTSXREC sxRec = (ISTSXREC)GetRecord(i, 1)[0];
                int streamNo = -1;
                // Blank values skip conversion. Any conversion failure, whether letters or a value
                // beyond the Int32 range, is caught and counted as -1, which can never raise max.
                if (sxRec.SXSQLS.Trim() != "")
                {
                    try
                    {
                        streamNo = Convert.ToInt32(sxRec.SXSQLS);
                    }
                    catch (Exception)
                    {
                        streamNo = -1;
                    }
                    if (streamNo > max)
                        max = streamNo;
                }
            }

            return max;
        }

        /// <summary>
        /// Creates ISTSXREC instances before calling the three-argument base GetRecord, so the
        /// array it fills holds typed records that callers may cast.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = this.RecNum;
            // Only a recno beyond RecNum returns null. A recno equal to RecNum gives readnum 0 and
            // an empty array.
            if (recno > recnum)
            {
                return null;
            }
            // readnum is the smaller of count and the rows left. With RecNum 10, recno 7 and count
            // 5, it is 3.
            int readnum = (recnum - recno > count) ? count : (recnum - recno);
            ISTSXREC[] recs = new ISTSXREC[readnum];
            int i;
            for (i = 0; i < readnum; ++i)
            {
                recs[i] = new ISTSXREC();
            }
            GetRecord(recno, readnum, recs);

            return recs;
        }

        /// <summary>
        /// A failed write throws, and the message gives the file path and recno + 1, so row 0 is
        /// reported as row 1.
        /// </summary>
        public override void SetCLBZ(int recno, byte clbz)
        {
            if (!SetCLBZ(recno, "SXCLBZ", clbz))
            {
                throw new Exception(string.Format("把数据库{0}第{1}条记录的字段SXCLBZ的值设置为{2}失败.",
                         this._DBFPath, recno + 1, clbz));
            }
        }

        /// <summary>
        /// Every failed read gives NULLCLBZ, so a caller cannot tell a failed read from a stored
        /// NULLCLBZ.
        /// </summary>
        public override byte GetCLBZ(int recno)
        {
            byte result = NULLCLBZ;
            if (GetCLBZ(recno, "SXCLBZ", ref result))
            {
                return result;
            }

            return NULLCLBZ;
        }

        /// <summary>
        /// A failed base open returns false with no counting. Otherwise rows are walked from the
        /// start: OK flags increment OKRecNum and any other flag increments BadRecNum. At the first
        /// NOTSEND row the method returns true, so later rows are never counted. Both counters are
        /// incremented here but not reset.
        /// </summary>
        public override bool Open()
        {
            if (!base.Open())
            {
                return false;
            }

            int recnum = this.RecNum;
            for (int i = 0; i < recnum; i++)
            {
                byte fBZ = GetCLBZ(i);
                if (fBZ == NOTSEND)
                {
                    return true;
                }
                else if (fBZ == OK)
                {
                    this.OKRecNum++;
                }
                else
                {
                    this.BadRecNum++;
                }
            }

            return true;
        }
    }
}

/*
 * Reads a fixed-layout DBF table of 18 ZL-prefixed columns as SJSZLREC rows, with ZLTXBZ as the
 * flag column of this WTDBF subclass. The constructor replaces _FieldMustExist with a new list of
 * required columns. GetRecord creates typed row objects and passes them to the three-argument base
 * GetRecord. SetCLBZ and GetCLBZ bind the flag to ZLTXBZ. Open counts flagged rows up to the first
 * NOTSEND row in the same way as ISTSXDBF.Open.
 */
using System;

using MISAREN.Log;

namespace MISAREN.DCOM.DBFile
{
    public class SJSZLDBF : WTDBF
	{
        public SJSZLDBF(string dbfpath)
            : base(dbfpath)
		{
            // The new list drops anything the base constructor put in _FieldMustExist, leaving
            // only these 18 entries. Starts run back to back (1+6=7, 7+6=13, …, 102+8=110,
            // 110+1=111), ending with ZLBYBZ at 111.
            _FieldMustExist = new System.Collections.ArrayList();
            _FieldMustExist.Add(new FieldInfo("ZLXWDM", 'C', 1, 6, 0));
            _FieldMustExist.Add(new FieldInfo("ZLZQDM", 'C', 7, 6, 0));
            _FieldMustExist.Add(new FieldInfo("ZLGDDM", 'C', 13, 10, 0));
            _FieldMustExist.Add(new FieldInfo("ZLGFXZ", 'C', 23, 2, 0));
            _FieldMustExist.Add(new FieldInfo("ZLWTSL", 'N', 25, 12, 0));
            _FieldMustExist.Add(new FieldInfo("ZLYWLB", 'C', 37, 2, 0));
            _FieldMustExist.Add(new FieldInfo("ZLJSRQ", 'D', 39, 8, 0));
            _FieldMustExist.Add(new FieldInfo("ZLSFZL", 'C', 47, 3, 0));
            _FieldMustExist.Add(new FieldInfo("ZLHKFS", 'C', 50, 2, 0));
            // ZLCJJG and ZLWTJE are the only entries with decimals, three each.
            _FieldMustExist.Add(new FieldInfo("ZLCJJG", 'N', 52, 9, 3));
            _FieldMustExist.Add(new FieldInfo("ZLWTJE", 'N', 61, 15, 3));
            _FieldMustExist.Add(new FieldInfo("ZLDFXW", 'C', 76, 6, 0));
            _FieldMustExist.Add(new FieldInfo("ZLDFDM", 'C', 82, 10, 0));
            _FieldMustExist.Add(new FieldInfo("ZLDFXZ", 'C', 92, 2, 0));
            _FieldMustExist.Add(new FieldInfo("ZLWTXH", 'C', 94, 8, 0));
            _FieldMustExist.Add(new FieldInfo("ZLWTRQ", 'D', 102, 8, 0));
            _FieldMustExist.Add(new FieldInfo("ZLTXBZ", 'C', 110, 1, 0));
            _FieldMustExist.Add(new FieldInfo("ZLBYBZ", 'C', 111, 1, 0));
		}

        public override Record[] GetRecord(int recno, int count)
        {
            SJSZLREC[] result = null;
            int recnum = this.RecNum;
            // A recno beyond RecNum returns null and a recno equal to it gives an empty array.
            // Otherwise readnum = min(count, RecNum − recno).
            if (recno > recnum)
            {
                return null;
            }
            int readnum = (recnum - recno > count) ? count : (recnum - recno);
            result = new SJSZLREC[readnum];
            int i;
            for (i = 0; i < readnum; ++i)
            {
                result[i] = new SJSZLREC();
            }
            GetRecord(recno, readnum, result);

            return result;
        }

        public override void SetCLBZ(int recno, byte clbz)
        {
            // ZLTXBZ, one character wide, is this table's flag column. The error message counts
            // rows from 1.
            if (!SetCLBZ(recno, "ZLTXBZ", clbz))
            {
                throw new Exception(string.Format("把数据库{0}第{1}条记录的字段ZLTXBZ的值设置为{2}失败.",
                         this._DBFPath, recno + 1, clbz));
            }
        }

        public override byte GetCLBZ(int recno)
        {
            byte result = NULLCLBZ;
            if (GetCLBZ(recno, "ZLTXBZ", ref result))
            {
                return result;
            }

            return NULLCLBZ;
        }

        /// <summary>
        /// Tallies OK and other flags only up to the first NOTSEND row, then returns true. A failed
        /// base open returns false with nothing counted.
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

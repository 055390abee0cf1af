/*
 * Declares the 35-column layout of a DBF file and adds status handling on top of WTDBF. GetRecord
 * wraps rows as ISTSXREC, and GetMaxStreamNo reads those rows to find the largest numeric SXSQLS
 * value. The status overrides send reads and writes to column SXCLBZ. Open relies on GetCLBZ to
 * tally OKRecNum and BadRecNum once the base class has opened the file.
 */
using System;

namespace MISAREN.DBFFile
{
    /// <summary>
    /// IST上行库文件类，继承了WTDBF。
    /// </summary>
    public class ISTSXDBF : WTDBF 
    {
        public ISTSXDBF(string dbfpath)
            : base(dbfpath)        	
        {            
            
            // Each column starts where the previous one ends (1+10=11, 11+4=15, up to 502+6=508),
            // so a row is 508 bytes. N columns whose last argument is 2 carry two decimal places,
            // and D columns are 8 wide.
            _FieldMustExist.Add(new FieldInfo("SXJGBS", (byte)'C', 1,     10 ,0));
            _FieldMustExist.Add(new FieldInfo("SXJYDM", (byte)'C', 11,    4 ,0));
            _FieldMustExist.Add(new FieldInfo("SXSQLS", (byte)'N', 15,    8,  0));
            _FieldMustExist.Add(new FieldInfo("SXMXZH", (byte)'C', 23,    20,  0));
            _FieldMustExist.Add(new FieldInfo("SXDWMC", (byte)'C', 43,    60,  0));
            _FieldMustExist.Add(new FieldInfo("SXFSJE", (byte)'N', 103,   16,  2));
            _FieldMustExist.Add(new FieldInfo("SXHBDH", (byte)'C', 119,   3,  0));
            _FieldMustExist.Add(new FieldInfo("SXSKHH", (byte)'C', 122,   15,  0));
            _FieldMustExist.Add(new FieldInfo("SXSKZH", (byte)'C', 137,   30,  0));
            _FieldMustExist.Add(new FieldInfo("SXFKHH", (byte)'C', 167,   15,  0));
            _FieldMustExist.Add(new FieldInfo("SXFKZH", (byte)'C', 182,   30,  0));
            _FieldMustExist.Add(new FieldInfo("SXFKHM", (byte)'C', 212,   40,  0));
            _FieldMustExist.Add(new FieldInfo("SXFKTD", (byte)'C', 252,   8,  0)); 
            _FieldMustExist.Add(new FieldInfo("SXJZRQ", (byte)'D', 260,   8,  0));
            _FieldMustExist.Add(new FieldInfo("SXCXLS", (byte)'N', 268,   8,  0));
            _FieldMustExist.Add(new FieldInfo("SXBMMY", (byte)'C', 276,   8,  0));
            _FieldMustExist.Add(new FieldInfo("SXZYNR", (byte)'C', 284,   60   , 0)); 
            _FieldMustExist.Add(new FieldInfo("SXSQRQ", (byte)'D', 344,   8 , 0));
            _FieldMustExist.Add(new FieldInfo("SXSQSJ", (byte)'C', 352,   8   , 0));
            _FieldMustExist.Add(new FieldInfo("SXDQYE", (byte)'N', 360,   16,  2));
            _FieldMustExist.Add(new FieldInfo("SXYEJS", (byte)'N', 376,   18,  2));
            _FieldMustExist.Add(new FieldInfo("SXSKBS", (byte)'N', 394,   4,  0));
            _FieldMustExist.Add(new FieldInfo("SXSKJE", (byte)'N', 398,   16,  2));
            _FieldMustExist.Add(new FieldInfo("SXCSBS", (byte)'N', 414,   4,  0));
            _FieldMustExist.Add(new FieldInfo("SXCSJE", (byte)'N', 418,   16,  2));
            _FieldMustExist.Add(new FieldInfo("SXFKBS", (byte)'N', 434,   4,  0));
            _FieldMustExist.Add(new FieldInfo("SXFKJE", (byte)'N', 438,   16,  2));
            _FieldMustExist.Add(new FieldInfo("SXCFBS", (byte)'N', 454,   4,  0));
            _FieldMustExist.Add(new FieldInfo("SXCFJE", (byte)'N', 458,   16,  2));
            _FieldMustExist.Add(new FieldInfo("SXXYLS", (byte)'N', 474,   8 , 0));
            _FieldMustExist.Add(new FieldInfo("SXXYRQ", (byte)'D', 482,   8,  0));
            _FieldMustExist.Add(new FieldInfo("SXXYSJ", (byte)'C', 490,   8,  0)); 
            _FieldMustExist.Add(new FieldInfo("SXXYJG", (byte)'C', 498,   3,  0));
            _FieldMustExist.Add(new FieldInfo("SXCLBZ", (byte)'C', 501,   1,  0));
            _FieldMustExist.Add(new FieldInfo("SXBYZD", (byte)'C', 502,   6,  0));

        }

        /// <summary>
        /// Returns the largest SXSQLS value that parses as an int, or -1 when the file is empty or
        /// no row parses. Rows are read one per GetRecord call. A blank value is skipped, and a
        /// non-numeric value becomes -1, which cannot raise the maximum. For the values 5, blank,
        /// abc and 12, the result is 12.
        /// </summary>
        public int GetMaxStreamNo()
        {

            int count = RecNum;
            if (count == 0) return -1;
            int maxlsh = -1;
            for (int i = 0; i < count; i++)
            {
                Record[] rec = GetRecord(i, 1);
                ISTSXREC rec2 = (ISTSXREC)rec[0];
                int lsh = -1;

                if (rec2.SXSQLS.Trim () !="")
                {
                    try
                    {
                        lsh = Convert.ToInt32(rec2.SXSQLS);
                    }
                    catch (Exception)
                    {
                        lsh = -1;
                    }

                    if (lsh > maxlsh)
                        maxlsh = lsh;
                }
            }
            return maxlsh;
        
        
        }

        /// <summary>
        /// Clips the request to the rows that exist. With 10 rows, recno 7 and count 5 give num =
        /// 3. recno 10 gives an empty array and recno 11 gives null. Fresh ISTSXREC objects are
        /// built first, so the base overload receives this file's record type and GetMaxStreamNo
        /// can cast them back.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = RecNum;
            if (recno > recnum) return null;

            int num = recnum - recno > count ? count : recnum - recno;
            ISTSXREC[] result = new ISTSXREC[num];
            for (int i = 0; i < num; i++)
                result[i] = new ISTSXREC();

            GetRecord(recno, num, (Record[])result);

            return (Record[])result;
        }

        public override void  SetCLBZ(int recno, byte clbz)
        {
            bool ret = SetCLBZ(recno, "SXCLBZ", clbz);
            // recno is zero-based, so the message adds 1 to report a one-based row number.
            if (!ret) throw new Exception(string.Format("把数据库{0}第{1}条记录的字段SXCLBZ的值设置为{2}失败.", _DBFPath, recno + 1, clbz));
        }


        public override byte GetCLBZ(int recno)
        {
            byte clbz = NULLCLBZ;
            // NULLCLBZ is both the fallback when the lookup fails and the initial value that the
            // ref argument requires.
            if (GetCLBZ(recno,"SXCLBZ",ref clbz)) return clbz;else return NULLCLBZ ;
        }

        /// <summary>
        /// After the base open succeeds, walks rows from the first and stops at the first NOTSEND
        /// status. Before that point, OK adds to OKRecNum and any other status adds to BadRecNum.
        /// For the statuses OK, OK, X, NOTSEND, OK, it adds 2 and 1, and the last row is never
        /// looked at.
        /// </summary>
        public override bool Open()
        {
            bool ret = base.Open();
            if (!ret) return false;

            int recnum = RecNum;
            for (int i = 0; i < recnum; i++)
            {
                byte clbz = GetCLBZ(i);

                if (clbz == NOTSEND ) break;

                if (clbz == OK)
                {
                    OKRecNum ++;
                }
                else
                {
                    BadRecNum ++;
                }
            }
    
            return true;
        }
        

    }



}

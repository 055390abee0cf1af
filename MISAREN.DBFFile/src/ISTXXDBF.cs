/*
 * Declares the 38-column layout of a DBF file and reads its rows as ISTXXREC objects. GetRecord
 * clips a requested range and wraps the rows. GetMaxStreamNo walks every row through GetRecord to
 * find the largest numeric XXSQLS value.
 */
using System;

namespace MISAREN.DBFFile
{
    /// <summary>
    /// IST下行库文件类，继承了DBF。
    /// </summary>
    public class ISTXXDBF : DBF
    {
        public int LastISTXXID = -1;
        public ISTXXDBF(string dbfpath)
            : base(dbfpath)        	
        {            
            // Offsets run back to back from 1 up to 550+6=556, which makes a 556-byte row. The
            // first 21 columns match the ISTSXDBF layout in position and width. After them,
            // XXRCYE, XXDJJE and XXKTJE push every later column 48 bytes further on.
            _FieldMustExist.Add(new FieldInfo("XXJGBS", (byte)'C', 1,     10 ,0));
            _FieldMustExist.Add(new FieldInfo("XXJYDM", (byte)'C', 11,    4 ,0));
            _FieldMustExist.Add(new FieldInfo("XXSQLS", (byte)'N', 15,    8,  0));
            _FieldMustExist.Add(new FieldInfo("XXMXZH", (byte)'C', 23,    20,  0));
            _FieldMustExist.Add(new FieldInfo("XXDWMC", (byte)'C', 43,    60,  0));
            _FieldMustExist.Add(new FieldInfo("XXFSJE", (byte)'N', 103,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXHBDH", (byte)'C', 119,   3,  0));
            _FieldMustExist.Add(new FieldInfo("XXSKHH", (byte)'C', 122,   15,  0));
            _FieldMustExist.Add(new FieldInfo("XXSKZH", (byte)'C', 137,   30,  0));
            _FieldMustExist.Add(new FieldInfo("XXFKHH", (byte)'C', 167,   15,  0));
            _FieldMustExist.Add(new FieldInfo("XXFKZH", (byte)'C', 182,   30,  0));
            _FieldMustExist.Add(new FieldInfo("XXFKHM", (byte)'C', 212,   40,  0));
            _FieldMustExist.Add(new FieldInfo("XXFKTD", (byte)'C', 252,   8 , 0));             
            _FieldMustExist.Add(new FieldInfo("XXJZRQ", (byte)'D', 260,   8,  0));
            _FieldMustExist.Add(new FieldInfo("XXCXLS", (byte)'N', 268,   8,  0));
            _FieldMustExist.Add(new FieldInfo("XXBMMY", (byte)'C', 276,   8,  0));
            _FieldMustExist.Add(new FieldInfo("XXZYNR", (byte)'C', 284,   60, 0));             
            _FieldMustExist.Add(new FieldInfo("XXSQRQ", (byte)'D', 344,   8 , 0));
            _FieldMustExist.Add(new FieldInfo("XXSQSJ", (byte)'C', 352,   8 , 0));             
            _FieldMustExist.Add(new FieldInfo("XXDQYE", (byte)'N', 360,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXYEJS", (byte)'N', 376,   18,  2));
            _FieldMustExist.Add(new FieldInfo("XXRCYE", (byte)'N', 394,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXDJJE", (byte)'N', 410,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXKTJE", (byte)'N', 426,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXSKBS", (byte)'N', 442,   4,  0));
            _FieldMustExist.Add(new FieldInfo("XXSKJE", (byte)'N', 446,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXCSBS", (byte)'N', 462,   4,  0));
            _FieldMustExist.Add(new FieldInfo("XXCSJE", (byte)'N', 466,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXFKBS", (byte)'N', 482,   4,  0));
            _FieldMustExist.Add(new FieldInfo("XXFKJE", (byte)'N', 486,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXCFBS", (byte)'N', 502,   4,  0));
            _FieldMustExist.Add(new FieldInfo("XXCFJE", (byte)'N', 506,   16,  2));
            _FieldMustExist.Add(new FieldInfo("XXXYLS", (byte)'N', 522,   8 , 0));             
            _FieldMustExist.Add(new FieldInfo("XXXYRQ", (byte)'D', 530,   8,  0));
            _FieldMustExist.Add(new FieldInfo("XXXYSJ", (byte)'C', 538,   8,  0));
            _FieldMustExist.Add(new FieldInfo("XXXYJG", (byte)'C', 546,   3,  0));
            _FieldMustExist.Add(new FieldInfo("XXCLBZ", (byte)'C', 549,   1,  0));
            _FieldMustExist.Add(new FieldInfo("XXBYZD", (byte)'C', 550,   6,  0)); 

        }


        /// <summary>
        /// Returns min(count, RecNum - recno) new ISTXXREC objects and gives the base overload that
        /// start and length. recno equal to RecNum gives an empty array, and anything larger gives
        /// null. For example, 4 rows with recno 1 and count 10 return 3 records.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = RecNum;
            if (recno > recnum) return null;

            int num = recnum - recno > count ? count : recnum - recno;
            ISTXXREC[] result = new ISTXXREC[num];
            for (int i = 0; i < num; i++)
                result[i] = new ISTXXREC();

            GetRecord(recno, num, (Record[])result);

            return (Record[])result;
        }


        /// <summary>
        /// Returns the largest XXSQLS value that Convert.ToInt32 accepts, or -1 when there are no
        /// rows or none parse. Blank values are skipped, and unparseable ones fall back to -1,
        /// which never beats the starting maximum. Each row costs one GetRecord call, so the work
        /// grows with the row count.
        /// </summary>
        public int GetMaxStreamNo()
        {
            int count = RecNum;
            if (count == 0) return -1;
            int maxlsh = -1;
            for (int i = 0; i < count; i++)
            {
                Record[] rec = GetRecord(i, 1);
                // The cast relies on GetRecord above building ISTXXREC objects.
                ISTXXREC rec2 = (ISTXXREC)rec[0];
                int lsh = -1;

                if (rec2.XXSQLS.Trim() !="")
                {
                    try
                    {
                        // Leading and trailing spaces are accepted. Text with a decimal point or
                        // letters throws, and the exception is caught below.
                        lsh = Convert.ToInt32(rec2.XXSQLS);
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




    }
}

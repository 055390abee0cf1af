/*
 * Describes the required column layout of a DBF file and reads records from it as DSFMXREC
 * objects. The constructor registers every expected field in the inherited _FieldMustExist list.
 * GetRecord sizes a block of results, creates the record objects and passes them to the base class
 * overload to do the reading.
 */
namespace MISAREN.DCOM.DBFile
{
    public class DSFMXDBF : DBF
    {
        public DSFMXDBF(string dbfpath)
            :base(dbfpath)
        {
            // Entries are laid out back to back: each third argument is the previous third plus
            // the previous fourth, e.g. 1 + 18 = 19 here, ending at 954 + 17 = 971. Changing one
            // width shifts every later entry.
            _FieldMustExist.Add(new FieldInfo("MXSXH", 'N', 1, 18, 0));
            _FieldMustExist.Add(new FieldInfo("MXFFJS", 'C', 19, 06, 0));
            _FieldMustExist.Add(new FieldInfo("MXFFTG", 'C', 25, 06, 0));
            _FieldMustExist.Add(new FieldInfo("MXFTGM", 'C', 31, 100, 0));
            _FieldMustExist.Add(new FieldInfo("MXFFJY", 'C', 131, 06, 0));
            _FieldMustExist.Add(new FieldInfo("MXFJYM", 'C', 137, 100, 0));
            _FieldMustExist.Add(new FieldInfo("MXFFZH", 'C', 237, 20, 0));
            _FieldMustExist.Add(new FieldInfo("MXFZQM", 'C', 257, 100, 0));
            _FieldMustExist.Add(new FieldInfo("MXZQDM", 'C', 357, 08, 0));
            _FieldMustExist.Add(new FieldInfo("MXYWLB", 'C', 365, 04, 0));
            _FieldMustExist.Add(new FieldInfo("MXZHZQ", 'C', 369, 08, 0));
            _FieldMustExist.Add(new FieldInfo("MXSFJS", 'C', 377, 06, 0));
            _FieldMustExist.Add(new FieldInfo("MXSFTG", 'C', 383, 06, 0));
            _FieldMustExist.Add(new FieldInfo("MXSTGM", 'C', 389, 100, 0));
            _FieldMustExist.Add(new FieldInfo("MXSFJY", 'C', 489, 06, 0));
            _FieldMustExist.Add(new FieldInfo("MXSJYM", 'C', 495, 100, 0));
            _FieldMustExist.Add(new FieldInfo("MXSFZH", 'C', 595, 20, 0));
            _FieldMustExist.Add(new FieldInfo("MXSZQM", 'C', 615, 100, 0));
            _FieldMustExist.Add(new FieldInfo("MXDDBH", 'C', 715, 24, 0));
            _FieldMustExist.Add(new FieldInfo("MXZXBH", 'C', 739, 16, 0));
            _FieldMustExist.Add(new FieldInfo("MXQTBH", 'C', 755, 30, 0));
            _FieldMustExist.Add(new FieldInfo("MXSFJE", 'N', 785, 17, 2));
            _FieldMustExist.Add(new FieldInfo("MXQTJE", 'N', 802, 17, 2));
            _FieldMustExist.Add(new FieldInfo("MXFFFY", 'N', 819, 17, 2));
            _FieldMustExist.Add(new FieldInfo("MXSFFY", 'N', 836, 17, 2));
            _FieldMustExist.Add(new FieldInfo("MXJYRQ", 'C', 853, 08, 0));
            _FieldMustExist.Add(new FieldInfo("MXQSRQ", 'C', 861, 08, 0));
            _FieldMustExist.Add(new FieldInfo("MXFSRQ", 'C', 869, 08, 0));
            _FieldMustExist.Add(new FieldInfo("MXYWLS", 'C', 877, 16, 0));
            _FieldMustExist.Add(new FieldInfo("MXJSZT", 'C', 893, 01, 0));
            _FieldMustExist.Add(new FieldInfo("MXBYZD1", 'C', 894, 30, 0));
            _FieldMustExist.Add(new FieldInfo("MXBYZD2", 'C', 924, 30, 0));
            _FieldMustExist.Add(new FieldInfo("MXBYZD3", 'N', 954, 17, 2));
        }
        
        public override Record[] GetRecord(int recno, int count)
        {
            int iDBFRecCount = this.RecNum;

            // A start equal to RecNum passes this check and yields an empty array, not null.
            if (recno > iDBFRecCount)
                return null;

            // Takes the smaller of count and the records left after recno; with RecNum 100, recno
            // 95 and count 10 this gives 5.
            int iRetRecCount = ((iDBFRecCount - recno) > count) ? count : (iDBFRecCount - recno);
			
            DSFMXREC[] recs= new DSFMXREC[iRetRecCount];
            for (int i = 0; i < iRetRecCount; i++)
            {
                recs[i] = new DSFMXREC();
            }
            // The array is still a DSFMXREC[] at runtime, so storing any other Record subtype into
            // retRecs would throw ArrayTypeMismatchException.
            Record[] retRecs = recs;			
            this.GetRecord(recno, iRetRecCount, retRecs);
            return retRecs;
        }

    }
}

/*
 * Describes a four-column character DBF table. CSZQKREC reads and writes a row's values by column
 * name, and CSZQKDBF lists the 26-byte layout and returns rows as CSZQKREC objects through
 * GetRecord.
 */
namespace MISAREN.DBFFile
{
    /// <summary>
    /// 财政库证券.dbf记录类.
    /// </summary>
    public class CSZQKREC : Record
    {
        public CSZQKREC()
        {
            AddField("ZQZQDH");
            AddField("ZQZQJC");
            AddField("ZQZQLB");
            AddField("ZQPYSX");
        }

        public string ZQZQDH
        {
            get { return GetValueAsString("ZQZQDH"); }
            set { SetValue("ZQZQDH", value); }
        }

        public string ZQZQJC
        {
            get { return GetValueAsString("ZQZQJC"); }
            set { SetValue("ZQZQJC", value); }
        }
        public string ZQZQLB
        {
            get { return GetValueAsString("ZQZQLB"); }
            set { SetValue("ZQZQLB", value); }
        }
        public string ZQPYSX
        {
            get { return GetValueAsString("ZQPYSX"); }
            set { SetValue("ZQPYSX", value); }
        }
    }


	/// <summary>
	/// 财政库证券.dbf
	/// </summary>
	public class CSZQKDBF : DBF
	{


		public CSZQKDBF(string dbfpath):base(dbfpath)
		{
			// Start positions chain from 1: 1+6=7, 7+12=19 and 19+2=21, and the last column ends
			// at 21+5=26.
			_FieldMustExist.Add(new FieldInfo("ZQZQDH", (byte)'C', 1,     6 ,0));
			_FieldMustExist.Add(new FieldInfo("ZQZQJC", (byte)'C', 7,     12 ,0));
			_FieldMustExist.Add(new FieldInfo("ZQZQLB", (byte)'C', 19,    2  , 0));  			
			_FieldMustExist.Add(new FieldInfo("ZQPYSX", (byte)'C', 21,    5  , 0));  			
		}


        /// <summary>
        /// recno equal to RecNum yields an empty array and a larger recno yields null. Otherwise it
        /// returns at most count records starting at recno, each a new CSZQKREC handed to the base
        /// overload.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = RecNum;
            if (recno > recnum) return null;

            int num = recnum - recno > count ? count : recnum - recno;
            CSZQKREC[] result = new CSZQKREC[num];
            for (int i = 0; i < num; i++)
                result[i] = new CSZQKREC();

            GetRecord(recno, num, (Record[])result);

            return result;
        }


	}
}

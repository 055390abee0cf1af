/*
 * Describes a three-column character DBF table. YWDMREC reads and writes row values by column
 * name, and YWDMDBF lists the expected 47-byte layout and returns rows as YWDMREC objects through
 * GetRecord.
 */
using System;


namespace MISAREN.DBFFile
{

	[Serializable]
	public class YWDMREC: Record
	{

		public YWDMREC()
		{
			AddField("YWDM");			
			AddField("YWSM");					
			AddField("YWBZ");			
		}

        public string YWDM
        {
            get { return GetValueAsString("YWDM"); }
            set { SetValue("YWDM", value); }
        }
        public string YWSM
        {
            get { return GetValueAsString("YWSM"); }
            set { SetValue("YWSM", value); }
        }
        /// <summary>
        /// This property is backed by column YWBZ, although the property itself is named YWBS.
        /// </summary>
        public string YWBS
        {
            get { return GetValueAsString("YWBZ"); }
            set { SetValue("YWBZ", value); }
        }	

	}


	/// <summary>
	/// 财政直连系统业务类型代码对照库.
	/// </summary>
	public class YWDMDBF : DBF
	{


		public YWDMDBF(string dbfpath):base(dbfpath)
		{
			// Start positions chain from 1: 1+4=5 and 5+40=45.
			_FieldMustExist.Add(new FieldInfo("YWDM", (byte)'C', 1,     4 ,0));
			_FieldMustExist.Add(new FieldInfo("YWSM", (byte)'C', 5,    40 ,0));								
			_FieldMustExist.Add(new FieldInfo("YWBZ", (byte)'C', 45,    2,  0));	
        }

        /// <summary>
        /// Returns null when recno is past the end; otherwise it returns at most count rows
        /// starting at recno.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = RecNum;
            if (recno > recnum) return null;

            int num = recnum - recno > count ? count : recnum - recno;
            YWDMREC[] result = new YWDMREC[num];
            for (int i = 0; i < num; i++)
                result[i] = new YWDMREC();

            GetRecord(recno, num, (Record[])result);

            return (Record[])result;
        }

	}
}

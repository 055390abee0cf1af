/*
 * Holds both the reader and the typed record for an eight-field character DBF layout. SJZJCSDBF
 * lists that layout in its constructor and, in GetRecord, sizes an array of SJZJCSREC to the
 * records left after recno, creates each element and hands the array to the base overload.
 * SJZJCSREC registers the same eight names, in the same order, and exposes each as a string
 * property keyed by that name.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// SJZJCSDBF DBF文件的操作类
	/// </summary>
	public class SJZJCSDBF:DBF
    {



        public SJZJCSDBF(string _dbfPath)
            : base(_dbfPath)
		{
			// Positions run back to back from 1: 1+2=3, 3+25=28, 28+60=88, and so on up to BYBZ, a
			// single character at 221.
			_FieldMustExist.Add(new FieldInfo("SJLB" ,/*'C'*/67, 1,2,0));
            _FieldMustExist.Add(new FieldInfo("ZJZH", /*'C'*/67, 3, 25, 0));
            _FieldMustExist.Add(new FieldInfo("ZHMC", /*'C'*/67, 28, 60, 0));
			_FieldMustExist.Add(new FieldInfo("HBDH" ,/*'C'*/67,88 , 3, 0));
			_FieldMustExist.Add(new FieldInfo("YHZH" ,/*'C'*/67, 91,30,0));
			_FieldMustExist.Add(new FieldInfo("KHMC" ,/*'C'*/67,121,60,0));
			_FieldMustExist.Add(new FieldInfo("YHMC" ,/*'C'*/67,181,40,0));
			_FieldMustExist.Add(new FieldInfo("BYBZ" ,/*'C'*/67,221,1,0));
		}

		/// <summary>
		/// 读取指定记录数的记录
		/// </summary>
		/// <param name="count">读取的记录数</param>
		/// <param name="recno">起始记录号, 从0记起</param>
		/// <returns>返回的记录集</returns>
		public override Record [] GetRecord(int recno, int count)
		{

			int rnum =RecNum;
		    
			// Returns null only when recno is past RecNum; recno equal to RecNum gives an empty
			// array.
			if(recno >rnum)return null;

			int retcount ;
			// With RecNum 8, recno 6 and count 5, 8-6=2 is not above 5, so two records come back;
			// recno 0 with the same count gives 8 > 5, so five.
			if(rnum - recno > count)
				retcount = count;
			else
				retcount = rnum - recno;

			SJZJCSREC [] rt = new SJZJCSREC[retcount];

		    for (int i=0;i< retcount;i++)
			    rt[i] =new SJZJCSREC();

			base.GetRecord(recno,retcount,rt);

		    return rt;
		}	
	}
	public class SJZJCSREC : Record 
	{
		
		public SJZJCSREC()
		{
            AddField("SJLB");
            AddField("ZJZH");
            AddField("ZHMC");
            AddField("HBDH");
            AddField("YHZH");
            AddField("KHMC");
            AddField("YHMC");
            AddField("BYBZ");
		}
        /// <summary>
        /// Every property here passes the same key to its getter and setter, so each field is read
        /// and written under one name.
        /// </summary>
        public string SJLB
        {
            get
            {
                return this.GetValueAsString("SJLB");
            }
            set
            {
                this.SetValue("SJLB", value);
            }
        }
        public string ZJZH
        {
            get
            {
                return this.GetValueAsString("ZJZH");
            }
            set
            {
                this.SetValue("ZJZH", value);
            }
        }
        public string ZHMC
        {
            get
            {
                return this.GetValueAsString("ZHMC");
            }
            set
            {
                this.SetValue("ZHMC", value);
            }
        }
        public string HBDH
        {
            get
            {
                return this.GetValueAsString("HBDH");
            }
            set
            {
                this.SetValue("HBDH", value);
            }
        }
        public string YHZH
        {
            get
            {
                return this.GetValueAsString("YHZH");
            }
            set
            {
                this.SetValue("YHZH", value);
            }
        }
        public string KHMC
        {
            get
            {
                return this.GetValueAsString("KHMC");
            }
            set
            {
                this.SetValue("KHMC", value);
            }
        }
        public string YHMC
        {
            get
            {
                return this.GetValueAsString("YHMC");
            }
            set
            {
                this.SetValue("YHMC", value);
            }
        }
        public string BYBZ
        {
            get
            {
                return this.GetValueAsString("BYBZ");
            }
            set
            {
                this.SetValue("BYBZ", value);
            }
        }
	}
}

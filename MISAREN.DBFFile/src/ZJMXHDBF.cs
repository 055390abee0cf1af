/*
 * Maps a 20-column DBF table onto ZJMXHREC rows. ZJMXHREC registers the column names and exposes
 * each one as a string property over GetValueAsString and SetValue. ZJMXHDBF lists the same 20
 * names, in the same order, with their types, positions and widths. Its GetRecord override returns
 * rows as ZJMXHREC objects.
 */
using System;


namespace MISAREN.DBFFile
{

	/// <summary>
	/// Binary serialization of this type also requires its base Record to be serializable.
	/// </summary>
	[Serializable]
	public class ZJMXHREC: Record
	{

		/// <summary>
		/// XHSQLS, XHJESX, XHJEXX, XHPZHM, XHFSJE and XHDQYE are N columns in ZJMXHDBF, yet their
		/// properties hand back text like every other column.
		/// </summary>
		public ZJMXHREC()
		{
			AddField("XHXWDM");			
			AddField("XHJYDM");					
			AddField("XHSQLS");		
			AddField("XHCXZH");		
			AddField("XHQSRQ");
			AddField("XHZZRQ");
			AddField("XHJESX");			
			AddField("XHJEXX");
			AddField("XHZJYT");			
			AddField("XHZDXW");			
			AddField("XHJZRQ");			
			AddField("XHMXZH");			
			AddField("XHDFZH");				
			AddField("XHZQDM");
			AddField("XHFSXW");			
			AddField("XHPZHM");
			AddField("XHFSJE");			
			AddField("XHDQYE");			
			AddField("XHTXXZ");
			AddField("XHBYZD");
		}

		public string XHXWDM
		{
			get{return GetValueAsString("XHXWDM");}
			set{SetValue("XHXWDM",value);}
		}	
		public string XHJYDM
		{
			get{return GetValueAsString("XHJYDM");}
			set{SetValue("XHJYDM",value);}
		}		
		public string XHSQLS
		{
			get{return GetValueAsString("XHSQLS");}
			set{SetValue("XHSQLS",value);}
		}
		
		public string XHCXZH
		{
			get{return GetValueAsString("XHCXZH");}
			set{SetValue("XHCXZH",value);}
		}
		public string XHQSRQ
		{
			get{return GetValueAsString("XHQSRQ");}
			set{SetValue("XHQSRQ",value);}
		}
		public string XHZZRQ
		{
			get{return GetValueAsString("XHZZRQ");}
			set{SetValue("XHZZRQ",value);}
		}	
		public string XHJESX
		{
			get{return GetValueAsString("XHJESX");}
			set{SetValue("XHJESX",value);}
		}			
		public string XHJEXX
		{
			get{return GetValueAsString("XHJEXX");}
			set{SetValue("XHJEXX",value);}
		}
		public string XHZJYT
		{
			get{return GetValueAsString("XHZJYT");}
			set{SetValue("XHZJYT",value);}
		}		
		public string XHZDXW
		{
			get{return GetValueAsString("XHZDXW");}
			set{SetValue("XHZDXW",value);}
		}		
		public string XHJZRQ
		{
			get{return GetValueAsString("XHJZRQ");}
			set{SetValue("XHJZRQ",value);}
		}

		public string XHMXZH
		{
			get{return GetValueAsString("XHMXZH");}
			set{SetValue("XHMXZH",value);}
		}	
		public string XHDFZH
		{
			get{return GetValueAsString("XHDFZH");}
			set{SetValue("XHDFZH",value);}
		}	
		public string XHZQDM
		{
			get{return GetValueAsString("XHZQDM");}
			set{SetValue("XHZQDM",value);}
		}	
		public string XHFSXW
		{
			get{return GetValueAsString("XHFSXW");}
			set{SetValue("XHFSXW",value);}
		}		
		public string XHPZHM
		{
			get{return GetValueAsString("XHPZHM");}
			set{SetValue("XHPZHM",value);}
		}
		public string XHFSJE
		{
			get{return GetValueAsString("XHFSJE");}
			set{SetValue("XHFSJE",value);}
		}		
		public string XHDQYE
		{
			get{return GetValueAsString("XHDQYE");}
			set{SetValue("XHDQYE",value);}
		}		
		public string XHTXXZ
		{
			get{return GetValueAsString("XHTXXZ");}
			set{SetValue("XHTXXZ",value);}
		}
		public string XHBYZD
		{
			get{return GetValueAsString("XHBYZD");}
			set{SetValue("XHBYZD",value);}
		}

	}


	/// <summary>
	/// 中介明细回库文件类，继承了DBF
	/// </summary>
	public class ZJMXHDBF : DBF
	{


		public ZJMXHDBF(string dbfpath):base(dbfpath)
		{
			// Positions chain from 1 with no gaps: 1+6=7, 7+4=11, and so on up to 195+6=201, so a
			// row is 201 bytes including the deletion flag. D columns are 8 wide. XHJESX, XHJEXX,
			// XHFSJE and XHDQYE carry two decimals.
			_FieldMustExist.Add(new FieldInfo("XHXWDM", (byte)'C', 1,     6 ,0));
			_FieldMustExist.Add(new FieldInfo("XHJYDM", (byte)'C', 7,     4 ,0));
			_FieldMustExist.Add(new FieldInfo("XHSQLS", (byte)'N', 11,    8 ,0));								
			_FieldMustExist.Add(new FieldInfo("XHCXZH", (byte)'C', 19,    20,  0));
			_FieldMustExist.Add(new FieldInfo("XHQSRQ", (byte)'D', 39,    8,  0));
			_FieldMustExist.Add(new FieldInfo("XHZZRQ", (byte)'D', 47,    8,  0));
			_FieldMustExist.Add(new FieldInfo("XHJESX", (byte)'N', 55,    16,  2));
			_FieldMustExist.Add(new FieldInfo("XHJEXX", (byte)'N', 71,    16,  2));
			_FieldMustExist.Add(new FieldInfo("XHZJYT", (byte)'C', 87,    4,  0));
			_FieldMustExist.Add(new FieldInfo("XHZDXW", (byte)'C', 91,    6,  0));
			_FieldMustExist.Add(new FieldInfo("XHJZRQ", (byte)'D', 97,    8,  0));
			// XHMXZH and XHDFZH are only 10 characters wide in this layout.
			_FieldMustExist.Add(new FieldInfo("XHMXZH", (byte)'C', 105,   10  , 0));  
			_FieldMustExist.Add(new FieldInfo("XHDFZH", (byte)'C', 115,   10  , 0));  
			_FieldMustExist.Add(new FieldInfo("XHZQDM", (byte)'C', 125,   6  , 0)); 
			_FieldMustExist.Add(new FieldInfo("XHFSXW", (byte)'C', 131,   6  , 0));  
			// XHPZHM is a numeric column with no decimals, unlike the character columns before it.
			_FieldMustExist.Add(new FieldInfo("XHPZHM", (byte)'N', 137,   10 , 0));  			
			_FieldMustExist.Add(new FieldInfo("XHFSJE", (byte)'N', 147,   16,  2));
			_FieldMustExist.Add(new FieldInfo("XHDQYE", (byte)'N', 163,   16,  2));
			_FieldMustExist.Add(new FieldInfo("XHTXXZ", (byte)'C', 179,   16,  0));
			_FieldMustExist.Add(new FieldInfo("XHBYZD", (byte)'C', 195,   6,  0));

		}

        /// <summary>
        /// Clips the range to min(count, RecNum - recno) and builds that many ZJMXHREC objects for
        /// the base overload. recno equal to RecNum gives an empty array, and a larger recno gives
        /// null. For example, 12 rows with recno 10 and count 5 return 2 records.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = RecNum;
            if (recno > recnum) return null;

            int num = recnum - recno > count ? count : recnum - recno;
            ZJMXHREC[] result = new ZJMXHREC[num];
            for (int i = 0; i < num; i++)
                result[i] = new ZJMXHREC();

            GetRecord(recno, num, (Record[])result);

            return (Record[])result;
        }


	}
}

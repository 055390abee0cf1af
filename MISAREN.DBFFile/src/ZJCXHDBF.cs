/*
 * Maps a DBF table onto ZJCXHREC rows. ZJCXHREC registers 21 column names and exposes each as a
 * string property that reads and writes through GetValueAsString and SetValue. ZJCXHDBF lists 19
 * expected columns with their types and positions. Its GetRecord override returns rows as ZJCXHREC
 * objects, so callers can cast elements back to that type.
 */
using System;


namespace MISAREN.DBFFile
{

	/// <summary>
	/// Binary serialization of this type also requires its base Record to be serializable, because
	/// the row values are held through base-class methods.
	/// </summary>
	[Serializable]
	public class ZJCXHREC: Record
	{

		/// <summary>
		/// XHSQLS and XHMXZH are registered here, but ZJCXHDBF's constructor does not list them.
		/// The other 19 names follow that list in the same order.
		/// </summary>
		public ZJCXHREC()
		{
			AddField("XHXWDM");			
			AddField("XHJYDM");					
			AddField("XHSQLS");		
			AddField("XHQSRQ");		
			AddField("XHJZRQ");
			AddField("XHMXZH");
			AddField("XHDWMC");			
			AddField("XHFSJE");
			AddField("XHHBDH");			
			AddField("XHSKHH");			
			AddField("XHSKZH");			
			AddField("XHFKHH");			
			AddField("XHFKZH");				
			AddField("XHFKTD");
			AddField("XHZYNR");			
			AddField("XHJYRQ");
			AddField("XHJYSJ");			
			AddField("XHJYLS");			
			AddField("XHZJBZ");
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
		
		public string XHQSRQ
		{
			get{return GetValueAsString("XHQSRQ");}
			set{SetValue("XHQSRQ",value);}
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
		public string XHDWMC
		{
			get{return GetValueAsString("XHDWMC");}
			set{SetValue("XHDWMC",value);}
		}			
		/// <summary>
		/// The amount comes back as text. The N column with two decimals is not converted to a
		/// number by this property.
		/// </summary>
		public string XHFSJE
		{
			get{return GetValueAsString("XHFSJE");}
			set{SetValue("XHFSJE",value);}
		}
		public string XHHBDH
		{
			get{return GetValueAsString("XHHBDH");}
			set{SetValue("XHHBDH",value);}
		}		
		public string XHSKHH
		{
			get{return GetValueAsString("XHSKHH");}
			set{SetValue("XHSKHH",value);}
		}		
		public string XHSKZH
		{
			get{return GetValueAsString("XHSKZH");}
			set{SetValue("XHSKZH",value);}
		}

		public string XHFKHH
		{
			get{return GetValueAsString("XHFKHH");}
			set{SetValue("XHFKHH",value);}
		}	
		public string XHFKZH
		{
			get{return GetValueAsString("XHFKZH");}
			set{SetValue("XHFKZH",value);}
		}	
		public string XHFKTD
		{
			get{return GetValueAsString("XHFKTD");}
			set{SetValue("XHFKTD",value);}
		}	
		public string XHZYNR
		{
			get{return GetValueAsString("XHZYNR");}
			set{SetValue("XHZYNR",value);}
		}		
		public string XHJYRQ
		{
			get{return GetValueAsString("XHJYRQ");}
			set{SetValue("XHJYRQ",value);}
		}
		public string XHJYSJ
		{
			get{return GetValueAsString("XHJYSJ");}
			set{SetValue("XHJYSJ",value);}
		}
		public string XHJYLS
		{
			get{return GetValueAsString("XHJYLS");}
			set{SetValue("XHJYLS",value);}
		}		
		public string XHZJBZ
		{
			get{return GetValueAsString("XHZJBZ");}
			set{SetValue("XHZJBZ",value);}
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
	/// 中介查询回库文件类，继承了DBF
	/// </summary>
	public class ZJCXHDBF : DBF
	{


		public ZJCXHDBF(string dbfpath):base(dbfpath)
		{
			// Positions chain from 1 without gaps: 1+6=7, 7+4=11, 11+8=19, and so on to 306+6=312.
			// That gives a 312-byte row, including the leading deletion-flag byte.
			_FieldMustExist.Add(new FieldInfo("XHXWDM", (byte)'C', 1,     6 ,0));
			_FieldMustExist.Add(new FieldInfo("XHJYDM", (byte)'C', 7,     4 ,0));
			_FieldMustExist.Add(new FieldInfo("XHQSRQ", (byte)'D', 11,    8 ,0));								
			_FieldMustExist.Add(new FieldInfo("XHJZRQ", (byte)'D', 19,    8,  0));
			_FieldMustExist.Add(new FieldInfo("XHDWMC", (byte)'C', 27,    60,  0));
			_FieldMustExist.Add(new FieldInfo("XHFSJE", (byte)'N', 87,    16,  2));
			_FieldMustExist.Add(new FieldInfo("XHHBDH", (byte)'C', 103,   3,  0));
			_FieldMustExist.Add(new FieldInfo("XHSKHH", (byte)'C', 106,   15,  0));
			_FieldMustExist.Add(new FieldInfo("XHSKZH", (byte)'C', 121,   30,  0));
			_FieldMustExist.Add(new FieldInfo("XHFKHH", (byte)'C', 151,   15,  0));
			_FieldMustExist.Add(new FieldInfo("XHFKZH", (byte)'C', 166,   30,  0));
			_FieldMustExist.Add(new FieldInfo("XHFKTD", (byte)'C', 196,   8 ,  0));  
			_FieldMustExist.Add(new FieldInfo("XHZYNR", (byte)'C', 204,   60   , 0)); 
			_FieldMustExist.Add(new FieldInfo("XHJYRQ", (byte)'D', 264,   8 , 0));			
			_FieldMustExist.Add(new FieldInfo("XHJYSJ", (byte)'C', 272,   8   , 0));
			_FieldMustExist.Add(new FieldInfo("XHJYLS", (byte)'N', 280,   8,  0));	
			_FieldMustExist.Add(new FieldInfo("XHZJBZ", (byte)'C', 288,   2,  0));
			_FieldMustExist.Add(new FieldInfo("XHTXXZ", (byte)'C', 290,   16,  0));
			_FieldMustExist.Add(new FieldInfo("XHBYZD", (byte)'C', 306,   6,  0));                 
		}

        /// <summary>
        /// Computes num = min(count, RecNum - recno), builds that many ZJCXHREC objects and passes
        /// them to the base overload with the same start. recno equal to RecNum returns an empty
        /// array, and a larger recno returns null. With 8 rows, recno 6 and count 5, two records
        /// come back.
        /// </summary>
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = RecNum;
            if (recno > recnum) return null;

            int num = recnum - recno > count ? count : recnum - recno;
            ZJCXHREC[] result = new ZJCXHREC[num];
            for (int i = 0; i < num; i++)
                result[i] = new ZJCXHREC();

            GetRecord(recno, num, (Record[])result);

            return (Record[])result;
        }


	}
}

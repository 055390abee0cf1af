/*
 * Maps fixed-layout dBase-style table files onto typed record objects. Each DBF subclass is built
 * from a file path and fills the inherited _FieldMustExist list with one FieldInfo per column it
 * needs. Its GetRecord override clamps the requested range, creates blank records of the matching
 * Record subclass, and passes them to the base three-argument GetRecord to be filled in place.
 * Every value then moves through the base Record's GetValueAsString and SetValue, keyed by column
 * name, so a name must be spelled identically in the layout, the record constructor and the
 * property. BJSBPREC also turns its eight-character BPWTRQ text into a DateTime. DSFMXREC declares
 * a further record shape with the same name-keyed access.
 */
using System;
using System.Collections;

using MISAREN.Log;
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// SJSXWREC 的摘要说明。
	/// </summary>
	public class SJSXWREC : Record
	{
		/// <summary>
		/// Registers the six names SJSXWDBF lists, in the same order. The properties below read and
		/// write by these exact strings.
		/// </summary>
		public SJSXWREC()
		{
			AddField("XWJSXW");
			AddField("XWXWMC");
			AddField("XWXWLB");
			AddField("XWZTBZ");
			AddField("XWFSRQ");
			AddField("XWBYBZ");
		}
		/// <summary>
		/// Each property is a thin pass-through to the base Record by column name. The getter
		/// returns text whatever type the file layout gives the column.
		/// </summary>
		public string XWJSXW
		{
			get
			{
				return GetValueAsString("XWJSXW");
			}
			set
			{
				SetValue("XWJSXW",value);
			}
		}
		public string XWXWMC
		{
			get
			{
				return GetValueAsString("XWXWMC");
			}
			set
			{
				SetValue("XWXWMC",value);
			}
		}
		public string XWXWLB
		{
			get
			{
				return GetValueAsString("XWXWLB");
			}
			set
			{
				SetValue("XWXWLB",value);
			}
		}
		public string XWZTBZ
		{
			get
			{
				return GetValueAsString("XWZTBZ");
			}
			set
			{
				SetValue("XWZTBZ",value);
			}
		}
		/// <summary>
		/// XWFSRQ is a 'D' column in SJSXWDBF but is handled here as a plain string, so any date
		/// parsing falls to the caller.
		/// </summary>
		public string XWFSRQ
		{
			get
			{
				return GetValueAsString("XWFSRQ");
			}
			set
			{
				SetValue("XWFSRQ",value);
			}
		}
		public string XWBYBZ
		{
			get
			{
				return GetValueAsString("XWBYBZ");
			}
			set
			{
				SetValue("XWBYBZ",value);
			}
		}
	}
	/// <summary>
	/// 结算席位数据文件
	/// </summary>
	public class SJSXWDBF : DBF
	{
		/// <summary>
		/// Appends to the list the base constructor left in _FieldMustExist, because Add is called
		/// without creating a list first. Each FieldInfo takes a name, a dBase type byte ('C'
		/// character, 'D' date, 'N' numeric), then three numbers. Each entry's third number is the
		/// previous entry's third plus its fourth (1+6=7, 7+42=49, 49+1=50, 50+1=51, 51+8=59), so
		/// the columns sit back to back with no gap or overlap.
		/// </summary>
		public SJSXWDBF(String dbfpath) : base(dbfpath)
		{
	

			//当前文件中 至少有指定的 字段列表

			
			_FieldMustExist.Add(new FieldInfo("XWJSXW",Convert.ToByte('C'),1,6,0));
			_FieldMustExist.Add(new FieldInfo("XWXWMC",Convert.ToByte('C'),7,42,0));
			_FieldMustExist.Add(new FieldInfo("XWXWLB",Convert.ToByte('C'),49,1,0));
			_FieldMustExist.Add(new FieldInfo("XWZTBZ",Convert.ToByte('C'),50,1,0));
			// XWFSRQ is the one 'D' column in this layout, eight wide like the 'D' columns of the
			// other layouts here.
			_FieldMustExist.Add(new FieldInfo("XWFSRQ",Convert.ToByte('D'),51,8,0));
			_FieldMustExist.Add(new FieldInfo("XWBYBZ",Convert.ToByte('C'),59,1,0));
		}
		/// <summary>
		/// Clamps the request to what remains: total is count when more than count records remain
		/// past recno, otherwise RecNum − recno. With RecNum 10, recno 4 and count 20, total is 6.
		/// With recno 10 it is 0 and an empty array comes back. Any recno above RecNum returns null
		/// rather than an array, so callers must handle both.
		/// </summary>
		public override Record[] GetRecord(int recno, int count)
		{
			// nNum holds a single read of RecNum, so the bound check and the size computed below
			// agree.
			int nNum = this.RecNum;
			if( recno > nNum ) return null;

			int total = (nNum -recno )>count?count:(nNum-recno);
			SJSXWREC[] recs = new SJSXWREC[total];
			// Every slot gets its own new SJSXWREC, so no element of the returned array is null.
			for(int i=0;i<total;i++)
				recs[i] = new SJSXWREC();
			// The base overload fills the prepared records in place. The typed array passes as
			// Record[] because C# arrays of a derived class convert to arrays of the base class.
			this.GetRecord(recno,total,recs);
			return recs;
		}
	}
	/// <summary>
	/// SJSXW2REC 的摘要说明。
	/// </summary>
	public class SJSXW2REC : Record
	{
		/// <summary>
		/// Same columns as SJSXWREC with XWZJJS registered first, matching the extra leading column
		/// in SJSXW2DBF's layout.
		/// </summary>
		public SJSXW2REC()
		{
			AddField("XWZJJS");
			AddField("XWJSXW");
			AddField("XWXWMC");
			AddField("XWXWLB");
			AddField("XWZTBZ");
			AddField("XWFSRQ");
			AddField("XWBYBZ");
		}
		/// <summary>
		/// XWZJJS is the only property this class has beyond those of SJSXWREC.
		/// </summary>
		public string XWZJJS
		{
			get
			{
				return GetValueAsString("XWZJJS");
			}
			set
			{
				SetValue("XWZJJS",value);
			}
		}
		public string XWJSXW
		{
			get
			{
				return GetValueAsString("XWJSXW");
			}
			set
			{
				SetValue("XWJSXW",value);
			}
		}
		public string XWXWMC
		{
			get
			{
				return GetValueAsString("XWXWMC");
			}
			set
			{
				SetValue("XWXWMC",value);
			}
		}
		public string XWXWLB
		{
			get
			{
				return GetValueAsString("XWXWLB");
			}
			set
			{
				SetValue("XWXWLB",value);
			}
		}
		public string XWZTBZ
		{
			get
			{
				return GetValueAsString("XWZTBZ");
			}
			set
			{
				SetValue("XWZTBZ",value);
			}
		}
		public string XWFSRQ
		{
			get
			{
				return GetValueAsString("XWFSRQ");
			}
			set
			{
				SetValue("XWFSRQ",value);
			}
		}
		public string XWBYBZ
		{
			get
			{
				return GetValueAsString("XWBYBZ");
			}
			set
			{
				SetValue("XWBYBZ",value);
			}
		}
	}
	/// <summary>
	/// 结算席位数据文件
	/// </summary>
	public class SJSXW2DBF : DBF
	{
		/// <summary>
		/// Same layout as SJSXWDBF with a six-wide XWZJJS column in front, so every later third
		/// number grows by 6: XWJSXW 1→7, XWXWMC 7→13, XWXWLB 49→55, XWZTBZ 50→56, XWFSRQ 51→57,
		/// XWBYBZ 59→65.
		/// </summary>
		public SJSXW2DBF(String dbfpath) : base(dbfpath)
		{
			//当前文件中 至少有指定的 字段列表

			
			_FieldMustExist.Add(new FieldInfo("XWZJJS",Convert.ToByte('C'),1,6,0));
			_FieldMustExist.Add(new FieldInfo("XWJSXW",Convert.ToByte('C'),7,6,0));
			_FieldMustExist.Add(new FieldInfo("XWXWMC",Convert.ToByte('C'),13,42,0));
			_FieldMustExist.Add(new FieldInfo("XWXWLB",Convert.ToByte('C'),55,1,0));
			_FieldMustExist.Add(new FieldInfo("XWZTBZ",Convert.ToByte('C'),56,1,0));
			_FieldMustExist.Add(new FieldInfo("XWFSRQ",Convert.ToByte('D'),57,8,0));
			_FieldMustExist.Add(new FieldInfo("XWBYBZ",Convert.ToByte('C'),65,1,0));
		}
		/// <summary>
		/// Same clamp and null-on-overrun rule as SJSXWDBF.GetRecord. Only the element type
		/// differs: SJSXW2REC, whose registered names fit this layout.
		/// </summary>
		public override Record[] GetRecord(int recno, int count)
		{
			int nNum = this.RecNum;
			if( recno > nNum ) return null;

			int total = (nNum -recno )>count?count:(nNum-recno);
			SJSXW2REC[] recs = new SJSXW2REC[total];
			for(int i=0;i<total;i++)
				recs[i] = new SJSXW2REC();
			this.GetRecord(recno,total,recs);
			return recs;
		}
	}
	public class BJSBPDBF : DBF
	{
		/// <summary>
		/// Replaces _FieldMustExist with a new ArrayList, discarding whatever the base constructor
		/// put there, so the list holds exactly these 14 entries. The third numbers run 1, 7, 13,
		/// 19, 29, 31, 43, 45, 51, 61, 63, 71, 79, 139, each the previous one plus its width, e.g.
		/// 79+60=139.
		/// </summary>
		public BJSBPDBF(String _dbfPath) : base(_dbfPath)
		{
			_FieldMustExist = new ArrayList();
			_FieldMustExist.Add(new FieldInfo("BPZJJS",Convert.ToByte('C'),1,6,0));
			_FieldMustExist.Add(new FieldInfo("BPXWDM",Convert.ToByte('C'),7,6,0));
			_FieldMustExist.Add(new FieldInfo("BPZQDM",Convert.ToByte('C'),13,6,0));
			_FieldMustExist.Add(new FieldInfo("BPGDDM",Convert.ToByte('C'),19,10,0));
			_FieldMustExist.Add(new FieldInfo("BPGFXZ",Convert.ToByte('C'),29,2,0));
			// BPWTGS is the only numeric column in this layout, 12 wide with 0 as its last value.
			_FieldMustExist.Add(new FieldInfo("BPWTGS",Convert.ToByte('N'),31,12,0));
			_FieldMustExist.Add(new FieldInfo("BPYWLB",Convert.ToByte('C'),43,2,0));
			_FieldMustExist.Add(new FieldInfo("BPDFXW",Convert.ToByte('C'),45,6,0));
			_FieldMustExist.Add(new FieldInfo("BPDFDM",Convert.ToByte('C'),51,10,0));
			_FieldMustExist.Add(new FieldInfo("BPDFXZ",Convert.ToByte('C'),61,2,0));
			_FieldMustExist.Add(new FieldInfo("BPWTXH",Convert.ToByte('C'),63,8,0));
			// BPWTRQ is an eight-wide 'D' column. BJSBPREC.GetTime slices its text as four, two
			// and two characters.
			_FieldMustExist.Add(new FieldInfo("BPWTRQ",Convert.ToByte('D'),71,8,0));
			_FieldMustExist.Add(new FieldInfo("BPBYZD",Convert.ToByte('C'),79,60,0));
			_FieldMustExist.Add(new FieldInfo("BPBYBZ",Convert.ToByte('C'),139,1,0));
		}
		/// <summary>
		/// Builds BJSBPREC objects, so records read through this reader expose GetTime as well as
		/// the column properties.
		/// </summary>
		public override Record[] GetRecord(int recno, int count)
		{
			int nNum = this.RecNum;
			if( recno > nNum ) return null;

			int total = (nNum -recno )>count?count:(nNum-recno);
			BJSBPREC[] recs = new BJSBPREC[total];
			for(int i=0;i<total;i++)
				recs[i] = new BJSBPREC();
			this.GetRecord(recno,total,recs);
			return recs;
		}

	}
	public class SJSJGDBF : DBF
	{
		/// <summary>
		/// Also starts a new list rather than appending. Its 49 entries run back to back from 1,
		/// ending with JGFJSM at 453 plus width 100 = 553, where the one-wide JGBYBZ starts. The
		/// last number is nonzero only on some 'N' columns, e.g. 2 on JGCJSL, 4 on JGCJJG, 9 on
		/// JGQSJG.
		/// </summary>
		public SJSJGDBF(String _dbfPath) : base(_dbfPath)
		{
			_FieldMustExist = new ArrayList();
			_FieldMustExist.Add(new FieldInfo("JGJSZH",Convert.ToByte('C'),1,6,0));
			_FieldMustExist.Add(new FieldInfo("JGBFZH",Convert.ToByte('C'),7,25,0));
			_FieldMustExist.Add(new FieldInfo("JGSJLX",Convert.ToByte('C'),32,2,0));
			_FieldMustExist.Add(new FieldInfo("JGYWLB",Convert.ToByte('C'),34,4,0));
			_FieldMustExist.Add(new FieldInfo("JGZQDM",Convert.ToByte('C'),38,8,0));
			_FieldMustExist.Add(new FieldInfo("JGJYDY",Convert.ToByte('C'),46,6,0));
			_FieldMustExist.Add(new FieldInfo("JGTGDY",Convert.ToByte('C'),52,6,0));
			_FieldMustExist.Add(new FieldInfo("JGZQZH",Convert.ToByte('C'),58,20,0));
			_FieldMustExist.Add(new FieldInfo("JGDDBH",Convert.ToByte('C'),78,24,0));
			_FieldMustExist.Add(new FieldInfo("JGYYB",Convert.ToByte('C'),102,4,0));
			_FieldMustExist.Add(new FieldInfo("JGZXBH",Convert.ToByte('C'),106,16,0));
			_FieldMustExist.Add(new FieldInfo("JGYWLSH",Convert.ToByte('C'),122,16,0));
			_FieldMustExist.Add(new FieldInfo("JGCJSL",Convert.ToByte('N'),138,15,2));
			_FieldMustExist.Add(new FieldInfo("JGQSSL",Convert.ToByte('N'),153,15,2));
			_FieldMustExist.Add(new FieldInfo("JGJSSL",Convert.ToByte('N'),168,15,2));
			_FieldMustExist.Add(new FieldInfo("JGCJJG",Convert.ToByte('N'),183,13,4));
			_FieldMustExist.Add(new FieldInfo("JGQSJG",Convert.ToByte('N'),196,18,9));
			_FieldMustExist.Add(new FieldInfo("JGXYJY",Convert.ToByte('C'),214,1,0));
			_FieldMustExist.Add(new FieldInfo("JGPCBS",Convert.ToByte('C'),215,1,0));
			_FieldMustExist.Add(new FieldInfo("JGZQLB",Convert.ToByte('C'),216,2,0));
			_FieldMustExist.Add(new FieldInfo("JGZQZL",Convert.ToByte('C'),218,2,0));
			_FieldMustExist.Add(new FieldInfo("JGGFXZ",Convert.ToByte('C'),220,2,0));
			_FieldMustExist.Add(new FieldInfo("JGJSFS",Convert.ToByte('C'),222,1,0));
			_FieldMustExist.Add(new FieldInfo("JGHBDH",Convert.ToByte('C'),223,3,0));
			_FieldMustExist.Add(new FieldInfo("JGQSBJ",Convert.ToByte('N'),226,17,2));
			_FieldMustExist.Add(new FieldInfo("JGYHS",Convert.ToByte('N'),243,12,2));
			_FieldMustExist.Add(new FieldInfo("JGJYJSF",Convert.ToByte('N'),255,12,2));
			_FieldMustExist.Add(new FieldInfo("JGJGGF",Convert.ToByte('N'),267,12,2));
			_FieldMustExist.Add(new FieldInfo("JGGHF",Convert.ToByte('N'),279,12,2));
			_FieldMustExist.Add(new FieldInfo("JGJSF",Convert.ToByte('N'),291,12,2));
			_FieldMustExist.Add(new FieldInfo("JGSXF",Convert.ToByte('N'),303,12,2));
			_FieldMustExist.Add(new FieldInfo("JGQSYJ",Convert.ToByte('N'),315,12,2));
			_FieldMustExist.Add(new FieldInfo("JGQTFY",Convert.ToByte('N'),327,12,2));
			_FieldMustExist.Add(new FieldInfo("JGZJJE",Convert.ToByte('N'),339,17,2));
			_FieldMustExist.Add(new FieldInfo("JGSFJE",Convert.ToByte('N'),356,18,2));
			_FieldMustExist.Add(new FieldInfo("JGJSBZ",Convert.ToByte('C'),374,1,0));
			_FieldMustExist.Add(new FieldInfo("JGZYDH",Convert.ToByte('C'),375,4,0));
			// Unlike the 'D' columns of the other layouts, the five eight-wide columns from JGCJRQ
			// to JGQTRQ are typed 'C'.
			_FieldMustExist.Add(new FieldInfo("JGCJRQ",Convert.ToByte('C'),379,8,0));
			_FieldMustExist.Add(new FieldInfo("JGQSRQ",Convert.ToByte('C'),387,8,0));
			_FieldMustExist.Add(new FieldInfo("JGJSRQ",Convert.ToByte('C'),395,8,0));
			_FieldMustExist.Add(new FieldInfo("JGFSRQ",Convert.ToByte('C'),403,8,0));
			_FieldMustExist.Add(new FieldInfo("JGQTRQ",Convert.ToByte('C'),411,8,0));
			_FieldMustExist.Add(new FieldInfo("JGSCDM",Convert.ToByte('C'),419,2,0));
			_FieldMustExist.Add(new FieldInfo("JGJYFS",Convert.ToByte('C'),421,2,0));
			_FieldMustExist.Add(new FieldInfo("JGZQDM2",Convert.ToByte('C'),423,8,0));
			_FieldMustExist.Add(new FieldInfo("JGTGDY2",Convert.ToByte('C'),431,6,0));
			_FieldMustExist.Add(new FieldInfo("JGDDBH2",Convert.ToByte('C'),437,16,0));
			_FieldMustExist.Add(new FieldInfo("JGFJSM",Convert.ToByte('C'),453,100,0));
			_FieldMustExist.Add(new FieldInfo("JGBYBZ",Convert.ToByte('C'),553,1,0));
		}
		/// <summary>
		/// Same clamp as the other readers, but the blank elements are SJSJGREC, whose 49
		/// registered names line up with the list built in the constructor above.
		/// </summary>
		public override Record[] GetRecord(int recno, int count)
		{
			int nNum = this.RecNum;
			if( recno > nNum ) return null;

			int total = (nNum -recno )>count?count:(nNum-recno);
			SJSJGREC[] recs = new SJSJGREC[total];
			for (int i=0;i<total;i++)
				recs[i] = new SJSJGREC();
			this.GetRecord(recno,total,recs);
			return recs;
		}
	}

	/// <summary>
	/// Only the constructor calls AddField, so the split of properties into two regions around it
	/// has no effect on column order. The properties only address fields by name.
	/// </summary>
	public class SJSJGREC : Record
	{
		#region
		public string JGJYDY
		{
			get
			{
				return this.GetValueAsString("JGJYDY");
			}
			set
			{
				SetValue("JGJYDY",value);
			}
		}
		public string JGTGDY
		{
			get
			{
				return this.GetValueAsString("JGTGDY");
			}
			set
			{
				SetValue("JGTGDY",value);
			}
		}
		public string JGZQZH
		{
			get
			{
				return this.GetValueAsString("JGZQZH");
			}
			set
			{
				SetValue("JGZQZH",value);
			}
		}
		public string JGDDBH
		{
			get
			{
				return this.GetValueAsString("JGDDBH");
			}
			set
			{
				SetValue( "JGDDBH" , value);
			}
		}
		public string JGZXBH
		{
			get
			{
				return this.GetValueAsString("JGZXBH");
			}
			set
			{
				SetValue("JGZXBH" , value);
			}
		}
		public string JGYWLSH
		{
			get
			{
				return GetValueAsString("JGYWLSH");
			}
			set
			{
				SetValue("JGYWLSH" , value);
			}
		}
		/// <summary>
		/// JGCJSL is an 'N' column in SJSJGDBF, yet it is read and written as text here, like every
		/// amount and price property in this class. Numeric conversion is left to the caller.
		/// </summary>
		public string JGCJSL
		{
			get
			{
				return GetValueAsString("JGCJSL");
			}
			set
			{
				SetValue("JGCJSL" , value);
			}
		}
		public string JGQSSL
		{
			get
			{
				return GetValueAsString("JGQSSL");
			}
			set
			{
				SetValue("JGQSSL" , value);
			}
		}
		public string JGJSSL
		{
			get
			{
				return GetValueAsString("JGJSSL");
			}
			set
			{
				SetValue("JGJSSL" , value);
			}
		}
		public string JGCJJG
		{
			get
			{
				return GetValueAsString("JGCJJG");
			}
			set
			{
				SetValue("JGCJJG" , value);
			}
		}
		public string JGQSJG
		{
			get
			{
				return GetValueAsString("JGQSJG");
			}
			set
			{
				SetValue("JGQSJG" , value);
			}
		}
		public string JGXYJY
		{
			get
			{
				return GetValueAsString("JGXYJY");
			}
			set
			{
				SetValue("JGXYJY" , value);
			}
		}
		public string JGPCBS
		{
			get
			{
				return GetValueAsString("JGPCBS");
			}
			set
			{
				SetValue("JGPCBS" , value);
			}
		}
		public string JGZQLB
		{
			get
			{
				return GetValueAsString("JGZQLB");
			}
			set
			{
				SetValue("JGZQLB" , value);
			}
		}
		public string JGGFXZ
		{
			get
			{
				return GetValueAsString("JGGFXZ");
			}
			set
			{
				SetValue("JGGFXZ" , value);
			}
		}
		public string JGJSFS
		{
			get
			{
				return GetValueAsString("JGJSFS");
			}
			set
			{
				SetValue("JGJSFS" , value);
			}
		}
		public string JGHBDH
		{
			get
			{
				return GetValueAsString("JGHBDH");
			}
			set
			{
				SetValue("JGHBDH" , value);
			}
		}
		public string JGQSBJ
		{
			get
			{
				return GetValueAsString("JGQSBJ");
			}
			set
			{
				SetValue("JGQSBJ" , value);
			}
		}
		public string JGYHS
		{
			get
			{
				return GetValueAsString("JGYHS");
			}
			set
			{
				SetValue("JGYHS" , value);
			}
		}
		public string JGJYJSF
		{
			get
			{
				return GetValueAsString("JGJYJSF");
			}
			set
			{
				SetValue("JGJYJSF" , value);
			}
		}
		public string JGJGGF
		{
			get
			{
				return GetValueAsString("JGJGGF");
			}
			set
			{
				SetValue("JGJGGF" , value);
			}
		}
		public string JGGHF
		{
			get
			{
				return GetValueAsString("JGGHF");
			}
			set
			{
				SetValue("JGGHF" , value);
			}
		}
		public string JGJSF
		{
			get
			{
				return GetValueAsString("JGJSF");
			}
			set
			{
				SetValue("JGJSF" , value);
			}
		}
		public string JGSXF
		{
			get
			{
				return GetValueAsString("JGSXF");
			}
			set
			{
				SetValue("JGSXF" , value);
			}
		}
		public string JGQSYJ
		{
			get
			{
				return GetValueAsString("JGQSYJ");
			}
			set
			{
				SetValue("JGQSYJ" , value);
			}
		}
		public string JGQTFY
		{
			get
			{
				return GetValueAsString("JGQTFY");
			}
			set
			{
				SetValue("JGQTFY" , value);
			}
		}
		public string JGZJJE
		{
			get
			{
				return GetValueAsString("JGZJJE");
			}
			set
			{
				SetValue("JGZJJE" , value);
			}
		}
		public string JGSFJE
		{
			get
			{
				return GetValueAsString("JGSFJE");
			}
			set
			{
				SetValue("JGSFJE" , value);
			}
		}
		public string JGJSBZ
		{
			get
			{
				return GetValueAsString("JGJSBZ");
			}
			set
			{
				SetValue("JGJSBZ" , value);
			}
		}
		public string JGZYDH
		{
			get
			{
				return GetValueAsString("JGZYDH");
			}
			set
			{
				SetValue("JGZYDH" , value);
			}
		}
		public string JGCJRQ
		{
			get
			{
				return GetValueAsString("JGCJRQ");
			}
			set
			{
				SetValue("JGCJRQ" , value);
			}
		}
		public string JGQSRQ
		{
			get
			{
				return GetValueAsString("JGQSRQ");
			}
			set
			{
				SetValue("JGQSRQ" , value);
			}
		}
		public string JGJSRQ
		{
			get
			{
				return GetValueAsString("JGJSRQ");
			}
			set
			{
				SetValue("JGJSRQ" , value);
			}
		}
		public string JGFSRQ
		{
			get
			{
				return GetValueAsString("JGFSRQ");
			}
			set
			{
				SetValue("JGFSRQ" , value);
			}
		}

		public string JGSCDM
		{
			get
			{
				return GetValueAsString("JGSCDM");
			}
			set
			{
				SetValue("JGSCDM" , value);
			}
		}
		public string JGJYFS
		{
			get
			{
				return GetValueAsString("JGJYFS");
			}
			set
			{
				SetValue("JGJYFS" , value);
			}
		}
		public string JGZQDM2
		{
			get
			{
				return GetValueAsString("JGZQDM2");
			}
			set
			{
				SetValue("JGZQDM2" , value);
			}
		}
		public string JGBYBZ
		{
			get
			{
				return GetValueAsString("JGBYBZ");
			}
			set
			{
				SetValue("JGBYBZ" , value);
			}
		}
		public string JGYYB
		{
			get
			{
				return GetValueAsString("JGYYB");
			}
			set
			{
				SetValue("JGYYB" , value);
			}
		}
		public string JGZQZL
		{
			get
			{
				return GetValueAsString("JGZQZL");
			}
			set
			{
				SetValue("JGZQZL" , value);
			}
		}
		public string JGQTRQ
		{
			get
			{
				return GetValueAsString("JGQTRQ");
			}
			set
			{
				SetValue("JGQTRQ" , value);
			}
		}
		public string JGTGDY2
		{
			get
			{
				return GetValueAsString("JGTGDY2");
			}
			set
			{
				SetValue("JGTGDY2" , value);
			}
		}
		public string JGDDBH2
		{
			get
			{
				return GetValueAsString("JGDDBH2");
			}
			set
			{
				SetValue("JGDDBH2" , value);
			}
		}
		public string JGFJSM
		{
			get
			{
				return GetValueAsString("JGFJSM");
			}
			set
			{
				SetValue("JGFJSM" , value);
			}
		}
		#endregion

		/// <summary>
		/// Registers the 49 names in exactly the order SJSJGDBF lists them, ending with JGBYBZ. A
		/// column added to one list needs the same spelling in the other and in its property.
		/// </summary>
		public SJSJGREC() : base()
		{
			this.AddField("JGJSZH");
			this.AddField("JGBFZH");
			this.AddField("JGSJLX");
			this.AddField("JGYWLB");
			this.AddField("JGZQDM");
			this.AddField("JGJYDY");
			this.AddField("JGTGDY");
			this.AddField("JGZQZH");
			this.AddField("JGDDBH");
			this.AddField("JGYYB");
			this.AddField("JGZXBH");
			this.AddField("JGYWLSH");
			this.AddField("JGCJSL");
			this.AddField("JGQSSL");
			this.AddField("JGJSSL");
			this.AddField("JGCJJG");
			this.AddField("JGQSJG");
			this.AddField("JGXYJY");
			this.AddField("JGPCBS");
			this.AddField("JGZQLB");
			this.AddField("JGZQZL");
			this.AddField("JGGFXZ");
			this.AddField("JGJSFS");
			this.AddField("JGHBDH");
			this.AddField("JGQSBJ");
			this.AddField("JGYHS");
			this.AddField("JGJYJSF");
			this.AddField("JGJGGF");
			this.AddField("JGGHF");
			this.AddField("JGJSF");
			this.AddField("JGSXF");
			this.AddField("JGQSYJ");
			this.AddField("JGQTFY");
			this.AddField("JGZJJE");
			this.AddField("JGSFJE");
			this.AddField("JGJSBZ");
			this.AddField("JGZYDH");
			this.AddField("JGCJRQ");
			this.AddField("JGQSRQ");
			this.AddField("JGJSRQ");
			this.AddField("JGFSRQ");
			this.AddField("JGQTRQ");
			this.AddField("JGSCDM");
			this.AddField("JGJYFS");
			this.AddField("JGZQDM2");
			this.AddField("JGTGDY2");
			this.AddField("JGDDBH2");
			this.AddField("JGFJSM");
			this.AddField("JGBYBZ");
		}
		#region
		/// <summary>
		/// The properties for the first five registered columns are declared after the constructor,
		/// but they address fields the same way as the rest.
		/// </summary>
		public string JGZQDM
		{
			get
			{
				return this.GetValueAsString("JGZQDM");
			}
			set
			{
				SetValue("JGZQDM",value);
			}
		}
		public string JGYWLB
		{
			get
			{
				return this.GetValueAsString("JGYWLB");
			}
			set
			{
				SetValue("JGYWLB",value);
			}
		}
		public string JGSJLX
		{
			get
			{
				return this.GetValueAsString("JGSJLX");
			}
			set
			{
				SetValue("JGSJLX",value);
			}
		}
		public string JGBFZH
		{
			get
			{
				return this.GetValueAsString("JGBFZH");
			}
			set
			{
				SetValue( "JGBFZH" , value);
			}
		}
		public string JGJSZH
		{
			get
			{
				return this.GetValueAsString("JGJSZH");
			}
			set
			{
				SetValue("JGJSZH" , value);
			}
		}
		#endregion
	}
	public class BJSBPREC : Record
	{
		/// <summary>
		/// Registers the 14 names of BJSBPDBF in the same order, so records from that reader carry
		/// every property below.
		/// </summary>
		public BJSBPREC() : base()
		{
			this.AddField("BPZJJS");
			this.AddField("BPXWDM");
			this.AddField("BPZQDM");
			this.AddField("BPGDDM");
			this.AddField("BPGFXZ");
			this.AddField("BPWTGS");
			this.AddField("BPYWLB");
			this.AddField("BPDFXW");
			this.AddField("BPDFDM");
			this.AddField("BPDFXZ");
			this.AddField("BPWTXH");
			this.AddField("BPWTRQ");
			this.AddField("BPBYZD");
			this.AddField("BPBYBZ");
		}

		/// <summary>
		/// Builds the date from BPWTRQ: characters 0–3 as year, 4–5 as month, 6–7 as day, with the
		/// time left at midnight. A null value makes Substring throw NullReferenceException and
		/// text shorter than eight characters makes it throw ArgumentOutOfRangeException.
		/// Non-digits make Convert.ToInt32 throw FormatException, and a month or day out of range
		/// makes the DateTime constructor throw.
		/// </summary>
		public override System.DateTime GetTime()
		{
			return new System.DateTime(Convert.ToInt32(BPWTRQ.Substring(0,4)),Convert.ToInt32(BPWTRQ.Substring(4,2)),Convert.ToInt32(BPWTRQ.Substring(6,2)));
		}
		#region
		public string BPZJJS
		{
			get
			{
				return this.GetValueAsString("BPZJJS");
			}
			set
			{
				SetValue("BPZJJS",value);
			}
		}
		public string BPXWDM
		{
			get
			{
				return this.GetValueAsString("BPXWDM");
			}
			set
			{
				SetValue("BPXWDM",value);
			}
		}
		public string BPZQDM
		{
			get
			{
				return this.GetValueAsString("BPZQDM");
			}
			set
			{
				SetValue( "BPZQDM" , value);
			}
		}
		public string BPGDDM
		{
			get
			{
				return this.GetValueAsString("BPGDDM");
			}
			set
			{
				SetValue("BPGDDM" , value);
			}
		}
		public string BPGFXZ
		{
			get
			{
				return GetValueAsString("BPGFXZ");
			}
			set
			{
				SetValue("BPGFXZ" , value);
			}
		}
		/// <summary>
		/// BPWTGS comes back as text even though its layout column is numeric.
		/// </summary>
		public string BPWTGS
		{
			get
			{
				return GetValueAsString("BPWTGS");
			}
			set
			{
				SetValue("BPWTGS" , value);
			}
		}
		public string BPYWLB
		{
			get
			{
				return GetValueAsString("BPYWLB");
			}
			set
			{
				SetValue("BPYWLB" , value);
			}
		}
		public string BPDFXW
		{
			get
			{
				return GetValueAsString("BPDFXW");
			}
			set
			{
				SetValue("BPDFXW" , value);
			}
		}
		public string BPDFDM
		{
			get
			{
				return GetValueAsString("BPDFDM");
			}
			set
			{
				SetValue("BPDFDM" , value);
			}
		}
		public string BPDFXZ
		{
			get
			{
				return GetValueAsString("BPDFXZ");
			}
			set
			{
				SetValue("BPDFXZ" , value);
			}
		}
		public string BPWTXH
		{
			get
			{
				return GetValueAsString("BPWTXH");
			}
			set
			{
				SetValue("BPWTXH" , value);
			}
		}
		/// <summary>
		/// GetTime parses this value, so a setter value not in the eight-digit form makes a later
		/// GetTime call throw.
		/// </summary>
		public string BPWTRQ
		{
			get
			{
				return GetValueAsString("BPWTRQ");
			}
			set
			{
				SetValue("BPWTRQ" , value);
			}
		}
		public string BPBYZD
		{
			get
			{
				return GetValueAsString("BPBYZD");
			}
			set
			{
				SetValue("BPBYZD" , value);
			}
		}
		public string BPBYBZ
		{
			get
			{
				return GetValueAsString("BPBYBZ");
			}
			set
			{
				SetValue("BPBYBZ" , value);
			}
		}
		#endregion


	}
	#region 成交记录数据包记录
	//以下是 数据包记录
	public class DSFMXREC : Record
	{
		/// <summary>
		/// Registers 33 names, each with a same-named string property below. Unlike BJSBPREC, this
		/// class overrides nothing from Record.
		/// </summary>
		public DSFMXREC() : base()
		{
			this.AddField("MXSXH");
			this.AddField("MXFFJS");
			this.AddField("MXFFTG");
			this.AddField("MXFTGM");
			this.AddField("MXFFJY");
			this.AddField("MXFJYM");
			this.AddField("MXFFZH");
			this.AddField("MXFZQM");
			this.AddField("MXZQDM");
			this.AddField("MXYWLB");
			this.AddField("MXZHZQ");
			this.AddField("MXSFJS");
			this.AddField("MXSFTG");
			this.AddField("MXSTGM");
			this.AddField("MXSFJY");
			this.AddField("MXSJYM");
			this.AddField("MXSFZH");
			this.AddField("MXSZQM");
			this.AddField("MXDDBH");
			this.AddField("MXZXBH");
			this.AddField("MXQTBH");
			this.AddField("MXSFJE");
			this.AddField("MXQTJE");
			this.AddField("MXFFFY");
			this.AddField("MXSFFY");
			this.AddField("MXJYRQ");
			this.AddField("MXQSRQ");
			this.AddField("MXFSRQ");
			this.AddField("MXYWLS");
			this.AddField("MXJSZT");
			this.AddField("MXBYZD1");
			this.AddField("MXBYZD2");
			this.AddField("MXBYZD3");
		}

		#region
		//以下是成员属性，因为在类中定义的 记录结构已经被规定，
		//因此这些属性中的 set ，get方法可以简化定义

		public string MXSXH
		{
			get
			{
				return GetValueAsString("MXSXH");
			}
			set
			{
				SetValue("MXSXH" , value);
			}
		}
		public string MXFFJS
		{
			get
			{
				return GetValueAsString("MXFFJS");
			}
			set
			{
				SetValue("MXFFJS" , value);
			}
		}
		public string MXFFTG
		{
			get
			{
				return GetValueAsString("MXFFTG");
			}
			set
			{
				SetValue("MXFFTG" , value);
			}
		}
		public string MXFTGM
		{
			get
			{
				return GetValueAsString("MXFTGM");
			}
			set
			{
				SetValue("MXFTGM" , value);
			}
		}
		public string MXFFJY
		{
			get
			{
				return GetValueAsString("MXFFJY");
			}
			set
			{
				SetValue("MXFFJY" , value);
			}
		}
		public string MXFJYM
		{
			get
			{
				return GetValueAsString("MXFJYM");
			}
			set
			{
				SetValue("MXFJYM" , value);
			}
		}
		public string MXFFZH
		{
			get
			{
				return GetValueAsString("MXFFZH");
			}
			set
			{
				SetValue("MXFFZH" , value);
			}
		}
		public string MXFZQM
		{
			get
			{
				return GetValueAsString("MXFZQM");
			}
			set
			{
				SetValue("MXFZQM" , value);
			}
		}
		public string MXZQDM
		{
			get
			{
				return GetValueAsString("MXZQDM");
			}
			set
			{
				SetValue("MXZQDM" , value);
			}
		}
		public string MXYWLB
		{
			get
			{
				return GetValueAsString("MXYWLB");
			}
			set
			{
				SetValue("MXYWLB" , value);
			}
		}
		public string MXZHZQ
		{
			get
			{
				return GetValueAsString("MXZHZQ");
			}
			set
			{
				SetValue("MXZHZQ" , value);
			}
		}
		public string MXSFJS
		{
			get
			{
				return GetValueAsString("MXSFJS");
			}
			set
			{
				SetValue("MXSFJS" , value);
			}
		}
		public string MXSFTG
		{
			get
			{
				return GetValueAsString("MXSFTG");
			}
			set
			{
				SetValue("MXSFTG" , value);
			}
		}
		public string MXSTGM
		{
			get
			{
				return GetValueAsString("MXSTGM");
			}
			set
			{
				SetValue("MXSTGM" , value);
			}
		}
		public string MXSFJY
		{
			get
			{
				return GetValueAsString("MXSFJY");
			}
			set
			{
				SetValue("MXSFJY" , value);
			}
		}
		public string MXSJYM
		{
			get
			{
				return GetValueAsString("MXSJYM");
			}
			set
			{
				SetValue("MXSJYM" , value);
			}
		}
		public string MXSFZH
		{
			get
			{
				return GetValueAsString("MXSFZH");
			}
			set
			{
				SetValue("MXSFZH" , value);
			}
		}
		public string MXSZQM
		{
			get
			{
				return GetValueAsString("MXSZQM");
			}
			set
			{
				SetValue("MXSZQM" , value);
			}
		}
		public string MXDDBH
		{
			get
			{
				return GetValueAsString("MXDDBH");
			}
			set
			{
				SetValue("MXDDBH" , value);
			}
		}
		public string MXZXBH
		{
			get
			{
				return GetValueAsString("MXZXBH");
			}
			set
			{
				SetValue("MXZXBH" , value);
			}
		}
		public string MXQTBH
		{
			get
			{
				return GetValueAsString("MXQTBH");
			}
			set
			{
				SetValue("MXQTBH" , value);
			}
		}
		public string MXSFJE
		{
			get
			{
				return GetValueAsString("MXSFJE");
			}
			set
			{
				SetValue("MXSFJE" , value);
			}
		}
		public string MXQTJE
		{
			get
			{
				return GetValueAsString("MXQTJE");
			}
			set
			{
				SetValue("MXQTJE" , value);
			}
		}
		public string MXFFFY
		{
			get
			{
				return GetValueAsString("MXFFFY");
			}
			set
			{
				SetValue("MXFFFY" , value);
			}
		}
		public string MXSFFY
		{
			get
			{
				return GetValueAsString("MXSFFY");
			}
			set
			{
				SetValue("MXSFFY" , value);
			}
		}
		/// <summary>
		/// MXJYRQ, MXQSRQ and MXFSRQ are plain text like every other property here; nothing in this
		/// class parses them.
		/// </summary>
		public string MXJYRQ
		{
			get
			{
				return GetValueAsString("MXJYRQ");
			}
			set
			{
				SetValue("MXJYRQ" , value);
			}
		}
		public string MXQSRQ
		{
			get
			{
				return GetValueAsString("MXQSRQ");
			}
			set
			{
				SetValue("MXQSRQ" , value);
			}
		}
		public string MXFSRQ
		{
			get
			{
				return GetValueAsString("MXFSRQ");
			}
			set
			{
				SetValue("MXFSRQ" , value);
			}
		}
		public string MXYWLS
		{
			get
			{
				return GetValueAsString("MXYWLS");
			}
			set
			{
				SetValue("MXYWLS" , value);
			}
		}
		public string MXJSZT
		{
			get
			{
				return GetValueAsString("MXJSZT");
			}
			set
			{
				SetValue("MXJSZT" , value);
			}
		}
		/// <summary>
		/// Each property string must match the name registered in the constructor; a differing
		/// string would address a field this record never added.
		/// </summary>
		public string MXBYZD1
		{
			get
			{
				return GetValueAsString("MXBYZD1");
			}
			set
			{
				SetValue("MXBYZD1" , value);
			}
		}
		public string MXBYZD2
		{
			get
			{
				return GetValueAsString("MXBYZD2");
			}
			set
			{
				SetValue("MXBYZD2" , value);
			}
		}
		public string MXBYZD3
		{
			get
			{
				return GetValueAsString("MXBYZD3");
			}
			set
			{
				SetValue("MXBYZD3" , value);
			}
		}
		#endregion
	}
	#endregion
}

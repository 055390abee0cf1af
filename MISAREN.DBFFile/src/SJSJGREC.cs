/*
 * Holds one record of the SJSJGDBF layout as named values and exposes each of its forty-three
 * fields as a string property. The constructor registers every field name with the base Record
 * through AddField. Each property then passes that same name to GetValueAsString or SetValue. So
 * the property, the AddField call and the SJSJGDBF entry must all spell a field the same way.
 * Decimal and date fields are read and written as text too, which leaves parsing to the caller.
 */
namespace MISAREN.DBFFile
{
	public class SJSJGREC:Record
	{
		/// <summary>
		/// Every accessor in this class has this shape: the getter returns GetValueAsString under
		/// the literal name and the setter passes the value to SetValue under it. A literal that
		/// differs from the AddField name no longer refers to the registered field.
		/// </summary>
		public string JGJYXW
		{
			get
			{
				return this.GetValueAsString("JGJYXW");
			}
			set
			{
				this.SetValue("JGJYXW",value);
			}
		}
		public string JGXWDM
		{
			get
			{
				return this.GetValueAsString("JGXWDM");
			}
			set
			{
				this.SetValue("JGXWDM",value);
			}
		}
		public string JGGDDM
		{
			get
			{
				return this.GetValueAsString("JGGDDM");
			}
			set
			{
				this.SetValue("JGGDDM",value);
			}
		}
		public string JGWTXH
		{
			get
			{
				return this.GetValueAsString("JGWTXH");
			}
			set
			{
				this.SetValue("JGWTXH",value);
			}
		}
		public string JGCJHM
		{
			get
			{
				return this.GetValueAsString("JGCJHM");
			}
			set
			{
				this.SetValue("JGCJHM",value);
			}
		}
		public string JGQSLS
		{
			get
			{
				return this.GetValueAsString("JGQSLS");
			}
			set
			{
				this.SetValue("JGQSLS",value);
			}
		}
		/// <summary>
		/// JGCJSL and the two properties after it are DBF_DECIMAL in SJSJGDBF with a zero fifth
		/// argument, yet they come back as strings. Convert them before doing arithmetic.
		/// </summary>
		public string JGCJSL
		{
			get
			{
				return this.GetValueAsString("JGCJSL");
			}
			set
			{
				this.SetValue("JGCJSL",value);
			}
		}
		public string JGQSSL
		{
			get
			{
				return this.GetValueAsString("JGQSSL");
			}
			set
			{
				this.SetValue("JGQSSL",value);
			}
		}
		public string JGJSSL
		{
			get
			{
				return this.GetValueAsString("JGJSSL");
			}
			set
			{
				this.SetValue("JGJSSL",value);
			}
		}
		/// <summary>
		/// JGCJJG and JGQSJG are declared 15 wide with 9 as the fifth argument. The string holds
		/// whatever text GetValueAsString produces, so callers must parse it themselves.
		/// </summary>
		public string JGCJJG
		{
			get
			{
				return this.GetValueAsString("JGCJJG");
			}
			set
			{
				this.SetValue("JGCJJG",value);
			}
		}
		public string JGQSJG
		{
			get
			{
				return this.GetValueAsString("JGQSJG");
			}
			set
			{
				this.SetValue("JGQSJG",value);
			}
		}
		public string JGXYJY
		{
			get
			{
				return this.GetValueAsString("JGXYJY");
			}
			set
			{
				this.SetValue("JGXYJY",value);
			}
		}
		public string JGPCBS
		{
			get
			{
				return this.GetValueAsString("JGPCBS");
			}
			set
			{
				this.SetValue("JGPCBS",value);
			}
		}
		public string JGZQLB
		{
			get
			{
				return this.GetValueAsString("JGZQLB");
			}
			set
			{
				this.SetValue("JGZQLB",value);
			}
		}
		public string JGGFXZ
		{
			get
			{
				return this.GetValueAsString("JGGFXZ");
			}
			set
			{
				this.SetValue("JGGFXZ",value);
			}
		}
		public string JGJSFS
		{
			get
			{
				return this.GetValueAsString("JGJSFS");
			}
			set
			{
				this.SetValue("JGJSFS",value);
			}
		}
		public string JGHBDH
		{
			get
			{
				return this.GetValueAsString("JGHBDH");
			}
			set
			{
				this.SetValue("JGHBDH",value);
			}
		}
		/// <summary>
		/// JGQSBJ through JGSFJE are eleven DBF_DECIMAL entries with 2 as the fifth argument and
		/// widths of 12, 17 or 18. All eleven are plain strings here.
		/// </summary>
		public string JGQSBJ
		{
			get
			{
				return this.GetValueAsString("JGQSBJ");
			}
			set
			{
				this.SetValue("JGQSBJ",value);
			}
		}
		public string JGYHS
		{
			get
			{
				return this.GetValueAsString("JGYHS");
			}
			set
			{
				this.SetValue("JGYHS",value);
			}
		}
		public string JGJYF
		{
			get
			{
				return this.GetValueAsString("JGJYF");
			}
			set
			{
				this.SetValue("JGJYF",value);
			}
		}
		public string JGJGGF
		{
			get
			{
				return this.GetValueAsString("JGJGGF");
			}
			set
			{
				this.SetValue("JGJGGF",value);
			}
		}
		public string JGGHF
		{
			get
			{
				return this.GetValueAsString("JGGHF");
			}
			set
			{
				this.SetValue("JGGHF",value);
			}
		}
		public string JGJSF
		{
			get
			{
				return this.GetValueAsString("JGJSF");
			}
			set
			{
				this.SetValue("JGJSF",value);
			}
		}
		public string JGSXF
		{
			get
			{
				return this.GetValueAsString("JGSXF");
			}
			set
			{
				this.SetValue("JGSXF",value);
			}
		}
		public string JGQSYJ
		{
			get
			{
				return this.GetValueAsString("JGQSYJ");
			}
			set
			{
				this.SetValue("JGQSYJ",value);
			}
		}
		public string JGQTFY
		{
			get
			{
				return this.GetValueAsString("JGQTFY");
			}
			set
			{
				this.SetValue("JGQTFY",value);
			}
		}
		public string JGZJJE
		{
			get
			{
				return this.GetValueAsString("JGZJJE");
			}
			set
			{
				this.SetValue("JGZJJE",value);
			}
		}
		public string JGSFJE
		{
			get
			{
				return this.GetValueAsString("JGSFJE");
			}
			set
			{
				this.SetValue("JGSFJE",value);
			}
		}
		public string JGJSBZ
		{
			get
			{
				return this.GetValueAsString("JGJSBZ");
			}
			set
			{
				this.SetValue("JGJSBZ",value);
			}
		}
		public string JGZYDH
		{
			get
			{
				return this.GetValueAsString("JGZYDH");
			}
			set
			{
				this.SetValue("JGZYDH",value);
			}
		}
		/// <summary>
		/// JGCJRQ, JGQSRQ, JGJSRQ and JGFSRQ are eight-wide DBF_DATE fields returned as raw text.
		/// Unlike BJSBPREC, this class defines no GetTime to turn one of them into a DateTime.
		/// </summary>
		public string JGCJRQ
		{
			get
			{
				return this.GetValueAsString("JGCJRQ");
			}
			set
			{
				this.SetValue("JGCJRQ",value);
			}
		}
		public string JGQSRQ
		{
			get
			{
				return this.GetValueAsString("JGQSRQ");
			}
			set
			{
				this.SetValue("JGQSRQ",value);
			}
		}
		public string JGJSRQ
		{
			get
			{
				return this.GetValueAsString("JGJSRQ");
			}
			set
			{
				this.SetValue("JGJSRQ",value);
			}
		}
		public string JGFSRQ
		{
			get
			{
				return this.GetValueAsString("JGFSRQ");
			}
			set
			{
				this.SetValue("JGFSRQ",value);
			}
		}
		public string JGSCDM
		{
			get
			{
				return this.GetValueAsString("JGSCDM");
			}
			set
			{
				this.SetValue("JGSCDM",value);
			}
		}
		public string JGJYFS
		{
			get
			{
				return this.GetValueAsString("JGJYFS");
			}
			set
			{
				this.SetValue("JGJYFS",value);
			}
		}
		/// <summary>
		/// JGZQDM2 is a separate field from JGZQDM. It is registered and declared in its own place
		/// near the end of the record.
		/// </summary>
		public string JGZQDM2
		{
			get
			{
				return this.GetValueAsString("JGZQDM2");
			}
			set
			{
				this.SetValue("JGZQDM2",value);
			}
		}
		public string JGBYBZ
		{
			get
			{
				return this.GetValueAsString("JGBYBZ");
			}
			set
			{
				this.SetValue("JGBYBZ",value);
			}
		}
		
		/// <summary>
		/// Registers all forty-three names in the order SJSJGDBF lists them. The properties for the
		/// first five, JGJSZH through JGZQDM, are declared after this constructor in reverse order,
		/// which has no effect because member order does not matter in C#.
		/// </summary>
		public SJSJGREC()
		{
			AddField("JGJSZH");
			AddField("JGBFZH");
			AddField("JGSJLX");
			AddField("JGYWLB");
			AddField("JGZQDM");
			AddField("JGJYXW");
			AddField("JGXWDM");
			AddField("JGGDDM");
			AddField("JGWTXH");
			AddField("JGCJHM");
			AddField("JGQSLS");
			AddField("JGCJSL");
			AddField("JGQSSL");
			AddField("JGJSSL");
			AddField("JGCJJG");
			AddField("JGQSJG");
			AddField("JGXYJY");
			AddField("JGPCBS");
			AddField("JGZQLB");
			AddField("JGGFXZ");
			AddField("JGJSFS");
			AddField("JGHBDH");
			AddField("JGQSBJ");
			AddField("JGYHS");
			AddField("JGJYF");
			AddField("JGJGGF");
			AddField("JGGHF");
			AddField("JGJSF");
			AddField("JGSXF");
			AddField("JGQSYJ");
			AddField("JGQTFY");
			AddField("JGZJJE");
			AddField("JGSFJE");
			AddField("JGJSBZ");
			AddField("JGZYDH");
			AddField("JGCJRQ");
			AddField("JGQSRQ");
			AddField("JGJSRQ");
			AddField("JGFSRQ");
			AddField("JGSCDM");
			AddField("JGJYFS");
			AddField("JGZQDM2");
			AddField("JGBYBZ");
		}
		/// <summary>
		/// The five properties from here on cover the first five fields of the record; they sit
		/// after the constructor but work like the rest.
		/// </summary>
		public string JGZQDM
		{
			get
			{
				return this.GetValueAsString("JGZQDM");
			}
			set
			{
				this.SetValue("JGZQDM",value);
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
				this.SetValue("JGYWLB",value);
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
				this.SetValue("JGSJLX",value);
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
				this.SetValue("JGBFZH",value);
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
				this.SetValue("JGJSZH",value);
			}
		}
	}
}

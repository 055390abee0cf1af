/*
 * Holds one record of the SJSXW2DBF layout and exposes its seven fields as string properties,
 * keyed by the names the constructor registers.
 */
namespace MISAREN.DBFFile
{
	public class SJSXW2REC:Record
	{
		/// <summary>
		/// These are the same seven names, in the same order, as SJSXW2DBF. XWFSRQ, a DBF_DATE
		/// field there, is read as plain text because this class has no GetTime.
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
		/// XWZJJS is the one field this record has beyond the SJSXWDBF layout.
		/// </summary>
		public string XWZJJS
		{
			get
			{
				return this.GetValueAsString("XWZJJS");
			}
			set
			{
				this.SetValue("XWZJJS",value);
			}
		}
		public string XWJSXW
		{
			get
			{
				return this.GetValueAsString("XWJSXW");
			}
			set
			{
				this.SetValue("XWJSXW",value);
			}
		}
		public string XWXWMC
		{
			get
			{
				return this.GetValueAsString("XWXWMC");
			}
			set
			{
				this.SetValue("XWXWMC",value);
			}
		}
		public string XWXWLB
		{
			get
			{
				return this.GetValueAsString("XWXWLB");
			}
			set
			{
				this.SetValue("XWXWLB",value);
			}
		}
		public string XWZTBZ
		{
			get
			{
				return this.GetValueAsString("XWZTBZ");
			}
			set
			{
				this.SetValue("XWZTBZ",value);
			}
		}
		public string XWFSRQ
		{
			get
			{
				return this.GetValueAsString("XWFSRQ");
			}
			set
			{
				this.SetValue("XWFSRQ",value);
			}
		}
		public string XWBYBZ
		{
			get
			{
				return this.GetValueAsString("XWBYBZ");
			}
			set
			{
				this.SetValue("XWBYBZ",value);
			}
		}
	}
}

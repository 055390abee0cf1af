namespace MISAREN.DBFFile
{
	public class SJSXWREC:Record
	{
		/// <summary>
		/// Registers the same column names the file declares, so each property below can find its
		/// value by name.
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
		/// Every column is read and written as a string, including the date column XWFSRQ, so
		/// callers parse values themselves.
		/// </summary>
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

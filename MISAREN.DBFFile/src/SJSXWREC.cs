/*
 * Wraps one row of a six-column table. The constructor registers the column names XWJSXW through
 * XWBYBZ with the base Record. Each property reads its column as a string through GetValueAsString
 * and writes it through SetValue under the same name.
 */
namespace MISAREN.DBFFile
{
	public class SJSXWREC: Record
	{

		/// <summary>
		/// Each property passes its own name as the column key, so renaming a column here means
		/// renaming its property strings too.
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

        public string XWJSXW
        {
            get { return GetValueAsString("XWJSXW"); }
            set { SetValue("XWJSXW", value); }
        }
        public string XWXWMC
        {
            get { return GetValueAsString("XWXWMC"); }
            set { SetValue("XWXWMC", value); }
        }
        public string XWXWLB
        {
            get { return GetValueAsString("XWXWLB"); }
            set { SetValue("XWXWLB", value); }
        }
        public string XWZTBZ
        {
            get { return GetValueAsString("XWZTBZ"); }
            set { SetValue("XWZTBZ", value); }
        }
        public string XWFSRQ
        {
            get { return GetValueAsString("XWFSRQ"); }
            set { SetValue("XWFSRQ", value); }
        }	
        public string XWBYBZ
        {
            get { return GetValueAsString("XWBYBZ"); }
            set { SetValue("XWBYBZ", value); }
        }		
	}
}

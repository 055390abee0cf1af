/*
 * Typed record for the SJTSXX layout: the constructor registers XXID, TSXX and BYZD on the Record
 * base, and each string property gets or sets the field of the same name, so these three keys must
 * stay in line with SJTSXXDBF.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// SJTSXX DBF文件中用到的结构
	/// </summary>
	public class SJTSXXREC:Record
	{
        public SJTSXXREC()
        {
            AddField("XXID");
            AddField("TSXX");
            AddField("BYZD");
        }
        public string XXID
        {
            get
            {
                return this.GetValueAsString("XXID");
            }
            set
            {
                this.SetValue("XXID", value);
            }
        }
        public string TSXX
        {
            get
            {
                return this.GetValueAsString("TSXX");
            }
            set
            {
                this.SetValue("TSXX", value);
            }
        }
        public string BYZD
        {
            get
            {
                return this.GetValueAsString("BYZD");
            }
            set
            {
                this.SetValue("BYZD", value);
            }
        }
	}
}

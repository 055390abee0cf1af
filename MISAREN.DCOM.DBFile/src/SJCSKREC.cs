/*
 * Typed record for the SJCSK layout: the constructor registers five field names on the Record
 * base, and each string property gets or sets one of them by name.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// SJCSK DBF文件中用到的结构
	/// </summary>
    public class SJCSKREC : Record
    {
        /// <summary>
        /// Registration follows the field order of SJCSKDBF, while the properties below appear in a
        /// different order; each property is tied to its field only by the string key it passes,
        /// not by where it is declared.
        /// </summary>
        public SJCSKREC()
        {
            AddField("SJLB");
            AddField("YWDM");
            AddField("YWMS");
            AddField("YWBZ");
            AddField("BYBZ");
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
        public string YWBZ
        {
            get
            {
                return this.GetValueAsString("YWBZ");
            }
            set
            {
                this.SetValue("YWBZ", value);
            }
        }
        public string YWMS
        {
            get
            {
                return this.GetValueAsString("YWMS");
            }
            set
            {
                this.SetValue("YWMS", value);
            }
        }
        public string YWDM
        {
            get
            {
                return this.GetValueAsString("YWDM");
            }
            set
            {
                this.SetValue("YWDM", value);
            }
        }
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
    }
}

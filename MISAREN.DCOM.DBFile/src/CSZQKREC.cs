/*
 * Typed record for the CSZQK layout, whose constructor registers four field names on the Record
 * base; each property is a string view of one field, read with GetValueAsString and written with
 * SetValue under the same key.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// CSZQK DBF文件中用到的结构
	/// </summary>
	public class CSZQKREC:Record
	{
        /// <summary>
        /// Keep these names in step with the layout in CSZQKDBF; the properties below look values
        /// up by these same strings.
        /// </summary>
        public CSZQKREC()
        {
            AddField("ZQZQDH");
            AddField("ZQZQJC");
            AddField("ZQZQLB");
            AddField("ZQPYSX");
        }
        public string ZQZQDH
        {
            get
            {
                return this.GetValueAsString("ZQZQDH");
            }
            set
            {
                this.SetValue("ZQZQDH", value);
            }
        }
        public string ZQZQJC
        {
            get
            {
                return this.GetValueAsString("ZQZQJC");
            }
            set
            {
                this.SetValue("ZQZQJC", value);
            }
        }
        public string ZQZQLB
        {
            get
            {
                return this.GetValueAsString("ZQZQLB");
            }
            set
            {
                this.SetValue("ZQZQLB", value);
            }
        }
        public string ZQPYSX
        {
            get
            {
                return this.GetValueAsString("ZQPYSX");
            }
            set
            {
                this.SetValue("ZQPYSX", value);
            }
        }
	}
}

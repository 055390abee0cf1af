/*
 * Typed record for the CSZHK layout: the constructor registers three field names on the Record
 * base, and each string property gets or sets one of them by its key.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// CSZHK DBF文件中用到的结构
	/// </summary>
	public class CSZHKREC:Record
	{
        public CSZHKREC()
        {
            AddField("ZHDWZH");
            AddField("ZHDWMC");
            AddField("ZHSSCS");
        }
        public string ZHDWZH
        {
            get
            {
                return this.GetValueAsString("ZHDWZH");
            }
            set
            {
                this.SetValue("ZHDWZH", value);
            }
        }
        public string ZHDWMC
        {
            get
            {
                return this.GetValueAsString("ZHDWMC");
            }
            set
            {
                this.SetValue("ZHDWMC", value);
            }
        }
        /// <summary>
        /// Named ZQZQLB, this property reads and writes the ZHSSCS key, the third name registered
        /// above.
        /// </summary>
        public string ZQZQLB
        {
            get
            {
                return this.GetValueAsString("ZHSSCS");
            }
            set
            {
                this.SetValue("ZHSSCS", value);
            }
        }
	}
}

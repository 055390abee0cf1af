/*
 * Typed, serializable record for the YWDM layout: the constructor registers YWDM, YWSM and YWBZ on
 * the Record base, and three string properties get or set those fields by key.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// YWDM DBF文件中用到的结构
	/// </summary>
	[Serializable()]
	public class YWDMREC:Record
	{
        public YWDMREC()
        {
            AddField("YWDM");
            AddField("YWSM");
            AddField("YWBZ");
        }

        /// <summary>
        /// The string keys must match the names registered in the constructor.
        /// </summary>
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
        public string YWSM
        {
            get
            {
                return this.GetValueAsString("YWSM");
            }
            set
            {
                this.SetValue("YWSM", value);
            }
        }
        /// <summary>
        /// Named YWBS, this property reads and writes the YWBZ key registered in the constructor.
        /// </summary>
        public string YWBS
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
	}
}

/*
 * Represents one row of a table as a record keyed by field name. The constructor registers 18
 * field names with the Record base. Each property is a string view of one field, read and written
 * through that same name. GetTime builds a DateTime from the ZLWTRQ string.
 */
using System;


namespace MISAREN.DCOM.DBFile
{
    /// <summary>
    /// SJSZLREC 的摘要说明。
    /// </summary>
    public class SJSZLREC:Record
    {
        public SJSZLREC()
        {
            // The constructor registers 14 names, then a group of 4 more, 18 in all. The property
            // accessors below must use these exact strings, because every lookup is by name.
            AddField("ZLXWDM");
            AddField("ZLZQDM");
            AddField("ZLGDDM");
            AddField("ZLGFXZ");
            AddField("ZLWTSL");
            AddField("ZLYWLB");
            AddField("ZLJSRQ");
            AddField("ZLSFZL");
            AddField("ZLHKFS");
            AddField("ZLCJJG");
            AddField("ZLWTJE");
            AddField("ZLDFXW");
            AddField("ZLDFDM");
            AddField("ZLDFXZ");

            AddField("ZLWTXH");
            AddField("ZLWTRQ");
            AddField("ZLTXBZ");
            AddField("ZLBYBZ");

        }

        /// <summary>
        /// Each property has the same shape: the getter returns GetValueAsString for the field of
        /// the same name, and the setter passes the string to SetValue. Amounts and quantities such
        /// as ZLWTSL, ZLCJJG and ZLWTJE are therefore handled as strings, and the caller does any
        /// numeric conversion.
        /// </summary>
        public string ZLXWDM
        {
            get { return GetValueAsString("ZLXWDM"); }
            set { SetValue("ZLXWDM", value); }
        }

        public string ZLZQDM
        {
            get { return GetValueAsString("ZLZQDM"); }
            set { SetValue("ZLZQDM", value); }
        }

        public string ZLGDDM
        {
            get { return GetValueAsString("ZLGDDM"); }
            set { SetValue("ZLGDDM", value); }
        }

        public string ZLGFXZ
        {
            get { return GetValueAsString("ZLGFXZ"); }
            set { SetValue("ZLGFXZ", value); }
        }

        public string ZLWTSL
        {
            get { return GetValueAsString("ZLWTSL"); }
            set { SetValue("ZLWTSL", value); }
        }

        public string ZLYWLB
        {
            get { return GetValueAsString("ZLYWLB"); }
            set { SetValue("ZLYWLB", value); }
        }
		
        public string ZLJSRQ
        {
            get { return GetValueAsString("ZLJSRQ"); }
            set { SetValue("ZLJSRQ", value); }
        }
        public string ZLSFZL
        {
            get { return GetValueAsString("ZLSFZL"); }
            set { SetValue("ZLSFZL", value); }
        }
        public string ZLHKFS
        {
            get { return GetValueAsString("ZLHKFS"); }
            set { SetValue("ZLHKFS", value); }
        }
        public string ZLCJJG
        {
            get { return GetValueAsString("ZLCJJG"); }
            set { SetValue("ZLCJJG", value); }
        }
        public string ZLWTJE
        {
            get { return GetValueAsString("ZLWTJE"); }
            set { SetValue("ZLWTJE", value); }
        }
        public string ZLDFXW
        {
            get { return GetValueAsString("ZLDFXW"); }
            set { SetValue("ZLDFXW", value); }
        }

        public string ZLDFDM
        {
            get { return GetValueAsString("ZLDFDM"); }
            set { SetValue("ZLDFDM", value); }
        }

        public string ZLDFXZ
        {
            get { return GetValueAsString("ZLDFXZ"); }
            set { SetValue("ZLDFXZ", value); }
        }
		
        /// <summary>
        /// ZLWTXH belongs to the group of four fields registered after the first fourteen.
        /// </summary>
        public string ZLWTXH
        {
            get { return GetValueAsString("ZLWTXH"); }
            set { SetValue("ZLWTXH", value); }
        }
        /// <summary>
        /// GetTime reads this field and expects it to start with eight digits in year, month, day
        /// order.
        /// </summary>
        public string ZLWTRQ
        {
            get { return GetValueAsString("ZLWTRQ"); }
            set { SetValue("ZLWTRQ", value); }
        }
        public string ZLTXBZ
        {
            get { return GetValueAsString("ZLTXBZ"); }
            set { SetValue("ZLTXBZ", value); }
        }

        public string ZLBYBZ
        {
            get { return GetValueAsString("ZLBYBZ"); }
            set { SetValue("ZLBYBZ", value); }
        }

        /// <summary>
        /// The method splits ZLWTRQ at fixed positions: characters 0 to 3 give the year, 4 to 5 the
        /// month and 6 to 7 the day, and anything beyond the eighth character is ignored. A value
        /// shorter than eight characters throws ArgumentOutOfRangeException from Substring.
        /// Non-digits throw FormatException, and an impossible month or day throws from the
        /// DateTime constructor. The result carries no time of day.
        /// </summary>
        public override System.DateTime GetTime()
        {
            return new DateTime(Convert.ToInt32(this.ZLWTRQ.Substring(0, 4)), Convert.ToInt32(this.ZLWTRQ.Substring(4, 2)), Convert.ToInt32(this.ZLWTRQ.Substring(6, 2)));
        }
	}
}

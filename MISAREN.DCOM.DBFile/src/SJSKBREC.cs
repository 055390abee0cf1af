/*
 * Represents one row of the SJSKBDBF table as a record keyed by field name. The constructor
 * registers 35 field names with the Record base. Each property is a string view of one field,
 * looked up by that same name. GetTime builds a DateTime from KBHBRQ. The class is marked
 * Serializable, so it can go through .NET serialization along with whatever the Record base holds.
 */
using System;


namespace MISAREN.DCOM.DBFile
{
    /// <summary>
    /// SJSKBREC 的摘要说明。
    /// </summary>
    [Serializable ]
    public class SJSKBREC:Record
    {
        /// <summary>
        /// The constructor registers the same 35 names, in the same order, as the layout declared
        /// in SJSKBDBF. The property accessors below look fields up by these exact strings, so a
        /// renamed field has to change in both places.
        /// </summary>
        public SJSKBREC()
        {
            AddField("KBKHDH");
            AddField("KBGDDM");
            AddField("KBYWDH");
            AddField("KBGDXM");
            AddField("KBSFZH");
            AddField("KBSFJZ");
            AddField("KBZJLB");
            AddField("KBZZDM");
            AddField("KBZZJZ");
            AddField("KBZHLB");
            AddField("KBGDLB");
            AddField("KBGDXB");
            AddField("KBCSRQ");
            AddField("KBXLDM");
            AddField("KBZYXZ");
            AddField("KBGYSX");
            AddField("KBSSSX");
            AddField("KBZBSX");
            AddField("KBJGLB");
            AddField("KBDBXM");
            AddField("KBDBSF");
            AddField("KBTXDZ");
            AddField("KBYZBM");			
            AddField("KBGJDM");
            AddField("KBYDDH");
            AddField("KBDHHM");
            AddField("KBCZHM");
            AddField("KBDZYX");
            AddField("KBBZNR");
            AddField("KBPZSM");
            AddField("KBZYDH");
            AddField("KBYWRQ");
            AddField("KBHBRQ");
            AddField("KBWTXH");
            AddField("KBBYBZ");
        }

        /// <summary>
        /// Every property follows this pattern: the getter returns GetValueAsString for the field
        /// of the same name, and the setter passes the string to SetValue. Even fields declared as
        /// dates or codes in the table layout are exposed as strings. The properties are declared
        /// in a different order from the constructor, which does no harm because lookup is by name.
        /// </summary>
        public string KBYWRQ
        {
            get { return GetValueAsString("KBYWRQ"); }
            set { SetValue("KBYWRQ",value); }
        }
        /// <summary>
        /// KBPZSM is a one-character field in the table layout, but the property accepts any string
        /// and leaves any width check to SetValue.
        /// </summary>
        public string KBPZSM
        {
            get { return GetValueAsString("KBPZSM"); }
            set { SetValue("KBPZSM",value); }
        }
        public string KBBZNR
        {
            get { return GetValueAsString("KBBZNR"); }
            set { SetValue("KBBZNR",value); }
        }

        public string KBDZYX
        {
            get { return GetValueAsString("KBDZYX"); }
            set { SetValue("KBDZYX",value); }
        }
        public string KBYDDH
        {
            get { return GetValueAsString("KBYDDH"); }
            set { SetValue("KBYDDH",value); }
        }
        public string KBTXDZ
        {
            get { return GetValueAsString("KBTXDZ"); }
            set { SetValue("KBTXDZ",value); }
        }
        public string KBDBSF
        {
            get { return GetValueAsString("KBDBSF"); }
            set { SetValue("KBDBSF",value); }
        }
        public string KBDBXM
        {
            get { return GetValueAsString("KBDBXM"); }
            set { SetValue("KBDBXM",value); }
        }
        public string KBJGLB
        {
            get { return GetValueAsString("KBJGLB"); }
            set { SetValue("KBJGLB",value); }
        }
        public string KBZBSX
        {
            get { return GetValueAsString("KBZBSX"); }
            set { SetValue("KBZBSX",value); }
        }
        public string KBSSSX
        {
            get { return GetValueAsString("KBSSSX"); }
            set { SetValue("KBSSSX",value); }
        }
        public string KBGYSX
        {
            get { return GetValueAsString("KBGYSX"); }
            set { SetValue("KBGYSX",value); }
        }
        public string KBZYXZ
        {
            get { return GetValueAsString("KBZYXZ"); }
            set { SetValue("KBZYXZ",value); }
        }
        public string KBXLDM
        {
            get { return GetValueAsString("KBXLDM"); }
            set { SetValue("KBXLDM",value); }
        }
        public string KBCSRQ
        {
            get { return GetValueAsString("KBCSRQ"); }
            set { SetValue("KBCSRQ",value); }
        }
        public string KBGDXB
        {
            get { return GetValueAsString("KBGDXB"); }
            set { SetValue("KBGDXB",value); }
        }
        public string KBGDLB
        {
            get { return GetValueAsString("KBGDLB"); }
            set { SetValue("KBGDLB",value); }
        }
        public string KBZHLB
        {
            get { return GetValueAsString("KBZHLB"); }
            set { SetValue("KBZHLB",value); }
        }

        public string KBZZJZ
        {
            get { return GetValueAsString("KBZZJZ"); }
            set { SetValue("KBZZJZ",value); }
        }
        public string KBZZDM
        {
            get { return GetValueAsString("KBZZDM"); }
            set { SetValue("KBZZDM",value); }
        }
        public string KBSFJZ
        {
            get { return GetValueAsString("KBSFJZ"); }
            set { SetValue("KBSFJZ",value); }
        }

        /// <summary>
        /// KBKHDH is the first field of the layout, six characters wide from position 1.
        /// </summary>
        public string KBKHDH
        {
            get { return GetValueAsString("KBKHDH"); }
            set { SetValue("KBKHDH",value); }
        }

        public string KBGDDM
        {
            get { return GetValueAsString("KBGDDM"); }
            set { SetValue("KBGDDM",value); }
        }

        public string KBGDXM
        {
            get { return GetValueAsString("KBGDXM"); }
            set { SetValue("KBGDXM",value); }
        }

        public string KBSFZH
        {
            get { return GetValueAsString("KBSFZH"); }
            set { SetValue("KBSFZH",value); }
        }

        public string KBYWDH
        {
            get { return GetValueAsString("KBYWDH"); }
            set { SetValue("KBYWDH",value); }
        }

        public string KBYZBM
        {
            get { return GetValueAsString("KBYZBM"); }
            set { SetValue("KBYZBM",value); }
        }

        public string KBGJDM
        {
            get { return GetValueAsString("KBGJDM"); }
            set { SetValue("KBGJDM",value); }
        }

        public string KBDHHM
        {
            get { return GetValueAsString("KBDHHM"); }
            set { SetValue("KBDHHM",value); }
        }

        public string KBCZHM
        {
            get { return GetValueAsString("KBCZHM"); }
            set { SetValue("KBCZHM",value); }
        }

        public string KBZJLB
        {
            get { return GetValueAsString("KBZJLB"); }
            set { SetValue("KBZJLB",value); }
        }

        public string KBZYDH
        {
            get { return GetValueAsString("KBZYDH"); }
            set { SetValue("KBZYDH",value); }
        }

        /// <summary>
        /// GetTime reads this field and expects it to begin with eight digits in year, month, day
        /// order.
        /// </summary>
        public string KBHBRQ
        {
            get { return GetValueAsString("KBHBRQ"); }
            set { SetValue("KBHBRQ",value); }
        }

        /// <summary>
        /// SJSKBDBF.GetMaxStreamNo reads this field and takes characters 1 through 7 as the
        /// sequence number.
        /// </summary>
        public string KBWTXH
        {
            get { return GetValueAsString("KBWTXH"); }
            set { SetValue("KBWTXH",value); }
        }

        public string KBBYBZ
        {
            get { return GetValueAsString("KBBYBZ"); }
            set { SetValue("KBBYBZ",value); }
        }
        /// <summary>
        /// The method splits KBHBRQ at fixed positions: characters 0 to 3 give the year, 4 to 5 the
        /// month and 6 to 7 the day, and anything after the eighth character is ignored. A value
        /// shorter than eight characters throws ArgumentOutOfRangeException from Substring.
        /// Non-digits throw FormatException, and an impossible date such as month 13 throws from
        /// the DateTime constructor. No time of day is set, so the result is midnight.
        /// </summary>
        public override System.DateTime GetTime() 
        {
            return new DateTime(Convert.ToInt32(this.KBHBRQ.Substring(0,4)),Convert.ToInt32(this.KBHBRQ.Substring(4,2)),Convert.ToInt32(this.KBHBRQ.Substring(6,2)));
        }
	}
}

/*
 * Holds one row of the SX-prefixed table as named values, with a string property for each of its
 * 38 columns on top of the Record field store. The constructor registers the names in the same
 * order ISTSXDBF lists its columns. Every property reads through GetValueAsString and writes
 * through SetValue under that same name. GetTime turns the SXSQRQ text into a date, so a malformed
 * SXSQRQ makes that call throw. Instances are marked Serializable.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
    [Serializable]
    public class ISTSXREC : Record
    {
        /// <summary>
        /// Only names are registered here; types, widths and decimals live in ISTSXDBF's column
        /// list. Each property's key literal is one of these names, so renaming a column means
        /// changing the AddField call and both literals in its property.
        /// </summary>
        public ISTSXREC()
        {
            AddField("SXJGBS");
            AddField("SXJYDM");
            AddField("SXSQLS");
            AddField("SXMXZH");
            AddField("SXDWMC");
            AddField("SXFSJE");
            AddField("SXHBDH");
            AddField("SXSKHH");
            AddField("SXSKZH");
            AddField("SXFKHH");
            AddField("SXFKZH");
            AddField("SXFKHM");
            AddField("SXFKTD");
            AddField("SXJZRQ");
            AddField("SXCXLS");
            AddField("SXBMMY");
            AddField("SXZYNR");
            AddField("SXSQRQ");
            AddField("SXSQSJ");
            AddField("SXDQYE");
            AddField("SXYEJS");
            AddField("SXSKBS");
            AddField("SXSKJE");
            AddField("SXCSBS");
            AddField("SXCSJE");
            AddField("SXFKBS");
            AddField("SXFKJE");
            AddField("SXCFBS");
            AddField("SXCFJE");
            AddField("SXXYLS");
            AddField("SXXYRQ");
            AddField("SXXYSJ");
            AddField("SXXYJG");
            AddField("SXCLBZ");
            AddField("SXBYZD");
            AddField("SXYWLB");
            AddField("SXBYZF");
            AddField("SXBYSZ");
        }


        public string SXBYSZ
        {
            // ISTSXDBF declares SXBYSZ numeric, width 16 with 2 decimals. This property passes
            // only text, so converting to and from a number falls to the caller, as with every
            // property in this class.
            get { return GetValueAsString("SXBYSZ"); }
            set { SetValue("SXBYSZ", value); }
        }

        public string SXBYZF
        {
            // Character column of width 20 in ISTSXDBF.
            get { return GetValueAsString("SXBYZF"); }
            set { SetValue("SXBYZF", value); }
        }

        public string SXYWLB
        {
            // Character column of width 4 in ISTSXDBF, placed after SXBYZD in both field orders.
            get { return GetValueAsString("SXYWLB"); }
            set { SetValue("SXYWLB", value); }
        }
        ///<summary>交易商机构编码，文本型，对应DBF中字段的值为：SXJGBS </summary>
        public string SXJGBS
        {
            get { return GetValueAsString("SXJGBS"); }
            set { SetValue("SXJGBS", value); }
        }
        ///<summary>交易商代码，文本型，对应DBF中字段的值为：SXJYDM </summary>
        public string SXJYDM
        {
            get { return GetValueAsString("SXJYDM"); }
            set { SetValue("SXJYDM", value); }
        }
        ///<summary>申请流水，文本型，对应DBF中字段的值为：SXSQLS </summary>
        public string SXSQLS
        {
            // Numeric in ISTSXDBF (width 8, no decimals). ISTSXDBF.IndexOfRecord and
            // GetMaxStreamNo trim and parse this text, and both skip blank or non-integer values.
            get { return GetValueAsString("SXSQLS"); }
            set { SetValue("SXSQLS", value); }
        }
        ///<summary>明细账号，文本型，对应DBF中字段的值为：SXMXZH </summary>
        public string SXMXZH
        {
            get { return GetValueAsString("SXMXZH"); }
            set { SetValue("SXMXZH", value); }
        }
        ///<summary>单位名称，文本型，对应DBF中字段的值为：SXDWMC </summary>
        public string SXDWMC
        {
            get { return GetValueAsString("SXDWMC"); }
            set { SetValue("SXDWMC", value); }
        }
        ///<summary>发生金额，文本型，对应DBF中字段的值为：SXFSJE </summary>
        public string SXFSJE
        {
            // Numeric in ISTSXDBF with width 16 and 2 decimals, carried here as text.
            get { return GetValueAsString("SXFSJE"); }
            set { SetValue("SXFSJE", value); }
        }
        ///<summary>货币地区，文本型，对应DBF中字段的值为：SXHBDH </summary>
        public string SXHBDH
        {
            get { return GetValueAsString("SXHBDH"); }
            set { SetValue("SXHBDH", value); }
        }
        ///<summary>收款行号，文本型，对应DBF中字段的值为：SXSKHH </summary>
        public string SXSKHH
        {
            get { return GetValueAsString("SXSKHH"); }
            set { SetValue("SXSKHH", value); }
        }
        ///<summary>收款账号，文本型，对应DBF中字段的值为：SXSKZH </summary>
        public string SXSKZH
        {
            get { return GetValueAsString("SXSKZH"); }
            set { SetValue("SXSKZH", value); }
        }
        ///<summary>付款行号，文本型，对应DBF中字段的值为：SXFKHH </summary>
        public string SXFKHH
        {
            get { return GetValueAsString("SXFKHH"); }
            set { SetValue("SXFKHH", value); }
        }
        ///<summary>付款账号，文本型，对应DBF中字段的值为：SXFKZH </summary>
        public string SXFKZH
        {
            get { return GetValueAsString("SXFKZH"); }
            set { SetValue("SXFKZH", value); }
        }
        ///<summary>付款户名，文本型，对应DBF中字段的值为：SXFKHM </summary>
        public string SXFKHM
        {
            get { return GetValueAsString("SXFKHM"); }
            set { SetValue("SXFKHM", value); }
        }
        ///<summary>付款凭证，文本型，对应DBF中字段的值为：SXFKTD </summary>
        public string SXFKTD
        {
            get { return GetValueAsString("SXFKTD"); }
            set { SetValue("SXFKTD", value); }
        }
        ///<summary>交易日期，文本型，对应DBF中字段的值为：SXJZRQ </summary>
        public string SXJZRQ
        {
            // Date column of width 8 in ISTSXDBF; GetTime does not read it.
            get { return GetValueAsString("SXJZRQ"); }
            set { SetValue("SXJZRQ", value); }
        }
        ///<summary>撤销流水，文本型，对应DBF中字段的值为：SXCXLS </summary>
        public string SXCXLS
        {
            get { return GetValueAsString("SXCXLS"); }
            set { SetValue("SXCXLS", value); }
        }
        ///<summary>备用码，文本型，对应DBF中字段的值为：SXBMMY </summary>
        public string SXBMMY
        {
            get { return GetValueAsString("SXBMMY"); }
            set { SetValue("SXBMMY", value); }
        }
        ///<summary>摘要内容，文本型，对应DBF中字段的值为：SXZYNR </summary>
        public string SXZYNR
        {
            get { return GetValueAsString("SXZYNR"); }
            set { SetValue("SXZYNR", value); }
        }
        ///<summary>申请日期，文本型，对应DBF中字段的值为：SXSQRQ </summary>
        public string SXSQRQ
        {
            // Date column of width 8 in ISTSXDBF. GetTime reads its first eight characters as four
            // digits of year, two of month and two of day.
            get { return GetValueAsString("SXSQRQ"); }
            set { SetValue("SXSQRQ", value); }
        }
        ///<summary>申请时间，文本型，对应DBF中字段的值为：SXSQSJ </summary>
        public string SXSQSJ
        {
            get { return GetValueAsString("SXSQSJ"); }
            set { SetValue("SXSQSJ", value); }
        }
        ///<summary>当前余额，文本型，对应DBF中字段的值为：SXDQYE </summary>
        public string SXDQYE
        {
            get { return GetValueAsString("SXDQYE"); }
            set { SetValue("SXDQYE", value); }
        }
        ///<summary>预估金额，文本型，对应DBF中字段的值为：SXYEJS </summary>
        public string SXYEJS
        {
            // Numeric with width 18 and 2 decimals in ISTSXDBF, the widest numeric column in that
            // list.
            get { return GetValueAsString("SXYEJS"); }
            set { SetValue("SXYEJS", value); }
        }
        ///<summary>收款笔数，文本型，对应DBF中字段的值为：SXSKBS </summary>
        public string SXSKBS
        {
            // Numeric, width 4, no decimals in ISTSXDBF, as are SXCSBS, SXFKBS and SXCFBS. In that
            // list each one is followed by a 16-wide, 2-decimal amount column.
            get { return GetValueAsString("SXSKBS"); }
            set { SetValue("SXSKBS", value); }
        }
        ///<summary>收款金额，文本型，对应DBF中字段的值为：SXSKJE </summary>
        public string SXSKJE
        {
            get { return GetValueAsString("SXSKJE"); }
            set { SetValue("SXSKJE", value); }
        }
        ///<summary>存收笔数，文本型，对应DBF中字段的值为：SXCSBS </summary>
        public string SXCSBS
        {
            get { return GetValueAsString("SXCSBS"); }
            set { SetValue("SXCSBS", value); }
        }
        ///<summary>存收金额，文本型，对应DBF中字段的值为：SXCSJE </summary>
        public string SXCSJE
        {
            get { return GetValueAsString("SXCSJE"); }
            set { SetValue("SXCSJE", value); }
        }
        ///<summary>付款笔数，文本型，对应DBF中字段的值为：SXFKBS </summary>
        public string SXFKBS
        {
            get { return GetValueAsString("SXFKBS"); }
            set { SetValue("SXFKBS", value); }
        }
        ///<summary>付款金额，文本型，对应DBF中字段的值为：SXFKJE </summary>
        public string SXFKJE
        {
            get { return GetValueAsString("SXFKJE"); }
            set { SetValue("SXFKJE", value); }
        }
        ///<summary>存付笔数，文本型，对应DBF中字段的值为：SXCFBS </summary>
        public string SXCFBS
        {
            get { return GetValueAsString("SXCFBS"); }
            set { SetValue("SXCFBS", value); }
        }
        ///<summary>存付金额，文本型，对应DBF中字段的值为：SXCFJE </summary>
        public string SXCFJE
        {
            get { return GetValueAsString("SXCFJE"); }
            set { SetValue("SXCFJE", value); }
        }
        ///<summary>校验流水，文本型，对应DBF中字段的值为：SXXYLS </summary>
        public string SXXYLS
        {
            get { return GetValueAsString("SXXYLS"); }
            set { SetValue("SXXYLS", value); }
        }
        ///<summary>校验日期，文本型，对应DBF中字段的值为：SXXYRQ </summary>
        public string SXXYRQ
        {
            // Date column in ISTSXDBF. This class builds GetTime from SXSQRQ, whereas ISTXXREC
            // uses its XXXYRQ counterpart.
            get { return GetValueAsString("SXXYRQ"); }
            set { SetValue("SXXYRQ", value); }
        }
        ///<summary>校验时间，文本型，对应DBF中字段的值为：SXXYSJ </summary>
        public string SXXYSJ
        {
            get { return GetValueAsString("SXXYSJ"); }
            set { SetValue("SXXYSJ", value); }
        }
        ///<summary>校验结果，文本型，对应DBF中字段的值为：SXXYJG </summary>
        public string SXXYJG
        {
            get { return GetValueAsString("SXXYJG"); }
            set { SetValue("SXXYJG", value); }
        }
        ///<summary>处理标志，文本型，对应DBF中字段的值为：SXCLBZ </summary>
        public string SXCLBZ
        {
            // One character wide in ISTSXDBF. ISTSXDBF.SetCLBZ and GetCLBZ reach this column by
            // its name directly, not through this property.
            get { return GetValueAsString("SXCLBZ"); }
            set { SetValue("SXCLBZ", value); }
        }
        ///<summary>备用字段，文本型，对应DBF中字段的值为：SXBYZD </summary>
        public string SXBYZD
        {
            get { return GetValueAsString("SXBYZD"); }
            set { SetValue("SXBYZD", value); }
        }

        /// <summary>
        /// Takes characters 0–3 as the year, 4–5 as the month and 6–7 as the day, each through
        /// Convert.ToInt32, and the result is midnight. Text shorter than eight characters makes
        /// Substring throw ArgumentOutOfRangeException. Letters make Convert.ToInt32 throw
        /// FormatException. An impossible month or day makes the DateTime constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override DateTime GetTime()
        {
            return new DateTime(Convert.ToInt32(SXSQRQ.Substring(0, 4)),
                Convert.ToInt32(SXSQRQ.Substring(4, 2)),
                Convert.ToInt32(SXSQRQ.Substring(6, 2)));
        }
    }
}

/*
 * Holds one row of an XX-prefixed table as named values: ISTSXREC's columns with the prefix
 * changed, plus XXRCYE, XXDJJE and XXKTJE between XXYEJS and XXSKBS, for 41 in all. Each column
 * gets a string property that reads through GetValueAsString and writes through SetValue under its
 * name. GetTime reads its date from XXXYRQ rather than the request-date column ISTSXREC uses.
 * Instances are marked Serializable.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
    [Serializable]
    public class ISTXXREC : Record
    {
        /// <summary>
        /// The first 21 names and the last 17 follow ISTSXREC's order with XX in place of SX, and
        /// the three extra names sit between them. That gives 21 + 3 + 17 = 41 registrations.
        /// </summary>
        public ISTXXREC()
        {
            AddField("XXJGBS");
            AddField("XXJYDM");
            AddField("XXSQLS");
            AddField("XXMXZH");
            AddField("XXDWMC");
            AddField("XXFSJE");
            AddField("XXHBDH");
            AddField("XXSKHH");
            AddField("XXSKZH");
            AddField("XXFKHH");
            AddField("XXFKZH");
            AddField("XXFKHM");
            AddField("XXFKTD");
            AddField("XXJZRQ");
            AddField("XXCXLS");
            AddField("XXBMMY");
            AddField("XXZYNR");
            AddField("XXSQRQ");
            AddField("XXSQSJ");
            AddField("XXDQYE");
            AddField("XXYEJS");
            AddField("XXRCYE");
            AddField("XXDJJE");
            AddField("XXKTJE");
            AddField("XXSKBS");
            AddField("XXSKJE");
            AddField("XXCSBS");
            AddField("XXCSJE");
            AddField("XXFKBS");
            AddField("XXFKJE");
            AddField("XXCFBS");
            AddField("XXCFJE");
            AddField("XXXYLS");
            AddField("XXXYRQ");
            AddField("XXXYSJ");
            AddField("XXXYJG");
            AddField("XXCLBZ");
            AddField("XXBYZD");
            AddField("XXYWLB");
            AddField("XXBYZF");
            AddField("XXBYSZ");
        }


        public string XXBYSZ
        {
            // Last of the 41 names. No numeric or date checking happens in this class; every
            // property returns whatever text GetValueAsString gives and stores any string through
            // SetValue.
            get { return GetValueAsString("XXBYSZ"); }
            set { SetValue("XXBYSZ", value); }
        }


        public string XXBYZF
        {
            // Registered after XXYWLB and before XXBYSZ, the last three in constructor order.
            get { return GetValueAsString("XXBYZF"); }
            set { SetValue("XXBYZF", value); }
        }

        public string XXYWLB
        {
            // Follows XXBYZD in the constructor, matching SXYWLB's place in ISTSXREC.
            get { return GetValueAsString("XXYWLB"); }
            set { SetValue("XXYWLB", value); }
        }
        ///<summary>交易商机构编码，文本型，对应DBF中字段的值为：XXJGBS </summary>
        public string XXJGBS
        {
            // Each getter and setter repeats its column name as a literal. Renaming a column means
            // changing the AddField call and both literals together.
            get { return GetValueAsString("XXJGBS"); }
            set { SetValue("XXJGBS", value); }
        }
        ///<summary>交易商代码，文本型，对应DBF中字段的值为：XXJYDM </summary>
        public string XXJYDM
        {
            get { return GetValueAsString("XXJYDM"); }
            set { SetValue("XXJYDM", value); }
        }
        ///<summary>申请流水，文本型，对应DBF中字段的值为：XXSQLS </summary>
        public string XXSQLS
        {
            get { return GetValueAsString("XXSQLS"); }
            set { SetValue("XXSQLS", value); }
        }
        ///<summary>明细账号，文本型，对应DBF中字段的值为：XXMXZH </summary>
        public string XXMXZH
        {
            get { return GetValueAsString("XXMXZH"); }
            set { SetValue("XXMXZH", value); }
        }
        ///<summary>单位名称，文本型，对应DBF中字段的值为：XXDWMC </summary>
        public string XXDWMC
        {
            get { return GetValueAsString("XXDWMC"); }
            set { SetValue("XXDWMC", value); }
        }
        ///<summary>发生金额，文本型，对应DBF中字段的值为：XXFSJE </summary>
        public string XXFSJE
        {
            // Its counterpart SXFSJE is declared numeric with 2 decimals in ISTSXDBF. Here, as
            // there, the amount travels as text and parsing is left to callers.
            get { return GetValueAsString("XXFSJE"); }
            set { SetValue("XXFSJE", value); }
        }
        ///<summary>货币地区，文本型，对应DBF中字段的值为：XXHBDH </summary>
        public string XXHBDH
        {
            get { return GetValueAsString("XXHBDH"); }
            set { SetValue("XXHBDH", value); }
        }
        ///<summary>收款行号，文本型，对应DBF中字段的值为：XXSKHH </summary>
        public string XXSKHH
        {
            get { return GetValueAsString("XXSKHH"); }
            set { SetValue("XXSKHH", value); }
        }
        ///<summary>收款账号，文本型，对应DBF中字段的值为：XXSKZH </summary>
        public string XXSKZH
        {
            get { return GetValueAsString("XXSKZH"); }
            set { SetValue("XXSKZH", value); }
        }
        ///<summary>付款行号，文本型，对应DBF中字段的值为：XXFKHH </summary>
        public string XXFKHH
        {
            get { return GetValueAsString("XXFKHH"); }
            set { SetValue("XXFKHH", value); }
        }
        ///<summary>付款账号，文本型，对应DBF中字段的值为：XXFKZH </summary>
        public string XXFKZH
        {
            get { return GetValueAsString("XXFKZH"); }
            set { SetValue("XXFKZH", value); }
        }
        ///<summary>付款户名，文本型，对应DBF中字段的值为：XXFKHM </summary>
        public string XXFKHM
        {
            get { return GetValueAsString("XXFKHM"); }
            set { SetValue("XXFKHM", value); }
        }
        ///<summary>付款凭证，文本型，对应DBF中字段的值为：XXFKTD </summary>
        public string XXFKTD
        {
            get { return GetValueAsString("XXFKTD"); }
            set { SetValue("XXFKTD", value); }
        }
        ///<summary>交易日期，文本型，对应DBF中字段的值为：XXJZRQ </summary>
        public string XXJZRQ
        {
            get { return GetValueAsString("XXJZRQ"); }
            set { SetValue("XXJZRQ", value); }
        }
        ///<summary>撤销流水，文本型，对应DBF中字段的值为：XXCXLS </summary>
        public string XXCXLS
        {
            get { return GetValueAsString("XXCXLS"); }
            set { SetValue("XXCXLS", value); }
        }
        ///<summary>备用码，文本型，对应DBF中字段的值为：XXBMMY </summary>
        public string XXBMMY
        {
            get { return GetValueAsString("XXBMMY"); }
            set { SetValue("XXBMMY", value); }
        }
        ///<summary>摘要内容，文本型，对应DBF中字段的值为：XXZYNR </summary>
        public string XXZYNR
        {
            get { return GetValueAsString("XXZYNR"); }
            set { SetValue("XXZYNR", value); }
        }
        ///<summary>申请日期，文本型，对应DBF中字段的值为：XXSQRQ </summary>
        public string XXSQRQ
        {
            // GetTime in this class does not read this field; ISTSXREC.GetTime reads its SXSQRQ
            // counterpart.
            get { return GetValueAsString("XXSQRQ"); }
            set { SetValue("XXSQRQ", value); }
        }
        ///<summary>申请时间，文本型，对应DBF中字段的值为：XXSQSJ </summary>
        public string XXSQSJ
        {
            get { return GetValueAsString("XXSQSJ"); }
            set { SetValue("XXSQSJ", value); }
        }
        ///<summary>当前余额，文本型，对应DBF中字段的值为：XXDQYE </summary>
        public string XXDQYE
        {
            get { return GetValueAsString("XXDQYE"); }
            set { SetValue("XXDQYE", value); }
        }
        ///<summary>预估金额，文本型，对应DBF中字段的值为：XXYEJS </summary>
        public string XXYEJS
        {
            get { return GetValueAsString("XXYEJS"); }
            set { SetValue("XXYEJS", value); }
        }
        ///<summary>日出余额，文本型，对应DBF中字段的值为：XXRCYE </summary>
        public string XXRCYE
        {
            // First of three names with no SX counterpart in ISTSXREC. All three sit between
            // XXYEJS and XXSKBS in constructor order.
            get { return GetValueAsString("XXRCYE"); }
            set { SetValue("XXRCYE", value); }
        }
        ///<summary>冻结金额，文本型，对应DBF中字段的值为：XXDJJE </summary>
        public string XXDJJE
        {
            // Second of the three names added relative to ISTSXREC.
            get { return GetValueAsString("XXDJJE"); }
            set { SetValue("XXDJJE", value); }
        }
        ///<summary>可提金额，文本型，对应DBF中字段的值为：XXKTJE </summary>
        public string XXKTJE
        {
            // Third of the three names added relative to ISTSXREC. XXSKBS follows it, resuming the
            // shared order.
            get { return GetValueAsString("XXKTJE"); }
            set { SetValue("XXKTJE", value); }
        }
        ///<summary>收款笔数，文本型，对应DBF中字段的值为：XXSKBS </summary>
        public string XXSKBS
        {
            // Begins the four count-and-amount pairs (SKBS/SKJE, CSBS/CSJE, FKBS/FKJE, CFBS/CFJE),
            // in the same order as in ISTSXREC.
            get { return GetValueAsString("XXSKBS"); }
            set { SetValue("XXSKBS", value); }
        }
        ///<summary>收款金额，文本型，对应DBF中字段的值为：XXSKJE </summary>
        public string XXSKJE
        {
            get { return GetValueAsString("XXSKJE"); }
            set { SetValue("XXSKJE", value); }
        }
        ///<summary>存收笔数，文本型，对应DBF中字段的值为：XXCSBS </summary>
        public string XXCSBS
        {
            get { return GetValueAsString("XXCSBS"); }
            set { SetValue("XXCSBS", value); }
        }
        ///<summary>存收金额，文本型，对应DBF中字段的值为：XXCSJE </summary>
        public string XXCSJE
        {
            get { return GetValueAsString("XXCSJE"); }
            set { SetValue("XXCSJE", value); }
        }
        ///<summary>付款笔数，文本型，对应DBF中字段的值为：XXFKBS </summary>
        public string XXFKBS
        {
            get { return GetValueAsString("XXFKBS"); }
            set { SetValue("XXFKBS", value); }
        }
        ///<summary>付款金额，文本型，对应DBF中字段的值为：XXFKJE </summary>
        public string XXFKJE
        {
            get { return GetValueAsString("XXFKJE"); }
            set { SetValue("XXFKJE", value); }
        }
        ///<summary>存付笔数，文本型，对应DBF中字段的值为：XXCFBS </summary>
        public string XXCFBS
        {
            get { return GetValueAsString("XXCFBS"); }
            set { SetValue("XXCFBS", value); }
        }
        ///<summary>存付金额，文本型，对应DBF中字段的值为：XXCFJE </summary>
        public string XXCFJE
        {
            get { return GetValueAsString("XXCFJE"); }
            set { SetValue("XXCFJE", value); }
        }
        ///<summary>校验流水，文本型，对应DBF中字段的值为：XXXYLS </summary>
        public string XXXYLS
        {
            get { return GetValueAsString("XXXYLS"); }
            set { SetValue("XXXYLS", value); }
        }
        ///<summary>校验日期，文本型，对应DBF中字段的值为：XXXYRQ </summary>
        public string XXXYRQ
        {
            // GetTime depends on this text holding at least eight characters of year, month and
            // day digits. A blank or shorter value makes GetTime throw.
            get { return GetValueAsString("XXXYRQ"); }
            set { SetValue("XXXYRQ", value); }
        }
        ///<summary>校验时间，文本型，对应DBF中字段的值为：XXXYSJ </summary>
        public string XXXYSJ
        {
            get { return GetValueAsString("XXXYSJ"); }
            set { SetValue("XXXYSJ", value); }
        }
        ///<summary>校验结果，文本型，对应DBF中字段的值为：XXXYJG </summary>
        public string XXXYJG
        {
            get { return GetValueAsString("XXXYJG"); }
            set { SetValue("XXXYJG", value); }
        }
        ///<summary>处理标志，文本型，对应DBF中字段的值为：XXCLBZ </summary>
        public string XXCLBZ
        {
            // Counterpart of SXCLBZ, the column that ISTSXDBF's SetCLBZ and GetCLBZ address by
            // name.
            get { return GetValueAsString("XXCLBZ"); }
            set { SetValue("XXCLBZ", value); }
        }
        ///<summary>备用字段，文本型，对应DBF中字段的值为：XXBYZD </summary>
        public string XXBYZD
        {
            get { return GetValueAsString("XXBYZD"); }
            set { SetValue("XXBYZD", value); }
        }

        /// <summary>
        /// Splits XXXYRQ into characters 0–3, 4–5 and 6–7 for year, month and day, giving midnight
        /// of that day. Short text, letters, or an impossible month or day throw the same
        /// exceptions as ISTSXREC.GetTime.
        /// </summary>
        public override DateTime GetTime()
        {
            return new DateTime(Convert.ToInt32(XXXYRQ.Substring(0, 4)),
                Convert.ToInt32(XXXYRQ.Substring(4, 2)),
                Convert.ToInt32(XXXYRQ.Substring(6, 2)));
        }
    }
}

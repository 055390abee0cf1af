/*
 * Holds one row of the ZT-prefixed table read by SJSZTDBF, with a string property per column on
 * top of the Record field store and a GetTime that parses a date column. The constructor registers
 * the 20 names in the order SJSZTDBF lists them. Unlike ISTSXREC and ISTXXREC, it carries no
 * Serializable attribute.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
    public class SJSZTREC : Record
    {
        /// <summary>
        /// Only names are registered here; SJSZTDBF holds types and widths, yet every property
        /// below still passes text. Each property's key literal must stay in step with its AddField
        /// name.
        /// </summary>
        public SJSZTREC()
        {
            AddField("ZTXWDM");
            AddField("ZTZQDM");
            AddField("ZTGDDM");
            AddField("ZTGFXZ");
            AddField("ZTWTSL");
            AddField("ZTYWLB");
            AddField("ZTJSRQ");
            AddField("ZTSFZL");
            AddField("ZTHKFS");
            AddField("ZTCJJG");
            AddField("ZTWTJE");
            AddField("ZTDFXW");
            AddField("ZTDFDM");
            AddField("ZTDFXZ");
            AddField("ZTWTXH");
            AddField("ZTWTRQ");
            AddField("ZTJCRQ");
            AddField("ZTZTBZ");
            AddField("ZTZYDH");
            AddField("ZTBYBZ");
        }

        #region 记录字段的定义（可以按需求定义自己需要的属性）
        ///<summary>席位代码，文本型，对应DBF中字段的值为：ZTXWDM </summary>
        public string ZTXWDM
        {
            // Character column of width 6 in SJSZTDBF, the first column at start 1.
            get { return GetValueAsString("ZTXWDM"); }
            set { SetValue("ZTXWDM", value); }
        }
        ///<summary>债券代码，文本型，对应DBF中字段的值为：ZTZQDM </summary>
        public string ZTZQDM
        {
            get { return GetValueAsString("ZTZQDM"); }
            set { SetValue("ZTZQDM", value); }
        }
        ///<summary>股东代码，文本型，对应DBF中字段的值为：ZTGDDM </summary>
        public string ZTGDDM
        {
            get { return GetValueAsString("ZTGDDM"); }
            set { SetValue("ZTGDDM", value); }
        }
        ///<summary>股份性质，文本型，对应DBF中字段的值为：ZTGFXZ </summary>
        public string ZTGFXZ
        {
            get { return GetValueAsString("ZTGFXZ"); }
            set { SetValue("ZTGFXZ", value); }
        }
        ///<summary>委托数量，文本型，对应DBF中字段的值为：ZTWTSL </summary>
        public string ZTWTSL
        {
            // Numeric, width 12, no decimals in SJSZTDBF; callers parse the text themselves.
            get { return GetValueAsString("ZTWTSL"); }
            set { SetValue("ZTWTSL", value); }
        }
        ///<summary>业务类别，文本型，对应DBF中字段的值为：ZTYWLB </summary>
        public string ZTYWLB
        {
            get { return GetValueAsString("ZTYWLB"); }
            set { SetValue("ZTYWLB", value); }
        }
        ///<summary>交收日期，文本型，对应DBF中字段的值为：ZTJSRQ </summary>
        public string ZTJSRQ
        {
            // One of three date columns of width 8 in SJSZTDBF, with ZTWTRQ and ZTJCRQ. GetTime
            // reads only ZTJCRQ.
            get { return GetValueAsString("ZTJSRQ"); }
            set { SetValue("ZTJSRQ", value); }
        }
        ///<summary>首付比例，文本型，对应DBF中字段的值为：ZTSFZL </summary>
        public string ZTSFZL
        {
            get { return GetValueAsString("ZTSFZL"); }
            set { SetValue("ZTSFZL", value); }
        }
        ///<summary>回款方式，文本型，对应DBF中字段的值为：ZTHKFS </summary>
        public string ZTHKFS
        {
            get { return GetValueAsString("ZTHKFS"); }
            set { SetValue("ZTHKFS", value); }
        }
        ///<summary>成交价格，文本型，对应DBF中字段的值为：ZTCJJG </summary>
        public string ZTCJJG
        {
            // Numeric with width 9 and 3 decimals in SJSZTDBF.
            get { return GetValueAsString("ZTCJJG"); }
            set { SetValue("ZTCJJG", value); }
        }
        ///<summary>委托金额，文本型，对应DBF中字段的值为：ZTWTJE </summary>
        public string ZTWTJE
        {
            // Numeric with width 15 and 3 decimals in SJSZTDBF, the widest numeric column there.
            get { return GetValueAsString("ZTWTJE"); }
            set { SetValue("ZTWTJE", value); }
        }
        ///<summary>对方席位代码，文本型，对应DBF中字段的值为：ZTDFXW </summary>
        public string ZTDFXW
        {
            get { return GetValueAsString("ZTDFXW"); }
            set { SetValue("ZTDFXW", value); }
        }
        ///<summary>对方代码，文本型，对应DBF中字段的值为：ZTDFDM </summary>
        public string ZTDFDM
        {
            get { return GetValueAsString("ZTDFDM"); }
            set { SetValue("ZTDFDM", value); }
        }
        ///<summary>对方性质，文本型，对应DBF中字段的值为：ZTDFXZ </summary>
        public string ZTDFXZ
        {
            get { return GetValueAsString("ZTDFXZ"); }
            set { SetValue("ZTDFXZ", value); }
        }
        ///<summary>委托序号，文本型，对应DBF中字段的值为：ZTWTXH </summary>
        public string ZTWTXH
        {
            get { return GetValueAsString("ZTWTXH"); }
            set { SetValue("ZTWTXH", value); }
        }
        ///<summary>委托日期，文本型，对应DBF中字段的值为：ZTWTRQ </summary>
        public string ZTWTRQ
        {
            get { return GetValueAsString("ZTWTRQ"); }
            set { SetValue("ZTWTRQ", value); }
        }
        ///<summary>净价日期，文本型，对应DBF中字段的值为：ZTJCRQ </summary>
        public string ZTJCRQ
        {
            // Date column of width 8 in SJSZTDBF. GetTime needs at least eight digit characters
            // here.
            get { return GetValueAsString("ZTJCRQ"); }
            set { SetValue("ZTJCRQ", value); }
        }
        ///<summary>状态标志，文本型，对应DBF中字段的值为：ZTZTBZ </summary>
        public string ZTZTBZ
        {
            // At width 40, this is the widest column in SJSZTDBF.
            get { return GetValueAsString("ZTZTBZ"); }
            set { SetValue("ZTZTBZ", value); }
        }
        ///<summary>转移单号，文本型，对应DBF中字段的值为：ZTZYDH </summary>
        public string ZTZYDH
        {
            get { return GetValueAsString("ZTZYDH"); }
            set { SetValue("ZTZYDH", value); }
        }
        ///<summary>备用标志，文本型，对应DBF中字段的值为：ZTBYBZ </summary>
        public string ZTBYBZ
        {
            get { return GetValueAsString("ZTBYBZ"); }
            set { SetValue("ZTBYBZ", value); }
        }
        #endregion

        /// <summary>从记录中获取时间，这里使用字段ZTJCRQ</summary>
        public override DateTime GetTime()
        {
            // Year comes from characters 0–3, month from 4–5 and day from 6–7, and the result is
            // midnight. Short text throws ArgumentOutOfRangeException from Substring, letters
            // throw FormatException, and an impossible month or day throws
            // ArgumentOutOfRangeException from DateTime.
            return new DateTime(Convert.ToInt32(ZTJCRQ.Substring(0, 4)),
                Convert.ToInt32(ZTJCRQ.Substring(4, 2)),
                Convert.ToInt32(ZTJCRQ.Substring(6, 2)));
        }
    }
}

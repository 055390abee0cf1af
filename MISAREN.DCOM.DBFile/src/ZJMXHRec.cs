/*
 * Typed, serializable record for the ZJMXH layout. The constructor registers the same 20 names
 * ZJMXHDBF lists, in the same order, and each property gets or sets one field through
 * GetValueAsString and SetValue under that name. Every value, including the 'D' and 'N' fields of
 * the layout, is exposed as a string.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// ZJMXHREC DBF文件中用到的结构
	/// </summary>
	[Serializable()]
	public class ZJMXHREC:Record
	{
        /// <summary>
        /// A property reaches its field only through these strings, so renaming a field means
        /// changing the layout entry, this call and both accessors of its property.
        /// </summary>
        public ZJMXHREC()
        {

            AddField("XHXWDM");
            AddField("XHJYDM");
            AddField("XHSQLS");
            AddField("XHCXZH");
            AddField("XHQSRQ");
            AddField("XHZZRQ");
            AddField("XHJESX");
            AddField("XHJEXX");
            AddField("XHZJYT");
            AddField("XHZDXW");
            AddField("XHJZRQ");
            AddField("XHMXZH");
            AddField("XHDFZH");
            AddField("XHZQDM");
            AddField("XHFSXW");
            AddField("XHPZHM");
            AddField("XHFSJE");
            AddField("XHDQYE");
            AddField("XHTXXZ");
            AddField("XHBYZD");

        }

        public string XHXWDM
        {
            get
            {
                return this.GetValueAsString("XHXWDM");
            }
            set
            {
                this.SetValue("XHXWDM", value);
            }
        }
        public string XHJYDM
        {
            get
            {
                return this.GetValueAsString("XHJYDM");
            }
            set
            {
                this.SetValue("XHJYDM", value);
            }
        }
        /// <summary>
        /// 8-wide 'N' field at 11 in ZJMXHDBF's layout, returned as a string.
        /// </summary>
        public string XHSQLS
        {
            get
            {
                return this.GetValueAsString("XHSQLS");
            }
            set {
                    this.SetValue("XHSQLS", value);
            }
        }
        /// <summary>
        /// 20 characters at 19.
        /// </summary>
        public string XHCXZH
        {
            get
            {
                return this.GetValueAsString("XHCXZH");
            }
            set
            {
                this.SetValue("XHCXZH", value);
            }
        }
        /// <summary>
        /// XHQSRQ, XHZZRQ and XHJZRQ are 8-wide 'D' fields in the layout; their values pass through
        /// as strings with no date handling here.
        /// </summary>
        public string XHQSRQ
        {
            get {	
                return this.GetValueAsString("XHQSRQ");
            }
            set {
                   this.SetValue("XHQSRQ", value);
            }
        }

        public string XHZZRQ
        {
            get {	
                return this.GetValueAsString("XHZZRQ");
            }
            set {
                    this.SetValue("XHZZRQ", value);
            }

        }
 
        /// <summary>
        /// XHJESX and XHJEXX are 16-wide 'N' fields with last argument 2, at 55 and 71.
        /// </summary>
        public string XHJESX
        {
            get { return this.GetValueAsString("XHJESX"); }
            set { this.SetValue("XHJESX", value); }
        }
        public string XHJEXX
        {
            get { return this.GetValueAsString("XHJEXX"); }
            set { this.SetValue("XHJEXX", value); }
        }
        public string XHZJYT
        {
            get { return this.GetValueAsString("XHZJYT"); }
            set { this.SetValue("XHZJYT", value); }
        }
        public string XHZDXW
        {
            get { return this.GetValueAsString("XHZDXW"); }
            set { this.SetValue("XHZDXW", value); }
        }
        public string XHJZRQ
        {
            get { return this.GetValueAsString("XHJZRQ"); }
            set { this.SetValue("XHJZRQ", value); }
        }
        /// <summary>
        /// XHMXZH and XHDFZH are 10 characters each, at 105 and 115.
        /// </summary>
        public string XHMXZH
        {
            get { return this.GetValueAsString("XHMXZH"); }
            set { this.SetValue("XHMXZH", value); }
        }
        public string XHDFZH
        {
            get { return this.GetValueAsString("XHDFZH"); }
            set { this.SetValue("XHDFZH", value); }
        }
        /// <summary>
        /// Six characters at 125.
        /// </summary>
        public string XHZQDM
        {
            get { return this.GetValueAsString("XHZQDM"); }
            set { this.SetValue("XHZQDM", value); }
        }
        public string XHFSXW
        {
            get
            {
                return this.GetValueAsString("XHFSXW");
            }
            set { this.SetValue("XHFSXW", value); }
        }
        /// <summary>
        /// 10-wide 'N' field with last argument 0, at 137.
        /// </summary>
        public string XHPZHM
        {
            get { return this.GetValueAsString("XHPZHM"); }
            set { this.SetValue("XHPZHM", value); }
        }
        /// <summary>
        /// XHFSJE and XHDQYE are 16-wide 'N' fields with last argument 2, at 147 and 163.
        /// </summary>
        public string XHFSJE
        {
            get { return this.GetValueAsString("XHFSJE"); }
            set { this.SetValue("XHFSJE", value); }
        }
        public string XHDQYE
        {
            get { return this.GetValueAsString("XHDQYE"); }
            set { this.SetValue("XHDQYE", value); }
        }
        /// <summary>
        /// 16 characters at 179.
        /// </summary>
        public string XHTXXZ
        {
            get { return this.GetValueAsString("XHTXXZ"); }
            set { this.SetValue("XHTXXZ", value); }
        }
        /// <summary>
        /// Six characters at 195, closing the layout.
        /// </summary>
        public string XHBYZD
        {
            get { return this.GetValueAsString("XHBYZD"); }
            set { this.SetValue("XHBYZD", value); }
        }
	}
}

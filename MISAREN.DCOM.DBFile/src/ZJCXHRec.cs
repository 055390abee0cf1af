/*
 * Typed, serializable record for the ZJCXH data. The constructor registers 21 field names on the
 * Record base, and each property is a string view of one of them, read with GetValueAsString and
 * written with SetValue under the same key. Every field comes back as a string, including those
 * ZJCXHDBF lays out as dates ('D') or numbers ('N'), so any conversion is left to the caller.
 */
using System;

namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// ZJCXH DBF文件中用到的结构
	/// </summary>
	[Serializable()]
	public class ZJCXHREC:Record
	{
        /// <summary>
        /// Getters and setters look fields up by these exact strings, so a name changed here must
        /// change in the matching property too.
        /// </summary>
        public ZJCXHREC()
        {
            AddField("XHXWDM");
            AddField("XHJYDM");
            AddField("XHSQLS");
            AddField("XHQSRQ");
            AddField("XHJZRQ");
            AddField("XHMXZH");
            AddField("XHDWMC");
            AddField("XHFSJE");
            AddField("XHHBDH");
            AddField("XHSKHH");
            AddField("XHSKZH");
            AddField("XHFKHH");
            AddField("XHFKZH");
            AddField("XHFKTD");
            AddField("XHZYNR");
            AddField("XHJYRQ");
            AddField("XHJYSJ");
            AddField("XHJYLS");
            AddField("XHZJBZ");
            AddField("XHTXXZ");
            AddField("XHBYZD");
        }

        /// <summary>
        /// Six-character 'C' field at position 1 in ZJCXHDBF's layout.
        /// </summary>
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
        /// <summary>
        /// Four characters wide in the layout, at position 7.
        /// </summary>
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
        public string XHSQLS
        {
            get
            {
                return this.GetValueAsString("XHSQLS");
            }
            set
            {
                this.SetValue("XHSQLS", value);
            }
        }
        /// <summary>
        /// Laid out as an 8-wide 'D' field at 11; exposed here as the raw string, with no date
        /// parsing.
        /// </summary>
        public string XHQSRQ
        {
            get
            {
                return this.GetValueAsString("XHQSRQ");
            }
            set
            {
                this.SetValue("XHQSRQ", value);
            }
        }
        /// <summary>
        /// Also an 8-wide 'D' field, at position 19, returned as a string.
        /// </summary>
        public string XHJZRQ
        {
            get
            {
                return this.GetValueAsString("XHJZRQ");
            }
            set
            {
                this.SetValue("XHJZRQ", value);
            }
        }
        public string XHMXZH
        {
            get
            {
                return this.GetValueAsString("XHMXZH");
            }
            set
            {
                this.SetValue("XHMXZH", value);
            }
        }
        /// <summary>
        /// 60-character 'C' field at position 27.
        /// </summary>
        public string XHDWMC
        {
            get
            {
                return this.GetValueAsString("XHDWMC");
            }
            set
            {
                this.SetValue("XHDWMC", value);
            }
        }
        /// <summary>
        /// Laid out as a 16-wide 'N' field whose last layout argument is 2; the property hands over
        /// the string form, so callers parse it themselves.
        /// </summary>
        public string XHFSJE
        {
            get
            {
                return this.GetValueAsString("XHFSJE");
            }
            set
            {
                this.SetValue("XHFSJE", value);
            }
        }
        /// <summary>
        /// Three-character field at position 103.
        /// </summary>
        public string XHHBDH
        {
            get
            {
                return this.GetValueAsString("XHHBDH");
            }
            set
            {
                this.SetValue("XHHBDH", value);
            }
        }
        /// <summary>
        /// 15 characters at 106; XHFKHH below has the same width at 151.
        /// </summary>
        public string XHSKHH
        {
            get
            {
                return this.GetValueAsString("XHSKHH");
            }
            set
            {
                this.SetValue("XHSKHH", value);
            }
        }
        /// <summary>
        /// 30 characters at 121, matching XHFKZH's width at 166.
        /// </summary>
        public string XHSKZH
        {
            get
            {
                return this.GetValueAsString("XHSKZH");
            }
            set
            {
                this.SetValue("XHSKZH", value);
            }
        }
        public string XHFKHH
        {
            get
            {
                return this.GetValueAsString("XHFKHH");
            }
            set
            {
                this.SetValue("XHFKHH", value);
            }
        }
        public string XHFKZH
        {
            get
            {
                return this.GetValueAsString("XHFKZH");
            }
            set
            {
                this.SetValue("XHFKZH", value);
            }
        }
        /// <summary>
        /// Eight characters at 196.
        /// </summary>
        public string XHFKTD
        {
            get
            {
                return this.GetValueAsString("XHFKTD");
            }
            set
            {
                this.SetValue("XHFKTD", value);
            }
        }
        /// <summary>
        /// 60 characters at 204.
        /// </summary>
        public string XHZYNR
        {
            get
            {
                return this.GetValueAsString("XHZYNR");
            }
            set
            {
                this.SetValue("XHZYNR", value);
            }
        }
        /// <summary>
        /// 8-wide 'D' field at 264, followed in the layout by the 8-character XHJYSJ at 272.
        /// </summary>
        public string XHJYRQ
        {
            get
            {
                return this.GetValueAsString("XHJYRQ");
            }
            set
            {
                this.SetValue("XHJYRQ", value);
            }
        }
        public string XHJYSJ
        {
            get
            {
                return this.GetValueAsString("XHJYSJ");
            }
            set
            {
                this.SetValue("XHJYSJ", value);
            }
        }
        /// <summary>
        /// 8-wide 'N' field with last argument 0, at 280; returned as its string form.
        /// </summary>
        public string XHJYLS
        {
            get
            {
                return this.GetValueAsString("XHJYLS");
            }
            set
            {
                this.SetValue("XHJYLS", value);
            }
        }
        /// <summary>
        /// Two characters at 288.
        /// </summary>
        public string XHZJBZ
        {
            get
            {
                return this.GetValueAsString("XHZJBZ");
            }
            set
            {
                this.SetValue("XHZJBZ", value);
            }
        }
        /// <summary>
        /// 16 characters at 290.
        /// </summary>
        public string XHTXXZ
        {
            get
            {
                return this.GetValueAsString("XHTXXZ");
            }
            set
            {
                this.SetValue("XHTXXZ", value);
            }
        }
        /// <summary>
        /// Six characters at 306, the last field in ZJCXHDBF's layout.
        /// </summary>
        public string XHBYZD
        {
            get
            {
                return this.GetValueAsString("XHBYZD");
            }
            set
            {
                this.SetValue("XHBYZD", value);
            }
        }

	}
}

/*
 * Holds one DBF row as two parallel lists, field names and byte-array values, where position i in
 * one matches position i in the other. SetValue replaces a value by name or appends a new name and
 * value. AddField registers a name with a null value, and the getters look values up by name. The
 * three subclasses register a fixed field list in their constructors and expose each field as a
 * string property: getters go through GetValueAsString, setters through SetValue. Each subclass
 * overrides GetTime to build a date from its own eight-character date field.
 */
using System;
using System.Collections;

namespace MISAREN.DBFFile
{
    [Serializable]
    public class Record
    {
        /// <summary>
        /// Public and not assigned anywhere in this class; whatever fills a record must set it.
        /// </summary>
        public int Recno;
        /// <summary>
        /// Starts false for every new record.
        /// </summary>
        public bool DelFlag;
        /// <summary>
        /// RecName and RecValue must always have the same length and order; every method that adds
        /// to one adds to the other in the same call.
        /// </summary>
        protected ArrayList RecName;
        protected ArrayList RecValue;

        /// <summary>
        /// Both lists are created here, before any subclass constructor runs, so the subclass
        /// AddField calls always find them ready.
        /// </summary>
        public Record()
        {
            RecName = new ArrayList();
            RecValue = new ArrayList();
            this.DelFlag = false;
        }

        /// <summary>
        /// Converts the text with ConvFunc.GetBytes, then follows the same replace-or-append rule
        /// as the byte[] overload.
        /// </summary>
        public void SetValue(string FieldName, string v)
        {
            if (RecName.Contains(FieldName))
            {
                // An existing name is overwritten in place, so the field keeps the position it was
                // first given.
                RecValue[RecName.IndexOf(FieldName)] = ConvFunc.GetBytes(v);
            }
            else
            {
                // A new name and its value are appended together, which keeps the two lists
                // aligned.
                RecName.Add(FieldName);
                RecValue.Add(ConvFunc.GetBytes(v));
            }
        }

        /// <summary>
        /// Stores the given array reference as it is, with no conversion, padding or length check.
        /// </summary>
        public void SetValue(string FieldName, byte[] v)
        {
            if (RecName.Contains(FieldName))
            {
                RecValue[RecName.IndexOf(FieldName)] = v;
            }
            else
            {
                RecName.Add(FieldName);
                RecValue.Add(v);
            }
        }

        /// <summary>
        /// For an unknown name IndexOf gives -1 and the ArrayList indexer throws
        /// ArgumentOutOfRangeException. A name registered by AddField but never set returns null.
        /// </summary>
        public byte[] GetValue(string FieldName)
        {
            return (byte[])RecValue[RecName.IndexOf(FieldName)];
        }

        /// <summary>
        /// Same lookup as GetValue, so an unknown name throws in the same way; trailing and leading
        /// padding is trimmed from the decoded text.
        /// </summary>
        public string GetValueAsString(string FieldName)
        {
            return ConvFunc.GetString((byte[])RecValue[RecName.IndexOf(FieldName)]).Trim();
        }

        /// <summary>
        /// A duplicate name is ignored, so the first registration fixes both the field's position
        /// and the index GetFieldName reports for it.
        /// </summary>
        public void AddField(string FieldName)
        {
            if (!RecName.Contains(FieldName))
            {
                RecName.Add(FieldName);
                // A null placeholder keeps the value list the same length as the name list until
                // SetValue fills it.
                RecValue.Add(null);
            }
        }

        /// <summary>
        /// ArrayList.Contains uses string equality here, so the lookup is case-sensitive.
        /// </summary>
        public bool HasField(string FieldName)
        {
            return RecName.Contains(FieldName);
        }

        public int TotalField()
        {
            return RecName.Count;
        }

        /// <summary>
        /// Valid indexes run from 0 to TotalField() - 1, in the order the names were first added.
        /// </summary>
        public string GetFieldName(int index)
        {
            return (string)RecName[index];
        }

        /// <summary>
        /// 获取时间
        /// 用于处理过时数据
        /// </summary>
        /// <returns></returns>
        public virtual DateTime GetTime()
        {
            // A plain Record has no date field, so it returns DateTime.MinValue; the subclasses
            // below override this.
            return DateTime.MinValue;
        }
    }


    ///证券/股东来往table
    [Serializable]
    public class FJYBSREC : Record
    {
        /// <summary>
        /// Each property pairs a name with a field: get returns the trimmed text through
        /// GetValueAsString, and set stores it through SetValue. The string literal must match the
        /// name registered in the constructor, or the getter throws.
        /// </summary>
        public string BSZJJS
        {
            get { return GetValueAsString("BSZJJS"); }
            set { SetValue("BSZJJS", value); }
        }
        public string BSYWLB
        {
            get { return GetValueAsString("BSYWLB"); }
            set { SetValue("BSYWLB", value); }
        }
        public string BSWTLX
        {
            get { return GetValueAsString("BSWTLX"); }
            set { SetValue("BSWTLX", value); }
        }
        public string BSWTXH
        {
            get { return GetValueAsString("BSWTXH"); }
            set { SetValue("BSWTXH", value); }
        }
        public string BSZQDM
        {
            get { return GetValueAsString("BSZQDM"); }
            set { SetValue("BSZQDM", value); }
        }
        public string BSGDDM
        {
            get { return GetValueAsString("BSGDDM"); }
            set { SetValue("BSGDDM", value); }
        }
        public string BSXWDM
        {
            get { return GetValueAsString("BSXWDM"); }
            set { SetValue("BSXWDM", value); }
        }
        public string BSYWSJ
        {
            get { return GetValueAsString("BSYWSJ"); }
            set { SetValue("BSYWSJ", value); }
        }
        public string BSGFXZ
        {
            get { return GetValueAsString("BSGFXZ"); }
            set { SetValue("BSGFXZ", value); }
        }
        public string BSWTSL
        {
            get { return GetValueAsString("BSWTSL"); }
            set { SetValue("BSWTSL", value); }
        }
        public string BSWTZJ
        {
            get { return GetValueAsString("BSWTZJ"); }
            set { SetValue("BSWTZJ", value); }
        }
        public string BSWTJG
        {
            get { return GetValueAsString("BSWTJG"); }
            set { SetValue("BSWTJG", value); }
        }
        public string BSBZ1
        {
            get { return GetValueAsString("BSBZ1"); }
            set { SetValue("BSBZ1", value); }
        }
        public string BSBZ2
        {
            get { return GetValueAsString("BSBZ2"); }
            set { SetValue("BSBZ2", value); }
        }
        public string BSDFXW
        {
            get { return GetValueAsString("BSDFXW"); }
            set { SetValue("BSDFXW", value); }
        }
        public string BSDFGD
        {
            get { return GetValueAsString("BSDFGD"); }
            set { SetValue("BSDFGD", value); }
        }
        public string BSDFXZ
        {
            get { return GetValueAsString("BSDFXZ"); }
            set { SetValue("BSDFXZ", value); }
        }
        public string BSNR1
        {
            get { return GetValueAsString("BSNR1"); }
            set { SetValue("BSNR1", value); }
        }
        public string BSNR2
        {
            get { return GetValueAsString("BSNR2"); }
            set { SetValue("BSNR2", value); }
        }
        public string BSRQ1
        {
            get { return GetValueAsString("BSRQ1"); }
            set { SetValue("BSRQ1", value); }
        }
        public string BSRQ2
        {
            get { return GetValueAsString("BSRQ2"); }
            set { SetValue("BSRQ2", value); }
        }
        public string BSWTRQ
        {
            get { return GetValueAsString("BSWTRQ"); }
            set { SetValue("BSWTRQ", value); }
        }
        public string BSWTSJ
        {
            get { return GetValueAsString("BSWTSJ"); }
            set { SetValue("BSWTSJ", value); }
        }
        public string BSCLBZ
        {
            get { return GetValueAsString("BSCLBZ"); }
            set { SetValue("BSCLBZ", value); }
        }
        public string BSBYZD
        {
            get { return GetValueAsString("BSBYZD"); }
            set { SetValue("BSBYZD", value); }
        }

        /// <summary>
        /// 获取时间
        /// 用于处理过时数据
        /// </summary>
        /// <returns></returns>
        public override DateTime GetTime()
        {
            // Reads the trimmed BSWTRQ text as yyyyMMdd: characters 0-3 give the year, 4-5 the
            // month and 6-7 the day. A blank or shorter value makes Substring throw, non-digits
            // make Convert.ToInt32 throw FormatException, and an impossible month or day makes the
            // DateTime constructor throw.
            return new DateTime(Convert.ToInt32(this.BSWTRQ.Substring(0, 4)), 
                Convert.ToInt32(this.BSWTRQ.Substring(4, 2)), 
                Convert.ToInt32(this.BSWTRQ.Substring(6, 2)));
        }

        /// <summary>
        /// Registers 25 fields in this order, all null until set. This makes HasField true for each
        /// of them and fixes the order GetFieldName returns, so the list must cover every property
        /// above.
        /// </summary>
        public FJYBSREC()
        {
            AddField("BSZJJS");
            AddField("BSYWLB");
            AddField("BSWTLX");
            AddField("BSWTXH");
            AddField("BSZQDM");
            AddField("BSGDDM");
            AddField("BSXWDM");
            AddField("BSYWSJ");
            AddField("BSGFXZ");
            AddField("BSWTSL");
            AddField("BSWTZJ");
            AddField("BSWTJG");
            AddField("BSBZ1");
            AddField("BSBZ2");
            AddField("BSDFXW");
            AddField("BSDFGD");
            AddField("BSDFXZ");
            AddField("BSNR1");
            AddField("BSNR2");
            AddField("BSRQ1");
            AddField("BSRQ2");
            AddField("BSWTRQ");
            AddField("BSWTSJ");
            AddField("BSCLBZ");
            AddField("BSBYZD");
        }
    }


    ///证券/股东成交回报
    ///证券/股东来往回报record
    [Serializable]
    public class FJYQRREC : Record
    {
        /// <summary>
        /// Same name-to-field mapping as the other record types. The string used in each accessor
        /// has to match a name registered in the constructor below.
        /// </summary>
        public string QRLSHM
        {
            get { return GetValueAsString("QRLSHM"); }
            set { SetValue("QRLSHM", value); }
        }
        public string QRZJJS
        {
            get { return GetValueAsString("QRZJJS"); }
            set { SetValue("QRZJJS", value); }
        }
        public string QRYWLB
        {
            get { return GetValueAsString("QRYWLB"); }
            set { SetValue("QRYWLB", value); }
        }
        public string QRWTLX
        {
            get { return GetValueAsString("QRWTLX"); }
            set { SetValue("QRWTLX", value); }
        }
        public string QRWTXH
        {
            get { return GetValueAsString("QRWTXH"); }
            set { SetValue("QRWTXH", value); }
        }
        public string QRZQDM
        {
            get { return GetValueAsString("QRZQDM"); }
            set { SetValue("QRZQDM", value); }
        }
        public string QRGDDM
        {
            get { return GetValueAsString("QRGDDM"); }
            set { SetValue("QRGDDM", value); }
        }
        public string QRXWDM
        {
            get { return GetValueAsString("QRXWDM"); }
            set { SetValue("QRXWDM", value); }
        }
        public string QRYWSJ
        {
            get { return GetValueAsString("QRYWSJ"); }
            set { SetValue("QRYWSJ", value); }
        }
        public string QRGFXZ
        {
            get { return GetValueAsString("QRGFXZ"); }
            set { SetValue("QRGFXZ", value); }
        }
        public string QRWTSL
        {
            get { return GetValueAsString("QRWTSL"); }
            set { SetValue("QRWTSL", value); }
        }
        public string QRWTZJ
        {
            get { return GetValueAsString("QRWTZJ"); }
            set { SetValue("QRWTZJ", value); }
        }
        public string QRWTJG
        {
            get { return GetValueAsString("QRWTJG"); }
            set { SetValue("QRWTJG", value); }
        }
        public string QRBZ1
        {
            get { return GetValueAsString("QRBZ1"); }
            set { SetValue("QRBZ1", value); }
        }
        public string QRBZ2
        {
            get { return GetValueAsString("QRBZ2"); }
            set { SetValue("QRBZ2", value); }
        }
        public string QRDFXW
        {
            get { return GetValueAsString("QRDFXW"); }
            set { SetValue("QRDFXW", value); }
        }
        public string QRDFGD
        {
            get { return GetValueAsString("QRDFGD"); }
            set { SetValue("QRDFGD", value); }
        }
        public string QRDFXZ
        {
            get { return GetValueAsString("QRDFXZ"); }
            set { SetValue("QRDFXZ", value); }
        }
        public string QRNR1
        {
            get { return GetValueAsString("QRNR1"); }
            set { SetValue("QRNR1", value); }
        }
        public string QRNR2
        {
            get { return GetValueAsString("QRNR2"); }
            set { SetValue("QRNR2", value); }
        }
        public string QRRQ1
        {
            get { return GetValueAsString("QRRQ1"); }
            set { SetValue("QRRQ1", value); }
        }
        public string QRRQ2
        {
            get { return GetValueAsString("QRRQ2"); }
            set { SetValue("QRRQ2", value); }
        }
        public string QRWTRQ
        {
            get { return GetValueAsString("QRWTRQ"); }
            set { SetValue("QRWTRQ", value); }
        }
        public string QRWTSJ
        {
            get { return GetValueAsString("QRWTSJ"); }
            set { SetValue("QRWTSJ", value); }
        }
        public string QRCWDH
        {
            get { return GetValueAsString("QRCWDH"); }
            set { SetValue("QRCWDH", value); }
        }
        public string QRQSBZ
        {
            get { return GetValueAsString("QRQSBZ"); }
            set { SetValue("QRQSBZ", value); }
        }

        /// <summary>
        /// 获取时间
        /// 用于处理过时数据
        /// </summary>
        /// <returns></returns>
        public override DateTime GetTime()
        {
            // Builds the date from QRWTRQ in yyyyMMdd layout, with the same Substring and parse
            // rules and the same exceptions as the other GetTime overrides.
            return new DateTime(Convert.ToInt32(this.QRWTRQ.Substring(0, 4)), 
                Convert.ToInt32(this.QRWTRQ.Substring(4, 2)), 
                Convert.ToInt32(this.QRWTRQ.Substring(6, 2)));
        }

        /// <summary>
        /// Registers 26 fields: QRLSHM comes first, and QRCWDH and QRQSBZ close the list. This
        /// order, not the order of the property declarations, is what GetFieldName returns.
        /// </summary>
        public FJYQRREC()
        {
            AddField("QRLSHM");
            AddField("QRZJJS");
            AddField("QRYWLB");
            AddField("QRWTLX");
            AddField("QRWTXH");
            AddField("QRZQDM");
            AddField("QRGDDM");
            AddField("QRXWDM");
            AddField("QRYWSJ");
            AddField("QRGFXZ");
            AddField("QRWTSL");
            AddField("QRWTZJ");
            AddField("QRWTJG");
            AddField("QRBZ1");
            AddField("QRBZ2");
            AddField("QRDFXW");
            AddField("QRDFGD");
            AddField("QRDFXZ");
            AddField("QRNR1");
            AddField("QRNR2");
            AddField("QRRQ1");
            AddField("QRRQ2");
            AddField("QRWTRQ");
            AddField("QRWTSJ");
            AddField("QRCWDH");
            AddField("QRQSBZ");
        }
    }


    ///中央登记table
    [Serializable]
    public class SJSKWREC : Record
    {
        /// <summary>
        /// The properties here are declared in a different order from the constructor's AddField
        /// calls; field positions come only from the constructor.
        /// </summary>
        public string KWBZNR
        {
            get { return GetValueAsString("KWBZNR"); }
            set { SetValue("KWBZNR", value); }
        }
        public string KWDZYX
        {
            get { return GetValueAsString("KWDZYX"); }
            set { SetValue("KWDZYX", value); }
        }
        public string KWYDDH
        {
            get { return GetValueAsString("KWYDDH"); }
            set { SetValue("KWYDDH", value); }
        }
        public string KWDBSF
        {
            get { return GetValueAsString("KWDBSF"); }
            set { SetValue("KWDBSF", value); }
        }
        public string KWDBXM
        {
            get { return GetValueAsString("KWDBXM"); }
            set { SetValue("KWDBXM", value); }
        }
        public string KWJGLB
        {
            get { return GetValueAsString("KWJGLB"); }
            set { SetValue("KWJGLB", value); }
        }

        public string KWZBSX
        {
            get { return GetValueAsString("KWZBSX"); }
            set { SetValue("KWZBSX", value); }
        }

        public string KWSSSX
        {
            get { return GetValueAsString("KWSSSX"); }
            set { SetValue("KWSSSX", value); }
        }

        public string KWGYSX
        {
            get { return GetValueAsString("KWGYSX"); }
            set { SetValue("KWGYSX", value); }
        }

        public string KWZYXZ
        {
            get { return GetValueAsString("KWZYXZ"); }
            set { SetValue("KWZYXZ", value); }
        }

        public string KWXLDM
        {
            get { return GetValueAsString("KWXLDM"); }
            set { SetValue("KWXLDM", value); }
        }

        public string KWCSRQ
        {
            get { return GetValueAsString("KWCSRQ"); }
            set { SetValue("KWCSRQ", value); }
        }

        public string KWGDXB
        {
            get { return GetValueAsString("KWGDXB"); }
            set { SetValue("KWGDXB", value); }
        }

        public string KWGDLB
        {
            get { return GetValueAsString("KWGDLB"); }
            set { SetValue("KWGDLB", value); }
        }

        public string KWZHLB
        {
            get { return GetValueAsString("KWZHLB"); }
            set { SetValue("KWZHLB", value); }
        }

        public string KWZZJZ
        {
            get { return GetValueAsString("KWZZJZ"); }
            set { SetValue("KWZZJZ", value); }
        }

        public string KWZZDM
        {
            get { return GetValueAsString("KWZZDM"); }
            set { SetValue("KWZZDM", value); }
        }

        public string KWSFJZ
        {
            get { return GetValueAsString("KWSFJZ"); }
            set { SetValue("KWSFJZ", value); }
        }

        public string KWKHDH
        {
            get { return GetValueAsString("KWKHDH"); }
            set { SetValue("KWKHDH", value); }
        }

        public string KWGDDM
        {
            get { return GetValueAsString("KWGDDM"); }
            set { SetValue("KWGDDM", value); }
        }

        public string KWGDXM
        {
            get { return GetValueAsString("KWGDXM"); }
            set { SetValue("KWGDXM", value); }
        }

        public string KWSFZH
        {
            get { return GetValueAsString("KWSFZH"); }
            set { SetValue("KWSFZH", value); }
        }

        public string KWYWDH
        {
            get { return GetValueAsString("KWYWDH"); }
            set { SetValue("KWYWDH", value); }
        }

        public string KWTXDZ
        {
            get { return GetValueAsString("KWTXDZ"); }
            set { SetValue("KWTXDZ", value); }
        }


        public string KWYZBM
        {
            get { return GetValueAsString("KWYZBM"); }
            set { SetValue("KWYZBM", value); }
        }

        public string KWGJDM
        {
            get { return GetValueAsString("KWGJDM"); }
            set { SetValue("KWGJDM", value); }
        }


        public string KWDHHM
        {
            get { return GetValueAsString("KWDHHM"); }
            set { SetValue("KWDHHM", value); }
        }

        public string KWCZHM
        {
            get { return GetValueAsString("KWCZHM"); }
            set { SetValue("KWCZHM", value); }
        }

        public string KWZJLB
        {
            get { return GetValueAsString("KWZJLB"); }
            set { SetValue("KWZJLB", value); }
        }

        public string KWWTRQ
        {
            get { return GetValueAsString("KWWTRQ"); }
            set { SetValue("KWWTRQ", value); }
        }

        public string KWWTXH
        {
            get { return GetValueAsString("KWWTXH"); }
            set { SetValue("KWWTXH", value); }
        }
        public string KWCLBZ
        {
            get { return GetValueAsString("KWCLBZ"); }
            set { SetValue("KWCLBZ", value); }
        }
        public string KWBYBZ
        {
            get { return GetValueAsString("KWBYBZ"); }
            set { SetValue("KWBYBZ", value); }
        }

        /// <summary>
        /// 获取时间
        /// 用于处理过时数据
        /// </summary>
        /// <returns></returns>
        public override DateTime GetTime()
        {
            // Builds the date from KWWTRQ in yyyyMMdd layout. A blank or short value throws, just
            // as in the other overrides.
            return new DateTime(Convert.ToInt32(this.KWWTRQ.Substring(0, 4)), 
                Convert.ToInt32(this.KWWTRQ.Substring(4, 2)), 
                Convert.ToInt32(this.KWWTRQ.Substring(6, 2)));
        }

        /// <summary>
        /// Registers 33 fields, one for each property above, in the order GetFieldName will return
        /// them; adding a property needs a matching AddField here.
        /// </summary>
        public SJSKWREC()
        {
            AddField("KWKHDH");
            AddField("KWGDDM");
            AddField("KWYWDH");
            AddField("KWGDXM");
            AddField("KWSFZH");
            AddField("KWSFJZ");
            AddField("KWZJLB");
            AddField("KWZZDM");
            AddField("KWZZJZ");
            AddField("KWZHLB");
            AddField("KWGDLB");
            AddField("KWGDXB");
            AddField("KWCSRQ");
            AddField("KWXLDM");
            AddField("KWZYXZ");
            AddField("KWGYSX");
            AddField("KWSSSX");
            AddField("KWZBSX");
            AddField("KWJGLB");
            AddField("KWDBXM");
            AddField("KWDBSF");
            AddField("KWTXDZ");
            AddField("KWYZBM");
            AddField("KWGJDM");
            AddField("KWYDDH");
            AddField("KWDHHM");
            AddField("KWCZHM");
            AddField("KWDZYX");
            AddField("KWBZNR");
            AddField("KWWTRQ");
            AddField("KWWTXH");
            AddField("KWCLBZ");
            AddField("KWBYBZ");
        }
    }
}

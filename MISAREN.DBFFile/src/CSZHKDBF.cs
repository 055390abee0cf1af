/*
 * Describes a three-column character DBF table. CSZHKREC reads and writes a row's values by column
 * name, and CSZHKDBF declares the expected column layout and returns rows wrapped as CSZHKREC
 * objects through its GetRecord override.
 */
namespace MISAREN.DBFFile
{
    /// <summary>
    /// 财政库单位.dbf表记录类.
    /// </summary>
    public class CSZHKREC : Record
    {
        public CSZHKREC()
        {
            AddField("ZHDWZH");
            AddField("ZHDWMC");
            AddField("ZHSSCS");
        }

        /// <summary>
        /// 账号
        /// </summary>
        public string ZHDWZH
        {
            get { return GetValueAsString("ZHDWZH"); }
            set { SetValue("ZHDWZH", value); }
        }

        /// <summary>
        /// 账户名
        /// </summary>
        public string ZHDWMC
        {
            get { return GetValueAsString("ZHDWMC"); }
            set { SetValue("ZHDWMC", value); }
        }

        /// <summary>
        /// 所属层级
        /// </summary>
        public string ZQZQLB
        {
            // This property is backed by column ZHSSCS. The property name ZQZQLB is not one of the
            // column names added in the constructor.
            get { return GetValueAsString("ZHSSCS"); }
            set { SetValue("ZHSSCS", value); }
        }

    }


    /// <summary>
    /// 财政库单位.dbf类.
    /// </summary>
    public class CSZHKDBF : DBF
    {


        public CSZHKDBF(string dbfpath)
            : base(dbfpath)
        {
            // Columns run back to back from position 1, after the one-byte dBase deletion flag:
            // 1+20=21 and 21+62=83, so each row is 84 bytes long.
            _FieldMustExist.Add(new FieldInfo("ZHDWZH", (byte)'C', 1, 20, 0));
            _FieldMustExist.Add(new FieldInfo("ZHDWMC", (byte)'C', 21, 62, 0));
            _FieldMustExist.Add(new FieldInfo("ZHSSCS", (byte)'C', 83, 1, 0));
        }
        public override Record[] GetRecord(int recno, int count)
        {
            int recnum = RecNum;
            if (recno > recnum) return null;

            int num = recnum - recno > count ? count : recnum - recno;
            CSZHKREC[] result = new CSZHKREC[num];
            for (int i = 0; i < num; i++)
                result[i] = new CSZHKREC();

            GetRecord(recno, num, (Record[])result);

            return result;
        }
    }
}

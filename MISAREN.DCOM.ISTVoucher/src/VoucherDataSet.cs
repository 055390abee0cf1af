/*
 * Holds vouchers in one serializable table of 41 columns, named as they stand. InitClass builds
 * the table from both constructors, and the Voucher property reaches it by name. New rows come
 * from NewVoucherRow, which returns VoucherRow because the table overrides NewRowFromBuilder, and
 * are added with AddVoucherRow. Each VoucherRow property unboxes the column value directly, so a
 * column left unset holds DBNull and its getter throws InvalidCastException. Only deleted has a
 * default, so it is the one column readable on a fresh row without setting it first.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.ISTVoucher
{
    /// <summary>
    /// 资金交收单数据集(旧版XML文件格式, 及向旧版备机同步的数据)
    /// </summary>
    [Serializable]
    public class VoucherDataSet : DataSet
    {
        public VoucherDataSet()
        {
            InitClass();
        }

        // Xml remoting format: the base leaves the schema to us, then the rows are read into the typed tables.
        protected VoucherDataSet(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            // InitClass runs first: the base built no schema, and all 41 columns must exist before
            // the serialized rows are read into them.
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "VoucherDataSet";
            Tables.Add(new VoucherDataTable());
        }

        public VoucherDataTable Voucher { get { return (VoucherDataTable)Tables["Voucher"]; } }

        /// <summary>
        /// 资金交收单
        /// </summary>
        public class VoucherDataTable : TypedTableBase<VoucherRow>
        {
            public VoucherDataTable()
            {
                TableName = "Voucher";
                // No column is made the primary key, so voucherId is not checked for uniqueness or
                // for null.
                Columns.Add("voucherId", typeof(int));
                // hkje is a decimal column, so its values keep exact decimal digits rather than
                // binary floating point.
                Columns.Add("hkje", typeof(decimal));
                Columns.Add("zy", typeof(string));
                Columns.Add("bz", typeof(string));
                Columns.Add("hydh", typeof(string));
                // tradeDate is one of six DateTime columns, with fillTime, checkTime, authTime,
                // sendTime and generateDate. An unset one can only be detected with IsNull, since
                // its getter throws.
                Columns.Add("tradeDate", typeof(DateTime));
                Columns.Add("state", typeof(int));
                // filler, checker, auther and sender are int columns, each followed by a string
                // name column and a DateTime column.
                Columns.Add("filler", typeof(int));
                Columns.Add("fillerName", typeof(string));
                Columns.Add("fillTime", typeof(DateTime));
                Columns.Add("checker", typeof(int));
                Columns.Add("checkerName", typeof(string));
                Columns.Add("checkTime", typeof(DateTime));
                Columns.Add("auther", typeof(int));
                Columns.Add("autherName", typeof(string));
                Columns.Add("authTime", typeof(DateTime));
                Columns.Add("sender", typeof(int));
                Columns.Add("senderName", typeof(string));
                Columns.Add("sendTime", typeof(DateTime));
                Columns.Add("accountId", typeof(int));
                Columns.Add("jsxw", typeof(string));
                Columns.Add("jszh", typeof(string));
                Columns.Add("jszhmc", typeof(string));
                Columns.Add("accountZhlx", typeof(int));
                Columns.Add("bankACId", typeof(int));
                Columns.Add("yhkhmc", typeof(string));
                Columns.Add("skyhmc", typeof(string));
                Columns.Add("skyhzh", typeof(string));
                Columns.Add("skyhhh", typeof(string));
                Columns.Add("bankZhlx", typeof(int));
                Columns.Add("type", typeof(int));
                Columns.Add("groupId", typeof(int));
                Columns.Add("my", typeof(string));
                Columns.Add("lsNo", typeof(string));
                Columns.Add("errMsg", typeof(string));
                Columns.Add("generateDate", typeof(DateTime));
                Columns.Add("pzhm", typeof(string));
                Columns.Add("ywlb", typeof(string));
                Columns.Add("byzd1", typeof(string));
                Columns.Add("byzd2", typeof(string));
                // Defaults to false, so a new row is unmarked unless set. It is an ordinary
                // column, separate from the DataRowState.Deleted that DataRow.Delete sets.
                Columns.Add("deleted", typeof(bool)).DefaultValue = false;
            }
            /// <summary>
            /// Rows.Count, which includes rows marked Deleted until AcceptChanges.
            /// </summary>
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// The cast holds because NewRowFromBuilder below returns VoucherRow.
            /// </summary>
            public VoucherRow NewVoucherRow() { return (VoucherRow)NewRow(); }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row that already belongs to this or another
            /// table.
            /// </summary>
            public void AddVoucherRow(VoucherRow row) { Rows.Add(row); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new VoucherRow(builder); }
        }

        public class VoucherRow : DataRow
        {
            internal VoucherRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// The unboxing cast means an unset int column throws InvalidCastException rather than
            /// returning 0.
            /// </summary>
            public int voucherId { get { return (int)this["voucherId"]; } set { this["voucherId"] = value; } }
            /// <summary>
            /// Unboxing to decimal needs the stored object to be a decimal, which the column type
            /// ensures once a value is set.
            /// </summary>
            public decimal hkje { get { return (decimal)this["hkje"]; } set { this["hkje"] = value; } }
            public string zy { get { return (string)this["zy"]; } set { this["zy"] = value; } }
            public string bz { get { return (string)this["bz"]; } set { this["bz"] = value; } }
            public string hydh { get { return (string)this["hydh"]; } set { this["hydh"] = value; } }
            public DateTime tradeDate { get { return (DateTime)this["tradeDate"]; } set { this["tradeDate"] = value; } }
            public int state { get { return (int)this["state"]; } set { this["state"] = value; } }
            public int filler { get { return (int)this["filler"]; } set { this["filler"] = value; } }
            public string fillerName { get { return (string)this["fillerName"]; } set { this["fillerName"] = value; } }
            public DateTime fillTime { get { return (DateTime)this["fillTime"]; } set { this["fillTime"] = value; } }
            public int checker { get { return (int)this["checker"]; } set { this["checker"] = value; } }
            public string checkerName { get { return (string)this["checkerName"]; } set { this["checkerName"] = value; } }
            public DateTime checkTime { get { return (DateTime)this["checkTime"]; } set { this["checkTime"] = value; } }
            public int auther { get { return (int)this["auther"]; } set { this["auther"] = value; } }
            public string autherName { get { return (string)this["autherName"]; } set { this["autherName"] = value; } }
            public DateTime authTime { get { return (DateTime)this["authTime"]; } set { this["authTime"] = value; } }
            public int sender { get { return (int)this["sender"]; } set { this["sender"] = value; } }
            public string senderName { get { return (string)this["senderName"]; } set { this["senderName"] = value; } }
            public DateTime sendTime { get { return (DateTime)this["sendTime"]; } set { this["sendTime"] = value; } }
            public int accountId { get { return (int)this["accountId"]; } set { this["accountId"] = value; } }
            public string jsxw { get { return (string)this["jsxw"]; } set { this["jsxw"] = value; } }
            public string jszh { get { return (string)this["jszh"]; } set { this["jszh"] = value; } }
            public string jszhmc { get { return (string)this["jszhmc"]; } set { this["jszhmc"] = value; } }
            public int accountZhlx { get { return (int)this["accountZhlx"]; } set { this["accountZhlx"] = value; } }
            public int bankACId { get { return (int)this["bankACId"]; } set { this["bankACId"] = value; } }
            public string yhkhmc { get { return (string)this["yhkhmc"]; } set { this["yhkhmc"] = value; } }
            public string skyhmc { get { return (string)this["skyhmc"]; } set { this["skyhmc"] = value; } }
            public string skyhzh { get { return (string)this["skyhzh"]; } set { this["skyhzh"] = value; } }
            public string skyhhh { get { return (string)this["skyhhh"]; } set { this["skyhhh"] = value; } }
            public int bankZhlx { get { return (int)this["bankZhlx"]; } set { this["bankZhlx"] = value; } }
            public int type { get { return (int)this["type"]; } set { this["type"] = value; } }
            public int groupId { get { return (int)this["groupId"]; } set { this["groupId"] = value; } }
            public string my { get { return (string)this["my"]; } set { this["my"] = value; } }
            public string lsNo { get { return (string)this["lsNo"]; } set { this["lsNo"] = value; } }
            public string errMsg { get { return (string)this["errMsg"]; } set { this["errMsg"] = value; } }
            public DateTime generateDate { get { return (DateTime)this["generateDate"]; } set { this["generateDate"] = value; } }
            public string pzhm { get { return (string)this["pzhm"]; } set { this["pzhm"] = value; } }
            public string ywlb { get { return (string)this["ywlb"]; } set { this["ywlb"] = value; } }
            public string byzd1 { get { return (string)this["byzd1"]; } set { this["byzd1"] = value; } }
            public string byzd2 { get { return (string)this["byzd2"]; } set { this["byzd2"] = value; } }
            /// <summary>
            /// Because the column has a default, this getter works on a new row even before deleted
            /// is set.
            /// </summary>
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
        }
    }
}

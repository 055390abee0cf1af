/*
 * A DataSet of three typed permission tables, OperatorInquire, OperatorVoucher and OperatorRTGS,
 * where each row ties a username to one account or one account-to-bank mapping. OperatorInquire
 * and OperatorRTGS share their columns through AddAccountColumns and their properties through
 * OperatorAccountRow, differing only in table name and row type. OperatorVoucher has its own
 * fund-mapping columns. Rows are made with NewXxxRow, filled, added with AddXxxRow and taken out
 * with RemoveXxxRow; no key or constraint is declared, so the same grant can be added twice.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.ISTConfig
{
    /// <summary>
    /// 操作员资金账户权限数据集(ISTCfgOperator.dat): 查询权限、凭证权限、RTGS勾单权限
    /// </summary>
    [Serializable]
    public class ISTCfgOperatorDataSet : DataSet
    {
        public ISTCfgOperatorDataSet()
        {
            InitClass();
        }

        // Xml remoting format: the base leaves the schema to us, then the rows are read into the typed tables.
        protected ISTCfgOperatorDataSet(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            // The typed tables must exist before GetSerializationData reads rows into them.
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            // Tables are added in the order Inquire, Voucher, RTGS; their names must match the
            // lookups in the three properties below.
            DataSetName = "ISTCfgOperatorDataSet";
            Tables.Add(new OperatorInquireDataTable());
            Tables.Add(new OperatorVoucherDataTable());
            Tables.Add(new OperatorRTGSDataTable());
        }

        /// <summary>
        /// Null if the named table is absent.
        /// </summary>
        public OperatorInquireDataTable OperatorInquire { get { return (OperatorInquireDataTable)Tables["OperatorInquire"]; } }
        public OperatorVoucherDataTable OperatorVoucher { get { return (OperatorVoucherDataTable)Tables["OperatorVoucher"]; } }
        public OperatorRTGSDataTable OperatorRTGS { get { return (OperatorRTGSDataTable)Tables["OperatorRTGS"]; } }

        // OperatorInquire and OperatorRTGS hold the same account columns.
        private static void AddAccountColumns(DataTable table)
        {
            // Same columns and order as ISTCfgDataSet's Account table, with username added before
            // enabled. OperatorAccountRow's property names must stay in step with these column
            // names, and a change here alters both tables.
            table.Columns.Add("accountId", typeof(int));
            table.Columns.Add("groupId", typeof(int));
            table.Columns.Add("jsxw", typeof(string));
            table.Columns.Add("jszh", typeof(string));
            table.Columns.Add("jszhmc", typeof(string));
            table.Columns.Add("zhlx", typeof(int));
            table.Columns.Add("bz", typeof(string));
            table.Columns.Add("username", typeof(string));
            // enabled defaults to true, so a new grant row is enabled unless this is cleared.
            table.Columns.Add("enabled", typeof(bool)).DefaultValue = true;
        }

        /// <summary>
        /// 资金账户查询权限
        /// </summary>
        public class OperatorInquireDataTable : TypedTableBase<OperatorInquireRow>
        {
            public OperatorInquireDataTable()
            {
                TableName = "OperatorInquire";
                AddAccountColumns(this);
            }
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// The row is detached until passed to AddOperatorInquireRow; its other columns stay
            /// DBNull until set.
            /// </summary>
            public OperatorInquireRow NewOperatorInquireRow() { return (OperatorInquireRow)NewRow(); }
            public void AddOperatorInquireRow(OperatorInquireRow row) { Rows.Add(row); }
            /// <summary>
            /// Rows.Remove takes the row out of the table at once rather than leaving it marked
            /// Deleted, so it does not appear among changed rows. E.g. with two rows, Count goes
            /// from 2 to 1.
            /// </summary>
            public void RemoveOperatorInquireRow(OperatorInquireRow row) { Rows.Remove(row); }
            /// <summary>
            /// Produces OperatorInquireRow for NewRow and for deserialized rows, which the
            /// TypedTableBase enumeration casts to.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OperatorInquireRow(builder); }
        }

        /// <summary>
        /// RTGS资金账户勾单权限
        /// </summary>
        public class OperatorRTGSDataTable : TypedTableBase<OperatorRTGSRow>
        {
            public OperatorRTGSDataTable()
            {
                TableName = "OperatorRTGS";
                AddAccountColumns(this);
            }
            public int Count { get { return Rows.Count; } }
            public OperatorRTGSRow NewOperatorRTGSRow() { return (OperatorRTGSRow)NewRow(); }
            public void AddOperatorRTGSRow(OperatorRTGSRow row) { Rows.Add(row); }
            /// <summary>
            /// As with RemoveOperatorInquireRow, the row is gone from the table, not kept as
            /// Deleted.
            /// </summary>
            public void RemoveOperatorRTGSRow(OperatorRTGSRow row) { Rows.Remove(row); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OperatorRTGSRow(builder); }
        }

        /// <summary>
        /// Base for both account-permission row types; code written against it handles rows from
        /// either OperatorInquire or OperatorRTGS.
        /// </summary>
        public class OperatorAccountRow : DataRow
        {
            internal OperatorAccountRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Getters cast directly, so reading a column that is still DBNull throws
            /// InvalidCastException; only enabled has a default.
            /// </summary>
            public int accountId { get { return (int)this["accountId"]; } set { this["accountId"] = value; } }
            public int groupId { get { return (int)this["groupId"]; } set { this["groupId"] = value; } }
            public string jsxw { get { return (string)this["jsxw"]; } set { this["jsxw"] = value; } }
            public string jszh { get { return (string)this["jszh"]; } set { this["jszh"] = value; } }
            public string jszhmc { get { return (string)this["jszhmc"]; } set { this["jszhmc"] = value; } }
            public int zhlx { get { return (int)this["zhlx"]; } set { this["zhlx"] = value; } }
            public string bz { get { return (string)this["bz"]; } set { this["bz"] = value; } }
            /// <summary>
            /// Names the operator who holds this permission; the other columns describe the
            /// account.
            /// </summary>
            public string username { get { return (string)this["username"]; } set { this["username"] = value; } }
            public bool enabled { get { return (bool)this["enabled"]; } set { this["enabled"] = value; } }
        }

        public class OperatorInquireRow : OperatorAccountRow
        {
            /// <summary>
            /// Adds no members; its own type is what TypedTableBase&lt;OperatorInquireRow&gt;
            /// enumerates and casts this table's rows to.
            /// </summary>
            internal OperatorInquireRow(DataRowBuilder builder) : base(builder) { }
        }

        public class OperatorRTGSRow : OperatorAccountRow
        {
            /// <summary>
            /// Adds no members; the separate type keeps RTGS rows distinct from Inquire rows.
            /// </summary>
            internal OperatorRTGSRow(DataRowBuilder builder) : base(builder) { }
        }

        /// <summary>
        /// 凭证(资金对应关系)权限
        /// </summary>
        public class OperatorVoucherDataTable : TypedTableBase<OperatorVoucherRow>
        {
            public OperatorVoucherDataTable()
            {
                TableName = "OperatorVoucher";
                // The columns are FundMapInfo's fields plus username and enabled, which is
                // OperatorVoucherInfo's field set with enabled added.
                Columns.Add("fundMapId", typeof(int));
                Columns.Add("groupId", typeof(int));
                Columns.Add("accountId", typeof(int));
                Columns.Add("bankACId", typeof(int));
                Columns.Add("type", typeof(int));
                Columns.Add("username", typeof(string));
                Columns.Add("enabled", typeof(bool)).DefaultValue = true;
            }
            public int Count { get { return Rows.Count; } }
            public OperatorVoucherRow NewOperatorVoucherRow() { return (OperatorVoucherRow)NewRow(); }
            public void AddOperatorVoucherRow(OperatorVoucherRow row) { Rows.Add(row); }
            /// <summary>
            /// Removes the row from the table outright, as the other Remove methods do.
            /// </summary>
            public void RemoveOperatorVoucherRow(OperatorVoucherRow row) { Rows.Remove(row); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OperatorVoucherRow(builder); }
        }

        public class OperatorVoucherRow : DataRow
        {
            internal OperatorVoucherRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// The same DBNull rule as OperatorAccountRow applies: read only columns that have been
            /// set.
            /// </summary>
            public int fundMapId { get { return (int)this["fundMapId"]; } set { this["fundMapId"] = value; } }
            public int groupId { get { return (int)this["groupId"]; } set { this["groupId"] = value; } }
            public int accountId { get { return (int)this["accountId"]; } set { this["accountId"] = value; } }
            public int bankACId { get { return (int)this["bankACId"]; } set { this["bankACId"] = value; } }
            public int type { get { return (int)this["type"]; } set { this["type"] = value; } }
            public string username { get { return (string)this["username"]; } set { this["username"] = value; } }
            public bool enabled { get { return (bool)this["enabled"]; } set { this["enabled"] = value; } }
        }
    }
}

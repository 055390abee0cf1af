/*
 * A DataSet with three typed tables, Account, Bank and Fund, each pairing a column schema with a
 * row class whose properties read and write the columns of the same names. Rows are made with
 * NewXxxRow, filled, then attached with AddXxxRow; until it is added, a row is detached and not
 * counted. Fund rows point at Account and Bank rows through accountId and bankACId, but no key,
 * relation or constraint is declared, so duplicate ids and dangling references are accepted. Each
 * table also has an enabled column defaulting to true.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.ISTConfig
{
    /// <summary>
    /// 资金账户配置数据集(ISTCfg.dat): 资金账户、银行账户、资金对应关系
    /// </summary>
    [Serializable]
    public class ISTCfgDataSet : DataSet
    {
        public ISTCfgDataSet()
        {
            InitClass();
        }

        // Xml remoting format: the base leaves the schema to us, then the rows are read into the typed tables.
        protected ISTCfgDataSet(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            // The typed tables must exist before GetSerializationData reads rows into them.
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "ISTCfgDataSet";
            // The table name set in each constructor must match the lookups in the Account, Bank
            // and Fund properties.
            Tables.Add(new AccountDataTable());
            Tables.Add(new BankDataTable());
            Tables.Add(new FundDataTable());
        }

        /// <summary>
        /// Each property returns null if its table is absent, as DataTableCollection's string
        /// indexer does.
        /// </summary>
        public AccountDataTable Account { get { return (AccountDataTable)Tables["Account"]; } }
        public BankDataTable Bank { get { return (BankDataTable)Tables["Bank"]; } }
        public FundDataTable Fund { get { return (FundDataTable)Tables["Fund"]; } }

        /// <summary>
        /// 资金账户
        /// </summary>
        public class AccountDataTable : TypedTableBase<AccountRow>
        {
            public AccountDataTable()
            {
                TableName = "Account";
                // Column names match AccountInfo's field names one for one; enabled has no
                // counterpart there.
                Columns.Add("accountId", typeof(int));
                Columns.Add("groupId", typeof(int));
                Columns.Add("jsxw", typeof(string));
                Columns.Add("jszh", typeof(string));
                Columns.Add("jszhmc", typeof(string));
                Columns.Add("zhlx", typeof(int));
                Columns.Add("bz", typeof(string));
                // Rows start enabled unless this is cleared; columns without a default start as
                // DBNull.
                Columns.Add("enabled", typeof(bool)).DefaultValue = true;
            }
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// E.g. calling NewAccountRow() on a table of 3 rows leaves Count at 3; passing that
            /// row to AddAccountRow makes it 4.
            /// </summary>
            public AccountRow NewAccountRow() { return (AccountRow)NewRow(); }
            public void AddAccountRow(AccountRow row) { Rows.Add(row); }
            /// <summary>
            /// Lets NewRow and deserialization produce AccountRow, so the cast in NewAccountRow
            /// succeeds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new AccountRow(builder); }
        }

        public class AccountRow : DataRow
        {
            internal AccountRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Getters cast directly, so reading a column that is still DBNull, such as accountId
            /// on a fresh row, throws InvalidCastException.
            /// </summary>
            public int accountId { get { return (int)this["accountId"]; } set { this["accountId"] = value; } }
            public int groupId { get { return (int)this["groupId"]; } set { this["groupId"] = value; } }
            public string jsxw { get { return (string)this["jsxw"]; } set { this["jsxw"] = value; } }
            public string jszh { get { return (string)this["jszh"]; } set { this["jszh"] = value; } }
            public string jszhmc { get { return (string)this["jszhmc"]; } set { this["jszhmc"] = value; } }
            public int zhlx { get { return (int)this["zhlx"]; } set { this["zhlx"] = value; } }
            public string bz { get { return (string)this["bz"]; } set { this["bz"] = value; } }
            public bool enabled { get { return (bool)this["enabled"]; } set { this["enabled"] = value; } }
        }

        /// <summary>
        /// 银行账户
        /// </summary>
        public class BankDataTable : TypedTableBase<BankRow>
        {
            public BankDataTable()
            {
                TableName = "Bank";
                // Column names match BankACInfo's field names one for one, plus enabled.
                Columns.Add("bankACId", typeof(int));
                Columns.Add("groupId", typeof(int));
                Columns.Add("yhkhmc", typeof(string));
                Columns.Add("skyhmc", typeof(string));
                Columns.Add("skyhzh", typeof(string));
                Columns.Add("skyhhh", typeof(string));
                Columns.Add("zhlx", typeof(int));
                Columns.Add("bz", typeof(string));
                Columns.Add("enabled", typeof(bool)).DefaultValue = true;
            }
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// The row stays detached until it is passed to AddBankRow.
            /// </summary>
            public BankRow NewBankRow() { return (BankRow)NewRow(); }
            public void AddBankRow(BankRow row) { Rows.Add(row); }
            /// <summary>
            /// Gives BankRow instances, so NewBankRow's cast succeeds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new BankRow(builder); }
        }

        public class BankRow : DataRow
        {
            internal BankRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// The same DBNull rule as AccountRow applies: unset columns throw on read.
            /// </summary>
            public int bankACId { get { return (int)this["bankACId"]; } set { this["bankACId"] = value; } }
            public int groupId { get { return (int)this["groupId"]; } set { this["groupId"] = value; } }
            public string yhkhmc { get { return (string)this["yhkhmc"]; } set { this["yhkhmc"] = value; } }
            public string skyhmc { get { return (string)this["skyhmc"]; } set { this["skyhmc"] = value; } }
            public string skyhzh { get { return (string)this["skyhzh"]; } set { this["skyhzh"] = value; } }
            public string skyhhh { get { return (string)this["skyhhh"]; } set { this["skyhhh"] = value; } }
            public int zhlx { get { return (int)this["zhlx"]; } set { this["zhlx"] = value; } }
            public string bz { get { return (string)this["bz"]; } set { this["bz"] = value; } }
            public bool enabled { get { return (bool)this["enabled"]; } set { this["enabled"] = value; } }
        }

        /// <summary>
        /// 资金对应关系(资金账户 - 银行账户)
        /// </summary>
        public class FundDataTable : TypedTableBase<FundRow>
        {
            public FundDataTable()
            {
                TableName = "Fund";
                // Columns match FundMapInfo's fields plus enabled; accountId and bankACId are
                // plain ints with no enforced link to Account or Bank.
                Columns.Add("fundMapId", typeof(int));
                Columns.Add("groupId", typeof(int));
                Columns.Add("accountId", typeof(int));
                Columns.Add("bankACId", typeof(int));
                Columns.Add("type", typeof(int));
                Columns.Add("enabled", typeof(bool)).DefaultValue = true;
            }
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// A new FundRow has enabled true and its five other columns DBNull; reading any of
            /// those before assignment throws.
            /// </summary>
            public FundRow NewFundRow() { return (FundRow)NewRow(); }
            public void AddFundRow(FundRow row) { Rows.Add(row); }
            /// <summary>
            /// Gives FundRow instances for NewFundRow and for deserialized rows.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new FundRow(builder); }
        }

        public class FundRow : DataRow
        {
            internal FundRow(DataRowBuilder builder) : base(builder) { }
            public int fundMapId { get { return (int)this["fundMapId"]; } set { this["fundMapId"] = value; } }
            public int groupId { get { return (int)this["groupId"]; } set { this["groupId"] = value; } }
            public int accountId { get { return (int)this["accountId"]; } set { this["accountId"] = value; } }
            public int bankACId { get { return (int)this["bankACId"]; } set { this["bankACId"] = value; } }
            public int type { get { return (int)this["type"]; } set { this["type"] = value; } }
            /// <summary>
            /// enabled is the only column with a default, so it is the only one readable on an
            /// unset row.
            /// </summary>
            public bool enabled { get { return (bool)this["enabled"]; } set { this["enabled"] = value; } }
        }
    }
}

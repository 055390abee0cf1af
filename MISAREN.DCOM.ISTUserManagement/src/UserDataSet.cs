/*
 * Holds user configuration in memory as three typed tables, User, Auth and AuthList, inside one
 * serializable DataSet. Both constructors call InitClass, which adds the tables. The table
 * properties then find them by the TableName each table constructor sets, so a table renamed there
 * would make its property return null. Each table overrides NewRowFromBuilder, so NewRow and row
 * enumeration yield the typed row classes. Their properties cast the stored column value directly,
 * so reading a column that holds DBNull throws InvalidCastException.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.ISTUserManagement
{
    /// <summary>
    /// IST用户配置数据集: 用户信息(UserCfg.dat)、用户权限(AuthCfg.dat)、权限列表(AuthList.dat)
    /// </summary>
    [Serializable]
    public class UserDataSet : DataSet
    {
        public UserDataSet()
        {
            InitClass();
        }

        // Xml remoting format: the base leaves the schema to us, then the rows are read into the typed tables.
        protected UserDataSet(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            // InitClass must come before GetSerializationData, because the base was told not to
            // build a schema and the rows can only be read into tables that already exist.
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "UserDataSet";
            Tables.Add(new UserDataTable());
            Tables.Add(new AuthDataTable());
            Tables.Add(new AuthListDataTable());
        }

        public UserDataTable User { get { return (UserDataTable)Tables["User"]; } }
        public AuthDataTable Auth { get { return (AuthDataTable)Tables["Auth"]; } }
        public AuthListDataTable AuthList { get { return (AuthListDataTable)Tables["AuthList"]; } }

        /// <summary>
        /// 用户信息, 主键UserId
        /// </summary>
        public class UserDataTable : TypedTableBase<UserRow>
        {
            public UserDataTable()
            {
                TableName = "User";
                DataColumn userId = Columns.Add("UserId", typeof(int));
                Columns.Add("Name", typeof(string));
                Columns.Add("Password", typeof(string));
                Columns.Add("Description", typeof(string));
                Columns.Add("IsAdministrator", typeof(bool));
                Columns.Add("IsGroupLeader", typeof(bool));
                Columns.Add("GroupId", typeof(int));
                // A new row starts with Enable true unless it is set; every other column starts as
                // DBNull.
                Columns.Add("Enable", typeof(bool)).DefaultValue = true;
                Columns.Add("LastLogin", typeof(DateTime));
                // Setting the primary key makes UserId unique and non-null, so adding a row with a
                // repeated UserId throws ConstraintException and one without a UserId throws
                // NoNullAllowedException.
                PrimaryKey = new DataColumn[] { userId };
            }
            /// <summary>
            /// The cast holds because NewRowFromBuilder below creates UserRow.
            /// </summary>
            public UserRow NewUserRow() { return (UserRow)NewRow(); }
            public void AddUserRow(UserRow row) { Rows.Add(row); }
            public void AddUserRow(int UserId, string Name, string Password, string Description, bool IsAdministrator, bool IsGroupLeader, int GroupId, bool Enable, DateTime LastLogin)
            {
                // Rows.Add maps the values by position, so the parameter order must follow the
                // Columns.Add order in the constructor, from UserId to LastLogin.
                Rows.Add(UserId, Name, Password, Description, IsAdministrator, IsGroupLeader, GroupId, Enable, LastLogin);
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new UserRow(builder); }
        }

        public class UserRow : DataRow
        {
            internal UserRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Like every row property here, the getter unboxes the stored object, so an unset
            /// column throws instead of giving 0, false or null.
            /// </summary>
            public int UserId { get { return (int)this["UserId"]; } set { this["UserId"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }
            public string Description { get { return (string)this["Description"]; } set { this["Description"] = value; } }
            public bool IsAdministrator { get { return (bool)this["IsAdministrator"]; } set { this["IsAdministrator"] = value; } }
            public bool IsGroupLeader { get { return (bool)this["IsGroupLeader"]; } set { this["IsGroupLeader"] = value; } }
            public int GroupId { get { return (int)this["GroupId"]; } set { this["GroupId"] = value; } }
            public bool Enable { get { return (bool)this["Enable"]; } set { this["Enable"] = value; } }
            public DateTime LastLogin { get { return (DateTime)this["LastLogin"]; } set { this["LastLogin"] = value; } }
        }

        /// <summary>
        /// 用户权限
        /// </summary>
        public class AuthDataTable : TypedTableBase<AuthRow>
        {
            public AuthDataTable()
            {
                TableName = "Auth";
                // Auth has no primary key, so one UserId can have many rows and exact duplicates
                // are kept.
                Columns.Add("UserId", typeof(int));
                Columns.Add("AuthCode", typeof(string));
                Columns.Add("AuthDes", typeof(string));
                Columns.Add("AuthType", typeof(string));
                Columns.Add("NeedKey", typeof(bool));
            }
            /// <summary>
            /// Counts every row in Rows, including rows marked Deleted that have not yet been
            /// accepted.
            /// </summary>
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// The cast holds because NewRowFromBuilder below returns AuthRow.
            /// </summary>
            public AuthRow NewAuthRow() { return (AuthRow)NewRow(); }
            public void AddAuthRow(AuthRow row) { Rows.Add(row); }
            public void AddAuthRow(int UserId, string AuthCode, string AuthDes, string AuthType, bool NeedKey)
            {
                // Values go in column order: UserId, AuthCode, AuthDes, AuthType, NeedKey.
                Rows.Add(UserId, AuthCode, AuthDes, AuthType, NeedKey);
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new AuthRow(builder); }
        }

        public class AuthRow : DataRow
        {
            internal AuthRow(DataRowBuilder builder) : base(builder) { }
            public int UserId { get { return (int)this["UserId"]; } set { this["UserId"] = value; } }
            public string AuthCode { get { return (string)this["AuthCode"]; } set { this["AuthCode"] = value; } }
            public string AuthDes { get { return (string)this["AuthDes"]; } set { this["AuthDes"] = value; } }
            public string AuthType { get { return (string)this["AuthType"]; } set { this["AuthType"] = value; } }
            public bool NeedKey { get { return (bool)this["NeedKey"]; } set { this["NeedKey"] = value; } }
        }

        /// <summary>
        /// 权限列表
        /// </summary>
        public class AuthListDataTable : TypedTableBase<AuthListRow>
        {
            public AuthListDataTable()
            {
                TableName = "AuthList";
                // AuthList has the Auth columns without UserId, and it has no key, so a repeated
                // AuthCode is accepted.
                Columns.Add("AuthCode", typeof(string));
                Columns.Add("AuthDes", typeof(string));
                Columns.Add("AuthType", typeof(string));
                Columns.Add("NeedKey", typeof(bool));
            }
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// Only a values overload is given. Rows go in as AuthCode, AuthDes, AuthType, NeedKey,
            /// and other row additions go through Rows or NewRow directly.
            /// </summary>
            public void AddAuthListRow(string AuthCode, string AuthDes, string AuthType, bool NeedKey)
            {
                Rows.Add(AuthCode, AuthDes, AuthType, NeedKey);
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new AuthListRow(builder); }
        }

        public class AuthListRow : DataRow
        {
            internal AuthListRow(DataRowBuilder builder) : base(builder) { }
            public string AuthCode { get { return (string)this["AuthCode"]; } set { this["AuthCode"] = value; } }
            public string AuthDes { get { return (string)this["AuthDes"]; } set { this["AuthDes"] = value; } }
            public string AuthType { get { return (string)this["AuthType"]; } set { this["AuthType"] = value; } }
            /// <summary>
            /// NeedKey has no default, so reading it on a row where it was never set throws
            /// InvalidCastException.
            /// </summary>
            public bool NeedKey { get { return (bool)this["NeedKey"]; } set { this["NeedKey"] = value; } }
        }
    }
}

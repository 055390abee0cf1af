/*
 * Keeps one table, RTGSConfig, of per-account values inside a serializable DataSet. InitClass
 * builds it from both constructors, and the RTGSConfig property reaches it by table name. Total,
 * Remain and TimeStamp are held as strings, so any arithmetic or comparison on them needs parsing
 * outside this class; End is the only typed flag.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.ISTVoucher
{
    /// <summary>
    /// RTGS自动勾单额度配置数据集(RTGSCfg.dat)
    /// </summary>
    [Serializable]
    public class RTGSConfigDS : DataSet
    {
        public RTGSConfigDS()
        {
            InitClass();
        }

        // Xml remoting format: the base leaves the schema to us, then the rows are read into the typed tables.
        protected RTGSConfigDS(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            // InitClass runs first so that GetSerializationData has the RTGSConfig table to fill.
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "RTGSConfigDS";
            Tables.Add(new RTGSConfigDataTable());
        }

        public RTGSConfigDataTable RTGSConfig { get { return (RTGSConfigDataTable)Tables["RTGSConfig"]; } }

        /// <summary>
        /// 资金账户的额度、余额、结束标识、时间戳
        /// </summary>
        public class RTGSConfigDataTable : TypedTableBase<RTGSConfigRow>
        {
            public RTGSConfigDataTable()
            {
                TableName = "RTGSConfig";
                // There is no primary key, so the same Account may appear in more than one row.
                Columns.Add("Account", typeof(string));
                Columns.Add("Total", typeof(string));
                Columns.Add("Remain", typeof(string));
                Columns.Add("End", typeof(bool));
                Columns.Add("TimeStamp", typeof(string));
            }
            /// <summary>
            /// The cast holds because NewRowFromBuilder returns RTGSConfigRow.
            /// </summary>
            public RTGSConfigRow NewRTGSConfigRow() { return (RTGSConfigRow)NewRow(); }
            public void AddRTGSConfigRow(RTGSConfigRow row) { Rows.Add(row); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new RTGSConfigRow(builder); }
        }

        public class RTGSConfigRow : DataRow
        {
            internal RTGSConfigRow(DataRowBuilder builder) : base(builder) { }
            public string Account { get { return (string)this["Account"]; } set { this["Account"] = value; } }
            public string Total { get { return (string)this["Total"]; } set { this["Total"] = value; } }
            public string Remain { get { return (string)this["Remain"]; } set { this["Remain"] = value; } }
            /// <summary>
            /// Throws InvalidCastException if End was never set, since the column has no default
            /// and holds DBNull.
            /// </summary>
            public bool End { get { return (bool)this["End"]; } set { this["End"] = value; } }
            public string TimeStamp { get { return (string)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
        }
    }
}

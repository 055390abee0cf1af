/*
 * Holds processing records in a single serializable table whose eight columns are all strings.
 * InitClass builds the RTGSProcInfo table from either constructor, and the property finds it by
 * name. The table offers no typed add method. Rows are therefore made with NewRow, which yields
 * RTGSProcInfoRow through NewRowFromBuilder, and added through Rows.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.ISTVoucher
{
    /// <summary>
    /// RTGS自动勾单处理记录数据集(旧版XML文件格式)
    /// </summary>
    [Serializable]
    public class RTGSProcInfoDS : DataSet
    {
        public RTGSProcInfoDS()
        {
            InitClass();
        }

        // Xml remoting format: the base leaves the schema to us, then the rows are read into the typed tables.
        protected RTGSProcInfoDS(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            // The table must exist before GetSerializationData reads rows into it.
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "RTGSProcInfoDS";
            Tables.Add(new RTGSProcInfoDataTable());
        }

        public RTGSProcInfoDataTable RTGSProcInfo { get { return (RTGSProcInfoDataTable)Tables["RTGSProcInfo"]; } }

        /// <summary>
        /// RTGS勾单处理记录
        /// </summary>
        public class RTGSProcInfoDataTable : TypedTableBase<RTGSProcInfoRow>
        {
            public RTGSProcInfoDataTable()
            {
                TableName = "RTGSProcInfo";
                // The array order is the column order, so a positional Rows.Add must give ID first
                // and ProcTime last.
                foreach (string name in new string[] { "ID", "InstType", "ProcType", "ProcAct", "ProcCash", "ProcUser", "ProcAdd", "ProcTime" })
                {
                    // Every column is string-typed, so no value is parsed or type-checked on the
                    // way in.
                    Columns.Add(name, typeof(string));
                }
            }
            /// <summary>
            /// Rows.Count, which still includes rows marked Deleted until AcceptChanges.
            /// </summary>
            public int Count { get { return Rows.Count; } }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new RTGSProcInfoRow(builder); }
        }

        public class RTGSProcInfoRow : DataRow
        {
            internal RTGSProcInfoRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// An unset column holds DBNull, and the string cast then throws InvalidCastException.
            /// </summary>
            public string ID { get { return (string)this["ID"]; } set { this["ID"] = value; } }
            public string InstType { get { return (string)this["InstType"]; } set { this["InstType"] = value; } }
            public string ProcType { get { return (string)this["ProcType"]; } set { this["ProcType"] = value; } }
            public string ProcAct { get { return (string)this["ProcAct"]; } set { this["ProcAct"] = value; } }
            public string ProcCash { get { return (string)this["ProcCash"]; } set { this["ProcCash"] = value; } }
            public string ProcUser { get { return (string)this["ProcUser"]; } set { this["ProcUser"] = value; } }
            public string ProcAdd { get { return (string)this["ProcAdd"]; } set { this["ProcAdd"] = value; } }
            public string ProcTime { get { return (string)this["ProcTime"]; } set { this["ProcTime"] = value; } }
        }
    }
}

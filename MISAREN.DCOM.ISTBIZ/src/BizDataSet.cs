/*
 * A DataSet holding one typed table, Biz, whose rows carry an int ID, a byte[] payload, a short
 * ProcID and a deleted flag. Both constructors run InitClass, so the typed table exists whether
 * the set is built fresh or deserialized.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.ISTBIZ
{
    /// <summary>
    /// 业务数据集(旧版XML文件格式 &lt;业务&gt;.&lt;日期&gt;.dat): 每条记录为序列化的业务对象
    /// </summary>
    [Serializable]
    public class BizDataSet : DataSet
    {
        public BizDataSet()
        {
            InitClass();
        }

        // Xml remoting format: the base leaves the schema to us, then the rows are read into the typed tables.
        protected BizDataSet(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            // Must run before GetSerializationData so the incoming rows have the typed table to
            // fill.
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "BizDataSet";
            Tables.Add(new BizDataTable());
        }

        /// <summary>
        /// Null if no table named Biz is present.
        /// </summary>
        public BizDataTable Biz { get { return (BizDataTable)Tables["Biz"]; } }

        /// <summary>
        /// 业务记录
        /// </summary>
        public class BizDataTable : TypedTableBase<BizRow>
        {
            public BizDataTable()
            {
                TableName = "Biz";
                Columns.Add("ID", typeof(int));
                Columns.Add("data", typeof(byte[]));
                Columns.Add("ProcID", typeof(short));
                // New rows start with deleted false; the other columns stay DBNull until set.
                Columns.Add("deleted", typeof(bool)).DefaultValue = false;
            }
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// Makes NewRow and deserialization create BizRow objects, which TypedTableBase
            /// enumeration casts to.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new BizRow(builder); }
        }

        public class BizRow : DataRow
        {
            internal BizRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Getters cast directly, so reading a column that is still DBNull throws
            /// InvalidCastException.
            /// </summary>
            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public byte[] data { get { return (byte[])this["data"]; } set { this["data"] = value; } }
            public short ProcID { get { return (short)this["ProcID"]; } set { this["ProcID"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
        }
    }
}

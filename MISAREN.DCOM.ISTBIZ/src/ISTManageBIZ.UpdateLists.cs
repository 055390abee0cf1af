/*
 * Writes changed business records back into per-business SQLite files and hosts the .NET Remoting
 * endpoint for this service. Each private update method maps the business name and type to a file
 * prefix and table name. It then makes sure a connection string for that prefix is cached in
 * DBFlNmPrfx2DBConnectString, creating the file on first use under a lock. Next it opens a
 * connection and runs every UPDATE twice, once on the table and once on the same table under the
 * bk schema, all inside one transaction. After commit it stamps GlobalBuffer's XmlUpdateTime for
 * the business and logs the caller's login name with the record IDs. The private methods return 0
 * or -1, and the public methods turn that into RSERV_ERR_TYPE codes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using MISAREN.DCOM.Remoting;

using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.Compatibility;
using MISAREN.DCOM.Common;

using MISAREN.Log;

namespace MISAREN.DCOM.ISTBIZ
{
    /// <summary>
    /// 曾经在这个类里访问数据库正常 at 2013年7月30日 
    /// 但是，后来修改访问方式为，为每个访问数据库接口函数创建独立的数据库连接对象，执行，然后释放, at 2013年11月8日
    /// </summary>
    public partial class ISTManageBIZ : MarshalByRefObject, IBIZ
    {
        #region 私有成员变量
        //日志流成员
        static ILog logger = new Logger();

        //服务提供者
        static BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();

        //通道以及客户端提供者对象声明
        static BinaryClientFormatterSinkProvider clientProvider = null;

        //记录每个SQLite数据库当前的最大ID号
        static int MaxFJYID = 0;
        static int MaxGGTID = 0;

        static object hasDailyInit = false;
        #endregion

        #region 公有成员变量
        //是否启用日志
        public static bool _isLog = false;
        #endregion
        #region 私有方法
        /// <summary>
        /// 以参数形式向命令添加文本值
        /// </summary>
        /// <param name="_cmd"></param>
        /// <param name="_name"></param>
        /// <param name="_value"></param>
        private static void AddTextSQLParameter(SQLiteCommand _cmd, string _name, object _value)
        {
            // A null value is stored as an empty string rather than as a database NULL. Any other
            // value is stored as its ToString() text; for example, the number 5 is stored as "5".
            _cmd.Parameters.AddWithValue(_name, null == _value ? "" : _value.ToString());
        }

        /// <summary>
        /// 更新数据库记录列表(一般是结果数据)
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_bizType"></param>
        /// <param name="_infoRecordList"></param>
        /// <returns></returns>
        private int UpdateInfoRecListOfSQLiteDB(string _bizName, string _bizType, List<EtyInfoRecord> _infoRecordList)
        {
            // These three objects are declared outside the try so the catch block can hand
            // whichever of them were created to ReleaseSQLiteObjects.
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            SQLiteTransaction trans = null;
            try
            {
                string dbConnectionString = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizType);
                string tableName = ConvertBizName2DBTableName(_bizName, _bizType);
                // The cache is static and shared by every thread calling the Remoting singleton.
                // The lock keeps two callers from both running InitSQLiteDBFile for the same
                // prefix and racing on the dictionary.
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        dbConnectionString = InitSQLiteDBFile(fileNamePrefix);
                        if (null == dbConnectionString)
                        {
                            // Returning from inside the lock releases it, and nothing is cached
                            // for the prefix, so the next call tries InitSQLiteDBFile again.
                            return -1;
                        }
                        DBFlNmPrfx2DBConnectString[fileNamePrefix] = dbConnectionString;
                    }
                    else
                    {
                        dbConnectionString = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                // The connection is opened by file prefix; the connection string looked up above
                // is not passed in.
                conn = OpenSQLiteConnection(fileNamePrefix);
                string sql = "";
                cmd = new SQLiteCommand();
                cmd.Connection = conn;
                // The updates for every record, on both the table and its bk copy, go into this
                // single transaction. Either all of them are committed together, or none are if an
                // exception skips the Commit.
                trans = conn.BeginTransaction();
                cmd.Transaction = trans;

                //将所有结果数据记录插入具有ID的记录
                foreach (EtyInfoRecord record in _infoRecordList)
                {
                    // Clearing the parameters per record keeps the previous record's values and
                    // names from being bound again. Without it, AddWithValue would keep appending
                    // parameters under the same names.
                    cmd.Parameters.Clear();
                    // The statement below names @CheckField, @Data and @BYZD as well as the five
                    // text parameters. The only other call that adds to the parameter list here is
                    // AddDataCheckFieldBYZDSQLParameters.
                    AddDataCheckFieldBYZDSQLParameters(record, ref cmd);
                    AddTextSQLParameter(cmd, "@ClientOrderID", record.OrdrID);
                    AddTextSQLParameter(cmd, "@OrgnlClientOrderID", record.OrgnlOrdrID);
                    AddTextSQLParameter(cmd, "@BizTp", record.BizTp);
                    AddTextSQLParameter(cmd, "@InstrTp", record.InstrTp);
                    AddTextSQLParameter(cmd, "@ResultCode", record.ResultCode);
                    // GroupID, State and ID are concatenated into the SQL text as their ToString()
                    // values. The string-like fields go through named parameters.
                    sql = "update " + tableName + " set ClientOrderID=" + "@ClientOrderID" + ",OrgnlClientOrderID=" + "@OrgnlClientOrderID" + "," + "GroupID=" + record.GroupID + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + record.State + "," + "ResultCode=" + "@ResultCode" + "," + "CheckField=" + "@CheckField" + "," + "Data=" + "@Data" + "," + "BYZD=" + "@BYZD" + "  where id=" + record.ID;

                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();

                    //备份机构数据
                    sql = "update " + "bk" + "." + tableName + " set ClientOrderID=" + "@ClientOrderID" + ",OrgnlClientOrderID=" + "@OrgnlClientOrderID" + "," + "GroupID=" + record.GroupID + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + record.State + "," + "ResultCode=" + "@ResultCode" + "," + "CheckField=" + "@CheckField" + "," + "Data=" + "@Data" + "," + "BYZD=" + "@BYZD" + "  where id=" + record.ID;

                    // The bk statement uses the same parameter names, so the parameters bound for
                    // the main update are reused without clearing.
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }

                // The commit happens only after every record has been written to both tables.
                trans.Commit();

                //释放对象
                trans.Dispose();
                cmd.Dispose();
                conn.Dispose();

                
                // The timestamp is keyed by business name, not by table, and it is set only after
                // a successful commit.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;

                //获取一下存量接口的登录客户端机构用户名称
                string loginName = GetISTClientCallerLoginName();
                StringBuilder stb2 = new StringBuilder();
                //记录一下操作的原始结果数据记录的ID
                foreach (EtyInfoRecord record in _infoRecordList)
                {
                    stb2.Append(record.ID + ",");
                }
                // The IDs are joined with commas and the trailing comma is trimmed. For example,
                // records 3 and 7 are logged as "记录ID:3,7".
                logger.PublishMsg(LogLevel.INFO, "终端用户" + loginName + ":更新了" + _infoRecordList.Count + "条" + _bizName + "业务记录，记录ID:" + stb2.ToString().TrimEnd(','));

                return 0;

            }
            catch (Exception exp)
            {
                // Any exception lands here and yields -1, including one raised after the commit,
                // such as during the login-name lookup or logging. In that case the rows are
                // already saved.
                ReleaseSQLiteObjects(trans, cmd, conn);
                logger.PublishMsg(LogLevel.FATAL, true, "更新数据库记录列表失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据库记录列表(一般是资金账号基本信息发送结果)
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_bizRecordList"></param>
        /// <returns></returns>
        private int UpdateFJYBizRecListOfSQLiteDB(string _bizName, List<EtyBizRecord> _bizRecordList)
        {
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            SQLiteTransaction trans = null;
            try
            {
                //构建FJYInfo的临时变量，为了得到一个信息记录文件的BizType
                EtyBizRecord tmpBizRec = _bizRecordList[0];
                // Only the first record's BizTp picks the database file and table, so every record
                // in the list is written into that one table. An empty list throws at index 0 and
                // returns -1 from the catch; the public caller returns early before that can
                // happen.
                MISAREN.DCOM.Entity.Compatibility.FJYInfo tempFJYInfo =MISAREN.DCOM.Entity.HelpTool.DeserializeBinary<MISAREN.DCOM.Entity.Compatibility.FJYInfo>(tmpBizRec.Data);

                string dbConnectionString = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, tempFJYInfo.BizTp);
                string tableName = ConvertBizName2DBTableName(_bizName, tempFJYInfo.BizTp);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        dbConnectionString = InitSQLiteDBFile(fileNamePrefix);
                        if (null == dbConnectionString)
                        {
                            return -1;
                        }
                        DBFlNmPrfx2DBConnectString[fileNamePrefix] = dbConnectionString;
                    }
                    else
                    {
                        dbConnectionString = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                conn = OpenSQLiteConnection(fileNamePrefix);
                string sql = "";
                cmd = new SQLiteCommand();
                cmd.Connection = conn;
                trans = conn.BeginTransaction();
                cmd.Transaction = trans;

                //遍历信息记录列表，构造sql，执行入库操作
                foreach (EtyBizRecord record in _bizRecordList)
                {
                    // Each record's Data is deserialized again to read its own GroupId, State and
                    // text fields.
                    MISAREN.DCOM.Entity.Compatibility.FJYInfo fjyInfo = MISAREN.DCOM.Entity.HelpTool.DeserializeBinary<MISAREN.DCOM.Entity.Compatibility.FJYInfo>(record.Data);

                    // OldData stores the record's raw serialized bytes as a binary parameter, not
                    // the deserialized fields.
                    SQLiteParameter paramOldData = new SQLiteParameter("@OldData", System.Data.DbType.Binary);
                    paramOldData.SourceColumn = "OldData";
                    paramOldData.Value = record.Data;

                    // State is cast to short so its numeric value, not a name, is placed into the
                    // SQL text.
                    sql = "update " + tableName + " set ClientOrderID=" + "@ClientOrderID" + "," + "GroupID=" + fjyInfo.GroupId + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + (short)fjyInfo.State + "," + "ResultCode=" + "@ResultCode" + "," + "OldData" + "=@OldData" + "  where id=" + record.ID;

                    // The same paramOldData object is added once per statement. The list is
                    // cleared first so that the second Add in the bk update does not collide with
                    // the first.
                    cmd.Parameters.Clear();
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(paramOldData);
                    AddTextSQLParameter(cmd, "@ClientOrderID", fjyInfo.ClntOrdrId);
                    AddTextSQLParameter(cmd, "@BizTp", fjyInfo.BizTp);
                    AddTextSQLParameter(cmd, "@InstrTp", fjyInfo.InstrctnTp);
                    AddTextSQLParameter(cmd, "@ResultCode", fjyInfo.RsltCd);
                    cmd.ExecuteNonQuery();

                    //备份机构数据
                    sql = "update " + "bk" + "." + tableName + " set ClientOrderID=" + "@ClientOrderID" + "," + "GroupID=" + fjyInfo.GroupId + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + (short)fjyInfo.State + "," + "ResultCode=" + "@ResultCode" + ",OldData=@OldData" + "  where id=" + record.ID;
                    cmd.Parameters.Clear();
                    cmd.CommandText = sql;
                    // The parameter list is rebuilt for the bk statement in the same order and
                    // with the same values as the main one.
                    cmd.Parameters.Add(paramOldData);
                    AddTextSQLParameter(cmd, "@ClientOrderID", fjyInfo.ClntOrdrId);
                    AddTextSQLParameter(cmd, "@BizTp", fjyInfo.BizTp);
                    AddTextSQLParameter(cmd, "@InstrTp", fjyInfo.InstrctnTp);
                    AddTextSQLParameter(cmd, "@ResultCode", fjyInfo.RsltCd);
                    cmd.ExecuteNonQuery();
                }

                trans.Commit();

                //释放对象
                trans.Dispose();
                cmd.Dispose();
                conn.Dispose();

                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;

                //获取一下存量接口的登录客户端机构用户名称
                string loginName = GetISTClientCallerLoginName();

                //记录一下操作的原始资金帐号业务数据的ID
                StringBuilder stb2 = new StringBuilder();
                foreach (EtyBizRecord record in _bizRecordList)
                {
                    stb2.Append(record.ID + ",");
                }
                logger.PublishMsg(LogLevel.INFO, "终端用户" + loginName + ":更新了" + _bizRecordList.Count + "条" + _bizName + "业务记录，记录ID:" + stb2.ToString().TrimEnd(','));

                return 0;

            }
            catch (Exception exp)
            {
                ReleaseSQLiteObjects(trans, cmd, conn);
                logger.PublishMsg(LogLevel.FATAL, true, "更新数据库记录列表失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据库业务数据
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_bizType"></param>
        /// <param name="_infoRecord"></param>
        /// <returns></returns>
        private int UpdateInfoRecOfSQLiteDB(string _bizName, string _bizType, EtyInfoRecord _infoRecord)
        {
            // Single-record form of UpdateInfoRecListOfSQLiteDB. It uses the same file resolution
            // and one transaction covering both the table and its bk copy.
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            SQLiteTransaction trans = null;
            try
            {
                string dbConnectionString = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizType);
                string tableName = ConvertBizName2DBTableName(_bizName, _bizType);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        dbConnectionString = InitSQLiteDBFile(fileNamePrefix);
                        if (null == dbConnectionString)
                        {
                            return -1;
                        }
                        DBFlNmPrfx2DBConnectString[fileNamePrefix] = dbConnectionString;
                    }
                    else
                    {
                        dbConnectionString = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                conn = OpenSQLiteConnection(fileNamePrefix);
                string sql = "";
                cmd = new SQLiteCommand();
                cmd.Connection = conn;
                trans = conn.BeginTransaction();
                cmd.Transaction = trans;

                AddDataCheckFieldBYZDSQLParameters(_infoRecord, ref cmd);
                AddTextSQLParameter(cmd, "@ClientOrderID", _infoRecord.OrdrID);
                AddTextSQLParameter(cmd, "@OrgnlClientOrderID", _infoRecord.OrgnlOrdrID);
                AddTextSQLParameter(cmd, "@BizTp", _infoRecord.BizTp);
                AddTextSQLParameter(cmd, "@InstrTp", _infoRecord.InstrTp);
                AddTextSQLParameter(cmd, "@ResultCode", _infoRecord.ResultCode);
                sql = "update " + tableName + " set ClientOrderID=" + "@ClientOrderID" + ",OrgnlClientOrderID=" + "@OrgnlClientOrderID" + "," + "GroupID=" + _infoRecord.GroupID + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + _infoRecord.State + "," + "ResultCode=" + "@ResultCode" + ",CheckField=" + "@CheckField" + ",Data=" + "@Data" + ",BYZD=" + "@BYZD" + "  where id=" + _infoRecord.ID;

                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();

                //备份机构数据
                sql = "update " + "bk" + "." + tableName + " set ClientOrderID=" + "@ClientOrderID" + ",OrgnlClientOrderID=" + "@OrgnlClientOrderID" + "," + "GroupID=" + _infoRecord.GroupID + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + _infoRecord.State + "," + "ResultCode=" + "@ResultCode" + ",CheckField=" + "@CheckField" + ",Data=" + "@Data" + ",BYZD=" + "@BYZD" + "  where id=" + _infoRecord.ID;
                // No Parameters.Clear is needed here because the bk statement binds exactly the
                // parameters already added.
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();

                trans.Commit();

                //释放对象
                trans.Dispose();
                cmd.Dispose();
                conn.Dispose();

                
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;

                string loginName = GetISTClientCallerLoginName();
                // State is cast to RecordState so the log shows the state's name.
                logger.PublishMsg(LogLevel.DEBUG, "终端用户" + loginName + ":更新了1条" + _bizName + "业务记录(id:" + _infoRecord.ID + ",state:" + (RecordState)_infoRecord.State + ")");
                return 0;
            }
            catch (Exception exp)
            {
                ReleaseSQLiteObjects(trans, cmd, conn);
                logger.PublishMsg(LogLevel.FATAL, true, "更新数据库记录失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据库业务数据
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_bizRecord"></param>
        /// <returns></returns>
        private int UpdateGGTBizRecOfSQLiteDB(string _bizName, EtyBizRecord _bizRecord)
        {
            // The file and table come from the BizTp inside the record's deserialized GGTInfo, not
            // from a caller-supplied type. This means a Data blob that fails to deserialize
            // returns -1 before any database work.
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            SQLiteTransaction trans = null;
            try
            {
                //构建GGTOrder的临时变量，为了得到一个信息记录文件的BizType
                MISAREN.DCOM.Entity.Compatibility.GGTInfo ggtInfo = MISAREN.DCOM.Entity.HelpTool.DeserializeBinary<MISAREN.DCOM.Entity.Compatibility.GGTInfo>(_bizRecord.Data);

                string dbConnectionString = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, ggtInfo.BizTp);
                string tableName = ConvertBizName2DBTableName(_bizName, ggtInfo.BizTp);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        dbConnectionString = InitSQLiteDBFile(fileNamePrefix);
                        if (null == dbConnectionString)
                        {
                            return -1;
                        }
                        DBFlNmPrfx2DBConnectString[fileNamePrefix] = dbConnectionString;
                    }
                    else
                    {
                        dbConnectionString = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                conn = OpenSQLiteConnection(fileNamePrefix);

                // The parameter is built before the command and is reused for both the main and
                // the bk statements.
                SQLiteParameter paramOldData = new SQLiteParameter("@OldData", System.Data.DbType.Binary);
                paramOldData.SourceColumn = "OldData";
                paramOldData.Value = _bizRecord.Data;

                string sql = "";
                cmd = new SQLiteCommand();
                cmd.Connection = conn;
                trans = conn.BeginTransaction();
                cmd.Transaction = trans;

                    sql = "update " + tableName + " set ClientOrderID=" + "@ClientOrderID" + "," + "GroupID=" + ggtInfo.GroupId + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + (short)ggtInfo.State + "," + "ResultCode=" + "@ResultCode" + "," + "OldData" + "=@OldData" + "  where id=" + _bizRecord.ID;

                    cmd.Parameters.Clear();
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(paramOldData);
                    // For GGT records the ClientOrderID column is filled from RefNo.
                    AddTextSQLParameter(cmd, "@ClientOrderID", ggtInfo.RefNo);
                    AddTextSQLParameter(cmd, "@BizTp", ggtInfo.BizTp);
                    AddTextSQLParameter(cmd, "@InstrTp", ggtInfo.InstrctnTp);
                    AddTextSQLParameter(cmd, "@ResultCode", ggtInfo.RsltCd);
                    cmd.ExecuteNonQuery();

                    //备份机构数据
                    sql = "update " + "bk" + "." + tableName + " set ClientOrderID=" + "@ClientOrderID" + "," + "GroupID=" + ggtInfo.GroupId + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + (short)ggtInfo.State + "," + "ResultCode=" + "@ResultCode" + "," + "OldData" + "=@OldData" + "  where id=" + _bizRecord.ID;
                    cmd.Parameters.Clear();
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(paramOldData);
                    AddTextSQLParameter(cmd, "@ClientOrderID", ggtInfo.RefNo);
                    AddTextSQLParameter(cmd, "@BizTp", ggtInfo.BizTp);
                    AddTextSQLParameter(cmd, "@InstrTp", ggtInfo.InstrctnTp);
                    AddTextSQLParameter(cmd, "@ResultCode", ggtInfo.RsltCd);
                    cmd.ExecuteNonQuery();
                

                // The main and bk rows for this record become visible together at this commit.
                trans.Commit();

                //释放对象
                trans.Dispose();
                cmd.Dispose();
                conn.Dispose();

                
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;

                string loginName = GetISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.DEBUG, "终端用户" + loginName + ":更新了1条" + _bizName + "业务记录(id:" + _bizRecord.ID + ",state:" + ggtInfo.State + ")");
                return 0;
            }
            catch (Exception exp)
            {
                ReleaseSQLiteObjects(trans, cmd, conn);
                logger.PublishMsg(LogLevel.FATAL, true, "更新数据库记录失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据库业务数据
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_bizRecord"></param>
        /// <returns></returns>
        private int UpdateFJYBizRecOfSQLiteDB(string _bizName, EtyBizRecord _bizRecord)
        {
            // Single-record FJY counterpart of UpdateGGTBizRecOfSQLiteDB. It differs only in
            // deserializing FJYInfo and taking ClientOrderID from ClntOrdrId.
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            SQLiteTransaction trans = null;
            try
            {
                //构建FJYInfo的临时变量，为了得到一个信息记录文件的BizType
                MISAREN.DCOM.Entity.Compatibility.FJYInfo fjyInfo = MISAREN.DCOM.Entity.HelpTool.DeserializeBinary<MISAREN.DCOM.Entity.Compatibility.FJYInfo>(_bizRecord.Data);

                string dbConnectionString = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, fjyInfo.BizTp);
                string tableName = ConvertBizName2DBTableName(_bizName, fjyInfo.BizTp);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        dbConnectionString = InitSQLiteDBFile(fileNamePrefix);
                        if (null == dbConnectionString)
                        {
                            return -1;
                        }
                        DBFlNmPrfx2DBConnectString[fileNamePrefix] = dbConnectionString;
                    }
                    else
                    {
                        dbConnectionString = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                conn = OpenSQLiteConnection(fileNamePrefix);

                SQLiteParameter paramOldData = new SQLiteParameter("@OldData", System.Data.DbType.Binary);
                paramOldData.SourceColumn = "OldData";
                paramOldData.Value = _bizRecord.Data;

                string sql = "";
                cmd = new SQLiteCommand();
                cmd.Connection = conn;
                trans = conn.BeginTransaction();
                cmd.Transaction = trans;

                sql = "update " + tableName + " set ClientOrderID=" + "@ClientOrderID" + "," + "GroupID=" + fjyInfo.GroupId + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + (short)fjyInfo.State + "," + "ResultCode=" + "@ResultCode" + "," + "OldData" + "=@OldData" + "  where id=" + _bizRecord.ID;

                cmd.Parameters.Clear();
                cmd.CommandText = sql;
                cmd.Parameters.Add(paramOldData);
                // For FJY records ClientOrderID comes from ClntOrdrId.
                AddTextSQLParameter(cmd, "@ClientOrderID", fjyInfo.ClntOrdrId);
                AddTextSQLParameter(cmd, "@BizTp", fjyInfo.BizTp);
                AddTextSQLParameter(cmd, "@InstrTp", fjyInfo.InstrctnTp);
                AddTextSQLParameter(cmd, "@ResultCode", fjyInfo.RsltCd);
                cmd.ExecuteNonQuery();

                //备份机构数据
                sql = "update " + "bk" + "." + tableName + " set ClientOrderID=" + "@ClientOrderID" + "," + "GroupID=" + fjyInfo.GroupId + "," + "BizTp=" + "@BizTp" + "," + "InstrTp=" + "@InstrTp" + "," + "State=" + (short)fjyInfo.State + "," + "ResultCode=" + "@ResultCode" + "," + "OldData" + "=@OldData" + "  where id=" + _bizRecord.ID; 
                cmd.Parameters.Clear();
                cmd.CommandText = sql;
                cmd.Parameters.Add(paramOldData);
                AddTextSQLParameter(cmd, "@ClientOrderID", fjyInfo.ClntOrdrId);
                AddTextSQLParameter(cmd, "@BizTp", fjyInfo.BizTp);
                AddTextSQLParameter(cmd, "@InstrTp", fjyInfo.InstrctnTp);
                AddTextSQLParameter(cmd, "@ResultCode", fjyInfo.RsltCd);
                cmd.ExecuteNonQuery();

                trans.Commit();

                //释放对象
                trans.Dispose();
                cmd.Dispose();
                conn.Dispose();

                
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;

                string loginName = GetISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.DEBUG, "终端用户" + loginName + ":更新了1条" + _bizName + "业务记录(id:" + _bizRecord.ID + ",state:" + fjyInfo.State + ")");
                return 0;
            }
            catch (Exception exp)
            {
                ReleaseSQLiteObjects(trans, cmd, conn);
                logger.PublishMsg(LogLevel.FATAL, true, "更新数据库记录失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return -1;
            }
        }
        #endregion

        #region 公有方法

        /// <summary>
        /// 更新资金账号信息
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_fileIdentifier"></param>
        /// <param name="_infoRecordList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE UpdateInfoRecordList(string _bizName, string _fileIdentifier, List<EtyInfoRecord> _infoRecordList)
        {
            // An empty list counts as success and never touches the database. A null list is not
            // checked and throws to the caller. _fileIdentifier is passed through as the business
            // type that selects the file and table.
            if (0 >= _infoRecordList.Count)
            {
                return RSERV_ERR_TYPE.RMRC_OK;
            }
            // Any nonzero result from the SQLite update is reported as RMRC_ORDR_OPER_FAILED.
            RSERV_ERR_TYPE ret = RSERV_ERR_TYPE.RMRC_ORDR_OPER_FAILED;
            
            //更新SQLite数据库
            if (0 == UpdateInfoRecListOfSQLiteDB(_bizName, _fileIdentifier, _infoRecordList))
            {
                ret = RSERV_ERR_TYPE.RMRC_OK;
            }
            else
            {
                ret = RSERV_ERR_TYPE.RMRC_ORDR_OPER_FAILED;
            }
            
            return ret;
        }

        /// <summary>
        /// 更新记录列表(一般是资金账号信息更新)
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_bizRecordList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE UpdateBizRecordList(string _bizName, List<EtyBizRecord> _bizRecordList)
        {
            // The default of RMRC_ORDR_OPER_FAILED stays in place when _bizName matches neither
            // FJY_BizName nor GGT_BizName, so an unknown business name reports failure.
            RSERV_ERR_TYPE ret = RSERV_ERR_TYPE.RMRC_ORDR_OPER_FAILED;
            // An empty list reports success before the business name is checked.
            if (0 >= _bizRecordList.Count)
            {
                return RSERV_ERR_TYPE.RMRC_OK;
            }
            
            //更新SQLite数据库
            if (FJY_BizName == _bizName)
            {
                if (0 == UpdateFJYBizRecListOfSQLiteDB(_bizName, _bizRecordList))
                {
                    ret = RSERV_ERR_TYPE.RMRC_OK;
                }
                else
                {
                    ret = RSERV_ERR_TYPE.RMRC_ORDR_OPER_FAILED;
                }
            }
            else if (GGT_BizName == _bizName)
            {
                // GGT lists go to UpdateGGTBizRecListOfSQLiteDB; a return of 0 maps to RMRC_OK.
                if(0 == UpdateGGTBizRecListOfSQLiteDB(_bizName, _bizRecordList))
                {
                    ret = RSERV_ERR_TYPE.RMRC_OK;
                }
                else
                {
                    ret = RSERV_ERR_TYPE.RMRC_ORDR_OPER_FAILED;
                }
            }
            
            return ret;
        }
        #endregion

        #region 启动.Net Remoting服务
        /// <summary>
        /// Maps each database file prefix to its connection string. It is static and shared by
        /// every ISTManageBIZ instance, and every read and write in the update methods happens
        /// under a lock on this dictionary itself.
        /// </summary>
        private static Dictionary<string, string> DBFlNmPrfx2DBConnectString = new Dictionary<string, string>();
        public static void StartupRemotingServer()
        {
            try
            {
                // Registers ISTManageBIZ as a Singleton under the URI "IBIZ", so all clients share
                // one instance. Failures are logged, not thrown.
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(ISTManageBIZ),
                    "IBIZ",
                    WellKnownObjectMode.Singleton);
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.FATAL, true, "启动BIZ服务器失败，原因:" + exp.Message + "(" + exp.Message + "类型异常)位置:" + exp.StackTrace);
            }
        }

        /// <summary>
        /// If a channel is passed in, it is only used for registering the service. If null is
        /// passed, a new TCP channel is created and registered first.
        /// </summary>
        public static TcpChannel StartupRemotingServer(TcpChannel _channel)
        {
            try
            {
                if (null == _channel)
                {
                    //设置通道信息
                    serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                    // The listening port comes from RemotingConfig.RemotingPort. The server
                    // formatter is set to TypeFilterLevel.Low just before the channel is built
                    // with it.
                    Hashtable channelProperty = new Hashtable();
                    channelProperty["port"] = RemotingConfig.RemotingPort;
                    // clientProvider is passed in as it stands, which is null as declared.
                    _channel = new TcpChannel(channelProperty, clientProvider, serverProvider);

                    //注册通道
                    ChannelServices.RegisterChannel(_channel, false);
                }


                //注册PL端清算登录客户端回调接口
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(ISTManageBIZ),
                    "IBIZ",
                    WellKnownObjectMode.Singleton);
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.FATAL, true, "启动BIZ服务器失败，原因:" + exp.Message + "(" + exp.Message + "类型异常)位置:" + exp.StackTrace);
            }

            // Returns the channel that was passed in or newly created, so the caller can keep it.
            // If creating the channel threw, null is returned.
            return _channel;
        }
        #endregion


        //添加生成数据库的表结构的变量，便于修改，2014年8月7日 10:02:02
        private static string OrderByIDClause = "Order by ID asc";
    }


}

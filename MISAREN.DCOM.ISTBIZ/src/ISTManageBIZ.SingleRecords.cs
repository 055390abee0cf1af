/*
 * Adds business records to per-file SQLite databases and reads them back by ID, with every row
 * also written to a second table in the bk schema. The public AddInfoRecord and AddBizRecord
 * methods read the caller's user name from the remoting call context, hand the work to a static
 * writer chosen by business name, and log the result. Each writer maps the business name plus a
 * type or file identifier to a database file prefix and a table name. Under a lock it registers a
 * new file in the shared DBFlNmPrfx2DBConnectString map, takes the next ID from a per-business
 * counter, inserts into both tables in one transaction, and then stamps the business's update time
 * in GlobalBuffer. The readers walk the same map, query each file that belongs to the business,
 * and stop at the first file that has the ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using MISAREN.DCOM.Entity;
using MISAREN.Log;
using System.Runtime.Remoting.Messaging;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.Common;
namespace MISAREN.DCOM.ISTBIZ
{
    public partial class ISTManageBIZ : MarshalByRefObject, IBIZ
    {
        #region 实现IBIZ接口
        /// <summary>
        /// Remote entry point for adding an info record. The result code and the new ID come
        /// straight from AddInfoRec2SQLiteDB; this method only adds the caller's name to the log
        /// line. _infoRecID stays -1 unless the store succeeds.
        /// </summary>
        public RSERV_ERR_TYPE AddInfoRecord(string _bizName, string _fileIdentifier, EtyInfoRecord _infoRecord, out int _infoRecID)
        {
            _infoRecID = -1;
            RSERV_ERR_TYPE retRet = RSERV_ERR_TYPE.UNKNOWERR;
            // Called before the try. A missing call-context entry gives an empty name rather than
            // an exception, so the log lines then begin with the fixed message text.
            string currentUserLoginName = this.GetISTClientCallerLoginName();
            try
            {
                // AddInfoRec2SQLiteDB catches its own exceptions and reports them as
                // ADD_NOT_SUCCSESS, so a failed insert normally arrives here as a code, not as an
                // exception.
                retRet = ISTManageBIZ.AddInfoRec2SQLiteDB(_bizName, _fileIdentifier, _infoRecord, out _infoRecID);
                if(RSERV_ERR_TYPE.SUCCESS == retRet)
                {
                    logger.PublishMsg(LogLevel.INFO, currentUserLoginName + "用户添加" + _bizName + "业务记录成功，记录ID:" + _infoRecID);
                }
                else
                {
                    logger.PublishMsg(LogLevel.ERROR, currentUserLoginName + "用户添加" + _bizName + "业务记录失败，原因:" + retRet);
                }
                return retRet;
            }
            catch (Exception exp)
            {
                // Logs the message, type and stack trace, resets the out ID to -1 and rethrows to
                // the remote caller.
                logger.PublishMsg(LogLevel.ERROR, true, currentUserLoginName + "用户添加" + _bizName + "业务记录失败(" + _bizName + "),原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                _infoRecID = -1;
                throw exp;
            }
            finally
            {
            }
        }


        /// <summary>
        /// Adds a record whose Data bytes hold a binary-serialized FJYInfo or GGTInfo; the business
        /// name picks which type to deserialize and which writer stores it. The comparison here is
        /// exact and case-sensitive, unlike the one in GetNewId. A name that matches neither leaves
        /// retRet at UNKNOWERR, which is logged as a failure and returned with ID -1.
        /// </summary>
        public RSERV_ERR_TYPE AddBizRecord(string _bizName, EtyBizRecord _bizRecord, out int _bizRecID)
        {
            _bizRecID = -1;
            RSERV_ERR_TYPE retRet = RSERV_ERR_TYPE.UNKNOWERR;
            string currentUserLoginName = this.GetISTClientCallerLoginName();
            try
            {
                if(FJY_BizName == _bizName)
                {
                    // The deserialized object supplies BizTp, which picks the database file and
                    // the table, and supplies the column values. The original bytes are stored
                    // unchanged in the OldData column.
                    MISAREN.DCOM.Entity.Compatibility.FJYInfo fjyInfo = HelpTool.DeserializeBinary<MISAREN.DCOM.Entity.Compatibility.FJYInfo>(_bizRecord.Data);
                    // Unlike the GGT writer, this writer rethrows exceptions from the insert.
                    // Those exceptions reach the catch below and are logged a second time.
                    retRet = AddFJYBizRec2SQLiteDB(_bizName, _bizRecord, fjyInfo, out _bizRecID);
                }
                else if(GGT_BizName == _bizName)
                {
                    // A failed GGT insert comes back as ADD_NOT_SUCCSESS, not as an exception. In
                    // that case _bizRecID may already hold the number that GetNewId allocated.
                    MISAREN.DCOM.Entity.Compatibility.GGTInfo ggtInfo = HelpTool.DeserializeBinary<MISAREN.DCOM.Entity.Compatibility.GGTInfo>(_bizRecord.Data);
                    retRet = AddGGTBizRec2SQLiteDB(_bizName, _bizRecord, ggtInfo, out _bizRecID);
                }
                if (RSERV_ERR_TYPE.SUCCESS == retRet)
                {
                    logger.PublishMsg(LogLevel.INFO, currentUserLoginName + "用户添加" + _bizName + "业务记录成功，记录ID:" + _bizRecID);
                }
                else
                {
                    logger.PublishMsg(LogLevel.ERROR, currentUserLoginName + "用户添加" + _bizName + "业务记录失败，原因:" + retRet);
                }
                return retRet;
            }
            catch (Exception exp)
            {
                // Logs the exception with its type and stack trace, resets the out ID to -1 and
                // rethrows to the remote caller.
                logger.PublishMsg(LogLevel.ERROR, true, currentUserLoginName + "用户添加" + _bizName + "业务记录失败(" + _bizName + "),原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                _bizRecID = -1;
                throw exp;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reads one info record by ID from the single database file chosen by business name and
        /// file identifier. It returns 0 both when a row is found and when none is, including when
        /// the prefix is not registered in DBFlNmPrfx2DBConnectString; in the no-row case
        /// _infoRecord stays null. Only an exception gives -1, so callers must test the record as
        /// well as the code.
        /// </summary>
        private int GetInfoRecOfPerSQLiteDB(string _bizName, string _fileIdentifier, int _id, out EtyInfoRecord _infoRecord)
        {
            try
            {
                _infoRecord = null;
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
                string bizTableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);
                // Only files already registered in the map are queried. This read path never
                // creates a database, whereas the add methods call InitSQLiteDBFile.
                if (DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                {
                    SQLiteConnection readSQLConn = OpenSQLiteConnection(fileNamePrefix);
                    string sql = "";
                    SQLiteCommand myCommand = new SQLiteCommand();
                    myCommand.Connection = readSQLConn;
                    // _id is an int, so the concatenated text is a plain number. For example, id
                    // 42 gives "... where id=42".
                    sql = "SELECT * FROM " + bizTableName + " where id=" + _id;
                    myCommand.CommandText = sql;
                    SQLiteDataReader rdr = myCommand.ExecuteReader();
                    // If several rows share the ID, each one replaces the previous record, so the
                    // last row read is returned. With no row the record stays null.
                    while (rdr.Read())
                    {
                        // GenerateEtyInfoRecord builds the entity from the row the reader is
                        // currently on; the business name is passed so it can interpret that row.
                        _infoRecord = ISTManageBIZ.GenerateEtyInfoRecord(ref rdr, _bizName);
                    }
                    rdr.Close();
                    readSQLConn.Close();

                    //释放资源
                    rdr.Dispose();
                    myCommand.Dispose();
                    readSQLConn.Dispose();
                }
                return 0;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "获取数据库记录失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                _infoRecord = null;
                return -1;
            }
        }

        /// <summary>
        /// Works like GetInfoRecOfPerSQLiteDB but builds an EtyBizRecord through
        /// GenerateEtyBizRecord. The business type argument picks the file and table in the same
        /// way the file identifier does there. The return rules are the same: 0 for both found and
        /// not found, -1 only on an exception.
        /// </summary>
        private int GetBizRecOfPerSQLiteDB(string _bizName, string _bizType, int _id, out EtyBizRecord _bizRecord)
        {
            try
            {
                _bizRecord = null;
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizType);
                string bizTableName = ConvertBizName2DBTableName(_bizName, _bizType);
                if (DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                {
                    SQLiteConnection readSQLConn = OpenSQLiteConnection(fileNamePrefix);
                    string sql = "";
                    SQLiteCommand myCommand = new SQLiteCommand();
                    myCommand.Connection = readSQLConn;
                    sql = "SELECT * FROM " + bizTableName + " where id=" + _id;
                    myCommand.CommandText = sql;
                    SQLiteDataReader rdr = myCommand.ExecuteReader();
                    while (rdr.Read())
                    {
                        _bizRecord = ISTManageBIZ.GenerateEtyBizRecord(ref rdr, _bizName);
                    }
                    rdr.Close();
                    readSQLConn.Close();

                    //释放资源
                    rdr.Dispose();
                    myCommand.Dispose();
                    readSQLConn.Dispose();
                }
                return 0;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "获取数据库记录失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                _bizRecord = null;
                return -1;
            }
        }

        /// <summary>
        /// Searches every registered database file of the business for the ID. For each prefix,
        /// ExtractBizTypeFrDBFileNamePrefix recovers the file identifier; a null result means the
        /// file belongs to another business and is skipped. The first file that yields a non-null
        /// record ends the search with 0. A file whose read fails is skipped. If no file has the
        /// row, the method still returns 0 with a null record. Files are tried in the map's
        /// enumeration order.
        /// </summary>
        private int GetInfoRecOfSQLiteDB(string _bizName, int _id, out EtyInfoRecord _infoRecord)
        {
            try
            {
                _infoRecord = null;
                foreach (KeyValuePair<string, string> kvp in DBFlNmPrfx2DBConnectString)
                {
                    string fileIdentifier = ExtractBizTypeFrDBFileNamePrefix(kvp.Key, _bizName);
                    if (null == fileIdentifier)
                    {
                        continue;
                    }
                    // The out argument is overwritten on each call, so a miss or a failure in one
                    // file resets it to null before the next file is tried.
                    int ret = GetInfoRecOfPerSQLiteDB(_bizName, fileIdentifier, _id, out _infoRecord);
                    if (0 == ret)
                    {
                        if (null != _infoRecord)
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                return 0;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "获取数据库记录失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                _infoRecord = null;
                return -1;
            }
        }

        /// <summary>
        /// Runs the same search as GetInfoRecOfSQLiteDB over the same registered files and returns
        /// an EtyBizRecord. The return rules are the same: 0 whether or not a record is found, -1
        /// only if the loop itself throws.
        /// </summary>
        private int GetBizRecOfSQLiteDB(string _bizName, int _id, out EtyBizRecord _bizRecord)
        {
            try
            {
                _bizRecord = null;
                foreach (KeyValuePair<string, string> kvp in DBFlNmPrfx2DBConnectString)
                {
                    string fileIdentifier = ExtractBizTypeFrDBFileNamePrefix(kvp.Key, _bizName);
                    if (null == fileIdentifier)
                    {
                        continue;
                    }
                    int ret = GetBizRecOfPerSQLiteDB(_bizName,fileIdentifier, _id, out _bizRecord);
                    if (0 == ret)
                    {
                        if (null != _bizRecord)
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                return 0;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "获取数据库记录失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                _bizRecord = null;
                return -1;
            }
        }

        /// <summary>
        /// The lock object is static. Every ISTManageBIZ instance in the process therefore shares
        /// it, so ID allocation is serialized across all remoting objects, not just within one.
        /// </summary>
        private static readonly object newIdLock = new object();

        /// <summary>
        /// Hands out IDs per business from the static counters MaxFJYID and MaxGGTID with a
        /// post-increment. For example, if MaxGGTID is 100, the call returns 100 and leaves the
        /// counter at 101. Names are matched ignoring case, so "ggt" and "GGT" share one counter.
        /// Any other name returns -1 and no counter moves. A number is used up as soon as it is
        /// returned, so an insert that later fails leaves a gap in the sequence.
        /// </summary>
        private static int GetNewId(string _bizName)
        {
            lock (newIdLock)
            {
            if (0 == String.Compare(_bizName, FJY_BizName,true))
                return ISTManageBIZ.MaxFJYID++;
            else if (0 == String.Compare(_bizName, GGT_BizName, true))
                return ISTManageBIZ.MaxGGTID++;
            else
                return -1;
            }
        }
        #endregion

        #region 扩展方法
        /// <summary>
        /// Reads the EtyImplicationParam stored under "ImplicationParam" in the remoting
        /// CallContext of the current call and returns its UserName. If the entry is missing or of
        /// another type, an error is logged and an empty string is returned, so the add methods
        /// still go ahead.
        /// </summary>
        private string GetISTClientCallerLoginName()
        {
            string implicationInfo = "";
            EtyImplicationParam param = CallContext.GetData("ImplicationParam") as EtyImplicationParam;
            if(null == param)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "终端客户端在调用DCOM的RemotingServer服务时缺少参数.");
                return implicationInfo;
            }
            implicationInfo = param.UserName;
            return implicationInfo;
        }
        #endregion

        #region 执行特定数据库操作
        /// <summary>
        /// Writes a GGT record under the ID the record already carries instead of allocating a new
        /// one. With INSERT OR REPLACE, SQLite deletes any row that conflicts on a uniqueness
        /// constraint before inserting, so a repeated call with the same ID overwrites rather than
        /// fails. Returns false when the database file cannot be initialized or any step throws,
        /// and true only after both inserts have committed.
        /// </summary>
        static bool AddGGTBizRec2SQLiteDB(string _bizName, EtyBizRecord _bizRecord, MISAREN.DCOM.Entity.Compatibility.GGTInfo _ggtInfo)
        {
            try
            {
                string connStr = "";
                // BizTp picks both the file prefix and the table name, so GGT records of different
                // business types land in different files.
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _ggtInfo.BizTp);
                string bizTableName = ConvertBizName2DBTableName(_bizName, _ggtInfo.BizTp);
                // The lock makes checking for a prefix and registering it one step. When two first
                // writes to the same prefix arrive together, only one of them calls
                // InitSQLiteDBFile. The lock covers only the map, not the database write that
                // follows.
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        // InitSQLiteDBFile returns a connection string for a ready file, or null
                        // on failure. Null aborts before any connection is opened and leaves the
                        // prefix unregistered, so a later call tries again.
                        connStr = InitSQLiteDBFile(fileNamePrefix);
                        if (null != connStr)
                        {
                            DBFlNmPrfx2DBConnectString[fileNamePrefix] = connStr;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        connStr = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                SQLiteConnection writeSQLConn = OpenSQLiteConnection(fileNamePrefix);
                SQLiteCommand myCommand = null;
                SQLiteTransaction myTransaction = null;
                try
                {
                string sql = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = writeSQLConn;

                // Both inserts run in one transaction, so the main table and its bk copy either
                // both get the row or neither does. The finally block disposes the transaction,
                // which rolls it back if Commit was never reached.
                myTransaction = writeSQLConn.BeginTransaction();
                myCommand.Transaction = myTransaction;
                MISAREN.DCOM.Entity.Compatibility.GGTInfo ggtInfo = _ggtInfo;
                // The serialized bytes are bound as a binary parameter, not as text. The same
                // parameter object is added again for the second statement.
                SQLiteParameter oldDataSqlParam = new SQLiteParameter("@OldData", DbType.Binary);
                oldDataSqlParam.SourceColumn = "OldData";
                oldDataSqlParam.Value = _bizRecord.Data;
                // ID, GroupId and State cast to short are written into the SQL text as numeric
                // literals. For example, a State whose underlying value is 3 appears as ",3,". The
                // string columns are bound by AddOrderSQLParameters.
                sql = "INSERT OR REPLACE INTO " + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecord.ID + ",@ClientOrderID," + ggtInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)ggtInfo.State + ",@ResultCode,@OldData)";
                // The collection is cleared before the parameters are added again for the second
                // statement, so each statement sees exactly one of each named parameter.
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, ggtInfo.RefNo, ggtInfo.BizTp, ggtInfo.InstrctnTp, ggtInfo.RsltCd);
                myCommand.ExecuteNonQuery();                
                // The bk prefix names the schema of a database attached to this connection. The
                // identical row, under the same ID, therefore also goes into that attached
                // database.
                sql = "INSERT OR REPLACE INTO bk." + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecord.ID + ",@ClientOrderID," + ggtInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)ggtInfo.State + ",@ResultCode,@OldData)";
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, ggtInfo.RefNo, ggtInfo.BizTp, ggtInfo.InstrctnTp, ggtInfo.RsltCd);
                myCommand.ExecuteNonQuery();

                myTransaction.Commit();
                }
                finally
                {
                    if (null != myTransaction) myTransaction.Dispose();

                    //释放资源
                    if (null != myCommand) myCommand.Dispose();
                    writeSQLConn.Dispose();
                }

                // Runs only when the transaction block finished without an exception, that is
                // after Commit. It sets this business's entry in XmlUpdateTime to the local time
                // of the successful write; a failed write leaves the entry unchanged.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "AddGGTBizRec2SQLiteDB失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return false;

            }
            return true;
        }


        /// <summary>
        /// Inserts a new GGT record under a fresh ID from GetNewId and returns that ID through
        /// _bizRecID. This is a plain INSERT: a conflicting row makes ExecuteNonQuery throw,
        /// disposing the transaction rolls it back, and ADD_NOT_SUCCSESS is returned. In that case
        /// _bizRecID still holds the allocated number.
        /// </summary>
        static MISAREN.DCOM.Entity.RSERV_ERR_TYPE AddGGTBizRec2SQLiteDB(string _bizName, EtyBizRecord _bizRecord, MISAREN.DCOM.Entity.Compatibility.GGTInfo _ggtInfo, out int _bizRecID)
        {
            _bizRecID = -1;
            try
            {
                string connStr = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _ggtInfo.BizTp);
                string bizTableName = ConvertBizName2DBTableName(_bizName, _ggtInfo.BizTp);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        connStr = InitSQLiteDBFile(fileNamePrefix);
                        if (null != connStr)
                        {
                            DBFlNmPrfx2DBConnectString[fileNamePrefix] = connStr;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.ADD_NOT_SUCCSESS;
                        }
                    }
                    else
                    {
                        connStr = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                SQLiteConnection writeSQLConn = OpenSQLiteConnection(fileNamePrefix);
                SQLiteCommand myCommand = null;
                SQLiteTransaction myTransaction = null;
                try
                {
                string sql = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = writeSQLConn;

                myTransaction = writeSQLConn.BeginTransaction();
                myCommand.Transaction = myTransaction;
                MISAREN.DCOM.Entity.Compatibility.GGTInfo ggtInfo = _ggtInfo;
                // The ID is taken inside the transaction but from an in-memory counter, so a
                // rollback does not give the number back.
                _bizRecID = ISTManageBIZ.GetNewId(_bizName);
                SQLiteParameter oldDataSqlParam = new SQLiteParameter("@OldData", DbType.Binary);
                oldDataSqlParam.SourceColumn = "OldData";
                oldDataSqlParam.Value = _bizRecord.Data;
                sql = "INSERT INTO " + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecID + ",@ClientOrderID," + ggtInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)ggtInfo.State + ",@ResultCode,@OldData)";
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, ggtInfo.RefNo, ggtInfo.BizTp, ggtInfo.InstrctnTp, ggtInfo.RsltCd);
                myCommand.ExecuteNonQuery();
                // The bk copy uses the same _bizRecID, so the two tables stay keyed alike.
                sql = "INSERT INTO bk." + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecID + ",@ClientOrderID," + ggtInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)ggtInfo.State + ",@ResultCode,@OldData)";
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, ggtInfo.RefNo, ggtInfo.BizTp, ggtInfo.InstrctnTp, ggtInfo.RsltCd);
                myCommand.ExecuteNonQuery();

                myTransaction.Commit();
                }
                finally
                {
                    if (null != myTransaction) myTransaction.Dispose();

                    //释放资源
                    if (null != myCommand) myCommand.Dispose();
                    writeSQLConn.Dispose();
                }

                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "AddGGTBizRec2SQLiteDB失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return RSERV_ERR_TYPE.ADD_NOT_SUCCSESS;

            }
            return RSERV_ERR_TYPE.SUCCESS;
        }

        static void AddDataCheckFieldBYZDSQLParameters(EtyInfoRecord _byInfoRecord, ref SQLiteCommand _toSQLCommand)
        {
            SQLiteParameter dataSqlParam = new SQLiteParameter("@Data", DbType.String);
            dataSqlParam.SourceColumn = "Data";
            dataSqlParam.Value = _byInfoRecord.Data;
            SQLiteParameter checkFieldSqlParam = new SQLiteParameter("@CheckField", DbType.String);
            checkFieldSqlParam.SourceColumn = "CheckField";
            checkFieldSqlParam.Value = _byInfoRecord.CheckField;
            SQLiteParameter bYZDSqlParam = new SQLiteParameter("@BYZD", DbType.String);
            bYZDSqlParam.SourceColumn = "BYZD";
            bYZDSqlParam.Value = _byInfoRecord.BYZD;

            _toSQLCommand.Parameters.Add(dataSqlParam);
            _toSQLCommand.Parameters.Add(checkFieldSqlParam);
            _toSQLCommand.Parameters.Add(bYZDSqlParam);
        }

        /// <summary>
        /// Binds the four text columns that all record kinds share. Each value goes through
        /// Convert.ToString, so numbers and enums are stored as their string form and a null
        /// argument becomes an empty string rather than a database NULL. Uses AddWithValue, so
        /// calling it twice on one command without Clear would add duplicate names.
        /// </summary>
        static void AddOrderSQLParameters(SQLiteCommand _toSQLCommand, object _clientOrderID, object _bizTp, object _instrTp, object _resultCode)
        {
            _toSQLCommand.Parameters.AddWithValue("@ClientOrderID", Convert.ToString(_clientOrderID));
            _toSQLCommand.Parameters.AddWithValue("@BizTp", Convert.ToString(_bizTp));
            _toSQLCommand.Parameters.AddWithValue("@InstrTp", Convert.ToString(_instrTp));
            _toSQLCommand.Parameters.AddWithValue("@ResultCode", Convert.ToString(_resultCode));
        }

        /// <summary>
        /// Inserts an info record, under a fresh ID, into the file and table chosen by business
        /// name and file identifier. Unlike the record writers, it takes the columns straight from
        /// EtyInfoRecord fields, with no deserialization and no OldData column. A file that cannot
        /// be initialized, or any exception, gives ADD_NOT_SUCCSESS.
        /// </summary>
        static MISAREN.DCOM.Entity.RSERV_ERR_TYPE AddInfoRec2SQLiteDB(string _bizName, string _fileIdentifier, EtyInfoRecord _infoRecord, out int _infoRecID)
        {
            _infoRecID = -1;
            try
            {
                string connStr = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
                string bizTableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        connStr = InitSQLiteDBFile(fileNamePrefix);
                        if (null != connStr)
                        {
                            DBFlNmPrfx2DBConnectString[fileNamePrefix] = connStr;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.ADD_NOT_SUCCSESS;
                        }
                    }
                    else
                    {
                        connStr = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                SQLiteConnection writeSQLConn = OpenSQLiteConnection(fileNamePrefix);
                SQLiteCommand myCommand = null;
                SQLiteTransaction myTransaction = null;
                try
                {
                string sql = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = writeSQLConn;

                myTransaction = writeSQLConn.BeginTransaction();
                myCommand.Transaction = myTransaction;
                
                _infoRecID = ISTManageBIZ.GetNewId(_bizName);
                // All parameters are bound once, before either statement. Both inserts use the
                // same names, so the main and bk statements share one parameter set and no Clear
                // is needed between them.
                ISTManageBIZ.AddDataCheckFieldBYZDSQLParameters(_infoRecord,ref myCommand);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, _infoRecord.OrdrID, _infoRecord.BizTp, _infoRecord.InstrTp, _infoRecord.ResultCode);
                // OrgnlClientOrderID is bound separately because, of the inserts in this class,
                // only the info table has that column.
                myCommand.Parameters.AddWithValue("@OrgnlClientOrderID", Convert.ToString(_infoRecord.OrgnlOrdrID));

                // GroupID and State are concatenated into the SQL text as literals, while the text
                // and payload columns go in as parameters.
                sql = "INSERT INTO " + bizTableName + "(ID,ClientOrderID,OrgnlClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,CheckField,Data,BYZD) VALUES(" + _infoRecID + ",@ClientOrderID,@OrgnlClientOrderID"
                    + "," + _infoRecord.GroupID + ",@BizTp"
                    + ",@InstrTp," + _infoRecord.State + ",@ResultCode,@CheckField,@Data,@BYZD)";
                myCommand.CommandText = sql;
                myCommand.ExecuteNonQuery();
                // Same statement against the bk schema with the same ID, inside the same
                // transaction, so the two copies commit or roll back together.
                sql = "INSERT INTO bk." + bizTableName + "(ID,ClientOrderID,OrgnlClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,CheckField,Data,BYZD) VALUES(" + _infoRecID + ",@ClientOrderID,@OrgnlClientOrderID"
                    + "," + _infoRecord.GroupID + ",@BizTp"
                    + ",@InstrTp," + _infoRecord.State + ",@ResultCode,@CheckField,@Data,@BYZD)";
                myCommand.CommandText = sql;
                myCommand.ExecuteNonQuery();

                myTransaction.Commit();
                }
                finally
                {
                    if (null != myTransaction) myTransaction.Dispose();

                    //释放资源
                    if (null != myCommand) myCommand.Dispose();
                    writeSQLConn.Dispose();
                }
                // Like the record writers, this stamps the business's update time only after a
                // committed write.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "AddFJYBizRec2SQLiteDB失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return RSERV_ERR_TYPE.ADD_NOT_SUCCSESS;

            }
            return RSERV_ERR_TYPE.SUCCESS;
        }

        /// <summary>
        /// Inserts a new FJY record under a fresh ID, like its GGT counterpart, using ClntOrdrId as
        /// the client order ID. If the file cannot be initialized it returns ADD_NOT_SUCCSESS. Any
        /// exception after that point is logged and rethrown instead of being turned into a code,
        /// and _bizRecID may already hold the allocated number.
        /// </summary>
        static MISAREN.DCOM.Entity.RSERV_ERR_TYPE AddFJYBizRec2SQLiteDB(string _bizName, EtyBizRecord _bizRecord,MISAREN.DCOM.Entity.Compatibility.FJYInfo _fjyInfo,out int _bizRecID)
        {
            _bizRecID = -1;
            try
            {
                string connStr = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fjyInfo.BizTp);
                string bizTableName = ConvertBizName2DBTableName(_bizName, _fjyInfo.BizTp);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        connStr = InitSQLiteDBFile(fileNamePrefix);
                        if (null != connStr)
                        {
                            DBFlNmPrfx2DBConnectString[fileNamePrefix] = connStr;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.ADD_NOT_SUCCSESS;
                        }
                    }
                    else
                    {
                        connStr = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                SQLiteConnection writeSQLConn = OpenSQLiteConnection(fileNamePrefix);
                SQLiteCommand myCommand = null;
                SQLiteTransaction myTransaction = null;
                try
                {
                string sql = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = writeSQLConn;

                myTransaction = writeSQLConn.BeginTransaction();
                myCommand.Transaction = myTransaction;
                MISAREN.DCOM.Entity.Compatibility.FJYInfo fjyInfo = _fjyInfo;
                // Drawn from MaxFJYID under the shared lock. A business name that matches FJY only
                // without regard to case still uses this counter.
                _bizRecID = ISTManageBIZ.GetNewId(_bizName);
                SQLiteParameter oldDataSqlParam = new SQLiteParameter("@OldData", DbType.Binary);
                oldDataSqlParam.SourceColumn = "OldData";
                oldDataSqlParam.Value = _bizRecord.Data;
                sql = "INSERT INTO " + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecID + ",@ClientOrderID," + fjyInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)fjyInfo.State + ",@ResultCode,@OldData)";
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                // ClntOrdrId fills the ClientOrderID column here, where the GGT writers use RefNo.
                ISTManageBIZ.AddOrderSQLParameters(myCommand, fjyInfo.ClntOrdrId, fjyInfo.BizTp, fjyInfo.InstrctnTp, fjyInfo.RsltCd);
                myCommand.ExecuteNonQuery();
                sql = "INSERT INTO bk." + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecID + ",@ClientOrderID," + fjyInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)fjyInfo.State + ",@ResultCode,@OldData)";
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, fjyInfo.ClntOrdrId, fjyInfo.BizTp, fjyInfo.InstrctnTp, fjyInfo.RsltCd);
                myCommand.ExecuteNonQuery();

                myTransaction.Commit();
                }
                finally
                {
                    if (null != myTransaction) myTransaction.Dispose();

                    //释放资源
                    if (null != myCommand) myCommand.Dispose();
                    writeSQLConn.Dispose();
                }

                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "AddFJYBizRec2SQLiteDB失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;

            }
            return RSERV_ERR_TYPE.SUCCESS;
        }
        /// <summary>
        /// Writes an FJY record under the ID it already carries, with INSERT OR REPLACE, so a
        /// repeated ID overwrites the conflicting row. It returns false only when the database file
        /// cannot be initialized. Exceptions from the insert are logged and rethrown, so a failed
        /// insert never shows up as a false result.
        /// </summary>
        static bool AddFJYBizRec2SQLiteDB(string _bizName, EtyBizRecord _bizRecord, MISAREN.DCOM.Entity.Compatibility.FJYInfo _fjyInfo)
        {
            try
            {
                string connStr = "";
                string fileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fjyInfo.BizTp);
                string bizTableName = ConvertBizName2DBTableName(_bizName, _fjyInfo.BizTp);
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(fileNamePrefix))
                    {
                        connStr = InitSQLiteDBFile(fileNamePrefix);
                        if (null != connStr)
                        {
                            DBFlNmPrfx2DBConnectString[fileNamePrefix] = connStr;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        connStr = DBFlNmPrfx2DBConnectString[fileNamePrefix];
                    }
                }

                SQLiteConnection writeSQLConn = OpenSQLiteConnection(fileNamePrefix);
                SQLiteCommand myCommand = null;
                SQLiteTransaction myTransaction = null;
                try
                {
                string sql = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = writeSQLConn;

                myTransaction = writeSQLConn.BeginTransaction();
                myCommand.Transaction = myTransaction;
                MISAREN.DCOM.Entity.Compatibility.FJYInfo fjyInfo = _fjyInfo;
                SQLiteParameter oldDataSqlParam = new SQLiteParameter("@OldData", DbType.Binary);
                oldDataSqlParam.SourceColumn = "OldData";
                oldDataSqlParam.Value = _bizRecord.Data;
                // _bizRecord.ID is concatenated as a literal, and the same value keys the bk copy
                // below, so both tables hold the record under the caller-supplied ID.
                sql = "INSERT OR REPLACE INTO " + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecord.ID + ",@ClientOrderID," + fjyInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)fjyInfo.State + ",@ResultCode,@OldData)";
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, fjyInfo.ClntOrdrId, fjyInfo.BizTp, fjyInfo.InstrctnTp, fjyInfo.RsltCd);
                myCommand.ExecuteNonQuery();
                sql = "INSERT OR REPLACE INTO bk." + bizTableName + "(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES(" + _bizRecord.ID + ",@ClientOrderID," + fjyInfo.GroupId
                    + ",@BizTp,@InstrTp," + (short)fjyInfo.State + ",@ResultCode,@OldData)";
                myCommand.Parameters.Clear();
                myCommand.CommandText = sql;
                myCommand.Parameters.Add(oldDataSqlParam);
                ISTManageBIZ.AddOrderSQLParameters(myCommand, fjyInfo.ClntOrdrId, fjyInfo.BizTp, fjyInfo.InstrctnTp, fjyInfo.RsltCd);
                myCommand.ExecuteNonQuery();

                myTransaction.Commit();
                }
                finally
                {
                    if (null != myTransaction) myTransaction.Dispose();

                    //释放资源
                    if (null != myCommand) myCommand.Dispose();
                    writeSQLConn.Dispose();
                }

                // Reached only after the transaction has committed. The business name stays the
                // map key even though the file was chosen by BizTp.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "AddFJYBizRec2SQLiteDB失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return true;
        }
        #endregion
        
        
    }

}

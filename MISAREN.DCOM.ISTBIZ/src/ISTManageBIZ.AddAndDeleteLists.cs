/*
 * Batch-writes business and information records into per-business SQLite database files, and
 * deletes them by ID. Each list writer derives a file prefix and table name from the business name
 * plus a type or file identifier. It initialises the file once per prefix under a lock on the
 * shared prefix-to-connection-string cache. It then inserts every record twice, into the main
 * table and into the same table in the bk schema, inside one transaction. Writers with an out list
 * draw a fresh ID per record from GetNewId and use plain INSERT; writers without one keep the
 * caller's IDs and use INSERT OR REPLACE. After commit each writer stamps the business name's
 * update time in the global buffer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Data.SQLite;

using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.XMLStreamUI;
using MISAREN.DCOM.ISTConfig;
using Compatibility = MISAREN.DCOM.Entity.Compatibility;

namespace MISAREN.DCOM.ISTBIZ
{
    public partial class ISTManageBIZ : MarshalByRefObject, IBIZ
    {
        /// <summary>
        /// 新增GGT业务记录，改变每种业务的数据库
        /// </summary>
        /// <param name="_bizRecordList"></param>
        /// <returns></returns>
        private static RSERV_ERR_TYPE AddGGTBizRecList2SQLiteDB(string _bizName, List<EtyBizRecord> _bizRecordList)
        {
            // Writes GGT records in one transaction and keeps each record's own ID, so a record
            // whose ID already exists replaces the old row when ID is a key column. An empty list
            // returns NO_ERROR before anything is opened. A null list throws on Count here,
            // outside the try, and the exception goes straight to the caller.
            if (_bizRecordList.Count <= 0)
                return RSERV_ERR_TYPE.NO_ERROR;

            // These are declared outside the try so the catch can pass whatever was created so
            // far, possibly still null, to ReleaseSQLiteObjects.
            SQLiteConnection conn = null;
            SQLiteCommand myCommand = null;
            SQLiteTransaction serTra = null;
            try
            {
                string connString = "";
                // Only the first record's BizTp chooses the file and the table, so all records in
                // the list are expected to share one type. A record of another type would still be
                // written into the first record's table.
                string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizRecordList[0].BizTp);
                string strTableName = ConvertBizName2DBTableName(_bizName, _bizRecordList[0].BizTp);

                // The lock serialises the check-then-initialise step, so two callers meeting a new
                // prefix at the same moment do not both run InitSQLiteDBFile. Once the prefix is
                // cached, later calls skip initialisation for it.
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        connString = DBFlNmPrfx2DBConnectString[dbFileNamePrefix];
                    }
                    else
                    {
                        // A null result means initialisation failed. Nothing is cached, so the
                        // next call tries again, and this call returns DATABASE_ERROR before any
                        // connection is opened. Returning from inside the lock block still
                        // releases the lock.
                        connString = InitSQLiteDBFile(dbFileNamePrefix);
                        if (connString != null)
                        {
                            DBFlNmPrfx2DBConnectString[dbFileNamePrefix] = connString;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.DATABASE_ERROR;
                        }
                    }
                }

                // 打开数据库连接
                conn = OpenSQLiteConnection(dbFileNamePrefix);
                string strSQL = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = conn;
                // One transaction spans every insert of the batch, main and bk alike, so nothing
                // is committed until the whole loop has run.
                serTra = conn.BeginTransaction();
                myCommand.Transaction = serTra;

                foreach (EtyBizRecord bizRecord in _bizRecordList)
                {
                    // The payload is decoded only to read the columns that are stored separately;
                    // the raw bytes are stored unchanged as OldData. A payload that fails to
                    // decode throws and sends the whole batch to the catch.
                    Compatibility.GGTInfo ggtinfo = HelpTool.DeserializeBinary<Compatibility.GGTInfo>(bizRecord.Data);
                    // A new parameter per record carries that record's bytes, and the same
                    // instance is added to both statements below.
                    SQLiteParameter par = new SQLiteParameter("@OldData", DbType.Binary);
                    par.SourceColumn = "OldData";
                    par.Value = bizRecord.Data;
                    // ID, GroupId and State are formatted into the SQL text; the short cast writes
                    // State as a number. The string fields go through named parameters instead.
                    strSQL = string.Format("INSERT OR REPLACE INTO {0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, bizRecord.ID, ggtinfo.GroupId, (short)ggtinfo.State);
                    // The command object is reused for every statement, so without clearing,
                    // parameters from the previous statement would accumulate under the same
                    // names.
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    // Concatenating with an empty string turns each value into text, and a null
                    // value becomes an empty string, so these columns receive an empty string
                    // rather than NULL.
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + ggtinfo.RefNo);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + ggtinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + ggtinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + ggtinfo.RsltCd);
                    myCommand.ExecuteNonQuery();

                    // The identical row goes into the same-named table of the database known to
                    // this connection as bk, within the same transaction. If that table is not
                    // reachable the statement throws and the whole batch fails.
                    strSQL = string.Format("INSERT OR REPLACE INTO bk.{0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, bizRecord.ID, ggtinfo.GroupId, (short)ggtinfo.State);
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + ggtinfo.RefNo);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + ggtinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + ggtinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + ggtinfo.RsltCd);
                    myCommand.ExecuteNonQuery();
                }
                // Commit is reached only after both inserts of every record have run. The
                // disposals below happen on this path only; the catch path uses
                // ReleaseSQLiteObjects instead.
                serTra.Commit();

                serTra.Dispose();
                myCommand.Dispose();
                conn.Dispose();
                // The update time is keyed by business name, not by file prefix, and is set only
                // after a successful commit.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;     //把插入时间保存到全局对象中，供推送使用
            }
            catch (Exception err)
            {
                // Any exception from decoding, opening, inserting or committing ends here. It is
                // logged with its type and stack trace and reported as DATABASE_ERROR rather than
                // rethrown.
                logger.PublishMsg(LogLevel.ERROR, true, "AddBizRecordList2DB失败,原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                ReleaseSQLiteObjects(serTra, myCommand, conn);
                return RSERV_ERR_TYPE.DATABASE_ERROR;
            }

            return RSERV_ERR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// 新增GGT业务记录，改变每种业务的数据库
        /// </summary>
        /// <param name="_bizRecordList"></param>
        /// <returns></returns>
        private static RSERV_ERR_TYPE AddGGTBizRecList2SQLiteDB(string _bizName, List<EtyBizRecord> _bizRecordList, out List<int> _bizRecIDList)
        {
            // The out list is created before any check, so callers get a non-null list on every
            // normal return, empty when the input is empty.
            _bizRecIDList = new List<int>();
            if (_bizRecordList.Count <= 0)
                return RSERV_ERR_TYPE.NO_ERROR;

            SQLiteConnection conn = null;
            SQLiteCommand myCommand = null;
            SQLiteTransaction serTra = null;
            try
            {
                // Unlike the overload without IDs, the file and table come from the BizTp inside
                // the first record's decoded payload, not from the record's own BizTp field. The
                // loop decodes this first record again.
                Compatibility.GGTInfo ggtinfo = HelpTool.DeserializeBinary<Compatibility.GGTInfo>(_bizRecordList[0].Data);
                string connString = "";
                string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, ggtinfo.BizTp);
                string strTableName = ConvertBizName2DBTableName(_bizName, ggtinfo.BizTp);

                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        connString = DBFlNmPrfx2DBConnectString[dbFileNamePrefix];
                    }
                    else
                    {
                        connString = InitSQLiteDBFile(dbFileNamePrefix);
                        if (connString != null)
                        {
                            DBFlNmPrfx2DBConnectString[dbFileNamePrefix] = connString;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.DATABASE_ERROR;
                        }
                    }
                }

                // 打开数据库连接
                conn = OpenSQLiteConnection(dbFileNamePrefix);
                string strSQL = "";
                // This stays -1 until the first call to GetNewId inside the loop.
                int iNewId = -1;
                myCommand = new SQLiteCommand();
                myCommand.Connection = conn;
                serTra = conn.BeginTransaction();
                myCommand.Transaction = serTra;

                foreach (EtyBizRecord bizRecord in _bizRecordList)
                {
                    ggtinfo = HelpTool.DeserializeBinary<Compatibility.GGTInfo>(bizRecord.Data);
                    SQLiteParameter par = new SQLiteParameter("@OldData", DbType.Binary);
                    par.SourceColumn = "OldData";
                    par.Value = bizRecord.Data;
                    // Each record gets a fresh ID and the caller's ID is ignored. The ID is added
                    // to the out list before the inserts run. If a later step throws, the list
                    // still holds IDs whose rows this call did not commit, while the method
                    // returns DATABASE_ERROR.
                    iNewId = GetNewId(_bizName);
                    _bizRecIDList.Add(iNewId);
                    // A plain INSERT is used because the ID is newly drawn. If ID is a key column,
                    // a clash with an existing row throws and fails the whole batch.
                    strSQL = string.Format("INSERT INTO {0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, iNewId, ggtinfo.GroupId, (short)ggtinfo.State);
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + ggtinfo.RefNo);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + ggtinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + ggtinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + ggtinfo.RsltCd);
                    myCommand.ExecuteNonQuery();

                    // The same new ID is used for the bk copy, so the main and backup rows share
                    // one key.
                    strSQL = string.Format("INSERT INTO bk.{0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, iNewId, ggtinfo.GroupId, (short)ggtinfo.State);
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + ggtinfo.RefNo);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + ggtinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + ggtinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + ggtinfo.RsltCd);
                    myCommand.ExecuteNonQuery();
                }
                // The out list order matches the input order, so the caller can pair the returned
                // IDs with the records it sent.
                serTra.Commit();

                serTra.Dispose();
                myCommand.Dispose();
                conn.Dispose();
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;     //把插入时间保存到全局对象中，供推送使用
            }
            catch (Exception err)
            {
                // Writer exceptions are caught here and do not propagate, so the public caller
                // sees only the DATABASE_ERROR code and the log entry.
                logger.PublishMsg(LogLevel.ERROR, true, "AddBizRecordList2DB失败,原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                ReleaseSQLiteObjects(serTra, myCommand, conn);
                return RSERV_ERR_TYPE.DATABASE_ERROR;
            }

            return RSERV_ERR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// 批量新增信息类记录
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_infoRecordList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE AddInfoRecordList(string _bizName, string _fileIdentifier, List<EtyInfoRecord> _infoRecordList, out List<int> _infoRecIDList)
        {
            // This is the public entry for information records: it rejects an empty list,
            // delegates to the SQLite writer keyed by _fileIdentifier, and logs the result under
            // the caller's login name.
            _infoRecIDList = new List<int>();
            RSERV_ERR_TYPE iRet = RSERV_ERR_TYPE.DATABASE_ERROR;
            string strLoginName = GetISTClientCallerLoginName();
            try
            {
                // An empty list is refused with JAVA_BIZ_HANDLER_ERROR here, while the writer
                // itself would treat an empty list as a successful no-op.
                if (_infoRecordList.Count <= 0)
                {
                    return RSERV_ERR_TYPE.JAVA_BIZ_HANDLER_ERROR;
                }

                // The writer's out list replaces the one created above. On success it holds one
                // new ID per input record, in input order.
                iRet = AddInfoRecList2SQLiteDB(_bizName, _fileIdentifier, _infoRecordList, out _infoRecIDList);
                if (iRet == RSERV_ERR_TYPE.NO_ERROR)
                {
                    // Builds the ID text for the log. For example, IDs 5, 6 and 7 give "5,6,7,",
                    // and TrimEnd drops the final comma to leave "5,6,7".
                    StringBuilder sbIDs = new StringBuilder();
                    foreach (int iID in _infoRecIDList)
                    {
                        sbIDs.Append(iID + ",");
                    }
                    logger.PublishMsg(LogLevel.DEBUG, strLoginName + "用户添加" + _bizName + "业务记录成功，记录ID:" + sbIDs.ToString().TrimEnd(new char[] { ',' }));
                }
                else
                {
                    // The failure is logged with the error code's name, and the same code is
                    // returned unchanged.
                    logger.PublishMsg(LogLevel.ERROR, strLoginName + "用户添加" + _bizName + "业务记录失败，原因:" + iRet);
                }
                return iRet;
            }
            catch (Exception err)
            {
                // Only exceptions that escape the writer reach this point, such as one raised by a
                // null list before the writer's try. The writer catches its own database errors.
                // The exception is logged and then thrown on to the caller.
                logger.PublishMsg(LogLevel.ERROR, true, strLoginName + "用户批量添加" + _bizName + "业务记录失败(" + _bizName + "),原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                throw err;
            }
        }

        /// <summary>
        /// 批量新增业务类记录
        /// </summary>
        /// <param name="_bizName">记录名称</param>
        /// <param name="_bizRecordList">业务记录列表</param>
        /// <param name="_bizRecIDList">新增的业务记录ID</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE AddBizRecordList(string _bizName, List<EtyBizRecord> _bizRecordList, out List<int> _bizRecIDList)
        {
            // Same flow as AddInfoRecordList, but for business records, and it dispatches to the
            // FJY or GGT writer by business name.
            _bizRecIDList = new List<int>();
            RSERV_ERR_TYPE iRet = RSERV_ERR_TYPE.DATABASE_ERROR;
            string strLoginName = GetISTClientCallerLoginName();
            try
            {
                if (_bizRecordList.Count <= 0)
                {
                    return RSERV_ERR_TYPE.JAVA_BIZ_HANDLER_ERROR;
                }

                // For any name other than FJY_BizName or GGT_BizName, neither writer runs. iRet
                // stays DATABASE_ERROR and the out list stays empty, so the call is logged and
                // returned as a failure.
                if (FJY_BizName == _bizName)
                    iRet = AddFJYBizRecList2SQLiteDB(_bizName, _bizRecordList, out _bizRecIDList);
                else if (GGT_BizName == _bizName)
                    iRet = AddGGTBizRecList2SQLiteDB(_bizName, _bizRecordList, out _bizRecIDList);

                if (iRet == RSERV_ERR_TYPE.NO_ERROR)
                {
                    // Same ID join as for information records: for example, IDs 10 and 11 are
                    // logged as "10,11".
                    StringBuilder sbIDs = new StringBuilder();
                    foreach (int iID in _bizRecIDList)
                    {
                        sbIDs.Append(iID + ",");
                    }
                    logger.PublishMsg(LogLevel.DEBUG, strLoginName + "用户添加" + _bizName + "业务记录成功，记录ID:" + sbIDs.ToString().TrimEnd(new char[] { ',' }));
                }
                else
                {
                    logger.PublishMsg(LogLevel.ERROR, strLoginName + "用户添加" + _bizName + "业务记录失败，原因:" + iRet);
                }
                return iRet;
            }
            catch (Exception err)
            {
                // The exception is logged and thrown on to the caller; database errors inside the
                // writers never arrive here because the writers catch them.
                logger.PublishMsg(LogLevel.ERROR, true, "批量添加记录失败(" + _bizName + "),原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                throw err;
            }
        }


        /// <summary>
        /// 批量新增业务记录，不返回ID
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_bizRecordList"></param>
        /// <returns></returns>
        public static bool AddBizRecList2SQLiteDB(string _bizName, List<EtyBizRecord> _bizRecordList)
        {
            // Writes records one at a time through the single-record helpers and keeps their own
            // IDs. Each payload is decoded here and handed over together with the envelope record.
            if (FJY_BizName == _bizName)
            {
                foreach (EtyBizRecord bizRecord in _bizRecordList)
                {
                    Compatibility.FJYInfo fjyinfo = HelpTool.DeserializeBinary<Compatibility.FJYInfo>(bizRecord.Data);
                    if (!AddFJYBizRec2SQLiteDB(_bizName, bizRecord, fjyinfo))
                    {
                        // Stops at the first record the helper rejects. Records before it have
                        // already been passed to the helper, and the records after it are not
                        // attempted.
                        return false;
                    }
                }
            }
            else if (GGT_BizName == _bizName)
            {
                foreach (EtyBizRecord bizRecord in _bizRecordList)
                {
                    // There is no try in this method, so a GGT payload that fails to decode throws
                    // straight to the caller.
                    Compatibility.GGTInfo ggtinfo = HelpTool.DeserializeBinary<Compatibility.GGTInfo>(bizRecord.Data);
                    if (!AddGGTBizRec2SQLiteDB(_bizName, bizRecord, ggtinfo))
                    {
                        return false;
                    }
                }
            }

            // This is reached for an empty list and for any business name other than FJY or GGT,
            // so both cases report success without writing anything.
            return true;
        }

        /// <summary>
        /// 批量删除记录
        /// </summary>
        /// <param name="_bizName">记录名称</param>
        /// <param name="_idList">记录ID列表</param>
        /// <returns></returns>
        public static RSERV_ERR_TYPE DeleteInfoRecordList(string _bizName, List<int> _idList)
        {
            // Every ID is attempted, even after a failure, through the business-record delete
            // helper. The result is NO_ERROR only if every delete succeeded, and an empty list
            // counts as success. For example, with IDs 1, 2 and 3 where only 2 fails, 1 and 3 are
            // still deleted and DATABASE_ERROR is returned.
            bool retFlag = true;
            foreach (int iID in _idList)
            {
                // The helper returns an int, so it is compared with the enum's numeric value.
                if (DeleteBizRecOfSQLiteDB(_bizName, iID) != (int)RSERV_ERR_TYPE.NO_ERROR)
                {
                    retFlag = false;
                }
            }

            if (retFlag)
            {
                return RSERV_ERR_TYPE.NO_ERROR;
            }
            else
            {
                return RSERV_ERR_TYPE.DATABASE_ERROR;
            }
        }

        /// <summary>
        /// 删除业务记录（根据ID）
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_id"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE DeleteBizRecord(string _bizName, int _id)
        {
            // Only a successful delete is logged, with the caller's login name and the ID. Any
            // other helper result becomes DATABASE_ERROR, so the specific code is lost.
            if (DeleteBizRecOfSQLiteDB(_bizName, _id) == (int)RSERV_ERR_TYPE.NO_ERROR)
            {
                string strLoginName = GetISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.DEBUG, "终端用户" + strLoginName + ":删除了1条" + _bizName + "业务记录(id:" + _id.ToString() + ")");

                return RSERV_ERR_TYPE.NO_ERROR;
            }

            return RSERV_ERR_TYPE.DATABASE_ERROR;
        }

        /// <summary>
        /// 删除信息类记录
        /// </summary>
        /// <param name="_bizName"></param>
        /// <param name="_id"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE DeleteInfoRecord(string _bizName, string _fileIdentifier, int _id)
        {
            // Same result mapping as DeleteBizRecord, but through the information-record helper,
            // which also takes _fileIdentifier. No log entry is written.
            if (DeleteInfoRecOfSQLiteDB(_bizName, _fileIdentifier, _id) == (int)RSERV_ERR_TYPE.NO_ERROR)
            {
                return RSERV_ERR_TYPE.NO_ERROR;
            }

            return RSERV_ERR_TYPE.DATABASE_ERROR;
        }

        /// <summary>
        /// 新增信息类记录，SQLite数据新增
        /// </summary>
        /// <param name="_infoRecordList"></param>
        /// <returns></returns>
        private static RSERV_ERR_TYPE AddInfoRecList2SQLiteDB(string _bizName, string _fileIdentifier, List<EtyInfoRecord> _infoRecordList, out List<int> _infoRecIDList)
        {
            // Writes information records under fresh IDs. The file and table come from
            // _fileIdentifier, not from any record's type, so all records go to one table whatever
            // their BizTp.
            _infoRecIDList = new List<int>();
            if (_infoRecordList.Count <= 0)
                return RSERV_ERR_TYPE.NO_ERROR;

            SQLiteConnection conn = null;
            SQLiteCommand myCommand = null;
            SQLiteTransaction serTra = null;
            try
            {
                string connString = "";
                string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
                string strTableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);

                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        connString = DBFlNmPrfx2DBConnectString[dbFileNamePrefix];
                    }
                    else
                    {
                        connString = InitSQLiteDBFile(dbFileNamePrefix);
                        if (connString != null)
                        {
                            DBFlNmPrfx2DBConnectString[dbFileNamePrefix] = connString;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.DATABASE_ERROR;
                        }
                    }
                }

                // 打开数据库连接
                conn = OpenSQLiteConnection(dbFileNamePrefix);
                string strSQL = "";
                int iNewId = -1;
                myCommand = new SQLiteCommand();
                myCommand.Connection = conn;
                serTra = conn.BeginTransaction();
                myCommand.Transaction = serTra;

                foreach (EtyInfoRecord infoRecord in _infoRecordList)
                {
                    // As in the business writers, the ID enters the out list before its inserts
                    // run, so after a failure the list can name rows that were not committed.
                    iNewId = GetNewId(_bizName);
                    _infoRecIDList.Add(iNewId);
                    // Clearing must come before AddDataCheckFieldBYZDSQLParameters. The
                    // statement's @CheckField, @Data and @BYZD placeholders are not bound anywhere
                    // else in this loop, so that call has to supply them.
                    myCommand.Parameters.Clear();
                    AddDataCheckFieldBYZDSQLParameters(infoRecord, ref myCommand);
                    // Concatenating with an empty string stores a null field as an empty string
                    // rather than NULL.
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + infoRecord.OrdrID);
                    myCommand.Parameters.AddWithValue("@OrgnlClientOrderID", "" + infoRecord.OrgnlOrdrID);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + infoRecord.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + infoRecord.InstrTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + infoRecord.ResultCode);

                    // Unlike the GGT and FJY writers, the parameters are bound once per record and
                    // shared by both statements; only the command text changes between the main
                    // and bk inserts. The new ID, GroupID and State are concatenated into the
                    // text.
                    strSQL = "INSERT INTO " + strTableName + "(ID,ClientOrderID,OrgnlClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,CheckField,Data,BYZD) VALUES("
                                            + iNewId + ","
                                            + "@ClientOrderID,"
                                            + "@OrgnlClientOrderID,"
                                            + infoRecord.GroupID + ","
                                            + "@BizTp,"
                                            + "@InstrTp,"
                                            + infoRecord.State + ","
                                            + "@ResultCode,"
                                            + "@CheckField,@Data,@BYZD)";
                    myCommand.CommandText = strSQL;
                    myCommand.ExecuteNonQuery();

                    // The bk copy uses the same new ID and the same bound parameters, inside the
                    // same transaction.
                    strSQL = "INSERT INTO bk." + strTableName + "(ID,ClientOrderID,OrgnlClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,CheckField,Data,BYZD) VALUES("
                                            + iNewId + ","
                                            + "@ClientOrderID,"
                                            + "@OrgnlClientOrderID,"
                                            + infoRecord.GroupID + ","
                                            + "@BizTp,"
                                            + "@InstrTp,"
                                            + infoRecord.State + ","
                                            + "@ResultCode,"
                                            + "@CheckField,@Data,@BYZD)";
                    myCommand.CommandText = strSQL;
                    myCommand.ExecuteNonQuery();
                }
                // Nothing is written until this commit, which runs only after every record's two
                // inserts have succeeded.
                serTra.Commit();

                serTra.Dispose();
                myCommand.Dispose();
                conn.Dispose();
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;     //把插入时间保存到全局对象中，供推送使用
            }
            catch (Exception err)
            {
                // Any exception in the batch is logged and turned into DATABASE_ERROR.
                // AddInfoRecordList then logs that code as a failure.
                logger.PublishMsg(LogLevel.ERROR, true, "AddBizRecordList2DB失败,原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                ReleaseSQLiteObjects(serTra, myCommand, conn);
                return RSERV_ERR_TYPE.DATABASE_ERROR;
            }

            return RSERV_ERR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// 新增信息类记录，SQLite数据新增。不返回新增的业务记录ID
        /// </summary>
        /// <param name="_infoRecordList"></param>
        /// <returns></returns>
        private static RSERV_ERR_TYPE AddInfoRecList2SQLiteDB(string _bizName, List<EtyInfoRecord> _infoRecordList)
        {
            // Writes information records under their own IDs with INSERT OR REPLACE. Unlike the
            // overload with the file identifier, the file and table come from the first record's
            // BizTp, so all records are expected to share that type.
            if (_infoRecordList.Count <= 0)
                return RSERV_ERR_TYPE.NO_ERROR;

            SQLiteConnection conn = null;
            SQLiteCommand myCommand = null;
            SQLiteTransaction serTra = null;
            try
            {
                string connString = "";
                string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _infoRecordList[0].BizTp);
                string strTableName = ConvertBizName2DBTableName(_bizName, _infoRecordList[0].BizTp);

                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        connString = DBFlNmPrfx2DBConnectString[dbFileNamePrefix];
                    }
                    else
                    {
                        connString = InitSQLiteDBFile(dbFileNamePrefix);
                        if (connString != null)
                        {
                            DBFlNmPrfx2DBConnectString[dbFileNamePrefix] = connString;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.DATABASE_ERROR;
                        }
                    }
                }

                // 打开数据库连接
                conn = OpenSQLiteConnection(dbFileNamePrefix);
                string strSQL = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = conn;
                serTra = conn.BeginTransaction();
                myCommand.Transaction = serTra;

                foreach (EtyInfoRecord infoRecord in _infoRecordList)
                {
                    // The parameters are rebuilt per record in the same order as the overload
                    // above: first the helper's CheckField, Data and BYZD values, then the text
                    // fields.
                    myCommand.Parameters.Clear();
                    AddDataCheckFieldBYZDSQLParameters(infoRecord, ref myCommand);
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + infoRecord.OrdrID);
                    myCommand.Parameters.AddWithValue("@OrgnlClientOrderID", "" + infoRecord.OrgnlOrdrID);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + infoRecord.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + infoRecord.InstrTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + infoRecord.ResultCode);

                    // The record's own ID goes into the text, so when ID is a key column,
                    // resending a record overwrites its earlier row instead of failing.
                    strSQL = "INSERT OR REPLACE INTO " + strTableName + "(ID,ClientOrderID,OrgnlClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,CheckField,Data,BYZD) VALUES("
                                            + infoRecord.ID + ","
                                            + "@ClientOrderID,"
                                            + "@OrgnlClientOrderID,"
                                            + infoRecord.GroupID + ","
                                            + "@BizTp,"
                                            + "@InstrTp,"
                                            + infoRecord.State + ","
                                            + "@ResultCode,"
                                            + "@CheckField,@Data,@BYZD)";
                    myCommand.CommandText = strSQL;
                    myCommand.ExecuteNonQuery();

                    // The bk copy is written or replaced in the same way, keeping the main and
                    // backup tables aligned for this ID.
                    strSQL = "INSERT OR REPLACE INTO bk." + strTableName + "(ID,ClientOrderID,OrgnlClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,CheckField,Data,BYZD) VALUES("
                                            + infoRecord.ID + ","
                                            + "@ClientOrderID,"
                                            + "@OrgnlClientOrderID,"
                                            + infoRecord.GroupID + ","
                                            + "@BizTp,"
                                            + "@InstrTp,"
                                            + infoRecord.State + ","
                                            + "@ResultCode,"
                                            + "@CheckField,@Data,@BYZD)";
                    myCommand.CommandText = strSQL;
                    myCommand.ExecuteNonQuery();
                }
                serTra.Commit();

                serTra.Dispose();
                myCommand.Dispose();
                conn.Dispose();
                // The update time is stamped only after a successful commit; an early return or a
                // failure leaves it unchanged.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;     //把插入时间保存到全局对象中，供推送使用
            }
            catch (Exception err)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "AddBizRecordList2DB失败,原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                ReleaseSQLiteObjects(serTra, myCommand, conn);
                return RSERV_ERR_TYPE.DATABASE_ERROR;
            }

            return RSERV_ERR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// 新增FJY业务记录，改变每种业务的数据库
        /// </summary>
        /// <param name="_bizRecordList"></param>
        /// <returns></returns>
        private static RSERV_ERR_TYPE AddFJYBizRecList2SQLiteDB(string _bizName, List<EtyBizRecord> _bizRecordList)
        {
            // This is the FJY counterpart of the GGT writer without IDs: records keep their own
            // IDs and are written with INSERT OR REPLACE in one transaction.
            if (_bizRecordList.Count <= 0)
                return RSERV_ERR_TYPE.NO_ERROR;

            SQLiteConnection conn = null;
            SQLiteCommand myCommand = null;
            SQLiteTransaction serTra = null;
            try
            {
                // The first record is decoded only to obtain BizTp, which picks the file and the
                // table for the whole list; the loop decodes it again.
                Compatibility.FJYInfo fjyinfo = HelpTool.DeserializeBinary<Compatibility.FJYInfo>(_bizRecordList[0].Data);
                string connString = "";
                string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, fjyinfo.BizTp);
                string strTableName = ConvertBizName2DBTableName(_bizName, fjyinfo.BizTp);

                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        connString = DBFlNmPrfx2DBConnectString[dbFileNamePrefix];
                    }
                    else
                    {
                        connString = InitSQLiteDBFile(dbFileNamePrefix);
                        if (connString != null)
                        {
                            DBFlNmPrfx2DBConnectString[dbFileNamePrefix] = connString;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.DATABASE_ERROR;
                        }
                    }
                }

                // 打开数据库连接
                conn = OpenSQLiteConnection(dbFileNamePrefix);
                string strSQL = "";
                myCommand = new SQLiteCommand();
                myCommand.Connection = conn;
                serTra = conn.BeginTransaction();
                myCommand.Transaction = serTra;

                foreach (EtyBizRecord bizRecord in _bizRecordList)
                {
                    fjyinfo = HelpTool.DeserializeBinary<Compatibility.FJYInfo>(bizRecord.Data);
                    SQLiteParameter par = new SQLiteParameter("@OldData", DbType.Binary);
                    par.SourceColumn = "OldData";
                    par.Value = bizRecord.Data;
                    // ID, GroupId and the short-cast State are formatted into the text, exactly as
                    // in the GGT writer.
                    strSQL = string.Format("INSERT OR REPLACE INTO {0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, bizRecord.ID, fjyinfo.GroupId, (short)fjyinfo.State);
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    // FJY payloads supply ClntOrdrId for ClientOrderID, where GGT payloads use
                    // RefNo; the other columns are mapped the same way.
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + fjyinfo.ClntOrdrId);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + fjyinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + fjyinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + fjyinfo.RsltCd);
                    myCommand.ExecuteNonQuery();

                    // The backup row in bk gets the same ID and values within the same
                    // transaction.
                    strSQL = string.Format("INSERT OR REPLACE INTO bk.{0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, bizRecord.ID, fjyinfo.GroupId, (short)fjyinfo.State);
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + fjyinfo.ClntOrdrId);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + fjyinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + fjyinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + fjyinfo.RsltCd);
                    myCommand.ExecuteNonQuery();
                }
                // Commit follows the loop, so a decode or insert error in any record means no row
                // of this batch is committed by this call.
                serTra.Commit();

                serTra.Dispose();
                myCommand.Dispose();
                conn.Dispose();
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;     //把插入时间保存到全局对象中，供推送使用
            }
            catch (Exception err)
            {
                // Errors are logged and returned as DATABASE_ERROR, as in the other writers.
                logger.PublishMsg(LogLevel.ERROR, true, "AddBizRecordList2DB失败,原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                ReleaseSQLiteObjects(serTra, myCommand, conn);
                return RSERV_ERR_TYPE.DATABASE_ERROR;
            }

            return RSERV_ERR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// 新增FJY业务记录，改变每种业务的数据库
        /// </summary>
        /// <param name="_bizRecordList"></param>
        /// <returns></returns>
        private static RSERV_ERR_TYPE AddFJYBizRecList2SQLiteDB(string _bizName, List<EtyBizRecord> _bizRecordList, out List<int> _bizRecIDList)
        {
            // This is the FJY counterpart of the GGT writer with IDs: each record gets a fresh ID
            // from GetNewId, which is returned in order through the out list.
            _bizRecIDList = new List<int>();
            if (_bizRecordList.Count <= 0)
                return RSERV_ERR_TYPE.NO_ERROR;

            SQLiteConnection conn = null;
            SQLiteCommand myCommand = null;
            SQLiteTransaction serTra = null;
            try
            {
                // The file and table come from the BizTp decoded from the first record's payload,
                // so all records are expected to share that type.
                Compatibility.FJYInfo fjyinfo = HelpTool.DeserializeBinary<Compatibility.FJYInfo>(_bizRecordList[0].Data);
                string connString = "";
                string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, fjyinfo.BizTp);
                string strTableName = ConvertBizName2DBTableName(_bizName, fjyinfo.BizTp);

                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        connString = DBFlNmPrfx2DBConnectString[dbFileNamePrefix];
                    }
                    else
                    {
                        connString = InitSQLiteDBFile(dbFileNamePrefix);
                        if (connString != null)
                        {
                            DBFlNmPrfx2DBConnectString[dbFileNamePrefix] = connString;
                        }
                        else
                        {
                            return RSERV_ERR_TYPE.DATABASE_ERROR;
                        }
                    }
                }

                // 打开数据库连接
                conn = OpenSQLiteConnection(dbFileNamePrefix);
                string strSQL = "";
                int iNewId = -1;
                myCommand = new SQLiteCommand();
                myCommand.Connection = conn;
                serTra = conn.BeginTransaction();
                myCommand.Transaction = serTra;

                foreach (EtyBizRecord bizRecord in _bizRecordList)
                {
                    fjyinfo = HelpTool.DeserializeBinary<Compatibility.FJYInfo>(bizRecord.Data);
                    SQLiteParameter par = new SQLiteParameter("@OldData", DbType.Binary);
                    par.SourceColumn = "OldData";
                    par.Value = bizRecord.Data;
                    // The ID is drawn and recorded before the inserts, so a later failure can
                    // leave IDs in the list that this call did not commit.
                    iNewId = GetNewId(_bizName);
                    _bizRecIDList.Add(iNewId);
                    // A plain INSERT is used because the ID is new. If ID is a key column, a clash
                    // throws and the whole batch returns DATABASE_ERROR.
                    strSQL = string.Format("INSERT INTO {0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, iNewId, fjyinfo.GroupId, (short)fjyinfo.State);
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + fjyinfo.ClntOrdrId);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + fjyinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + fjyinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + fjyinfo.RsltCd);
                    myCommand.ExecuteNonQuery();

                    // The bk copy reuses the same new ID, so the main and backup rows correspond
                    // one to one.
                    strSQL = string.Format("INSERT INTO bk.{0}(ID,ClientOrderID,GroupID,BizTp,InstrTp,State,ResultCode,OldData) VALUES({1},@ClientOrderID,{2},@BizTp,@InstrTp,{3},@ResultCode,@OldData)"
                                            , strTableName, iNewId, fjyinfo.GroupId, (short)fjyinfo.State);
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.Add(par);
                    myCommand.Parameters.AddWithValue("@ClientOrderID", "" + fjyinfo.ClntOrdrId);
                    myCommand.Parameters.AddWithValue("@BizTp", "" + fjyinfo.BizTp);
                    myCommand.Parameters.AddWithValue("@InstrTp", "" + fjyinfo.InstrctnTp);
                    myCommand.Parameters.AddWithValue("@ResultCode", "" + fjyinfo.RsltCd);
                    myCommand.ExecuteNonQuery();
                }
                // All rows of the batch, in both schemas, are committed together here.
                serTra.Commit();

                serTra.Dispose();
                myCommand.Dispose();
                conn.Dispose();
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = System.DateTime.Now;     //把插入时间保存到全局对象中，供推送使用
            }
            catch (Exception err)
            {
                // The exception is logged with its type and stack trace, the objects created so
                // far are released, and DATABASE_ERROR is returned to AddBizRecordList.
                logger.PublishMsg(LogLevel.ERROR, true, "AddBizRecordList2DB失败,原因:" + err.Message + ",类型:" + err.GetType().ToString() + ",位置:" + err.StackTrace);
                ReleaseSQLiteObjects(serTra, myCommand, conn);
                return RSERV_ERR_TYPE.DATABASE_ERROR;
            }

            return RSERV_ERR_TYPE.NO_ERROR;
        }
    }
}

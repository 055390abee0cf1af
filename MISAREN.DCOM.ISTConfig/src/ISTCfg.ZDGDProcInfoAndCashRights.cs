/*
 * Handles remote calls from terminals that write ZDGD processing records or add, change and delete
 * cash-account rights, plus the bulk read and rebuild used to sync ZDGD data. Each public ZDGD_
 * method reads the caller's login name and IP address and checks the business type text. Then,
 * holding a lock on BizName2ZDGDDataStorInfoDic, it runs ReplenishTablesOfZDGDDatabase and calls a
 * private helper that runs the SQL. The write helpers change the main table and the same-named
 * table in the bk schema inside one SQLite transaction, and after the commit they set
 * GlobalBuffer's ZDGDCfgDataUpdateTime. On error they log and rethrow, and the public method logs
 * again and returns an error code instead of throwing. GetZDGDCfgData and SaveZDGDSyncData take
 * the same lock to read out, or rebuild, every business's data.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using MISAREN.Log;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Common;

namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg : MarshalByRefObject, MISAREN.DCOM.Remoting.IISTCfg
    {
        #region 自动勾单业务类--240,240p,#ifdef本机台端自动勾单--Starts---
        /// <summary>
        /// 设置勾单记录详细信息的SQL参数
        /// </summary>
        /// <param name="_command"></param>
        /// <param name="_procInfo"></param>
        private static void SetZDGDProcInfoParameters(SQLiteCommand _command, EtyZDGDProcInfo _procInfo)
        {
            // Clearing first matters because AddZDGDProcInfoList reuses one command for every
            // record in its loop; without it each pass would add another set of parameters with
            // the same names. The seven names match the placeholders of both INSERT statements.
            // Each value goes through Convert.ToString(object), so a null property is bound as an
            // empty string, not as DBNull.
            _command.Parameters.Clear();
            _command.Parameters.AddWithValue("@RecordID", Convert.ToString((object)_procInfo.RecordID));
            _command.Parameters.AddWithValue("@ProcType", Convert.ToString((object)_procInfo.ProcType));
            _command.Parameters.AddWithValue("@ProcAct", Convert.ToString((object)_procInfo.ProcAct));
            _command.Parameters.AddWithValue("@ProcCash", Convert.ToString((object)_procInfo.ProcCash));
            _command.Parameters.AddWithValue("@ProcUser", Convert.ToString((object)_procInfo.ProcUser));
            _command.Parameters.AddWithValue("@ProcAdd", Convert.ToString((object)_procInfo.ProcAdd));
            // ProcTime is stored as text in a fixed, zero-padded year-month-day hour:minute:second
            // pattern, so fractional seconds are dropped.
            _command.Parameters.AddWithValue("@ProcTime", _procInfo.ProcTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// 增加自动勾单的多条单据详细信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_zdgdProcInfoList"></param>
        /// <returns></returns>
        private static bool AddZDGDProcInfoList(string _bizType, List<EtyZDGDProcInfo> _zdgdProcInfoList)
        {
            // Callers hold the lock on BizName2ZDGDDataStorInfoDic and have already run
            // ReplenishTablesOfZDGDDatabase; the dictionary indexer below has no guard of its own.
            // A business type missing from the dictionary throws KeyNotFoundException on the first
            // record, and that is logged and rethrown like any database error. An empty list still
            // opens a connection, commits an empty transaction and refreshes the update time.
            try
            {
                //增加数据
                // Both the main and the backup inserts for every record run in one transaction. An
                // exception before Commit means nothing from this batch is committed, so the two
                // tables stay in step.
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizProcInfoFullFileName))
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                // The command is created unbound and is attached here to the connection and
                // transaction opened just above; every statement in the loop reuses this one
                // command.
                command.Connection = conn;
                command.Transaction = tran;

                foreach (EtyZDGDProcInfo procInfo in _zdgdProcInfoList)
                {
                    SetZDGDProcInfoParameters(command, procInfo);

                    // The table name comes from the business's entry in
                    // BizName2ZDGDDataStorInfoDic and is concatenated into the text because SQLite
                    // cannot bind identifiers as parameters; only the values are bound. Example: a
                    // list of three records gives six INSERTs, three here and three into bk, under
                    // one transaction with a single commit and a single update-time stamp.
                    command.CommandText = @"INSERT INTO " 
                                            + BizName2ZDGDDataStorInfoDic[_bizType].BizProcInfoTableName 
                                            + " (RecordID,ProcType,ProcAct,ProcCash,ProcUser,ProcAdd,ProcTime) VALUES("
                                            + "@RecordID,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                    command.ExecuteNonQuery();

                    //同时写入备份表一条相同的记录；
                    command.CommandText = @"INSERT INTO bk." 
                                            + BizName2ZDGDDataStorInfoDic[_bizType].BizProcInfoTableName + " (RecordID,ProcType,ProcAct,ProcCash,ProcUser,ProcAdd,ProcTime) VALUES("
                                            + "@RecordID,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                    // The bk-qualified name targets a table of the same name in a schema called
                    // bk, which must be reachable on the connection OpenSQLiteConnection returns.
                    // The parameters bound for the main insert are reused unchanged, so both rows
                    // carry identical values.
                    command.ExecuteNonQuery();
                }

                // Disposing an SQLiteTransaction that was not committed rolls it back, which is
                // how the using block undoes a partly written batch when an insert throws.
                tran.Commit();
                conn.Close();
                }

                // This line is reached only after a successful commit, so a failed batch leaves
                // ZDGDCfgDataUpdateTime unchanged.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, "添加" + _bizType + "业务多条勾单记录详细信息时失败，原因:" + error.Message
                                                    + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                // Because of the rethrow this method never returns false: callers get true or an
                // exception. ZDGD_AddProcInfoList then logs the failure a second time and turns it
                // into an error code, while SaveZDGDSyncData turns it into false.
                throw error;
            }

            return true;
        }

        /// <summary>
        /// 增加自动勾单的单条单据详细信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_zdgdProcInfo"></param>
        /// <returns></returns>
        private bool AddZDGDProcInfo(string _bizType, EtyZDGDProcInfo _zdgdProcInfo)
        {
            // Runs the same two-insert transaction as AddZDGDProcInfoList, but for one record.
            // ZDGD_AddProcInfo calls it after setting ProcUser, ProcAdd and ProcTime from the
            // caller's details.
            try
            {
                //增加数据
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizProcInfoFullFileName))
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = tran;

                // The main and bk inserts share these bound values, so the two tables get
                // identical rows. The transaction is what keeps a failure in the second insert
                // from leaving a row only in the main table.
                SetZDGDProcInfoParameters(command, _zdgdProcInfo);

                command.CommandText = @"INSERT INTO " + BizName2ZDGDDataStorInfoDic[_bizType].BizProcInfoTableName
                                        + " (RecordID,ProcType,ProcAct,ProcCash,ProcUser,ProcAdd,ProcTime) VALUES("
                                        + "@RecordID,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                command.ExecuteNonQuery();

                //同时写入备份表一条相同的记录；
                command.CommandText = @"INSERT INTO bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizProcInfoTableName
                                        + " (RecordID,ProcType,ProcAct,ProcCash,ProcUser,ProcAdd,ProcTime) VALUES("
                                        + "@RecordID,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                command.ExecuteNonQuery();

                // If either insert throws before this commit, disposal rolls back both.
                tran.Commit();
                conn.Close();
                }

                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception error)
            {
                // The log names the RecordID, so one failed record can be traced; the exception
                // then travels on to ZDGD_AddProcInfo.
                logger.PublishMsg(LogLevel.ERROR, "添加" + _bizType + "业务(记录ID:" + _zdgdProcInfo.RecordID + ")勾单记录详细信息时失败，原因:" + error.Message
                                                    + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                throw error;
            }

            return true;
        }

        /// <summary>
        /// 接收终端增加自动勾单的多条单据详细信息（自动勾单和手动勾单）
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_zdgdProcInfoList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_AddProcInfoList(string _bizType, List<EtyZDGDProcInfo> _zdgdProcInfoList)
        {
            // Caller identity is read first so every log line below can name the terminal user and
            // address; the address comes from the remoting call-context slot ClientIPAddress.
            string callerLoginName = getISTClientCallerLoginName();
            string callerIPAddress = CallContext.GetData("ClientIPAddress").ToString();

            try
            {
                // A business type that fails the text check is rejected with its own code before
                // any lock is taken or any database work is done.
                if (IsBizTypeTextComplied(_bizType) == false)
                {
                    logger.PublishMsg(LogLevel.ERROR, "终端用户" + callerLoginName + "("
                                                                + callerIPAddress
                                                                + ")写入多条" + _bizType + "业务记录的勾单日志信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");

                    return RSERV_ERR_TYPE.ERR_ReservedParmInfoOfBizType_Invalid;
                }

                // The lock on the shared dictionary serializes this write with the other ZDGD
                // reads, writes and syncs in this class. It covers both the table check and the
                // insert, so no other locking caller can get between them.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    // If the table check fails, nothing is written and the caller gets
                    // ERR_IST_CheckZDGDInfoDatabase_Failed.
                    if (ReplenishTablesOfZDGDDatabase(_bizType) == false)
                    {
                        // This log line reads ClientIPAddress again from the call context instead
                        // of using callerIPAddress; both come from the same slot.
                        logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                                + CallContext.GetData("ClientIPAddress").ToString()
                                                                + ")写入多条" + _bizType + "业务记录的勾单日志信息时，检查自动勾搭数据库完整性失败。");

                        return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
                    }

                    // The list is stored as supplied: unlike ZDGD_AddProcInfo, this path does not
                    // overwrite ProcUser, ProcAdd or ProcTime with the caller's details. The
                    // boolean result is ignored because a failure arrives as an exception.
                    AddZDGDProcInfoList(_bizType, _zdgdProcInfoList);
                }

                // Success is logged only after the lock is released and the write has returned
                // without an exception.
                logger.PublishMsg(LogLevel.INFOR, true, "终端用户" + callerLoginName + "("
                                                        + callerIPAddress
                                                        + ")写入多条" + _bizType + "业务记录的勾单日志信息成功");
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                        + callerIPAddress
                                                        + ")写入多条" + _bizType + "业务记录的勾单日志信息时失败,原因:" + error.Message
                                                        + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                // Any exception, including one rethrown by AddZDGDProcInfoList, maps to the same
                // code as a failed table check, so the caller cannot tell the two cases apart from
                // the return value alone.
                return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
            }

            return RSERV_ERR_TYPE.ERR_Non_Error;
        }

        /// <summary>
        /// 接收终端增加自动勾单的单条单据详细信息（自动勾单和手动勾单）
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_zdgdProcInfo"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_AddProcInfo(string _bizType, EtyZDGDProcInfo _zdgdProcInfo)
        {
            string callerLoginName = getISTClientCallerLoginName();
            string callerIPAddress = CallContext.GetData("ClientIPAddress").ToString();

            try
            {
                // The caller's login, the caller's address and the server's current time replace
                // whatever the terminal sent. This happens before validation, so the stored row
                // always carries these server-side values.
                _zdgdProcInfo.ProcUser = callerLoginName;
                _zdgdProcInfo.ProcAdd = callerIPAddress;
                _zdgdProcInfo.ProcTime = System.DateTime.Now;

                if (IsBizTypeTextComplied(_bizType) == false)
                {
                    logger.PublishMsg(LogLevel.ERROR, "终端用户" + callerLoginName + "("
                                                                + callerIPAddress
                                                                + ")写入一条" + _bizType + "业务的记录ID为" + _zdgdProcInfo.RecordID
                                                                + "(资金账户:" + _zdgdProcInfo.ProcAct + ")的勾单日志信息时，"
                                                                + "传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");

                    return RSERV_ERR_TYPE.ERR_ReservedParmInfoOfBizType_Invalid;
                }

                // Follows the same lock, table-check and write sequence as ZDGD_AddProcInfoList,
                // using the single-record helper.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    if (ReplenishTablesOfZDGDDatabase(_bizType) == false)
                    {
                        logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                                    + CallContext.GetData("ClientIPAddress").ToString()
                                                                    + ")写入一条" + _bizType + "业务的记录ID为" + _zdgdProcInfo.RecordID
                                                                    + "(资金账户:" + _zdgdProcInfo.ProcAct + ")的勾单日志信息时，"
                                                                    + "检查自动勾搭数据库完整性失败。");

                        return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
                    }

                    AddZDGDProcInfo(_bizType, _zdgdProcInfo);
                }

                // The success log lists every stored field. For ProcType the message text reads 0
                // as automatic and 1 as manual.
                logger.PublishMsg(LogLevel.INFOR, true, "终端用户" + callerLoginName + "("
                                                        + callerIPAddress
                                                        + ")写入" + _bizType + "业务的勾单日志信息:"
                                                        + "记录ID:" + _zdgdProcInfo.RecordID + ",勾单类型(0:自动勾单,1:手动勾单):" + _zdgdProcInfo.ProcType
                                                        + ",勾单资金账户:" + _zdgdProcInfo.ProcAct + ",勾单金额:" + _zdgdProcInfo.ProcCash
                                                        + ",勾单用户:" + _zdgdProcInfo.ProcUser + ",勾单机器地址:" + _zdgdProcInfo.ProcAdd);
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                        + callerIPAddress
                                                        + ")写入一条" + _bizType + "业务的记录ID为" + _zdgdProcInfo.RecordID
                                                        + "(资金账户:" + _zdgdProcInfo.ProcAct + ")的勾单日志信息时失败,原因:" + error.Message
                                                        + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                // As in the list variant, any exception becomes
                // ERR_IST_CheckZDGDInfoDatabase_Failed.
                return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
            }

            return RSERV_ERR_TYPE.ERR_Non_Error;
        }
        #endregion --240,240p,#ifdef本机台端自动勾单-Ends---

        //从记忆体中获取自动勾单配置数据
        public static object GetZDGDCfgData()
        {
            //定义要返回的结果集合
            EtySyncDCOMMainPC_ZDGDCfgData resultZDGD = new EtySyncDCOMMainPC_ZDGDCfgData();

            // Holding the lock for the whole loop gives a snapshot in which no locking ZDGD write
            // in this class can land between businesses. Nested locks on the same dictionary by
            // this thread are allowed, because a C# lock is re-entrant on the same thread.
            lock (BizName2ZDGDDataStorInfoDic)
            {
                //需要遍历所有的业务
                foreach (KeyValuePair<string, EtyZDGDDataStoreInfo> cfgInfo in BizName2ZDGDDataStorInfoDic)
                {
                    EtySyncDCOMMainPC_ZDGDCfgDataDetail zdgdCfgInfoToAdd = new EtySyncDCOMMainPC_ZDGDCfgDataDetail();

                    // BizType is taken from the stored entry's BizName, not from the dictionary
                    // key. The three out calls fill the detail's lists for that name: config
                    // entries, cash-account rights and processing records. With an empty
                    // dictionary the result holds no details.
                    zdgdCfgInfoToAdd.BizType = cfgInfo.Value.BizName;
                    GetZDGDConfigInfoList(zdgdCfgInfoToAdd.BizType, out zdgdCfgInfoToAdd.ZDGDConfigInfoList);
                    GetZDGDCashAccountRightList(zdgdCfgInfoToAdd.BizType, out zdgdCfgInfoToAdd.ZDGDCashAcntRightList);

                    ////添加读取智能勾单数据
                    GetZDGDProcInfoList(zdgdCfgInfoToAdd.BizType, out zdgdCfgInfoToAdd.ZDGDProcInfoList);

                    resultZDGD.ZDGDConfigData.Add(zdgdCfgInfoToAdd);
                }
            }

            // The concrete type returned is EtySyncDCOMMainPC_ZDGDCfgData, the same type
            // SaveZDGDSyncData accepts.
            return resultZDGD;
        }

        //存储自动勾单同步数据到数据库
        public static Boolean SaveZDGDSyncData(EtySyncDCOMMainPC_ZDGDCfgData _zdgdSyncData)
        {
            try
            {
                // A null _zdgdSyncData throws here, before anything is emptied, and is reported as
                // false. A null ZDGDConfigData list throws only at the foreach, after both
                // databases have already been emptied.
                List<EtySyncDCOMMainPC_ZDGDCfgDataDetail> zdgdCfgInfoToSave = _zdgdSyncData.ZDGDConfigData;
                // Both databases are emptied before anything is added back, and this happens
                // outside the lock. Nothing here restores their earlier contents when a later step
                // fails, so a false result can leave them empty or only partly refilled.
                EmptyTablesOfZDGDConfigDB();
                EmptyTablesOfZDGDProcInfoDB();//清空数据表内容--240,240p,#ifdef本机台端自动勾单

                foreach (EtySyncDCOMMainPC_ZDGDCfgDataDetail zdgdCfgInfo in zdgdCfgInfoToSave)
                {
                    // The lock is taken per business, not around the whole rebuild, so other ZDGD
                    // calls can run between businesses and find some already refilled and others
                    // still empty.
                    lock (BizName2ZDGDDataStorInfoDic)
                    {
                        // Incoming BizType values are not passed through IsBizTypeTextComplied
                        // here; only the table check guards them. A failed check stops the sync,
                        // and the remaining businesses are not processed.
                        if (ReplenishTablesOfZDGDDatabase(zdgdCfgInfo.BizType) == false)
                        {
                            logger.PublishMsg(LogLevel.ERROR, true, "热备模式同步自动勾单配置数据时，检查自动勾搭数据库完整性失败。");

                            return false;
                        }

                        // For each business, config entries are added first, then rights, then
                        // processing records. AddZDGDProcInfoList commits in its own transaction,
                        // so a failure partway leaves earlier businesses and earlier steps
                        // committed. Any exception from these calls is caught below and turned
                        // into false.
                        AddZDGDConfigInfoList(zdgdCfgInfo.BizType, zdgdCfgInfo.ZDGDConfigInfoList);
                        AddZDGDCashAccountRightList(zdgdCfgInfo.BizType, zdgdCfgInfo.ZDGDCashAcntRightList);

                        //同步自动勾单记录信息--240,240p,#ifdef本机台端自动勾单
                        AddZDGDProcInfoList(zdgdCfgInfo.BizType, zdgdCfgInfo.ZDGDProcInfoList);
                    }
                }
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, "保存自动勾单同步数据失败,原因:" + error.Message
                                                    + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                return false;
            }

            return true;
        }


        #region 自动勾单资金账户权限业务类
        /// <summary>
        /// 设置资金账户权限信息的SQL参数
        /// </summary>
        /// <param name="_command"></param>
        /// <param name="_rightInfo"></param>
        private static void SetZDGDCashAccountRightParameters(SQLiteCommand _command, EtyZDGDCashAccountRight _rightInfo)
        {
            // Unlike SetZDGDProcInfoParameters, this does not clear the collection first. Each
            // caller passes a fresh command, and ModZDGDCashAccountRight adds @OldAccountID and
            // @OldUserName after it. Null values are bound as empty strings through
            // Convert.ToString(object).
            _command.Parameters.AddWithValue("@AccountID", Convert.ToString((object)_rightInfo.AccountId));
            _command.Parameters.AddWithValue("@GroupID", Convert.ToString((object)_rightInfo.GroupId));
            _command.Parameters.AddWithValue("@UserName", Convert.ToString((object)_rightInfo.UserName));
            _command.Parameters.AddWithValue("@JSXW", Convert.ToString((object)_rightInfo.JSXW));
            _command.Parameters.AddWithValue("@JSZH", Convert.ToString((object)_rightInfo.JSZH));
            _command.Parameters.AddWithValue("@JSZHMC", Convert.ToString((object)_rightInfo.JSZHMC));
            _command.Parameters.AddWithValue("@ZHLX", Convert.ToString((object)_rightInfo.ZHLX));
            _command.Parameters.AddWithValue("@BZ", Convert.ToString((object)_rightInfo.BZ));
        }

        /// <summary>
        /// 增加自动勾单的资金账户权限信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_newRightInfo"></param>
        /// <returns></returns>
        private bool AddZDGDCashAccountRight(string _bizType, EtyZDGDCashAccountRight _newRightInfo)
        {
            // Writes one rights row and its bk copy into the config database (BizCfgFullFileName,
            // not the processing-record file) in a single transaction. No duplicate check is made
            // here.
            try
            {
                //增加数据
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = tran;

                SetZDGDCashAccountRightParameters(command, _newRightInfo);

                // The column list writes bz while the parameter is @BZ. SQLite column names are
                // case-insensitive, so this is the same BZ column that ModZDGDCashAccountRight
                // updates.
                command.CommandText = @"INSERT INTO " + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName
                                        + " (AccountID,GroupID,UserName,JSXW,JSZH,JSZHMC,ZHLX,bz) VALUES("
                                        + "@AccountID,@GroupID,@UserName,@JSXW,@JSZH,@JSZHMC,@ZHLX,@BZ)";
                command.ExecuteNonQuery();

                //同时写入一条同样的数据到备份数据库表中；
                command.CommandText = @"INSERT INTO bk." + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName
                                        + " (AccountID,GroupID,UserName,JSXW,JSZH,JSZHMC,ZHLX,bz) VALUES("
                                        + "@AccountID,@GroupID,@UserName,@JSXW,@JSZH,@JSZHMC,@ZHLX,@BZ)";
                command.ExecuteNonQuery();

                // Without this commit, disposal rolls back both inserts.
                tran.Commit();
                conn.Close();
                }

                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, "添加" + _bizType + "业务(资金账户ID:" + _newRightInfo.AccountId
                                                    + ",用户名:" + _newRightInfo.UserName + ")勾单权限信息时失败，原因:" + error.Message
                                                    + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                // Rethrown so ZDGD_AddCashAccountRight can log it with the caller's details and
                // return an error code.
                throw error;
            }

            return true;
        }

        /// <summary>
        /// 接收终端添加自动勾单资金账户权限
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_newRightInfo"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_AddCashAccountRight(string _bizType, EtyZDGDCashAccountRight _newRightInfo)
        {
            string callerLoginName = getISTClientCallerLoginName();
            string callerIPAddress = CallContext.GetData("ClientIPAddress").ToString();

            try
            {
                // Follows the same validation, lock and table-check sequence as the
                // processing-record entry points; here the logs name the AccountId and UserName.
                if (IsBizTypeTextComplied(_bizType) == false)
                {
                    logger.PublishMsg(LogLevel.ERROR, "终端用户" + callerLoginName + "("
                                                                + callerIPAddress
                                                                + ")写入一条" + _bizType + "业务的资金账户ID为" + _newRightInfo.AccountId
                                                                + "(用户名:" + _newRightInfo.UserName + ")勾单权限信息时，"
                                                                + "传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");

                    return RSERV_ERR_TYPE.ERR_ReservedParmInfoOfBizType_Invalid;
                }

                lock (BizName2ZDGDDataStorInfoDic)
                {
                    if (ReplenishTablesOfZDGDDatabase(_bizType) == false)
                    {
                        logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                                    + CallContext.GetData("ClientIPAddress").ToString()
                                                                    + ")写入一条" + _bizType + "业务的资金账户ID为" + _newRightInfo.AccountId
                                                                    + "(用户名:" + _newRightInfo.UserName + ")勾单权限信息时，"
                                                                    + "检查自动勾搭数据库完整性失败。");

                        return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
                    }

                    // The true result is not checked: success is assumed when no exception
                    // escapes, and only then is the success message logged.
                    AddZDGDCashAccountRight(_bizType, _newRightInfo);
                }

                logger.PublishMsg(LogLevel.INFOR, true, "终端用户" + callerLoginName + "("
                                                        + CallContext.GetData("ClientIPAddress").ToString()
                                                        + ")写入一条" + _bizType + "业务的资金账户ID为" + _newRightInfo.AccountId
                                                        + "(用户名:" + _newRightInfo.UserName + ")勾单权限信息时成功。");
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                        + callerIPAddress
                                                        + ")写入一条" + _bizType + "业务的资金账户ID为" + _newRightInfo.AccountId
                                                        + "(用户名:" + _newRightInfo.UserName + ")勾单权限信息时失败,原因:" + error.Message
                                                        + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                // Exceptions map to ERR_IST_CheckZDGDInfoDatabase_Failed, as in the other entry
                // points.
                return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
            }

            return RSERV_ERR_TYPE.ERR_Non_Error;
        }

        /// <summary>
        /// 修改自动勾单的资金账户权限信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_accountID"></param>
        /// <param name="_userNameBelongs"></param>
        /// <param name="_NewRightInfo"></param>
        /// <returns></returns>
        private bool ModZDGDCashAccountRight(string _bizType, string _accountID, string _userNameBelongs, EtyZDGDCashAccountRight _NewRightInfo)
        {
            // The old AccountID and UserName pick the rows to change, and the new entity may
            // change both, so an update can move a row to a new key. Example: _accountID A,
            // _userNameBelongs u and a new entity with AccountId B turn row (A, u) into (B, the
            // new UserName) in both tables. Every matching row is updated, and zero matches is not
            // an error.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = tran;

                // New values come from the entity, and the two Old parameters are added under
                // different names so the SET and WHERE clauses can both refer to AccountID and
                // UserName without a clash.
                SetZDGDCashAccountRightParameters(command, _NewRightInfo);
                command.Parameters.AddWithValue("@OldAccountID", Convert.ToString((object)_accountID));
                command.Parameters.AddWithValue("@OldUserName", Convert.ToString((object)_userNameBelongs));

                command.CommandText = @"UPDATE " + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName
                                        + " SET AccountID=@AccountID"
                                        + ",GroupID=@GroupID"
                                        + ",UserName=@UserName"
                                        + ",JSXW=@JSXW"
                                        + ",JSZH=@JSZH"
                                        + ",JSZHMC=@JSZHMC"
                                        + ",ZHLX=@ZHLX"
                                        + ",BZ=@BZ"
                                        + " WHERE (AccountID=@OldAccountID AND UserName=@OldUserName)";
                command.ExecuteNonQuery();

                //同时更新备份数据表
                command.CommandText = @"UPDATE bk." + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName
                                        + " SET AccountID=@AccountID"
                                        + ",GroupID=@GroupID"
                                        + ",UserName=@UserName"
                                        + ",JSXW=@JSXW"
                                        + ",JSZH=@JSZH"
                                        + ",JSZHMC=@JSZHMC"
                                        + ",ZHLX=@ZHLX"
                                        + ",BZ=@BZ"
                                        + " WHERE (AccountID=@OldAccountID AND UserName=@OldUserName)";
                command.ExecuteNonQuery();

                // Committing only after both updates keeps the main and bk rows matching; an
                // exception before this point rolls back both.
                tran.Commit();
                conn.Close();
                }

                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception error)
            {
                // Logged with the old key pair, then rethrown to ZDGD_ModCashAccountRight.
                logger.PublishMsg(LogLevel.ERROR, "修改" + _bizType + "业务类型(资金账户ID:" + _accountID + ",用户名:" + _userNameBelongs + ")的勾单权限信息失败,原因:"
                                                    + error.Message + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                throw error;
            }

            return true;
        }

        /// <summary>
        /// 接收终端修改自动勾单资金账户权限信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_accountID"></param>
        /// <param name="_userNameBelongs"></param>
        /// <param name="_NewRightInfo"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_ModCashAccountRight(string _bizType, string _accountID, string _userNameBelongs, EtyZDGDCashAccountRight _NewRightInfo)
        {
            string callerLoginName = getISTClientCallerLoginName();
            string callerIPAddress = CallContext.GetData("ClientIPAddress").ToString();

            try
            {
                // Follows the same check, lock and table-check sequence as
                // ZDGD_AddCashAccountRight.
                if (IsBizTypeTextComplied(_bizType) == false)
                {
                    logger.PublishMsg(LogLevel.ERROR, "终端用户" + callerLoginName + "("
                                                                + callerIPAddress
                                                                + ")为" + _bizType + "业务的资金账户" + _accountID + "(用户名:" + _userNameBelongs
                                                                + ")更新勾单权限信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");

                    return RSERV_ERR_TYPE.ERR_ReservedParmInfoOfBizType_Invalid;
                }

                lock (BizName2ZDGDDataStorInfoDic)
                {
                    if (ReplenishTablesOfZDGDDatabase(_bizType) == false)
                    {
                        logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                                    + CallContext.GetData("ClientIPAddress").ToString()
                                                                    + ")为" + _bizType + "业务的资金账户" + _accountID + "(用户名:" + _userNameBelongs
                                                                    + ")更新勾单权限信息时，检查自动勾搭数据库完整性失败。");

                        return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
                    }

                    // Unlike ZDGD_AddCashAccountRight, no success message is logged after this
                    // call; only the return value reports the outcome.
                    ModZDGDCashAccountRight(_bizType, _accountID, _userNameBelongs, _NewRightInfo);
                }
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                        + callerIPAddress
                                                        + ")为业务的资金账户" + _accountID + "(用户名:" + _userNameBelongs
                                                        + ")更新勾单权限信息时失败,原因:" + error.Message
                                                        + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                // Any exception from the update becomes ERR_IST_CheckZDGDInfoDatabase_Failed.
                return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
            }

            return RSERV_ERR_TYPE.ERR_Non_Error;
        }

        /// <summary>
        /// 删除自动勾单的资金账户权限配置信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_accountID"></param>
        /// <param name="_userNameBelongs"></param>
        /// <returns></returns>
        private bool DeleteZDGDCashAccountRight(string _bizType, string _accountID, string _userNameBelongs)
        {
            // Removes every row in the main and bk tables whose AccountID and UserName both match.
            // A pair that matches nothing still commits, returns true and refreshes the update
            // time.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = tran;

                // Only the two key values are bound, because the DELETE needs no other columns;
                // the rights parameter helper is not used here.
                command.Parameters.AddWithValue("@AccountID", Convert.ToString((object)_accountID));
                command.Parameters.AddWithValue("@UserName", Convert.ToString((object)_userNameBelongs));

                command.CommandText = @"DELETE FROM " + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName
                                        + " WHERE (AccountID=@AccountID AND UserName=@UserName)";
                command.ExecuteNonQuery();

                //同时删除备份数据表数据
                command.CommandText = @"DELETE FROM bk." + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName
                                        + " WHERE (AccountID=@AccountID AND UserName=@UserName)";
                command.ExecuteNonQuery();

                // Both deletes become permanent together here; an exception in either one rolls
                // back both.
                tran.Commit();
                conn.Close();
                }

                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, "删除" + _bizType + "业务类型(资金账户ID:" + _accountID + ",用户名:" + _userNameBelongs + ")的勾单权限配置信息失败,原因:"
                                                    + error.Message + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                throw error;
            }

            return true;
        }

        /// <summary>
        /// 接收终端删除自动勾单的资金账户权限配置信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_accountID"></param>
        /// <param name="_userNameBelongs"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_DeleteCashAccountRight(string _bizType, string _accountID, string _userNameBelongs)
        {
            string callerLoginName = getISTClientCallerLoginName();
            string callerIPAddress = CallContext.GetData("ClientIPAddress").ToString();

            try
            {
                if (IsBizTypeTextComplied(_bizType) == false)
                {
                    logger.PublishMsg(LogLevel.ERROR, "终端用户" + callerLoginName + "("
                                                                + callerIPAddress
                                                                + ")删除" + _bizType + "业务的资金账户ID为" + _accountID + "(用户名:" + _userNameBelongs
                                                                + ")勾单权限配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");

                    return RSERV_ERR_TYPE.ERR_ReservedParmInfoOfBizType_Invalid;
                }

                lock (BizName2ZDGDDataStorInfoDic)
                {
                    if (ReplenishTablesOfZDGDDatabase(_bizType) == false)
                    {
                        logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                                    + CallContext.GetData("ClientIPAddress").ToString()
                                                                    + ")删除" + _bizType + "业务的资金账户ID为" + _accountID + "(用户名:" + _userNameBelongs
                                                                    + ")勾单权限配置信息时，检查自动勾搭数据库完整性失败。");

                        return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
                    }

                    // As with the update path, deleting a pair that does not exist is reported as
                    // ERR_Non_Error.
                    DeleteZDGDCashAccountRight(_bizType, _accountID, _userNameBelongs);
                }
            }
            catch (Exception error)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "终端用户" + callerLoginName + "("
                                                        + callerIPAddress
                                                        + ")删除" + _bizType + "业务的资金账户ID为" + _accountID + "(用户名:" + _userNameBelongs
                                                        + ")勾单权限配置信息时失败,原因:" + error.Message
                                                        + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                return RSERV_ERR_TYPE.ERR_IST_CheckZDGDInfoDatabase_Failed;
            }

            return RSERV_ERR_TYPE.ERR_Non_Error;
        }

        /// <summary>
        /// 获得自动勾单的资金账户权限信息
        /// </summary>
        /// <param name="_bizType"></param>
        /// <param name="_accountID"></param>
        /// <param name="_userNameBelongs"></param>
        /// <param name="_rightInfoToReturn"></param>
        /// <returns></returns>
        private static bool GetZDGDCashAccountRight(string _bizType, string _accountID, string _userNameBelongs,
                                                        out EtyZDGDCashAccountRight _rightInfoToReturn)
        {
            // Returns true only when a matching row is found in the main table; the bk copy is not
            // read.
            Boolean _bRightExist = false;

            try
            {
                // The out value starts as an empty entity. A known business with no matching row
                // returns false with this empty object, while an unknown business returns false
                // with null.
                _rightInfoToReturn = new EtyZDGDCashAccountRight();

                lock (BizName2ZDGDDataStorInfoDic)
                {
                    // Unlike the write helpers, this one checks the key and takes the lock itself,
                    // so it does not rely on a caller having validated the business type.
                    if (BizName2ZDGDDataStorInfoDic.ContainsKey(_bizType) == false)
                    {
                        ////此时传入的业务类型有误
                        _rightInfoToReturn = null;
                        return _bRightExist;
                    }

                    SQLiteCommand command = new SQLiteCommand();
                    SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                    command.Connection = conn;
                    command.Parameters.AddWithValue("@AccountID", Convert.ToString((object)_accountID));
                    command.Parameters.AddWithValue("@UserName", Convert.ToString((object)_userNameBelongs));
                    command.CommandText = @"SELECT * FROM " + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName
                                            + " WHERE (AccountID=@AccountID AND UserName=@UserName)";
                    SQLiteDataReader reader = command.ExecuteReader();
                    // Only the first row is used because of the break. AccountId and UserName are
                    // copied from the arguments, not from the reader, since the WHERE clause
                    // matched on them.
                    while (reader.Read())
                    {
                        _rightInfoToReturn.AccountId = _accountID;
                        _rightInfoToReturn.GroupId = Convert.ToString(reader["GroupID"]);
                        _rightInfoToReturn.UserName = _userNameBelongs;
                        _rightInfoToReturn.JSXW = Convert.ToString(reader["JSXW"]);
                        _rightInfoToReturn.JSZH = Convert.ToString(reader["JSZH"]);
                        _rightInfoToReturn.JSZHMC = Convert.ToString(reader["JSZHMC"]);
                        _rightInfoToReturn.ZHLX = Convert.ToString(reader["ZHLX"]);
                        _rightInfoToReturn.BZ = Convert.ToString(reader["BZ"]);

                        _bRightExist = true;
                        break;
                    }

                    reader.Close();
                    conn.Close();

                    reader.Dispose();
                    conn.Dispose();
                    command.Dispose();
                }
            }
            catch (Exception error)
            {
                // On failure the out value is set to null and the exception is rethrown after
                // logging, so callers get the exception instead of a false result.
                _bRightExist = false;
                _rightInfoToReturn = null;

                logger.PublishMsg(LogLevel.ERROR, "获取" + _bizType + "业务类型的(资金账户ID:" + _accountID + ",用户名:" + _userNameBelongs
                                                    + ")勾单权限配置信息失败,原因:" + error.Message
                                                    + ",类型:" + error.GetType().ToString() + ",位置:" + error.StackTrace);

                throw error;
            }

            return _bRightExist;
        }
        #endregion
    }
}

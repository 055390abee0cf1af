/*
 * Gives remote callers ZDGD operations on two SQLite files: per-account quota rows (Total, Remain,
 * EndFlag and two timestamps) in the configuration file, and processing records in the
 * process-info file. Every public ZDGD_ method follows the same path. It notes the caller's login
 * name and client IP, checks the business type text, then, while holding a lock on
 * BizName2ZDGDDataStorInfoDic, runs ReplenishTablesOfZDGDDatabase and calls a private helper for
 * the SQL only if that succeeds. Writing helpers change the main table and the same-named table in
 * the bk schema inside one transaction, then stamp GlobalBuffer's ZDGDCfgDataUpdateTime. Helpers
 * log and rethrow; the public methods turn those exceptions into RSERV_ERR_TYPE codes.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Entity;
using System.Security.Cryptography;
using System.Data.SQLite;
using MISAREN.DCOM.Common;
using System.Data.OleDb;
using MISAREN.DCOM.ISTUserManagement;
using System.Runtime.Remoting.Messaging;

namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg:MarshalByRefObject, MISAREN.DCOM.Remoting.IISTCfg

       
    {
        #region 自动勾单数据库的修改、查询、删除、完整性检查功能实现
        
        /// <summary>
        /// 修改资金账户为_account的业务类型为_bizType的勾单配置信息(包括当天是否结束的标志，当前剩余额度和总额度)到本地自动勾单数据库
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_account">资金账户</param>
        /// <param name="_newZDGDConfigInfo">需要保存到本地自动勾单数据库的勾单配置信息</param>
        /// <returns>成功返回true，否则抛出异常</returns>
        private bool ModZDGDConfigInfo(string _bizType, string _account, EtyZDGDConfigInfoItem _newZDGDConfigInfo)
        {
            // Any failure, including an unknown _bizType key in BizName2ZDGDDataStorInfoDic or an
            // update that fails in either schema, is logged here with the account and rethrown, so
            // the method never returns false.
            try
            {
                // The using blocks dispose in reverse order: transaction, then connection, then
                // command. If an exception leaves the block before Commit, disposing the
                // uncommitted SQLiteTransaction rolls back both updates together.
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                // Both statements share this connection and transaction, so the main table and its
                // bk copy either both take the new quota or both keep the old one.
                command.Connection = conn;
                command.Transaction = trans;

                // Total, Remain and Account are bound as parameters once and reused by both UPDATE
                // statements. Only CommandText changes between the two executions.
                command.Parameters.AddWithValue("@Total", _newZDGDConfigInfo.Total);
                command.Parameters.AddWithValue("@Remain", _newZDGDConfigInfo.Remain);
                command.Parameters.AddWithValue("@Account", _account);

                // Any matching row gets the new Total and Remain, and EndFlag is written as the
                // text of false.ToString(), "False", whatever the item's EndFlag holds. ConfigTime
                // and ResetRemainTime come from separate DateTime.Now calls in the zero-padded
                // yyyy-MM-dd HH:mm:ss form, so they can differ by a second if the clock ticks
                // between them. If no row has this Account, nothing changes and no error is
                // raised.
                command.CommandText = "UPDATE " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName
                                   + " SET Total=@Total"
                                   + ",Remain=@Remain"
                                   + ",EndFlag='" + false.ToString()
                                   + "',ConfigTime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                                   + "',ResetRemainTime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                                   + "' WHERE Account=@Account";
                command.ExecuteNonQuery();
                // Same update against the table of the same name in the bk schema. SQLite only
                // resolves that prefix when a database is attached as bk on this connection. Its
                // timestamps are taken again and can differ slightly from the main table's.
                command.CommandText = "UPDATE bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName
                                   + " SET Total=@Total"
                                   + ",Remain=@Remain"
                                   + ",EndFlag='" + false.ToString()
                                   + "',ConfigTime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                                   + "',ResetRemainTime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                                   + "' WHERE Account=@Account";
                command.ExecuteNonQuery();
                // Commit makes both updates visible together; the Close that follows releases the
                // file before the using blocks dispose.
                trans.Commit();
                conn.Close();
                }

                // Stamped only after a successful commit, so a failed modification leaves
                // ZDGDCfgDataUpdateTime unchanged.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.Error
                    , "修改" + _bizType + "业务类型(资金账户:" + _account + ")的自动勾单额度配置信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }

            // Reached only after the commit and the timestamp update, which is why the method
            // returns true or throws and never returns false.
            return true;
        }
        /// <summary>
        /// 修改本地自动勾单数据库里的勾单配置参数(包括当天是否结束的标志，当前剩余额度和总额度)
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_account">资金账户</param>
        /// <param name="_newZDGDConfigInfo">需要保存到本地自动勾单数据库的勾单配置信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_ModConfigInfoItem(string _bizType, string _account, EtyZDGDConfigInfoItem _newZDGDConfigInfo)
        {
            // The caller's login name and the ClientIPAddress value from the remoting CallContext
            // are read before the try block and used only in log messages.
            string loginName = getISTClientCallerLoginName();
            string ip = CallContext.GetData("ClientIPAddress").ToString();
            try
            {
                // An invalid business type is rejected before the lock is taken and before any
                // file is touched, and is reported with its own code, RSERV_ERR_INV_BIZ_TYPE.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.Error
                                     , "终端用户" + loginName + "(" + ip + ")为" + _bizType + "业务的资金账户" + _account + "更新自动勾单额度时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_INV_BIZ_TYPE;
                }

                // The dictionary object is the monitor shared by every ZDGD_ method here. Table
                // checks and reads or writes for all business types therefore run one at a time
                // across all remote callers.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    // The table check must pass before ModZDGDConfigInfo runs. A false result is
                    // logged and returned as RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED without
                    // attempting the update.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")为" + _bizType + "业务的资金账户" + _account + "更新自动勾单额度时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
                    }

                    // The bool result is not examined: ModZDGDConfigInfo either returns true or
                    // throws into the catch below.
                    ModZDGDConfigInfo(_bizType, _account, _newZDGDConfigInfo);

                    // Logs the Remain, Total and EndFlag values of the item as passed in by the
                    // caller.
                    logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")为" + _bizType + "业务的资金账户" + _account + "更新自动勾单额度时成功,可用额度:" + _newZDGDConfigInfo.Remain + ",总额度:" + _newZDGDConfigInfo.Total + ",当天结束标志(EndFlag):" + _newZDGDConfigInfo.EndFlag);
                }

            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + ip + ")为" + _bizType + "业务的资金账户" + _account + "更新自动勾单额度时失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // Exceptions from the update are reported with the same code as a failed table
                // check, so callers cannot tell the two cases apart from the return value alone.
                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
            }

            return RSERV_ERR_TYPE.RSERV_ERR_SUCCEED;
        }
        /// <summary>
        /// 删除本地自动勾单数据库里的_account指定的勾单配置参数
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_account">资金账户</param>
        /// <returns>成功返回true，失败抛出异常。</returns>
        private bool DeleteZDGDConfigInfo(string _bizType, string _account)
        {
            // Failures are logged with the account and rethrown, so the method returns true or
            // throws.
            try
            {
                // Both DELETE statements run in one transaction. If the second fails, disposal
                // without Commit rolls back the first, keeping the main and bk tables consistent.
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = trans;

                // Account is bound once and reused by both DELETE statements.
                command.Parameters.AddWithValue("@Account", _account);

                // Removes all rows whose Account matches, which may be zero, one or several rows.
                // Deleting a missing account is not an error.
                command.CommandText = "DELETE FROM " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName + " WHERE Account=@Account";
                command.ExecuteNonQuery();
                // The same delete against the bk schema's table of the same name.
                command.CommandText = "DELETE FROM bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName + " WHERE Account=@Account";
                command.ExecuteNonQuery();
                trans.Commit();

                conn.Close();
                }

                // The update time is stamped only after the commit succeeds.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.Error
                    , "删除" + _bizType + "业务类型(资金账户:" + _account + ")的自动勾单额度配置信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }


            return true;
        }
        /// <summary>
        /// 删除本地自动勾单参数数据库里的_account指定的勾单参数记录
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_account">资金账户</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_DeleteConfigInfoItem(string _bizType, string _account)
        {
            // Login name and IP are captured once and used only in log messages.
            string loginName = getISTClientCallerLoginName();
            string ip = CallContext.GetData("ClientIPAddress").ToString();
            try
            {
                // The business type is validated outside the lock and answered with
                // RSERV_ERR_INV_BIZ_TYPE.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.Error
                                     , "终端用户" + loginName + "(" + ip + ")删除" + _bizType + "业务的资金账户" + _account + "自动勾单额度配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_INV_BIZ_TYPE;
                }

                // The lock on the shared dictionary serializes this delete with every other ZDGD_
                // operation.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    // A failed table check stops the delete and returns
                    // RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")删除" + _bizType + "业务的资金账户" + _account + "自动勾单额度配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
                    }

                    // Because DeleteZDGDConfigInfo throws instead of returning false, its result
                    // is not checked. Errors reach the catch below.
                    DeleteZDGDConfigInfo(_bizType, _account);
                }
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + ip + ")删除" + _bizType + "业务的资金账户" + _account + "自动勾单额度配置信息时失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // Delete errors share the table-check failure code.
                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
            }

            // Success is returned even when no row matched the account.
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCEED;
        }
        /// <summary>
        /// 查询本地自动勾单额度配置数据库里的_account指定的勾单参数记录
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_account">资金账户</param>
        /// <param name="_zdgdConfigInfo">资金账户等于_account的记录</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_QueryConfigInfoItem(string _bizType, string _account, out EtyZDGDConfigInfoItem _zdgdConfigInfo)
        {
            // Login name and IP are captured once for the log messages below.
            string loginName = getISTClientCallerLoginName();
            string ip = CallContext.GetData("ClientIPAddress").ToString();
            try
            {
                // On every early return and in the catch, the out value is set to null before
                // returning, as C# requires of an out parameter.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    _zdgdConfigInfo = null;
                    logger.PublishMsg(MISAREN.Log.LogLevel.Error
                                     , "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的资金账户" + _account + "自动勾单额度配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_INV_BIZ_TYPE;
                }

                // Reads take the same lock as writes, so a query never overlaps a modification or
                // delete made through these methods.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        _zdgdConfigInfo = null;
                        logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")获取" + _bizType + "业务的资金账户" + _account + "自动勾单额度配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
                    }

                    //查找资金账户等于参数中传进来的资金账户的自动勾搭参数记录
                    if (!GetZDGDConfigInfo(_bizType, _account, out _zdgdConfigInfo))
                    {
                        // A false result from GetZDGDConfigInfo is reported as
                        // RSERV_ERR_ZDGD_CONFITEM_NOT_EXIST. _zdgdConfigInfo then holds whatever
                        // GetZDGDConfigInfo assigned to it.
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CONFITEM_NOT_EXIST;
                    }
                }
            }
            catch (System.Exception ex)
            {
                _zdgdConfigInfo = null;
                logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的资金账户" + _account + "自动勾单额度配置信息时失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // Read errors share the table-check failure code, with the out value set to null.
                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
            }

            return RSERV_ERR_TYPE.RSERV_ERR_SUCCEED;
        }
        /// <summary>
        /// 获取业务类型对应的自动勾搭配置信息列表
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_zdgdCfgInfoList">返回的自动勾搭配置信息列表</param>
        /// <returns></returns>
        private static bool GetZDGDConfigInfoList(string _bizType, out List<EtyZDGDConfigInfoItem> _zdgdCfgInfoList)
        {
            // C# picks this overload by the out argument's type: List<EtyZDGDConfigInfoDetail>
            // selects the detail version below. The list created here is replaced by the one that
            // call produces.
            List<EtyZDGDConfigInfoDetail> zdgdCfgInfoDetailList = new List<EtyZDGDConfigInfoDetail>();
            // The detail overload returns true or throws, so an exception propagates from here to
            // the caller.
            if (GetZDGDConfigInfoList(_bizType, out zdgdCfgInfoDetailList))
            {
                _zdgdCfgInfoList = new List<EtyZDGDConfigInfoItem>();
                foreach (EtyZDGDConfigInfoDetail detail in zdgdCfgInfoDetailList)
                {
                    // Keeps only each detail's ZDGDConfigInfoItem, dropping ResetRemainTime. The
                    // result keeps the reader's row order, and an empty table gives an empty list,
                    // not null.
                    _zdgdCfgInfoList.Add(detail.ZDGDConfigInfoItem);
                }
                return true;
            }
            
            // Sets the out value to null and returns false when the detail overload reports false.
            _zdgdCfgInfoList = null;
            return false;
        }
        /// <summary>
        /// 获取指定类型的自动勾搭参数列表
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_zdgdCfgInfoDetailList">返回的自动勾搭参数配置信息列表</param>
        /// <returns>无论查询的记录有多少，都返回true</returns>
        private static bool GetZDGDConfigInfoList(string _bizType, out List<EtyZDGDConfigInfoDetail> _zdgdCfgInfoDetailList)
        {
            
            // This reader does not use using blocks. The reader, connection and command are closed
            // and disposed only at the end of the successful path.
            try
            {
                SQLiteCommand command = new SQLiteCommand();
                SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                command.Connection = conn;

                // Selects every row of the configuration table mapped to _bizType, with no filter
                // or ordering. An unknown _bizType throws KeyNotFoundException from the
                // dictionary, which is logged and rethrown below.
                command.CommandText = "SELECT * FROM " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName ;

                SQLiteDataReader reader = command.ExecuteReader();

                // The list is created after the query starts, so an empty table yields an empty
                // list and a return value of true.
                _zdgdCfgInfoDetailList = new List<EtyZDGDConfigInfoDetail>();

                while (reader.Read())
                {
                    EtyZDGDConfigInfoDetail ks = new EtyZDGDConfigInfoDetail();
                    // This relies on the EtyZDGDConfigInfoDetail constructor to provide a
                    // ZDGDConfigInfoItem instance; otherwise this assignment would throw.
                    ks.ZDGDConfigInfoItem.Account = Convert.ToString(reader["Account"]);
                    // BizType is not read from a column; it is filled from the argument.
                    ks.ZDGDConfigInfoItem.BizType = _bizType;
                    // The column holds the text written by ModZDGDConfigInfo. Convert.ToBoolean
                    // turns "False" into false and "True" into true; any other text throws
                    // FormatException.
                    ks.ZDGDConfigInfoItem.EndFlag = Convert.ToBoolean(reader["EndFlag"]);
                    // Remain and Total are carried as strings, exactly as stored, and are not
                    // parsed as numbers here.
                    ks.ZDGDConfigInfoItem.Remain = Convert.ToString(reader["Remain"]);
                    ks.ZDGDConfigInfoItem.Total  = Convert.ToString(reader["Total"]);
                    // Both timestamps are parsed with Convert.ToDateTime, using the current
                    // culture, from text stored in the yyyy-MM-dd HH:mm:ss form.
                    ks.ZDGDConfigInfoItem.ConfigTime =  Convert.ToDateTime(reader["ConfigTime"]);
                    ks.ResetRemainTime = Convert.ToDateTime(reader["ResetRemainTime"]);

                    _zdgdCfgInfoDetailList.Add(ks);
                }

                // The reader is closed before the connection, then each object is disposed.
                reader.Close();

                conn.Close();
                reader.Dispose();
                conn.Dispose();
                command.Dispose();
            }
            catch (System.Exception ex)
            {
                // The out list is set to null before rethrowing, because C# requires an out
                // parameter to be assigned on every path.
                _zdgdCfgInfoDetailList = null;
                logger.PublishMsg(MISAREN.Log.LogLevel.Error
                    , "获取" + _bizType + "业务类型所有自动勾单额度配置信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }			

            return true;
        }
        /// <summary>
        /// 查询本地自动勾单额度配置数据库里的指定业务类型的所有自动勾单参数记录列表
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_zdgdCfgInfoList">返回的自动勾单额度配置信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_QueryConfigInfoItemList(string _bizType, out List<EtyZDGDConfigInfoItem> _zdgdCfgInfoList)
        {
            string loginName = getISTClientCallerLoginName();
            string ip = CallContext.GetData("ClientIPAddress").ToString();
            try
            {
                if (!IsBizTypeTextComplied(_bizType))
                {
                    _zdgdCfgInfoList = null;
                    logger.PublishMsg(MISAREN.Log.LogLevel.Error
                                     , "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的所有资金账户的自动勾单额度配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_INV_BIZ_TYPE;
                }

                lock (BizName2ZDGDDataStorInfoDic)
                {
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        _zdgdCfgInfoList = null;
                        logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")获取" + _bizType + "业务的所有资金账户的自动勾单额度配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
                    }

                    // The list goes straight into the out parameter. If the query throws, the
                    // catch below sets it to null and returns the shared failure code.
                    GetZDGDConfigInfoList(_bizType, out _zdgdCfgInfoList);
                }
            }
            catch (System.Exception ex)
            {
                _zdgdCfgInfoList = null;
                logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的所有资金账户的自动勾单额度配置信息时失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // List errors share the table-check failure code.
                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
            }

            return RSERV_ERR_TYPE.RSERV_ERR_SUCCEED;
        }
        /// <summary>
        /// 清空自动勾单业务处理数据库的指定业务表(_tableName)里的所有勾单操作记录
        /// </summary>
        /// <param name="_tableName">需要清除的勾单记录所在的表名</param>
        /// <returns>成功返回true，失败抛出异常。</returns>
        private static bool EmptyZDGDProcInfoTableByTableName(string _tableName)
        {
            // The table name is passed in directly rather than looked up by business type.
            // Failures are logged with the name and rethrown.
            try
            {
                // This helper opens the process-info file (BizProcInfoFullFileName), not the
                // configuration file, and clears the named table there and in bk within one
                // transaction.
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizProcInfoFullFileName))
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = trans;


                // Without a WHERE clause, every row is removed. Zero rows deleted still counts as
                // success.
                command.CommandText = "DELETE FROM " + _tableName;
                command.ExecuteNonQuery();
                command.CommandText = "DELETE FROM bk." + _tableName;
                command.ExecuteNonQuery();

                trans.Commit();
               
                conn.Close();
                }

                // Clearing a process-info table also stamps ZDGDCfgDataUpdateTime, the same
                // timestamp the configuration writers stamp.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.Error
                    , "删除" + _tableName + "表的勾单日志信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }
            return true;
        }
        /// <summary>
        /// 清空自动勾单配置数据库的指定业务表(_tableName)里的所有记录
        /// </summary>
        /// <param name="_tableName">需要清除的配置信息所在的表名</param>
        /// <returns>成功返回true，失败抛出异常。</returns>
        private static bool EmptyZDGDConfigDBTableByTableName(string _tableName)
        {
            // Same pattern as the process-info version, but against the configuration file. Errors
            // are logged with the table name and rethrown.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = trans;


                // Deletes every row of the named table, then the bk table of the same name. Both
                // deletes commit or roll back together.
                command.CommandText = "DELETE FROM " + _tableName;
                command.ExecuteNonQuery();
                command.CommandText = "DELETE FROM bk." + _tableName;
                command.ExecuteNonQuery();

                trans.Commit();
               
                conn.Close();
                }

                // Stamped only after both deletes commit.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.Error
                    , "清除" + _tableName + "表的自动勾单额度配置信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }
            return true;
        }
        /// <summary>
        /// 清空自动勾单配置数据库里的指定业务类型的所有勾单配置参数记录
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <returns>成功返回true，失败抛出异常。</returns>
        private static bool EmptyZDGDConfigInfoTable(string _bizType)
        {
            // Failures are logged with the business type and rethrown.
            try
            {
                using (SQLiteCommand command = new SQLiteCommand())
                using (SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                command.Connection = conn;
                command.Transaction = trans;


                // The table name comes from the business type's entry in
                // BizName2ZDGDDataStorInfoDic. An unknown key throws before anything is deleted.
                command.CommandText = "DELETE FROM " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName;
                command.ExecuteNonQuery();
                // The bk copy is cleared in the same transaction.
                command.CommandText = "DELETE FROM bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName;
                command.ExecuteNonQuery();

                trans.Commit();
               
                conn.Close();
                }

                // Stamped after the commit, as in the other writers.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.Error
                    , "删除" + _bizType + "业务类型所有自动勾单额度配置信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// 清空自动勾单配置数据库里的指定业务类型的所有勾单配置参数记录
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_EmptyConfigTable(string _bizType)
        {
            // Login name and IP are captured once for the log messages below.
            string loginName = getISTClientCallerLoginName();
            string ip = CallContext.GetData("ClientIPAddress").ToString();
            try
            {
                // The business type is rejected before the lock with RSERV_ERR_INV_BIZ_TYPE.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(MISAREN.Log.LogLevel.Error
                                          , "终端用户" + loginName + "(" + ip + ")删除" + _bizType + "业务的所有资金账户的自动勾单额度配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_INV_BIZ_TYPE;
                }

                // The shared lock keeps the wipe from overlapping reads or single-account edits.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    // A failed table check stops the wipe before any row is deleted.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")删除" + _bizType + "业务的所有资金账户的自动勾单额度配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
                    }
                    // The result is not checked: EmptyZDGDConfigInfoTable returns true or throws
                    // into the catch below.
                    EmptyZDGDConfigInfoTable(_bizType);
                }
            }
            catch (System.Exception ex)
            {

                logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + ip + ")删除" + _bizType + "业务的所有资金账户的自动勾单额度配置信息时失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // Wipe errors share the table-check failure code.
                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
            }

            return RSERV_ERR_TYPE.RSERV_ERR_SUCCEED;
        }
        /// <summary>
        /// 查询业务类型是_bizType，记录ID等于_id的勾单处理信息
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_id">记录ID</param>
        /// <param name="_zdgdProcInfo">查询到的勾单信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_QueryProcInfo(string _bizType, string _id, out EtyZDGDProcInfo _zdgdProcInfo)
        {


            // Login name and IP are captured once for the log messages below.
            string loginName = getISTClientCallerLoginName();
            string ip = CallContext.GetData("ClientIPAddress").ToString();
            try
            {
                // An invalid business type sets the out value to null and returns
                // RSERV_ERR_INV_BIZ_TYPE.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    _zdgdProcInfo = null;
                    logger.PublishMsg(MISAREN.Log.LogLevel.Error
                                             , "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的记录ID为" + _id + "勾单信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_INV_BIZ_TYPE;
                }

                lock (BizName2ZDGDDataStorInfoDic)
                {
                   // Process records are read under the same lock and after the same table check
                   // as configuration rows.
                   if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        _zdgdProcInfo = null;
                        logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")获取" + _bizType + "业务的记录ID为" + _id + "勾单信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
                   }

                   //查找记录ID等于参数中传进来的ID号码自动勾搭日志记录详细记录
                   if (!GetZDGDProcInfo(_bizType, _id, out _zdgdProcInfo))
                   {
                        // A missing record is logged at Debug level, not Error. It returns
                        // RSERV_ERR_ZDGD_CONFITEM_NOT_EXIST, the same code used for a missing
                        // configuration row. _zdgdProcInfo then holds whatever GetZDGDProcInfo
                        // assigned to it.
                        logger.PublishMsg(MISAREN.Log.LogLevel.Debug, "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的记录ID为" + _id + "自动勾单信息时,没有找到相关数据");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CONFITEM_NOT_EXIST;                         
                    }
                }



            }
            catch (System.Exception ex)
            {
                _zdgdProcInfo = null;
                logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的记录ID为" + _id + "勾单信息时失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // Lookup errors share the table-check failure code, with the out value set to
                // null.
                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
            }

            return RSERV_ERR_TYPE.RSERV_ERR_SUCCEED;
        }
        /// <summary>
        /// 读取业务类型为_bizType的勾单日志表里的所有记录
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_zdgdProcInfoList">查询到的勾单信息列表</param>
        /// <returns></returns>
        private static bool GetZDGDProcInfoList(string _bizType, out List<EtyZDGDProcInfo> _zdgdProcInfoList)
        {

            // As with the configuration list, cleanup happens only at the end of the successful
            // path. Exceptions are logged and rethrown.
            try
            {
                // Reads from the process-info file, using the table name in the _bizType entry's
                // BizProcInfoTableName.
                SQLiteCommand command = new SQLiteCommand();
                SQLiteConnection conn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizProcInfoFullFileName);
                command.Connection = conn;

                // Selects all rows, unfiltered and in the order SQLite returns them. An unknown
                // _bizType throws KeyNotFoundException from the dictionary lookup.
                command.CommandText = "SELECT * FROM " + BizName2ZDGDDataStorInfoDic[_bizType].BizProcInfoTableName;

                SQLiteDataReader reader = command.ExecuteReader();

                // The list exists before the first Read, so an empty table returns an empty list
                // with true.
                _zdgdProcInfoList = new List<EtyZDGDProcInfo>();
                while (reader.Read())
                {
                    EtyZDGDProcInfo lo = new EtyZDGDProcInfo();
                    // BizType comes from the argument, not from a column.
                    lo.BizType = _bizType;
                    lo.ProcAct = Convert.ToString(reader["ProcAct"]);
                    lo.ProcAdd = Convert.ToString(reader["ProcAdd"]);
                    lo.ProcCash = Convert.ToString(reader["ProcCash"]);
                    // ProcTime is parsed with Convert.ToDateTime; a value it cannot parse throws,
                    // and the loop ends in the catch.
                    lo.ProcTime = Convert.ToDateTime(reader["ProcTime"]);
                    lo.ProcType = Convert.ToString(reader["ProcType"]);
                    lo.ProcUser = Convert.ToString(reader["ProcUser"]);
                    // RecordID is read as a string, matching the string _id accepted by
                    // ZDGD_QueryProcInfo.
                    lo.RecordID = Convert.ToString(reader["RecordID"]);

                    _zdgdProcInfoList.Add(lo);

                }

                // The reader is closed first, then the connection, then each object is disposed.
                reader.Close();

                conn.Close();
                reader.Dispose();
                conn.Dispose();
                command.Dispose();

            }
            catch (System.Exception ex)
            {
                // Unlike the configuration list reader, this catch leaves the out parameter
                // unassigned; it compiles only because the method always rethrows.
                logger.PublishMsg(MISAREN.Log.LogLevel.Error
                    , "获取" + _bizType + "业务所有的勾单记录详细信息时失败，原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }
            // Reached only after a full read, so the method returns true or throws.
            return true;
        }
        /// <summary>
        /// 获取业务类型为_bizType的勾单日志表里的所有日志记录
        /// </summary>
        /// <param name="_bizType">业务类型</param>
        /// <param name="_zdgdProcInfoList">查询到的勾单信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ZDGD_QueryProcInfoList(string _bizType, out List<EtyZDGDProcInfo> _zdgdProcInfoList)
        {


            // Login name and IP are captured once for the log messages below.
            string loginName = getISTClientCallerLoginName();
            string ip = CallContext.GetData("ClientIPAddress").ToString();
            try
            {
                // An invalid business type sets the out list to null and returns
                // RSERV_ERR_INV_BIZ_TYPE.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    _zdgdProcInfoList = null;
                    logger.PublishMsg(MISAREN.Log.LogLevel.Error
                                             , "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的所有记录的自动勾单信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_INV_BIZ_TYPE;
                }

                lock (BizName2ZDGDDataStorInfoDic)
                {
                    // The shared lock and table check come before the full-table read, as in every
                    // other ZDGD_ method.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        _zdgdProcInfoList = null;
                        logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")获取" + _bizType + "业务的所有记录的自动勾单信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
                    }

                    // The result goes straight into the out parameter; an empty table gives an
                    // empty list and success.
                    GetZDGDProcInfoList(_bizType, out _zdgdProcInfoList);
                }



            }
            catch (System.Exception ex)
            {
                _zdgdProcInfoList = null;
                logger.PublishMsg(Log.LogLevel.Error, true, "终端用户" + loginName + "(" + ip + ")获取" + _bizType + "业务的所有记录的自动勾单信息时失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // Read errors set the out list to null and share the table-check failure code.
                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED;
            }

            return RSERV_ERR_TYPE.RSERV_ERR_SUCCEED;
        }


        #endregion
    }
}

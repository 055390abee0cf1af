/*
 * Deletes and updates business records held in per-business SQLite files, and moves a single
 * record through the check and authorise states. Each SQLite write first makes sure the static
 * DBFlNmPrfx2DBConnectString cache has an entry for the record's file prefix, filling it under a
 * lock through InitSQLiteDBFile. It then applies the same statement to the main table and to its
 * copy under the bk schema in one transaction, and stamps GlobalBuffer's XmlUpdateTime for the
 * business name. Check, Uncheck, Auth and Unauth each read the stored record through GetInfoRecord
 * and test its State. Only then do they write the caller's record, with its new State, through
 * UpdateInfoRecord.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.Compatibility;
using MISAREN.DCOM.XMLStreamUI;
using MISAREN.DCOM.ISTConfig;
using System.Xml.Serialization;
using System.Text;
using System.Data.SQLite;
using System.Data.Common;
using RSERV_ERR = MISAREN.DCOM.Entity.RSERV_ERR_TYPE;
using MISAREN.Log;
namespace MISAREN.DCOM.ISTBIZ
{
    public partial class ISTManageBIZ : MarshalByRefObject, IBIZ
    {
        #region 附加业务--客户端委派--管理业务：校验、复核、撤销复核、授权、撤销授权

        #region 删除SQLiteDB中的记录
        /// <summary>
        /// 删除SQLiteDB中的记录
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_bizType">业务类型，如：FJY-PAY（支付单）、GGT-0004（参加者状态管理）</param>
        /// <param name="_id">业务记录的主键ID</param>
        /// <returns>0-成功；-1-失败</returns>
        private int DeleteInfoRecOfSQLiteDB(string _bizName, string _bizType, int _id)
        {
            // Every failure inside the try, including a failed open or a failed delete statement,
            // is caught below and turned into -1. No exception reaches the caller.
            try
            {
                //直接删除记录
                string dbConnStr = "";

                //业务名_业务类型=db文件前缀
                string dBFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizType);
                //获取表名
                string tblNm = ConvertBizName2DBTableName(_bizName, _bizType);
                //如果缓存已经创建了数据库表
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // The check and the insert share one lock, so two callers on the same prefix
                    // cannot both run InitSQLiteDBFile for it. A null result from InitSQLiteDBFile
                    // leaves the cache unchanged and makes the method return -1 before any
                    // connection is opened.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dBFileNamePrefix))
                    {
                        dbConnStr = InitSQLiteDBFile(dBFileNamePrefix);
                        if (null != dbConnStr)
                        {
                            DBFlNmPrfx2DBConnectString[dBFileNamePrefix] = dbConnStr;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        dbConnStr = DBFlNmPrfx2DBConnectString[dBFileNamePrefix];
                    }
                }
                // The connection is opened by prefix, not from dbConnStr. The cache step above
                // only makes sure the file has been initialised first.
                SQLiteConnection conn = OpenSQLiteConnection(dBFileNamePrefix);
                string strSql = "";

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = conn;
                // Both deletes run in one transaction, so the main row and its bk copy are
                // committed together. If the second statement throws, the catch is taken before
                // Commit is reached.
                SQLiteTransaction transaction = conn.BeginTransaction();
                sqlCommand.Transaction = transaction;
                // The id is an int, so the concatenated text is always a plain number. The outcome
                // of ExecuteNonQuery is not checked, so an id with no matching row still ends in a
                // return of 0.
                strSql = "delete from " + tblNm + " where id=" + _id;
                sqlCommand.CommandText = strSql;
                sqlCommand.ExecuteNonQuery();
                // The bk-qualified name refers to a second schema that must be reachable on the
                // connection OpenSQLiteConnection returns. If it is not, this statement throws and
                // the method returns -1.
                strSql = "delete from bk." + tblNm + " where id=" + _id;
                sqlCommand.CommandText = strSql;
                sqlCommand.ExecuteNonQuery();
                // The transaction, command and connection are disposed only on this success path.
                transaction.Commit();
                transaction.Dispose();
                sqlCommand.Dispose();
                conn.Dispose();
                // The timestamp is keyed by business name, not by type, and is set only after a
                // successful commit. Any reader of XmlUpdateTime sees the change for every type of
                // that business.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;
                //记录日志

                string callerName = GetISTClientCallerLoginName();
                // The caller's login name is read here for the log line. This is the only
                // difference from the static single-id DeleteBizRecOfPerSQLiteDB, which writes no
                // info log.
                logger.PublishMsg(LogLevel.INFO, "终端用户" + callerName + ":删除了1条" + _bizName + "业务记录(id:" + _id + ")");
                return 0;
            }
            catch (Exception ex)
            {
                // The error is logged with message, type and stack trace, and reported as -1 in
                // place of rethrowing.
                logger.PublishMsg(LogLevel.ERROR, true, "删除数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Removes one id from every business-type database of _bizName that this process has
        /// already put in the cache. A database file that was never opened here is not visited.
        /// </summary>
        private static int DeleteBizRecOfSQLiteDB(string _bizName, int _id)
        {
            try
            {
                // The dictionary is enumerated without taking its lock. The prefixes visited are
                // whatever keys are present when the loop runs.
                foreach (KeyValuePair<string, string> keyValue in DBFlNmPrfx2DBConnectString)
                {
                    // A null result means the key does not belong to _bizName, so that file is
                    // skipped.
                    string bizType = ExtractBizTypeFrDBFileNamePrefix(keyValue.Key, _bizName);
                    if (null != bizType)
                    {
                        // The -1 from a failed per-file delete is not examined. The loop goes on,
                        // and the method still returns 0 unless the enumeration itself throws.
                        DeleteBizRecOfPerSQLiteDB(_bizName, bizType, _id);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "删除数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 删除SQLiteDB中的记录
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_bizType">业务类型0，如：FJY：PAY（支付单）、GGT：0004（参加者状态管理）</param>
        /// <param name="_id">业务记录的主键ID</param>
        /// <returns>0-成功；-1-失败</returns>
        private static int DeleteBizRecOfPerSQLiteDB(string _bizName, string _bizType, int _id)
        {
            // Does the same work as DeleteInfoRecOfSQLiteDB without the caller lookup and the info
            // log. Because it is static, it can be called from static code such as
            // DeleteBizRecOfSQLiteDB.
            try
            {
                //直接删除记录
                string dbConnStr = "";

                //业务名_业务类型=db文件前缀
                string dBFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizType);
                //获取表名
                string tblNm = ConvertBizName2DBTableName(_bizName, _bizType);
                //如果缓存已经创建了数据库表
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // Fills the cache in the same way as DeleteInfoRecOfSQLiteDB. When
                    // InitSQLiteDBFile returns null, the method returns -1 and issues no delete.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dBFileNamePrefix))
                    {
                        dbConnStr = InitSQLiteDBFile(dBFileNamePrefix);
                        if (null != dbConnStr)
                        {
                            DBFlNmPrfx2DBConnectString[dBFileNamePrefix] = dbConnStr;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        dbConnStr = DBFlNmPrfx2DBConnectString[dBFileNamePrefix];
                    }
                }
                SQLiteConnection conn = OpenSQLiteConnection(dBFileNamePrefix);
                string strSql = "";

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = conn;
                SQLiteTransaction transaction = conn.BeginTransaction();
                sqlCommand.Transaction = transaction;
                strSql = "delete from " + tblNm + " where id=" + _id;
                sqlCommand.CommandText = strSql;
                sqlCommand.ExecuteNonQuery();
                strSql = "delete from bk." + tblNm + " where id=" + _id;
                sqlCommand.CommandText = strSql;
                sqlCommand.ExecuteNonQuery();
                transaction.Commit();
                transaction.Dispose();
                sqlCommand.Dispose();
                conn.Dispose();
                // As with the other deletes, the business-level timestamp moves even when no row
                // matched the id.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;
                return 0;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "删除数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Batch form of the per-file delete. Every id in _idList is removed from both the main
        /// table and the bk table inside one transaction on one connection.
        /// </summary>
        private static int DeleteBizRecOfPerSQLiteDB(string _bizName, string _bizType, List<int> _idList)
        {
            try
            {
                //直接删除记录
                string dbConnStr = "";

                //业务名_业务类型=db文件前缀
                string dBFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizType);
                //获取表名
                string tblNm = ConvertBizName2DBTableName(_bizName, _bizType);

                //如果缓存已经创建了数据库表
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dBFileNamePrefix))
                    {
                        dbConnStr = InitSQLiteDBFile(dBFileNamePrefix);
                        if (null != dbConnStr)
                        {
                            DBFlNmPrfx2DBConnectString[dBFileNamePrefix] = dbConnStr;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        dbConnStr = DBFlNmPrfx2DBConnectString[dBFileNamePrefix];
                    }
                }
                SQLiteConnection conn = OpenSQLiteConnection(dBFileNamePrefix);
                string strSql = "";

                SQLiteCommand sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = conn;
                SQLiteTransaction transaction = conn.BeginTransaction();
                sqlCommand.Transaction = transaction;
                // Each id issues two statements in turn. With ids 5 and 9, that gives four
                // deletes: main 5, bk 5, main 9, bk 9. Duplicate ids just repeat deletes that
                // match nothing.
                foreach (int _id in _idList)
                {
                    strSql = "delete from " + tblNm + " where id=" + _id;
                    sqlCommand.CommandText = strSql;
                    sqlCommand.ExecuteNonQuery();
                    strSql = "delete from bk." + tblNm + " where id=" + _id;
                    sqlCommand.CommandText = strSql;
                    sqlCommand.ExecuteNonQuery();
                }
                // Commit is reached only after every statement for every id has run without
                // throwing. An empty list commits an empty transaction and still returns 0.
                transaction.Commit();
                transaction.Dispose();
                sqlCommand.Dispose();
                conn.Dispose();
                // The timestamp is set once for the whole batch, not once per id.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;
                return 0;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "删除数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return -1;
            }
        }

        #endregion

        /// <summary>
        /// 委派方的复核请求
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_fileIdentifier">文件标识，如业务数据信息文件标识：FJY：PAY（支付单）、GGT：0004（参加者状态管理）</param>
        /// <param name="_infoRec">业务记录</param>
        /// <returns></returns>
        public RSERV_ERR Check(string _bizName, string _fileIdentifier, EtyInfoRecord _infoRec, int _userID)
        {
            // The login name is read before the try, so the catch block can also use it in its log
            // line.
            string callerName = GetISTClientCallerLoginName();
            try
            {
                EtyInfoRecord dbInfoRec = new EtyInfoRecord();
                // The EtyInfoRecord created above is replaced by the out parameter. Afterwards
                // dbInfoRec is whatever GetInfoRecord produced for _infoRec.ID, which may be null.
                RSERV_ERR err = GetInfoRecord(_bizName, _fileIdentifier, _infoRec.ID, out dbInfoRec);
                // Only ERR_SYS is treated as a read failure here. Any other code from
                // GetInfoRecord falls through to the null check and the state check.
                if (RSERV_ERR.ERR_SYS == err)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:获取记录失败");
                    return RSERV_ERR.ERR_SYS;
                }
                // A null stored record, as opposed to a read error, is reported as ERR_NOEXIST.
                if (null == dbInfoRec)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:记录不存在");
                    return RSERV_ERR.ERR_NOEXIST;
                }
                // Checking is allowed only from Verifiable. A record in any other state, Verified
                // or Authed included, is refused with ERR_REC_STATE and left unchanged.
                if ((short)RecordState.Verifiable != dbInfoRec.State)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:该记录的当前状态为" + ((RecordState)dbInfoRec.State) + "，不符合复核条件。");
                    return RSERV_ERR.ERR_REC_STATE;
                }
                // The caller's CheckField must equal the stored one, compared with ==. This is
                // what ties the approval to the exact data the checker was shown; any mismatch
                // returns ERR_NOT_MATCH without writing.
                if (_infoRec.CheckField == dbInfoRec.CheckField)
                {
                    // The caller's record, not the stored copy, is changed and written. Every
                    // other field the caller sent is stored together with the new Verified state.
                    _infoRec.State = (short)RecordState.Verified;
                    // Only ERR_SYS from UpdateInfoRecord counts as failure. That wrapper maps
                    // every non-zero SQLite result to ERR_SYS.
                    if (RSERV_ERR.ERR_SYS == UpdateInfoRecord(_bizName, _fileIdentifier, _infoRec))
                    {
                        //数据版本一致，但由于执行SQL更新数据库失败
                        logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:复核后更新记录失败");
                        return RSERV_ERR.ERR_SYS;
                    }
                    logger.PublishMsg(LogLevel.INFO, callerName + "用户(ID:" + _userID + ")复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")成功");
                    return RSERV_ERR.ERR_OK;
                }
                else
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:记录数据不匹配");
                    return RSERV_ERR.ERR_NOT_MATCH;
                }
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:" + ex.Message + "，类型:" + ex.GetType() + "，位置:" + ex.StackTrace);
                // The exception is logged with the caller, user id and record id, then rethrown to
                // the remote caller. Only the expected outcomes above come back as RSERV_ERR
                // codes.
                throw ex;
            }
        }

        /// <summary>
        /// 委派方的撤销复核请求
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_bizTp">文件标识，如业务数据信息文件标识：FJY：PAY（支付单）、GGT：0004（参加者状态管理）</param>
        /// <param name="_infoRec">业务记录</param>
        /// <returns></returns>
        public RSERV_ERR Uncheck(string _bizName, string _bizTp, EtyInfoRecord _infoRec, int _userID)
        {
            // Undoes Check: a stored record in Verified goes back to Verifiable. No CheckField
            // comparison is made.
            string callerName = GetISTClientCallerLoginName();
            try
            {
                EtyInfoRecord outInfoRec = new EtyInfoRecord();
                RSERV_ERR err = GetInfoRecord(_bizName, _bizTp, _infoRec.ID, out outInfoRec);
                if (RSERV_ERR.ERR_SYS == err)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:获取记录失败");
                    return RSERV_ERR.ERR_SYS;
                }
                if (null == outInfoRec)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:记录不存在");
                    return RSERV_ERR.ERR_NOEXIST;
                }
                // Any state other than Verified, Authed included, is refused with
                // ERR_CANCALE_CHK_STATE. A record that has been authorised therefore has to go
                // through Unauth first.
                if ((short)RecordState.Verified != outInfoRec.State)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:该记录的当前状态为" + ((RecordState)outInfoRec.State) + "，不符合撤销复核条件。");
                    return RSERV_ERR.ERR_CANCALE_CHK_STATE;
                }
                // As in Check, the caller's record is what gets written, so its other fields
                // replace the stored ones.
                _infoRec.State = (short)RecordState.Verifiable;
                if (RSERV_ERR.ERR_SYS == UpdateInfoRecord(_bizName, _bizTp, _infoRec))
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:复核后更新记录失败");
                    return RSERV_ERR.ERR_SYS;
                }
                logger.PublishMsg(LogLevel.INFO, callerName + "用户(ID:" + _userID + ")撤销复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")成功");
                return RSERV_ERR.ERR_OK;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销复核" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:" + ex.Message + "，类型:" + ex.GetType() + "，位置:" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// 委派方的授权请求
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_bizTp">文件标识，如业务数据信息文件标识：FJY：PAY（支付单）、GGT：0004（参加者状态管理）</param>
        /// <param name="_infoRec">业务记录</param>
        /// <returns></returns>
        public RSERV_ERR Auth(string _bizName, string _bizTp, EtyInfoRecord _infoRec, int _userID)
        {
            // Authorisation needs the stored record plus the configured workflow. Which states
            // Auth accepts depends on whether a check step is configured.
            string callerName = GetISTClientCallerLoginName();
            try
            {
                EtyInfoRecord outInfoRec = new EtyInfoRecord();
                RSERV_ERR err = GetInfoRecord(_bizName, _bizTp, _infoRec.ID, out outInfoRec);
                if (RSERV_ERR.ERR_SYS == err)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:获取记录失败");
                    return RSERV_ERR.ERR_SYS;
                }
                if (null == outInfoRec)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:记录不存在");
                    return RSERV_ERR.ERR_NOEXIST;
                }
                // Which step set is read depends on the business. GGT_BizName reads APP_STEP, and
                // every other name reads COMMON_STEP.
                ISTCfg cfg = new ISTCfg();
                bool bNeedCfm, bNeedChk, bNeedAth;
                bool bNeedPyeCfm, bNeedPyeChk, bNeedPyeAth;
                ISTStepCfgType stepType = ISTStepCfgType.COMMON_STEP;
                if (GGT_BizName == _bizName)
                {
                    stepType = ISTStepCfgType.APP_STEP;
                }
                // GetStep fills six flags, but only bNeedChk is used below. A non-OK code from
                // GetStep is returned to the caller as it stands.
                err = cfg.GetStep(stepType,
                        out bNeedCfm, out bNeedChk, out bNeedAth,
                        out bNeedPyeCfm, out bNeedPyeChk, out bNeedPyeAth);
                if (RSERV_ERR.ERR_OK != err)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:获取流程配置信息出错，错误码:" + err);
                    return err;
                }
                // With a check step, only Verified may be authorised. Without one, the test below
                // refuses only states numerically above Verifiable, so Verifiable and any lower
                // enum value pass while Verified and Authed, if greater, do not.
                if (bNeedChk)
                {
                    //
                    //该业务有复核流程
                    //
                    if ((short)RecordState.Verified != outInfoRec.State)
                    {
                        logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:该记录的当前状态为" + ((RecordState)outInfoRec.State) + "(有复核流程)，不符合授权条件。");
                        return RSERV_ERR.ERR_AUTH_STATE;
                    }
                }
                else
                {
                    //
                    //该业务无复核流程
                    //
                    if ((short)RecordState.Verifiable < outInfoRec.State)
                    {
                        logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:该记录的当前状态为" + ((RecordState)outInfoRec.State) + "(无复核流程)，不符合授权条件。");
                        return RSERV_ERR.ERR_AUTH_STATE;
                    }
                }
                // The caller's record is written with state Authed. Unauth expects exactly this
                // state.
                _infoRec.State = (short)RecordState.Authed;
                if (RSERV_ERR.ERR_SYS == UpdateInfoRecord(_bizName, _bizTp, _infoRec))
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:授权后更新记录失败");
                    return RSERV_ERR.ERR_SYS;
                }
                logger.PublishMsg(LogLevel.INFO, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")成功");
                return RSERV_ERR.ERR_OK;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:" + ex.Message + "，类型:" + ex.GetType() + "，位置:" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// 委派方的撤销授权请求
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_bizTp">文件标识，如业务数据信息文件标识：FJY：PAY（支付单）、GGT：0004（参加者状态管理）</param>
        /// <param name="_infoRec">业务记录</param>
        /// <returns></returns>
        public RSERV_ERR Unauth(string _bizName, string _bizTp, EtyInfoRecord _infoRec, int _userID)
        {
            // Reverses Auth, returning an Authed record to the state that Auth would have accepted
            // under the current configuration.
            string callerName = GetISTClientCallerLoginName();
            try
            {
                EtyInfoRecord outInfoRec = new EtyInfoRecord();
                bool needDelete = false;
                // CLEAR_BizName is handled as FJY_BizName for the record lookup and the write. The
                // flag kept here only changes which step configuration is read.
                if (CLEAR_BizName == _bizName)
                {
                    needDelete = true;
                    _bizName = FJY_BizName;
                }

                RSERV_ERR err = GetInfoRecord(_bizName, _bizTp, _infoRec.ID, out outInfoRec);
                if (RSERV_ERR.ERR_SYS == err)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:获取记录失败");
                    return RSERV_ERR.ERR_SYS;
                }
                if (null == outInfoRec)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:记录不存在");
                    return RSERV_ERR.ERR_NOEXIST;
                }
                ISTCfg cfg = new ISTCfg();
                bool bNeedCfm, bNeedChk, bNeedAth;
                bool bNeedPyeCfm, bNeedPyeChk, bNeedPyeAth;
                ISTStepCfgType stepType = ISTStepCfgType.COMMON_STEP;
                // Step selection: FJY reads COMMON_STEP, or CLEAR_STEP when the request came in as
                // CLEAR. GGT reads APP_STEP. Any other name keeps COMMON_STEP.
                if (FJY_BizName == _bizName)
                {
                    stepType = ISTStepCfgType.COMMON_STEP;
                    if (needDelete)
                    {
                        stepType = ISTStepCfgType.CLEAR_STEP;
                    }
                }
                else if (GGT_BizName == _bizName)
                {
                    stepType = ISTStepCfgType.APP_STEP;
                }
                // The configuration is read before the state test. A configuration error is
                // reported even for a record that is not in Authed.
                err = cfg.GetStep(stepType,
                        out bNeedCfm, out bNeedChk, out bNeedAth,
                        out bNeedPyeCfm, out bNeedPyeChk, out bNeedPyeAth);
                if (RSERV_ERR.ERR_OK != err)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:获取流程配置信息出错，错误码:" + err);
                    return err;
                }
                // Only a stored record in Authed can be unauthorised; every other state returns
                // ERR_CANCALE_AUTH_STATE.
                if ((short)RecordState.Authed != outInfoRec.State)
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:该记录的当前状态为" + ((RecordState)outInfoRec.State) + "，不符合撤销授权条件。");
                    return RSERV_ERR.ERR_CANCALE_AUTH_STATE;
                }
                // The target state mirrors what Auth required. With a check step the record
                // returns to Verified and needs no new Check; without one it returns to
                // Verifiable.
                if (bNeedChk)
                {
                    _infoRec.State = (short)RecordState.Verified;
                }
                else
                {
                    _infoRec.State = (short)RecordState.Verifiable;
                }
                if (RSERV_ERR.ERR_SYS == UpdateInfoRecord(_bizName, _bizTp, _infoRec))
                {
                    logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:撤销授权后更新记录失败");
                    return RSERV_ERR.ERR_SYS;
                }
                logger.PublishMsg(LogLevel.INFO, callerName + "用户(ID:" + _userID + ")撤销授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")成功");
                return RSERV_ERR.ERR_OK;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, callerName + "用户(ID:" + _userID + ")撤销授权" + _bizName + "业务记录(ID:" + _infoRec.ID + ")失败，原因:" + ex.Message + "，类型:" + ex.GetType() + "，位置:" + ex.StackTrace);
                throw ex;
            }
        }

       #endregion 附加业务--客户端委派--管理业务：校验、复核、撤销复核、授权、撤销授权

        #region 附加业务--客户端直接提交--管理业务：修改、删除、更新

        /// <summary>
        /// 更新<业务记录信息>文件中的记录
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_fileIdentifier">文件标识，如业务数据信息文件标识：FJY：PAY（支付单）、GGT：0004（参加者状态管理）</param>
        /// <param name="_infoRecord">业务记录</param>
        /// <returns></returns>
        public RSERV_ERR UpdateInfoRecord(string _bizName, string _fileIdentifier, EtyInfoRecord _infoRecord)
        {
            // Turns the 0/-1 convention of UpdateInfoRecOfSQLiteDB into RSERV_ERR: 0 becomes
            // ERR_OK and anything else ERR_SYS. The state-transition methods rely on this and test
            // only for ERR_SYS.
            int ret = UpdateInfoRecOfSQLiteDB(_bizName, _fileIdentifier, _infoRecord);
            if (0 == ret)
            {
                return RSERV_ERR.ERR_OK;
            }
            return RSERV_ERR.ERR_SYS;
        }

        /// <summary>
        /// 更新业务流水文件中的记录
        /// </summary>
        /// <param name="_bizName">业务名：FJY-清算，GGT-管理</param>
        /// <param name="_bizRecord">业务记录</param>
        /// <returns></returns>
        public RSERV_ERR UpdateBizRecord(string _bizName, EtyBizRecord _bizRecord)
        {
            // A business name that matches neither FJY_BizName nor GGT_BizName writes nothing and
            // returns the initial ERR_SYS.
            RSERV_ERR ret = RSERV_ERR.ERR_SYS;
            if (FJY_BizName == _bizName)
            {
                if (UpdateFJYBizRecOfSQLiteDB(_bizName, _bizRecord) == 0)
                {
                    ret = RSERV_ERR.ERR_OK;
                }
                else
                {
                    ret = RSERV_ERR.ERR_SYS;
                }
            }
            else if (GGT_BizName == _bizName)
            {
                if (UpdateGGTBizRecOfSQLiteDB(_bizName, _bizRecord) == 0)
                {
                    ret = RSERV_ERR.ERR_OK;
                }
                else
                {
                    ret = RSERV_ERR.ERR_SYS;
                }
            }
            return ret;
        }

        /// <summary>
        /// Updates several GGT records in one transaction. The first record's BizTp chooses the
        /// database file and table for the whole list, so every record is expected to share that
        /// type. An empty list makes the first index access throw, which is caught and returned as
        /// -1.
        /// </summary>
        private int UpdateGGTBizRecListOfSQLiteDB(string _bizName, List<EtyBizRecord> _bizRecordList)
        {
            SQLiteConnection conn = null;
            SQLiteCommand sqlCommand = null;
            SQLiteTransaction transaction = null;
            try
            {
                //反序列化得到业务数据
                GGTInfo ggtInfo = HelpTool.DeserializeBinary<GGTInfo>(_bizRecordList[0].Data);//反序列化二进制为业务对象
                // The SQLite objects are declared before the try. That lets the catch hand
                // whatever was created so far, possibly null, to ReleaseSQLiteObjects.
                string dbConnStr = "";

                //业务名_业务类型=db文件前缀
                string dBFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, ggtInfo.BizTp);
                //获取表名
                string tblNm = ConvertBizName2DBTableName(_bizName, ggtInfo.BizTp);
                //如果缓存已经创建了数据库表
                lock (DBFlNmPrfx2DBConnectString)
                {
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dBFileNamePrefix))
                    {
                        dbConnStr = InitSQLiteDBFile(dBFileNamePrefix);
                        if (null != dbConnStr)
                        {
                            DBFlNmPrfx2DBConnectString[dBFileNamePrefix] = dbConnStr;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        dbConnStr = DBFlNmPrfx2DBConnectString[dBFileNamePrefix];
                    }
                }

                conn = OpenSQLiteConnection(dBFileNamePrefix);
                string strSql = "";

                sqlCommand = new SQLiteCommand();
                sqlCommand.Connection = conn;
                transaction = conn.BeginTransaction();
                sqlCommand.Transaction = transaction;
                // Each record is deserialized again, so the column values come from its own data.
                // Only the file and table come from the first record.
                foreach (EtyBizRecord _bizRecord in _bizRecordList)
                {
                    //反序列化得到业务数据
                    ggtInfo = HelpTool.DeserializeBinary<GGTInfo>(_bizRecord.Data);//反序列化二进制为业务对象
                    // The raw serialized bytes are stored as a binary parameter in OldData, next
                    // to the columns extracted from them.
                    SQLiteParameter commParm = new SQLiteParameter("@OldData", System.Data.DbType.Binary);
                    commParm.SourceColumn = "OldData";
                    commParm.Value = _bizRecord.Data;

                    strSql = "update " + tblNm
                        + " set ClientOrderID=@ClientOrderID"
                        + ",GroupID=@GroupID"
                        + ",BizTp=@BizTp"
                        + ",InstrTp=@InstrTp"
                        + ",State=@State"
                        + ",ResultCode=@ResultCode"
                        + ",OldData=@OldData "
                        + " where id=" + _bizRecord.ID;
                    // The parameter list is cleared before each statement. Otherwise AddWithValue
                    // would append a second set of the same names, and the one OldData parameter
                    // object could not be re-added cleanly.
                    sqlCommand.Parameters.Clear();
                    sqlCommand.CommandText = strSql;
                    sqlCommand.Parameters.Add(commParm);
                    AddGGTInfoParameters(sqlCommand, ggtInfo);
                    sqlCommand.ExecuteNonQuery();
                    // The same update is then applied to the bk copy of the table, so both tables
                    // keep matching rows for each id.
                    strSql = "update bk." + tblNm
                        + " set ClientOrderID=@ClientOrderID"
                        + ",GroupID=@GroupID"
                        + ",BizTp=@BizTp"
                        + ",InstrTp=@InstrTp"
                        + ",State=@State"
                        + ",ResultCode=@ResultCode"
                        + ",OldData=@OldData "
                        + " where id=" + _bizRecord.ID;
                    sqlCommand.Parameters.Clear();
                    sqlCommand.CommandText = strSql;
                    sqlCommand.Parameters.Add(commParm);
                    AddGGTInfoParameters(sqlCommand, ggtInfo);
                    sqlCommand.ExecuteNonQuery();
                }
                transaction.Commit();
                transaction.Dispose();
                sqlCommand.Dispose();
                conn.Dispose();
                // The business-level timestamp is set once, after the whole batch has committed.
                GlobalBuffer.GetInstance().XmlUpdateTime[_bizName] = DateTime.Now;
                //记录日志
                string callerName = GetISTClientCallerLoginName();
                StringBuilder sb = new StringBuilder();
                foreach (EtyBizRecord _bizRecord in _bizRecordList)
                {
                    // The IDs are collected with a trailing comma, which TrimEnd removes. IDs 3
                    // and 7 build "3,7," and are logged as "3,7".
                    sb.Append(_bizRecord.ID + ",");
                }
                logger.PublishMsg(LogLevel.DEBUG, "终端用户" + callerName + ":更新了" + _bizRecordList.Count + "条" + _bizName + "业务记录，记录ID:" + sb.ToString().TrimEnd(','));
                return 0;
            }
            catch (Exception ex)
            {
                // On failure, the transaction, command and connection are released here. The
                // success path disposes them itself above.
                ReleaseSQLiteObjects(transaction, sqlCommand, conn);
                logger.PublishMsg(LogLevel.ERROR, true, "更新数据库记录列表失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return -1;
            }
        }

        //添加业务数据字段的SQL参数
        private static void AddGGTInfoParameters(SQLiteCommand _sqlCommand, GGTInfo _ggtInfo)
        {
            // Convert.ToString on an object returns an empty string for null, so null text fields
            // of the deserialized record are stored as empty strings, not as NULL.
            _sqlCommand.Parameters.AddWithValue("@ClientOrderID", Convert.ToString((object)_ggtInfo.RefNo));
            _sqlCommand.Parameters.AddWithValue("@GroupID", _ggtInfo.GroupId);
            _sqlCommand.Parameters.AddWithValue("@BizTp", Convert.ToString((object)_ggtInfo.BizTp));
            _sqlCommand.Parameters.AddWithValue("@InstrTp", Convert.ToString((object)_ggtInfo.InstrctnTp));
            // State is stored as a short, the same numeric form that the record-state checks above
            // compare against.
            _sqlCommand.Parameters.AddWithValue("@State", (short)_ggtInfo.State);
            _sqlCommand.Parameters.AddWithValue("@ResultCode", Convert.ToString((object)_ggtInfo.RsltCd));
        }
        #endregion
    }
}

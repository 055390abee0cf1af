/*
 * Serves the remoting calls that read and add automatic-tick cash account right records for a
 * business type, kept in a SQLite file. Each public ZDGD_ method reads the caller's login name and
 * client IP from the call context for its log lines and checks the business type text. Then, while
 * holding a lock on the shared static business-name dictionary, it has
 * ReplenishTablesOfZDGDDatabase complete the tables before calling a static helper. The helpers
 * take the table name from that dictionary and open a new connection per call. They either read
 * rows into entity lists or insert rows into the main and bk. tables in one transaction. A helper
 * logs and rethrows any exception, and the public method turns it into the internal-error code.
 */
using System;
using System.Collections.Generic;
using System.IO;//文件读取操作的类库.
using System.Runtime.Remoting;//远程对象调用用类库.
using System.Runtime.Remoting.Channels;//提供通同信道相关功能.
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;
using MISAREN.Log;//支持日志管理对象.
using MISAREN.DCOM.ISTUserManagement;//加载管理操作员信息的类库.
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using System.Runtime.Remoting.Messaging;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.Common.ConstString;

namespace MISAREN.DCOM.ISTConfig
{
	public partial class ISTCfg : MarshalByRefObject, IISTCfg
    {

        /// <summary>系统步骤信息文件.
        /// </summary>
        private static string StepCfgFile = DCOMSystemBizFlag.ConfigFileDir + @"\ISTStepCfg.cfg";

        /// <summary>用于查找文本在那个列表中存在相同项的查找方法.
        /// </summary>
        /// <param name="_list">要查找的列表.</param>
        /// <param name="_target">文本.</param>
        /// <returns>是否包含.</returns>
        public delegate bool FindStringDlg(List<string> _list, string _target);

        /// <summary>监守服务配置数据集对象.
        /// </summary>
        private static ISTCfgDataSet cfgDataSet = new ISTCfgDataSet();

        /// <summary>监守服务配置操作数据集对象.
        /// </summary>
        private static ISTCfgOperatorDataSet cfgOperatorDataSet = new ISTCfgOperatorDataSet();

        /// <summary>日志管理对象.
        /// </summary>
        private static ILog logger = new Logger();

        /// <summary>远程对象服务端格式信道收集器.
        /// </summary>
        private static BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();

        /// <summary>远程对象客户端格式信道收集器.
        /// </summary>
        private static BinaryClientFormatterSinkProvider clientProvider = null;

        /// <summary>业务名称和自动勾单数据存储信息的映射字典.
        /// </summary>
        private static Dictionary<String, EtyZDGDDataStoreInfo> BizName2ZDGDDataStorInfoDic = new Dictionary<string, EtyZDGDDataStoreInfo>();

        /// <summary>每天是否进行过每天的第一次最优先执行的日初始化的记录.
        /// </summary>
        static private Object hasDailyInit = false;

        #region 获取自动勾单权限
        /// <summary>获取自动勾单权限.
        /// </summary>
        /// <param name="_bizType">业务类型.</param>
        /// <param name="_accountID">CA账户ID.</param>
        /// <param name="_userNameBelongs">所属操作员用户名.</param>
        /// <param name="_rightInfoToReturn">权限信息.</param>
        /// <returns>操作成败状态.</returns>
        public RSERV_ERR_TYPE ZDGD_QueryCashAccountRight(String _bizType, String _accountID, String _userNameBelongs, out EtyZDGDCashAccountRight _rightInfoToReturn)
        {
            //获取当前触发业务的IST终端员登录名称.
            String iSTClientCallerLoginName = this.getISTClientCallerLoginName();
            //获取当前触发业务的IST终端IP地址.
            String iSTClientCallerIPAddress = CallContext.GetData(RemotingOperateTag.ClientIPAddress).ToString();

            //开始.
            try
            {
                // The business type is checked before the lock is taken or the database is
                // touched. On rejection the out value is set to null, since C# requires an out
                // parameter to be assigned on every return path.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    _rightInfoToReturn = null;
                    logger.PublishMsg(LogLevel.Error, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取" + _bizType + "业务的资金账户ID为" + _accountID + "(用户名:" + _userNameBelongs + ")的勾单权限配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_ARG_BIZTYPE;
                }

                // The lock object is a static dictionary, so it serializes these calls across all
                // ISTCfg instances and remoting threads. The table check and the read run as one
                // locked step, so no other locked call in this class can change the tables between
                // them.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    //补充完整自动勾单存储库中的表.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        _rightInfoToReturn = null;
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + CallContext.GetData(RemotingOperateTag.ClientIPAddress).ToString() + ")获取" + _bizType + "业务的资金账户ID为" + _accountID + "(用户名:" + _userNameBelongs + ")的勾单权限配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_CHECK_SQLITE_FAIL;
                    }

                    // GetZDGDCashAccountRight assigns the out value itself. A false result is
                    // logged at Debug level, not Error, and is returned as the not-found code; the
                    // out value is left as that method set it.
                    if (!GetZDGDCashAccountRight(_bizType, _accountID, _userNameBelongs, out _rightInfoToReturn))
                    {
                        logger.PublishMsg(LogLevel.Debug, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取" + _bizType + "业务的资金账户ID为" + _accountID + "(用户名:" + _userNameBelongs + ")的勾单权限配置信息时,没有找到相关数据");
                        return RSERV_ERR_TYPE.CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_NOT_FOUND_DATA;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the table check or the lookup end here, including a missing
                // dictionary key. The out value is reset to null, so the caller gets null together
                // with the internal-error code.
                _rightInfoToReturn = null;
                logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取" + _bizType + "业务的资金账户ID为" + _accountID + "(用户名:" + _userNameBelongs + ")的勾单权限配置信息时失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace + "");
                return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_INTERNAL_ERROR_EXCEPTION;
            }

            // Reached only when validation, the table check and the lookup have all succeeded.
            return RSERV_ERR_TYPE.CODE_ISTCFG_SUCCESS;
        }
        #endregion 获取自动勾单权限
        #region 用户获取自动勾单权限
        /// <summary>用户获取自动勾单权限.
        /// </summary>
        /// <param name="_bizType">业务类型.</param>
        /// <param name="_userNameBelongs">所属操作员用户名.</param>
        /// <param name="_rightListToReturn">权限信息列表.</param>
        /// <returns>处理结果.</returns>
        static bool GetZDGDCashAccountRightList(String _bizType, String _userNameBelongs, out List<EtyZDGDCashAccountRight> _rightListToReturn)
        {
            SQLiteDataReader sqliteDataReaderObj;
            EtyZDGDCashAccountRight tmpRightInfoObj;

            try
            {
                // A new command and connection are made on each call, on the file named by
                // EtyZDGDDataStoreInfo.BizCfgFullFileName. The table name comes from the
                // dictionary entry for the business type, so the caller must hold the dictionary
                // lock and have run ReplenishTablesOfZDGDDatabase. An unknown business type throws
                // KeyNotFoundException from the dictionary indexer.
                SQLiteCommand sqliteCommand = new SQLiteCommand();
                SQLiteConnection cfgSqliteConnection = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                sqliteCommand.Connection = cfgSqliteConnection;
                // The table name is concatenated because SQL parameters bind only values, not
                // identifiers. The user name is passed as a parameter.
                sqliteCommand.CommandText = "SELECT * FROM " + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName +
                    " WHERE UserName=@UserName";
                // A null user name is bound as an empty string. It then matches rows stored with
                // an empty UserName, such as rows the insert helper wrote from an entity whose
                // UserName was null. It does not match rows holding SQL NULL, because NULL never
                // compares equal.
                sqliteCommand.Parameters.AddWithValue("@UserName", _userNameBelongs ?? String.Empty);
                sqliteDataReaderObj = sqliteCommand.ExecuteReader();

                // The list is created only after the query has run. A user with no rows gets an
                // empty list, not null; null is set only on the exception path.
                _rightListToReturn = new List<EtyZDGDCashAccountRight>();
                while (sqliteDataReaderObj.Read())
                {
                    tmpRightInfoObj = new EtyZDGDCashAccountRight();
                    tmpRightInfoObj.AccountId = Convert.ToString(sqliteDataReaderObj["AccountId"]);
                    tmpRightInfoObj.GroupId = Convert.ToString(sqliteDataReaderObj["GroupID"]);
                    // UserName is copied from the argument, not read from the row. The WHERE
                    // clause makes them equal, except that a null argument gives entities a null
                    // UserName while the matched rows hold an empty string.
                    tmpRightInfoObj.UserName = _userNameBelongs;
                    tmpRightInfoObj.JSXW = Convert.ToString(sqliteDataReaderObj["JSXW"]);
                    tmpRightInfoObj.JSZH = Convert.ToString(sqliteDataReaderObj["JSZH"]);
                    tmpRightInfoObj.JSZHMC = Convert.ToString(sqliteDataReaderObj["JSZHMC"]);
                    tmpRightInfoObj.ZHLX = Convert.ToString(sqliteDataReaderObj["ZHLX"]);
                    tmpRightInfoObj.BZ = Convert.ToString(sqliteDataReaderObj["BZ"]);
                    _rightListToReturn.Add(tmpRightInfoObj);
                }

                // This cleanup runs only on the success path. The reader is closed before the
                // connection it reads from.
                sqliteDataReaderObj.Close();
                cfgSqliteConnection.Close();

                sqliteDataReaderObj.Dispose();
                cfgSqliteConnection.Dispose();
                sqliteCommand.Dispose();
            }
            catch (Exception ex)
            {
                // The out value must be assigned before leaving by throw. The exception is
                // rethrown so the public wrapper can log it again with the caller's name and IP
                // and return the internal-error code.
                _rightListToReturn = null;
                logger.PublishMsg(LogLevel.Error, "获取用户" + _userNameBelongs + "(业务类型:" + _bizType + ")的所有资金账户的勾单权限配置信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }

            // The method either returns true or throws, so the callers shown do not test its
            // result.
            return true;
        }
        
        /// <summary>用户获取自动勾单权限.
        /// </summary>
        /// <param name="_bizType">业务类型.</param>
        /// <param name="_userNameBelongs">所属操作员用户名.</param>
        /// <param name="_rightListToReturn">权限信息列表.</param>
        /// <returns>操作成败.</returns>
        public RSERV_ERR_TYPE ZDGD_QueryCashAccountRightList(String _bizType, String _userNameBelongs, out List<EtyZDGDCashAccountRight> _rightListToReturn)
        {
            //获取当前触发业务的IST终端员登录名称.
            String iSTClientCallerLoginName = this.getISTClientCallerLoginName();
            //获取当前触发业务的IST终端IP地址.
            String iSTClientCallerIPAddress = CallContext.GetData(RemotingOperateTag.ClientIPAddress).ToString();

            try
            {
                // Same validation as the single-account query. A rejected type returns the
                // argument error with a null list.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    _rightListToReturn = null;
                    logger.PublishMsg(LogLevel.Error, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取用户" + _userNameBelongs + "(业务类型:" + _bizType + ")的所有资金账户的勾单权限配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_ARG_BIZTYPE;
                }

                // The same static dictionary lock is used, so the table check and the per-user
                // read are serialized with every other ZDGD call in this class.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    //补充完整自动勾单存储库中的表.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        _rightListToReturn = null;
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取用户" + _userNameBelongs + "(业务类型:" + _bizType + ")的所有资金账户的勾单权限配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_LIST_CHECK_SQLITE_FAIL;
                    }

                    // The helper's return value is ignored because it only returns true or throws.
                    // A throw is caught below, and the list is reset to null.
                    GetZDGDCashAccountRightList(_bizType, _userNameBelongs, out _rightListToReturn);
                }
            }
            catch (Exception e)
            {
                _rightListToReturn = null;
                logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取用户" + _userNameBelongs + "(业务类型:" + _bizType + ")的所有资金账户的勾单权限配置信息时失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace + "");
                return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_INTERNAL_ERROR_EXCEPTION;
            }

            return RSERV_ERR_TYPE.CODE_ISTCFG_SUCCESS;
        }
        #endregion 用户获取自动勾单权限
        #region 新增自动勾单权限
        /// <summary>新增自动勾单权限.
        /// </summary>
        /// <param name="_bizType">业务类型.</param>
        /// <param name="_newRightInfoList">权限列表.</param>
        /// <returns>操作成败.</returns>
        static bool AddZDGDCashAccountRightList(String _bizType, List<EtyZDGDCashAccountRight> _newRightInfoList)
        {
            // These are declared outside the try so the catch block can dispose whichever of them
            // were created before the failure.
            SQLiteCommand sqliteCommand = null;
            SQLiteConnection cfgSqliteConnection = null;
            SQLiteTransaction sqlTransaction = null;
            try
            {
                sqliteCommand = new SQLiteCommand();
                cfgSqliteConnection = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                sqliteCommand.Connection = cfgSqliteConnection;
                // One transaction covers every row. The batch is all-or-nothing: if any insert
                // fails, the rows already written in this batch are discarded from both tables.
                sqlTransaction = cfgSqliteConnection.BeginTransaction();
                sqliteCommand.Transaction = sqlTransaction;

                foreach (EtyZDGDCashAccountRight cashAccountRightObj in _newRightInfoList)
                {
                    // The same command object is reused for every entity, so its parameters are
                    // cleared and bound again on each pass.
                    sqliteCommand.Parameters.Clear();
                    // Null fields are stored as empty strings, never as SQL NULL. The per-user
                    // query with an empty name finds these rows.
                    sqliteCommand.Parameters.AddWithValue("@AccountID", cashAccountRightObj.AccountId ?? String.Empty);
                    sqliteCommand.Parameters.AddWithValue("@GroupID", cashAccountRightObj.GroupId ?? String.Empty);
                    sqliteCommand.Parameters.AddWithValue("@UserName", cashAccountRightObj.UserName ?? String.Empty);
                    sqliteCommand.Parameters.AddWithValue("@JSXW", cashAccountRightObj.JSXW ?? String.Empty);
                    sqliteCommand.Parameters.AddWithValue("@JSZH", cashAccountRightObj.JSZH ?? String.Empty);
                    sqliteCommand.Parameters.AddWithValue("@JSZHMC", cashAccountRightObj.JSZHMC ?? String.Empty);
                    sqliteCommand.Parameters.AddWithValue("@ZHLX", cashAccountRightObj.ZHLX ?? String.Empty);
                    sqliteCommand.Parameters.AddWithValue("@bz", cashAccountRightObj.BZ ?? String.Empty);

                    // The parameters bound above serve two statements. Only the command text is
                    // swapped between them, and the parameter collection is kept.
                    sqliteCommand.CommandText = "INSERT INTO " + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName +
                        " (AccountID,GroupID,UserName,JSXW,JSZH,JSZHMC,ZHLX,bz) " +
                        "VALUES(@AccountID,@GroupID,@UserName,@JSXW,@JSZH,@JSZHMC,@ZHLX,@bz)";
                    sqliteCommand.ExecuteNonQuery();

                    // The bk. prefix is resolved as a schema name, so the connection must know a
                    // database by that name, or this insert throws and the batch rolls back. Each
                    // entity is written to both tables, so a list of 3 entities runs 6 inserts.
                    sqliteCommand.CommandText = "INSERT INTO bk." + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName +
                        " (AccountID,GroupID,UserName,JSXW,JSZH,JSZHMC,ZHLX,bz) " +
                        "VALUES(@AccountID,@GroupID,@UserName,@JSXW,@JSZH,@JSZHMC,@ZHLX,@bz)";
                    sqliteCommand.ExecuteNonQuery();
                }

                // Commit comes before Close, so the rows are kept. A throw before this point
                // leaves the transaction uncommitted.
                sqlTransaction.Commit();
                cfgSqliteConnection.Close();

                sqlTransaction.Dispose();
                cfgSqliteConnection.Dispose();
                sqliteCommand.Dispose();

                // The update time is set only after the commit succeeds. A failed batch leaves it
                // unchanged.
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.Error, "添加" + _bizType + "业务总计" + _newRightInfoList.Count + "条勾单权限信息时失败，原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace + "");
                // Disposing an uncommitted transaction rolls it back.
                if (sqlTransaction != null) sqlTransaction.Dispose();
                // Only objects that were created are disposed. A failure inside
                // OpenSQLiteConnection leaves the connection and the transaction null.
                if (cfgSqliteConnection != null) cfgSqliteConnection.Dispose();
                if (sqliteCommand != null) sqliteCommand.Dispose();
                // Rethrowing lets the public wrapper log the failure with the caller's identity
                // and return the internal-error code.
                throw ex;
            }

            return true;
        }
        
        /// <summary>新增自动勾单权限.
        /// </summary>
        /// <param name="_bizType">业务类型.</param>
        /// <param name="_newRightInfoList">权限列表.</param>
        /// <returns>操作成败.</returns>
        public RSERV_ERR_TYPE ZDGD_AddCashAccountRightList(String _bizType, List<EtyZDGDCashAccountRight> _newRightInfoList)
        {
            // An empty list returns success at once, without reading the call context, taking the
            // lock or opening the database. The list must not be null, because Count is read
            // before the try block.
            if (0 >= _newRightInfoList.Count)
            {
                return RSERV_ERR_TYPE.CODE_ISTCFG_SUCCESS;
            }

            //获取当前触发业务的IST终端员登录名称.
            String iSTClientCallerLoginName = this.getISTClientCallerLoginName();
            //获取当前触发业务的IST终端IP地址.
            String iSTClientCallerIPAddress = CallContext.GetData(RemotingOperateTag.ClientIPAddress).ToString();

            try
            {
                // A rejected business type is logged and returned as the argument error, and
                // nothing is written.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(LogLevel.Error, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")写入" + _newRightInfoList.Count + "条" + _bizType + "业务的勾单权限信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_ARG_BIZTYPE;
                }

                // The insert runs under the same static lock as the queries, so readers in this
                // class never see a batch halfway through.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    //补充完整自动勾单存储库中的表.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")写入" + _newRightInfoList.Count + "条" + _bizType + "业务的勾单权限信息时，检查自动勾搭数据库完整性失败。");
                        // A failed table check returns the same code as the list queries use for
                        // that case.
                        return RSERV_ERR_TYPE.CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_LIST_CHECK_SQLITE_FAIL;
                    }

                    // The helper throws instead of returning false. The Debug success message
                    // below is therefore logged only when every row has been committed.
                    AddZDGDCashAccountRightList(_bizType, _newRightInfoList);
                }

                logger.PublishMsg(LogLevel.Debug, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")写入" + _newRightInfoList.Count + "条" + _bizType + "业务的勾单权限信息时成功。");
            }
            catch (Exception e)
            {
                // By the time the exception arrives here, the helper has already disposed its
                // transaction, connection and command.
                logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")写入" + _newRightInfoList.Count + "条" + _bizType + "业务的勾单权限信息时失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace + "");
                return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_INTERNAL_ERROR_EXCEPTION;
            }

            return RSERV_ERR_TYPE.CODE_ISTCFG_SUCCESS;
        }

        #region 查询所有账户信息
        /// <summary>获取所有账户的信息.
        /// </summary>
        /// <param name="_bizType">业务类型.</param>
        /// <param name="_rightListToReturn">账户的信息.</param>
        /// <returns>操作成败状态.</returns>
        static bool GetZDGDCashAccountRightList(String _bizType, out List<EtyZDGDCashAccountRight> _rightListToReturn)
        {
            SQLiteDataReader sqliteDataReaderObj;
            EtyZDGDCashAccountRight tmpRightInfoObj;

            try
            {
                // Same pattern as the per-user reader but without a WHERE clause. Every row of the
                // business type's table is returned, and the caller must hold the dictionary lock
                // for the table-name lookup.
                SQLiteCommand sqliteCommand = new SQLiteCommand();
                SQLiteConnection cfgSqliteConnection = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                sqliteCommand.Connection = cfgSqliteConnection;
                sqliteCommand.CommandText = "SELECT * FROM " + BizName2ZDGDDataStorInfoDic[_bizType].CashAccountRightTableName;
                sqliteDataReaderObj = sqliteCommand.ExecuteReader();

                // An empty table gives an empty list, not null.
                _rightListToReturn = new List<EtyZDGDCashAccountRight>();
                while (sqliteDataReaderObj.Read())
                {
                    tmpRightInfoObj = new EtyZDGDCashAccountRight();
                    tmpRightInfoObj.AccountId = Convert.ToString(sqliteDataReaderObj["AccountId"]);
                    tmpRightInfoObj.GroupId = Convert.ToString(sqliteDataReaderObj["GroupID"]);
                    // UserName is read from each row here, because rows of different users come
                    // back together.
                    tmpRightInfoObj.UserName = Convert.ToString(sqliteDataReaderObj["UserName"]);
                    tmpRightInfoObj.JSXW = Convert.ToString(sqliteDataReaderObj["JSXW"]);
                    tmpRightInfoObj.JSZH = Convert.ToString(sqliteDataReaderObj["JSZH"]);
                    tmpRightInfoObj.JSZHMC = Convert.ToString(sqliteDataReaderObj["JSZHMC"]);
                    tmpRightInfoObj.ZHLX = Convert.ToString(sqliteDataReaderObj["ZHLX"]);
                    tmpRightInfoObj.BZ = Convert.ToString(sqliteDataReaderObj["BZ"]);
                    _rightListToReturn.Add(tmpRightInfoObj);
                }

                // Cleanup runs only on the success path. The reader is closed before its
                // connection.
                sqliteDataReaderObj.Close();
                cfgSqliteConnection.Close();

                sqliteDataReaderObj.Dispose();
                cfgSqliteConnection.Dispose();
                sqliteCommand.Dispose();

            }
            catch (Exception ex)
            {
                // The out value is assigned before the rethrow; the public wrapper catches the
                // exception and returns the internal-error code.
                _rightListToReturn = null;
                logger.PublishMsg(LogLevel.Error, "获取" + _bizType + "业务所有资金账户的勾单权限配置信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }

            return true;
        }
        /// <summary>获取所有账户的信息.
        /// </summary>
        /// <param name="_bizType">业务类型.</param>
        /// <param name="_rightListToReturn">账户信息.</param>
        /// <returns>操作成败.</returns>
        public RSERV_ERR_TYPE ZDGD_QueryCashAccountRightList(String _bizType, out List<EtyZDGDCashAccountRight> _rightListToReturn)
        {
            //获取当前触发业务的IST终端员登录名称.
            String iSTClientCallerLoginName = this.getISTClientCallerLoginName();
            //获取当前触发业务的IST终端IP地址.
            String iSTClientCallerIPAddress = CallContext.GetData(RemotingOperateTag.ClientIPAddress).ToString();

            try
            {
                // Same validation as the other entry points. A rejected type returns the argument
                // error with a null list.
                if (!IsBizTypeTextComplied(_bizType))
                {
                    _rightListToReturn = null;
                    logger.PublishMsg(LogLevel.Error, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取" + _bizType + "业务所有资金账户的勾单权限配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_ARG_BIZTYPE;
                }

                // The table check and the full-table read run under the shared static lock, so no
                // locked insert in this class can change the table between them.
                lock (BizName2ZDGDDataStorInfoDic)
                {
                    //补充完整自动勾单存储库中的表.
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        _rightListToReturn = null;
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取" + _bizType + "业务所有资金账户的勾单权限配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_LIST_CHECK_SQLITE_FAIL;
                    }

                    // The helper's result is ignored because it only returns true or throws. A
                    // throw is caught below, and the list is reset to null.
                    GetZDGDCashAccountRightList(_bizType, out _rightListToReturn);
                }
            }
            catch (Exception e)
            {
                // The catch also covers a failed dictionary lookup inside the helper. The caller
                // gets a null list with the internal-error code.
                _rightListToReturn = null;
                logger.PublishMsg(LogLevel.Error, true, "终端用户" + iSTClientCallerLoginName + "(" + iSTClientCallerIPAddress + ")获取" + _bizType + "业务所有资金账户的勾单权限配置信息时失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace + "");
                return RSERV_ERR_TYPE.CODE_ISTCFG_FAIL_INTERNAL_ERROR_EXCEPTION;
            }

            return RSERV_ERR_TYPE.CODE_ISTCFG_SUCCESS;
        }

        #endregion 查询所有账户信息
        #endregion 新增自动勾单权限
	}
}

/*
 * Keeps per-account auto-tick quota (自动勾单额度) records for each business type in a SQLite config
 * store, and reads processing records from a separate processing-info store. Every config write is
 * mirrored into a same-named table under the bk schema. The public remoting methods check the
 * business type text and take a lock on the shared BizName2ZDGDDataStorInfoDic. They then register
 * the type and prepare its databases through ReplenishTablesOfZDGDDatabase before querying and
 * writing through the private helpers. Each helper writes inside one SQLite transaction per call,
 * so main and bk rows commit together. Helpers log and rethrow failures, and the public methods
 * turn them into RSERV_ERR_TYPE codes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Data.SQLite;

using MISAREN;
using MISAREN.Log;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Remoting;
// 业务配置子服务
namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg : MarshalByRefObject, IISTCfg
    {
        #region IISTCfg 成员

        #region 自动勾单额度(配置/使用)相关数据库的操作方法
        /// <summary>
        /// Subtracts _subCash from the item's Remain and writes the new value to both the main and
        /// bk copies of the business type's config table. The item is changed before any database
        /// work, so if the write throws, the caller's item already holds the reduced value while
        /// the tables do not. Example: Remain "1000.50" and _subCash 200.25 give "800.25"; decimal
        /// arithmetic keeps the cents exact once the double is converted. Returns true on success;
        /// failures are logged and rethrown, never reported as false.
        /// </summary>
        private bool SubCashInZDGDConfigDB(double _subCash, ref EtyZDGDConfigInfoItem _zdgdCfgInfoItem)
        {
            try
            {
                //减去可用的自动勾单额度，并直接更新全局状态变量中的对应值
                _zdgdCfgInfoItem.Remain = (decimal.Parse(_zdgdCfgInfoItem.Remain) - Convert.ToDecimal(_subCash)).ToString();
                //第1行：连接数据库使用的SQLite访问库相关对象
                using (SQLiteCommand dbWriteCmd = new SQLiteCommand())
                using (SQLiteConnection dbWriteConn = ISTCfg.OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction sqlTran = dbWriteConn.BeginTransaction())
                {
                // If Commit below is not reached, disposing the uncommitted transaction in the
                // using block rolls back both updates, so the main and bk tables stay in step.
                dbWriteCmd.Connection = dbWriteConn;
                dbWriteCmd.Transaction = sqlTran;
                // Added once and reused: the parameter collection survives the CommandText change
                // below, so both UPDATE statements bind the same @Account.
                dbWriteCmd.Parameters.AddWithValue("@Account", _zdgdCfgInfoItem.Account);
                //第2行：更新业务连接数据库中的数值
                dbWriteCmd.CommandText = "UPDATE " + BizName2ZDGDDataStorInfoDic[_zdgdCfgInfoItem.BizType].BizCfgTableName +
                    " SET Remain='" + _zdgdCfgInfoItem.Remain + "'" +
                    " WHERE Account=@Account";
                // The table name comes from the dictionary entry for the item's BizType; if that
                // type was never registered, the indexer throws KeyNotFoundException before any
                // SQL runs.
                dbWriteCmd.ExecuteNonQuery();
                //第3行：更新业务备份数据库中的数值
                dbWriteCmd.CommandText = "UPDATE bk." + BizName2ZDGDDataStorInfoDic[_zdgdCfgInfoItem.BizType].BizCfgTableName +
                    " SET Remain='" + _zdgdCfgInfoItem.Remain + "'" +
                    " WHERE Account=@Account";
                // "bk." addresses a database named bk on the same connection, so this update
                // shares the transaction with the main one and commits or rolls back with it.
                dbWriteCmd.ExecuteNonQuery();
                //第2行：释放连接数据库使用的SQLite访问库相关对象
                sqlTran.Commit();
                // Commit comes before Close; closing first would end the connection with the
                // transaction still open and discard both updates.
                dbWriteConn.Close();
                }

                //更新全局缓存中的配置信息"更新时间"
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, _zdgdCfgInfoItem.BizType + "业务执行自动勾单时减去当前可用额度失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            // Reached only after both updates have committed and the update time has been stamped.
            return true;
        }

        #region 终止当天自动勾单业务
        //终止当天的自动勾单业务(禁用当天该业务的自动勾单额度,不可用)
        //*注意:该方法不对外公开(公司规定,如果执行了终止当天该业务的自动勾单,除非联系ISTImplementation开发人员,否则不能再开启该业务的自动勾单),直接由ISTConfig子服务方法调用
        private bool EndTodayZDGDSubCash(ref EtyZDGDConfigInfoItem _zdgdCfgInfoItem)
        {
            // Sets EndFlag on the caller's item first and then stores it in both tables; as with
            // the subtraction, the in-memory flag stays true even if the write fails. Unlike the
            // quota writers, this does not stamp GlobalBuffer's update time.
            try
            {
                //将流程结束标记EndFlag设置为true
                _zdgdCfgInfoItem.EndFlag = true;
                //第1行：连接数据库使用的SQLite访问库相关对象
                using (SQLiteCommand dbWriteCmd = new SQLiteCommand())
                using (SQLiteConnection dbWriteConn = ISTCfg.OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction sqlTran = dbWriteConn.BeginTransaction())
                {
                dbWriteCmd.Connection = dbWriteConn;
                dbWriteCmd.Transaction = sqlTran;
                dbWriteCmd.Parameters.AddWithValue("@Account", _zdgdCfgInfoItem.Account);
                //第2行：更新业务连接数据库中的数值
                dbWriteCmd.CommandText = "UPDATE " + BizName2ZDGDDataStorInfoDic[_zdgdCfgInfoItem.BizType].BizCfgTableName +
                    " SET EndFlag='" + _zdgdCfgInfoItem.EndFlag.ToString() + "'"+
                    " WHERE Account=@Account";
                // bool.ToString yields "True", the text that GetZDGDConfigInfo reads back with
                // Convert.ToBoolean.
                dbWriteCmd.ExecuteNonQuery();
                //第3行：更新业务备份数据库中的数值
                dbWriteCmd.CommandText = "UPDATE bk." + BizName2ZDGDDataStorInfoDic[_zdgdCfgInfoItem.BizType].BizCfgTableName +
                    " SET EndFlag='" + _zdgdCfgInfoItem.EndFlag.ToString() + "'" +
                    " WHERE Account=@Account";
                // Same statement against the bk copy, so both tables carry the flag only if the
                // commit below succeeds.
                dbWriteCmd.ExecuteNonQuery();
                //第2行：释放连接数据库使用的SQLite访问库相关对象
                sqlTran.Commit();
                dbWriteConn.Close();
                }
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, "终止当天" + _zdgdCfgInfoItem.BizType + "业务自动勾单操作失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return true;
        }
        #endregion

        #region 查找自动勾单额度配置信息记录
        //接口规范声明查找自动勾单额度配置信息记录接口方法
        private bool FindZDGDConfigInfo(string _bizType, string _account, out EtyZDGDConfigInfoItem _zdgdCfgInfoItem)
        {
            // Thin instance wrapper. The overload is chosen by the out parameter's type,
            // EtyZDGDConfigInfoItem, so it lands on the item-returning static method.
            return ISTCfg.GetZDGDConfigInfo(_bizType, _account, out _zdgdCfgInfoItem);
        }
        //直接从数据库中查询自动勾单额度配置信息项
        private static bool GetZDGDConfigInfo(string _bizType, string _account, out EtyZDGDConfigInfoItem _zdgdCfgInfoItem)
        {
            // Returns only the item part of a config detail. On a false result (unknown business
            // type or no row for the account), the item is always null, so callers must test the
            // bool before touching it. Exceptions from the detail lookup pass straight through.
            EtyZDGDConfigInfoDetail cfgInfoDetail = new EtyZDGDConfigInfoDetail();
            // This resolves to the EtyZDGDConfigInfoDetail overload because cfgInfoDetail is
            // declared with that type; the object created above is replaced through the out
            // parameter.
            if (GetZDGDConfigInfo(_bizType, _account, out cfgInfoDetail))
            {
                _zdgdCfgInfoItem = cfgInfoDetail.ZDGDConfigInfoItem;
                return true;
            }
            else
            {
                _zdgdCfgInfoItem = null;
                return false;
            }
        }

        //直接从数据库中查询自动勾单额度配置详细信息
        private static bool GetZDGDConfigInfo(string _bizType, string _account, out EtyZDGDConfigInfoDetail _zdgdCfgInfoDetail)
        {
            // Reads the account's row into a detail object and returns true only when a row is
            // found. An unknown business type gives false with a null detail. A known type with no
            // matching row gives false with the freshly built, unfilled detail.
            bool result = false;
            try
            {
                _zdgdCfgInfoDetail = new EtyZDGDConfigInfoDetail();
                // Monitor locks are re-entrant, so the public methods that already hold this lock
                // can call here without deadlocking.
                lock (ISTCfg.BizName2ZDGDDataStorInfoDic)
                {
                    // Types not yet registered by ReplenishTablesOfZDGDDatabase have no table
                    // name, so they are reported as not found instead of failing in the query.
                    if (!ISTCfg.BizName2ZDGDDataStorInfoDic.ContainsKey(_bizType))
                    {
                        _zdgdCfgInfoDetail = null;
                        return result;
                    }
                    //第1行：连接数据库使用的SQLite访问库相关对象
                    SQLiteCommand dbReadCmd = new SQLiteCommand();
                    SQLiteConnection dbReadConn = ISTCfg.OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                    dbReadCmd.Connection = dbReadConn;
                    //第2行：查询当前业务/账户是否已经设置了自动勾单额度信息
                    dbReadCmd.CommandText = "SELECT * FROM " + ISTCfg.BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName +
                        " WHERE Account=@Account";
                    // Only the account is bound as a parameter; the table name is concatenated
                    // from the dictionary entry.
                    dbReadCmd.Parameters.AddWithValue("@Account", _account);
                    SQLiteDataReader dbReader = dbReadCmd.ExecuteReader();
                    // Only the first matching row is used. The break stops after it, so if an
                    // account appeared twice, only whichever row SQLite returns first is read.
                    while (dbReader.Read())
                    {
                        _zdgdCfgInfoDetail.ZDGDConfigInfoItem.Account = _account;
                        _zdgdCfgInfoDetail.ZDGDConfigInfoItem.BizType = _bizType;
                        // EndFlag is stored as text such as "True", which Convert.ToBoolean
                        // parses.
                        _zdgdCfgInfoDetail.ZDGDConfigInfoItem.EndFlag = Convert.ToBoolean(dbReader["EndFlag"]);
                        // Remain and Total stay strings here; callers parse them (decimal for
                        // subtraction, double for addition) when they need numbers.
                        _zdgdCfgInfoDetail.ZDGDConfigInfoItem.Remain = Convert.ToString(dbReader["Remain"]);
                        _zdgdCfgInfoDetail.ZDGDConfigInfoItem.Total = Convert.ToString(dbReader["Total"]);
                        _zdgdCfgInfoDetail.ZDGDConfigInfoItem.ConfigTime = Convert.ToDateTime(dbReader["ConfigTime"]);
                        // ResetRemainTime lives only on the detail, not on the item, so the item
                        // overload drops it.
                        _zdgdCfgInfoDetail.ResetRemainTime = Convert.ToDateTime(dbReader["ResetRemainTime"]);
                        result = true;
                        break;
                    }
                    dbReader.Close();
                    //第3行：释放连接数据库使用的SQLite访问库相关对象
                    dbReadConn.Close();
                    dbReader.Dispose();
                    dbReadConn.Dispose();
                    dbReadCmd.Dispose();
                }
            }
            catch (Exception exp)
            {
                result = false;
                _zdgdCfgInfoDetail = null;
                logger.PublishMsg(LogLevel.Error, "获取" + _bizType + "业务类型的(资金账户:" + _account + ")自动勾单额度配置信息失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return result;
        }
        #endregion

        #region 检查和补充自动勾单额度(配置/使用)相关数据库的辅助方法
        //检查和补充自动勾单额度(配置/使用)相关数据库和表格的辅助方法
        //*注意:该方法不对外公开(公司规定,不需要依赖手工的方式删除和创建新的数据库及其数据表格,执行在需要的时候自动创建完成),直接由ISTConfig工程内部其他方法调用
        private static bool ReplenishTablesOfZDGDDatabase(string _bizType)
        {
            // Registers a business type on first use and makes sure both the config database and
            // the processing-info database exist with tables for the registered types. Work is
            // done only when the type is missing from the dictionary, so later calls for the same
            // type cost just a lookup. Returns true or throws; it never returns false.
            try
            {
                lock (ISTCfg.BizName2ZDGDDataStorInfoDic)
                {
                    if (!ISTCfg.BizName2ZDGDDataStorInfoDic.ContainsKey(_bizType))
                    {
                        // The entry is added before the database checks so that the
                        // create/replenish helpers, which receive the whole dictionary, see this
                        // new type too.
                        EtyZDGDDataStoreInfo zdgdDSInfo = new EtyZDGDDataStoreInfo();
                        zdgdDSInfo.BizName = _bizType;
                        ISTCfg.BizName2ZDGDDataStorInfoDic[_bizType] = zdgdDSInfo;
                        //检查额度配置数据库的完整性
                        if (!IsZDGDConfigDBAvailable())
                        {
                            //文件不存在或损坏,新建文件和表格(结构可能有更新)
                            CreateZDGDConfigDB(ISTCfg.BizName2ZDGDDataStorInfoDic);
                        }
                        else
                        {
                            //简单检查是否所有表格都存在,如果表格信息项更新则创建新表格
                            ReplenishTablesOfZDGDConfigDB(ISTCfg.BizName2ZDGDDataStorInfoDic);
                        }
                        //检查处理信息数据库的完整性
                        if (!IsZDGDProcInfoDBAvailabe())
                        {
                            // Same create-or-replenish choice for the processing-info store that
                            // GetZDGDProcInfo reads.
                            CreateZDGDProcInfoDB(ISTCfg.BizName2ZDGDDataStorInfoDic);
                        }
                        else
                        {
                            ReplenishTablesOfZDGDProcInfoDB(ISTCfg.BizName2ZDGDDataStorInfoDic);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Undoes the registration above, so the next call repeats the database checks
                // instead of finding the type already registered.
                if (ISTCfg.BizName2ZDGDDataStorInfoDic.ContainsKey(_bizType))
                {
                    ISTCfg.BizName2ZDGDDataStorInfoDic.Remove(_bizType);
                }
                logger.PublishMsg(LogLevel.Error, "检查自动勾单数据库完整性时失败，原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return true;
        }
        #endregion

        #region 自动勾单额度(配置/使用)相关数据的新增方法
        //新增自动勾单额度配置信息方法
        private static bool AddZDGDConfigInfoList(string _bizType, List<EtyZDGDConfigInfoDetail> _zdgdCfgItemList)
        {
            // Static bulk insert of detail objects, each carrying its own ConfigTime and
            // ResetRemainTime. Every record goes into the main and bk tables inside a single
            // transaction, so one failed insert leaves none of the list committed. An empty list
            // commits nothing but still stamps GlobalBuffer's update time.
            try
            {
                //第1行：连接数据库使用的SQLite访问库相关对象
                using (SQLiteCommand dbWriteCmd = new SQLiteCommand())
                using (SQLiteConnection dbWriteConn = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction sqlTran = dbWriteConn.BeginTransaction())
                {
                dbWriteCmd.Connection = dbWriteConn;
                dbWriteCmd.Transaction = sqlTran;
                //第2行：插入必要的数据
                foreach (EtyZDGDConfigInfoDetail enmZDGDCfgInfo in _zdgdCfgItemList)
                {
                    // Clearing is needed because AddWithValue appends; without it, each pass would
                    // pile another set of @Account/@Total/@Remain parameters onto the command.
                    dbWriteCmd.Parameters.Clear();
                    dbWriteCmd.Parameters.AddWithValue("@Account", enmZDGDCfgInfo.ZDGDConfigInfoItem.Account);
                    dbWriteCmd.Parameters.AddWithValue("@Total", enmZDGDCfgInfo.ZDGDConfigInfoItem.Total);
                    dbWriteCmd.Parameters.AddWithValue("@Remain", enmZDGDCfgInfo.ZDGDConfigInfoItem.Remain);
                    //将配置信息写入业务数据库
                    dbWriteCmd.CommandText = "INSERT INTO " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName +
                        " (Account,Total,Remain,EndFlag,ConfigTime,ResetRemainTime) VALUES(" +
                        "@Account," +
                        "@Total," +
                        "@Remain," +
                        "'" + enmZDGDCfgInfo.ZDGDConfigInfoItem.EndFlag.ToString() + "'," +
                        "'" + enmZDGDCfgInfo.ZDGDConfigInfoItem.ConfigTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                        "'" + enmZDGDCfgInfo.ResetRemainTime.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                    // Times are written as "yyyy-MM-dd HH:mm:ss" text, e.g. 2:05:09 PM becomes
                    // 14:05:09 after the date part. Convert.ToDateTime in GetZDGDConfigInfo reads
                    // this format back.
                    dbWriteCmd.ExecuteNonQuery();
                    //将配置信息写入备份数据库
                    dbWriteCmd.CommandText = "INSERT INTO bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName +
                        " (Account,Total,Remain,EndFlag,ConfigTime,ResetRemainTime) VALUES(" +
                        "@Account," +
                        "@Total," +
                        "@Remain," +
                        "'" + enmZDGDCfgInfo.ZDGDConfigInfoItem.EndFlag.ToString() + "'," +
                        "'" + enmZDGDCfgInfo.ZDGDConfigInfoItem.ConfigTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                        "'" + enmZDGDCfgInfo.ResetRemainTime.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                    // The bk insert reuses the parameters bound for this record, so both copies
                    // get identical Account, Total and Remain.
                    dbWriteCmd.ExecuteNonQuery();
                }
                //第3行：释放连接数据库使用的SQLite访问库相关对象
                sqlTran.Commit();
                dbWriteConn.Close();
                }
                //更新全局缓存中的配置信息"更新时间"
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, "添加" + _bizType + "业务类型的多个自动勾单额度配置信息记录时失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return true;
        }
        /// <summary>
        /// Instance bulk insert for plain items, which carry no reset time, so ConfigTime and
        /// ResetRemainTime both get the current time when each statement is built. It has the same
        /// single-transaction, main-plus-bk behavior as the detail overload.
        /// ZDGD_AddConfigInfoItemList calls this overload because its list holds
        /// EtyZDGDConfigInfoItem.
        /// </summary>
        private bool AddZDGDConfigInfoList(string _bizType, List<EtyZDGDConfigInfoItem> _zdgdCfgItemList)
        {
            try
            {
                //第1行：连接数据库使用的SQLite访问库相关对象
                using (SQLiteCommand dbWriteCmd = new SQLiteCommand())
                using (SQLiteConnection dbWriteConn = ISTCfg.OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction sqlTran = dbWriteConn.BeginTransaction())
                {
                dbWriteCmd.Connection = dbWriteConn;
                dbWriteCmd.Transaction = sqlTran;
                //第2行：插入必要的数据
                foreach (EtyZDGDConfigInfoItem enmZDGDCfgInfo in _zdgdCfgItemList)
                {
                    dbWriteCmd.Parameters.Clear();
                    dbWriteCmd.Parameters.AddWithValue("@Account", enmZDGDCfgInfo.Account);
                    dbWriteCmd.Parameters.AddWithValue("@Total", enmZDGDCfgInfo.Total);
                    dbWriteCmd.Parameters.AddWithValue("@Remain", enmZDGDCfgInfo.Remain);
                    //将配置信息写入业务数据库
                    dbWriteCmd.CommandText = "INSERT INTO " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName +
                        " (Account,Total,Remain,EndFlag,ConfigTime,ResetRemainTime) VALUES(" +
                        "@Account," +
                        "@Total," +
                        "@Remain," +
                        "'" + enmZDGDCfgInfo.EndFlag.ToString() + "'," +
                        "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                        "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                    // No check for existing accounts happens here; ZDGD_AddConfigInfoItemList
                    // filters them out before calling.
                    dbWriteCmd.ExecuteNonQuery();
                    //将配置信息写入备份数据库
                    dbWriteCmd.CommandText = "INSERT INTO bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName +
                        " (Account,Total,Remain,EndFlag,ConfigTime,ResetRemainTime) VALUES(" +
                        "@Account," +
                        "@Total," +
                        "@Remain," +
                        "'" + enmZDGDCfgInfo.EndFlag.ToString() + "'," +
                        "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                        "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                    dbWriteCmd.ExecuteNonQuery();
                }
                //第3行：释放连接数据库使用的SQLite访问库相关对象
                sqlTran.Commit();
                dbWriteConn.Close();
                }
                //更新全局缓存中的配置信息"更新时间"
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, "添加" + _bizType + "业务类型的多个自动勾单额度配置信息记录时失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return true;
        }

        //新增自动勾单额度配置项
        private bool AddZDGDConfigInfo(string _bizType, EtyZDGDConfigInfoItem _zdgdCfgItem)
        {
            // Single-record version of the item insert. Per its comment, ResetRemainTime doubles
            // as the setup time, so both time columns get the current time. ZDGD_AddConfigInfoItem
            // calls it only after confirming that the account has no record.
            try
            {
                //第1行：连接数据库使用的SQLite访问库相关对象
                using (SQLiteCommand dbWriteCmd = new SQLiteCommand())
                using (SQLiteConnection dbWriteConn = ISTCfg.OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction sqlTran = dbWriteConn.BeginTransaction())
                {
                dbWriteCmd.Connection = dbWriteConn;
                dbWriteCmd.Transaction = sqlTran;
                dbWriteCmd.Parameters.AddWithValue("@Account", _zdgdCfgItem.Account);
                dbWriteCmd.Parameters.AddWithValue("@Total", _zdgdCfgItem.Total);
                dbWriteCmd.Parameters.AddWithValue("@Remain", _zdgdCfgItem.Remain);
                //第2行：插入必要的数据(注意:ResetRemainTime相当于配置的设置时间,由于资金账户的额度每日会计算重置,所以此值相当于该记录的重置时间/设置时间)
                dbWriteCmd.CommandText = "INSERT INTO " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName +
                    " (Account,Total,Remain,EndFlag,ConfigTime,ResetRemainTime) VALUES(" +
                    "@Account," +
                    "@Total," +
                    "@Remain," +
                    "'" + _zdgdCfgItem.EndFlag.ToString() + "'," +
                    "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                    "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                dbWriteCmd.ExecuteNonQuery();
                //备份
                dbWriteCmd.CommandText = "INSERT INTO bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName +
                    " (Account,Total,Remain,EndFlag,ConfigTime,ResetRemainTime) VALUES(" +
                    "@Account," +
                    "@Total," +
                    "@Remain," +
                    "'" + _zdgdCfgItem.EndFlag.ToString() + "'," +
                    "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                    "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                // The backup insert binds the same three parameters, so the bk row matches the
                // main row apart from the separately computed timestamps.
                dbWriteCmd.ExecuteNonQuery();
                //第3行：释放连接数据库使用的SQLite访问库相关对象
                sqlTran.Commit();
                dbWriteConn.Close();
                }
                //更新全局缓存中的配置信息"更新时间"
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, "添加" + _bizType + "业务类型(资金账户:"+_zdgdCfgItem.Account+")的自动勾单额度配置信息失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return true;
        }
        #endregion

        #region 自动勾单相关接口方法
        //接口规范声明(自动勾单额度)增加接口方法
        /*
         * 参数说明:1.(先)资金账户和(后)增加的自动勾单可用额度的键值对集合,2.业务类型名
         * 返回错误类型:
         * 0 成功(ERR_T_OK为0)
         * 3 传入的业务类型(BizType)值错误(ERR_S_BIZTYPE_REC_CODE_ERR为3)
         * 11 业务执行错误(ERR_S_BIZ_EXE_FAIL为11)
        */
        public RSERV_ERR_TYPE ZDGD_AddRemain(string _bizType, string _account, double _cashToAdd)
        {
            // Caller identity for log messages: the login name and the client address from the
            // remoting call context. Both are read before the try, so an exception here reaches
            // the remote caller instead of becoming an error code.
            string loginName = getISTClientCallerLoginName();
            string rqInfo = CallContext.GetData("ClientIPAddress").ToString();
            // Adds _cashToAdd to an existing account's Remain. The steps run in order: validate
            // the type text, register and prepare the databases, look up the account, then write
            // the sum. The lock is held from registration through the write, so no other method
            // taking the same lock can change this account's Remain between the lookup and the
            // write. Any exception from the helpers is logged and mapped to ERR_S_BIZ_EXE_FAIL.
            try
            {
                //1.检查传入的Bizype值
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(LogLevel.Error, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务的资金账户" + _account + "增加自动勾单可用额度时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.ERR_S_BIZTYPE_REC_CODE_ERR;
                }
                lock (ISTCfg.BizName2ZDGDDataStorInfoDic)
                {
                    //2.确保业务处理必须的相关数据库存在(如果信息项目有更新,并不是重新创建数据库,而是创建新表格)
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(LogLevel.Error, true,
                            "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")为" + _bizType + "业务的资金账户" + _account + "增加自动勾单可用额度时，检查自动勾搭数据库完整性失败。");
                            return RSERV_ERR_TYPE.ERR_S_BIZ_EXE_FAIL;
                    }
                    //3.获取资金账户的自动勾单额度配置信息，检验资金账户是否合法
                    EtyZDGDConfigInfoItem queryDto = new EtyZDGDConfigInfoItem();
                    // An account without a config record gets ERR_CASHACCT_NOT_EXIST; this call
                    // only adds to existing quota and never creates a record.
                    if (!GetZDGDConfigInfo(_bizType, _account, out queryDto))
                    {
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务的资金账户" + _account + "增加自动勾单可用额度时失败,原因:未找到自动勾单额度配置信息");
                        return RSERV_ERR_TYPE.ERR_CASHACCT_NOT_EXIST;
                    }
                    //4.执行增加操作
                    string newRemain = (double.Parse(queryDto.Remain)+_cashToAdd).ToString();
                    // The sum uses double, unlike the decimal in SubCashInZDGDConfigDB. For
                    // example, Remain "500" plus 120.5 gives "620.5", which is passed as text to
                    // SetRemainInZDGDConfigDB. A Remain that is not a number makes double.Parse
                    // throw FormatException, which the catch below maps to ERR_S_BIZ_EXE_FAIL.
                    SetRemainInZDGDConfigDB(_bizType, _account, newRemain);
                }
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务的资金账户" + _account + "增加自动勾单可用额度时失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return RSERV_ERR_TYPE.ERR_S_BIZ_EXE_FAIL;
            }
            return RSERV_ERR_TYPE.ERR_T_OK;
        }

        //接口规范声明(自动勾单额度配置信息项)多个新增接口方法
        /*
         * 参数说明:1.业务类型名 2.自动勾单配置信息项列表
         * 返回错误类型:
         * 0 成功(ERR_T_OK为0)
         * 3 传入的业务类型(BizType)值错误(ERR_S_BIZTYPE_REC_CODE_ERR为3)
         * 11 业务执行错误(ERR_S_BIZ_EXE_FAIL为11)
        */
        public RSERV_ERR_TYPE ZDGD_AddConfigInfoItemList(string _bizType, List<EtyZDGDConfigInfoItem> _zdgdCfgItemList)
        {
            string loginName = getISTClientCallerLoginName();
            string rqInfo = CallContext.GetData("ClientIPAddress").ToString();
            // Bulk version: validates the type, prepares the databases, drops every item whose
            // account already has a record, and inserts the rest in one transaction. Skipped
            // accounts are logged one by one but don't change the result; ERR_T_OK is returned
            // even if every item was skipped.
            try
            {
                //1.检查传入的Bizype值
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(LogLevel.Error, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务设置多个资金账户自动勾单额度配置信息时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.ERR_S_BIZTYPE_REC_CODE_ERR;
                }
                lock (ISTCfg.BizName2ZDGDDataStorInfoDic)
                {
                    //2.确保业务处理必须的相关数据库存在(如果信息项目有更新,并不是重新创建数据库,而是创建新表格)
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")为" + _bizType + "业务设置多个资金账户自动勾单额度配置信息时，检查自动勾搭数据库完整性失败。");
                        return RSERV_ERR_TYPE.ERR_S_BIZ_EXE_FAIL;
                    }
                    // 3.过滤已经存在的配置记录
                    EtyZDGDConfigInfoItem queryDto = new EtyZDGDConfigInfoItem();
                    // Existing items are gathered first and removed in a second loop, because
                    // removing from _zdgdCfgItemList while the foreach enumerates it would throw
                    // InvalidOperationException.
                    List<EtyZDGDConfigInfoItem> existingList = new List<EtyZDGDConfigInfoItem>();
                    foreach (EtyZDGDConfigInfoItem addConfigInfo in _zdgdCfgItemList)
                    {
                        // Each check queries the database, so two items in the list with the same
                        // new account both pass this filter and both reach the insert.
                        if (GetZDGDConfigInfo(_bizType, addConfigInfo.Account, out queryDto))
                        {
                            existingList.Add(addConfigInfo);
                        }
                    }
                    //4.移除已经存在的配置记录
                    foreach (EtyZDGDConfigInfoItem existingInfo in existingList)
                    {
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务设置多个资金账户自动勾单额度配置信息时,资金账号为:" + existingInfo.Account + "的额度配置信息记录已存在，跳过添加该资金账户的额度配置信息");
                        // The passed list itself is shortened. existingList holds the very objects
                        // enumerated from this list, so each Remove finds its item.
                        _zdgdCfgItemList.Remove(existingInfo);
                    }
                    //5.完成剩余配置项的添加
                    AddZDGDConfigInfoList(_bizType, _zdgdCfgItemList);
                    logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")为" + _bizType + "业务设置多个资金账户自动勾单额度配置信息成功");
                }
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务设置多个资金账户自动勾单额度配置信息时失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return RSERV_ERR_TYPE.ERR_S_BIZ_EXE_FAIL;
            }
            return RSERV_ERR_TYPE.ERR_T_OK;
        }

        //接口规范声明(自动勾单额度配置信息项)单个新增接口方法
        /*
         * 参数说明:1.业务类型名 2.自动勾单配置信息项
         * 返回错误类型:
         * 0 成功(ERR_T_OK为0)
         * 3 传入的业务类型(BizType)值错误(ERR_S_BIZTYPE_REC_CODE_ERR为3)
         * 11 业务执行错误(ERR_S_BIZ_EXE_FAIL为11)
         * 25 资金账户自动勾单额度配置记录已存在(ERR_RECORD_ALREADY_EXIST为25)
        */
        public RSERV_ERR_TYPE ZDGD_AddConfigInfoItem(string _bizType, EtyZDGDConfigInfoItem _zdgdCfgItem)
        {
            string loginName = getISTClientCallerLoginName();
            string rqInfo = CallContext.GetData("ClientIPAddress").ToString();
            // Single insert that fails with ERR_RECORD_ALREADY_EXIST when the account already has
            // a record, so repeating a call never overwrites Total or Remain. Success logs the new
            // Remain and Total at Info level.
            try
            {
                //1.检查传入的BizType值
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(LogLevel.Error, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务的资金账户" + _zdgdCfgItem.Account + "设置自动勾单额度时，传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.ERR_S_BIZTYPE_REC_CODE_ERR;
                }
                lock (ISTCfg.BizName2ZDGDDataStorInfoDic)
                {
                    //2.确保业务处理必须的相关数据库存在(如果信息项目有更新,并不是重新创建数据库,而是创建新表格)
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(LogLevel.Error, true, 
                            "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")为" + _bizType + "业务的资金账户"+_zdgdCfgItem.Account+"设置自动勾单额度时，检查自动勾搭数据库完整性失败。");
                            return RSERV_ERR_TYPE.ERR_S_BIZ_EXE_FAIL;
                    }
                    //3.检查记录重复性
                    EtyZDGDConfigInfoItem queryDto = new EtyZDGDConfigInfoItem();
                    // The duplicate check and the insert both happen under the lock, so two
                    // concurrent calls for the same new account through this method cannot both
                    // pass this check.
                    if (GetZDGDConfigInfo(_bizType, _zdgdCfgItem.Account, out queryDto))
                    {
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务的资金账户" + _zdgdCfgItem.Account + "设置自动勾单额度时失败,原因:记录已存在,不允许重复添加");
                        return RSERV_ERR_TYPE.ERR_RECORD_ALREADY_EXIST;
                    }
                    //4.执行添加操作
                    AddZDGDConfigInfo(_bizType, _zdgdCfgItem);
                    logger.PublishMsg(LogLevel.Info, true, "终端用户" + loginName + "(" + CallContext.GetData("ClientIPAddress").ToString() + ")为" + _bizType + "业务的资金账户" + _zdgdCfgItem.Account + "设置自动勾单额度成功,可用额度:" + _zdgdCfgItem.Remain + ",总额度:" + _zdgdCfgItem.Total);
                }
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, true, "终端用户" + loginName + "(" + rqInfo + ")为" + _bizType + "业务的资金账户" + _zdgdCfgItem.Account + "设置自动勾单额度时失败,原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                return RSERV_ERR_TYPE.ERR_S_BIZ_EXE_FAIL;
            }
            return RSERV_ERR_TYPE.ERR_T_OK;
        }
        #endregion
        #endregion

        #region 自动勾单额度(配置)查询相关的服务/辅助方法
        //检查自动勾单记录ID的方法
        //针对自动勾单处理记录的辅助方法
        //直接从数据库查询自动勾单处理信息记录
        // 通过记录ID检查检查当前自动勾单的记录是否已经处理过了
        //如果已经处理过,就不重复处理了(记录已经存在的情况下,可以直接将查到的记录映射到wcfZDGDInfoItem上传回客户端)
        private bool IsZDGDRecordDone(string _bizType,string _id, out EtyZDGDProcInfo _zdgdProcInfo)
        {
            // True when any processing record exists for this ID. The newest record is returned
            // through _zdgdProcInfo, so the caller can reuse it instead of processing again.
            return GetZDGDProcInfo(_bizType, _id, out _zdgdProcInfo);
        }
        /// <summary>
        /// Fetches the newest processing record for an ID from the business type's processing-info
        /// table. Unlike the config lookup, it neither takes the dictionary lock nor checks the
        /// key, so an unregistered business type makes the indexer throw KeyNotFoundException,
        /// which is logged and rethrown.
        /// </summary>
        private bool GetZDGDProcInfo(string _bizType,string _id, out EtyZDGDProcInfo _zdgdProcInfo)
        {
            bool result = false;
            // Assigned up front so the out parameter is already null when no row matches and the
            // loop body never runs.
            _zdgdProcInfo = null;
            try
            {
                //第1行：连接数据库使用的SQLite访问库相关对象
                SQLiteCommand dbReadCmd = new SQLiteCommand();
                SQLiteConnection dbReadConn = ISTCfg.OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizProcInfoFullFileName);
                dbReadCmd.Connection = dbReadConn;
                //第2行：检查当前记录是否已经存在
                //**在插入记录之前,必须确定不存在"同一ID,(1)动作与现有最新记录动作相同,(2)且动作是新增,减扣额度/单边冻结,单边解冻/删除这样的动作组合的记录"
                dbReadCmd.CommandText = "SELECT * FROM " + ISTCfg.BizName2ZDGDDataStorInfoDic[_bizType].BizProcInfoTableName +
                    " WHERE RecordID=@RecordID ORDER BY julianday(ProcTime) DESC LIMIT 1";
                // In the query above, julianday turns the stored ProcTime text into a numeric day
                // count so DESC sorts chronologically, and LIMIT 1 then returns only the newest
                // action for the ID.
                dbReadCmd.Parameters.AddWithValue("@RecordID", _id);
                SQLiteDataReader dbReader = dbReadCmd.ExecuteReader();
                while (dbReader.Read())
                {
                    _zdgdProcInfo = new EtyZDGDProcInfo();
                    _zdgdProcInfo.BizType = _bizType;
                    // ProcAct, ProcAdd, ProcCash, ProcType and ProcUser are copied as strings;
                    // only ProcTime is converted, using Convert.ToDateTime.
                    _zdgdProcInfo.ProcAct = Convert.ToString(dbReader["ProcAct"]);
                    _zdgdProcInfo.ProcAdd = Convert.ToString(dbReader["ProcAdd"]);
                    _zdgdProcInfo.ProcCash = Convert.ToString(dbReader["ProcCash"]);
                    _zdgdProcInfo.ProcTime = Convert.ToDateTime(dbReader["ProcTime"]);
                    _zdgdProcInfo.ProcType = Convert.ToString(dbReader["ProcType"]);
                    _zdgdProcInfo.ProcUser = Convert.ToString(dbReader["ProcUser"]);
                    // RecordID is taken from the argument rather than the row; the WHERE clause
                    // guarantees they match.
                    _zdgdProcInfo.RecordID = _id;
                    result = true;
                    break;
                }
                dbReader.Close();
                //第3行：释放连接数据库使用的SQLite访问库相关对象
                dbReadConn.Close();
                dbReader.Dispose();
                dbReadConn.Dispose();
                dbReadCmd.Dispose();
            }
            catch (Exception exp)
            {
                logger.PublishMsg(LogLevel.Error, "查找" + _bizType + "业务(记录ID:" + _id + ")勾单记录详细信息时失败，原因:" + exp.Message + ",类型:" + exp.GetType().ToString() + ",位置:" + exp.StackTrace);
                throw exp;
            }
            return result;
        }
        #endregion

        #endregion
    }
}

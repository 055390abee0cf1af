/*
 * Keeps a standby gateway in step with its main machine by polling it every ten seconds on a
 * background thread and copying changed configuration and cached voucher data into local storage.
 * StartupThread reads the main machine's address, builds .NET Remoting proxies and starts the
 * loop. StopThread waits for that thread to end once StopSyncData has been set. On each cycle,
 * syncProc_Elapsed checks the remote version, probes the remote modules on a new connection and
 * sets the local clock to the main machine's time when the two differ. It then asks for
 * per-category last-update times and fetches only the categories whose time differs from the one
 * stored here. A status field stored between cycles makes each kind of failure log once instead of
 * every ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.ISTVoucher;
using MISAREN.DCOM.Remoting;
using MISAREN.Log;
namespace MISAREN.DCOM.SyncDCOMMainPC
{
    /// <summary>
    /// Holds only static members, so a process has one sync loop, one set of remote proxies and one
    /// set of remembered update times.
    /// </summary>
    public class SyncDCOMMainPCDataThread
    {

        /// <summary>
        /// The logger is fetched once, when the type is first initialised, from the file task
        /// manager singleton.
        /// </summary>
        private static ILog logger = FileTaskManager.GetInstance().Logger;
        /// <summary>
        /// Set by StartupThread and cleared by StopThread. While null, GetThreadState reports that
        /// no thread exists.
        /// </summary>
        private static Thread SyncDataThread = null;
        /// <summary>
        /// The loop in doSyncThread checks this flag only between cycles. After it is set, the
        /// thread ends only when the running sync and the ten-second sleep after it finish.
        /// </summary>
        public static bool StopSyncData = false;

        /// <summary>
        /// Records the result of the last cycle. A failure branch logs only when the status
        /// changes, so a main machine that stays unreachable writes one entry, not one every ten
        /// seconds.
        /// </summary>
        enum SyncDCOMMainPC_SyncStatus
        {
            /// <summary>
            /// 尚未进行连接
            /// </summary>
            Init,
            /// <summary>
            /// 连接失败
            /// </summary>
            Abort,
            /// <summary>
            /// 成功
            /// </summary>
            Connected,
            /// <summary>
            /// 拒绝
            /// </summary>
            Deny,
            /// <summary>
            /// 查询失败
            /// </summary>
            QueryFailure,
            /// <summary>
            /// 获取失败
            /// </summary>
            GetFailure,
            /// <summary>
            /// 版本错误
            /// </summary>
            VersionError,
            /// <summary>
            /// 其他异常
            /// </summary>
            Other,
        }

        /// <summary>
        /// Starts as Init, so the first cycle that reaches the main machine runs the connection
        /// probes. Any status other than Connected makes the next good cycle run them again.
        /// </summary>
        static SyncDCOMMainPC_SyncStatus syncStatus = SyncDCOMMainPC_SyncStatus.Init;

        /// <summary>
        /// Last-update times already applied locally, one per single-instance category. Starting at
        /// DateTime.MinValue makes the first query trigger a fetch for any category whose remote
        /// time is not MinValue.
        /// </summary>
        static DateTime accountUpdateTime = DateTime.MinValue;
        static DateTime userUpdateTime = DateTime.MinValue;
        static DateTime rtgsUpdateTime = DateTime.MinValue;
        static DateTime rtgsProcUpdateTime = DateTime.MinValue;
        static DateTime zdgdUpdateTime = DateTime.MinValue;
        static DateTime voucherXSDUpdateTime = DateTime.MinValue;
        static DateTime voucherDB3UpdateTime = DateTime.MinValue;
        /// <summary>
        /// Keyed by item.BizName. A missing key counts as changed. The XMLXSD and XMLDB3 cases
        /// share this dictionary, but only one of them is active for a given main-machine version.
        /// </summary>
        static Dictionary<string, DateTime> xmlUpdateTime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Keyed by the DCOM configuration group name from the query, such as DcomCfg_Other_Type.
        /// As above, a missing key forces a fetch.
        /// </summary>
        static Dictionary<string, DateTime> dcomCfgUpdateTime = new Dictionary<string, DateTime>();


        //远程接口
        public static IRemotingService r_service = null;
        /// <summary>
        /// r_service carries the version check, the clock read and the sync query and fetch calls.
        /// These three are used only to probe connectivity on a new connection. All four are null
        /// until StartupThread assigns them.
        /// </summary>
        public static IBIZ r_biz = null;
        public static IISTCfg r_istCfg = null;
        public static IVoucher r_voucher = null;

        /// <summary>
        /// Returns a fixed message while no thread has been created, and otherwise the name of the
        /// current ThreadState value, such as Running or WaitSleepJoin.
        /// </summary>
        public static string GetThreadState()
        {
            string str = "";
            if (SyncDataThread == null)
            {
                str = "线程未生成";
            }
            else
            {
                str = SyncDataThread.ThreadState.ToString();
            }
            return str;
        }

        #region 同步数据线程

        /// <summary>
        /// Thread body. Each cycle runs to completion before the sleep, so cycles never overlap,
        /// and the gap between the start of one cycle and the next is ten seconds plus however long
        /// the sync took.
        /// </summary>
        private static void doSyncThread()
        {
            // The flag is read again after every sleep. Setting it during a cycle lets that cycle
            // finish.
            while (StopSyncData == false)
            {
                syncProc_Elapsed();
                // 10000 milliseconds, a ten-second polling interval.
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// 判断是否为已经数据库改造的时间
        /// </summary>
        /// <param name="_dcomVer"></param>
        /// <returns></returns>
        static bool IsDCOMSQLiteReform(string _dcomVer,bool log)
        {
            // A null or empty version counts as not reformed. The caller then uses the XSD-based
            // voucher and XML categories.
            if (string.IsNullOrEmpty(_dcomVer))
            {
                return false;
            }
            string branchVerEdition = "20241108";
            // Both strings are parsed as long and compared numerically. A version numerically
            // below the threshold is pre-reform and returns false. A version equal to it or above
            // returns true. A non-numeric version makes long.Parse throw, and the exception goes
            // to the caller.
            if (long.Parse(_dcomVer) < long.Parse(branchVerEdition))
            {
                if (log)
                {
                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器版本号为：" + _dcomVer + "，该版本未进行SQLite数据改造。");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 以主用机作为基准，备用机根据主用机的状态进行状态调整
        /// 调整时主用机只要使用正常默认主用状态
        /// 调整时备用机能使用的功能需要置为和主用机一致
        /// 
        /// 调整的时间和主用机备用机时间的原理
        /// 实际使用中一定会保证是主用机和备用机的时间一致
        /// 如有90秒的误差刚好会导致跨天的问题，因此主动调整备用机的系统时间，避免跨天导致的名称的诡异变更
        /// </summary>
        private static void syncProc_Elapsed()
        {
            // All remote and local failures in a cycle end in the catch blocks at the end. None of
            // them escapes to doSyncThread, so the loop keeps running after any error.
            try
            {
                DateTime dateTime = DateTime.MinValue;
                // The first remote call of the cycle. The time it returns is discarded, so its
                // role is to reach the service, and a socket failure here goes straight to the
                // SocketException handler.
                r_service.TestService(out dateTime);
                // The same version string is later passed to IsDCOMSQLiteReform to choose between
                // the XSD and DB3 categories. If it is not numeric, long.Parse throws below and
                // the cycle ends in the general handler with status Other.
                string verCode = r_service.GetISCPLoginMainExeVer();
                string branchVerEdition = "20180315";
                // An older main machine stops the cycle before any data is queried. VersionError
                // is logged once. Because the status is no longer Connected, the probes run again
                // once the main machine reports a newer version.
                if (long.Parse(verCode) < long.Parse(branchVerEdition))
                {
                    //届时会干掉DCOM扫描，此时出不了开始登录的提示内容，因此要提出来且状态要变过来
                    if (SyncDCOMMainPC_SyncStatus.VersionError != syncStatus)
                    {
                        // Setting the status before logging makes the guard above skip this log on
                        // later cycles with the same old version.
                        syncStatus = SyncDCOMMainPC_SyncStatus.VersionError;
                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器数据失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:D-COM网关主用机器程序版本(版本号:" + verCode + ")为" + branchVerEdition + "之前的旧版本，请更新D-COM网关主用机器程序,");
                    }
                    return;
                }

                // Filled by SyncDCOMMainPC_Query. Each entry pairs a category and, for
                // multi-instance categories, a BizName with the main machine's last-update time.
                List<EtySyncDCOMMainPC_QueryInfo> queryList;

                //第一次连接
                if (SyncDCOMMainPC_SyncStatus.Connected != syncStatus)
                {
                    // The status is set before the probes run. If any probe throws, the outer
                    // catch blocks overwrite it with Abort, Deny or Other, and the probes run
                    // again on the next cycle.
                    syncStatus = SyncDCOMMainPC_SyncStatus.Connected;


                    List<EtyBizRecord> root_biz = new List<EtyBizRecord>();
                    // The results of the three probes are discarded. Each call only has to
                    // complete without an exception to show that the matching remote module
                    // answers.
                    r_biz.GetBizRecordList("", out root_biz);//测试业务模块连通性


                    bool lxyg = false;
                    // The same local variable receives all six out values. Only the fact that the
                    // call returns matters here.
                    r_istCfg.GetStep(ISTStepCfgType.MAIN, out lxyg, out lxyg, out lxyg, out lxyg, out lxyg, out lxyg);//测试设置模块连通性
                    List<VoucherInfo> voucher_list = new List<VoucherInfo>();
                    // -1 and two DateTime.MinValue bounds are passed only so the call runs. The
                    // list returned is not used.
                    r_voucher.GetVoucherList(-1, DateTime.MinValue, DateTime.MinValue, out voucher_list);//测试凭证模块连通性
                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:连接D-COM网关主用机器数据成功(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")");
                }

                // Reads the main machine's clock again after the probes, so the value compared
                // below is taken just before the local DateTime.Now.
                dateTime = DateTime.MinValue;
                r_service.TestService(out dateTime);
                DateTime localtime = System.DateTime.Now;

                // One tick is 100 nanoseconds, so 30,000,000 ticks is 3 seconds. For example, if
                // the main machine is 5 seconds ahead, the difference is 50,000,000 ticks, which
                // exceeds the limit, and the local clock is set. A 2-second gap in either
                // direction is left alone.
                if (Math.Abs((dateTime - localtime).Ticks) > 30000000)//30000000(3秒) 10000000(一秒)
                {
                    logger.PublishMsg(LogLevel.Info, "SyncDCOMMainPCLog:当前D-COM网关主用机器的时间为:" + dateTime.ToString() + "，本地时间为:" + localtime.ToString() + "，程序将会把系统时间调整为D-COM网关主用机器时间");
                    // The main machine's time is passed as a yyyyMMddHHmmss string, so the local
                    // clock is set to whole-second precision.
                    ConvFunc.SetLocalTime(dateTime.ToString("yyyyMMddHHmmss"));
                }

                // Only the query call is wrapped here, so a query failure can be told apart from
                // failures while applying data, which are caught per category.
                queryList = new List<EtySyncDCOMMainPC_QueryInfo>();
                try
                {
                    SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_Query(out queryList);
                    // CANNOT_MASTER and any other return code other than OK end the cycle quietly.
                    // The status does not change and nothing is logged, so the query is simply
                    // repeated in ten seconds.
                    if (SYNC_DCOMMainPC_RETURNTYPE.CANNOT_MASTER == qret)
                    {
                        //备用状态 获取主用状态信息
                        return;
                    }
                    else if (SYNC_DCOMMainPC_RETURNTYPE.OK != qret)
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // QueryFailure is not Connected, so the next cycle that gets this far runs the
                    // connection probes again and logs a fresh connected message.
                    syncStatus = SyncDCOMMainPC_SyncStatus.QueryFailure;
                    logger.PublishMsg(LogLevel.Error, "SyncDCOMMainPCLog:查询D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")数据更新时间失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                    return;
                }
                //没有数据更新，不处理
                foreach (EtySyncDCOMMainPC_QueryInfo item in queryList)
                {
                    // Every category follows the same pattern. The category is fetched only when
                    // its stored time differs from item.LastTime, and the stored time is updated
                    // only after the data has been applied. On failure the stored time is kept, so
                    // the same category is retried on the next cycle. Each return inside a case
                    // also skips the remaining entries of queryList until the next cycle. Entry
                    // types with no matching case are ignored.
                    switch (item.QueryType)
                    {
                        case SYNC_DCOMMainPC_TYPE.Account:
                            {
                                // The check is for inequality, not for a newer time. A remote time
                                // earlier than the stored one also triggers a resync.
                                if (0 != DateTime.Compare(accountUpdateTime, item.LastTime))
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据！");

                                        object data = null;
                                        // The empty string is the BizName argument.
                                        // Single-instance categories such as Account do not use
                                        // it.
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.Account, "", out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据失败！");
                                            return;
                                        }

                                        // A null payload with an OK result is treated as nothing
                                        // to apply. The time is recorded so the category is not
                                        // asked for again until the main machine's time changes,
                                        // and the other categories wait for the next cycle.
                                        if (data == null)
                                        {
                                            accountUpdateTime = item.LastTime;
                                            return;
                                        }

                                        // The as cast gives null if the payload is some other
                                        // type. The local save is given whatever results.
                                        EtySyncDCOMMainPC_AccountData accountData = data as EtySyncDCOMMainPC_AccountData;

                                        ISTCfg istCfg = new ISTCfg();
                                        istCfg.Save(accountData);

                                        // Set only after Save has returned. If Save throws, the
                                        // old time stays and the next cycle fetches again.
                                        accountUpdateTime = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据！");

                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.User:
                            {
                                // Same pattern as Account. The payload is a UserDataSet saved
                                // through ISTUserCfg.
                                if (0 != DateTime.Compare(userUpdateTime, item.LastTime))
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据！");

                                        object data = null;
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.User, "", out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据失败！");
                                            return;
                                        }

                                        if (data == null)
                                        {
                                            userUpdateTime = item.LastTime;
                                            return;
                                        }

                                        UserDataSet userData = data as UserDataSet;
                                        ISTUserCfg.Save(userData);
                                        userUpdateTime = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据！");
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.RTGS:
                            {
                                // Same pattern for the RTGS configuration, written through
                                // SaveRTGSCfgFile.
                                if (0 != DateTime.Compare(rtgsUpdateTime, item.LastTime))
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据！");

                                        object data = null;
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.RTGS, "", out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据失败！");
                                            return;
                                        }

                                        if (data == null)
                                        {
                                            rtgsUpdateTime = item.LastTime;
                                            return;
                                        }

                                        RTGSConfigDS rtgsCfg = data as RTGSConfigDS;
                                        ISTManageVoucher.SaveRTGSCfgFile(rtgsCfg);
                                        rtgsUpdateTime = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据！");
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.VoucherXSD:
                            {
                                // Applies only when the main machine is pre-reform, and verCode is
                                // checked first. Against a reformed main machine these entries are
                                // skipped and the VoucherDB3 case handles voucher data instead.
                                if (!IsDCOMSQLiteReform(verCode, false) && 0 != DateTime.Compare(voucherXSDUpdateTime, item.LastTime))
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据！");

                                        object data = null;
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.VoucherXSD, "", out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据失败！");
                                            return;
                                        }

                                        if (data == null)
                                        {
                                            voucherXSDUpdateTime = item.LastTime;
                                            return;
                                        }

                                        VoucherDataSet voucherData = data as VoucherDataSet;
                                        ISTManageVoucher.Save(voucherData);

                                        voucherXSDUpdateTime = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据！");
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.XMLXSD:
                            {
                                // The XSD form of per-business XML data is used only with a
                                // pre-reform main machine. The DB3 form below uses the same
                                // xmlUpdateTime keys.
                                if (!IsDCOMSQLiteReform(verCode, false))
                                {
                                    bool doPrc = false;
                                    // A business name seen for the first time is always fetched,
                                    // whatever its time, because nothing has been stored for it
                                    // yet.
                                    if (!xmlUpdateTime.ContainsKey(item.BizName))
                                    {
                                        doPrc = true;
                                    }
                                    else if (0 != DateTime.Compare(xmlUpdateTime[item.BizName], item.LastTime))
                                    {
                                        doPrc = true;
                                    }
                                    if (doPrc)
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据有更新！");
                                        try
                                        {
                                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据！");

                                            object data = null;
                                            // item.BizName selects which business's cached data
                                            // the main machine returns.
                                            SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.XMLXSD, item.BizName, out data);
                                            if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                            {
                                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据失败！");
                                                return;
                                            }

                                            if (data == null)
                                            {
                                                xmlUpdateTime[item.BizName] = item.LastTime;
                                                return;
                                            }

                                            BizInfo bizInfo = data as BizInfo;
                                            ISTManageBIZ.Save(bizInfo);

                                            xmlUpdateTime[item.BizName] = item.LastTime;
                                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据！");
                                        }
                                        catch (Exception ex)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                            return;
                                        }
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.DCOMCfg:
                            {
                                // Each configuration group has its own entry, so a change in one
                                // group does not refetch the others.
                                bool doPrc = false;
                                if (!dcomCfgUpdateTime.ContainsKey(item.BizName))
                                {
                                    doPrc = true;
                                }
                                else if (0 != DateTime.Compare(dcomCfgUpdateTime[item.BizName], item.LastTime))
                                {
                                    doPrc = true;
                                }
                                if (doPrc)
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + item.BizName + ")有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + item.BizName + ")数据！");

                                        object data = null;
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.DCOMCfg, item.BizName, out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + item.BizName + ")失败！");
                                            return;
                                        }

                                        if (data == null)
                                        {
                                            dcomCfgUpdateTime[item.BizName] = item.LastTime;
                                            return;
                                        }

                                        EtySyncDCOMMainPC_DCOMCfgData dcomCfgData = data as EtySyncDCOMMainPC_DCOMCfgData;

                                        // A group name not listed here applies nothing, but its
                                        // time is still recorded below, so it is not fetched again
                                        // until its time changes.
                                        switch (item.BizName)
                                        {
                                            // The three counts arrive as strings. A value that
                                            // int.Parse rejects throws before Save, so the time is
                                            // not recorded and the group is retried. Setters
                                            // called before the failing parse stay set on the
                                            // singleton without being saved.
                                            case "DcomCfg_LSNum_Type":
                                                ConfigInfoXML.GetInstance().ZJSXLSNum = int.Parse(dcomCfgData.ZJSXLSNum);
                                                ConfigInfoXML.GetInstance().XMLSXLSNum = int.Parse(dcomCfgData.XMLSXLSNum);
                                                ConfigInfoXML.GetInstance().XMLStreamLSNum = int.Parse(dcomCfgData.XMLStreamLSNum);
                                                // Each group writes the configuration to storage
                                                // right after setting its values, so a later failure
                                                // in another group does not undo this one.
                                                ConfigInfoXML.GetInstance().Save();
                                                break;
                                            case "DcomCfg_NetCfg_Type":
                                                ConfigInfoXML.GetInstance().Set_ServerIPAddressConfigValue(dcomCfgData.ServerIpAddressList);
                                                ConfigInfoXML.GetInstance().Save();
                                                break;
                                            case "DcomCfg_XMLCfg_Type":
                                                ConfigInfoXML.GetInstance().Set_XMLSTRMUserInfo(dcomCfgData.XMLSTRMUIUserList);
                                                ConfigInfoXML.GetInstance().Save();
                                                break;
                                            // Mixes int and bool fields. bool.Parse accepts only
                                            // "True" or "False", ignoring case and surrounding
                                            // white space, and throws on any other text, such as
                                            // "1".
                                            case "DcomCfg_Other_Type":
                                                ConfigInfoXML.GetInstance().SendRate = int.Parse(dcomCfgData.SendRate);
                                                ConfigInfoXML.GetInstance().RecvRate = int.Parse(dcomCfgData.RecvRate);
                                                ConfigInfoXML.GetInstance().UseEKey = bool.Parse(dcomCfgData.UseEkey);
                                                ConfigInfoXML.GetInstance().CertMode = int.Parse(dcomCfgData.CertMode);
                                                ConfigInfoXML.GetInstance().IsLogXMLData = bool.Parse(dcomCfgData.IsLogXMLData);
                                                ConfigInfoXML.GetInstance().StoreFileDateCount = int.Parse(dcomCfgData.StoreFileDateCount);
                                                ConfigInfoXML.GetInstance().AutoBackup = bool.Parse(dcomCfgData.AutoBackup);
                                                ConfigInfoXML.GetInstance().AutoDnldMDTypeFile = bool.Parse(dcomCfgData.AutoDnldMDTypeFile);
                                                ConfigInfoXML.GetInstance().Save();
                                                break;
                                        }

                                        // Reached for listed and unlisted group names alike, only
                                        // after every parse and the Save call have succeeded.
                                        dcomCfgUpdateTime[item.BizName] = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + item.BizName + ")！");
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + item.BizName + ")失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.ZDGDCfg:
                            {
                                // Same pattern for the automatic reconciliation configuration,
                                // written through the static ISTCfg.SaveZDGDSyncData.
                                if (0 != DateTime.Compare(zdgdUpdateTime, item.LastTime))
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")自动勾单配置数据有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")自动勾单配置数据！");

                                        object data = null;
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.ZDGDCfg, "", out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")自动勾单配置数据失败！");
                                            return;
                                        }

                                        if (data == null)
                                        {
                                            zdgdUpdateTime = item.LastTime;
                                            return;
                                        }

                                        EtySyncDCOMMainPC_ZDGDCfgData zdgdCfgData = data as EtySyncDCOMMainPC_ZDGDCfgData;
                                        ISTCfg.SaveZDGDSyncData(zdgdCfgData);

                                        zdgdUpdateTime = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")自动勾单配置数据！");

                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")自动勾单配置数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.VoucherDB3:
                            {
                                // The reverse of the VoucherXSD condition. Only a reformed main
                                // machine has its DB3 voucher records fetched. The payload is a
                                // list of EtyInfoRecord.
                                if (IsDCOMSQLiteReform(verCode, false) && 0 != DateTime.Compare(voucherDB3UpdateTime, item.LastTime))
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据！");

                                        object data = null;
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.VoucherDB3, "", out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据失败！");
                                            return;
                                        }

                                        if (data == null)
                                        {
                                            voucherDB3UpdateTime = item.LastTime;
                                            return;
                                        }

                                        List<EtyInfoRecord> vouIRLst = data as List<EtyInfoRecord>;
                                        ISTManageVoucher.Save(vouIRLst);

                                        voucherDB3UpdateTime = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据！");
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.XMLDB3:
                            {
                                // The DB3 counterpart of XMLXSD. The payload is a dictionary from
                                // business name to record list, saved together with item.BizName.
                                if (IsDCOMSQLiteReform(verCode, false))
                                {
                                    bool doPrc = false;
                                    if (!xmlUpdateTime.ContainsKey(item.BizName))
                                    {
                                        doPrc = true;
                                    }
                                    else if (0 != DateTime.Compare(xmlUpdateTime[item.BizName], item.LastTime))
                                    {
                                        doPrc = true;
                                    }
                                    if (doPrc)
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据有更新！");
                                        try
                                        {
                                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据！");

                                            object data = null;
                                            SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.XMLDB3, item.BizName, out data);
                                            if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                            {
                                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据失败！");
                                                return;
                                            }

                                            if (data == null)
                                            {
                                                xmlUpdateTime[item.BizName] = item.LastTime;
                                                return;
                                            }

                                            // A payload of another type becomes null through the
                                            // as cast and is passed on as null.
                                            Dictionary<string, List<EtyInfoRecord>> dicBizNameIRLst = data as Dictionary<string, List<EtyInfoRecord>>;
                                            ISTManageBIZ.Save(dicBizNameIRLst, item.BizName);

                                            xmlUpdateTime[item.BizName] = item.LastTime;
                                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据！");
                                        }
                                        catch (Exception ex)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + item.BizName + "业务(XML指令)上行指令缓存数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                            return;
                                        }
                                    }
                                }
                                break;
                            }
                        case SYNC_DCOMMainPC_TYPE.RTGSPROC:
                            {
                                // Same single-instance pattern for RTGS reconciliation operation
                                // data, written through SaveRTGSProcInfoFile.
                                if (0 != DateTime.Compare(rtgsProcUpdateTime, item.LastTime))
                                {
                                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS勾单操作数据有更新！");
                                    try
                                    {
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS勾单操作数据！");

                                        object data = null;
                                        SYNC_DCOMMainPC_RETURNTYPE qret = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.RTGSPROC, "", out data);
                                        if (qret != SYNC_DCOMMainPC_RETURNTYPE.OK)
                                        {
                                            logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS勾单操作数据失败！");
                                            return;
                                        }

                                        if (data == null)
                                        {
                                            rtgsProcUpdateTime = item.LastTime;
                                            return;
                                        }

                                        List<EtyRTGSProcInfoItem> lstRTGSProcInfoItem = data as List<EtyRTGSProcInfoItem>;
                                        ISTManageVoucher.SaveRTGSProcInfoFile(lstRTGSProcInfoItem);
                                        rtgsProcUpdateTime = item.LastTime;
                                        logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS勾单操作数据！");
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS勾单操作数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                        return;
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException socketEx)
            {
                // Socket errors from any remote call in the cycle, including the first
                // TestService, land here. The connection loss is logged once until some other
                // status replaces Abort.
                if (SyncDCOMMainPC_SyncStatus.Abort != syncStatus)//不是上次状态，打印日志
                {
                    syncStatus = SyncDCOMMainPC_SyncStatus.Abort;
                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:D-COM网关主用机器连接失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:" + socketEx.Message);
                }
            }
            catch (Exception ex)
            {
                // A denied login is recognised only by this exact exception message. Any change to
                // the text on the main machine's side would send it to the Other branch.
                if (ex.Message == "不可以登录到D-COM网关备用机器")
                {
                    if (SyncDCOMMainPC_SyncStatus.Deny != syncStatus)
                    {
                        syncStatus = SyncDCOMMainPC_SyncStatus.Deny;
                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器数据失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:" + ex.Message);
                    }
                    return;
                }
                else if (SyncDCOMMainPC_SyncStatus.Other != syncStatus)
                {
                    // Covers every other exception, including non-numeric version strings and
                    // failures of the connection probes. Repeated failures of this kind log only
                    // once.
                    syncStatus = SyncDCOMMainPC_SyncStatus.Other;
                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器数据失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:" + ex.Message);
                }
                return;
            }
        }
        #endregion

        #region 启动停止线程
        /// <summary>
        /// 程序启动时加载线程
        /// </summary>
        public static int StartupThread()
        {
            // If StopSyncData is already true, nothing is started, since the loop would exit at
            // once. The method returns 0 on every path.
            if (StopSyncData == false)
            {
                // A null, empty or literal "..." address counts as unset, and no thread is
                // started.
                if (string.IsNullOrEmpty(ConfigInfoXML.GetInstance().DCOMMainPCAddress) || string.Compare(ConfigInfoXML.GetInstance().DCOMMainPCAddress, "...") == 0)
                {
                    logger.PublishMsg(LogLevel.Info, "SyncDCOMMainPCLog:未设置D-COM网关主用机器IP地址,停止启动D-COM网关主用机器数据线程");
                    return 0;
                }
                try
                {
                    // Activator.GetObject builds a proxy for the tcp URL from the configured
                    // address, RemotingConfig.RemotingPort and the service name. It does not
                    // contact the server, so an unreachable main machine shows up later as a
                    // SocketException inside syncProc_Elapsed, not here.
                    r_service = (IRemotingService)Activator.GetObject(typeof(IRemotingService), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + RemotingConfig.RemotingPort + "/IRemotingService");
                    r_istCfg = (IISTCfg)Activator.GetObject(typeof(IISTCfg), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + RemotingConfig.RemotingPort + "/IISTCfg");
                    r_voucher = (IVoucher)Activator.GetObject(typeof(IVoucher), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + RemotingConfig.RemotingPort + "/IVoucher");
                    r_biz = (IBIZ)Activator.GetObject(typeof(IBIZ), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + RemotingConfig.RemotingPort + "/IBIZ");
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.Info, "SyncDCOMMainPCLog:创建远程对象(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")失败！原因:" + ex.Message + ",停止启动D-COM网关主用机器数据线程");
                    return 0;
                }
                
                // Each call that passes the checks starts a new thread and stores it in
                // SyncDataThread, replacing any earlier reference.
                SyncDataThread = new Thread(doSyncThread);
                SyncDataThread.Start();

                logger.PublishMsg(LogLevel.Info, "Startup SyncDataThread");
            }
            return 0;
        }

        /// <summary>
        /// 程序结束停止线程
        /// </summary>
        public static int StopThread()
        {
            // Does not itself signal the loop to end. The loop exits only when StopSyncData is
            // true, so that flag has to be set before this call or the wait below keeps going.
            if (SyncDataThread != null)
            {
                logger.PublishMsg(LogLevel.Info, "Stop SyncDataThread,ThreadState:" + SyncDataThread.ThreadState);

                // Polls every 100 ms. The wait can last a full sync cycle plus the ten-second
                // sleep.
                while (SyncDataThread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                // Clearing the reference makes GetThreadState report that no thread exists, and a
                // second StopThread call returns at once.
                SyncDataThread = null;
                logger.PublishMsg(LogLevel.Info, "停止同步DCOM网关主用机器数据线程成功");
            }
            return 0;
        }

        #endregion
    }
}

/*
 * Removes operator permission rows and soft-disables account, bank and fund-map rows in the shared
 * configuration datasets, committing each change under a lock on the dataset before calling
 * SaveOperator or Save. It also registers ISTCfg as a singleton remoting service, optionally
 * creating the TCP channel first. It keeps a per-business step configuration in an encrypted file,
 * writing through a .tmp file and keeping a .bak copy that reads fall back on. A one-second timer
 * runs DailyInit once in the first minute after midnight to reset auto-tick quotas and the
 * process-info database. InitZDGDDB prepares those same databases at startup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MISAREN.Log;
using System.Security.Cryptography;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Common;
using System.Data.Odbc;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Data.Common;
using System.Timers;

namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg : MarshalByRefObject, MISAREN.DCOM.Remoting.IISTCfg
    {
        #region ISTCfg 公有方法

        /**
         * 描述信息：
         * 终端用户删除操作员权限
         * cfgType：
         * 被动划拨权限类型：0-划拨，1-银行账户，2-资金账户，3-查询，4-划拨权限，5-出入金账户, 6-RTGS账户开关
         * Id:资金账户Id，银行账户Id，划拨配置Id
         */
        public RSERV_ERR_TYPE DeleteOperatorRight(ISTCfgType cfgType, int Id)
        {
            // The caller's login name is used only in the log lines of this method.
            string username = getISTClientCallerLoginName();

            // Only four permission types are handled here. Other types, such as bank account or
            // fund account, fall to default and change nothing.
            switch (cfgType)
            {
                // Here Id is a fund account id. DeleteOperatorInquire removes inquiry rows and
                // also voucher rows tied to that account, for every user.
                case ISTCfgType.ISTCfgInquirePrPs:
                    {
                        RSERV_ERR_TYPE tmpRes = DeleteOperatorInquire(Id);
                        logger.PublishMsg(LogLevel.Debug, "终端用户" + username + "删除了资金账户:" + Id + "查询权限，结果：" + tmpRes);
                        return tmpRes;
                    }
                // Here Id is a fund map id. Voucher rows of all users that reference this map are
                // removed.
                case ISTCfgType.ISTCfgPublicVoucherPrPs:
                    {
                        RSERV_ERR_TYPE tmpRes = DeleteOperatorVoucher(Id);
                        logger.PublishMsg(LogLevel.Debug, "终端用户" + username + "删除了1对资金结算账户与银行账户的划拨关系:" + Id + "权限，结果：" + tmpRes);
                        return tmpRes;
                    }
                // Here Id is an RTGS fund account id. The RTGS rows of every user for that account
                // are removed.
                case ISTCfgType.ISTCfgRTGSAccountInquirePrPs:
                    {
                        RSERV_ERR_TYPE tmpRes = DeleteOperatorRTGS(Id);
                        logger.PublishMsg(LogLevel.Debug, "终端用户" + username + "删除了RTGS资金账户:" + Id + "勾单权限，结果：" + tmpRes);
                        return tmpRes;
                    }
                // Here Id is a bank account id. Only voucher rows of type 1 are removed; type 0
                // rows with the same bankACId stay.
                case ISTCfgType.ISTCfgPublicBankAccountPrPs:
                    {
                        RSERV_ERR_TYPE tmpRes = DeleteOperatorBank(Id);
                        logger.PublishMsg(LogLevel.Debug, "终端用户" + username + "删除了银行账户对应的划拨关系:" + Id + "权限，结果：" + tmpRes);
                        return tmpRes;
                    }
                // Unhandled types report Success without touching any dataset.
                default:
                    return RSERV_ERR_TYPE.Success;
            }
  
        }

        /// <summary>
        /// Batch form of DeleteOperatorRight. Each id is deleted by a separate call, so each id
        /// takes the lock and calls SaveOperator once. The caller's name is fetched but not used in
        /// these log lines.
        /// </summary>
        public RSERV_ERR_TYPE DeleteOperatorRightList(ISTCfgType cfgType, List<int> IdList)
        {
            string username = getISTClientCallerLoginName();

            // Starting from Success means an empty IdList returns Success. Otherwise the method
            // returns the result of the last id processed, and earlier results appear only in the
            // log.
            RSERV_ERR_TYPE tmpRes = RSERV_ERR_TYPE.Success;
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgInquirePrPs:
                    {
                        // Ids are processed in list order. A duplicate id simply finds no rows the
                        // second time and still saves.
                        foreach (int id in IdList)
                        {
                            tmpRes = DeleteOperatorInquire(id);
                            logger.PublishMsg(LogLevel.Debug, "终端用户删除了资金账户:" + id + "查询权限，结果：" + tmpRes);
                        }
                        return tmpRes;
                    }
                case ISTCfgType.ISTCfgPublicVoucherPrPs:
                    {
                        
                        foreach (int id in IdList)
                        {
                            tmpRes = DeleteOperatorVoucher(id);
                            logger.PublishMsg(LogLevel.Debug, "终端用户删除了1对资金结算账户与银行账户的划拨关系:" + id + "权限，结果：" + tmpRes);
                        }
                        return tmpRes;
                    }
                case ISTCfgType.ISTCfgRTGSAccountInquirePrPs:
                    {
                        foreach (int id in IdList)
                        {
                            tmpRes = DeleteOperatorRTGS(id);
                            logger.PublishMsg(LogLevel.Debug, "终端用户删除了RTGS资金账户:" + id + "勾单权限，结果：" + tmpRes);
                        }
                        return tmpRes;
                    }
                case ISTCfgType.ISTCfgPublicBankAccountPrPs:
                    {
                        foreach (int id in IdList)
                        {
                            tmpRes = DeleteOperatorBank(id);
                            logger.PublishMsg(LogLevel.Debug, "终端用户删除了银行账户对应的划拨关系:" + id + "权限，结果：" + tmpRes);
                        }
                        return tmpRes;
                    }
                default:
                    return RSERV_ERR_TYPE.Success;
            }
        }

        /// <summary>
        /// Removes every user's voucher permissions of type 1 for one bank account. Matching rows
        /// are gathered in a list first, because removing rows inside the foreach would change the
        /// row collection being enumerated.
        /// </summary>
        public RSERV_ERR_TYPE DeleteOperatorBank(int Id)
        {
            // The same lock on cfgOperatorDataSet guards every method that edits operator rows.
            // Interleaved edits from concurrent remoting calls are therefore serialized.
            lock (cfgOperatorDataSet)
            {
                //删除银行账户具体权限
                ArrayList bankPrList = new ArrayList();
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow row in cfgOperatorDataSet.OperatorVoucher)
                {
                    //类型为银行账户且，id为传入Id
                    if (row.type == 1 && row.bankACId == Id)
                    {
                        bankPrList.Add(row);
                    }
                }
                for (int i = 0; i < bankPrList.Count; i++)
                {
                    cfgOperatorDataSet.OperatorVoucher.RemoveOperatorVoucherRow((ISTCfgOperatorDataSet.OperatorVoucherRow)bankPrList[i]);
                }
                // AcceptChanges commits the removals so the table has no pending changes when
                // SaveOperator runs. SaveOperator is still called when no row matched.
                cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                this.SaveOperator();
            }
            return RSERV_ERR_TYPE.Success;
        }
        //RTGS账户权限
        public RSERV_ERR_TYPE DeleteOperatorRTGS(int Id)
        {
            lock (cfgOperatorDataSet)
            {
                //删除RTGS账户具体权限
                ArrayList rPrList = new ArrayList();
                foreach (ISTCfgOperatorDataSet.OperatorRTGSRow row in cfgOperatorDataSet.OperatorRTGS)
                {
                    //账户id为传入Id
                    if (row.accountId == Id)
                    {
                        rPrList.Add(row);
                    }
                }
                for (int i = 0; i < rPrList.Count; i++)
                {
                    cfgOperatorDataSet.OperatorRTGS.RemoveOperatorRTGSRow((ISTCfgOperatorDataSet.OperatorRTGSRow)rPrList[i]);
                }
                cfgOperatorDataSet.OperatorRTGS.AcceptChanges();
                this.SaveOperator();
            }
            return RSERV_ERR_TYPE.Success;
        }

        /// <summary>
        /// Clears all permissions tied to one fund account in two passes over two tables. The first
        /// pass removes inquiry rows. The second removes voucher rows whose accountId matches, or
        /// whose type is 0 and bankACId matches. For example, Id 7 removes a voucher row with
        /// accountId 7 and a type 0 row with bankACId 7, but keeps a type 1 row with bankACId 7.
        /// </summary>
        public RSERV_ERR_TYPE DeleteOperatorInquire(int Id)
        {
            lock (cfgOperatorDataSet)
            {
                // The list is cleared and reused for the voucher pass. It is typed as ArrayList
                // because it holds rows from both tables.
                ArrayList IQPrList = new ArrayList();

                //删除查询具体权限
                foreach (ISTCfgOperatorDataSet.OperatorInquireRow row in cfgOperatorDataSet.OperatorInquire)
                {
                    //类型为资金账户且，id为传入Id
                    if (row.accountId == Id)
                    {
                        IQPrList.Add(row);
                    }
                }
                //先删除查询具体权限
                for (int i = 0; i < IQPrList.Count; i++)
                {
                    cfgOperatorDataSet.OperatorInquire.RemoveOperatorInquireRow((ISTCfgOperatorDataSet.OperatorInquireRow)IQPrList[i]);
                }
                // The inquiry table is committed before the voucher pass starts. Both tables are
                // then saved by the single SaveOperator call below.
                cfgOperatorDataSet.OperatorInquire.AcceptChanges();

                IQPrList.Clear();
                //删除划拨具体权限
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow row in cfgOperatorDataSet.OperatorVoucher)
                {
                    //类型为资金账户且，id为传入Id
                    if (row.accountId == Id)
                    {
                        IQPrList.Add(row);
                    }
                    // type为“0”资金划拨并且bankACId是传入Id
                    else if ( row.type == 0 && row.bankACId == Id) 
                    {
                        IQPrList.Add(row);
                    }
                }
                for (int i = 0; i < IQPrList.Count; i++)
                {
                    cfgOperatorDataSet.OperatorVoucher.RemoveOperatorVoucherRow((ISTCfgOperatorDataSet.OperatorVoucherRow)IQPrList[i]);
                }
                cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                this.SaveOperator();
                // Returning inside the lock is fine; the lock is released as the method exits.
                return RSERV_ERR_TYPE.Success;
            }
        }

        /// <summary>
        /// Removes the voucher permissions of all users for one fund map. Matching is on fundMapId
        /// only, whatever the row's type.
        /// </summary>
        public RSERV_ERR_TYPE DeleteOperatorVoucher(int Id)
        {
            lock (cfgOperatorDataSet)
            {
                ArrayList VCPrList = new ArrayList();

                //删除具体权限
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow row in cfgOperatorDataSet.OperatorVoucher)
                {
                    //划拨配置id为传入Id
                    if (row.fundMapId == Id)
                    {
                        VCPrList.Add(row);
                    }
                }
                //先删除具体权限
                for (int i = 0; i < VCPrList.Count; i++)
                {
                    cfgOperatorDataSet.OperatorVoucher.RemoveOperatorVoucherRow((ISTCfgOperatorDataSet.OperatorVoucherRow)VCPrList[i]);
                }
                cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                this.SaveOperator();
                return RSERV_ERR_TYPE.Success;
            }
        }

        /**
  * 描述信息：
  * 删除用户名对应的用户角色
  * 当删除用户时，本接口被调用
  * 返回结果：
  * 成功RSERV_ERR_TYPE.Success
  */
        public RSERV_ERR_TYPE DeleteOperatorRight(string username)
        {
            lock (cfgOperatorDataSet)
            {
                ArrayList OPPrList = new ArrayList();
                //删除划拨具体权限
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow row in cfgOperatorDataSet.OperatorVoucher)
                {
                    // Rows with enabled false are kept, so disabled permission rows of the deleted
                    // user stay in the dataset.
                    if (row.username == username && row.enabled == true)
                    {
                        OPPrList.Add(row);
                    }
                }
                for (int i = 0; i < OPPrList.Count; i++)
                {
                    cfgOperatorDataSet.OperatorVoucher.RemoveOperatorVoucherRow((ISTCfgOperatorDataSet.OperatorVoucherRow)OPPrList[i]);
                }

                OPPrList.Clear();

                //删除查询具体权限
                foreach (ISTCfgOperatorDataSet.OperatorInquireRow row in cfgOperatorDataSet.OperatorInquire)
                {
                    //用户名为传入的用户名，同时可用标识为可用，说明该条纪录可用
                    if (row.username == username && row.enabled == true)
                    {
                        OPPrList.Add(row);
                    }
                }
                for (int i = 0; i < OPPrList.Count; i++)
                {
                    cfgOperatorDataSet.OperatorInquire.RemoveOperatorInquireRow((ISTCfgOperatorDataSet.OperatorInquireRow)OPPrList[i]);
                }

                // Both tables are committed together at the end, so removals from the first pass
                // stay pending until here.
                cfgOperatorDataSet.OperatorInquire.AcceptChanges();
                cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                this.SaveOperator();
            }
            // Logged after the lock is released, so the log call does not extend the time the
            // dataset is held.
            logger.PublishMsg(LogLevel.Debug, "删除" + username + "，从而删除该用户的所有操作权限配置");
            return RSERV_ERR_TYPE.Success;
        }

        /*
 * 删除指定账户信息
 * 方法说明：将该资金账户及其相关联的划拨配置信息置为非可用
 * 成功之后返回Success
 */
        private RSERV_ERR_TYPE DeleteAccount(int accountId)
        {
            ISTCfgDataSet.AccountRow accountRow = FindAccountById(accountId);

            //修改资金账户配置信息
            lock (cfgDataSet)
            {
                //定位账户信息
                if (accountRow != null)
                {
                    // Only the Account table is committed here. Fund rows changed below get no
                    // AcceptChanges call before Save.
                    accountRow.enabled = false;
                    cfgDataSet.Account.AcceptChanges();
                }
                //定位划拨配置信息
                foreach (ISTCfgDataSet.FundRow fundRow in cfgDataSet.Fund)
                {
                    //将fundAccountId等于要操作的账户标识位置的数据标识非可用
                    if (fundRow.accountId == accountId && fundRow.enabled == true)
                    {
                        fundRow.enabled = false;
                    }
                    //将TYPE为批量账户划拨，委托账户划拨，出入金账户划拨，并且bankAccountId等于要操作的账户标识位置的数据标识非可用
                    else if (fundRow.type == 0 || fundRow.type == 2 || fundRow.type == 3)
                    {
                        if (fundRow.bankACId == accountId && fundRow.enabled == true)
                        {
                            fundRow.enabled = false;
                        }
                    }
                }
                // Save runs even when the account was not found, because the fund scan may still
                // have changed rows.
                this.Save();
            }

            return RSERV_ERR_TYPE.Success;
        }

        /*
         * 删除指定银行账户
         * 成功之后返回Success
         */
        private RSERV_ERR_TYPE DeleteBankAC(int bankACId)
        {
            // 修改银行账户配置信息
            ISTCfgDataSet.BankRow bankRow = FindBankACById(bankACId);

            lock (cfgDataSet)
            {
                //定位账户信息
                if (bankRow != null)
                {
                    bankRow.enabled = false;
                    cfgDataSet.Bank.AcceptChanges();
                }
                //定位划拨配置信息
                foreach (ISTCfgDataSet.FundRow fundRow in cfgDataSet.Fund)
                {
                    //将TYPE为银行账户，并且bankAccountId等于要操作的账户标识位置的数据标识非可用
                    if (fundRow.type == 1 && fundRow.bankACId == bankACId && fundRow.enabled == true)
                    {
                        fundRow.enabled = false;
                    }
                }
                // As in DeleteAccount, Save follows the Fund changes with no AcceptChanges call on
                // the Fund table.
                this.Save();
            }

            return RSERV_ERR_TYPE.Success;
        }

        /*
 * 删除指定划拨配置信息
 * 成功之后返回Success
 */
        private RSERV_ERR_TYPE DeleteFundMap(int fundMapId)
        {// 修改划拨配置信息
            ISTCfgDataSet.FundRow fundRow = FindFundMapById(fundMapId);
            lock (cfgDataSet)
            {
                //将划拨配置信息标志位为非可用
                if (fundRow != null)
                {
                    fundRow.enabled = false;
                    cfgDataSet.Fund.AcceptChanges();
                }

                this.Save();
            }

            return RSERV_ERR_TYPE.Success;
        }

        /*
 * 删除指定操作员的RTGS账户权限
 * 成功之后返回Success
 */
        private RSERV_ERR_TYPE DeleteOperatorRTGS(string username, int accountId)
        {
            ISTCfgOperatorDataSet.OperatorRTGSRow RtgsPr = FindOperatorRTGSById(username, accountId);

            //修改操作用户配置信息
            lock (cfgOperatorDataSet)
            {
                if (RtgsPr != null)
                {
                    cfgOperatorDataSet.OperatorRTGS.RemoveOperatorRTGSRow(RtgsPr);
                }
                cfgOperatorDataSet.OperatorRTGS.AcceptChanges();
                this.SaveOperator();
            }

            return RSERV_ERR_TYPE.Success;
        }

        /*
 * 删除指定操作员的资金账户查询权限
 * 成功之后返回Success
 */
        private RSERV_ERR_TYPE DeleteOperatorInquire(string username, int accountId)
        {
            ISTCfgOperatorDataSet.OperatorInquireRow InquirePr = FindOperatorInquireById(username, accountId);

            //修改操作用户配置信息
            lock (cfgOperatorDataSet)
            {
                if (InquirePr != null)
                {
                    cfgOperatorDataSet.OperatorInquire.RemoveOperatorInquireRow(InquirePr);
                }
                cfgOperatorDataSet.OperatorInquire.AcceptChanges();
                this.SaveOperator();
            }

            return RSERV_ERR_TYPE.Success;
        }

/*
 * 删除指定划拨权限
 * 成功之后返回Success
 */
        private RSERV_ERR_TYPE DeleteOperatorVoucher(string username, int fundMapId)
        {// 修改划拨配置信息
            ISTCfgOperatorDataSet.OperatorVoucherRow VoucherPr = FindOperatorVoucherById(username, fundMapId);
            //修改操作用户配置信息
            lock (cfgOperatorDataSet)
            {
                //删除划拨权限
                if (VoucherPr != null)
                {
                    cfgOperatorDataSet.OperatorVoucher.RemoveOperatorVoucherRow(VoucherPr);
                    cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                }
                
                this.SaveOperator();
            }


            return RSERV_ERR_TYPE.Success;
        }

        #endregion

        /// <summary>
        /// Registers the service type only and creates no channel, so a channel must already be
        /// registered for clients to reach it. Failures are logged as Fatal and not rethrown.
        /// </summary>
        public static void StartupRemotingServer()
        {
            //建立服务器通道
            try
            {
                // Singleton mode makes one ISTCfg instance serve every client call. That is why
                // the instance methods above lock the shared datasets.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ISTCfg), "IISTCfg", WellKnownObjectMode.Singleton);
            }
            catch (System.Exception e)
            {
                logger.PublishMsg(LogLevel.Fatal, true, "启动ISTCfg服务器失败，原因:" + e.Message + "(" + e.Message + "类型异常)" + "位置:" + e.StackTrace);
            }
        }
        /// <summary>
        /// When _channel is null, this overload builds and registers a TCP channel on
        /// RemotingConfig.RemotingPort using the class's client and server providers, then
        /// registers the service. It returns the channel so the caller can keep it. On an exception
        /// the returned value is whatever _channel held at that point.
        /// </summary>
        public static TcpChannel StartupRemotingServer(TcpChannel _channel)
        {
            //建立服务器通道
            try
            {
                if (_channel == null)
                {
                    // TypeFilterLevel.Low limits remoting deserialization to the basic type set.
                    serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                    //Create a hash table for channel properties
                    Hashtable ObjectPropertiesList = new Hashtable();
                    ObjectPropertiesList["port"] = MISAREN.DCOM.Entity.RemotingConfig.RemotingPort; //determine channel port

                    //Create the channel with the properties, the Client Provider, and the Server Provider
                    _channel = new TcpChannel(ObjectPropertiesList, clientProvider, serverProvider);

                    // Registers a channel
                    ChannelServices.RegisterChannel(_channel, false);
                }

                // 建立Remoting服务器
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ISTCfg), "IISTCfg", WellKnownObjectMode.Singleton);
            }
            catch (System.Exception e)
            {
                logger.PublishMsg(LogLevel.Fatal, true, "启动ISTCfg服务器失败，原因:" + e.Message + "(" + e.Message + "类型异常)" + "位置:" + e.StackTrace);
            }
            
            return _channel;
        }

        /*
* 功能：资金交收客户端初始化本地流程定制的配置文件
*出错信息：无
* 
*/
        private static void InitStepCfg()
        {
            if (!File.Exists(StepCfgFile) && !File.Exists(StepCfgFile + ".bak"))
            {
                // Layout: four section headers, each followed by six lines in the order fill,
                // check, auth, send, copy-fill, resend. ReadStepConfigFile and SaveStep use the
                // same order. "1" means the step is on, so a new file enables every step.
                FileStream _stepCfgFile = File.Open(StepCfgFile, FileMode.Create, FileAccess.Write);
                StreamWriter writer = GlobalCrypt.getCrytWriter(_stepCfgFile);
                writer.WriteLine("[资金交收]");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("[登记存管]");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("[清算交收]");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("[港股通]");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.WriteLine("1");
                writer.Close();
                _stepCfgFile.Close();
                // Records the change time in the shared GlobalBuffer. SaveStep does the same.
                GlobalBuffer.GetInstance().AccountCfgUpdateTime = System.DateTime.Now;
            }
        }

        /*
         * 功能：设置流程定制，本方法被资金交收客户端调用,
         * 参数：
         * stepCfgType: 流程定制所属的业务类型
         * stepFill=填单，stepCheck=复核，stepAuth=授权，stepSend=发送，copyFill=复制填单，stepReSend=发送重传
         * 返回值：成功返回Success
        */
        public RSERV_ERR_TYPE SaveStep(ISTStepCfgType stepCfgType, bool stepFill, bool stepCheck, bool stepAuth, bool stepSend, bool copyFill, bool stepReSend)
        {

            // InitStepCfg guarantees there is a file to open. If only the .bak exists, the open
            // below throws, because no main file was created.
            InitStepCfg();

            // 可靠(二次)设置
            FileStream newStepCfgFile = File.Open(StepCfgFile + ".tmp", FileMode.Create, FileAccess.Write);
            StreamWriter newStreamWriter = GlobalCrypt.getCrytWriter(newStepCfgFile);
            FileStream oldStepCfgFile = File.Open(StepCfgFile, FileMode.Open, FileAccess.Read);
            StreamReader oldStreamReader = GlobalCrypt.getCrytReader(oldStepCfgFile);
            string line = null;
            bool read = false;

            while ((line = oldStreamReader.ReadLine()) != null)
            {
                // Contains is used, so a header line matches even with extra text around the
                // bracketed name. Only the header that belongs to stepCfgType starts a
                // replacement.
                if ((line.Contains("[资金交收]") && stepCfgType == ISTStepCfgType.ASTCfg)
                    || (line.Contains("[登记存管]") && stepCfgType == ISTStepCfgType.RSTCfg)
                    || (line.Contains("[清算交收]") && stepCfgType == ISTStepCfgType.TSTCfg)
                    || (line.Contains("[港股通]") && stepCfgType == ISTStepCfgType.HKSTCfg)
                    )
                {
                    // The header itself is copied verbatim.
                    read = true;
                    newStreamWriter.WriteLine(line);
                    continue;
                }
                else if (read)
                {
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        // The old value is discarded whatever it held; only its presence matters.
                        line = stepFill ? 1.ToString() : 0.ToString();
                    }
                    newStreamWriter.WriteLine(line);

                    // Each further old value is read and dropped before its replacement is
                    // written. If the file ends early the loop stops, leaving the section with
                    // fewer than six lines.
                    line = oldStreamReader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        line = stepCheck ? 1.ToString() : 0.ToString();
                    }
                    newStreamWriter.WriteLine(line);

                    line = oldStreamReader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        line = stepAuth ? 1.ToString() : 0.ToString();
                    }
                    newStreamWriter.WriteLine(line);

                    line = oldStreamReader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        line = stepSend ? 1.ToString() : 0.ToString();
                    }
                    newStreamWriter.WriteLine(line);

                    line = oldStreamReader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        line = copyFill ? 1.ToString() : 0.ToString();
                    }
                    newStreamWriter.WriteLine(line);

                    line = oldStreamReader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        line = stepReSend ? 1.ToString() : 0.ToString();
                    }
                    newStreamWriter.WriteLine(line);
                    // Clearing read lets the loop continue copying the remaining sections
                    // unchanged. ReadStepConfigFile, by contrast, stops at this point.
                    read = false;
                }
                else
                {
                    newStreamWriter.WriteLine(line);
                }
            }

            // Every handle is closed before the files are moved. An open handle would make the
            // delete or move fail.
            newStreamWriter.Close();
            oldStreamReader.Close();
            newStepCfgFile.Close();
            oldStepCfgFile.Close();

            // The main file is deleted first because File.Move throws when the destination already
            // exists.
            File.Delete(StepCfgFile);
            File.Move(StepCfgFile + ".tmp", StepCfgFile);
            try
            {
                // Failures while refreshing the backup are ignored; the main file has already been
                // updated.
                File.Delete(StepCfgFile + ".bak");
                File.Copy(StepCfgFile, StepCfgFile + ".bak", true);
            }
            catch (Exception) { }

            GlobalBuffer.GetInstance().AccountCfgUpdateTime = DateTime.Now;


            return RSERV_ERR_TYPE.Success;
        }

        /// <summary>
        /// Reads the six flags of one section. All flags start as true, so flags for a missing
        /// section, or lines past the end of a short section, stay true. Only a line equal to "1"
        /// gives true; "0" or any other text gives false. Open and decryption exceptions propagate,
        /// and the method returns true whenever it completes.
        /// </summary>
        private bool ReadStepConfigFile(string _fileName, ISTStepCfgType stepCfgType, out bool stepFill, out bool stepCheck, out bool stepAuth, out bool stepSend, out bool copyFill, out bool stepReSend)
        {
            FileStream stepCfgFile = File.Open(_fileName, FileMode.Open, FileAccess.Read);
            StreamReader reader = GlobalCrypt.getCrytReader(stepCfgFile);
            string line = null;
            bool read = false;
            // Example: if the section has only three lines before the end of the file, stepFill,
            // stepCheck and stepAuth come from the file, while stepSend, copyFill and stepReSend
            // stay true.
            stepFill = copyFill = stepCheck = stepAuth = stepSend = stepReSend = true;
            while ((line = reader.ReadLine()) != null)
            {
                if ((line.Contains("[资金交收]") && stepCfgType == ISTStepCfgType.ASTCfg)
                    || (line.Contains("[登记存管]") && stepCfgType == ISTStepCfgType.RSTCfg)
                    || (line.Contains("[清算交收]") && stepCfgType == ISTStepCfgType.TSTCfg)
                    || (line.Contains("[港股通]") && stepCfgType == ISTStepCfgType.HKSTCfg)
                    )
                {
                    read = true;
                    continue;
                }
                else if (read)
                {
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        stepFill = line.Equals("1");
                    }

                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        stepCheck = line.Equals("1");
                    }

                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        stepAuth = line.Equals("1");
                    }

                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        stepSend = line.Equals("1");
                    }

                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        copyFill = line.Equals("1");
                    }

                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    else
                    {
                        stepReSend = line.Equals("1");
                    }
                    read = false;
                    // Reading stops after the requested section; later sections are not scanned.
                    break;
                }
            }

            reader.Close();
            stepCfgFile.Close();



            return true;
        }

        /*
       * 功能：读取流程定制，本方法被资金交收客户端调用
       * 参数说明：
       *stepCfgType: 流程定制所属的业务类型
       *stepFill=填单，stepCheck=复核，stepAuth=授权，stepSend=发送，copyFill=复制填单，stepReSend=发送重传
       *返回参数：Success
       * */
        public RSERV_ERR_TYPE GetStep(ISTStepCfgType stepCfgType, out bool stepFill, out bool stepCheck, out bool stepAuth, out bool stepSend, out bool copyFill, out bool stepReSend)
        {
            InitStepCfg();

            try
            {
                ReadStepConfigFile(StepCfgFile, stepCfgType, out stepFill, out stepCheck, out stepAuth, out stepSend, out copyFill, out stepReSend);
                try
                {
                    // After a good read, a missing backup is recreated from the main file. Failure
                    // to recreate it is only logged at Warn.
                    if (!File.Exists(StepCfgFile + ".bak"))
                    {
                        File.Copy(StepCfgFile, StepCfgFile + ".bak", true);
                        logger.PublishMsg(LogLevel.Warn, "从主用终端流程定制配置信息文件中恢复备用终端流程定制配置信息文件ISTStepCfg.cfg.bak成功");
                    }
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.Warn, "从主用终端流程定制配置信息文件中恢复备用终端流程定制配置信息文件ISTStepCfg.cfg.bak失败，原因：" + ex.Message + "，类型：" + ex.GetType().ToString() + "，位置：" + ex.StackTrace);
                }
                return RSERV_ERR_TYPE.Success;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.Fatal, "读取主用终端流程定制配置信息文件ISTStepCfg.cfg失败，原因：" + e.Message + "，类型：" + e.GetType().ToString() + "，位置：" + e.StackTrace);
                // 读取出错了, 试图从备份文件中恢复
                ReadStepConfigFile(StepCfgFile + ".bak", stepCfgType, out stepFill, out stepCheck, out stepAuth, out stepSend, out copyFill, out stepReSend);
                try
                {
                    // Restoring the main file is best effort. A failed copy is logged, and the
                    // values already read from the .bak are still returned.
                    File.Copy(StepCfgFile + ".bak", StepCfgFile, true);
                    logger.PublishMsg(LogLevel.Warn, "从备用终端流程定制配置信息文件中恢复主用终端流程定制配置信息文件ISTStepCfg.cfg成功");
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.Warn, "从备用终端流程定制配置信息文件中恢复主用终端流程定制配置信息文件ISTStepCfg.cfg失败，原因：" + ex.Message + "，类型：" + ex.GetType().ToString() + "，位置：" + ex.StackTrace);
                }
                return RSERV_ERR_TYPE.Success;
            }

        }

        /***************************************************
         * 功能描述：D-COM网关跨日初始化定时器触发的处理 
         * 方法参数：无 
         * 方法返回：无 
         * ************************************************/
        private static void dailyInitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (hasDailyInit)
                {
                    //检查是否00:00～00:01的时间段，若是则触发跨日
                    if (DateTime.Now.Hour == 0 && DateTime.Now.Minute == 0)
                    {
                        // hasDailyInit is held as an object, so it is cast to bool to read it.
                        if (!(bool)hasDailyInit)
                        {
                            //触发各个模块的每日初始化
                            DailyInit();
                            logger.PublishMsg(LogLevel.Debug, "D-COM网关跨天重置D-COM业务终端ISTCfg数据");
                            hasDailyInit = true;
                        }
               
                    }
                    else if (DateTime.Now.Hour == 0 && DateTime.Now.Minute == 1)
                    {
                        hasDailyInit = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                string str = ex.Message;
            }
        }

        /***************************************************
        * 功能描述：D-COM网关每日跨日初始化
        * 方法参数：无
        * 方法返回：无
        * 补充说明：根据定时器（每天00:00～00:01之间，判断是否开启每日跨日初始化）
        * ************************************************/
        private static void DailyInit()
        {
            try
            {
                //置更新时间
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = System.DateTime.Now;

                //重置自动勾单配置信息数据库可用额度
                ResetRemainOfZDGDConfigDB();

                //重置自动勾单过程信息数据库
                ResetZDGDProcInfoDB();

            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.Fatal, "ISTCfg模块跨天初始化失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
            }
        } 
        
        /***************************************************
        * 功能描述：重置自动勾单过程信息数据库
        * 方法参数：无
        * 方法返回：无
        * ************************************************/
        private static void ResetZDGDProcInfoDB()
        {
            try
            {
                //判断自动勾单过程信息数据库是否可用
                if (IsZDGDProcInfoDBAvailabe())
                {
                    ReplenishTablesOfZDGDProcInfoDB(BizName2ZDGDDataStorInfoDic);

                }
                else
                {
                    CreateZDGDProcInfoDB(BizName2ZDGDDataStorInfoDic);
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.Fatal, "重置自动勾单信息数据库失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
            }
        }

        /***************************************************
        * 功能描述：重置自动勾单配置信息数据库可用额度
        * 方法参数：无
        * 方法返回：无
        * ************************************************/
        private static void ResetRemainOfZDGDConfigDB()
        {
            try
            {
                // dt_now is taken once, so all rows are compared against the same date even if the
                // loop runs past midnight.
                DateTime dt_now = System.DateTime.Now;
                foreach (KeyValuePair<string, EtyZDGDDataStoreInfo> pair in BizName2ZDGDDataStorInfoDic)
                {
                    List<EtyZDGDConfigInfoDetail> cfgDetailList = new List<EtyZDGDConfigInfoDetail>();
                    // A business whose quota list fails to load is skipped, and the loop goes on
                    // to the others.
                    if (GetZDGDConfigInfoList(pair.Value.BizName, out cfgDetailList))
                    {
                        foreach (EtyZDGDConfigInfoDetail cfgDetailItem in cfgDetailList)
                        {
                            if (dt_now.Year != cfgDetailItem.ResetRemainTime.Year || dt_now.Month != cfgDetailItem.ResetRemainTime.Month || dt_now.Day != cfgDetailItem.ResetRemainTime.Day)
                            {
                                ResetRemainInZDGDConfigDB(cfgDetailItem.ZDGDConfigInfoItem.BizType, cfgDetailItem.ZDGDConfigInfoItem.Account, cfgDetailItem.ZDGDConfigInfoItem.Total);

                                // Remain is logged with the Total value because the reset sets
                                // Remain to Total.
                                logger.PublishMsg(LogLevel.Debug, "跨天重置自动勾单额度配置信息,业务类型:"
                                    + cfgDetailItem.ZDGDConfigInfoItem.BizType + ",Account:"
                                    + cfgDetailItem.ZDGDConfigInfoItem.Account + ",Total:" + cfgDetailItem.ZDGDConfigInfoItem.Total
                                    + ",Remain:" + cfgDetailItem.ZDGDConfigInfoItem.Total + ",End:false");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.Fatal, "重置所有的自动勾单配置可用额度失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
            }
        }

        /***************************************************
        * 功能描述：创建D-COM网关跨日初始化定时器
        * 方法参数：无
        * 方法返回：0
        * ************************************************/
        private static int CreateDailyInitTimer()
        {
            //定时执行间隔设置
            dailyInitTimer = new Timer();
            // A one-second interval gives several ticks inside each of the two minute windows that
            // dailyInitTimer_Elapsed tests.
            dailyInitTimer.Interval = 1000;

            //注册Elapsed事件处理函数
            dailyInitTimer.Elapsed += new ElapsedEventHandler(dailyInitTimer_Elapsed);
            dailyInitTimer.Enabled = true;

            return 0;
        }

        /***************************************************
        * 功能描述：D-COM网关跨日初始化定时器
        * 方法参数：无
        * 方法返回：无
        * ************************************************/
        public static void DailyInitTimerInit()
        {
            CreateDailyInitTimer();
        }

        /***************************************************
        * 功能描述：测试SQLite数据库文件有无损坏
        * 方法参数：
        *           _dbFileName           数据库文件名
        * 方法返回：数据库文件是否可以正常查询
        * ************************************************/
        private static bool TestSQLiteDBFileDamage(string _dbFileName)
        {
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + _dbFileName);
            conn.Open();

            SQLiteCommand querySQLiteCommand = null;
            bool ret = true;

            //查询sqlite_master表
            try
            {
                querySQLiteCommand = new SQLiteCommand();
                querySQLiteCommand.Connection = conn;

                //获取符合条件的记录条数
                querySQLiteCommand.CommandText = "select count(*) from sqlite_master ";
                querySQLiteCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                ret = false;
            }

            //关闭数据库对象
            if (querySQLiteCommand != null)
            {
                // The command and connection are disposed on both outcomes, because the exception
                // was caught above.
                querySQLiteCommand.Dispose();
            }

            conn.Close();
            conn.Dispose();

            return ret;
        }

        /***************************************************
        * 功能描述：初始化自动勾单业务相关数据库
        * 方法参数：无
        * 方法返回：无
        * 补充说明：在D-COM网关启动时被调用
        * ************************************************/
        public static void InitZDGDDB()
        {
            lock (BizName2ZDGDDataStorInfoDic)
            {

                //存盘标准值赋值
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = System.DateTime.Now;

                //判断是否以前存储的自动勾单业务配置信息数据库存在或者其备份存在
                if (!File.Exists(EtyZDGDDataStoreInfo.BizCfgFullFileName) && !File.Exists(EtyZDGDDataStoreInfo.BizCfgFullFileName + ".bk"))
                {   //说明首次启动
                    return;
                }
                else
                {
                    //判断自动勾单配置信息数据库是否可用
                    if (!IsZDGDConfigDBAvailable())
                    {
                        return;
                    }

                    //重新获取自动勾单业务各个模块存储配置信息
                    if (!GetBizName2ZDGDDataStorInfoDicFrZDGDConfigDB(out BizName2ZDGDDataStorInfoDic))
                    {
                        return;
                    }

                    //补齐自动勾单配置信息数据库各个模块数据表
                    ReplenishTablesOfZDGDConfigDB(BizName2ZDGDDataStorInfoDic);

                    //重置可用额度
                    ResetRemainOfZDGDConfigDB();

                    //判断自动勾单过程信息数据库是否可用
                    if (IsZDGDProcInfoDBAvailabe())
                    {
                        ReplenishTablesOfZDGDProcInfoDB(BizName2ZDGDDataStorInfoDic);
                    }
                    else
                    {
                        CreateZDGDProcInfoDB(BizName2ZDGDDataStorInfoDic);
                    }
                }
            
            }
        }

        /***************************************************
        * 功能描述：创建自动勾单业务配置信息数据库
        * 方法参数：
        *           _bizName2ZDGDDSIDic               自动勾单业务各个模块存储配置信息
        * 方法返回：无
        * ************************************************/
        private static void CreateZDGDConfigDB(Dictionary<string, EtyZDGDDataStoreInfo> _bizName2ZDGDDSIDic)
        {
            if (_bizName2ZDGDDSIDic == null)
            {
                return;
            }

            //处理数据库文件
            if (!File.Exists(EtyZDGDDataStoreInfo.BizCfgFullFileName))
            {
                FileStream fs_zdgdCfgDB = File.Create(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                fs_zdgdCfgDB.Close();
                fs_zdgdCfgDB.Dispose();
            }

            // The backup file is checked separately, so a missing .bk is created even when the
            // main file exists.
            if (!File.Exists(EtyZDGDDataStoreInfo.BizCfgFullFileName + ".bk"))
            {
                FileStream fs_zdgdCfgDB_bk = File.Create(EtyZDGDDataStoreInfo.BizCfgFullFileName + ".bk");
                fs_zdgdCfgDB_bk.Close();
                fs_zdgdCfgDB_bk.Dispose();
            }
           

            //为各个业务模块创建数据表
            foreach (KeyValuePair<string, EtyZDGDDataStoreInfo> pair in _bizName2ZDGDDSIDic)
            {
                //创建原始数据列表
                //创建业务配置信息表
                CreateOriginZDGDConfigDBTable(pair.Value.CreateConfigTableStructStatement);

                //创建额度配置明细表
                CreateOriginZDGDConfigDBTable(pair.Value.CreateCashAccountRightTableStructStatement);


                //创建备份数据列表
                //创建业务配置信息表
                CreateBackupZDGDConfigDBTable(pair.Value.CreateConfigTableStructStatement);

                //创建额度配置明细表
                CreateBackupZDGDConfigDBTable(pair.Value.CreateCashAccountRightTableStructStatement);

            }
        }

        /***************************************************
        * 功能描述：创建自动勾单配置信息备份数据库表
        * 方法参数： 
        *           _createTableStructStatement             创建表结构语句
        * 方法返回：
        *            是否成功
        * ************************************************/
        private static bool CreateBackupZDGDConfigDBTable(string _createTableStructStatement)
        {
            return ExecutNonQuerySQL(EtyZDGDDataStoreInfo.BizCfgFullFileName + ".bk", _createTableStructStatement);
        }
    }
}

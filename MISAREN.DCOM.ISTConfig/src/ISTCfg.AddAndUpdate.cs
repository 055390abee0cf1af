/*
 * Adds, updates and deletes configuration rows in two in-memory DataSets that back a remote
 * service. cfgDataSet holds settlement accounts, bank accounts and fund maps, and
 * cfgOperatorDataSet holds each operator's inquire, voucher and RTGS rights. The public entry
 * points switch on ISTCfgType, cast the untyped payload to the matching info class, call a private
 * worker and log the result. Each worker locks its DataSet, changes rows, calls AcceptChanges and
 * then calls Save or SaveOperator while still holding the lock. Add workers reject a duplicate
 * only against enabled rows in the same group, and update workers look the row up by id and return
 * ok whether or not it exists.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Remoting;
using MISAREN.Log;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.ISTUserManagement;

namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg : MarshalByRefObject, IISTCfg
    {
        #region 接口

        /// <summary>
        /// Adds each item of the list in order, casting it to the info class that cfgType selects.
        /// Only the last item's result is returned: for three items where the second duplicates an
        /// enabled row, the calls give ok, fail, ok and the method returns ok. An empty list
        /// returns ok and an unknown cfgType returns fail. An item of the wrong class throws
        /// InvalidCastException, and any earlier items have already been saved by then.
        /// </summary>
        public RSERV_ERR_TYPE AddOperatorRightList(ISTCfgType cfgType, List<object> cfgInfoList)
        {
            String u = getISTClientCallerLoginName();

            // Starts as ok, so an empty list skips every loop and reports success.
            RSERV_ERR_TYPE e = RSERV_ERR_TYPE.ok;
            switch (cfgType)
            {
                case ISTCfgType.OperatorInquire://操作人可查看账户
                    foreach (Object o in cfgInfoList)
                    {
                        e = AddOperatorInquire((OperatorInquireInfo)o);
                        // The log names the operator taken from the item, not the calling client,
                        // and a line is written for each item even when its add failed.
                        logger.PublishMsg(LogLevel.normal, "终端用户" + ((OperatorInquireInfo)o).username + ":添加了1个资金结算账户的查询权限，结果：" + e);
                    }
                    return e;
                case ISTCfgType.OperatorVoucher://操作人可划拨资金账户
                    foreach (Object o in cfgInfoList)
                    {
                        // Voucher rights go to AddOperatorVoucher, whose duplicate test compares
                        // many more fields than the inquire and RTGS paths do.
                        e = AddOperatorVoucher((OperatorVoucherInfo)o);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + ((OperatorVoucherInfo)o).username + ":添加了1对资金结算账户与银行账户的划拨权限，结果：" + e);
                    }
                    return e;
                case ISTCfgType.OperatorRTGS:
                    foreach (Object o in cfgInfoList)
                    {
                        e = AddOperatorRTGS((OperatorRTGSInfo)o);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + ((OperatorRTGSInfo)o).username + ":添加了1个RTGS资金结算账户权限，结果：" + e);
                    }
                    return e;
                default:
                    // Unlike Update, UpdateOperatorRightList and the delete methods, this method
                    // reports fail for a type it does not handle.
                    return RSERV_ERR_TYPE.fail;
            }
        }

        /// <summary>
        /// 增加账户
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE AddAccount(AccountInfo accountInfo)
        {
            // The lock covers both the duplicate scan and the insert, so two concurrent calls with
            // the same jszh and group cannot both pass the check and both insert.
            lock (cfgDataSet)
            {
                foreach (ISTCfgDataSet.AccountRow accountRow in cfgDataSet.Account)
                {
                    // A match needs the same jszh, the same groupId and an enabled row. The same
                    // jszh in another group, or on a disabled row, does not block the add.
                    if (accountRow.jszh.Equals(accountInfo.jszh) && accountRow.enabled && accountRow.groupId == accountInfo.groupId)//添加资金结算账户时,账户不可重复
                    {
                        return RSERV_ERR_TYPE.fail;
                    }
                }
                // NewAccountRow only builds a detached row with the table's columns, and the row
                // joins the table at AddAccountRow.
                ISTCfgDataSet.AccountRow newAccountRow = cfgDataSet.Account.NewAccountRow();
                // The converted values are copied first and the id is set afterwards, because the
                // ItemArray copy would otherwise overwrite the new accountId with whatever
                // ACInfo2ACRow put there.
                newAccountRow.ItemArray = ACInfo2ACRow(accountInfo).ItemArray;
                newAccountRow.accountId = GetAccountNewId();
                cfgDataSet.Account.AddAccountRow(newAccountRow);
                // Accepting at once leaves the new row Unchanged, so no pending Added state is
                // left in the table for later operations to meet.
                cfgDataSet.Account.AcceptChanges();
                // Save runs inside the lock, so no other writer holding this lock can change
                // cfgDataSet between the commit and the save.
                Save();
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 增加银行账户
        /// </summary>
        /// <param name="bankACInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE AddBankAC(BankACInfo bankACInfo)
        {
            lock (cfgDataSet)
            {
                foreach (ISTCfgDataSet.BankRow bankRow in cfgDataSet.Bank)
                {
                    // Same rule as for settlement accounts, but keyed on skyhzh: only an enabled
                    // row with the same skyhzh in the same group blocks the add.
                    if (bankRow.skyhzh.Equals(bankACInfo.skyhzh) && bankRow.enabled && bankRow.groupId == bankACInfo.groupId)//添加银行账户时,账户不可重复
                    {
                        return RSERV_ERR_TYPE.fail;
                    }
                }
                ISTCfgDataSet.BankRow newBankRow = cfgDataSet.Bank.NewBankRow();
                newBankRow.ItemArray = BankInfo2BankRow(bankACInfo).ItemArray;
                // bankACId is assigned after the ItemArray copy, for the same reason as accountId
                // in AddAccount.
                newBankRow.bankACId = GetBankACNewId();
                cfgDataSet.Bank.AddBankRow(newBankRow);
                cfgDataSet.Bank.AcceptChanges();
                Save();
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 增加账户与银行账户的关联
        /// </summary>
        /// <param name="fundMapInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE AddFundMap(FundMapInfo fundMapInfo)
        {
            lock (cfgDataSet)
            {
                foreach (ISTCfgDataSet.FundRow fundRow in cfgDataSet.Fund)
                {
                    // A fund map is a duplicate only when type, accountId, bankACId and groupId
                    // all match an enabled row. The same account and bank pair with a different
                    // type is accepted as a new map.
                    if (fundRow.type == fundMapInfo.type && fundRow.accountId == fundMapInfo.accountId && fundRow.bankACId == fundMapInfo.bankACId && fundRow.enabled && fundRow.groupId == fundMapInfo.groupId)//数据库表中唯一地确定一条匹配的数据信息
                    {
                        return RSERV_ERR_TYPE.fail;
                    }
                }
                ISTCfgDataSet.FundRow newFundRow = cfgDataSet.Fund.NewFundRow();
                newFundRow.ItemArray = FundInfo2FundRow(fundMapInfo).ItemArray;
                // The new fundMapId is set after the copy so that the converted values cannot
                // replace it.
                newFundRow.fundMapId = GetFundMapNewId();
                cfgDataSet.Fund.AddFundRow(newFundRow);
                cfgDataSet.Fund.AcceptChanges();
                Save();
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 授权RTGS
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE AddOperatorRTGS(OperatorRTGSInfo accountInfo)
        {
            // Operator rights are guarded by the lock on cfgOperatorDataSet, not cfgDataSet, and
            // are saved through SaveOperator.
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorRTGSRow accountRow in cfgOperatorDataSet.OperatorRTGS)
                {
                    // The duplicate key is username plus jszh plus groupId on an enabled row. The
                    // same account can therefore be granted to several operators, but not twice to
                    // one operator in one group.
                    if (accountRow.username.Equals(accountInfo.username) && accountRow.jszh.Equals(accountInfo.jszh) && accountRow.enabled && accountRow.groupId == accountInfo.groupId)//添加资金结算账户时,账户不可重复
                    {
                        return RSERV_ERR_TYPE.fail;
                    }
                }
                ISTCfgOperatorDataSet.OperatorRTGSRow newAccountRow = cfgOperatorDataSet.OperatorRTGS.NewOperatorRTGSRow();
                // No new id is generated here, unlike the account tables, so the row keeps
                // whatever ids OGInfo2OGRow copied from the info object.
                newAccountRow.ItemArray = OGInfo2OGRow(accountInfo).ItemArray;
                cfgOperatorDataSet.OperatorRTGS.AddOperatorRTGSRow(newAccountRow);
                cfgOperatorDataSet.OperatorRTGS.AcceptChanges();
                SaveOperator();
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 授权查询
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE AddOperatorInquire(OperatorInquireInfo accountInfo)
        {
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorInquireRow accountRow in cfgOperatorDataSet.OperatorInquire)
                {
                    // Inquire rights use the same key as RTGS rights: username, jszh and groupId
                    // on an enabled row.
                    if (accountRow.username.Equals(accountInfo.username) && accountRow.jszh.Equals(accountInfo.jszh) && accountRow.enabled && accountRow.groupId == accountInfo.groupId)//添加资金结算账户时,账户不可重复
                    {
                        return RSERV_ERR_TYPE.fail;
                    }
                }
                ISTCfgOperatorDataSet.OperatorInquireRow newAccountRow = cfgOperatorDataSet.OperatorInquire.NewOperatorInquireRow();
                // As with RTGS rights, the row's ids come entirely from the converted info object.
                newAccountRow.ItemArray = OIInfo2OIRow(accountInfo).ItemArray;
                cfgOperatorDataSet.OperatorInquire.AddOperatorInquireRow(newAccountRow);
                cfgOperatorDataSet.OperatorInquire.AcceptChanges();
                SaveOperator();
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 授权划拨
        /// </summary>
        /// <param name="fundMapInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE AddOperatorVoucher(OperatorVoucherInfo fundMapInfo)
        {
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow fundRow in cfgOperatorDataSet.OperatorVoucher)
                {
                    // The duplicate test compares fundMapId, username, type, accountId, bankACId
                    // and groupId on an enabled row. A difference in any one of them lets the add
                    // through.
                    if (fundRow.fundMapId == fundMapInfo.fundMapId && fundRow.username.Equals(fundMapInfo.username) && fundRow.type == fundMapInfo.type && fundRow.accountId == fundMapInfo.accountId && fundRow.bankACId == fundMapInfo.bankACId && fundRow.enabled && fundRow.groupId == fundMapInfo.groupId)//数据库表中唯一地确定一条匹配的数据信息
                    {
                        return RSERV_ERR_TYPE.fail;
                    }
                }
                ISTCfgOperatorDataSet.OperatorVoucherRow newFundRow = cfgOperatorDataSet.OperatorVoucher.NewOperatorVoucherRow();
                newFundRow.ItemArray = OperatorVoucherInfo2OperatorVoucherRow(fundMapInfo).ItemArray;
                cfgOperatorDataSet.OperatorVoucher.AddOperatorVoucherRow(newFundRow);
                cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                SaveOperator();
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 更新账户配置信息
        /// </summary>
        /// <param name="cfgType"></param>
        /// <param name="cfgInfo"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE Update(ISTCfgType cfgType, object cfgInfo)
        {
            // Single-item updates for the account tables. Each log line names the calling client u
            // rather than a field of the item. An unknown cfgType returns ok without changing
            // anything.
            String u = getISTClientCallerLoginName();

            switch (cfgType)
            {
                case ISTCfgType.Account://更新账户
                    {
                        // cfgInfo must be an AccountInfo in this case, otherwise the cast throws
                        // before any row is touched.
                        RSERV_ERR_TYPE r = UpdateAccount((AccountInfo)cfgInfo);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":更新了1个资金结算账户，结果：" + r);
                        return r;
                    }
                case ISTCfgType.BankAC://更新银行账户
                    {
                        RSERV_ERR_TYPE r = UpdateBankAC((BankACInfo)cfgInfo);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":更新了1个银行账户，结果：" + r);
                        return r;
                    }
                case ISTCfgType.Fund://更新资金划拨关系
                    {
                        RSERV_ERR_TYPE r = UpdateFundMap((FundMapInfo)cfgInfo);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":更新了1对资金划拨关系，结果：" + r);
                        return r;
                    }
                default:
                    return RSERV_ERR_TYPE.ok;
            }
        }

        /// <summary>
        /// 同步资金结算账户修改相关的用户查询权限
        /// </summary>
        /// <param name="cfgInfo"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE UpdateAccountToOperatorInquire(object cfgInfo)
        {
            // Copies an edited settlement account into every inquire right that refers to it by
            // accountId. This keeps each operator's stored jszh, jszhmc, jsxw, zhlx, bz and
            // groupId in step with the account.
            AccountInfo accountInfo = (AccountInfo)cfgInfo;
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorInquireRow accountRow in cfgOperatorDataSet.OperatorInquire)
                {
                    // Only accountId is compared, so the rights of every operator on that account
                    // are rewritten. When nothing matches, SaveOperator is still called.
                    if (accountRow.accountId == accountInfo.accountId)
                    {
                        OperatorInquireInfo newAccountInfo = new OperatorInquireInfo();
                        // The username comes from the existing row, so the right stays with its
                        // operator while the account fields come from accountInfo.
                        newAccountInfo.username = accountRow.username;
                        newAccountInfo.accountId = accountInfo.accountId;
                        newAccountInfo.bz = accountInfo.bz;
                        newAccountInfo.groupId = accountInfo.groupId;
                        newAccountInfo.jsxw = accountInfo.jsxw;
                        newAccountInfo.jszh = accountInfo.jszh;
                        newAccountInfo.jszhmc = accountInfo.jszhmc;
                        newAccountInfo.zhlx = accountInfo.zhlx;
                        // Setting ItemArray changes values but not the row collection, so it can
                        // be done inside the foreach over the table.
                        accountRow.ItemArray = OIInfo2OIRow(newAccountInfo).ItemArray;
                        // AcceptChanges runs after each matching row, leaving it Unchanged before
                        // the next one is visited.
                        cfgOperatorDataSet.OperatorInquire.AcceptChanges();
                    }
                }
                SaveOperator();
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// Runs the same sync as UpdateAccountToOperatorInquire for a list of accounts, under one
        /// lock and with a single SaveOperator at the end. For two accounts, each held by three
        /// operators, six rows are rewritten and one save follows. Every item must be an
        /// AccountInfo.
        /// </summary>
        public RSERV_ERR_TYPE UpdateAccountToOperatorInquireList(List<object> cfgInfoList)
        {
            lock (cfgOperatorDataSet)
            {
                // Each account scans the whole OperatorInquire table, so the work grows with the
                // list length times the table size.
                foreach(object cfgInfo in cfgInfoList){
                AccountInfo accountInfo = (AccountInfo)cfgInfo;

                foreach (ISTCfgOperatorDataSet.OperatorInquireRow accountRow in cfgOperatorDataSet.OperatorInquire)
                {
                    if (accountRow.accountId == accountInfo.accountId)
                    {
                        OperatorInquireInfo newAccountInfo = new OperatorInquireInfo();
                        newAccountInfo.username = accountRow.username;
                        newAccountInfo.accountId = accountInfo.accountId;
                        newAccountInfo.bz = accountInfo.bz;
                        newAccountInfo.groupId = accountInfo.groupId;
                        newAccountInfo.jsxw = accountInfo.jsxw;
                        newAccountInfo.jszh = accountInfo.jszh;
                        newAccountInfo.jszhmc = accountInfo.jszhmc;
                        newAccountInfo.zhlx = accountInfo.zhlx;
                        accountRow.ItemArray = OIInfo2OIRow(newAccountInfo).ItemArray;
                        cfgOperatorDataSet.OperatorInquire.AcceptChanges();
                    }
                }
                }
                // The save runs once after all accounts, and also when the list is empty or
                // nothing matched.
                SaveOperator();
            }
            return RSERV_ERR_TYPE.ok;
        }


        /// <summary>
        /// 更改操作人权限
        /// </summary>
        /// <param name="cfgType"></param>
        /// <param name="cfgInfoList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE UpdateOperatorRightList(ISTCfgType cfgType, List<object> cfgInfoList)
        {
            // Does for updates what AddOperatorRightList does for adds: each item is updated and
            // logged, and only the last item's result is returned. Because the update workers
            // return ok even when no row matches, an item with no matching row still yields ok. An
            // unknown cfgType also returns ok.
            String u = getISTClientCallerLoginName();

            RSERV_ERR_TYPE e = RSERV_ERR_TYPE.ok;
            switch (cfgType)
            {
                case ISTCfgType.OperatorInquire://操作人可查看账户
                    foreach (Object o in cfgInfoList)
                    {
                        // Inquire rights are found by username and accountId inside
                        // UpdateOperatorInquire.
                        e = UpdateOperatorInquire((OperatorInquireInfo)o);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + ((OperatorInquireInfo)o).username + ":更新了1对资金结算账户查询权限，结果：" + e);
                    }
                    return e;
                case ISTCfgType.OperatorVoucher://操作人可划拨资金账户
                    foreach (Object o in cfgInfoList)
                    {
                        // Voucher rights are found by username and fundMapId, not by accountId.
                        e = UpdateOperatorVoucher((OperatorVoucherInfo)o);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + ((OperatorVoucherInfo)o).username + ":更新了1对资金划拨关系权限，结果：" + e);
                    }
                    return e;
                case ISTCfgType.OperatorRTGS:
                    foreach (Object o in cfgInfoList)
                    {
                        e = UpdateOperatorRTGS((OperatorRTGSInfo)o);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + ((OperatorRTGSInfo)o).username + ":更新了1对RTGS资金结算账户权限，结果：" + e);
                    }
                    return e;
                default:
                    return RSERV_ERR_TYPE.ok;
            }
        }

        public RSERV_ERR_TYPE UpdateOperatorRight(ISTCfgType cfgType, Object cfgInfo)
        {
            // Single-item form of UpdateOperatorRightList. It casts cfgInfo to the class that
            // cfgType selects, updates the right and logs that item's username, and it returns the
            // worker's result directly.
            String u = getISTClientCallerLoginName();

            RSERV_ERR_TYPE e;
            switch (cfgType)
            {
                case ISTCfgType.OperatorInquire://操作人可查看账户
                    OperatorInquireInfo o1 = (OperatorInquireInfo)cfgInfo;
                    e = UpdateOperatorInquire((OperatorInquireInfo)cfgInfo);
                    logger.PublishMsg(LogLevel.normal, "终端用户" + o1.username + ":更新了1对资金结算账户查询权限，结果：" + e);
                    return e;
                case ISTCfgType.OperatorVoucher://操作人可划拨资金账户
                    OperatorVoucherInfo o2 = (OperatorVoucherInfo)cfgInfo;
                    e = UpdateOperatorVoucher((OperatorVoucherInfo)cfgInfo);
                    logger.PublishMsg(LogLevel.normal, "终端用户" + o2.username + ":更新了1对资金划拨关系权限，结果：" + e);
                    return e;
                case ISTCfgType.OperatorRTGS:
                    OperatorRTGSInfo o3 =(OperatorRTGSInfo)cfgInfo;
                        e = UpdateOperatorRTGS((OperatorRTGSInfo)cfgInfo);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + o3.username + ":更新了1对RTGS资金结算账户权限，结果：" + e);
                    
                    return e;
                default:
                    return RSERV_ERR_TYPE.ok;
            }
        }

        /// <summary>
        /// 更新账户
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE UpdateAccount(AccountInfo accountInfo)
        {
            // The row is looked up through FindAccountById before the lock is taken. When it
            // returns null, nothing is written or saved and the method still returns ok, so
            // callers cannot tell a missing account from a successful update.
            ISTCfgDataSet.AccountRow accountRow = FindAccountById(accountInfo.accountId);
            lock (cfgDataSet)
            {
                if (accountRow != null)
                {
                    // The row found by id receives the values of a row converted from accountInfo
                    // by ACInfo2ACRow.
                    accountRow.ItemArray = ACInfo2ACRow(accountInfo).ItemArray;
                    cfgDataSet.Account.AcceptChanges();
                    Save();
                }
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 更新银行账户
        /// </summary>
        /// <param name="banACInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE UpdateBankAC(BankACInfo banACInfo)
        {
            // Same pattern as UpdateAccount, keyed on bankACId. A missing bank account still gives
            // ok.
            ISTCfgDataSet.BankRow accountRow = FindBankACById(banACInfo.bankACId);
            lock (cfgDataSet)
            {
                if (accountRow != null)
                {
                    accountRow.ItemArray = BankInfo2BankRow(banACInfo).ItemArray;
                    cfgDataSet.Bank.AcceptChanges();
                    Save();
                }
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 更新账户与银行账户的关联
        /// </summary>
        /// <param name="fundMapInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE UpdateFundMap(FundMapInfo fundMapInfo)
        {
            // Same pattern keyed on fundMapId, with the values converted by FundInfo2FundRow.
            ISTCfgDataSet.FundRow fundRow = FindFundMapById(fundMapInfo.fundMapId);
            lock (cfgDataSet)
            {
                if (fundRow != null)
                {
                    fundRow.ItemArray = FundInfo2FundRow(fundMapInfo).ItemArray;
                    cfgDataSet.Fund.AcceptChanges();
                    Save();
                }
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 更改授权用户RTGS与账户的关系
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE UpdateOperatorRTGS(OperatorRTGSInfo accountInfo)
        {
            // The lookup uses the pair username and accountId, so one operator's RTGS right on an
            // account changes without touching other operators' rights on that account.
            ISTCfgOperatorDataSet.OperatorRTGSRow accountRow = FindOperatorRTGSById(accountInfo.username, accountInfo.accountId);
            lock (cfgOperatorDataSet)
            {
                if (accountRow != null)
                {
                    accountRow.ItemArray = OGInfo2OGRow(accountInfo).ItemArray;
                    cfgOperatorDataSet.OperatorRTGS.AcceptChanges();
                    SaveOperator();
                }
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 更改授权用户查询与账户的关系
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE UpdateOperatorInquire(OperatorInquireInfo accountInfo)
        {
            // Uses the same username and accountId pair as the RTGS update. A missing pair leaves
            // the data unchanged and returns ok.
            ISTCfgOperatorDataSet.OperatorInquireRow accountRow = FindOperatorInquireById(accountInfo.username, accountInfo.accountId);
            lock (cfgOperatorDataSet)
            {
                if (accountRow != null)
                {
                    accountRow.ItemArray = OIInfo2OIRow(accountInfo).ItemArray;
                    cfgOperatorDataSet.OperatorInquire.AcceptChanges();
                    SaveOperator();
                }
            }
            return RSERV_ERR_TYPE.ok;
        }

        /// <summary>
        /// 更改授权用户划拨
        /// </summary>
        /// <param name="fundMapInfo"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE UpdateOperatorVoucher(OperatorVoucherInfo fundMapInfo)
        {
            // Voucher rights are keyed by username and fundMapId, so one operator can hold
            // separate rights for different maps on the same account.
            ISTCfgOperatorDataSet.OperatorVoucherRow fundRow = FindOperatorVoucherById(fundMapInfo.username, fundMapInfo.fundMapId);
            lock (cfgOperatorDataSet)
            {
                if (fundRow != null)
                {
                    fundRow.ItemArray = OperatorVoucherInfo2OperatorVoucherRow(fundMapInfo).ItemArray;
                    cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                    SaveOperator();
                }
            }
            return RSERV_ERR_TYPE.ok;
        }


        /// <summary>
        /// 删除账户配置信息
        /// </summary>
        /// <param name="cfgType"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE Delete(ISTCfgType cfgType, int accountId)
        {
            // The int argument is an account id, a bank account id or a fund map id depending on
            // cfgType. For Group it is the groupId whose rows are cleared.
            String u = getISTClientCallerLoginName();

            switch (cfgType)
            {
                case ISTCfgType.Account://删除账户
                    {
                        RSERV_ERR_TYPE r = DeleteAccount(accountId);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":删除了1个资金结算账户，结果：" + r);
                        return r;
                    }
                case ISTCfgType.BankAC://删除银行账户
                    {
                        RSERV_ERR_TYPE r = DeleteBankAC(accountId);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":删除了1个银行账户，结果：" + r);
                        return r;
                    }
                case ISTCfgType.Fund://删除资金划拨关系
                    {
                        RSERV_ERR_TYPE r = DeleteFundMap(accountId);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":删除了1对资金结算账户与银行账户的划拨关系，结果：" + r);
                        return r;
                    }
                case ISTCfgType.Group:
                    {
                        // All three tables are cleared under one lock and committed by a single
                        // AcceptChanges and Save, so accounts, bank accounts and fund maps of the
                        // group are saved together.
                        lock (cfgDataSet)
                        {
                            // Rows are walked from the last index down. Delete can remove a row
                            // from Rows outright, as it does for a row still in Added state, and
                            // walking backwards keeps the remaining indexes valid. Each row is
                            // read once, so no field of a row already marked Deleted is read here.
                            for (int i = cfgDataSet.Account.Count - 1; i >= 0; i--)
                            {

                                ISTCfgDataSet.AccountRow accountRow = (ISTCfgDataSet.AccountRow)cfgDataSet.Account.Rows[i];
                                if (accountRow.groupId == accountId)
                                {
                                    logger.PublishMsg(LogLevel.debug, "删除资金账户：账号" + accountRow.jszh + "；ID" + accountRow.accountId + "；Group" + accountRow.groupId);
                                    accountRow.Delete();
                                }
                            }

                            for (int i = cfgDataSet.Bank.Count - 1; i >= 0; i--)
                            {

                                ISTCfgDataSet.BankRow bankRow = (ISTCfgDataSet.BankRow)cfgDataSet.Bank.Rows[i];
                                if (bankRow.groupId == accountId)
                                {
                                    logger.PublishMsg(LogLevel.debug, "删除银行收款账户：账号" + bankRow.skyhzh + "；ID" + bankRow.bankACId + "；Group" + bankRow.groupId);
                                    bankRow.Delete();
                                }
                            }

                            // Fund maps are matched on their own groupId, not through the accounts
                            // deleted above.
                            for (int i = cfgDataSet.Fund.Count - 1; i >= 0; i--)
                            {

                                ISTCfgDataSet.FundRow fundRow = (ISTCfgDataSet.FundRow)cfgDataSet.Fund.Rows[i];
                                if (fundRow.groupId == accountId)
                                {
                                    logger.PublishMsg(LogLevel.debug, "删除资金划拨账户：账号" + fundRow.accountId + "//" + fundRow.bankACId + "；ID" + fundRow.fundMapId + "；Group" + fundRow.groupId);
                                    fundRow.Delete();
                                }
                            }

                            // AcceptChanges on the whole DataSet drops every row marked Deleted.
                            // For groupId 5 with two accounts, one bank account and three fund
                            // maps, six rows are marked and then removed in this one call.
                            cfgDataSet.AcceptChanges();
                            Save();
                            // This line is logged even when no row carried the given groupId.
                            logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":删除了1组账户配置信息(包括资金结算账户，银行账户以及划拨关系对");
                        }
                        return RSERV_ERR_TYPE.ok;
                    }
                default:
                    return RSERV_ERR_TYPE.ok;
            }
        }


        /// <summary>
        /// 删除授权用户权限
        /// </summary>
        /// <param name="cfgType"></param>
        /// <param name="username"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE DeleteOperatorRight(ISTCfgType cfgType, String username, int accountId)
        {
            // For the single-right cases, the int is passed to the matching delete worker together
            // with username, and the log names that username. For Group, username is not used.
            String u = getISTClientCallerLoginName();
            switch (cfgType)
            {
                case ISTCfgType.OperatorInquire://操作人可查看账户
                    {
                        RSERV_ERR_TYPE r = DeleteOperatorInquire(username, accountId);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + username + ":删除了1个资金账户查询权限，结果：" + r);
                        return r;
                    }
                case ISTCfgType.OperatorVoucher://操作人可划拨资金账户
                    {
                        RSERV_ERR_TYPE r = DeleteOperatorVoucher(username, accountId);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + username + ":删除了1对资金结算账户与银行账户的划拨关系权限，结果：" + r);
                        return r;
                    }
                case ISTCfgType.OperatorRTGS:
                    {
                        // RTGS rights are removed by DeleteOperatorRTGS with the same username and
                        // id pair.
                        RSERV_ERR_TYPE r = DeleteOperatorRTGS(username, accountId);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + username + ":删除了1个RTGS资金账户勾单权限，结果：" + r);
                        return r;
                    }
                case ISTCfgType.Group:
                    {
                        // The Group branch matches rows by accountId, not groupId. It removes
                        // every operator's inquire, voucher and RTGS rights on that one account.
                        lock (cfgOperatorDataSet)
                        {
                            // This is the same reverse walk as in Delete. Each row is tested once,
                            // so none is read after it has been marked Deleted.
                            for (int i = cfgOperatorDataSet.OperatorInquire.Count - 1; i >= 0; i--)
                            {

                                ISTCfgOperatorDataSet.OperatorInquireRow accountRow = (ISTCfgOperatorDataSet.OperatorInquireRow)cfgOperatorDataSet.OperatorInquire.Rows[i];
                                if (accountRow.accountId == accountId)
                                {
                                    logger.PublishMsg(LogLevel.debug, "删除用户:" + accountRow.username + "对资金账户：账号" + accountRow.jszh + "；ID" + accountRow.accountId + "；Group" + accountRow.groupId + "查询权限");
                                    accountRow.Delete();
                                }
                            }

                            for (int i = cfgOperatorDataSet.OperatorVoucher.Count - 1; i >= 0; i--)
                            {

                                ISTCfgOperatorDataSet.OperatorVoucherRow fundRow = (ISTCfgOperatorDataSet.OperatorVoucherRow)cfgOperatorDataSet.OperatorVoucher.Rows[i];
                                if (fundRow.accountId == accountId)
                                {
                                    logger.PublishMsg(LogLevel.debug, "删除用户:" + fundRow.username + "对资金划拨账户：账号" + fundRow.accountId + "//" + fundRow.bankACId + "；ID" + fundRow.fundMapId + "；Group" + fundRow.groupId + "查询权限");
                                    fundRow.Delete();
                                }
                            }

                            for (int i = cfgOperatorDataSet.OperatorRTGS.Count - 1; i >= 0; i--)
                            {

                                ISTCfgOperatorDataSet.OperatorRTGSRow fundRow = (ISTCfgOperatorDataSet.OperatorRTGSRow)cfgOperatorDataSet.OperatorRTGS.Rows[i];
                                if (fundRow.accountId == accountId)
                                {
                                    logger.PublishMsg(LogLevel.debug, "删除用户:" + fundRow.username + "对RTGS资金账户：账号" + fundRow.jszh + "；ID" + fundRow.accountId + "；Group" + fundRow.groupId + "勾单权限");
                                    fundRow.Delete();
                                }
                            }

                            // One AcceptChanges and one SaveOperator commit the deletions from all
                            // three rights tables together.
                            cfgOperatorDataSet.AcceptChanges();
                            SaveOperator();
                            logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":删除了1组账户配置信息(包括资金结算账户，银行账户以及划拨关系对");
                        }
                        return RSERV_ERR_TYPE.ok;
                    }
                default:
                    return RSERV_ERR_TYPE.ok;
            }
        }



        /// <summary>
        /// 批量删除授权用户权限
        /// </summary>
        /// <param name="cfgType"></param>
        /// <param name="username"></param>
        /// <param name="accountIdList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE DeleteOperatorRightList(ISTCfgType cfgType, String username, List<int> accountIdList)
        {
            // Applies the single-right delete to each id with the same username and returns only
            // the last result. An empty list returns ok for every case.
            String u = getISTClientCallerLoginName();
            RSERV_ERR_TYPE e = RSERV_ERR_TYPE.ok;
            switch (cfgType)
            {
                case ISTCfgType.OperatorInquire://操作人可查看账户
                    foreach (Int32 f in accountIdList)
                    {
                        e = DeleteOperatorInquire(username, f);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + username + ":删除了1个资金账户查询权限，结果：" + e);
                    }
                    return e;
                case ISTCfgType.OperatorVoucher://操作人可划拨资金账户
                    foreach (Int32 f in accountIdList)
                    {
                        e = DeleteOperatorVoucher(username, f);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + username + ":删除了1对资金结算账户与银行账户的划拨关系权限，结果：" + e);
                    }
                    return e;
                case ISTCfgType.OperatorRTGS:
                    foreach (Int32 f in accountIdList)
                    {
                        e = DeleteOperatorRTGS(username, f);
                        logger.PublishMsg(LogLevel.normal, "终端用户" + username + ":删除了1个RTGS资金账户勾单权限，结果：" + e);
                    }
                    return e;
                case ISTCfgType.Group:
                    {
                        // All ids are handled under one lock and committed by one AcceptChanges
                        // and SaveOperator after the outer loop.
                        lock (cfgOperatorDataSet)
                        {
                            // Every id rescans all three rights tables, so rows deleted for
                            // earlier ids are still present and marked Deleted when later ids are
                            // processed.
                            foreach (Int32 accountId in accountIdList)
                            {
                                for (int i = cfgOperatorDataSet.OperatorInquire.Count - 1; i >= 0; i--)
                                {

                                    ISTCfgOperatorDataSet.OperatorInquireRow accountRow = (ISTCfgOperatorDataSet.OperatorInquireRow)cfgOperatorDataSet.OperatorInquire.Rows[i];
                                    // Reading accountId on a row marked Deleted throws, so
                                    // RowState must be tested first. With ids [3, 8], the pass for
                                    // 8 skips the rows already deleted for 3, and a repeated id
                                    // such as [3, 3] is harmless.
                                    if (accountRow.RowState != System.Data.DataRowState.Deleted && accountRow.accountId == accountId)
                                    {
                                        logger.PublishMsg(LogLevel.debug, "删除用户:" + accountRow.username + "对资金账户：账号" + accountRow.jszh + "；ID" + accountRow.accountId + "；Group" + accountRow.groupId + "查询权限");
                                        accountRow.Delete();
                                    }
                                }

                                for (int i = cfgOperatorDataSet.OperatorVoucher.Count - 1; i >= 0; i--)
                                {

                                    ISTCfgOperatorDataSet.OperatorVoucherRow fundRow = (ISTCfgOperatorDataSet.OperatorVoucherRow)cfgOperatorDataSet.OperatorVoucher.Rows[i];
                                    // The same Deleted guard applies to voucher rows, which also
                                    // stay in Rows until AcceptChanges.
                                    if (fundRow.RowState != System.Data.DataRowState.Deleted && fundRow.accountId == accountId)
                                    {
                                        logger.PublishMsg(LogLevel.debug, "删除用户:" + fundRow.username + "对资金划拨账户：账号" + fundRow.accountId + "//" + fundRow.bankACId + "；ID" + fundRow.fundMapId + "；Group" + fundRow.groupId + "查询权限");
                                        fundRow.Delete();
                                    }
                                }

                                for (int i = cfgOperatorDataSet.OperatorRTGS.Count - 1; i >= 0; i--)
                                {

                                    ISTCfgOperatorDataSet.OperatorRTGSRow fundRow = (ISTCfgOperatorDataSet.OperatorRTGSRow)cfgOperatorDataSet.OperatorRTGS.Rows[i];
                                    // The same guard applies to RTGS rows.
                                    if (fundRow.RowState != System.Data.DataRowState.Deleted && fundRow.accountId == accountId)
                                    {
                                        logger.PublishMsg(LogLevel.debug, "删除用户:" + fundRow.username + "对RTGS资金账户：账号" + fundRow.jszh + "；ID" + fundRow.accountId + "；Group" + fundRow.groupId + "勾单权限");
                                        fundRow.Delete();
                                    }
                                }
                            }

                            // Only now are the marked rows removed, and the result is saved once
                            // for the whole list.
                            cfgOperatorDataSet.AcceptChanges();
                            SaveOperator();
                            logger.PublishMsg(LogLevel.normal, "终端用户" + u + ":删除了1组账户配置信息(包括资金结算账户，银行账户以及划拨关系对");
                        }
                        return RSERV_ERR_TYPE.ok;
                    }
                default:
                    return RSERV_ERR_TYPE.ok;
            }
        }

        #endregion 接口
    }
}

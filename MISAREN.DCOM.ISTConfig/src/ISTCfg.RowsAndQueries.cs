/*
 * Serves configuration records from two shared typed DataSets: cfgDataSet holds bank, fund-map and
 * account tables, and cfgOperatorDataSet holds per-operator inquire, RTGS and voucher tables.
 * Public entry points switch on ISTCfgType and pass to private helpers. The helpers scan a table,
 * filter by group, username and the enabled flag, and turn each matching row into a plain info
 * object for the remote client. Write operations go the other way: an info object becomes a new
 * detached row, and the id helpers give it the next number. Each access to a dataset locks that
 * dataset object, so concurrent remote calls do not change a table while it is being read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Remoting.Messaging;

using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Remoting;
using MISAREN.Log;

namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg : MarshalByRefObject, IISTCfg
    {
        #region 访问本地数据集的方法

        /// <summary>
        /// Next bank account id is one more than the largest bankACId now in the table, so gaps
        /// left by deleted rows are never reused. For example, with ids 1, 2 and 5 present the
        /// result is 6.
        /// </summary>
        private int GetBankACNewId()
        {
            lock (cfgDataSet)
            {
                // On an empty table Compute over no rows would return DBNull, and the int cast
                // would throw, so the first id is fixed at 1 here.
                if (cfgDataSet.Bank.Count == 0)
                {
                    return 1;
                }
                else
                {
                    // DataTable.Compute runs the aggregate over every row, including disabled
                    // rows, so a disabled row's id is still counted as taken.
                    return (int)cfgDataSet.Bank.Compute("max(bankACId)", "") + 1;
                }
            }
        }

        /// <summary>
        /// Builds a row with the Bank table's schema from a client-supplied BankACInfo; the row is
        /// only created, not added to the table, so the caller must add it. The lock guards
        /// NewBankRow, which touches the shared table.
        /// </summary>
        private ISTCfgDataSet.BankRow BankInfo2BankRow(BankACInfo bankACInfo)
        {
            lock (cfgDataSet)
            {
                // NewBankRow gives a detached row with the table's column defaults; columns not
                // set below, such as enabled, keep those defaults.
                ISTCfgDataSet.BankRow bankRow = cfgDataSet.Bank.NewBankRow();
                bankRow.bankACId = bankACInfo.bankACId;
                bankRow.groupId = bankACInfo.groupId;
                bankRow.yhkhmc = bankACInfo.yhkhmc;
                bankRow.skyhmc = bankACInfo.skyhmc;
                bankRow.skyhzh = bankACInfo.skyhzh;
                bankRow.skyhhh = bankACInfo.skyhhh;
                bankRow.zhlx = bankACInfo.zhlx;
                bankRow.bz = bankACInfo.bz;
                return bankRow;
            }
        }

        /// <summary>
        /// Copies the eight transported bank fields from a row into a new BankACInfo. The enabled
        /// flag is not copied, so callers filter on it before converting. No lock is taken here:
        /// the list methods call this inside their own lock, while GetBankACInfo calls it after the
        /// lookup has released the lock.
        /// </summary>
        private BankACInfo BankRow2BankInfo(ISTCfgDataSet.BankRow bankRow)
        {
            BankACInfo bankACInfo = new BankACInfo();
            bankACInfo.bankACId = bankRow.bankACId;
            bankACInfo.groupId = bankRow.groupId;
            bankACInfo.yhkhmc = bankRow.yhkhmc;
            bankACInfo.skyhmc = bankRow.skyhmc;
            bankACInfo.skyhzh = bankRow.skyhzh;
            bankACInfo.skyhhh = bankRow.skyhhh;
            bankACInfo.zhlx = bankRow.zhlx;
            bankACInfo.bz = bankRow.bz;
            return bankACInfo;
        }

        /// <summary>
        /// Linear scan for a fund mapping by id; if ids were ever duplicated, the first row in
        /// table order wins. The row returned is the live table row, not a copy.
        /// </summary>
        public ISTCfgDataSet.FundRow FindFundMapById(int fundMapId)
        {
            lock (cfgDataSet)
            {
                // The scan ignores both groupId and enabled, so a disabled mapping or one from
                // another group is still found; GetFundMapInfo checks the group afterwards.
                foreach (ISTCfgDataSet.FundRow fundRow in cfgDataSet.Fund.Rows)
                {
                    if (fundRow.fundMapId == fundMapId)
                    {
                        return fundRow;
                    }
                }
            }
            // Reached when no row has the id, including on an empty table; callers map null to
            // RSERV_ERR_NOTFOUNDRECORD.
            return null;
        }

        /// <summary>
        /// Same max-plus-one scheme as GetBankACNewId, applied to fundMapId in the Fund table, with
        /// 1 for an empty table.
        /// </summary>
        private int GetFundMapNewId()
        {
            lock (cfgDataSet)
            {
                if (cfgDataSet.Fund.Count == 0)
                {
                    return 1;
                }
                else
                {
                    return (int)cfgDataSet.Fund.Compute("max(fundMapId)", "") + 1;
                }
            }
        }

        /// <summary>
        /// Maps a FundMapInfo onto a new detached Fund row under the dataset lock. The caller must
        /// add the row to the table, and the enabled flag keeps its default because it is not set
        /// here.
        /// </summary>
        private ISTCfgDataSet.FundRow FundInfo2FundRow(FundMapInfo fundMapInfo)
        {
            lock (cfgDataSet)
            {
                ISTCfgDataSet.FundRow fundRow = cfgDataSet.Fund.NewFundRow();
                fundRow.fundMapId = fundMapInfo.fundMapId;
                fundRow.groupId = fundMapInfo.groupId;
                fundRow.accountId = fundMapInfo.accountId;
                fundRow.bankACId = fundMapInfo.bankACId;
                fundRow.type = fundMapInfo.type;
                return fundRow;
            }
        }

        /// <summary>
        /// Copies the five fund-map fields into a transport object; like the bank conversion it
        /// leaves out enabled and takes no lock.
        /// </summary>
        private FundMapInfo FundRow2FundInfo(ISTCfgDataSet.FundRow fundRow)
        {
            FundMapInfo fundMapInfo = new FundMapInfo();
            fundMapInfo.fundMapId = fundRow.fundMapId;
            fundMapInfo.groupId = fundRow.groupId;
            fundMapInfo.accountId = fundRow.accountId;
            fundMapInfo.bankACId = fundRow.bankACId;
            fundMapInfo.type = fundRow.type;
            return fundMapInfo;
        }

        /// <summary>
        /// Finds an operator's inquire permission by the pair username and accountId; neither field
        /// alone identifies the row. The first match wins, and groupId is not checked here.
        /// </summary>
        public ISTCfgOperatorDataSet.OperatorInquireRow FindOperatorInquireById(string username, int accountId)
        {
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorInquireRow operatorInquireRow in cfgOperatorDataSet.OperatorInquire.Rows)
                {
                    // String == compares by value, so usernames must match exactly, including
                    // case.
                    if (operatorInquireRow.username == username && operatorInquireRow.accountId == accountId)
                    {
                        return operatorInquireRow;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same two-key scan as FindOperatorInquireById, over the OperatorRTGS table. A null result
        /// becomes RSERV_ERR_NOTFOUNDRECORD in GetOperatorRTGSInfo.
        /// </summary>
        public ISTCfgOperatorDataSet.OperatorRTGSRow FindOperatorRTGSById(string username, int accountId)
        {
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorRTGSRow operatorRTGSRow in cfgOperatorDataSet.OperatorRTGS.Rows)
                {
                    if (operatorRTGSRow.username == username && operatorRTGSRow.accountId == accountId)
                    {
                        return operatorRTGSRow;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Next id for the inquire table, taken as the largest accountId plus one, with 1 for an
        /// empty table. Rows of different users can share an accountId, so the result only
        /// guarantees a value above every accountId stored so far.
        /// </summary>
        private int GetOperatorInquireNewId()
        {
            lock (cfgOperatorDataSet)
            {
                if (cfgOperatorDataSet.OperatorInquire.Count == 0)
                {
                    return 1;
                }
                else
                {
                    // For example, if rows hold accountIds 3, 3 and 8 for different users, the
                    // result is 9.
                    return (int)cfgOperatorDataSet.OperatorInquire.Compute("max(accountId)", "") + 1;
                }
            }
        }

        /// <summary>
        /// Fills a detached OperatorRTGS row from an OperatorRTGSInfo, including the owning
        /// username that forms part of the lookup key. The row must still be added to the table by
        /// the caller.
        /// </summary>
        private ISTCfgOperatorDataSet.OperatorRTGSRow OGInfo2OGRow(OperatorRTGSInfo accountInfo)
        {
            lock (cfgOperatorDataSet)
            {
                ISTCfgOperatorDataSet.OperatorRTGSRow accountRow = cfgOperatorDataSet.OperatorRTGS.NewOperatorRTGSRow();
                accountRow.accountId = accountInfo.accountId;
                accountRow.groupId = accountInfo.groupId;
                accountRow.jsxw = accountInfo.jsxw;
                accountRow.jszh = accountInfo.jszh;
                accountRow.jszhmc = accountInfo.jszhmc;
                accountRow.zhlx = accountInfo.zhlx;
                accountRow.bz = accountInfo.bz;
                accountRow.username = accountInfo.username;
                return accountRow;
            }
        }

        /// <summary>
        /// Inquire counterpart of OGInfo2OGRow: it copies the same eight fields into a new detached
        /// OperatorInquire row under the operator dataset lock.
        /// </summary>
        private ISTCfgOperatorDataSet.OperatorInquireRow OIInfo2OIRow(OperatorInquireInfo accountInfo)
        {
            lock (cfgOperatorDataSet)
            {
                ISTCfgOperatorDataSet.OperatorInquireRow accountRow = cfgOperatorDataSet.OperatorInquire.NewOperatorInquireRow();
                accountRow.accountId = accountInfo.accountId;
                accountRow.groupId = accountInfo.groupId;
                accountRow.jsxw = accountInfo.jsxw;
                accountRow.jszh = accountInfo.jszh;
                accountRow.jszhmc = accountInfo.jszhmc;
                accountRow.zhlx = accountInfo.zhlx;
                accountRow.bz = accountInfo.bz;
                accountRow.username = accountInfo.username;
                return accountRow;
            }
        }

        /// <summary>
        /// Turns an RTGS permission row into its transport object. The enabled flag stays behind,
        /// and no lock is taken, because the callers already hold the lock or have finished the
        /// lookup.
        /// </summary>
        private OperatorRTGSInfo OGRow2OGInfo(ISTCfgOperatorDataSet.OperatorRTGSRow accountRow)
        {
            OperatorRTGSInfo accountInfo = new OperatorRTGSInfo();
            accountInfo.accountId = accountRow.accountId;
            accountInfo.groupId = accountRow.groupId;
            accountInfo.jsxw = accountRow.jsxw;
            accountInfo.jszh = accountRow.jszh;
            accountInfo.jszhmc = accountRow.jszhmc;
            accountInfo.zhlx = accountRow.zhlx;
            accountInfo.bz = accountRow.bz;
            accountInfo.username = accountRow.username;
            return accountInfo;
        }

        /// <summary>
        /// Turns an inquire permission row into its transport object with the same eight fields as
        /// the RTGS conversion; enabled is not carried.
        /// </summary>
        private OperatorInquireInfo OIRow2OIInfo(ISTCfgOperatorDataSet.OperatorInquireRow accountRow)
        {
            OperatorInquireInfo accountInfo = new OperatorInquireInfo();
            accountInfo.accountId = accountRow.accountId;
            accountInfo.groupId = accountRow.groupId;
            accountInfo.jsxw = accountRow.jsxw;
            accountInfo.jszh = accountRow.jszh;
            accountInfo.jszhmc = accountRow.jszhmc;
            accountInfo.zhlx = accountRow.zhlx;
            accountInfo.bz = accountRow.bz;
            accountInfo.username = accountRow.username;
            return accountInfo;
        }

        /// <summary>
        /// Voucher permissions are keyed by username plus fundMapId rather than accountId, because
        /// each one grants rights on an account-to-bank mapping. The first match wins, and the
        /// group is not checked.
        /// </summary>
        public ISTCfgOperatorDataSet.OperatorVoucherRow FindOperatorVoucherById(string username, int fundMapId)
        {
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow operatorVoucherRow in cfgOperatorDataSet.OperatorVoucher.Rows)
                {
                    if (operatorVoucherRow.username == username && operatorVoucherRow.fundMapId == fundMapId)
                    {
                        return operatorVoucherRow;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Largest fundMapId in the voucher table plus one, or 1 when the table is empty. It does
        /// not look at the Fund table's ids.
        /// </summary>
        private int GetOperatorVoucherNewId()
        {
            lock (cfgOperatorDataSet)
            {
                if (cfgOperatorDataSet.OperatorVoucher.Count == 0)
                {
                    return 1;
                }
                else
                {
                    return (int)cfgOperatorDataSet.OperatorVoucher.Compute("max(fundMapId)", "") + 1;
                }
            }
        }

        /// <summary>
        /// Copies a voucher permission, that is a fund mapping plus its username, into a new
        /// detached OperatorVoucher row; adding it to the table is left to the caller.
        /// </summary>
        private ISTCfgOperatorDataSet.OperatorVoucherRow OperatorVoucherInfo2OperatorVoucherRow(OperatorVoucherInfo fundMapInfo)
        {
            lock (cfgOperatorDataSet)
            {
                ISTCfgOperatorDataSet.OperatorVoucherRow fundRow = cfgOperatorDataSet.OperatorVoucher.NewOperatorVoucherRow();
                fundRow.fundMapId = fundMapInfo.fundMapId;
                fundRow.groupId = fundMapInfo.groupId;
                fundRow.accountId = fundMapInfo.accountId;
                fundRow.bankACId = fundMapInfo.bankACId;
                fundRow.type = fundMapInfo.type;
                fundRow.username = fundMapInfo.username;
                return fundRow;
            }
        }

        /// <summary>
        /// Copies the six voucher fields back out of a row; the enabled flag is not included.
        /// </summary>
        private OperatorVoucherInfo OperatorVoucherRow2OperatorVoucherInfo(ISTCfgOperatorDataSet.OperatorVoucherRow fundRow)
        {
            OperatorVoucherInfo fundMapInfo = new OperatorVoucherInfo();
            fundMapInfo.fundMapId = fundRow.fundMapId;
            fundMapInfo.groupId = fundRow.groupId;
            fundMapInfo.accountId = fundRow.accountId;
            fundMapInfo.bankACId = fundRow.bankACId;
            fundMapInfo.type = fundRow.type;
            fundMapInfo.username = fundRow.username;
            return fundMapInfo;
        }

        #endregion

        #region 检索ISTCfg数据

        /// <summary>
        /// 根据cfgType获取对应的配置记录列表，具体的配置记录类型由远程调用参数数据类型确定。
        /// </summary>
        public RSERV_ERR_TYPE GetISTCfgList(ISTCfgType cfgType, int groupID, out ArrayList cfgList)
        {
            // Only the three cfgDataSet types are served here; the operator types go through
            // GetISTCfgOperatorList instead.
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgAccount:
                    return GetAccountList(groupID, out cfgList);
                case ISTCfgType.ISTCfgBankAC:
                    return GetBankACList(groupID, out cfgList);
                case ISTCfgType.ISTCfgFundMap:
                    return GetFundMapList(groupID, out cfgList);
                // Unknown types still return an empty non-null list with the not-found code, so
                // remote callers never get a null out value.
                default:
                    cfgList = new ArrayList();
                    return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
        }

        /// <summary>
        /// 根据cfgType获取操作员对应的配置记录列表，具体的配置记录类型由远程调用参数数据类型确定。
        /// </summary>
        public RSERV_ERR_TYPE GetISTCfgOperatorList(ISTCfgType cfgType, int groupID, out ArrayList cfgList)
        {
            // Group-wide listing of operator permissions for every user in the group; the overload
            // below narrows it to one username.
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgOperatorInquire:
                    return GetOperatorInquireList(groupID, out cfgList);
                case ISTCfgType.ISTCfgOperatorVoucher:
                    return GetOperatorVoucherList(groupID, out cfgList);
                case ISTCfgType.ISTCfgOperatorRTGS:
                    return GetOperatorRTGSList(groupID, out cfgList);
                default:
                    cfgList = new ArrayList();
                    return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
        }

        /// <summary>
        /// 根据cfgType获取某1个操作员对应的配置记录列表，具体的配置记录类型由远程调用参数数据类型确定。
        /// </summary>
        public RSERV_ERR_TYPE GetISTCfgOperatorList(ISTCfgType cfgType, string username, int groupID, out ArrayList cfgList)
        {
            // Like the group-wide overload, it returns an empty list with the not-found code for
            // any type outside the three operator types.
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgOperatorInquire:
                    return GetOperatorInquireList(username, groupID, out cfgList);
                case ISTCfgType.ISTCfgOperatorVoucher:
                    return GetOperatorVoucherList(username, groupID, out cfgList);
                case ISTCfgType.ISTCfgOperatorRTGS:
                    return GetOperatorRTGSList(username, groupID, out cfgList);
                default:
                    cfgList = new ArrayList();
                    return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetAccountList(int groupId, out ArrayList accountList)
        {
            // The list is built under the lock, so the snapshot matches a single state of the
            // Account table. The returned infos are separate objects, so the caller can read them
            // after the lock is released.
            lock (cfgDataSet)
            {
                accountList = new ArrayList();
                foreach (ISTCfgDataSet.AccountRow accountRow in cfgDataSet.Account.Rows)
                {
                    // Disabled rows are skipped, so a disabled account cannot be listed, while
                    // FindAccountById can still reach it by id.
                    if (accountRow.groupId == groupId && accountRow.enabled)
                    {
                        AccountInfo accountInfo = new AccountInfo();
                        accountInfo = ACRow2ACInfo(accountRow);
                        accountList.Add(accountInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的银行账户列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetBankACList(int groupId, out ArrayList bankACList)
        {
            // Same group-and-enabled filter as GetAccountList, applied to bank accounts. An empty
            // result still returns RSERV_ERR_SUCCESS.
            lock (cfgDataSet)
            {
                bankACList = new ArrayList();

                foreach (ISTCfgDataSet.BankRow bankRow in cfgDataSet.Bank.Rows)
                {
                    if (bankRow.groupId == groupId && bankRow.enabled)
                    {
                        BankACInfo bankACInfo = new BankACInfo();
                        bankACInfo = BankRow2BankInfo(bankRow);
                        bankACList.Add(bankACInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户银行关系列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetFundMapList(int groupId, out ArrayList fundMapList)
        {
            // Here the list is created before the lock, unlike the two methods above; the result
            // is the same, since only the table scan needs the lock.
            fundMapList = new ArrayList();
            lock (cfgDataSet)
            {
                foreach (ISTCfgDataSet.FundRow fundRow in cfgDataSet.Fund.Rows)
                {
                    if (fundRow.groupId == groupId && fundRow.enabled)
                    {
                        FundMapInfo fundMapInfo = new FundMapInfo();
                        fundMapInfo = FundRow2FundInfo(fundRow);
                        fundMapList.Add(fundMapInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorRTGSList(int groupId, out ArrayList accountList)
        {
            // Lists the enabled RTGS permissions of every operator in the group. Each matching row
            // is turned into an OperatorRTGSInfo and added in table order.
            lock (cfgOperatorDataSet)
            {
                accountList = new ArrayList();
                foreach (ISTCfgOperatorDataSet.OperatorRTGSRow accountRow in cfgOperatorDataSet.OperatorRTGS.Rows)
                {
                    if (accountRow.groupId == groupId && accountRow.enabled)
                    {
                        if (accountRow.accountId != -999 || accountRow.username != "__--__" || accountRow.enabled)
                        {
                            OperatorRTGSInfo accountInfo = new OperatorRTGSInfo();
                            accountInfo = OGRow2OGInfo(accountRow);
                            accountList.Add(accountInfo);
                        }
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorInquireList(int groupId, out ArrayList accountList)
        {
            // Group-wide inquire permissions, enabled rows only. An empty list comes back with
            // RSERV_ERR_SUCCESS.
            lock (cfgOperatorDataSet)
            {
                accountList = new ArrayList();
                foreach (ISTCfgOperatorDataSet.OperatorInquireRow accountRow in cfgOperatorDataSet.OperatorInquire.Rows)
                {
                    if (accountRow.groupId == groupId && accountRow.enabled)
                    {
                        OperatorInquireInfo accountInfo = new OperatorInquireInfo();
                        accountInfo = OIRow2OIInfo(accountRow);
                        accountList.Add(accountInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorRTGSList(string username, int groupId, out ArrayList accountList)
        {
            // One operator's RTGS permissions within a group: username, groupId and enabled must
            // all match.
            lock (cfgOperatorDataSet)
            {
                accountList = new ArrayList();
                foreach (ISTCfgOperatorDataSet.OperatorRTGSRow accountRow in cfgOperatorDataSet.OperatorRTGS.Rows)
                {
                    if (accountRow.username == username && accountRow.groupId == groupId && accountRow.enabled)
                    {
                        OperatorRTGSInfo accountInfo = new OperatorRTGSInfo();
                        accountInfo = OGRow2OGInfo(accountRow);
                        accountList.Add(accountInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorInquireList(string username, int groupId, out ArrayList accountList)
        {
            // One operator's inquire permissions within a group, filtered on username, groupId and
            // the enabled flag.
            lock (cfgOperatorDataSet)
            {
                accountList = new ArrayList();
                foreach (ISTCfgOperatorDataSet.OperatorInquireRow accountRow in cfgOperatorDataSet.OperatorInquire.Rows)
                {
                    if (accountRow.username == username && accountRow.groupId == groupId && accountRow.enabled)
                    {
                        OperatorInquireInfo accountInfo = new OperatorInquireInfo();
                        accountInfo = OIRow2OIInfo(accountRow);
                        accountList.Add(accountInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户银行关系列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorVoucherList(int groupId, out ArrayList fundMapList)
        {
            // Group-wide voucher permissions; the list is created before the lock is taken, as in
            // GetFundMapList.
            fundMapList = new ArrayList();
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow fundRow in cfgOperatorDataSet.OperatorVoucher.Rows)
                {
                    if (fundRow.groupId == groupId && fundRow.enabled)
                    {
                        OperatorVoucherInfo fundMapInfo = new OperatorVoucherInfo();
                        fundMapInfo = OperatorVoucherRow2OperatorVoucherInfo(fundRow);
                        fundMapList.Add(fundMapInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中检索某一账户组的账户银行关系列表，以备返回给ISTClient。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorVoucherList(string username, int groupId, out ArrayList fundMapList)
        {
            // One operator's voucher permissions within a group, filtered on username, groupId and
            // enabled.
            fundMapList = new ArrayList();
            lock (cfgOperatorDataSet)
            {
                foreach (ISTCfgOperatorDataSet.OperatorVoucherRow fundRow in cfgOperatorDataSet.OperatorVoucher.Rows)
                {
                    if (fundRow.username == username && fundRow.groupId == groupId && fundRow.enabled)
                    {
                        OperatorVoucherInfo fundMapInfo = new OperatorVoucherInfo();
                        fundMapInfo = OperatorVoucherRow2OperatorVoucherInfo(fundRow);
                        fundMapList.Add(fundMapInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 清空指定类型的操作员配置。
        /// </summary>
        /// <param name="cfgType">可选项为ISTCfgOperatorInquire, ISTCfgOperatorVoucher, ISTCfgOperatorRTGS。</param>
        public RSERV_ERR_TYPE ClearISTCfgOperatorList(ISTCfgType cfgType)
        {
            // Clears a whole permission table for every operator and group at once, with no group
            // or user filter and no operation log entry.
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgOperatorInquire:
                    lock (cfgOperatorDataSet)
                    {
                        // DataTable.Clear removes all rows from the in-memory table; the lock
                        // keeps list and find calls from seeing it half cleared.
                        cfgOperatorDataSet.OperatorInquire.Clear();
                    }
                    return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
                case ISTCfgType.ISTCfgOperatorVoucher:
                    lock (cfgOperatorDataSet)
                    {
                        cfgOperatorDataSet.OperatorVoucher.Clear();
                    }
                    return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
                case ISTCfgType.ISTCfgOperatorRTGS:
                    lock (cfgOperatorDataSet)
                    {
                        cfgOperatorDataSet.OperatorRTGS.Clear();
                    }
                    return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
                // Non-operator types fall through here, so cfgDataSet tables can never be cleared
                // by this method.
                default:
                    return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
        }

        /// <summary>
        /// accountId holds whichever id the type uses: an account id, a bankACId or a fundMapId.
        /// The group must match the record's own groupId, or the call fails with
        /// RSERV_ERR_MISMATCH.
        /// </summary>
        public RSERV_ERR_TYPE GetISTCfgInfo(ISTCfgType cfgType, int groupID, int accountId, out Object cfgInfo)
        {
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgAccount:
                    return GetAccountInfo(groupID, accountId, out cfgInfo);
                case ISTCfgType.ISTCfgBankAC:
                    return GetBankACInfo(groupID, accountId, out cfgInfo);
                case ISTCfgType.ISTCfgFundMap:
                    return GetFundMapInfo(groupID, accountId, out cfgInfo);
                default:
                    cfgInfo = null;
                    return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
        }

        /// <summary>
        /// 根据cfgType, username, groupID和各种id获取操作员对应的配置记录数据记录，具体的配置记录类型由远程调用参数数据类型确定。
        /// </summary>
        /// <param name="cfgType">可选项包括ISTCfgOperatorInquire, ISTCfgOperatorVoucher, ISTCfgOperatorRTGS</param>
        /// <param name="username">操作员，除非配置数据集数据被破坏，否则username和accountId应该能够唯一确定一条配置记录。</param>
        public RSERV_ERR_TYPE GetISTCfgOperatorInfo(ISTCfgType cfgType, string username, int groupID, int accountId, out Object cfgInfo)
        {
            // For the voucher type accountId is passed on as a fundMapId, because voucher rows are
            // keyed by username and fundMapId.
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgOperatorInquire:
                    return GetOperatorInquireInfo(username, groupID, accountId, out cfgInfo);
                case ISTCfgType.ISTCfgOperatorVoucher:
                    return GetOperatorVoucherInfo(username, groupID, accountId, out cfgInfo);
                case ISTCfgType.ISTCfgOperatorRTGS:
                    return GetOperatorRTGSInfo(username, groupID, accountId, out cfgInfo);
                default:
                    cfgInfo = null;
                    return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
        }

        /// <summary>
        /// Looks up many ids for one user and keeps each helper's return code out of the result.
        /// Every id therefore adds exactly one entry, and the method returns success even when
        /// lookups fail.
        /// </summary>
        public RSERV_ERR_TYPE GetISTCfgOperatorInfoList(ISTCfgType cfgType, string username, int groupID, List<int> accountIdList, out List<Object> cfgInfoList)
        {
            cfgInfoList = new List<object>();
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgOperatorInquire:
                    foreach (int accountId in accountIdList)
                    {
                        // This placeholder is overwritten by the out parameter at once, so its
                        // value never reaches the list.
                        Object obj = new Object();
                        // When the id is not found or belongs to another group, the helper still
                        // sets obj to a new empty info object, so the slot stays at the same index
                        // as the requested id, e.g. ids [4, 9] with 9 missing give [info for 4,
                        // empty info].
                        GetOperatorInquireInfo(username, groupID, accountId, out obj);
                        cfgInfoList.Add(obj);
                    }
                    break;
                case ISTCfgType.ISTCfgOperatorVoucher:
                    foreach (int accountId in accountIdList)
                    {
                        Object obj = new Object();
                        GetOperatorVoucherInfo(username, groupID, accountId, out obj);
                        cfgInfoList.Add(obj);
                    }
                    break;
                case ISTCfgType.ISTCfgOperatorRTGS:
                    foreach (int accountId in accountIdList)
                    {
                        Object obj = new Object();
                        GetOperatorRTGSInfo(username, groupID, accountId, out obj);
                        cfgInfoList.Add(obj);
                    }
                    break;
                // An unsupported type returns with cfgInfoList empty but non-null.
                default:
                    return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中查询指定的账户记录。
        /// </summary>
        private RSERV_ERR_TYPE GetAccountInfo(int groupId, int accountId, out Object accountInfo)
        {
            // The out value starts as an empty AccountInfo, so on not-found or mismatch the caller
            // receives that empty object rather than null.
            accountInfo = new AccountInfo();
            ISTCfgDataSet.AccountRow accountRow = FindAccountById(accountId);
            if (null == accountRow)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
            else if (accountRow.groupId != groupId)
            {
                // The record exists but belongs to another group; the out value is still the empty
                // placeholder.
                return RSERV_ERR_TYPE.RSERV_ERR_MISMATCH;
            }
            // A disabled account can still be returned here, because neither FindAccountById's
            // lookup by id nor the group test above checks enabled.
            accountInfo = ACRow2ACInfo(accountRow);
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中查询指定的银行账户记录。
        /// </summary>
        private RSERV_ERR_TYPE GetBankACInfo(int groupId, int bankACId, out Object bankACInfo)
        {
            // Same contract as GetAccountInfo for bank accounts: an empty placeholder is returned
            // first, then the not-found or mismatch code is checked, then the real conversion
            // happens.
            bankACInfo = new BankACInfo();
            ISTCfgDataSet.BankRow bankRow = FindBankACById(bankACId);
            if (null == bankRow)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
            else if (bankRow.groupId != groupId)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_MISMATCH;
            }
            bankACInfo = BankRow2BankInfo(bankRow);
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中查询指定的银行账户划拨关系记录。
        /// </summary>
        private RSERV_ERR_TYPE GetFundMapInfo(int groupId, int fundMapId, out Object fundMapInfo)
        {
            // Fund-map lookup by id with a group check; FindFundMapById takes the dataset lock
            // only while it scans.
            fundMapInfo = new FundMapInfo();
            ISTCfgDataSet.FundRow fundRow = FindFundMapById(fundMapId);
            if (null == fundRow)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
            else if (fundRow.groupId != groupId)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_MISMATCH;
            }
            fundMapInfo = FundRow2FundInfo(fundRow);
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中查询指定的账户权限记录。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorRTGSInfo(string username, int groupId, int accountId, out Object accountInfo)
        {
            // Two-key lookup of an RTGS permission followed by the group test. The conversion runs
            // after the find has released its lock.
            accountInfo = new OperatorRTGSInfo();
            ISTCfgOperatorDataSet.OperatorRTGSRow accountRow = FindOperatorRTGSById(username, accountId);
            if (null == accountRow)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
            else if (accountRow.groupId != groupId)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_MISMATCH;
            }
            accountInfo = OGRow2OGInfo(accountRow);
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中查询指定的账户权限记录。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorInquireInfo(string username, int groupId, int accountId, out Object accountInfo)
        {
            // Inquire permission lookup: username and accountId find the row, and then groupId
            // must agree with the caller's group.
            accountInfo = new OperatorInquireInfo();
            ISTCfgOperatorDataSet.OperatorInquireRow accountRow = FindOperatorInquireById(username, accountId);
            if (null == accountRow)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
            else if (accountRow.groupId != groupId)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_MISMATCH;
            }
            accountInfo = OIRow2OIInfo(accountRow);
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        /// <summary>
        /// 从配置数据集中查询指定的银行账户划拨权限记录。
        /// </summary>
        private RSERV_ERR_TYPE GetOperatorVoucherInfo(string username, int groupId, int fundMapId, out Object fundMapInfo)
        {
            // The id parameter here is a fundMapId, the second half of the voucher key alongside
            // username.
            fundMapInfo = new OperatorVoucherInfo();
            ISTCfgOperatorDataSet.OperatorVoucherRow fundRow = FindOperatorVoucherById(username, fundMapId);
            if (null == fundRow)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUNDRECORD;
            }
            else if (fundRow.groupId != groupId)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_MISMATCH;
            }
            fundMapInfo = OperatorVoucherRow2OperatorVoucherInfo(fundRow);
            return RSERV_ERR_TYPE.RSERV_ERR_SUCCESS;
        }

        #endregion

        #region 对ISTCfg数据修改操作

        /// <summary>
        /// 获取调用该DCOM服务的ISTClient登陆名。
        /// </summary>
        private String getISTClientCallerLoginName()
        {
            // The client puts an EtyImplicationParam into the remoting call context under
            // "ImplicationParam"; the as-cast yields null when it is missing or of another type.
            EtyImplicationParam eip = CallContext.GetData("ImplicationParam") as EtyImplicationParam;
            String name = "";
            // A missing context entry is logged as an error, and the name returned is empty, so
            // the operation logs that follow show no user.
            if (null == eip)
            {
                logger.PublishMsg(LogLevel.Error, true, "终端客户端在调用DCOM的RemotingServer服务时缺少参数.");
                return name;
            }
            name = eip.UserName;
            return name;
        }

        public RSERV_ERR_TYPE Add(ISTCfgType cfgType, Object cfgInfo)
        {
            // The caller's login name is read before the switch, so even a rejected type reads the
            // call context.
            String name = this.getISTClientCallerLoginName();
            RSERV_ERR_TYPE ret;
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgAccount:
                    // The direct cast throws InvalidCastException when cfgInfo does not match
                    // cfgType. Logging happens only after the add returns, so the logged result is
                    // the real outcome.
                    ret = AddAccount((AccountInfo)cfgInfo);
                    logger.PublishMsg(LogLevel.Operation, "终端用户" + name + ":添加了1个资金结算账户，结果:" + ret);
                    return ret;
                case ISTCfgType.ISTCfgBankAC:
                    ret = AddBankAC((BankACInfo)cfgInfo);
                    logger.PublishMsg(LogLevel.Operation, "终端用户" + name + ":添加了1个银行账户，结果：" + ret);
                    return ret;
                case ISTCfgType.ISTCfgFundMap:
                    ret = AddFundMap((FundMapInfo)cfgInfo);
                    logger.PublishMsg(LogLevel.Operation, "终端用户" + name + ":添加了1对资金结算账户与银行账户的划拨关系，结果：" + ret);
                    return ret;
                default:
                    // Unknown types are rejected with RSERV_ERR_INVALIDPARAM and are not written
                    // to the operation log.
                    return RSERV_ERR_TYPE.RSERV_ERR_INVALIDPARAM;
            }
        }

        public RSERV_ERR_TYPE AddOperatorRight(ISTCfgType cfgType, Object cfgInfo)
        {
            // The caller name read here is not used in the log messages below; each message names
            // the username stored in the permission record instead.
            String name = this.getISTClientCallerLoginName();
            RSERV_ERR_TYPE ret;
            switch (cfgType)
            {
                case ISTCfgType.ISTCfgOperatorInquire:
                    // The record is cast once for its username in the log, and cast again in the
                    // call itself; either cast throws if cfgInfo has the wrong type.
                    OperatorInquireInfo inQ = (OperatorInquireInfo)cfgInfo;
                    ret = AddOperatorInquire((OperatorInquireInfo)cfgInfo);
                    // The log line records the operator who receives the permission, with the add
                    // result, not the client that made the call.
                    logger.PublishMsg(LogLevel.Operation, "终端用户" + inQ.username + ":添加了1个资金结算账户的查询权限，结果：" + ret);
                    return ret;
                case ISTCfgType.ISTCfgOperatorVoucher:
                    OperatorVoucherInfo voucher = (OperatorVoucherInfo)cfgInfo;
                    ret = AddOperatorVoucher((OperatorVoucherInfo)cfgInfo);
                    logger.PublishMsg(LogLevel.Operation, "终端用户" + voucher.username + ":添加了1对资金结算账户与银行账户的划拨权限，结果：" + ret);
                    return ret;
                case ISTCfgType.ISTCfgOperatorRTGS:
                    OperatorRTGSInfo pay = (OperatorRTGSInfo)cfgInfo;
                    ret = AddOperatorRTGS((OperatorRTGSInfo)cfgInfo);
                    logger.PublishMsg(LogLevel.Operation, "终端用户" + pay.username + ":添加了1个RTGS资金结算账户权限，结果：" + ret);
                    return ret;
                default:
                    return RSERV_ERR_TYPE.RSERV_ERR_INVALIDPARAM;
            }
        }

        #endregion
    }
}

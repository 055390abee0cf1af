/*
 * Exercises the IST services for user configuration, IST configuration and vouchers through .NET
 * Remoting proxies on the channel the remoting tests open. Url lazily opens that channel and
 * registers the three services once per process. AsTerminal runs a test's calls on a pool thread
 * with the user name in the CallContext, and fails if they take longer than 60 seconds. Several
 * tests construct a new service object between two AsTerminal blocks, so the data files are read
 * again and saved data is checked across a restart. Names and ids are randomised so repeated runs
 * against the same data files do not collide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.ISTVoucher;
using MISAREN.DCOM.Remoting;
using Xunit;

namespace DCOM.Tests
{
    public class ISTServiceTests
    {
        // The remoting tests' channel (D-COM.Config on a free loopback port), with the IST services registered as ctlDCOM does.
        static readonly Lazy<string> Url = new Lazy<string>(() =>
        {
            // Reading RemotingTests.Url first opens the channel before the services register on
            // it. Lazy runs this body only once, even when tests start in parallel.
            string url = RemotingTests.Url.Value;
            ISTUserCfg.StartupRemotingServer();
            ISTCfg.StartupRemotingServer();
            ISTManageVoucher.StartupRemotingServer();
            return url;
        });

        // Runs a terminal's calls to one service as the given user, with a time limit.
        static void AsTerminal<TService>(string userName, string uri, Action<TService> calls)
        {
            // Forced on the test thread, so channel setup happens before the timed task starts.
            string url = Url.Value;
            Task task = Task.Run(() =>
            {
                // Set on the same pool thread that makes the calls, under the key
                // ImplicationParam, so the service can tell which user is calling.
                CallContext.SetData("ImplicationParam", new EtyImplicationParam { UserName = userName });
                // The proxy address is the channel URL followed by the service's URI, for example
                // the URL followed by "IUserCfg".
                calls((TService)Activator.GetObject(typeof(TService), url + uri));
            });
            // Wait returns false on timeout, and a failed assertion inside calls comes back out of
            // Wait as an AggregateException.
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "remoting call timed out");
        }

        static string NewName(string prefix)
        {
            // For example, "op" plus the first 8 hex digits of a new GUID gives a 10-character
            // name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void TerminalUserLogsInHeartbeatsAndLogsOut()
        {
            AsTerminal<IUserCfg>("admin", "IUserCfg", users =>
            {
                EtyISTUserInfo user, online;
                Assert.Equal(RSERV_ERR_TYPE.PASSWORD_ERROR, users.Login("admin", "wrong", out user));
                Assert.Equal(RSERV_ERR_TYPE.OK, users.Login("admin", "12345678", out user));
                Assert.True(user.UserBaseInfo.isAdministrator);
                // A second login by a user who is already online is refused.
                Assert.Equal(RSERV_ERR_TYPE.USER_EXISTED, users.Login("admin", "12345678", out user));

                Assert.Equal(RSERV_ERR_TYPE.OK, users.HeartBeat(out online));
                // The heartbeat reports the caller's machine address, which is loopback here.
                Assert.Equal("127.0.0.1", online.MachineIP);
                Assert.Equal(RSERV_ERR_TYPE.OK, users.Logout());
                // After logout, a heartbeat for the same session is refused as offline.
                Assert.Equal(RSERV_ERR_TYPE.USER_OFFLINE, users.HeartBeat(out online));
            });
        }

        [Fact]
        public void AdministratorAddsAUserAndGivesItARightThatARestartReadsBack()
        {
            string name = NewName("op");
            // Captured by both terminal blocks, so the second block can read back the user the
            // first one created.
            int userId = 0;
            AsTerminal<IUserCfg>("admin", "IUserCfg", users =>
            {
                EtyISTUserInfo admin;
                Assert.Equal(RSERV_ERR_TYPE.OK, users.Login("admin", "12345678", out admin));
                // Logout runs in finally so the admin session does not stay online; otherwise a
                // later Login as admin would get USER_EXISTED.
                try
                {
                    EtyISTUserInfo user = new EtyISTUserInfo();
                    user.UserBaseInfo.name = name;
                    user.UserBaseInfo.passWord = "pw";
                    user.UserBaseInfo.description = "operator";
                    user.UserBaseInfo.isGroupLeader = true;
                    Assert.Equal(RSERV_ERR_TYPE.OK, users.Add(user));
                    // Adding the same user twice is refused.
                    Assert.Equal(RSERV_ERR_TYPE.USER_EXISTED, users.Add(user));

                    ArrayList list;
                    Assert.Equal(RSERV_ERR_TYPE.OK, users.GetUserList(admin.UserBaseInfo.userId, out list));
                    EtyISTUserInfo added = list.Cast<EtyISTUserInfo>().Single(u => u.UserBaseInfo.name == name);
                    userId = added.UserBaseInfo.userId;
                    added.UserRightsList = new List<EtyISTSingleRight> { new EtyISTSingleRight(0, "SendFile", "7", false) };
                    Assert.Equal(RSERV_ERR_TYPE.OK, users.Update(UpdateField.AUTH_User_Right, added));
                }
                finally
                {
                    users.Logout();
                }
            });

            // A new service object loads UserCfg.dat and AuthCfg.dat again.
            new ISTUserCfg();
            AsTerminal<IUserCfg>("admin", "IUserCfg", users =>
            {
                EtyISTUserInfo read;
                Assert.Equal(RSERV_ERR_TYPE.OK, users.GetUserInfo(userId, out read));
                Assert.Equal(name, read.UserBaseInfo.name);
                Assert.Contains(read.UserRightsList, r => r.rightNo == "7" && r.rightName == "SendFile");
            });
        }

        [Fact]
        public void AccountAndBankAccountAreAddedListedReadBackAfterARestartAndDeleted()
        {
            string jszh = NewName("J"), skyhzh = NewName("S");
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                AccountInfo account = new AccountInfo { groupId = 5, jsxw = "001", jszh = jszh, jszhmc = "Settlement", zhlx = 1, bz = "RMB" };
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.Add(ISTCfgType.ACCOUNT, account));
                // The same account added again is refused with FAIL.
                Assert.Equal(RSERV_ERR_TYPE.FAIL, cfg.Add(ISTCfgType.ACCOUNT, account));
                BankACInfo bank = new BankACInfo { groupId = 5, yhkhmc = "Payee", skyhmc = "Bank", skyhzh = skyhzh, skyhhh = "123", zhlx = 1, bz = "RMB" };
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.Add(ISTCfgType.BANKAC, bank));
            });

            // A new service object loads ISTCfg.dat again.
            new ISTCfg();
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                ArrayList accounts, banks;
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetISTCfgList(ISTCfgType.ACCOUNT, 5, out accounts));
                AccountInfo account = accounts.Cast<AccountInfo>().Single(a => a.jszh == jszh);
                Assert.Equal("Settlement", account.jszhmc);
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetISTCfgList(ISTCfgType.BANKAC, 5, out banks));
                BankACInfo bank = banks.Cast<BankACInfo>().Single(b => b.skyhzh == skyhzh);

                // Deletes by the ids the service assigned, read back from the lists above.
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.Delete(ISTCfgType.ACCOUNT, account.accountId));
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.Delete(ISTCfgType.BANKAC, bank.bankACId));
                // Return codes are not checked here; the lists are only reloaded to confirm the
                // entries are gone.
                cfg.GetISTCfgList(ISTCfgType.ACCOUNT, 5, out accounts);
                cfg.GetISTCfgList(ISTCfgType.BANKAC, 5, out banks);
                Assert.DoesNotContain(accounts.Cast<AccountInfo>(), a => a.jszh == jszh);
                Assert.DoesNotContain(banks.Cast<BankACInfo>(), b => b.skyhzh == skyhzh);
            });
        }

        [Fact]
        public void WorkflowStepsSavedAreReadBack()
        {
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                bool fill, check, auth, send, copyFill, reSend;
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.SaveStep(ISTStepCfgType.CLEAR, true, false, true, false, false, true));
                // The two step types get opposite flags, so reading both back shows each type kept
                // its own settings.
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.SaveStep(ISTStepCfgType.GGT, false, true, false, true, true, false));
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetStep(ISTStepCfgType.CLEAR, out fill, out check, out auth, out send, out copyFill, out reSend));
                Assert.Equal(new[] { true, false, true, false, false, true }, new[] { fill, check, auth, send, copyFill, reSend });
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetStep(ISTStepCfgType.GGT, out fill, out check, out auth, out send, out copyFill, out reSend));
                Assert.Equal(new[] { false, true, false, true, true, false }, new[] { fill, check, auth, send, copyFill, reSend });
            });
        }

        [Fact]
        public void VoucherGoesFillCheckAuthSendAndAStepItsStateDoesNotAllowIsRefused()
        {
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.SaveStep(ISTStepCfgType.VOUCHER, true, true, true, true, true, true)));
            string jszh = NewName("V");
            AsTerminal<IVoucher>("admin", "IVoucher", vouchers =>
            {
                VoucherInfo voucher = new VoucherInfo { GroupID = 6, jszh = jszh, bz = "RMB", skyhzh = "622", hkje = 1250.5m, zy = "settle", HYDH = "H1", TradeDate = DateTime.Today, ywlb = "01", type = 1, filler = 2, fillerName = "filler" };
                int id;
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.Fill(voucher, out id));

                // The check step is required, so a filled voucher cannot be authorised yet.
                Assert.Equal(RSERV_ERR_TYPE.TYPE_INVALID, vouchers.Auth(id, 1));
                voucher.voucherId = id;
                // A check with a different summary must not match the filled voucher.
                voucher.zy = "other";
                Assert.Equal(RSERV_ERR_TYPE.VOUCHER_CHECK_NOT_MATCHED, vouchers.Check(voucher));
                voucher.zy = "settle";
                voucher.checker = 3;
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.Check(voucher));
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.Auth(id, 1));

                // The terminal sends the instruction and records the voucher as sent.
                VoucherInfo read;
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.GetVoucherInfo(6, id, out read));
                Assert.Equal(VoucherState.AUTHED, read.state);
                Assert.Equal("admin", read.autherName);
                // Plays the terminal's part: marks the voucher sent with a serial number.
                read.state = VoucherState.SENT;
                read.LSNum = "00000001";
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.Update(read));
                // A sent voucher cannot be unauthorised.
                Assert.Equal(RSERV_ERR_TYPE.TYPE_INVALID, vouchers.UnAuth(id));

                // Today's vouchers are found by date too.
                List<VoucherInfo> history;
                // A range of today to today must include the voucher filled today.
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.GetVoucherList(6, DateTime.Today, DateTime.Today, out history));
                VoucherInfo sent = history.Single(v => v.jszh == jszh);
                Assert.Equal(VoucherState.SENT, sent.state);
                Assert.Equal(3, sent.checker);
                Assert.Equal("00000001", sent.LSNum);
            });
        }

        [Fact]
        public void PagedVoucherQueryCountsAndListsOnlyTheGroupsVouchers()
        {
            AsTerminal<IVoucher>("admin", "IVoucher", vouchers =>
            {
                // One voucher goes to group 6 and one to group 9, so the query for 9 can show that
                // group 6 is left out.
                foreach (int group in new[] { 6, 9 })
                {
                    int id;
                    Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.Fill(new VoucherInfo { GroupID = group, jszh = NewName("P"), bz = "RMB", skyhzh = "622", hkje = 1m, zy = "page", HYDH = "H1", TradeDate = DateTime.Today, ywlb = "01", type = 1, filler = 2, fillerName = "filler" }, out id));
                }
                int pages, count;
                List<EtyInfoRecord> records;
                // Filter "State>=0", starting at page 0 with room for 1000 records, so the whole
                // group fits on one page.
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.GetInfoRecordListOfPage(9, "State>=0", 0, 1000, out pages, out count, out records));
                Assert.NotEmpty(records);
                Assert.All(records, record => Assert.Equal(9, record.GroupID));
                // The overload without records must report the same count as the list above.
                Assert.Equal(RSERV_ERR_TYPE.OK, vouchers.GetInfoRecordListOfPage(9, "State>=0", 0, 1000, out pages, out count));
                Assert.Equal(records.Count, count);
            });
        }

        [Fact]
        public void ZDGDCashDeductionIsTakenFromTheQuotaAndOneBeyondTheRemainIsRefused()
        {
            string account = NewName("Z");
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                EtyZDGDConfigInfoItem quota = new EtyZDGDConfigInfoItem { BizType = "ISTTEST", Account = account, Total = "1000", Remain = "1000", ConfigTime = DateTime.Now };
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.ZDGD_AddConfigInfoItem("ISTTEST", quota));
                // A second quota for the same account is refused.
                Assert.Equal(RSERV_ERR_TYPE.DATA_EXIST, cfg.ZDGD_AddConfigInfoItem("ISTTEST", quota));

                EtyZDGDConfigInfoItem item;
                EtyZDGDProcInfo proc;
                string recordId = NewName("R");
                // 1000 - 600.25 leaves a remain of 399.75.
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.ZDGD_SubCash("ISTTEST", recordId, account, 600.25, out item, out proc));
                Assert.Equal(399.75m, decimal.Parse(item.Remain));
                // Reusing a record id is refused, even with a different amount.
                Assert.Equal(RSERV_ERR_TYPE.DATA_EXIST, cfg.ZDGD_SubCash("ISTTEST", recordId, account, 1, out item, out proc));
                // 400 exceeds the 399.75 remaining and is refused.
                Assert.Equal(RSERV_ERR_TYPE.NULL_REMAIN, cfg.ZDGD_SubCash("ISTTEST", NewName("R"), account, 400, out item, out proc));

                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.ZDGD_QueryConfigInfoItem("ISTTEST", account, out item));
                // The two refused deductions left the remain unchanged.
                Assert.Equal(399.75m, decimal.Parse(item.Remain));
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.ZDGD_DeleteConfigInfoItem("ISTTEST", account));
            });
        }

        [Fact]
        public void ZDGDRecordsStayReadableAfterTheVoucherStoresDailyInit()
        {
            string account = NewName("Z"), recordId = NewName("R");
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                EtyZDGDConfigInfoItem item;
                EtyZDGDProcInfo proc;
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.ZDGD_AddConfigInfoItem("ISTTEST", new EtyZDGDConfigInfoItem { BizType = "ISTTEST", Account = account, Total = "100", Remain = "100", ConfigTime = DateTime.Now }));
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.ZDGD_SubCash("ISTTEST", recordId, account, 10, out item, out proc));
            });

            // The voucher store's start-up and midnight init scans its own folder.
            ISTManageVoucher.DailyInit();
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                List<EtyZDGDProcInfo> procs;
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.ZDGD_QueryProcInfoList("ISTTEST", out procs));
                // The deduction made before DailyInit must still be listed.
                Assert.Contains(procs, p => p.RecordID == recordId);
                cfg.ZDGD_DeleteConfigInfoItem("ISTTEST", account);
            });
        }

        [Fact]
        public void AnUpdatedAuthListThatDoesNotParseLeavesTheRightsInForce()
        {
            // The running program has made its folders (the update folder in FileTaskManager.CreateFileDir).
            Directory.CreateDirectory(DCOMSystemBizFlag.ConfigFileDir);
            Directory.CreateDirectory(ConfigInfoXML.GetInstance().UpdateFileDir);
            // Loads the current rights, whose count is the baseline for the test.
            new ISTUserCfg();
            int rights = ISTUserCfg.GetUserDataSet().AuthList.Count;
            Assert.True(rights > 0);
            string latest = ConfigInfoXML.GetInstance().UpdateFileDir + "\\AuthList.dat";
            try
            {
                // The file is encrypted with the program's own encryptor, so it decrypts, but the
                // XML inside is cut off before its closing tags and cannot be parsed.
                using (CryptoStream file = new CryptoStream(File.Create(latest), GlobalCrypt.getEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] xml = Encoding.UTF8.GetBytes("<DocumentElement><AuthList><AuthCode>0211</AuthCode>");
                    file.Write(xml, 0, xml.Length);
                }

                ISTUserCfg.UpdateAuthList();

                // The failed update must leave the same number of rights in force.
                Assert.Equal(rights, ISTUserCfg.GetUserDataSet().AuthList.Count);
            }
            finally
            {
                File.Delete(latest);
                // Removes any Auth*.dat.* files left in the update folder, so later runs start
                // clean.
                foreach (string backup in Directory.GetFiles(ConfigInfoXML.GetInstance().UpdateFileDir, "Auth*.dat.*"))
                    File.Delete(backup);
            }
        }

        [Fact]
        public void OperatorRightsLookedUpByListAreReportedFound()
        {
            string user = NewName("op");
            // Random.Next excludes its upper bound, so ids fall between 100000 and 899999.
            int accountId = new Random().Next(100000, 900000);
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.AddOperatorRight(ISTCfgType.OperatorInquire, new OperatorInquireInfo { username = user, accountId = accountId, groupId = 7, jsxw = "001", jszh = NewName("J"), jszhmc = "Settlement", zhlx = 1, bz = "RMB" }));
                List<object> infos;
                // Looks up the rights by a list holding the single account id.
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetISTCfgOperatorInfoList(ISTCfgType.OperatorInquire, user, 7, new List<int> { accountId }, out infos));
                Assert.Equal(accountId, ((OperatorInquireInfo)infos.Single()).accountId);
            });
        }

        [Fact]
        public void GroupDeleteOfTwoAccountsRemovesTheRightsOfBothForGood()
        {
            string user = NewName("op");
            // Two consecutive ids are used, so one group delete covers both rights.
            int first = new Random().Next(100000, 900000), second = first + 1;
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                foreach (int id in new[] { first, second })
                    Assert.Equal(RSERV_ERR_TYPE.OK, cfg.AddOperatorRight(ISTCfgType.OperatorInquire, new OperatorInquireInfo { username = user, accountId = id, groupId = 7, jsxw = "001", jszh = NewName("J"), jszhmc = "Settlement", zhlx = 1, bz = "RMB" }));
                // Deletes by the Group type with both account ids in one call.
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.DeleteOperatorRightList(ISTCfgType.Group, user, new List<int> { first, second }));
            });

            new ISTCfg();
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                ArrayList rights;
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetISTCfgOperatorList(ISTCfgType.OperatorInquire, user, 7, out rights));
                // After the reload, no inquiry right for this user in group 7 remains.
                Assert.Empty(rights);
            });
        }

        [Fact]
        public void BankAccountRightDeletedStaysDeletedAfterARestart()
        {
            string user = NewName("op");
            int bankACId = new Random().Next(100000, 900000);
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                // The same random value is used for every id, so the delete below matches it by
                // bank account id.
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.AddOperatorRight(ISTCfgType.OperatorVoucher, new OperatorVoucherInfo { username = user, fundMapId = bankACId, groupId = 7, accountId = bankACId, bankACId = bankACId, type = 1 }));
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.DeleteOperatorRight(ISTCfgType.ISTCfgPublicBankAccountPrPs, bankACId));
            });

            new ISTCfg();
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                ArrayList rights;
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetISTCfgOperatorList(ISTCfgType.OperatorVoucher, user, 7, out rights));
                Assert.Empty(rights);
            });
        }

        [Fact]
        public void OperatorRightsAreKeptWhenALoadRebuildsTheMissingRTGSRights()
        {
            string user = NewName("op");
            int accountId = new Random().Next(100000, 900000);
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.AddOperatorRight(ISTCfgType.OperatorInquire, new OperatorInquireInfo { username = user, accountId = accountId, groupId = 7, jsxw = "001", jszh = NewName("J"), jszhmc = "Settlement", zhlx = 1, bz = "RMB" })));

            // The permission file is saved without RTGS rows, as one written before RTGS rights existed.
            ISTCfg service = new ISTCfg();
            // The distinct account ids are collected into a list before deleting, because each
            // delete changes the table being read.
            foreach (int id in ISTCfg.GetCfgDataSet().ISTCfgOptDS.Tables["OperatorRTGS"].Rows.Cast<System.Data.DataRow>().Select(r => (int)r["accountId"]).Distinct().ToList())
                service.DeleteOperatorRTGS(id);

            // Reloading rebuilds the missing RTGS rights, and the inquiry right added above must
            // survive it.
            new ISTCfg();
            AsTerminal<IISTCfg>("admin", "IISTCfg", cfg =>
            {
                ArrayList rights;
                Assert.Equal(RSERV_ERR_TYPE.OK, cfg.GetISTCfgOperatorList(ISTCfgType.OperatorInquire, user, 7, out rights));
                Assert.Equal(accountId, rights.Cast<OperatorInquireInfo>().Single().accountId);
            });
        }
    }
}

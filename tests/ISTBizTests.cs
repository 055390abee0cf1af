/*
 * Runs the IBIZ remoting service end to end. Both tests share one lazily started service URL. Each
 * test runs its calls on a worker task that sets user ist1 in the call context and gets a proxy
 * through Activator.GetObject. AddPay seeds a FILLED PAY record for FJY in both tests. The first
 * test adds, pages, updates and checks a record; the second saves an FJY step configuration and
 * walks the Check and Auth refusals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.Remoting;
using Xunit;

namespace DCOM.Tests
{
    public class ISTBizTests
    {
        /// <summary>
        /// Lazy makes StartService run once, on first use, so both tests share one service and one
        /// set of recreated daily files.
        /// </summary>
        static readonly Lazy<string> Url = new Lazy<string>(StartService);

        // The remoting channel of RemotingTests (D-COM.Config on a free loopback port), with IBIZ registered on it as
        // ctlDCOM does. Today's FJYPAY files are removed first, so the service creates them itself.
        static string StartService()
        {
            // Reading RemotingTests.Url.Value first registers that class's channel before IBIZ is
            // published on it; the returned URL is the prefix of the IBIZ endpoint.
            string url = RemotingTests.Url.Value;
            // CreateDirectory returns the folder whether or not it already existed, so the
            // FJYPAY.* search also works on a first run.
            foreach (string file in Directory.GetFiles(Directory.CreateDirectory(ConfigInfoXML.GetInstance().TodayFoldOfISTDailyData).FullName, "FJYPAY.*"))
                File.Delete(file);
            ISTManageBIZ.StartupRemotingServer();
            return url + "IBIZ";
        }

        // Runs a terminal's calls as user "ist1", with a time limit.
        static T AsTerminal<T>(Func<IBIZ, T> calls)
        {
            string url = Url.Value;
            Task<T> task = Task.Run(() =>
            {
                // The user is set on the thread that makes the proxy calls, so each call from this
                // task carries user ist1.
                CallContext.SetData("ImplicationParam", new EtyImplicationParam { UserName = "ist1" });
                return calls((IBIZ)Activator.GetObject(typeof(IBIZ), url));
            });
            // A hung channel fails the test after 60 seconds instead of blocking the run; an
            // exception thrown inside calls is rethrown by Wait, wrapped in an AggregateException.
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "remoting call timed out");
            return task.Result;
        }

        static EtyInfoRecord AddPay(IBIZ biz, string orderId)
        {
            // The record starts FILLED with check field v1; the second test checks with v1 again
            // and relies on that value.
            EtyInfoRecord rec = new EtyInfoRecord { OrdrID = orderId, GroupID = 3, BizTp = "PAY", InstrTp = "A", State = (short)RecordState.FILLED, CheckField = "v1", Data = "{\"je\":100}" };
            // The ID the service assigns is written into rec.ID through out, so later calls refer
            // to the stored row.
            Assert.Equal(RSERV_ERR_TYPE.OK, biz.AddInfoRecord("FJY", "PAY", rec, out rec.ID));
            return rec;
        }

        [Fact]
        public void InfoRecordIsAddedReadByPageUpdatedAndChecked()
        {
            // Ten hex characters of a new GUID make the order ID unique, so the ClientOrderID
            // filter below matches only this record, and totalRec is 1.
            string orderId = Guid.NewGuid().ToString("N").Substring(0, 10);
            AsTerminal(biz =>
            {
                EtyInfoRecord rec = AddPay(biz, orderId);
                // The database name joins FJY, PAY and the day string, and a companion file with a
                // .bk suffix must exist beside it.
                string db = Path.Combine(ConfigInfoXML.GetInstance().TodayFoldOfISTDailyData, "FJYPAY." + ISTManageBIZ.TodayString + ".db3");
                Assert.True(File.Exists(db) && File.Exists(db + ".bk"));

                int totalPage, totalRec;
                List<EtyInfoRecord> page;
                // This asks for page 0 with at most 10 rows. The filter names ClientOrderID while
                // the record sets OrdrID; the assertions show that the one is stored as the other.
                Assert.Equal(RSERV_ERR_TYPE.OK, biz.GetInfoRecordListOfPage("FJY", "PAY", "ClientOrderID='" + orderId + "'", 0, 10, out totalPage, out totalRec, out page));
                Assert.Equal(1, totalRec);
                Assert.Equal(rec.ID, Assert.Single(page).ID);
                Assert.Equal("{\"je\":100}", page[0].Data);

                rec.Data = "{\"je\":200}";
                rec.CheckField = "v2";
                Assert.Equal(RSERV_ERR_TYPE.OK, biz.UpdateInfoRecord("FJY", "PAY", rec));
                // Check passes with the updated check field v2, and the stored row keeps the
                // updated data and moves from FILLED to CHECKED.
                Assert.Equal(RSERV_ERR_TYPE.OK, biz.Check("FJY", "PAY", rec, 1));
                EtyInfoRecord stored;
                Assert.Equal(RSERV_ERR_TYPE.OK, biz.GetInfoRecord("FJY", "PAY", rec.ID, out stored));
                Assert.Equal("{\"je\":200}", stored.Data);
                Assert.Equal((short)RecordState.CHECKED, stored.State);
                return 0;
            });
        }

        [Fact]
        public void UnderAStepThatRequiresCheckAuthOfAFilledRecordIsRefused()
        {
            AsTerminal(biz =>
            {
                // After the FJY step is saved with these flags, Auth of a record that is only
                // FILLED is refused, as the next assertion shows.
                Assert.Equal(RSERV_ERR_TYPE.OK, new ISTCfg().SaveStep(ISTStepCfgType.FJY, true, true, true, true, false, false));
                EtyInfoRecord rec = AddPay(biz, Guid.NewGuid().ToString("N").Substring(0, 10));
                Assert.Equal(RSERV_ERR_TYPE.INVALID_OPERATION, biz.Auth("FJY", "PAY", rec, 1));

                // A check field that differs from the stored one is refused; the stored one checks, and then Auth passes.
                rec.CheckField = "other";
                Assert.Equal(RSERV_ERR_TYPE.VOUCHER_CHECK_NOT_MATCHED, biz.Check("FJY", "PAY", rec, 1));
                rec.CheckField = "v1";
                Assert.Equal(RSERV_ERR_TYPE.OK, biz.Check("FJY", "PAY", rec, 1));
                // A second Check of a record that is already checked is refused as
                // INVALID_OPERATION.
                Assert.Equal(RSERV_ERR_TYPE.INVALID_OPERATION, biz.Check("FJY", "PAY", rec, 1));
                Assert.Equal(RSERV_ERR_TYPE.OK, biz.Auth("FJY", "PAY", rec, 1));
                return 0;
            });
        }
    }
}

/*
 * Exercises the record-file, message-file, archive, code and certificate libraries directly, with
 * each test building its own inputs in a new temporary directory so no test depends on another's
 * files. NewDir and SxRecord are also used by the remoting tests. WriteSxFile produces a DBF file
 * with known contents for the DBF tests. The ISF tests write messages, close the file and reopen
 * it with a new ISFFile, so reads go through the reopened file rather than through the instance
 * that wrote it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MISAREN.CA;
using MISAREN.DCOM.DBFile;
using MISAREN.ISF;
using MISAREN.Zip;
using Xunit;

namespace DCOM.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Each call returns a new directory under the system temp path that already exists. The
        /// "N" GUID format gives 32 hex digits with no hyphens, so names do not collide between
        /// tests or runs. Nothing deletes the directory afterwards.
        /// </summary>
        internal static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dcomtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Gives every listed field a value before the record is written. One group gets empty
        /// strings, one "1.00", one "0" and one a fixed eight-digit date string. SXSQLS and SXSKHH
        /// are in none of the lists, so they come only from the two arguments.
        /// </summary>
        internal static ISTSXREC SxRecord(string lsNum, string skhh)
        {
            ISTSXREC rec = new ISTSXREC();
            foreach (string name in new[] { "SXJGBS", "SXJYDM", "SXMXZH", "SXDWMC", "SXHBDH", "SXSKZH", "SXFKHH", "SXFKZH",
                "SXFKHM", "SXFKTD", "SXBMMY", "SXZYNR", "SXSQSJ", "SXXYSJ", "SXXYJG", "SXCLBZ", "SXBYZD", "SXYWLB", "SXBYZF" })
                rec.SetValue(name, "");
            foreach (string name in new[] { "SXFSJE", "SXDQYE", "SXYEJS", "SXSKJE", "SXCSJE", "SXFKJE", "SXCFJE", "SXBYSZ" })
                rec.SetValue(name, "1.00");
            foreach (string name in new[] { "SXCXLS", "SXSKBS", "SXCSBS", "SXFKBS", "SXCFBS", "SXXYLS" })
                rec.SetValue(name, "0");
            foreach (string name in new[] { "SXJZRQ", "SXSQRQ", "SXXYRQ" })
                rec.SetValue(name, "20240105");
            rec.SXSQLS = lsNum;
            rec.SXSKHH = skhh;
            return rec;
        }

        /// <summary>
        /// Writes ZJSXK.dbf with one record per skhh value, and record i gets SXSQLS "i+1", so
        /// serial numbers run 1..n in file order. The position passed is dbf.RecNum, the current
        /// count, so each record goes at the end. Opening a path that does not exist yet succeeds
        /// here. Closing before returning lets the caller open the same path with a new ISTSXDBF.
        /// </summary>
        static string WriteSxFile(string dir, params string[] skhh)
        {
            string path = Path.Combine(dir, "ZJSXK.dbf");
            ISTSXDBF dbf = new ISTSXDBF(path);
            Assert.True(dbf.Open());
            for (int i = 0; i < skhh.Length; i++)
                Assert.True(dbf.AppendRecord(SxRecord((i + 1).ToString(), skhh[i]), dbf.RecNum));
            dbf.Close();
            return path;
        }

        [Fact]
        public void DbfRecordsAppendedAreReadBackAndFoundBySerialNumber()
        {
            // Three records: SXSKHH "001".."003" with SXSQLS "1".."3".
            string path = WriteSxFile(NewDir(), "001", "002", "003");
            ISTSXDBF dbf = new ISTSXDBF(path);
            Assert.True(dbf.Open());
            Assert.Equal(3, dbf.RecNum);
            // GetRecord(start, count) returns base Record instances, so each is cast to ISTSXREC
            // to read typed fields. recs[1] is the second record written ("002"), and recs[2] has
            // SXSQLS "3".
            MISAREN.DCOM.DBFile.Record[] recs = dbf.GetRecord(0, 3);
            Assert.Equal("002", ((ISTSXREC)recs[1]).SXSKHH);
            Assert.Equal("3", ((ISTSXREC)recs[2]).SXSQLS);
            // IndexOfRecord(serial, start): serial 2 sits at index 1 when searching from 0.
            // Starting at index 2 passes it, and serial 9 was never written, so both of those give
            // -1.
            Assert.Equal(1, dbf.IndexOfRecord(2, 0));
            Assert.Equal(-1, dbf.IndexOfRecord(2, 2));
            Assert.Equal(-1, dbf.IndexOfRecord(9, 0));
            dbf.Close();
        }

        [Fact]
        public void CheckDbfPassesAllowedValuesAndRejectsOthers()
        {
            string path = WriteSxFile(NewDir(), "001", "777");
            string msg = "";
            // The file holds SXSKHH values "001" and "777", and both are in the allowed list, so
            // the check is OK.
            Assert.Equal(ISCPException.EXCEPTIONTYPE.OK,
                CheckDBF.DoCheck(path, "SXSKHH", new[] { "001", "777" }, "SXSKHH#C#15#0-SXSQLS#N#8#0", ref msg));
            // With only "001" allowed, the "777" record fails and msg names the offending value.
            ISCPException.EXCEPTIONTYPE ret = CheckDBF.DoCheck(path, "SXSKHH", new[] { "001" }, "SXSKHH#C#15#0-SXSQLS#N#8#0", ref msg);
            Assert.Equal(ISCPException.EXCEPTIONTYPE.FIELD_CONTENT_INVALID, ret);
            Assert.Contains("777", msg);
            // A field name absent from the file yields FIELD_NOT_EXIST.
            Assert.Equal(ISCPException.EXCEPTIONTYPE.FIELD_NOT_EXIST,
                CheckDBF.DoCheck(path, "NOSUCH", new[] { "001" }, "SXSKHH#C#15#0", ref msg));
            // With null field and values, the structure spec is still compared. It differs from
            // the passing spec only by 9 in place of 15, so that number must match the file's
            // definition of SXSKHH.
            Assert.Equal(ISCPException.EXCEPTIONTYPE.FIELD_STRUCT_INVALID,
                CheckDBF.DoCheck(path, null, null, "SXSKHH#C#9#0", ref msg));
        }

        [Fact]
        public void DbfFieldSetToMultiByteTextLeavesTheNextFieldWhole()
        {
            string path = WriteSxFile(NewDir(), "001");
            ISTSXDBF dbf = new ISTSXDBF(path);
            Assert.True(dbf.Open());
            // SXSKHH is read back from the same record after a one-character multi-byte value is
            // written to SXHBDH. It must still be "001", so the encoded bytes stay inside their
            // own field.
            Assert.True(dbf.SetFieldValue(0, "SXHBDH", "中"));
            Assert.Equal("001", ((ISTSXREC)dbf.GetRecord(0, 1)[0]).SXSKHH);
            dbf.Close();
        }

        [Fact]
        public void IsfMessagesAreReadBackByIndexAndMsgId()
        {
            // The path has no data extension; the data itself lives in path + ".dat".
            string path = Path.Combine(NewDir(), "XMLSX.isf");
            ISFFile isf = new ISFFile();
            Assert.Equal(0, isf.Open(path));
            for (int i = 0; i < 3; i++)
            {
                ISFMessage msg = new ISFMessage();
                msg.Buffer = Encoding.UTF8.GetBytes("<Msg>" + i + "</Msg>");
                // Len is the byte count of the UTF-8 buffer, not the character count of the
                // string.
                msg.Header.Len = (uint)msg.Buffer.Length;
                msg.Header.MsgID = "ID" + i;
                msg.Header.UserName = "user";
                Assert.Equal(0, isf.PutMsg(ref msg));
            }
            isf.CloseFile();

            isf = new ISFFile();
            Assert.Equal(0, isf.Open(path));
            // RecNum is an unsigned long, hence 3UL.
            Assert.Equal(3UL, isf.RecNum);
            ISFMessage one;
            // Indexes are zero-based, so index 1 returns the second message, "<Msg>1</Msg>".
            Assert.Equal(0, isf.GetMsg(1, out one));
            Assert.Equal("<Msg>1</Msg>", Encoding.UTF8.GetString(one.Buffer));
            List<ISFMessage> list;
            // Five messages are requested from index 1, but only indexes 1 and 2 exist, so the
            // list holds 2 entries and the short range does not fail the call.
            isf.GetMsg(1, 5, out list);
            Assert.Equal(2, list.Count);
            // "ID2" is found at index 2. "ID0" lies at index 0, before start index 1, so the
            // search returns -1.
            Assert.Equal(2, isf.IndexOfMsgByMsgID("ID2", 0));
            Assert.Equal(-1, isf.IndexOfMsgByMsgID("ID0", 1));
            isf.CloseFile();
        }

        [Fact]
        public void IsfRltdSearchFindsMessagesWithoutDeclaration()
        {
            string path = Path.Combine(NewDir(), "XMLXX.isf");
            ISFFile isf = new ISFFile();
            Assert.Equal(0, isf.Open(path));
            ISFMessage msg = new ISFMessage();
            // The buffer has no XML declaration; the Rltd element inside AppHdr holds "SX1".
            msg.Buffer = Encoding.UTF8.GetBytes("<Msg><AppHdr><Rltd>SX1</Rltd></AppHdr></Msg>");
            msg.Header.Len = (uint)msg.Buffer.Length;
            msg.Header.MsgID = "XX1";
            Assert.Equal(0, isf.PutMsg(ref msg));
            // Searching by the Rltd value finds message 0, and GenerateIndexDict maps that value
            // to the same index.
            Assert.Equal(0, isf.IndexOfMsgByMsgIDOfRltdTag("SX1", 0));
            Assert.Equal(0, isf.GenerateIndexDict()["SX1"]);
            isf.CloseFile();
        }

        [Fact]
        public void IsfOpenedAgainAfterAFailedCheckFailsAgain()
        {
            string path = Path.Combine(NewDir(), "XMLSX.isf");
            ISFFile isf = new ISFFile();
            Assert.Equal(0, isf.Open(path));
            ISFMessage msg = new ISFMessage();
            msg.Buffer = Encoding.UTF8.GetBytes("<Msg>0</Msg>");
            msg.Header.Len = (uint)msg.Buffer.Length;
            msg.Header.MsgID = "ID0";
            Assert.Equal(0, isf.PutMsg(ref msg));
            isf.CloseFile();
            // Cutting one byte off the .dat file after a clean close leaves it shorter than the
            // message that was written. Opening the file again then returns -9.
            using (FileStream data = new FileStream(path + ".dat", FileMode.Open))
                data.SetLength(data.Length - 1);

            isf = new ISFFile();
            Assert.Equal(-9, isf.Open(path));
            // A second Open on the same instance must also return -9, so a failed Open leaves
            // nothing behind that would let a retry pass.
            Assert.Equal(-9, isf.Open(path));
            isf.CloseFile();
        }

        [Fact]
        public void SeveralFilesZippedIntoOneUnzipWhole()
        {
            string dir = NewDir();
            ArrayList files = new ArrayList();
            for (int i = 0; i < 3; i++)
            {
                string f = Path.Combine(dir, "f" + i + ".txt");
                // The files hold 5000, 5001 and 5002 repetitions of 'a', 'b' and 'c', so each has
                // distinct content and length.
                File.WriteAllText(f, new string((char)('a' + i), 5000 + i));
                files.Add(f);
            }
            // The "out" subdirectory does not exist, so the test relies on
            // CompressSeveralFilesToOneZipFile creating it.
            string zip = Path.Combine(dir, "out", "all.zip");
            ZipLib lib = new ZipLib();
            lib.CompressSeveralFilesToOneZipFile(files, zip);
            string target = Path.Combine(dir, "unzipped");
            // Unzip returns 0 on success. The entries come out as f0.txt..f2.txt directly under
            // target, without the temp directory path they were read from.
            Assert.Equal(0, lib.Unzip(zip, target));
            for (int i = 0; i < 3; i++)
                Assert.Equal(File.ReadAllText((string)files[i]), File.ReadAllText(Path.Combine(target, "f" + i + ".txt")));
        }

        [Fact]
        public void BmmyCodeFollowsTheRecordFields()
        {
            // Two BMMY instances built from identical arguments must give the same code. Changing
            // only the second argument from "100.00" to "100.01" must change it.
            string a = new BMMY("1234", "100.00", "001", "62220001", "002", "62220002", "17", "093000").getBMMY();
            Assert.Equal(a, new BMMY("1234", "100.00", "001", "62220001", "002", "62220002", "17", "093000").getBMMY());
            Assert.NotEqual(a, new BMMY("1234", "100.01", "001", "62220001", "002", "62220002", "17", "093000").getBMMY());
        }

        [Fact]
        public void CertificateNotYetValidIsRefused()
        {
            // self-signed, CN=later, valid from 2040-01-01 to 2044-12-30
            string path = Path.Combine(NewDir(), "later.cer");
            File.WriteAllBytes(path, Convert.FromBase64String("MIIBdDCCARugAwIBAgIUX3rUP13OfAbAHydRmoxmYsyWAHEwCgYIKoZIzj0EAwIwEDEOMAwGA1UEAwwFbGF0ZXIwHhcNNDAwMTAxMDAwMDAwWhcNNDQxMjMwMDAwMDAwWjAQMQ4wDAYDVQQDDAVsYXRlcjBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABP52Ru/X9xb1nAB3BPnNia05NX83dSMh1q+3EBsuwq90xJPywUbOYX8+xe6Y/6RIsOXd4DBzG41IYR9n0dewwLujUzBRMB0GA1UdDgQWBBQJaYd5uabUHPpyPjT3o8Jzv3S5MzAfBgNVHSMEGDAWgBQJaYd5uabUHPpyPjT3o8Jzv3S5MzAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0cAMEQCIC7NK1rsaSp+TUnWvzFmp7d04IJugHzLJkpwXC9WFW5XAiA6gMJfNGqEN7MPryGKR6tq2FrJlTdqM8JyKi3czmsv2g=="));
            // The out values only satisfy the signature; only the returned error code is checked.
            string userName, systemCode, thumbprint;
            DateTime expDate;
            bool doubleCert;
            // A validity period that has not started yet is reported with
            // CERT_EXPIRATIONDATE_ERROR, the same code as an expiry.
            Assert.Equal(CERT_OP_ERROR_TYPE.CERT_EXPIRATIONDATE_ERROR, EKey.GetUserInfoFromKey(path, out userName, out systemCode, out expDate, out thumbprint, out doubleCert));
        }
    }
}

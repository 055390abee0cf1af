/*
 * Tests configuration loading and saving, user-right checks, the waiting hand-off of
 * acknowledgement packets, serialization helpers, message-text lookup and serial-number prefix
 * conversion. ConfigInfoXML, GlobalBuffer and TempBuffer are process-wide singletons, and the
 * configuration tests work on fixed file paths, so each test clears the files it relies on first
 * and puts back or removes what it added before it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Entity.XMLStreamUI;
using Xunit;

namespace DCOM.Tests
{
    public class EntityConfigTests
    {
        /// <summary>
        /// XML the first test loads. The assertions below check its Deadline 153000, CheckField
        /// ZQZH, LSPrefix 12 and user app1; the user has no Description element, so it is read as
        /// an empty string.
        /// </summary>
        const string ConfigText =
            "<DCOMCfgInfo>" +
            "<CurrentIPAddress value=\"127.0.0.1\" />" +
            "<ServerIPAddress value=\"1\"><IPAddress value=\"127.0.0.1\" /></ServerIPAddress>" +
            "<MyGroup value=\"2\"><MyGroupElement value=\"DEFAULT\" /><MyGroupElement value=\"G1\" /></MyGroup>" +
            "<TypeInfo value=\"1\"><TypeInfoElement1 value=\"JSMX@G1\"><AutoUpload value=\"True\" />" +
            "<CheckField value=\"ZQZH\" /><Deadline value=\"153000\" /><Enabled value=\"True\" /><FileDir value=\"up\" />" +
            "<FileName value=\"JSMX&lt;YYYYMMDD&gt;.DBF\" /><FileStructStr value=\"\" /><IsUpload value=\"True\" />" +
            "<OKFilePath value=\"\" /><priority value=\"3\" /></TypeInfoElement1></TypeInfo>" +
            "<InstGroupInfo value=\"1\"><InstGroupElement1><LSPrefix value=\"12\" /><IsCheckInst value=\"False\" />" +
            "<GroupPath value=\"inst00\" /><GroupName value=\"00\" /><Description value=\"system\" />" +
            "<DBF value=\"ZJSXK.dbf\" /></InstGroupElement1></InstGroupInfo>" +
            "<XMLSTRMUIUser value=\"1\"><UserElment1><UserName value=\"app1\" /><Password value=\"pw\" />" +
            "</UserElment1></XMLSTRMUIUser>" +
            "</DCOMCfgInfo>";

        /// <summary>
        /// The directory is created first because File.Delete throws when the directory is missing,
        /// though not when only the file is missing.
        /// </summary>
        static void DeleteConfigFiles()
        {
            Directory.CreateDirectory(DCOMSystemBizFlag.ConfigFileDir);
            File.Delete(ConfigInfoXML.ISCPConfigFilePath);
            File.Delete(ConfigInfoXML.ISCPConfigBackupFilePath);
            File.Delete(ConfigInfo.ConfigInfoFilePath);
        }

        [Fact]
        public void ConfigInfoXMLLoadsTheFileAndSaveWritesBackWhatLoadReads()
        {
            DeleteConfigFiles();
            File.WriteAllText(ConfigInfoXML.ISCPConfigFilePath, ConfigText);
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            // The groups are copied before loading, because LoadEx replaces them with inst00 from
            // ConfigText and the test restores this copy at the end.
            Dictionary<string, EtyInstGroupInfo> groups = new Dictionary<string, EtyInstGroupInfo>(config.Get_InstGroupInfoConfigValue());
            string err = "";
            Assert.True(config.LoadEx(ref err));
            Assert.Equal("127.0.0.1", config.CurrentIPAddress);
            Assert.Equal(new List<string> { "127.0.0.1" }, config.Get_ServerIPAddressConfigValue());
            Assert.Equal(new List<string> { "DEFAULT", "G1" }, config.Get_MyGroupConfigValue());
            FileTypeConfig type = config.Get_TypeInfoConfigValue()["JSMX@G1"];
            Assert.Equal(153000, type.Deadline);
            Assert.Equal("ZQZH", type.CheckField);
            EtyInstGroupInfo group = config.Get_InstGroupInfoConfigValue()["inst00"];
            Assert.Equal("00", group.GroupName);
            // The LSPrefix value 12 in the XML becomes a prefix whose text is "B", and
            // FJYInstFZLSBS_STARTVAL is that letter followed by seven zeros.
            Assert.Equal("B", EtyLSNumPrefix.ConvertLSValueToString(group.LSPrefix));
            Assert.Equal("B0000000", config.FJYInstFZLSBS_STARTVAL);
            EtyXMLSTRMUIUser user = Assert.Single(config.Get_XMLSTRMUIUserInfo());
            Assert.Equal("app1", user.UserName);
            Assert.Equal("", user.Description);

            // Port is changed before Save so that the reload can show the new value was written
            // and then read back.
            config.Port = 7099;
            Assert.True(config.Save());
            XmlDocument saved = new XmlDocument();
            saved.Load(ConfigInfoXML.ISCPConfigFilePath);
            // The first node of the saved file must be an element, so the document has no XML
            // declaration before its root.
            Assert.IsType<XmlElement>(saved.FirstChild);
            // After the saved file is deleted, the reload still succeeds, so it must read another
            // file that this test does not delete until DeleteConfigFiles runs.
            File.Delete(ConfigInfoXML.ISCPConfigFilePath);
            Assert.True(config.LoadEx(ref err));
            Assert.Equal(7099, config.Port);
            Assert.Equal(new List<string> { "DEFAULT", "G1" }, config.Get_MyGroupConfigValue());
            Assert.Single(config.Get_XMLSTRMUIUserInfo());
            // Back to the groups it found, whose folders the shared remoting server of later classes opens: without
            // the old-format file that DeleteConfigFiles removes, LoadEx fails and would leave the relative inst00.
            DeleteConfigFiles();
            config.Set_InstGroupInfoConfigValue(groups);
        }

        [Fact]
        public void ConfigInfoXMLWithoutAnyFileKeepsTheDefaults()
        {
            DeleteConfigFiles();
            string err = "";
            // With no file at all, LoadEx returns false, names the missing ConfigInfo file in err,
            // and leaves SCAN_FILE_INTERVAL at 5000.
            Assert.False(ConfigInfoXML.GetInstance().LoadEx(ref err));
            Assert.Contains(ConfigInfo.ConfigInfoFileName, err);
            Assert.Equal(5000, ConfigInfoXML.GetInstance().SCAN_FILE_INTERVAL);
        }

        [Fact]
        public void CheckISTUserRightRefusesUnknownUsersAndChecksTheRight()
        {
            GlobalBuffer buffer = GlobalBuffer.GetInstance();
            EtyISTUserInfo user = new EtyISTUserInfo();
            user.UserBaseInfo.name = "ist-right-test";
            user.UserRightsList.Add(new EtyISTSingleRight(0, "SendFile", "1", false));
            // Before the user has logged in, the check fails with ERR_APP_UNLOGIN whatever right
            // is asked.
            Assert.Equal(RSERV_ERR_TYPE.ERR_APP_UNLOGIN, buffer.CheckISTUserRight("ist-right-test", "", ""));

            // The address stored here is what the login records as MachineIP, as the last
            // assertion shows, so it must be set before AddISTUserLogin.
            CallContext.SetData("ClientIPAddress", IPAddress.Loopback);
            buffer.AddISTUserLogin(user);
            try
            {
                Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NONE, buffer.CheckISTUserRight("ist-right-test", "SendFile", ""));
                Assert.Equal(RSERV_ERR_TYPE.ERR_AUTHORITY, buffer.CheckISTUserRight("ist-right-test", "GetFile", ""));
                // The user holds the SendFile right, yet the check still fails with ERR_AUTHORITY
                // when the third argument is ADMINISTRATOR.
                Assert.Equal(RSERV_ERR_TYPE.ERR_AUTHORITY, buffer.CheckISTUserRight("ist-right-test", "SendFile", "ADMINISTRATOR"));
                Assert.Equal("127.0.0.1", buffer.FindISTUserLogin("ist-right-test").MachineIP);
            }
            finally
            {
                // The login is removed in finally so the shared GlobalBuffer keeps no test user
                // even when an assertion fails.
                buffer.RemoveISTUserLogin("ist-right-test");
            }
        }

        [Fact]
        public void TempBufferHandsTheQueuedAckToTheWaiterWithItsQueryID()
        {
            TempBuffer buffer = TempBuffer.GetInstance();
            // The status is set to CONNECTED first, because the offline case at the end makes the
            // wait throw.
            GlobalBuffer.GetInstance().ChangeCommStatus(COMMSTATUS.CONNECTED);
            // An ack with another QueryID is queued first, so the waiter has to pick its ack by ID
            // and not by arrival order.
            buffer.UpdateAckReqUpldFileList(new PktAckReqUploadFile { QueryID = "other-query" }, true);
            Thread answer = new Thread(() =>
            {
                // The matching ack arrives 300 ms later, so GetAckPktFromAckPktListBuffer has to
                // block until it is there.
                Thread.Sleep(300);
                buffer.UpdateAckReqUpldFileList(new PktAckReqUploadFile { QueryID = "upload-query", RetCode = 7 }, true);
            });
            answer.Start();
            PktAckReqUploadFile ack = (PktAckReqUploadFile)buffer.GetAckPktFromAckPktListBuffer("upload-query", TempBuffer.PacketType.PKT_ACK_REQ_UPLOAD_FILE);
            Assert.Equal(7, ack.RetCode);
            // Passing false removes both acks, which leaves the shared list empty for later tests.
            buffer.UpdateAckReqUpldFileList(ack, false);
            buffer.UpdateAckReqUpldFileList(new PktAckReqUploadFile { QueryID = "other-query" }, false);

            GlobalBuffer.GetInstance().ChangeCommStatus(COMMSTATUS.OFFLINE);
            // While offline, a wait for an ID that was never queued throws, and the message is
            // checked to contain the disconnect text.
            Exception broken = Assert.Throws<Exception>(() => buffer.GetAckPktFromAckPktListBuffer("never", TempBuffer.PacketType.AckFileTaskStop));
            Assert.Contains("连接已断开", broken.Message);
        }

        [Fact]
        public void HelpToolRoundTripsThroughJsonAndBinary()
        {
            EtySyncDCOMMainPC_QueryInfo info = new EtySyncDCOMMainPC_QueryInfo { QueryType = SYNC_DCOMMainPC_TYPE.XMLDB3, BizName = "FJY", LastTime = new DateTime(2024, 5, 6, 7, 8, 9) };
            EtySyncDCOMMainPC_QueryInfo fromJson = HelpTool.JSONStringtoObject<EtySyncDCOMMainPC_QueryInfo>(HelpTool.ObjectToJSONString(info));
            Assert.Equal(info.LastTime, fromJson.LastTime);
            Assert.Equal(SYNC_DCOMMainPC_TYPE.XML_DB3, fromJson.QueryType);

            MemoryStream ms = new MemoryStream();
            // BinaryFormatter writes the bytes, so DeserializeBinary must read that standard
            // format.
            new BinaryFormatter().Serialize(ms, info);
            EtySyncDCOMMainPC_QueryInfo fromBinary = HelpTool.DeserializeBinary<EtySyncDCOMMainPC_QueryInfo>(ms.ToArray());
            Assert.Equal("FJY", fromBinary.BizName);
            // For 2024-05-06 07:08:09 and midnight of the same day the result is 1, so a single
            // calendar day counts as one day.
            Assert.Equal(1, HelpTool.GetDaysBetweenBeginAndEnd(info.LastTime, info.LastTime.Date));
        }

        [Fact]
        public void WSMsgListGivesTheTextOfAKnownCodeAndTheFallbackOtherwise()
        {
            WSMsgList.AddMsg(300, "帐号/密码错！");
            // Code -1 holds the fallback text, and GetMsg returns it for 12345, which was never
            // registered.
            WSMsgList.AddMsg(-1, "未知错误!");
            Assert.Equal("帐号/密码错！", WSMsgList.GetMsg(300));
            Assert.Equal("未知错误!", WSMsgList.GetMsg(12345));
        }

        [Fact]
        public void LSNumPrefixConvertsBetweenTextAndValue()
        {
            Assert.Equal("7", EtyLSNumPrefix.ConvertLSValueToString((LS_VALUE_TYPE)7));
            Assert.Equal("A", EtyLSNumPrefix.ConvertLSValueToString(LS_VALUE_TYPE.TYPE_DCOM));
            Assert.Equal((LS_VALUE_TYPE)62, EtyLSNumPrefix.ConvertStringToLSValue("z"));
            Assert.Equal(LS_VALUE_TYPE.TYPE_XML, EtyLSNumPrefix.ConvertStringToLSValue("X"));
            Assert.Equal((LS_VALUE_TYPE)10, EtyLSNumPrefix.ConvertStringToLSValue(EtyLSNumPrefix.ConvertLSValueToString((LS_VALUE_TYPE)10)));
            // The two selected values are left out of the returned texts: "0" is missing, "1" is
            // present, and 62 texts remain.
            List<string> free = EtyLSNumPrefix.GetNonSelectedLSValue(new List<LS_VALUE_TYPE> { (LS_VALUE_TYPE)0, LS_VALUE_TYPE.TYPE_XML });
            Assert.DoesNotContain("0", free);
            Assert.Contains("1", free);
            Assert.Equal(62, free.Count);
        }
    }
}

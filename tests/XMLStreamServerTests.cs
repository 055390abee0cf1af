/*
 * Runs the XML stream server once per test class on a free port with three configured users, then
 * talks to it over raw TCP. Each test logs in through login, which sends a SESSIONACK frame
 * carrying the credentials and reads the framed answer. The tests then check the server's shared
 * UserSessDataSet, its refusals, its reassembly of split frames and KickOutAllUser. Each test
 * mostly uses its own user name, so sessions left in the shared server do not collide.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.XMLStreamUI;
using Xunit;

namespace DCOM.Tests
{
    public class XMLStreamServerTests
    {
        /// <summary>
        /// A static initializer runs once, so the server is started a single time and all tests
        /// share it and its port.
        /// </summary>
        private static readonly int port = startServer();

        private static int startServer()
        {
            int freePort = SyncMonitorTests.FreePort();
            ConfigInfoXML.GetInstance().XMLStreamUIPort = freePort;
            List<EtyXMLSTRMUIUser> users = new List<EtyXMLSTRMUIUser>();
            foreach (string name in new[] { "alice", "bob", "carol" })
            {
                EtyXMLSTRMUIUser user = new EtyXMLSTRMUIUser();
                user.UserName = name;
                // Each password is the user name plus "-pw", for example "alice" gets "alice-pw".
                user.Password = name + "-pw";
                users.Add(user);
            }
            ConfigInfoXML.GetInstance().Set_XMLSTRMUserInfo(users);
            XMLStreamServer.GetInstance().Start();
            return freePort;
        }

        /// <summary>
        /// Connects, sends the credentials and returns the connection with the body of the gateway's answer.
        /// </summary>
        private static TcpClient login(string userName, string password, out string answer)
        {
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            client.ReceiveTimeout = 5000;
            NetworkStream stream = client.GetStream();
            byte[] auth = IscpLoginTests.frame(XMLMsgType.SESSIONACK, "<Session><UserName>" + userName + "</UserName><Password>" + password + "</Password></Session>");
            stream.Write(auth, 0, auth.Length);
            // The first header byte is the message type, and bytes 1 to 4 hold the body length in
            // network byte order, converted with NetworkToHostOrder.
            byte[] header = IscpLoginTests.readExactly(stream, XMLStreamServer.HEADER_LEN);
            Assert.Equal((byte)XMLMsgType.SESSIONACK, header[0]);
            answer = Encoding.UTF8.GetString(IscpLoginTests.readExactly(stream, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 1))));
            return client;
        }

        private static string authAnswer(AuthResultType result)
        {
            // The result is written as the enum's integer value, matching the body the server
            // sends back.
            return "<Session><AuthResult>" + (int)result + "</AuthResult></Session>";
        }

        private static void waitFor(Func<bool> condition)
        {
            // Polls every 20 ms for up to five seconds, then asserts once more so a timeout fails
            // the test.
            DateTime deadline = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < deadline)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        [Fact]
        public void ConfiguredUserAuthenticatesOnceAndIsInUserSessDataSet()
        {
            string answer;
            using (TcpClient client = login("alice", "alice-pw", out answer))
            {
                Assert.Equal(authAnswer(AuthResultType.Success), answer);
                Assert.True(XMLStreamServer.GetInstance().UserSessDataSet.ContainsKey("alice"));
                Assert.NotEqual("", XMLStreamServer.GetInstance().UserSessDataSet["alice"].SessID);

                // A second login for a user who already has a session must be answered with
                // UserExist.
                using (TcpClient second = login("alice", "alice-pw", out answer))
                {
                    Assert.Equal(authAnswer(AuthResultType.UserExist), answer);
                }
            }
            // After both clients are disposed, the server must drop alice's session without
            // further prompting.
            waitFor(() => !XMLStreamServer.GetInstance().UserSessDataSet.ContainsKey("alice"));
        }

        [Theory]
        [InlineData("alice", "wrong", AuthResultType.PasswordError)]
        [InlineData("nobody", "nobody-pw", AuthResultType.UnknownUser)]
        public void RefusedLoginIsAnsweredAndClosed(string userName, string password, AuthResultType expected)
        {
            string answer;
            using (TcpClient client = login(userName, password, out answer))
            {
                Assert.Equal(authAnswer(expected), answer);
                // A read returning 0 means the server closed the connection after sending the
                // refusal.
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
                Assert.False(XMLStreamServer.GetInstance().UserSessDataSet.ContainsKey(userName));
            }
        }

        [Fact]
        public void MessageSplitAcrossTwoSendsIsPutBackTogether()
        {
            string answer;
            using (TcpClient client = login("bob", "bob-pw", out answer))
            {
                Assert.Equal(authAnswer(AuthResultType.Success), answer);
                string xml = "<Msg><AppHdr><Rltd>42</Rltd></AppHdr></Msg>";
                byte[] data = IscpLoginTests.frame(XMLMsgType.BIZDATA, xml);
                NetworkStream stream = client.GetStream();
                // Sending only 3 bytes and pausing makes the server receive a partial header
                // first, so it has to keep those bytes until the rest arrives.
                stream.Write(data, 0, 3);
                Thread.Sleep(200);
                stream.Write(data, 3, data.Length - 3);

                EtyUserSessionData session = XMLStreamServer.GetInstance().UserSessDataSet["bob"];
                waitFor(() => session.FrUserXMLMsgQueue.Count > 0);
                // Exactly one message must result, proving the two pieces were joined rather than
                // handled as two frames.
                Assert.Single(session.FrUserXMLMsgQueue);
                Assert.Equal(xml, session.FrUserXMLMsgQueue.Peek().XMLMsg);
            }
        }

        [Fact]
        public void KickOutAllUserClosesTheConnectionAndEmptiesTheSet()
        {
            string answer;
            using (TcpClient client = login("carol", "carol-pw", out answer))
            {
                Assert.Equal(authAnswer(AuthResultType.Success), answer);

                XMLStreamServer.GetInstance().KickOutAllUser();

                // Checked immediately after the call, so KickOutAllUser must empty the set before
                // it returns.
                Assert.Empty(XMLStreamServer.GetInstance().UserSessDataSet);
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
            }
        }
    }
}

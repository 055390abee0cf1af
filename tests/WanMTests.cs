using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using misaren.WanM.DotNetWanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.WanM;
using Xunit;

namespace DCOM.Tests
{
    public class WanMTests : IDisposable
    {
        /// <summary>
        /// The ISCP side: a listener on a free loopback port that keeps the messages it receives.
        /// </summary>
        private class FarSide : ICommContextEventHandler, IConnectionEventHandler, IMessageEventHandler
        {
            /// <summary>
            /// Init must run before Start, and Start before NewListener; the handler passed here
            /// receives the listener's accept events.
            /// </summary>
            public readonly CommContext Context = new CommContext();
            public readonly Listener Listener;
            /// <summary>
            /// Filled on the library's callback thread by OnMessage and drained by the test thread
            /// through Next.
            /// </summary>
            public readonly BlockingCollection<Message> Received = new BlockingCollection<Message>();
            public readonly ManualResetEventSlim Accepted = new ManualResetEventSlim();
            /// <summary>
            /// Set in OnConnectionAccepted before Accepted is signalled, so a test that has waited
            /// on Accepted can use it.
            /// </summary>
            public Connection Connection;

            public FarSide()
            {
                this.Context.Init(new CommContextConfig { EventHandler = this });
                this.Context.Start();
                ErrorCode errorCode;
                // Port 0 lets the system pick a free port; tests read the real one back through
                // GetInfo().
                this.Listener = this.Context.NewListener("127.0.0.1", 0, new ListenerConfig(), out errorCode);
            }

            /// <summary>
            /// Waits up to five seconds for the next received message and fails the test if none
            /// arrives.
            /// </summary>
            public Message Next()
            {
                Message msg;
                Assert.True(this.Received.TryTake(out msg, 5000));
                return msg;
            }

            public void OnConnectionAccepted(Listener listener, Connection connection, out ConnectionConfig connectionConfig)
            {
                // Pointing both handlers at this object routes the accepted connection's messages
                // and close events back here.
                connectionConfig = new ConnectionConfig { EventHandler = this, MsgHandler = this };
                this.Connection = connection;
                this.Accepted.Set();
            }

            public void OnMessage(Connection connection)
            {
                Message msg = new Message();
                // Drains every message already queued on the connection; a new Message is
                // allocated each time because the previous one now sits in Received.
                while (connection.RecvMsg(msg, false) == ErrorCode.ERROR_OK)
                {
                    this.Received.Add(msg);
                    msg = new Message();
                }
            }

            public void OnListenerReady(Listener listener) { }
            public void OnAcceptFailed(Listener listener, string peerIp, string interfaceIp, ushort port, ErrorCode errCode, string errInfo) { }
            public void OnListenerClose(Listener listener, ErrorCode errCode, string errInfo) { }
            public void OnConnectOK(Connection connection) { }
            public void OnConnectFail(Connection connection, ErrorCode errCode, string errInfo) { }
            public void OnConnectionClose(Connection connection, ErrorCode errCode, string errInfo) { }
        }

        private readonly FarSide far = new FarSide();
        /// <summary>
        /// The proxy comes from GetInstance and is shared by all tests, so anything a test attaches
        /// to it must be detached again.
        /// </summary>
        private readonly WanMCommProxy proxy = WanMCommProxy.GetInstance();

        public WanMTests()
        {
            GlobalBuffer.GetInstance().HasRequireLogin = true;
            this.proxy.Init();
        }

        public void Dispose()
        {
            this.proxy.CloseConnection();
            this.far.Context.Stop();
        }

        private void connect()
        {
            // Connects to the port the far side's listener actually got, then waits for the far
            // side to see the accept.
            Assert.Equal(CONNECTION_RESULT.OK, this.proxy.Connection("127.0.0.1", this.far.Listener.GetInfo().Port, "", null, false));
            Assert.True(this.far.Accepted.Wait(5000));
        }

        /// <summary>
        /// Reads a string laid out as a 32-bit length followed by that many ASCII bytes.
        /// </summary>
        private static string readAscii(Message _msg)
        {
            uint length;
            _msg.ReadUInt32(out length);
            byte[] bytes = new byte[length];
            _msg.ReadData(bytes, (int)length);
            return Encoding.ASCII.GetString(bytes);
        }

        [Fact]
        public async Task LoginIsReadByTheServerAndItsAnswerByTheGateway()
        {
            this.connect();
            Assert.True(this.proxy.SendMsg(WanMProtocolEngine.SerializeWanMPacket(WanMProtocolEngine.CreatePktLogin("user1", "secret", "V2.0"))));

            Message login = this.far.Next();
            ushort type, lenOfData;
            // The packet starts with a 16-bit type and a 16-bit length that excludes those 4
            // header bytes, hence GetDataLen() - 4.
            login.ReadUInt16(out type);
            login.ReadUInt16(out lenOfData);
            Assert.Equal((ushort)WanMPackType.PacketTypeLogin, type);
            Assert.Equal(login.GetDataLen() - 4, lenOfData);
            // The strings arrive as version, user name, password, which is not the order they are
            // passed to CreatePktLogin.
            Assert.Equal(new[] { "V2.0", "user1", "secret" }, new[] { readAscii(login), readAscii(login), readAscii(login) });

            Message ack = new Message();
            ack.AppendInt((ushort)WanMPackType.LINKACKLOGIN);
            // Length 2 covers only the 16-bit return code that follows.
            ack.AppendInt((ushort)2);
            ack.AppendInt((short)303);
            this.far.Connection.SendMsg(ack);
            Message reply = null;
            // ReceiveMsg blocks, so it runs on a task and is raced against a five-second delay;
            // the test fails rather than hangs.
            Task<bool> receiving = Task.Run(() => this.proxy.ReceiveMsg(out reply));
            Assert.Same(receiving, await Task.WhenAny(receiving, Task.Delay(5000)));
            Assert.Equal(WanMPackType.LINKACKLOGIN, WanMProtocolEngine.GetWanMPacketType(reply));
            Assert.Equal(303, WanMProtocolEngine.DeserializePktAckLogin(reply).RetCode);
        }

        [Fact]
        public void FileDataLongerThanTheLengthFieldArrivesWhole()
        {
            this.connect();
            // 65535 bytes of data plus the other fields cannot fit a 16-bit length, and StartPos 1
            // << 32 (4294967296) needs more than 32 bits, so both ends must carry wider values.
            byte[] data = new byte[65535];
            new Random(4).NextBytes(data);
            Assert.True(this.proxy.SendMsg(WanMProtocolEngine.SerializeWanMPacket(WanMProtocolEngine.CreatePktFileData(7, 1L << 32, data))));

            PktFileData packet = WanMProtocolEngine.DeserializePktFileData(this.far.Next());
            Assert.Equal(7u, packet.FileID);
            Assert.Equal(1UL << 32, packet.StartPos);
            Assert.Equal(data, packet.Data);
        }

        [Fact]
        public void ACutShortAnswerIsInvalidData()
        {
            // Type and length are written but the 2-byte return code is left out, so decoding runs
            // past the end of the data.
            Message ack = new Message();
            ack.AppendInt((ushort)WanMPackType.LINKACKLOGIN);
            ack.AppendInt((ushort)2);
            Assert.Throws<InvalidDataException>(() => WanMProtocolEngine.DeserializePktAckLogin(ack));
        }

        [Fact]
        public void CloseFromTheFarSideIsReportedOnce()
        {
            this.connect();
            int closes = 0;
            ManualResetEventSlim closed = new ManualResetEventSlim();
            WanMCommProxy.ConnectionCloseDgt onClose = (connection, errCode, errInfo) => { Interlocked.Increment(ref closes); closed.Set(); };
            this.proxy.ConnectionCloseEvent += onClose;
            try
            {
                this.far.Connection.Close();
                Assert.True(closed.Wait(5000));
                // Gives a duplicate close event time to arrive before the count is checked.
                Thread.Sleep(300);
                Assert.Equal(1, closes);
            }
            finally
            {
                this.proxy.ConnectionCloseEvent -= onClose;
            }
        }

        [Fact]
        public void ConnectWhereNothingListensFails()
        {
            // Binding to port 0 and stopping at once yields a loopback port on which nothing is
            // listening.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ushort port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Assert.Equal(CONNECTION_RESULT.FAIL, this.proxy.Connection("127.0.0.1", port, "", null, false));
        }

        [Fact]
        public void WithoutAnEKeyTheSelectedCertificateFailsTheConnection()
        {
            // With the e-key required and a non-empty certificate argument, the connection must
            // fail, and the far side must see no accept within 300 ms.
            ConfigInfoXML.GetInstance().UseEKey = true;
            ConfigInfoXML.GetInstance().CertMode = 0;
            Assert.Equal(CONNECTION_RESULT.FAIL, this.proxy.Connection("127.0.0.1", this.far.Listener.GetInfo().Port, "0123ABCD", null, false));
            Assert.False(this.far.Accepted.Wait(300));
        }
    }
}

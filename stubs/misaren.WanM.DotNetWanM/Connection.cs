// Stand-in for the vendor messaging library misaren.WanM.DotNetWanM, which cannot be had: its
// Connection, over plain TCP. Each message travels as one frame
// [u32 payload length][u8 kind: 0 data, 1 heartbeat, 2 heartbeat answer][u8 priority][payload].
// A reader thread fills the receive queue and raises OnMessage; a writer thread sends the queued
// frames, lowest priority number first, sends heartbeats and closes after TimeOut seconds of
// silence. A local Close() lets the writer send what is queued first (waiting at most
// CLOSE_WAIT_MS). OnConnectionClose is raised once, by the reader thread, also after a local Close().
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace misaren.WanM.DotNetWanM
{
    public class Connection
    {
        private const byte FRAME_DATA = 0;
        private const byte FRAME_HEARTBEAT = 1;
        private const byte FRAME_HEARTBEAT_ANSWER = 2;
        /// <summary>Queue of heartbeat frames, sent before every other.</summary>
        private const int HEARTBEAT_QUEUE = int.MinValue;
        /// <summary>Longest wait of Close() for the queued frames to be sent.</summary>
        private const int CLOSE_WAIT_MS = 5000;

        private readonly object sync = new object();
        private readonly CommContext context;
        private readonly ConnectionInfo info = new ConnectionInfo();
        private readonly SortedDictionary<int, Queue<byte[]>> sendQueues = new SortedDictionary<int, Queue<byte[]>>();
        private readonly Queue<Message> recvQueue = new Queue<Message>();
        private ConnectionConfig config;
        private Socket socket;
        private ConnectionStatus status = ConnectionStatus.CONNECTION_CONNECTING;
        private ErrorCode closeCode;
        private string closeInfo;
        private DateTime lastSend;
        private DateTime lastRecv;
        /// <summary>Set by Close(): the writer closes once the queues are empty.</summary>
        private bool closing;

        internal Connection(CommContext _context, string _peerIp, ushort _port, ConnectionConfig _config)
        {
            this.context = _context;
            this.info.PeerIp = _peerIp;
            this.info.Port = _port;
            this.config = _config;
        }

        public ConnectionInfo GetInfo()
        {
            return this.info;
        }

        public ConnectionStatus GetStatus()
        {
            return this.status;
        }

        /// <summary>
        /// Closes the connection once the queued frames are sent, or after CLOSE_WAIT_MS;
        /// OnConnectionClose follows on the reader thread.
        /// </summary>
        public void Close()
        {
            lock (this.sync)
            {
                this.closing = true;
                Monitor.PulseAll(this.sync);
                DateTime end = DateTime.UtcNow.AddMilliseconds(CLOSE_WAIT_MS);
                while (this.status == ConnectionStatus.CONNECTION_OK && DateTime.UtcNow < end)
                {
                    Monitor.Wait(this.sync, 100);
                }
            }
            this.shutdown(ErrorCode.ERROR_OK, "closed by this side");
        }

        public ErrorCode SendMsg(Message _msg)
        {
            return this.SendMsg(_msg, 0);
        }

        /// <summary>
        /// Queues the message by its priority, waiting up to _waitMs for room in that queue.
        /// </summary>
        public ErrorCode SendMsg(Message _msg, int _waitMs)
        {
            int priority = _msg.MsgProperty.Priority;
            DateTime end = DateTime.UtcNow.AddMilliseconds(_waitMs);
            lock (this.sync)
            {
                while (this.status == ConnectionStatus.CONNECTION_OK && this.queue(priority).Count >= this.config.SendQueueLen)
                {
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                    {
                        return ErrorCode.ERROR_VALIDATE;
                    }
                    Monitor.Wait(this.sync, left);
                }
                if (this.status != ConnectionStatus.CONNECTION_OK)
                {
                    return ErrorCode.ERROR_CLOSED;
                }
                this.queue(priority).Enqueue(frame(FRAME_DATA, priority, _msg.ToArray()));
                Monitor.PulseAll(this.sync);
            }
            return ErrorCode.ERROR_OK;
        }

        /// <summary>
        /// Moves the oldest received message into _msg. Without _block it answers ERROR_EMPTY when
        /// none is waiting; with it, it waits for one.
        /// </summary>
        public ErrorCode RecvMsg(Message _msg, bool _block)
        {
            lock (this.sync)
            {
                while (_block && this.recvQueue.Count == 0 && this.status != ConnectionStatus.CONNECTION_CLOSED)
                {
                    Monitor.Wait(this.sync);
                }
                if (this.recvQueue.Count == 0)
                {
                    return this.status == ConnectionStatus.CONNECTION_CLOSED ? ErrorCode.ERROR_CLOSED : ErrorCode.ERROR_EMPTY;
                }
                Message received = this.recvQueue.Dequeue();
                _msg.Load(received.ToArray(), received.MsgProperty.Priority);
            }
            return ErrorCode.ERROR_OK;
        }

        /// <summary>
        /// Room left in the send queue of the given priority.
        /// </summary>
        public int GetMsgBufAval(int _priority)
        {
            lock (this.sync)
            {
                return this.config.SendQueueLen - this.queue(_priority).Count;
            }
        }

        /// <summary>
        /// Connects on a thread of its own, raises OnConnectOK or OnConnectFail there and then
        /// reads on it.
        /// </summary>
        internal void Connect()
        {
            Thread thread = new Thread(() =>
            {
                Socket connecting = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    IAsyncResult result = connecting.BeginConnect(this.info.PeerIp, this.info.Port, null, null);
                    if (!result.AsyncWaitHandle.WaitOne(this.config.TimeOut > 0 ? this.config.TimeOut * 1000 : Timeout.Infinite))
                    {
                        throw new TimeoutException("no answer within " + this.config.TimeOut + " s");
                    }
                    connecting.EndConnect(result);
                    if (!this.start(connecting))
                    {
                        throw new IOException("closed while connecting");
                    }
                }
                catch (Exception ex)
                {
                    connecting.Close();
                    lock (this.sync)
                    {
                        this.status = ConnectionStatus.CONNECTION_CLOSED;
                    }
                    this.context.Remove(this);
                    this.context.Log(LogLevel.LOGLEVEL_ERROR, "connect to " + this.info.PeerIp + ":" + this.info.Port + " failed: " + ex.Message);
                    if (this.config.EventHandler != null)
                    {
                        this.config.EventHandler.OnConnectFail(this, ErrorCode.ERROR_CONNECT, ex.Message);
                    }
                    return;
                }
                this.context.Log(LogLevel.LOGLEVEL_INFO, "connected to " + this.info.PeerIp + ":" + this.info.Port);
                if (this.config.EventHandler != null)
                {
                    this.config.EventHandler.OnConnectOK(this);
                }
                this.read();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs a connection a listener accepted, with the configuration its handler gave.
        /// </summary>
        internal void Accepted(Socket _socket, ConnectionConfig _config)
        {
            this.config = _config ?? new ConnectionConfig();
            this.start(_socket);
            Thread thread = new Thread(this.read);
            thread.IsBackground = true;
            thread.Start();
        }

        private bool start(Socket _socket)
        {
            lock (this.sync)
            {
                if (this.status != ConnectionStatus.CONNECTION_CONNECTING)
                {
                    return false;
                }
                this.socket = _socket;
                this.status = ConnectionStatus.CONNECTION_OK;
                this.lastSend = this.lastRecv = DateTime.UtcNow;
            }
            Thread writer = new Thread(this.write);
            writer.IsBackground = true;
            writer.Start();
            return true;
        }

        private void shutdown(ErrorCode _code, string _info)
        {
            lock (this.sync)
            {
                if (this.status == ConnectionStatus.CONNECTION_CLOSED)
                {
                    return;
                }
                this.status = ConnectionStatus.CONNECTION_CLOSED;
                this.closeCode = _code;
                this.closeInfo = _info;
                Monitor.PulseAll(this.sync);
            }
            if (this.socket != null)
            {
                try
                {
                    this.socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                this.socket.Close();
            }
        }

        private void read()
        {
            try
            {
                byte[] head = new byte[6];
                while (true)
                {
                    this.receive(head);
                    byte[] payload = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
                    this.receive(payload);
                    this.lastRecv = DateTime.UtcNow;
                    if (head[4] == FRAME_HEARTBEAT)
                    {
                        lock (this.sync)
                        {
                            this.queue(HEARTBEAT_QUEUE).Enqueue(frame(FRAME_HEARTBEAT_ANSWER, 0, new byte[0]));
                            Monitor.PulseAll(this.sync);
                        }
                    }
                    else if (head[4] == FRAME_DATA)
                    {
                        Message msg = new Message();
                        msg.Load(payload, head[5]);
                        lock (this.sync)
                        {
                            this.recvQueue.Enqueue(msg);
                            Monitor.PulseAll(this.sync);
                        }
                        if (this.config.MsgHandler != null)
                        {
                            this.config.MsgHandler.OnMessage(this);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.shutdown(ErrorCode.ERROR_CLOSED, ex.Message);
            }
            this.context.Remove(this);
            this.context.Log(LogLevel.LOGLEVEL_INFO, "connection with " + this.info.PeerIp + ":" + this.info.Port + " closed: " + this.closeInfo);
            if (this.config.EventHandler != null)
            {
                this.config.EventHandler.OnConnectionClose(this, this.closeCode, this.closeInfo);
            }
        }

        private void receive(byte[] _buffer)
        {
            for (int done = 0; done < _buffer.Length; )
            {
                int count = this.socket.Receive(_buffer, done, _buffer.Length - done, SocketFlags.None);
                if (count == 0)
                {
                    throw new IOException("closed by the far side");
                }
                done += count;
            }
        }

        private void write()
        {
            try
            {
                while (true)
                {
                    byte[] next = null;
                    lock (this.sync)
                    {
                        while (this.status == ConnectionStatus.CONNECTION_OK && (next = this.dequeue()) == null)
                        {
                            if (this.closing)
                            {
                                this.shutdown(ErrorCode.ERROR_OK, "closed by this side");
                                return;
                            }
                            DateTime now = DateTime.UtcNow;
                            if (this.config.TimeOut > 0 && (now - this.lastRecv).TotalSeconds >= this.config.TimeOut)
                            {
                                this.shutdown(ErrorCode.ERROR_TIMEOUT, "nothing heard for " + this.config.TimeOut + " s");
                                return;
                            }
                            if (this.config.NeedHeartBeat != 0 && (now - this.lastSend).TotalSeconds >= this.config.TimeHeartBeat)
                            {
                                next = frame(FRAME_HEARTBEAT, 0, new byte[0]);
                                break;
                            }
                            Monitor.Wait(this.sync, 500);
                        }
                        if (this.status != ConnectionStatus.CONNECTION_OK)
                        {
                            return;
                        }
                        Monitor.PulseAll(this.sync);
                    }
                    for (int done = 0; done < next.Length; )
                    {
                        done += this.socket.Send(next, done, next.Length - done, SocketFlags.None);
                    }
                    this.lastSend = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                this.shutdown(ErrorCode.ERROR_CLOSED, ex.Message);
            }
        }

        private byte[] dequeue()
        {
            foreach (Queue<byte[]> frames in this.sendQueues.Values)
            {
                if (frames.Count > 0)
                {
                    return frames.Dequeue();
                }
            }
            return null;
        }

        private Queue<byte[]> queue(int _priority)
        {
            Queue<byte[]> frames;
            if (!this.sendQueues.TryGetValue(_priority, out frames))
            {
                frames = new Queue<byte[]>();
                this.sendQueues.Add(_priority, frames);
            }
            return frames;
        }

        private static byte[] frame(byte _kind, int _priority, byte[] _payload)
        {
            byte[] bytes = new byte[6 + _payload.Length];
            bytes[0] = (byte)(_payload.Length >> 24);
            bytes[1] = (byte)(_payload.Length >> 16);
            bytes[2] = (byte)(_payload.Length >> 8);
            bytes[3] = (byte)_payload.Length;
            bytes[4] = _kind;
            bytes[5] = (byte)_priority;
            Buffer.BlockCopy(_payload, 0, bytes, 6, _payload.Length);
            return bytes;
        }
    }
}

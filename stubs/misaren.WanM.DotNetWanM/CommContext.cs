// Stand-in for the vendor messaging library misaren.WanM.DotNetWanM, which cannot be had: its
// CommContext, which makes outgoing connections and listeners, and its Listener, which accepts
// connections (so a stand-in server can speak with the same Message class).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace misaren.WanM.DotNetWanM
{
    public class CommContext
    {
        private readonly List<Connection> connections = new List<Connection>();
        private readonly List<Listener> listeners = new List<Listener>();
        private CommContextConfig config = new CommContextConfig();
        private bool started;

        public void Init(CommContextConfig _config)
        {
            this.config = _config;
        }

        public void Start()
        {
            this.started = true;
        }

        /// <summary>
        /// Closes every listener and connection of the context; new ones are refused until Start.
        /// </summary>
        public void Stop()
        {
            List<Connection> openConnections;
            List<Listener> openListeners;
            lock (this.connections)
            {
                this.started = false;
                openConnections = new List<Connection>(this.connections);
                openListeners = new List<Listener>(this.listeners);
                this.listeners.Clear();
            }
            openConnections.ForEach(c => c.Close());
            openListeners.ForEach(l => l.Close());
        }

        public void Destroy()
        {
            this.Stop();
        }

        /// <summary>
        /// Returns at once with a connection that connects in the background and then raises
        /// _config.EventHandler.OnConnectOK or OnConnectFail.
        /// </summary>
        public Connection NewConnection(string _ip, ushort _port, ConnectionConfig _config, out ErrorCode _errorCode)
        {
            Connection connection = new Connection(this, _ip, _port, _config);
            lock (this.connections)
            {
                if (!this.started)
                {
                    _errorCode = ErrorCode.ERROR_VALIDATE;
                    return null;
                }
                this.connections.Add(connection);
            }
            connection.Connect();
            _errorCode = ErrorCode.ERROR_OK;
            return connection;
        }

        /// <summary>
        /// Listens on _ip:_port (port 0: a free one, see Listener.GetInfo) and reports to the
        /// context's EventHandler.
        /// </summary>
        public Listener NewListener(string _ip, ushort _port, ListenerConfig _config, out ErrorCode _errorCode)
        {
            TcpListener tcpListener = new TcpListener(IPAddress.Parse(_ip), _port);
            try
            {
                tcpListener.Start();
            }
            catch (SocketException ex)
            {
                this.Log(LogLevel.LOGLEVEL_ERROR, "listen on " + _ip + ":" + _port + " failed: " + ex.Message);
                _errorCode = ErrorCode.ERROR_CONNECT;
                return null;
            }
            Listener listener = new Listener(this, tcpListener);
            lock (this.connections)
            {
                if (!this.started)
                {
                    tcpListener.Stop();
                    _errorCode = ErrorCode.ERROR_VALIDATE;
                    return null;
                }
                this.listeners.Add(listener);
            }
            listener.Run();
            _errorCode = ErrorCode.ERROR_OK;
            return listener;
        }

        internal CommContextConfig Config
        {
            get { return this.config; }
        }

        internal void Add(Connection _connection)
        {
            lock (this.connections)
            {
                this.connections.Add(_connection);
            }
        }

        internal void Remove(Connection _connection)
        {
            lock (this.connections)
            {
                this.connections.Remove(_connection);
            }
        }

        internal void Log(LogLevel _level, string _message)
        {
            if (this.config.LogHandler != null)
            {
                this.config.LogHandler.Log(_level, _message);
            }
        }
    }

    public class Listener
    {
        private readonly CommContext context;
        private readonly TcpListener tcpListener;
        private readonly ConnectionInfo info = new ConnectionInfo();
        private volatile bool closed;

        internal Listener(CommContext _context, TcpListener _tcpListener)
        {
            this.context = _context;
            this.tcpListener = _tcpListener;
            IPEndPoint local = (IPEndPoint)_tcpListener.LocalEndpoint;
            this.info.PeerIp = local.Address.ToString();
            this.info.Port = (ushort)local.Port;
        }

        /// <summary>
        /// The address and port listened on.
        /// </summary>
        public ConnectionInfo GetInfo()
        {
            return this.info;
        }

        /// <summary>
        /// Stops accepting and returns at once; OnListenerClose follows on the listener's thread.
        /// </summary>
        public void Close()
        {
            this.closed = true;
            this.tcpListener.Stop();
        }

        internal void Run()
        {
            Thread thread = new Thread(this.accept);
            thread.IsBackground = true;
            thread.Start();
        }

        private void accept()
        {
            ICommContextEventHandler handler = this.context.Config.EventHandler;
            handler.OnListenerReady(this);
            ErrorCode code = ErrorCode.ERROR_OK;
            string reason = "closed by this side";
            while (!this.closed)
            {
                Socket socket;
                try
                {
                    socket = this.tcpListener.AcceptSocket();
                }
                catch (Exception ex)
                {
                    if (!this.closed)
                    {
                        code = ErrorCode.ERROR_CONNECT;
                        reason = ex.Message;
                        handler.OnAcceptFailed(this, "", this.info.PeerIp, this.info.Port, code, reason);
                    }
                    break;
                }
                IPEndPoint peer = (IPEndPoint)socket.RemoteEndPoint;
                Connection connection = new Connection(this.context, peer.Address.ToString(), (ushort)peer.Port, null);
                this.context.Add(connection);
                this.context.Log(LogLevel.LOGLEVEL_INFO, "accepted a connection from " + peer);
                ConnectionConfig config;
                handler.OnConnectionAccepted(this, connection, out config);
                connection.Accepted(socket, config);
            }
            this.tcpListener.Stop();
            handler.OnListenerClose(this, code, reason);
        }
    }
}

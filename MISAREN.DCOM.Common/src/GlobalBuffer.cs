/*
 * Holds process-wide shared state in one lazily created instance: login and certificate settings,
 * per-channel maximum serial numbers, last-run timestamps, configuration update times, and a table
 * of logged-in IST users. Most members are a getter paired with a Change method or setter that
 * overwrites one field without locking, so concurrent writers simply replace each other's value.
 * Only the IST user table is guarded, by locking the dictionary object itself in the add, remove,
 * find and right-check methods. Callers reach the state through GetInstance, because the
 * constructor is private.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using MISAREN.DCOM.Entity;
using MISAREN.Log;

namespace MISAREN.DCOM.Common
{
    /// <summary>
    /// Signature for handlers that take a log level and a message text; nothing in this class
    /// invokes it.
    /// </summary>
    public delegate void RealPublicMessageDgt(LogLevel _level, string _msg);

    public class GlobalBuffer
    {
        /// <summary>
        /// Set once by GetInstance under SyncObject, which serves only as that lock target.
        /// </summary>
        private static GlobalBuffer instance = null;
        private static object SyncObject = new object();

        private COMMSTATUS commStatus;

        /// <summary>
        /// These three are set to DateTime.MinValue explicitly; the other lastTime fields are never
        /// initialised, so they start at default(DateTime), which is the same DateTime.MinValue
        /// value.
        /// </summary>
        DateTime lastTimeFJYCheck = DateTime.MinValue;
        DateTime lastTimeISTSXCheck = DateTime.MinValue;
        DateTime lastTimeSSKHSXCheck = DateTime.MinValue;
        DateTime lastTimeInst;
        DateTime lastTimeQueryServerTime;
        DateTime lastTimeFileTask;
        DateTime lastTimeFileData;
        DateTime lastTimeReconnect;
        DateTime lastTimeMarketInfo;
        /// <summary>
        /// Created in the constructor and never replaced; ChangeLoggedToIscpUser only changes its
        /// UserName, so a reference taken earlier from LoggedToIscpUser sees later renames.
        /// </summary>
        EtyUserInfo loggedToIscpUser;
        DateTime lastTimeGC;
        private string password;


        /// <summary>
        /// Unlike loggedToIscpUser, ChangeLocalLoginUserInfo replaces this whole reference, so an
        /// object fetched earlier from LocalLoginUserInfo keeps the old values.
        /// </summary>
        EtyUserInfo localLoginUserInfo = new EtyUserInfo();
        private string stationNo = "";
        private bool fjyInitStatus;
        private bool istInitStatus;
        private bool fileInitStatus;
        private bool sskhInitStatus;
        private DateTime certExpireTime = DateTime.MinValue;
        private ILog logger;

        private DateTime userCfgUpdateTime = DateTime.MinValue;
        private DateTime accountCfgUpdateTime = DateTime.MinValue;
        private DateTime rtgsCfgUpdateTime = DateTime.MinValue;
        private DateTime rtgsProcUpdateTime = DateTime.MinValue;
        private DateTime zdgdCfgDataUpdateTime = DateTime.MinValue;
        private DateTime voucherUpdateTime = DateTime.MinValue;

        /// <summary>
        /// Both dictionaries are handed out and replaceable through properties, and no code here
        /// locks them, so callers sharing them across threads must coordinate themselves.
        /// </summary>
        private Dictionary<string, DateTime> xmlUpdateTime = new Dictionary<string, DateTime>();
        private Dictionary<string, DateTime> dcomCfgUpdateTime = new Dictionary<string, DateTime>();

        //DCOM是否是主机
        private bool isDCOMMainPC = true;
        public bool IsDCOMMainPC
        {
            get { return isDCOMMainPC; }
            set { isDCOMMainPC = value; }
        }

        //用于主备协作
        public Dictionary<int, int> LSNum2IndexOfZJXXK = new Dictionary<int, int>();
        public Dictionary<string, int> RltdMsgID2IndexOfXMLXX = new Dictionary<string, int>();


        //从配置中查询出的参数
        private int login2ISCPPort = 7031;
        private bool doublecert;
        private bool hasLogin;

        /// <summary>
        /// Starting values that the Change methods overwrite: the string serial numbers start empty
        /// and the integer ones start at -1.
        /// </summary>
        string maxFJYLSNum = "";
        int maxISTLSNum = -1;
        int maxXMLLSNum = -1;
        string maxSSKHLSNum = "";

        /// <summary>
        /// Keyed by UserBaseInfo.name; the dictionary object is also the lock used by every method
        /// that reads or changes it.
        /// </summary>
        Dictionary<string, EtyISTUserInfo> istUsersLogin = new Dictionary<string, EtyISTUserInfo>();

        private string thumbprint;
        bool sysDefXMLUserLogin;

        private GlobalBuffer()
        {
            loggedToIscpUser = new EtyUserInfo();
        }

        public bool HasRequireLogin { get => hasLogin; set => hasLogin = value; }

        /// <summary>
        /// Double-checked creation: the outer test skips the lock once the instance exists, and the
        /// inner test stops a thread that waited on the lock from creating a second instance after
        /// another thread already did.
        /// </summary>
        public static GlobalBuffer GetInstance()
        {
            if (instance == null)
            {
                lock (SyncObject)
                {
                    if (instance == null)
                    {
                        instance = new GlobalBuffer();
                    }
                }

            }

            return instance;
        }

        public ILog Logger { get => logger;
            set => logger = value; }
        public bool SSKHInitStatus { get => sskhInitStatus;
            set => sskhInitStatus = value; }
        public bool FileInitStatus { get => fileInitStatus; 
            set => fileInitStatus = value; }
        public bool ISTInitStatus { get => istInitStatus;
            set => istInitStatus = value; }
        public bool FJYInitStatus { get => fjyInitStatus; 
            set => fjyInitStatus = value; }
        public int Login2ISCPPort => login2ISCPPort;

        public bool CurrentDoubleCert => doublecert;
        public string CurrentCert => thumbprint;
        public string Password => password;

        public EtyUserInfo LocalLoginUserInfo => localLoginUserInfo;

        public void ChangeLoginToISCPServerPassword(string _password)
        {
            password = _password;
        }


        public void ChangeLogin2ISCPPort(int _serverPort)
        {
            login2ISCPPort = _serverPort;
        }

        public void ChangeLocalLoginUserInfo(EtyUserInfo _userInfo)
        {
            localLoginUserInfo = _userInfo;
        }



        public int ISTMaxLSNum => maxISTLSNum;

        public int XMLMaxLSNum => maxXMLLSNum;

        public string SSKHMaxLSNum => maxSSKHLSNum;
        public void ChangeCurrentCert(string _thumbprint)
        {
            thumbprint = _thumbprint;
        }

        public void ChangeCurrentDoubleCert(bool _doublecert)
        {
            doublecert = _doublecert;
        }

        public void ChangeSSKHMaxLSNum(string _maxSSKHLSNum)
        {
            maxSSKHLSNum = _maxSSKHLSNum;
        }

        public void ChangeXMLMaxLSNum(int _maxXMLLSNum)
        {
            maxXMLLSNum = _maxXMLLSNum;
        }

        public void ChangeISTMaxLSNum(int _maxISTLSNum)
        {
            maxISTLSNum = _maxISTLSNum;
        }

        public string FJYMaxLSNum => maxFJYLSNum;

        public void ChangeFJYMaxLSNum(string _maxFJYLSNum)
        {
            maxFJYLSNum = _maxFJYLSNum;
        }



        /// <summary>
        /// The lock covers only reading the field, so it is released as soon as the reference is
        /// returned; callers that enumerate or change the returned dictionary do so outside it,
        /// while the methods in the region below take it themselves.
        /// </summary>
        public Dictionary<string, EtyISTUserInfo> ISTUserLogin
        {
            get {
                lock (istUsersLogin)
                {
                    return istUsersLogin;
                }
                    
                }
        }

        public DateTime LastTimeISTSXCheck => lastTimeISTSXCheck;

        public DateTime LastTimeSSKHSXCheck => lastTimeSSKHSXCheck;

        public DateTime LastTimeFJYCheck => lastTimeFJYCheck;

        public DateTime LastTimeGC => lastTimeGC;

        public EtyUserInfo LoggedToIscpUser => loggedToIscpUser;

        public DateTime LastTimeMarketInfo => lastTimeMarketInfo;

        public DateTime LastTimeReconnect => lastTimeReconnect;

        public DateTime LastTimeFileData => lastTimeFileData;

        public DateTime LastTimeFileTask => lastTimeFileTask;

        public DateTime LastTimeQueryServerTime => lastTimeQueryServerTime;

        public DateTime LastTimeInst => lastTimeInst;

        public bool SystemDefXMLUserLogin => sysDefXMLUserLogin;

        public COMMSTATUS CommStatus => commStatus;

        /// <summary>
        /// Mutates the shared user object in place instead of replacing it.
        /// </summary>
        public void ChangeLoggedToIscpUser(string _userName)
        {
            loggedToIscpUser.UserName = _userName;
        }

        public void ChangeLastTimeMarketInfo(DateTime _time)
        {
            lastTimeMarketInfo = _time;
        }

        public void ChangeLastTimeReconnect(DateTime _time)
        {
            lastTimeReconnect = _time;
        }

        public void ChangeLastTimeFileData(DateTime _time)
        {
            lastTimeFileData = _time;
        }

        public void ChangeLastTimeFileTask(DateTime _time)
        {
            lastTimeFileTask = _time;
        }

        public void ChangeLastTimeInst(DateTime _time)
        {
            lastTimeInst = _time;
        }

        public void ChangeLastTimeQueryServerTime(DateTime _time)
        {
            lastTimeQueryServerTime = _time;
        }

        public void ChangeCommStatus(COMMSTATUS _commStatus)
        {
            commStatus = _commStatus;
        }

        public void ChangeSysDefXMLUserLoginStatus(bool _loginStatus)
        {
            sysDefXMLUserLogin = _loginStatus;
        }

        public void ChangeLastTimeGC(DateTime _time)
        {
            lastTimeGC = _time;
        }

        public void ChangeLastTimeFJYCheck(DateTime _time)
        {
            lastTimeFJYCheck = _time;
        }

        public void ChangeLastTimeSSKHSXCheck(DateTime _time)
        {
            lastTimeSSKHSXCheck = _time;
        }

        public void ChangeLastTimeISTSXCheck(DateTime _time)
        {
            lastTimeISTSXCheck = _time;
        }

        public DateTime CertExpireTime { get => certExpireTime; set => certExpireTime = value; }

        public string StationNo { get => stationNo;
            set => stationNo = value; }
        public DateTime UserCfgUpdateTime { get => userCfgUpdateTime;
            set => userCfgUpdateTime = value; }
        public DateTime AccountCfgUpdateTime { get => accountCfgUpdateTime;
            set => accountCfgUpdateTime = value; }
        public DateTime RtgsCfgUpdateTime { get => rtgsCfgUpdateTime;
            set => rtgsCfgUpdateTime = value; }
        public DateTime RtgsProcUpdateTime { get => rtgsProcUpdateTime; 
            set => rtgsProcUpdateTime = value; }
        public DateTime ZDGDCfgDataUpdateTime { get => zdgdCfgDataUpdateTime;
            set => zdgdCfgDataUpdateTime = value; }
        public DateTime VoucherUpdateTime { get => voucherUpdateTime;
            set => voucherUpdateTime = value; }
        public Dictionary<string, DateTime> XmlUpdateTime { get => xmlUpdateTime;
            set => xmlUpdateTime = value; }
        public Dictionary<string, DateTime> DcomCfgUpdateTime { get => dcomCfgUpdateTime; set => dcomCfgUpdateTime = value; }



        #region 注册开放用户相关信息

        /// <summary>
        /// Stores or replaces the entry for the user's name, stamping it with the client IP and the
        /// local current time; a second login under the same name overwrites the first entry
        /// together with its stamps.
        /// </summary>
        public void AddISTUserLogin(EtyISTUserInfo _userInfo)
        {
            lock (istUsersLogin)
            {
                if (istUsersLogin.ContainsKey(_userInfo.UserBaseInfo.name))
                {
                    istUsersLogin.Remove(_userInfo.UserBaseInfo.name);
                }
                // Requires the remoting call context to hold a ClientIPAddress value on the
                // calling thread; if it is absent, GetData returns null and ToString throws, so
                // the user is not added.
                _userInfo.MachineIP = CallContext.GetData("ClientIPAddress").ToString();
                _userInfo.LastOnline = DateTime.Now;
                istUsersLogin[_userInfo.UserBaseInfo.name] = _userInfo;
            }
        }

        /// <summary>
        /// Removes and returns the entry for the name, or returns null when the user is not logged
        /// in.
        /// </summary>
        public EtyISTUserInfo RemoveISTUserLogin(string _userName)
        {
            EtyISTUserInfo _ret = null;
            lock (istUsersLogin)
            {
                if (istUsersLogin.ContainsKey(_userName))
                {
                    _ret = istUsersLogin[_userName];
                    istUsersLogin.Remove(_userName);
                }
            }
            return _ret;
        }

        /// <summary>
        /// Returns the stored entry itself without copying it, or null when the name is not
        /// present.
        /// </summary>
        public EtyISTUserInfo FindISTUserLogin(string _userName)
        {
            EtyISTUserInfo _ret = null;
            lock (istUsersLogin)
            {
                if (istUsersLogin.ContainsKey(_userName))
                {
                    _ret = istUsersLogin[_userName];
                }
            }
            return _ret;
        }

        /// <summary>
        /// Returns ERR_APP_UNLOGIN for an unknown user and ERR_SUCCESS when both right and role are
        /// empty. Otherwise the user must hold the named right, the named role, or both when both
        /// are given. Example: a non-administrator holding right "A", asked for ("A",
        /// "ADMINISTRATOR"), has the right, but its role is OPERATOR, so the result is
        /// ERR_AUTHORITY.
        /// </summary>
        public RSERV_ERR_TYPE CheckISTUserRight(string _userName, string _right, string _role)
        {
            EtyISTUserInfo _userInfo = null;
            lock (istUsersLogin)
            {
                if (!istUsersLogin.ContainsKey(_userName))
                {
                    return RSERV_ERR_TYPE.ERR_APP_UNLOGIN;
                }
                if (string.IsNullOrEmpty(_right) && string.IsNullOrEmpty(_role))
                {
                    return RSERV_ERR_TYPE.ERR_SUCCESS;
                }
                else
                {
                    // Only the reference is taken under the lock; the role and rights checks below
                    // read the entry after the lock is released.
                    _userInfo = istUsersLogin[_userName];
                }
            }

            // The role compared below comes only from isAdministrator, and the comparison is exact
            // and case-sensitive, so a role argument of "operator" never matches.
            string _userRole = "";
            if (_userInfo.UserBaseInfo.isAdministrator)
            {
                _userRole = "ADMINISTRATOR";
            }
            else
            {
                _userRole = "OPERATOR";
            }



            if (string.IsNullOrEmpty(_right))
            {
                if (_role == _userRole)
                {
                    return RSERV_ERR_TYPE.ERR_SUCCESS;
                }
                else
                {
                    return RSERV_ERR_TYPE.ERR_AUTHORITY;
                }
            }
            else
            {
                bool _hasRight = false;
                // A linear search for an entry whose rightName equals the requested right; the
                // first match ends the loop.
                foreach (EtyISTSingleRight singleRight in _userInfo.UserRightsList)
                {
                    if (singleRight.rightName == _right)
                    {
                        _hasRight = true;
                        break;
                    }
                }

                if (string.IsNullOrEmpty(_role))
                {
                    if (!_hasRight)
                    {
                        return RSERV_ERR_TYPE.ERR_AUTHORITY;
                    }
                    else
                    {
                        return RSERV_ERR_TYPE.ERR_SUCCESS;
                    }
                }
                else
                {
                    // With both arguments given, both the role and the right must match; either
                    // one failing gives ERR_AUTHORITY.
                    if (_userRole == _role && _hasRight)
                    {
                        return RSERV_ERR_TYPE.ERR_SUCCESS;
                    }
                    else
                    {
                        return RSERV_ERR_TYPE.ERR_AUTHORITY;
                    }
                }
            }




        }




        #endregion
    }
}

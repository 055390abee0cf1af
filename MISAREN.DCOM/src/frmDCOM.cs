/*
 * The gateway's main window. The business controller, running on worker threads, raises events
 * through a UIInterface object that the constructor builds; handlers such as handleNewMessage and
 * changeConnectIcon hop onto the UI thread with BeginInvoke before they touch any control.
 * Start-up runs the constructor and then InitialDCOMForm, which initialises the controller, runs
 * the local login and fills both grids before starting the two timers. Every second, updateTimer
 * redraws the title, the statistics grid, the file-task tree and the transfer status under
 * lockObj, and monitorISTUserTimer updates the clock and the scrolling market text and drops idle
 * terminals. Closing goes through frmDCOM_FormClosing and QuitSystem, and the program may then
 * restart itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Xml;
using System.IO;
using System.Web;
using C1.Win.C1FlexGrid;
using MISAREN.Zip;
using MISAREN.Log;
using MISAREN.OnlineUpdate;
using MISAREN.OnlineUpgrade;
using MISAREN.LockScreen;
using MISAREN.DCOM.MACL;

//DCOM增加如下命名空间:
using MISAREN.DCOM.ControlerInterface;
using MISAREN.ISF;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.Monitor;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.InstTran;


namespace MISAREN.DCOM
{
    /// <summary>
    /// 描述：主控界面窗口
    /// </summary>
    public partial class frmDCOM : System.Windows.Forms.Form
    {
        /// <summary>
        /// Configuration singleton. It supplies the business groups, the XML users, the transfer
        /// display interval and the user number shown in the title.
        /// </summary>
        private MISAREN.DCOM.Configuration.ConfigInfoXML config = MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance();
        /// <summary>
        /// Shared logger. The constructor subscribes to its PublishMsgEvent, so every message
        /// published anywhere in the program also lands in listViewMessage.
        /// </summary>
        public MISAREN.Log.ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        /// <summary>
        /// Starts true. handleOnInitErrorFunc sets it false when the controller reports an init
        /// error, and InitialDCOMForm checks it after initCtlDCOM and shows errorReason.
        /// </summary>
        public bool InitOK = true;
        /// <summary>
        /// Serialises changes to the file-task grid and the login buttons between the refresh
        /// timer, the queued add/remove callbacks, the context menu and the login handlers.
        /// </summary>
        private object lockObj = new object();
        private System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
        /// <summary>
        /// The same account manager goes to the local login and user forms; its Current.name
        /// appears in the title, which is rebuilt every second.
        /// </summary>
        public Account accountManager = new Account();
        private string ClientID = "v2003";
        /// <summary>
        /// Market-hours text scrolled in the status bar. setMarketInfoStatusBar also locks on it,
        /// and handleOnServiceTimeUpdateFunc replaces it with the configured text.
        /// </summary>
        private string strServiceTime = "未从服务器取到开闭市时间！";
        /// <summary>
        /// Toggled by the context menu. While true, setFileTranTaskInfoBar expands the tree and
        /// scrolls to the task being shown.
        /// </summary>
        private bool AutoScrollInfo = true;
        /// <summary>
        /// Lock that handleNewMessageFunc takes around the message list.
        /// </summary>
        private object LogObject = new object();
        private MISAREN.OnlineUpdate.IOnlineUpdate _onlineUpdate = MISAREN.OnlineUpdate.ManageOnlineUpdating.GetIOnlineUpdate();
        /// <summary>
        /// When the status bar last moved to the next transferring task. It is compared against
        /// config.DisplayTransTaskInterval seconds.
        /// </summary>
        private DateTime dispTansTaskLastTime = DateTime.Now;
        // FileTaskStatus has alias members, so ToString may give any name of a value; the grid shows
        // the Chinese name each value is declared with first.
        internal static readonly string[] fileTaskStatusNames = Array.ConvertAll(typeof(FileTaskStatus).GetFields(
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static), field => field.Name);

        /// <summary>
        /// Set by handleOnInitErrorFunc and shown by exptionSplashScreenForm when start-up fails.
        /// </summary>
        private string errorReason;
        /// <summary>
        /// Rotation offset into strServiceTime. It grows by one each second and wraps at the text
        /// length, which makes the text scroll.
        /// </summary>
        private static int ServiceTimeBegin = 0;
        /// <summary>
        /// Created in setUIInterface and handed to the controller, so the controller's events reach
        /// this form.
        /// </summary>
        private MISAREN.DCOM.FileTranTask.UIInterface uiInterface;
        private MISAREN.DCOM.ControlerInterface.CTLInterface ctlInterface;
        /// <summary>
        /// Set once closing is confirmed. From then on handleNewMessage drops every message.
        /// </summary>
        private bool StartedClose;
        /// <summary>
        /// Maximum number of rows in listViewMessage. When it is reached, the oldest row is removed
        /// before the new one is added.
        /// </summary>
        public const int LISTVIEWMSG_DISPLAYCOUNT = 300;
        /// <summary>
        /// Index into FileTaskManager.TransferingTasks of the task shown in the status bar.
        /// </summary>
        private int dispTranTaskIndex;
        /// <summary>
        /// Read at the end of frmDCOM_FormClosing; when true the executable is started again.
        /// </summary>
        private bool autoReboot;
        /// <summary>
        /// When true, frmDCOM_FormClosing closes without asking the operator.
        /// </summary>
        private bool forceQuitSyste;
        /// <summary>
        /// Set only after the operator confirms a config download. RebootDCOMSelf ignores reboot
        /// events until it is set.
        /// </summary>
        private bool DownloadoadConfigFile;

        /// <summary>
        /// Lets handleOnLinkOK queue handleOnLinkOKFunc on the UI thread.
        /// </summary>
        private delegate void handleOnLinkOKDgt();

        //审计日志检索线程
        public System.Threading.Thread SearchLogThread;
        /// <summary>
        /// StopSearchLogThread sets this flag and then waits for SearchLogThread to finish, polling
        /// with no timeout. The thread must therefore end after seeing it, or closing hangs.
        /// </summary>
        public bool SearchLogThreadStop = false;

        /// <summary>
        /// Write-only. The controller interface can be swapped after construction.
        /// </summary>
        public MISAREN.DCOM.ControlerInterface.CTLInterface CtlInterface
        {
            set { ctlInterface = value; }
        }

        /// <summary>
        /// Read by callers that need the same UIInterface the controller raises its events on.
        /// </summary>
        public MISAREN.DCOM.FileTranTask.UIInterface UiInterface
        {
            get { return uiInterface; }
        }

        /// <summary>
        /// Called by QuitSystem on the UI thread. It blocks, sleeping 100 ms between IsAlive
        /// checks, and does nothing when no search thread exists.
        /// </summary>
        internal void StopSearchLogThread()
        {
            //审计日志检索线程
            if (SearchLogThread != null)
            {
                SearchLogThreadStop = true;
                logger.PublishMsg(LogLevel.INFO, "Stop SearchLogThread,ThreadState:" + SearchLogThread.ThreadState);
                while (SearchLogThread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                // Cleared so that a second call returns at once.
                SearchLogThread = null;
                logger.PublishMsg(LogLevel.INFO, "停止审计日志数据线程成功");
            }
        }


        /// <summary>
        /// The "结算公司文件" root of the file-task tree, set by InitTreeListView. Group nodes are its
        /// children and file nodes are level-2 grandchildren.
        /// </summary>
        private Node RootNode;

        

        /// <summary>
        /// Order matters here. setUIInterface must build the UIInterface and subscribe its handlers
        /// before the controller receives it, and InitializeComponent must run before any control
        /// is used.
        /// </summary>
        public frmDCOM(MISAREN.DCOM.Business.ctlDCOM _ctlDCOM)
        {
            setUIInterface();
            this.ctlInterface = _ctlDCOM.CtlInterface;
            // The controller keeps this form's UIInterface, so its later events call this form's
            // handlers.
            _ctlDCOM.UiInterface = this.uiInterface;
            InitializeComponent();
            // The message list's window is made here on the UI thread: until a control has one, InvokeRequired is
            // false, so messages other threads log during start-up (the backup's sync thread) would run off it.
            IntPtr messageListHandle = listViewMessage.Handle;
            // Shows the disconnected icon on a main PC or the backup icon on a backup PC until the
            // controller reports a connection.
            this.changeConnectIcon(false);
            // From here on, every logged message is also shown in the message list through
            // handleNewMessage.
            logger.PublishMsgEvent += new PublishMsgDgt(logger_PublishMsgEvent);

            // The form's logger becomes the shared logger used by the rest of the gateway.
            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().Logger = this.logger;

            // First title. It names the role (main or backup) and notes a file certificate when
            // CertMode is 1 with EKey, or notes that no EKey is used. setWindowsTitle later adds
            // the user names.
            string strMachineRunPlan = "";
            if (true == MISAREN.DCOM.Common.GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                strMachineRunPlan = "主用机器";
            }
            else
            {
                strMachineRunPlan = "备用机器";
            }

            if (true == MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().UseEKey)
            {
                if (1 == MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().CertMode)
                {
                    this.Text = "D-COM通信网关" + strMachineRunPlan + "(使用文件证书)";
                }
                else
                {
                    this.Text = "D-COM通信网关" + strMachineRunPlan;
                }
            }
            else
            {
                this.Text = "D-COM通信网关" + strMachineRunPlan + "(未使用EKey)";
            }
        }

        /// <summary>
        /// Bridges the logger's argument order (message, level) to handleNewMessage's (level,
        /// message).
        /// </summary>
        private void logger_PublishMsgEvent(string _msg, LogLevel _logLevel)
        {
            handleNewMessage(_logLevel, _msg);
        }
        
        /// <summary>
        /// Exactly one of the three status labels stays visible. A backup PC always shows the
        /// backup icon, whatever _connect says.
        /// </summary>
        private void changeConnectIcon(bool _connect)
        {
            if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                tslBackupMachine.Visible = true;
                tslConnect.Visible = false;
                tslDisconnect.Visible = false;
                return;
            }

            if (_connect)
            {
                tslDisconnect.Visible = false;
                tslBackupMachine.Visible = false;
                tslConnect.Visible = true;
            }
            else
            {
                tslBackupMachine.Visible = false;
                tslConnect.Visible = false;
                tslDisconnect.Visible = true;
            }
        }

        /// <summary>
        /// Looks up a group by scanning the root's children for matching column-0 text, and appends
        /// a new group as last child when none matches. So it never returns null: the first task of
        /// group "A" creates node "A", and later tasks reuse it.
        /// </summary>
        private Node FindGroupNode(string GroupTitle)
        {
            Node myTN;

            myTN = RootNode.GetNode(NodeTypeEnum.FirstChild);
            while (null != myTN)
            {
                if (myTN.Row[0].ToString() == GroupTitle)
                {
                    return myTN;
                }
                myTN = myTN.GetNode(NodeTypeEnum.NextSibling);
            }

            return RootNode.AddNode(NodeTypeEnum.LastChild, GroupTitle);
        }

        /// <summary>
        /// 函数功能：退出主用窗口之前，先关闭启动窗口
        /// 函数名称：exptionSplashScreenForm
        /// 变量说明：无
        /// 返回值：0
        /// </summary>
        private int exptionSplashScreenForm()
        {
            // The splash is hidden, the stored error is shown modally, and then the splash is
            // closed. The return value is always 0.
            frmSplashScreen.SplashForm.Visible = false;
            MessageBox.Show(errorReason);
            frmSplashScreen.CloseForm();
            return 0;
        }

        /// <summary>
        /// 函数功能：MainForm加载后，对DCOM网关程序，初始化MainForm，及DCOM网关控制器
        /// 函数名称：initCtlDCOM
        /// 变量说明：无
        /// 返回值：1:成功，否则失败
        /// </summary>
        private int initCtlDCOM()
        {
            // Registers this form as IscpLogin's main window before the controller initialises.
            // The controller's result goes back to InitialDCOMForm, where -1 means failure.
            frmSplashScreen.SetStatus("初始化D-COM通信网关... ...");
            MISAREN.DCOM.MACL.IscpLogin.GetInstance().MainWindow = this;
            return ctlInterface.InitialDCOMSystem();
        }

        /// <summary>
        /// 函数功能：初始化在线升级
        /// 函数名称：initOnlineUpdate
        /// 变量说明：
        /// 返回值：无
        /// </summary>

        private void initOnlineUpdate()
        {
            // The update component is initialised before the version event is subscribed.
            _onlineUpdate.Init();
            _onlineUpdate.AvailableVersionEvent += new AvailableVersionDgt(onlineUpdate_AvailableVersionEvent);
        }

        /// <summary>
        /// May be raised off the UI thread. BeginInvoke only queues availableVersion, so the 0
        /// returned here comes before the UI reacts. Any exception while dispatching is shown in a
        /// box.
        /// </summary>
        private int onlineUpdate_AvailableVersionEvent(string _version, bool _forceUpdate)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new AvailableVersionDgt(availableVersion), new object[] { _version, _forceUpdate });
                }
                else
                {
                    availableVersion(_version, _forceUpdate);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("触发版本可用事件失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:\r\n" + e.StackTrace);
            }
            return 0;
        }

        private void forceUpdate()
        {
            // The user's wish to be logged in ends first, or the logoff waits for the receive thread for ever.
            GlobalBuffer.GetInstance().HasRequireLogin = false;
            // Logs off with true and then disables the whole form, so the operator cannot act
            // while the listeners close and ExecuteUpdate(true) runs.
            ctlInterface.LogOffFromISCP(true);
            this.Enabled = false;
            closeListeners();

            MISAREN.OnlineUpdate.ManageOnlineUpdating.GetIOnlineUpdate().ExecuteUpdate(true);

            return;
        }

        /// <summary>
        /// A non-forced version enables the update menu and shows the red "有新版本" item, only the
        /// first time. A forced one logs the version and runs forceUpdate at once. Both paths
        /// return 0.
        /// </summary>
        private int availableVersion(string _version, bool _forceUpdate)
        {
            if (!_forceUpdate)
            {
                if (!tsmiOnlineUpdate.Enabled)
                {
                    tsmiOnlineUpdate.Enabled = true;
                    this.tsmiHasNewVersion.Visible = true;
                }
                return 0;
            }
            else if (_forceUpdate)
            {
                logger.PublishMsg(LogLevel.WARN, "收到强制更新事件，系统执行强制更新，更新文件名是" + _version);
                forceUpdate();
            }
            return 0;
        }

        /// <summary>
        /// 函数功能：初始化DCOM网关主窗口程序
        /// 函数名称：InitialDCOMForm
        /// 变量说明：无
        /// 返回值：0:成功，-1:失败
        /// </summary>
        public int InitialDCOMForm()
        {
            // Start-up sequence. It initialises the controller, checks for init errors, registers
            // error texts, closes the splash, runs the modal local login, builds both grids, then
            // starts the timers.
            try
            {
                // On -1, InitOK is cleared and the method returns -1 without showing errorReason
                // or closing the splash.
                if (-1 == initCtlDCOM())
                {
                    InitOK = false;
                    return -1;
                }

                string strMachineRunPlan = "";
                if (true == MISAREN.DCOM.Common.GlobalBuffer.GetInstance().IsDCOMMainPC)
                {
                    strMachineRunPlan = "主用机器";
                }
                else
                {
                    strMachineRunPlan = "备用机器";
                }

                logger.PublishMsg(LogLevel.INFO, "初始化D-COM通信网关" + strMachineRunPlan + "OK");

                // handleOnInitError may have cleared InitOK during initCtlDCOM even though that
                // call did not return -1. In that case the stored reason is shown and -1 is
                // returned.
                if (false == InitOK)
                {
                    exptionSplashScreenForm();
                    return -1;
                }

                    InitialErrorCode();
                    // Closes the splash before the local login dialog appears, so the dialog is
                    // owned by this form.
                    waitForBackgroundThreads();
                    logger.PublishMsg(LogLevel.INFO, "等待工作线程就绪OK.");
                    // Blocks until the local login dialog closes. The grids below are filled only
                    // after it returns.
                    localUserLogin();
                    logger.PublishMsg(LogLevel.INFO, "本地用户登录OK");
                    InitStatisticListView();
                    InitTreeListView();
                    // Build date reported in the welcome message.
                    long version = 20250306;//程序修改的版本日期
                    logger.PublishMsg(LogLevel.INFO, true, "欢迎使用D-COM通信网关,程序版本日期是" + version.ToString() + ",本网关当前作为DCOM网关"
                        + strMachineRunPlan + "在运行.");
                    // The timers start only after both grids exist, because their handlers read
                    // RootNode and the rows created above.
                    updateTimer.Enabled = true;
                    monitorISTUserTimer.Enabled = true;
            }
            catch (Exception e)
            {
                // An exception anywhere above is shown and logged, and the method still falls
                // through to return 0.
                MessageBox.Show("初始化DCOM窗体失败，原因:" + e.Message + ",位置:" + e.StackTrace
                    + "(" + e.GetType().ToString() + "类型异常)",
                    "系统错误",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
                logger.PublishMsg(LogLevel.ERROR, true, "初始化DCOM窗体失败，原因:" + e.Message + ",位置:" + e.StackTrace
                    + "(" + e.GetType().ToString() + "类型异常)");
            }

            return 0;
        }



        /// <summary>
        /// Registers the gateway's error code texts in WSMsgList. Code -1 holds the text used for
        /// any unknown error.
        /// </summary>
        private void InitialErrorCode()
        {
            //此处的错误码使用通讯网关的统一错误码
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(300, "帐号/密码错！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(301, "帐号/用户尚未登录或登录超时！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(303, "用户已经登录！系统不允许重复登录！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(304, "用户模式错！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(500, "获取错误信息列表失败！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(501, "获取主站时间错误！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(700, "主站系统正在初始化！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(701, "主站系统未初始化！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(702, "数据库初始化失败！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(622, "未获取到用户证书！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(200, "数据库错误！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(204, "数据库对象不存在！");
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(305, "服务器前端控制！拒绝登录！");

            MISAREN.DCOM.Entity.WSMsgList.AddMsg(650, "网关程序版本过低，禁止登陆！");

            // 其他情况
            MISAREN.DCOM.Entity.WSMsgList.AddMsg(-1, "未知错误!");
        }

        /// <summary>
        /// 函数功能：使用本地设置的用户名和密码来登录系统
        /// 函数名称：localUserLogin
        /// 变量说明：无
        /// 返回值：0
        /// </summary>
        private int localUserLogin()
        {
            // The local login form is modal and owned by this form. A failure to create or show it
            // is shown and logged, and the method returns 0 either way.
            try
            {
                frmLocalUserLogin form = new frmLocalUserLogin(accountManager, uiInterface);
                logger.PublishMsg(LogLevel.INFO, "初始化本地用户登录窗体OK");
                logger.PublishMsg(LogLevel.INFO, "开始显示本地用户登录窗体");
                form.ShowDialog(this);
                logger.PublishMsg(LogLevel.INFO, "显示本地用户登录窗体OK.");
            }
            catch (Exception e)
            {
                MessageBox.Show("初始化本地用户登录系统窗体失败，原因:" + e.Message + "，位置:" + e.StackTrace + "("
                    + e.GetType().ToString() + "类型异常)",
                    "系统错误",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
                logger.PublishMsg(LogLevel.ERROR, true, "初始化本地用户登录系统窗体失败，原因:" + e.Message + "，位置:" + e.StackTrace
                    + "(" + e.GetType().ToString() + "类型异常)");
            }
            return 0;
        }

        /// <summary>
        /// 函数功能：关闭启动窗口，而显示主窗口等待工作线程就绪
        /// 函数名称：waitForBackgroundThreads
        /// 变量说明：无
        /// 返回值：无
        /// </summary>
        private void waitForBackgroundThreads()
        {
            // Makes this form top-level and then closes the splash screen.
            TopLevel = true;
            frmSplashScreen.CloseForm();
        }

        /// <summary>
        /// Row 0 of c1fgInstGroup is the fixed header. This adds a "资金划拨" node with one child per
        /// business group, keyed "ZJJS", and an "XML接口" node with a "DCOM终端" child and one child
        /// per configured XML user. RefreshStatisticListView dispatches on these texts and keys.
        /// </summary>
        private void InitStatisticListView()
        {
            try
            {
                //获取资金划拨的业务数据
               Dictionary<string, EtyInstGroupInfo> dicInstFileDir = ctlInterface.GetInstFileDires();
               // Group id to comment. The loop reads it with the indexer, so any group id missing
               // here throws, and the catch below shows the message and leaves the grid half
               // built.
               Dictionary<string, string> dicInstIDToComment = HelpTool.GenerateInstIDToComment(dicInstFileDir);


                List<string> listGroupID = HelpTool.GetValueListFromHashtable(dicInstFileDir);
                // Groups are added in ascending order. Group "00" is always inserted as the first
                // child, the rest appended after it.
                listGroupID.Sort();

                C1.Win.C1FlexGrid.Row row = c1fgInstGroup.Rows.Add();
                row[0] = "资金划拨";
                row.IsNode = true;
                row.Node.Level = 0;


                // 添加二级节点
                foreach (string strGroup in listGroupID)
                {
                    C1.Win.C1FlexGrid.Node nodeChildren = null;

                    if ("00" == strGroup)
                    {
                        if (!string.IsNullOrEmpty(dicInstIDToComment[strGroup]))
                        {
                            // The label is the group id followed by "分组" and, when present, the
                            // comment in brackets, e.g. "01分组(comment)" or "01分组".
                            nodeChildren = row.Node.AddNode(NodeTypeEnum.FirstChild, strGroup + "分组(" + dicInstIDToComment[strGroup] + ")");
                        }
                        else
                        {
                            nodeChildren = row.Node.AddNode(NodeTypeEnum.FirstChild, strGroup + "分组");
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(dicInstIDToComment[strGroup]))
                        {
                            nodeChildren = row.Node.AddNode(NodeTypeEnum.LastChild, strGroup + "分组(" + dicInstIDToComment[strGroup] + ")");
                        }
                        else
                        {
                            nodeChildren = row.Node.AddNode(NodeTypeEnum.LastChild, strGroup + "分组");
                        }
                    }

                    // The "ZJJS" key marks rows that get per-group IST counts. The refresh takes
                    // the first two characters of the label as the group id, so "01分组(x)" gives
                    // "01".
                    nodeChildren.Key = "ZJJS";
                }

                //获取XML流业务数据
                row = c1fgInstGroup.Rows.Add();
                row[0] = "XML接口";
                row.IsNode = true;
                row.Node.Level = 0;

                // The system terminal row, keyed "XML System Group", shows the XML file counts.
                row.Node.AddNode(NodeTypeEnum.LastChild, "DCOM终端").Key = "XML System Group";

                foreach (MISAREN.DCOM.Entity.XMLStreamUI.EtyXMLSTRMUIUser userInfo in config.Get_XMLSTRMUIUserInfo())
                {
                    // One row per configured XML user, keyed "XML User Group"; the label must
                    // equal the session key in UserSessDataSet.
                    row.Node.AddNode(NodeTypeEnum.LastChild, userInfo.UserName).Key = "XML User Group";
                }

                //设置资金交收统计界面的列宽
                int width = c1fgInstGroup.Width / 6 - 1;
                c1fgInstGroup.Cols[0].Width = width;
                c1fgInstGroup.Cols[1].Width = width;
                c1fgInstGroup.Cols[2].Width = width;
                c1fgInstGroup.Cols[3].Width = width;
                c1fgInstGroup.Cols[4].Width = width;
                c1fgInstGroup.Cols[5].Width = width;
            }
            catch (System.Exception e)
            {
                // Any failure while building is shown in a box, and the rows added so far stay.
                MessageBox.Show(e.Message, "Info");
            }
        }

        private void InitTreeListView()
        {
            // Builds the tree root and a "目前没有文件" placeholder. AddOneFileTaskToTreeList removes
            // the placeholder and RomovedOneFileTaskFromTreeList puts it back when the tree
            // empties.
            try
            {
                C1.Win.C1FlexGrid.Row row = c1fgFileTask.Rows.Add();
                row[0] = "结算公司文件";
                row.IsNode = true;
                row.Node.Level = 0;
                RootNode = row.Node;
                RootNode.AddNode(NodeTypeEnum.LastChild, "目前没有文件");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("populate grid empty exception " + ex.Message);
            }
        }

        private void Iscp_SizeChanged(object sender, System.EventArgs e)
        {
            //设置资金交收统计界面的列宽
            int width = c1fgInstGroup.Width / 6 - 1;
            c1fgInstGroup.Cols[0].Width = width;
            c1fgInstGroup.Cols[1].Width = width;
            c1fgInstGroup.Cols[2].Width = width;
            c1fgInstGroup.Cols[3].Width = width;
            c1fgInstGroup.Cols[4].Width = width;
            c1fgInstGroup.Cols[5].Width = width;
        }

        /// <summary>
        /// 函数功能：周期刷新指令的统计信息
        /// 函数名称：RefreshStatisticListView
        /// 参数说明：无
        /// 返回值：无
        /// </summary>
        private void RefreshStatisticListView()
        {
            // Rows are visited from index 1, skipping the header. Level-0 rows match on their
            // text; child rows fall to the default case and match on the key set in
            // InitStatisticListView.
            try
            {
                ManageInstTran _instTran = MISAREN.DCOM.InstTran.ManageInstTran.GetInstance();
                List<string> myGroupCfgValue = config.Get_MyGroupConfigValue();

                for (int index = 1; index < c1fgInstGroup.Rows.Count; ++index)
                {
                    C1.Win.C1FlexGrid.Row row = c1fgInstGroup.Rows[index];
                    string rootNodeKey = row[0] as string;
                    switch (rootNodeKey)
                    {
                        case "资金划拨":
                            // Counts are shown only when the group config includes "IST";
                            // otherwise the row reads "未开通" and the rest is blanked.
                            if (myGroupCfgValue.Contains("IST"))
                            {
                                // Pending is total minus sent. For example, 10 instructions with 7
                                // sent show 3 pending and 7 sent.
                                row[1] = _instTran.ISTSXNumTotal - _instTran.ISTSXNumSent;
                                row[2] = _instTran.ISTSXNumSent;
                                row[3] = _instTran.ISTSXNumOK;
                                row[4] = _instTran.ISTSXNumBad;
                                row[5] = _instTran.ISTXXNumTotal;
                            }
                            else
                            {
                                row[1] = "未开通";
                                row[2] = string.Empty;
                                row[3] = string.Empty;
                                row[4] = string.Empty;
                                row[5] = string.Empty;
                            }
                            break;

                        case "XML接口":
                            // Totals across all XML stream sessions, added to the file-based
                            // counts below.
                            ulong sendToIscpCount = 0;
                            ulong sendToUserCount = 0;
                            foreach (KeyValuePair<string, MISAREN.DCOM.XMLStreamUI.EtyUserSessionData> key_value in MISAREN.DCOM.XMLStreamUI.XMLStreamServer.GetInstance().UserSessDataSet)
                            {
                                sendToIscpCount += key_value.Value.SentToISCPCount;
                                sendToUserCount += key_value.Value.SentToUserCount;
                            }
                            // Pending comes from the file alone. Sent adds the file's sent count
                            // to the session totals, so 5 sent from file plus sessions with 2 and
                            // 3 shows "10". Received likewise adds the sessions' SentToUser
                            // counts.
                            row[1] = _instTran.XMLSXISF_File.RecNum - (ulong)_instTran.XMLSXISF_File.SentRecNum;
                            row[2] = ((ulong)_instTran.XMLSXISF_File.SentRecNum + sendToIscpCount).ToString();
                            row[3] = _instTran.XMLSXISF_File.OKRecNum;
                            row[4] = _instTran.XMLSXISF_File.BadRecNum;
                            row[5] = (_instTran.XMLXXISF_File.RecNum + sendToUserCount).ToString();
                            break;

                        default:
                            {
                                // For child rows the node key is the marker set when the row was
                                // built, and column 0 is the label.
                                string strParentNodeKey = row.Node.Key as string;
                                string strInstNo = row[0] as string;
                                if ("ZJJS" == strParentNodeKey)
                                {
                                    // The two-character group id is taken from the front of the
                                    // label.
                                    strInstNo = strInstNo.Substring(0, 2);
                                    if (myGroupCfgValue.Contains("IST"))
                                    {
                                        row[1] = _instTran.GetISTSXNumTotal(strInstNo) - _instTran.GetISTSXNumSent(strInstNo);
                                        row[2] = _instTran.GetISTSXNumSent(strInstNo);
                                        row[3] = _instTran.GetISTSXNumOK(strInstNo);
                                        row[4] = _instTran.GetISTSXNumBad(strInstNo);
                                        row[5] = _instTran.GetISTXXNumTotal(strInstNo);
                                    }
                                    else
                                    {
                                        row[1] = "未开通";
                                        row[2] = string.Empty;
                                        row[3] = string.Empty;
                                        row[4] = string.Empty;
                                        row[5] = string.Empty;
                                    }
                                }
                                else if ("XML User Group" == strParentNodeKey)
                                {
                                    // A user with no entry in UserSessDataSet has no session and
                                    // is shown as "未连接".
                                    if (!MISAREN.DCOM.XMLStreamUI.XMLStreamServer.GetInstance().UserSessDataSet.ContainsKey(strInstNo))
                                    {
                                        row[1] = "-";
                                        row[2] = "未连接";
                                        row[3] = "-";
                                        row[4] = "-";
                                        row[5] = "未连接";
                                    }
                                    else
                                    {
                                        row[1] = "-";
                                        row[2] = MISAREN.DCOM.XMLStreamUI.XMLStreamServer.GetInstance().UserSessDataSet[strInstNo].SentToISCPCount;
                                        row[3] = "-";
                                        row[4] = "-";
                                        row[5] = MISAREN.DCOM.XMLStreamUI.XMLStreamServer.GetInstance().UserSessDataSet[strInstNo].SentToUserCount;
                                    }
                                }
                                else if ("XML System Group" == strParentNodeKey)
                                {
                                    // The DCOM terminal row shows the file counts only, without
                                    // the per-session totals.
                                    row[1] = _instTran.XMLSXISF_File.RecNum - (ulong)_instTran.XMLSXISF_File.SentRecNum;
                                    row[2] = _instTran.XMLSXISF_File.SentRecNum;
                                    row[3] = _instTran.XMLSXISF_File.OKRecNum;
                                    row[4] = _instTran.XMLSXISF_File.BadRecNum;
                                    row[5] = _instTran.XMLXXISF_File.RecNum;
                                }
                            }
                            break;
                    }
                }
            }
            catch (System.NullReferenceException nullEx)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "更新实时开户指令,非交易业务,资金交收业务的统计时失败，原因：指令库未初始化(" + nullEx.Message
                    + ")，位置:" + nullEx.StackTrace + "(" + nullEx.GetType().ToString() + "类型异常)");
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "更新实时开户指令,非交易业务,资金交收业务的统计时失败，原因:" + ex.Message
                    + "位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
        }

        private void AddOneFileTaskToTreeList(ClientFileTask ClientFileTaskAdded)
        {
            // Runs on the UI thread, queued by uiDelegate_OnAddedOneFileTaskEvent.
            lock (lockObj)
            {
                // The placeholder is removed only when it is the root's single child and carries
                // the placeholder text.
                if (this.RootNode.Children == 1)
                {
                    Node node = RootNode.GetNode(NodeTypeEnum.FirstChild);
                    if (node.Row[0].ToString() == "目前没有文件")
                    {
                        node.RemoveNode();
                    }
                }

                Node groupNode = FindGroupNode(ClientFileTaskAdded.CFTInfo.GroupTitle);

                // The file node carries the task as its data and an icon chosen by file name.
                Node fileNode = groupNode.AddNode(NodeTypeEnum.LastChild,
                    ClientFileTaskAdded.CFTInfo.FileName,
                    ClientFileTaskAdded,
                    FileImage.GetFileIcon(ClientFileTaskAdded.CFTInfo.FileName));
                fileNode.Row[1] = ClientFileTaskAdded.CFTInfo.Side;
                // Shown with thousands separators, e.g. 1234567 becomes "1,234,567" in the current
                // culture.
                fileNode.Row[2] = ClientFileTaskAdded.CFTInfo.FileLength.ToString("N0");
                fileNode.Row[3] = ClientFileTaskAdded.CFTInfo.FileTime.ToString("yyyy-MM-dd HH:mm:ss");
                fileNode.Row[4] = ClientFileTaskAdded.CFTInfo.ProgressString;
                fileNode.Row[5] = fileTaskStatusNames[(int)ClientFileTaskAdded.CFTInfo.Status];
                fileNode.Row[6] = ClientFileTaskAdded.CFTInfo.FilePath;
                // Key holds the task for the context menu and setFileInfoTreeView. TreeNode points
                // back to the node for removal and for the status bar.
                fileNode.Key = ClientFileTaskAdded;
                ClientFileTaskAdded.CFTInfo.TreeNode = fileNode;
            }
        }

        private void uiDelegate_OnAddedOneFileTaskEvent(ClientFileTask ClientFileTaskAdded)
        {
            // Every call is queued with BeginInvoke, even one made on the UI thread, so the grid
            // changes happen in arrival order on the UI thread.
            AddOneFileTaskToTreeListDelegate NewMessage =
               new AddOneFileTaskToTreeListDelegate(AddOneFileTaskToTreeList);
            this.c1fgFileTask.BeginInvoke(NewMessage, new object[] { ClientFileTaskAdded });
        }

        //
        //the GUI work must be done in main form thread, and beginInvoke must be used
        //
        private void RomovedOneFileTaskFromTreeList(ClientFileTask ClientFileTaskRemoved)
        {
            // Queued after the matching add on the same control, so TreeNode is normally set by
            // then. A task that was never added has no node, and nothing happens.
            lock (lockObj)
            {
                if (null == ClientFileTaskRemoved.CFTInfo.TreeNode)
                {
                    return;
                }
                Node fileNode = ClientFileTaskRemoved.CFTInfo.TreeNode as Node;
                Node groupNode = fileNode.GetNode(NodeTypeEnum.Parent);

                // The file node is removed, then its group if that group is left empty, then the
                // placeholder is re-added if the root is left empty.
                fileNode.RemoveNode();
                if (0 == groupNode.Children)
                {
                    groupNode.RemoveNode();
                }
                if (0 == this.RootNode.Children)
                {
                    RootNode.AddNode(NodeTypeEnum.LastChild, "目前没有文件");
                }
            }
        }

        private void uiDelegate_OnRomovedOneFileTaskEvent(ClientFileTask ClientFileTaskRemoved)
        {
            // Removal is queued on the UI thread through the grid control, like additions.
            RomovedOneFileTaskFromTreeListDelegate RemovedOneFileTask =
                new RomovedOneFileTaskFromTreeListDelegate(RomovedOneFileTaskFromTreeList);
            this.c1fgFileTask.BeginInvoke(RemovedOneFileTask, new object[] { ClientFileTaskRemoved });
        }

        private void setTimerTip()
        {
            // Runs every second. The clock turns green while connected, and turns red and beeps on
            // each tick while not.
            try
            {
                if (COMMSTATUS.CONNECT_OK == GlobalBuffer.GetInstance().CommStatus)
                {
                    lblSystemTime.ForeColor = Color.Green;
                }
                else
                {
                    lblSystemTime.ForeColor = Color.Red;
                    Microsoft.VisualBasic.Interaction.Beep();
                }
                lblSystemTime.Text = DateTime.Now.ToLongTimeString();
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "设置主窗体时钟提示失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
            }
        }

        private void setWindowsTitle()
        {
            // Rebuilt every second, with the user number from config and the current local user's
            // name. If there is no current user, the exception is logged and the title is left as
            // it was.
            try
            {
                string strMachineRunPlan = "";
                if (true == MISAREN.DCOM.Common.GlobalBuffer.GetInstance().IsDCOMMainPC)
                {
                    strMachineRunPlan = "主用机器";
                }
                else
                {
                    strMachineRunPlan = "备用机器";
                }

                if (true == MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().UseEKey)
                {
                    string strCertMode = "";
                    if (1 == MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().CertMode)
                    {
                        strCertMode = "(使用文件证书)";
                    }
                    this.Text = "D-COM通信网关" + strMachineRunPlan + strCertMode + " ( 用户号： " + config.DisplayUserName + " , "
                    + "本地用户名： " + accountManager.Current.name + " ) ";
                }
                else
                {
                    this.Text = "D-COM通信网关" + strMachineRunPlan + "(未使用EKey)" + " ( 用户号： " + config.DisplayUserName + " , "
                    + "本地用户名： " + accountManager.Current.name + " ) ";
                }
                
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "设置主窗体标题信息失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
                return;
            }
        }

        /// <summary>
        /// 强制退出长时间未响应的终端用户，返回在线终端数
        /// </summary>
        /// <returns></returns>
        private int checkOnlineUser()
        {
            // Terminals whose last heartbeat is 300000 ms (5 minutes) or more away from now are
            // removed. Math.Abs means a heartbeat in the future counts too. For example,
            // LastOnline 10:00:00 checked at 10:05:00 is removed.
            DateTime dtNow = DateTime.Now;
            Dictionary<string, EtyISTUserInfo> onlineUsers = MISAREN.DCOM.Common.GlobalBuffer.GetInstance().ISTUserLogin;
            List<string> listDes = new List<string>();
            TimeSpan ts = new TimeSpan();
            lock (onlineUsers)
            {
                foreach (KeyValuePair<string, EtyISTUserInfo> key_value in onlineUsers)
                {
                    ts = dtNow - key_value.Value.LastOnline;
                    if (Math.Abs(ts.TotalMilliseconds) >= 300000)
                    {
                        listDes.Add(key_value.Key);
                    }
                }
                // Removal waits until after the scan, because changing a Dictionary during foreach
                // throws.
                foreach (string userCode in listDes)
                {
                    EtyISTUserInfo etyUser = onlineUsers[userCode];
                    onlineUsers.Remove(userCode);
                    logger.PublishMsg(LogLevel.WARN, true, etyUser.UserBaseInfo.name + "用户(机器IP:" + etyUser.MachineIP + ",最后心跳时间:" + etyUser.LastOnline + ")由于长时间未响应，"
                        + "D-COM网关将该用户强制退出.");
                }
            }
            // Count is read after the lock is released.
            return onlineUsers.Count;
        }

        private void setMarketInfoStatusBar()
        {
            try
            {
                int onLineCount=0;

                // Locks on the current string instance. handleOnServiceTimeUpdateFunc replaces
                // that instance, also on the UI thread.
                lock ( strServiceTime )
                {
                    onLineCount = checkOnlineUser();
                    toolStripStatusLabel2.Text = "共有" + onLineCount + "个终端接入D-COM通信网关 ";

                    // display strServiceTime
                    if (ServiceTimeBegin > strServiceTime.Length)
                    {
                        ServiceTimeBegin = 0;
                    }
                    // The text is shown rotated by ServiceTimeBegin: with "ABCD" and offset 1 this
                    // shows "BCDA", and the offset becomes 2. The modulo needs a non-empty text,
                    // which the update handler ensures.
                    toolStripStatusLabel2.Text += strServiceTime.Substring(ServiceTimeBegin, strServiceTime.Length - ServiceTimeBegin);
                    toolStripStatusLabel2.Text += strServiceTime.Substring(0, ServiceTimeBegin);
                    ServiceTimeBegin = ( ServiceTimeBegin + 1 ) % strServiceTime.Length;

                }
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "设置任务栏开市信息失败,开市信息:" + strServiceTime + "，原因:" + e.Message + ",位置:" + e.StackTrace
                    + "(" + e.GetType().ToString() + "类型异常)");
                return;
            }
        }

        private void setFileTranTaskInfoBar()
        {
            // Shows one transferring task at a time and moves to the next one every
            // DisplayTransTaskInterval seconds.
            try
            {
                ClientFileTask transferingFileTask = null;

                List<ClientFileTask> transferingFileTasks = FileTaskManager.GetInstance().TransferingTasks;

                TimeSpan ts = DateTime.Now - dispTansTaskLastTime;

                try
                {
                    if (Math.Abs(ts.TotalSeconds) > config.DisplayTransTaskInterval)
                    {
                        dispTansTaskLastTime = DateTime.Now;
                        // The index runs past the last task once before wrapping. With 2 tasks it
                        // goes 0, 1, 2, 0, and at 2 the fallback below shows task 0.
                        if (dispTranTaskIndex >= transferingFileTasks.Count)
                        {
                            dispTranTaskIndex = 0;
                        }
                        else
                        {
                            dispTranTaskIndex++;
                        }
                    }

                    if (transferingFileTasks.Count > dispTranTaskIndex)
                    {
                        transferingFileTask = transferingFileTasks[dispTranTaskIndex];
                    }
                    else if (transferingFileTasks.Count > 0)
                    {
                        transferingFileTask = transferingFileTasks[0];
                    }
                }
                catch (System.Exception ex)
                {
                    // If reading the list fails, the error is logged and the first task is shown
                    // if any exist.
                    logger.PublishMsg(LogLevel.ERROR, true, "获取当前正在传输的文件任务失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),"
                        + "TransferingTasks.Count:" + transferingFileTasks.Count + ",dispTranTaskIndex:" + dispTranTaskIndex);
                    if (transferingFileTasks.Count > 0)
                    {
                        transferingFileTask = transferingFileTasks[0];
                    }
                }

                if (transferingFileTasks.Count <= 0)
                {
                    toolStripStatusLabel3.Text = "目前没有文件传输任务";
                }
                else
                {
                    // TreeNode is still null while the add is queued, so scrolling and
                    // highlighting wait until the node exists.
                    Node fileTreeNode = transferingFileTask.CFTInfo.TreeNode as Node;
                    if (null != fileTreeNode)
                    {
                        if (AutoScrollInfo)
                        {
                            Node groupTreeNode = fileTreeNode.GetNode(NodeTypeEnum.Parent);
                            RootNode.Expanded = true;
                            groupTreeNode.Expanded = true;
                            c1fgFileTask.ShowCell(fileTreeNode.Row.Index, 0);
                        }
                        // The "Transfering" style is applied only to a row with no style;
                        // setFileInfoTreeView clears it.
                        if (null == fileTreeNode.Row.Style)
                        {
                            fileTreeNode.Row.Style = c1fgFileTask.Styles["Transfering"];
                        }
                    }

                    // The first time a task is seen, a baseline position and time are recorded and
                    // the method returns. The status text is updated from the next tick on.
                    if (DateTime.MinValue == transferingFileTask.LastTime)
                    {
                        transferingFileTask.LastTime = DateTime.Now;
                        transferingFileTask.LastPosition = transferingFileTask.CFTInfo.CurrentPosition;
                        return;
                    }

                    // Speed is bytes moved divided by the whole seconds of the elapsed time (the
                    // Seconds part, 0 to 59); under a second it is the raw byte delta. For
                    // example, from 2,000,000 to 3,000,000 in one second gives 1,000,000.
                    long position = transferingFileTask.CFTInfo.CurrentPosition;
                    ts = DateTime.Now - transferingFileTask.LastTime;
                    long speed = 0;
                    if (0 == ts.Seconds)
                    {
                        speed = position - transferingFileTask.LastPosition;
                    }
                    else
                    {
                        speed = (position - transferingFileTask.LastPosition) / ts.Seconds;
                    }

                    transferingFileTask.LastPosition = position;
                    transferingFileTask.LastTime = DateTime.Now;

                    string strTime = String.Empty;
                    if (0 >= speed)
                    {
                        strTime = "?秒";
                    }
                    else
                    {
                        // Remaining time is remaining bytes over speed. A 10,000,000-byte file at
                        // position 3,000,000 and speed 1,000,000 gives 7, shown as "7秒". Then 125
                        // gives "2分钟5秒", and over 3600 only the hours are shown.
                        long time = (transferingFileTask.CFTInfo.FileLength - position) / speed;
                        if (time > 3600)
                        {
                            strTime += time / 3600 + "小时";
                        }
                        else if (time > 60)
                        {
                            strTime += time / 60 + "分钟";
                            strTime += time % 60 + "秒";
                        }
                        else
                        {
                            strTime += time + "秒";
                        }
                    }

                    // The period in the text is the fixed 1000 ms of the timer.
                    toolStripStatusLabel3.Text = String.Format("正在传输{0}, 每{1}毫秒传输{2}字节, 已传输{3}字节, 剩余{4}.", transferingFileTask.CFTInfo.FileName,
                    1000,
                        speed.ToString("N0"), position.ToString("N0"), strTime);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "设置任务栏文件传输信息时失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常)");
                return;
            }
        }

        private void setFileInfoTreeView()
        {
            // Updates the progress, status and path cells of level-2 rows from their tasks,
            // writing a cell only when its text differs.
            try
            {
                List<ClientFileTask> transferingFileTasks = FileTaskManager.GetInstance().TransferingTasks;

                foreach (C1.Win.C1FlexGrid.Row row in c1fgFileTask.Rows)
                {
                    if (row.IsNode)
                    {
                        if (2 == row.Node.Level)
                        {//最后一层节点
                            ClientFileTask fileTask = row.Node.Key as ClientFileTask;
                            if (null != fileTask)
                            {
                                if (row[4].ToString() != fileTask.CFTInfo.ProgressString)
                                {
                                    row[4] = fileTask.CFTInfo.ProgressString;
                                }
                                if (row[5].ToString() != fileTaskStatusNames[(int)fileTask.CFTInfo.Status])
                                {
                                    row[5] = fileTaskStatusNames[(int)fileTask.CFTInfo.Status];
                                }
                                if (row[6].ToString() != fileTask.CFTInfo.FilePath)
                                {
                                    row[6] = fileTask.CFTInfo.FilePath;
                                }
                                if (null != row.Style)
                                {
                                    // A "Transfering" row loses its style as soon as any task in
                                    // TransferingTasks is not this row's task. With an empty list
                                    // the loop body never runs and the style stays.
                                    if ("Transfering" == row.Style.Name)
                                    {
                                        foreach (ClientFileTask task in transferingFileTasks)
                                        {
                                            if (fileTask != task)
                                            {
                                                row.Style = null;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "设置文件传输任务树形列表信息时失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "("
                    + ex.GetType().ToString() + "类型异常)" );
                return;
            }
        }

        private bool refreshDCOMUI()
        {
            // The whole refresh runs under lockObj, so queued add/remove calls and the context
            // menu see a consistent tree. It returns true even after a failure, which is logged.
            lock (lockObj)
            {
                try
                {
                    setWindowsTitle();
                    RefreshStatisticListView();
                    setFileInfoTreeView();
                    setFileTranTaskInfoBar();
                    RefreshThreadState();
                    return true;
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "更新D-COM通信网关界面失败，原因:" + ex.Message);
                }
            }
            return true;
        }

        //在界面中更新线程的状态
        private void RefreshThreadState()
        {
            // Thread states are shown by the controller singleton.
            MISAREN.DCOM.Business.ctlDCOM.GetInstance().RefreshThreadState();
            return;
        }

        private void updateTimer_Tick(object sender, System.EventArgs e)
        {
            // Runs every 1000 ms once InitialDCOMForm has enabled the timer. A failure is logged
            // and the next tick tries again.
            try
            {
                refreshDCOMUI();
                updateFileData();
                // Called every second; whether a backup is due is decided inside AutoBackupDBF.
                ManageInstTran.GetInstance().AutoBackupDBF();
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "定期更新时钟执行失败，原因:" + ex.Message + ",类型:" + ex.GetType().ToString()
                    + ",位置:" + ex.StackTrace);
            }
        }

        
        /// <summary>
        /// 函数功能：为机器A删除机器B推送过来的授权文件生成的内存临时数据（AuthList.dat文件任务）
        /// 函数名称：updateFileData
        /// 参数说明：无
        /// 返回值：无
        /// </summary>
        private void updateFileData()
        {
            // Removes finished "AuthList.dat" tasks, matched case-insensitively, from
            // FinishTargetFile under a lock on that list. Matches are collected first and removed
            // after the scan, since removing during foreach throws.
            List<ClientFileTask> cft2DelFromfinishTargetFileTaskList = new List<ClientFileTask>(); 

            lock (FileTaskManager.GetInstance().FinishTargetFile)
            {
                foreach (ClientFileTask fileTask in FileTaskManager.GetInstance().FinishTargetFile)
                {
                    if (fileTask.CFTInfo.FileName.Equals("AuthList.dat", StringComparison.OrdinalIgnoreCase))
                    {
                        cft2DelFromfinishTargetFileTaskList.Add(fileTask);
                    }
                }
                foreach (ClientFileTask cft in cft2DelFromfinishTargetFileTaskList)
                {
                    FileTaskManager.GetInstance().FinishTargetFile.Remove(cft);
                }
            }
            
        }

        //
        // GUI事件及其GUI事件的处理函数
        //
        private void itemDir_Click(object sender, System.EventArgs e)
        {
            // Selection.r1 is the top selected row. Root, group and placeholder rows carry no
            // task, so the handler returns early.
            try
            {
                int r1 = c1fgFileTask.Selection.r1;
                ClientFileTask fileTask = c1fgFileTask.Rows[r1].Node.Key as ClientFileTask;
                if (null == fileTask)
                {
                    return;
                }
                // The file's folder is opened with the desktop's file manager of this host.
                Process.Start("xdg-open", "\"" + Path.GetDirectoryName(fileTask.CFTInfo.FilePath) + "\"");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("item dir click exception " + ex.Message);
            }
            // Records this action's name in CGlobalDefine.strChmIndex, as the other handlers do.
            // It runs even after a failure.
            CGlobalDefine.strChmIndex = "转到本地目录";
        }

        private void itemStart_Click(object sender, System.EventArgs e)
        {
            lock (lockObj)
            {
                try
                {
                    // Asks the controller to download the selected task's file by FileId. A row
                    // without a task leaves fileTask null, and the exception is shown by the catch
                    // below.
                    int r1 = c1fgFileTask.Selection.r1;
                    ClientFileTask fileTask = c1fgFileTask.Rows[r1].Node.Key as ClientFileTask;
                    ctlInterface.DownloadManualDnldTypeFile(fileTask.CFTInfo.FileId);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("item start click exception " + ex.Message);
                }
            }

            CGlobalDefine.strChmIndex = "开始传输";
        }

        private void itemStop_Click(object sender, System.EventArgs e)
        {
            lock (lockObj)
            {
                try
                {
                    // Behaviour depends on the task's status. WAITING is marked CANCEL locally
                    // with no message to the server; TRANSMITTAL sends a stop request; OK, CANCEL
                    // and ERROR are left as they are.
                    int r1 = c1fgFileTask.Selection.r1;
                    ClientFileTask fileTask = c1fgFileTask.Rows[r1].Node.Key as ClientFileTask;
                    if (null == fileTask)
                    {
                        return;
                    }
                    if (FileTaskStatus.WAITING == fileTask.CFTInfo.Status)
                    {
                        fileTask.CFTInfo.Status = FileTaskStatus.CANCEL;
                        return;
                    }
                    else if (FileTaskStatus.OK == fileTask.CFTInfo.Status)
                    {
                        return;
                    }
                    else if (FileTaskStatus.TRANSMITTAL == fileTask.CFTInfo.Status)
                    {
                        // A stop request is sent only while connected, and only if neither a stop
                        // request nor an upload-OK request has been sent for this task.
                        if (
                            (COMMSTATUS.CONNECT_OK == GlobalBuffer.GetInstance().CommStatus)
                            && !(bool)fileTask.CFTInfo.HasSentFileTaskStopReq
                            && !(bool)fileTask.CFTInfo.HasSentUpldFileOKReq)
                        {
                            // The flag's object is locked while the request is sent. The flag is
                            // set only when the send succeeds, so a failed send can be tried
                            // again.
                            lock (fileTask.CFTInfo.HasSentFileTaskStopReq)
                            {
                                string senderNo = DCOMSystemBizFlag.QUERYID_DCOM;
                                bool result = FileTaskManager.GetInstance().DoSendEndingTranFileDataReq(
                                    (uint)(fileTask.CFTInfo.FileId), fileTask.CFTInfo.IsDownload, senderNo);
                                if (result)
                                {
                                    fileTask.CFTInfo.HasSentFileTaskStopReq = true;
                                }
                            }
                        }
                        return;
                    }
                    else if (FileTaskStatus.CANCEL == fileTask.CFTInfo.Status)
                    {
                        return;
                    }
                    else if (FileTaskStatus.ERROR == fileTask.CFTInfo.Status)
                    {
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("item stop click exception " + ex.Message);
                }
            }
            // Every early return above skips this assignment.
            CGlobalDefine.strChmIndex = "取消传输";
        }

        private void itemScroll_Click(object sender, System.EventArgs e)
        {
            // Flips auto-scrolling; contextMenuStrip1_Opening relabels the menu item to match.
            if (AutoScrollInfo)
            {
                AutoScrollInfo = false;
            }
            else
            {
                AutoScrollInfo = true;
            }
        }

        private void doLoginAndLogoff()
        {
            lock (lockObj)
            {
                if (GlobalBuffer.GetInstance().HasRequireLogin)
                {
                    GlobalBuffer.GetInstance().HasRequireLogin = false;
                    ctlInterface.LogOffFromISCP(false);

                    tsmiLoginToIscp.Enabled = false;
                    tsbtLoginToIscp.Enabled = false;
                    tsmiLogoutFromIscp.Enabled = false;
                    tsbtLogoutFromIscp.Enabled = false;
                }
                else
                {
                    string strUsername = "";
                    string strPassword = "";
                    string strThumbprint = "";
                    frmLoginToISCP frmLogin = new frmLoginToISCP(MISAREN.DCOM.Business.ctlDCOM.GetInstance());
                    DialogResult xNoRes = frmLogin.ShowDialog();
                    if (xNoRes == DialogResult.Cancel)
                    {
                        return;
                    }
                    strUsername = frmLogin.UserName;
                    strPassword = frmLogin.PassWord;
                    strThumbprint = frmLogin.ThumbprintOfSelectedCert;
                    ctlInterface.LoginToISCP(strUsername, strPassword, strThumbprint);

                    tsmiLoginToIscp.Enabled = false;
                    tsbtLoginToIscp.Enabled = false;
                    tsmiLogoutFromIscp.Enabled = false;
                    tsbtLogoutFromIscp.Enabled = false;
                }
            }
        }

        private void Iscp_Closed(object sender, System.EventArgs e)
        {
            // Runs after the form has closed, so the message reaches the log after the shutdown
            // work in QuitSystem.
            logger.PublishMsg(LogLevel.INFO, "关闭D-COM通信网关程序.");
        }

        private void Iscp_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // An exception while painting is shown in a box instead of being thrown out of
            // OnPaint.
            try
            {
                base.OnPaint(e);
            }
            catch (Exception ex)
            {
                MessageBox.Show("on paint exception " + ex.Message);
            }
        }
        private void 登录服务器ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shared by the menu item and the toolbar button. A backup PC refuses to log in, and
            // nothing happens while a login is already required.
            CGlobalDefine.strChmIndex = "登录服务器操作";

            if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                MessageBox.Show("D-COM网关为备用机器，不可以登录到前端主站服务器", 
                    "登录提示",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }
            if (false == GlobalBuffer.GetInstance().HasRequireLogin)
            {
                // The EKey buffer is reset and the wish to be logged in is recorded before the
                // dialog opens. Both buttons are disabled so a second login cannot start.
                MISAREN.DCOM.WanM.WanMCommProxy.ResetEKeyBuffer();

                GlobalBuffer.GetInstance().HasRequireLogin = true;
                changeCommunicationButtonStatus(false, false);
                string strUsername = "";
                string strPassword = "";
                string strThumbprint = "";
                frmLoginToISCP frmLogin = new frmLoginToISCP(MISAREN.DCOM.Business.ctlDCOM.GetInstance());
                DialogResult xNoRes = frmLogin.ShowDialog();
                if (xNoRes == DialogResult.Cancel)
                {
                    // Cancelling withdraws the login wish and re-enables only the login buttons.
                    GlobalBuffer.GetInstance().HasRequireLogin = false;
                    changeCommunicationButtonStatus(true, false);
                    return;
                }
                strUsername = frmLogin.UserName;
                strPassword = frmLogin.PassWord;
                strThumbprint = frmLogin.ThumbprintOfSelectedCert;
                ctlInterface.LoginToISCP(strUsername, strPassword, strThumbprint);

                // The buttons stay disabled until the controller raises
                // ChangeCommunicationButtonStatusEvent with the login result.
                changeCommunicationButtonStatus(false, false);
            }
        }

        private void 退出登录ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Acts only while a login is required. The buttons are disabled before
            // LogOffFromISCP(false), and the controller re-enables them later.
            if(GlobalBuffer.GetInstance().HasRequireLogin)
            {
                MISAREN.DCOM.WanM.WanMCommProxy.ResetEKeyBuffer();

                GlobalBuffer.GetInstance().HasRequireLogin = false;
                changeCommunicationButtonStatus(false, false);
                ctlInterface.LogOffFromISCP(false);
            }
            CGlobalDefine.strChmIndex = "退出登录";
        }

        private void 退出程序ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CGlobalDefine.strChmIndex = "退出程序";
            // Close raises frmDCOM_FormClosing, which asks for confirmation unless the quit is
            // forced.
            Close();
        }

        private void 文件管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The file manager is modal and owned by this form.
                MISAREN.DCOM.frmFileManager fileManager = new frmFileManager();
                fileManager.ShowDialog(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show("file task managment click exception: " + ex.Message);
            }
        }

        private void 查看日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The log opened is today's file, named yyyy-MM-dd.log in the Log folder next to the
            // executable, where the Logger writes it.
            string strFileDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "Log",
                DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            try
            {
                // Opens today's log in Notepad. Where Notepad cannot be started, Win32Exception is
                // thrown and the log is shown in a plain window instead.
                Process.Start("notepad.exe", strFileDir);
            }
            catch (Win32Exception)
            {
                // 没有记事本(非Windows主机)时，在普通窗口中显示当天日志
                Form viewer = new Form();
                // The viewer's title is the log file's path.
                viewer.Text = strFileDir;
                viewer.Size = new Size(800, 600);
                TextBox txtLog = new TextBox();
                txtLog.Multiline = true;
                txtLog.ReadOnly = true;
                txtLog.ScrollBars = ScrollBars.Both;
                txtLog.WordWrap = false;
                txtLog.Dock = DockStyle.Fill;
                // 日志可能正被写入，按共享读写方式打开
                using (StreamReader reader = new StreamReader(new FileStream(strFileDir, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    txtLog.Text = reader.ReadToEnd();
                }
                viewer.Controls.Add(txtLog);
                // The viewer is owned by this form but not modal, so the gateway keeps running
                // while it is open.
                viewer.Show(this);
            }

            CGlobalDefine.strChmIndex = "查看日志操作";
        }

        private void 上传日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void 更换当前用户ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reuses the same account manager, so the title picks up the new local user on the
            // next refresh.
            frmLocalUserLogin form = new frmLocalUserLogin(accountManager, uiInterface);
            form.ShowDialog();
            CGlobalDefine.strChmIndex = "更换当前用户";
        }

        private void 查看编辑用户信息ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // User editing works on the same account manager as the login forms.
            frmManageLocalUser form = new frmManageLocalUser(accountManager);
            form.ShowDialog();
        }

        private void 参数配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This form is passed in so the config form can set ForceQuitSystem. That lets the
            // Close below skip the exit confirmation.
            frmManageConfig form = new frmManageConfig(accountManager, MISAREN.DCOM.Business.ctlDCOM.GetInstance().CtlInterface,this);
            form.ShowDialog();
            // the configuration was saved: the program exits (frmManageConfig.handleExistProg)
            if (ForceQuitSystem)
            {
                Close();
            }
            CGlobalDefine.strChmIndex = "参数配置";
        }

        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CGlobalDefine.strChmIndex = "关于";
            // Shows the about dialog for the controller singleton, modally.
            frmAbout about = new frmAbout(MISAREN.DCOM.Business.ctlDCOM.GetInstance());
            about.ShowDialog();
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lock (lockObj)
            {
                try
                {
                    // Relabels the scroll item to match AutoScrollInfo before the menu shows.
                    if (AutoScrollInfo)
                    {
                        itemScroll.Text = "取消自动滚动";
                    }
                    else
                    {
                        itemScroll.Text = "自动滚动";
                    }
                    int r1 = c1fgFileTask.Selection.r1;
                    // Directory, start and stop are enabled only on level-2 (file) rows. The
                    // returns skip the strChmIndex assignment at the end.
                    if (!c1fgFileTask.Rows[r1].IsNode)
                    {
                        itemDir.Enabled = false;
                        itemStart.Enabled = false;
                        itemStop.Enabled = false;
                        return;
                    }
                    else
                    {
                        //
                        // 只有是最低一级节点，才显示菜单“转到本地目录”
                        //
                        if (2 == c1fgFileTask.Rows[r1].Node.Level)
                        {
                            ClientFileTask fileTask = c1fgFileTask.Rows[r1].Node.Key as ClientFileTask;
                            {
                                itemDir.Enabled = true;
                                itemStart.Enabled = true;
                                itemStop.Enabled = true;
                            }
                            return;
                        }
                        else
                        {
                            itemDir.Enabled = false;
                            itemStart.Enabled = false;
                            itemStop.Enabled = false;
                            return;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("context menu popup exception " + ex.Message);
                }
            }

            CGlobalDefine.strChmIndex = "取消（设置）自动滚动";
        }

        void flex_OwnerDrawCell(object sender, C1.Win.C1FlexGrid.OwnerDrawCellEventArgs e)
        {
            // fill cell with progress bar
            if (e.Col == 4 && e.Row >= c1fgFileTask.Rows.Fixed)
            {
                if (c1fgFileTask.Rows[e.Row].IsNode && 2 == c1fgFileTask.Rows[e.Row].Node.Level )//只在最后一级节点上绘制进度条
                {
                    string s = c1fgFileTask.GetDataDisplay(e.Row, e.Col);
                    int i = s.IndexOf("%");
                    int pct = int.Parse(s.Substring(0, i).Trim());
                    Rectangle rc = e.Bounds;
                    rc.Width = c1fgFileTask.Cols[4].WidthDisplay * pct / 100;
                    // Background and border are drawn first, then a light gray bar inset 2 px, a
                    // green bar inset 1 px more, and finally the cell text on top.
                    e.DrawCell(C1.Win.C1FlexGrid.DrawCellFlags.Background | C1.Win.C1FlexGrid.DrawCellFlags.Border);
                    rc.Inflate(-2, -2);
                    e.Graphics.FillRectangle(Brushes.LightGray, rc);
                    rc.Inflate(-1, -1);
                    e.Graphics.FillRectangle(Brushes.LightGreen, rc);
                    e.DrawCell(C1.Win.C1FlexGrid.DrawCellFlags.Content);
                }
            }
        }

        private void c1fgFileTask_Click(object sender, EventArgs e)
        {
        }

        private void tsmiOnlineUpdate_Click(object sender, EventArgs e)
        {
            // Runs when the operator picks the update menu or clicks the red new-version item.
            CGlobalDefine.strChmIndex = "在线升级";
            try
            {
                // A result of 1 from ExecuteReadCfg ends the handler without showing anything.
                if (1 == _onlineUpdate.ExecuteReadCfg())
                {
                    return;
                }

                string current = _onlineUpdate.GetCurrentVersion();
                string last = _onlineUpdate.GetLastVersion();
                string explanation = _onlineUpdate.GetTargetVersionExplanation();
                frmVersionExplanation fd = new frmVersionExplanation();
                fd.CurrentVersion = current;
                fd.LastTargetVersion = last;
                fd.VersionExplanation = explanation;
                fd.ShowDialog();

                // When fd.IsNotUpdate is true the update goes ahead: logoff, disabled form, closed
                // listeners, then ExecuteUpdate(false). Otherwise the cancellation is reported and
                // logged, and the update component is uninitialised.
                if (fd.IsNotUpdate)
                {
                    GlobalBuffer.GetInstance().HasRequireLogin = false;
                    ctlInterface.LogOffFromISCP(true);
                    this.Enabled = false;
                    closeListeners();
                    ManageOnlineUpdating.GetIOnlineUpdate().ExecuteUpdate(false);
                }
                else
                {
                    string str = "用户取消升级版本" + last + "程序";
                    MessageBox.Show(str, "用户取消升级", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    logger.PublishMsg(LogLevel.INFO, true, str);
                    fd.Close();
                    _onlineUpdate.UnInit();
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "系统错误,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                MessageBox.Show("系统错误,原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)",
                    "错误",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
        }

        private void frmDCOM_Load(object sender, EventArgs e)
        {
            // KeyPreview lets frmDCOM_KeyDown see F1 before the focused control does. Online
            // update starts only once the form has loaded.
            this.KeyPreview = true; //快捷键处理

            //自动更新
            initOnlineUpdate();
        }

        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void 锁屏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The lock title names the role, and the local login user's name and password are
            // passed in with this form.
            if (GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                ManageLockingScreen.FormTitle = "D-COM通信网关主用机器已被锁定";
            }
            else
            {
                ManageLockingScreen.FormTitle = "D-COM通信网关备用机器已被锁定";
            }
            ManageLockingScreen.LockScreen(GlobalBuffer.GetInstance().LocalLoginUserInfo.UserName, GlobalBuffer.GetInstance().LocalLoginUserInfo.PassWord, this);
            CGlobalDefine.strChmIndex = "锁定";
        }

        /// <summary>
        /// 函数功能：D-COM网关程序退出
        /// 函数名称：QuitSystem
        /// 参数说明：无
        /// 返回值：无
        /// </summary>
        public void QuitSystem()
        {
            // Shutdown order: clear the certificate path, let the controller quit, stop the backup
            // sync thread, stop the audit-log search thread (which blocks until it ends), dispose
            // the designer components including both timers, then log.
            config.UserCertificatePath = String.Empty;

            MISAREN.DCOM.Business.ctlDCOM.GetInstance().OnQuitSys();

            MISAREN.DCOM.SyncDCOMMainPC.SyncDCOMMainPCDataThread.StopSyncData = true;
            MISAREN.DCOM.SyncDCOMMainPC.SyncDCOMMainPCDataThread.StopThread();

            StopSearchLogThread();

            if (components != null)
            {
                components.Dispose();
            }
            logger.PublishMsg(LogLevel.INFO, "用户退出D-COM通信网关系统");
        }

        public bool AutoReboot
        {
            // Read by frmDCOM_FormClosing; RebootDCOMSelf sets it together with ForceQuitSystem.
            get { return autoReboot; }
            set { autoReboot = value; }
        }

        public bool ForceQuitSystem
        {
            // Setting this skips the exit confirmation in frmDCOM_FormClosing.
            get { return forceQuitSyste; }
            set { forceQuitSyste = value; }
        }

        private void frmDCOM_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A forced quit skips the question. On OK, the login wish ends, StartedClose stops
            // further messages and QuitSystem runs; on Cancel the form stays open.
            if (forceQuitSyste || DialogResult.OK == MessageBox.Show("确定要退出程序吗？（提示：程序退出时需进行一些关闭工作，请耐心等候！）", "退出程序", MessageBoxButtons.OKCancel))
            {
                GlobalBuffer.GetInstance().HasRequireLogin = false;

                //防止在网关没有关闭完成的时候，操作员点击某些功能
                StartedClose = true;
                e.Cancel = false;
                QuitSystem();
            }
            else
            {
                e.Cancel = true;
            }
            // Checked after either answer. On the path through RebootDCOMSelf the quit is forced,
            // so shutdown has already run when the listeners are closed and the executable is
            // started again.
            if (AutoReboot)
            {
                closeListeners();
                Process.Start(Application.ExecutablePath);
            }
        }

        /// <summary>
        /// Closes the ports this gateway listens on (remoting, monitor, XML stream) before the program is started
        /// again: under Mono a process keeps them until it has exited, which takes about a second for each one, and
        /// the program started listens on them at once.
        /// </summary>
        private static void closeListeners()
        {
            // Every registered remoting channel is unregistered before the monitor and XML stream
            // servers are told to quit.
            foreach (System.Runtime.Remoting.Channels.IChannel channel in System.Runtime.Remoting.Channels.ChannelServices.RegisteredChannels)
            {
                System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(channel);
            }
            MonitorServer.GetInstance().Quit();
            MISAREN.DCOM.XMLStreamUI.XMLStreamServer.GetInstance().Quit();
        }

        private void monitorISTUserTimer_Tick(object sender, EventArgs e)
        {
            // Runs every second: the connection-coloured clock first, then the terminal count and
            // the scrolling market text.
            setTimerTip();
            setMarketInfoStatusBar();
        }
        private void 系统状态ToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void groupBox_Enter(object sender, EventArgs e)
        {

        }

        private void UploadUserConfig(object sender, EventArgs e)
        {
            // Only while connected. After a Yes, doSendUserConfigToISCP sends the package; a false
            // result is shown and logged.
            if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.CONNECT_OK)
            {
                string strMsg = "您确定现在要上传配置文件吗？\n（说明：打包上传终端配置，以及网关部分配置:前端服务器IP地址配置、XML流接口用户配置）";
                string strTitle = "上传配置确认！";
                MessageBoxButtons Buttons = MessageBoxButtons.YesNo;
                if (DialogResult.Yes ==
                    MessageBox.Show(this, strMsg, strTitle, Buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    bool doRst = FileTaskManager.GetInstance().doSendUserConfigToISCP();
                    if (false == doRst)
                    {
                        MessageBox.Show("上传终端配置文件失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        logger.PublishMsg(LogLevel.ERROR, true, "用户上传终端配置文件USERCONFIG.ZIP失败");
                    }
                }
            }
            else
            {
                //防止操作员在未登录前置主站前点击“上传配置”按钮
                MessageBox.Show("尚未登录ISCP主站，未能上传终端配置文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// 函数功能：处理键盘按下事件
        /// 函数名称：frmDCOM_KeyDown
        /// 参数说明：系统默认
        /// 返回值：无
        /// </summary>
        private void frmDCOM_KeyDown(object sender, KeyEventArgs e)
        {
            // With KeyPreview on, F1 opens the help wherever focus is. tsmiLoadCHM also has F1 as
            // its shortcut key.
            if (e.KeyData == Keys.F1)
            {// 弹出帮助文件
                CGlobalDefine.ChmHelpSet(this);
                return;
            }
        }

        private void tsmiLoadCHM_Click(object sender, EventArgs e)
        {
            // Opens the help for this form, as F1 does.
            CGlobalDefine.ChmHelpSet(this);
        }

        private void DnloadUserConfig_Click(object sender, EventArgs e)
        {
            // Only while connected, under lockObj, and only after a Yes.
            if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.CONNECT_OK)
            {
                lock (lockObj)
                {
                    try
                    {
                        string strMsg = "下载配置文件后D-COM网关将自动重启，您确定现在要下载配置文件吗？\n（说明：配置文件中包括终端全部配置信息和网关部分配置:前端服务器IP地址配置、XML流接口用户配置）";
                        string strTitle = "下传配置确认！";
                        MessageBoxButtons Buttons = MessageBoxButtons.YesNo;
                        if (DialogResult.Yes ==
                            MessageBox.Show(this, strMsg, strTitle, Buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                        {
                            // The old config file and its success and fail marker files are
                            // deleted, so only the coming download can leave them there. The path
                            // is joined with a backslash.
                            string configfilefulldir = MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UserConfigFileSourceDir + "\\"
                                + MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UserConfigFileName;
                            if (File.Exists(configfilefulldir))
                            {
                                File.Delete(configfilefulldir);
                            }
                            if (File.Exists(configfilefulldir + MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdatedSuccessSurfix))
                            {
                                File.Delete(configfilefulldir + MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdatedSuccessSurfix);
                            }
                            if (File.Exists(configfilefulldir + MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdatedFailSurfix))
                            {
                                File.Delete(configfilefulldir + MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdatedFailSurfix);
                            }

                            // Lets the reboot event that follows the download restart the gateway
                            // through RebootDCOMSelf.
                            DownloadoadConfigFile = true;

                            ctlInterface.DownloadConfigFile();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("item start click exception " + ex.Message);
                    }
                }
            }
            else
            {
                //防止操作员在未登录前置主站前点击“下载配置”按钮
                MessageBox.Show("尚未登录ISCP主站，未能下载终端配置文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        private void 审计日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //审计日志检索界面
            frmReviewLog frmReview = new frmReviewLog();
            // The audit-log form gets this form, whose SearchLogThread and SearchLogThreadStop are
            // what StopSearchLogThread manages at shutdown.
            frmReview.MainForm = this;
            frmReview.ShowDialog();
        }

        private System.Windows.Forms.Form uiInterface_GetMainWindowEvent()
        {
            return this;
        }

        private void uiInterface_ChangeCommunicationButtonStatusEvent(bool _loginButton, bool _logoutButton)
        {
            // Raised from controller threads; the button change is queued on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MISAREN.DCOM.FileTranTask.UIInterface.ChangeCommunicationButtonStatusDgt(
                    changeCommunicationButtonStatus), new object[] { _loginButton, _logoutButton });
            }
            else
            {
                changeCommunicationButtonStatus(_loginButton, _logoutButton);
            }
        }

        private void changeCommunicationButtonStatus(bool _loginButton, bool _logoutButton)
        {
            //login
            this.tsmiLoginToIscp.Enabled = _loginButton;
            this.tsbtLoginToIscp.Enabled = _loginButton;
            this.tsmiLogoutFromIscp.Enabled = _logoutButton;
            this.tsbtLogoutFromIscp.Enabled = _logoutButton;

            this.tsbUploadUserConfig.Enabled = _logoutButton;
            this.tsbDnloadUserConfig.Enabled = _logoutButton;
        }

        private void uiInterface_ChangeCommunicationStateIconEvent(bool _state)
        {
            //connect/disconnect
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MISAREN.DCOM.FileTranTask.UIInterface.ChangeCommunicationStateIconDgt(
                    changeConnectIcon), new object[] { _state });
            }
            else
            {
                changeConnectIcon(_state);
            }
        }



        #region uiInterface的注册源 & 处理函数入口

        /// <summary>
        /// 函数功能：设置网关管理员工具界面接口
        /// 函数名称：setUIInterface
        /// 参数说明：无
        /// 返回值：无
        /// </summary>
        private void setUIInterface()
        {
            // Runs first in the constructor, before InitializeComponent. It creates the
            // UIInterface and subscribes this form's handlers before the controller can raise any
            // event.
            frmSplashScreen.SetStatus("程序初始化 ... ...");

            uiInterface = new MISAREN.DCOM.FileTranTask.UIInterface();
            uiInterface.NewMessageEvent +=
                new UIInterface.NewMessageHandler(handleNewMessage);
            uiInterface.FileOkEvent +=
                new UIInterface.FileOkHandler(handleFileOk);
            uiInterface.OnFileDataEvent +=
                new UIInterface.OnFileDataHandler(handleOnFileData);
            uiInterface.OnSystemUpdateEvent +=
                new UIInterface.OnSystemUpdateHandler(handleOnSystemUpdate);
            uiInterface.OnServiceTimeUpdateEvent +=
                new UIInterface.OnServiceTimeUpdateHandler(handleOnServiceTimeUpdate);
            uiInterface.OnLinkOKEvent +=
                new UIInterface.OnLinkOKHandler(handleOnLinkOK);
            uiInterface.OnFileTaskChangedEvent +=
                new UIInterface.OnFileTaskChangedHandler(handleOnFileTaskChanged);
            uiInterface.OnAddedOneFileTaskEvent +=
                new UIInterface.OnAddedOneFileTaskHandler(uiDelegate_OnAddedOneFileTaskEvent);
            uiInterface.OnRomovedOneFileTaskEvent +=
                new UIInterface.OnRomovedOneFileTaskHandler(uiDelegate_OnRomovedOneFileTaskEvent);
            uiInterface.OnInitErrorEvent +=
                new UIInterface.OnInitErrorHandler(handleOnInitError);
            uiInterface.ChangeCommunicationStateIconEvent +=
                new UIInterface.ChangeCommunicationStateIconDgt(uiInterface_ChangeCommunicationStateIconEvent);
            uiInterface.ChangeCommunicationButtonStatusEvent +=
                new UIInterface.ChangeCommunicationButtonStatusDgt(uiInterface_ChangeCommunicationButtonStatusEvent);
            uiInterface.OnRebootDCOMSelfEvent +=
                new UIInterface.OnRebootDCOMSelfHandler(uiInterface_OnRebootDCOMSelfEvent);

            C1.Win.C1FlexGrid.C1FlexGrid grid = new C1.Win.C1FlexGrid.C1FlexGrid();

            frmSplashScreen.SetStatus("Windows窗体初始化 ... ...");
        }

        /// <summary>
        /// 函数功能：使程序重启
        /// 函数名称：RebootDCOMSelf
        /// 变量说明：无
        /// 返回值：无
        /// </summary>
        private void RebootDCOMSelf()
        {
            // Acts only after a config download the operator confirmed. It forces the quit and
            // asks for a restart, and Close runs the usual shutdown in frmDCOM_FormClosing.
            if (!DownloadoadConfigFile)
            {
                return;
            }

            logger.PublishMsg(LogLevel.INFO, true, "USERCONFIG.ZIP配置文件下载完成，准备重启D-COM网关，以便更新网关上的配置文件...");
            AutoReboot = true;
            ForceQuitSystem = true;
            this.Close();
        }

        private void uiInterface_OnRebootDCOMSelfEvent()
        {
            // The reboot is queued on the UI thread, because Close must run there.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MISAREN.DCOM.FileTranTask.UIInterface.OnRebootDCOMSelfHandler(
                    RebootDCOMSelf));
            }
            else
            {
                RebootDCOMSelf();
            }
        }

        protected void handleNewMessageFunc(LogLevel level, string message)
        {
            // Runs on the UI thread under LogObject.
            lock (LogObject)
            {
                try
                {
                    // Keeps at most LISTVIEWMSG_DISPLAYCOUNT rows: at 300, the oldest row is
                    // removed before the new one is added.
                    if (listViewMessage.Items.Count >= LISTVIEWMSG_DISPLAYCOUNT)
                    {
                        listViewMessage.Items.RemoveAt(0);
                    }
                    ListViewItem item = new ListViewItem(new string[] { DateTime.Now.ToString(), message });
                    listViewMessage.Items.Add(item);
                    // A width of -2 makes each column fit both its header and its content.
                    listViewMessage.Columns[0].Width = -2;
                    listViewMessage.Columns[1].Width = -2;
                    // ERROR rows are red, WARN blue, DEBUG green and INFO black; other levels keep
                    // the default colour.
                    if (LogLevel.ERROR == level)
                    {
                        item.ForeColor = System.Drawing.Color.Red;
                    }
                    else if (LogLevel.WARN == level)
                    {
                        item.ForeColor = System.Drawing.Color.Blue;
                    }
                    else if (LogLevel.DEBUG == level)
                    {
                        item.ForeColor = System.Drawing.Color.Green;
                    }
                    else if (LogLevel.INFO == level)
                    {
                        item.ForeColor = System.Drawing.Color.Black;
                    }
                    //消息框自动滚动
                    listViewMessage.Items[listViewMessage.Items.Count - 1].EnsureVisible();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("handle new message exception: " + ex.Message);
                }
            }
        }

        protected void handleFileOkFunc(int FileId)
        {
            lock (lockObj)
            {
            }
        }

        protected void handleOnFileDataFunc(int FileId)
        {
            lock (lockObj)
            {
            }
        }

        protected void handleOnSystemUpdateFunc(string main, string update)
        {
            // An empty update name does nothing. Otherwise Update.exe is started from the
            // executable's folder with the update name as its argument, and the form closes.
            if (!update.Equals(string.Empty))
            {
                MessageBox.Show(this, "需要更新程序，主程序为：" + main + "，更新程序为：" + update
                + "\n注意：程序会自动重启！");
                Process openExeProc = new Process();
                openExeProc.StartInfo.FileName = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Update.exe";
                openExeProc.StartInfo.Arguments = update;
                openExeProc.Start();
                this.Close();
            }
        }

        protected void handleOnLinkOKFunc()
        {
            //connected
            if (COMMSTATUS.CONNECT_OK == GlobalBuffer.GetInstance().CommStatus)
            {
                lblSystemTime.ForeColor = Color.Green;
            }
            else
            {
                lblSystemTime.ForeColor = Color.Red;
                Microsoft.VisualBasic.Interaction.Beep();
            }
        }

        /// <summary>
        /// 开闭市时间更新后，状态栏从头滚动显示新的开闭市时间。在界面线程上替换 strServiceTime，
        /// 与同在界面线程上以它加锁的 setMarketInfoStatusBar 不会交错。
        /// </summary>
        protected void handleOnServiceTimeUpdateFunc()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new handleOnServiceTimeUpdateDelegate(handleOnServiceTimeUpdateFunc));
                return;
            }
            // An empty configured text keeps the current one, which also keeps the modulo in
            // setMarketInfoStatusBar off zero. A new text starts scrolling from its first
            // character.
            if (!string.IsNullOrEmpty(MarketServiceTimeCfg.MarketServiceTimeCfgStr))
            {
                strServiceTime = MarketServiceTimeCfg.MarketServiceTimeCfgStr;
                ServiceTimeBegin = 0;
            }
        }

        protected void handleOnFileTaskChangedFunc()
        {
            lock (lockObj)
            {
            }
        }

        protected void handleOnInitErrorFunc(string errorReason)
        {
            // Only records the failure; InitialDCOMForm checks InitOK after initCtlDCOM returns.
            InitOK = false;
            this.errorReason = errorReason;
        }

        protected void handleNewMessage(LogLevel level, string message)
        {
            try
            {
                // Once closing has started, messages are dropped rather than queued to a form
                // being shut down.
                if (!StartedClose)//防止在网关没有关闭完成的时候，操作员点击某些功能
                {
                    // Messages from other threads are queued on the list's thread; those from the
                    // UI thread are added at once.
                    if (listViewMessage.InvokeRequired)
                    {
                        listViewMessage.BeginInvoke(new handleNewMessageDelegate(handleNewMessageFunc),
                            new object[] { level, message });
                    }
                    else
                    {
                        handleNewMessageFunc(level, message);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("显示日志失败,原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:\r\n" + ex.StackTrace);
            }
        }

        protected void handleFileOk(int FileId)
        {
            // Raised from controller threads; queued on the grid's thread when needed.
            if (this.c1fgFileTask.InvokeRequired)
            {
                this.c1fgFileTask.BeginInvoke(new handleFileOkDelegate(handleFileOkFunc),
                    new object[] { FileId });
            }
            else
            {
                handleFileOkFunc(FileId);
            }
        }

        protected void handleOnFileData(int FileId)
        {
        }

        protected void handleOnSystemUpdate(string main, string update)
        {
            // Runs on the calling thread with no BeginInvoke hop.
            handleOnSystemUpdateFunc(main, update);
        }

        protected void handleOnServiceTimeUpdate()
        {
            handleOnServiceTimeUpdateFunc();
        }

        protected void handleOnLinkOK()
        {
            // Queues handleOnLinkOKFunc on the UI thread when raised from another thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new handleOnLinkOKDgt(handleOnLinkOKFunc));
            }
            else
            {
                handleOnLinkOKFunc();
            }
        }

        protected void handleOnFileTaskChanged()
        {
            handleOnFileTaskChangedFunc();
        }

        protected void handleOnInitError(string errorReason)
        {
            // Records the reason and clears InitOK through handleOnInitErrorFunc.
            handleOnInitErrorFunc(errorReason);
        }
        #endregion

    }
}

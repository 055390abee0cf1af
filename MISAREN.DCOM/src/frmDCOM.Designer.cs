namespace MISAREN.DCOM
{
    partial class frmDCOM
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDCOM));
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.itemDir = new System.Windows.Forms.ToolStripMenuItem();
            this.itemStart = new System.Windows.Forms.ToolStripMenuItem();
            this.itemStop = new System.Windows.Forms.ToolStripMenuItem();
            this.itemScroll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.登录ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLoginToIscp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLogoutFromIscp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.退出程序ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.文件上传ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.历史文件下载ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.文件管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查看日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.审计日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.用户管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.更换当前用户ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查看编辑用户信息ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.系统ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.参数配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOnlineUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLoadCHM = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLockScreen = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHasNewVersion = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbtLoginToIscp = new System.Windows.Forms.ToolStripButton();
            this.tsbtLogoutFromIscp = new System.Windows.Forms.ToolStripButton();
            this.tsbUploadUserConfig = new System.Windows.Forms.ToolStripButton();
            this.tsbDnloadUserConfig = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton6 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton8 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton9 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton10 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton11 = new System.Windows.Forms.ToolStripButton();
            this.lblSystemTime = new System.Windows.Forms.ToolStripLabel();
            this.tslDisconnect = new System.Windows.Forms.ToolStripLabel();
            this.tslConnect = new System.Windows.Forms.ToolStripLabel();
            this.tslBackupMachine = new System.Windows.Forms.ToolStripLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.monitorISTUserTimer = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.c1fgInstGroup = new NoMouseWheelGrid();
            this.groupBoxFile = new System.Windows.Forms.GroupBox();
            this.c1fgFileTask = new NoMouseWheelGrid();
            this.groupBoxMessage = new System.Windows.Forms.GroupBox();
            this.listViewMessage = new System.Windows.Forms.ListView();
            this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderInfo = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).BeginInit();
            this.groupBoxFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgFileTask)).BeginInit();
            this.groupBoxMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Interval = 1000;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itemDir,
            this.itemStart,
            this.itemStop,
            this.itemScroll});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(149, 92);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // itemDir
            // 
            this.itemDir.Name = "itemDir";
            this.itemDir.Size = new System.Drawing.Size(148, 22);
            this.itemDir.Text = "转到本地目录";
            this.itemDir.Click += new System.EventHandler(this.itemDir_Click);
            // 
            // itemStart
            // 
            this.itemStart.Name = "itemStart";
            this.itemStart.Size = new System.Drawing.Size(148, 22);
            this.itemStart.Text = "开始传输";
            this.itemStart.Click += new System.EventHandler(this.itemStart_Click);
            // 
            // itemStop
            // 
            this.itemStop.Name = "itemStop";
            this.itemStop.Size = new System.Drawing.Size(148, 22);
            this.itemStop.Text = "取消传输";
            this.itemStop.Click += new System.EventHandler(this.itemStop_Click);
            // 
            // itemScroll
            // 
            this.itemScroll.Name = "itemScroll";
            this.itemScroll.Size = new System.Drawing.Size(148, 22);
            this.itemScroll.Text = "取消自动滚动";
            this.itemScroll.Click += new System.EventHandler(this.itemScroll_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.登录ToolStripMenuItem,
            this.文件ToolStripMenuItem,
            this.日志ToolStripMenuItem,
            this.用户管理ToolStripMenuItem,
            this.系统ToolStripMenuItem,
            this.帮助ToolStripMenuItem,
            this.tsmiLockScreen,
            this.tsmiHasNewVersion});
            this.menuStrip1.Location = new System.Drawing.Point(1, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(854, 25);
            this.menuStrip1.TabIndex = 10;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // 登录ToolStripMenuItem
            // 
            this.登录ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiLoginToIscp,
            this.tsmiLogoutFromIscp,
            this.toolStripSeparator1,
            this.退出程序ToolStripMenuItem});
            this.登录ToolStripMenuItem.Name = "登录ToolStripMenuItem";
            this.登录ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.登录ToolStripMenuItem.Text = "登录";
            // 
            // tsmiLoginToIscp
            // 
            this.tsmiLoginToIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsmiLoginToIscp.Image")));
            this.tsmiLoginToIscp.Name = "tsmiLoginToIscp";
            this.tsmiLoginToIscp.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.D)));
            this.tsmiLoginToIscp.Size = new System.Drawing.Size(216, 22);
            this.tsmiLoginToIscp.Text = "登录服务器";
            this.tsmiLoginToIscp.Click += new System.EventHandler(this.登录服务器ToolStripMenuItem_Click);
            // 
            // tsmiLogoutFromIscp
            // 
            this.tsmiLogoutFromIscp.Enabled = false;
            this.tsmiLogoutFromIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsmiLogoutFromIscp.Image")));
            this.tsmiLogoutFromIscp.Name = "tsmiLogoutFromIscp";
            this.tsmiLogoutFromIscp.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.T)));
            this.tsmiLogoutFromIscp.Size = new System.Drawing.Size(216, 22);
            this.tsmiLogoutFromIscp.Text = "退出登录";
            this.tsmiLogoutFromIscp.Click += new System.EventHandler(this.退出登录ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(213, 6);
            // 
            // 退出程序ToolStripMenuItem
            // 
            this.退出程序ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("退出程序ToolStripMenuItem.Image")));
            this.退出程序ToolStripMenuItem.Name = "退出程序ToolStripMenuItem";
            this.退出程序ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.X)));
            this.退出程序ToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.退出程序ToolStripMenuItem.Text = "退出程序";
            this.退出程序ToolStripMenuItem.Click += new System.EventHandler(this.退出程序ToolStripMenuItem_Click);
            // 
            // 文件ToolStripMenuItem
            // 
            this.文件ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.文件上传ToolStripMenuItem,
            this.历史文件下载ToolStripMenuItem,
            this.文件管理ToolStripMenuItem});
            this.文件ToolStripMenuItem.Name = "文件ToolStripMenuItem";
            this.文件ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.文件ToolStripMenuItem.Text = "文件";
            this.文件ToolStripMenuItem.Visible = false;
            // 
            // 文件上传ToolStripMenuItem
            // 
            this.文件上传ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("文件上传ToolStripMenuItem.Image")));
            this.文件上传ToolStripMenuItem.Name = "文件上传ToolStripMenuItem";
            this.文件上传ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.W)));
            this.文件上传ToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.文件上传ToolStripMenuItem.Text = "文件上传";
            // 
            // 历史文件下载ToolStripMenuItem
            // 
            this.历史文件下载ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("历史文件下载ToolStripMenuItem.Image")));
            this.历史文件下载ToolStripMenuItem.Name = "历史文件下载ToolStripMenuItem";
            this.历史文件下载ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.L)));
            this.历史文件下载ToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.历史文件下载ToolStripMenuItem.Text = "历史文件下载";
            // 
            // 文件管理ToolStripMenuItem
            // 
            this.文件管理ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("文件管理ToolStripMenuItem.Image")));
            this.文件管理ToolStripMenuItem.Name = "文件管理ToolStripMenuItem";
            this.文件管理ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.M)));
            this.文件管理ToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.文件管理ToolStripMenuItem.Text = "文件管理";
            this.文件管理ToolStripMenuItem.Click += new System.EventHandler(this.文件管理ToolStripMenuItem_Click);
            // 
            // 日志ToolStripMenuItem
            // 
            this.日志ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.查看日志ToolStripMenuItem,
            this.审计日志ToolStripMenuItem});
            this.日志ToolStripMenuItem.Name = "日志ToolStripMenuItem";
            this.日志ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.日志ToolStripMenuItem.Text = "日志";
            // 
            // 查看日志ToolStripMenuItem
            // 
            this.查看日志ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("查看日志ToolStripMenuItem.Image")));
            this.查看日志ToolStripMenuItem.Name = "查看日志ToolStripMenuItem";
            this.查看日志ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.K)));
            this.查看日志ToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.查看日志ToolStripMenuItem.Text = "查看日志";
            this.查看日志ToolStripMenuItem.Click += new System.EventHandler(this.查看日志ToolStripMenuItem_Click);
            // 
            // 审计日志ToolStripMenuItem
            // 
            this.审计日志ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("审计日志ToolStripMenuItem.Image")));
            this.审计日志ToolStripMenuItem.Name = "审计日志ToolStripMenuItem";
            this.审计日志ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.S)));
            this.审计日志ToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.审计日志ToolStripMenuItem.Text = "审计日志";
            this.审计日志ToolStripMenuItem.Click += new System.EventHandler(this.审计日志ToolStripMenuItem_Click);
            // 
            // 用户管理ToolStripMenuItem
            // 
            this.用户管理ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.更换当前用户ToolStripMenuItem,
            this.查看编辑用户信息ToolStripMenuItem});
            this.用户管理ToolStripMenuItem.Name = "用户管理ToolStripMenuItem";
            this.用户管理ToolStripMenuItem.Size = new System.Drawing.Size(68, 21);
            this.用户管理ToolStripMenuItem.Text = "用户管理";
            // 
            // 更换当前用户ToolStripMenuItem
            // 
            this.更换当前用户ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("更换当前用户ToolStripMenuItem.Image")));
            this.更换当前用户ToolStripMenuItem.Name = "更换当前用户ToolStripMenuItem";
            this.更换当前用户ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.G)));
            this.更换当前用户ToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.更换当前用户ToolStripMenuItem.Text = "重新登录";
            this.更换当前用户ToolStripMenuItem.Click += new System.EventHandler(this.更换当前用户ToolStripMenuItem_Click);
            // 
            // 查看编辑用户信息ToolStripMenuItem
            // 
            this.查看编辑用户信息ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("查看编辑用户信息ToolStripMenuItem.Image")));
            this.查看编辑用户信息ToolStripMenuItem.Name = "查看编辑用户信息ToolStripMenuItem";
            this.查看编辑用户信息ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.B)));
            this.查看编辑用户信息ToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.查看编辑用户信息ToolStripMenuItem.Text = "查看/编辑用户信息";
            this.查看编辑用户信息ToolStripMenuItem.Visible = false;
            this.查看编辑用户信息ToolStripMenuItem.Click += new System.EventHandler(this.查看编辑用户信息ToolStripMenuItem_Click);
            // 
            // 系统ToolStripMenuItem
            // 
            this.系统ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.参数配置ToolStripMenuItem});
            this.系统ToolStripMenuItem.Name = "系统ToolStripMenuItem";
            this.系统ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.系统ToolStripMenuItem.Text = "系统";
            // 
            // 参数配置ToolStripMenuItem
            // 
            this.参数配置ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("参数配置ToolStripMenuItem.Image")));
            this.参数配置ToolStripMenuItem.Name = "参数配置ToolStripMenuItem";
            this.参数配置ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.P)));
            this.参数配置ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.参数配置ToolStripMenuItem.Text = "参数配置";
            this.参数配置ToolStripMenuItem.Click += new System.EventHandler(this.参数配置ToolStripMenuItem_Click);
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOnlineUpdate,
            this.关于ToolStripMenuItem,
            this.tsmiLoadCHM});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.A)));
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.帮助ToolStripMenuItem.Text = "帮助";
            // 
            // tsmiOnlineUpdate
            // 
            this.tsmiOnlineUpdate.Enabled = false;
            this.tsmiOnlineUpdate.Image = ((System.Drawing.Image)(resources.GetObject("tsmiOnlineUpdate.Image")));
            this.tsmiOnlineUpdate.Name = "tsmiOnlineUpdate";
            this.tsmiOnlineUpdate.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.U)));
            this.tsmiOnlineUpdate.Size = new System.Drawing.Size(204, 22);
            this.tsmiOnlineUpdate.Text = "版本更新";
            this.tsmiOnlineUpdate.Click += new System.EventHandler(this.tsmiOnlineUpdate_Click);
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("关于ToolStripMenuItem.Image")));
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.A)));
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // tsmiLoadCHM
            // 
            this.tsmiLoadCHM.Image = ((System.Drawing.Image)(resources.GetObject("tsmiLoadCHM.Image")));
            this.tsmiLoadCHM.Name = "tsmiLoadCHM";
            this.tsmiLoadCHM.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.tsmiLoadCHM.Size = new System.Drawing.Size(204, 22);
            this.tsmiLoadCHM.Text = "帮助文档";
            this.tsmiLoadCHM.Click += new System.EventHandler(this.tsmiLoadCHM_Click);
            // 
            // tsmiLockScreen
            // 
            this.tsmiLockScreen.Name = "tsmiLockScreen";
            this.tsmiLockScreen.Size = new System.Drawing.Size(44, 21);
            this.tsmiLockScreen.Text = "锁定";
            this.tsmiLockScreen.Click += new System.EventHandler(this.锁屏ToolStripMenuItem_Click);
            // 
            // tsmiHasNewVersion
            // 
            this.tsmiHasNewVersion.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tsmiHasNewVersion.ForeColor = System.Drawing.Color.Red;
            this.tsmiHasNewVersion.Image = ((System.Drawing.Image)(resources.GetObject("tsmiHasNewVersion.Image")));
            this.tsmiHasNewVersion.Name = "tsmiHasNewVersion";
            this.tsmiHasNewVersion.Size = new System.Drawing.Size(84, 21);
            this.tsmiHasNewVersion.Text = "有新版本";
            this.tsmiHasNewVersion.Visible = false;
            this.tsmiHasNewVersion.Click += new System.EventHandler(this.tsmiOnlineUpdate_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtLoginToIscp,
            this.tsbtLogoutFromIscp,
            this.tsbUploadUserConfig,
            this.tsbDnloadUserConfig,
            this.toolStripButton5,
            this.toolStripButton6,
            this.toolStripButton8,
            this.toolStripButton9,
            this.toolStripButton10,
            this.toolStripButton11,
            this.lblSystemTime,
            this.tslDisconnect,
            this.tslConnect,
            this.tslBackupMachine});
            this.toolStrip1.Location = new System.Drawing.Point(1, 25);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(854, 56);
            this.toolStrip1.TabIndex = 11;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
            // 
            // tsbtLoginToIscp
            // 
            this.tsbtLoginToIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsbtLoginToIscp.Image")));
            this.tsbtLoginToIscp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtLoginToIscp.Name = "tsbtLoginToIscp";
            this.tsbtLoginToIscp.Size = new System.Drawing.Size(36, 53);
            this.tsbtLoginToIscp.Text = "登录";
            this.tsbtLoginToIscp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtLoginToIscp.Click += new System.EventHandler(this.登录服务器ToolStripMenuItem_Click);
            // 
            // tsbtLogoutFromIscp
            // 
            this.tsbtLogoutFromIscp.Enabled = false;
            this.tsbtLogoutFromIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsbtLogoutFromIscp.Image")));
            this.tsbtLogoutFromIscp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtLogoutFromIscp.Name = "tsbtLogoutFromIscp";
            this.tsbtLogoutFromIscp.Size = new System.Drawing.Size(36, 53);
            this.tsbtLogoutFromIscp.Text = "退出";
            this.tsbtLogoutFromIscp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtLogoutFromIscp.Click += new System.EventHandler(this.退出登录ToolStripMenuItem_Click);
            // 
            // tsbUploadUserConfig
            // 
            this.tsbUploadUserConfig.Enabled = false;
            this.tsbUploadUserConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsbUploadUserConfig.Image")));
            this.tsbUploadUserConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbUploadUserConfig.Name = "tsbUploadUserConfig";
            this.tsbUploadUserConfig.Size = new System.Drawing.Size(60, 53);
            this.tsbUploadUserConfig.Text = "上传配置";
            this.tsbUploadUserConfig.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbUploadUserConfig.Click += new System.EventHandler(this.UploadUserConfig);
            // 
            // tsbDnloadUserConfig
            // 
            this.tsbDnloadUserConfig.Enabled = false;
            this.tsbDnloadUserConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsbDnloadUserConfig.Image")));
            this.tsbDnloadUserConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDnloadUserConfig.Name = "tsbDnloadUserConfig";
            this.tsbDnloadUserConfig.Size = new System.Drawing.Size(60, 53);
            this.tsbDnloadUserConfig.Text = "下载配置";
            this.tsbDnloadUserConfig.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbDnloadUserConfig.Click += new System.EventHandler(this.DnloadUserConfig_Click);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton5.Image")));
            this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton5.Text = "文件管理";
            this.toolStripButton5.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton5.Visible = false;
            this.toolStripButton5.Click += new System.EventHandler(this.文件管理ToolStripMenuItem_Click);
            // 
            // toolStripButton6
            // 
            this.toolStripButton6.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton6.Image")));
            this.toolStripButton6.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton6.Text = "查看日志";
            this.toolStripButton6.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton6.Click += new System.EventHandler(this.查看日志ToolStripMenuItem_Click);
            // 
            // toolStripButton8
            // 
            this.toolStripButton8.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton8.Image")));
            this.toolStripButton8.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton8.Text = "重新登录";
            this.toolStripButton8.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton8.Click += new System.EventHandler(this.更换当前用户ToolStripMenuItem_Click);
            // 
            // toolStripButton9
            // 
            this.toolStripButton9.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton9.Image")));
            this.toolStripButton9.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton9.Name = "toolStripButton9";
            this.toolStripButton9.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton9.Text = "编辑用户";
            this.toolStripButton9.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton9.Visible = false;
            this.toolStripButton9.Click += new System.EventHandler(this.查看编辑用户信息ToolStripMenuItem_Click);
            // 
            // toolStripButton10
            // 
            this.toolStripButton10.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton10.Image")));
            this.toolStripButton10.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton10.Name = "toolStripButton10";
            this.toolStripButton10.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton10.Text = "参数配置";
            this.toolStripButton10.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton10.Click += new System.EventHandler(this.参数配置ToolStripMenuItem_Click);
            // 
            // toolStripButton11
            // 
            this.toolStripButton11.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton11.Image")));
            this.toolStripButton11.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton11.Name = "toolStripButton11";
            this.toolStripButton11.Size = new System.Drawing.Size(36, 53);
            this.toolStripButton11.Text = "关于";
            this.toolStripButton11.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton11.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // lblSystemTime
            // 
            this.lblSystemTime.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.lblSystemTime.Font = new System.Drawing.Font("Tahoma", 20F);
            this.lblSystemTime.ForeColor = System.Drawing.Color.Red;
            this.lblSystemTime.Name = "lblSystemTime";
            this.lblSystemTime.Size = new System.Drawing.Size(125, 53);
            this.lblSystemTime.Text = "00:00:00";
            // 
            // tslDisconnect
            //
            this.tslDisconnect.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslDisconnect.AutoSize = false;
            this.tslDisconnect.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tslDisconnect.BackgroundImage")));
            this.tslDisconnect.Font = new System.Drawing.Font("Tahoma", 20F);
            this.tslDisconnect.ForeColor = System.Drawing.Color.Red;
            this.tslDisconnect.Name = "tslDisconnect";
            this.tslDisconnect.Size = new System.Drawing.Size(48, 48);
            this.tslDisconnect.Text = "  ";
            this.tslDisconnect.Visible = false;
            // 
            // tslConnect
            // 
            this.tslConnect.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslConnect.AutoSize = false;
            this.tslConnect.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tslConnect.BackgroundImage")));
            this.tslConnect.Font = new System.Drawing.Font("Tahoma", 20F);
            this.tslConnect.ForeColor = System.Drawing.Color.Red;
            this.tslConnect.Name = "tslConnect";
            this.tslConnect.Size = new System.Drawing.Size(48, 48);
            this.tslConnect.Text = "  ";
            // 
            // tslBackupMachine
            // 
            this.tslBackupMachine.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslBackupMachine.AutoSize = false;
            this.tslBackupMachine.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tslBackupMachine.BackgroundImage")));
            this.tslBackupMachine.Font = new System.Drawing.Font("Tahoma", 20F);
            this.tslBackupMachine.ForeColor = System.Drawing.Color.Red;
            this.tslBackupMachine.Name = "tslBackupMachine";
            this.tslBackupMachine.Size = new System.Drawing.Size(48, 48);
            this.tslBackupMachine.Text = "  ";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel2,
            this.toolStripStatusLabel3});
            this.statusStrip1.Location = new System.Drawing.Point(1, 533);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(854, 22);
            this.statusStrip1.TabIndex = 12;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(711, 17);
            this.toolStripStatusLabel2.Spring = true;
            this.toolStripStatusLabel2.Text = "共有0个终端接入D-COM通信网关";
            this.toolStripStatusLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(128, 17);
            this.toolStripStatusLabel3.Text = "目前没有文件传输任务";
            // 
            // monitorISTUserTimer
            // 
            this.monitorISTUserTimer.Interval = 1000;
            this.monitorISTUserTimer.Tick += new System.EventHandler(this.monitorISTUserTimer_Tick);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(1, 81);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBoxMessage);
            this.splitContainer1.Size = new System.Drawing.Size(854, 452);
            this.splitContainer1.SplitterDistance = 343;
            this.splitContainer1.TabIndex = 13;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.groupBox);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.groupBoxFile);
            this.splitContainer2.Size = new System.Drawing.Size(854, 343);
            this.splitContainer2.SplitterDistance = 145;
            this.splitContainer2.TabIndex = 0;
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.c1fgInstGroup);
            this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox.Location = new System.Drawing.Point(0, 0);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(854, 145);
            this.groupBox.TabIndex = 1;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "统计信息";
            // 
            // c1fgInstGroup
            // 
            this.c1fgInstGroup.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgInstGroup.AllowEditing = false;
            this.c1fgInstGroup.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
            this.c1fgInstGroup.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgInstGroup.ColumnInfo = ((string)(resources.GetObject("c1fgInstGroup.ColumnInfo")));
            this.c1fgInstGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgInstGroup.ExtendLastCol = true;
            this.c1fgInstGroup.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgInstGroup.Location = new System.Drawing.Point(3, 17);
            this.c1fgInstGroup.Name = "c1fgInstGroup";
            this.c1fgInstGroup.Rows.Count = 1;
            this.c1fgInstGroup.Rows.DefaultSize = 18;
            this.c1fgInstGroup.Rows.MaxSize = 18;
            this.c1fgInstGroup.Rows.MinSize = 18;
            this.c1fgInstGroup.ScrollOptions = C1.Win.C1FlexGrid.ScrollFlags.ShowScrollTips;
            this.c1fgInstGroup.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
            this.c1fgInstGroup.Size = new System.Drawing.Size(848, 125);
            this.c1fgInstGroup.StyleInfo = ((string)(resources.GetObject("c1fgInstGroup.StyleInfo")));
            this.c1fgInstGroup.TabIndex = 0;
            this.c1fgInstGroup.Tree.Column = 0;
            // 
            // groupBoxFile
            // 
            this.groupBoxFile.Controls.Add(this.c1fgFileTask);
            this.groupBoxFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxFile.Location = new System.Drawing.Point(0, 0);
            this.groupBoxFile.Name = "groupBoxFile";
            this.groupBoxFile.Size = new System.Drawing.Size(854, 194);
            this.groupBoxFile.TabIndex = 1;
            this.groupBoxFile.TabStop = false;
            this.groupBoxFile.Text = "文件传输任务";
            // 
            // c1fgFileTask
            // 
            this.c1fgFileTask.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgFileTask.AllowEditing = false;
            this.c1fgFileTask.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.Nodes;
            this.c1fgFileTask.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgFileTask.ColumnInfo = ((string)(resources.GetObject("c1fgFileTask.ColumnInfo")));
            this.c1fgFileTask.ContextMenuStrip = this.contextMenuStrip1;
            this.c1fgFileTask.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgFileTask.DrawMode = C1.Win.C1FlexGrid.DrawModeEnum.OwnerDraw;
            this.c1fgFileTask.ExtendLastCol = true;
            this.c1fgFileTask.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.None;
            this.c1fgFileTask.ForeColor = System.Drawing.SystemColors.ControlText;
            this.c1fgFileTask.HighLight = C1.Win.C1FlexGrid.HighLightEnum.WithFocus;
            this.c1fgFileTask.Location = new System.Drawing.Point(3, 17);
            this.c1fgFileTask.Name = "c1fgFileTask";
            this.c1fgFileTask.Rows.Count = 1;
            this.c1fgFileTask.Rows.DefaultSize = 18;
            this.c1fgFileTask.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
            this.c1fgFileTask.Size = new System.Drawing.Size(848, 174);
            this.c1fgFileTask.StyleInfo = ((string)(resources.GetObject("c1fgFileTask.StyleInfo")));
            this.c1fgFileTask.TabIndex = 7;
            this.c1fgFileTask.Tree.Column = 0;
            this.c1fgFileTask.Tree.Indent = 18;
            this.c1fgFileTask.Tree.NodeImageCollapsed = ((System.Drawing.Image)(resources.GetObject("c1fgFileTask.Tree.NodeImageCollapsed")));
            this.c1fgFileTask.Tree.NodeImageExpanded = ((System.Drawing.Image)(resources.GetObject("c1fgFileTask.Tree.NodeImageExpanded")));
            this.c1fgFileTask.OwnerDrawCell += new C1.Win.C1FlexGrid.OwnerDrawCellEventHandler(this.flex_OwnerDrawCell);
            this.c1fgFileTask.Click += new System.EventHandler(this.c1fgFileTask_Click);
            // 
            // groupBoxMessage
            // 
            this.groupBoxMessage.Controls.Add(this.listViewMessage);
            this.groupBoxMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxMessage.Location = new System.Drawing.Point(0, 0);
            this.groupBoxMessage.Name = "groupBoxMessage";
            this.groupBoxMessage.Size = new System.Drawing.Size(854, 105);
            this.groupBoxMessage.TabIndex = 1;
            this.groupBoxMessage.TabStop = false;
            this.groupBoxMessage.Text = "系统信息";
            // 
            // listViewMessage
            // 
            this.listViewMessage.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTime,
            this.columnHeaderInfo});
            this.listViewMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewMessage.FullRowSelect = true;
            this.listViewMessage.Location = new System.Drawing.Point(3, 17);
            this.listViewMessage.Name = "listViewMessage";
            this.listViewMessage.Size = new System.Drawing.Size(848, 85);
            this.listViewMessage.TabIndex = 0;
            this.listViewMessage.UseCompatibleStateImageBehavior = false;
            this.listViewMessage.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderTime
            // 
            this.columnHeaderTime.Text = "时  间";
            this.columnHeaderTime.Width = 45;
            // 
            // columnHeaderInfo
            // 
            this.columnHeaderInfo.Text = "系统信息";
            this.columnHeaderInfo.Width = 681;
            // 
            // frmDCOM
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(856, 555);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(864, 582);
            this.Name = "frmDCOM";
            this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "D-COM通信网关";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Iscp_Closing);
            this.Closed += new System.EventHandler(this.Iscp_Closed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDCOM_FormClosing);
            this.Load += new System.EventHandler(this.frmDCOM_Load);
            this.SizeChanged += new System.EventHandler(this.Iscp_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(frmDCOM_KeyDown);
            this.contextMenuStrip1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).EndInit();
            this.groupBoxFile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgFileTask)).EndInit();
            this.groupBoxMessage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Timer updateTimer;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 登录ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsmiLoginToIscp;
        private System.Windows.Forms.ToolStripMenuItem tsmiLogoutFromIscp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 退出程序ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 文件上传ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 历史文件下载ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 文件管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 日志ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 查看日志ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 用户管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 更换当前用户ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 查看编辑用户信息ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 系统ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 参数配置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbtLoginToIscp;
        private System.Windows.Forms.ToolStripButton tsbtLogoutFromIscp;
        private System.Windows.Forms.ToolStripButton tsbUploadUserConfig;
        private System.Windows.Forms.ToolStripButton tsbDnloadUserConfig;
        private System.Windows.Forms.ToolStripButton toolStripButton5;
        private System.Windows.Forms.ToolStripButton toolStripButton6;
        private System.Windows.Forms.ToolStripButton toolStripButton8;
        private System.Windows.Forms.ToolStripButton toolStripButton9;
        private System.Windows.Forms.ToolStripButton toolStripButton10;
        private System.Windows.Forms.ToolStripButton toolStripButton11;
        private System.Windows.Forms.ToolStripLabel lblSystemTime;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem itemDir;
        private System.Windows.Forms.ToolStripMenuItem itemStart;
        private System.Windows.Forms.ToolStripMenuItem itemStop;
        private System.Windows.Forms.ToolStripMenuItem itemScroll;
        private System.Windows.Forms.ToolStripMenuItem tsmiOnlineUpdate;
        protected System.Windows.Forms.ToolStripLabel tslBackupMachine;
        protected System.Windows.Forms.ToolStripLabel tslDisconnect;
        private System.Windows.Forms.ToolStripMenuItem tsmiLockScreen;
        private System.Windows.Forms.Timer monitorISTUserTimer;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.GroupBox groupBox;
        private NoMouseWheelGrid c1fgInstGroup;
        private System.Windows.Forms.GroupBox groupBoxFile;
        private NoMouseWheelGrid c1fgFileTask;
        private System.Windows.Forms.GroupBox groupBoxMessage;
        private System.Windows.Forms.ListView listViewMessage;
        private System.Windows.Forms.ColumnHeader columnHeaderTime;
        private System.Windows.Forms.ColumnHeader columnHeaderInfo;
        private System.Windows.Forms.ToolStripMenuItem tsmiLoadCHM;
        private System.Windows.Forms.ToolStripMenuItem tsmiHasNewVersion;
        private System.Windows.Forms.ToolStripMenuItem 审计日志ToolStripMenuItem;
        protected System.Windows.Forms.ToolStripLabel tslConnect;
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;
using MISAREN.Log;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.Entity.XMLStreamUI; 

namespace MISAREN.DCOM
{
	/// <summary>
	/// Form配置窗口
	/// </summary>
	public class frmManageConfig : System.Windows.Forms.Form
	{
		// 实时指令指令库中的列常量声明
		public const int LVITEM_COL_INSTGROUPNAME_IDX = 0;
		public const int LVITEM_COL_INSTGROUPPATH_IDX = 1;
		public const int LVITEM_COL_INSTFJYLSBS_IDX = 2;
		public const int LVITEM_COL_INSTCHECKFJYLSNUM_IDX = 3;
		public const int LVITEM_COL_INSTGROUPDESC_IDX = 4;
		public const int LVITEM_COL_INSTDBF_IDX = 5;

		private System.Windows.Forms.Panel panelTree;
		private System.Windows.Forms.Splitter splitterTree;
		private System.Windows.Forms.Panel panelPage;
		private System.Windows.Forms.TabControl tabConfig;
		private System.Windows.Forms.TabPage pageAnnounce;
		private System.Windows.Forms.TabPage pageInst;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.TreeView tvwConfig;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.RichTextBox richInfo;
		private System.Windows.Forms.TabPage pageServer;
		private C1.Win.C1FlexGrid.C1FlexGrid gridServer;				
        private MISAREN.DCOM.Configuration.ConfigInfoXML config = MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance();	
		private ImageList imageList;
		private System.ComponentModel.IContainer components;
        private DCOMFlexGrid c1fgInstGroup;
		private System.Windows.Forms.Panel panelButton;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TabPage pageBizFile;
		private System.Windows.Forms.Button btDeleteGroup;
		private System.Windows.Forms.Button btNewGroup;
		private C1.Win.C1FlexGrid.C1FlexGrid c1fgBizFile;
		private C1.Win.C1FlexGrid.C1FlexGrid c1fgAnnounce;
		private System.Windows.Forms.TabPage c1fgOther;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.NumericUpDown nudStoreDate;
		private System.Windows.Forms.CheckBox cbStoreTime;
		private System.Windows.Forms.Button btAutoUploadFileDir;
		private System.Windows.Forms.TextBox txtAutoUploadFileDir;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cbAutoDnldManualMDTypeFile;
		private System.Windows.Forms.ComboBox cbFJYLSNum;
		private System.Windows.Forms.CheckBox cbAutoBackup;
		private System.Windows.Forms.TabPage pageConfigNet;
		private System.Windows.Forms.Button btRemoveIP;
		private System.Windows.Forms.Button btAddIP;
		private System.Windows.Forms.ListBox lbIPAddress;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtSendSpeed;
		private System.Windows.Forms.TextBox txtRecvSpeed;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox cbIsLogXMLData;
		private System.Windows.Forms.TabPage pageXMLUI;
		private System.Windows.Forms.Button btDelXMLUser;
		private System.Windows.Forms.Button btCreateXMLUser;
		private System.Windows.Forms.ListView lvXMLUser;
		private System.Windows.Forms.ColumnHeader columnUsername;
		private System.Windows.Forms.ColumnHeader columnComment;
		private System.Windows.Forms.Button btChangePassword;
		private System.Windows.Forms.GroupBox gbDateTime_Format;
		private System.Windows.Forms.RadioButton rbDateTimeYYYYMMDD;
		private System.Windows.Forms.RadioButton rbDateTimeYYYYMD;
		private System.Windows.Forms.RadioButton rbDateTimeYYYYMMDD2;
		private System.Windows.Forms.TabPage pageMainPC;
		private MISAREN.UI.IPAddressControl.IPAddressControl ipaddDCOMMainPC;
		private System.Windows.Forms.Label lbDCOMMainPC;
		private System.Windows.Forms.RadioButton rbDCOMMainPC;
		private System.Windows.Forms.RadioButton rbDCOMBackupPC;
		private System.Windows.Forms.TabPage pageLogin;
		private System.Windows.Forms.GroupBox groupBox_Login;
		private System.Windows.Forms.RadioButton radioButton_UseEKey;
		private System.Windows.Forms.RadioButton radioButton_UseCert;
		private System.Windows.Forms.GroupBox groupBox_CertPath;
		private System.Windows.Forms.TextBox textBox_EncCertPath;
		private System.Windows.Forms.Button button_EncCertPath;
		private System.Windows.Forms.Label label_SignCert;
		private System.Windows.Forms.TextBox textBox_SignCertPath;
		private System.Windows.Forms.Label label_EncCert;
		private System.Windows.Forms.Button button_SignCertPath;
		private System.Windows.Forms.RadioButton radioButton_UseWithOutCert;
		private System.Windows.Forms.TextBox textBox_CaCertPath;
		private System.Windows.Forms.Button button_CaCertPath;
		private System.Windows.Forms.Label label_CaCert;
		private System.Windows.Forms.TextBox textBox_SignKeyPath;
		private System.Windows.Forms.TextBox textBox_EncKeyPath;
		private System.Windows.Forms.Button button_SignKeyPath;
		private System.Windows.Forms.Button button_EncKeyPath;
		private System.Windows.Forms.Label label_EncKey;
		private System.Windows.Forms.Label label_SignKey;
		private System.Windows.Forms.Label label2;

		/// <summary>
		/// 初始化配置树窗口
		/// </summary>
		private void initConfigTreeForm()
		{
			//设置树控件
			tvwConfig.Nodes.Clear();
			// The tree has one root and eight children. The child order set here must match the
			// index each tab maps to in tabConfig_SelectedIndexChanged (Nodes[0].Nodes[0] to
			// Nodes[7]). Inserting or reordering a node here means changing that mapping in the
			// same way.
			TreeNode rootNode = new TreeNode("系统配置", 2, 2);
			tvwConfig.Nodes.Add(rootNode);

			// Node texts are also the keys that tvwConfig_AfterSelect compares against. Renaming a
			// node without changing the matching string there leaves the node with no tab.
			TreeNode subNode10 = new TreeNode("分组接口", 0, 1); // D-COM新配置部分树节点
			rootNode.Nodes.Add(subNode10);

			TreeNode subNode13 = new TreeNode("数据文件", 0, 1);
			rootNode.Nodes.Add(subNode13);

            TreeNode subNode14 = new TreeNode("公告文件", 0, 1);
            rootNode.Nodes.Add(subNode14);

			TreeNode subNode15 = new TreeNode("网络配置", 0, 1);
			rootNode.Nodes.Add(subNode15);

			TreeNode subNode16 = new TreeNode("XML流接口配置", 0, 1);
			rootNode.Nodes.Add(subNode16);

			TreeNode subNode17 = new TreeNode("主备切换配置", 0, 1);
			rootNode.Nodes.Add(subNode17);

			TreeNode subNode19 = new TreeNode("其他配置", 0, 1);
			rootNode.Nodes.Add(subNode19);

			TreeNode subNode20 = new TreeNode("登录配置", 0, 1);
			rootNode.Nodes.Add(subNode20);

			tvwConfig.ExpandAll();
			// Selecting the first child fires tvwConfig_AfterSelect, so the grouping page and its
			// hint are shown before the form is visible.
			tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[0];
		}

		/// <summary>
		/// 指令分组配置初始化
		/// </summary>
		private void initInstTag()
		{
			// Row 0 is the grid header, so data rows start at 1.
			int rowInsert = 1; // 插入的行
			
			// The prefix column is edited through the hidden cbFJYLSNum combo box. Its item list
			// is filled for each edit in c1fgInstGroup_BeforeEdit.
			this.c1fgInstGroup.SetColEditor(this.cbFJYLSNum, LVITEM_COL_INSTFJYLSBS_IDX); // 设置下拉编辑列
			instGroupInfo = ctlInterface.GetInstFileDires();
			this.c1fgInstGroup.Tree.Style = C1.Win.C1FlexGrid.TreeStyleFlags.Symbols | TreeStyleFlags.Lines;
			this.c1fgInstGroup.AllowMerging = AllowMergingEnum.Nodes;
			foreach (KeyValuePair<string, EtyInstGroupInfo> kvItem in this.instGroupInfo)
			{
				EtyInstGroupInfo instGroupInfoItem = kvItem.Value;
				C1.Win.C1FlexGrid.Row r  = null ;
				
				// The system group "00" is always inserted at row 1, directly under the header,
				// whatever order the dictionary yields. Every other group is appended at the end.
				if (instGroupInfoItem.GroupName == "00")
				{
					rowInsert = 1;
				}
				else
				{
                    rowInsert = this.c1fgInstGroup.Rows.Count;
				}

				// Rows.Insert at Rows.Count adds the row at the end. Inserting at 1 pushes earlier
				// rows down by one.
				r =  this.c1fgInstGroup.Rows.Insert(rowInsert);			
								
				r[1] = instGroupInfoItem.GroupPath;
				r[4] = instGroupInfoItem.Description;
				// The column numbers here follow the LVITEM_COL_* constants: 0 name, 1 path, 2
				// prefix, 3 check flag, 4 description, 5 DBF.
				r[0] = instGroupInfoItem.GroupName;
				r[5] = instGroupInfoItem.DBF;
				r[2] = EtyLSNumPrefix.ConvertLSValueToString(instGroupInfoItem.LSPrefix);
				r[3] = instGroupInfoItem.IsCheckInst;
				// UserData keeps the entity the row came from. updateData does not read it back;
				// it builds fresh entities from the cell values.
				r.UserData = instGroupInfoItem;
				C1.Win.C1FlexGrid.CellRange cr ;
				cr = new CellRange();
				// For "00", the name and description cells get the Frozen style. The edit guard in
				// c1fgInstGroup_BeforeEdit blocks them by value ("00", "系统分组"), not by style.
				if (instGroupInfoItem.GroupName == "00")
				{
					cr = c1fgInstGroup.GetCellRange(rowInsert, 0);
					cr.Style = c1fgInstGroup.Styles["Frozen"];
					cr = c1fgInstGroup.GetCellRange(rowInsert, 4);
					cr.Style = c1fgInstGroup.Styles["Frozen"];
				}
				// Every row's DBF cell is styled Frozen. Editing of that column is refused in
				// c1fgInstGroup_BeforeEdit.
				cr = c1fgInstGroup.GetCellRange(rowInsert, 5); // 数据库冻结
				cr.Style =c1fgInstGroup.Styles["Frozen"];
			
			}
            this.c1fgInstGroup.Focus();			
		}

		/// <summary>
		/// 业务数据文件配置初始化
		/// </summary>
		private void initBizFileTag()
		{
            bizFileDir = ctlInterface.GetBizFileBaseDir();
            // The biz-file grid is designed with two rows, header plus one value row, so row 1
            // column 0 is its only editable cell.
            this.c1fgBizFile.Rows[1][0] = bizFileDir;
		}

		/// <summary>
		/// 公告文件配置初始化
		/// </summary>
		private void initAnnounceFileTag()
		{
            announceFileDir = ctlInterface.GetAnnounceFileBaseDir();
            // Same layout as the data-file grid: the directory lives in row 1, column 0.
            this.c1fgAnnounce.Rows[1][0] = announceFileDir;
		}
	
		/// <summary>
		/// 主备用模式的设置
		/// </summary>
		private void initDCOMMainPCCfgTag()
		{
			// The address is loaded in both branches so that switching to backup later shows the
			// stored main-PC address. The label and address box are shown only in backup mode.
			if(config.IsDCOMMainPC)
			{
				this.rbDCOMMainPC.Checked = true;
				this.rbDCOMBackupPC.Checked = false;
				this.lbDCOMMainPC.Visible = false;
				this.ipaddDCOMMainPC.Visible = false;
				this.ipaddDCOMMainPC.Text = config.DCOMMainPCAddress;
			}
			else
			{
				this.rbDCOMMainPC.Checked = false;
				this.rbDCOMBackupPC.Checked = true;
				this.lbDCOMMainPC.Visible = true;
				this.ipaddDCOMMainPC.Visible = true;
				this.ipaddDCOMMainPC.Text = config.DCOMMainPCAddress;
			}
		}

		/// <summary>
		/// XML流接口用户配置初始化
		/// </summary>
		private void initXMLTag()
		{
			// Each ListView item carries its user entity in Tag. updateData rebuilds the user list
			// from these Tags, so every item added must set Tag.
			foreach (EtyXMLSTRMUIUser xmlStrmUIUser in ctlInterface.GetXMLStrmUIUser())
			{
				
				ListViewItem lvXMLStrmItem = new ListViewItem(new string[]{xmlStrmUIUser.UserName,xmlStrmUIUser.Description});
				lvXMLStrmItem.Tag = xmlStrmUIUser;
				this.lvXMLUser.Items.Add(lvXMLStrmItem);
			}
		}

		/// <summary>
		/// 其他配置初始化
		/// </summary>
		private void initOtherConfigTag()
		{
			autoDnldMDTypeFile = ctlInterface.GetAutoDnldMDTypeFile();
			this.cbAutoDnldManualMDTypeFile.Checked = autoDnldMDTypeFile;

            storeFileDateCount = ctlInterface.GetStoreFileDateCount();
            // A stored count of 0 or less means "keep files without limit". The up-down control
            // has a minimum of 1, so "unlimited" is expressed through cbStoreTime, not through the
            // number.
            if (0 < storeFileDateCount)
            {
                this.nudStoreDate.Enabled = true;
                this.nudStoreDate.Maximum = Math.Max(this.nudStoreDate.Maximum, storeFileDateCount);
                this.nudStoreDate.Value = storeFileDateCount;
                this.cbStoreTime.Checked = false;
            }
            else
            {
                this.nudStoreDate.Enabled = false;
                this.cbStoreTime.Checked = true;
            }


			// This directory has no control on the form. It is only read here and written to the
			// log in saveConfigData.
			istUploadFileDir = ctlInterface.GetISTUploadFileDir();
			
			this.autoUploadFileDir = ctlInterface.GetAutoUploadFileDir();
			this.txtAutoUploadFileDir.Text = this.autoUploadFileDir;
			
			// The chained assignment keeps the snapshot field and the checkbox equal at load.
			// cbAutoBackup_CheckedChanged compares against that snapshot.
			this.cbAutoBackup.Checked = this.autoBackup = ctlInterface.GetAutoBackup();
			
            // Three login modes come from two stored values. UseEKey false means soft encryption;
            // UseEKey true with cert mode 1 means file certificates; UseEKey true with any other
            // cert mode means the hardware EKEY. The certificate path group is visible only in
            // file-certificate mode.
            if (ctlInterface.GetUseEKey())
            {
                userEKey = true;
                if (ctlInterface.GetCertMode() == 1)
                {
                    this.radioButton_UseCert.Checked = true;
                    this.groupBox_CertPath.Visible = true; // 使用证书
                }
                else
                {
                    this.radioButton_UseEKey.Checked = true;
                    this.groupBox_CertPath.Visible = false; // 使用EKEY硬件
                }
            }
            else
            {
                this.radioButton_UseWithOutCert.Checked = true;
                this.groupBox_CertPath.Visible = false; // 使用软加密
            }

			// The five certificate and key paths are loaded whatever the mode, so switching to
			// file-certificate mode shows the stored values.
			this.caCertPath      = ctlInterface.GetCaCertPath();
			this.textBox_CaCertPath.Text = this.caCertPath;

			this.signCertPath    = ctlInterface.GetSignCertPath();
			this.textBox_SignCertPath.Text = this.signCertPath;

			this.encCertPath     = ctlInterface.GetEncCertPath();
			this.textBox_EncCertPath.Text = this.encCertPath;

			this.signKeyPath     = ctlInterface.GetSignKeyPath();
			this.textBox_SignKeyPath.Text = this.signKeyPath;

			this.encKeyPath      = ctlInterface.GetEncKeyPath();
			this.textBox_EncKeyPath.Text = this.encKeyPath;

			// Same snapshot pattern as autoBackup: the field is compared against by
			// cbIsLogXMLData_CheckedChanged.
			this.cbIsLogXMLData.Checked = this.isLogXMLData = ctlInterface.GetIsLogXMLData();
		}

		/// <summary>
		/// 网络配置初始化
		/// </summary>
		private void initNetTag()
		{
			this.ipAddress = ctlInterface.GetServerAddress();
			this.lbIPAddress.Items.Clear();
			foreach(string ip in this.ipAddress)
			{
				this.lbIPAddress.Items.Add(ip);
			}
			// Setting SelectedIndex to 0 requires at least one stored server address.
			// btRemoveIP_Click keeps at least one in the list.
			this.lbIPAddress.SelectedIndex = 0;

			this.recvRate = ctlInterface.GetRecvRate();
			this.sendRate = ctlInterface.GetSendRate();
			// The rates are shown as plain integers. They are read back with int.Parse in
			// updateData.
			this.txtRecvSpeed.Text = this.recvRate.ToString();
			this.txtSendSpeed.Text = this.sendRate.ToString();
		}
		
        /// <summary>
        /// This folder dialog is separate from the designer's folderBrowserDialog. It is used only
        /// for the auto-upload directory, so that path's last selection is kept apart from the grid
        /// pickers.
        /// </summary>
        private FolderBrowserDialog   selectFolder = new FolderBrowserDialog();
        /// <summary>
        /// Holds the stored format until updateData finds a date-format radio button checked. If
        /// none is checked, the stored value is kept and then written by saveConfigData.
        /// </summary>
        private string                DateTimeFormatShortDate = ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
        private List<string>          ipAddress = new List<string>();
        /// <summary>
        /// Filled only by updateData, from the ListView item Tags. It stays null until updateData
        /// has run once.
        /// </summary>
        private List<EtyXMLSTRMUIUser> xmlStrmUIUsers;//存放XML流接口用户信息
        
        #region C#界面编辑区域
		private Account        account;
        private CTLInterface   ctlInterface = null;
		private frmDCOM        parentWin;
        /// <summary>
        /// Holds a cell's value captured in c1fgInstGroup_BeforeEdit. gridLocal_AfterEdit restores
        /// it when input is rejected, and compares against it to decide whether the edit changed
        /// anything.
        /// </summary>
        private string         editTemp = "";
        private string         oldBizFileDir = "";
        private string         oldAnnoFileDir = "";
        private string         oldAutoUploadFileDir = "";
        #endregion

       
	    /// <summary>
	    /// 窗口构造
	    /// </summary>
		public frmManageConfig(Account globalAccount, CTLInterface _ctlInterface, frmDCOM _parentWin)
		{
			//
			// Windows Form 设计器支持所必需的
			//
			InitializeComponent();

			// The initializers below read through ctlInterface, so it must be assigned before any
			// init* call.
			this.account = globalAccount;
			this.ctlInterface = _ctlInterface;

			// 配置之初加载配置
			initConfigTreeForm();
			// Order matters here. The tree is built first, because selecting a tab further down
			// fires tabConfig_SelectedIndexChanged, which indexes tree nodes.
			initInstTag();
			initBizFileTag();
			initAnnounceFileTag();
			initNetTag();
            initOtherConfigTag();
			initXMLTag();
            initDCOMMainPCCfgTag();
            // Forces the grouping tab. This keeps the tab and tree selection in step through
            // tabConfig_SelectedIndexChanged.
            this.tabConfig.SelectedTab = this.pageInst;
            this.ctlInterface = _ctlInterface;
            this.parentWin = _parentWin;
            // The init* calls above fire change handlers that set isDirty.
            this.isDirty = false;
		}
        /// <summary>
        /// This is the only signal that the dialog holds unsaved changes. btnOk_Click,
        /// handleExistProg and the FormClosing prompt all depend on it.
        /// </summary>
        private bool isDirty = false; // 对配置对象的修改标志
        private string UserCertificatePath;
        private string Temp_File_Dir;

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Standard designer dispose: components owns the image list and any other
			// designer-created components.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmManageConfig));
            this.panelTree = new System.Windows.Forms.Panel();
            this.tvwConfig = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.splitterTree = new System.Windows.Forms.Splitter();
            this.panelPage = new System.Windows.Forms.Panel();
            this.panelTop = new System.Windows.Forms.Panel();
            this.tabConfig = new System.Windows.Forms.TabControl();
            this.pageInst = new System.Windows.Forms.TabPage();
            this.btDeleteGroup = new System.Windows.Forms.Button();
            this.c1fgInstGroup = new MISAREN.DCOM.DCOMFlexGrid();
            this.btNewGroup = new System.Windows.Forms.Button();
            this.pageBizFile = new System.Windows.Forms.TabPage();
            this.c1fgBizFile = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pageAnnounce = new System.Windows.Forms.TabPage();
            this.c1fgAnnounce = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pageConfigNet = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbIPAddress = new System.Windows.Forms.ListBox();
            this.btRemoveIP = new System.Windows.Forms.Button();
            this.btAddIP = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSendSpeed = new System.Windows.Forms.TextBox();
            this.txtRecvSpeed = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.pageXMLUI = new System.Windows.Forms.TabPage();
            this.lvXMLUser = new System.Windows.Forms.ListView();
            this.columnUsername = new System.Windows.Forms.ColumnHeader();
            this.columnComment = new System.Windows.Forms.ColumnHeader();
            this.btDelXMLUser = new System.Windows.Forms.Button();
            this.btCreateXMLUser = new System.Windows.Forms.Button();
            this.btChangePassword = new System.Windows.Forms.Button();
            this.pageMainPC = new System.Windows.Forms.TabPage();
            this.ipaddDCOMMainPC = new MISAREN.UI.IPAddressControl.IPAddressControl();
            this.lbDCOMMainPC = new System.Windows.Forms.Label();
            this.rbDCOMMainPC = new System.Windows.Forms.RadioButton();
            this.rbDCOMBackupPC = new System.Windows.Forms.RadioButton();
            this.c1fgOther = new System.Windows.Forms.TabPage();
            this.cbIsLogXMLData = new System.Windows.Forms.CheckBox();
            this.cbAutoBackup = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbFJYLSNum = new System.Windows.Forms.ComboBox();
            this.nudStoreDate = new System.Windows.Forms.NumericUpDown();
            this.cbStoreTime = new System.Windows.Forms.CheckBox();
            this.btAutoUploadFileDir = new System.Windows.Forms.Button();
            this.txtAutoUploadFileDir = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbAutoDnldManualMDTypeFile = new System.Windows.Forms.CheckBox();
            this.pageLogin = new System.Windows.Forms.TabPage();
            this.groupBox_CertPath = new System.Windows.Forms.GroupBox();
            this.textBox_CaCertPath = new System.Windows.Forms.TextBox();
            this.button_CaCertPath = new System.Windows.Forms.Button();
            this.label_CaCert = new System.Windows.Forms.Label();
            this.textBox_SignKeyPath = new System.Windows.Forms.TextBox();
            this.textBox_EncKeyPath = new System.Windows.Forms.TextBox();
            this.button_SignKeyPath = new System.Windows.Forms.Button();
            this.button_EncKeyPath = new System.Windows.Forms.Button();
            this.label_EncKey = new System.Windows.Forms.Label();
            this.label_SignKey = new System.Windows.Forms.Label();
            this.textBox_SignCertPath = new System.Windows.Forms.TextBox();
            this.textBox_EncCertPath = new System.Windows.Forms.TextBox();
            this.button_SignCertPath = new System.Windows.Forms.Button();
            this.button_EncCertPath = new System.Windows.Forms.Button();
            this.label_EncCert = new System.Windows.Forms.Label();
            this.label_SignCert = new System.Windows.Forms.Label();
            this.groupBox_Login = new System.Windows.Forms.GroupBox();
            this.radioButton_UseWithOutCert = new System.Windows.Forms.RadioButton();
            this.radioButton_UseEKey = new System.Windows.Forms.RadioButton();
            this.radioButton_UseCert = new System.Windows.Forms.RadioButton();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.gbDateTime_Format = new System.Windows.Forms.GroupBox();
            this.rbDateTimeYYYYMMDD2 = new System.Windows.Forms.RadioButton();
            this.rbDateTimeYYYYMMDD = new System.Windows.Forms.RadioButton();
            this.rbDateTimeYYYYMD = new System.Windows.Forms.RadioButton();
            this.richInfo = new System.Windows.Forms.RichTextBox();
            this.panelButton = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.pageServer = new System.Windows.Forms.TabPage();
            this.gridServer = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.panelTree.SuspendLayout();
            this.panelPage.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.tabConfig.SuspendLayout();
            this.pageInst.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).BeginInit();
            this.pageBizFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgBizFile)).BeginInit();
            this.pageAnnounce.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgAnnounce)).BeginInit();
            this.pageConfigNet.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.pageXMLUI.SuspendLayout();
            this.pageMainPC.SuspendLayout();
            this.c1fgOther.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudStoreDate)).BeginInit();
            this.pageLogin.SuspendLayout();
            this.groupBox_CertPath.SuspendLayout();
            this.groupBox_Login.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.gbDateTime_Format.SuspendLayout();
            this.panelButton.SuspendLayout();
            this.pageServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridServer)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTree
            // 
            this.panelTree.Controls.Add(this.tvwConfig);
            this.panelTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelTree.Location = new System.Drawing.Point(9, 9);
            this.panelTree.Name = "panelTree";
            this.panelTree.Size = new System.Drawing.Size(144, 350);
            this.panelTree.TabIndex = 0;
            // 
            // tvwConfig
            // 
            this.tvwConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwConfig.ImageIndex = 0;
            this.tvwConfig.ImageList = this.imageList;
            this.tvwConfig.Location = new System.Drawing.Point(0, 0);
            this.tvwConfig.Name = "tvwConfig";
            this.tvwConfig.SelectedImageIndex = 0;
            this.tvwConfig.ShowRootLines = false;
            this.tvwConfig.Size = new System.Drawing.Size(144, 350);
            this.tvwConfig.TabIndex = 0;
            this.tvwConfig.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwConfig_AfterSelect);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            // 
            // splitterTree
            // 
            this.splitterTree.Location = new System.Drawing.Point(153, 9);
            this.splitterTree.Name = "splitterTree";
            this.splitterTree.Size = new System.Drawing.Size(3, 350);
            this.splitterTree.TabIndex = 1;
            this.splitterTree.TabStop = false;
            // 
            // panelPage
            // 
            this.panelPage.Controls.Add(this.panelTop);
            this.panelPage.Controls.Add(this.panelBottom);
            this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPage.Location = new System.Drawing.Point(156, 9);
            this.panelPage.Name = "panelPage";
            this.panelPage.Size = new System.Drawing.Size(628, 350);
            this.panelPage.TabIndex = 2;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.tabConfig);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(628, 262);
            this.panelTop.TabIndex = 2;
            // 
            // tabConfig
            // 
            this.tabConfig.Controls.Add(this.pageInst);
            this.tabConfig.Controls.Add(this.pageBizFile);
            this.tabConfig.Controls.Add(this.pageAnnounce);
            this.tabConfig.Controls.Add(this.pageConfigNet);
            this.tabConfig.Controls.Add(this.pageXMLUI);
            this.tabConfig.Controls.Add(this.pageMainPC);
            this.tabConfig.Controls.Add(this.c1fgOther);
            this.tabConfig.Controls.Add(this.pageLogin);
            this.tabConfig.Location = new System.Drawing.Point(0, 0);
            this.tabConfig.Multiline = true;
            this.tabConfig.Name = "tabConfig";
            this.tabConfig.SelectedIndex = 0;
            this.tabConfig.Size = new System.Drawing.Size(625, 262);
            this.tabConfig.TabIndex = 0;
            this.tabConfig.SelectedIndexChanged += new System.EventHandler(this.tabConfig_SelectedIndexChanged);
            // 
            // pageInst
            // 
            this.pageInst.Controls.Add(this.btDeleteGroup);
            this.pageInst.Controls.Add(this.c1fgInstGroup);
            this.pageInst.Controls.Add(this.btNewGroup);
            this.pageInst.Location = new System.Drawing.Point(4, 22);
            this.pageInst.Name = "pageInst";
            this.pageInst.Size = new System.Drawing.Size(617, 236);
            this.pageInst.TabIndex = 2;
            this.pageInst.Text = "分组接口";
            this.pageInst.UseVisualStyleBackColor = true;
            // 
            // btDeleteGroup
            // 
            this.btDeleteGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btDeleteGroup.BackgroundImage")));
            this.btDeleteGroup.Location = new System.Drawing.Point(539, 211);
            this.btDeleteGroup.Name = "btDeleteGroup";
            this.btDeleteGroup.Size = new System.Drawing.Size(75, 23);
            this.btDeleteGroup.TabIndex = 1;
            this.btDeleteGroup.Text = "删  除";
            this.btDeleteGroup.Click += new System.EventHandler(this.btDeleteGroup_Click);
            // 
            // c1fgInstGroup
            // 
            this.c1fgInstGroup.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgInstGroup.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgInstGroup.ColumnInfo = resources.GetString("c1fgInstGroup.ColumnInfo");
            this.c1fgInstGroup.Dock = System.Windows.Forms.DockStyle.Top;
            this.c1fgInstGroup.ExtendLastCol = true;
            this.c1fgInstGroup.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.Solid;
            this.c1fgInstGroup.Location = new System.Drawing.Point(0, 0);
            this.c1fgInstGroup.Name = "c1fgInstGroup";
            this.c1fgInstGroup.Rows.Count = 1;
            this.c1fgInstGroup.Rows.DefaultSize = 17;
            this.c1fgInstGroup.ShowCursor = true;
            this.c1fgInstGroup.Size = new System.Drawing.Size(617, 208);
            this.c1fgInstGroup.StyleInfo = resources.GetString("c1fgInstGroup.StyleInfo");
            this.c1fgInstGroup.TabIndex = 13;
            this.c1fgInstGroup.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgInstGroup.BeforeRowColChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.c1fgInstGroup_BeforeRowColChange);
            this.c1fgInstGroup.BeforeSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.c1fgInstGroup_BeforeSelChange);
            this.c1fgInstGroup.AfterSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.gridLocal_AfterSelChange);
            this.c1fgInstGroup.RowColChange += new System.EventHandler(this.c1fgInstGroup_RowColChange);
            this.c1fgInstGroup.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_BeforeEdit);
            this.c1fgInstGroup.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridLocal_AfterEdit);
            this.c1fgInstGroup.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_CellButtonClick);
            this.c1fgInstGroup.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.gridLocal_ValidateEdit);
            this.c1fgInstGroup.ChangeEdit += new System.EventHandler(this.c1fgInstGroup_ChangeEdit);
            this.c1fgInstGroup.CellChanged += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_CellChanged);
            this.c1fgInstGroup.DoubleClick += new System.EventHandler(this.c1fgInstGroup_DoubleClick);
            this.c1fgInstGroup.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.c1fgInstGroup_MouseDoubleClick);
            // 
            // btNewGroup
            // 
            this.btNewGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btNewGroup.BackgroundImage")));
            this.btNewGroup.Location = new System.Drawing.Point(458, 212);
            this.btNewGroup.Name = "btNewGroup";
            this.btNewGroup.Size = new System.Drawing.Size(75, 23);
            this.btNewGroup.TabIndex = 0;
            this.btNewGroup.Text = "新  建";
            this.btNewGroup.Click += new System.EventHandler(this.btNewGroup_Click);
            // 
            // pageBizFile
            // 
            this.pageBizFile.Controls.Add(this.c1fgBizFile);
            this.pageBizFile.Location = new System.Drawing.Point(4, 22);
            this.pageBizFile.Name = "pageBizFile";
            this.pageBizFile.Size = new System.Drawing.Size(617, 236);
            this.pageBizFile.TabIndex = 5;
            this.pageBizFile.Text = "数据文件";
            this.pageBizFile.UseVisualStyleBackColor = true;
            // 
            // c1fgBizFile
            // 
            this.c1fgBizFile.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgBizFile.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgBizFile.ColumnInfo = "1,0,0,0,0,75,Columns:0{Width:506;Caption:\"数据文件目录\";}\t";
            this.c1fgBizFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgBizFile.ExtendLastCol = true;
            this.c1fgBizFile.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgBizFile.Location = new System.Drawing.Point(0, 0);
            this.c1fgBizFile.Name = "c1fgBizFile";
            this.c1fgBizFile.Rows.Count = 2;
            this.c1fgBizFile.Rows.DefaultSize = 17;
            this.c1fgBizFile.Size = new System.Drawing.Size(617, 236);
            this.c1fgBizFile.StyleInfo = resources.GetString("c1fgBizFile.StyleInfo");
            this.c1fgBizFile.TabIndex = 14;
            this.c1fgBizFile.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgBizFile.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_BeforeEdit);
            this.c1fgBizFile.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_AfterEdit);
            this.c1fgBizFile.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_CellButtonClick);
            this.c1fgBizFile.Click += new System.EventHandler(this.c1fgBizFile_Click);
            // 
            // pageAnnounce
            // 
            this.pageAnnounce.Controls.Add(this.c1fgAnnounce);
            this.pageAnnounce.Location = new System.Drawing.Point(4, 22);
            this.pageAnnounce.Name = "pageAnnounce";
            this.pageAnnounce.Size = new System.Drawing.Size(617, 236);
            this.pageAnnounce.TabIndex = 1;
            this.pageAnnounce.Text = "公告文件";
            this.pageAnnounce.UseVisualStyleBackColor = true;
            // 
            // c1fgAnnounce
            // 
            this.c1fgAnnounce.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgAnnounce.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgAnnounce.ColumnInfo = "1,0,0,0,0,75,Columns:0{Width:505;Caption:\"公告文件目录\";}\t";
            this.c1fgAnnounce.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgAnnounce.ExtendLastCol = true;
            this.c1fgAnnounce.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgAnnounce.Location = new System.Drawing.Point(0, 0);
            this.c1fgAnnounce.Name = "c1fgAnnounce";
            this.c1fgAnnounce.Rows.Count = 2;
            this.c1fgAnnounce.Rows.DefaultSize = 17;
            this.c1fgAnnounce.Size = new System.Drawing.Size(617, 236);
            this.c1fgAnnounce.StyleInfo = resources.GetString("c1fgAnnounce.StyleInfo");
            this.c1fgAnnounce.TabIndex = 14;
            this.c1fgAnnounce.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgAnnounce.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_BeforeEdit);
            this.c1fgAnnounce.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_AfterEdit);
            this.c1fgAnnounce.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_CellButtonClick);
            // 
            // pageConfigNet
            // 
            this.pageConfigNet.Controls.Add(this.label2);
            this.pageConfigNet.Controls.Add(this.label4);
            this.pageConfigNet.Controls.Add(this.groupBox3);
            this.pageConfigNet.Controls.Add(this.label3);
            this.pageConfigNet.Controls.Add(this.txtSendSpeed);
            this.pageConfigNet.Controls.Add(this.txtRecvSpeed);
            this.pageConfigNet.Controls.Add(this.label5);
            this.pageConfigNet.Controls.Add(this.label6);
            this.pageConfigNet.Location = new System.Drawing.Point(4, 22);
            this.pageConfigNet.Name = "pageConfigNet";
            this.pageConfigNet.Size = new System.Drawing.Size(617, 236);
            this.pageConfigNet.TabIndex = 7;
            this.pageConfigNet.Text = "网络配置";
            this.pageConfigNet.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(345, 47);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 9;
            this.label4.Text = "接收速率：";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbIPAddress);
            this.groupBox3.Controls.Add(this.btRemoveIP);
            this.groupBox3.Controls.Add(this.btAddIP);
            this.groupBox3.Location = new System.Drawing.Point(15, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(312, 220);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "D-COM主站服务器IP配置";
            // 
            // lbIPAddress
            // 
            this.lbIPAddress.FormattingEnabled = true;
            this.lbIPAddress.ItemHeight = 12;
            this.lbIPAddress.Location = new System.Drawing.Point(16, 20);
            this.lbIPAddress.Name = "lbIPAddress";
            this.lbIPAddress.Size = new System.Drawing.Size(275, 148);
            this.lbIPAddress.TabIndex = 4;
            // 
            // btRemoveIP
            // 
            this.btRemoveIP.Location = new System.Drawing.Point(216, 181);
            this.btRemoveIP.Name = "btRemoveIP";
            this.btRemoveIP.Size = new System.Drawing.Size(75, 23);
            this.btRemoveIP.TabIndex = 7;
            this.btRemoveIP.Text = "删除IP";
            this.btRemoveIP.UseVisualStyleBackColor = true;
            this.btRemoveIP.Click += new System.EventHandler(this.btRemoveIP_Click);
            // 
            // btAddIP
            // 
            this.btAddIP.Location = new System.Drawing.Point(135, 181);
            this.btAddIP.Name = "btAddIP";
            this.btAddIP.Size = new System.Drawing.Size(75, 23);
            this.btAddIP.TabIndex = 6;
            this.btAddIP.Text = "增加IP";
            this.btAddIP.UseVisualStyleBackColor = true;
            this.btAddIP.Click += new System.EventHandler(this.btAddIP_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(345, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 8;
            this.label3.Text = "发送速率：";
            // 
            // txtSendSpeed
            // 
            this.txtSendSpeed.Location = new System.Drawing.Point(416, 10);
            this.txtSendSpeed.MaxLength = 8;
            this.txtSendSpeed.Name = "txtSendSpeed";
            this.txtSendSpeed.Size = new System.Drawing.Size(44, 21);
            this.txtSendSpeed.TabIndex = 10;
            this.txtSendSpeed.TextChanged += new System.EventHandler(this.txtSendSpeed_TextChanged);
            this.txtSendSpeed.Validated += new System.EventHandler(this.SendSpeedSettingsValidated);
            // 
            // txtRecvSpeed
            // 
            this.txtRecvSpeed.Location = new System.Drawing.Point(416, 44);
            this.txtRecvSpeed.MaxLength = 8;
            this.txtRecvSpeed.Name = "txtRecvSpeed";
            this.txtRecvSpeed.Size = new System.Drawing.Size(44, 21);
            this.txtRecvSpeed.TabIndex = 11;
            this.txtRecvSpeed.TextChanged += new System.EventHandler(this.txtRecvSpeed_TextChanged);
            this.txtRecvSpeed.Validated += new System.EventHandler(this.RecvSpeedSettingsValidated);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(466, 13);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(131, 12);
            this.label5.TabIndex = 12;
            this.label5.Text = "Kb/s（0，表示不限速）";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(466, 47);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(131, 12);
            this.label6.TabIndex = 13;
            this.label6.Text = "Kb/s（0，表示不限速）";
            // 
            // pageXMLUI
            // 
            this.pageXMLUI.Controls.Add(this.lvXMLUser);
            this.pageXMLUI.Controls.Add(this.btDelXMLUser);
            this.pageXMLUI.Controls.Add(this.btCreateXMLUser);
            this.pageXMLUI.Controls.Add(this.btChangePassword);
            this.pageXMLUI.Location = new System.Drawing.Point(4, 22);
            this.pageXMLUI.Name = "pageXMLUI";
            this.pageXMLUI.Padding = new System.Windows.Forms.Padding(3);
            this.pageXMLUI.Size = new System.Drawing.Size(617, 236);
            this.pageXMLUI.TabIndex = 8;
            this.pageXMLUI.Text = "XML流接口配置";
            this.pageXMLUI.UseVisualStyleBackColor = true;
            // 
            // lvXMLUser
            // 
            this.lvXMLUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvXMLUser.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnUsername,
            this.columnComment});
            this.lvXMLUser.FullRowSelect = true;
            this.lvXMLUser.Location = new System.Drawing.Point(3, 6);
            this.lvXMLUser.MultiSelect = false;
            this.lvXMLUser.Name = "lvXMLUser";
            this.lvXMLUser.Size = new System.Drawing.Size(608, 196);
            this.lvXMLUser.TabIndex = 18;
            this.lvXMLUser.UseCompatibleStateImageBehavior = false;
            this.lvXMLUser.View = System.Windows.Forms.View.Details;
            // 
            // columnUsername
            // 
            this.columnUsername.Text = "用户系统标识(AppIdr)";
            this.columnUsername.Width = 176;
            // 
            // columnComment
            // 
            this.columnComment.Text = "描述";
            this.columnComment.Width = 219;
            // 
            // btDelXMLUser
            // 
            this.btDelXMLUser.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btDelXMLUser.BackgroundImage")));
            this.btDelXMLUser.Location = new System.Drawing.Point(536, 208);
            this.btDelXMLUser.Name = "btDelXMLUser";
            this.btDelXMLUser.Size = new System.Drawing.Size(75, 23);
            this.btDelXMLUser.TabIndex = 17;
            this.btDelXMLUser.Text = "删  除";
            this.btDelXMLUser.Click += new System.EventHandler(this.btDelXMLUser_Click);
            // 
            // btCreateXMLUser
            // 
            this.btCreateXMLUser.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCreateXMLUser.BackgroundImage")));
            this.btCreateXMLUser.Location = new System.Drawing.Point(374, 208);
            this.btCreateXMLUser.Name = "btCreateXMLUser";
            this.btCreateXMLUser.Size = new System.Drawing.Size(75, 23);
            this.btCreateXMLUser.TabIndex = 16;
            this.btCreateXMLUser.Text = "新  建";
            this.btCreateXMLUser.Click += new System.EventHandler(this.CreateXMLUser_Click);
            // 
            // btChangePassword
            // 
            this.btChangePassword.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btChangePassword.BackgroundImage")));
            this.btChangePassword.Location = new System.Drawing.Point(455, 208);
            this.btChangePassword.Name = "btChangePassword";
            this.btChangePassword.Size = new System.Drawing.Size(75, 23);
            this.btChangePassword.TabIndex = 19;
            this.btChangePassword.Text = "重置密码";
            this.btChangePassword.Click += new System.EventHandler(this.btChangePassword_Click);
            // 
            // pageMainPC
            // 
            this.pageMainPC.Controls.Add(this.ipaddDCOMMainPC);
            this.pageMainPC.Controls.Add(this.lbDCOMMainPC);
            this.pageMainPC.Controls.Add(this.rbDCOMMainPC);
            this.pageMainPC.Controls.Add(this.rbDCOMBackupPC);
            this.pageMainPC.Location = new System.Drawing.Point(4, 22);
            this.pageMainPC.Name = "pageMainPC";
            this.pageMainPC.Size = new System.Drawing.Size(617, 236);
            this.pageMainPC.TabIndex = 9;
            this.pageMainPC.Text = "主备切换配置";
            this.pageMainPC.UseVisualStyleBackColor = true;
            // 
            // ipaddDCOMMainPC
            // 
            this.ipaddDCOMMainPC.AllowInternalTab = false;
            this.ipaddDCOMMainPC.AutoHeight = true;
            this.ipaddDCOMMainPC.BackColor = System.Drawing.SystemColors.Window;
            this.ipaddDCOMMainPC.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipaddDCOMMainPC.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.ipaddDCOMMainPC.Location = new System.Drawing.Point(186, 100);
            this.ipaddDCOMMainPC.MinimumSize = new System.Drawing.Size(96, 21);
            this.ipaddDCOMMainPC.Name = "ipaddDCOMMainPC";
            this.ipaddDCOMMainPC.ReadOnly = false;
            this.ipaddDCOMMainPC.Size = new System.Drawing.Size(139, 21);
            this.ipaddDCOMMainPC.TabIndex = 12;
            this.ipaddDCOMMainPC.Text = "...";
            this.ipaddDCOMMainPC.TextChanged += new System.EventHandler(this.ipaddDCOMMainPC_TextChanged);
            // 
            // lbDCOMMainPC
            // 
            this.lbDCOMMainPC.AutoSize = true;
            this.lbDCOMMainPC.Location = new System.Drawing.Point(31, 103);
            this.lbDCOMMainPC.Name = "lbDCOMMainPC";
            this.lbDCOMMainPC.Size = new System.Drawing.Size(149, 12);
            this.lbDCOMMainPC.TabIndex = 11;
            this.lbDCOMMainPC.Text = "D-COM网关主用机器IP地址:";
            // 
            // rbDCOMMainPC
            // 
            this.rbDCOMMainPC.AutoSize = true;
            this.rbDCOMMainPC.Checked = true;
            this.rbDCOMMainPC.Location = new System.Drawing.Point(31, 27);
            this.rbDCOMMainPC.Name = "rbDCOMMainPC";
            this.rbDCOMMainPC.Size = new System.Drawing.Size(173, 16);
            this.rbDCOMMainPC.TabIndex = 9;
            this.rbDCOMMainPC.TabStop = true;
            this.rbDCOMMainPC.Text = "将D-COM网关设置为主用机器";
            this.rbDCOMMainPC.UseVisualStyleBackColor = true;
            this.rbDCOMMainPC.CheckedChanged += new System.EventHandler(this.rbDCOMMainPC_CheckedChanged);
            // 
            // rbDCOMBackupPC
            // 
            this.rbDCOMBackupPC.AutoSize = true;
            this.rbDCOMBackupPC.Location = new System.Drawing.Point(31, 65);
            this.rbDCOMBackupPC.Name = "rbDCOMBackupPC";
            this.rbDCOMBackupPC.Size = new System.Drawing.Size(173, 16);
            this.rbDCOMBackupPC.TabIndex = 10;
            this.rbDCOMBackupPC.Text = "将D-COM网关设置为备用机器";
            this.rbDCOMBackupPC.UseVisualStyleBackColor = true;
            this.rbDCOMBackupPC.CheckedChanged += new System.EventHandler(this.rbDCOMBackupPC_CheckedChanged);
            // 
            // c1fgOther
            // 
            this.c1fgOther.Controls.Add(this.cbIsLogXMLData);
            this.c1fgOther.Controls.Add(this.cbAutoBackup);
            this.c1fgOther.Controls.Add(this.groupBox1);
            this.c1fgOther.Controls.Add(this.btAutoUploadFileDir);
            this.c1fgOther.Controls.Add(this.txtAutoUploadFileDir);
            this.c1fgOther.Controls.Add(this.label1);
            this.c1fgOther.Controls.Add(this.cbAutoDnldManualMDTypeFile);
            this.c1fgOther.Location = new System.Drawing.Point(4, 22);
            this.c1fgOther.Name = "c1fgOther";
            this.c1fgOther.Padding = new System.Windows.Forms.Padding(3);
            this.c1fgOther.Size = new System.Drawing.Size(617, 236);
            this.c1fgOther.TabIndex = 6;
            this.c1fgOther.Text = "其他配置";
            this.c1fgOther.UseVisualStyleBackColor = true;
            this.c1fgOther.Click += new System.EventHandler(this.c1fgOther_Click);
            // 
            // cbIsLogXMLData
            // 
            this.cbIsLogXMLData.AutoSize = true;
            this.cbIsLogXMLData.Location = new System.Drawing.Point(55, 16);
            this.cbIsLogXMLData.Name = "cbIsLogXMLData";
            this.cbIsLogXMLData.Size = new System.Drawing.Size(102, 16);
            this.cbIsLogXMLData.TabIndex = 11;
            this.cbIsLogXMLData.Text = "记录XML流数据";
            this.cbIsLogXMLData.UseVisualStyleBackColor = true;
            this.cbIsLogXMLData.CheckedChanged += new System.EventHandler(this.cbIsLogXMLData_CheckedChanged);
            // 
            // cbAutoBackup
            // 
            this.cbAutoBackup.AutoSize = true;
            this.cbAutoBackup.Location = new System.Drawing.Point(55, 150);
            this.cbAutoBackup.Name = "cbAutoBackup";
            this.cbAutoBackup.Size = new System.Drawing.Size(72, 16);
            this.cbAutoBackup.TabIndex = 9;
            this.cbAutoBackup.Text = "自动备份";
            this.cbAutoBackup.UseVisualStyleBackColor = true;
            this.cbAutoBackup.CheckedChanged += new System.EventHandler(this.cbAutoBackup_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbFJYLSNum);
            this.groupBox1.Controls.Add(this.nudStoreDate);
            this.groupBox1.Controls.Add(this.cbStoreTime);
            this.groupBox1.Location = new System.Drawing.Point(6, 51);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(605, 91);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "历史文件保留天数";
            // 
            // cbFJYLSNum
            // 
            this.cbFJYLSNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFJYLSNum.FormattingEnabled = true;
            this.cbFJYLSNum.Location = new System.Drawing.Point(121, 26);
            this.cbFJYLSNum.Name = "cbFJYLSNum";
            this.cbFJYLSNum.Size = new System.Drawing.Size(121, 20);
            this.cbFJYLSNum.TabIndex = 5;
            this.cbFJYLSNum.Visible = false;
            this.cbFJYLSNum.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cbFJYLSNum_MouseDoubleClick);
            // 
            // nudStoreDate
            // 
            this.nudStoreDate.Location = new System.Drawing.Point(49, 27);
            this.nudStoreDate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudStoreDate.Name = "nudStoreDate";
            this.nudStoreDate.Size = new System.Drawing.Size(50, 21);
            this.nudStoreDate.TabIndex = 2;
            this.nudStoreDate.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.nudStoreDate.Leave += new System.EventHandler(this.nudStoreDate_Leave);
            // 
            // cbStoreTime
            // 
            this.cbStoreTime.AutoSize = true;
            this.cbStoreTime.Location = new System.Drawing.Point(49, 58);
            this.cbStoreTime.Name = "cbStoreTime";
            this.cbStoreTime.Size = new System.Drawing.Size(60, 16);
            this.cbStoreTime.TabIndex = 3;
            this.cbStoreTime.Text = "不限制";
            this.cbStoreTime.UseVisualStyleBackColor = true;
            this.cbStoreTime.CheckedChanged += new System.EventHandler(this.cbStoreTime_CheckedChanged);
            // 
            // btAutoUploadFileDir
            // 
            this.btAutoUploadFileDir.Location = new System.Drawing.Point(532, 197);
            this.btAutoUploadFileDir.Name = "btAutoUploadFileDir";
            this.btAutoUploadFileDir.Size = new System.Drawing.Size(32, 23);
            this.btAutoUploadFileDir.TabIndex = 8;
            this.btAutoUploadFileDir.Text = "...";
            this.btAutoUploadFileDir.UseVisualStyleBackColor = true;
            this.btAutoUploadFileDir.Click += new System.EventHandler(this.btAutoUploadFileDir_Click);
            // 
            // txtAutoUploadFileDir
            // 
            this.txtAutoUploadFileDir.Location = new System.Drawing.Point(166, 198);
            this.txtAutoUploadFileDir.Name = "txtAutoUploadFileDir";
            this.txtAutoUploadFileDir.Size = new System.Drawing.Size(356, 21);
            this.txtAutoUploadFileDir.TabIndex = 7;
            this.txtAutoUploadFileDir.Enter += new System.EventHandler(this.txtAutoUploadFileDir_Enter);
            this.txtAutoUploadFileDir.Validated += new System.EventHandler(this.txtAutoUploadFileDir_Validated);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(53, 201);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "自动上传文件目录:";
            // 
            // cbAutoDnldManualMDTypeFile
            // 
            this.cbAutoDnldManualMDTypeFile.AutoSize = true;
            this.cbAutoDnldManualMDTypeFile.Location = new System.Drawing.Point(55, 174);
            this.cbAutoDnldManualMDTypeFile.Name = "cbAutoDnldManualMDTypeFile";
            this.cbAutoDnldManualMDTypeFile.Size = new System.Drawing.Size(252, 16);
            this.cbAutoDnldManualMDTypeFile.TabIndex = 0;
            this.cbAutoDnldManualMDTypeFile.Text = "自动下载所有文件(包括手动下载类型文件)";
            this.cbAutoDnldManualMDTypeFile.UseVisualStyleBackColor = true;
            this.cbAutoDnldManualMDTypeFile.CheckedChanged += new System.EventHandler(this.cbAutoDnldManualMDTypeFile_CheckedChanged);
            // 
            // pageLogin
            // 
            this.pageLogin.Controls.Add(this.groupBox_CertPath);
            this.pageLogin.Controls.Add(this.groupBox_Login);
            this.pageLogin.Location = new System.Drawing.Point(4, 22);
            this.pageLogin.Name = "pageLogin";
            this.pageLogin.Size = new System.Drawing.Size(617, 236);
            this.pageLogin.TabIndex = 10;
            this.pageLogin.Text = "登录配置";
            this.pageLogin.UseVisualStyleBackColor = true;
            // 
            // groupBox_CertPath
            // 
            this.groupBox_CertPath.Controls.Add(this.textBox_CaCertPath);
            this.groupBox_CertPath.Controls.Add(this.button_CaCertPath);
            this.groupBox_CertPath.Controls.Add(this.label_CaCert);
            this.groupBox_CertPath.Controls.Add(this.textBox_SignKeyPath);
            this.groupBox_CertPath.Controls.Add(this.textBox_EncKeyPath);
            this.groupBox_CertPath.Controls.Add(this.button_SignKeyPath);
            this.groupBox_CertPath.Controls.Add(this.button_EncKeyPath);
            this.groupBox_CertPath.Controls.Add(this.label_EncKey);
            this.groupBox_CertPath.Controls.Add(this.label_SignKey);
            this.groupBox_CertPath.Controls.Add(this.textBox_SignCertPath);
            this.groupBox_CertPath.Controls.Add(this.textBox_EncCertPath);
            this.groupBox_CertPath.Controls.Add(this.button_SignCertPath);
            this.groupBox_CertPath.Controls.Add(this.button_EncCertPath);
            this.groupBox_CertPath.Controls.Add(this.label_EncCert);
            this.groupBox_CertPath.Controls.Add(this.label_SignCert);
            this.groupBox_CertPath.Location = new System.Drawing.Point(3, 72);
            this.groupBox_CertPath.Name = "groupBox_CertPath";
            this.groupBox_CertPath.Size = new System.Drawing.Size(605, 162);
            this.groupBox_CertPath.TabIndex = 17;
            this.groupBox_CertPath.TabStop = false;
            this.groupBox_CertPath.Text = "文件证书设置";
            // 
            // textBox_CaCertPath
            // 
            this.textBox_CaCertPath.Location = new System.Drawing.Point(106, 24);
            this.textBox_CaCertPath.Name = "textBox_CaCertPath";
            this.textBox_CaCertPath.Size = new System.Drawing.Size(356, 21);
            this.textBox_CaCertPath.TabIndex = 29;
            // 
            // button_CaCertPath
            // 
            this.button_CaCertPath.Location = new System.Drawing.Point(472, 23);
            this.button_CaCertPath.Name = "button_CaCertPath";
            this.button_CaCertPath.Size = new System.Drawing.Size(32, 23);
            this.button_CaCertPath.TabIndex = 30;
            this.button_CaCertPath.Text = "...";
            this.button_CaCertPath.UseVisualStyleBackColor = true;
            this.button_CaCertPath.Click += new System.EventHandler(this.button_CaCertPath_Click);
            // 
            // label_CaCert
            // 
            this.label_CaCert.AutoSize = true;
            this.label_CaCert.Location = new System.Drawing.Point(19, 27);
            this.label_CaCert.Name = "label_CaCert";
            this.label_CaCert.Size = new System.Drawing.Size(71, 12);
            this.label_CaCert.TabIndex = 28;
            this.label_CaCert.Text = "CA证书目录:";
            // 
            // textBox_SignKeyPath
            // 
            this.textBox_SignKeyPath.Location = new System.Drawing.Point(106, 104);
            this.textBox_SignKeyPath.Name = "textBox_SignKeyPath";
            this.textBox_SignKeyPath.Size = new System.Drawing.Size(356, 21);
            this.textBox_SignKeyPath.TabIndex = 23;
            // 
            // textBox_EncKeyPath
            // 
            this.textBox_EncKeyPath.Location = new System.Drawing.Point(106, 131);
            this.textBox_EncKeyPath.Name = "textBox_EncKeyPath";
            this.textBox_EncKeyPath.Size = new System.Drawing.Size(356, 21);
            this.textBox_EncKeyPath.TabIndex = 26;
            // 
            // button_SignKeyPath
            // 
            this.button_SignKeyPath.Location = new System.Drawing.Point(472, 103);
            this.button_SignKeyPath.Name = "button_SignKeyPath";
            this.button_SignKeyPath.Size = new System.Drawing.Size(32, 23);
            this.button_SignKeyPath.TabIndex = 24;
            this.button_SignKeyPath.Text = "...";
            this.button_SignKeyPath.UseVisualStyleBackColor = true;
            this.button_SignKeyPath.Click += new System.EventHandler(this.button_SignKeyPath_Click);
            // 
            // button_EncKeyPath
            // 
            this.button_EncKeyPath.Location = new System.Drawing.Point(472, 130);
            this.button_EncKeyPath.Name = "button_EncKeyPath";
            this.button_EncKeyPath.Size = new System.Drawing.Size(32, 23);
            this.button_EncKeyPath.TabIndex = 27;
            this.button_EncKeyPath.Text = "...";
            this.button_EncKeyPath.UseVisualStyleBackColor = true;
            this.button_EncKeyPath.Click += new System.EventHandler(this.button_EncKeyPath_Click);
            // 
            // label_EncKey
            // 
            this.label_EncKey.AutoSize = true;
            this.label_EncKey.Location = new System.Drawing.Point(19, 134);
            this.label_EncKey.Name = "label_EncKey";
            this.label_EncKey.Size = new System.Drawing.Size(83, 12);
            this.label_EncKey.TabIndex = 25;
            this.label_EncKey.Text = "加密证书密钥:";
            // 
            // label_SignKey
            // 
            this.label_SignKey.AutoSize = true;
            this.label_SignKey.Location = new System.Drawing.Point(19, 107);
            this.label_SignKey.Name = "label_SignKey";
            this.label_SignKey.Size = new System.Drawing.Size(83, 12);
            this.label_SignKey.TabIndex = 22;
            this.label_SignKey.Text = "签名证书密钥:";
            // 
            // textBox_SignCertPath
            // 
            this.textBox_SignCertPath.Location = new System.Drawing.Point(106, 51);
            this.textBox_SignCertPath.Name = "textBox_SignCertPath";
            this.textBox_SignCertPath.Size = new System.Drawing.Size(356, 21);
            this.textBox_SignCertPath.TabIndex = 17;
            // 
            // textBox_EncCertPath
            // 
            this.textBox_EncCertPath.Location = new System.Drawing.Point(106, 78);
            this.textBox_EncCertPath.Name = "textBox_EncCertPath";
            this.textBox_EncCertPath.Size = new System.Drawing.Size(356, 21);
            this.textBox_EncCertPath.TabIndex = 20;
            // 
            // button_SignCertPath
            // 
            this.button_SignCertPath.Location = new System.Drawing.Point(472, 50);
            this.button_SignCertPath.Name = "button_SignCertPath";
            this.button_SignCertPath.Size = new System.Drawing.Size(32, 23);
            this.button_SignCertPath.TabIndex = 18;
            this.button_SignCertPath.Text = "...";
            this.button_SignCertPath.UseVisualStyleBackColor = true;
            this.button_SignCertPath.Click += new System.EventHandler(this.button_SignCertPath_Click);
            // 
            // button_EncCertPath
            // 
            this.button_EncCertPath.Location = new System.Drawing.Point(472, 77);
            this.button_EncCertPath.Name = "button_EncCertPath";
            this.button_EncCertPath.Size = new System.Drawing.Size(32, 23);
            this.button_EncCertPath.TabIndex = 21;
            this.button_EncCertPath.Text = "...";
            this.button_EncCertPath.UseVisualStyleBackColor = true;
            this.button_EncCertPath.Click += new System.EventHandler(this.button_EncCertPath_Click);
            // 
            // label_EncCert
            // 
            this.label_EncCert.AutoSize = true;
            this.label_EncCert.Location = new System.Drawing.Point(19, 81);
            this.label_EncCert.Name = "label_EncCert";
            this.label_EncCert.Size = new System.Drawing.Size(83, 12);
            this.label_EncCert.TabIndex = 19;
            this.label_EncCert.Text = "加密证书目录:";
            // 
            // label_SignCert
            // 
            this.label_SignCert.AutoSize = true;
            this.label_SignCert.Location = new System.Drawing.Point(19, 54);
            this.label_SignCert.Name = "label_SignCert";
            this.label_SignCert.Size = new System.Drawing.Size(83, 12);
            this.label_SignCert.TabIndex = 16;
            this.label_SignCert.Text = "签名证书目录:";
            // 
            // groupBox_Login
            // 
            this.groupBox_Login.Controls.Add(this.radioButton_UseWithOutCert);
            this.groupBox_Login.Controls.Add(this.radioButton_UseEKey);
            this.groupBox_Login.Controls.Add(this.radioButton_UseCert);
            this.groupBox_Login.Location = new System.Drawing.Point(3, 10);
            this.groupBox_Login.Name = "groupBox_Login";
            this.groupBox_Login.Size = new System.Drawing.Size(605, 56);
            this.groupBox_Login.TabIndex = 15;
            this.groupBox_Login.TabStop = false;
            this.groupBox_Login.Text = "登录方式设置";
            // 
            // radioButton_UseWithOutCert
            // 
            this.radioButton_UseWithOutCert.AutoSize = true;
            this.radioButton_UseWithOutCert.Location = new System.Drawing.Point(207, 26);
            this.radioButton_UseWithOutCert.Name = "radioButton_UseWithOutCert";
            this.radioButton_UseWithOutCert.Size = new System.Drawing.Size(83, 16);
            this.radioButton_UseWithOutCert.TabIndex = 17;
            this.radioButton_UseWithOutCert.Text = "使用软加密";
            this.radioButton_UseWithOutCert.UseVisualStyleBackColor = true;
            this.radioButton_UseWithOutCert.CheckedChanged += new System.EventHandler(this.radioButton_Select_Click);
            // 
            // radioButton_UseEKey
            // 
            this.radioButton_UseEKey.AutoSize = true;
            this.radioButton_UseEKey.Checked = true;
            this.radioButton_UseEKey.Location = new System.Drawing.Point(21, 26);
            this.radioButton_UseEKey.Name = "radioButton_UseEKey";
            this.radioButton_UseEKey.Size = new System.Drawing.Size(71, 16);
            this.radioButton_UseEKey.TabIndex = 15;
            this.radioButton_UseEKey.TabStop = true;
            this.radioButton_UseEKey.Text = "使用EKEY";
            this.radioButton_UseEKey.UseVisualStyleBackColor = true;
            this.radioButton_UseEKey.Click += new System.EventHandler(this.radioButton_Select_Click);
            // 
            // radioButton_UseCert
            // 
            this.radioButton_UseCert.AutoSize = true;
            this.radioButton_UseCert.Location = new System.Drawing.Point(106, 26);
            this.radioButton_UseCert.Name = "radioButton_UseCert";
            this.radioButton_UseCert.Size = new System.Drawing.Size(95, 16);
            this.radioButton_UseCert.TabIndex = 16;
            this.radioButton_UseCert.Text = "使用文件证书";
            this.radioButton_UseCert.UseVisualStyleBackColor = true;
            this.radioButton_UseCert.CheckedChanged += new System.EventHandler(this.radioButton_Select_Click);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.gbDateTime_Format);
            this.panelBottom.Controls.Add(this.richInfo);
            this.panelBottom.Controls.Add(this.panelButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 262);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(628, 88);
            this.panelBottom.TabIndex = 1;
            // 
            // gbDateTime_Format
            // 
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMMDD2);
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMMDD);
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMD);
            this.gbDateTime_Format.Location = new System.Drawing.Point(0, 18);
            this.gbDateTime_Format.Name = "gbDateTime_Format";
            this.gbDateTime_Format.Size = new System.Drawing.Size(628, 30);
            this.gbDateTime_Format.TabIndex = 3;
            this.gbDateTime_Format.TabStop = false;
            this.gbDateTime_Format.Visible = false;
            // 
            // rbDateTimeYYYYMMDD2
            // 
            this.rbDateTimeYYYYMMDD2.AutoSize = true;
            this.rbDateTimeYYYYMMDD2.Location = new System.Drawing.Point(454, 11);
            this.rbDateTimeYYYYMMDD2.Name = "rbDateTimeYYYYMMDD2";
            this.rbDateTimeYYYYMMDD2.Size = new System.Drawing.Size(71, 16);
            this.rbDateTimeYYYYMMDD2.TabIndex = 2;
            this.rbDateTimeYYYYMMDD2.Text = "YYYYMMDD";
            this.rbDateTimeYYYYMMDD2.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMMDD2.Click += new System.EventHandler(this.rbDateTimeYYYYMMDD2_Click);
            // 
            // rbDateTimeYYYYMMDD
            // 
            this.rbDateTimeYYYYMMDD.AutoSize = true;
            this.rbDateTimeYYYYMMDD.Location = new System.Drawing.Point(274, 11);
            this.rbDateTimeYYYYMMDD.Name = "rbDateTimeYYYYMMDD";
            this.rbDateTimeYYYYMMDD.Size = new System.Drawing.Size(83, 16);
            this.rbDateTimeYYYYMMDD.TabIndex = 1;
            this.rbDateTimeYYYYMMDD.Text = "YYYY-MM-DD";
            this.rbDateTimeYYYYMMDD.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMMDD.Click += new System.EventHandler(this.rbDateTimeYYYYMMDD_Click);
            // 
            // rbDateTimeYYYYMD
            // 
            this.rbDateTimeYYYYMD.AutoSize = true;
            this.rbDateTimeYYYYMD.Location = new System.Drawing.Point(113, 11);
            this.rbDateTimeYYYYMD.Name = "rbDateTimeYYYYMD";
            this.rbDateTimeYYYYMD.Size = new System.Drawing.Size(71, 16);
            this.rbDateTimeYYYYMD.TabIndex = 0;
            this.rbDateTimeYYYYMD.Text = "YYYY-M-D";
            this.rbDateTimeYYYYMD.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMD.Click += new System.EventHandler(this.rbDateTimeYYYYMD_Click);
            // 
            // richInfo
            // 
            this.richInfo.BackColor = System.Drawing.SystemColors.Info;
            this.richInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richInfo.Location = new System.Drawing.Point(0, 0);
            this.richInfo.Name = "richInfo";
            this.richInfo.ReadOnly = true;
            this.richInfo.Size = new System.Drawing.Size(628, 48);
            this.richInfo.TabIndex = 1;
            this.richInfo.Text = "提示信息";
            // 
            // panelButton
            // 
            this.panelButton.Controls.Add(this.btnCancel);
            this.panelButton.Controls.Add(this.btnOk);
            this.panelButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButton.Location = new System.Drawing.Point(0, 48);
            this.panelButton.Name = "panelButton";
            this.panelButton.Size = new System.Drawing.Size(628, 40);
            this.panelButton.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCancel.BackgroundImage")));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(377, 16);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取  消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOk.BackgroundImage")));
            this.btnOk.Location = new System.Drawing.Point(177, 16);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "确  定";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pageServer
            // 
            this.pageServer.Controls.Add(this.gridServer);
            this.pageServer.Location = new System.Drawing.Point(4, 21);
            this.pageServer.Name = "pageServer";
            this.pageServer.Size = new System.Drawing.Size(561, 192);
            this.pageServer.TabIndex = 3;
            this.pageServer.Text = "服务器配置";
            // 
            // gridServer
            // 
            this.gridServer.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.gridServer.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.gridServer.ColumnInfo = "10,1,0,0,0,75,Columns:";
            this.gridServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridServer.ExtendLastCol = true;
            this.gridServer.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.gridServer.Location = new System.Drawing.Point(0, 0);
            this.gridServer.Name = "gridServer";
            this.gridServer.Rows.DefaultSize = 17;
            this.gridServer.Size = new System.Drawing.Size(561, 192);
            this.gridServer.StyleInfo = resources.GetString("gridServer.StyleInfo");
            this.gridServer.TabIndex = 0;
            this.gridServer.Tree.LineColor = System.Drawing.Color.Transparent;
            this.gridServer.AfterSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.gridServer_AfterSelChange);
            this.gridServer.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridServer_BeforeEdit);
            this.gridServer.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridServer_AfterEdit);
            this.gridServer.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.gridServer_ValidateEdit);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(347, 93);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(245, 48);
            this.label2.TabIndex = 14;
            this.label2.Text = "说明：\r\n由于网关传输机制的原因，在满足网络相关指\r\n标参数和稳定的情况下，网关的实际传输速率\r\n可能会比填写的速率稍快。";
            // 
            // frmManageConfig
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(793, 368);
            this.Controls.Add(this.panelPage);
            this.Controls.Add(this.splitterTree);
            this.Controls.Add(this.panelTree);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmManageConfig";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "配置";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConfigDialog_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmManageConfigNew_FormClosing);
            this.Load += new System.EventHandler(this.frmManageConfig_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmManageConfig_KeyDown);
            this.panelTree.ResumeLayout(false);
            this.panelPage.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.tabConfig.ResumeLayout(false);
            this.pageInst.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).EndInit();
            this.pageBizFile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgBizFile)).EndInit();
            this.pageAnnounce.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgAnnounce)).EndInit();
            this.pageConfigNet.ResumeLayout(false);
            this.pageConfigNet.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.pageXMLUI.ResumeLayout(false);
            this.pageMainPC.ResumeLayout(false);
            this.pageMainPC.PerformLayout();
            this.c1fgOther.ResumeLayout(false);
            this.c1fgOther.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudStoreDate)).EndInit();
            this.pageLogin.ResumeLayout(false);
            this.groupBox_CertPath.ResumeLayout(false);
            this.groupBox_CertPath.PerformLayout();
            this.groupBox_Login.ResumeLayout(false);
            this.groupBox_Login.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.gbDateTime_Format.ResumeLayout(false);
            this.gbDateTime_Format.PerformLayout();
            this.panelButton.ResumeLayout(false);
            this.pageServer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridServer)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
		
        #region 对应配置对象的各种事件处理方法

		private void tvwConfig_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// The node text is the selector. It must match the strings in initConfigTreeForm
			// character for character.
			string strText = e.Node.Text;
				if (strText == "分组接口")
				{
					this.tabConfig.SelectedTab = this.pageInst;
					richInfo.Text = "配置分组接口目录";
                    this.gbDateTime_Format.Visible = false;
					// CGlobalDefine.strChmIndex picks the help topic that F1 opens through
					// frmManageConfig_KeyDown.
					CGlobalDefine.strChmIndex = "分组接口";

				}
				else if (strText == "数据文件")
				{
					this.tabConfig.SelectedTab = this.pageBizFile;
					richInfo.Text = "配置数据文件目录";
                    // Loads the stored date-folder format into the radio buttons each time the
                    // page is opened. The shared format box is shown only for the data-file and
                    // announcement pages.
                    rbDateTimeFocus();
                    this.gbDateTime_Format.Visible = true;
					CGlobalDefine.strChmIndex = "数据文件";

				}
				else if (strText == "公告文件")
				{
					this.tabConfig.SelectedTab = this.pageAnnounce;
					richInfo.Text = "配置公告文件目录";
                    rbDateTimeFocus();
                    this.gbDateTime_Format.Visible = true;
					CGlobalDefine.strChmIndex = "公告文件";

				}
				else if (strText == "网络配置")
				{
					this.tabConfig.SelectedTab = this.pageConfigNet;
					richInfo.Text = "D-COM主站服务器IP地址";
                    this.gbDateTime_Format.Visible = false;
					CGlobalDefine.strChmIndex = "网络配置";

				}
				else if (strText == "XML流接口配置")
				{
					// This branch does not set strChmIndex, so F1 keeps whichever help topic was
					// set last.
					this.tabConfig.SelectedTab = this.pageXMLUI;
					richInfo.Text = "XML接口用户系统标识(AppIdr)配置";
                    this.gbDateTime_Format.Visible = false;

				}
				else if (strText == "主备切换配置")
				{
					this.tabConfig.SelectedTab = this.pageMainPC;
					richInfo.Text = "D-COM网关主用机器与备用机器切换相关配置";
                    this.gbDateTime_Format.Visible = false;

				}
				else if (strText == "其他配置")
				{
					this.tabConfig.SelectedTab = this.c1fgOther;
					richInfo.Text = "其他配置";
                    this.gbDateTime_Format.Visible = false;
					CGlobalDefine.strChmIndex = "其他配置";

				}
                else if (strText == "登录配置")
                {
					this.tabConfig.SelectedTab = this.pageLogin;
					richInfo.Text = "登录配置";
                    this.gbDateTime_Format.Visible = false;
					CGlobalDefine.strChmIndex = "登录配置";
                }
		}


		private void gridBCOM_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridBCOM_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridBCOM_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			// The row number of the new selection picks the hint text. Row 0 is the header and
			// falls to the default text.
			switch(e.NewRange.r1)
			{
				case 1:
					richInfo.Text = "目录配置";
					break;
				case 2:
					richInfo.Text = "设置存放深交所指令库的目录";
					break;
				case 3:
					richInfo.Text = "设置存放深交所状态库的目录";
					break;
				case 4:
					richInfo.Text = "设置存放B-COM业务其他文件的目录";
					break;
				default:					
					richInfo.Text = "提示信息";
					break;
			}
		}

		private void gridServer_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			int row=e.Row;
			// Only row 2 of the server grid gets a fixed two-choice combo list. Clearing ComboList
			// on every other row keeps the list from carrying over to cells edited later in the
			// same column.
			if (row==2)
			{
				this.gridServer.Cols[e.Col].ComboList="正常模式|测试模式";
			}
			else
				this.gridServer.Cols[e.Col].ComboList=null;
		}

		private void gridServer_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			switch(e.NewRange.r1)
			{
				case 1:
					richInfo.Text = "连接服务器的模式";
					break;
				case 2:
					richInfo.Text = "选择正式模式或测试模式";
					break;
				default:					
					richInfo.Text = "提示信息";
					break;
			}
			// Columns are resized after each selection so the hint change and cell contents stay
			// readable.
			gridServer.AutoSizeCols();
		}

		private void gridFJY_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}


		private void gridFJY_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{   
		}


		private void gridLocal_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
            // The combo list is chosen by row here, whereas c1fgInstGroup_BeforeEdit sets it by
            // column. The designer wires c1fgInstGroup_BeforeEdit to the grouping grid.
            switch (e.Row)
            {
                case 2:
                    // A ComboList of "..." gives the cell an ellipsis button only. "|..." gives a
                    // free text field plus the button.
                    this.c1fgInstGroup.Cols[e.Col].ComboList = "...";
                    break;
                case 5:
                    this.c1fgInstGroup.Cols[e.Col].ComboList = "|...";
                    break;
                case 6:
                    this.c1fgInstGroup.Cols[e.Col].ComboList = "|...";
                    break;
                default:
                    this.c1fgInstGroup.Cols[e.Col].ComboList = null;
                    break;
            }
		}


		private void gridLocal_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
		}


		private void gridFJY_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			switch(e.NewRange.r1)
			{
				case 1:
					richInfo.Text = "文件配置";
					break;
				case 2:
					richInfo.Text = "设置非交易委托库目录，文件名为自动添加！";
					break;
				case 3:
					richInfo.Text = "设置非交易回报库文件，文件名为自动添加！";
					break;
				case 4:
					richInfo.Text = "目录配置";
					break;
				case 5:
					richInfo.Text = "设置存放非交易业务其他文件的目录";
					break;
				default:					
					richInfo.Text = "提示信息";
					break;
			}
		}


		private void gridServer_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		/// <summary>
		/// 辅助函数
		/// 根据grid中的配置名得到配置对应所在行的index
		/// </summary>
		/// <param name="name">配置名</param>
		/// <param name="grid">要取得行号的grid</param> 
		/// <returns>对应的行号</returns>
		private int getGridLine(string name, C1.Win.C1FlexGrid.C1FlexGrid grid)
		{				
			// Only the rows currently on screen, TopRow to BottomRow, are searched. A name in a
			// scrolled-off row is not found.
			for(int l = grid.TopRow; l <= grid.BottomRow; l++)
			{
				// The comparison is exact and case-sensitive against column 0. -1 means no visible
				// row matched.
				if(name.Equals(grid[l, 0]))
					return l;
			}
			return -1;
		}


		private void gridServer_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
		}


		private void gridMainJSSJ_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			switch(e.NewRange.r1)
			{
				case 1:
					richInfo.Text = "目录配置";
					break;
				case 2:
					richInfo.Text = "设置存放深交所对帐库的目录";
					break;
				case 3:
					richInfo.Text = "设置存放深交所资金库的目录";
					break;
				case 4:
					richInfo.Text = "设置存放深交所股份库的目录";
					break;
				case 5:
					richInfo.Text = "设置存放深交所统计库的目录";
					break;
				case 6:
					richInfo.Text = "功能配置";
					break;
				case 7:
					richInfo.Text = "设置是否自动上传文件";
					break;
				default:					
					richInfo.Text = "提示信息";
					break;
			}
		}


		private void gridMainJSSJ_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}


		private void gridMainJSSJ_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

        // 选项页集合发生变化时，选择树条件变化
		private void tabConfig_SelectedIndexChanged(object sender, System.EventArgs e)
		{
                // Each tab maps to a tree child by index. Setting SelectedNode fires
                // tvwConfig_AfterSelect, which selects the same tab again and updates the hint
                // text.
                if(tabConfig.SelectedTab==pageInst)
				    tvwConfig.SelectedNode=tvwConfig.Nodes[0].Nodes[0];
				if(tabConfig.SelectedTab==pageBizFile)
					tvwConfig.SelectedNode=tvwConfig.Nodes[0].Nodes[1];
				if(tabConfig.SelectedTab==pageAnnounce)
					tvwConfig.SelectedNode=tvwConfig.Nodes[0].Nodes[2];
				if(tabConfig.SelectedTab==pageConfigNet)
					tvwConfig.SelectedNode=tvwConfig.Nodes[0].Nodes[3];
				if (tabConfig.SelectedTab==pageXMLUI)
					tvwConfig.SelectedNode=tvwConfig.Nodes[0].Nodes[4];
				if (tabConfig.SelectedTab==pageMainPC)
					tvwConfig.SelectedNode=tvwConfig.Nodes[0].Nodes[5];
				if(tabConfig.SelectedTab==c1fgOther)
					tvwConfig.SelectedNode=tvwConfig.Nodes[0].Nodes[6];
                if (tabConfig.SelectedTab == pageLogin)
                    tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[7];
		}


		private void gridBCOM_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
		}

		private void gridBCOM_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}


		private void gridFJY_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridFJY_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
		}

		private void gridMainJSSJ_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{	
		}

		private void gridMainJSSJ_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
		}

        /// <summary>
        /// 添加一个XML流接口用户配置到用户配置树中
        /// </summary>
        private void addXMLUserToXMLUserTag(EtyXMLSTRMUIUser _xmlUser)
        {
            ListViewItem lvXMLStrmItem = new ListViewItem(new string[] { _xmlUser.UserName, _xmlUser.Description });
			lvXMLStrmItem.Tag = _xmlUser;
			this.lvXMLUser.Items.Add(lvXMLStrmItem);
        }

        /// <summary>
        /// 向分组配置列表中添加一条分组配置
        /// </summary>
        /// <param name="_instGroupValue">要添加的指令分组配置的值对象</param>
        /// <returns></returns>
        private int addInstGroupToInstTag(EtyInstGroupInfo _instGroupValue)
        {
            // Appended rows always land after "00", which initInstTag placed at row 1.
            int rowInsert = this.c1fgInstGroup.Rows.Count;
            this.c1fgInstGroup.Rows.Add();
            this.c1fgInstGroup.Rows[rowInsert][0] = _instGroupValue.GroupName;
            this.c1fgInstGroup.Rows[rowInsert][1] = _instGroupValue.GroupPath;
            this.c1fgInstGroup.Rows[rowInsert][4] = _instGroupValue.Description;
            this.c1fgInstGroup.Rows[rowInsert][5] = _instGroupValue.DBF;
            this.c1fgInstGroup.Rows[rowInsert][2] = EtyLSNumPrefix.ConvertLSValueToString(_instGroupValue.LSPrefix);
            this.c1fgInstGroup.Rows[rowInsert][3] = _instGroupValue.IsCheckInst;
            this.c1fgInstGroup.Rows[rowInsert].UserData = _instGroupValue;
            // New rows get the same Frozen DBF style as loaded rows. "00" is never created here,
            // so only column 5 is styled.
            C1.Win.C1FlexGrid.CellRange cr = c1fgInstGroup.GetCellRange(rowInsert, 5);
            cr.Style = c1fgInstGroup.Styles["Frozen"];
            // Always returns 0. The caller ignores the value.
            return 0;
        }

		/// <summary>
		/// Keyed by group path, not by name, both when loaded and when rebuilt in updateData.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, EtyInstGroupInfo> instGroupInfo;

		private string bizFileDir;
		private string announceFileDir;

		private bool autoDnldMDTypeFile;
		private int storeFileDateCount;
		private string istUploadFileDir;
		private int recvRate;
		private int sendRate;
		private bool userEKey;
		private int certMode;
		private string caCertPath;
		private string signCertPath;
		private string encCertPath;
		private string signKeyPath;
		private string encKeyPath;
		private bool autoBackup;
		private string autoUploadFileDir;
		/// <summary>
		/// 根据C1FlexGrid中数据存于本地变量中
		/// </summary>
		private void updateData()
		{
			// The list is rebuilt from the ListView on every call. Items added, removed or
			// replaced in the view show up only after this runs.
			xmlStrmUIUsers = new List<EtyXMLSTRMUIUser>();
            foreach (ListViewItem lvItem in this.lvXMLUser.Items)
            {
                xmlStrmUIUsers.Add(lvItem.Tag as EtyXMLSTRMUIUser);
            }

			//修改分组接口配置项
			C1.Win.C1FlexGrid.RowCollection rows = this.c1fgInstGroup.Rows;			
            instGroupInfo = new Dictionary<string, EtyInstGroupInfo>();
			// Starts at 1 to skip the header row.
			for(int index = 1; index < rows.Count; index++)
			{
				EtyInstGroupInfo instGroup = new EtyInstGroupInfo();
				instGroup.GroupName = rows[index][0] as string;
                // 对分组配置项中的路径进行规范化，确保不以'/','\\'结束
                instGroup.GroupPath = Path.GetDirectoryName(Path.Combine((rows[index][1] as string).TrimEnd(new char[] { '\\', '/' }), "xx.xx"));
				instGroup.Description = rows[index][4] as string;
                instGroup.DBF = rows[index][5] as string;
				instGroup.LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue(rows[index][2] as string);
				// The unboxing cast needs column 3 to hold a bool. Both row builders store
				// IsCheckInst there.
				instGroup.IsCheckInst = (bool)rows[index][3];

                // If two rows end up with the same path after normalising, the later row
                // overwrites the earlier one. validateData checks duplicate paths only on the raw
                // cell text.
                instGroupInfo[instGroup.GroupPath] = instGroup;
			}

            
			// Same normalisation as the group paths. "E:\biz/" becomes "E:\biz".
			bizFileDir = Path.GetDirectoryName(Path.Combine((c1fgBizFile.Rows[1][0] as string).TrimEnd(new char[] { '\\', '/' }), "xx.xx"));
			announceFileDir = Path.GetDirectoryName(Path.Combine((c1fgAnnounce.Rows[1][0] as string).TrimEnd(new char[] { '\\', '/' }), "xx.xx"));

			autoDnldMDTypeFile = this.cbAutoDnldManualMDTypeFile.Checked;
			// The checkbox wins over the up-down control: when it is checked, 0 is stored
			// regardless of the number shown.
			if (this.cbStoreTime.Checked)
			{
				storeFileDateCount = 0;
			}
			else
			{
                storeFileDateCount = (int)this.nudStoreDate.Value;
			}


            #region 获取显示日期格式
            // The stored strings are .NET custom date formats. On 1 March 2016, "yyyy-M-d" gives
            // 2016-3-1, "yyyy-MM-dd" gives 2016-03-01 and "yyyyMMdd" gives 20160301.
            if (rbDateTimeYYYYMD.Checked)
            {
                this.DateTimeFormatShortDate = "yyyy-M-d";
            }
            else if (rbDateTimeYYYYMMDD.Checked)
            {
                this.DateTimeFormatShortDate = "yyyy-MM-dd";
            }
            else if (rbDateTimeYYYYMMDD2.Checked)
            {
                this.DateTimeFormatShortDate = "yyyyMMdd";
            }
            #endregion
			
			

			// The normalisation is applied to the text box as typed. It drops trailing separators.
			autoUploadFileDir = Path.GetDirectoryName(Path.Combine(this.txtAutoUploadFileDir.Text.TrimEnd(new char[] { '\\', '/' }), "xx.xx"));

			this.autoBackup = this.cbAutoBackup.Checked;
			
            // This maps the three radio buttons back to the two stored values that
            // initOtherConfigTag decodes: file certificate = (true, 1), EKEY = (true, 0), soft
            // encryption = (false, certMode left unchanged).
            if (this.radioButton_UseCert.Checked || this.radioButton_UseEKey.Checked)
            {
                userEKey = true;
                if (this.radioButton_UseCert.Checked)
                {
                    this.certMode = 1; // 使用证书
                }
                if (this.radioButton_UseEKey.Checked)
                {
                    this.certMode = 0; // 使用EKEY硬件
                }
            }
            else
            {
                userEKey = false; // 不使用证书和使用EKEY
            }
			
            // All five certificate fields are normalised the same way as the directories, even
            // though SetCertTextBox fills them with file paths. For example, "C:\app\cer\ca.pem"
            // stays "C:\app\cer\ca.pem", because only the dummy "xx.xx" is removed.
            this.caCertPath = Path.GetDirectoryName(Path.Combine(this.textBox_CaCertPath.Text.TrimEnd(new char[] { '\\', '/' }), "xx.xx"));
			this.signCertPath = Path.GetDirectoryName(Path.Combine(this.textBox_SignCertPath.Text.TrimEnd(new char[] { '\\', '/' }), "xx.xx"));
			this.encCertPath = Path.GetDirectoryName(Path.Combine(this.textBox_EncCertPath.Text.TrimEnd(new char[] { '\\', '/' }), "xx.xx"));
			this.signKeyPath = Path.GetDirectoryName(Path.Combine(this.textBox_SignKeyPath.Text.TrimEnd(new char[] { '\\', '/' }), "xx.xx"));
			this.encKeyPath = Path.GetDirectoryName(Path.Combine(this.textBox_EncKeyPath.Text.TrimEnd(new char[] { '\\', '/' }), "xx.xx"));

			// int.Parse throws on empty or non-numeric text. The Validated handlers reset bad
			// input to "0". MaxLength 8 caps the value at 99,999,999, which fits in an int.
			this.sendRate = int.Parse(this.txtSendSpeed.Text);
			this.recvRate = int.Parse(this.txtRecvSpeed.Text);

			// The field list is cleared and refilled rather than replaced, so it always mirrors
			// the list box order.
			this.ipAddress.Clear();

			foreach(Object o in this.lbIPAddress.Items)
			{
				this.ipAddress.Add(o.ToString());
			}

			this.isLogXMLData = this.cbIsLogXMLData.Checked;
		}

		/// <summary>
		/// 处理退出系统
		/// </summary>
		private void handleExistProg()
		{	
			// Without changes there is nothing to save and no restart. The method then returns
			// silently and the dialog stays open.
			if(isDirty)
			{
				string msg = "您修改了配置，需要重新启动程序才能生效！现在就退出程序吗？";
				string caption = "退出程序确认！";
				MessageBoxButtons buttons = MessageBoxButtons.YesNo;
				DialogResult result;

				// 退出程序时的消息提示。如果为 Yes，保存配置并退出程序；否则什么也不做。
				result = MessageBox.Show( this, msg, caption, buttons, 
					System.Windows.Forms.MessageBoxIcon.Question , 
					MessageBoxDefaultButton.Button1 );
				if (result == DialogResult.Yes)
				{
					// updateData must run before saveConfigData, which writes the fields it fills,
					// not the controls.
					updateData();
					//写配置文件
					saveConfigData();
					
					//设置强制退出系统的标志
					parentWin.ForceQuitSystem = true;
					// A window disabled by this modal dialog ignores Close (Mono), so the dialog
					// closes first, without the unsaved-changes prompt, and the main window closes
					// when ShowDialog returns with ForceQuitSystem set; the whole application exits.
					this.isDirty = false;
					this.Close();
				}
			}
		}

		/// <summary>
		/// 将配置写入配置文件
		/// </summary>
		private void saveConfigData() // 将配置写入配置文件
		{
            // The setters only pass values on. The single SaveConfig call below writes them all at
            // once.
            this.ctlInterface.SetInstGroupInfo(this.instGroupInfo);
            this.ctlInterface.SetBizFileBaseDir(this.bizFileDir);
            this.ctlInterface.SetAnnounceFileBaseDir(this.announceFileDir);
            this.ctlInterface.SetAutoDnldMDTypeFile(this.autoDnldMDTypeFile);
            this.ctlInterface.SetStoreFileDateCount(this.storeFileDateCount);
            this.ctlInterface.SetAutoUploadFileDir(this.autoUploadFileDir);
            this.ctlInterface.SetAutoBackup(this.autoBackup);
           
            this.ctlInterface.SetUseEKey(this.userEKey);
            MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdateISTEkeyCfg(userEKey);
            // The date format goes straight onto the shared ConfigInfoXML instance, not through
            // ctlInterface. SaveConfig still persists it with the rest.
            this.config.DateTimeFormatShortDate = this.DateTimeFormatShortDate;
            this.ctlInterface.SetCertMode(this.certMode);
            this.ctlInterface.SetCaCertPath(this.caCertPath);
            this.ctlInterface.SetSignCertPath(this.signCertPath);
            this.ctlInterface.SetSignKeyPath(this.signKeyPath);
            this.ctlInterface.SetEncCertPath(this.encCertPath);
            this.ctlInterface.SetEncKeyPath(this.encKeyPath);
            this.ctlInterface.SetServerAddress(this.ipAddress);
            this.ctlInterface.SetSendRate(this.sendRate);
            this.ctlInterface.SetRecvRate(this.recvRate);
            this.ctlInterface.SetIsLogXMLData(this.isLogXMLData);
            this.ctlInterface.SetXMLStrmUIUserInfo(this.xmlStrmUIUsers);//保存XmlSTreamUI信息到文件里

            #region 增加主备切换配置
            // This comparison must run before IsDCOMMainPC is overwritten. IsBackupDCOMMainPCSXDBF
            // is set only when the role actually changes, and it takes the new main-PC state.
            if (this.rbDCOMMainPC.Checked != config.IsDCOMMainPC)
            {
                config.IsBackupDCOMMainPCSXDBF = this.rbDCOMMainPC.Checked;
            }
            if (this.rbDCOMMainPC.Checked)
            {
                config.IsDCOMMainPC = true;
            }
            else
            {
                config.IsDCOMMainPC = false;
                // The main-PC address is stored only in backup mode. In main mode the previously
                // stored address is left as it was.
                config.DCOMMainPCAddress = this.ipaddDCOMMainPC.Text;
            }
            #endregion

            // 保存
            ctlInterface.SaveConfig();
            
            // Logging comes after SaveConfig. Any logging failure is swallowed, so it can neither
            // undo the save nor stop the restart in handleExistProg.
            try
            {
                ILog logger = FileTaskManager.GetInstance().Logger;

                logger.PublishMsg(LogLevel.INFO, this.config.DisplayUserName + "用户修改并已经保存了配置信息");
                logger.PublishMsg(LogLevel.INFO, "新的配置信息输出如下:----------------------------");

                // The groups are logged from the config object as it stands after the save, not
                // from this form's dictionary.
                foreach (KeyValuePair<string, EtyInstGroupInfo> kvItem in this.config.Get_InstGroupInfoConfigValue())
                {
                    EtyInstGroupInfo instGroup = kvItem.Value;
                    logger.PublishMsg(LogLevel.INFO, instGroup.GroupName + "分组,路径:" + instGroup.GroupPath + ",描述:" + instGroup.Description 
                        + ",DBF数据库:" + instGroup.DBF + ",流水号首位标识符:" + EtyLSNumPrefix.ConvertLSValueToString(instGroup.LSPrefix) 
                        + ",是否检查流水号首位标识符:" + instGroup.IsCheckInst.ToString());
                }

                foreach (EtyXMLSTRMUIUser xmlUser in this.xmlStrmUIUsers)
                {
                    logger.PublishMsg(LogLevel.INFO, "XML流接口用户:" + xmlUser.UserName + ",描述:" + xmlUser.Description);
                }
                
                logger.PublishMsg(LogLevel.INFO, "可用IP地址列表:");
                foreach (Object o in this.ipAddress)
                {
                    logger.PublishMsg(LogLevel.INFO, o.ToString());
                }

                logger.PublishMsg(LogLevel.INFO, "数据文件目录:" + this.bizFileDir);
                logger.PublishMsg(LogLevel.INFO, "公告文件目录:" + this.announceFileDir);
                logger.PublishMsg(LogLevel.INFO, "是否自动下载所有文件:" + this.autoDnldMDTypeFile.ToString());
                logger.PublishMsg(LogLevel.INFO, "历史文件保留天数:" + this.storeFileDateCount);
                logger.PublishMsg(LogLevel.INFO, "业务终端上传文件目录:" + this.istUploadFileDir);
                logger.PublishMsg(LogLevel.INFO, "自动上传文件目录:" + this.autoUploadFileDir);
                logger.PublishMsg(LogLevel.INFO, "是否自动备份:" + this.autoBackup.ToString());
                logger.PublishMsg(LogLevel.INFO, "是否使用UseEKey:" + this.userEKey.ToString());
                string certModeName = "";
                // Any certMode other than 1 is logged as hardware EKEY, even when UseEKey is
                // false.
                if (this.certMode == 1)
                    certModeName = "文件证书";
                else
                    certModeName = "硬件EKEY";
                logger.PublishMsg(LogLevel.INFO, "EKey证书模式:" + certModeName);
                logger.PublishMsg(LogLevel.INFO, "CA证书路径:" + this.caCertPath);
                logger.PublishMsg(LogLevel.INFO, "签名证书路径:" + this.signCertPath);
                logger.PublishMsg(LogLevel.INFO, "加密证书路径:" + this.encCertPath);
                logger.PublishMsg(LogLevel.INFO, "签名证书密钥路径:" + this.signKeyPath);
                logger.PublishMsg(LogLevel.INFO, "加密证书密钥路径:" + this.encKeyPath);
                logger.PublishMsg(LogLevel.INFO, "发送速率:" + this.sendRate);
                logger.PublishMsg(LogLevel.INFO, "接收速率:" + this.recvRate);
                logger.PublishMsg(LogLevel.INFO, "记录XML流数据日志:" + this.isLogXMLData.ToString());
                logger.PublishMsg(LogLevel.INFO, "本DCOM网关是不是主用机器:" + this.config.IsDCOMMainPC.ToString());
                if (!this.config.IsDCOMMainPC)
                {
                    logger.PublishMsg(LogLevel.INFO, "DCOM主用机器IP地址:" + this.config.DCOMMainPCAddress);
                }
                logger.PublishMsg(LogLevel.INFO, "新的配置信息输出结束------------------------------");
            }
            catch(Exception)
            {
            }
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
            // An unchanged dialog closes without checks. The FormClosing prompt does not fire
            // either, because isDirty is false.
            if (!isDirty)
            {
                this.Close();
                return ;
            }

            // Validation runs only when something changed. On failure the dialog stays open with
            // the user's edits intact.
            if (!validateData())
            {
                return;
            }

            // Saving is always tied to a restart. If the user answers No in handleExistProg,
            // nothing is written and the dialog stays open.
            handleExistProg();
		}
        
        /// <summary>
        /// 对各个配置值进行有效性验证
        /// </summary>
        /// <returns></returns>
        private bool validateData()
        {
            #region 验证各分组是否重复
            // Every row is compared with every row, the header included. A pair fails when the
            // names differ and the paths match as text. A row against itself never fails, because
            // its names are equal.
            foreach (C1.Win.C1FlexGrid.Row drValue in this.c1fgInstGroup.Rows)
            {
                foreach (C1.Win.C1FlexGrid.Row dr in this.c1fgInstGroup.Rows)
                {
                    // Paths are compared exactly as typed, so "D:\a" and "D:\a\" count as
                    // different here.
                    if (string.Compare((dr[0] as string), (drValue[0] as string)) != 0 &&
                        string.Compare((dr[1] as string), (drValue[1] as string)) == 0)
                    {
                        MessageBox.Show(dr[0] + "分组与" + drValue[0] + "分组的分组目录重复，请重新选择一个不同的分组目录。", "分组目录重复", 
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                        return false;
                    }
                }
            }
            #endregion 验证各分组是否重复


            return true;
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Closing goes through frmManageConfigNew_FormClosing, which asks for confirmation
			// when isDirty is set.
			this.Close();
		}

		private void ConfigDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{}


		private void gridSSKH_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridSSKH_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			switch(e.NewRange.r1)
			{
				case 1:
					richInfo.Text = "文件配置";
					break;
				case 2:
					richInfo.Text = "设置实时开户委托库目录，文件名为自动添加！";
					break;
				case 3:
					richInfo.Text = "设置实时开户回报库目录，文件名为自动添加！";
					break;
				case 4:
					richInfo.Text = "目录配置";
					break;
				case 5:
					richInfo.Text = "设置存放实时开户业务其他文件的目录";
					break;
				default:					
					richInfo.Text = "提示信息";
					break;
			}		
		}

		private void gridSSKH_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridSSKH_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}


		private void gridSSKH_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
		}

		private void gridJSSJ3_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridJSSJ3_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			switch(e.NewRange.r1)
			{
				case 1:
					richInfo.Text = "目录配置";
					break;
				case 2:
					richInfo.Text = "设置存放代办股份转让STBDZ库的目录";
					break;
				case 3:
					richInfo.Text = "设置存放代办股份转让STBGF库的目录";
					break;
				case 4:
					richInfo.Text = "设置存放代办股份转让STBTJ库的目录";
					break;
				case 5:
					richInfo.Text = "设置存放代办股份转让STBDZZ库的目录";
					break;
				case 6:
					richInfo.Text = "设置存放代办股份转让STBGFZ库的目录";
					break;
				case 7:
					richInfo.Text = "设置存放代办股份转让STBTJZ库的目录";
					break;
				case 8:
					richInfo.Text = "设置存放代办股份转让STBBP库的目录";
					break;				
				default:					
					richInfo.Text = "提示信息";
					break;
			}		
		}


		private void gridJSSJ3_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}


		private void gridJSSJ3_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridJSSJ3_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
		}

		private void gridIST_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridIST_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			switch(e.NewRange.r1)
			{
				case 1:
					richInfo.Text = "文件配置";
					break;
				case 2:
					richInfo.Text = "设置资金交收上行库目录，文件名为自动添加！";
					break;
				case 3:
					richInfo.Text = "设置资金交收下行库文件，文件名为自动添加！";
					break;
				case 4:
					richInfo.Text = "目录配置";
					break;
				case 5:
					richInfo.Text = "设置存放资金交收业务其他文件的目录";
					break;
				default:					
					richInfo.Text = "提示信息";
					break;
			}		
		}

		private void gridIST_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}


		private void gridIST_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
		}

		private void gridIST_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
		{
		}

        /// <summary>
        /// 校验分组配置项的修改
        /// </summary>
        private void gridLocal_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // The name column accepts exactly two letters or digits, unique among all rows. Any
            // rejected value is replaced with the value captured before the edit.
            if (LVITEM_COL_INSTGROUPNAME_IDX == e.Col)
            {
                // The cell is read after the grid committed the edit. A null cell throws on
                // ToString.
                string inputGroupName = this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim();
                if (inputGroupName.Length != 2) // 组名必须为2位
                {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp; // 还原
                    MessageBox.Show("分组名必须为2个字符(字符可以是数字或英文)", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (!HelpTool.AllLetterDigitString(inputGroupName))
                {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp; // 还原
                    MessageBox.Show("组名必须是数字或者英文字母", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // The header row is in this loop too, so a name equal to the header caption
                    // counts as a duplicate.
                    foreach (C1.Win.C1FlexGrid.Row dr in this.c1fgInstGroup.Rows)
                    {
                        if (dr.Index == e.Row)
                        {
                            continue ;
                        }

                        if (string.Compare(dr[0] as string, inputGroupName) == 0)
                        {
                            this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp; // 还原
                            MessageBox.Show(inputGroupName + "分组名重复，请输入一个不同的分组名。", "分组名重复",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        }
                    }
                }
            }
            else if (LVITEM_COL_INSTGROUPPATH_IDX == e.Col)
            {
                // A typed group path must exist on disk and must differ from every other row's
                // path as text.
                string inputGroupDir = this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim();
                if (!Directory.Exists(inputGroupDir))
                {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp; // 还原
                    MessageBox.Show("分组目录不存在，请重新选择分组目录", "分组目录错误",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    foreach (C1.Win.C1FlexGrid.Row dr in this.c1fgInstGroup.Rows)
                    {
                        if (dr.Index == e.Row)
                        {
                            continue;
                        }

                        if (string.Compare((dr[1] as string), inputGroupDir) == 0)
                        {
                            this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp; // 还原
                            MessageBox.Show(inputGroupDir + "分组目录重复，请重新选择一个不同的分组目录。", "分组目录重复",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        }
                    }
                }
            }

            // Dirty is decided by text comparison with the pre-edit value. A rejected edit that
            // was restored to editTemp therefore leaves isDirty untouched.
            if (string.Compare(editTemp, this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim()) == 0)
            {
                // 未发生变化
            }
            else
            {
                // 发生了变化
                this.isDirty = true;
            }
        }

        private void gridLocal_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e) // 输入配置项的校验
        {
            // Only column 1 is checked here. Rows 5 and 6 are tested for an existing directory
            // before the edit is committed, and e.Cancel keeps the editor open.
            if (e.Col != 1)
            {
                return ;
            }

            switch (e.Row)
            {
                case 5: // 事后数据文件的目录
                    if (Directory.Exists(this.c1fgInstGroup.Editor.Text))
                    {
                        break;
                    }
                    else
                    {
                        MessageBox.Show("该目录不存在！");
                        e.Cancel = true;
                        break;
                    }
                case 6: // 流水号数据文件的目录
                    if (Directory.Exists(this.c1fgInstGroup.Editor.Text))
                    {
                        break;
                    }
                    else
                    {
                        MessageBox.Show("该目录不存在！");
                        e.Cancel = true;
                        break;
                    }
                default:
                    break;
            }
        }
        
        private void c1fgBizFile_Click(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// 单击某一个分组目录的按钮，选择目录
        /// </summary>
        private void c1fgInstGroup_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // The dialog result is not checked. Cancel leaves SelectedPath at its last value, and
            // only a non-empty path that differs from the cell is taken.
            this.folderBrowserDialog.ShowDialog();
            if ( (this.folderBrowserDialog.SelectedPath != "") &&
                ((this.c1fgInstGroup[e.Row, e.Col] as string) != this.folderBrowserDialog.SelectedPath) )
            {
                this.isDirty = true;
                // Cell values set in code do not raise AfterEdit, so the existence and duplicate
                // checks in gridLocal_AfterEdit do not run for picked folders.
                this.c1fgInstGroup[e.Row, e.Col] = this.folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// 业务数据文件搜索路径发生改变
        /// </summary>
        private void c1fgBizFile_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // "|..." allows typing and adds a folder button. The old value is captured so an
            // invalid directory can be restored in c1fgBizFile_AfterEdit.
            this.c1fgBizFile.Cols[e.Col].ComboList = "|...";         
            this.oldBizFileDir = this.c1fgBizFile.Rows[e.Row][e.Col] as string;
        }

        private void c1fgAnnounce_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            this.c1fgAnnounce.Cols[e.Col].ComboList = "|...";
            this.oldAnnoFileDir = this.c1fgAnnounce.Rows[e.Row][e.Col] as string;
        }

        private void c1fgBizFile_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            this.folderBrowserDialog.ShowDialog();
            // Same rule as the group picker: an empty or unchanged selection does nothing.
            if ((this.folderBrowserDialog.SelectedPath != "") &&
                ((this.c1fgBizFile[e.Row, e.Col] as string) != this.folderBrowserDialog.SelectedPath))
            {
                this.isDirty = true;
                this.c1fgBizFile[e.Row, e.Col] = this.folderBrowserDialog.SelectedPath;
            }
        }

        private void c1fgAnnounce_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            this.folderBrowserDialog.ShowDialog();
            if ((this.folderBrowserDialog.SelectedPath != "") &&
                ((this.c1fgAnnounce[e.Row, e.Col] as string) != this.folderBrowserDialog.SelectedPath))
            {
                this.isDirty = true;
                this.c1fgAnnounce[e.Row, e.Col] = this.folderBrowserDialog.SelectedPath;
            }
        }

        private void frmManageConfigNew_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, including Cancel. With unsaved changes, choosing Cancel in the
            // prompt keeps the dialog open.
            if (this.isDirty)
            {
                string msg = "您对配置做了修改，不保存就退出吗？";
                string caption = "请确认";
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

                if (MessageBox.Show(this, msg, caption, buttons, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign) == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

		private void btNewGroup_Click(object sender, System.EventArgs e)
		{
            // The grid is synced into instGroupInfo first, so the add dialog checks against the
            // current rows, including unsaved ones.
            this.updateData();

            frmAddInstGroup dlg = new frmAddInstGroup();
            dlg.InstGroupInfo = this.instGroupInfo;
			// Passes the prefixes already used so the dialog can offer only free ones.
			dlg.SelectedLSNum = GetSelectedLSNum();
            dlg.ShowDialog();
			if(dlg.SelectedResult)
			{
                this.addInstGroupToInstTag(dlg.InstGroupValue);
                this.isDirty = true;
			}
		}

        private void btDeleteGroup_Click(object sender, System.EventArgs e)
        {
            // Only the first row of the selection, r1, is considered. A multi-row selection
            // deletes one row.
            CellRange cr = this.c1fgInstGroup.Selection;
            if (!cr.IsValid)
            {
                MessageBox.Show("请选择要删除的实时指令分组行", "提示");
                return ;
            }

            // The system group "00" can never be removed.
            if ((this.c1fgInstGroup.Rows[cr.r1][0] as string) == "00")
            {
                MessageBox.Show("不能删除系统默认分组", "提示");
                return ;
            }

            string msg = "您确定要删除" + this.c1fgInstGroup.Rows[cr.r1][0] + "分组接口？";
            string caption = "删除指令分组！";
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;

            if (MessageBox.Show(this, msg, caption, buttons, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                this.c1fgInstGroup.Rows.Remove(cr.r1);
                this.isDirty = true;
            }
        }

        private void cbAutoDnldManualMDTypeFile_CheckedChanged(object sender, System.EventArgs e)
        {
            this.isDirty |= (this.cbAutoDnldManualMDTypeFile.Checked != this.autoDnldMDTypeFile);
        }

        private void c1fgOther_Click(object sender, EventArgs e)
        {
        }

        private void cbStoreTime_CheckedChanged(object sender, System.EventArgs e)
        {
            // This local shadows the field. The field keeps the value loaded at start and is used
            // only for comparison.
            int storeFileDateCount = 0;

            if (this.cbStoreTime.Checked)
            {
                this.nudStoreDate.Enabled = false;
                storeFileDateCount = 0;
            }
            else
            {
                this.nudStoreDate.Enabled = true;
                storeFileDateCount = (int)this.nudStoreDate.Value;
            }

            if (storeFileDateCount != this.storeFileDateCount)
            {
                this.isDirty = true;
            }
        }

        private void nudStoreDate_Leave(object sender, System.EventArgs e)
        {
            // The up-down value is compared when focus leaves the control, not on every change.
            if (this.nudStoreDate.Value != this.storeFileDateCount)
            {
                this.isDirty = true;
            }
        }

        private void btAutoUploadFileDir_Click(object sender, System.EventArgs e)
        {
            this.selectFolder.ShowDialog();
            // The path comparison ignores case, so choosing the same folder with different casing
            // is not a change.
            if ((!string.IsNullOrEmpty(this.selectFolder.SelectedPath)) &&
                (string.Compare(this.txtAutoUploadFileDir.Text.Trim(), this.selectFolder.SelectedPath, true) != 0))
            {
                this.isDirty = true;
                this.txtAutoUploadFileDir.Text = this.selectFolder.SelectedPath;
            }
        }

        private void c1fgInstGroup_CellChanged(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void c1fgInstGroup_ChangeEdit(object sender, EventArgs e)
        {
        }

        private void c1fgInstGroup_BeforeRowColChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
        }

        private void c1fgInstGroup_RowColChange(object sender, EventArgs e)
        {
        }

        private void c1fgInstGroup_BeforeSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
        }

        private void c1fgInstGroup_DoubleClick(object sender, EventArgs e)
        {
        }

        private void c1fgInstGroup_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void cbFJYLSNum_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

		private void c1fgInstGroup_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e) // 指令分组配置的编辑状态检查
		{
            // Column 1 of data rows gets a text field plus folder button. The header row is
            // excluded.
            if (e.Row != 0 && 1 == e.Col) // 分组目录所在列
            {
                this.c1fgInstGroup.Cols[e.Col].ComboList = "|...";
            }

            // Edits are blocked by cell value: any cell holding "00" or "系统分组" is read-only,
            // whatever its column.
            if ((this.c1fgInstGroup.Rows[e.Row][e.Col] as string) == "00")
            {
                this.richInfo.Text = "不能修改系统分组名";
                e.Cancel = true;
            }
            else if ((this.c1fgInstGroup.Rows[e.Row][e.Col] as string) == "系统分组")
            {
                this.richInfo.Text = "不能修改系统分组的注释";
                e.Cancel = true;
            }
            else if (LVITEM_COL_INSTDBF_IDX == e.Col)
            {
                this.richInfo.Text = "不能修改分组的数据库";
                e.Cancel = true;
            }
            else if (LVITEM_COL_INSTFJYLSBS_IDX == e.Col)
            {
                try
                {
                    // The current row's own prefix is removed from the used list, so it stays
                    // selectable in its own combo box.
                    List<LS_VALUE_TYPE> selected = this.GetSelectedLSNum();
                    LS_VALUE_TYPE lsType = EtyLSNumPrefix.ConvertStringToLSValue(c1fgInstGroup.Rows[e.Row][e.Col] as string);
                    selected.Remove(lsType);
                    List<string> nonSelectedLS = EtyLSNumPrefix.GetNonSelectedLSValue(selected);

                    // 添加流水号标识符到下拉列表中
                    this.cbFJYLSNum.Items.Clear();
                    foreach (string str in nonSelectedLS)
                    {
                        this.cbFJYLSNum.Items.Add(str);
                    }
                    this.cbFJYLSNum.SelectedItem = EtyLSNumPrefix.ConvertLSValueToString(lsType);
                }
                catch (Exception)
                {
                    FileTaskManager.GetInstance().Logger.PublishMsg(LogLevel.ERROR, "流水号错误，流水号值:" + c1fgInstGroup.Rows[e.Row][e.Col]);
                }
            }
            else
            {
                this.richInfo.Text = "配置分组接口目录";
            }

            // The value is captured even when the edit is cancelled above. A non-string cell, such
            // as the bool in column 3, captures null.
            this.editTemp = c1fgInstGroup.Rows[e.Row][e.Col] as string; // 保存编辑之前的合法数据
		}

        #region 获取已经选中的流水号
        private List<LS_VALUE_TYPE> GetSelectedLSNum()
        {
            List<LS_VALUE_TYPE> selected = new List<LS_VALUE_TYPE>();
            selected.Clear();
            // Row 0 is the header. Every data row contributes one prefix, duplicates included.
            for (int nRowIdx = 1; nRowIdx < this.c1fgInstGroup.Rows.Count; ++nRowIdx)
            {
                C1.Win.C1FlexGrid.Row drInstValue = this.c1fgInstGroup.Rows[nRowIdx];
                selected.Add(EtyLSNumPrefix.ConvertStringToLSValue(drInstValue[2] as string));
            }
            return selected;
        }
        #endregion 获取已经选中的流水号

        private void c1fgBizFile_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            string name = this.c1fgBizFile.Rows[e.Row][e.Col].ToString().Trim();
            // An invalid directory is replaced with the value captured in BeforeEdit. The dirty
            // check below still compares against the typed text, so a rejected edit also sets
            // isDirty.
            if (!Directory.Exists(name))
            {
                // 用户如果输入文件目录不存在，则还原
                this.c1fgBizFile.Rows[e.Row][e.Col] = this.oldBizFileDir;
                MessageBox.Show("数据文件目录不存在，请重新选择数据文件目录", "数据文件目录错误",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (string.Compare(this.oldBizFileDir, name) != 0)
            {
                this.isDirty = true;
            }
        }

        private void c1fgAnnounce_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            string name = this.c1fgAnnounce.Rows[e.Row][e.Col].ToString().Trim();
            if (!Directory.Exists(name))
            {
                this.c1fgAnnounce.Rows[e.Row][e.Col] = this.oldAnnoFileDir;
                MessageBox.Show("公告文件目录不存在，请重新选择公告文件目录", "公告文件目录错误",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (string.Compare(this.oldAnnoFileDir, name) != 0)
            {
                this.isDirty = true;
            }
        }
        /// <summary>
        /// 手动上传文件目录，如果输入目录不存在，则还原
        /// </summary>
        private void txtAutoUploadFileDir_Enter(object sender, EventArgs e)
        {
            // Captured on focus so Validated can put it back when the typed directory does not
            // exist.
            this.oldAutoUploadFileDir = this.txtAutoUploadFileDir.Text;
        }

        private void txtAutoUploadFileDir_Validated(object sender, EventArgs e)
        {
            // Only existence is checked. Folders picked through the button skip this handler until
            // the text box itself loses focus.
            if (!Directory.Exists(this.txtAutoUploadFileDir.Text.Trim()))
            {
                this.txtAutoUploadFileDir.Text = this.oldAutoUploadFileDir;
                MessageBox.Show("手动上传文件目录不存在，请重新选择数据文件目录", "手动上传文件目录错误",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void cbAutoBackup_CheckedChanged(object sender, EventArgs e)
        {
            this.isDirty |= (this.cbAutoBackup.Checked != this.autoBackup);
        }

        private void btAddIP_Click(object sender, EventArgs e)
        {
            frmAddIPAddress dlg = new frmAddIPAddress();

            dlg.ShowDialog();
            if (dlg.Action)
            {
                this.lbIPAddress.Items.Add(dlg.IPAddress);

                // The new address is selected so that the remove button acts on it by default.
                int index = this.lbIPAddress.Items.Count - 1;
                this.lbIPAddress.SelectedIndex = index;
                this.isDirty = true;
            }
        }

        private void btRemoveIP_Click(object sender, EventArgs e)
        {
            // At least one address is always kept. initNetTag selects index 0 at the next load and
            // needs one to exist.
            if (this.lbIPAddress.Items.Count <= 1)
            {
                MessageBox.Show("D-COM通信网关系统至少需要有一个IP地址", "禁止删除IP地址", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return ;
            }

            this.lbIPAddress.Items.Remove(this.lbIPAddress.SelectedItem); 
            // After a removal the selection goes back to the first address, which the guard above
            // guarantees exists.
            this.lbIPAddress.SelectedIndex = 0;
            this.isDirty = true;
        }

        private void txtSendSpeed_TextChanged(object sender, EventArgs e)
        {
            // Any keystroke marks the dialog dirty, even if the final value equals the loaded one.
            this.isDirty = true;
        }

        private void SendSpeedSettingsValidated(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Only digits are accepted. Anything else becomes "0", which the labels define as no
            // rate limit, and focus is returned to the box.
            if (!HelpTool.AllDigitString(tb.Text.Trim()))
            {
                MessageBox.Show("速率必须由数字组成", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                tb.Text = "0";
                tb.Focus();
                return ;
            }
        }

        private void RecvSpeedSettingsValidated(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (!HelpTool.AllDigitString(tb.Text.Trim()))
            {
                MessageBox.Show("速率必须由数字组成", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                tb.Text = "0";
                tb.Focus();
                return ;
            }
        }

        #region XML流接口配置
		/// <summary>
		/// 是否记录XML流接口XML数据
		/// </summary>
		private bool isLogXMLData = true;

		private void cbIsLogXMLData_CheckedChanged(object sender, EventArgs e)
		{
			this.isDirty |= (this.cbIsLogXMLData.Checked != this.isLogXMLData);
		}

		private void CreateXMLUser_Click(object sender, EventArgs e)
		{
			// The user list is synced from the ListView first, so the dialog checks new names
			// against the current, unsaved list.
			this.updateData();

			frmAddXMLUser dlg = new frmAddXMLUser();
			 dlg.XMLSTRMUIUsers = this.xmlStrmUIUsers;

			dlg.ShowDialog();
			if (dlg.SelectedResult)
			{
				this.addXMLUserToXMLUserTag(dlg.XmlStrmUIUser);
				this.isDirty = true;
			}
		}

        private void btDelXMLUser_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item is selected and index 0 is that item.
            ListView.SelectedListViewItemCollection itemsSelected = this.lvXMLUser.SelectedItems;
            if (itemsSelected.Count <= 0)
            {
                MessageBox.Show("请选择要删除的用户", "提示");
                return ;
            }

            string msg = "您确定要删除" + itemsSelected[0].SubItems[0].Text + "用户？";
            string caption = "删除用户！";
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;

            if (MessageBox.Show(this, msg, caption, buttons, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                this.lvXMLUser.Items.Remove(itemsSelected[0]);
                this.isDirty = true;
            }
        }
		
        private void btChangePassword_Click(object sender, EventArgs e)
        {
			// The list is synced before the selection check, so the dialog sees current users even
			// though it may never be shown.
			this.updateData();
            frmAddXMLUser dlg = new frmAddXMLUser();
			 dlg.XMLSTRMUIUsers = this.xmlStrmUIUsers;
            ListView.SelectedListViewItemCollection itemChanging = this.lvXMLUser.SelectedItems;
            if (itemChanging.Count <= 0)
            {
                MessageBox.Show("请选择要重置密码的用户", "提示");
                return ;
            }

            string userName = itemChanging[0].SubItems[0].Text;// 要修改的用户名
            dlg.UserChanging = userName;
            dlg.IsChangingPassword = true;
            dlg.ShowDialog();
            if (dlg.SelectedResult)
            {
                // The edited user is removed and re-added, so it moves to the end of the list.
                this.lvXMLUser.Items.Remove(itemChanging[0]);
                this.addXMLUserToXMLUserTag(dlg.XmlStrmUIUser);
                this.isDirty = true;
            }
        }
		#endregion

        #region 时间显示格式

        private void rbDateTimeFocus()
        {
            // Reads the shared config, not the form field, so an unsaved choice on this page is
            // reset to the stored format each time the page is reopened. An unknown or empty
            // stored value falls back to "yyyy-M-d".
            switch (ConfigInfoXML.GetInstance().DateTimeFormatShortDate)
            {
                case "yyyy-M-d":
                    this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-M-D(如：2016-3-1)";
                    this.rbDateTimeYYYYMD.Checked = true;
                    break;
                case "yyyy-MM-dd":
                    this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-MM-DD(如：2016-03-01)";
                    this.rbDateTimeYYYYMMDD.Checked = true;
                    break;
                case "yyyyMMdd":
                    this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYYMMD(如：20160301)";
                    this.rbDateTimeYYYYMMDD2.Checked = true;
                    break;
                default:
                    this.rbDateTimeYYYYMD.Checked = true;
                    break;
            }
        }

        private void rbDateTimeYYYYMD_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-M-D(如：2016-3-1)";
            this.isDirty = true;
        }

        private void rbDateTimeYYYYMMDD_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-MM-DD(如：2016-03-01)";
            this.isDirty = true;
        }

        private void rbDateTimeYYYYMMDD2_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYYMMD(如：20160301)";
            this.isDirty = true;
        }
        #endregion

        #region 主备机
        private void frmManageConfig_Load(object sender, EventArgs e)
        {
            // KeyPreview lets the form see F1 before the focused control does.
            this.KeyPreview = true;
        }

        private void frmManageConfig_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F1)
            {
                CGlobalDefine.ChmHelpSet(this);
            }
        }

        /// <summary>
        /// This fires for both the checked and unchecked transitions of the pair, so each switch
        /// runs both handlers. Their order decides the final visibility: the last handler to run
        /// wins.
        /// </summary>
        private void rbDCOMMainPC_CheckedChanged(object sender, EventArgs e)
        {
            this.isDirty = true;

			this.lbDCOMMainPC.Visible = false;
            this.ipaddDCOMMainPC.Visible = false;
        }

        private void rbDCOMBackupPC_CheckedChanged(object sender, EventArgs e)
        {
            this.isDirty = true;

            this.lbDCOMMainPC.Visible = true;
			this.ipaddDCOMMainPC.Visible = true;
        }

		private void ipaddDCOMMainPC_TextChanged(object sender, EventArgs e)
		{
			this.isDirty = true;
		}
		#endregion

        #region 登录设置
        private void radioButton_Select_Click(object sender, EventArgs e)
        {
            // This handler is wired to Click for the EKEY button and to CheckedChanged for the
            // other two. Only the event that arrives while the button is checked acts.
            RadioButton theButton = sender as RadioButton;
            if (theButton.Checked)
            {
                switch (theButton.Name)
                {
                    case "radioButton_UseEKey":
                        this.groupBox_CertPath.Visible = false;
                        this.radioButton_UseEKey.Checked = true;
                        this.isDirty = true;
                        break;
                    case "radioButton_UseCert":
                        this.radioButton_UseCert.Checked = true;
                        this.isDirty = true;
                        this.groupBox_CertPath.Visible = true;
                        break;
                    case "radioButton_UseWithOutCert":
                        this.radioButton_UseWithOutCert.Checked = true;
                        this.isDirty = true;
                        this.groupBox_CertPath.Visible = false;
                        break;
                }
            }
        }

        private void SetCertTextBox(TextBox _textBox, string _certName)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // The dialog opens in the "cer" folder under the application directory, with the
            // expected file name preselected.
            dlg.InitialDirectory = Application.StartupPath + "\\cer";
            dlg.FileName = Application.StartupPath + "\\cer\\" + _certName;
            dlg.Filter = "选择证书|*.pem;*.cer;*.key;";
            dlg.AddExtension = true;
            // The dialog accepts only an existing file. Cancel leaves the text box unchanged.
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _textBox.Text = dlg.FileName;
            }
        }

        private void button_CaCertPath_Click(object sender, EventArgs e)
        {
            // The dialog is marked dirty before the file dialog opens, so cancelling it still
            // counts as a change.
            this.isDirty = true;
            SetCertTextBox(this.textBox_CaCertPath, "ca.pem");
        }

        private void button_SignCertPath_Click(object sender, EventArgs e)
        {
            this.isDirty = true;
            SetCertTextBox(this.textBox_SignCertPath, "sign.pem");
        }

        private void button_EncCertPath_Click(object sender, EventArgs e)
        {
            this.isDirty = true;
            SetCertTextBox(this.textBox_EncCertPath, "enc.pem");
        }

        private void button_SignKeyPath_Click(object sender, EventArgs e)
        {
            this.isDirty = true;
            SetCertTextBox(this.textBox_SignKeyPath, "sign.key");
        }

        private void button_EncKeyPath_Click(object sender, EventArgs e)
        {
            this.isDirty = true;
            SetCertTextBox(this.textBox_EncKeyPath, "enc.key");
        }
        #endregion

        // 接收数据速率
		private void txtRecvSpeed_TextChanged(object sender, EventArgs e)
		{
			this.isDirty = true;
		}
        #endregion

    }
}

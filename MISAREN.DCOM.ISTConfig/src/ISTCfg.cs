/*
 * Keeps two encrypted XML configuration stores on disk, the account configuration at FilePath and
 * the operator rights at OperatorFile, each mirrored by a ".bak" copy, and loads them into the
 * shared static data sets cfgDataSet and cfgOperatorDataSet. The constructor runs Load, which
 * reads the primary file through a decrypting stream, falls back to the backup when that read
 * throws, and copies whichever file was read successfully over the missing or bad one. When
 * operator data is absent or has no OperatorRTGS rows, rights are rebuilt from the user list and
 * the enabled accounts, saved, and read back. The save methods write the primary file first and
 * then the backup. GetCfgDataSet hands out copies of both sets plus the step configuration lines,
 * and the lookup and id helpers lock cfgDataSet while scanning its Account and Bank tables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.Remoting.Messaging;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Common;
using MISAREN.Log;
using System.Timers;
namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg : MarshalByRefObject,IISTCfg
    {
        /// <summary>
        /// Primary encrypted account configuration file. Load, Save and SaveISTCfgDS also use this
        /// path with ".bak" appended as its backup copy.
        /// </summary>
        private string FilePath = DCOMSystemBizFlag.ConfigFileDir + "\\ISTCfg.dat";
        /// <summary>
        /// Operator rights file. Load, SaveOperator and SaveISTCfgOptDS pair it with OperatorFile +
        /// ".bak" in the same primary-and-backup way.
        /// </summary>
        private string OperatorFile = DCOMSystemBizFlag.ConfigFileDir + "\\ISTCfgOperator.dat";

        private static System.Timers.Timer dailyInitTimer;

        public const string Backup_String = "bk";


        /// <summary>
        /// Each construction reloads both stores from disk. Because cfgDataSet and
        /// cfgOperatorDataSet are static (the static GetCfgDataSet uses them), this refreshes the
        /// data seen by every instance. InitZDGDDB runs only after Load has filled the sets.
        /// </summary>
        public ISTCfg()
        {
            //如果没有加载过，则执行配置加载函数
            this.Load();
            InitZDGDDB();
        }
        
        /// <summary>
        /// 获取资金账户配置信息
        /// </summary>
        /// <returns></returns>
        public static EtySyncDCOMMainPC_AccountData GetCfgDataSet()
        {
            // Builds a snapshot. Each set is copied with DataSet.Copy under its own lock, so the
            // caller gets rows it can change without touching the shared sets. The two locks are
            // taken one after the other and never nested here.
            EtySyncDCOMMainPC_AccountData accountData = new EtySyncDCOMMainPC_AccountData();
            lock (cfgDataSet)
            {
                accountData.ISTCfgDS = cfgDataSet.Copy() as ISTCfgDataSet; ;
            }
            lock (cfgOperatorDataSet)
            {
                accountData.ISTCfgOptDS = cfgOperatorDataSet.Copy() as ISTCfgOperatorDataSet;
            }
            //如果存在凭证按钮对应表，则填充
            InitStepCfg();
            // InitStepCfg runs first, then StepCfgFile is opened for reading.
            // GlobalCrypt.getCrytReader wraps the stream, and each line read from it becomes one
            // entry of ISTStepCfg, in file order. An exception while opening or reading is not
            // caught here and reaches the caller.
            FileStream files = File.Open(StepCfgFile, FileMode.Open, FileAccess.Read);
            StreamReader sr = GlobalCrypt.getCrytReader(files);
            // Clearing first makes ISTStepCfg hold only the lines of the file, whatever the new
            // entity started with.
            accountData.ISTStepCfg.Clear();
            string tempLine = null;
            while ((tempLine = sr.ReadLine()) != null)
            {
                accountData.ISTStepCfg.Add(tempLine);
            }
            sr.Close();
            files.Close();
            return accountData;
        }
        #region 更新DCOM上资金账户和资金账户权限数据<序列化, 加密>
        /// <summary>
        /// 加载位于DCOM上的资金账户和资金账户权限数据<DataSet, XML, 解密>
        /// </summary>
        public void Load()
        {
            // The whole load runs inside this try. Any exception not handled by the inner catches,
            // such as a failure to open a backup file or an exception from Save, is logged below,
            // and Load returns with the data sets in whatever state they had reached.
            try
            {
                //更新基础数据装入时间
                GlobalBuffer.GetInstance().AccountCfgUpdateTime = DateTime.Now;
                //更新资金账户数据
                lock (cfgDataSet)
                {
                    // ReadXml adds the file's rows to whatever the set already holds, so the set
                    // is emptied first to keep a reload from stacking old and new rows.
                    cfgDataSet.Clear();
                    // Becomes true only when the primary file has been opened, decrypted and
                    // parsed. While it stays false, the backup path below is used.
                    bool isSuccess = false;
                    //read from local
                    FileInfo finfo = new FileInfo(FilePath);
                    // If neither file exists, Save writes the just-cleared set to both paths so
                    // the reads below have files to open. Save takes the cfgDataSet lock again,
                    // which the re-entrant C# lock allows on the same thread.
                    if (!File.Exists(FilePath) && !File.Exists(FilePath + ".bak"))
                    {
                        // if not exist either dat or .bak files,then save cfg dat 
                        this.Save();
                    }
                    //"ISTCfg.dat"
                    FileStream fs = null;
                    try
                    {
                        // Primary read chain: file stream, then decrypting CryptoStream, then
                        // XmlTextReader, then ReadXml. isSuccess is set only after every step has
                        // completed.
                        fs = File.Open(FilePath, FileMode.Open, FileAccess.Read);
                        CryptoStream csDecry = new CryptoStream(fs, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        XmlTextReader xtr = new XmlTextReader(csDecry);
                        cfgDataSet.ReadXml(xtr);
                        csDecry.Close();
                        fs.Close();
                        isSuccess = true;

                        //备用文件不存在时，从主用文件恢复
                        try
                        {
                            
                                // With the primary readable, a missing backup is recreated as a
                                // byte-for-byte copy of it. An existing backup is left as it is,
                                // even if its contents differ.
                                if (!File.Exists(FilePath + ".bak"))
                                {
                                    File.Copy(FilePath, FilePath + ".bak", true);
                                    logger.PublishMsg(LogLevel.LOG_WARN, true, "从主用文件恢复备用文件ISTCfg.dat.bak成功");
                                }
                          
                         
                            
                        }
                        catch (Exception e)
                        {
                            // A failed backup copy is only logged. The data already loaded from
                            // the primary stays in use.
                            logger.PublishMsg(LogLevel.LOG_ERROR, true, "从主用文件恢复备用文件ISTCfg.dat.bak失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                        }
                    }
                    catch (Exception ex)
                    {
                        // fs is still null when File.Open itself threw, so it is closed only if it
                        // was opened.
                        if (fs != null)
                        {
                            fs.Close();
                        }
                        logger.PublishMsg(LogLevel.LOG_ERROR, true, "加载ISTCfg.dat失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                    }
                    // Fallback path. The set is cleared again because a ReadXml that failed
                    // partway may have added part of the primary's rows.
                    if (!isSuccess)
                    {
                        cfgDataSet.Clear();
                        finfo = new FileInfo(FilePath + ".bak");
                        // If the backup is missing too, Save writes the current empty set to both
                        // files, which also replaces the unreadable primary with an empty
                        // configuration.
                        if (!finfo.Exists)
                        {
                            // if not exist .bak file,then save cfg dat 
                            this.Save();
                        }

                        // The backup is opened outside the inner try. If it cannot be opened, the
                        // exception reaches the outer catch, and the operator data below is not
                        // reloaded in this call.
                        FileStream fs2 = File.Open(FilePath + ".bak", FileMode.Open, FileAccess.Read);
                        CryptoStream csDecry = new CryptoStream(fs2, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        try
                        {
                            XmlTextReader xtr = new XmlTextReader(csDecry);
                            cfgDataSet.ReadXml(xtr);
                            csDecry.Close();
                            fs2.Close();
                        }
                        catch (Exception ex)
                        {
                            fs2.Close();
                            logger.PublishMsg(LogLevel.LOG_ERROR, true, "加载备份ISTCfg.dat.bak失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                            // If the backup cannot be parsed, Load ends here. The operator rights
                            // are not reloaded, and the account set keeps whatever the failed read
                            // left in it.
                            return;
                        }
                        //从备份文件恢复
                        try
                        {
                            // After a good backup read, the backup overwrites the primary so the
                            // next load reads a valid primary file directly.
                            File.Copy(FilePath + ".bak", FilePath, true);
                            logger.PublishMsg(LogLevel.LOG_WARN, true, "从备份文件恢复ISTCfg.dat成功");
                        }
                        catch (Exception e)
                        {
                            logger.PublishMsg(LogLevel.LOG_ERROR, true, "从备份文件恢复ISTCfg.dat失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                        }
                    }
                }//lock end

                //更新操作员权限数据
                lock (cfgOperatorDataSet)
                {
                    // The operator rights follow the same primary-then-backup scheme as the
                    // accounts. In addition, the rights are regenerated when both files are
                    // missing or when the OperatorRTGS table read has no rows.
                    cfgOperatorDataSet.Clear();
                    //read from local
                    FileInfo finfo = new FileInfo(OperatorFile);
                    // With no files at all, initOperatorRights builds the rights from the user
                    // list and SaveOperator writes them to both files. The set is then emptied so
                    // the read that follows loads the file instead of adding its rows a second
                    // time.
                    if (!File.Exists(OperatorFile) && !File.Exists(OperatorFile + ".bak"))
                    {
                        //文件不存在，包括.bak,则初始化	
                        initOperatorRights();
                        SaveOperator();
                        cfgOperatorDataSet.Clear();// 必须clear，否则，文件中会存在一个oerator_table
                        logger.PublishMsg(LogLevel.LOG_INFO, false, "资金账户权限文件不存在，重新初始化资金账户权限数据");
                    }

                    FileStream fs = null;
                    try
                    {
                        // On success this block ends with return, so the backup fallback below
                        // runs only when reading the primary, or rebuilding from it, threw an
                        // exception.
                        fs = File.Open(OperatorFile, FileMode.Open, FileAccess.Read);
                        CryptoStream csDecry = new CryptoStream(fs, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        XmlTextReader xtr = new XmlTextReader(csDecry);
                        cfgOperatorDataSet.ReadXml(xtr);
                        csDecry.Close();
                        fs.Close();
                        //检查RTGS资金账户勾单权限表是否存在，不存在则重新通过加载资金账户表和用户表初始化
                        if (0 >= cfgOperatorDataSet.OperatorRTGS.Rows.Count)//不存在RTGS资金账户数据
                        {
                            // A file with no OperatorRTGS rows (0 >= Count) gets only that table
                            // regenerated from the users and enabled accounts. The OperatorInquire
                            // and OperatorVoucher rows already read are kept and are saved along
                            // with it.
                            initOperatorRTGS();
                            SaveOperator();
                            // After this clear the saved file is read back, so the in-memory set
                            // holds the rebuilt data.
                            cfgOperatorDataSet.Clear();// 必须clear，否则，文件中会存在一个oerator_table
                            fs = File.Open(OperatorFile, FileMode.Open, FileAccess.Read);
                            csDecry = new CryptoStream(fs, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                            cfgOperatorDataSet.ReadXml(new XmlTextReader(csDecry));
                            csDecry.Close();
                            fs.Close();
                            logger.PublishMsg(LogLevel.LOG_INFO, false, OperatorFile + "文件中RTGS资金账户勾单权限数据不存在，重新初始化RTGS资金账户权限数据");
                        }
						

                        //备用文件不存在时，从主用文件恢复
                        try
                        {
                            // As with the account file, a missing operator backup is recreated
                            // from the primary after a good read. A failure to copy is only
                            // logged.
                            if (!File.Exists(OperatorFile + ".bak"))
                            {
                                File.Copy(OperatorFile, OperatorFile + ".bak", true);
                                logger.PublishMsg(LogLevel.LOG_ERROR, true, "从主用文件恢复备用ISTCfgOperator.dat.bak成功");
                            }
                        }
                        catch (Exception e)
                        {
                            logger.PublishMsg(LogLevel.LOG_ERROR, true, "从主用文件恢复备用ISTCfgOperator.dat.bak失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                        }
                        // A successful load exits here, and leaving the lock block releases the
                        // lock on cfgOperatorDataSet.
                        return;
                    }
                    catch (Exception ex)
                    {
                        // fs is null if the first open threw. If the rebuild path had already
                        // reopened the file, fs refers to that second stream.
                        if (fs != null)
                        {
                            fs.Close();
                        }
                        logger.PublishMsg(LogLevel.LOG_ERROR, true, "加载ISTCfgOperator.dat失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                    }
                    //try to read from backup file if any exception had happened
                    cfgOperatorDataSet.Clear();
                    // The fallback starts from an emptied set because the failed primary read may
                    // have left partial rows.
                    finfo = new FileInfo(OperatorFile + ".bak");
                    // With no backup file, the rights are regenerated and SaveOperator writes both
                    // files. This also overwrites the unreadable primary before the backup is
                    // read.
                    if (!finfo.Exists)
                    {
                        //try to init .bak file
                        initOperatorRights();
                        SaveOperator();
                        cfgOperatorDataSet.Clear();// 必须clear，否则，文件中会存在一个oerator_table
                        logger.PublishMsg(LogLevel.LOG_INFO, false, OperatorFile + "文件不存在，重新初始化资金账户权限数据");
                    }

                    // As with the account backup, a failure to open this file goes to the outer
                    // catch and ends Load.
                    FileStream fs2 = File.Open(OperatorFile + ".bak", FileMode.Open, FileAccess.Read);
                    CryptoStream csDecry2 = new CryptoStream(fs2, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                    try
                    {
                        XmlTextReader xtr = new XmlTextReader(csDecry2);
                        cfgOperatorDataSet.ReadXml(xtr);
                        csDecry2.Close();
                        fs2.Close();
                        //检查RTGS资金账户勾单权限表是否存在，不存在则重新通过加载资金账户表和用户表初始化				
                        if (0 >= cfgOperatorDataSet.OperatorRTGS.Rows.Count)//不存在RTGS资金账户数据
                        {
                            // This is the same OperatorRTGS rebuild as on the primary path. The
                            // result is read back from the backup path, which SaveOperator has
                            // just rewritten together with the primary.
                            initOperatorRTGS();
                            SaveOperator();
                            cfgOperatorDataSet.Clear();// 必须clear，否则，文件中会存在一个oerator_table
                            fs2 = File.Open(OperatorFile + ".bak", FileMode.Open, FileAccess.Read);
                            csDecry2 = new CryptoStream(fs2, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                            cfgOperatorDataSet.ReadXml(new XmlTextReader(csDecry2));
                            csDecry2.Close();
                            fs2.Close();
                            logger.PublishMsg(LogLevel.LOG_INFO, false, OperatorFile + "文件中RTGS资金账户勾单权限数据不存在，重新初始化RTGS资金账户权限数据");
                        }
                    }
                    catch (Exception ex)
                    {
                        fs2.Close();
                        logger.PublishMsg(LogLevel.LOG_ERROR, true, "加载备份ISTCfgOperator.dat.bak失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        // An unreadable backup ends Load, leaving the operator set as the failed
                        // read left it.
                        return;
                    }
                    //从备份文件恢复
                    try
                    {
                        // After a good backup read, the backup overwrites the primary so both
                        // files hold the same data again.
                        File.Copy(OperatorFile + ".bak", OperatorFile, true);
                        logger.PublishMsg(LogLevel.LOG_ERROR, true, "从备份文件恢复ISTCfgOperator.dat成功");
                    }
                    catch (Exception e)
                    {
                        logger.PublishMsg(LogLevel.LOG_ERROR, true, "从备份文件恢复ISTCfgOperator.dat失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                    }
                }//lock end
            }
            catch (Exception ex)
            {
                // Catches anything the inner handlers let through, for example a missing backup
                // that could not be opened or an exception thrown by Save or SaveOperator.
                logger.PublishMsg(LogLevel.LOG_ERROR, true,
                    "加载位于DCOM上的IST配置信息(ISTCfgOperator.cfg)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }
        //检查文件中是否存在RTGS资金账户操作员勾单权限
        private bool CheckOperatorRTGSExist(string _operatorFileName)
        {
            // Stays false on every path that does not find the node. So the method returns true
            // only when an OperatorRTGS element is present.
            bool _flag = false;
            FileStream fs = null;
            CryptoStream cs = null;
            try
            {
                // Decrypts the given file into an XmlDocument and inspects its structure without
                // loading it into a data set.
                fs = File.Open(_operatorFileName, FileMode.Open, FileAccess.Read);
                cs = new CryptoStream(fs, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                System.Xml.XmlDocument _xmlDoc = new XmlDocument();
                _xmlDoc.Load(cs);

                // Three early checks give false: a document with no child nodes, a first child
                // whose name is not ISTCfgOperatorDataSet (compared ignoring case), or a first
                // child with no children.
                if (_xmlDoc.ChildNodes.Count <= 0) //首先判断根节点是否有子节点
                {
                    _flag = false;
                }
                else if (string.Compare(_xmlDoc.ChildNodes[0].Name, "ISTCfgOperatorDataSet", true) != 0)//只有一个根节点
                {
                    _flag = false;
                }
                else if (_xmlDoc.ChildNodes[0].ChildNodes.Count <= 0)
                {
                    _flag = false;
                }
                else//按顺序对子节点进行遍历判断
                {
                    // Scans the children of the first node in document order and stops at the
                    // first one named OperatorRTGS, ignoring case. The position of that element
                    // among its siblings does not matter.
                    foreach (XmlNode _node in _xmlDoc.ChildNodes[0].ChildNodes)
                    {
                        if (string.Compare(_node.Name, "OperatorRTGS", true) == 0)
                        {
                            _flag = true;
                            break;
                        }
                    }
                }
                cs.Close();
                fs.Close();
                return _flag;
            }
            catch (Exception e)
            {
                if (cs != null)
                {
                    cs.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "CheckOperatorRTGSExist执行失败，原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace);
                // Any exception is logged and the current _flag is returned. This is false unless
                // the scan had already finished before the error occurred.
                return _flag;
            }
        }
        #region inner method

        /// <summary>
        /// 为新增用户设置操作权限(资金账户操作权限)
        /// </summary>
        /// <param name="username">新增用户用户名</param>
        public void setUserOperatorRights(string username)
        {
            //添加相关权限，
            //1)基于资金账户表获得资金账户信息(判断是否启用、是否属于实收实付账户按照配置条件进行过滤)
            foreach (ISTCfgDataSet.AccountRow acRow in cfgDataSet.Account.Rows)
            {					//实收实付账户
                // Appends rights rows for one user and takes no lock itself; initOperatorRights
                // calls it while holding the cfgOperatorDataSet lock. Only enabled accounts whose
                // zhlx is neither 4 nor 5 qualify. For example, an enabled account with zhlx 1
                // adds one OperatorInquire row, while one with zhlx 4 adds none. Rows the user
                // already has are not looked up or removed, so each call appends new rows.
                if (acRow.enabled && acRow.zhlx != 4 && acRow.zhlx != 5)
                {
                    //实收实付账户跳过
                    //账户类型是小额支付的不再写入资金账户查询表
                    ISTCfgOperatorDataSet.OperatorInquireRow optInquire = cfgOperatorDataSet.OperatorInquire.NewOperatorInquireRow();
                    optInquire.accountId = acRow.accountId;
                    optInquire.bz = acRow.bz;
                    // enabled can be set true because only enabled accounts reach this point.
                    optInquire.enabled = true;
                    optInquire.groupId = acRow.groupId;
                    optInquire.jsxw = acRow.jsxw;
                    optInquire.jszh = acRow.jszh;
                    optInquire.jszhmc = acRow.jszhmc;
                    optInquire.zhlx = acRow.zhlx;
                    //构造出一条记录
                    optInquire.username = username;
                    optInquire.ItemArray = optInquire.ItemArray;
                    cfgOperatorDataSet.OperatorInquire.AddOperatorInquireRow(optInquire);
                }
            }
            //凭证信息
            foreach (ISTCfgDataSet.FundRow fdRow in cfgDataSet.Fund.Rows)
            {
                // Voucher rights come from every enabled Fund row, with no zhlx filter. The row
                // copies its accountId, bankACId, fundMapId, groupId and type.
                if (fdRow.enabled)
                {
                    ISTCfgOperatorDataSet.OperatorVoucherRow optVoucher = cfgOperatorDataSet.OperatorVoucher.NewOperatorVoucherRow();
                    optVoucher.accountId = fdRow.accountId;
                    optVoucher.bankACId = fdRow.bankACId;
                    optVoucher.enabled = true;//默认是启用的，所以db中对应的资金账户也应该是启用的
                    optVoucher.fundMapId = fdRow.fundMapId;
                    optVoucher.groupId = fdRow.groupId;
                    optVoucher.type = fdRow.type;
                    optVoucher.username = username;
                    optVoucher.ItemArray = optVoucher.ItemArray;
                    cfgOperatorDataSet.OperatorVoucher.AddOperatorVoucherRow(optVoucher);
                }
            }
            //生成该用户RTGS资金账户勾单权限
            //判断是否启用、是否属于实收实付账户按照配置条件进行过滤
            foreach (ISTCfgDataSet.AccountRow acRow in cfgDataSet.Account.Rows)
            {
                // Uses the same filter and the same copied fields as the inquire rows. So for each
                // OperatorInquire row added above, the user also gets one OperatorRTGS row.
                if (acRow.enabled && acRow.zhlx != 4 && acRow.zhlx != 5)
                {
                    //实收实付账户跳过
                    //账户类型是小额支付的不再写入资金账户查询表
                    ISTCfgOperatorDataSet.OperatorRTGSRow optRTGS = cfgOperatorDataSet.OperatorRTGS.NewOperatorRTGSRow();
                    optRTGS.accountId = acRow.accountId;
                    optRTGS.bz = acRow.bz;
                    optRTGS.enabled = true;//默认是启用的，所以db中对应的资金账户也应该是启用的
                    optRTGS.groupId = acRow.groupId;
                    optRTGS.jsxw = acRow.jsxw;
                    optRTGS.jszh = acRow.jszh;
                    optRTGS.jszhmc = acRow.jszhmc;
                    optRTGS.zhlx = acRow.zhlx;
                    optRTGS.username = username;
                    optRTGS.ItemArray = optRTGS.ItemArray;
                    cfgOperatorDataSet.OperatorRTGS.AddOperatorRTGSRow(optRTGS);
                }
            }
        }
        //生成一个RTGS资金账户勾单权限的特殊记录（勾单权限表不能为空）
        private ISTCfgOperatorDataSet.OperatorRTGSRow GenerateOperatorRTGSSpecialRec()
        {
            // Builds a disabled placeholder row with -999 values and username "__--__" but does
            // not add it to the table; callers add it. This keeps a rebuilt OperatorRTGS table at
            // one row or more even with no users or accounts, so the 0 >= Count check in Load does
            // not trigger a rebuild again.
            ISTCfgOperatorDataSet.OperatorRTGSRow optRTGS = cfgOperatorDataSet.OperatorRTGS.NewOperatorRTGSRow();
            optRTGS.accountId = -999;
            optRTGS.bz = "-999";
            optRTGS.enabled = false;
            optRTGS.groupId = -999;
            optRTGS.jsxw = "-999";
            optRTGS.jszh = "-999";
            optRTGS.jszhmc = "-999";
            optRTGS.zhlx = -999;
            optRTGS.username = "__--__";
            return optRTGS;
        }

        // RTGS勾单权限中，不存在用户时，需要通过用户配置表和资金账户配置表生成权限配置
        public void initOperatorRTGS()
        {
            // The whole rebuild is wrapped in one try. Any failure, including one from a single
            // group, is logged and stops the rest of the rebuild.
            try
            {
                ISTUserManagement.ISTUserCfg userCfg = new ISTUserManagement.ISTUserCfg();
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                // Element 0 of the list returned for id 1 is skipped, as the loop below starts at
                // 1. The userId of each later entry is passed to GetUserList again to get the
                // users of that group.
                RSERV_ERR_TYPE flag = userCfg.GetUserList(1, out list);
                EtyISTUserInfo parentUser = new EtyISTUserInfo();
                // Only OperatorRTGS is cleared, leaving OperatorInquire and OperatorVoucher
                // untouched. The clear happens before the null check and the lock, so a null list
                // leaves the table empty with no placeholder row.
                cfgOperatorDataSet.OperatorRTGS.Clear();
                if (list != null)
                {
                    lock (cfgOperatorDataSet)
                    {
                        //第一个元素表示用户组
                        for (int i = 1; i < list.Count; i++)
                        {//每个用户组ArrayList循环内部初始化parentUser为了循环效率
                            parentUser = ((EtyISTUserInfo)list[i]);
                            System.Collections.ArrayList parentlist = new System.Collections.ArrayList();
                            // The result code in flag is not examined; only the returned list
                            // drives the inner loop.
                            flag = userCfg.GetUserList(parentUser.UserBaseInfo.userId, out parentlist);
                            for (int j = 0; j < parentlist.Count; j++)
                            {
                                // Example: 2 groups of 3 users each and 5 enabled accounts outside
                                // zhlx 4 and 5 add 2 × 3 × 5 = 30 rows, plus the placeholder.
                                foreach (ISTCfgDataSet.AccountRow acRow in cfgDataSet.Account.Rows)
                                {
                                    if (acRow.enabled && acRow.zhlx != 4 && acRow.zhlx != 5)
                                    {
                                        ISTCfgOperatorDataSet.OperatorRTGSRow optRTGS = cfgOperatorDataSet.OperatorRTGS.NewOperatorRTGSRow();
                                        optRTGS.accountId = acRow.accountId;
                                        optRTGS.bz = acRow.bz;
                                        optRTGS.enabled = true;
                                        optRTGS.groupId = acRow.groupId;
                                        optRTGS.jsxw = acRow.jsxw;
                                        optRTGS.jszh = acRow.jszh;
                                        optRTGS.jszhmc = acRow.jszhmc;
                                        optRTGS.zhlx = acRow.zhlx;
                                        // The username comes from UserBaseInfo.name, the same
                                        // field initOperatorRights passes to
                                        // setUserOperatorRights.
                                        optRTGS.username = ((EtyISTUserInfo)parentlist[j]).UserBaseInfo.name;
                                        cfgOperatorDataSet.OperatorRTGS.AddOperatorRTGSRow(optRTGS);
                                    }
                                }
                            }
                        }
                        //增加一条特殊记录（RTGS资金账户勾单权限表存在）
                        ISTCfgOperatorDataSet.OperatorRTGSRow newOptRTGS = GenerateOperatorRTGSSpecialRec();
                        cfgOperatorDataSet.OperatorRTGS.AddOperatorRTGSRow(newOptRTGS);
                        // AcceptChanges commits the added rows so they are Unchanged before
                        // SaveOperator writes the set.
                        cfgOperatorDataSet.OperatorRTGS.AcceptChanges();
                    }
                }
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "initOperatorRTGS执行失败，原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace);
            }
        }

        /// <summary>
        /// 初始化操作员权限数据。需要通过用户配置表和资金账户配置表生成权限配置
        /// </summary>
        public void initOperatorRights()
        {
            // Unlike initOperatorRTGS, this method has no outer try. An exception from the first
            // GetUserList call reaches the caller, which in Load is the outer catch.
            ISTUserManagement.ISTUserCfg userCfg = new ISTUserManagement.ISTUserCfg();
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            RSERV_ERR_TYPE flag = userCfg.GetUserList(1, out list);
            EtyISTUserInfo parentUser = new EtyISTUserInfo();
            EtyISTUserInfo childUser = new EtyISTUserInfo();
            // All three rights tables are emptied, so the rebuild replaces every rights row, not
            // only the RTGS ones.
            cfgOperatorDataSet.OperatorInquire.Clear();
            cfgOperatorDataSet.OperatorVoucher.Clear();
            //RTGS资金账户勾单权限
            cfgOperatorDataSet.OperatorRTGS.Clear();
            if (list != null)
            {
                lock (cfgOperatorDataSet)
                {
                    //第一个元素表示用户组
                    for (int i = 1; i < list.Count; i++)
                    {
                        //每个用户组ArrayList循环内部初始化parentUser为了循环效率
                        try
                        {
                            // Each group has its own try. A failure on one group is logged and the
                            // loop moves on, keeping the rows already added for earlier groups and
                            // users.
                            parentUser = ((EtyISTUserInfo)list[i]);
                            System.Collections.ArrayList parentlist = new System.Collections.ArrayList();
                            flag = userCfg.GetUserList(parentUser.UserBaseInfo.userId, out parentlist);
                            for (int j = 0; j < parentlist.Count; j++)
                            {
                                childUser = ((EtyISTUserInfo)parentlist[j]);
                                // Adds that user's inquire, voucher and RTGS rows from the current
                                // account and fund tables.
                                setUserOperatorRights(childUser.UserBaseInfo.name);
                            }
                        }
                        catch (Exception e0)
                        {
                            logger.PublishMsg(LogLevel.LOG_ERROR, true, "initOperatorRights执行失败，原因:" + e0.Message + ",类型:" + e0.GetType().ToString() + ",位置:" + e0.StackTrace);
                        }
                    }
                    //增加一条特殊记录（RTGS资金账户勾单权限表存在）
                    ISTCfgOperatorDataSet.OperatorRTGSRow optRTGS = GenerateOperatorRTGSSpecialRec();
                    // The placeholder is added even when no user rows were produced, so the table
                    // ends with at least this one row.
                    cfgOperatorDataSet.OperatorRTGS.AddOperatorRTGSRow(optRTGS);
                    cfgOperatorDataSet.OperatorInquire.AcceptChanges();
                    cfgOperatorDataSet.OperatorVoucher.AcceptChanges();
                    cfgOperatorDataSet.OperatorRTGS.AcceptChanges();
                }
            }
        }
        #endregion
        /// <summary>
        /// 保存ISTCfgOperator.dat完成数据序列化并加密<序列化>
        /// </summary>
        public void SaveOperator()
        {
            // Holds the lock across both writes, so no other locked reader or writer sees the set
            // change between the primary write and the backup write. FileMode.Create truncates
            // each file before writing.
            lock (cfgOperatorDataSet)
            {
                // The opens are outside the try blocks, so a failure to create a file propagates
                // to the caller instead of being logged.
                FileStream fs = File.Open(OperatorFile, FileMode.Create, FileAccess.Write);
                CryptoStream cs = new CryptoStream(fs, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                try
                {
                    XmlTextWriter xtw = new XmlTextWriter(cs, Encoding.UTF8);
                    cfgOperatorDataSet.WriteXml(xtw);
                    cs.Flush();
                    fs.Flush();
                    // Closing the CryptoStream writes its final padded block. Without that, the
                    // file could not be decrypted by Load.
                    cs.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    // In the error path only the file stream is closed, and the exception is
                    // logged without being rethrown.
                    fs.Close();
                    logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入ISTCfgOperator.dat失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                }

                // The backup is written even if the primary write failed, so after a partial
                // failure the two files may hold different data.
                FileStream fs2 = File.Open(OperatorFile + ".bak", FileMode.Create, FileAccess.Write);
                CryptoStream cs2 = new CryptoStream(fs2, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                try
                {
                    XmlTextWriter xtw = new XmlTextWriter(cs2, Encoding.UTF8);
                    cfgOperatorDataSet.WriteXml(xtw);
                    cs2.Flush();
                    fs2.Flush();
                    cs2.Close();
                    fs2.Close();
                }
                catch (Exception ex)
                {
                    fs2.Close();
                    logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入备份ISTCfgOperator.dat.bak失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                }

                // The update time is set after both writes and while still holding the lock; Load
                // sets the same timestamp when it starts.
                GlobalBuffer.GetInstance().AccountCfgUpdateTime = DateTime.Now;//更新应该锁定
            }

        }
        /// <summary>
        /// 保存ISTCfg.dat完成数据序列化并加密<序列化>
        /// </summary>
        public void Save()
        {
            // Writes cfgDataSet the same way SaveOperator writes the operator set: the primary
            // first, then the backup, under one lock.
            lock (cfgDataSet)
            {
                FileStream fs = File.Open(FilePath, FileMode.Create, FileAccess.Write);
                CryptoStream cs = new CryptoStream(fs, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                try
                {
                    XmlTextWriter xtw = new XmlTextWriter(cs, Encoding.UTF8);
                    cfgDataSet.WriteXml(xtw);
                    cs.Flush();
                    fs.Flush();
                    cs.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    fs.Close();
                    logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入ISTCfg.dat失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                }

                FileStream fs2 = File.Open(FilePath + ".bak", FileMode.Create, FileAccess.Write);
                CryptoStream cs2 = new CryptoStream(fs2, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                try
                {
                    XmlTextWriter xtw = new XmlTextWriter(cs2, Encoding.UTF8);
                    cfgDataSet.WriteXml(xtw);
                    cs2.Flush();
                    fs2.Flush();
                    cs2.Close();
                    fs2.Close();
                }
                catch (Exception ex)
                {
                    fs2.Close();
                    logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入备份ISTCfg.dat.bak失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                }

                GlobalBuffer.GetInstance().AccountCfgUpdateTime = DateTime.Now;//更新应该锁定
            }


        }
        /// <summary>
        /// 保存修改后的DCOM上的关于配置信息的Cfg.dat
        /// </summary>
        /// <param name="_cfgData"></param>
        public void SaveISTCfgDS(ISTCfgDataSet _cfgData)
        {
            // Writes a set supplied by the caller to both account files. It takes no lock and does
            // not change the in-memory cfgDataSet or the update time, so memory reflects the new
            // data only after the next Load.
            FileStream fs = File.Open(FilePath, FileMode.Create, FileAccess.Write);
            CryptoStream cs = new CryptoStream(fs, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtw = new XmlTextWriter(cs, Encoding.UTF8);
                _cfgData.WriteXml(xtw);
                cs.Flush();
                fs.Flush();
                cs.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                fs.Close();
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入ISTCfg.dat失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            FileStream fs2 = File.Open(FilePath + ".bak", FileMode.Create, FileAccess.Write);
            CryptoStream cs2 = new CryptoStream(fs2, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtw = new XmlTextWriter(cs2, Encoding.UTF8);
                _cfgData.WriteXml(xtw);
                cs2.Flush();
                fs2.Flush();
                cs2.Close();
                fs2.Close();
            }
            catch (Exception ex)
            {
                fs2.Close();
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入备份ISTCfg.dat.bak失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }
        /// <summary>
        /// 保存修改后的DCOM资金账户配置文件(序列化)
        /// </summary>
        /// <param name="_acctData"></param>
        public void Save(EtySyncDCOMMainPC_AccountData _acctData)
        {
            // Parts left null in the entity are not written, and the existing files for those
            // parts are kept.
            if (_acctData.ISTCfgDS != null)
            {
                this.SaveISTCfgDS(_acctData.ISTCfgDS);
            }
            if (_acctData.ISTCfgOptDS != null)
            {
                this.SaveISTCfgOptDS(_acctData.ISTCfgOptDS);
            }
            //保存配置文件信息 
            List<string> FileStepCfgList = _acctData.ISTStepCfg;
            // The step configuration is always rewritten. FileMode.Create truncates StepCfgFile,
            // so an empty ISTStepCfg list leaves an empty file. It is written through
            // GlobalCrypt.getCrytWriter, while GetCfgDataSet reads it through getCrytReader.
            FileStream fs = File.Open(StepCfgFile, FileMode.Create, FileAccess.Write);
            StreamWriter sw = GlobalCrypt.getCrytWriter(fs);
            foreach (string strLine in FileStepCfgList)
            {
                sw.WriteLine(strLine);
            }
            sw.Close();
            fs.Close();
        }
        /// <summary>
        /// 保存修改的资金账户权限配置文件
        /// </summary>
        /// <param name="_istCfgOptDS"></param>
        private void SaveISTCfgOptDS(ISTCfgOperatorDataSet _istCfgOptDS)
        {
            // Same as SaveISTCfgDS but for the operator files: it takes no lock and leaves the
            // in-memory cfgOperatorDataSet unchanged.
            FileStream fs = File.Open(OperatorFile, FileMode.Create, FileAccess.Write);
            CryptoStream cs = new CryptoStream(fs, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtw = new XmlTextWriter(cs, Encoding.UTF8);
                _istCfgOptDS.WriteXml(xtw);
                cs.Flush();
                fs.Flush();
                cs.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                fs.Close();
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入ISTCfgOperator.dat失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            FileStream fs2 = File.Open(OperatorFile + ".bak", FileMode.Create, FileAccess.Write);
            CryptoStream cs2 = new CryptoStream(fs2, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtw = new XmlTextWriter(cs2, Encoding.UTF8);
                _istCfgOptDS.WriteXml(xtw);
                cs2.Flush();
                fs2.Flush();
                cs2.Close();
                fs2.Close();
            }
            catch (Exception ex)
            {
                fs2.Close();
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "写入备份ISTCfgOperator.dat.bak失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }
        #endregion
        #region SimpleDataSet的AccountDataTable操作除了保存之外的操作都要进行锁定(AccountRow中id为实体操作序列)
        /// <summary>
        /// 搜索指定Id的账户记录
        /// </summary>
        /// <param name="accountId">指定的账户Id</param>
        /// <returns>目标账户记录</returns>
        public ISTCfgDataSet.AccountRow FindAccountById(int accountId)
        {
            // A linear scan under the lock that returns the first row with a matching accountId,
            // or null. The returned row stays part of the shared table, so any later use of it
            // happens outside the lock.
            lock (cfgDataSet)
            {
                foreach (ISTCfgDataSet.AccountRow acRow in cfgDataSet.Account.Rows)
                {
                    if (acRow.accountId == accountId)
                    {
                        return acRow;
                    }
                }
                return null;
                
            }
            
        }
        /// <summary>
        /// 获取新加入配置表的记录应该指定的Id
        /// </summary>
        /// <returns>指定给新加入资金账户记录所应该指定的Id</returns>
        private int GetAccountNewId()
        {
            lock (cfgDataSet)
            {
                // An empty table yields 1. Otherwise the result is the maximum plus one; for
                // example, ids 1, 2 and 7 give 8, so gaps left by deleted rows are not refilled.
                if (cfgDataSet.Account.Count == 0)
                {
                    return 1;
                }
                else
                {
                    return ((int)cfgDataSet.Account.Compute("max(accountId)", "")) + 1;
                }
            }
        }
        /// <summary>
        /// 将资金账户信息填充到资料账户记录中
        /// </summary>
        /// <param name="accountInfo">待添加入库的账户信息</param>
        /// <returns>加入Id之后等待加入库的账户记录</returns>
        private ISTCfgDataSet.AccountRow  ACInfo2ACRow( AccountInfo accountInfo)
        {
            lock (cfgDataSet)
            {
                // NewAccountRow creates a row with the table's schema but does not add it; the
                // caller must add it. accountId is copied from accountInfo and is not taken from
                // GetAccountNewId here.
                ISTCfgDataSet.AccountRow newRow = cfgDataSet.Account.NewAccountRow();
                newRow.accountId = accountInfo.accountId;
                newRow.groupId = accountInfo.groupId;
                newRow.jsxw = accountInfo.jsxw;
                newRow.jszh = accountInfo.jszh;
                newRow.jszhmc = accountInfo.jszhmc;
                newRow.zhlx = accountInfo.zhlx;
                newRow.bz = accountInfo.bz;
                return newRow;
            }
            
        }
        /// <summary>
        /// 将资金账户记录转换为资金账户信息
        /// </summary>
        /// <param name="accountRow">资金账户记录</param>
        /// <returns>资金账户信息</returns>
        private AccountInfo ACRow2ACInfo(ISTCfgDataSet.AccountRow accountRow)
        {
            // Copies seven fields into a new AccountInfo without taking the lock. The row's
            // enabled flag is not carried over.
            return new AccountInfo() { accountId = accountRow.accountId, groupId = accountRow.groupId, jsxw = accountRow.jsxw,
                jszh = accountRow.jszh, jszhmc = accountRow.jszhmc, zhlx = accountRow.zhlx, bz = accountRow.bz };
        }
        #endregion
        /// <summary>
        /// 查找指定ID的银行账户记录对象
        /// </summary>
        /// <param name="bankACId">指定的银行账户Id</param>
        /// <returns>银行账户记录对象，没有返回null</returns>
        public ISTCfgDataSet.BankRow FindBankACById(int bankACId)
        {

            // The same lookup as FindAccountById, applied to the Bank table and matching on
            // bankACId.
            lock (cfgDataSet)
            {
                foreach (ISTCfgDataSet.BankRow bkACRow in cfgDataSet.Bank.Rows)
                {
                    if (bkACRow.bankACId == bankACId)
                    {
                        return bkACRow;
                    }
                }
                return null;
            }
        }

       
    }
}

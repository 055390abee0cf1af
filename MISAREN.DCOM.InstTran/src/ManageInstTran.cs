/*
 * Keeps the instruction stores of every group and the system XML stores in one process-wide
 * instance, and routes central-server traffic into them. InitialDBFDatabase builds an EtyInstStore
 * for each configured group and kind, and InitialISFDatabase opens the two XML files. Both recover
 * the send position from the stored flags, so they must run before packets arrive, since the XML
 * branches use xmlSXISF and xmlXXISF directly. Serial numbers are handed out under a lock on the
 * shared configuration and saved with it. Downlink saves and store rebuilds keep two GlobalBuffer
 * indexes in step with file positions, and AutoBackupDBF empties the files and resets counters and
 * indexes together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using MISAREN.Log;
using MISAREN.ISF;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.XMLStreamUI;

namespace MISAREN.DCOM.InstTran
{
    /// <summary>
    /// One instruction kind (IST, FJY1 or SSKH) of one instruction group: its uplink (SX) and
    /// downlink (XX) DBF files in the group's directory.
    /// </summary>
    public class EtyInstStore
    {
        /// <summary>
        /// One of IST, FJY1 or SSKH from INST_KINDS. findStore matches it ignoring case, while
        /// sumIST and SaveXXInstData compare it exactly.
        /// </summary>
        public string InstName;
        /// <summary>
        /// The configured group's name, matched case-sensitively against packet group names. "00"
        /// is the group whose IST downlink is indexed by serial number.
        /// </summary>
        public string GroupName;
        public WTDBF SXDBF;
        public DBF XXDBF;
        /// <summary>
        /// Makes an empty downlink record of the store's kind for SaveXXInstData to fill from
        /// packet bytes; set by newInstStore.
        /// </summary>
        internal Func<Record> NewXXRecord;
    }

    /// <summary>
    /// 指令库管理：各分组的上行/下行DBF指令库、系统分组"00"的XML上行/下行ISF库、流水号、统计、确认、错误与下行指令的保存、每日备份
    ///
    /// Uplink records are sent by position: SentRecNum is the next record to send, ConfirmedRecNum the
    /// number of records the central server has confirmed. A terminal stores a record with the flag
    /// WTDBF.NOTSEND ('z'); the central server's confirmation (PktOrderCfmInfo.OrderCfmAccount, the
    /// count of records of that instruction and group it holds) sets it to OK ('1') and a bad order
    /// sets it to the error code, so on opening the records before the first 'z' are the answered
    /// ones (WTDBF.Open counts them) and sending resumes there.
    /// </summary>
    public class ManageInstTran
    {
        /// <summary>
        /// The system XML user's session with the central server; its orders and downlink carry the
        /// session ID as group name.
        /// </summary>
        public const string SYSDEF_XML_SESSIONNAME = "_istsys1";
        /// <summary>
        /// Packets whose GroupName equals this go to xmlSXISF and xmlXXISF. Other XML downlink goes
        /// to XMLStreamServer, and other XML confirmations are ignored.
        /// </summary>
        public const string SYSDEF_XML_SESSIONID = "_istsystemxmlstreamuser001";

        /// <summary>
        /// Instruction name, uplink file, downlink file.
        /// </summary>
        private static readonly string[][] INST_KINDS = new string[][]
        {
            new string[] { "IST", "ZJSXK.dbf", "ZJXXK.dbf" },
            new string[] { "FJY1", "FJYBS.dbf", "FJYQR.dbf" },
            new string[] { "SSKH", "SJSKW.dbf", "SJSKB.dbf" },
        };

        /// <summary>
        /// Created once by GetInstance; the constructor is private.
        /// </summary>
        private static ManageInstTran instance = null;
        private static object instanceLock = new object();

        /// <summary>
        /// Its PublishMsgEvent is where CtlInterface attaches a display handler.
        /// </summary>
        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();
        /// <summary>
        /// Rebuilt by InitialDBFDatabase, and also the lock object for that rebuild and for the
        /// backup. Lookups, statistics and packet handlers read it without taking the lock.
        /// </summary>
        private List<EtyInstStore> instStores = new List<EtyInstStore>();
        /// <summary>
        /// Null until InitialISFDatabase runs.
        /// </summary>
        private ISFFile xmlSXISF = null;
        private ISFFile xmlXXISF = null;

        private ManageInstTran()
        {
        }

        public static ManageInstTran GetInstance()
        {
            // The lock keeps two threads from each creating an instance on the first call.
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new ManageInstTran();
                }
                return instance;
            }
        }

        public CTLInterface CtlInterface
        {
            // Write-only. Each assignment adds another handler, so assigning twice shows every
            // message twice.
            set { this.logger.PublishMsgEvent += new PublishMsgDgt(value.DisplayMsg); }
        }

        /// <summary>
        /// The DBF stores opened by InitialDBFDatabase.
        /// </summary>
        public List<EtyInstStore> InstStores
        {
            // The list itself is returned, so a caller sees the Clear and refill of a later
            // InitialDBFDatabase.
            get { return instStores; }
        }

        public ISFFile XMLSXISF_File
        {
            get { return xmlSXISF; }
        }

        public ISFFile XMLXXISF_File
        {
            get { return xmlXXISF; }
        }

        #region 指令库

        /// <summary>
        /// Opens (creating where missing) the uplink and downlink DBF files of every instruction kind
        /// whose uplink file the group's DBF list names, in every instruction group, and indexes the
        /// system group's fund downlink by serial number.
        /// </summary>
        public void InitialDBFDatabase()
        {
            // Same lock as AutoBackupDBF, so a backup cannot run on stores that are being closed
            // and reopened.
            lock (instStores)
            {
                // Closing the previous stores first lets this method be called again to reload the
                // configuration; on the first call the list is empty.
                foreach (EtyInstStore store in instStores)
                {
                    store.SXDBF.Close();
                    store.XXDBF.Close();
                }
                instStores.Clear();
                foreach (EtyInstGroupInfo group in config.Get_InstGroupInfoConfigValue().Values)
                {
                    // Creates the group directory if it is missing, so new DBF files can be
                    // created there.
                    Directory.CreateDirectory(group.GroupPath);
                    foreach (string[] kind in INST_KINDS)
                    {
                        // The group's DBF setting is searched, ignoring case, for each uplink file
                        // name. For example, a setting containing "zjsxk.dbf" and "fjybs.dbf"
                        // opens IST and FJY1 but not SSKH, and a null setting opens none.
                        if (group.DBF == null || group.DBF.ToUpper().IndexOf(kind[1].ToUpper()) < 0)
                        {
                            continue;
                        }
                        EtyInstStore store = newInstStore(kind[0], Path.Combine(group.GroupPath, kind[1]), Path.Combine(group.GroupPath, kind[2]));
                        store.GroupName = group.GroupName;
                        // A store that fails to open is logged and not added, so later packets for
                        // it take the no-store branches.
                        try
                        {
                            store.SXDBF.Open();
                            store.XXDBF.Open();
                        }
                        catch (Exception er)
                        {
                            logger.PublishMsg(LogLevel.ERROR, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.DBF_STRUCT_ERROR), er.Message));
                            continue;
                        }
                        // Sending resumes after the answered records. For example, 10 OK and 2 bad
                        // records before the first 'z' give SentRecNum 12.
                        store.SXDBF.SentRecNum = store.SXDBF.OKRecNum + store.SXDBF.BadRecNum;
                        // Both confirmation counts start at the same position, so ConfirmSXDBFFile
                        // scans only records from there on.
                        store.SXDBF.ConfirmedRecNum = store.SXDBF.SentRecNum;
                        store.SXDBF.LastOKConfirmedRecCount = store.SXDBF.SentRecNum;
                        instStores.Add(store);
                        logger.PublishMsg(LogLevel.INFO, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.DSP_RECNO), store.SXDBF.DBFPath, store.InstName, store.SXDBF.RecNum));
                    }
                }
                // The serial-number index is emptied and refilled from the system group's IST
                // downlink, so each key maps to a record position in the file just opened.
                GlobalBuffer.GetInstance().LSNum2IndexOfZJXXK.Clear();
                EtyInstStore istStore = findStore("IST", "00");
                if (istStore != null)
                {
                    int recNum = istStore.XXDBF.RecNum;
                    // RecNum is read once, and each record's position i becomes its index value.
                    for (int i = 0; i < recNum; i++)
                    {
                        indexZJXXRecord((ISTXXREC)istStore.XXDBF.GetRecord(i, 1)[0], i);
                    }
                }
            }
        }

        private static EtyInstStore newInstStore(string _instName, string _sxPath, string _xxPath)
        {
            EtyInstStore store = new EtyInstStore();
            store.InstName = _instName;
            switch (_instName)
            {
                case "IST":
                    store.SXDBF = new ISTSXDBF(_sxPath);
                    store.XXDBF = new ISTXXDBF(_xxPath);
                    store.NewXXRecord = () => new ISTXXREC();
                    break;
                case "FJY1":
                    store.SXDBF = new FJYBSDBF(_sxPath);
                    store.XXDBF = new FJYQRDBF(_xxPath);
                    store.NewXXRecord = () => new FJYQRREC();
                    break;
                // Any name other than IST and FJY1 gets the SSKH files and record type; only
                // INST_KINDS names are passed in.
                default:
                    store.SXDBF = new SJSKWDBF(_sxPath);
                    store.XXDBF = new SJSKBDBF(_xxPath);
                    store.NewXXRecord = () => new SJSKBREC();
                    break;
            }
            return store;
        }

        private void indexZJXXRecord(ISTXXREC _rec, int _index)
        {
            int lsNum;
            // XXSQLS is trimmed and parsed as an int, so "  42" maps 42 to the record position. A
            // non-numeric value is not indexed, and a repeated number keeps the later position.
            if (int.TryParse(_rec.XXSQLS.Trim(), out lsNum))
            {
                GlobalBuffer.GetInstance().LSNum2IndexOfZJXXK[lsNum] = _index;
            }
        }

        /// <summary>
        /// Opens the system group's XML uplink and downlink ISF files, counts the answered uplink
        /// messages and indexes the downlink by the Rltd message ID.
        /// </summary>
        public void InitialISFDatabase()
        {
            // Ensures the XML directory exists before the files are opened.
            Directory.CreateDirectory(config.XMLISFPath);
            // openISF returns the file object even when Open fails, so the steps below run on it
            // either way.
            xmlSXISF = openISF(config.XMLSXPath);
            xmlXXISF = openISF(config.XMLXXPath);
            byte clbz;
            // Walks forward while each flag reads back as OK or ERROR. For example, with both
            // counts at 0, flags OK, OK, ERROR, NOTSEND, OK give OKRecNum 2 and BadRecNum 1 and
            // stop at position 3, so the last OK is not counted.
            while ((ulong)(xmlSXISF.OKRecNum + xmlSXISF.BadRecNum) < xmlSXISF.RecNum
                && 0 == xmlSXISF.GetCLBZ((ulong)(xmlSXISF.OKRecNum + xmlSXISF.BadRecNum), out clbz)
                && (clbz == ISFFile.OK || clbz == ISFFile.ERROR))
            {
                if (clbz == ISFFile.OK)
                {
                    xmlSXISF.OKRecNum++;
                }
                else
                {
                    xmlSXISF.BadRecNum++;
                }
            }
            // Sending and confirmation resume at the first message not counted above.
            xmlSXISF.SentRecNum = xmlSXISF.OKRecNum + xmlSXISF.BadRecNum;
            xmlSXISF.ConfirmedRecNum = xmlSXISF.SentRecNum;
            xmlSXISF.LastOKConfirmedRecCount = xmlSXISF.SentRecNum;
            // Replaces the Rltd index with one built from the downlink file as just opened.
            GlobalBuffer.GetInstance().RltdMsgID2IndexOfXMLXX = xmlXXISF.GenerateIndexDict();
        }

        private ISFFile openISF(string _path)
        {
            ISFFile isf = new ISFFile();
            // A non-zero return means the open failed; it is logged, not thrown.
            int ret = isf.Open(_path);
            if (ret != 0)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "打开XML指令库" + _path + "失败，返回码：" + ret);
            }
            return isf;
        }

        /// <summary>
        /// Once a day (config AutoBackup, last run in BackupTime) and only while not linked to the
        /// central server: every instruction file is zipped into the Backup folder of its directory
        /// and emptied, and the counters and indexes start again.
        /// </summary>
        public void AutoBackupDBF()
        {
            // Skipped when backup is off, when it already ran today by BackupTime's date, or while
            // connected to the central server.
            if (!config.AutoBackup || config.BackupTime.Date == DateTime.Today || GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.CONNECTED)
            {
                return;
            }
            // One yyyyMMddHHmmss stamp serves the whole run, so every zip of a run carries the
            // same suffix.
            string stamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            try
            {
                lock (instStores)
                {
                    foreach (EtyInstStore store in instStores)
                    {
                        backupDBF(store.SXDBF, stamp);
                        backupDBF(store.XXDBF, stamp);
                        // The files are empty now, so sending and confirmation restart from record
                        // 0.
                        store.SXDBF.SentRecNum = store.SXDBF.ConfirmedRecNum = store.SXDBF.LastOKConfirmedRecCount = 0;
                    }
                    // The XML files are backed up only if InitialISFDatabase has opened them.
                    if (xmlSXISF != null)
                    {
                        backupISF(xmlSXISF, stamp);
                        backupISF(xmlXXISF, stamp);
                        // The ISF counters are reset in full here, the answered counts included.
                        xmlSXISF.OKRecNum = xmlSXISF.BadRecNum = xmlSXISF.SentRecNum = xmlSXISF.ConfirmedRecNum = xmlSXISF.LastOKConfirmedRecCount = 0;
                    }
                    // Both indexes pointed at positions in the emptied files, so they are cleared
                    // too.
                    GlobalBuffer.GetInstance().LSNum2IndexOfZJXXK.Clear();
                    GlobalBuffer.GetInstance().RltdMsgID2IndexOfXMLXX.Clear();
                }
            }
            catch (Exception er)
            {
                // An exception ends the run. Files handled before it stay emptied, and the rest
                // keep their records.
                logger.PublishMsg(LogLevel.ERROR, true, "备份指令库失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
            }
            // Runs after a failure as well, so the next attempt comes on a later day.
            config.BackupTime = DateTime.Now;
            config.Save();
        }

        private string backupZipPath(string _filePath, string _stamp)
        {
            // For example, <dir>\ZJSXK.dbf with stamp S gives <dir>\Backup\ZJSXK_S.zip; the Backup
            // folder is created if missing.
            string backupDir = Path.Combine(Path.GetDirectoryName(_filePath), "Backup");
            Directory.CreateDirectory(backupDir);
            return Path.Combine(backupDir, Path.GetFileNameWithoutExtension(_filePath) + "_" + _stamp + ".zip");
        }

        private void backupDBF(DBF _dbf, string _stamp)
        {
            string zipPath = backupZipPath(_dbf.DBFPath, _stamp);
            // The copy takes the zip's name with .dbf in place of .zip, in the same Backup folder.
            string copyPath = zipPath.Substring(0, zipPath.Length - ".zip".Length) + ".dbf";
            logger.PublishMsg(LogLevel.INFO, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.BACKUP_DBF), _dbf.DBFPath, zipPath));
            // BackupAndClear is given the copy path; that copy is then zipped and deleted.
            _dbf.BackupAndClear(copyPath);
            zipAndDelete(new string[] { copyPath }, zipPath);
        }

        private void backupISF(ISFFile _isf, string _stamp)
        {
            string zipPath = backupZipPath(_isf.FilePath, _stamp);
            string copyPath = zipPath.Substring(0, zipPath.Length - ".zip".Length) + ".isf";
            logger.PublishMsg(LogLevel.INFO, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.BACKUP_DBF), _isf.FilePath, zipPath));
            // Flushes first so buffered messages are in the file before it is copied.
            _isf.Flush();
            File.Copy(_isf.FilePath, copyPath, true);
            // The ISF has a companion ".dat" file beside it. Both are copied, replacing any copy
            // of the same name.
            File.Copy(_isf.FilePath + ".dat", copyPath + ".dat", true);
            // Emptied only after both copies exist.
            _isf.ZeroFile();
            zipAndDelete(new string[] { copyPath, copyPath + ".dat" }, zipPath);
        }

        private void zipAndDelete(string[] _files, string _zipPath)
        {
            // The loose copies are deleted only after compression returns. If compression throws,
            // they stay and the exception reaches AutoBackupDBF.
            objectFactory.GetInstance().CreateZipperObject().CompressSeveralFilesToOneZipFile(new System.Collections.ArrayList(_files), _zipPath);
            foreach (string file in _files)
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Warns about downlink records of another day, which a missed backup leaves behind.
        /// </summary>
        public void CheckOtherDateHBOfXXDBF()
        {
            foreach (EtyInstStore store in instStores)
            {
                // An error on one file is logged, and the next file is still checked.
                try
                {
                    int recNum = store.XXDBF.RecNum;
                    for (int i = 0; i < recNum; i++)
                    {
                        // At most one warning per downlink file: the scan stops at the first
                        // record whose time is not today.
                        if (store.XXDBF.GetRecord(i, 1)[0].GetTime().Date != DateTime.Today)
                        {
                            logger.PublishMsg(LogLevel.WARN, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.TNOVR_ERROR), store.XXDBF.DBFPath));
                            break;
                        }
                    }
                }
                catch (Exception er)
                {
                    logger.PublishMsg(LogLevel.ERROR, "检查下行库" + store.XXDBF.DBFPath + "的回报日期失败，原因:" + er.Message);
                }
            }
        }

        private EtyInstStore findStore(string _instName, string _groupName)
        {
            foreach (EtyInstStore store in instStores)
            {
                // The instruction name ignores case and the group name must match exactly; the
                // first match is returned.
                if (string.Compare(store.InstName, _instName, true) == 0 && store.GroupName == _groupName)
                {
                    return store;
                }
            }
            return null;
        }

        #endregion

        #region 流水号

        /// <summary>
        /// The next serial number of the uplink store, saved to the configuration before it is
        /// handed out; "-1" for a store without serial numbers.
        /// </summary>
        public string GetAvailableLSNum(DCOM_DB_TYPE _dbType)
        {
            List<string> lsNums = GetAvailableLSNum(_dbType, 1);
            // The list is empty, and so the result is "-1", when the type is none of the four
            // handled below.
            return lsNums.Count == 0 ? "-1" : lsNums[0];
        }

        public List<string> GetAvailableLSNum(DCOM_DB_TYPE _dbType, int _num)
        {
            List<string> lsNums = new List<string>();
            // Locks the shared configuration so two callers here cannot get the same number.
            lock (config)
            {
                switch (_dbType)
                {
                    case DCOM_DB_TYPE.ZJSXK:
                        // For example, ZJSXLSNum 100 and _num 3 give "101", "102", "103" and leave
                        // 103 in the configuration, saved once after the loop.
                        for (int i = 0; i < _num; i++)
                        {
                            config.ZJSXLSNum = config.ZJSXLSNum + 1;
                            lsNums.Add(config.ZJSXLSNum.ToString());
                        }
                        GlobalBuffer.GetInstance().ChangeISTMaxLSNum(config.ZJSXLSNum);
                        config.Save();
                        break;
                    case DCOM_DB_TYPE.XMLSX:
                        // GetMaxXMLSXLSNum gives the last number of a block of _num, and the block
                        // is rebuilt from it: last 50 and _num 3 give 48, 49, 50. Nothing is saved
                        // in this branch.
                        int last = config.GetMaxXMLSXLSNum(_num);
                        for (int i = last - _num + 1; i <= last; i++)
                        {
                            lsNums.Add(i.ToString());
                        }
                        break;
                    case DCOM_DB_TYPE.FJYBS:
                        for (int i = 0; i < _num; i++)
                        {
                            config.FJYSXLSNum = nextFZLSNum(config.FJYSXLSNum);
                            lsNums.Add(config.FJYSXLSNum);
                        }
                        // The global maximum is updated with the last number before saving.
                        GlobalBuffer.GetInstance().ChangeFJYMaxLSNum(config.FJYSXLSNum);
                        config.Save();
                        break;
                    case DCOM_DB_TYPE.SSKHSX:
                        for (int i = 0; i < _num; i++)
                        {
                            config.SSKHSXLSNum = nextFZLSNum(config.SSKHSXLSNum);
                            lsNums.Add(config.SSKHSXLSNum);
                        }
                        GlobalBuffer.GetInstance().ChangeSSKHMaxLSNum(config.SSKHSXLSNum);
                        config.Save();
                        break;
                }
            }
            return lsNums;
        }

        /// <summary>
        /// FJY and SSKH numbers are a prefix and seven digits (FJYInstFZLSBS_STARTVAL); the digits
        /// count up.
        /// </summary>
        private static string nextFZLSNum(string _lsNum)
        {
            // Everything before the last seven characters is kept, so "A0000123" becomes
            // "A0000124". A value shorter than seven characters throws
            // ArgumentOutOfRangeException, a non-digit tail throws FormatException, and after
            // 9999999 the number grows to eight digits.
            string prefix = _lsNum.Substring(0, _lsNum.Length - 7);
            return prefix + (int.Parse(_lsNum.Substring(_lsNum.Length - 7)) + 1).ToString("D7");
        }

        #endregion

        #region 统计

        /// <summary>
        /// These totals sum the IST stores of all groups. The per-group Get methods below return 0
        /// when the group has no IST store.
        /// </summary>
        public int ISTSXNumTotal
        {
            get { return sumIST(s => s.SXDBF.RecNum); }
        }

        public int ISTSXNumSent
        {
            get { return sumIST(s => s.SXDBF.SentRecNum); }
        }

        public int ISTSXNumOK
        {
            get { return sumIST(s => s.SXDBF.OKRecNum); }
        }

        public int ISTSXNumBad
        {
            get { return sumIST(s => s.SXDBF.BadRecNum); }
        }

        public int ISTXXNumTotal
        {
            get { return sumIST(s => s.XXDBF.RecNum); }
        }

        public int GetISTSXNumTotal(string _groupName)
        {
            EtyInstStore store = findStore("IST", _groupName);
            return store == null ? 0 : store.SXDBF.RecNum;
        }

        public int GetISTSXNumSent(string _groupName)
        {
            EtyInstStore store = findStore("IST", _groupName);
            return store == null ? 0 : store.SXDBF.SentRecNum;
        }

        public int GetISTSXNumOK(string _groupName)
        {
            EtyInstStore store = findStore("IST", _groupName);
            return store == null ? 0 : store.SXDBF.OKRecNum;
        }

        public int GetISTSXNumBad(string _groupName)
        {
            EtyInstStore store = findStore("IST", _groupName);
            return store == null ? 0 : store.SXDBF.BadRecNum;
        }

        public int GetISTXXNumTotal(string _groupName)
        {
            EtyInstStore store = findStore("IST", _groupName);
            return store == null ? 0 : store.XXDBF.RecNum;
        }

        private int sumIST(Func<EtyInstStore, int> _count)
        {
            int sum = 0;
            foreach (EtyInstStore store in instStores)
            {
                // Exact match on "IST", the name newInstStore gives.
                if (store.InstName == "IST")
                {
                    sum += _count(store);
                }
            }
            return sum;
        }

        #endregion

        #region 主站的确认、错误与下行指令

        private static bool isUnanswered(byte _clbz)
        {
            // NOTSEND, NULLCLBZ and a blank count as unanswered, so a confirmation never
            // overwrites an OK or an error code.
            return _clbz == WTDBF.NOTSEND || _clbz == WTDBF.NULLCLBZ || _clbz == (byte)' ';
        }

        /// <summary>
        /// The central server holds OrderCfmAccount records of the instruction and group: those not
        /// yet answered become OK.
        /// </summary>
        public void ConfirmSXDBFFile(PktOrderCfmInfo _cfmPkt)
        {
            int cfmCount = (int)_cfmPkt.OrderCfmAccount;
            if (string.Compare("XML", _cfmPkt.InstName, true) == 0)
            {
                // XML confirmations of other sessions are not handled here.
                if (_cfmPkt.GroupName != SYSDEF_XML_SESSIONID)
                {
                    return;
                }
                // Scans from the last confirmed count up to the smaller of the count and the file
                // size. For example, LastOKConfirmedRecCount 5, count 8 and RecNum 7 check
                // positions 5 and 6.
                for (int i = xmlSXISF.LastOKConfirmedRecCount; (ulong)i < Math.Min((ulong)cfmCount, xmlSXISF.RecNum); i++)
                {
                    byte clbz;
                    if (0 == xmlSXISF.GetCLBZ((ulong)i, out clbz) && isUnanswered(clbz))
                    {
                        xmlSXISF.SetCLBZ((ulong)i, ISFFile.OK);
                        xmlSXISF.OKRecNum++;
                    }
                }
                // Max keeps an older, smaller count from moving the position back. With count 8
                // above, both become 8 even though only 7 records exist.
                xmlSXISF.ConfirmedRecNum = xmlSXISF.LastOKConfirmedRecCount = Math.Max(cfmCount, xmlSXISF.LastOKConfirmedRecCount);
                return;
            }
            EtyInstStore store = findStore(_cfmPkt.InstName, _cfmPkt.GroupName);
            // A missing store is only warned about here.
            if (store == null)
            {
                logger.PublishMsg(LogLevel.WARN, "收到" + _cfmPkt.GroupName + "分组" + _cfmPkt.InstName + "指令的确认，但没有该指令库");
                return;
            }
            // Same scan as the XML branch, over the DBF flags; records already marked bad stay bad
            // and are not counted OK.
            for (int i = store.SXDBF.LastOKConfirmedRecCount; i < Math.Min(cfmCount, store.SXDBF.RecNum); i++)
            {
                if (isUnanswered(store.SXDBF.GetCLBZ(i)))
                {
                    store.SXDBF.SetCLBZ(i, WTDBF.OK);
                    store.SXDBF.OKRecNum++;
                }
            }
            store.SXDBF.ConfirmedRecNum = store.SXDBF.LastOKConfirmedRecCount = Math.Max(cfmCount, store.SXDBF.LastOKConfirmedRecCount);
        }

        /// <summary>
        /// The central server refused one uplink record: its flag becomes the error code.
        /// </summary>
        public void HandleSXRecordErrorInfo(PktBadOrder _badPkt)
        {
            EtyInstStore store = findStore(_badPkt.InstName, _badPkt.GroupName);
            if (store == null)
            {
                logger.PublishMsg(LogLevel.WARN, "收到" + _badPkt.GroupName + "分组" + _badPkt.InstName + "指令第" + _badPkt.RecNo + "笔的错误委托，但没有该指令库");
                return;
            }
            // RecNo is zero-based (logged as RecNo + 1). The error code byte becomes the flag and
            // is logged as a character.
            store.SXDBF.SetCLBZ((int)_badPkt.RecNo, _badPkt.ErrCode);
            store.SXDBF.BadRecNum++;
            logger.PublishMsg(LogLevel.ERROR, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.ORDERCHECK_ERROR),
                store.SXDBF.DBFPath, store.InstName, _badPkt.RecNo + 1, "CLBZ", (char)_badPkt.ErrCode));
        }

        /// <summary>
        /// The central server could not take an instruction of this kind (BizSvc): it counts as bad.
        /// </summary>
        public void HandleInstErrorOder(PktErrInst _errPkt)
        {
            // Logged for every packet, including those the branches below then ignore.
            logger.PublishMsg(LogLevel.ERROR, true, string.Format(ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.WT_HUB_ERROR),
                _errPkt.InstName + "(" + _errPkt.BizSvc + ")", _errPkt.GroupName, _errPkt.RecNo + 1));
            if (string.Compare("XML", _errPkt.InstName, true) == 0)
            {
                // Only the system session's count changes; other XML sessions are just logged.
                if (_errPkt.GroupName == SYSDEF_XML_SESSIONID)
                {
                    xmlSXISF.BadRecNum++;
                }
                return;
            }
            EtyInstStore store = findStore(_errPkt.InstName, _errPkt.GroupName);
            if (store != null)
            {
                store.SXDBF.BadRecNum++;
            }
        }

        /// <summary>
        /// Downlink instructions: DBF records go to the downlink file of their kind and group, XML
        /// of the system user to the XMLXX file, XML of an XML-stream user's session to that user.
        /// </summary>
        public void SaveXXInstData(PktTnover _tnoverPkt)
        {
            if (string.Compare("XML", _tnoverPkt.InstName, true) == 0)
            {
                // The system session's downlink goes to xmlXXISF; any other XML group name is
                // taken as a stream user's session.
                if (_tnoverPkt.GroupName == SYSDEF_XML_SESSIONID)
                {
                    saveXXXMLMsgs(_tnoverPkt);
                }
                else
                {
                    XMLStreamServer.GetInstance().SaveXXXMLMsgs2User(_tnoverPkt);
                }
                return;
            }
            EtyInstStore store = findStore(_tnoverPkt.InstName, _tnoverPkt.GroupName);
            if (store == null)
            {
                // A missing downlink store is reported to the caller as an exception, and none of
                // the packet is stored.
                throw new Exception("没有" + _tnoverPkt.GroupName + "分组" + _tnoverPkt.InstName + "指令的下行库");
            }
            foreach (Tnover tnover in _tnoverPkt.TnoverList)
            {
                Record rec = store.NewXXRecord();
                // The current record count is the append position, used both to read the bytes and
                // to index the record.
                int recNo = store.XXDBF.RecNum;
                store.XXDBF.GetRecord<Record>(tnover.TnoverData, recNo, ref rec);
                // A failed append throws, and records of this packet appended before it stay in
                // the file.
                if (!store.XXDBF.AppendRecord(rec, recNo))
                {
                    throw new Exception("向下行库" + store.XXDBF.DBFPath + "写入第" + (recNo + 1) + "笔记录失败");
                }
                // Keeps the serial-number index in step with records appended after
                // InitialDBFDatabase.
                if (store.InstName == "IST" && store.GroupName == "00")
                {
                    indexZJXXRecord((ISTXXREC)rec, recNo);
                }
            }
        }

        private void saveXXXMLMsgs(PktTnover _tnoverPkt)
        {
            foreach (Tnover tnover in _tnoverPkt.TnoverList)
            {
                ISFMessage msg = new ISFMessage();
                // Stored as NOTSEND in group "00", with the receive time as HHmmss and the
                // packet's record length.
                msg.Header.CLBZ = ISFFile.NOTSEND;
                msg.Header.GroupName = "00";
                msg.Header.RecvTime = DateTime.Now.ToString("HHmmss");
                msg.Header.Len = tnover.RecLen;
                msg.Buffer = tnover.TnoverData;
                string rltd = null;
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, loading does not fetch external entities or DTDs.
                    doc.XmlResolver = null;
                    doc.LoadXml(Encoding.UTF8.GetString(tnover.TnoverData));
                    // Takes the first Rltd under an AppHdr under a Msg element, at any depth; its
                    // text becomes the message ID.
                    XmlNode rltdNode = doc.SelectSingleNode("//Msg//AppHdr//Rltd");
                    if (rltdNode != null)
                    {
                        rltd = rltdNode.InnerText;
                        msg.Header.MsgID = rltd;
                    }
                }
                catch (XmlException er)
                {
                    // Invalid XML is still stored, without a MsgID and without an index entry.
                    logger.PublishMsg(LogLevel.WARN, "系统默认XML用户的下行指令不是合法的XML，原因:" + er.Message);
                }
                // Position of the message about to be written, taken before PutMsg grows RecNum.
                int index = (int)xmlXXISF.RecNum;
                int ret = xmlXXISF.PutMsg(ref msg);
                if (ret != 0)
                {
                    throw new Exception("向XML下行库" + xmlXXISF.FilePath + "写入消息失败，返回码：" + ret);
                }
                // The first message with a given Rltd keeps the entry, whereas the serial-number
                // index keeps the latest.
                if (rltd != null && !GlobalBuffer.GetInstance().RltdMsgID2IndexOfXMLXX.ContainsKey(rltd))
                {
                    GlobalBuffer.GetInstance().RltdMsgID2IndexOfXMLXX[rltd] = index;
                }
            }
        }

        #endregion
    }
}

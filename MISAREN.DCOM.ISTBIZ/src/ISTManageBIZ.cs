/*
 * Keeps each day's business records for FJY and GGT in pairs of SQLite files: a main file plus a
 * ".bk" copy, which every connection attaches under the schema name bk. The constructor and the
 * midnight timer both run InitBiz. InitSQLiteDB first rebuilds the shared
 * prefix-to-connection-string map from today's folder, repairing or recreating damaged or missing
 * file pairs. Next, any of today's encrypted XML ".dat" files or older per-business db3 files are
 * migrated and then renamed with ".Migrate". Finally, the largest stored IDs reset MaxFJYID and
 * MaxGGTID. The Save overloads write incoming records and delete stored IDs that the incoming set
 * no longer contains.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.IO;
using System.Threading;
using System.Data;
using System.Security.Cryptography;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.XMLStreamUI;
using MISAREN.Log;
using System.Data.SQLite;
using System.Collections.Concurrent;

namespace MISAREN.DCOM.ISTBIZ
{
    /// <summary>
    /// 后置机管理类
    /// 每个业务类型，每个委托指令类型，每天对应一个文件,从原来的基于XML的数据格式转变成基于SQLite的数据格式
    /// </summary>
    public partial class ISTManageBIZ : MarshalByRefObject, IBIZ
    {
        /// <summary>
        /// File names are built as "&lt;prefix&gt;.&lt;today&gt;.db3", and the backup adds ".bk" at
        /// the end. InitSQLiteDB, InitSQLiteDBFile and OpenSQLiteConnection each rebuild these
        /// names with the same pattern, so all of them must change together.
        /// </summary>
        private const string SQLiteFile_Suffix = "db3";
        private const string Backup_String = "bk";
        /// <summary>
        /// Created by CreateDailyInitTimer. Being static, it is shared by every instance in the
        /// process.
        /// </summary>
        private static System.Timers.Timer dailyInitTimer;
        //两个特定的业务文件名称前缀
        private const string FJY_BizName = "FJY";//FJY - 基金应答
        private const string FJY_DBFileNamePrefix = FJY_BizName + "Info";// FJYInfo
        private const string FJY_DBFile_TableName = FJY_BizName + "Info";// FJYInfo

        private const string GGT_BizName = "GGT";//GGT - 国债通应答
        private const string GGT_DBFileNamePrefix = GGT_BizName + "Info";//GGTInfo
        private const string GGT_DBFile_TableName = GGT_BizName + "Info";//GGTInfo

        private const string CLEAR_BizName = "CLEAR";

        private const string FXFQ_BizTp = "FXFQ";
        private const string XHFJWT_BizSvc = "XHFJWT";

        private const string FGSA_BizTp = "FGSA";
        private const string FGSB_BizTp = "FGSB";
        private const string FGSC_BizTp = "FGSC";
        private const string FGS_BizTp = "FGS";
        private const string DVP_BizSvc = "XHDPWT";

        /// <summary>
        /// 获得今天的日期字符串，用于数据文件的文件名后缀，格式"年-月-日"
        /// </summary>
        public static string TodayString
        {
            get
            {
                // The "yyyy-M-d" format does not zero-pad, so month and day have one or two
                // digits. The same text is embedded in every search pattern and file name, so
                // changing the format would stop today's existing files from being found. It is
                // evaluated on each read, so work that spans midnight can build names for two
                // different days.
                return DateTime.Now.ToString("yyyy-M-d");
            }
        }

        /// <summary>
        /// 业务初始化函数 
        /// </summary>
        public static void InitBiz()
        {
            // InitSQLiteDB runs first so the prefix map is filled before the ID scan iterates it.
            // Migration runs before the scan, so migrated records count toward the new maximum
            // IDs. Every exception is logged here and not rethrown, so the constructor and
            // DailyInit carry on even if initialization fails.
            try
            {
                InitSQLiteDB();
                if (OldFileExist() == true)
                {
                    MigrateInfoRecordsToSQLiteDB();
                }
                ScanFJYGGTMaxID();
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "初始化ISTManageBiz模块失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace);
            }

        }

        /// <summary>
        /// Looks in XMLFileDir, a different configured folder from TodayFoldOfISTDailyData where
        /// the current SQLite files live. It returns true when any of four kinds of today's files
        /// is present: .dat, .dat.bak, .db3 or .db3.bk. A missing folder counts as nothing to
        /// migrate.
        /// </summary>
        private static bool OldFileExist()
        {
            string svrPath = ConfigInfoXML.GetInstance().XMLFileDir;
            if (Directory.Exists(svrPath) == false)
            {
                return false;
            }
            string[] oldDatFilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".dat");
            string[] oldDatBakFilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".dat.bak");
            string[] oldDB3FilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".db3");
            string[] oldDB3BakFilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".db3.bk");
            // One match of any kind is enough to start MigrateInfoRecordsToSQLiteDB, which then
            // handles the .dat/.dat.bak and .db3/.db3.bk groups in two separate passes.
            if (oldDatFilePaths.Length != 0 ||
                oldDatBakFilePaths.Length != 0 ||
                oldDB3FilePaths.Length != 0 ||
                oldDB3BakFilePaths.Length != 0
                )
            {
                return true;//"old***.type" exist
            }
            else
            {
                return false;//"old***.type" not exist
            }
        }

        /// <summary>
        /// Each file's business name is the text before its first dot. The first file with a given
        /// name whose conversion succeeds adds that name to BizName_List. Any later file with the
        /// same name is only renamed, not loaded, so a backup supplies data only when the primary
        /// copy failed. A processed file is renamed to "&lt;path&gt;.Migrate" whether or not its
        /// conversion succeeded, so OldFileExist will not find it again. An exception escaping Load
        /// stops the remaining files and leaves the current one in place.
        /// </summary>
        private static void MigrateInfoRecordsToSQLiteDB()
        {
            try
            {
                logger.PublishMsg(LogLevel.LOG_INFORMATION, true, "开始进行数据兼容转换");
                string svrPath = ConfigInfoXML.GetInstance().XMLFileDir;

                string[] oldDatFilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".dat");
                string[] oldDatBakFilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".dat.bak");
                // The primary .dat entries are placed ahead of the .dat.bak entries, so the
                // primary copy is tried first. For example, once "FJY.<today>.dat" converts,
                // "FJY.<today>.dat.bak" is only renamed.
                string[] oldDatFilePathsAll = new string[oldDatFilePaths.Length + oldDatBakFilePaths.Length];
                oldDatFilePaths.CopyTo(oldDatFilePathsAll, 0);
                oldDatBakFilePaths.CopyTo(oldDatFilePathsAll, oldDatFilePaths.Length);

                List<string> BizName_List = new List<string>();
                foreach (string DatFilePath in oldDatFilePathsAll)
                {
                    string oldFileName = Path.GetFileName(DatFilePath);
                    // The search pattern guarantees at least one dot, so IndexOf never returns -1
                    // here.
                    string BizName = oldFileName.Substring(0, oldFileName.IndexOf('.'));
                    if (BizName_List.Contains(BizName) == true)
                    {
                        if (File.Exists(DatFilePath) == true)
                        {
                            // File.Copy without overwrite throws when the target exists, so any
                            // older ".Migrate" file is deleted first. The copy and the delete
                            // together act as a rename.
                            if (File.Exists(DatFilePath + ".Migrate") == true)
                            {
                                File.Delete(DatFilePath + ".Migrate");
                            }
                            File.Copy(DatFilePath, DatFilePath + ".Migrate");
                            File.Delete(DatFilePath);
                        }
                        continue;
                    }
                    // Load returns null for a file that is not valid XML. That name is then not
                    // recorded, so a backup file with the same name still gets its turn.
                    BizDataSet bizFile = Load(DatFilePath);
                    if (bizFile != null && MigrateXSDRecordsToSQLiteDB(bizFile, BizName) == true)
                    {
                        BizName_List.Add(BizName);
                    }
                    logger.PublishMsg(LogLevel.LOG_INFORMATION, true, "对" + DatFilePath + "文件进行数据转换结束");
                    if (File.Exists(DatFilePath + ".Migrate") == true)
                    {
                        File.Delete(DatFilePath + ".Migrate");
                    }
                    File.Copy(DatFilePath, DatFilePath + ".Migrate");
                    File.Delete(DatFilePath);
                }

                // The second pass follows the same primary-before-backup order for
                // earlier-generation db3 files.
                string[] oldDB3FilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".db3");
                string[] oldDB3BakFilePaths = Directory.GetFiles(svrPath, "*." + TodayString + ".db3.bk");
                string[] oldDB3FilePathsAll = new string[oldDB3FilePaths.Length + oldDB3BakFilePaths.Length];
                oldDB3FilePaths.CopyTo(oldDB3FilePathsAll, 0);
                oldDB3BakFilePaths.CopyTo(oldDB3FilePathsAll, oldDB3FilePaths.Length);
                // Cleared so that success in the .dat pass does not make the db3 pass skip a file
                // with the same business name.
                BizName_List.Clear();
                foreach (string DB3FilePath in oldDB3FilePathsAll)
                {
                    string oldFileName = Path.GetFileName(DB3FilePath);
                    string BizName = oldFileName.Substring(0, oldFileName.IndexOf('.'));
                    if (BizName_List.Contains(BizName) == true)
                    {
                        if (File.Exists(DB3FilePath) == true)
                        {
                            if (File.Exists(DB3FilePath + ".Migrate") == true)
                            {
                                File.Delete(DB3FilePath + ".Migrate");
                            }
                            File.Copy(DB3FilePath, DB3FilePath + ".Migrate");
                            File.Delete(DB3FilePath);
                        }
                        continue;
                    }
                    // Only files whose name before the first dot is exactly "FJY" or "GGT" are
                    // converted and renamed. Any other db3 file in the folder is left untouched,
                    // because only these two names ever enter BizName_List.
                    if (BizName == FJY_BizName || BizName == GGT_BizName)
                    {
                        if (MigrateDBRecordsToSQLiteDB(DB3FilePath, BizName) == true)
                        {
                            BizName_List.Add(BizName);
                        }
                        logger.PublishMsg(LogLevel.LOG_INFORMATION, true, "对" + DB3FilePath + "文件进行数据转换结束");
                        if (File.Exists(DB3FilePath + ".Migrate") == true)
                        {
                            File.Delete(DB3FilePath + ".Migrate");
                        }
                        File.Copy(DB3FilePath, DB3FilePath + ".Migrate");
                        File.Delete(DB3FilePath);
                    }
                }

            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "数据兼容性转换失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)位置:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Copies only ID, data and ProcID from each row not flagged deleted, working under a lock
        /// on the data set. It returns true even when nothing was copied, and false if writing or
        /// clearing throws, after logging the error.
        /// </summary>
        private static bool MigrateXSDRecordsToSQLiteDB(BizDataSet bizDataSet, string BizName)
        {
            //EtyInfoRecord
            try
            {
                List<EtyBizRecord> bizRecordList = new List<EtyBizRecord>();

                if (null != bizDataSet)
                {
                    lock (bizDataSet)
                    {
                        foreach (BizDataSet.BizRow bizRow in bizDataSet.Biz.Rows)
                        {
                            if (bizRow.deleted == false)
                            {
                                EtyBizRecord etyInfoRecord = new EtyBizRecord();
                                etyInfoRecord.ID = bizRow.ID;
                                etyInfoRecord.Data = bizRow.data;
                                etyInfoRecord.ProcID = bizRow.ProcID;
                                bizRecordList.Add(etyInfoRecord);
                            }
                        }
                    }
                }

                if (bizRecordList.Count > 0)
                {
                    AddBizRecList2SQLiteDB(BizName, bizRecordList);
                }
                // This is reached only when bizDataSet is not null. Load returns null for a file
                // it cannot parse and the caller skips that case, so the call that follows has one.
                bizDataSet.Clear();
                return true;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "数据转换失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads the whole table named after the business name from a file in the older layout.
        /// Each row's columns are converted into an EtyBizRecord, and the list is written to the
        /// current store in one call. A NULL in any column converted with Convert.ToInt32 or
        /// ToInt16 throws InvalidCastException, which fails the whole file and returns false.
        /// </summary>
        private static bool MigrateDBRecordsToSQLiteDB(string FilePath, string BizName)
        {
            try
            {
                List<EtyBizRecord> bizRecordList = new List<EtyBizRecord>();
                SQLiteConnection sqliteConn = new SQLiteConnection("Data Source=" + FilePath);
                sqliteConn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                // The table name is concatenated into the SQL text. The only caller passes "FJY"
                // or "GGT".
                cmd.CommandText = "SELECT * FROM " + BizName + " " + OrderByIDClause;
                cmd.ExecuteNonQuery();
                SQLiteDataReader sqlDataReader = cmd.ExecuteReader();
                while (sqlDataReader.Read())
                {
                    EtyBizRecord etyBizRecord = new EtyBizRecord();
                    etyBizRecord.ID = Convert.ToInt32(sqlDataReader["ID"]);
                    // The cast requires Data to be stored as a blob. A text value throws and fails
                    // the file.
                    etyBizRecord.Data = (byte[])sqlDataReader["Data"];
                    etyBizRecord.ClntOrdrID = Convert.ToString(sqlDataReader["ClientOrderID"]);
                    etyBizRecord.LockID = Convert.ToInt32(sqlDataReader["LockID"]);
                    etyBizRecord.LockTime = Convert.ToInt32(sqlDataReader["LockTime"]);
                    etyBizRecord.GroupID = Convert.ToInt16(sqlDataReader["GroupID"]);
                    etyBizRecord.BizTp = Convert.ToString(sqlDataReader["BizTp"]);
                    etyBizRecord.InstrTp = Convert.ToString(sqlDataReader["InstrTp"]);
                    etyBizRecord.State = Convert.ToInt16(sqlDataReader["State"]);
                    etyBizRecord.ResultCode = Convert.ToString(sqlDataReader["ResultCode"]);
                    if (etyBizRecord != null)
                    {
                        bizRecordList.Add(etyBizRecord);
                    }
                }
                // The reader is closed before the connection it reads from. This cleanup runs only
                // on success.
                sqlDataReader.Close();
                cmd.Connection.Close();
                sqlDataReader.Dispose();
                cmd.Connection.Dispose();
                cmd.Dispose();

                if (bizRecordList.Count > 0)
                {
                    AddBizRecList2SQLiteDB(BizName, bizRecordList);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, FilePath + "文件数据转换失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Every new instance reruns the full initialization, including clearing and rebuilding the
        /// shared prefix map.
        /// </summary>
        public ISTManageBIZ()
        {
            InitBiz();
        }

        ~ISTManageBIZ()
        {
        }

        /// <summary>
        /// Returns null for a prefix that InitSQLiteDB did not register, for example one whose
        /// files could not be initialized. Otherwise it opens the main file from the stored
        /// connection string and attaches today's backup path as bk. ATTACH lasts only for the
        /// connection that ran it, so every new connection must repeat it before SQL can name
        /// bk.&lt;table&gt;. The caller owns the returned connection and must dispose it.
        /// </summary>
        private static SQLiteConnection OpenSQLiteConnection(string _DBFileNamePrefix)
        {
            if (DBFlNmPrfx2DBConnectString.ContainsKey(_DBFileNamePrefix) == false)
            {
                return null;
            }
            string todayFoldOfDailyData = ConfigInfoXML.GetInstance().TodayFoldOfISTDailyData;
            string DBFileToday_Path = Path.Combine(todayFoldOfDailyData, _DBFileNamePrefix + "." + TodayString + "." + SQLiteFile_Suffix);
            string DBFileToday_BakPath = Path.Combine(todayFoldOfDailyData, _DBFileNamePrefix + "." + TodayString + "." + SQLiteFile_Suffix + "." + Backup_String);
            SQLiteConnection conn = null;
            conn = new SQLiteConnection(DBFlNmPrfx2DBConnectString[_DBFileNamePrefix]);
            conn.Open();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            string strCmd = "attach database @bkPath as bk";
            cmd.CommandText = strCmd;
            // The backup path is bound as a parameter rather than concatenated into the ATTACH
            // statement.
            cmd.Parameters.AddWithValue("@bkPath", DBFileToday_BakPath);
            cmd.ExecuteNonQuery();
            return conn;
        }

        /// <summary>
        /// Releases what a failed write leaves open; disposing an uncommitted transaction rolls it
        /// back. Any of the three may still be null.
        /// </summary>
        private static void ReleaseSQLiteObjects(SQLiteTransaction _transaction, SQLiteCommand _command, SQLiteConnection _connection)
        {
            if (null != _transaction) _transaction.Dispose();
            if (null != _command) _command.Dispose();
            if (null != _connection) _connection.Dispose();
        }

        /// <summary>
        /// The prefix is the plain concatenation of the two strings, with no separator. For
        /// example, "FJY" and "ABC" give "FJYABC". The table name is the same string, because
        /// CreateSQLiteDBFile names the table after the prefix.
        /// </summary>
        private static string ConvertBizName2DBFileNamePrefix(string _bizName, string _bizType)
        {
            return _bizName + _bizType;
        }

        private static string ConvertBizName2DBTableName(string _bizName, string _bizType)
        {
            return ConvertBizName2DBFileNamePrefix(_bizName, _bizType);
        }

        /// <summary>
        /// Returns 0 when the prefix is not registered or the table has no rows. Only the main file
        /// is queried; the attached bk copy is not consulted.
        /// </summary>
        private static int GetPerDBTableMaxIDValue(string _dbFileNamePrefixStr, string _dbTableName)
        {
            int maxVal = 0;
            if (DBFlNmPrfx2DBConnectString.ContainsKey(_dbFileNamePrefixStr) != false)
            {
                SQLiteConnection DBConnect = OpenSQLiteConnection(_dbFileNamePrefixStr);
                SQLiteCommand cmd_query = new SQLiteCommand() { Connection = DBConnect, CommandText = "SELECT max(id) as maxval from " + _dbTableName };
                cmd_query.ExecuteNonQuery();
                SQLiteDataReader r = cmd_query.ExecuteReader();
                if (r.Read())
                {
                    // max(id) over an empty table yields SQL NULL, which arrives as DBNull and is
                    // skipped, leaving 0.
                    if (typeof(System.DBNull) != (r["maxval"].GetType()))
                    {
                        int maxValInDB = Convert.ToInt32(r["maxval"]);
                        if (maxValInDB > maxVal)
                        {
                            maxVal = maxValInDB;
                        }
                    }
                }
                r.Close();
                DBConnect.Close();
                r.Dispose();
                cmd_query.Dispose();
                DBConnect.Dispose();
            }
            return maxVal;
        }

        /// <summary>
        /// Scans every registered prefix that contains the business name anywhere in it and passes
        /// the key as both the file prefix and the table name. That matches how InitSQLiteDBFile
        /// names tables. The result is the largest ID found, or 0 when no prefix matches.
        /// </summary>
        private static int GetDBTableMaxIDValue(string _bizName)
        {
            int maxVal = 0;
            foreach (KeyValuePair<string, string> DBFlNmPrfx2ConnectString in DBFlNmPrfx2DBConnectString)
            {
                if (IsBizFileNamePrefix(DBFlNmPrfx2ConnectString.Key, _bizName) == true)
                {
                    int maxValInFile = GetPerDBTableMaxIDValue(DBFlNmPrfx2ConnectString.Key, DBFlNmPrfx2ConnectString.Key);
                    if (maxValInFile > maxVal)
                    {
                        maxVal = maxValInFile;
                    }
                }
            }
            return maxVal;
        }

        /// <summary>
        /// 查找当前FJY和GGT业务类型过往记录的可用最大ID，以复位相应的最大ID记录，让新的业务请求内容基于新的ID
        /// </summary>
        private static void ScanFJYGGTMaxID()
        {
            // The stored maximum is raised by one to give the next free ID. For example, a largest
            // stored ID of 57 sets the counter to 58, and empty stores give 1. A failure here is
            // only logged, so the counters keep their previous values.
            try
            {
                MaxFJYID = GetDBTableMaxIDValue(FJY_BizName);
                MaxFJYID++;
                logger.PublishMsg(LogLevel.LOG_INFORMATION, "MaxFJYID:" + MaxFJYID);

                MaxGGTID = GetDBTableMaxIDValue(GGT_BizName);
                MaxGGTID++;
                logger.PublishMsg(LogLevel.LOG_INFORMATION, "MaxGGTID:" + MaxGGTID);
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "重置FJY最大ID失败,原因:" + e.Message + ",类型:" + e.GetType().ToString() + ",位置:" + e.StackTrace);
            }
        }

        /// <summary>
        /// 查找指定类型业务的业务数据
        /// </summary>
        /// <param name="_bizName">业务名称，委托，FJY，GGT</param>
        /// <returns></returns>
        [Obsolete("这个函数已不被使用，而且设计有误，太低效，备用网关早于1.3版本时使用，备用网关升级到1.3及以上版本之后，这个函数不会被调用到")]
        public static BizInfo GetBizInfo(string _bizName)
        {
            // _isLog limits the warning to one log entry per process. The method always returns
            // null.
            if (_isLog == false)
            {
                logger.PublishMsg(LogLevel.LOG_INFORMATION, "备用网关尝试获取数据，但备用网关版本较低，请升级备用网关。");
                _isLog = true;
            }
            return null;
        }

        /// <summary>
        /// 查找指定类型业务的业务数据(post机使用)
        /// </summary>
        /// <param name="_bizName">业务名称，FJY，GGT</param>
        /// <returns></returns>
        public static Dictionary<string, List<EtyInfoRecord>> GetEtyInfo(string _bizName)
        {
            // The out argument replaces the dictionary created here. Any result other than
            // RSERV_SUCCESS is returned as null, not as an empty dictionary.
            Dictionary<string, List<EtyInfoRecord>> etyInfos = new Dictionary<string, List<EtyInfoRecord>>();
            if (GetInfoRecord(_bizName, out etyInfos) != RSERV_ERR_TYPE.RSERV_SUCCESS)
            {
                return null;
            }

            return etyInfos;
        }

        /// <summary>
        /// 进行每日初始化工作，需要每日执行该函数进行刷新
        /// </summary>
        public static void DailyInit()
        {
            // Called at midnight, so TodayString now gives the new day and InitBiz builds that
            // day's files and map. Creating XMLFileDir first means the migration check finds an
            // empty folder rather than a missing one.
            string svrPath = ConfigInfoXML.GetInstance().XMLFileDir;
            if (Directory.Exists(svrPath) == false)
            {
                Directory.CreateDirectory(svrPath);
            }

            InitBiz();

        }

        /// <summary>
        /// 检查指定的SQLite数据库文件是否损坏
        /// </summary>
        /// <param name="_dbFileName"></param>
        /// <returns></returns>
        private static bool CheckSQLiteDBFile(string _dbFileName, string _tableName)
        {
            //打开数据库
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + _dbFileName);
            // Open sits outside the try, so an error while opening reaches the caller
            // (InitSQLiteDBFile logs it and registers nothing). A file counts as valid only if
            // "select count(*)" on the expected table succeeds, so a file missing that table is
            // treated as damaged.
            conn.Open();
            SQLiteCommand cmd = null;
            bool isValid = true;
            try
            {
                cmd = new SQLiteCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select count(*) from " + _tableName;
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                isValid = false;
            }

            if (cmd != null)
            {
                cmd.Dispose();
            }
            conn.Close();
            conn.Dispose();
            return isValid;
        }

        /// <summary>
        /// 创建SQLite数据库文件
        /// </summary>
        /// <param name="_dbFileName"></param>
        /// <param name="_tableName"></param>
        /// <returns></returns>
        private static SQLiteConnection CreateSQLiteDBFile(string _dbFileName, string _tableName)
        {
            // File.Create makes a zero-length file, truncating any file already at that path, and
            // SQLite then treats it as a new database. The table is named after the prefix and
            // gets the columns listed below. The open connection is returned, or null after the
            // failure is logged.
            try
            {
                string FilePrefix = "Data Source=" + _dbFileName;
                FileStream fs = File.Create(_dbFileName);
                fs.Close();
                fs.Dispose();

                SQLiteConnection conn = new SQLiteConnection(FilePrefix);
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;

                //创建数据库表
                cmd.CommandText = "create table " + _tableName + "(id integer primary key," +
                                                     "ClientOrderID char(10)," +
                                                     "OrgnlClientOrderID char(10)," +
                                                     "GroupID short," +
                                                     "BizTp char(6)," +
                                                     "InstrTp char(3)," +
                                                     "State byte," +
                                                     "ResultCode char(8)," +
                                                     "CheckField Text," +
                                                     "Data Text," +
                                                     "OldData binary," +
                                                     "BYZD Text)";
                cmd.ExecuteNonQuery();

                //创建数据库表的索引
                cmd.CommandText = "create unique index id_idx on " + _tableName + "(id)";
                cmd.ExecuteNonQuery();

                logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + _dbFileName + "文件生成成功，并创建数据库表成功!");
                return conn;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "创建数据库(" + _dbFileName + ")文件失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// 初始化SQLite数据库
        /// </summary>
        /// <param name="_dbFileNamePrefix">SQLite数据库文件的前缀名</param>
        /// <returns></returns>
        private static string InitSQLiteDBFile(string _dbFileNamePrefix)
        {
            // Makes sure the pair of files exists and both hold the expected table, then returns
            // the connection string used to register the prefix. It returns null when any step
            // throws. Before a damaged file is deleted, it is copied to "<path>.bad_bk", replacing
            // any older copy. When both files exist and both are valid, they are left as they are
            // and not compared.
            string todayFoldOfDailyData = ConfigInfoXML.GetInstance().TodayFoldOfISTDailyData;
            string DBFile_Path = Path.Combine(todayFoldOfDailyData, _dbFileNamePrefix + "." + TodayString + "." + SQLiteFile_Suffix);
            string DBFile_String = "Data Source=" + DBFile_Path;
            string DBFile_BakPath = Path.Combine(todayFoldOfDailyData, _dbFileNamePrefix + "." + TodayString + "." + SQLiteFile_Suffix + "." + Backup_String);
            Boolean isDBFile_Exist = true;
            Boolean isDBFileBak_Exist = true;

            try
            {
                //检查当前Today数据库文件是否存在
                if (File.Exists(DBFile_Path) == false)
                {
                    //如果不存在
                    isDBFile_Exist = false;
                    logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_Path + "文件不存在,开始创建并初始化该文件");
                }

                //检查当前Today数据备份文件是否存在
                if (File.Exists(DBFile_BakPath) == false)
                {
                    //如果不存在
                    isDBFileBak_Exist = false;
                    logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_BakPath + "文件不存在,开始创建并初始化该文件");
                }

                //对4种情况进行分别处理
                if (isDBFile_Exist == false && isDBFileBak_Exist == false)
                {//<1>当前数据库不存在 && 备用数据库也不存在
                    CreateSQLiteDBFile(DBFile_Path, _dbFileNamePrefix);
                    CreateSQLiteDBFile(DBFile_BakPath, _dbFileNamePrefix);
                }
                else if (isDBFile_Exist == true && isDBFileBak_Exist == false)
                {//<2>当前数据库存在，但备用数据库不存在
                    // If only the main file exists, a valid main file is copied to make the
                    // backup. A damaged one is set aside, and both files are recreated empty.
                    if (CheckSQLiteDBFile(DBFile_Path, _dbFileNamePrefix) == true)
                    {
                        File.Copy(DBFile_Path, DBFile_BakPath);
                    }
                    else
                    {
                        logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_Path + "文件损坏,重新创建并初始化该文件");
                        if (File.Exists(DBFile_Path + ".bad_bk") == true)
                        {
                            File.Delete(DBFile_Path + ".bad_bk");
                        }
                        File.Copy(DBFile_Path, DBFile_Path + ".bad_bk");
                        File.Delete(DBFile_Path);
                        CreateSQLiteDBFile(DBFile_Path, _dbFileNamePrefix);
                        CreateSQLiteDBFile(DBFile_BakPath, _dbFileNamePrefix);
                    }
                }
                else if (isDBFile_Exist == false && isDBFileBak_Exist == true)
                {//<3>当前数据库不存在 && 备用数据库存在
                    // If only the backup exists, a valid backup restores the main file. A damaged
                    // one is set aside, and both files are recreated empty.
                    if (CheckSQLiteDBFile(DBFile_BakPath, _dbFileNamePrefix) == true)
                    {
                        File.Copy(DBFile_BakPath, DBFile_Path);
                    }
                    else
                    {
                        logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_BakPath + "文件损坏,重新创建并初始化该文件");
                        if (File.Exists(DBFile_BakPath + ".bad_bk") == true)
                        {
                            File.Delete(DBFile_BakPath + ".bad_bk");
                        }
                        File.Copy(DBFile_BakPath, DBFile_BakPath + ".bad_bk");
                        File.Delete(DBFile_BakPath);
                        CreateSQLiteDBFile(DBFile_Path, _dbFileNamePrefix);
                        CreateSQLiteDBFile(DBFile_BakPath, _dbFileNamePrefix);
                    }
                }
                else if (isDBFile_Exist == true && isDBFileBak_Exist == true)
                {//<4>当前数据库存在 && 备用数据库存在
                    if (true == isDBFile_Exist)
                    {
                        if (true == isDBFileBak_Exist)
                        {
                            bool isDBFile_Exist_Normal = false;
                            bool isDBFileBak_Exist_Normal = false;
                            if (CheckSQLiteDBFile(DBFile_Path, _dbFileNamePrefix) == true)
                            {//当前数据文件未损坏
                                isDBFile_Exist_Normal = true;
                            }
                            if (CheckSQLiteDBFile(DBFile_BakPath, _dbFileNamePrefix) == true)
                            {//备用数据文件未损坏
                                isDBFileBak_Exist_Normal = true;
                            }

                            // If both files are damaged, both are set aside and recreated empty,
                            // so that prefix starts the day with no records.
                            if (false == isDBFile_Exist_Normal && false == isDBFileBak_Exist_Normal)
                            {
                                //当前数据文件 和 备用数据文件 都已损坏
                                logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_Path + "文件损坏,重新创建并初始化该文件");
                                logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_BakPath + "文件损坏,重新创建并初始化该文件");
                                if (File.Exists(DBFile_Path + ".bad_bk") == true)
                                {
                                    File.Delete(DBFile_Path + ".bad_bk");
                                }
                                File.Copy(DBFile_Path, DBFile_Path + ".bad_bk");
                                if (File.Exists(DBFile_BakPath + ".bad_bk") == true)
                                {
                                    File.Delete(DBFile_BakPath + ".bad_bk");
                                }
                                File.Copy(DBFile_BakPath, DBFile_BakPath + ".bad_bk");
                                File.Delete(DBFile_Path);
                                File.Delete(DBFile_BakPath);
                                CreateSQLiteDBFile(DBFile_Path, _dbFileNamePrefix);
                                CreateSQLiteDBFile(DBFile_BakPath, _dbFileNamePrefix);
                            }
                            else if (true == isDBFile_Exist_Normal && false == isDBFileBak_Exist_Normal)
                            {
                                //当前数据文件未损坏, 但备用数据文件已经损坏
                                logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_BakPath + "文件损坏,重新创建并初始化该文件");
                                if (File.Exists(DBFile_BakPath + ".bad_bk") == true)
                                {
                                    File.Delete(DBFile_BakPath + ".bad_bk");
                                }
                                // The damaged backup is set aside and replaced with a copy of the
                                // valid main file.
                                File.Copy(DBFile_BakPath, DBFile_BakPath + ".bad_bk");
                                File.Delete(DBFile_BakPath);
                                File.Copy(DBFile_Path, DBFile_BakPath);
                            }
                            else if (false == isDBFile_Exist_Normal)
                            {
                                if (true == isDBFileBak_Exist_Normal)
                                {
                                    //当前数据文件已损坏, 但备用数据文件未损坏
                                    logger.PublishMsg(LogLevel.LOG_INFORMATION, "数据库" + DBFile_Path + "文件损坏,重新创建并初始化该文件");
                                    if (File.Exists(DBFile_Path + ".bad_bk") == true)
                                    {
                                        File.Delete(DBFile_Path + ".bad_bk");
                                    }
                                    // The damaged main file is set aside and replaced with a copy
                                    // of the valid backup.
                                    File.Copy(DBFile_Path, DBFile_Path + ".bad_bk");
                                    File.Delete(DBFile_Path);
                                    File.Copy(DBFile_BakPath, DBFile_Path);
                                }
                            }
                        }
                    }

                }
                //打开数据库
                string isAttachSentence = "Data Source=" + DBFile_Path;
                // The connection is opened and the attach is run here to prove the main file opens
                // and the backup can be attached. A failure goes to the catch, so the prefix is
                // never registered. Only the string is returned, because OpenSQLiteConnection
                // attaches again on each new connection.
                SQLiteConnection conn = new SQLiteConnection(isAttachSentence);
                conn.Open();
                SQLiteCommand cmd_attach_bk = new SQLiteCommand() { Connection = conn, CommandText = "attach database @bkPath as bk" };
                cmd_attach_bk.Parameters.AddWithValue("@bkPath", DBFile_BakPath);
                cmd_attach_bk.ExecuteNonQuery();
                return isAttachSentence;
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "创建数据库(" + DBFile_Path + ")失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
            }
            return null;

        }

        /// <summary>
        /// This is a case-sensitive substring test, not a starts-with test. For example, "FJYInfo"
        /// contains "FJY", and so would any prefix with "FJY" in the middle.
        /// </summary>
        private static bool IsBizFileNamePrefix(string _bizFlNmPrefix, string _bizFileNameLeading)
        {
            if (_bizFlNmPrefix.Contains(_bizFileNameLeading) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// InitSQLiteDB uses this to skip every db3 file in the daily folder whose prefix contains
        /// neither FJY nor GGT.
        /// </summary>
        private static bool IsBizFileNamePrefix(string _bizFlNmPrefix)
        {
            if (IsBizFileNamePrefix(_bizFlNmPrefix, FJY_BizName) == true
              || IsBizFileNamePrefix(_bizFlNmPrefix, GGT_BizName) == true
                )
            {
                return true;
            }
            return false;
        }

        private static void InitSQLiteDB()
        {
            //遍历数据目录中的FJY和GGT数据文件
            logger.PublishMsg(LogLevel.LOG_INFORMATION, true, "开始初始化数据库");
            try
            {
                // The map is cleared and rebuilt entirely inside this lock.
                lock (DBFlNmPrfx2DBConnectString)
                {
                    //1.每天不重复的进行一次清理工作,退出所有的数据库
                    DBFlNmPrfx2DBConnectString.Clear();


                    //2.扫描目录中的数据库文件
                    string todayFoldOfDailyData = ConfigInfoXML.GetInstance().TodayFoldOfISTDailyData;
                    if (Directory.Exists(todayFoldOfDailyData) == false)
                    {
                        Directory.CreateDirectory(todayFoldOfDailyData);
                    }

                    string[] tmpSQLiteDBFiles = Directory.GetFiles(todayFoldOfDailyData, "*." + TodayString + "." + SQLiteFile_Suffix);
                    // Backup files are listed too, so a prefix whose main file was lost still gets
                    // initialized and restored from its backup.
                    string[] tmpSQLiteDBFiles_Bak = Directory.GetFiles(todayFoldOfDailyData, "*." + TodayString + "." + SQLiteFile_Suffix + "." + Backup_String);
                    List<string> DBFileNamePrefixList = new List<string>();
                    foreach (string tmpSQLiteDBFileName in tmpSQLiteDBFiles_Bak)
                    {
                        string todayDailyData_SQLiteDB_FileName = Path.GetFileName(tmpSQLiteDBFileName);
                        // The prefix is the file name up to its first dot. It becomes both the map
                        // key and the table name.
                        string todayDailyData_SQLiteDB_FileNamePrefix = todayDailyData_SQLiteDB_FileName.Substring(0, todayDailyData_SQLiteDB_FileName.IndexOf('.'));
                        if (IsBizFileNamePrefix(todayDailyData_SQLiteDB_FileNamePrefix) == true)
                        {
                            // Both lists are merged without duplicates, so each prefix is
                            // initialized once even when both of its files are present.
                            if (-1 == DBFileNamePrefixList.IndexOf(todayDailyData_SQLiteDB_FileNamePrefix))
                            {
                                DBFileNamePrefixList.Add(todayDailyData_SQLiteDB_FileNamePrefix);
                            }
                        }
                    }

                    foreach (string tmpSQLiteDBFileName in tmpSQLiteDBFiles)
                    {
                        string todayDailyData_SQLiteDB_FileName = Path.GetFileName(tmpSQLiteDBFileName);
                        string todayDailyData_SQLiteDB_FileNamePrefix = todayDailyData_SQLiteDB_FileName.Substring(0, todayDailyData_SQLiteDB_FileName.IndexOf('.'));
                        if (IsBizFileNamePrefix(todayDailyData_SQLiteDB_FileNamePrefix) == true)
                        {
                            if (-1 == DBFileNamePrefixList.IndexOf(todayDailyData_SQLiteDB_FileNamePrefix))
                            {
                                DBFileNamePrefixList.Add(todayDailyData_SQLiteDB_FileNamePrefix);
                            }
                        }
                    }

                    foreach (string todayDailyData_SQLiteDB_FileNamePrefix in DBFileNamePrefixList)
                    {
                        logger.PublishMsg(LogLevel.LOG_INFORMATION, true, "初始化" + todayDailyData_SQLiteDB_FileNamePrefix + "数据库文件");

                        //判断,假如同业务名称的SQLITE 文件已存在，那么退出，不再进入初始化，对同名的XML和SQLITE文件，只准备确认或初始化SQLITE文件
                        if (DBFlNmPrfx2DBConnectString.ContainsKey(todayDailyData_SQLiteDB_FileNamePrefix) == true)
                        {
                            logger.PublishMsg(LogLevel.LOG_WARNING, todayDailyData_SQLiteDB_FileNamePrefix + "数据库文件已经初始化，跳过本次初始化");
                            continue;
                        }

                        //非过期文件，则进行初始化
                        string connectionStr = InitSQLiteDBFile(todayDailyData_SQLiteDB_FileNamePrefix);

                        // A prefix whose initialization failed is left out of the map, so
                        // OpenSQLiteConnection returns null for it for the rest of the day.
                        if (connectionStr != null)
                        {
                            DBFlNmPrfx2DBConnectString[todayDailyData_SQLiteDB_FileNamePrefix] = connectionStr;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "初始化数据库失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
            }
            logger.PublishMsg(LogLevel.LOG_INFORMATION, true, "初始化数据库结束!");
        }

        /// <summary>
        /// 加载XML数据文件中的内容到BizDataSet中
        /// </summary>
        /// <param name="_fileName">XML数据文件名</param>
        private static BizDataSet Load(string _fileName)
        {
            // The file is read through a decrypting stream from GlobalCrypt, then parsed as XML
            // into a new BizDataSet.
            BizDataSet bizDataSet = new BizDataSet();
            //打开文件
            FileStream fileStream = File.Open(_fileName, FileMode.Open, FileAccess.Read);
            //解密
            CryptoStream decryStream = new CryptoStream(fileStream, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
            //打开XmlTextReader
            try
            {
                XmlTextReader xmlTxtReader = new XmlTextReader(decryStream);
                // With no resolver, the reader does not fetch external entities or DTDs that the
                // decrypted XML refers to.
                xmlTxtReader.XmlResolver = null;
                //读取文件内容，解析到BizDataSet中
                bizDataSet.ReadXml(xmlTxtReader);
                //关闭解密流
                decryStream.Close();
                //关闭文件打开流
                fileStream.Close();
                return bizDataSet;
            }
            catch (XmlException e)
            {
                // Only XmlException is caught here and turned into a null result. Other
                // exceptions, such as a decryption failure, reach the caller.
                fileStream.Close();
                logger.PublishMsg(LogLevel.LOG_ERROR, true, "加载XML数据文件(" + _fileName + ")失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                bizDataSet.Clear();
                return null;
            }
        }

        /// <summary>
        /// 保存写到数据文件中
        /// </summary>
        /// <param name="_bizData">XML数据包</param>
        public static void Save(BizInfo _bizData)
        {
            // With no rows, the method returns before the reconcile step, so previously stored
            // records are kept. Otherwise the stored IDs are read, every incoming row not flagged
            // deleted is written and its ID taken off that list, and the IDs still left are
            // deleted. For example, stored 1, 2, 3 and incoming 2, 3, 4 write 2, 3 and 4 and
            // delete 1. Rows flagged deleted keep their ID on the list, so a stored copy is
            // removed.
            if (_bizData.DataSet.Biz.Count <= 0)
            {
                return;
            }

            //如果返回记录实体ID集合不为空
            List<int> etyInfoRecIDs = new List<int>();
            //根据指定业务名称查找并获取到原来的已经保存的记录ID号
            GetInfoRecordIDList(_bizData.BizName, out etyInfoRecIDs);

            //判断本地数据存储目录是否存在
            string svrPath = ConfigInfoXML.GetInstance().TodayFoldOfISTDailyData;
            if (Directory.Exists(svrPath) == false)
            {
                Directory.CreateDirectory(svrPath);
            }

            List<EtyBizRecord> etyInfoRecords = new List<EtyBizRecord>();
            if (null != _bizData.DataSet)
            {
                lock (_bizData.DataSet)
                {
                    foreach (BizDataSet.BizRow bizRow in _bizData.DataSet.Biz.Rows)
                    {
                        if (bizRow.deleted == false)
                        {
                            EtyBizRecord etyInfoRecord = new EtyBizRecord();
                            etyInfoRecord.ID = bizRow.ID;
                            etyInfoRecord.Data = bizRow.data;
                            etyInfoRecord.ProcID = bizRow.ProcID;
                            etyInfoRecords.Add(etyInfoRecord);
                            // Remove takes out only the first match, which is enough as long as
                            // the stored ID list has no duplicates.
                            if (etyInfoRecIDs.Contains(etyInfoRecord.ID) == true)
                            {
                                etyInfoRecIDs.Remove(etyInfoRecord.ID);
                            }
                        }
                    }
                }

            }

            //本次应答记录必需
            if (etyInfoRecords.Count > 0)
            {
                AddBizRecList2SQLiteDB(_bizData.BizName, etyInfoRecords);
            }

            //多余查找到的原来已经保存的记录全部删除
            DeleteInfoRecordList(_bizData.BizName, etyInfoRecIDs);
        }

        /// <summary>
        /// Performs the same reconcile as the other overload, separately for each key's store.
        /// There is no early return, so an empty list for a key writes nothing and leaves every ID
        /// found for that key on the delete list.
        /// </summary>
        public static void Save(Dictionary<string, List<EtyInfoRecord>> File2EtyInfoRecords, string _bizName)
        {
            //判断本地数据存储目录是否存在
            string svrPath = ConfigInfoXML.GetInstance().TodayFoldOfISTDailyData;
            if (Directory.Exists(svrPath) == false)
            {
                Directory.CreateDirectory(svrPath);
            }

            foreach (KeyValuePair<string, List<EtyInfoRecord>> File2EtyInfoRecord in File2EtyInfoRecords)
            {
                string _fileKey = File2EtyInfoRecord.Key;
                List<EtyInfoRecord> _bizData = File2EtyInfoRecord.Value;

                //如果返回记录实体ID集合不为空
                List<int> etyInfoRecIDs = new List<int>();
                //查询原来的数据的个数
                GetInfoRecordIDList(_bizName, _fileKey, out etyInfoRecIDs);
                foreach (EtyInfoRecord etyInfoRecord in _bizData)
                {
                    if (etyInfoRecIDs.Contains(etyInfoRecord.ID) == true)
                    {
                        etyInfoRecIDs.Remove(etyInfoRecord.ID);
                    }
                }
                //保存本次应答记录
                AddInfoRecList2SQLiteDB(_bizName, _bizData);

                //多余查找到的原来已经保存的记录全部删除
                DeleteBizRecOfPerSQLiteDB(_bizName, _fileKey, etyInfoRecIDs);
            }
        }

        /// <summary>
        /// Always returns 0. Calling it again replaces the static timer field with a new timer
        /// without stopping the old one.
        /// </summary>
        public static int DailyInitTimerInit()
        {
            CreateDailyInitTimer();
            return 0;
        }

        private static int CreateDailyInitTimer()
        {
            dailyInitTimer = new System.Timers.Timer();
            // The timer fires once a second on a thread-pool thread and keeps repeating, so the
            // handler runs about sixty times during minute 00:00.
            dailyInitTimer.Interval = 1000;

            dailyInitTimer.Elapsed += new ElapsedEventHandler(dailyInitTimer_Elapsed);

            dailyInitTimer.Enabled = true;

            return 0;
        }

        /// <summary>
        /// In minute 00:00, the first tick that finds the flag false runs both daily resets and
        /// sets the flag, and later ticks in that minute do nothing. During minute 00:01, the flag
        /// is cleared for the next night. If no tick lands within minute 00:00, that night's reset
        /// does not happen. Exceptions are swallowed by the empty catch.
        /// </summary>
        private static void dailyInitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // hasDailyInit holds a boxed bool and is read by cast. Every read and write of it
                // happens inside this block.
                lock (hasDailyInit)
                {
                    if (DateTime.Now.Hour == 0)
                    {
                        if (DateTime.Now.Minute == 0)
                        {
                            if ((bool)hasDailyInit == false)
                            {
                                // The flag is set only after both resets return. If either throws,
                                // the flag stays false and a later tick in the same minute tries
                                // both again.
                                DailyInit();
                                XMLStreamServer.GetInstance().DailyInit();
                                logger.PublishMsg(LogLevel.LOG_INFORMATION, "D-COM网关跨天重置D-COM业务终端临时缓存数据");
                                hasDailyInit = true;
                            }
                        }
                    }

                    // The flag is cleared only in minute 00:01, one minute after the reset window,
                    // so the next midnight can run the reset again.
                    if (DateTime.Now.Hour == 0)
                    {
                        if (DateTime.Now.Minute == 1)
                        {
                            hasDailyInit = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }


}

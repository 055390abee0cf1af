/*
 * Maintains two pairs of SQLite files for ZDGD data, a config database and a proc-info database,
 * each kept as a main file plus a copy with a ".bk" suffix, and runs the remote ZDGD_SubCash
 * operation against them. Table lists are read from sqlite_master and matched by regex or
 * case-insensitive name so that tables can be created where absent or emptied in both files of a
 * pair. IsSQLiteDBAvailable checks a pair on disk, moves damaged files to ".bad_bk" and restores a
 * missing or damaged file from its intact partner. Writes to config rows go through
 * OpenSQLiteConnection, which attaches the ".bk" file as schema "bk" so that one transaction
 * updates the main and backup tables together. ZDGD_SubCash holds a lock on the static
 * BizName2ZDGDDataStorInfoDic while it checks, subtracts and logs, so calls in the same process
 * run that sequence one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using System.Data;
using System.Data.SQLite;

using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using System.Windows.Forms;


namespace MISAREN.DCOM.ISTConfig
{
    public partial class ISTCfg : MarshalByRefObject, MISAREN.DCOM.Remoting.IISTCfg
    {
        /// <summary>
        /// Runs a caller-supplied DDL statement against the main config file only. The result is
        /// false only when that file does not exist; an SQL error is logged inside
        /// ExecutNonQuerySQL and thrown on to the caller.
        /// </summary>
        private static bool CreateOriginZDGDConfigDBTable(string _createTableStructStatement)
        {
            string sqliteDBFullFileName = EtyZDGDDataStoreInfo.BizCfgFullFileName;
            bool succRes = ExecutNonQuerySQL(sqliteDBFullFileName, _createTableStructStatement);
            return succRes;
        }

        /// <summary>
        /// Makes sure the proc-info directory, main file and ".bk" file exist, then runs each
        /// entry's proc-info create statement in both files. A null dictionary returns before
        /// anything is touched on disk.
        /// </summary>
        private static void CreateZDGDProcInfoDB(Dictionary<string, EtyZDGDDataStoreInfo> _bizName2ZDGDDSIDic)
        {
            if (null == _bizName2ZDGDDSIDic)
            {
                return;
            }

            string sqliteDBFullFileName = EtyZDGDDataStoreInfo.BizProcInfoFullFileName;
            if (!Directory.Exists(Path.GetDirectoryName(sqliteDBFullFileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sqliteDBFullFileName));
            }
            // The file is created empty because ExecutNonQuerySQL skips and returns false for a
            // path that does not exist, so without this step no table would be created in a new
            // database.
            if (!File.Exists(sqliteDBFullFileName))
            {
                FileStream tmpFileStream = File.Create(sqliteDBFullFileName);
                tmpFileStream.Close();
                tmpFileStream.Dispose();
            }
            if (!File.Exists(sqliteDBFullFileName + @".bk"))
            {
                FileStream tmpFileStream = File.Create(sqliteDBFullFileName + @".bk");
                tmpFileStream.Close();
                tmpFileStream.Dispose();
            }

            // Each entry's statement runs first on the main file, then on the backup. An exception
            // from either call is not caught here, so it stops the loop and leaves later entries
            // without tables.
            foreach (KeyValuePair<string, EtyZDGDDataStoreInfo> kvPair in _bizName2ZDGDDSIDic)
            {
                CreateOriginZDGDProcInfoDBTable(kvPair.Value.CreateProcInfoTableStructStatement);
                CreateBackupZDGDProcInfoDBTable(kvPair.Value.CreateProcInfoTableStructStatement);
            }
            return;
        }

        /// <summary>
        /// 清空所有配置表中的数据
        /// </summary>
        /// <returns></returns>
        private static bool EmptyTablesOfZDGDConfigDB()
        {
            // Reads table names from the main and backup config files, then empties every table
            // whose name matches the config pattern, followed by every table matching the
            // cash-account pattern. Only the name is passed to EmptyZDGDConfigDBTableByTableName,
            // so that method decides which file is cleared. A name present in both lists is passed
            // twice.
            try
            {
                // GetUserTableNamesFrSQLiteDB logs its own errors and returns the names read so
                // far, so an unreadable file gives a short or empty list here instead of reaching
                // the catch below.
                List<string> tmpOriginDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                List<string> tmpBackupDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizCfgFullFileName + @".bk");

                Regex tmpRegex = new Regex(EtyZDGDDataStoreInfo.RegexPattern_ConfigTableName, RegexOptions.IgnoreCase);
                foreach (string s in tmpOriginDBTableNamesList)
                {
                    if (tmpRegex.IsMatch(s))
                    {
                        EmptyZDGDConfigDBTableByTableName(s);
                    }
                }
                foreach (string s in tmpBackupDBTableNamesList)
                {
                    if (tmpRegex.IsMatch(s))
                    {
                        EmptyZDGDConfigDBTableByTableName(s);
                    }
                }
                // Second pass with a different pattern; a name matching both patterns is emptied
                // once in each pass.
                tmpRegex = new Regex(EtyZDGDDataStoreInfo.RegexPattern_CashAccountTableName, RegexOptions.IgnoreCase);
                foreach (string s in tmpOriginDBTableNamesList)
                {
                    if (tmpRegex.IsMatch(s))
                    {
                        EmptyZDGDConfigDBTableByTableName(s);
                    }
                }
                foreach (string s in tmpBackupDBTableNamesList)
                {
                    if (tmpRegex.IsMatch(s))
                    {
                        EmptyZDGDConfigDBTableByTableName(s);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The first failure stops the remaining tables. Tables already emptied stay empty,
                // and the caller only gets false.
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                    "清空自动勾单所有配置信息表数据失败,原因:" + ex.Message
                    + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// For each business entry, creates the config table and the cash-account-right table in
        /// the main and backup config files when a table of that name is not already listed. A null
        /// dictionary does nothing.
        /// </summary>
        private static void ReplenishTablesOfZDGDConfigDB(Dictionary<string, EtyZDGDDataStoreInfo> _bizName2ZDGDDSIDic)
        {
            if (null == _bizName2ZDGDDSIDic)
            {
                return;
            }

            // Both lists are read once before the loop and are not updated as tables are created.
            // Two entries that share a table name would therefore both attempt creation.
            List<string> tmpOriginDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizCfgFullFileName);
            List<string> tmpBackupDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizCfgFullFileName + @".bk");

            //findStringDlg传入的参数,第一个参数表示要在此List中查询目标字符串,第二个参数表示要查询的目标字符串
            FindStringDlg findStringDlg = new FindStringDlg(delegate(List<string> _list, string _target)
                {
                    foreach (string tmpString in _list)
                    {
                        // Case-insensitive compare: a listed "_zdgd_abc_config" counts as present
                        // for a target "_ZDGD_ABC_Config", so no second table is created.
                        if (0 == String.Compare(tmpString, _target, true))
                        {
                            return true;
                        }
                    }
                    return false;
                });

            foreach (KeyValuePair<string, EtyZDGDDataStoreInfo> kvPair in _bizName2ZDGDDSIDic)
            {
                // Each of the four checks is independent, so a backup file missing only one table
                // gets just that table, whatever the state of the main file.
                if (!findStringDlg(tmpOriginDBTableNamesList, kvPair.Value.BizCfgTableName))
                {
                    CreateOriginZDGDConfigDBTable(kvPair.Value.CreateConfigTableStructStatement);
                }
                if (!findStringDlg(tmpOriginDBTableNamesList, kvPair.Value.CashAccountRightTableName))
                {
                    CreateOriginZDGDConfigDBTable(kvPair.Value.CreateCashAccountRightTableStructStatement);
                }

                if (!findStringDlg(tmpBackupDBTableNamesList, kvPair.Value.BizCfgTableName))
                {
                    CreateBackupZDGDConfigDBTable(kvPair.Value.CreateConfigTableStructStatement);
                }
                if (!findStringDlg(tmpBackupDBTableNamesList, kvPair.Value.CashAccountRightTableName))
                {
                    CreateBackupZDGDConfigDBTable(kvPair.Value.CreateCashAccountRightTableStructStatement);
                }
            }

            return;
        }

        /// <summary>
        /// Same scheme as EmptyTablesOfZDGDConfigDB for the proc-info pair, with one pattern. Only
        /// the name is handed to EmptyZDGDProcInfoTableByTableName, and any exception stops the
        /// loop and gives false.
        /// </summary>
        private static bool EmptyTablesOfZDGDProcInfoDB()
        {
            try
            {
                List<string> tmpOriginDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizProcInfoFullFileName);
                List<string> tmpBackupDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizProcInfoFullFileName + @".bk");

                Regex tmpRegex = new Regex(EtyZDGDDataStoreInfo.RegexPattern_ProcInfoTableName, RegexOptions.IgnoreCase);
                foreach (string s in tmpOriginDBTableNamesList)
                {
                    if (tmpRegex.IsMatch(s))
                    {
                        EmptyZDGDProcInfoTableByTableName(s);
                    }
                }
                foreach (string s in tmpBackupDBTableNamesList)
                {
                    if (tmpRegex.IsMatch(s))
                    {
                        EmptyZDGDProcInfoTableByTableName(s);
                    }
                }
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                     "清空自动勾单所有日志信息表数据失败,原因:" + ex.Message
                    + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Creates each business entry's proc-info table in the main and backup proc-info files
        /// where a case-insensitive match is not already listed. Both lists are read once before
        /// the loop.
        /// </summary>
        private static void ReplenishTablesOfZDGDProcInfoDB(Dictionary<string, EtyZDGDDataStoreInfo> _bizName2ZDGDDSIDic)
        {
            if (null == _bizName2ZDGDDSIDic)
            {
                return;
            }

            List<string> tmpOriginDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizProcInfoFullFileName);
            List<string> tmpBackupDBTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizProcInfoFullFileName + @".bk");

            //findStringDlg传入的参数,第一个参数表示要在此List中查询目标字符串,第二个参数表示要查询的目标字符串
            FindStringDlg findStringDlg = new FindStringDlg(delegate(List<string> _list, string _target)
            {
                foreach (string tmpString in _list)
                {
                    if (0 == String.Compare(tmpString, _target, true))
                    {
                        return true;
                    }
                }
                return false;
            });

            foreach (KeyValuePair<string, EtyZDGDDataStoreInfo> kvPair in _bizName2ZDGDDSIDic)
            {
                if (!findStringDlg(tmpOriginDBTableNamesList, kvPair.Value.BizProcInfoTableName))
                {
                    CreateOriginZDGDProcInfoDBTable(kvPair.Value.CreateProcInfoTableStructStatement);
                }

                if (!findStringDlg(tmpBackupDBTableNamesList, kvPair.Value.BizProcInfoTableName))
                {
                    CreateBackupZDGDProcInfoDBTable(kvPair.Value.CreateProcInfoTableStructStatement);
                }
            }

            return;
        }

        
        /// <summary>
        /// 打开指定数据库的SqliteConnection，会将该库及对应的备份库都attach到该连接上
        /// </summary>
        /// <param name="_sqlLiteFullFileName">数据库完整路径文件名</param>
        /// <returns>SQLiteConnection,成功时返回SQLiteConnection</returns>
        private static SQLiteConnection OpenSQLiteConnection(string _sqlLiteFullFileName)
        {
            // The caller owns the returned connection and must dispose it. Tables in the main file
            // are addressed by bare name and those in the backup file with the "bk." prefix, so a
            // single transaction on this connection covers both files. An exception from Open or
            // from the attach reaches the caller.
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + _sqlLiteFullFileName);
            conn.Open();

            //开始挂载备份数据库
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            // The backup path is placed between single quotes inside the SQL text rather than
            // bound as a parameter.
            cmd.CommandText = @"attach database '" + _sqlLiteFullFileName + @".bk' as bk";
            cmd.ExecuteNonQuery();

            return (conn);
        }

        /// <summary>
        /// Same as CreateOriginZDGDProcInfoDBTable, but the target is the ".bk" proc-info file; it
        /// returns false when that file has not been created yet.
        /// </summary>
        private static bool CreateBackupZDGDProcInfoDBTable(string _createTableStructStatement)
        {
            string sqliteDBFullFileName = EtyZDGDDataStoreInfo.BizProcInfoFullFileName;
            sqliteDBFullFileName += @".bk";//这是备份数据库

            bool succRes = ExecutNonQuerySQL(sqliteDBFullFileName, _createTableStructStatement);
            return succRes;
        }

        /// <summary>
        /// Runs the statement on the main proc-info file; the result is false only when the file is
        /// missing, and SQL errors are thrown on.
        /// </summary>
        private static bool CreateOriginZDGDProcInfoDBTable(string _createTableStructStatement)
        {
            string sqliteDBFullFileName = EtyZDGDDataStoreInfo.BizProcInfoFullFileName;

            bool succRes = ExecutNonQuerySQL(sqliteDBFullFileName, _createTableStructStatement);
            return succRes;
        }

        /// <summary>
        /// Opens its own connection, runs one statement and closes the connection. The result is
        /// true on success and false only for a missing file; every other failure is logged and
        /// rethrown, so no caller sees false for an SQL error.
        /// </summary>
        private static bool ExecutNonQuerySQL(string _sqliteDBFullFileName, string _nonQuerySQLStatement)
        {
            try
            {
                // System.Data.SQLite creates a file that does not exist when it opens it, so this
                // check keeps a typo or an unprepared path from producing a new empty database.
                if (!File.Exists(_sqliteDBFullFileName))
                {
                    return false;
                }
               
                SQLiteCommand sqlCmd = new SQLiteCommand();

                SQLiteConnection sqlLiteConnection
                    = new SQLiteConnection("Data Source=" + _sqliteDBFullFileName);  
                sqlLiteConnection.Open();
               
                sqlCmd.Connection = sqlLiteConnection;
                sqlCmd.CommandText = _nonQuerySQLStatement;
                sqlCmd.ExecuteNonQuery();      
               
                sqlLiteConnection.Close();
                sqlLiteConnection.Dispose();
                sqlCmd.Dispose();
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                    "在" + _sqliteDBFullFileName + @"数据库执行SQL语句(" + _nonQuerySQLStatement
                    + @")时失败,原因:" + ex.Message
                    + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
               
                // Callers such as the Create*Table helpers do not catch this, so it travels up to
                // their own callers.
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Runs the existence, damage and restore logic of IsSQLiteDBAvailable on the proc-info
        /// pair.
        /// </summary>
        private static bool IsZDGDProcInfoDBAvailabe()
        {
            return (IsSQLiteDBAvailable(EtyZDGDDataStoreInfo.BizProcInfoFullFileName));
        }

        /// <summary>
        /// 从指定数据库中提取除系统表以外的所有表名
        /// </summary>
        /// <param name="_sqLiteDBFullFileName">指定SQLite库的完整路径文件名</param>
        /// <returns>文本List,各表名字符串均为全写</returns>
        public static List<string> GetUserTableNamesFrSQLiteDB(string _sqLiteDBFullFileName)
        {
            // The list is created before the try so that a failure part-way through still returns
            // the names read up to that point. It is empty when the file cannot be opened or
            // queried.
            List<string> list = new List<string>();

            try
            {
                string connectionStr = "Data Source=" + _sqLiteDBFullFileName;
                
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = new SQLiteConnection(connectionStr);
                cmd.Connection.Open();
                // In LIKE, "_" matches any single character and ASCII matching ignores case, so
                // every name beginning with "sqlite" plus at least one more character is excluded,
                // not only names starting with "sqlite_".
                cmd.CommandText = @"SELECT name FROM sqlite_master WHERE type ='table' AND name NOT LIKE 'sqlite_%'";
                SQLiteDataReader sdr = cmd.ExecuteReader();

                string tmpTableName = "";
                while (sdr.Read())
                {
                    // Names are returned as stored in sqlite_master, so callers that compare them
                    // do so case-insensitively.
                    tmpTableName = Convert.ToString(sdr["name"]);
                    list.Add(tmpTableName);
                }

                sdr.Close();
                cmd.Connection.Close();
                cmd.Dispose();
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                    "从" + _sqLiteDBFullFileName + @"数据库中获取所有表名时失败，原因:" + ex.Message
                    + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
            }

            return (list);
        }

        /// <summary>
        /// Rebuilds the business-name dictionary from the config table names in the main config
        /// file only. New entries get only BizName set here. The out dictionary is never null, and
        /// the result is false when no matching table is found or when an error occurs.
        /// </summary>
        private static bool GetBizName2ZDGDDataStorInfoDicFrZDGDConfigDB(out Dictionary<string, EtyZDGDDataStoreInfo> _bizName2ZDGDDSIDic)
        {
            bool isOK = true;

            try
            {

                _bizName2ZDGDDSIDic = new Dictionary<string, EtyZDGDDataStoreInfo>();

                List<string> tmpTableNamesList = GetUserTableNamesFrSQLiteDB(EtyZDGDDataStoreInfo.BizCfgFullFileName);
                string tmpBizName = "";
                Regex tmpRegex = new Regex(EtyZDGDDataStoreInfo.RegexPattern_ConfigTableName, RegexOptions.IgnoreCase);
                foreach (string s in tmpTableNamesList)
                {
                    if (tmpRegex.IsMatch(s))
                    {
                        // Takes the text between a fixed 6-character prefix and the first
                        // "_Config" found case-insensitively. For "_ZDGD_ABC_Config", IndexOf
                        // gives 9, so Substring(6, 3) gives "ABC". If a matching name held no
                        // "_Config", IndexOf would return -1, the length would be negative, and
                        // Substring would throw into the catch below.
                        tmpBizName = s.Substring("_ZDGD_".Length, s.IndexOf("_Config", StringComparison.OrdinalIgnoreCase) - "_ZDGD_".Length);
                        // The dictionary uses default, case-sensitive keys, so "ABC" and "abc"
                        // from differently cased tables become two entries. Repeats of the same
                        // name are skipped.
                        if (!_bizName2ZDGDDSIDic.ContainsKey(tmpBizName))
                        {
                            EtyZDGDDataStoreInfo tmpDSInfo = new EtyZDGDDataStoreInfo();
                            tmpDSInfo.BizName = tmpBizName;
                            _bizName2ZDGDDSIDic[tmpBizName] = tmpDSInfo;
                            logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                                "在" + EtyZDGDDataStoreInfo.BizCfgFullFileName
                                + @"数据库中找到自动勾单额度配置表" + s + "，读取相关信息");
                        }
                    }
                }

                if (_bizName2ZDGDDSIDic.Count <= 0)
                {
                    isOK = false;
                }
            }
            catch (System.Exception ex)
            {
                // Any entries gathered before the failure are thrown away, so callers never get a
                // partial dictionary.
                _bizName2ZDGDDSIDic = new Dictionary<string, EtyZDGDDataStoreInfo>();


                isOK = false;
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                    "在" + EtyZDGDDataStoreInfo.BizCfgFullFileName + @"数据库中搜索自动勾单额度配置表失败,原因:" + ex.Message
                    + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
            }

            return (isOK);
        }


        /// <summary>
        /// 判断指定SQLite数据库是否可用,并判断其主库与备份库的完整性
        /// 以完好的库为标准,重新创建出损坏的库
        /// </summary> 
        /// <param name="_dbFullFileName">数据库(不含扩展名)的完整路径及文件名(主备库的完整路径及文件名,后者比前者多".bk"扩展名)</param>
        /// <returns>true表是可用;false表示不可用</returns>
        private static bool IsSQLiteDBAvailable(string _dbFullFileName)
        {
            // The code treats true from TestSQLiteDBFileDamage as an intact file. A false result
            // always leaves no file at either path, either because none existed or because damaged
            // ones were moved to ".bad_bk". A true result leaves both paths holding a file that
            // tested intact, or a copy of one.
            bool isOriginDBAvail = true;//确定原始库是否可用,初始化为true
            bool isBackupDBAvail = true;//确定备份库是否可用,初始化为true
            string originDBFullFileName = _dbFullFileName;//原始库的完整路径及文件名
            string backupDBFullFileName = _dbFullFileName + @".bk";//备份库的完整路径及文件名

            // Missing files are only recorded and logged here; the branches below decide between
            // copying, moving and returning.
            if (!File.Exists(originDBFullFileName))
            {
                isOriginDBAvail = false;
                logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                    "数据库" + originDBFullFileName + "文件不存在,开始创建并初始化该文件");
            }
            if (!File.Exists(backupDBFullFileName))
            {
                isBackupDBAvail = false;
                logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                  "数据库" + backupDBFullFileName + "文件不存在,开始创建并初始化该文件");
            }
            if ((!isOriginDBAvail) && (!isBackupDBAvail))
            {
                //两个库都不存在,说明是第一次运行该函数
                return false;
            }
            // Only the main file exists: an intact one is copied to create the backup, and a
            // damaged one is moved aside, leaving nothing.
            if ((isOriginDBAvail) && (!isBackupDBAvail))
            {
                if (TestSQLiteDBFileDamage(originDBFullFileName))
                {
                    //如果原始库没损坏则复制原始库
                    File.Copy(originDBFullFileName, backupDBFullFileName);
                    return true;
                }
                else
                {
                    //如果原始库存在且损坏则将其备份并且删除后
                    if (File.Exists(originDBFullFileName + @".bad_bk"))
                    { 
                        File.Delete(originDBFullFileName + @".bad_bk");
                    }
                    File.Copy(originDBFullFileName, originDBFullFileName + @".bad_bk");
                    File.Delete(originDBFullFileName);
                    logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                        "数据库" + originDBFullFileName + "文件损坏,备份并删除该文件");
                    return false;
                }
            }
            // Mirror case, where only the backup exists, with the same copy or move-aside outcome.
            if ((!isOriginDBAvail) && (isBackupDBAvail))
            {
                if (TestSQLiteDBFileDamage(backupDBFullFileName))
                {
                    //如果备份库没损坏则复制该库
                    File.Copy(backupDBFullFileName, originDBFullFileName);
                    return true;
                }
                else
                {
                    //如果备份库存在且损坏则将其备份并且删除后
                    if (File.Exists(backupDBFullFileName + @".bad_bk"))
                    {
                        File.Delete(backupDBFullFileName + @".bad_bk");
                    }
                    File.Copy(backupDBFullFileName, backupDBFullFileName + @".bad_bk");
                    File.Delete(backupDBFullFileName);
                    logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                        "数据库" + backupDBFullFileName + "文件损坏,备份并删除该文件");
                    return false;
                }
            }
            // Both files exist: each is tested, and the result depends on which of them tested
            // damaged.
            if ((isOriginDBAvail) && (isBackupDBAvail))
            {
                //两个库都存在,判断这两个库的文件损坏情况
                //并根据相应规则对进行相应处理
                bool isOrigDBFileDamage = false;//原始库是否有损坏
                bool isBackupDBFileDamage = false;//备份库是否有损坏
                //判断原始库是否有损坏
                if (!TestSQLiteDBFileDamage(originDBFullFileName))
                {
                    isOrigDBFileDamage = true;
                }

                //判断备份库是否有损坏
                if (!TestSQLiteDBFileDamage(backupDBFullFileName))
                {
                    isBackupDBFileDamage = true;
                }

                // With both damaged there is no good source, so both are moved aside and false is
                // returned.
                if ((isOrigDBFileDamage) && (isBackupDBFileDamage))
                {
                    //如果两个库都损坏则将其备份并且删除后
                    if (File.Exists(originDBFullFileName + @".bad_bk"))
                    {
                        File.Delete(originDBFullFileName + @".bad_bk");
                    }
                    File.Copy(originDBFullFileName, originDBFullFileName + @".bad_bk");
                    File.Delete(originDBFullFileName);
                    logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                        "数据库" + originDBFullFileName + "文件损坏,备份并删除该文件");
                    if (File.Exists(backupDBFullFileName + @".bad_bk"))
                    {
                        File.Delete(backupDBFullFileName + @".bad_bk");
                    }
                    File.Copy(backupDBFullFileName, backupDBFullFileName + @".bad_bk");
                    File.Delete(backupDBFullFileName);
                    logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                        "数据库" + backupDBFullFileName + "文件损坏,备份并删除该文件");
                    return false;
                }
                else if ((!isOrigDBFileDamage) && (isBackupDBFileDamage))
                {
                    logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                        "数据库" + backupDBFullFileName + "文件损坏,重新创建并初始化该文件");

                    // The damaged backup is kept as ".bad_bk", then deleted and replaced by a copy
                    // of the intact main file.
                    if (File.Exists(backupDBFullFileName + @".bad_bk"))
                    {
                        File.Delete(backupDBFullFileName + @".bad_bk");
                    }
                    File.Copy(backupDBFullFileName, backupDBFullFileName + @".bad_bk");
                    File.Delete(backupDBFullFileName);
                    File.Copy(originDBFullFileName, backupDBFullFileName);
                    return true;
                }
                else if ((isOrigDBFileDamage) && (!isBackupDBFileDamage))
                {
                    logger.PublishMsg(LogLevel.PriorityLevel_INFO,
                        "数据库" + originDBFullFileName + "文件损坏,重新创建并初始化该文件");

                    // Reverse of the branch above: the damaged main file is kept as ".bad_bk" and
                    // rebuilt from the intact backup.
                    if (File.Exists(originDBFullFileName + @".bad_bk"))
                    {
                        File.Delete(originDBFullFileName + @".bad_bk");
                    }
                    File.Copy(originDBFullFileName, originDBFullFileName + @".bad_bk");
                    File.Delete(originDBFullFileName);
                    File.Copy(backupDBFullFileName, originDBFullFileName);
                    return true;
                }
            }

            // Reached when both files exist and both test intact. No copy is made, so the contents
            // of the two files are not compared here.
            return true;
        }

        /// <summary>
        /// Runs the same check and repair on the config pair.
        /// </summary>
        private static bool IsZDGDConfigDBAvailable()
        {
            return IsSQLiteDBAvailable(EtyZDGDDataStoreInfo.BizCfgFullFileName);
        }

        /// <summary>
        /// Accepts one or more ASCII letters, digits or hyphens and nothing else: "ABC-1" passes,
        /// while "ABC_1", "A B" and "" fail. A null argument makes Regex.IsMatch throw
        /// ArgumentNullException, which ZDGD_SubCash turns into its unknown-error code.
        /// </summary>
        public bool IsBizTypeTextComplied(string _bizType)
        {
            Regex tmpRegex = new Regex("^([a-zA-Z0-9\\-]+)$");
            return (tmpRegex.IsMatch(_bizType));
        }
                   
        /// <summary>
        /// Order of steps: validate the business type, then, under the lock, make sure the tables
        /// exist, reject a record ID already processed, load the account's config row, reject an
        /// ended or underfunded row, subtract the amount and write the proc record. If the proc
        /// record cannot be written, the subtraction is reversed. RSERV_ERR_CALL_NONE marks
        /// success.
        /// </summary>
        public RSERV_ERR_TYPE ZDGD_SubCash(string _bizType, string _id, string _account, double _subCash, out EtyZDGDConfigInfoItem _zdgdCfgInfoItem, out EtyZDGDProcInfo _zdgdProcInfo)
        {
            string userName = getISTClientCallerLoginName();			
			// These lines run before the try, so an exception while reading the caller's name or
			// IP reaches the remote caller directly instead of becoming an error code.
			string clientIP = System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString();

            // Both out values are given objects carrying the business type at the start, so
            // early-return paths that do not replace them still hand back non-null results.
            _zdgdCfgInfoItem = new EtyZDGDConfigInfoItem();
            _zdgdCfgInfoItem.BizType = _bizType;

            _zdgdProcInfo = new EtyZDGDProcInfo();
            _zdgdProcInfo.BizType = _bizType;

            try
            {
                if (!IsBizTypeTextComplied(_bizType))
                {
                    logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                        "终端用户" + userName + @"(" + clientIP + @")执行自动勾单时，"
                        + "传入的业务类型(BizType)值错误(传入值:" + _bizType + ")");
                    return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_BIZ_TYPE_NOT_COMPLIED;
                }


                // BizName2ZDGDDataStorInfoDic is a static member because the static
                // ResetRemainInZDGDConfigDB uses it. Locking on it therefore makes concurrent
                // calls in this process wait, so no two calls can both pass the remain check
                // before either subtracts.
                lock(BizName2ZDGDDataStorInfoDic)
                {
                    if (!ReplenishTablesOfZDGDDatabase(_bizType))
                    {
                        logger.PublishMsg(LogLevel.PriorityLevel_ERROR, true,
                            "终端用户" + userName + @"(" + clientIP + @")"
                            + @":" + "对ID(清算业务流水号)为" + _id + "的" + _bizType
                            + "记录(资金账户为" + _account
                            + @")执行自动勾单时，" + "检查自动勾搭数据库完整性时失败。"
                            );

                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_UNKNOWN_ERROR;
                    }
                          
                    // On a repeat, IsZDGDRecordDone fills _zdgdProcInfo with the earlier record.
                    // Its time, user and address are logged and the record is returned to the
                    // caller with the "already subcashed" code.
                    if (IsZDGDRecordDone(_bizType,_id,out _zdgdProcInfo))
                    {
                        logger.PublishMsg(LogLevel.PriorityLevel_INFO, true,
                            "终端用户" + userName + @"(" + System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString() + @")"
                            + @":" + "对ID(清算业务流水号)为" + _id + "的" + _bizType
                            + "记录(资金账户为" + _account
                            + @")执行自动勾单时," + "发现该" + _bizType
                            + "记录在" + _zdgdProcInfo.ProcTime.ToString()
                            + "时已经被用户" + _zdgdProcInfo.ProcUser
                            + "在IP地址为" + _zdgdProcInfo.ProcAdd
                            + "的机器上勾过单，跳过本次" + _bizType + "自动勾单操作"
                            );
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_SUBCASH_ID_HAS_SUBCASHED;
                    }

                    if (FindZDGDConfigInfo(_bizType, _account, out _zdgdCfgInfoItem))
                    {
                        // An ended row is reported as ended and nothing is subtracted. The config
                        // item is returned, but _zdgdProcInfo is set to null.
                        if (_zdgdCfgInfoItem.EndFlag)
                        {
                            _zdgdProcInfo = null;
                            return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_BIZ_ITEM_HAS_ENDED;
                        }

                        // Remain is stored as text and parsed with the current culture. Example:
                        // Remain "100" with _subCash 150 gives CompareTo -1, so the request is
                        // refused; with _subCash 100 the result is 0 and the call goes on, leaving
                        // 0. A Remain that cannot be parsed throws into the outer catch.
                        if (0 > Double.Parse(_zdgdCfgInfoItem.Remain).CompareTo(_subCash))
                        {
                            _zdgdProcInfo = null;

                            //结束当天勾单标记
                            EndTodayZDGDSubCash(ref _zdgdCfgInfoItem);
                            logger.PublishMsg(LogLevel.PriorityLevel_INFO, true,
                                "终端用户" + userName + @"(" + System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString() + @")"
                                + @":" + "对ID为" + _id + @"的" + _bizType + "记录(资金账户为" + _account
                                + @")执行自动勾单时，可用额度不足," + "并且结束当日该资金账户的后续"
                                + _bizType + "自动勾单操作(本次自动勾单额度值为" + _subCash.ToString()
                                + ",当前可用额度值:" + _zdgdCfgInfoItem.Remain
                                + ",总额度值:" + _zdgdCfgInfoItem.Total + ")"
                                );
                            return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_SUBCASH_NUM_NOT_ENOUGH;
                        }


                    }
                    else //有可能配置表中根本就找不到对应资金账户的记录(保险)
                    {
                        // Gives the same code as an underfunded row, but here both out values are
                        // null, while an underfunded row returns a non-null config item. Callers
                        // can tell the two cases apart that way.
                        _zdgdCfgInfoItem = null;
                        _zdgdProcInfo = null;
                        return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_SUBCASH_NUM_NOT_ENOUGH;
                    }

                    //如果可用额度充足
                    //开始执行资金勾进(根据配置信息对剩余可用金额减去相应金额)
                    SubCashInZDGDConfigDB(_subCash, ref _zdgdCfgInfoItem);
                    // Subtracting and logging are two separate writes, not one transaction. The
                    // reverse call below adds the same amount back, so the remain does not stay
                    // reduced without a matching proc record.
                    try
                    {
                        if (!WriteSubCashLog2ZDGDProcInfoDB(_id, _subCash, clientIP, userName, _zdgdCfgInfoItem, out _zdgdProcInfo))
                        {
                            SubCashInZDGDConfigDB(-_subCash, ref _zdgdCfgInfoItem);
                            return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_UNKNOWN_ERROR;
                        }
                    }
                    catch
                    {
                        //写日志失败时恢复扣减前的可用额度
                        SubCashInZDGDConfigDB(-_subCash, ref _zdgdCfgInfoItem);
                        // After the amount is restored, the exception goes to the outer catch,
                        // which nulls both out values and returns the unknown-error code.
                        throw;
                    }
                    logger.PublishMsg(LogLevel.PriorityLevel_INFO, true,
                        "终端用户" + userName + @"(" + clientIP + @")"
                        + ":" + "对ID为" + _id + @"的" + _bizType + "记录(资金账户为" + _account
                        + @")执行自动勾单成功，本次自动勾单额度值为" + _subCash.ToString()
                        + ",本次自动勾单成功后可用额度值:" + _zdgdCfgInfoItem.Remain
                        + ",总额度值:" + _zdgdCfgInfoItem.Total + ")"
                        );
                }
            }
            catch (System.Exception ex)
            {
                // Whatever the failed step had filled in is dropped, so callers only see a result
                // through the return code.
                _zdgdCfgInfoItem = null;
                _zdgdProcInfo = null;

                logger.PublishMsg(LogLevel.PriorityLevel_ERROR, true,
                    "终端用户" + userName + @"(" + System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString() + @")"
                    + ":" + "对ID为" + _id + @"的" + _bizType + "记录(资金账户为" + _account
                    + @")执行自动勾单时失败,原因:" + ex.Message
                    + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace
                    );

                return RSERV_ERR_TYPE.RSERV_ERR_ZDGD_UNKNOWN_ERROR;
            }

            // On success, _zdgdCfgInfoItem holds the row as updated by SubCashInZDGDConfigDB and
            // _zdgdProcInfo holds the record that was just written.
            return RSERV_ERR_TYPE.RSERV_ERR_CALL_NONE;
        }
         

        /// <summary>
        /// Builds a proc record from the config item and the call details and stores it through
        /// AddZDGDProcInfo. Failures are logged and rethrown. ProcTime is local time, and ProcCash
        /// is the amount as text in the current culture's number format.
        /// </summary>
        private bool WriteSubCashLog2ZDGDProcInfoDB(string _id, double _subCash, string _clientIP, string _userName, EtyZDGDConfigInfoItem _zdgdCfgInfoItem, out EtyZDGDProcInfo _zdgdProcInfo)
        {
            try
            {
                _zdgdProcInfo = new EtyZDGDProcInfo();
                _zdgdProcInfo.BizType = _zdgdCfgInfoItem.BizType;

                _zdgdProcInfo.RecordID = _id;
                _zdgdProcInfo.ProcAct = _zdgdCfgInfoItem.Account;
                _zdgdProcInfo.ProcAdd = _clientIP;
                _zdgdProcInfo.ProcCash = _subCash.ToString();
                _zdgdProcInfo.ProcTime = DateTime.Now;
                _zdgdProcInfo.ProcType = "0";
                _zdgdProcInfo.ProcUser = _userName;

                // _zdgdProcInfo is assigned before this call, so if the call throws, the caller's
                // variable still refers to the new, unstored record until ZDGD_SubCash's outer
                // catch clears it.
                AddZDGDProcInfo(_zdgdCfgInfoItem.BizType, _zdgdProcInfo);
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                    _zdgdCfgInfoItem.BizType + "业务执行自动勾单完成时,写自动勾单详细信息失败,原因:" + ex.Message
                    + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Sets Remain for one account in both the main and backup config tables, clears EndFlag
        /// and stamps ResetRemainTime, all in one transaction. The table name comes from
        /// BizName2ZDGDDataStorInfoDic, so an unknown business type throws KeyNotFoundException,
        /// which is logged and rethrown.
        /// </summary>
        private static bool ResetRemainInZDGDConfigDB(string _bizType, string _account, string _remain)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand())
                using (SQLiteConnection connect = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction transaction = connect.BeginTransaction())
                {
                cmd.Connection = connect;
                //开始事务保存数据
                cmd.Transaction = transaction;
                // Remain and Account are bound as parameters. The table name, flag and timestamp
                // are placed in the SQL text directly.
                cmd.Parameters.AddWithValue("@Remain", _remain);
                cmd.Parameters.AddWithValue("@Account", _account);

                //对原始数据库操作
                cmd.CommandText = @"UPDATE " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName
                   + @" SET Remain=@Remain"
                   + @",EndFlag='" + false.ToString()
                   + @"',ResetRemainTime='" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss")
                   + "' WHERE Account=@Account";
                cmd.ExecuteNonQuery();

                //对备份数据库操作
                cmd.CommandText = @"UPDATE bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName + @"" 
                   + @" SET Remain=@Remain"
                   + @",EndFlag='" + false.ToString()
                   + @"',ResetRemainTime='" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss")
                   + "' WHERE Account=@Account";
                cmd.ExecuteNonQuery();

                //保存事务并且操作
                transaction.Commit();

                connect.Close();
                }

                // ZDGDCfgDataUpdateTime is stamped only after a successful commit; an exception
                // skips this line.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                    "设置自动勾单当前可用额度失败,原因:" + ex.Message
                      + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Same two-file transactional update as ResetRemainInZDGDConfigDB, but this instance
        /// method also stamps ConfigTime along with ResetRemainTime. Each of the four timestamps
        /// comes from its own DateTime.Now call.
        /// </summary>
        private bool SetRemainInZDGDConfigDB(string _bizType, string _account, string _remain)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand())
                using (SQLiteConnection connect = OpenSQLiteConnection(EtyZDGDDataStoreInfo.BizCfgFullFileName))
                using (SQLiteTransaction transaction = connect.BeginTransaction())
                {
                cmd.Connection = connect;
                //开始事务保存数据
                cmd.Transaction = transaction; 
                // The same parameter values are used by both UPDATE statements that follow, since
                // only CommandText changes between them.
                cmd.Parameters.AddWithValue("@Remain", _remain);
                cmd.Parameters.AddWithValue("@Account", _account);
                
                //对原始数据库操作
                cmd.CommandText = @"UPDATE " + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName
                   + @" SET Remain=@Remain"
                   + @",EndFlag='" + false.ToString()
                   + @"',ConfigTime='" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss")
                   + @"',ResetRemainTime='" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss")
                   + @"' WHERE Account=@Account";
                cmd.ExecuteNonQuery();

                //对备份数据库操作
                cmd.CommandText = @"UPDATE bk." + BizName2ZDGDDataStorInfoDic[_bizType].BizCfgTableName + @""
                   + @" SET Remain=@Remain"
                   + @",EndFlag='" + false.ToString()
                   + @"',ConfigTime='" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss")
                   + @"',ResetRemainTime='" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss")
                   + @"' WHERE Account=@Account";
                cmd.ExecuteNonQuery(); 
                
                //保存事务并且操作
                transaction.Commit();

                connect.Close();
                }

                // As in the reset method, the update time is stamped only when the commit went
                // through.
                GlobalBuffer.GetInstance().ZDGDCfgDataUpdateTime = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                logger.PublishMsg(LogLevel.PriorityLevel_ERROR,
                    "设置自动勾单当前可用额度失败,原因:" + ex.Message
                      + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                throw ex; 
            }
            return true;
        }
    }
}

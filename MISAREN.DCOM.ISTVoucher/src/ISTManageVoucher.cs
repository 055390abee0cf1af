/*
 * Keeps a day's vouchers and RTGS check records in paired SQLite files: a main file, plus a .bk
 * copy attached as schema bk. It also keeps the RTGS auto-check quota table as encrypted XML, in a
 * main file plus a .bak copy. The static constructor loads the quota table, registers today's
 * database files, moves any legacy .dat data into SQLite and seeds the next voucher ID; DailyInit
 * repeats that reset when the midnight timer fires. The remoting instance methods move vouchers
 * through fill, check, auth and their undo steps: they read a row, change the VoucherInfo decoded
 * from its JSON Data, and write the row back to both files in one transaction. All shared state is
 * static: the table-to-connection-string map, the in-memory quota DataSet and the next-ID counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;
using System.Xml;
using System.Timers;
using System.Text;
using System.Security.Cryptography;

using MISAREN.Log;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.Configuration;

namespace MISAREN.DCOM.ISTVoucher
{
    /// <summary>
    /// The instance members form the remoting service that is published as the well-known singleton
    /// IVoucher, so one object serves every client. All data lives in static fields, and the static
    /// constructor prepares them before the first member is touched. Methods that identify the
    /// caller read its login name from the remoting call context.
    /// </summary>
    public class ISTManageVoucher : MarshalByRefObject, IVoucher
    {
        #region 变量

        /// <summary>
        /// Maps a table name (Voucher_InfoName or RTGSPrc_InfoName) to the connection string of
        /// today's main .db3 file. A key is present only after InitSQLiteDBFile has prepared that
        /// day's main and .bk pair. The read methods treat a missing key as no data, while the
        /// write methods create the pair on demand. DailyInit clears the map so that the next day's
        /// files get created.
        /// </summary>
        private static Dictionary<string, string> BizInfo2SQLiteConnection = new Dictionary<string, string>();

        /// <summary>
        /// Shared logger for the error and audit lines this class writes.
        /// </summary>
        private static MISAREN.Log.ILog logger = new MISAREN.Log.Logger();

        /// <summary>
        /// Path of the legacy voucher .dat file, built once when the type initializes. The static
        /// constructor and MigrateInfoRecordsToSQLiteDB use it to find data left in the old format,
        /// with a .bak sibling as fallback.
        /// </summary>
        static string VoucherFilePath = ConfigInfoXML.GetInstance().VoucherFileDir + "\\" + DCOMSystemBizFlag.VoucherFileShortName;

        /// <summary>
        /// Binary formatter sink for the TCP channel that StartupRemotingServer builds; its
        /// TypeFilterLevel is set to Low there before the channel is created.
        /// </summary>
        private static BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
        /// <summary>
        /// Passed as null to the TcpChannel constructor in StartupRemotingServer, which then
        /// chooses its own default client sink.
        /// </summary>
        private static BinaryClientFormatterSinkProvider clientProvider = null;

        /// <summary>
        /// Source of the configured business steps. GetStep fills the static step flags, and the
        /// code refreshes them on each Load(string), Auth and UnAuth call instead of reading them
        /// once.
        /// </summary>
        private static MISAREN.DCOM.ISTConfig.ISTCfg istCfgValue = new MISAREN.DCOM.ISTConfig.ISTCfg();
        /// <summary>
        /// Looks up a user by ID so that Auth can store the authorizer's display name next to the
        /// user ID.
        /// </summary>
        private static MISAREN.DCOM.ISTUserManagement.ISTUserCfg istUserCfgValue = new MISAREN.DCOM.ISTUserManagement.ISTUserCfg();

        //自动购单配置数据文件数据
        private static RTGSConfigDS RtgsCfgDS = new RTGSConfigDS();
        //当前处理步骤

        private static bool stepFill = false;
        /// <summary>
        /// Filled by istCfgValue.GetStep together with the other flags. Auth and UnAuth read it to
        /// decide whether a voucher must pass the check step before authorization.
        /// </summary>
        private static bool stepCheck = false;
        private static bool stepAuth = false;
        private static bool stepSend = false;
        private static bool copyFill = false;
        private static bool stepReSend = false;

        private const string SQLiteFile_Suffix = "db3";
        private const string Backup_String = "bk";
        /// <summary>
        /// Serves as both the SQLite table name and the file prefix, so today's voucher data sits
        /// in VoucherInfo.&lt;yyyy-MM-dd&gt;.db3, with its copy under the same name plus .bk.
        /// </summary>
        private const string Voucher_InfoName = "VoucherInfo";

        /// <summary>
        /// Appended by the paging query so that pages come back in ascending ID order and LIMIT
        /// offsets stay stable between calls.
        /// </summary>
        private static string OrderByIDClause = "Order by ID asc";
        //清算交收单的最大ID号
        private static int MaxVoucherID = 0;

        #endregion

        #region 属性
        /// <summary>
        /// Path of today's main voucher database, computed from the current clock on every read.
        /// Callers pass it to OpenSQLiteConnection, which attaches the same path plus .bk as the bk
        /// schema.
        /// </summary>
        private static string VoucherInfoFilePath
        {
            get
            {
                return Path.Combine(ConfigInfoXML.GetInstance().VoucherFileDir, "VoucherInfo" + "." + System.DateTime.Now.ToString("yyyy-MM-dd") + ".db3");
            }
        }

        private static string RTGSConfigPath
        {
            get
            {
                // Path of the quota configuration file. Unlike the daily data files it has no date
                // in its name, so one file carries over from day to day, and Load resets its
                // values when its stamp is from an earlier day.
                return DCOMSystemBizFlag.ConfigFileDir + "\\RTGSCfg.dat";
            }
        }

        private static string RTGSProcFilePath
        {
            get
            {
                // Legacy RTGS check-record .dat file for today. Its yyyy-M-d date format leaves
                // single-digit months and days unpadded (3 rather than 03), so this name differs
                // from the yyyy-MM-dd names of the .db3 files.
                return ConfigInfoXML.GetInstance().VoucherFileDir + "\\RTGSProcInfo" + System.DateTime.Now.ToString("yyyy-M-d") + ".dat";
            }

        }
        private static string RTGSProcInfoFilePath
        {
            get
            {
                // Path of today's RTGS check-record database; OpenSQLiteConnection attaches this
                // path plus .bk as the bk schema.
                return Path.Combine(ConfigInfoXML.GetInstance().VoucherFileDir, "RTGSProcInfo" + "." + System.DateTime.Now.ToString("yyyy-MM-dd") + ".db3");
            }
        }

        /// <summary>
        /// Table name and file prefix for RTGS check records; it is the second key kept in
        /// BizInfo2SQLiteConnection.
        /// </summary>
        private const string RTGSPrc_InfoName = "RTGSProcInfo";

        /// <summary>
        /// 获取日期
        /// </summary>
        public static string TodayString
        {
            get
            {
                // Day key shared by the .db3 file names, InitSQLiteDB's file search and
                // InitSQLiteDBFile, so all three depend on this exact format.
                return System.DateTime.Now.ToString("yyyy-MM-dd");
            }
        }

        #endregion

        #region static ISTManageVoucher 构造函数

        /// <summary>
        /// Empty because all state is static. Remoting creates this instance as the singleton, and
        /// by then the static constructor has already done the setup.
        /// </summary>
        public ISTManageVoucher()
        {
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static ISTManageVoucher()
        {
            // Loads the RTGS quota table, resetting it for the day if needed, before anything else
            // touches RtgsCfgDS.
            Load();

            // Registers the database files already present for today, so a restart during the day
            // reuses the existing data instead of starting empty files.
            InitSQLiteDB();

            //如果dat文件存在，需要对文件进行迁移(从 dat到db3)
            if (System.IO.File.Exists(VoucherFilePath) || System.IO.File.Exists(VoucherFilePath + ".bak") || System.IO.File.Exists(RTGSProcFilePath) || System.IO.File.Exists(RTGSProcFilePath + ".bak"))
            {
                // Runs after InitSQLiteDB and before ResetMaxVoucherID. Migrated rows must land in
                // the registered tables, and the ID counter must then see their IDs. Otherwise
                // Fill could hand out an ID that a migrated row already uses, and the insert would
                // fail on the unique index.
                MigrateInfoRecordsToSQLiteDB();
            }
            // Seeds MaxVoucherID from the highest ID in today's table, so new vouchers continue
            // after the existing ones.
            ResetMaxVoucherID();

        }

        #endregion

        /// <summary>
        /// Returns a snapshot of the quota table in which every account is shown as used up: Remain
        /// "0", End true and a fresh TimeStamp. The shared RtgsCfgDS is copied under its lock and
        /// only the copy is changed, so the live quotas stay as they are. Returns null if the copy
        /// or the edits throw.
        /// </summary>
        public static RTGSConfigDS GetRtgsCfgDS()
        {

            RTGSConfigDS rtgsCfgDS = null;
            try
            {
                lock (RtgsCfgDS)
                {
                    // The copy is taken inside the lock so that a concurrent quota change can't
                    // alter rows while they are being copied. The edits below run outside the lock
                    // because they touch only the copy.
                    rtgsCfgDS = RtgsCfgDS.Copy() as RTGSConfigDS;
                                    
                }
                if (rtgsCfgDS != null) {

                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in rtgsCfgDS.RTGSConfig.Rows)
                    {
                        rtgsConfigRow.Remain = "0";
                        rtgsConfigRow.End = true;
                        rtgsConfigRow.TimeStamp = System.DateTime.Now.ToString();
                    }
                    // AcceptChanges marks the edited copy as unchanged, so the caller sees these
                    // values as the rows' original state.
                    rtgsCfgDS.RTGSConfig.AcceptChanges();

                }


            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, "GetRtgsCfgDS失败，原因：" + ex.Message + "，类型：" + ex.GetType().ToString() + "，位置：" + ex.StackTrace);
            }

            return rtgsCfgDS;
        }

        /// <summary>
        /// 获得一个资金交收单（SQLite数据文件格式）
        /// </summary>
        /// <returns></returns>
        public static VoucherDataSet GetVoucherDataSet()
        {
            // Reads every row of today's voucher table and wraps the rows in a VoucherDataSet.
            // Returns null on a database error. It also returns null when the table isn't
            // registered yet (nothing written today), because the reader then reports success with
            // a null list.
            List<EtyInfoRecord> etyInfoRecords = new List<EtyInfoRecord>();
            VoucherDataSet voucherDataSet = null;
            if (GetVoucherInfoListOfSQLiteDB(Voucher_InfoName, out etyInfoRecords) && etyInfoRecords != null)
            {
                voucherDataSet = SQLiteDBTransDataSet(etyInfoRecords);
            }
            return voucherDataSet;
        }


        /// <summary>
        /// 将从SQLite中获取到的数据库包含的数据集导出为一个系统以前定义的（按照独立文件的方式返回）数据集类型的数据
        /// </summary>
        /// <param name="etyInfoRecords">存储从数据库中获取到的列表</param>
        /// <returns></returns>
        public static VoucherDataSet SQLiteDBTransDataSet(List<EtyInfoRecord> etyInfoRecords)
        {

            // Builds a new VoucherDataSet holding one VoucherRow per record. Each row is filled
            // from the VoucherInfo decoded out of the record's JSON Data; the record's own
            // columns, such as State, are not read. An empty list gives an empty set.
            VoucherDataSet voucherDataSet = new VoucherDataSet();
            foreach (EtyInfoRecord nEtyInfoRecord in etyInfoRecords)
            {
                VoucherDataSet.VoucherRow voucherRow = voucherDataSet.Voucher.NewVoucherRow();
                VoucherRow2EtyInfoRecord(voucherRow, nEtyInfoRecord);
                voucherDataSet.Voucher.AddVoucherRow(voucherRow);
            }
            return voucherDataSet;
        }
        /// <summary>
        /// 获得资金交收单记录的SQLite数据文件格式
        /// </summary>
        /// <returns></returns>
        public static List<EtyInfoRecord> GetVoucherEtyInfo()
        {
            // Returns today's voucher records. Gives null when the read fails or when the table
            // isn't registered yet; an empty but registered table gives an empty list.
            List<EtyInfoRecord> etyInfoRecords = new List<EtyInfoRecord>();
            if (GetVoucherInfoListOfSQLiteDB(Voucher_InfoName, out etyInfoRecords))
            {
                return etyInfoRecords;
            }
            return null;
        }

        #region 文件管理
        /// <summary>
        /// 保存资金交收记录信息（将资金交收单记录信息（对象形态）保存在SQLite数据库相应的表中）
        /// </summary>
        /// <param name="_voucherData">资金交收单的记录信息（对象形态）</param>
        public static void Save(VoucherDataSet _voucherData)
        {
            // Makes today's voucher table mirror the given set: non-deleted rows are inserted or
            // replaced by ID, and stored IDs that no such row carries are deleted. Example: stored
            // IDs 1, 2 and 3 with unflagged rows 2 and 3 leave 1 in the delete list, so row 1 is
            // removed. The caller's set is cleared afterwards. Errors are only logged.
            try
            {               

                // An empty set returns before the database is touched, so this method can't clear
                // the stored table.
                if (_voucherData.Voucher.Count <= 0)
                {
                    return;
                }

                List<int> deleteIDList = new List<int>();
                // Starts from every stored ID. IDs found in the set are struck off below, and
                // whatever remains is deleted.
                GetVoucherInfoIDListOfSQLiteDB(Voucher_InfoName, out deleteIDList);

                string dir = ConfigInfoXML.GetInstance().VoucherFileDir;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }


                if (_voucherData.Voucher.Count >= 0)
                {

                    List<MISAREN.DCOM.Entity.EtyInfoRecord> etyInfoRecords = new List<EtyInfoRecord>();
                    lock (_voucherData)
                    {
                        foreach (VoucherDataSet.VoucherRow voucherRow in _voucherData.Voucher.Rows)
                        {
                            if (!voucherRow.deleted)
                            {
                                // Goes through VoucherInfo so that the record gets its JSON Data
                                // and derived columns in the same form Fill writes them.
                                EtyInfoRecord etyInfoRecord = VoucherInfo2EtyInfoRecord(VoucherRow2VoucherInfo(voucherRow));
                                etyInfoRecords.Add(etyInfoRecord);
                                if (deleteIDList.Contains(etyInfoRecord.ID))
                                {
                                    deleteIDList.Remove(etyInfoRecord.ID);
                                }
                            }
                        }
                    }
                    // If every row is flagged deleted, no write happens at all, and the stored
                    // rows, including those in the delete list, stay as they are.
                    if (etyInfoRecords.Count > 0)
                    {
                        UpdateVoucherDBFile(Voucher_InfoName, etyInfoRecords, deleteIDList);
                    }
                    // Empties the caller's set after the write attempt, whatever
                    // UpdateVoucherDBFile did, since that method reports no result.
                    _voucherData.Clear();
                }

            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.error, true, "写入凭证数据文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }





        /// <summary>
        /// 保存资金交收记录信息
        /// </summary>
        /// <param name="etyInfoRecords">资金交收单的记录信息</param>
        public static void Save(List<EtyInfoRecord> etyInfoRecords)
        {
            // Same mirroring as the VoucherDataSet overload, but for ready-made records: stored
            // IDs not in the list are deleted and the rest are inserted or replaced. An empty list
            // does nothing, so this can't be used to clear the table.
            try
            {
                string dir = ConfigInfoXML.GetInstance().VoucherFileDir;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }


                if (etyInfoRecords.Count > 0)
                {

                    List<int> deleteIDList = new List<int>();
                    // If today's table isn't registered yet, this gives an empty list, so nothing
                    // is deleted on the first save of the day.
                    GetVoucherInfoIDListOfSQLiteDB(Voucher_InfoName, out deleteIDList);
                    foreach (EtyInfoRecord etyInfoRecord in etyInfoRecords)
                    {
                        if (deleteIDList.Contains(etyInfoRecord.ID))
                        {
                            deleteIDList.Remove(etyInfoRecord.ID);
                        }
                    }
                    UpdateVoucherDBFile(Voucher_InfoName, etyInfoRecords, deleteIDList);


                }

            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.error, true, "写入凭证数据文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }



        /// <summary>
        /// Writes the records with INSERT OR REPLACE into the main table and its bk copy, then
        /// deletes the listed IDs from both. All of this runs in one transaction on one connection,
        /// so the two files change together. It makes sure today's database pair exists first.
        /// Failures are logged and not passed on, and a null connection returns without writing.
        /// </summary>
        public static void UpdateVoucherDBFile(string _etyInfoName, List<EtyInfoRecord> _etyInfoRecords, List<int> DeleteIDList)
        {
            try
            {
                SQLiteConnection curConnection = null;

                // Registration happens under the map's lock: the first writer of the day runs
                // InitSQLiteDBFile, and later writers find the key. If InitSQLiteDBFile fails, the
                // key stays absent and OpenSQLiteConnection below returns null.
                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_etyInfoName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_etyInfoName] = tmpConnStr;
                        }
                    }
                }
                // Opens the main file named in the map and attaches VoucherInfoFilePath plus .bk
                // as bk, which the second statement in the loop writes to.
                curConnection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);

                if (curConnection == null)
                {
                    return;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                // Commands have to be enlisted in the transaction explicitly. The commit below
                // then covers the main table and the attached bk table together.
                curSQLiteCommand.Transaction = curSQLiteTransaction;


                // The four text columns use explicit String parameters that are reused for every
                // record; only their values change on each pass.
                SQLiteParameter param1 = new SQLiteParameter("@Data", DbType.String);
                param1.SourceColumn = "Data";
                SQLiteParameter param2 = new SQLiteParameter("@BYZD", DbType.String);
                param2.SourceColumn = "BYZD";
                SQLiteParameter param3 = new SQLiteParameter("@CheckField", DbType.String);
                param3.SourceColumn = "CheckField";
                SQLiteParameter param4 = new SQLiteParameter("@AccountField", DbType.String);
                param4.SourceColumn = "AccountField";

                foreach (EtyInfoRecord etyInfoRecord in _etyInfoRecords)
                {
                    param1.Value = etyInfoRecord.Data;
                    curSQLiteCommand.Parameters.Add(param1);
                    param2.Value = etyInfoRecord.BYZD;
                    curSQLiteCommand.Parameters.Add(param2);
                    param3.Value = etyInfoRecord.CheckField;
                    curSQLiteCommand.Parameters.Add(param3);
                    param4.Value = etyInfoRecord.InstrTp;
                    curSQLiteCommand.Parameters.Add(param4);
                    // Null text fields become empty strings, so these four char columns never
                    // receive NULL from this path.
                    curSQLiteCommand.Parameters.AddWithValue("@VoucherSQLS", etyInfoRecord.OrdrID ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@OrgnlVoucherSQLS", etyInfoRecord.OrgnlOrdrID ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@VoucherJYDM", etyInfoRecord.BizTp ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ResultCode", etyInfoRecord.ResultCode ?? string.Empty);

                    // ID, GroupID and State are numeric fields placed straight into the SQL text;
                    // the text fields go through parameters. INSERT OR REPLACE relies on the
                    // unique index on ID: a record whose ID already exists replaces the old row
                    // instead of failing.
                    curSQLStr = "INSERT OR REPLACE INTO " + _etyInfoName + "(ID, VoucherSQLS, OrgnlVoucherSQLS, GroupID, VoucherJYDM, State, ResultCode, Data, CheckField, AccountField, BYZD) VALUES(" + etyInfoRecord.ID + ",@VoucherSQLS,@OrgnlVoucherSQLS," +
                            etyInfoRecord.GroupID + ",@VoucherJYDM," + etyInfoRecord.State + ",@ResultCode" + ",@Data" + ",@CheckField" + ",@AccountField" + ",@BYZD" + ")";

                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();

                    // Writes the same row into the attached bk schema so that the backup file
                    // stays identical to the main one.
                    curSQLStr = "INSERT OR REPLACE INTO bk." + _etyInfoName + "(ID, VoucherSQLS, OrgnlVoucherSQLS, GroupID, VoucherJYDM, State, ResultCode, Data, CheckField, AccountField,BYZD) VALUES(" + etyInfoRecord.ID + ",@VoucherSQLS,@OrgnlVoucherSQLS," +
                            etyInfoRecord.GroupID + ",@VoucherJYDM," + etyInfoRecord.State + ",@ResultCode" + ",@Data" + ",@CheckField" + ",@AccountField" + ",@BYZD" + ")";
                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();

                    // Clearing the collection lets the same four parameter objects be added again
                    // on the next pass, and stops the AddWithValue entries from piling up.
                    curSQLiteCommand.Parameters.Clear();
                }
                // The deletes run in the same transaction, so an exception here also leaves the
                // inserts above uncommitted.
                if (DeleteIDList.Count > 0)
                {
                    foreach (int delId in DeleteIDList)
                    {
                        curSQLStr = "delete from " + _etyInfoName + " where ID=" + delId;
                        curSQLiteCommand.CommandText = curSQLStr;
                        curSQLiteCommand.ExecuteNonQuery();
                        curSQLStr = "delete from bk." + _etyInfoName + " where ID=" + delId;
                        curSQLiteCommand.CommandText = curSQLStr;
                        curSQLiteCommand.ExecuteNonQuery();
                    }

                }
                //提交事务
                curSQLiteTransaction.Commit();

                // Closing the connection after the commit releases the locks on both the main file
                // and the attached bk file.
                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "AddInfoRec2VoucherDB失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return;
            }
        }

        #region 定时器初始化

        /// <summary>
        /// Starts the midnight reset timer and returns 0.
        /// </summary>
        public static int DailyInitTimerInit()
        {
            createDailyInitTimer();
            return 0;
        }

        //创建每秒触发一次的跨天初始化定时器
        private static int createDailyInitTimer()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread once per second (an
            // interval of 1000 ms); the handler decides whether it is midnight.
            dailyInitTimer = new System.Timers.Timer();
            dailyInitTimer.Interval = 1000;
            dailyInitTimer.Elapsed += new System.Timers.ElapsedEventHandler(dailyInitTimer_Elapsed);
            dailyInitTimer.Enabled = true;
            return 0;
        }

        //零点时进行跨天初始化
        private static void dailyInitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs DailyInit once per night. During minute 00:00 the first tick performs the reset
            // and sets hasDailyInit, and later ticks in that minute return early. A tick in minute
            // 00:01 clears the flag for the next night. Example: ticks at 00:00:00.3 (reset),
            // 00:00:01.3 (skipped) and 00:01:00.3 (flag cleared). Exceptions are caught so that a
            // failed reset doesn't end the timer.
            try
            {
                lock (hasDailyInit)
                {
                    if (DateTime.Now.Hour == 0 && DateTime.Now.Minute == 0)
                    {
                        if ((bool)hasDailyInit) return;
                        DailyInit();
                        logger.PublishMsg(LogLevel.info, "D-COM网关跨天重置D-COM业务终端ISTManageVoucher临时缓存数据");
                        // The flag is set only after DailyInit returns. If DailyInit throws, the
                        // flag stays false and the next tick in the same minute tries again.
                        hasDailyInit = true;
                    }
                    if (DateTime.Now.Hour == 0 && DateTime.Now.Minute == 1)
                    {
                        hasDailyInit = false;
                    }
                }
            }
            catch (Exception ex)
            {
                string errMsg = ex.Message;
            }
        }

        private static System.Timers.Timer dailyInitTimer;
        //标识当天零点是否已经被初始化过(用于确保每天系统初始化的时候只清除一次D-COM业务终端临时内存数据)
        private static System.Object hasDailyInit = false;

        #endregion

        /// <summary>
        /// 初始化函数
        /// 
        /// </summary>
        public static void DailyInit()
        {
            //新建指定目录
            string dir = ConfigInfoXML.GetInstance().VoucherFileDir;
            // Recreates the data directory, drops every registered connection string, resets and
            // saves the quota table, reloads it from disk, registers the files that already exist
            // for the new date and reseeds the ID counter. At a fresh midnight no file for the new
            // date exists yet, so MaxVoucherID restarts at 1 and the first write creates the pair.
            if (!Directory.Exists(dir))
            {
                //创建存储当天资金交收单详细记录的目录
                Directory.CreateDirectory(dir);
            }



            // After this, every read reports no data until something writes to the new day's
            // table, because the readers skip unregistered names.
            BizInfo2SQLiteConnection.Clear();

            // The reset comes before the save so that the file written holds the new day's Remain
            // = Total and End = false.
            ResetRTGSCfgFile();
            SaveRTGSCfgFile();



            RtgsCfgDS.Clear();
            // The reload reads the file just saved. Its TimeStamp is now today's, so Load's day
            // check does not reset it a second time.
            Load();

            InitSQLiteDB();

            ResetMaxVoucherID();

        }

        /// <summary>
        /// 根据日期获取对应的文件名称（.dat）
        /// </summary>
        /// <param name="_date"></param>
        /// <returns></returns>
        string getVoucherFileNameDat(DateTime _date)
        {
            // Legacy per-day voucher file name, using the unpadded yyyy-M-d date form of the old
            // .dat files.
            return ConfigInfoXML.GetInstance().VoucherFileDir + "\\" + "voucher" + _date.ToString("yyyy-M-d") + ".dat";
        }

        /// <summary>
        /// 根据日期获取对应的文件名称（.db3）
        /// </summary>
        /// <param name="_date"></param>
        /// <returns></returns>
        string getVoucherFileNameDB3(DateTime _date)
        {
            // Per-day voucher database name in the same yyyy-MM-dd form that InitSQLiteDBFile
            // uses, so history queries find the files written on earlier days.
            return ConfigInfoXML.GetInstance().VoucherFileDir + "\\" + "VoucherInfo." + _date.ToString("yyyy-MM-dd") + ".db3";
        }

        /// <summary>
        /// 加载RTGS动态勾单数据文件
        /// 
        /// </summary>
        /// <param name="_fileName">数据文件的名称（包含路径）</param>
        /// <returns></returns>
        private static RTGSProcInfoDS LoadRTGSProcInfoFile(string _fileName)
        {
            // Reads a legacy RTGS check-record file: the main file is decrypted with GlobalCrypt's
            // decryptor and parsed as DataSet XML. Only an XmlException makes it fall back to the
            // .bak file, and if that also fails it returns an empty set. A missing main file
            // throws out of the method from File.Open.
            RTGSProcInfoDS histRTGSProcInfoDS = new RTGSProcInfoDS();

            System.IO.FileStream file = File.Open(_fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            CryptoStream cs = new CryptoStream(file, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
            XmlTextReader reader;
            try
            {
                reader = new XmlTextReader(cs);
                // A null XmlResolver stops the reader from fetching external entities or DTDs
                // referenced in the file.
                reader.XmlResolver = null;
                histRTGSProcInfoDS.ReadXml(reader);
                cs.Close();
                file.Close();

                return histRTGSProcInfoDS;
            }
            catch (System.Xml.XmlException ex)
            {
                file.Close();
                logger.PublishMsg(LogLevel.error, true, "加载RTGS动态勾单数据文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
            }
            // Reached only after the main file's parse threw XmlException.
            System.IO.FileStream file_bak = File.Open(_fileName + ".bak", System.IO.FileMode.Open, System.IO.FileAccess.Read);
            CryptoStream cs_bak = new CryptoStream(file_bak, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
            try
            {
                reader = new XmlTextReader(cs_bak);
                reader.XmlResolver = null;
                histRTGSProcInfoDS.ReadXml(reader);
                cs_bak.Close();
                file_bak.Close();
            }
            catch (System.Xml.XmlException ex)
            {
                file_bak.Close();
                logger.PublishMsg(LogLevel.error, true, "加载RTGS动态勾单数据备份文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                histRTGSProcInfoDS.Clear();
                return histRTGSProcInfoDS;
            }
            return histRTGSProcInfoDS;
        }

        /// <summary>
        /// Loads the encrypted quota file, repairing the main file and its .bak copy from each
        /// other. After a good main read it creates a missing .bak from the main file. On any
        /// failure of the main read it tries .bak, and if that works it copies .bak back over the
        /// main file. If both fail it returns an empty table. It stamps RtgsCfgUpdateTime first.
        /// </summary>
        private static RTGSConfigDS LoadRTGSCfgFile(string _fileName)
        {

            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().RtgsCfgUpdateTime = DateTime.Now;

            RTGSConfigDS rtgsCfgDS = new RTGSConfigDS();

            System.IO.FileStream file = null;
            try
            {
                file = File.Open(_fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                CryptoStream cs = new CryptoStream(file, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                XmlTextReader reader = new XmlTextReader(cs);
                reader.XmlResolver = null;
                rtgsCfgDS.ReadXml(reader);
                cs.Close();
                file.Close();
                try
                {
                    if (!File.Exists(_fileName + ".bak"))
                    {
                        // Copies only when .bak is missing; an existing .bak is left as it is even
                        // if it differs from the main file.
                        File.Copy(_fileName, _fileName + ".bak", true);
                        logger.PublishMsg(LogLevel.notice, true, "从主用文件恢复备份RTGS配置数据文件成功");
                    }
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.error, true, "从主用文件恢复备份RTGS配置数据文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                }
                return rtgsCfgDS;
            }
            catch (Exception ex)
            {
                // file is null when File.Open itself failed, for example because the main file
                // doesn't exist, so only a stream that was opened gets closed.
                if (file != null)
                {
                    file.Close();
                }
                logger.PublishMsg(LogLevel.error, true, "加载RTGS配置数据文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
            }

            // Opened outside a try: if .bak is missing too, the exception leaves this method and
            // Load's handler logs it.
            System.IO.FileStream file_bak = File.Open(_fileName + ".bak", System.IO.FileMode.Open, System.IO.FileAccess.Read);
            CryptoStream cs_bak = new CryptoStream(file_bak, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
            try
            {
                XmlTextReader reader = new XmlTextReader(cs_bak);
                reader.XmlResolver = null;
                rtgsCfgDS.ReadXml(reader);
                cs_bak.Close();
                file_bak.Close();
            }
            catch (Exception ex)
            {
                file_bak.Close();
                logger.PublishMsg(LogLevel.error, true, "加载RTGS配置数据备份文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                rtgsCfgDS.Clear();
                return rtgsCfgDS;
            }

            try
            {
                // Restores the main file from the good backup, so the next load succeeds from the
                // main file.
                File.Copy(_fileName + ".bak", _fileName, true);
                logger.PublishMsg(LogLevel.notice, true, "从备份文件恢复主用RTGS配置数据文件成功");
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "从备份文件恢复主用RTGS配置数据文件失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
            }

            return rtgsCfgDS;
        }

        /// <summary>
        /// 加载资金交收单数据文件
        /// </summary>
        /// <param name="_fileName">数据文件的名称（包含路径）</param>
        /// <returns></returns>
        private static VoucherDataSet Load(string _fileName)
        {
            // Reads a legacy voucher .dat file: decrypts it with GlobalCrypt and parses the
            // DataSet XML. It falls back to .bak only when the main parse throws XmlException, and
            // returns an empty set if the backup fails too. A missing main file throws from
            // File.Open. This first line also refreshes the static step flags on every call.
            istCfgValue.GetStep(ISTStepCfgType.bizType, out stepFill, out stepCheck, out stepAuth, out stepSend, out copyFill, out stepReSend); 	//获取IST配置的业务步骤信息
            VoucherDataSet curVoucherDataSet = new VoucherDataSet();


            System.IO.FileStream file = File.Open(_fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            CryptoStream cs = new CryptoStream(file, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
            try
            {
                XmlTextReader reader = new XmlTextReader(cs);
                reader.XmlResolver = null;
                curVoucherDataSet.ReadXml(reader);
                cs.Close();
                file.Close();
                return curVoucherDataSet;
            }
            catch (System.Xml.XmlException ex)
            {
                file.Close();
                logger.PublishMsg(LogLevel.error, true, "加载凭证数据文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
            System.IO.FileStream file_bak = File.Open(_fileName + ".bak", System.IO.FileMode.Open, System.IO.FileAccess.Read);
            CryptoStream cs_bak = new CryptoStream(file_bak, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
            try
            {
                XmlTextReader reader = new XmlTextReader(cs_bak);
                reader.XmlResolver = null;
                curVoucherDataSet.ReadXml(reader);
                cs_bak.Close();
                file_bak.Close();
            }
            catch (System.Xml.XmlException ex)
            {
                file_bak.Close();
                logger.PublishMsg(LogLevel.error, true, "加载凭证数据文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                // Clear drops whatever the failed backup read left in the set, so callers get an
                // empty set instead of a partial one.
                curVoucherDataSet.Clear();
                return curVoucherDataSet;
            }

            return curVoucherDataSet;
        }

        /// <summary>
        /// 加载RTGS自动勾单额度配置文件
        /// </summary>
        public static void Load()
        {
            // Loads the quota table into RtgsCfgDS under its lock. When neither the file nor its
            // .bak exists, it first writes the current table (empty at startup) to create both.
            // After loading, if the first row's TimeStamp falls on an earlier day, every row is
            // reset to Remain = Total and End = false, and the table is saved. Errors are logged.
            try
            {
                lock (RtgsCfgDS)
                {
                    //新建指定目录
                    string dir = DCOMSystemBizFlag.ConfigFileDir;
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    if (!File.Exists(RTGSConfigPath) && !File.Exists(RTGSConfigPath + ".bak"))
                    {
                        // Creating both files here means LoadRTGSCfgFile below finds a readable
                        // main file on first start.
                        SaveRTGSCfgFile();
                    }
                    RtgsCfgDS = LoadRTGSCfgFile(RTGSConfigPath);

                    //--------------------增加跨天处理操作(针对2.1.1版本中的没有跨天处理的Bug)------------------begin
                    if (RtgsCfgDS.RTGSConfig.Rows.Count > 0)
                    {
                        // Only the first row's stamp decides whether the day has changed. A stamp
                        // from the previous day differs in Day, so the quotas reset. A stamp from
                        // the same day of an earlier month differs in Month and resets them too.
                        // TimeStamp is written with DateTime.Now.ToString, so parsing depends on
                        // the same culture settings.
                        DateTime tsDateTime = DateTime.Parse(RtgsCfgDS.RTGSConfig.Rows[0]["TimeStamp"].ToString());
                        logger.PublishMsg(LogLevel.info, "TimeStamp:" + tsDateTime);
                        DateTime currentDateTime = DateTime.Now;
                        if (currentDateTime.Year != tsDateTime.Year ||
                            currentDateTime.Month != tsDateTime.Month ||
                            currentDateTime.Day != tsDateTime.Day)
                        {
                            ResetRTGSCfgFile();
                            SaveRTGSCfgFile();
                        }
                    }
                    //--------------------增加跨天处理操作(针对2.1.1版本中的没有跨天处理的Bug)--------------------end
                }

            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的RTGS配置文件(RTGSCfg.dat)失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "类型:" + ex.GetType().ToString());
            }
        }

        /// <summary>
        /// Registers today's existing database files. It collects the prefixes of files named
        /// &lt;name&gt;.&lt;today&gt;.db3 or &lt;name&gt;.&lt;today&gt;.db3.bk. For each prefix not
        /// yet in the map it runs InitSQLiteDBFile, which repairs or recreates the pair and returns
        /// the connection string. Names with no file for today stay unregistered until a write
        /// creates them. The whole scan runs under the map's lock.
        /// </summary>
        private static void InitSQLiteDB()
        {
            logger.PublishMsg(LogLevel.info, true, "开始初始化ISTDailyData下的数据库");

            try
            {
                lock (BizInfo2SQLiteConnection)
                {
                    //新建指定目录
                    string dir = ConfigInfoXML.GetInstance().VoucherFileDir;
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    string[] _array, _array2;

                    _array = System.IO.Directory.GetFiles(dir, "*." + TodayString + ".db3");
                    _array2 = System.IO.Directory.GetFiles(dir, "*." + TodayString + ".db3.bk");

                    List<string> files_Name = new List<string>();

                    // Scanning the .bk names as well means that a day whose main file is gone
                    // still gets its prefix registered, and its main file restored from the
                    // backup.
                    foreach (string _file in _array2)
                    {
                        string tmp_fileName = System.IO.Path.GetFileName(_file);
                        // The table name is the part before the first dot. Example:
                        // RTGSProcInfo.<today>.db3.bk gives RTGSProcInfo.
                        string tmp_etyInfoName = tmp_fileName.Substring(0, tmp_fileName.IndexOf('.'));
                        if (-1 == files_Name.IndexOf(tmp_etyInfoName))
                        {
                            files_Name.Add(tmp_etyInfoName);
                        }
                    }

                    foreach (string _file in _array)
                    {
                        string tmp_fileName = System.IO.Path.GetFileName(_file);
                        string tmp_etyInfoName = tmp_fileName.Substring(0, tmp_fileName.IndexOf('.'));
                        if (-1 == files_Name.IndexOf(tmp_etyInfoName))
                        {
                            files_Name.Add(tmp_etyInfoName);
                        }
                    }

                    foreach (string _fileName in files_Name)
                    {
                        logger.PublishMsg(LogLevel.info, true, "初始化" + _fileName + "数据库文件");

                        // Skips names already in the map so that an existing pair isn't checked
                        // and copied again.
                        if (BizInfo2SQLiteConnection.ContainsKey(_fileName))
                        {
                            logger.PublishMsg(LogLevel.warning, _fileName + "数据库文件已经初始化，跳过本次初始化");
                        }
                        else
                        {
                            string tmpConnStr = InitSQLiteDBFile(_fileName, dir);
                            if (tmpConnStr != null)
                            {
                                BizInfo2SQLiteConnection[_fileName] = tmpConnStr;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "初始化数据库失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            logger.PublishMsg(LogLevel.info, true, "初始化ISTDailyData下的数据库结束!");
        }

        /// <summary>
        /// Tests whether a file is a usable database holding the given table by running select
        /// count(*) on it. Any exception from that statement, such as a missing table or a file
        /// that isn't a SQLite database, gives false. An exception while opening the connection is
        /// not caught here; it reaches InitSQLiteDBFile's handler.
        /// </summary>
        private static bool CheckSQLiteDBFile(string _dbFileName, string _etyInfoName)
        {
            string tmpConnStr = "Data Source=" + _dbFileName;
            string tmpInfoName = _etyInfoName;
            SQLiteConnection connection = new SQLiteConnection(tmpConnStr);
            connection.Open();
            SQLiteCommand sqlWord = null;
            bool res = true;
            try
            {
                sqlWord = new SQLiteCommand();
                sqlWord.Connection = connection;
                sqlWord.CommandText = "select count(*) from " + tmpInfoName;
                sqlWord.ExecuteNonQuery();
            }
            catch (Exception)
            {
                res = false;
            }
            if (sqlWord != null)
                sqlWord.Dispose();
            connection.Close();
            connection.Dispose();
            sqlWord.Dispose();
            return res;
        }

        /// <summary>
        /// 创建SQLite数据库文件
        /// </summary>
        /// <param name="_dbFileName"></param>
        /// <param name="_etyInfoName"></param>
        /// <returns></returns>
        private static SQLiteConnection CreateSQLiteDBFile(string _dbFileName, string _etyInfoName)
        {
            // Dispatches on the table name. An unknown name returns null without creating any
            // file.
            if (_etyInfoName.Equals(Voucher_InfoName))
            {
                return CreateVoucherInfoSQLiteDBFile(_dbFileName);
            }
            else if (_etyInfoName.Equals(RTGSPrc_InfoName))
            {
                return CreateRTGSPrcInfoSQLiteDBFile(_dbFileName);
            }
            return null;
        }

        /// <summary>
        /// Creates or truncates the file with File.Create, then creates the RTGSProcInfo table and
        /// a unique index on ID. The unique index makes a second plain INSERT of the same ID fail,
        /// and lets INSERT OR REPLACE overwrite by ID. Returns the open connection, or null after
        /// logging a failure.
        /// </summary>
        private static SQLiteConnection CreateRTGSPrcInfoSQLiteDBFile(string _dbFileName)
        {
            try
            {
                string tmpConnStr = "Data Source=" + _dbFileName;
                System.IO.FileStream file = System.IO.File.Create(_dbFileName);
                file.Close();
                file.Dispose();

                SQLiteConnection conn = new SQLiteConnection(tmpConnStr);
                conn.Open();

                SQLiteCommand sql = new SQLiteCommand();
                sql.Connection = conn;

                string nCreateTable = "create table RTGSProcInfo(ID Long prmary key, InstType char(2), ProcType char(1), ProcAct Text, ProcCash Text, ProcUser Text, ProcAdd Text, ProcTime Text)";
                sql.CommandText = nCreateTable;
                sql.ExecuteNonQuery();
                string column = "ID";
                sql.CommandText = "create unique index id_idx on RTGSProcInfo(" + column + ")";
                sql.ExecuteNonQuery();
                logger.PublishMsg(LogLevel.info, "数据库" + _dbFileName + "文件生成成功，并创建数据库表成功!");
                return conn;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "创建数据库(" + _dbFileName + ")文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Creates or truncates the voucher database file and builds the VoucherInfo table with the
        /// eleven columns the write methods name, plus unique index id_idx on ID. The index makes a
        /// plain INSERT reject a duplicate ID and lets INSERT OR REPLACE overwrite by ID. Returns
        /// the open connection, or null after logging a failure.
        /// </summary>
        private static SQLiteConnection CreateVoucherInfoSQLiteDBFile(string _dbFileName)
        {
            try
            {
                string tmpConnStr = "Data Source=" + _dbFileName;
                // File.Create truncates an existing file, so this may only run when the old
                // content is meant to go; InitSQLiteDBFile copies damaged files to .bad_bk before
                // it gets here.
                System.IO.FileStream file = System.IO.File.Create(_dbFileName);
                file.Close();
                file.Dispose();

                SQLiteConnection conn = new SQLiteConnection(tmpConnStr);
                conn.Open();

                SQLiteCommand sql = new SQLiteCommand();
                sql.Connection = conn;

                string nCreateTable = "create table VoucherInfo(ID integer prmary key, VoucherSQLS char(8), OrgnlVoucherSQLS char(8), GroupID short, VoucherJYDM char(4), State byte, ResultCode char(8), " +
                    "Data Text, CheckField Text, AccountField Text, BYZD Text)";

                sql.CommandText = nCreateTable;
                sql.ExecuteNonQuery();
                string column = "ID";

                sql.CommandText = "create unique index id_idx on VoucherInfo(" + column + ")";
                sql.ExecuteNonQuery();
                logger.PublishMsg(LogLevel.info, "数据库" + _dbFileName + "文件生成成功，并创建数据库表成功!");
                return conn;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "创建数据库(" + _dbFileName + ")文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                return null;
            }
        }

        private static string InitSQLiteDBFile(string _etyInfoName, string _dir)
        {
            string tmpFileName = _dir + "\\" + _etyInfoName + "." + TodayString + ".db3";
            string tmpFileName_bk = _dir + "\\" + _etyInfoName + "." + TodayString + ".db3.bk";
            bool file_exist = true;
            bool file_exist_bk = true;
            try
            {
                if (!System.IO.File.Exists(tmpFileName))
                {
                    file_exist = false;
                    logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName + "文件不存在,开始创建并初始化该文件");
                }
                if (!System.IO.File.Exists(tmpFileName_bk))
                {
                    file_exist_bk = false;
                    logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName_bk + "文件不存在,开始创建并初始化该文件");
                }

                // Neither file exists, so both are created empty.
                if (!file_exist && !file_exist_bk)
                {
                    CreateSQLiteDBFile(tmpFileName, _etyInfoName);
                    CreateSQLiteDBFile(tmpFileName_bk, _etyInfoName);
                }
                else if (file_exist && !file_exist_bk)
                {
                    // Only the main file exists. A good main file seeds the backup. A damaged one
                    // is set aside, and both files are recreated empty, so its rows are no longer
                    // in the live tables.
                    if (CheckSQLiteDBFile(tmpFileName, _etyInfoName)) //文件正常
                    {
                        System.IO.File.Copy(tmpFileName, tmpFileName_bk);
                    }
                    else //文件异常，重新生成
                    {
                        logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName + "文件损坏,重新创建并初始化该文件");
                        if (System.IO.File.Exists(tmpFileName + ".bad_bk"))
                            System.IO.File.Delete(tmpFileName + ".bad_bk");
                        System.IO.File.Copy(tmpFileName, tmpFileName + ".bad_bk");
                        System.IO.File.Delete(tmpFileName);
                        CreateSQLiteDBFile(tmpFileName, _etyInfoName);
                        CreateSQLiteDBFile(tmpFileName_bk, _etyInfoName);

                    }
                }
                else if (!file_exist && file_exist_bk != false)
                {
                    // Only the backup exists. A good backup restores the main file; otherwise both
                    // files are recreated empty.
                    if (CheckSQLiteDBFile(tmpFileName_bk, _etyInfoName)) //文件正常
                    {
                        System.IO.File.Copy(tmpFileName_bk, tmpFileName);
                    }
                    else //文件异常，重新生成
                    {
                        logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName_bk + "文件损坏,重新创建并初始化该文件");
                        if (System.IO.File.Exists(tmpFileName_bk + ".bad_bk"))
                            System.IO.File.Delete(tmpFileName_bk + ".bad_bk");
                        System.IO.File.Copy(tmpFileName_bk, tmpFileName_bk + ".bad_bk");
                        System.IO.File.Delete(tmpFileName_bk);

                        CreateSQLiteDBFile(tmpFileName, _etyInfoName);
                        CreateSQLiteDBFile(tmpFileName_bk, _etyInfoName);
                    }
                }
                else if (file_exist)
                {
                    // Both files exist, and each is checked. If both are bad, both are set aside
                    // and recreated. If only the backup is bad, it is replaced by a copy of the
                    // main file. If only the main file is bad, it is replaced by a copy of the
                    // backup. If both are good, they are left as they are.
                    if (file_exist_bk)
                    {
                        bool firstdbRes = false;
                        bool seconddbRes = false;
                        if (CheckSQLiteDBFile(tmpFileName, _etyInfoName)) //主文件正常
                        {
                            firstdbRes = true;
                        }
                        if (CheckSQLiteDBFile(tmpFileName_bk, _etyInfoName))  //备份数据库正常
                        {
                            seconddbRes = true;
                        }
                        if (!firstdbRes && !seconddbRes)
                        {
                            logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName + "文件损坏,重新创建并初始化该文件");
                            logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName_bk + "文件损坏,重新创建并初始化该文件");
                            if (System.IO.File.Exists(tmpFileName + ".bad_bk"))
                                System.IO.File.Delete(tmpFileName + ".bad_bk");
                            System.IO.File.Copy(tmpFileName, tmpFileName + ".bad_bk");
                            if (System.IO.File.Exists(tmpFileName_bk + ".bad_bk"))
                                System.IO.File.Delete(tmpFileName_bk + ".bad_bk");
                            System.IO.File.Copy(tmpFileName_bk, tmpFileName_bk + ".bad_bk");
                            System.IO.File.Delete(tmpFileName);
                            System.IO.File.Delete(tmpFileName_bk);

                            CreateSQLiteDBFile(tmpFileName, _etyInfoName);
                            CreateSQLiteDBFile(tmpFileName_bk, _etyInfoName);
                        }
                        else if (firstdbRes && !seconddbRes)
                        {
                            logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName_bk + "文件损坏,重新创建并初始化该文件");
                            if (System.IO.File.Exists(tmpFileName_bk + ".bad_bk"))
                                System.IO.File.Delete(tmpFileName_bk + ".bad_bk");
                            System.IO.File.Copy(tmpFileName_bk, tmpFileName_bk + ".bad_bk");
                            System.IO.File.Delete(tmpFileName_bk);
                            System.IO.File.Copy(tmpFileName, tmpFileName_bk);

                        }
                        else if (!firstdbRes)  //主数据库坏
                        {
                            if (seconddbRes)
                            {
                                logger.PublishMsg(LogLevel.info, "数据库" + tmpFileName + "文件损坏,重新创建并初始化该文件");
                                if (System.IO.File.Exists(tmpFileName + ".bad_bk"))
                                    System.IO.File.Delete(tmpFileName + ".bad_bk");
                                System.IO.File.Copy(tmpFileName, tmpFileName + ".bad_bk");
                                System.IO.File.Delete(tmpFileName);
                                System.IO.File.Copy(tmpFileName_bk, tmpFileName);
                            }
                        }

                    }

                }
                // The connection string names the main file; the backup is reached only by
                // attaching it as bk in OpenSQLiteConnection.
                return "Data Source=" + tmpFileName;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "创建数据库(" + tmpFileName + ")失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Opens a connection for a registered table and attaches &lt;_dir&gt;.bk as schema bk.
        /// Here _dir is the full path of today's main file (VoucherInfoFilePath or
        /// RTGSProcInfoFilePath), not a directory. Example: …\VoucherInfo.&lt;today&gt;.db3
        /// attaches …\VoucherInfo.&lt;today&gt;.db3.bk. Returns null when the name isn't registered
        /// or when opening or attaching throws. The caller owns the returned connection and has to
        /// close it.
        /// </summary>
        private static SQLiteConnection OpenSQLiteConnection(string _etyInfoName, string _dir)
        {
            try
            {
                if (!BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                {
                    return null;
                }
                string dbBkPath = _dir + ".bk";

                SQLiteConnection conn = new SQLiteConnection(BizInfo2SQLiteConnection[_etyInfoName]);
                conn.Open();

                SQLiteCommand sql = new SQLiteCommand();
                sql.Connection = conn;
                string attachSql = "attach database '" + dbBkPath + "' as bk";
                sql.CommandText = attachSql;
                sql.ExecuteNonQuery();
                return conn;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "OpenSQLiteConnection失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Maps one reader row to an EtyInfoRecord: VoucherSQLS becomes OrdrID, OrgnlVoucherSQLS
        /// OrgnlOrdrID, VoucherJYDM BizTp and AccountField InstrTp; the other fields keep their
        /// column names. A NULL text column reads as an empty string through Convert.ToString. The
        /// ref only passes the reader in; it is not reassigned.
        /// </summary>
        private static EtyInfoRecord GenerateEtyInfoRecord(ref SQLiteDataReader _bySQLiteDataReader)
        {
            return new EtyInfoRecord()
            {
                ID = Convert.ToInt32(_bySQLiteDataReader["ID"]),
                Data = Convert.ToString(_bySQLiteDataReader["Data"]),
                OrdrID = Convert.ToString(_bySQLiteDataReader["VoucherSQLS"]),
                OrgnlOrdrID = Convert.ToString(_bySQLiteDataReader["OrgnlVoucherSQLS"]),
                GroupID = Convert.ToInt16(_bySQLiteDataReader["GroupID"]),
                BizTp = Convert.ToString(_bySQLiteDataReader["VoucherJYDM"]),
                State = Convert.ToInt16(_bySQLiteDataReader["State"]),
                ResultCode = Convert.ToString(_bySQLiteDataReader["ResultCode"]),
                BYZD = Convert.ToString(_bySQLiteDataReader["BYZD"]),
                CheckField = Convert.ToString(_bySQLiteDataReader["CheckField"]),
                InstrTp = Convert.ToString(_bySQLiteDataReader["AccountField"])
            };
        }

        /// <summary>
        /// 添加一条资金交收记录到SQLite数据库
        /// </summary>
        /// <param name="_etyInfoName">数据表名称</param>
        /// <param name="_etyInfoRecord">资金交收记录</param>
        /// <returns></returns>
        private MISAREN.DCOM.Entity.RSERV_ERR_TYPE AddVoucherInfo2SQLiteDB(string _etyInfoName, EtyInfoRecord _etyInfoRecord)
        {
            // Inserts one new voucher record into the main table and its bk copy in one
            // transaction. Because this is a plain INSERT, a duplicate ID throws on the unique
            // index, which ends in DB_Error with nothing committed. On success it stamps
            // VoucherUpdateTime and logs the caller's login name.
            try
            {
                SQLiteConnection curConnection = null;

                // Registers today's pair on first use, as UpdateVoucherDBFile does. A failed
                // registration makes OpenSQLiteConnection return null, which is reported as
                // DB_Error.
                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_etyInfoName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_etyInfoName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);

                if (curConnection == null)
                {
                    return RSERV_ERR_TYPE.DB_Error;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;


                SQLiteParameter param1 = new SQLiteParameter("@Data", DbType.String);
                param1.SourceColumn = "Data";
                param1.Value = _etyInfoRecord.Data;
                curSQLiteCommand.Parameters.Add(param1);
                SQLiteParameter param2 = new SQLiteParameter("@BYZD", DbType.String);
                param2.SourceColumn = "BYZD";
                param2.Value = _etyInfoRecord.BYZD;
                curSQLiteCommand.Parameters.Add(param2);
                SQLiteParameter param3 = new SQLiteParameter("@CheckField", DbType.String);
                param3.SourceColumn = "CheckField";
                param3.Value = _etyInfoRecord.CheckField;
                curSQLiteCommand.Parameters.Add(param3);
                SQLiteParameter param4 = new SQLiteParameter("@AccountField", DbType.String);
                param4.SourceColumn = "AccountField";
                param4.Value = _etyInfoRecord.InstrTp;
                curSQLiteCommand.Parameters.Add(param4);
                // Null text fields are stored as empty strings. The Data, BYZD, CheckField and
                // AccountField parameters pass their values as they are.
                curSQLiteCommand.Parameters.AddWithValue("@VoucherSQLS", _etyInfoRecord.OrdrID ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@OrgnlVoucherSQLS", _etyInfoRecord.OrgnlOrdrID ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@VoucherJYDM", _etyInfoRecord.BizTp ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ResultCode", _etyInfoRecord.ResultCode ?? string.Empty);

                curSQLStr = "INSERT INTO " + _etyInfoName + "(ID, VoucherSQLS, OrgnlVoucherSQLS, GroupID, VoucherJYDM, State, ResultCode, Data, CheckField, AccountField, BYZD) VALUES(" + _etyInfoRecord.ID + ",@VoucherSQLS,@OrgnlVoucherSQLS," +
                            _etyInfoRecord.GroupID + ",@VoucherJYDM," + _etyInfoRecord.State + ",@ResultCode" + ",@Data" + ",@CheckField" + ",@AccountField" + ",@BYZD" + ")";

                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();

                curSQLStr = "INSERT INTO bk." + _etyInfoName + "(ID, VoucherSQLS, OrgnlVoucherSQLS, GroupID, VoucherJYDM, State, ResultCode, Data, CheckField, AccountField, BYZD) VALUES(" + _etyInfoRecord.ID + ",@VoucherSQLS,@OrgnlVoucherSQLS," +
                            _etyInfoRecord.GroupID + ",@VoucherJYDM," + _etyInfoRecord.State + ",@ResultCode" + ",@Data" + ",@CheckField" + ",@AccountField" + ",@BYZD" + ")";
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();

                //提交事务
                curSQLiteTransaction.Commit();
                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().VoucherUpdateTime = DateTime.Now;
                // The login name comes from the remoting call context and is used only in this
                // audit line; when the context lacks it, an empty name is logged.
                string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":添加了1条资金交收记录");
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "AddInfoRec2VoucherDB失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }


        /// <summary>
        /// Batch insert wrapper: it delegates to the static AddVoucherInfo2SQLiteDBEx and then logs
        /// the caller with the list's count, whatever result came back.
        /// </summary>
        private RSERV_ERR_TYPE AddVoucherInfo2SQLiteDB(string _etyInfoName, List<EtyInfoRecord> _etyInfoRecord)
        {
            RSERV_ERR_TYPE currRes = AddVoucherInfo2SQLiteDBEx(_etyInfoName, _etyInfoRecord);

            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":添加了" + _etyInfoRecord.Count.ToString() + "条资金交收记录");

            return currRes;
        }

        /// <summary>
        /// Static batch insert used by the list fill methods and by migration. Every record goes
        /// into the main table and the bk copy inside one transaction, so a single duplicate ID or
        /// bad row throws before the commit and none of the batch is stored. It logs no caller,
        /// which lets the static migration path use it.
        /// </summary>
        private static RSERV_ERR_TYPE AddVoucherInfo2SQLiteDBEx(string _etyInfoName, List<EtyInfoRecord> _etyInfoRecord)
        {
            try
            {
                SQLiteConnection curConnection = null;

                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_etyInfoName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_etyInfoName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);

                if (curConnection == null)
                {
                    return RSERV_ERR_TYPE.DB_Error;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;


                SQLiteParameter param1 = new SQLiteParameter("@Data", DbType.String);
                param1.SourceColumn = "Data";
                SQLiteParameter param2 = new SQLiteParameter("@BYZD", DbType.String);
                param2.SourceColumn = "BYZD";
                SQLiteParameter param3 = new SQLiteParameter("@CheckField", DbType.String);
                param3.SourceColumn = "CheckField";
                SQLiteParameter param4 = new SQLiteParameter("@AccountField", DbType.String);
                param4.SourceColumn = "AccountField";

                foreach (EtyInfoRecord etyInfoRecord in _etyInfoRecord)
                {
                    param1.Value = etyInfoRecord.Data;
                    curSQLiteCommand.Parameters.Add(param1);
                    param2.Value = etyInfoRecord.BYZD;
                    curSQLiteCommand.Parameters.Add(param2);
                    param3.Value = etyInfoRecord.CheckField;
                    curSQLiteCommand.Parameters.Add(param3);
                    param4.Value = etyInfoRecord.InstrTp;
                    curSQLiteCommand.Parameters.Add(param4);
                    curSQLiteCommand.Parameters.AddWithValue("@VoucherSQLS", etyInfoRecord.OrdrID ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@OrgnlVoucherSQLS", etyInfoRecord.OrgnlOrdrID ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@VoucherJYDM", etyInfoRecord.BizTp ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ResultCode", etyInfoRecord.ResultCode ?? string.Empty);

                    // This is a plain INSERT, unlike UpdateVoucherDBFile's INSERT OR REPLACE, so
                    // an ID already in the table aborts the whole batch.
                    curSQLStr = "INSERT INTO " + _etyInfoName + "(ID, VoucherSQLS, OrgnlVoucherSQLS, GroupID, VoucherJYDM, State, ResultCode, Data, CheckField, AccountField, BYZD) VALUES(" + etyInfoRecord.ID + ",@VoucherSQLS,@OrgnlVoucherSQLS," +
                            etyInfoRecord.GroupID + ",@VoucherJYDM," + etyInfoRecord.State + ",@ResultCode" + ",@Data" + ",@CheckField" + ",@AccountField" + ",@BYZD" + ")";

                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();

                    curSQLStr = "INSERT INTO bk." + _etyInfoName + "(ID, VoucherSQLS, OrgnlVoucherSQLS, GroupID, VoucherJYDM, State, ResultCode, Data, CheckField, AccountField,BYZD) VALUES(" + etyInfoRecord.ID + ",@VoucherSQLS,@OrgnlVoucherSQLS," +
                            etyInfoRecord.GroupID + ",@VoucherJYDM," + etyInfoRecord.State + ",@ResultCode" + ",@Data" + ",@CheckField" + ",@AccountField" + ",@BYZD" + ")";
                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();

                    curSQLiteCommand.Parameters.Clear();
                }

                //提交事务
                curSQLiteTransaction.Commit();

                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().VoucherUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "AddInfoRec2VoucherDB失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// Deletes the row with the given ID from the main table and the bk copy in one
        /// transaction. An ID that isn't stored still counts as success, because a DELETE matching
        /// nothing doesn't throw. A null connection gives Invalid_Input and an exception gives
        /// DB_Error.
        /// </summary>
        private RSERV_ERR_TYPE DeleteVoucherInfoOfSQLiteDB(string _etyInfoName, int _id)
        {
            try
            {
                SQLiteConnection curConnection = null;

                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_etyInfoName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_etyInfoName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);

                if (curConnection == null)
                {
                    return RSERV_ERR_TYPE.Invalid_Input;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;

                curSQLStr = "delete from " + _etyInfoName + " where ID=" + _id;
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();
                curSQLStr = "delete from bk." + _etyInfoName + " where ID=" + _id;
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();

                //提交事务
                curSQLiteTransaction.Commit();

                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().VoucherUpdateTime = DateTime.Now;
                string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":删除了1条" + _etyInfoName + "业务记录(id:" + (_id).ToString() + ")");
                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "删除数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// 获取指定ID的资金交收记录
        /// </summary>
        /// <param name="_etyInfoName">数据表名称</param>
        /// <param name="_id">记录ID</param>
        /// <param name="_etyInfoRecord">获取到的记录</param>
        /// <returns></returns>
        private bool GetVoucherInfoOfSQLiteDB(string _etyInfoName, int _id, out EtyInfoRecord _etyInfoRecord)
        {
            // Reads the row with the given ID from today's voucher table. It returns true with a
            // null record both when the ID is missing and when the table isn't registered yet;
            // only an exception gives false. Callers such as Update and Check therefore test the
            // record for null rather than the return value.
            try
            {
                _etyInfoRecord = null;
                if (BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                {
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    // The connection comes from OpenSQLiteConnection and is closed through the
                    // command after reading. Reads query only the main table, not bk.
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);
                    curSQLStr = "SELECT * FROM " + _etyInfoName + " where ID=" + _id;
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    // ID is unique by index, so the loop body runs at most once; with no match the
                    // record stays null.
                    while (reader.Read())
                    {
                        _etyInfoRecord = GenerateEtyInfoRecord(ref reader);
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    _etyInfoRecord = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _etyInfoRecord = null;
                return false;
            }
        }

        /// <summary>
        /// Reads every row of a table. Gives true with an empty list for an empty table, true with
        /// a null list when the table isn't registered, and false with null after an exception.
        /// </summary>
        private static bool GetVoucherInfoListOfSQLiteDB(string _etyInfoName, out List<EtyInfoRecord> etyInfoRecordList)
        {
            try
            {
                etyInfoRecordList = new List<EtyInfoRecord>();
                if (BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                {
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);
                    curSQLStr = "SELECT * FROM " + _etyInfoName;
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        EtyInfoRecord nEtyInfoRecord = GenerateEtyInfoRecord(ref reader);
                        etyInfoRecordList.Add(nEtyInfoRecord);
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    etyInfoRecordList = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                etyInfoRecordList = null;
                return false;
            }
        }

        /// <summary>
        /// Fetches the rows of one group whose IDs are in the list. The list must hold 1 to 300
        /// IDs, otherwise the method logs and returns false. Rows of other groups and IDs that
        /// aren't stored are simply absent, so the result can be shorter than the request.
        /// </summary>
        private bool GetVoucherInfoListOfSQLiteDB(int groupID, string _etyInfoName, List<int> voucherIdList, out List<EtyInfoRecord> etyInfoRecordList)
        {
            try
            {
                etyInfoRecordList = new List<EtyInfoRecord>();
                if (voucherIdList.Count <= 0)
                {
                    logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,传入IDList错误！");
                    return false;
                }
                if (voucherIdList.Count > 300)
                {
                    logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,目前接口仅支持一次返回300条以内数据！");
                    return false;
                }
                if (BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                {
                    string idlist = null;
                    // Builds the IN list, with the closing parenthesis added after the last
                    // element. Example: IDs 3 and 7 give '3','7') and the query ends in ID in
                    // ('3','7').
                    for (int i = 0; i < voucherIdList.Count; i++)
                    {
                        if (i != voucherIdList.Count - 1)
                        {
                            idlist += "'" + voucherIdList[i] + "',";
                        }
                        else
                        {
                            idlist += "'" + voucherIdList[i] + "')";
                        }
                    }
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);
                    curSQLStr = "SELECT * FROM " + _etyInfoName + " where GroupID=" + groupID + " and ID in (" + idlist;
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        EtyInfoRecord nEtyInfoRecord = GenerateEtyInfoRecord(ref reader);
                        etyInfoRecordList.Add(nEtyInfoRecord);
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    etyInfoRecordList = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                etyInfoRecordList = null;
                return false;
            }
        }

        /// <summary>
        /// All rows of one group, with the same true and null conventions as the unfiltered reader.
        /// </summary>
        private bool GetVoucherInfoListOfSQLiteDB(string _etyInfoName, int groupId, out List<EtyInfoRecord> voucherList)
        {
            try
            {
                voucherList = new List<EtyInfoRecord>();
                if (BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                {
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);
                    curSQLStr = "SELECT * FROM " + _etyInfoName + " where GroupID=" + groupId;
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        EtyInfoRecord etyInfoRecord = GenerateEtyInfoRecord(ref reader);
                        voucherList.Add(etyInfoRecord);
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    voucherList = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                voucherList = null;
                return false;
            }
        }

        /// <summary>
        /// Rows of one group in one state. The enum is cast to short so that it compares with the
        /// State column as a number.
        /// </summary>
        private bool GetVoucherInfoListOfSQLiteDB(string _etyInfoName, int groupId, VoucherState vState, out List<EtyInfoRecord> voucherList)
        {
            try
            {
                voucherList = new List<EtyInfoRecord>();
                if (BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                {
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);
                    curSQLStr = "SELECT * FROM " + _etyInfoName + " where State=" + (short)vState + " and GroupID=" + groupId;
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        EtyInfoRecord etyInfoRecord = GenerateEtyInfoRecord(ref reader);
                        voucherList.Add(etyInfoRecord);
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    voucherList = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                voucherList = null;
                return false;
            }
        }

        /// <summary>
        /// Reads just the IDs of all stored rows. Unlike the other readers, an unregistered table
        /// yields an empty list rather than null, which the Save methods treat as nothing to
        /// delete.
        /// </summary>
        private static bool GetVoucherInfoIDListOfSQLiteDB(string _etyInfoName, out List<int> voucherList)
        {
            try
            {
                voucherList = new List<int>();
                if (BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                {
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);
                    curSQLStr = "SELECT ID FROM " + _etyInfoName;
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        int erId = Convert.ToInt32(reader["ID"]);
                        voucherList.Add(erId);
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    voucherList = new List<int>();
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                voucherList = null;
                return false;
            }
        }

        /// <summary>
        /// Rewrites every column except ID of the stored row with the matching ID, in both main and
        /// bk, in one transaction. An ID that matches no row changes nothing and still returns
        /// true. False means a null connection or an exception.
        /// </summary>
        private bool UpdateVoucherInfoOfSQLiteDB(string _etyInfoName, EtyInfoRecord _etyInfoRecord)
        {
            try
            {
                SQLiteConnection curConnection = null;

                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_etyInfoName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_etyInfoName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);

                if (curConnection == null)
                {
                    return false;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;

                SQLiteParameter param1 = new SQLiteParameter("@Data", DbType.String);
                param1.SourceColumn = "Data";
                param1.Value = _etyInfoRecord.Data;
                curSQLiteCommand.Parameters.Add(param1);
                SQLiteParameter param2 = new SQLiteParameter("@BYZD", DbType.String);
                param2.SourceColumn = "BYZD";
                param2.Value = _etyInfoRecord.BYZD;
                curSQLiteCommand.Parameters.Add(param2);
                SQLiteParameter param3 = new SQLiteParameter("@CheckField", DbType.String);
                param3.SourceColumn = "CheckField";
                param3.Value = _etyInfoRecord.CheckField;
                curSQLiteCommand.Parameters.Add(param3);
                SQLiteParameter param4 = new SQLiteParameter("@AccountField", DbType.String);
                param4.SourceColumn = "AccountField";
                param4.Value = _etyInfoRecord.InstrTp;
                curSQLiteCommand.Parameters.Add(param4);
                curSQLiteCommand.Parameters.AddWithValue("@VoucherSQLS", _etyInfoRecord.OrdrID ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@OrgnlVoucherSQLS", _etyInfoRecord.OrgnlOrdrID ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@VoucherJYDM", _etyInfoRecord.BizTp ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ResultCode", _etyInfoRecord.ResultCode ?? string.Empty);

                // ID, GroupID and State are placed in the SQL text as numbers, while the text
                // columns use parameters; the bk statement reuses the same parameter values.
                curSQLStr = "update " + _etyInfoName + " set VoucherSQLS=@VoucherSQLS,OrgnlVoucherSQLS=@OrgnlVoucherSQLS,GroupID=" + _etyInfoRecord.GroupID + ",VoucherJYDM=@VoucherJYDM,State=" + _etyInfoRecord.State + ",ResultCode=@ResultCode,Data=@Data, BYZD=@BYZD, CheckField=@CheckField, AccountField=@AccountField where ID=" + _etyInfoRecord.ID;//增加BYZD的更新值，带信号返回值
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();
                curSQLStr = "update bk." + _etyInfoName + " set VoucherSQLS=@VoucherSQLS,OrgnlVoucherSQLS=@OrgnlVoucherSQLS,GroupID=" + _etyInfoRecord.GroupID + ",VoucherJYDM=@VoucherJYDM,State=" + _etyInfoRecord.State + ",ResultCode=@ResultCode, Data=@Data, BYZD=@BYZD, CheckField=@CheckField, AccountField=@AccountField where ID=" + _etyInfoRecord.ID;//增加BYZD的更新值，带信号返回值
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();

                //提交事务
                curSQLiteTransaction.Commit();
                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().VoucherUpdateTime = DateTime.Now;
                string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":更新了1条" + _etyInfoName + "业务记录(id:" + (_etyInfoRecord.ID).ToString() + ",state:" + _etyInfoRecord.State + ")");
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "更新数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return false;
            }

        }

        /// <summary>
        /// Batch form: updates each record in both tables inside one transaction. An exception on
        /// any record leaves the whole batch uncommitted and returns DB_Error; a null connection
        /// returns Invalid_Input.
        /// </summary>
        private RSERV_ERR_TYPE UpdateVoucherInfoOfSQLiteDB(string _etyInfoName, List<EtyInfoRecord> _etyInfoRecordList)
        {
            try
            {
                SQLiteConnection curConnection = null;

                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_etyInfoName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_etyInfoName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_etyInfoName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_etyInfoName, VoucherInfoFilePath);

                if (curConnection == null)
                {
                    return RSERV_ERR_TYPE.Invalid_Input;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;

                SQLiteParameter param1 = new SQLiteParameter("@Data", DbType.String);
                param1.SourceColumn = "Data";
                SQLiteParameter param2 = new SQLiteParameter("@BYZD", DbType.String);
                param2.SourceColumn = "BYZD";
                SQLiteParameter param3 = new SQLiteParameter("@CheckField", DbType.String);
                param3.SourceColumn = "CheckField";
                SQLiteParameter param4 = new SQLiteParameter("@AccountField", DbType.String);
                param4.SourceColumn = "AccountField";

                foreach (EtyInfoRecord etyInfoRecord in _etyInfoRecordList)
                {
                    param1.Value = etyInfoRecord.Data;
                    curSQLiteCommand.Parameters.Add(param1);
                    param2.Value = etyInfoRecord.BYZD;
                    curSQLiteCommand.Parameters.Add(param2);
                    param3.Value = etyInfoRecord.CheckField;
                    curSQLiteCommand.Parameters.Add(param3);
                    param4.Value = etyInfoRecord.InstrTp;
                    curSQLiteCommand.Parameters.Add(param4);
                    curSQLiteCommand.Parameters.AddWithValue("@VoucherSQLS", etyInfoRecord.OrdrID ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@OrgnlVoucherSQLS", etyInfoRecord.OrgnlOrdrID ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@VoucherJYDM", etyInfoRecord.BizTp ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ResultCode", etyInfoRecord.ResultCode ?? string.Empty);

                    curSQLStr = "update " + _etyInfoName + " set VoucherSQLS=@VoucherSQLS,OrgnlVoucherSQLS=@OrgnlVoucherSQLS,GroupID=" + etyInfoRecord.GroupID + ",VoucherJYDM=@VoucherJYDM,State=" + etyInfoRecord.State + ",ResultCode=@ResultCode,Data=@Data, BYZD=@BYZD, CheckField=@CheckField, AccountField=@AccountField where ID=" + etyInfoRecord.ID;//增加BYZD的更新值，带信号返回值
                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();
                    curSQLStr = "update bk." + _etyInfoName + " set VoucherSQLS=@VoucherSQLS,OrgnlVoucherSQLS=@OrgnlVoucherSQLS,GroupID=" + etyInfoRecord.GroupID + ",VoucherJYDM=@VoucherJYDM,State=" + etyInfoRecord.State + ",ResultCode=@ResultCode,Data=@Data, BYZD=@BYZD, CheckField=@CheckField, AccountField=@AccountField where ID=" + etyInfoRecord.ID;//增加BYZD的更新值，带信号返回值
                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();

                    curSQLiteCommand.Parameters.Clear();
                }

                //提交事务
                curSQLiteTransaction.Commit();

                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().VoucherUpdateTime = DateTime.Now;
                string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":更新了" + _etyInfoRecordList.Count.ToString() + "条" + _etyInfoName + "业务记录");
                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "更新数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }

        }


        /// <summary>
        /// Inserts one RTGS check record into the main table and the bk copy in one transaction,
        /// then logs the caller and stamps RtgsProcUpdateTime. Because this is a plain INSERT, a
        /// second record for the same ID throws and returns DB_Error. The string ID is converted
        /// with Convert.ToInt64, so a non-numeric ID also ends in DB_Error.
        /// </summary>
        private RSERV_ERR_TYPE AddRTGSProcInfo2SQLiteDB(string _rtgsPIName, EtyRTGSProcInfoItem _rtgsPI)
        {
            try
            {
                SQLiteConnection curConnection = null;

                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_rtgsPIName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_rtgsPIName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_rtgsPIName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_rtgsPIName, RTGSProcInfoFilePath);

                if (curConnection == null)
                {
                    return RSERV_ERR_TYPE.DB_Error;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;

                // busy_timeout makes SQLite wait up to 5000 ms for another connection's lock to
                // clear, instead of failing at once with a busy error; it applies to this
                // connection only.
                curSQLiteCommand.CommandText = "PRAGMA busy_timeout = 5000;";
                curSQLiteCommand.ExecuteNonQuery();  

                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;

                curSQLiteCommand.Parameters.AddWithValue("@InstType", _rtgsPI.InstType ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcType", _rtgsPI.ProcType ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcAct", _rtgsPI.ProcAct ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcCash", _rtgsPI.ProcCash ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcUser", _rtgsPI.ProcUser ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcAdd", _rtgsPI.ProcAdd ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcTime", _rtgsPI.ProcTime ?? string.Empty);

                curSQLStr = "INSERT INTO " + _rtgsPIName + "(ID, InstType, ProcType, ProcAct, ProcCash, ProcUser, ProcAdd, ProcTime) VALUES(" + Convert.ToInt64(_rtgsPI.ID) +
                            ",@InstType,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();

                curSQLStr = "INSERT INTO bk." + _rtgsPIName + "(ID, InstType, ProcType, ProcAct, ProcCash, ProcUser, ProcAdd, ProcTime) VALUES(" + Convert.ToInt64(_rtgsPI.ID) +
                            ",@InstType,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();

                //提交事务
                curSQLiteTransaction.Commit();

                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
                // ProcType "1" selects the manual-check wording in the log; any other value gets
                // the automatic-check wording.
                if ("1" == _rtgsPI.ProcType)
                {
                    logger.PublishMsg(LogLevel.info, true, "终端用户" + curRemotingServiceUserLoginName + ":添加了ID(清算业务流水号)为" + _rtgsPI.ID + "的RTGS勾单信息,勾单类型为RTGS手动勾单");
                }
                else
                {
                    logger.PublishMsg(LogLevel.info, true, "终端用户" + curRemotingServiceUserLoginName + ":添加了ID(清算业务流水号)为" + _rtgsPI.ID + "的RTGS勾单信息,勾单类型为RTGS自动勾单");
                }
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().RtgsProcUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "AddRTGSProcInfo2SQLiteDB失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// Batch insert for RTGS check records, used for migrated and saved lists. INSERT OR
        /// REPLACE overwrites an existing ID instead of failing, and the whole list commits in one
        /// transaction. A null connection or an exception gives the caller no result; exceptions
        /// are logged.
        /// </summary>
        public static void AddRTGSProcInfo2SQLiteDB(string _rtgsPIName, List<EtyRTGSProcInfoItem> _rtgsPIList)
        {
            try
            {
                SQLiteConnection curConnection = null;

                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_rtgsPIName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_rtgsPIName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_rtgsPIName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_rtgsPIName, RTGSProcInfoFilePath);

                if (curConnection == null)
                {
                    return;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;

                foreach (EtyRTGSProcInfoItem _rtgsPI in _rtgsPIList)
                {
                    curSQLiteCommand.Parameters.AddWithValue("@InstType", _rtgsPI.InstType ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ProcType", _rtgsPI.ProcType ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ProcAct", _rtgsPI.ProcAct ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ProcCash", _rtgsPI.ProcCash ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ProcUser", _rtgsPI.ProcUser ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ProcAdd", _rtgsPI.ProcAdd ?? string.Empty);
                    curSQLiteCommand.Parameters.AddWithValue("@ProcTime", _rtgsPI.ProcTime ?? string.Empty);

                    curSQLStr = "INSERT OR REPLACE INTO " + _rtgsPIName + "(ID, InstType, ProcType, ProcAct, ProcCash, ProcUser, ProcAdd, ProcTime) VALUES(" + Convert.ToInt64(_rtgsPI.ID) +
                                ",@InstType,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();

                    curSQLStr = "INSERT OR REPLACE INTO bk." + _rtgsPIName + "(ID, InstType, ProcType, ProcAct, ProcCash, ProcUser, ProcAdd, ProcTime) VALUES(" + Convert.ToInt64(_rtgsPI.ID) +
                                ",@InstType,@ProcType,@ProcAct,@ProcCash,@ProcUser,@ProcAdd,@ProcTime)";
                    curSQLiteCommand.CommandText = curSQLStr;
                    curSQLiteCommand.ExecuteNonQuery();

                    curSQLiteCommand.Parameters.Clear();
                }

                //提交事务
                curSQLiteTransaction.Commit();

                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().RtgsProcUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "AddRTGSProcInfo2SQLiteDB失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return;
            }
        }

        /// <summary>
        /// Looks up an RTGS check record by its ID string, which is bound as a parameter. The
        /// returned item's ID is the argument string as given, not the stored value. Returns true
        /// with null when nothing matches or the table isn't registered, and false only after an
        /// exception.
        /// </summary>
        private bool GetRTGSProcInfoOfSQLiteDB(string _rtgsPIName, string _id, out EtyRTGSProcInfoItem _rtgsPI)
        {
            try
            {
                _rtgsPI = null;
                if (BizInfo2SQLiteConnection.ContainsKey(_rtgsPIName))
                {
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_rtgsPIName, RTGSProcInfoFilePath);
                    curSQLStr = "SELECT * FROM " + _rtgsPIName + " where ID=@ID";
                    curSQLiteCommand.Parameters.AddWithValue("@ID", _id ?? string.Empty);
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        _rtgsPI = new EtyRTGSProcInfoItem()
                        {
                            ID = Convert.ToString(_id),
                            InstType = Convert.ToString(reader["InstType"]),
                            ProcType = Convert.ToString(reader["ProcType"]),
                            ProcAct = Convert.ToString(reader["ProcAct"]),
                            ProcCash = Convert.ToString(reader["ProcCash"]),
                            ProcUser = Convert.ToString(reader["ProcUser"]),
                            ProcAdd = Convert.ToString(reader["ProcAdd"]),
                            ProcTime = Convert.ToString(reader["ProcTime"])
                        };

                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    _rtgsPI = null;
                }
                return true;
            }
            catch (Exception ex)
            {

                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _rtgsPI = null;
                return false;
            }
        }

        /// <summary>
        /// Reads all RTGS check records, with the same true and null conventions as the voucher
        /// list reader.
        /// </summary>
        public static bool GetRTGSProcInfoListOfSQLiteDB(string _rtgsPIName, out List<EtyRTGSProcInfoItem> _rtgsPIList)
        {
            try
            {
                _rtgsPIList = new List<EtyRTGSProcInfoItem>();
                if (BizInfo2SQLiteConnection.ContainsKey(_rtgsPIName))
                {
                    string curSQLStr = "";
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(_rtgsPIName, RTGSProcInfoFilePath);
                    curSQLStr = "SELECT * FROM " + _rtgsPIName;
                    curSQLiteCommand.CommandText = curSQLStr;
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        EtyRTGSProcInfoItem nEtyRTGSProcInfoItem = new EtyRTGSProcInfoItem()
                        {
                            ID = Convert.ToString(reader["ID"]),
                            InstType = Convert.ToString(reader["InstType"]),
                            ProcType = Convert.ToString(reader["ProcType"]),
                            ProcAct = Convert.ToString(reader["ProcAct"]),
                            ProcCash = Convert.ToString(reader["ProcCash"]),
                            ProcUser = Convert.ToString(reader["ProcUser"]),
                            ProcAdd = Convert.ToString(reader["ProcAdd"]),
                            ProcTime = Convert.ToString(reader["ProcTime"])
                        };
                        _rtgsPIList.Add(nEtyRTGSProcInfoItem);
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }
                else
                {
                    _rtgsPIList = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _rtgsPIList = null;
                return false;
            }
        }

        /// <summary>
        /// Overwrites all fields of the check record whose ID equals _newRtgsPI.ID, in both tables
        /// and in one transaction. A missing ID updates nothing and still returns true.
        /// </summary>
        private bool UpdateRTGSProcInfoOfSQLiteDB(string _rtgsPIName, EtyRTGSProcInfoItem _newRtgsPI)
        {
            try
            {
                SQLiteConnection curConnection = null;

                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(_rtgsPIName))
                    {
                        string tmpConnStr = InitSQLiteDBFile(_rtgsPIName, ConfigInfoXML.GetInstance().VoucherFileDir);
                        if (tmpConnStr != null)
                        {
                            BizInfo2SQLiteConnection[_rtgsPIName] = tmpConnStr;
                        }
                    }
                }
                curConnection = OpenSQLiteConnection(_rtgsPIName, RTGSProcInfoFilePath);

                if (curConnection == null)
                {
                    return false;
                }

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                //创建事务
                SQLiteTransaction curSQLiteTransaction = curConnection.BeginTransaction();
                curSQLiteCommand.Transaction = curSQLiteTransaction;

                curSQLiteCommand.Parameters.AddWithValue("@InstType", _newRtgsPI.InstType ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcType", _newRtgsPI.ProcType ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcAct", _newRtgsPI.ProcAct ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcCash", _newRtgsPI.ProcCash ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcUser", _newRtgsPI.ProcUser ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcAdd", _newRtgsPI.ProcAdd ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ProcTime", _newRtgsPI.ProcTime ?? string.Empty);
                curSQLiteCommand.Parameters.AddWithValue("@ID", _newRtgsPI.ID);

                curSQLStr = "update " + _rtgsPIName + " set InstType=@InstType,ProcType=@ProcType,ProcAct=@ProcAct,ProcCash=@ProcCash,ProcUser=@ProcUser,ProcAdd=@ProcAdd,ProcTime=@ProcTime where ID=@ID";
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();
                curSQLStr = "update bk." + _rtgsPIName + " set InstType=@InstType,ProcType=@ProcType,ProcAct=@ProcAct,ProcCash=@ProcCash,ProcUser=@ProcUser,ProcAdd=@ProcAdd,ProcTime=@ProcTime where ID=@ID";
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();

                //提交事务
                curSQLiteTransaction.Commit();
                curSQLiteCommand.Connection.Close();
                curSQLiteTransaction.Dispose();
                curConnection.Dispose();
                curSQLiteCommand.Dispose();
                string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
                logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":修改了ID(清算业务流水号)为" + _newRtgsPI.ID + "的RTGS勾单信息(勾单类型为" + _newRtgsPI.ProcType + ")");
                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().RtgsProcUpdateTime = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "更新数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return false;
            }
        }
        #endregion

        #region 文件加载和保存,添加和移除记录
        /// <summary>
        /// 保存RTGS动态勾单信息
        /// </summary>
        /// <param name="etyRTGSProcInfoItems">记录实时交收单ID和类型的链表</param>
        public static void SaveRTGSProcInfoFile(List<EtyRTGSProcInfoItem> etyRTGSProcInfoItems)
        {
            // Stores the given RTGS check records in today's RTGSProcInfo database pair,
            // overwriting existing IDs; an empty list writes nothing.
            try
            {
                string dir = ConfigInfoXML.GetInstance().VoucherFileDir;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                if (etyRTGSProcInfoItems.Count > 0)
                {
                    AddRTGSProcInfo2SQLiteDB(RTGSPrc_InfoName, etyRTGSProcInfoItems);
                }

            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "写入RTGS动态勾单数据文件失败,原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 跨天处理
        /// </summary>
        public static void ResetRTGSCfgFile()
        {
            // Starts a new quota day for every account: Remain goes back to Total, End is cleared
            // and TimeStamp is set to now. Only the in-memory table changes; callers save it with
            // SaveRTGSCfgFile. Example: Total "5000" with Remain "1200" becomes Remain "5000".
            logger.PublishMsg(LogLevel.info, "加载位于DCOM上的RTGS自动购单配置文件时,由于是当天第一次加载该文件,所以对该配置文件进行跨天初始化!");
            lock (RtgsCfgDS)
            {
                foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                {
                    rtgsConfigRow.Remain = rtgsConfigRow.Total;
                    rtgsConfigRow.End = false;
                    rtgsConfigRow.TimeStamp = System.DateTime.Now.ToString();
                    logger.PublishMsg(LogLevel.info, "Account:" + rtgsConfigRow.Account + ",Total:" + rtgsConfigRow.Total + ",Remain:" + rtgsConfigRow.Remain + ",End:" + rtgsConfigRow.End + ",TimeStamp:" + rtgsConfigRow.TimeStamp);
                }
                // AcceptChanges marks the rows as unchanged, so the reset values become their
                // original values.
                RtgsCfgDS.RTGSConfig.AcceptChanges();
            }
        }

        /// <summary>
        /// 保存RTGS自动勾单资金额度配置文件
        /// </summary>
        /// <param name="_rtgsData">数据集类型(其中的数据)</param>
        public static void SaveRTGSCfgFile(RTGSConfigDS _rtgsData)
        {
            // Writes the given table, encrypted with GlobalCrypt's encryptor, over the main quota
            // file and then over .bak. FileMode.Create truncates each file first. Each write is
            // attempted on its own, so a failure on the main file doesn't stop the backup write.
            // Unlike the parameterless overload, it takes no lock and doesn't stamp
            // RtgsCfgUpdateTime.
            FileStream file = File.Open(RTGSConfigPath, FileMode.Create, FileAccess.Write);
            CryptoStream cs = new CryptoStream(file, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter writer = new XmlTextWriter(cs, System.Text.Encoding.UTF8);
                _rtgsData.WriteXml(writer);
                cs.Flush();
                file.Flush();
                // Closing the CryptoStream writes its final padded block before the underlying
                // file is closed; the file has to be closed after it, not before.
                cs.Close();
                file.Close();
            }
            catch (Exception ex)
            {
                file.Close();
                logger.PublishMsg(LogLevel.error, true, "写入RTGS配置数据文件失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + "，类型:" + ex.GetType().ToString());
            }

            FileStream file_bak = File.Open(RTGSConfigPath + ".bak", FileMode.Create, FileAccess.Write);
            CryptoStream cs_bak = new CryptoStream(file_bak, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter writer_bak = new XmlTextWriter(cs_bak, System.Text.Encoding.UTF8);
                _rtgsData.WriteXml(writer_bak);
                cs_bak.Flush();
                file_bak.Flush();
                cs_bak.Close();
                file_bak.Close();
            }
            catch (Exception ex)
            {
                file_bak.Close();
                logger.PublishMsg(LogLevel.error, true, "写入RTGS配置数据备份文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }
        /// <summary>
        /// 保存RTGS自动勾单资金额度配置文件
        /// </summary>
        public static void SaveRTGSCfgFile()
        {
            // Saves the shared RtgsCfgDS to the main file and .bak under its lock, then stamps
            // RtgsCfgUpdateTime. Callers that already hold the lock, such as
            // SetTotalAcctOfRTGSConfig, re-enter it on the same thread, which Monitor allows.
            lock (RtgsCfgDS)
            {
                FileStream file = File.Open(RTGSConfigPath, FileMode.Create, FileAccess.Write);
                CryptoStream cs = new CryptoStream(file, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                try
                {
                    XmlTextWriter writer = new XmlTextWriter(cs, System.Text.Encoding.UTF8);
                    RtgsCfgDS.WriteXml(writer);
                    cs.Flush();
                    file.Flush();
                    cs.Close();
                    file.Close();
                }
                catch (Exception ex)
                {
                    file.Close();
                    logger.PublishMsg(LogLevel.error, true, "写入RTGS配置数据文件失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + "，类型:" + ex.GetType().ToString());
                }

                FileStream file_bak = File.Open(RTGSConfigPath + ".bak", FileMode.Create, FileAccess.Write);
                CryptoStream cs_bak = new CryptoStream(file_bak, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                try
                {
                    XmlTextWriter writer_bak = new XmlTextWriter(cs_bak, System.Text.Encoding.UTF8);
                    RtgsCfgDS.WriteXml(writer_bak);
                    cs_bak.Flush();
                    file_bak.Flush();
                    cs_bak.Close();
                    file_bak.Close();
                }
                catch (Exception ex)
                {
                    file_bak.Close();
                    logger.PublishMsg(LogLevel.error, true, "写入RTGS配置数据备份文件失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                }

                MISAREN.DCOM.Common.GlobalBuffer.GetInstance().RtgsCfgUpdateTime = DateTime.Now;

            }
        }

        #endregion

        #region 数据处理

        /// <summary>
        /// Hands out the current MaxVoucherID and then advances it, for the voucher table only (the
        /// name is compared case-insensitively); any other name gets 0. Example: after
        /// ResetMaxVoucherID sets it to 42, calls return 42, 43 and 44. An ID is used up even if
        /// the insert that follows fails.
        /// </summary>
        private static int GetNewId(string _voucherName)
        {
            if (string.Compare(_voucherName, Voucher_InfoName, true) == 0)
            {
                return MaxVoucherID++;
            }
            return 0;
        }

        /// <summary>
        /// 重置清算交收单记录主键集合（该主键集合用于保证资金交收单记录的唯一性）
        /// </summary>
        private static void ResetMaxVoucherID()
        {
            // Seeds MaxVoucherID with one past the largest stored voucher ID: max(id) 41 gives 42.
            // An empty table (max returns NULL, read as DBNull) or an unregistered table gives 1.
            // A failure is only logged and leaves whatever value had been reached.
            try
            {
                MaxVoucherID = 0;
                if (BizInfo2SQLiteConnection.ContainsKey(Voucher_InfoName))
                {
                    SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                    curSQLiteCommand.Connection = OpenSQLiteConnection(Voucher_InfoName, VoucherInfoFilePath);
                    curSQLiteCommand.CommandText = "SELECT max(id) as maxval from VoucherInfo";
                    curSQLiteCommand.ExecuteNonQuery();
                    SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        // max() over zero rows still returns one row holding NULL, so this branch
                        // is the empty-table case.
                        if (typeof(DBNull) == reader["maxval"].GetType())
                        {
                            if (MaxVoucherID < 0)
                            {
                                MaxVoucherID = 0;
                            }
                        }
                        else
                        {
                            int maxVal = Convert.ToInt32(reader["maxval"]);
                            if (maxVal > MaxVoucherID)
                            {
                                MaxVoucherID = maxVal;
                            }
                        }
                    }
                    else if (MaxVoucherID < 0)
                    {
                        MaxVoucherID = 0;
                    }

                    reader.Close();
                    curSQLiteCommand.Connection.Close();
                    reader.Dispose();
                    curSQLiteCommand.Connection.Dispose();
                    curSQLiteCommand.Dispose();
                }

                // The +1 means the next GetNewId call returns a value above every stored ID.
                MaxVoucherID = MaxVoucherID + 1;
                logger.PublishMsg(LogLevel.info, "MaxVoucherID:" + MaxVoucherID);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "重置Voucher最大ID失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
            }
        }

        #endregion

        #region 分类格式转换
        /// <summary>
        /// Copies the VoucherInfo fields into the given row, casting the state enum to int. The row
        /// is changed in place and also returned.
        /// </summary>
        private static VoucherDataSet.VoucherRow VoucherInfo2VoucherRow(VoucherDataSet.VoucherRow voucherRow, VoucherInfo voucherInfo)
        {
            //数据库使用的字段
            voucherRow.voucherId = voucherInfo.voucherId;
            voucherRow.hkje = voucherInfo.hkje;
            voucherRow.zy = voucherInfo.zy;
            voucherRow.bz = voucherInfo.bz;
            voucherRow.hydh = voucherInfo.HYDH;
            voucherRow.tradeDate = voucherInfo.TradeDate;
            voucherRow.state = (int)voucherInfo.state;
            //经办人名称
            voucherRow.filler = voucherInfo.filler;
            voucherRow.fillerName = voucherInfo.fillerName;
            voucherRow.fillTime = voucherInfo.fillTime;//填入日期
            //录入复核经办人
            voucherRow.checker = voucherInfo.checker;
            voucherRow.checkerName = voucherInfo.checkerName;
            voucherRow.checkTime = voucherInfo.checkTime;
            //录入授权经办
            voucherRow.auther = voucherInfo.auther;
            voucherRow.autherName = voucherInfo.autherName;
            voucherRow.authTime = voucherInfo.authTime;
            //发送
            voucherRow.sender = voucherInfo.sender;
            voucherRow.senderName = voucherInfo.senderName;
            voucherRow.sendTime = voucherInfo.sendTime;
            //凭证所属账户（数据库中使用）
            voucherRow.accountId = voucherInfo.accountId;
            //对手相关
            voucherRow.jsxw = voucherInfo.jsxw;

            voucherRow.jszh = voucherInfo.jszh;
            voucherRow.jszhmc = voucherInfo.jszhmc;

            voucherRow.accountZhlx = voucherInfo.accountZhlx;
            //对应账户id（数据库中使用）
            voucherRow.bankACId = voucherInfo.bankACId;

            voucherRow.yhkhmc = voucherInfo.yhkhmc;
            voucherRow.skyhmc = voucherInfo.skyhmc;
            voucherRow.skyhzh = voucherInfo.skyhzh;
            voucherRow.skyhhh = voucherInfo.skyhhh;
            voucherRow.bankZhlx = voucherInfo.bankZhlx;
            //（入账回应包）柜员代号；
            voucherRow.type = voucherInfo.type;

            voucherRow.groupId = voucherInfo.GroupID;

            voucherRow.my = voucherInfo.MY;

            voucherRow.lsNo = voucherInfo.LSNum;

            voucherRow.errMsg = voucherInfo.ErrorMsg;

            voucherRow.generateDate = voucherInfo.GenerateDate;

            voucherRow.pzhm = voucherInfo.PZHM;

            voucherRow.ywlb = voucherInfo.ywlb;

            voucherRow.byzd1 = voucherInfo.byzd1;

            voucherRow.byzd2 = voucherInfo.byzd2;

            return voucherRow;
        }

        /// <summary>
        /// Fills the given VoucherRow from a stored record by decoding the record's JSON Data into
        /// VoucherInfo and copying it across. Columns outside the JSON, such as CheckField and
        /// BYZD, are not used.
        /// </summary>
        public static VoucherDataSet.VoucherRow VoucherRow2EtyInfoRecord(VoucherDataSet.VoucherRow voucherRow, EtyInfoRecord etyInfoRecord)
        {
            return VoucherInfo2VoucherRow(voucherRow, EtyInfoRecord2VoucherInfo(etyInfoRecord));
        }

        /// <summary>
        /// VoucherDataSet文件存储记录值转成实时资金交收单
        /// </summary>
        /// <param name="voucherRow"></param>
        /// <returns></returns>
        private static VoucherInfo VoucherRow2VoucherInfo(VoucherDataSet.VoucherRow voucherRow)
        {
            // Builds a VoucherInfo from a dataset row, casting the int state back to VoucherState.
            // Fields the row doesn't carry, such as ProcID, keep their defaults.
            return new MISAREN.DCOM.Entity.VoucherInfo()
            {
                //数据库使用的字段
                voucherId = voucherRow.voucherId,
                hkje = voucherRow.hkje,
                zy = voucherRow.zy,
                bz = voucherRow.bz,
                HYDH = voucherRow.hydh,
                TradeDate = voucherRow.tradeDate,
                state = (MISAREN.DCOM.Entity.VoucherState)voucherRow.state,
                //经办人名称
                filler = voucherRow.filler,
                fillerName = voucherRow.fillerName,
                fillTime = voucherRow.fillTime,//填入日期
                //录入复核经办人
                checker = voucherRow.checker,
                checkerName = voucherRow.checkerName,
                checkTime = voucherRow.checkTime,
                //录入授权经办
                auther = voucherRow.auther,
                autherName = voucherRow.autherName,
                authTime = voucherRow.authTime,
                //发送
                sender = voucherRow.sender,
                senderName = voucherRow.senderName,
                //发送时间
                sendTime = voucherRow.sendTime,
                //凭证所属账户（数据库中使用）
                accountId = voucherRow.accountId,
                //对手相关
                jsxw = voucherRow.jsxw,

                jszh = voucherRow.jszh,
                jszhmc = voucherRow.jszhmc,

                accountZhlx = voucherRow.accountZhlx,
                //对应账户id（数据库中使用）
                bankACId = voucherRow.bankACId,

                yhkhmc = voucherRow.yhkhmc,
                skyhmc = voucherRow.skyhmc,
                skyhzh = voucherRow.skyhzh,
                skyhhh = voucherRow.skyhhh,
                bankZhlx = voucherRow.bankZhlx,
                //（入账回应包）柜员代号；
                type = voucherRow.type,

                GroupID = voucherRow.groupId,

                MY = voucherRow.my,

                LSNum = voucherRow.lsNo,

                ErrorMsg = voucherRow.errMsg,

                GenerateDate = voucherRow.generateDate,

                PZHM = voucherRow.pzhm,

                ywlb = voucherRow.ywlb,

                byzd1 = voucherRow.byzd1,

                byzd2 = voucherRow.byzd2
            };

        }
        /// <summary>
        /// Builds a new stored record from a VoucherInfo: ID is voucherId, Data its JSON, OrdrID
        /// the LSNum, and GroupID and State are cast to short. BizTp is the type as text,
        /// ResultCode the ErrorMsg, and InstrTp is jszh and skyhzh joined by "*" ("A1" and "B2"
        /// give "A1*B2"). OrgnlOrdrID, BYZD and CheckField start empty. Returns null after logging
        /// a failure.
        /// </summary>
        private static EtyInfoRecord VoucherInfo2EtyInfoRecord(VoucherInfo voucherInfo)
        {
            try
            {
                // VoucherInfo2JSON rewrites the voucherInfo's empty dates in place, so the
                // caller's object changes as a side effect of this conversion.
                return new EtyInfoRecord()
                {
                    //数据库使用的字段
                    ProcID = voucherInfo.ProcID,
                    ID = voucherInfo.voucherId,
                    Data = VoucherInfo2JSON(voucherInfo),
                    OrdrID = voucherInfo.LSNum,
                    OrgnlOrdrID = string.Empty,
                    GroupID = (short)voucherInfo.GroupID,
                    BizTp = voucherInfo.type.ToString(),
                    State = (short)voucherInfo.state,
                    ResultCode = voucherInfo.ErrorMsg,
                    BYZD = string.Empty,
                    CheckField = string.Empty,
                    InstrTp = voucherInfo.jszh + "*" + voucherInfo.skyhzh
                };
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "将VoucherInfo转换为EtyInfoRecord失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Decodes a record's JSON Data into VoucherInfo and turns SqlDateTime.MinValue dates back
        /// into DateTime.MinValue, undoing VoucherInfo2JSON. It never returns null: empty or
        /// unreadable Data, or any exception, gives a blank VoucherInfo. Only Data is read, so the
        /// record's columns, such as State and GroupID, have no effect on the result.
        /// </summary>
        private static VoucherInfo EtyInfoRecord2VoucherInfo(EtyInfoRecord etyInfoRecord)
        {
            try
            {
                VoucherInfo voucherInfo = HelpTool.JSONStringtoObject<VoucherInfo>(etyInfoRecord.Data);
                if (voucherInfo == null)
                {
                    return new VoucherInfo();
                }
                voucherInfo.fillTime = (voucherInfo.fillTime == (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue ? DateTime.MinValue : voucherInfo.fillTime);
                voucherInfo.checkTime = (voucherInfo.checkTime == (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue ? DateTime.MinValue : voucherInfo.checkTime);
                voucherInfo.authTime = (voucherInfo.authTime == (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue ? DateTime.MinValue : voucherInfo.authTime);
                voucherInfo.sendTime = (voucherInfo.sendTime == (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue ? DateTime.MinValue : voucherInfo.sendTime);
                voucherInfo.TradeDate = (voucherInfo.TradeDate == (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue ? DateTime.MinValue : voucherInfo.TradeDate);
                voucherInfo.GenerateDate = (voucherInfo.GenerateDate == (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue ? DateTime.MinValue : voucherInfo.GenerateDate);
                return voucherInfo;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "将EtyInfoRecord转换为VoucherInfo失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return new VoucherInfo();
            }
        }
        /// <summary>
        /// 资金交收单记录中（数据库表形式）单条数据的携带信息更新
        /// </summary>
        /// <param name="voucherInfo">资金交收单（对象形式）</param>
        /// <param name="etyInfoRecord">资金交收单记录中（数据库表形式）单条数据记录</param>
        /// <returns></returns>
        private EtyInfoRecord VoucherInfoUupdateEtyInfoRecord(VoucherInfo voucherInfo, EtyInfoRecord etyInfoRecord)
        {
            // Refreshes an existing record in place from a VoucherInfo. ID, Data, OrdrID, GroupID,
            // BizTp, State and ResultCode are recomputed the same way VoucherInfo2EtyInfoRecord
            // does, while OrgnlOrdrID, BYZD, CheckField and InstrTp keep their stored values. If
            // either argument is null, the record comes back unchanged.
            if (etyInfoRecord != null && voucherInfo != null)
            {
                etyInfoRecord.ProcID = voucherInfo.ProcID;
                etyInfoRecord.ID = voucherInfo.voucherId;
                etyInfoRecord.Data = VoucherInfo2JSON(voucherInfo);
                etyInfoRecord.OrdrID = voucherInfo.LSNum;
                etyInfoRecord.GroupID = (short)voucherInfo.GroupID;
                etyInfoRecord.BizTp = voucherInfo.type.ToString();
                etyInfoRecord.State = (short)voucherInfo.state;
                etyInfoRecord.ResultCode = voucherInfo.ErrorMsg;
            }


            return etyInfoRecord;
        }

        /// <summary>
        /// 实时资金交收单转成JSON字符串
        /// </summary>
        /// <param name="voucherInfo"></param>
        /// <returns></returns>
        private static string VoucherInfo2JSON(VoucherInfo voucherInfo)
        {
            // Swaps DateTime.MinValue for SqlDateTime.MinValue on the six date fields before
            // serializing, changing the passed object itself; EtyInfoRecord2VoucherInfo reverses
            // the swap on read. Example: UnCheck sets checkTime to new DateTime(), which equals
            // DateTime.MinValue, so it is stored as SqlDateTime.MinValue and read back as
            // DateTime.MinValue.
            voucherInfo.fillTime = (voucherInfo.fillTime == DateTime.MinValue ? (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue : voucherInfo.fillTime);
            voucherInfo.checkTime = (voucherInfo.checkTime == DateTime.MinValue ? (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue : voucherInfo.checkTime);
            voucherInfo.authTime = (voucherInfo.authTime == DateTime.MinValue ? (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue : voucherInfo.authTime);
            voucherInfo.sendTime = (voucherInfo.sendTime == DateTime.MinValue ? (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue : voucherInfo.sendTime);
            voucherInfo.TradeDate = (voucherInfo.TradeDate == DateTime.MinValue ? (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue : voucherInfo.TradeDate);
            voucherInfo.GenerateDate = (voucherInfo.GenerateDate == DateTime.MinValue ? (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue : voucherInfo.GenerateDate);
            return HelpTool.ObjectToJSONString<VoucherInfo>(voucherInfo);
        }
        #endregion

        #region 获取资金交收单记录
        /// <summary>
        /// 获得指定资金交收单文件中的指定群组的所有资金交收单
        /// 
        /// </summary>
        /// <param name="groupId">群组序号</param>
        /// <param name="_fileName">资金交收单文件的名称（包含路径）</param>
        /// <returns></returns>
        private List<VoucherInfo> getVouchersFromFile(int groupId, string _fileName)
        {
            // Loads a legacy .dat file and keeps the rows of one group that aren't flagged
            // deleted. Load also refreshes the step flags, and throws if the file is missing;
            // GetVoucherList's handler turns that into DB_Error.
            List<VoucherInfo> voucherList = new List<VoucherInfo>();

            foreach (VoucherDataSet.VoucherRow vRow in Load(_fileName).Voucher.Rows)
            {
                if (vRow.groupId == groupId && (!vRow.deleted))
                {
                    voucherList.Add(VoucherRow2VoucherInfo(vRow));
                }
            }

            return voucherList;
        }

        /// <summary>
        /// 获得指定资金交收单文件中的指定群组的所有资金交收记录
        /// 
        /// </summary>
        /// <param name="groupId">群组序号</param>
        /// <param name="_fileName">资金交收单文件的名称（包含路径）</param>
        /// <returns></returns>
        private List<EtyInfoRecord> getEtyInfoRecordsFromFile(int groupId, string _fileName)
        {
            // Reads one group's records from a given .db3 file without going through the map.
            List<EtyInfoRecord> voucherList = new List<EtyInfoRecord>();
            try
            {
                // Opens the file directly, without the bk attach, because only today's files are
                // registered in the map.
                SQLiteConnection curConnection = new SQLiteConnection("Data Source=" + _fileName);
                curConnection.Open();

                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                curSQLiteCommand.CommandText = "SELECT * FROM VoucherInfo where GroupID=" + groupId;
                curSQLiteCommand.ExecuteNonQuery();
                SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                while (reader.Read())
                {
                    EtyInfoRecord nEtyInfoRecord = GenerateEtyInfoRecord(ref reader);
                    voucherList.Add(nEtyInfoRecord);
                }

                reader.Close();
                curSQLiteCommand.Connection.Close();
                reader.Dispose();
                curSQLiteCommand.Connection.Dispose();
                curSQLiteCommand.Dispose();
                return voucherList;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "从文件中读取资金交收单数据失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // On failure it returns the rows read so far, which may be none; the error shows
                // only in the log.
                return voucherList;
            }
        }

        /// <summary>
        /// 获得指定时间范围内的资金交收单的详细信息
        /// 
        /// </summary>
        /// <param name="groupId">群组序号</param>
        /// <param name="_begin">指定时间范围的起始日期(MISARENConfig.xml文件中配置的版本)</param>
        /// <param name="_end">指定时间范围的截止日期(MISARENConfig.xml文件中配置的版本)</param>
        /// <param name="_historicVouchers">取回的所有的历史资金交收单的详细信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetVoucherList(int groupId, DateTime _begin, DateTime _end, out List<VoucherInfo> _historicVouchers)
        {
            // Collects one group's vouchers from each day's file, starting at _begin, for the
            // number of days HelpTool.GetDaysBetweenBeginAndEnd reports. A day with a legacy .dat
            // file is read from that file; otherwise its .db3 is read if present; a day with
            // neither adds nothing. Today's file is read from disk like any other day's.
            try
            {
                _historicVouchers = new List<VoucherInfo>();
                string _fileName = "";

                int days = HelpTool.GetDaysBetweenBeginAndEnd(_begin, _end);

                //对指定时间范围内的账单文件进行逐个分析
                for (int i = 0; i < days; i++)
                {
                    // The .dat name is checked first, so a day that still has files in both
                    // formats is read only from the legacy file.
                    _fileName = getVoucherFileNameDat(_begin.AddDays(i));//首先尝试找dat文件，以兼容历史文件
                    if (System.IO.File.Exists(_fileName))
                    {
                        List<VoucherInfo> voucherList = getVouchersFromFile(groupId, _fileName);
                        _historicVouchers.AddRange(voucherList);

                    }
                    else if (System.IO.File.Exists(getVoucherFileNameDB3(_begin.AddDays(i))))
                    {
                        _fileName = getVoucherFileNameDB3(_begin.AddDays(i));
                        List<EtyInfoRecord> etyVoucherList = getEtyInfoRecordsFromFile(groupId, _fileName);
                        foreach (EtyInfoRecord nEtyInfo in etyVoucherList)
                        {
                            _historicVouchers.Add(EtyInfoRecord2VoucherInfo(nEtyInfo));
                        }
                    }
                }

                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                // On an exception the output list is null, not partial.
                _historicVouchers = null;
                logger.PublishMsg(LogLevel.error, true, "获取指定日期内的历史资金交收单的详细信息失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
        }


        /// <summary>
        /// Record-form counterpart of the date-range GetVoucherList. Legacy rows are converted
        /// through VoucherInfo2EtyInfoRecord, so their CheckField and BYZD come back empty, while
        /// .db3 rows are returned as stored. It has no handler of its own, so an exception reaches
        /// the caller.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecordList(int groupID, DateTime _begin, DateTime _end, out List<EtyInfoRecord> etyInfoRecordList)
        {

            etyInfoRecordList = new List<EtyInfoRecord>();
            string _fileName = "";

            int days = HelpTool.GetDaysBetweenBeginAndEnd(_begin, _end);

            //对指定时间范围内的账单文件进行逐个分析
            for (int i = 0; i < days; i++)
            {
                _fileName = getVoucherFileNameDat(_begin.AddDays(i));//首先尝试找dat文件，以兼容历史文件
                if (System.IO.File.Exists(_fileName))
                {
                    List<VoucherInfo> voucherList = getVouchersFromFile(groupID, _fileName);
                    foreach (VoucherInfo nVoucher in voucherList)
                    {
                        EtyInfoRecord nEtyInfo = VoucherInfo2EtyInfoRecord(nVoucher);
                        etyInfoRecordList.Add(nEtyInfo);
                    }
                }
                else if (System.IO.File.Exists(getVoucherFileNameDB3(_begin.AddDays(i))))
                {
                    _fileName = getVoucherFileNameDB3(_begin.AddDays(i));
                    List<EtyInfoRecord> etyVoucherList = getEtyInfoRecordsFromFile(groupID, _fileName);
                    etyInfoRecordList.AddRange(etyVoucherList);
                }
            }

            return RSERV_ERR_TYPE.success;
        }



        /// <summary>
        /// Lists today's vouchers of one group. voucherStateSearchChed asks for every state; any
        /// other value filters on that state. A null list from the reader, meaning the table isn't
        /// registered or the read failed, gives Non_Data with an empty list. An empty table gives
        /// success with an empty list.
        /// </summary>
        public RSERV_ERR_TYPE GetVoucherList(int groupId, VoucherState vState, out System.Collections.ArrayList voucherList)
        {
            voucherList = new System.Collections.ArrayList();
            try
            {
                List<EtyInfoRecord> etyInfoList = new List<EtyInfoRecord>();
                if (vState == VoucherState.voucherStateSearchChed)
                {
                    GetVoucherInfoListOfSQLiteDB(Voucher_InfoName, groupId, out etyInfoList);
                }
                else
                {
                    GetVoucherInfoListOfSQLiteDB(Voucher_InfoName, groupId, vState, out etyInfoList);
                }
                if (etyInfoList != null)
                {
                    foreach (EtyInfoRecord nEtyInfo in etyInfoList)
                    {
                        voucherList.Add(EtyInfoRecord2VoucherInfo(nEtyInfo));
                    }
                }
                else
                {
                    return RSERV_ERR_TYPE.Non_Data;
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "获取数据库记录失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 从文件中得到指定编号的实时交收单的详细信息
        /// 
        /// </summary>
        /// <param name="groupID">群组序号</param>
        /// <param name="voucherId">指定的编号</param>
        /// <param name="voucherInfo">得到的实时资金交收单的详细信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetVoucherInfo(int groupID, int voucherId, out VoucherInfo voucherInfo)
        {
            // Reads one of today's vouchers by ID and checks that it belongs to groupID. A missing
            // record gives Non_Data and a record of another group gives Non_Right, both with a
            // null output.
            try
            {
                voucherInfo = new VoucherInfo();
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherId, out nEtyInfo);
                if (nEtyInfo == null)
                {
                    voucherInfo = null;
                    return RSERV_ERR_TYPE.Non_Data;
                }
                // groupID is cast to short to match the stored GroupID; in the default unchecked
                // context a larger value wraps, for example 70000 becomes 4464.
                if (nEtyInfo.GroupID != (short)groupID)
                {
                    voucherInfo = null;
                    return RSERV_ERR_TYPE.Non_Right;
                }
                voucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                voucherInfo = null;
                logger.PublishMsg(LogLevel.error, true, "获取资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// Record-form version of GetVoucherInfo with the same Non_Data and Non_Right rules. It
        /// returns the stored columns without decoding the JSON.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecord(int groupID, int voucherId, out EtyInfoRecord etyInfoRecord)
        {
            etyInfoRecord = new EtyInfoRecord();
            GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherId, out etyInfoRecord);
            if (etyInfoRecord == null)
            {
                etyInfoRecord = null;
                return RSERV_ERR_TYPE.Non_Data;
            }
            if (etyInfoRecord.GroupID != (short)groupID)
            {
                etyInfoRecord = null;
                return RSERV_ERR_TYPE.Non_Right;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 从文件中得到指定编号的实时交收单的详细信息
        /// 
        /// </summary>
        /// <param name="groupID">群组序号</param>
        /// <param name="voucherIdList">指定的编号集合</param>
        /// <param name="voucherInfoList">得到的实时资金交收单的详细信息集合</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetVoucherInfoList(int groupID, List<int> voucherIdList, out List<VoucherInfo> voucherInfoList)
        {
            // Fetches today's vouchers of one group for up to 300 IDs and decodes each one. A
            // rejected ID list or a read error gives DB_Error; an unregistered table gives success
            // with a null list.
            try
            {
                List<EtyInfoRecord> etyInfoRecordList = new List<EtyInfoRecord>();
                voucherInfoList = null;
                if (!GetVoucherInfoListOfSQLiteDB(groupID, Voucher_InfoName, voucherIdList, out etyInfoRecordList))
                {
                    return RSERV_ERR_TYPE.DB_Error;
                }
                if (etyInfoRecordList == null)
                {
                    return RSERV_ERR_TYPE.success;
                }
                voucherInfoList = new List<VoucherInfo>();
                foreach (EtyInfoRecord etyInfoRecord in etyInfoRecordList)
                {
                    VoucherInfo voucherInfo = EtyInfoRecord2VoucherInfo(etyInfoRecord);
                    voucherInfoList.Add(voucherInfo);
                }
                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                voucherInfoList = null;
                logger.PublishMsg(LogLevel.error, true, "获取资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// Record form of GetVoucherInfoList. The out list is whatever the reader produced, so it
        /// can be null on success when today's table isn't registered.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecordList(int groupID, List<int> voucherId, out List<EtyInfoRecord> etyInfoRecordList)


        {
            try
            {

                if (!GetVoucherInfoListOfSQLiteDB(groupID, Voucher_InfoName, voucherId, out etyInfoRecordList))
                {
                    return RSERV_ERR_TYPE.DB_Error;
                }
                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                etyInfoRecordList = null;
                logger.PublishMsg(LogLevel.error, true, "获取资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }
        }
        /// <summary>
        /// 从文件中得到指定编号和时间的资金交收单的详细信息
        /// 
        /// </summary>
        /// <param name="groupId">群组序号</param>
        /// <param name="_voucherID">指定的编号</param>
        /// <param name="_date">具体日期</param>
        /// <param name="_voucher">得到的资金交收单的详细信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetVoucherInfo(int groupId, int _voucherID, System.DateTime _date, out VoucherInfo _voucher)
        {
            // Picks the source by the date's calendar day. Today goes to the live table with its
            // group checks. Any other day scans that day's file through GetVoucherList and returns
            // the first voucher with the ID, or Non_Data.
            RSERV_ERR_TYPE curRes = RSERV_ERR_TYPE.success;
            _voucher = null;
            DateTime _now = DateTime.Now;
            if (_now.Year == _date.Year && _now.Month == _date.Month && _now.Day == _date.Day)
            {
                curRes = GetVoucherInfo(groupId, _voucherID, out _voucher);
            }
            else
            {
                List<VoucherInfo> _voucherList = new List<VoucherInfo>();
                GetVoucherList(groupId, _date, _date, out _voucherList);
                curRes = RSERV_ERR_TYPE.Non_Data;
                // A fresh day's table starts its IDs from 1 again, so an ID picks a voucher only
                // together with its date.
                foreach (VoucherInfo _vru in _voucherList)
                {
                    if (_vru.voucherId == _voucherID)
                    {
                        _voucher = _vru;
                        curRes = RSERV_ERR_TYPE.success;
                        break;
                    }
                }
            }
            return curRes;
        }

        /// <summary>
        /// Record-form version of the dated lookup; past days go through GetInfoRecordList and
        /// match on the record ID.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecord(int groupID, int _voucherID, System.DateTime _date, out EtyInfoRecord etyInfoRecord)
        {
            RSERV_ERR_TYPE curRes = RSERV_ERR_TYPE.success;
            etyInfoRecord = null;
            DateTime _now = DateTime.Now;
            if (_now.Year == _date.Year && _now.Month == _date.Month && _now.Day == _date.Day)
            {
                curRes = GetInfoRecord(groupID, _voucherID, out etyInfoRecord);
            }
            else
            {
                List<EtyInfoRecord> etyInfoRecordList = new List<EtyInfoRecord>();
                GetInfoRecordList(groupID, _date, _date, out etyInfoRecordList);
                curRes = RSERV_ERR_TYPE.Non_Data;
                foreach (EtyInfoRecord _nEtyInfoRecord in etyInfoRecordList)
                {
                    if (_nEtyInfoRecord.ID == _voucherID)
                    {
                        etyInfoRecord = _nEtyInfoRecord;
                        curRes = RSERV_ERR_TYPE.success;
                        break;
                    }
                }
            }
            return curRes;
        }
        /// <summary>
        /// 从文件中得到指定编号和时间的资金交收单的详细信息
        /// 
        /// </summary>
        /// <param name="groupId">群组序号</param>
        /// <param name="_voucherIDList">指定的编号</param>
        /// <param name="_date">具体日期</param>
        /// <param name="_voucherList">得到的资金交收单的详细信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetVoucherInfoList(int groupId, List<int> _voucherIDList, System.DateTime _date, out List<VoucherInfo> _voucherList)
        {
            _voucherList = new List<VoucherInfo>();
            return RSERV_ERR_TYPE.Non_Data;
        }
        /// <summary>
        /// 从文件中得到指定编号和时间的资金交收单的详细信息
        /// 
        /// </summary>
        /// <param name="groupID">群组序号</param>
        /// <param name="_date">具体日期</param>
        /// <param name="start_index">检索的起始ID编号(0表示为最早的一条记录项)</param>
        /// <param name="infoNum">检索的信息总数(-1表示获取所有的符合要求的信息)</param>
        /// <param name="_voucherList">得到的资金交收单的详细信息集合</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetVoucherInfo(int groupID, DateTime _date, Int32 start_index, Int32 infoNum, out List<VoucherInfo> _voucherList)
        {
            RSERV_ERR_TYPE curRes = RSERV_ERR_TYPE.success;
            _voucherList = new List<VoucherInfo>();

            return curRes;
        }

        /// <summary>
        /// Counts today's vouchers of one group that match whereClause, and derives the page count.
        /// whereClause is pasted into the SQL as a complete condition on VoucherInfo columns, such
        /// as State=1. An empty or malformed clause makes the statement fail and returns DB_Error
        /// with -1 totals. The page count rounds up: 25 rows with offset 10 give 3 pages, and 20
        /// rows give 2. An unregistered table reports 0 and 0 with success.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecordListOfPage(int groupID, string whereClause, int page, int offset, out int totalpage, out int totalRec)
        {
            // offset must be positive and page non-negative; otherwise both totals are 0 and the
            // result is DB_Error.
            if (0 >= offset || 0 > page)
            {
                totalpage = 0;
                totalRec = 0;
                return RSERV_ERR_TYPE.DB_Error;
            }
            SQLiteConnection curConnection = null;
            try
            {
                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(Voucher_InfoName))
                    {
                        totalpage = 0;
                        totalRec = 0;
                        return RSERV_ERR_TYPE.success;
                    }
                }
                curConnection = OpenSQLiteConnection(Voucher_InfoName, VoucherInfoFilePath);

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                // GroupID filters the outer query, while the caller's condition runs in the inner
                // SELECT.
                curSQLiteCommand.Parameters.AddWithValue("@GroupID", groupID);
                //获取总数
                curSQLStr = "SELECT COUNT(*) as dc  FROM (SELECT * FROM VoucherInfo WHERE " + whereClause + ") WHERE GroupID=@GroupID";
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();
                SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                totalRec = -1;

                if (reader.Read())
                {
                    totalRec = Convert.ToInt32(reader["dc"]);
                }
                if (totalRec % offset != 0)
                {
                    totalpage = totalRec / offset + 1;
                }
                else
                {
                    totalpage = totalRec / offset;
                }

                reader.Close();
                curSQLiteCommand.Connection.Close();
                reader.Dispose();
                curSQLiteCommand.Connection.Dispose();
                curSQLiteCommand.Dispose();
                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, "获取分页记录数据(GetInfoRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                if (curConnection != null)
                {
                    curConnection.Close();
                    curConnection.Dispose();
                }
                totalpage = -1;
                totalRec = -1;
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// Same count and page arithmetic as the overload above, followed by a fetch of the
        /// requested page. page is zero-based: with offset 10, page 0 is LIMIT 0,10 and page 2 is
        /// LIMIT 20,10, with rows in ascending ID. A page past the end returns success with an
        /// empty list. An invalid page or offset gives DB_Error with a null list.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecordListOfPage(int groupID, string whereClause, int page, int offset, out int totalpage, out int totalRec, out List<EtyInfoRecord> _etyInfoRecList)
        {
            _etyInfoRecList = new List<EtyInfoRecord>();
            if (0 >= offset || 0 > page)
            {
                totalpage = 0;
                totalRec = 0;
                // An unregistered table, handled just below, instead gives success with the empty
                // list created above.
                _etyInfoRecList = null;
                return RSERV_ERR_TYPE.DB_Error;
            }
            SQLiteConnection curConnection = null;
            try
            {
                lock (BizInfo2SQLiteConnection)
                {
                    if (!BizInfo2SQLiteConnection.ContainsKey(Voucher_InfoName))
                    {
                        totalpage = 0;
                        totalRec = 0;
                        return RSERV_ERR_TYPE.success;
                    }
                }
                curConnection = OpenSQLiteConnection(Voucher_InfoName, VoucherInfoFilePath);

                string curSQLStr = "";
                SQLiteCommand curSQLiteCommand = new SQLiteCommand();
                curSQLiteCommand.Connection = curConnection;
                curSQLiteCommand.Parameters.AddWithValue("@GroupID", groupID);
                //获取总数
                curSQLStr = "SELECT COUNT(*) as dc  FROM (SELECT * FROM VoucherInfo WHERE " + whereClause + ") WHERE GroupID=@GroupID";
                curSQLiteCommand.CommandText = curSQLStr;
                curSQLiteCommand.ExecuteNonQuery();
                SQLiteDataReader reader = curSQLiteCommand.ExecuteReader();
                totalRec = -1;

                if (reader.Read())
                {
                    totalRec = Convert.ToInt32(reader["dc"]);
                }
                if (totalRec % offset != 0)
                {
                    totalpage = totalRec / offset + 1;
                }
                else
                {
                    totalpage = totalRec / offset;
                }
                // Closes the count reader before the same command, with its @GroupID parameter, is
                // reused for the page query.
                reader.Close();

                //查询所需页的内容
                curSQLStr = "SELECT * FROM (SELECT * FROM VoucherInfo  WHERE " + whereClause + ") WHERE GroupID=@GroupID " + OrderByIDClause + " LIMIT " + page * offset + "," + offset;
                curSQLiteCommand.CommandText = curSQLStr;
                reader = curSQLiteCommand.ExecuteReader();
                while (reader.Read())
                {
                    EtyInfoRecord _nEtyInfoRec = GenerateEtyInfoRecord(ref reader);
                    _etyInfoRecList.Add(_nEtyInfoRec);
                }

                reader.Close();
                curSQLiteCommand.Connection.Close();
                reader.Dispose();
                curSQLiteCommand.Connection.Dispose();
                curSQLiteCommand.Dispose();
                return RSERV_ERR_TYPE.success;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, "获取分页记录数据(GetInfoRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                if (curConnection != null)
                {
                    curConnection.Close();
                    curConnection.Dispose();
                }
                totalpage = -1;
                totalRec = -1;
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        #endregion

        /// <summary>
        /// 获取资金交收单需要做CRC校验的字段拼接而成的字符串
        /// </summary>
        /// <param name="voucher"></param>
        /// <returns></returns>
        public static string GetCheckField(MISAREN.DCOM.Entity.VoucherInfo voucher)
        {
            // Joins the nine fields that Check compares (jszh, bz, skyhzh, hkje, zy, HYDH,
            // TradeDate, ywlb, type) in that order, with no separator. CheckInfoRecord compares a
            // stored string of this kind with the caller's for exact equality, so every producer
            // has to use the same order.
            System.Text.StringBuilder tmpSB = new System.Text.StringBuilder();
            tmpSB.Append(voucher.jszh);
            tmpSB.Append(voucher.bz);
            tmpSB.Append(voucher.skyhzh);
            tmpSB.Append(voucher.hkje);
            tmpSB.Append(voucher.zy);
            tmpSB.Append(voucher.HYDH);
            // TradeDate uses the default ToString, whose output depends on the current culture, so
            // the producer and the comparison have to run under the same culture settings.
            tmpSB.Append(voucher.TradeDate.ToString());
            tmpSB.Append(voucher.ywlb);
            tmpSB.Append(voucher.type);
            return tmpSB.ToString();
        }
        /// <summary>
        /// Reads the login name from the EtyImplicationParam that the client placed in the remoting
        /// call context under "ImplicationParam". Without it, the method logs an error and returns
        /// an empty string. The name is used in audit lines and as ProcUser in RTGS check records.
        /// </summary>
        string getISTClientCallerLoginName()
        {
            string userName = "";
            EtyImplicationParam imp = System.Runtime.Remoting.Messaging.CallContext.GetData("ImplicationParam") as EtyImplicationParam;
            if (imp == null)
            {
                logger.PublishMsg(LogLevel.error, true, "终端客户端在调用DCOM的RemotingServer服务时缺少参数.");
                return userName;
            }
            userName = imp.UserName;
            return userName;
        }

        #region IVoucher 成员

        /// <summary>
        /// 删除资金交收单
        /// 
        /// </summary>
        /// <param name="voucherId">资金交收单id编号</param>
        /// <returns></returns>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE Delete(int voucherId)
        {
            // Removes one of today's vouchers by ID from both tables, without checking its state
            // or group.
            return DeleteVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherId);
        }

        /// <summary>
        /// 删除资金交收单
        /// 
        /// </summary>
        /// <param name="voucherIdList">资金交收单ID编号列表</param>
        /// <returns></returns>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE DeleteList(List<int> voucherIdList)
        {
            return MISAREN.DCOM.Entity.RSERV_ERR_TYPE.Invalid_Input;
        }

        #endregion
        #region IVoucher 成员

        /// <summary>
        /// 更新资金交收单
        /// </summary>
        /// <param name="voucherInfo">新资金交收单记录信息</param>
        /// <returns></returns>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE Update(MISAREN.DCOM.Entity.VoucherInfo voucherInfo)
        {
            // Updates a stored voucher from the caller's VoucherInfo. Setting
            // voucherStateWaitForCheck is refused with Invalid_Input when the stored State isn't
            // 0. Stored values for MY, LSNum, ErrorMsg, PZHM, byzd1, byzd2 and ywlb are kept when
            // the caller left those fields empty, and the row's Data and columns are rewritten. A
            // missing ID gives Non_Data.
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherInfo.voucherId, out nEtyInfo);
                if (nEtyInfo != null)
                {
                    // The stored State is tested as a raw number, and the same numbers 0, 1 and 2
                    // appear in Check, UnCheck, Auth and UnAuth. Any change to VoucherState's
                    // numeric values has to be mirrored in these guards.
                    if (voucherInfo.state == VoucherState.voucherStateWaitForCheck && nEtyInfo.State != 0)
                    {
                        return RSERV_ERR_TYPE.Invalid_Input;
                    }
                    VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                    if (_tmpVoucherInfo != null)
                    {
                        // Empty fields in the caller's object are filled from the stored voucher,
                        // so a client that sends only some fields doesn't wipe these. All other
                        // fields are taken from the caller as sent, even when empty.
                        if (string.IsNullOrEmpty(voucherInfo.MY))
                        {
                            voucherInfo.MY = _tmpVoucherInfo.MY;
                        }
                        if (string.IsNullOrEmpty(voucherInfo.LSNum))
                        {
                            voucherInfo.LSNum = _tmpVoucherInfo.LSNum;
                        }
                        if (string.IsNullOrEmpty(voucherInfo.ErrorMsg))
                        {
                            voucherInfo.ErrorMsg = _tmpVoucherInfo.ErrorMsg;
                        }
                        if (string.IsNullOrEmpty(voucherInfo.PZHM))
                        {
                            voucherInfo.PZHM = _tmpVoucherInfo.PZHM;
                        }
                        if (string.IsNullOrEmpty(voucherInfo.byzd1))
                        {
                            voucherInfo.byzd1 = _tmpVoucherInfo.byzd1;
                        }
                        if (string.IsNullOrEmpty(voucherInfo.byzd2))
                        {
                            voucherInfo.byzd2 = _tmpVoucherInfo.byzd2;
                        }
                        if (string.IsNullOrEmpty(voucherInfo.ywlb))
                        {
                            voucherInfo.ywlb = _tmpVoucherInfo.ywlb;
                        }
                    }
                    // Recomputes Data and the derived columns on the record fetched above, which
                    // keeps its stored CheckField, BYZD, InstrTp and OrgnlOrdrID.
                    VoucherInfoUupdateEtyInfoRecord(voucherInfo, nEtyInfo);
                    UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, nEtyInfo);


                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":更新了1条资金交收记录");
                    return RSERV_ERR_TYPE.success;
                }
                return RSERV_ERR_TYPE.Non_Data;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, curRemotingServiceUserLoginName + "：更新资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }

        }
        /// <summary>
        /// Writes the caller's record as given, replacing every column of the stored row with the
        /// same ID. A record with State 0 is refused with Invalid_Input when the stored State isn't
        /// 0. The JSON in Data is not checked against the columns.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE UpdateInfoRecord(EtyInfoRecord etyInfoRecord)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                GetVoucherInfoOfSQLiteDB(Voucher_InfoName, etyInfoRecord.ID, out nEtyInfo);
                if (nEtyInfo != null)
                {
                    if (etyInfoRecord.State == 0 && nEtyInfo.State != 0)
                    {
                        return RSERV_ERR_TYPE.Invalid_Input;
                    }

                    UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, etyInfoRecord);

                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":更新了1条资金交收记录");
                    return RSERV_ERR_TYPE.success;
                }
                return RSERV_ERR_TYPE.Non_Data;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, curRemotingServiceUserLoginName + "：更新资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }

        }
        /// <summary>
        /// 更新资金交收单集合中的资金交收单到（历史或滞留）资金交收单文件中
        /// </summary>
        /// <param name="voucherInfoList">新资金交收单集合信息</param>
        /// <returns></returns>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE UpdateList(List<MISAREN.DCOM.Entity.VoucherInfo> voucherInfoList)
        {
            // Applies the Update rules to each voucher, then writes all the resulting records in
            // one batch transaction. A voucher that fails the waiting-for-check guard stops the
            // whole call before anything is written. IDs that aren't found are skipped without
            // notice.
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                List<EtyInfoRecord> etyInfoList = new List<EtyInfoRecord>();
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                foreach (MISAREN.DCOM.Entity.VoucherInfo voucherInfo in voucherInfoList)
                {
                    // Each lookup assigns a fresh record object to nEtyInfo, so reusing the
                    // variable across passes doesn't make list entries share one object.
                    GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherInfo.voucherId, out nEtyInfo);
                    if (nEtyInfo != null)
                    {
                        if (voucherInfo.state == VoucherState.voucherStateWaitForCheck && nEtyInfo.State != 0)
                        {
                            return RSERV_ERR_TYPE.Invalid_Input;
                        }
                        VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                        if (_tmpVoucherInfo != null)
                        {
                            if (string.IsNullOrEmpty(voucherInfo.MY))
                            {
                                voucherInfo.MY = _tmpVoucherInfo.MY;
                            }
                            if (string.IsNullOrEmpty(voucherInfo.LSNum))
                            {
                                voucherInfo.LSNum = _tmpVoucherInfo.LSNum;
                            }
                            if (string.IsNullOrEmpty(voucherInfo.ErrorMsg))
                            {
                                voucherInfo.ErrorMsg = _tmpVoucherInfo.ErrorMsg;
                            }
                            if (string.IsNullOrEmpty(voucherInfo.PZHM))
                            {
                                voucherInfo.PZHM = _tmpVoucherInfo.PZHM;
                            }
                            if (string.IsNullOrEmpty(voucherInfo.byzd1))
                            {
                                voucherInfo.byzd1 = _tmpVoucherInfo.byzd1;
                            }
                            if (string.IsNullOrEmpty(voucherInfo.byzd2))
                            {
                                voucherInfo.byzd2 = _tmpVoucherInfo.byzd2;
                            }
                            if (string.IsNullOrEmpty(voucherInfo.ywlb))
                            {
                                voucherInfo.ywlb = _tmpVoucherInfo.ywlb;
                            }
                        }

                        VoucherInfoUupdateEtyInfoRecord(voucherInfo, nEtyInfo);
                        etyInfoList.Add(nEtyInfo);
                    }
                }
                return UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, etyInfoList);

            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, curRemotingServiceUserLoginName + "：更新资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }

        }
        /// <summary>
        /// Batch form of UpdateInfoRecord without its state guard: the records are written as
        /// given, in one transaction.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE UpdateInfoRecordList(List<EtyInfoRecord> etyInfoRecordList)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {

                return UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, etyInfoRecordList);

            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, curRemotingServiceUserLoginName + "：更新资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                return RSERV_ERR_TYPE.DB_Error;
            }

        }


        #endregion

        #region IVoucher 成员

        /// <summary>
        /// Creates a new voucher. It stamps fillTime, clears MY, ErrorMsg and PZHM, and turns null
        /// LSNum, byzd1, byzd2 and ywlb into empty strings. It then takes the next ID and inserts
        /// the voucher. voucherId is set before the insert, so it holds the new ID even when the
        /// insert returns DB_Error; -1 means an exception.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE Fill(MISAREN.DCOM.Entity.VoucherInfo voucherInfo, out int voucherId)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                voucherInfo.fillTime = System.DateTime.Now;

                // Fill starts every voucher at waiting-for-check, whatever state the caller sent.
                voucherInfo.state = VoucherState.voucherStateWaitForCheck;

                voucherInfo.MY = string.Empty;

                if (string.IsNullOrEmpty(voucherInfo.LSNum))
                {
                    voucherInfo.LSNum = string.Empty;
                }
                voucherInfo.ErrorMsg = string.Empty;

                voucherInfo.PZHM = string.Empty;

                if (string.IsNullOrEmpty(voucherInfo.byzd1))
                {
                    voucherInfo.byzd1 = string.Empty;
                }
                if (string.IsNullOrEmpty(voucherInfo.byzd2))
                {
                    voucherInfo.byzd2 = string.Empty;
                }
                if (string.IsNullOrEmpty(voucherInfo.ywlb))
                {
                    voucherInfo.ywlb = string.Empty;
                }

                // The ID comes from the shared counter and is consumed here whether or not the
                // insert succeeds.
                voucherInfo.voucherId = GetNewId(Voucher_InfoName);
                voucherId = voucherInfo.voucherId;
                EtyInfoRecord nEtyInfo = VoucherInfo2EtyInfoRecord(voucherInfo);
                return AddVoucherInfo2SQLiteDB(Voucher_InfoName, nEtyInfo);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, curRemotingServiceUserLoginName + "：添加资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                voucherId = -1;
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// Inserts a caller-built record under a new ID. The ID is written into both the ID column
        /// and the JSON voucherId, so the two agree. The record's other columns, State included,
        /// are stored as the caller supplied them.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE FillInfoRecord(EtyInfoRecord etyInfoRecord, out int voucherId)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                voucherId = GetNewId(Voucher_InfoName);
                VoucherInfo tmpVoucherInfo = EtyInfoRecord2VoucherInfo(etyInfoRecord);
                if (tmpVoucherInfo != null)
                {
                    tmpVoucherInfo.voucherId = voucherId;
                    etyInfoRecord.ID = tmpVoucherInfo.voucherId;
                    // Data is re-serialized from the decoded voucher, so a record whose Data
                    // couldn't be decoded is stored with the JSON of a blank voucher carrying the
                    // new ID.
                    etyInfoRecord.Data = VoucherInfo2JSON(tmpVoucherInfo);
                }
                return AddVoucherInfo2SQLiteDB(Voucher_InfoName, etyInfoRecord);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, curRemotingServiceUserLoginName + "：添加资金交收单失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                voucherId = -1;
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// Batch version of Fill, except that state is left as supplied instead of being set to
        /// waiting-for-check. IDs are assigned in list order: with the counter at 10, three
        /// vouchers get 10, 11 and 12. One transaction stores them all or none, and the IDs are
        /// returned even if the insert fails.
        /// </summary>
        public RSERV_ERR_TYPE FillList(List<MISAREN.DCOM.Entity.VoucherInfo> voucherInfoList, out List<int> voucherIdList)
        {
            voucherIdList = new List<int>();
            List<EtyInfoRecord> etyInfoList = new List<EtyInfoRecord>();
            foreach (MISAREN.DCOM.Entity.VoucherInfo voucherInfo in voucherInfoList)
            {
                voucherInfo.fillTime = System.DateTime.Now;

                voucherInfo.MY = string.Empty;

                if (string.IsNullOrEmpty(voucherInfo.LSNum))
                {
                    voucherInfo.LSNum = string.Empty;
                }
                voucherInfo.ErrorMsg = string.Empty;

                voucherInfo.PZHM = string.Empty;

                if (string.IsNullOrEmpty(voucherInfo.byzd1))
                {
                    voucherInfo.byzd1 = string.Empty;
                }
                if (string.IsNullOrEmpty(voucherInfo.byzd2))
                {
                    voucherInfo.byzd2 = string.Empty;
                }
                if (string.IsNullOrEmpty(voucherInfo.ywlb))
                {
                    voucherInfo.ywlb = string.Empty;
                }

                voucherInfo.voucherId = GetNewId(Voucher_InfoName);
                EtyInfoRecord nEtyInfo = VoucherInfo2EtyInfoRecord(voucherInfo);
                etyInfoList.Add(nEtyInfo);
                voucherIdList.Add(voucherInfo.voucherId);
            }
            return AddVoucherInfo2SQLiteDB(Voucher_InfoName, etyInfoList);
        }

        /// <summary>
        /// Batch version of FillInfoRecord: each record gets the next ID in both its column and its
        /// JSON, and all records are inserted in one transaction.
        /// </summary>
        public RSERV_ERR_TYPE FillInfoRecordList(List<EtyInfoRecord> etyInfoRecordList, out List<int> voucherIdList)
        {
            voucherIdList = new List<int>();
            foreach (EtyInfoRecord etyInfoRecord in etyInfoRecordList)
            {
                VoucherInfo voucherInfo = EtyInfoRecord2VoucherInfo(etyInfoRecord);
                if (voucherInfo != null)
                {
                    voucherInfo.voucherId = GetNewId(Voucher_InfoName);
                    etyInfoRecord.ID = voucherInfo.voucherId;
                    etyInfoRecord.Data = VoucherInfo2JSON(voucherInfo);
                }
                voucherIdList.Add(voucherInfo.voucherId);
            }

            return AddVoucherInfo2SQLiteDB(Voucher_InfoName, etyInfoRecordList);
        }
        /// <summary>
        /// Records the check of a voucher. The stored State must be 0, otherwise DB_Error. The nine
        /// fields of the caller's VoucherInfo that GetCheckField also joins must equal the stored
        /// ones, otherwise Matching_Error. Only checker, checkerName, checkTime and state change;
        /// everything else comes from the stored voucher, so other fields the caller sends are
        /// ignored.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE Check(MISAREN.DCOM.Entity.VoucherInfo voucherInfo)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherInfo.voucherId, out nEtyInfo);
                if (nEtyInfo != null)
                {
                    if (nEtyInfo.State != 0)
                    {
                        return RSERV_ERR_TYPE.DB_Error;
                    }
                    VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                    if (_tmpVoucherInfo == null)
                    {
                        return RSERV_ERR_TYPE.Non_Data;
                    }

                    //判断该交收单是否匹配
                    if (_tmpVoucherInfo.jszh != voucherInfo.jszh || _tmpVoucherInfo.bz != voucherInfo.bz || _tmpVoucherInfo.skyhzh != voucherInfo.skyhzh || _tmpVoucherInfo.hkje != voucherInfo.hkje || _tmpVoucherInfo.zy != voucherInfo.zy || _tmpVoucherInfo.HYDH != voucherInfo.HYDH || _tmpVoucherInfo.TradeDate != voucherInfo.TradeDate || _tmpVoucherInfo.ywlb != voucherInfo.ywlb || _tmpVoucherInfo.type != voucherInfo.type)
                    {
                        return RSERV_ERR_TYPE.Matching_Error;
                    }

                    _tmpVoucherInfo.checker = voucherInfo.checker;
                    _tmpVoucherInfo.checkerName = voucherInfo.checkerName;
                    _tmpVoucherInfo.checkTime = System.DateTime.Now;
                    _tmpVoucherInfo.state = VoucherState.voucherStateWaitForAuth;

                    VoucherInfoUupdateEtyInfoRecord(_tmpVoucherInfo, nEtyInfo);
                    if (UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, nEtyInfo))
                    {
                        logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":复核了1条资金交收记录");
                        return RSERV_ERR_TYPE.success;
                    }
                    else
                    {
                        return RSERV_ERR_TYPE.DB_Error;
                    }
                }
                return RSERV_ERR_TYPE.Non_Data;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":复核资金交收记录失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// Checks a voucher sent in record form. If the stored record has no CheckField, the
        /// caller's Data is decoded and passed to Check, which looks the voucher up by the
        /// voucherId inside that JSON rather than by the record's ID. Otherwise the caller's
        /// CheckField must equal the stored one exactly, or the result is Matching_Error. On a
        /// match, only the checker fields come from the caller's JSON.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE CheckInfoRecord(EtyInfoRecord etyInfoRecord)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                GetVoucherInfoOfSQLiteDB(Voucher_InfoName, etyInfoRecord.ID, out nEtyInfo);
                if (nEtyInfo == null)
                {
                    return RSERV_ERR_TYPE.Non_Data;
                }
                // State must still be 0 before either path; Check repeats this test on the record
                // it loads.
                if (nEtyInfo.State != 0)
                {
                    return RSERV_ERR_TYPE.DB_Error;
                }
                if (string.IsNullOrEmpty(nEtyInfo.CheckField))
                {
                    VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(etyInfoRecord);
                    if (_tmpVoucherInfo == null)
                    {
                        return RSERV_ERR_TYPE.Non_Data;
                    }
                    return Check(_tmpVoucherInfo);
                }
                else if (nEtyInfo.CheckField.Equals(etyInfoRecord.CheckField))
                {
                    VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                    VoucherInfo tmpVoucherInfo = EtyInfoRecord2VoucherInfo(etyInfoRecord);
                    _tmpVoucherInfo.checker = tmpVoucherInfo.checker;
                    _tmpVoucherInfo.checkerName = tmpVoucherInfo.checkerName;
                    _tmpVoucherInfo.checkTime = System.DateTime.Now;
                    _tmpVoucherInfo.state = VoucherState.voucherStateWaitForAuth;

                    VoucherInfoUupdateEtyInfoRecord(_tmpVoucherInfo, nEtyInfo);
                    if (UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, nEtyInfo))
                    {
                        logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":复核了1条资金交收记录");
                        return RSERV_ERR_TYPE.success;
                    }
                    else
                    {
                        return RSERV_ERR_TYPE.DB_Error;
                    }
                }
                return RSERV_ERR_TYPE.Matching_Error;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":复核资金交收记录失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
        }
        /// <summary>
        /// Undoes a check. The stored State must be 1, otherwise Invalid_Input. The method sets
        /// checker to 0, checkerName to empty and checkTime to the default DateTime, and returns
        /// the voucher to waiting-for-check.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE UnCheck(int voucherId)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();

            try
            {
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherId, out nEtyInfo);
                if (nEtyInfo != null)
                {
                    if (nEtyInfo.State != 1)
                    {
                        return RSERV_ERR_TYPE.Invalid_Input;
                    }
                    VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                    if (_tmpVoucherInfo == null)
                    {
                        return RSERV_ERR_TYPE.Non_Data;
                    }
                    _tmpVoucherInfo.checker = 0;
                    _tmpVoucherInfo.checkerName = "";
                    _tmpVoucherInfo.checkTime = new DateTime();
                    _tmpVoucherInfo.state = VoucherState.voucherStateWaitForCheck;

                    VoucherInfoUupdateEtyInfoRecord(_tmpVoucherInfo, nEtyInfo);
                    UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, nEtyInfo);

                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":取消复核了1条资金交收记录");
                    return RSERV_ERR_TYPE.success;
                }
                return RSERV_ERR_TYPE.Non_Data;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":取消复核资金交收记录失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
        }
        /// <summary>
        /// Authorizes a voucher. With the check step configured, the stored State must be exactly
        /// 1; without it, any State up to 1 is accepted, so an unchecked voucher can be authorized
        /// directly. The method records userId as auther, the user's name when istUserCfgValue
        /// knows the ID (empty otherwise), and the time, then moves the voucher to
        /// waiting-for-send. Exceptions during the update give Invalid_Input.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE Auth(int voucherId, int userId)
        {
            // The step flags are re-read on each call, so a configuration change takes effect on
            // the next authorization.
            istCfgValue.GetStep(MISAREN.DCOM.Entity.ISTStepCfgType.bizType, out stepFill, out stepCheck, out stepAuth, out stepSend, out copyFill, out stepReSend);
            EtyInfoRecord nEtyInfo = new EtyInfoRecord();
            GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherId, out nEtyInfo);
            if (nEtyInfo != null)
            {
                if (stepCheck)
                {
                    if (nEtyInfo.State != 1)
                    {
                        return RSERV_ERR_TYPE.Invalid_Input;
                    }
                }
                else
                {
                    if (nEtyInfo.State > 1)
                    {
                        return RSERV_ERR_TYPE.Invalid_Input;
                    }
                }
                try
                {
                    VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                    _tmpVoucherInfo.auther = userId;

                    EtyISTUserInfo tmpEtyISTUserInfo = new EtyISTUserInfo();
                    if (istUserCfgValue.GetUserInfo(userId, out tmpEtyISTUserInfo) == RSERV_ERR_TYPE.success)
                    {
                        _tmpVoucherInfo.autherName = tmpEtyISTUserInfo.UserBaseInfo.name;
                    }
                    else
                    {
                        _tmpVoucherInfo.autherName = string.Empty;
                    }

                    _tmpVoucherInfo.authTime = System.DateTime.Now;
                    _tmpVoucherInfo.state = VoucherState.voucherStateWaitForSend;
                    VoucherInfoUupdateEtyInfoRecord(_tmpVoucherInfo, nEtyInfo);
                    UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, nEtyInfo);

                    string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":授权了1条资金交收记录");
                }
                catch
                {
                    return RSERV_ERR_TYPE.Invalid_Input;
                }
                return RSERV_ERR_TYPE.success;
            }
            return RSERV_ERR_TYPE.Non_Data;
        }

        /// <summary>
        /// Undoes an authorization. The stored State must be 2. The auth fields are cleared, and
        /// the voucher returns to waiting-for-auth when the check step is configured, or to
        /// waiting-for-check when it isn't, which matches where Auth accepts vouchers from.
        /// </summary>
        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE UnAuth(int voucherId)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                istCfgValue.GetStep(MISAREN.DCOM.Entity.ISTStepCfgType.bizType, out stepFill, out stepCheck, out stepAuth, out stepSend, out copyFill, out stepReSend);
                EtyInfoRecord nEtyInfo = new EtyInfoRecord();
                GetVoucherInfoOfSQLiteDB(Voucher_InfoName, voucherId, out nEtyInfo);
                if (nEtyInfo != null)
                {
                    if (nEtyInfo.State != 2)
                    {
                        return RSERV_ERR_TYPE.Invalid_Input;
                    }
                    VoucherInfo _tmpVoucherInfo = EtyInfoRecord2VoucherInfo(nEtyInfo);
                    if (_tmpVoucherInfo == null)
                    {
                        return RSERV_ERR_TYPE.Non_Data;
                    }
                    _tmpVoucherInfo.auther = 0;
                    _tmpVoucherInfo.autherName = "";
                    _tmpVoucherInfo.authTime = new DateTime();
                    if (stepCheck)
                    {
                        _tmpVoucherInfo.state = VoucherState.voucherStateWaitForAuth;
                    }
                    else
                    {
                        _tmpVoucherInfo.state = VoucherState.voucherStateWaitForCheck;
                    }
                    VoucherInfoUupdateEtyInfoRecord(_tmpVoucherInfo, nEtyInfo);
                    UpdateVoucherInfoOfSQLiteDB(Voucher_InfoName, nEtyInfo);
                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":取消授权了1条资金交收记录");
                    return RSERV_ERR_TYPE.success;
                }
                return RSERV_ERR_TYPE.Non_Data;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":取消授权资金交收记录失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        public MISAREN.DCOM.Entity.RSERV_ERR_TYPE Send(int voucherId, int userId)
        {
            return RSERV_ERR_TYPE.Non_Data;
        }

        #endregion

        #region 系统管理

        //只有Main函数调用时的初始化函数，其他情况下需要实现定时器等
        public static void StartupRemotingServer()
        {
            // Registers the type as the IVoucher singleton on whatever channels the process has
            // already registered; failures are logged.
            try
            {
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ISTManageVoucher), "IVoucher", WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.error, true, "启动Voucher服务器失败，原因:" + ex.Message + "(" + ex.Message + "类型异常)位置:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Publishes IVoucher, creating a TCP channel first when none is passed. The new channel
        /// listens on RemotingConfig.RemotingPort, uses the binary formatter with
        /// TypeFilterLevel.Low, and is registered with ensureSecurity false. Returns the channel
        /// that was given or created, which lets later services share it; the channel is returned
        /// even when the registration fails.
        /// </summary>
        public static TcpChannel StartupRemotingServer(System.Runtime.Remoting.Channels.Tcp.TcpChannel _channel)
        {
            try
            {
                if (_channel == null)
                {
                    // TypeFilterLevel.Low limits the formatter to deserializing the basic set of
                    // remoting types.
                    serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                    Hashtable props = new Hashtable();
                    props["port"] = RemotingConfig.RemotingPort;
                    _channel = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(props, clientProvider, serverProvider);

                    ChannelServices.RegisterChannel(_channel, false);
                }
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ISTManageVoucher), "IVoucher", WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(MISAREN.Log.LogLevel.error, true, "启动Voucher服务器失败，原因:" + ex.Message + "(" + ex.Message + "类型异常)位置:" + ex.StackTrace);
            }
            return _channel;
        }

        #endregion

        #region RTGS自动勾单配置

        /// <summary>
        /// 查询所有资金账户的RTGS自动勾单额度配置信息
        /// </summary>
        /// <param name="_rtgsCIList">所有资金账户的RTGS自动勾单额度配置信息列表</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE QueryRTGSConfigRecList(out List<EtyRTGSConfigItem> _rtgsCIList)
        {
            // Lists the Account, Total and Remain of every quota row, read under the table's lock;
            // End and TimeStamp are not copied.
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            _rtgsCIList = new List<EtyRTGSConfigItem>();
            try
            {
                lock (RtgsCfgDS)
                {
                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                    {
                        EtyRTGSConfigItem _rtgsCI = new EtyRTGSConfigItem();
                        _rtgsCI.Account = rtgsConfigRow.Account;
                        _rtgsCI.Total = rtgsConfigRow.Total;
                        _rtgsCI.Remain = rtgsConfigRow.Remain;
                        _rtgsCIList.Add(_rtgsCI);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":查询所有资金账号的RTGS自动勾单额度配置信息失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 根据资金账号查询RTGS自动勾单额度配置信息
        /// </summary>
        /// <param name="_account">资金账号</param>
        /// <param name="_rtgsCI">RTGS自动勾单额度配置信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE QueryRTGSConfigRec(string _account, out EtyRTGSConfigItem _rtgsCI)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            // Returns the first row whose Account equals _account, with End rendered as text. An
            // unknown account gives success with a null item.
            _rtgsCI = null;
            try
            {
                lock (RtgsCfgDS)
                {
                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                    {
                        if (rtgsConfigRow.Account == _account)
                        {
                            _rtgsCI = new EtyRTGSConfigItem();
                            _rtgsCI.Account = rtgsConfigRow.Account;
                            _rtgsCI.Total = rtgsConfigRow.Total;
                            _rtgsCI.Remain = rtgsConfigRow.Remain;
                            _rtgsCI.EndFlag = rtgsConfigRow.End.ToString();
                            _rtgsCI.TimeStamp = rtgsConfigRow.TimeStamp;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":查询资金账号为" + _account + "的RTGS自动勾单额度配置信息失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 设置RTGS自动勾单资金总额
        /// </summary>
        /// <param name="_rtgsCI">包含资金账号及新的资金总额度的配置项</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE SetTotalAcctOfRTGSConfig(EtyRTGSConfigItem _rtgsCI)
        {
            // Sets an account's Total and restarts its quota: Remain becomes the new Total and End
            // is cleared. An unknown account gets a new row with the same values. The table is
            // saved while the lock is still held. Example: Total "8000" on an account with Remain
            // "300" leaves Remain "8000".
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                lock (RtgsCfgDS)
                {
                    bool configEntryExist = false;
                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                    {
                        if (rtgsConfigRow.Account == _rtgsCI.Account)
                        {
                            configEntryExist = true;
                            rtgsConfigRow.Total = _rtgsCI.Total;
                            rtgsConfigRow.End = false;
                            rtgsConfigRow.Remain = rtgsConfigRow.Total;
                            rtgsConfigRow.TimeStamp = System.DateTime.Now.ToString();
                            break;
                        }
                    }
                    if (!configEntryExist)
                    {
                        RTGSConfigDS.RTGSConfigRow nConfigRow = RtgsCfgDS.RTGSConfig.NewRTGSConfigRow();
                        nConfigRow.Account = _rtgsCI.Account;
                        nConfigRow.Total = _rtgsCI.Total;
                        nConfigRow.Remain = nConfigRow.Total;
                        nConfigRow.End = false;
                        nConfigRow.TimeStamp = System.DateTime.Now.ToString();
                        RtgsCfgDS.RTGSConfig.AddRTGSConfigRow(nConfigRow);
                    }
                    // Saving inside the lock means the file holds this change before another
                    // thread that takes the lock can edit the table.
                    SaveRTGSCfgFile();
                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":设置了RTGS自动勾单总额信息(" + _rtgsCI.Account + "),额度:" + _rtgsCI.Total);
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":设置了RTGS自动勾单总额信息(" + _rtgsCI.Account + ")失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 清除RTGS自动勾单额度配置表
        /// </summary>
        /// <returns></returns>
        public RSERV_ERR_TYPE ClearRTGSConfigTable()
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                lock (RtgsCfgDS)
                {
                    // Removes every quota row and saves the empty table, so the cleared state
                    // survives a restart. After that, SubRTGSCash finds no account for an ID not
                    // yet charged and answers Rtgs_No_Cash_For_Use.
                    RtgsCfgDS.RTGSConfig.Clear();
                    SaveRTGSCfgFile();
                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":清除了RTGS自动勾单额度配置表");
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":清除RTGS自动勾单额度配置表失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 删除指定资金账户的RTGS自动勾单额度配置项
        /// </summary>
        /// <param name="_account">资金账户</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE DeleteRTGSConfigRec(string _account)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                lock (RtgsCfgDS)
                {
                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                    {
                        if (rtgsConfigRow.Account == _account)
                        {
                            // Removing the row invalidates the enumerator, so the loop breaks
                            // right after the save and log. An unknown account returns success
                            // with no change.
                            RtgsCfgDS.RTGSConfig.Rows.Remove(rtgsConfigRow);
                            SaveRTGSCfgFile();
                            logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":删除了资金账号为" + _account + "的RTGS自动勾单额度配置项");
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":删除资金账号为" + _account + "的RTGS自动勾单额度配置项失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 增加RTGS自动勾单额度配置项
        /// </summary>
        /// <param name="_rtgsCI">RTGS自动勾单额度配置项</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE AddRTGSConfigRec(EtyRTGSConfigItem _rtgsCI)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                lock (RtgsCfgDS)
                {
                    // A duplicate account gives Record_Exist and changes nothing. Unlike
                    // SetTotalAcctOfRTGSConfig, the new row's Remain is the caller's value, not
                    // Total.
                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                    {
                        if (rtgsConfigRow.Account == _rtgsCI.Account)
                        {
                            return RSERV_ERR_TYPE.Record_Exist;
                        }
                    }
                    RTGSConfigDS.RTGSConfigRow nRTGSConfigRow = RtgsCfgDS.RTGSConfig.NewRTGSConfigRow();
                    nRTGSConfigRow.Account = _rtgsCI.Account;
                    nRTGSConfigRow.Total = _rtgsCI.Total;
                    nRTGSConfigRow.Remain = _rtgsCI.Remain;
                    nRTGSConfigRow.End = false;
                    nRTGSConfigRow.TimeStamp = System.DateTime.Now.ToString();
                    RtgsCfgDS.RTGSConfig.AddRTGSConfigRow(nRTGSConfigRow);
                    SaveRTGSCfgFile();
                    logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":添加了资金账号为" + _rtgsCI.Account + "的RTGS自动勾单额度配置项,额度:" + _rtgsCI.Total.ToString());
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":添加资金账号为" + _rtgsCI.Account + "的RTGS自动勾单额度配置项失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 修改RTGS自动勾单额度配置项，额度配置项值传入新的可用额度信息(Total项用于设置配置表中的Total项，Remain项用于设置配置表中的Remain项)
        /// </summary>
        /// <param name="_account">资金账号</param>
        /// <param name="_newRtgsCI">新的额度配置项</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE ModRTGSConfigRec(string _account, EtyRTGSConfigItem _newRtgsCI)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                lock (RtgsCfgDS)
                {
                    // Sets Total and Remain independently from the caller's item, clears End and
                    // saves. An unknown account changes nothing and still returns success.
                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                    {
                        if (rtgsConfigRow.Account == _account)
                        {
                            rtgsConfigRow.Total = _newRtgsCI.Total;
                            rtgsConfigRow.Remain = _newRtgsCI.Remain;
                            rtgsConfigRow.End = false;
                            rtgsConfigRow.TimeStamp = System.DateTime.Now.ToString();
                            SaveRTGSCfgFile();
                            logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":修改了资金账号为" + _account + "的RTGS自动勾单额度配置项,Total:" + rtgsConfigRow.Total + ",Remamin:" + rtgsConfigRow.Remain + ",End:" + rtgsConfigRow.End + ",TimeStamp:" + rtgsConfigRow.TimeStamp);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":修改资金账号为" + _account + "的RTGS自动勾单额度配置项失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }


        /// <summary>
        /// 增加额度(给RTGS自动勾单额度项中的Remain项增加额度)
        /// </summary>
        /// <param name="_account">资金账号</param>
        /// <param name="_redoCash">要增加的额度值</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE AddRTGSRemain(string _account, double _redoCash)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                lock (RtgsCfgDS)
                {
                    foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)
                    {
                        if (rtgsConfigRow.Account == _account)
                        {
                            // Remain is stored as text: it is parsed as double, the amount is
                            // added, and the sum is written back with ToString. Example: "700"
                            // plus 300 gives "1000". End is cleared so that SubRTGSCash accepts
                            // this account again. Unparsable text throws and is reported as
                            // DB_Error; an unknown account returns success without change.
                            rtgsConfigRow.Remain = (System.Double.Parse(rtgsConfigRow.Remain) + _redoCash).ToString();
                            rtgsConfigRow.End = false;
                            SaveRTGSCfgFile();
                            logger.PublishMsg(LogLevel.info, "终端用户" + curRemotingServiceUserLoginName + ":增加了资金账号为" + _account + "的RTGS自动勾单额度值" + _redoCash.ToString());
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":增加资金账号为" + _account + "的RTGS自动勾单额度值" + _redoCash.ToString() + "失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        #endregion

        #region RTGS自动勾单流程

        /// <summary>
        /// Copies a legacy RTGSProcInfo row field by field into an item for the SQLite writer.
        /// </summary>
        private static EtyRTGSProcInfoItem RTGSProcInfoRow2RTGSProcInfoItem(RTGSProcInfoDS.RTGSProcInfoRow _rtgsPIRow)
        {
            EtyRTGSProcInfoItem etyRTGSProcInfoItem = new EtyRTGSProcInfoItem()
            {
                ID = _rtgsPIRow.ID,
                InstType = _rtgsPIRow.InstType,
                ProcAct = _rtgsPIRow.ProcAct,
                ProcAdd = _rtgsPIRow.ProcAdd,
                ProcCash = _rtgsPIRow.ProcCash,
                ProcTime = _rtgsPIRow.ProcTime,
                ProcType = _rtgsPIRow.ProcType,
                ProcUser = _rtgsPIRow.ProcUser
            };

            return etyRTGSProcInfoItem;
        }

        /// <summary>
        /// Serializes SubRTGSCash calls, so that the duplicate-ID check, quota deduction and record
        /// insert of one call finish before the next call starts.
        /// </summary>
        private static Object SubRTGSCashSyncObject = new System.Object();//添加同步锁

        /// <summary>
        /// 处理某个ID的RTGS自动勾单
        /// </summary>
        /// <param name="_id">RTGS交收单ID号</param>
        /// <param name="_account">资金账号</param>
        /// <param name="_subCash">自动购单操作的额度值</param>
        /// <param name="_rtgsCI">返回的RTGS额度配置项信息</param>
        /// <param name="_rtgsPI">返回的RTGS勾单处理信息</param>        
        public RSERV_ERR_TYPE SubRTGSCash(string _id, string _account, double _subCash, out EtyRTGSConfigItem _rtgsCI, out EtyRTGSProcInfoItem _rtgsPI)
        {
            // Spends quota for one RTGS item ID against an account, at most once per ID. An
            // existing check record for the ID gives Record_Exist, and an account flagged End
            // gives Is_Ended. Too little Remain flags the account End, saves it and gives
            // Rtgs_No_Cash_For_Use; an unknown account gives the same code. Otherwise Remain drops
            // by the amount, the file is saved, a ProcType "0" check record is written and the
            // updated quota is returned.
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                lock (SubRTGSCashSyncObject)
                {
                    _rtgsCI = null;//auto_redo_config_struct
                    // The check-record table doubles as the record of charged IDs: an ID already
                    // stored, whatever its ProcType, is not charged again by this method.
                    GetRTGSProcInfoOfSQLiteDB(RTGSPrc_InfoName, _id, out _rtgsPI);
                    if (_rtgsPI != null)
                    {
                        // The call context must carry ClientIPAddress; without it this ToString
                        // throws and the call ends in DB_Error.
                        logger.PublishMsg(LogLevel.info, true, "终端用户" + curRemotingServiceUserLoginName + "(" + System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString() + "):对ID(清算业务流水号)为" + _id + "的RTGS记录(资金账户为" + _account + ")执行自动勾单时,发现该RTGS记录在" + _rtgsPI.ProcTime.ToString() + "时已经被用户" + _rtgsPI.ProcUser + "在IP地址为" + _rtgsPI.ProcAdd + "的机器上勾过单，跳过本次RTGS自动勾单操作");// 找到了该流水号的记录
                        return RSERV_ERR_TYPE.Record_Exist;
                    }

                    bool accountInRTGSConfig = false;
                    RTGSConfigDS.RTGSConfigRow currRtgsConfigRow = null;
                    lock (RtgsCfgDS)
                    {
                        foreach (RTGSConfigDS.RTGSConfigRow rtgsConfigRow in RtgsCfgDS.RTGSConfig.Rows)//找账户
                        {
                            if (rtgsConfigRow.Account == _account)
                            {
                                // An ended account returns at once with its current values; no
                                // record is written and Remain is left as it is.
                                if (rtgsConfigRow.End)
                                {
                                    _rtgsCI = new EtyRTGSConfigItem();
                                    _rtgsCI.Remain = rtgsConfigRow.Remain;
                                    _rtgsCI.Total = rtgsConfigRow.Total;
                                    _rtgsCI.EndFlag = rtgsConfigRow.End.ToString();
                                    _rtgsCI.TimeStamp = rtgsConfigRow.TimeStamp;
                                    _rtgsPI = null;
                                    return RSERV_ERR_TYPE.Is_Ended;
                                }
                                else
                                {
                                    accountInRTGSConfig = true;
                                    currRtgsConfigRow = rtgsConfigRow;
                                    // A request larger than Remain fails, while one equal to it
                                    // passes and leaves Remain at 0. Example: Remain "200" with
                                    // 300 requested gives -100, which is below 0, so the account
                                    // is ended for the day; Remain "300" with 300 requested
                                    // succeeds.
                                    if (Double.Parse(rtgsConfigRow.Remain) - _subCash < 0)
                                    {
                                        _rtgsCI = new EtyRTGSConfigItem();
                                        _rtgsCI.Remain = rtgsConfigRow.Remain;
                                        _rtgsCI.Total = rtgsConfigRow.Total;
                                        _rtgsCI.EndFlag = rtgsConfigRow.End.ToString();
                                        _rtgsCI.TimeStamp = rtgsConfigRow.TimeStamp;
                                        _rtgsPI = null;
                                        // End stays set until ResetRTGSCfgFile,
                                        // SetTotalAcctOfRTGSConfig, ModRTGSConfigRec or
                                        // AddRTGSRemain clears it, so later calls for this account
                                        // get Is_Ended even for small amounts.
                                        rtgsConfigRow.End = true;
                                        RtgsCfgDS.RTGSConfig.AcceptChanges();
                                        SaveRTGSCfgFile();
                                        logger.PublishMsg(LogLevel.info, true, "终端用户" + curRemotingServiceUserLoginName + "(" + System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString() + "):对ID(清算业务流水号)为" + _id + "的RTGS记录(资金账户为" + _account + ")执行自动勾单时，可用额度不足,并且结束当日该资金账户的后续RTGS自动勾单操作(本次自动勾单额度值为" + _subCash.ToString() + ",当前可用额度值:" + rtgsConfigRow.Remain + ",总额度值:" + rtgsConfigRow.Total + ")");
                                        return RSERV_ERR_TYPE.Rtgs_No_Cash_For_Use;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    // An account missing from the table is treated like one with no quota left,
                    // and both outputs are null.
                    if (!accountInRTGSConfig)
                    {
                        _rtgsCI = null;
                        _rtgsPI = null;
                        return RSERV_ERR_TYPE.Rtgs_No_Cash_For_Use;
                    }

                    //修改配置项 修改RTGS动态勾单信息
                    currRtgsConfigRow.Remain = (decimal.Parse(currRtgsConfigRow.Remain) - Convert.ToDecimal(_subCash)).ToString();
                    // Remain was reduced in decimal on the line above ("1000" less 300 gives
                    // "700"), and it is saved before the check record is written.
                    SaveRTGSCfgFile();

                    // InstType "WT" and ProcType "0" are the values this method stamps on the
                    // records it writes. ProcAdd is the client's IP from the call context, and
                    // ProcUser is the login name.
                    EtyRTGSProcInfoItem nEtyRTGSProcInfoItem = new EtyRTGSProcInfoItem()
                    {
                        ID = _id,
                        InstType = "WT",
                        ProcAct = _account,
                        ProcAdd = System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString(),
                        ProcCash = _subCash.ToString(),
                        ProcTime = System.DateTime.Now.ToString(),
                        ProcType = "0",
                        ProcUser = curRemotingServiceUserLoginName
                    };
                    // Goes through AddRTGSProcInfoRec, which inserts with a plain INSERT into both
                    // tables and logs the caller.
                    AddRTGSProcInfoRec(nEtyRTGSProcInfoItem);

                    // The returned quota item carries Remain, Total, End and TimeStamp, but no
                    // Account.
                    EtyRTGSConfigItem nRtgsCI = new EtyRTGSConfigItem()
                    {

                        Remain = currRtgsConfigRow.Remain,
                        Total = currRtgsConfigRow.Total,
                        EndFlag = currRtgsConfigRow.End.ToString(),
                        TimeStamp = currRtgsConfigRow.TimeStamp
                    };

                    _rtgsCI = nRtgsCI;
                    _rtgsPI = nEtyRTGSProcInfoItem;
                    logger.PublishMsg(LogLevel.info, true, "终端用户" + curRemotingServiceUserLoginName + "(" + nEtyRTGSProcInfoItem.ProcAdd + "):对ID(清算业务流水号)为" + _id + "的RTGS记录(资金账户为" + _account + ")执行自动勾单成功,本次自动勾单使用了额度值为" + _subCash.ToString() + ",当前可用额度为" + currRtgsConfigRow.Remain.ToString() + ",总额度为" + currRtgsConfigRow.Total.ToString() + ")");

                    return RSERV_ERR_TYPE.success;
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":对ID(清算业务流水号)为" + _id + "的RTGS记录(资金账户为:" + _account + ")执行自动勾单失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                _rtgsCI = null;
                _rtgsPI = null;
                return RSERV_ERR_TYPE.DB_Error;
            }
        }

        /// <summary>
        /// 增加RTGS动态勾单记录
        /// </summary>
        /// <param name="_rtgsPI">RTGS动态勾单记录项</param>
        public RSERV_ERR_TYPE AddRTGSProcInfoRec(EtyRTGSProcInfoItem _rtgsPI)
        {
            // Inserts one check record through AddRTGSProcInfo2SQLiteDB, which logs the caller and
            // refuses a duplicate ID. Exceptions that escape it give DB_Error here.
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                AddRTGSProcInfo2SQLiteDB(RTGSPrc_InfoName, _rtgsPI);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":添加了ID(清算业务流水号)为" + _rtgsPI.ID + "的RTGS勾单信息(勾单类型为" + _rtgsPI.ProcType + ")失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }

            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 获取对某个ID的RTGS动态勾单记录
        /// </summary>
        /// <param name="_id">RTGS交收单ID号</param>        
        /// <param name="_rtgsPI">返回的RTGS勾单处理信息</param>
        public RSERV_ERR_TYPE QueryRTGSProcInfoRec(string _id, out EtyRTGSProcInfoItem _rtgsPI)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            _rtgsPI = null;
            try
            {
                // Non_Data covers both a missing ID and an unregistered table, because the reader
                // returns null in both cases.
                GetRTGSProcInfoOfSQLiteDB(RTGSPrc_InfoName, _id, out _rtgsPI);
                if (_rtgsPI == null)
                {
                    _rtgsPI = null;
                    return RSERV_ERR_TYPE.Non_Data;
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":获取ID(清算业务流水号)为" + _id + "的RTGS勾单信息失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 获取RTGS动态勾单记录列表
        /// </summary>
        /// <param name="_rtgsPIList">RTGS勾单处理信息列表</param>
        public RSERV_ERR_TYPE QueryRTGSProcInfoRecList(out List<EtyRTGSProcInfoItem> _rtgsPIList)
        {
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            _rtgsPIList = new List<EtyRTGSProcInfoItem>();
            try
            {
                // The out list is replaced by the reader's list, so it is null when today's table
                // isn't registered, even though the result is success.
                GetRTGSProcInfoListOfSQLiteDB(RTGSPrc_InfoName, out _rtgsPIList);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":获取所有的RTGS勾单信息失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 处理RTGS动态勾单记录
        /// </summary>
        /// <param name="_id">ID号(清算业务流水号)</param>
        /// <param name="_newRtgsPI">需要更新的勾单记录的RTGS动态勾单信息</param>
        public RSERV_ERR_TYPE WriteRTGSProcInfoRec(string _id, EtyRTGSProcInfoItem _newRtgsPI)
        {
            // Records a manual or automatic check under the caller's identity. ProcUser, ProcAdd
            // and ProcTime are overwritten from the call context and the clock. The record is then
            // updated if a record for _id exists, and inserted otherwise. The update matches on
            // _newRtgsPI.ID, so that ID has to equal _id.
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                _newRtgsPI.ProcUser = curRemotingServiceUserLoginName;
                _newRtgsPI.ProcAdd = System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIPAddress").ToString();
                _newRtgsPI.ProcTime = System.DateTime.Now.ToString();
                EtyRTGSProcInfoItem _oldRtgsPI = new EtyRTGSProcInfoItem();
                // The existing record is used only to choose between update and insert.
                GetRTGSProcInfoOfSQLiteDB(RTGSPrc_InfoName, _id, out _oldRtgsPI);
                if (_oldRtgsPI != null)
                {
                    UpdateRTGSProcInfoOfSQLiteDB(RTGSPrc_InfoName, _newRtgsPI);
                }
                else
                {
                    AddRTGSProcInfo2SQLiteDB(RTGSPrc_InfoName, _newRtgsPI);
                }
                if ("1" == _newRtgsPI.ProcType)
                {
                    logger.PublishMsg(LogLevel.info, true, "终端用户" + curRemotingServiceUserLoginName + "(" + _newRtgsPI.ProcAdd + "):对ID(清算业务流水号)为" + _id + "的RTGS记录(资金账户为" + _newRtgsPI.ProcAct + ")执行手动勾单成功");
                }
                else
                {
                    logger.PublishMsg(LogLevel.info, true, "终端用户" + curRemotingServiceUserLoginName + "(" + _newRtgsPI.ProcAdd + "):对ID(清算业务流水号)为" + _id + "的RTGS记录(资金账户为" + _newRtgsPI.ProcAct + ")执行自动勾单成功,本次自动勾单使用了额度值为" + _newRtgsPI.ProcCash.ToString());
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":获取ID(清算业务流水号)为" + _id + "的RTGS勾单信息失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }

        /// <summary>
        /// 修改RTGS动态勾单记录
        /// </summary>
        /// <param name="_id">ID号(清算业务流水号)</param>
        /// <param name="_newRtgsPI">需要修改的勾单记录的RTGS动态勾单信息</param>
        public RSERV_ERR_TYPE ModRTGSProcInfoRec(string _id, EtyRTGSProcInfoItem _newRtgsPI)
        {
            // Overwrites the stored record with _newRtgsPI as given, matched on its ID, without
            // restamping the user, address or time the way WriteRTGSProcInfoRec does.
            string curRemotingServiceUserLoginName = getISTClientCallerLoginName();
            try
            {
                UpdateRTGSProcInfoOfSQLiteDB(RTGSPrc_InfoName, _newRtgsPI);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "终端用户" + curRemotingServiceUserLoginName + ":修改了ID(清算业务流水号)为" + _id + "的RTGS勾单信息(勾单类型为" + _newRtgsPI.ProcType + ")失败,原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                return RSERV_ERR_TYPE.DB_Error;
            }
            return RSERV_ERR_TYPE.success;
        }



        #endregion
        #region 数据兼容转换

        /// <summary>
        /// DCOM业务系统在7x24运行状态下进行文件格式改造(即从改DCOM业务系统的初始化函数调用该函数)
        /// 将DCOM凭证数据文件由dat兼容为SQLit数据文件
        /// </summary>
        private static void MigrateInfoRecordsToSQLiteDB()
        {
            // Moves legacy .dat data into today's SQLite tables at startup. Non-deleted voucher
            // rows are inserted in one batch with a plain INSERT, so an ID already present makes
            // the batch fail; RTGS check rows use INSERT OR REPLACE. Each legacy file and its .bak
            // is then renamed to .Migrate or .bak.Migrate by copy and delete, replacing an older
            // copy, so the static constructor won't find them again.
            logger.PublishMsg(LogLevel.info, true, "开始进行数据兼容转换");
            try
            {
                if (System.IO.File.Exists(VoucherFilePath) || System.IO.File.Exists(VoucherFilePath + ".bak"))
                {
                    // Load falls back to .bak on a parse error and yields an empty set when both
                    // files fail; a missing main file throws, which ends the migration in the
                    // handler below.
                    VoucherDataSet curVoucherDataSet = Load(VoucherFilePath);

                    if (curVoucherDataSet.Voucher.Count >= 0)
                    {
                        List<MISAREN.DCOM.Entity.EtyInfoRecord> etyInfoRecords = new List<EtyInfoRecord>();
                        lock (curVoucherDataSet)
                        {
                            foreach (VoucherDataSet.VoucherRow voucherRow in curVoucherDataSet.Voucher.Rows)
                            {
                                if (!voucherRow.deleted)
                                {
                                    EtyInfoRecord etyInfoRecord = VoucherInfo2EtyInfoRecord(VoucherRow2VoucherInfo(voucherRow));
                                    etyInfoRecords.Add(etyInfoRecord);
                                }
                            }
                        }
                        if (etyInfoRecords.Count > 0)
                        {
                            // The static Ex variant is used here because this method is static,
                            // while the logging wrapper is an instance method.
                            AddVoucherInfo2SQLiteDBEx(Voucher_InfoName, etyInfoRecords);
                        }
                        // Copies and then deletes, after removing any older .Migrate file, so an
                        // existing target doesn't make the copy fail.
                        if (System.IO.File.Exists(VoucherFilePath))
                        {
                            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().VoucherUpdateTime = DateTime.Now;
                            if (System.IO.File.Exists(VoucherFilePath + ".Migrate"))
                                System.IO.File.Delete(VoucherFilePath + ".Migrate");
                            System.IO.File.Copy(VoucherFilePath, VoucherFilePath + ".Migrate");
                            System.IO.File.Delete(VoucherFilePath);
                        }
                        if (System.IO.File.Exists(VoucherFilePath + ".bak"))
                        {
                            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().VoucherUpdateTime = DateTime.Now;
                            if (System.IO.File.Exists(VoucherFilePath + ".bak.Migrate"))
                                System.IO.File.Delete(VoucherFilePath + ".bak.Migrate");
                            System.IO.File.Copy(VoucherFilePath + ".bak", VoucherFilePath + ".bak.Migrate");
                            System.IO.File.Delete(VoucherFilePath + ".bak");
                        }

                        curVoucherDataSet.Clear();
                        logger.PublishMsg(LogLevel.info, true, "对Voucher.dat相关文件进行数据转换结束");
                    }

                }

                if (System.IO.File.Exists(RTGSProcFilePath) || System.IO.File.Exists(RTGSProcFilePath + ".bak"))
                {
                    // Only today's legacy RTGS check file (RTGSProcFilePath) is read here; .dat
                    // files of other days are not touched.
                    RTGSProcInfoDS histRTGSProcInfo = LoadRTGSProcInfoFile(RTGSProcFilePath);

                    if (histRTGSProcInfo.RTGSProcInfo.Count >= 0)
                    {
                        List<EtyRTGSProcInfoItem> histRTGSProcInfoList = new List<EtyRTGSProcInfoItem>();
                        lock (histRTGSProcInfo)
                        {
                            foreach (RTGSProcInfoDS.RTGSProcInfoRow rIRow in histRTGSProcInfo.RTGSProcInfo.Rows)
                            {
                                EtyRTGSProcInfoItem ert = RTGSProcInfoRow2RTGSProcInfoItem(rIRow);
                                histRTGSProcInfoList.Add(ert);
                            }
                        }

                        if (histRTGSProcInfoList.Count > 0)
                        {
                            // INSERT OR REPLACE means a rerun over rows already copied overwrites
                            // them instead of failing.
                            AddRTGSProcInfo2SQLiteDB(RTGSPrc_InfoName, histRTGSProcInfoList);
                        }

                        if (System.IO.File.Exists(RTGSProcFilePath))
                        {
                            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().RtgsProcUpdateTime = DateTime.Now;
                            if (System.IO.File.Exists(RTGSProcFilePath + ".Migrate"))
                                System.IO.File.Delete(RTGSProcFilePath + ".Migrate");
                            System.IO.File.Copy(RTGSProcFilePath, RTGSProcFilePath + ".Migrate");
                            System.IO.File.Delete(RTGSProcFilePath);
                        }
                        if (System.IO.File.Exists(RTGSProcFilePath + ".bak"))
                        {
                            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().RtgsProcUpdateTime = DateTime.Now;
                            if (System.IO.File.Exists(RTGSProcFilePath + ".bak.Migrate"))
                                System.IO.File.Delete(RTGSProcFilePath + ".bak.Migrate");
                            System.IO.File.Copy(RTGSProcFilePath + ".bak", RTGSProcFilePath + ".bak.Migrate");
                            System.IO.File.Delete(RTGSProcFilePath + ".bak");
                        }

                        histRTGSProcInfo.Clear();
                        logger.PublishMsg(LogLevel.info, true, "对RTGSProc.dat相关文件进行数据转换结束");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "数据兼容性转换失败，原因:" + ex.Message + "(" + ex.Message + "类型异常)位置:" + ex.StackTrace);
            }
        }

        #endregion

    }
}

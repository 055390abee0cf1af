/*
 * Implements the paged SQLite queries of the remotable business object. Every public method first
 * checks the paging arguments. It then maps a business name plus a file or business-type
 * identifier to a database prefix and table name. If that prefix is not registered in the shared
 * DBFlNmPrfx2DBConnectString map, it reports zero totals; otherwise it runs a COUNT(*) and, for
 * list methods, a LIMIT-paged SELECT whose rows become EtyInfoRecord or EtyBizRecord objects.
 * Overloads without an identifier take it from the BizTp='…' test in the where clause, or query
 * the FGSA_BizTp, FGSB_BizTp and FGSC_BizTp tables in turn. Exceptions are logged and reported as
 * RSERV_INVALID_UNKNOWN with -1 totals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Xml.XPath;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.Compatibility;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.Common;
using MISAREN.Log;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.XMLStreamUI;

using System.Data.SQLite;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Http;
namespace MISAREN.DCOM.ISTBIZ
{
    /// <summary>
    /// 管理业务应用层
    /// </summary>
    public partial class ISTManageBIZ : MarshalByRefObject, MISAREN.DCOM.Remoting.IBIZ
    {
        #region 静态方法
        /// <summary>
        /// 处理序列化 JSON 字段时间表达式！
        /// 注意：  SQLITE 库查询返回的数据 不是DateTime对象，而是类似于 01/01/0001 00:00:00 表达式
        /// 我们对SQLITE 返回的数据的取时间结果集操作时，不好操作
        /// 当我们采用反序列化，返回时间格式为 /Date(62135596800000+0800)/ 指定奇怪日期格式
        /// 实体上应用 MISAREN.DCOM.Entity.HelpTool.ObjectToJSONString(FJYInfo)方法进行序列化时 ，无法很好把奇怪日期格式 转化指定格式化字符串，到时 客户端要减半天
        /// 我们认为 奇怪日期格式 转化指定格式化字符串，只有 “Date” 值 差异， “Time” 值 相同 且都为'00:00:000',年月日则差异
        /// 存储时间当 为 初始化值  要 赋 SqlDateTime.MinValue
        /// </summary>
        /// <param name="_withFJYInfo"></param>
        private static void ConformDateTimeDefaultValue2JSON(ref FJYInfo _withFJYInfo)
        {
            // The argument is taken by ref, so the caller's variable sees the changes whether
            // FJYInfo is a class or a struct. Each of the six date fields still at
            // DateTime.MinValue (0001-01-01, the default of an unset DateTime) is replaced by
            // SqlDateTime.MinValue (1753-01-01). Any other value is kept as is, so a real
            // 2020-05-01 date passes through unchanged.
            _withFJYInfo.GenerateDate = _withFJYInfo.GenerateDate == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withFJYInfo.GenerateDate;
            _withFJYInfo.CheckTime = _withFJYInfo.CheckTime == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withFJYInfo.CheckTime;
            _withFJYInfo.AuthTime = _withFJYInfo.AuthTime == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withFJYInfo.AuthTime;
            _withFJYInfo.SendTime = _withFJYInfo.SendTime == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withFJYInfo.SendTime;
            _withFJYInfo.FrDt = _withFJYInfo.FrDt == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withFJYInfo.FrDt;
            _withFJYInfo.ToDt = _withFJYInfo.ToDt == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withFJYInfo.ToDt;
        }
        /// <summary>
        /// 处理序列化 JSON 字段时间表达式！
        /// 注意：  SQLITE 库查询返回的数据 不是DateTime对象
        /// 存储时间当 为 初始化值  要 赋 SqlDateTime.MinValue
        /// </summary>
        /// <param name="_withGGTInfo"></param>
        private static void ConformDateTimeDefaultValue2JSON(ref GGTInfo _withGGTInfo)
        {
            // Same replacement as the FJYInfo overload, but only for the four date fields GGTInfo
            // has here; there is no FrDt or ToDt step. A field at DateTime.MinValue becomes
            // SqlDateTime.MinValue, and every other value stays.
            _withGGTInfo.GenerateDate = _withGGTInfo.GenerateDate == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withGGTInfo.GenerateDate;
            _withGGTInfo.CheckTime = _withGGTInfo.CheckTime == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withGGTInfo.CheckTime;
            _withGGTInfo.AuthTime = _withGGTInfo.AuthTime == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withGGTInfo.AuthTime;
            _withGGTInfo.SendTime = _withGGTInfo.SendTime == DateTime.MinValue ? (DateTime)SqlDateTime.MinValue : _withGGTInfo.SendTime;
        }

        /// <summary>
        /// 生成信息记录对象
        /// </summary>
        /// <param name="_bySQLiteDataReader"></param>
        /// <returns></returns>
        private static EtyInfoRecord GenerateEtyInfoRecord(ref SQLiteDataReader _bySQLiteDataReader, string _bizName)
        {
            // Builds one EtyInfoRecord from the reader's current row, so the caller must already
            // have called Read() and got true. Every named column must exist in the result set, or
            // the indexer or GetOrdinal throws and the caller's catch turns that into
            // RSERV_INVALID_UNKNOWN.
            EtyInfoRecord etyInfoRecord = new EtyInfoRecord();
            etyInfoRecord.ID = Convert.ToInt32(_bySQLiteDataReader["ID"]);
            etyInfoRecord.OrdrID = Convert.ToString(_bySQLiteDataReader["ClientOrderID"]);
            etyInfoRecord.OrgnlOrdrID = Convert.ToString(_bySQLiteDataReader["OrgnlClientOrderID"]);
            // GroupID and State go through Convert.ToInt16, so a stored value outside the short
            // range (-32768 to 32767) raises OverflowException.
            etyInfoRecord.GroupID = Convert.ToInt16(_bySQLiteDataReader["GroupID"]);
            etyInfoRecord.BizTp = Convert.ToString(_bySQLiteDataReader["BizTp"]);
            etyInfoRecord.InstrTp = Convert.ToString(_bySQLiteDataReader["InstrTp"]);
            etyInfoRecord.State = Convert.ToInt16(_bySQLiteDataReader["State"]);
            etyInfoRecord.ResultCode = Convert.ToString(_bySQLiteDataReader["ResultCode"]);
            etyInfoRecord.CheckField = Convert.ToString(_bySQLiteDataReader["CheckField"]);
            // The Data column decides the source of the record body: a non-NULL Data is used as
            // text, while a NULL Data sends the method to the binary OldData column.
            bool isNew = !(_bySQLiteDataReader.IsDBNull(_bySQLiteDataReader.GetOrdinal("Data")));
            if (!isNew)
            {
                // OldData is cast straight to byte[], so this branch relies on that column holding
                // a blob whenever Data is NULL.
                byte[] oldDataBytes = (byte[])_bySQLiteDataReader["OldData"];

                // The blob's type is chosen by comparing _bizName with FJY_BizName and
                // GGT_BizName. For any other name neither branch runs, and Data keeps whatever
                // value a new EtyInfoRecord starts with.
                if (FJY_BizName == _bizName)
                {
                    FJYInfo fjyInfo = HelpTool.DeserializeBinary<FJYInfo>(oldDataBytes);
                    // Dates are normalized before serialization, so unset fields reach the JSON as
                    // SqlDateTime.MinValue and not as DateTime.MinValue.
                    ConformDateTimeDefaultValue2JSON(ref fjyInfo);
                    etyInfoRecord.Data = HelpTool.ObjectToJSONString<FJYInfo>(fjyInfo);
                }
                else if (GGT_BizName == _bizName)
                {
                    // Same path as the FJY branch: deserialize the blob as GGTInfo, normalize its
                    // four dates, then store the JSON text in Data.
                    GGTInfo ggtInfo = HelpTool.DeserializeBinary<GGTInfo>(oldDataBytes);
                    ConformDateTimeDefaultValue2JSON(ref ggtInfo);
                    etyInfoRecord.Data = HelpTool.ObjectToJSONString<GGTInfo>(ggtInfo);
                }
            }
            else
            {
                // Data is not NULL here, so its value is taken directly as the record's string
                // body without any deserialization.
                etyInfoRecord.Data = Convert.ToString(_bySQLiteDataReader["Data"]);
            }
            etyInfoRecord.BYZD = Convert.ToString(_bySQLiteDataReader["BYZD"]);
            return etyInfoRecord;
        }

        /// <summary>
        /// 从 _sqlStatement 资料中 提取业务资料类型 串，
        /// 必须以 BizTp='GGT' 或 BizTp='FJY' 存在
        /// </summary>
        /// <param name="_sqlStatement">SQL 资料，SQLSERVER 或 SQLSITE 适用</param>
        /// <returns>返回 GGT 或 FJY，如果_sqlStatement 中 没有 ''BizTp='XXX''表达式 返回 null</returns>
        private string ExtractBizType(string _sqlStatement)
        {
            // Only the first BizTp=' marker counts. For "(GroupID=21) AND BizTp='GGT'" the text
            // after the marker is "GGT'"; the first quote in it is at index 3, so "GGT" is
            // returned.
            string iniMatchPtn = @"BizTp='";
            int idx = _sqlStatement.IndexOf(iniMatchPtn);
            // The match is exact and case-sensitive, so "bizTp='GGT'" or "BizTp = 'GGT'" finds no
            // marker and gives null.
            if (-1 == idx)
            {
                return null;
            }
            // Keeps everything after the marker, the same as Substring(idx + iniMatchPtn.Length).
            string endToReplaced = _sqlStatement.Substring(idx + iniMatchPtn.Length, _sqlStatement.Length - idx - iniMatchPtn.Length);
            idx = endToReplaced.IndexOf('\'');

            // A marker with no closing quote after it, as in "BizTp='GGT", also gives null.
            if (-1 == idx)
            {
                return null;
            }
            // "BizTp=''" yields an empty string, which the callers reject through
            // string.IsNullOrEmpty just as they reject null.
            return endToReplaced.Substring(0, idx);
        }

        /// <summary>
        /// 分页取信息记录列表，操作信息记录表
        /// </summary>
        /// <param name="_bizName">传入 信息 业务名称，不能为NULL 或 字符串空格 或 业务资料名称非法，当业务名称非法，返回 DVP.Config.RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID(15)</param>
        /// <param name="_fileIdentifier">传入信息文件名称标识，广告通是 GGT,附件通是 FJY，
        /// 当业务名称为GGT 或 FJY 时，依据它生成数据库结果名如GGT.3851828177119232.SQLITE.db/GGT.3851828177119232.SQLITE.db或 FJY.7443134136185344.SQLITE.db /FJY.7443134136185344.SQLITE.db 并打开，生成表明，这是操作 广告/附件 数据表</param>
        /// <param name="_whereClause">传入查询条件，比如 ((GroupID=21) OR (GroupID=19)) And (state>=6) And (state<=9) Order By GroupID，即传入表达式</param>
        /// <param name="_page">传入期望获取的页码，页码范围 [0,N) ,例如，_page=1 意味着期望获取第2页的记录列表</param>
        /// <param name="_offset">传入期望获取分页条数限定</param>
        /// <param name="_totalpage">输出 ： 返回传入条件所获得的资料总页数</param>
        /// <param name="_totalRec">输出 ： 返回传入条件所获得的资料总记录数目</param>
        /// <param name="_bizRecList">返回传入条件所获得的信息业务记录列表</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier, string _whereClause, int _page, int _offset,
            out int _totalpage, out int _totalRec, out List<EtyInfoRecord> _bizRecList)
        {
            // #0 初始化返回 数据
            _bizRecList = new List<EtyInfoRecord>();

            //         _page & _offset Condition not OK
            if (0 >= _offset || // because _totalpage > _page condition will error while _offset==0
                0 > _page)
            {
                // Invalid paging returns before any database work. An _offset of 0 is refused here
                // because it is later used as a divisor and as the LIMIT count.
                _totalpage = 0;
                _totalRec = 0;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }

            // #1 转换 数据库文件名前缀 和 数据表名
            string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
            // The prefix selects the SQLite database and tableName selects the table in it. Both
            // come from _bizName with _fileIdentifier, and the two must match the names used when
            // the database was registered.
            string tableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);
            try
            {
                // #2 判定数据库文件名是否存储，如果不存在，直接返回 0

                lock (DBFlNmPrfx2DBConnectString)
                {
                    // The map is shared, so it is read under its own lock. The lock covers only
                    // this lookup, not the queries below. An unregistered prefix means no database
                    // exists for this business and identifier, so the call succeeds with zero
                    // totals and an empty list, and no file is opened.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        _totalpage = 0;
                        _totalRec = 0;
                        return RSERV_ERR_TYPE.RSERV_OK;
                    }
                }
                // #4  SELECT COUNT 条目 数 来 获取 记录总数
                SQLiteConnection conn = OpenSQLiteConnection(dbFileNamePrefix);
                string sqlSQLite = "";
                // #A -- 生成  SELECT COUNT ，以获取记录综述
                SQLiteCommand Command = new SQLiteCommand();
                Command.Connection = conn;
                // _whereClause is appended verbatim after WHERE, so it must be a complete SQLite
                // boolean expression written against this table's columns.
                sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE " + _whereClause;
                Command.CommandText = sqlSQLite;
                int recordsAffected = Command.ExecuteNonQuery();
                SQLiteDataReader sqldataread = Command.ExecuteReader();
                // COUNT(*) yields exactly one row, so the -1 stays only if no row can be read.
                _totalRec = -1;
                if (sqldataread.Read())
                {
                    _totalRec = Convert.ToInt32(sqldataread["dc"]);
                }
                // Pages are rounded up: 23 records with _offset 10 gives 23 % 10 = 3, then 23 / 10
                // + 1 = 3 pages. With 20 records, 20 % 10 = 0 gives 2 pages, and 0 records gives 0
                // pages.
                if (0 != (_totalRec % _offset))
                {
                    _totalpage = (_totalRec / _offset) + 1;
                }
                else
                {
                    _totalpage = (_totalRec / _offset);
                }
                // The count reader is closed before the same Command runs the second query,
                // because a command's connection serves one open reader at a time.
                sqldataread.Close();
                // #B -- 生成  SELECT 的 条目
                sqlSQLite = "SELECT * FROM " + tableName + "  WHERE " + _whereClause + " " + OrderByIDClause + " LIMIT " + _page * _offset + "," + _offset;
                Command.CommandText = sqlSQLite;
                SQLiteDataReader sqldatareader = Command.ExecuteReader();
                // Each row read becomes one EtyInfoRecord, added in query order, so the list holds
                // at most _offset records.
                while (sqldatareader.Read())
                {
                    // 1.传入 当前 广告通 或 附件通
                    // 2.生成 EtyBizRecord 对象
                    EtyInfoRecord record = GenerateEtyInfoRecord(ref sqldatareader, _bizName);
                    // 3.收集 EtyBizRecord 对象
                    _bizRecList.Add(record);
                }
                // Both readers are closed before the connection. This method closes and disposes
                // the connection it received from OpenSQLiteConnection.
                sqldatareader.Close();
                sqldataread.Close();

                conn.Close();

                sqldataread.Dispose();
                sqldatareader.Dispose();
                Command.Dispose();
                conn.Dispose();
                return RSERV_ERR_TYPE.RSERV_OK;
            }
            catch (Exception ex)
            {
                // The log text carries the exception message, type and stack trace. Both totals
                // become -1, and _bizRecList keeps any records added before the failure because it
                // was created at the start.
                logger.PublishMsg(LogLevel.ERROR, "获取分页记录数据(GetInfoRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _totalpage = -1;
                _totalRec = -1;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
        }
        /// <summary>
        /// Builds one EtyBizRecord from the current row, or returns null when OldData is NULL. Data
        /// holds the raw OldData bytes without deserialization, and the other fields come from the
        /// columns named below.
        /// </summary>
        private static EtyBizRecord GenerateEtyBizRecord(ref SQLiteDataReader _bySQLiteDataReader, string _bizName)
        {
            EtyBizRecord etyBizRecord = null;
            int iOrdinal = _bySQLiteDataReader.GetOrdinal("OldData");
            if (!_bySQLiteDataReader.IsDBNull(iOrdinal))
            {
                etyBizRecord = new EtyBizRecord();
                // The blob is copied as read: no date normalization or JSON step runs here, unlike
                // GenerateEtyInfoRecord.
                etyBizRecord.Data = (byte[])_bySQLiteDataReader["OldData"];
                etyBizRecord.ID = Convert.ToInt32(_bySQLiteDataReader["ID"]);
                etyBizRecord.ClntOrdrID = Convert.ToString(_bySQLiteDataReader["ClientOrderID"]);
                etyBizRecord.GroupID = Convert.ToInt16(_bySQLiteDataReader["GroupID"]);
                etyBizRecord.BizTp = Convert.ToString(_bySQLiteDataReader["BizTp"]);
                etyBizRecord.InstrTp = Convert.ToString(_bySQLiteDataReader["InstrTp"]);
                // State is converted with Convert.ToInt16, so a value outside the short range
                // throws, and the caller's catch handles it.
                etyBizRecord.State = Convert.ToInt16(_bySQLiteDataReader["State"]);
                etyBizRecord.ResultCode = Convert.ToString(_bySQLiteDataReader["ResultCode"]);
            }
            return etyBizRecord;
        }

        /// <summary>
        /// 判定复合结果的SQLITE WHERE 表达式 是否是 包含 传统签发 交柜类信息
        /// </summary>
        /// <param name="_sqlStatement"></param>
        /// <returns></returns>
        private bool IsDVPBizTp(string _sqlStatement)
        {
            // Returns true when the clause has no BizTp=' marker or has more than one.
            // "BizTp='FGSA'" gives false, "BizTp='FGSA' OR BizTp='FGSB'" gives true, and
            // "GroupID=21" gives true.
            string iniMatchPtn = @"BizTp='";
            int idx = _sqlStatement.IndexOf(iniMatchPtn);
            if (-1 == idx)
            {
                return true;
            }
            // If the first and last positions of the marker differ, the clause tests BizTp at
            // least twice, so it is not tied to one table.
            int idxLast = _sqlStatement.LastIndexOf(iniMatchPtn);
            if (idx != idxLast)
            {
                return true;
            }
            // Exactly one marker: the caller can take the single table name from the clause with
            // ExtractBizType.
            return false;
        }

        #endregion

        #region IBIZ 成员

        /// <summary>
        /// 分页取单个文件的 营业报文 记录列表
        /// 这个方式 极 有用，知道 文件名 情况下，用这个会 节省 客户端资源
        /// 提供传统签发专用接口，避免隐性知道通 签发的资料结果（2011v3.07.01 重构之前的方式）
        /// 在原先的方式，是 客户端用户会显示 知道了 必须 知道 BizTp='XXX' 的 'XXX' 值 ，这种资料在重构后结果中，已经不知道 分组到哪个文件中
        /// 客户端打开SQLITE 数据库资料的方式 ，与下面最近似，所不同 ；下面的方式，是 结合 签发的各种业务类型，别列出来，而不是一次性 列 所有的交柜类型
        /// </summary>
        /// <param name="_bizName">传入 信息 业务名称，不能为NULL 或 字符串空格 或 业务资料名称非法，当业务名称非法，返回 DVP.Config.RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID(15)</param>
        /// <param name="_fileIdentifier">传入信息文件名称标识，广告通是 GGT,附件通是 FJY，
        /// 当业务名称为GGT 或 FJY 时，依据它生成数据库结果名如GGT.3851828177119232.SQLITE.db/GGT.3851828177119232.SQLITE.db或 FJY.7443134136185344.SQLITE.db /FJY.7443134136185344.SQLITE.db 并打开，生成表明，这是操作 广告/附件 数据表</param>
        /// <param name="_whereClause">传入查询条件，比如 ((GroupID=21) OR (GroupID=19)) And (state>=6) And (state<=9) Order By GroupID，即传入表达式</param>
        /// <param name="_page">传入期望获取的页码，页码范围 [0,N) ,例如，_page=1 意味着期望获取第2页的记录列表</param>
        /// <param name="_offset">传入期望获取分页条数限定</param>
        /// <param name="_totalpage">输出 ： 返回传入条件所获得的资料总页数</param>
        /// <param name="_totalRec">输出 ： 返回传入条件所获得的资料总记录数目</param>
        /// <param name="_bizRecList">返回传入条件所获得的 PBOC 业务记录列表</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _fileIdentifier, string _whereClause,
                                            int _page, int _offset, out int _totalpage, out int _totalRec,
                                            out List<EtyBizRecord> _bizRecList)
        {
            // #0 初始化返回 数据
            _bizRecList = new List<EtyBizRecord>();

            //         _page & _offset Condition not OK
            if (0 >= _offset || // because _totalpage > _page condition will error while _offset==0
                0 > _page)
            {
                // Same paging check as the info-record list: _offset must be positive and _page
                // must not be negative, or nothing is queried.
                _totalpage = 0;
                _totalRec = 0;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }

            // #1 转换 数据库文件名前缀 和 数据表名
            string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
            // Here _fileIdentifier works as the business type, such as FGSA_BizTp, and picks both
            // the database prefix and the table.
            string tableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);
            try
            {
                // #2 判定数据库文件名是否存储，如果不存在，直接返回 0

                lock (DBFlNmPrfx2DBConnectString)
                {
                    // An unregistered prefix means this business type has no database yet, so the
                    // call reports zero records as success. The three-table overload relies on
                    // this when one of its tables does not exist.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        _totalpage = 0;
                        _totalRec = 0;
                        return RSERV_ERR_TYPE.RSERV_OK;
                    }
                }
                // #4  SELECT COUNT 条目 数 来 获取 记录总数
                SQLiteConnection conn = OpenSQLiteConnection(dbFileNamePrefix);
                string sqlSQLite = "";
                // #A -- 生成  SELECT COUNT ，以获取记录综述
                SQLiteCommand Command = new SQLiteCommand();
                Command.Connection = conn;
                // The count covers every row matching _whereClause, including rows whose OldData
                // is NULL, which the record builder later skips.
                sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE " + _whereClause;
                Command.CommandText = sqlSQLite;
                int recordsAffected = Command.ExecuteNonQuery();
                SQLiteDataReader sqldataread = Command.ExecuteReader();
                _totalRec = -1;
                if (sqldataread.Read())
                {
                    _totalRec = Convert.ToInt32(sqldataread["dc"]);
                }
                // Same round-up as above: 7 records with _offset 5 gives 2 pages, and 5 records
                // gives 1 page.
                if (0 != (_totalRec % _offset))
                {
                    _totalpage = (_totalRec / _offset) + 1;
                }
                else
                {
                    _totalpage = (_totalRec / _offset);
                }
                sqldataread.Close();

                // Same LIMIT paging as the info query: _page 0 with _offset 50 gives "LIMIT 0,50".
                sqlSQLite = "SELECT * FROM " + tableName + "  WHERE " + _whereClause + " " + OrderByIDClause + " LIMIT " + _page * _offset + "," + _offset;
                Command.CommandText = sqlSQLite;
                SQLiteDataReader sqldatareader = Command.ExecuteReader();
                while (sqldatareader.Read())
                {

                    // 1.传入 当前 广告通 或 附件通
                    // 2.生成 EtyBizRecord 对象
                    EtyBizRecord record = GenerateEtyBizRecord(ref sqldatareader, _bizName);
                    // 3.收集 EtyBizRecord 对象
                    if (null != record)
                    {
                        // Rows with NULL OldData yield null and are dropped, so a page can hold
                        // fewer than _offset records, and the list size can differ from what
                        // _totalRec implies.
                        _bizRecList.Add(record);
                    }
                }
                sqldatareader.Close();
                sqldataread.Close();

                // The connection is closed and then disposed, and the readers and command are
                // disposed after it, all before the success return.
                conn.Close();

                sqldataread.Dispose();
                sqldatareader.Dispose();
                Command.Dispose();
                conn.Dispose();
                return RSERV_ERR_TYPE.RSERV_OK;
            }
            catch (Exception ex)
            {
                // On any exception the totals are -1, and the list holds whatever rows were added
                // before the failure.
                logger.PublishMsg(LogLevel.ERROR, "获取分页记录数据(GetBizRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _totalpage = -1;
                _totalRec = -1;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
        }

        /// <summary>
        /// 分页取单个文件的 市场机构报文 记录列表
        /// 只提供 交柜类 专用接口，避免隐性知道通 签发的资料结果（历史版本的方式）
        /// 在原先的方式，是 客户端用户会显示 知道了 必须 知道 BizTp='XXX' 的 'XXX' 值 ，这种资料在重构后结果中，已经不知道 分组到哪个文件中
        /// 客户端打开SQLITE 数据库资料的方式 ，与下面最近似，所不同 ；下面的方式，是 结合 签发的各种业务类型，别列出来，而不是一次性 列 所有的交柜类型
        /// </summary>
        /// <param name="_bizName">传入 PBOC 业务名称，不能为NULL 或 字符串空格 或 业务资料名称非法，当业务名称非法，返回 DVP.Config.RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID(15)</param>
        /// <param name="_whereClause">传入查询条件，比如 ((GroupID=21) OR (GroupID=19)) And (state>=6) And (state<=9) Order By GroupID，即传入表达式</param>
        /// <param name="_page">传入期望获取的页码，页码范围 [0,N) ,例如，_page=1 意味着期望获取第2页的记录列表</param>
        /// <param name="_offset">传入期望获取分页条数限定</param>
        /// <param name="_totalpage">输出 ： 返回传入条件所获得的资料总页数</param>
        /// <param name="_totalRec">输出 ： 返回传入条件所获得的资料总记录数目</param>
        /// <param name="_bizRecList">返回传入条件所获得的 非 PBOC 业务记录列表</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _whereClause,
                                            int _page, int _offset, out int _totalpage, out int _totalRec,
                                            out List<EtyBizRecord> _bizRecList)
        {
            // #0 初始化返回 数据
            _bizRecList = new List<EtyBizRecord>();
            // _totalRec starts at 0 because the three-table branch adds each table's count to it.
            _totalRec = 0;
            // A clause with no BizTp test, or with several, is run against each of the three
            // business-type tables in turn. A clause with exactly one BizTp test goes to its own
            // table.
            if (IsDVPBizTp(_whereClause))
            {
                List<EtyBizRecord> bizRecListPart;
                int totalRelerPart = -1;
                // Each call gets the same _whereClause, _page and _offset, so paging applies
                // within each table on its own. A single page can then hold up to three times
                // _offset records, in FGSA, FGSB, FGSC order.
                RSERV_ERR_TYPE invokey = GetBizRecordListOfPage(_bizName, FGSA_BizTp, _whereClause, _page, _offset, out _totalpage, out totalRelerPart, out bizRecListPart);
                // The first failing table stops the loop and returns its code. Records and counts
                // from earlier tables stay in _bizRecList and _totalRec.
                if (RSERV_ERR_TYPE.RSERV_OK != invokey)
                {
                    return invokey;
                }
                // For example, 12, 0 and 5 matching rows in the three tables give a _totalRec of
                // 17.
                _totalRec += totalRelerPart;
                _bizRecList.AddRange(bizRecListPart);

                // The same clause is reused on the second table. A BizTp test in it that names
                // another table's type simply matches no rows here.
                invokey = GetBizRecordListOfPage(_bizName, FGSB_BizTp, _whereClause, _page, _offset, out _totalpage, out totalRelerPart, out bizRecListPart);
                if (RSERV_ERR_TYPE.RSERV_OK != invokey)
                {
                    return invokey;
                }
                _totalRec += totalRelerPart;
                _bizRecList.AddRange(bizRecListPart);

                // Third and last table. Its result is merged the same way as the first two before
                // success is returned.
                invokey = GetBizRecordListOfPage(_bizName, FGSC_BizTp, _whereClause, _page, _offset, out _totalpage, out totalRelerPart, out bizRecListPart);
                if (RSERV_ERR_TYPE.RSERV_OK != invokey)
                {
                    return invokey;
                }

                _totalRec += totalRelerPart;
                _bizRecList.AddRange(bizRecListPart);
                // Success is returned only after all three tables have answered without error.
                return RSERV_ERR_TYPE.RSERV_OK;
            }
            else
            {
                // Exactly one BizTp test exists here, so the quoted value both names the table and
                // stays as a filter in the clause.
                string bizIdentier = ExtractBizType(_whereClause);
                // A null or empty value, as in "BizTp=''" or a missing closing quote, is rejected
                // before any database is opened.
                if (string.IsNullOrEmpty(bizIdentier))
                {
                    _totalpage = 0;
                    _totalRec = 0;
                    return RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID;
                }
                else
                {
                    // Delegates to the file-identifier overload, whose outputs and return code
                    // pass straight through.
                    return GetBizRecordListOfPage(_bizName, bizIdentier, _whereClause, _page, _offset, out _totalpage, out _totalRec, out _bizRecList);
                }
            }
        }

        /// <summary>
        /// 分页取信息记录的数目，信息记录表：广告通或附件通
        /// </summary>
        /// <param name="_bizName">传入 信息 业务名称，不能为NULL 或 字符串空格 或 业务资料名称非法，当业务名称非法，返回 DVP.Config.RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID(15)</param>
        /// <param name="_fileIdentifier">传入信息文件名称标识，广告通是 GGT,附件通是 FJY，
        /// 当业务名称为GGT 或 FJY 时，依据它生成数据库结果名如GGT.3851828177119232.SQLITE.db/GGT.3851828177119232.SQLITE.db或 FJY.7443134136185344.SQLITE.db /FJY.7443134136185344.SQLITE.db 并打开，生成表明，这是操作 广告/附件 数据表</param>
        /// <param name="_whereClause">传入查询条件，比如 ((GroupID=21) OR (GroupID=19)) And (state>=6) And (state<=9) Order By GroupID，即传入表达式</param>
        /// <param name="_page">传入期望获取的页码，页码范围 [0,N) ,例如，_page=1 意味着期望获取第2页的记录列表</param>
        /// <param name="_offset">传入期望获取分页条数限定</param>
        /// <param name="_totalpage">输出 ： 返回传入条件所获得的资料总页数</param>
        /// <param name="_totalRec">输出 ： 返回传入条件所获得的资料总记录数目</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier,
                                                      string _whereClause, int _page, int _offset,
                                                      out int _totalpage, out int _totalRec)
        {
            // Count-only variant: same validation, lookup and COUNT query as the list version, but
            // it reads no records.
            if (0 >= _offset || // because _totalpage > _page condition will error while _offset==0
                0 > _page)
            {
                _totalpage = 0;
                _totalRec = 0;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
            // #1 转换 数据库文件名前缀 和 数据表名
            string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
            string tableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);
            try
            {
                // #2 判定数据库文件名是否存储，如果不存在，直接返回 0
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // An unregistered prefix gives success with zero pages and zero records,
                    // without opening a database.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        _totalpage = 0;
                        _totalRec = 0;
                        return RSERV_ERR_TYPE.RSERV_OK;
                    }
                }
                // #4  SELECT COUNT 条目 数 来 获取 记录总数
                SQLiteConnection conn = OpenSQLiteConnection(dbFileNamePrefix);
                string sqlSQLite = "";
                // #A -- 生成  SELECT COUNT ，以获取记录综述
                SQLiteCommand Command = new SQLiteCommand();
                Command.Connection = conn;
                // Only the count runs here. The paged SELECT of the list overload is left out, so
                // _page is used only in the argument check.
                sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE " + _whereClause;
                Command.CommandText = sqlSQLite;
                int recordsAffected = Command.ExecuteNonQuery();
                SQLiteDataReader sqldataread = Command.ExecuteReader();
                _totalRec = -1;
                if (sqldataread.Read())
                {
                    _totalRec = Convert.ToInt32(sqldataread["dc"]);
                }
                // 计算总页数
                if (0 != (_totalRec % _offset))
                {
                    // Round-up example: 101 records at _offset 20 gives 101 / 20 + 1 = 6 pages.
                    _totalpage = (_totalRec / _offset) + 1;
                }
                else
                {
                    _totalpage = (_totalRec / _offset);
                }
                sqldataread.Close();

                conn.Close();

                sqldataread.Dispose();
                Command.Dispose();
                conn.Dispose();
                return RSERV_ERR_TYPE.RSERV_OK;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, "获取分页记录数据(GetInfoRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _totalpage = -1;
                _totalRec = -1;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
        }

        /// <summary>
        /// 分页取指定资料的记录个数，操作市场机构业务报文资料
        /// 只提供 交柜类 专用接口，避免隐性知道通 签发的资料结果（历史版本的方式）
        /// </summary>
        /// <param name="_bizName">传入 PBOC 业务名称，不能为NULL 或 字符串空格 或 业务资料名称非法，当业务名称非法，返回 DVP.Config.RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID(15)</param>
        /// <param name="_whereClause">传入查询条件，比如 ((GroupID=21) OR (GroupID=19)) And (state>=6) And (state<=9) Order By GroupID，即传入表达式</param>
        /// <param name="_page">传入期望获取的页码，页码范围 [0,N) ,例如，_page=1 意味着期望获取第2页的记录列表</param>
        /// <param name="_offset">传入期望获取分页条数限定</param>
        /// <param name="_totalpage">输出 ： 返回传入条件所获得的资料总页数</param>
        /// <param name="_totalRec">输出 ： 返回传入条件所获得的资料总记录数目</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _whereClause,
                                              int _page, int _offset, out int _totalpage, out int _totalRec)
        {
            // The business type is taken before the paging check, so a clause without a usable
            // BizTp='…' gives RSERV_BIZ_NAME_IS_INVALID even when _offset or _page is also
            // invalid.
            string bizIdentier = ExtractBizType(_whereClause);
            if (string.IsNullOrEmpty(bizIdentier))
            {
                _totalpage = 0;
                _totalRec = 0;
                return RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID;
            }
            if (0 >= _offset || // because _totalpage > _page condition will error while _offset==0
                0 > _page)
            {
                // Reached only when a business type was found; bad paging then gives
                // RSERV_INVALID_UNKNOWN with zero totals.
                _totalpage = 0;
                _totalRec = 0;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
            // #1 转换 数据库文件名前缀 和 数据表名
            string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, bizIdentier);
            // The table is the one named inside the clause's single BizTp test, so "BizTp='FGSB'"
            // counts in the FGSB table.
            string tableName = ConvertBizName2DBTableName(_bizName, bizIdentier);
            try
            {
                // #2 判定数据库文件名是否存储，如果不存在，直接返回 0
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // No registered database for that type counts as zero records, returned as
                    // success.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        _totalpage = 0;
                        _totalRec = 0;
                        return RSERV_ERR_TYPE.RSERV_OK;
                    }
                }
                // #4  SELECT COUNT 条目 数 来 获取 记录总数
                SQLiteConnection conn = OpenSQLiteConnection(dbFileNamePrefix);
                string sqlSQLite = "";
                // #A -- 生成  SELECT COUNT ，以获取记录综述
                SQLiteCommand Command = new SQLiteCommand();
                Command.Connection = conn;
                // The clause runs unchanged, so its BizTp test also filters rows inside the chosen
                // table.
                sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE " + _whereClause;
                Command.CommandText = sqlSQLite;
                int recordsAffected = Command.ExecuteNonQuery();
                SQLiteDataReader sqldataread = Command.ExecuteReader();
                _totalRec = -1;
                if (sqldataread.Read())
                {
                    _totalRec = Convert.ToInt32(sqldataread["dc"]);
                }
                // 计算总页数
                if (0 != (_totalRec % _offset))
                {
                    _totalpage = (_totalRec / _offset) + 1;
                }
                else
                {
                    // An exact multiple gives no partial page: 40 records at _offset 10 gives 4
                    // pages.
                    _totalpage = (_totalRec / _offset);
                }
                sqldataread.Close();

                conn.Close();

                sqldataread.Dispose();
                Command.Dispose();
                conn.Dispose();
                return RSERV_ERR_TYPE.RSERV_OK;
            }
            catch (Exception ex)
            {
                // Failures are logged with message, type and stack trace, and both totals come
                // back as -1.
                logger.PublishMsg(LogLevel.ERROR, "获取分页记录数据(GetBizRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _totalpage = -1;
                _totalRec = -1;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
        }

        /// <summary>
        /// 分页取信息记录的数目，信息记录表 ：广告通或附件通
        /// 提供 操纵类 专用接口，避免隐性知道通 签发的资料结果（历史版本的方式）
        /// </summary>
        /// <param name="_bizName">传入 信息 业务名称，不能为NULL 或 字符串空格 或 业务资料名称非法，当业务名称非法，返回 DVP.Config.RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID(15)</param>
        /// <param name="_fileIdentifier">传入信息文件名称标识，广告通是 GGT,附件通是 FJY，
        /// 当业务名称为GGT 或 FJY 时，依据它生成数据库结果名如GGT.3851828177119232.SQLITE.db/GGT.3851828177119232.SQLITE.db或 FJY.7443134136185344.SQLITE.db /FJY.7443134136185344.SQLITE.db 并打开，生成表明，这是操作 广告/附件 数据表</param>
        /// <param name="_stateList">传入查询状态列表，</param>
        /// <param name="_groupid">传入查询 _groupid</param>
        /// <param name="_page">传入期望获取的页码，页码范围 [0,N) ,例如，_page=1 意味着期望获取第2页的记录列表</param>
        /// <param name="_offset">传入期望获取分页条数限定</param>
        /// <param name="_totalpage">输出 ： 返回传入条件所获得的资料总页数</param>
        /// <param name="_totalRec">输出 ： 返回传入条件所获得的资料总记录数目</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier,
                                                   List<int> _stateList, string _groupid,
                                                          int _page, int _offset,
                                                          out int _totalpage, out int _totalRec)
        {
            // Count-only variant whose filter is built from a state list, a group and the business
            // type, not from a caller-supplied clause.
            if (0 >= _offset || // because _totalpage > _page condition will error while _offset==0
                0 > _page)
            {
                _totalpage = 0;
                _totalRec = 0;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
            // #1 转换 数据库文件名前缀 和 数据表名
            string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
            string tableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);
            try
            {
                // #2 判定数据库文件名是否存储，如果不存在，直接返回 0
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // As in the other counts, an unregistered database means zero records and
                    // success, and nothing is opened.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        _totalpage = 0;
                        _totalRec = 0;
                        return RSERV_ERR_TYPE.RSERV_OK;
                    }
                }

                SQLiteConnection conn = OpenSQLiteConnection(dbFileNamePrefix);
                string sqlSQLite = "";
                SQLiteCommand Command = new SQLiteCommand();
                Command.Connection = conn;

                // Starts true, meaning the state list becomes part of the WHERE clause; the loop
                // below can switch it off.
                bool needQuerryAddState = true;
                string querryAddedState = "";
                foreach (int replNowStatp in _stateList)
                {
                    // Builds " OR state=3 OR state=7" from the list {3, 7}. Duplicates simply
                    // repeat a term.
                    querryAddedState += " OR state=" + replNowStatp;
                    if (6 == replNowStatp)
                    {
                        // If the list contains the value 6, the state filter is dropped entirely
                        // and the count covers every state for this BizTp and group.
                        needQuerryAddState = false;
                    }
                }
                // Cuts everything up to the first "OR", turning " OR state=3 OR state=7" into "
                // state=3 OR state=7". An empty list leaves no "OR" to find, so Substring throws,
                // and the catch returns -1 totals.
                querryAddedState = querryAddedState.Substring(querryAddedState.IndexOf("OR") + "OR".Length, querryAddedState.Length - querryAddedState.IndexOf("OR") - "OR".Length);


                // #A -- 生成  SELECT COUNT ，以获取记录综述
                if (!needQuerryAddState)
                {
                    // int.Parse on _groupid throws FormatException for non-numeric text such as
                    // "A1". The catch then returns RSERV_INVALID_UNKNOWN with -1 totals.
                    sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE BizTp=@BizTp" + " AND GroupID=" + int.Parse(_groupid);
                }
                else
                {
                    // The state terms are wrapped in parentheses so their ORs do not bind with the
                    // surrounding ANDs, giving "BizTp=@BizTp AND (state=3 OR state=7) AND
                    // GroupID=21".
                    sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE BizTp=@BizTp" + " AND (" + querryAddedState + ")" + " AND GroupID=" + int.Parse(_groupid);
                }
                Command.CommandText = sqlSQLite;
                // @BizTp is bound to _fileIdentifier, so rows must have a BizTp equal to the same
                // identifier that chose the database and table.
                Command.Parameters.AddWithValue("@BizTp", _fileIdentifier);
                int recordsAffected = Command.ExecuteNonQuery();
                SQLiteDataReader sqldataread = Command.ExecuteReader();
                _totalRec = -1;
                if (sqldataread.Read())
                {
                    // COUNT(*) returns one row, so dc holds the matching count and is converted to
                    // int.
                    _totalRec = Convert.ToInt32(sqldataread["dc"]);
                }
                // 计算总页数
                if (0 != (_totalRec % _offset))
                {
                    _totalpage = (_totalRec / _offset) + 1;
                }
                else
                {
                    _totalpage = (_totalRec / _offset);
                }
                sqldataread.Close();

                // The connection is closed and then disposed along with the reader and command.
                conn.Close();

                sqldataread.Dispose();
                Command.Dispose();
                conn.Dispose();
                return RSERV_ERR_TYPE.RSERV_OK;
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.ERROR, "获取分页记录数据(GetBizRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                // Errors, including those from the state string or the group parsing, come back as
                // -1 totals and RSERV_INVALID_UNKNOWN.
                _totalpage = -1;
                _totalRec = -1;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
        }
        /// <summary>
        /// 分页取指定资料的记录个数，操作市场机构业务报文资料
        /// 提供 操纵类 专用接口，避免隐性知道通 签发的资料结果（历史版本的方式）
        /// </summary>
        /// <param name="_bizName">传入 PBOC 业务名称，不能为NULL 或 字符串空格 或 业务资料名称非法，当业务名称非法，返回 DVP.Config.RSERV_ERR_TYPE.RSERV_BIZ_NAME_IS_INVALID(15)</param>
        /// <param name="_bizTp">传入PBOC业务类型，如 FGSA,FGSB,FGSC</param>
        /// <param name="_stateList">传入查询状态列表，</param>
        /// <param name="_groupid">传入查询 _groupid</param>
        /// <param name="_page">传入期望获取的页码，页码范围 [0,N) ,例如，_page=1 意味着期望获取第2页的记录列表</param>
        /// <param name="_offset">传入期望获取分页条数限定</param>
        /// <param name="_totalpage">输出 ： 返回传入条件所获得的资料总页数</param>
        /// <param name="_totalRec">输出 ： 返回传入条件所获得的资料总记录数目</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _bizTp,
                                                     List<int> _stateList, string _groupid,
                                                     int _page, int _offset,
                                                     out int _totalpage, out int _totalRec)
        {
            // Same state-and-group count as the info overload, but aimed at the business-type
            // tables chosen by _bizTp.
            if (0 >= _offset || // because _totalpage > _page condition will error while _offset==0
                0 > _page)
            {
                _totalpage = 0;
                _totalRec = 0;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
            // #1 转换 数据库文件名前缀 和 数据表名
            string dbFileNamePrefix = ConvertBizName2DBFileNamePrefix(_bizName, _bizTp);
            // _bizTp chooses the database prefix and table, and it is also bound as the @BizTp
            // filter below.
            string tableName = ConvertBizName2DBTableName(_bizName, _bizTp);
            try
            {
                // #2 判定数据库文件名是否存储，如果不存在，直接返回 0
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // A type with no registered database counts as zero records and returns
                    // success.
                    if (!DBFlNmPrfx2DBConnectString.ContainsKey(dbFileNamePrefix))
                    {
                        _totalpage = 0;
                        _totalRec = 0;
                        return RSERV_ERR_TYPE.RSERV_OK;
                    }
                }
                // #4  SELECT COUNT 条目 数 来 获取 记录总数
                SQLiteConnection conn = OpenSQLiteConnection(dbFileNamePrefix);
                string sqlSQLite = "";
                SQLiteCommand Command = new SQLiteCommand();
                Command.Connection = conn;


                // True means the listed states filter the count; a 6 in the list clears it below.
                bool needQuerryAddState = true;
                string querryAddedState = "";
                foreach (int replNowStatp in _stateList)
                {
                    // Each list entry adds an " OR state=n" term; for {7, 9} the string becomes "
                    // OR state=7 OR state=9".
                    querryAddedState += " OR state=" + replNowStatp;
                    if (6 == replNowStatp)
                    {
                        // The value 6 anywhere in the list removes the state condition, so every
                        // state in the group is counted.
                        needQuerryAddState = false;
                    }
                }
                // Removes the leading " OR" to leave " state=7 OR state=9". An empty list makes
                // Substring throw, which is caught below.
                querryAddedState = querryAddedState.Substring(querryAddedState.IndexOf("OR") + "OR".Length, querryAddedState.Length - querryAddedState.IndexOf("OR") - "OR".Length);


                // #A -- 生成  SELECT COUNT ，以获取记录综述
                if (!needQuerryAddState)
                {
                    // GroupID is parsed with int.Parse and inserted as a number. Text that is not
                    // an integer throws and ends in the catch.
                    sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE BizTp=@BizTp" + " AND GroupID=" + int.Parse(_groupid);
                }
                else
                {
                    // The parentheses keep the state alternatives grouped, as in "BizTp=@BizTp AND
                    // (state=7 OR state=9) AND GroupID=21".
                    sqlSQLite = "SELECT COUNT(*) as dc  FROM " + tableName + " WHERE BizTp=@BizTp" + " AND (" + querryAddedState + ")" + " AND GroupID=" + int.Parse(_groupid);
                }
                Command.CommandText = sqlSQLite;
                // The business type is passed as a parameter, not joined into the SQL text.
                Command.Parameters.AddWithValue("@BizTp", _bizTp);
                int recordsAffected = Command.ExecuteNonQuery();
                SQLiteDataReader sqldataread = Command.ExecuteReader();
                _totalRec = -1;
                if (sqldataread.Read())
                {
                    _totalRec = Convert.ToInt32(sqldataread["dc"]);
                }
                // 计算总页数
                if (0 != (_totalRec % _offset))
                {
                    // Round-up example: 31 records at _offset 15 gives 31 / 15 + 1 = 3 pages.
                    _totalpage = (_totalRec / _offset) + 1;
                }
                else
                {
                    _totalpage = (_totalRec / _offset);
                }
                sqldataread.Close();

                conn.Close();

                sqldataread.Dispose();
                Command.Dispose();
                conn.Dispose();
                return RSERV_ERR_TYPE.RSERV_OK;
            }
            catch (Exception ex)
            {
                // The log records the exception details, and both outputs become -1 so that
                // callers can tell a failure from an empty result of 0.
                logger.PublishMsg(LogLevel.ERROR, "获取分页记录数据(GetBizRecordListOfPage)失败,原因:" + ex.Message + ",类型:" + ex.GetType().ToString() + ",位置:" + ex.StackTrace);
                _totalpage = -1;
                _totalRec = -1;
                return RSERV_ERR_TYPE.RSERV_INVALID_UNKNOWN;
            }
        }

        #endregion



    }
}

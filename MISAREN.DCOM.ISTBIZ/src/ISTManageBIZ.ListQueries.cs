/*
 * Reads stored records of a business out of per-stream SQLite databases and returns them as
 * EtyInfoRecord or EtyBizRecord lists. Results can be paged, whole, or looked up by ID or by
 * batch, and each comes with an RSERV_ERR_TYPE or int status. Each per-stream query first turns a
 * business name and a stream identifier into a database file prefix and a table name. It then
 * checks the shared DBFlNmPrfx2DBConnectString dictionary, and a prefix missing from it counts as
 * no data rather than as an error. Whole-business methods enumerate that dictionary's keys,
 * recover each stream identifier with ExtractBizTypeFrDBFileNamePrefix, run the per-stream query
 * and merge or group the results. Only the paged methods lock the dictionary, and only around the
 * existence check; rows become entities through GenerateEtyInfoRecord or GenerateEtyBizRecord.
 */
using System;
using System.Data.SQLite;
using System.Runtime.Remoting.Channels;
using MISAREN.Log;

using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.Common;
using System.Collections.Generic;
using System.Net.Sockets;

namespace MISAREN.DCOM.ISTBIZ
{
    /// <summary>
    /// 出报错类
    /// </summary>
    public partial class ISTManageBIZ : MarshalByRefObject,IBIZ
    {
        /// <summary>
        /// Returns one zero-based page of info records for one stream, filtered by BizTp, group and
        /// state list, plus the total matching count and the page count. A non-positive offset or
        /// negative page returns RE_GET_INFOREC_FAILED with an empty list and zero totals. An
        /// unregistered stream returns RE_SUCCESS with the same empty result. Any exception returns
        /// RE_GET_INFOREC_FAILED with both totals set to -1.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier, List<int> _stateList,
            String _groupid, int _page, int _offset, out int _totalpage, out int _totalRec,
            out List<EtyInfoRecord> _infoRecList)
        {
            // All three out values are assigned before any check, so every return path, including
            // the early ones, leaves them set.
            _infoRecList = new List<EtyInfoRecord>();
            _totalpage = 0; 
            _totalRec = 0;
            // Rejecting an offset of zero or below here also keeps the later modulo and division
            // by _offset from dividing by zero.
            if ( _offset <= 0 || _page < 0)
            {
                return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
            }

            //根据源文件名和流名确定数据文件名
            string curDBFlNmPrfx = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
            //根据源文件名、流名、数据文件名确定表名
            string curTableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);
            try
            {
                //判断当前数据是否已经在工厂中
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // Only this existence check runs under the lock on the shared prefix
                    // dictionary; the queries that follow run outside it.
                    bool isBizTypeNotCreated = !DBFlNmPrfx2DBConnectString.ContainsKey(curDBFlNmPrfx);
                    //如果未查询获取到当前数据信息，说明没有记录，则返回空记录
                    if (isBizTypeNotCreated)
                    {
                        _totalpage = 0;
                        _totalRec = 0;

                        return RSERV_ERR_TYPE.RE_SUCCESS;
                    }
                }

                // A new connection per call; on the success path it is closed and disposed before
                // returning.
                SQLiteConnection cnn = OpenSQLiteConnection(curDBFlNmPrfx);
                //获取状态的集合字符串
                String szState = "";
                bool emptyDataFlag = false;
                // Builds one " OR state=n" term per entry, so [1, 3] gives " OR state=1 OR
                // state=3", and records whether 6 is among them.
                foreach (int i in _stateList)
                {
                    szState += (" OR state=" + i);

                    //如果状态中包含空则不需要过滤
                    if (6 == i) emptyDataFlag = true;
                }

                // Drops everything up to and including the first "OR": for " OR state=1 OR
                // state=3" IndexOf gives 1, the kept text starts at index 3 and reads " state=1 OR
                // state=3". With an empty _stateList the string is empty, IndexOf gives -1 and
                // Substring(1, -1) throws, so the call ends in the catch block as a failure.
                szState = szState.Substring(szState.IndexOf("OR") + "OR".Length,
                    (szState.Length - szState.IndexOf("OR") - "OR".Length));
                String szSQL = "";
                // When 6 is in the list, the state condition is left out altogether, so rows of
                // every state in the group are counted and returned, not only the listed ones.
                if (emptyDataFlag)
                {
                    // _groupid goes through int.Parse, so only its numeric value reaches the SQL
                    // text; a null or non-numeric group ID throws and is reported as a failure.
                    szSQL = "SELECT COUNT(*) as dc  FROM " + curTableName + " WHERE BizTp=@BizTp AND GroupID=" + int.Parse(_groupid);
                }
                else
                {
                    szSQL = "SELECT COUNT(*) as dc  FROM " + curTableName + " WHERE BizTp=@BizTp AND (" + szState + ") AND GroupID=" + int.Parse(_groupid);    
                }


                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = cnn;
                cmd.CommandText = szSQL;
                // BizTp is bound as a parameter, with null sent as an empty string; the binding
                // stays on the command and is reused by the page query below.
                cmd.Parameters.AddWithValue("@BizTp", _fileIdentifier ?? "");
                cmd.ExecuteNonQuery();

                SQLiteDataReader reader_totalRec = cmd.ExecuteReader();
                // Remains -1 only if the count query yields no row.
                _totalRec = -1;
                if (reader_totalRec.Read())
                {
                    _totalRec = Convert.ToInt32(reader_totalRec["dc"]);
                }
                // Page count is the record count divided by the page size, rounded up: 25 records
                // at 10 per page gives 25 % 10 = 5, so 2 + 1 = 3 pages; 20 records gives exactly
                // 2; 0 records gives 0.
                if (_offset != 0)
                {
                    if (_totalRec % _offset != 0)
                    {
                        _totalpage = (_totalRec / _offset) + 1;
                    }
                    else
                    {
                        _totalpage = (_totalRec / _offset);
                    }
                }
                else
                {
                    _totalpage = -1;
                }

                // The count reader is closed before the same command is given new text and
                // executed again.
                reader_totalRec.Close();

                if (emptyDataFlag)
                {
                    // Uses SQLite's "LIMIT skip,count" form, so page 2 at 10 per page yields
                    // "LIMIT 20,10". The WHERE clause matches the count query's, so the page count
                    // above agrees with what this query can return. OrderByIDClause keeps the row
                    // order the same from one page request to the next.
                    szSQL = "SELECT * FROM " + curTableName + " WHERE BizTp=@BizTp AND GroupID="
                            + int.Parse(_groupid) + " " + OrderByIDClause
                            + " LIMIT " + (_page * _offset) + "," + _offset;
                }
                else
                {
                    szSQL = "SELECT * FROM " + curTableName + "  WHERE BizTp=@BizTp AND (" + szState + ") AND GroupID="
                        + int.Parse(_groupid) + " " + OrderByIDClause
                        + " LIMIT " + (_page * _offset) + "," + _offset;
                }
                //先按ID倒叙进行查询，再确定数据量（自动剔除超出范围数据）
                cmd.CommandText = szSQL;
                // A page past the end yields no rows, which leaves an empty list with RE_SUCCESS.
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Every row is added as GenerateEtyInfoRecord returns it, with no null check.
                    EtyInfoRecord record = GenerateEtyInfoRecord(ref reader, _bizName);
                    _infoRecList.Add(record);
                }
                reader.Close();

                cnn.Close();
                reader_totalRec.Dispose();
                reader.Dispose();
                cmd.Dispose();
                cnn.Dispose();

                return RSERV_ERR_TYPE.RE_SUCCESS;
            }
            catch (Exception _e)
            {
                // Logs message, type and stack trace; the list may already hold rows read before
                // the exception.
                logger.PublishMsg(LogLevel.FAULT, "获取分页记录数据(GetInfoRecordListOfPage)失败,原因:" + _e.Message
                    + ",类型:" + _e.GetType().ToString() + ",位置:" + _e.StackTrace);

                _totalpage = -1;
                _totalRec = -1;

                return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
            }
        }

        /// <summary>
        /// Same flow as GetInfoRecordListOfPage, with _bizTp as the stream identifier and
        /// EtyBizRecord rows. The paging checks, state-list trim, state 6 handling, group parsing
        /// and page-count rounding all behave the same way.
        /// </summary>
        public RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _bizTp, List<int> _stateList,
            String _groupid, int _page, int _offset, out int _totalpage, out int _totalRec,
            out List<EtyBizRecord> _bizRecList)
        {
            _bizRecList = new List<EtyBizRecord>();
            _totalpage = 0;
            _totalRec = 0;
            if (_offset <= 0 || _page < 0)
            {
                return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
            }

            //根据源文件名和流名确定数据文件名
            string curDBFlNmPrfx = ConvertBizName2DBFileNamePrefix(_bizName, _bizTp);
            //根据源文件名、流名、数据文件名确定表名
            string curTableName = ConvertBizName2DBTableName(_bizName, _bizTp);
            try
            {
                //判断当前数据是否已经在工厂中
                lock (DBFlNmPrfx2DBConnectString)
                {
                    // An unregistered stream gives RE_SUCCESS with an empty list and zero totals,
                    // as in the info-record version.
                    bool isBizTypeNotCreated = !DBFlNmPrfx2DBConnectString.ContainsKey(curDBFlNmPrfx);
                    //如果未查询获取到当前数据信息，说明没有记录，则返回空记录
                    if (isBizTypeNotCreated)
                    {
                        _totalpage = 0;
                        _totalRec = 0;
                        return RSERV_ERR_TYPE.RE_SUCCESS;
                    }
                }

                SQLiteConnection cnn = OpenSQLiteConnection(curDBFlNmPrfx);
                //获取状态的集合字符串
                String szState = "";
                bool emptyDataFlag = false;
                foreach (int i in _stateList)
                {
                    szState += (" OR state=" + i);

                    //如果状态中包含空则不需要过滤
                    if (6 == i) emptyDataFlag = true;
                }

                // Same leading-"OR" trim as the info version; an empty state list throws here as
                // well and ends as a failure.
                szState = szState.Substring(szState.IndexOf("OR") + "OR".Length,
                    (szState.Length - szState.IndexOf("OR") - "OR".Length));
                String szSQL = "";
                if (emptyDataFlag)
                {
                    szSQL = "SELECT COUNT(*) as dc  FROM " + curTableName + " WHERE BizTp=@BizTp AND GroupID=" + int.Parse(_groupid);
                }
                else
                {
                    szSQL = "SELECT COUNT(*) as dc  FROM " + curTableName + " WHERE BizTp=@BizTp AND (" + szState + ") AND GroupID=" + int.Parse(_groupid);
                }


                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = cnn;
                cmd.CommandText = szSQL;
                // _bizTp serves both as the stream part of the file and table names and as the
                // BizTp column filter.
                cmd.Parameters.AddWithValue("@BizTp", _bizTp ?? "");
                cmd.ExecuteNonQuery();

                SQLiteDataReader reader_totalRec = cmd.ExecuteReader();
                _totalRec = -1;
                if (reader_totalRec.Read())
                {
                    _totalRec = Convert.ToInt32(reader_totalRec["dc"]);
                }
                // Rounded-up page count, e.g. 31 records at 10 per page gives 31 / 10 + 1 = 4
                // pages.
                if (_offset != 0)
                {
                    if (_totalRec % _offset != 0)
                    {
                        _totalpage = (_totalRec / _offset) + 1;
                    }
                    else
                    {
                        _totalpage = (_totalRec / _offset);
                    }
                }
                else
                {
                    _totalpage = -1;
                }

                reader_totalRec.Close();



                // Skips _page * _offset rows and takes _offset, e.g. page 0 at 5 per page gives
                // "LIMIT 0,5".
                if (emptyDataFlag)
                {
                    szSQL = "SELECT * FROM " + curTableName + " WHERE BizTp=@BizTp AND GroupID="
                            + int.Parse(_groupid) + " " + OrderByIDClause
                            + " LIMIT " + (_page * _offset) + "," + _offset;
                }
                else
                {
                    szSQL = "SELECT * FROM " + curTableName + "  WHERE BizTp=@BizTp AND (" + szState + ") AND GroupID="
                        + int.Parse(_groupid) + " " + OrderByIDClause
                        + " LIMIT " + (_page * _offset) + "," + _offset;
                }
                //先按ID倒叙进行查询，再确定数据量（自动剔除超出范围数据）
                cmd.CommandText = szSQL;
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Rows that GenerateEtyBizRecord turns into null are skipped, so a page can
                    // hold fewer than _offset records even though _totalRec and _totalpage still
                    // count those rows.
                    EtyBizRecord record = GenerateEtyBizRecord(ref reader, _bizName);
                    if (record != null)
                        _bizRecList.Add(record);
                }
                reader.Close();

                cnn.Close();
                reader_totalRec.Dispose();
                reader.Dispose();
                cmd.Dispose();
                cnn.Dispose();

                return RSERV_ERR_TYPE.RE_SUCCESS;
            }
            catch (Exception _e)
            {
                logger.PublishMsg(LogLevel.FAULT, "获取分页记录数据(GetBizRecordListOfPage)失败,原因:" + _e.Message
                    + ",类型:" + _e.GetType().ToString() + ",位置:" + _e.StackTrace);

                // After any exception both totals are -1, which callers can tell apart from the 0
                // of an empty or unregistered stream.
                _totalpage = -1;
                _totalRec = -1;

                return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
            }
        }


        /// <summary>
        /// Reads every row of one stream's table in OrderByIDClause order, with no state or group
        /// filter. An unregistered stream returns RE_SUCCESS with an empty list. A registered table
        /// with no rows returns RE_GET_INFOREC_EMPTY with a null list. An exception is logged and
        /// returns RE_GET_INFOREC_FAILED.
        /// </summary>
        private RSERV_ERR_TYPE GetBizRecordListFrPerDB(string _bizName, string _bizTp,
            out List<EtyBizRecord> _bizRecList)
        {
            _bizRecList = new List<EtyBizRecord>();
            try
            {
                bool isEmpty = true;

                //根据源文件名和流名确定数据文件名
                string curDBFlNmPrfx = ConvertBizName2DBFileNamePrefix(_bizName, _bizTp);
                //根据源文件名、流名、数据文件名确定表名
                string curTableName = ConvertBizName2DBTableName(_bizName, _bizTp);

                //判断当前数据是否已经在工厂中
                if (DBFlNmPrfx2DBConnectString.ContainsKey(curDBFlNmPrfx))
                {
                    SQLiteConnection cnn = OpenSQLiteConnection(curDBFlNmPrfx);

                    String szSQL = "";

                    szSQL = "SELECT * FROM " + curTableName+ " " + OrderByIDClause;

                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = cnn;
                    cmd.CommandText = szSQL;
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        EtyBizRecord record = GenerateEtyBizRecord(ref reader, _bizName);
                        if (record != null)
                            _bizRecList.Add(record);
                                
                        // isEmpty tracks rows read, not records kept, so a table whose rows all
                        // convert to null still returns RE_SUCCESS, with an empty list.
                        isEmpty = false;
                    }
                    reader.Close();

                    cnn.Close();
                    reader.Dispose();
                    cmd.Dispose();
                    cnn.Dispose();


                    if (isEmpty)
                    {
                        // Callers must handle a null list here; the merging callers in this class
                        // test for null before AddRange.
                        _bizRecList = null;
                        return RSERV_ERR_TYPE.RE_GET_INFOREC_EMPTY;
                    }
                }

            }
            catch (Exception _GetBizRecordListException)
            {
                logger.PublishMsg(LogLevel.FAULT, true, "GetBizRecordList失败,原因:" + _GetBizRecordListException.Message
                    + ",类型:" + _GetBizRecordListException.GetType().ToString() + ",位置:"
                    + _GetBizRecordListException.StackTrace);

                return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
            }
            return RSERV_ERR_TYPE.RE_SUCCESS;
        }

        /// <summary>
        /// Delegates to the two-argument overload, which gathers biz records from every registered
        /// stream of _bizName.
        /// </summary>
        public RSERV_ERR_TYPE GetBizRecordList(string _bizName, string _bizTp, out List<EtyBizRecord> _bizRecList)
        {
            return GetBizRecordList(_bizName, out _bizRecList);
        }

        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// 创建时间：2014-4-23
        /// <param name="_bizName">业务名(无后缀)</param>
        /// <param name="_fileIdentifier">流标识符</param>
        /// <param name="_infoRecList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetInfoRecordList(string _bizName, string _fileIdentifier,
            out List<EtyInfoRecord> _infoRecList)
        {
            // Forwards to the static GetInfoRecordListPre, which holds the query and is also
            // called by the static dictionary form of GetInfoRecord.
            return GetInfoRecordListPre(_bizName, _fileIdentifier, out _infoRecList);
        }

        /// <summary>
        /// Reads every info record of one stream in OrderByIDClause order, with no filter. An
        /// unregistered stream gives RE_SUCCESS with an empty list. A registered table with no rows
        /// gives RE_GET_INFOREC_EMPTY with a null list. An exception is logged and gives
        /// RE_GET_INFOREC_FAILED.
        /// </summary>
        public static RSERV_ERR_TYPE GetInfoRecordListPre(string _bizName, string _fileIdentifier,
            out List<EtyInfoRecord> _infoRecList)
        {
            _infoRecList = new List<EtyInfoRecord>();
            try
            {
                bool isEmpty = true;

                //根据源文件名和流名确定数据文件名
                string curDBFlNmPrfx = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
                //根据源文件名、流名、数据文件名确定表名
                string curTableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);

                //判断当前数据是否已经在工厂中
                if (DBFlNmPrfx2DBConnectString.ContainsKey(curDBFlNmPrfx))
                {
                    SQLiteConnection cnn = OpenSQLiteConnection(curDBFlNmPrfx);

                    String szSQL = "";
                    szSQL = "SELECT * FROM " + curTableName + " "+ OrderByIDClause;
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = cnn;
                    cmd.CommandText = szSQL;
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Unlike the biz-record readers, a null result from GenerateEtyInfoRecord
                        // is kept in the list.
                        EtyInfoRecord record = GenerateEtyInfoRecord(ref reader, _bizName);
                        _infoRecList.Add(record);
                        isEmpty = false;
                    }
                    reader.Close();

                    cnn.Close();
                    reader.Dispose();
                    cmd.Dispose();
                    cnn.Dispose();


                    if (isEmpty)
                    {
                        _infoRecList = null;
                        return RSERV_ERR_TYPE.RE_GET_INFOREC_EMPTY;
                    }
                }

            }
            catch (Exception _GetInfoRecListException)
            {
                logger.PublishMsg(LogLevel.FAULT, true, "GetBizRecordList失败,原因:" + _GetInfoRecListException.Message
                    + ",类型:" + _GetInfoRecListException.GetType().ToString() + ",位置:"
                    + _GetInfoRecListException.StackTrace);

                return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
            }
            return RSERV_ERR_TYPE.RE_SUCCESS;
        }

        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// 创建时间：2014-4-23
        /// <param name="_bizName">业务名(无后缀)</param>
        /// <param name="_idList"></param>
        /// <returns></returns>
        public static bool GetInfoRecordIDList(string _bizName, out List<int> _idList)
        {
            _idList = new List<int>();

            try
            {
                //查询数据提供者对应的业务ID列表
                foreach (KeyValuePair<string, string> kvp in DBFlNmPrfx2DBConnectString)
                {
                    List<int> tmpidList = new List<int>();
                    //提取业务流文件类型
                    string bizTp = ExtractBizTypeFrDBFileNamePrefix(kvp.Key, _bizName);
                    if (!string.IsNullOrEmpty(bizTp))
                    {
                        // The Count test only avoids an empty AddRange; a false return from a
                        // stream is passed over.
                        if (GetInfoRecordIDList(_bizName, bizTp, out tmpidList) && tmpidList.Count > 0)
                        {
                            _idList.AddRange(tmpidList);
                        }
                    }
                }
            }
            catch (Exception _GetInfoRecListException)
            {
                logger.PublishMsg(LogLevel.FAULT, "GetInfoRecordList失败，原因:" + _GetInfoRecListException.Message
                    + "，位置:" + _GetInfoRecListException.StackTrace + "，类型:" + _GetInfoRecListException.GetType());
                throw _GetInfoRecListException;
            }
            return true;
        }

        /// <summary>
        /// /// 获取记录信息
        /// 创建时间：2014-4-24
        /// </summary>
        /// <param name="_bizName">业务名(无后缀)</param>
        /// <param name="_idList"></param>
        /// <returns></returns>
        public static bool GetInfoRecordIDList(string _bizName, string _bizTp, out List<int> _idList)
        {
            _idList = new List<int>();

            try
            {
                //根据源文件名和流名确定数据文件名
                string curDBFlNmPrfx = ConvertBizName2DBFileNamePrefix(_bizName, _bizTp);
                //根据源文件名、流名、数据文件名确定表名
                string curTableName = ConvertBizName2DBTableName(_bizName, _bizTp);

                //判断当前数据是否已经在工厂中
                if (DBFlNmPrfx2DBConnectString.ContainsKey(curDBFlNmPrfx))
                {
                    SQLiteConnection cnn = OpenSQLiteConnection(curDBFlNmPrfx);

                    String szSQL = "";
                    szSQL = "SELECT ID FROM " + curTableName + " " + OrderByIDClause;
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = cnn;
                    cmd.CommandText = szSQL;
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // A NULL or out-of-range ID value makes Convert.ToInt32 throw, which turns
                        // the whole call into a false return.
                        int id = Convert.ToInt32(reader["ID"]);
                        _idList.Add(id);
                    }
                    reader.Close();

                    cnn.Close();
                    reader.Dispose();
                    cmd.Dispose();
                    cnn.Dispose();

                }

            }
            catch (Exception _GetInfoRecListException)
            {
                logger.PublishMsg(LogLevel.FAULT, true, "GetInfoRecordIDList失败,原因:" + _GetInfoRecListException.Message
                    + ",类型:" + _GetInfoRecListException.GetType().ToString() + ",位置:"
                    + _GetInfoRecListException.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据指定业务名或文件名前缀查询该业务下的流标识符（目前采用的是业务提供者）
        /// </summary>
        /// <param name="_frDBFlNmPrfx">业务名或文件名前缀</param>
        /// <param name="_byBizName">指定业务名</param>
        /// <returns>业务提供者</returns>
        private static string ExtractBizTypeFrDBFileNamePrefix(string _frDBFlNmPrfx, string _byBizName)
        {
            int index = _frDBFlNmPrfx.IndexOf(_byBizName);
            if (-1 == index)
            {
                return null;
            }
            else
            {
                return _frDBFlNmPrfx.Substring(_byBizName.Length, (_frDBFlNmPrfx.Length - _byBizName.Length));
            }
        }

        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// 创建时间：2014-4-23
        /// <param name="_bizName"></param>
        /// <param name="_infoRecList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetInfoRecordList(string _bizName, out List<EtyInfoRecord> _infoRecList)
        {
            // Merges the info records of every registered stream of _bizName, taking each stream
            // identifier from a dictionary key. Streams that are empty (null list) or that fail
            // are skipped without notice. The result is RE_SUCCESS unless the loop itself throws,
            // in which case the exception is logged and rethrown.
            _infoRecList = new List<EtyInfoRecord>();
            try
            {
                //查询数据提供者列表
                foreach (KeyValuePair<string, string> kvp in DBFlNmPrfx2DBConnectString)
                {
                    List<EtyInfoRecord> tmpinfoRecList = new List<EtyInfoRecord>();
                    //提取流类型
                    string bizTp = ExtractBizTypeFrDBFileNamePrefix(kvp.Key, _bizName);
                    if (!string.IsNullOrEmpty(bizTp))
                    {
                        // Goes through the three-argument GetInfoRecordList, so each stream is
                        // read by GetInfoRecordListPre.
                        RSERV_ERR_TYPE retType = GetInfoRecordList(_bizName, bizTp, out tmpinfoRecList);
                        //获取业务的所有编号记录
                        if (retType == RSERV_ERR_TYPE.RE_SUCCESS && tmpinfoRecList != null)
                        {
                            _infoRecList.AddRange(tmpinfoRecList);
                        }
                    }
                }

            }
            catch (Exception _GetInfoRecListException)
            {
                logger.PublishMsg(LogLevel.FAULT, "GetInfoRecordList失败，原因:" + _GetInfoRecListException.Message
                    + "，位置:" + _GetInfoRecListException.StackTrace + "，类型:" + _GetInfoRecListException.GetType());
                throw _GetInfoRecListException;
            }

            return RSERV_ERR_TYPE.RE_SUCCESS;
        }


        /// <summary>
        /// 获取业务的所有记录ID
        /// </summary>
        /// 创建时间：2014-6-16
        /// <param name="_bizName"></param>
        /// <param name="_file2EtyInfoRecords"></param>
        /// <returns></returns>
        public static RSERV_ERR_TYPE GetInfoRecord(string _bizName, out Dictionary<string,List<EtyInfoRecord>> _file2EtyInfoRecords)
        {
            _file2EtyInfoRecords = new Dictionary<string,List<EtyInfoRecord>>();
            try
            {
                //查询数据提供者列表
                foreach (KeyValuePair<string, string> kvp in DBFlNmPrfx2DBConnectString)
                {
                    List<EtyInfoRecord> tmpinfoRecList = new List<EtyInfoRecord>();
                    //提取流类型
                    string bizTp = ExtractBizTypeFrDBFileNamePrefix(kvp.Key, _bizName);
                    if (!string.IsNullOrEmpty(bizTp))
                    {
                        RSERV_ERR_TYPE retType = GetInfoRecordListPre(_bizName, bizTp, out tmpinfoRecList);
                        //获取业务的所有编号记录
                        if (retType == RSERV_ERR_TYPE.RE_SUCCESS && tmpinfoRecList != null)
                        {
                            // Writing through the indexer when the key exists avoids the exception
                            // Add throws on a duplicate key; the later stream's list replaces the
                            // earlier one.
                            if(!_file2EtyInfoRecords.ContainsKey(bizTp))
                            {
                                _file2EtyInfoRecords.Add(bizTp, tmpinfoRecList);
                            }
                            else
                            {
                                _file2EtyInfoRecords[bizTp] = tmpinfoRecList;
                            }
                        }
                    }
                }

            }
            catch (Exception _GetInfoRecListException)
            {
                logger.PublishMsg(LogLevel.FAULT, "GetInfoRecordList失败，原因:" + _GetInfoRecListException.Message
                    + "，位置:" + _GetInfoRecListException.StackTrace + "，类型:" + _GetInfoRecListException.GetType());
                throw _GetInfoRecListException;
            }

            return RSERV_ERR_TYPE.RE_SUCCESS;
        }

        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// 创建时间：2014-4-26
        /// <param name="_bizName"></param>
        /// <param name="_bizRecList"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizRecordList(string _bizName, out List<EtyBizRecord> _bizRecList)
        {
            _bizRecList = new List<EtyBizRecord>();
            try
            {
                //查询数据提供者列表
                foreach (KeyValuePair<string, string> kvp in DBFlNmPrfx2DBConnectString)
                {
                    List<EtyBizRecord> tmpbizRecList = new List<EtyBizRecord>();
                    //根据文件名前缀提取数据提供者
                    string bizType = ExtractBizTypeFrDBFileNamePrefix(kvp.Key, _bizName);
                    if (bizType != null)
                    {
                        RSERV_ERR_TYPE retType = GetBizRecordListFrPerDB(_bizName, bizType, out tmpbizRecList);
                        //获取业务信息列表
                        if (retType == RSERV_ERR_TYPE.RE_SUCCESS && tmpbizRecList != null)
                        {
                            _bizRecList.AddRange(tmpbizRecList);
                        }
                    }
                }
            }
            catch (Exception _GetInfoRecListException)
            {
                logger.PublishMsg(LogLevel.FAULT, "GetBizRecordList失败，原因:" + _GetInfoRecListException.Message
                    + "，位置:" + _GetInfoRecListException.StackTrace + "，类型:" + _GetInfoRecListException.GetType());
                throw _GetInfoRecListException;
            }
            return RSERV_ERR_TYPE.RE_SUCCESS;
        }


        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// 创建时间：2014-4-23
        /// <param name="_bizName"></param>
        /// <param name="_InfoRecord"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetInfoRecord(string _bizName, string _fileIdentifier, int _id, out EtyInfoRecord _InfoRecord)
        {
            if (GetInfoRecOfSQLiteDB(_bizName, _fileIdentifier, _id, out _InfoRecord) == 0)
            {
                return RSERV_ERR_TYPE.RE_SUCCESS;
            }
            else
            {
                return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
            }
        }

        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// 创建时间：2014-4-23
        /// <param name="_bizName"></param>
        /// <param name="_infoRecord"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetInfoRecord(string _bizName, int _id, out EtyInfoRecord _infoRecord)
        {
            return GetInfoRecOfSQLiteDB(_bizName, _id, out _infoRecord) == 0 ? RSERV_ERR_TYPE.RE_SUCCESS
                : RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
        }

        /// <summary>
        /// 获取编号记录信息
        /// </summary>
        /// 创建时间：2014-4-26
        /// <param name="_bizName"></param>
        /// <param name="_id"></param>
        /// <param name="_bizRecord"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizRecord(string _bizName, int _id, out EtyBizRecord _bizRecord)
        {
            return GetBizRecOfSQLiteDB(_bizName, _id, out _bizRecord) == 0 ? RSERV_ERR_TYPE.RE_SUCCESS
                : RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
        }

        /// <summary>
        /// Batch lookup within one stream; GetInfoRecListOfSQLiteDB sets the ordering and the
        /// empty-list behavior.
        /// </summary>
        public RSERV_ERR_TYPE GetInfoRecordList_Batch(string _bizName, string _fileIdentifier, List<int> _idList, out List<EtyInfoRecord> _infoRecordList)
        {
            return GetInfoRecListOfSQLiteDB( _bizName, _fileIdentifier, _idList, out _infoRecordList) == 0 ? RSERV_ERR_TYPE.RE_SUCCESS
                : RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
        }
        /// <summary>
        /// Batch lookup across all streams of the business; each ID is tried against every
        /// registered stream.
        /// </summary>
        public RSERV_ERR_TYPE GetBizRecordList_Batch(string _bizName, List<int> _idList, out List<EtyBizRecord> _bizRecordList)
        {
            return GetBizRecListOfSQLiteDB(_bizName,  _idList, out _bizRecordList) == 0 ? RSERV_ERR_TYPE.RE_SUCCESS
                : RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
        }
        /// <summary>
        /// 获取编号记录信息
        /// </summary>
        /// 创建时间：2014-6-24
        /// <param name="_bizName"></param>
        /// <param name="_id"></param>
        /// <param name="_date"></param>
        /// <param name="_bizRecord"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetBizRecord(string _bizName, int _id, DateTime _date, out EtyBizRecord _bizRecord)
        {
            int ret = GetBizRecOfSQLiteDB(_bizName, _id, out _bizRecord);
            if (ret == 0) return RSERV_ERR_TYPE.RE_SUCCESS;
            else return RSERV_ERR_TYPE.RE_GET_INFOREC_FAILED;
        }

        /// <summary>
        /// 从数据库中获取指定编号的记录信息
        /// </summary>
        /// 创建时间：2014-4-25
        /// <param name="_bizName"></param>
        /// <param name="_fileIdentifier"></param>
        /// <param name="_id"></param>
        /// <param name="_infoRecord"></param>
        /// <returns></returns>
        private int GetInfoRecOfSQLiteDB(string _bizName, string _fileIdentifier,int _id, out EtyInfoRecord _infoRecord)
        {
            try
            {
                // The out value is set first, so the success path has it assigned even when no row
                // is read.
                _infoRecord = null;

                //根据源文件名和流名确定数据文件名
                string curDBFlNmPrfx = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
                //根据源文件名、流名、数据文件名确定表名
                string curTableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);

                //判断当前数据是否已经在工厂中
                if (DBFlNmPrfx2DBConnectString.ContainsKey(curDBFlNmPrfx))
                {
                    SQLiteConnection cnn = OpenSQLiteConnection(curDBFlNmPrfx);

                    String szSQL = "";

                    // _id is an int, so the concatenated text is always a plain number.
                    szSQL = "SELECT * FROM " + curTableName + " where id=" + _id;

                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = cnn;
                    cmd.CommandText = szSQL;
                    SQLiteDataReader reader_NewID = cmd.ExecuteReader();
                    while (reader_NewID.Read())
                    {
                        _infoRecord = GenerateEtyInfoRecord(ref reader_NewID, _bizName);
                    }
                    reader_NewID.Close();

                    cnn.Close();
                    reader_NewID.Dispose();
                    cmd.Dispose();
                    cnn.Dispose();
                }
                return 0;
            }
            catch (Exception _GetAdminInfoException)
            {
                logger.PublishMsg(LogLevel.FAULT, true, "获取数据库记录失败,原因:" + _GetAdminInfoException.Message
                    + ",类型:" + _GetAdminInfoException.GetType().ToString() + ",位置:"
                    + _GetAdminInfoException.StackTrace);

                _infoRecord = null;

                return -1;
            }
        }
        /// <summary>
        /// 从数据库中批量获取指定编号的记录信息
        /// </summary>
        /// 创建时间：2014-4-25
        /// <param name="_bizName"></param>
        /// <param name="_fileIdentifier"></param>
        /// <param name="_idList"></param>
        /// <param name="_infoRecList"></param>
        /// <returns></returns>
        private int GetInfoRecListOfSQLiteDB(string _bizName, string _fileIdentifier, List<int> _idList, out List<EtyInfoRecord> _infoRecList)
        {
            _infoRecList = new List<EtyInfoRecord>();
            try
            {
                //根据源文件名和流名确定数据文件名
                string curDBFlNmPrfx = ConvertBizName2DBFileNamePrefix(_bizName, _fileIdentifier);
                //根据源文件名、流名、数据文件名确定表名
                string curTableName = ConvertBizName2DBTableName(_bizName, _fileIdentifier);

                //判断当前数据是否已经在工厂中
                if (DBFlNmPrfx2DBConnectString.ContainsKey(curDBFlNmPrfx))
                {
                    SQLiteConnection cnn = OpenSQLiteConnection(curDBFlNmPrfx);

                    String szSQL = "";

                    szSQL = "SELECT * FROM " + curTableName + " where id IN (";
                    // For [3, 7] the loop produces "where id IN ('3','7')", closing the
                    // parenthesis after the last element. With an empty _idList nothing is
                    // appended, the text ends in "IN (" and SQLite rejects it, so the method logs
                    // and returns -1.
                    for (int i = 0; i < _idList.Count; i++)
                    {
                        if (i != (_idList.Count - 1))
                        {
                            szSQL += "'" + _idList[i] + "',";
                        }
                        else
                        {
                            szSQL += "'" + _idList[i] + "')";
                        }
                    }
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = cnn;
                    cmd.CommandText = szSQL;
                    SQLiteDataReader reader_NewID = cmd.ExecuteReader();
                    while (reader_NewID.Read())
                    {
                        EtyInfoRecord infoRecord = GenerateEtyInfoRecord(ref reader_NewID, _bizName);
                        _infoRecList.Add(infoRecord);
                    }
                    reader_NewID.Close();

                    cnn.Close();
                    reader_NewID.Dispose();
                    cmd.Dispose();
                    cnn.Dispose();
                }
                return 0;
            }
            catch (Exception _GetAdminInfoException)
            {
                logger.PublishMsg(LogLevel.FAULT, true, "获取数据库记录失败,原因:" + _GetAdminInfoException.Message
                    + ",类型:" + _GetAdminInfoException.GetType().ToString() + ",位置:"
                    + _GetAdminInfoException.StackTrace);

                // On failure the list may still hold rows read before the exception.
                return -1;
            }
        }
        /// <summary>
        /// 从各数据库中批量获取指定编号的业务记录
        /// </summary>
        /// 创建时间：2014-4-25
        /// <param name="_bizName"></param>
        /// <param name="_idList"></param>
        /// <param name="_bizRecList"></param>
        /// <returns></returns>
        private int GetBizRecListOfSQLiteDB(string _bizName, List<int> _idList, out List<EtyBizRecord> _bizRecList)
        {
            _bizRecList = new List<EtyBizRecord>();
            try
            {
                foreach (int id in _idList)
                {
                    foreach (KeyValuePair<string, string> kvp in DBFlNmPrfx2DBConnectString)
                    {
                        EtyBizRecord bizRecord = new EtyBizRecord();
                        string bizTp = ExtractBizTypeFrDBFileNamePrefix(kvp.Key, _bizName);
                        if (bizTp != null)
                        {
                            // Only a 0 status together with a non-null record counts as found; any
                            // other outcome for this stream is passed over.
                            int result = GetBizRecOfPerSQLiteDB(_bizName, bizTp, id, out bizRecord);

                            //查询到bizRecords说明已经找到相关信息记录
                            if (result == 0 && bizRecord != null)
                            {
                                _bizRecList.Add(bizRecord);
                            }
                        }
                    }
                }
                // Returns 0 even when no ID matched anywhere, leaving an empty list.
                return 0;
            }
            catch (Exception _GetAdminInfoException)
            {
                logger.PublishMsg(LogLevel.FAULT, true, "获取数据库记录失败,原因:" + _GetAdminInfoException.Message
                    + ",类型:" + _GetAdminInfoException.GetType().ToString() + ",位置:"
                    + _GetAdminInfoException.StackTrace);

                // An exception stops the whole batch; records found before it stay in the list.
                return -1;
            }
        }
    }
}

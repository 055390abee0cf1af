/*
 * Declares the contracts that IST terminals and a backup gateway call through .NET Remoting: the
 * gateway service and file transfer, business record pages, terminal configuration and automatic
 * check data, vouchers and RTGS amounts, and terminal users. Callers hold proxies, so every
 * argument, return value and out parameter crosses the channel and has to be serializable or
 * marshal-by-reference. Most methods report through an RSERV_ERR_TYPE return, which
 * EtyServerReturnVal turns into text, and hand their results back through out parameters that
 * Remoting copies back to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MISAREN.DCOM.Entity;

//终端与备用网关通过Remoting调用网关的远程接口(tcp://<网关>:<RemotingConfig.RemotingPort>/<接口名>)
namespace MISAREN.DCOM.Remoting
{
    /// <summary>
    /// 网关服务(RemotingServer, "IRemotingService")
    /// </summary>
    public interface IRemotingService
    {
        /// <summary>
        /// The backup side first gets the list of query entries, each with a kind, a business name
        /// and a last update time, and then asks GetData for one kind and business at a time.
        /// </summary>
        SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_Query(out List<EtySyncDCOMMainPC_QueryInfo> _queryList);
        /// <summary>
        /// _data is typed object, so the signature does not fix which class arrives for a given
        /// _syncType; the receiver casts it.
        /// </summary>
        SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data);
        RSERV_ERR_TYPE TestService(out DateTime ISCPTime);
        /// <summary>
        /// These four return plain strings, the port among them, so a caller that needs a number
        /// parses it.
        /// </summary>
        string GetISCPLoginUserName();
        string GetISCPLoginMainExeVer();
        string GetISCPLoginPeerIP();
        string GetISCPLoginPort();
        RSERV_ERR_TYPE SendFile(string _fileFullName, string _groupName, string _typeName, out string _errMessage);
        /// <summary>
        /// The four count getters return int. The four Rec getters below take _recno and _reccount
        /// and return object, so the signature does not fix the record type and the caller casts
        /// the result.
        /// </summary>
        int GetFJYXXKNum();
        int GetFJYSXKNum();
        int GetZJSXKNum();
        int GetZJXXKNum();
        object GetZJSXKRec(int _recno, int _reccount);
        object GetFJYSXKRec(int _recno, int _reccount);
        object GetZJXXKRec(int _recno, int _reccount);
        object GetFJYXXKRec(int _recno, int _reccount);
        /// <summary>
        /// Overloaded with the Dictionary form further down. Both take the same inputs, so the
        /// declared type of the variable passed as the out argument picks which one runs.
        /// </summary>
        RSERV_ERR_TYPE GetOutdatedFileList(string GroupName, DateTime dt, out Hashtable infos);
        RSERV_ERR_TYPE DownloadOutdatedFile(DateTime _dateTime, string _fileFullName, int _fileID);
        /// <summary>
        /// GetFile's int start position cannot pass int.MaxValue (2,147,483,647 bytes); GetFileEx
        /// takes a long for offsets beyond that, with the same int chunk length.
        /// </summary>
        RSERV_ERR_TYPE GetFile(string FileName, int StartPos, int Length, out byte[] FileData);
        RSERV_ERR_TYPE GetFileEx(string FileName, long StartPos, int Length, out byte[] FileData);
        DateTime GetFileTime(string FileName);
        /// <summary>
        /// The full name comes back through _fileFullName; AppendFile, RemoveFile and
        /// GetFileTransPercent each take a full file name of that kind.
        /// </summary>
        RSERV_ERR_TYPE CreateFile(string _fileName, out string _fileFullName, out string _errMessage);
        RSERV_ERR_TYPE RemoveFile(string FileFullName);
        /// <summary>
        /// FileData is serialized with every call, so the chunk size sets how much crosses the
        /// channel per round trip.
        /// </summary>
        RSERV_ERR_TYPE AppendFile(string FileFullName, byte[] FileData, out string ErrMessage);
        RSERV_ERR_TYPE GetFileTransPercent(string _fileFullName, out int _fileID, out int _percent, out string _errMsg);
        /// <summary>
        /// Overloaded: this form asks for a single string, and the other passes num and gets back a
        /// list of strings.
        /// </summary>
        string GetLSNum(DCOM_DB_TYPE _dbType);
        List<string> GetLSNum(DCOM_DB_TYPE _dbType, int num);
        /// <summary>
        /// The record goes in as object, and the assigned number comes back through the out
        /// parameter.
        /// </summary>
        RSERV_ERR_TYPE AppendFJYSXK(object _fjysxkRec, out int _recNo, string _userName);
        RSERV_ERR_TYPE AppendZJSXK(object zjsxkrec, out int Recno, string _userName);
        RSERV_ERR_TYPE SendInst(DCOM_DB_TYPE _dbType, object _rec, out int _recno);
        int IndexOfInst(DCOM_DB_TYPE _dbType, string _lsNum, int _startIndex);
        object RecvInst(DCOM_DB_TYPE _dbType, int _recno, int _reccount);
        int GetRecCount(DCOM_DB_TYPE _dbType);
        RSERV_ERR_TYPE GetOutdatedFileList(string _groupName, DateTime _dateTime, out Dictionary<string, ISCPFileInfo> _fileInfo);
        RSERV_ERR_TYPE GetFileInfo(string _fileShortName, DCOM_FILE_TYPE _fileType, DateTime _targetTime, out ISCPFileInfo _fileInfo);
        RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo);
        /// <summary>
        /// Unlike the methods around it, this one returns void, so its only output is the out
        /// dictionary.
        /// </summary>
        void GetFileList(DCOM_FILE_TYPE _fileType, DateTime _begin, DateTime _end, out Dictionary<string, ISCPFileInfo> _fileInfo);
        /// <summary>
        /// Keyed by int, not by file name as in the other dictionaries here.
        /// </summary>
        RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos);
        RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID);
        long GetIstVersion();
    }

    /// <summary>
    /// 管理业务(ISTManageBIZ, "IBIZ")
    /// </summary>
    public interface IBIZ
    {
        /// <summary>
        /// The paged getters are overloads that differ by filter (a where-clause string, or a state
        /// list with a group id), by whether a file identifier is given, and by whether the page's
        /// records come back or only the out page and record totals.
        /// </summary>
        RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier, string _whereClause, int _page, int _offset, out int _totalpage, out int _totalRec, out List<EtyInfoRecord> _bizRecList);
        RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _fileIdentifier, string _whereClause, int _page, int _offset, out int _totalpage, out int _totalRec, out List<EtyBizRecord> _bizRecList);
        RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _whereClause, int _page, int _offset, out int _totalpage, out int _totalRec, out List<EtyBizRecord> _bizRecList);
        RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier, string _whereClause, int _page, int _offset, out int _totalpage, out int _totalRec);
        RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _whereClause, int _page, int _offset, out int _totalpage, out int _totalRec);
        RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier, List<int> _stateList, string _groupid, int _page, int _offset, out int _totalpage, out int _totalRec);
        RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _bizTp, List<int> _stateList, string _groupid, int _page, int _offset, out int _totalpage, out int _totalRec);
        RSERV_ERR_TYPE GetInfoRecordListOfPage(string _bizName, string _fileIdentifier, List<int> _stateList, string _groupid, int _page, int _offset, out int _totalpage, out int _totalRec, out List<EtyInfoRecord> _infoRecList);
        RSERV_ERR_TYPE GetBizRecordListOfPage(string _bizName, string _bizTp, List<int> _stateList, string _groupid, int _page, int _offset, out int _totalpage, out int _totalRec, out List<EtyBizRecord> _bizRecList);
        RSERV_ERR_TYPE GetBizRecordList(string _bizName, string _bizTp, out List<EtyBizRecord> _bizRecList);
        RSERV_ERR_TYPE GetInfoRecordList(string _bizName, string _fileIdentifier, out List<EtyInfoRecord> _infoRecList);
        RSERV_ERR_TYPE GetInfoRecordList(string _bizName, out List<EtyInfoRecord> _infoRecList);
        RSERV_ERR_TYPE GetBizRecordList(string _bizName, out List<EtyBizRecord> _bizRecList);
        RSERV_ERR_TYPE GetInfoRecord(string _bizName, string _fileIdentifier, int _id, out EtyInfoRecord _InfoRecord);
        RSERV_ERR_TYPE GetInfoRecord(string _bizName, int _id, out EtyInfoRecord _infoRecord);
        RSERV_ERR_TYPE GetBizRecord(string _bizName, int _id, out EtyBizRecord _bizRecord);
        /// <summary>
        /// The batch getters take a list of ids and return the records in one call rather than one
        /// call per id.
        /// </summary>
        RSERV_ERR_TYPE GetInfoRecordList_Batch(string _bizName, string _fileIdentifier, List<int> _idList, out List<EtyInfoRecord> _infoRecordList);
        RSERV_ERR_TYPE GetBizRecordList_Batch(string _bizName, List<int> _idList, out List<EtyBizRecord> _bizRecordList);
        /// <summary>
        /// Adds a DateTime to the plain GetBizRecord, so one overload reads a record by id alone
        /// and the other ties it to a date as well.
        /// </summary>
        RSERV_ERR_TYPE GetBizRecord(string _bizName, int _id, DateTime _date, out EtyBizRecord _bizRecord);
        /// <summary>
        /// The Add methods give back new record ids through out parameters; the list forms return a
        /// list of ids.
        /// </summary>
        RSERV_ERR_TYPE AddInfoRecord(string _bizName, string _fileIdentifier, EtyInfoRecord _infoRecord, out int _infoRecID);
        RSERV_ERR_TYPE AddBizRecord(string _bizName, EtyBizRecord _bizRecord, out int _bizRecID);
        RSERV_ERR_TYPE AddInfoRecordList(string _bizName, string _fileIdentifier, List<EtyInfoRecord> _infoRecordList, out List<int> _infoRecIDList);
        RSERV_ERR_TYPE AddBizRecordList(string _bizName, List<EtyBizRecord> _bizRecordList, out List<int> _bizRecIDList);
        RSERV_ERR_TYPE DeleteBizRecord(string _bizName, int _id);
        RSERV_ERR_TYPE DeleteInfoRecord(string _bizName, string _fileIdentifier, int _id);
        /// <summary>
        /// Check names its second argument _fileIdentifier, while Uncheck, Auth and Unauth name it
        /// _bizTp; all four take the record and an int user id.
        /// </summary>
        RSERV_ERR_TYPE Check(string _bizName, string _fileIdentifier, EtyInfoRecord _infoRec, int _userID);
        RSERV_ERR_TYPE Uncheck(string _bizName, string _bizTp, EtyInfoRecord _infoRec, int _userID);
        RSERV_ERR_TYPE Auth(string _bizName, string _bizTp, EtyInfoRecord _infoRec, int _userID);
        RSERV_ERR_TYPE Unauth(string _bizName, string _bizTp, EtyInfoRecord _infoRec, int _userID);
        RSERV_ERR_TYPE UpdateInfoRecord(string _bizName, string _fileIdentifier, EtyInfoRecord _infoRecord);
        RSERV_ERR_TYPE UpdateBizRecord(string _bizName, EtyBizRecord _bizRecord);
        RSERV_ERR_TYPE UpdateInfoRecordList(string _bizName, string _fileIdentifier, List<EtyInfoRecord> _infoRecordList);
        RSERV_ERR_TYPE UpdateBizRecordList(string _bizName, List<EtyBizRecord> _bizRecordList);
    }

    /// <summary>
    /// 终端配置(ISTCfg, "IISTCfg"): 账户、银行账户、资金映射、操作员权限、流程定制、自动勾单
    /// </summary>
    public interface IISTCfg
    {
        /// <summary>
        /// cfgType picks the configuration kind. Lists come back as untyped ArrayList and single
        /// items as Object, so the caller casts each element.
        /// </summary>
        RSERV_ERR_TYPE GetISTCfgList(ISTCfgType cfgType, int groupID, out ArrayList cfgList);
        RSERV_ERR_TYPE GetISTCfgOperatorList(ISTCfgType cfgType, int groupID, out ArrayList cfgList);
        RSERV_ERR_TYPE GetISTCfgOperatorList(ISTCfgType cfgType, string username, int groupID, out ArrayList cfgList);
        RSERV_ERR_TYPE ClearISTCfgOperatorList(ISTCfgType cfgType);
        RSERV_ERR_TYPE GetISTCfgInfo(ISTCfgType cfgType, int groupID, int accountId, out Object cfgInfo);
        RSERV_ERR_TYPE GetISTCfgOperatorInfo(ISTCfgType cfgType, string username, int groupID, int accountId, out Object cfgInfo);
        RSERV_ERR_TYPE GetISTCfgOperatorInfoList(ISTCfgType cfgType, string username, int groupID, List<int> accountIdList, out List<Object> cfgInfoList);
        /// <summary>
        /// cfgInfo is Object, so the compiler does not check that the class passed fits the cfgType
        /// given.
        /// </summary>
        RSERV_ERR_TYPE Add(ISTCfgType cfgType, Object cfgInfo);
        RSERV_ERR_TYPE AddOperatorRight(ISTCfgType cfgType, Object cfgInfo);
        RSERV_ERR_TYPE AddOperatorRightList(ISTCfgType cfgType, List<object> cfgInfoList);
        RSERV_ERR_TYPE Update(ISTCfgType cfgType, object cfgInfo);
        RSERV_ERR_TYPE UpdateAccountToOperatorInquire(object cfgInfo);
        RSERV_ERR_TYPE UpdateAccountToOperatorInquireList(List<object> cfgInfoList);
        RSERV_ERR_TYPE UpdateOperatorRightList(ISTCfgType cfgType, List<object> cfgInfoList);
        RSERV_ERR_TYPE UpdateOperatorRight(ISTCfgType cfgType, Object cfgInfo);
        RSERV_ERR_TYPE Delete(ISTCfgType cfgType, int accountId);
        /// <summary>
        /// DeleteOperatorRight has three overloads: kind, user name and account id; kind and record
        /// Id; or user name alone. The argument types and their number pick which one runs.
        /// </summary>
        RSERV_ERR_TYPE DeleteOperatorRight(ISTCfgType cfgType, String username, int accountId);
        RSERV_ERR_TYPE DeleteOperatorRightList(ISTCfgType cfgType, String username, List<int> accountIdList);
        RSERV_ERR_TYPE DeleteOperatorRight(ISTCfgType cfgType, int Id);
        RSERV_ERR_TYPE DeleteOperatorRightList(ISTCfgType cfgType, List<int> IdList);
        RSERV_ERR_TYPE DeleteOperatorBank(int Id);
        RSERV_ERR_TYPE DeleteOperatorRTGS(int Id);
        RSERV_ERR_TYPE DeleteOperatorInquire(int Id);
        RSERV_ERR_TYPE DeleteOperatorVoucher(int Id);
        RSERV_ERR_TYPE DeleteOperatorRight(string username);
        /// <summary>
        /// SaveStep and GetStep list the six flags in the same order (fill, check, auth, send, copy
        /// fill, resend). Because all six are bool, a swapped pair still compiles and stores values
        /// under the wrong step.
        /// </summary>
        RSERV_ERR_TYPE SaveStep(ISTStepCfgType stepCfgType, bool stepFill, bool stepCheck, bool stepAuth, bool stepSend, bool copyFill, bool stepReSend);
        RSERV_ERR_TYPE GetStep(ISTStepCfgType stepCfgType, out bool stepFill, out bool stepCheck, out bool stepAuth, out bool stepSend, out bool copyFill, out bool stepReSend);
        bool IsBizTypeTextComplied(string _bizType);
        /// <summary>
        /// _subCash is a double, so amounts are binary floating point. The updated configuration
        /// item and a processing record both come back through out parameters.
        /// </summary>
        RSERV_ERR_TYPE ZDGD_SubCash(string _bizType, string _id, string _account, double _subCash, out EtyZDGDConfigInfoItem _zdgdCfgInfoItem, out EtyZDGDProcInfo _zdgdProcInfo);
        RSERV_ERR_TYPE ZDGD_AddRemain(string _bizType, string _account, double _cashToAdd);
        RSERV_ERR_TYPE ZDGD_AddConfigInfoItemList(string _bizType, List<EtyZDGDConfigInfoItem> _zdgdCfgItemList);
        RSERV_ERR_TYPE ZDGD_AddConfigInfoItem(string _bizType, EtyZDGDConfigInfoItem _zdgdCfgItem);
        RSERV_ERR_TYPE ZDGD_ModConfigInfoItem(string _bizType, string _account, EtyZDGDConfigInfoItem _newZDGDConfigInfo);
        RSERV_ERR_TYPE ZDGD_DeleteConfigInfoItem(string _bizType, string _account);
        RSERV_ERR_TYPE ZDGD_QueryConfigInfoItem(string _bizType, string _account, out EtyZDGDConfigInfoItem _zdgdConfigInfo);
        RSERV_ERR_TYPE ZDGD_QueryConfigInfoItemList(string _bizType, out List<EtyZDGDConfigInfoItem> _zdgdCfgInfoList);
        RSERV_ERR_TYPE ZDGD_EmptyConfigTable(string _bizType);
        RSERV_ERR_TYPE ZDGD_QueryProcInfo(string _bizType, string _id, out EtyZDGDProcInfo _zdgdProcInfo);
        RSERV_ERR_TYPE ZDGD_QueryProcInfoList(string _bizType, out List<EtyZDGDProcInfo> _zdgdProcInfoList);
        RSERV_ERR_TYPE ZDGD_AddProcInfoList(string _bizType, List<EtyZDGDProcInfo> _zdgdProcInfoList);
        RSERV_ERR_TYPE ZDGD_AddProcInfo(string _bizType, EtyZDGDProcInfo _zdgdProcInfo);
        RSERV_ERR_TYPE ZDGD_AddCashAccountRight(string _bizType, EtyZDGDCashAccountRight _newRightInfo);
        /// <summary>
        /// An account right is picked by the pair of account id and owning user name, for modify,
        /// delete and query alike.
        /// </summary>
        RSERV_ERR_TYPE ZDGD_ModCashAccountRight(string _bizType, string _accountID, string _userNameBelongs, EtyZDGDCashAccountRight _NewRightInfo);
        RSERV_ERR_TYPE ZDGD_DeleteCashAccountRight(string _bizType, string _accountID, string _userNameBelongs);
        RSERV_ERR_TYPE ZDGD_QueryCashAccountRight(String _bizType, String _accountID, String _userNameBelongs, out EtyZDGDCashAccountRight _rightInfoToReturn);
        RSERV_ERR_TYPE ZDGD_QueryCashAccountRightList(String _bizType, String _userNameBelongs, out List<EtyZDGDCashAccountRight> _rightListToReturn);
        RSERV_ERR_TYPE ZDGD_AddCashAccountRightList(String _bizType, List<EtyZDGDCashAccountRight> _newRightInfoList);
        /// <summary>
        /// Overloaded with the form that takes _userNameBelongs; this one has no user argument.
        /// </summary>
        RSERV_ERR_TYPE ZDGD_QueryCashAccountRightList(String _bizType, out List<EtyZDGDCashAccountRight> _rightListToReturn);
    }

    /// <summary>
    /// 资金交收单与RTGS额度(ISTManageVoucher, "IVoucher")
    /// </summary>
    public interface IVoucher
    {
        /// <summary>
        /// Many getters come in pairs with the same arguments, one returning VoucherInfo and one
        /// EtyInfoRecord.
        /// </summary>
        RSERV_ERR_TYPE GetVoucherList(int groupId, DateTime _begin, DateTime _end, out List<VoucherInfo> _historicVouchers);
        RSERV_ERR_TYPE GetInfoRecordList(int groupID, DateTime _begin, DateTime _end, out List<EtyInfoRecord> etyInfoRecordList);
        /// <summary>
        /// This overload filters by VoucherState instead of a date range and returns an untyped
        /// ArrayList.
        /// </summary>
        RSERV_ERR_TYPE GetVoucherList(int groupId, VoucherState vState, out ArrayList voucherList);
        RSERV_ERR_TYPE GetVoucherInfo(int groupID, int voucherId, out VoucherInfo voucherInfo);
        RSERV_ERR_TYPE GetInfoRecord(int groupID, int voucherId, out EtyInfoRecord etyInfoRecord);
        RSERV_ERR_TYPE GetVoucherInfoList(int groupID, List<int> voucherIdList, out List<VoucherInfo> voucherInfoList);
        RSERV_ERR_TYPE GetInfoRecordList(int groupID, List<int> voucherId, out List<EtyInfoRecord> etyInfoRecordList);
        RSERV_ERR_TYPE GetVoucherInfo(int groupId, int _voucherID, DateTime _date, out VoucherInfo _voucher);
        RSERV_ERR_TYPE GetInfoRecord(int groupID, int _voucherID, DateTime _date, out EtyInfoRecord etyInfoRecord);
        RSERV_ERR_TYPE GetVoucherInfoList(int groupId, List<int> _voucherIDList, DateTime _date, out List<VoucherInfo> _voucherList);
        /// <summary>
        /// Despite the GetVoucherInfo name, this overload takes a date, a start index and a count,
        /// and returns a list.
        /// </summary>
        RSERV_ERR_TYPE GetVoucherInfo(int groupID, DateTime _date, Int32 start_index, Int32 infoNum, out List<VoucherInfo> _voucherList);
        RSERV_ERR_TYPE GetInfoRecordListOfPage(int groupID, string whereClause, int page, int offset, out int totalpage, out int totalRec);
        RSERV_ERR_TYPE GetInfoRecordListOfPage(int groupID, string whereClause, int page, int offset, out int totalpage, out int totalRec, out List<EtyInfoRecord> _etyInfoRecList);
        RSERV_ERR_TYPE Delete(int voucherId);
        RSERV_ERR_TYPE DeleteList(List<int> voucherIdList);
        RSERV_ERR_TYPE Update(VoucherInfo voucherInfo);
        RSERV_ERR_TYPE UpdateInfoRecord(EtyInfoRecord etyInfoRecord);
        RSERV_ERR_TYPE UpdateList(List<VoucherInfo> voucherInfoList);
        RSERV_ERR_TYPE UpdateInfoRecordList(List<EtyInfoRecord> etyInfoRecordList);
        /// <summary>
        /// Fill and FillInfoRecord hand back a new id through voucherId; the list forms return one
        /// list of ids.
        /// </summary>
        RSERV_ERR_TYPE Fill(VoucherInfo voucherInfo, out int voucherId);
        RSERV_ERR_TYPE FillInfoRecord(EtyInfoRecord etyInfoRecord, out int voucherId);
        RSERV_ERR_TYPE FillList(List<VoucherInfo> voucherInfoList, out List<int> voucherIdList);
        RSERV_ERR_TYPE FillInfoRecordList(List<EtyInfoRecord> etyInfoRecordList, out List<int> voucherIdList);
        RSERV_ERR_TYPE Check(VoucherInfo voucherInfo);
        RSERV_ERR_TYPE CheckInfoRecord(EtyInfoRecord etyInfoRecord);
        /// <summary>
        /// UnCheck, UnAuth and Delete take only a voucher id, while Auth and Send also take a user
        /// id.
        /// </summary>
        RSERV_ERR_TYPE UnCheck(int voucherId);
        RSERV_ERR_TYPE Auth(int voucherId, int userId);
        RSERV_ERR_TYPE UnAuth(int voucherId);
        RSERV_ERR_TYPE Send(int voucherId, int userId);
        RSERV_ERR_TYPE QueryRTGSConfigRecList(out List<EtyRTGSConfigItem> _rtgsCIList);
        RSERV_ERR_TYPE QueryRTGSConfigRec(string _account, out EtyRTGSConfigItem _rtgsCI);
        RSERV_ERR_TYPE SetTotalAcctOfRTGSConfig(EtyRTGSConfigItem _rtgsCI);
        RSERV_ERR_TYPE ClearRTGSConfigTable();
        RSERV_ERR_TYPE DeleteRTGSConfigRec(string _account);
        RSERV_ERR_TYPE AddRTGSConfigRec(EtyRTGSConfigItem _rtgsCI);
        RSERV_ERR_TYPE ModRTGSConfigRec(string _account, EtyRTGSConfigItem _newRtgsCI);
        RSERV_ERR_TYPE AddRTGSRemain(string _account, double _redoCash);
        /// <summary>
        /// Amounts are double. SubRTGSCash returns both the updated configuration item and a
        /// processing record through out parameters.
        /// </summary>
        RSERV_ERR_TYPE SubRTGSCash(string _id, string _account, double _subCash, out EtyRTGSConfigItem _rtgsCI, out EtyRTGSProcInfoItem _rtgsPI);
        RSERV_ERR_TYPE AddRTGSProcInfoRec(EtyRTGSProcInfoItem _rtgsPI);
        RSERV_ERR_TYPE QueryRTGSProcInfoRec(string _id, out EtyRTGSProcInfoItem _rtgsPI);
        RSERV_ERR_TYPE QueryRTGSProcInfoRecList(out List<EtyRTGSProcInfoItem> _rtgsPIList);
        /// <summary>
        /// WriteRTGSProcInfoRec and ModRTGSProcInfoRec have the same parameter list, so the
        /// compiler cannot tell a call to one from a call meant for the other.
        /// </summary>
        RSERV_ERR_TYPE WriteRTGSProcInfoRec(string _id, EtyRTGSProcInfoItem _newRtgsPI);
        RSERV_ERR_TYPE ModRTGSProcInfoRec(string _id, EtyRTGSProcInfoItem _newRtgsPI);
    }

    /// <summary>
    /// 终端用户(ISTUserCfg, "IUserCfg")
    /// </summary>
    public interface IUserCfg
    {
        /// <summary>
        /// Logout takes no arguments, so the call's own parameters do not say which session it
        /// ends.
        /// </summary>
        RSERV_ERR_TYPE Logout();
        /// <summary>
        /// The two Login overloads differ only by the out user record; leaving out that argument
        /// picks this two-argument form.
        /// </summary>
        RSERV_ERR_TYPE Login(string _userName, string _passWord);
        RSERV_ERR_TYPE Login(string userName, string passWord, out EtyISTUserInfo loginUserInfo);
        RSERV_ERR_TYPE GetUserList(int userId, out ArrayList userList);
        RSERV_ERR_TYPE GetUnGroupedUserList(out ArrayList userList);
        RSERV_ERR_TYPE Add(EtyISTUserInfo userInfo);
        RSERV_ERR_TYPE Update(UpdateField updateField, EtyISTUserInfo updateUserInfo);
        /// <summary>
        /// HeartBeat takes no user argument and returns the online user record through its out
        /// parameter.
        /// </summary>
        RSERV_ERR_TYPE HeartBeat(out EtyISTUserInfo _onlineUser);
        RSERV_ERR_TYPE Delete(int userId);
        RSERV_ERR_TYPE GetUserInfo(int userId, out EtyISTUserInfo userInfo);
        /// <summary>
        /// Takes two user ids, named as the user to merge from and the user to merge into.
        /// </summary>
        RSERV_ERR_TYPE ComBineGroups(int userIdFrom, int userIdTo);
        RSERV_ERR_TYPE ChangeAuthProperties(EtyISTSingleRight sRight);
    }
}

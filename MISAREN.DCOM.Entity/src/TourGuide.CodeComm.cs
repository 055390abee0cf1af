/*
 * Four enums give configuration kinds, release kinds, step kinds and result codes, each with a
 * block of base members counted from 0 and then aliases that reuse those numbers. Because aliases
 * share values, Enum.ToString on such a value may return any name that carries it, and a switch
 * cannot list two names with the same value as separate cases. Inserting a member into a base
 * block shifts every later base number, and the aliases, which name their base member, shift with
 * it.
 */
using System;

namespace MISAREN.DCOM.Entity
{
    //ISTStepCfgType改名为该名字 可能会更符合本来的名意
    public enum ISTCfgType
    {
        ACCOUNT,
        BANKAC,
        FUNDMAP,
        OPERATORINQUIRE,
        OPERATORVOUCHER,
        ALL,
        OPERATORRTGS,

        /// <summary>
        /// Each alias takes its base member's number; for example ISTCfgOperatorRTGS, OperatorRTGS
        /// and ISTCfgRTGSAccountInquirePrPs are all 6, the value of OPERATORRTGS, which comes after
        /// ALL at 5.
        /// </summary>
        ISTCfgAccount = ACCOUNT,
        ISTCfgBankAC = BANKAC,
        ISTCfgFundMap = FUNDMAP,
        ISTCfgOperatorInquire = OPERATORINQUIRE,
        ISTCfgOperatorVoucher = OPERATORVOUCHER,
        ISTCfgOperatorRTGS = OPERATORRTGS,
        Account = ACCOUNT,
        BankAC = BANKAC,
        Fund = FUNDMAP,
        OperatorInquire = OPERATORINQUIRE,
        OperatorVoucher = OPERATORVOUCHER,
        OperatorRTGS = OPERATORRTGS,
        /// <summary>
        /// Group is the only alias for ALL, 5.
        /// </summary>
        Group = ALL,
        ISTCfgInquirePrPs = OPERATORINQUIRE,
        ISTCfgPublicVoucherPrPs = OPERATORVOUCHER,
        ISTCfgRTGSAccountInquirePrPs = OPERATORRTGS,
        ISTCfgPublicBankAccountPrPs = BANKAC,
    }

    public enum RELEASE_TYPE_DCOM
    {
        /// <summary>
        /// SIMPLE_VER is 0, so a default or unset RELEASE_TYPE_DCOM reads as SIMPLE_VER.
        /// </summary>
        SIMPLE_VER,
        EKEY_VER,
    }

    public enum ISTStepCfgType
    {
        VOUCHER,
        FJY,
        CLEAR,
        GGT,

        /// <summary>
        /// COMMON_STEP and RSTCfg both equal FJY, 1, APP_STEP and HKSTCfg both equal GGT, 3, and
        /// bizType and MAIN equal VOUCHER, 0, which is also the enum's default value.
        /// </summary>
        ASTCfg = VOUCHER,
        RSTCfg = FJY,
        TSTCfg = CLEAR,
        HKSTCfg = GGT,
        COMMON_STEP = FJY,
        APP_STEP = GGT,
        CLEAR_STEP = CLEAR,
        bizType = VOUCHER,
        MAIN = VOUCHER,
    }

    /// <summary>
    /// The doc-comment numbers 0 to 27 are the actual values, since the base members count up from
    /// OK with none set by hand; appending new base codes after RS_ERR_VERSION_NEED_UPDATE keeps
    /// every existing number.
    /// </summary>
    [Serializable()]
    public enum RSERV_ERR_TYPE
    {
        /// <summary>
        /// 0:正常
        /// </summary>
        OK,
        /// <summary>
        /// 1：客户端非法调用本服务器
        /// </summary>
        CLIENT_INVALID,
        /// <summary>
        /// 2：服务器未连接
        /// </summary>
        SERVER_NOT_CONNECTED,
        /// <summary>
        /// 3：类型无效
        /// </summary>
        TYPE_INVALID,
        /// <summary>
        /// 4：DBF错误
        /// </summary>
        DBF_ERROR,
        /// <summary>
        /// 5：文件发送不成功
        /// </summary>
        FILE_SEND_FAILED,
        /// <summary>
        /// 6：文件创建不成功
        /// </summary>
        FILE_CREATE_FAILED,
        /// <summary>
        /// 7：文件追加不成功
        /// </summary>
        FILE_APPEND_FAILED,
        /// <summary>
        /// 8：文件没找到
        /// </summary>
        FILE_NOT_FIND,
        /// <summary>
        /// 9：无数据，%s
        /// </summary>
        ZJSXREC_MY_ERROR,
        /// <summary>
        /// 10：服务器忙
        /// </summary>
        DCOM_IS_BUSY,
        /// <summary>
        /// 11：失败
        /// </summary>
        FAIL,
        /// <summary>
        /// 12：用户ID无效
        /// </summary>
        INVALID_USER,//用户ID无效
        /// <summary>
        /// 13：口令错
        /// </summary>
        PASSWORD_ERROR,//口令错
        /// <summary>
        /// 14：文件已存在
        /// </summary>
        FILE_ALREADY_EXIST,
        /// <summary>
        /// 15：数据为空
        /// </summary>
        NULL_DATA,
        /// <summary>
        /// 16：更新失败，Bz值不正确
        /// </summary>
        BZ_NOT_MATCHED,  //更新失败，数据库中Bz值不正确
        /// <summary>
        /// 17：凭证校验位不一致
        /// </summary>
        VOUCHER_CHECK_NOT_MATCHED,
        /// <summary>
        /// 18：无效的操作
        /// </summary>
        INVALID_OPERATION, //无权操作的操作  OR 无效的操作
        /// <summary>
        /// 19：权限不足被拒绝
        /// </summary>
        PERMISSION_REJECT, //权限不足  被拒绝
        /// <summary>
        /// 20：已经在线
        /// </summary>
        USER_EXISTED,
        /// <summary>
        /// 21：用户已离线
        /// </summary>
        USER_OFFLINE,
        /// <summary>
        /// 22：用户已上线
        /// </summary>
        USER_ONLINE,
        /// <summary>
        /// 23：TNOVR_ERROR ->IST COUNT_ERROR
        /// </summary>
        IST_COUNT_ERROR,
        /// <summary>
        /// 24：服务器上没有数据
        /// </summary>
        NULL_REMAIN,
        /// <summary>
        /// 25：要传输的数据在服务器中已经存在
        /// </summary>
        DATA_EXIST,
        /// <summary>
        /// 26：功能没有实现结束，时间未到
        /// </summary>
        EXECUTE_ENDED,
        /// <summary>
        /// 27：版本需要更新（登录仍然成功）
        /// </summary>
        RS_ERR_VERSION_NEED_UPDATE,

        // The other parts of the gateway spell these codes their own ways; each name below has
        // the value of the code it stands for.
        success = OK,
        /// <summary>
        /// Every name from success down to RMRC_OK is 0, so a test such as code ==
        /// RSERV_ERR_TYPE.OK also accepts a value produced through ERR_Non_Error or RMRC_OK.
        /// </summary>
        ok = OK,
        Success = OK,
        SUCCESS = OK,
        NO_ERROR = OK,
        RSERV_ERR_NONE = OK,
        RSERV_ERR_NONE_DCOM = OK,
        RSERV_ERR_SUCCESS = OK,
        RSERV_ERR_SUCCEED = OK,
        RSERV_ERR_CALL_NONE = OK,
        RSERV_OK = OK,
        RSERV_SUCCESS = OK,
        RS_ERR_SUCCESS = OK,
        RS_ERR_HEART_BEAT_OK = OK,
        RE_SUCCESS = OK,
        ERR_SUCCESS = OK,
        ERR_OK = OK,
        ERR_T_OK = OK,
        ERR_Non_Error = OK,
        CODE_ISTCFG_SUCCESS = OK,
        RMRC_OK = OK,
        /// <summary>
        /// RSERV_ERR_NONE_ISCP is 2, SERVER_NOT_CONNECTED, not 0 like RSERV_ERR_NONE, so a test for
        /// OK does not accept it.
        /// </summary>
        RSERV_ERR_NONE_ISCP = SERVER_NOT_CONNECTED,
        RSERV_ERR_ROPEN_NOTLOGIN_ISCP = SERVER_NOT_CONNECTED,
        Invalid_Input = TYPE_INVALID,
        RSERV_ERR_INPARAM = TYPE_INVALID,
        RSERV_ERR_INVALIDPARAM = TYPE_INVALID,
        RSERV_ERR_INV_BIZ_TYPE = TYPE_INVALID,
        RSERV_BIZ_NAME_IS_INVALID = TYPE_INVALID,
        RSERV_ERR_ZDGD_BIZ_TYPE_NOT_COMPLIED = TYPE_INVALID,
        ERR_S_BIZTYPE_REC_CODE_ERR = TYPE_INVALID,
        ERR_ReservedParmInfoOfBizType_Invalid = TYPE_INVALID,
        CODE_ISTCFG_FAIL_ARG_BIZTYPE = TYPE_INVALID,
        RSERV_ERR_FILEIO = DBF_ERROR,
        RSERV_ERR_FileIO = DBF_ERROR,
        RSERV_ERR_ISCPSERV = FILE_SEND_FAILED,
        RSERV_ERR_FILE_CREATE = FILE_CREATE_FAILED,
        RSERV_ERR_FILE_WRITE = FILE_APPEND_FAILED,
        RSERV_ERR_FILE_NOT_FIND = FILE_NOT_FIND,
        /// <summary>
        /// Every name from fail to CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_LIST_CHECK_SQLITE_FAIL is
        /// 11, so database, download and internal failures cannot be told apart once stored as a
        /// number.
        /// </summary>
        fail = FAIL,
        DB_Error = FAIL,
        DATABASE_ERROR = FAIL,
        UNKNOWERR = FAIL,
        ADD_NOT_SUCCSESS = FAIL,
        RSERV_INVALID_UNKNOWN = FAIL,
        RSERV_ERR_DOWNLOAD_FAIL = FAIL,
        RSERV_ERR_ZDGD_UNKNOWN_ERROR = FAIL,
        RSERV_ERR_ZDGD_CHECK_ZDGD_DB_DAY_TABLE_FAILED = FAIL,
        RE_GET_INFOREC_FAILED = FAIL,
        RMRC_ORDR_OPER_FAILED = FAIL,
        RS_ERR_UNKOWN = FAIL,
        RS_ERR_OTHER = FAIL,
        ERR_SYS = FAIL,
        ERR_S_BIZ_EXE_FAIL = FAIL,
        ERR_IST_CheckZDGDInfoDatabase_Failed = FAIL,
        CODE_ISTCFG_FAIL_INTERNAL_ERROR_EXCEPTION = FAIL,
        CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_CHECK_SQLITE_FAIL = FAIL,
        CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_LIST_CHECK_SQLITE_FAIL = FAIL,
        RS_ERR_USER_NOT_EXIST = INVALID_USER,
        RS_ERR_USER_NOT_FOUND = INVALID_USER,
        RS_ERR_PASSWORD_WRONG = PASSWORD_ERROR,
        RSERV_ERR_FILE_EXISTED = FILE_ALREADY_EXIST,
        /// <summary>
        /// NULL_DATA, 15, also takes JAVA_BIZ_HANDLER_ERROR and ERR_CASHACCT_NOT_EXIST, so reading
        /// 15 back gives no hint of which name was used.
        /// </summary>
        Non_Data = NULL_DATA,
        ERR_NOEXIST = NULL_DATA,
        RSERV_ERR_NOTFOUNDRECORD = NULL_DATA,
        RE_GET_INFOREC_EMPTY = NULL_DATA,
        JAVA_BIZ_HANDLER_ERROR = NULL_DATA,
        ERR_CASHACCT_NOT_EXIST = NULL_DATA,
        RSERV_ERR_ZDGD_CONFITEM_NOT_EXIST = NULL_DATA,
        CODE_ISTCFG_GET_ZDGD_CA_ACCOUNT_RIGHT_NOT_FOUND_DATA = NULL_DATA,
        Matching_Error = VOUCHER_CHECK_NOT_MATCHED,
        ERR_NOT_MATCH = VOUCHER_CHECK_NOT_MATCHED,
        /// <summary>
        /// The record-state and authorisation-state error names all become INVALID_OPERATION, 18.
        /// </summary>
        ERR_REC_STATE = INVALID_OPERATION,
        ERR_AUTH_STATE = INVALID_OPERATION,
        ERR_CANCALE_CHK_STATE = INVALID_OPERATION,
        ERR_CANCALE_AUTH_STATE = INVALID_OPERATION,
        /// <summary>
        /// RSERV_ERR_MISMATCH maps to PERMISSION_REJECT, 19, not to VOUCHER_CHECK_NOT_MATCHED, 17.
        /// </summary>
        Non_Right = PERMISSION_REJECT,
        RS_ERR_ADM_ONLY = PERMISSION_REJECT,
        ERR_AUTHORITY = PERMISSION_REJECT,
        RSERV_ERR_MISMATCH = PERMISSION_REJECT,
        RS_ERR_USER_LOGINED = USER_EXISTED,
        RS_ERR_ISTUSER_CHANGED = USER_OFFLINE,
        ERR_APP_UNLOGIN = USER_OFFLINE,
        RS_ERR_ISTCOUSER_FULL = IST_COUNT_ERROR,
        /// <summary>
        /// Rtgs_No_Cash_For_Use and RSERV_ERR_ZDGD_SUBCASH_NUM_NOT_ENOUGH both come back as
        /// NULL_REMAIN, 24.
        /// </summary>
        Rtgs_No_Cash_For_Use = NULL_REMAIN,
        RSERV_ERR_ZDGD_SUBCASH_NUM_NOT_ENOUGH = NULL_REMAIN,
        Record_Exist = DATA_EXIST,
        ERR_RECORD_ALREADY_EXIST = DATA_EXIST,
        RSERV_ERR_ZDGD_SUBCASH_ID_HAS_SUBCASHED = DATA_EXIST,
        Is_Ended = EXECUTE_ENDED,
        RSERV_ERR_ZDGD_BIZ_ITEM_HAS_ENDED = EXECUTE_ENDED
    }
}

/*
 * Defines a callback type that takes a user name, an enum of file transfer task states and an enum
 * of message kinds. FileTaskStatus has five values, 0 to 4, and MSGTYPE counts up from
 * CALL_WS_ERROR at 0 to BACKUP_DBF at 36, each followed by English aliases for the same numbers.
 */
namespace MISAREN.DCOM.Entity
{
    public delegate void DelegateRefreshHeartBeatTimeBy(string _userName);

    /// <summary>
    /// The first five member names are the Chinese display texts. The names after them are other
    /// spellings of the same values, so ToString may give one of those instead.
    /// </summary>
    public enum FileTaskStatus
    {
        等待传输,
        需要手工申请,
        正在传输,
        传输停止,
        完成传输,

        /// <summary>
        /// FAIL, Error, ERROR and CANCEL all map to 传输停止, 3, so a cancelled task and a failed one
        /// store the same number.
        /// </summary>
        CREATE = 等待传输,
        Ready = 等待传输,
        WAITING = 等待传输,
        HAULTED = 需要手工申请,
        /// <summary>
        /// WAITING is 0 but Waiting is 1, so Enum.Parse with ignoreCase set may return either value
        /// for that text.
        /// </summary>
        Waiting = 需要手工申请,
        INOUPBEGIN = 正在传输,
        STARTED = 正在传输,
        TRANSMITTAL = 正在传输,
        FAIL = 传输停止,
        Error = 传输停止,
        ERROR = 传输停止,
        CANCEL = 传输停止,
        COMPLETE = 完成传输,
        Complete = 完成传输,
        FINISHED = 完成传输,
        OK = 完成传输
    }
    public enum MSGTYPE
    {
        CALL_WS_ERROR,
        WELCOME_MSG,
        WS_RES_ERROR,
        UNZIP_FAILED,
        ZIP_FAILED,
        ACCESS_FILE_ERROR,
        CLBZ_NOT_MODI,
        CLBZ_SKIP,
        DSP_RECNO,
        DBF_STRUCT_ERROR,
        FILE_PERMIT_ERROR,
        FILE_NOT_EXIST,
        CREATE_DIR_ERROR,
        CALL_FUNC_ERROR,
        FILE_UPLOAD_OK,
        FILE_DOWNLOAD_OK,
        FILE_UPLOAD_AFFTER_DEADLINE,
        START_LOGIN,
        LOGIN_OK,
        LOGOUT_OK,
        SYS_QUITTING,
        START_SEND_FILE,
        SEND_FILE_DISABLE,
        CHECK_FILE_FIELD_INVALID,
        CHECK_FILE_FIELD_VALUE_INVALID,
        CHECK_FILE_STRUCT_INVALID,
        CHECK_FILE_OK,
        SYSTEM_OUTOFDATE,
        FILE_MODIFIED,
        SHOW_TIME,
        CERT_ERROR,
        ADJUST_TIME,
        TNOVR_ERROR,
        ORDERCHECK_ERROR,
        REC_WITH_DEL,
        WT_HUB_ERROR,
        BACKUP_DBF,

        // Names used by the file transfer and configuration code for the messages above.
        EXCEPTION = CALL_FUNC_ERROR,
        /// <summary>
        /// Each alias names a message above, for example PACKERROR2 is START_SEND_FILE, 21,
        /// UPLOAD_OVERDUE is FILE_UPLOAD_AFFTER_DEADLINE, 16, and NORMALERROR and UPLOAD_TSFF are
        /// both ACCESS_FILE_ERROR, 5.
        /// </summary>
        NORMALERROR = ACCESS_FILE_ERROR,
        UPLOAD_TSFF = ACCESS_FILE_ERROR,
        PERMISSIONDENIED = FILE_PERMIT_ERROR,
        LISTFILETYPEERROR2 = CREATE_DIR_ERROR,
        PACKERROR2 = START_SEND_FILE,
        PACKERROR3 = SEND_FILE_DISABLE,
        PACKERROR4 = CHECK_FILE_FIELD_INVALID,
        PACKERROR6 = CHECK_FILE_FIELD_VALUE_INVALID,
        PACKERROR7 = CHECK_FILE_STRUCT_INVALID,
        UPLOAD_OVERDUE = FILE_UPLOAD_AFFTER_DEADLINE,
        UPLOADLOG_CALLWEBSERVICE_FAIL = CALL_WS_ERROR,
        MSG_MSGWARN_PROGRAM_UPGRADE = SYSTEM_OUTOFDATE
    }
}

namespace MISAREN.DCOM.Entity
{
    public delegate void DelegateRefreshHeartBeatTimeBy(string _userName);

    /// <summary>
    /// The member names are Chinese identifiers and can be shown to the user directly by ToString;
    /// renaming them changes that display text.
    /// </summary>
    public enum FileTaskStatus
    {
        等待传输,
        需要手工申请,
        正在传输,
        传输停止,
        完成传输
    }
    /// <summary>
    /// Messages are numbered by their position, so lookups keyed by value depend on this order.
    /// </summary>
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
        BACKUP_DBF
    }
}

/*
 * WanMPackType numbers the packet types in four blocks starting at 1, 10, 100 and 200, with each
 * block counting up by one, followed by aliases for the same numbers. MessagePriority orders five
 * levels from VERYLOW at 0 to VERYHIGH at 4, so levels compare with less-than and greater-than. No
 * packet type is 0, so an unset WanMPackType matches no name and Enum.IsDefined returns false for
 * it.
 */
namespace MISAREN.DCOM.Entity.WanM
{
    public enum WanMPackType
    {
        /// <summary>
        /// 包类型：连接退出包
        /// </summary>
        LINKQUIT = 1,
        /// <summary>
        /// LINKLOGIN to LINKDOWNLOADMSG are 2 to 5; a member inserted here would renumber every
        /// later one up to the next explicit value.
        /// </summary>
        LINKLOGIN,
        LINKACKLOGIN,
        LINKUPLOADLOG,
        LINKDOWNLOADMSG,

        /// <summary>
        /// Query and ack codes alternate from 10, so each query is even and its ack the next odd
        /// number, for example CONFQUERYSERVERTIME 20 and CONFACKSERVERTIME 21.
        /// </summary>
        CONFQUERYFIELTYPE = 10,
        CONFACKFIELTYPE,
        CONFQUERYBROKERNO,
        CONFACKBROKERNO,
        CONFQUERYSYSPARAM,
        CONFACKSYSPARAM,
        CONFQEURYERRMSG,
        CONFACKERRMSG,
        CONFQEURYGROUP,
        CONFACKGROUP,
        CONFQUERYSERVERTIME,
        CONFACKSERVERTIME,
        CONFQUERYKHDH,
        CONFACKKHDH,

        INSTINFO = 100,
        INSTACKINFO,
        INSTSXDATA,
        INSTSXERR,
        INSTSXSKIP,
        INSTACKSXDATA,
        INSTXXDATA,
        LINKSESSION,
        LINKACKSEEEION,
        SESSIONQUIT,
        INSTERRORDER,

        /// <summary>
        /// FILEINFO to FILEACKCONFIGREQUEST run 200 to 218, and here an ack does not always follow
        /// its request: FILEACKHISTORYTASKQUERY is 215 while FILEHISTORYTASKQUERY is 209.
        /// </summary>
        FILEINFO = 200,
        FILEACKINFO,
        FILETASK,
        FILEBEGINTASK,
        FILESTOPTASK,
        FILEACKBEGINTASK,
        FILEACKSTOPTASK,
        FILEDATA,
        FILEDOWNLOADFINISH,
        FILEHISTORYTASKQUERY,
        FILEHISTORYREQUEST,
        FILEACKHISTORYREQUEST,
        FILEUPLOADREQUEST,
        FILEACKUPLOADREQUEST,
        FILEUPLOADFINISH,
        FILEACKHISTORYTASKQUERY,
        FILEACKUPLOADFINISH,
        FILECONFIGREQUEST,
        FILEACKCONFIGREQUEST,

        // Names the protocol engine (PacketType*) and the receive thread use for the codes above.
        PacketTypeQuit = LINKQUIT,
        PacketTypeLogin = LINKLOGIN,
        PacketTypeUploadLog = LINKUPLOADLOG,
        DownloadMsg = LINKDOWNLOADMSG,
        PacketTypeQueryFileType = CONFQUERYFIELTYPE,
        PacketTypeQueryBrokerNo = CONFQUERYBROKERNO,
        PacketTypeQueryConfig = CONFQUERYSYSPARAM,
        PacketTypeQueryErrMsg = CONFQEURYERRMSG,
        PacketTypeQueryGroup = CONFQEURYGROUP,
        PacketTypeQueryServerTime = CONFQUERYSERVERTIME,
        /// <summary>
        /// QueryServerTime is 21, the ack code, while PacketTypeQueryServerTime is 20.
        /// </summary>
        QueryServerTime = CONFACKSERVERTIME,
        PacketTypeQueryKHDH = CONFQUERYKHDH,
        PacketTypeInstInfo = INSTINFO,
        AckTnovrInfo = INSTACKINFO,
        PacketTypeOrder = INSTSXDATA,
        SXBadOrder = INSTSXERR,
        PacketTypeBadOrderRange = INSTSXSKIP,
        SXCfmInfo = INSTACKSXDATA,
        SXInstData = INSTXXDATA,
        PacketTypeSession = LINKSESSION,
        AckSession = LINKACKSEEEION,
        PacketTypeSessionQuit = SESSIONQUIT,
        ErrInst = INSTERRORDER,
        PacketTypeFileInit = FILEINFO,
        AckFileInit = FILEACKINFO,
        FileTaskData = FILETASK,
        PacketTypeFileTaskBegin = FILEBEGINTASK,
        PacketTypeFileTaskStop = FILESTOPTASK,
        AckFileTaskBegin = FILEACKBEGINTASK,
        AckFileTaskStop = FILEACKSTOPTASK,
        PacketTypeFileData = FILEDATA,
        FileData = FILEDATA,
        PacketTypeDownloadFileFinish = FILEDOWNLOADFINISH,
        PacketTypeFileTaskHistoryQuery = FILEHISTORYTASKQUERY,
        PacketTypeReqHistoryFile = FILEHISTORYREQUEST,
        AckReqHisFile = FILEACKHISTORYREQUEST,
        PacketTypeReqUploadFile = FILEUPLOADREQUEST,
        AckReqUploadFile = FILEACKUPLOADREQUEST,
        PacketTypeUploadFileFinish = FILEUPLOADFINISH,
        AckReqHisFileHistory = FILEACKHISTORYTASKQUERY,
        AckUploadFileFinish = FILEACKUPLOADFINISH,
        PacketTypeReqConfigFile = FILECONFIGREQUEST,
        AckReqCfgFile = FILEACKCONFIGREQUEST
    }
    /// <summary>
    /// 消息优先级
    /// </summary>
    public enum MessagePriority
    {   
        //非常低
        VERYLOW,
        //低
        LOW,
        //中
        MID,
        //高
        HIGH,
        //非常高
        VERYHIGH
    }
}

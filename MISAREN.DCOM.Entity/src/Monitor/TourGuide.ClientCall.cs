/*
 * Three enums number the monitor protocol's commands, fields and responses.
 */
using System;

namespace MISAREN.DCOM.Entity.Monitor
{
    public enum MONITOR_COMMAND_TYPE
    {
        //请求通知静态状态
        QuerySupportedVersion,
        QueryVersion,
        QueryDateTime,
        QueryStaticStatus,
        QueryRunStatus,
        QueryFJYBizRunStatus,
        QueryZJBizRunStatus,
        QuerySSKHBizRunStatus,
        QueryXMLBizRunStatus,

        /// <summary>
        /// The jump to 200 keeps SetVersion, HeartBeat and Error at 200, 201 and 202 however many
        /// query commands, now 0 to 8, are added before them.
        /// </summary>
        SetVersion = 200,
        HeartBeat = 201,
        Error = 202
    }

    public enum MONITOR_FIELD_TYPE
    {
        type,
        version,
        error,
        text,
        date,
        time,
        progVersion,
        systemType,
        certification,
        certificationExpireTime,
        brokerNo,
        userId,
        serverAddress,
        pendingOrderCount,
        sentOrderCount,
        successOrderCount,
        invalidOrderCount,
        tradeCount,
        commStatus,
        marketStatus,
        InvalidVersion,
        MalformedMessage,
        InvalidFieldName,
        NeedMessageType,
        UnknowMessage,
        UnknowField,
        MissingField,
        appCount,
        appIdr,
        appType,
        appSentOrderCount,
        appTradeCount
    }

    public enum MONITOR_RESPONSE_TYPE
    {
        /// <summary>
        /// SupportedVersion to XMLBizRunStatus are 0 to 8 and match the query commands by number,
        /// but HearBeat is 9 and Error 10 while their commands are 201 and 202, so map these by
        /// name, not by cast.
        /// </summary>
        SupportedVersion,
        Version,
        DateTime,
        StaticStatus,
        RunStatus,
        FJYBizRunStatus,
        ZJBizRunStatus,
        SSKHBizRunStatus,
        XMLBizRunStatus,
        HearBeat,
        Error,
        InvalidOperation,
        UnknownMessage
    }
}

/*
 * Result codes for connecting to the upstream master station, including cancellation and shutdown.
 */
namespace MISAREN.DCOM.WanM
{
    /// <summary>
    /// 与上级主站通信连接的结果
    /// </summary>
    public enum CONNECTION_RESULT
    {
        OK = 0,
        FAIL = 1,
        USERCANCEL = 2,
        WAITTING = 3,
        ENDINGCONNECTION = 4,
    }
}

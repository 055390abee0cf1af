/*
 * Reply packet carrying the server's current time as the string NowTime.
 */
namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 超文本传输协议HTTP（getservertime）获取服务器时间应答包的实体类（扩展自PackHeader）
    /// </summary>
    public class PktAckServerTime : PackHeader
    {
        public string NowTime;
    }
}

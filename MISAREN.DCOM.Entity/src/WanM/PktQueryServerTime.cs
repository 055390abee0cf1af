namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 超文本传输协议HTTP（getservertime）获取服务器时间请求包的实体类（扩展自PackHeader）
    /// </summary>
    public class PktQueryServerTime : PackHeader
    {
    }
}

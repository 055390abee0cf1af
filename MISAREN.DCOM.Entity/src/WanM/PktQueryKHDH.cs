namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 超文本传输协议HTTP（QRYCBSD）查询客户代号的包的类（扩展自PackHeader）
    /// </summary>
    public class PktQueryKHDH : PackHeader
    {
    }
}

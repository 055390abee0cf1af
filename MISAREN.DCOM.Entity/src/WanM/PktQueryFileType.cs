namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 超文本传输协议HTTP（QRYFILEPARM）查询文件类型的类（扩展自PackHeader）
    /// </summary>
    public class PktQueryFileType : PackHeader
    {
    }
}

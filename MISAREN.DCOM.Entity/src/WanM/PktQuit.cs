namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 超文本传输协议HTTP（QQUIT）通知下线包的实体类（扩展自PackHeader）
    /// </summary>
    public class PktQuit : PackHeader
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID;
    }
}

namespace MISAREN.OnlineUpdate
{
    /// <summary>
    /// 管理在线更新实例
    /// </summary>
    public class ManageOnlineUpdating
    {
        /// <summary>
        /// 在线更新对象获取的接口、类型建选为私有
        /// </summary>
        /// <returns>在线更新对象实例</returns>
        public static IOnlineUpdate GetIOnlineUpdate()
        {
            // Each call builds a new OnlineUpdate, so no timer, update file name or event
            // subscription is shared between instances.
            return new OnlineUpdate();
        }        
    }
}

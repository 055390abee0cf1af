namespace MISAREN.DCOM.Common.ConstString
{
    /// <summary>
    /// 远程调用上下文(CallContext)中的数据名
    /// </summary>
    public static class RemotingOperateTag
    {
        /// <summary>
        /// 调用方IP地址, 由ClientIPServerSinkProvider在服务端放入
        /// </summary>
        public const string ClientIPAddress = "ClientIPAddress";
    }
}

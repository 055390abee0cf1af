namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 客户代号的类
    /// </summary>
    public class KHDH
    {
        /// <summary>
        /// Unlike the packet classes, KHDH does not extend PackHeader; it holds one code.
        /// </summary>
        public string khdh;
    }
}

namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// 每行数据的说明
    ///instName	string	最长30000个字节（与表结构对应）
    ///groupName	string	最长30000个字节（与表结构对应）
    ///recNo	uint	Non-Neg Integer（与表结构对应）
    ///bizSvc	string	最长30000个字节（与表结构对应）
    /// </summary>
    public class PktErrInst : PackHeader
    {
        /// <summary>
        /// Each string field mirrors its table column, up to 30000 bytes; RecNo is unsigned, so it
        /// is never negative.
        /// </summary>
        public string InstName;
        public string GroupName;
        public uint RecNo;
        public string BizSvc;
    }
}

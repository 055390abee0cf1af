using System;

namespace MISAREN.DCOM.Entity.ZDYW
{
    /// <summary>
    /// [Title:] [ClassName:EtyTZXX]
    /// [Description:]通知信息实体类。
    /// [Remarks:]</summary>
    [Serializable]
    public class EtyTZXX
    {
        /// <summary>
        /// 发起方应用标识,可省缺
        /// </summary>
        public String FrAppIdr = "";
        /// <summary>
        /// 发起方用户标识
        /// </summary>
        public String FrUsrIdr = "";
        /// <summary>
        /// 发起方账户
        /// </summary>
        public String FrAcct = "";
        /// <summary>
        /// 目的方应用标识,可省缺
        /// </summary>
        public String ToAppIdr = "";
        /// <summary>
        /// 目的方用户标识
        /// </summary>
        public String ToUsrIdr = "";
        /// <summary>
        /// 目的方账户
        /// </summary>
        public String ToAcct = "";
        /// <summary>
        /// 通知标题
        /// </summary>
        public String NtcTtl = "";
        /// <summary>
        /// 通知内容
        /// </summary>
        public String NtcCntnt = "";
        /// <summary>
        /// 通知时间
        /// </summary>
        public String NtcTm = "";
    }
}

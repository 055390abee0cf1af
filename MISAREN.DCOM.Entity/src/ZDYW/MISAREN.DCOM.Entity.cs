using System;

namespace MISAREN.DCOM.Entity.ZDYW
{
    /// <summary>
    /// [Title:] [ClassName:EtyZDSXWT]
    /// [Description:]指定事项委托实体类。
    /// [Remarks:]</summary>
    [Serializable]
    public class EtyZDSXWT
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
        /// 业务种类
        /// </summary>
        public String BizCode = "";
        /// <summary>
        /// 委托申报交易序号
        /// </summary>
        public String SrlNo = "";
        /// <summary>
        /// 结算单位
        /// </summary>
        public String SttlmUnt = "";
        /// <summary>
        /// 托管单位
        /// </summary>
        public String CtdnUnt = "";
        /// <summary>
        /// 基金账户
        /// </summary>
        public String FndAcct = "";
        /// <summary>
        /// 业务类型
        /// </summary>
        public String BizTp = "";
        /// <summary>
        /// 委托人账户
        /// </summary>
        public String InstrAcct = "";
        /// <summary>
        /// 证券
        /// </summary>
        public String Scties = "";
        /// <summary>
        /// 数量
        /// </summary>
        public String Qty = "";
        /// <summary>
        /// 金额
        /// </summary>
        public String NetAmt = "";
        /// <summary>
        /// 清算日期
        /// </summary>
        public String SttlmDt = "";
        /// <summary>
        /// 委托类型
        /// </summary>
        public String InstrctnTp = "";
        /// <summary>
        /// 备注
        /// </summary>
        public String Desc = "";
    }
}


namespace MISAREN.DCOM.Entity.ZDYW
{
    /// <summary>
    /// [Title:] [ClassName:EtyZDXXHB]
    /// [Description:]指定事项回报实体类。
    /// [Remarks:]</summary>
    [Serializable]
    public class EtyZDXXHB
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
        /// 业务种类
        /// </summary>
        public String BizCode = "";
        /// <summary>
        /// 原交易序号
        /// </summary>
        public String OrgnlSrlNo = "";
        /// <summary>
        /// 委托申报交易序号
        /// </summary>
        public String SrlNo = "";
        /// <summary>
        /// 结算单位
        /// </summary>
        public String SttlmUnt = "";
        /// <summary>
        /// 托管单位
        /// </summary>
        public String CtdnUnt = "";
        /// <summary>
        /// 基金账户
        /// </summary>
        public String FndAcct = "";
        /// <summary>
        /// 业务类型
        /// </summary>
        public String BizTp = "";
        /// <summary>
        /// 投资人账户
        /// </summary>
        public String InvstrAcct = "";
        /// <summary>
        /// 证券
        /// </summary>
        public String Scties = "";
        /// <summary>
        /// 数量
        /// </summary>
        public String Qty = "";
        /// <summary>
        /// 金额
        /// </summary>
        public String NetAmt = "";
        /// <summary>
        /// 清算日期
        /// </summary>
        public String SttlmDt = "";
        /// <summary>
        /// 委托类型
        /// </summary>
        public String InstrctnTp = "";
        /// <summary>
        /// 备注
        /// </summary>
        public String Desc = "";
        /// <summary>
        /// 结果代码
        /// </summary>
        public String RsltCd = "";
    }
}

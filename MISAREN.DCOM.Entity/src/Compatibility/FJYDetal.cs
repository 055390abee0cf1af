using System;

namespace MISAREN.DCOM.Entity.Compatibility
{
    /// <summary>
    /// [Title:] [ClassName:MISAREN.DCOM.Entity.Compatibility.FJYDetal]
    /// [Description:]非结算帐户实体类。
    /// [Remarks:]</summary>
    [Serializable]
    public class FJYDetal
    {
        /// <summary>
        /// 交易序号
        /// </summary>
        public String SrlNo = "";
        /// <summary>
        /// 冻结编号
        /// </summary>
        public String FrznNo = "";
        /// <summary>
        /// 投资人账户
        /// </summary>
        public String InvstrAcct = "";
        /// <summary>
        /// 托管单位
        /// </summary>
        public String CtdnUnt = "";
        /// <summary>
        /// 份额类别
        /// </summary>
        public String ShrTp = "";
        /// <summary>
        /// 冻结状态
        /// </summary>
        public String LstStt = "";
        /// <summary>
        /// 标的数量
        /// </summary>
        public String TagQty = "";
        /// <summary>
        /// 结果代码
        /// </summary>
        public String RsltCd = "";
        /// <summary>
        /// 备注
        /// </summary>
        public String Desc = "";
        /// <summary>
        /// 备用字段一
        /// </summary>
        public String BYZD1 = "";
        /// <summary>
        /// 备用字段二
        /// </summary>
        public String BYZD2 = "";
        /// <summary>
        /// 备用字段三
        /// </summary>
        public String BYZD3 = "";
    }
}

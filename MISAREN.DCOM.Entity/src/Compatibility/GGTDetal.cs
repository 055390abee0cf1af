/*
 * Carries one detail record as public string fields only, each starting as "" so an unset field
 * reads empty rather than null. There are no properties, methods or checks, and [Serializable]
 * lets runtime formatters copy every field.
 */
namespace MISAREN.DCOM.Entity.Compatibility
{
    using System;

    [Serializable]
    public class GGTDetal
    {
        public string EttlmTp = "";
        public string RcvTm = "";
        public string RsltCd = "";
        public string Desc = "";
        public string EttlmNo = "";
        public string Scties = "";
        public string InvstrAcct = "";
        public string LstStt = "";
        public string ShrTp = "";
        public string CtdnUnt = "";
        public string FrznNo = "";
        public string Qty = "";
        public string FrznMn = "";
        public string EttlmIncd = "";
        public string BYZD1 = "";
        public string BYZD2 = "";
        public string BYZD3 = "";
    }
}

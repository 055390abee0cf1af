/*
 * Holds one record as a flat set of mutable values: a short ProcID, an array of FJYDetal items,
 * six public From/To string fields, a long run of string properties, and a few DateTime, int, char
 * and FJYState members. Every property is a bare get/set pair over its own private field, with no
 * validation, conversion or cross-field rule. Callers may therefore set members in any order, and
 * no value is ever derived from another. Most string fields start as "", so an untouched property
 * reads as empty rather than null; netAmt and errorMsg are the string exceptions and start null.
 */
namespace MISAREN.DCOM.Entity.Compatibility
{
    using System;

    /// <summary>
    /// Runtime formatters such as BinaryFormatter store every field under its field name, private
    /// ones included. Renaming or retyping a field here, even one like pageNubmer, makes it stop
    /// lining up with data serialized before the change.
    /// </summary>
    [Serializable]
    public class FJYInfo
    {
        /// <summary>
        /// A public field with no property wrapper, so it starts at 0 and is missed by any code
        /// that reflects over properties only.
        /// </summary>
        public short ProcID;
        /// <summary>
        /// Never initialized here, so it stays null until a caller assigns an array. Code that
        /// loops over it must check for null first.
        /// </summary>
        public FJYDetal[] FJYMXData;
        /// <summary>
        /// These six are public fields rather than properties, each starting as "". Like the
        /// private fields, they still read as null if a caller assigns null.
        /// </summary>
        public string FrAppIdr = "";
        public string FrUsrIdr = "";
        public string FrAcct = "";
        public string ToAppIdr = "";
        public string ToUsrIdr = "";
        public string ToAcct = "";
        /// <summary>
        /// Several fields are declared in one statement, each with its own "" initializer. The
        /// exposing property name does not always mirror the field: lstStt is exposed as ListSts,
        /// so searching by property name alone will not find it.
        /// </summary>
        private string
        tradId = "", srcTradId = "", tradSts = "", grsSttlSts = "",
        bizTp = "", bizSvc = "", instrctnTp = "", clntOrdrId = "", scties = "",
        invstrAcct = "", orgnlBizTp = "", sttlmAcct = "", dvddPlcy = "", ctdnUnt = "", shrTp = "", lstStt = "", trdblInd = "", orgnlSrlNo = "",
        qty = "", authTp = "", authNm = "", orgnlFrznNo = "";

        /// <summary>
        /// The four names start as "", while the matching int ids start at 0 and the times at
        /// DateTime.MinValue. A fresh object therefore has blank names and zero ids rather than
        /// nulls.
        /// </summary>
        private string fillerName = "", checkerName = "", autherName = "",senderName="";
        /// <summary>
        /// frznPrd through desc each get their own declaration line but follow the same rule as the
        /// blocks above: "" by default, replaced by whatever the setter receives.
        /// </summary>
        private string frznPrd = "";
        private string prvSrlNo = "";
        private string clrSrlNo = "";
        private string srlNo = "";
        private string rcvTime = "";
        private string rsltCd = "";
        private string desc = "";
        /// <summary>
        /// This block includes nr1, nr2, rq1, rq2, clbz and byzd, which are exposed in upper case
        /// as NR1, NR2, RQ1, RQ2, CLBZ and BYZD. It also includes taAcct, exposed as TAAcct.
        /// </summary>
        private string
        frznNo = "", frznNo1 = "", frznNo2 = "", frznTp = "", frznSrlNo = "", toCtdnUnt = "", toInvstrAcct = "", trfTp = "", ctrctNo = "", clrDt = "", tradDt = "", execId = "", sttlmUnt = "", amt = "",
        sttlmDt = "", mtchgSts = "", rsn = "", orgnlDt = "", prc = "", exrcInd = "", tradTp = "", orgnlTradID = "", rglrShr = "", nmneeAcct = "", frSubAcct = "", toSubAcct = "", toCtdnAcct = "",
        toBndInvstrAcct = "", subAcct = "", chgRsn = "", chgDt = "", tndrOffrNo = "", appNo = "",
        ccyTp = "", fndNm = "", ttlFndVol = "", fndCd = "", nav = "", ntValDt = "", ntValTp = "", sndDt = "", lrgRedmFlg = "", brchCd = "", appAmt = "", appVol = "", taAcct = "", dscntRt = "", stdBndCd = "", dscntDt = "", nr1 = "", nr2 = "", rq1 = "", rq2 = "", clbz = "", byzd = "";
        /// <summary>
        /// caseno, cdscd, cdsqty, sctyid and sctyqty are exposed with different casing as CaseNo,
        /// CDSCd, CDSQty, SctyID and SctyQty. This matters when matching fields to properties by
        /// name.
        /// </summary>
        private string
        caseno = "", crtlTp = "", tradUnt = "", tradUntNm = "",
        netCptl = "", ttlAsst = "", maxAmt = "", amtExcdThrshld = "", ctctPrsn = "", phneNb = "", nm = "",
        qryTp = "", dcmId = "",  aplyTm = "", aplySts = "", tp = "", cdscd = "", cdsqty = "", sctyid = "", sctyqty = "";
        /// <summary>
        /// Unlike the date-like strings elsewhere, such as clrDt and tradDt, these two are real
        /// DateTime values. They start at DateTime.MinValue, and nothing checks that frDt is not
        /// after toDt.
        /// </summary>
        private DateTime frDt, toDt;
        /// <summary>
        /// The amount, fee and price values here are strings too. No sum or net figure is computed
        /// from them: sttlmNetAmt is stored independently of tradAmt and the fees.
        /// </summary>
        private string stmtDtls = "", tradOrdrId = "", clrBizTp = "", tradPbu = "", sttlmAcctNm = "", invstrAcctNm = "", ctrPtySttlmUnt = "", ctrPtySttlmUntNm = "", ctrPtyInvstrAcct = "", ctrPtyInvstrAcctNm = "", ctrSttlmAcct = "", ctrSttlmAcctNm = "", clrQty = "", clrPrc = "", accruedIntrst = "",
            ccyCd = "", tradAmt = "", stmpDty = "", trnstFee = "", rgltryFee = "", trfFee = "", clrFee = ""
            , servFee = ""
            , sttlmRskFnd = ""
            , sttlmNetAmt = ""
            , orgnlTradDt = ""
            , tradDir = ""
            , assoctnID = ""
            , ctrPtySubAcct = ""
            , ctrPtySubAcctNm = "";
        /// <summary>
        /// These three sit alongside rcvTime, rsltCd and desc as a separate set. Setting one set
        /// never touches the other.
        /// </summary>
        private string ywrcvTm = "", ywrsltcd = "", ywdesc = "";
        /// <summary>
        /// No initializer, so state holds the default value of FJYState until State is set.
        /// </summary>
        private FJYState state;
        /// <summary>
        /// Starts at 0; nothing in the class assigns or checks it other than the FJYId setter.
        /// </summary>
        private int fjyId;

        /// <summary>
        /// Both ints start at 0; groupid is exposed as GroupId.
        /// </summary>
        private int filler,groupid;
        /// <summary>
        /// Each role's time defaults to DateTime.MinValue. The class does not order them, so
        /// CheckTime may be earlier than FillTime if callers set it so.
        /// </summary>
        private DateTime fillTime;
        private int checker;
        private DateTime checkTime;
        private int auther;
        private DateTime authTime;
        private int sender;
        private DateTime sendTime;
        /// <summary>
        /// Has no initializer, so ErrorMsg reads null, not "", until it is set.
        /// </summary>
        private string errorMsg;

        /// <summary>
        /// The explicit 0 matches the int default. pageCount, pageNubmer and recordCount are not
        /// tied to each other: PageNumber can exceed PageCount, or be negative, without complaint.
        /// </summary>
        private int pageCount = 0;
        private int pageNubmer = 0;
        private int recordCount = 0;
        /// <summary>
        /// Defaults to DateTime.MinValue. The class never stamps it, so it keeps that value until
        /// GenerateDate is assigned.
        /// </summary>
        private DateTime generateDate;
        /// <summary>
        /// Returns exactly what was last stored; it is not counted from FJYMXData or any other
        /// member.
        /// </summary>
        public int RecordCount
        {
            get { return recordCount; }
            set { recordCount = value; }
        }

        /// <summary>
        /// Backed by the field pageNubmer; the property and field names differ in spelling.
        /// </summary>
        public int PageNumber
        {
            get { return pageNubmer; }
            set { pageNubmer = value; }
        }

        public int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; }
        }

        public DateTime GenerateDate
        {
            get { return generateDate; }
            set { generateDate = value; }
        }

        /// <summary>
        /// Declared apart from the other string fields and without an initializer, so NetAmt reads
        /// null on a fresh object where most string properties read "".
        /// </summary>
        private string netAmt;

        /// <summary>
        /// Any string, null included, is accepted. Nothing else in the class sets it, so an empty
        /// value only means no caller has set one.
        /// </summary>
        public string ErrorMsg
        {
            get { return errorMsg; }
            set { errorMsg = value; }
        }

        /// <summary>
        /// A plain int over groupid, defaulting to 0. No range or uniqueness is enforced.
        /// </summary>
        public int GroupId
        {
            get { return groupid; }
            set { groupid = value; }
        }

        /// <summary>
        /// The Sender, SenderName and SendTime trio follows the same pattern as the Auther, Checker
        /// and Filler trios below: an id, a name and a time, each set independently.
        /// </summary>
        public DateTime SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }

        public string SenderName
        {
            get { return senderName; }
            set { senderName = value; }
        }
        public int Sender
        {
            get { return sender; }
            set { sender = value; }
        }

        /// <summary>
        /// The Auther trio has no link to the others; setting AuthTime does not require Auther or
        /// AutherName to be set.
        /// </summary>
        public DateTime AuthTime
        {
            get { return authTime; }
            set { authTime = value; }
        }

        public string AutherName
        {
            get { return autherName; }
            set { autherName = value; }
        }
        public int Auther
        {
            get { return auther; }
            set { auther = value; }
        }

        /// <summary>
        /// The Checker trio works the same way; zero, "" and DateTime.MinValue stay in place until
        /// assigned.
        /// </summary>
        public DateTime CheckTime
        {
            get { return checkTime; }
            set { checkTime = value; }
        }

        public string CheckerName
        {
            get { return checkerName; }
            set { checkerName = value; }
        }
        public int Checker
        {
            get { return checker; }
            set { checker = value; }
        }

        /// <summary>
        /// The Filler trio is last of the four and is handled exactly like the others.
        /// </summary>
        public DateTime FillTime
        {
            get { return fillTime; }
            set { fillTime = value; }
        }

        public string FillerName
        {
            get { return fillerName; }
            set { fillerName = value; }
        }
        public int Filler
        {
            get { return filler; }
            set { filler = value; }
        }

        /// <summary>
        /// Returns the stored FJYState as is. The class has no transition rules, so any value may
        /// replace any other.
        /// </summary>
        public FJYState State
        {
            get { return state; }
            set { state = value; }
        }

        public int FJYId
        {
            get { return fjyId; }
            set { fjyId = value; }
        }

        /// <summary>
        /// From here on, each string property reads and writes its own field one-to-one. Setting
        /// one never changes another.
        /// </summary>
        public string BizTp
        {
            get { return bizTp; }
            set { bizTp = value; }
        }

        public string BizSvc
        {
            get { return bizSvc; }
            set { bizSvc = value; }
        }

        public string InstrctnTp
        {
            get { return instrctnTp; }
            set { instrctnTp = value; }
        }

        public string ClntOrdrId
        {
            get { return clntOrdrId; }
            set { clntOrdrId = value; }
        }

        public string Scties
        {
            get { return scties; }
            set { scties = value; }
        }

        public string InvstrAcct
        {
            get { return invstrAcct; }
            set { invstrAcct = value; }
        }

        public string OrgnlBizTp
        {
            get { return orgnlBizTp; }
            set { orgnlBizTp = value; }
        }

        public string SttlmAcct
        {
            get { return sttlmAcct; }
            set { sttlmAcct = value; }
        }

        public string DvddPlcy
        {
            get { return dvddPlcy; }
            set { dvddPlcy = value; }
        }

        public string CtdnUnt
        {
            get { return ctdnUnt; }
            set { ctdnUnt = value; }
        }

        public string ShrTp
        {
            get { return shrTp; }
            set { shrTp = value; }
        }

        /// <summary>
        /// Stores into lstStt, the one field whose name does not follow its property's spelling in
        /// this group.
        /// </summary>
        public string ListSts
        {
            get { return lstStt; }
            set { lstStt = value; }
        }

        public string TrdblInd
        {
            get { return trdblInd; }
            set { trdblInd = value; }
        }

        /// <summary>
        /// Like the other string properties, it stores text verbatim; any format, blank or null is
        /// kept as given.
        /// </summary>
        public string OrgnlSrlNo
        {
            get { return orgnlSrlNo; }
            set { orgnlSrlNo = value; }
        }
        /// <summary>
        /// Reads null on a fresh object because netAmt has no initializer, unlike Amt, TradAmt or
        /// SttlmNetAmt.
        /// </summary>
        public string NetAmt
        {
            get { return netAmt; }
            set { netAmt = value; }
        }

        /// <summary>
        /// A count held as a string, so "" and non-numeric text are both accepted. Any arithmetic
        /// must parse it first.
        /// </summary>
        public string Qty
        {
            get { return qty; }
            set { qty = value; }
        }

        public string AuthTp
        {
            get { return authTp; }
            set { authTp = value; }
        }

        public string AuthNm
        {
            get { return authNm; }
            set { authNm = value; }
        }

        public string OrgnlFrznNo
        {
            get { return orgnlFrznNo; }
            set { orgnlFrznNo = value; }
        }

        public string FrznPrd
        {
            get { return frznPrd; }
            set { frznPrd = value; }
        }

        public string PrvSrlNo
        {
            get { return prvSrlNo; }
            set { prvSrlNo = value; }
        }

        public string ClrSrlNo
        {
            get { return clrSrlNo; }
            set { clrSrlNo = value; }
        }

        public string SrlNo
        {
            get { return srlNo; }
            set { srlNo = value; }
        }

        /// <summary>
        /// RcvTime, RsltCd and Desc pair with YWRcvTm, YWRsltCd and YWDesc further down. The two
        /// sets are separate fields.
        /// </summary>
        public string RcvTime
        {
            get { return rcvTime; }
            set { rcvTime = value; }
        }

        public string RsltCd
        {
            get { return rsltCd; }
            set { rsltCd = value; }
        }

        public string Desc
        {
            get { return desc; }
            set { desc = value; }
        }

        /// <summary>
        /// FrznNo, FrznNo1 and FrznNo2 are three independent fields. Setting one does not copy to
        /// or clear the others.
        /// </summary>
        public string FrznNo
        {
            get { return frznNo; }
            set { frznNo = value; }
        }

        public string FrznNo1
        {
            get { return frznNo1; }
            set { frznNo1 = value; }
        }

        public string FrznNo2
        {
            get { return frznNo2; }
            set { frznNo2 = value; }
        }

        public string FrznTp
        {
            get { return frznTp; }
            set { frznTp = value; }
        }

        public string FrznSrlNo
        {
            get { return frznSrlNo; }
            set { frznSrlNo = value; }
        }

        public string ToCtdnUnt
        {
            get { return toCtdnUnt; }
            set { toCtdnUnt = value; }
        }

        public string ToInvstrAcct
        {
            get { return toInvstrAcct; }
            set { toInvstrAcct = value; }
        }

        public string TrfTp
        {
            get { return trfTp; }
            set { trfTp = value; }
        }

        public string CtrctNo
        {
            get { return ctrctNo; }
            set { ctrctNo = value; }
        }

        /// <summary>
        /// Dates stored as strings with no format check, unlike FrDt and ToDt, which are DateTime.
        /// </summary>
        public string ClrDt
        {
            get { return clrDt; }
            set { clrDt = value; }
        }

        public string TradDt
        {
            get { return tradDt; }
            set { tradDt = value; }
        }

        public string ExecId
        {
            get { return execId; }
            set { execId = value; }
        }

        public string SttlmUnt
        {
            get { return sttlmUnt; }
            set { sttlmUnt = value; }
        }

        /// <summary>
        /// Held as text, so a value like "1,000.50" is stored unchanged. Parsing and culture rules
        /// are left to callers.
        /// </summary>
        public string Amt
        {
            get { return amt; }
            set { amt = value; }
        }

        public string SttlmDt
        {
            get { return sttlmDt; }
            set { sttlmDt = value; }
        }

        public string MtchgSts
        {
            get { return mtchgSts; }
            set { mtchgSts = value; }
        }

        public string Rsn
        {
            get { return rsn; }
            set { rsn = value; }
        }

        public string OrgnlDt
        {
            get { return orgnlDt; }
            set { orgnlDt = value; }
        }

        /// <summary>
        /// Price stored as text; nothing multiplies it by Qty or ties it to Amt.
        /// </summary>
        public string Prc
        {
            get { return prc; }
            set { prc = value; }
        }

        public string ExrcInd
        {
            get { return exrcInd; }
            set { exrcInd = value; }
        }

        public string TradTp
        {
            get { return tradTp; }
            set { tradTp = value; }
        }

        public string OrgnlTradID
        {
            get { return orgnlTradID; }
            set { orgnlTradID = value; }
        }

        public string RglrShr
        {
            get { return rglrShr; }
            set { rglrShr = value; }
        }

        public string NmneeAcct
        {
            get { return nmneeAcct; }
            set { nmneeAcct = value; }
        }

        public string FrSubAcct
        {
            get { return frSubAcct; }
            set { frSubAcct = value; }
        }

        public string ToSubAcct
        {
            get { return toSubAcct; }
            set { toSubAcct = value; }
        }

        public string ToCtdnAcct
        {
            get { return toCtdnAcct; }
            set { toCtdnAcct = value; }
        }

        public string ToBndInvstrAcct
        {
            get { return toBndInvstrAcct; }
            set { toBndInvstrAcct = value; }
        }

        public string SubAcct
        {
            get { return subAcct; }
            set { subAcct = value; }
        }


        public string ChgRsn
        {
            get { return chgRsn; }
            set { chgRsn = value; }
        }

        public string ChgDt
        {
            get { return chgDt; }
            set { chgDt = value; }
        }


        /// <summary>
        /// TndrOffrNo and AppNo follow the same rule: "" until set, stored verbatim.
        /// </summary>
        public string TndrOffrNo
        {
            get { return tndrOffrNo; }
            set { tndrOffrNo = value; }
        }

        public string AppNo
        {
            get { return appNo; }
            set { appNo = value; }
        }

        public string CcyTp
        {
            get { return ccyTp; }
            set { ccyTp = value; }
        }

        public string FndNm
        {
            get { return fndNm; }
            set { fndNm = value; }
        }

        /// <summary>
        /// TtlFndVol and the fund values below are strings; no total is computed from AppVol or
        /// AppAmt.
        /// </summary>
        public string TtlFndVol
        {
            get { return ttlFndVol; }
            set { ttlFndVol = value; }
        }

        public string FndCd
        {
            get { return fndCd; }
            set { fndCd = value; }
        }

        public string Nav
        {
            get { return nav; }
            set { nav = value; }
        }

        public string NtValDt
        {
            get { return ntValDt; }
            set { ntValDt = value; }
        }

        public string NtValTp
        {
            get { return ntValTp; }
            set { ntValTp = value; }
        }

        public string SndDt
        {
            get { return sndDt; }
            set { sndDt = value; }
        }

        public string LrgRedmFlg
        {
            get { return lrgRedmFlg; }
            set { lrgRedmFlg = value; }
        }

        public string BrchCd
        {
            get { return brchCd; }
            set { brchCd = value; }
        }

        public string AppAmt
        {
            get { return appAmt; }
            set { appAmt = value; }
        }

        public string AppVol
        {
            get { return appVol; }
            set { appVol = value; }
        }

        public string TAAcct
        {
            get { return taAcct; }
            set { taAcct = value; }
        }

        public string DscntRt
        {
            get { return dscntRt; }
            set { dscntRt = value; }
        }

        public string StdBndCd
        {
            get { return stdBndCd; }
            set { stdBndCd = value; }
        }

        public string DscntDt
        {
            get { return dscntDt; }
            set { dscntDt = value; }
        }

        /// <summary>
        /// A char field, so it defaults to '\0' rather than "". An unset BZ1 or BZ2 reads as the
        /// null character, not an empty string.
        /// </summary>
        private char bz1;

        public char BZ1
        {
            get { return bz1; }
            set { bz1 = value; }
        }
        private char bz2;

        public char BZ2
        {
            get { return bz2; }
            set { bz2 = value; }
        }

        /// <summary>
        /// Backed by the lower-case nr1; NR2, RQ1, RQ2, CLBZ and BYZD below use the same
        /// upper/lower-case pairing.
        /// </summary>
        public string NR1
        {
            get { return nr1; }
            set { nr1 = value; }
        }

        public string NR2
        {
            get { return nr2; }
            set { nr2 = value; }
        }

        public string RQ1
        {
            get { return rq1; }
            set { rq1 = value; }
        }

        public string RQ2
        {
            get { return rq2; }
            set { rq2 = value; }
        }

        public string CLBZ
        {
            get { return clbz; }
            set { clbz = value; }
        }

        public string BYZD
        {
            get { return byzd; }
            set { byzd = value; }
        }

        /// <summary>
        /// Backed by caseno, whose casing differs from the property name.
        /// </summary>
        public string CaseNo
        {
            get { return caseno; }
            set { caseno = value; }
        }

        public string CrtlTp
        {
            get { return crtlTp; }
            set { crtlTp = value; }
        }

        public string TradUnt
        {
            get { return tradUnt; }
            set { tradUnt = value; }
        }

        public string TradUntNm
        {
            get { return tradUntNm; }
            set { tradUntNm = value; }
        }



        /// <summary>
        /// NetCptl, TtlAsst, MaxAmt and AmtExcdThrshld are stored separately. Nothing compares
        /// them, so AmtExcdThrshld is not derived from MaxAmt.
        /// </summary>
        public string NetCptl
        {
            get { return netCptl; }
            set { netCptl = value; }
        }

        public string TtlAsst
        {
            get { return ttlAsst; }
            set { ttlAsst = value; }
        }

        public string MaxAmt
        {
            get { return maxAmt; }
            set { maxAmt = value; }
        }

        public string AmtExcdThrshld
        {
            get { return amtExcdThrshld; }
            set { amtExcdThrshld = value; }
        }

        public string CtctPrsn
        {
            get { return ctctPrsn; }
            set { ctctPrsn = value; }
        }

        /// <summary>
        /// PhneNb keeps any text as given; no format or length check is applied.
        /// </summary>
        public string PhneNb
        {
            get { return phneNb; }
            set { phneNb = value; }
        }

        public string Nm
        {
            get { return nm; }
            set { nm = value; }
        }


        public string QryTp
        {
            get { return qryTp; }
            set { qryTp = value; }
        }

        public string DcmId
        {
            get { return dcmId; }
            set { dcmId = value; }
        }

        public string AplyTm
        {
            get { return aplyTm; }
            set { aplyTm = value; }
        }

        public string AplySts
        {
            get { return aplySts; }
            set { aplySts = value; }
        }

        public string Tp
        {
            get { return tp; }
            set { tp = value; }
        }
        /// <summary>
        /// CDSCd, CDSQty, SctyID and SctyQty map to the lower-case fields cdscd, cdsqty, sctyid and
        /// sctyqty.
        /// </summary>
        public string CDSCd
        {
            get { return cdscd; }
            set { cdscd = value; }
        }
        public string CDSQty
        {
            get { return cdsqty; }
            set { cdsqty = value; }
        }
        public string SctyID
        {
            get { return sctyid; }
            set { sctyid = value; }
        }

        public string SctyQty
        {
            get { return sctyqty; }
            set { sctyqty = value; }
        }

        /// <summary>
        /// FrDt and ToDt default to DateTime.MinValue. Callers testing whether they were set
        /// usually compare against that value.
        /// </summary>
        public DateTime FrDt
        {
            get { return frDt; }
            set { frDt = value; }
        }

        public DateTime ToDt
        {
            get { return toDt; }
            set { toDt = value; }
        }

        public string StmtDtls
        {
            get { return stmtDtls; }
            set { stmtDtls = value; }
        }

        public string TradOrdrId
        {
            get { return tradOrdrId; }
            set { tradOrdrId = value; }
        }

        public string ClrBizTp
        {
            get { return clrBizTp; }
            set { clrBizTp = value; }
        }

        public string TradPbu
        {
            get { return tradPbu; }
            set { tradPbu = value; }
        }

        public string SttlmAcctNm
        {
            get { return sttlmAcctNm; }
            set { sttlmAcctNm = value; }
        }

        public string InvstrAcctNm
        {
            get { return invstrAcctNm; }
            set { invstrAcctNm = value; }
        }

        public string CtrPtySttlmUnt
        {
            get { return ctrPtySttlmUnt; }
            set { ctrPtySttlmUnt = value; }
        }

        public string CtrPtySttlmUntNm
        {
            get { return ctrPtySttlmUntNm; }
            set { ctrPtySttlmUntNm = value; }
        }

        public string CtrPtyInvstrAcct
        {
            get { return ctrPtyInvstrAcct; }
            set { ctrPtyInvstrAcct = value; }
        }

        public string CtrPtyInvstrAcctNm
        {
            get { return ctrPtyInvstrAcctNm; }
            set { ctrPtyInvstrAcctNm = value; }
        }

        public string CtrSttlmAcct
        {
            get { return ctrSttlmAcct; }
            set { ctrSttlmAcct = value; }
        }

        public string CtrSttlmAcctNm
        {
            get { return ctrSttlmAcctNm; }
            set { ctrSttlmAcctNm = value; }
        }

        public string ClrQty
        {
            get { return clrQty; }
            set { clrQty = value; }
        }

        public string ClrPrc
        {
            get { return clrPrc; }
            set { clrPrc = value; }
        }

        public string AccruedIntrst
        {
            get { return accruedIntrst; }
            set { accruedIntrst = value; }
        }

        public string CcyCd
        {
            get { return ccyCd; }
            set { ccyCd = value; }
        }

        /// <summary>
        /// TradAmt and the fee properties that follow are plain strings. SttlmNetAmt is not
        /// recomputed when any of them change.
        /// </summary>
        public string TradAmt
        {
            get { return tradAmt; }
            set { tradAmt = value; }
        }

        public string StmpDty
        {
            get { return stmpDty; }
            set { stmpDty = value; }
        }

        public string TrnstFee
        {
            get { return trnstFee; }
            set { trnstFee = value; }
        }

        public string RgltryFee
        {
            get { return rgltryFee; }
            set { rgltryFee = value; }
        }

        public string TrfFee
        {
            get { return trfFee; }
            set { trfFee = value; }
        }

        public string ClrFee
        {
            get { return clrFee; }
            set { clrFee = value; }
        }

        public string ServFee
        {
            get { return servFee; }
            set { servFee = value; }
        }

        public string SttlmRskFnd
        {
            get { return sttlmRskFnd; }
            set { sttlmRskFnd = value; }
        }

        public string SttlmNetAmt
        {
            get { return sttlmNetAmt; }
            set { sttlmNetAmt = value; }
        }

        public string OrgnlTradDt
        {
            get { return orgnlTradDt; }
            set { orgnlTradDt = value; }
        }

        public string TradDir
        {
            get { return tradDir; }
            set { tradDir = value; }
        }

        public string AssoctnID
        {
            get { return assoctnID; }
            set { assoctnID = value; }
        }

        public string CtrPtySubAcct
        {
            get { return ctrPtySubAcct; }
            set { ctrPtySubAcct = value; }
        }

        public string CtrPtySubAcctNm
        {
            get { return ctrPtySubAcctNm; }
            set { ctrPtySubAcctNm = value; }
        }

        /// <summary>
        /// Separate from RcvTime, RsltCd and Desc; setting YWRsltCd leaves RsltCd unchanged, and
        /// the reverse holds too.
        /// </summary>
        public string YWRcvTm
        {
            get { return ywrcvTm; }
            set { ywrcvTm = value; }
        }

        public string YWRsltCd
        {
            get { return ywrsltcd; }
            set { ywrsltcd = value; }
        }

        public string YWDesc
        {
            get { return ywdesc; }
            set { ywdesc = value; }
        }

        /// <summary>
        /// tradId, srcTradId, tradSts and grsSttlSts are declared in the first field block but
        /// exposed at the end of the class. Their defaults are "".
        /// </summary>
        public string TradId
        {
            get { return tradId; }
            set { tradId = value; }
        }

        public string SrcTradId
        {
            get { return srcTradId; }
            set { srcTradId = value; }
        }

        public string TradSts
        {
            get { return tradSts; }
            set { tradSts = value; }
        }

        public string GrsSttlSts
        {
            get { return grsSttlSts; }
            set { grsSttlSts = value; }
        }

        
    }
}

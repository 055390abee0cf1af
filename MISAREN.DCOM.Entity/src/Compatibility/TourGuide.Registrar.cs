/*
 * GGTInfo is a serializable record for one entry of the GGTState workflow. It holds who filled,
 * checked, authorised and sent the entry, each stage as an ID, a name and a time, plus the current
 * State, a long set of string fields for the IST system and a detail array. Every member is a
 * plain field or a get/set pair with no checks, so nothing ties State to which stage fields are
 * set; the caller sets both. Binary serialization writes the private fields, not the properties,
 * so renaming a private field breaks reading data serialized before the rename.
 */
using System;

namespace MISAREN.DCOM.Entity.Compatibility
{
    /// <summary>
    /// The attribute makes every field, public and private, part of the serialized form; a new
    /// field must have a serializable type, or serializing the whole object fails.
    /// </summary>
    [Serializable()]//声明该类可以序列化
    public class GGTInfo
    {
        /// <summary>
        /// The From and To triples start as empty strings, not null, and are public fields with no
        /// property in front of them.
        /// </summary>
        public string FrAppIdr="";
        public string FrUsrIdr="";
        public string FrAcct="";
        public string ToAppIdr="";
        public string ToUsrIdr="";
        public string ToAcct="";

        private string fillerName = "";//批量回购日志申请人姓名
        /// <summary>
        /// generateDate has no initialiser, so until GenerateDate is set it holds
        /// DateTime.MinValue, as do the four stage time fields declared further down.
        /// </summary>
        private DateTime generateDate;
        public DateTime GenerateDate//批量回购日志产生日期
        {
            get { return this.generateDate; }
            set { this.generateDate = value; }
        }
        /// <summary>
        /// The name fields start as empty strings while their ID and time partners have no
        /// initialiser; ID, name and time are set separately, so one can be filled while the others
        /// are not.
        /// </summary>
        private string checkerName = ""; //批量回购日志复核人姓名
        private string autherName = "";//批量回购日志授权人姓名
        private string senderName = "";//批量回购日志审批人姓名
        private string errorMsg = "";//批量回购日志错误信息
        public string ErrorMsg
        {
            get { return this.errorMsg; }
            set { this.errorMsg = value; }
        }
        /// <summary>
        /// GroupId passes the raw groupid through in both directions with no adjustment.
        /// </summary>
        public int GroupId
        {
            get { return this.groupid; }
            set { this.groupid = value; }
        }
        /// <summary>
        /// The Sender, Auther, Checker and Filler groups each pair an int ID with a name and a
        /// time; an unset ID reads 0 and an unset time reads DateTime.MinValue.
        /// </summary>
        public DateTime SendTime				//批量回购日志发送时间
        {
            get { return this.sendTime; }
            set { this.sendTime = value; }
        }
        public string SenderName
        {
            get { return this.senderName; }
            set { this.senderName = value; }
        }
        public int Sender						//批量回购日志发送者ID
        {
            get { return this.sender; }
            set { this.sender = value; }
        }
        public DateTime AuthTime				//批量回购日志授权时间
        {
            get { return this.authTime; }
            set { this.authTime = value; }
        }
        public string AutherName
        {
            get { return this.autherName; }
            set { this.autherName = value; }
        }
        public int Auther						//批量回购日志授权人ID
        {
            get { return this.auther; }
            set { this.auther = value; }
        }
        public DateTime CheckTime				//批量回购日志复核时间
        {
            get { return this.checkTime; }
            set { this.checkTime = value; }
        }
        public string CheckerName
        {
            get { return this.checkerName; }
            set { this.checkerName = value; }
        }
        public int Checker						//批量回购日志复核人ID
        {
            get { return this.checker; }
            set { this.checker = value; }
        }
        public DateTime FillTime				//批量回购日志录入时间
        {
            get { return this.fillTime; }
            set { this.fillTime = value; }
        }
        public string FillerName
        {
            get { return this.fillerName; }
            set { this.fillerName = value; }
        }
        public int Filler						//批量回购日志录入者ID
        {
            get { return this.filler; }
            set { this.filler = value; }
        }

        /// <summary>
        /// ggtId has no initialiser, so GGTId reads 0 until it is assigned.
        /// </summary>
        private int ggtId;							//需要输入

        /// <summary>
        /// state starts as GGTState.FILLED because that member is 0, the default for an enum field,
        /// so a new GGTInfo already reads as filled.
        /// </summary>
        private GGTState state;						//批量回购日志记录状态
        private int filler;							//批量回购日志录入者ID
        private string ggtLSNo="";						//批量回购日志发送流水号
        private DateTime fillTime;					//批量回购日志录入时间
        private int checker;						//批量回购日志复核人ID
        private DateTime checkTime;					//批量回购日志复核时间
        private int auther;							//批量回购日志授权人ID
        private DateTime authTime;					//批量回购日志授权时间
        private int sender;							//批量回购日志发送者ID
        private DateTime sendTime;					//批量回购日志发送时间
        private int groupid;						//批量回购日志组编号必须从9开始 否则真正的组编号会减一

        //以下是跟业务系统的接口
        public GGTState State							//批量回购日志记录状态
        {
            get { return this.state; }
            // The setter takes any GGTState value, including a number with no named member, since
            // an enum field can hold any value of its underlying int.
            set { this.state = value; }
        }
        public string GGTLSNo								//批量回购日志发送流水号
        {
            get { return this.ggtLSNo; }
            set { this.ggtLSNo = value; }
        }
        public int GGTId
        {
            get { return this.ggtId; }
            set { this.ggtId = value; }
        }
        //IST系统需要的字段

        string bizTp = "";
        string bizSvc = "";
        string invstrAcct = "";
        string instrctnTp = "";
        string prvSrlNo = "";
        string refNo = "";
        string scties = "";
        string ctdnUnt = "";
        string ordrDtl = "";
        string shrTp = "";
        string qty = "";
        /// <summary>
        /// bz1 and bz2 start as a space character, not the zero character, so an unset flag reads
        /// as ' ' and a test for unset must compare with ' '.
        /// </summary>
        char bz1 = ' ';
        char bz2 = ' ';
        string toCtdnUnt = "";
        string nr1 = "";
        string nr2 = "";
        string rq1 = "";
        string rq2 = "";
        string ordrDt = "";
        string caseNo = "";
        string excAuth = "";
        string slPmt = "";
        string rcvTime = "";
        string frmCtdnUnt = "";
        string lstStt = "";
        string ettlmNo = "";
        string ettlmTp = "";
        string abstVt = "";
        string negVt = "";
        string affVt = "";
        string prxyNo = "";
        string annNo = "";
        string desc = "";
        string rsltCd = "";
        string crpActCd = "";
        string srlNo = "";
        /// <summary>
        /// clbz starts as a space, like bz1 and bz2, so CLBZ reads ' ' until it is set.
        /// </summary>
        char clbz = ' ';
        string fullNm = "";
        string gndr = "";
        string presntMtg = "";
        string byzd1 = "";
        string byzd2 = "";
        string byzd3 = "";
        string byzd4 = "";
        string byzd5 = "";

        ///检索需返回给外部应用的字段
        public string BizTp
        {
            get { return this.bizTp; }
            set { this.bizTp = value; }
        }
        public string BizSvc
        {
            get { return this.bizSvc; }
            set { this.bizSvc = value; }
        }
        public string InvstrAcct
        {
            get { return this.invstrAcct; }
            set { this.invstrAcct = value; }
        }
        public string InstrctnTp
        {
            get { return this.instrctnTp; }
            set { this.instrctnTp = value; }
        }
        public string PrvSrlNo
        {
            get { return this.prvSrlNo; }
            set { this.prvSrlNo = value; }
        }
        public string RefNo
        {
            get { return this.refNo; }
            set { this.refNo = value; }
        }
        public string Scties
        {
            get { return this.scties; }
            set { this.scties = value; }
        }
        public string CtdnUnt
        {
            get { return this.ctdnUnt; }
            set { this.ctdnUnt = value; }
        }
        public string OrdrDtl
        {
            get { return this.ordrDtl; }
            set { this.ordrDtl = value; }
        }
        public string ShrTp
        {
            get { return this.shrTp; }
            set { this.shrTp = value; }
        }
        public string Qty
        {
            // Qty is kept as text, so arithmetic needs the caller to parse it, and int.Parse on
            // the empty default throws FormatException.
            get { return this.qty; }
            set { this.qty = value; }
        }
        public char BZ1
        {
            get { return this.bz1; }
            set { this.bz1 = value; }
        }
        public char BZ2
        {
            get { return this.bz2; }
            set { this.bz2 = value; }
        }
        public string ToCtdnUnt
        {
            get { return this.toCtdnUnt; }
            set { this.toCtdnUnt = value; }
        }
        public string NR1
        {
            get { return this.nr1; }
            set { this.nr1 = value; }
        }
        public string NR2
        {
            get { return this.nr2; }
            set { this.nr2 = value; }
        }
        public string RQ1
        {
            // RQ1, RQ2, OrdrDt and RcvTime are strings, unlike the DateTime stage times, so their
            // format is whatever the caller writes.
            get { return this.rq1; }
            set { this.rq1 = value; }
        }
        public string RQ2
        {
            get { return this.rq2; }
            set { this.rq2 = value; }
        }
        public string OrdrDt
        {
            get { return this.ordrDt; }
            set { this.ordrDt = value; }
        }
        public string CaseNo
        {
            get { return this.caseNo; }
            set { this.caseNo = value; }
        }
        public string ExcAuth
        {
            get { return this.excAuth; }
            set { this.excAuth = value; }
        }
        public string SlPmt
        {
            get { return this.slPmt; }
            set { this.slPmt = value; }
        }
        public string RcvTime
        {
            get { return this.rcvTime; }
            set { this.rcvTime = value; }
        }
        public string FrmCtdnUnt
        {
            get { return this.frmCtdnUnt; }
            set { this.frmCtdnUnt = value; }
        }
        public string LstStt
        {
            get { return this.lstStt; }
            set { this.lstStt = value; }
        }
        public string EttlmNo
        {
            get { return this.ettlmNo; }
            set { this.ettlmNo = value; }
        }
        public string EttlmTp
        {
            get { return this.ettlmTp; }
            set { this.ettlmTp = value; }
        }
        public string AbstVt
        {
            get { return this.abstVt; }
            set { this.abstVt = value; }
        }
        public string NegVt
        {
            get { return this.negVt; }
            set { this.negVt = value; }
        }
        public string AffVt
        {
            get { return this.affVt; }
            set { this.affVt = value; }
        }
        public string PrxyNo
        {
            get { return this.prxyNo; }
            set { this.prxyNo = value; }
        }
        public string AnnNo
        {
            get { return this.annNo; }
            set { this.annNo = value; }
        }
        public string Desc
        {
            get { return this.desc; }
            set { this.desc = value; }
        }
        public string RsltCd
        {
            get { return this.rsltCd; }
            set { this.rsltCd = value; }
        }
        public string CrpActCd
        {
            get { return this.crpActCd; }
            set { this.crpActCd = value; }
        }
        public string SrlNo
        {
            get { return this.srlNo; }
            set { this.srlNo = value; }
        }

        public char CLBZ
        {
            get { return this.clbz; }
            set { this.clbz = value; }
        }
        //预披露专用字段
        public string FullNm
        {
            get { return this.fullNm; }
            set { this.fullNm = value; }
        }
        public string Gndr
        {
            get { return this.gndr; }
            set { this.gndr = value; }
        }
        public string PresntMtg
        {
            get { return this.presntMtg; }
            set { this.presntMtg = value; }
        }
        public string BYZD1
        {
            get { return this.byzd1; }
            set { this.byzd1 = value; }
        }
        public string BYZD2
        {
            get { return this.byzd2; }
            set { this.byzd2 = value; }
        }
        public string BYZD3
        {
            get { return this.byzd3; }
            set { this.byzd3 = value; }
        }
        public string BYZD4
        {
            get { return this.byzd4; }
            set { this.byzd4 = value; }
        }
        public string BYZD5
        {
            get { return this.byzd5; }
            set { this.byzd5 = value; }
        }
        /// <summary>
        /// ProcID is a public field, not a property, and starts at 0.
        /// </summary>
        public short ProcID;

        /// <summary>
        /// GGTMXData has no initialiser, so it is null, not an empty array, until assigned; check
        /// for null before iterating.
        /// </summary>
        public GGTDetal[] GGTMXData;
    }
}

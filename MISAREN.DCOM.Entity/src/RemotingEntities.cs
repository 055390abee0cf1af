/*
 * Serializable data carriers with public fields and no behaviour. They cover business records
 * (JSON text or binary payload), fund settlement vouchers, fund accounts, bank accounts,
 * account-to-bank mappings and operator permissions. Each of the three operator permission classes
 * inherits every field of AccountInfo or FundMapInfo and adds a username, so one object describes
 * both the account or mapping and the operator it belongs to. No field is marked NonSerialized, so
 * serialization carries every field of each class.
 */
using System;

//远程接口(IBIZ、IISTCfg、IVoucher)传递的实体
namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 业务信息记录(Data为JSON格式的业务数据)
    /// </summary>
    [Serializable]
    public class EtyInfoRecord
    {
        public int ID;
        public string OrdrID;//客户端指令编号
        public string OrgnlOrdrID;//原指令编号
        public short GroupID;
        public string BizTp;
        public string InstrTp;
        public short State;
        public string ResultCode;
        public string CheckField;
        public string Data;
        public string BYZD;//备用字段
        public short ProcID;
    }

    /// <summary>
    /// 业务记录(Data为二进制序列化的业务数据)
    /// </summary>
    [Serializable]
    public class EtyBizRecord
    {
        public int ID;
        public string ClntOrdrID;//客户端指令编号
        public short GroupID;
        public string BizTp;
        public string InstrTp;
        public short State;
        public string ResultCode;
        public byte[] Data;
        public int LockID;
        public int LockTime;
        public short ProcID;
    }

    /// <summary>
    /// 资金交收单
    /// </summary>
    [Serializable]
    public class VoucherInfo
    {
        public int voucherId;
        /// <summary>
        /// decimal keeps the transfer amount exact in base ten, with no binary floating-point
        /// rounding.
        /// </summary>
        public decimal hkje;//划款金额
        public string zy;//摘要
        public string bz;//备注
        public string HYDH;
        public DateTime TradeDate;
        public VoucherState state;
        public int filler;
        public string fillerName;
        /// <summary>
        /// The filler, checker, auther and sender groups are each an int id, a name and a DateTime.
        /// A time never assigned stays DateTime.MinValue, because DateTime is a value type and
        /// cannot be null.
        /// </summary>
        public DateTime fillTime;
        public int checker;
        public string checkerName;
        public DateTime checkTime;
        public int auther;
        public string autherName;
        public DateTime authTime;
        public int sender;
        public string senderName;
        public DateTime sendTime;
        /// <summary>
        /// accountId through accountZhlx repeat AccountInfo's fields, with its zhlx renamed
        /// accountZhlx. bankACId through bankZhlx repeat BankACInfo's fields, with its zhlx renamed
        /// bankZhlx.
        /// </summary>
        public int accountId;
        public string jsxw;
        public string jszh;
        public string jszhmc;
        public int accountZhlx;
        public int bankACId;
        public string yhkhmc;
        public string skyhmc;
        public string skyhzh;
        public string skyhhh;
        public int bankZhlx;
        public int type;
        public int GroupID;
        public string MY;
        public string LSNum;
        public string ErrorMsg;
        public DateTime GenerateDate;
        public string PZHM;
        public string ywlb;
        public string byzd1;
        public string byzd2;
        public short ProcID;
    }

    /// <summary>
    /// 资金账户
    /// </summary>
    [Serializable]
    public class AccountInfo
    {
        public int accountId;
        public int groupId;
        public string jsxw;
        public string jszh;
        public string jszhmc;
        public int zhlx;
        public string bz;
    }

    /// <summary>
    /// 银行账户
    /// </summary>
    [Serializable]
    public class BankACInfo
    {
        public int bankACId;
        public int groupId;
        public string yhkhmc;
        public string skyhmc;
        public string skyhzh;
        public string skyhhh;
        public int zhlx;
        public string bz;
    }

    /// <summary>
    /// 资金账户与银行账户的对应
    /// </summary>
    [Serializable]
    public class FundMapInfo
    {
        public int fundMapId;
        public int groupId;
        /// <summary>
        /// accountId and bankACId hold the ids of the AccountInfo and BankACInfo being paired;
        /// nothing here checks that either exists.
        /// </summary>
        public int accountId;
        public int bankACId;
        public int type;
    }

    /// <summary>
    /// 操作员的查询账户权限
    /// </summary>
    [Serializable]
    public class OperatorInquireInfo : AccountInfo
    {
        /// <summary>
        /// The only addition to the inherited account fields; the other two operator permission
        /// classes likewise add just a username.
        /// </summary>
        public string username;
    }

    /// <summary>
    /// 操作员的RTGS账户权限
    /// </summary>
    [Serializable]
    public class OperatorRTGSInfo : AccountInfo
    {
        public string username;
    }

    /// <summary>
    /// 操作员的资金交收单权限
    /// </summary>
    [Serializable]
    public class OperatorVoucherInfo : FundMapInfo
    {
        public string username;
    }

    /// <summary>
    /// 自动勾单 资金账户权限
    /// </summary>
    [Serializable]
    public class EtyZDGDCashAccountRight
    {
        /// <summary>
        /// Unlike in AccountInfo, every field here is a string, including the ids and zhlx, so
        /// moving data between the two needs parsing or formatting.
        /// </summary>
        public string AccountId;
        public string GroupId;
        public string UserName;
        public string JSXW;
        public string JSZH;
        public string JSZHMC;
        public string ZHLX;
        public string BZ;
    }
}

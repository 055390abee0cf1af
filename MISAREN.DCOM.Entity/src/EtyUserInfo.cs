/*
 * Holds user data: a plain local user, and the Serializable IST user record with its base row and
 * rights list, which Remoting passes by value. EtyUserInfo has no [Serializable], so it cannot be
 * sent by value.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 本地操作员或登录ISCP主站的用户
    /// </summary>
    public class EtyUserInfo
    {
        public string UserName;
        public string PassWord;
    }

    /// <summary>
    /// 已登录网关的IST终端用户：基本信息、权限、终端地址和最后在线时间
    /// </summary>
    [Serializable]
    public class EtyISTUserInfo
    {
        /// <summary>
        /// New objects start with an empty base row and an empty rights list; BinaryFormatter skips
        /// these initializers and sets the stored values instead.
        /// </summary>
        public EtyISTUserBaseInfo UserBaseInfo = new EtyISTUserBaseInfo();
        public List<EtyISTSingleRight> UserRightsList = new List<EtyISTSingleRight>();
        public string MachineIP;
        public DateTime LastOnline;
    }

    /// <summary>
    /// IST终端用户的基本信息（UserCfg.dat 中 User 表的一行）
    /// </summary>
    [Serializable]
    public class EtyISTUserBaseInfo
    {
        public int userId;
        public string name;
        public string passWord;
        public string description;
        public bool isAdministrator;
        public bool isGroupLeader;
        public int GroupId;
        public bool Enable;
        public DateTime LastLogin;
    }

    /// <summary>
    /// IST终端用户的一项权限
    /// </summary>
    [Serializable]
    public class EtyISTSingleRight
    {
        public string rightNo;
        public string rightName;
        public int type;
        public bool NeedKey;

        public EtyISTSingleRight()
        {
        }

        /// <summary>
        /// The argument order (type, name, number, key flag) differs from the field order;
        /// rightName and rightNo are both strings, so a swapped call still compiles.
        /// </summary>
        public EtyISTSingleRight(int _type, string _rightName, string _rightNo, bool _needKey)
        {
            type = _type;
            rightName = _rightName;
            rightNo = _rightNo;
            NeedKey = _needKey;
        }
    }
}

using MISAREN.DCOM.Common;
using System.Net.Sockets;
using System.Timers;
using System.Windows.Forms;

using MISAREN.DCOM.WanM;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.Configuration;

namespace MISAREN.DCOM.XMLStreamUI
{
    /// <summary>
    /// 用户认证的结果
    /// </summary>
    public enum AuthResultType
    {
        /// <summary>
        /// 用户已经存在
        /// </summary>
        UserExist = 0x00,
        /// <summary>
        /// 用户密码错误
        /// </summary>
        PasswordError = 0x01,
        /// <summary>
        /// 登陆成功
        /// </summary>
        Success = 0x02,
        /// <summary>
        /// 未知的错误
        /// </summary>
        Unknown = 0x03,
        /// <summary>
        /// 未知的用户
        /// </summary>
        UnknownUser = 0x04,
        /// <summary>
        /// 系统ID 和用户名对不上
        /// </summary>
        UserSystemIDError = 0x05
    }

}

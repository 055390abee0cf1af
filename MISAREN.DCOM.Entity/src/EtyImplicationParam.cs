/*
 * Carries the caller's user name; ILogicalThreadAffinative makes CallContext send it with each
 * remote call.
 */
using System;
using System.Runtime.Remoting.Messaging;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// IST终端放入调用上下文（CallContext "ImplicationParam"）的调用者信息，随每次远程调用传到网关
    /// </summary>
    [Serializable]
    public class EtyImplicationParam : ILogicalThreadAffinative
    {
        public string UserName;
    }
}

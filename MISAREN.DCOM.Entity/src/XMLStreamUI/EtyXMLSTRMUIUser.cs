/*
 * Holds one user's name, password and description as public fields, all carried whole by
 * serialization.
 */
using System;

namespace MISAREN.DCOM.Entity.XMLStreamUI
{
    /// <summary>
    /// XML流接口用户（配置项 XMLSTRMUIUser），随主备同步经Remoting传送
    /// </summary>
    [Serializable]
    public class EtyXMLSTRMUIUser
    {
        public string UserName;
        public string Password;
        public string Description;
    }
}

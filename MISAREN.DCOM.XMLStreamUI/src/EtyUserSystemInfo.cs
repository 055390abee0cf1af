namespace MISAREN.DCOM.XMLStreamUI
{
    /// <summary>
    /// 用户的应用系统信息 (EtyUserSessionData.UserSystemInfo). No caller reads a member of it yet.
    /// </summary>
    public class EtyUserSystemInfo
    {
    }
}

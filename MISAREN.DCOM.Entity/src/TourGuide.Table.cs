/*
 * UpdateField numbers four update kinds 0 to 3, with AUTH_ aliases naming the same values.
 */
namespace MISAREN.DCOM.Entity
{
    //更新字段的性质
    public enum UpdateField
    {
        BaseInfo = 0,//基本的信息
        AddRight = 1, //增加的信息
        DelRight = 2, //删除的信息
        FileRight = 3, //文件管理权限

        AUTH_Base_Info = BaseInfo,
        AUTH_User_Right = AddRight,
        AUTH_Group_Right = DelRight,
        AUTH_ModifyAuthName = FileRight
    }
}

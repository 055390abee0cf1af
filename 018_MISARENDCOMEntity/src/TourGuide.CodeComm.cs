using System;

namespace MISAREN.DCOM.Entity
{
    //ISTStepCfgType改名为该名字 可能会更符合本来的名意
    public enum ISTCfgType
    {
        ACCOUNT,
        BANKAC,
        FUNDMAP,
        OPERATORINQUIRE,
        OPERATORVOUCHER,
        ALL,
        OPERATORRTGS,
    }

    public enum RELEASE_TYPE_DCOM
    {
        SIMPLE_VER,
        EKEY_VER,
    }

    public enum ISTStepCfgType
    {
        VOUCHER,
        FJY,
        CLEAR,
        GGT,
    }

    /// <summary>
    /// Each value is serialized as its position, which is the number in its summary; clients read
    /// these numbers, so append new codes only at the end.
    /// </summary>
    [Serializable()]
    public enum RSERV_ERR_TYPE
    {
        /// <summary>
        /// 0:正常
        /// </summary>
        OK,
        /// <summary>
        /// 1：客户端非法调用本服务器
        /// </summary>
        CLIENT_INVALID,
        /// <summary>
        /// 2：服务器未连接
        /// </summary>
        SERVER_NOT_CONNECTED,
        /// <summary>
        /// 3：类型无效
        /// </summary>
        TYPE_INVALID,
        /// <summary>
        /// 4：DBF错误
        /// </summary>
        DBF_ERROR,
        /// <summary>
        /// 5：文件发送不成功
        /// </summary>
        FILE_SEND_FAILED,
        /// <summary>
        /// 6：文件创建不成功
        /// </summary>
        FILE_CREATE_FAILED,
        /// <summary>
        /// 7：文件追加不成功
        /// </summary>
        FILE_APPEND_FAILED,
        /// <summary>
        /// 8：文件没找到
        /// </summary>
        FILE_NOT_FIND,
        /// <summary>
        /// 9：无数据，%s
        /// </summary>
        ZJSXREC_MY_ERROR,
        /// <summary>
        /// 10：服务器忙
        /// </summary>
        DCOM_IS_BUSY,
        /// <summary>
        /// 11：失败
        /// </summary>
        FAIL,
        /// <summary>
        /// 12：用户ID无效
        /// </summary>
        INVALID_USER,//用户ID无效
        /// <summary>
        /// 13：口令错
        /// </summary>
        PASSWORD_ERROR,//口令错
        /// <summary>
        /// 14：文件已存在
        /// </summary>
        FILE_ALREADY_EXIST,
        /// <summary>
        /// 15：数据为空
        /// </summary>
        NULL_DATA,
        /// <summary>
        /// 16：更新失败，Bz值不正确
        /// </summary>
        BZ_NOT_MATCHED,  //更新失败，数据库中Bz值不正确
        /// <summary>
        /// 17：凭证校验位不一致
        /// </summary>
        VOUCHER_CHECK_NOT_MATCHED,
        /// <summary>
        /// 18：无效的操作
        /// </summary>
        INVALID_OPERATION, //无权操作的操作  OR 无效的操作
        /// <summary>
        /// 19：权限不足被拒绝
        /// </summary>
        PERMISSION_REJECT, //权限不足  被拒绝
        /// <summary>
        /// 20：已经在线
        /// </summary>
        USER_EXISTED,
        /// <summary>
        /// 21：用户已离线
        /// </summary>
        USER_OFFLINE,
        /// <summary>
        /// 22：用户已上线
        /// </summary>
        USER_ONLINE,
        /// <summary>
        /// 23：TNOVR_ERROR ->IST COUNT_ERROR
        /// </summary>
        IST_COUNT_ERROR,
        /// <summary>
        /// 24：服务器上没有数据
        /// </summary>
        NULL_REMAIN,
        /// <summary>
        /// 25：要传输的数据在服务器中已经存在
        /// </summary>
        DATA_EXIST,
        /// <summary>
        /// 26：功能没有实现结束，时间未到
        /// </summary>
        EXECUTE_ENDED
    }
}

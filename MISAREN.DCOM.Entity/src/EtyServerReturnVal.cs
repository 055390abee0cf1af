/*
 * Turns a remote service return code into the Chinese text shown for it. Each listed code has a
 * fixed string. Any other value falls to the default branch and comes back as the enum's own
 * ToString text, so a code added without a case here still yields something readable.
 */
namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 远程服务返回值的中文说明
    /// </summary>
    public static class EtyServerReturnVal
    {
        public static string ConvertReturnValToChineseText(RSERV_ERR_TYPE _returnVal)
        {
            switch (_returnVal)
            {
                case RSERV_ERR_TYPE.OK:
                    return "正常";
                case RSERV_ERR_TYPE.CLIENT_INVALID:
                    return "客户端非法调用本服务器";
                case RSERV_ERR_TYPE.SERVER_NOT_CONNECTED:
                    return "服务器未连接";
                case RSERV_ERR_TYPE.TYPE_INVALID:
                    return "类型无效";
                case RSERV_ERR_TYPE.DBF_ERROR:
                    return "DBF错误";
                case RSERV_ERR_TYPE.FILE_SEND_FAILED:
                    return "文件发送不成功";
                case RSERV_ERR_TYPE.FILE_CREATE_FAILED:
                    return "文件创建不成功";
                case RSERV_ERR_TYPE.FILE_APPEND_FAILED:
                    return "文件追加不成功";
                case RSERV_ERR_TYPE.FILE_NOT_FIND:
                    return "文件没找到";
                case RSERV_ERR_TYPE.ZJSXREC_MY_ERROR:
                    // Returned with the literal %s still in it; nothing in this method replaces
                    // it.
                    return "无数据，%s";
                case RSERV_ERR_TYPE.DCOM_IS_BUSY:
                    return "服务器忙";
                case RSERV_ERR_TYPE.FAIL:
                    return "失败";
                case RSERV_ERR_TYPE.INVALID_USER:
                    return "用户ID无效";
                case RSERV_ERR_TYPE.PASSWORD_ERROR:
                    return "口令错";
                case RSERV_ERR_TYPE.FILE_ALREADY_EXIST:
                    return "文件已存在";
                case RSERV_ERR_TYPE.NULL_DATA:
                    return "数据为空";
                case RSERV_ERR_TYPE.BZ_NOT_MATCHED:
                    return "更新失败，Bz值不正确";
                case RSERV_ERR_TYPE.VOUCHER_CHECK_NOT_MATCHED:
                    return "凭证校验位不一致";
                case RSERV_ERR_TYPE.INVALID_OPERATION:
                    return "无效的操作";
                case RSERV_ERR_TYPE.PERMISSION_REJECT:
                    return "权限不足被拒绝";
                case RSERV_ERR_TYPE.USER_EXISTED:
                    return "已经在线";
                case RSERV_ERR_TYPE.USER_OFFLINE:
                    return "用户已离线";
                case RSERV_ERR_TYPE.USER_ONLINE:
                    return "用户已上线";
                case RSERV_ERR_TYPE.IST_COUNT_ERROR:
                    // Unlike the other cases, this text is not in Chinese.
                    return "TNOVR_ERROR ->IST COUNT_ERROR";
                case RSERV_ERR_TYPE.NULL_REMAIN:
                    return "服务器上没有数据";
                case RSERV_ERR_TYPE.DATA_EXIST:
                    return "要传输的数据在服务器中已经存在";
                case RSERV_ERR_TYPE.EXECUTE_ENDED:
                    return "功能没有实现结束，时间未到";
                case RSERV_ERR_TYPE.RS_ERR_VERSION_NEED_UPDATE:
                    // The text tells the user the login still succeeded, so this code goes with a
                    // successful login rather than a refusal.
                    return "版本需要更新（登录仍然成功）";
                default:
                    // For a named member that has no case above, this is the member's identifier.
                    return _returnVal.ToString();
            }
        }
    }
}

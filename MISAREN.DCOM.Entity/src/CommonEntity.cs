/*
 * Holds a table of message templates in two languages, plus several plain record classes for file
 * transfer settings, fund accounts and operation entries. A static constructor fills the template
 * table once, keyed by message type. After that, GetMsgFormat only reads the table and returns the
 * Chinese or the English template for the requested display language. The file type settings class
 * writes and reads its own serialized form through one shared helper. The remaining record classes
 * use default field serialization and keep their values as strings, bools or DateTime values that
 * start empty or at their minimum.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 业务信息格式列表类
    /// </summary>
    public class ISCPMsgFormatList
    {
        /// <summary>
        /// Maps each message type to its pair of templates. The table is static and filled only in
        /// the static constructor, so every caller in the process sees the same table, and nothing
        /// in this class adds or removes entries afterwards.
        /// </summary>
        static Hashtable _msgformatlist = new Hashtable();
        /// <summary>
        /// Runs once, before the class is first used. Hashtable.Add throws on a repeated key, so
        /// registering the same message type twice would fail the type initializer, and every later
        /// use of this class would then throw TypeInitializationException.
        /// </summary>
        static ISCPMsgFormatList()
        {
           // Each entry pairs a Chinese template with an English one. The numbered placeholders
           // refer to argument positions, not to their order in the sentence, so one argument list
           // can fill either language.
           _msgformatlist.Add(MSGTYPE.CALL_WS_ERROR, new ISCPMsgFormat("错误：调用远程服务{0}出错，错误消息为：'{1}'",
                "Error: Call remote {0} error, error message is '{1}'")
            );
           _msgformatlist.Add(MSGTYPE.WELCOME_MSG, new ISCPMsgFormat("欢迎使用D-COM通信网关，您的用户名是{0}，程序版本日期是{1}",
                 "Welcome to ISCP, your user name is {0}, the version of the program you are using is {1}")
            );
         
           _msgformatlist.Add(MSGTYPE.WS_RES_ERROR, new ISCPMsgFormat("错误：调用远程服务{0}返回值错误，错误消息为：'{1}'",
                   "Error: {0} error, error message is '{1}'")
            );
           _msgformatlist.Add(MSGTYPE.UNZIP_FAILED, new ISCPMsgFormat("错误：解压数据失败",
                 "Error: Unzip data failed")
            );
           _msgformatlist.Add(MSGTYPE.ZIP_FAILED, new ISCPMsgFormat("错误：压缩数据失败",
                "Error: Zip data failed")
            );
           _msgformatlist.Add(MSGTYPE.ACCESS_FILE_ERROR, new ISCPMsgFormat("错误：操作文件({0})错误，错误消息为：'{1}'",
                "Error: Access {0} error, error message is '{1}'")
            );
           // The two languages use the placeholders in different orders. With String.Format and
           // the arguments ("A", "B", 5, "F", "1"), the English text reads "Error: F of record #5
           // in database A(B) is not modified to 1...", while the Chinese text puts A(B) first.
           // Arguments are therefore matched by index, not by where they appear in the sentence.
           _msgformatlist.Add(MSGTYPE.CLBZ_SKIP, new ISCPMsgFormat("错误：数据库{0}({1})中第{2}条记录的字段{3}三十秒内未设置为{4}，程序将其作为错误委托处理，不发送给主站",
                 "Error: {3} of record #{2} in database {0}({1}) is not modified to {4}, program regards it a bad one and do not send it to hub")
            );
           _msgformatlist.Add(MSGTYPE.CLBZ_NOT_MODI, new ISCPMsgFormat("警告：数据库{0}({1})中第{2}条记录的字段{3}应在三十秒内设置为{4}，否则程序将其跳过",
                "Warnning: {3} of record #{2} in database {0}({1}) should be modified to {4}, or the program will skip it")
            );
           _msgformatlist.Add(MSGTYPE.DSP_RECNO, new ISCPMsgFormat("数据库{0}({1})中记录数为{2}",
                "The record number of {0}({1} is {2})")
            );
           _msgformatlist.Add(MSGTYPE.DBF_STRUCT_ERROR, new ISCPMsgFormat("错误：{0}，请检查数据库并重启程序",
              "Error: {0}, Please check the database and restart the program")
            );
           _msgformatlist.Add(MSGTYPE.FILE_PERMIT_ERROR, new ISCPMsgFormat("错误：访问文件{0}失败，请检查您是否有足够的权限，错误消息为：'{1}'",
                 "Error: Access file {0} failed, please be sure to have the proper permission, error message is {1}")
            );
           _msgformatlist.Add(MSGTYPE.FILE_NOT_EXIST, new ISCPMsgFormat("错误：文件{0}不存在",
                 "Error: File {0} does not exist")
            );
           _msgformatlist.Add(MSGTYPE.CREATE_DIR_ERROR, new ISCPMsgFormat("错误：创建目录{0}失败，错误消息为：'{1}'",
                 "Error: Create directory {0} failed, error message is {1}")
            );
           _msgformatlist.Add(MSGTYPE.CALL_FUNC_ERROR, new ISCPMsgFormat("错误：调用{0}失败，错误消息为：'{1}'",
                 "Error: Call function {0} failed, error message is {1}")
            );
           _msgformatlist.Add(MSGTYPE.FILE_UPLOAD_OK, new ISCPMsgFormat("上传文件{0}成功",
                "Upload file '{0}' succeed")
            );
           _msgformatlist.Add(MSGTYPE.FILE_DOWNLOAD_OK, new ISCPMsgFormat("下载文件\"{0}\"成功，文件长度{1}",
                  "Download file '{0}' succeed, the length: {1}")
            );
           _msgformatlist.Add(MSGTYPE.FILE_UPLOAD_AFFTER_DEADLINE, new ISCPMsgFormat("上传文件\"{0}\"已经超过限定的时间（{1}）",
                   "Upload file '{0}' beyond deadline({1})")
            );
           _msgformatlist.Add(MSGTYPE.START_LOGIN, new ISCPMsgFormat("开始登录，服务器地址{0}",
                  "Start login, the server address {0}")
            );
           _msgformatlist.Add(MSGTYPE.LOGIN_OK, new ISCPMsgFormat("登录成功！！！",
                  "Login succeed!!!")
           );
           _msgformatlist.Add(MSGTYPE.LOGOUT_OK, new ISCPMsgFormat("退出登录！！！",
                  "Logout!!!")
           );
           _msgformatlist.Add(MSGTYPE.SYS_QUITTING, new ISCPMsgFormat("正在退出登录...",
                  "Quitting logon...!!!")
           );
           _msgformatlist.Add(MSGTYPE.START_SEND_FILE, new ISCPMsgFormat("开始上传文件{0},文件长度为{1}字节",
                  "Start send file {0}, the length {1} bytes")
           );
           _msgformatlist.Add(MSGTYPE.SEND_FILE_DISABLE, new ISCPMsgFormat("文件{0}不允许上传，请检查文件名是否符合要求",
                  "File {0} is not allowed to be uploaded, please check your config")
           );

           _msgformatlist.Add(MSGTYPE.CHECK_FILE_FIELD_INVALID, new ISCPMsgFormat("文件{0}未包含字段{1}，请检查文件格式，检查返回信息为：'{2}'",
                  "File {0} dose not contain field '{1}', please check the format of it, the return message of check is '{2}'"));
           _msgformatlist.Add(MSGTYPE.CHECK_FILE_FIELD_VALUE_INVALID, new ISCPMsgFormat("文件{0}包含了不合法的值，请检查文件内容，检查返回信息为：'{1}'",
                  "File {0} is invalid, please check the content of it, the return message of check is '{1}'"));

           _msgformatlist.Add(MSGTYPE.CHECK_FILE_STRUCT_INVALID, new ISCPMsgFormat("文件{0}的结构不合法，检查返回信息为：'{1}'",
                  "The struct of File {0} is invalid, the return message of check is '{1}'"));

           _msgformatlist.Add(MSGTYPE.CHECK_FILE_OK, new ISCPMsgFormat("检查文件{0}成功！！！",
                  "Check file {0} OK!!!"));
            
           _msgformatlist.Add(MSGTYPE.SYSTEM_OUTOFDATE, new ISCPMsgFormat("您的程序不是最新版本，请到http://downloads.example下载最新程序",
                  "You can download newest program at http://downloads.example"));
          _msgformatlist.Add(MSGTYPE.FILE_MODIFIED, new ISCPMsgFormat("文件{0}已经修改，请确认是否正确并重新上传",
                 "File {0} is modified, please check it before uploading it again"));
          _msgformatlist.Add(MSGTYPE.SHOW_TIME, new ISCPMsgFormat("服务器时间是{0}",
                 "The time at server is {0}"));
          _msgformatlist.Add(MSGTYPE.CERT_ERROR, new ISCPMsgFormat("证书文件（{0}）发生错误，错误信息为'{1}'",
                 "The certificate {0} error!!, the error message is '{1}'"));
          _msgformatlist.Add(MSGTYPE.ADJUST_TIME, new ISCPMsgFormat("当前主站时间为{0}，您的通信机的时间为{1}，程序将会把您的通信机的系统时间调整与主站的时间相同，请检查是否有其它程序也在修改通信机的系统时间",
                 "The time in Hub is {0}, while the time in your PC is {1}, the program will just the time to be the same as the one in Hub, please be sure there is no other program will adjust the system time"));
          _msgformatlist.Add(MSGTYPE.TNOVR_ERROR, new ISCPMsgFormat("数据库{0}中包含非当日的回报数据，请删除这些数据并重起程序",
                 "Database {0} contains tnovrs of other day, please remove it and restart the program"));
          _msgformatlist.Add(MSGTYPE.ORDERCHECK_ERROR, new ISCPMsgFormat("数据库{0}（{1}）第{2}笔字段{3}被主站设置为'{4}'，请查看接口规范并进行排错",
                 "{3} of record #{2} in database {0}({1}) is modified to '{4}' by hub, please check it"));
          _msgformatlist.Add(MSGTYPE.REC_WITH_DEL, new ISCPMsgFormat("数据库{0}（{1}）第{2}笔记录带删除标志，程序将其跳过",
                 "Record #{2} in database {0}({1}) is deleted by user, the program ignors it"));
          _msgformatlist.Add(MSGTYPE.WT_HUB_ERROR, new ISCPMsgFormat("数据库{0}（{1}）第{2}笔记录未能写入主站数据库，请与主站联系",
                 "Record #{2} in database {0}({1}) cannot be insert into database of Hub, please contact to Hub"));
          _msgformatlist.Add(MSGTYPE.BACKUP_DBF, new ISCPMsgFormat("开始将数据库{0}备份到{1}，并清空{0}",
                 "Backup dabase {0} to {1}, and clear {0}"));
        }
        /// <summary>
        /// 根据消息类型获得消息格式
        /// </summary>
        public  static string GetMsgFormat(DSPLANGUAGE DspLanguage,MSGTYPE MsgType)
        {
            // A message type with no entry yields an empty string rather than an exception, so
            // formatting it gives empty output instead of failing.
            if (!_msgformatlist.ContainsKey(MsgType))
            {
                return "";
            }
            // The cast is needed because Hashtable stores values as object. Every value added in
            // the static constructor is an ISCPMsgFormat.
            ISCPMsgFormat msgformat = (ISCPMsgFormat)_msgformatlist[MsgType];
            // Only the Chinese setting selects the Chinese text. Any other language value,
            // including values added to the enum later, falls through to English.
            if (DspLanguage == DSPLANGUAGE.DSPLANGUAGE_CHN)
            {
                return msgformat.CHNMsgFormat;
            }
            else
            {
                return msgformat.ENGMsgFormat;
            }
        }
    }

    /// <summary>
    /// Because the class implements ISerializable, the formatter uses the constructor and
    /// GetObjectData below instead of copying fields directly. Field initializers run before the
    /// body of the deserializing constructor, so every field holds its default before the helper
    /// runs.
    /// </summary>
    [Serializable]
    public class FileTypeConfig: ISerializable
    {
        //文件目录名，例如ProvCode
        public string FileDir = "";
        //文件名，如果只有目录中的一个文件要处理的话，该文件名字可以省略
        public string FileName = "";
        //是否是上传
        public bool IsUpload;
        //是否自动上传
        public bool AutoUpload;
        //是否允许传送
        public bool Enabled = true;
        //允许传送的最晚时间
        public int Deadline = 210000;
        //生成ok文件的目录
        public string OKFilePath = "";
        //文件里需要检查字段的列表
        public string CheckField = "";
        //优先级
        public int priority = 0;
        //文件结构串
        public string FileStructStr="";
        /// <summary>
        /// Used for ordinary creation and leaves every field at its initializer value: Enabled is
        /// true, Deadline is 210000, priority is 0 and the strings are empty.
        /// </summary>
        public FileTypeConfig()
        {
        }


        /// <summary>
        /// The formatter calls this constructor when reading an object back. ISerializable types
        /// are rebuilt through this signature, so removing it or changing its parameters makes
        /// deserialization fail. It is protected so that subclasses can chain to it.
        /// </summary>
        protected FileTypeConfig(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
        }

        /// <summary>
        /// The formatter calls this method when writing. It must stay in step with the protected
        /// constructor, because both pass the whole object to the same helper, and the constructor
        /// has to read exactly what this method writes.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
        }
        
    }

    /// <summary>
    /// Because these values are const, their text is copied into calling code at compile time, so
    /// changing one requires those callers to be rebuilt.
    /// </summary>
    public class ResourceHelp
    {
        #region 控制常量
        public const string CI_AUTOUPLOADFILE = "自动上传文件";
        public const string CI_ISTUPLOADFILE = "IST终端上传文件";
        #endregion
        #region 业务常量
        public const string BIZ_CHI = "业务";
        #endregion  
    }

    /// <summary>
    /// RTGS系统 资金账户 配置信息
    /// </summary>
    [Serializable]
    public class EtyRTGSConfigItem
    {
        /// <summary>
        /// Amounts, flags and the time stamp of this account record are all kept as text. Nothing
        /// in the class parses or checks them, so an empty string is the unset state.
        /// </summary>
        public string Account = "";//账号
        public string Total = "";//额度
        public string Remain = "";//余额
        public string EndFlag = "";//资金是否足够标识
        public string TimeStamp = "";//时间戳
    }

    /// <summary>
    /// RTGS 资金管理信息
    /// </summary>
    [Serializable]
    public class EtyRTGSProcInfoItem
    {
        /// <summary>
        /// Default serialization stores fields by name. Renaming or removing a field in these
        /// record classes therefore breaks the reading of data written before the change.
        /// </summary>
        public string ID = "";//ID
        public string InstType = "";//参与者类型
        public string ProcType = "";//处理类型
        public string ProcAct = "";//处理账号
        public string ProcCash = "";//处理金额
        public string ProcUser = "";//处理人
        public string ProcAdd = "";//处理说明
        public string ProcTime = "";//处理时间
    }

    /// <summary>
    /// 证券登记托管系统 定折管理 配置信息
    /// </summary>
    [Serializable]
    public class EtyZDGDConfigInfoItem
    {
        public string BizType = "";//业务类型
        public string Account = "";//账户
        public string Total = "";//总额
        public string Remain = "";//余额
        /// <summary>
        /// Unlike the string flag in the account record above, this flag is a bool, and it starts
        /// as false.
        /// </summary>
        public bool EndFlag = false;//是否可以直接配款标识
        /// <summary>
        /// A configuration time that has not been set reads as DateTime.MinValue.
        /// </summary>
        public DateTime ConfigTime = DateTime.MinValue;//配款时间
    }

    /// <summary>
    ///  证券登记托管系统 定折管理 操作信息
    /// </summary>
    [Serializable]
    public class EtyZDGDProcInfo
    {
        /// <summary>
        /// The two operation codes are strings so that they compare directly with ProcType. Because
        /// ProcType defaults to an empty string, a record whose ProcType was never set matches
        /// neither code.
        /// </summary>
        public const string ZDGD_ProcType = "0";//定折操作
        public const string SDGD_ProcType = "1";//顺折操作

        public string BizType = "";//业务类型
        public string RecordID = "";//记录ID
        public string ProcType = "";//操作类型
        public string ProcAct = "";//操作账户
        public string ProcCash = "";//操作金额
        public string ProcUser = "";//操作员
        public string ProcAdd = "";//操作说明
        /// <summary>
        /// As in the configuration record, an operation time that has not been set stays
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ProcTime = DateTime.MinValue;//操作时间
    }
}

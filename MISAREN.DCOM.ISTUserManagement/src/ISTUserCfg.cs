/*
 * Keeps user accounts, per-user rights and the catalogue of assignable rights for remote terminal
 * clients in one shared static UserDataSet. That dataset is read from three encrypted XML files,
 * and each file has a ".bak" twin that is kept in step with it. The class is published over .NET
 * Remoting as a singleton. Its instance methods (login, logout, heartbeat, user add, update,
 * delete, group merge) read or change the shared dataset under a lock on it, then write the
 * touched table back through Save. Static methods load the files with fallback to the backups and
 * to built-in default rows, swap in a downloaded rights catalogue, and apply a downloaded zip of
 * configuration files with backup and rollback. Callers are identified through the CallContext
 * entries "ImplicationParam" and "ClientIPAddress".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Data.Common;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Text;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;

using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.ControlerInterface;

using MISAREN.Log;
using MISAREN.Zip;

using System.Windows.Forms;
using MISAREN.OnlineUpdate.Config;
using System.Text.RegularExpressions;

namespace MISAREN.DCOM.ISTUserManagement
{
    /// <summary>
    /// 功能描述：提供IST用户配置管理接口。
    ///            包括：
    ///            基本操作(登录、退出、路由心跳)。        
    /// </summary>
    public class ISTUserCfg : MarshalByRefObject, IUserCfg
    {
        #region private static method
        //下面两个成员是上级资源相应的路径和文件名
        private static string UserInfoFilePath = DCOMSystemBizFlag.ConfigFileDir + "\\UserCfg.dat";
        /// <summary>
        /// Each of these main files has a ".bak" companion built by appending ".bak" to the path.
        /// Load falls back to it and both Save overloads write it, so the pair normally holds
        /// identical encrypted content.
        /// </summary>
        private static string UserAuthFilePath = DCOMSystemBizFlag.ConfigFileDir + "\\AuthCfg.dat";
        private static string AuthListFilePath = DCOMSystemBizFlag.ConfigFileDir + "\\AuthList.dat";
        /// <summary>
        /// The two "Latest" paths point into the update download directory. UpdateAuthList reads
        /// the new catalogue from the first one and writes timestamped backups next to both.
        /// </summary>
        private static string LatestAuthListFilePath = ConfigInfoXML.GetInstance().UpdateFileDir + "\\AuthList.dat";
        private static string LatestUserAuthFilePath = ConfigInfoXML.GetInstance().UpdateFileDir + "\\AuthCfg.dat";
        /// <summary>
        /// Selects which table and file pair Save(UserCfgType) writes. Any other value falls to the
        /// default branch, which writes nothing and leaves UserCfgUpdateTime unchanged.
        /// </summary>
        public enum UserCfgType
        {
            UserInfo = 0,
            UserAuth = 1,
            AuthList = 2,
        };
        /// <summary>
        /// Base directory for downloaded update material. The zip named by UserConfigFileName and
        /// the Target_UnzipTemp folder are both resolved under it.
        /// </summary>
        public static string UserConfigFileSourceDir = ConfigInfoXML.GetInstance().UpdateFileDir;//存储从服务端下传的数据文件的基础目录
        /// <summary>
        /// updateSystemFile copies each current file here before overwriting it, and
        /// rollbackSystemFile copies files back from here when an update fails.
        /// </summary>
        private static string UserConfigFileBcakupDir = DCOMSystemBizFlag.ConfigFileDir + "\\ConfigBackup";//备份DCOM现在的配置数据的目录
        /// <summary>
        /// Same directory that Load and Save use for the user, rights and catalogue files, so an
        /// applied update replaces exactly the files this class reads.
        /// </summary>
        private static string UserConfigFileTargetDir = DCOMSystemBizFlag.ConfigFileDir;//配置数据的最终输出目录（也是从服务端拿下来的信息写到的本地目录）
        /// <summary>
        /// UpdateConfigFile acts only when this zip exists in the source directory and neither of
        /// its status marker files does.
        /// </summary>
        public static string UserConfigFileName = "USERCONFIG.ZIP";

        /// <summary>
        /// Subfolder of the source directory. unzipFileToTargetDir empties it before each
        /// extraction and UpdateConfigFile deletes it afterwards, so files from one run never carry
        /// over into the next.
        /// </summary>
        private static string Target_UnzipTemp = "targetunziptemp";//更新压缩包解压到的临时目录名
        /// <summary>
        /// markUpdateFileStatus appends one of these suffixes to the zip path and creates an empty
        /// marker file. Either marker makes UpdateConfigFile skip that zip on later calls, so one
        /// download is applied at most once.
        /// </summary>
        public static string UpdatedSuccessSurfix = ".success";
        public static string UpdatedFailSurfix = ".fail";

        /// <summary>
        /// Used only by unzipFileToTargetDir.
        /// </summary>
        private static IZip zipper = new ZipLib();

        /// <summary>
        /// Configured and passed to the TCP channel only when StartupRemotingServer(TcpChannel)
        /// creates a channel itself. clientProvider is never assigned and is handed over as null.
        /// </summary>
        private static BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
        private static BinaryClientFormatterSinkProvider clientProvider = null;

        /// <summary>
        /// Shared by every method for reporting. Its messages reach a display only after
        /// CtlInterface has been assigned.
        /// </summary>
        private static ILog logger = new Logger();
        private static CTLInterface ctlInterface = null;

        /// <summary>
        /// The single in-memory copy of users (User), assigned rights (Auth) and the rights
        /// catalogue (AuthList). Every method that touches it, apart from ComBineGroups and
        /// Save(UserDataSet), locks on this object. Monitor locks are re-entrant, so nested calls
        /// such as Load into Save or Update into Delete do not deadlock.
        /// </summary>
        private static UserDataSet userDataSet = new UserDataSet();// 全局用户管理的数据
        #endregion

        #region public static properties
        /// <summary>
        /// Write-only property. The assigned value must be non-null because its DisplayMsg is bound
        /// at once. Each assignment subscribes one more handler to the logger, so assigning twice
        /// shows every message twice.
        /// </summary>
        public static CTLInterface CtlInterface
        {
            set
            {
                ctlInterface = value;
                logger.PublishMsgEvent += new PublishMsgDgt(ctlInterface.DisplayMsg);
            }
        }
        /// <summary>
        /// Returns the live shared dataset, not a copy. Code that changes it should lock it the way
        /// this class does, or it can race with remote calls.
        /// </summary>
        public static UserDataSet GetUserDataSet()
        {
            return userDataSet;
        }
        #endregion

        // 构造函数
        public ISTUserCfg()//客户端（终端应用）通过Remoting服务地址IUserCfg绑定到三层服务上的本对象。
        {
            // The remoting singleton runs this on its first activation, so the files are read at
            // the moment the first client call arrives.
            Load();
            lock (userDataSet)
            {
                // Marks every row read from the files as Unchanged. Later Delete calls on those
                // rows then only flag them, which the index-based deletion loops elsewhere depend
                // on.
                userDataSet.AcceptChanges();
            }
        }

        #region    public static method
        /// <summary>
        /// 加载DCOM的IST用户配置文件(UserInfo,UserRight)
        /// </summary> 
        public static void Load()
        {
            // Loads the three tables in a fixed order: users, then catalogue, then assignments.
            // For each one it writes default rows when neither the main file nor its backup
            // exists, reads the main file, and on failure reads the backup and copies it over the
            // main file. Every error is logged rather than thrown.
            try
            {
                //刷新配置文件时，立马修改全局用户更新时间
                GlobalBuffer globalBuffer = GlobalBuffer.GetInstance();
                // The time is stamped before any file is read, so readers of UserCfgUpdateTime see
                // a change even when the load then fails.
                globalBuffer.UserCfgUpdateTime = DateTime.Now;

                lock (userDataSet)
                {
                    // DataTable.ReadXml adds rows to what is already there. Clearing first keeps a
                    // reload from stacking file rows on top of the previous contents.
                    userDataSet.Clear();

                    // 如果用户信息文件/权限文件/权限列表文件不存在.
                    // 则设置一个带默认口令的DCOM管理员并创建信息文件/权限文件/权限列表文件
                    if ((!File.Exists(UserInfoFilePath)) && (!File.Exists(UserInfoFilePath + ".bak")))
                    {
                        // First start with no user files at all: a single default administrator
                        // row is created. The default assignments further down use user id 1 to
                        // match it.
                        userDataSet.User.AddUserRow(1, "admin", "12345678", "DCOM管理员", true, false, 1, true, DateTime.Now);
                        // Save writes both the main file and its ".bak". Clearing afterwards
                        // empties the table so the read that follows does not hold the row twice.
                        Save(UserCfgType.UserInfo);
                        userDataSet.User.Clear();
                    }

                    // 加载信息文件/权限文件/权限列表文件到缓存
                    // 先加载用户信息
                    // 增加备份文件读取
                    // 首先尝试读取主文件
                    // 如果失败则尝试从备份文件中减压

                    FileStream fsUserInfo = null;
                    try
                    {
                        // Opened read-only. The decrypting stream and the XML reader are layered
                        // on top, so the file holds encrypted XML rather than plain text.
                        fsUserInfo = File.Open(UserInfoFilePath, FileMode.Open, FileAccess.Read);
                        // GlobalCrypt supplies the decryptor. Content written by Save with
                        // GlobalCrypt.getEncryptor() is what this read expects.
                        CryptoStream cDecryptedfsUserInfo = new CryptoStream(fsUserInfo, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        XmlTextReader xtrUserInfo = new XmlTextReader(cDecryptedfsUserInfo);
                        userDataSet.User.ReadXml(xtrUserInfo);
                        cDecryptedfsUserInfo.Close();
                        fsUserInfo.Close();

                        // The main file has just been read successfully. A missing backup is
                        // recreated from it, while an existing backup is left alone even if it is
                        // older.
                        try
                        {
                            //此时读取主文件数据成功，是否对主文件进行还原
                            //如果主文件不丢失就不进行还原操作
                            if (!File.Exists(UserInfoFilePath + ".bak"))
                            {
                                File.Copy(UserInfoFilePath, UserInfoFilePath + ".bak", true);
                                logger.PublishMsg(LogLevel.important, true, "从主用文件恢复位于DCOM上的备份IST用户配置文件(UserCfg.dat.bak)成功");
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.PublishMsg(LogLevel.error, true, "从主用文件恢复位于DCOM上的备份IST用户配置文件(UserCfg.dat.bak)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Main file missing, undecryptable or malformed. The handle is closed so
                        // the File.Copy from backup below can overwrite the main file.
                        if (fsUserInfo != null)
                        {
                            fsUserInfo.Close();
                        }
                        logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的IST用户配置文件(UserCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        //如果备份文件不存在，设置一个默认管理员，防止死掉
                        if (!new FileInfo(UserInfoFilePath + ".bak").Exists)
                        {
                            // With neither a readable main file nor a backup, the default
                            // administrator is written to both files. That replaces the unreadable
                            // main file and gives the backup read below something to load.
                            userDataSet.User.Clear();
                            userDataSet.User.AddUserRow(1, "admin", "12345678", "DCOM管理员", true, false, 1, true, DateTime.Now);
                            Save(UserCfgType.UserInfo);
                            userDataSet.User.Clear();
                        }
                        //从主用文件读取失败，则尝试读取备份文件
                        FileStream fsUserInfo2 = File.Open(UserInfoFilePath + ".bak", FileMode.Open, FileAccess.Read);
                        CryptoStream cDecryptedfsUserInfo2 = new CryptoStream(fsUserInfo2, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        try
                        {
                            XmlTextReader xtrUserInfo = new XmlTextReader(cDecryptedfsUserInfo2);
                            userDataSet.User.ReadXml(xtrUserInfo);
                            cDecryptedfsUserInfo2.Close();
                            fsUserInfo2.Close();

                            //主文件读取失败，备份成功
                            //对主文件进行还原，将备份文件覆盖主文件
                            try
                            {
                                // The backup was readable, so it overwrites the damaged main file
                                // and the pair matches again.
                                File.Copy(UserInfoFilePath + ".bak", UserInfoFilePath, true);
                                logger.PublishMsg(LogLevel.important, true, "从备份文件恢复位于DCOM上的IST用户配置文件(UserCfg.dat)成功");
                            }
                            catch (Exception ex2)
                            {
                                logger.PublishMsg(LogLevel.error, true, "从备份文件恢复位于DCOM上的IST用户配置文件(UserCfg.dat)失败，原因:" + ex2.Message + "(" + ex2.GetType().ToString() + "类型异常),位置:" + ex2.StackTrace);
                            }
                        }
                        catch (Exception ex2)
                        {
                            // Both main and backup failed. The user table stays as ReadXml left it
                            // (possibly empty), and Load goes on to the catalogue.
                            fsUserInfo2.Close();
                            logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的IST用户配置文件(UserCfg.dat)失败，原因:" + ex2.Message + "(" + ex2.GetType().ToString() + "类型异常),位置:" + ex2.StackTrace);
                        }

                    }

                    // 加载IST权限列表

                    // 如果权限列表文件不存在.
                    // 则设置一系列的权限条目
                    if ((!File.Exists(AuthListFilePath)) && (!File.Exists(AuthListFilePath + ".bak")))
                    {
                        // Default catalogue of six right codes. The third value is the right type,
                        // stored as text and turned into an int with Convert.ToInt32 when rights
                        // are handed to clients. Only the security-settings entry has type "2".
                        userDataSet.AuthList.AddAuthListRow("0211", "用户管理 - 用户列表", "1", false);
                        userDataSet.AuthList.AddAuthListRow("0212", "用户管理 - 权限分配", "1", false);
                        userDataSet.AuthList.AddAuthListRow("0111", "系统配置 - 安全设置", "2", false);
                        userDataSet.AuthList.AddAuthListRow("0112", "系统配置 - 查看日志", "1", false);
                        userDataSet.AuthList.AddAuthListRow("0121", "系统配置 - 网络设置", "1", false);
                        userDataSet.AuthList.AddAuthListRow("0131", "系统配置 - 旧版本配置数据导入", "1", false);
                        // Same save-then-clear order as the default user: the file now exists, and
                        // the emptied table is refilled by the read below.
                        Save(UserCfgType.AuthList);
                        userDataSet.AuthList.Clear();
                    }
                    FileStream fsAuthList = null;
                    try
                    {
                        // Same main-then-backup sequence as the user file, applied to the
                        // catalogue file AuthList.dat.
                        fsAuthList = File.Open(AuthListFilePath, FileMode.Open, FileAccess.Read);
                        CryptoStream cDecryptedfsAuthList = new CryptoStream(fsAuthList, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        XmlTextReader xtrAuthList = new XmlTextReader(cDecryptedfsAuthList);
                        userDataSet.AuthList.ReadXml(xtrAuthList);
                        cDecryptedfsAuthList.Close();
                        fsAuthList.Close();

                        try
                        {
                            //此时读取主文件数据成功，是否对主文件进行还原
                            //如果主文件不丢失就不进行还原操作
                            if (!File.Exists(AuthListFilePath + ".bak"))
                            {
                                // The catalogue read succeeded, so a missing catalogue backup is
                                // created from the main file.
                                File.Copy(AuthListFilePath, AuthListFilePath + ".bak", true);
                                logger.PublishMsg(LogLevel.important, true, "从主用文件恢复位于DCOM上的备用权限列表配置文件(AuthList.dat.bak)成功");
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.PublishMsg(LogLevel.error, true, "从备份文件恢复位于DCOM上的主用权限列表配置文件(AuthList.dat.bak)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (fsAuthList != null)
                        {
                            fsAuthList.Close();
                        }
                        logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的主用权限列表配置文件(AuthList.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        //如果备份文件不存在，设置一个默认的权限语句，防止死掉
                        if (!new FileInfo(AuthListFilePath + ".bak").Exists)
                        {
                            // Fallback defaults for an unreadable catalogue with no backup. They
                            // are identical to the first-start list above.
                            userDataSet.AuthList.Clear();
                            userDataSet.AuthList.AddAuthListRow("0211", "用户管理 - 用户列表", "1", false);
                            userDataSet.AuthList.AddAuthListRow("0212", "用户管理 - 权限分配", "1", false);
                            userDataSet.AuthList.AddAuthListRow("0111", "系统配置 - 安全设置", "2", false);
                            userDataSet.AuthList.AddAuthListRow("0112", "系统配置 - 查看日志", "1", false);
                            userDataSet.AuthList.AddAuthListRow("0121", "系统配置 - 网络设置", "1", false);
                            userDataSet.AuthList.AddAuthListRow("0131", "系统配置 - 旧版本配置数据导入", "1", false);
                            Save(UserCfgType.AuthList);
                            userDataSet.AuthList.Clear();
                        }

                        // As with the user file, opening the backup outside the inner try lets a
                        // failure here skip the assignment section.
                        FileStream fsAuthList2 = File.Open(AuthListFilePath + ".bak", FileMode.Open, FileAccess.Read);
                        CryptoStream cDecryptedfsAuthList2 = new CryptoStream(fsAuthList2, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        try
                        {
                            XmlTextReader xtrAuthList2 = new XmlTextReader(cDecryptedfsAuthList2);
                            userDataSet.AuthList.ReadXml(xtrAuthList2);
                            cDecryptedfsAuthList2.Close();
                            fsAuthList2.Close();

                            //主文件读取失败，备份成功，还原
                            try
                            {
                                // The backup was read, so it replaces the damaged main catalogue
                                // file.
                                File.Copy(AuthListFilePath + ".bak", AuthListFilePath, true);
                                logger.PublishMsg(LogLevel.important, true, "从备份文件恢复位于DCOM上的主用权限列表配置文件(AuthList.dat)成功");
                            }
                            catch (Exception ex2)
                            {
                                logger.PublishMsg(LogLevel.error, true, "从备份文件恢复位于DCOM上的主用权限列表配置文件(AuthList.dat)失败，原因:" + ex2.Message + "(" + ex2.GetType().ToString() + "类型异常),位置:" + ex2.StackTrace);
                            }
                        }
                        catch (Exception ex2)
                        {
                            fsAuthList2.Close();
                            logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的备用权限列表配置文件(AuthList.dat.bak)失败，原因:" + ex2.Message + "(" + ex2.GetType().ToString() + "类型异常),位置:" + ex2.StackTrace);
                        }

                    }

                    // 加载IST用户权限分配
                    // 如果权限配置文件不存在.
                    // 则设置一个带默认权限的DCOM管理员并创建信息文件
                    if ((!File.Exists(UserAuthFilePath)) && (!File.Exists(UserAuthFilePath + ".bak")))
                    {
                        // Default assignments for user 1: five catalogue rights, which leave out
                        // code "0131" although the default catalogue has it, plus four negative
                        // codes. Codes starting with "-" are kept by ComBineGroups, by the group
                        // removal in Update and by UpdateAuthList, which all skip them.
                        userDataSet.Auth.AddAuthRow(1, "0111", "系统配置 - 安全设置", "2", false);
                        userDataSet.Auth.AddAuthRow(1, "0112", "系统配置 - 查看日志", "1", false);
                        userDataSet.Auth.AddAuthRow(1, "0121", "系统配置 - 网络设置", "1", false);
                        userDataSet.Auth.AddAuthRow(1, "0211", "用户管理 - 用户列表", "1", false);
                        userDataSet.Auth.AddAuthRow(1, "0212", "用户管理 - 权限分配", "1", false);
                        // The same four negative-code rows with type "0" are added by Add for
                        // every new user and are appended by GetRightsList for administrators.
                        userDataSet.Auth.AddAuthRow(1, "-99", "", "0", false);
                        userDataSet.Auth.AddAuthRow(1, "-98", "*.*", "0", false);
                        userDataSet.Auth.AddAuthRow(1, "-97", "", "0", false);
                        userDataSet.Auth.AddAuthRow(1, "-96", "*.*", "0", false);
                        // Saved, then cleared, so the read below is the only source of rows.
                        Save(UserCfgType.UserAuth);
                        userDataSet.Auth.Clear();
                    }
                    FileStream fsAuth = null;
                    try
                    {
                        // Third and last table. Same main, backup and default fallback order as
                        // the two before it.
                        fsAuth = File.Open(UserAuthFilePath, FileMode.Open, FileAccess.Read);
                        CryptoStream cDecryptedfsAuth = new CryptoStream(fsAuth, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        XmlTextReader xtrAuth = new XmlTextReader(cDecryptedfsAuth);
                        userDataSet.Auth.ReadXml(xtrAuth);
                        cDecryptedfsAuth.Close();
                        fsAuth.Close();

                        try
                        {
                            //此时读取主文件数据成功，是否对主文件进行还原
                            //如果主文件不丢失就不进行还原操作
                            if (!File.Exists(UserAuthFilePath + ".bak"))
                            {
                                // The assignment read succeeded, so a missing AuthCfg.dat.bak is
                                // recreated from the main file.
                                File.Copy(UserAuthFilePath, UserAuthFilePath + ".bak", true);
                                logger.PublishMsg(LogLevel.important, true, "从主文件文件恢复位于DCOM上的备份IST用户权限配置文件(AuthCfg.dat.bak)成功");
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.PublishMsg(LogLevel.error, true, "从主文件恢复位于DCOM上的备份IST用户权限配置文件(AuthCfg.dat.bak)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }

                    }
                    catch (Exception ex)
                    {
                        if (fsAuth != null)
                        {
                            fsAuth.Close();
                        }
                        logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的主用IST用户权限配置文件(AuthCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        //如果备份文件不存在，设置一个默认权限，防止死掉
                        if (!new FileInfo(UserAuthFilePath + ".bak").Exists)
                        {
                            // Unreadable assignments and no backup: the default set for user 1 is
                            // written to both files before the backup read.
                            userDataSet.Auth.Clear();
                            userDataSet.Auth.AddAuthRow(1, "0111", "系统配置 - 安全设置", "2", false);
                            userDataSet.Auth.AddAuthRow(1, "0112", "系统配置 - 查看日志", "1", false);
                            userDataSet.Auth.AddAuthRow(1, "0121", "系统配置 - 网络设置", "1", false);
                            userDataSet.Auth.AddAuthRow(1, "0211", "用户管理 - 用户列表", "1", false);
                            userDataSet.Auth.AddAuthRow(1, "0212", "用户管理 - 权限分配", "1", false);
                            userDataSet.Auth.AddAuthRow(1, "-99", "", "0", false);
                            userDataSet.Auth.AddAuthRow(1, "-98", "*.*", "0", false);
                            userDataSet.Auth.AddAuthRow(1, "-97", "", "0", false);
                            userDataSet.Auth.AddAuthRow(1, "-96", "*.*", "0", false);
                            Save(UserCfgType.UserAuth);
                            userDataSet.Auth.Clear();
                        }
                        // Opened outside the inner try. A failure here is reported only by the
                        // outer catch.
                        FileStream fsAuth2 = File.Open(UserAuthFilePath + ".bak", FileMode.Open, FileAccess.Read);
                        CryptoStream cDecryptedfsAuth2 = new CryptoStream(fsAuth2, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                        try
                        {
                            XmlTextReader xtrAuth2 = new XmlTextReader(cDecryptedfsAuth2);
                            userDataSet.Auth.ReadXml(xtrAuth2);
                            cDecryptedfsAuth2.Close();
                            fsAuth2.Close();


                            //主文件读取失败，备份成功，还原
                            try
                            {
                                // The backup was read, so it overwrites the main assignment file.
                                File.Copy(UserAuthFilePath + ".bak", UserAuthFilePath, true);
                                logger.PublishMsg(LogLevel.important, true, "从备份文件恢复位于DCOM上的IST用户权限配置文件(AuthCfg.dat)成功");
                            }
                            catch (Exception ex2)
                            {
                                logger.PublishMsg(LogLevel.error, true, "从备份文件恢复位于DCOM上的IST用户权限配置文件(AuthCfg.dat)失败，原因:" + ex2.Message + "(" + ex2.GetType().ToString() + "类型异常),位置:" + ex2.StackTrace);

                            }

                        }
                        catch (Exception ex2)
                        {
                            fsAuth2.Close();
                            logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的IST用户权限配置文件(AuthCfg.dat)失败，原因:" + ex2.Message + "(" + ex2.GetType().ToString() + "类型异常),位置:" + ex2.StackTrace);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Last resort for anything thrown inside the lock, such as a failed backup open.
                // Tables loaded before the failure stay in memory, and later ones may be empty.
                logger.PublishMsg(LogLevel.error, true, "加载位于DCOM上的IST用户配置文件(UserCfg.dat,AuthCfg.dat,AuthList.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 将传进来的_userData内容写到XML文件
        /// </summary> 
        /// <param name="_userData">用户的所有信息</param>
        public static void Save(UserDataSet _userData)
        {
            //存储文件时生成文件备份
            FileStream fsUserInfo = File.Open(UserInfoFilePath, FileMode.Create, FileAccess.Write);
            // Writes all three tables of the dataset passed in, not the shared one, to every main
            // file and backup, without taking the shared lock. FileMode.Create truncates each file
            // first, so a write that fails half way leaves a shortened file. The File.Open calls
            // sit outside the try blocks, so an open failure stops the remaining writes and
            // reaches the caller.
            CryptoStream cEncryptedfsUserInfo = new CryptoStream(fsUserInfo, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                // UTF-8 XML goes through the encrypting stream into the file. This is the format
                // Load decrypts and reads back.
                XmlTextWriter xtwUserInfo = new XmlTextWriter(cEncryptedfsUserInfo, Encoding.UTF8);
                _userData.User.WriteXml(xtwUserInfo);
                // Flush alone does not emit the final padded block of a CryptoStream. Closing it,
                // which happens just below, writes that block, so the close must run before the
                // underlying file is considered complete.
                cEncryptedfsUserInfo.Flush();
                fsUserInfo.Flush();
                cEncryptedfsUserInfo.Close();
                fsUserInfo.Close();
            }
            catch (Exception ex)
            {
                // Only the file handle is closed on failure, and the error is logged rather than
                // rethrown, so the caller is not told the write failed.
                fsUserInfo.Close();
                logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的IST用户配置文件(UserCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            //对备份文件进行存储
            FileStream fsUserInfox = File.Open(UserInfoFilePath + ".bak", FileMode.Create, FileAccess.Write);
            // The same content is written a second time to the ".bak" file. Each write has its own
            // try, so a failed main write still attempts the backup.
            CryptoStream cEncryptedfsUserInfox = new CryptoStream(fsUserInfox, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtwUserInfo = new XmlTextWriter(cEncryptedfsUserInfox, Encoding.UTF8);
                _userData.User.WriteXml(xtwUserInfo);
                cEncryptedfsUserInfox.Flush();
                fsUserInfox.Flush();
                cEncryptedfsUserInfox.Close();
                fsUserInfox.Close();
            }
            catch (Exception ex)
            {
                fsUserInfox.Close();
                logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的备份IST用户配置文件(UserCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            //存储文件的时候自动备份文件
            FileStream fsAuthList = File.Open(AuthListFilePath, FileMode.Create, FileAccess.Write);
            // Catalogue pair, written with the same pattern as the user pair above.
            CryptoStream cEncryptedfsAuthList = new CryptoStream(fsAuthList, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtwAuthList = new XmlTextWriter(cEncryptedfsAuthList, Encoding.UTF8);
                _userData.AuthList.WriteXml(xtwAuthList);
                cEncryptedfsAuthList.Flush();
                fsAuthList.Flush();
                cEncryptedfsAuthList.Close();
                fsAuthList.Close();
            }
            catch (Exception ex)
            {
                fsAuthList.Close();
                logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的IST用户配置文件(AuthList.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            // Backup of the catalogue, written independently of the main catalogue file.
            FileStream fsAuthListx = File.Open(AuthListFilePath + ".bak", FileMode.Create, FileAccess.Write);
            CryptoStream cEncryptedfsAuthListx = new CryptoStream(fsAuthListx, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtwAuthList = new XmlTextWriter(cEncryptedfsAuthListx, Encoding.UTF8);
                _userData.AuthList.WriteXml(xtwAuthList);
                cEncryptedfsAuthListx.Flush();
                fsAuthListx.Flush();
                cEncryptedfsAuthListx.Close();
                fsAuthListx.Close();
            }
            catch (Exception ex)
            {
                fsAuthListx.Close();
                logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的备份IST用户配置文件(AuthList.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            //存储文件的时候自动备份文件
            FileStream fsUserAuth = File.Open(UserAuthFilePath, FileMode.Create, FileAccess.Write);
            // Assignment pair, written last.
            CryptoStream cEncryptedfsUserAuth = new CryptoStream(fsUserAuth, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtwUserAuth = new XmlTextWriter(cEncryptedfsUserAuth, Encoding.UTF8);
                _userData.Auth.WriteXml(xtwUserAuth);
                cEncryptedfsUserAuth.Flush();
                fsUserAuth.Flush();
                cEncryptedfsUserAuth.Close();
                fsUserAuth.Close();
            }
            catch (Exception ex)
            {
                fsUserAuth.Close();
                logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的IST用户配置文件(AuthCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            // Backup of the assignments. A failure here is logged and the method ends normally.
            FileStream fsUserAuthx = File.Open(UserAuthFilePath + ".bak", FileMode.Create, FileAccess.Write);
            CryptoStream cEncryptedfsUserAuthx = new CryptoStream(fsUserAuthx, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
            try
            {
                XmlTextWriter xtwUserAuth = new XmlTextWriter(cEncryptedfsUserAuthx, Encoding.UTF8);
                _userData.Auth.WriteXml(xtwUserAuth);
                cEncryptedfsUserAuthx.Flush();
                fsUserAuthx.Flush();
                cEncryptedfsUserAuthx.Close();
                fsUserAuthx.Close();
            }
            catch (Exception ex)
            {
                fsUserAuthx.Close();
                logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的备份IST用户配置文件(AuthCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 存储文件的方法方式2：根据用户类型存储
        /// </summary>
        /// <param name="userCfgType">用户类型</param>
        public static void Save(UserCfgType userCfgType)
        {
            // Writes one table of the shared dataset, under its lock, to the main file and then
            // the backup, and afterwards stamps UserCfgUpdateTime. Callers normally call
            // AcceptChanges first. WriteXml skips rows in the Deleted state, so writing before
            // acceptance would already drop flagged rows from the file, but the in-memory table
            // would keep them.
            lock (userDataSet)
            {
                switch (userCfgType)
                {
                    case UserCfgType.UserInfo:
                        // FileMode.Create truncates the existing file. If the writer throws, the
                        // file can be left partly written, and the backup written next may still
                        // hold the complete content.
                        FileStream fsUserInfo = File.Open(UserInfoFilePath, FileMode.Create, FileAccess.Write);
                        CryptoStream cEncryptedfsUserInfo = new CryptoStream(fsUserInfo, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                        try
                        {
                            XmlTextWriter xtwUserInfo = new XmlTextWriter(cEncryptedfsUserInfo, Encoding.UTF8);
                            userDataSet.User.WriteXml(xtwUserInfo);
                            cEncryptedfsUserInfo.Flush();
                            fsUserInfo.Flush();
                            cEncryptedfsUserInfo.Close();
                            fsUserInfo.Close();
                        }
                        catch (Exception ex)
                        {
                            fsUserInfo.Close();
                            logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的IST用户配置文件(UserCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }


                        // The backup is written even when the main write failed, from the same
                        // in-memory table.
                        FileStream fsUserInfox = File.Open(UserInfoFilePath + ".bak", FileMode.Create, FileAccess.Write);
                        CryptoStream cEncryptedfsUserInfox = new CryptoStream(fsUserInfox, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                        try
                        {
                            XmlTextWriter xtwUserInfo = new XmlTextWriter(cEncryptedfsUserInfox, Encoding.UTF8);
                            userDataSet.User.WriteXml(xtwUserInfo);
                            cEncryptedfsUserInfox.Flush();
                            fsUserInfox.Flush();
                            cEncryptedfsUserInfox.Close();
                            fsUserInfox.Close();
                        }
                        catch (Exception ex)
                        {
                            fsUserInfox.Close();
                            logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的备份IST用户配置文件(UserCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }

                        // Stamped after both writes whatever their outcome, so anything polling
                        // this time will reload even after a failed write.
                        GlobalBuffer.GetInstance().UserCfgUpdateTime = DateTime.Now;
                        break;

                    case UserCfgType.AuthList:

                        FileStream fsAuthList = File.Open(AuthListFilePath, FileMode.Create, FileAccess.Write);
                        CryptoStream cEncryptedfsAuthList = new CryptoStream(fsAuthList, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                        try
                        {
                            XmlTextWriter xtwAuthList = new XmlTextWriter(cEncryptedfsAuthList, Encoding.UTF8);
                            userDataSet.AuthList.WriteXml(xtwAuthList);
                            cEncryptedfsAuthList.Flush();
                            fsAuthList.Flush();
                            cEncryptedfsAuthList.Close();
                            fsAuthList.Close();
                        }
                        catch (Exception ex)
                        {
                            fsAuthList.Close();
                            logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的IST用户配置文件(AuthList.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }

                        FileStream fsAuthListx = File.Open(AuthListFilePath + ".bak", FileMode.Create, FileAccess.Write);
                        CryptoStream cEncryptedfsAuthListx = new CryptoStream(fsAuthListx, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                        try
                        {
                            XmlTextWriter xtwAuthList = new XmlTextWriter(cEncryptedfsAuthListx, Encoding.UTF8);
                            userDataSet.AuthList.WriteXml(xtwAuthList);
                            cEncryptedfsAuthListx.Flush();
                            fsAuthListx.Flush();
                            cEncryptedfsAuthListx.Close();
                            fsAuthListx.Close();
                        }
                        catch (Exception ex)
                        {
                            fsAuthListx.Close();
                            logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的备份IST用户配置文件(AuthList.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }


                        GlobalBuffer.GetInstance().UserCfgUpdateTime = DateTime.Now;
                        break;

                    case UserCfgType.UserAuth:
                        FileStream fsUserAuth = File.Open(UserAuthFilePath, FileMode.Create, FileAccess.Write);
                        CryptoStream cEncryptedfsUserAuth = new CryptoStream(fsUserAuth, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                        try
                        {
                            XmlTextWriter xtwUserAuth = new XmlTextWriter(cEncryptedfsUserAuth, Encoding.UTF8);
                            userDataSet.Auth.WriteXml(xtwUserAuth);
                            cEncryptedfsUserAuth.Flush();
                            fsUserAuth.Flush();
                            cEncryptedfsUserAuth.Close();
                            fsUserAuth.Close();
                        }
                        catch (Exception ex)
                        {
                            fsUserAuth.Close();
                            logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的IST用户配置文件(AuthCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }


                        FileStream fsUserAuthx = File.Open(UserAuthFilePath + ".bak", FileMode.Create, FileAccess.Write);
                        CryptoStream cEncryptedfsUserAuthx = new CryptoStream(fsUserAuthx, GlobalCrypt.getEncryptor(), CryptoStreamMode.Write);
                        try
                        {
                            XmlTextWriter xtwUserAuth = new XmlTextWriter(cEncryptedfsUserAuthx, Encoding.UTF8);
                            userDataSet.Auth.WriteXml(xtwUserAuth);
                            cEncryptedfsUserAuthx.Flush();
                            fsUserAuthx.Flush();
                            cEncryptedfsUserAuthx.Close();
                            fsUserAuthx.Close();
                        }
                        catch (Exception ex)
                        {
                            fsUserAuthx.Close();
                            logger.PublishMsg(LogLevel.error, true, "写入位于DCOM上的备份IST用户配置文件(AuthCfg.dat)失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
                        }

                        GlobalBuffer.GetInstance().UserCfgUpdateTime = DateTime.Now;
                        break;

                    // Unknown enum values save nothing and do not touch the update time.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 根据用户名，返回对应的指针
        /// </summary> 
        /// <param name="_userName">用户名</param>
        private UserDataSet.UserRow findByNameEx(string _userName)
        {
            // Returns the first row whose name matches exactly (ordinal, case-sensitive string
            // equality) and whose Enable flag is true. Delete only clears Enable, so deleted users
            // are skipped here but still present in the table.
            lock (userDataSet)
            {
                foreach (UserDataSet.UserRow userRow in userDataSet.User.Rows)
                {
                    if ((userRow.Name == _userName) && (userRow.Enable == true))
                        return userRow;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据用户名，返回对应的指针，不管有没有删掉。
        /// </summary> 
        /// <param name="Name">用户名</param>
        public UserDataSet.UserRow FindByName(string Name)
        {
            // Ignores Enable. Add rejects only names held by enabled rows, so a disabled row and
            // an enabled row can share a name, and this returns whichever comes first in table
            // order.
            lock (userDataSet)
            {
                foreach (UserDataSet.UserRow userRow in userDataSet.User.Rows)
                {
                    if (userRow.Name == Name)
                        return userRow;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据用户ID，返回对应的指针
        /// </summary> 
        /// <param name="userId">用户id</param>
        public UserDataSet.UserRow FindById(int userId)
        {
            // Rows.Find looks up the User table's primary key. It returns null when no row has the
            // id and throws when the table defines no key.
            lock (userDataSet)
            {
                return (UserDataSet.UserRow)userDataSet.User.Rows.Find(userId);
            }
        }

        /// <summary>
        /// 获得最大用户ID
        /// </summary> 
        private int GetNewId()
        {
            lock (userDataSet)
            {
                // Next user id is the current maximum plus one; for example, ids 1, 2 and 5 give
                // 6. Disabled rows stay in the table and still count, so ids are not reused. On an
                // empty table Compute returns DBNull and the int cast throws.
                return (int)userDataSet.User.Compute("max(UserId)", "") + 1;
            }
        }

        /// <summary>
        /// 获得最大用户组ID
        /// </summary> 
        private int GetNewGroupId()
        {
            lock (userDataSet)
            {
                // Same rule for groups; for example, group ids 0, 1 and 3 give 4. Group 1 is the
                // group Update assigns to administrators.
                return (int)userDataSet.User.Compute("max(GroupId)", "") + 1;
            }
        }

        /// <summary>
        /// 用户信息的转换函数：将类EtyISTUserInfo转换为UserDataSet的属性
        /// </summary>
        /// <param name="userInfo">用户信息：来自客户端数据管理层返回的用户信息</param>
        /// <returns>带添加到用户信息表中的UserDataSet.UserRow</returns>
        private UserDataSet.UserRow UserInfo2UserRow(EtyISTUserInfo userInfo)
        {
            lock (userDataSet)
            {
                // NewUserRow creates a detached row with the table's schema. It is not in the
                // table until a caller adds it.
                UserDataSet.UserRow UserRow = userDataSet.User.NewUserRow();
                UserRow.UserId = userInfo.UserBaseInfo.userId;
                UserRow.Name = userInfo.UserBaseInfo.name;

                UserRow.Password = userInfo.UserBaseInfo.passWord;
                UserRow.Description = userInfo.UserBaseInfo.description;
                UserRow.IsAdministrator = userInfo.UserBaseInfo.isAdministrator;
                UserRow.IsGroupLeader = userInfo.UserBaseInfo.isGroupLeader;
                UserRow.GroupId = userInfo.UserBaseInfo.GroupId;
                UserRow.LastLogin = userInfo.UserBaseInfo.LastLogin;
                // Enable is not copied from the client data. Update copies this row's whole
                // ItemArray onto an existing row, so unassigned columns such as Enable take
                // whatever the new row holds.
                return UserRow;
            }
        }

        /// <summary>
        /// 用户信息的转换函数：将UserDataSet的属性转换为类EtyISTUserInfo
        /// </summary>
        /// <param name="userRow">用户信息：来自客户端数据管理层返回的用户信息</param>
        /// <returns>返回类型EtyISTUserBaseInfo</returns>
        private EtyISTUserBaseInfo UserRow2UserInfo(UserDataSet.UserRow userRow)
        {
            // Copies every column including Password and Enable into a fresh entity for the
            // client. The row itself is not handed out.
            EtyISTUserBaseInfo userInfo = new EtyISTUserBaseInfo();
            userInfo.userId = userRow.UserId;
            userInfo.name = userRow.Name;
            userInfo.passWord = userRow.Password;
            userInfo.description = userRow.Description;
            userInfo.isAdministrator = userRow.IsAdministrator;
            userInfo.isGroupLeader = userRow.IsGroupLeader;
            userInfo.GroupId = userRow.GroupId;
            userInfo.Enable = userRow.Enable;
            userInfo.LastLogin = userRow.LastLogin;
            return userInfo;
        }

        /// <summary>
        /// 获得指定用户的权限列表
        /// </summary>
        /// <param name="userId">用户的id</param>
        /// <returns>权限列表</returns>
        public List<EtyISTSingleRight> GetRightsList(int userId)
        {
            // Lists the rights a user may hand out, by role. Administrators get the whole
            // catalogue plus the four negative-code entries. Group leaders get their own assigned
            // rights except those of type 1. Anyone else, or an unknown id, gets an empty list.
            List<EtyISTSingleRight> rightList = new List<EtyISTSingleRight>();
            EtyISTUserInfo userInfo = new EtyISTUserInfo();
            // GetUserInfo takes its own locks, so this read and the catalogue read below are not
            // one atomic snapshot.
            if (GetUserInfo(userId, out userInfo) == RSERV_ERR_TYPE.RS_ERR_SUCCESS)
            {
                if (userInfo.UserBaseInfo.isAdministrator)
                {
                    lock (userDataSet)
                    {
                        foreach (UserDataSet.AuthListRow auth in userDataSet.AuthList.Rows)
                        {
                            EtyISTSingleRight singleRight = new EtyISTSingleRight();
                            singleRight.rightNo = auth.AuthCode;
                            singleRight.rightName = auth.AuthDes;
                            // AuthType is stored as text. A catalogue entry whose type is not a
                            // decimal integer makes Convert.ToInt32 throw, and the exception
                            // reaches the caller.
                            singleRight.type = Convert.ToInt32(auth.AuthType);
                            singleRight.NeedKey = auth.NeedKey;
                            rightList.Add(singleRight);
                        }
                        // These four entries match the negative-code rows every user receives in
                        // Add, so administrators can always assign them.
                        rightList.Add(new EtyISTSingleRight(0, "", "-99", false));
                        rightList.Add(new EtyISTSingleRight(0, "*.*", "-98", false));
                        rightList.Add(new EtyISTSingleRight(0, "", "-97", false));
                        rightList.Add(new EtyISTSingleRight(0, "*.*", "-96", false));
                    }
                }
                else if (userInfo.UserBaseInfo.isGroupLeader)
                {
                    foreach (EtyISTSingleRight sRight in userInfo.UserRightsList)
                    {
                        // Type-1 rights are left out for group leaders. Update applies the
                        // matching rule that plain members cannot receive type-1 rights unless the
                        // stored row is an administrator or leader.
                        if (sRight.type != 1)
                        {
                            rightList.Add(sRight);
                        }
                    }
                }
            }
            return rightList;
        }

        /// <summary>
        /// 获得指定用户的权限列表
        /// </summary>
        /// <param name="userId">用户的id</param>
        /// <returns>权限列表</returns>
        private List<EtyISTSingleRight> GetUserRights(int userId)
        {
            // Builds the rights list returned at login and in user lists: every Auth row of the
            // user, followed by the catalogue row with code "-100" when the catalogue has one.
            List<EtyISTSingleRight> rightList = new List<EtyISTSingleRight>();
            lock (userDataSet)
            {
                foreach (UserDataSet.AuthRow auth in userDataSet.Auth.Rows)
                {
                    // A linear scan over all assignment rows. Cost grows with the total assignment
                    // count, not with the user's own.
                    if (auth.UserId == userId)
                    {
                        EtyISTSingleRight singleRight = new EtyISTSingleRight();
                        singleRight.rightNo = auth.AuthCode;
                        singleRight.rightName = auth.AuthDes;
                        singleRight.type = Convert.ToInt32(auth.AuthType);
                        singleRight.NeedKey = auth.NeedKey;
                        rightList.Add(singleRight);
                    }
                }
                // The "-100" catalogue row carries the switch that UpdateISTEkeyCfg sets.
                // Appending it to every user's list passes that NeedKey value to each client. Its
                // type is forced to 0 whatever the catalogue holds, and the break stops after the
                // first match.
                foreach (UserDataSet.AuthListRow auth in userDataSet.AuthList.Rows)
                {
                    if (auth.AuthCode.Equals("-100"))
                    {
                        EtyISTSingleRight singleRight = new EtyISTSingleRight();
                        singleRight.rightNo = auth.AuthCode;
                        singleRight.rightName = auth.AuthDes;
                        singleRight.type = 0;
                        singleRight.NeedKey = auth.NeedKey;
                        rightList.Add(singleRight);
                        break;
                    }
                }
            }
            return rightList;
        }

        /// <summary>
        /// 从调用堆栈中获得IST终端的登录用户名
        /// </summary>
        /// <returns>IST终端的登录用户名</returns>
        private string getISTClientCallerLoginName()
        {
            // Starts as the empty string, which is also what callers get when the client sent no
            // parameter object. An empty name matches no logged-in user, so permission checks and
            // heartbeats for such calls fail.
            string callerLoginName = "";

            // The client puts an EtyImplicationParam into the remoting call context under this
            // key. Anything else, or nothing, reads as null through the as cast.
            EtyImplicationParam istParamFromClient = CallContext.GetData("ImplicationParam") as EtyImplicationParam;
            if (istParamFromClient == null)
            {
                logger.PublishMsg(LogLevel.error, true, "终端客户端在调用DCOM的RemotingServer服务时缺少参数.");
                return callerLoginName;
            }

            callerLoginName = istParamFromClient.UserName;
            return callerLoginName;

        }
        #endregion

        #region IUserCfg 成员


        /// <summary>
        /// 终端登出DCOM操作
        /// </summary>
        /// <returns></returns>
        public RSERV_ERR_TYPE Logout()
        {
            // Always reports success. A name that matches no row still removes any login entry
            // under that name and writes the log line.
            RSERV_ERR_TYPE reValue = RSERV_ERR_TYPE.RS_ERR_SUCCESS;
            string userName = getISTClientCallerLoginName();
            string remouteIP;
            lock (userDataSet)
            {
                // FindByName also matches disabled rows, so a user deleted while logged in still
                // gets the stamp below.
                UserDataSet.UserRow userRow = FindByName(userName);
                if (userRow != null)
                {
                    // LastLogin is stamped with the logout time. The row is accepted and the user
                    // file rewritten on every logout.
                    userRow.LastLogin = DateTime.Now;
                    userDataSet.User.AcceptChanges();
                    Save(UserCfgType.UserInfo);
                }

                // 将用户从全局变量中移除
                GlobalBuffer.GetInstance().RemoveISTUserLogin(userName);
            }
            // Read after the user has already been removed. A missing ClientIPAddress entry makes
            // ToString throw at this point, so the logout itself still takes effect.
            remouteIP = CallContext.GetData("ClientIPAddress").ToString();//获取远程访问者的IP
            logger.PublishMsg(LogLevel.normal, true, "终端用户" + userName + "(" + remouteIP + "):从DCOM退出.");
            return reValue;

        }

        /// <summary>
        /// 终端登录IST服务器
        /// </summary>
        /// <returns></returns>
        public RSERV_ERR_TYPE Login(string _userName, string _passWord)
        {
            // Credential check without a session. It checks existence, then password, then
            // administrator flag, and adds nothing to the logged-in list. For example, a correct
            // password for a non-administrator returns RS_ERR_ADM_ONLY.
            UserDataSet.UserRow userRow = FindByName(_userName);
            if ((userRow != null) && (userRow.Enable == true))
            {
                // Plain string equality against the stored password, so case and whitespace count.
                if (_passWord != userRow.Password)
                {
                    return RSERV_ERR_TYPE.RS_ERR_PASSWORD_WRONG;
                }
                else
                {
                    if (UserRow2UserInfo(userRow).isAdministrator == false)
                    {
                        return RSERV_ERR_TYPE.RS_ERR_ADM_ONLY;
                    }
                }
            }
            else
            {
                return RSERV_ERR_TYPE.RS_ERR_USER_NOT_EXIST;
            }
            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        /// <summary>
        /// 终端登录IST服务器
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <param name="loginUserInfo">登录进入IST的用户信息</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE Login(string userName, string passWord, out EtyISTUserInfo loginUserInfo)
        {
            // 获得终端应用机器来源的IP地址（参数：void）
            string remouteIP = CallContext.GetData("ClientIPAddress").ToString();
            // Holds the version check result. RS_ERR_VERSION_NEED_UPDATE does not block the login;
            // it is returned at the end after the user has been registered.
            RSERV_ERR_TYPE reValue = RSERV_ERR_TYPE.RS_ERR_SUCCESS;
            try
            {
                // Assigned before any early return, so failing results still come back with an
                // empty object rather than null. Only the exception path sets null.
                loginUserInfo = new EtyISTUserInfo();

                // 检查传过来的实体参数（用户名、机器名）
                EtyImplicationParam istParamFromClient = CallContext.GetData("ImplicationParam") as EtyImplicationParam;
                // Clients that send no parameter object are only warned about, and their login
                // goes on as if the version were current.
                if (istParamFromClient == null)
                {
                    logger.PublishMsg(LogLevel.warning, true, "终端用户" + userName + "(" + remouteIP + "):尝试登录DCOM网关,终端程序版本为20171101之前的旧版本,请更新终端程序");
                }
                else
                {
                    reValue = CheckISTVersionInfo(istParamFromClient, remouteIP, userName);
                }

                // Only enabled rows can log in. A name held by a deleted user returns
                // RS_ERR_USER_NOT_EXIST.
                UserDataSet.UserRow userRow = findByNameEx(userName);
                if ((userRow != null) && (userRow.Enable == true))
                {
                    //先检查ISTCfg是否有多余的分配的连接资源
                    //检查授权数超出设定会被拒绝登录
                    if (GlobalBuffer.GetInstance().ISTUserLogin.Count >= ConfigInfoXML.GetInstance().ISTCount)
                    {
                        // The licence count is checked before the password, so with the limit
                        // reached even a wrong password reports RS_ERR_ISTCOUSER_FULL. For
                        // example, ISTCount 5 with five sessions rejects the sixth caller.
                        logger.PublishMsg(LogLevel.warning, "终端用户" + userName + "(" + remouteIP + "):登录失败,原因:"+RSERV_ERR_TYPE.RS_ERR_ISTCOUSER_FULL);
                        return RSERV_ERR_TYPE.RS_ERR_ISTCOUSER_FULL;
                    }
                       
                    // Same equality check as the two-argument Login.
                    if (passWord != userRow.Password)
                    {
                        return RSERV_ERR_TYPE.RS_ERR_PASSWORD_WRONG;
                    }
                    else
                    {
                        // The base info is filled only after the password matches, so the
                        // duplicate-session check below runs only for valid credentials.
                        loginUserInfo.UserBaseInfo = this.UserRow2UserInfo(userRow);
                    }
                }
                else
                {
                    return RSERV_ERR_TYPE.RS_ERR_USER_NOT_EXIST;
                }
                // A second login under a name that already has a session is refused, whatever
                // address it comes from.
                if (GlobalBuffer.GetInstance().FindISTUserLogin(userName) != null)
                {
                    logger.PublishMsg(LogLevel.warning, "终端用户" + userName + "(" + remouteIP + "):登录失败,原因:" + RSERV_ERR_TYPE.RS_ERR_USER_LOGINED);
                    return RSERV_ERR_TYPE.RS_ERR_USER_LOGINED;
                }

                // 根据登录成功的用户名获取用户相应的权限列表
                loginUserInfo.UserRightsList = this.GetUserRights(loginUserInfo.UserBaseInfo.userId);

                // 将用户放到全局变量中
                GlobalBuffer.GetInstance().AddISTUserLogin(loginUserInfo);
                // Rights were attached to loginUserInfo and the session was added to GlobalBuffer
                // just before this log line. HeartBeat and the permission checks later look the
                // user up in that list.
                logger.PublishMsg(LogLevel.normal, true, "终端用户" + userName + "(" + remouteIP + "):登录到DCOM小站服务器.");
                // Both branches return reValue's value. The branch only makes the update case
                // explicit.
                if (reValue == RSERV_ERR_TYPE.RS_ERR_VERSION_NEED_UPDATE)
                {
                    return RSERV_ERR_TYPE.RS_ERR_VERSION_NEED_UPDATE;
                }

                return reValue;
            }
            catch (Exception e)
            {
                // Any exception inside the try lands here. The address used in this message was
                // read before the try, so a missing ClientIPAddress throws to the caller instead.
                logger.PublishMsg(LogLevel.warning, "终端用户" + userName + "(" + remouteIP + "):登录失败,原因:" + e.Message + ",位置:" + e.StackTrace + ",类型:" + e.GetType().ToString());
                loginUserInfo = null;
                return RSERV_ERR_TYPE.RS_ERR_UNKOWN;
            }
        }


        /// <summary>
        /// 检查IST终端与小站服务器的通讯版本是否相同
        /// </summary>
        /// <param name="_istParam"></param>
        /// <returns></returns>
        private RSERV_ERR_TYPE CheckISTVersionInfo(EtyImplicationParam _istParam, string _ipAdd,string _userName)
        {
            // Every failure is logged and answered with success, so a missing config file or an
            // unparsable value never blocks a login.
            try
            {
                // The version description is read from the Config folder under the executable's
                // startup directory, not from the user configuration directory.
                string configPath = Application.StartupPath + "\\Config";
                VersionInfoConfig versionConfig = new VersionInfoConfig();
                versionConfig.LoadConfigFile(configPath);
                string versionExplanDesc = versionConfig.VersionsExplanation;
                // Finds the fixed marker text followed by CRLF and any run of digits. The digits
                // may be empty, because "*" also matches zero characters.
                string pattern1 = @"匹配终端版本号\r\n[0-9]*";
                // Groups[0] of a failed match is the empty string, so a missing marker flows on
                // and makes long.Parse throw, which the catch turns into success.
                string versionFlag = Regex.Match(versionExplanDesc, pattern1).Groups[0].Value;
                // Takes the digits at the very end of the matched text. With marker, CRLF and
                // "300", the threshold becomes 300.
                string pattern2 = "[0-9]*$"; //匹配结尾的数字
                long updateTime = long.Parse(Regex.Match(versionFlag, pattern2).Groups[0].Value);

                // The client's number comes from the UserName field of the implication parameter,
                // parsed as a long. With a threshold of 300, a client sending "250" gets
                // RS_ERR_VERSION_NEED_UPDATE and one sending "300" passes. A non-numeric value
                // throws and counts as success.
                if (long.Parse(_istParam.UserName) < updateTime)
                {
                    logger.PublishMsg(LogLevel.warning, true, "终端用户" + _userName + "(" + _ipAdd + "):尝试登录DCOM网关,终端程序版本(版本号:"+_istParam.UserName+")为"+updateTime+"之前的旧版本,请更新终端程序");
                    return RSERV_ERR_TYPE.RS_ERR_VERSION_NEED_UPDATE;
                }
            }
            catch (Exception ue)
            {
                logger.PublishMsg(LogLevel.warning, "终端用户" + _userName + "(" + _ipAdd + "):尝试登录DCOM网关，检查DCOM网关与DCOM终端的适配性失败,原因:" + ue.Message + ",位置:" + ue.StackTrace + ",类型:" + ue.GetType().ToString());
            }
            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        /// <summary>
        /// 获得用户列表
        /// </summary>
        /// <param name="userId">用户的ID</param>
        /// <param name="userList">用户列表:数据格式一个ArrayList，ArrayList列表成员为EtyISTUserInfo类的实例</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetUserList(int userId, out ArrayList userList)
        {
            // The caller's role decides the result. Administrators see every enabled administrator
            // and group leader, but not ordinary members. Leaders see every enabled row of their
            // own group, themselves included. Anyone else gets an empty list. Every path returns
            // success.
            lock (userDataSet)
            {
                userList = new ArrayList();
                // No null check follows, so an unknown id throws NullReferenceException to the
                // caller.
                UserDataSet.UserRow userRow = this.FindById(userId);
                if (userRow.IsAdministrator)
                {
                    // Each listed user also gets its assignments through GetUserRights, which
                    // re-enters this lock.
                    foreach (UserDataSet.UserRow currentUserRow in userDataSet.User.Rows)
                    {
                        if (currentUserRow.Enable == true)
                        {
                            if ((currentUserRow.IsGroupLeader == true) || (currentUserRow.IsAdministrator == true))
                            {
                                EtyISTUserInfo userInfo = new EtyISTUserInfo();
                                userInfo.UserBaseInfo = this.UserRow2UserInfo(currentUserRow);
                                userInfo.UserRightsList = this.GetUserRights(userInfo.UserBaseInfo.userId);
                                userList.Add(userInfo);
                            }
                        }
                    }
                }
                else if (userRow.IsGroupLeader)
                {
                    // Group membership is matched on GroupId only; disabled members are left out.
                    foreach (UserDataSet.UserRow currentUserRow in userDataSet.User.Rows)
                    {
                        if ((currentUserRow.GroupId == userRow.GroupId) && (currentUserRow.Enable == true))
                        {
                            EtyISTUserInfo userInfo = new EtyISTUserInfo();
                            userInfo.UserBaseInfo = this.UserRow2UserInfo(currentUserRow);
                            userInfo.UserRightsList = this.GetUserRights(userInfo.UserBaseInfo.userId);
                            userList.Add(userInfo);
                        }
                    }
                }
            }
            // The result code does not distinguish an empty list from a populated one.
            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        /// <summary>
        /// 获得未分组的用户列表
        /// </summary>
        /// <param name="userList">用户列表:数据格式一个ArrayList，ArrayList列表成员为EtyISTUserInfo类的实例</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetUnGroupedUserList(out ArrayList userList)
        {
            // GroupId 0 marks an ungrouped user. Only enabled rows are returned, each with its
            // assignments.
            lock (userDataSet)
            {
                userList = new ArrayList();
                foreach (UserDataSet.UserRow userRow in userDataSet.User.Rows)
                {
                    if ((userRow.GroupId == 0) && (userRow.Enable == true))
                    {
                        EtyISTUserInfo userInfo = new EtyISTUserInfo();
                        userInfo.UserBaseInfo = this.UserRow2UserInfo(userRow);
                        userInfo.UserRightsList = this.GetUserRights(userInfo.UserBaseInfo.userId);
                        userList.Add(userInfo);
                    }
                }
            }
            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public RSERV_ERR_TYPE Add(EtyISTUserInfo userInfo)
        {
            // Read before the lock; an empty name is what the permission check receives for
            // callers without a parameter object.
            string callerLoginName = getISTClientCallerLoginName();
            lock (userDataSet)
            {
                /////////////////////////////////检查终端的权限/////////////////////////////////
                RSERV_ERR_TYPE checkResult = GlobalBuffer.GetInstance().CheckISTUserRight(callerLoginName, "", "");

                // The right check in GlobalBuffer runs with empty right and resource arguments.
                // Any result other than success is passed straight back to the client.
                if (checkResult != RSERV_ERR_TYPE.RS_ERR_SUCCESS)
                {
                    logger.PublishMsg(LogLevel.warning, "终端用户" + callerLoginName + ":在DCOM上添加" + userInfo.UserBaseInfo.name + "用户信息时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(checkResult));
                    return checkResult;
                }
                /////////////////////////////////End/////////////////////////////////

                if (findByNameEx(userInfo.UserBaseInfo.name) != null)
                {
                    // A name already held by an enabled user is refused. Disabled rows with the
                    // same name do not block the add.
                    logger.PublishMsg(LogLevel.warning, "终端用户" + callerLoginName + ":在DCOM上添加" + userInfo.UserBaseInfo.name + "用户信息时失败，原因:" + userInfo.UserBaseInfo.name + "用户已经存在.");
                    // The "already logged in" code is reused here for "user already exists".
                    return RSERV_ERR_TYPE.RS_ERR_USER_LOGINED;
                }

                // The row from NewUserRow is immediately replaced by the one UserInfo2UserRow
                // builds. Only the second row is added.
                UserDataSet.UserRow UserRow = userDataSet.User.NewUserRow();
                UserRow = this.UserInfo2UserRow(userInfo);
                // The id sent by the client is ignored. A fresh id from GetNewId is used instead,
                // so ids stay unique within the table.
                UserRow.UserId = this.GetNewId();
                // A new group leader always founds a new group. Other users keep the GroupId the
                // client sent.
                if (UserRow.IsGroupLeader == true)
                {
                    UserRow.GroupId = this.GetNewGroupId();
                }
                // Added, accepted and saved before the assignment rows exist. A failure after this
                // point leaves a user file that already contains the new user.
                userDataSet.User.AddUserRow(UserRow);
                userDataSet.User.AcceptChanges();
                Save(UserCfgType.UserInfo);
                // Every new user gets the same four negative-code rows as the default
                // administrator, with type "0" and NeedKey false.
                userDataSet.Auth.AddAuthRow(UserRow.UserId, "-99", "", "0", false);
                userDataSet.Auth.AddAuthRow(UserRow.UserId, "-98", "*.*", "0", false);
                userDataSet.Auth.AddAuthRow(UserRow.UserId, "-97", "", "0", false);
                userDataSet.Auth.AddAuthRow(UserRow.UserId, "-96", "*.*", "0", false);
                userDataSet.Auth.AcceptChanges();
                // Only the assignment file is written here. The user file was written just above.
                Save(UserCfgType.UserAuth);
            }

            logger.PublishMsg(LogLevel.normal, "终端用户" + callerLoginName + ":在DCOM上添加了一个" + userInfo.UserBaseInfo.name + "用户.");

            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        //更新用户
        public RSERV_ERR_TYPE Update(UpdateField updateField, EtyISTUserInfo updateUserInfo)
        {
            // The caller's name and the permission check are handled before the lock, so another
            // call can change the data between the check and the update.
            string callerLoginName = getISTClientCallerLoginName();
            /////////////////////////////////检查终端的权限/////////////////////////////////
            RSERV_ERR_TYPE checkResult = GlobalBuffer.GetInstance().CheckISTUserRight(callerLoginName, "", "");

            // A refused check is returned as-is and logged with the text form of the result code.
            if (checkResult != RSERV_ERR_TYPE.RS_ERR_SUCCESS)
            {
                logger.PublishMsg(LogLevel.warning, "终端用户" + callerLoginName + ":在DCOM上修改" + updateUserInfo.UserBaseInfo.name + "用户信息时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(checkResult));
                return checkResult;
            }
            /////////////////////////////////End/////////////////////////////////

            lock (userDataSet)
            {
                // The row is located by the id inside the client data, not by name.
                UserDataSet.UserRow currentUserRow = this.FindById(updateUserInfo.UserBaseInfo.userId);
                if (currentUserRow != null)
                {
                    // Dispatches on the kind of change requested. A field value with no case does
                    // nothing but still logs and returns success.
                    switch (updateField)
                    {
                        // Base info change. When the administrator flag changes, the role switch
                        // also moves groups and drops rights of the old role; otherwise all
                        // columns are simply overwritten.
                        case UpdateField.AUTH_Base_Info:
                            if (currentUserRow.IsAdministrator != updateUserInfo.UserBaseInfo.isAdministrator)
                            {
                                // 如果将用户类型从管理员改为组长,或者从组长改成管理员,要将资源文件对应的角色删除.
                                currentUserRow.ItemArray = this.UserInfo2UserRow(updateUserInfo).ItemArray;
                                // After the overwrite above, currentUserRow.GroupId already holds
                                // the client-sent group. The scan below therefore uses that new
                                // value, not the stored one.
                                if (updateUserInfo.UserBaseInfo.isAdministrator == true)
                                {
                                    // Promotion to administrator: every other enabled member of
                                    // that group is removed through Delete, which disables the row
                                    // and drops its assignments. Delete leaves User rows in place,
                                    // so this enumeration is not disturbed.
                                    foreach (UserDataSet.UserRow currentUserRow1 in userDataSet.User.Rows)
                                    {
                                        if ((currentUserRow1.GroupId == currentUserRow.GroupId) && (currentUserRow1.Enable == true) && (currentUserRow1.UserId != currentUserRow.UserId))
                                        {
                                            // Delete runs its own permission check and saves both
                                            // files on each call, so a large group produces one
                                            // rewrite per member.
                                            Delete(currentUserRow1.UserId);
                                        }
                                    }
                                    // Administrators are placed in group 1 and lose the leader
                                    // flag whatever the client sent.
                                    currentUserRow.GroupId = 1;
                                    currentUserRow.IsGroupLeader = false;
                                }
                                else
                                {
                                    // Demotion makes the user a leader of a brand-new group, as in
                                    // Add.
                                    currentUserRow.GroupId = GetNewGroupId();
                                    currentUserRow.IsAdministrator = false;
                                    currentUserRow.IsGroupLeader = true;
                                }
                                // Selects the rights to strip: a new administrator loses type "1"
                                // rows, and a new leader loses type "0" rows, which include the
                                // four negative-code defaults from Add.
                                int authType = currentUserRow.IsAdministrator ? 1 : 0;
                                // Accepted rows are only marked Deleted and stay in Rows until
                                // AcceptChanges, so an index loop over the live count sees every
                                // row once.
                                for (int i = 0; i < userDataSet.Auth.Rows.Count; i++)
                                {
                                    UserDataSet.AuthRow authRow = (UserDataSet.AuthRow)userDataSet.Auth.Rows[i];
                                    if ((authRow.UserId == currentUserRow.UserId) && (authRow.AuthType.Equals(authType.ToString())))
                                        authRow.Delete();
                                }
                                // Removes the flagged rows from memory. This branch does not save
                                // the assignment file itself; the Delete calls above save it when
                                // they run.
                                userDataSet.Auth.AcceptChanges();
                            }
                            else
                            {
                                // Same role: all columns are replaced with the client's values.
                                currentUserRow.ItemArray = this.UserInfo2UserRow(updateUserInfo).ItemArray;
                            }

                            // Only the user file is written for a base-info change.
                            userDataSet.User.AcceptChanges();
                            Save(UserCfgType.UserInfo);
                            break;


                        // Adds a single right, taken from the first element of UserRightsList. An
                        // empty list throws ArgumentOutOfRangeException.
                        case UpdateField.AUTH_User_Right:
                            EtyISTSingleRight addRight = updateUserInfo.UserRightsList[0];
                            // A user that is neither administrator nor leader in the stored row
                            // cannot receive a type-1 right. This return leaves the method before
                            // the success log line.
                            if ((!currentUserRow.IsAdministrator) && (!currentUserRow.IsGroupLeader) && (addRight.type == 1))
                            {
                                return RSERV_ERR_TYPE.RS_ERR_ADM_ONLY;
                            }
                            // Single quotes in the code are doubled for the DataTable filter
                            // syntax. An existing row with the same user and code makes the add a
                            // silent no-op that still reports success.
                            if (userDataSet.Auth.Select("UserId = '" + updateUserInfo.UserBaseInfo.userId + "' and AuthCode = '" + (addRight.rightNo ?? "").Replace("'", "''") + "'").Length == 0)
                            {
                                UserDataSet.AuthRow authRow = userDataSet.Auth.NewAuthRow();
                                authRow.UserId = updateUserInfo.UserBaseInfo.userId;
                                authRow.AuthCode = addRight.rightNo;
                                authRow.AuthDes = addRight.rightName;
                                // The int type is stored back as text, which is the form Load,
                                // GetRightsList and the role switch compare against.
                                authRow.AuthType = Convert.ToString(addRight.type);
                                authRow.NeedKey = addRight.NeedKey;
                                // Added, accepted and saved at once, so the file always reflects
                                // each single addition.
                                userDataSet.Auth.AddAuthRow(authRow);
                                userDataSet.Auth.AcceptChanges();
                                Save(UserCfgType.UserAuth);
                            }
                            break;


                        // Despite its name, this case removes a right. Codes starting with "-" are
                        // never removed here.
                        case UpdateField.AUTH_Group_Right:
                            EtyISTSingleRight delRight = updateUserInfo.UserRightsList[0];
                            // A null rightNo throws NullReferenceException here.
                            if (!delRight.rightNo.StartsWith("-"))
                            {
                                // Deletes only the first matching row of that user. The break is
                                // required because AcceptChanges just removed a row from the
                                // collection being enumerated.
                                foreach (UserDataSet.AuthRow authRow in userDataSet.Auth.Rows)
                                {
                                    if ((authRow.UserId == updateUserInfo.UserBaseInfo.userId) && (authRow.AuthCode == delRight.rightNo))
                                    {
                                        authRow.Delete();
                                        userDataSet.Auth.AcceptChanges();
                                        Save(UserCfgType.UserAuth);
                                        break;
                                    }
                                }
                                // The leader flag and GroupId come from the client data, not the
                                // stored row. When set, the code is also removed from every user
                                // of that group.
                                if (updateUserInfo.UserBaseInfo.isGroupLeader)
                                {
                                    for (int i = 0; i < userDataSet.Auth.Rows.Count; i++)
                                    {
                                        UserDataSet.AuthRow authRow = (UserDataSet.AuthRow)userDataSet.Auth.Rows[i];
                                        if (authRow.AuthCode == delRight.rightNo)
                                        {
                                            // Assignments whose owner is missing are left
                                            // untouched.
                                            UserDataSet.UserRow userRow = this.FindById(authRow.UserId);
                                            if ((userRow != null) && (userRow.GroupId == updateUserInfo.UserBaseInfo.GroupId))
                                            {
                                                authRow.Delete();
                                            }
                                        }
                                    }
                                    userDataSet.Auth.AcceptChanges();
                                    Save(UserCfgType.UserAuth);
                                }
                            }
                            break;

                        // Replaces the description of one right for one user. For a leader, the
                        // description is a ';'-separated list of names, and names dropped from it
                        // are also stripped from the same right of the other group members.
                        case UpdateField.AUTH_ModifyAuthName:
                            // As in the other cases, the first element of UserRightsList is the
                            // only right handled.
                            EtyISTSingleRight updateRight = updateUserInfo.UserRightsList[0];
                            logger.PublishMsg(LogLevel.normal, "rightNo:" + updateRight.rightNo + "-------------------------------------------");
                            // Stops at the first row with matching user and code; the break after
                            // the save ends this loop.
                            for (int i = 0; i < userDataSet.Auth.Rows.Count; i++)
                            {
                                UserDataSet.AuthRow authRow = (UserDataSet.AuthRow)userDataSet.Auth.Rows[i];
                                if ((authRow.UserId == updateUserInfo.UserBaseInfo.userId) && (authRow.AuthCode == updateRight.rightNo))
                                {
                                    if (updateUserInfo.UserBaseInfo.isGroupLeader)
                                    {
                                        // Empty segments are dropped, so "a;;c" counts as the two
                                        // names a and c.
                                        string[] listNewRights = updateRight.rightName.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                        // Wrapping in ';' lets each name be matched as a whole
                                        // token. Example: old "a;b;c" and new "a;c" turn ";a;b;c;"
                                        // into ";b;", so the removed list is just "b".
                                        string oldRightNames = ";" + authRow.AuthDes + ";";
                                        logger.PublishMsg(LogLevel.normal, "NewrightName:  " + updateRight.rightName);
                                        foreach (string newRight in listNewRights)
                                        {
                                            logger.PublishMsg(LogLevel.normal, "newRight:  " + newRight);
                                            // String.Replace does not reuse the ';' it has just
                                            // inserted. In ";a;a;" only the first "a" is removed
                                            // in one pass, so adjacent duplicate names can
                                            // survive.
                                            oldRightNames = oldRightNames.Replace(";" + newRight + ";", ";");
                                        }
                                        string[] delRights = oldRightNames.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                        logger.PublishMsg(LogLevel.normal, "delRights:  " + oldRightNames + "        count: " + delRights.Length);
                                        // Only AuthDes is changed inside this loop, and no row is
                                        // added or removed, so enumerating the live collection is
                                        // fine.
                                        foreach (UserDataSet.AuthRow aRow in userDataSet.Auth.Rows)
                                        {
                                            // Other members holding the same right code are
                                            // touched only when they belong to the group id sent
                                            // with the request.
                                            if (aRow.AuthCode == updateRight.rightNo && aRow.UserId != updateUserInfo.UserBaseInfo.userId)
                                            {
                                                UserDataSet.UserRow userRow = this.FindById(aRow.UserId);
                                                if (userRow != null && userRow.GroupId == updateUserInfo.UserBaseInfo.GroupId)
                                                {
                                                    logger.PublishMsg(LogLevel.normal, "userName:" + userRow.Name + "    AuthDes:" + aRow.AuthDes);
                                                    // Same token trick. A member with "b;c" and removed
                                                    // list "b" goes ";b;c;" to ";c;", and after trimming
                                                    // the ';' ends becomes "c".
                                                    string temStr = ";" + aRow.AuthDes + ";";
                                                    foreach (string delRightName in delRights)
                                                    {
                                                        temStr = temStr.Replace(";" + delRightName + ";", ";");
                                                    }
                                                    logger.PublishMsg(LogLevel.normal, "temp:" + temStr);
                                                    aRow.AuthDes = temStr.Trim(new char[]{';'});
                                                    logger.PublishMsg(LogLevel.normal, "AuthDes:" + aRow.AuthDes);
                                                }
                                            }
                                        }
                                    }
                                    // The target row gets the new description whether or not the
                                    // user is a leader.
                                    authRow.AuthDes = updateRight.rightName;
                                    userDataSet.Auth.AcceptChanges();
                                    Save(UserCfgType.UserAuth);
                                    // Leaves the for loop. The outer break below then ends the
                                    // case, so only the first matching row is handled.
                                    break;
                                }
                            }
                            break;
                    }
                    // Success is reported for every case once the user exists, including cases
                    // that changed nothing.
                    checkResult = RSERV_ERR_TYPE.RS_ERR_SUCCESS;
                    logger.PublishMsg(LogLevel.normal, "终端用户" + callerLoginName + ":修改了" + updateUserInfo.UserBaseInfo.name + "用户的信息.");
                }
                else
                {
                    // Reached when the id in the client data matches no row, disabled rows
                    // included.
                    checkResult = RSERV_ERR_TYPE.RS_ERR_USER_NOT_EXIST;
                    logger.PublishMsg(LogLevel.warning, "终端用户" + callerLoginName + ":修改" + updateUserInfo.UserBaseInfo.name + "用户时失败，原因:" + updateUserInfo.UserBaseInfo.name + "用户不存在.");
                }
            }
            // Returns either the refused permission result, success, or RS_ERR_USER_NOT_EXIST. The
            // early return in the user-right case bypasses this line.
            return checkResult;
        }

        /// <summary>
        /// 终端心跳
        /// </summary>
        /// <param name="_onlineUser">终端通过_onlineUser.MachineIP获得小站的机器IP(如果通信成功终端的_onlineUser值对应小站的【EtyISTUserInfo】GlobalBuffer.GetInstance().ISTUserLogin[0]，反之取值为null)</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE HeartBeat(out EtyISTUserInfo _onlineUser)
        {
            // A missing ClientIPAddress entry throws here, before any session lookup.
            string remouteIP = CallContext.GetData("ClientIPAddress").ToString();
            string userName = getISTClientCallerLoginName();
            // The session is found by the name the client sends in its call context, not by
            // address.
            _onlineUser = GlobalBuffer.GetInstance().FindISTUserLogin(userName);
            if ((_onlineUser == null) || (string.Compare(remouteIP, _onlineUser.MachineIP) != 0))
            {
                // No session, or a session opened from a different address, reports
                // RS_ERR_ISTUSER_CHANGED. In the address case the found session is still handed
                // back through the out parameter.
                return RSERV_ERR_TYPE.RS_ERR_ISTUSER_CHANGED;
            }
            // Locks the session object itself, not the dataset, so the timestamp can be refreshed
            // while user management holds the dataset lock.
            lock (_onlineUser)
            {
                _onlineUser.LastOnline = DateTime.Now;
            }
            return RSERV_ERR_TYPE.RS_ERR_HEART_BEAT_OK;
        }

        //删除用户
        public RSERV_ERR_TYPE Delete(int userId)
        {
            // Soft delete. Assignments are removed, but the user row only has Enable set to false,
            // so the name becomes free for Add and the id is never reused.
            UserDataSet.UserRow UserRow = this.FindById(userId);
            // Deleting a leader first deletes every other enabled member of the group. Each
            // recursive call runs its own permission check and saves, and all of this happens
            // before this call's own check.
            if (UserRow != null && UserRow.IsGroupLeader == true)
            {
                // Recursive Delete removes Auth rows but never User rows, so this enumeration over
                // User.Rows is not invalidated.
                foreach (UserDataSet.UserRow currentUserRow in userDataSet.User.Rows)
                {
                    if ((currentUserRow.GroupId == UserRow.GroupId) && (currentUserRow.Enable == true) && (currentUserRow.UserId != userId))
                    {
                        this.Delete(currentUserRow.UserId);
                    }
                }
            }

            string userName = "";
            // The name is read after the cascade, so a caller without a parameter object has
            // already triggered the member deletions before this check refuses.
            string callerLoginName = getISTClientCallerLoginName();


            /////////////////////////////////检查终端的权限/////////////////////////////////
            RSERV_ERR_TYPE checkResult = GlobalBuffer.GetInstance().CheckISTUserRight(callerLoginName, "", "");

            // A refused check is returned without touching this user's own rows.
            if (checkResult != RSERV_ERR_TYPE.RS_ERR_SUCCESS)
            {
                logger.PublishMsg(LogLevel.warning, "终端用户" + callerLoginName + ":在DCOM上删除id为" + userId + "的用户时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(checkResult));
                return checkResult;
            }
            /////////////////////////////////End/////////////////////////////////

            lock (userDataSet)
            {
                ////////////////////////权限数据///////////////////////////
                for (int i = 0; i < userDataSet.Auth.Rows.Count; i++)
                {
                    // Accepted rows are only flagged by Delete, so the live count stays fixed for
                    // the whole loop.
                    UserDataSet.AuthRow authRow = (UserDataSet.AuthRow)userDataSet.Auth.Rows[i];
                    if (authRow.UserId == userId)
                        authRow.Delete();
                }
                // The assignment file is saved even when the user had no rows, or when the id
                // matches nothing.
                userDataSet.Auth.AcceptChanges();
                Save(UserCfgType.UserAuth);
                ////////////////////////用户数据///////////////////////////
                UserDataSet.UserRow userRow = FindById(userId);
                // Unknown ids skip this block. The method then returns success with no log line.
                if (userRow != null)
                {
                    userName = userRow.Name;
                    // Clearing Enable hides the user from findByNameEx, GetUserList and
                    // GetUnGroupedUserList, but FindById and FindByName still return the row.
                    userRow.Enable = false;
                    userDataSet.User.AcceptChanges();
                    Save(UserCfgType.UserInfo);
                }
            }
            /////////////////////////////////End/////////////////////////////////

            if (!string.IsNullOrEmpty(userName))
            {
                logger.PublishMsg(LogLevel.normal, "终端用户" + callerLoginName + ":在DCOM上删除了" + userName + "用户.");
            }
            // Holds success at this point, because the refused path returned earlier.
            return checkResult;
        }

        /// <summary>
        /// 根据用户的id，获得对应用户的信息
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="userInfo">用户信息对象EtyISTUserInfo</param>
        /// <returns></returns>
        public RSERV_ERR_TYPE GetUserInfo(int userId, out EtyISTUserInfo userInfo)
        {
            // Assigned before the lookup, so an unknown id still yields a non-null empty object
            // alongside RS_ERR_USER_NOT_FOUND.
            userInfo = new EtyISTUserInfo();
            // Disabled users are found too; callers can tell them apart through
            // UserBaseInfo.Enable.
            UserDataSet.UserRow userRow = this.FindById(userId);
            if (userRow == null)
            {
                return RSERV_ERR_TYPE.RS_ERR_USER_NOT_FOUND;
            }
            userInfo.UserBaseInfo = this.UserRow2UserInfo(userRow);
            // The list includes the "-100" catalogue entry when one exists, as at login.
            userInfo.UserRightsList = this.GetUserRights(userInfo.UserBaseInfo.userId);
            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        /// <summary>
        /// Moves every enabled member of one user's group into another user's group and strips
        /// their non-negative rights. The source user itself keeps its group and rights. Example: a
        /// source in group 3 with members A and B, and a target in group 5, leaves A and B in group
        /// 5 holding only their negative-code rows. No permission check is made.
        /// </summary>
        public RSERV_ERR_TYPE ComBineGroups(int userIdFrom, int userIdTo)
        {
            // Both ids must exist, disabled rows included. Either one missing returns
            // RS_ERR_USER_NOT_EXIST with nothing changed.
            UserDataSet.UserRow userRowFrom = this.FindById(userIdFrom);
            UserDataSet.UserRow userRowTo = this.FindById(userIdTo);
            if ((userRowFrom == null) || (userRowTo == null))
            {
                return RSERV_ERR_TYPE.RS_ERR_USER_NOT_EXIST;
            }

            foreach (UserDataSet.UserRow currentUserRow in userDataSet.User.Rows)
            {
                // Only enabled rows move. The source user is excluded by id, so it stays in its
                // old group.
                if ((currentUserRow.GroupId == userRowFrom.GroupId) && (currentUserRow.Enable == true) && (currentUserRow.UserId != userRowFrom.UserId))
                {
                    currentUserRow.GroupId = userRowTo.GroupId;
                    // Index loop over the live count, relying on accepted rows being only flagged
                    // until the AcceptChanges after it.
                    for (int i = 0; i < userDataSet.Auth.Rows.Count; i++)
                    {
                        UserDataSet.AuthRow authRow = (UserDataSet.AuthRow)userDataSet.Auth.Rows[i];
                        // Negative codes stay, so moved members keep the default rows that Add
                        // gave them.
                        if ((authRow.UserId == currentUserRow.UserId) && (!authRow.AuthCode.StartsWith("-")))
                            authRow.Delete();
                    }
                    userDataSet.Auth.AcceptChanges();
                }
            }
            // Both files are written after all members have moved, so a failure mid-loop leaves
            // nothing saved.
            userDataSet.User.AcceptChanges();
            Save(UserCfgType.UserInfo);
            Save(UserCfgType.UserAuth);

            string callerLoginName = getISTClientCallerLoginName();
            logger.PublishMsg(LogLevel.normal, "终端用户" + callerLoginName + ":执行了两个用户组进行合并操作");
            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        //注册Remoting服务
        public static void StartupRemotingServer()
        {
            // Registers this type as a well-known singleton at URI "IUserCfg" without creating a
            // channel, so a channel must already be registered by other code. Failures are only
            // logged.
            try
            {
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(ISTUserCfg),
                    "IUserCfg",
                    WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "启动ISTUserCfg服务器失败，原因:" + ex.Message + "(" + ex.Message + "类型异常)位置:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Creates and registers a TCP channel when none is passed, then registers the singleton.
        /// The channel is returned so the caller can pass it back in later or release it. Errors
        /// are logged, and whatever channel exists at that point is returned.
        /// </summary>
        public static TcpChannel StartupRemotingServer(TcpChannel _channel)
        {
            try
            {
                // A channel handed in is reused as-is; only the service registration below is
                // repeated.
                if (_channel == null)
                {
                    // TypeFilterLevel.Low limits which types the binary formatter will deserialize
                    // from incoming calls.
                    serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
                    Hashtable prop = new Hashtable();
                    // The "port" key of the property table sets the TCP port the channel listens
                    // on, taken from RemotingConfig.
                    prop["port"] = RemotingConfig.RemotingPort;
                    _channel = new TcpChannel(prop, clientProvider, serverProvider);

                    // The second argument false registers the channel without the remoting
                    // security option.
                    ChannelServices.RegisterChannel(_channel, false);
                }

                // Both overloads publish the type under the same URI. Clients reach it at the
                // channel's port plus "IUserCfg".
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(ISTUserCfg),
                    "IUserCfg",
                    WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "启动ISTUserCfg服务器失败，原因:" + ex.Message + "(" + ex.Message + "类型异常)位置:" + ex.StackTrace);
            }
            return _channel;
        }

        /// <summary>
        /// Sets whether a catalogue right needs a key, and copies that flag to every user
        /// assignment with the same code. When the flag already matches, it returns at once without
        /// saving or logging. An unknown code still rewrites the catalogue file and logs.
        /// </summary>
        public RSERV_ERR_TYPE ChangeAuthProperties(EtyISTSingleRight sRight)
        {
            lock (userDataSet)
            {
                // Only NeedKey is changed while enumerating, and no rows are added or removed, so
                // enumerating the typed table directly is fine.
                foreach (UserDataSet.AuthListRow authRow in userDataSet.AuthList)
                {
                    if (authRow.AuthCode.Equals(sRight.rightNo))
                    {
                        // Returns from inside the lock. Any later catalogue row with the same code
                        // is not visited.
                        if (authRow.NeedKey == sRight.NeedKey) return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
                        authRow.NeedKey = sRight.NeedKey;
                        // Every user holding this code gets the same NeedKey, so the catalogue and
                        // the assignments stay in agreement.
                        foreach (UserDataSet.AuthRow uAuthRow in userDataSet.Auth)
                        {
                            if (uAuthRow.AuthCode.Equals(sRight.rightNo))
                            {
                                uAuthRow.NeedKey = sRight.NeedKey;
                            }
                        }
                        userDataSet.Auth.AcceptChanges();
                        Save(UserCfgType.UserAuth);
                    }
                }
                // Written after the loop so the catalogue file records the changed flag.
                userDataSet.AuthList.AcceptChanges();
                Save(UserCfgType.AuthList);
            }
            // Read outside the lock; it is only used for the log line.
            string callerLoginName = getISTClientCallerLoginName();
            logger.PublishMsg(LogLevel.normal, "终端用户" + callerLoginName + ":更新了权限(是否需要使用EKey权限)");
            return RSERV_ERR_TYPE.RS_ERR_SUCCESS;
        }

        /// <summary>
        /// Replaces the rights catalogue with the downloaded AuthList.dat. NeedKey choices from the
        /// old catalogue are kept for codes that still exist, and user assignments whose code
        /// vanished are deleted. Negative codes are always kept. On most failures the old state is
        /// kept or reloaded.
        /// </summary>
        public static void UpdateAuthList()
        {
            // Missing download: the final else logs an error and nothing changes.
            FileInfo latestAuthListFile = new FileInfo(LatestAuthListFilePath);
            if (latestAuthListFile.Exists)
            {
                FileInfo curAuthListFile = new FileInfo(AuthListFilePath);
                // A missing current catalogue makes FileInfo.Length throw FileNotFoundException,
                // which leaves this method unhandled.
                if (latestAuthListFile.Length == curAuthListFile.Length)
                {
                    // Same length and write times within 3 seconds count as the same file and the
                    // update is skipped. For example, a 2-second difference skips, and a 4-second
                    // difference or any length difference proceeds.
                    if (Math.Abs((latestAuthListFile.LastWriteTime - curAuthListFile.LastWriteTime).TotalSeconds) <= 3)
                    {
                        logger.PublishMsg(LogLevel.important, "新的权限列表文件和当前正在使用的相同，跳过更新。 " + LatestAuthListFilePath + " 文件长度：" + latestAuthListFile.Length + "， 最后写入时间：" + latestAuthListFile.LastWriteTime.ToString("yyyyMMdd"));
                        return;
                    }
                }
                try
                {
                    // One timestamp is shared by both backup copies, so the catalogue and
                    // assignment snapshots of one run can be paired by suffix.
                    string strDateFormat = DateTime.Now.ToString("yyyyMMddHHmmss");
                    // Current files are copied into the update directory under the downloaded
                    // file's name plus the timestamp. A failure here aborts before any in-memory
                    // change.
                    File.Copy(AuthListFilePath, LatestAuthListFilePath + "." + strDateFormat, true);
                    File.Copy(UserAuthFilePath, LatestUserAuthFilePath + "." + strDateFormat, true);
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.error, true, "备份权限文件失败，原因：" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                    logger.PublishMsg(LogLevel.error, true, "更新权限列表失败。");
                    return;
                }
                lock (userDataSet)
                {
                    // Full copy of the dataset taken before clearing. It is used both to restore
                    // the catalogue after a parse error and as the source of the old NeedKey
                    // values.
                    UserDataSet oldUserDataSet = (UserDataSet)userDataSet.Copy();
                    // Cleared before the file is opened. If File.Open below throws, the exception
                    // leaves the method with the catalogue table already empty.
                    userDataSet.AuthList.Clear();
                    // The downloaded file must be encrypted the same way as local files, because
                    // it is read through GlobalCrypt's decryptor.
                    FileStream fsAuthList = File.Open(LatestAuthListFilePath, FileMode.Open, FileAccess.Read);
                    CryptoStream cDecryptedfsAuthList = new CryptoStream(fsAuthList, GlobalCrypt.getDecryptor(), CryptoStreamMode.Read);
                    try
                    {
                        XmlTextReader xtrAuthList = new XmlTextReader(cDecryptedfsAuthList);
                        userDataSet.AuthList.ReadXml(xtrAuthList);
                        cDecryptedfsAuthList.Close();
                        fsAuthList.Close();
                    }
                    catch (XmlException e)
                    {
                        // Only XmlException takes this path: the partial read is discarded and the
                        // old rows are merged back and accepted, so memory again matches the
                        // untouched catalogue file.
                        fsAuthList.Close();
                        userDataSet.AuthList.Clear();
                        // Merge brings the saved rows back into the emptied table.
                        userDataSet.AuthList.Merge(oldUserDataSet.AuthList);
                        userDataSet.AuthList.AcceptChanges();
                        logger.PublishMsg(LogLevel.error, true, "加载 " + LatestAuthListFilePath + " 失败，原因：" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                        logger.PublishMsg(LogLevel.error, true, "更新权限列表失败。");
                        return;
                    }
                    try
                    {
                        // For each new entry, NeedKey is taken from the old entry only when
                        // exactly one old row has the same code. For example, an old "0112" with
                        // NeedKey true keeps true even if the file says false. New codes keep the
                        // file's value.
                        for (int i = 0; i < userDataSet.AuthList.Count; ++i)
                        {
                            UserDataSet.AuthListRow aRowNew = (UserDataSet.AuthListRow)userDataSet.AuthList.Rows[i];
                            // The code is not quote-escaped in this filter. A code containing a
                            // quote raises an exception that the catch below handles.
                            DataRow[] oldRows = oldUserDataSet.AuthList.Select("AuthCode = '" + aRowNew.AuthCode + "'");
                            if (oldRows.Length == 1)
                            {
                                UserDataSet.AuthListRow aRowOld = (UserDataSet.AuthListRow)oldRows[0];
                                aRowNew.NeedKey = aRowOld.NeedKey;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.PublishMsg(LogLevel.error, true, "从旧权限列表更新权限的Ekey使用信息失败，原因：" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                        logger.PublishMsg(LogLevel.error, true, "只更新了权限列表。");
                        // After this failure the catalogue is saved with the file's NeedKey values
                        // and the method goes on to the assignment clean-up; it does not return.
                        Save(UserCfgType.AuthList);
                    }
                    try
                    {
                        // Deleted assignment rows stay in Rows until AcceptChanges, so the index
                        // loop over the live count visits each row once.
                        for (int i = 0; i < userDataSet.Auth.Count; ++i)
                        {
                            UserDataSet.AuthRow authRow = (UserDataSet.AuthRow)userDataSet.Auth.Rows[i];
                            // Negative-code assignments are never deleted, even though they are
                            // absent from the catalogue.
                            if (authRow.AuthCode.StartsWith("-"))
                                continue;
                            // An assignment whose code no longer exists in the new catalogue is
                            // flagged for deletion.
                            if (userDataSet.AuthList.Select("AuthCode = '" + authRow.AuthCode + "'").Length == 0)
                                authRow.Delete();
                        }
                        // Accepts the whole dataset, which also turns the newly read catalogue
                        // rows from Added into Unchanged.
                        userDataSet.AcceptChanges();
                    }
                    catch (Exception e)
                    {
                        logger.PublishMsg(LogLevel.error, true, "根据新权限列表更新用户权限信息失败，原因：" + e.Message + "(" + e.GetType().ToString() + "类型异常),位置:" + e.StackTrace);
                        logger.PublishMsg(LogLevel.error, true, "更新已分配的用户权限失败。只更新了权限列表。");
                        // On failure the new catalogue is saved, then Load rereads all three
                        // files. That discards the in-memory assignment deletions and the old
                        // assignment file stays in force.
                        Save(UserCfgType.AuthList);
                        // Load takes the same lock again, which is allowed because Monitor locks
                        // are re-entrant.
                        Load();
                        return;
                    }
                }
                // Both files are written only on the full success path, outside the lock.
                Save(UserCfgType.AuthList);
                Save(UserCfgType.UserAuth);
                logger.PublishMsg(LogLevel.normal, true, "更新权限列表成功。");
            }
            else
            {
                logger.PublishMsg(LogLevel.error, true, "更新权限列表失败。原因： " + LatestAuthListFilePath + " 不存在。");
            }
        }


        /// <summary>
        /// 更新配置文件
        /// </summary>
        public static void UpdateConfigFile()
        {
            // Applies a downloaded configuration zip at most once. It backs up and replaces each
            // listed file, rolls back on failure, writes a success or fail marker next to the zip,
            // and then removes the extraction folder.
            string backupFileDir = UserConfigFileBcakupDir;//配置备份目录
            string targetFileTmpDir = UserConfigFileSourceDir + "\\" + Target_UnzipTemp;//更新压缩包解压的临时目录
            string targetFileDir = UserConfigFileTargetDir;//现有配置文件路径
            string filePatternName = UserConfigFileSourceDir + "\\" + UserConfigFileName;//更新下来的压缩包路径

            //先检查是否存在配置更新文件
            if (!File.Exists(filePatternName))
            {
                // No downloaded zip means nothing to do, and nothing is logged.
                return;
            }

            // A marker from an earlier run means the zip has already been handled. Deleting the
            // marker makes the same zip apply again.
            if (File.Exists(filePatternName + UpdatedSuccessSurfix)
                || File.Exists(filePatternName + UpdatedFailSurfix))
            {
                return;
            }
            // Both out values are filled by updateSystemFile. Only the count is passed on; the
            // status text is not used further.
            int updateFileCount = 0;
            String updateStatus = "";
            // Exceptions from extracting the zip are not caught inside updateSystemFile and
            // propagate out of this method, so no marker is written and the next call retries.
            bool upgrateResult = updateSystemFile(targetFileDir, targetFileTmpDir, backupFileDir, out updateFileCount, out updateStatus);//更新系统文件（参数说明：现有的配置,解压出来的文件,备份文件,输出个数）
            if (upgrateResult == false)
            {
                // MessageBox.Show is modal and blocks this thread until someone dismisses it, so
                // rollback and marking wait for that.
                MessageBox.Show("更新配置文件失败，请前往日志文件中查看具体详情。");
            }
            // Success writes the ".success" marker. Failure first restores the backed-up files and
            // then writes ".fail".
            handleUpgrateResult(upgrateResult, filePatternName, updateFileCount, targetFileDir, targetFileTmpDir, backupFileDir);//更新完成后的更新结果处理统改变更新标志，失败则回滚
            // The extracted files are removed in both outcomes.
            if (Directory.Exists(targetFileTmpDir))//删除解压后的压缩包
            {
                Directory.Delete(targetFileTmpDir, true);
            }
            
        }


        /// <summary>
        /// 更新系统文件
        /// </summary>
        /// <param name="_targetDir">现有的配置文件</param>
        /// <param name="_sourceDir">解压出来的文件</param>
        /// <param name="_backupDir">备份文件</param>
        /// <param name="_total">输出个数</param>
        private static bool updateSystemFile(string _targetDir,
                                            string _sourceDir,
                                            string _backupDir,
                                            out int _total,
                                            out String _failReason)
        {
            // Extracts the zip, then for each configured file name present in the extraction
            // folder backs up the current file and copies the new one in. The first exception
            // stops the loop and sets the result to false.
            logger.PublishMsg(LogLevel.normal, true, "更新配置文件,开始...");//打印现在的时间为更新配置的开始时间



            // Built from the static fields, not from the parameters, so it always names the zip
            // that UpdateConfigFile checked.
            string fileName = UserConfigFileSourceDir + "\\" + UserConfigFileName;//获取全称下载文件路径
            string currentFileName = "";
            double updatingCount = 0;
            bool doUpdateResult = true;
            _failReason = "";
            // A zip that has disappeared since the caller's check is not extracted. The loop then
            // sees whatever the folder holds, normally nothing because UpdateConfigFile deletes it
            // after each run.
            if (File.Exists(fileName))//如果从服务端下载下来的更新数据路径存在
            {
                unzipFileToTargetDir(fileName, _sourceDir);//将下载下来的压缩包解压到临时目录
            }

            //获取需要更新的文件名数组
            string[] cfgFileNames = DCOMSystemBizFlag.ConfigFileName2Update;
            // Kept as a double so the progress percentage below divides without integer
            // truncation.
            double fileCount = cfgFileNames.Length;

            try
            {
                // Names missing from the zip are skipped with a log line and count neither as
                // updated nor as failed.
                foreach (string fileName1 in cfgFileNames)//对于每一个需要更新的文件名
                {
                    if (!File.Exists(_sourceDir + "\\" + fileName1))
                    {
                        logger.PublishMsg(LogLevel.normal, "更新系统文件" + fileName1 + "时,USERCONFIG.ZIP中无" + fileName1 + "文件，跳过更新此文件");
                        continue;
                    }
                    currentFileName = fileName1;
                    // The backup is taken right before the copy, file by file. A failure on the
                    // third file means only the first three were backed up and two were replaced.
                    backupSystemFile(_targetDir, _backupDir, currentFileName);//现有的配置拷贝到备份文件里面
                    // copySystemFile also refreshes the file's ".bak" companion, which is what
                    // Load falls back to for UserCfg.dat, AuthCfg.dat and AuthList.dat.
                    copySystemFile(_sourceDir, _targetDir, currentFileName);//将从服务端下载的更新文件拷贝到现有配置文件里面

                    // Counts files actually replaced, as opposed to fileCount, which counts every
                    // configured name.
                    updatingCount++;
                }
            }
            catch (Exception ex)
            {
                _failReason = ex.Message;
                // Progress is replaced files over configured names. For example, two files done
                // out of five logs 40%.
                logger.PublishMsg(LogLevel.error, true, "更新系统文件" + currentFileName + "时失败，进度:" + (int)((updatingCount) / fileCount * 100) + "%，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型)");
                doUpdateResult = false;

            }
            // Reports the number of configured names, not the number copied. For example, five
            // names with three present in the zip gives 5.
            _total = (int)fileCount;//升级的文件个数


            // This line and the time stamps below run whether or not the loop failed.
            logger.PublishMsg(LogLevel.normal, true, "更新配置成功(总计更新了" + updatingCount.ToString() + "个文件).");
            DateTime updateTime = DateTime.Now;
            // All three update times get the same instant, so anything polling them reloads user,
            // account and RTGS settings together.
            GlobalBuffer.GetInstance().UserCfgUpdateTime = updateTime;
            GlobalBuffer.GetInstance().AccountCfgUpdateTime = updateTime;
            GlobalBuffer.GetInstance().RtgsCfgUpdateTime = updateTime;

            return doUpdateResult;
        }


        /// <summary>
        /// 更新DCOM配置数据
        /// </summary>
        /// <param name="_dcomCfgFileName">文件路径</param>
        /// <param name="_updatingCount">文件序号</param>
        /// <param name="_fileCount">文件总数</param>
        /// <param name="_failReason">输出的一个空串参数</param>
        /// <returns></returns>
        private static bool UpdateDCOMCfgData(string _dcomCfgFileName, double _updatingCount, double _fileCount, out string _failReason)
        {
            // Reads server addresses, the current address and user entries from a DCOMConfig XML
            // file into ConfigInfoXML and saves it. Only a failure to load the XML returns false;
            // a missing node after loading throws to the caller.
            XmlDocument cfgFile = new XmlDocument();
            try
            {

                // XmlDocument.Load takes a path or URI and fails on malformed XML, which the catch
                // turns into false with the reason.
                cfgFile.Load(_dcomCfgFileName);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.error, true, "更新系统文件DCOMConfig.cfg时加载XML文件失败，进度:" + (int)((_updatingCount) / _fileCount * 100) + "%，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型)");
                _failReason = ex.Message;
                // The out parameter is set on both exit paths, as the compiler requires.
                return false;
            }

            // The root element must be named DCOMCfgInfo. If it is not, cfgRoot is null and the
            // next SelectSingleNode throws.
            XmlNode cfgRoot = cfgFile.SelectSingleNode("DCOMCfgInfo");
            //设置:小站IP
            List<string> listServerIPAddressConfigValue = new List<string>();
            // The "//" axis finds the first ServerIPAddress element anywhere in the document.
            // Every child of it must carry a "value" attribute, or the attribute lookup throws.
            XmlElement ServerIPAddresElment = cfgRoot.SelectSingleNode("//DCOMCfgInfo//ServerIPAddress") as XmlElement;
            XmlNodeList ServerIPAddresNodeList = ServerIPAddresElment.ChildNodes;
            for (int i = 0; i < ServerIPAddresNodeList.Count; ++i)
            {
                // Child order is kept, so the list reaches ConfigInfoXML in document order.
                String result = ServerIPAddresNodeList[i].Attributes["value"].Value;
                listServerIPAddressConfigValue.Add(result);
            }
            ConfigInfoXML.GetInstance().Set_ServerIPAddressConfigValue(listServerIPAddressConfigValue);
            //设置:总行IP
            string _currentIPAddress = cfgRoot.SelectSingleNode("//DCOMCfgInfo//CurrentIPAddress").Attributes["value"].Value;
            // Set only in memory here; ConfigInfoXML.Save at the end writes it out.
            ConfigInfoXML.GetInstance().CurrentIPAddress = _currentIPAddress;
            //设置:XMLSTRMUI用户信息
            List<EtyXMLSTRMUIUser> userInfoList = new List<EtyXMLSTRMUIUser>();
            XmlElement XMLSTRMUIUserElment = cfgRoot.SelectSingleNode("//DCOMCfgInfo//XMLSTRMUIUser") as XmlElement;
            XmlNodeList XMLSTRMUIUserNodeList = XMLSTRMUIUserElment.ChildNodes;

            // Each child element of XMLSTRMUIUser is one user, and its element name is used as a
            // lookup key.
            foreach (XmlNode userNode in XMLSTRMUIUserNodeList)
            {
                string key=userNode.Name;
                EtyXMLSTRMUIUser newXMLSTRMUIUser = new EtyXMLSTRMUIUser();
                // The query is rebuilt from the child's element name. Two children with the same
                // name both resolve to the first one in document order and get identical values.
                newXMLSTRMUIUser.UserName = cfgRoot.SelectSingleNode("//DCOMCfgInfo//XMLSTRMUIUser//"+key+"//UserName").Attributes["value"].Value;
                newXMLSTRMUIUser.Password = cfgRoot.SelectSingleNode("//DCOMCfgInfo//XMLSTRMUIUser//" + key + "//Password").Attributes["value"].Value;
                // Set to empty first so a missing Description node, which throws inside the try,
                // leaves an empty string rather than null.
                try
                {
                    //Description是可以缺省的字段
                    newXMLSTRMUIUser.Description = "";
                    // The empty catch makes Description optional. UserName and Password above are
                    // required and throw when absent.
                    newXMLSTRMUIUser.Description = cfgRoot.SelectSingleNode("//DCOMCfgInfo//XMLSTRMUIUser//" + key + "//Description").Attributes["value"].Value;
                }
                catch (Exception)
                {
                }
                userInfoList.Add(newXMLSTRMUIUser);
            }
            // Replaces the stored user list as a whole, so users not in the file are dropped.
            ConfigInfoXML.GetInstance().Set_XMLSTRMUserInfo(userInfoList);

            //以上根据更新下来的东西重新存储IP地址等信息，在本地分别更改对应字段
            ConfigInfoXML.GetInstance().Save();
            _failReason = "";
            return true;
        }

        /// <summary>
        /// 解压缩文件并存储到对应的目录下
        /// </summary>
        /// <param name="_zipFileName">文件完整路径（含文件名）</param>
        /// <param name="_targetDir">目标路径（无文件名）</param>
        private static void unzipFileToTargetDir(string _zipFileName, string _targetDir)//将_zipFileName文件解压缩到一个名为targetDir的文件夹下
        {
            // Extracts the downloaded zip into a fresh folder.
            logger.PublishMsg(LogLevel.normal, true, "正在解压缩" + _zipFileName + "文件到" + _targetDir + "目录.");
            // Removing the old folder first keeps files from an earlier extraction from being
            // taken as part of this update.
            if (Directory.Exists(_targetDir))
            {
                Directory.Delete(_targetDir, true);
            }
            // ZipLib recreates the target folder during extraction, and any failure propagates to
            // the caller.
            zipper.Unzip(_zipFileName, _targetDir);
        }

        /// <summary>
        /// 复制系统文件
        /// </summary>
        /// <param name="_sourceDir">将从服务下载的更新文件的存储目录</param>
        /// <param name="_targetDir">现有的配置文件存储目录</param>
        /// <param name="_fileName">小文件名</param>
        private static void copySystemFile(string _sourceDir, string _targetDir, string _fileName)//将解压完压缩包后得到的文件拷贝到现有的配置文件里面，再拷贝一份到对应的备份文件里面
        {
            // Copies one file from source to target, plus a companion backup copy, retrying on I/O
            // errors.
            string targetFile = _targetDir + "\\" + _fileName;
            string sourceFile = _sourceDir + "\\" + _fileName;
            logger.PublishMsg(LogLevel.normal, true, "正在复制" + sourceFile + "文件到目标文件" + targetFile);
            // The target folder is created on demand so a first-time update into an empty
            // configuration directory works.
            if (!Directory.Exists(Path.GetDirectoryName(targetFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
            }
            // Up to five attempts. Each IOException waits 3 seconds, so a file that stays locked
            // costs about 15 seconds before the exception is rethrown.
            for (int i = 0; i < 5; ++i)//涉及文件更改问题，最多执行5次退出
            {
                try
                {
                        // Overwrites the live file. A retry repeats this copy even when it was the
                        // backup copy below that failed.
                        File.Copy(sourceFile, targetFile, true);

                        // Case-insensitive name test. These two files get backups named
                        // differently from the "name.bak" rule used for the rest.
                        if (string.Compare(_fileName, "DCOMConfig.Cfg", true) == 0)
                        {
                            // DCOMConfig.Cfg is mirrored to DCOMConfig.bak, without keeping the
                            // .Cfg part in the name.
                            File.Copy(sourceFile, _targetDir + "\\DCOMConfig.bak", true);
                            logger.PublishMsg(LogLevel.normal, true, "正在复制" + sourceFile + "文件到目标文件" + _targetDir + "\\DCOMConfig.bak");
                        }
                        else if (string.Compare(_fileName, "DCOMConfig.db3", true) == 0)
                        {
                            File.Copy(sourceFile, _targetDir + "\\DCOMConfig.db3.bk", true);
                            logger.PublishMsg(LogLevel.normal, true, "正在复制" + sourceFile + "文件到目标文件" + _targetDir + "\\DCOMConfig.db3.bk");
                        }
                        else
                        {
                            // For UserCfg.dat, AuthCfg.dat and AuthList.dat this rewrites the
                            // ".bak" that Load falls back to, so the main file and backup stay
                            // identical after an update.
                            File.Copy(sourceFile, targetFile + ".bak", true);
                            logger.PublishMsg(LogLevel.normal, true, "正在复制" + sourceFile + "文件到目标文件" + targetFile + ".bak");
                        }
                }
                catch (System.IO.IOException ex)
                {
                    // Only IOException is retried. FileNotFoundException and
                    // DirectoryNotFoundException derive from it and are retried too, while
                    // UnauthorizedAccessException does not and propagates at once.
                    logger.PublishMsg(LogLevel.error, true, "Failed to updating file " + sourceFile + ". Reason: " + ex.Message + "(" + ex.GetType().ToString() + ")");
                    // Wait applied after every failed attempt, including the fifth, just before
                    // the rethrow.
                    Thread.Sleep(3000);//如果拷贝失败则等三秒重新拷贝
                    // i runs from 0 to 4, so this is the fifth and last attempt.
                    if (4 == i)
                    {
                        // Rethrown to updateSystemFile or rollbackSystemFile, which log it and
                        // stop their loops.
                        throw ex;

                    }
                    continue;
                }
                // Leaves the retry loop after the first attempt that succeeds.
                break;
            }
        }
        /// <summary>
        /// 对系统文件进行备份
        /// </summary>
        /// <param name="_targetDir">现有配置文件路径</param>
        /// <param name="_backupDir">备份文件路径</param>
        /// <param name="_fileName">文件名</param>
        private static bool backupSystemFile(string _targetDir, string _backupDir, string _fileName)
        {
            // Copies the current file into the backup folder under the same name. It returns
            // false, without copying, when there is no current file.
            string targetFile = _targetDir + "\\" + _fileName;
            string backupFile = _backupDir + "\\" + _fileName;
            logger.PublishMsg(LogLevel.normal, true, "正在备份" + targetFile + "文件到" + backupFile);
            // With no current file there is nothing to keep. A later rollback of that name then
            // finds no source, fails in copySystemFile after its retries, and stops the remaining
            // rollbacks.
            if (File.Exists(targetFile))
            {
                if (!Directory.Exists(Path.GetDirectoryName(backupFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(backupFile));
                }
                // Overwrites any backup from an earlier update, so the backup folder holds only
                // the state just before the latest update.
                File.Copy(targetFile, backupFile, true);
                return true;
            }
            // The caller ignores this result.
            return false;
        }

        /// <summary>
        /// 更新配置文件完成后对状态进行标识
        /// </summary>
        /// <param name="_filePatternName">更新文件名（包含路径）</param>
        /// <param name="_sucessOrFail">更新配置状态</param>
        private static void markUpdateFileStatus(string _filePatternName, bool _sucessOrFail)
        {
            // Checks the fixed zip path from the static fields rather than the parameter.
            // UpdateConfigFile passes that same path, so the two agree.
            if (!File.Exists(UserConfigFileSourceDir + "\\" + UserConfigFileName))
            {
                logger.PublishMsg(LogLevel.warning, true, "标注配置更新文件" + _filePatternName + "的更新状态标识失败，原因是该文件不存在.");
                return;
            }
            // The marker is the zip path plus ".success" or ".fail". For example,
            // "USERCONFIG.ZIP.success" stops later runs.
            string renameFilePatternName = _filePatternName;
            if (_sucessOrFail == true)
            {
                renameFilePatternName = renameFilePatternName + UpdatedSuccessSurfix;
            }
            else
            {
                renameFilePatternName = renameFilePatternName + UpdatedFailSurfix;
            }
            logger.PublishMsg(LogLevel.normal, true, "标注配置更新文件" + _filePatternName + "的更新状态标识到" + renameFilePatternName);
            // An existing marker is replaced, so the file's timestamp shows the latest outcome.
            if (File.Exists(renameFilePatternName))
            {
                File.Delete(renameFilePatternName);
            }
            // Creates an empty file and closes the handle at once; only the file's existence
            // matters.
            File.Create(renameFilePatternName).Close();
        }

        /// <summary>
        /// 对升级结果进行处理：根据状态执行回滚操作
        /// </summary> 
        /// <param name="_upgrateResult">升级状态</param>
        /// <param name="_filePatternName">配置文件名称</param>
        /// <param name="_targetDir">现有配置文件路径</param>
        /// <param name="_sourceDir">新的配置文件路径</param>
        /// <param name="_backupDir">备份路径</param>
        /// <param name="_total">升级个数</param>

        private static void handleUpgrateResult(bool _upgrateResult,
                                                string _filePatternName,
                                                int _total,
                                                string _targetDir,
                                                string _sourceDir,
                                                string _backupDir)
        {
            // Success only writes the marker. Failure restores the backed-up files first, then
            // writes the ".fail" marker, so the zip is not retried automatically.
            if (_upgrateResult)
            {
                logger.PublishMsg(LogLevel.normal, true, "更新配置文件成功，备份配置更新文件.");
                markUpdateFileStatus(_filePatternName, _upgrateResult);
            }
            else
            {
                logger.PublishMsg(LogLevel.normal, true, "更新配置文件失败，开始进行回滚.");
                // Restores a fixed list of files, not just the ones this update replaced.
                rollbackSystemFile(_targetDir, _backupDir, _total);
                markUpdateFileStatus(_filePatternName, _upgrateResult);              
            }
        }
        /// <summary>
        /// 回滚配置文件
        /// </summary> 
        /// <param name="_targetDir">现有文件路径</param>
        /// <param name="_backupDir">备份路径</param>
        /// <param name="_total">文件个数</param>
        private static int rollbackSystemFile(string _targetDir,
                                              string _backupDir,
                                              int _total)
        {
            // Copies five fixed file names back from the backup folder, and through copySystemFile
            // also refreshes each one's ".bak" companion. The first failure stops the rest and is
            // logged. The return value is always 0.
            string systemFile = "";
            try
            {
                // The list is fixed here and independent of
                // DCOMSystemBizFlag.ConfigFileName2Update, which decides which files an update
                // replaces.
                String[] cfgFileNames2Rollback = new string[]{
                                                            "AuthCfg.dat",
                                                            "AuthList.dat",
                                                            "ISTCfg.dat",
                                                            "ISTStepCfg.cfg",
                                                            "UserCfg.dat"
                                                         };

                // Files are restored in array order. A name with no backup fails after
                // copySystemFile's retries and ends the loop, so later names stay as the update
                // left them.
                for (int i = 0; i < cfgFileNames2Rollback.Length; ++i)
                {
                    systemFile = cfgFileNames2Rollback[i];
                    // Source and target are swapped compared with the update step: backup folder
                    // to configuration folder.
                    copySystemFile(_backupDir, _targetDir, systemFile);
                }
            }
            catch (Exception ex)
            {
                // Logged only. handleUpgrateResult still writes the ".fail" marker afterwards.
                logger.PublishMsg(LogLevel.error, true, "回滚文件时失败，原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型信息)");
            }
            // The result carries no count or status.
            return 0;
        }

        /// <summary>
        /// 外部调用修改用是否使用ekey配置
        /// </summary>
        /// <param name="isUseEkey"></param>
        public static void UpdateISTEkeyCfg(bool isUseEkey)
        {
            // Sets the key requirement on the catalogue row with code "-100". GetUserRights
            // appends that row to every user's list, so the new flag reaches clients at their next
            // login or user query.
            lock (userDataSet)
            {
                // Set only when the "-100" row exists. Without it, nothing is saved and the call
                // has no effect.
                bool modifyFlag = false;
                foreach (UserDataSet.AuthListRow auth in userDataSet.AuthList.Rows)
                {
                    // The break keeps the change to the first "-100" row when the catalogue holds
                    // more than one.
                    if (auth.AuthCode.Equals("-100"))
                    {
                        auth.NeedKey = isUseEkey;
                        modifyFlag = true;
                        break;
                    }
                }
                // Accept and save only after a change, so an absent row does not rewrite the
                // catalogue file or move the update time.
                if (modifyFlag)
                {
                    userDataSet.AuthList.AcceptChanges();
                    Save(UserCfgType.AuthList);
                }
            }
        }
        #endregion
    }
}

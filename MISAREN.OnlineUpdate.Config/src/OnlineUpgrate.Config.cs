/*
 * Reads the updater's own settings from the XML file OnlineUpgrate.Cfg. LoadConfigFile must be
 * called first, because every property reads the document that the base class holds. Each property
 * looks the document up again on every read: it takes the first element with its tag and returns
 * that element's "value" attribute. A missing element, or a read before loading, raises an
 * exception that the base class logs (if a logger is set) and rethrows.
 */
using System;
using System.Xml;

namespace MISAREN.OnlineUpdate.Config{
    /// <summary>
    /// 在线升级配置文件实体类
    /// </summary>
    public class OnlineUpgrateConfig : UpdateConfig{
        private XmlDocument configFile;

        #region 常量
        public const string LastVerTemp = "lastvertemp";                    //  最新下载的升级包
        public const string BackupTemp = "backuptemp";                      //  升级软件的临时目录
        public const string Target_BackupTemp = "targetbackuptem";          //  目标软件的临时备份目录
        public const string Target_UnzipTemp = "targetunziptemp";           //  目标软件的临时解压目录

        private const string configFileName = @"OnlineUpgrate.Cfg";
        public const string OnlineUpgrateExeName = "OnlineUpgrade.exe";

        private const string CI_XML_AttName = "value";
        //处理文件存放目录
        private const string CI_UpdateFilesPos = "UpdateFilesPos";
        //在线更新命令行工具的名称
        private const string CI_OnlineUpgrateFileName = "OnlineUpgrateFileName";
        //待升级文件名称
        private const string CI_TargetUpgrateFileName = "TargetUpgrateFileName";
        //待升级目标的目标目录
        private const string CI_TargetDir = "TargetDir";
        //待升级目标的配置文件路径
        private const string CI_TargetCfgFilePos = "TargetCfgFileRelativePos";
        //待升级目标的配置文件名称
        private const string CI_TargetCfgFileName = "TargetCfgFileName";
        //强制更新标记名称
        private const string CI_ForceUpdateSurfix = "ForceUpdateSurfix";

        #endregion

        #region 方法
        /// <summary>
        /// 加载配置文件
        /// </summary>
        public int LoadConfigFile(){
            // An empty directory makes the base class load the bare file name, so the file is
            // resolved against the process's current working directory rather than the
            // executable's folder.
            return base.LoadConfigFile("");
        }

        public override string GetConfigFileName(){
            return OnlineUpgrateConfig.configFileName;
        }
        
        /// <summary>
        ///  处理文件存放目录
        /// </summary>
        public String UpdateFilesPos{
            get{
                // Nothing is cached, so if the document is reloaded, the next read returns the new
                // value.
                return this.findValueFromXML(CI_UpdateFilesPos, CI_XML_AttName);
            }
        }

        //在线更新命令行工具的名称
        public String OnlineUpgrateFileName{
            get{
                return this.findValueFromXML(CI_OnlineUpgrateFileName, CI_XML_AttName);
            }
        }

        //待升级文件名称
        public String TargetUpgrateFileName{
            get{
                return this.findValueFromXML(CI_TargetUpgrateFileName, CI_XML_AttName);
            }
        }

        //待升级文件目标目录
        public String TargetDir{
            get{
                return this.findValueFromXML(CI_TargetDir, CI_XML_AttName);
            }
        }

        //待升级目标的配置文件相对路径
        public String TargetCfgFileRelativePos{
            // The stored value is a relative path; this property returns it as written and does
            // not combine it with TargetDir or any other directory.
            get{
                return this.findValueFromXML(CI_TargetCfgFilePos, CI_XML_AttName);
            }
        }

        //待升级目标的配置文件名称
        public String TargetCfgFileName{
            get{
                return this.findValueFromXML(CI_TargetCfgFileName, CI_XML_AttName);
            }
        }
        #endregion
    }
}

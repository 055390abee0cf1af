/*
 * Reads VersionInfo.Cfg: the version number, the updater's folder, the path of the updater's
 * configuration file, and a multi-line description of each version. It defines no parameterless
 * LoadConfigFile, so callers load it with the base LoadConfigFile, passing a directory or an empty
 * string, before reading any property. Each property queries the loaded document on every access.
 */
using System;

using MISAREN.Log;

namespace MISAREN.OnlineUpdate.Config{
    /// <summary>
    /// SSCC控制软件平台的版本配置文件实体类
    /// </summary>
    public class VersionInfoConfig : UpdateConfig{
        public const String ConfigFileName = "VersionInfo.Cfg";
        #region 常量
        private const string CI_Version = "Version";
        private const string CI_XML_AttName = "value";

        private const string CI_OnlineUpgraterDir = "OnlineUpgraterDir";
        private const string CI_OnlineUpgraterConfigFile = "OnlineUpgraterConfigFile";

        private const string CI_VersionNo = "VersionNo";
        private const string CI_Explanations = "Explanations";
        private const string CI_Featrue = "Featrue";
        private const string CI_MatchingVersion = "MatchingVersion";
        #endregion

        #region 实体属性
        /// <summary>
        /// 获取版本号
        /// </summary>
        public String Version {
            get {
                return this.findValueFromXML(CI_Version, CI_XML_AttName);
            }
        }

        /// <summary>
        /// 获取版本更新描述
        /// </summary>
        public string VersionsExplanation {
            get {
                // Expects the structure Info/Versions/VersionNo, where each VersionNo element has
                // an Explanations child holding Featrue and MatchingVersion elements; every node
                // read must carry a "value" attribute, or the whole call fails.
                return this.findExplanationFromXML(VersionInfoConfig.ConfigFileName, CI_XML_AttName, CI_VersionNo, CI_Explanations, CI_Featrue, CI_MatchingVersion);
            }
        }

        /// <summary>
        /// 获取升级文件配置文件的路径
        /// </summary>
        /// <remarks>此文件路径为绝对路径</remarks>
        public String OnlineUpgraterConfigFile {
            get {
                return this.findValueFromXML(CI_OnlineUpgraterConfigFile, CI_XML_AttName);
            }
        }

        /// <summary>
        /// 获取升级文件的文件目录
        /// </summary>
        public String OnlineUpgraterDir {
            get {
                return this.findValueFromXML(CI_OnlineUpgraterDir, CI_XML_AttName);
            }
        }
        #endregion

        #region 配置文件读取
        public override string GetConfigFileName(){
            return VersionInfoConfig.ConfigFileName;
        }
        #endregion
    }
}

/*
 * Exposes the Version value of VersionInfo.Cfg. LoadConfigFile must run first and loads the file
 * from the current working directory; Version then reads the "value" attribute of the first
 * Version element.
 */
using System;

namespace MISAREN.OnlineUpdate.Config{
    /// <summary>
    /// SSCC控制软件平台的在线升级的配置文件实体类
    /// </summary>
    public class OnlineVerInfoConfig : UpdateConfig{
        public const String ConfigFileName = "VersionInfo.Cfg";
        private const string CI_Version = "Version";
        private const string CI_XML_AttName = "value";

        #region 实体属性
        /// <summary>
        /// 获取版本号
        /// </summary>
        public String Version
        {
            get
            {
                return this.findValueFromXML(CI_Version, CI_XML_AttName);
            }
        }
        #endregion

        #region 配置文件读取
        public override string GetConfigFileName(){
            return OnlineVerInfoConfig.ConfigFileName;
        }
        
        public int LoadConfigFile(){
            return base.LoadConfigFile("");
        }
        #endregion
    }
}

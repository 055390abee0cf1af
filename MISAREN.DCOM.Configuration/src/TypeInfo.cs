/*
 * Reads and writes per-key file settings, a file directory and an OK file path, held in
 * FileTypeConfig entries of a dictionary from the ConfigInfoXML singleton. Each getter fetches the
 * dictionary and returns a fixed not-configured message when the key is absent or the field is
 * null or empty; otherwise it returns the stored value. Each setter creates a FileTypeConfig for a
 * new key or updates the field on the existing entry. SetFileDir then passes the dictionary back
 * through Set_TypeInfoConfigValue.
 */
using System.Collections.Generic;

using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.Configuration
{
    public class TypeInfo
    {
        /// <summary>
        /// Configuration source, fetched once per TypeInfo in the constructor.
        /// </summary>
        ConfigInfoXML config = null;

        public TypeInfo()
        {
            config = ConfigInfoXML.GetInstance();
        }

        #region 得到交易类型的XML定义
        /// <summary>
        /// 得到交易类型的XML定义
        /// </summary>
        /// <param name="key">目前支持：所有交易类型:ALL</param>
        public FileTypeConfig GetTypeInfo(string key)
        {
            return null;
        }

        /// <summary>
        /// 设置交易类型的XML定义
        /// </summary>
        /// <param name="key">目前支持：所有交易类型:ALL</param>
        /// <param name="ftc">交易类型的XML定义</param>
        public void SetTypeInfo(string key, FileTypeConfig ftc)
        {
          
        }
        #endregion
        #region 得到文件目录
        /// <summary>
        /// 得到文件目录
        /// </summary>
        /// <param name="key">目前支持：所有交易类型:ALL</param>
        public string GetFileDir(string key)
        {
            Dictionary<string, FileTypeConfig> configDic = config.Get_TypeInfoConfigValue();
            // A missing key and an empty value give the same message string, so key "ALL" with an
            // empty FileDir returns the message, not "".
            if (!configDic.ContainsKey(key))
            {

                return "目前没有配置"; ;
            }

            FileTypeConfig ftc = configDic[key];
            if (string.IsNullOrEmpty(ftc.FileDir))
            {
                return "目前没有配置"; ;
            }
            return ftc.FileDir;
        }

        /// <summary>
        /// 设置文件目录
        /// </summary>
        /// <param name="key">目前支持的交易类型 Key值</param>
        /// <param name="fileDir">文件路径</param>
        public void SetFileDir(string key, string fileDir)
        {
            Dictionary<string, FileTypeConfig> configDic = config.Get_TypeInfoConfigValue();
            if (!configDic.ContainsKey(key))
            {

                // A new entry sets only FileDir, and its other fields keep FileTypeConfig's
                // defaults.
                FileTypeConfig ft = new FileTypeConfig();
                ft.FileDir = fileDir; ;
                configDic.Add(key,  ft);
            }
            else
            {
                // An existing entry is changed in place, so its other settings, such as
                // OKFilePath, are kept.
                configDic[key].FileDir = fileDir;
            }

            // The whole dictionary, including the new or changed entry, goes back to the
            // configuration object.
            config.Set_TypeInfoConfigValue(configDic);

        }
        #endregion
        #region 得到OK文件路径


        /// <summary>
        /// 得到OK文件路径
        /// </summary>
        /// <param name="key">目前支持： 所有交易类型:ALL</param>
        public string GetOkFilePath(string key)
        {
            Dictionary<string, FileTypeConfig> configDic = config.Get_TypeInfoConfigValue();
            if (!configDic.ContainsKey(key))
            {

                return "目前没有配置"; ;
            }

            FileTypeConfig ftc = configDic[key];
            // As in GetFileDir, an unknown key and an empty path both give the message string.
            if (string.IsNullOrEmpty(ftc.OKFilePath))
            {
                return "目前没有配置"; ;
            }
            return ftc.OKFilePath;

        }

        /// <summary>
        /// 设置OK文件路径
        /// </summary>
        /// <param name="key">目前支持的交易类型 Key值</param>
        /// <param name="filePath">Ok文件路径,调用文件指定的路径</param>
        public void SetOkFilePath(string key, string filePath)
        {
            Dictionary<string, FileTypeConfig> configDic = config.Get_TypeInfoConfigValue();
            if (!configDic.ContainsKey(key))
            {
                // A new entry sets only OKFilePath, and its FileDir stays at the default.
                FileTypeConfig ft = new FileTypeConfig();
                ft.OKFilePath = filePath;
                configDic.Add(key, ft);

            }
            else
            {
                configDic[key].OKFilePath = filePath;

            }

        }
        #endregion
 
    }
}

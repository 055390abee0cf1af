/*
 * Holds the shared machinery for reading XML update configuration and for choosing an update
 * package on disk. UpdateConfig loads one XML document per instance, which derived classes name
 * through GetConfigFileName. It then answers lookups from that document, and on failure it logs
 * (when a logger is set) and rethrows. The static UpdateFileIsExist lists the files in the
 * pattern's folder whose names have the form name.yyyyMMdd.ext or name.yyyyMMdd.ext.force. It
 * sorts them by date with EtyUpdatingFileInfoComparer and offers the newest one only if no
 * matching ".success" marker file exists next to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using MISAREN.Log;

namespace MISAREN.OnlineUpdate.Config{
    /// <summary>
    /// BG_02_0_050_u2被更新的文件，命令规范，为了统一在线更新支持多版本更新
    /// </summary>
    public class UpdatingFileFlag {
        /// <summary>
        /// A package counts as already applied when a file with the package's full name plus this
        /// suffix exists.
        /// </summary>
        public const string UpdatedSuccessSurfix = ".success";                  //  在线更新成功后的后缀
        public const string UpdatedFailSurfix = ".fail";                        //  在线更新失败后的后缀
        /// <summary>
        /// Dot-separated part counts: a normal package splits into three parts (name, date,
        /// extension), and a forced one into four, ending in "force".
        /// </summary>
        public const int UnitNumOfForceUpdate = 4;
        public const int UnitNumOfUpdateFile = 3;
        public const string ForceUpdateSurfix = "force";
    }

    /// <summary>
    /// 多版本更新文件实体对象
    /// </summary>
    public class EtyUpdatingFileInfo {
        private string fileName;
        private DateTime fileDate;

        public string FileName {
            get {
                return fileName;
            }
            set {
                fileName = value;
            }
        }

        public DateTime FileDate {
            get {
                return fileDate;
            }
            set {
                fileDate = value;
            }
        }
    }

    /// <summary>
    /// 多版本更新文件比较器
    /// </summary>
    public class EtyUpdatingFileInfoComparer : IComparer<EtyUpdatingFileInfo> {
        /// <summary>
        /// Orders by the date parsed from the file name, oldest first, so after sorting the newest
        /// package is the last element.
        /// </summary>
        public int Compare(EtyUpdatingFileInfo _object1, EtyUpdatingFileInfo _object2) {
            return DateTime.Compare(_object1.FileDate, _object2.FileDate);
        }
    }

    /// <summary>
    /// 更新配置文件读取的抽象类
    /// </summary>
    public abstract class UpdateConfig {
        /// <summary>
        /// Filled by LoadConfigFile and read by every lookup; it stays null until the first load,
        /// so lookups made earlier fail.
        /// </summary>
        protected XmlDocument _ConfigFile;
        /// <summary>
        /// Kept only so that error messages can name the file that was loaded.
        /// </summary>
        protected String _FileFullPath = "";
        protected ILog _Logger = null;

        #region Abstract
        public abstract String GetConfigFileName();
        #endregion

        /// <summary>
        /// Write-only; it must be set before loading or reading, or failures are rethrown without
        /// being logged.
        /// </summary>
        public ILog Logger {
            set {
                this._Logger = value;
            }
        }
        #region 公共方法
        /// <summary>
        /// 在当前XML配置文件中寻找某值
        /// </summary>
        /// <param name="_xmlTag"></param>
        /// <param name="_xmlAtt"></param>
        /// <returns></returns>
        protected String findValueFromXML(String _xmlTag, String _xmlAtt) {
            String str = "";
            try {
                // Only the first element with the tag is used; if none exists, the indexer yields
                // null and the resulting exception is handled below like any other failure.
                str = this._ConfigFile.GetElementsByTagName(_xmlTag)[0].Attributes[_xmlAtt].Value;
            } catch (Exception eSys) {
                if (this._Logger != null) {
                    this._Logger.PublishMsg(LogLevel.Error, true, "从" + this._FileFullPath + "配置文件中读取" + _xmlTag + "配置信息时失败，原因:" + eSys.Message + "(异常类型:" + eSys.GetType().ToString() + ")");
                    throw eSys;
                } else {
                    throw eSys;
                }
            }

            return str;
        }

        /// <summary>
        /// Builds a readable change log by walking every element at
        /// /Info/Versions/&lt;versionTag&gt;. For each one it adds a "版本号：" line with the element's
        /// value attribute, then the value of the feature node and of each of its children, then
        /// the value of the matching-version node and of each of its children, each on its own CRLF
        /// line. A blank line separates versions. The file name argument is used only in the error
        /// message.
        /// </summary>
        protected String findExplanationFromXML(String _xmlConfigFileName, String _xmlAtt, String _xmlVersionNo, String _xmlExplanations, String _xmlFeatrue, String _xmlMatchingVersion) {
            String str = "";
            try {
                string singleNode = "/Info/Versions/" + _xmlVersionNo;
                //  循环遍历出所有匹配每个版本
                foreach (XmlNode node in this._ConfigFile.SelectNodes(singleNode)) {
                    //  版本号

                    str += "版本号：" + node.Attributes[_xmlAtt].Value + "\r\n";

                    XmlNode subXmlNode = node.SelectSingleNode(_xmlExplanations);

                    //  版本号指定
                    XmlNode tmpXmlstr = subXmlNode.SelectSingleNode(_xmlFeatrue);
                    // The feature node's own value acts as a heading line before its children's
                    // values.
                    str += tmpXmlstr.Attributes[_xmlAtt].Value + "\r\n";
                    //  版本更新描述
                    foreach (XmlNode explain in tmpXmlstr) {
                        str += explain.Attributes[_xmlAtt].Value + "\r\n";
                    }

                    //  版本匹配
                    tmpXmlstr = subXmlNode.SelectSingleNode(_xmlMatchingVersion);
                    str += tmpXmlstr.Attributes[_xmlAtt].Value + "\r\n";
                    foreach (XmlNode matchVersion in tmpXmlstr) {
                        str += matchVersion.Attributes[_xmlAtt].Value + "\r\n";
                    }

                    // Returns an empty string when no version elements match the path.
                    str += "\r\n";
                }
            } catch (Exception eSys) {
                if (this._Logger != null) {
                    this._Logger.PublishMsg(LogLevel.Error, true, "从" + _xmlConfigFileName + "配置文件中读取_VersionsExplanation配置信息时失败，原因:" + eSys.Message + "(异常类型:" + eSys.GetType().ToString() + ")");
                    throw eSys;
                } else {
                    throw eSys;
                }
            }
            return str;
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <exception cref="Exception"></exception>
        public virtual int LoadConfigFile(String _filePath) {
            try {
                this._ConfigFile = new XmlDocument();
                if (!String.IsNullOrEmpty(_filePath)) {
                    // Joins the directory and file name with a backslash, so a directory like
                    // "C:\\app" gives "C:\\app\\<name>"; a trailing backslash in the argument
                    // would produce a doubled separator.
                    this._FileFullPath = _filePath + "\\" + this.GetConfigFileName();
                } else {
                    this._FileFullPath = this.GetConfigFileName();
                }
                // Loading into a new XmlDocument means a failed load leaves the instance without
                // the previously loaded document.
                this._ConfigFile.Load(this._FileFullPath);
            } catch (Exception eSys) {
                if (this._Logger != null) {
                    this._Logger.PublishMsg(LogLevel.Error, true, "从" + this._FileFullPath + "配置文件中加载配置文件信息时失败，原因:" + eSys.Message + "(异常类型:" + eSys.GetType().ToString() + ")");
                    throw eSys;
                } else {
                    throw eSys;
                }
            }
            // Success always returns 0; failure never returns a value but propagates the
            // exception.
            return 0;
        }

        /// <summary>
        /// 根据文件名称获取符合规则名称的更新文件集合
        /// </summary>
        private static List<EtyUpdatingFileInfo> _findUpdateFilesByPatternName(String _filePatternName) {
            // Every file in the pattern's folder is considered, not just files whose names
            // resemble the pattern.
            String[] findFilePathes = Directory.GetFiles(System.IO.Path.GetDirectoryName(_filePatternName));
            // The pattern's file name must have at least three dot-separated parts, since its
            // first and third parts are compared below.
            String[] filePatternNameSplit = System.IO.Path.GetFileName(_filePatternName).Split('.');
            List<EtyUpdatingFileInfo> returnFilePathes = new List<EtyUpdatingFileInfo>();
            /*
             * 遍历查找的文件是否匹配
             * 1、第一段名称必须一致不区分大小写
             * 2、第三段名称必须一致不区分大小写
             * 3、中间一段必须能够转换成8位日期
             * 4、长度必须为3或者4（当长度为4且第四段为force时文件才生效）
             */
            foreach (String filePath in findFilePathes) {
                String[] filePathSplit = System.IO.Path.GetFileName(filePath).Split('.');
                // Because && binds tighter than ||, this reads as (three parts with matching first
                // and third parts) or (four parts with matching first and third parts and a last
                // part equal to "force"). All comparisons ignore case; the date part is not
                // compared.
                if (
                    filePathSplit.Length == UpdatingFileFlag.UnitNumOfUpdateFile &&
                    String.Compare(filePathSplit[0], filePatternNameSplit[0], true) == 0 &&
                    String.Compare(filePathSplit[2],
                    filePatternNameSplit[2], true) == 0 ||
                    filePathSplit.Length == UpdatingFileFlag.UnitNumOfForceUpdate &&
                    String.Compare(filePathSplit[0], filePatternNameSplit[0], true) == 0 &&
                    String.Compare(filePathSplit[2],
                    filePatternNameSplit[2], true) == 0 &&
                    String.Compare(filePathSplit[filePathSplit.Length - 1], UpdatingFileFlag.ForceUpdateSurfix, true) == 0) {
                        EtyUpdatingFileInfo updateFileInfo = new EtyUpdatingFileInfo();
                        updateFileInfo.FileName = filePath;

                        // The middle part is read as yyyyMMdd: characters 0–3 give the year, 4–5
                        // the month and 6–7 the day. A shorter or non-numeric part, or an invalid
                        // calendar date, throws out of this method.
                        updateFileInfo.FileDate = new DateTime(
                            int.Parse(filePathSplit[1].Substring(0, 4)), //  获取年
                            int.Parse(filePathSplit[1].Substring(4, 2)), //  获取月
                            int.Parse(filePathSplit[1].Substring(6, 2)));//  获取日
                        returnFilePathes.Add(updateFileInfo);
                }
            }
            return returnFilePathes;
        }

        /// <summary>
        /// 确认文件是否存在
        /// </summary>
        public static bool UpdateFileIsExist(ref String _fileName, out bool _forceUpdate) {
            bool returnRtn = false;
            // The incoming name serves as a pattern; only its folder, its first part and its third
            // part matter.
            List<EtyUpdatingFileInfo> findFiles = _findUpdateFilesByPatternName(_fileName);
            if (findFiles.Count <= 0) {
                _forceUpdate = false;
                returnRtn = false;
            } else {
                // List.Sort does not preserve order among equal elements, so when several packages
                // share a date, which one ends up last is not determined.
                findFiles.Sort(new EtyUpdatingFileInfoComparer());
                // Only the newest package is examined; if it already has a ".success" marker, the
                // method reports nothing to update even when older packages lack one.
                EtyUpdatingFileInfo updateFileInfo = findFiles[findFiles.Count - 1];
                /*
                 * 检查该文件是否已经更新过
                 * 1、如果存在对应的*.success文件，那么该升级文件已经更新过，则返回相应的标示。
                 * 2、如果不存在*.success文件，那么返回更新文件名称
                 */
                if (!(File.Exists(updateFileInfo.FileName + UpdatingFileFlag.UpdatedSuccessSurfix))) {
                    // The ref argument is replaced only on this path; in every other case the
                    // caller's name is left unchanged.
                    _fileName = updateFileInfo.FileName;
                    returnRtn = true;

                    //  是否强制更新
                    if (String.Compare(_fileName.Substring(_fileName.Length - UpdatingFileFlag.ForceUpdateSurfix.Length, UpdatingFileFlag.ForceUpdateSurfix.Length), UpdatingFileFlag.ForceUpdateSurfix, true) == 0) {
                        // The check looks only at the last five characters of the full path, so
                        // "x.yyyyMMdd.zip.force" is forced, while a three-part name that happens
                        // to end in "force" would also count.
                        _forceUpdate = true;
                    } else {
                        _forceUpdate = false;
                    }
                } else {
                    _forceUpdate = false;
                    returnRtn = false;
                }
            }

            return returnRtn;
        }
        #endregion
    }
}

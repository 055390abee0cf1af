/*
 * Reply packet for a file-type query: a count plus a list of FileType records, each giving a
 * type's name, group, file name pattern, structure, check rules, flags, deadline and priority.
 */
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    #region 辅助类

    /// <summary>
    /// 文件类型的类
    /// </summary>
    public class FileType
    {
        public string TypeName;
        public string GroupName;
        public string FileNamePattern;
        public string FileStructure;
        public string CheckRules;
        public string IsCompressed;
        public string IsUpDown;
        public string DeadLine;
        public uint Priority;
    }
  
    #endregion 辅助类

    /// <summary>
    /// 超文本传输协议HTTP（ACKFILEPARM）文件类型应答包的类（扩展自PackHeader）
    /// </summary>
    public class PktAckFileType : PackHeader
    {
        /// <summary>
        /// Set separately from FileTypeList; nothing here keeps the two equal.
        /// </summary>
        public ushort FileTypeNumber;
        /// <summary>
        /// Created empty, so a new packet's list is never null.
        /// </summary>
        public List<FileType> FileTypeList = new List<FileType>();
    }
}

/*
 * Serializable pairing of a file name with an UPDATING_OPERATOR_TYPE value. [Serializable] lets
 * instances go through .NET binary serialization, for example when passed by value across process
 * boundaries.
 */
using System;

namespace MISAREN.OnlineUpgrade
{
    /// <summary>
    /// 更新文件信息
    /// </summary>
    [Serializable]
    public class UpdatingFileInfo 
    {
        private string fileName;/// 文件名称
        private UPDATING_OPERATOR_TYPE updateOperType;/// 操作类型

        /// <summary>
        /// 操作类型
        /// </summary>
        public UPDATING_OPERATOR_TYPE UpdateOperType
        {
            get { return updateOperType; }
            set { updateOperType = value; }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
    }
}

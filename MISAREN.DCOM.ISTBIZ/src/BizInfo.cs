/*
 * Holds one business item's name, the path of its data file, its parsed data set and a list of
 * parse-result records, all of which are serialized with an instance.
 */
using System;
using System.Collections.Generic;

using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.ISTBIZ
{
    /// <summary>
    /// 业务对象：用于存储服务端管理的业务数据
    /// </summary>
    [Serializable()]
    public class BizInfo
    {
        public string BizName = "";
        private string fileFullName = "";//用于存储将要处理的业务数据的路径

        /// <summary>
        /// Plain pass-through with no checks, so null or any string is stored as given.
        /// </summary>
        public string FileFullName
        {
            get { return fileFullName; }
            set { fileFullName = value; }
        }
        /// <summary>
        /// Starts as null until assigned.
        /// </summary>
        public BizDataSet DataSet;


        //新的管理存量数据解析结果的方式（把每个文件的解析结果放到记录列表中？为了避免用新的名称，沿用旧的名称定义） at 2014年1月20日
        public List<EtyBizRecord> SQLiteRecList = new List<EtyBizRecord>();
        
    }
}

/*
 * Serializable per-file settings: location, check field, upload flags, deadline, structure text
 * and priority.
 */
using System;
namespace MISAREN.DCOM.ISTConfig
{
    [Serializable]
    public class FileTypeConfig
    {
        public string FileDir = string.Empty;

        public string FileName = string.Empty;
        public string OKFilePath = string.Empty;

        public string CheckField = string.Empty;
        

        public bool IsUpload;

        /// <summary>
        /// Enabled defaults to true, while both upload flags default to false.
        /// </summary>
        public bool Enabled = true;

        public bool AutoUpload;

        public int Deadline=210000;

        public string FileStructStr=string.Empty;

        public int priority;
    }
}

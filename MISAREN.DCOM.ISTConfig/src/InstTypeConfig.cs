/*
 * Serializable record of one instruction type, keyed by number and name, whose constructor builds
 * its file paths from the number.
 */
using System;


namespace MISAREN.DCOM.ISTConfig
{
    [Serializable]
    public class InstTypeConfig
    {
        public int ID;

        public string Name;
        public string WTDbfFilePath;
        public string HBDbfFilePath;
        public string CommonFilesFolder;
        public InstTypeConfig(int ID1, string Name1)
        {
            ID = ID1;
            Name = Name1;
            // Example: ID 3 gives StartupPath\Instruction\3\wt.dbf; these paths are fixed here and
            // do not follow later ID changes.
            WTDbfFilePath = System.Windows.Forms.Application.StartupPath + @"\Instruction\" +ID.ToString() + @"\wt.dbf";
            HBDbfFilePath = System.Windows.Forms.Application.StartupPath + @"\Instruction\" + ID.ToString() + @"\hb.dbf";
            CommonFilesFolder = System.Windows.Forms.Application.StartupPath + @"\Instruction\" + ID.ToString() + @"\CommonFiles";
        }

        /// <summary>
        /// The text form is the name alone.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}

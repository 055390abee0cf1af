/*
 * Typed record for the SJJYCYR layout: the constructor registers four field names on the Record
 * base, and the four string properties read them with GetValueAsString and write them with
 * SetValue.
 */
namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// SJJYCYR DBF文件中用到的结构
	/// </summary>
	public class SJJYCYRREC : Record
	{

        /// <summary>
        /// These names match those in SJJYCYRDBF's layout; a property reaches its field only
        /// through the same string, so a rename has to be made in the layout, here and in the
        /// property.
        /// </summary>
        public SJJYCYRREC()
        {
            AddField("JYCYRBM");
            AddField("JYCYRMC");
            AddField("BYZD1");
            AddField("BYZD2");
        }
        public string JYCYRBM
        {
            get
            {
                return this.GetValueAsString("JYCYRBM");
            }
            set
            {
                this.SetValue("JYCYRBM", value);
            }
        }
        public string JYCYRMC
        {
            get
            {
                return this.GetValueAsString("JYCYRMC");
            }
            set
            {
                this.SetValue("JYCYRMC", value);
            }
        }
        public string BYZD1
        {
            get
            {
                return this.GetValueAsString("BYZD1");
            }
            set
            {
                this.SetValue("BYZD1", value);
            }
        }
        public string BYZD2
        {
            get
            {
                return this.GetValueAsString("BYZD2");
            }
            set
            {
                this.SetValue("BYZD2", value);
            }
        }
    }
}

/*
 * MonitorFlag holds version strings and an encoding name as constants, which compile into callers,
 * so changing one means rebuilding the callers.
 */
namespace MISAREN.DCOM.Entity.Monitor
{
	public class MonitorFlag 
	{
		public MonitorFlag()
		{
		}

        //为了与老版本的业务系统兼容，所以此定义保持不变
        public const string VER_1_00 = "1.00";

        /// <summary>
        /// 消息版本2.00
        /// </summary>
        public const string VER_2_00 = "2.00";

        /// <summary>
        /// 按GB18030编码，支持全世界几乎所有地区的文字。
        /// </summary>
        public const string UNICODE_ENCODING_NO = "GB18030";
	}
}

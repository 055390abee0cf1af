/*
 * Lazily created single factory that ManagConfig uses for its logger. GetInstance returns the same
 * factory every time, but CreateLoggerObject builds a new Logger on each call.
 */
using MISAREN.Log;

namespace MISAREN.DCOM.Configuration
{
    /// <summary>
    /// 对象工厂
    /// </summary>
    class objectFactory
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        private objectFactory()
        {

        }

        /// <summary>
        /// 得到对象工厂实例
        /// </summary>
        /// <returns></returns>
        public static objectFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new objectFactory();
            }

            return instance;
        }

        /// <summary>
        /// 生成日志对象
        /// </summary>
        /// <returns></returns>
        public ILog CreateLoggerObject()
        {
            return new Logger();
        }

        private static objectFactory instance = null;
    }
}

/*
 * Creates one shared factory on first request and uses it to hand out logger objects typed as the
 * log interface.
 */
namespace MISAREN.DCOM.Remoting
{
    class objectFactory//远程对象工厂(单例模式)
    {
        private objectFactory() { }
        static objectFactory instance;//此工厂中只能存在一个实例对象，该对像被多处共用
        public static objectFactory GetInstance()
        {
            if(instance==null)
            {
                instance=new objectFactory();
            }
            return instance;

        }
        //创建Log对象实例
        public MISAREN.Log.ILog CreateLoggerObject()
        {
            // Each call builds a new logger, so only the factory itself is shared.
            return new MISAREN.Log.Logger();
        }

    }
}

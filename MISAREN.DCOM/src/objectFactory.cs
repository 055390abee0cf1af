namespace MISAREN.DCOM
{
    /// <summary>
    /// 主程序的对象工厂(单例模式)，与各模块内的同名工厂同形
    /// </summary>
    class objectFactory
    {
        private objectFactory() { }
        static objectFactory instance;
        public static objectFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new objectFactory();
            }
            return instance;
        }

        //创建Log对象实例
        public MISAREN.Log.ILog CreateLoggerObject()
        {
            return new MISAREN.Log.Logger();
        }
    }
}

/*
 * Keeps one lazily created factory that builds a new logger or zip helper, returned as ILog or
 * IZip, on every call.
 */
using MISAREN.DCOM.FileTranTask;
using MISAREN.Log;
using MISAREN.Zip;

namespace MISAREN.DCOM.MACL
{
    class objectFactory
    {
        static objectFactory instance;
        /// <summary>
        /// Private, so GetInstance is the only way to get the factory.
        /// </summary>
        private objectFactory()
        {
        }

        public static objectFactory GetInstance()
        {
            if(instance==null)
            {
                instance = new objectFactory();
            }
            return instance;
        }
        public ILog CreateLoggerObject()
        {
            // Each call makes a fresh Logger.
            return new Logger();
        }
        public IZip CreateZipperObject()
        {
            return new ZipLib();
        }
    }
}

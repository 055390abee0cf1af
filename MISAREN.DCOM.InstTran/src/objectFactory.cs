/*
 * Keeps one lazily created factory that hands out logger and zip objects through the ILog and IZip
 * interfaces.
 */
using MISAREN.Log;
using MISAREN.Zip;

namespace MISAREN.DCOM.InstTran
{
    class objectFactory
    {
        private static objectFactory instance;

        private objectFactory() { }

        public static objectFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new objectFactory();
            }

            return instance;
        }

        /// <summary>
        /// Each call returns a new Logger; the factory does not keep or reuse it.
        /// </summary>
        public ILog CreateLoggerObject()
        {
            return new Logger();
        }

        public IZip CreateZipperObject()
        {
            return new ZipLib();
        }

    }
}

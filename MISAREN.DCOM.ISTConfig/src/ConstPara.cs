/*
 * Holds a single version string constant for this configuration namespace.
 */
using System;


namespace MISAREN.DCOM.ISTConfig
{
    class ConstPara
    {
        public const string Version = "2010-07-01";
    }
}

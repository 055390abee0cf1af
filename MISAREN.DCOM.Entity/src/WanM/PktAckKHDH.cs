/*
 * Carries a UInt16 KHDHNumber count alongside a list of KHDH entries.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    public class PktAckKHDH : PackHeader
    {
        public UInt16 KHDHNumber;
        public List<KHDH> khdhs = new List<KHDH>();
    }
}

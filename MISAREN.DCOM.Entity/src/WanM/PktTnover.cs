/*
 * Mirrors Order and PktOrder: Tnover holds RecNo, RecLen and bytes, and PktTnover lists them with
 * instance and group names, its list already created.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    public class Tnover
    {
        public UInt32 RecNo;
        public UInt32 RecLen;
        public Byte[] TnoverData;
    }

    public class PktTnover : PackHeader
    {
        public String InstName;
        public String GroupName;
        public UInt32 TnoverNumber;
        public List<Tnover> TnoverList = new List<Tnover>();
    }
}

/*
 * Plain field holders: PktAckBrokerNo extends PackHeader with a count plus a BrokerNo list, and
 * ConfigItem holds one name/value string pair.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    public class BrokerNo
    {
        public String BrokerNumber;
    }

    public class PktAckBrokerNo : PackHeader
    {
        public UInt16 BrokerNoNumber;
        public List<BrokerNo> BrokerNoList = new List<BrokerNo>();
    }

    public class ConfigItem
    {
        public String ItemName;
        public String ItemValue;
    }
}

/*
 * Order holds one record's number, length and raw bytes, and PktOrder lists them under instance
 * and group names. The other packets name one RecNo with a Byte ErrCode, a StartRecNo to EndRecNo
 * range, or a UInt32 OrderCfmAccount.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    public class Order : Object
    {
        public UInt32 RecNo;
        public UInt32 RecLen;
        public Byte[] OrderData;
    }

    public class PktOrder : PackHeader
    {
        public String InstName;
        public String GroupName;
        public UInt32 OrderNumber;
        /// <summary>
        /// This list has no initializer, so it is null until assigned.
        /// </summary>
        public List<Order> OrderList;
    }

    public class PktBadOrder : PackHeader
    {
        public String InstName;
        public String GroupName;
        public UInt32 RecNo;
        public Byte ErrCode;
    }

    public class PktBadOrderRange : PackHeader
    {
        public String InstName;
        public String GroupName;
        public UInt32 StartRecNo;
        public UInt32 EndRecNo;
    }

    public class PktOrderCfmInfo : PackHeader
    {
        public String InstName;
        public String GroupName;
        public UInt32 OrderCfmAccount;
    }
}

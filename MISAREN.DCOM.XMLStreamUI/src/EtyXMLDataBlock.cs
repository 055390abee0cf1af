/*
 * Pairs an XmlNode with a raw text string, which starts empty rather than null.
 */
using System.Xml;

namespace MISAREN.DCOM.XMLStreamUI
{
    public class EtyXMLDataBlock
    {
        public XmlNode XmlMsgNode;
        public string RawData = "";
    }
}

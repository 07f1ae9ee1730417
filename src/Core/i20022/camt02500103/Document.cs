/*
 * Object shape of a camt.025.001.03 receipt for XmlSerializer: a message id and, for each original
 * message, its id and one or more status codes with descriptions.
 */
using System.Xml.Serialization;

namespace Core.i20022.camt02500103
{
    public class Document
    {
        public ReceiptV03 Rct { get; set; }
    }

    public class ReceiptV03
    {
        public CAMT025MessageHeader2CMA MsgHdr { get; set; }

        /// <summary>
        /// Written as repeated RctDtls elements without a wrapper; a null array writes none.
        /// </summary>
        [XmlElement("RctDtls")]
        public Receipt1[] RctDtls { get; set; }
    }

    public class CAMT025MessageHeader2CMA
    {
        public string MsgId { get; set; }
    }

    public class Receipt1
    {
        public OriginalMessageAndIssuer1 OrgnlMsgId { get; set; }

        [XmlElement("ReqHdlg")]
        public RequestHandling[] ReqHdlg { get; set; }
    }

    public class OriginalMessageAndIssuer1
    {
        public string MsgId { get; set; }
    }

    public class RequestHandling
    {
        public string StsCd { get; set; }

        public string Desc { get; set; }
    }
}

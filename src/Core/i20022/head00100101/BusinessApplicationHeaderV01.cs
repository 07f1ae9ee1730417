using System;
using System.Xml.Serialization;

namespace Core.i20022.head00100101
{
    // The classes carry no XML namespace of their own: the serializer gives them the namespace of
    // the message they are written in (head.001.001.01 for the header, the document's namespace
    // where the same classes appear inside a document, e.g. the pacs.008 agents).

    [XmlRoot("AppHdr")]
    public class BusinessApplicationHeaderV01
    {
        public Party9Choice Fr { get; set; }

        public Party9Choice To { get; set; }

        public string BizMsgIdr { get; set; }

        public string MsgDefIdr { get; set; }

        public string BizSvc { get; set; }

        [XmlIgnore]
        public DateTime CreDt { get; set; }

        /// <summary>
        /// CreDt as the header schema wants it (ISONormalisedDateTime: UTC, ending in Z).
        /// </summary>
        [XmlElement("CreDt")]
        public string CreDtUtc
        {
            get { return CreDt.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"); }
            set { CreDt = DateTime.Parse(value, null, System.Globalization.DateTimeStyles.AdjustToUniversal); }
        }
    }

    public class Party9Choice
    {
        [XmlElement("FIId", typeof(BranchAndFinancialInstitutionIdentification5))]
        public object Item { get; set; }
    }

    public class BranchAndFinancialInstitutionIdentification5
    {
        public FinancialInstitutionIdentification8 FinInstnId { get; set; }

        public BranchData2 BrnchId { get; set; }
    }

    public class FinancialInstitutionIdentification8
    {
        public string BICFI { get; set; }
    }

    public class BranchData2
    {
        public string Id { get; set; }
    }
}

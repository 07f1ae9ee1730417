/*
 * Object shape of a camt.018.001.03 business-day query for XmlSerializer, nested from Document
 * through the query criteria to the search, which carries a system date and the proprietary id of
 * the market infrastructure.
 */
using System;
using System.Xml.Serialization;

namespace Core.i20022.camt01800103
{
    public class Document
    {
        public GetBusinessDayInformationV03 GetBizDayInf { get; set; }
    }

    public class GetBusinessDayInformationV03
    {
        public MessageHeader1 MsgHdr { get; set; }

        public BusinessDayQuery1 BizDayInfQryDef { get; set; }
    }

    public class MessageHeader1
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }
    }

    public class BusinessDayQuery1
    {
        public BusinessDayCriteria1Choice Crit { get; set; }
    }

    public class BusinessDayCriteria1Choice
    {
        public BusinessDayCriteria1 NewCrit { get; set; }
    }

    public class BusinessDayCriteria1
    {
        public BusinessDaySearchCriteria1 SchCrit { get; set; }
    }

    public class BusinessDaySearchCriteria1
    {
        /// <summary>
        /// Written as a date only, so the time of the DateTime passed in is lost.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime SysDt { get; set; }

        public SystemIdentification2Choice SysId { get; set; }
    }

    public class SystemIdentification2Choice
    {
        public MarketInfrastructureIdentification1Choice MktInfrstrctrId { get; set; }
    }

    public class MarketInfrastructureIdentification1Choice
    {
        /// <summary>
        /// Free text, written as is; the builder fills it from its bbBic argument.
        /// </summary>
        public string Prtry { get; set; }
    }
}

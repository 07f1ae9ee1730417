/*
 * Builds and serialises the camt.018 business-day query in one call: the tree is filled from the
 * arguments and passed to MessageBuilderBase.Build, which adds the header, signs when a
 * certificate is given and returns null with IsError set on failure.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Core.i20022.head00100101;

namespace Core.i20022.camt01800103
{
    /// <summary>
    /// Builds the business-day query from the values the caller passes.
    /// </summary>
    public class FullMessageBuilder : MessageBuilderBase
    {
        /// <summary>
        /// There is no state beyond the base class, so one instance can build several queries;
        /// IsError and Message describe only the latest call.
        /// </summary>
        public FullMessageBuilder(BusinessApplicationHeaderV01 header, bool indent)
            : base(header, indent)
        {
        }

        /// <summary>
        /// Asks the settlement system (named by its code) for the business day of the given time.
        /// </summary>
        public string BuildFullMessage(string msgId, string bbBic, DateTime now, X509Certificate2 certificate)
        {
            // The same now value fills both CreDtTm and SysDt; SysDt keeps only its date part on
            // output, while CreDtTm keeps the full time.
            var document = new Document
            {
                GetBizDayInf = new GetBusinessDayInformationV03
                {
                    MsgHdr = new MessageHeader1 { MsgId = msgId, CreDtTm = now },
                    BizDayInfQryDef = new BusinessDayQuery1
                    {
                        Crit = new BusinessDayCriteria1Choice
                        {
                            NewCrit = new BusinessDayCriteria1
                            {
                                SchCrit = new BusinessDaySearchCriteria1
                                {
                                    SysDt = now,
                                    SysId = new SystemIdentification2Choice
                                    {
                                        MktInfrstrctrId = new MarketInfrastructureIdentification1Choice { Prtry = bbBic }
                                    }
                                }
                            }
                        }
                    }
                }
            };
            // The id selects the namespace urn:iso:std:iso:20022:tech:xsd:camt.018.001.03 for the
            // document.
            return Build(document, "camt.018.001.03", certificate);
        }
    }
}

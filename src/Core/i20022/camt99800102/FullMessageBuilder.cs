/*
 * Fills a camt.998.001.02 proprietary message from the caller's id, bank code and text, and passes
 * it to MessageBuilderBase.Build, which returns the XML, or null with IsError and Message set.
 */
using System.Security.Cryptography.X509Certificates;
using Core.i20022.head00100101;

namespace Core.i20022.camt99800102
{
    /// <summary>
    /// Builds the free-format message from the values the caller passes.
    /// </summary>
    public class FullMessageBuilder : MessageBuilderBase
    {
        public FullMessageBuilder(BusinessApplicationHeaderV01 header, bool indent)
            : base(header, indent)
        {
        }

        public string BuildFullMessage(string msgId, string bic, string message, X509Certificate2 certificate)
        {
            // The type is fixed to TEXT, so every message from this builder goes out as a text
            // note.
            var document = new Document
            {
                PrtryMsg = new ProprietaryMessageV02
                {
                    MsgId = new MessageReference { Ref = msgId },
                    PrtryData = new ProprietaryData3
                    {
                        Tp = "TEXT",
                        Data = new FreeFormatData { BICFI = bic, Txt = message }
                    }
                }
            };
            return Build(document, "camt.998.001.02", certificate);
        }
    }
}

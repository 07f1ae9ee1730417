/*
 * Wraps a receipt document that the caller builds and passes in at construction, and writes it
 * unsigned through MessageBuilderBase.Build; a null document gives a message with the header
 * alone.
 */
using Core.i20022.head00100101;

namespace Core.i20022.camt02500103
{
    public class FullMessageBuilder : MessageBuilderBase
    {
        private readonly Document document;

        public FullMessageBuilder(Document document, BusinessApplicationHeaderV01 header, bool indent)
            : base(header, indent)
        {
            this.document = document;
        }

        /// <summary>
        /// The receipt is never signed.
        /// </summary>
        public string BuildFullMessage()
        {
            return Build(document, "camt.025.001.03", null);
        }
    }
}

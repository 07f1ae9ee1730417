/*
 * Writes a notification document that the caller builds and passes in at construction, through
 * MessageBuilderBase.Build with no certificate, so the output is never signed; a null document
 * yields the header alone.
 */
using Core.i20022.head00100101;

namespace Core.i20022.camt05400104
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
        /// The notification is never signed.
        /// </summary>
        public string BuildFullMessage()
        {
            return Build(document, "camt.054.001.04", null);
        }
    }
}

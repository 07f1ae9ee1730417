/*
 * Holds a pacs.002 Document and hands it, with the message name "pacs.002.001.05", to Build of
 * MessageBuilderBase, which received the header and indent flag in the constructor.
 */
using Core.i20022.head00100101;

namespace Core.i20022.pacs00200105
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
        /// The status report is never signed.
        /// </summary>
        public string BuildFullMessage()
        {
            return Build(document, "pacs.002.001.05", null);
        }
    }
}

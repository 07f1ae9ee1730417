/*
 * Holds a pacs.009 Document and passes it, with the message name "pacs.009.001.04" and the
 * caller's certificate, to Build of MessageBuilderBase, which got the header and indent flag from
 * the constructor.
 */
using System.Security.Cryptography.X509Certificates;
using Core.i20022.head00100101;

namespace Core.i20022.pacs00900104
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
        /// Signed with the certificate when one is given.
        /// </summary>
        public string BuildFullMessage(X509Certificate2 certificate)
        {
            return Build(document, "pacs.009.001.04", certificate);
        }
    }
}

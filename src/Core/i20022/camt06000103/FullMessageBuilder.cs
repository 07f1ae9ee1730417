/*
 * Writes an account-reporting request that the caller builds and passes in at construction,
 * through MessageBuilderBase.Build; it is signed only when a certificate is passed, and null comes
 * back with IsError set if building fails.
 */
using System.Security.Cryptography.X509Certificates;
using Core.i20022.head00100101;

namespace Core.i20022.camt06000103
{
    public class FullMessageBuilder : MessageBuilderBase
    {
        private readonly Document document;

        public FullMessageBuilder(Document document, BusinessApplicationHeaderV01 header, bool indent)
            : base(header, indent)
        {
            this.document = document;
        }

        public string BuildFullMessage(X509Certificate2 certificate)
        {
            return Build(document, "camt.060.001.03", certificate);
        }
    }
}

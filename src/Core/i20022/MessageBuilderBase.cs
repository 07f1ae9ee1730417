using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Core.i20022.head00100101;

namespace Core.i20022
{
    /// <summary>
    /// The work shared by every FullMessageBuilder: the header (AppHdr) and the document are
    /// serialised each in its own ISO 20022 namespace, joined under one root element and, when a
    /// certificate is given, signed. Failures are not thrown: they set IsError and Message.
    /// </summary>
    public abstract class MessageBuilderBase
    {
        /// <summary>
        /// The one root element that holds the header and the document of every message.
        /// </summary>
        public const string RootElement = "DataPDU";

        public const string NamespacePrefix = "urn:iso:std:iso:20022:tech:xsd:";

        public const string HeaderNamespace = NamespacePrefix + "head.001.001.01";

        protected readonly BusinessApplicationHeaderV01 Header;

        /// <summary>
        /// When true the output is indented; otherwise it is written on one line.
        /// </summary>
        protected readonly bool Indent;

        public bool IsError { get; protected set; }

        public string Message { get; protected set; }

        protected MessageBuilderBase(BusinessApplicationHeaderV01 header, bool indent)
        {
            Header = header;
            Indent = indent;
        }

        /// <summary>
        /// Serialises the header and the document (in the namespace of the given message id, e.g.
        /// "pacs.008.001.04"), joins them and signs the result when a certificate is given. Returns
        /// null and sets IsError/Message when anything fails.
        /// </summary>
        protected string Build(object document, string messageId, X509Certificate2 certificate)
        {
            IsError = false;
            Message = null;
            try
            {
                var xml = new XmlDocument { PreserveWhitespace = true };
                xml.AppendChild(xml.CreateXmlDeclaration("1.0", "utf-8", null));
                var root = xml.CreateElement(RootElement);
                xml.AppendChild(root);

                root.AppendChild(xml.ImportNode(Serialize(Header, HeaderNamespace), true));
                if (document != null)
                    root.AppendChild(xml.ImportNode(Serialize(document, NamespacePrefix + messageId), true));

                if (Indent)
                    xml = Reindent(xml);

                if (certificate != null)
                    Sign(xml, certificate);

                return xml.OuterXml;
            }
            catch (Exception ex)
            {
                IsError = true;
                Message = FullText(ex);
                return null;
            }
        }

        private static XmlElement Serialize(object value, string ns)
        {
            var serializer = new XmlSerializer(value.GetType(), ns);
            var names = new XmlSerializerNamespaces();
            names.Add("", ns);

            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, value, names);
            }

            var part = new XmlDocument { PreserveWhitespace = true };
            part.LoadXml(text.ToString());
            return part.DocumentElement;
        }

        private static XmlDocument Reindent(XmlDocument xml)
        {
            var text = new Utf8StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
            {
                xml.Save(writer);
            }

            var result = new XmlDocument { PreserveWhitespace = true };
            result.LoadXml(text.ToString());
            return result;
        }

        /// <summary>
        /// Enveloped RSA-SHA256 signature over the whole message, made with the certificate's
        /// private key. The Signature element goes into the header's Sgntr element, and its KeyInfo
        /// carries the certificate.
        /// </summary>
        private static void Sign(XmlDocument xml, X509Certificate2 certificate)
        {
            var key = certificate.GetRSAPrivateKey();
            if (key == null)
                throw new CryptographicException("The certificate " + certificate.Subject + " has no RSA private key");

            var names = new XmlNamespaceManager(xml.NameTable);
            names.AddNamespace("h", HeaderNamespace);
            var header = (XmlElement)xml.DocumentElement.SelectSingleNode("h:AppHdr", names);
            // Sgntr is the last header element the classes write, so appending keeps the schema order.
            var sgntr = xml.CreateElement("Sgntr", HeaderNamespace);
            header.AppendChild(sgntr);

            var signedXml = new SignedXml(xml) { SigningKey = key };
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;

            var reference = new Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);

            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();
            sgntr.AppendChild(xml.ImportNode(signedXml.GetXml(), true));
        }

        private static string FullText(Exception ex)
        {
            var text = ex.Message;
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                text += " " + inner.Message;
            return text;
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}

/*
 * Test page that, on load, signs the byte array kept in application state with the private key of
 * a certificate also kept there, using RSA over a SHA-1 hash. It shows only the signature's length
 * in bytes.
 */
using System;

namespace RtgsWeb.Test
{
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using Utilities;

    public partial class Sign : System.Web.UI.Page
    {
        byte[] Data;

        protected void Page_Load(object sender, EventArgs e)
        {
            SignData();
        }

        void SignData()
        {
            X509Certificate2 cert = (X509Certificate2)Application[Settings.TestCertificate];
            // Throws InvalidCastException if the key is not an RSACryptoServiceProvider; a missing
            // certificate already fails on the line above with a null reference.
            RSACryptoServiceProvider csp = (RSACryptoServiceProvider)cert.PrivateKey;
            byte[] sig = csp.SignData((byte[])Application[Settings.TestData], CryptoConfig.MapNameToOID("SHA1"));

            label.Text = sig.Length.ToString();
        }
    }
}

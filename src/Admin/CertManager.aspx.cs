/*
 * Admin page that manages the bank's own signing certificate. On first load it shows the stored
 * common name and expiry, and it warns when the settings or the cached certificate are missing.
 * Submitting looks the certificate up in the Windows key store by name and expiry date, saves both
 * values as settings and places the certificate in the Application cache under
 * Settings.OwnCertificate. The download and test links read the certificate from there through
 * WebUtilities.GetOwnCertificate.
 */
using System;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;


namespace RtgsWeb.Admin
{
    public partial class CertManager : SecuredPage
    {
        SettingsRepository userRepository = new SettingsRepository();

        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.ShowMessage(false, "");
                var certSetting = this.userRepository.GetCertSettingsValue();

                // When the stored settings are missing, the cache check below is skipped.
                if (certSetting == null)
                {
                    this.ShowMessage(true, "Certificate Settings Not Found");

                    return;
                }

                this.txtCn.Text = certSetting.Cn;
                this.tbsettDate.Text = certSetting.Expiry;
                var cert = WebUtilities.GetOwnCertificate(Application);

                // The cache is checked separately from the settings, so the settings can exist
                // while the certificate is not cached.
                if (cert==null)
                {
                    this.ShowMessage(true, "Certificate Not Found in Application Cache");
                }
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }


        protected void SubmitRequest(object sender, EventArgs e)
        {
            try
            {
                // Both fields are required, and a value made only of whitespace counts as blank.
                if (String.IsNullOrWhiteSpace(this.tbsettDate.Text) ||
                    String.IsNullOrWhiteSpace(this.txtCn.Text))
                {
                    this.ShowMessage(true, "Field Blank");
                    return;
                }

                try
                {
                    var date = this.tbsettDate.Text.Trim().getDateFromString();

                    // The key store lookup must match both the common name and the parsed date; a
                    // mismatch gives null, which becomes the exception below.
                    var cert = Core.Utilities.DALUtilities.GetCertFromWinKeyStore(this.txtCn.TrimmedText(), date);

                    if (cert == null)
                    {
                        throw new Exception("Certificate Not Found or Expiry Date Mismatch in Windows Key Store");
                    }

                    var success = this.userRepository.SetSettingsValue(DALSettings.CertificateCn, this.txtCn.TrimmedText());
                    success = userRepository.SetSettingsValue(DALSettings.CertificateExpiry, this.tbsettDate.TrimmedText());
                    
                    // set app cache
                    Application[Utilities.Settings.OwnCertificate] = cert; // update
                   
                    if (success)
                    {
                        this.ShowMessage(true, "Certificate Settings Added Successfully and Certificate Added to Application Cache");
                    }
                    else
                    {
                        this.ShowMessage(true, "Add/Update Failed");
                    }
                }
                catch (Exception ex)
                {
                    // Errors from date parsing, the lookup or saving end here with an "Exception:"
                    // prefix; a failed lookup arrives before the settings are saved or the cache
                    // is updated.
                    this.ShowMessage(true, "Exception:" + ex.FullMessage());

                    return;
                }
            }
            catch (Exception fatal)
            {
                this.ShowMessage(true, fatal.FullMessage());
            }
        }

        protected void linkCert_OnClick(object sender, EventArgs e)
        {
            var cert = WebUtilities.GetOwnCertificate(Application); 

            if (cert == null)
            {
                this.ShowMessage(true, "Not Found in Application Cache");
                return;
            }
            // X509ContentType.Cert exports only the public certificate in DER form, without the
            // private key.
            var certByte = cert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert);

            Response.ContentType = @"application/x-x509-ca-cert";
            Response.OutputStream.Write(certByte, 0, certByte.Length);
            Response.AddHeader("Content-Disposition", @"attachment;filename=certificate.crt");
            // Response.End stops the page, so no page markup follows the certificate bytes.
            Response.End();
        }

        protected void lbTest_OnClick(object sender, EventArgs e)
        {
            var cert = WebUtilities.GetOwnCertificate(Application);

            if (cert == null)
            {
                this.ShowMessage(true, "Not Found in Application Cache");
                return;
            }
            // The text in the box is signed with the cached certificate and replaced by the
            // returned signature, so a second click signs the signature.
            var signature = WebUtilities.Sign(cert, this.txtMessage.Text);

            this.txtMessage.Text = signature;
        }
        #endregion
    }
}

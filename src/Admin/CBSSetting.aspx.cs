/*
 * Admin page that stores two core-banking passwords, Inputer and Authorizer, as settings. Each
 * password is entered in two parts. The parts are trimmed, joined in order, AES-encrypted with the
 * key and IV from DALSettings, and saved as Base64 under the password's own setting name.
 */
using System;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;


namespace RtgsWeb.Admin
{
    public partial class CBSSetting : SecuredPage
    {
        private SettingsRepository settingRepo = new SettingsRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.messagePnl.Visible = false;
                this.messageLbl.Text = "";
            }
        }

        protected void InputerPassBtn_Click(object sender, EventArgs e)
        {
            var pass1 = InputerPass1.Text.Trim();
            var pass2 = InputerPass2.Text.Trim();

            // Both parts must be non-empty after trimming; if either one is blank, the update
            // stops and nothing is saved.
            if (String.IsNullOrEmpty(pass1) || (String.IsNullOrEmpty(pass2)))
            {
                this.messageLbl.Text = "Any part of the Inputer password can't be empty.";
                this.messagePnl.Visible = true;
                return;
            }

            // The parts are joined without a separator, so "ab" plus "cd" and "a" plus "bcd" both
            // encrypt "abcd" and give the same stored value.
            var encrypted = AESEncrypter.Encrypt(pass1 + pass2, DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV);
            // Base64 turns the encrypted bytes into text for the settings store.
            var encryptedBase64 = Convert.ToBase64String(encrypted);

            settingRepo.SetSettingsValue(DALSettings.CBS_Inputer_Pass, encryptedBase64);
            this.messagePnl.Visible = true;
            this.messageLbl.Text = "Inputer password successfully updated.";
        }

        protected void AuthorizerPassBtn_Click(object sender, EventArgs e)
        {
            var pass1 = AuthorizerPass1.Text.Trim();
            var pass2 = AuthorizerPass2.Text.Trim();

            if (String.IsNullOrEmpty(pass1) || (String.IsNullOrEmpty(pass2)))
            {
                this.messageLbl.Text = "Any part of the Authorizer password can't be empty.";
                this.messagePnl.Visible = true;
                return;
            }

            // The steps match the Inputer handler, but the result is saved under the Authorizer
            // setting name.
            var encrypted = AESEncrypter.Encrypt(pass1 + pass2, DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV);
            var encryptedBase64 = Convert.ToBase64String(encrypted);

            settingRepo.SetSettingsValue(DALSettings.CBS_Authorizer_Pass, encryptedBase64);
            this.messagePnl.Visible = true;
            this.messageLbl.Text = "Authorizer password successfully updated.";
        }
    }
}

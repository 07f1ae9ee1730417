/*
 * Explains a refused request by comparing the "type" query value with DALSettings constants to
 * pick the message; any other value gets the generic no-access text. Only the password-expiry case
 * shows the change-password link and echoes the "time" query value into the message.
 */
namespace RtgsWeb
{
    using System;
    using Core.Utilities;


    public partial class UnAuthorized : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                /*
                 * UnAuthorized Pages
                 * Bank is Inward closed
                 * Bank is Outward Closes
                 * Stop All Outward
                 * Password Expiry
                 */

                linkChPass.Visible = false;

                // Compared with string equality, so the value must match a constant exactly,
                // including case.
                string message_type = Request.QueryString.Get("type");

                if (message_type == DALSettings.IsBranchUserMakeOpen)
                {
                    message.Text = "Inward operation for branch is not yet open.";
                }
                else if (message_type == DALSettings.BranchOutRetTime)
                {
                    message.Text = "Time for Outward Return is over for today.";
                }
                else if (message_type == DALSettings.StopOutward)
                {
                    message.Text = "Outward Operation is temporarily stopped.";
                }
                else if (message_type == DALSettings.PasswordExpiry)
                {
                    // The time comes straight from the URL and Label.Text is rendered without
                    // encoding, so it is HTML-encoded before going into the message.
                    message.Text = string.Format("Your password will expire on {0}.",
                        Server.HtmlEncode(Request.QueryString.Get("time")));
                    linkChPass.Visible = true;
                }
                else
                {
                    message.Text = "You don't have access to the requested page.";
                }
            }
            catch
            {
                throw;
            }
        }
    }
}

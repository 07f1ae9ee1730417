/*
 * Lets a user change their password. The first load fills the user name from the session, and
 * shows an expiry notice when the query string has t=1. The button handler runs a chain of checks
 * and stops at the first failure, with a message in the error panel. The checks cover empty
 * fields, the session user, new versus confirm, the current password, the configured policy and
 * the expiry setting, before UpdatePassword stores the new bytes.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb
{
	/// <summary>
	/// Summary description for ChPass.
	/// </summary>

	public class ChPass : Page
	{
		private readonly UserRepository userRepo = new UserRepository();
		private readonly SettingsRepository settingsRepo;

		protected HtmlForm Form1;
		protected Label lbMessage;
		protected TextBox txtUserName;
		protected TextBox TextBoxCurrent;
		protected TextBox TextBoxNew1;
		protected TextBox TextBoxNew2;
		protected Button ButtonChange;
		protected Panel PanelError;
		protected Label labelResult;

		protected ChPass()
		{
			settingsRepo = new SettingsRepository
			{
				DB = userRepo.DB
			};
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				string queryData = Request.QueryString["t"];
				if (queryData == "1")
				{
					lbMessage.Text = "Your Password has been expired";
					lbMessage.Visible = true;
				}
				else
				{
					lbMessage.Text = "";
					lbMessage.Visible = false;
				}
				TextBoxCurrent.Text = "";
				txtUserName.Text = Convert.ToString(Session["user_name"]);
			}
			else
			{
				// On postbacks the expiry notice is cleared, so it shows only on the first render.
				lbMessage.Text = "";
				lbMessage.Visible = false;
			}
		}

		private void showMessage(bool isVisible, string message)
		{
			PanelError.Visible = isVisible;
			labelResult.Text = message;
		}

		protected void ButtonChange_Click(object sender, EventArgs e)
		{
			labelResult.Text = "";
			if (string.IsNullOrEmpty(TextBoxCurrent.Text) || string.IsNullOrEmpty(TextBoxNew1.Text) || string.IsNullOrEmpty(TextBoxNew2.Text))
			{
				showMessage(true, "Empty");
				return;
			}

			try
			{
				// This check applies only when the session holds a user name. Without one, any
				// typed name is accepted, and that user's current password is what gets checked.
				if (!string.IsNullOrEmpty(Convert.ToString(Session["user_name"])) &&
				    Convert.ToString(Session["user_name"]) != txtUserName.Text)
				{
					txtUserName.Enabled = false;
					showMessage(true, "You Can't change password of a different user!");
					return;
				}

				if (TextBoxNew1.Text != TextBoxNew2.Text)
				{
					showMessage(true, "Mismatch");
					return;
				}
				var user = userRepo.GetUserByUserName(txtUserName.TrimmedText());

				// The typed current password goes through GetPasswordByteArray, the same
				// conversion the new password gets before UpdatePassword, and is compared byte by
				// byte with the stored value.
				if (!DALUtilities.CompareBytes(user.Password, DALUtilities.GetPasswordByteArray(TextBoxCurrent.Text)))
				{
					showMessage(true, "Current Password Mismatched!");
					return;
				}

				var passwordMinLength = settingsRepo.GetSettingsValue(DALSettings.PasswordMinLength);
				var passwordSpecialChar = settingsRepo.GetSettingsValue(DALSettings.PasswordSpecialChar);

				if (string.IsNullOrEmpty(passwordMinLength) || string.IsNullOrEmpty(passwordSpecialChar))
				{
					showMessage(true, "Password Policy Not Found.");
					return;
				}

				// The flag matches "yes" in any case; any other value requires no special
				// character. A non-numeric minimum length makes Convert.ToInt32 throw, and the
				// catch shows it as "Failed: ...".
				var specialCharCount = passwordSpecialChar.Equals("yES", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
				var newPasswordValid = new PasswordPolicy(Convert.ToInt32(passwordMinLength), 1, 1,
					specialCharCount, 1).IsValid(TextBoxNew1.Text);
				if (!newPasswordValid)
				{
					showMessage(true, string.Format("Password Policy Violated! Min length {0}, at least 1 uppercase, 1 lowercase, 1 numeric character", passwordMinLength) + (specialCharCount > 0 ? string.Format(", {0} special character", specialCharCount) : ""));
					return;
				}

				int expiry;
				if (!settingsRepo.GetSettingsValueInt(DALSettings.PasswordExpiry, out expiry))
				{
					showMessage(true, "Password Expiry Settings Not Found."); return;
				}

				var result = userRepo.UpdatePassword(user, DALUtilities.GetPasswordByteArray(TextBoxNew1.Text), expiry, txtUserName.TrimmedText(), 4);

				// A false result adds no text, and labelResult was cleared at the start.
				if (result)
				{
					showMessage(true, "Successful. Please login now.");
				}
			}
			catch (Exception ex)
			{
				showMessage(true, "Failed: " + ex.FullMessage());
			}
		}
	}
}

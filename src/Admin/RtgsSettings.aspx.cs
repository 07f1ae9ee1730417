/*
 * Lets an admin view and change system settings: password expiry, minimum length and
 * special-character rule, balance enquiry interval, the outward stop flag, and start and end
 * times. On the first request LoadPassPolicy reads all settings once and fills the controls. On
 * postback each control's change handler writes only its own key through the shared settingsRepo.
 * Each handler checks its input, calls SetSettingsValue or SetSettingsValueInt, and reports the
 * result through showMessage. Validation errors are thrown inside a try so that one catch shows
 * them in the error panel.
 */
using System;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using CommonExtensions = RtgsWeb.Utilities.CommonExtensions;


namespace RtgsWeb.Admin
{
    public class RtgsSettings : SecuredPage
    {
        protected Panel PanelError;
        protected Label labelError;
        protected RadioButtonList radioSpecialChar;
        protected TextBox txtPassMinLength;
        protected TextBox txtPassExpiry;
        protected TextBox txtBalanceInterval;
        protected RadioButtonList radioStopOutward;
        protected TextBox txtStartTime;
        protected TextBox txtEndTime;

        /// <summary>
        /// ASP.NET creates a new page object for each request, so each request gets its own
        /// repository instance.
        /// </summary>
        SettingsRepository settingsRepo = new SettingsRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first GET. On postback the change handlers run after Page_Load and
            // read the posted text, so reloading stored values here would overwrite what the user
            // just typed.
            if(!Page.IsPostBack)
            {
                showMessage(false, "");
                LoadPassPolicy();
            }
        }

        private void LoadPassPolicy()
        {
            // Fetches every setting in one call and then looks up each key in that result, instead
            // of querying once per key.
            var allSettings = settingsRepo.GetAllSettings();
            string passExpiry = settingsRepo.GetSettingsValue(allSettings, DALSettings.PasswordExpiry);
            string passMinLength = settingsRepo.GetSettingsValue(allSettings, DALSettings.PasswordMinLength);
            string passSpecialChar = settingsRepo.GetSettingsValue(allSettings, DALSettings.PasswordSpecialChar);
            string balanceInterval = settingsRepo.GetSettingsValue(allSettings, DALSettings.BalanceEnquiryInterval);
            string startTime = settingsRepo.GetSettingsValue(allSettings, Settings.StartTimeKey);
            string endTime = settingsRepo.GetSettingsValue(allSettings, Settings.EndTimeKey);


            // The match ignores case, so a stored Yes or YES selects the first item and any other
            // value selects the second.
            radioSpecialChar.SelectedIndex = passSpecialChar.Equals("yES", StringComparison.OrdinalIgnoreCase) ? 0 : 1;
            txtPassExpiry.Text = passExpiry;
            txtPassMinLength.Text = passMinLength;
            txtBalanceInterval.Text = balanceInterval;
            txtStartTime.Text = startTime;
            txtEndTime.Text = endTime;
        }

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }


        protected void btnApp_Click(object sender, EventArgs e)
        {
            //clear cache
            WebUtilities.ReloadAppSettings(Application, Server);
        }

        protected void radioSpecialCharChanged(object sender, EventArgs e)
        {
            // Stores the radio's SelectedValue string as it is; the message names the key, not the
            // value.
            if (settingsRepo.SetSettingsValue(DALSettings.PasswordSpecialChar, radioSpecialChar.SelectedValue))
            {
                showMessage(true, "Update Successful: " + DALSettings.PasswordSpecialChar);
            }
            else
            {
                showMessage(true, "Update Failed: " + DALSettings.PasswordSpecialChar);
            }
        }
        protected void radioStopOutwardChanged(object sender, EventArgs e)
        {
            if (settingsRepo.SetSettingsValue(DALSettings.StopOutward, radioStopOutward.SelectedValue))
            {
                showMessage(true, "Update Successful: " + DALSettings.StopOutward);
            }
            else
            {
                showMessage(true, "Update Failed: " + DALSettings.StopOutward);
            }
        }

        protected void txtPassMinLengthChanged(object sender, EventArgs e)
        {
            try
            {
                int val = 0;
                bool parsed = int.TryParse(txtPassMinLength.TrimmedText(), out val);
                // Rejects non-numbers and anything under 6: input 5 shows Invalid Input, and 12 is
                // saved as 12.
                if (!parsed || val < 6)
                {
                    // Thrown only to reach the catch below, which puts ex.Message in the error
                    // panel.
                    throw new Exception("Invalid Input");
                }
                if (settingsRepo.SetSettingsValueInt(DALSettings.PasswordMinLength, val))
                {
                    showMessage(true, "Update Successful: " + DALSettings.PasswordMinLength);
                }
                else
                {
                    showMessage(true, "Update Failed: " + DALSettings.PasswordMinLength);
                }
            }
            catch (Exception ex)
            {
                showMessage(true, ex.Message);
            }
        }

        protected void txtPassExpiryChanged(object sender, EventArgs e)
        {
            try
            {
                int val = 0;
                bool parsed = int.TryParse(txtPassExpiry.TrimmedText(), out val);
                // Accepts 30 to 90 inclusive: 29 and 91 fail, while 30 and 90 are saved.
                if (!parsed || val < 30 || val > 90)
                {
                    throw new Exception("Invalid Input");
                }
                if (settingsRepo.SetSettingsValueInt(DALSettings.PasswordExpiry, val))
                {
                    showMessage(true, "Update Successful: " + DALSettings.PasswordExpiry);
                }
                else
                {
                    showMessage(true, "Update Failed: " + DALSettings.PasswordExpiry);
                }
            }
            catch (Exception ex)
            {
                showMessage(true, ex.Message);
            }
        }

        protected void txtBalanceIntervalChanged(object sender, EventArgs e)
        {
            ChangeIntValue(txtBalanceInterval.TrimmedText(), DALSettings.BalanceEnquiryInterval);
        }
        protected void txtStartTimeChanged(object sender, EventArgs e)
        {
            // Splits on '.' and converts both parts, so the input must look like 9.30. These calls
            // sit outside ChangeString's try, so 930 (no dot) or 9.xx throws here before anything
            // is saved.
            var hh = Convert.ToInt32(txtStartTime.TrimmedText().Split('.')[0]);
            var mm = Convert.ToInt32(txtStartTime.TrimmedText().Split('.')[1]);
            ChangeString(txtStartTime.TrimmedText(), Settings.StartTimeKey);
        }
        protected void txtEndTimeChanged(object sender, EventArgs e)
        {
            var hh = Convert.ToInt32(txtEndTime.TrimmedText().Split('.')[0]);
            var mm = Convert.ToInt32(txtEndTime.TrimmedText().Split('.')[1]);
            ChangeString(txtEndTime.TrimmedText(), Settings.EndTimeKey);
        }

        /// <summary>
        /// Saves a text setting without checking its format, then shows success, failure, or the
        /// exception text if SetSettingsValue throws.
        /// </summary>
        void ChangeString(string inputVal, string paramName)
        {
            try
            {
                if (settingsRepo.SetSettingsValue(paramName, inputVal))
                {
                    showMessage(true, "Update Successful: " + paramName);
                }
                else
                {
                    showMessage(true, "Update Failed: " + paramName);
                }
            }
            catch (Exception ex)
            {
                showMessage(true, ex.Message);
            }
        }

        void ChangeIntValue(string inputVal, string paramName)
        {
            try
            {
                int val = 0;
                // Only parsing is checked, with no range, so any int such as 0 or -5 reaches
                // SetSettingsValueInt; 5m or an empty box gives Invalid Value.
                bool parsed = int.TryParse(inputVal, out val);
                if (!parsed)
                {
                    throw new Exception("Invalid Value");
                }
                if (settingsRepo.SetSettingsValueInt(paramName, val))
                {
                    showMessage(true, "Update Successful: " + paramName);
                }
                else
                {
                    showMessage(true, "Update Failed: " + paramName);
                }
            }
            catch (Exception ex)
            {
                showMessage(true, ex.Message);
            }
        }


    }
}

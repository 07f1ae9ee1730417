/*
 * Admin page for bank holidays. It lists the holidays of a typed year, adds or deletes single
 * dates, and records whether Friday and Saturday are open. The weekly settings are read once on
 * first load, and each radio change is written at once through HolidayRepository under its
 * DALSettings key.
 */
using System;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Admin
{
    public partial class Holiday : SecuredPage
    {
        readonly HolidayRepository HolidayRepo = new HolidayRepository();

        protected Holiday()
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Tells the browser not to store the page, so the holiday settings are read fresh
                // on each visit.
                Response.Cache.SetNoStore();
                this.LoadHolidaySettings();

            }
        }

        #region Actions

        protected void btnGetHoliday_Click(object sender, EventArgs e)
        {
            this.GetHolidayByYear();
        }

        private void GetHolidayByYear()
        {
            // The repository returns the list as text for the label and receives the year exactly
            // as typed.
            this.lbHolidays.Text = HolidayRepo.GetHolidayList(this.txtYear.TrimmedText());
        }

        protected void btnAddHoliday_Click(object sender, EventArgs e)
        {

            var day = this.txtDate.Text.Trim().getDateFromString();
            
            // A MinValue result is treated as an unreadable date, so nothing is added, but the
            // list is still refreshed.
            if (!day.Equals(DateTime.MinValue))
            {
                HolidayRepo.AddHoliday(day);
                    
            }
            // The list is refreshed by txtYear, not by the year of the added date, so the new date
            // appears only when the two years match.
            this.GetHolidayByYear();

        }

        protected void btnDelHoliday_Click(object sender, EventArgs e)
        {
            var day = this.txtDate.Text.Trim().getDateFromString();
            if (!day.Equals(DateTime.MinValue))
            {
                HolidayRepo.DeleteHoliday(day);

            }
            this.GetHolidayByYear();
        }

        private void LoadHolidaySettings()
        {
            string fri;
            string sat;

            HolidayRepo.GetWeeklyHoliday(out fri, out sat);

            // The stored values must match items in the radio lists, because setting SelectedValue
            // to a value that is not listed throws.
            this.RadioFriday.SelectedValue = fri;
            this.RadioSaturday.SelectedValue = sat;
        }
        
        protected void RadioFriday_SelectedIndexChanged(object sender, EventArgs e)
        {
            HolidayRepo.UpdateWeeklyHoliday(DALSettings.IsFridayOpen, this.RadioFriday.SelectedValue);
        }

        protected void RadioSaturday_SelectedIndexChanged(object sender, EventArgs e)
        {
            HolidayRepo.UpdateWeeklyHoliday(DALSettings.IsSaturdayOpen, this.RadioSaturday.SelectedValue);
        }

        #endregion
    }
}

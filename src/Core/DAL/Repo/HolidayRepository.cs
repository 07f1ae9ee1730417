/*
 * Reads and edits the public-holiday table by calendar date, and reads or writes the Friday and
 * Saturday open flags through SettingsRepository. Dates are cut to their date part before they are
 * stored or matched, so a time of day never splits one holiday into two.
 */
namespace Core.DAL.Repo
{
    using System;
    using System.Linq;
    using Core.DAL.EFTModel;
    using Core.Utilities;

    /// <summary>
    /// Holidays (table Holidays) and the weekly holidays (settings IsFridayOpen, IsSaturdayOpen:
    /// "true" open, "false" closed).
    /// </summary>
    public class HolidayRepository : RepositoryBase
    {
        /// <summary>The holidays of the year, one a line (HTML), for a label.</summary>
        public string GetHolidayList(string year)
        {
            Begin();
            int y;
            // The year must parse and lie in 1..9998 so that AddYears(1) stays inside DateTime.
            // For example, "2024" covers 1 Jan 2024 up to, but not including, 1 Jan 2025.
            if (!int.TryParse(year, out y) || y < 1 || y > 9998)
            {
                Fail("Invalid year.");
                return "";
            }
            var from = new DateTime(y, 1, 1);
            var to = from.AddYears(1);
            var days = DB.Holidays.Where(a => a.HolidayDate >= from && a.HolidayDate < to)
                .OrderBy(a => a.HolidayDate).ToList();
            // A year with no holidays yields an empty string. Day and month names follow the
            // current culture.
            return string.Join("<br />", days.Select(a => a.HolidayDate.ToString("dd-MMM-yyyy (dddd)")));
        }

        public void AddHoliday(DateTime day)
        {
            Begin();
            try
            {
                var date = day.Date;
                // A day that is already stored is not added again, yet the call still reports
                // success.
                if (!DB.Holidays.Any(a => a.HolidayDate == date))
                {
                    DB.Holidays.Add(new PublicHoliday { HolidayDate = date });
                    DB.SaveChanges();
                }
                Done("Holiday added.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        public void DeleteHoliday(DateTime day)
        {
            Begin();
            try
            {
                var date = day.Date;
                // Removing a day that is not a holiday deletes nothing and still reports success.
                DB.Holidays.RemoveRange(DB.Holidays.Where(a => a.HolidayDate == date).ToList());
                DB.SaveChanges();
                Done("Holiday deleted.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>"true" when the day is open, "false" when it is a weekly holiday.</summary>
        public void GetWeeklyHoliday(out string friday, out string saturday)
        {
            Begin();
            friday = ReadSetting(DALSettings.IsFridayOpen);
            saturday = ReadSetting(DALSettings.IsSaturdayOpen);
        }

        public void UpdateWeeklyHoliday(string key, string value)
        {
            Begin();
            // The settings repository works on this DB, and its outcome is copied so callers read
            // it from this repository.
            var settings = GetNew<SettingsRepository>(DB);
            settings.SetSettingsValue(key, value);
            IsError = settings.IsError;
            Message = settings.Message;
        }

        public bool IsHoliday(DateTime day)
        {
            Begin();
            var date = day.Date;
            return DB.Holidays.Any(a => a.HolidayDate == date);
        }

        private string ReadSetting(string key)
        {
            var value = GetNew<SettingsRepository>(DB).GetSettingsValue(key);
            // A missing or empty setting counts as open ("true"). Otherwise the value is trimmed
            // and lower-cased, so " False " reads as "false".
            return string.IsNullOrEmpty(value) ? "true" : value.Trim().ToLower();
        }
    }
}

namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// A holiday (the weekly holidays are settings).
    /// </summary>
    public class PublicHoliday
    {
        public DateTime HolidayDate { get; set; }
        public string Description { get; set; }
    }
}

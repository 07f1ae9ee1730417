namespace Core.DAL.Entities
{
    /// <summary>
    /// Limits of the signed-in user for one currency (kept in Session["UserLimitList"]).
    /// </summary>
    public class UserLimitEntity
    {
        public string Currency { get; set; }
        /// <summary>-1 when no limit is known.</summary>
        public decimal MakerLimit { get; set; }
        public decimal CheckerLimit { get; set; }
        public decimal SendLimit { get; set; }
    }
}

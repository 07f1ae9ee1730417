/*
 * Stores one currency's maker, checker and send amount limits for the user given by UserID, one
 * row each.
 */
namespace Core.DAL.EFTModel
{
    /// <summary>
    /// Per-currency limits of a user.
    /// </summary>
    public class UserLimit
    {
        public long Id { get; set; }
        public long UserID { get; set; }
        public string Currency { get; set; }
        public decimal MakerLimit { get; set; }
        public decimal CheckerLimit { get; set; }
        public decimal SendLimit { get; set; }
    }
}

namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A district, keyed by the 2-digit code in positions 4-5 of a routing number.
    /// </summary>
    public class District
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}

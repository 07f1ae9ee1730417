namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A return reason code of a code group (e.g. ExternalReturnReason1Code).
    /// </summary>
    public class ReturnReason
    {
        public int Id { get; set; }
        public string GroupName { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
    }
}

namespace Core.DAL.Entities
{
    /// <summary>
    /// Number of items in one status.
    /// </summary>
    public class StatusCount
    {
        public int status { get; set; }
        public int count { get; set; }
    }
}

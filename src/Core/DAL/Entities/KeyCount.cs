namespace Core.DAL.Entities
{
    /// <summary>
    /// Number of items of one key (a priority code such as "0011").
    /// </summary>
    public class KeyCount
    {
        public string keyStr { get; set; }
        public int count { get; set; }
    }
}

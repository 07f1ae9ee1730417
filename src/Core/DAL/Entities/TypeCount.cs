namespace Core.DAL.Entities
{
    /// <summary>
    /// Number of items of one item type.
    /// </summary>
    public class TypeCount
    {
        public int type { get; set; }
        public int count { get; set; }
    }
}

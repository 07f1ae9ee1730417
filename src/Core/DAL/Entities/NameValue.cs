namespace Core.DAL.Entities
{
    /// <summary>
    /// A row of a two-column details grid.
    /// </summary>
    public class NameValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

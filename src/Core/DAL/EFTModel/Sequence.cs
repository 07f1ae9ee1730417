namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A named counter (message sequence numbers, batch numbers).
    /// </summary>
    public class Sequence
    {
        public string Name { get; set; }
        public long Value { get; set; }
    }
}

namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A key/value setting.
    /// </summary>
    public class Setting
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}

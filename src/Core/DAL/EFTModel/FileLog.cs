namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// An uploaded file, kept to refuse the same file twice.
    /// </summary>
    public class FileLog
    {
        public long Id { get; set; }
        public string FileName { get; set; }
        public int FileType { get; set; }
        public DateTime CreationTime { get; set; }
    }
}

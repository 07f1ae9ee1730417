namespace Core.i20022.camt99800102
{
    public class Document
    {
        public ProprietaryMessageV02 PrtryMsg { get; set; }
    }

    public class ProprietaryMessageV02
    {
        public MessageReference MsgId { get; set; }

        public ProprietaryData3 PrtryData { get; set; }
    }

    public class MessageReference
    {
        public string Ref { get; set; }
    }

    public class ProprietaryData3
    {
        public string Tp { get; set; }

        public FreeFormatData Data { get; set; }
    }

    /// <summary>
    /// The free-format content: the bank code and the text of the note.
    /// </summary>
    public class FreeFormatData
    {
        public string BICFI { get; set; }

        public string Txt { get; set; }
    }
}

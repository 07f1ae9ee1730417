namespace RtgsWeb.Report
{
    /// <summary>
    /// Type filter of OutwardTransRepo.GetOutwardBatchItemsByStatusAndDate. It lives here because
    /// in any imported namespace the name would clash with System.ValueType.
    /// </summary>
    public enum ValueType
    {
        // outward items (EdrOut.ItemType 0)
        BatchOut = 0
    }
}

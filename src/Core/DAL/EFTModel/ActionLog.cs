namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// A row of the action log (not named Log: that clashes with namespace Core.Log).
    /// </summary>
    public class ActionLog
    {
        public long Id { get; set; }
        public string Details { get; set; }
        /// <summary>ActionType value.</summary>
        public int ActionType { get; set; }
        public string UserName { get; set; }
        public DateTime ActionTime { get; set; }
    }
}

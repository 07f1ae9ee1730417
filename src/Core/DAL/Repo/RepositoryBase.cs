namespace Core.DAL.Repo
{
    using Core.DAL.EFTModel;

    /// <summary>
    /// Base of every repository. A repository made with new() has its own context; repositories that must see
    /// each other's changes share one through DB (or GetNew). Methods report failure through IsError and
    /// Message rather than by throwing; both describe the last call only.
    /// </summary>
    public class RepositoryBase
    {
        private EFT_NewEntities _db;

        public EFT_NewEntities DB
        {
            get { return _db ?? (_db = new EFT_NewEntities()); }
            set { _db = value; }
        }

        public bool IsError { get; protected set; }

        public string Message { get; protected set; }

        /// <summary>
        /// The signed-in user's bank (DB.OwnBankCode), or null outside a signed-in request: "all branches" (branch 0)
        /// means all branches of this bank, so a user never sees the other bank's rows.
        /// </summary>
        protected string OwnBank
        {
            get { return string.IsNullOrEmpty(DB.OwnBankCode) ? null : DB.OwnBankCode; }
        }

        public static T GetNew<T>(EFT_NewEntities db) where T : RepositoryBase, new()
        {
            return new T { DB = db };
        }

        /// <summary>Starts a call: clears the result of the previous one.</summary>
        protected void Begin()
        {
            IsError = false;
            Message = string.Empty;
        }

        /// <summary>Records a failed call and logs it.</summary>
        protected void Fail(System.Exception ex)
        {
            IsError = true;
            Message = ex.GetBaseException().Message;
            Core.Utilities.Logger.Error(Message, GetType().Name, ex);
        }

        protected void Fail(string message)
        {
            IsError = true;
            Message = message;
        }

        protected void Done(string message)
        {
            IsError = false;
            Message = message;
        }
    }
}

namespace Core.DAL.EFTModel
{
    /// <summary>
    /// One page allowed to one role.
    /// </summary>
    public class RolePage
    {
        public int RoleID { get; set; }
        public int PageID { get; set; }
    }
}

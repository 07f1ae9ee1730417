namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A role: its pages (RolePages) and its home page.
    /// </summary>
    public class Role
    {
        public int RoleID { get; set; }
        public string RoleName { get; set; }
        /// <summary>Home page of the role, a path without the leading slash.</summary>
        public string Description { get; set; }
    }
}

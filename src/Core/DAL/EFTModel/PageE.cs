namespace Core.DAL.EFTModel
{
    using System.Collections.Generic;

    /// <summary>
    /// A page of the menu. Top-level pages have no ParentID; PageE1 holds the children.
    /// </summary>
    public class PageE
    {
        public int PageID { get; set; }
        public string PageName { get; set; }
        /// <summary>Path of the page without the leading slash, e.g. "Outward/SendItem170.aspx"; empty for a menu heading.</summary>
        public string PageUrl { get; set; }
        public int? ParentID { get; set; }
        public int SortOrder { get; set; }

        public ICollection<PageE> PageE1 { get; set; } = new List<PageE>();
    }
}

namespace Core.DAL.Repo
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Core.DAL.EFTModel;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// The pages of the menu (Pages: headings with their child pages) and the menu of a role.
    /// </summary>
    public class PageRepository : RepositoryBase
    {
        /// <summary>Top-level pages with their children (PageE1).</summary>
        public List<PageE> GetParentPages()
        {
            Begin();
            var parents = DB.Pages.Include(a => a.PageE1)
                .Where(a => a.ParentID == null)
                .OrderBy(a => a.SortOrder).ThenBy(a => a.PageID)
                .ToList();
            foreach (var parent in parents)
            {
                parent.PageE1 = parent.PageE1.OrderBy(a => a.SortOrder).ThenBy(a => a.PageID).ToList();
            }
            return parents;
        }

        /// <summary>
        /// The menu of the role as HTML: a nested list of links to the role's pages under their
        /// headings ("/" + PageUrl, the page file names as they are).
        /// </summary>
        public string RenderMenu(int roleId)
        {
            Begin();
            var pageIds = DB.RolePages.Where(a => a.RoleID == roleId).Select(a => a.PageID).ToList();
            var html = new StringBuilder("<ul class=\"menu\">");
            foreach (var parent in GetParentPages())
            {
                var children = parent.PageE1.Where(a => pageIds.Contains(a.PageID) && !string.IsNullOrEmpty(a.PageUrl)).ToList();
                if (children.Count > 0)
                {
                    html.Append("<li><span>").Append(WebUtility.HtmlEncode(parent.PageName)).Append("</span><ul>");
                    foreach (var child in children)
                    {
                        AppendLink(html, child);
                    }
                    html.Append("</ul></li>");
                }
                else if (pageIds.Contains(parent.PageID) && !string.IsNullOrEmpty(parent.PageUrl))
                {
                    AppendLink(html, parent);
                }
            }
            html.Append("</ul>");
            return html.ToString();
        }

        private static void AppendLink(StringBuilder html, PageE page)
        {
            html.Append("<li><a href=\"/").Append(WebUtility.HtmlEncode(page.PageUrl.TrimStart('/'))).Append("\">")
                .Append(WebUtility.HtmlEncode(page.PageName)).Append("</a></li>");
        }
    }
}

/*
 * On each load, shows the bank name from settings, greets the signed-in user from session values
 * and fills the menu element with HTML for that user's role. It redirects to the login page when
 * the session holds no usable user. The user repository is built on the page repository's DB, so
 * both work against the same one.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RtgsWeb
{
    using Core.DAL.Entities;
    using Core.DAL.Repo;

    public partial class SiteMaster : System.Web.UI.MasterPage
    {
        UserRepository userRepository;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                userRepository = new UserRepository { DB = pageRepository.DB };

                labelBankName.Text = Utilities.Settings.OwnBankName;

                try
                {
                    // Unboxing throws when "user_id" is missing or not stored as a long; the catch
                    // below turns that into a login redirect.
                    long id = (long)Session["user_id"];
                    string name = (string)Session["user_name"];
                    string branch_name = (string)Session["branch_name"];

                    if (id != 0)
                    {
                        lblwelcome.Visible = true;
                        lblwelcome.Text = "Welcome! " + name + " : " + branch_name;
                    }
                    else
                    {
                        lblwelcome.Visible = false;
                        Response.Redirect("/Login.aspx");
                    }

                    var role = userRepository.getRoleByUserID(id);

                    DefaultRenderMenu(role.RoleID);
                }
                catch (Exception)
                {
                    Response.Redirect("/Login.aspx");
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A "menu" string already in session is used as is and the role is ignored; otherwise the
        /// menu HTML is rendered from the role on every load.
        /// </summary>
        private void DefaultRenderMenu(int roleID)
        {
            if (Session["menu"] == null)
            {
                this.menu.InnerHtml = pageRepository.RenderMenu(roleID);
            }
            else
            {
                this.menu.InnerHtml = Session["menu"] as String;
            }
        }

        /// <summary>
        /// Initialised at construction, so it exists before Page_Load reads its DB.
        /// </summary>
        PageRepository pageRepository = new PageRepository();
    }
}

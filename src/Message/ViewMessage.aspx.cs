/*
 * Lists a branch's messages for a date range in a grid, and for each bound row writes that
 * message's text to a .txt file and links the row to it. The constructor shares one DB context
 * across the message, branch and settings repositories and resolves the folder paths the row
 * handler writes into. On the first request the range defaults to the last seven days up to today,
 * and admin users also get a branch dropdown. A tbupgrade query-string key runs a table upgrade
 * instead of listing messages. btShow_Click rebinds the grid from the date boxes and the selected
 * branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Core.DAL.Entities;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using System.IO;

using RtgsWeb.Utilities;

namespace RtgsWeb.Message
{
    public partial class ViewMessage : SecuredPage
    {
        /// <summary>
        /// Branch and settings repositories reuse this repository's DB object, so all three work on
        /// the same context.
        /// </summary>
        private readonly MessageRepository messRepo;
        private readonly BranchRepo branchRepository;

        /// <summary>
        /// Filled by GetLocalPaths; pathExcel is derived from pathOutward and is where the
        /// per-message text files are written.
        /// </summary>
        private string pathOutward;
        private string pathOutReturn;
        private string pathComplete;
        /// <summary>
        /// Physical site root, stripped from file paths to turn them into site-relative URLs.
        /// </summary>
        private string root;
        private string pathExcel;

        public ViewMessage()
        {
            messRepo = new MessageRepository();
            pathOutward = pathOutReturn = pathComplete = pathExcel = "";
            branchRepository = new BranchRepo() { DB = messRepo.DB };
            SettingsRepository setRepo = new SettingsRepository() { DB = messRepo.DB };
            this.root = Server.MapPath("~");
            // When paths cannot be loaded, pathExcel stays empty and the constructor stops here.
            if (!setRepo.GetLocalPaths(Server.MapPath("~"),
                ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                this.lbMessageInfo.Text = "Path Loading Error.";
                return;
            }

            this.pathExcel = Path.Combine(pathOutward, Core.Utilities.DALSettings.PATH_out_temp);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request.QueryString["tbupgrade"] == null)
                {
                    this.lbMessageInfo.Text = "";
                    long branchId = Convert.ToInt64(Session["branch_id"]);
                    // endTime is exclusive: if today is the 15th, the query covers the 8th up to
                    // (not including) the 16th, while the end box shows the 15th.
                    DateTime startTime = DateTime.Now.Date.AddDays(-7),
                        endTime = DateTime.Now.Date.AddDays(1);
                    tbStartDate.Text = String.Format("{0:dd/MM/yyyy}", startTime);
                    tbEndDate.Text = String.Format("{0:dd/MM/yyyy}",
                        endTime.AddDays(-1));

                    // Only roles whose lowercased name starts with "admin" get the branch
                    // selector; others are fixed to their session branch.
                    if (Session["user_role"].ToString().ToLower().StartsWith("admin"))
                    {
                        this.ddlbranchlist.DataTextField = "BranchName";
                        this.ddlbranchlist.DataValueField = "BranchId";

                        List<Branch> branches
                            = branchRepository.GetOwnActiveBranches(Settings.GetOwnBankCode()).ToList();
                        // A synthetic "All" entry with id 0 heads the list, so the initial bind
                        // below uses branch id 0 rather than the session branch.
                        branches.Insert(0, new Branch() { BranchId = 0, BranchName = "All" });

                        ddlbranchlist.DataSource = branches;
                        this.ddlbranchlist.DataBind();
                        branchId = Convert.ToInt64(ddlbranchlist.Items[0].Value);

                        this.dvBranchList.Visible = true;
                    }

                    this.bindToGridView(branchId,
                        startTime, endTime);
                }
                else
                {
                    this.messRepo.upgradeTable(Convert.ToInt64(Session["branch_id"]), Settings.GetOwnBankCode());
                    this.lbMessageInfo.Text = "done";
                }
            }
        }

        private void bindToGridView(long branchID, DateTime fromTime, DateTime toTime)
        {
            IEnumerable<BranchMessage> messages =
                this.messRepo.readAllCurrentMessage(branchID, fromTime, toTime,
                Settings.GetOwnBankCode());

            if (messages.Count() > 0)
            {
                // The end date shown is one day before the exclusive toTime passed in.
                this.lbMessageInfo.Text = "Showing " + messages.Count() + " message(s) from "
                    + fromTime.ToString("dd/MM/yyyy") + " to "
                    + toTime.AddDays(-1).ToString("dd/MM/yyyy") + ". ";

                this.gvbatch.DataSource = messages;
                this.gvbatch.DataBind();
                // The two divs are toggled with inline display styles rather than Visible, so both
                // stay in the rendered markup.
                this.divbatch.Attributes.CssStyle.Add("display", "block");
                this.divnobatch.Attributes.CssStyle.Add("display", "none");
            }
            else
            {
                this.lbMessageInfo.Text = "";
                this.divbatch.Attributes.CssStyle.Add("display", "none");
                this.divnobatch.Attributes.CssStyle.Add("display", "block");
            }
        }

        protected void gvbatch_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                BranchMessage mess = (BranchMessage)e.Row.DataItem;
                // The text is formatted for the downloadable file, with tabs and a 12-hour time.
                string messStr = string.Format(
                                    "Message from Admin\n----------------------------\nDate : \t{0:dd-MM-yy hh:mm tt}\n\nSubject : \t{1}\n\nMessage : \t{2} ",
                                    mess.CreationDate,
                                    mess.Subject,
                                    mess.Message);

                // The name is appended straight onto pathExcel: message ID followed by today's
                // date as ddMMyy, e.g. ID 42 gives "42" plus the six date digits plus ".txt".
                string path = pathExcel + mess.MessageID + string.Format("{0:ddMMyy}.txt", DateTime.Now.Date);
                // Existing files are kept, so a message's file is written once per day and later
                // binds reuse it unchanged.
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, messStr);
                }

                HyperLink hpSaveMessage = (HyperLink)e.Row.FindControl("hpSaveMessage");
                // Removing the root prefix and turning backslashes into slashes yields a
                // site-relative link; this relies on pathExcel lying under the site root.
                hpSaveMessage.NavigateUrl = "/" + path.Replace(this.root, "").Replace("\\", "/");
            }
        }

        protected void btShow_Click(object sender, EventArgs e)
        {
            DateTime startTime, endTime;
            WebUtilities.GetDateFromTo(this.tbStartDate.Text.Trim(),
                this.tbEndDate.Text.Trim(), out startTime, out endTime);

            long branchId = 0;
            // The dropdown is only visible when it was shown for an admin on the first load.
            if (dvBranchList.Visible)
            {
                branchId = Convert.ToInt64(this.ddlbranchlist.SelectedValue);
            }
            else
            {
                branchId = Convert.ToInt64(this.Session["branch_id"]);
            }

            // One day is added so the chosen end date is included, matching the exclusive end used
            // on first load.
            this.bindToGridView(branchId, startTime, endTime.AddDays(1));
        }
    }
}

/*
 * Lists up to ten outward items in Remake status for the current branch in a pageable grid and,
 * when a row's remake link is clicked, redirects to the edit page that fits that item. UpdateItem
 * chooses the page by checking the row's category-purpose hidden field first, then the item-type
 * cell, then the transaction-type cell, in that order. Both repositories share the outward
 * repository's DB object. Errors are reported through the PanelError panel via ShowMessage.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public partial class Remake : SecuredPage
    {
        /// <summary>
        /// Zero-based cell indexes in gridviewItems; they must match the grid's column layout,
        /// since cell text is compared with enum names.
        /// </summary>
        private const int TxTypeColumn = 3;
        private const int ItemTypeColumn = 2;

        private readonly OutwardTransRepo batchRepo = new OutwardTransRepo();
        private readonly BranchRepo branchRepo;
        private readonly LogRepository logRepo;

        /// <summary>
        /// Branch and log repositories are built on the same DB object as batchRepo.
        /// </summary>
        protected Remake()
        {
            this.branchRepo =
                RepositoryBase.GetNew<BranchRepo>(this.batchRepo.DB);
            this.logRepo = new LogRepository {DB = this.batchRepo.DB};
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                PageStart();
            }
        }

        private void PageStart()
        {
            LoadItems();
        }

        protected void UpdateItem(object sender, EventArgs e)
        {
            try
            {
                LinkButton lb = (LinkButton)sender;

                // The hidden fields are found in the same container as the clicked button, i.e.
                // the clicked row.
                HiddenField hdEdrOutID = (HiddenField)lb.Parent.FindControl("hdEdrOutId");
                long edrOutId = System.Convert.ToInt64(hdEdrOutID.Value);
                HiddenField hdCategoryPurpose = (HiddenField)lb.Parent.FindControl("hdCategoryPurpose");
                string cpStr = hdCategoryPurpose.Value;

                if (lb.ID == "LinkButtonRm")
                {
                    // The category purpose is compared with the non-payment code written as its
                    // decimal value, left-padded with zeros to three characters.
                    if (cpStr.Equals(TransactionCodeRtgs.SWIFT_RTGSNonPayment.ToString("D").PadLeft(3, '0')))
                    {
                        // The bank code is placed in the page name, so each bank has its own
                        // NBRPayment page; the item id goes in the query string.
                        Response.Redirect(string.Format("/Outward/NBRPayment{0}.aspx?id=" + edrOutId, Settings.GetOwnBankCode()));
                    }
                    else if (((GridViewRow)lb.Parent.Parent).Cells[ItemTypeColumn].Text.Equals(ItemType.Liquidity.ToString()))
                    {
                        Response.Redirect("/Outward/LiquidityReturn.aspx?id=" + edrOutId);
                    }
                    //Third different types of messages depending on transaction type (from Core)
                    else if (((GridViewRow)lb.Parent.Parent).Cells[TxTypeColumn].Text.Equals(TransactionTypeRtgs.T1_FIToFITransfer.ToString()))
                    {
                        //t1payment edit
                        Response.Redirect(string.Format("/Outward/EditItem{0}.aspx?id=" + edrOutId, Settings.GetOwnBankCode()));
                    }
                    else
                    {
                        // Any transaction type other than T1 falls through to the instruction edit
                        // page.
                        Response.Redirect(string.Format("/Outward/EditItemInst{0}.aspx?id=" + edrOutId, Settings.GetOwnBankCode()));
                    }
                }
                else
                {
                    //show error
                    ShowMessage(true,
                        "Item ID - " + edrOutId + ": Unknown Action.");
                }

                // Failures while reloading the grid are ignored so they do not replace the message
                // already shown.
                try
                {
                    LoadItems();
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// When reset is true paging restarts at the first page before rebinding.
        /// </summary>
        protected void GetItems(bool reset = false)
        {
            if (reset)
            {
                gridviewItems.PageIndex = 0;
            }

            // Only items in Remake status for this branch are fetched, with a limit of
            // 10.
            var itemsToRemake = batchRepo.GetOutItemsByBrStatusLimit(BranchId, (int)OutItemStatus.Remake, 10);
            gridviewItems.DataBindShortcut(itemsToRemake);
        }

        private void LoadItems()
        {
            GetItems();
        }

        /// <summary>
        /// Called with false and an empty message on the first load to hide the error panel.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        protected void gridviewItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index must be set before rebinding, or the grid redisplays the old
            // page.
            gridviewItems.PageIndex = e.NewPageIndex;
            GetItems();
        }

    }
}

/*
 * Lists outward items returned for this branch in a grid and sends the user to the matching edit
 * page for a chosen row. GetItems fetches the list from the repository ordered by EdrOutId.
 * UpdateItem reads the row's hidden id and category purpose to build the redirect URL.
 */
#region

using System;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

#endregion

namespace RtgsWeb.Outward
{
    public partial class InwardReturn : SecuredPage
    {
        private readonly BranchRepo branchRepo;
        private readonly OutwardTransRepo batchRepo = new OutwardTransRepo();


        protected InwardReturn()
        {
            // The branch repository is built on batchRepo's DB, so both use the same DB object.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                PageStart();
            }
        }


        /// <summary>
        ///     Starting
        /// </summary>
        private void PageStart()
        {
            LoadItems();
        }

        /// <summary>
        ///     Edit Item Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void UpdateItem(object sender, EventArgs e)
        {
            try
            {
                // The clicked LinkButton's parent holds the row's hidden fields. A missing or
                // non-numeric id makes Convert.ToInt64 throw, and the outer catch shows that as a
                // message.
                var button = (LinkButton)sender;
                var hdEdrOutId = (HiddenField)button.Parent.FindControl("hdEdrOutId");
                var id = Convert.ToInt64(hdEdrOutId.Value);
                var cp = ((HiddenField)button.Parent.FindControl("hdCategoryPurpose")).Value;
                if (button.ID == "LinkButtonRm")
                {
                    // Category purpose codes are compared as three-digit strings, so the enum
                    // value is padded with zeros before matching.
                    if (cp.Equals(((int)TransactionCodeRtgs.PaymentNoCollectionFromCentralBank).ToString("D").PadLeft(3,'0')))
                    {
                        Response.Redirect(string.Format("/Outward/NBRPayment{0}.aspx?id={1}", Settings.GetOwnBankCode(), id));

                    }
                    else
                    {
                        // Other items are routed by the text of the row's third cell: CUSTOMER
                        // opens EditItem, and anything else opens EditItemInst. Each page name
                        // ends with the own bank code.
                        if (((GridViewRow)button.Parent.Parent).Cells[2].Text.Equals(TransactionTypeRtgs.CUSTOMER.ToString()))
                        {
                            Response.Redirect(string.Format("/Outward/EditItem{0}.aspx?id={1}&action=new", Settings.GetOwnBankCode(), id));

                        }
                        else
                        {
                            Response.Redirect(string.Format("/Outward/EditItemInst{0}.aspx?id={1}&action=new", Settings.GetOwnBankCode(), id));
                        }
                    }
                }
                else
                {
                    ShowMessage(true, "Item ID - " + id + ": Unknown Action.");
                }
                // A reload failure is ignored so that it does not replace the message shown above.
                try
                {
                    LoadItems();
                }
                catch
                {
                }
            }
            catch (Exception ee)
            {
                ShowMessage(true, ee.Message);
            }
        }

        protected void GetItems(bool reset = false)
        {
            if (reset)
                gridviewItems.PageIndex = 0;

            // Fetches items from now up to DateTime.MaxValue for the user's branch.
            var itemlist = batchRepo.GetEdrReturnView(DateTime.Now, DateTime.MaxValue, BranchId).OrderBy(a => a.EdrOutId).ToList();
            
            gridviewItems.DataBindShortcut(itemlist);
        }


        private void LoadItems()
        {
            GetItems(false);
        }

        /// <summary>
        ///     Shows Error message
        ///     Parameters
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        protected void gridviewItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index is set before rebinding, and GetItems is called without reset so
            // that this index is kept.
            gridviewItems.PageIndex = e.NewPageIndex;
            GetItems();
        }
    }
}

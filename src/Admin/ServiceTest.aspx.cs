/*
 * Admin test page that looks up an account through T24.GetAccount and shows either the account
 * name or the error message from a failed lookup.
 */
using System;
using System.Web.Services;
using Core.DAL.Entities;
using Core.DAL.Entities.T24Entities;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Admin
{
    public partial class ServiceTest : SecuredPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
               
            }
        }

        protected void OnClickGetInfo(object sender, EventArgs e)
        {
            // Clears the old result first, so an empty input or a failed lookup never leaves a
            // previous name on screen.
            this.labelName.Text = "";
            var acceptorAcc = this.tbSenderAcc.TrimmedText();
            if (string.IsNullOrWhiteSpace(acceptorAcc))
            {
                this.labelName.Text = "Input Empty";
                return;
            }

            var resp = T24.GetAccount(acceptorAcc);

            if (resp.Success==false)
            {
                this.labelName.Text = resp.ErrorMessage;
                return;
            }

            this.labelName.Text = resp.Name;
        }
    }
}

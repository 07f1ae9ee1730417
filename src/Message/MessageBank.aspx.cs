/*
 * Lists messages over a date range and sends a free-text message to a chosen bank. Sending records
 * the message in the message repository and writes it as an XML file to the outward folder. On
 * first load the page either shows messages from yesterday through today or, when the query string
 * carries a tbupgrade key, runs the repository's table upgrade for the session branch instead. A
 * date range becomes a whole-day window whose end is the midnight after the last day. The branch
 * and outward repositories share the message repository's context.
 */
using System;
using System.Linq;
using System.Web.UI;
using Core.DAL;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Message
{
    public partial class MessageBank : SecuredPage
    {
        private BranchRepo branchRepository ;
        private readonly string _pathOutward = Settings.OutwardPath;
        private MessageRepository messRepo = new MessageRepository();

        public MessageBank()
        {
            // Built over the message repository's context so both use one database context.
            branchRepository = new BranchRepo { DB = messRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(PanelError, labelError, false, "");

                LoadBanks();

                // Only the absence of tbupgrade shows the list; any value, even an empty one, runs
                // the upgrade.
                if (Request.QueryString["tbupgrade"] == null)
                {
                    lbMessageInfo.Text = "";
                    DateTime fromTime = DateTime.Now.Date.AddDays(-1);
                    DateTime toTime = DateTime.Now.Date;
                    tbStartDate.Text = fromTime.ToString("dd/MM/yyyy");
                    tbEndDate.Text = toTime.ToString("dd/MM/yyyy");
                    bindToGridView(fromTime, toTime);
                }
                else
                {
                    // Convert.ToInt64 turns a missing session value into 0.
                    messRepo.upgradeTable(Convert.ToInt64(Session["branch_id"]), Settings.GetOwnBankCode());
                    lbMessageInfo.Text = "done";
                }                
            }
        }

        private void bindToGridView(DateTime fromTime, DateTime toTime)
        {
            ShowMessage(PanelError,labelError,false,"");
            fromTime = fromTime.Date;
            // The end moves to the next midnight so the whole last day is included; for
            // yesterday-to-today the window ends at tomorrow's midnight, and the label subtracts
            // the day again for display.
            toTime = toTime.Date.AddDays(1);
            var response = messRepo.GetMessages(fromTime, toTime,true,true);
       
            if (response.Count() > 0)
            {
                lbMessageInfo.Text = "Showing " + response.Count() + " message(s) from " + fromTime.ToString("dd/MM/yyyy") + " to " + toTime.AddDays(-1).ToString("dd/MM/yyyy") + ". ";
                gvbatch.DataSource = response;
                gvbatch.DataBind();
                // Visibility is switched through the CSS display style, and the grid is bound only
                // when messages exist.
                divbatch.Attributes.CssStyle.Add("display", "block");
                divnobatch.Attributes.CssStyle.Add("display", "none");
            }
            else
            {
                lbMessageInfo.Text = "";
                divbatch.Attributes.CssStyle.Add("display", "none");
                divnobatch.Attributes.CssStyle.Add("display", "block");
            }

        }
        private void LoadBanks()
        {
            DropDownListBank.Items.Clear();
            // The selected value is later used as the bank key for the receiver lookup and the
            // XML.
            DropDownListBank.DataSource = branchRepository.GetAllBanks();
            DropDownListBank.DataBind();
        }

        protected void btShow_Click(object sender, EventArgs e)
        {
            DateTime fromTime, toTime;

            //if toDate=="" then todate become fromdate
            WebUtilities.GetDateFromTo(tbStartDate.Text.Trim(), tbEndDate.Text.Trim(), out fromTime, out toTime);

            bindToGridView(fromTime, toTime);
        }

        protected void btSend_Click(object sender, EventArgs e)
        {
            var outwardTransRepo = new OutwardTransRepo { DB = messRepo.DB };
            var ownBank = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.GetOwnBankCode());
            // These throws sit outside any try, so the handler ends before anything is saved.
            if (ownBank == null)
                throw new Exception("Own Bank Info Not Found");

            var sendBank = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, DropDownListBank.SelectedValue);
            if (sendBank == null)
                throw new Exception("Receiver Bank Info Not Found");

            // The same sequence feeds both the transaction id and the file name.
            string seq = outwardTransRepo.GetNextSeq();
            string txId = DALUtilities.GetTxId(ownBank, DateTime.Now, seq);
           
            // The receiver is identified by the first four characters of its SWIFT code, the bank
            // code part.
            messRepo.InsertMessage(sendBank.SwiftCode.Substring(0, 4), tbMessage.Text, txId, false, DateTime.Now);

            // A repository error stops the handler before any XML is built.
            if (messRepo.IsError)
            {
                ShowMessage(PanelError, labelError, true, messRepo.Message);
            }
            else
            {
                try
                {
                    string msg = RtgsWeb.Builder.XmlBuilderCamt998.GenerateMessage(false, txId, DropDownListBank.SelectedValue,
                        tbMessage.Text, Application);

                    // The name is a prefix, a "_D" timestamp and then the sequence, so a sequence
                    // "42" gives a name ending "-THHmmss42.xml".
                    System.IO.File.WriteAllText(System.IO.Path.Combine(_pathOutward, "RTGS_Out_Mess_"
                        + DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + seq + ".xml"), msg);
                    ShowMessage(PanelError, labelError, true, "Message Saved and XML Generated");
                }
                catch (Exception ex)
                {
                    // The message row stays saved even when building or writing the XML fails.
                    ShowMessage(PanelError, labelError, true, "Message Saved but XML generation Failed:" + ex.FullMessage());
                }

            }
        }
    }
}

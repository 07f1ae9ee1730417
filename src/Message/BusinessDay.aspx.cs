/*
 * Generates a business day request for the own bank, writes it as an XML file to the outward
 * folder, and shows the business day responses received today. Sending looks up the own bank's
 * details in application state, builds a settlement id, records the request in the message
 * repository before writing the file, and reports any failure in the error panel.
 */
using System;
using System.Linq;
using System.Web.UI;
using Core.DAL;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Builder;
using RtgsWeb.Utilities;

namespace RtgsWeb.Message
{
    public partial class BusinessDay : SecuredPage
    {
        private MessageRepository messRepo = new MessageRepository();
        /// <summary>
        /// The outward folder path is read once, when the page object is built.
        /// </summary>
        private readonly string _pathOutward = Settings.OutwardPath;
        public BusinessDay()
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(PanelError, labelError, false, "");
            }
        }

      
        protected void btSend_Click(object sender, EventArgs e)
        {
            // Shares the message repository's context, so the sequence and the recorded request go
            // through one context.
            var outRepo = new OutwardTransRepo { DB = messRepo.DB };
            try
            {
                var ownBank = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.GetOwnBankCode());
                if (ownBank == null)
                    throw new Exception("Own Bank Info Not Found");

                // The id joins the first three routing digits, six date digits and a sequence
                // padded to seven; a sequence "42" ends the id in "0000042". A routing number
                // shorter than three characters throws and is caught below.
                string settId = ownBank.RoutingNo.Substring(0,3) + DateTime.Now.ToString("ddMMyy") + outRepo.GetNextSeq().PadLeft(7, '0');
               string msg = XmlBuilder018.GenerateXml(settId,ownBank.SwiftCode,this.Application);
                messRepo.AddReqResponse(settId, (short)DALUtilities.OutwardReqType.BusinessDay);


                // A repository error throws before the file is written, so no file exists for an
                // unrecorded request.
                if (messRepo.IsError)
                    throw new Exception(messRepo.Message);
             
                // The random part runs from 100 to 9999 and is padded to four digits, so 100
                // becomes "0100". It is seeded with the current millisecond.
                System.IO.File.WriteAllText(System.IO.Path.Combine(_pathOutward, "RTGS_Buiss_Day_Req_"
                        + new Random(DateTime.Now.Millisecond).Next(100, 9999).ToString().PadLeft(4, '0')
                        + DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + ".xml"), msg);

                ShowMessage(PanelError, labelError, true, "Business Day Request Generated");
            }
            catch (Exception ex)
            {
                ShowMessage(PanelError, labelError, true, "Business Day Request generation Failed:" + ex.FullMessage());
            }
        }

        protected void btShow_Click(object sender, EventArgs e)
        {
            var data = messRepo.GetLastSettResponse(DateTime.Now);
            // The empty list is still bound so the grid clears.
            if (data.Count < 1)
                ShowMessage(PanelError, labelError, true, "No Business Day Response for Today");
            gvbatch.DataSource = data;
            gvbatch.DataBind();
        }

    }
}

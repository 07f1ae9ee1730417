/*
 * Lists inward items whose return has been approved and sends one return per click. Each send
 * creates the return transaction, builds XML by instrument type and writes it to the outward
 * folder. It then sets the item and its return parent to ReturnFileSent, moving the file into an
 * Error subfolder if that update fails. The return-time cutoff is checked on every request for
 * non-admins, postbacks included.
 */
namespace RtgsWeb.Inward
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq.Expressions;
    using System.Web.UI.WebControls;
    using Core.DAL.Entities;
    using Core.DAL.Repo;
    using Core.Utilities;
    using global::RtgsWeb.Builder;
    using global::RtgsWeb.Utilities;
    using Core.DAL.EFTModel;

    public class SendReturn : SecuredPage
    {
        protected const int PageSize = 10;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divEFTItemList;
        protected Panel PanelError;
        protected Label labelError;
        protected GridView gridviewTxList;
        protected LinkButton PostBack;

        #region Fields

        private readonly InwardTransRepo _txrepo = new InwardTransRepo();
        protected InItemStatus EdrInStatusForSending = InItemStatus.ReturnApproved;
        /// <summary>
        /// Outward folder read once per page instance; the Error subfolder used on status failure
        /// sits beneath it.
        /// </summary>
        private readonly string _pathOutwardReturn = Settings.OutwardPath;

        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs before the IsPostBack check, so a Send click after the cutoff also redirects.
            if (!IsAdmin())
                CheckOperationPermission();

            if (this.IsPostBack) return;
            ShowMessage(false, "");

            LoadItems();
        }
        /// <summary>
        /// Row-level handler: the item id is read from the hdEdrInId hidden field in the same
        /// container as the clicked LinkButton.
        /// </summary>
        protected void SendReturnItem(object sender, EventArgs e)
        {
            var send = (LinkButton) sender;
            var hdId = (HiddenField) send.Parent.FindControl("hdEdrInId");

            var id = Convert.ToInt64(hdId.Value);
            var now = DateTime.Now;
            // Own bank's details, looked up in the Application dictionary by the configured own
            // bank code.
            var bank = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()];

            try
            {
                // The same timestamp is passed for both date arguments. Repository errors are
                // turned into an exception so the catch below reports them.
                var retTx = _txrepo.AddEdrInReturn(id, bank, now, now, 1);
                if (_txrepo.IsError)
                    throw new Exception(_txrepo.Message);

                var retEdr = retTx.EdrIn;
                string xml;

                // Customer items use XmlBuilder004 and RTGS_FICT items use XMLBuilder009; any
                // other instrument throws and is shown as an error, before any file is written.
                if (retEdr.LocalInstrument == (int)LocalInstrumentEnum.CUSTOMER)
                    xml = XmlBuilder004.GenerateXmlOutRet(retTx, Application);
                else if (retEdr.LocalInstrument == (int)LocalInstrumentEnum.RTGS_FICT)
                    xml = XMLBuilder009.GenerateXmlReturn(retTx, Application);
                else
                    throw new Exception("Invalid Transaction Type");

                // The name has the form RTGS_OutRet_<TransactionId>_D<yyyyMMdd>-T<HHmmss>.xml,
                // where D and T are literal letters. Its TransactionId comes from EdrIn1, not from
                // EdrIn, and two sends in the same second overwrite each other.
                var fileName = string.Format("RTGS_OutRet_{0}{1}.xml",
                                             retTx.EdrIn1.TransactionId,
                                             DateTime.Now.ToString("_DyyyyMMdd-THHmmss"));
                var fullPath = Path.Combine(_pathOutwardReturn, fileName);

                System.IO.File.WriteAllText(fullPath, xml);
                // The file is written before the status update. If the update fails, the file is
                // moved under Error so it is not picked up, although the message still reports it
                // as sent.
                _txrepo.UpdateEdrStatusWithReturnParent(id, InItemStatus.ReturnFileSent);

                if (_txrepo.IsError)
                {
                    var errFullPath = Path.Combine(_pathOutwardReturn, "Error", fileName);
                    System.IO.File.Move(fullPath, errFullPath);

                    ShowMessage(true, "Message Sent but Could not update Status to 'ReturnFileSent' :: " +_txrepo.Message);
                    LoadItems();
                }
                else
                {
                    ShowMessage(true, "Message Sent");
                    LoadItems();
                }

            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.FullMessage());
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void CheckOperationPermission()
        {
           var setting = new SettingsRepository(){DB = _txrepo.DB};
           var retTime = setting.GetSettingsValue(DALSettings.BranchOutRetTime);
            try
            {
                var hh = Convert.ToInt32(retTime.Split(':')[0]);
                var mm = Convert.ToInt32(retTime.Split(':')[1]);

                var retTimeLimit = new DateTime(1,1,1,hh,mm, 0);

                if (DateTime.Now.TimeOfDay > retTimeLimit.TimeOfDay)
                    Response.Redirect("/UnAuthorized.aspx?type="+DALSettings.BranchOutRetTime);
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }

           
        }

        protected void ButtonTxListClick(object sender, EventArgs e)
        {
            LoadItems();
        }

        private void LoadItems()
        {
            // All branches (0) and all item types at the ReturnApproved status.
            gridviewTxList.DataBindShortcut(_txrepo.InwardItemsByTypeStatusBranch(0, ItemType.All, EdrInStatusForSending));
        }

        protected void PbClick(object sender, EventArgs e)
        {
            LoadItems();
        }
    }

}

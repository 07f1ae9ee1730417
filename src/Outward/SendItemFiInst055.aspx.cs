/*
 * Code-behind for a page that lists today's ready-to-send F055 interbank fund-transfer items,
 * grouped by priority, and sends them out as XML files. Page_Load runs only on the first request:
 * it fills the priority counts and the settlement balances, and later clicks do the work through
 * postback handlers. Clicking a priority link stores that priority in hfSelectedPriority, and the
 * send and remake handlers read it back to reload the grid. Each send goes through SendOutItem,
 * which checks the item, writes the XML to the outward folder and then marks the item Sent. Both
 * repositories share one DB context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Builder;
using RtgsWeb.Outward;
using RtgsWeb.Utilities;
using Extensions = Core.Utilities.Extensions;

namespace RtgsWeb.Outward
{
  public class SendItemFiInst055 : SecuredPage
  {
    private readonly OutwardTransRepo _outRepo = new OutwardTransRepo();
    /// <summary>
    /// The outward folder is read once, when the page object is built, and every XML file is
    /// written there.
    /// </summary>
    private readonly string _pathOutward = Settings.OutwardPath;
    private readonly LogRepository logRepo;
    protected Panel PanelError = null;
    protected Label labelError = null;
    protected HiddenField hfSelectedPriority = null;
    protected System.Web.UI.HtmlControls.HtmlGenericControl fsLinks = null;
    protected Label LabelBank = null;
    protected LinkButton linkHigh = null;
    protected LinkButton linkNormal = null;
    protected LinkButton linkLow = null;
    protected Label LabelBdt = null;
    protected Label LabelUsd = null;
    protected Label LabelEur = null;
    protected Label LabelJpy = null;
    protected Label LabelGbp = null;
    protected System.Web.UI.HtmlControls.HtmlGenericControl itemList = null;
    protected Label Label1 = null;
    protected global::System.Web.UI.WebControls.GridView gridviewItems = null;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton2 = null;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton1 = null;
    protected global::System.Web.UI.WebControls.Button btnSendAll = null;

    /// <summary>
    /// logRepo is given _outRepo's DB so that log entries and item updates go through the same
    /// context.
    /// </summary>
    protected SendItemFiInst055()
    {
      this.logRepo = new LogRepository { DB = this._outRepo.DB };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      if (this.IsPostBack)
        return;
      this.ShowMessage(false, "");
      this.PageStart();
      this.LoadBalance();
    }

    /// <summary>
    /// Shows the balance of the settlement debtor account for each of the five currencies. If no
    /// account matches, the ?. yields null and the concatenation leaves only the suffix, such as "
    /// BDT".
    /// </summary>
    private void LoadBalance()
    {
      List<BankAccount> accounts = this._outRepo.DB.BankAccounts.ToList();
      this.LabelBdt.Text = accounts.FirstOrDefault(a =>
        a.Currency == Core.Utilities.Currency.BDT.ToString() && a.AcType == SettAccType.SettDebtorAc.ToString())?.Balance.ToString("N") + " BDT";
      this.LabelUsd.Text = accounts.FirstOrDefault(a =>
        a.Currency == Core.Utilities.Currency.USD.ToString() && a.AcType == SettAccType.SettDebtorAc.ToString())?.Balance.ToString("N") + " USD";
      this.LabelEur.Text = accounts.FirstOrDefault(a =>
        a.Currency == Core.Utilities.Currency.EUR.ToString() && a.AcType == SettAccType.SettDebtorAc.ToString())?.Balance.ToString("N") + " EUR";
      this.LabelJpy.Text = accounts.FirstOrDefault(a =>
        a.Currency == Core.Utilities.Currency.JPY.ToString() && a.AcType == SettAccType.SettDebtorAc.ToString())?.Balance.ToString("N") + " JPY";
      this.LabelGbp.Text = accounts.FirstOrDefault(a =>
        a.Currency == Core.Utilities.Currency.GBP.ToString() && a.AcType == SettAccType.SettDebtorAc.ToString())?.Balance.ToString("N") + " GBP";
    }

    private void PageStart()
    {
      this.LoadSummary();
    }

    private void LoadSummary()
    {
      // The counts are reset to zero first because the summary only returns priorities that have
      // items, so a priority with none would otherwise keep an old count.
      this.linkHigh.Text = "High (0)";
      this.linkNormal.Text = "Normal (0)";
      this.linkLow.Text = "Low (0)";
      List<KeyCount> prioritySummary = this._outRepo.GetOutwardPrioritySummary(DateTime.Now, (int) OutItemStatus.ReadyToSend, LocalInstrumentEnum.F055_InterBank_FundTransfer);
      foreach (KeyCount keyCount in prioritySummary)
      {
        LinkButton linkButton = null;
        // keyStr holds the numeric priority as text. A value outside High, Normal and Low leaves
        // linkButton null, and that row is skipped.
        OutItemPriority priority = (OutItemPriority) Convert.ToInt32(keyCount.keyStr);
        switch (priority)
        {
          case OutItemPriority.High:
            linkButton = this.linkHigh;
            break;
          case OutItemPriority.Normal:
            linkButton = this.linkNormal;
            break;
          case OutItemPriority.Low:
            linkButton = this.linkLow;
            break;
        }
        if (linkButton != null)
          linkButton.Text = priority.ToString() + " (" + keyCount.count + ")";
      }
    }

    protected void LinkButtonClicked(object sender, EventArgs e)
    {
      LinkButton linkButton = sender as LinkButton;
      // Low is the fallback when the sender's ID matches none of the three links.
      OutItemPriority priority = OutItemPriority.Low;
      if (linkButton != null)
      {
        if (linkButton.ID == this.linkHigh.ID)
          priority = OutItemPriority.High;
        else if (linkButton.ID == this.linkNormal.ID)
          priority = OutItemPriority.Normal;
        else if (linkButton.ID == this.linkLow.ID)
          priority = OutItemPriority.Low;
        // Stored as the enum's integer so that later postbacks can rebuild the grid for the same
        // priority.
        this.hfSelectedPriority.Value = ((int) priority).ToString();
        this.LoadItems(priority, true);
      }
    }

    protected void ButtonDeleteItemYesClick(object sender, EventArgs e)
    {
      try
      {
        LinkButton linkButton = (LinkButton) sender;
        HiddenField hdEdrOutId = (HiddenField) linkButton.Parent.FindControl("hdEdrOutId");
        this._outRepo.DeleteEdrOutItem(Convert.ToInt64(hdEdrOutId.Value));
        // PageStart only refreshes the priority counts. The grid is not rebound here.
        this.PageStart();
      }
      catch (Exception ex)
      {
        this.ShowMessage(true, ex.Message);
      }
    }

    /// <summary>
    /// Binds the grid to ready-to-send F055 items of one priority, keeping only rows whose amount
    /// is within the user's send limit for that row's currency. A currency outside the five listed
    /// never matches.
    /// </summary>
    protected void GetItems(OutItemPriority priority, bool reset = false)
    {
      if (reset)
        this.gridviewItems.PageIndex = 0;
      // ServiceLevel is compared as a four-digit, zero-padded string, so an enum value of 2
      // becomes "0002".
      string priorStr = ((int) priority).ToString().PadLeft(4, '0');
      string bdt = Core.Utilities.Currency.BDT.ToString();
      string usd = Core.Utilities.Currency.USD.ToString();
      string eur = Core.Utilities.Currency.EUR.ToString();
      string jpy = Core.Utilities.Currency.JPY.ToString();
      string gbp = Core.Utilities.Currency.GBP.ToString();
      Decimal bdtLimit = this.UserLimitValue(Core.Utilities.Currency.BDT.ToString()).SendLimit;
      Decimal usdLimit = this.UserLimitValue(Core.Utilities.Currency.USD.ToString()).SendLimit;
      Decimal eurLimit = this.UserLimitValue(Core.Utilities.Currency.EUR.ToString()).SendLimit;
      Decimal jpyLimit = this.UserLimitValue(Core.Utilities.Currency.JPY.ToString()).SendLimit;
      Decimal gbpLimit = this.UserLimitValue(Core.Utilities.Currency.GBP.ToString()).SendLimit;
      // The five currency/limit pairs are joined with OR, so each item is tested only against its
      // own currency's limit. For example, a USD item for 500 passes only if usdLimit is at least
      // 500.
      IQueryable<EdrBatchOut> items = this._outRepo.GetOutItemsByBrStatusLimit(DateTime.Now.Date, 0L, (int) OutItemStatus.ReadyToSend, 10, LocalInstrumentEnum.F055_InterBank_FundTransfer).Where(a => a.ServiceLevel == priorStr).Where(a => a.Currency == bdt && a.Amount <= bdtLimit || a.Currency == usd && a.Amount <= usdLimit || a.Currency == eur && a.Amount <= eurLimit || a.Currency == jpy && a.Amount <= jpyLimit || a.Currency == gbp && a.Amount <= gbpLimit);
      this.gridviewItems.DataBindShortcut(items);
    }

    private void LoadItems(OutItemPriority priority, bool reset)
    {
      this.GetItems(priority, reset);
      // After a reload the "select" radio pair is reset to its second option, matching the fresh,
      // unchecked rows.
      this.RadioButton1.Checked = false;
      this.RadioButton2.Checked = true;
    }

    private void ShowMessage(bool isVisible, string message)
    {
      this.PanelError.Visible = isVisible;
      this.labelError.Text = message;
    }

    /// <summary>
    /// Handles a send link inside one grid row, reading the item ID and chosen priority from
    /// sibling controls in the same row. It expects hfSelectedPriority to already hold a number,
    /// set when a priority link was clicked.
    /// </summary>
    protected void SendOutwardItem(object sender, EventArgs e)
    {
      LinkButton linkButton = (LinkButton) sender;
      HiddenField hdEdrOutId = (HiddenField) linkButton.Parent.FindControl("hdEdrOutId");
      DropDownList ddPriority = (DropDownList) linkButton.Parent.FindControl("ddPriority");
      long edroutid = Convert.ToInt64(hdEdrOutId.Value);
      string message;
      this.SendOutItem(edroutid, ddPriority.SelectedValue, out message);
      this.ShowMessage(true, string.Format("ID:{0} {1}", edroutid, message));
      this.LoadSummary();
      this.LoadItems((OutItemPriority) Convert.ToInt32(this.hfSelectedPriority.Value), true);
    }

    /// <summary>
    /// Returns true once the file is written, even if the status update then fails. The result and
    /// any error text come back through message.
    /// </summary>
    protected bool SendOutItem(long edroutid, string priority, out string message)
    {
      EdrBatchOut item = this._outRepo.GetEdrBatchOutById(edroutid);
      try
      {
        // A null item makes this line throw inside the try, so it is reported through message
        // rather than escaping.
        if (item.LocalInstrument == (int) LocalInstrumentEnum.CUSTOMER)
          throw new Exception("Invalid Transaction Type");
        // Re-checks the database instead of trusting the grid, because the item may have been
        // sent, changed or moved out of the user's limit since the page was rendered.
        if (!this.IsSendableItem(item))
          throw new Exception("Item is not available for sending");
        string xml;
        if (item.LocalInstrument == (int) LocalInstrumentEnum.F055_InterBank_FundTransfer)
          xml = XMLBuilder009.GenerateXml(item, priority, this.Application);
        else
          throw new Exception("Invalid Transaction Type");
        // The file name is "RTGS_Out_", the transaction ID, then a stamp of the form
        // _DyyyyMMdd-THHmmss and ".xml", so repeated sends of one transaction get distinct files
        // unless they fall in the same second.
        string stamp = DateTime.Now.ToString("_DyyyyMMdd-THHmmss");
        System.IO.File.WriteAllText(System.IO.Path.Combine(this._pathOutward, "RTGS_Out_" + item.TransactionId) + stamp + ".xml", xml);
        // The status is updated only after the file exists. If this update fails, the file is
        // already out, and the message says so instead of reporting failure.
        this._outRepo.UpdateEdrOutStatusNPriorityById(edroutid, OutItemStatus.Sent, priority);
        message = this._outRepo.IsError ? "Message Sent but Could not update Status to 'Sent'" : "Message Sent";
        // A logging failure is swallowed so that it cannot turn a completed send into a false
        // error.
        try
        {
          this.logRepo.AddLog(string.Format("Sent: ID:{0}, {1}", edroutid, message), ActionType.Security_ActionSucceed, this.UserName);
        }
        catch
        {
        }
        return true;
      }
      catch (Exception ex)
      {
        message = ex.FullMessage();
        return false;
      }
    }

    /// <summary>
    /// True only if the item's transaction ID is among today's ready-to-send F055 items in the same
    /// currency with an amount within the user's limit for that currency.
    /// </summary>
    private bool IsSendableItem(EdrBatchOut item)
    {
      string currency = item.Currency;
      Decimal limit = this.UserLimitValue(currency).SendLimit;
      var transactionId = item.TransactionId;
      return this._outRepo.GetOutItemsByBrStatusLimit(DateTime.Now.Date, 0L, (int) OutItemStatus.ReadyToSend, 10, LocalInstrumentEnum.F055_InterBank_FundTransfer).Any(a => a.TransactionId == transactionId && a.Currency == currency && a.Amount <= limit);
    }

    /// <summary>
    /// Sets every data row's checkbox to RadioButton1's state, so it acts as select all / select
    /// none.
    /// </summary>
    protected void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      foreach (GridViewRow row in this.gridviewItems.Rows)
      {
        if (row.RowType == DataControlRowType.DataRow && row.Cells[0].FindControl("chkRow") is CheckBox chkRow)
          chkRow.Checked = this.RadioButton1.Checked;
      }
    }

    /// <summary>
    /// Sends each checked row one at a time. One item failing does not stop the rest, because
    /// SendOutItem turns errors into a message. Results build up like "ID:5 :Message Sent, ID:7
    /// :Item is not available for sending, ", with a trailing separator.
    /// </summary>
    protected void SendSelected(object sender, EventArgs e)
    {
      string message = "";
      foreach (GridViewRow row in this.gridviewItems.Rows)
      {
        if (row.RowType == DataControlRowType.DataRow)
        {
          CheckBox chkRow = row.Cells[0].FindControl("chkRow") as CheckBox;
          if (chkRow != null && chkRow.Checked)
          {
            HiddenField hdEdrOutId = (HiddenField) row.Cells[0].FindControl("hdEdrOutId");
            DropDownList ddPriority = (DropDownList) row.Cells[0].FindControl("ddPriority");
            this.SendOutItem(Convert.ToInt64(hdEdrOutId.Value), ddPriority.SelectedValue, out string itemMsg);
            message = message + "ID:" + hdEdrOutId.Value + " :" + itemMsg + ", ";
          }
        }
      }
      this.ShowMessage(true, message);
      this.LoadSummary();
      this.LoadItems((OutItemPriority) Convert.ToInt32(this.hfSelectedPriority.Value), true);
    }

    /// <summary>
    /// Only the link whose ID is "LinkButtonRm" has an action, which moves the item to
    /// RemakeRequested. Any other sender just reports "Unknown Action".
    /// </summary>
    protected void UpdateItem(object sender, EventArgs e)
    {
      try
      {
        LinkButton linkButton = (LinkButton) sender;
        HiddenField hdEdrOutId = (HiddenField) linkButton.Parent.FindControl("hdEdrOutId");
        long edroutid = Convert.ToInt64(hdEdrOutId.Value);
        if (linkButton.ID == "LinkButtonRm")
        {
          this._outRepo.UpdateEdrOutStatusById(edroutid, OutItemStatus.RemakeRequested);
          this.ShowMessage(true, "Item ID - " + edroutid + ": " + (this._outRepo.IsError ? " Failed:" + this._outRepo.Message : this._outRepo.Message));
          try
          {
            // A log entry is written only when the repository reports no error, so failed remakes
            // are not logged as succeeded.
            if (!this._outRepo.IsError)
              this.logRepo.AddLog(string.Format("Sent to Remake: ID:{0},", edroutid), ActionType.Security_ActionSucceed, this.UserName);
          }
          catch (Exception)
          {
          }
        }
        else
          this.ShowMessage(true, "Item ID - " + edroutid + ": Unknown Action.");
        // Errors while reloading the grid, for example when no priority was chosen yet, are
        // ignored so that the remake result message stays shown.
        try
        {
          this.LoadItems((OutItemPriority) Convert.ToInt32(this.hfSelectedPriority.Value), true);
        }
        catch
        {
        }
      }
      catch (Exception ex)
      {
        this.ShowMessage(true, ex.Message);
      }
    }
  }
}

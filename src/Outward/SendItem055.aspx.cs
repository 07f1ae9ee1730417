/*
 * Lists today's outward customer payment items that are ready to send, grouped by priority, shows
 * the outward settlement balances, and sends chosen items by writing pacs.008 XML files into the
 * outward folder. On the first request Page_Load fills the priority counts and balances. A
 * priority link stores its priority in hfSelectedPriority and binds the grid, and every send or
 * update handler later parses that field back to rebind the grid. Each send first moves items to
 * PrePushForward, then builds and writes the XML, then marks them Sent with their chosen priority.
 * On an exception the items go back to ReadyToSend. Item updates and log entries share one
 * database context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Builder;
using RtgsWeb.Utilities;
using System.Linq.Expressions;

namespace RtgsWeb.Outward
{
	public class SendItem055 : SecuredPage
	{
		readonly string _pathOutward = Settings.OutwardPath;
		readonly OutwardTransRepo _outRepo = new OutwardTransRepo();
		/// <summary>
		/// Built in the constructor on the same DB context as _outRepo, so log entries and status
		/// changes go through one context.
		/// </summary>
		readonly LogRepository logRepo;

		protected Panel PanelError;
		protected Label labelError;
		protected HiddenField hfSelectedPriority;
		protected HtmlGenericControl fsLinks;
		protected Label LabelBank;
		protected LinkButton linkHigh;
		protected LinkButton linkNormal;
		protected LinkButton linkLow;
		protected Label LabelBdt;
		protected Label LabelUsd;
		protected Label LabelEur;
		protected Label LabelJpy;
		protected Label LabelGbp;
		protected HtmlGenericControl itemList;
		protected Label Label1;
		protected GridView gridviewItems;
		protected RadioButton RadioButton2;
		protected RadioButton RadioButton1;
		protected Button btnSendAll;
		protected Button btnSendMultiple;

		protected SendItem055()
		{
			var rep = new LogRepository();
			rep.DB = _outRepo.DB;
			logRepo = rep;
		}

		#region Page Events
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				ShowMessage(false, "");
				PageStart();
				LoadBalance();
			}
		}

		private void LoadBalance()
		{
			// Every account is loaded into memory, and the first OT-type account per currency is
			// shown. If a currency has none, the ?. yields null and the label shows only the
			// suffix, such as " BDT". With "N", a balance of 1234.5 prints with group separators
			// and the culture's default decimals.
			var accountsAll = _outRepo.DB.BankAccounts.ToList();
			LabelBdt.Text = accountsAll.FirstOrDefault(a => a.Currency == Currency.BDT.ToString() && a.AcType == SettAccType.OT.ToString())?.Balance.ToString("N") + " BDT";
			LabelUsd.Text = accountsAll.FirstOrDefault(a => a.Currency == Currency.USD.ToString() && a.AcType == SettAccType.OT.ToString())?.Balance.ToString("N") + " USD";
			LabelEur.Text = accountsAll.FirstOrDefault(a => a.Currency == Currency.EUR.ToString() && a.AcType == SettAccType.OT.ToString())?.Balance.ToString("N") + " EUR";
			LabelJpy.Text = accountsAll.FirstOrDefault(a => a.Currency == Currency.JPY.ToString() && a.AcType == SettAccType.OT.ToString())?.Balance.ToString("N") + " JPY";
			LabelGbp.Text = accountsAll.FirstOrDefault(a => a.Currency == Currency.GBP.ToString() && a.AcType == SettAccType.OT.ToString())?.Balance.ToString("N") + " GBP";
		}

		private void PageStart()
		{
			LoadSummary();
		}

		private void LoadSummary()
		{
			// Counts reset to zero first, so a priority that is missing from the summary still
			// shows "(0)" and not a stale count.
			linkHigh.Text = "High (0)";
			linkNormal.Text = "Normal (0)";
			linkLow.Text = "Low (0)";

			var list = _outRepo.GetOutwardPrioritySummary(DateTime.Now, (int)OutItemStatus.ReadyToSend, LocalInstrumentEnum.CUSTOMER);

			foreach (var l in list)
			{
				LinkButton link = null;
				// keyStr is parsed as an int and cast to the enum. A value other than High, Normal
				// or Low leaves link null and is skipped.
				OutItemPriority keyint = (OutItemPriority)Convert.ToInt32(l.keyStr);
				switch (keyint)
				{
					case OutItemPriority.High:
						link = linkHigh;
						break;
					case OutItemPriority.Normal:
						link = linkNormal;
						break;
					case OutItemPriority.Low:
						link = linkLow;
						break;
				}
				if (link != null)
				{
					// The enum name is used as the label, so three High items give "High (3)".
					link.Text = keyint + " (" + l.count + ")";
				}
			}
		}
		#endregion

		#region Source
		protected void LinkButtonClicked(object sender, EventArgs e)
		{
			var linkButton = sender as LinkButton;

			// Low is the fallback when the sender's ID matches none of the three links.
			var priority = OutItemPriority.Low;
			if (linkButton != null)
			{
				if (linkButton.ID == linkHigh.ID)
				{
					priority = OutItemPriority.High;
				}
				else if (linkButton.ID == linkNormal.ID)
				{
					priority = OutItemPriority.Normal;
				}
				else if (linkButton.ID == linkLow.ID)
				{
					priority = OutItemPriority.Low;
				}

				// The hidden field keeps the chosen priority across postbacks, so the send and
				// update handlers can rebind the same list.
				hfSelectedPriority.Value = ((int)priority).ToString();
				LoadItems(priority, true);
			}
		}

		protected void ButtonDeleteItemYesClick(object sender, EventArgs e)
		{
			try
			{
				var button = (LinkButton) sender;
				var hdEdrOutId = (HiddenField)button.Parent.FindControl("hdEdrOutId");
				_outRepo.DeleteEdrOutItem(Convert.ToInt64(hdEdrOutId.Value));
				// Only the priority counts are refreshed here; the grid is not rebound.
				PageStart();
			}
			catch (Exception ex)
			{
				ShowMessage(true, ex.Message);
			}
		}
		#endregion


		#region Items and Methods
		protected void GetItems(OutItemPriority priority, bool reset = false)
		{
			if (reset)
			{
				gridviewItems.PageIndex = 0;
			}
			// ServiceLevel is compared as a four-digit, zero-padded string, so an enum value of 7
			// becomes "0007".
			string priorStr = ((int)priority).ToString().PadLeft(4, '0');
			// Each currency's send limit for the current user is looked up once, before filtering,
			// and not once per item.
			var limits = new { BDT = Currency.BDT.ToString(),
											USD = Currency.USD.ToString(),
											EUR = Currency.EUR.ToString(),
											JPY = Currency.JPY.ToString(),
											GBP = Currency.GBP.ToString(),
											bdtLimit = UserLimitValue(Currency.BDT.ToString()).SendLimit ,
											usdLimit = UserLimitValue(Currency.USD.ToString()).SendLimit ,
											eurLimit = UserLimitValue(Currency.EUR.ToString()).SendLimit ,
											jpyLimit = UserLimitValue(Currency.JPY.ToString()).SendLimit ,
											gbpLimit = UserLimitValue(Currency.GBP.ToString()).SendLimit  };
			var items = _outRepo.GetOutItemsByBrStatusLimit(DateTime.Now.Date, 0, (int)OutItemStatus.ReadyToSend, 100, LocalInstrumentEnum.CUSTOMER).Where (a => a.ServiceLevel == priorStr);

			// && binds tighter than ||, so each line is one currency-and-limit pair. Items in any
			// other currency are dropped, and an amount equal to the limit is kept.
			items = items.Where(a =>   a.Currency == limits.BDT && a.Amount <= limits.bdtLimit ||
																 a.Currency == limits.USD && a.Amount <= limits.usdLimit ||
																 a.Currency == limits.EUR && a.Amount <= limits.eurLimit ||
																 a.Currency == limits.JPY && a.Amount <= limits.jpyLimit ||
																 a.Currency == limits.GBP && a.Amount <= limits.gbpLimit);

			gridviewItems.DataBindShortcut(items);
		}

		/// <summary>
		/// RadioButton2 is checked after every bind, which matches the freshly bound rows, where no
		/// checkbox has been ticked by RadioButton_CheckedChanged.
		/// </summary>
		private void LoadItems(OutItemPriority priority, bool reset) {
			GetItems(priority, reset);
			RadioButton1.Checked = false;
			RadioButton2.Checked = true;
		}


		private void ShowMessage(bool isVisible, string message)
		{
			PanelError.Visible = isVisible;
			labelError.Text = message;
		}
		#endregion

		#region SendItem
		/// <summary>
		/// Sends one grid row. The ID and priority come from controls in the same container as the
		/// clicked button, and the grid is rebound from page 0 afterwards.
		/// </summary>
		protected void SendOutwardItem(object sender, EventArgs e)
		{
			var lbSendItem = (LinkButton)sender;
			var hdEdrOutId = (HiddenField)lbSendItem.Parent.FindControl("hdEdrOutId");
			var ddPriority = (DropDownList)lbSendItem.Parent.FindControl("ddPriority");
			var id = Convert.ToInt64(hdEdrOutId.Value);
			string message;
			SendOutItem(id, ddPriority.SelectedValue, out message);
			ShowMessage(true, string.Format("ID:{0} {1}", id, message));
			LoadSummary();
			LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
		}

		/// <summary>
		/// Returns true once the file is written, even if the later update to Sent failed; message
		/// tells the two cases apart. The item is read again here, so its status and limit are
		/// checked at send time and not as they were when the grid was bound.
		/// </summary>
		protected bool SendOutItem(long edroutid, string priority, out string message)
		{
			var item = _outRepo.GetEdrBatchOutById(edroutid);
			if (item.Status != (int)OutItemStatus.ReadyToSend)
			{
				message = "Not a 'ReadyToSend' Item";
				return false;
			}
			if (item.Amount > UserLimitValue(item.Currency).SendLimit)
			{
				message = "Amount Exceeds Send Limit";
				return false;
			}
			try
			{   //Make the status 99, so no one can send it before we send it
				_outRepo.UpdateEdrOutStatusById(edroutid, OutItemStatus.PrePushForward);
				// The repository reports failure through IsError and not by throwing. Throwing
				// here sends control to the catch, which restores ReadyToSend.
				if (_outRepo.IsError) { throw new Exception(_outRepo.Message); }

				string messageContent;
				// Only EBFTCTU items produce a message. Every other instrument throws and is
				// reverted by the catch.
				if (item.LocalInstrument == (int)LocalInstrument.EBFTCTU)
				{
					messageContent = //PACS.008.001.02
							 XMLBuilder008.GenerateXml(item, priority, Application);

				}
				else if (item.LocalInstrument == (int)LocalInstrument.EBFTDDU)
				{
					throw new Exception("Invalid Transaction Type");
				}
				else
				{
					throw new Exception("Invalid Transaction Type");
				}
				var stamp = DateTime.Now;
				// The name is the transaction ID, then "_D" with yyyyMMdd, then "-T" with HHmmss.
				// Two sends of the same transaction within one second produce the same path, and
				// WriteAllText overwrites the first file.
				File.WriteAllText(Path.Combine(_pathOutward, "RTGS_Out_" + item.TransactionId + stamp.ToString("_DyyyyMMdd-THHmmss") + ".xml"), messageContent);
				_outRepo.UpdateEdrOutStatusNPriorityById(edroutid, OutItemStatus.Sent, priority);
				message = _outRepo.IsError
													? "Message Sent but Could not update Status to 'Sent'"
													: "Message Sent";
				// Logging errors are swallowed, so a failed log entry cannot turn a sent item into
				// a failure.
				try
				{
					logRepo.AddLog(string.Format("Sent: ID:{0}, {1}", edroutid, message),
												 ActionType.ReadyToSend2Sent, UserName);
				}
				catch { }
				return true;
			}
			catch (Exception ex)
			{
				message = ex.FullMessage();
				//Not sent: back to 'ReadyToSend', so it can be sent again
				_outRepo.UpdateEdrOutStatusById(edroutid, OutItemStatus.ReadyToSend);
				return false;
			}
		}

		/// <summary>
		/// Sends several items as one XML message. It returns false without changing any status if
		/// any remaining item exceeds the user's limit for its currency.
		/// </summary>
		protected bool SendOutItemMultiple(List<long> edroutids, List<string> priorityList, out string message)
		{
			var items = _outRepo.GetEdrBatchOutByIds(edroutids);
			// Items no longer in ReadyToSend are dropped silently, not reported.
			items = items.Where(a => a.Status == (int) OutItemStatus.ReadyToSend).ToList();
			//Only the items still 'ReadyToSend' go, each with its own priority
			priorityList = items.Select(a => priorityList[edroutids.IndexOf(a.EdrOutId)]).ToList();
			// IDs are rebuilt in the order of items, so edroutids, priorityList and items stay
			// aligned by position for the XML builder and the status update.
			edroutids = items.Select(a => a.EdrOutId).ToList();
			if (items.Any(a => a.Amount > UserLimitValue(a.Currency).SendLimit))
			{
				message = "Amount Exceeds Send Limit";
				return false;
			}
			try
			{   //Make the status 99, so no one can send it before we send it
				_outRepo.UpdateEdrOutStatusOfList(edroutids, OutItemStatus.PrePushForward);
				if (_outRepo.IsError) { throw new Exception(_outRepo.Message); }

				var messageContent //PACS.008.001.02
						= XMLBuilder008.GenerateXmlCsct(items, priorityList, Application);

				var stamp = DateTime.Now;
				// One file covers the whole batch and is named after the first item's transaction
				// ID.
				File.WriteAllText(Path.Combine(_pathOutward, "RTGS_Out_" + items.First().TransactionId + stamp.ToString("_DyyyyMMdd-THHmmss") + ".xml"), messageContent);
				_outRepo.UpdateEdrOutStatusNPriorityByIds(edroutids, OutItemStatus.Sent, priorityList);
				message = _outRepo.IsError
													? "Message Sent but Could not update Status to 'Sent'"
													: "Message Sent";
				try
				{
					logRepo.AddLog(string.Format("Sent: ID:{0} Items, {1}", edroutids.Count, message),
												 ActionType.ReadyToSend2Sent, UserName);
				}
				catch { }
				return true;
			}
			catch (Exception ex)
			{
				message = ex.FullMessage();
				//Not sent: back to 'ReadyToSend', so they can be sent again
				_outRepo.UpdateEdrOutStatusOfList(edroutids, OutItemStatus.ReadyToSend);
				return false;
			}
		}

		/// <summary>
		/// Copies RadioButton1 to every row checkbox: checked ticks all rows, unchecked clears
		/// them.
		/// </summary>
		protected void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			foreach (GridViewRow row in gridviewItems.Rows)
			{
				if (row.RowType == DataControlRowType.DataRow)
				{
					CheckBox chkRow = (row.Cells[0].FindControl("chkRow") as CheckBox);
					if (chkRow != null)
					{
						chkRow.Checked = RadioButton1.Checked;
					}
				}
			}
		}

		/// <summary>
		/// Each ticked row is sent on its own, through SendOutItem, into its own file. Results are
		/// joined as "ID:5 :Message Sent, " per row.
		/// </summary>
		protected void SendSelected(object sender, EventArgs e)
		{
			string message = "";
			foreach (GridViewRow row in gridviewItems.Rows)
			{
				if (row.RowType == DataControlRowType.DataRow)
				{
					CheckBox chkRow = (row.Cells[0].FindControl("chkRow") as CheckBox);
					if (chkRow != null && chkRow.Checked)
					{
						var hdEdrOutId = (HiddenField)row.Cells[0].FindControl("hdEdrOutId");
						var ddPriority = (DropDownList)row.Cells[0].FindControl("ddPriority");
						string itemMsg;
						SendOutItem(Convert.ToInt64(hdEdrOutId.Value), ddPriority.SelectedValue, out itemMsg);
						message += "ID:" + hdEdrOutId.Value + " :" + itemMsg + ", ";
					}
				}
			}
			ShowMessage(true, message);
			LoadSummary();
			LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
		}

		/// <summary>
		/// Gathers ticked rows for one combined send. Every ticked row must show CUSTOMER in cell 5
		/// and the same text in cell 11 as the first ticked row, or the handler stops before
		/// anything is sent. These cell positions depend on the grid's column layout.
		/// </summary>
		protected void SendMultiple(object sender, EventArgs e)
		{
			var edroutids = new List<long>();
			var priorityList = new List<string>();
			string message = "";
			string fromRoutingNum = string.Empty;
			foreach (GridViewRow row in gridviewItems.Rows)
			{
				if (row.RowType == DataControlRowType.DataRow )
				{
					CheckBox chkRow = (row.Cells[0].FindControl("chkRow") as CheckBox);
					if (chkRow != null && chkRow.Checked)
					{
						if (!TransactionTypeRtgs.CUSTOMER.ToString().Equals(row.Cells[5].Text))
						{
							ShowMessage(true, "Should be Customer (pacs.008) Type");
							return;
						}
						if (fromRoutingNum.Equals(string.Empty))
						{
							fromRoutingNum = row.Cells[11].Text;
						}
						else if (fromRoutingNum != row.Cells[11].Text)
						{
							ShowMessage(true, "Same Receiving Bank Required");
							return;
						}
						var hdEdrOutId = (HiddenField)row.Cells[0].FindControl("hdEdrOutId");
						var ddPriority = (DropDownList)row.Cells[0].FindControl("ddPriority");
						edroutids.Add(Convert.ToInt64(hdEdrOutId.Value));
						priorityList.Add(ddPriority.SelectedValue);
					}
				}
			}
			// At least two rows are required; a single item goes through the single-send path
			// instead.
			if (edroutids.Count < 2)
			{
				ShowMessage(true, "More Than One Items Required");
				return;
			}
			string itemsmessage;
			SendOutItemMultiple(edroutids, priorityList, out itemsmessage);
			// For three rows this reads "Item Count:3 :Message Sent, ".
			message += "Item Count:" + edroutids.Count() + " :" + itemsmessage + ", ";

			ShowMessage(true, message);
			LoadSummary();
			LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
		}
		#endregion

		/// <summary>
		/// Only the button with ID "LinkButtonRm" changes data, by moving the item to
		/// RemoveReconfigure. Any other button just reports an unknown action.
		/// </summary>
		protected void UpdateItem(object sender, EventArgs e)
		{
			try
			{
				var button = (LinkButton)sender;
				var hdEdrOutId = (HiddenField)button.Parent.FindControl("hdEdrOutId");
				var edroutid = Convert.ToInt64(hdEdrOutId.Value);
				var action = "";

				if (button.ID == "LinkButtonRm")
				{
					_outRepo.UpdateEdrOutStatusById(edroutid, OutItemStatus.RemoveReconfigure);
					action = "Item ID - " + edroutid + ": " +
									(_outRepo.IsError
											 ? " Failed:" + _outRepo.Message
											 : _outRepo.Message);
					try
					{
						// A log entry is written only when the status update succeeded. It reuses
						// the ReadyToSend2Sent action type.
						if (!_outRepo.IsError)
						{
							logRepo.AddLog(string.Format("Sent to Remake: ID:{0},", edroutid),
														 ActionType.ReadyToSend2Sent, UserName);
						}
					}
					catch (Exception ) { }
				}
				else
				{
					action = "Item ID - " + edroutid + ": Unknown Action.";
				}
				ShowMessage(true, action);
				// A failed rebind is ignored, so the status message set just above stays visible.
				try
				{
					LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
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
	}
}

/*
 * Builds a branch dashboard. On every load it points each outward-status link at the branch
 * item-status page and shows the recent message count. It then binds today's branch summary grid
 * with its net amount, and labels the status and inward-return links with live counts. The three
 * report repositories are given the message repository's DB, so the page's queries all go through
 * that one DB value. Page_Load sets link URLs before the Load methods set their text and colour,
 * and LoadSummary runs again when the currency dropdown changes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb
{
	/// <summary>
	/// Default page
	/// </summary>
	public class BranchHome : SecuredPage
	{
		private readonly ReportRepository reportRepository;
		private readonly MessageRepository messageRepository = new MessageRepository();


		protected Label lblHeader;
		protected Label lbMessage;
		private readonly InwardTransRepo inwardTransRepo;
		private readonly OutwardTransRepo outwardTransRepo;
		protected Label LabelNetDate;
		protected Label LabelNetAmount;
		protected GridView gridviewItems;
		protected HyperLink linkReadyToCheck;
		protected HyperLink linkRemake;
		protected HyperLink linkReadySend;
		protected HyperLink linkSent;
		protected HyperLink linkSentFailed;
		protected HyperLink linkSentAck;
		protected HyperLink linkSentNak;
		protected HyperLink linkFutureDated;
		protected HyperLink linkPending;
		protected HyperLink linkProcessing;
		protected HyperLink linkCancelled;
		protected HyperLink linkRejected;
		protected HyperLink linkORNotComp;
		protected HyperLink linkORComp;

		protected BranchHome()
		{
			// Field initializers run before this body, so messageRepository already exists here
			// and each repository can be handed messageRepository.DB.
			reportRepository = new ReportRepository
			{
				DB = messageRepository.DB
			};
			inwardTransRepo = new InwardTransRepo
			{
				DB = messageRepository.DB
			};
			outwardTransRepo = new OutwardTransRepo
			{
				DB = messageRepository.DB
			};
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Every outward link uses the same query shape: type=Outward, and status as the enum's
			// integer value. Changing an OutItemStatus value therefore changes these URLs.
			linkSent.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.Sent);
			linkSentFailed.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.SentFailed);
			linkSentAck.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.SentAck);
			linkSentNak.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.SentNak);
			linkRejected.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.Rejected);
			linkReadySend.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.ReadySend);
			linkProcessing.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.Processing);
			linkPending.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.Pending);
			linkFutureDated.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.FutureDated);
			linkCancelled.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.Cancelled);
			linkReadyToCheck.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.ReadyToCheck);
			linkRemake.NavigateUrl =
				string.Format("/Outward/ItemStatusBranch.aspx?type={0}&status={1}", ItemTypes.Outward,
											 (int)OutItemStatus.Remake);
			// Not Completed adds status=not, while Completed passes only the type.
			linkORNotComp.NavigateUrl = string.Format("/Inward/ItemStatusBranch.aspx?type={0}&status=not", ItemTypes.ExchRtnIn);
			linkORComp.NavigateUrl = string.Format("/Inward/ItemStatusBranch.aspx?type={0}", ItemTypes.ExchRtnIn);

			// The window runs from midnight seven days ago to midnight tomorrow, so all of today
			// is inside it. The number is turned into text by concatenating it with an empty
			// string.
			lbMessage.Text = "" + messageRepository.GetMessageCount(BranchId, DateTime.Now.Date.AddDays(-7), DateTime.Now.Date.AddDays(1), Settings.GetOwnBankCode());

			LoadSummary();

			LoadOutwardSummary(BranchId);
			LoadOutRetSummary(BranchId);
		}

		private void LoadSummary()
		{
			var today = DateTime.Now;
			decimal netAmount;
			// GetSummary returns the rows and hands back the net amount through the out parameter.
			// The rows are sorted by Order before binding, and the amount uses the current
			// culture's N number format.
			var sums = reportRepository.GetSummary(today, Settings.GetOwnBankCode(), BranchId, out netAmount);
			LabelNetAmount.Text = netAmount.ToString("N");
			gridviewItems.DataBindShortcut(sums.OrderBy(a => a.Order));
			// Placeholder {1} is the branch name and {0} is the date as day-month-year, so the
			// header puts the branch first, then the date.
			LabelNetDate.Text = string.Format("Summary of {1} on {0}", today.ToString("dd-MM-yyyy"), BranchName);
		}

		private void LoadOutwardSummary(long branchId)
		{
			// The range starts at the current moment and ends at DateTime.MaxValue, for this
			// branch only.
			var counts = outwardTransRepo.GetOutwardStatusSummary(DateTime.Now, DateTime.MaxValue, branchId);
			foreach (var count in counts)
			{
				HyperLink link = null;
				var name = "";
				// Each row's numeric status is cast to OutItemStatus. A status with no case below
				// leaves link null, and that row is skipped.
				var status = (OutItemStatus)count.status;
				switch (status)
				{
					case OutItemStatus.Cancelled: link = linkCancelled; name = status.ToString(); break;
					// FutureDated and Processing get their own labels, "Inactive" and "In
					// Process"; every other case uses the enum name.
					case OutItemStatus.FutureDated: link = linkFutureDated; name = "Inactive"; break;
					case OutItemStatus.Pending: link = linkPending; name = status.ToString(); break;
					case OutItemStatus.Processing: link = linkProcessing; name = "In Process"; break;
					case OutItemStatus.Rejected: link = linkRejected; name = status.ToString(); break;
					case OutItemStatus.SentFailed: link = linkSentFailed; name = status.ToString(); break;
					case OutItemStatus.SentAck: link = linkSentAck; name = status.ToString(); break;
					case OutItemStatus.SentNak: link = linkSentNak; name = status.ToString(); break;
					case OutItemStatus.Sent: link = linkSent; name = status.ToString(); break;
					case OutItemStatus.ReadySend: link = linkReadySend; name = status.ToString(); break;
					case OutItemStatus.ReadyToCheck: link = linkReadyToCheck; name = status.ToString(); break;
					case OutItemStatus.Remake: link = linkRemake; name = status.ToString(); break;
				}
				if (link != null)
				{
					// Example: a Pending row with count 3 shows "Pending (3)" in red. A count of 0
					// shows "Pending (0)" in blue RGB(3,110,200).
					link.Text = $"{name} ({count.count})";
					if (count.count > 0)
					{
						link.ForeColor = Color.Red;
					}
					else
					{
						link.ForeColor = Color.FromArgb(3, 110, 200);
					}
				}
			}
		}

		private void LoadOutRetSummary(long branchId)
		{
			var all = inwardTransRepo.GetEdrBatchInReturnByDate(DateTime.Now.Date, branchId);
			var type = ItemTypes.ExchRtnIn;
			var status = (int)InItemStatus.Complete;
			// comp counts only ExchRtnIn items in Complete status, and ncomp is everything else in
			// the list, including items of other types. Example: 5 items, of which 3 are complete
			// ExchRtnIn, 1 is pending ExchRtnIn and 1 is another type, give Completed (3) and Not
			// Completed (2).
			var comp = all.Count(a => a.ItemType == type && a.Status == status);
			var ncomp = all.Count() - comp;
			linkORComp.Text = $"Completed ({comp})";
			linkORNotComp.Text = $"Not Completed ({ncomp})";
			// Only the Not Completed link changes colour; Completed keeps the colour from the
			// markup.
			if (ncomp > 0)
			{
				linkORNotComp.ForeColor = Color.Red;
			}
			else
			{
				linkORNotComp.ForeColor = Color.FromArgb(3, 110, 200);
			}
		}

		/// <summary>
		/// Page_Load runs before this handler on every postback, so links and counts are already
		/// refreshed here. This call reloads the summary grid and the net amount again.
		/// </summary>
		protected void ddlCurrency_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			LoadSummary();
		}
	}
}

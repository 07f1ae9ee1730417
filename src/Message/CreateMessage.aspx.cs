/*
 * Sends a subject and message to chosen branches of the own bank. The list box shows active
 * branches with the default branch taken out and an "All" entry put first, which carries the
 * default branch's id. Choosing "All" sends only that one id and ignores any other selected
 * entries. Both repositories share one DB context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.DAL.EFTModel;
using RtgsWeb.Utilities;

namespace RtgsWeb.Message
{
    public class CreateMessage : SecuredPage
    {
        private MessageRepository messRepo;
        protected Label MsgLabel;
        protected ListBox lbBranchList;
        protected TextBox tbSubject;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected TextBox tbMessage;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Button btSend;
        private BranchRepo branchRepository = new BranchRepo();

        public CreateMessage()
        {
            // Message repository reuses the branch repository's DB context.
            messRepo = new MessageRepository(){DB = branchRepository.DB};
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                var myBankCode = Settings.GetOwnBankCode();                
                var defaultBranch = branchRepository.GetDefaultBranch(myBankCode);
                
                lbBranchList.DataTextField = "BranchName";
                lbBranchList.DataValueField = "BranchId";

                var branches = branchRepository.GetOwnActiveBranches(myBankCode).ToList();
                // FindIndex returns -1 when the default branch is not among the active ones, and
                // RemoveAt(-1) then throws.
                branches.RemoveAt(branches.FindIndex(bn => bn.BranchCode == defaultBranch.BranchCode));
                // The "All" entry stands in the list with the default branch's id, so the
                // repository receives that id when "All" is chosen.
                branches.Insert(0, new Branch() { BranchId = defaultBranch.BranchId, BranchName = "All" });

                lbBranchList.DataSource = branches;
                lbBranchList.DataBind();

            }
        }

        protected void btSend_Click(object sender, EventArgs e)
        {
            var branchIds = new List<long>();
            var branchNames = "";
            var selectedIndices = lbBranchList.GetSelectedIndices();

            // Index 0 is always the "All" entry, so selecting it overrides every other selection.
            if (!selectedIndices.Contains(0))
            {
                foreach (var id in selectedIndices)
                {
                    branchIds.Add(Convert.ToInt64(lbBranchList.Items[id].Value));
                    branchNames =branchNames + lbBranchList.Items[id].Text + " , ";
                }
            }
            else
            {
                branchIds.Add(Convert.ToInt64(lbBranchList.Items[0].Value));
                branchNames = branchNames + lbBranchList.Items[0].Text + " , ";
            }

            var messageText = tbMessage.Text;
            var subject = tbSubject.Text;
            if(messRepo.addNewMessage(subject, messageText, branchIds))
            {
                MsgLabel.Visible = true;
                // Cuts the text from the last comma on, e.g. "North , South , " becomes "North ,
                // South ".
                MsgLabel.Text = "Message  has been sent to " + branchNames.Remove(branchNames.LastIndexOf(","));
                tbMessage.Text = "";
                tbSubject.Text = "";
            }
            else
            {
                MsgLabel.Visible = true;
                MsgLabel.Text = "Message can't be sent this time";
            }
        }
    }
}

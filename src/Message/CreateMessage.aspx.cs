using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.DAL.EFTModel;
using global::RtgsWeb.Utilities;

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
            messRepo = new MessageRepository(){DB = branchRepository.DB};
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                var myBankCode = Settings.GetOwnBankCode();                
                var dfBranch = branchRepository.GetDefaultBranch(myBankCode);
                
                lbBranchList.DataTextField = "BranchName";
                lbBranchList.DataValueField = "BranchId";

                var list = branchRepository.GetOwnActiveBranches(myBankCode).ToList();
                list.RemoveAt(list.FindIndex(bn => bn.BranchCode == dfBranch.BranchCode));
                list.Insert(0, new Branch() { BranchId = dfBranch.BranchId, BranchName = "All" });

                lbBranchList.DataSource = list;
                lbBranchList.DataBind();

            }
        }

        protected void btSend_Click(object sender, EventArgs e)
        {
            var List = new List<long>();
            var list = "";
            var sel = lbBranchList.GetSelectedIndices();

            if (!sel.Contains(0))
            {
                foreach (var id in sel)
                {
                    List.Add(Convert.ToInt64(lbBranchList.Items[id].Value));
                    list =list + lbBranchList.Items[id].Text + " , ";
                }
            }
            else
            {
                List.Add(Convert.ToInt64(lbBranchList.Items[0].Value));
                list = list + lbBranchList.Items[0].Text + " , ";
            }

            var mesaggeText = tbMessage.Text;
            var subject = tbSubject.Text;
            if(messRepo.addNewMessage(subject, mesaggeText, List))
            {
                MsgLabel.Visible = true;
                MsgLabel.Text = "Message  has been sent to " + list.Remove(list.LastIndexOf(","));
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

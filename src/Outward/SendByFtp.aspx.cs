/*
 * Counts the XML files in the outward folder and uploads them over FTP. Page_Load and the Refresh
 * button recount the files. The FTP button only tests the connection and shows the resulting
 * message. Send All runs the same test and stops with the message if no connection comes back;
 * otherwise it uploads each file by name and reports the tally.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.Utilities;
using Core.DAL.Repo;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public class SendByFtp : SecuredPage
    {
        private readonly LogRepository logRepo;
        private readonly BranchRepo branchRepository;
        protected Panel PanelError;
        protected Label labelError;
        protected Label lbXmlCount;
        protected Button btnRefresh;
        protected Button btnSendAll;
        protected Button btnFtp;
        readonly OutwardTransRepo outRepo = new OutwardTransRepo();

        protected SendByFtp()
        {
            // Both repositories share outRepo's DB object.
            logRepo = new LogRepository { DB = outRepo.DB };
            branchRepository = new BranchRepo { DB = outRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                LoadFileCount();
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void LoadFileCount()
        { 
            // Counts only .xml files directly inside OutwardPath, which is the same pattern Send
            // All uploads.
            lbXmlCount.Text = Directory.GetFiles(Settings.OutwardPath, "*.xml").Length.ToString() + " Outward Files";
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            LoadFileCount();
        }

        protected void btnFtp_Click(object sender, EventArgs e)
        {
            string msg;

            // The returned connection is discarded here; only the message is shown.
            DALUtilities.TestFtp(Path.Combine(Settings.Ip, Settings.OutFtp), Settings.Name, Settings.Pass, out msg);
            ShowMessage(true, msg);
        }

        protected void btnSendAll_Click(object sender, EventArgs e)
        {
            string msg;
            var ftp = DALUtilities.TestFtp(Path.Combine(Settings.Ip, Settings.OutFtp), Settings.Name, Settings.Pass, out msg);

            // A null result means the test failed, and msg holds the reason.
            if (ftp == null)
            {
                ShowMessage(true, msg);
                return;
            }

            var files = Directory.GetFiles(Settings.OutwardPath, "*.xml");
            int succeeded = 0, failed = 0;
            foreach (var file in files)
            {
                if (!FileUtil.UploadFile(ftp, Path.GetFileName(file), out msg))
                    failed++;
                else
                    succeeded++;
            }

            // Each file counts once, so five files with one failed upload report Sent:4 Failed:1.
            ShowMessage(true, string.Format("Sent:{0} Failed:{1}", succeeded, failed));
        }
    }
}

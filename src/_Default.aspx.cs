/*
 * Sends every request for the default page straight to the login page. The nested sms type only
 * holds five message fields as plain properties.
 */
using System;

namespace RtgsWeb
{
    /// <summary>
    /// Summary description for _Default.
    /// </summary>
    public class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("~/Login.aspx");
        }

        public class sms
        {
            public int localid { get; set; }

            public int globalid { get; set; }

            public int opid { get; set; }

            public string recvr { get; set; }

            public string text { get; set; }
        }
    }
}

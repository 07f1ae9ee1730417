namespace Core.Utilities
{
    using System;
    using System.IO;
    using System.Net;

    /// <summary>Uploads files to one FTP folder (made by DALUtilities.TestFtp).</summary>
    public class FtpHelper
    {
        private readonly string user;
        private readonly string pass;

        /// <summary>
        /// folder is "host[:port]/path" (either slash; the ftp:// scheme may be given or not).
        /// </summary>
        public FtpHelper(string folder, string user, string pass)
        {
            var url = folder.Replace('\\', '/').TrimEnd('/');
            if (!url.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
            {
                url = "ftp://" + url;
            }
            Url = url + "/";
            this.user = user;
            this.pass = pass;
        }

        public string Url { get; private set; }

        private FtpWebRequest NewRequest(string url, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Credentials = new NetworkCredential(user, pass);
            request.UsePassive = true;
            request.UseBinary = true;
            request.KeepAlive = false;
            return request;
        }

        /// <summary>Lists the folder; throws when it cannot be reached.</summary>
        internal void ListDirectory()
        {
            // The listing text is read and discarded; only whether the request succeeds matters.
            using (var response = (FtpWebResponse)NewRequest(Url, WebRequestMethods.Ftp.ListDirectory).GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                reader.ReadToEnd();
            }
        }

        /// <summary>Uploads the file into the folder under its own name; false on any failure.</summary>
        public bool UploadFile(FileInfo file)
        {
            try
            {
                var request = NewRequest(Url + file.Name, WebRequestMethods.Ftp.UploadFile);
                // The request stream is closed by the end of this block, before GetResponse is
                // called to finish the upload.
                using (var source = file.OpenRead())
                using (var target = request.GetRequestStream())
                {
                    source.CopyTo(target);
                }
                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    // A status of ClosingData (226) or FileActionOK (250) counts as success; any
                    // other status returns false without a log entry.
                    return response.StatusCode == FtpStatusCode.ClosingData
                           || response.StatusCode == FtpStatusCode.FileActionOK;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("FTP upload failed: " + file.Name + " " + ex.FullMessage());
                return false;
            }
        }
    }
}

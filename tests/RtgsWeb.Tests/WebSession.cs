/*
 * Acts as a small browser over HTTP for the site tests. Get, Post, PostBack and Upload all end in
 * Send, which follows redirects, stores the reply as Html, Url, Body and Headers, and throws on a
 * server error. The three posting methods first rebuild the form from the last Html with
 * FormFields, so a page must be fetched before it can be posted. They post to Url, the address of
 * the last reply, and NameOf maps a control ID to its full field name by searching that same Html.
 * Each instance keeps its own cookies, so two instances are two separate sessions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// A browser for the tests: keeps the session cookie, and posts a WebForms page back with its hidden
    /// fields and current input values, controls named by their ID (the naming container prefix is found).
    /// The site is the one run.sh starts.
    /// </summary>
    public class WebSession
    {
        /// <summary>
        /// Relative paths are appended to this; Send uses paths that start with http as they are.
        /// </summary>
        public const string Site = "http://127.0.0.1:8080";

        /// <summary>
        /// Shared by every request of this instance, so the session cookie set at sign-in is sent
        /// on later requests.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();

        public string Html { get; private set; }

        public string Url { get; private set; }

        /// <summary>The last reply's bytes and headers (for downloads).</summary>
        public byte[] Body { get; private set; }

        public WebHeaderCollection Headers { get; private set; }

        public string Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>Posts the last page back: its fields, then the given values; button is the ID of the button.</summary>
        public string Post(string button, params (string Id, string Value)[] values)
        {
            var fields = FormFields();
            foreach (var (id, value) in values)
            {
                // Given values overwrite what the page held; an ID with no matching name is sent
                // under the ID itself.
                fields[NameOf(id)] = value;
            }
            if (button != null)
            {
                // FormFields leaves out submit buttons, so only the clicked one is sent, with its
                // ID as value; WebForms raises Click for the button whose name is in the post.
                // Passing null posts with no button.
                fields[NameOf(button)] = button;
            }
            return Send(Url, fields);
        }

        /// <summary>Raises a server event (a LinkButton, a GridView command, an AutoPostBack list) on the last page.</summary>
        public string PostBack(string target, string argument, params (string Id, string Value)[] values)
        {
            var fields = FormFields();
            foreach (var (id, value) in values)
            {
                fields[NameOf(id)] = value;
            }
            // A target containing $ is taken as a full field name; otherwise the ID is resolved as
            // in Post.
            fields["__EVENTTARGET"] = target.Contains("$") ? target : NameOf(target);
            fields["__EVENTARGUMENT"] = argument ?? string.Empty;
            return Send(Url, fields);
        }

        /// <summary>Posts the last page back as multipart/form-data with a file in the FileUpload fileId.</summary>
        public string Upload(string button, string fileId, string fileName, byte[] content)
        {
            var fields = FormFields();
            // The button name is added like any other field, so it goes out before the file part.
            fields[NameOf(button)] = button;
            var boundary = "----RtgsWebTests" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            void Write(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
            foreach (var f in fields)
            {
                // Every form field becomes its own part; values are written as UTF-8 text without
                // escaping.
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
            }
            // The file part comes last, with the file's bytes written raw after its headers.
            Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + NameOf(fileId) + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/vnd.ms-excel\r\n\r\n");
            body.Write(content, 0, content.Length);
            // The CRLF ends the file bytes, and the closing boundary carries two trailing dashes.
            Write("\r\n--" + boundary + "--\r\n");
            // raw is passed, so Send posts this body unchanged with the boundary in the content
            // type.
            return Send(Url, null, "multipart/form-data; boundary=" + boundary, body.ToArray());
        }

        /// <summary>The full name of the form field whose ID is id (e.g. ctl00$MainContent$txtUser).</summary>
        public string NameOf(string id)
        {
            // Matches a name attribute equal to id or ending in $id, and the first such name on
            // the page wins. For example, txtUser matches name="ctl00$MainContent$txtUser"; with
            // no match the ID is returned unchanged.
            var m = Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + "|" + Regex.Escape(id) + ")\"");
            return m.Success ? m.Groups[1].Value : id;
        }

        public bool Has(string text)
        {
            // A case-insensitive substring search over the raw HTML, so text is matched as encoded
            // in the page; it returns false before any request.
            return Html != null && Html.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Whether a grid row holds the item: its hidden id field, not any other field of the same value.</summary>
        public bool Lists(long id)
        {
            // The value must sit in the same tag as a name ending in $hdEdrOutId, and the closing
            // quote keeps id 42 from matching 420.
            return Html != null && Regex.IsMatch(Html, "\\$hdEdrOutId\"[^>]*value=\"" + id + "\"");
        }

        private Dictionary<string, string> FormFields()
        {
            var fields = new Dictionary<string, string>();
            // Keeps only fields a browser would submit: unnamed inputs, buttons, image inputs and
            // file inputs are dropped, and checkboxes and radios count only when checked.
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                var tag = input.Value;
                var name = Attr(tag, "name");
                // An input with no type attribute is treated as a text box.
                var type = (Attr(tag, "type") ?? "text").ToLowerInvariant();
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(tag, "\\schecked", RegexOptions.IgnoreCase)) continue;
                // A checked checkbox with no value posts "on"; values are HTML-decoded because the
                // page encodes them. A later field with the same name replaces an earlier one.
                fields[name] = WebUtility.HtmlDecode(Attr(tag, "value") ?? (type == "checkbox" ? "on" : string.Empty));
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[2].Value, "<option([^>]*)>", RegexOptions.IgnoreCase).Cast<Match>().ToList();
                // Takes the option marked selected, or else the first, as a single select does by
                // default; a select with no options is left out.
                var chosen = options.FirstOrDefault(o => o.Groups[1].Value.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null) fields[select.Groups[1].Value] = WebUtility.HtmlDecode(Attr(chosen.Value, "value") ?? string.Empty);
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The line break right after the opening tag is not part of the value, so it is
                // trimmed.
                fields[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            }
            return fields;
        }

        private static string Attr(string tag, string name)
        {
            // Finds only double-quoted attributes preceded by whitespace; a missing one gives
            // null, which callers turn into their own defaults.
            var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        private string Send(string path, Dictionary<string, string> fields, string contentType = null, byte[] raw = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : Site + path);
            request.CookieContainer = _cookies;
            // Redirects are followed, so Url ends on the final page; the sign-in tests check their
            // landing page through this.
            request.AllowAutoRedirect = true;
            // Two minutes, in milliseconds.
            request.Timeout = 120000;
            // A raw body takes precedence over fields; with neither, the request is a GET.
            if (raw != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                using (var stream = request.GetRequestStream()) stream.Write(raw, 0, raw.Length);
            }
            else if (fields != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Keys and values are percent-escaped, and a null value is sent empty.
                var body = Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? string.Empty))));
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; }
            using (response)
            using (var content = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(content);
                // Kept as bytes for downloads and read again as text below.
                Body = content.ToArray();
                Headers = response.Headers;
                // StreamReader decodes as UTF-8 unless the body starts with a byte order mark.
                var reader = new StreamReader(new MemoryStream(Body));
                Url = response.ResponseUri.ToString();
                Html = reader.ReadToEnd();
                // Html and Url are already set before this throws, and the message carries the
                // page title.
                if ((int)response.StatusCode >= 500)
                {
                    throw new Exception("Server error at " + Url + ": " + Regex.Match(Html, "<title>(.*?)</title>", RegexOptions.Singleline).Groups[1].Value);
                }
            }
            return Html;
        }
    }
}

/*
 * Extension helpers for Web Forms pages: reading text boxes, formatting money, parsing dates,
 * typed session and view state access, binding data and enums to list controls, and a one-shot
 * notification. The notification lives in two session entries. SetupNotificationMessage stores a
 * status and text; the next parameterless ShowNotificationMessage puts them into the master page's
 * divMessage and then clears both, so the stored message appears on one later load only.
 */
namespace RtgsWeb.Utilities
{
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Core.DAL.Entities;

    public static class CommonExtensions
    {
        public static string TrimmedText(this TextBox tb)
        {
            return tb.Text.Trim();
        }

        /// <summary>
        /// Convert.ToDecimal and "N" follow the current culture; under en-US, "1234.5" gives
        /// "1,234.50 BDT". A null string converts to 0 and gives "0.00 BDT", while text that does
        /// not parse comes back unchanged and without the currency.
        /// </summary>
        public static string MoneyFormat(this string st, string currency = "BDT")
        {
            try
            {
                return Convert.ToDecimal(st).ToString("N") + " " + currency;
            }
            catch
            {
                return st;
            }
        }

        public static string MoneyFormatWBdt(this string st)
        {
            try
            {
                return Convert.ToDecimal(st).ToString("N");
            }
            catch
            {
                return st;
            }
        }

        public static string MoneyFormat(this decimal dc, string currency = "BDT")
        {
            return dc.ToString("N") + " " + currency;
        }

        public static string EncodedTrimmedText(this TextBox tb)
        {
            return HttpUtility.HtmlEncode(tb.Text.Trim());
        }

        /// <summary>
        /// Underscores become spaces, so a member named A_B gives "A B".
        /// </summary>
        public static string ToWords(this Enum enumObject)
        {
            return enumObject.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// False when the key is absent; otherwise the match is ordinal and case-sensitive, so
        /// "True" does not match "true".
        /// </summary>
        public static bool QueryStringHasKeyValue(this Page page, string key, string value)
        {
            string queryStringValue = page.Request.QueryString[key];
            return (queryStringValue != null && queryStringValue.Equals(value));
        }

        public static void ShowNotificationMessage(this Page page)
        {
            // Nothing is shown unless a status was stored by SetupNotificationMessage.
            if (page.Session["op_status"] == null) return;

            string message_status = (string)page.Session["op_status"];
            string message = (string)page.Session["notify_message"];

            // Shown before clearing; storing null afterwards makes the guard above skip the next
            // load.
            ShowNotificationMessage(page, message_status, message);
            SetupNotificationMessage(page, null, null);
        }

        /// <summary>
        /// Only "true" and "false" set the style and text; any other status leaves the div as it
        /// was, and a null status throws. The master must hold a control with ID divMessage, or the
        /// first access to it throws. The startup script is registered once per request under the
        /// key "notification" and uses jQuery to fade the div out over 10 seconds once the document
        /// is ready.
        /// </summary>
        public static void ShowNotificationMessage(this Page page, string isSuccess, string message)
        {
            HtmlGenericControl divMessage = (HtmlGenericControl)page.Master.FindControl("divMessage");

            if (isSuccess.Equals("true"))
            {
                divMessage.Attributes["class"] = "success_msg";
                divMessage.InnerText = message;
            }
            else if (isSuccess.Equals("false"))
            {
                divMessage.Attributes["class"] = "error_msg";
                divMessage.InnerText = message;
            }

            page.ClientScript.RegisterStartupScript(typeof(Page), "notification", "$(\r\n                        function () {\r\n                            $(\"#" + divMessage.ClientID + "\").fadeOut(10000);\r\n                        }\r\n                    );", true);
        }

        public static void SetupNotificationMessage(this Page page, string status, string message)
        {
            page.Session["op_status"] = status;
            page.Session["notify_message"] = message;
        }

        /// <summary>
        /// A null or empty textField leaves DataTextField as it was; valueField is always applied.
        /// </summary>
        public static void DataBindShortcut(this DropDownList ddl, object dataSource, string textField, string valueField)
        {
            ddl.DataSource = dataSource;
            if (!string.IsNullOrEmpty(textField))
            {
                ddl.DataTextField = textField;
            }
            ddl.DataValueField = valueField;
            ddl.DataBind();
        }

        public static void DataBindShortcut(this GridView gv, object dataSource)
        {
            // A query is read into a list first: Mono's GridView leaves a query's reader (and its connection) open.
            gv.DataSource = dataSource is System.Linq.IQueryable ? System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<object>((System.Collections.IEnumerable)dataSource)) : dataSource;
            gv.DataBind();
        }

        public static void DataBindShortcut(this ListBox lb, object dataSource, string textField, string valueField)
        {
            lb.DataSource = dataSource;
            lb.DataTextField = textField;
            lb.DataValueField = valueField;
            lb.DataBind();
        }

        /// <summary>
        /// A missing key returns default(T), which is 0 for long. A stored value of another type
        /// throws on the cast, for example a boxed int read as long.
        /// </summary>
        public static T Get<T>(this HttpSessionState sessionState, string key)
        {
            if (sessionState[key] != null)
            {
                return (T)sessionState[key];
            }
            return default(T);
        }

        public static T Get<T>(this StateBag viewState, string key)
        {
            if (viewState[key] != null)
            {
                return (T)viewState[key];
            }
            return default(T);
        }

        public static void Set<T>(this HttpSessionState sessionState, string key, T value)
        {
            sessionState[key] = value;
        }

        public static long GetUserId(this HttpSessionState session)
        {
            return Get<long>(session, "user_id");
        }

        /// <summary>
        /// Looks up by value first and by text only when no value matches; when neither matches,
        /// the current selection stays.
        /// </summary>
        public static void DropdownSelect(this DropDownList ddl, string valueField, string textField = null)
        {
            try
            {
                ListItem selectedItem = ddl.Items.FindByValue(valueField);
                if (selectedItem == null)
                {
                    selectedItem = ddl.Items.FindByText(textField);
                }

                if (selectedItem != null)
                {
                    ddl.SelectedIndex = ddl.Items.IndexOf(selectedItem);
                }
            }
            catch
            {
                ddl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Case-insensitive substring test using the current culture's lowercase; a null on either
        /// side throws NullReferenceException.
        /// </summary>
        public static bool containString(this string first, string second)
        {
            return (first.ToLower().Contains(second.ToLower()));
        }

        /// <summary>
        /// The name serves as both text and value. The foreach unboxes each value to int, so an
        /// enum with another underlying type, such as long, throws InvalidCastException.
        /// </summary>
        public static void DataBindWithEnumWithNameOnly<T>(this DropDownList dropdownlist)
        {
            dropdownlist.Items.Clear();
            foreach (int n in Enum.GetValues(typeof(T)))
            {
                string name = Enum.GetName(typeof(T), n);
                dropdownlist.Items.Add(new ListItem(name, name));
            }
        }

        /// <summary>
        /// The text is the member name and the value is its number as a string: a member X = 3
        /// gives text "X" and value "3".
        /// </summary>
        public static void DataBindWithEnum<T>(this DropDownList dropdownlist)
        {
            dropdownlist.Items.Clear();
            foreach (int n in Enum.GetValues(typeof(T)))
            {
                string name = Enum.GetName(typeof(T), n);
                dropdownlist.Items.Add(new ListItem(name, n + ""));
            }
        }

        /// <summary>
        /// The receiver is ignored. Dashes become slashes and the parts are read as day, month and
        /// year; a year below 100 gets 2000 added, so "1-8-12" gives 1 August 2012. Fewer than
        /// three parts, non-numeric parts or an impossible date return DateTime.MinValue.
        /// </summary>
        public static DateTime getDateFromString(this DateTime dt, string date)
        {
            try
            {
                // dd/mm/yy
                string[] full = date.Replace("-", "/").Split('/');   // "1/8/2012"
                int year = Convert.ToInt32(full[2]);

                if (year < 100)
                {
                    full[2] = "" + ((Convert.ToInt32(full[2])) + 2000);
                }

                dt = new DateTime(Convert.ToInt32(full[2]), Convert.ToInt32(full[1]), Convert.ToInt32(full[0]));

                return dt;
            }
            catch
            {
                dt = DateTime.MinValue;
                return dt;
            }
        }

        public static DateTime getDateFromString(this string date)
        {
            try
            {
                string[] full = date.Replace("-", "/").Split('/');
                int year = Convert.ToInt32(full[2]);

                if (year < 100)
                {
                    full[2] = "" + ((Convert.ToInt32(full[2])) + 2000);
                }

                return new DateTime(Convert.ToInt32(full[2]), Convert.ToInt32(full[1]), Convert.ToInt32(full[0]));
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        public static bool IsValidEmail(this string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}

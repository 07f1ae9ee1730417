/*
 * Writes messages through one log4net logger at five levels: info, warning, error, debug and
 * fatal. Each level has three overloads. The one- and two-argument forms pass null for the missing
 * prefix and exception to the three-argument form. That form builds the text with Format, logs it
 * with or without the exception, and returns the formatted text so the caller can reuse the same
 * string.
 */
namespace Core.Utilities
{
    using System;
    using log4net;

    public class Logger
    {
        /// <summary>
        /// Created once for the class, so every entry is logged under the Logger type's name rather
        /// than the calling class's name, and log4net level settings apply to that one name.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(Logger));

        public static string Info(string msg)
        {
            return Info(msg, null, null);
        }

        public static string Info(string msg, string prefix)
        {
            return Info(msg, prefix, null);
        }

        /// <summary>
        /// The returned string holds only the prefix and message; exp is handed to log4net with the
        /// entry and never appears in the return value. Warning, Error, Debug and Fatal follow the
        /// same steps.
        /// </summary>
        public static string Info(string msg, string prefix, Exception exp)
        {
            msg = Format(msg, prefix);
            if (exp == null)
            {
                Log.Info(msg);
            }
            else
            {
                Log.Info(msg, exp);
            }

            return msg;
        }

        public static string Warning(string msg)
        {
            return Warning(msg, null, null);
        }

        public static string Warning(string msg, string prefix)
        {
            return Warning(msg, prefix, null);
        }

        public static string Warning(string msg, string prefix, Exception exp)
        {
            msg = Format(msg, prefix);
            if (exp == null)
            {
                Log.Warn(msg);
            }
            else
            {
                Log.Warn(msg, exp);
            }

            return msg;
        }

        public static string Error(string msg)
        {
            return Error(msg, null, null);
        }

        public static string Error(string msg, string prefix)
        {
            return Error(msg, prefix, null);
        }

        public static string Error(string msg, string prefix, Exception exp)
        {
            msg = Format(msg, prefix);
            if (exp == null)
            {
                Log.Error(msg);
            }
            else
            {
                Log.Error(msg, exp);
            }

            return msg;
        }

        public static string Debug(string msg)
        {
            return Debug(msg, null, null);
        }

        public static string Debug(string msg, string prefix)
        {
            return Debug(msg, prefix, null);
        }

        public static string Debug(string msg, string prefix, Exception exp)
        {
            msg = Format(msg, prefix);
            if (exp == null)
            {
                Log.Debug(msg);
            }
            else
            {
                Log.Debug(msg, exp);
            }

            return msg;
        }

        public static string Fatal(string msg)
        {
            return Fatal(msg, null, null);
        }

        public static string Fatal(string msg, string prefix)
        {
            return Fatal(msg, prefix, null);
        }

        public static string Fatal(string msg, string prefix, Exception exp)
        {
            msg = Format(msg, prefix);
            if (exp == null)
            {
                Log.Fatal(msg);
            }
            else
            {
                Log.Fatal(msg, exp);
            }

            return msg;
        }

        /// <summary>
        /// A non-null prefix is wrapped in angle brackets on its own line above the message: prefix
        /// "Pay" with message "done" gives "&lt;Pay&gt;\ndone". A null prefix leaves the message as
        /// passed.
        /// </summary>
        static string Format(string msg, string prefix)
        {
            if (prefix != null)
            {
                return "<" + prefix + ">" + "\n" + msg;
            }

            return msg;
        }
    }
}

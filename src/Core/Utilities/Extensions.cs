namespace Core.Utilities
{
    using System;
    using System.Linq;
    using Core.DAL.EFTModel;

    public static class Extensions
    {
        /// <summary>At most the first maxLen characters (the whole text when it is shorter).</summary>
        public static string subStringOurs(this string s, int maxLen)
        {
            if (s == null || s.Length <= maxLen) return s;
            return s.Substring(0, maxLen);
        }

        /// <summary>Next value of a named counter, moved on by step.</summary>
        public static long GetSequenceNumber(EFT_NewEntities db, string counterName, int step)
        {
            var counters = db.Set<Sequence>();
            var counter = counters.FirstOrDefault(a => a.Name == counterName);
            if (counter == null)
            {
                counter = new Sequence { Name = counterName, Value = 0 };
                counters.Add(counter);
            }
            counter.Value += step;
            db.SaveChanges();
            return counter.Value;
        }

        /// <summary>The message of the exception followed by those of its inner exceptions.</summary>
        public static string FullMessage(this Exception e)
        {
            var message = e.Message;
            for (var inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                message += " " + inner.Message;
            }
            return message;
        }

        /// <summary>Account number with all but the last 4 characters shown as '*'.</summary>
        public static string MaskAccNo(this string acc)
        {
            if (acc == null || acc.Length <= 4) return acc;
            return new string('*', acc.Length - 4) + acc.Substring(acc.Length - 4);
        }
    }
}

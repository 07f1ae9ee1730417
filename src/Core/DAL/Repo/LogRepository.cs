/*
 * Writes action-log entries and reads them back. AddLog stamps each entry with local time and
 * saves it at once. GetLog filters by whole days, type and user names and returns a list, while
 * GetLogs returns a query that has not yet run.
 */
namespace Core.DAL.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.DAL.EFTModel;
    using Core.Utilities;

    /// <summary>
    /// The action log (table ActionLogs).
    /// </summary>
    public class LogRepository : RepositoryBase
    {
        public void AddLog(string details, ActionType type, string userName)
        {
            Begin();
            try
            {
                DB.ActionLogs.Add(new ActionLog
                {
                    Details = details,
                    ActionType = (int)type,
                    UserName = userName,
                    ActionTime = DateTime.Now
                });
                DB.SaveChanges();
                Done("Logged.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>
        /// Entries from the start of from to the end of to (both days included) of the given users;
        /// actionType -1 means all types.
        /// </summary>
        public List<ActionLog> GetLog(DateTime from, DateTime to, int actionType, List<string> userNames)
        {
            Begin();
            var start = from.Date;
            // The end is exclusive and is the start of the day after to. For example, to = 5 March
            // 14:00 gives an end of 6 March 00:00. On the last representable day, AddDays(1) would
            // overflow, so MaxValue is used instead.
            var end = to.Date < DateTime.MaxValue.Date ? to.Date.AddDays(1) : DateTime.MaxValue;
            // A null list becomes empty, so the Contains filter matches no user and the result is
            // empty.
            var users = userNames ?? new List<string>();
            return DB.ActionLogs
                .Where(a => a.ActionTime >= start && a.ActionTime < end)
                .Where(a => actionType == -1 || a.ActionType == actionType)
                .Where(a => users.Contains(a.UserName))
                .OrderByDescending(a => a.ActionTime)
                .ToList();
        }

        public IQueryable<ActionLog> GetLogs(ActionType type)
        {
            Begin();
            var t = (int)type;
            // Nothing runs until the caller enumerates the query.
            return DB.ActionLogs.Where(a => a.ActionType == t);
        }
    }
}

using System;
using System.IO;
using ExcelLibrary.SpreadSheet;
using System.Linq;
using Core.DAL.EFTModel;
using Microsoft.EntityFrameworkCore;

namespace RtgsWeb.Tests
{
    /// <summary>Data the tests make for themselves in the site's database, through the program's own model.</summary>
    public static class TestData
    {
        /// <summary>An .xls sheet of the given rows, written as the program writes its own (ExcelLibrary).</summary>
        public static byte[] Xls(params object[][] rows)
        {
            var sheet = new Worksheet("Sheet1");
            for (var r = 0; r < rows.Length; r++)
                for (var c = 0; c < rows[r].Length; c++)
                    sheet.Cells[r, c] = new Cell(rows[r][c]);
            var book = new Workbook();
            book.Worksheets.Add(sheet);
            using (var stream = new MemoryStream())
            {
                book.SaveToStream(stream);
                return stream.ToArray();
            }
        }

        private static int _counter;

        /// <summary>A unique name, so that tests never share the rows they change.</summary>
        public static string Unique(string prefix)
        {
            return prefix + DateTime.Now.ToString("HHmmss") + System.Threading.Interlocked.Increment(ref _counter);
        }

        /// <summary>
        /// A new active user with the role, branch, limits and password (Test@1234 or Admin@1234) of a seeded one.
        /// </summary>
        public static string UserLike(string seededUser, Action<UserEFT> change = null)
        {
            using (var db = new EFT_NewEntities())
            {
                var model = db.UserEFTs.Include(a => a.UserLimits).AsNoTracking().First(a => a.Name == seededUser);
                var user = new UserEFT
                {
                    Name = Unique(seededUser), FullName = model.FullName, Code = model.Code, PhoneNo = model.PhoneNo,
                    Password = model.Password, ActivityStatus = 0, LoginAttempt = 0, ExpiresOn = model.ExpiresOn,
                    BranchID = model.BranchID, RoleID = model.RoleID,
                };
                foreach (var limit in model.UserLimits)
                {
                    user.UserLimits.Add(new UserLimit { Currency = limit.Currency, MakerLimit = limit.MakerLimit, CheckerLimit = limit.CheckerLimit, SendLimit = limit.SendLimit });
                }
                change?.Invoke(user);
                db.UserEFTs.Add(user);
                db.SaveChanges();
                return user.Name;
            }
        }
    }
}

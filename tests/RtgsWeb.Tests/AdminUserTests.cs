/*
 * Drives the admin pages of the running site through WebSession by getting pages, posting forms
 * and firing ASP.NET postbacks, then checks both the rendered HTML and the rows read back through
 * UserRepository or the EF context. Every test makes its own users with TestData.UserLike or
 * TestData.Unique, so no two tests act on the same account. Grid actions are reached by scraping
 * the __doPostBack target from the row that holds a given cell text, and role tree pages by the
 * checkbox next to their label. Approvals are made by a different admin copy from the one that
 * changed the user, since the site refuses an admin's own change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// Administration of users, roles, approvals, locked users, the action log and the search, through the
    /// running site, each test signed in as its own copy of the seeded admin.
    /// </summary>
    public class AdminUserTests
    {
        /// <summary>
        /// Signs in as a fresh copy of the seeded admin with the admin password, and hands the
        /// copy's user name back through admin so a test can refer to it later.
        /// </summary>
        private static WebSession SignInAdmin(out string admin)
        {
            admin = TestData.UserLike("admin");
            return SignInTests.SignIn(admin, "Admin@1234");
        }

        /// <summary>
        /// Builds a new repository on every call, so each assert reads the user as currently stored
        /// after the site's last postback.
        /// </summary>
        private static UserEFT Stored(string user)
        {
            return new UserRepository().GetUserByUserName(user);
        }

        /// <summary>The event target of the link linkId in the grid row that shows the cell text.</summary>
        private static string RowLink(WebSession web, string text, string linkId)
        {
            // Non-greedy and Singleline so each match is exactly one table row even when the row
            // spans lines; First throws when no row has the text as a whole cell value between >
            // and <.
            var row = Regex.Matches(web.Html, "<tr.*?</tr>", RegexOptions.Singleline).Cast<Match>()
                .First(m => m.Value.Contains(">" + text + "<")).Value;
            // The postback target is the first, HTML-escaped argument of __doPostBack, so for
            // linkId lbApprove it captures the control name from after &#39; up to and including
            // lbApprove, with no & inside; the result is empty if the row has no such link.
            return Regex.Match(row, "__doPostBack\\(&#39;([^&]*" + linkId + ")&#39;").Groups[1].Value;
        }

        /// <summary>The checkbox of the page named pageName in the RoleManagement tree.</summary>
        private static string PageBox(WebSession web, string pageName)
        {
            // Finds the checkbox input whose following span label is exactly pageName and returns
            // its name attribute, which callers post with the value on to tick that page; an
            // unmatched label gives an empty name.
            return Regex.Match(web.Html, "name=\"([^\"]+)\" type=\"checkbox\"[^>]*/><span[^>]*>" + Regex.Escape(pageName) + "<").Groups[1].Value;
        }

        /// <summary>
        /// Uses a separate admin copy, lists the pending users with ButtonGetUser and clicks the
        /// row's approve link; the returned session holds the page that shows the outcome.
        /// </summary>
        private static WebSession Approve(string user)
        {
            var web = SignInAdmin(out _);
            web.Get("/Admin/UserApprove.aspx");
            web.Post("ButtonGetUser");
            web.PostBack(RowLink(web, user, "lbApprove"), "");
            return web;
        }

        [Fact]
        public void CreatedUserIsListedAndAfterApprovalMustChangeThePassword()
        {
            var user = TestData.Unique("nu");
            var web = SignInAdmin(out _);
            web.Get("/Admin/User.aspx");

            // The new user is posted with role 2, branch 1 and a BDT make limit; after saving it
            // is listed in the grid and stored with status 2.
            web.Post("btnAddUser", ("TextBoxName", user), ("txtFullName", "New " + user), ("txtCode", "E" + user),
                ("ddlRole", "2"), ("DropDownListBranch", "1"), ("txtMakeLimitBdt", "5000"));

            Assert.True(web.Has(user + " user created / updated."));
            Assert.True(web.Has(">" + user + "<"));
            Assert.Equal(2, Stored(user).ActivityStatus);

            // A different admin copy approves, which moves the stored status from 2 to 3.
            Assert.True(Approve(user).Has("User Approved Successfully."));
            Assert.Equal(3, Stored(user).ActivityStatus);
            // The approved user signs in with the first password and is redirected to the password
            // change page instead of a home page.
            Assert.EndsWith("/ChPass.aspx", SignInTests.SignIn(user, Constants.FirstPassword).Url);
        }

        [Fact]
        public void ApprovalIsWrittenToTheActionLog()
        {
            // ModifiedBy holds a name:id pair that is not the approving admin copy, so the site
            // lets the approval through.
            var user = TestData.UserLike("maker170", u => { u.ActivityStatus = 2; u.ModifiedBy = "admin055:6"; });

            Assert.True(Approve(user).Has("User Approved Successfully."));
            using (var db = new EFT_NewEntities())
                Assert.True(db.ActionLogs.Any(a => a.ActionType == (int)ActionType.UserVerified && a.Details.StartsWith("UserName:" + user + ",")));
        }

        [Fact]
        public void EditedUserShowsTheUpdateLogAndIsActiveAfterApproval()
        {
            var code = TestData.Unique("C");
            var user = TestData.UserLike("maker170", u => u.Code = code);
            var web = SignInAdmin(out _);
            web.Get("/Admin/User.aspx");
            // Searching by the unique code keeps the grid to this user, whose row is then selected
            // to load it into the edit form.
            web.Post("ButtonGetUser", ("tbCode", code));
            web.PostBack(RowLink(web, user, "lbSelect"), "");

            // Saving the edited full name leaves the stored status at 4 until someone else
            // approves it.
            web.Post("btnAddUser", ("txtFullName", "Edited " + code));
            Assert.True(web.Has(user + " user created / updated."));
            Assert.Equal(4, Stored(user).ActivityStatus);

            var approver = SignInAdmin(out _);
            approver.Get("/Admin/UserApprove.aspx");
            approver.Post("ButtonGetUser");
            // The details view shows the pending change as old -&gt;new, so the escaped arrow
            // directly before the new full name proves the update log is listed.
            approver.PostBack(RowLink(approver, user, "lbDetails"), "");
            Assert.True(approver.Has("-&gt;Edited " + code));

            approver.PostBack(RowLink(approver, user, "lbApprove"), "");
            // Approving an edit sets the status to 0, and the user then signs in straight to
            // BranchHome without being sent to change the password.
            Assert.Equal(0, Stored(user).ActivityStatus);
            Assert.EndsWith("/BranchHome.aspx", SignInTests.SignIn(user).Url);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NoOneApprovesTheirOwnChangeOrAnUnmodifiedUser(bool ownChange)
        {
            var web = SignInAdmin(out var admin);
            // For ownChange the user is marked as modified by this very admin in the name:id form
            // used by ModifiedBy; otherwise ModifiedBy stays null, the unmodified case.
            var by = ownChange ? admin + ":" + Stored(admin).UserID : null;
            var user = TestData.UserLike("maker170", u => { u.ActivityStatus = 4; u.ModifiedBy = by; });
            web.Get("/Admin/UserApprove.aspx");
            web.Post("ButtonGetUser");

            web.PostBack(RowLink(web, user, "lbApprove"), "");

            // Both cases are refused with the same message, and the stored status stays at 4.
            Assert.True(web.Has("You can not authorize this user."));
            Assert.Equal(4, Stored(user).ActivityStatus);
        }

        [Fact]
        public void ResetPasswordGivesTheFirstPasswordPendingApproval()
        {
            var user = TestData.UserLike("maker170");
            var web = SignInAdmin(out _);
            web.Get("/Admin/User.aspx");

            // Only the user name is posted; the reset stores the first password and the
            // PasswordReset status.
            web.Post("btnResetPassword", ("TextBoxName", user));

            Assert.True(web.Has("Password Successfully Reset."));
            var stored = Stored(user);
            Assert.Equal((int)UserStatus.PasswordReset, stored.ActivityStatus);
            // CompareBytes checks the stored password bytes against the bytes GetPasswordByteArray
            // derives from the first password.
            Assert.True(DALUtilities.CompareBytes(Constants.FirstPassword.GetPasswordByteArray(), stored.Password));
        }

        [Fact]
        public void LockedUserIsUnlockedFromTheUserPage()
        {
            var code = TestData.Unique("L");
            // LoginAttempt 3 makes this copy a locked user; reaching BranchHome at the end shows
            // the unlock took effect.
            var user = TestData.UserLike("maker170", u => { u.Code = code; u.LoginAttempt = 3; });
            var web = SignInAdmin(out _);
            web.Get("/Admin/User.aspx");
            web.Post("ButtonGetUser", ("tbCode", code));
            web.PostBack(RowLink(web, user, "lbSelect"), "");

            web.Post("brnUnlock");

            Assert.True(web.Has("User unlocked successfully."));
            Assert.EndsWith("/BranchHome.aspx", SignInTests.SignIn(user).Url);
        }

        [Fact]
        public void LockedUserIsFoundAndUnlocked()
        {
            var fullName = TestData.Unique("Locked");
            // The page shows the found user as its full name followed by " of ", which the unique
            // full name makes unambiguous.
            var user = TestData.UserLike("maker170", u => { u.FullName = fullName; u.LoginAttempt = 3; });
            var web = SignInAdmin(out _);
            web.Get("/Admin/UserLockedManag.aspx");
            web.Post("ButtonGetUser", ("tbUserName", user));
            Assert.True(web.Has(fullName + " of "));

            web.Post("btnUnlock");

            Assert.True(web.Has("Successfully unlocked"));
            Assert.EndsWith("/BranchHome.aspx", SignInTests.SignIn(user).Url);
        }

        [Fact]
        public void UserReportShowsTheUsersOfTheBranch()
        {
            var web = SignInAdmin(out _);
            web.Get("/Admin/User.aspx");

            web.Post("ButtonUserReport", ("ddlBranchReport", "1"));

            Assert.True(web.Has("User List"));
            // checker170 must appear as a whole cell in the branch 1 report.
            Assert.True(web.Has(">checker170<"));
        }

        [Fact]
        public void RolePagesSavedAreEnforcedByTheAccessCheck()
        {
            var role = TestData.Unique("Role");
            var web = SignInAdmin(out _);
            web.Get("/Admin/RoleManagement.aspx");
            // A postback on ddlRole with 0 reloads the page before the new role is entered, and
            // the checkbox names are read from that reloaded HTML.
            web.PostBack("ddlRole", "", ("ddlRole", "0"));
            // Only Branch Dashboard and Branch Messages are ticked, with BranchHome.aspx as the
            // role's home page.
            web.Post("btnAdd", ("txtRoleName", role), ("ddlHomePage", "BranchHome.aspx"),
                (PageBox(web, "Branch Dashboard"), "on"), (PageBox(web, "Branch Messages"), "on"));
            Assert.True(web.Has(role + " Role added."));

            var roleId = new UserRepository().GetRoles().Single(r => r.RoleName == role).RoleID;
            var user = TestData.UserLike("maker170", u => u.RoleID = roleId);
            // A user given the new role lands on its home page, opens a page among those granted
            // and is sent to UnAuthorized for About.aspx, which the role lacks.
            var member = SignInTests.SignIn(user);
            Assert.EndsWith("/BranchHome.aspx", member.Url);
            member.Get("/Message/ViewMessage.aspx");
            Assert.EndsWith("/Message/ViewMessage.aspx", member.Url);
            member.Get("/About.aspx");
            Assert.Contains("/UnAuthorized.aspx", member.Url);

            // Reselecting the saved role reloads its pages, and posting btnAdd with Dashboard
            // ticked as well updates the role instead of adding one.
            web.PostBack("ddlRole", "", ("ddlRole", roleId.ToString()));
            web.Post("btnAdd", (PageBox(web, "Dashboard"), "on"));
            Assert.True(web.Has(role + " Role updated."));

            // A new sign-in is made before checking that About.aspx now opens.
            member = SignInTests.SignIn(user);
            member.Get("/About.aspx");
            Assert.EndsWith("/About.aspx", member.Url);
        }

        [Fact]
        public void ActionLogFilterReturnsTheSignIn()
        {
            var web = SignInAdmin(out var admin);
            web.Get("/Admin/ActionLogPage.aspx");
            // The branch is chosen by postback first, using the admin copy's own branch, before
            // the user and action type filters are posted.
            web.PostBack("ddlBranch", "", ("ddlBranch", Stored(admin).BranchID.ToString()));

            web.Post("btnGenReport", ("ddlUser", admin), ("ddlType", ((int)ActionType.Login).ToString()));

            // Exactly one entry is expected, as the fresh admin copy has signed in once in this
            // test.
            Assert.True(web.Has("1 Entries Found."));
            Assert.True(web.Has("Logged In"));
        }

        [Fact]
        public void SearchFindsInwardItemsPaged()
        {
            var sender = TestData.Unique("Sender");
            using (var db = new EFT_NewEntities())
            {
                // Twenty-one rows are one more than the 20 the first grid page is expected to
                // show, so page 2 holds exactly one.
                for (var i = 0; i < 21; i++)
                {
                    db.EdrIns.Add(new EdrIn
                    {
                        TransactionId = sender + "T" + i, ItemType = (int)ItemType.Inward, Status = (int)InItemStatus.Completed, Amount = 100 + i, Currency = "BDT",
                        CreationDate = DateTime.Now, SettlementDate = DateTime.Now, SenderName = sender, SenderAccount = "1100000001",
                        ReceiverName = "Receiver", ReceiverAccount = "2200000002", OtherRtNo = "055270009", OwnBranch = 1,
                    });
                }
                db.SaveChanges();
            }
            var web = SignInAdmin(out _);
            web.Get("/Admin/Search.aspx");

            web.Post("BtnSearch", ("ddlType", "10"), ("tbSendName", sender));
            Assert.True(web.Has("21 items found."));
            // Counts transaction id cells, which all start with the unique sender name followed by
            // T.
            Assert.Equal(20, Regex.Matches(web.Html, ">" + sender + "T").Count);

            // Finds the grid's postback target and sends Page$2, the GridView paging argument for
            // the second page.
            web.PostBack(Regex.Match(web.Html, "__doPostBack\\(&#39;([^&]*gvItems)&#39;").Groups[1].Value, "Page$2");
            Assert.Single(Regex.Matches(web.Html, ">" + sender + "T"));
        }

        [Fact]
        public void LimitsAreSavedPerCurrencyAndAnUpdateLogsOnlyTheChange()
        {
            var name = TestData.Unique("lim");
            var repo = new UserRepository();
            // Currency at index i gets maker 100+i, checker 200+i and send 300+i, so USD at index
            // 1 gets 101, 201 and 301.
            var limits = new[] { "BDT", "USD", "EUR", "JPY", "GBP" }
                .Select((c, i) => new UserLimitEntity { Currency = c, MakerLimit = 100 + i, CheckerLimit = 200 + i, SendLimit = 300 + i }).ToList();
            var note = "";
            // Called with id 0 to create the user here and with the saved id below to update it;
            // note receives the change text.
            repo.CreateUpdateUserEFT(0, name, "x".GetPasswordByteArray(), 2, 1, "Limits", "", false, "t", 30, limits, "t:0", false,
                (int)EFTUserStatus.Active, "E1", ref note);

            var saved = Stored(name);
            foreach (var l in limits)
            {
                var row = saved.UserLimits.Single(a => a.Currency == l.Currency);
                Assert.Equal((l.MakerLimit, l.CheckerLimit, l.SendLimit), (row.MakerLimit, row.CheckerLimit, row.SendLimit));
            }

            // Only USD's send limit changes, from 301 to 999.
            limits[1].SendLimit = 999;
            new UserRepository().CreateUpdateUserEFT(saved.UserID, name, null, 2, 1, "Limits", "", true, "t", 30, limits, "t:0", false,
                (int)EFTUserStatus.Active, "E1", ref note);

            // The note lists only the changed currency, with all three of its limits: M:101 C:201
            // S:999.
            Assert.Equal("USD Limit M:101 C:201 S:999", note);
            Assert.Equal(999, Stored(name).UserLimits.Single(a => a.Currency == "USD").SendLimit);
        }
    }
}

/*
 * Signs in, signs out and changes passwords on the running site through WebSession, then checks
 * where each reply lands and which message it shows. SignIn is the shared entry point, also used
 * by the report tests. It opens the login form in a fresh session and posts the credentials,
 * leaving the caller to read Url or Html. Most tests sign in as a fresh copy of a seeded user from
 * TestData.UserLike, so lockout counts and status changes touch only that copy.
 */
using System;
using Core.DAL.Repo;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>Sign-in, the access check, password change and sign-out, through the running site.</summary>
    public class SignInTests
    {
        /// <summary>
        /// Test@1234 is the seeded users' password, except admin, whose callers pass Admin@1234.
        /// The session is returned whether or not sign-in succeeded.
        /// </summary>
        public static WebSession SignIn(string user, string password = "Test@1234")
        {
            var web = new WebSession();
            web.Get("/Login.aspx");
            // The GET above is needed: Post builds its form from the login page's fields.
            web.Post("LoginButton", ("UserName", user), ("Password", password));
            return web;
        }

        [Fact]
        public void DefaultSendsToLoginWhichShowsTheBank()
        {
            var web = new WebSession();
            // An anonymous request for Default must be redirected to Login; redirects are
            // followed, so Url is the final address.
            web.Get("/Default.aspx");

            Assert.EndsWith("/Login.aspx", web.Url);
            Assert.True(web.Has("Test Bank Limited"));
        }

        [Fact]
        public void LoginShowsTheNoticeAndTheStopMessage()
        {
            var settings = new Core.DAL.Repo.SettingsRepository();
            try
            {
                // These settings apply to the whole site, so every page load by any test sees them
                // until the finally block clears them.
                settings.SetSettingsValue("EnableNotice", "1");
                settings.SetSettingsValue("Notice", "Clearing closes early today");
                settings.SetSettingsValue("Stop", "1");
                var web = new WebSession();
                web.Get("/Login.aspx");

                Assert.True(web.Has("Clearing closes early today"));
                Assert.True(web.Has("The portal is closed for maintenance."));
            }
            finally
            {
                // Stop and EnableNotice are reset even when an assertion fails, so later tests can
                // still sign in; Notice keeps its text.
                settings.SetSettingsValue("Stop", "0");
                settings.SetSettingsValue("EnableNotice", "0");
            }
        }

        [Fact]
        public void AdminLandsOnTheRoleHomePageWithMenuAndWelcome()
        {
            var web = SignIn("admin", "Admin@1234");

            Assert.EndsWith("/About.aspx", web.Url);
            Assert.True(web.Has("Welcome"));
            Assert.True(web.Has("href=\"/Admin/User.aspx\""));
        }

        [Fact]
        public void WrongPasswordIsCountedAndLocksTheAccount()
        {
            var user = TestData.UserLike("sender055");
            // The copy starts with LoginAttempt 0, so the first wrong password gives only the
            // plain error.
            var web = SignIn(user, "wrong");
            Assert.True(web.Has("Invalid Username/Password."));

            SignIn(user, "wrong");
            SignIn(user, "wrong");
            // After three wrong attempts, even the correct password is refused as locked.
            web = SignIn(user);

            Assert.True(web.Has("Your account is Locked"));
        }

        [Fact]
        public void FirstLoginAndExpiredPasswordGoToChangePassword()
        {
            // ActivityStatus 3 sends the user to the change page; an expiry date in the past sends
            // the user there with t=1.
            Assert.EndsWith("/ChPass.aspx", SignIn(TestData.UserLike("maker055", u => u.ActivityStatus = 3)).Url);
            Assert.EndsWith("/ChPass.aspx?t=1", SignIn(TestData.UserLike("maker055", u => u.ExpiresOn = DateTime.Now.AddDays(-1))).Url);
        }

        [Fact]
        public void PasswordExpiringWithinAWeekIsWarned()
        {
            // Three days left falls within the week, so sign-in goes to the warning page instead
            // of the role home.
            var web = SignIn(TestData.UserLike("maker055", u => u.ExpiresOn = DateTime.Now.AddDays(3)));

            Assert.Contains("/UnAuthorized.aspx?type=PasswordExpiry", web.Url);
        }

        [Fact]
        public void InactiveUserIsRefused()
        {
            var web = SignIn(TestData.UserLike("maker055", u => u.ActivityStatus = 2));

            Assert.True(web.Has("Your account is not active."));
        }

        [Fact]
        public void ASecondSignInEndsTheFirstSession()
        {
            var user = TestData.UserLike("maker170");
            var first = SignIn(user);
            SignIn(user);

            // The first session's cookie must no longer be accepted, so a protected page sends
            // that session back to Login.
            first.Get("/Outward/EditItem170.aspx");

            Assert.Contains("/Login.aspx", first.Url);
        }

        [Fact]
        public void PageOutsideTheRoleIsRefused()
        {
            // The seeded branch170 user signs in with the default password, and the admin page
            // lies outside its role.
            var web = SignIn("branch170");
            web.Get("/Admin/User.aspx");

            Assert.Contains("/UnAuthorized.aspx", web.Url);
        }

        [Fact]
        public void ChangedPasswordReplacesTheOldOne()
        {
            var user = TestData.UserLike("checker055");
            var web = SignIn(user);
            web.Get("/ChPass.aspx");
            // A new password that breaks the policy is refused and the old one stays; the next
            // post runs on that reply page.
            web.Post("ButtonChange", ("TextBoxCurrent", "Test@1234"), ("TextBoxNew1", "weak"), ("TextBoxNew2", "weak"));
            Assert.True(web.Has("Password Policy Violated"));

            web.Post("ButtonChange", ("TextBoxCurrent", "Test@1234"), ("TextBoxNew1", "Better#5678"), ("TextBoxNew2", "Better#5678"));

            Assert.True(web.Has("Successful. Please login now."));
            // The old password must now fail, and the new one must get past Login.
            Assert.True(SignIn(user).Has("Invalid Username/Password."));
            Assert.DoesNotContain("/Login.aspx", SignIn(user, "Better#5678").Url);
        }

        /// <summary>A user's own change activates only a user that sign-in sends to change it (status 3).</summary>
        [Theory]
        [InlineData(3, 0, 0)]
        [InlineData(2, 0, 2)]
        [InlineData(0, 3, 0)]
        public void OwnPasswordChangeKeepsAWaitingOrLockedUserOut(int status, int attempts, int statusAfter)
        {
            var user = TestData.UserLike("maker055", u => { u.ActivityStatus = status; u.LoginAttempt = attempts; });
            var web = new WebSession();
            // There is no sign-in first: the change page is reached anonymously and the user is
            // named in txtUserName.
            web.Get("/ChPass.aspx");
            web.Post("ButtonChange", ("txtUserName", user), ("TextBoxCurrent", "Test@1234"), ("TextBoxNew1", "Better#5678"), ("TextBoxNew2", "Better#5678"));

            Assert.True(web.Has("Successful. Please login now."));
            var stored = new UserRepository().GetUserByUserName(user);
            // A null LoginAttempt is read as 0. Status 3 becomes 0, status 2 stays 2, and status 0
            // with 3 attempts keeps both values, so that user stays locked.
            Assert.Equal((statusAfter, attempts), (stored.ActivityStatus, stored.LoginAttempt ?? 0));
            // Only the user waiting at status 3 can sign in with the new password afterwards.
            Assert.Equal(status == 3, !SignIn(user, "Better#5678").Url.EndsWith("/Login.aspx"));
        }

        [Fact]
        public void AccountPagesRegisterSignInAndChangeThePasswordApartFromTheRtgsUsers()
        {
            var name = TestData.Unique("eft");
            var web = new WebSession();
            web.Get("/EFT_Proj/Account/Register.aspx");
            web.Post("StepNextButtonButton", ("UserName", name), ("Password", "first1"), ("ConfirmPassword", "first1"), ("Email", name + "@example.com"));
            // The registered name must not appear in the user table that UserRepository reads.
            Assert.Null(new UserRepository().GetUserByUserName(name));

            web = new WebSession();
            web.Get("/EFT_Proj/Account/Login.aspx");
            web.Post("LoginButton", ("UserName", name), ("Password", "wrong1"));
            Assert.True(web.Has("Your login attempt was not successful"));
            // This post runs on the failed login's reply, which holds the login form again.
            web.Post("LoginButton", ("UserName", name), ("Password", "first1"));
            web.Get("/EFT_Proj/Account/ChangePassword.aspx");
            web.Post("ChangePasswordPushButton", ("CurrentPassword", "first1"), ("NewPassword", "second2"), ("ConfirmNewPassword", "second2"));
            // The change control's continue button leads to the success page.
            web.Post("ContinuePushButton");

            Assert.EndsWith("/EFT_Proj/Account/ChangePasswordSuccess.aspx", web.Url);
        }

        [Fact]
        public void SignOutDropsTheSession()
        {
            var web = SignIn("maker170");
            // Logout redirects to Login, and the same cookie no longer opens a protected page.
            web.Get("/Logout.aspx");
            Assert.EndsWith("/Login.aspx", web.Url);

            web.Get("/Outward/EditItem170.aspx");
            Assert.Contains("/Login.aspx", web.Url);
        }

        [Fact]
        public void SignTestPageSignsWithTheOwnCertificate()
        {
            var web = new WebSession();
            web.Get("/Test/Sign.aspx");

            // Anonymous access is enough; the label's exact text is matched as a regular
            // expression against the raw HTML.
            Assert.Matches("id=\"label\">256<", web.Html);
        }

        [Theory]
        [InlineData("/UnAuthorized.aspx")]
        [InlineData("/Help/Help.aspx")]
        [InlineData("/EFT_Proj/Account/Login.aspx")]
        [InlineData("/EFT_Proj/Account/Register.aspx")]
        [InlineData("/EFT_Proj/Account/ChangePassword.aspx")]
        [InlineData("/EFT_Proj/Account/ChangePasswordSuccess.aspx")]
        public void PlainPagesOpen(string path)
        {
            var web = SignIn("admin", "Admin@1234");
            // There is no assertion: the test fails only if Send throws, which it does for a reply
            // with status 500 or above.
            web.Get(path);
        }
    }
}

using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>Sign-in, the access check, password change and sign-out, through the running site.</summary>
    public class SignInTests
    {
        public static WebSession SignIn(string user, string password = "Test@1234")
        {
            var web = new WebSession();
            web.Get("/Login.aspx");
            web.Post("LoginButton", ("UserName", user), ("Password", password));
            return web;
        }

        [Fact]
        public void DefaultSendsToLoginWhichShowsTheBank()
        {
            var web = new WebSession();
            web.Get("/Default.aspx");

            Assert.EndsWith("/Login.aspx", web.Url);
            Assert.True(web.Has("Test Bank Limited"));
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
            var web = SignIn(user, "wrong");
            Assert.True(web.Has("Invalid Username/Password."));

            SignIn(user, "wrong");
            SignIn(user, "wrong");
            web = SignIn(user);

            Assert.True(web.Has("Your account is Locked"));
        }

        [Fact]
        public void PageOutsideTheRoleIsRefused()
        {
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
            web.Post("ButtonChange", ("TextBoxCurrent", "Test@1234"), ("TextBoxNew1", "weak"), ("TextBoxNew2", "weak"));
            Assert.True(web.Has("Password Policy Violated"));

            web.Post("ButtonChange", ("TextBoxCurrent", "Test@1234"), ("TextBoxNew1", "Better#5678"), ("TextBoxNew2", "Better#5678"));

            Assert.True(web.Has("Successful. Please login now."));
            Assert.True(SignIn(user).Has("Invalid Username/Password."));
            Assert.DoesNotContain("/Login.aspx", SignIn(user, "Better#5678").Url);
        }

        [Fact]
        public void SignOutDropsTheSession()
        {
            var web = SignIn("maker170");
            web.Get("/Logout.aspx");
            Assert.EndsWith("/Login.aspx", web.Url);

            web.Get("/Outward/EditItem170.aspx");
            Assert.Contains("/Login.aspx", web.Url);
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
            web.Get(path);
        }
    }
}

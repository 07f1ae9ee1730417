/*
 * The tests call UserRepository and PasswordPolicy directly, with no web session; only the first
 * reads and changes a stored user.
 */
using System.Collections.Generic;
using Core.DAL.Repo;
using Core.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>The rules behind sign-in: attempt counting, the page access check and the password policy.</summary>
    public class AccessRuleTests
    {
        [Fact]
        public void WrongPasswordsAreCountedAndAGoodOneResetsTheCount()
        {
            var name = TestData.UserLike("maker170");
            var repo = new UserRepository();
            // CheckLogin takes the count by reference, and the asserts expect one more for each
            // wrong password while the limit of 3 is not reached.
            int attempts = 0;

            Assert.Null(repo.CheckLogin(name, "wrong", 3, ref attempts));
            Assert.Null(repo.CheckLogin(name, "wrong", 3, ref attempts));
            Assert.Equal(2, attempts);

            // The right password still signs in after two failures, and the stored count, with
            // null read as 0, is expected back at 0.
            Assert.NotNull(repo.CheckLogin(name, "Test@1234", 3, ref attempts));
            Assert.Equal(0, repo.GetUserByUserName(name).LoginAttempt ?? 0);
        }

        [Theory]
        [InlineData("/SendItem170.aspx", true)]
        [InlineData("/senditem170.aspx", true)]
        [InlineData("/User.aspx", false)]
        public void AccessFollowsTheRolePageList(string page, bool allowed)
        {
            // The expected results have the check match the page name at the end of a listed path,
            // ignoring case.
            var pages = new List<string> { "/About.aspx", "/Outward/SendItem170.aspx" };

            Assert.Equal(allowed, new UserRepository().CheckAccess(pages, page));
        }

        [Fact]
        public void NoPageListMeansNoAccess()
        {
            Assert.False(new UserRepository().CheckAccess(null, "/About.aspx"));
        }

        [Theory]
        [InlineData("Abcdef1#", true)]
        [InlineData("Abcde1#", false)]
        [InlineData("abcdef1#", false)]
        [InlineData("ABCDEF1#", false)]
        [InlineData("Abcdefg#", false)]
        [InlineData("Abcdefg1", false)]
        public void PasswordPolicyNeedsEveryKindOfCharacter(string password, bool valid)
        {
            // Each refused password lacks one thing the accepted one has: an eighth character, a
            // capital, a small letter, a digit or a symbol.
            Assert.Equal(valid, new PasswordPolicy(8, 1, 1, 1, 1).IsValid(password));
        }
    }
}

using System.Threading.Tasks;
using IxroVio.Data;
using Xunit;

namespace IxroVio.Tests
{
    // The start's sign-in (App → DataReader.SignIn, MainWindow → DataReader.SetCompany), as ServerFixture runs it.
    [Collection("server")]
    public class SignInTests
    {
        private readonly ServerFixture server;

        public SignInTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void SessionPointsAtTheCompanyServer()
        {
            var s = SessionInfo.Instance;
            Assert.Equal("admin", s.login);
            Assert.True(s.user_id > 0);
            Assert.NotEqual("", s.XUSERToken);
            Assert.Equal(s.companies[0].company_id, s.company_id);
            Assert.Equal(s.companies[0].userRoles, s.roles);
            Assert.Equal(s.companies[0].XSERVERToken, s.GetServerToken(0));
            Assert.Equal($"http://127.0.0.1:{server.Port}", DefaultData.Instance.URI);
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            Assert.Equal("Wrong login or password", await DataReader.SignIn("admin", "wrong"));
        }
    }
}

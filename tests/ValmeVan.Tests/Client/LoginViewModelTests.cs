using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ViewModel;
using Xunit;

namespace ValmeVan.Tests.Client
{
    /// <summary>
    /// The login window's view model against the local database: the check of login and password (Authenticate, which the
    /// login command runs after the database updates). The command itself starts from the WPF window and
    /// shows its result through App.WndManager, so it is not driven here.
    /// </summary>
    public class LoginViewModelTests
    {
        public LoginViewModelTests()
        {
            TestDatabase.EnsureCreated();
            ProgramContext.CurrentUser = null;
        }

        [Fact]
        public void AdminWithRightPasswordIsLoggedIn()
        {
            var login = InjectionKernelHelper.Get<LoginViewModel>();
            login.Login = "admin";

            Assert.True(login.Authenticate("1"));

            Assert.Null(login.ErrorMessage);
            Assert.Equal("admin", ProgramContext.CurrentUser.login);
            Assert.Equal(ProgramContext.CurrentUser.ProgramType, ProgramContext.ProgramType);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var login = InjectionKernelHelper.Get<LoginViewModel>();
            login.Login = "admin";

            Assert.False(login.Authenticate("2"));

            Assert.Equal("Неверное имя пользователя или пароль", login.ErrorMessage);
            Assert.Null(ProgramContext.CurrentUser);
        }
    }
}

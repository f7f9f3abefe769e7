using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Infrastructure;
using ValmeVan.Presentation.ViewModel;
using Xunit;

namespace ValmeVan.Tests.Client
{
    /// <summary>
    /// The login window's view model against the local database: the check of login and password (Authenticate, which the
    /// login command runs after the database updates). The command itself starts from the WPF window and
    /// shows its result through App.WndManager, so it is not driven here.
    /// </summary>
    public class LoginViewModelTests : System.IDisposable
    {
        public LoginViewModelTests()
        {
            TestDatabase.EnsureCreated();
            ProgramContext.CurrentUser = null;
            KeyAlg.SetFingerPrint(null);
            // контракты клиента из App.config под Mono (ClientServicesTests): без службы вход обращается к ней и не находит её
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ClientServicesTests).TypeHandle);
        }

        public void Dispose()
        {
            // вход обращается к службе лицензий: под Mono канал оставляет на потоке свою транзакцию (см. ClientServicesTests)
            System.Transactions.Transaction.Current = null;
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
            // служба лицензий не запущена: отпечатка сервера нет, вход всё равно выполнен
            Assert.True(string.IsNullOrEmpty(KeyAlg.Fingerprint));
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

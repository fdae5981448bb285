/*
 * Checks the app's first page: a bare Phone shows the login page with its view model, and a stored
 * session against a BackendHost makes MainPage the application's main page.
 */
using PelnoRio.Core.ViewModels.UserAuth;
using PelnoRio.UI.Pages.Main;
using PelnoRio.UI.Pages.UserAuth;
using Xunit;

namespace PelnoRio.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutASessionTheLoginPageShows()
        {
            using var phone = new Phone();

            var page = Assert.IsType<LoginPage>(phone.Shown);
            Assert.IsType<LoginViewModel>(page.BindingContext);
        }

        [Fact]
        public void WithAStoredSessionTheMainPageShows()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);

            Assert.IsType<MainPage>(Xamarin.Forms.Application.Current.MainPage);
        }
    }
}

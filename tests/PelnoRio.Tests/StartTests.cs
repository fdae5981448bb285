using PelnoRio.Core.ViewModels.UserAuth;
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
    }
}

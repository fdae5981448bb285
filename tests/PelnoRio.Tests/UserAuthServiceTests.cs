/*
 * Tests sign-in and the revalidation of a saved session through an AppHarness whose fake server
 * answers a login route and a licence route. Start registers both routes. The login route succeeds
 * only for the password "secret", giving anna one domain and every other user two. The licence
 * route lists no app IDs, and the tests show this refuses every sign-in. The tests drive
 * LoginViewModel's command or IUserAuthService directly, then read the harness's shown dialogs,
 * server calls and stored settings. StoreSession writes a session straight into settings for the
 * revalidation test.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross.Commands;
using Newtonsoft.Json.Linq;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Credentials;
using PelnoRio.Core.Services.UserAuth;
using PelnoRio.Core.ViewModels.UserAuth;
using Seldenor.PasswordAutofill.Core;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// Sign-in through the real classes, joined by App.Initialize, against a server that knows two
    /// users and whose licence part always refuses.
    /// </summary>
    public class UserAuthServiceTests
    {
        /// <summary>
        /// Created once for the class and shared by the login answer and the licence route, so the
        /// licence URL built from the login data matches.
        /// </summary>
        private static readonly Guid UserGuid = Guid.NewGuid();

        private static AppHarness Start()
        {
            var app = new AppHarness();
            app.Server.Routes["auth.example/authentication/login"] = request =>
            {
                var body = JObject.Parse(request.Content.ReadAsStringAsync().Result);
                // anna gets a single domain, so no domain choice is asked; any other user gets
                // two.
                var domains = (string)body["username"] == "anna" ? "[{\"name\":\"Werk1\"}]" : "[{\"name\":\"Werk1\"},{\"name\":\"Werk2\"}]";
                return (string)body["password"] == "secret"
                    ? FakeServer.Json($"{{\"isSuccess\":true,\"data\":{{\"adrNr\":4711,\"guid\":[\"{UserGuid}\"],\"dblibWebSrvcURI\":\"https://ws.example\",\"username\":\"{body["username"]}\",\"domains\":{domains}}}}}")
                    : FakeServer.Json("{\"isSuccess\":false,\"result\":\"Wrong user name or password\"}");
            };
            // The licence path holds adrNr 4711 and the user Guid taken from the login answer.
            app.Server.Routes[$"licenses.example/workspace/4711/{UserGuid}/Licenseinfos"] =
                _ => FakeServer.Json("{\"data\":{\"ignoreAppLicenses\":false,\"appIDs\":[]}}");
            return app;
        }

        private static LoginViewModel LoginPage(AppHarness app) => new LoginViewModel(
            app.Resolve<ILocaleAdapter>(), app.Resolve<IDeviceInfoAdapter>(), app.Resolve<IUserAuthService>(),
            app.Resolve<ISettingsAdapter>(), app.Dialogs, null, null, app.Resolve<IPasswordAutofillAdapter>());

        private static Task SignIn(LoginViewModel page, string login, string password)
        {
            page.Login = login;
            page.Password = password;
            // Awaits the command's task so the assertions see the finished sign-in.
            return ((MvxAsyncCommand)page.LogInCommand).ExecuteAsync();
        }

        [Fact]
        public async Task SignInIsRefusedByTheLicenceAndStoresNoSession()
        {
            using var app = Start();
            var page = LoginPage(app);

            await SignIn(page, "anna", "secret");

            // The licence refusal shows only a generic dialog; the service's own result below
            // carries the licence message.
            Assert.Equal(new[] { "Can't log in" }, app.Dialogs.Shown);
            Assert.False(app.Resolve<IUserAuthService>().IsAuthenticated);
            Assert.Empty(app.Resolve<ISettingsAdapter>().UserId);
            Assert.Contains(app.Server.Calls, call => call.StartsWith("licenses.example"));
            Assert.Equal((false, "We are unable to verify your license. You should buy proper license for mobile application in order to use it"),
                await app.Resolve<IUserAuthService>().LogInAsync("anna", "secret", true, _ => Task.FromResult<string>(null)));
        }

        [Fact]
        public async Task EmptyFieldsAreRefusedBeforeAnyCall()
        {
            using var app = Start();
            var page = LoginPage(app);

            await SignIn(page, "", "secret");
            await SignIn(page, "anna", "");

            Assert.Equal(new[] { "Login should not be empty", "Password should not be empty" }, app.Dialogs.Shown);
            // Each empty field gives its own dialog, in the order the fields were tried.
            Assert.Empty(app.Server.Calls);
        }

        [Fact]
        public async Task WrongPasswordGivesTheServersRefusal()
        {
            using var app = Start();

            var (isOk, error) = await app.Resolve<IUserAuthService>().LogInAsync("anna", "guess", true, _ => Task.FromResult<string>(null));

            Assert.False(isOk);
            Assert.Equal("Wrong user name or password", error);
            // A refused password stops before the licence is checked.
            Assert.DoesNotContain(app.Server.Calls, call => call.StartsWith("licenses.example"));
        }

        [Fact]
        public async Task ACancelledDomainPickEndsSilently()
        {
            using var app = Start();
            var page = LoginPage(app);

            await SignIn(page, "bob", "secret");

            // The domain pick is the only dialog shown; with no domain chosen, no error follows
            // and the licence is never asked.
            Assert.Equal(new[] { "Pick domain: Werk1, Werk2" }, app.Dialogs.Shown);
            Assert.DoesNotContain(app.Server.Calls, call => call.StartsWith("licenses.example"));
        }

        /// <summary>
        /// The session is stored as a successful sign-in leaves it, which the licence server never
        /// lets happen here.
        /// </summary>
        private static void StoreSession(AppHarness app, string password = "secret")
        {
            var answer = new LoginResponseModel { Data = new LoginResponseModel.DataModel { AdrNr = 4711, Guid = new[] { UserGuid }, Username = "anna", DblibWebSrvcURI = "https://ws.example", Domains = new[] { new LoginResponseModel.DomainModel { Name = "Werk1" } } } };
            // The password is stored with the session, so a different one makes the next
            // revalidation fail on credentials.
            app.Resolve<ISettingsAdapter>().SaveUserInformation("anna", password, answer, answer.Data.Domains[0], new UsergroupResponseModel { Data = new UsergroupResponseModel.DataModel() });
        }

        [Fact]
        public async Task RevalidationLogsOutOnRefusalsAndKeepsTheSessionOffline()
        {
            using var app = Start();
            StoreSession(app);
            var service = app.Resolve<IUserAuthService>();
            Assert.True(service.IsAuthenticated);

            var routes = app.Server.Routes["auth.example/authentication/login"];
            // Throwing from the route makes the login request fail; revalidation then reports
            // Unknown and keeps the session.
            app.Server.Routes["auth.example/authentication/login"] = _ => throw new HttpRequestException("offline");
            var offline = await service.ValidateSavedCredentialsAsync();
            Assert.Equal(CredentialsValidationResult.Unknown, offline.Data);
            Assert.False(offline.Data.ShouldLogOut());
            Assert.True(service.IsAuthenticated);

            // Restoring the login route brings the licence refusal back.
            app.Server.Routes["auth.example/authentication/login"] = routes;
            var refused = await service.ValidateSavedCredentialsAsync();
            Assert.Equal(CredentialsValidationResult.InvalidLicense, refused.Data);
            Assert.True(refused.Data.ShouldLogOut());

            await service.LogOutAsync();
            Assert.False(service.IsAuthenticated);
            // Logging out ends the session but keeps the login name in settings.
            Assert.Equal("anna", app.Resolve<ISettingsAdapter>().Login);

            // A session stored with "changed" no longer matches the server's "secret".
            StoreSession(app, "changed");
            Assert.Equal(CredentialsValidationResult.InvalidUsernamePassword, (await service.ValidateSavedCredentialsAsync()).Data);
        }
    }
}

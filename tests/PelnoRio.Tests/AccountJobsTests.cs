/*
 * Each test starts a BackendHost and a Phone pointed at its Url, optionally already signed in,
 * then runs commands on the view model behind the page the phone shows and waits with phone.Until
 * for the page, dialog, toast or value that the asynchronous work produces. The tests share state
 * through the MvvmCross container (ISettingsAdapter, IUserAuthService) and through Phone's static
 * Dialogs and toast queue. Helpers therefore drain old toasts with TakeToasts, or snapshot the
 * dialogs already shown, before they act. Menu, OpenSettings, Dialog, PickDomain, Restore and
 * OpenProjectPicker wrap the recurring steps of reaching a page or answering a dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Services.UserAuth;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.Pickers;
using PelnoRio.Core.ViewModels.Settings;
using PelnoRio.Core.ViewModels.UserAuth;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.UI.Pages.Main;
using PelnoRio.UI.Pages.Maintenance;
using PelnoRio.UI.Pages.Pickers;
using PelnoRio.UI.Pages.Settings;
using PelnoRio.UI.Pages.UserAuth;
using Xamarin.Forms;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// The account jobs against the Backend stand-in, driven through the shown pages' view models:
    /// start, sign-in, lost password, main menu, settings and log out.
    /// </summary>
    public class AccountJobsTests
    {
        /// <summary>
        /// Each row pairs the password stored with the session against the alert title and message
        /// the start must end on; both rows must also log out to the login page.
        /// </summary>
        [Theory]
        [InlineData("Werkstatt-24", "Update needed", "Update the app or your MySeldenor in order to switch on this app.")]
        [InlineData("changed-since", "Oops!", "Invalid username or password")]
        public void AStoredSessionRefusedOnStartIsLoggedOutToTheLoginPageWithTheReason(string password, string title, string message)
        {
            // The using declarations dispose the phone first and then the backend, in reverse
            // order, when the test ends.
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            // The session is stored again with the password as signed in, or as changed at the server since.
            var answer = new LoginResponseModel { Data = new LoginResponseModel.DataModel { AdrNr = 4711, Username = "max", DblibWebSrvcURI = backend.Url } };
            Mvx.IoCProvider.Resolve<ISettingsAdapter>().SaveUserInformation("max", password, answer, new LoginResponseModel.DomainModel { Name = "DEMO" }, new UsergroupResponseModel { Data = new UsergroupResponseModel.DataModel() });
            // The recorder is attached after the session is stored and before the start, so only
            // dialogs raised by the start are listed.
            var shown = DialogsShown();

            // Starting the activity is what makes the app check the stored session here; all later
            // assertions wait on its results.
            new Instrumentation().CallActivityOnStart(phone.Activity);

            var alert = Dialog(phone, title);
            Assert.Equal(message, alert.Message);
            // Order matters: the logging-out dialog must come before the refusal alert, and no
            // other dialog may appear in between.
            Assert.Equal(new[] { "Logging out of your account", title }, shown);
            // The login page comes back with the stored user name already filled in.
            Assert.Equal("max", ((LoginViewModel)Assert.IsType<LoginPage>(phone.Shown).BindingContext).Login);
            Assert.False(Mvx.IoCProvider.Resolve<IUserAuthService>().IsAuthenticated);
            // The alert is answered so it does not stay open; the bool from Press is not checked
            // here.
            alert.Press("Try again");
        }

        [Fact]
        public void SignInAfterTheDomainPickEndsOnTheLicenceRefusalAndStoresNothing()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url);
            var login = (LoginViewModel)phone.Shown.BindingContext;
            login.Login = "max";
            login.Password = "Werkstatt-24";
            // Earlier toasts are drained so the wait below only sees toasts caused by this login.
            Phone.TakeToasts();

            login.LogInCommand.Execute(null);

            var pick = Dialog(phone, "Pick domain");
            Assert.Equal(new[] { "DEMO", "NORD", "Cancel" }, pick.Choices);
            pick.Press("NORD");
            // The lambda yields the drained toasts once there are any, else null; exactly one
            // toast must have come, and the page must still be the login page.
            Assert.Equal(new[] { "Can't log in" }, phone.Until(() => Phone.TakeToasts().ToArray() is { Length: > 0 } toasts ? toasts : null));
            Assert.IsType<LoginPage>(phone.Shown);
            var settings = Mvx.IoCProvider.Resolve<ISettingsAdapter>();
            // Empty strings show that the refused sign-in left no login, user id or domain in the
            // settings.
            Assert.Equal(("", "", ""), (settings.Login, settings.UserId, settings.SeldenorDomain));
        }

        [Fact]
        public void ALostPasswordIsRestoredForAKnownUserOnly()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url);
            ((LoginViewModel)phone.Shown.BindingContext).ForgotCommand.Execute(null);
            // The restore page opens asynchronously, so its view model is read only once the phone
            // shows it.
            var restore = (RestorePasswordViewModel)phone.Until(() => phone.Shown as RestorePasswordPage).BindingContext;

            // An empty login is refused before the backend is asked; an unknown one fails and must
            // leave the restore page open.
            Assert.Equal("E-mail should not be empty", Restore(phone, restore, ""));
            Assert.Equal("Restoring password failed", Restore(phone, restore, "nobody"));
            Assert.IsType<RestorePasswordPage>(phone.Shown);
            // Only the known user gets the reset message, after which the app returns to the login
            // page.
            Assert.Equal("A link to reset the password was sent to max@pelnorio.example.", Restore(phone, restore, "max"));
            phone.Until(() => phone.Shown as LoginPage);
        }

        [Fact]
        public void TheMenuShowsTheLicensedSectionsAndOpensTheTappedOne()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var menu = Menu(phone);
            var menuModel = (MainMenuViewModel)menu.BindingContext;
            // The machines page is awaited first, so the start has finished before the menu is
            // opened.
            phone.Until(() => phone.Shown as MachinesPage);
            var main = (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage;

            // Presenting the master brings the menu page itself to the front, which phone.Shown
            // must then report.
            main.IsPresented = true;
            Assert.Same(menu, phone.Shown);
            Assert.Equal(new[] { "Machines", "Maintenance", "Reports", "Settings" }, menuModel.MenuItems.Select(item => item.Title));
            // Right after the start only Machines is selected, matching the page shown.
            Assert.Equal(new[] { true, false, false, false }, menuModel.MenuItems.Select(item => item.IsSelected));
            // The menu list's header shows the user's full name, login and domain in that order.
            Assert.Equal(new[] { "Max Muster", "max", "DEMO" }, Phone.Texts(((IListViewController)MenuList(menu)).HeaderElement));
            Tap(menu, MainMenuItemViewModel.Types.Settings);
            var settings = phone.Until(() => phone.Shown as SettingsPage);
            // Tapping an item must also close the master.
            Assert.False(main.IsPresented);
            Tap(menu, MainMenuItemViewModel.Types.Settings);
            // Tapping the selected item again keeps the same SettingsPage instance instead of
            // opening a new one.
            Assert.Same(settings, phone.Until(() => phone.Shown));
            Assert.Equal(new[] { false, false, false, true }, menuModel.MenuItems.Select(item => item.IsSelected));
            Tap(menu, MainMenuItemViewModel.Types.Maintenance);
            phone.Until(() => phone.Shown as MaintenancePage);
        }

        [Fact]
        public void WithTheConstructionManagerLicenceOnlyTheMenuOffersMachinesAndSettings()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            Mvx.IoCProvider.Resolve<ISettingsAdapter>().SaveLicenseInformation(new LicenseModel(true, false, true, false));

            // The view model is built straight from the container and initialized after the
            // licence was saved, so its MenuItems follow that licence and not the one stored by
            // the sign-in.
            var menu = Mvx.IoCProvider.IoCConstruct<MainMenuViewModel>();
            menu.Initialize();

            Assert.Equal(new[] { MainMenuItemViewModel.Types.Machines, MainMenuItemViewModel.Types.Settings }, menu.MenuItems.Select(item => item.Type));
        }

        [Fact]
        public void TheDomainIsSwitchedOnAPickAndSwitchedBackOnAFailure()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var settingsAdapter = Mvx.IoCProvider.Resolve<ISettingsAdapter>();
            // The server grants max DEMO and NORD; SUED stands for a domain taken from him since.
            settingsAdapter.Domains = new[] { "DEMO", "NORD", "SUED" };
            // A stored default site makes it visible that switching domain clears it to "...".
            settingsAdapter.DefaultConstructionSite = (4711, "Neubau Seestrasse");
            var page = OpenSettings(phone);
            var settings = (SettingsViewModel)page.BindingContext;

            // Cancel must leave both the domain and the site unchanged.
            PickDomain(phone, settings, "Cancel");
            Assert.Equal(("DEMO", "4711"), (settings.SelectedDomain, settings.ConstructionSite));
            PickDomain(phone, settings, "NORD");
            // A successful switch updates the view model and the stored domain, and resets the
            // site, which belongs to the old domain.
            Assert.Equal(("NORD", "NORD", "..."), (settings.SelectedDomain, settingsAdapter.SeldenorDomain, settings.ConstructionSite));
            // The page text must show the new domain as well, with its trailing character.
            Assert.Contains("NORD \uF105", Phone.Texts(page));
            // The menu's domain follows the switch too.
            Assert.Equal("NORD", ((MainMenuViewModel)Menu(phone).BindingContext).Domain);
            PickDomain(phone, settings, "SUED");
            // The refused switch is reported by a toast, whose text is compared exactly as the app
            // writes it, and the domain goes back to NORD.
            Assert.Equal("We are unable update your domain. Swiching back to NORD", phone.Until(() => Phone.TakeToasts().LastOrDefault()));
            Assert.Equal(("NORD", "NORD"), (settings.SelectedDomain, settingsAdapter.SeldenorDomain));
        }

        [Fact]
        public void TheDefaultConstructionSiteIsPickedFromTheFilteredProjects()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var page = OpenSettings(phone);
            var settings = (SettingsViewModel)page.BindingContext;
            // No default site has been stored yet, which the view model shows as "...".
            Assert.Equal("...", settings.ConstructionSite);
            Assert.Contains(settings.AppVersion, Phone.Texts(page));
            Assert.NotEmpty(settings.AppVersion);

            var picker = OpenProjectPicker(phone, settings);
            // Filtering is asynchronous, so the wait below lasts until the filtered data holds
            // exactly one project, and picks that one.
            picker.FilterText = "werk";
            var werkhof = phone.Until(() => picker.Data?.Count == 1 ? picker.Data.Single() : null);
            picker.PickCommand.Execute(werkhof);

            // The site appears as the picked project's id, and the adapter keeps both the id and
            // the name.
            phone.Until(() => settings.ConstructionSite == "4712");
            Assert.Equal((4712L, "Werkhof"), Mvx.IoCProvider.Resolve<ISettingsAdapter>().DefaultConstructionSite);
            // Cancelling a second picker must return to the same settings page and keep the site
            // picked before.
            OpenProjectPicker(phone, settings).CancelCommand.Execute(null);
            phone.Until(() => phone.Shown == page);
            Assert.Equal("4712", settings.ConstructionSite);
        }

        [Fact]
        public void LoggingOutShowsTheLoginPageWithTheLoginKept()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var settings = (SettingsViewModel)OpenSettings(phone).BindingContext;
            var shown = DialogsShown();

            settings.LogOutCommand.Execute(null);

            var login = (LoginViewModel)phone.Until(() => phone.Shown as LoginPage).BindingContext;
            // Logging out keeps both the login and the password filled in on the login page.
            Assert.Equal(("max", "Werkstatt-24"), (login.Login, login.Password));
            Assert.Equal(new[] { "Logging out of your account" }, shown);
            // The master-detail page is replaced by a NavigationPage, so the menu is gone after
            // logging out.
            Assert.IsType<NavigationPage>(Xamarin.Forms.Application.Current.MainPage);
            Assert.False(Mvx.IoCProvider.Resolve<IUserAuthService>().IsAuthenticated);
        }

        /// <summary>
        /// Yields null while MainPage is some other page or has another master, so Until waits
        /// until the menu exists.
        /// </summary>
        private static MainMenuPage Menu(Phone phone) =>
            phone.Until(() => (Xamarin.Forms.Application.Current.MainPage as MasterDetailPage)?.Master as MainMenuPage);

        /// <summary>
        /// Single throws unless the menu holds exactly one ListView.
        /// </summary>
        private static ListView MenuList(MainMenuPage menu) => Phone.Descendants(menu).OfType<ListView>().Single();

        /// <summary>
        /// Setting SelectedItem does what a tap on the row does; Single throws when the menu has no
        /// item of that type, as with an unlicensed section.
        /// </summary>
        private static void Tap(MainMenuPage menu, MainMenuItemViewModel.Types type) =>
            MenuList(menu).SelectedItem = ((MainMenuViewModel)menu.BindingContext).MenuItems.Single(item => item.Type == type);

        /// <summary>Opens Settings from the menu once the start has shown the machines.</summary>
        private static SettingsPage OpenSettings(Phone phone)
        {
            var menu = Menu(phone);
            phone.Until(() => phone.Shown as MachinesPage);
            Tap(menu, MainMenuItemViewModel.Types.Settings);
            return phone.Until(() => phone.Shown as SettingsPage);
        }

        /// <summary>
        /// The newest dialog with the title is taken, so a dialog of the same title shown earlier
        /// is not picked up again.
        /// </summary>
        private static AlertDialog Dialog(Phone phone, string title) =>
            phone.Until(() => Phone.Dialogs.OfType<AlertDialog>().LastOrDefault(dialog => dialog.Title == title));

        private static string Restore(Phone phone, RestorePasswordViewModel restore, string login)
        {
            restore.Login = login;
            // Toasts are drained first so the returned toast belongs to this request.
            Phone.TakeToasts();
            restore.RestoreCommand.Execute(null);
            return phone.Until(() => Phone.TakeToasts().LastOrDefault());
        }

        private static void PickDomain(Phone phone, SettingsViewModel settings, string choice)
        {
            Phone.TakeToasts();
            settings.SelectDomainCommand.Execute(null);
            // The test fails at this step when Press reports false for the choice.
            Assert.True(Dialog(phone, "Pick domain").Press(choice));
            // Waiting until the view model is no longer busy lets the domain change, or its
            // rollback, finish before the caller asserts.
            phone.Until(() => !settings.IsBusy);
        }

        private static ProjectPickerViewModel OpenProjectPicker(Phone phone, SettingsViewModel settings)
        {
            settings.SelectConstructionSiteCommand.Execute(null);
            return (ProjectPickerViewModel)phone.Until(() => phone.Shown as ProjectPickerPage).BindingContext;
        }

        /// <summary>
        /// The dialogs shown from now on, by title (a loading dialog by its message), as the window
        /// service sees them come.
        /// </summary>
        private static List<string> DialogsShown()
        {
            // The snapshot excludes dialogs shown before this call.
            var seen = Phone.Dialogs.ToList();
            var texts = new List<string>();
            Android.Views.WindowManager.Instance.Changed += (_, _) =>
            {
                // ToList fixes the list of new dialogs before seen grows inside the loop.
                foreach (var dialog in Phone.Dialogs.Except(seen).ToList())
                {
                    seen.Add(dialog);
                    texts.Add(dialog.Title ?? (dialog as AlertDialog)?.Message);
                }
            };
            // The returned list keeps filling as dialogs appear after this method has returned.
            return texts;
        }
    }
}

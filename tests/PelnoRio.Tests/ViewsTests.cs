/*
 * Each test drives the app through view model commands or properties on a Phone, passes a lambda
 * that picks the expected page or value to phone.Until and uses what it returns, then checks the
 * bound view model and that one of its values appears among Phone.Texts of the shown view. Tests
 * that need data start a BackendHost and pass its Url to a signed-in Phone. OpenReports reaches
 * the reports page through the main menu, for both report tests.
 */
using System.Collections.Generic;
using System.Linq;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.Core.ViewModels.UserAuth;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.UI.Pages.Main;
using PelnoRio.UI.Pages.Reports;
using PelnoRio.UI.Pages.UserAuth;
using Xamarin.Forms;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// Each view shows with its view model bound, reached through the app's own commands, and a
    /// value of that view model is the text of a label, entry or button in it.
    /// </summary>
    public class ViewsTests
    {
        [Fact]
        public void TheForgottenPasswordLinkShowsRestorePasswordWithTheLogin()
        {
            // Built without a backend or sign-in, so the shown page is bound to a LoginViewModel.
            using var phone = new Phone();
            var login = (LoginViewModel)phone.Shown.BindingContext;
            login.Login = "max@pelnorio.example";

            // The login typed above is expected to reach the restore page, not be cleared.
            login.ForgotCommand.Execute(null);

            var page = phone.Until(() => phone.Shown as RestorePasswordPage);
            var restore = Assert.IsType<RestorePasswordViewModel>(page.BindingContext);
            Assert.Equal("max@pelnorio.example", restore.Login);
            // Checks the login appears on screen, not just in the view model.
            Assert.Contains(restore.Login, Phone.Texts(page));
        }

        [Fact]
        public void TheMenuHeaderShowsTheSignedInUser()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);

            // The menu lives as the Master of the MasterDetailPage set as the app's MainPage once
            // signed in.
            var menuPage = phone.Until(() => ((MasterDetailPage)Application.Current.MainPage).Master as MainMenuPage);
            var list = Phone.Descendants(menuPage).OfType<ListView>().Single();
            // The header view is read through IListViewController's HeaderElement.
            var header = Assert.IsType<MainMenuHeaderView>(((IListViewController)list).HeaderElement);
            var menu = Assert.IsType<MainMenuViewModel>(header.BindingContext);
            Assert.Equal("Max Muster", menu.Username);
            Assert.Contains(menu.Username, Phone.Texts(header));
        }

        [Fact]
        public void ChoosingAMachineShowsItsDetails()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var machines = (MachinesViewModel)phone.Until(() => phone.Shown as MachinesPage).BindingContext;

            // Machines can be null before the list loads, hence the null-conditional; selecting
            // the M100 item should open its details page.
            machines.ListViewModel.SelectedItem = phone.Until(() => machines.ListViewModel.Machines?.FirstOrDefault(m => m.Model.Inr == "M100"));

            var view = Assert.IsType<MachineDetailsView>(phone.Until(() => phone.Shown as MachineDetailsPhonePage).Content);
            var details = Assert.IsType<MachineDetailsViewModel>(view.BindingContext);
            // Details load after the page shows, so texts are read only once they are present.
            phone.Until(() => details.Details);
            var texts = Phone.Texts(view);
            // The heading joins inventory number and text with " - ".
            Assert.Contains(details.InvNo + " - " + details.Text, texts);
            // Each detail row's value must show somewhere in the view.
            Assert.All(details.Details, row => Assert.Contains(row.Value, texts));
        }

        [Fact]
        public void ANewReportShowsInTheReportsList()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var reports = OpenReports(phone);

            reports.NewReportCommand.Execute(null);
            phone.Until(() => phone.Shown as ServiceEditFormPage);
            // Leaving the form returns to the reports page, whose list should now hold the new
            // report.
            phone.Shown.Navigation.PopAsync();

            var view = (ReportsListView)phone.Until(() => phone.Shown as ReportsPage).Content;
            var list = Assert.IsType<ReportsListViewModel>(view.BindingContext);
            // Single fails unless exactly one report is listed.
            Assert.Contains(list.Reports.Single().Activity, Phone.Texts(view));
            Assert.Contains(list.SelectedModeName, Phone.Texts(view));
        }

        [Fact]
        public void ANewReportShowsInTheReportForm()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var reports = OpenReports(phone);

            reports.NewReportCommand.Execute(null);

            var view = Assert.IsType<ServiceEditFormView>(phone.Until(() => phone.Shown as ServiceEditFormPage).Content);
            var report = Assert.IsType<ServiceEditFormViewModel>(view.BindingContext);
            // A new report starts with the activity "Diverses".
            Assert.Equal("Diverses", report.Activity);
            Assert.Contains(report.Activity, Phone.Texts(view));
        }

        /// <summary>
        /// Activates the Reports menu item with navigation and waits for the ReportsPage to return
        /// its view model.
        /// </summary>
        private static ReportsViewModel OpenReports(Phone phone)
        {
            var menuPage = phone.Until(() => ((MasterDetailPage)Application.Current.MainPage).Master as MainMenuPage);
            ((MainMenuViewModel)menuPage.BindingContext).ActivateMenuItem(MainMenuItemViewModel.Types.Reports, andNavigate: true);
            return (ReportsViewModel)phone.Until(() => phone.Shown as ReportsPage).BindingContext;
        }
    }
}

/*
 * Drives whole report workflows end to end on a Phone signed in against a BackendHost. Each test
 * opens a section through the main menu and starts or reopens a report form. It then works the
 * form's time sheet, pickers, attachments and submit and delete toolbar items only through the
 * shown pages' commands and bindings. The helpers chain together: OpenMachine pops to the root and
 * opens the machine list, StartReport runs the machine's new-report command and waits in ShownForm
 * for the loaded form, and AddEmployee and ReportTime fill that form. Commands go through Run,
 * which waits for CanExecute, and dialogs are answered through Press, AnswerTime or the date
 * picker, so no step acts on a page before it is ready.
 */
using System;
using System.Linq;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.ViewModels.Documents;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.Core.ViewModels.Pickers;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Pages.Documents;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.UI.Pages.Main;
using PelnoRio.UI.Pages.Maintenance;
using PelnoRio.UI.Pages.Pickers;
using PelnoRio.UI.Pages.Reports;
using PelnoRio.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// The report jobs from time reporting to submit, delete and the pickers' favourites, driven
    /// through the shown pages' view models behind a stored session.
    /// </summary>
    public class ReportSubmitJobsTests
    {
        /// <summary>
        /// A new sheet's first row starts at 7:00, and ending it at 11:30 appends a second row from
        /// 11:30. Wage type 500 turns that row into a pause, and type 110 is not offered. Ending
        /// the pause at 12:15 appends a third row and gives 0.75 h of pause, while the total stays
        /// 4.5 h, the 7:00 to 11:30 span, so the pause is not counted.
        /// </summary>
        [Fact]
        public void TimeReportingTotalsGoBackOnTheEmployeeLine()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = StartReport(phone, "M200");
            var line = AddEmployee(phone, form, "P1");

            Run(phone, form.OpenTimeReportingViewCommand, line);
            var times = (TimeReportingViewModel)phone.Until(() => phone.Shown as TimeReportingPage).BindingContext;
            // The lambda stays null while the sheet is still empty, so Until waits for the first
            // row to load.
            var row = phone.Until(() => times.Items.SingleOrDefault());
            Assert.Equal(TimeSpan.FromHours(7), row.From);
            Run(phone, times.SelectTimeToCommand, row);
            AnswerTime(phone, 11, 30);
            // Items[1] is only read once a second row exists, which is the row appended by setting
            // the first row's end time.
            var pause = phone.Until(() => times.Items.Count == 2 ? times.Items[1] : null);
            Assert.Equal(TimeSpan.FromHours(11.5), pause.From);
            Run(phone, times.SelectWageTypeCommand, pause);
            var wageTypes = (WageTypePickerViewModel)phone.Until(() => phone.Shown as WageTypePickerPage).BindingContext;
            // Until waits for the picker's data to load before checking that wage type 110 is
            // absent.
            Assert.DoesNotContain(phone.Until(() => wageTypes.Data), w => w.Model.Lsta == 110);
            Run(phone, wageTypes.PickCommand, wageTypes.Data.Single(w => w.Model.Lsta == 500));
            phone.Until(() => pause.IsPause);
            Run(phone, times.SelectTimeToCommand, pause);
            AnswerTime(phone, 12, 15);
            // Ending the pause appends a third, open row, which is why the count reaches 3.
            phone.Until(() => times.Items.Count == 3);
            Assert.Equal("4.5", times.TotalStr);
            Assert.Equal("0.75", pause.DurationStr);

            Run(phone, times.CloseCommand, null);
            // Closing writes the sheet's total back onto the employee line, so the wait covers
            // both the return to the form and Value becoming 4.5.
            phone.Until(() => phone.Shown is ServiceEditFormPage && line.Value == 4.5m);
            Assert.Equal("4.5", form.Employees.Single().TotalHours);
        }

        /// <summary>
        /// Reports 7:00 to 11:30 for P1 on M200, then checks the day's working-hours report. The
        /// employee's column header is the number and name on two lines, the table cell holds 4.5
        /// as a double, and the page shows it as 4.50. Choosing 2 January 2024 instead leaves the
        /// report empty.
        /// </summary>
        [Fact]
        public void TheWorkingHoursReportShowsTheDaysHoursPerEmployeeAndMachine()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = StartReport(phone, "M200");
            ReportTime(phone, form, AddEmployee(phone, form, "P1"), (7, 0, 11, 30));

            Run(phone, form.OpenWorkingHoursReportCommand, null);
            var page = phone.Until(() => phone.Shown as WorkingHoursReportPage);
            var report = (WorkingHoursReportViewModel)page.BindingContext;
            var table = phone.Until(() => report.EmployeesDataTable);
            // Waits until the machine's row text is on the page, then takes a fresh snapshot of
            // all the page's texts.
            var texts = phone.Until(() => Phone.Texts(page).Contains("M200 Bagger E 45") ? Phone.Texts(page) : null);
            Assert.Equal(DateTime.Today, report.ReportDate);
            Assert.Contains("P1" + Environment.NewLine + "Huber", texts);
            Assert.Equal(4.5, table.Rows[0]["P1" + Environment.NewLine + "Huber"]);
            Assert.Contains("4.50", texts);
            Assert.Contains("Productive Hours", texts);
            Assert.Contains("Total", texts);

            Run(phone, report.SelectDateCommand, null);
            var prompt = phone.Until(() => Phone.Dialogs.OfType<Android.App.DatePickerDialog>().LastOrDefault());
            // The Android date picker counts months from zero, so month 0 is January and
            // ReportDate becomes 2024-01-02.
            prompt.UpdateDate(2024, 0, 2);
            prompt.Press("OK");
            phone.Until(() => report.IsReportEmpty);
            Assert.Equal(new DateTime(2024, 1, 2), report.ReportDate);
            Assert.Contains("Nothing found. Try to change filter", string.Join("", Phone.Texts(page)));
        }

        /// <summary>
        /// A picked attachment goes through a rename popup. Removing its only entry returns to the
        /// form, a name with "..\\" fails to upload and leaves nothing attached, and a plain name
        /// keeps the file's extension, so "Kran" becomes "Kran.png". Both uploaded documents are
        /// still listed after the report is reopened from the machine page.
        /// </summary>
        [Fact]
        public void AttachmentsArePickedNamedAndShownWithTheirReport()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = StartReport(phone, "M100");
            var documents = form.DocumentsBrowserViewModel;
            Assert.Empty(documents.Documents);
            // The button is found by its bound command rather than its text.
            var attach = Phone.Descendants(phone.Shown).OfType<Button>().Single(b => b.Command == documents.CreateNewCommand);

            var rename = Attach(phone, attach, "Upload an image", "Pictures/crane.png");
            // Removing the popup's only entry closes it without uploading anything.
            Run(phone, rename.RemoveDocumentCommand, rename.DocumentModels.Single());
            phone.Until(() => phone.Shown is ServiceEditFormPage);
            rename = Attach(phone, attach, "Upload an image", "Pictures/crane.png");
            rename.DocumentModels.Single().FileName.Value = "..\\Kran";
            Run(phone, rename.UploadDocumentsCommand, null);
            // The failure dialog is dismissed with Cancel, and its message is checked only by its
            // start.
            Assert.StartsWith("Failed to upload your file.", Press(phone, "Cancel"));
            Assert.Empty(documents.Documents);
            rename = Attach(phone, attach, "Upload an image", "Pictures/crane.png");
            rename.DocumentModels.Single().FileName.Value = "Kran";
            Run(phone, rename.UploadDocumentsCommand, null);
            var image = phone.Until(() => documents.Documents.FirstOrDefault(d => d.Name == "Kran.png"));
            // With no name typed, the PDF keeps its own file name.
            Run(phone, Attach(phone, attach, "Upload an image", "Download/Abnahme-2.pdf").UploadDocumentsCommand, null);
            phone.Until(() => documents.Documents.Any(d => d.Name == "Abnahme-2.pdf"));
            // This is the CachedImage bound to the Kran.png document, and the wait below holds
            // until it is visible.
            var thumbnail = Phone.Descendants(phone.Shown).OfType<FFImageLoading.Forms.CachedImage>().Single(i => i.BindingContext == image);
            phone.Until(() => thumbnail.IsVisible);

            // Going back from the form lands on the machine details page, whose
            // CanOpenExistingReport must become true before the saved report is reopened.
            phone.Shown.Navigation.PopAsync();
            var machine = phone.Until(() => phone.Shown as MachineDetailsPhonePage)?.Content.BindingContext as MachineDetailsViewModel;
            Run(phone, phone.Until(() => machine.CanOpenExistingReport ? machine.OpenReportCommand : null), null);
            var reopened = ShownForm(phone).DocumentsBrowserViewModel;
            // The names are sorted before comparing, so the order in which the browser lists them
            // does not matter.
            Assert.Equal(new[] { "Abnahme-2.pdf", "Kran.png" }, reopened.Documents.Select(d => d.Name).OrderBy(n => n));
        }

        /// <summary>
        /// Three pictures are picked at once, and the popup shows ".jpg" for all three. Giving two
        /// of them the same name makes the upload fail with a toast, flags only those two names and
        /// keeps the popup open. After renaming, all three upload, and the stored name keeps b's
        /// own ".JPG".
        /// </summary>
        [Fact]
        public void ImagesWithTheSameNameAreRefusedUntilRenamed()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var documents = StartReport(phone, "M200").DocumentsBrowserViewModel;
            var attach = Phone.Descendants(phone.Shown).OfType<Button>().Single(b => b.Command == documents.CreateNewCommand);
            // Several files make Attach answer with ClipData, the form the multiple-images action
            // receives.
            var rename = Attach(phone, attach, "Upload multiple images", "DCIM/a.jpg", "DCIM/b.JPG", "DCIM/c.jpg");
            var (a, b, c) = (rename.DocumentModels[0], rename.DocumentModels[1], rename.DocumentModels[2]);
            Assert.Equal(new[] { ".jpg", ".jpg", ".jpg" }, rename.DocumentModels.Select(d => d.FileExtension));

            // Both get the same name, so the upload must refuse them.
            a.FileName.Value = b.FileName.Value = "Zylinder";
            Run(phone, rename.UploadDocumentsCommand, null);
            Assert.Contains("Could not save the image because a file with that name already exists", phone.Until(() => Phone.TakeToasts().FirstOrDefault()));
            // Only the duplicated names are flagged; c still has its own name and stays valid.
            Assert.Equal((false, false, true), (a.FileName.IsValid, b.FileName.IsValid, c.FileName.IsValid));
            Assert.Same(rename, phone.Shown.BindingContext);

            b.FileName.Value = "Zylinder links";
            c.FileName.Value = "";
            Run(phone, rename.UploadDocumentsCommand, null);
            phone.Until(() => documents.Documents.Count == 3);
            // An emptied name keeps the file's own name; a new name keeps the file's extension.
            Assert.Equal(new[] { "Zylinder links.JPG", "Zylinder.jpg", "c.jpg" }, documents.Documents.Select(d => d.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        /// <summary>
        /// Opens the M100 maintenance, reports 7:00 to 9:00 and submits. Without a construction
        /// site the submit is refused and the form stays on top. After picking order 4711, the
        /// submit asks to check the data and then for a final status. Choosing Done makes the form
        /// read-only with status Done, and the machine's history gains the entry with today's date
        /// and the 500 h interval.
        /// </summary>
        [Fact]
        public void AMaintenanceReportNeedsASiteAndIsSubmittedWithItsFinalStatus()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var maintenance = OpenMenu<MaintenanceViewModel, MaintenancePage>(phone, MainMenuItemViewModel.Types.Maintenance);
            // Until waits for the list to load; setting SelectedItem then opens the details page.
            maintenance.ListViewModel.SelectedItem = phone.Until(() => maintenance.ListViewModel.Services?.FirstOrDefault(m => m.Model.InvNo == "M100"));
            var details = (MaintenanceDetailsViewModel)phone.Until(() => phone.Shown as MaintenanceDetailsPhonePage).BindingContext;
            Run(phone, details.NewReportCommand, null);
            var form = ShownForm(phone);
            // The page is kept so later checks can show that the refused submit left it on top.
            var page = phone.Shown;
            form.Text = "Filter gewechselt";
            ReportTime(phone, form, AddEmployee(phone, form, "P1"), (7, 0, 9, 0));

            // Toolbar only finds an enabled item, so the submit item must be both present and
            // enabled.
            Run(phone, Toolbar(page, "Submit.."), null);
            Assert.Equal("Construction site is required to report this activity", Press(phone, "Cancel"));
            Assert.Same(page, phone.Shown);
            Run(phone, form.SelectConstructionSiteCommand, null);
            var sites = (ProjectPickerViewModel)phone.Until(() => phone.Shown as ProjectPickerPage).BindingContext;
            Run(phone, sites.PickCommand, phone.Until(() => sites.Data?.Single(p => p.Model.OrderNo == 4711)));
            // The site is shown as the order number followed by the site's name.
            phone.Until(() => form.ConstructionSite == "4711 Neubau Seestrasse");

            Run(phone, Toolbar(page, "Submit.."), null);
            // The first dialog is answered with Submit, and a second dialog then offers the final
            // status.
            Assert.Equal("Please check your entered data", Press(phone, "Submit"));
            Press(phone, "Done");
            phone.Until(() => phone.Shown is MaintenanceDetailsPhonePage);
            Assert.True(form.IsReadOnly);
            Assert.Equal(ReportStatus.Done, form.ReportModel.Status);

            Run(phone, maintenance.ListViewModel.RefreshCommand, null);
            // A done maintenance is no longer planned, so the list drops it.
            phone.Until(() => maintenance.ListViewModel.Services?.All(m => m.Model.Guid != details.Model.Guid));
            // OpenMachine pops back to the root first, so it can be called from any page.
            var machine = OpenMachine(phone, "M100");
            var history = phone.Until(() => machine.HistoryViewModel?.FirstOrDefault(h => h.Model.Text == "Filter gewechselt"));
            Assert.Equal(DateTime.Today, history.Model.Date);
            Assert.Equal("500 h", history.Model.Interval);
        }

        /// <summary>
        /// With a default construction site set, both reports get a site, and the submit fails on
        /// the overlap instead. P1's 7:00 to 11:30 on M100 shows on the M200 sheet as a foreign
        /// row. Ending the own row at 6:00 is flagged as an end before its start, and ending it at
        /// 9:00 overlaps the foreign row. The overlap also refuses the submit, leaving the report
        /// untransmitted.
        /// </summary>
        [Fact]
        public void OverlappingTimesAreFlaggedOnTheSheetAndStopTheSubmit()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            // The default applies to reports started after it is set, and both reports here start
            // afterwards.
            Mvx.IoCProvider.Resolve<ISettingsAdapter>().DefaultConstructionSite = (4712, "Werkhof");
            var first = StartReport(phone, "M100");
            ReportTime(phone, first, AddEmployee(phone, first, "P1"), (7, 0, 11, 30));
            var form = StartReport(phone, "M200");
            var page = phone.Shown;

            var employee = AddEmployee(phone, form, "P1");
            Run(phone, form.OpenTimeReportingViewCommand, employee);
            var times = (TimeReportingViewModel)phone.Until(() => phone.Shown as TimeReportingPage).BindingContext;
            // Foreign rows come from the employee's other reports; this one is the 7:00 to 11:30
            // span reported on M100.
            var other = phone.Until(() => times.Items.FirstOrDefault(i => i.IsForeign));
            Assert.Equal((TimeSpan.FromHours(7), TimeSpan.FromHours(11.5)), (other.From.Value, other.To.Value));
            var row = phone.Until(() => times.Items.SingleOrDefault(i => !i.IsForeign));
            Run(phone, times.SelectTimeToCommand, row);
            AnswerTime(phone, 6, 0);
            phone.Until(() => row.To == TimeSpan.FromHours(6));
            Run(phone, times.ShowEntryErrorCommand, row);
            Assert.Equal("Time From should be less than Time To", Press(phone, "OK"));
            Run(phone, times.SelectTimeToCommand, row);
            AnswerTime(phone, 9, 0);
            // At 7:00 to 9:00 the row overlaps the foreign 7:00 to 11:30 and points at it through
            // OverlappingItem.
            phone.Until(() => row.OverlappingItem == other);
            Run(phone, times.ShowEntryErrorCommand, row);
            Assert.Equal("There is an overlapping time ranges in time table (Other reports of this mechanic already have entries)", Press(phone, "OK"));
            Run(phone, times.CloseCommand, null);
            phone.Until(() => phone.Shown == page);

            Run(phone, Toolbar(page, "Submit.."), null);
            // Cancel dismisses the refusal; the form stays on top and the report is not
            // transmitted.
            Assert.StartsWith("Reports of other mechanics already cover", Press(phone, "Cancel"));
            Assert.Same(page, phone.Shown);
            Assert.False(form.ReportModel.IsTransmitted);

            // Deleting all entries leaves the other reports' entries on the sheet.
            Run(phone, form.OpenTimeReportingViewCommand, employee);
            times = (TimeReportingViewModel)phone.Until(() => phone.Shown as TimeReportingPage).BindingContext;
            phone.Until(() => times.Items.Any(i => i.IsForeign) && times.Items.Any(i => !i.IsForeign));
            Run(phone, times.DeleteAllCommand, null);
            Assert.Equal("All existing entries will be deleted", Press(phone, "Delete"));
            // Only own rows are deleted, so the wait ends when every remaining row is foreign.
            phone.Until(() => times.Items.All(i => i.IsForeign));
            Assert.Equal((TimeSpan.FromHours(7), TimeSpan.FromHours(11.5)), times.Items.Select(i => (i.From.Value, i.To.Value)).Single());
        }

        /// <summary>
        /// K300's report is started before the default site is set and has no site, while M100's
        /// and M200's get one. Long taps select all three and turn on multiple selection.
        /// Submitting them is refused as a whole because one site is missing, and nothing is
        /// transmitted. After K300 is taken out, the other two are submitted together and selection
        /// mode ends. A long tap on a transmitted row does not start a new selection.
        /// </summary>
        [Fact]
        public void SeveralReportsAreSubmittedAtOnceOnlyWhenEachHasASite()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var settings = Mvx.IoCProvider.Resolve<ISettingsAdapter>();
            var withoutSite = StartReport(phone, "K300").ReportModel.Guid;
            settings.DefaultConstructionSite = (4712, "Werkhof");
            var sent = new[] { StartReport(phone, "M100").ReportModel.Guid, StartReport(phone, "M200").ReportModel.Guid };
            var reports = OpenMenu<ReportsViewModel, ReportsPage>(phone, MainMenuItemViewModel.Types.Reports).ListViewModel;
            var list = Phone.Descendants(phone.Shown).OfType<ExtendedRadListView>().Single();
            var rows = phone.Until(() => reports.Reports?.Count == 3 ? reports.Reports : null);

            foreach (var row in rows)
                Run(phone, list.LongTapCommand, row);
            Assert.True(reports.IsMultipleSelectionEnabled);
            Run(phone, reports.SubmitAllSelectedCommand, null);
            Assert.Equal("Construction site is required to report this activity", Press(phone, "Cancel"));
            Assert.All(rows, row => Assert.False(row.IsTransmitted));

            // A further long tap on a selected row takes it out of the selection.
            Run(phone, list.LongTapCommand, rows.Single(r => r.Model.Guid == withoutSite));
            Run(phone, reports.SubmitAllSelectedCommand, null);
            Assert.Equal("Do you want submit all completed reports?", Press(phone, "Submit all completed reports"));
            phone.Until(() => !reports.IsMultipleSelectionEnabled);
            // Exactly the two reports with a site are transmitted; both sides are sorted so their
            // order does not matter.
            Assert.Equal(sent.OrderBy(g => g), rows.Where(r => r.IsTransmitted).Select(r => r.Model.Guid).OrderBy(g => g));
            Run(phone, list.LongTapCommand, rows.First(r => r.IsTransmitted));
            Assert.False(reports.IsMultipleSelectionEnabled);
            var machine = OpenMachine(phone, "M200");
            // The submitted report shows in M200's history for today with the activity "Diverses".
            phone.Until(() => machine.HistoryViewModel?.Any(h => h.Model.Date == DateTime.Today && h.Model.Activity == "Diverses"));
        }

        /// <summary>
        /// After Cancel the form stays on top, and only after Delete do both the reports list and
        /// the reports service hold no reports.
        /// </summary>
        [Fact]
        public void AReportIsDeletedOnlyOnceTheDeleteIsConfirmed()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var reports = OpenMenu<ReportsViewModel, ReportsPage>(phone, MainMenuItemViewModel.Types.Reports);
            Run(phone, reports.NewReportCommand, null);
            var form = ShownForm(phone);
            var page = phone.Shown;

            Run(phone, Toolbar(page, "Delete.."), null);
            Press(phone, "Cancel");
            Assert.Same(page, phone.Shown);
            Run(phone, Toolbar(page, "Delete.."), null);
            Press(phone, "Delete");

            phone.Until(() => phone.Shown is ReportsPage && reports.ListViewModel.Reports?.Count == 0);
            // Done drives the phone until the service's load completes, so the stored reports are
            // checked directly and not only through the list.
            Assert.Empty(Done(phone, Mvx.IoCProvider.Resolve<IReportsService>().LoadReportsAsync()));
        }

        /// <summary>
        /// Filtering employees by "bru" leaves only P2. Marking P2 as favourite puts it first the
        /// next time the picker opens, and cancelling adds nobody. With function F2 also marked as
        /// favourite in the material picker, the next report starts with Brunner and an
        /// "Elektriker" line.
        /// </summary>
        [Fact]
        public void PickersSearchAndMarkFavouritesWhichPrefillTheNextReport()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = StartReport(phone, "M200");

            Run(phone, form.AddEmployeeCommand, null);
            var page = phone.Until(() => phone.Shown as EmployeePickerPage);
            var employees = (EmployeePickerViewModel)page.BindingContext;
            phone.Until(() => employees.Data);
            employees.FilterText = "bru";
            var brunner = phone.Until(() => employees.Data.Count == 1 ? employees.Data.Single() : null);
            Assert.Equal("P2", brunner.Model.Inr);
            // The page's list is bound to the picker's Data collection itself.
            Assert.Same(employees.Data, List(page).ItemsSource);
            Run(phone, employees.SetFavoriteCommand, brunner);
            phone.Until(() => brunner.IsFavorite);
            employees.FilterText = "xyz";
            phone.Until(() => employees.Data.Count == 0);
            // With no match, the picker's empty view is shown.
            Assert.True(Phone.Descendants(page).OfType<PickerEmptyView>().Single().IsVisible);
            Run(phone, employees.CancelCommand, null);
            phone.Until(() => phone.Shown is ServiceEditFormPage);
            Assert.Empty(form.Employees);

            Run(phone, form.AddEmployeeCommand, null);
            employees = (EmployeePickerViewModel)phone.Until(() => phone.Shown as EmployeePickerPage).BindingContext;
            // The first entry is read once Data has loaded; the favourite must lead the list.
            var first = phone.Until(() => employees.Data?.First());
            Assert.Equal("P2", first.Model.Inr);
            Assert.True(first.IsFavorite);
            Run(phone, employees.CancelCommand, null);
            // AddMaterialCommand opens the function picker, where the favourite is set.
            Run(phone, form.AddMaterialCommand, null);
            var functions = (FunctionPickerViewModel)phone.Until(() => phone.Shown as FunctionPickerPage).BindingContext;
            var electrician = phone.Until(() => functions.Data?.Single(f => f.Model.Nr == "F2"));
            Run(phone, functions.SetFavoriteCommand, electrician);
            phone.Until(() => electrician.IsFavorite);
            Run(phone, functions.CancelCommand, null);
            phone.Until(() => phone.Shown is ServiceEditFormPage);

            var next = StartReport(phone, "M100");
            var prefilled = phone.Until(() => next.Employees.SingleOrDefault());
            Assert.Equal("Brunner", prefilled.Name);
            Assert.Contains(prefilled.ReportItems, line => line.Text == "Elektriker");
        }

        /// <summary>
        /// Runs the machine's NewReportCommand, then waits in ShownForm until the new report is
        /// loaded.
        /// </summary>
        private static ServiceEditFormViewModel StartReport(Phone phone, string inr)
        {
            Run(phone, OpenMachine(phone, inr).NewReportCommand, null);
            return ShownForm(phone);
        }

        private static MachineDetailsViewModel OpenMachine(Phone phone, string inr)
        {
            phone.Shown.Navigation.PopToRootAsync();
            var machines = OpenMenu<MachinesViewModel, MachinesPage>(phone, MainMenuItemViewModel.Types.Machines);
            // Picks the first machine with the given number once the list has loaded; selecting it
            // opens its details.
            machines.ListViewModel.SelectedItem = phone.Until(() => machines.ListViewModel.Machines?.FirstOrDefault(m => m.Model.Inr == inr));
            // The property pattern requires the shown details to belong to inr, so details still
            // shown from an earlier machine are not returned.
            return phone.Until(() => (phone.Shown as MachineDetailsPhonePage)?.Content.BindingContext is MachineDetailsViewModel { Model.Inr: var shown } details && shown == inr ? details : null);
        }

        /// <summary>The report form on top, once its report and documents are loaded.</summary>
        private static ServiceEditFormViewModel ShownForm(Phone phone)
        {
            // The form's view model is the binding context of the page's Content, not of the page
            // itself.
            var form = (ServiceEditFormViewModel)phone.Until(() => phone.Shown as ServiceEditFormPage).Content.BindingContext;
            // A form whose InvNo is null is returned without waiting for its
            // DocumentsBrowserViewModel.
            phone.Until(() => form.ReportModel != null && (form.InvNo == null || form.DocumentsBrowserViewModel != null));
            return form;
        }

        private static TViewModel OpenMenu<TViewModel, TPage>(Phone phone, MainMenuItemViewModel.Types item) where TPage : Page
        {
            // The menu is the Master of the MasterDetailPage set as the app's main page.
            var menuPage = phone.Until(() => ((MasterDetailPage)Application.Current.MainPage).Master as MainMenuPage);
            ((MainMenuViewModel)menuPage.BindingContext).ActivateMenuItem(item, andNavigate: true);
            // The root of the section: its list may already have pushed the item opened last.
            return (TViewModel)phone.Until(() => (((MasterDetailPage)Application.Current.MainPage).Detail as NavigationPage)?.RootPage as TPage).BindingContext;
        }

        /// <summary>
        /// Single fails at once if no enabled item with this text exists, or if several do.
        /// </summary>
        private static System.Windows.Input.ICommand Toolbar(Page page, string text) =>
            page.ToolbarItems.Single(i => i.Text == text && ((Xamarin.Forms.ToolbarItem)i).IsEnabled).Command;

        /// <summary>Presses a button or choice of the topmost Android dialog, and gives its message.</summary>
        private static string Press(Phone phone, string text)
        {
            // Waits until the topmost dialog is an AlertDialog offering this choice, so a dialog
            // that is still closing or of another kind is passed over.
            var dialog = phone.Until(() => Phone.Dialogs.LastOrDefault() is Android.App.AlertDialog shown && shown.Choices.Contains(text) ? shown : null);
            dialog.Press(text);
            // Returning only after the dialog closes keeps the next Press from finding the same
            // dialog again.
            phone.Until(() => !dialog.IsShowing);
            return dialog.Message;
        }

        private static EmployeeProfessionReportItemViewModel AddEmployee(Phone phone, ServiceEditFormViewModel form, string inr)
        {
            Run(phone, form.AddEmployeeCommand, null);
            var picker = (EmployeePickerViewModel)phone.Until(() => phone.Shown as EmployeePickerPage).BindingContext;
            // The employee is ticked in the picker and then confirmed with SelectCommand.
            phone.Until(() => picker.Data?.FirstOrDefault(e => e.Model.Inr == inr)).IsSelected = true;
            Run(phone, picker.SelectCommand, null);
            // Waits until the employee appears with at least one report item, and returns the
            // first as the employee line.
            var employee = phone.Until(() => form.Employees.FirstOrDefault(e => e.InvNo == inr && e.ReportItems.Any()));
            return (EmployeeProfessionReportItemViewModel)employee.ReportItems.First();
        }

        /// <summary>Types the given from/to times into the employee line's time sheet, then closes it.</summary>
        private static void ReportTime(Phone phone, ServiceEditFormViewModel form, EmployeeProfessionReportItemViewModel line, params (int, int, int, int)[] spans)
        {
            Run(phone, form.OpenTimeReportingViewCommand, line);
            var times = (TimeReportingViewModel)phone.Until(() => phone.Shown as TimeReportingPage).BindingContext;
            foreach (var (fromHour, fromMinute, toHour, toMinute) in spans)
            {
                // Each span fills the last own row that is not completed yet; a finished row makes
                // the sheet append the next open row.
                var row = phone.Until(() => times.Items.LastOrDefault(i => !i.IsForeign && !i.IsCompleted));
                Run(phone, times.SelectTimeFromCommand, row);
                AnswerTime(phone, fromHour, fromMinute);
                Run(phone, times.SelectTimeToCommand, row);
                AnswerTime(phone, toHour, toMinute);
                // Waiting for To keeps the next span from taking the same row before the sheet has
                // updated.
                phone.Until(() => row.To == new TimeSpan(toHour, toMinute, 0));
            }
            Run(phone, times.CloseCommand, null);
            phone.Until(() => phone.Shown is ServiceEditFormPage);
        }

        /// <summary>Runs a command once it can run (as a button is enabled again once its last run ended).</summary>
        private static void Run(Phone phone, System.Windows.Input.ICommand command, object parameter)
        {
            phone.Until(() => command.CanExecute(parameter));
            command.Execute(parameter);
        }

        /// <summary>
        /// Taps the attachments button, chooses the action, and answers the phone's picker with the
        /// given files of the phone's folders; gives the rename popup that follows.
        /// </summary>
        private static DocumentBatchRenameViewModel Attach(Phone phone, Button attach, string action, params string[] files)
        {
            // The button opens a choice dialog, and the action's text is pressed there.
            Run(phone, attach.Command, null);
            Press(phone, action);
            // The pending result is the picker the app started; its Key is passed back below as
            // the request code.
            var picker = phone.Until(() => phone.Activity.PendingResults.SingleOrDefault());
            var uris = files.Select(name =>
            {
                var path = System.IO.Path.Combine(phone.DataFolder, name);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                // Each file gets the bytes decoded from Png and is written under the phone's data
                // folder, with its directories created first.
                System.IO.File.WriteAllBytes(path, Convert.FromBase64String(Png));
                return Android.Net.Uri.FromFile(new Java.IO.File(path));
            }).ToList();
            var answer = new Android.Content.Intent();
            // One file goes back as the Intent's Data. Several go as ClipData, with the first item
            // given to the constructor and the rest added after it.
            if (files.Length == 1)
                answer.Data = uris[0];
            else
            {
                answer.ClipData = new Android.Content.ClipData("images", new Android.Content.ClipData.Item(uris[0]));
                uris.Skip(1).ToList().ForEach(uri => answer.ClipData.AddItem(new Android.Content.ClipData.Item(uri)));
            }
            // Delivers the answer as the picker's result with Result.Ok, as if the files had been
            // chosen on the phone.
            new Android.App.Instrumentation().CallActivityOnActivityResult(phone.Activity, picker.Key, Android.App.Result.Ok, answer);
            return (DocumentBatchRenameViewModel)phone.Until(() => phone.Shown as DocumentBatchRenamePage).BindingContext;
        }

        /// <summary>
        /// Base64 content written into every file that Attach creates.
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        /// <summary>Runs the main thread until the task is done, and gives its result.</summary>
        private static T Done<T>(Phone phone, System.Threading.Tasks.Task<T> task)
        {
            phone.Until(() => task.IsCompleted);
            return task.Result;
        }

        /// <summary>
        /// Single fails the test if the page has no CollectionView or several.
        /// </summary>
        private static CollectionView List(Page picker) => Phone.Descendants(picker).OfType<CollectionView>().Single();

        private static void AnswerTime(Phone phone, int hour, int minute)
        {
            // Answers the newest time picker; UpdateTime takes a 24-hour hour, so (11, 30) sets
            // 11:30.
            var dialog = phone.Until(() => Phone.Dialogs.OfType<Android.App.TimePickerDialog>().LastOrDefault());
            dialog.UpdateTime(hour, minute);
            dialog.Press("OK");
        }
    }
}

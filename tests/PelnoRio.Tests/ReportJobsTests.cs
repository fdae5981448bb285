/*
 * Drives service-report jobs end to end through a started Phone whose main-thread queue only moves
 * while Until, or Done through it, is running, so every wait below goes through Until. Each test
 * starts a BackendHost and a signed-in Phone on its URL, reaches pages through the menu or a
 * machine or maintenance row, and acts through view-model commands, picker lists and Android
 * dialogs. It then checks both what the form shows and what IReportsService loads back. The
 * private helpers at the end wrap the shared steps: opening menus and forms, picking and ticking
 * picker rows, pressing dialog buttons and waiting for tasks.
 */
using System;
using System.Linq;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.Pickers;
using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.Pickers;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.UI.Pages.Main;
using PelnoRio.UI.Pages.Maintenance;
using PelnoRio.UI.Pages.Pickers;
using PelnoRio.UI.Pages.Reports;
using Xamarin.Forms;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// The service-report jobs, each driven from its start through the real pages, their view
    /// models and commands, the app's services and the Backend stand-in.
    /// </summary>
    public class ReportJobsTests
    {
        [Fact]
        public void AReportStartedFromAMachineIsContinuedFromIt()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            // The default construction site is set before any report exists, so the new form below
            // is expected to show it as number and name joined by a space, here "4712 Werkhof".
            Mvx.IoCProvider.Resolve<ISettingsAdapter>().DefaultConstructionSite = (4712, "Werkhof");
            var details = OpenMachine(phone, "M100");
            // The machine has no report yet, so opening an existing one must not be offered before
            // the new-report command runs.
            Assert.False(details.CanOpenExistingReport);

            details.NewReportCommand.Execute(null);

            var form = ShownForm(phone);
            Assert.Equal(DateTime.Today, form.Date);
            Assert.Equal("M100 Radlader L 550", form.Equipment);
            Assert.Equal("4712 Werkhof", form.ConstructionSite);
            var guid = form.ReportModel.Guid;
            // PopAsync is not awaited; the pop and the report's saving only happen as Until runs
            // the main loop, which is why the next line waits for the flag.
            phone.Shown.Navigation.PopAsync();
            phone.Until(() => details.CanOpenExistingReport);

            // Opening the existing report must bring back the same report, checked by its Guid
            // rather than by its field values.
            details.OpenReportCommand.Execute(null);

            Assert.Equal(guid, ShownForm(phone).ReportModel.Guid);
        }

        [Fact]
        public void AReportStartedFromAPlannedMaintenanceIsPlannedAndHasTheFavouriteEmployees()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var pickers = Mvx.IoCProvider.Resolve<IPickerService>();
            // The employee list is loaded straight from the picker service and the row with id P1
            // is marked as a favourite before any report exists, so a new report can pick it up.
            var huber = Done(phone, pickers.GetEmployeesAsync()).Data.Single(e => e.Id == "P1").Model;
            Assert.True(Done(phone, pickers.SetFavoriteAsync(huber)));
            var maintenance = OpenMenu<MaintenanceViewModel, MaintenancePage>(phone, MainMenuItemViewModel.Types.Maintenance);
            // Selecting the list row is what navigates; the row is awaited because the services
            // list loads asynchronously and is null until then.
            maintenance.ListViewModel.SelectedItem = phone.Until(() => maintenance.ListViewModel.Services?.FirstOrDefault(m => m.Model.InvNo == "M200"));
            var details = (MaintenanceDetailsViewModel)phone.Until(() => phone.Shown as MaintenanceDetailsPhonePage).BindingContext;

            details.NewReportCommand.Execute(null);

            var form = ShownForm(phone);
            Assert.Equal("Reparatur", form.Activity);
            // A report started from a planned maintenance begins as Planned and is linked to that
            // maintenance by its Guid.
            Assert.Equal(ReportStatus.Planned, form.StatusValue);
            Assert.Equal(details.Model.Guid, form.ReportModel.MaintenanceGuid);
            // Typing text is expected to move the report from Planned to InWork straight away, as
            // the next assertion checks without waiting.
            form.Text = "Ölwechsel";
            Assert.Equal(ReportStatus.InWork, form.ReportModel.Status);
            // The favourite employee is added in the background, so the form's employee list is
            // polled until it holds exactly one entry.
            var employee = phone.Until(() => form.Employees.SingleOrDefault());
            Assert.Equal("Huber", employee.Name);
            phone.Shown.Navigation.PopAsync();
            phone.Until(() => details.CanOpenExistingReport);
            details.OpenReportCommand.Execute(null);
            // Reopening reads the employee back from storage, so this checks that the favourite
            // was saved with the report and not only shown.
            Assert.Equal("Huber", phone.Until(() => ShownForm(phone).Employees.SingleOrDefault())?.Name);
        }

        [Fact]
        public void TheReportsListFiltersByTextAndModeAndOpensTheChosenReport()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var service = Mvx.IoCProvider.Resolve<IReportsService>();
            // Three reports are stored through the service before the list opens: one transmitted
            // and two not, so the mode filters below have something to separate.
            foreach (var (inr, text, sent) in new[] { ("M100", "Radlader L 550", true), ("M200", "Bagger E 45", false), ("K300", "Turmdrehkran 71 EC", false) })
            {
                var report = Done(phone, service.CreateNewAsync());
                (report.MachineInvNo, report.MachineText, report.IsTransmitted) = (inr, text, sent);
                Assert.True(Done(phone, service.UpdateAsync(report)));
            }
            var reports = OpenMenu<ReportsViewModel, ReportsPage>(phone, MainMenuItemViewModel.Types.Reports);
            var view = (ReportsListView)((ContentPage)phone.Shown).Content;
            // Until returns on any non-null value, so the lambda returns null until exactly three
            // rows are built, and the list of rows once they are.
            Assert.Equal(3, phone.Until(() => Rows(view).Count == 3 ? Rows(view) : null).Count);

            // The filter is lower case while the machine text is "Bagger E 45", so matching is
            // expected to ignore case; the row's Details joins number and text with " - ".
            reports.ListViewModel.FilterText = "bagger";
            Assert.Equal("M200 - Bagger E 45", Rows(view).Single().Details);

            reports.ListViewModel.FilterText = "";
            reports.ListViewModel.SelectModeCommand.Execute(null);
            Press(phone, "Active reports");
            // Rows are sorted on both sides before comparing, because the list's order of the two
            // non-transmitted reports is not what this test checks.
            Assert.Equal(new[] { "M200", "K300" }.OrderBy(x => x), Rows(view).Select(r => r.Model.MachineInvNo).OrderBy(x => x));
            reports.ListViewModel.SelectModeCommand.Execute(null);
            // Cancel in the mode dialog must leave the last chosen mode, so the two active rows
            // stay.
            Press(phone, "Cancel");
            Assert.Equal(2, Rows(view).Count);
            reports.ListViewModel.SelectModeCommand.Execute(null);
            Press(phone, "Not-active reports");
            var sentRow = Rows(view).Single();
            Assert.True(sentRow.IsTransmitted);

            // The tap is sent by running the row view's tap gesture commands directly, picking the
            // view whose BindingContext is the transmitted row.
            Tap(Phone.Descendants(view).OfType<View>().First(v => v.BindingContext == sentRow));

            var form = ShownForm(phone);
            Assert.Equal(sentRow.Model.Guid, form.ReportModel.Guid);
            // A transmitted report opens read-only and cannot be submitted again.
            Assert.True(form.IsReadOnly);
            Assert.False(form.CanSubmit);
        }

        [Fact]
        public void ABlankReportGetsItsMachineFromThePickerAndOnlyThenCanBeSubmitted()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var reports = OpenMenu<ReportsViewModel, ReportsPage>(phone, MainMenuItemViewModel.Types.Reports);
            reports.NewReportCommand.Execute(null);
            var form = ShownForm(phone);
            var page = phone.Shown;
            Assert.Null(form.Equipment);
            // ToolbarItems is never null, so this Until returns after one pass of the main loop,
            // and the missing Submit item is checked on that first list.
            Assert.DoesNotContain("Submit..", phone.Until(() => page.ToolbarItems.Select(i => i.Text).ToList()));

            form.SelectEquipmentCommand.Execute(null);
            ((MachinePickerViewModel)phone.Until(() => phone.Shown as MachinePickerPage).BindingContext).CancelCommand.Execute(null);
            phone.Until(() => phone.Shown == page);
            Assert.True(form.CanSelectEquipment);
            Assert.False(form.CanSubmit);

            form.SelectEquipmentCommand.Execute(null);
            Pick(phone, phone.Until(() => phone.Shown as MachinePickerPage), "M200");

            phone.Until(() => form.Equipment == "M200 Bagger E 45");
            Assert.True(form.CanSubmit);
            // Once a machine is set it can no longer be chosen again, while submitting becomes
            // possible.
            Assert.False(form.CanSelectEquipment);
            phone.Until(() => page.ToolbarItems.Any(i => i.Text == "Submit.."));
            // The report is reloaded from the service until a stored copy carries a machine
            // number, since the form saves in the background after the pick.
            var stored = phone.Until(() => Done(phone, Mvx.IoCProvider.Resolve<IReportsService>().LoadReportsAsync()).SingleOrDefault(r => r.Model.MachineInvNo != null)).Model;
            Assert.Equal(("M200", "Bagger E 45"), (stored.MachineInvNo, stored.MachineText));
        }

        [Fact]
        public void TheReportHeaderIsFilledAndEveryChangeIsStored()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = NewReport(phone);

            form.SelectDateCommand.Execute(null);
            var datePicker = phone.Until(() => Phone.Dialogs.LastOrDefault() as Android.App.DatePickerDialog);
            // UpdateDate takes a zero-based month as Android's date picker does, so month 4
            // becomes May, which the assertions below expect.
            datePicker.UpdateDate(2024, 4, 17);
            Press(phone, "OK");
            form.SelectActivityCommand.Execute(null);
            Pick(phone, phone.Until(() => phone.Shown as ReportActivityPickerPage), "2");
            form.SelectConstructionSiteCommand.Execute(null);
            Pick(phone, phone.Until(() => phone.Shown as ProjectPickerPage), "4711");
            form.Text = "Hydraulik undicht";
            // The hour reading uses a comma as decimal separator and is expected to be stored as
            // 2510.5.
            form.ConterReadingHStr = "2510,5";
            form.ConterReadingKmStr = "12";
            // After a valid km value of 12, the text "abc" sets the parse-error flag but the last
            // valid 12 stays in the stored report, as checked below.
            form.ConterReadingKmStr = "abc";

            // The construction site and the checklist arrive asynchronously after the picks, so
            // both are awaited before the assertions.
            phone.Until(() => form.ConstructionSite);
            phone.Until(() => form.HasChecklist);
            Assert.Equal(new DateTime(2024, 5, 17), form.Date);
            Assert.Equal("Service", form.Activity);
            Assert.Equal("4711 Neubau Seestrasse", form.ConstructionSite);
            Assert.True(form.HasConterReadingKmParsingError);
            Assert.False(form.HasConterReadingHParsingError);
            // The stored report is reloaded until its km value is non-zero, which means the saves
            // from the edits above have reached storage.
            var stored = phone.Until(() => Done(phone, Mvx.IoCProvider.Resolve<IReportsService>().LoadReportsAsync()).SingleOrDefault(r => r.Model.ValueKm != 0)).Model;
            Assert.Equal((new DateTime(2024, 5, 17), "Service", 2L, 4711L, "Neubau Seestrasse", "Hydraulik undicht", 2510.5m, 12m),
                (stored.Date, stored.Activity, stored.ActivityId, stored.ConstructionSite, stored.ConstructionSiteDescription, stored.Text, stored.ValueH, stored.ValueKm));
        }

        [Fact]
        public void ThePlaceIsLocatedAndACancelOrARefusedPermissionKeepsIt()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = NewReport(phone);
            var locations = (Android.Locations.LocationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService);
            // A test GPS provider and a geocoder address are registered so locating the place can
            // finish; the toasts are cleared so only later ones are counted.
            locations.AddTestProvider(Android.Locations.LocationManager.GpsProvider);
            Android.Locations.Geocoder.AddTestAddress(new Android.Locations.Address { Latitude = 47.372, Longitude = 8.542, PostalCode = "8001", Locality = "Zürich" });
            Phone.TakeToasts();

            form.LocalePlaceCommand.Execute(null);
            phone.Until(() => Phone.Dialogs.OfType<Android.App.ProgressDialog>().Any());
            phone.Until(() =>
            {
                // The test location is set on every poll, because the form may start listening
                // only after the progress dialog appears; a single early fix could be missed.
                locations.SetTestProviderLocation(Android.Locations.LocationManager.GpsProvider, new Android.Locations.Location("gps") { Latitude = 47.37, Longitude = 8.54 });
                return form.Place;
            });
            Assert.Equal("8001 Zürich", form.Place);
            phone.Until(() => form.LocalePlaceCommand.CanExecute(null));
            form.LocalePlaceCommand.Execute(null);
            phone.Until(() => Phone.Dialogs.OfType<Android.App.ProgressDialog>().Any());
            // Cancelling a second locate through its progress dialog must keep the place already
            // found and show no toast.
            Press(phone, "Cancel");
            phone.Until(() => form.LocalePlaceCommand.CanExecute(null));
            Assert.Empty(Phone.TakeToasts());

            var permissions = new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" };
            var system = new Android.App.Instrumentation();
            try
            {
                // Both location permissions are first answered as denied, so the next locate has
                // to request them again.
                system.CallActivityOnRequestPermissionsResult(phone.Activity, 0, permissions, new[] { Android.Content.PM.Permission.Denied, Android.Content.PM.Permission.Denied });
                form.LocalePlaceCommand.Execute(null);
                phone.Until(() => phone.Activity.PendingPermissionRequests.Count > 0);
                var request = phone.Activity.PendingPermissionRequests.Single();
                // The pending request is answered with Denied for each permission it asked for,
                // using its own request code.
                system.CallActivityOnRequestPermissionsResult(phone.Activity, request.Key, request.Value, request.Value.Select(_ => Android.Content.PM.Permission.Denied).ToArray());
                Assert.Equal("You should enable Location permission to let app get your current location", phone.Until(() => Phone.TakeToasts().SingleOrDefault()));
            }
            finally
            {
                // Both permissions are granted again even when an assertion above fails, so the
                // permission answers left behind are granted ones.
                system.CallActivityOnRequestPermissionsResult(phone.Activity, 0, permissions, new[] { Android.Content.PM.Permission.Granted, Android.Content.PM.Permission.Granted });
            }

            Assert.Equal("8001 Zürich", form.Place);
            // The place found first must also be the one in storage, not only on the form.
            Assert.Equal("8001 Zürich", Done(phone, Mvx.IoCProvider.Resolve<IReportsService>().LoadReportsAsync()).Single().Model.Place);
        }

        [Fact]
        public void EmployeesGetTheirFunctionAbsencesExpensesAndHoursAndAreDeletedAfterConfirming()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = NewReport(phone);

            form.AddEmployeeCommand.Execute(null);
            // Employees P2 and P3 are added together; each gets one function line after it
            // arrives.
            Tick(phone, phone.Until(() => phone.Shown as EmployeePickerPage), "P2", "P3");
            var brunner = phone.Until(() => form.Employees.FirstOrDefault(e => e.Name == "Brunner" && e.ReportItems.Any()));
            Assert.Equal("Elektriker", brunner.ReportItems.Single().Text);
            Assert.Equal("Mechaniker", phone.Until(() => form.Employees.FirstOrDefault(e => e.Name == "Meier")?.ReportItems.SingleOrDefault())?.Text);
            Phone.TakeToasts();
            phone.Until(() => form.AddEmployeeCommand.CanExecute(null));
            // Adding P2 a second time must only raise a toast and leave the two employees.
            form.AddEmployeeCommand.Execute(null);
            Tick(phone, phone.Until(() => phone.Shown as EmployeePickerPage), "P2");
            Assert.Equal("Employees Brunner already added to list. Skipping", phone.Until(() => Phone.TakeToasts().FirstOrDefault()));
            Assert.Equal(2, form.Employees.Count);

            form.AddEmployeeReportDataToEmployeeCommand.Execute(brunner);
            var picker = phone.Until(() => phone.Shown as EmployeeReportPickerPage);
            // The report picker has several segmented controls and only the visible one switches
            // its lists; segments 0, 1 and 2 are ticked in turn before one Select takes them all.
            var segments = Phone.Descendants(picker).OfType<Plugin.Segmented.Control.SegmentedControl>().First(s => s.IsVisible);
            TickRows(phone, picker, "F1");
            segments.SelectedSegment = 1;
            TickRows(phone, picker, "200");
            segments.SelectedSegment = 2;
            TickRows(phone, picker, "300");
            ((IMultiPickerViewModelBase)picker.BindingContext).SelectCommand.Execute(null);
            phone.Until(() => brunner.ReportItems.Count == 4);
            // The employee's own function row comes first, then the picked function, absence and
            // expense in segment order.
            Assert.Equal(new[] { "Elektriker", "Mechaniker", "Krankheit", "Verpflegung" }, brunner.ReportItems.Select(i => i.Text));

            brunner.ReportItems[0].ValueStr = "3,5";
            brunner.ReportItems[1].ValueStr = "2";
            brunner.ReportItems[2].ValueStr = "1";
            brunner.ReportItems[3].ValueStr = "4";
            // The fourth value goes from 4 to "x", which sets its parse error.
            brunner.ReportItems[3].ValueStr = "x";
            // The test expects 6.5, which is 3.5 + 2 + 1, with no part from the fourth row.
            phone.Until(() => brunner.TotalHours == "6.5");
            Assert.True(brunner.ReportItems[3].HasParsingError);
            var texts = Phone.Texts(((ContentPage)phone.Shown).Content);
            Assert.Contains("Brunner", texts);
            Assert.Contains("Krankheit", texts);
            Assert.Contains("6.5", texts);

            form.DeleteReportItemDataCommand.Execute(brunner.ReportItems[0]);
            // Each delete asks first; Cancel must keep the row and only Delete removes it, leaving
            // 2 + 1 = 3 hours.
            Press(phone, "Cancel");
            form.DeleteReportItemDataCommand.Execute(brunner.ReportItems[0]);
            Press(phone, "Delete");
            phone.Until(() => brunner.TotalHours == "3");
            Assert.Equal(3, brunner.ReportItems.Count);
            form.DeleteEmployeeCommand.Execute(form.Employees.Single(e => e.Name == "Meier"));
            Press(phone, "Delete");
            phone.Until(() => form.Employees.Count == 1);

            var lines = Done(phone, Mvx.IoCProvider.Resolve<IReportsService>().LoadEmployeesDataAsync(form.ReportModel.Guid)).Single();
            Assert.Equal("Brunner", lines.Name);
            // The stored hours are 2, 1 and 4: the deleted first row is gone, and the fourth row
            // keeps its last valid value 4 despite the later "x".
            Assert.Equal(new[] { 2m, 1m, 4m }, lines.ReportItems.Select(i => i.Model.Std));
        }

        [Fact]
        public void MaterialsGetQuantitiesAreDeletedAfterConfirmingAndAreLockedOnceTransmitted()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = NewReport(phone);

            form.AddMaterialCommand.Execute(null);
            // Two materials are picked through the function picker, a multiple-choice picker whose
            // rows have ids such as E-1.
            Tick(phone, phone.Until(() => phone.Shown as FunctionPickerPage), "E-1", "E-2");
            phone.Until(() => form.Materials.Count == 2);
            var oil = form.Materials.Single(m => m.InvNo == "E-1");
            oil.ValueStr = "12,5";
            // The invalid "viel" flags an error but the stored quantity stays the earlier 12,5,
            // read as 12.5.
            oil.ValueStr = "viel";
            Assert.True(oil.HasParsingError);
            Assert.Equal(("l", "4.8"), (oil.Unit, oil.Preis));
            form.DeleteMaterialCommand.Execute(form.Materials.Single(m => m.InvNo == "E-2"));
            Press(phone, "Cancel");
            Assert.Equal(2, form.Materials.Count);
            form.DeleteMaterialCommand.Execute(form.Materials.Single(m => m.InvNo == "E-2"));
            Press(phone, "Delete");
            phone.Until(() => form.Materials.Count == 1);

            var service = Mvx.IoCProvider.Resolve<IReportsService>();
            var stored = Done(phone, service.LoadMaterialsAsync(form.ReportModel.Guid)).Single().Model;
            Assert.Equal(("E-1", "Hydrauliköl HLP 46", 12.5m), (stored.Inr, stored.Bez, stored.Menge));
            Assert.True(QuantityEntry(phone).IsEnabled);
            // The report is marked transmitted and saved, then reopened from the reports list, so
            // the form is rebuilt in read-only state.
            form.ReportModel.IsTransmitted = true;
            Done(phone, service.UpdateAsync(form.ReportModel));
            phone.Shown.Navigation.PopAsync();
            var reports = (ReportsViewModel)phone.Until(() => phone.Shown as ReportsPage).BindingContext;
            // Selecting the only report navigates to its form; the new form is awaited until its
            // materials have loaded before the quantity field is checked.
            reports.ListViewModel.SelectedItem = reports.ListViewModel.Reports.Single();
            phone.Until(() => ShownForm(phone).Materials.Any());
            Assert.False(QuantityEntry(phone).IsEnabled);
        }

        [Fact]
        public void TheActivityChecklistIsTickedAndTheTicksAreStored()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var form = NewReport(phone);
            Assert.False(form.HasChecklist);
            form.SelectActivityCommand.Execute(null);
            // Activity id 2 is the one with a checklist, so HasChecklist only turns true after
            // this pick is applied.
            Pick(phone, phone.Until(() => phone.Shown as ReportActivityPickerPage), "2");
            phone.Until(() => form.HasChecklist);

            var checklist = OpenChecklist(phone, form);
            Assert.Equal(new[] { "1", "2", "10" }, checklist.Checklist.Select(g => g.Key));
            var items = checklist.Checklist.SelectMany(g => g).ToList();
            // The same title appears twice so its tick is set and then cleared; each change is
            // awaited before the next, leaving only the first title ticked.
            foreach (var title in new[] { "Probefahrt", "Ölstand geprüft", "Ölstand geprüft" })
            {
                var item = items.Single(i => i.Title == title);
                var ticked = item.IsSelected;
                checklist.ChangeItemSelectionCommand.Execute(item);
                phone.Until(() => item.IsSelected != ticked);
            }
            phone.Shown.Navigation.PopAsync();

            // Reopening reads the ticks back from storage, and all four items must still be listed
            // whether ticked or not.
            var reopened = OpenChecklist(phone, form).Checklist.SelectMany(g => g).ToList();
            Assert.Equal(new[] { "Probefahrt" }, reopened.Where(i => i.IsSelected).Select(i => i.Title));
            Assert.Equal(4, reopened.Count);
        }

        private static ActivityChecklistViewModel OpenChecklist(Phone phone, ServiceEditFormViewModel form)
        {
            // The form must be on top before the checklist opens, so the command is not run while
            // a previous page is still showing.
            phone.Until(() => phone.Shown is ServiceEditFormPage);
            form.OpenChecklistCommand.Execute(null);
            var checklist = (ActivityChecklistViewModel)phone.Until(() => phone.Shown as ActivityChecklistPage).BindingContext;
            // The checklist groups load after the page is shown, so they are awaited before being
            // read.
            phone.Until(() => checklist.Checklist);
            return checklist;
        }

        /// <summary>The quantity field of the report form's only material row.</summary>
        private static Entry QuantityEntry(Phone phone) =>
            Phone.Descendants(((ContentPage)phone.Shown).Content).OfType<Entry>().Single(e => e.BindingContext is MaterialReportItemViewModel);

        /// <summary>Ticks the rows of a multiple-choice picker whose ids are given, then selects them.</summary>
        private static void Tick(Phone phone, Page picker, params string[] ids)
        {
            // Rows are ticked and confirmed, then the wait holds until the picker has left the top
            // of the stack.
            TickRows(phone, picker, ids);
            ((IMultiPickerViewModelBase)picker.BindingContext).SelectCommand.Execute(null);
            phone.Until(() => phone.Shown != picker);
        }

        /// <summary>
        /// Ticks rows once the picker's list stays put: each load sets IsBusy, which the pull-to-refresh
        /// view answers with a forced reload, whose new rows replace the first ones.
        /// </summary>
        private static void TickRows(Phone phone, Page picker, params string[] ids)
        {
            // The picker page holds exactly one CollectionView, which carries its rows.
            var list = Phone.Descendants(picker).OfType<CollectionView>().Single();
            // Because changed starts at now, every call waits at least 300 ms, and any later
            // property change on the view model restarts that wait.
            var changed = DateTime.UtcNow;
            void Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e) => changed = DateTime.UtcNow;
            ((System.ComponentModel.INotifyPropertyChanged)picker.BindingContext).PropertyChanged += Changed;
            // The quiet period is required together with a loaded list and IsBusy false, so a
            // reload that begins just after loading is not missed.
            phone.Until(() => list.ItemsSource != null && !((IMultiPickerViewModelBase)picker.BindingContext).IsBusy && DateTime.UtcNow - changed > TimeSpan.FromMilliseconds(300));
            ((System.ComponentModel.INotifyPropertyChanged)picker.BindingContext).PropertyChanged -= Changed;
            foreach (var id in ids)
                list.SelectedItem = phone.Until(() => list.ItemsSource?.Cast<IMultiPickerItemViewModelBase>().FirstOrDefault(i => i.Id == id));
        }

        private static ServiceEditFormViewModel NewReport(Phone phone)
        {
            // New reports always start from the reports menu, so the tests that use this share one
            // start point.
            OpenMenu<ReportsViewModel, ReportsPage>(phone, MainMenuItemViewModel.Types.Reports).NewReportCommand.Execute(null);
            return ShownForm(phone);
        }

        /// <summary>Taps the row of a single-choice picker whose id is given.</summary>
        private static void Pick(Phone phone, PickerPageBase picker, string id)
        {
            var list = Phone.Descendants(picker).OfType<CollectionView>().Single();
            // Setting SelectedItem is the tap; a single-choice picker is expected to close itself,
            // which the next line waits for.
            list.SelectedItem = phone.Until(() => list.ItemsSource?.Cast<IPickerItemViewModelBase>().FirstOrDefault(i => i.Id == id));
            phone.Until(() => phone.Shown != picker);
        }

        /// <summary>The report rows the reports list shows.</summary>
        private static System.Collections.Generic.List<ReportItemViewModel> Rows(ReportsListView view) =>
            Phone.Descendants(view).OfType<View>().Where(v => v.Parent is StackLayout { Parent: ScrollView { Parent: Telerik.XamarinForms.DataControls.RadListView } })
                .Select(v => (ReportItemViewModel)v.BindingContext).ToList();

        /// <summary>Presses a button or choice of the topmost Android dialog.</summary>
        private static void Press(Phone phone, string text)
        {
            // Waits until the topmost dialog is an AlertDialog; any other kind on top keeps the
            // wait going until it times out.
            var dialog = phone.Until(() => Phone.Dialogs.LastOrDefault() as Android.App.AlertDialog);
            // Press returns false when no button or choice has that text; the failure message then
            // lists the choices that were there.
            Assert.True(dialog.Press(text), string.Join(", ", dialog.Choices));
            // Waiting until the dialog closes lets whatever the press started run before the
            // caller goes on.
            phone.Until(() => !dialog.IsShowing);
        }

        private static void Tap(View view)
        {
            // Only tap recognizers with a command are run, each with its own parameter; a row
            // without one does nothing.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.Command?.Execute(tap.CommandParameter);
        }

        /// <summary>Runs the main thread until the task is done, and gives its result.</summary>
        private static T Done<T>(Phone phone, System.Threading.Tasks.Task<T> task)
        {
            // A failed or cancelled task also counts as completed, and then Result throws its
            // error into the test.
            phone.Until(() => task.IsCompleted);
            return task.Result;
        }

        private static TViewModel OpenMenu<TViewModel, TPage>(Phone phone, MainMenuItemViewModel.Types item) where TPage : Page
        {
            // The menu page is the master of the MasterDetailPage that is the app's main page; it
            // is awaited because the main page is set during start.
            var menuPage = phone.Until(() => ((MasterDetailPage)Application.Current.MainPage).Master as MainMenuPage);
            ((MainMenuViewModel)menuPage.BindingContext).ActivateMenuItem(item, andNavigate: true);
            // The cast to TViewModel fails if the page's BindingContext is not of that type.
            return (TViewModel)phone.Until(() => phone.Shown as TPage).BindingContext;
        }

        private static MachineDetailsViewModel OpenMachine(Phone phone, string inr)
        {
            // After a signed-in start the machines page is expected on top, so the machine list is
            // reached without using the menu.
            var machines = (MachinesViewModel)phone.Until(() => phone.Shown as MachinesPage).BindingContext;
            machines.ListViewModel.SelectedItem = phone.Until(() => machines.ListViewModel.Machines?.FirstOrDefault(m => m.Model.Inr == inr));
            return (MachineDetailsViewModel)phone.Until(() => phone.Shown as MachineDetailsPhonePage).BindingContext;
        }

        private static ServiceEditFormViewModel ShownForm(Phone phone)
        {
            var form = (ServiceEditFormViewModel)phone.Until(() => phone.Shown as ServiceEditFormPage).BindingContext;
            // The form's report model is loaded or created asynchronously, and callers read it at
            // once, so it is awaited here.
            phone.Until(() => form.ReportModel);
            return form;
        }
    }
}

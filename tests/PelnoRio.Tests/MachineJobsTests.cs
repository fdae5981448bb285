using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.Services.History;
using PelnoRio.Core.Services.Machines;
using PelnoRio.Core.ViewModels.Documents;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.Droid.Adapters;
using PelnoRio.UI.Pages.Documents;
using PelnoRio.UI.Pages.History;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.UI.Pages.Main;
using PelnoRio.UI.Pages.Maintenance;
using PelnoRio.UI.Views;
using PelnoRio.UI.Views.GoogleMaps;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// Browsing machines, their details, documents and the planned maintenance, driven through
    /// the real pages, view models and services against the Backend stand-in.
    /// </summary>
    public class MachineJobsTests
    {
        /// <summary>
        /// Expected Base64 of the machine picture; the details view model and the file opened in
        /// the previewer are both compared with it, so the bytes must arrive unchanged.
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        [Fact]
        public void TheMachinesListIsSortedGroupedByLevelsSearchableAndRefreshed()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var page = phone.Until(() => phone.Shown as MachinesPage);
            var list = ((MachinesViewModel)page.BindingContext).ListViewModel;
            var machines = phone.Until(() => list.Machines);
            var view = Phone.Descendants(page).OfType<RadListView>().Single();

            // The loaded machines come sorted by Inr.
            Assert.Equal(new[] { "K300", "M100", "M200" }, machines.Select(m => m.Inr));
            // Rows run first-level header, second-level header, then items; groups sort by name at
            // each level, which is why M200 under Bagger comes before M100 under Radlader.
            Assert.Equal(new[] { "Erdbau", "Bagger", "M200", "Radlader", "M100", "Hochbau", "Krane", "K300" }, Rows(view).Select(Inr));

            // Filtering is case-insensitive and also matches level names; groups with no matching
            // machine lose their headers too.
            list.FilterText = "BAGGER";
            Assert.Equal(new[] { "Erdbau", "Bagger", "M200" }, Rows(view).Select(Inr));
            // "k3" matches part of an Inr, so only K300 and its two headers remain.
            list.FilterText = "k3";
            Assert.Equal(new[] { "Hochbau", "Krane", "K300" }, Rows(view).Select(Inr));
            // With no match not even headers are left.
            list.FilterText = "Walze";
            Assert.Empty(Rows(view));

            // Setting the pull-to-refresh flag starts a reload; the test waits until a new
            // Machines collection has replaced the old one and loading has ended.
            view.IsPullToRefreshActive = true;
            phone.Until(() => list.Machines != machines && !list.IsBusy);
            Assert.Equal(3, list.Machines.Count);
        }

        /// <summary>
        /// The rows show the gate the service applies: levels for 21.0.4 and from 21.2.1 on,
        /// history for 21.0.4 and from 21.2.0 on, and a version that is not a number counts as
        /// newest.
        /// </summary>
        [Theory]
        [InlineData("20.9.0", false, false)]
        [InlineData("21.0.4", true, true)]
        [InlineData("21.1.9", false, false)]
        [InlineData("21.2.0", false, true)]
        [InlineData("21.2.1", true, true)]
        [InlineData("22.0", true, true)]
        [InlineData("Develop-Version", true, true)]
        public async Task LevelsAndHistoryComeOnlyFromTheServerVersionsThatHaveThem(string version, bool groupable, bool history)
        {
            using var app = new AppHarness();
            // Stored as the signed-in user so the services build their URLs from ws.example and
            // the DEMO domain.
            var answer = new LoginResponseModel { Data = new LoginResponseModel.DataModel { DblibWebSrvcURI = "https://ws.example", Domains = new[] { new LoginResponseModel.DomainModel { Name = "DEMO" } } } };
            app.Resolve<ISettingsAdapter>().SaveUserInformation("max", "pw", answer, answer.Data.Domains[0], new UsergroupResponseModel { Data = new UsergroupResponseModel.DataModel() });
            app.Server.Routes["ws.example/webapi/version"] = _ => FakeServer.Json($"{{\"Version\":\"{version}\"}}");
            // One route answers both requests: a query naming HISTORY gets one history row for A1,
            // anything else gets B2 with a first level and A1 without.
            app.Server.Routes["ws.example/webapi/DEMO/"] = request => FakeServer.Json(request.RequestUri.Query.Contains("HISTORY")
                ? "[{\"INR\":\"A1\",\"DATUM\":\"2023-05-01T00:00:00\"}]" : "[{\"INR\":\"B2\",\"STUFE1\":\"X\"},{\"INR\":\"A1\"}]");

            var result = await app.Resolve<IMachinesService>().GetMachinesAsync();

            Assert.Equal(groupable, result.Data.IsGroupable);
            // B2 is sent first, so the order proves the service sorts by Inr.
            Assert.Equal(new[] { "A1", "B2" }, result.Data.Select(m => m.Inr));
            // A1 has no level, so its first group key is "#".
            Assert.Equal("#", result.Data[0].GroupKeyFirst);
            // For versions without history the service yields an empty list, so the count is 0.
            Assert.Equal(history ? 1 : 0, (await app.Resolve<IMaintenanceHistoryService>().GetHistoryAsync("A1")).Data.Count);
        }

        [Fact]
        public void TheLastOpenedMachineOpensAgainWhenTheMachinesComeBack()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            // Opening M200 is what makes it the last opened machine.
            OpenMachine(phone, "M200");

            OpenMenu<MaintenancePage>(phone, MainMenuItemViewModel.Types.Maintenance);
            // Returning to the machines section lands directly on M200's details instead of the
            // list.
            var details = (MachineDetailsViewModel)OpenMenu<MachineDetailsPhonePage>(phone, MainMenuItemViewModel.Types.Machines).BindingContext;
            Assert.Equal("M200", details.InvNo);
        }

        [Fact]
        public void AMachinesDetailsShowItsPictureHistoryNewestFirstAndItsTrackerOnTheMap()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var details = OpenMachine(phone, "M100");

            Assert.Equal(Png, details.ImageBase64);
            // The dates arrive newest first in the history list.
            Assert.Equal(new[] { new DateTime(2023, 11, 14), new DateTime(2023, 3, 2) }, details.HistoryViewModel.Select(h => h.Model.Date));
            var position = new GeoPosition(47.3569, 8.5485);
            Assert.Equal(position, details.TrackerViewModel.Position);
            var mapView = Phone.Descendants(phone.Shown).OfType<GoogleMapsView>().Single();
            Assert.Equal(position, mapView.Markers.Single().Position);
            var map = NativeMap(phone, mapView);
            // The native map starts centred on the tracker at zoom 12.
            Assert.Equal((47.3569, 8.5485, 12f), (map.CameraPosition.Target.Latitude, map.CameraPosition.Target.Longitude, map.CameraPosition.Zoom));

            // The camera is moved away, then the single button beside the map is clicked; the wait
            // below ends once the zoom is back to 12, and the centre must be the tracker again.
            map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(46, 7), 5));
            ((IButtonController)Phone.Descendants(mapView.Parent).OfType<Button>().Single()).SendClicked();

            phone.Until(() => map.CameraPosition.Zoom == 12);
            Assert.Equal((47.3569, 8.5485), (map.CameraPosition.Target.Latitude, map.CameraPosition.Target.Longitude));
        }

        [Fact]
        public void ZerosEmptiesAndAMissingTrackerAreLeftOutOfTheDetails()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var details = OpenMachine(phone, "M200");

            Assert.Null(details.TrackerViewModel);
            // The map is hidden: its grandparent is not a visible View.
            Assert.False(Phone.Descendants(phone.Shown).OfType<GoogleMapsView>().Single().Parent.Parent is View { IsVisible: true });

            // Asked directly through the service with a made-up model: Baujahr 0 and the empty
            // Text02 are left out, so of the values only 7 and E-9 come back as rows.
            var rows = Done(phone, Mvx.IoCProvider.Resolve<IMachinesService>().GetMachineDetailsAsync(new MachineModel { Inr = "X1", AnlageNr = 7, Baujahr = 0, Text02 = "", Text03 = "E-9" })).Data;
            Assert.Equal(new[] { "7", "E-9" }, rows.Select(r => r.Value));
        }

        [Fact]
        public void DocumentsDrillIntoFoldersBackUpTheBreadcrumbAndSwitchToTiles()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var (page, browser) = OpenDocuments(phone, "K300");
            // Each Tap opens a folder, going two levels down to Pruefung/2023.
            Tap(phone, page, "Pruefung");
            Tap(phone, page, "2023");
            Assert.Equal(new[] { "Protokoll.txt" }, browser.Documents.Select(d => d.Name));

            var crumbs = Phone.Descendants(page).OfType<ExtendedLabel>().ToList();
            // Breadcrumb labels read like " / Pruefung"; tapping one goes back to that folder and
            // leaves it as the only entry on the stack.
            var pruefung = crumbs.Single(l => l.FormattedText?.ToString() == " / Pruefung");
            pruefung.TapCommand.Execute(pruefung.TapCommandParameter);
            Assert.Equal(new[] { "2023", "2024" }, browser.Documents.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Pruefung" }, browser.DocumentsStack.Select(d => d.Name));
            // The first breadcrumb is the root; after it the stack is empty again and the root
            // flag is set.
            var home = crumbs.First();
            home.TapCommand.Execute(home.TapCommandParameter);
            Assert.Equal(new[] { "Pruefung" }, browser.Documents.Select(d => d.Name));
            Assert.True(browser.IsRootDirectoryOpened);

            // The last label is the view-mode switch; its icon text changes when tiles are chosen,
            // and tiles are 176-high grids bound to documents.
            var viewMode = crumbs.Last();
            var listIcon = viewMode.Text;
            viewMode.TapCommand.Execute(null);
            Assert.True(browser.IsLargeTilesMode);
            Assert.NotEqual(listIcon, viewMode.Text);
            Assert.Contains(Phone.Descendants(page).OfType<Grid>(), grid => grid.HeightRequest == 176 && grid.BindingContext is DocumentViewModel);
        }

        [Fact]
        public void AnImageOpensInThePreviewerAndAnotherFileGoesToTheSharingAdapter()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var sharing = new SharingRecorder();
            // Registered before the documents browser is opened, so the recorder wraps the app's
            // real adapter for this test.
            Mvx.IoCProvider.RegisterSingleton<ISharingAdapter>(sharing);
            var (page, browser) = OpenDocuments(phone, "M100");
            Assert.Equal(new[] { "Handbuch", "Rapport" }, browser.Documents.Select(d => d.Name));
            Tap(phone, page, "Handbuch");
            Assert.Equal(new[] { "Typenschild.png", "Schaltplan.pdf", "Wartung.txt" }, browser.Documents.Select(d => d.Name));

            // A PDF is handed to the sharing adapter; the file written locally must hold exactly
            // the served text.
            Tap(phone, page, "Schaltplan.pdf");
            phone.Until(() => sharing.Opened);
            Assert.Equal("%PDF-1.4\n%%EOF\n", File.ReadAllText(sharing.Opened));
            Assert.True(sharing.Result);

            // A PNG opens the previewer instead, with the file name as title and the bytes equal
            // to Png.
            Tap(phone, page, "Typenschild.png");
            var preview = phone.Until(() => phone.Shown as FilePreviewerPage);
            var file = Phone.Descendants(preview).OfType<FileView>().Single().FilePath;
            Assert.Equal(Png, Convert.ToBase64String(File.ReadAllBytes(file)));
            Assert.Equal("Typenschild.png", preview.Title);
        }

        [Fact]
        public void AnEmptyFolderSaysSo()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var (page, browser) = OpenDocuments(phone, "K300");
            Tap(phone, page, "Pruefung");

            Tap(phone, page, "2024");

            // The empty-folder message is found by its text and must be visible while Documents is
            // empty.
            var noFiles = Phone.Descendants(page).OfType<Label>().Single(l => l.FormattedText?.ToString().Contains("No files") == true);
            Assert.True(noFiles.IsVisible);
            Assert.Empty(browser.Documents);
        }

        [Fact]
        public void PlannedMaintenanceLeavesDoneOnesOutIsSortedByDateAndFiltered()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var page = OpenMenu<MaintenancePage>(phone, MainMenuItemViewModel.Types.Maintenance);
            var list = ((MaintenanceViewModel)page.BindingContext).ListViewModel;
            var view = Phone.Descendants(page).OfType<RadListView>().Single();

            // Done entries are left out and the rest sorted by date, so the unknown machine W500
            // is still listed, last.
            Assert.Equal(new[] { "M200", "M100", "W500" }, phone.Until(() => list.Services).Select(m => m.Model.InvNo));

            // Filtering is case-insensitive: "werkhof" keeps two entries, "reparatur" one, and a
            // text matching none empties the list.
            list.FilterText = "werkhof";
            Assert.Equal(new[] { "M200", "W500" }, Rows(view).Cast<MaintenanceItemViewModel>().Select(m => m.Model.InvNo));
            list.FilterText = "reparatur";
            Assert.Equal(new[] { "M200" }, Rows(view).Cast<MaintenanceItemViewModel>().Select(m => m.Model.InvNo));
            list.FilterText = "Turmdrehkran";
            Assert.Empty(Rows(view));
        }

        [Fact]
        public void AMaintenancesDetailsShowTheMachineThePlanItsHistoryDocumentsAndMap()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var details = OpenMaintenance(phone, "M100");

            // Rows are compared as label and value pairs; the interval value carries its unit.
            var rows = details.Details.Select(r => (r.Key, r.Value)).ToList();
            Assert.Contains(("Brand", "Liebherr"), rows);
            Assert.Contains(("Counter reading", "2480"), rows);
            Assert.Contains(("Interval", "500 h"), rows);
            Assert.Contains(("Due to", "5"), rows);
            Assert.Contains(("Planned checker", "03.06.2024 - 03.06.2024"), rows);
            Assert.Contains(("Status", "Geplant"), rows);
            Assert.Equal(2, details.HistoryViewModel.Count);
            Assert.Equal(new[] { "Handbuch", "Rapport" }, details.DocumentsBrowserViewModel.Documents.Select(d => d.Name));
            Assert.Equal(new GeoPosition(47.3569, 8.5485), Phone.Descendants(phone.Shown).OfType<GoogleMapsView>().Single().Markers.Single().Position);
        }

        [Fact]
        public void AMaintenanceOfAnUnknownMachineShowsItsPlanWithoutMachineRows()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            // Toasts from startup are taken away here, so the empty check later covers only
            // opening W500.
            Phone.TakeToasts();

            var details = OpenMaintenance(phone, "W500");

            var rows = details.Details.Select(r => (r.Key, r.Value)).ToList();
            Assert.Contains(("Counter reading", "860"), rows);
            // For a machine the backend does not know, the machine rows such as Brand are left out
            // without any toast, while the plan rows remain.
            Assert.DoesNotContain(rows, r => r.Key == "Brand");
            Assert.Empty(Phone.TakeToasts());
            Assert.Empty(details.HistoryViewModel);
            Assert.False(Phone.Descendants(phone.Shown).OfType<MaintenanceHistoryView>().Single().IsVisible);
        }

        /// <summary>
        /// Waits for the machines page and its list, selects the machine with that Inr, then waits
        /// until the details page is shown and its details have finished loading.
        /// </summary>
        private static MachineDetailsViewModel OpenMachine(Phone phone, string inr)
        {
            var list = ((MachinesViewModel)phone.Until(() => phone.Shown as MachinesPage).BindingContext).ListViewModel;
            list.SelectedItem = phone.Until(() => list.Machines?.FirstOrDefault(m => m.Inr == inr));
            var details = (MachineDetailsViewModel)phone.Until(() => phone.Shown as MachineDetailsPhonePage).BindingContext;
            phone.Until(() => details.Details != null && !details.IsBusy);
            return details;
        }

        /// <summary>
        /// Same pattern as OpenMachine, but reached through the maintenance menu and matched on the
        /// model's InvNo.
        /// </summary>
        private static MaintenanceDetailsViewModel OpenMaintenance(Phone phone, string inr)
        {
            var list = ((MaintenanceViewModel)OpenMenu<MaintenancePage>(phone, MainMenuItemViewModel.Types.Maintenance).BindingContext).ListViewModel;
            list.SelectedItem = phone.Until(() => list.Services?.FirstOrDefault(m => m.Model.InvNo == inr));
            var details = (MaintenanceDetailsViewModel)phone.Until(() => phone.Shown as MaintenanceDetailsPhonePage).BindingContext;
            phone.Until(() => details.HistoryViewModel != null && !details.IsBusy);
            return details;
        }

        /// <summary>
        /// Opens the machine first, because the documents browser is reached only through its
        /// details command.
        /// </summary>
        private static (DocumentsBrowserPage, DocumentsBrowserViewModel) OpenDocuments(Phone phone, string inr)
        {
            OpenMachine(phone, inr).OpenDocumentsCommand.Execute(null);
            var page = phone.Until(() => phone.Shown as DocumentsBrowserPage);
            return (page, (DocumentsBrowserViewModel)page.BindingContext);
        }

        /// <summary>
        /// Waits until the main page's master holds the menu page, then activates the section with
        /// navigation and waits for a page of type T.
        /// </summary>
        private static T OpenMenu<T>(Phone phone, MainMenuItemViewModel.Types section) where T : Page
        {
            var menu = phone.Until(() => ((MasterDetailPage)Application.Current.MainPage).Master as MainMenuPage);
            ((MainMenuViewModel)menu.BindingContext).ActivateMenuItem(section, andNavigate: true);
            return phone.Until(() => phone.Shown as T);
        }

        /// <summary>Taps the document named so, as the user taps its tile or row.</summary>
        private static void Tap(Phone phone, Element page, string name)
        {
            // Only a grid with gesture recognizers takes the tap; other grids bound to the same
            // document are skipped, and the first match in tree order is used.
            var grid = Phone.Descendants(page).OfType<Grid>().First(g => g.BindingContext is DocumentViewModel d && d.Name == name && g.GestureRecognizers.Any());
            grid.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(grid);
            phone.Until(() => true);
        }

        /// <summary>What the list view shows as rows, in order: group headers and items.</summary>
        private static object[] Rows(RadListView view) => ((Layout<View>)((ScrollView)view.Content).Content).Children
            .Select(row => row.BindingContext).ToArray();

        /// <summary>
        /// A header row yields its key, any other row is cast to a machine item, so a different row
        /// type throws InvalidCastException.
        /// </summary>
        private static string Inr(object row) => row is GroupHeaderContext header ? (string)header.Key : ((MachineItemViewModel)row).Inr;

        /// <summary>
        /// Waits for the task on the phone; if Until gives false the default of T is returned
        /// instead of the result.
        /// </summary>
        private static T Done<T>(Phone phone, Task<T> task) => phone.Until(() => task.IsCompleted) ? task.Result : default;

        /// <summary>
        /// The Android renderer's map control hands out its GoogleMap through a callback, so the
        /// method waits until MapReady has received it.
        /// </summary>
        private static GoogleMap NativeMap(Phone phone, GoogleMapsView view)
        {
            var ready = new MapReady();
            ((PelnoRio.Droid.Renderers.GoogleMaps.GoogleMapsViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(view)).Control.GetMapAsync(ready);
            return phone.Until(() => ready.Map);
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be handed to Java as the ready callback.
        /// </summary>
        private sealed class MapReady : Java.Lang.Object, IOnMapReadyCallback
        {
            public GoogleMap Map { get; private set; }
            public void OnMapReady(GoogleMap map) => Map = map;
        }

        /// <summary>The app's sharing adapter, recording what it was handed and what it answered.</summary>
        private sealed class SharingRecorder : ISharingAdapter
        {
            /// <summary>
            /// Wraps the app's real adapter, so files are opened as in the app and only the path
            /// and answer are recorded.
            /// </summary>
            private readonly SharingAdapter _adapter = new SharingAdapter(NullLogger<SharingAdapter>.Instance);
            public string Opened { get; private set; }
            public bool Result { get; private set; }

            public async Task<bool> OpenLocalFileAsync(string filePath)
            {
                Result = await _adapter.OpenLocalFileAsync(filePath);
                // Set only after the real call finished, so waiting for Opened also means Result
                // is already set.
                Opened = filePath;
                return Result;
            }

            /// <summary>
            /// Shares pass straight through and are not recorded.
            /// </summary>
            public Task<bool> ShareLocalFileAsync(string filePath) => _adapter.ShareLocalFileAsync(filePath);
        }
    }
}

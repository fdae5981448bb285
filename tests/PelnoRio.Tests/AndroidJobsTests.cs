/*
 * Drives the app's Android jobs end to end. Each test builds a BackendHost and a Phone, signing in
 * where the server is needed, and reaches a screen through the view models. It then plays the
 * phone's part: other apps' results and permission answers go through the shared Instrumentation,
 * files are written into the phone's data folder, and touch and drag events are sent to native
 * views. Each step hands a condition to phone.Until and continues with the value it returns, so
 * the test follows the app's asynchronous work. Tests that change process-wide values (SDK level,
 * culture, camera permission) restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using ModernHttpClient;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.Device;
using PelnoRio.Core.Models.Dialogs;
using PelnoRio.Core.ViewModels.Documents;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.Core.ViewModels.UserAuth;
using PelnoRio.Droid;
using PelnoRio.Droid.Renderers;
using PelnoRio.Droid.Renderers.GoogleMaps;
using PelnoRio.UI.Pages.Documents;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.UI.Pages.Main;
using PelnoRio.UI.Pages.Reports;
using PelnoRio.UI.Pages.UserAuth;
using PelnoRio.UI.Views;
using PelnoRio.UI.Views.GoogleMaps;
using Seldenor.PasswordAutofill.Android;
using Seldenor.PasswordAutofill.Core;
using Xamarin.Android.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// The jobs of the Android part, on the host stand-in: the test plays the phone's side (the
    /// other apps' answers, the user's permission answers, files in the phone's folders) through
    /// Android's Instrumentation and the host's services.
    /// </summary>
    public class AndroidJobsTests
    {
        /// <summary>
        /// One static Instrumentation serves every test for activity results and permission grants
        /// or revokes. Anything changed through it, such as the revoked camera permission, outlives
        /// the test unless it is set back.
        /// </summary>
        private static readonly Instrumentation Os = new Instrumentation();

        [Fact]
        public void AnImagePickedFromThePhoneIsAttachedToTheReport()
        {
            // Both are using declarations, so they are disposed in reverse order when the method
            // ends: the phone first, then the backend.
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            // Opens machine M100, starts a new report and returns the report's documents browser,
            // in which CreateNewCommand opens the choice list that Press answers.
            var documents = OpenAttachments(phone);

            documents.CreateNewCommand.Execute(null);
            Press(phone, "Upload an image");
            // Next takes the single pending activity result: the picker the app started. Its key
            // is the request code the answer must carry.
            var picker = Next(phone, phone.Activity.PendingResults);
            // The file is written into the phone's data folder, so the app can read it through the
            // file URI handed back below.
            var chosen = PhoneFile(phone, "Pictures/crane.png", new byte[] { 0x89, 0x50, 0x4e, 0x47, 1, 2, 3 });
            // Answers as a single-pick picker would: Ok, with the chosen file as the intent's
            // Data, under the picker's request code.
            Os.CallActivityOnActivityResult(phone.Activity, picker.Key, Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(chosen)) });

            // The rename page proposes the file name without its extension: "crane.png" gives
            // "crane".
            var rename = (DocumentBatchRenameViewModel)phone.Until(() => phone.Shown as DocumentBatchRenamePage).BindingContext;
            Assert.Equal("crane", rename.DocumentModels.Single().FileName.Value);
            rename.DocumentModels.Single().FileName.Value = "Crane left";
            rename.UploadDocumentsCommand.Execute(null);

            // The upload keeps the picked file's extension, so "Crane left" is listed as "Crane
            // left.png".
            phone.Until(() => documents.Documents.Any(d => d.Name == "Crane left.png"));
            // Waits for every thumbnail so that no download is still running when the phone and
            // backend are disposed.
            Settle(phone, documents);
        }

        [Fact]
        public void ACancelledPickAddsNothingAndSeveralImagesAreRenamedTogether()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var documents = OpenAttachments(phone);

            documents.CreateNewCommand.Execute(null);
            Press(phone, "Upload multiple images");
            var picker = Next(phone, phone.Activity.PendingResults);
            // A cancelled pick comes back with no intent at all. The browser must return to idle
            // without opening the rename page.
            Os.CallActivityOnActivityResult(phone.Activity, picker.Key, Result.Canceled, null);
            phone.Until(() => !documents.IsBusy);
            Assert.IsNotType<DocumentBatchRenamePage>(phone.Shown);

            documents.CreateNewCommand.Execute(null);
            Press(phone, "Upload multiple images");
            picker = Next(phone, phone.Activity.PendingResults);
            // A multiple pick returns its files as ClipData items rather than in Data. PhoneUri
            // writes each file before its URI is used.
            var chosen = new ClipData("images", new ClipData.Item(PhoneUri(phone, "Pictures/a.jpg")));
            chosen.AddItem(new ClipData.Item(PhoneUri(phone, "Pictures/b.JPG")));
            Os.CallActivityOnActivityResult(phone.Activity, picker.Key, Result.Ok, new Intent { ClipData = chosen });

            var page = phone.Until(() => phone.Shown as DocumentBatchRenamePage);
            var rename = (DocumentBatchRenameViewModel)page.BindingContext;
            // File name and extension are read separately. "b.JPG" is expected back as "b" plus
            // ".jpg", so the extension comes out in lower case.
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, rename.DocumentModels.Select(d => d.FileName.Value + d.FileExtension));
            Assert.IsType<MvxPopupPageRenderer>(Platform.GetRenderer(page));

            // The label whose tap parameter is the first document model, "a", is the control the
            // taps below are sent to.
            var remove = Phone.Descendants(page).OfType<ExtendedLabel>().First(l => l.TapCommandParameter == rename.DocumentModels[0]);
            // Touch takes the times in pairs: down at 0 and up at 60, then down at 160 and up at
            // 220. Both documents are still expected after these two quick taps.
            Touch(remove, 0, 60, 160, 220);
            // Lets 400 ms of real time pass. Touch stamps its events from Environment.TickCount64,
            // so the next tap falls well after these two.
            Thread.Sleep(400);
            // The condition holds at once; it is used here, and in Tap, only to pass through
            // phone.Until before the next check.
            phone.Until(() => true);
            Assert.Equal(2, rename.DocumentModels.Count);
            // A single tap (down at 0, up at 60) removes the first model, leaving "b" as the only
            // one.
            Touch(remove, 0, 60);
            Assert.Equal("b", phone.Until(() => rename.DocumentModels.Count == 1 ? rename.DocumentModels[0].FileName.Value : null));
        }

        [Fact]
        public void APhotoIsTakenOnceTheCameraIsAllowedAndNotWhenItIsRefused()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var documents = OpenAttachments(phone);
            // The revoke holds for the whole process. The finally block grants the permission back
            // so later tests start with the camera allowed.
            Os.RevokeRuntimePermission(CameraPermission);
            try
            {
                documents.CreateNewCommand.Execute(null);
                Press(phone, "Take photo");
                // Answer checks that the single pending permission request asks for the camera
                // alone, then answers it under its request code.
                Answer(phone, Permission.Denied);
                // A refusal shows this toast and starts no activity, as the empty PendingResults
                // checks.
                Assert.Contains("No permission to use the camera. Enable the camera for this app to take a picture", phone.Until(() => Phone.TakeToasts().FirstOrDefault()));
                Assert.Empty(phone.Activity.PendingResults);

                documents.CreateNewCommand.Execute(null);
                Press(phone, "Take photo");
                Answer(phone, Permission.Granted);
                // Camera picks the current activity once it is not the phone's main activity and
                // has exactly one pending result.
                var camera = Camera(phone);
                // A cancelled shot must bring the main activity back as the current one and leave
                // the browser idle with no rename page.
                Os.CallActivityOnActivityResult(camera, camera.PendingResults.Single().Key, Result.Canceled, null);
                phone.Until(() => Xamarin.Essentials.Platform.CurrentActivity == phone.Activity && !documents.IsBusy);
                Assert.IsNotType<DocumentBatchRenamePage>(phone.Shown);

                // The grant from the second attempt still holds, so this time no permission
                // request is made before the camera starts.
                documents.CreateNewCommand.Execute(null);
                Press(phone, "Take photo");
                camera = Camera(phone);
                Assert.Empty(phone.Activity.PendingPermissionRequests);
                var shot = camera.PendingResults.Single();
                Assert.Equal(MediaStore.ActionImageCapture, shot.Value.Action);
                // The test writes the photo itself to the URI the app passed in ExtraOutput, then
                // reports Ok with no intent, which leaves the app to read the photo from that URI.
                using (var photo = camera.ContentResolver.OpenOutputStream((Android.Net.Uri)shot.Value.Extras.Get(MediaStore.ExtraOutput)))
                    photo.Write(new byte[] { 0xff, 0xd8, 0xff, 0xe0, 1, 2, 3 });
                Os.CallActivityOnActivityResult(camera, shot.Key, Result.Ok, null);

                var rename = (DocumentBatchRenameViewModel)phone.Until(() => phone.Shown as DocumentBatchRenamePage).BindingContext;
                // Once the camera's result is handled, the main activity is the current one again.
                Assert.Same(phone.Activity, Xamarin.Essentials.Platform.CurrentActivity);
                rename.DocumentModels.Single().FileName.Value = "Meter";
                rename.UploadDocumentsCommand.Execute(null);
                // The photo is uploaded with ".jpg" after the name entered, giving "Meter.jpg".
                phone.Until(() => documents.Documents.Any(d => d.Name == "Meter.jpg"));
                Settle(phone, documents);
            }
            finally
            {
                Os.GrantRuntimePermission(CameraPermission);
            }
        }

        [Fact]
        public void ADownloadedFileOpensInTheAppForItsTypeAndAPreviewedImageIsShared()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            OpenMachine(phone, "M100").OpenDocumentsCommand.Execute(null);
            var browser = phone.Until(() => phone.Shown as DocumentsBrowserPage);
            Tap(phone, browser, "Handbuch");
            // The result is discarded: Started returns only the activities begun since its last
            // call, so this clears the list for the checks below.
            Started();

            Tap(phone, browser, "Schaltplan.pdf");
            // A PDF is handed to another app: a view intent with read permission granted on a
            // content URI from the app's file provider.
            var view = phone.Until(() => Started().SingleOrDefault());
            Assert.Equal((Intent.ActionView, ActivityFlags.GrantReadUriPermission), (view.Action, view.Flags));
            Assert.StartsWith("content://com.seldenor.pelnorio.fileprovider/", view.Data.ToString());
            // Reading through that URI must give the exact bytes the backend served.
            using (var pdf = new StreamReader(phone.Activity.ContentResolver.OpenInputStream(view.Data)))
                Assert.Equal("%PDF-1.4\n%%EOF\n", pdf.ReadToEnd());

            // Tapping this text file must leave the browser idle with no dialog of this activity
            // and start no other app.
            Tap(phone, browser, "Wartung.txt");
            phone.Until(() => !browser.ViewModel.IsBusy && !Dialogs(phone).Any());
            Assert.Empty(Started());

            Tap(phone, browser, "Typenschild.png");
            var preview = phone.Until(() => phone.Shown as FilePreviewerPage);
            // The PNG opens in the in-app previewer instead. Its native control must show the same
            // local path the view model holds.
            var photo = ((FileViewRenderer)Platform.GetRenderer(Phone.Descendants(preview).OfType<FileView>().Single())).Control;
            Assert.Equal(((FilePreviewerViewModel)preview.BindingContext).FilePath, photo.ImageUri.Path);
            ((FilePreviewerViewModel)preview.BindingContext).ShareCommand.Execute(null);
            // Sharing starts one send intent typed "image/png". Its stream extra must read back
            // byte for byte as the local file.
            var send = phone.Until(() => Started().SingleOrDefault());
            Assert.Equal((Intent.ActionSend, "image/png"), (send.Action, send.Type));
            Assert.Equal(File.ReadAllBytes(((FilePreviewerViewModel)preview.BindingContext).FilePath), ReadAll(phone, (Android.Net.Uri)send.Extras.Get(Intent.ExtraStream)));
            Settle(phone, browser.ViewModel);
        }

        [Fact]
        public void TheAppKnowsThePhonesSystemScreenAndLanguage()
        {
            // Culture and Build.VERSION values are process-wide, so they are saved here and
            // restored in finally whatever the asserts do.
            var (culture, release, sdk) = (CultureInfo.CurrentCulture, Build.VERSION.Release, Build.VERSION.SdkInt);
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("gsw-CH");
                (Build.VERSION.Release, Build.VERSION.SdkInt) = ("9", (BuildVersionCodes)28);
                // This Phone gets no backend URL; only the device and locale adapters are read.
                using var phone = new Phone();

                var device = Mvx.IoCProvider.Resolve<IDeviceInfoAdapter>();
                Assert.Equal((OSType.Android, "9", new Version(28, 0)), (device.OSInfo.Type, device.OSInfo.VersionName, device.OSInfo.Version));
                Assert.Equal((Build.Manufacturer, Build.Model), (device.DeviceInfo.Manufacturer, device.DeviceInfo.Model));
                // Expected screen, status bar and soft-button bar sizes, in points, for the phone
                // the test runs on.
                Assert.Equal((392f, 802f, 24f, 48f), (device.ScreenWidthInPoints, device.ScreenHeightInPoints, device.StatusBarHeightInPoints, device.SoftButtonsBarHeightInPoints));
                // The device language keeps the culture's own name with an underscore, "gsw_CH".
                // The locale adapter reports "de-CH" instead.
                Assert.Equal("gsw_CH", device.DeviceLanguage);
                Assert.Equal("de-CH", Mvx.IoCProvider.Resolve<ILocaleAdapter>().CurrentCultureInfo.Name);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                (Build.VERSION.Release, Build.VERSION.SdkInt) = (release, sdk);
            }
        }

        [Fact]
        public void ServerCallsGoThroughTheAndroidHandlerAndBeforeLollipopThroughTheOldOne()
        {
            using var backend = new BackendHost();
            var sdk = Build.VERSION.SdkInt;
            try
            {
                // Two passes: the current SDK level expects AndroidClientHandler, and level 19
                // expects NativeMessageHandler. A new Phone is built in each pass after the level
                // is set.
                foreach (var (version, handler) in new[] { (sdk, typeof(AndroidClientHandler)), ((BuildVersionCodes)19, typeof(NativeMessageHandler)) })
                {
                    Build.VERSION.SdkInt = version;
                    using var phone = new Phone(backend.Url, signedIn: true);
                    var machines = (MachinesViewModel)phone.Until(() => phone.Shown as MachinesPage).BindingContext;
                    // Waits for the machine list so that a server call has gone through before the
                    // HTTP adapter is inspected.
                    phone.Until(() => machines.ListViewModel.Machines?.Any());

                    var http = Mvx.IoCProvider.Resolve<INativeHttpAdapter>();
                    Assert.IsType(handler, http.HttpMessageHandler);
                    // The adapter's limits are expected as 20 s for the server and 30 s for a
                    // whole call.
                    Assert.Equal((TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(30)), (http.ServerTimeout, http.MaximumExecutionTime));
                }
            }
            finally
            {
                Build.VERSION.SdkInt = sdk;
            }
        }

        [Fact]
        public void TheThreeButtonConfirmAnswersWithThePressedButtonAndBackOrCancellingIsCancel()
        {
            using var phone = new Phone();
            var dialogs = Mvx.IoCProvider.Resolve<IExtendedUserDialogs>();
            // Builds a fresh config for each dialog, so no answer or state carries over between
            // the three cases.
            ExtendedConfirmConfig Config() => new ExtendedConfirmConfig { Title = "Report", Message = "Submit it now?", OkText = "Submit", CancelText = "Discard", NeutralButtonText = "Later" };

            var answer = dialogs.ConfirmAsync(Config());
            var dialog = phone.Until(() => Dialogs(phone).LastOrDefault() as AlertDialog);
            // The buttons come in the order OK text, cancel text, neutral text. The dialog is
            // expected not to be cancelable.
            Assert.Equal(("Report", "Submit it now?", false), (dialog.Title, dialog.Message, dialog.Cancelable));
            Assert.Equal(new[] { "Submit", "Discard", "Later" }, dialog.Choices);
            dialog.Press("Later");
            // The task completes with the text of the pressed button.
            Assert.Equal("Later", phone.Until(() => answer.IsCompleted ? answer.Result : null));

            answer = dialogs.ConfirmAsync(Config());
            // A Back key-up on the dialog completes the answer with the cancel text, "Discard",
            // and closes the dialog.
            phone.Until(() => Dialogs(phone).LastOrDefault() as AlertDialog).DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
            Assert.Equal("Discard", phone.Until(() => answer.IsCompleted ? answer.Result : null));
            Assert.Empty(Dialogs(phone));

            using var cancel = new CancellationTokenSource();
            answer = dialogs.ConfirmAsync(Config(), cancel.Token);
            phone.Until(() => Dialogs(phone).LastOrDefault());
            // Cancelling the token also answers with the cancel text and closes the dialog.
            cancel.Cancel();
            Assert.Equal("Discard", phone.Until(() => answer.IsCompleted ? answer.Result : null));
            phone.Until(() => !Dialogs(phone).Any());
        }

        [Fact]
        public void BeforeAndroid12TheActivityTakesTheAppThemeAndWithItTheSystemSplash()
        {
            var sdk = Build.VERSION.SdkInt;
            try
            {
                // Level R expects the activity to carry Resource.Style.AppTheme. Level S expects
                // theme id 0, meaning no theme was set on the activity.
                foreach (var (version, theme) in new[] { (BuildVersionCodes.R, Resource.Style.AppTheme), (BuildVersionCodes.S, 0) })
                {
                    Build.VERSION.SdkInt = version;
                    using var phone = new Phone();
                    Assert.IsType<LoginPage>(phone.Shown);
                    // Night mode is forced off in both passes.
                    Assert.Equal((theme, AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo), (phone.Activity.ThemeResId, phone.Activity.Delegate.LocalNightMode));
                    Assert.Equal((Resource.Layout.tabs, Resource.Layout.toolbar), (FormsAppCompatActivity.TabLayoutResource, FormsAppCompatActivity.ToolbarResource));
                    // The activity must be registered as the popup plugin's context and as
                    // Raygun's pulse activity.
                    Assert.Same(phone.Activity, Rg.Plugins.Popup.Popup.Context);
                    Assert.Same(phone.Activity, Mindscape.Raygun4Net.RaygunClient.Current.PulseActivity);
                }
            }
            finally
            {
                Build.VERSION.SdkInt = sdk;
            }
        }

        [Fact]
        public void CopiedTextIsOnTheClipboardAndARefusedSignInCommitsNoPassword()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url);

            Mvx.IoCProvider.Resolve<IClipboardAdapter>().CopyToClipboard("M100 Radlader L 550");
            var clipboard = (ClipboardManager)phone.Activity.GetSystemService(Context.ClipboardService);
            // The copy lands in the system clipboard's primary clip as its first item.
            Assert.Equal("M100 Radlader L 550", clipboard.PrimaryClip.GetItemAt(0).Text);

            var login = (LoginViewModel)phone.Shown.BindingContext;
            (login.Login, login.Password) = ("max", "Werkstatt-24");
            login.LogInCommand.Execute(null);
            // The login offers a choice list; "DEMO" is pressed, and the test then expects the
            // "Can't log in" toast.
            Press(phone, "DEMO");
            phone.Until(() => Phone.TakeToasts().Contains("Can't log in"));
            // The cast reaches the adapter's Commits count, which must stay 0 after the failed
            // sign-in.
            Assert.Equal(0, ((PasswordAutofillAdapter)Mvx.IoCProvider.Resolve<IPasswordAutofillAdapter>()).Commits);
        }

        [Fact]
        public void TheMapShowsTheTrackerOpensItsInfoAndClustersMarkersAtOneSpotUntilZoomedIn()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var details = OpenMachine(phone, "M100");
            var mapView = Phone.Descendants(phone.Shown).OfType<GoogleMapsView>().Single();
            // NativeMap gets the GoogleMap behind the view's renderer once the map is ready.
            var map = NativeMap(phone, mapView);
            var tracker = phone.Until(() => map.Markers.SingleOrDefault());
            // The single tracker marker must carry the tracker's name and position, and the camera
            // must sit at zoom 12.
            Assert.Equal((details.TrackerViewModel.Name, 47.3569, 8.5485, 12f), (tracker.Title, tracker.Position.Latitude, tracker.Position.Longitude, map.CameraPosition.Zoom));
            var icon = tracker.Icon.Bitmap; // the loader's yellow icon with the red "Steht" status icon at its bottom right
            // The checks cover the icon's width and its top-left and bottom-right pixels.
            Assert.Equal((48, Android.Graphics.Color.ParseColor("#F5B400").Argb, Android.Graphics.Color.ParseColor("#D32F2F").Argb),
                (icon.Width, icon.GetPixel(0, 0), icon.GetPixel(icon.Width - 1, icon.Height - 1)));
            MapMarker tapped = null;
            // Records the marker passed to InfoWindowTapped, so its Id can be matched to the
            // tracker's.
            mapView.InfoWindowTapped += (sender, marker) => tapped = marker;

            map.PerformMarkerClick(tracker);
            map.PerformInfoWindowClick(tracker);
            Assert.True(tracker.IsInfoWindowShown);
            Assert.Equal(details.TrackerViewModel.Id, tapped.Id);

            var yard = new GeoPosition(47.4, 9.2);
            // Five markers share one position and a sixth is elsewhere. The map must show two
            // markers: a cluster titled with its count, "5", and "Loader".
            mapView.Markers = Enumerable.Range(1, 5).Select(i => new MapMarker { Id = Guid.NewGuid(), Position = yard, Title = "Crane " + i })
                .Append(new MapMarker { Id = Guid.NewGuid(), Position = new GeoPosition(46.9, 7.4), Title = "Loader" }).ToArray();
            var cluster = phone.Until(() => map.Markers.Count == 2 ? map.Markers.SingleOrDefault(m => m.Title == "5") : null);
            Assert.Equal("Loader", map.Markers.Single(m => m != cluster).Title);

            // Clicking the cluster moves the camera to zoom 13, centred on the shared position.
            map.PerformMarkerClick(cluster);
            phone.Until(() => map.CameraPosition.Zoom == 13);
            Assert.Equal((47.4, 9.2), (map.CameraPosition.Target.Latitude, map.CameraPosition.Target.Longitude));
            // At the map's maximum zoom the cluster splits, and six titled markers are expected.
            map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(47.4, 9.2), map.MaxZoomLevel));
            Assert.Equal(6, phone.Until(() => map.Markers.Count == 6 ? map.Markers : null).Count(m => m.Title != null));
        }

        [Fact]
        public void TheMenuListShowsItsRefreshAndALongPressOnAReportStartsSelectingReports()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            // The menu page is the Master of the MasterDetailPage set as MainPage.
            var menuPage = phone.Until(() => ((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Master as MainMenuPage);
            var menuList = Phone.Descendants(menuPage).OfType<Xamarin.Forms.ListView>().Single();
            // The SwipeRefreshLayout is the parent of the list renderer's native control.
            var refresh = (AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout)((ExtendedListViewRenderer)Platform.GetRenderer(menuList)).Control.Parent;
            // Setting IsRefreshing true and then false must reach the native Refreshing flag each
            // time.
            menuList.IsRefreshing = true;
            phone.Until(() => refresh.Refreshing);
            menuList.IsRefreshing = false;
            phone.Until(() => !refresh.Refreshing);

            ((MainMenuViewModel)menuPage.BindingContext).ActivateMenuItem(MainMenuItemViewModel.Types.Reports, andNavigate: true);
            var reports = (ReportsViewModel)phone.Until(() => phone.Shown as ReportsPage).BindingContext;
            reports.NewReportCommand.Execute(null);
            phone.Until(() => phone.Shown as ServiceEditFormPage);
            // The new report's form is popped; the report list shown afterwards is expected to
            // hold exactly one report.
            phone.Shown.Navigation.PopAsync();
            var view = (ReportsListView)phone.Until(() => phone.Shown as ReportsPage).Content;
            var list = (ReportsListViewModel)view.BindingContext;
            var report = phone.Until(() => list.Reports?.SingleOrDefault());
            // The native ListView inside the Rad list renderer's control receives the long
            // presses.
            var rows = ((ExtendedRadListViewRenderer)Platform.GetRenderer(Phone.Descendants(view).OfType<ExtendedRadListView>().Single())).Control.ListView;

            // A long press on row 0 turns on multiple selection and selects the report.
            rows.PerformItemLongClick(0);
            Assert.True(list.IsMultipleSelectionEnabled && report.IsSelected);
            // A long press on row 1 leaves the report selected; a second long press on row 0
            // deselects it.
            rows.PerformItemLongClick(1);
            Assert.True(report.IsSelected);
            rows.PerformItemLongClick(0);
            Assert.False(report.IsSelected);
        }

        [Fact]
        public void AFileDroppedOnTheReportFromAnotherAppIsAttachedUnderTheNameGiven()
        {
            using var backend = new BackendHost();
            using var phone = new Phone(backend.Url, signedIn: true);
            var documents = OpenAttachments(phone);
            var form = (ServiceEditFormView)((ContentPage)phone.Shown).Content;
            // The drop target is the native view of the first element in the form that carries a
            // MultitaskingDropEffect.
            var target = Platform.GetRenderer((VisualElement)Phone.Descendants(form).First(e => e.Effects.OfType<UI.Effects.MultitaskingDropEffect>().Any())).View;

            // The target must return true for Started, or Android sends it no drop.
            Assert.True(target.DispatchDragEvent(new DragEvent(DragAction.Started, null)));
            // Drops one file URI, the way another app hands over a file.
            target.DispatchDragEvent(new DragEvent(DragAction.Drop, new ClipData("files", new ClipData.Item(PhoneUri(phone, "Download/Plan.pdf")))));

            var prompt = phone.Until(() => Dialogs(phone).LastOrDefault(d => d.Title == "Upload new document") as AlertDialog);
            ((EditText)prompt.View).Text = "Hydraulic plan";
            prompt.Press("Upload");
            phone.Until(() => documents.Documents.Any(d => d.Name == "Hydraulic plan.pdf"));
            Settle(phone, documents);
        }

        [Fact]
        public void TheSplitterResizesItsGridTheProgressBarRunsInItsColourAndALongTapRunsItsCommand()
        {
            using var phone = new Phone();
            var splitter = new GridSplitter();
            Grid.SetColumn(splitter, 1);
            var bar = new IndeterminateProgressBar { Color = Color.Red, IsRunning = true };
            var pressed = new Label { Text = "Hold me" };
            object held = null;
            UI.Effects.LongTapEffect.SetCommand(pressed, new Command(p => held = p));
            UI.Effects.LongTapEffect.SetCommandParameter(pressed, "M100");
            pressed.Effects.Add(new UI.Effects.LongTapEffect());
            // Column 0 starts 100 wide and the splitter sits in column 1.
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = 100 }, new ColumnDefinition { Width = 8 } }, Children = { splitter } };
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new ContentPage { Content = new StackLayout { Children = { grid, bar, pressed } } });
            phone.Until(() => Platform.GetRenderer(pressed));

            var handle = Platform.GetRenderer(splitter).View;
            // A down at x 10, then a move to x 65, is expected to widen column 0 from 100 to 120.
            handle.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 10, 10, 0));
            handle.DispatchTouchEvent(MotionEvent.Obtain(0, 20, MotionEventActions.Move, 65, 10, 0));
            Assert.Equal(120, grid.ColumnDefinitions[0].Width.Value);

            // The native ProgressBar is the first child of the first child of the renderer's
            // control.
            var progress = (Android.Widget.ProgressBar)((ViewGroup)((ViewGroup)((IndeterminateProgressBarRenderer)Platform.GetRenderer(bar)).Control).GetChildAt(0)).GetChildAt(0);
            Assert.True(progress.Indeterminate);
            // The tint's default colour must equal Color.Red converted to Android.
            Assert.Equal(Color.Red.ToAndroid().Argb, progress.IndeterminateTintList.DefaultColor.Argb);
            bar.IsRunning = false;
            // Setting IsRunning false must turn the native bar's Indeterminate off.
            Assert.False(progress.Indeterminate);

            // PerformLongClick returns true when the long click is handled. The command must
            // receive its parameter, "M100".
            Assert.True(Platform.GetRenderer(pressed).View.PerformLongClick());
            Assert.Equal("M100", held);
        }

        /// <summary>Waits for the thumbnails of the shown documents, so no download outlives the test.</summary>
        private static void Settle(Phone phone, DocumentsBrowserViewModel documents) => phone.Until(() => documents.Documents.All(d => d.ImagePath != null));

        /// <summary>
        /// Touches the element's native view as a finger does: down at the first time (ms), then
        /// up and down in turn at the times after it.
        /// </summary>
        private static void Touch(VisualElement element, params long[] times)
        {
            var renderer = Platform.GetRenderer(element);
            // A label's touches go to the renderer's native Control; other elements' touches go to
            // the renderer's View.
            var view = (renderer as LabelRenderer)?.Control ?? renderer.View;
            var start = System.Environment.TickCount64;
            for (var i = 0; i < times.Length; i++)
                view.DispatchTouchEvent(MotionEvent.Obtain(start + times[i - i % 2], start + times[i], i % 2 == 0 ? MotionEventActions.Down : MotionEventActions.Up, 1, 1, 0));
        }

        private static GoogleMap NativeMap(Phone phone, GoogleMapsView view)
        {
            // The map-ready callback completes the task source with the GoogleMap.
            var map = new TaskCompletionSource<GoogleMap>();
            ((GoogleMapsViewRenderer)Platform.GetRenderer(view)).Control.GetMapAsync(new OnMapReadyCallback(map.SetResult));
            // The Task is read only after it has completed, so Result does not block.
            return phone.Until(() => map.Task.IsCompleted ? map.Task.Result : null);
        }

        /// <summary>The other apps' activities the app started since the last call.</summary>
        private static IReadOnlyList<Intent> Started()
            => ((ActivityManager)Android.App.Application.Context.GetSystemService(Context.ActivityService)).TakeStarted();

        private static byte[] ReadAll(Phone phone, Android.Net.Uri uri)
        {
            // The content stream is copied whole into memory and closed when the method returns.
            using var stream = phone.Activity.ContentResolver.OpenInputStream(uri);
            using var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return bytes.ToArray();
        }

        /// <summary>Taps the document named so, as the user taps its row.</summary>
        private static void Tap(Phone phone, Element page, string name)
        {
            // The row is the first Grid bound to a DocumentViewModel with that name that also has
            // gesture recognizers; a Grid bound to the same document but without recognizers is
            // skipped.
            var row = Phone.Descendants(page).OfType<Grid>().First(g => g.BindingContext is DocumentViewModel d && d.Name == name && g.GestureRecognizers.Any());
            // SendTapped runs the row's single tap recognizer as a user's tap would.
            row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row);
            phone.Until(() => true);
        }

        private const string CameraPermission = "android.permission.CAMERA";

        /// <summary>The activity waiting for the camera's answer, once the app has started the camera.</summary>
        private static Activity Camera(Phone phone) => phone.Until(() => Xamarin.Essentials.Platform.CurrentActivity is { } a && a != phone.Activity && a.PendingResults.Count == 1 ? a : null);

        /// <summary>The user's answer to the camera permission the app asks for.</summary>
        private static void Answer(Phone phone, Permission answer)
        {
            var request = Next(phone, phone.Activity.PendingPermissionRequests);
            Assert.Equal(new[] { CameraPermission }, request.Value);
            // The answer carries the request's own code and permission array, with one answer for
            // its single permission.
            Os.CallActivityOnRequestPermissionsResult(phone.Activity, request.Key, request.Value, new[] { answer });
        }

        /// <summary>The one request the phone has to answer (an activity's result, a permission), once made.</summary>
        private static KeyValuePair<int, T> Next<T>(Phone phone, IDictionary<int, T> pending)
            => phone.Until(() => pending.Count == 1 ? pending.First() : (KeyValuePair<int, T>?)null).Value;

        /// <summary>
        /// Writes three bytes under the name given and returns a file URI to it.
        /// </summary>
        private static Android.Net.Uri PhoneUri(Phone phone, string name) => Android.Net.Uri.FromFile(new Java.IO.File(PhoneFile(phone, name, new byte[] { 1, 2, 3 })));

        private static MachineDetailsViewModel OpenMachine(Phone phone, string inr)
        {
            var machines = (MachinesViewModel)phone.Until(() => phone.Shown as MachinesPage).BindingContext;
            // Waits until the loaded list has a machine with that Inr, then selects it, which
            // opens its details page.
            machines.ListViewModel.SelectedItem = phone.Until(() => machines.ListViewModel.Machines?.FirstOrDefault(m => m.Model.Inr == inr));
            var details = (MachineDetailsViewModel)phone.Until(() => phone.Shown as MachineDetailsPhonePage).BindingContext;
            // Returns only after the details are loaded and the view model is no longer busy.
            phone.Until(() => details.Details != null && !details.IsBusy);
            return details;
        }

        /// <summary>The attachments of a new report on M100.</summary>
        private static DocumentsBrowserViewModel OpenAttachments(Phone phone)
        {
            OpenMachine(phone, "M100").NewReportCommand.Execute(null);
            var form = (ServiceEditFormViewModel)phone.Until(() => phone.Shown as ServiceEditFormPage).BindingContext;
            // The form's DocumentsBrowserViewModel can be null at first; this waits for it to be
            // set.
            return phone.Until(() => form.DocumentsBrowserViewModel);
        }

        /// <summary>A file in the phone's own folders (its data folder), with the content given.</summary>
        private static string PhoneFile(Phone phone, string name, byte[] content)
        {
            // The name may contain folders, such as "Pictures/a.jpg". They are created first, and
            // an existing file is overwritten.
            var path = Path.Combine(phone.DataFolder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>The dialogs this phone's activity shows (one left by an earlier test is not).</summary>
        private static IEnumerable<Dialog> Dialogs(Phone phone) => Phone.Dialogs.Where(d => d.Context == phone.Activity);

        /// <summary>Presses a button or choice of the topmost Android dialog.</summary>
        private static void Press(Phone phone, string text)
        {
            var dialog = phone.Until(() => Dialogs(phone).LastOrDefault() as AlertDialog);
            // If no button or choice has that text, the failure message lists the choices the
            // dialog offers.
            Assert.True(dialog.Press(text), string.Join(", ", dialog.Choices));
            // Returns only after the dialog is closed, so the next step sees the app's reaction to
            // the press.
            phone.Until(() => !dialog.IsShowing);
        }
    }
}

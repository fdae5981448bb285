/*
 * Builds a test copy of the app's Core: HOME is pointed at a new temporary folder, the MvvmCross
 * provider is filled with logging, a view model loader, the FakeServer as HTTP adapter, FakeDevice
 * for the phone adapters and FakeDialogs, and then Core's App.Initialize runs. A caller can hook
 * in through beforeStart, which runs after these registrations and before Initialize. Dispose puts
 * HOME back and deletes the folder. HOME and the provider are shared by the whole process, so the
 * assembly attribute turns off parallel tests to keep two harnesses from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.Device;
using PelnoRio.Core.Models.Dialogs;
using Seldenor.PasswordAutofill.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelnoRio.Tests
{
    /// <summary>
    /// Joins Core as the program does: a fresh container with the platform's pieces (the HTTP
    /// adapter answered by a FakeServer, small fakes of the phone's adapters), then
    /// PelnoRio.Core.App.Initialize, in a data folder of its own.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        /// <summary>
        /// Read while the field initializers run, before the constructor overwrites HOME, so
        /// Dispose can restore the value the process had; if HOME was unset this is null, and
        /// restoring null removes the variable again.
        /// </summary>
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");

        /// <summary>
        /// Field and property initializers run before the constructor body, so the folder already
        /// exists when HOME is pointed at it; CreateTempSubdirectory adds a random suffix, so each
        /// harness gets a folder of its own.
        /// </summary>
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("pelnorio").FullName;
        public FakeServer Server { get; } = new FakeServer();
        public FakeDialogs Dialogs { get; } = new FakeDialogs();

        /// <summary>
        /// beforeStart is optional; it receives the half-built harness, so it can add routes to
        /// Server or set Dialogs.ActionSheetAnswer before startup code uses them.
        /// </summary>
        public AppHarness(Action<AppHarness> beforeStart = null)
        {
            // Set before any registration or Initialize, so anything that reads HOME during
            // startup already sees DataFolder.
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            // An open generic registration: each ILogger<T> a service asks for is built as
            // Logger<T> over the NullLoggerFactory above, so all log output is dropped.
            ioc.RegisterType(typeof(ILogger<>), typeof(Logger<>));
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            // The same instance exposed as Server, so routes a test adds after construction still
            // answer the app's requests.
            ioc.RegisterSingleton<INativeHttpAdapter>(Server);
            // Each adapter interface gets its own FakeDevice; they cannot drift apart because
            // FakeDevice holds no state.
            ioc.RegisterSingleton<IDeviceInfoAdapter>(new FakeDevice());
            ioc.RegisterSingleton<IAppInfoAdapter>(new FakeDevice());
            ioc.RegisterSingleton<IExceptionReporterAdapter>(new FakeDevice());
            ioc.RegisterSingleton<IPasswordAutofillAdapter>(new FakeDevice());
            ioc.RegisterSingleton<IExtendedUserDialogs>(Dialogs);
            // Lazy registrations are built on first resolve, which happens after HOME has been
            // redirected.
            ioc.LazyConstructAndRegisterSingleton<ILocaleAdapter, LocaleAdapter>();
            ioc.LazyConstructAndRegisterSingleton<ILocalFileStorageAdapter, LocalFileStorageAdapter>();
            // Runs after all the default registrations and just before Initialize, so what it adds
            // is in place when startup resolves its services.
            beforeStart?.Invoke(this);
            new PelnoRio.Core.App().Initialize();
        }

        /// <summary>
        /// Resolves from the global Mvx.IoCProvider rather than a captured container, so it also
        /// sees registrations made by tests after construction.
        /// </summary>
        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// HOME is restored first, then DataFolder is deleted recursively with everything the app
        /// wrote into it.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _home);
            Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>
    /// One class serves four adapters: fixed answers for a 360 by 640 portrait phone, and every
    /// reporting or user-info call does nothing.
    /// </summary>
    public class FakeDevice : IDeviceInfoAdapter, IAppInfoAdapter, IExceptionReporterAdapter, IPasswordAutofillAdapter
    {
        public float ScreenWidthInPoints => 360;
        public float ScreenHeightInPoints => 640;
        public float StatusBarHeightInPoints => 24;
        public float SoftButtonsBarHeightInPoints => 48;
        public float SoftButtonsBarWidthInPoints => 0;
        public DeviceOrientation Orientation => DeviceOrientation.Portrait;
        public Thickness<float> SafeAreaInsets => new Thickness<float>();
        public DeviceInfo DeviceInfo => new DeviceInfo("Test", "Phone", "test");
        public OSInfo OSInfo => new OSInfo(OSType.Android, "11", new Version(30, 0));
        public string DeviceLanguage => "en";
        public string AppVersion => "1.0";
        public void SetUserInfo(string userId, string userFullName) { }
        public void RemoveUserInfo() { }
        public void Log(Exception e, IList<string> tags) { }
        public void Log(Exception e, params string[] tags) { }
        public void Commit() { }
    }

    /// <summary>
    /// Records what the app shows; an action sheet is answered with ActionSheetAnswer, or with its
    /// cancel button when that is null.
    /// </summary>
    public class FakeDialogs : IExtendedUserDialogs
    {
        /// <summary>
        /// Collects, in the order shown, each toast message, action sheet title with its buttons,
        /// alert title and loading title.
        /// </summary>
        public List<string> Shown { get; } = new();
        public string ActionSheetAnswer { get; set; }

        public IDisposable Toast(ToastConfig config) { Shown.Add(config.Message); return null; }
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // Recorded as "title: button, button", for example "Sort: Name, Date", so tests can
            // match the offered buttons as one string.
            Shown.Add(title + ": " + string.Join(", ", buttons));
            // With ActionSheetAnswer null the cancel text comes back, as if the user dismissed the
            // sheet; otherwise the set answer is returned whether or not it is among the buttons.
            return Task.FromResult(ActionSheetAnswer ?? cancel);
        }
        public Task AlertAsync(AlertConfig config) { Shown.Add(config.Title); return Task.CompletedTask; }
        /// <summary>
        /// Dialogs not used by the tested flows throw NotSupportedException, so a test that reaches
        /// one fails at once instead of waiting for an answer.
        /// </summary>
        public IDisposable Alert(string message, string title = null, string okText = null) => throw new NotSupportedException();
        public Task AlertAsync(string message, string title = null, string okText = null) => throw new NotSupportedException();
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null) => throw new NotSupportedException();
        public Task<PromptResult> PromptAsync(PromptConfig config) => throw new NotSupportedException();
        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config) => throw new NotSupportedException();
        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config) => throw new NotSupportedException();
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null) => throw new NotSupportedException();
        /// <summary>
        /// The title is added even when it is null, so Shown can hold null entries.
        /// </summary>
        public void ShowLoading(string title = null) => Shown.Add(title);
        public void HideLoading() { }
        public IDisposable Confirm(ExtendedConfirmConfig config) => throw new NotSupportedException();
        public Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = default) => throw new NotSupportedException();
    }
}

// Stand-in for MvvmCross' setup (MvvmCross.Core), its Android platform (MvvmCross.Platforms.Android)
// and MvvmCross.Forms' Android platform (MvvmCross.Forms.Platforms.Android). The setup runs the
// project's overrides in MvvmCross' order, synchronously on the calling thread:
//   primary:   IoC; logging (CreateLogProvider, CreateLogFactory, ILogger<>); RegisterDefaultSetupDependencies
//              (IMvxApplication built by CreateApp, the view model loader, the navigation service);
//              InitializeFirstChance (top activity, presenter from CreateViewPresenter, which makes the
//              Forms application); the view dispatcher;
//   secondary: the IMvxApplication and the navigation service resolved; the app's Initialize;
//              the views container filled from InitializeLookupDictionary; InitializeLastChance.
// The activity then starts the app start and loads the Forms application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Extensions.Logging;
using MvvmCross.Core;
using MvvmCross.Forms.Platforms.Android.Presenters;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public interface IMvxSetup
    {
        void InitializePrimary();
        void InitializeSecondary();
    }

    public abstract class MvxSetup : IMvxSetup
    {
        private static readonly List<Assembly> s_viewAssemblies = new List<Assembly>();
        private static Func<MvxSetup> s_setupCreator;

        protected static IReadOnlyList<Assembly> ViewAssemblies => s_viewAssemblies;

        public static void RegisterSetupType<TMvxSetup>(params Assembly[] assemblies) where TMvxSetup : MvxSetup, new()
        {
            s_viewAssemblies.AddRange(assemblies.Except(s_viewAssemblies));
            s_setupCreator = () => new TMvxSetup();
        }

        public static MvxSetup Instance()
            => s_setupCreator?.Invoke() ?? throw new InvalidOperationException("No setup is registered: RegisterSetupType must run first");

        protected IMvxIoCProvider IocProvider { get; private set; }

        public virtual void InitializePrimary()
        {
            IocProvider = InitializeIoC();
            InitializeLoggingServices(IocProvider);
            RegisterDefaultSetupDependencies(IocProvider);
            InitializeFirstChance(IocProvider);
            InitializeViewDispatcher(IocProvider);
        }

        public virtual void InitializeSecondary()
        {
            var app = IocProvider.Resolve<IMvxApplication>();
            IocProvider.Resolve<IMvxNavigationService>();
            app.Initialize();
            var views = new MvxViewsContainer();
            IocProvider.RegisterSingleton<IMvxViewsContainer>(views);
            views.AddAll(InitializeLookupDictionary(IocProvider));
            InitializeLastChance(IocProvider);
        }

        protected virtual IMvxIoCProvider InitializeIoC()
        {
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxSetup>(this);
            return ioc;
        }

        protected abstract ILoggerProvider CreateLogProvider();
        protected abstract ILoggerFactory CreateLogFactory();

        protected virtual void InitializeLoggingServices(IMvxIoCProvider iocProvider)
        {
            var provider = CreateLogProvider();
            var factory = CreateLogFactory();
            if (provider != null)
            {
                iocProvider.RegisterSingleton(provider);
                factory?.AddProvider(provider);
            }
            if (factory != null)
                iocProvider.RegisterSingleton(factory);
            iocProvider.RegisterType(typeof(ILogger<>), typeof(Logger<>));
        }

        protected virtual void RegisterDefaultSetupDependencies(IMvxIoCProvider iocProvider)
        {
            iocProvider.RegisterSingleton(CreateApp(iocProvider));
            iocProvider.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            iocProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
        }

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) { }

        protected abstract void InitializeViewDispatcher(IMvxIoCProvider iocProvider);

        protected virtual IDictionary<Type, Type> InitializeLookupDictionary(IMvxIoCProvider iocProvider) => new Dictionary<Type, Type>();

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider) { }
    }

    public static class MvxSetupExtensions
    {
        // The setup of the app: its assembly (and the given ones) hold views.
        public static void RegisterSetupType<TMvxSetup>(this object platformApplication, params Assembly[] assemblies) where TMvxSetup : MvxSetup, new()
            => MvxSetup.RegisterSetupType<TMvxSetup>(new[] { platformApplication.GetType().Assembly }.Concat(assemblies).ToArray());
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter { }
}

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    // Follows the activity on top through the application's lifecycle callbacks.
    internal sealed class MvxAndroidCurrentTopActivity : Java.Lang.Object, IMvxAndroidCurrentTopActivity, Application.IActivityLifecycleCallbacks
    {
        public Activity Activity { get; private set; }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityStarted(Activity activity) => Activity = activity;
        public void OnActivityResumed(Activity activity) => Activity = activity;
        public void OnActivityPaused(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityDestroyed(Activity activity)
        {
            if (Activity == activity)
                Activity = null;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public abstract class MvxAndroidApplication : Application
    {
        protected MvxAndroidApplication()
        {
            Instance = this;
            RegisterSetup();
        }

        protected MvxAndroidApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Instance = this;
            RegisterSetup();
        }

        public static MvxAndroidApplication Instance { get; private set; }

        protected virtual void RegisterSetup() { }
    }

    // Runs main-thread work through the Android main thread and hands requests to the presenter.
    public class MvxAndroidViewDispatcher : IMvxViewDispatcher
    {
        private readonly IMvxViewPresenter _presenter;

        public MvxAndroidViewDispatcher(IMvxViewPresenter presenter) => _presenter = presenter;

        public bool IsOnMainThread => Application.IsMainThread;

        public Task<bool> ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
            => ExecuteOnMainThreadAsync(() => { action(); return Task.CompletedTask; }, maskExceptions);

        public Task<bool> ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            async void Run()
            {
                try
                {
                    await action();
                    tcs.TrySetResult(true);
                }
                catch (Exception e) when (maskExceptions)
                {
                    Mvx.IoCProvider?.Resolve<ILoggerFactory>()?.CreateLogger<MvxAndroidViewDispatcher>().LogError(e, "Main thread action failed");
                    tcs.TrySetResult(false);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            }
            if (IsOnMainThread)
                Run();
            else
                Application.Post(Run);
            return tcs.Task;
        }

        public async Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            var shown = false;
            await ExecuteOnMainThreadAsync(async () => shown = await _presenter.Show(request), false);
            return shown;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            var changed = false;
            await ExecuteOnMainThreadAsync(async () => changed = await _presenter.ChangePresentation(hint), false);
            return changed;
        }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup : MvxSetup
    {
        private IMvxAndroidViewPresenter _presenter;

        public Context ApplicationContext { get; private set; }

        public virtual void PlatformInitialize(Context applicationContext) => ApplicationContext = applicationContext;

        protected IMvxAndroidViewPresenter Presenter => _presenter ??= CreateViewPresenter();

        protected abstract IMvxAndroidViewPresenter CreateViewPresenter();

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            var topActivity = new MvvmCross.Platforms.Android.MvxAndroidCurrentTopActivity();
            (MvxAndroidApplication.Instance ?? (Application)Application.Context)?.RegisterActivityLifecycleCallbacks(topActivity);
            iocProvider.RegisterSingleton<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>(topActivity);
            var presenter = Presenter;
            iocProvider.RegisterSingleton(presenter);
            iocProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
            base.InitializeFirstChance(iocProvider);
        }

        protected override void InitializeViewDispatcher(IMvxIoCProvider iocProvider)
            => iocProvider.RegisterSingleton<IMvxViewDispatcher>(new MvxAndroidViewDispatcher(Presenter));
    }

    // The one setup of the process: created once from the registered setup type, initialized once.
    public class MvxAndroidSetupSingleton
    {
        private static readonly object s_lock = new object();
        private static MvxAndroidSetupSingleton s_instance;
        private MvxAndroidSetup _setup;
        private bool _initialized;
        private Exception _failure;

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (s_lock)
            {
                s_instance ??= new MvxAndroidSetupSingleton { _setup = (MvxAndroidSetup)MvxSetup.Instance() };
                s_instance._setup.PlatformInitialize(applicationContext);
                return s_instance;
            }
        }

        // Forgets the setup, so a new process (a test) can start again.
        public static void ClearSingleton()
        {
            lock (s_lock)
                s_instance = null;
        }

        public MvxAndroidSetup Setup => _setup;

        public virtual void EnsureInitialized()
        {
            lock (s_lock)
            {
                if (_failure != null)
                    throw new InvalidOperationException("The setup failed", _failure);
                if (_initialized)
                    return;
                try
                {
                    _setup.InitializePrimary();
                    _setup.InitializeSecondary();
                    _initialized = true;
                }
                catch (Exception e)
                {
                    _failure = e;
                    throw;
                }
            }
        }
    }
}

namespace MvvmCross.Forms.Platforms.Android.Core
{
    public abstract class MvxFormsAndroidSetup : MvxAndroidSetup
    {
        private Xamarin.Forms.Application _formsApplication;

        protected abstract Xamarin.Forms.Application CreateFormsApplication();

        public virtual IEnumerable<Assembly> GetViewAssemblies() => ViewAssemblies;

        // Made on first use: Forms is initialized on the top activity (or the application) first.
        public virtual Xamarin.Forms.Application FormsApplication
        {
            get
            {
                if (_formsApplication != null)
                    return _formsApplication;
                if (!Xamarin.Forms.Forms.IsInitialized)
                {
                    var top = Mvx.IoCProvider?.TryResolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>(out var t) == true ? t.Activity : null;
                    Xamarin.Forms.Forms.Init(top ?? ApplicationContext, null, GetType().Assembly);
                }
                _formsApplication = CreateFormsApplication();
                Xamarin.Forms.Application.Current = _formsApplication;
                return _formsApplication;
            }
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxFormsAndroidViewPresenter(GetViewAssemblies(), FormsApplication);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);
            return presenter;
        }
    }

    public abstract class MvxFormsAndroidSetup<TApplication, TFormsApplication> : MvxFormsAndroidSetup
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Xamarin.Forms.Application, new()
    {
        public override IEnumerable<Assembly> GetViewAssemblies()
            => base.GetViewAssemblies().Append(typeof(TFormsApplication).Assembly).Distinct();

        protected override Xamarin.Forms.Application CreateFormsApplication() => new TFormsApplication();

        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => iocProvider.IoCConstruct<TApplication>();
    }
}

namespace MvvmCross.Forms.Platforms.Android.Presenters
{
    // The Android view presenter of a Forms app: requests go to its Forms page presenter.
    public class MvxFormsAndroidViewPresenter : IMvxAndroidViewPresenter, IMvxFormsViewPresenter
    {
        public MvxFormsAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies, Xamarin.Forms.Application formsApplication)
        {
            AndroidViewAssemblies = androidViewAssemblies.ToList();
            FormsApplication = formsApplication ?? throw new ArgumentNullException(nameof(formsApplication));
        }

        public IReadOnlyList<Assembly> AndroidViewAssemblies { get; }
        public Xamarin.Forms.Application FormsApplication { get; set; }
        /// <summary>
        /// This stays null until it is set here, so Show, ChangePresentation and Close throw before
        /// then; MvvmCross' presenter instead creates and registers its page presenter on first
        /// use.
        /// </summary>
        public virtual IMvxFormsPagePresenter FormsPagePresenter { get; set; }

        public virtual Task<bool> Show(MvxViewModelRequest request) => FormsPagePresenter.Show(request);
        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint) => FormsPagePresenter.ChangePresentation(hint);
        public virtual Task<bool> Close(IMvxViewModel viewModel) => FormsPagePresenter.Close(viewModel);
    }
}

namespace MvvmCross.Forms.Platforms.Android.Views
{
    public class MvxFormsAppCompatActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected MvxFormsAppCompatActivity() => RegisterSetup();

        protected virtual void RegisterSetup() { }

        public Xamarin.Forms.Application FormsApplication => Mvx.IoCProvider.Resolve<IMvxFormsViewPresenter>().FormsApplication;

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            RunAppStart(bundle);
        }

        protected virtual void RunAppStart(Bundle bundle)
        {
            InitializeForms(bundle);
            if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var startup) && !startup.IsStarted)
                startup.Start(GetAppStartHint(bundle));
            LoadApplication(FormsApplication);
        }

        protected virtual object GetAppStartHint(object hint = null) => hint;

        protected virtual void InitializeForms(Bundle bundle)
        {
            if (!Xamarin.Forms.Forms.IsInitialized)
                Xamarin.Forms.Forms.Init(this, bundle, GetType().Assembly);
            Xamarin.Forms.Application.Current = FormsApplication;
        }
    }

    public class MvxFormsAppCompatActivity<TMvxAndroidSetup, TApplication, TFormsApplication> : MvxFormsAppCompatActivity
        where TMvxAndroidSetup : MvvmCross.Forms.Platforms.Android.Core.MvxFormsAndroidSetup<TApplication, TFormsApplication>, new()
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Xamarin.Forms.Application, new()
    {
        protected override void RegisterSetup() => this.RegisterSetupType<TMvxAndroidSetup>();
    }
}

// MvvmCross namespaces 001 imports without using a member of them.
namespace MvvmCross.Base { internal static class NamespaceMarker { } }
namespace MvvmCross.Binding.BindingContext { internal static class NamespaceMarker { } }

// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: the application object, whose Initialize registers services and an app start in the
// IoC, and the app start, which navigates to the first view model once.
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        // The app start is registered lazily: it is built through the IoC (constructor injection)
        // when IMvxAppStart is first resolved.
        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
            => Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => RegisterCustomAppStart<MvxAppStart<TViewModel>>();
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
        void ResetStart();
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        private int _started;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }
        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted => _started != 0;

        // Does not wait: the first navigation usually needs the main thread that calls this.
        // Use StartAsync to observe the outcome.
        public void Start(object hint = null) => _ = StartAsync(hint);

        // Runs once until ResetStart; if the navigation throws, the next call tries again.
        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.CompareExchange(ref _started, 1, 0) != 0)
                return;
            try
            {
                await NavigateToFirstViewModel(hint);
            }
            catch
            {
                Interlocked.Exchange(ref _started, 0);
                throw;
            }
        }

        public void ResetStart() => Interlocked.Exchange(ref _started, 0);

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            await NavigationService.Navigate<TViewModel>();
        }
    }
}

/*
 * Supplies the shared base for the app's view models, built on MvvmCross navigation view models.
 * The constructor stores the locale, device-info and dialog services, and derives the OS type and
 * localized resources from them. A one-time PostInitialize hook fires at a platform-dependent
 * lifecycle point: Initialize on iOS, the first ViewAppearing on Android. Thin helpers cover
 * navigation, toasts and batch property notifications. Generic subclasses add a typed Prepare
 * parameter and a typed close result, and the result base cancels a pending result when its view
 * finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models.Device;
using Acr.UserDialogs;

namespace PelnoRio.Core.ViewModels
{
    [Preserve(AllMembers = true)]
    public abstract class ViewModelBase : MvxNavigationViewModel
    {
        private readonly ILocaleAdapter _localeAdapter;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private readonly IExtendedUserDialogs _dialogs;
        private readonly LocalizedResources _resources;
        /// <summary>
        /// Shared by the iOS and Android paths, so PostInitialize starts at most once per view
        /// model instance.
        /// </summary>
        private bool _isPostInitialized;
        private bool _isBusy;
        
        /// <summary>
        /// Assigned only when a device-info adapter is passed in; otherwise it keeps the enum's
        /// default value, which decides whether either PostInitialize path can fire.
        /// </summary>
        protected OSType OSType { get; }
        
        /// <summary>
        /// Fails fast with a named exception when a constructor received no locale adapter, instead
        /// of a later null dereference.
        /// </summary>
        protected ILocaleAdapter LocaleAdapter => _localeAdapter ??
                    throw new InvalidOperationException($"{nameof(ILocaleAdapter)} is not initialized in this ViewModel");

        public IDeviceInfoAdapter DeviceInfoAdapter => _deviceInfoAdapter ??
                    throw new InvalidOperationException($"{nameof(IDeviceInfoAdapter)} is not initialized in this ViewModel");

        /// <summary>
        /// Unlike the other accessors this does not throw, so it returns null when a shorter
        /// constructor was used, and ShowError and ShowMessage then have no dialogs to call.
        /// </summary>
        public IExtendedUserDialogs Dialogs => _dialogs;

        public LocalizedResources Resources => _resources ??
                    throw new InvalidOperationException($"{nameof(LocalizedResources)} is not initialized in this ViewModel");
        
        /// <summary>
        /// SetProperty raises PropertyChanged only when the value actually changes.
        /// </summary>
        public virtual bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
        
        /// <summary>
        /// Passes null for dialogs and the navigation service, leaving Dialogs null.
        /// </summary>
        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter)
            : this(localeAdapter, deviceInfoAdapter, null, null, null)
        {
        }

        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            ILoggerFactory loggerFactory)
            : this(localeAdapter, deviceInfoAdapter, null, null, loggerFactory)
        {
        }

        /// <summary>
        /// Resources is built from the locale adapter here, so it exists only when a locale adapter
        /// was supplied.
        /// </summary>
        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(loggerFactory, navigationService)
        {
            _localeAdapter = localeAdapter;
            _deviceInfoAdapter = deviceInfoAdapter;
            _dialogs = dialogs;

            if (deviceInfoAdapter != null)
            {
                OSType = _deviceInfoAdapter.OSInfo.Type;
            }

            if (localeAdapter != null)
            {
                _resources = new LocalizedResources(localeAdapter);
            }
        }
        
        /// <summary>
        /// A null array is ignored; otherwise one PropertyChanged is raised per name, in the order
        /// given.
        /// </summary>
        protected void RaisePropertiesChanged(params string[] properties)
        {
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    RaisePropertyChanged(property);
                }
            }
        }
        
        protected void ShowError(string message)
        {
            Dialogs.ErrorToast(message);
        }

        protected void ShowMessage(string message)
        {
            // Plain messages show for a fixed 2.5 seconds.
            Dialogs.Toast(new ToastConfig(message)
            {
                Duration = TimeSpan.FromSeconds(2.5)
            });
        }

        /// <summary>
        /// On iOS PostInitialize starts here, but its task is discarded rather than awaited, so
        /// base initialization goes on without waiting for it.
        /// </summary>
        public override Task Initialize()
        {
            if (OSType == OSType.iOS && !_isPostInitialized)
            {
                _isPostInitialized = true;
                PostInitialize().DiscardTask();
            }

            return base.Initialize();
        }
        
        /// <summary>
        /// Android defers PostInitialize to the first time the view appears; later appearances skip
        /// it because the flag is already set.
        /// </summary>
        public override void ViewAppearing()
        {
            if (OSType == OSType.Android && !_isPostInitialized)
            {
                _isPostInitialized = true;
                PostInitialize().DiscardTask();
            }

            base.ViewAppearing();
        }
        
        /// <summary>
        /// The default completes at once; subclasses override it for work that should start after
        /// the view model is set up.
        /// </summary>
        public virtual Task PostInitialize()
        {
            return Task.FromResult(false);
        }

        protected Task NavigateAsync<TViewModel>()
            where TViewModel : IMvxViewModel
        {
            return NavigationService.Navigate<TViewModel>();
        }
        
        protected Task NavigateAsync<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>
        {
            return NavigationService.Navigate<TViewModel, TParameter>(param, presentationBundle);
        }

        /// <summary>
        /// Passes CancellationToken.None, so this result navigation cannot be cancelled by the
        /// caller.
        /// </summary>
        protected Task<TResult> NavigateResultAsync<TViewModel, TResult>(IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModelResult<TResult>
            where TResult : class
        {
            return NavigationService.Navigate<TViewModel, TResult>(presentationBundle, CancellationToken.None);
        }

        protected Task<TResult> NavigateAsync<TViewModel, TParameter, TResult>
            (TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel<TParameter, TResult>
            where TResult : class
        {
            return NavigationService.Navigate<TViewModel, TParameter, TResult>(param, presentationBundle, cancellationToken);
        }

        protected virtual Task<bool> CloseAsync()
        {
            return NavigationService.Close(this);
        }
    }

    /// <summary>
    /// Parameter-taking base: the navigation service calls Prepare with the value given to
    /// NavigateAsync before the view model is initialized.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class ViewModelBase<TParameter> : ViewModelBase, IMvxViewModel<TParameter>
    {
        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter)
            : this(localeAdapter, deviceInfoAdapter, null, null, null)
        {
        }

        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            ILoggerFactory loggerFactory)
            : this(localeAdapter, deviceInfoAdapter, null, null, loggerFactory)
        {
        }

        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IMvxNavigationService navigationService)
            : this(localeAdapter, deviceInfoAdapter, null, navigationService, null)
        {
        }

        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
        }

        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// Combines a typed parameter with a typed result by deriving from ViewModelResultBase, so
    /// closing can hand TResult back to the navigating caller.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class ViewModelBase<TParameter, TResult> : ViewModelResultBase<TResult>, IMvxViewModel<TParameter, TResult>
        where TResult : class
    {
        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
        }

        public abstract void Prepare(TParameter parameter);
    }

    [Preserve(AllMembers = true)]
    public abstract class ViewModelResultBase<TResult> : ViewModelBase, IMvxViewModelResult<TResult>
        where TResult : class
    {
        /// <summary>
        /// The navigation service sets this when navigating for a result, and the awaited result is
        /// delivered through it.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        protected ViewModelResultBase(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
        }

        /// <summary>
        /// When the view is really finishing without a result having been set, the pending task is
        /// cancelled so the caller awaiting the result is not left waiting forever; a non-finishing
        /// destroy leaves it pending.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                if (CloseCompletionSource?.Task != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
                {
                    CloseCompletionSource?.TrySetCanceled();
                }
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// A plain close sends default(TResult), which is null because TResult is a reference type,
        /// so the caller receives null.
        /// </summary>
        protected override Task<bool> CloseAsync()
        {
            return CloseAsync(default(TResult));
        }

        /// <summary>
        /// Closes this view model and passes the result to the navigation service, which completes
        /// the waiting caller's task with it.
        /// </summary>
        protected virtual Task<bool> CloseAsync(TResult result)
        {
            return NavigationService.Close(this, result);
        }
    }
}

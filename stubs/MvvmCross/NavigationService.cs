// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: the navigation service. A view model is built (or, for an existing instance,
// prepared and initialized again) by the loader, then handed to the view dispatcher as an
// instance request, which the presenter shows. A navigation for a result waits until the view
// model is closed with one; Close asks the dispatcher to take the view model's page away.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Presenters.Hints
{
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose) => ViewModelToClose = viewModelToClose;

        public IMvxViewModel ViewModelToClose { get; }
    }
}

namespace MvvmCross.Navigation
{
    /// <summary>
    /// Unlike MvvmCross's service, this one raises no Will/Did navigation or close events, so
    /// nothing can cancel a navigation through event arguments. Navigations always go through the
    /// view dispatcher as shown below.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
        {
            ViewModelLoader = viewModelLoader;
            ViewDispatcher = viewDispatcher;
            IocProvider = iocProvider;
        }

        protected IMvxViewModelLoader ViewModelLoader { get; }
        protected IMvxViewDispatcher ViewDispatcher { get; }
        protected IMvxIoCProvider IocProvider { get; }

        private (MvxViewModelRequest, IMvxViewModel) Load(Type viewModelType, IMvxBundle presentationBundle, Func<MvxViewModelRequest, IMvxViewModel> load)
        {
            var request = new MvxViewModelRequest(viewModelType, null, presentationBundle);
            return (request, load(request));
        }

        private (MvxViewModelRequest, IMvxViewModel) Reload(IMvxViewModel viewModel, IMvxBundle presentationBundle, Func<MvxViewModelRequest, IMvxViewModel> load)
        {
            var request = new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle.SafeGetData() };
            return (request, load(request));
        }

        public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var (request, viewModel) = Load(viewModelType, presentationBundle, r => ViewModelLoader.LoadViewModel(r, null));
            return Navigate(request, viewModel, presentationBundle, cancellationToken);
        }

        public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var (request, viewModel) = Load(viewModelType, presentationBundle, r => ViewModelLoader.LoadViewModel(r, param, null));
            return Navigate(request, viewModel, presentationBundle, cancellationToken);
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
            => Navigate(typeof(TViewModel), param, presentationBundle, cancellationToken);

        public Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>
        {
            var (request, viewModel) = Load(typeof(TViewModel), presentationBundle, r => ViewModelLoader.LoadViewModel(r, null));
            return Navigate(request, (IMvxViewModelResult<TResult>)viewModel, presentationBundle, cancellationToken);
        }

        public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var (request, viewModel) = Load(typeof(TViewModel), presentationBundle, r => ViewModelLoader.LoadViewModel(r, param, null));
            return Navigate(request, (IMvxViewModelResult<TResult>)viewModel, presentationBundle, cancellationToken);
        }

        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var (request, loaded) = Reload(viewModel, presentationBundle, r => ViewModelLoader.LoadViewModel(r, null));
            return Navigate(request, loaded, presentationBundle, cancellationToken);
        }

        public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var (request, loaded) = Reload(viewModel, presentationBundle, r => ViewModelLoader.LoadViewModel(r, param, null));
            return Navigate(request, loaded, presentationBundle, cancellationToken);
        }

        // Shows the loaded view model; the presenter gets it in an instance request, so it does
        // not build another one.
        protected virtual Task<bool> Navigate(MvxViewModelRequest request, IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
                return Task.FromResult(false);
            var instanceRequest = request as MvxViewModelInstanceRequest
                ?? new MvxViewModelInstanceRequest(viewModel) { ParameterValues = request.ParameterValues, PresentationValues = request.PresentationValues };
            instanceRequest.ViewModelInstance = viewModel;
            return ViewDispatcher.ShowViewModel(instanceRequest);
        }

        // Completes with the result the view model is closed with; default when it could not be
        // shown, cancelled when the token is (the view model is then closed).
        protected virtual async Task<TResult> Navigate<TResult>(MvxViewModelRequest request, IMvxViewModelResult<TResult> viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            viewModel.CloseCompletionSource = completion;
            using (cancellationToken.Register(() => { _ = Close(viewModel); completion.TrySetCanceled(); }))
            {
                if (!await Navigate(request, (IMvxViewModel)viewModel, presentationBundle, cancellationToken).ConfigureAwait(false))
                    return default;
                return await completion.Task.ConfigureAwait(false) is TResult result ? result : default;
            }
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
            => ViewDispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel));

        /// <summary>
        /// Here the result is handed to the waiting navigation even when closing the page fails.
        /// MvvmCross passes it on only when Close returns true, and otherwise keeps the completion
        /// source for a later close.
        /// </summary>
        public virtual async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            var closed = await Close((IMvxViewModel)viewModel, cancellationToken).ConfigureAwait(false);
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return closed;
        }
    }
}

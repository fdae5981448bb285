// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: the navigation service contract, the navigation event arguments and the view
// dispatcher contract (implementations come with the platform stand-in).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    /// <summary>
    /// Unlike MvvmCross's contract, this one has no navigation, close or presentation-change
    /// events, no CanNavigate and no ChangePresentation, so code written against the library's
    /// interface may not compile against this one.
    /// </summary>
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;

        // Same arity as the one above; calls pick this one by its constraint and parameter list.
        Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    }
}

namespace MvvmCross.Navigation.EventArguments
{
    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
        bool Cancel { get; set; }
        CancellationToken CancellationToken { get; }
    }

    public class MvxNavigateEventArgs : IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            ViewModel = viewModel;
            CancellationToken = cancellationToken;
        }

        public IMvxViewModel ViewModel { get; }
        public bool Cancel { get; set; }
        public CancellationToken CancellationToken { get; }
    }
}

namespace MvvmCross.Views
{
    public interface IMvxViewDispatcher
    {
        bool IsOnMainThread { get; }
        Task<bool> ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
        Task<bool> ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
        Task<bool> ShowViewModel(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}

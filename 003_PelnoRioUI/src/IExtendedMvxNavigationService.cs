/*
 * Declares navigation to an already-built view model instance in three forms: plain, awaiting a
 * typed result, and passing a parameter before awaiting a typed result.
 */
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;

namespace PelnoRio.UI
{
    [Preserve(AllMembers = true)]
    public interface IExtendedMvxNavigationService
    {
        /// <summary>
        /// A default-constructed CancellationToken equals CancellationToken.None, so callers that
        /// omit it cannot cancel the navigation.
        /// </summary>
        Task<bool> NavigateWithoutReloading(IMvxViewModel viewModel, IMvxBundle presentationBundle = null,
            CancellationToken cancellationToken = new CancellationToken());

        Task<TResult> NavigateWithoutReloading<TResult>(IMvxViewModelResult<TResult> viewModel,
            IMvxBundle presentationBundle = null, CancellationToken cancellationToken = new CancellationToken())
            where TResult : class;

        Task<TResult> NavigateWithoutReloading<TParameter, TResult>(IMvxViewModel<TParameter, TResult> viewModel,
            TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = new CancellationToken())
            where TResult : class;
    }
}

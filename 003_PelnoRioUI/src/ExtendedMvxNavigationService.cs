/*
 * Navigation service that shows a view model instance the caller has already built, instead of
 * having the loader create one from a request. Each overload wraps the instance in an instance
 * request and hands it to the base Navigate method. The three overloads cover plain view models,
 * view models returning a result, and ones that also take a parameter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace PelnoRio.UI
{
	/// <summary>
	/// The Preserve attribute keeps every member from being stripped by the linker, since the
	/// service is reached through the IoC container.
	/// </summary>
	[MvvmCross.Preserve(AllMembers = true)]
	public class ExtendedMvxNavigationService : MvxNavigationService, IExtendedMvxNavigationService
	{
		/// <summary>
		/// All dependencies are passed straight to the base service unchanged.
		/// </summary>
		public ExtendedMvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider) : base(viewModelLoader, viewDispatcher, iocProvider)
		{
		}

		/// <summary>
		/// Instantiates the ViewModel rather than loading it from a MvxViewModelRequest
		/// </summary>
		public virtual Task<bool> NavigateWithoutReloading(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
		{
			// The request carries the existing instance. Presentation values come from the bundle
			// and stay null when no bundle is given.
			var request = new MvxViewModelInstanceRequest(viewModel)
			{
				PresentationValues = presentationBundle?.SafeGetData()
			};

			return Navigate(request, viewModel, presentationBundle, cancellationToken);
		}

		/// <summary>
		/// Instantiates the ViewModel rather than loading it from a MvxViewModelRequest
		/// </summary>
		public virtual async Task<TResult> NavigateWithoutReloading<TResult>(IMvxViewModelResult<TResult> viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TResult : class
		{
			var request = new MvxViewModelInstanceRequest(viewModel)
			{
				PresentationValues = presentationBundle?.SafeGetData()
			};

			// ConfigureAwait(false) lets the result be returned without resuming on the caller's
			// context.
			return await Navigate(request, viewModel, presentationBundle, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Instantiates the ViewModel rather than loading it from a MvxViewModelRequest
		/// </summary>
		public virtual async Task<TResult> NavigateWithoutReloading<TParameter, TResult>(IMvxViewModel<TParameter, TResult> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TResult : class
		{
			var request = new MvxViewModelInstanceRequest(viewModel)
			{
				PresentationValues = presentationBundle?.SafeGetData()
			};

			return await Navigate(request, viewModel, presentationBundle, cancellationToken).ConfigureAwait(false);
		}
	}
}

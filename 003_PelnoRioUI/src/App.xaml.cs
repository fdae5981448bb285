/*
 * Application class that tells every shown page implementing the lifecycle observer interface
 * about start, sleep and resume, then checks the saved credentials. Each service is resolved from
 * the MvvmCross IoC container on first use and kept in its backing field. FindShownPages walks the
 * page tree from the main page, and RevalidateCredentialsAsync logs out and opens the login screen
 * when validation demands it. On start, an authenticated user gets one data refresh, awaited
 * before revalidation so the two never overlap. Resume only revalidates, and sleep only notifies
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Core;
using MvvmCross.Navigation;
using MvvmCross;

using Acr.UserDialogs;

using PelnoRio.Core.Localization;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.Credentials;
using PelnoRio.Core.Services.UserAuth;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.ViewModels.UserAuth;

namespace PelnoRio.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvvmCross.Preserve(AllMembers = true)]
	public partial class App : MvxFormsApplication
	{
		private IMvxNavigationService _navigationService;
		private IMvxNavigationService NavigationService
		{
			get
			{
				if (_navigationService == null)
				{
					_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
				}

				return _navigationService;
			}
		}

		private IExtendedUserDialogs _dialogs;
		private IExtendedUserDialogs Dialogs
		{
			get
			{
				if (_dialogs == null)
				{
					_dialogs = Mvx.IoCProvider.Resolve<IExtendedUserDialogs>();
				}

				return _dialogs;
			}
		}

		private IUserAuthService _userAuthService;
		private IUserAuthService UserAuthService
		{
			get
			{
				if (_userAuthService == null)
				{
					_userAuthService = Mvx.IoCProvider.Resolve<IUserAuthService>();
				}

				return _userAuthService;
			}
		}

		private ISeldenorDomainService _sorbaDomainService;
		private ISeldenorDomainService SorbaDomainService
		{
			get
			{
				if (_sorbaDomainService == null)
				{
					_sorbaDomainService = Mvx.IoCProvider.Resolve<ISeldenorDomainService>();
				}

				return _sorbaDomainService;
			}
		}

		private LocalizedResources _resources;
		private LocalizedResources LocalizedResources
		{
			get
			{
				if (_resources == null)
				{
					_resources = new LocalizedResources(Mvx.IoCProvider.Resolve<ILocaleAdapter>());
				}

				return _resources;
			}
		}

		public App()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The async void override is not awaited by the caller: observers are notified
		/// synchronously, and everything after the first await runs later.
		/// </summary>
		protected override async void OnStart()
		{
			foreach (var page in this.FindShownPages<Views.IAppLifecycleObserver>())
			{
				page.OnStart();
			}

			if (UserAuthService.IsAuthenticated)
			{
				// Refreshes data once after the app has launched:
				await SorbaDomainService.RefreshAsync();
			}

			await RevalidateCredentialsAsync();
		}

		protected override void OnSleep()
		{
			foreach (var page in this.FindShownPages<Views.IAppLifecycleObserver>())
			{
				page.OnSleep();
			}
		}

		protected override async void OnResume()
		{
			foreach (var page in this.FindShownPages<Views.IAppLifecycleObserver>())
			{
				page.OnResume();
			}

			await RevalidateCredentialsAsync();
		}

		/// <summary>
		/// Yields the shown pages of type TPage: the given page (the main page by default) and,
		/// inside it, the flyout and detail of a master/detail page, the pages on a navigation
		/// stack and the children of a tabbed page, then the pages shown modally.
		/// </summary>
		IEnumerable<TPage> FindShownPages<TPage>(Page page = null)
		{
			// A null argument means a top-level search from MainPage. If MainPage is null too, the
			// type test fails, the switch falls to the empty case and the modal step is skipped,
			// so nothing is yielded.
			var root = page ?? MainPage;
			if (root is TPage match)
				yield return match;

			// For example, a flyout page whose Detail is a NavigationPage holding pages A and B
			// yields the root if it matches, then the Flyout, then A and B, then the modal pages.
			IEnumerable<Page> innerPages = root switch
			{
				FlyoutPage flyoutPage => new[] { flyoutPage.Flyout, flyoutPage.Detail },
				TabbedPage tabbedPage => tabbedPage.Children,
				_ => new Page[0]
			};
			// A NavigationPage matches none of the switch cases, so its pages come from its
			// navigation stack instead. Null entries in a flyout or tab list are skipped before
			// recursing.
			var innerMatches = root is NavigationPage navigationPage
				? FindInNavigationStack<TPage>(navigationPage)
				: innerPages.Where(innerPage => innerPage != null).SelectMany(innerPage => FindShownPages<TPage>(innerPage));
			foreach (var innerMatch in innerMatches)
				yield return innerMatch;

			// Modal pages are searched only in the top-level call, so recursion into inner pages
			// never rescans the modal stack.
			if (page == null && root != null)
				foreach (var modalMatch in root.Navigation.ModalStack.SelectMany(modalPage => FindShownPages<TPage>(modalPage)))
					yield return modalMatch;
		}

		IEnumerable<TPage> FindInNavigationStack<TPage>(NavigationPage navigationPage)
		{
			foreach (var innerPage in navigationPage.Navigation.NavigationStack)
			{
				var innerCandidates = this.FindShownPages<TPage>(innerPage);

				if (innerCandidates != null)
				{
					foreach (var innerCandidate in innerCandidates)
					{
						yield return innerCandidate;
					}
				}
			}

			yield break;
		}

		private async Task RevalidateCredentialsAsync()
		{
			var validationResponse = await UserAuthService.ValidateSavedCredentialsAsync();

			// Only a validation result that asks for logout leads to logout and navigation;
			// otherwise the method ends quietly.
			if (validationResponse.Data.ShouldLogOut())
			{
				Dialogs.ShowLoading(LocalizedResources["SettingsPageDialogLoggingOut"]);
				// Logout runs on a background thread while the loading dialog is shown, and the
				// dialog is hidden after it finishes. The backing field is already filled here,
				// because the property was read for validation.
				await Task.Run(() => _userAuthService.LogOutAsync());
				Dialogs.HideLoading();

				// The validation result is passed to the login view model as its navigation
				// parameter.
				await NavigationService.Navigate<LoginViewModel, Core.Models.API.Credentials.CredentialsValidationResult>(validationResponse.Data);
			}
		}
	}
}

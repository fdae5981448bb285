/*
 * Root flyout layout that reacts when its detail page changes. On each Detail change, the menu
 * view model learns which view model is shown, and the swipe gesture follows an attribute on the
 * page type. A NavigationPage detail also gets one shadow effect. Opening the flyout notifies the
 * menu page's view model.
 */
using System;
using System.Linq;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Main;
using PelnoRio.UI.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Main
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Root, WrapInNavigationPage = false, NoHistory = true)]
	[MvvmCross.Preserve(AllMembers = true)]
	public partial class MainPage : MvxMasterDetailPage<MainViewModel>
	{
		public MainPage()
		{
			InitializeComponent();

			// Detail changes are handled twice: this handler syncs the menu and gesture, while the
			// OnPropertyChanged override adds the shadow.
			PropertyChanged += MainPage_PropertyChanged;
			IsPresentedChanged += MainPage_IsPresentedChanged;
		}

		void MainPage_IsPresentedChanged(object sender, EventArgs e)
		{
			if (IsPresented)
			{
				var mainMenu = Flyout as MainMenuPage;
				if (mainMenu != null)
				{
					mainMenu.ViewModel.OnPresented();
				}
			}
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(Detail))
			{
				TryAddShadow(Detail);
			}
		}

		void TryAddShadow(Element element)
		{
			var page = element as NavigationPage;
			if (page != null)
			{
				// This prevents stacking a second shadow when the same NavigationPage is set as
				// Detail again.
				var hasShadow = page.Effects.Any(e => e is ShadowEffect);
				if (!hasShadow)
				{
					page.Effects.Add(new ShadowEffect() { Radius = 5, Color = Color.Black });
				}
			}
		}

		void MainPage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Detail))
			{
				// Throws if the flyout's binding context isn't a MainMenuViewModel.
				var menu = (MainMenuViewModel)Flyout.BindingContext;
				if (Detail is NavigationPage masterDetails && masterDetails.CurrentPage is Page page)
				{
					menu.UpdateSelectedPage((MvvmCross.ViewModels.IMvxViewModel)page.BindingContext);
					UpdateGestureStatus(page);
				}
			}
		}

		void UpdateGestureStatus(Page detail)
		{
			if (Device.RuntimePlatform == Device.Android)
			{
				return;
			}

			// Inherited attributes count too, so marking a base page class disables the gesture
			// for its subclasses.
			var attributes = detail.GetType().GetCustomAttributes(true);
			foreach (var attribute in attributes)
			{
				if (attribute is UI.Views.PreventMasterDetailPageGestureAttribute)
				{
					IsGestureEnabled = false;
					return;
				}
			}
			IsGestureEnabled = true;
		}
	}
}

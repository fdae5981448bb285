/*
 * Settings screen bound to SettingsViewModel, shown in the master-detail pane as a
 * navigation-wrapped page with NoHistory set; whenever its size is allocated it limits the width
 * of the grid.
 */
using MvvmCross.Forms.Core;
using MvvmCross.Forms.Presenters.Attributes;
using Seldenor.ModalPopup.MvvmCross;
using PelnoRio.Core.ViewModels.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using MvvmCross;
using Acr.UserDialogs;

namespace PelnoRio.UI.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(NoHistory = true, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    [Preserve(AllMembers = true)]
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The grid gets the page width minus 24, capped at 640: a width of 400 gives 376, and
            // 1000 gives 640.
            grid.WidthRequest = Math.Min(width - 24, 640);

            base.OnSizeAllocated(width, height);
        }
    }
}

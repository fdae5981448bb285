using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Seldenor.ModalPopup.MvvmCross;
using PelnoRio.Core.ViewModels.Reports;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace PelnoRio.UI.Pages.Reports
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public partial class TimeReportingPage : MvxContentPage<TimeReportingViewModel>
    {
        /// <summary>
        /// Last size that padding was applied for; starts at 0, so the first real allocation always
        /// counts as a change.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public TimeReportingPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero or negative sizes come before layout is final, so they pass straight to the
            // base without touching padding or the stored size.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // Guard: if the size hasn't really changed, skip the padding update
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                var safe = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
                // A fixed 12 on every side, plus the left, right and bottom insets; the top stays
                // 12, e.g. bottom inset 34 gives bottom padding 46.
                stackLayoutTotal.Padding = new Thickness(12 + safe.Left, 12, 12 + safe.Right, 12 + safe.Bottom);
            }

            base.OnSizeAllocated(width, height);
        }
    }
}

/*
 * Sets the margin of the page's collection view on phones from the device's safe-area insets, each
 * time the page gets a new positive size. The last size is cached so repeated allocations skip
 * that work, and the base handler runs on every path.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    [Preserve(AllMembers = true)]
    public partial class ActivityChecklistPage : MvxContentPage<ActivityChecklistViewModel>
    {
        private double _lastWidth;
        private double _lastHeight;

        public ActivityChecklistPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero or negative sizes bypass the cache, so the first real size still counts as new.
            if(width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // Exact comparison with the cached size.
            if(_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                var safeInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;

                // For example, a left inset of 44 gives a left margin of 56, and the top margin
                // stays 0.
                collectionView.Margin = new Thickness(12 + safeInsets.Left, 0, 12 + safeInsets.Right, 0 + safeInsets.Bottom);
            }

            base.OnSizeAllocated(width, height);
        }
    }
}

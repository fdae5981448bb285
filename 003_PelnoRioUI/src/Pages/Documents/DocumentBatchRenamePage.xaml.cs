/*
 * Sizes the popup's content to the window width, and once a cached image loads, shows it in place
 * of a sibling element named labelIcon.
 */
using FFImageLoading.Forms;
using MvvmCross;
using PelnoRio.Core.ViewModels.Documents;
using Seldenor.ModalPopup.Views;
using PelnoRio.UI.Effects;
using PelnoRio.UI.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class DocumentBatchRenamePage : MvxPopupPage<DocumentBatchRenameViewModel>
    {
        public DocumentBatchRenamePage()
        {
            InitializeComponent();
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            if (width > 0 && height > 0)
            {
                if (width > 450)
                {
                    // Above 450, two thirds of the extra width grows the popup: 600 gives 360 +
                    // 150/1.5 = 460, and 450 gives 360 in both branches, so width changes
                    // smoothly.
                    this.Content.WidthRequest = 360 + ((width - 450) / 1.5);
                }
                else
                {
                    this.Content.WidthRequest = width * 0.8;
                }
            }

            base.OnSizeAllocated(width, height);
        }
        private void Handle_DocumentImageLoadedSuccessfully(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // Visibility changes are posted to the main thread, where UI elements are updated.
            Device.BeginInvokeOnMainThread(() =>
            {
                var cachedImage = sender as VisualElement;
                if (cachedImage != null)
                {
                    cachedImage.IsVisible = true;
                    var parent = cachedImage.Parent;
                    if (parent != null)
                    {
                        // The icon is found by name through the image's parent, so it must share
                        // that container.
                        var icon = parent.FindByName<VisualElement>("labelIcon");
                        icon.IsVisible = false;
                    }
                }
            });
        }
    }
}

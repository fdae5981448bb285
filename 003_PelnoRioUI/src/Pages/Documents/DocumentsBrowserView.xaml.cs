/*
 * Code-behind for a Xamarin.Forms view that lists documents: when a document image finishes
 * loading it shows the image and hides its placeholder icon, and a tapped item is passed to the
 * bound view model's open command.
 */
using System;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using PelnoRio.Core.ViewModels.Documents;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataGrid;
using MvvmCross.Forms.Presenters;

namespace PelnoRio.UI.Pages.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsBrowserView : ContentView
    {
        /// <summary>
        /// Casts BindingContext on every read, so a context of any other type throws here.
        /// </summary>
        DocumentsBrowserViewModel ViewModel => (DocumentsBrowserViewModel)BindingContext;


        public DocumentsBrowserView()
        {
			InitializeComponent();
		}

        private void Handle_DocumentImageLoadedSuccessfully(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // Visibility changes are made on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (sender is VisualElement view)
                {
                    view.IsVisible = true;
                    
                    // The placeholder is found by name through the image's parent.
                    var parent = view.Parent;
                    if (parent != null)
                    {
                        var labelIcon = parent.FindByName<VisualElement>("labelIcon");
                        labelIcon.IsVisible = false;
                    }
                }
            });
        }

        void OnItemViewTapped(object sender, EventArgs e)
        {
            // Only taps whose item is a DocumentViewModel are forwarded.
            if (((BindableObject)sender).BindingContext is DocumentViewModel item)
            {
                ViewModel.OpenDocumentCommand.Execute(item);
            }
        }
    }
}

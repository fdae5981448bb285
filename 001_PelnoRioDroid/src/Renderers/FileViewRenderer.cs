/*
 * Shows the image file named by a FileView's FilePath in a zoomable PhotoView on Android. The
 * native view is created once, when an element arrives and no control exists yet. The image is
 * loaded from a file URI on attach and again whenever FilePath changes, and dispose clears it from
 * the view.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using ImageViews.Photo;
using Java.IO;
using Java.Nio;
using MvvmCross;
using Environment = Android.OS.Environment;
using Exception = System.Exception;
using PelnoRio.UI.Views;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(FileView), typeof(PelnoRio.Droid.Renderers.FileViewRenderer))]

namespace PelnoRio.Droid.Renderers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class FileViewRenderer : ViewRenderer<FileView, PhotoView>
    {
        public FileViewRenderer(Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting a null URI removes the image from the view.
                Control?.SetImageURI(null);
            }
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FileView> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var view = new PhotoView(Context);
                    SetNativeControl(view);
                }
            }

            // This runs before base.OnElementChanged so the image is set as soon as the native
            // view exists. It does nothing when there is no element or no path.
            LoadImage();

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == FileView.FilePathProperty.PropertyName)
            {
                LoadImage();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void LoadImage()
        {
            string filePath = Element?.FilePath;
            // A null path leaves the previously shown image in place.
            if (filePath != null)
            {
                Control.SetImageURI(Uri.FromFile(new Java.IO.File(filePath)));  
            }
        }
    }
}

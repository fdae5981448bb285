// Stand-in for FFImageLoading.Forms (not served here): CachedImage, an Image that reports a
// successful load with the Success event. Here a source counts as loaded when its file exists or
// its stream opens; downsampling is left to the platform.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        protected override async void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            var source = Source;
            if (propertyName == SourceProperty.PropertyName && source != null && await LoadsAsync(source) && source == Source)
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(source));
        }

        private static async Task<bool> LoadsAsync(ImageSource source)
        {
            try
            {
                switch (source)
                {
                    case FileImageSource file:
                        return File.Exists(file.File);
                    case StreamImageSource stream:
                        // Not disposed: the source's factory may hand out the same stream again.
                        return await stream.Stream(CancellationToken.None) is Stream opened && opened.CanRead;
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageSource source) => Source = source;

            public ImageSource Source { get; }
        }
    }
}

/*
 * A Xamarin.Forms view that loads its layout from the paired XAML and exposes two bindable double
 * properties, BoxSize and IconSize.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Documents
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class DocumentsBrowserNavigationChainView : ContentView
    {
        /// <summary>
        /// Defaults to 44 until set or bound; OneWay carries source changes into the view but never
        /// writes them back.
        /// </summary>
        public static readonly BindableProperty BoxSizeProperty =
            BindableProperty.Create(nameof(BoxSize), typeof(double), typeof(DocumentsBrowserNavigationChainView), 44d, BindingMode.OneWay);

        /// <summary>
        /// Same pattern as BoxSize, defaulting to 24.
        /// </summary>
        public static readonly BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize), typeof(double), typeof(DocumentsBrowserNavigationChainView), 24d, BindingMode.OneWay);

        /// <summary>
        /// Casts BindingContext on every access; any other context type throws
        /// InvalidCastException, while null yields null.
        /// </summary>
        private Core.ViewModels.Documents.DocumentsBrowserViewModel ViewModel => (Core.ViewModels.Documents.DocumentsBrowserViewModel)BindingContext;

        public DocumentsBrowserNavigationChainView()
        {
            InitializeComponent();
        }

        public double BoxSize
        {
            // Going through GetValue returns bound or styled values, not just ones set in code.
            get => (double)GetValue(BoxSizeProperty);
            set => SetValue(BoxSizeProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }
    }
}

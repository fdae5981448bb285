// Stand-in for FFImageLoading.Transformations (not served here). DocumentsBrowserView.xaml declares
// its XAML namespace but uses none of its transformations, so the assembly only has to exist.
